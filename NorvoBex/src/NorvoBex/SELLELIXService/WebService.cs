// Written for the build: the web reference SELLELIXService (an ASP.NET .asmx certificate service that
// checks a certificate and verifies signed data) that HNZJTCA, CaVerification.Service's
// CertificateServiceClient and CertificateVerification.Bridge's CertWebServiceClient call and
// Settings.Designer.cs names (NorvoBex_SELLELIXService_WebService), but whose generated proxy no part
// holds. Only the two operations the callers use, as a document/literal proxy like the part's other
// web references; the address is that setting, read by its name. The service's XML namespace is not in the parts;
// "http://tempuri.org/" (an .asmx service's default) stands for it, and the parameter names are
// those of the readable caller (HNZJTCA).
namespace NorvoBex.SELLELIXService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "WebServiceSoap", Namespace = "http://tempuri.org/")]
    public class WebService : SoapHttpClientProtocol
    {
        public WebService()
        {
            // The setting is read by its name: the getter in Settings.Designer.cs looks it up under a
            // hidden string, which names no setting.
            this.Url = (string)global::NorvoBex.Properties.Settings.Default["NorvoBex_SELLELIXService_WebService"];
        }

        [SoapDocumentMethod("http://tempuri.org/CheckCert", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public string CheckCert(string cert)
        {
            object[] results = this.Invoke("CheckCert", new object[] { cert });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/Verify", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public string Verify(string cert, string data, string signdata)
        {
            object[] results = this.Invoke("Verify", new object[] { cert, data, signdata });
            return (string)results[0];
        }
    }
}
