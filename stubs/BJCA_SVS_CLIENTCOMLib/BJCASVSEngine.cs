// Stands in for the interop assembly "BJCA_SVS_CLIENTCOMLib" of BJCA's signature-verification client
// (BJCASVSEngine), which the drivers call to check a signature against the signer's certificate. The
// check is done here on this machine: a PKCS#1 signature (Base64, SHA-1 or SHA-256 with RSA) over the
// data (UTF-8) with the certificate's (Base64) public key. Only the members the drivers call.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace BJCA_SVS_CLIENTCOMLib
{
    [ComImport]
    [Guid("8A3D5C21-7E4B-4B9A-A1F2-3C4D5E6F7A81")]
    [CoClass(typeof(BJCASVSEngineClass))]
    public interface BJCASVSEngine
    {
        /// <summary>0 when signature is certificate's signature over data, else -1.</summary>
        int VerifySignedData(string certificate, string data, string signature);
    }

    public class BJCASVSEngineClass : BJCASVSEngine
    {
        public int VerifySignedData(string certificate, string data, string signature)
        {
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certificate.Replace("\r", "").Replace("\n", "").Trim()));
                RSA rsa = cert.GetRSAPublicKey();
                if (rsa == null)
                    return -1;
                byte[] sig = Convert.FromBase64String(signature);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                return rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                    || rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1) ? 0 : -1;
            }
            catch (FormatException)
            {
                return -1;
            }
            catch (CryptographicException)
            {
                return -1;
            }
        }
    }
}
