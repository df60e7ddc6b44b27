// Written for the build: the web reference PHIDService (the business-licence envelope SOAP service,
// BusinesslicEnvelopeService) that DZYYCAImp and ComCertificate.ComCertificateProvider call in
// DecryptDataOnServer and Settings.Designer.cs names (NorvoBex_PHIDService_BusinesslicEnvelopeService),
// but whose generated proxy no part holds. Only the two operations the callers use, as a
// document/literal proxy like the part's other web references. Neither the service's XML namespace
// nor its parameter names are in the parts: "http://tempuri.org/" and the names below (after what the
// callers pass: the certificate, the signed data or the sealed data, the signature) stand for them.
namespace NorvoBex.PHIDService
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
            // The setting is read by its name: the getter in Settings.Designer.cs looks it up under a
            // hidden string, which names no setting.
            this.Url = (string)global::NorvoBex.Properties.Settings.Default["NorvoBex_PHIDService_BusinesslicEnvelopeService"];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string BusinessLicenceUnenvelop(string cert, string data, string signValue)
        {
            object[] results = this.Invoke("BusinessLicenceUnenvelop", new object[] { cert, data, signValue });
            return (string)results[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string BusinessLicenceRegisterandGetPubkey(string cert, string signValue)
        {
            object[] results = this.Invoke("BusinessLicenceRegisterandGetPubkey", new object[] { cert, signValue });
            return (string)results[0];
        }
    }
}
