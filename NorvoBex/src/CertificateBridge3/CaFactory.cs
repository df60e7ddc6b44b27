namespace CertificateBridge3
{
    /// <summary>
    /// The answers CertificateProvider3 gives from DataVerify and DataVerifyOnServer. No part holds the
    /// class; the values are those the readable drivers return for a verification (ZTJCAImp's
    /// DataVerify: "1" verified, "0" not).
    /// </summary>
    internal static class CaFactory
    {
        public const string SUCCESS = "1";
        public const string ERROR = "0";
    }
}
