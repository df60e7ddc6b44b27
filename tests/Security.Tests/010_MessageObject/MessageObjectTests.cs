using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Diagnostics;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using Newtonsoft.Json.Linq;
using Security.Tests.CommunicationUnitsTests;
using Xunit;

namespace Security.Tests.MessageObjectTests
{
    /// <summary>Makes 010's calls inside a sandbox whose settings point at the stand-ins.</summary>
    public class MessageObjectRunner : MarshalByRefObject
    {
        public string[] GetCertStatus(string dogNum)
        {
            CommunicationUnits.CertStatusCustomEnity c = UpdateCert.getCertStatus("DEV1", "SIGCERT", dogNum, "ENCCERT");
            return new[] { c.status, c.renewalSignatureCert };
        }

        public string[] UpdateAndDownloadCert()
        {
            UpdateCertUnits.UpdateCertCustomEnity c = UpdateCert.updateAndDownloadCert("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "MIIBP10");
            return new[] { c.serialNo, c.renewalEncryptionCert };
        }

        public string[] PayAndQuery()
        {
            UpdateCertUnits.ZhiFuCustomEnity pay = UpdateCert.RequestPayment("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "2", "alipay", "");
            UpdateCertUnits.OrderCustomEnity order = UpdateCert.queryOrder(pay.merchantorderno, "alipay");
            return new[] { pay.codeurl, order.paystatus + ":" + order.text };
        }

        public bool GetCAStatus()
        {
            return UpdateCert.getCAStatus("part_success", "", "DEV1", "SIGCERT");
        }

        public void ReportCheckResults(Dictionary<string, bool> results)
        {
            DetectionContext.Instance.PRODUCT_NAME_EN = "DetectionTool2";
            DetectionContext.Instance.AppVersion = "2.0.1";
            Type reporter = typeof(DetectionContext).Assembly.GetType("DetectionReporting.DetectionReporter");
            reporter.GetMethod("ReportCheckResults").Invoke(null, new object[] { results });
        }

        public string[] DownADInfo(string infoJson)
        {
            DetectionContext.Instance.BQADInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(infoJson));
            DownloadSetup.DownADInfo(null);
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "id");
            return new[] { File.ReadAllText(Path.Combine(dir, "banner1.png")), File.ReadAllText(Path.Combine(dir, "data.json")) };
        }

    }

    /// <summary>Serves GET requests on 127.0.0.1 with a body made from the path.</summary>
    public sealed class FileServerStandIn : IDisposable
    {
        public readonly string BaseUrl;
        public readonly List<string> Paths = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public FileServerStandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    lock (Paths) Paths.Add(context.Request.Url.AbsolutePath);
                    byte[] body = Encoding.UTF8.GetBytes("content of " + context.Request.Url.AbsolutePath);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class MessageObjectTests : IDisposable
    {
        private readonly CertServiceStandIn server = new CertServiceStandIn();
        private readonly Sandbox<MessageObjectRunner> sandbox;

        public MessageObjectTests()
        {
            sandbox = new Sandbox<MessageObjectRunner>(server.Settings());
        }

        public void Dispose()
        {
            sandbox.Dispose();
            server.Dispose();
        }

        [Fact]
        public void UpdateCert_getCertStatus_asks_checkCerts_and_returns_the_status()
        {
            Assert.Equal(new[] { "1", "SIG-DOG1" }, sandbox.Runner.GetCertStatus("DOG1"));
            Assert.Equal("/cert/certservice/cert/checkCerts", server.Paths[0]);
        }

        [Fact]
        public void UpdateCert_getCertStatus_refused_throws_code_and_text_in_brackets()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => sandbox.Runner.GetCertStatus(""));

            Assert.Equal("[503]dogNum or signatureCert is empty", ex.Message);
        }

        [Fact]
        public void UpdateCert_updateAndDownloadCert_sends_dn_and_p10()
        {
            string[] cert = sandbox.Runner.UpdateAndDownloadCert();

            Assert.Equal("/cert/certservice/cert/updateAndDownloadCerts", server.Paths[0]);
            Assert.Equal("MIIBP10", (string)server.Requests[0]["p10"]);
            Assert.Equal("ENC-CN=Bidder", cert[1]);
        }

        [Fact]
        public void UpdateCert_RequestPayment_then_queryOrder_finds_the_order_paid()
        {
            string[] result = sandbox.Runner.PayAndQuery();

            Assert.Equal(new[] { "/pay/certservice/cert/vendCert", "/pay/certservice/cert/getPayStatus" }, server.Paths.ToArray());
            Assert.StartsWith("alipay://pay?order=M", result[0]);
            Assert.Equal("True:paid", result[1]);
        }

        [Fact]
        public void UpdateCert_getCAStatus_syncs_the_CA_status()
        {
            Assert.True(sandbox.Runner.GetCAStatus());
            Assert.Equal("/pay/checkcert/checkcert/ca/status/syn", server.Paths[0]);
            Assert.Equal("part_success", (string)server.Requests[0]["status"]);
        }

