using System.IO;
using System.Net;
using System.Text;

namespace TBToolLevelUpTool.Bizlogic
{
    /// <summary>
    /// One REST call: sends PostData (UTF-8 JSON) to EndPoint with the HTTP verb Method and returns the
    /// answer's body. An answer other than 2xx, or no answer, throws (WebException).
    /// </summary>
    public class RESTHelper
    {
        public string EndPoint { get; set; }

        public HttpVerb Method { get; set; }

        public string PostData { get; set; }

        public string MakeRequest()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EndPoint);
            request.Method = Method.ToString();
            request.ContentType = "application/json";
            if (Method != HttpVerb.GET)
            {
                byte[] body = Encoding.UTF8.GetBytes(PostData ?? "");
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
