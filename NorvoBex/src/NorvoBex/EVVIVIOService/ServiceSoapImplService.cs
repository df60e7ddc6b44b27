#pragma warning disable 1591

namespace NorvoBex.EVVIVIOService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoapImplServiceSoapBinding", Namespace="http://tempuri.org/")]
    public class ServiceSoapImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback Base64EncodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySigned1DataOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCertInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetP7SignatureInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContainsCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataByXML1OperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataByP7Attach1OperationCompleted;
        
        private System.Threading.SendOrPostCallback SetProfilePathOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataByP7AttachOperationCompleted;
        
        private System.Threading.SendOrPostCallback DecodeEnvelopedDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignatureByCertOrSNOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataByP7DetachOperationCompleted;
        
        private System.Threading.SendOrPostCallback SymmDecryptDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback PubKeyEncrypt1OperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataByXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateKeyCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback EncodeEnvelopedDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SymmEncryptDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataByP7AttachOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataByAllInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback EncryptFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback PriKeyDecrypt1OperationCompleted;
        
        private System.Threading.SendOrPostCallback PriKeyDecryptOperationCompleted;
        
        private System.Threading.SendOrPostCallback DecryptFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback SymmDecryptData1OperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataReAllInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignatureBySNOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback PubKeyEncryptOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateAndSaveCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCertInfoByOidOperationCompleted;
        
        private System.Threading.SendOrPostCallback Base64DecodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDataByP7DetachOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySigned2DataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SymmEncryptData1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetXMLSignatureInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataByXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServerCertificateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetXMLSignatureInfo1OperationCompleted;
        
        private System.Threading.SendOrPostCallback SignData1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GenRandomOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCertOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifySignedDataByXML1OperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServiceSoapImplService() {
            this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_EVVIVIOService_ServiceSoapImplService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return base.Url;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return base.UseDefaultCredentials;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event Base64EncodeCompletedEventHandler Base64EncodeCompleted;
        
        /// <remarks/>
        public event VerifySigned1DataCompletedEventHandler VerifySigned1DataCompleted;
        
        /// <remarks/>
        public event ValidateCertCompletedEventHandler ValidateCertCompleted;
        
        /// <remarks/>
        public event GetCertInfoCompletedEventHandler GetCertInfoCompleted;
        
        /// <remarks/>
        public event GetP7SignatureInfoCompletedEventHandler GetP7SignatureInfoCompleted;
        
        /// <remarks/>
        public event ContainsCertCompletedEventHandler ContainsCertCompleted;
        
        /// <remarks/>
        public event SaveCertCompletedEventHandler SaveCertCompleted;
        
        /// <remarks/>
        public event SignDataByXML1CompletedEventHandler SignDataByXML1Completed;
        
        /// <remarks/>
        public event SignDataByP7Attach1CompletedEventHandler SignDataByP7Attach1Completed;
        
        /// <remarks/>
        public event SetProfilePathCompletedEventHandler SetProfilePathCompleted;
        
        /// <remarks/>
        public event SignDataByP7AttachCompletedEventHandler SignDataByP7AttachCompleted;
        
        /// <remarks/>
        public event DecodeEnvelopedDataCompletedEventHandler DecodeEnvelopedDataCompleted;
        
        /// <remarks/>
        public event VerifySignatureByCertOrSNCompletedEventHandler VerifySignatureByCertOrSNCompleted;
        
        /// <remarks/>
        public event VerifySignedDataByP7DetachCompletedEventHandler VerifySignedDataByP7DetachCompleted;
        
        /// <remarks/>
        public event SymmDecryptDataCompletedEventHandler SymmDecryptDataCompleted;
        
        /// <remarks/>
        public event PubKeyEncrypt1CompletedEventHandler PubKeyEncrypt1Completed;
        
        /// <remarks/>
        public event SignDataByXMLCompletedEventHandler SignDataByXMLCompleted;
        
        /// <remarks/>
        public event UpdateKeyCertCompletedEventHandler UpdateKeyCertCompleted;
        
        /// <remarks/>
        public event EncodeEnvelopedDataCompletedEventHandler EncodeEnvelopedDataCompleted;
        
        /// <remarks/>
        public event SymmEncryptDataCompletedEventHandler SymmEncryptDataCompleted;
        
        /// <remarks/>
        public event VerifySignedDataByP7AttachCompletedEventHandler VerifySignedDataByP7AttachCompleted;
        
        /// <remarks/>
        public event VerifySignedDataByAllInfoCompletedEventHandler VerifySignedDataByAllInfoCompleted;
        
        /// <remarks/>
        public event EncryptFileCompletedEventHandler EncryptFileCompleted;
        
        /// <remarks/>
        public event PriKeyDecrypt1CompletedEventHandler PriKeyDecrypt1Completed;
        
        /// <remarks/>
        public event PriKeyDecryptCompletedEventHandler PriKeyDecryptCompleted;
        
        /// <remarks/>
        public event DecryptFileCompletedEventHandler DecryptFileCompleted;
        
        /// <remarks/>
        public event SymmDecryptData1CompletedEventHandler SymmDecryptData1Completed;
        
        /// <remarks/>
        public event SignDataReAllInfoCompletedEventHandler SignDataReAllInfoCompleted;
        
        /// <remarks/>
        public event VerifySignatureBySNCompletedEventHandler VerifySignatureBySNCompleted;
        
        /// <remarks/>
        public event SignDataCompletedEventHandler SignDataCompleted;
        
        /// <remarks/>
        public event PubKeyEncryptCompletedEventHandler PubKeyEncryptCompleted;
        
        /// <remarks/>
        public event ValidateAndSaveCertCompletedEventHandler ValidateAndSaveCertCompleted;
        
        /// <remarks/>
        public event GetCertInfoByOidCompletedEventHandler GetCertInfoByOidCompleted;
        
        /// <remarks/>
        public event Base64DecodeCompletedEventHandler Base64DecodeCompleted;
        
        /// <remarks/>
        public event SignDataByP7DetachCompletedEventHandler SignDataByP7DetachCompleted;
        
        /// <remarks/>
        public event VerifySigned2DataCompletedEventHandler VerifySigned2DataCompleted;
        
        /// <remarks/>
        public event SymmEncryptData1CompletedEventHandler SymmEncryptData1Completed;
        
        /// <remarks/>
        public event GetXMLSignatureInfoCompletedEventHandler GetXMLSignatureInfoCompleted;
        
        /// <remarks/>
        public event VerifySignedDataByXMLCompletedEventHandler VerifySignedDataByXMLCompleted;
        
        /// <remarks/>
        public event VerifySignedDataCompletedEventHandler VerifySignedDataCompleted;
        
        /// <remarks/>
        public event GetServerCertificateCompletedEventHandler GetServerCertificateCompleted;
        
        /// <remarks/>
        public event GetXMLSignatureInfo1CompletedEventHandler GetXMLSignatureInfo1Completed;
        
        /// <remarks/>
        public event SignData1CompletedEventHandler SignData1Completed;
        
        /// <remarks/>
        public event GenRandomCompletedEventHandler GenRandomCompleted;
        
        /// <remarks/>
        public event GetCertCompletedEventHandler GetCertCompleted;
        
        /// <remarks/>
        public event VerifySignedDataByXML1CompletedEventHandler VerifySignedDataByXML1Completed;
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Base64Encode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Base64Encode")]
        public string Base64Encode(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("Base64Encode", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Base64EncodeAsync(string appName, byte[] inData) {
            this.Base64EncodeAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Base64EncodeAsync(string appName, byte[] inData, object userState) {
            if ((this.Base64EncodeOperationCompleted == null)) {
                this.Base64EncodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBase64EncodeOperationCompleted);
            }
            this.InvokeAsync("Base64Encode", new object[] {
                        appName,
                        inData}, this.Base64EncodeOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBase64EncodeOperationCompleted(object arg) {
            if ((this.Base64EncodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Base64EncodeCompleted(this, new Base64EncodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedData1", RequestNamespace="http://tempuri.org/", ResponseElementName="VerifySignedData1Response", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedData1Result")]
        public bool VerifySigned1Data(string appName, string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData, string signValue) {
            object[] results = this.Invoke("VerifySigned1Data", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySigned1DataAsync(string appName, string base64EncodeCert, byte[] inData, string signValue) {
            this.VerifySigned1DataAsync(appName, base64EncodeCert, inData, signValue, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySigned1DataAsync(string appName, string base64EncodeCert, byte[] inData, string signValue, object userState) {
            if ((this.VerifySigned1DataOperationCompleted == null)) {
                this.VerifySigned1DataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySigned1DataOperationCompleted);
            }
            this.InvokeAsync("VerifySigned1Data", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue}, this.VerifySigned1DataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySigned1DataOperationCompleted(object arg) {
            if ((this.VerifySigned1DataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySigned1DataCompleted(this, new VerifySigned1DataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ValidateCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ValidateCert")]
        public int ValidateCert(string appName, string base64EncodeCert) {
            object[] results = this.Invoke("ValidateCert", new object[] {
                        appName,
                        base64EncodeCert});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateCertAsync(string appName, string base64EncodeCert) {
            this.ValidateCertAsync(appName, base64EncodeCert, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateCertAsync(string appName, string base64EncodeCert, object userState) {
            if ((this.ValidateCertOperationCompleted == null)) {
                this.ValidateCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateCertOperationCompleted);
            }
            this.InvokeAsync("ValidateCert", new object[] {
                        appName,
                        base64EncodeCert}, this.ValidateCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnValidateCertOperationCompleted(object arg) {
            if ((this.ValidateCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateCertCompleted(this, new ValidateCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCertInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetCertInfo")]
        public string GetCertInfo(string appName, string base64EncodeCert, int type) {
            object[] results = this.Invoke("GetCertInfo", new object[] {
                        appName,
                        base64EncodeCert,
                        type});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertInfoAsync(string appName, string base64EncodeCert, int type) {
            this.GetCertInfoAsync(appName, base64EncodeCert, type, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertInfoAsync(string appName, string base64EncodeCert, int type, object userState) {
            if ((this.GetCertInfoOperationCompleted == null)) {
                this.GetCertInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCertInfoOperationCompleted);
            }
            this.InvokeAsync("GetCertInfo", new object[] {
                        appName,
                        base64EncodeCert,
                        type}, this.GetCertInfoOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetCertInfoOperationCompleted(object arg) {
            if ((this.GetCertInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCertInfoCompleted(this, new GetCertInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetP7SignatureInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetP7SignatureInfo")]
        public string GetP7SignatureInfo(string appName, string pkcs7SignedData, int type) {
            object[] results = this.Invoke("GetP7SignatureInfo", new object[] {
                        appName,
                        pkcs7SignedData,
                        type});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetP7SignatureInfoAsync(string appName, string pkcs7SignedData, int type) {
            this.GetP7SignatureInfoAsync(appName, pkcs7SignedData, type, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetP7SignatureInfoAsync(string appName, string pkcs7SignedData, int type, object userState) {
            if ((this.GetP7SignatureInfoOperationCompleted == null)) {
                this.GetP7SignatureInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetP7SignatureInfoOperationCompleted);
            }
            this.InvokeAsync("GetP7SignatureInfo", new object[] {
                        appName,
                        pkcs7SignedData,
                        type}, this.GetP7SignatureInfoOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetP7SignatureInfoOperationCompleted(object arg) {
            if ((this.GetP7SignatureInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetP7SignatureInfoCompleted(this, new GetP7SignatureInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ContainsCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ContainsCert")]
        public bool ContainsCert(string appName, string sn) {
            object[] results = this.Invoke("ContainsCert", new object[] {
                        appName,
                        sn});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ContainsCertAsync(string appName, string sn) {
            this.ContainsCertAsync(appName, sn, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ContainsCertAsync(string appName, string sn, object userState) {
            if ((this.ContainsCertOperationCompleted == null)) {
                this.ContainsCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContainsCertOperationCompleted);
            }
            this.InvokeAsync("ContainsCert", new object[] {
                        appName,
                        sn}, this.ContainsCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnContainsCertOperationCompleted(object arg) {
            if ((this.ContainsCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ContainsCertCompleted(this, new ContainsCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SaveCert")]
        public bool SaveCert(string appName, string base64Cert) {
            object[] results = this.Invoke("SaveCert", new object[] {
                        appName,
                        base64Cert});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveCertAsync(string appName, string base64Cert) {
            this.SaveCertAsync(appName, base64Cert, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveCertAsync(string appName, string base64Cert, object userState) {
            if ((this.SaveCertOperationCompleted == null)) {
                this.SaveCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveCertOperationCompleted);
            }
            this.InvokeAsync("SaveCert", new object[] {
                        appName,
                        base64Cert}, this.SaveCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSaveCertOperationCompleted(object arg) {
            if ((this.SaveCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveCertCompleted(this, new SaveCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataByXML1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SignDataByXML1")]
        public string SignDataByXML1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SignDataByXML1", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByXML1Async(string appName, byte[] inData) {
            this.SignDataByXML1Async(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByXML1Async(string appName, byte[] inData, object userState) {
            if ((this.SignDataByXML1OperationCompleted == null)) {
                this.SignDataByXML1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataByXML1OperationCompleted);
            }
            this.InvokeAsync("SignDataByXML1", new object[] {
                        appName,
                        inData}, this.SignDataByXML1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataByXML1OperationCompleted(object arg) {
            if ((this.SignDataByXML1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataByXML1Completed(this, new SignDataByXML1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataByP7Attach1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SignDataByP7Attach1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SignDataByP7Attach1", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7Attach1Async(string appName, byte[] inData) {
            this.SignDataByP7Attach1Async(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7Attach1Async(string appName, byte[] inData, object userState) {
            if ((this.SignDataByP7Attach1OperationCompleted == null)) {
                this.SignDataByP7Attach1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataByP7Attach1OperationCompleted);
            }
            this.InvokeAsync("SignDataByP7Attach1", new object[] {
                        appName,
                        inData}, this.SignDataByP7Attach1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataByP7Attach1OperationCompleted(object arg) {
            if ((this.SignDataByP7Attach1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataByP7Attach1Completed(this, new SignDataByP7Attach1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetProfilePath", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetProfilePath(string rootPath) {
            this.Invoke("SetProfilePath", new object[] {
                        rootPath});
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetProfilePathAsync(string rootPath) {
            this.SetProfilePathAsync(rootPath, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetProfilePathAsync(string rootPath, object userState) {
            if ((this.SetProfilePathOperationCompleted == null)) {
                this.SetProfilePathOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetProfilePathOperationCompleted);
            }
            this.InvokeAsync("SetProfilePath", new object[] {
                        rootPath}, this.SetProfilePathOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSetProfilePathOperationCompleted(object arg) {
            if ((this.SetProfilePathCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetProfilePathCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataByP7Attach", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SignDataByP7Attach(string appName, string inData) {
            object[] results = this.Invoke("SignDataByP7Attach", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7AttachAsync(string appName, string inData) {
            this.SignDataByP7AttachAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7AttachAsync(string appName, string inData, object userState) {
            if ((this.SignDataByP7AttachOperationCompleted == null)) {
                this.SignDataByP7AttachOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataByP7AttachOperationCompleted);
            }
            this.InvokeAsync("SignDataByP7Attach", new object[] {
                        appName,
                        inData}, this.SignDataByP7AttachOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataByP7AttachOperationCompleted(object arg) {
            if ((this.SignDataByP7AttachCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataByP7AttachCompleted(this, new SignDataByP7AttachCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DecodeEnvelopedData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DecodeEnvelopedData", DataType="base64Binary")]
        public byte[] DecodeEnvelopedData(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("DecodeEnvelopedData", new object[] {
                        appName,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecodeEnvelopedDataAsync(string appName, byte[] inData) {
            this.DecodeEnvelopedDataAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecodeEnvelopedDataAsync(string appName, byte[] inData, object userState) {
            if ((this.DecodeEnvelopedDataOperationCompleted == null)) {
                this.DecodeEnvelopedDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDecodeEnvelopedDataOperationCompleted);
            }
            this.InvokeAsync("DecodeEnvelopedData", new object[] {
                        appName,
                        inData}, this.DecodeEnvelopedDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDecodeEnvelopedDataOperationCompleted(object arg) {
            if ((this.DecodeEnvelopedDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DecodeEnvelopedDataCompleted(this, new DecodeEnvelopedDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignatureByCertOrSN", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignatureByCertOrSN")]
        public int VerifySignatureByCertOrSN(string appName, string cert, string inData, string signedValue, string sn) {
            object[] results = this.Invoke("VerifySignatureByCertOrSN", new object[] {
                        appName,
                        cert,
                        inData,
                        signedValue,
                        sn});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignatureByCertOrSNAsync(string appName, string cert, string inData, string signedValue, string sn) {
            this.VerifySignatureByCertOrSNAsync(appName, cert, inData, signedValue, sn, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignatureByCertOrSNAsync(string appName, string cert, string inData, string signedValue, string sn, object userState) {
            if ((this.VerifySignatureByCertOrSNOperationCompleted == null)) {
                this.VerifySignatureByCertOrSNOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignatureByCertOrSNOperationCompleted);
            }
            this.InvokeAsync("VerifySignatureByCertOrSN", new object[] {
                        appName,
                        cert,
                        inData,
                        signedValue,
                        sn}, this.VerifySignatureByCertOrSNOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignatureByCertOrSNOperationCompleted(object arg) {
            if ((this.VerifySignatureByCertOrSNCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignatureByCertOrSNCompleted(this, new VerifySignatureByCertOrSNCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedDataByP7Detach", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedDataByP7Detach")]
        public string VerifySignedDataByP7Detach(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] originalData, string pkcs7SignedData) {
            object[] results = this.Invoke("VerifySignedDataByP7Detach", new object[] {
                        appName,
                        originalData,
                        pkcs7SignedData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByP7DetachAsync(string appName, byte[] originalData, string pkcs7SignedData) {
            this.VerifySignedDataByP7DetachAsync(appName, originalData, pkcs7SignedData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByP7DetachAsync(string appName, byte[] originalData, string pkcs7SignedData, object userState) {
            if ((this.VerifySignedDataByP7DetachOperationCompleted == null)) {
                this.VerifySignedDataByP7DetachOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataByP7DetachOperationCompleted);
            }
            this.InvokeAsync("VerifySignedDataByP7Detach", new object[] {
                        appName,
                        originalData,
                        pkcs7SignedData}, this.VerifySignedDataByP7DetachOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataByP7DetachOperationCompleted(object arg) {
            if ((this.VerifySignedDataByP7DetachCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataByP7DetachCompleted(this, new VerifySignedDataByP7DetachCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SymmDecryptData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SymmDecryptData")]
        public string SymmDecryptData(string appName, string key, string inData) {
            object[] results = this.Invoke("SymmDecryptData", new object[] {
                        appName,
                        key,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmDecryptDataAsync(string appName, string key, string inData) {
            this.SymmDecryptDataAsync(appName, key, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmDecryptDataAsync(string appName, string key, string inData, object userState) {
            if ((this.SymmDecryptDataOperationCompleted == null)) {
                this.SymmDecryptDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSymmDecryptDataOperationCompleted);
            }
            this.InvokeAsync("SymmDecryptData", new object[] {
                        appName,
                        key,
                        inData}, this.SymmDecryptDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSymmDecryptDataOperationCompleted(object arg) {
            if ((this.SymmDecryptDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SymmDecryptDataCompleted(this, new SymmDecryptDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PubKeyEncrypt1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PubKeyEncrypt1", DataType="base64Binary")]
        public byte[] PubKeyEncrypt1(string appName, string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("PubKeyEncrypt1", new object[] {
                        appName,
                        base64EncodeCert,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PubKeyEncrypt1Async(string appName, string base64EncodeCert, byte[] inData) {
            this.PubKeyEncrypt1Async(appName, base64EncodeCert, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PubKeyEncrypt1Async(string appName, string base64EncodeCert, byte[] inData, object userState) {
            if ((this.PubKeyEncrypt1OperationCompleted == null)) {
                this.PubKeyEncrypt1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPubKeyEncrypt1OperationCompleted);
            }
            this.InvokeAsync("PubKeyEncrypt1", new object[] {
                        appName,
                        base64EncodeCert,
                        inData}, this.PubKeyEncrypt1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPubKeyEncrypt1OperationCompleted(object arg) {
            if ((this.PubKeyEncrypt1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PubKeyEncrypt1Completed(this, new PubKeyEncrypt1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataByXML", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SignDataByXML")]
        public string SignDataByXML(string appName, string inData) {
            object[] results = this.Invoke("SignDataByXML", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByXMLAsync(string appName, string inData) {
            this.SignDataByXMLAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByXMLAsync(string appName, string inData, object userState) {
            if ((this.SignDataByXMLOperationCompleted == null)) {
                this.SignDataByXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataByXMLOperationCompleted);
            }
            this.InvokeAsync("SignDataByXML", new object[] {
                        appName,
                        inData}, this.SignDataByXMLOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataByXMLOperationCompleted(object arg) {
            if ((this.SignDataByXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataByXMLCompleted(this, new SignDataByXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateKeyCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("UpdateKeyCert")]
        public string UpdateKeyCert(string appName, string oldKeyNum) {
            object[] results = this.Invoke("UpdateKeyCert", new object[] {
                        appName,
                        oldKeyNum});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateKeyCertAsync(string appName, string oldKeyNum) {
            this.UpdateKeyCertAsync(appName, oldKeyNum, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateKeyCertAsync(string appName, string oldKeyNum, object userState) {
            if ((this.UpdateKeyCertOperationCompleted == null)) {
                this.UpdateKeyCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateKeyCertOperationCompleted);
            }
            this.InvokeAsync("UpdateKeyCert", new object[] {
                        appName,
                        oldKeyNum}, this.UpdateKeyCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUpdateKeyCertOperationCompleted(object arg) {
            if ((this.UpdateKeyCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateKeyCertCompleted(this, new UpdateKeyCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EncodeEnvelopedData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("EncodeEnvelopedData", DataType="base64Binary")]
        public byte[] EncodeEnvelopedData(string appName, string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("EncodeEnvelopedData", new object[] {
                        appName,
                        base64EncodeCert,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EncodeEnvelopedDataAsync(string appName, string base64EncodeCert, byte[] inData) {
            this.EncodeEnvelopedDataAsync(appName, base64EncodeCert, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EncodeEnvelopedDataAsync(string appName, string base64EncodeCert, byte[] inData, object userState) {
            if ((this.EncodeEnvelopedDataOperationCompleted == null)) {
                this.EncodeEnvelopedDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEncodeEnvelopedDataOperationCompleted);
            }
            this.InvokeAsync("EncodeEnvelopedData", new object[] {
                        appName,
                        base64EncodeCert,
                        inData}, this.EncodeEnvelopedDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEncodeEnvelopedDataOperationCompleted(object arg) {
            if ((this.EncodeEnvelopedDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EncodeEnvelopedDataCompleted(this, new EncodeEnvelopedDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SymmEncryptData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SymmEncryptData")]
        public string SymmEncryptData(string appName, string key, string inData) {
            object[] results = this.Invoke("SymmEncryptData", new object[] {
                        appName,
                        key,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmEncryptDataAsync(string appName, string key, string inData) {
            this.SymmEncryptDataAsync(appName, key, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmEncryptDataAsync(string appName, string key, string inData, object userState) {
            if ((this.SymmEncryptDataOperationCompleted == null)) {
                this.SymmEncryptDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSymmEncryptDataOperationCompleted);
            }
            this.InvokeAsync("SymmEncryptData", new object[] {
                        appName,
                        key,
                        inData}, this.SymmEncryptDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSymmEncryptDataOperationCompleted(object arg) {
            if ((this.SymmEncryptDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SymmEncryptDataCompleted(this, new SymmEncryptDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedDataByP7Attach", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedDataByP7Attach")]
        public bool VerifySignedDataByP7Attach(string appName, string pkcs7SignData) {
            object[] results = this.Invoke("VerifySignedDataByP7Attach", new object[] {
                        appName,
                        pkcs7SignData});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByP7AttachAsync(string appName, string pkcs7SignData) {
            this.VerifySignedDataByP7AttachAsync(appName, pkcs7SignData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByP7AttachAsync(string appName, string pkcs7SignData, object userState) {
            if ((this.VerifySignedDataByP7AttachOperationCompleted == null)) {
                this.VerifySignedDataByP7AttachOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataByP7AttachOperationCompleted);
            }
            this.InvokeAsync("VerifySignedDataByP7Attach", new object[] {
                        appName,
                        pkcs7SignData}, this.VerifySignedDataByP7AttachOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataByP7AttachOperationCompleted(object arg) {
            if ((this.VerifySignedDataByP7AttachCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataByP7AttachCompleted(this, new VerifySignedDataByP7AttachCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedDataByAllInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedDataByAllInfo")]
        public int VerifySignedDataByAllInfo(string appName, string verifySignedData) {
            object[] results = this.Invoke("VerifySignedDataByAllInfo", new object[] {
                        appName,
                        verifySignedData});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByAllInfoAsync(string appName, string verifySignedData) {
            this.VerifySignedDataByAllInfoAsync(appName, verifySignedData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByAllInfoAsync(string appName, string verifySignedData, object userState) {
            if ((this.VerifySignedDataByAllInfoOperationCompleted == null)) {
                this.VerifySignedDataByAllInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataByAllInfoOperationCompleted);
            }
            this.InvokeAsync("VerifySignedDataByAllInfo", new object[] {
                        appName,
                        verifySignedData}, this.VerifySignedDataByAllInfoOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataByAllInfoOperationCompleted(object arg) {
            if ((this.VerifySignedDataByAllInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataByAllInfoCompleted(this, new VerifySignedDataByAllInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EncryptFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("EncryptFile")]
        public bool EncryptFile(string appName, string key, string inFile, string outFile) {
            object[] results = this.Invoke("EncryptFile", new object[] {
                        appName,
                        key,
                        inFile,
                        outFile});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EncryptFileAsync(string appName, string key, string inFile, string outFile) {
            this.EncryptFileAsync(appName, key, inFile, outFile, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EncryptFileAsync(string appName, string key, string inFile, string outFile, object userState) {
            if ((this.EncryptFileOperationCompleted == null)) {
                this.EncryptFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEncryptFileOperationCompleted);
            }
            this.InvokeAsync("EncryptFile", new object[] {
                        appName,
                        key,
                        inFile,
                        outFile}, this.EncryptFileOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEncryptFileOperationCompleted(object arg) {
            if ((this.EncryptFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EncryptFileCompleted(this, new EncryptFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PriKeyDecrypt1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PriKeyDecrypt1", DataType="base64Binary")]
        public byte[] PriKeyDecrypt1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("PriKeyDecrypt1", new object[] {
                        appName,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PriKeyDecrypt1Async(string appName, byte[] inData) {
            this.PriKeyDecrypt1Async(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PriKeyDecrypt1Async(string appName, byte[] inData, object userState) {
            if ((this.PriKeyDecrypt1OperationCompleted == null)) {
                this.PriKeyDecrypt1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPriKeyDecrypt1OperationCompleted);
            }
            this.InvokeAsync("PriKeyDecrypt1", new object[] {
                        appName,
                        inData}, this.PriKeyDecrypt1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPriKeyDecrypt1OperationCompleted(object arg) {
            if ((this.PriKeyDecrypt1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PriKeyDecrypt1Completed(this, new PriKeyDecrypt1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PriKeyDecrypt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PriKeyDecrypt")]
        public string PriKeyDecrypt(string appName, string inData) {
            object[] results = this.Invoke("PriKeyDecrypt", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PriKeyDecryptAsync(string appName, string inData) {
            this.PriKeyDecryptAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PriKeyDecryptAsync(string appName, string inData, object userState) {
            if ((this.PriKeyDecryptOperationCompleted == null)) {
                this.PriKeyDecryptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPriKeyDecryptOperationCompleted);
            }
            this.InvokeAsync("PriKeyDecrypt", new object[] {
                        appName,
                        inData}, this.PriKeyDecryptOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPriKeyDecryptOperationCompleted(object arg) {
            if ((this.PriKeyDecryptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PriKeyDecryptCompleted(this, new PriKeyDecryptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DecryptFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DecryptFile")]
        public bool DecryptFile(string appName, string key, string inFile, string outFile) {
            object[] results = this.Invoke("DecryptFile", new object[] {
                        appName,
                        key,
                        inFile,
                        outFile});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecryptFileAsync(string appName, string key, string inFile, string outFile) {
            this.DecryptFileAsync(appName, key, inFile, outFile, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecryptFileAsync(string appName, string key, string inFile, string outFile, object userState) {
            if ((this.DecryptFileOperationCompleted == null)) {
                this.DecryptFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDecryptFileOperationCompleted);
            }
            this.InvokeAsync("DecryptFile", new object[] {
                        appName,
                        key,
                        inFile,
                        outFile}, this.DecryptFileOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDecryptFileOperationCompleted(object arg) {
            if ((this.DecryptFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DecryptFileCompleted(this, new DecryptFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SymmDecryptData1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SymmDecryptData1", DataType="base64Binary")]
        public byte[] SymmDecryptData1(string appName, string key, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SymmDecryptData1", new object[] {
                        appName,
                        key,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmDecryptData1Async(string appName, string key, byte[] inData) {
            this.SymmDecryptData1Async(appName, key, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmDecryptData1Async(string appName, string key, byte[] inData, object userState) {
            if ((this.SymmDecryptData1OperationCompleted == null)) {
                this.SymmDecryptData1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSymmDecryptData1OperationCompleted);
            }
            this.InvokeAsync("SymmDecryptData1", new object[] {
                        appName,
                        key,
                        inData}, this.SymmDecryptData1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSymmDecryptData1OperationCompleted(object arg) {
            if ((this.SymmDecryptData1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SymmDecryptData1Completed(this, new SymmDecryptData1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataReAllInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SignDataReAllInfo")]
        public string SignDataReAllInfo(string appName, string inData) {
            object[] results = this.Invoke("SignDataReAllInfo", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataReAllInfoAsync(string appName, string inData) {
            this.SignDataReAllInfoAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataReAllInfoAsync(string appName, string inData, object userState) {
            if ((this.SignDataReAllInfoOperationCompleted == null)) {
                this.SignDataReAllInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataReAllInfoOperationCompleted);
            }
            this.InvokeAsync("SignDataReAllInfo", new object[] {
                        appName,
                        inData}, this.SignDataReAllInfoOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataReAllInfoOperationCompleted(object arg) {
            if ((this.SignDataReAllInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataReAllInfoCompleted(this, new SignDataReAllInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignatureBySN", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignatureBySN")]
        public int VerifySignatureBySN(string appName, string sn, string inData, string signedValue) {
            object[] results = this.Invoke("VerifySignatureBySN", new object[] {
                        appName,
                        sn,
                        inData,
                        signedValue});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignatureBySNAsync(string appName, string sn, string inData, string signedValue) {
            this.VerifySignatureBySNAsync(appName, sn, inData, signedValue, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignatureBySNAsync(string appName, string sn, string inData, string signedValue, object userState) {
            if ((this.VerifySignatureBySNOperationCompleted == null)) {
                this.VerifySignatureBySNOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignatureBySNOperationCompleted);
            }
            this.InvokeAsync("VerifySignatureBySN", new object[] {
                        appName,
                        sn,
                        inData,
                        signedValue}, this.VerifySignatureBySNOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignatureBySNOperationCompleted(object arg) {
            if ((this.VerifySignatureBySNCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignatureBySNCompleted(this, new VerifySignatureBySNCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SignData(string appName, string inData) {
            object[] results = this.Invoke("SignData", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataAsync(string appName, string inData) {
            this.SignDataAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataAsync(string appName, string inData, object userState) {
            if ((this.SignDataOperationCompleted == null)) {
                this.SignDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataOperationCompleted);
            }
            this.InvokeAsync("SignData", new object[] {
                        appName,
                        inData}, this.SignDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataOperationCompleted(object arg) {
            if ((this.SignDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataCompleted(this, new SignDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PubKeyEncrypt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PubKeyEncrypt")]
        public string PubKeyEncrypt(string appName, string base64EncodeCert, string inData) {
            object[] results = this.Invoke("PubKeyEncrypt", new object[] {
                        appName,
                        base64EncodeCert,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PubKeyEncryptAsync(string appName, string base64EncodeCert, string inData) {
            this.PubKeyEncryptAsync(appName, base64EncodeCert, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PubKeyEncryptAsync(string appName, string base64EncodeCert, string inData, object userState) {
            if ((this.PubKeyEncryptOperationCompleted == null)) {
                this.PubKeyEncryptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPubKeyEncryptOperationCompleted);
            }
            this.InvokeAsync("PubKeyEncrypt", new object[] {
                        appName,
                        base64EncodeCert,
                        inData}, this.PubKeyEncryptOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPubKeyEncryptOperationCompleted(object arg) {
            if ((this.PubKeyEncryptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PubKeyEncryptCompleted(this, new PubKeyEncryptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ValidateAndSaveCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ValidateAndSaveCert")]
        public int ValidateAndSaveCert(string appName, string cert) {
            object[] results = this.Invoke("ValidateAndSaveCert", new object[] {
                        appName,
                        cert});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateAndSaveCertAsync(string appName, string cert) {
            this.ValidateAndSaveCertAsync(appName, cert, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateAndSaveCertAsync(string appName, string cert, object userState) {
            if ((this.ValidateAndSaveCertOperationCompleted == null)) {
                this.ValidateAndSaveCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateAndSaveCertOperationCompleted);
            }
            this.InvokeAsync("ValidateAndSaveCert", new object[] {
                        appName,
                        cert}, this.ValidateAndSaveCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnValidateAndSaveCertOperationCompleted(object arg) {
            if ((this.ValidateAndSaveCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateAndSaveCertCompleted(this, new ValidateAndSaveCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCertInfoByOid", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetCertInfoByOid")]
        public string GetCertInfoByOid(string appName, string base64EncodeCert, string oid) {
            object[] results = this.Invoke("GetCertInfoByOid", new object[] {
                        appName,
                        base64EncodeCert,
                        oid});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertInfoByOidAsync(string appName, string base64EncodeCert, string oid) {
            this.GetCertInfoByOidAsync(appName, base64EncodeCert, oid, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertInfoByOidAsync(string appName, string base64EncodeCert, string oid, object userState) {
            if ((this.GetCertInfoByOidOperationCompleted == null)) {
                this.GetCertInfoByOidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCertInfoByOidOperationCompleted);
            }
            this.InvokeAsync("GetCertInfoByOid", new object[] {
                        appName,
                        base64EncodeCert,
                        oid}, this.GetCertInfoByOidOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetCertInfoByOidOperationCompleted(object arg) {
            if ((this.GetCertInfoByOidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCertInfoByOidCompleted(this, new GetCertInfoByOidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Base64Decode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Base64Decode", DataType="base64Binary")]
        public byte[] Base64Decode(string appName, string inData) {
            object[] results = this.Invoke("Base64Decode", new object[] {
                        appName,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Base64DecodeAsync(string appName, string inData) {
            this.Base64DecodeAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Base64DecodeAsync(string appName, string inData, object userState) {
            if ((this.Base64DecodeOperationCompleted == null)) {
                this.Base64DecodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBase64DecodeOperationCompleted);
            }
            this.InvokeAsync("Base64Decode", new object[] {
                        appName,
                        inData}, this.Base64DecodeOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBase64DecodeOperationCompleted(object arg) {
            if ((this.Base64DecodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Base64DecodeCompleted(this, new Base64DecodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignDataByP7Detach", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SignDataByP7Detach(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SignDataByP7Detach", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7DetachAsync(string appName, byte[] inData) {
            this.SignDataByP7DetachAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignDataByP7DetachAsync(string appName, byte[] inData, object userState) {
            if ((this.SignDataByP7DetachOperationCompleted == null)) {
                this.SignDataByP7DetachOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDataByP7DetachOperationCompleted);
            }
            this.InvokeAsync("SignDataByP7Detach", new object[] {
                        appName,
                        inData}, this.SignDataByP7DetachOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignDataByP7DetachOperationCompleted(object arg) {
            if ((this.SignDataByP7DetachCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDataByP7DetachCompleted(this, new SignDataByP7DetachCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedData2", RequestNamespace="http://tempuri.org/", ResponseElementName="VerifySignedData2Response", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedData2Result")]
        public bool VerifySigned2Data(string appName, string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signValue) {
            object[] results = this.Invoke("VerifySigned2Data", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySigned2DataAsync(string appName, string base64EncodeCert, byte[] inData, byte[] signValue) {
            this.VerifySigned2DataAsync(appName, base64EncodeCert, inData, signValue, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySigned2DataAsync(string appName, string base64EncodeCert, byte[] inData, byte[] signValue, object userState) {
            if ((this.VerifySigned2DataOperationCompleted == null)) {
                this.VerifySigned2DataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySigned2DataOperationCompleted);
            }
            this.InvokeAsync("VerifySigned2Data", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue}, this.VerifySigned2DataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySigned2DataOperationCompleted(object arg) {
            if ((this.VerifySigned2DataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySigned2DataCompleted(this, new VerifySigned2DataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SymmEncryptData1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SymmEncryptData1", DataType="base64Binary")]
        public byte[] SymmEncryptData1(string appName, string key, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SymmEncryptData1", new object[] {
                        appName,
                        key,
                        inData});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmEncryptData1Async(string appName, string key, byte[] inData) {
            this.SymmEncryptData1Async(appName, key, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SymmEncryptData1Async(string appName, string key, byte[] inData, object userState) {
            if ((this.SymmEncryptData1OperationCompleted == null)) {
                this.SymmEncryptData1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSymmEncryptData1OperationCompleted);
            }
            this.InvokeAsync("SymmEncryptData1", new object[] {
                        appName,
                        key,
                        inData}, this.SymmEncryptData1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSymmEncryptData1OperationCompleted(object arg) {
            if ((this.SymmEncryptData1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SymmEncryptData1Completed(this, new SymmEncryptData1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetXMLSignatureInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetXMLSignatureInfo")]
        public string GetXMLSignatureInfo(string appName, string xmlSignedData, int type) {
            object[] results = this.Invoke("GetXMLSignatureInfo", new object[] {
                        appName,
                        xmlSignedData,
                        type});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetXMLSignatureInfoAsync(string appName, string xmlSignedData, int type) {
            this.GetXMLSignatureInfoAsync(appName, xmlSignedData, type, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetXMLSignatureInfoAsync(string appName, string xmlSignedData, int type, object userState) {
            if ((this.GetXMLSignatureInfoOperationCompleted == null)) {
                this.GetXMLSignatureInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetXMLSignatureInfoOperationCompleted);
            }
            this.InvokeAsync("GetXMLSignatureInfo", new object[] {
                        appName,
                        xmlSignedData,
                        type}, this.GetXMLSignatureInfoOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetXMLSignatureInfoOperationCompleted(object arg) {
            if ((this.GetXMLSignatureInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetXMLSignatureInfoCompleted(this, new GetXMLSignatureInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedDataByXML", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedDataByXML")]
        public bool VerifySignedDataByXML(string appName, string inData) {
            object[] results = this.Invoke("VerifySignedDataByXML", new object[] {
                        appName,
                        inData});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByXMLAsync(string appName, string inData) {
            this.VerifySignedDataByXMLAsync(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByXMLAsync(string appName, string inData, object userState) {
            if ((this.VerifySignedDataByXMLOperationCompleted == null)) {
                this.VerifySignedDataByXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataByXMLOperationCompleted);
            }
            this.InvokeAsync("VerifySignedDataByXML", new object[] {
                        appName,
                        inData}, this.VerifySignedDataByXMLOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataByXMLOperationCompleted(object arg) {
            if ((this.VerifySignedDataByXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataByXMLCompleted(this, new VerifySignedDataByXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifySignedData(string appName, string base64EncodeCert, string inData, string signValue) {
            object[] results = this.Invoke("VerifySignedData", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataAsync(string appName, string base64EncodeCert, string inData, string signValue) {
            this.VerifySignedDataAsync(appName, base64EncodeCert, inData, signValue, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataAsync(string appName, string base64EncodeCert, string inData, string signValue, object userState) {
            if ((this.VerifySignedDataOperationCompleted == null)) {
                this.VerifySignedDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataOperationCompleted);
            }
            this.InvokeAsync("VerifySignedData", new object[] {
                        appName,
                        base64EncodeCert,
                        inData,
                        signValue}, this.VerifySignedDataOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataOperationCompleted(object arg) {
            if ((this.VerifySignedDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataCompleted(this, new VerifySignedDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerCertificate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetServerCertificate")]
        public string GetServerCertificate(string appName) {
            object[] results = this.Invoke("GetServerCertificate", new object[] {
                        appName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetServerCertificateAsync(string appName) {
            this.GetServerCertificateAsync(appName, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetServerCertificateAsync(string appName, object userState) {
            if ((this.GetServerCertificateOperationCompleted == null)) {
                this.GetServerCertificateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServerCertificateOperationCompleted);
            }
            this.InvokeAsync("GetServerCertificate", new object[] {
                        appName}, this.GetServerCertificateOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetServerCertificateOperationCompleted(object arg) {
            if ((this.GetServerCertificateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServerCertificateCompleted(this, new GetServerCertificateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetXMLSignatureInfo1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetXMLSignatureInfo1")]
        public string GetXMLSignatureInfo1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xmlSignedData, int type) {
            object[] results = this.Invoke("GetXMLSignatureInfo1", new object[] {
                        appName,
                        xmlSignedData,
                        type});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetXMLSignatureInfo1Async(string appName, byte[] xmlSignedData, int type) {
            this.GetXMLSignatureInfo1Async(appName, xmlSignedData, type, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetXMLSignatureInfo1Async(string appName, byte[] xmlSignedData, int type, object userState) {
            if ((this.GetXMLSignatureInfo1OperationCompleted == null)) {
                this.GetXMLSignatureInfo1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetXMLSignatureInfo1OperationCompleted);
            }
            this.InvokeAsync("GetXMLSignatureInfo1", new object[] {
                        appName,
                        xmlSignedData,
                        type}, this.GetXMLSignatureInfo1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetXMLSignatureInfo1OperationCompleted(object arg) {
            if ((this.GetXMLSignatureInfo1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetXMLSignatureInfo1Completed(this, new GetXMLSignatureInfo1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SignData1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SignData1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("SignData1", new object[] {
                        appName,
                        inData});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignData1Async(string appName, byte[] inData) {
            this.SignData1Async(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SignData1Async(string appName, byte[] inData, object userState) {
            if ((this.SignData1OperationCompleted == null)) {
                this.SignData1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignData1OperationCompleted);
            }
            this.InvokeAsync("SignData1", new object[] {
                        appName,
                        inData}, this.SignData1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSignData1OperationCompleted(object arg) {
            if ((this.SignData1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignData1Completed(this, new SignData1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GenRandom", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GenRandom")]
        public string GenRandom(string appName, int len) {
            object[] results = this.Invoke("GenRandom", new object[] {
                        appName,
                        len});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenRandomAsync(string appName, int len) {
            this.GenRandomAsync(appName, len, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenRandomAsync(string appName, int len, object userState) {
            if ((this.GenRandomOperationCompleted == null)) {
                this.GenRandomOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenRandomOperationCompleted);
            }
            this.InvokeAsync("GenRandom", new object[] {
                        appName,
                        len}, this.GenRandomOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGenRandomOperationCompleted(object arg) {
            if ((this.GenRandomCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GenRandomCompleted(this, new GenRandomCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCert", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetCert")]
        public string GetCert(string appName, string sn) {
            object[] results = this.Invoke("GetCert", new object[] {
                        appName,
                        sn});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertAsync(string appName, string sn) {
            this.GetCertAsync(appName, sn, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetCertAsync(string appName, string sn, object userState) {
            if ((this.GetCertOperationCompleted == null)) {
                this.GetCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCertOperationCompleted);
            }
            this.InvokeAsync("GetCert", new object[] {
                        appName,
                        sn}, this.GetCertOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetCertOperationCompleted(object arg) {
            if ((this.GetCertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCertCompleted(this, new GetCertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifySignedDataByXML1", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifySignedDataByXML1")]
        public bool VerifySignedDataByXML1(string appName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] inData) {
            object[] results = this.Invoke("VerifySignedDataByXML1", new object[] {
                        appName,
                        inData});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByXML1Async(string appName, byte[] inData) {
            this.VerifySignedDataByXML1Async(appName, inData, null);
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void VerifySignedDataByXML1Async(string appName, byte[] inData, object userState) {
            if ((this.VerifySignedDataByXML1OperationCompleted == null)) {
                this.VerifySignedDataByXML1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifySignedDataByXML1OperationCompleted);
            }
            this.InvokeAsync("VerifySignedDataByXML1", new object[] {
                        appName,
                        inData}, this.VerifySignedDataByXML1OperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVerifySignedDataByXML1OperationCompleted(object arg) {
            if ((this.VerifySignedDataByXML1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifySignedDataByXML1Completed(this, new VerifySignedDataByXML1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsLocalFileSystemWebService(string url) {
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

#pragma warning restore 1591
