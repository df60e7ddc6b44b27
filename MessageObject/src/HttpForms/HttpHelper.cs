/*
 * Two static helpers that POST to a URL and return the server's reply. UploadForm sends name/value
 * pairs as a form through WebClient and returns the raw response bytes. PostData sends a string as
 * a UTF-8 JSON body through HttpWebRequest and returns the reply as text; both pass exceptions on
 * to the caller.
 */
using log4net;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace HttpForms
{
    /// <summary>
    /// 此类提供了两种不同的方法，一种基于webClient的web请求，可以上传数据到服务器去。
    /// 一种是基于HttpWebRequest的web请求，可以上传json格式数据到服务器
    /// </summary>
    class HttpHelper
    {
        /// <summary>
        /// Names and values are paired by index, so the arrays must be the same length; a mismatch
        /// returns null instead of throwing. A repeated name is kept by NameValueCollection.Add as
        /// a second value under the same key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] UploadForm(string url, string[] paramName, string[] paramValue)
        {
            byte[] responseArray = null;
            NameValueCollection nc = new NameValueCollection();
            if (paramName.Length != paramValue.Length)
            {
                return null;
            }

            for (int i = 0; i < paramName.Length; i++)
            {
                nc.Add(paramName[i], paramValue[i]);
            }
            try
            {
                WebClient webClient = new WebClient();
                responseArray = webClient.UploadValues(url, "POST", nc);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return responseArray;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostData(string url, string data)
        {
            HttpWebRequest hp = HttpWebRequest.Create(url) as HttpWebRequest;
            hp.Method = "POST";
            hp.ContentType = "application/json";
            byte[] payload = Encoding.UTF8.GetBytes(data);
            // ContentLength is the UTF-8 byte count, not the character count: "中" is one character
            // but three bytes.
            hp.ContentLength = payload.Length;

            try
            {
                using (Stream writer = hp.GetRequestStream())
                {
                    writer.Write(payload, 0, payload.Length);
                }
                // GetResponse throws WebException for error statuses such as 404 or 500, so only
                // successful replies reach the reader below.
                HttpWebResponse response = (HttpWebResponse)hp.GetResponse();
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
