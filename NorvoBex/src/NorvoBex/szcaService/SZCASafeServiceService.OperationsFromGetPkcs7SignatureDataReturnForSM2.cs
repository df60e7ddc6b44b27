/*
 * A partial SOAP client proxy that calls remote signing, signature-validation and
 * certificate-query operations, each both synchronously and asynchronously. Each operation has one
 * blocking method that returns the server's string reply, and a pair of Async overloads that send
 * the same request and return at once. When an async call finishes, the base protocol calls back
 * into a private completion method, which wraps the results in an operation-specific event-args
 * object and raises that operation's event. The operation name sent on the wire comes from a
 * string-table lookup by numeric key, and each operation's sync and async paths use the same key.
 * Each operation keeps its own callback delegate field, created on first use, and its own handler
 * field, which is shared with the event accessors.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Threading;

namespace NorvoBex.szcaService
{
public partial class SZCASafeServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

    /// <remarks/>
    public event szcaWSSymCodeStringCompletedEventHandler szcaWSSymCodeStringCompleted {
        // Explicit accessors route subscriptions to the private delegate field, so the class code
        // can raise the event by invoking that field directly; += and -= on delegates build new
        // combined instances, and removing a handler that was never added leaves the field
        // unchanged.
        add {
            this.symCodeStringHandler += value;
        }
        remove {
            this.symCodeStringHandler -= value;
        }
    }

    /// <remarks/>
    public event szcaAppLoginRequestCompletedEventHandler szcaAppLoginRequestCompleted {
        // This event and its backing field are paired the same way as the one above: subscribers
        // reach only the field, and the operation methods raise the event through it.
        add {
            this.appLoginRequestCompletedHandler += value;
        }
        remove {
            this.appLoginRequestCompletedHandler -= value;
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaGetPkcs7SignatureDataReturnForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signdata) {
        // Invoke serializes the argument array in order as the wrapped, literal body, blocks until
        // the reply arrives, and returns an object array whose first item is the unwrapped
        // "return" element, cast here to string; SOAP faults and transport errors surface as
        // exceptions from Invoke rather than as a return value.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1594980), new object[] { signdata })[0]));
    }

    /// <remarks/>
    public void szcaGetPkcs7SignatureDataReturnForSM2Async(string signdata) {
        // Passing a null userState means completion events cannot be told apart by state, so
        // callers running several of these calls at once should use the overload below with a
        // distinct state object.
        this.szcaGetPkcs7SignatureDataReturnForSM2Async(signdata, null);
    }

    /// <remarks/>
    public void szcaGetPkcs7SignatureDataReturnForSM2Async(string signdata, object userState) {
        // The callback is built once and kept, so later calls reuse the same delegate instead of
        // allocating a new one for each request.
        if ((this.getPkcs7SignForSm2Callback == null)) {
            this.getPkcs7SignForSm2Callback = new System.Threading.SendOrPostCallback(this.OnGetPkcs7SignForSm2Completed);
        }
        // InvokeAsync queues the request and returns at once; on completion the base class posts
        // the callback through the synchronization context captured at call time, so the handler
        // runs on the caller's UI thread where one exists. A non-null userState that matches a
        // still-pending call is rejected by the base class.
        this.InvokeAsync(StringTable.StringTable.GetString2(1594980), new object[] { signdata}, this.getPkcs7SignForSm2Callback, userState);
    }

    /// <summary>
    /// Completion target for every async call of this operation; arg is the
    /// InvokeCompletedEventArgs built by the base protocol.
    /// </summary>
    private void OnGetPkcs7SignForSm2Completed(object arg) {
        // With no subscriber, the reply or error is simply dropped, and the caller gets no signal
        // that the call ended.
        if ((this.getPkcs7SignForSm2Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Results, Error, Cancelled and UserState are copied unchanged into the typed args, so
            // a failed call still raises the event with Error set, and handlers must check Error
            // or Cancelled before reading the result.
            this.getPkcs7SignForSm2Handler(this, new szcaGetPkcs7SignatureDataReturnForSM2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaWSSignatureValidateFileForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string datafilepath, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string criptfilepath, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certbase64) {
        // The three arguments go in this order, and the server matches them by position in the
        // wrapper element, so swapping datafilepath and criptfilepath would change what is
        // validated without any error on the client side.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595058), new object[] { datafilepath, criptfilepath, certbase64})[0]));
    }

    /// <remarks/>
    public void szcaWSSignatureValidateFileForSM2Async(string datafilepath, string criptfilepath, string certbase64) {
        // Same null-userState rule as the other overloads: fine for one call at a time, ambiguous
        // when several are in flight.
        this.szcaWSSignatureValidateFileForSM2Async(datafilepath, criptfilepath, certbase64, null);
    }

    /// <remarks/>
    public void szcaWSSignatureValidateFileForSM2Async(string datafilepath, string criptfilepath, string certbase64, object userState) {
        // Each operation has its own callback field, so every completion is routed to the matching
        // typed event.
        if ((this.validateFileForSm2Callback == null)) {
            this.validateFileForSm2Callback = new System.Threading.SendOrPostCallback(this.OnValidateFileForSm2Completed);
        }
        // The argument array must match the sync method's order, because the same message layout
        // is used for both paths.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595058), new object[] { datafilepath, criptfilepath, certbase64}, this.validateFileForSm2Callback, userState);
    }

    /// <summary>
    /// Raises the file-validation event; any exception thrown by a subscriber propagates out of
    /// this callback on the posting thread.
    /// </summary>
    private void OnValidateFileForSm2Completed(object arg) {
        if ((this.validateFileForSm2Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.validateFileForSm2Handler(this, new szcaWSSignatureValidateFileForSM2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaGetPkcs7SignatureDataReturn([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signdata) {
        // Same single-argument pattern as the SM2 variant, but it uses its own string-table key,
        // so the two requests differ only in the operation name sent.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595128), new object[] { signdata })[0]));
    }

    /// <remarks/>
    public void szcaGetPkcs7SignatureDataReturnAsync(string signdata) {
        this.szcaGetPkcs7SignatureDataReturnAsync(signdata, null);
    }

    /// <remarks/>
    public void szcaGetPkcs7SignatureDataReturnAsync(string signdata, object userState) {
        // Lazy creation means the first async call of this operation allocates the delegate and
        // every later call reuses it.
        if ((this.getPkcs7SignatureDataCallback == null)) {
            this.getPkcs7SignatureDataCallback = new System.Threading.SendOrPostCallback(this.OnGetPkcs7SignatureDataCompleted);
        }
        // Completion is reported only through the event raised by
        // OnGetPkcs7SignatureDataCompleted, because this method returns before the reply arrives.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595128), new object[] { signdata}, this.getPkcs7SignatureDataCallback, userState);
    }

    private void OnGetPkcs7SignatureDataCompleted(object arg) {
        if ((this.getPkcs7SignatureDataHandler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // The typed args come from the Results array, whose first item carries the string
            // reply, just as in the blocking path.
            this.getPkcs7SignatureDataHandler(this, new szcaGetPkcs7SignatureDataReturnCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string rsaDeviceSignFileP7([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg1) {
        // arg0 and arg1 are sent as unqualified child elements in this order; the parameter names
        // give no hint of meaning, so the order here is the only contract the client code
        // enforces.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595194), new object[] { arg0, arg1})[0]));
    }

    /// <remarks/>
    public void rsaDeviceSignFileP7Async(string arg0, string arg1) {
        // Delegates to the overload with a null userState.
        this.rsaDeviceSignFileP7Async(arg0, arg1, null);
    }

    /// <remarks/>
    public void rsaDeviceSignFileP7Async(string arg0, string arg1, object userState) {
        // Created on first use and kept for the life of this proxy instance.
        if ((this.deviceSignFileP7Callback == null)) {
            this.deviceSignFileP7Callback = new System.Threading.SendOrPostCallback(this.OnDeviceSignFileP7Completed);
        }
        // Any exception from the transport is reported later through the completed event's Error
        // property rather than thrown here.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595194), new object[] { arg0, arg1}, this.deviceSignFileP7Callback, userState);
    }

    private void OnDeviceSignFileP7Completed(object arg) {
        if ((this.deviceSignFileP7Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // The args type is specific to this operation, so handlers of other events never
            // receive this call's result.
            this.deviceSignFileP7Handler(this, new rsaDeviceSignFileP7CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string certValidateFromP7s([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string p7s) {
        // A single string argument is sent and a single string reply is returned; what the reply
        // contains is decided by the server, not by this proxy.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595236), new object[] { p7s})[0]));
    }

    /// <remarks/>
    public void certValidateFromP7sAsync(string p7s) {
        // Delegates to the overload with a null userState.
        this.certValidateFromP7sAsync(p7s, null);
    }

    /// <remarks/>
    public void certValidateFromP7sAsync(string p7s, object userState) {
        // Same lazy, once-per-instance delegate creation as the other operations.
        if ((this.validateFromP7sCallback == null)) {
            this.validateFromP7sCallback = new System.Threading.SendOrPostCallback(this.OnCertValidateFromP7sCompleted);
        }
        // Uses the same string-table key as the blocking method above, so both paths address the
        // same remote operation.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595236), new object[] { p7s}, this.validateFromP7sCallback, userState);
    }

    private void OnCertValidateFromP7sCompleted(object arg) {
        if ((this.validateFromP7sHandler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Raised only when a handler is attached, and always on the context captured when the
            // async call was started.
            this.validateFromP7sHandler(this, new certValidateFromP7sCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaWSSignatureValidateStringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string signData, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
        // Argument order is certBase64, then signData, then data; the async overload below must
        // send them in the same order.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595278), new object[] { certBase64, signData, data})[0]));
    }

    /// <remarks/>
    public void szcaWSSignatureValidateStringForSM2Async(string certBase64, string signData, string data) {
        // Delegates to the overload with a null userState.
        this.szcaWSSignatureValidateStringForSM2Async(certBase64, signData, data, null);
    }

    /// <remarks/>
    public void szcaWSSignatureValidateStringForSM2Async(string certBase64, string signData, string data, object userState) {
        // Delegate creation is deferred until the first async call of this operation.
        if ((this.validateStringForSm2Callback == null)) {
            this.validateStringForSm2Callback = new System.Threading.SendOrPostCallback(this.OnValidateStringForSm2Completed);
        }
        // Request parameters mirror the blocking call so both produce identical message bodies.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595278), new object[] { certBase64, signData, data}, this.validateStringForSm2Callback, userState);
    }

    private void OnValidateStringForSm2Completed(object arg) {
        if ((this.validateStringForSm2Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Cancelled and Error are passed through, so handlers can tell a cancelled call apart
            // from one that failed.
            this.validateStringForSm2Handler(this, new szcaWSSignatureValidateStringForSM2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string rsaDeviceSignP7([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
        // Blocks the calling thread for the whole network round trip; on a UI thread, the Async
        // overloads avoid freezing the interface.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595352), new object[] { data})[0]));
    }

    /// <remarks/>
    public void rsaDeviceSignP7Async(string data) {
        // Delegates to the overload with a null userState.
        this.rsaDeviceSignP7Async(data, null);
    }

    /// <remarks/>
    public void rsaDeviceSignP7Async(string data, object userState) {
        // Created once per proxy instance and reused by every later call.
        if ((this.deviceSignP7Callback == null)) {
            this.deviceSignP7Callback = new System.Threading.SendOrPostCallback(this.OnDeviceSignP7Completed);
        }
        // Returns immediately; the reply arrives through the event raised by
        // OnDeviceSignP7Completed.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595352), new object[] { data}, this.deviceSignP7Callback, userState);
    }

    private void OnDeviceSignP7Completed(object arg) {
        if ((this.deviceSignP7Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Wraps the base results in this operation's own args type before raising the event.
            this.deviceSignP7Handler(this, new rsaDeviceSignP7CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaWSSignatureStringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
        // Sends only the data string; no certificate or key is passed from the client in this
        // call.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595386), new object[] { data})[0]));
    }

    /// <remarks/>
    public void szcaWSSignatureStringForSM2Async(string data) {
        // Delegates to the overload with a null userState.
        this.szcaWSSignatureStringForSM2Async(data, null);
    }

    /// <remarks/>
    public void szcaWSSignatureStringForSM2Async(string data, object userState) {
        // Created once per proxy instance and reused by every later call.
        if ((this.signatureStringForSm2Callback == null)) {
            this.signatureStringForSm2Callback = new System.Threading.SendOrPostCallback(this.OnSignatureStringForSm2Completed);
        }
        // Uses the same string-table key as the blocking method so both paths reach one remote
        // operation.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595386), new object[] { data}, this.signatureStringForSm2Callback, userState);
    }

    private void OnSignatureStringForSm2Completed(object arg) {
        if ((this.signatureStringForSm2Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Subscribers read the reply from the typed args only after checking that Error is
            // null.
            this.signatureStringForSm2Handler(this, new szcaWSSignatureStringForSM2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaWSGetPKCS7SignatureStringForSM2([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
        // Same single-string request shape as the SM2 signing call above; only the looked-up
        // operation name differs.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595444), new object[] { data})[0]));
    }

    /// <remarks/>
    public void szcaWSGetPKCS7SignatureStringForSM2Async(string data) {
        // Delegates to the overload with a null userState.
        this.szcaWSGetPKCS7SignatureStringForSM2Async(data, null);
    }

    /// <remarks/>
    public void szcaWSGetPKCS7SignatureStringForSM2Async(string data, object userState) {
        // Created once per proxy instance and reused by every later call.
        if ((this.getPkcs7StringForSm2Callback == null)) {
            this.getPkcs7StringForSm2Callback = new System.Threading.SendOrPostCallback(this.OnGetPkcs7StringForSm2Completed);
        }
        // Queued without blocking; completion arrives through the dedicated callback below.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595444), new object[] { data}, this.getPkcs7StringForSm2Callback, userState);
    }

    private void OnGetPkcs7StringForSm2Completed(object arg) {
        if ((this.getPkcs7StringForSm2Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Forwards the result unchanged, including Error or Cancelled, through the event.
            this.getPkcs7StringForSm2Handler(this, new szcaWSGetPKCS7SignatureStringForSM2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string szcaGetCertInfo([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string base64EncodeCert, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int type) {
        // The int type travels as an XML integer element beside the certificate; the proxy passes
        // any value through without checking its range, so an invalid value is judged by the
        // server alone.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595518), new object[] { base64EncodeCert, type})[0]));
    }

    /// <remarks/>
    public void szcaGetCertInfoAsync(string base64EncodeCert, int type) {
        // Delegates to the overload with a null userState.
        this.szcaGetCertInfoAsync(base64EncodeCert, type, null);
    }

    /// <remarks/>
    public void szcaGetCertInfoAsync(string base64EncodeCert, int type, object userState) {
        // Created once per proxy instance and reused by every later call.
        if ((this.getCertInfoCallback == null)) {
            this.getCertInfoCallback = new System.Threading.SendOrPostCallback(this.OnGetCertInfoCompleted);
        }
        // Both arguments are boxed into the object array; the int is serialized back from its
        // boxed form.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595518), new object[] { base64EncodeCert, type}, this.getCertInfoCallback, userState);
    }

    private void OnGetCertInfoCompleted(object arg) {
        if ((this.getCertInfoHandler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // The result reaches subscribers only through the typed args, and only when a handler
            // is attached.
            this.getCertInfoHandler(this, new szcaGetCertInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <remarks/>
    [SoapDocumentMethodAttribute("", RequestNamespace="http://service.webservice.caau.szca.com/", ResponseNamespace="http://service.webservice.caau.szca.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string rsaDeviceSignP1([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string data) {
        // Same blocking single-argument request as the other signing calls, addressed by its own
        // string-table key.
        return ((string)(this.Invoke(StringTable.StringTable.GetString2(1595552), new object[] { data})[0]));
    }

    /// <remarks/>
    public void rsaDeviceSignP1Async(string data) {
        // Delegates to the overload with a null userState.
        this.rsaDeviceSignP1Async(data, null);
    }

    /// <remarks/>
    public void rsaDeviceSignP1Async(string data, object userState) {
        // Created once per proxy instance and reused by every later call.
        if ((this.deviceSignP1Callback == null)) {
            this.deviceSignP1Callback = new System.Threading.SendOrPostCallback(this.OnDeviceSignP1Completed);
        }
        // The blocking and async paths share one key, so changing it in only one place would split
        // them across different remote operations.
        this.InvokeAsync(StringTable.StringTable.GetString2(1595552), new object[] { data}, this.deviceSignP1Callback, userState);
    }

    private void OnDeviceSignP1Completed(object arg) {
        if ((this.deviceSignP1Handler != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Raises the last operation's event; it follows the same null check and pass-through
            // rules as every other completion method in this class.
            this.deviceSignP1Handler(this, new rsaDeviceSignP1CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
}
}
