// Stand-in for DrabeRiaSharp.text.pdf.parser (iTextSharp 5's content parser with the vendor's
// keyword locator). iTextSharp.LGPLv2.Core (iTextSharp 4.1.6) has no content-stream text parser,
// so keyword search can't run: parsing a page says so.
using System;

namespace DrabeRiaSharp.text.pdf.parser
{
    public class LocationTextExtractionStrategy
    {
        public string GetKeywordLocation(int page, string keyword)
        {
            throw new NotSupportedException("Text extraction is not available in iTextSharp.LGPLv2.Core: the keyword search can't run.");
        }
    }

    public class PdfReaderContentParser
    {
        private readonly iTextSharp.text.pdf.PdfReader _reader;

        public PdfReaderContentParser(iTextSharp.text.pdf.PdfReader reader)
        {
            _reader = reader;
        }

        public LocationTextExtractionStrategy ProcessContent(int pageNumber, LocationTextExtractionStrategy strategy)
        {
            throw new NotSupportedException("Text extraction is not available in iTextSharp.LGPLv2.Core: the keyword search can't run.");
        }
    }
}
