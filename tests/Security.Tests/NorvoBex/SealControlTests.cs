using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alvorio.ZTB.WebControls;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class SealControlTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "sealctl-" + Guid.NewGuid().ToString("N"));

        public SealControlTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>Writes a one-page PDF whose form holds <paramref name="seals"/> signed signature
        /// fields, as KingGrid's seals write them (filter /GoSeal).</summary>
        private string MakePdf(string name, int seals)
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
            string content = "0 0 1 rg 100 100 200 200 re f";
            objs.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            for (int i = 0; i < seals; i++)
            {
                objs.Add("<< /Type /Sig /Filter /GoSeal /SubFilter /adbe.pkcs7.detached /ByteRange [0 10 20 10] /Contents <" + new string('0', 64) + "> >>");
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
        /// The KingGrid seal control, picked by name as 019 and 020 pick it ("EpDocShowCtl+PDF" and
        /// the PDF type), counts the electronic seals of the PDF it is given and says whether it has one.
        /// </summary>
        [Fact]
        public void SealControlPickedByNameCountsTheSealsOfAPdf()
        {
            Type t = typeof(EpDocShowCtl).Assembly.GetType("Alvorio.ZTB.WebControls.EpDocShowCtl+PDF17");
            var pdf = (EpDocShowCtl.IPdf)Activator.CreateInstance(t);

            string withSeals = MakePdf("two.pdf", 2), plain = MakePdf("none.pdf", 0);
            Assert.Equal(2, pdf.GetSealCnt(withSeals));
            Assert.True(pdf.HasSeal(withSeals));
            Assert.Equal(0, pdf.GetSealCnt(plain));
            Assert.False(pdf.HasSeal(plain));
        }

        /// <summary>
        /// The hwpostil seal control (PDF4) finds the signature dictionary ("/Type /Sig") of a
        /// signed PDF, and none in a plain one.
        /// </summary>
        [Fact]
        public void HwPostilControlSeesTheSignatureOfASignedPdf()
        {
            Type t = typeof(EpDocShowCtl).Assembly.GetType("Alvorio.ZTB.WebControls.EpDocShowCtl+PDF4");
            var pdf = (EpDocShowCtl.IPdf)Activator.CreateInstance(t);

            Assert.True(pdf.HasSeal(MakePdf("signed.pdf", 1)));
            Assert.False(pdf.HasSeal(MakePdf("plain.pdf", 0)));
        }
    }
}
