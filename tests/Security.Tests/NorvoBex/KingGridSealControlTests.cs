using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alvorio.ZTB.WebControls;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// PDF62, the KingGrid iWebPDF seal control (EpDocShowCtl.PDF61-PDF63.cs): it counts the seals of a PDF
    /// with KingGrid's engine and says a PDF has a seal when the file holds KingGrid's seal marker.
    /// </summary>
    public class KingGridSealControlTests : IDisposable
    {
        /// <summary>The line marker of KingGrid's seal data that PDF62.HasSeal looks for.</summary>
        private const string KingGridMarker = "\\qUQdFHVHuHIzrCwzfzMgUVUzfqlu,";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "kgseal-" + Guid.NewGuid().ToString("N"));

        public KingGridSealControlTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        private static EpDocShowCtl.IPdf PickByName(string pdfType)
        {
            Type t = typeof(EpDocShowCtl).Assembly.GetType("Alvorio.ZTB.WebControls.EpDocShowCtl+" + pdfType);
            return (EpDocShowCtl.IPdf)Activator.CreateInstance(t);
        }

        /// <summary>
        /// A one-page PDF with <paramref name="seals"/> signed signature fields; with
        /// <paramref name="kingGridData"/> each seal also carries KingGrid's seal data line.
        /// </summary>
        private string MakePdf(string name, int seals, bool kingGridData)
        {
            var objs = new List<string>();
            var fieldRefs = new StringBuilder();
            for (int i = 0; i < seals; i++)
            {
                fieldRefs.Append(6 + 2 * i).Append(" 0 R ");
            }
            objs.Add("<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [" + fieldRefs + "] /SigFlags 3 >> >>");
            objs.Add("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
            objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Annots [" + fieldRefs + "] >>");
            string content = "1 0 0 rg 100 100 200 200 re f";
            objs.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            for (int i = 0; i < seals; i++)
            {
                string data = kingGridData ? "\n/Prop_AuthTime (" + KingGridMarker.Replace("\\", "\\\\") + "seal" + (i + 1) + ")\n" : " ";
                objs.Add("<< /Type /Sig /Filter /GoSeal /SubFilter /adbe.pkcs7.detached /ByteRange [0 10 20 10]" + data + "/Contents <" + new string('0', 64) + "> >>");
                objs.Add("<< /FT /Sig /Type /Annot /Subtype /Widget /T (Seal" + (i + 1) + ") /V " + (5 + 2 * i) + " 0 R /P 3 0 R /Rect [0 0 0 0] >>");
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

        /// <summary>
        /// The KingGrid seal control, picked by name as 019 and 020 pick it, counts the two seals of
        /// a KingGrid-sealed PDF and says it has a seal; a PDF without seals has none.
        /// </summary>
        [Fact]
        public void PickedByNameItCountsTheSealsAndSeesKingGridsSeal()
        {
            EpDocShowCtl.IPdf pdf = PickByName("PDF62");

            string sealed2 = MakePdf("two.pdf", 2, true), plain = MakePdf("none.pdf", 0, false);
            Assert.Equal(2, pdf.GetSealCnt(sealed2));
            Assert.True(pdf.HasSeal(sealed2));
            Assert.Equal(0, pdf.GetSealCnt(plain));
            Assert.False(pdf.HasSeal(plain));
        }

        /// <summary>
        /// HasSeal answers only for KingGrid's own seal data: a PDF sealed by another vendor still
        /// counts its seal but has no KingGrid seal, and an unreadable file has none; counting the
        /// seals of a missing file fails instead of giving 0.
        /// </summary>
        [Fact]
        public void OnlyKingGridsSealDataCountsAsASealAndAMissingFileFails()
        {
            EpDocShowCtl.IPdf pdf = PickByName("PDF62");

            string otherVendor = MakePdf("other.pdf", 1, false);
            Assert.Equal(1, pdf.GetSealCnt(otherVendor));
            Assert.False(pdf.HasSeal(otherVendor));

            string missing = Path.Combine(_dir, "missing.pdf");
            Assert.False(pdf.HasSeal(missing));
            Assert.ThrowsAny<Exception>(() => pdf.GetSealCnt(missing));
        }
    }
}
