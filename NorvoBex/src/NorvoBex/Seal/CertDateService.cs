using System.Net;
using System.Text;
using System.Configuration;
namespace NorvoBex.Seal
{
    public class CertDateService
    {
        /// <summary>
        /// 校验证书有效期
        /// </summary>
        /// <param name="sn">证书</param>
        /// <returns>服务返回的结果</returns>
        public static string VerifyCerDate(string sn)
        {
            WebClient wc = new WebClient();//建立wc WebClient类实例
            string url = ConfigurationManager.AppSettings["CA_server"];
            // The body is form-style key=value pairs, not JSON. The cert value is appended
            // URL-encoded.
            string json = @"psn=" + ConfigurationManager.AppSettings["serviceName"] + "&service=VerifyCerDate&cert=" + WebUtility.UrlEncode(sn) + "&convert=1";
            byte[] JsonDataBytes = Encoding.UTF8.GetBytes(json);
            // This sends a POST. Network or HTTP errors propagate to the caller as exceptions.
            byte[] buf = wc.UploadData(url, JsonDataBytes);//向url提交数据并获取返回结果
            return Encoding.UTF8.GetString(buf);
        }
    }
}
