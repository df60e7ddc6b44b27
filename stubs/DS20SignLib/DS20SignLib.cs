// Stands in for the interop assembly "DS20SignLib" of the vendor's "DS20SignCtl" USB-key signing
// control, which the drivers use to list the key's certificates (through a filter), verify, seal and
// open PKCS#7 messages and check the PIN. This machine has no key plugged in: Certificates is empty.
// Verifying an attached or detached PKCS#7 signature and sealing an envelope to a given certificate
// are done for real; opening an envelope and checking a PIN need the key. Only the members the
// drivers call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace DS20SignLib
{
    /// <summary>The selection the next read of Certificates applies.</summary>
    public class Filter
    {
        public string Issuer { get; set; }
        public string Subject { get; set; }
        public string SerialNumber { get; set; }

        public void Clear()
        {
            Issuer = null;
            Subject = null;
            SerialNumber = null;
        }
    }

    /// <summary>The interface of the certificate collection, as some drivers hold it.</summary>
    public interface ICertificates
    {
        int Count { get; }
        object this[int index] { get; }
    }

    /// <summary>The key's certificates that pass the filter, 0-based.</summary>
    public class Certificates : ICertificates
    {
        private readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }

        public object this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                    throw new COMException("DS20Sign: no certificate at " + index, unchecked((int)0x80070057));
                return items[index];
            }
        }
    }

    public class DS20SignCtlClass
    {
        private readonly Filter filter = new Filter();

        public Filter Filter { get { return filter; } }

        /// <summary>The plugged key's certificates: none, no key is plugged in.</summary>
        public Certificates Certificates { get { return new Certificates(); } }

        /// <summary>
        /// Verifies signature (Base64 PKCS#7; detached over data as UTF-8 when flag is 0 and data is
        /// given): the signer's certificate (Base64), or null when it does not verify.
        /// </summary>
        public object VerifyMsg(string signature, int flag, string data)
        {
            try
            {
                bool detached = !string.IsNullOrEmpty(data);
                SignedCms signed = detached ? new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)), true) : new SignedCms();
                signed.Decode(Convert.FromBase64String(signature));
                signed.CheckSignature(true);
                return Convert.ToBase64String(signed.SignerInfos[0].Certificate.RawData);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>Seals data (UTF-8) in a PKCS#7 envelope to certificate (Base64); Base64.</summary>
        public object ExCertEncrypt(string certificate, string data)
        {
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certificate.Replace("\r", "").Replace("\n", "").Trim()));
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens a PKCS#7 envelope: needs the recipient's private key on a plugged key.</summary>
        public object EnvelopedDecryptMsg(string envelope, int length)
        {
            throw new COMException("DS20Sign: no key plugged in", unchecked((int)0x80004005));
        }

        /// <summary>Checks the PIN of the plugged key: none is plugged in.</summary>
        public int VerifyPin(string keyType, string pin)
        {
            throw new COMException("DS20Sign: no key plugged in", unchecked((int)0x80004005));
        }
    }
}
