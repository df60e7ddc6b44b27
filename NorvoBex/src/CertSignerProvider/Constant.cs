namespace CertSignerProvider
{
    /// <summary>
    /// The constants CertAuthorityAdapter names (missing from the part). The values are those its
    /// readable twin NorvoBex.SZCA.SZCAImp (CA type 57) writes out: the server-side verification
    /// object and its method, and the keys of the sign-field table (T_SignInfo) every driver uses.
    /// </summary>
    internal static class Constant
    {
        public const string ServerComClsId = "CFD8258D-24C3-418A-9279-6D1268FB7F2C";
        public const string ServerComFunName = "Adv_VerifyDetachB64";

        internal static class SignField
        {
            public const string CERT_BASE64 = "数据公钥";
            public const string ORG_DATA = "数据原文";
            public const string SIGNED_DATA = "数据签名值";
        }
    }
}
