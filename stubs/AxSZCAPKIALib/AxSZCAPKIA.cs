// Stand-in for AxSZCAPKIALib.AxSZCAPKIA, the Windows Forms wrapper of SZCA's "SZCAPKIA" USB-key
// ActiveX control, which the drivers create to choose the key's certificate store, log in, read the
// certificate and sign, verify, seal and open messages (vendor, can't be had here). The maker's
// builds import it under three names (AxSZCAPKIALib, AxSZCAPKIALib2 with PkiActiveXControl,
// AXSZCAPKIALib): see AxSZCAPKIALib2.cs. The control is not installed on this machine, so the wrapper
// never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper
// does while it has no control, and the drivers' own error paths run. Only the members the drivers
// call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxSZCAPKIALib
{
    public class AxSZCAPKIA : AxHost
    {
        public AxSZCAPKIA() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual bool AxInit()
        {
            throw new InvalidActiveXStateException("AxInit", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AxSetCSP(string csp)
        {
            throw new InvalidActiveXStateException("AxSetCSP", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual bool AxSetKeyStore()
        {
            throw new InvalidActiveXStateException("AxSetKeyStore", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual bool AxSetKeyStoreP1()
        {
            throw new InvalidActiveXStateException("AxSetKeyStoreP1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AxSetCertFilterStr(string filter)
        {
            throw new InvalidActiveXStateException("AxSetCertFilterStr", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AxSetCertFilterStrP1(string filter)
        {
            throw new InvalidActiveXStateException("AxSetCertFilterStrP1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AxSetDetach(bool detach)
        {
            throw new InvalidActiveXStateException("AxSetDetach", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual bool AxSetCert(string cert)
        {
            throw new InvalidActiveXStateException("AxSetCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int AxLoginKey(string pin)
        {
            throw new InvalidActiveXStateException("AxLoginKey", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxGetKeySeriesNumber()
        {
            throw new InvalidActiveXStateException("AxGetKeySeriesNumber", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxGetCertData()
        {
            throw new InvalidActiveXStateException("AxGetCertData", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxGetCertInfo(string item)
        {
            throw new InvalidActiveXStateException("AxGetCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxSign(string data)
        {
            throw new InvalidActiveXStateException("AxSign", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxVerifyDetach(string signature, string data)
        {
            throw new InvalidActiveXStateException("AxVerifyDetach", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxEnvelopP1(string data)
        {
            throw new InvalidActiveXStateException("AxEnvelopP1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string AxDecodeP1(string envelope)
        {
            throw new InvalidActiveXStateException("AxDecodeP1", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
