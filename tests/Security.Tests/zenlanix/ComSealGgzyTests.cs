using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;
using zenlanix;

namespace Security.Tests.Zenlanix
{
    public class ComSealGgzyTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "zenlanix_" + Guid.NewGuid().ToString("N"));
        readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public ComSealGgzyTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        IComSealGgzy SealWithCert(string pin, string pinGiven)
        {
            string pfx = Path.Combine(dir, "seal.pfx");
            byte[] cert = TestFiles.WritePfx(pfx, "Test Seal Co", pin);
            IComSealGgzy seal = new ComSealGgzy();
            seal.SetCertBase64(Convert.ToBase64String(cert), pfx + "##" + pinGiven, 3);
            return seal;
        }

        string MakeBid()
        {
            string pdf = Path.Combine(dir, "bid.pdf");
            TestFiles.WritePdf(pdf, new[] { "Tender letter", "Bidder (seal): ", "Date: 2026-12-13" });
            return pdf;
        }

        string SignParam(string src, string dest, string keyWord)
        {
            return json.Serialize(new Dictionary<string, object> { { "srcFile", src }, { "destFile", dest }, { "keyWord", keyWord } });
        }

        [Fact]
        public void KeywordSign_SealsAtTheKeyword_AndTheSignatureVerifies()
        {
            IComSealGgzy seal = SealWithCert("1234", "1234");
            string src = MakeBid(), dest = Path.Combine(dir, "bid_signed.pdf");

            var answer = json.Deserialize<Dictionary<string, object>>(seal.KeywordSign(SignParam(src, dest, "Bidder (seal)")));

            Assert.Equal(0, answer["result"]);
            Assert.Equal(1, answer["page"]);
            Assert.Equal(1, seal.GetPdfSignatureCount(dest));
            var verified = json.Deserialize<Dictionary<string, object>>(seal.VerifySignature(dest));
            Assert.Equal(0, verified["result"]);
            var sig = (Dictionary<string, object>)((System.Collections.ArrayList)verified["signatures"])[0];
            Assert.Equal("Test Seal Co", sig["signer"]);
            Assert.Equal(true, sig["valid"]);
            seal.FreeFileClose();
        }

        [Fact]
        public void SetCertBase64_AnswersZero_WhenTheKeyIsReady()
        {
            string pfx = Path.Combine(dir, "seal.pfx");
            string cert = Convert.ToBase64String(TestFiles.WritePfx(pfx, "Test Seal Co", "1234"));
            IComSealGgzy seal = new ComSealGgzy();

            Assert.Equal(0, seal.SetCertBase64(cert, pfx + "##1234", 3));
            Assert.Equal(-3, seal.SetCertBase64(cert, pfx + "##9999", 3));
        }

        [Fact]
        public void VerifySignature_FailsWhenTheSignedBytesAreChanged()
        {
            IComSealGgzy seal = SealWithCert("1234", "1234");
            string src = MakeBid(), dest = Path.Combine(dir, "bid_signed.pdf");
            seal.KeywordSign(SignParam(src, dest, "Date:"));

            byte[] bytes = File.ReadAllBytes(dest);
            int at = Encoding.ASCII.GetString(bytes).IndexOf("Tender letter", StringComparison.Ordinal);
            bytes[at] = (byte)'X';
            File.WriteAllBytes(dest, bytes);

            var verified = json.Deserialize<Dictionary<string, object>>(seal.VerifySignature(dest));
            Assert.Equal(-1, verified["result"]);
        }

        [Fact]
        public void KeywordSign_RefusesWithoutTheKey_WhenThePinIsWrong()
        {
            IComSealGgzy seal = SealWithCert("1234", "9999");
            string src = MakeBid(), dest = Path.Combine(dir, "bid_signed.pdf");

            var answer = json.Deserialize<Dictionary<string, object>>(seal.KeywordSign(SignParam(src, dest, "Bidder (seal)")));

            Assert.Equal(-3, answer["result"]);
            Assert.False(File.Exists(dest));
        }

        [Fact]
        public void CreateQr_ThenGetQrResult_TalkToTheQrServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port + "/QrSign/";
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            var signed = new Dictionary<string, string>();
            var thread = new Thread(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext ctx = server.GetContext();
                    string reply;
                    if (ctx.Request.HttpMethod == "POST")
                    {
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        string tobesign = Uri.UnescapeDataString(body.Substring("tobesign=".Length));
                        string id;
                        using (var sha = SHA1.Create()) id = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(tobesign))).Replace("-", "");
                        signed[id] = tobesign;
                        reply = "{\"qrcodeid\":\"" + id + "\"}";
                    }
                    else
                    {
                        string id = ctx.Request.QueryString["qrcodeid"];
                        reply = signed.ContainsKey(id) ? "{\"status\":\"signed\",\"tobesign\":\"" + signed[id] + "\"}" : "{\"status\":\"unknown\"}";
                    }
                    byte[] b = Encoding.UTF8.GetBytes(reply);
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                }
            });
            thread.Start();
            try
            {
                IComSealGgzy seal = new ComSealGgzy();
                string src = MakeBid();
                string tobesign = seal.GetSignQr(json.Serialize(new Dictionary<string, object> { { "srcFile", src } }));

                var created = json.Deserialize<Dictionary<string, object>>(seal.CreateQr(tobesign, url));
                var result = json.Deserialize<Dictionary<string, object>>(seal.GetQrResult((string)created["qrcodeid"], url));

                Assert.Equal("signed", result["status"]);
                Assert.Equal(tobesign, result["tobesign"]);
            }
            finally
            {
                thread.Join(5000);
                server.Stop();
            }
        }
    }
}
