// Stand-in for the vendor class XS_PDF_DoS.text.PDFfactory that shipped inside the renamed
// iTextSharp 5 (one of the three merge engines of WELVILIA.text.PDFfactory). Written from its
// callers: it merges the files of an XML list <files><file bname="...">path</file>...</files> into
// one PDF with one bookmark per file, and numbers the pages of a PDF; both hand on to
// iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.util;

namespace XS_PDF_DoS.text
{
    public class PDFfactory
    {
        private string errorFilePath = "";

        public string GetErrorFilePath()
        {
            return errorFilePath;
        }

        public bool MergePdfFilesOverloadXML(string outputPath, string xmlstring)
        {
            errorFilePath = "";
            string current = "";
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlstring);
                var outlines = new List<INullValueDictionary<string, object>>();
                using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                {
                    iTextSharp.text.Document document = new iTextSharp.text.Document();
                    iTextSharp.text.pdf.PdfCopy copy = new iTextSharp.text.pdf.PdfCopy(document, fs);
                    document.Open();
                    int pages = 0;
                    foreach (XmlNode node in xml.SelectNodes("/files/file"))
                    {
                        current = node.InnerText;
                        iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(current);
                        var mark = new NullValueDictionary<string, object>();
                        mark["Title"] = node.Attributes["bname"] != null ? node.Attributes["bname"].Value : Path.GetFileNameWithoutExtension(current);
                        mark["Action"] = "GoTo";
                        mark["Page"] = (pages + 1) + " FitH 806";
                        outlines.Add(mark);
                        for (int i = 1; i <= reader.NumberOfPages; i++)
                            copy.AddPage(copy.GetImportedPage(reader, i));
                        pages += reader.NumberOfPages;
                        copy.FreeReader(reader);
                        reader.Close();
                    }
                    copy.Outlines = outlines;
                    document.Close();
                }
            }
            catch (Exception)
            {
                errorFilePath = current;
                return false;
            }
            return true;
        }

        public bool AddPageNum(string filePath)
        {
            try
            {
                byte[] source = File.ReadAllBytes(filePath);
                iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(source);
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(reader, fs);
                    iTextSharp.text.pdf.BaseFont font = iTextSharp.text.pdf.BaseFont.CreateFont(
                        iTextSharp.text.pdf.BaseFont.HELVETICA, iTextSharp.text.pdf.BaseFont.WINANSI, false);
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        iTextSharp.text.Rectangle size = reader.GetPageSizeWithRotation(i);
                        iTextSharp.text.pdf.PdfContentByte over = stamper.GetOverContent(i);
                        over.BeginText();
                        over.SetFontAndSize(font, 12);
                        over.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER, i.ToString(), size.Width / 2, 16, 0);
                        over.EndText();
                    }
                    stamper.Close();
                }
                reader.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
