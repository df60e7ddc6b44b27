// Stands in for the key helper Alvorio.CaDotNetHbCaJS.CAHepler, the .NET wrapper over the Shaanxi CA
// key SDK that the SNNCA/SXNCA drivers call; neither the wrapper nor the SDK is here. It works on the
// USB port of the CertificateX stand-ins (SoftwareUsbKey.SoftwareKey): with no key plugged in (the
// default) there is no key name, certificate or login, and private-key calls fail; a plugged software
// key signs (attached PKCS#7), verifies, seals and opens PKCS#7 envelopes for real. Only the members
// the drivers call.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SoftwareUsbKey;

namespace Alvorio.CaDotNetHbCaJS
{
    public class CAHepler
    {
        // The key's PIN retry limit is not shown by the callers: 6, the plainest choice for a key.
        private const int MaxPinTries = 6;
        private static int triesLeft = MaxPinTries;
        private static string loggedInThumbprint;

        public CAHepler() : this(true)
        {
        }

        /// <summary>openKey false: the helper is made for a call that needs no key (GetCertCssId).</summary>
        public CAHepler(bool openKey)
        {
        }

        private static X509Certificate2 Key
        {
            get { return SoftwareKey.Current; }
        }

        private static X509Certificate2 RequireKey()
        {
            X509Certificate2 cert = Key;
            if (cert == null)
                throw new InvalidOperationException("CAHepler: no key plugged in");
            return cert;
        }

        /// <summary>The plugged key's name (its certificate's holder), null with no key.</summary>
        public string GetKeyName()
        {
            X509Certificate2 cert = Key;
            return cert == null ? null : cert.GetNameInfo(X509NameType.SimpleName, false);
        }

        /// <summary>The key's device number ("" with no key): the software key is known by its thumbprint.</summary>
        public string GetDevNum()
        {
            X509Certificate2 cert = Key;
            return cert == null ? "" : cert.Thumbprint.Substring(0, 16);
        }

        public string GetUserCertName()
        {
            return RequireKey().GetNameInfo(X509NameType.SimpleName, false);
        }

        public string GetNotAfterTime()
        {
            return RequireKey().NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string GetIssuer()
        {
            return RequireKey().Issuer;
        }

        /// <summary>The signing certificate, Base64.</summary>
        public string SignCert()
        {
            return Convert.ToBase64String(RequireKey().RawData);
        }

        /// <summary>The encryption certificate, Base64 (the software key holds one certificate for both).</summary>
        public string EnCert()
        {
            return SignCert();
        }

        public string GetEncPubkeyCert(ref string strMsg)
        {
            X509Certificate2 cert = Key;
            strMsg = cert == null ? "no key" : "成功";
            return cert == null ? "" : Convert.ToBase64String(cert.RawData);
        }

        /// <summary>True once the PIN of the plugged key was checked in this process.</summary>
        public bool isLogin()
        {
            X509Certificate2 cert = Key;
            return cert != null && cert.Thumbprint == loggedInThumbprint;
        }

        /// <summary>1 when pin is the plugged key's PIN, 0 when it is wrong, -1 with no key.</summary>
        public int CheckPin(string pin)
        {
            int tries = 0;
            return CheckPin4cert(pin, ref tries, "sign");
        }

        /// <summary>As CheckPin; tryCount gets the tries left after a wrong PIN.</summary>
        public int CheckPin4cert(string pin, ref int tryCount, string usage)
        {
            X509Certificate2 cert = Key;
            if (cert == null)
                return -1;
            if (triesLeft <= 0)
            {
                tryCount = 0;
                return 0;
            }
            if (SoftwareKey.Pin == pin)
            {
                triesLeft = MaxPinTries;
                tryCount = triesLeft;
                loggedInThumbprint = cert.Thumbprint;
                return 1;
            }
            triesLeft--;
            tryCount = triesLeft;
            return 0;
        }

        /// <summary>An attached PKCS#7 signature (SHA-1) of the UTF-8 text, Base64; strMsg "成功" on success.</summary>
        public string SignStr(string data, ref string strMsg)
        {
            X509Certificate2 cert = Key;
            if (cert == null || !cert.HasPrivateKey || !isLogin())
            {
                strMsg = cert == null ? "no key" : "not logged in";
                return "";
            }
            SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data ?? "")), false);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, cert);
            signer.DigestAlgorithm = new Oid("1.3.14.3.2.26");
            cms.ComputeSignature(signer);
            strMsg = "成功";
            return Convert.ToBase64String(cms.Encode());
        }

        /// <summary>True when signature (an attached PKCS#7, Base64) is valid and signed by certB64's certificate.</summary>
        public bool VerifyB64(string certB64, string signature)
        {
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certB64.Replace("\r", "").Replace("\n", "")));
                SignedCms cms = new SignedCms();
                cms.Decode(Convert.FromBase64String(signature));
                cms.CheckSignature(true);
                foreach (SignerInfo info in cms.SignerInfos)
                {
                    if (info.Certificate != null && info.Certificate.Thumbprint == cert.Thumbprint)
                        return true;
                }
                return false;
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

        /// <summary>A PKCS#7 envelope of the UTF-8 text for certB64's certificate, Base64.</summary>
        public string EncryptPkcsData(string certB64, string data, ref string strMsg)
        {
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certB64.Replace("\r", "").Replace("\n", "")));
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data ?? "")));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            strMsg = "成功";
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens an envelope made for the plugged key's certificate, after its PIN was checked.</summary>
        public string DecryptPkcsData(string data, ref string strMsg)
        {
            X509Certificate2 cert = Key;
            if (cert == null || !cert.HasPrivateKey || !isLogin())
            {
                strMsg = cert == null ? "no key" : "not logged in";
                return "";
            }
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(data));
            envelope.Decrypt(new X509Certificate2Collection(cert));
            strMsg = "成功";
            return Encoding.UTF8.GetString(envelope.ContentInfo.Content);
        }

        /// <summary>The SDK's certificate id for a licence: its service is not here, so it fails.</summary>
        public string GetCertCssId(string licence)
        {
            throw new NotSupportedException("CAHepler: the certificate service of the key SDK is not here");
        }
    }
}
