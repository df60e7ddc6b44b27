// Stand-in for KingGrid's PDF engine KGPdfHummer (com.kinggrid.pdf, a vendor library that can't be
// had here): only the members that 018's seal controls and PDFSignCombiner call. Reading the seals
// of a PDF is done for real with iTextSharp.LGPLv2.Core (each signature field is a seal; a seal
// whose signature no longer verifies is tampered). Stamping KingGrid's own seal data needs its
// engine and format, which are not here: those executes say so. Compiled by NorvoBex.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;

namespace com.kinggrid.pdf
{
    /// <summary>One job run on an opened PDF by <see cref="KGPdfHummer.DoExecute"/>.</summary>
    public abstract class PdfExecute
    {
        internal abstract void Execute(PdfReader reader, Stream output);
    }

    public class KGPdfHummer
    {
        private readonly PdfReader reader;
        private readonly Stream output;
        private readonly List<PdfExecute> executes = new List<PdfExecute>();

        private KGPdfHummer(PdfReader reader, Stream output)
        {
            this.reader = reader;
            this.output = output;
        }

        /// <summary>Opens a PDF file for reading its seals.</summary>
        public static KGPdfHummer CreateInstance(string pdfPath, byte[] ownerPassword, bool partial)
        {
            return new KGPdfHummer(new PdfReader(pdfPath, ownerPassword), null);
        }

        /// <summary>Opens a PDF from a stream; a stamping job writes the result to <paramref name="output"/>.</summary>
        public static KGPdfHummer CreateInstance(Stream input, byte[] ownerPassword, Stream output, bool partial)
        {
            return new KGPdfHummer(new PdfReader(input, ownerPassword), output);
        }

        public void AddExecute(PdfExecute execute)
        {
            executes.Add(execute);
        }

        /// <summary>Runs the added jobs in the order they were added.</summary>
        public void DoExecute()
        {
            foreach (PdfExecute execute in executes)
            {
                execute.Execute(reader, output);
            }
        }

        public void Close()
        {
            reader.Close();
        }
    }
}

namespace com.kinggrid.pdf.executes
{
    using com.kinggrid.pdf;

    /// <summary>Lists the electronic seals (signature fields) of the PDF.</summary>
    public class PdfElectronicSealDetails : PdfExecute
    {
        private readonly List<Signinfo> seals = new List<Signinfo>();

        public class Signinfo
        {
            /// <summary>Name of the signature field.</summary>
            public string Name { get; internal set; }
            /// <summary>True when the seal's signature no longer verifies (the document was changed after sealing).</summary>
            public bool Tamper { get; internal set; }
        }

        internal override void Execute(PdfReader reader, Stream output)
        {
            seals.Clear();
            AcroFields fields = reader.AcroFields;
            foreach (string name in fields.GetSignatureNames())
            {
                bool tamper;
                try
                {
                    tamper = !fields.VerifySignature(name).Verify();
                }
                catch (Exception)
                {
                    tamper = true;
                }
                seals.Add(new Signinfo { Name = name, Tamper = tamper });
            }
        }

        /// <summary>The seals found by the last run (empty before it).</summary>
        public IList<Signinfo> GetSeals()
        {
            return seals;
        }
    }
}

namespace com.kinggrid.pdf.executes.customize.iwebpdf
{
    using com.kinggrid.pdf;

    /// <summary>One seal of KingGrid iWebPDF sign data.</summary>
    public class KGSealInfo
    {
        public string getStraddleType() { return null; }
        public string getStraddleEnd() { return null; }
    }

    public static class KGiWebPdfParser
    {
        public static List<KGSealInfo> ParserSaveSignDataToLocal(string signData)
        {
            throw new NotSupportedException("KingGrid's iWebPDF engine is not installed: its sign data can't be read.");
        }
    }

    /// <summary>Stamps KingGrid iWebPDF seals into the PDF.</summary>
    public class PdfElecSeal4SaveSignDataToLocal : PdfExecute
    {
        private List<KGSealInfo> sealInfos = new List<KGSealInfo>();

        public PdfElecSeal4SaveSignDataToLocal(string password)
        {
        }

        public void SetSealInfos(List<KGSealInfo> infos)
        {
            sealInfos = infos;
        }

        internal override void Execute(PdfReader reader, Stream output)
        {
            throw new NotSupportedException("KingGrid's iWebPDF engine is not installed: " + sealInfos.Count + " seal(s) can't be stamped.");
        }
    }
}
