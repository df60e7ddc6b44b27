using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;

namespace PaymentHttpTransport
{
    /// <summary>
    /// No access modifier makes this internal, so only this assembly can call it.
    /// </summary>
    class HttpRequestHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] PostForm(string url, string[] names, string[] values)
        {
            byte[] result = null;
            NameValueCollection form = new NameValueCollection();
            // Mismatched arrays return null rather than throwing, and nothing is sent.
            if (names.Length != values.Length)
            {
                return null;
            }
            for (int i = 0; i < names.Length; i++)
            {
                form.Add(names[i], values[i]);
            }
            try
            {
                // UploadValues sends the pairs URL-encoded and returns the raw response bytes. A
                // non-success status raises WebException.
                result = new WebClient().UploadValues(url, "POST", form);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostJson(string url, string json)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes(json);
            // ContentLength is the UTF-8 byte count, not the string length, so non-ASCII JSON is
            // framed correctly.
            request.ContentLength = body.Length;
            try
            {
                // The request stream is closed before GetResponse so the full body is sent first.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                {
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                    // The whole reply is read as UTF-8 and returned; DoCommitData ignores it.
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
