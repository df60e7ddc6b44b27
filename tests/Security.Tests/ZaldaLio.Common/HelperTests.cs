using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZaldaLio.Common;
using ZaldaLio.Common.Ztb;

namespace Security.Tests.ZaldaLioCommon
{
    [Collection("ZaldaLio.Common")]
    public class HelperTests
    {
        public HelperTests()
        {
            TestSupport.UseClientConfiguration();
        }

        [Fact]
        public void AppSetting_SaveThenRead_RoundTripsTheIniOptionsAndKeepsLogUrlEncrypted()
        {
            string ini = Path.Combine(Path.GetTempPath(), "zl_settings_" + Guid.NewGuid().ToString("N") + ".ini");
            string old = AppSetting.IniFileName;
            try
            {
                AppSetting.IniFileName = ini;
                AppSetting.SysOption = new AppSetting.SystemOption
                {
                    IsOnlyRun = "1", IsAutoUpdate = "0", UpdateTime = "08:30", LogUrl = "http://127.0.0.1/log",
                    EMail = "a@b.c", Version = "5.2.1", ServerUrl = "http://127.0.0.1/srv", LastUpdateTime = "2026-01-02"
                };
                AppSetting.Save();

                // LogUrl is stored encrypted, never as plain text.
                Assert.Equal(MD5.Secret("http://127.0.0.1/log"), Utils.IniRead("SysOption", "LogUrl", ini));
                Assert.DoesNotContain("http://127.0.0.1/log", File.ReadAllText(ini, Encoding.Default));

                AppSetting.SysOption = default(AppSetting.SystemOption);
                AppSetting.Read();
                Assert.Equal("http://127.0.0.1/log", AppSetting.SysOption.LogUrl);
                Assert.Equal("5.2.1", AppSetting.SysOption.Version);
                Assert.Equal("08:30", AppSetting.SysOption.UpdateTime);
                Assert.Equal("", AppSetting.SysOption.UpdateDownUrl);
            }
            finally
            {
                AppSetting.IniFileName = old;
                File.Delete(ini);
            }
        }

        [Fact]
        public void AppSetting_SetStyleThenGetStyle_RestoresNamedColours()
        {
            string ini = Path.Combine(Path.GetTempPath(), "zl_style_" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                AppSetting.SkinStyle.SkinName = "Blue";
                AppSetting.SkinStyle.BackColor = System.Drawing.Color.Navy;
                AppSetting.SkinStyle.ForeCoor = System.Drawing.Color.Gold;
                AppSetting.SetStyle(ini, "Main");
                AppSetting.SkinStyle.BackColor = System.Drawing.Color.Empty;
                AppSetting.SkinStyle.ForeCoor = System.Drawing.Color.Empty;

                AppSetting.GetStyle(ini, "Main");

                Assert.Equal("Blue", AppSetting.SkinStyle.SkinName);
                Assert.Equal(System.Drawing.Color.Navy.ToArgb(), AppSetting.SkinStyle.BackColor.ToArgb());
                Assert.Equal(System.Drawing.Color.Gold.ToArgb(), AppSetting.SkinStyle.ForeCoor.ToArgb());
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void AppSetting_CheckVersion_ComparesPartByPart()
        {
            Assert.True(AppSetting.CheckVersion("5.2.1", "5.1.9"));
            Assert.False(AppSetting.CheckVersion("5.1.9", "5.1.9"));
            Assert.False(AppSetting.CheckVersion("1.2.10", "1.3.0"));
        }

        [Fact]
        public void Trip3DES_EncryptThenDecrypt_GivesBackTheText_AndAnotherKeyDoesNot()
        {
            var des = new Trip3DES();
            string cipher = des.EncryptString("投标文件 bid-42", "SkinName");
            Assert.NotEqual("投标文件 bid-42", cipher);
            Assert.Equal("投标文件 bid-42", des.DecryptString(cipher, "SkinName"));
            Assert.NotEqual("投标文件 bid-42", SafeDecrypt(des, cipher, "OtherKey"));
        }

        [Fact]
        public void CryptData_EncodeJsonThenDecodeJson_GivesBackTheText_ThroughThe3DesFallback()
        {
            // IsEncrypt is not "1" here: EncodeJson writes plain 3DES text, which DecodeJson reads
            // when the value is no JSON parameter object.
            string sent = CryptData.EncodeJson("{\"bid\":\"42\"}", "SkinName");
            Assert.Equal("{\"bid\":\"42\"}", CryptData.DecodeJson(sent, "SkinName"));
        }

        private static string SafeDecrypt(Trip3DES des, string cipher, string key)
        {
            try { return des.DecryptString(cipher, key); } catch (Exception ex) { return ex.GetType().Name; }
        }

        [Fact]
        public void MD5_SecretThenDeSecret_RoundTrips_AndEncryIsThreeDesUnderTheKeyGuidDigest()
        {
            Assert.Equal("ftp://127.0.0.1/a b", MD5.DeSecret(MD5.Secret("ftp://127.0.0.1/a b")));

            string guid = "7c9e6679-7425-40de-944b-e07fc1f90ae7";
            string enc = MD5.Encry("payload", guid, DateTime.Now);
            // Decrypt with the key Encry derives: the hex MD5 of the key guid read as base64.
            var md5 = System.Security.Cryptography.MD5.Create();
            var hex = new StringBuilder();
            foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(guid))) hex.Append(b.ToString("x2"));
            var tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider
            {
                Key = Convert.FromBase64String(hex.ToString()),
                Mode = System.Security.Cryptography.CipherMode.ECB,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7
            };
            byte[] c = Convert.FromBase64String(enc);
            byte[] plain = tdes.CreateDecryptor().TransformFinalBlock(c, 0, c.Length);
            Assert.Equal("payload", Encoding.UTF8.GetString(plain));
        }

