// Stand-in for AxzSignSealAPILib.AxzSignSealAPI, the Windows Forms wrapper of the "zSignSealAPI"
// USB-key ActiveX control that the PELVENEXNewCA driver hosts on a hidden form to list keys, read
// their certificates, check the PIN, sign, verify, encrypt and decrypt (vendor, can't be had here).
// The control is not installed on this machine, so the wrapper never gets a control object: each
// call throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and
// the driver's own error paths run. Only the members the driver calls; the control's CLSID is not
// in the parts.
using System.Windows.Forms;

namespace AxzSignSealAPILib
{
    public class AxzSignSealAPI : AxHost
    {
        public AxzSignSealAPI() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NotInstalled(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetUKeyList() { throw NotInstalled("GetUKeyList"); }
        public virtual string GetSignCert(string device) { throw NotInstalled("GetSignCert"); }
        public virtual string GetEncryptCert(string device) { throw NotInstalled("GetEncryptCert"); }
        public virtual string GetCertSN(string cert) { throw NotInstalled("GetCertSN"); }
        public virtual string GetCertSubjectUnit(string cert) { throw NotInstalled("GetCertSubjectUnit"); }
        public virtual string getCertNotAfterDate(string cert) { throw NotInstalled("getCertNotAfterDate"); }
        public virtual string GetCertIssuerDN(string cert) { throw NotInstalled("GetCertIssuerDN"); }
        public virtual bool VerifyPIN(string device, string pin) { throw NotInstalled("VerifyPIN"); }
        public virtual string SignData(string device, string data, int signAlgorithm) { throw NotInstalled("SignData"); }
        public virtual int VerifySignData(string cert, string data, string signature, int digestAlgorithm) { throw NotInstalled("VerifySignData"); }
        public virtual string EncryptData(string data, string cert) { throw NotInstalled("EncryptData"); }
        public virtual string DecryptData(string data, string pin) { throw NotInstalled("DecryptData"); }
    }
}
