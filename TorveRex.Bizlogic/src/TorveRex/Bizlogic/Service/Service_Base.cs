using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorveRex.Bizlogic.Service
{
    /// <summary>
    /// Base of the Pro edition's services (written for the build: 026 calls them, the first commit
    /// holds no copy). A service posts its arguments as JSON to the login server, whose address is
    /// the setting "LoginProUrl" (appSettings), followed by the method name. The server answers
    /// {"status":{"error":"0"|"1","reason":..},"returnValue":{..}}; an error, no answer or an
    /// unreadable answer gives null and leaves the reason in <see cref="ExceptionInfo"/>.
    /// </summary>
    public class Service_Base
    {
        protected readonly Dictionary<string, object> _arguments;
        protected string _restUrl;
        protected string _exceptionInfo;

        public Service_Base(Dictionary<string, object> arguments)
        {
            _arguments = arguments ?? new Dictionary<string, object>();
            _restUrl = ConfigurationManager.AppSettings["LoginProUrl"];
        }

        /// <summary>Why the last call failed, or null.</summary>
        public string ExceptionInfo
        {
            get { return _exceptionInfo; }
        }

        /// <summary>
        /// The address of a page of the bid-template site (标版), or of a "BQUrl_" module, as the
        /// server hands it out for the signed-in user; the address as given when the server gives none.
        /// </summary>
        public virtual string GetBQUrl(string url)
        {
            JObject ret = DoHttpPost("GetBQUrl", new Dictionary<string, object> { { "url", url } });
            string result = ret == null ? null : (string)ret["url"];
            return string.IsNullOrEmpty(result) ? url : result;
        }

        /// <summary>Whether the server holds new messages for the user in the arguments ("userGuid").</summary>
        public virtual bool checkMessageNew()
        {
            JObject ret = DoHttpPost("CheckMessageNew", new Dictionary<string, object>());
            return ret != null && ret["hasNew"] != null && (bool)ret["hasNew"];
        }

        /// <summary>
        /// Posts the service's arguments and <paramref name="paras"/> to the server's method
        /// <paramref name="methodName"/> and gives back the returned value, or null.
        /// </summary>
        protected JObject DoHttpPost(string methodName, Dictionary<string, object> paras)
        {
            _exceptionInfo = null;
            if (string.IsNullOrEmpty(_restUrl))
            {
                _exceptionInfo = "未设置登录服务器地址";
                return null;
            }
            Dictionary<string, object> body = new Dictionary<string, object>(_arguments);
            foreach (KeyValuePair<string, object> item in paras)
            {
                body[item.Key] = item.Value;
            }
            string url = _restUrl.TrimEnd('/') + "/" + methodName;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers["Content-Type"] = "application/json; charset=UTF-8";
                    client.Encoding = Encoding.UTF8;
                    string answer = client.UploadString(url, "POST", JsonConvert.SerializeObject(body));
                    JObject json = JObject.Parse(answer);
                    JToken status = json["status"];
                    if (status == null || Convert.ToString(status["error"]) != "0")
                    {
                        _exceptionInfo = status == null ? "服务器返回的数据无法识别" : Convert.ToString(status["reason"]);
                        return null;
                    }
                    return json["returnValue"] as JObject ?? new JObject();
                }
            }
            catch (Exception ex)
            {
                log4net.LogManager.GetLogger(typeof(Service_Base)).Error("连接接口：" + url + "发生异常", ex);
                _exceptionInfo = "网络连接失败：" + ex.Message;
                return null;
            }
        }
    }
}
