namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that drivers of group g2 call and that no part declares.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>
        /// The certificate-type argument of the JIT sign control's SetCert/GetCertInfo that selects the
        /// signing (client) certificate: "SC", as the readable JIT driver ALMEVIKImp passes it.
        /// </summary>
        protected string CA_ClientCert
        {
            get { return "SC"; }
        }

        /// <summary>
        /// The certificate-type argument of the JIT sign control that selects the encryption
        /// certificate: "EC", as ALMEVIKImp passes it.
        /// </summary>
        protected string CA_EncryptCert
        {
            get { return "EC"; }
        }

        /// <summary>
        /// Answers of CheckPinLevel (0: not locked; 1: locked, as CheckPinLevel's documentation says).
        /// </summary>
        public enum LevelPin
        {
            Level1 = 1
        }

        /// <summary>
        /// Results of CAInit/CertInit/CheckUserPin: 1 for success and 0 for failure, the convention of
        /// every driver's CAInit and CertInit.
        /// </summary>
        public enum OpError
        {
            Failed = 0,
            OK = 1
        }
    }
}
