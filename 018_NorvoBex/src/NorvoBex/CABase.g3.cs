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
    }
}
