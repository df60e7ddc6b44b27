// Stand-in for CryptoKitLib, the COM interop of the vendor's "CryptoKit" certificate agent (CFCA-style
// USB-key middleware; vendor, can't be had here), which the drivers create to pick the key's sign and
// encrypt certificates, read them and open or seal CMS envelopes. It answers as a machine with the
// middleware installed and no key plugged in: choosing a certificate on the key finds none, reading a
// certificate that was not chosen fails, and opening an envelope (the key's private key) fails. A
// certificate chosen from a file (SelectEncryptCertByFile) is read for real, and sealing an envelope to
// it is done for real (CMS EnvelopedData, base64). Only the members the drivers call.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CryptoKitLib
{
    public interface ICryptoAgent
    {
        object SelectSignCert(string subjectDNFilter, string issuerDNFilter, string serialNumberFilter, long parentWindow);
        object SelectEncryptCert(string subjectDNFilter, string issuerDNFilter, string serialNumberFilter, long parentWindow);
        object SelectEncryptCertByFile(string certFile);
        string GetSignCertInfo(string infoType);
        string GetEncryptCertInfo(string infoType);
        string EncryptMsgCMSEnvelope(string source, string symmetricAlgorithm);
        string DecryptMsgCMSEnvelope(string envelope);
    }

    public class CryptoAgentClass : ICryptoAgent
    {
        // E_FAIL with the agent's own message, as the COM call reports an agent error.
        private const int E_FAIL = unchecked((int)0x80004005);

        private X509Certificate2 encryptCert;

        public virtual object SelectSignCert(string subjectDNFilter, string issuerDNFilter, string serialNumberFilter, long parentWindow)
        {
            // No key plugged in: there is no certificate to choose.
            return false;
        }

        public virtual object SelectEncryptCert(string subjectDNFilter, string issuerDNFilter, string serialNumberFilter, long parentWindow)
        {
            encryptCert = null;
            return false;
        }

        public virtual object SelectEncryptCertByFile(string certFile)
        {
            byte[] raw = File.ReadAllBytes(certFile);
            string text = Encoding.ASCII.GetString(raw).Trim();
            try
            {
                encryptCert = new X509Certificate2(Convert.FromBase64String(text.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")));
            }
            catch (FormatException)
            {
                encryptCert = new X509Certificate2(raw);
            }
            return true;
        }

        public virtual string GetSignCertInfo(string infoType)
        {
            throw new COMException("No sign certificate has been selected.", E_FAIL);
        }

        public virtual string GetEncryptCertInfo(string infoType)
        {
            if (encryptCert == null)
            {
                throw new COMException("No encrypt certificate has been selected.", E_FAIL);
            }
            switch (infoType)
            {
                case "CertContent":
                    return Convert.ToBase64String(encryptCert.RawData);
                case "SerialNumber":
                    return encryptCert.SerialNumber;
                case "SubjectDN":
                    return encryptCert.Subject;
                case "IssuerDN":
                    return encryptCert.Issuer;
                default:
                    throw new COMException("Unknown certificate information type: " + infoType, E_FAIL);
            }
        }

        public virtual string EncryptMsgCMSEnvelope(string source, string symmetricAlgorithm)
        {
            if (encryptCert == null)
            {
                throw new COMException("No encrypt certificate has been selected.", E_FAIL);
            }
            if (symmetricAlgorithm != "3DES")
            {
                throw new COMException("Unsupported symmetric algorithm: " + symmetricAlgorithm, E_FAIL);
            }
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(source)),
                new AlgorithmIdentifier(new Oid("1.2.840.113549.3.7")));
            envelope.Encrypt(new CmsRecipient(encryptCert));
            return Convert.ToBase64String(envelope.Encode());
        }

        public virtual string DecryptMsgCMSEnvelope(string envelope)
        {
            // The envelope opens only with the private key on the USB key, and none is plugged in.
            throw new COMException("No key is plugged in.", E_FAIL);
        }
    }
}
