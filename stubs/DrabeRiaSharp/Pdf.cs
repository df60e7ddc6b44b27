// Stand-in for DrabeRiaSharp.text.pdf (renamed, extended iTextSharp 5): the reader, stamper,
// signature appearance, form fields and AcroForm as LanvaNia calls them. Each holds or is the real
// iTextSharp.LGPLv2.Core object and hands every call on to it; the vendor's additions (merge ranges,
// last revision, last signature) are written from LanvaNia's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.util;
using DrabeRiaSharp.text.pdf.security;
using Rectangle = DrabeRiaSharp.text.Rectangle;

namespace DrabeRiaSharp.text.pdf
{
    /// <summary>iTextSharp 5's PdfDictionary, whose direct-object lookup a subclass may replace.</summary>
    public class PdfDictionary : iTextSharp.text.pdf.PdfDictionary
    {
        public new virtual iTextSharp.text.pdf.PdfObject GetDirectObject(iTextSharp.text.pdf.PdfName key)
        {
            return base.GetDirectObject(key);
        }
    }

    /// <summary>The vendor's switch for the prefix of resource names added to pages.</summary>
    public static class PageResources
    {
        /// <summary>
        /// Prefix the vendor put before the names of resources added to a page (watermarks), so
        /// they never clash with the page's own. iTextSharp.LGPLv2.Core already picks names that
        /// are not in use on the page, so the prefix is only kept.
        /// </summary>
        public static string TranslateNameHead { get; set; }
    }

    public class PdfReader : iTextSharp.text.pdf.PdfReader
    {
        private AcroFields _fields;
        private PRAcroForm _form;

        private readonly string _filename;
        private readonly byte[] _bytes;

        public PdfReader(string filename, byte[] ownerPassword) : base(filename, ownerPassword) { _filename = filename; }
        public PdfReader(byte[] pdfIn, byte[] ownerPassword) : base(pdfIn, ownerPassword) { _bytes = pdfIn; }
        public PdfReader(string filename) : base(filename) { _filename = filename; }
        public PdfReader(byte[] pdfIn) : base(pdfIn) { _bytes = pdfIn; }
        public PdfReader(Stream isp) : base(isp, false) { }

        public new AcroFields AcroFields
        {
            get { return _fields ?? (_fields = new AcroFields(this, base.AcroFields)); }
        }

        public new PRAcroForm AcroForm
        {
            get
            {
                if (_form == null && base.AcroForm != null) _form = new PRAcroForm(base.AcroForm);
                return _form;
            }
        }

        /// <summary>The bytes the reader was opened on; null when it was opened on a stream.</summary>
        internal byte[] SourceBytes()
        {
            if (_bytes != null) return _bytes;
            return _filename != null ? File.ReadAllBytes(_filename) : null;
        }

        public new Rectangle GetPageSize(int index) { return Rectangle.From(base.GetPageSize(index)); }
        public new Rectangle GetCropBox(int index) { return Rectangle.From(base.GetCropBox(index)); }
        public new Rectangle GetPageSizeWithRotation(int index) { return Rectangle.From(base.GetPageSizeWithRotation(index)); }
    }

    /// <summary>iTextSharp 5's view of the AcroForm: its fields as a list.</summary>
    public class PRAcroForm
    {
        public class FieldInformation
        {
            internal FieldInformation(iTextSharp.text.pdf.PrAcroForm.FieldInformation info) { Name = info.Name; Ref = info.Ref; }
            public string Name { get; private set; }
            public iTextSharp.text.pdf.PrIndirectReference Ref { get; private set; }
        }

        private readonly iTextSharp.text.pdf.PrAcroForm _form;

        internal PRAcroForm(iTextSharp.text.pdf.PrAcroForm form) { _form = form; }

        public List<FieldInformation> Fields
        {
            get
            {
                var list = new List<FieldInformation>();
                foreach (var fi in _form.Fields) list.Add(new FieldInformation(fi));
                return list;
            }
        }
    }

    public class AcroFields
    {
        /// <summary>Where a field's widget stands: its page and its rectangle.</summary>
        public class FieldPosition
        {
            public int page;
            public Rectangle position;
        }

