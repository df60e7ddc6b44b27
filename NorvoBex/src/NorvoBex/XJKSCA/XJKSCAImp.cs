/*
 * Provides a certificate-authority plugin that reports its CA type code and an issuer read from
 * app settings, or a built-in distinguished name when that setting is missing or empty.
 */
using System.Configuration;
using System.Web;

namespace NorvoBex.XJKSCA
{
    class XJKSCAImp : CertPlugin2.CertAuthorityProvider
    {

        public override int CAType()
        {
            return (int)CACompanyName.COMPANYNAME_XJKSCAIMP;
        }
        public override string GetIssuer()
        {
            string issuer = ConfigurationManager.AppSettings["XJBTEPHTCAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN, S=新疆维吾尔自治区, L=乌鲁木齐, O=新疆数字证书认证中心, OU=新疆CA, CN=XJCASM2";
            }
            return issuer;

        }


        
    }
}
