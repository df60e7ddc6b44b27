// The shared behaviour of the "CertificateX" key-SDK stand-ins (CertificateLib, EpCertToolLib, NetONEX, certreqLib;
// see SoftwareKey.cs): a certificate collection that finds the plugged key's
// certificate when loaded, and a certificate that signs (PKCS#1, SHA-1), verifies, seals and opens
// PKCS#7 envelopes and encrypts/decrypts (RSA PKCS#1) for real. Private-key operations need the
// certificate read from the plugged key; SM2 (SKF_...GMT0009) operations are not on a software RSA key.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SoftwareUsbKey;

namespace CertificateXStandIn
{
    public abstract class CertificateCore
    {
        private X509Certificate2 cert;
        private bool onKey;

        internal void Attach(X509Certificate2 certificate, bool fromKey)
        {
            cert = certificate;
            onKey = fromKey;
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
        /// <summary>1: the SDK shows no dialogs of its own.</summary>
        public int Quiet { get; set; }
        /// <summary>The certificate's public-key algorithm ("RSA" for the software key).</summary>
        public string Algorithm { get { return Cert.PublicKey.Oid.FriendlyName; } }
        public int LastError { get; set; }

        public string Content { get { return Convert.ToBase64String(Cert.RawData); } }
        /// <summary>The issuer's name in the certificate's own order (C first, CN last), as the
        /// drivers read it: their issuer filters are written so, and some take the last part as the name.</summary>
        public string Issuer { get { return InCertificateOrder(Cert.Issuer); } }
        public string Subject { get { return InCertificateOrder(Cert.Subject); } }

        /// <summary>A name as X509Certificate2 gives it (CN first) in the certificate's order (CN last).</summary>
        internal static string InCertificateOrder(string name)
        {
            string[] parts = System.Text.RegularExpressions.Regex.Split(name, @",\s*(?=[A-Za-z][A-Za-z0-9.]*=)");
            Array.Reverse(parts);
            return string.Join(", ", parts);
        }
        public string SerialNumber { get { return Cert.SerialNumber; } }
        /// <summary>The serial number in hexadecimal.</summary>
        public string SerialNumberHex { get { return Cert.SerialNumber; } }
        public string FriendlyName { get { return Cert.GetNameInfo(X509NameType.SimpleName, false); } }
        public string NotAfterSystemTime { get { return Cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); } }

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

