using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// Stand-in for the Pro edition's login server on 127.0.0.1:18804 (the tests' LoginProUrl). It
    /// knows one user: region "341500", login name "13800000001", kept password "pw-341500". For
    /// GetUserDetail it checks the region and login name it is sent and answers with the user (its
    /// id made from both) or "用户不存在"; UserLogout answers for that user's id only. Every
    /// request's path and body are kept.
    /// </summary>
    public sealed class LoginServer : IDisposable
    {
        public const string Region = "341500";
        public const string LoginName = "13800000001";
        public const string Password = "pw-341500";
        public static readonly string UserGuid = Region + "-" + LoginName;

        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public LoginServer()
        {
            listener.Prefixes.Add("http://127.0.0.1:18804/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string text;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                string method = ctx.Request.Url.AbsolutePath.Trim('/');
                Requests.Enqueue(method + " " + text);
                JObject req = JObject.Parse(text);
                JObject answer;
                if (method == "GetUserDetail" && (string)req["userKey"] == Region && (string)req["loginName"] == LoginName)
                {
                    answer = Ok(new JObject { ["UserGuid"] = UserGuid, ["Phone"] = LoginName, ["Password"] = Password, ["IsVip"] = true });
                }
                else if (method == "UserLogout" && (string)req["userGuid"] == UserGuid)
                {
                    answer = Ok(new JObject());
                }
                else
                {
                    answer = new JObject { ["status"] = new JObject { ["error"] = "1", ["reason"] = "用户不存在" } };
                }
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private static JObject Ok(JObject value)
        {
            return new JObject { ["status"] = new JObject { ["error"] = "0", ["reason"] = "" }, ["returnValue"] = value };
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
