// Stand-in for DrabeRiaSharp, the renamed and extended iTextSharp 5 that LanvaNia calls. The names
// that iTextSharp.LGPLv2.Core (iTextSharp 4.1.6's API) serves as LanvaNia calls them are handed on
// to it here; the other files of this folder hold the types whose members differ or that it lacks.
global using Document = iTextSharp.text.Document;
global using PageSize = iTextSharp.text.PageSize;
global using PdfCopy = iTextSharp.text.pdf.PdfCopy;
global using PdfImportedPage = iTextSharp.text.pdf.PdfImportedPage;
global using PdfContentByte = iTextSharp.text.pdf.PdfContentByte;
global using PdfTemplate = iTextSharp.text.pdf.PdfTemplate;
global using PdfName = iTextSharp.text.pdf.PdfName;
global using PdfObject = iTextSharp.text.pdf.PdfObject;
global using PdfDictionary = iTextSharp.text.pdf.PdfDictionary;
global using PdfString = iTextSharp.text.pdf.PdfString;
global using PdfArray = iTextSharp.text.pdf.PdfArray;
global using PdfLiteral = iTextSharp.text.pdf.PdfLiteral;
global using PdfSignature = iTextSharp.text.pdf.PdfSignature;
global using PdfDate = iTextSharp.text.pdf.PdfDate;
global using PdfEncryptor = iTextSharp.text.pdf.PdfEncryptor;
global using PdfFormField = iTextSharp.text.pdf.PdfFormField;
global using PdfAnnotation = iTextSharp.text.pdf.PdfAnnotation;
global using PdfIndirectReference = iTextSharp.text.pdf.PdfIndirectReference;
global using BaseFont = iTextSharp.text.pdf.BaseFont;
global using CryptoStandard = iTextSharp.text.pdf.security.CryptoStandard;
global using BaseColor = iTextSharp.text.BaseColor;
global using PRIndirectReference = iTextSharp.text.pdf.PrIndirectReference;
