// Stand-in for O2S.Components.PDFRender4NET.Printing's PDFPrintSettings and PageScaling (the
// commercial PDF renderer's print options): the printer settings a PDFFile prints with and how each
// page is fitted to the paper. Only the members iWebNet's print window sets.
using System.Drawing.Printing;

namespace O2S.Components.PDFRender4NET.Printing
{
    public class PDFPrintSettings
    {
        public PDFPrintSettings(PrinterSettings printerSettings)
        {
            PrinterSettings = printerSettings;
            PageScaling = PageScaling.FitToPrintableArea;
        }

        public PrinterSettings PrinterSettings { get; private set; }

        public PageScaling PageScaling { get; set; }
    }

    /// <summary>How a page is fitted to the paper.</summary>
    public enum PageScaling
    {
        /// <summary>At its own size.</summary>
        None,
        /// <summary>Scaled to the area inside the margins.</summary>
        FitToPrintableArea
    }
}
