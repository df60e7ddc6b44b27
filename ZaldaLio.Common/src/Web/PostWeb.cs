/*
 * Sends form-style POST requests and returns the response body as text. Both methods build the
 * body the same way: each Hashtable entry becomes key=value, entries are joined with '&', and the
 * result is encoded as GB2312. Each request sends a fixed user agent, and the reply is decoded as
 * GB2312. PostAndGetHTML returns an HTTP error page as its result, while PostAndGetResult logs any
 * failure and returns the exception message in place of a body.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Collections;

namespace ZaldaLio.Common.Web
{
    /// <summary>
    /// 简单封装了对WEB进行HTTP操作的方法
    /// </summary>
    public class PostWeb {
        public PostWeb() { }

        /// <summary>
        /// 向页面POST数据并返回数据
        /// </summary>
        /// <param name="targetURL">URL地址</param>
        /// <param name="cc">欲传递的Cookie</param>
        /// <param name="param">post数据</param>
        /// <returns>返回页面</returns>
        public static string PostAndGetHTML(string targetURL, CookieContainer cc, Hashtable param)
        {
            HttpWebResponse curHttpResponse;
            string postData = "";
            // Keys and values are joined exactly as ToString() gives them, with no URL encoding
            // here. They come in the Hashtable's enumeration order, which is not insertion order.
            // Example: {a:1, b:2} can give "a=1&b=2&".
            foreach (DictionaryEntry entry in param)
            {
                postData += entry.Key.ToString() + "=" + entry.Value.ToString() + "&";
            }
            // Drops the trailing '&', turning "a=1&b=2&" into "a=1&b=2". With an empty table the
            // body stays empty and ContentLength is 0.
            if (postData.Length > 0)
            {
                postData = postData.Substring(0, postData.Length - 1);
            }
            byte[] paramByte = System.Text.Encoding.GetEncoding("gb2312").GetBytes(postData);
            HttpWebRequest curHttpRequest = (HttpWebRequest)WebRequest.Create(targetURL);
            curHttpRequest.Method = "POST";
            curHttpRequest.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the encoded byte count, not the character count, and must be set
            // before the request stream is opened. GB2312 uses two bytes for each Chinese
            // character.
            curHttpRequest.ContentLength = paramByte.Length;
            curHttpRequest.UserAgent = "用户";
            Stream requestStream = curHttpRequest.GetRequestStream();
            
            requestStream.Write(paramByte, 0, paramByte.Length);
            requestStream.Close();
            try
            {
                curHttpResponse = (HttpWebResponse)curHttpRequest.GetResponse();
            }
            catch (WebException e)
            {
                // An HTTP error status raises WebException, and its Response is read here so the
                // server's error page comes back as the result instead of an exception.
                curHttpResponse = (HttpWebResponse)e.Response;
            }
            Stream responseStream = curHttpResponse.GetResponseStream();
            StreamReader reader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("gb2312"));
            string html = reader.ReadToEnd();
            responseStream.Close();
            return html;
        }

        /// <summary>
        /// 向页面POST数据并返回数据
        /// </summary>
        /// <param name="targetURL">URL地址</param>
        /// <param name="param">post数据</param>
        /// <returns>返回页面值</returns>
        public static string PostAndGetResult(string targetURL, Hashtable param)
        {
            try
            {

                string postData = "";
                foreach (DictionaryEntry entry in param)
                {
                    string value = entry.Value.ToString();
                  
                    postData += entry.Key.ToString() + "=" + value + "&";
                }
                if (postData.Length > 0)
                {
                    postData = postData.Substring(0, postData.Length - 1);
                }
                byte[] paramByte = System.Text.Encoding.GetEncoding("gb2312").GetBytes(postData);
                HttpWebRequest curHttpRequest = (HttpWebRequest)WebRequest.Create(targetURL);
                curHttpRequest.Method = "POST";
                curHttpRequest.ContentType = "application/x-www-form-urlencoded";
                curHttpRequest.ContentLength = paramByte.Length;
                curHttpRequest.UserAgent = "用户";
                Stream requestStream = curHttpRequest.GetRequestStream();
                requestStream.Write(paramByte, 0, paramByte.Length);
                requestStream.Close();
                // The using block disposes the response once the body is read, even though the
                // method returns from inside it.
                using (HttpWebResponse curHttpResponse = (HttpWebResponse)curHttpRequest.GetResponse())
                {
                    Stream responseStream = curHttpResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("gb2312"));
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ee)
            {
                // Every failure, HTTP error statuses included, is logged, and its message is
                // returned as if it were the page body. Callers can only tell the two apart by
                // content.
                Error.ErrorMsg(ee);
                return ee.Message;
            }
        }
    }
}
