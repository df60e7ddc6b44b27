// Stand-in for members of the renamed iTextSharp 5 (XS_PDF_DoS) that iTextSharp.LGPLv2.Core names
// otherwise: each hands on to the real member.
namespace XS_PDF_DoS.text
{
    public static class ITextSharp5Names
    {
        extension(iTextSharp.text.BaseColor)
        {
            /// <summary>iTextSharp 5's name for BaseColor.Black.</summary>
            public static iTextSharp.text.BaseColor BLACK => iTextSharp.text.BaseColor.Black;
        }
    }
}
