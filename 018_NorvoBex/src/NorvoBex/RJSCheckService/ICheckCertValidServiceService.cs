// Written for the build: the web reference RJSCheckService (the certificate-validity SOAP service)
// that CaServiceClient.CaServiceGateway, CaCertClient.CaCertClient2 and ALVOLIX's ZALVETOCertInfo call
// and Settings.Designer.cs names (NorvoBex_RJSCheckService_ICheckCertValidServiceService), but whose
// generated proxy no part holds. Only the operation and the reply field the callers use, as a
// document/literal proxy like the part's other web references; the address is that setting. The
// service's XML namespace is not in the parts; "http://tempuri.org/" stands for it.
namespace NorvoBex.RJSCheckService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ICheckCertValidServiceServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class ICheckCertValidServiceService : SoapHttpClientProtocol
    {
        public ICheckCertValidServiceService()
        {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_RJSCheckService_ICheckCertValidServiceService;
        }

        /// <summary>Checks a certificate (user code, certificate serial, source 0 key / 1 P12, certificate text).</summary>
        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public checkResult checkCert(string arg0, string arg1, string arg2, string arg3)
        {
            object[] results = this.Invoke("checkCert", new object[] { arg0, arg1, arg2, arg3 });
            return (checkResult)results[0];
        }
    }

    /// <summary>The service's answer to checkCert.</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class checkResult
    {
        public string responseCode { get; set; }
    }
}
