/*
 * Holds the parts of one HTTP request (URL, method, content type and body) in private fields
 * reached through Get/Set methods, and sends it with HttpWebRequest, returning the response body
 * as a string. Every constructor sets the content type to "application/json". Constructors that
 * take no method or body default to GET and an empty body. SendRequest reads the fields at call
 * time, so setters called after construction change the next send.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using HttpVerb = HttpMethod;

namespace HttpRequests
{
    /// <summary>
    /// Http请求工具类
    /// </summary>
    class ApiRequest
    {
        /// <summary>
        /// 请求url
        /// </summary>
        private string requestUrl;

        /// <summary>
        /// 请求方式(GET POST PUT DELETE)
        /// </summary>
        private HttpVerb requestMethod;

        /// <summary>
        /// 内容类型
        /// </summary>
        private string contentType;

        /// <summary>
        /// 请求体
        /// </summary>
        private string requestBody;

        /// <summary>
        /// 请求url
        /// </summary>
        public string GetUrl()
        {
            return requestUrl;
        }

        /// <summary>
        /// 请求url
        /// </summary>
        public void SetUrl(string requestUrl)
        {
            // No validation is done here; the URL is only parsed when SendRequest passes it to
            // WebRequest.Create.
            this.requestUrl = requestUrl;
        }

        /// <summary>
        /// 请求方式(GET POST PUT DELETE)
        /// </summary>
        public HttpVerb GetMethod()
        {
            return requestMethod;
        }

        /// <summary>
        /// 请求方式(GET POST PUT DELETE)
        /// </summary>
        public void SetMethod(HttpVerb requestMethod)
        {
            // SendRequest compares this value with HttpVerb.POST and HttpVerb.PUT to decide
            // whether to write the body.
            this.requestMethod = requestMethod;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public string GetContentType()
        {
            return contentType;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public void SetContentType(string contentType)
        {
            this.contentType = contentType;
        }

        /// <summary>
        /// 请求体
        /// </summary>
        public string GetBody()
        {
            return requestBody;
        }

        /// <summary>
        /// 请求体
        /// </summary>
        public void SetBody(string requestBody)
        {
            // A null or empty body means nothing is written, even for POST or PUT.
            this.requestBody = requestBody;
        }

        /// <summary>
        /// Leaves the URL empty, so SetUrl must be called before sending; otherwise
        /// WebRequest.Create receives only the appended suffix and throws when that is not a valid
        /// URI.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRequest()
        {
            SetUrl("");
            SetMethod(HttpVerb.GET);
            SetContentType("application/json");
            SetBody("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRequest(string requestUrl)
        {
            SetUrl(requestUrl);
            SetMethod(HttpVerb.GET);
            SetContentType("application/json");
            SetBody("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRequest(string requestUrl, HttpVerb requestMethod)
        {
            SetUrl(requestUrl);
            SetMethod(requestMethod);
            SetContentType("application/json");
            SetBody("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRequest(string requestUrl, HttpVerb requestMethod, string requestBody)
        {
            SetUrl(requestUrl);
            SetMethod(requestMethod);
            SetContentType("application/json");
            SetBody(requestBody);
        }

        /// <summary>
        /// get请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Send()
        {
            // Sends the stored URL with nothing appended.
            return SendRequest("");
        }

        /// <summary>
        /// http请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SendRequest(string requestUrlParam)
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GetUrl() + requestUrlParam);
            // The ToString() text of the method value is sent as the HTTP verb.
            request.Method = GetMethod().ToString();
            // Stays 0 unless a body is written below, in which case it becomes the UTF-8 byte
            // count.
            request.ContentLength = 0;
            request.ContentType = GetContentType();

            // A body is written only for POST or PUT; for GET, DELETE or any other method, a body
            // that has been set is not sent.
            if (!string.IsNullOrEmpty(GetBody()) && GetMethod() == HttpVerb.POST)
            {
                var encoding = new UTF8Encoding();
                var bytes = Encoding.GetEncoding("UTF-8").GetBytes(GetBody());
                request.ContentLength = bytes.Length;
                using (Stream writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }

            if (!string.IsNullOrEmpty(GetBody()) && GetMethod() == HttpVerb.PUT)
            {
                var encoding = new UTF8Encoding();
                var bytes = Encoding.GetEncoding("UTF-8").GetBytes(GetBody());
                request.ContentLength = bytes.Length;
                using (Stream writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                string responseValue = string.Empty;

                // Error statuses make GetResponse throw WebException before this point, so this
                // check turns other non-200 replies, such as 201 or 204, into an
                // ApplicationException.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    string message = String.Format("请求错误. received HTTP 响应码 : {0}",
                                                   response.StatusCode);
                    throw new ApplicationException(message);
                }

                using (Stream responseStream = response.GetResponseStream())
                {
                    if (responseStream != null)
                    {
                        // Without an encoding argument, StreamReader reads UTF-8 and honours a
                        // byte order mark; a null stream leaves the empty string as the result.
                        using (StreamReader readStream = new StreamReader(responseStream))
                        {
                            responseValue = readStream.ReadToEnd();
                        }
                    }
                }

                return responseValue;
            }
        }
    }
}
