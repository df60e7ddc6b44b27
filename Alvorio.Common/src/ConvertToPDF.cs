using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Alvorio.Common
{
    /// <summary>
    /// File-to-PDF conversion (written for the build: 027's ZDYZiLiaoInfo turns each downloaded
    /// credit-material scan into a PDF with it before merging them; the first commit holds no copy).
    /// </summary>
    public class ConvertToPDF
    {
        /// <summary>
        /// Writes the image (JPEG, PNG, BMP, GIF) as a one-page PDF whose page is the image's size,
        /// the image filling it.
        /// </summary>
        public void ConvertImage2PDF(string imagePath, string pdfPath)
        {
            Image image = Image.GetInstance(File.ReadAllBytes(imagePath));
            image.SetAbsolutePosition(0, 0);
            Document document = new Document(new Rectangle(image.Width, image.Height), 0, 0, 0, 0);
            using (FileStream fs = new FileStream(pdfPath, FileMode.Create))
            {
                PdfWriter.GetInstance(document, fs);
                document.Open();
                document.Add(image);
                document.Close();
            }
        }
    }
}
