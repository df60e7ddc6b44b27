using System;
using System.Collections.Generic;

namespace EpSignature.epsignature.api
{
    /// <summary>
    /// Seal merge of EpSignature (018's PDFSignCombiner: WXMerge(pdf, signatures), null leaving the
    /// file as it was). The signature data's format and how it is merged are not in the parts, so
    /// no merge is made up here.
    /// </summary>
    public static class EpSignatureApi
    {
        public static byte[] WXMerge(byte[] pdf, List<string> signatures)
        {
            throw new NotSupportedException("EpSignature's seal merge (WXMerge) is not in the parts.");
        }
    }
}
