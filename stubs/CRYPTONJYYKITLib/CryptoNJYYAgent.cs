// Stand-in for CRYPTONJYYKITLib, the COM interop of the vendor's "CryptoKit" agent for its USB keys
// (CryptoNJYYAgent; vendor, can't be had here), which CryptoAgentAdapter/CryptoAgentCertProvider
// creates and calls. Only the members that driver calls. The machine has no key plugged in: no
// signing or encryption certificate can be selected from a key, and whatever needs the key (its
// certificate details, signing, decrypting, verifying against a certificate on the key) fails with
// a COMException, as the agent reports a missing device; the driver's own error paths then run.
// An encryption certificate taken from a file needs no key: the agent reads it and seals data to it
// as a CMS enveloped message (base64), for real.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CRYPTONJYYKITLib
{
    public interface ICryptoNJYYAgent
    {
        bool SelectSignCert(string issuer, string subject, string serialNumber, long windowHandle);

        string GetSignCertInfo(string infoType);

        string SignFilePKCS1(string fileName, string hashAlgorithm);

        bool VerifyFileSignaturePKCS1(string cert, string certType, string fileName, string hashAlgorithm, string signature);

        bool SelectEncryptCert(string issuer, string subject, string serialNumber, long windowHandle);

        string GetEncryptCertInfo(string infoType);

        void SelectEncryptCertByFile(string certFile);

        string EncryptMsgCMSEnvelope(string data, string algorithm);

        string DecryptMsgCMSEnvelope(string envelope);
    }

    public class CryptoNJYYAgentClass : ICryptoNJYYAgent
    {
        // HRESULT the agent gives when no USB key is plugged in.
        private const int NoDevice = unchecked((int)0x80090016);

        private X509Certificate2 encryptCert;

        public virtual bool SelectSignCert(string issuer, string subject, string serialNumber, long windowHandle)
        {
            // No key, so no signing certificate to choose from.
            return false;
        }

        public virtual string GetSignCertInfo(string infoType)
        {
            throw new COMException("No signing certificate selected: no USB key is plugged in.", NoDevice);
        }

        public virtual string SignFilePKCS1(string fileName, string hashAlgorithm)
        {
            throw new COMException("No USB key is plugged in.", NoDevice);
        }

        public virtual bool VerifyFileSignaturePKCS1(string cert, string certType, string fileName, string hashAlgorithm, string signature)
        {
            throw new COMException("No USB key is plugged in.", NoDevice);
        }

        public virtual bool SelectEncryptCert(string issuer, string subject, string serialNumber, long windowHandle)
        {
            // No key, so no encryption certificate to choose from; an earlier choice stays.
            return false;
        }

        public virtual string GetEncryptCertInfo(string infoType)
        {
            throw new COMException("No encryption certificate selected: no USB key is plugged in.", NoDevice);
        }

        public virtual void SelectEncryptCertByFile(string certFile)
        {
            // A DER file, or a PEM file with or without its armour lines.
            byte[] raw = File.ReadAllBytes(certFile);
            string text = Encoding.ASCII.GetString(raw);
            if (text.Contains("CERTIFICATE") || !text.Contains("\0"))
            {
                try
                {
                    string b64 = text.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                        .Replace("\r", "").Replace("\n", "").Trim();
                    raw = Convert.FromBase64String(b64);
                }
                catch (FormatException)
                {
                }
            }
            encryptCert = new X509Certificate2(raw);
        }

        public virtual string EncryptMsgCMSEnvelope(string data, string algorithm)
        {
            if (encryptCert == null)
            {
                throw new COMException("No encryption certificate selected.", NoDevice);
            }
            EnvelopedCms cms = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data ?? "")));
            cms.Encrypt(new CmsRecipient(encryptCert));
            return Convert.ToBase64String(cms.Encode());
        }

        public virtual string DecryptMsgCMSEnvelope(string envelope)
        {
            // Opening an envelope needs the private key on the USB key.
            throw new COMException("No USB key is plugged in.", NoDevice);
        }
    }
}