        [Fact]
        public void VaildateHelper_ZBGuid_IsDoubleSha1OfSignatureSectionAndSoftName()
        {
            string guid = VaildateHelper.GetZBFileZBGuid("BD-001", "SIG");
            var sha = System.Security.Cryptography.SHA1.Create();
            byte[] once = sha.ComputeHash(Encoding.Default.GetBytes("SIG|BD-001|" + VaildateHelper.SOFTNAME + "|GUID"));
            Assert.Equal(BitConverter.ToString(sha.ComputeHash(once)), guid);
            Assert.NotEqual(guid, VaildateHelper.GetZBFileZBGuid("SIG", "BD-001"));
        }

        [Fact]
        public void XmlHelper_ReadsAttributesNodesAndDataSets()
        {
            XmlDocument doc = XmlHelper.StringToXml("<root><menu ModuleName=\"首页\"/><a><b>v1</b></a></root>");
            Assert.Equal("首页", XmlHelper.getXmlAttribute(doc.SelectSingleNode("//menu"), "ModuleName"));
            Assert.Equal("", XmlHelper.getXmlAttribute(doc.SelectSingleNode("//menu"), "Missing"));
            Assert.True(XmlHelper.ExistsNode(doc, "/root/a/b"));
            Assert.False(XmlHelper.ExistsNode(doc, "/root/x"));
            Assert.Equal("v1", XmlHelper.SelectNodeValue(doc, "/root/a/b"));

            var ds = XmlHelper.XmlStringToDataSet("<rows><row><id>1</id><name>n1</name></row><row><id>2</id><name>n2</name></row></rows>");
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal("n2", ds.Tables[0].Rows[1]["name"]);
        }

        [Fact]
        public void Ini_SetRemoveAndRead_OnTheFileTheHomeWindowKeepsItsSkinIn()
        {
            string path = Path.Combine(Path.GetTempPath(), "zl_ini_" + Guid.NewGuid().ToString("N") + ".Config");
            try
            {
                File.WriteAllText(path, "");
                var ini = new Ini(path);
                ini.SetValue("LOGON_INFORMATION", "SkinName", "Gray");
                ini.SetValue("LOGON_INFORMATION", "User", "u1");
                Assert.Equal("Gray", new Ini(path).GetValue("LOGON_INFORMATION", "SkinName", ""));
                ini.RemoveEntry("LOGON_INFORMATION", "SkinName");
                Assert.Equal("", new Ini(path).GetValue("LOGON_INFORMATION", "SkinName", ""));
                Assert.Equal("u1", Utils.IniRead("LOGON_INFORMATION", "User", path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Update_SaveFile_WritesSiteUrlAndAppNameToUpdateIni_AndTheUpdateAddressesComeFromTheSetting()
        {
            Assert.Equal("http://127.0.0.1:18803/Update/version.xml", AppSetting.UpdateXml);
            Assert.Equal("http://127.0.0.1:18803/Update/AutoUpdate/" + Path.GetFileName(Application.ExecutablePath), AppSetting.UpdateDownPath);

            string ini = Application.StartupPath + "\\update.ini";
            ZaldaLio.Common.Update.Update.SaveFile(new ZaldaLio.Common.Update.Install
            {
                SiteUrl = "http://127.0.0.1:9/site", Appname = "TorveRex.exe", FileTxt = "x", Isopenurl = "1"
            });
            try
            {
                Assert.Equal("http://127.0.0.1:9/site", Utils.IniRead("data", "siteUrl", ini));
                Assert.Equal("TorveRex.exe", Utils.IniRead("data", "appname", ini));
                Assert.Equal("", Utils.IniRead("data", "FileTxt", ini));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void PostWeb_PostsTheFormFields_AndRequestWeb_DownloadsTheBody()
        {
            int port = TestSupport.FreePort();
            using (TestSupport.Serve(port, (req, body) =>
                req.HttpMethod == "POST" ? "echo:" + HttpUtility.UrlDecode(body) : "file:" + req.Url.AbsolutePath, "text/plain"))
            {
                var param = new Hashtable { { "user", "u1" } };
                string answer = ZaldaLio.Common.Web.PostWeb.PostAndGetResult("http://127.0.0.1:" + port + "/post", param);
                Assert.Equal("echo:user=u1", answer);

                var web = new ZaldaLio.Common.Web.RequestWeb("http://127.0.0.1:" + port + "/version.xml");
                using (var r = new StreamReader(web.WebStream))
                    Assert.Equal("file:/version.xml", r.ReadToEnd());
            }
        }

        [Fact]
        public void PostWeb_ReturnsTheErrorMessage_WhenNothingListens()
        {
            int port = TestSupport.FreePort();
            string answer = ZaldaLio.Common.Web.PostWeb.PostAndGetResult("http://127.0.0.1:" + port + "/post", new Hashtable());
            Assert.False(string.IsNullOrEmpty(answer));
            Assert.DoesNotContain("echo", answer);
        }
    }
}
