using System;
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using NorvoBex.AGWServiceMELRILIX;

// 此源代码由 wsdl 自动生成, Version=2.0.50727.3038。

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="AGWServiceSoap11Binding", Namespace="http://service.agw")]
public class AGWService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback WS_HashDataOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7VerifyCapicomOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P1SignOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GetTimeOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GetCertOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7OpenEnvelopeCapicomOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7SealEnvelopeOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_SealEnvelopeOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GetCertOIDValueOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_VerifyTimeStampOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7VerifyOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_SymmDecryptOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7SignOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_CheckCertOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_SymmEncryptOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7VerifyPDFOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7SignCapicomOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_SealTimeStampOperationCompleted;
    
    private System.Threading.SendOrPostCallback mainOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GetCertUniqueIDOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GenRandOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7OpenEnvelopeOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_GetSeriviceInfoOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_OpenEnvelopeOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P7SealEnvelopeCapicomOperationCompleted;
    
    private System.Threading.SendOrPostCallback WS_P1VerifyOperationCompleted;
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public AGWService() {
        this.Url = StringTable.StringTable.GetString2(170);
    }
    
    public event WS_HashDataCompletedEventHandler WS_HashDataCompleted;
    
    public event WS_P7VerifyCapicomCompletedEventHandler WS_P7VerifyCapicomCompleted;
    
    public event WS_P1SignCompletedEventHandler WS_P1SignCompleted;
    
    public event WS_GetTimeCompletedEventHandler WS_GetTimeCompleted;
    
    public event WS_GetCertCompletedEventHandler WS_GetCertCompleted;
    
    public event WS_P7OpenEnvelopeCapicomCompletedEventHandler WS_P7OpenEnvelopeCapicomCompleted;
    
    public event WS_P7SealEnvelopeCompletedEventHandler WS_P7SealEnvelopeCompleted;
    
    public event WS_SealEnvelopeCompletedEventHandler WS_SealEnvelopeCompleted;
    
    public event WS_GetCertOIDValueCompletedEventHandler WS_GetCertOIDValueCompleted;
    
    public event WS_VerifyTimeStampCompletedEventHandler WS_VerifyTimeStampCompleted;
    
    public event WS_P7VerifyCompletedEventHandler WS_P7VerifyCompleted;
    
    public event WS_SymmDecryptCompletedEventHandler WS_SymmDecryptCompleted;
    
    public event WS_P7SignCompletedEventHandler WS_P7SignCompleted;
    
    public event WS_CheckCertCompletedEventHandler WS_CheckCertCompleted;
    
    public event WS_SymmEncryptCompletedEventHandler WS_SymmEncryptCompleted;
    
    public event WS_P7VerifyPDFCompletedEventHandler WS_P7VerifyPDFCompleted;
    
    public event WS_P7SignCapicomCompletedEventHandler WS_P7SignCapicomCompleted;
    
    public event WS_SealTimeStampCompletedEventHandler WS_SealTimeStampCompleted;
    
    public event mainCompletedEventHandler mainCompleted;
    
    public event WS_GetCertUniqueIDCompletedEventHandler WS_GetCertUniqueIDCompleted;
    
    public event WS_GenRandCompletedEventHandler WS_GenRandCompleted;
    
    public event WS_P7OpenEnvelopeCompletedEventHandler WS_P7OpenEnvelopeCompleted;
    
    public event WS_GetSeriviceInfoCompletedEventHandler WS_GetSeriviceInfoCompleted;
    
    public event WS_OpenEnvelopeCompletedEventHandler WS_OpenEnvelopeCompleted;
    
    public event WS_P7SealEnvelopeCapicomCompletedEventHandler WS_P7SealEnvelopeCapicomCompleted;
    
    public event WS_P1VerifyCompletedEventHandler WS_P1VerifyCompleted;
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_HashData", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public HashResp WS_HashData([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] HashReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(324), new object[] {
                    req});
        return ((HashResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_HashData(HashReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(324), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public HashResp EndWS_HashData(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((HashResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_HashDataAsync(HashReq req) {
        this.WS_HashDataAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_HashDataAsync(HashReq req, object userState) {
        if ((this.WS_HashDataOperationCompleted == null)) {
            this.WS_HashDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_HashDataOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(324), new object[] {
                    req}, this.WS_HashDataOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_HashDataOperationCompleted(object d) {
        if ((this.WS_HashDataCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_HashDataCompleted(this, new WS_HashDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7VerifyCapicom", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P7VerifyResp WS_P7VerifyCapicom([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P7VerifyReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(350), new object[] {
                    req});
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7VerifyCapicom(P7VerifyReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(350), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P7VerifyResp EndWS_P7VerifyCapicom(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyCapicomAsync(P7VerifyReq req) {
        this.WS_P7VerifyCapicomAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyCapicomAsync(P7VerifyReq req, object userState) {
        if ((this.WS_P7VerifyCapicomOperationCompleted == null)) {
            this.WS_P7VerifyCapicomOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7VerifyCapicomOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(350), new object[] {
                    req}, this.WS_P7VerifyCapicomOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7VerifyCapicomOperationCompleted(object d) {
        if ((this.WS_P7VerifyCapicomCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7VerifyCapicomCompleted(this, new WS_P7VerifyCapicomCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P1Sign", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P1SignResp WS_P1Sign([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P1SignReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(390), new object[] {
                    req});
        return ((P1SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P1Sign(P1SignReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(390), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P1SignResp EndWS_P1Sign(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P1SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P1SignAsync(P1SignReq req) {
        this.WS_P1SignAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P1SignAsync(P1SignReq req, object userState) {
        if ((this.WS_P1SignOperationCompleted == null)) {
            this.WS_P1SignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P1SignOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(390), new object[] {
                    req}, this.WS_P1SignOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P1SignOperationCompleted(object d) {
        if ((this.WS_P1SignCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P1SignCompleted(this, new WS_P1SignCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GetTime", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
    [return: System.Xml.Serialization.XmlElementAttribute("WS_GetTimeResponse", Namespace="http://service.agw")]
    public WS_GetTimeResponse WS_GetTime() {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(412), new object[0]);
        return ((WS_GetTimeResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GetTime(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(412), new object[0], callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public WS_GetTimeResponse EndWS_GetTime(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((WS_GetTimeResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetTimeAsync() {
        this.WS_GetTimeAsync(null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetTimeAsync(object userState) {
        if ((this.WS_GetTimeOperationCompleted == null)) {
            this.WS_GetTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GetTimeOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(412), new object[0], this.WS_GetTimeOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GetTimeOperationCompleted(object d) {
        if ((this.WS_GetTimeCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GetTimeCompleted(this, new WS_GetTimeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GetCert", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
    [return: System.Xml.Serialization.XmlElementAttribute("WS_GetCertResponse", Namespace="http://service.agw")]
    public WS_GetCertResponse WS_GetCert() {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(436), new object[0]);
        return ((WS_GetCertResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GetCert(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(436), new object[0], callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public WS_GetCertResponse EndWS_GetCert(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((WS_GetCertResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertAsync() {
        this.WS_GetCertAsync(null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertAsync(object userState) {
        if ((this.WS_GetCertOperationCompleted == null)) {
            this.WS_GetCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GetCertOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(436), new object[0], this.WS_GetCertOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GetCertOperationCompleted(object d) {
        if ((this.WS_GetCertCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GetCertCompleted(this, new WS_GetCertCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7OpenEnvelopeCapicom", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public OpEnvelopeResp WS_P7OpenEnvelopeCapicom([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] OpEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(460), new object[] {
                    req});
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7OpenEnvelopeCapicom(OpEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(460), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OpEnvelopeResp EndWS_P7OpenEnvelopeCapicom(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7OpenEnvelopeCapicomAsync(OpEnvelopeReq req) {
        this.WS_P7OpenEnvelopeCapicomAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7OpenEnvelopeCapicomAsync(OpEnvelopeReq req, object userState) {
        if ((this.WS_P7OpenEnvelopeCapicomOperationCompleted == null)) {
            this.WS_P7OpenEnvelopeCapicomOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7OpenEnvelopeCapicomOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(460), new object[] {
                    req}, this.WS_P7OpenEnvelopeCapicomOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7OpenEnvelopeCapicomOperationCompleted(object d) {
        if ((this.WS_P7OpenEnvelopeCapicomCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7OpenEnvelopeCapicomCompleted(this, new WS_P7OpenEnvelopeCapicomCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7SealEnvelope", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SeEnvelopeResp WS_P7SealEnvelope([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SeEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(512), new object[] {
                    req});
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7SealEnvelope(SeEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(512), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SeEnvelopeResp EndWS_P7SealEnvelope(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SealEnvelopeAsync(SeEnvelopeReq req) {
        this.WS_P7SealEnvelopeAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SealEnvelopeAsync(SeEnvelopeReq req, object userState) {
        if ((this.WS_P7SealEnvelopeOperationCompleted == null)) {
            this.WS_P7SealEnvelopeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7SealEnvelopeOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(512), new object[] {
                    req}, this.WS_P7SealEnvelopeOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7SealEnvelopeOperationCompleted(object d) {
        if ((this.WS_P7SealEnvelopeCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7SealEnvelopeCompleted(this, new WS_P7SealEnvelopeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_SealEnvelope", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SeEnvelopeResp WS_SealEnvelope([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SeEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(550), new object[] {
                    req});
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_SealEnvelope(SeEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(550), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SeEnvelopeResp EndWS_SealEnvelope(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SealEnvelopeAsync(SeEnvelopeReq req) {
        this.WS_SealEnvelopeAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SealEnvelopeAsync(SeEnvelopeReq req, object userState) {
        if ((this.WS_SealEnvelopeOperationCompleted == null)) {
            this.WS_SealEnvelopeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_SealEnvelopeOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(550), new object[] {
                    req}, this.WS_SealEnvelopeOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_SealEnvelopeOperationCompleted(object d) {
        if ((this.WS_SealEnvelopeCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_SealEnvelopeCompleted(this, new WS_SealEnvelopeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GetCertOIDValue", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public CertOIDResp WS_GetCertOIDValue([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CertOIDReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(584), new object[] {
                    req});
        return ((CertOIDResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GetCertOIDValue(CertOIDReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(584), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CertOIDResp EndWS_GetCertOIDValue(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((CertOIDResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertOIDValueAsync(CertOIDReq req) {
        this.WS_GetCertOIDValueAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertOIDValueAsync(CertOIDReq req, object userState) {
        if ((this.WS_GetCertOIDValueOperationCompleted == null)) {
            this.WS_GetCertOIDValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GetCertOIDValueOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(584), new object[] {
                    req}, this.WS_GetCertOIDValueOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GetCertOIDValueOperationCompleted(object d) {
        if ((this.WS_GetCertOIDValueCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GetCertOIDValueCompleted(this, new WS_GetCertOIDValueCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_VerifyTimeStamp", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public VeStampResp WS_VerifyTimeStamp([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] VeStampReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(624), new object[] {
                    req});
        return ((VeStampResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_VerifyTimeStamp(VeStampReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(624), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public VeStampResp EndWS_VerifyTimeStamp(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((VeStampResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_VerifyTimeStampAsync(VeStampReq req) {
        this.WS_VerifyTimeStampAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_VerifyTimeStampAsync(VeStampReq req, object userState) {
        if ((this.WS_VerifyTimeStampOperationCompleted == null)) {
            this.WS_VerifyTimeStampOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_VerifyTimeStampOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(624), new object[] {
                    req}, this.WS_VerifyTimeStampOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_VerifyTimeStampOperationCompleted(object d) {
        if ((this.WS_VerifyTimeStampCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_VerifyTimeStampCompleted(this, new WS_VerifyTimeStampCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7Verify", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P7VerifyResp WS_P7Verify([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P7VerifyReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(664), new object[] {
                    req});
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7Verify(P7VerifyReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(664), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P7VerifyResp EndWS_P7Verify(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyAsync(P7VerifyReq req) {
        this.WS_P7VerifyAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyAsync(P7VerifyReq req, object userState) {
        if ((this.WS_P7VerifyOperationCompleted == null)) {
            this.WS_P7VerifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7VerifyOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(664), new object[] {
                    req}, this.WS_P7VerifyOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7VerifyOperationCompleted(object d) {
        if ((this.WS_P7VerifyCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7VerifyCompleted(this, new WS_P7VerifyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_SymmDecrypt", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SymmDecResp WS_SymmDecrypt([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SymmDecReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(690), new object[] {
                    req});
        return ((SymmDecResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_SymmDecrypt(SymmDecReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(690), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SymmDecResp EndWS_SymmDecrypt(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SymmDecResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SymmDecryptAsync(SymmDecReq req) {
        this.WS_SymmDecryptAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SymmDecryptAsync(SymmDecReq req, object userState) {
        if ((this.WS_SymmDecryptOperationCompleted == null)) {
            this.WS_SymmDecryptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_SymmDecryptOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(690), new object[] {
                    req}, this.WS_SymmDecryptOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_SymmDecryptOperationCompleted(object d) {
        if ((this.WS_SymmDecryptCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_SymmDecryptCompleted(this, new WS_SymmDecryptCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7Sign", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P7SignResp WS_P7Sign([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P7SignReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(722), new object[] {
                    req});
        return ((P7SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7Sign(P7SignReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(722), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P7SignResp EndWS_P7Sign(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P7SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SignAsync(P7SignReq req) {
        this.WS_P7SignAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SignAsync(P7SignReq req, object userState) {
        if ((this.WS_P7SignOperationCompleted == null)) {
            this.WS_P7SignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7SignOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(722), new object[] {
                    req}, this.WS_P7SignOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7SignOperationCompleted(object d) {
        if ((this.WS_P7SignCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7SignCompleted(this, new WS_P7SignCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_CheckCert", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public CkCertResp WS_CheckCert([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CkCertReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(744), new object[] {
                    req});
        return ((CkCertResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_CheckCert(CkCertReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(744), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CkCertResp EndWS_CheckCert(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((CkCertResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_CheckCertAsync(CkCertReq req) {
        this.WS_CheckCertAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_CheckCertAsync(CkCertReq req, object userState) {
        if ((this.WS_CheckCertOperationCompleted == null)) {
            this.WS_CheckCertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_CheckCertOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(744), new object[] {
                    req}, this.WS_CheckCertOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_CheckCertOperationCompleted(object d) {
        if ((this.WS_CheckCertCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_CheckCertCompleted(this, new WS_CheckCertCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_SymmEncrypt", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SymmEncResp WS_SymmEncrypt([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SymmEncReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(772), new object[] {
                    req});
        return ((SymmEncResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_SymmEncrypt(SymmEncReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(772), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SymmEncResp EndWS_SymmEncrypt(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SymmEncResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SymmEncryptAsync(SymmEncReq req) {
        this.WS_SymmEncryptAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SymmEncryptAsync(SymmEncReq req, object userState) {
        if ((this.WS_SymmEncryptOperationCompleted == null)) {
            this.WS_SymmEncryptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_SymmEncryptOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(772), new object[] {
                    req}, this.WS_SymmEncryptOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_SymmEncryptOperationCompleted(object d) {
        if ((this.WS_SymmEncryptCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_SymmEncryptCompleted(this, new WS_SymmEncryptCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7VerifyPDF", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P7VerifyResp WS_P7VerifyPDF([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P7VerifyReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(804), new object[] {
                    req});
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7VerifyPDF(P7VerifyReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(804), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P7VerifyResp EndWS_P7VerifyPDF(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P7VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyPDFAsync(P7VerifyReq req) {
        this.WS_P7VerifyPDFAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7VerifyPDFAsync(P7VerifyReq req, object userState) {
        if ((this.WS_P7VerifyPDFOperationCompleted == null)) {
            this.WS_P7VerifyPDFOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7VerifyPDFOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(804), new object[] {
                    req}, this.WS_P7VerifyPDFOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7VerifyPDFOperationCompleted(object d) {
        if ((this.WS_P7VerifyPDFCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7VerifyPDFCompleted(this, new WS_P7VerifyPDFCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7SignCapicom", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P7SignResp WS_P7SignCapicom([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P7SignReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(836), new object[] {
                    req});
        return ((P7SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7SignCapicom(P7SignReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(836), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P7SignResp EndWS_P7SignCapicom(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P7SignResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SignCapicomAsync(P7SignReq req) {
        this.WS_P7SignCapicomAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SignCapicomAsync(P7SignReq req, object userState) {
        if ((this.WS_P7SignCapicomOperationCompleted == null)) {
            this.WS_P7SignCapicomOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7SignCapicomOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(836), new object[] {
                    req}, this.WS_P7SignCapicomOperationCompleted, userState);
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7SignCapicomOperationCompleted(object d) {
        if ((this.WS_P7SignCapicomCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7SignCapicomCompleted(this, new WS_P7SignCapicomCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_SealTimeStamp", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SeStampResp WS_SealTimeStamp([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SeStampReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(872), new object[] {
                    req});
        return ((SeStampResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_SealTimeStamp(SeStampReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(872), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SeStampResp EndWS_SealTimeStamp(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SeStampResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SealTimeStampAsync(SeStampReq req) {
        this.WS_SealTimeStampAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_SealTimeStampAsync(SeStampReq req, object userState) {
        if ((this.WS_SealTimeStampOperationCompleted == null)) {
            this.WS_SealTimeStampOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_SealTimeStampOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(872), new object[] {
                    req}, this.WS_SealTimeStampOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_SealTimeStampOperationCompleted(object d) {
        if ((this.WS_SealTimeStampCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_SealTimeStampCompleted(this, new WS_SealTimeStampCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:main", RequestNamespace="http://service.agw", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void main([System.Xml.Serialization.XmlElementAttribute("args", IsNullable=true)] string[] args) {
        this.Invoke(StringTable.StringTable.GetString2(908), new object[] {
                    args});
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult Beginmain(string[] args, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(908), new object[] {
                    args}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Endmain(System.IAsyncResult asyncResult) {
        this.EndInvoke(asyncResult);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void mainAsync(string[] args) {
        this.mainAsync(args, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void mainAsync(string[] args, object userState) {
        if ((this.mainOperationCompleted == null)) {
            this.mainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmainOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(908), new object[] {
                    args}, this.mainOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnmainOperationCompleted(object d) {
        if ((this.mainCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.mainCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GetCertUniqueID", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public CertUniqueIDResp WS_GetCertUniqueID([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CertUniqueIDReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(920), new object[] {
                    req});
        return ((CertUniqueIDResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GetCertUniqueID(CertUniqueIDReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(920), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CertUniqueIDResp EndWS_GetCertUniqueID(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((CertUniqueIDResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertUniqueIDAsync(CertUniqueIDReq req) {
        this.WS_GetCertUniqueIDAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetCertUniqueIDAsync(CertUniqueIDReq req, object userState) {
        if ((this.WS_GetCertUniqueIDOperationCompleted == null)) {
            this.WS_GetCertUniqueIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GetCertUniqueIDOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(920), new object[] {
                    req}, this.WS_GetCertUniqueIDOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GetCertUniqueIDOperationCompleted(object d) {
        if ((this.WS_GetCertUniqueIDCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GetCertUniqueIDCompleted(this, new WS_GetCertUniqueIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GenRand", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public RandResp WS_GenRand([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] RandReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(960), new object[] {
                    req});
        return ((RandResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GenRand(RandReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(960), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public RandResp EndWS_GenRand(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((RandResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GenRandAsync(RandReq req) {
        this.WS_GenRandAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GenRandAsync(RandReq req, object userState) {
        if ((this.WS_GenRandOperationCompleted == null)) {
            this.WS_GenRandOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GenRandOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(960), new object[] {
                    req}, this.WS_GenRandOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GenRandOperationCompleted(object d) {
        if ((this.WS_GenRandCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GenRandCompleted(this, new WS_GenRandCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7OpenEnvelope", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public OpEnvelopeResp WS_P7OpenEnvelope([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] OpEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(984), new object[] {
                    req});
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7OpenEnvelope(OpEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(984), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OpEnvelopeResp EndWS_P7OpenEnvelope(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7OpenEnvelopeAsync(OpEnvelopeReq req) {
        this.WS_P7OpenEnvelopeAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7OpenEnvelopeAsync(OpEnvelopeReq req, object userState) {
        if ((this.WS_P7OpenEnvelopeOperationCompleted == null)) {
            this.WS_P7OpenEnvelopeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7OpenEnvelopeOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(984), new object[] {
                    req}, this.WS_P7OpenEnvelopeOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7OpenEnvelopeOperationCompleted(object d) {
        if ((this.WS_P7OpenEnvelopeCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7OpenEnvelopeCompleted(this, new WS_P7OpenEnvelopeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_GetSeriviceInfo", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
    [return: System.Xml.Serialization.XmlElementAttribute("WS_GetSeriviceInfoResponse", Namespace="http://service.agw")]
    public WS_GetSeriviceInfoResponse WS_GetSeriviceInfo() {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(1022), new object[0]);
        return ((WS_GetSeriviceInfoResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_GetSeriviceInfo(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(1022), new object[0], callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public WS_GetSeriviceInfoResponse EndWS_GetSeriviceInfo(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((WS_GetSeriviceInfoResponse)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetSeriviceInfoAsync() {
        this.WS_GetSeriviceInfoAsync(null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_GetSeriviceInfoAsync(object userState) {
        if ((this.WS_GetSeriviceInfoOperationCompleted == null)) {
            this.WS_GetSeriviceInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_GetSeriviceInfoOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(1022), new object[0], this.WS_GetSeriviceInfoOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_GetSeriviceInfoOperationCompleted(object d) {
        if ((this.WS_GetSeriviceInfoCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_GetSeriviceInfoCompleted(this, new WS_GetSeriviceInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_OpenEnvelope", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public OpEnvelopeResp WS_OpenEnvelope([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] OpEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(1062), new object[] {
                    req});
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_OpenEnvelope(OpEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(1062), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OpEnvelopeResp EndWS_OpenEnvelope(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((OpEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_OpenEnvelopeAsync(OpEnvelopeReq req) {
        this.WS_OpenEnvelopeAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_OpenEnvelopeAsync(OpEnvelopeReq req, object userState) {
        if ((this.WS_OpenEnvelopeOperationCompleted == null)) {
            this.WS_OpenEnvelopeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_OpenEnvelopeOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(1062), new object[] {
                    req}, this.WS_OpenEnvelopeOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_OpenEnvelopeOperationCompleted(object d) {
        if ((this.WS_OpenEnvelopeCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_OpenEnvelopeCompleted(this, new WS_OpenEnvelopeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P7SealEnvelopeCapicom", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public SeEnvelopeResp WS_P7SealEnvelopeCapicom([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] SeEnvelopeReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(1096), new object[] {
                    req});
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P7SealEnvelopeCapicom(SeEnvelopeReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(1096), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SeEnvelopeResp EndWS_P7SealEnvelopeCapicom(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SeEnvelopeResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SealEnvelopeCapicomAsync(SeEnvelopeReq req) {
        this.WS_P7SealEnvelopeCapicomAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P7SealEnvelopeCapicomAsync(SeEnvelopeReq req, object userState) {
        if ((this.WS_P7SealEnvelopeCapicomOperationCompleted == null)) {
            this.WS_P7SealEnvelopeCapicomOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P7SealEnvelopeCapicomOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(1096), new object[] {
                    req}, this.WS_P7SealEnvelopeCapicomOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P7SealEnvelopeCapicomOperationCompleted(object d) {
        if ((this.WS_P7SealEnvelopeCapicomCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P7SealEnvelopeCapicomCompleted(this, new WS_P7SealEnvelopeCapicomCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:WS_P1Verify", RequestNamespace="http://service.agw", ResponseNamespace="http://service.agw", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public P1VerifyResp WS_P1Verify([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] P1VerifyReq req) {
        object[] results = this.Invoke(StringTable.StringTable.GetString2(1148), new object[] {
                    req});
        return ((P1VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public System.IAsyncResult BeginWS_P1Verify(P1VerifyReq req, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke(StringTable.StringTable.GetString2(1148), new object[] {
                    req}, callback, asyncState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public P1VerifyResp EndWS_P1Verify(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((P1VerifyResp)(results[0]));
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P1VerifyAsync(P1VerifyReq req) {
        this.WS_P1VerifyAsync(req, null);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void WS_P1VerifyAsync(P1VerifyReq req, object userState) {
        if ((this.WS_P1VerifyOperationCompleted == null)) {
            this.WS_P1VerifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWS_P1VerifyOperationCompleted);
        }
        this.InvokeAsync(StringTable.StringTable.GetString2(1148), new object[] {
                    req}, this.WS_P1VerifyOperationCompleted, userState);
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWS_P1VerifyOperationCompleted(object d) {
        if ((this.WS_P1VerifyCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(d));
            this.WS_P1VerifyCompleted(this, new WS_P1VerifyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}
