// Stands in for the interop assembly "szca_crypto_comLib" of SZCA's crypto COM library (vendor, can't be
// had here), which the drivers call to find the USB key, read and decode its certificates, sign, verify,
// encrypt and decrypt. Only the types and members the drivers call.
// The key engine answers as a machine with no key plugged in: GetUKeyCount() is 0 and asking for a key
// throws, so the drivers' own "no key" paths run. The key-less parts do their work here: X509Reader
// decodes a Base64 certificate, PKCrypto verifies a PKCS#1 signature (SHA-1 or SHA-256 with RSA) and
// encrypts with the certificate's RSA public key (PKCS#1 v1.5), all with .NET's own cryptography.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace szca_crypto_comLib
{
    /// <summary>A key the engine found (none here: no key is plugged in).</summary>
    public interface KeyObject
    {
        string GetCertificateData(int index);
        string GetKeyID();
        bool IsLogin();
        bool Login(string pin);
        string SignP1(string data);
        string Decrypt(string data);
    }

    public interface UKeyEngines
    {
        int GetUKeyCount();
        KeyObject GetUKey(int index);
    }

    public class UKeyEnginesClass : UKeyEngines
    {
        public int GetUKeyCount()
        {
            return 0;
        }

        public KeyObject GetUKey(int index)
        {
            throw new ArgumentOutOfRangeException("index", index, "No USB key is plugged in.");
        }
    }

    /// <summary>The result of a signature check.</summary>
    public class VerifyInfo
    {
        private readonly bool valid;

        public VerifyInfo(bool valid)
        {
            this.valid = valid;
        }

        public bool IsValid()
        {
            return valid;
        }
    }

    public interface PKCrypto
    {
        VerifyInfo VerifySignatureP1(string dataBase64, string certBase64, string signatureBase64);
        string Encrypt(string dataBase64, string certBase64);
    }

    public class PKCryptoClass : PKCrypto
    {
        /// <summary>Checks a PKCS#1 signature over the (Base64) data with the (Base64) certificate's key.</summary>
        public VerifyInfo VerifySignatureP1(string dataBase64, string certBase64, string signatureBase64)
        {
            RSA rsa = new X509Certificate2(FromBase64(certBase64)).GetRSAPublicKey();
            if (rsa == null)
                return new VerifyInfo(false);
            byte[] data = FromBase64(dataBase64);
            byte[] signature;
            try
            {
                signature = FromBase64(signatureBase64);
            }
            catch (FormatException)
            {
                return new VerifyInfo(false);
            }
            return new VerifyInfo(rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                || rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        /// <summary>Encrypts the (Base64) data with the (Base64) certificate's RSA public key; Base64 result.</summary>
        public string Encrypt(string dataBase64, string certBase64)
        {
            RSA rsa = new X509Certificate2(FromBase64(certBase64)).GetRSAPublicKey();
            if (rsa == null)
                throw new CryptographicException("The certificate has no RSA public key.");
            return Convert.ToBase64String(rsa.Encrypt(FromBase64(dataBase64), RSAEncryptionPadding.Pkcs1));
        }

        private static byte[] FromBase64(string text)
        {
            return Convert.FromBase64String(text.Replace("\r", "").Replace("\n", "").Trim());
        }
    }

    public interface X509Reader
    {
        void Decode(string certBase64);
        string GetSerialNumber();
        string GetSubject(int fields);
        string GetIssuer(int fields);
        /// <summary>The end of the validity, in seconds since 1970-01-01 UTC.</summary>
        double GetExpdateEnd();
    }

    public class X509ReaderClass : X509Reader
    {
        private X509Certificate2 cert;

        public void Decode(string certBase64)
        {
            cert = new X509Certificate2(Convert.FromBase64String(certBase64.Replace("\r", "").Replace("\n", "").Trim()));
        }

        public string GetSerialNumber()
        {
            return Decoded().SerialNumber;
        }

        /// <summary>The subject's names, "CN=…, O=…" (the field mask is not looked at: all of them).</summary>
        public string GetSubject(int fields)
        {
            return Decoded().Subject;
        }

        public string GetIssuer(int fields)
        {
            return Decoded().Issuer;
        }

        public double GetExpdateEnd()
        {
            return (Decoded().NotAfter.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private X509Certificate2 Decoded()
        {
            if (cert == null)
                throw new InvalidOperationException("No certificate has been decoded.");
            return cert;
        }
    }
}
