// Stand-in for AxGGZYPDFViewerLib.AxGGZYPDFViewer, the Windows Forms wrapper of the GGZY PDF
// viewer/seal ActiveX control (vendor, can't be had here). As on a machine where the control is not
// registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxGGZYPDFViewerLib
{
    public class AxGGZYPDFViewer : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxGGZYPDFViewer()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The GGZY PDF viewer ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public string GGZYGetSignatureInfo() { throw NotRegistered(); }
        public int GGZYOpenPdfByPath(string path, short mode) { throw NotRegistered(); }
        public int GGZYKeyWordSign(string keyWord) { throw NotRegistered(); }
        public int GGZYIsPdfSigned() { throw NotRegistered(); }
    }
}
