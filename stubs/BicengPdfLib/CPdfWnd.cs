// Stand-in for the COM interop library BicengPdfLib (Biceng's PDF window ActiveX, a vendor library
// that can't be had here): only what 018's PDFSignCombiner calls. Its COM class is not registered
// on this machine, so making one fails as interop does then (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace BicengPdfLib
{
    public interface IDocument
    {
        int DisplayDPI { get; set; }
        void Load(string fileName);
        void SaveAs(string fileName);
    }

    public interface CPdfWnd : IDocument
    {
    }

    public class CPdfWndClass : CPdfWnd
    {
        public CPdfWndClass()
        {
            throw new COMException("BicengPdfLib.CPdfWnd is not registered.", unchecked((int)0x80040154));
        }

        public int DisplayDPI { get; set; }
        public void Load(string fileName) { }
        public void SaveAs(string fileName) { }
    }
}
