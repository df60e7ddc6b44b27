using System;
using System.Security.Cryptography.X509Certificates;

namespace EpSignature.epsignature.utils
{
    /// <summary>
    /// Certificate helpers of the maker's signing library (018's CA providers call
    /// CertUtils.readBase64Cer).
    /// </summary>
    public static class CertUtils
    {
        /// <summary>The certificate whose DER bytes the Base64 text holds.</summary>
        public static X509Certificate2 readBase64Cer(string base64)
        {
            return new X509Certificate2(Convert.FromBase64String(base64));
        }
    }
}
