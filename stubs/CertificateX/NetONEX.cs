// Stands in for the key SDK's interop assembly "NetONEX", one of the interop names of the vendors'
// "CertificateX" certificate ActiveX that the drivers call (see SoftwareKey.cs and
// CertificateXCore.cs, which hold the behaviour): no key plugged in by default. Only the types and
// members the drivers call.
using System.Runtime.InteropServices;
using CertificateXStandIn;

namespace NetONEX
{
    public interface ICertificateX
    {
        int Quiet { get; set; }
        string Algorithm { get; }
        string UserPIN { get; set; }
        int LastError { get; set; }
        string Content { get; }
        string Issuer { get; }
        string Subject { get; }
        string SerialNumber { get; }
        string SerialNumberHex { get; }
        string FriendlyName { get; }
        string NotAfterSystemTime { get; }
        string CertSubjectKeyID { get; }
        string OrganizationCode { get; }
        string KeySerialNum { get; }
        string GetExtensionString(string oid, int multiLine);
        string Alvorio_GetDevSN();
        string PKCS1String(object data);
        dynamic PKCS1Verify(object signature, object data);
        string EnvSeal(object data);
        string EnvOpen(object envelopeBase64);
        string PublicEncrypt(object data);
        string PrivateDecrypt(object base64);
        int VerifyPIN(string pin);
        string SKF_SignMessageUseGMT00092012(object data);
        int SKF_VerifyMessageUseGMT00092012(object signature, object data);
    }

    [ComImport]
    [Guid("5E1B8B77-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateXClass))]
    public interface CertificateX : ICertificateX
    {
    }

    public class CertificateXClass : CertificateCore, CertificateX
    {
        /// <summary>This SDK takes the data to seal as Base64 (the drivers encode it with Base64XClass).</summary>
        public new string EnvSeal(object data)
        {
            return Seal(System.Convert.FromBase64String(System.Convert.ToString(data)));
        }

        /// <summary>This SDK takes the signed data as Base64 (PKCS1String signs the text itself).</summary>
        public new dynamic PKCS1Verify(object signature, object data)
        {
            try
            {
                return Verify(signature, System.Convert.FromBase64String(System.Convert.ToString(data)));
            }
            catch (System.FormatException)
            {
                return -1;
            }
        }
    }

    public interface ICertificateCollectionX
    {
        int Quiet { get; set; }
        int DEBUG { get; set; }
        string ProviderModuleName { get; set; }
        uint CryptoInterface { get; set; }
        int CF_KeyUsage { get; set; }
        string CF_Issuer_Contains { get; set; }
        int Load();
        int Count { get; }
        CertificateX GetAt(int index);
        CertificateX SelectCertificateDialog();
        CertificateX CreateCertificateBase64(string base64);
        int Alvorio_GetDevCompany(int index);
    }

    [ComImport]
    [Guid("5E1B8B78-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateCollectionXClass))]
    public interface CertificateCollectionX : ICertificateCollectionX
    {
    }

    public class CertificateCollectionXClass : CollectionCore, CertificateCollectionX
    {
        /// <summary>NetONEX types the interface number unsigned.</summary>
        public new uint CryptoInterface
        {
            get { return (uint)base.CryptoInterface; }
            set { base.CryptoInterface = (int)value; }
        }

        public CertificateX GetAt(int index)
        {
            return At<CertificateXClass>(index);
        }

        public CertificateX SelectCertificateDialog()
        {
            return Selected<CertificateXClass>();
        }

        public CertificateX CreateCertificateBase64(string base64)
        {
            return FromBase64<CertificateXClass>(base64);
        }
    }

    /// <summary>Base64 of text, as the drivers hand data to PKCS1Verify and EnvSeal (UTF-8).</summary>
    public class Base64XClass
    {
        public string EncodeString(string text)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text ?? ""));
        }

        public string DecodeString(string base64)
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(base64 ?? ""));
        }
    }

    /// <summary>The CF_KeyUsage values (see CollectionCore.CF_KeyUsage).</summary>
    public enum CertificateUsageFlagsX
    {
        CF_ENCRYPT_CERT = 0x10,
        CF_SIGNING_CERT = 0x20
    }

    /// <summary>The same CF_KeyUsage values under the library's older names.</summary>
    public enum CERT_FLAGSX
    {
        CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT = 0x10,
        CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION = 0x20
    }

    /// <summary>Where CryptoInterface looks for keys; the drivers ask for the smart card (the USB key).</summary>
    public enum CryptoInterfaceIdentifierX
    {
        SCCI_SMARTCARD_CRYPTO_INTERFACE = 3
    }

    public enum CERT_CRYPTOLIBS
    {
        CRYPTOLIB_BOTH = 3
    }
}
