using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Security.Tests.CommunicationUnitsTests
{
    /// <summary>
    /// Stand-in, on 127.0.0.1, for the certificate, payment and counter services that 028's
    /// CertRest talks to (and 010's UpdateCert through it). Form posts carry TOKEN and DATA: the
    /// token's HMAC-SHA1 and expiry are checked, DATA is 3DES-decrypted with the data key and
    /// the answer is computed from the request, then sent back encrypted the same way. JSON
    /// posts are the RSA-signed usage reports of CommitData: the 3DES key is rebuilt from the
    /// tag, the report decrypted and its signature verified with the public key.
    /// </summary>
    public sealed class CertServiceStandIn : IDisposable
    {
        public const string DataKey = "REPLACE_WITH_DATA_KEY";
        public const string TokenSecret = "REPLACE_WITH_TOKEN_SECRET";

        public readonly string BaseUrl;
        public readonly string SignKeyXml;
        public readonly List<string> Paths = new List<string>();
        public readonly List<JObject> Requests = new List<JObject>();
        public readonly List<JObject> Reports = new List<JObject>();
        public readonly List<bool> ReportSignatureValid = new List<bool>();

        private readonly HttpListener listener = new HttpListener();
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
        private readonly HashSet<string> orders = new HashSet<string>();
        private readonly Thread thread;

        public CertServiceStandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            SignKeyXml = rsa.ToXmlString(true);
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>The settings of a program that talks to this stand-in.</summary>
        public Dictionary<string, string> Settings()
        {
            return new Dictionary<string, string>
            {
                { "CommunicationUnits.CertUrl", BaseUrl + "cert/" },
                { "CommunicationUnits.PayUrl", BaseUrl + "pay/" },
                { "CommunicationUnits.CommitUrl", BaseUrl + "counter/realtime" },
                { "CommunicationUnits.CommitSignKey", SignKeyXml },
            };
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string answer;
                lock (this)
                {
                    Paths.Add(context.Request.Url.AbsolutePath);
                    answer = (context.Request.ContentType ?? "").StartsWith("application/json")
                        ? Report(body)
                        : Encrypt(Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body)), DataKey);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, System.Collections.Specialized.NameValueCollection form)
        {
            if (!TokenValid(form["TOKEN"]))
            {
                return Status("401", "token refused");
            }
            JObject data = JObject.Parse(Decrypt(form["DATA"], DataKey));
            Requests.Add(data);
            string function = path.Substring(path.LastIndexOf('/') + 1);
            switch (function)
            {
                case "getCertStatus":
                case "checkCerts":
                    if (Empty(data, "dogNum") || Empty(data, "signatureCert"))
                        return Status("503", "dogNum or signatureCert is empty");
                    return Custom(new JObject
                    {
                        ["status"] = Empty(data, "encryptionCert") ? "0" : "1",
                        ["renewalSignatureCert"] = "SIG-" + (string)data["dogNum"],
                        ["renewalEncryptionCert"] = "ENC-" + (string)data["dogNum"],
                        ["renewalEncryptionPrivateKey"] = "",
                    });
                case "updateAndDownloadCert":
                case "updateAndDownloadCerts":
                    if (Empty(data, "p10") || Empty(data, "dn"))
                        return Status("503", "p10 or dn is empty");
                    return Custom(new JObject
                    {
                        ["serialNo"] = Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes((string)data["p10"]))).Substring(0, 16),
                        ["startTime"] = "2026-01-01",
                        ["endTime"] = "2027-01-01",
                        ["renewalSignatureCert"] = "SIG-" + (string)data["dn"],
                        ["renewalEncryptionCert"] = "ENC-" + (string)data["dn"],
                        ["renewalEncryptionPrivateKey"] = "KEY-" + (string)data["dn"],
                    });
                case "doPayPlugin":
                case "vendCert":
                    string payway = (string)data["paywaycode"];
                    if (payway != "wechat" && payway != "alipay" && payway != "unspay")
                        return Status("503", "unknown paywaycode " + payway);
                    string order = "M" + Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes((string)data["deviceNum"] + (string)data["dn"]))).Substring(0, 12);
                    orders.Add(order);
                    return Custom(new JObject { ["merchantorderno"] = order, ["codeurl"] = payway + "://pay?order=" + order + "&years=" + (string)data["renewalDuration"] });
                case "queryOrder":
                case "getPayStatus":
                    bool paid = orders.Contains((string)data["merchantorderno"]);
                    return new JObject { ["status"] = new JObject { ["paystatus"] = paid ? "true" : "false", ["text"] = paid ? "paid" : "no such order" } }.ToString();
                case "sendLog":
                case "syn":
                    return Empty(data, "status") || Empty(data, "deviceNum") ? Status("503", "status or deviceNum is empty") : Status("200", "logged");
            }
            return Status("503", "no function " + function);
        }

        private string Report(string body)
        {
            JObject envelope = JObject.Parse(body);
            Guid guid = new Guid(Convert.FromBase64String((string)envelope["tag"]));
            string mixedKey = Encoding.UTF8.GetString(FoldGuid(guid));
            string report = Decrypt((string)envelope["signatureCert"], mixedKey);
            Reports.Add(JObject.Parse(report));
            ReportSignatureValid.Add(rsa.VerifyData(Encoding.UTF8.GetBytes(report), CryptoConfig.MapNameToOID("SHA256"),
                Convert.FromBase64String((string)envelope["encryptionEnvceloped"])));
            return "{\"status\":{\"code\":\"200\",\"text\":\"counted\"}}";
        }

        private bool TokenValid(string token)
        {
            string[] parts = (token ?? "").Split('@');
            if (parts.Length != 3) return false;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(TokenSecret)))
            {
                string sign = UrlSafe(hmac.ComputeHash(Encoding.UTF8.GetBytes(parts[2])));
                long expires = long.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[2].Replace('-', '+').Replace('_', '/'))));
                return sign == parts[1] && expires >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
        }

        // The counter service's half of the tag: the GUID's bytes XOR 255, every second byte from
        // the end, top bit cleared.
        private static byte[] FoldGuid(Guid guid)
        {
            byte[] raw = guid.ToByteArray();
            byte[] key = new byte[8];
            for (int i = 0; i < 8; i++) key[i] = (byte)((raw[15 - 2 * i] ^ 255) & 127);
            return key;
        }

        private static bool Empty(JObject data, string name)
        {
            return string.IsNullOrEmpty((string)data[name]);
        }

        private static string Status(string code, string text)
        {
            return new JObject { ["status"] = new JObject { ["code"] = code, ["text"] = text } }.ToString();
        }

        private static string Custom(JObject custom)
        {
            return new JObject { ["custom"] = custom, ["status"] = new JObject { ["code"] = "200", ["text"] = "ok" } }.ToString();
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLower();
        }

        private static string UrlSafe(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
        }

        private static TripleDESCryptoServiceProvider Cipher(string key)
        {
            string md5Hex = Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)));
            return new TripleDESCryptoServiceProvider
            {
                Key = Convert.FromBase64String(md5Hex),
                IV = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 },
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
            };
        }

        public static string Encrypt(string text, string key)
        {
            using (TripleDESCryptoServiceProvider des = Cipher(key))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (TripleDESCryptoServiceProvider des = Cipher(key))
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public void Dispose()
        {
            listener.Close();
            rsa.Dispose();
        }
    }
}
