using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Security.Tests.Zenlanix;
using Xunit;

namespace Security.Tests.iWebNet
{
    /// <summary>
    /// iWebNet.exe with a software key plugged into the USB-key stand-in by its setting
    /// (SoftwareUsbKey.Pfx in iWebNet.exe.config), asked as a sign page asks it: "init" with the CA type
    /// (163, GZLCA, whose driver reads the key through NetONEX, a CertificateX stand-in), "checkkey",
    /// then the reading jobs.
    /// </summary>
    public class KeySessionTests : IClassFixture<KeySessionTests.KeyedServer>
    {
        private const string Pin = "1234";
        private readonly KeyedServer server;

        public KeySessionTests(KeyedServer server)
        {
            this.server = server;
        }

        [Fact]
        public void InitChoosesTheDriverThatTheStatusGetNames()
        {
            server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"init\",\"platformcode\":\"163\"}}}");

            string status = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(server.Url);

            Assert.Contains("cabase163", status);
        }

        [Fact]
        public void SerialAnswersTheSerialNumberOfTheCertificateOnTheKey()
        {
            OpenKey();

            JObject answer = server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"serial\"}}}");

            Assert.Equal(server.Cert.SerialNumber, (string)answer["body"]["qrinfo"]["certobject"]["sn"]);
        }

        [Fact]
        public void SignAnswersTheSigningCertificateOnTheKey()
        {
            OpenKey();

            JObject answer = server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"sign\"}}}");

            Assert.Equal(Convert.ToBase64String(server.Cert.RawData), (string)answer["body"]["qrinfo"]["certobject"]["signcert"]);
        }

        [Fact]
        public void CheckpinAnswers1ForTheKeysPinAnd0ForAnother()
        {
            OpenKey();

            JObject right = server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"checkpin\",\"ext\":{\"pin\":\"" + Pin + "\"}}}}");
            JObject wrong = server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"checkpin\",\"ext\":{\"pin\":\"0000\"}}}}");

            Assert.Equal("1", (string)right["body"]["qrinfo"]["ext"]["pin"]);
            Assert.Equal("0", (string)wrong["body"]["qrinfo"]["ext"]["pin"]);
        }

        /// <summary>init with GZLCA, then checkkey, which reads the key's certificates.</summary>
        private void OpenKey()
        {
            server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"init\",\"platformcode\":\"163\"}}}");
            JObject checkkey = server.Post("{\"body\":{\"qrinfo\":{\"qrcodetype\":\"checkkey\"}}}");
            Assert.Equal("success", (string)checkkey["body"]["qrstatus"]);
        }

        /// <summary>
        /// One iWebNet.exe for the class: out/ linked into a folder of its own (cp -rs) with its own
        /// copy of the program and a config that plugs in the key and sets a free HttpPort.
        /// </summary>
        public class KeyedServer : IDisposable
        {
            private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            private readonly string dir = Path.Combine(Path.GetTempPath(), "iwebnet-key-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;

            public X509Certificate2 Cert { get; private set; }
            public string Url { get; private set; }

            public KeyedServer()
            {
                string app = Path.Combine(dir, "app");
                string work = Path.Combine(dir, "work");
                Directory.CreateDirectory(app);
                Directory.CreateDirectory(Path.Combine(work, "windows", "System32", "drivers", "etc"));
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Close();

                string pfx = Path.Combine(dir, "key.pfx");
                Cert = new X509Certificate2(TestFiles.WritePfx(pfx, "Test Bidder", Pin));

                string output = Path.Combine(Root, "out");
                Run("cp", "-rs \"" + output + "/.\" \"" + app + "\"");
                File.Delete(Path.Combine(app, "iWebNet.exe"));
                File.Copy(Path.Combine(output, "iWebNet.exe"), Path.Combine(app, "iWebNet.exe"));
                int port = FreePort();
                XDocument config = XDocument.Load(Path.Combine(output, "iWebNet.exe.config"));
                XElement settings = config.Root.Element("appSettings");
                settings.Elements("add").Single(e => (string)e.Attribute("key") == "HttpPort").SetAttributeValue("value", port);
                settings.Add(new XElement("add", new XAttribute("key", "SoftwareUsbKey.Pfx"), new XAttribute("value", pfx + "##" + Pin)));
                File.Delete(Path.Combine(app, "iWebNet.exe.config"));
                config.Save(Path.Combine(app, "iWebNet.exe.config"));

                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "iWebNet.exe") + "\" -httpserverport " + port)
                {
                    UseShellExecute = false,
                    WorkingDirectory = work,
                };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["windir"] = Path.Combine(work, "windows");
                start.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "httpcfg") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
                start.EnvironmentVariables["HTTPCFG_LOG"] = Path.Combine(work, "httpcfg.log");
                process = Process.Start(start);
                Url = "http://127.0.0.1:" + port + "/";
                WaitForServer();
            }

            public JObject Post(string json)
            {
                return JObject.Parse(new WebClient { Encoding = Encoding.UTF8 }.UploadString(Url, json));
            }

            public void Dispose()
            {
                try { new WebClient().DownloadString(Url + "?shutdown=true"); } catch (WebException) { }
                if (!process.WaitForExit(10000)) { process.Kill(); process.WaitForExit(5000); }
                // TLSUtil installs certs\localhost_rsa.pfx into the machine's My and Root stores: take it out again.
                var tls = new X509Certificate2(Path.Combine(Root, "out", "certs", "localhost_rsa.pfx"), "123456");
                foreach (StoreName name in new[] { StoreName.My, StoreName.Root })
                {
                    var store = new X509Store(name, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.ReadWrite);
                    store.Remove(tls);
                    store.Close();
                }
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }

            private void WaitForServer()
            {
                DateTime until = DateTime.Now.AddSeconds(30);
                while (DateTime.Now < until)
                {
                    if (process.HasExited) throw new InvalidOperationException("iWebNet.exe ended before it answered");
                    try
                    {
                        new WebClient().DownloadString(Url);
                        return;
                    }
                    catch (WebException) { }
                    Thread.Sleep(300);
                }
                throw new TimeoutException("iWebNet.exe did not answer on " + Url);
            }

            private static void Run(string file, string arguments)
            {
                using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException(file + " " + arguments + " failed");
                }
            }

            private static int FreePort()
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }
        }
    }
}
