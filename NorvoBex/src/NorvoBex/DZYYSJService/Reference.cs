// Written for the build: the web reference DZYYSJService (a business-licence envelope SOAP service,
// BusinesslicEnvelopeService, at the address Settings.Designer.cs gives it as
// NorvoBex_DZYYSJService_BusinesslicEnvelopeService) that the CAType 185 driver
// CertificateClient13.CertificateAgent5 calls in GetCertEncrypt, but whose generated proxy no part
// holds. Only the one operation the caller uses (the licence's encryption certificate by licence id),
// as a document/literal proxy like the part's other web references. Neither the service's XML
// namespace nor its parameter name is in the parts: "http://tempuri.org/" and the name below stand
// for them.
namespace NorvoBex.DZYYSJService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "BusinesslicEnvelopeSoapBinding", Namespace = "http://tempuri.org/")]
    public class BusinesslicEnvelopeService : SoapHttpClientProtocol
    {
        public BusinesslicEnvelopeService()
        {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_DZYYSJService_BusinesslicEnvelopeService;
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string BusinessLicenceExportEncKey(string licenceId)
        {
            object[] results = this.Invoke("BusinessLicenceExportEncKey", new object[] { licenceId });
            return (string)results[0];
        }
    }
}
