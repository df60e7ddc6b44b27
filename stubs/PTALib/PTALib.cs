// Stands in for the interop assembly "PTALib" of the iTrus PTA certificate control, which the drivers
// use to list the certificates of a USB key, sign, verify, seal and open PKCS#7 messages. This
// machine has no key plugged in: MyCertificates is empty. Work on public certificates (reading a
// certificate from Base64, verifying a signature, sealing a message to certificates) is done for
// real; work that needs a key's private key fails as the control does without one. Only the members
// the drivers call; the enum values are this stand-in's own.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PTALib
{
    [Flags]
    public enum OPTION
    {
        NO_OPTION = 0,
        INPUT_BASE64 = 0x1,
        OUTPUT_BASE64 = 0x2,
        Base64Decode = 0x4,
        Base64Encode = 0x8,
        GBKOPTION = 0x10,
        ASCOPTION = 0x20,
        CertSKI = 0x40,
        SessionCert = 0x80,
        OP_NEST_SIGNEDDATA = 0x100,
        OP_NONEST_SIGNEDDATA = 0x200,
    }

    public enum CERT_ENCODING
    {
        CERT_ENCODING_DER = 1,
        CRYPT_STRING_BASE64 = 2,
        PEM_ENCODING = 3,
        XENroll_Base64_Encode_With_New_Line = 4,
    }

    internal static class PtaCodec
    {
        internal static COMException Fail(string what)
        {
            return new COMException("PTA: " + what, unchecked((int)0x80004005));
        }

        internal static byte[] Input(string data, OPTION option)
        {
            if ((option & (OPTION.INPUT_BASE64 | OPTION.Base64Decode)) != 0)
                return Convert.FromBase64String(data);
            if ((option & OPTION.GBKOPTION) != 0)
                return Encoding.GetEncoding(936).GetBytes(data);
            if ((option & OPTION.ASCOPTION) != 0)
                return Encoding.Default.GetBytes(data);
            return Encoding.UTF8.GetBytes(data);
        }

        internal static string Output(byte[] data, OPTION option)
        {
            if ((option & OPTION.GBKOPTION) != 0 && (option & (OPTION.OUTPUT_BASE64 | OPTION.Base64Encode)) == 0)
                return Encoding.GetEncoding(936).GetString(data);
            if ((option & OPTION.ASCOPTION) != 0 && (option & (OPTION.OUTPUT_BASE64 | OPTION.Base64Encode)) == 0)
                return Encoding.Default.GetString(data);
            return Convert.ToBase64String(data);
        }
    }

    public interface ICertificate
    {
        string CommonName { get; }
        string Issuer { get; }
        string SerialNumber { get; }
        DateTime ValidTo { get; }
        int KeyUsage { get; }
        string GetEncodedCert(CERT_ENCODING encoding);
        void CreateFromStream(string stream);
        string SignMessage(string message, OPTION option);
        string SignImage(string image, OPTION option);
        string SignLogonData(string data, OPTION option);
        bool CheckUKeyPIN(string pin);
    }

    /// <summary>A certificate; one read with CreateFromStream holds no private key.</summary>
    public class CertificateClass : ICertificate
    {
        internal X509Certificate2 Cert;

        internal X509Certificate2 Required
        {
            get
            {
                if (Cert == null)
                    throw PtaCodec.Fail("no certificate");
                return Cert;
            }
        }

        public string CommonName { get { return Required.GetNameInfo(X509NameType.SimpleName, false); } }
        public string Issuer { get { return Required.Issuer; } }
        public string SerialNumber { get { return Required.SerialNumber; } }
        public DateTime ValidTo { get { return Required.NotAfter; } }

        public int KeyUsage
        {
            get
            {
                foreach (X509Extension extension in Required.Extensions)
                {
                    X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                    if (usage != null)
                        return (int)usage.KeyUsages;
                }
                return 0;
            }
        }

        public string GetEncodedCert(CERT_ENCODING encoding)
        {
            string base64 = Convert.ToBase64String(Required.RawData);
            switch (encoding)
            {
                case CERT_ENCODING.PEM_ENCODING:
                    return "-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(Required.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END CERTIFICATE-----\r\n";
                case CERT_ENCODING.XENroll_Base64_Encode_With_New_Line:
                    return Convert.ToBase64String(Required.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
                default:
                    return base64;
            }
        }

        public void CreateFromStream(string stream)
        {
            string body = stream.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            Cert = new X509Certificate2(Convert.FromBase64String(body.Trim()));
        }

        private string NeedsKey()
        {
            if (!Required.HasPrivateKey)
                throw PtaCodec.Fail("the private key is not on a plugged key");
            throw PtaCodec.Fail("no key plugged in");
        }

        public string SignMessage(string message, OPTION option) { return NeedsKey(); }
        public string SignImage(string image, OPTION option) { return NeedsKey(); }
        public string SignLogonData(string data, OPTION option) { return NeedsKey(); }

        public bool CheckUKeyPIN(string pin)
        {
            return false;
        }
    }

    /// <summary>A list of certificates; EncryptMessage seals a PKCS#7 envelope to all of them.</summary>
    public class CertificatesClass
    {
        private readonly ArrayList items = new ArrayList();

        public int Count { get { return items.Count; } }

        public object this[int index] { get { return items[index]; } }

        public void Add(object certificate)
        {
            items.Add(certificate);
        }

        public string EncryptMessage(string message, OPTION option)
        {
            if (items.Count == 0)
                throw PtaCodec.Fail("no recipient certificate");
            X509Certificate2Collection recipients = new X509Certificate2Collection();
            foreach (object item in items)
            {
                CertificateClass certificate = item as CertificateClass;
                if (certificate == null)
                    throw PtaCodec.Fail("not a certificate");
                recipients.Add(certificate.Required);
            }
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(PtaCodec.Input(message, option)));
            envelope.Encrypt(new CmsRecipientCollection(SubjectIdentifierType.IssuerAndSerialNumber, recipients));
            return Convert.ToBase64String(envelope.Encode());
        }
    }

    /// <summary>The issuer filter applied to MyCertificates.</summary>
    public class CertFilterClass
    {
        public string Issuer { get; set; }

        public void Clear()
        {
            Issuer = null;
        }
    }

    /// <summary>The PTA control object.</summary>
    public class iTrusPTAClass
    {
    }

    /// <summary>The extended PTA control: the key's certificates, verifying and opening messages.</summary>
    public class iTrusPTAExtClass
    {
        private readonly CertFilterClass filter = new CertFilterClass();

        public object Filter { get { return filter; } }

        /// <summary>The certificates on the plugged keys that pass the filter: none, no key is plugged in.</summary>
        public object MyCertificates { get { return new CertificatesClass(); } }

        /// <summary>Verifies a detached PKCS#7 signature over message and returns the signer's certificate.</summary>
        public object VerifySignature(string message, string signature, OPTION option)
        {
            SignedCms signed = new SignedCms(new ContentInfo(PtaCodec.Input(message, option & ~(OPTION.INPUT_BASE64 | OPTION.Base64Decode))), true);
            try
            {
                signed.Decode(Convert.FromBase64String(signature));
                signed.CheckSignature(true);
            }
            catch (Exception ex)
            {
                throw PtaCodec.Fail("the signature does not verify: " + ex.Message);
            }
            return new CertificateClass { Cert = signed.SignerInfos[0].Certificate };
        }

        /// <summary>Opens a PKCS#7 envelope: needs the recipient's private key on a plugged key.</summary>
        public string DecryptMessage(string message, OPTION option)
        {
            throw PtaCodec.Fail("no key plugged in");
        }
    }
}
