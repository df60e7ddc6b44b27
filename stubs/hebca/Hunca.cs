// Stands in for the vendor's signature-verification client library "hebca" (class Hunca), which the
// drivers call to have a signature checked against the signer's certificate. The library and its
// verification server can't be had here, so the check is done on this machine: a PKCS#1 signature
// (Base64, SHA-1 or SHA-256 with RSA) over the data (UTF-8) with the certificate's (Base64) public key.
// HuncaVerify answers 200 when it verifies (the code the drivers take as success), else 400.
// Only the members the drivers call.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace hebca
{
    public class Hunca
    {
        public int HuncaVerify(string certificate, string data, string signature)
        {
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certificate.Replace("\r", "").Replace("\n", "").Trim()));
                RSA rsa = cert.GetRSAPublicKey();
                if (rsa == null)
                    return 400;
                byte[] sig = Convert.FromBase64String(signature);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                return rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                    || rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1) ? 200 : 400;
            }
            catch (FormatException)
            {
                return 400;
            }
            catch (CryptographicException)
            {
                return 400;
            }
        }
    }
}
