using System;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using SoftwareUsbKey;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// 018's CertificateGateway.CaCertificateProvider3 (CA type 320), with the CertificateX
    /// USB-key stand-in holding a software certificate.
    /// </summary>
    public class CertificateGatewayDriverTests
    {
        private static CABase MakeDriver()
        {
            CABase driver = (CABase)Activator.CreateInstance(typeof(CABase).Assembly.GetType("CertificateGateway.CaCertificateProvider3", true), true);
            Assert.Equal(1, driver.CAInit(0));
            return driver;
        }

        [Fact]
        public void UnitNameWithTheLettersOuAndNoSeparatorsIsReturnedWhole()
        {
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("Southern Trading Co", "C=CN,O=Jitsurag CA,CN=Jitsurag CA");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                Assert.Equal("Southern Trading Co", MakeDriver().GetCertUnitName());
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        [Fact]
        public void SubjectKeyIdWithoutAnEncryptionCertificateIsEmpty()
        {
            SoftwareKey.Unplug();
            Assert.Equal("", MakeDriver().GetCertSKID());
        }
    }
}
