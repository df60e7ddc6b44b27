using System;
using System.Text;
using System.Text.RegularExpressions;
using NorvoBex.EVVIVIOService;
using Security.Tests.ZaldaLioCommon;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class SoapClientTests
    {
        /// <summary>
        /// The EVVIVIO verification proxy sends Base64Encode as a SOAP request to the address of its
        /// setting (pointed here at a stand-in on 127.0.0.1 that encodes the bytes it is sent) and
        /// reads the answer.
        /// </summary>
        [Fact]
        public void Base64EncodeSendsTheBytesAndReadsTheServersAnswer()
        {
            string seenAction = null;
            string seenPath = null;
            int port = TestSupport.FreePort();
            TestSupport.KeepingConfiguration(() =>
            {
                using (TestSupport.Serve(port, (req, body) =>
                {
                    seenAction = req.Headers["SOAPAction"];
                    seenPath = req.Url.AbsolutePath;
                    string app = Regex.Match(body, "<appName>([^<]*)</appName>").Groups[1].Value;
                    byte[] data = Convert.FromBase64String(Regex.Match(body, "<inData>([^<]*)</inData>").Groups[1].Value);
                    string answer = app + ":" + Convert.ToBase64String(data);
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                         + "<Base64EncodeResponse xmlns=\"http://tempuri.org/\"><Base64Encode>" + answer + "</Base64Encode></Base64EncodeResponse>"
                         + "</soap:Body></soap:Envelope>";
                }, "text/xml; charset=utf-8"))
                {
                    PointSettingAt("NorvoBex_EVVIVIOService_ServiceSoapImplService", "http://127.0.0.1:" + port + "/EVVIVIOService");
                    var client = new ServiceSoapImplService();
                    string result = client.Base64Encode("bid", Encoding.UTF8.GetBytes("tender"));
                    Assert.Equal("bid:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("tender")), result);
                }
            });
            Assert.Equal("/EVVIVIOService", seenPath);
            Assert.Equal("\"http://tempuri.org/Base64Encode\"", seenAction);
        }
    
        /// <summary>Sets one of NorvoBex's settings (NorvoBex.Properties.Settings, internal) for this process.</summary>
        internal static void PointSettingAt(string name, string value)
        {
            Type settings = typeof(ServiceSoapImplService).Assembly.GetType("NorvoBex.Properties.Settings");
            var instance = (System.Configuration.SettingsBase)settings.GetProperty("Default").GetValue(null);
            instance[name] = value;
        }
    }
}
