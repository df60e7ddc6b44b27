using System;
using System.Collections.Generic;
using System.Text;
using Security.Tests.CommunicationUnitsTests;
using UpdateCertUnits.Util;
using Xunit;

namespace Security.Tests.UpdateCertUnitsTests
{
    public class UpdateCertUnitsRunner : MarshalByRefObject
    {
        private static string Outcome(Action call)
        {
            try
            {
                call();
                return "answered";
            }
            catch (Exception ex)
            {
                return ex.GetType().Name;
            }
        }

        public string GetCertStatus()
        {
            return Outcome(() => UpdateCertUnits.UpdateCert.getCertStatus("DEV1", "SIGCERT", "DOG1", "ENCCERT"));
        }

        public string[] RenewPayAndReport()
        {
            return new[]
            {
                Outcome(() => UpdateCertUnits.UpdateCert.updateAndDownloadCert("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "MIIBP10")),
                Outcome(() => UpdateCertUnits.UpdateCert.doZhifu("DEV1", "SIGCERT", "ENCCERT", "DOG1", "CN=Bidder", "1", "wechat", "2027-01-01")),
                Outcome(() => UpdateCertUnits.UpdateCert.queryOrder("M000000000000", "wechat")),
                Outcome(() => UpdateCertUnits.UpdateCert.getCAStatus("part_success", "install log", "DEV1", "SIGCERT")),
            };
        }
    }

    public class UpdateCertUnitsTests
    {
        [Fact]
        public void TokenAuth_accepts_its_own_token_until_it_expires()
        {
            Mac mac = new Mac("zhong", Encoding.UTF8.GetBytes("secret"));

            string token = TokenAuth.CreateToken(mac, 300);

            Assert.StartsWith("zhong@", token);
            Assert.True(TokenAuth.Check(token, "secret"));
        }

        [Fact]
        public void TokenAuth_refuses_an_expired_tampered_or_foreign_token()
        {
            Mac mac = new Mac("zhong", Encoding.UTF8.GetBytes("secret"));
            string expired = TokenAuth.CreateToken(mac, -10);
            string token = TokenAuth.CreateToken(mac, 300);
            string[] parts = token.Split('@');
            string longer = parts[0] + "@" + parts[1] + "@" + Base64URLSafe.Encode((ulong.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[2].Replace('-', '+').Replace('_', '/')))) + 3600).ToString());

            Assert.False(TokenAuth.Check(expired, "secret"));
            Assert.False(TokenAuth.Check(longer, "secret"));
            Assert.False(TokenAuth.Check(token, "other secret"));
            Assert.False(TokenAuth.Check("zhong@only-two", "secret"));
        }

        [Fact]
        public void GetCertStatus_rests_on_hidden_strings_and_stops_before_sending()
        {
            using (CertServiceStandIn server = new CertServiceStandIn())
            using (Sandbox<UpdateCertUnitsRunner> sandbox = new Sandbox<UpdateCertUnitsRunner>(new Dictionary<string, string>
            {
                { "UpdateCertUnits.CertUrl", server.BaseUrl + "NFCH_RA/" },
                { "UpdateCertUnits.PayUrl", server.BaseUrl + "NFCH_RA/" },
            }))
            {
                // The 3DES IV and the MD5 hex format of 029's TripleDES are hidden strings, so
                // the request can't be encrypted and nothing goes out.
                Assert.Equal("FormatException", sandbox.Runner.GetCertStatus());
                // Renewal and the payment service (CertificateApi.PostCertRequestAlt) encrypt
                // with the same TripleDES and stop there too.
                Assert.Equal(new[] { "FormatException", "FormatException", "FormatException", "FormatException" }, sandbox.Runner.RenewPayAndReport());
                Assert.Empty(server.Paths);
            }
        }
    }
}
