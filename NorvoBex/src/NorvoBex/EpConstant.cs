namespace NorvoBex
{
    /// <summary>
    /// Constants the HNXAOCA and HNZJTCA drivers return (missing from the part). The numbers are
    /// those of their renamed twins, which the factory names for the same CA types
    /// (SignatureVerification2.CaVerificationHandler, CertificateVerification.Providers.CaSignClient),
    /// and of AlvorioCAType.EpCATypes (HNXAOCA 216, HNZJTCA 249).
    /// </summary>
    public static class EpConstant
    {
        public enum CAType
        {
            CATYPE_BRINENIX = 216,
            CATYPE_SELLELIX = 249,
        }

        /// <summary>CheckUserPin's answer: 2, the PIN needs no check.</summary>
        public enum ClientStatus
        {
            NoNeedCheck = 2,
        }

        /// <summary>GetCerType's answer for a signing certificate.</summary>
        public enum CertType
        {
            CERT_SIGN = 1,
        }
    }
}
