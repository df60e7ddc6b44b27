using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex.TBFile;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class BidFileBeanTests
    {
        [Fact]
        public void QrInfoValidateRejectsMissingSignatureAndWrongDecryption()
        {
            QrInfo info = new QrInfo();
            Assert.Null(info.Validate());

            info.signatureobjects.Add(new SignBean { oid = "1", signed = "" });
            Assert.Equal("签名计算失败！", info.Validate().RtnContent);

            info.signatureobjects[0].signed = "c2lnbmVk";
            info.decryptobjects.Add(new DecryBean { oid = "2", org = "abc", result = "abd" });
            Assert.Equal("解密计算失败！", info.Validate().RtnContent);

            info.decryptobjects[0].result = "abc";
            Assert.Null(info.Validate());
        }

        [Fact]
        public void ContextCarriesASignedTokenThatExpiresInTwoMinutes()
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "serverurl", "http://127.0.0.1:1/" }, { "platformcode", "P01" }, { "hmack", "app" },
                { "skey", "secret" }, { "qrcodetype", "sign" }
            };
            TBFileCAContext context = TBFileCAContext.getInstance(param);

            Assert.Equal("P01", context.head.platformcode);
            Assert.Equal("sign", context.body.qrinfo.qrcodetype);
            string[] token = context.head.token.Split('@');
            Assert.Equal(3, token.Length);
            Assert.Equal("app", token[0]);
            long expiry = long.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(token[2].Replace('-', '+').Replace('_', '/'))));
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Assert.InRange(expiry - now, 110, 121);
        }
    }
}
