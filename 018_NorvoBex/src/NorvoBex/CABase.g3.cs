namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that the g3 drivers call and that no part declares.
    /// </summary>
    public abstract partial class CABase
    {
        // Keys of the dictionary T_SignInfo returns (CertificateProviders2.CertificateCaProvider).
        // No part holds their values and no readable T_SignInfo shows them; the plainest choice is
        // used: each key is its own name.
        public const string Return_CertSN = "Return_CertSN";
        public const string Return_Cert64 = "Return_Cert64";
        public const string Return_Cert64_Signature = "Return_Cert64_Signature";

        /// <summary>CA type codes (GALVABEX drivers); the number is GALVABEX's in AlvorioCAType.EpCATypes.</summary>
        public enum CATYPE
        {
            GALVABEX = 138,
        }

        /// <summary>
        /// Results of CAInit, CertInit and CheckUserPin (GALVABEX drivers). The numbers are those their
        /// renamed twins for CA type 138 (App.CertificateBridge.UsbKeyCertProvider,
        /// CertificateSigning.Fallback.FallbackCertificateProvider) return in the same places:
        /// 1 done / PIN right, 0 failed / PIN wrong, 2 the PIN check could not run.
        /// </summary>
        public enum ERRORTYPE
        {
            NOT_CONTINUE = 0,
            OPERATE_CONTINUE = 1,
            CONTINUE = 1,
            EXIT = 2,
        }

        /// <summary>GetCerType's answer for a signing certificate (1, as the twins for CA type 138 return).</summary>
        public enum CERTTYPE
        {
            CERT_SIGN = 1,
        }

        /// <summary>
        /// The value of one part of a subject DN: WhichDN names the part with its "=" ("CN="), and
        /// the text after it up to the next comma is returned; "" when the subject has no such part.
        /// (NMCA's GetCertDN2.)
        /// </summary>
        public string GetSubjectUnit(string subject, string WhichDN)
        {
            foreach (string part in (subject ?? "").Split(','))
            {
                string p = part.Trim();
                if (p.StartsWith(WhichDN, System.StringComparison.OrdinalIgnoreCase))
                    return p.Substring(WhichDN.Length);
            }
            return "";
        }
    }
}
