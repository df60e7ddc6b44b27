using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Xml.Linq;
using IPCCheckServer.Bizlogic;
using IPCCheckServer.CheckBizlogic;
using MessageObject;
using Microsoft.Win32;
using Security.Tests.CommunicationUnitsTests;
using Xunit;

namespace Security.Tests.IPCCheckServerTests
{
    /// <summary>
    /// Hosts the checker's queue as DetectionTool2's frmMain does (a well-known ChannelQueue
    /// "ipcServer" on an IPC server channel) and runs IPCCheckServer.exe under Mono. The worker
    /// reads the INI beside it (out/Config.ini), so it asks for
    /// ipc://&lt;PRODUCT_NAME_EN&gt;Server/ipcServer.
    /// </summary>
    public static class CheckWorker
    {
        private static readonly object sync = new object();
        private static bool hosted;

        public static readonly string OutDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));

        /// <summary>The port the worker builds from the shipped INI's PRODUCT_NAME_EN.</summary>
        public static readonly string PortName = Array.Find(File.ReadAllLines(Path.Combine(OutDir, "Config.ini")), l => l.StartsWith("PRODUCT_NAME_EN=")).Substring("PRODUCT_NAME_EN=".Length) + "Server";

        private static void Host()
        {
            if (hosted)
            {
                return;
            }
            Hashtable properties = new Hashtable();
            properties["portName"] = PortName;
            ChannelServices.RegisterChannel(new IpcServerChannel(properties, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ChannelQueue), "ipcServer", WellKnownObjectMode.Singleton);
            hosted = true;
        }

        /// <summary>Runs one job to its end and returns the messages it pushed, in order.</summary>
        public static List<KeyValuePair<string, IpcMsg>> Run(params string[] args)
        {
            return RunIn(OutDir, args);
        }

        /// <summary>Runs one job of the worker that starts in folder (see StartFolder).</summary>
        public static List<KeyValuePair<string, IpcMsg>> RunIn(string folder, params string[] args)
        {
            lock (sync)
            {
                Host();
                ChannelQueue.qMsg = null;
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "IPCCheckServer.exe") + "\" " + string.Join(" ", args))
                {
                    UseShellExecute = false,
                    WorkingDirectory = folder,
                };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process process = Process.Start(start))
                {
                    Assert.True(process.WaitForExit(120000), "IPCCheckServer.exe did not end");
                    Assert.Equal(0, process.ExitCode);
                }
                List<KeyValuePair<string, IpcMsg>> messages = new List<KeyValuePair<string, IpcMsg>>();
                if (ChannelQueue.qMsg != null)
                {
                    messages.AddRange(ChannelQueue.qMsg);
                }
                return messages;
            }
        }
    }

    /// <summary>
    /// A start folder of its own for the worker: out/ linked file by file, the shipped INI with
    /// the CA type and [Setup] lines given, and IPCCheckServer.exe.config plugging in a software
    /// key (the PFX given) for the CertificateX stand-ins.
    /// </summary>
    public sealed class StartFolder : IDisposable
    {
        public readonly string Path;

        public StartFolder(string caType, string pfx, string pin, params string[] setupLines)
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ipccheck-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            using (Process cp = Process.Start(new ProcessStartInfo("cp", "-rs \"" + CheckWorker.OutDir + "/.\" \"" + Path + "\"") { UseShellExecute = false }))
            {
                cp.WaitForExit();
            }
            // Linked files are written through to out/: the ones written here are replaced first.
            foreach (string name in new[] { "IPCCheckServer.exe", "Config.ini", "IPCCheckServer.exe.config" })
            {
                File.Delete(System.IO.Path.Combine(Path, name));
            }
            File.Copy(System.IO.Path.Combine(CheckWorker.OutDir, "IPCCheckServer.exe"), System.IO.Path.Combine(Path, "IPCCheckServer.exe"));
            List<string> ini = new List<string>();
            foreach (string line in File.ReadAllLines(System.IO.Path.Combine(CheckWorker.OutDir, "Config.ini")))
            {
                ini.Add(line.StartsWith("CAType=") ? "CAType=" + caType : line);
                if (line == "[Setup]")
                {
                    ini.AddRange(setupLines);
                }
            }
            File.WriteAllLines(System.IO.Path.Combine(Path, "Config.ini"), ini.ToArray());
            XDocument config = XDocument.Load(System.IO.Path.Combine(CheckWorker.OutDir, "IPCCheckServer.exe.config"));
            config.Root.Add(new XElement("appSettings", new XElement("add", new XAttribute("key", "SoftwareUsbKey.Pfx"), new XAttribute("value", pfx + "##" + pin))));
            config.Save(System.IO.Path.Combine(Path, "IPCCheckServer.exe.config"));
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    /// <summary>Runs 011's checks through its CheckEngine inside a sandbox with its own settings.</summary>
    public class CheckRunner : MarshalByRefObject
    {
        public string[] Check(string className, string hasControl, string signatureCheckType)
        {
            DetectionContext.Instance.HasControl = hasControl;
            DetectionContext.Instance.SignatureCheckType = signatureCheckType;
            ChkMsg msg = CheckEngine.Instance().AutoCheck(log4net.LogManager.GetLogger("test"), className, null);
            string extends = msg.rtnExtends == null ? "" : string.Join(";", msg.rtnExtends);
            return new[] { msg.rtnResut.ToString(), extends };
        }
    }

    /// <summary>
    /// Serves on 127.0.0.1 as many bytes as the last segment of the path says, chunked: Mono's client
    /// reads a body of declared length 1 KB at a time (the check's buffer) at about the check's 5 MB/s
    /// here, a chunked one several times faster.
    /// </summary>
    public sealed class SpeedFileStandIn : IDisposable
    {
        public readonly string BaseUrl;
        private readonly HttpListener listener = new HttpListener();

        public SpeedFileStandIn()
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
                    string[] segments = context.Request.Url.AbsolutePath.Split('/');
                    byte[] body = new byte[int.Parse(segments[segments.Length - 1])];
                    context.Response.ContentType = "application/octet-stream";
                    try { context.Response.OutputStream.Write(body, 0, body.Length); } catch (Exception) { }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class IPCCheckServerTests
    {
        private static Sandbox<CheckRunner> NewSandbox(string fileUrl = "")
        {
            return new Sandbox<CheckRunner>(new Dictionary<string, string> { { "FileUrl", fileUrl } });
        }

        // ---- the jobs, run as IPCCheckServer.exe beside the queue ----

        [Fact]
        public void GetCheckList_sends_the_checks_in_order_of_their_number()
        {
            var messages = CheckWorker.Run("GetCheckList");
            Assert.Single(messages);
            Assert.Equal("0", messages[0].Value.rtnResut);
            string xml = messages[0].Value.rtnMsg;
            Assert.Contains("<className>IPCCheckServer.CheckBizlogic.CommonFontCheck</className>", xml);
            Assert.Contains("<className>IPCCheckServer.CheckBizlogic.CheckVideoExist</className>", xml);
            Assert.True(xml.IndexOf("<xh>1</xh>") < xml.IndexOf("<xh>64</xh>"));
        }

        [Fact]
        public void DoCheckAction_Normal_reports_each_step_and_ends_with_End()
        {
            var messages = CheckWorker.Run("DoCheckAction_Normal");
            Assert.Equal("CheckEnvironment", messages[0].Key);
            Assert.Equal("CheckOSInfo", messages[messages.Count - 2].Key);
            Assert.Equal("End", messages[messages.Count - 1].Key);
            Assert.All(messages, m => Assert.Equal("DoCheckAction", m.Value.msgHead));
        }

        [Fact]
        public void DoCheckAction_ALVELIO_reports_the_environment_steps_and_ends_with_End()
        {
            var messages = CheckWorker.Run("DoCheckAction_ALVELIO");
            Assert.Equal(15, messages.Count);
            Assert.Equal("CheckAntivirusSoftware", messages[0].Key);
            Assert.Equal("End", messages[14].Key);
        }

        [Fact]
        public void DoCheckAction_OpBid_without_pin_skips_the_device_steps()
        {
            var messages = CheckWorker.Run("DoCheckAction_OpBid");
            Assert.Equal("CheckEnvironment", messages[0].Key);
            Assert.Contains(messages, m => m.Key == "CheckOpBidSoftware");
            Assert.DoesNotContain(messages, m => m.Key == "CheckPOSControl");
            Assert.Equal("End", messages[messages.Count - 1].Key);
        }

        [Fact]
        public void DoEnvironmentRepair_repairs_firewall_and_network_items_then_End()
        {
            var messages = CheckWorker.Run("DoEnvironmentRepair");
            Assert.Equal(new[] { "CheckFirewall", "CheckHttpsUrl", "CheckNetworkUrl", "End" }, messages.ConvertAll(m => m.Key).ToArray());
        }

        [Fact]
        public void DoEnvironmentRepair_Single_FIPSCheck_turns_the_FIPS_policy_off()
        {
            const string path = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue("Enabled", 1);
            }
            var messages = CheckWorker.Run("DoEnvironmentRepair_Single", "FIPSCheck");
            Assert.Equal("FIPSCheck", messages[0].Key);
            Assert.Equal("0", messages[0].Value.rtnResut);
            Assert.Equal("End", messages[1].Key);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                Assert.Equal(0, key.GetValue("Enabled"));
            }
        }

        [Fact]
        public void CheckUserPin_reports_the_pin_check()
        {
            var messages = CheckWorker.Run("CheckUserPin", "1234");
            Assert.Single(messages);
            Assert.Equal("CheckPOSControl", messages[0].Value.msgHead);
        }

        // The shipped INI names no CA type: the CA jobs fail on its number before any driver runs.
        [Fact]
        public void GetCertInfo_reports_failure_when_the_CA_type_is_not_a_number()
        {
            var messages = CheckWorker.Run("GetCertInfo");
            Assert.Single(messages);
            Assert.Equal("GetCAInfo", messages[0].Value.msgType);
            Assert.Equal("1", messages[0].Value.rtnResut);
        }

        [Fact]
        public void CheckExistCA_reports_failure_when_the_CA_type_is_not_a_number()
        {
            var messages = CheckWorker.Run("CheckExistCA");
            Assert.Single(messages);
            Assert.Equal("GetDeviceNum", messages[0].Value.msgType);
            Assert.Equal("1", messages[0].Value.rtnResut);
        }

        // 011 gives TBFileCAContext.getInstance the server, hmack and skey, but no platformcode or
        // qrcodetype, which it also reads: the mobile CA never starts, no request is sent.
        [Fact]
        public void CheckExistMCA_reports_failure_when_the_mobile_CA_does_not_start()
        {
            var messages = CheckWorker.Run("CheckExistMCA");
            Assert.Single(messages);
            Assert.Equal("GetMCertSN", messages[0].Value.msgType);
            Assert.Equal("1", messages[0].Value.rtnResut);
        }

        // The CA type comes from the INI beside the worker; the driver reads the plugged key.
        [Fact]
        public void GetCertInfo_sends_the_certificate_on_the_key_of_the_INIs_CA_type()
        {
            string pfx = System.IO.Path.GetTempFileName();
            byte[] cert = Security.Tests.Zenlanix.TestFiles.WritePfx(pfx, "Test Bidder", "123456");
            using (var folder = new StartFolder(global::NorvoBex.AlvorioCAType.ConvertType("ZALDANIA").ToString(), pfx, "123456"))
            {
                var messages = CheckWorker.RunIn(folder.Path, "GetCertInfo");
                Assert.Single(messages);
                Assert.Equal("0", messages[0].Value.rtnResut);
                Assert.Equal(Convert.ToBase64String(cert), messages[0].Value.rtnExtends["MobileCert"]);
            }
            File.Delete(pfx);
        }

        [Fact]
        public void CheckExistCA_sends_the_device_number_of_the_plugged_key()
        {
            string pfx = System.IO.Path.GetTempFileName();
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Security.Tests.Zenlanix.TestFiles.WritePfx(pfx, "Test Bidder", "123456"));
            using (var folder = new StartFolder(global::NorvoBex.AlvorioCAType.ConvertType("SOLSANIA").ToString(), pfx, "123456", "中文名称=测试"))
            {
                var messages = CheckWorker.RunIn(folder.Path, "CheckExistCA");
                Assert.Single(messages);
                Assert.Equal("0", messages[0].Value.rtnResut);
                Assert.Equal(cert.Thumbprint.Substring(0, 16), messages[0].Value.rtnMsg);
            }
            File.Delete(pfx);
        }

        [Fact]
        public void An_unknown_method_name_is_reported_as_ExceptionEnd()
        {
            var messages = CheckWorker.Run("NoSuchJob");
            Assert.Single(messages);
            Assert.Equal("ExceptionEnd", messages[0].Key);
        }

        // ---- the checks, through CheckEngine ----

        [Fact]
        public void Camera_check_fails_on_a_machine_without_camera()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal(new[] { "False", "[reason, 未检测到摄像头]" }, sandbox.Runner.Check("CheckVideoExist", "zalratix", ""));
            }
        }

        [Fact]
        public void Microphone_check_fails_on_a_machine_without_microphone()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal(new[] { "False", "[reason, 未检测到麦克风]" }, sandbox.Runner.Check("CheckAudioExist", "zalratix", ""));
            }
        }

        [Fact]
        public void Device_checks_pass_outside_the_zalratix_area()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal("True", sandbox.Runner.Check("CheckVideoExist", "", "")[0]);
            }
        }

        [Fact]
        public void Net_speed_check_passes_a_fast_download_and_fails_a_tiny_one()
        {
            using (var server = new SpeedFileStandIn())
            {
                using (var sandbox = NewSandbox(server.BaseUrl + "speed/" + (24 * 1024 * 1024)))
                {
                    Assert.Equal("True", sandbox.Runner.Check("CheckNetSpeed", "zalratix", "")[0]);
                }
                using (var sandbox = NewSandbox(server.BaseUrl + "speed/10"))
                {
                    Assert.Equal(new[] { "False", "[reason, 检测到当前带宽小于5MB/S,下载速度过慢]" }, sandbox.Runner.Check("CheckNetSpeed", "zalratix", ""));
                }
            }
        }

        [Fact]
        public void Font_check_fails_when_the_fonts_are_missing_and_cannot_be_copied()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal("False", sandbox.Runner.Check("CommonFontCheck", "", "")[0]);
            }
        }

        [Fact]
        public void Office_patch_check_fails_without_the_Office_type_library()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal("False", sandbox.Runner.Check("OfficePatchsCheck", "", "")[0]);
            }
        }

        [Fact]
        public void Browser_security_check_approves_the_controls_for_the_user()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal("True", sandbox.Runner.Check("WebSafeSet", "", "")[0]);
            }
            using (RegistryKey main = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main"))
            {
                Assert.Equal(16, main.GetValue("Start Page"));
                Assert.Equal(0, main.GetValue("允许ActiveX筛选"));
            }
            using (RegistryKey control = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Ext\PreApproved\{7790769C-0471-11D2-AF11-00C04FA35D02}"))
            {
                Assert.NotNull(control);
            }
        }

        [Fact]
        public void Language_check_sets_the_Chinese_locale_name_back()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International"))
            {
                key.SetValue("sLanguage", "CHS");
                key.SetValue("LocaleName", "en-US");
            }
            using (var sandbox = NewSandbox())
            {
                Assert.Equal(new[] { "True", "[errorMsg, 检测到标识符被修改比较少见，已更正]" }, sandbox.Runner.Check("CheckSysLanguage", "", "3"));
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
            {
                Assert.Equal("zh-CN", key.GetValue("LocaleName"));
            }
        }

        // The NTP server is a setting: 127.0.0.1 answers no NTP, and the check lets that pass.
        [Fact]
        public void Time_check_passes_a_clock_set_after_the_configured_year()
        {
            using (var sandbox = new Sandbox<CheckRunner>(new Dictionary<string, string> { { "MsgWFBank.b.br", "127.0.0.1" } }))
            {
                Assert.Equal("True", sandbox.Runner.Check("CheckTimeEnvironment", "", "")[0]);
            }
        }

        [Fact]
        public void An_unknown_check_fails()
        {
            using (var sandbox = NewSandbox())
            {
                Assert.Equal("False", sandbox.Runner.Check("NoSuchCheck", "", "")[0]);
            }
        }
    }
}
