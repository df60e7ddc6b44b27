// Stand-in for the types of iTextSharp 5 whose members WELVILIA calls with other types than
// iTextSharp.LGPLv2.Core (iTextSharp 4.1.6's API) has: the writer's outline and the bookmark helper
// take plain dictionaries, and the page event gets this writer. Each hands on to the real type; only
// the members that WELVILIA calls. GlobalUsings.cs names them for WELVILIA.
using System;
using System.Collections.Generic;
using System.IO;
using System.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace XS_PDF_DoS.text.pdf
{
    /// <summary>iTextSharp 5's page-event interface, over the stand-in writer.</summary>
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
        void OnGenericTag(PdfWriter writer, Document document, iTextSharp.text.Rectangle rect, String text);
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
                _event.OnGenericTag(_owner, d, r, text);
            }
        }
    }
}
