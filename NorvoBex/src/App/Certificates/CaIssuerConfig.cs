/*
 * Supplies a certificate authority provider that reports a fixed type code and an issuer string
 * read from application settings, falling back to a built-in value when the setting is missing.
 */
namespace App.Certificates
{
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography;
    using System.Web;
    using System.Configuration;
 
    using log4net;
    using System.Security.AccessControl;
    using AuthorityProviderBase = CertPlugin2.CertAuthorityProvider;
    using log4net.Appender;
    using log4net.Layout;
    using ThoughtWorks.QRCode.Codec;
    

    internal class CaIssuerConfig : AuthorityProviderBase
    {
      
        public override int CAType()
        {
            return 302;
        }
        public override string GetIssuer()
        {
            string caInfo = ConfigurationManager.AppSettings[Resources.LocalizedText.zoRjVwXPdeu(1668290)];
            //获取证书标识
            if (string.IsNullOrEmpty(caInfo))
            {
                // Empty values count as missing, so a blank entry still yields the fallback
                // issuer.
                caInfo = Resources.LocalizedText.zoRjVwXPdeu(1668326);
            }
            return caInfo;
        }
    }
}
