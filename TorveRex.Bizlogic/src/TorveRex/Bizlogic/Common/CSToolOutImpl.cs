/*
 * Maps signing-service file callbacks onto the local disk by turning each Pdf.src URL into a local
 * path with PDFShowHelper.SwitchPath(path, false). Reads and path lookups accept only URLs that
 * start with PDFBaseUrl plus "/" and one of the three space folders; anything else yields null.
 * Signed output, given either as a byte array or as a stream, is written to the mapped path and
 * overwrites any existing file. Seal info is kept in the shared TBContext singleton rather than on
 * disk. Index builds one of these with the app key and secret and hands it to EpSignatureApi.
 */
using EpSignature.epsignature.api;
using EpSignature.epsignature.bean;
using System.IO;

namespace TorveRex.Bizlogic.Common
{
    public class CSToolOutImpl : DefaultOutImpl
    {
        public CSToolOutImpl(string AppKey, string AppSecret) : base(AppKey, AppSecret) { }

        public override byte[] getPDF(Pdf pdf)
        {
            string path = pdf.src;
            // The URL must begin with the base URL joined to one of PDF_SPACE, TEMP_SPACE or
            // TEMP_SPACE_2. For example, with base "B" and PDF_SPACE "pdf", "B/pdf/a.pdf" is read,
            // while "B/other/a.pdf" falls through to null.
            if (path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.PDF_SPACE) ||
                path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.TEMP_SPACE) ||
                  path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.TEMP_SPACE_2))
            {
                FileStream fs = new FileStream(new PDFShowHelper().SwitchPath(path, false), FileMode.Open, FileAccess.Read);
                try
                {
                    // The whole file is read into one buffer sized from the stream length, so
                    // memory use grows with the PDF size.
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    return bytes;
                }
                catch (System.Exception)
                {
                    // An I/O error while reading is reported to the caller as null, just like a
                    // URL outside the accepted folders.
                    return null;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the same prefix filter as getPDF but returns the mapped local path without
        /// opening the file.
        /// </summary>
        public override string getPDFPath(Pdf pdf)
        {
            string path = pdf.src;
            if (path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.PDF_SPACE) ||
                path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.TEMP_SPACE) ||
                  path.StartsWith(TBContext.Instance.PDFBaseUrl + "/" + TBContext.Instance.TEMP_SPACE_2))
            {
                return new PDFShowHelper().SwitchPath(path, false);
            }
            return null;
        }

        /// <summary>
        /// Unlike the read methods, the writers do not check the prefix. FileMode.Create replaces
        /// any existing file at the mapped path.
        /// </summary>
        public override void dealPDF(Pdf pdf, byte[] file)
        {
            string src = new PDFShowHelper().SwitchPath(pdf.src, false);
            FileStream stream = new FileStream(src, FileMode.Create);
            stream.Write(file, 0, file.Length);
            stream.Close();
        }

        public override void dealPDFOs(Pdf pdf, FileStream stream)
        {
            // Rewinds first so the whole incoming stream is copied even if the caller has already
            // read from or written to it.
            stream.Seek(0, SeekOrigin.Begin);
            string src = new PDFShowHelper().SwitchPath(pdf.src, false);
            FileStream outStream = new FileStream(src, FileMode.Create);
            using (Stream fileOs = outStream)
            {
                // Copies in 1024-byte chunks until Read returns 0, so the input never has to be
                // held in memory at once.
                byte[] buffer = new byte[1024];
                int len = 0;
                while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileOs.Write(buffer, 0, len);
                }
            }
            outStream.Close();
            // The caller's stream is closed here as well, so it cannot be used after this call.
            stream.Close();
        }

        public override void dealSealInfo(Pdf pdf, string sealInfo)
        {
            // Stores the value in a single shared slot, so each call replaces the seal info from
            // the previous one.
            TBContext.Instance.SignatureInfo = sealInfo;
        }
    }
}
