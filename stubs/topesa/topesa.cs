// Stands in for the vendor's .NET certificate library "topesa-CSharp" (namespace topesa.topesa: TCA,
// CertStore, CertSet, Certificate, Pkcs7), which the drivers use to list the certificates of a USB
// key, sign, verify, seal and open PKCS#7 messages. This machine has no key plugged in: listAllCerts
// finds none. A certificate given as Base64, verifying an attached PKCS#7 signature and sealing an
// envelope to a certificate are done for real; opening an envelope needs a key's private key.
// TCA.config only keeps the configuration text: it grants no licence. Only the members the drivers call.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace topesa.topesa
{
    public class TCAErr : Exception
    {
        public TCAErr(string message) : base(message)
        {
        }

        public string toStr()
        {
            return Message;
        }
    }

    public static class TCA
    {
        internal static string Config { get; private set; }

        /// <summary>Keeps the library's configuration (server, licence text); grants nothing.</summary>
        public static void config(string configuration)
        {
            Config = configuration;
        }
    }

    public class Certificate
    {
        private readonly X509Certificate2 cert;

        public Certificate(string base64)
        {
            cert = new X509Certificate2(Convert.FromBase64String(base64.Replace("\r", "").Replace("\n", "").Trim()));
        }

        internal Certificate(X509Certificate2 cert)
        {
            this.cert = cert;
        }

        public string serialNumber() { return cert.SerialNumber; }
        public string subject() { return cert.Subject; }
        public string issuer() { return cert.Issuer; }
        public string notAfter() { return cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); }
        public string toBase64() { return Convert.ToBase64String(cert.RawData); }

        /// <summary>Signs with the certificate's private key on a plugged key: none is plugged in.</summary>
        public byte[] signP7(byte[] data)
        {
            throw new TCAErr("no key plugged in");
        }

        /// <summary>Seals data in a PKCS#7 envelope to this certificate.</summary>
        public byte[] encryptP7(byte[] data)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(data));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            return envelope.Encode();
        }
    }

    public class CertSet
    {
        private readonly List<Certificate> items = new List<Certificate>();

        public int size() { return items.Count; }

        public Certificate get(int index)
        {
            if (index < 0 || index >= items.Count)
                throw new TCAErr("no certificate at " + index);
            return items[index];
        }
    }

    public static class CertStore
    {
        /// <summary>The certificates on the plugged keys: none, no key is plugged in.</summary>
        public static CertSet listAllCerts()
        {
            return new CertSet();
        }
    }

    public class Pkcs7
    {
        private readonly byte[] data;

        public Pkcs7(byte[] data)
        {
            this.data = data;
        }

        /// <summary>Verifies an attached PKCS#7 signature: the signer's certificate, or TCAErr.</summary>
        public Certificate verify()
        {
            try
            {
                SignedCms signed = new SignedCms();
                signed.Decode(data);
                signed.CheckSignature(true);
                return new Certificate(signed.SignerInfos[0].Certificate);
            }
            catch (CryptographicException ex)
            {
                throw new TCAErr("the signature does not verify: " + ex.Message);
            }
        }

        /// <summary>Opens a PKCS#7 envelope: needs the recipient's private key on a plugged key.</summary>
        public byte[] decrypt()
        {
            throw new TCAErr("no key plugged in");
        }
    }
}
