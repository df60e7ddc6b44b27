// Stand-in for O2S.Components.PDFRender4NET's PDFFile, the commercial PDF renderer that iWebNet's
// print window (frmPrintProgress) and 008's certificate reader (QualificationExpDate) call. It opens
// the PDF with the served iTextSharp.LGPLv2.Core, draws pages as images with the served Docnet.Core
// (PDFium), and hands its pages to printing; only the members the callers use, written from them.
// A printer set to print to a file (PrinterSettings.PrintToFile and PrintFileName, the way printing
// goes on this machine) gets the printed pages as a PDF file; another printer gets them drawn
// through System.Drawing printing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using O2S.Components.PDFRender4NET.Printing;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private iTextSharp.text.pdf.PdfReader reader;

        private readonly byte[] content;

        private PDFFile(iTextSharp.text.pdf.PdfReader reader, byte[] content)
        {
            this.reader = reader;
            this.content = content;
        }

        /// <summary>Raised before each page is printed; setting Cancel stops the job there.</summary>
        public event EventHandler<PrintPageEventArgs> BeforePrintPage;

        /// <summary>Raised after each page has been printed.</summary>
        public event EventHandler<PrintPageEventArgs> AfterPrintPage;

        /// <summary>Opens the PDF file; a missing or unreadable file throws.</summary>
        public static PDFFile Open(string fileName)
        {
            byte[] content = File.ReadAllBytes(fileName);
            return new PDFFile(new iTextSharp.text.pdf.PdfReader(content), content);
        }

        public int PageCount
        {
            get { return Reader.NumberOfPages; }
        }

        /// <summary>The page (0-based) drawn as an image, on white, at the given resolution (dots per inch).</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            if (pageIndex < 0 || pageIndex >= PageCount)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }
            // PDFium draws at 72 dots per inch for a scale of 1; its pixels come as BGRA.
            using (var document = Docnet.Core.DocLib.Instance.GetDocReader(content, new Docnet.Core.Models.PageDimensions(dpi / 72.0)))
            using (var page = document.GetPageReader(pageIndex))
            {
                int width = page.GetPageWidth();
                int height = page.GetPageHeight();
                byte[] pixels = page.GetImage();
                using (Bitmap drawn = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    BitmapData data = drawn.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                    for (int row = 0; row < height; row++)
                    {
                        Marshal.Copy(pixels, row * width * 4, data.Scan0 + row * data.Stride, width * 4);
                    }
                    drawn.UnlockBits(data);
                    Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    image.SetResolution(dpi, dpi);
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        g.Clear(Color.White);
                        g.DrawImageUnscaled(drawn, 0, 0);
                    }
                    return image;
                }
            }
        }

        /// <summary>
        /// Prints the pages the printer settings name (all, or FromPage..ToPage), raising
        /// BeforePrintPage and AfterPrintPage for each; a printer set to print to a file gets them as
        /// a PDF file there. No settings mean the default printer.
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
                PrintToPrinter(printer, scaling, first, last);
                return;
            }

            PageSettings pageSettings = printer.DefaultPageSettings;
            // The paper and margins the printer settings give (hundredths of an inch); where no
            // printer is installed they give none, and each page is printed on paper of its own size.
            iTextSharp.text.Rectangle paper = null;
            Margins margins = new Margins(0, 0, 0, 0);
            try
            {
                PaperSize size = pageSettings.PaperSize;
                paper = pageSettings.Landscape
                    ? new iTextSharp.text.Rectangle(size.Height * 72f / 100f, size.Width * 72f / 100f)
                    : new iTextSharp.text.Rectangle(size.Width * 72f / 100f, size.Height * 72f / 100f);
                margins = pageSettings.Margins;
            }
            catch (InvalidPrinterException)
            {
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(printer.PrintFileName)));
            int printed = 0;
            iTextSharp.text.Document document = new iTextSharp.text.Document(paper ?? Reader.GetPageSize(1), 0, 0, 0, 0);
            using (FileStream output = new FileStream(printer.PrintFileName, FileMode.Create, FileAccess.Write))
            {
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, output);
                document.Open();
                for (int page = first; page <= last; page++)
                {
                    iTextSharp.text.Rectangle sheet = paper ?? Reader.GetPageSize(page);
                    // Bounds in hundredths of an inch, as System.Drawing printing gives them.
                    Rectangle pageBounds = new Rectangle(0, 0, (int)(sheet.Width * 100f / 72f), (int)(sheet.Height * 100f / 72f));
                    Rectangle marginBounds = new Rectangle(margins.Left, margins.Top,
                        pageBounds.Width - margins.Left - margins.Right, pageBounds.Height - margins.Top - margins.Bottom);
                    PrintPageEventArgs args = new PrintPageEventArgs(null, marginBounds, pageBounds, pageSettings);
                    if (BeforePrintPage != null)
                    {
                        BeforePrintPage(this, args);
                    }
                    if (args.Cancel)
                    {
                        break;
                    }
                    document.SetPageSize(sheet);
                    document.NewPage();
                    PlacePage(writer, page, scaling, sheet.Width, sheet.Height, margins);
                    printed++;
                    if (AfterPrintPage != null)
                    {
                        AfterPrintPage(this, args);
                    }
                }
                if (printed == 0)
                {
                    // A job cancelled before its first page still leaves a valid (blank) document.
                    document.NewPage();
                    writer.PageEmpty = false;
                }
                document.Close();
            }
        }

        /// <summary>
        /// Hands the pages to System.Drawing printing on the named printer, each drawn as an image
        /// at the printer's resolution and placed as PageScaling says.
        /// </summary>
        private void PrintToPrinter(PrinterSettings printer, PageScaling scaling, int first, int last)
        {
            int page = first;
            using (PrintDocument job = new PrintDocument())
            {
                job.PrinterSettings = printer;
                job.PrintPage += delegate (object sender, PrintPageEventArgs args)
                {
                    if (BeforePrintPage != null)
                    {
                        BeforePrintPage(this, args);
                    }
                    if (args.Cancel)
                    {
                        return;
                    }
                    float dpi = Math.Max(args.PageSettings.PrinterResolution.X, 150);
                    using (Bitmap image = GetPageImage(page - 1, dpi))
                    {
                        // Page units are hundredths of an inch.
                        float width = image.Width * 100f / dpi;
                        float height = image.Height * 100f / dpi;
                        RectangleF target = new RectangleF(0, 0, width, height);
                        if (scaling == PageScaling.FitToPrintableArea)
                        {
                            Rectangle area = args.MarginBounds;
                            float scale = Math.Min(area.Width / width, area.Height / height);
                            target = new RectangleF(area.Left + (area.Width - width * scale) / 2f, area.Top + (area.Height - height * scale) / 2f, width * scale, height * scale);
                        }
                        args.Graphics.DrawImage(image, target);
                    }
                    if (AfterPrintPage != null)
                    {
                        AfterPrintPage(this, args);
                    }
                    page++;
                    args.HasMorePages = page <= last;
                };
                job.Print();
            }
        }

        /// <summary>
        /// Draws one page on the paper: at its own size from the top left (None), or scaled to fit the
        /// area inside the margins and centred there (FitToPrintableArea).
        /// </summary>
        private void PlacePage(iTextSharp.text.pdf.PdfWriter writer, int page, PageScaling scaling, float paperWidth, float paperHeight, Margins margins)
        {
            iTextSharp.text.pdf.PdfImportedPage imported = writer.GetImportedPage(Reader, page);
            iTextSharp.text.Rectangle size = Reader.GetPageSize(page);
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
