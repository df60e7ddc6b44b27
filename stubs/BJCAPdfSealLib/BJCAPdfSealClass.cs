// Stand-in for the COM interop library BJCAPdfSealLib (BJCA's PDF seal packer, a vendor ActiveX
// that can't be had here): only what 018's PDFSignCombiner calls. Its COM class is not registered
// on this machine, so making one fails as interop does then (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace BJCAPdfSealLib
{
    public class BJCAPdfSealClass
    {
        public BJCAPdfSealClass()
        {
            throw new COMException("BJCAPdfSealLib.BJCAPdfSealClass is not registered.", unchecked((int)0x80040154));
        }

        public int Pdf_PackLastSignPart(string outPathBase64, string inPathBase64, string signData)
        {
            return -1;
        }
    }
}
