// Stand-in for members of iTextSharp 5 that iTextSharp.LGPLv2.Core names otherwise or lacks, as
// extensions of the real types.
namespace XS_PDF_DoS.text
{
    public static class ITextSharp5Names
    {
        extension(iTextSharp.text.BaseColor)
        {
            /// <summary>iTextSharp 5's name for BaseColor.Black.</summary>
            public static iTextSharp.text.BaseColor BLACK => iTextSharp.text.BaseColor.Black;
        }

        /// <summary>The value of PdfReader.debugmode.</summary>
        private static bool readerDebugMode;

        extension(iTextSharp.text.pdf.PdfReader)
        {
            /// <summary>iTextSharp 5's debug switch; iTextSharp.LGPLv2.Core has none, so it is only kept.</summary>
            public static bool debugmode
            {
                get { return readerDebugMode; }
                set { readerDebugMode = value; }
            }
        }
    }
}
