// Stand-in for DrabeRiaSharp.text.pdf.converter.PdfContentToGrayscaleConverter, the vendor's page
// content rewriter that turns a page grey. Nothing in iTextSharp.LGPLv2.Core rewrites content
// streams, so the conversion can't run, and it says so.
using System;

namespace DrabeRiaSharp.text.pdf.converter
{
    public class PdfContentToGrayscaleConverter
    {
        public void Convert(iTextSharp.text.pdf.PdfReader reader, int pageNumber, bool isLastPage)
        {
            throw new NotSupportedException("The grayscale content converter is not available: the conversion can't run.");
        }
    }
}
