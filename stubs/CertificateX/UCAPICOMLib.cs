// Stands in for the key SDK's interop assembly "UCAPICOMLib" (a "CertificateX" SDK under another
// interop name, see SoftwareKey.cs), whose certificate collection and certificate the IXTANOR
// driver uses to list the key's certificates, check the PIN, sign and verify PKCS#7 messages. No key
// is plugged in by default: the collection loads without error and holds no certificate. Verifying
// a PKCS#7 message needs no key and is done for real. Only the members the driver calls.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CertificateXStandIn;
using SoftwareUsbKey;

namespace UCAPICOMLib
{
    public class CertificateXClass : CertificateCore
    {
        public void setUserPIN(string pin)
        {
            UserPIN = pin;
        }

        public string getSerialNumber()
        {
            return SerialNumber;
        }

        public string getFriendlyName()
        {
            return FriendlyName;
        }

        /// <summary>
        /// PKCS#7 signed message of the UTF-8 text with the key's certificate, Base64; detached when
        /// flag is 1. "" when the PIN set is not the key's or the key can't sign.
        /// </summary>
        public string PKCS7String(string data, int flag)
        {
            try
            {
                if (SoftwareKey.Pin == null || UserPIN != SoftwareKey.Pin)
                {
                    LastError = 1;
                    return "";
                }
                SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data ?? "")), flag == 1);
                cms.ComputeSignature(new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, KeyCertificate()));
                LastError = 0;
                return Convert.ToBase64String(cms.Encode());
            }
            catch (Exception)
            {
                LastError = 1;
                return "";
            }
        }

        /// <summary>
        /// Verifies a PKCS#7 signed message (Base64) of the UTF-8 text, detached or holding the text,
        /// with the signer's certificate it carries: 0 when it verifies, 1 otherwise.
        /// </summary>
        public int PKCS7Verify(string data, string signature)
        {
            byte[] content = Encoding.UTF8.GetBytes(data ?? "");
            try
            {
                byte[] encoded = Convert.FromBase64String(signature ?? "");
                SignedCms cms = new SignedCms(new ContentInfo(content), true);
                try
                {
                    cms.Decode(encoded);
                    cms.CheckSignature(true);
                    return 0;
                }
                catch (CryptographicException)
                {
                    cms = new SignedCms();
                    cms.Decode(encoded);
                    cms.CheckSignature(true);
                    return Convert.ToBase64String(cms.ContentInfo.Content) == Convert.ToBase64String(content) ? 0 : 1;
                }
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }

    public class CertificateCollectionXClass : CollectionCore
    {
        /// <summary>The key algorithm the certificates must have ("rsa", "sm2"); empty takes any.</summary>
        public string CF_CertAlg { get; set; }
        public int LastError { get; set; }
        public string ErrorString { get; set; }

        /// <summary>Reads the key: 0 (no error), also when no key or certificate is there.</summary>
        public new int Load()
        {
            base.Load();
            if (Count > 0 && !string.IsNullOrEmpty(CF_CertAlg)
                && !string.Equals(CF_CertAlg, SoftwareKey.Current.PublicKey.Oid.FriendlyName, StringComparison.OrdinalIgnoreCase))
                Clear();
            LastError = 0;
            ErrorString = "";
            return 0;
        }

        /// <summary>How many certificates the last Load found.</summary>
        public int Size
        {
            get { return Count; }
        }

        public object GetAt(int index)
        {
            return At<CertificateXClass>(index);
        }
    }
}