        private readonly PdfReader _reader;
        private readonly iTextSharp.text.pdf.AcroFields _fields;

        internal AcroFields(PdfReader reader, iTextSharp.text.pdf.AcroFields fields)
        {
            _reader = reader;
            _fields = fields;
        }

        public INullValueDictionary<string, iTextSharp.text.pdf.AcroFields.Item> Fields { get { return _fields.Fields; } }

        public List<string> GetSignatureNames() { return new List<string>(_fields.GetSignatureNames()); }

        public iTextSharp.text.pdf.PdfDictionary GetSignatureDictionary(string name) { return _fields.GetSignatureDictionary(name); }

        public bool SignatureCoversWholeDocument(string name) { return _fields.SignatureCoversWholeDocument(name); }

        public IList<FieldPosition> GetFieldPositions(string name)
        {
            float[] pos = _fields.GetFieldPositions(name);
            if (pos == null) return null;
            var list = new List<FieldPosition>();
            for (int i = 0; i + 4 < pos.Length; i += 5)
                list.Add(new FieldPosition { page = (int)pos[i], position = new Rectangle(pos[i + 1], pos[i + 2], pos[i + 3], pos[i + 4]) });
            return list;
        }

        /// <summary>
        /// Reads and checks a signature: SM2 ones here, on Portable.BouncyCastle, the others through
        /// iTextSharp.LGPLv2.Core.
        /// </summary>
        public PdfPKCS7 VerifySignature(string name)
        {
            iTextSharp.text.pdf.PdfDictionary v = _fields.GetSignatureDictionary(name);
            iTextSharp.text.pdf.PdfString contents = v == null ? null : v.GetAsString(iTextSharp.text.pdf.PdfName.Contents);
            byte[] source = _reader.SourceBytes();
            if (contents != null && source != null && PdfPKCS7.IsSm2(contents.GetOriginalBytes()))
            {
                long[] range = v.GetAsArray(iTextSharp.text.pdf.PdfName.Byterange).AsLongArray();
                var signed = new MemoryStream();
                for (int i = 0; i + 1 < range.Length; i += 2)
                {
                    if (range[i] + range[i + 1] > source.Length) return null;
                    signed.Write(source, (int)range[i], (int)range[i + 1]);
                }
                iTextSharp.text.pdf.PdfString reason = v.GetAsString(iTextSharp.text.pdf.PdfName.Reason);
                return PdfPKCS7.ReadSm2(contents.GetOriginalBytes(), signed.ToArray(), reason == null ? null : reason.ToUnicodeString());
            }
            var pk = _fields.VerifySignature(name);
            return pk == null ? null : new PdfPKCS7(pk);
        }

        /// <summary>True when the signature covers the document's latest revision.</summary>
        public bool IsLastSignature(string name)
        {
            return _fields.GetRevision(name) == _fields.TotalRevisions;
        }

