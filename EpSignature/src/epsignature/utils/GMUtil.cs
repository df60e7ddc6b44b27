// The maker's EpSignature (utils.GMUtil): verifying a signature against a certificate (SM3withSM2
// for an SM2 certificate, SHA-1/SHA-256 with RSA for an RSA one), done with BouncyCastle; and, on an
// instance (NorvoBex's SOLVOVIK driver makes one), SM4-ECB file encryption.
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace EpSignature.epsignature.utils
{
    public class GMUtil
    {
        /// <summary>
        /// Encrypts the file inPath into outPath with SM4 in ECB mode (PKCS#7 padding) under key: its
        /// hexadecimal digits when hexString, else its text's bytes (UTF-8). The key must give 16 bytes.
        /// </summary>
        public void EncryptFile_ECB(string key, bool hexString, string inPath, string outPath)
        {
            byte[] keyBytes = hexString ? Org.BouncyCastle.Utilities.Encoders.Hex.Decode(key) : Encoding.UTF8.GetBytes(key);
            IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(true, new KeyParameter(keyBytes));
            File.WriteAllBytes(outPath, cipher.DoFinal(File.ReadAllBytes(inPath)));
        }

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
            string certBase64 = Encoding.ASCII.GetString(cert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
            return parser.ReadCertificate(Convert.FromBase64String(certBase64));
        }
    }
}
