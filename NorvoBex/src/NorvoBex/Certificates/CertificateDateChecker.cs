/*
 * Sends a certificate serial number to a service URL taken from app settings and returns the
 * service's raw reply. The request body is form-style text that holds a client id from settings,
 * the serial number and a fixed thumbprint.
 */
using System.Net;
using System.Configuration;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace NorvoBex.Certificates
{
    public class CertificateDateChecker
    {
        /// <summary>
        /// 校验签名证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string VerifyCerDate(string sn)
        {
            var client = new WebClient();
            var url = ConfigurationManager.AppSettings["VerifyCerDateApi"];
            var data = "grant_type=cert&client_id="+ ConfigurationManager.AppSettings["VerifyCerDateCliend"] + "&sn="+sn+ "&thumbprint=C60F4B9F7CD18465C08BD9EF63ABC377DDD608CA";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(data);
            // UploadData sends the bytes as a POST by default. It throws WebException when the
            // request fails, and nothing here catches it.
            byte[] responseData = client.UploadData(url, postData);
            return System.Text.Encoding.UTF8.GetString(responseData);
        }
    }
}
