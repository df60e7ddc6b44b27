namespace CertificateAuthorityClient3
{
    /// <summary>
    /// The constants CertificateAuthorityProvider2 answers with; no part holds the class.
    /// SEAL_RESULT_OK is the answer of a verification that passed: not "1", which the driver gives
    /// for one that failed, so "0". SE_DEV_PRODUCT_SN__MY is T_SignInfo's key for the device's product
    /// version; no part shows its text, so the key is its own name (the plainest choice).
    /// </summary>
    internal static class Constant
    {
        public const string SEAL_RESULT_OK = "0";
        public const string SE_DEV_PRODUCT_SN__MY = "SE_DEV_PRODUCT_SN";
    }
}
