namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that the i11 drivers call and that no part declares. The values are those
    /// the drivers' renamed twins use in the same places.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>
        /// DataVerifyOnServer's answers (AxiSignatureCaAdapters.AxiSignatureCaProvider). Its renamed
        /// twin CaClient.Adapters.LegacyCaAdapter returns hidden strings 69826 and 11324 there, which
        /// NorvoBex.NORTEDOR.NORTEDORImp shows as "0" (verified) and "1" (failed) beside its own
        /// renamed twin CaProviders3.CertAuthorityProvider.
        /// </summary>
        public static class AlvorioConstant
        {
            public const string signTure = "0";
            public const string signFalse = "1";
        }

        /// <summary>
        /// ZhengShuType's answer for a text CA: the twin returns hidden string 69820, which the
        /// readable twins of CA types 85, 188 and 232 (MIRIDEXImp, XSCAImp, HLJHRBCAImp) show as "2".
        /// </summary>
        public static class CAZhengShuType
        {
            public const string TEXT_CA = "2";
        }

        /// <summary>CA type of CertificateClient2.CertComAdapter: 75, as its renamed twin CaComBridge.CertComAdapter returns.</summary>
        public enum CAPlatform
        {
            UFLib = 75,
        }

        /// <summary>CheckUserPin's answer of CertificateClient2.CertComAdapter: 2, as its renamed twin CaComBridge.CertComAdapter returns.</summary>
        public enum EPSecType
        {
            UKEY_USERPIN_NEED_CHANGE = 2,
        }
    }
}
