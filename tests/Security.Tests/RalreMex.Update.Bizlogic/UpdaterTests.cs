using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using RalreMex.Update;
using RalreMex.Update.Bizlogic;
using Xunit;

namespace Security.Tests.RalreMexUpdate
{
    /// <summary>
    /// Stand-in for the update server on 127.0.0.1: /list/GUID.txt answers the update list (XML of
    /// CompleteInfo) for that guid, /files/NAME serves the bytes of "setup NAME" and honours a Range
    /// header (206 with the rest of the file). Every request's path and Range are kept.
    /// </summary>
    internal sealed class UpdateListServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly string Root;

        public UpdateListServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static byte[] Setup(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 500; i++) sb.Append("setup " + name + " block " + i + "\n");
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string path = ctx.Request.Url.AbsolutePath;
                string range = ctx.Request.Headers["Range"];
                Requests.Enqueue(path + (range == null ? "" : " " + range));
                byte[] body;
                if (path.StartsWith("/list/") && path.EndsWith(".txt"))
                {
                    string guid = Path.GetFileNameWithoutExtension(path);
                    body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><ArrayOfCompleteInfo>"
                        + "<CompleteInfo><RowGuid>" + guid + "</RowGuid><Version>1.1.0</Version><Path>FileNewfiles/1.1.0.exe</Path></CompleteInfo>"
                        + "<CompleteInfo><RowGuid>" + guid + "</RowGuid><Version>1.2.0</Version><Path>FileNewfiles/1.2.0.exe</Path></CompleteInfo>"
                        + "</ArrayOfCompleteInfo>");
                }
                else if (path.StartsWith("/files/"))
                {
                    byte[] all = Setup(Path.GetFileName(path));
                    int from = range == null ? 0 : int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                    body = all.Skip(from).ToArray();
                    if (from > 0) ctx.Response.StatusCode = 206;
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    body = new byte[0];
                }
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }

    public class UpdaterTests
    {
        private static bool Download(MainForm form, string path, long size, string md5)
        {
            MethodInfo download = typeof(MainForm).GetMethod("DownloadFile", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)download.Invoke(form, new object[] { size, path, md5 });
        }

        private static MainForm FormFor(string root, string version)
        {
            UpConfig.Instance.UpdateListUrl = root;
            UpConfig.Instance.PackageSize = 1;
            MainForm form = new MainForm();
            typeof(MainForm).GetField("updatelst", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form,
                new List<CompleteInfo> { new CompleteInfo { RowGuid = "g1", Version = version, Path = "FileNewfiles/" + version + ".exe" } });
            return form;
        }

        [Fact]
        public void The_update_list_is_fetched_from_the_guid_txt_and_read_back_as_packages()
        {
            using (UpdateListServer server = new UpdateListServer())
            {
                string ex;
                string xml = new RalreMex.Update.Bizlogic.Http().Get(server.Root + "list/abc.txt", out ex);
                List<CompleteInfo> list = new Serialize().DeserializeXmlString<List<CompleteInfo>>(xml);

                Assert.Equal("", ex);
                Assert.Equal(new[] { "1.1.0", "1.2.0" }, list.Select(c => c.Version));
                Assert.All(list, c => Assert.Equal("abc", c.RowGuid));
            }
        }

        [Fact]
        public void A_partly_downloaded_setup_resumes_from_its_length_and_passes_the_MD5_check()
        {
            using (UpdateListServer server = new UpdateListServer())
            {
                byte[] setup = UpdateListServer.Setup("1.2.0.exe");
                string md5 = Convert.ToBase64String(MD5.Create().ComputeHash(setup));
                string path = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N") + ".exe");
                File.WriteAllBytes(path, setup.Take(1000).ToArray());
                try
                {
                    using (MainForm form = FormFor(server.Root, "1.2.0"))
                    {
                        Assert.True(Download(form, path, setup.Length, md5));
                    }
                    Assert.Equal(setup, File.ReadAllBytes(path));
                    Assert.Contains("/files/1.2.0.exe bytes=1000-", server.Requests);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void A_setup_that_fails_the_MD5_check_is_deleted()
        {
            using (UpdateListServer server = new UpdateListServer())
            {
                byte[] setup = UpdateListServer.Setup("1.2.0.exe");
                string path = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N") + ".exe");
                using (MainForm form = FormFor(server.Root, "1.2.0"))
                {
                    Assert.False(Download(form, path, setup.Length, Convert.ToBase64String(new byte[16])));
                }
                Assert.False(File.Exists(path));
            }
        }

        [Fact]
        public void The_config_xml_gives_title_target_package_and_guid_and_the_list_address_rests_on_the_hidden_key()
        {
            string ini = Path.Combine(Path.GetTempPath(), "ver-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(ini, "<root><title>升级</title><mainname>RalreMex</mainname><package>8</package><guid>abc</guid><url>AAAA</url></root>");
            try
            {
                UpConfig.Instance.ConfigPath = ini;
                // The address is 3DES-decrypted with a key held by the hidden-string decoder; its
                // stand-in gives a marker, which is no Base64 key.
                Assert.Throws<FormatException>(() => UpConfig.Instance.Init());
                Assert.Equal("升级", UpConfig.Instance.Title);
                Assert.Equal("RalreMex", UpConfig.Instance.TargetName);
                Assert.Equal(8, UpConfig.Instance.PackageSize);
                Assert.Equal("abc", UpConfig.Instance.SoftGuid);
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void Update_exe_with_the_argument_021_builds_reads_that_Ver_INI_and_stops_at_the_hidden_key_of_its_list_address()
        {
            string ini = Path.Combine(Path.GetTempPath(), "ver-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(ini, "<root><title>升级</title><mainname>RalreMex</mainname><package>8</package><guid>abc</guid><url>AAAA</url></root>");
            try
            {
                // As 021's UpdateThread.SoftUpdate builds it: "UPN001", the caller's window handle,
                // "Select", the version, "H", the path of Ver.INI.
                string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out", "update.exe"));
                var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" \"UPN0011234Select1.00.18H" + ini + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
                {
                    string output = process.StandardError.ReadToEnd();
                    Assert.True(process.WaitForExit(60000));

                    // MainForm's check thread reads the Ver.INI the argument names (UpConfig.Init);
                    // the list address in it is 3DES-decrypted with a key only the hidden-string
                    // decoder holds, whose marker is no key: the thread ends the program before
                    // any request is made.
                    Assert.NotEqual(0, process.ExitCode);
                    Assert.Contains("System.FormatException", output);
                    Assert.Contains("at RalreMex.Update.Bizlogic.Trip3DES.DecryptString4One", output);
                    Assert.Contains("at RalreMex.Update.Bizlogic.UpConfig.Init", output);
                }
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
