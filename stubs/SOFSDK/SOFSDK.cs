// Stands in for the vendor's .NET "SOFSDK" (the SOF_ functions of a USB-key middleware: user list,
// login, certificate export, sign, verify, encrypt, decrypt, device information), which the drivers
// call with the key's container name. This machine has no key plugged in: the user list is empty and
// every call that needs the key fails. Verifying a PKCS#1 signature and sealing a PKCS#7 envelope to
// a given certificate are done for real (RSA; SM2 is not on this machine). Only the members the
// drivers call.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SOFSDK
{
    internal static class NoKey
    {
        internal static COMException Error()
        {
            return new COMException("SOF: no key plugged in", unchecked((int)0x0A000023));
        }

        internal static X509Certificate2 Read(string base64)
        {
            return new X509Certificate2(Convert.FromBase64String(base64.Replace("\r", "").Replace("\n", "").Trim()));
        }
    }

    /// <summary>The fields of a certificate.</summary>
    public class CertInfo
    {
        private readonly X509Certificate2 cert;

        internal CertInfo(X509Certificate2 cert)
        {
            this.cert = cert;
        }

        public string SerialNumber { get { return cert.SerialNumber; } }
        public string Issuer { get { return cert.Issuer; } }
        public string SubjectCN { get { return cert.GetNameInfo(X509NameType.SimpleName, false); } }
        public string NotAfterSystemTime { get { return cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); } }

        /// <summary>The certificate's subject key identifier (hex), or "" when it has none.</summary>
        public string SubjectKeyIDEntifier
        {
            get
            {
                foreach (X509Extension extension in cert.Extensions)
                {
                    X509SubjectKeyIdentifierExtension ski = extension as X509SubjectKeyIdentifierExtension;
                    if (ski != null)
                    {
                        return ski.SubjectKeyIdentifier;
                    }
                }
                return "";
            }
        }
    }

    public class ICertificateCollectionX
    {
        /// <summary>The signing certificate in container: needs the key.</summary>
        public string SOF_ExportUserCert(string container)
        {
            throw NoKey.Error();
        }

        /// <summary>The encryption certificate in container: needs the key.</summary>
        public string SOF_ExportExChangeUserCert(string container)
        {
            throw NoKey.Error();
        }

        /// <summary>The fields of the key's signing certificate: needs the key.</summary>
        public CertInfo GetSignCertInfo()
        {
            throw NoKey.Error();
        }

        /// <summary>The fields of a certificate given as Base64.</summary>
        public CertInfo SOF_GetCertInfo(string certificate)
        {
            return new CertInfo(NoKey.Read(certificate));
        }
    }

    public class User
    {
        /// <summary>The "name||container" list of the plugged keys: empty, no key is plugged in.</summary>
        public string SOF_GetUserList()
        {
            return "";
        }

        public bool SOF_Login(string container, string pin)
        {
            throw NoKey.Error();
        }
    }

    public class Device
    {
        public string SOF_GetDeviceInfo(string container, int type)
        {
            throw NoKey.Error();
        }
    }

    public class Crypto
    {
        private int encryptMethod;

        public void SOF_SetEncryptMethod(int method)
        {
            encryptMethod = method;
        }

        public string SOF_SignData(string container, string data)
        {
            throw NoKey.Error();
        }

        /// <summary>Whether signature (Base64 PKCS#1, SHA-1 or SHA-256) over data (UTF-8) is certificate's.</summary>
        public bool SOF_VerifySignedData(string certificate, string data, string signature)
        {
            try
            {
                RSA rsa = NoKey.Read(certificate).GetRSAPublicKey();
                if (rsa == null)
                    return false;
                byte[] sig = Convert.FromBase64String(signature);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                return rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                    || rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>Seals data (UTF-8) in a PKCS#7 envelope to certificate (Base64); Base64.</summary>
        public string SOF_EncryptData(string certificate, string data)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, NoKey.Read(certificate)));
            return Convert.ToBase64String(envelope.Encode());
        }

        public string SOF_DecryptData(string container, string pin, string envelope)
        {
            throw NoKey.Error();
        }
    }
}