        /// <summary>
        /// The document as it was before the revision that added this signature: the bytes up to
        /// the end-of-file mark that precedes the signature's own revision; null when there is none
        /// (the signature was written into the only revision).
        /// </summary>
        public Stream ExtractLastRevision(string name)
        {
            iTextSharp.text.pdf.PdfDictionary v = _fields.GetSignatureDictionary(name);
            if (v == null) return null;
            iTextSharp.text.pdf.PdfArray range = v.GetAsArray(iTextSharp.text.pdf.PdfName.Byterange);
            long contentsStart = range.AsLongArray()[1];
            byte[] data = _reader.SourceBytes();
            if (data == null) return null;
            byte[] eof = System.Text.Encoding.ASCII.GetBytes("%%EOF");
            for (long i = Math.Min(contentsStart, data.Length) - eof.Length; i >= 0; i--)
            {
                bool match = true;
                for (int k = 0; k < eof.Length && match; k++) match = data[i + k] == eof[k];
                if (!match) continue;
                long end = i + eof.Length;
                // The end-of-line that closes the mark belongs to the earlier revision.
                if (end < data.Length && data[end] == '\r') end++;
                if (end < data.Length && data[end] == '\n') end++;
                return new MemoryStream(data, 0, (int)end);
            }
            return null;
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
                    if (key == "Kids" && value is IList<INullValueDictionary<String, Object>> kids) value = FromReal(kids);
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
                    if (pair.Key == "Kids" && value is IList<Dictionary<String, Object>> kids) value = ToReal(kids);
                    map[pair.Key] = value;
                }
                result.Add(map);
            }
            return result;
        }
    }

    /// <summary>
    /// iTextSharp 5's PdfWriter: holds the real writer and hands each call on to it; the outline is
    /// taken as plain dictionaries. It converts to and from the real writer.
    /// </summary>
    public class PdfWriter : IDisposable
    {
        private readonly iTextSharp.text.pdf.PdfWriter _writer;

        private PdfWriter(iTextSharp.text.pdf.PdfWriter writer) { _writer = writer; }

        public static implicit operator iTextSharp.text.pdf.PdfWriter(PdfWriter writer) { return writer == null ? null : writer._writer; }
        public static implicit operator PdfWriter(iTextSharp.text.pdf.PdfWriter writer) { return writer == null ? null : new PdfWriter(writer); }

        public static PdfWriter GetInstance(iTextSharp.text.Document document, Stream os)
        {
            return new PdfWriter(iTextSharp.text.pdf.PdfWriter.GetInstance(document, os));
        }

        public IList<Dictionary<String, Object>> Outlines { set { _writer.Outlines = SimpleBookmark.ToReal(value); } }
        public iTextSharp.text.pdf.PdfContentByte DirectContent { get { return _writer.DirectContent; } }
        public iTextSharp.text.pdf.PdfIndirectReference PdfIndirectReference { get { return _writer.PdfIndirectReference; } }
        public iTextSharp.text.Rectangle CropBoxSize { set { _writer.CropBoxSize = value; } }

        public iTextSharp.text.pdf.PdfImportedPage GetImportedPage(iTextSharp.text.pdf.PdfReader reader, int pageNumber)
        {
            return _writer.GetImportedPage(reader, pageNumber);
        }

        public void Close() { _writer.Close(); }
        public void Dispose() { _writer.Dispose(); }
    }

    public class PdfStamper : IDisposable
    {
        private readonly iTextSharp.text.pdf.PdfStamper _stamper;
        private readonly PdfReader _reader;
        private PdfSignatureAppearance _sap;

        private PdfStamper(iTextSharp.text.pdf.PdfStamper stamper, PdfReader reader) { _stamper = stamper; _reader = reader; }

        public PdfStamper(PdfReader reader, Stream os) : this(new iTextSharp.text.pdf.PdfStamper(reader, os), reader) { }

        /// <summary>
        /// Unlike iTextSharp, the vendor's version leaves os open when the signature is closed:
        /// LanvaNia reads the signed document back from it afterwards. The signed document is
        /// built in memory, not in tempFile: iTextSharp.LGPLv2.Core keeps its temporary file open
        /// for writing while it reopens it to pre-close the signature, which fails on a system that
        /// enforces file sharing.
        /// </summary>
        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion, string tempFile, bool append)
        {
            return new PdfStamper(iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, new KeepOpenStream(os), pdfVersion, null, append), reader);
        }

        private sealed class KeepOpenStream : Stream
        {
            private readonly Stream _inner;
            public KeepOpenStream(Stream inner) { _inner = inner; }
            public override bool CanRead { get { return _inner.CanRead; } }
            public override bool CanSeek { get { return _inner.CanSeek; } }
            public override bool CanWrite { get { return _inner.CanWrite; } }
            public override long Length { get { return _inner.Length; } }
            public override long Position { get { return _inner.Position; } set { _inner.Position = value; } }
            public override void Flush() { _inner.Flush(); }
            public override int Read(byte[] buffer, int offset, int count) { return _inner.Read(buffer, offset, count); }
            public override long Seek(long offset, SeekOrigin origin) { return _inner.Seek(offset, origin); }
            public override void SetLength(long value) { _inner.SetLength(value); }
            public override void Write(byte[] buffer, int offset, int count) { _inner.Write(buffer, offset, count); }
            public override void Close() { _inner.Flush(); }
        }

        public PdfSignatureAppearance SignatureAppearance
        {
            get
            {
                if (_sap == null && _stamper.SignatureAppearance != null) _sap = new PdfSignatureAppearance(_stamper.SignatureAppearance);
                return _sap;
            }
        }

        public PdfReader Reader { get { return _reader; } }
        public PdfWriter Writer { get { return _stamper.Writer; } }

        public iTextSharp.text.pdf.PdfContentByte GetOverContent(int pageNum) { return _stamper.GetOverContent(pageNum); }
        public iTextSharp.text.pdf.PdfContentByte GetUnderContent(int pageNum) { return _stamper.GetUnderContent(pageNum); }
        public void AddAnnotation(iTextSharp.text.pdf.PdfAnnotation annot, int page) { _stamper.AddAnnotation(annot, page); }

        public bool FormFlattening { set { _stamper.FormFlattening = value; } }

        public void Close() { _stamper.Close(); }
        public void Dispose() { _stamper.Dispose(); }
    }

    public class PdfSignatureAppearance
    {
        /// <summary>iTextSharp 5's names for what a visible signature shows.</summary>
        public enum RenderingMode { DESCRIPTION, NAME_AND_DESCRIPTION, GRAPHIC_AND_DESCRIPTION, GRAPHIC }

        private readonly iTextSharp.text.pdf.PdfSignatureAppearance _sap;
        private RenderingMode _mode;

        internal PdfSignatureAppearance(iTextSharp.text.pdf.PdfSignatureAppearance sap) { _sap = sap; }

        public void SetVisibleSignature(iTextSharp.text.Rectangle pageRect, int page, string fieldName)
        {
            _sap.SetVisibleSignature(pageRect, page, fieldName);
        }

        public iTextSharp.text.Image SignatureGraphic { get { return _sap.SignatureGraphic; } set { _sap.SignatureGraphic = value; } }

        /// <summary>
        /// iTextSharp.LGPLv2.Core draws the graphic only beside a description, so GRAPHIC is drawn
        /// as GRAPHIC_AND_DESCRIPTION (LanvaNia sets an empty description).
        /// </summary>
        public RenderingMode SignatureRenderingMode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                switch (value)
                {
                    case RenderingMode.DESCRIPTION: _sap.Render = iTextSharp.text.pdf.PdfSignatureAppearance.SignatureRender.Description; break;
                    case RenderingMode.NAME_AND_DESCRIPTION: _sap.Render = iTextSharp.text.pdf.PdfSignatureAppearance.SignatureRender.NameAndDescription; break;
                    default: _sap.Render = iTextSharp.text.pdf.PdfSignatureAppearance.SignatureRender.GraphicAndDescription; break;
                }
            }
        }

        /// <summary>The signer's certificate, which iTextSharp 5 drew into the default description.</summary>
        public Org.BouncyCastle.X509.X509Certificate Certificate { get; set; }

        public bool Acro6Layers { get { return _sap.Acro6Layers; } set { _sap.Acro6Layers = value; } }
        public string Layer2Text { get { return _sap.Layer2Text; } set { _sap.Layer2Text = value; } }
        public iTextSharp.text.pdf.PdfDictionary CryptoDictionary { get { return _sap.CryptoDictionary; } set { _sap.CryptoDictionary = value; } }
        public string Reason { get { return _sap.Reason; } set { _sap.Reason = value; } }
        public string Location { get { return _sap.Location; } set { _sap.Location = value; } }
        public string Contact { get { return _sap.Contact; } set { _sap.Contact = value; } }
        public string FieldName { get { return _sap.FieldName; } }
        public DateTime SignDate { get { return _sap.SignDate; } set { _sap.SignDate = value; } }

        public bool IsInvisible() { return _sap.IsInvisible(); }

        /// <summary>The appearance of the visible signature as it stands now.</summary>
        public iTextSharp.text.pdf.PdfTemplate GetReAppearance() { return _sap.GetAppearance(); }

        public void PreClose(Dictionary<iTextSharp.text.pdf.PdfName, int> exclusionSizes)
        {
            var sizes = new NullValueDictionary<iTextSharp.text.pdf.PdfName, int>();
            foreach (var pair in exclusionSizes) sizes[pair.Key] = pair.Value;
            _sap.PreClose(sizes);
        }

        /// <summary>Pre-closes a merge signature: the merge range is kept for GetMergeRangeStream.</summary>
        public void PreClose(Dictionary<iTextSharp.text.pdf.PdfName, int> exclusionSizes, bool isMerge, long mergeRange)
        {
            if (isMerge) MergeRangeInfo = mergeRange;
            PreClose(exclusionSizes);
        }

        public Stream GetRangeStream() { return _sap.RangeStream; }

        /// <summary>Length of the part of the document that a merge signature covers.</summary>
        public long MergeRangeInfo { get; set; }

        /// <summary>
        /// The first MergeRangeInfo bytes of the signed range: in an appended signature, the
        /// document as it was before this signature.
        /// </summary>
        public Stream GetMergeRangeStream()
        {
            Stream range = _sap.RangeStream;
            byte[] buf = new byte[MergeRangeInfo];
            int n = 0, r;
            while (n < buf.Length && (r = range.Read(buf, n, buf.Length - n)) > 0) n += r;
            range.Close();
            if (n < buf.Length) throw new IOException("The merge range is longer than the signed range.");
            return new MemoryStream(buf);
        }

        public void Close(iTextSharp.text.pdf.PdfDictionary update) { _sap.Close(update); }
    }

    /// <summary>iTextSharp 5 members of real iTextSharp types that LanvaNia calls.</summary>
    public static class ITextSharp5Members
    {
        extension(iTextSharp.text.pdf.PdfName)
        {
            public static iTextSharp.text.pdf.PdfName CONTENTS => iTextSharp.text.pdf.PdfName.Contents;
            public static iTextSharp.text.pdf.PdfName CONTACTINFO => iTextSharp.text.pdf.PdfName.Contactinfo;
            public static iTextSharp.text.pdf.PdfName BYTERANGE => iTextSharp.text.pdf.PdfName.Byterange;
            public static iTextSharp.text.pdf.PdfName ADOBE_PPKMS => iTextSharp.text.pdf.PdfName.AdobePpkms;
            public static iTextSharp.text.pdf.PdfName ADBE_PKCS7_SHA1 => iTextSharp.text.pdf.PdfName.AdbePkcs7Sha1;
            public static iTextSharp.text.pdf.PdfName ADBE_PKCS7_DETACHED => iTextSharp.text.pdf.PdfName.AdbePkcs7Detached;
            public static iTextSharp.text.pdf.PdfName RECT => iTextSharp.text.pdf.PdfName.Rect;
            public static iTextSharp.text.pdf.PdfName ANNOTS => iTextSharp.text.pdf.PdfName.Annots;
            public static iTextSharp.text.pdf.PdfName SUBTYPE => iTextSharp.text.pdf.PdfName.Subtype;
            public static iTextSharp.text.pdf.PdfName TEXT => iTextSharp.text.pdf.PdfName.Text;
        }

        extension(iTextSharp.text.pdf.PdfAnnotation)
        {
            public static iTextSharp.text.pdf.PdfName APPEARANCE_NORMAL => iTextSharp.text.pdf.PdfAnnotation.AppearanceNormal;
        }

        extension(iTextSharp.text.pdf.security.CryptoStandard)
        {
            public static iTextSharp.text.pdf.security.CryptoStandard CMS => iTextSharp.text.pdf.security.CryptoStandard.Cms;
        }

        extension(iTextSharp.text.pdf.PdfArray array)
        {
            public long[] AsLongArray()
            {
                long[] result = new long[array.Size];
                for (int i = 0; i < result.Length; i++) result[i] = array.GetAsNumber(i).LongValue;
                return result;
            }
        }
    }
}
