using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    /// <summary>
    /// The 清标 REST calls against a stand-in server on 127.0.0.1: it decrypts each 3DES request with the
    /// library's own TripleDES and answers the user-money query from the section it names.
    /// </summary>
    [Collection("Alvorio engine")]
    public class QingBiaoServiceTests : IDisposable
    {
        private static readonly Dictionary<string, string[]> Money = new Dictionary<string, string[]>
        {
            { "BD-001", new[] { "120.50", "7" } },
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
        private readonly List<string> seen = new List<string>();

        public QingBiaoServiceTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"RestUrl\" value=\"" + url + "\" /></appSettings></configuration>");
        }

        public void Dispose()
        {
            listener.Close();
            File.Delete(config);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                lock (seen) seen.Add(path);
                string answer;
                if (path.EndsWith("/CA/GetCurrentTimeStampFormTool"))
                {
                    answer = "1765600000000";
                }
                else
                {
                    JObject request = JObject.Parse(TripleDES.DES3Decrypt(Convert.FromBase64String(body), TripleDES.GetSK192()));
                    string section = (string)request["paramsJSon"]["BiaoDuanID"];
                    object value = Money.ContainsKey(section)
                        ? (object)new { UserMoney = Money[section][0], QingBiaoMoney = Money[section][1] }
                        : new { };
                    answer = JsonConvert.SerializeObject(new
                    {
                        status = new { error = "0", reason = "" },
                        returnStr = new { resultCode = "0", returnValue = "" },
                        returnValue = value,
                    });
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public static string GetUserMoney(string section)
        {
            Service_GetUserMoney s = new Service_GetUserMoney(new Dictionary<string, object> { { "BiaoDuanID", section } });
            return s.GetTask().Result ? s.UserMoney + "/" + s.QingBiaoMoney : "failed: " + s.ExceptionInfo;
        }

        [Fact]
        public void GetUserMoney_sends_the_section_encrypted_and_reads_the_answer()
        {
            Assert.Equal("120.50/7", InProgramFolder.RunWithConfig(config, GetType(), nameof(GetUserMoney), "BD-001"));
            Assert.Contains("/ZTBClientHandlerIn.ashx/QingBiao-GetUserMoney", seen);
        }

        [Fact]
        public void GetUserMoney_fails_when_the_server_knows_no_such_section()
        {
            Assert.Equal("failed: 获取用户及供应商验证信息出错！", InProgramFolder.RunWithConfig(config, GetType(), nameof(GetUserMoney), "BD-404"));
        }
    }
}
