using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

// 此源代码由 wsdl 自动生成，Version=4.8.3761.0。

namespace NorvoBex.szcaService {

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="SZCASafeServiceServiceSoapBinding", Namespace="http://service.webservice.caau.szca.com/")]
public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback getPkcs7SignForSm2Callback;
    
    private System.Threading.SendOrPostCallback validateFileForSm2Callback;
    
    private System.Threading.SendOrPostCallback getPkcs7SignatureDataCallback;
    
    private System.Threading.SendOrPostCallback deviceSignFileP7Callback;
    
    private System.Threading.SendOrPostCallback validateFromP7sCallback;
    
    private System.Threading.SendOrPostCallback validateStringForSm2Callback;
    
    private System.Threading.SendOrPostCallback deviceSignP7Callback;
    
    private System.Threading.SendOrPostCallback signatureStringForSm2Callback;
    
    private System.Threading.SendOrPostCallback getPkcs7StringForSm2Callback;
    
    private System.Threading.SendOrPostCallback getCertInfoCallback;
    
    private System.Threading.SendOrPostCallback deviceSignP1Callback;
    
    private System.Threading.SendOrPostCallback extValFromP1Callback;
    
    private System.Threading.SendOrPostCallback signValidatePkcs7ReturnDataCallback;
    
    private System.Threading.SendOrPostCallback decryptStringCallback;
    
    private System.Threading.SendOrPostCallback getPkcs7SignatureSm2Callback;
    
    private System.Threading.SendOrPostCallback signatureValidatePkcs7Sm2Callback;
    
    private System.Threading.SendOrPostCallback symDecodeStringCallback;
    
    private System.Threading.SendOrPostCallback signatureStringCallback;
    
    private System.Threading.SendOrPostCallback getExCertInfoCallback;
    
    private System.Threading.SendOrPostCallback envelopForSm2Callback;
    
    private System.Threading.SendOrPostCallback deviceSignFileP1Callback;
    
    private System.Threading.SendOrPostCallback getCertInfoForSm2Callback;
    
    private System.Threading.SendOrPostCallback certificateValidateStringCallback;
    
    private System.Threading.SendOrPostCallback encryptStringCallback;
    
    private System.Threading.SendOrPostCallback EnCryptStringCallback;
    
    private System.Threading.SendOrPostCallback VerifyFilep7Callback;
    
    private System.Threading.SendOrPostCallback DeviceEnvelopCallback;
    
    private System.Threading.SendOrPostCallback ValidateTSADateStringCallback;
    
    private System.Threading.SendOrPostCallback CertValidateCallback;
    
    private System.Threading.SendOrPostCallback GetServerCertInfoCallback;
    
    private System.Threading.SendOrPostCallback GetRootCertInfoForSM2Callback;
    
    private System.Threading.SendOrPostCallback CheckAppLoginCallback;
    
    private System.Threading.SendOrPostCallback CertValidateSM2Callback;
    
    private System.Threading.SendOrPostCallback GetCertInforeturnCallback;
    
    private System.Threading.SendOrPostCallback SignatureValidatePkcs7StringCallback;
    
    private System.Threading.SendOrPostCallback CertificateValidateForCRLCallback;
    
    private System.Threading.SendOrPostCallback getEXCertInfoForSM2Callback;
    
    private System.Threading.SendOrPostCallback rsaDeviceUnenvelopCallback;
    
    private System.Threading.SendOrPostCallback getServerCertInfoForSM2Callback;
    
    private System.Threading.SendOrPostCallback symCodeStringForSM2Callback;
    
    private System.Threading.SendOrPostCallback signatureValidateSM2Callback;
    
    private System.Threading.SendOrPostCallback getCertInforeturnForSM2Callback;
    
    private System.Threading.SendOrPostCallback symDecodeStringForSM2Callback;
    
    private System.Threading.SendOrPostCallback getEXCertInfoSM2Callback;
    
    private System.Threading.SendOrPostCallback certificateValidateStringForSM2Callback;
    
    private System.Threading.SendOrPostCallback deviceVerifyP1Callback;
    
    private System.Threading.SendOrPostCallback deviceVerifyFileP1Callback;
    
    private System.Threading.SendOrPostCallback getTSADateStringCallback;
    
    private System.Threading.SendOrPostCallback genSignerInfoCallback;
    
    private System.Threading.SendOrPostCallback completedCallback50;
    
    private System.Threading.SendOrPostCallback completedCallback51;
    
    private System.Threading.SendOrPostCallback completedCallback52;
    
    private System.Threading.SendOrPostCallback completedCallback53;
    
    private System.Threading.SendOrPostCallback completedCallback54;
    
    private System.Threading.SendOrPostCallback completedCallback55;
    
    private System.Threading.SendOrPostCallback completedCallback56;
    
    private System.Threading.SendOrPostCallback completedCallback57;
    
    private System.Threading.SendOrPostCallback completedCallback58;
    
    private System.Threading.SendOrPostCallback completedCallback59;
    
    private System.Threading.SendOrPostCallback completedCallback60;
    
    private System.Threading.SendOrPostCallback completedCallback61;
    
    private System.Threading.SendOrPostCallback getCertInfoSM2Callback;
    
    private System.Threading.SendOrPostCallback wsSymCodeStringCallback;
    
    private System.Threading.SendOrPostCallback appLoginRequestCallback;
    
    private bool urlIsCustom;
    
    private szcaGetPkcs7SignatureDataReturnForSM2CompletedEventHandler getPkcs7SignForSm2Handler;
    
    private szcaWSSignatureValidateFileForSM2CompletedEventHandler validateFileForSm2Handler;
    
    private szcaGetPkcs7SignatureDataReturnCompletedEventHandler getPkcs7SignatureDataHandler;
    
    private rsaDeviceSignFileP7CompletedEventHandler deviceSignFileP7Handler;
    
    private certValidateFromP7sCompletedEventHandler validateFromP7sHandler;
    
    private szcaWSSignatureValidateStringForSM2CompletedEventHandler validateStringForSm2Handler;
    
    private rsaDeviceSignP7CompletedEventHandler deviceSignP7Handler;
    
    private szcaWSSignatureStringForSM2CompletedEventHandler signatureStringForSm2Handler;
    
    private szcaWSGetPKCS7SignatureStringForSM2CompletedEventHandler getPkcs7StringForSm2Handler;
    
    private szcaGetCertInfoCompletedEventHandler getCertInfoHandler;
    
    private rsaDeviceSignP1CompletedEventHandler deviceSignP1Handler;
    
    private getExtValFromP1CompletedEventHandler extValFromP1Completed;
    
    private szcaWSSignValidatePkcs7SM2ReturnDataCompletedEventHandler signValidatePkcs7ReturnDataCompleted;
    
    private szcaWSDecryptStringCompletedEventHandler decryptStringCompleted;
    
    private szcaWSGetPKCS7SignatureSM2CompletedEventHandler getPkcs7SignatureSm2Completed;
    
    private szcaWSSignatureValidatePkcs7SM2CompletedEventHandler signatureValidatePkcs7Sm2Completed;
    
    private szcaWSSymDecodeStringCompletedEventHandler symDecodeStringCompleted;
    
    private szcaWSSignatureStringCompletedEventHandler signatureStringCompleted;
    
    private szcaGetEXCertInfoCompletedEventHandler getExCertInfoCompleted;
    
    private szcaEnvelopForSM2CompletedEventHandler envelopForSm2Completed;
    
    private rsaDeviceSignFileP1CompletedEventHandler deviceSignFileP1Completed;
    
    private szcaGetCertInfoForSM2CompletedEventHandler getCertInfoForSm2Completed;
    
    private szcaWSCertificateValidateStringCompletedEventHandler certificateValidateStringCompleted;
    
    private szcaWSEnCryptStringCompletedEventHandler EnCryptStringCompleted;
    
    private szcaWSSignatureValidatePkcs7FileForSM2CompletedEventHandler SignatureValidatePkcs7FileForSM2Completed;
    
    private rsaDeviceVerifyFilep7CompletedEventHandler VerifyFilep7Completed;
    
    
    
    
    
    
    
    
    
    private szcaWSSignatureValidatePkcs7StringCompletedEventHandler signatureValidatePkcs7StringHandler;
    
    
    
    
    
    
    
    
    
    
    
    
    private rsaDeviceVerifyFileP1CompletedEventHandler deviceVerifyFileP1Handler;
    
    
    
    
    
    
    
    
    
    
    
    
    
    
    
    
    private szcaWSSymCodeStringCompletedEventHandler symCodeStringHandler;
    
    private szcaAppLoginRequestCompletedEventHandler appLoginRequestCompletedHandler;
    
    public SZCASafeServiceService() {
        this.Url = global::NorvoBex.Properties.Settings.Default.NorvoBex_szcaService_SZCASafeServiceService;
        if ((this.IsLocalhostHighPort(this.Url) == true)) {
            this.UseDefaultCredentials = true;
            this.urlIsCustom = false;
        }
        else {
            this.urlIsCustom = true;
        }
    }
    
    public new string Url {
        get {
            return base.Url;
        }
        set {
            if ((((this.IsLocalhostHighPort(base.Url) == true) 
                        && (this.urlIsCustom == false)) 
                        && (this.IsLocalhostHighPort(value) == false))) {
                base.UseDefaultCredentials = false;
            }
            base.Url = value;
        }
    }
    
    public new bool UseDefaultCredentials {
        get {
            return base.UseDefaultCredentials;
        }
        set {
            base.UseDefaultCredentials = value;
            this.urlIsCustom = true;
        }
    }
    
    public event szcaGetPkcs7SignatureDataReturnForSM2CompletedEventHandler szcaGetPkcs7SignatureDataReturnForSM2Completed {
        add {
            this.getPkcs7SignForSm2Handler += value;
        }
        remove {
            this.getPkcs7SignForSm2Handler -= value;
        }
    }
    
    public event szcaWSSignatureValidateFileForSM2CompletedEventHandler szcaWSSignatureValidateFileForSM2Completed {
        add {
            this.validateFileForSm2Handler += value;
        }
        remove {
            this.validateFileForSm2Handler -= value;
        }
    }
    
    public event szcaGetPkcs7SignatureDataReturnCompletedEventHandler szcaGetPkcs7SignatureDataReturnCompleted {
        add {
            this.getPkcs7SignatureDataHandler += value;
        }
        remove {
            this.getPkcs7SignatureDataHandler -= value;
        }
    }
    
    public event rsaDeviceSignFileP7CompletedEventHandler rsaDeviceSignFileP7Completed {
        add {
            this.deviceSignFileP7Handler += value;
        }
        remove {
            this.deviceSignFileP7Handler -= value;
        }
    }
    
    public event certValidateFromP7sCompletedEventHandler certValidateFromP7sCompleted {
        add {
            this.validateFromP7sHandler += value;
        }
        remove {
            this.validateFromP7sHandler -= value;
        }
    }
    
    public event szcaWSSignatureValidateStringForSM2CompletedEventHandler szcaWSSignatureValidateStringForSM2Completed {
        add {
            this.validateStringForSm2Handler += value;
        }
        remove {
            this.validateStringForSm2Handler -= value;
        }
    }
    
    public event rsaDeviceSignP7CompletedEventHandler rsaDeviceSignP7Completed {
        add {
            this.deviceSignP7Handler += value;
        }
        remove {
            this.deviceSignP7Handler -= value;
        }
    }
    
    public event szcaWSSignatureStringForSM2CompletedEventHandler szcaWSSignatureStringForSM2Completed {
        add {
            this.signatureStringForSm2Handler += value;
        }
        remove {
            this.signatureStringForSm2Handler -= value;
        }
    }
}
}
