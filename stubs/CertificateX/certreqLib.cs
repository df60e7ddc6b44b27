// Stands in for the key SDK's interop assembly "certreqLib", another interop name of the vendors'
// "CertificateX" certificate ActiveX (see SoftwareKey.cs and CertificateXCore.cs, which hold the
// behaviour): no key plugged in by default. Only the types and members the drivers call: the
// certificate collection and certificate, the PKCS#7 signature checker and the Base64 helper.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using CertificateXStandIn;

namespace certreqLib
{
    public interface ICertificateX
    {
        string Content { get; }
        string Issuer { get; }
        string Subject { get; }
        string SerialNumber { get; }
        string NotAfterSystemTime { get; }
        string DeviceSN { get; }
        string PKCS7String(object data, int flags);
        string EnvSeal(object data);
        string EnvOpen(object envelopeBase64);
        int VerifyPIN(string pin);
    }

    public class CertificateXClass : CertificateCore, ICertificateX
    {
        /// <summary>This SDK takes the data to seal as Base64 (the drivers encode it with Base64XClass).</summary>
        public new string EnvSeal(object data)
        {
            return Seal(System.Convert.FromBase64String(System.Convert.ToString(data)));
        }
    }

    public interface ICertificateCollectionX
    {
        int CryptoInterface { get; set; }
        int CF_KeyUsage { get; set; }
        string SKFCSPNamesForFindCertificate { get; set; }
        int Load();
        ICertificateX GetAt(int index);
        ICertificateX CreateCertificateBase64(string base64);
    }

    public class CertificateCollectionXClass : CollectionCore, ICertificateCollectionX
    {
        /// <summary>The SKF CSP names the search is limited to; the software key answers under any.</summary>
        public string SKFCSPNamesForFindCertificate { get; set; }

        public ICertificateX GetAt(int index)
        {
            return At<CertificateXClass>(index);
        }

        public ICertificateX CreateCertificateBase64(string base64)
        {
            return FromBase64<CertificateXClass>(base64);
        }
    }

    public interface IPKCS7SigX
    {
        string ContentAsString { get; set; }
        int Load(string p7Base64);
        int Verify();
    }

    /// <summary>Checks a PKCS#7 signature (Load) over the content set in ContentAsString (UTF-8; for a
    /// detached signature). Verify answers 0 when the signature holds, a COM error code otherwise.</summary>
    public class PKCS7SigXClass : IPKCS7SigX
    {
        private byte[] encoded;

        public string ContentAsString { get; set; }

        public int Load(string p7Base64)
        {
            encoded = Convert.FromBase64String(p7Base64 ?? "");
            return 0;
        }

        public int Verify()
        {
            if (encoded == null)
                return unchecked((int)0x80070057);
            try
            {
                SignedCms cms = ContentAsString == null
                    ? new SignedCms()
                    : new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(ContentAsString)), true);
                cms.Decode(encoded);
                cms.CheckSignature(true);
                return 0;
            }
            catch (CryptographicException e)
            {
                return e.HResult != 0 ? e.HResult : unchecked((int)0x80096010);
            }
        }
    }

    /// <summary>Base64 of text, as the drivers hand keys to EnvSeal (UTF-8).</summary>
    public class Base64XClass
    {
        public string EncodeString(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public string DecodeString(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? ""));
        }
    }
}
