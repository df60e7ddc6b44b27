// Stands in for the interop assembly "GXCA_gKeyInfoLib" of the vendor's "gKeyInfo" USB-key control,
// which the drivers use to read the key's signing certificate and its fields, sign (PKCS#1), encrypt
// a file and decrypt. This machine has no key plugged in: every call that needs the key fails and
// GGZY_GetLastError / GGZY_FormatError tell why. Only the members the drivers call.
using System.Runtime.InteropServices;

namespace GXCA_gKeyInfoLib
{
    [ComImport]
    [Guid("3C7E2B91-5A4D-4F18-8E6B-9D0A1C2B3E41")]
    [CoClass(typeof(GXCA_gKeyInfoClass))]
    public interface GXCA_gKeyInfo
    {
        bool GGZY_PKCS1(string data);
        string GGZY_GetSignData();
        string GGZY_GetSignCert();
        string GGZY_ParseCert(string cert, int item);
        bool GGZY_EncryptFile(string recipient, string fileName);
        string GGZY_DecryptStr(string data);
        int GGZY_GetLastError();
        string GGZY_FormatError(int error);
    }

    public class GXCA_gKeyInfoClass : GXCA_gKeyInfo
    {
        /// <summary>The error the control reports when no key is plugged in (this stand-in's own number).</summary>
        private const int NoKey = 1;

        private int lastError;

        private string Fail()
        {
            lastError = NoKey;
            return "";
        }

        public bool GGZY_PKCS1(string data)
        {
            Fail();
            return false;
        }

        public string GGZY_GetSignData() { return Fail(); }
        public string GGZY_GetSignCert() { return Fail(); }
        public string GGZY_ParseCert(string cert, int item) { return Fail(); }

        public bool GGZY_EncryptFile(string recipient, string fileName)
        {
            Fail();
            return false;
        }

        public string GGZY_DecryptStr(string data) { return Fail(); }

        public int GGZY_GetLastError()
        {
            return lastError;
        }

        public string GGZY_FormatError(int error)
        {
            return error == 0 ? "" : error == NoKey ? "no key plugged in" : "error " + error;
        }
    }
}
