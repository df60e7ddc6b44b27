// Stand-in for AxJITDSIGNLib.AxJITDSign, the Windows Forms wrapper of JIT's "JITDSign" USB-key
// signing ActiveX control (JITDSignCtrl.1; vendor, can't be had here), which the drivers put on a
// form to choose the key's certificate, sign, verify and seal or open envelopes. The
// control is not installed on this machine, so the wrapper never gets a control object: each call
// throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the
// drivers' own error paths run. Only the members the drivers call; the control's CLSID is not in the
// first commit.
using System.Windows.Forms;

namespace AxJITDSIGNLib
{
    public class AxJITDSign : AxHost
    {
        public AxJITDSign() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>How SetCert chooses a certificate (1: from the key).</summary>
        public virtual int SetCertChooseType(int chooseType)
        {
            throw new InvalidActiveXStateException("SetCertChooseType", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Selects a certificate ("SC" signing, "EC" encryption); 0 when one is set.</summary>
        public virtual int SetCert(string certType, string dn, string sn, string email, string issuerDN, string certBase64)
        {
            throw new InvalidActiveXStateException("SetCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetCertInfo(string certType, int infoType, string oid)
        {
            throw new InvalidActiveXStateException("GetCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string DetachSign(string dn, string data)
        {
            throw new InvalidActiveXStateException("DetachSign", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>0 when the detached signature verifies.</summary>
        public virtual int VerifyDetachedSign(string signedData, string data)
        {
            throw new InvalidActiveXStateException("VerifyDetachedSign", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string EncryptEnvelop(string dn, string data)
        {
            throw new InvalidActiveXStateException("EncryptEnvelop", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>0 when the envelope opened; GetData then gives its content.</summary>
        public virtual int DecryptEnvelop(string envelope)
        {
            throw new InvalidActiveXStateException("DecryptEnvelop", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetData()
        {
            throw new InvalidActiveXStateException("GetData", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
