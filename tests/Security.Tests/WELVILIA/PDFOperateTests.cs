using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WELVILIA;
using Xunit;

namespace Security.Tests.WELVILIAPart
{
    public class PDFOperateTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "welvilia-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldWindir = Environment.GetEnvironmentVariable("windir");

        public PDFOperateTests()
        {
            Directory.CreateDirectory(_dir);
            // The code reads its font from %windir%\fonts\simsun.ttc: here windir names a folder whose
            // simsun.ttc is the served CJK font collection (Debian's fonts-wqy-zenhei).
            string windir = Path.Combine(_dir, "windows");
            Directory.CreateDirectory(Path.Combine(windir, "fonts"));
            const string served = "/usr/share/fonts/truetype/wqy/wqy-zenhei.ttc";
            File.Copy(served, Path.Combine(windir, "fonts", "simsun.ttc"));
            if (!File.Exists(windir + "\\fonts\\simsun.ttc")) File.Copy(served, windir + "\\fonts\\simsun.ttc"); // without MONO_IOMAP
            Environment.SetEnvironmentVariable("windir", windir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("windir", _oldWindir);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>Writes a plain PDF with the given number of empty A4 pages.</summary>
        private string MakePdf(string name, int pages)
        {
            var objs = new List<string>();
            var kids = new StringBuilder();
            for (int i = 0; i < pages; i++) kids.Append(3 + 2 * i).Append(" 0 R ");
            objs.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objs.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            for (int i = 0; i < pages; i++)
            {
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents " + (4 + 2 * i) + " 0 R >>");
                string content = "0 0 1 rg 100 100 200 200 re f";
                objs.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }

        private string MakeWatermark()
        {
            string water = Path.Combine(_dir, "water.jpg");
            using (var bmp = new Bitmap(40, 30))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.LightGray);
                bmp.Save(water, ImageFormat.Jpeg);
            }
            return water;
        }

        private static string Text(string path)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path));
        }

        [Fact]
        public void MergePDF_JoinsThreeFilesWithTheirBookmarksAndTheWatermark()
        {
            string a = MakePdf("a.pdf", 1), b = MakePdf("b.pdf", 2), c = MakePdf("c.pdf", 1);
            string water = MakeWatermark();
            string xml = "<files><file bname=\"Part A\">" + a + "</file><file bname=\"Part B\">" + b
                + "</file><file bname=\"Part C\">" + c + "</file></files>";
            string dest = Path.Combine(_dir, "merged.pdf");

            var op = new PDFOperate();
            bool ok = op.MergePDF(dest, xml, false, true, "Title", water);

            Assert.True(ok, op.ErrorMessage);
            string pdf = Text(dest);
            Assert.Equal(4, Regex.Matches(pdf, @"/Type\s*/Page[^s]").Count);
            // One bookmark per file, each pointing at the first page that file brought.
            Assert.Contains("(Part A)", pdf);
            Assert.Contains("(Part B)", pdf);
            Assert.Contains("(Part C)", pdf);
            Assert.Matches(@"/Subtype\s*/Image", pdf);
        }
    
        [Fact]
        public void MergePDF_ReturnsFalseForAFileWithoutBnameAndForANonPdf()
        {
            string a = MakePdf("a.pdf", 1), notPdf = Path.Combine(_dir, "note.pdf");
            File.WriteAllText(notPdf, "not a pdf");
            var op = new PDFOperate();

            Assert.False(op.MergePDF(Path.Combine(_dir, "m1.pdf"), "<files><file>" + a + "</file></files>", false));
            Assert.False(op.MergePDF(Path.Combine(_dir, "m2.pdf"), "<files><file bname=\"N\">" + notPdf + "</file></files>", false));
            Assert.Equal(notPdf, op.GetErrorFilePath());
        }

        [Fact]
        public void MergeWithWater_RewritesTheFileWithTheWatermarkAndKeepsItsBookmarks()
        {
            // FileTemp under the start folder is where the copy goes; the build makes it beside
            // WELVILIA.dll, and here, for the run, beside the test host.
            string fileTemp = Path.Combine(System.Windows.Forms.Application.StartupPath, "FileTemp");
            bool made = !Directory.Exists(fileTemp);
            Directory.CreateDirectory(fileTemp);
            try
            {
                string a = MakePdf("a.pdf", 2), b = MakePdf("b.pdf", 1);
                string merged = Path.Combine(_dir, "merged.pdf");
                var op = new PDFOperate();
                Assert.True(op.MergePDF(merged, "<files><file bname=\"Part A\">" + a + "</file><file bname=\"Part B\">" + b + "</file></files>", false), op.ErrorMessage);
                Assert.DoesNotMatch(@"/Subtype\s*/Image", Text(merged));

                bool ok = op.MergeWithWater(merged, false, false, "", MakeWatermark());

                Assert.True(ok, op.ErrorMessage);
                string pdf = Text(merged);
                Assert.Equal(3, Regex.Matches(pdf, @"/Type\s*/Page[^s]").Count);
                Assert.Contains("(Part A)", pdf);
                Assert.Contains("(Part B)", pdf);
                Assert.Matches(@"/Subtype\s*/Image", pdf);
                Assert.Empty(Directory.GetFiles(fileTemp)); // the copy is deleted once it is not open
            }
            finally
            {
                if (made) Directory.Delete(fileTemp, true);
            }
        }
    }
}
