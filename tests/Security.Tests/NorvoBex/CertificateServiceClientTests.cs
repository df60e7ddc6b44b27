using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Security.Tests.ZaldaLioCommon;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// The drivers' certificate-service clients (018's CaServiceClient.CaServiceGateway and
    /// CaVerification.Service.CertificateServiceClient, both internal), which ask the CA's SOAP
    /// services about a certificate; their addresses are pointed at stand-ins on 127.0.0.1.
    /// </summary>
    public class CertificateServiceClientTests
    {
        private static readonly Assembly NorvoBex = typeof(global::NorvoBex.CABase).Assembly;

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static string Field(string body, string name)
        {
            return Regex.Match(body, "<" + name + "[^>]*>([^<]*)</" + name + ">").Groups[1].Value;
        }

        /// <summary>
        /// CheckCertificate sends the user's code, the certificate's serial, its source and the
        /// certificate to the validity service (checkCert) and hands back the service's answer, whose
        /// responseCode the drivers read.
        /// </summary>
        [Fact]
        public void CheckCertificate_asks_the_validity_service_and_returns_its_answer()
        {
            int port = TestSupport.FreePort();
            TestSupport.KeepingConfiguration(() =>
            {
                using (TestSupport.Serve(port, (req, body) =>
                {
                    // The stand-in answers "1:<serial>" for a certificate from a key (source 0)
                    // that carries certificate text, "0" otherwise.
                    bool valid = Field(body, "source") == "0" && Field(body, "certInfo").Length > 0;
                    string code = valid ? "1:" + Field(body, "certSN") : "0";
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                         + "<checkCertResponse xmlns=\"http://tempuri.org/\"><return><responseCode>" + code + "</responseCode></return></checkCertResponse>"
                         + "</soap:Body></soap:Envelope>";
                }, "text/xml; charset=utf-8"))
                {
                    SoapClientTests.PointSettingAt("NorvoBex_RJSCheckService_ICheckCertValidServiceService", "http://127.0.0.1:" + port + "/check-cert-valid-service");
                    object gateway = Activator.CreateInstance(NorvoBex.GetType("CaServiceClient.CaServiceGateway", true), true);

                    object answer = Call(gateway, "CheckCertificate", "91000000MA01+1", "4F2A", "0", "MIIBcert");
                    Assert.Equal("1:4F2A", answer.GetType().GetField("responseCode").GetValue(answer));

                    answer = Call(gateway, "CheckCertificate", "91000000MA01+1", "4F2A", "1", "MIIBcert");
                    Assert.Equal("0", answer.GetType().GetField("responseCode").GetValue(answer));
                }
            });
        }

        /// <summary>
        /// CheckCertificate of the SELLELIX client sends the certificate to the .asmx service
        /// (CheckCert) and returns the service's text as it is.
        /// </summary>
        [Fact]
        public void CheckCertificate_of_the_asmx_client_returns_the_services_text()
        {
            string seenAction = null;
            int port = TestSupport.FreePort();
            TestSupport.KeepingConfiguration(() =>
            {
                using (TestSupport.Serve(port, (req, body) =>
                {
                    seenAction = req.Headers["SOAPAction"];
                    // The stand-in answers with the length of the certificate it was sent.
                    byte[] cert = Convert.FromBase64String(Field(body, "cert"));
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                         + "<CheckCertResponse xmlns=\"http://tempuri.org/\"><CheckCertResult>length " + cert.Length + "</CheckCertResult></CheckCertResponse>"
                         + "</soap:Body></soap:Envelope>";
                }, "text/xml; charset=utf-8"))
                {
                    SoapClientTests.PointSettingAt("NorvoBex_SELLELIXService_WebService", "http://127.0.0.1:" + port + "/WebService.asmx");
                    object client = Activator.CreateInstance(NorvoBex.GetType("CaVerification.Service.CertificateServiceClient", true), true);

                    object answer = Call(client, "CheckCertificate", Convert.ToBase64String(Encoding.ASCII.GetBytes("certificate")));
                    Assert.Equal("length 11", answer);
                }
            });
            Assert.Equal("\"http://tempuri.org/CheckCert\"", seenAction);
        }
    }
}
