// Stand-in for iTextSharp2.text.pdf.parser (iTextSharp 5's text parser, in the maker's renamed copy)
// that 008's OriginalWarn and QualificationExpDate call. iTextSharp.LGPLv2.Core (iTextSharp 4.1.6)
// has no content-stream text parser, so a page's text is read with the served Docnet.Core (PDFium),
// which Stubs already draws pages with; only the members the callers use.
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace iTextSharp2.text.pdf.parser
{
    /// <summary>Gathers the text of a page as the parser hands it on.</summary>
    public interface ITextExtractionStrategy
    {
        string GetResultantText();
    }

    /// <summary>The page's text in the order it is drawn, lines ending in "\n".</summary>
    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly StringBuilder result = new StringBuilder();

        internal void AppendText(string text)
        {
            result.Append(text);
        }

        public virtual string GetResultantText()
        {
            return result.ToString();
        }
    }

    public static class PdfTextExtractor
    {
        /// <summary>The text of one page (numbered from 1) through the strategy.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            if (pageNumber < 1 || pageNumber > reader.NumberOfPages)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            string text;
            using (var document = Docnet.Core.DocLib.Instance.GetDocReader(reader.Content, new Docnet.Core.Models.PageDimensions(1.0)))
            using (var page = document.GetPageReader(pageNumber - 1))
            {
                // PDFium ends lines with "\r\n"; iTextSharp's strategies give "\n".
                text = page.GetText().Replace("\r\n", "\n").Replace('\r', '\n');
            }
            SimpleTextExtractionStrategy simple = strategy as SimpleTextExtractionStrategy;
            if (simple == null)
            {
                throw new NotSupportedException("Only SimpleTextExtractionStrategy is available.");
            }
            simple.AppendText(text);
            return strategy.GetResultantText();
        }
    }

    /// <summary>An image the parser met on a page.</summary>
    public class ImageRenderInfo
    {
        private readonly PdfImageObject image;

        internal ImageRenderInfo(PdfImageObject image)
        {
            this.image = image;
        }

        public PdfImageObject GetImage()
        {
            return image;
        }
    }

    /// <summary>The bytes of an image of a page.</summary>
    public class PdfImageObject
    {
        private readonly byte[] imageBytes;

        internal PdfImageObject(byte[] imageBytes)
        {
            this.imageBytes = imageBytes;
        }

        public Image GetDrawingImage()
        {
            return Image.FromStream(new MemoryStream(imageBytes));
        }
    }
}
