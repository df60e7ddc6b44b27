using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NorvoBex;
using SoftwareUsbKey;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// CAInit by CA name through the factory picks each CA's readable driver, which
    /// finds no certificate without a key and reads the software key's certificate when one is in.
    /// </summary>
    public class DriverFactoryTests
    {
        [Fact]
        public void ReadableDriversAnswerWithoutAKeyAndWithASoftwareKey()
        {
            // CertificateLib (ZALDANIA, TELVERIA, XJJYCA, SOLSANIA) and NetONEX (GZNCA) drivers.
            string[][] cas =
            {
                new[] { "ZALDANIA", "NorvoBex.ZALDANIA.ZALDANIAImp" },
                new[] { "TELVERIA", "NorvoBex.TELVERIA.TELVERIAImp" },
                new[] { "XJJYCA", "NorvoBex.XJJYCA.XJJYCAImp" },
                new[] { "SOLSANIA", "NorvoBex.SOLSANIA.SOLSANIAImp" },
                new[] { "GZNCA", "NorvoBex.GZNCA.GZNCAImp" },
            };
            SoftwareKey.Unplug();
            foreach (string[] ca in cas)
            {
                Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType(ca[0])));
                Assert.Equal(ca[1], AlvoRioCA.cABase.GetType().FullName);
                Assert.Equal(0, AlvoRioCA.EpCertInit(1, "", ""));
                Assert.Equal("", AlvoRioCA.GetCertSN());
            }

            // SOLSANIA takes only certificates of the issuers it lists (CFCA OCA1 among them).
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位", "C=CN,O=CFCA OCA1");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                foreach (string[] ca in cas)
                {
                    Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType(ca[0])));
                    Assert.Equal(1, AlvoRioCA.EpCertInit(1, "", ""));
                    Assert.Equal(cert.SerialNumber, AlvoRioCA.GetCertSN());
                    Assert.Equal("测试投标单位", AlvoRioCA.GetCertUnitName());
                }
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }


        [Fact]
        public void NetOnexDriverVerifiesAndOpensEnvelopesOnBase64Data()
        {
            // NetONEX takes the signed and the sealed data as Base64 (GZNCA encodes it with Base64XClass).
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            string certFile = Path.GetTempFileName();
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType("GZNCA")));
                Assert.Equal(1, AlvoRioCA.EpCertInit(1, "", ""));
                string publicCert = AlvoRioCA.GetCertConext();
                string signature;
                using (RSA rsa = cert.GetRSAPrivateKey())
                    signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("投标文件摘要"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
                Assert.Equal("1", AlvoRioCA.EpDataVerify("投标文件摘要", publicCert, signature, 0, "", 8888, 0));
                Assert.Equal("0", AlvoRioCA.EpDataVerify("投标文件摘要2", publicCert, signature, 0, "", 8888, 0));

                // Sealed for the certificate in a file (the key's own path asks for the PIN in a window).
                File.WriteAllText(certFile, "-----BEGIN CERTIFICATE-----\r\n" + publicCert + "\r\n-----END CERTIFICATE-----\r\n");
                string envelope = AlvoRioCA.GetEncryptSK("0f3c9a 密钥", certFile);
                Assert.NotEqual("", envelope);
                Assert.Equal("0f3c9a 密钥", AlvoRioCA.GetDecryptSK(envelope));
            }
            finally
            {
                SoftwareKey.Unplug();
                File.Delete(certFile);
            }
        }
    }
}
