// Stand-in for Helpers.CertificateHelper, the managed USB-key SDK of the SNCA (ncsaca) key that the
// CAType 139 driver CertificateProvider.CaCertificateProvider calls (vendor, can't be had here; another
// build imports the same SDK as CertCryptoClients.CertCryptoClient, see there). The key is the
// software USB key of stubs/CertificateX (SoftwareUsbKey.SoftwareKey): by default none is plugged in,
// so the certificate readers answer null (which the driver tests for), a PIN does not verify, a login
// fails and signing or opening an envelope gives nothing. With a key plugged in the SDK logs in with
// the key's PIN and signs (PKCS#7 SignedData of the UTF-8 text, Base64) and opens envelopes (PKCS#7
// EnvelopedData, Base64) with the key's private key for real; sealing envelopes to a certificate and
// verifying signed data need no key and are always done for real. Only the members the driver calls.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SoftwareUsbKey;

namespace Helpers
{
    public class CertificateHelper
    {
        /// <summary>Error code of UserLogin: no key is plugged in.</summary>
        public const int ErrorNoKey = 1;
        /// <summary>Error code of UserLogin: the PIN is not the key's PIN.</summary>
        public const int ErrorWrongPin = 2;

        // The login belongs to the plugged key, as the key's session does: it holds for every
        // instance until the key is pulled.
        private static X509Certificate2 loggedInKey;

        public CertificateHelper()
        {
        }

        /// <summary>The SDK's second constructor; the flag does not change what this stand-in does.</summary>
        public CertificateHelper(bool showDialogs)
        {
        }

        protected static X509Certificate2 Key
        {
            get { return SoftwareKey.Current; }
        }

        private static string CertText(X509Certificate2 cert)
        {
            return cert == null ? null : Convert.ToBase64String(cert.RawData);
        }

        /// <summary>The signing certificate on the key (Base64), or null without a key.</summary>
        public string GetCertificateText() { return CertText(Key); }
        public string GetConText() { return CertText(Key); }
        /// <summary>The encryption certificate on the key (the software key holds one certificate for both).</summary>
        public string GetConEncText() { return CertText(Key); }
        /// <summary>The certificate for the given DN: the key's certificate, or null without a key.</summary>
        public string GetContext(string certDN) { return CertText(Key); }
        public string GetIssuer() { return Key == null ? null : Key.Issuer; }
        public string GetSubject() { return Key == null ? null : Key.Subject; }
        public string GetSerialNumber() { return Key == null ? null : Key.SerialNumber; }
        /// <summary>The end of the certificate's validity, "yyyy-MM-dd HH:mm:ss".</summary>
        public string Get_Time() { return Key == null ? null : Key.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); }

        /// <summary>The encryption certificate (Base64); null with a message without a key.</summary>
        public string ReadEncryptCertificate(ref string message)
        {
            if (Key == null)
            {
                message = "no key";
                return null;
            }
            return CertText(Key);
        }

        /// <summary>1 when pin is the plugged key's PIN, 0 otherwise.</summary>
        public int ValidPIN(string pin)
        {
            return Key != null && SoftwareKey.Pin == pin ? 1 : 0;
        }

        public bool DevIsLogged()
        {
            return Key != null && loggedInKey != null && loggedInKey.Thumbprint == Key.Thumbprint;
        }

        /// <summary>Logs in to the key with its PIN: 1 on success, 0 with errorCode set otherwise.</summary>
        public int UserLogin(string pin, ref int errorCode, string appKey)
        {
            if (Key == null)
            {
                errorCode = ErrorNoKey;
                return 0;
            }
            if (SoftwareKey.Pin != pin)
            {
                errorCode = ErrorWrongPin;
                return 0;
            }
            loggedInKey = Key;
            errorCode = 0;
            return 1;
        }

        /// <summary>PKCS#7 SignedData of the UTF-8 text with the logged-in key, Base64; status "1" on success, "0" otherwise.</summary>
        public string VBSign64(string data, ref string status)
        {
            if (!DevIsLogged() || !Key.HasPrivateKey)
            {
                status = "0";
                return "";
            }
            SignedCms signed = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)));
            signed.ComputeSignature(new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, Key));
            status = "1";
            return Convert.ToBase64String(signed.Encode());
        }

        /// <summary>True when signedData (PKCS#7 SignedData, Base64) verifies and was signed with certBase64's certificate.</summary>
        public bool Verify(string certBase64, string signedData)
        {
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certBase64));
            SignedCms signed = VerifiedSignedData(signedData);
            if (signed == null)
            {
                return false;
            }
            foreach (SignerInfo signer in signed.SignerInfos)
            {
                if (signer.Certificate != null && signer.Certificate.Thumbprint == cert.Thumbprint)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The decoded SignedData when its signatures verify, null when they do not.</summary>
        protected static SignedCms VerifiedSignedData(string signedData)
        {
            SignedCms signed = new SignedCms();
            signed.Decode(Convert.FromBase64String(signedData));
            try
            {
                signed.CheckSignature(true);
            }
            catch (CryptographicException)
            {
                return null;
            }
            return signed;
        }

        /// <summary>Seals the UTF-8 text into a PKCS#7 envelope for the certificate (Base64), Base64; needs no key.</summary>
        public string encrypt(string certBase64, string data, ref string message)
        {
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certBase64.Replace("\r", "").Replace("\n", "")));
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            message = "";
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens a PKCS#7 envelope (Base64) with the logged-in key; "" with a message when not logged in.</summary>
        public string decrypt(string envelopeBase64, ref string message)
        {
            if (!DevIsLogged() || !Key.HasPrivateKey)
            {
                message = "not logged in";
                return "";
            }
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(envelopeBase64));
            envelope.Decrypt(new X509Certificate2Collection(Key));
            message = "";
            return Encoding.UTF8.GetString(envelope.ContentInfo.Content);
        }
    }
}
