/*
 * Supplies a certificate-authority provider whose type code is fixed and whose issuer comes from
 * the BJCA_Issuer app setting, with a built-in fallback name.
 */
using CertificateProviders2;
using System.Configuration;
using System.Windows.Forms;

namespace AlternateProviders
{
    class AlternateCaProvider : CertPlugin2.CertAuthorityProvider
    {
        public override int CAType()
        {
            return 302;
        }

        public override string GetIssuer()
        {

            string Issuer = ConfigurationManager.AppSettings["BJCA_Issuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "SHANDONG GOV CA";
            }
            return Issuer;
        }

        
    }
}
