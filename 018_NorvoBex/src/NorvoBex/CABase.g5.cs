namespace NorvoBex
{
    public abstract partial class CABase
    {
        // Result and level codes that StandardCa/StandardCaProvider (CA type 251) names; no part holds
        // them. Their numbers are those of its renamed twin CertificateBridge11/CaCertificateProvider3,
        // which returns the same answers as plain numbers.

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

        /// <summary>
        /// The signing products a driver names in T_SignInfo (jiiwQ1fXTBLPelPKZEC.NetOnexCaProvider
        /// maps each product's name to the control file it uses); no part holds the class. The
        /// product numbers are not shown by any caller: they are the plainest choice, the order in
        /// which the caller names them.
        /// </summary>
        public static class EpSignSPBase
        {
            public enum SPProductId
            {
                iSignature_PDF_API = 1,
                玉行 = 2,
                天威诚信个人私有桌面 = 3
            }

            /// <summary>The product's name for its number (the number itself when it names no product).</summary>
            public static string GetEPSignSPName(int productId)
            {
                return ((SPProductId)productId).ToString();
            }
        }
    }
}
