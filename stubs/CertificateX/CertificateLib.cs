// Stands in for the key SDK's interop assembly "CertificateLib", one of the interop names of the vendors'
// "CertificateX" certificate ActiveX that the drivers call (see SoftwareKey.cs and
// CertificateXCore.cs, which hold the behaviour): no key plugged in by default. Only the types and
// members the drivers call.
using System.Runtime.InteropServices;
using CertificateXStandIn;

namespace CertificateLib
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

    /// <summary>The certificate as the collection hands it out (GSNHTCA holds it under this name).</summary>
    public interface Certificate : ICertificateX
    {
    }

    [ComImport]
    [Guid("5E1B8B71-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateXClass))]
    public interface CertificateX : Certificate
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
        // short: the SDK's SHORT result (the count of certificates found), which drivers keep as
        // short or as int.
        short Load();
        int Count { get; }
        // dynamic: the SDK hands the certificate out as an IDispatch VARIANT, which embedded interop
        // types give as dynamic; some drivers keep it as CertificateX, others as CertificateXClass.
        // CreateCertificateBase64 likewise.
        dynamic GetAt(int index);
        dynamic SelectCertificateDialog();
        dynamic CreateCertificateBase64(string base64);
        int Alvorio_GetDevCompany(int index);
    }

    /// <summary>The SDK's crypto-interface numbers, as constants: CryptoInterface is set to them and to plain numbers.</summary>
    public static class CertCryptInterface
    {
        public const int CERT_CRYPT_INTERFACE_CSP = 3;
    }

    /// <summary>The SDK's key-usage filter numbers (CF_KeyUsage): 32 signing, 16 key encipherment.</summary>
    public enum CertKeyUsageEnum
    {
        CERT_KEY_USAGE_ENVELOPE = 16,
        CERT_KEY_USAGE_SIGNING = 32
    }

    [ComImport]
    [Guid("5E1B8B72-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertificateCollectionXClass))]
    public interface CertificateCollectionX : ICertificateCollectionX
    {
    }

    public class CertificateCollectionXClass : CollectionCore, CertificateCollectionX
    {
        public new short Load()
        {
            return (short)base.Load();
        }

        public dynamic GetAt(int index)
        {
            return At<CertificateXClass>(index);
        }

        public dynamic SelectCertificateDialog()
        {
            return Selected<CertificateXClass>();
        }

        public dynamic CreateCertificateBase64(string base64)
        {
            return FromBase64<CertificateXClass>(base64);
        }
    }
}
