// Stand-in for O2S.Components.PDFRender4NET's PDFFile, the commercial PDF renderer that iWebNet's
// print window (frmPrintProgress) and 008's certificate reader (QualificationExpDate) call. It opens
// the PDF with the served iTextSharp.LGPLv2.Core and hands its pages to printing; only the members
// the callers use, written from them. A printer set to print to a file (PrinterSettings.PrintToFile
// and PrintFileName, the way printing goes on this machine) gets the printed pages as a PDF file;
// page images need a rasterizer that is not here, so GetPageImage, and printing to a device, say
// they can't run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using O2S.Components.PDFRender4NET.Printing;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private iTextSharp.text.pdf.PdfReader reader;

        private PDFFile(iTextSharp.text.pdf.PdfReader reader)
        {
            this.reader = reader;
        }

        /// <summary>Raised before each page is printed; setting Cancel stops the job there.</summary>
        public event EventHandler<PrintPageEventArgs> BeforePrintPage;

        /// <summary>Raised after each page has been printed.</summary>
        public event EventHandler<PrintPageEventArgs> AfterPrintPage;

        /// <summary>Opens the PDF file; a missing or unreadable file throws.</summary>
        public static PDFFile Open(string fileName)
        {
            return new PDFFile(new iTextSharp.text.pdf.PdfReader(fileName));
        }

        public int PageCount
        {
            get { return Reader.NumberOfPages; }
        }

        /// <summary>The page (0-based) drawn as an image at the given resolution.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            if (pageIndex < 0 || pageIndex >= PageCount)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }
            throw new NotSupportedException("PDFRender4NET stand-in: no PDF rasterizer on this machine; pages can't be drawn as images.");
        }

        /// <summary>
        /// Prints the pages the printer settings name (all, or FromPage..ToPage), raising
        /// BeforePrintPage and AfterPrintPage for each. Settings without a printer print to the
        /// default printer.
        /// </summary>
        public void Print(PDFPrintSettings settings)
        {
            PrinterSettings printer = settings != null && settings.PrinterSettings != null ? settings.PrinterSettings : new PrinterSettings();
            PageScaling scaling = settings != null ? settings.PageScaling : PageScaling.FitToPrintableArea;

            int first = 1;
            int last = PageCount;
            if (printer.PrintRange == PrintRange.SomePages)
            {
                first = Math.Max(first, printer.FromPage);
                last = Math.Min(last, printer.ToPage);
            }
            if (!printer.PrintToFile || string.IsNullOrEmpty(printer.PrintFileName))
            {
                throw new NotSupportedException("PDFRender4NET stand-in: no PDF rasterizer on this machine; print to a file (PrinterSettings.PrintToFile, PrintFileName).");
            }

            PageSettings pageSettings = (PageSettings)printer.DefaultPageSettings.Clone();
            // Paper and margins are in hundredths of an inch; PDF points are 1/72 inch.
            float paperWidth = pageSettings.PaperSize.Width * 72f / 100f;
            float paperHeight = pageSettings.PaperSize.Height * 72f / 100f;
            if (pageSettings.Landscape)
            {
                float w = paperWidth;
                paperWidth = paperHeight;
                paperHeight = w;
            }
            Rectangle pageBounds = new Rectangle(0, 0, (int)(paperWidth * 100f / 72f), (int)(paperHeight * 100f / 72f));
            Margins margins = pageSettings.Margins;
            Rectangle marginBounds = new Rectangle(margins.Left, margins.Top,
                pageBounds.Width - margins.Left - margins.Right, pageBounds.Height - margins.Top - margins.Bottom);

            string folder = Path.GetDirectoryName(Path.GetFullPath(printer.PrintFileName));
            Directory.CreateDirectory(folder);
            List<int> printed = new List<int>();
            iTextSharp.text.Document document = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(paperWidth, paperHeight), 0, 0, 0, 0);
            using (FileStream output = new FileStream(printer.PrintFileName, FileMode.Create, FileAccess.Write))
            {
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, output);
                document.Open();
                for (int page = first; page <= last; page++)
                {
                    PrintPageEventArgs args = new PrintPageEventArgs(null, marginBounds, pageBounds, pageSettings);
                    if (BeforePrintPage != null)
                    {
                        BeforePrintPage(this, args);
                    }
                    if (args.Cancel)
                    {
                        break;
                    }
                    document.SetPageSize(new iTextSharp.text.Rectangle(paperWidth, paperHeight));
                    document.NewPage();
                    PlacePage(writer, page, scaling, paperWidth, paperHeight, margins);
                    printed.Add(page);
                    if (AfterPrintPage != null)
                    {
                        AfterPrintPage(this, args);
                    }
                }
                if (printed.Count == 0)
                {
                    // A job cancelled before its first page still leaves a valid (blank) document.
                    document.NewPage();
                    writer.PageEmpty = false;
                }
                document.Close();
            }
        }

        /// <summary>
        /// Draws one page on the paper: at its own size from the top left (None), or scaled to fit the
        /// area inside the margins and centred there (FitToPrintableArea).
        /// </summary>
        private void PlacePage(iTextSharp.text.pdf.PdfWriter writer, int page, PageScaling scaling, float paperWidth, float paperHeight, Margins margins)
        {
            iTextSharp.text.pdf.PdfImportedPage imported = writer.GetImportedPage(Reader, page);
            iTextSharp.text.Rectangle size = Reader.GetPageSizeWithRotation(page);
            float scale = 1f;
            float x = 0f;
            float y = paperHeight - size.Height;
            if (scaling == PageScaling.FitToPrintableArea)
            {
                float left = margins.Left * 72f / 100f;
                float right = margins.Right * 72f / 100f;
                float top = margins.Top * 72f / 100f;
                float bottom = margins.Bottom * 72f / 100f;
                float areaWidth = paperWidth - left - right;
                float areaHeight = paperHeight - top - bottom;
                scale = Math.Min(areaWidth / size.Width, areaHeight / size.Height);
                x = left + (areaWidth - size.Width * scale) / 2f;
                y = bottom + (areaHeight - size.Height * scale) / 2f;
            }
            writer.DirectContent.AddTemplate(imported, scale, 0, 0, scale, x, y);
        }

        private iTextSharp.text.pdf.PdfReader Reader
        {
            get
            {
                if (reader == null)
                {
                    throw new ObjectDisposedException("PDFFile");
                }
                return reader;
            }
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
        }
    }
}
