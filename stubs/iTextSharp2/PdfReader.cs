// Stand-in for iTextSharp2.text.pdf.PdfReader, the maker's renamed copy of iTextSharp 5 that 008's
// OriginalWarn opens the tender PDF with. iTextSharp 5 is not served: the PDF is opened with the
// served iTextSharp.LGPLv2.Core (iTextSharp 4.1.6); only the members the callers use.
using System.IO;

namespace iTextSharp2.text.pdf
{
    public class PdfReader
    {
        private iTextSharp.text.pdf.PdfReader reader;

        /// <summary>Opens the PDF file; a missing or unreadable file throws.</summary>
        public PdfReader(string filename)
        {
            Content = File.ReadAllBytes(filename);
            reader = new iTextSharp.text.pdf.PdfReader(Content);
        }

        /// <summary>The bytes of the file, for the text parser.</summary>
        internal byte[] Content { get; private set; }

        public int NumberOfPages
        {
            get { return reader.NumberOfPages; }
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
