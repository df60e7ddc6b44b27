// Stands in for the key SDK's interop assembly "EpCertToolLib", one of the interop names of the vendors'
// "CertificateX" certificate ActiveX that the drivers call (see SoftwareKey.cs and
// CertificateXCore.cs, which hold the behaviour): no key plugged in by default. Only the types and
// members the drivers call.
using System.Runtime.InteropServices;
using CertificateXStandIn;

namespace EpCertToolLib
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
        string CertXMCode { get; }
        string KeySerialNum { get; }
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
    [Guid("5E1B8B73-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateXClass))]
    public interface CertificateX : ICertificateX
    {
    }

    public class CertificateXClass : CertificateCore, CertificateX
    {
    }

    public interface ICertificateCollectionX
    {
        int Quiet { get; set; }
        int DEBUG { get; set; }
        string ProviderModuleName { get; set; }
        int CryptoInterface { get; set; }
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
    [Guid("5E1B8B74-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateCollectionXClass))]
    public interface CertificateCollectionX : ICertificateCollectionX
    {
    }

    public class CertificateCollectionXClass : CollectionCore, CertificateCollectionX
    {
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

    // The two groups of constants below are plain numbers, as the int properties they are set to
    // take them (some drivers set those properties to the numbers themselves, others to the names).

    /// <summary>The CF_KeyUsage values: which certificate of the key (see CollectionCore.CF_KeyUsage).</summary>
    public static class CERT_KEY_USAGE
    {
        public const int CKU_KEY_ENCIPHERMENT = 0x10;
        public const int CKU_DIGITAL_SIGNATURE = 0x20;
    }

    /// <summary>Where CryptoInterface looks for keys (2: the hardware key, as the drivers set it).</summary>
    public static class CERT_INTERFACE_TYPE
    {
        public const int CI_HARDWARE_ONLY = 2;
    }
}
