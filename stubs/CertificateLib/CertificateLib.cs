// Stands in for the vendor's certificate ActiveX "CertificateLib" (CertificateCollectionX /
// CertificateX), the USB-key SDK behind the drivers of about 40 CAs (XJJYCA, TXCA, GSNHTCA, ...).
// It answers as a machine with no key plugged in: Load() finds no certificate. A test's own call
// (SoftwareKey.PlugIn) or the appSettings key "CertificateLib.SoftwareKeyPfx" (a PFX file, its
// password after "##") plugs in a software key: a certificate with its private key, which then signs,
// verifies, seals and opens envelopes, encrypts and decrypts for real. Only the members the drivers
// call are here.
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CertificateLib
{
    /// <summary>The key in the USB port: none until a test or the setting plugs one in.</summary>
    public static class SoftwareKey
    {
        private static X509Certificate2 plugged;
        private static string pluggedPin;

        /// <summary>Plugs in a key holding cert (with its private key), protected by pin.</summary>
        public static void PlugIn(X509Certificate2 cert, string pin)
        {
            plugged = cert;
            pluggedPin = pin ?? "";
        }

        public static void Unplug()
        {
            plugged = null;
            pluggedPin = null;
        }

        internal static X509Certificate2 Current
        {
            get
            {
                if (plugged == null)
                {
                    string setting = ConfigurationManager.AppSettings["CertificateLib.SoftwareKeyPfx"];
                    if (!string.IsNullOrEmpty(setting))
                    {
                        string[] parts = setting.Split(new[] { "##" }, StringSplitOptions.None);
                        string pin = parts.Length > 1 ? parts[1] : "";
                        PlugIn(new X509Certificate2(parts[0], pin, X509KeyStorageFlags.Exportable), pin);
                    }
                }
                return plugged;
            }
        }

        internal static string Pin
        {
            get { return Current == null ? null : pluggedPin; }
        }
    }

    /// <summary>The certificate interface that CreateCertificateBase64, GetAt and SelectCertificateDialog return.</summary>
    public interface Certificate
    {
    }

    [ComImport]
    [Guid("5E1B8B71-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateXClass))]
    public interface CertificateX : Certificate
    {
    }

    [ComImport]
    [Guid("5E1B8B72-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateCollectionXClass))]
    public interface CertificateCollectionX
    {
    }

    /// <summary>The certificates on the key, filtered by the CF_ properties when loaded.</summary>
    public class CertificateCollectionXClass : CertificateCollectionX
    {
        private X509Certificate2 loaded;

        public int Quiet { get; set; }
        public string ProviderModuleName { get; set; }
        public int CryptoInterface { get; set; }
        /// <summary>Key-usage bits a certificate must carry (0x80 signing, 0x20 key encipherment); 0 takes any.</summary>
        public int CF_KeyUsage { get; set; }
        /// <summary>Text the issuer must contain; empty takes any.</summary>
        public string CF_Issuer_Contains { get; set; }

        /// <summary>Reads the key and returns how many certificates pass the filter (0 without a key).</summary>
        public int Load()
        {
            loaded = null;
            X509Certificate2 cert = SoftwareKey.Current;
            if (cert == null)
                return 0;
            if (!string.IsNullOrEmpty(CF_Issuer_Contains) && cert.Issuer.IndexOf(CF_Issuer_Contains, StringComparison.Ordinal) < 0)
                return 0;
            if (CF_KeyUsage != 0)
            {
                foreach (X509Extension extension in cert.Extensions)
                {
                    X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                    if (usage != null && ((int)usage.KeyUsages & CF_KeyUsage) == 0)
                        return 0;
                }
            }
            loaded = cert;
            return 1;
        }

        public int Count
        {
            get { return loaded == null ? 0 : 1; }
        }

        public Certificate GetAt(int index)
        {
            if (loaded == null || index != 0)
                throw new COMException("CertificateX: no certificate at index " + index, unchecked((int)0x80070057));
            return new CertificateXClass(loaded, true);
        }

        /// <summary>The user picks one of the loaded certificates; with one there is nothing to pick.</summary>
        public Certificate SelectCertificateDialog()
        {
            return loaded == null ? null : new CertificateXClass(loaded, true);
        }

        /// <summary>A certificate from its Base64 (or PEM) text: public key only.</summary>
        public Certificate CreateCertificateBase64(string base64)
        {
            string text = base64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Trim();
            return new CertificateXClass(new X509Certificate2(Convert.FromBase64String(text)), false);
        }

        /// <summary>Checks the PIN of the plugged key: 0 when it matches, -1 otherwise or without a key.</summary>
        public int VerifyUserPin(string pin)
        {
            string expected = SoftwareKey.Pin;
            return expected != null && expected == pin ? 0 : -1;
        }
    }

    /// <summary>One certificate; the private-key operations need the certificate read from the key.</summary>
    public class CertificateXClass : CertificateX
    {
        private readonly X509Certificate2 cert;
        private readonly bool onKey;

        public CertificateXClass()
        {
        }

        internal CertificateXClass(X509Certificate2 cert, bool onKey)
        {
            this.cert = cert;
            this.onKey = onKey;
        }

        private X509Certificate2 Cert
        {
            get
            {
                if (cert == null)
                    throw new COMException("CertificateX: no certificate", unchecked((int)0x80004005));
                return cert;
            }
        }

        public string UserPIN { get; set; }

        public string Content
        {
            get { return Convert.ToBase64String(Cert.RawData); }
        }

        public string Issuer
        {
            get { return Cert.Issuer; }
        }

        public string Subject
        {
            get { return Cert.Subject; }
        }

        public string SerialNumber
        {
            get { return Cert.SerialNumber; }
        }

        public string FriendlyName
        {
            get { return Cert.GetNameInfo(X509NameType.SimpleName, false); }
        }

        public string NotAfterSystemTime
        {
            get { return Cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        public string CertSubjectKeyID
        {
            get
            {
                foreach (X509Extension extension in Cert.Extensions)
                {
                    X509SubjectKeyIdentifierExtension ski = extension as X509SubjectKeyIdentifierExtension;
                    if (ski != null)
                        return ski.SubjectKeyIdentifier;
                }
                return "";
            }
        }

        /// <summary>The subject's organisation unit, where the CAs put the unit's code; "" if none.</summary>
        public string OrganizationCode
        {
            get
            {
                foreach (string part in Cert.Subject.Split(','))
                {
                    string p = part.Trim();
                    if (p.StartsWith("OU=", StringComparison.Ordinal))
                        return p.Substring(3);
                }
                return "";
            }
        }

        /// <summary>The key's serial number: the plugged key is known by its certificate's thumbprint.</summary>
        public string Alvorio_GetDevSN()
        {
            return onKey && SoftwareKey.Current != null ? Cert.Thumbprint.Substring(0, 16) : "";
        }

        /// <summary>PKCS#1 v1.5 signature (SHA-1) of the UTF-8 text, Base64.</summary>
        public string PKCS1String(object data)
        {
            using (RSA rsa = RsaPrivate())
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(Convert.ToString(data)), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        }

        /// <summary>0 when signature (Base64) is this certificate's signature of the UTF-8 text, -1 otherwise.</summary>
        public int PKCS1Verify(object signature, object data)
        {
            try
            {
                using (RSA rsa = Cert.GetRSAPublicKey())
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(Convert.ToString(data)), Convert.FromBase64String(Convert.ToString(signature)), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1) ? 0 : -1;
            }
            catch (FormatException)
            {
                return -1;
            }
        }

        /// <summary>A PKCS#7 envelope of the UTF-8 text for this certificate, Base64.</summary>
        public string EnvSeal(object data)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(Convert.ToString(data))));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, Cert));
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens an envelope made for this certificate with the key's private key.</summary>
        public string EnvOpen(object envelopeBase64)
        {
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(Convert.ToString(envelopeBase64)));
            envelope.Decrypt(new X509Certificate2Collection(PrivateCert()));
            return Encoding.UTF8.GetString(envelope.ContentInfo.Content);
        }

        /// <summary>RSA PKCS#1 v1.5 encryption of the UTF-8 text with the public key, Base64.</summary>
        public string PublicEncrypt(object data)
        {
            using (RSA rsa = Cert.GetRSAPublicKey())
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(Convert.ToString(data)), RSAEncryptionPadding.Pkcs1));
        }

        public string PrivateDecrypt(object base64)
        {
            using (RSA rsa = RsaPrivate())
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(Convert.ToString(base64)), RSAEncryptionPadding.Pkcs1));
        }

        private X509Certificate2 PrivateCert()
        {
            if (!onKey || !Cert.HasPrivateKey || SoftwareKey.Current == null)
                throw new COMException("CertificateX: the private key is not on a plugged-in key", unchecked((int)0x8009000D));
            return Cert;
        }

        private RSA RsaPrivate()
        {
            RSA rsa = PrivateCert().GetRSAPrivateKey();
            if (rsa == null)
                throw new COMException("CertificateX: the key holds no RSA private key", unchecked((int)0x8009000D));
            return rsa;
        }
    }
}
