// Stands in for the interop assembly "JITComVCTKLib" of JIT's "JITComVCTK" certificate toolkit COM
// control, which the drivers create to choose a certificate, read it, sign, verify, seal and open
// envelopes. The control is not registered on this machine: creating it fails as COM does for a class
// that is not registered, and the drivers' own error paths run. Only the members the drivers call.
using System.Runtime.InteropServices;

namespace JITComVCTKLib
{
    public class JITVCTKClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public JITVCTKClass()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The JITComVCTK control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void SetCertChooseType(int type) { throw NotRegistered(); }
        public void SetCertEx(string store, string certType, string a, string b, string c, string issuer, string d) { throw NotRegistered(); }
        public void SetCert(string certType, string a, string b, string c, string d, string cert) { throw NotRegistered(); }
        public string GetCertInfo(string certType, int item, string reserved) { throw NotRegistered(); }
        public string AttachSignStr(string reserved, string data) { throw NotRegistered(); }
        public int VerifyAttachedSign(string signature) { throw NotRegistered(); }
        public string EncryptEnvelopStr(string reserved, string data) { throw NotRegistered(); }
        public int DecryptEnvelop(string envelope) { throw NotRegistered(); }
        public string GetData() { throw NotRegistered(); }
    }
}
