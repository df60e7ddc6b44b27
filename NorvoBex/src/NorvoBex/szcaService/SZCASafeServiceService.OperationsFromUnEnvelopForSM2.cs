/*
 * Turns each operation of a remote SOAP service into typed C# calls on a partial class derived
 * from SoapHttpClientProtocol, with a blocking form and an event-based asynchronous form for each.
 * The blocking form packs its arguments into an object array in parameter order, passes that array
 * with the operation name to Invoke, and casts the first result to string. The asynchronous form
 * creates one SendOrPostCallback per operation on first use, stores it in a field and hands it to
 * InvokeAsync. On completion it rewraps the library's event args in an operation-specific type and
 * raises the matching handler field, if one is set. Warning 1591 is switched off for the class and
 * restored after it.
 */
#pragma warning disable 1591

namespace NorvoBex.szcaService {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// These attributes fix the wire format for szcaUnEnvelopForSM2 as document/literal and
        /// wrapped. The request body is a single element named after the operation, in the request
        /// namespace, holding one unqualified child per parameter. The unqualified child named
        /// "return" in the reply becomes the result. No ElementName is given, so the parameter name
        /// itself is the element name sent, and renaming data changes the request the service
        /// receives. Because IsNullable is not set, a null string is left out of the request rather
        /// than sent as a nil element.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaUnEnvelopForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // Invoke looks the operation up by this name on the proxy type and serializes the
            // array against that method's parameters. It sends the request to the proxy's Url and
            // blocks the calling thread until the reply has been read or the Timeout expires. A
            // SOAP fault from the service is thrown here as a SoapException, and transport
            // failures also arrive as exceptions, never as a return value.
            object[] results = this.Invoke("szcaUnEnvelopForSM2", new object[] {
                        data});
            // The first element of the returned array holds the deserialized return value. The
            // cast is a plain reference conversion, so a null result passes through as null
            // instead of throwing.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// This convenience overload starts the same call as the blocking method, but with no
        /// caller state.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaUnEnvelopForSM2Async(string data) {
            // Passing null as userState makes the completion args report a null UserState, so a
            // handler can't tell two overlapping calls of this operation apart by their state.
            this.szcaUnEnvelopForSM2Async(data, null);
        }
        
        /// <summary>
        /// Starts the call without blocking the caller. The outcome, including any failure, reaches
        /// callers only through the handler raised in OnUnEnvelopForSM2Completed, never as a return
        /// value or a thrown exception here.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaUnEnvelopForSM2Async(string data, object userState) {
            // The callback delegate is built on the first asynchronous call of this operation and
            // then kept, so every later call shares one instance bound to this proxy.
            if ((this.szcaUnEnvelopForSM2OperationCompleted == null)) {
                this.szcaUnEnvelopForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnEnvelopForSM2Completed);
            }
            // InvokeAsync returns at once. When the request finishes, the library posts the
            // callback through the synchronization context captured when the call began, so in a
            // UI application the handler runs on the thread that started it. The userState given
            // here comes back unchanged in the completion args.
            this.InvokeAsync("szcaUnEnvelopForSM2", new object[] {
                        data}, this.szcaUnEnvelopForSM2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the library's completion notice for szcaUnEnvelopForSM2 and forwards it to
        /// subscribers as a typed event.
        /// </summary>
        private void OnUnEnvelopForSM2Completed(object arg) {
            // With no handler attached, the result and any Error are dropped without notice. The
            // test also keeps the delegate call from throwing a NullReferenceException.
            if ((this.unEnvelopForSM2Handler != null)) {
                // This direct cast relies on the library always passing InvokeCompletedEventArgs
                // to the callback. Any other object would throw InvalidCastException.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed across as they stand, and
                // this proxy is the sender. The handler must check Error and Cancelled before
                // reading a result, because a failed call still raises this event.
                this.unEnvelopForSM2Handler(this, new szcaUnEnvelopForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This operation uses the same binding as the others. Its three parameters become three
        /// sibling elements named certBase64, signData and data, in that order.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSSignatureValidateString([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signData, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // The array is matched to the parameters by position, not by name. If it were written
            // as data, signData, certBase64, the certificate text would travel inside the data
            // element and the service would see the values swapped.
            object[] results = this.Invoke("szcaWSSignatureValidateString", new object[] {
                        certBase64,
                        signData,
                        data});
            // Any null or missing reply value surfaces as a null string, so callers comparing the
            // result against an expected text must handle null first.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureValidateStringAsync(string certBase64, string signData, string data) {
            // Forwards with null state. The argument order must stay certBase64, signData, data to
            // match the four-argument overload.
            this.szcaWSSignatureValidateStringAsync(certBase64, signData, data, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureValidateStringAsync(string certBase64, string signData, string data, object userState) {
            // The callback field and signatureValidateStringHandler are separate members, and this
            // callback is what links them. Pointing it at another operation's completion method
            // would raise the wrong event.
            if ((this.szcaWSSignatureValidateStringOperationCompleted == null)) {
                this.szcaWSSignatureValidateStringOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSSignatureValidateStringCompleted);
            }
            // The three values are sent in the same order as in the blocking call, so both forms
            // produce the same request body for the same arguments.
            this.InvokeAsync("szcaWSSignatureValidateString", new object[] {
                        certBase64,
                        signData,
                        data}, this.szcaWSSignatureValidateStringOperationCompleted, userState);
        }
        
        private void OnWSSignatureValidateStringCompleted(object arg) {
            // Only a subscriber on signatureValidateStringHandler sees this result. Handlers
            // attached for other operations never receive it, even though all share this proxy.
            if ((this.signatureValidateStringHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The args object receives the raw Results array, not an extracted string, so
                // reading the typed result is left to that args type.
                this.signatureValidateStringHandler(this, new szcaWSSignatureValidateStringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same document/literal wrapped binding, with a single string parameter.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSDecryptStringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string edcryptedString) {
            // edcryptedString is sent under its name as written, so correcting its spelling would
            // rename the request element.
            object[] results = this.Invoke("szcaWSDecryptStringForSM2", new object[] {
                        edcryptedString});
            // The result comes back as a string, whatever its content. Any decoding of it is left
            // to the caller.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSDecryptStringForSM2Async(string edcryptedString) {
            // Forwards to the two-argument overload with null state.
            this.szcaWSDecryptStringForSM2Async(edcryptedString, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSDecryptStringForSM2Async(string edcryptedString, object userState) {
            // Lazy creation happens per operation, so starting this call does not create the
            // callbacks of any other operation.
            if ((this.szcaWSDecryptStringForSM2OperationCompleted == null)) {
                this.szcaWSDecryptStringForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSDecryptStringForSM2Completed);
            }
            // The same callback instance serves every pending call of this operation. Calls are
            // told apart only by the userState passed here.
            this.InvokeAsync("szcaWSDecryptStringForSM2", new object[] {
                        edcryptedString}, this.szcaWSDecryptStringForSM2OperationCompleted, userState);
        }
        
        private void OnWSDecryptStringForSM2Completed(object arg) {
            // The handler field decryptStringForSM2Handler is checked on every completion. A
            // subscriber added after the call started but before it finished still receives the
            // result.
            if ((this.decryptStringForSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the args type specific to szcaWSDecryptStringForSM2 from the library's
                // args.
                this.decryptStringForSM2Handler(this, new szcaWSDecryptStringForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSSignatureSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // The single data string is serialized as the only child of the wrapper element.
            object[] results = this.Invoke("szcaWSSignatureSM2", new object[] {
                        data});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureSM2Async(string data) {
            // Null state here makes the completion args' UserState null.
            this.szcaWSSignatureSM2Async(data, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureSM2Async(string data, object userState) {
            if ((this.szcaWSSignatureSM2OperationCompleted == null)) {
                // A later async call finds the field already set and skips creating the callback
                // again.
                this.szcaWSSignatureSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSSignatureSM2Completed);
            }
            // The operation name must match the blocking method's name exactly, because
            // InvokeAsync finds the binding attributes through it.
            this.InvokeAsync("szcaWSSignatureSM2", new object[] {
                        data}, this.szcaWSSignatureSM2OperationCompleted, userState);
        }
        
        private void OnWSSignatureSM2Completed(object arg) {
            // If signatureSM2Handler is unset, the completion and any error it carries are
            // ignored.
            if ((this.signatureSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.signatureSM2Handler(this, new szcaWSSignatureSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rsaDeviceVerifyP7([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string p7, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // p7 and data are sent as two elements in that order. The proxy does no encoding or
            // checking of either string before sending.
            object[] results = this.Invoke("rsaDeviceVerifyP7", new object[] {
                        p7,
                        data});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void rsaDeviceVerifyP7Async(string p7, string data) {
            // Forwards with null state, keeping p7 before data.
            this.rsaDeviceVerifyP7Async(p7, data, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void rsaDeviceVerifyP7Async(string p7, string data, object userState) {
            if ((this.rsaDeviceVerifyP7OperationCompleted == null)) {
                // The completion method used here is OnDeviceVerifyP7Completed, which raises
                // rsaDeviceVerifyP7Handler.
                this.rsaDeviceVerifyP7OperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeviceVerifyP7Completed);
            }
            // The userState is not sent to the service. It stays on the client side and is only
            // handed back in the completion args.
            this.InvokeAsync("rsaDeviceVerifyP7", new object[] {
                        p7,
                        data}, this.rsaDeviceVerifyP7OperationCompleted, userState);
        }
        
        private void OnDeviceVerifyP7Completed(object arg) {
            // A null handler means this operation's result is discarded.
            if ((this.rsaDeviceVerifyP7Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.rsaDeviceVerifyP7Handler(this, new rsaDeviceVerifyP7CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSEnCryptStringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // A string passed here is sent as element text. XML serialization escapes characters
            // such as < and & in it, so the caller need not escape them.
            object[] results = this.Invoke("szcaWSEnCryptStringForSM2", new object[] {
                        data});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSEnCryptStringForSM2Async(string data) {
            // Forwards to the overload with state, passing null.
            this.szcaWSEnCryptStringForSM2Async(data, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSEnCryptStringForSM2Async(string data, object userState) {
            if ((this.szcaWSEnCryptStringForSM2OperationCompleted == null)) {
                // The callback is stored once, so a second call doesn't replace the first call's
                // delegate.
                this.szcaWSEnCryptStringForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSEnCryptStringForSM2Completed);
            }
            // Two overlapping calls with the same non-null userState can't be told apart by the
            // handler. Distinct state objects keep their completions separable.
            this.InvokeAsync("szcaWSEnCryptStringForSM2", new object[] {
                        data}, this.szcaWSEnCryptStringForSM2OperationCompleted, userState);
        }
        
        private void OnWSEnCryptStringForSM2Completed(object arg) {
            // enCryptStringForSM2Handler is the only subscriber point for this operation's
            // completions.
            if ((this.enCryptStringForSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.enCryptStringForSM2Handler(this, new szcaWSEnCryptStringForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string getExtValFromP7s([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string p7s, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string oid) {
            // getExtValFromP7s sends both strings unchanged, and the oid value is neither parsed
            // nor validated on this side.
            object[] results = this.Invoke("getExtValFromP7s", new object[] {
                        p7s,
                        oid});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void getExtValFromP7sAsync(string p7s, string oid) {
            // Forwards with null state, keeping p7s before oid.
            this.getExtValFromP7sAsync(p7s, oid, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void getExtValFromP7sAsync(string p7s, string oid, object userState) {
            if ((this.getExtValFromP7sOperationCompleted == null)) {
                // This callback routes completions to OnGetExtValFromP7sCompleted and so to
                // extValFromP7sHandler.
                this.getExtValFromP7sOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExtValFromP7sCompleted);
            }
            // The argument array here must list p7s then oid, like the blocking call.
            this.InvokeAsync("getExtValFromP7s", new object[] {
                        p7s,
                        oid}, this.getExtValFromP7sOperationCompleted, userState);
        }
        
        private void OnGetExtValFromP7sCompleted(object arg) {
            // The result reaches callers only if extValFromP7sHandler is attached when the call
            // completes.
            if ((this.extValFromP7sHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.extValFromP7sHandler(this, new getExtValFromP7sCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string certValidateFromBase64([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string info, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signInfo) {
            // The three strings are sent in the order certBase64, info, signInfo. Swapping info
            // and signInfo in this array would exchange their element contents.
            object[] results = this.Invoke("certValidateFromBase64", new object[] {
                        certBase64,
                        info,
                        signInfo});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void certValidateFromBase64Async(string certBase64, string info, string signInfo) {
            // Forwards with null state.
            this.certValidateFromBase64Async(certBase64, info, signInfo, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void certValidateFromBase64Async(string certBase64, string info, string signInfo, object userState) {
            if ((this.certValidateFromBase64OperationCompleted == null)) {
                // Bound to OnCertValidateFromBase64Completed, which raises
                // certValidateFromBase64Handler.
                this.certValidateFromBase64OperationCompleted = new System.Threading.SendOrPostCallback(this.OnCertValidateFromBase64Completed);
            }
            // This call does not block, and an exception from the service appears only in the
            // completion args' Error.
            this.InvokeAsync("certValidateFromBase64", new object[] {
                        certBase64,
                        info,
                        signInfo}, this.certValidateFromBase64OperationCompleted, userState);
        }
        
        private void OnCertValidateFromBase64Completed(object arg) {
            // No handler means no notice of success or failure for this call.
            if ((this.certValidateFromBase64Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.certValidateFromBase64Handler(this, new certValidateFromBase64CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSGetPKCS7SignatureString([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
            // Sends the single data string, and the reply's return element becomes the result.
            object[] results = this.Invoke("szcaWSGetPKCS7SignatureString", new object[] {
                        data});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSGetPKCS7SignatureStringAsync(string data) {
            // Forwards with null state.
            this.szcaWSGetPKCS7SignatureStringAsync(data, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSGetPKCS7SignatureStringAsync(string data, object userState) {
            if ((this.szcaWSGetPKCS7SignatureStringOperationCompleted == null)) {
                // Created on first use and reused afterwards, like the other operations'
                // callbacks.
                this.szcaWSGetPKCS7SignatureStringOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSGetPKCS7SignatureStringCompleted);
            }
            this.InvokeAsync("szcaWSGetPKCS7SignatureString", new object[] {
                        data}, this.szcaWSGetPKCS7SignatureStringOperationCompleted, userState);
        }
        
        private void OnWSGetPKCS7SignatureStringCompleted(object arg) {
            // getPkcs7SignatureStringHandler receives the completions of
            // szcaWSGetPKCS7SignatureString.
            if ((this.getPkcs7SignatureStringHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPkcs7SignatureStringHandler(this, new szcaWSGetPKCS7SignatureStringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSGetPKCS7SignatureFileForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string filepath, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string outpath) {
            // This method opens no file. filepath and outpath are sent as plain text in the
            // request, so nothing is read from or written to the local disk by this call.
            object[] results = this.Invoke("szcaWSGetPKCS7SignatureFileForSM2", new object[] {
                        filepath,
                        outpath});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSGetPKCS7SignatureFileForSM2Async(string filepath, string outpath) {
            // Forwards with null state, keeping filepath before outpath.
            this.szcaWSGetPKCS7SignatureFileForSM2Async(filepath, outpath, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSGetPKCS7SignatureFileForSM2Async(string filepath, string outpath, object userState) {
            if ((this.szcaWSGetPKCS7SignatureFileForSM2OperationCompleted == null)) {
                // Bound to OnWSGetPKCS7SignatureFileForSM2Completed.
                this.szcaWSGetPKCS7SignatureFileForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSGetPKCS7SignatureFileForSM2Completed);
            }
            // The two path strings are sent in the same order as in the blocking call.
            this.InvokeAsync("szcaWSGetPKCS7SignatureFileForSM2", new object[] {
                        filepath,
                        outpath}, this.szcaWSGetPKCS7SignatureFileForSM2OperationCompleted, userState);
        }
        
        private void OnWSGetPKCS7SignatureFileForSM2Completed(object arg) {
            // getPkcs7SignatureFileForSM2Handler must be attached before completion for the result
            // to be seen.
            if ((this.getPkcs7SignatureFileForSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPkcs7SignatureFileForSM2Handler(this, new szcaWSGetPKCS7SignatureFileForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSSignatureValidatePkcs7StringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signdata, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certbase64) {
            // The order here is signdata then certbase64, the reverse of
            // szcaWSSignatureValidateString, which puts the certificate first. Arguments moved
            // from one call to the other must be reordered.
            object[] results = this.Invoke("szcaWSSignatureValidatePkcs7StringForSM2", new object[] {
                        signdata,
                        certbase64});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureValidatePkcs7StringForSM2Async(string signdata, string certbase64) {
            // Forwards with null state, keeping signdata before certbase64.
            this.szcaWSSignatureValidatePkcs7StringForSM2Async(signdata, certbase64, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureValidatePkcs7StringForSM2Async(string signdata, string certbase64, object userState) {
            if ((this.szcaWSSignatureValidatePkcs7StringForSM2OperationCompleted == null)) {
                // Bound to OnWSSignatureValidatePkcs7StringForSM2Completed.
                this.szcaWSSignatureValidatePkcs7StringForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSSignatureValidatePkcs7StringForSM2Completed);
            }
            // Both values travel in the same order as in the blocking call.
            this.InvokeAsync("szcaWSSignatureValidatePkcs7StringForSM2", new object[] {
                        signdata,
                        certbase64}, this.szcaWSSignatureValidatePkcs7StringForSM2OperationCompleted, userState);
        }
        
        private void OnWSSignatureValidatePkcs7StringForSM2Completed(object arg) {
            // signatureValidatePkcs7StringForSM2Handler is the only route for this result.
            if ((this.signatureValidatePkcs7StringForSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.signatureValidatePkcs7StringForSM2Handler(this, new szcaWSSignatureValidatePkcs7StringForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaWSSignatureFileForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string infilepath, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string outfilepath) {
            // The two path strings go out as element text, and this proxy does nothing with them
            // locally.
            object[] results = this.Invoke("szcaWSSignatureFileForSM2", new object[] {
                        infilepath,
                        outfilepath});
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureFileForSM2Async(string infilepath, string outfilepath) {
            // Forwards with null state, keeping infilepath before outfilepath.
            this.szcaWSSignatureFileForSM2Async(infilepath, outfilepath, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaWSSignatureFileForSM2Async(string infilepath, string outfilepath, object userState) {
            if ((this.szcaWSSignatureFileForSM2OperationCompleted == null)) {
                // Bound to OnWSSignatureFileForSM2Completed.
                this.szcaWSSignatureFileForSM2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnWSSignatureFileForSM2Completed);
            }
            // This call returns at once, and the reply comes back through the stored callback.
            this.InvokeAsync("szcaWSSignatureFileForSM2", new object[] {
                        infilepath,
                        outfilepath}, this.szcaWSSignatureFileForSM2OperationCompleted, userState);
        }
        
        private void OnWSSignatureFileForSM2Completed(object arg) {
            // Without signatureFileForSM2Handler, the completion is dropped.
            if ((this.signatureFileForSM2Handler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.signatureFileForSM2Handler(this, new szcaWSSignatureFileForSM2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string szcaGetCertInfoSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int type) {
            // The int is boxed into the object array and serialized as an XML integer element
            // after base64EncodeCert.
            object[] results = this.Invoke("szcaGetCertInfoSM2", new object[] {
                        base64EncodeCert,
                        type});
            // The result is returned as a string whatever type value was sent.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void szcaGetCertInfoSM2Async(string base64EncodeCert, int type) {
            // Forwards to the overload that also takes userState, passing null.
            this.szcaGetCertInfoSM2Async(base64EncodeCert, type, null);
        }
    }
}

#pragma warning restore 1591
