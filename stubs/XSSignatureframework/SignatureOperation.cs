// Stand-in for XSSignatureframework (XinShu's .NET seal framework, a vendor library that can't be
// had here): only SignatureOperation.MergeRealSignature, which 018's PDFSignCombiner calls. Without
// the vendor's framework there is no seal merge, and it says so.
using System;

namespace XSSignatureframework
{
    public static class SignatureOperation
    {
        public static bool MergeRealSignature(string pdfPath, string signData)
        {
            throw new NotSupportedException("XSSignatureframework is not installed: the seal can't be merged into " + pdfPath);
        }
    }
}
