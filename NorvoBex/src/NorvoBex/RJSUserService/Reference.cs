// Written for the build: the web reference RJSUserService (the SOAP service that shares users' CA
// information, IUserCaInfoServiceService) that ALVOLIXImp's ZALVETOCertInfo,
// CaServiceClient.CaServiceGateway and CaCertClient.CaCertClient2 call and Settings.Designer.cs names
// (NorvoBex_RJSUserService_IUserCaInfoServiceService), but whose generated proxy no part holds. Only
// the three operations the callers use, as a document/literal proxy like the part's other web
// references; parameters named as ZALVETOCertInfo documents them. The service's XML namespace is not
// in the parts: "http://tempuri.org/" stands for it. Of the beans the parts read only the answer's
// returnCode (NorvoBex.CaSigning.CaSignerBridge.ShareUserCaInfo); they set no field of
// userCaInfoBean, so it declares none.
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
            // The setting is read by its name: the getter in Settings.Designer.cs looks it up under a
            // hidden string, which names no setting.
            this.Url = (string)global::NorvoBex.Properties.Settings.Default["NorvoBex_RJSUserService_IUserCaInfoServiceService"];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public userCaInfoShareReturn shareUserCaInfo(string certNum, string snKey, string platformCode)
        {
            object[] results = this.Invoke("shareUserCaInfo", new object[] { certNum, snKey, platformCode });
            return (userCaInfoShareReturn)results[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string addUserInformation(userCaInfoBean userCaInfo)
        {
            object[] results = this.Invoke("addUserInformation", new object[] { userCaInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: XmlElement("return")]
        public string addUserInformationByJson(string infoJsonStr)
        {
            object[] results = this.Invoke("addUserInformationByJson", new object[] { infoJsonStr });
            return (string)results[0];
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class userCaInfoBean
    {
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class userCaInfoShareReturn
    {
        public string returnCode;
    }
}
