using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NorvoBex;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using SoftwareUsbKey;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// A readable driver chosen by CA name through AlvoRioCA, with the CertificateX
    /// USB-key stand-in holding a software certificate.
    /// </summary>
    public class SoftwareKeyDriverTests
    {
        /// <summary>A certificate with its RSA private key, as a software key holds it (made with
        /// BouncyCastle: Mono has no CertificateRequest).</summary>
        internal static X509Certificate2 MakeKeyCertificate(string unitName, string issuer = null)
        {
            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            Org.BouncyCastle.Asn1.X509.X509Name name = new X509Name("C=CN,O=" + unitName + ",OU=91320000TEST0001,CN=" + unitName);
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, random));
            generator.SetIssuerDN(issuer == null ? name : new Org.BouncyCastle.Asn1.X509.X509Name(issuer));
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.Date.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.Date.AddYears(1));
            generator.SetPublicKey(pair.Public);
            generator.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
            Org.BouncyCastle.X509.X509Certificate made = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(made) });
            using (MemoryStream pfx = new MemoryStream())
            {
                store.Save(pfx, "pfx".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "pfx", X509KeyStorageFlags.Exportable);
            }
        }

        [Fact]
        public void DriverChosenByCaNameReadsTheKeysCertificateSignsAndVerifies()
        {
            X509Certificate2 cert = MakeKeyCertificate("测试投标单位");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType("ZALDANIA")));
                Assert.Equal("NorvoBex.ZALDANIA.ZALDANIAImp", AlvoRioCA.cABase.GetType().FullName);
                Assert.Equal(1, AlvoRioCA.EpCertInit(1, "", ""));

                Assert.Equal(cert.SerialNumber, AlvoRioCA.GetCertSN());
                Assert.Equal("C=CN, O=测试投标单位, OU=91320000TEST0001, CN=测试投标单位", AlvoRioCA.GetCertDN(""));
                Assert.Equal("测试投标单位", AlvoRioCA.GetCertUnitName());
                Assert.Equal(cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"), AlvoRioCA.GetCertValidDate());
                string publicCert = AlvoRioCA.GetCertConext();
                Assert.Equal(Convert.ToBase64String(cert.RawData), publicCert);

                string signature = AlvoRioCA.EpSignData("投标文件摘要 0123", 0);
                Assert.NotEqual("", signature);
                Assert.Equal("1", AlvoRioCA.EpDataVerify("投标文件摘要 0123", publicCert, signature, 0, "", 8888, 0));
                Assert.Equal("0", AlvoRioCA.EpDataVerify("投标文件摘要 0124", publicCert, signature, 0, "", 8888, 0));
                byte[] changed = Convert.FromBase64String(signature);
                changed[10] ^= 0x01;
                Assert.Equal("0", AlvoRioCA.EpDataVerify("投标文件摘要 0123", publicCert, Convert.ToBase64String(changed), 0, "", 8888, 0));

                // The driver's key envelope: sealed for the key's certificate, opened with its private key.
                string envelope = AlvoRioCA.GetEncryptSK("0f3c9a", "");
                Assert.Equal("0f3c9a", AlvoRioCA.GetDecryptSK(envelope));
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        [Theory]
        [InlineData("CertificateBridge38.CertificateProvider13", "C=CN,O=XSST CA,CN=XSST CA", 296, 0)]
        [InlineData("CertificateAuthority.CertificateAuthorityProvider2", "C=CN,O=HEBCA CA All CA", 0, 1)]
        [InlineData("NorvoBex.DRALAVEX.DRALAVEXImp", "C=CN,O=CFCA OCA1", 279, 1)]
        public void VerifyingAnotherSignersCertificateKeepsTheKeysOwnCertificate(string driverType, string issuer, int caType, int certInitArea)
        {
            X509Certificate2 own = MakeKeyCertificate("本单位", issuer);
            X509Certificate2 other = MakeKeyCertificate("他单位", issuer);
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType(driverType, true), true);
            SoftwareKey.PlugIn(own, "123456");
            try
            {
                Assert.Equal(1, driver.CAInit(caType));
                Assert.Equal(1, driver.CertInit(certInitArea, "", ""));
                Assert.Equal(own.SerialNumber, driver.GetCertSN());

                driver.DataVerify("原文", Convert.ToBase64String(other.RawData), "c2lnbmF0dXJl", 0, "", 0, 0);

                Assert.Equal(own.SerialNumber, driver.GetCertSN());
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        [Theory]
        [InlineData("NorvoBex.TELMEZO.TELMEZOImp", "C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA", 171, 1)]
        [InlineData("NorvoBex.CJEPHTCA.CJEPHTCAImp", "C=CN,O=CFCA OCA1", 281, 1)]
        [InlineData("NorvoBex.XYZCCA.XYZCCAImp", null, 217, 0)]
        public void AnotherSignersSignatureVerifiesWithTheGivenCertificate(string driverType, string issuer, int caType, int certInitArea)
        {
            X509Certificate2 own = MakeKeyCertificate("本单位", issuer);
            X509Certificate2 other = MakeKeyCertificate("他单位", issuer);
            string signature;
            using (RSA rsa = other.GetRSAPrivateKey())
                signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("投标文件摘要"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType(driverType, true), true);
            SoftwareKey.PlugIn(own, "123456");
            try
            {
                Assert.Equal(1, driver.CAInit(caType));
                Assert.Equal(1, driver.CertInit(certInitArea, "", ""));

                Assert.Equal("1", driver.DataVerify("投标文件摘要", Convert.ToBase64String(other.RawData), signature, 0, "", 0, 0));
                Assert.Equal("0", driver.DataVerify("投标文件摘要 1", Convert.ToBase64String(other.RawData), signature, 0, "", 0, 0));
                Assert.Equal(own.SerialNumber, driver.GetCertSN());
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        /// <summary>A PKCS#7 signature of the text by the key's certificate, the text inside it or not.</summary>
        private static byte[] SignPkcs7(X509Certificate2 signer, string text, bool attached)
        {
            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            Org.BouncyCastle.X509.X509Certificate signerCert = DotNetUtilities.FromX509Certificate(signer);
            generator.AddSigner(DotNetUtilities.GetKeyPair(signer.PrivateKey).Private, signerCert, CmsSignedGenerator.DigestSha256);
            generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { signerCert })));
            return generator.Generate(new CmsProcessableByteArray(Encoding.UTF8.GetBytes(text)), attached).GetEncoded();
        }

        [Fact]
        public void ServerVerifyOfAPkcs7SignatureChecksTheGivenSignersCertificate()
        {
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            X509Certificate2 other = MakeKeyCertificate("他单位");
            string p7 = Convert.ToBase64String(SignPkcs7(signer, "投标文件摘要", false));

            // GFACA (CA type 58): "0" is a good signature on the server side.
            Assert.Equal("0", AlvoRioCA.EpDataVerify(58, "投标文件摘要", Convert.ToBase64String(signer.RawData), p7));
            Assert.Equal("1", AlvoRioCA.EpDataVerify(58, "投标文件摘要", Convert.ToBase64String(other.RawData), p7));
            Assert.Equal("1", AlvoRioCA.EpDataVerify(58, "投标文件摘要 1", Convert.ToBase64String(signer.RawData), p7));
        }

        [Fact]
        public void ServerVerifyDoesNotTrustACertificateThatOnlyNamesTheTrustedIssuer()
        {
            // VALMENEX (CA type 290) answers "0" at once for certificates of CFCA Operation CA2. This one
            // only carries that issuer name and is signed by its own key, as is the signature.
            X509Certificate2 forged = MakeKeyCertificate("他单位", "C=CN,O=CFCA Operation CA2");
            string pem = "-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(forged.RawData) + "\r\n-----END CERTIFICATE-----";
            string ds = Convert.ToBase64String(((RSA)forged.PrivateKey).SignData(Encoding.UTF8.GetBytes("投标文件摘要"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

            Assert.Equal("1", AlvoRioCA.EpDataVerify(290, "投标文件摘要", pem, ds));
        }

        [Fact]
        public void DefaultCertProviderPassesAnAttachedSignatureThatVerifies()
        {
            // CA 192's copy: locally "1" is a good signature, "" any other.
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            byte[] p7 = SignPkcs7(signer, "投标文件摘要", true);
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateAdapter6.DefaultCertProvider", true), true);

            Assert.Equal("1", driver.DataVerify("投标文件摘要", "", Convert.ToBase64String(p7), 0, "", 0, 0));
            p7[p7.Length - 1] ^= 1;
            Assert.Equal("", driver.DataVerify("投标文件摘要", "", Convert.ToBase64String(p7), 0, "", 0, 0));
        }

        [Fact]
        public void CaProviderPassesAGoodSignatureOnTheServerSide()
        {
            // CertificateAuthority.CaProvider answers "0000" for a good signature and "0005" for any other.
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string pem = "-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(signer.RawData) + "\r\n-----END CERTIFICATE-----";
            string ds = Convert.ToBase64String(((RSA)signer.PrivateKey).SignData(Encoding.UTF8.GetBytes("投标文件摘要"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateAuthority.CaProvider", true), true);

            Assert.Equal("0000", driver.DataVerifyOnServer("投标文件摘要", pem, ds));
            Assert.Equal("0005", driver.DataVerifyOnServer("投标文件摘要 1", pem, ds));
        }

        [Fact]
        public void HebcaCertProviderAnswersVerifyWithTheContractsCodes()
        {
            // CA 66's copy: on the server side "0" is a good signature and "1" any other.
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string cert = Convert.ToBase64String(signer.RawData);
            string ds = Convert.ToBase64String(((RSA)signer.PrivateKey).SignData(Encoding.ASCII.GetBytes("0123abcd"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CaProviders.HebcaCertProvider", true), true);

            Assert.Equal("0", driver.DataVerifyOnServer("0123abcd", cert, ds));
            Assert.Equal("1", driver.DataVerifyOnServer("0123abce", cert, ds));
            // Locally "1" is a good signature; with no control to check it, the answer is "0".
            Assert.Equal("0", driver.DataVerify("0123abcd", cert, ds, 0, "", 0, 0));
        }

        /// <summary>A key's certificate object whose VerifyMessage answers "1" for the signature "c2lnbmF0dXJl" over "0123abcd".</summary>
        public class VerifyingCertObject
        {
            public string VerifyMessage(string signature, string text) { return signature == "c2lnbmF0dXJl" && text == "0123abcd" ? "1" : "0"; }
        }

        [Fact]
        public void CertificateDeviceAnswersVerifyWithTheContractsCodes()
        {
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("Certificates2.CertificateDevice", true), true);

            // No key opened: neither check can be made.
            Assert.Equal("0", driver.DataVerify("0123abcd", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
            Assert.Equal("1", driver.DataVerifyOnServer("0123abcd", "Y2VydA==", "c2lnbmF0dXJl"));
            driver.GetType().GetField("SignObj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(driver, new VerifyingCertObject());
            Assert.Equal("1", driver.DataVerify("0123abcd", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
            Assert.Equal("0", driver.DataVerify("0123abce", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
        }

        [Fact]
        public void CertificateAuthorityBridgeAnswersAServerVerifyItCouldNotRunAsFailed()
        {
            // CA 334's copy of ALDARENImp: locally its success answer is a good signature, on the server
            // side it is any other ("0" good, "1" other there). With no control here neither check runs.
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateAuthorityBridge.ComCertificateProvider", true), true);

            Assert.Equal(ResourceStrings.StringLookup.GetString(70514), driver.DataVerify("0123abcd", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
            Assert.Equal(ResourceStrings.StringLookup.GetString(11968), driver.DataVerifyOnServer("0123abcd", "Y2VydA==", "c2lnbmF0dXJl"));
        }

        [Fact]
        public void CertSignPluginDoesNotPassASignatureItDoesNotCheck()
        {
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertSigning.CertSignPlugin", true), true);

            Assert.Equal("ERROR", driver.DataVerify("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
        }

        [Fact]
        public void CloudSignDeviceDoesNotPassASignatureItDoesNotCheck()
        {
            // CA 314 signs through its server and has no call that checks a signature.
            CABase driver = AlvoRioCA.GetCAInstance(314);

            Assert.Equal("false", driver.DataVerify("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl", 0, "", 0, 0));
        }

        [Fact]
        public void EncryptingForACertificateFileKeepsTheKeysOwnEncryptionCertificate()
        {
            X509Certificate2 own = MakeKeyCertificate("本单位", "C=CN,O=HEBCA CA All CA");
            X509Certificate2 other = MakeKeyCertificate("他单位", "C=CN,O=HEBCA CA All CA");
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateAuthority.CertificateAuthorityProvider2", true), true);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer");
            File.WriteAllText(path, "-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(other.RawData) + "\r\n-----END CERTIFICATE-----\r\n");
            SoftwareKey.PlugIn(own, "123456");
            try
            {
                Assert.Equal(1, driver.CAInit(0));
                Assert.Equal(1, driver.CertInit(1, "", ""));

                Assert.NotEqual("", driver.GetEncryptSK("0f3c9a", path));
                Assert.Equal(Convert.ToBase64String(own.RawData), driver.GetCertEncrypt());
            }
            finally
            {
                SoftwareKey.Unplug();
                File.Delete(path);
            }
        }

        /// <summary>A CryptoAgent control whose VerifyMsgSignaturePKCS7Detached checks a detached PKCS#7 signature (Base64) over the text.</summary>
        public class DetachedVerifyingAgent
        {
            public string GetSignCertInfo(string item) { return "RSA"; }

            public bool VerifyMsgSignaturePKCS7Detached(string signature, string certType, string text)
            {
                try
                {
                    System.Security.Cryptography.Pkcs.SignedCms cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(Encoding.UTF8.GetBytes(text)), true);
                    cms.Decode(Convert.FromBase64String(signature));
                    cms.CheckSignature(true);
                    return true;
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
        }

        [Fact]
        public void CryptoAgentDriverVerifiesADetachedSignatureAgainstTheData()
        {
            // The driver signs detached (SignMsgPKCS7 with false); locally "1" is a good signature, on the server side "0".
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string cert = Convert.ToBase64String(signer.RawData);
            string p7 = Convert.ToBase64String(SignPkcs7(signer, "投标文件摘要", false));
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("NorvoBex.BRIREREN.BRIRERENImp", true), true);
            driver.GetType().GetField("CryptoAgent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(driver, new DetachedVerifyingAgent());

            Assert.Equal("1", driver.DataVerify("投标文件摘要", cert, p7, 0, "", 0, 0));
            Assert.Equal("0", driver.DataVerify("投标文件摘要 1", cert, p7, 0, "", 0, 0));
            Assert.Equal("0", driver.DataVerifyOnServer("投标文件摘要", cert, p7));
            Assert.Equal("1", driver.DataVerifyOnServer("投标文件摘要 1", cert, p7));
        }

        [Fact]
        public void ServerVerifyThatCannotReachTheVerifyServerFails()
        {
            // CA 134 posts the signature to the CAVerifyURL server; "0" is a good signature on the server side.
            CABase driver = AlvoRioCA.GetCAInstance(134);
            Security.Tests.ZaldaLioCommon.TestSupport.UseClientConfiguration();
            Security.Tests.ZaldaLioCommon.HomeBaseTests.SetAppSetting("CAVerifyURL", "http://127.0.0.1:" + Security.Tests.ZaldaLioCommon.TestSupport.FreePort() + "/verify");
            try
            {
                Assert.Equal("1", driver.DataVerifyOnServer("投标文件摘要", "Y2VydA==", "c2lnbmF0dXJl"));
            }
            finally
            {
                Security.Tests.ZaldaLioCommon.HomeBaseTests.SetAppSetting("CAVerifyURL", null);
            }
        }

        /// <summary>A GDCA control whose GDCA_Pkcs7Verify gives back the Base64 of "0123abcd" for the signature "c2lnbmF0dXJl".</summary>
        public class VerifyingGdcaObject
        {
            public string GDCA_Pkcs7Verify(string cert, string signature) { return signature == "c2lnbmF0dXJl" ? "MDEyM2FiY2Q=" : ""; }
            public string GDCA_Base64Decode(string data) { return Encoding.ASCII.GetString(Convert.FromBase64String(data)); }
        }

        [Fact]
        public void GzscaDriverVerifiesOnTheServerWithTheGdcaControl()
        {
            // GZSCCA's driver uses the GDCA control of its base LANLEDORImp: "0" a good signature, "1" any other.
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("NorvoBex.GZSCCA.GZSCCAImp", true), true);
            typeof(CABase).Assembly.GetType("NorvoBex.LANLEDOR.LANLEDORImp", true).GetField("GDCACom", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(driver, new VerifyingGdcaObject());

            Assert.Equal("0", driver.DataVerifyOnServer("0123abcd", "Y2VydA==", "c2lnbmF0dXJl"));
            Assert.Equal("1", driver.DataVerifyOnServer("0123abce", "Y2VydA==", "c2lnbmF0dXJl"));
        }

        [Fact]
        public void JssgxncaDriverDoesNotPassAnEmptySignatureOnTheServerSide()
        {
            // On the server side "0" is a good signature and "1" any other.
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("NorvoBex.JSSGXNCA.JSSGXNCAImp", true), true);

            Assert.Equal("1", driver.DataVerifyOnServer("投标文件摘要", "Y2VydA==", ""));
        }

        /// <summary>A NETCA utility control whose signed-data object checks a PKCS#7 signature (the text inside it or not).</summary>
        public class NetcaUtilObject
        {
            public byte[] Encode(string text, int codePage) { return Encoding.UTF8.GetBytes(text); }
            public byte[] Base64Decode(string data, int flag) { return Convert.FromBase64String(data); }
            public NetcaSignedData CreateSignedDataObject() { return new NetcaSignedData(); }
            public bool ByteArrayCompare(byte[] a, byte[] b) { return b != null && Convert.ToBase64String(a) == Convert.ToBase64String(b); }
        }

        public class NetcaSignedData
        {
            public void SetVerifyValidity(bool check) { }
            public bool IsDetachedSign(byte[] signature) { System.Security.Cryptography.Pkcs.SignedCms cms = new System.Security.Cryptography.Pkcs.SignedCms(); cms.Decode(signature); return cms.ContentInfo.Content.Length == 0; }
            public byte[] Verify(byte[] signature, bool flag)
            {
                System.Security.Cryptography.Pkcs.SignedCms cms = new System.Security.Cryptography.Pkcs.SignedCms();
                cms.Decode(signature);
                cms.CheckSignature(true);
                return cms.ContentInfo.Content;
            }
        }

        [Fact]
        public void NetcaDriversPassOnlyASignatureByTheGivenCertificate()
        {
            // NETCA signs with the text inside; locally "1" is a good signature, on the server side "0".
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string cert = Convert.ToBase64String(signer.RawData);
            string other = Convert.ToBase64String(MakeKeyCertificate("他单位").RawData);
            string p7 = Convert.ToBase64String(SignPkcs7(signer, "投标文件摘要", true));
            foreach (string name in new[] { "NorvoBex.NETNGDCA.NETNGDCAImp", "NorvoBex.NewNETCA.NewNETCAImp", "NorvoBex.ZTJCA.ZTJCAImp" })
            {
                CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType(name, true), true);
                driver.GetType().GetField("NETUtilObj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(driver, new NetcaUtilObject());

                Assert.Equal("1", driver.DataVerify("投标文件摘要", cert, p7, 0, "", 0, 0));
                Assert.Equal("0", driver.DataVerify("投标文件摘要", other, p7, 0, "", 0, 0));
                Assert.Equal("0", driver.DataVerifyOnServer("投标文件摘要", cert, p7));
                Assert.Equal("1", driver.DataVerifyOnServer("投标文件摘要", other, p7));
                Assert.Equal("1", driver.DataVerifyOnServer("投标文件摘要 1", cert, p7));
            }
            // The signer check reads NETCA's own SM2 sample signature too.
            System.Collections.Generic.Dictionary<string, string> sample = ((CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("NorvoBex.NETNGDCA.NETNGDCAImp", true), true)).T_SignInfo();
            Assert.True((bool)typeof(CABase).Assembly.GetType("NorvoBex.CommonCA", true).GetMethod("IsSignedBy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { sample["数据签名值"], sample["数据公钥"] }));
        }

        [Fact]
        public void NetcaPkiDriverDoesNotPassASignatureByAnotherCertificate()
        {
            // CA 289 and its copy: locally the first code is a good signature and the second any other; on the server side the other way round.
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string cert = Convert.ToBase64String(signer.RawData), other = Convert.ToBase64String(MakeKeyCertificate("他单位").RawData);
            string p7 = Convert.ToBase64String(SignPkcs7(signer, "投标文件摘要", false));
            CABase copy = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateAuthority.Plugin.CertificateAuthorityProvider2", true), true);
            foreach (Tuple<CABase, string, string> d in new[] { Tuple.Create(AlvoRioCA.GetCAInstance(289), "1", "0"),
                Tuple.Create(copy, global::StringTable.StringTable.GetString2(11324), global::StringTable.StringTable.GetString2(69826)) })
            {
                Assert.Equal(d.Item2, d.Item1.DataVerify("投标文件摘要", cert, p7, 0, "", 0, 0));
                Assert.Equal(d.Item3, d.Item1.DataVerify("投标文件摘要", other, p7, 0, "", 0, 0));
                Assert.Equal(d.Item3, d.Item1.DataVerifyOnServer("投标文件摘要", cert, p7));
                Assert.Equal(d.Item2, d.Item1.DataVerifyOnServer("投标文件摘要", other, p7));
            }
        }

        [Fact]
        public void TopesaDriverPassesOnlyASignatureByTheGivenCertificate()
        {
            // SCESACA (CA type 229) signs attached with the topesa library; locally "1" is a good signature.
            X509Certificate2 signer = MakeKeyCertificate("本单位");
            string other = Convert.ToBase64String(MakeKeyCertificate("他单位").RawData);
            string p7 = Convert.ToBase64String(SignPkcs7(signer, "投标文件摘要", true));
            System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            CABase driver = AlvoRioCA.GetCAInstance(229);
            driver.GetType().GetField("type_Pkcs7", field).SetValue(driver, typeof(topesa.topesa.Pkcs7));
            driver.GetType().GetField("type_Certificate", field).SetValue(driver, typeof(topesa.topesa.Certificate));

            Assert.Equal("1", driver.DataVerify("投标文件摘要", Convert.ToBase64String(signer.RawData), p7, 0, "", 0, 0));
            Assert.Equal("0", driver.DataVerify("投标文件摘要", other, p7, 0, "", 0, 0));
        }

        /// <summary>A BJCA SecXV4Net object whose VerifySignedDataAndCert gives 0 for the signature "c2lnbmF0dXJl" over "0123abcd", 1 for any other, and throws for a certificate it cannot read.</summary>
        public class VerifyingSecX4NetObject
        {
            public int VerifySignedDataAndCert(string cert, string data, string signature)
            {
                if (cert != "Y2VydA==") throw new ArgumentException("cert");
                return data == "0123abcd" && signature == "c2lnbmF0dXJl" ? 0 : 1;
            }
        }

        [Fact]
        public void TaldaroDriverVerifiesOnTheServerWithItsBasesVerifier()
        {
            // TALDARO (CA 144) verifies through its base ALVOLIXImp's SecXV4Net object: "0" a good signature, "1" any other or an error.
            CABase driver = AlvoRioCA.GetCAInstance(144);
            typeof(CABase).Assembly.GetType("NorvoBex.ALVOLIX.ALVOLIXImp", true).GetField("oSeccom4Net", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(driver, new VerifyingSecX4NetObject());

            Assert.Equal("0", driver.DataVerifyOnServer("0123abcd", "Y2VydA==", "c2lnbmF0dXJl"));
            Assert.Equal("1", driver.DataVerifyOnServer("0123abce", "Y2VydA==", "c2lnbmF0dXJl"));
            Assert.Equal("1", driver.DataVerifyOnServer("0123abcd", "", "c2lnbmF0dXJl"));
        }
    }
}
