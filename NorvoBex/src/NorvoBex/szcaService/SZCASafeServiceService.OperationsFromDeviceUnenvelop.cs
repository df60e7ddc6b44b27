/*
 * Exposes a set of remote SOAP operations as methods on a SoapHttpClientProtocol client, each in a
 * blocking form and an event-based asynchronous form. A blocking method packs its arguments into
 * an object array in parameter order, hands the array to Invoke under the operation's name, and
 * returns element 0 of the result array cast to string. Each asynchronous overload builds a
 * delegate to its private completion method once, keeps it in a per-operation field, and passes it
 * to InvokeAsync. The completion method turns the framework's InvokeCompletedEventArgs into an
 * operation-specific args type and raises the matching event. If no handler is attached when a
 * call finishes, its outcome, including any error, is dropped.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace NorvoBex.szcaService
{
	public partial class SZCASafeServiceService : SoapHttpClientProtocol
	{
		/// <summary>
		/// Starts the operation without blocking. The optional userState comes back unchanged in
		/// the completion args, so a caller with several calls in flight can tell them apart. The
		/// name passed to InvokeAsync must match a method on this class that carries SOAP
		/// attributes, because the framework reads the message shape from that method.
		/// </summary>
		public void szcaGetEXCertInfoForSM2Async(string base64EncodeCert, string OID, object userState)
		{
			// The delegate is created on the first call only and reused for every later call on
			// this instance, so all pending calls of this operation share one callback.
			if (getEXCertInfoForSM2Callback == null)
			{
				getEXCertInfoForSM2Callback = OnGetEXCertInfoForSM2Completed;
			}
			// The array is serialized by position against the parameters of the same-named method.
			// Swapping base64EncodeCert and OID here would send each value under the other's
			// element.
			InvokeAsync("szcaGetEXCertInfoForSM2", new object[2] { base64EncodeCert, OID }, getEXCertInfoForSM2Callback, userState);
		}

		/// <summary>
		/// Runs when InvokeAsync finishes, on the synchronization context captured when the call
		/// was started. That is the UI thread in a forms app and a pool thread when there is no
		/// context. InvokeAsync always hands the callback an InvokeCompletedEventArgs, which is why
		/// the cast below holds.
		/// </summary>
		private void OnGetEXCertInfoForSM2Completed(object arg)
		{
			// With no subscriber the result is discarded, and a failure or cancellation is then
			// never reported. Attach the handler before starting the call.
			if (this.getEXCertInfoForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				// Results, Error, Cancelled and UserState pass through unchanged; reading the
				// typed return value is left to the operation-specific args class.
				this.getEXCertInfoForSM2Completed(this, new szcaGetEXCertInfoForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		/// <summary>
		/// Document/literal wrapped binding: the request body is one element named after the
		/// operation, in the namespace given here, with one child per parameter. The response wraps
		/// its result the same way.
		/// </summary>
		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string rsaDeviceUnenvelop([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0)
		{
			// Invoke blocks until the reply arrives; a SOAP fault is thrown as a SoapException.
			// The returned array has one slot for the return value followed by any out parameters.
			// There are none here, so index 0 is the string.
			return (string)Invoke("rsaDeviceUnenvelop", new object[1] { arg0 })[0];
		}

		/// <summary>
		/// Delegates to the overload below with a null userState. Several pending calls made this
		/// way cannot be told apart by their handlers.
		/// </summary>
		public void rsaDeviceUnenvelopAsync(string arg0)
		{
			rsaDeviceUnenvelopAsync(arg0, null);
		}

		public void rsaDeviceUnenvelopAsync(string arg0, object userState)
		{
			// Same one-time delegate caching as the other operations; the field is shared by every
			// call of rsaDeviceUnenvelop on this client.
			if (rsaDeviceUnenvelopCallback == null)
			{
				rsaDeviceUnenvelopCallback = OnRsaDeviceUnenvelopCompleted;
			}
			// arg0 becomes the single child element of the request; its name gives no hint of the
			// expected content, so callers rely on the server's contract.
			InvokeAsync("rsaDeviceUnenvelop", new object[1] { arg0 }, rsaDeviceUnenvelopCallback, userState);
		}

		private void OnRsaDeviceUnenvelopCompleted(object arg)
		{
			// Without a handler on rsaDeviceUnenvelopCompleted, the returned string and any error
			// are lost.
			if (this.rsaDeviceUnenvelopCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.rsaDeviceUnenvelopCompleted(this, new rsaDeviceUnenvelopCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaGetServerCertInfoForSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string useage)
		{
			// For example, szcaGetServerCertInfoForSM2("x") sends a request whose only child,
			// useage, holds x, and returns the string the server placed in return.
			return (string)Invoke("szcaGetServerCertInfoForSM2", new object[1] { useage })[0];
		}

		public void szcaGetServerCertInfoForSM2Async(string useage)
		{
			// Passes null as userState, so the completion args carry null there.
			szcaGetServerCertInfoForSM2Async(useage, null);
		}

		public void szcaGetServerCertInfoForSM2Async(string useage, object userState)
		{
			if (getServerCertInfoForSM2Callback == null)
			{
				getServerCertInfoForSM2Callback = OnGetServerCertInfoForSM2Completed;
			}
			// The parameter name useage is used exactly as it stands in the element name, so
			// renaming the C# parameter would change the element the server receives.
			InvokeAsync("szcaGetServerCertInfoForSM2", new object[1] { useage }, getServerCertInfoForSM2Callback, userState);
		}

		private void OnGetServerCertInfoForSM2Completed(object arg)
		{
			if (this.getServerCertInfoForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getServerCertInfoForSM2Completed(this, new szcaGetServerCertInfoForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaWSSymCodeStringForSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string data)
		{
			// One string in, one string out; no transformation of data happens on this side before
			// it is sent.
			return (string)Invoke("szcaWSSymCodeStringForSM2", new object[1] { data })[0];
		}

		public void szcaWSSymCodeStringForSM2Async(string data)
		{
			szcaWSSymCodeStringForSM2Async(data, null);
		}

		public void szcaWSSymCodeStringForSM2Async(string data, object userState)
		{
			// Cached once per instance and reused, like the other callback fields.
			if (symCodeStringForSM2Callback == null)
			{
				symCodeStringForSM2Callback = OnSymCodeStringForSM2Completed;
			}
			InvokeAsync("szcaWSSymCodeStringForSM2", new object[1] { data }, symCodeStringForSM2Callback, userState);
		}

		private void OnSymCodeStringForSM2Completed(object arg)
		{
			// The completion event for this operation is symCodeStringForSM2Completed; results are
			// lost if it has no subscriber.
			if (this.symCodeStringForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.symCodeStringForSM2Completed(this, new szcaWSSymCodeStringForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaWSSignatureValidateSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string signData, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string data)
		{
			// With certBase64 = "A", signData = "B" and data = "C", the array is {A, B, C}, and
			// the serializer writes the elements certBase64, signData and data in that order.
			// Reordering the array while keeping the signature would put B under certBase64.
			return (string)Invoke("szcaWSSignatureValidateSM2", new object[3] { certBase64, signData, data })[0];
		}

		public void szcaWSSignatureValidateSM2Async(string certBase64, string signData, string data)
		{
			szcaWSSignatureValidateSM2Async(certBase64, signData, data, null);
		}

		public void szcaWSSignatureValidateSM2Async(string certBase64, string signData, string data, object userState)
		{
			if (signatureValidateSM2Callback == null)
			{
				signatureValidateSM2Callback = OnSignatureValidateSM2Completed;
			}
			// The array order must stay identical to the blocking method above, since both
			// serialize through the same method metadata.
			InvokeAsync("szcaWSSignatureValidateSM2", new object[3] { certBase64, signData, data }, signatureValidateSM2Callback, userState);
		}

		private void OnSignatureValidateSM2Completed(object arg)
		{
			if (this.signatureValidateSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.signatureValidateSM2Completed(this, new szcaWSSignatureValidateSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaGetCertInforeturnForSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string base64EncodeCert)
		{
			// Single-argument lookup; the whole certificate travels as one string element with no
			// local validation.
			return (string)Invoke("szcaGetCertInforeturnForSM2", new object[1] { base64EncodeCert })[0];
		}

		public void szcaGetCertInforeturnForSM2Async(string base64EncodeCert)
		{
			szcaGetCertInforeturnForSM2Async(base64EncodeCert, null);
		}

		public void szcaGetCertInforeturnForSM2Async(string base64EncodeCert, object userState)
		{
			// The callback is built lazily on first use and kept for the life of the client.
			if (getCertInforeturnForSM2Callback == null)
			{
				getCertInforeturnForSM2Callback = OnGetCertInforeturnForSM2Completed;
			}
			InvokeAsync("szcaGetCertInforeturnForSM2", new object[1] { base64EncodeCert }, getCertInforeturnForSM2Callback, userState);
		}

		private void OnGetCertInforeturnForSM2Completed(object arg)
		{
			if (this.getCertInforeturnForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getCertInforeturnForSM2Completed(this, new szcaGetCertInforeturnForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaWSSymDecodeStringForSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string data, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string key)
		{
			// Both values travel as plain string elements with no encoding applied here, so data
			// and key reach the server exactly as given.
			return (string)Invoke("szcaWSSymDecodeStringForSM2", new object[2] { data, key })[0];
		}

		public void szcaWSSymDecodeStringForSM2Async(string data, string key)
		{
			szcaWSSymDecodeStringForSM2Async(data, key, null);
		}

		public void szcaWSSymDecodeStringForSM2Async(string data, string key, object userState)
		{
			if (symDecodeStringForSM2Callback == null)
			{
				symDecodeStringForSM2Callback = OnSymDecodeStringForSM2Completed;
			}
			// data comes before key in this array; reversing them would send the key as the data
			// element.
			InvokeAsync("szcaWSSymDecodeStringForSM2", new object[2] { data, key }, symDecodeStringForSM2Callback, userState);
		}

		private void OnSymDecodeStringForSM2Completed(object arg)
		{
			if (this.symDecodeStringForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.symDecodeStringForSM2Completed(this, new szcaWSSymDecodeStringForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaGetEXCertInfoSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string base64EncodeCert, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string OID)
		{
			// Takes the same two arguments in the same order as szcaGetEXCertInfoForSM2Async, but
			// targets the separately named operation szcaGetEXCertInfoSM2.
			return (string)Invoke("szcaGetEXCertInfoSM2", new object[2] { base64EncodeCert, OID })[0];
		}

		public void szcaGetEXCertInfoSM2Async(string base64EncodeCert, string OID)
		{
			szcaGetEXCertInfoSM2Async(base64EncodeCert, OID, null);
		}

		public void szcaGetEXCertInfoSM2Async(string base64EncodeCert, string OID, object userState)
		{
			// This operation keeps its own callback field, separate from the one used by
			// szcaGetEXCertInfoForSM2Async.
			if (getEXCertInfoSM2Callback == null)
			{
				getEXCertInfoSM2Callback = OnGetEXCertInfoSM2Completed;
			}
			InvokeAsync("szcaGetEXCertInfoSM2", new object[2] { base64EncodeCert, OID }, getEXCertInfoSM2Callback, userState);
		}

		private void OnGetEXCertInfoSM2Completed(object arg)
		{
			// Handlers must subscribe to getEXCertInfoSM2Completed to receive this operation's
			// result.
			if (this.getEXCertInfoSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getEXCertInfoSM2Completed(this, new szcaGetEXCertInfoSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaWSCertificateValidateStringForSM2([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64)
		{
			// Whatever string the server returns is passed back as is; interpreting it is up to
			// the caller.
			return (string)Invoke("szcaWSCertificateValidateStringForSM2", new object[1] { certBase64 })[0];
		}

		public void szcaWSCertificateValidateStringForSM2Async(string certBase64)
		{
			szcaWSCertificateValidateStringForSM2Async(certBase64, null);
		}

		public void szcaWSCertificateValidateStringForSM2Async(string certBase64, object userState)
		{
			if (certificateValidateStringForSM2Callback == null)
			{
				certificateValidateStringForSM2Callback = OnCertificateValidateStringForSM2Completed;
			}
			// userState is forwarded untouched and reappears in the completion args.
			InvokeAsync("szcaWSCertificateValidateStringForSM2", new object[1] { certBase64 }, certificateValidateStringForSM2Callback, userState);
		}

		private void OnCertificateValidateStringForSM2Completed(object arg)
		{
			if (this.certificateValidateStringForSM2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.certificateValidateStringForSM2Completed(this, new szcaWSCertificateValidateStringForSM2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string rsaDeviceVerifyP1([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string certBase64, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string signedData, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string data)
		{
			// Three positional values: certBase64, signedData and data, serialized in that order
			// under those element names.
			return (string)Invoke("rsaDeviceVerifyP1", new object[3] { certBase64, signedData, data })[0];
		}

		public void rsaDeviceVerifyP1Async(string certBase64, string signedData, string data)
		{
			rsaDeviceVerifyP1Async(certBase64, signedData, data, null);
		}

		public void rsaDeviceVerifyP1Async(string certBase64, string signedData, string data, object userState)
		{
			// The field is deviceVerifyP1Callback; it is cached once and reused for every later
			// call.
			if (deviceVerifyP1Callback == null)
			{
				deviceVerifyP1Callback = OnDeviceVerifyP1Completed;
			}
			InvokeAsync("rsaDeviceVerifyP1", new object[3] { certBase64, signedData, data }, deviceVerifyP1Callback, userState);
		}

		private void OnDeviceVerifyP1Completed(object arg)
		{
			// Results for this operation arrive only through deviceVerifyP1Completed.
			if (this.deviceVerifyP1Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.deviceVerifyP1Completed(this, new rsaDeviceVerifyP1CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string rsaDeviceVerifyFileP1([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg2)
		{
			// The arguments have no descriptive names, so only their positions decide which
			// request element, arg0, arg1 or arg2, each value fills.
			return (string)Invoke("rsaDeviceVerifyFileP1", new object[3] { arg0, arg1, arg2 })[0];
		}

		public void rsaDeviceVerifyFileP1Async(string arg0, string arg1, string arg2)
		{
			rsaDeviceVerifyFileP1Async(arg0, arg1, arg2, null);
		}

		public void rsaDeviceVerifyFileP1Async(string arg0, string arg1, string arg2, object userState)
		{
			if (deviceVerifyFileP1Callback == null)
			{
				deviceVerifyFileP1Callback = OnDeviceVerifyFileP1Completed;
			}
			// Keep the positional order of arg0, arg1 and arg2 matched to the blocking method, or
			// the server will receive the values under different elements.
			InvokeAsync("rsaDeviceVerifyFileP1", new object[3] { arg0, arg1, arg2 }, deviceVerifyFileP1Callback, userState);
		}

		private void OnDeviceVerifyFileP1Completed(object arg)
		{
			// Completion is reported through rsaDeviceVerifyFileP1Handler, not a field ending in
			// Completed; subscribers must use that event to see this operation's result.
			if (this.rsaDeviceVerifyFileP1Handler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.rsaDeviceVerifyFileP1Handler(this, new rsaDeviceVerifyFileP1CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string szcaWSgetTSADateString([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string data)
		{
			// The string in data is sent as a single element, and the reply's return element is
			// handed back unchanged.
			return (string)Invoke("szcaWSgetTSADateString", new object[1] { data })[0];
		}

		public void szcaWSgetTSADateStringAsync(string data)
		{
			szcaWSgetTSADateStringAsync(data, null);
		}

		public void szcaWSgetTSADateStringAsync(string data, object userState)
		{
			// Cached on first use; later calls on this instance reuse the same delegate.
			if (getTSADateStringCallback == null)
			{
				getTSADateStringCallback = OnGetTSADateStringCompleted;
			}
			InvokeAsync("szcaWSgetTSADateString", new object[1] { data }, getTSADateStringCallback, userState);
		}

		private void OnGetTSADateStringCompleted(object arg)
		{
			if (this.getTSADateStringCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getTSADateStringCompleted(this, new szcaWSgetTSADateStringCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("", RequestNamespace = "http://service.webservice.caau.szca.com/", ResponseNamespace = "http://service.webservice.caau.szca.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string genSignerInfo()
		{
			// The operation takes no parameters. An empty array still has to be passed, which
			// produces a request element with no children.
			return (string)Invoke("genSignerInfo", new object[0])[0];
		}

		public void genSignerInfoAsync()
		{
			// Passes a null userState, as the other single-argument shorthands do.
			genSignerInfoAsync(null);
		}

		public void genSignerInfoAsync(object userState)
		{
			if (genSignerInfoCallback == null)
			{
				genSignerInfoCallback = OnGenSignerInfoCompleted;
			}
			// The empty argument array must match the parameterless blocking method, or
			// serialization would fail for an argument count mismatch.
			InvokeAsync("genSignerInfo", new object[0], genSignerInfoCallback, userState);
		}

		private void OnGenSignerInfoCompleted(object arg)
		{
			// The event raised for this operation is genSignerInfoCompleted2; only handlers
			// attached to it receive the result.
			if (this.genSignerInfoCompleted2 != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.genSignerInfoCompleted2(this, new genSignerInfoCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}
	}
}
