// Stands in for the interop assembly "JITComVCTKExLib" of JIT's extended "JITComVCTK" certificate
// toolkit COM control, which the drivers create to choose a certificate, read it, check the PIN, sign,
// verify, seal and open envelopes. The control is not registered on this machine: creating it fails as
// COM does for a class that is not registered, and the drivers' own error paths run (as the
// JITComVCTKLib stand-in does). Only the members the drivers call.
using System.Runtime.InteropServices;

namespace JITComVCTKExLib
{
    public class JITVCTKExClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public JITVCTKExClass()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The JITComVCTKEx control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public int Initialize(string config) { throw NotRegistered(); }
#pragma warning disable CS0465 // the control's own method name
        public void Finalize() { throw NotRegistered(); }
#pragma warning restore CS0465
        public string JITGetVersion() { throw NotRegistered(); }
        public void SetCertChooseType(int type) { throw NotRegistered(); }
        public int SetCert(string certType, string a, string b, string c, string issuer, string d) { throw NotRegistered(); }
        public int SetCertByBase64(string certBase64) { throw NotRegistered(); }
        public int SetPinCode(string pin) { throw NotRegistered(); }
        public string GetCertInfo(string certType, int item, string reserved) { throw NotRegistered(); }
        public string DetachSignStr(string reserved, string data) { throw NotRegistered(); }
        public uint VerifyDetachedSignStr(string signature, string data) { throw NotRegistered(); }
        public string EncryptEnvelopStr(string reserved, string data) { throw NotRegistered(); }
        public int DecryptEnvelop(string envelope) { throw NotRegistered(); }
        public string GetData() { throw NotRegistered(); }
    }
}
