// The SOAP client of GDCA's signature gateway (GMService) and the messages of the two operations
// its callers use (GDHYNCAImp, SignatureVerification.ServerSignVerifier): missing from the parts
// beside its other messages in this folder, written from the callers in the shape wsdl.exe gives a
// proxy of the gateway's services (see AGWService.cs, the same gateway's older service). Its
// address is the setting NorvoBex_GDCAGMService_GMService, which the callers replace with their own
// setting (GDCAVerifyURL) when it is given. Only the members the callers use.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace NorvoBex.GDCAGMService
{
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "GMServiceSoap11Binding", Namespace = "http://gm.service.agw")]
    public class GMService : SoapHttpClientProtocol
    {
        public GMService()
        {
            Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_GDCAGMService_GMService;
        }

        /// <summary>Verifies a PKCS#1 signature of orgData with signerCert: result 0 when it verifies.</summary>
        [SoapDocumentMethod("urn:VerifySignedData", RequestNamespace = "http://gm.service.agw", ResponseNamespace = "http://gm.service.agw", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", IsNullable = true)]
        public VerifySDResp VerifySignedData([XmlElement(IsNullable = true)] VerifySDReq req)
        {
            object[] results = Invoke("VerifySignedData", new object[] { req });
            return (VerifySDResp)results[0];
        }

        /// <summary>Verifies a PKCS#7 signed message: result 0 when it verifies.</summary>
        [SoapDocumentMethod("urn:VerifySignedMessage", RequestNamespace = "http://gm.service.agw", ResponseNamespace = "http://gm.service.agw", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", IsNullable = true)]
        public VerifySMResp VerifySignedMessage([XmlElement(IsNullable = true)] VerifySMReq req)
        {
            object[] results = Invoke("VerifySignedMessage", new object[] { req });
            return (VerifySMResp)results[0];
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://gm.service.agw/xsd")]
    public class VerifySDReq
    {
        [XmlElement(IsNullable = true)]
        public string appID { get; set; }
        [XmlElement(IsNullable = true)]
        public string operID { get; set; }
        [XmlElement(DataType = "base64Binary", IsNullable = true)]
        public byte[] orgData { get; set; }
        [XmlElement(IsNullable = true)]
        public string signedData { get; set; }
        [XmlElement(IsNullable = true)]
        public string signerCert { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://gm.service.agw/xsd")]
    public class VerifySDResp
    {
        public int result { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://gm.service.agw/xsd")]
    public class VerifySMReq
    {
        [XmlElement(IsNullable = true)]
        public string appID { get; set; }
        [XmlElement(IsNullable = true)]
        public string operID { get; set; }
        [XmlElement(IsNullable = true)]
        public string signedData { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://gm.service.agw/xsd")]
    public class VerifySMResp
    {
        public int result { get; set; }
    }
}