        [Fact]
        public void DetectionReporter_posts_the_check_results_as_a_signed_record()
        {
            Dictionary<string, bool> results = new Dictionary<string, bool>
            {
                { "RegCheck", true }, { "SSLCheck", false }, { "TimeCheck", true }, { "CheckAddWebSite", true },
                { "WebSafeSet", true }, { "CheckEpdriver", false }, { "CheckEpdriver3", true }, { "ENDTHREAD", true },
            };

            sandbox.Runner.ReportCheckResults(results);

            // sgsEPCApp.exe is not in the start folder, so the record goes out once, as FAILURE
            // with the stack trace, still carrying every result.
            JObject record = Assert.Single(server.Reports);
            Assert.True(server.ReportSignatureValid[0]);
            Assert.Equal("FAILURE", (string)record["Control"]["MsgType"]);
            Assert.Contains("getEpcaVersion", (string)record["Control"]["StatusCode"]);
            Assert.True((bool)record["Detail"]["RegCheck"]);
            Assert.False((bool)record["Detail"]["SSLCheck"]);
            Assert.True((bool)record["Detail"]["CheckEpdriver"]);
            Assert.True((bool)record["Detail"]["ENDTHREAD"]);
            Assert.Equal("DetectionTool2", (string)record["Custom"]["PRODUCT_NAME_EN"]);
            Assert.Equal("2.0.1", (string)record["Custom"]["version"]);
        }

        [Fact]
        public void DownloadSetup_DownADInfo_downloads_the_adverts_and_writes_their_names()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "id");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            try
            {
                using (FileServerStandIn files = new FileServerStandIn())
                {
                    string info = "[{\"Url\":\"" + files.BaseUrl + "ad/banner1.png\",\"Filename\":\"春季招标\"},{\"Url\":\"not a url\",\"Filename\":\"x\"},{\"Filename\":\"no url\"}]";

                    string[] result = sandbox.Runner.DownADInfo(info);

                    Assert.Equal("content of /ad/banner1.png", result[0]);
                    Assert.Equal("春季招标", (string)JObject.Parse(result[1])["banner1.png"]);
                    Assert.Single(JObject.Parse(result[1]).Properties());
                    Assert.Equal(new[] { "/ad/banner1.png" }, files.Paths.ToArray());
                }
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void IPCHelper_CallIPCServer_without_IPCCheckServer_gives_no_process()
        {
            // The program's file name is a hidden string, so no program is there to start.
            Process process = null;
            IPCHelper.CallIPCServer(ref process, "CheckSign");

            Assert.Null(process);
        }

        [Fact]
        public void WebDownload_saves_what_the_server_sends()
        {
            string file = Path.Combine(Path.GetTempPath(), "speed-" + Guid.NewGuid().ToString("N") + ".ipf");
            try
            {
                using (FileServerStandIn files = new FileServerStandIn())
                {
                    Assert.True(WebDownload.DownLoad(files.BaseUrl + "speed/test.ipf", file));
                    Assert.Equal("content of /speed/test.ipf", File.ReadAllText(file));
                    Assert.False(WebDownload.DownLoad("http://127.0.0.1:1/none", file + ".2"));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SSLHelper_clearSslCatch_is_false_where_schannel_cannot_be_loaded()
        {
            Assert.False(SSLHelper.Instance.clearSslCatch());
        }

        [Fact]
        public void TripleDES4CA_Encrypt3DES_round_trips_and_a_wrong_key_gives_empty()
        {
            string cipher = TripleDES4CA.Encrypt3DES("Driver=EPKey;Version=3.1", "ca-key");

            Assert.NotEqual("Driver=EPKey;Version=3.1", cipher);
            Assert.Equal("Driver=EPKey;Version=3.1", TripleDES4CA.Decrypt3DES(cipher, "ca-key"));
            Assert.Equal("", TripleDES4CA.Decrypt3DES(cipher, "other-key"));
        }

        private class XmlProfile : XmlBased
        {
            public XmlProfile(string fileName) : base(fileName) { }
            public override string DefaultName { get { return DefaultNameWithoutExtension + ".xml"; } }
            public override object Clone() { return new XmlProfile(Name); }
        }

        [Fact]
        public void XmlBuffer_locks_the_profile_file_until_closed()
        {
            string file = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<profile><section name=\"Setup\"/></profile>");
            try
            {
                XmlProfile profile = new XmlProfile(file);
                XmlBuffer buffer = profile.Buffer(true);

                Assert.True(buffer.Locked);
                Assert.Same(buffer, profile.Buffer(true));
                Assert.ThrowsAny<IOException>(() => new FileStream(file, FileMode.Open, FileAccess.Write, FileShare.ReadWrite).Dispose());

                buffer.Close();

                Assert.False(buffer.Locked);
                Assert.Throws<InvalidOperationException>(() => buffer.Flush());
                Assert.NotSame(buffer, profile.Buffer(false));
                new FileStream(file, FileMode.Open, FileAccess.Write).Dispose();
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
