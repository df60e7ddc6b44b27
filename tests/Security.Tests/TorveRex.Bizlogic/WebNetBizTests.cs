using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using NorvoBex.TBFile;
using Security.Tests.NorvoBex;
using SoftwareUsbKey;
using TorveRex.Bizlogic;
using Xunit;

namespace Security.Tests.TorveRexBizlogicPart
{
    /// <summary>
    /// The main program's CA requests (WebNetBiz) go through 018's drivers: with a software
    /// key plugged in, a page picks its CA, inits it, has data signed and the signature verified; a
    /// changed text is refused.
    /// </summary>
    public class WebNetBizTests
    {
        public WebNetBizTests()
        {
            // WebNetBiz reads BasicDB.Instance, which reads the region database of the start
            // folder: the shipped one, beside the tests.
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        }

        [Fact]
        public void SignsThroughTheChosenDriverAndVerifiesOnlyTheSignedText()
        {
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                WebNetBiz biz = new WebNetBiz();
                Ask(biz, "CAType", AlvorioCAType.ConvertType("ZALDANIA").ToString());
                Assert.Equal("1", Ask(biz, "CAInit").body.qrstatus);

                TBFileCAQuery signed = Ask(biz, "SignData", null, new SignBean { org = "投标文件摘要" });
                string signature = signed.body.qrinfo.signatureobjects[0].signed;
                string signCert = signed.body.qrinfo.certobject.signcert;
                Assert.NotEqual("", signature);

                TBFileCAQuery verified = Ask(biz, "VerifyData", null,
                    new SignBean { org = "投标文件摘要", cert = signCert, signed = signature },
                    new SignBean { org = "投标文件摘要（改）", cert = signCert, signed = signature });
                Assert.Equal("1", verified.body.qrinfo.signatureobjects[0].desc);
                Assert.Equal("0", verified.body.qrinfo.signatureobjects[1].desc);
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        private static TBFileCAQuery Ask(WebNetBiz biz, string type, string platform = null, params SignBean[] items)
        {
            TBFileCAQuery request = new TBFileCAQuery
            {
                body = new CustomBean
                {
                    qrinfo = new QrInfo
                    {
                        qrcodetype = type,
                        platformcode = platform,
                        signatureobjects = new List<SignBean>(items),
                        ext = new Dictionary<string, string>()
                    }
                }
            };
            biz.HandleRequest(request);
            return request;
        }
    }
}
