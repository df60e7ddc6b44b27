// The maker's bean of the ZZX cloud-certificate driver's encryption result (NorvoBex.ZZXMPCA, a folder
// the parts do not hold), which CertProvider.CertificateCaProvider fills in GetEncryptSK and serialises
// with Json.NET: the ciphertext with the certificate details it was made for. Only the fields the
// driver sets, all text, in the order it sets them.
namespace NorvoBex.ZZXMPCA
{
    public class ZZXEncryData
    {
        public string algorithmType { get; set; }

        public string caOrgType { get; set; }

        /// <summary>The encryption certificate's serial number.</summary>
        public string encCertSn { get; set; }

        /// <summary>The MD5 of the holder's identity-card number.</summary>
        public string idCardMD5 { get; set; }

        public string userType { get; set; }

        public string legalCode { get; set; }

        /// <summary>The ciphertext.</summary>
        public string encryptStr { get; set; }
    }
}
