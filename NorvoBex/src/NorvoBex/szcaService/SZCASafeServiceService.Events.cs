/*
 * Exposes completion notifications for a SOAP HTTP client through eighteen public events, each
 * tied to a delegate type named for a service operation such as SM2 or RSA signing, signature
 * validation, encryption, decryption, enveloping or certificate-info lookup. Every event declares
 * explicit add and remove accessors that pass subscriptions straight into a private delegate
 * field, so the field rather than the event holds the handler list. Handlers subscribed here run
 * only when that field's delegate is invoked, and the base SoapHttpClientProtocol supplies the
 * HTTP transport and SOAP serialization for the class.
 */
namespace NorvoBex.szcaService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event szcaWSGetPKCS7SignatureStringForSM2CompletedEventHandler szcaWSGetPKCS7SignatureStringForSM2Completed {
            // Adding combines delegates: subscribing the same handler twice puts it in the list
            // twice, so it runs twice per invocation, and subscribing null leaves the field
            // unchanged.
            add { this.getPkcs7StringForSm2Handler += value; }
            // Removal takes out only the last matching occurrence; removing a handler that was
            // never added, or null, leaves the field as it was, and removing the sole handler sets
            // the field back to null.
            remove { this.getPkcs7StringForSm2Handler -= value; }
        }
        
        /// <remarks/>
        public event szcaGetCertInfoCompletedEventHandler szcaGetCertInfoCompleted {
            // The event has no storage of its own, and the field named in its accessors is the one
            // place where its handlers live.
            add { this.getCertInfoHandler += value; }
            remove { this.getCertInfoHandler -= value; }
        }
        
        /// <remarks/>
        public event rsaDeviceSignP1CompletedEventHandler rsaDeviceSignP1Completed {
            // Handlers on a combined delegate run in the order they were subscribed when the field
            // is invoked.
            add { this.deviceSignP1Handler += value; }
            remove { this.deviceSignP1Handler -= value; }
        }
        
        /// <remarks/>
        public event getExtValFromP1CompletedEventHandler getExtValFromP1Completed {
            add { this.extValFromP1Completed += value; }
            remove { this.extValFromP1Completed -= value; }
        }
        
        /// <remarks/>
        public event szcaWSSignValidatePkcs7SM2ReturnDataCompletedEventHandler szcaWSSignValidatePkcs7SM2ReturnDataCompleted {
            // The event and its field need not share a name, so a change to how this event is
            // raised must target the field in these accessors.
            add { this.signValidatePkcs7ReturnDataCompleted += value; }
            remove { this.signValidatePkcs7ReturnDataCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaWSDecryptStringCompletedEventHandler szcaWSDecryptStringCompleted {
            add { this.decryptStringCompleted += value; }
            remove { this.decryptStringCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaWSGetPKCS7SignatureSM2CompletedEventHandler szcaWSGetPKCS7SignatureSM2Completed {
            // Subscribing and unsubscribing only edit the field and never start or cancel a call.
            add { this.getPkcs7SignatureSm2Completed += value; }
            remove { this.getPkcs7SignatureSm2Completed -= value; }
        }
        
        /// <remarks/>
        public event szcaWSSignatureValidatePkcs7SM2CompletedEventHandler szcaWSSignatureValidatePkcs7SM2Completed {
            add { this.signatureValidatePkcs7Sm2Completed += value; }
            remove { this.signatureValidatePkcs7Sm2Completed -= value; }
        }
        
        /// <remarks/>
        public event szcaWSSymDecodeStringCompletedEventHandler szcaWSSymDecodeStringCompleted {
            add { this.symDecodeStringCompleted += value; }
            remove { this.symDecodeStringCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaWSSignatureStringCompletedEventHandler szcaWSSignatureStringCompleted {
            // Like the other accessors, this one reads, combines and writes the field in separate
            // steps.
            add { this.signatureStringCompleted += value; }
            remove { this.signatureStringCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaGetEXCertInfoCompletedEventHandler szcaGetEXCertInfoCompleted {
            add { this.getExCertInfoCompleted += value; }
            remove { this.getExCertInfoCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaEnvelopForSM2CompletedEventHandler szcaEnvelopForSM2Completed {
            add { this.envelopForSm2Completed += value; }
            remove { this.envelopForSm2Completed -= value; }
        }
        
        /// <remarks/>
        public event rsaDeviceSignFileP1CompletedEventHandler rsaDeviceSignFileP1Completed {
            add { this.deviceSignFileP1Completed += value; }
            remove { this.deviceSignFileP1Completed -= value; }
        }
        
        /// <remarks/>
        public event szcaGetCertInfoForSM2CompletedEventHandler szcaGetCertInfoForSM2Completed {
            // The field keeps the subscribers reachable until they are removed, as long as this
            // client object is alive.
            add { this.getCertInfoForSm2Completed += value; }
            remove { this.getCertInfoForSm2Completed -= value; }
        }
        
        /// <remarks/>
        public event szcaWSCertificateValidateStringCompletedEventHandler szcaWSCertificateValidateStringCompleted {
            add { this.certificateValidateStringCompleted += value; }
            remove { this.certificateValidateStringCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaWSEnCryptStringCompletedEventHandler szcaWSEnCryptStringCompleted {
            // The backing field here begins with a capital letter, and the accessors must name it
            // exactly as it is declared.
            add { this.EnCryptStringCompleted += value; }
            remove { this.EnCryptStringCompleted -= value; }
        }
        
        /// <remarks/>
        public event szcaWSSignatureValidatePkcs7FileForSM2CompletedEventHandler szcaWSSignatureValidatePkcs7FileForSM2Completed {
            add { this.SignatureValidatePkcs7FileForSM2Completed += value; }
            remove { this.SignatureValidatePkcs7FileForSM2Completed -= value; }
        }
        
        /// <remarks/>
        public event rsaDeviceVerifyFilep7CompletedEventHandler rsaDeviceVerifyFilep7Completed {
            // Both accessors point at the same field, so a handler added here is removed only
            // through this event's remove accessor.
            add { this.VerifyFilep7Completed += value; }
            remove { this.VerifyFilep7Completed -= value; }
        }
    }
}
