/*
 * Holds the settings of one HTTP call (URL, verb, content type, body) and performs it
 * synchronously through HttpWebRequest, returning the response text. The constructors fill in
 * defaults for any value not passed. The setters can change a field before Send or SendRequest
 * reads it back through the getters. Each send builds a fresh request, so one instance can be sent
 * more than once.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Http
{
    internal class HttpRequest
    {
        private string url;
        private HttpMethod verb;
        private string contentType;
        private string body;

        public string GetUrl()
        {
            return url;
        }

        public void SetUrl(string value)
        {
            url = value;
        }

        public HttpMethod GetVerb()
        {
            return verb;
        }

        public void SetVerb(HttpMethod value)
        {
            verb = value;
        }

        public string GetContentType()
        {
            return contentType;
        }

        public void SetContentType(string value)
        {
            contentType = value;
        }

        public string GetBody()
        {
            return body;
        }

        public void SetBody(string value)
        {
            body = value;
        }

        /// <summary>
        /// Every constructor applies the same content type and falls back to GET and an empty URL
        /// or body, so no field starts out null unless a caller passes null.
        /// </summary>
        public HttpRequest()
        {
            SetUrl("");
            SetVerb(HttpMethod.GET);
            SetContentType(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10182));
            SetBody("");
        }

        public HttpRequest(string url)
        {
            SetUrl(url);
            SetVerb(HttpMethod.GET);
            SetContentType(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10182));
            SetBody("");
        }

        public HttpRequest(string url, HttpMethod verb)
        {
            SetUrl(url);
            SetVerb(verb);
            SetContentType(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10182));
            SetBody("");
        }

        public HttpRequest(string url, HttpMethod verb, string body)
        {
            SetUrl(url);
            SetVerb(verb);
            SetContentType(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10182));
            SetBody(body);
        }

        public string Send()
        {
            return SendRequest("");
        }

        /// <summary>
        /// parameters is joined to the URL by plain concatenation, so it must carry its own
        /// separator, such as a leading '?'; Send passes an empty string.
        /// </summary>
        public string SendRequest(string parameters)
        {
            var request = (HttpWebRequest)WebRequest.Create(GetUrl() + parameters);
            request.Method = GetVerb().ToString();
            // ContentLength stays zero unless a body is written below, where it must be set before
            // GetRequestStream is called.
            request.ContentLength = 0;
            request.ContentType = GetContentType();
            // Timeout is in milliseconds, so this waits up to five seconds.
            request.Timeout = 5000;

            // A body is sent only for POST or PUT and only when it is non-empty; for other verbs
            // it is ignored.
            if (!string.IsNullOrEmpty(GetBody()) && GetVerb() == HttpMethod.POST)
            {
                var bytes = Encoding.UTF8.GetBytes(GetBody());
                request.ContentLength = bytes.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }

            if (!string.IsNullOrEmpty(GetBody()) && GetVerb() == HttpMethod.PUT)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(GetBody());
                request.ContentLength = bytes.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                string result = string.Empty;

                // HttpWebRequest already throws WebException for error statuses, so this turns the
                // remaining non-200 codes, such as 204, into ApplicationException.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new ApplicationException(
                        string.Format("Server error (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));
                }

                using (var stream = response.GetResponseStream())
                {
                    // A null stream leaves result as an empty string.
                    if (stream != null)
                    {
                        using (var tr = new StreamReader(stream))
                        {
                            result = tr.ReadToEnd();
                        }
                    }
                }

                return result;
            }
        }
    }
}
