/*
 * Sends encrypted form posts to a remote certificate service and returns its decrypted reply. Each
 * call makes a fresh access token from an HMAC-SHA1 Mac, 3DES-encrypts the caller's parameter
 * string with the shared static key, and posts both as form fields. It then decodes the response
 * bytes and decrypts them with the same key. The two public methods differ only in which
 * configured base URL they prefix to the path.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using UpdateCertUnits;
using UpdateCertUnits.Util;

namespace CertificateClient
{
    class CertificateApi
    {
        static String key = "1DK4BfX719B19vNkRRkkbx4c";
        /// <summary>
        /// Read from app settings, with a built-in default if the key is absent; the path is
        /// appended with no separator, so the base must end with a slash.
        /// </summary>
        static String url = System.Configuration.ConfigurationManager.AppSettings["UpdateCertUnits.CertUrl"] ?? "https://nfch5.cfca.com.cn/NFCH_RA/";
        static String urlZF = System.Configuration.ConfigurationManager.AppSettings["UpdateCertUnits.PayUrl"] ?? "https://nfch5.cfca.com.cn/NFCH_RA/";
        #region 证书更新、续费更新

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string createSign()
        {
            Mac mac = new Mac("HmacSHA1", Encoding.UTF8.GetBytes("9kw7rs"));
            return TokenAuth.CreateToken(mac, 300);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostCertRequest(String path, String param)
        {
            String repUrl = url + path;
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            // A new token is made for every request; none is cached between calls.
            String strSign = createSign();
            // The same key encrypts the request and decrypts the response, so both ends must share
            // it.
            param = TripleDES.Encrypt3DES(param, key);
            nvc.Add("access_token", strSign);
            nvc.Add("data", param);
            System.Net.WebClient client = new System.Net.WebClient();
            byte[] buffer = client.UploadValues(repUrl, "POST", nvc);
            // A non-success HTTP status makes UploadValues throw a WebException, so decryption is
            // skipped. Otherwise the bytes are decoded with the system default code page.
            string recivestr = Encoding.Default.GetString(buffer);
            recivestr = TripleDES.Decrypt3DES(recivestr,key);
            return recivestr;
        }
        #endregion

        #region 根据委托申请代支付

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostCertRequestAlt(String path, String param)
        {
            // Same flow as PostCertRequest; only the base URL differs, taken from the payment
            // setting.
            String repUrl = urlZF + path;
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            String strSign = createSign();
            param = TripleDES.Encrypt3DES(param,key);
            nvc.Add("access_token", strSign);
            nvc.Add("data", param);
            System.Net.WebClient client = new System.Net.WebClient();
            byte[] buffer = client.UploadValues(repUrl,"POST", nvc);
            string recivestr = Encoding.Default.GetString(buffer);
            recivestr = TripleDES.Decrypt3DES(recivestr, key);
            return recivestr;
        }
        #endregion
    }
}
