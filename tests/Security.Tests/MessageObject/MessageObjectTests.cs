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

        public void ReportHeartbeat(string product, bool checkedBefore)
        {
            DetectionContext.Instance.PRODUCT_NAME_EN = product;
            DetectionContext.Instance.AppVersion = "2.0.1";
            if (checkedBefore) RegHelper.SaveRecTime();
            Type reporter = typeof(DetectionContext).Assembly.GetType("DetectionReporting.DetectionReporter");
            reporter.GetMethod("ReportException").Invoke(null, new object[] { null });
        }

        public string StartupPath()
        {
            return System.Windows.Forms.Application.StartupPath;
        }

        public string[] InitSys(string productName)
        {
            DetectionContext.Instance.PRODUCT_NAME_EN = productName;
            SynFenlaRex.InitSys(null);
            return new[] { DetectionContext.Instance.CAType, DetectionContext.Instance.FAQ_NAME };
        }

        public void DownFaqtxt(string url, string tempName)
        {
            DetectionContext.Instance.Download_UrlFAQ = url;
            DetectionContext.Instance.TEMP_NAME = tempName;
            DetectionContext.Instance.FAQ_NAME = "faq.txt";
            DownloadSetup.DownFaqtxt(null);
        }

        public void GetSetup(string baseUrl)
        {
            DetectionContext.Instance.Download_UrlIEx86 = baseUrl + "ie/x86.zip";
            DetectionContext.Instance.Download_UrlIEx64 = baseUrl + "ie/x64.zip";
            DetectionContext.Instance.Download_UrlControl = baseUrl + "control/seal.zip";
            DownloadSetup.GetSetup(null);
        }

        public void StartCAClient(string cspName, string clientPath)
        {
            DetectionContext.Instance.CSPName = cspName;
            DetectionContext.Instance.CAClientPath = clientPath;
            DownloadSetup.StartCAClient(null);
        }

        public void StartCADriver(string cspName)
        {
            DetectionContext.Instance.CSPName = cspName;
            DownloadSetup.StartCADriver(null);
        }

        public void StartiWebNet(string caType)
        {
            DetectionContext.Instance.CAType = caType;
            DownloadSetup.StartiWebNet(null);
        }

        public void RepairTrustSites(string[] addresses)
        {
            DetectionContext.Instance.AddressList = new List<string>(addresses);
            new IPCHelper.ExecTools_i().DoRepairTrustSite();
        }

        public bool[] IpcServerState()
        {
            return new[] { IPCHelper.ServerIsLive(), IPCHelper.CheckIPC() };
        }

        public string[] DownADInfo(string infoJson)
        {
            DetectionContext.Instance.BQADInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(infoJson));
            DownloadSetup.DownADInfo(null);
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "id");
            return new[] { File.ReadAllText(Path.Combine(dir, "banner1.png")), File.ReadAllText(Path.Combine(dir, "data.json")) };
        }

    }

    /// <summary>Serves requests on 127.0.0.1 with a body made from the path (and the request body).</summary>
    public sealed class FileServerStandIn : IDisposable
    {
        public readonly string BaseUrl;
        public readonly List<string> Paths = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public readonly List<string> Bodies = new List<string>();
        private readonly Func<string, string, string> answer;

        public FileServerStandIn() : this((path, body) => "content of " + path)
        {
        }

        /// <summary>Answers each request with answer(path, request body).</summary>
        public FileServerStandIn(Func<string, string, string> answer)
        {
            this.answer = answer;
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
                    string request;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = reader.ReadToEnd();
                    lock (Paths) { Paths.Add(context.Request.Url.AbsolutePath); Bodies.Add(request); }
                    byte[] body = Encoding.UTF8.GetBytes(answer(context.Request.Url.AbsolutePath, request));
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
        public void DetectionReporter_ReportException_sends_a_HEART_record_with_the_client_version_and_last_check()
        {
            string product = "Tool" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string epca = Path.Combine(sandbox.Runner.StartupPath(), "sgsEPCApp.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DetectionTool2.exe"), epca);
            try
            {
                sandbox.Runner.ReportHeartbeat(product, true);

                JObject record = Assert.Single(server.Reports);
                Assert.True(server.ReportSignatureValid[0]);
                Assert.Equal("HEART", (string)record["Control"]["MsgType"]);
                Assert.Equal(AssemblyName.GetAssemblyName(epca).Version.ToString(), (string)record["Custom"]["epcaVersion"]);
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), ((string)record["Custom"]["lastCheckTime"]).Substring(0, 10));
                Assert.Equal(product, (string)record["Custom"]["PRODUCT_NAME_EN"]);
            }
            finally
            {
                File.Delete(epca);
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + product, false);
            }
        }

        [Fact]
        public void DetectionReporter_ReportException_without_the_PC_client_resends_the_record_as_SUCCESS_with_the_trace()
        {
            sandbox.Runner.ReportHeartbeat("DetectionTool2", false);

            JObject record = Assert.Single(server.Reports);
            Assert.Equal("SUCCESS", (string)record["Control"]["MsgType"]);
            Assert.Contains("getEpcaVersion", (string)record["Control"]["StatusCode"]);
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

        private static Sandbox<MessageObjectRunner> CloudSandbox(string cloudUrl, string iniPath)
        {
            return new Sandbox<MessageObjectRunner>(new Dictionary<string, string>
            {
                { "MessageObject.CloudUrl", cloudUrl },
                { "MessageObject.ConfigIni", iniPath },
            });
        }

        // The cloud's settings service: a product it knows gets its CA type and FAQ name, made
        // from the product name of the form; any other gets an empty "custom" array.
        private static string CloudAnswer(string path, string body)
        {
            string product = System.Web.HttpUtility.ParseQueryString(body)["producttype"];
            if (path != "/governmentdatahub/govdatahub/getverinfo" || product != "DetectionTool2")
                return "{\"custom\":[]}";
            return "{\"custom\":{\"CAType\":\"EP-" + product + "\",\"FAQ_NAME\":\"" + product + "-faq.txt\"}}";
        }

        [Fact]
        public void SynFenlaRex_InitSys_writes_the_cloud_settings_into_Setup_and_reads_them_again()
        {
            string ini = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(ini, "[Setup]\r\nCAType=OLD\r\n[Login]\r\nURL=http://127.0.0.1/login\r\n");
            try
            {
                using (FileServerStandIn cloud = new FileServerStandIn(CloudAnswer))
                using (Sandbox<MessageObjectRunner> box = CloudSandbox(cloud.BaseUrl, ini))
                {
                    Assert.Equal(new[] { "EP-DetectionTool2", "DetectionTool2-faq.txt" }, box.Runner.InitSys("DetectionTool2"));
                    Assert.Contains("operation=getCloudIniSoftwareMes", cloud.Bodies[0]);
                    Assert.Equal(new[] { "[Setup]", "CAType=EP-DetectionTool2", "FAQ_NAME=DetectionTool2-faq.txt", "[Login]", "URL=http://127.0.0.1/login" }, File.ReadAllLines(ini));
                }
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void SynFenlaRex_InitSys_leaves_the_INI_file_alone_when_the_cloud_has_no_settings()
        {
            string ini = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(ini, "[Setup]\r\nCAType=OLD\r\n");
            try
            {
                using (FileServerStandIn cloud = new FileServerStandIn(CloudAnswer))
                using (Sandbox<MessageObjectRunner> box = CloudSandbox(cloud.BaseUrl, ini))
                {
                    // The settings are the INI's, read when first asked for; the cloud adds none.
                    Assert.Equal(new[] { "OLD", "" }, box.Runner.InitSys("OtherTool"));
                    Assert.Single(cloud.Paths);
                    Assert.Equal("[Setup]\r\nCAType=OLD\r\n", File.ReadAllText(ini));
                }
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void DownloadSetup_DownFaqtxt_downloads_the_FAQ_into_the_temp_folder_where_its_copy_onto_the_folder_fails()
        {
            string tempName = "temp-" + Guid.NewGuid().ToString("N");
            string temp = sandbox.Runner.StartupPath() + @"\" + tempName;
            string faq = temp + @"\faq.txt";
            try
            {
                using (FileServerStandIn files = new FileServerStandIn())
                {
                    sandbox.Runner.DownFaqtxt(files.BaseUrl + "faq/FAQ.txt", tempName);

                    Assert.Equal(new[] { "/faq/FAQ.txt" }, files.Paths.ToArray());
                    // File.Copy(file, folder) throws, so the download is not deleted (Mono, copying
                    // into the folder onto the file itself, has emptied it first).
                    Assert.True(File.Exists(faq));
                }
            }
            finally
            {
                if (File.Exists(faq)) File.Delete(faq);
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void DownloadSetup_GetSetup_downloads_nothing_where_the_OS_architecture_is_unknown()
        {
            using (FileServerStandIn files = new FileServerStandIn())
            {
                // GetIeVersionEx asks WMI, which Mono lacks, so the answer holds neither "32" nor
                // "64" and neither download branch is taken.
                sandbox.Runner.GetSetup(files.BaseUrl);

                Assert.Empty(files.Paths);
            }
        }

        /// <summary>A program that records its arguments in the file marker.</summary>
        private static void WriteProgram(string path, string marker)
        {
            File.WriteAllText(path, "#!/bin/sh\necho \"started $*\" > '" + marker + "'\n");
            // Under MONO_IOMAP a backslash path names a file in folders; chmod needs that name.
            string real = File.Exists(path.Replace('\\', '/')) ? path.Replace('\\', '/') : path;
            using (Process chmod = Process.Start(new ProcessStartInfo("chmod", "+x \"" + real + "\"") { UseShellExecute = false }))
            {
                chmod.WaitForExit();
            }
        }

        private static string WaitForFile(string path)
        {
            for (int i = 0; i < 100 && !File.Exists(path); i++) Thread.Sleep(100);
            Thread.Sleep(100);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        [Fact]
        public void DownloadSetup_StartCAClient_starts_the_client_when_its_process_is_not_running()
        {
            string dir = Path.Combine(Path.GetTempPath(), "caclient-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string client = Path.Combine(dir, "caclient.sh");
                WriteProgram(client, Path.Combine(dir, "started.txt"));

                sandbox.Runner.StartCAClient("", client);
                Thread.Sleep(500);
                Assert.False(File.Exists(Path.Combine(dir, "started.txt")));

                sandbox.Runner.StartCAClient("NoSuchCsp" + Guid.NewGuid().ToString("N").Substring(0, 6), client);
                Assert.Equal("started", WaitForFile(Path.Combine(dir, "started.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DownloadSetup_StartCADriver_starts_the_program_the_registry_names_for_the_CSP()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\360EntClient2";
            string csp = "Csp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string dir = Path.Combine(Path.GetTempPath(), "cadriver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            bool hadKey;
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstall)) hadKey = key != null;
            try
            {
                string driver = Path.Combine(dir, "driver.sh");
                WriteProgram(driver, Path.Combine(dir, "started.txt"));
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(uninstall))
                {
                    key.SetValue(csp, driver);
                }

                sandbox.Runner.StartCADriver(csp);

                Assert.Equal("started", WaitForFile(Path.Combine(dir, "started.txt")));
            }
            finally
            {
                if (hadKey)
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstall, true)) key.DeleteValue(csp, false);
                }
                else
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(uninstall, false);
                }
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DownloadSetup_StartiWebNet_runs_the_setup_with_the_native_library_of_the_CA_type()
        {
            string setup = Path.Combine(sandbox.Runner.StartupPath(), @"WebDriver\keyctlSetup2008.5\DigiRose2008V5_5_setup.exe");
            string marker = Path.Combine(Path.GetTempPath(), "iwebnet-" + Guid.NewGuid().ToString("N") + ".txt");
            // Application.StartupPath is the test host's folder: what is made there goes again.
            string webDriver = Path.Combine(sandbox.Runner.StartupPath(), "WebDriver");
            bool hadDriverFolder = Directory.Exists(webDriver);
            Directory.CreateDirectory(Path.GetDirectoryName(setup));
            try
            {
                WriteProgram(setup, marker);

                // StartiWebNet reads the name of every process first; where one exits meanwhile,
                // ProcessName throws and the start is given up (logged), so it is tried again.
                for (int i = 0; i < 5 && !File.Exists(marker); i++)
                {
                    sandbox.Runner.StartiWebNet("EPKey");
                    Thread.Sleep(500);
                }

                Assert.Equal("started /Native/NativeLibrary/WIN10-X64/EPKey.dll", WaitForFile(marker));
            }
            finally
            {
                File.Delete(setup);
                if (!hadDriverFolder) Directory.Delete(webDriver, true);
                File.Delete(marker);
            }
        }

        [Fact]
        public void IPCHelper_DoRepairTrustSite_puts_every_address_into_the_trusted_zone()
        {
            string host = "bid-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".example.test";
            string[] addresses = { "https://" + host + ":8443/tender", host.Replace("bid-", "sign-") };
            try
            {
                sandbox.Runner.RepairTrustSites(addresses);

                for (int i = 0; i < 100 && !TrustSiteHelper.CheckTrustSite(addresses[1]); i++) Thread.Sleep(100);
                Assert.True(TrustSiteHelper.CheckTrustSite(addresses[0]));
                Assert.True(TrustSiteHelper.CheckTrustSite(addresses[1]));
                Assert.False(TrustSiteHelper.CheckTrustSite("http://" + host));
            }
            finally
            {
                foreach (string address in addresses) TrustSiteHelper.deleteTrustSite(address);
            }
        }

        [Fact]
        public void IPCHelper_ServerIsLive_while_a_process_named_IPCCheckServer_runs()
        {
            // Under Mono a managed IPCCheckServer.exe runs as "mono-sgen", so a native process
            // with the server's name stands for it.
            string dir = Path.Combine(Path.GetTempPath(), "ipc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string program = Path.Combine(dir, "ipccheckserver");
            File.Copy("/bin/sleep", program);
            Process server = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false });
            try
            {
                Thread.Sleep(300);
                // ServerIsLive and CheckIPC read every process's name, which throws for one that
                // exits meanwhile (other programs of the machine): asked again then.
                bool[] state = null;
                for (int i = 0; i < 5 && state == null; i++)
                {
                    try { state = sandbox.Runner.IpcServerState(); }
                    catch (InvalidOperationException) { }
                }
                Assert.Equal(new[] { true, false }, state);
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SysHelper_GetSysAddressWidth_falls_back_to_the_pointer_size_without_WMI()
        {
            Assert.Equal(IntPtr.Size * 8, SysHelper.GetSysAddressWidth());
        }

        [Fact]
        public void TripleDES_rests_on_its_hidden_IV_and_key_format_and_encrypts_nothing()
        {
            Assert.Throws<FormatException>(() => MessageObject.Helpers.TripleDES.Encrypt3DES("data", "key"));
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
