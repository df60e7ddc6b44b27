// The maker's EpSignature.SvsManager, which no part holds; written from its callers (the HEBCA-family
// drivers' DataVerifyOnServer and HebcaCertProvider): checks a signature against a certificate and
// answers 0 when it verifies. The verification server's address and protocol are not in the parts,
// so the check is done here, with GMUtil (SM3withSM2, or SHA-1/SHA-256 with RSA).
using System;
using EpSignature.epsignature.utils;

namespace EpSignature
{
    public static class SvsManager
    {
        /// <summary>0 when signature (Base64) is the signature over data of the key of cert (Base64 or PEM); -1 otherwise.</summary>
        public static int VerifyCertSign(byte[] data, string cert, string signature)
        {
            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature ?? "");
            }
            catch (FormatException)
            {
                return -1;
            }
            return GMUtil.verifyByCert(data, System.Text.Encoding.ASCII.GetBytes(cert ?? ""), signatureBytes) ? 0 : -1;
        }
    }
}
