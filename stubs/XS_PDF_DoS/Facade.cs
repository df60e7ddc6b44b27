// Stand-in for the renamed iTextSharp 5 (XS_PDF_DoS.text...) that WELVILIA calls: the types whose
// iTextSharp 5 members differ from iTextSharp.LGPLv2.Core's (iTextSharp 4.1.6's API). Each hands
// on to the real type; only the members that WELVILIA calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.util;

namespace XS_PDF_DoS.text
{
    /// <summary>iTextSharp's Font; the name WELVILIA qualifies.</summary>
    public class Font : iTextSharp.text.Font
    {
        public Font(iTextSharp.text.pdf.BaseFont bf, float size, int style, iTextSharp.text.BaseColor color)
            : base(bf, size, style, color) { }
    }

    /// <summary>iTextSharp's Rectangle; the name WELVILIA qualifies.</summary>
    public class Rectangle : iTextSharp.text.Rectangle
    {
        public Rectangle(float llx, float lly, float urx, float ury) : base(llx, lly, urx, ury) { }
        public Rectangle(iTextSharp.text.Rectangle rect) : base(rect) { }
    }

    /// <summary>iTextSharp's Image; the name WELVILIA qualifies.</summary>
    public class Image : iTextSharp.text.Image
    {
        private Image(iTextSharp.text.Image image) : base(image) { }

        public static new Image GetInstance(Stream stream)
        {
            return new Image(iTextSharp.text.Image.GetInstance(stream));
        }
    }
}

namespace XS_PDF_DoS.text.pdf.draw
{
}

namespace XS_PDF_DoS.text.pdf
{
    using XS_PDF_DoS.text;

    /// <summary>iTextSharp 5's page-event interface, over the stand-in writer and rectangle.</summary>
    public interface IPdfPageEvent
    {
        void OnOpenDocument(PdfWriter writer, Document document);
        void OnStartPage(PdfWriter writer, Document document);
        void OnEndPage(PdfWriter writer, Document document);
        void OnCloseDocument(PdfWriter writer, Document document);
        void OnParagraph(PdfWriter writer, Document document, float paragraphPosition);
        void OnParagraphEnd(PdfWriter writer, Document document, float paragraphPosition);
        void OnChapter(PdfWriter writer, Document document, float paragraphPosition, Paragraph title);
        void OnChapterEnd(PdfWriter writer, Document document, float paragraphPosition);
        void OnSection(PdfWriter writer, Document document, float paragraphPosition, int depth, Paragraph title);
        void OnSectionEnd(PdfWriter writer, Document document, float paragraphPosition);
        void OnGenericTag(PdfWriter writer, Document document, Rectangle rect, String text);
    }

    /// <summary>iTextSharp 5's PdfReader: a real reader, with the 5.x names WELVILIA uses.</summary>
    public class PdfReader : iTextSharp.text.pdf.PdfReader
    {
        /// <summary>iTextSharp 5's debug switch; iTextSharp.LGPLv2.Core has none, so it is only kept.</summary>
        public static bool debugmode;

        public PdfReader(string filename) : base(filename) { }

        public new Rectangle GetPageSizeWithRotation(int index)
        {
            return new Rectangle(base.GetPageSizeWithRotation(index));
        }
    }

    /// <summary>iTextSharp 5's outline helper: bookmarks as plain dictionaries.</summary>
    public static class SimpleBookmark
    {
        public static IList<Dictionary<String, Object>> GetBookmark(iTextSharp.text.pdf.PdfReader reader)
        {
            return FromReal(iTextSharp.text.pdf.SimpleBookmark.GetBookmark(reader));
        }

        internal static IList<Dictionary<String, Object>> FromReal(IList<INullValueDictionary<String, Object>> list)
        {
            if (list == null) return null;
            var result = new List<Dictionary<String, Object>>();
            foreach (var item in list)
            {
                var map = new Dictionary<String, Object>();
                foreach (var key in item.Keys)
                {
                    var value = item[key];
                    if (key == "Kids" && value is IList<INullValueDictionary<String, Object>> kids)
                        value = FromReal(kids);
                    map[key] = value;
                }
                result.Add(map);
            }
            return result;
        }

