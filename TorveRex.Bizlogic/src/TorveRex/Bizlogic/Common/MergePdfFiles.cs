using System.Collections.Generic;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Merges PDF files listed in a "&lt;files&gt;&lt;file bname='…'&gt;path&lt;/file&gt;…&lt;/files&gt;" text into one
    /// (written for the build: 019's FileViewHelper and 027 call TorveRex.Bizlogic.Common.MergePdfFiles,
    /// which no part holds). It hands on to the maker's merging library WELVILIA (003): plain files
    /// through PDFOperate.MergePDF, sealed files through PDFfactory, which keeps the seals of the
    /// signing engine that made them. Each method answers "" on success, else the error.
    /// </summary>
    public static class MergePdfFiles
    {
        /// <summary>The viewer types of 018's XS engine: PDF38 and the viewers built on it (PDF63, PDF73).</summary>
        private static readonly List<string> XSPdfTypes = new List<string> { "38", "63", "73" };

        /// <summary>The H5 viewer types (the list PDFShowHelper.H5PdfTypeList holds).</summary>
        private static readonly List<string> H5PdfTypes = new List<string> { "65", "70", "200", "201", "204", "156" };

        public static bool IsXSPDF(string pdfType)
        {
            return XSPdfTypes.Contains(pdfType);
        }

        /// <summary>
        /// Whether files of this type are merged by the DJ engine (PDFfactory.MergePdfFilesOverloadXML4DJ);
        /// no part names a viewer type of that engine, so none is known here.
        /// </summary>
        public static bool IsDJPDF(string pdfType)
        {
            return false;
        }

        public static bool IsH5PDF(string pdfType)
        {
            return H5PdfTypes.Contains(pdfType);
        }

        /// <summary>Merges plain files, with links, page numbers, a title and a watermark image as asked.</summary>
        public static string MergePDF(string destFile, string filesXml, bool isNeedLink, bool isNeedShowPageNum, string onTitle, string jpgFilePath)
        {
            WELVILIA.PDFOperate op = new WELVILIA.PDFOperate();
            if (op.MergePDF(destFile, filesXml, isNeedLink, isNeedShowPageNum, onTitle, jpgFilePath))
                return "";
            return string.IsNullOrEmpty(op.ErrorMessage) ? "合并PDF文件失败：" + op.GetErrorFilePath() : op.ErrorMessage;
        }

        /// <summary>Merges files sealed by the XS engine, keeping their seals; page numbers are added after.</summary>
        public static string MergePDFWidhQZandLog(string destFile, string filesXml, bool isNeedLink, bool isNeedShowPageNum, string onTitle, string jpgFilePath)
        {
            WELVILIA.text.PDFfactory factory = new WELVILIA.text.PDFfactory();
            if (!factory.MergePdfFilesOverloadXML(destFile, filesXml))
                return "合并PDF文件失败：" + factory.GetErrorFilePath();
            if (isNeedShowPageNum && !factory.AddPageNum(destFile))
                return "添加页码失败：" + destFile;
            return "";
        }

        /// <summary>Merges files sealed by the DJ engine, keeping their seals.</summary>
        public static string MergePDFWidhQZ4DJ(string destFile, string filesXml, bool isNeedLink, bool isNeedShowPageNum, string onTitle, string jpgFilePath)
        {
            if (!new WELVILIA.text.PDFfactory().MergePdfFilesOverloadXML4DJ(destFile, filesXml))
                return "合并PDF文件失败：" + destFile;
            return "";
        }

        /// <summary>Merges files sealed in the H5 viewer (or by the XS engine), keeping their seals; page numbers are added after.</summary>
        public static string MergePdfFilesOverloadXML(string destFile, string filesXml, bool isNeedLink, bool isNeedShowPageNum, string onTitle, string jpgFilePath)
        {
            return MergePDFWidhQZandLog(destFile, filesXml, isNeedLink, isNeedShowPageNum, onTitle, jpgFilePath);
        }
    }
}
