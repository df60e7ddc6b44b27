/*
 * Supplies a certificate authority's type code and issuer name, taking the issuer from application
 * settings and falling back to a built-in value.
 */
using System.Configuration;
using System.Runtime.CompilerServices;
using IssuerProvider = Signing.Certificates.CaCertificateProvider;
using ResourceStrings;

namespace Issuers
{
    using StringLookup = ResourceStrings.StringLookup;
    internal class CertificateIssuer : IssuerProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 432;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // AppSettings returns null for an absent key, so both a missing and an empty setting
            // take the fallback below.
            string iss = ConfigurationManager.AppSettings[StringLookup.YuuP4f5KU1T(1490012)];
            if (string.IsNullOrEmpty(iss))
            {
                iss = StringLookup.YuuP4f5KU1T(4554342);
            }
            return iss;
        }

    }
}
