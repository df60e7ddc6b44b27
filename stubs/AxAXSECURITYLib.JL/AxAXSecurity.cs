// Stand-in for AxAXSECURITYLib.JL.AxAXSecurity, the Windows Forms wrapper of the Jilin CA build of the
// vendor's "AXSecurity" USB-key ActiveX control (vendor, can't be had here), which the JL drivers
// (NorvoBex/DORVOVO, CertificateAdapters4/JlCertificateProvider) put on a form to open the key's
// certificates, sign, verify and seal data. The control is not installed on this machine, so the
// wrapper never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a
// wrapper does while it has no control, and the drivers' own error paths run. Only the members the
// drivers call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxAXSECURITYLib.JL
{
    public class AxAXSecurity : AxHost
    {
        public AxAXSecurity() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>Opens a certificate of the key (kind, name, usage: 1 signing, 2 encryption).</summary>
        public virtual bool OpenCert(int kind, string certName, int usage)
        {
            throw new InvalidActiveXStateException("OpenCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetCertInfo(int infoType, string oid)
        {
            throw new InvalidActiveXStateException("GetCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetCertEndDate()
        {
            throw new InvalidActiveXStateException("GetCertEndDate", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void SetSignerCert(int kind, string certName)
        {
            throw new InvalidActiveXStateException("SetSignerCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string SignString(string data, bool detached)
        {
            throw new InvalidActiveXStateException("SignString", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual bool VerifyString(string signedData, bool detached, bool checkCert, string data)
        {
            throw new InvalidActiveXStateException("VerifyString", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void RemoveAllCertEncodes()
        {
            throw new InvalidActiveXStateException("RemoveAllCertEncodes", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AddCertEncode(string certBase64)
        {
            throw new InvalidActiveXStateException("AddCertEncode", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string PubKeyEncryptString(string data)
        {
            throw new InvalidActiveXStateException("PubKeyEncryptString", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void AddRecipientCert(int kind, string certName)
        {
            throw new InvalidActiveXStateException("AddRecipientCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string EncryptString(string data)
        {
            throw new InvalidActiveXStateException("EncryptString", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string DecryptString(string data)
        {
            throw new InvalidActiveXStateException("DecryptString", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
