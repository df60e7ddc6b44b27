/*
 * Holds one private multicast delegate per asynchronous operation of the SOAP client and exposes
 * each through a public event whose add and remove accessors combine handlers into, or remove them
 * from, that field. Outside code can only attach or detach handlers through the events. The fields
 * are private, so only code of SZCASafeServiceService, in any of its partial parts, can read or
 * invoke them. Each field starts null and goes back to null once its last handler is removed, so
 * any code that invokes one has to allow for null.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace NorvoBex.szcaService {
    public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Store for szcaWSCertificateValidateStringForSM2Completed. It stays null until the first
        /// handler is added, then holds a delegate whose invocation list has every added handler in
        /// the order they were added.
        /// </summary>
        private szcaWSCertificateValidateStringForSM2CompletedEventHandler certificateValidateStringForSM2Completed;
        
        private rsaDeviceVerifyP1CompletedEventHandler deviceVerifyP1Completed;
        
        private rsaDeviceVerifyFileP1CompletedEventHandler rsaDeviceVerifyFileP1Handler;

        private szcaWSgetTSADateStringCompletedEventHandler getTSADateStringCompleted;
        
        /// <summary>
        /// genSignerInfoCompleted2 backs the event genSignerInfoCompleted. The field cannot reuse
        /// the event's name because both are members of the same class.
        /// </summary>
        private genSignerInfoCompletedEventHandler genSignerInfoCompleted2;
        
        private szcaUnEnvelopForSM2CompletedEventHandler unEnvelopForSM2Handler;
        
        private szcaWSSignatureValidateStringCompletedEventHandler signatureValidateStringHandler;
        
        private szcaWSDecryptStringForSM2CompletedEventHandler decryptStringForSM2Handler;
        
        private szcaWSSignatureSM2CompletedEventHandler signatureSM2Handler;
        
        private rsaDeviceVerifyP7CompletedEventHandler rsaDeviceVerifyP7Handler;

        private getExtValFromP7sCompletedEventHandler extValFromP7sHandler;
        
        private szcaWSEnCryptStringForSM2CompletedEventHandler enCryptStringForSM2Handler;
        
        private certValidateFromBase64CompletedEventHandler certValidateFromBase64Handler;
        
        private szcaWSGetPKCS7SignatureStringCompletedEventHandler getPkcs7SignatureStringHandler;
        
        private szcaWSGetPKCS7SignatureFileForSM2CompletedEventHandler getPkcs7SignatureFileForSM2Handler;
        
        private szcaWSSignatureValidatePkcs7StringForSM2CompletedEventHandler signatureValidatePkcs7StringForSM2Handler;
        
        private szcaWSSignatureFileForSM2CompletedEventHandler signatureFileForSM2Handler;
        
        private szcaGetCertInfoSM2CompletedEventHandler certInfoSM2Handler;

        public event szcaWSCertificateValidateStringForSM2CompletedEventHandler szcaWSCertificateValidateStringForSM2Completed {
            // += calls Delegate.Combine. Adding the same handler twice puts it on the list twice,
            // so it runs twice per invocation, while adding null leaves the field unchanged.
            add { this.certificateValidateStringForSM2Completed += value; }
            // -= calls Delegate.Remove, which takes out only the last matching occurrence of the
            // handler. If the handler was never added, the field is left as it was.
            remove { this.certificateValidateStringForSM2Completed -= value; }
        }
        
        public event rsaDeviceVerifyP1CompletedEventHandler rsaDeviceVerifyP1Completed {
            // The public name rsaDeviceVerifyP1Completed maps onto the field
            // deviceVerifyP1Completed, so searching for the event name alone will not find its
            // store.
            add { this.deviceVerifyP1Completed += value; }
            remove { this.deviceVerifyP1Completed -= value; }
        }
        
        public event rsaDeviceVerifyFileP1CompletedEventHandler rsaDeviceVerifyFileP1Completed {
            add { this.rsaDeviceVerifyFileP1Handler += value; }
            remove { this.rsaDeviceVerifyFileP1Handler -= value; }
        }

        public event szcaWSgetTSADateStringCompletedEventHandler szcaWSgetTSADateStringCompleted {
            add { this.getTSADateStringCompleted += value; }
            remove { this.getTSADateStringCompleted -= value; }
        }
        
        public event genSignerInfoCompletedEventHandler genSignerInfoCompleted {
            add { this.genSignerInfoCompleted2 += value; }
            remove { this.genSignerInfoCompleted2 -= value; }
        }
        
        public event szcaUnEnvelopForSM2CompletedEventHandler szcaUnEnvelopForSM2Completed {
            add { this.unEnvelopForSM2Handler += value; }
            remove { this.unEnvelopForSM2Handler -= value; }
        }
        
        public event szcaWSSignatureValidateStringCompletedEventHandler szcaWSSignatureValidateStringCompleted {
            add { this.signatureValidateStringHandler += value; }
            remove { this.signatureValidateStringHandler -= value; }
        }
        
        public event szcaWSDecryptStringForSM2CompletedEventHandler szcaWSDecryptStringForSM2Completed {
            add { this.decryptStringForSM2Handler += value; }
            remove { this.decryptStringForSM2Handler -= value; }
        }
        
        public event szcaWSSignatureSM2CompletedEventHandler szcaWSSignatureSM2Completed {
            add { this.signatureSM2Handler += value; }
            remove { this.signatureSM2Handler -= value; }
        }
        
        public event rsaDeviceVerifyP7CompletedEventHandler rsaDeviceVerifyP7Completed {
            add { this.rsaDeviceVerifyP7Handler += value; }
            remove { this.rsaDeviceVerifyP7Handler -= value; }
        }

        public event getExtValFromP7sCompletedEventHandler getExtValFromP7sCompleted {
            // Each accessor pair touches only its own field, so subscribing to one operation's
            // event never changes the handlers of another.
            add { this.extValFromP7sHandler += value; }
            remove { this.extValFromP7sHandler -= value; }
        }
        
        public event szcaWSEnCryptStringForSM2CompletedEventHandler szcaWSEnCryptStringForSM2Completed {
            add { this.enCryptStringForSM2Handler += value; }
            remove { this.enCryptStringForSM2Handler -= value; }
        }
        
        public event certValidateFromBase64CompletedEventHandler certValidateFromBase64Completed {
            add { this.certValidateFromBase64Handler += value; }
            remove { this.certValidateFromBase64Handler -= value; }
        }
        
        public event szcaWSGetPKCS7SignatureStringCompletedEventHandler szcaWSGetPKCS7SignatureStringCompleted {
            // With a handler added twice, one -= still leaves a copy attached, and the second -=
            // clears it. For example, two adds followed by one remove leaves one entry.
            add { this.getPkcs7SignatureStringHandler += value; }
            remove { this.getPkcs7SignatureStringHandler -= value; }
        }
        
        public event szcaWSGetPKCS7SignatureFileForSM2CompletedEventHandler szcaWSGetPKCS7SignatureFileForSM2Completed {
            add { this.getPkcs7SignatureFileForSM2Handler += value; }
            remove { this.getPkcs7SignatureFileForSM2Handler -= value; }
        }
        
        public event szcaWSSignatureValidatePkcs7StringForSM2CompletedEventHandler szcaWSSignatureValidatePkcs7StringForSM2Completed {
            add { this.signatureValidatePkcs7StringForSM2Handler += value; }
            remove { this.signatureValidatePkcs7StringForSM2Handler -= value; }
        }
        
        public event szcaWSSignatureFileForSM2CompletedEventHandler szcaWSSignatureFileForSM2Completed {
            add { this.signatureFileForSM2Handler += value; }
            remove { this.signatureFileForSM2Handler -= value; }
        }
        
        public event szcaGetCertInfoSM2CompletedEventHandler szcaGetCertInfoSM2Completed {
            // Removing the final handler sets certInfoSM2Handler back to null rather than to an
            // empty delegate, as with every field here.
            add { this.certInfoSM2Handler += value; }
            remove { this.certInfoSM2Handler -= value; }
        }
    }
}
