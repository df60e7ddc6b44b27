// Stand-in for AxAXSECURITYLib.AxAXSecurity, the Windows Forms wrapper of the vendor's "AXSecurity"
// USB-key ActiveX control, which the drivers place on a host form to list the key's certificates
// (GetAllDN), open one (OpenCert), read its fields, sign, verify, encrypt and decrypt strings
// (vendor, can't be had here). The control is not installed on this machine, so the wrapper never
// gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does
// while it has no control, and the drivers' own error paths run. Only the members the drivers call;
// the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxAXSECURITYLib
{
    public class AxAXSecurity : AxHost
    {
        public AxAXSecurity() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NoControl(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>The DNs of the key's certificates of one kind, comma-separated.</summary>
        public virtual string GetAllDN(short certType, string filter, short usage)
        {
            throw NoControl("GetAllDN");
        }

        /// <summary>Opens a certificate by DN (mode 0: the first one); usage 1 signs, 2 encrypts.</summary>
        public virtual bool OpenCert(short mode, string dn, short usage)
        {
            throw NoControl("OpenCert");
        }

        public virtual string GetCertInfo(short field, string oid)
        {
            throw NoControl("GetCertInfo");
        }

        public virtual string GetCertEndDate()
        {
            throw NoControl("GetCertEndDate");
        }

        public virtual bool SetSignerCert(short mode, string dn)
        {
            throw NoControl("SetSignerCert");
        }

        public virtual string SignString(string data, bool detached)
        {
            throw NoControl("SignString");
        }

        public virtual bool VerifyString(string signedData, bool detached, bool singleCert, string data)
        {
            throw NoControl("VerifyString");
        }

        public virtual void RemoveAllCertEncodes()
        {
            throw NoControl("RemoveAllCertEncodes");
        }

        public virtual bool AddCertEncode(string certBase64)
        {
            throw NoControl("AddCertEncode");
        }

        public virtual string PubKeyEncryptString(string data)
        {
            throw NoControl("PubKeyEncryptString");
        }

        public virtual bool AddRecipientCert(short mode, string dn)
        {
            throw NoControl("AddRecipientCert");
        }

        public virtual string EncryptString(string data)
        {
            throw NoControl("EncryptString");
        }

        public virtual string DecryptString(string data)
        {
            throw NoControl("DecryptString");
        }
    }
}
