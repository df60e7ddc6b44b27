// The maker's EpSignature (utils.GMUtil): verifying a signature against a certificate (SM3withSM2
// for an SM2 certificate, SHA-1/SHA-256 with RSA for an RSA one), done with BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace EpSignature.epsignature.utils
{
    public static class GMUtil
    {
        /// <summary>Whether signature over data is the one of the key of cert (DER, or PEM/Base64 text).</summary>
        public static bool verifyByCert(byte[] data, byte[] cert, byte[] signature)
        {
            X509Certificate certificate;
            try
            {
                certificate = ReadCertificate(cert);
            }
            catch (Exception ex) when (ex is FormatException || ex is Org.BouncyCastle.Security.Certificates.CertificateException || ex is ArgumentException)
            {
                return false;
            }
            AsymmetricKeyParameter key = certificate.GetPublicKey();
            string[] algorithms = key is ECPublicKeyParameters ? new[] { "SM3withSM2" } : new[] { "SHA1withRSA", "SHA256withRSA" };
            foreach (string algorithm in algorithms)
            {
                try
                {
                    ISigner signer = SignerUtilities.GetSigner(algorithm);
                    signer.Init(false, key);
                    signer.BlockUpdate(data, 0, data.Length);
                    if (signer.VerifySignature(signature))
                        return true;
                }
                catch (CryptoException)
                {
                }
            }
            return false;
        }

        private static X509Certificate ReadCertificate(byte[] cert)
        {
            X509CertificateParser parser = new X509CertificateParser();
            if (cert.Length > 0 && cert[0] == 0x30)
                return parser.ReadCertificate(cert);
            string text = Encoding.ASCII.GetString(cert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
            return parser.ReadCertificate(Convert.FromBase64String(text));
        }
    }
}
