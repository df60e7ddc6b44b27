// Stand-in for the SNCA (ncsaca) USB-key SDK of Helpers.CertificateHelper under the third set of names
// a build imports it by: the CAType 139 driver CertificateAuthorityBridge3.CertificateAuthorityAdapter4
// calls it as CertificateNativeBridge with renamed members (vendor, can't be had here). Each member is
// the CertificateHelper member of the same work, as the driver's use of its result shows (the same
// key, the same formats; see CertificateHelper.cs). Signing reports its outcome in the message as
// CertCryptoClients.CertCryptoClient does.
namespace Helpers
{
    public class CertificateNativeBridge : CertificateHelper
    {
        public CertificateNativeBridge()
        {
        }

        public CertificateNativeBridge(bool showDialogs) : base(showDialogs)
        {
        }

        /// <summary>The signing certificate (ReadCertInfo / GetCertificateText); null without a key.</summary>
        public string zpHToIIh7I() { return GetCertificateText(); }
        /// <summary>The certificate's serial number.</summary>
        public string jlCTsMtsUI() { return GetSerialNumber(); }
        /// <summary>The certificate's subject.</summary>
        public string V7KT9dDfd4() { return GetSubject(); }
        /// <summary>The end of the certificate's validity.</summary>
        public string QyETp4CNLP() { return Get_Time(); }
        /// <summary>The certificate's DN.</summary>
        public string vGcTytRLvk() { return GetSubject(); }
        /// <summary>The signing certificate's content.</summary>
        public string YrlTYkSgbh() { return GetConText(); }
        /// <summary>The encryption certificate's content.</summary>
        public string l2eTApjLGd() { return GetConEncText(); }
        /// <summary>Whether the key is logged in.</summary>
        public bool UOdThGkapg() { return DevIsLogged(); }
        /// <summary>Logs in with the PIN (UserLogin).</summary>
        public int rLkTjV2LGD(string pin, ref int errorCode, string appKey) { return UserLogin(pin, ref errorCode, appKey); }
        /// <summary>1 when the PIN is the key's PIN (ValidPIN).</summary>
        public int fo2TRQ4oLG(string pin) { return ValidPIN(pin); }
        /// <summary>The certificate for a DN (GetContext).</summary>
        public string mM7T3ggSPm(string certDN) { return GetContext(certDN); }

        /// <summary>Signs with the logged-in key (VBSign64); the message tells the outcome.</summary>
        public string WcyTqHLsdI(string data, ref string message)
        {
            string status = "";
            string signedData = VBSign64(data, ref status);
            message = status == "1" ? "签名成功" : "签名失败";
            return signedData;
        }

        /// <summary>True when the PKCS#7 SignedData (Base64) verifies.</summary>
        public bool hvyTZpbxKA(string signedData) { return VerifiedSignedData(signedData) != null; }
        /// <summary>The encryption certificate (ReadEncryptCertificate); null with a message without a key.</summary>
        public string fvWTVobjGl(ref string message) { return ReadEncryptCertificate(ref message); }
        /// <summary>Seals data for the certificate (encrypt).</summary>
        public string G4CTkInIIG(string certBase64, string data, ref string message) { return encrypt(certBase64, data, ref message); }
        /// <summary>Opens an envelope with the logged-in key (decrypt).</summary>
        public string JsAT06sWcN(string envelopeBase64, ref string message) { return decrypt(envelopeBase64, ref message); }
    }
}
