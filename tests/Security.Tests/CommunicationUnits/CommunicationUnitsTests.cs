using System;
using System.Collections.Generic;
using CommunicationUnits;
using MessageObject.DateBean;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Security.Tests.CommunicationUnitsTests
{
    /// <summary>Makes 028's calls inside a sandbox whose settings point at the stand-in.</summary>
    public class CertRestRunner : MarshalByRefObject
    {
        public string[] GetCertStatus(string deviceNum, string signatureCert, string dogNum, string encryptionCert)
        {
            CertStatusCustomEnity c = UpdateCert.getCertStatus(deviceNum, signatureCert, dogNum, encryptionCert);
            return new[] { c.status, c.renewalSignatureCert, c.renewalEncryptionCert };
        }

        public string[] UpdateAndDownloadCert(string dn, string p10)
        {
            UpdateCertUnits.UpdateCertCustomEnity c = UpdateCert.updateAndDownloadCert("DEV1", "SIGCERT", "ENCCERT", "DOG1", dn, p10);
            return new[] { c.serialNo, c.renewalSignatureCert, c.renewalEncryptionPrivateKey };
        }

        public string[] PayAndQuery(string paywaycode)
        {
            UpdateCertUnits.ZhiFuCustomEnity pay = UpdateCert.SubmitPayment("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "1", paywaycode, "2027-01-01");
            UpdateCertUnits.OrderCustomEnity order = UpdateCert.queryOrder(pay.merchantorderno, paywaycode);
            UpdateCertUnits.OrderCustomEnity unknown = UpdateCert.queryOrder("M000000000000", paywaycode);
            return new[] { pay.merchantorderno, pay.codeurl, order.paystatus + ":" + order.text, unknown.paystatus + ":" + unknown.text };
        }

        public string SubmitPaymentRefused(string paywaycode)
        {
            try
            {
                UpdateCert.SubmitPayment("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "1", paywaycode, "2027-01-01");
                return "paid";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public bool GetCAStatus(string status, string deviceNum)
        {
            return UpdateCert.getCAStatus(status, "install log", deviceNum, "SIGCERT");
        }

        public void CollectData()
        {
            CommitDataEnity report = new CommitDataEnity();
            report.Control.MsgType = "HEART";
            report.Machine.CpuID = "CPU-1";
            report.Detail.SSLCheck = true;
            report.Custom.PRODUCT_NAME_EN = "DetectionTool2";
            CommitData.CollectData(report);
        }
    }

    public class CommunicationUnitsTests : IDisposable
    {
        private readonly CertServiceStandIn server = new CertServiceStandIn();
        private readonly Sandbox<CertRestRunner> sandbox;

        public CommunicationUnitsTests()
        {
            sandbox = new Sandbox<CertRestRunner>(server.Settings());
        }

        public void Dispose()
        {
            sandbox.Dispose();
            server.Dispose();
        }

        [Fact]
        public void GetCertStatus_returns_the_status_the_service_computes_from_the_device()
        {
            string[] status = sandbox.Runner.GetCertStatus("DEV1", "SIGCERT", "DOG1", "ENCCERT");

            Assert.Equal(new[] { "1", "SIG-DOG1", "ENC-DOG1" }, status);
            Assert.Equal("/cert//getCertStatus", server.Paths[0]);
            Assert.Equal("DEV1", (string)server.Requests[0]["deviceNum"]);
        }

        [Fact]
        public void GetCertStatus_refused_for_an_empty_lock_serial_throws_with_code_and_text()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => sandbox.Runner.GetCertStatus("DEV1", "SIGCERT", "", "ENCCERT"));

            Assert.Contains("503", ex.Message);
            Assert.Contains("dogNum or signatureCert is empty", ex.Message);
        }

        [Fact]
        public void UpdateAndDownloadCert_sends_dn_and_p10_and_returns_the_new_certificate()
        {
            string[] cert = sandbox.Runner.UpdateAndDownloadCert("CN=Bidder", "MIIBP10REQUEST");

            Assert.Equal("/cert//updateAndDownloadCert", server.Paths[0]);
            Assert.Equal("CN=Bidder", (string)server.Requests[0]["dn"]);
            Assert.Equal("MIIBP10REQUEST", (string)server.Requests[0]["p10"]);
            Assert.Equal(16, cert[0].Length);
            Assert.Equal("SIG-CN=Bidder", cert[1]);
            Assert.Equal("KEY-CN=Bidder", cert[2]);
        }

        [Fact]
        public void SubmitPayment_gives_an_order_that_queryOrder_then_finds_paid()
        {
            string[] result = sandbox.Runner.PayAndQuery("wechat");

            Assert.Equal("/pay//doPayPlugin", server.Paths[0]);
            Assert.Equal("CN=Bidder", (string)server.Requests[0]["dn"]);
            Assert.Equal("wechat://pay?order=" + result[0] + "&years=1", result[1]);
            Assert.Equal("True:paid", result[2]);
            Assert.Equal("False:no such order", result[3]);
        }

        [Fact]
        public void SubmitPayment_refused_for_an_unknown_pay_way_throws_with_the_code_and_text()
        {
            Assert.Equal("请求访问失败，返回状态码:503\n 返回状态信息:unknown paywaycode bank", sandbox.Runner.SubmitPaymentRefused("bank"));
        }

        [Fact]
        public void GetCAStatus_is_true_when_the_service_logs_and_false_when_it_refuses()
        {
            Assert.True(sandbox.Runner.GetCAStatus("part_success", "DEV1"));
            Assert.False(sandbox.Runner.GetCAStatus("part_success", ""));
            Assert.Equal("/pay//sendLog", server.Paths[0]);
        }

        [Fact]
        public void CollectData_sends_the_report_encrypted_under_the_tag_key_and_RSA_signed()
        {
            sandbox.Runner.CollectData();

            Assert.Equal("/counter/realtime", server.Paths[0]);
            JObject report = server.Reports[0];
            Assert.Equal("HEART", (string)report["Control"]["MsgType"]);
            Assert.Equal("CPU-1", (string)report["Machine"]["CpuID"]);
            Assert.True((bool)report["Detail"]["SSLCheck"]);
            Assert.Equal("DetectionTool2", (string)report["Custom"]["PRODUCT_NAME_EN"]);
            Assert.True(server.ReportSignatureValid[0]);
        }
    }
}
