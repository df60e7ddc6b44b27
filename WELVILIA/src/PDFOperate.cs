/*
 * Merges PDF files into one output PDF, rebuilding an outline (bookmarks) and stamping a
 * watermark, page number or footer, and title on each page. MergePDF reads an XML list of files,
 * imports each file's pages through the public AddFilePage, and builds the outline as it goes.
 * MergeWithWater rewrites one existing PDF in place through a temporary copy, using the private
 * AddFilePage overload. Both hand the watermark image and text settings to a PdfPageEvents
 * instance, which draws them as each page ends. On failure the public methods return false and
 * leave the message and the failing file in errormessage and errorfilename.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Xml;
using iTextSharp.text.pdf.draw;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Policy;
using System.Windows.Forms;

namespace WELVILIA
{
    public class PDFOperate
    {
        #region 属性
        /// <summary>
        /// Set by the catch blocks of the merge methods and read through ErrorMessage after a call
        /// returns false.
        /// </summary>
        private String errormessage = "";
        public string ErrorMessage
        {
            get { return errormessage; }
        }
        /// <summary>
        /// Holds the file name being processed when MergePDF or MergeWithWater failed;
        /// MergePDFWithPath resets it to empty.
        /// </summary>
        private String errorfilename = "";
        public string GetErrorFilePath()
        {
            return errorfilename;
        }
        #endregion
        
        #region 合并pdf文件方法
        /// <summary>
        /// Returns true once the merged file is written. Any exception, including a malformed
        /// FileXMLInfo, a missing bname attribute or a non-numeric NodePage, is caught and turned
        /// into false with the error fields set. Only the file that was current at that moment is
        /// recorded.
        /// </summary>
        public bool MergePDF(string destFile, string FileXMLInfo, bool IsNeedLink, bool IsNeedShowPageNum = false, string onTitle = "", string stJPGFilePath = "", string onFooter = "")
        {
            string filename = "";
            Document document = null;
            IList<Dictionary<String, Object>> bookmarksall = null;
            Dictionary<String, Object> mainbookmarks = null;
            BaseFont bfChinese;
            iTextSharp.text.Font fntChinese;
            try
            {
                // Loads face index 1 of the SimSun collection from the Windows fonts folder with
                // Identity-H encoding, so Chinese text can be drawn. If the font is missing, the
                // method fails before the output file is created.
                bfChinese = BaseFont.CreateFont(Environment.GetEnvironmentVariable("windir") + "\\fonts\\simsun.ttc,1", BaseFont.IDENTITY_H, false);
                fntChinese = new iTextSharp.text.Font(bfChinese, 12, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(FileXMLInfo);
                // Uses A4 pages with 50 pt margins. The margins only affect where PdfPageEvents
                // places text; each imported page later replaces the page size.
                document = new Document(PageSize.A4, 50f,50f,50f,50f);
                bookmarksall = new List<Dictionary<String, Object>>();

                using (FileStream fileStream = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                {
                    iTextSharp.text.Image image = null;
                    PdfWriter writer = PdfWriter.GetInstance(document, fileStream);

                    #region 读取水印文件
                    // The watermark is optional: a path that does not exist leaves image null, and
                    // no watermark is drawn.
                    if (File.Exists(stJPGFilePath))
                    {
                        byte[] signbytes = File.ReadAllBytes(stJPGFilePath);
                        System.Drawing.Image sjesignimagebaseimage = new Bitmap(new MemoryStream(signbytes));
                        // Compares pixel dimensions with page points. An image smaller than the
                        // page is tiled across a fixed 1707x2270 bitmap, so a small stamp repeats
                        // over the whole sheet. A larger image is used unchanged.
                        if (sjesignimagebaseimage.Width < document.PageSize.Width && sjesignimagebaseimage.Height < document.PageSize.Height)
                        {
                            Bitmap resultimage = new Bitmap(1707, 2270);
                            Graphics g = Graphics.FromImage(resultimage);

                            System.Drawing.Rectangle myrect = new System.Drawing.Rectangle(0, 0, resultimage.Width, resultimage.Height);
                            TextureBrush mybrush = new TextureBrush(sjesignimagebaseimage, WrapMode.Tile);
                            g.FillRectangle(mybrush, myrect);

                            sjesignimagebaseimage.Dispose();
                            sjesignimagebaseimage = resultimage;
                        }

                        // Re-encodes the bitmap as JPEG so iTextSharp can load it. It is then
                        // anchored at the lower-left corner and stretched to 1024x1362 points,
                        // whatever the page size.
                        MemoryStream msresult = new MemoryStream();
                        sjesignimagebaseimage.Save(msresult, ImageFormat.Jpeg);
                        msresult.Position = 0;
                        image = iTextSharp.text.Image.GetInstance(msresult);
                        image.SetAbsolutePosition(0, 0);
                        image.ScaleAbsolute(1024f, 1362f);
                    }
                    #endregion
                    // The page event must be attached before document.Open(), because
                    // OnOpenDocument creates the template that OnEndPage uses.
                    writer.PageEvent = new PdfPageEvents(bfChinese, image, IsNeedShowPageNum, onTitle, onFooter);
                    document.Open();
                    XmlNodeList nodemainlist = xmlDoc.SelectNodes("/files/file");
                    // currentpage counts output pages added so far, and bookmark targets are
                    // derived from it. startpage and pagecal handle a node that names the same
                    // file as the node before it.
                    String filenamelast = "";
                    Boolean pagecal = false;
                    int startpage = 0;
                    int currentpage = 0;
                    foreach (XmlNode node in nodemainlist)
                    {
                        // A node whose first child is a file element is a group: its first child's
                        // text becomes the file name used for same-file detection and error
                        // reporting.
                        if (node.ChildNodes.Count > 0 && node.ChildNodes[0].Name == "file") filename = node.ChildNodes[0].InnerText;
                        else filename = node.InnerText;
                        Boolean issamefile = filename == filenamelast;
                        // When both the current and the previous file names are empty, pagecal is
                        // set, so the same-file branch below does not rewind currentpage.
                        if (string.IsNullOrEmpty(filename + filenamelast)) {
                            pagecal = true;
                        }
                        // On the first repeat of a file, currentpage is saved in startpage and
                        // moved back by that file's page count. Example: file A of 5 pages added
                        // from page 0 gives currentpage 5; a repeat of A saves 5 and rewinds to 0,
                        // so its bookmark targets A's own pages.
                        if (issamefile)
                        {
                            if (!pagecal)
                            {
                                startpage = currentpage;
                                currentpage -= new PdfReader(filename).NumberOfPages;
                                pagecal = true;
                            }
                        }
                        else
                        {
                            // When a different file follows a run of repeats, the saved position
                            // is restored, so later files continue after the real last page.
                            if (pagecal) currentpage = startpage;
                            pagecal = false;
                        }
                        mainbookmarks = new Dictionary<String, Object>();
                        mainbookmarks["Title"] = node.Attributes["bname"].Value;
                        if (node.Attributes["NodePage"] != null)
                        {
                            var nodepage = int.Parse(node.Attributes["NodePage"].Value);
                            // The outline page string is "page FitH top". Example: currentpage 10
                            // and NodePage 2 give "13 FitH 806", that is, page 13 with a
                            // horizontal fit at y 806.
                            mainbookmarks["Page"] = (1 + currentpage + nodepage) + " FitH 806";
                        }
                        else
                        {
                            mainbookmarks["Page"] = (1 + currentpage) + " FitH 806";
                        }
                        mainbookmarks["Action"] = "GoTo";
                        if (node.ChildNodes.Count > 0 && node.ChildNodes[0].Name == "file")
                        {
                            var childbookmarks = new List<Dictionary<String, Object>>();
                            IList<Dictionary<String, Object>> childbookls;
                            foreach (XmlNode childnode in node.ChildNodes)
                            {
                                var bookmarks = new Dictionary<String, Object>();
                                bookmarks["Title"] = childnode.Attributes["bname"].Value;
                                if (childnode.Attributes["NodePage"] != null)
                                {
                                    var nodepage = int.Parse(childnode.Attributes["NodePage"].Value);
                                    bookmarks["Page"] = (1 + currentpage + nodepage) + " FitH 806";
                                }
                                else
                                {
                                    bookmarks["Page"] = (1 + currentpage) + " FitH 806";
                                }
                                bookmarks["Action"] = "GoTo";

                                // A child whose text equals filenamelast is bookmarked but not
                                // imported again. After an import, filenamelast becomes the
                                // group's first file name, not the child's own name.
                                if (filenamelast != childnode.InnerText)
                                {
                                    // When issamefile is true, AddFilePage imports nothing and
                                    // returns a page number taken from the source file's bookmark
                                    // titled bname, so currentpage advances by that number instead
                                    // of by a page count.
                                    currentpage += AddFilePage(document, writer, childnode.InnerText, childnode.Attributes["bname"].Value, issamefile, IsNeedLink);
                                    filenamelast = filename;
                                }
                                childbookmarks.Add(bookmarks);
                            }
                            mainbookmarks["Kids"] = childbookmarks;
                        }
                        else
                        {
                            currentpage += AddFilePage(document, writer, node.InnerText, node.Attributes["bname"].Value, issamefile, IsNeedLink);
                        }
                        bookmarksall.Add(mainbookmarks);
                        filenamelast = filename;
                    }
                    // The outline is assigned only when bookmarks exist, and it must be set before
                    // document.Close(), because the outline is written when the document closes.
                    if (bookmarksall != null && bookmarksall.Count > 0)
                    {
                        writer.Outlines = bookmarksall;
                    }
                    document.Close();
                }


            }
            catch (Exception e)
            {
                // filename holds the last file name resolved from the XML, which is not
                // necessarily the file that raised the error.
                errorfilename = filename;
                errormessage = e.Message.ToString();
                return false;
            }
            return true;
        }
        #endregion

        #region 合并pdf文件方法(传路径)
        /// <summary>
        /// FileXMLInfo is a path here. Its text is passed to MergePDF, and onFooter falls back to
        /// its empty default. This catch only sees failures from reading the XML file, because
        /// MergePDF catches its own errors.
        /// </summary>
        public bool MergePDFWithPath(string destFile, string FileXMLInfo, bool IsNeedLink, bool IsNeedShowPageNum = false, string onTitle = "", string stJPGFilePath = "")
        {
            try
            {
                string FileXMLInfotxt = File.ReadAllText(FileXMLInfo);
                return MergePDF(destFile, FileXMLInfotxt, IsNeedLink, IsNeedShowPageNum, onTitle, stJPGFilePath);
            }
            catch (Exception e)
            {
                errorfilename = "";
                errormessage = e.Message.ToString();
                return false;
            }
        }
        #endregion

        #region 合并附件策略2
        /// <summary>
        /// Re-renders destFile in place, adding the watermark and title and, when requested, page
        /// numbers. The source's outline is copied over.
        /// </summary>
        public bool MergeWithWater(string destFile, bool IsNeedLink, bool IsNeedShowPageNum, string onTitle, string stJPGFilePath)
        {
            string filename = destFile;
            Document document = null;
            try
            {
                // Copies the input into a FileTemp folder under the program's start-up directory,
                // under a GUID name. If that folder does not exist, the copy throws and the method
                // returns false.
                string sourcefile = System.Windows.Forms.Application.StartupPath + "\\FileTemp\\" + System.Guid.NewGuid().ToString();
                System.IO.File.Copy(destFile, sourcefile, true);
                // Deletes the original repeatedly until it is gone, so the new FileStream below
                // starts a fresh file.
                while (System.IO.File.Exists(destFile))
                {
                    System.IO.File.Delete(destFile);
                }
                BaseFont bfChinese = BaseFont.CreateFont(Environment.GetEnvironmentVariable("windir") + "\\fonts\\simsun.ttc,1", BaseFont.IDENTITY_H, false);
                iTextSharp.text.Font fntChinese = new iTextSharp.text.Font(bfChinese, 12, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
                // Uses a default Document, so the watermark size test below compares against the
                // default page size; each imported page then sets its own size.
                document = new Document();
                ArrayList FileList = new ArrayList();
                using (FileStream fileStream = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                {
                    iTextSharp.text.Image image = null;
                    PdfWriter writer = PdfWriter.GetInstance(document, fileStream);

                    #region 读取水印文件
                    if (File.Exists(stJPGFilePath))
                    {
                        byte[] signbytes = File.ReadAllBytes(stJPGFilePath);
                        System.Drawing.Image sjesignimagebaseimage = new Bitmap(new MemoryStream(signbytes));
                        if (sjesignimagebaseimage.Width < document.PageSize.Width && sjesignimagebaseimage.Height < document.PageSize.Height)
                        {
                            Bitmap resultimage = new Bitmap(1707, 2270);
                            Graphics g = Graphics.FromImage(resultimage);

                            System.Drawing.Rectangle myrect = new System.Drawing.Rectangle(0, 0, resultimage.Width, resultimage.Height);
                            TextureBrush mybrush = new TextureBrush(sjesignimagebaseimage, WrapMode.Tile);
                            g.FillRectangle(mybrush, myrect);

                            sjesignimagebaseimage.Dispose();
                            sjesignimagebaseimage = resultimage;
                        }

                        MemoryStream msresult = new MemoryStream();
                        sjesignimagebaseimage.Save(msresult, ImageFormat.Jpeg);
                        msresult.Position = 0;
                        image = iTextSharp.text.Image.GetInstance(msresult);
                        image.SetAbsolutePosition(0, 0);
                        image.ScaleAbsolute(1024f, 1362f);
                    }
                    #endregion

                    writer.PageEvent = new PdfPageEvents(bfChinese, image, IsNeedShowPageNum, onTitle, "");
                    document.Open();
                    // Imports every page of the temporary copy and returns that copy's outline
                    // unchanged, so bookmarks keep their page numbers in the one-to-one copy.
                    IList<Dictionary<String, Object>> bookmarksall = AddFilePage(document, writer, sourcefile, IsNeedLink);
                    writer.Outlines = bookmarksall;
                    document.Close();
                }
                // The temporary copy is deleted only when it can be opened for read and write.
                // Otherwise it stays in FileTemp.
                var bFileOpen = IsFileOpen(sourcefile);
                if (!bFileOpen) System.IO.File.Delete(sourcefile);
            }
            catch (Exception ex)
            {
                errorfilename = filename;
                errormessage = ex.Message.ToString();
                return false;
            }
            return true;
        }
        #endregion

        #region AddFilePage
        /// <summary>
        /// Returns the number of pages appended, or 0 if path does not exist. When GetCurrentPos is
        /// true it appends nothing and instead returns the page number of the first top-level
        /// bookmark whose title equals Title. Example: "5 FitH 806" gives 5. With no match or no
        /// outline it returns 0.
        /// </summary>
        public static int AddFilePage(Document document, PdfWriter writer, String path, String Title, Boolean GetCurrentPos, Boolean IsNeedLink)
        {
            int GetRePage = 0;
            if (!File.Exists(path)) return 0;
            else
            {
                // Sets a static flag shared by all PdfReader instances before the reader is
                // created.
                PdfReader.debugmode = true;
                PdfReader src = new PdfReader(path);
                if (GetCurrentPos)
                {
                    var bookmarksall = SimpleBookmark.GetBookmark(src);
                    int maxpage = 0;
                    if (bookmarksall != null)
                    {
                        foreach (var things in bookmarksall)
                        {
                            if (things["Title"].ToString() == Title)
                            {
                                maxpage = int.Parse((things["Page"].ToString()).Split(' ')[0]);
                                break;
                            }
                        }
                    }
                    return maxpage;
                }
                for (int i = 1; i <= src.NumberOfPages; i++)
                {
                    iTextSharp.text.Rectangle pagesize = src.GetPageSizeWithRotation(i);
                    // Shifts the page box so its bottom sits at 0 and keeps its height. Example:
                    // bottom 10 and top 852 become bottom 0 and top 842. The new page then matches
                    // the imported content drawn from the origin.
                    pagesize.Top -= pagesize.Bottom;
                    pagesize.Bottom = 0f;
                    // SetPageSize affects only the next page, so it must come before NewPage().
                    document.SetPageSize(pagesize);
                    document.NewPage();
                    PdfImportedPage page = writer.GetImportedPage(src, i);
                    // Links are read only when IsNeedLink is set; otherwise the list stays null
                    // and the loop below is skipped.
                    List<PdfAnnotation.PdfImportedLink> importedPageImportedLinks = null;
                    //编辑pdf时，书签跟着编辑,所以加这个判断
                    if (IsNeedLink)
                        importedPageImportedLinks = src.GetLinks(i);
                    // Each matrix turns the rotated source content back into the upright page.
                    // Example: at 90° the content is rotated a quarter turn and moved up by the
                    // rotated page height, so it lands inside the page. Rotations other than 0,
                    // 90, 180 and 270 add no content.
                    switch (src.GetPageRotation(i))
                    {
                        case 0:
                            writer.DirectContent.AddTemplate(page, 1f, 0, 0, 1, 0, 0);
                            break;
                        case 90:
                            writer.DirectContent.AddTemplate(page, 0, -1f, 1f, 0, 0, src.GetPageSizeWithRotation(i).Height);
                            break;
                        case 180:
                            writer.DirectContent.AddTemplate(page, -1f, 0, 0, -1f, src.GetPageSizeWithRotation(i).Width, src.GetPageSizeWithRotation(i).Height);
                            break;
                        case 270:
                            writer.DirectContent.AddTemplate(page, 0, 1f, -1f, 0, src.GetPageSizeWithRotation(i).Width, 0);
                            break;
                    }

                    //编辑pdf时，书签跟着编辑,所以加这个判断
                    if (IsNeedLink)
                    {
                        for (int j = 0; j < importedPageImportedLinks.Count; j++)
                        {
                            PdfAnnotation.PdfImportedLink link = importedPageImportedLinks[j];
                            // The identity matrix leaves each link rectangle where it was on the
                            // source page. The link is recreated as an annotation for the writer
                            // and attached to the current output page.
                            link.TransformRect(1f, 0, 0, 1f, 0, 0);
                            writer.AddAnnotation(link.CreateAnnotation(writer));
                        }
                    }
                }
                GetRePage = src.NumberOfPages;
                // Frees the writer's data for this reader before closing it. Pages already
                // imported stay in the output.
                writer.FreeReader(src);
                src.Close();
                return GetRePage;
            }
        }
        #endregion

        #region AddFilePage
        /// <summary>
        /// Unlike the public overload, this one throws if srcFile is missing, keeps each page's
        /// rotated size without normalising its bottom, and returns the source outline instead of a
        /// page count.
        /// </summary>
        private static IList<Dictionary<String, Object>> AddFilePage(Document document, PdfWriter writer, String srcFile, Boolean IsNeedLink)
        {

            PdfReader.debugmode = true;
            PdfReader src = new PdfReader(srcFile);
            var bookmarksall = SimpleBookmark.GetBookmark(src);

            for (int i = 1; i <= src.NumberOfPages; i++)
            {
                document.SetPageSize(src.GetPageSizeWithRotation(i));
                document.NewPage();
                PdfImportedPage page = writer.GetImportedPage(src, i);
                List<PdfAnnotation.PdfImportedLink> importedPageImportedLinks = null;
                //编辑pdf时，书签跟着编辑,所以加这个判断
                if (IsNeedLink)
                    importedPageImportedLinks = src.GetLinks(i);
                switch (src.GetPageRotation(i))
                {
                    case 0:
                        writer.DirectContent.AddTemplate(page, 1f, 0, 0, 1, 0, 0);
                        break;
                    case 90:
                        writer.DirectContent.AddTemplate(page, 0, -1f, 1f, 0, 0, src.GetPageSizeWithRotation(i).Height);
                        break;
                    case 180:
                        writer.DirectContent.AddTemplate(page, -1f, 0, 0, -1f, src.GetPageSizeWithRotation(i).Width, src.GetPageSizeWithRotation(i).Height);
                        break;
                    case 270:
                        writer.DirectContent.AddTemplate(page, 0, 1f, -1f, 0, src.GetPageSizeWithRotation(i).Width, 0);
                        break;
                }

                //编辑pdf时，书签跟着编辑,所以加这个判断
                if (IsNeedLink)
                {
                    for (int j = 0; j < importedPageImportedLinks.Count; j++)
                    {
                        PdfAnnotation.PdfImportedLink link = importedPageImportedLinks[j];
                        link.TransformRect(1f, 0, 0, 1f, 0, 0);
                        writer.AddAnnotation(link.CreateAnnotation(writer));
                    }
                }
            }

            return bookmarksall;

        }
        #endregion
        /// <summary>
        /// Value that _lopen returns when it cannot open a file.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
        /// <summary>
        /// Returns false for a missing file. Otherwise it tries to open the file for read and write
        /// with no sharing restriction, and treats any failure to open as the file being open. A
        /// successful handle is closed at once.
        /// </summary>
        public static bool IsFileOpen(string strFilePath)
        {
            IntPtr vHandle = default(System.IntPtr);

            if (!File.Exists(strFilePath))
            {
                return false;
            }

            vHandle = _lopen(strFilePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            if (vHandle == HFILE_ERROR)
            {
                return true;
            }
            CloseHandle(vHandle);
            return false;
        }


        #region PdfPageEvents
        /// <summary>
        /// iTextSharp page-event handler that draws the footer, page number, title and watermark.
        /// Only OnOpenDocument and OnEndPage do work; the other callbacks are empty.
        /// </summary>
        public class PdfPageEvents : IPdfPageEvent
        {
            PdfContentByte _content = null;
            PdfTemplate _tpl;
            string _onTitle = "";
            string _onFooter = "";
            BaseFont _baseFont = null;
            iTextSharp.text.Image _WaterImage = null;
            Boolean _IsNeedShowPageNum = false;
            public PdfPageEvents(BaseFont bfBaseFont, iTextSharp.text.Image WaterImage, Boolean IsNeedShowPageNum, string onTitle, string onFooter)
            {
                _baseFont = bfBaseFont;
                _WaterImage = WaterImage;
                _IsNeedShowPageNum = IsNeedShowPageNum;
                _onTitle = onTitle;
                _onFooter = onFooter;
            }

            /// <summary>
            /// Runs on document.Open(), so _content and the 100x100 template exist before any page
            /// ends. The template's box starts at -20 so it extends below and left of its origin.
            /// </summary>
            public void OnOpenDocument(PdfWriter writer, Document document)
            {
                _content = writer.DirectContent;
                _tpl = writer.DirectContent.CreateTemplate(100, 100);
                _tpl.BoundingBox = new iTextSharp.text.Rectangle(-20, -20, 100, 100);
            }
            public void OnStartPage(PdfWriter writer, Document document)
            {
            }
            public void OnCloseDocument(PdfWriter writer, Document document)
            {
            }
            public void OnParagraph(PdfWriter writer, Document document, float paragraphPosition) { }
            public void OnParagraphEnd(PdfWriter writer, Document document, float paragraphPosition) { }
            public void OnChapter(PdfWriter writer, Document document, float paragraphPosition, Paragraph title) { }
            public void OnChapterEnd(PdfWriter writer, Document document, float paragraphPosition) { }
            public void OnSection(PdfWriter writer, Document document, float paragraphPosition, int depth, Paragraph title) { }
            public void OnSectionEnd(PdfWriter writer, Document document, float paragraphPosition) { }
            public void OnGenericTag(PdfWriter writer, Document document, iTextSharp.text.Rectangle rect, String text) { }

            /// <summary>
            /// Centres using the text width at 8 pt: half the page width minus half the text width,
            /// clamped to 0. Example: a 595 pt page and 100 pt text give 247.5.
            /// </summary>
            private float GetCenterTextPosition(String text, PdfWriter writer)
            {
                float textwidth = _baseFont.GetWidthPoint(text, 8);
                float mywprdth = (writer.PageSize.Width / 2) - textwidth / 2;
                return mywprdth < 0 ? 0 : mywprdth;
            }

            /// <summary>
            /// Page numbers and the footer exclude each other. When IsNeedShowPageNum is set, the
            /// footer text is never drawn.
            /// </summary>
            public void OnEndPage(PdfWriter writer, Document document)
            {
                if (_IsNeedShowPageNum)
                {
                    // Draws the page number in 12 pt at y 16, ending one "0" width before the
                    // right margin. Example: Right 545, number width 13, digit width 6.5 give x
                    // 525.5.
                    String pageNumberText = writer.PageNumber.ToString();
                    float len = _baseFont.GetWidthPoint(pageNumberText, 12);
                    var _Bottom = document.Bottom - 20;
                    float w4 = _baseFont.GetWidthPoint("0", 12);
                    _content.BeginText();
                    _content.SetFontAndSize(_baseFont, 12);
                    _content.SetTextMatrix(document.Right - len - w4, 16);
                    _content.ShowText(pageNumberText);
                    _content.EndText();
                    _content.AddTemplate(_tpl, document.Right - w4, _Bottom);
                }
                else
                {
                    if (!string.IsNullOrEmpty(_onFooter))
                    {
                        // The footer is centred horizontally at y 16 on every page.
                        String footerText = _onFooter;
                        float len = _baseFont.GetWidthPoint(footerText, 12);
                        var _Bottom = document.Bottom - 20;
                        float w4 = _baseFont.GetWidthPoint("0", 12);
                        _content.BeginText();
                        _content.SetFontAndSize(_baseFont, 12);
                        _content.SetTextMatrix(GetCenterTextPosition(footerText, writer), 16);
                        _content.ShowText(footerText);
                        _content.EndText();
                        _content.AddTemplate(_tpl, document.Right - w4, _Bottom);
                    }
                }
                // The title is drawn 30 pt below the top edge of each page, centred with
                // GetCenterTextPosition.
                if (_onTitle != "")
                {
                    String titleText = _onTitle;
                    _content.BeginText();
                    _content.SetFontAndSize(_baseFont, 12);
                    _content.SetTextMatrix(GetCenterTextPosition(titleText, writer), writer.PageSize.Height - 30);
                    _content.ShowText(titleText);
                    _content.EndText();
                    _content.AddTemplate(_tpl, document.Right - 100, document.Bottom - 100);
                }
                if (_WaterImage != null)
                {
                    // The watermark goes into the under-content layer, so it appears behind the
                    // imported page. SaveState and RestoreState keep its graphics state from
                    // affecting later drawing.
                    PdfContentByte cd = writer.DirectContentUnder;
                    cd.SaveState();
                    cd.AddImage(_WaterImage);
                    cd.RestoreState();
                }
            }

        }
        #endregion
    }
}
