namespace NorvoBex
{
    // Result and level codes that StandardCa/StandardCaProvider (CA type 251) names; no part holds
    // them. Their numbers are those of its renamed twin CertificateBridge11/CaCertificateProvider3,
    // which returns the same answers as plain numbers.
    public abstract partial class CABase
    {
        /// <summary>CheckPinLevel's answer: Normal (1) as the twin returns it.</summary>
        public enum CheckPinLever
        {
            Normal = 1
        }

        /// <summary>CAInit's answer: 1 when the driver could start, 0 when not.</summary>
        public enum CAInitResult
        {
            Failure = 0,
            Success = 1
        }

        /// <summary>CertInit's answer: 1 when the certificates were found, 0 when not.</summary>
        public enum CertInitResult
        {
            Failure = 0,
            Success = 1
        }

        /// <summary>CheckUserPin's answer when the check itself could not run ("2,出现异常").</summary>
        public enum CheckPinResult
        {
            CheckPinException = 2
        }
    }
}
