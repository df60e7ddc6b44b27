// Stands in for the interop assembly "SignXLib" of the SignX certificate engine (the "SignXObject"
// control), which the drivers use to list the certificates of a USB key by filter, read their
// fields, sign, verify, seal and open messages. This machine has no key plugged in: ListCerts finds
// none. Verifying a PKCS#1 signature against a given certificate and sealing a PKCS#7 envelope to a
// given certificate (3DES) are done for real; the SM4/SSF33 ciphers are not on this machine.
// Only the members the drivers call; the enum values are this stand-in's own.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SignXLib
{
    public enum PROVIDER_TYPE
    {
        PROV_CM = 1,
        PROV_GM = 2,
        HSM_SIGNX_FUNCTION = 3,
        HSM_SIGNX_CANTEEN = 4,
        SGD_SMT_DEFAULT = 5,
        SGD_SMT_VSA_MIDWARE = 6,
    }

    public enum ENCODING
    {
        NUM = 0,
        UTF8 = 1,
        ENCODING_BASE64 = 2,
        ENCODING_HEX = 3,
        ENCODING_UTF8 = 4,
    }

    public enum CERT_ENCODING
    {
        BASE64 = 1,
        ENCODING_BASE64 = 2,
        ENCODING_UTF8 = 3,
    }

    public enum SYM_ALGOR
    {
        ALG_3DES = 1,
        SGD_SMS4_CBC = 2,
        SGD_SSF33 = 3,
    }

    public interface ICert
    {
        string GetItem(string item, ENCODING encoding);
        string GetContent(CERT_ENCODING encoding);
        string SignData(string data);
        int VerifyPIN(string pin);
        string DecryptMessage(string envelope, ENCODING encoding, int flag);
    }

    public interface ICerts
    {
        int Count { get; }
        /// <summary>1-based.</summary>
        object this[int index] { get; }
    }

    internal class CertList : ICerts
    {
        internal readonly List<ICert> Items = new List<ICert>();

        public int Count { get { return Items.Count; } }

        public object this[int index]
        {
            get
            {
                if (index < 1 || index > Items.Count)
                    throw new COMException("SignX: the index is out of range", unchecked((int)0x80070057));
                return Items[index - 1];
            }
        }
    }

    public class SignXObjectClass
    {
        private readonly List<string[]> filters = new List<string[]>();
        private bool loaded;

        public int LoadEngine(PROVIDER_TYPE provider, string config, int flag)
        {
            loaded = true;
            return 0;
        }

        public void ClearCertFilters(PROVIDER_TYPE provider)
        {
            filters.Clear();
        }

        public void AddCertFilter(string item, string value, PROVIDER_TYPE provider, ENCODING encoding)
        {
            filters.Add(new[] { item, value });
        }

        /// <summary>The certificates on the plugged keys that pass the filters: none, no key is plugged in.</summary>
        public ICerts ListCerts(PROVIDER_TYPE provider)
        {
            if (!loaded)
                throw new COMException("SignX: the engine is not loaded", unchecked((int)0x80004005));
            return new CertList();
        }

        /// <summary>1 when signature (Base64, PKCS#1 with SHA-1 or SHA-256) is certificate's signature over data, else 0.</summary>
        public int VerifySignedData(string signature, string certificate, string data)
        {
            try
            {
                X509Certificate2 cert = SignXCodec.ReadCertificate(certificate);
                RSA rsa = cert.GetRSAPublicKey();
                if (rsa == null)
                    return 0;
                byte[] sig = Convert.FromBase64String(signature);
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                return rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                    || rsa.VerifyData(bytes, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1) ? 1 : 0;
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (CryptographicException)
            {
                return 0;
            }
        }

        /// <summary>Seals data (UTF-8) in a PKCS#7 envelope to certificate (Base64 or PEM).</summary>
        public string EncryptMessage(string data, object certificate, uint flag, SYM_ALGOR algorithm, ENCODING encoding, int flag2)
        {
            if (algorithm != SYM_ALGOR.ALG_3DES)
                throw new COMException("SignX: the cipher " + algorithm + " is not available", unchecked((int)0x80090008));
            X509Certificate2 cert = SignXCodec.ReadCertificate(Convert.ToString(certificate));
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)), new AlgorithmIdentifier(new Oid("1.2.840.113549.3.7")));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            byte[] sealedData = envelope.Encode();
            if (encoding == ENCODING.ENCODING_HEX)
                return BitConverter.ToString(sealedData).Replace("-", "");
            return Convert.ToBase64String(sealedData);
        }
    }

    internal static class SignXCodec
    {
        internal static X509Certificate2 ReadCertificate(string text)
        {
            string body = text.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
            return new X509Certificate2(Convert.FromBase64String(body));
        }
    }
}
