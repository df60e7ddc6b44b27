namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that drivers of group g1 name and that no part declares.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>
        /// Answers of CheckUserPin. The callers of Ep_CheckUserPin (IPCCheckServer's CheckUserPin
        /// check) read 1 as a correct PIN; that is the value Success takes.
        /// </summary>
        public enum CheckResultEnum
        {
            Success = 1
        }

        /// <summary>
        /// Answers of the PIN check of the iWebOA control. The renamed twin of the driver that names
        /// them (CertificateBridge14.CertificateProvider13) answers 1 on success and 2 when the
        /// control could not be reached.
        /// </summary>
        public enum VerifyPDFResult
        {
            Success = 1,
            Failed = 2
        }

        /// <summary>
        /// CA numbers under a vendor's name. BJCA_HB is the number the factory (AlvoRioCA) creates
        /// CaProvider.DeviceCertProvider for.
        /// </summary>
        public enum CACertClass
        {
            BJCA_HB = 37
        }

        // The class ids and program ids of the BJCA signing agent (enterprise agent, its 64-bit form,
        // the signing, verifying and envelope objects). No part holds their values; they are left
        // empty, so that creating the agent fails as on a machine where it is not installed.
        public const string BJCA_AGENT_ENTERPRISE_PRGID = "";
        public const string BJCA_AGENT_ENTERPRISE_PRGID_X64 = "";
        public const string BJCA_XJTRUSTSIGN_AGENT2 = "";
        public const string BJCA_XJTRUSTSIGN_AGENT_VERIFY = "";
        public const string BJCA_XJTRUSTSIGN_AGENT_ENVELOPE = "";
    }
}
