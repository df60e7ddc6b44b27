using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace ZaldaLio.Common
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="ZTBTools_ErrorInfoSoap", Namespace="http://alvorio.com.cn")]
	public class ZTBTools_ErrorInfo : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		private System.Threading.SendOrPostCallback InsertErrorBasicInfoOperationCompleted;
		
		private System.Threading.SendOrPostCallback SaveLogFileOperationCompleted;
		
		private System.Threading.SendOrPostCallback UploadStepPrjFileBytesOperationCompleted;
		private System.Threading.SendOrPostCallback InsertPrjFile2StorageOperationCompleted;
		
		/// <remarks/>
		public ZTBTools_ErrorInfo() {
			this.Url = "http://errorservice.example/ZTBTools_ErrorInfo.asmx";
		}
		
		/// <remarks/>
		public event InsertErrorBasicInfoCompletedEventHandler InsertErrorBasicInfoCompleted;
		
		/// <remarks/>
		public event SaveLogFileCompletedEventHandler SaveLogFileCompleted;
		
		/// <remarks/>
		public event UploadStepPrjFileBytesCompletedEventHandler UploadStepPrjFileBytesCompleted;
		
		/// <remarks/>
		public event InsertPrjFile2StorageCompletedEventHandler InsertPrjFile2StorageCompleted;

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/InsertErrorBasicInfo", RequestNamespace="http://alvorio.com.cn", ResponseNamespace="http://alvorio.com.cn", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string InsertErrorBasicInfo(string Contacter, string Email, string Tel, string ErrorInfo, string OperDesc, string IsHaveAttach, System.DateTime SendDate, string SysNameAndVersion) {
			object[] results = this.Invoke("InsertErrorBasicInfo", new object[] {
                        Contacter,
                        Email,
                        Tel,
                        ErrorInfo,
                        OperDesc,
                        IsHaveAttach,
                        SendDate,
                        SysNameAndVersion});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginInsertErrorBasicInfo(string Contacter, string Email, string Tel, string ErrorInfo, string OperDesc, string IsHaveAttach, System.DateTime SendDate, string SysNameAndVersion, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("InsertErrorBasicInfo", new object[] {
                        Contacter,
                        Email,
                        Tel,
                        ErrorInfo,
                        OperDesc,
                        IsHaveAttach,
                        SendDate,
                        SysNameAndVersion}, callback, asyncState);
		}
		
		/// <remarks/>
		public string EndInsertErrorBasicInfo(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public void InsertErrorBasicInfoAsync(string Contacter, string Email, string Tel, string ErrorInfo, string OperDesc, string IsHaveAttach, System.DateTime SendDate, string SysNameAndVersion) {
			this.InsertErrorBasicInfoAsync(Contacter, Email, Tel, ErrorInfo, OperDesc, IsHaveAttach, SendDate, SysNameAndVersion, null);
		}
		
		/// <remarks/>
		public void InsertErrorBasicInfoAsync(string Contacter, string Email, string Tel, string ErrorInfo, string OperDesc, string IsHaveAttach, System.DateTime SendDate, string SysNameAndVersion, object userState) {
			if ((this.InsertErrorBasicInfoOperationCompleted == null)) {
				this.InsertErrorBasicInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertErrorBasicInfoOperationCompleted);
			}
			this.InvokeAsync("InsertErrorBasicInfo", new object[] {
                        Contacter,
                        Email,
                        Tel,
                        ErrorInfo,
                        OperDesc,
                        IsHaveAttach,
                        SendDate,
                        SysNameAndVersion}, this.InsertErrorBasicInfoOperationCompleted, userState);
		}
		
		private void OnInsertErrorBasicInfoOperationCompleted(object arg) {
			if ((this.InsertErrorBasicInfoCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.InsertErrorBasicInfoCompleted(this, new InsertErrorBasicInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/SaveLogFile", RequestNamespace="http://alvorio.com.cn", ResponseNamespace="http://alvorio.com.cn", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool SaveLogFile(string RowGuid, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] btsLog) {
			object[] results = this.Invoke("SaveLogFile", new object[] {
                        RowGuid,
                        btsLog});
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginSaveLogFile(string RowGuid, byte[] btsLog, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("SaveLogFile", new object[] {
                        RowGuid,
                        btsLog}, callback, asyncState);
		}
		
		/// <remarks/>
		public bool EndSaveLogFile(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public void SaveLogFileAsync(string RowGuid, byte[] btsLog) {
			this.SaveLogFileAsync(RowGuid, btsLog, null);
		}
		
		/// <remarks/>
		public void SaveLogFileAsync(string RowGuid, byte[] btsLog, object userState) {
			if ((this.SaveLogFileOperationCompleted == null)) {
				this.SaveLogFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveLogFileOperationCompleted);
			}
			this.InvokeAsync("SaveLogFile", new object[] {
                        RowGuid,
                        btsLog}, this.SaveLogFileOperationCompleted, userState);
		}
		
		private void OnSaveLogFileOperationCompleted(object arg) {
			if ((this.SaveLogFileCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.SaveLogFileCompleted(this, new SaveLogFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/UploadStepPrjFileBytes", RequestNamespace="http://alvorio.com.cn", ResponseNamespace="http://alvorio.com.cn", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool UploadStepPrjFileBytes(string RowGuid, string FileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] btsProjectFile, int index) {
			object[] results = this.Invoke("UploadStepPrjFileBytes", new object[] {
                        RowGuid,
                        FileName,
                        btsProjectFile,
                        index});
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginUploadStepPrjFileBytes(string RowGuid, string FileName, byte[] btsProjectFile, int index, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("UploadStepPrjFileBytes", new object[] {
                        RowGuid,
                        FileName,
                        btsProjectFile,
                        index}, callback, asyncState);
		}
		
		/// <remarks/>
		public bool EndUploadStepPrjFileBytes(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public void UploadStepPrjFileBytesAsync(string RowGuid, string FileName, byte[] btsProjectFile, int index) {
			this.UploadStepPrjFileBytesAsync(RowGuid, FileName, btsProjectFile, index, null);
		}
		
		/// <remarks/>
		public void UploadStepPrjFileBytesAsync(string RowGuid, string FileName, byte[] btsProjectFile, int index, object userState) {
			if ((this.UploadStepPrjFileBytesOperationCompleted == null)) {
				this.UploadStepPrjFileBytesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadStepPrjFileBytesOperationCompleted);
			}
			this.InvokeAsync("UploadStepPrjFileBytes", new object[] {
                        RowGuid,
                        FileName,
                        btsProjectFile,
                        index}, this.UploadStepPrjFileBytesOperationCompleted, userState);
		}
		
		private void OnUploadStepPrjFileBytesOperationCompleted(object arg) {
			if ((this.UploadStepPrjFileBytesCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UploadStepPrjFileBytesCompleted(this, new UploadStepPrjFileBytesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/InsertPrjFile2Storage", RequestNamespace="http://alvorio.com.cn", ResponseNamespace="http://alvorio.com.cn", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool InsertPrjFile2Storage(string RowGuid, string FileName) {
			object[] results = this.Invoke("InsertPrjFile2Storage", new object[] {
                        RowGuid,
                        FileName});
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginInsertPrjFile2Storage(string RowGuid, string FileName, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("InsertPrjFile2Storage", new object[] {
                        RowGuid,
                        FileName}, callback, asyncState);
		}
		
		/// <remarks/>
		public bool EndInsertPrjFile2Storage(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public void InsertPrjFile2StorageAsync(string RowGuid, string FileName) {
			this.InsertPrjFile2StorageAsync(RowGuid, FileName, null);
		}
		
		/// <remarks/>
		public void InsertPrjFile2StorageAsync(string RowGuid, string FileName, object userState) {
			if ((this.InsertPrjFile2StorageOperationCompleted == null)) {
				this.InsertPrjFile2StorageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertPrjFile2StorageOperationCompleted);
			}
			this.InvokeAsync("InsertPrjFile2Storage", new object[] {
                        RowGuid,
                        FileName}, this.InsertPrjFile2StorageOperationCompleted, userState);
		}
		
		private void OnInsertPrjFile2StorageOperationCompleted(object arg) {
			if ((this.InsertPrjFile2StorageCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.InsertPrjFile2StorageCompleted(this, new InsertPrjFile2StorageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <remarks/>
		public new void CancelAsync(object userState) {
			base.CancelAsync(userState);
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class InsertErrorBasicInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		internal InsertErrorBasicInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public string Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class SaveLogFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		internal SaveLogFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public bool Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[0]));
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class UploadStepPrjFileBytesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		internal UploadStepPrjFileBytesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public bool Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[0]));
			}
		}
	}
}
