// Stand-in for HUNCA.Hunca, the verification client of the Hunan CA's SDK (vendor, can't be had here),
// which the HUNCA drivers (NorvoBex/DRATADEX, CertificateSigning7, ...) call in DataVerifyOnServer to
// check a client's PKCS#1 signature on the server side; the callers take 200 as "verified" and
// anything else as not. The check is made with the certificate's public key: 200 when the signature
// over the data verifies (RSA with SHA-1 or SHA-256, the data as UTF-8 text; SM2 is not on this
// machine), 0 when it does not or the certificate or signature can't be read.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace HUNCA
{
    public class Hunca
    {
        public int HuncaVerify(string certBase64, string data, string signatureBase64)
        {
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certBase64));
                RSA rsa = cert.GetRSAPublicKey();
                if (rsa == null)
                {
                    return 0;
                }
                byte[] content = Encoding.UTF8.GetBytes(data ?? "");
                byte[] signature = Convert.FromBase64String(signatureBase64);
                foreach (HashAlgorithmName hash in new[] { HashAlgorithmName.SHA1, HashAlgorithmName.SHA256 })
                {
                    if (rsa.VerifyData(content, signature, hash, RSASignaturePadding.Pkcs1))
                    {
                        return 200;
                    }
                }
                return 0;
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (CryptographicException)
            {
                return 0;
            }
        }
    }
}
