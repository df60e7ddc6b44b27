// Stands in for HBCAPDFSEALOCX.PdfViewer, HBCA's PDF seal ActiveX viewer, of which the IXTANOR driver
// declares a field and calls nothing (vendor, can't be had here). The control is not installed on
// this machine: it is a plain, empty control.
using System.Windows.Forms;

namespace HBCAPDFSEALOCX
{
    public class PdfViewer : Control
    {
    }
}
