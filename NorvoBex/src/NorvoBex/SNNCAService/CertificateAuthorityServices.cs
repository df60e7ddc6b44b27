// Written for the build: the web reference SNNCAService (the SNCA certificate-authority platform's
// SOAP service, an Axis2 endpoint by the address Settings.Designer.cs gives it) that the SNNCA
// drivers call and Settings.Designer.cs names (NorvoBex_SNNCAService_CertificateAuthorityServices),
// but whose generated proxy no part holds. Only the one operation the callers use, as a
// document/literal proxy like the part's other web references: the callers read the verdict and
// its "specified" flag as two out values, the shape wsdl.exe gives an optional boolean result. The
// service's XML namespace and part names are not in the parts; "http://tempuri.org/" stands for the
// namespace, as in the part's other written proxies. Callers set Url from their appSettings.
namespace NorvoBex.SNNCAService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "CertificateAuthorityServicesSoap11Binding", Namespace = "http://tempuri.org/")]
    public class CertificateAuthorityServices : SoapHttpClientProtocol
    {
        public CertificateAuthorityServices()
        {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_SNNCAService_CertificateAuthorityServices;
        }

        [SoapDocumentMethod("urn:checkSNCAPKCS7Certificate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public void checkSNCAPKCS7Certificate([XmlElement(IsNullable = true)] string args0, [XmlElement("return")] out bool @return, [XmlIgnore] out bool returnSpecified)
        {
            object[] results = this.Invoke("checkSNCAPKCS7Certificate", new object[] { args0 });
            @return = (bool)results[0];
            returnSpecified = (bool)results[1];
        }
    }
}
