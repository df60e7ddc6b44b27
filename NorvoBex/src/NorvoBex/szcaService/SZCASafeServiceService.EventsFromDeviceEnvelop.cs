/*
 * Exposes the completion events of a SOAP client proxy, named after remote operations such as
 * certificate and signature validation, SM2 symmetric encoding and decoding, and device envelope
 * handling. Most events use explicit add and remove accessors that forward each subscription to a
 * private delegate field of the same handler type, so the public event name and the name of the
 * stored field differ. Code that raises one of these events has to invoke the private field,
 * because an event with custom accessors cannot be invoked through its own name. The unenvelope
 * event is the exception: it is a field-like event and is raised through its own name.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace NorvoBex.szcaService {
    public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Holds the combined handler list behind rsaDeviceEnvelopCompleted. It starts as null, so
        /// raising it when nobody has subscribed needs a null check.
        /// </summary>
        private rsaDeviceEnvelopCompletedEventHandler DeviceEnvelopCompleted;
        
        private szcaWSValidateTSADateStringCompletedEventHandler ValidateTSADateStringCompleted;
        
        private szcaWSCertValidateCompletedEventHandler CertValidateCompleted;
        
        private szcaGetServerCertInfoCompletedEventHandler GetServerCertInfoCompleted;
        
        private szcaGetRootCertInfoForSM2CompletedEventHandler GetRootCertInfoForSM2Completed;
        
        private szcaCheckAppLoginCompletedEventHandler CheckAppLoginCompleted;
        
        private szcaWSCertValidateSM2CompletedEventHandler CertValidateSM2Completed;
        
        private szcaGetCertInforeturnCompletedEventHandler GetCertInforeturnCompleted;
        
        private szcaWSSignatureValidatePkcs7StringCompletedEventHandler SignatureValidatePkcs7StringCompleted;
        
        private szcaWSCertificateValidateForCRLCompletedEventHandler CertificateValidateForCRLCompleted;
        
        /// <summary>
        /// From here on the backing fields start with a lowercase letter. Each one still pairs with
        /// the event whose name is the field name capitalised and prefixed with szca or szcaWS, as
        /// the accessors below show.
        /// </summary>
        private szcaGetEXCertInfoForSM2CompletedEventHandler getEXCertInfoForSM2Completed;
        
        private szcaGetServerCertInfoForSM2CompletedEventHandler getServerCertInfoForSM2Completed;
        
        private szcaWSSymCodeStringForSM2CompletedEventHandler symCodeStringForSM2Completed;
        
        private szcaWSSignatureValidateSM2CompletedEventHandler signatureValidateSM2Completed;
        
        private szcaGetCertInforeturnForSM2CompletedEventHandler getCertInforeturnForSM2Completed;
        
        private szcaWSSymDecodeStringForSM2CompletedEventHandler symDecodeStringForSM2Completed;
        
        private szcaGetEXCertInfoSM2CompletedEventHandler getEXCertInfoSM2Completed;

        /// <summary>
        /// Using += builds a new combined delegate and leaves the old one unchanged. A handler
        /// added twice therefore runs twice, and -= removes only its last occurrence. Removing a
        /// handler that was never added changes nothing.
        /// </summary>
        public event rsaDeviceEnvelopCompletedEventHandler rsaDeviceEnvelopCompleted {
            add { DeviceEnvelopCompleted += value; }
            remove { DeviceEnvelopCompleted -= value; }
        }

        /// <summary>
        /// As with every accessor pair here, adding or removing a null handler leaves the backing
        /// field as it was.
        /// </summary>
        public event szcaWSValidateTSADateStringCompletedEventHandler szcaWSValidateTSADateStringCompleted {
            add { ValidateTSADateStringCompleted += value; }
            remove { ValidateTSADateStringCompleted -= value; }
        }

        public event szcaWSCertValidateCompletedEventHandler szcaWSCertValidateCompleted {
            add { CertValidateCompleted += value; }
            remove { CertValidateCompleted -= value; }
        }

        public event szcaGetServerCertInfoCompletedEventHandler szcaGetServerCertInfoCompleted {
            add { GetServerCertInfoCompleted += value; }
            remove { GetServerCertInfoCompleted -= value; }
        }

        public event szcaGetRootCertInfoForSM2CompletedEventHandler szcaGetRootCertInfoForSM2Completed {
            add { GetRootCertInfoForSM2Completed += value; }
            remove { GetRootCertInfoForSM2Completed -= value; }
        }

        public event szcaCheckAppLoginCompletedEventHandler szcaCheckAppLoginCompleted {
            add { CheckAppLoginCompleted += value; }
            remove { CheckAppLoginCompleted -= value; }
        }

        public event szcaWSCertValidateSM2CompletedEventHandler szcaWSCertValidateSM2Completed {
            add { CertValidateSM2Completed += value; }
            remove { CertValidateSM2Completed -= value; }
        }

        public event szcaGetCertInforeturnCompletedEventHandler szcaGetCertInforeturnCompleted {
            add { GetCertInforeturnCompleted += value; }
            remove { GetCertInforeturnCompleted -= value; }
        }

        public event szcaWSSignatureValidatePkcs7StringCompletedEventHandler szcaWSSignatureValidatePkcs7StringCompleted {
            add { SignatureValidatePkcs7StringCompleted += value; }
            remove { SignatureValidatePkcs7StringCompleted -= value; }
        }

        public event szcaWSCertificateValidateForCRLCompletedEventHandler szcaWSCertificateValidateForCRLCompleted {
            add { CertificateValidateForCRLCompleted += value; }
            remove { CertificateValidateForCRLCompleted -= value; }
        }

        /// <summary>
        /// This event stores into getEXCertInfoForSM2Completed, which is a separate field from
        /// getEXCertInfoSM2Completed further down. Their subscribers are never shared.
        /// </summary>
        public event szcaGetEXCertInfoForSM2CompletedEventHandler szcaGetEXCertInfoForSM2Completed {
            add { getEXCertInfoForSM2Completed += value; }
            remove { getEXCertInfoForSM2Completed -= value; }
        }

        /// <summary>
        /// This field-like event has no private field declared here, and its handler list is kept
        /// apart from the fields above. Inside the class it is raised through this name.
        /// </summary>
        public event rsaDeviceUnenvelopCompletedEventHandler rsaDeviceUnenvelopCompleted;

        /// <summary>
        /// For the SM2 events below, the handler type on the event and on its backing field match
        /// one to one. Changing one of them means changing both.
        /// </summary>
        public event szcaGetServerCertInfoForSM2CompletedEventHandler szcaGetServerCertInfoForSM2Completed {
            add { getServerCertInfoForSM2Completed += value; }
            remove { getServerCertInfoForSM2Completed -= value; }
        }

        public event szcaWSSymCodeStringForSM2CompletedEventHandler szcaWSSymCodeStringForSM2Completed {
            add { symCodeStringForSM2Completed += value; }
            remove { symCodeStringForSM2Completed -= value; }
        }

        public event szcaWSSignatureValidateSM2CompletedEventHandler szcaWSSignatureValidateSM2Completed {
            add { signatureValidateSM2Completed += value; }
            remove { signatureValidateSM2Completed -= value; }
        }

        public event szcaGetCertInforeturnForSM2CompletedEventHandler szcaGetCertInforeturnForSM2Completed {
            add { getCertInforeturnForSM2Completed += value; }
            remove { getCertInforeturnForSM2Completed -= value; }
        }

        public event szcaWSSymDecodeStringForSM2CompletedEventHandler szcaWSSymDecodeStringForSM2Completed {
            add { symDecodeStringForSM2Completed += value; }
            remove { symDecodeStringForSM2Completed -= value; }
        }

        /// <summary>
        /// The field getEXCertInfoSM2Completed lacks the "For" of the similar event above. Raising
        /// the wrong one of the two would notify the other event's subscribers.
        /// </summary>
        public event szcaGetEXCertInfoSM2CompletedEventHandler szcaGetEXCertInfoSM2Completed {
            add { getEXCertInfoSM2Completed += value; }
            remove { getEXCertInfoSM2Completed -= value; }
        }
    }
}
