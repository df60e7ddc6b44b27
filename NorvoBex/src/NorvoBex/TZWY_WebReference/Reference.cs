// Written for the build: the web reference TZWY_WebReference (the TZGMBatchSign batch-signing
// SOAP service) that PDFSignCombiner calls and Settings.Designer.cs names
// (NorvoBex_TZWY_WebReference_TZGMBatchSign), but whose generated proxy no part holds. Only the
// three operations the callers use, as a document/literal proxy like the part's other web
// references. The service's XML namespace is not in the parts; "http://tempuri.org/" (the
// namespace the part's other generated proxies carry) stands for it.
namespace NorvoBex.TZWY_WebReference
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "TZGMBatchSignSoapBinding", Namespace = "http://tempuri.org/")]
    public class TZGMBatchSign : SoapHttpClientProtocol
    {
        public TZGMBatchSign()
        {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_TZWY_WebReference_TZGMBatchSign;
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: System.Xml.Serialization.XmlElement("return")]
        public string GetDifferenceFileHash([System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] sourcePDFBytes)
        {
            object[] results = this.Invoke("GetDifferenceFileHash", new object[] { sourcePDFBytes });
            return (string)results[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: System.Xml.Serialization.XmlElement("return")]
        public string DifferenceFileSignMerge([System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] sourcePDFBytes, string hash, string signValue)
        {
            object[] results = this.Invoke("DifferenceFileSignMerge", new object[] { sourcePDFBytes, hash, signValue });
            return (string)results[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        [return: System.Xml.Serialization.XmlElement("return")]
        public string SameFileSignMerge([System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] sourcePDFBytes, string signValue)
        {
            object[] results = this.Invoke("SameFileSignMerge", new object[] { sourcePDFBytes, signValue });
            return (string)results[0];
        }
    }
}
