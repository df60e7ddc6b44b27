// Written for the build: members of the generated proxy SZCASafeServiceService that its pieces
// call but none declares: the operation szcaWSCertValidate, the per-operation completion callbacks, the asynchronous
// szcaGetCertInfoSM2 call with a user state (the two-argument overload hands on to it), and the
// test whether the address is a local web service (localhost on a port from 1024 up), as wsdl.exe
// writes them.
namespace NorvoBex.szcaService {

    public partial class SZCASafeServiceService {

        private System.Threading.SendOrPostCallback certValidateFromBase64OperationCompleted;
        private System.Threading.SendOrPostCallback getExtValFromP7sOperationCompleted;
        private System.Threading.SendOrPostCallback rsaDeviceVerifyP7OperationCompleted;
        private System.Threading.SendOrPostCallback szcaUnEnvelopForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSDecryptStringForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSEnCryptStringForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSGetPKCS7SignatureFileForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSGetPKCS7SignatureStringOperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSSignatureFileForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSSignatureSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSSignatureValidatePkcs7StringForSM2OperationCompleted;
        private System.Threading.SendOrPostCallback szcaWSSignatureValidateStringOperationCompleted;
        private System.Threading.SendOrPostCallback szcaGetCertInfoSM2OperationCompleted;

        public void szcaGetCertInfoSM2Async(string base64EncodeCert, int type, object userState) {
            if ((this.szcaGetCertInfoSM2OperationCompleted == null)) {
                this.szcaGetCertInfoSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnszcaGetCertInfoSM2OperationCompleted);
            }
            this.InvokeAsync("szcaGetCertInfoSM2", new object[] {
                        base64EncodeCert,
                        type}, this.szcaGetCertInfoSM2OperationCompleted, userState);
        }

        private void OnszcaGetCertInfoSM2OperationCompleted(object arg) {
            if ((this.certInfoSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.certInfoSM2Handler(this, new szcaGetCertInfoSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Checks a certificate (Base64) on the server: 1 when it is valid (GDMZNCA's DataVerify).
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int szcaWSCertValidate([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64) {
            return ((int)(this.Invoke("szcaWSCertValidate", new object[] {
                        certBase64})[0]));
        }

        private bool IsLocalhostHighPort(string url) {
            if (((url == null)
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
