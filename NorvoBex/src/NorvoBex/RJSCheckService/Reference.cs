// Written for the build: the web reference RJSCheckService (the certificate-validity SOAP service,
// ICheckCertValidServiceService) that ALVOLIXImp's ZALVETOCertInfo, CaServiceClient.CaServiceGateway
// and CaCertClient.CaCertClient2 call and Settings.Designer.cs names
// (NorvoBex_RJSCheckService_ICheckCertValidServiceService), but whose generated proxy no part holds.
// Only the operation the callers use, as a document/literal proxy like the part's other web
// references; its parameters are named as ZALVETOCertInfo.checkCert documents them. The service's
// XML namespace is not in the parts: "http://tempuri.org/" stands for it. Of its answer (checkResult)
// the parts read only responseCode (NorvoBex.CaSigning.CaSignerBridge.CheckCert).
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
            // The setting is read by its name: the getter in Settings.Designer.cs looks it up under a
            // hidden string, which names no setting.
            this.Url = (string)global::NorvoBex.Properties.Settings.Default["NorvoBex_RJSCheckService_ICheckCertValidServiceService"];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public checkResult checkCert(string platformCode, string certSN, string source, string certInfo)
        {
            object[] results = this.Invoke("checkCert", new object[] { platformCode, certSN, source, certInfo });
            return (checkResult)results[0];
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class checkResult
    {
        public string responseCode;
    }
}
