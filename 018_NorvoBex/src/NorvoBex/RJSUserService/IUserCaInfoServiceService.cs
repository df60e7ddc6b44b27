// Written for the build: the web reference RJSUserService (the SOAP service that shares and takes in
// users' CA information) that CaServiceClient.CaServiceGateway, CaCertClient.CaCertClient2 and
// ALVOLIX's ZALVETOCertInfo call and Settings.Designer.cs names
// (NorvoBex_RJSUserService_IUserCaInfoServiceService), but whose generated proxy no part holds. Only
// the operations and the reply field the callers use, as a document/literal proxy like the part's
// other web references; the address is that setting. The service's XML namespace and the fields of
// userCaInfoBean (the callers only hand it on) are not in the parts; "http://tempuri.org/" stands for
// the namespace.
namespace NorvoBex.RJSUserService
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "IUserCaInfoServiceServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class IUserCaInfoServiceService : SoapHttpClientProtocol
    {
        public IUserCaInfoServiceService()
        {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_RJSUserService_IUserCaInfoServiceService;
        }

        /// <summary>Shares a user's CA information (certificate number, key serial, platform code).</summary>
        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public userCaInfoShareReturn shareUserCaInfo(string arg0, string arg1, string arg2)
        {
            object[] results = this.Invoke("shareUserCaInfo", new object[] { arg0, arg1, arg2 });
            return (userCaInfoShareReturn)results[0];
        }

        /// <summary>Hands in a user's CA information; answers "success" or "error".</summary>
        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string addUserInformation(userCaInfoBean arg0)
        {
            object[] results = this.Invoke("addUserInformation", new object[] { arg0 });
            return (string)results[0];
        }

        /// <summary>The same as addUserInformation, with the information as JSON text.</summary>
        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string addUserInformationByJson(string arg0)
        {
            object[] results = this.Invoke("addUserInformationByJson", new object[] { arg0 });
            return (string)results[0];
        }
    }

    /// <summary>The service's answer to shareUserCaInfo (returnCode 0: not shared, 1: shared).</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class userCaInfoShareReturn
    {
        public string returnCode { get; set; }
    }

    /// <summary>A user's CA information as addUserInformation takes it.</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class userCaInfoBean
    {
    }
}