        internal static IList<INullValueDictionary<String, Object>> ToReal(IList<Dictionary<String, Object>> list)
        {
            if (list == null) return null;
            var result = new List<INullValueDictionary<String, Object>>();
            foreach (var item in list)
            {
                var map = new NullValueDictionary<String, Object>();
                foreach (var pair in item)
                {
                    var value = pair.Value;
                    if (pair.Key == "Kids" && value is IList<Dictionary<String, Object>> kids)
                        value = ToReal(kids);
                    map[pair.Key] = value;
                }
                result.Add(map);
            }
            return result;
        }
    }

    /// <summary>
    /// iTextSharp 5's PdfWriter: holds a real writer and hands each call on to it. The page event
    /// is adapted to the real interface, and the outline is taken as plain dictionaries.
    /// </summary>
    public class PdfWriter
    {
        private readonly iTextSharp.text.pdf.PdfWriter _writer;
        private IPdfPageEvent _pageEvent;

        private PdfWriter(iTextSharp.text.pdf.PdfWriter writer) { _writer = writer; }

        public static implicit operator iTextSharp.text.pdf.PdfWriter(PdfWriter writer)
        {
            return writer == null ? null : writer._writer;
        }

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            return new PdfWriter(iTextSharp.text.pdf.PdfWriter.GetInstance(document, os));
        }

        public IPdfPageEvent PageEvent
        {
            get { return _pageEvent; }
            set
            {
                _pageEvent = value;
                _writer.PageEvent = value == null ? null : new PageEventAdapter(this, value);
            }
        }

        public IList<Dictionary<String, Object>> Outlines
        {
            set { _writer.Outlines = SimpleBookmark.ToReal(value); }
        }

        public PdfContentByte DirectContent { get { return _writer.DirectContent; } }
        public PdfContentByte DirectContentUnder { get { return _writer.DirectContentUnder; } }
        public int PageNumber { get { return _writer.PageNumber; } }
        public iTextSharp.text.Rectangle PageSize { get { return _writer.PageSize; } }

        public PdfImportedPage GetImportedPage(iTextSharp.text.pdf.PdfReader reader, int pageNumber)
        {
            return _writer.GetImportedPage(reader, pageNumber);
        }

        public void AddAnnotation(PdfAnnotation annot) { _writer.AddAnnotation(annot); }

        public void FreeReader(iTextSharp.text.pdf.PdfReader reader) { _writer.FreeReader(reader); }

        private sealed class PageEventAdapter : iTextSharp.text.pdf.IPdfPageEvent
        {
            private readonly PdfWriter _owner;
            private readonly IPdfPageEvent _event;

            public PageEventAdapter(PdfWriter owner, IPdfPageEvent pageEvent) { _owner = owner; _event = pageEvent; }

            public void OnOpenDocument(iTextSharp.text.pdf.PdfWriter w, Document d) { _event.OnOpenDocument(_owner, d); }
            public void OnStartPage(iTextSharp.text.pdf.PdfWriter w, Document d) { _event.OnStartPage(_owner, d); }
            public void OnEndPage(iTextSharp.text.pdf.PdfWriter w, Document d) { _event.OnEndPage(_owner, d); }
            public void OnCloseDocument(iTextSharp.text.pdf.PdfWriter w, Document d) { _event.OnCloseDocument(_owner, d); }
            public void OnParagraph(iTextSharp.text.pdf.PdfWriter w, Document d, float p) { _event.OnParagraph(_owner, d, p); }
            public void OnParagraphEnd(iTextSharp.text.pdf.PdfWriter w, Document d, float p) { _event.OnParagraphEnd(_owner, d, p); }
            public void OnChapter(iTextSharp.text.pdf.PdfWriter w, Document d, float p, Paragraph t) { _event.OnChapter(_owner, d, p, t); }
            public void OnChapterEnd(iTextSharp.text.pdf.PdfWriter w, Document d, float p) { _event.OnChapterEnd(_owner, d, p); }
            public void OnSection(iTextSharp.text.pdf.PdfWriter w, Document d, float p, int depth, Paragraph t) { _event.OnSection(_owner, d, p, depth, t); }
            public void OnSectionEnd(iTextSharp.text.pdf.PdfWriter w, Document d, float p) { _event.OnSectionEnd(_owner, d, p); }
            public void OnGenericTag(iTextSharp.text.pdf.PdfWriter w, Document d, iTextSharp.text.Rectangle r, String text)
            {
                _event.OnGenericTag(_owner, d, r == null ? null : new Rectangle(r), text);
            }
        }
    }
}
