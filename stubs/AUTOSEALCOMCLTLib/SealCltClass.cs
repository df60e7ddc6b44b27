// Stand-in for the COM interop library AUTOSEALCOMCLTLib (an automatic-seal client ActiveX, a vendor
// library that can't be had here): only what 018's PDFSignCombiner calls. Its COM class is not
// registered on this machine, so making one fails as interop does then (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace AUTOSEALCOMCLTLib
{
    public class SealCltClass
    {
        public SealCltClass()
        {
            throw new COMException("AUTOSEALCOMCLTLib.SealCltClass is not registered.", unchecked((int)0x80040154));
        }

        public void initilize_set_ex(string sebUrl, string serverUrl, string usbKeySn, string barCodeFile, object reserved1, object reserved2, int mode) { }
        public void first_add_seal_by_key(string usbKeySn, string barCode, bool flag, int x, int y, bool last, ref bool success) { }
        public void get_last_error_description(ref string description) { }
        public void final_convert_document_x(string docPath, bool flag1, bool flag2, ref int errorCode) { }
    }
}
