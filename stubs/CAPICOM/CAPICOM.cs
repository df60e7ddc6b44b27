// Stands in for the interop assembly "CAPICOM" (Windows' CAPICOM certificate COM library), which the
// drivers use to pick an encryption certificate from the user's "My" store and to seal a PKCS#7
// envelope to a certificate. The store is read through X509Store (on a machine without the user's
// key certificates it is empty); Select shows no chooser and hands on the found certificates.
// Only the members the drivers call; the enum values are this stand-in's own.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CAPICOM
{
    public enum CAPICOM_STORE_LOCATION { CAPICOM_MEMORY_STORE = 0, CAPICOM_LOCAL_MACHINE_STORE = 1, CAPICOM_CURRENT_USER_STORE = 2 }

    public enum CAPICOM_STORE_OPEN_MODE { CAPICOM_STORE_OPEN_READ_ONLY = 0, CAPICOM_STORE_OPEN_READ_WRITE = 1 }

    public enum CAPICOM_ENCODING_TYPE { CAPICOM_ENCODE_BASE64 = 0, CAPICOM_ENCODE_BINARY = 1 }

    public enum CAPICOM_CERTIFICATE_FIND_TYPE
    {
        CAPICOM_CERTIFICATE_FIND_SHA1_HASH = 0,
        CAPICOM_CERTIFICATE_FIND_ISSUER_NAME = 2,
        CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY = 6,
        CAPICOM_CERTIFICATE_FIND_TIME_VALID = 9,
        CAPICOM_CERTIFICATE_FIND_KEY_USAGE = 12,
    }

    public enum CAPICOM_KEY_USAGE
    {
        CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE = 0x10,
        CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE = 0x80,
    }

    public interface ICertificate
    {
    }

    public interface ICertificate2 : ICertificate
    {
        void Import(string encodedCertificate);
    }

    /// <summary>A certificate, read from Base64 (or PEM) with Import.</summary>
    public class CertificateClass : ICertificate2
    {
        internal X509Certificate2 Cert;

        public void Import(string encodedCertificate)
        {
            string body = encodedCertificate.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Trim();
            Cert = new X509Certificate2(Convert.FromBase64String(body));
        }
    }

    public interface ICertificates2
    {
        int Count { get; }
        /// <summary>1-based, as in CAPICOM.</summary>
        object this[int index] { get; }
        ICertificates2 Find(CAPICOM_CERTIFICATE_FIND_TYPE findType, object criteria, bool findValidOnly);
        ICertificates2 Select(string title, string displayString, bool multiSelect);
    }

    public class Certificates : ICertificates2
    {
        private readonly X509Certificate2Collection items;

        internal Certificates(X509Certificate2Collection items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public object this[int index]
        {
            get
            {
                if (index < 1 || index > items.Count)
                    throw new COMException("CAPICOM: the index is out of range", unchecked((int)0x80070057));
                return new CertificateClass { Cert = items[index - 1] };
            }
        }

        public ICertificates2 Find(CAPICOM_CERTIFICATE_FIND_TYPE findType, object criteria, bool findValidOnly)
        {
            X509Certificate2Collection found = new X509Certificate2Collection();
            foreach (X509Certificate2 cert in items)
            {
                if (findValidOnly && (DateTime.Now < cert.NotBefore || DateTime.Now > cert.NotAfter))
                    continue;
                if (Matches(cert, findType, criteria))
                    found.Add(cert);
            }
            return new Certificates(found);
        }

        private static bool Matches(X509Certificate2 cert, CAPICOM_CERTIFICATE_FIND_TYPE findType, object criteria)
        {
            switch (findType)
            {
                case CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_SHA1_HASH:
                    return criteria is string && string.Equals(cert.Thumbprint, (string)criteria, StringComparison.OrdinalIgnoreCase);
                case CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME:
                    return cert.Issuer.IndexOf(Convert.ToString(criteria), StringComparison.OrdinalIgnoreCase) >= 0;
                case CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID:
                    return DateTime.Now >= cert.NotBefore && DateTime.Now <= cert.NotAfter;
                case CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE:
                    int wanted = Convert.ToInt32(criteria);
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                        if (usage != null)
                            return ((int)usage.KeyUsages & wanted) == wanted;
                    }
                    return false;
                case CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY:
                    return cert.HasPrivateKey;
                default:
                    return false;
            }
        }

        /// <summary>No chooser is shown: the certificates found are handed on; none found is a cancel.</summary>
        public ICertificates2 Select(string title, string displayString, bool multiSelect)
        {
            if (items.Count == 0)
                throw new COMException("CAPICOM: no certificate to select", unchecked((int)0x80880202));
            return this;
        }
    }

    /// <summary>A certificate store opened by name ("My") at a location.</summary>
    public class StoreClass
    {
        private X509Certificate2Collection certs = new X509Certificate2Collection();

        public void Open(CAPICOM_STORE_LOCATION location, string name, CAPICOM_STORE_OPEN_MODE mode)
        {
            if (location == CAPICOM_STORE_LOCATION.CAPICOM_MEMORY_STORE)
            {
                certs = new X509Certificate2Collection();
                return;
            }
            X509Store store = new X509Store(name, location == CAPICOM_STORE_LOCATION.CAPICOM_LOCAL_MACHINE_STORE ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try
            {
                certs = new X509Certificate2Collection(store.Certificates);
            }
            finally
            {
                store.Close();
            }
        }

        public ICertificates2 Certificates { get { return new Certificates(certs); } }
    }

    public class Store : StoreClass
    {
    }

    public class Recipients
    {
        internal readonly X509Certificate2Collection Items = new X509Certificate2Collection();

        public void Add(ICertificate certificate)
        {
            CertificateClass cert = certificate as CertificateClass;
            if (cert == null || cert.Cert == null)
                throw new COMException("CAPICOM: no certificate", unchecked((int)0x80004003));
            Items.Add(cert.Cert);
        }
    }

    public interface IEnvelopedData
    {
        string Content { get; set; }
        Recipients Recipients { get; }
        string Encrypt(CAPICOM_ENCODING_TYPE encodingType);
    }

    /// <summary>A PKCS#7 envelope of Content (sent as UTF-16, as CAPICOM's BSTR content) to the recipients.</summary>
    public class EnvelopedDataClass : IEnvelopedData
    {
        private readonly Recipients recipients = new Recipients();

        public string Content { get; set; }

        public Recipients Recipients { get { return recipients; } }

        public string Encrypt(CAPICOM_ENCODING_TYPE encodingType)
        {
            if (recipients.Items.Count == 0)
                throw new COMException("CAPICOM: no recipient", unchecked((int)0x80880209));
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.Unicode.GetBytes(Content ?? "")));
            envelope.Encrypt(new CmsRecipientCollection(SubjectIdentifierType.IssuerAndSerialNumber, recipients.Items));
            byte[] encoded = envelope.Encode();
            return encodingType == CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BINARY ? Encoding.Unicode.GetString(encoded) : Convert.ToBase64String(encoded);
        }
    }

    public class EnvelopedData : EnvelopedDataClass
    {
    }
}
