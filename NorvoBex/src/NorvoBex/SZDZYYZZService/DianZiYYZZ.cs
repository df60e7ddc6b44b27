// Written for the build: the web reference SZDZYYZZService (the electronic business-licence .asmx
// service that the scan-to-sign drivers poll for the signed result) that CaProvider2's
// CertificateProvider13 and SYDEVEL's DZYYSZCAImp call and Settings.Designer.cs names
// (NorvoBex_SZDZYYZZService_DianZiYYZZ), but whose generated proxy no part holds. Only the one
// operation the callers use, as a document/literal proxy like the part's other web references; the
// address is that setting. The service's XML namespace is not in the parts; "http://tempuri.org/"
// (an .asmx service's default) stands for it.
namespace NorvoBex.SZDZYYZZService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "DianZiYYZZSoap", Namespace = "http://tempuri.org/")]
    public class DianZiYYZZ : SoapHttpClientProtocol
    {
        public DianZiYYZZ()
        {
            // The setting is read by its name: the getter in Settings.Designer.cs looks it up under a
            // hidden string, which names no setting.
            this.Url = (string)global::NorvoBex.Properties.Settings.Default["NorvoBex_SZDZYYZZService_DianZiYYZZ"];
        }

        /// <summary>The message the service holds for the key (the timestamp or sign token); empty while there is none.</summary>
        [SoapDocumentMethod("http://tempuri.org/GetMessage", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public string GetMessage(string key)
        {
            object[] results = this.Invoke("GetMessage", new object[] { key });
            return (string)results[0];
        }
    }
}
