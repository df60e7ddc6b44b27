using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    /// <summary>
    /// DownDllHelper's plug-in update against a stand-in 清标 server on 127.0.0.1: the server decrypts each
    /// 3DES request, answers the version query, and hands out the package only to the product it knows
    /// (the rowguid the download sends, from the setting QingBiaoRowGuid).
    /// </summary>
    [Collection("Alvorio engine")]
    public class DownDllHelperTests : IDisposable
    {
        private const string Product = "7f3c2a10-0000-4000-8000-00000000b1d0";
        private readonly HttpListener listener = new HttpListener();
        private readonly string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
        private readonly string fileName = "xsdcheck-" + Guid.NewGuid().ToString("N") + ".txt";
        private readonly List<string> seen = new List<string>();
        private readonly string package;

        public DownDllHelperTests()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive a = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (StreamWriter w = new StreamWriter(a.CreateEntry(fileName).Open(), new UTF8Encoding(false)))
                    w.Write("AlvorioXSDCheck 9.9");
                package = Convert.ToBase64String(ms.ToArray());
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"RestUrl\" value=\"" + url
                + "\" /><add key=\"QingBiaoRowGuid\" value=\"" + Product + "\" /></appSettings></configuration>");
        }

        public void Dispose()
        {
            listener.Close();
            File.Delete(config);
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                string answer;
                if (path.EndsWith("/CA/GetCurrentTimeStampFormTool"))
                {
                    answer = "1765600000000";
                }
                else
                {
                    JObject request = JObject.Parse(TripleDES.DES3Decrypt(Convert.FromBase64String(body), TripleDES.GetSK192()));
                    JObject args = (JObject)request["paramsJSon"];
                    bool query = (string)args["isWithOutCnt"] == "1";
                    bool known = (string)args["rowguid"] == Product;
                    lock (seen) seen.Add(path + (query ? " query" : " download") + (known ? "" : " unknown"));
                    object value = !known ? (object)new { }
                        : query ? (object)new { xsdversion = "9.9.0.0" }
                        : new { xsdversion = "9.9.0.0", xsdversioninfo = package };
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

        public static string DownloadXsdCheck(string fileName)
        {
            DownDllHelper.DownAlvorioXSDCheck();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            return File.Exists(file) ? File.ReadAllText(file) : "not downloaded";
        }

        [Fact]
        public void A_newer_XSD_checker_is_asked_for_then_downloaded_and_unpacked_into_the_program_folder()
        {
            Assert.Equal("AlvorioXSDCheck 9.9", InProgramFolder.RunWithConfig(config, GetType(), nameof(DownloadXsdCheck), fileName));
            Assert.Equal(new[] { "/CA/GetXSDVInfo query", "/CA/GetXSDVInfo download" }, seen);
        }
    }
}
