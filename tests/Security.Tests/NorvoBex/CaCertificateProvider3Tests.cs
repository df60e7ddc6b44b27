using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>DataVerify of 018's CertificateAuthorityProvider.CaCertificateProvider3 (internal), which checks a
    /// signature with the certificate it is given, and DataVerifyOnServer of CaCertificateClient's one.</summary>
    public class CaCertificateProvider3Tests
    {
        [Fact]
        public void DataVerify_passes_a_good_signature_and_fails_changed_data()
        {
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            string signature;
            using (RSA rsa = cert.GetRSAPrivateKey())
                signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("投标文件摘要 0123"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            string publicCert = Convert.ToBase64String(cert.RawData);
            global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                typeof(global::NorvoBex.CABase).Assembly.GetType("CertificateAuthorityProvider.CaCertificateProvider3", true), true);

            Assert.Equal("验证通过", provider.DataVerify("投标文件摘要 0123", publicCert, signature, 0, "", 0, 0));
            Assert.Equal("验证失败", provider.DataVerify("投标文件摘要 0124", publicCert, signature, 0, "", 0, 0));
        }

        /// <summary>An HNCA control whose attached signature verifies and carries "投标文件摘要 0123".</summary>
        private class AttachedSignControl : AxHncaCtrlLibNYG.AxHncaCtrl
        {
            public override int SM2VerifyAttachSign(string strSignedData) { return 0; }
            public override string GetAttachedSignSource() { return "投标文件摘要 0123"; }
        }

        /// <summary>CaCertificateBridge.GmCaProvider (internal) passes an attached signature only over the text it is given.</summary>
        [Fact]
        public void GmDataVerify_fails_a_good_attached_signature_over_other_text()
        {
            global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                typeof(global::NorvoBex.CABase).Assembly.GetType("CaCertificateBridge.GmCaProvider", true), true);
            provider.GetType().GetField("CaControl").SetValue(provider, new AttachedSignControl());

            Assert.Equal("true", provider.DataVerify("投标文件摘要 0123", "", "MIIB", 0, "", 0, 0));
            Assert.Equal("false", provider.DataVerify("投标文件摘要 0124", "", "MIIB", 0, "", 0, 0));
        }

        [Fact]
        public void ServerVerifyThatReachesNoSigningServerFails()
        {
            // CA 231: "0" is a good signature on the server side; no signing server is set here.
            global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                typeof(global::NorvoBex.CABase).Assembly.GetType("CaCertificateClient.CaCertificateProvider3", true), true);

            Assert.Equal("1", provider.DataVerifyOnServer("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl"));
        }

        [Fact]
        public void CaComBridge2DoesNotPassASignatureThatNoVerifierChecked()
        {
            // CertificateAgent3.CaComBridge2 (CA 188's copy): no verifier assembly is here.
            global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                typeof(global::NorvoBex.CABase).Assembly.GetType("CertificateAgent3.CaComBridge2", true), true);

            Assert.Equal(global::StringTable.StringTable.GetString2(69826), provider.DataVerify("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
        }

        [Fact]
        public void ComCaDriverServerVerifyWithNoControlFails()
        {
            // CertificateAuthority.ComAdapters.ComCaDriver (CA 69's copy): its control is not here.
            global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                typeof(global::NorvoBex.CABase).Assembly.GetType("CertificateAuthority.ComAdapters.ComCaDriver", true), true);

            Assert.Equal(global::StringTable.StringTable.GetString2(11324), provider.DataVerifyOnServer("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl"));
        }

        [Fact]
        public void CryptoKitServerVerifyWithNoServerSetFails()
        {
            // The copies for CA 226 (CryptoKitBridge) and CA 239 (CryptoKitLysCa): no verify address is set here.
            foreach (string type in new[] { "CryptoKitBridge.CryptoKitCertProvider", "CryptoKitLysCa.CryptoKitLysCaProvider" })
            {
                global::NorvoBex.CABase provider = (global::NorvoBex.CABase)Activator.CreateInstance(
                    typeof(global::NorvoBex.CABase).Assembly.GetType(type, true), true);

                Assert.Equal(global::StringTable.StringTable.GetString2(11324), provider.DataVerifyOnServer("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl"));
            }
        }
    }
}
