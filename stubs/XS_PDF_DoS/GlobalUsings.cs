// Stand-in for the renamed iTextSharp 5 that WELVILIA calls as XS_PDF_DoS.text(.pdf, .pdf.draw).
// The names that iTextSharp.LGPLv2.Core (iTextSharp 4.1.6's API) serves as they are called are
// handed on to it here; Facade.cs holds the few types whose members differ.
global using Document = iTextSharp.text.Document;
global using PageSize = iTextSharp.text.PageSize;
global using Paragraph = iTextSharp.text.Paragraph;
global using BaseColor = iTextSharp.text.BaseColor;
global using BaseFont = iTextSharp.text.pdf.BaseFont;
global using PdfContentByte = iTextSharp.text.pdf.PdfContentByte;
global using PdfTemplate = iTextSharp.text.pdf.PdfTemplate;
global using PdfImportedPage = iTextSharp.text.pdf.PdfImportedPage;
global using PdfAnnotation = iTextSharp.text.pdf.PdfAnnotation;
global using PdfCopy = iTextSharp.text.pdf.PdfCopy;
