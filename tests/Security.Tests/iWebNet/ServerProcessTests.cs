using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Xunit;

namespace Security.Tests.iWebNet
{
    /// <summary>
    /// iWebNet.exe started as the sign page's helper starts it (-httpserverport N), under Mono as a
    /// real process: it listens on ListenUrl (http://127.0.0.1 in its App.config) at the first free
    /// port from HttpPort (21345) on, answers GET, OPTIONS (CORS) and POSTs of TBFileCAQuery, and ends
    /// on ?shutdown=true.
    /// </summary>
    public class ServerProcessTests : IDisposable
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        private readonly string work = Path.Combine(Path.GetTempPath(), "iwebnet-run-" + Guid.NewGuid().ToString("N"));
        private Process process;

        public ServerProcessTests()
        {
            // What a Windows machine has: %windir%\System32\drivers\etc (TLSUtil keeps the hosts file
            // there) and the machine's personal certificate store, which Mono makes on first write.
            Directory.CreateDirectory(Path.Combine(work, "windows", "System32", "drivers", "etc"));
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Close();
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(5000); }
            // TLSUtil installs certs\localhost_rsa.pfx into the machine's My and Root stores: take it out again.
            var cert = new X509Certificate2(Path.Combine(Root, "out", "certs", "localhost_rsa.pfx"), "123456");
            foreach (StoreName name in new[] { StoreName.My, StoreName.Root })
            {
                var store = new X509Store(name, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
            }
            try { Directory.Delete(work, true); } catch (IOException) { }
        }

        [Fact]
        public void AnswersGetOptionsAndPostsAndEndsOnShutdown()
        {
            int port = FreePort();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "out", "iWebNet.exe") + "\" -httpserverport " + port)
            {
                UseShellExecute = false,
                WorkingDirectory = work,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["windir"] = Path.Combine(work, "windows");
            start.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "httpcfg") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["HTTPCFG_LOG"] = Path.Combine(work, "httpcfg.log");
            process = Process.Start(start);

            string url = WaitForServer();

            // A token handed over by one call is read back by the next.
            string handed = Post(url, "{\"body\":{\"qrinfo\":{\"qrcodetype\":\"oosign\",\"ext\":{\"tokenname\":\"T-42\"}}}}");
            Assert.Contains("\"certsubject\":\"success\"", handed);
            string read = Post(url, "{\"body\":{\"qrinfo\":{\"qrcodetype\":\"snc\"}}}");
            Assert.Contains("\"certsubject\":\"T-42\"", read);

            var options = (HttpWebRequest)WebRequest.Create(url);
            options.Method = "OPTIONS";
            using (var response = (HttpWebResponse)options.GetResponse())
            {
                Assert.Equal(200, (int)response.StatusCode);
                Assert.Equal("*", response.Headers["Access-Control-Allow-Origin"]);
                Assert.Contains("POST", response.Headers["Access-Control-Allow-Methods"]);
            }

            try { new WebClient().DownloadString(url + "?shutdown=true"); } catch (WebException) { }
            Assert.True(process.WaitForExit(10000), "iWebNet.exe did not end on ?shutdown=true");
            Assert.Contains("0.0.0.0:", File.ReadAllText(Path.Combine(work, "httpcfg.log")));
        }

        [Fact]
        public void EndsAtOnceWithoutAPort()
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "out", "iWebNet.exe") + "\" -CAType 163")
            {
                UseShellExecute = false,
                WorkingDirectory = work,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(start);

            Assert.True(process.WaitForExit(20000), "iWebNet.exe without -httpserverport did not end");
            Assert.Equal(0, process.ExitCode);
        }

        /// <summary>The server's address: the first of HttpPort and the three after it that answers a GET.</summary>
        private string WaitForServer()
        {
            DateTime until = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < until)
            {
                Assert.False(process.HasExited, "iWebNet.exe ended before it answered");
                for (int port = 21345; port <= 21348; port++)
                {
                    string url = "http://127.0.0.1:" + port + "/";
                    try
                    {
                        string answer = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url);
                        if (answer.Length > 0) return url;
                    }
                    catch (WebException) { }
                }
                Thread.Sleep(300);
            }
            throw new TimeoutException("iWebNet.exe did not answer on 127.0.0.1:21345-21348");
        }

        private static string Post(string url, string json)
        {
            return new WebClient { Encoding = Encoding.UTF8 }.UploadString(url, json);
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
