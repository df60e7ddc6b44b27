using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using iWebNet.Forms;
using Xunit;

namespace Security.Tests.iWebNet
{
    /// <summary>
    /// The print job of iWebNet ("iweboahi"): frmPrintProgress prints each PDF it is given with the
    /// printer chosen earlier in the process (a printer that prints to a file, as on this machine).
    /// </summary>
    public class PrintProgressTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "iwebnet-print-" + Guid.NewGuid().ToString("N"));

        public PrintProgressTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            SetChosenPrinter(null);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void PrintsEveryPageOfEachFileToThePrinterChosenBefore()
        {
            string a = WritePdf("a.pdf", 3);
            string b = WritePdf("b.pdf", 2);
            string output = Path.Combine(dir, "printed.pdf");
            SetChosenPrinter(new PrinterSettings { PrintToFile = true, PrintFileName = output });

            int lastMaximum = RunForm(new Dictionary<string, string> { { a, "a.pdf" }, { b, "b.pdf" } }, "N");

            // The same printer takes both files, one after the other: the file holds the last job.
            Assert.Equal(2, CountPages(output));
            Assert.Equal(2, lastMaximum);
        }

        [Fact]
        public void APageRangePrintsOnlyThosePagesAndSizesTheProgressBarToThem()
        {
            string a = WritePdf("a.pdf", 5);
            string output = Path.Combine(dir, "range.pdf");
            SetChosenPrinter(new PrinterSettings { PrintToFile = true, PrintFileName = output, PrintRange = PrintRange.SomePages, FromPage = 2, ToPage = 4 });

            int maximum = RunForm(new Dictionary<string, string> { { a, "a.pdf" } }, "N");

            Assert.Equal(3, CountPages(output));
            Assert.Equal(3, maximum);
        }

        /// <summary>
        /// Shows the form as HttpServer.H5Print does (its fields set, Application.Run) on a UI thread,
        /// and returns the progress bar's Maximum when it closed.
        /// </summary>
        private static int RunForm(Dictionary<string, string> files, string useDefault)
        {
            int maximum = -1;
            Exception failure = null;
            var t = new Thread(() =>
            {
                try
                {
                    var form = new frmPrintProgress();
                    Set(form, "PrintFiles", files);
                    Set(form, "isUseDefaultPrintsetting", useDefault);
                    form.StartPosition = FormStartPosition.CenterScreen;
                    form.FormClosed += (s, e) => maximum = ((ProgressBar)Get(form, "progrssBar")).Maximum;
                    // Removed once the form is gone: left on, it would answer other tests' window
                    // exceptions with ExitThread, whose quit messages end modal dialogs elsewhere.
                    ThreadExceptionEventHandler onError = (s, e) => { failure = e.Exception; form.Dispose(); Application.ExitThread(); };
                    Application.ThreadException += onError;
                    try { Application.Run(form); }
                    finally { Application.ThreadException -= onError; }
                }
                catch (Exception ex) { failure = ex; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromSeconds(60))) throw new TimeoutException("the print window did not close");
            if (failure != null) throw new Exception("print window failed", failure);
            return maximum;
        }

        /// <summary>The printer a dialog chose earlier in the process (the form keeps it in a static field).</summary>
        private static void SetChosenPrinter(PrinterSettings settings)
        {
            typeof(frmPrintProgress).GetField("printerSettings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, settings);
        }

        private static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
        }

        private static object Get(object o, string field)
        {
            return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>A plain PDF with the given number of pages, each showing its number.</summary>
        private string WritePdf(string name, int pages)
        {
            var objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = new StringBuilder();
            for (int i = 0; i < pages; i++) kids.Append(3 + 2 * i).Append(" 0 R ");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            int font = 3 + 2 * pages;
            for (int i = 0; i < pages; i++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents " + (4 + 2 * i) + " 0 R /Resources << /Font << /F1 " + font + " 0 R >> >> >>");
                string content = "BT /F1 24 Tf 72 760 Td (Page " + (i + 1) + ") Tj ET";
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }

        /// <summary>Pages of a PDF file, counted from its page objects.</summary>
        private static int CountPages(string path)
        {
            using (var pdf = O2S.Components.PDFRender4NET.PDFFile.Open(path))
                return pdf.PageCount;
        }
    }
}
