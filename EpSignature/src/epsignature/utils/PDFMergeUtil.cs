using System;

namespace EpSignature.epsignature.utils
{
    /// <summary>
    /// PDF digest for a seal merge (018's PDFSignCombiner: degist4PDFSign(bytes, "bx.SHA1")). Which
    /// byte ranges of the PDF go into the digest, and how the result is laid out, is not in the
    /// parts, so no digest is made up here.
    /// </summary>
    public static class PDFMergeUtil
    {
        public static byte[] degist4PDFSign(byte[] pdf, string algorithm)
        {
            throw new NotSupportedException("EpSignature's PDF digest (" + algorithm + ") is not in the parts.");
        }
    }
}
