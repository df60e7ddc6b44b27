// WELVILIA calls iTextSharp 5 (iTextSharp.text, .pdf, .pdf.draw). iTextSharp.LGPLv2.Core
// (iTextSharp 4.1.6's API) serves those namespaces; the names below are the iTextSharp 5 types whose
// members it calls with other types, which Facade.cs stands in for, and Extensions.cs holds the
// iTextSharp 5 members the real types lack.
global using PdfWriter = XS_PDF_DoS.text.pdf.PdfWriter;
global using IPdfPageEvent = XS_PDF_DoS.text.pdf.IPdfPageEvent;
global using SimpleBookmark = XS_PDF_DoS.text.pdf.SimpleBookmark;
global using XS_PDF_DoS.text;
