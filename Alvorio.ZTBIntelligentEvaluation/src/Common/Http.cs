/*
 * Sends blocking HTTP requests through HttpWebRequest and returns the whole response body as a
 * string. Post sends its payload as UTF-8 and always decodes the reply as UTF-8. Get chooses how
 * to decode from the response Content-Type unless the caller passes an encoding.
 */
using System;
using System.IO;
using System.Net;
using System.Text;


namespace Alvorio.ZTBIntelligentEvaluation.Common
{
    public class Http
    {

        /// <summary>
        /// Network failures and HTTP error statuses come back as exceptions from GetRequestStream
        /// or GetResponse, since nothing is caught here.
        /// </summary>
        public string Post(string url, string param, string ContentType = "application/x-www-form-urlencoded")
        {
            byte[] bs = Encoding.UTF8.GetBytes(param);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = false;
            req.AllowAutoRedirect = true;
            req.ContentType = ContentType;
            // ContentLength counts UTF-8 bytes, not characters: a body of "a=é" has three
            // characters but four bytes.
            req.ContentLength = bs.Length;
            // With Expect: 100-continue turned off, the body goes out with the headers instead of
            // waiting for an interim server reply.
            req.ServicePoint.Expect100Continue = false;
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
            }
            using (WebResponse wr = req.GetResponse())
            {

                using (Stream s = wr.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }

                }
            }
        }
        public string Get(string url, Encoding encoding = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            using (WebResponse wr = req.GetResponse())
            {

                using (Stream stream = wr.GetResponseStream())
                {
                    if (encoding == null)
                    {
                        // A Content-Type of "text/html; charset=GBK" gives gb2312. Any type
                        // without "gbk", including one that says "utf-8", falls back to UTF-8.
                        encoding = wr.ContentType.ToLower().Contains("utf8") ? Encoding.UTF8 :
                        !wr.ContentType.ToLower().Contains("gbk") ? Encoding.UTF8 : Encoding.GetEncoding("gb2312");
                        using (StreamReader sr = new StreamReader(stream, encoding))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                    else {
                        using (StreamReader sr = new StreamReader(stream, encoding))
                        {
                            return sr.ReadToEnd();
                        }
                    }

                }
            }
        }
    }
}
