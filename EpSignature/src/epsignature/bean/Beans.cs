// The maker's e-seal library EpSignature (beans), which no part holds: only the members that 019
// calls, written from its calls.
using System;
using System.IO;

namespace EpSignature.epsignature.bean
{
    /// <summary>A PDF as the viewer page names it: its address.</summary>
    public class Pdf
    {
        public string src;
    }

    /// <summary>A page range for the keyword search, first and last page counted from 1.</summary>
    public class PageRange
    {
        public PageRange(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int start;
        public int end;
    }

    /// <summary>
    /// How the SDK reaches the host's PDFs: the host overrides these to read and write its own
    /// files (019's CSToolOutImpl).
    /// </summary>
    public class DefaultOutImpl
    {
        public DefaultOutImpl(string appKey, string appSecret)
        {
            AppKey = appKey;
            AppSecret = appSecret;
        }

        public string AppKey { get; private set; }
        public string AppSecret { get; private set; }

        public virtual byte[] getPDF(Pdf pdf)
        {
            return File.Exists(pdf.src) ? File.ReadAllBytes(pdf.src) : null;
        }

        public virtual string getPDFPath(Pdf pdf)
        {
            return File.Exists(pdf.src) ? pdf.src : null;
        }

        public virtual void dealPDF(Pdf pdf, byte[] file)
        {
            File.WriteAllBytes(pdf.src, file);
        }

        public virtual void dealPDFOs(Pdf pdf, FileStream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            using (FileStream fs = new FileStream(pdf.src, FileMode.Create))
                stream.CopyTo(fs);
            stream.Close();
        }

        public virtual void dealSealInfo(Pdf pdf, string sealInfo)
        {
        }
    }
}

namespace EpSignature.epsignature.bean.req
{
    /// <summary>One seal image at one place on several pages.</summary>
    public class MultiPageSignReq
    {
        public class Position
        {
            public int[] pages;
            public float x;
            public float y;
        }
    }

    /// <summary>Seals each at its own page and place.</summary>
    public class MultiPageWithUnfxiedPosSignReq
    {
        public class Position
        {
            public int page;
            public string signimg;
            public float x;
            public float y;
            public float imgwidth;
            public float imgheight;
        }
    }
}

namespace EpSignature.epsignature.bean.exceptions
{
    /// <summary>A signing call that the SDK could not carry out.</summary>
    public class SignatureException : Exception
    {
        public SignatureException(string message) : base(message)
        {
        }
    }
}
