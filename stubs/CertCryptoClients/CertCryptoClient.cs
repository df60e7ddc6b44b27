// Stand-in for CertCryptoClients.CertCryptoClient: the SNCA (ncsaca) USB-key SDK of stubs/Helpers
// (Helpers.CertificateHelper) under the names another build imports it by, which the CAType 139
// driver CertificateAuthorityPlugin.CertAuthorityProvider calls (vendor, can't be had here). Each
// member is the CertificateHelper member of the same work (same key, same formats); signing reports
// its outcome in the message ("签名成功" on success), as the driver reads it.
using Helpers;

namespace CertCryptoClients
{
    public class CertCryptoClient : CertificateHelper
    {
        public string ReadCertInfo() { return GetCertificateText(); }
        public string GetCertSerialNumber() { return GetSerialNumber(); }
        public string GetCertSubjectName() { return GetSubject(); }
        public string GetCertValidDate() { return Get_Time(); }
        public string GetCertDN() { return GetSubject(); }
        public string GetSignCertContent() { return GetConText(); }
        public string GetEncryptCertContent() { return GetConEncText(); }
        public string ExportEncryptCert(ref string message) { return ReadEncryptCertificate(ref message); }
        public bool IsLoggedIn() { return DevIsLogged(); }
        public int Login(string pin, ref int errorCode, string appKey) { return UserLogin(pin, ref errorCode, appKey); }
        public int VerifyPin(string pin) { return ValidPIN(pin); }

        public string SignData(string data, ref string message)
        {
            string status = "";
            string signedData = VBSign64(data, ref status);
            message = status == "1" ? "签名成功" : "签名失败";
            return signedData;
        }

        /// <summary>True when the PKCS#7 SignedData (Base64) verifies.</summary>
        public bool VerifySignedData(string signedData) { return VerifiedSignedData(signedData) != null; }

        public string EncryptWithCert(string certBase64, string data, ref string message) { return encrypt(certBase64, data, ref message); }
        public string DecryptData(string data, ref string message) { return decrypt(data, ref message); }
    }
}
