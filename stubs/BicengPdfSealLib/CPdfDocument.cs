// Stand-in for the COM interop library BicengPdfSealLib (Biceng's PDF seal ActiveX, a vendor
// library that can't be had here): only what 018's PDFSignCombiner calls. Its COM class is not
// registered on this machine, so making one fails as interop does then (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace BicengPdfSealLib
{
    public interface IPdfDocument
    {
        object Document { get; set; }
        void MergeSeal(string sealData);
    }

    public interface CPdfDocument : IPdfDocument
    {
    }

    public class CPdfDocumentClass : CPdfDocument
    {
        public CPdfDocumentClass()
        {
            throw new COMException("BicengPdfSealLib.CPdfDocument is not registered.", unchecked((int)0x80040154));
        }

        public object Document { get; set; }
        public void MergeSeal(string sealData) { }
    }
}
