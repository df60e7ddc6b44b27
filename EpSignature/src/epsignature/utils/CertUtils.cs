// The maker's EpSignature (utils.CertUtils): reads a certificate given as Base64 text (with or
// without the PEM header and footer lines), as 018's drivers pass the certificate a CA service returns.
using System;
using System.Security.Cryptography.X509Certificates;

namespace EpSignature.epsignature.utils
{
    public static class CertUtils
    {
        public static X509Certificate2 readBase64Cer(string base64Cer)
        {
            string body = base64Cer.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            return new X509Certificate2(Convert.FromBase64String(body));
        }
    }
}