        /// <summary>
        /// The certificate's extension oid as text (the key identifiers as "KeyID=..."), on several
        /// lines when multiLine is not 0; "" when the certificate has no such extension.
        /// </summary>
        public string GetExtensionString(string oid, int multiLine)
        {
            foreach (X509Extension extension in Cert.Extensions)
            {
                if (extension.Oid.Value == oid)
                    return new AsnEncodedData(extension.Oid, extension.RawData).Format(multiLine != 0);
            }
            return "";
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

        /// <summary>
        /// The name of the project (organisation) the key was issued for, which the drivers compare
        /// with the project name they are set up for: the subject's organisation; "" if none.
        /// </summary>
        public string CertXMCode
        {
            get
            {
                foreach (string part in Cert.Subject.Split(','))
                {
                    string p = part.Trim();
                    if (p.StartsWith("O=", StringComparison.Ordinal))
                        return p.Substring(2);
                }
                return "";
            }
        }

        /// <summary>The key's serial number: the plugged key is known by its certificate's thumbprint.</summary>
        public string KeySerialNum { get { return Alvorio_GetDevSN(); } }

        public string Alvorio_GetDevSN()
        {
            return OnPluggedKey ? Cert.Thumbprint.Substring(0, 16) : "";
        }

        /// <summary>The serial number of the plugged key (certreqLib's name for Alvorio_GetDevSN).</summary>
        public string DeviceSN { get { return Alvorio_GetDevSN(); } }

        /// <summary>A detached PKCS#7 signature (SHA-1) of the UTF-8 text with the key's private key,
        /// Base64 (certreqLib; flags 0: the content is not included).</summary>
        public string PKCS7String(object data, int flags)
        {
            SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(Convert.ToString(data))), flags == 0);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, PrivateCert());
            signer.DigestAlgorithm = new Oid("1.3.14.3.2.26");
            cms.ComputeSignature(signer);
            return Convert.ToBase64String(cms.Encode());
        }

        /// <summary>PKCS#1 v1.5 signature (SHA-1) of the UTF-8 text, Base64.</summary>
        public string PKCS1String(object data)
        {
            using (RSA rsa = RsaPrivate())
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(Convert.ToString(data)), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        }

        /// <summary>0 when signature (Base64) is this certificate's signature of the UTF-8 text, -1 otherwise
        /// (dynamic: the SDK's VARIANT result, which the drivers read as a number or as text).</summary>
        public dynamic PKCS1Verify(object signature, object data)
        {
            return Verify(signature, Encoding.UTF8.GetBytes(Convert.ToString(data)));
        }

        /// <summary>0 when signature (Base64) is this certificate's signature of data, -1 otherwise.</summary>
        protected int Verify(object signature, byte[] data)
        {
            try
            {
                using (RSA rsa = Cert.GetRSAPublicKey())
                    return rsa.VerifyData(data, Convert.FromBase64String(Convert.ToString(signature)), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1) ? 0 : -1;
            }
            catch (FormatException)
            {
                return -1;
            }
        }

        /// <summary>A PKCS#7 envelope of the UTF-8 text for this certificate, Base64.</summary>
        public string EnvSeal(object data)
        {
            return Seal(Encoding.UTF8.GetBytes(Convert.ToString(data)));
        }

        /// <summary>A PKCS#7 envelope of content for this certificate, Base64.</summary>
        protected string Seal(byte[] content)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(content));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, Cert));
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens an envelope made for this certificate with the key's private key; the
        /// content comes back Base64, as the drivers decode it.</summary>
        public string EnvOpen(object envelopeBase64)
        {
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(Convert.ToString(envelopeBase64)));
            envelope.Decrypt(new X509Certificate2Collection(PrivateCert()));
            return Convert.ToBase64String(envelope.ContentInfo.Content);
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

        /// <summary>0 when pin is the plugged key's PIN, -1 otherwise (the drivers read 0 as success).</summary>
        public int VerifyPIN(string pin)
        {
            return OnPluggedKey && SoftwareKey.Pin == pin ? 0 : -1;
        }

        public string SKF_SignMessageUseGMT00092012(object data)
        {
            throw new COMException("CertificateX: SM2 signing is not on this key", unchecked((int)0x80090008));
        }

        public int SKF_VerifyMessageUseGMT00092012(object signature, object data)
        {
            throw new COMException("CertificateX: SM2 verification is not on this key", unchecked((int)0x80090008));
        }

        private bool OnPluggedKey
        {
            get { return onKey && SoftwareKey.Current != null && SoftwareKey.Current.Thumbprint == Cert.Thumbprint; }
        }

        /// <summary>The certificate with its private key, when read from the plugged key.</summary>
        protected X509Certificate2 KeyCertificate()
        {
            return PrivateCert();
        }

        private X509Certificate2 PrivateCert()
        {
            if (!OnPluggedKey || !Cert.HasPrivateKey)
                throw new COMException("CertificateX: the private key is not on a plugged-in key", unchecked((int)0x8009000D));
            // A PIN the driver has set must be the key's (none set: the SDK would ask for it itself).
            if (UserPIN != null && UserPIN != SoftwareKey.Pin)
                throw new COMException("CertificateX: the PIN is not the key's", unchecked((int)0x8010006B));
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

    /// <summary>The certificates on the key, filtered by the CF_ properties when loaded.</summary>
    public abstract class CollectionCore
    {
        private X509Certificate2 loaded;

        public int Quiet { get; set; }
        public int DEBUG { get; set; }
        public string ProviderModuleName { get; set; }
        public int CryptoInterface { get; set; }
        /// <summary>
        /// Which certificate of the key: 32 (0x20) the signing certificate, 16 (0x10) the encryption
        /// certificate, as the drivers ask for them; 0 takes any.
        /// </summary>
        public int CF_KeyUsage { get; set; }
        /// <summary>Text the issuer must contain (several apart by '|': any of them); empty takes any.</summary>
        public string CF_Issuer_Contains { get; set; }

        /// <summary>Reads the key and returns how many certificates pass the filter (0 without a key).</summary>
        public int Load()
        {
            loaded = null;
            X509Certificate2 cert = SoftwareKey.Current;
            if (cert == null)
                return 0;
            if (!string.IsNullOrEmpty(CF_Issuer_Contains) && !IssuerMatches(cert))
                return 0;
            X509KeyUsageFlags wanted = X509KeyUsageFlags.None;
            if ((CF_KeyUsage & 0x20) != 0)
                wanted |= X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation;
            if ((CF_KeyUsage & 0x10) != 0)
                wanted |= X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.KeyAgreement;
            if (wanted != X509KeyUsageFlags.None)
            {
                foreach (X509Extension extension in cert.Extensions)
                {
                    X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                    if (usage != null && (usage.KeyUsages & wanted) == 0)
                        return 0;
                }
            }
            loaded = cert;
            return 1;
        }

        /// <summary>CF_Issuer_Contains holds one or more issuers apart by '|' (as the drivers set it); the
        /// certificate passes when its issuer (in the certificate's order) contains one of them.</summary>
        private bool IssuerMatches(X509Certificate2 cert)
        {
            string issuer = CertificateCore.InCertificateOrder(cert.Issuer);
            foreach (string wanted in CF_Issuer_Contains.Split('|'))
            {
                if (wanted.Length > 0 && issuer.IndexOf(wanted, StringComparison.Ordinal) >= 0)
                    return true;
            }
            return false;
        }

        public int Count
        {
            get { return loaded == null ? 0 : 1; }
        }

        /// <summary>Checks the PIN of the plugged key (the drivers call it by reflection): 0 when it matches, -1 otherwise.</summary>
        public int VerifyUserPin(string pin)
        {
            string expected = SoftwareKey.Pin;
            return expected != null && expected == pin ? 0 : -1;
        }

        /// <summary>The manufacturer number of the key in slot index; none without a key.</summary>
        public int Alvorio_GetDevCompany(int index)
        {
            if (SoftwareKey.Current == null || index != 0)
                throw new COMException("CertificateX: no key in slot " + index, unchecked((int)0x80070015));
            return 0;
        }

        /// <summary>Drops what the last Load found.</summary>
        protected void Clear()
        {
            loaded = null;
        }

        protected T At<T>(int index) where T : CertificateCore, new()
        {
            if (loaded == null || index != 0)
                throw new COMException("CertificateX: no certificate at index " + index, unchecked((int)0x80070057));
            T cert = new T();
            cert.Attach(loaded, true);
            return cert;
        }

        /// <summary>The user picks one of the loaded certificates; with one there is nothing to pick.</summary>
        protected T Selected<T>() where T : CertificateCore, new()
        {
            return loaded == null ? null : At<T>(0);
        }

        /// <summary>A certificate from its Base64 (or PEM) text: public key only.</summary>
        protected T FromBase64<T>(string base64) where T : CertificateCore, new()
        {
            string text = base64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Trim();
            T cert = new T();
            cert.Attach(new X509Certificate2(Convert.FromBase64String(text)), false);
            return cert;
        }
    }
}
