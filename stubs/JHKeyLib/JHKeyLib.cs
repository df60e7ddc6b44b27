// Stands in for the interop assembly "JHKeyLib" of a vendor's USB-key COM library (vendor, can't be
// had here), which the drivers use to enumerate the keys' certificates (KeyManager), sign with a
// key's private key (KeyStore), read a certificate (Cert), seal and open envelope files with a key
// (EFile) and have the vendor's verification gateway check a signature (GateOper). No key is plugged
// in on this machine: enumeration finds no key store and no certificate, and every key operation
// fails with a COM error, so the drivers' own error paths run. A Cert set from a certificate's
// Base64 text reads that certificate for real. The gateway's protocol is the vendor's and not in the
// parts: GateOper answers that its client is not installed, without calling the address it is given.
// Only the types and members the drivers call.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace JHKeyLib
{
    public interface IKeyManager
    {
        int EnumKeyStore();
        int GetCertCount();
        int ShowCertsDlg(int filter, int usage);
        int GetSelectedCert(Cert cert);
        string GetCert(int index);
        int InitKeyStore(KeyStore keyStore);
        int InitKeyStoreByIndex(int index, KeyStore keyStore);
    }

    [ComImport]
    [Guid("6A3C1E20-5B7D-4C1A-9E21-0F3B7C9D4A01")]
    [CoClass(typeof(KeyManagerClass))]
    public interface KeyManager : IKeyManager
    {
    }

    public class KeyManagerClass : KeyManager
    {
        private const int NTE_NO_KEY = unchecked((int)0x8009000D);

        private static COMException NoKey()
        {
            return new COMException("JHKeyLib: no key is plugged in", NTE_NO_KEY);
        }

        /// <summary>Looks for plugged keys; answers how many it found (none here).</summary>
        public int EnumKeyStore()
        {
            return 0;
        }

        public int GetCertCount()
        {
            return 0;
        }

        public int ShowCertsDlg(int filter, int usage) { throw NoKey(); }
        public int GetSelectedCert(Cert cert) { throw NoKey(); }
        public string GetCert(int index) { throw NoKey(); }
        public int InitKeyStore(KeyStore keyStore) { throw NoKey(); }
        public int InitKeyStoreByIndex(int index, KeyStore keyStore) { throw NoKey(); }
    }

    public interface IKeyStore
    {
        int SetWorkPin(string pin);
        int SignWithOpt(string data, int option, string reserved);
        string GetSignData();
        string GetCertBase64();
    }

    [ComImport]
    [Guid("6A3C1E20-5B7D-4C1A-9E21-0F3B7C9D4A02")]
    [CoClass(typeof(KeyStoreClass))]
    public interface KeyStore : IKeyStore
    {
    }

    /// <summary>A key's store; KeyManager opens it on a plugged key, so here it is never opened.</summary>
    public class KeyStoreClass : KeyStore
    {
        private static COMException NotOpened()
        {
            return new COMException("JHKeyLib: the key store is not opened on a key", unchecked((int)0x8009000D));
        }

        public int SetWorkPin(string pin) { throw NotOpened(); }
        public int SignWithOpt(string data, int option, string reserved) { throw NotOpened(); }
        public string GetSignData() { throw NotOpened(); }
        public string GetCertBase64() { throw NotOpened(); }
    }

    public interface ICert
    {
        int SetCert(string certBase64);
        string Body { get; }
        string CertSN { get; }
        string CertCN { get; }
        string CertNotAfter { get; }
        string CertIssuerSubject { get; }
        int CertType { get; }
        int CertUsage { get; }
        int IsValidCert { get; }
        string getCertSN();
        string GetUniqueId();
    }

    [ComImport]
    [Guid("6A3C1E20-5B7D-4C1A-9E21-0F3B7C9D4A03")]
    [CoClass(typeof(CertClass))]
    public interface Cert : ICert
    {
    }

    /// <summary>One certificate, read from its Base64 (DER) text.</summary>
    public class CertClass : Cert
    {
        private X509Certificate2 cert;

        private X509Certificate2 Current
        {
            get
            {
                if (cert == null)
                    throw new COMException("JHKeyLib: no certificate is set", unchecked((int)0x80070057));
                return cert;
            }
        }

        /// <summary>0 when the text is a certificate, -1 otherwise.</summary>
        public int SetCert(string certBase64)
        {
            try
            {
                cert = new X509Certificate2(Convert.FromBase64String((certBase64 ?? "").Trim()));
                return 0;
            }
            catch (FormatException)
            {
                return -1;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return -1;
            }
        }

        public string Body { get { return Convert.ToBase64String(Current.RawData); } }
        public string CertSN { get { return Current.SerialNumber; } }
        public string CertCN { get { return Current.GetNameInfo(X509NameType.SimpleName, false); } }
        public string CertNotAfter { get { return Current.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string CertIssuerSubject { get { return Current.Issuer; } }

        /// <summary>The kind of the certificate's key: 1 RSA, 2 another algorithm (SM2 on the vendor's keys).</summary>
        public int CertType { get { return Current.PublicKey.Oid.Value == "1.2.840.113549.1.1.1" ? 1 : 2; } }

        /// <summary>1 a signing certificate, 2 an encryption certificate (by its key usage; 1 without one).</summary>
        public int CertUsage
        {
            get
            {
                foreach (X509Extension extension in Current.Extensions)
                {
                    X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                    if (usage != null)
                    {
                        const X509KeyUsageFlags signing = X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation;
                        return (usage.KeyUsages & signing) != 0 ? 1 : 2;
                    }
                }
                return 1;
            }
        }

        /// <summary>1 while the certificate is within its validity period, 0 otherwise.</summary>
        public int IsValidCert
        {
            get
            {
                DateTime now = DateTime.Now;
                return now >= Current.NotBefore && now <= Current.NotAfter ? 1 : 0;
            }
        }

        public string getCertSN()
        {
            return CertSN;
        }

        /// <summary>An identifier of this certificate: its SHA-1 thumbprint.</summary>
        public string GetUniqueId()
        {
            return Current.Thumbprint;
        }
    }

    public interface IEFile
    {
        int OpenStream(string data, int mode);
        int SetKeyStore(KeyStore keyStore);
        int Enc(string certBase64, string reserved);
        string ComposeEFile();
        int Dec(KeyStore keyStore);
        string GetSourceEFile();
    }

    [ComImport]
    [Guid("6A3C1E20-5B7D-4C1A-9E21-0F3B7C9D4A04")]
    [CoClass(typeof(EFileClass))]
    public interface EFile : IEFile
    {
    }

    /// <summary>An envelope file sealed and opened with a key's store; mode 1 seals the data opened, 0 opens an envelope.</summary>
    public class EFileClass : EFile
    {
        private string data;
        private KeyStore store;

        private static COMException NoKey()
        {
            return new COMException("JHKeyLib: the key store is not opened on a key", unchecked((int)0x8009000D));
        }

        public int OpenStream(string data, int mode)
        {
            this.data = data;
            return 0;
        }

        public int SetKeyStore(KeyStore keyStore)
        {
            store = keyStore;
            return 0;
        }

        /// <summary>Seals the opened data for the certificate; the key store signs it, so it needs a key.</summary>
        public int Enc(string certBase64, string reserved) { throw NoKey(); }
        public string ComposeEFile() { throw NoKey(); }
        public int Dec(KeyStore keyStore) { throw NoKey(); }
        public string GetSourceEFile() { throw NoKey(); }
    }

    public interface IGateOper
    {
        int SetTimeout(int seconds);
        int SetURL(string url);
        int ReqVerifySign(string data, string signature, string certBase64);
        string GetLastErrText();
    }

    [ComImport]
    [Guid("6A3C1E20-5B7D-4C1A-9E21-0F3B7C9D4A05")]
    [CoClass(typeof(GateOperClass))]
    public interface GateOper : IGateOper
    {
    }

    /// <summary>The vendor's client of its verification gateway (not installed here).</summary>
    public class GateOperClass : GateOper
    {
        private string lastError = "";

        public int SetTimeout(int seconds)
        {
            return 0;
        }

        public int SetURL(string url)
        {
            return 0;
        }

        /// <summary>0 when the gateway verified the signature; here -1, as the client is not installed.</summary>
        public int ReqVerifySign(string data, string signature, string certBase64)
        {
            lastError = "the JHKeyLib gateway client is not installed";
            return -1;
        }

        public string GetLastErrText()
        {
            return lastError;
        }
    }
}
