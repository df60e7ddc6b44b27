using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NorvoBex.TelvilorService
{
  [DesignerCategory("code")]
  [DebuggerStepThrough]
  [WebServiceBinding(Name = "TelvilorSVSServiceImplServiceSoapBinding", Namespace = "http://impl.service.zenbeno.com/")]
  [GeneratedCode("System.Web.Services", "4.7.3056.0")]
  public class TelvilorSVSServiceImplService : SoapHttpClientProtocol
  {
    private SendOrPostCallback TelvilorVerifyExOperationCompleted;
    private SendOrPostCallback TelvilorSaveSignExOperationCompleted;
    private SendOrPostCallback TelvilorGetSignExOperationCompleted;
    private SendOrPostCallback TelvilorGetIssuerOperationCompleted;
    private SendOrPostCallback TelvilorGetSubjectOperationCompleted;
    private SendOrPostCallback TelvilorGetGOperationCompleted;
    private SendOrPostCallback TelvilorSetCAUserCertEx2OperationCompleted;
    private SendOrPostCallback TelvilorSetCAUserCertExOperationCompleted;
    private SendOrPostCallback TelvilorDecodeOperationCompleted;
    private SendOrPostCallback TelvilorGetSnOperationCompleted;
    private SendOrPostCallback TelvilorGetSignOperationCompleted;
    private SendOrPostCallback TelvilorGetRandomOperationCompleted;
    private SendOrPostCallback TelvilorVerifyOperationCompleted;
    private SendOrPostCallback TelvilorVerifyLoginOperationCompleted;
    private SendOrPostCallback TelvilorSetCAUserCertOperationCompleted;
    private SendOrPostCallback TelvilorSaveSignOperationCompleted;
    private SendOrPostCallback TelvilorRemainingDayOperationCompleted;
    private SendOrPostCallback TelvilorBase64OperationCompleted;
    private SendOrPostCallback TelvilorGetUsernameOperationCompleted;
    private bool useDefaultCredentialsSetExplicitly;

    public TelvilorSVSServiceImplService()
    {
      this.Url = NorvoBex.Properties.Settings.Default.NorvoBex_TelvilorService_TelvilorSVSServiceImplService;
      string appSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1043414)];
      if (!string.IsNullOrEmpty(appSetting))
        this.Url = appSetting;
      if (this.IsLocalFileSystemWebService(this.Url))
      {
        this.UseDefaultCredentials = true;
        this.useDefaultCredentialsSetExplicitly = false;
      }
      else
        this.useDefaultCredentialsSetExplicitly = true;
    }

    public new string Url
    {
      get
      {
        return base.Url;
      }
      set
      {
        if (this.IsLocalFileSystemWebService(base.Url) && !this.useDefaultCredentialsSetExplicitly && !this.IsLocalFileSystemWebService(value))
          base.UseDefaultCredentials = false;
        base.Url = value;
      }
    }

    public new bool UseDefaultCredentials
    {
      get
      {
        return base.UseDefaultCredentials;
      }
      set
      {
        base.UseDefaultCredentials = value;
        this.useDefaultCredentialsSetExplicitly = true;
      }
    }

    public event TelvilorVerifyExCompletedEventHandler TelvilorVerifyExCompleted;

    public event TelvilorSaveSignExCompletedEventHandler TelvilorSaveSignExCompleted;

    public event TelvilorGetSignExCompletedEventHandler TelvilorGetSignExCompleted;

    public event TelvilorGetIssuerCompletedEventHandler TelvilorGetIssuerCompleted;

    public event TelvilorGetSubjectCompletedEventHandler TelvilorGetSubjectCompleted;

    public event TelvilorGetGCompletedEventHandler TelvilorGetGCompleted;

    public event TelvilorSetCAUserCertEx2CompletedEventHandler TelvilorSetCAUserCertEx2Completed;

    public event TelvilorSetCAUserCertExCompletedEventHandler TelvilorSetCAUserCertExCompleted;

    public event TelvilorDecodeCompletedEventHandler TelvilorDecodeCompleted;

    public event TelvilorGetSnCompletedEventHandler TelvilorGetSnCompleted;

    public event TelvilorGetSignCompletedEventHandler TelvilorGetSignCompleted;

    public event TelvilorGetRandomCompletedEventHandler TelvilorGetRandomCompleted;

    public event TelvilorVerifyCompletedEventHandler TelvilorVerifyCompleted;

    public event TelvilorVerifyLoginCompletedEventHandler TelvilorVerifyLoginCompleted;

    public event TelvilorSetCAUserCertCompletedEventHandler TelvilorSetCAUserCertCompleted;

    public event TelvilorSaveSignCompletedEventHandler TelvilorSaveSignCompleted;

    public event TelvilorRemainingDayCompletedEventHandler TelvilorRemainingDayCompleted;

    public event TelvilorBase64CompletedEventHandler TelvilorBase64Completed;

    public event TelvilorGetUsernameCompletedEventHandler TelvilorGetUsernameCompleted;

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public int TelvilorVerifyEx([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2)
    {
      return (int) this.Invoke(StringTable.StringTable.GetString2(1043448), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      })[0];
    }

    public void TelvilorVerifyExAsync(string arg0, string arg1, string arg2)
    {
      this.TelvilorVerifyExAsync(arg0, arg1, arg2, (object) null);
    }

    public void TelvilorVerifyExAsync(string arg0, string arg1, string arg2, object userState)
    {
      if (this.TelvilorVerifyExOperationCompleted == null)
        this.TelvilorVerifyExOperationCompleted = new SendOrPostCallback(this.OnTelvilorVerifyExOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043448), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      }, this.TelvilorVerifyExOperationCompleted, userState);
    }

    private void OnTelvilorVerifyExOperationCompleted(object arg)
    {
      if (this.TelvilorVerifyExCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorVerifyExCompleted((object) this, new TelvilorVerifyExCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorSaveSignEx([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg3, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg4)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043478), new object[5]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3,
        (object) arg4
      })[0];
    }

    public void TelvilorSaveSignExAsync(string arg0, string arg1, string arg2, string arg3, string arg4)
    {
      this.TelvilorSaveSignExAsync(arg0, arg1, arg2, arg3, arg4, (object) null);
    }

    public void TelvilorSaveSignExAsync(string arg0, string arg1, string arg2, string arg3, string arg4, object userState)
    {
      if (this.TelvilorSaveSignExOperationCompleted == null)
        this.TelvilorSaveSignExOperationCompleted = new SendOrPostCallback(this.OnTelvilorSaveSignExOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043478), new object[5]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3,
        (object) arg4
      }, this.TelvilorSaveSignExOperationCompleted, userState);
    }

    private void OnTelvilorSaveSignExOperationCompleted(object arg)
    {
      if (this.TelvilorSaveSignExCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorSaveSignExCompleted((object) this, new TelvilorSaveSignExCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorGetSignEx([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043512), new object[2]
      {
        (object) arg0,
        (object) arg1
      })[0];
    }

    public void TelvilorGetSignExAsync(string arg0, string arg1)
    {
      this.TelvilorGetSignExAsync(arg0, arg1, (object) null);
    }

    public void TelvilorGetSignExAsync(string arg0, string arg1, object userState)
    {
      if (this.TelvilorGetSignExOperationCompleted == null)
        this.TelvilorGetSignExOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetSignExOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043512), new object[2]
      {
        (object) arg0,
        (object) arg1
      }, this.TelvilorGetSignExOperationCompleted, userState);
    }

    private void OnTelvilorGetSignExOperationCompleted(object arg)
    {
      if (this.TelvilorGetSignExCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetSignExCompleted((object) this, new TelvilorGetSignExCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string TelvilorGetIssuer([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043544), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetIssuerAsync(string arg0)
    {
      this.TelvilorGetIssuerAsync(arg0, (object) null);
    }

    public void TelvilorGetIssuerAsync(string arg0, object userState)
    {
      if (this.TelvilorGetIssuerOperationCompleted == null)
        this.TelvilorGetIssuerOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetIssuerOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043544), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetIssuerOperationCompleted, userState);
    }

    private void OnTelvilorGetIssuerOperationCompleted(object arg)
    {
      if (this.TelvilorGetIssuerCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetIssuerCompleted((object) this, new TelvilorGetIssuerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string TelvilorGetSubject([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043576), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetSubjectAsync(string arg0)
    {
      this.TelvilorGetSubjectAsync(arg0, (object) null);
    }

    public void TelvilorGetSubjectAsync(string arg0, object userState)
    {
      if (this.TelvilorGetSubjectOperationCompleted == null)
        this.TelvilorGetSubjectOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetSubjectOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043576), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetSubjectOperationCompleted, userState);
    }

    private void OnTelvilorGetSubjectOperationCompleted(object arg)
    {
      if (this.TelvilorGetSubjectCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetSubjectCompleted((object) this, new TelvilorGetSubjectCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorGetG([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043610), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetGAsync(string arg0)
    {
      this.TelvilorGetGAsync(arg0, (object) null);
    }

    public void TelvilorGetGAsync(string arg0, object userState)
    {
      if (this.TelvilorGetGOperationCompleted == null)
        this.TelvilorGetGOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetGOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043610), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetGOperationCompleted, userState);
    }

    private void OnTelvilorGetGOperationCompleted(object arg)
    {
      if (this.TelvilorGetGCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetGCompleted((object) this, new TelvilorGetGCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public bool TelvilorSetCAUserCertEx2([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg3)
    {
      return (bool) this.Invoke(StringTable.StringTable.GetString2(1043632), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      })[0];
    }

    public void TelvilorSetCAUserCertEx2Async(string arg0, string arg1, string arg2, string arg3)
    {
      this.TelvilorSetCAUserCertEx2Async(arg0, arg1, arg2, arg3, (object) null);
    }

    public void TelvilorSetCAUserCertEx2Async(string arg0, string arg1, string arg2, string arg3, object userState)
    {
      if (this.TelvilorSetCAUserCertEx2OperationCompleted == null)
        this.TelvilorSetCAUserCertEx2OperationCompleted = new SendOrPostCallback(this.OnTelvilorSetCAUserCertEx2OperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043632), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      }, this.TelvilorSetCAUserCertEx2OperationCompleted, userState);
    }

    private void OnTelvilorSetCAUserCertEx2OperationCompleted(object arg)
    {
      if (this.TelvilorSetCAUserCertEx2Completed == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorSetCAUserCertEx2Completed((object) this, new TelvilorSetCAUserCertEx2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public bool TelvilorSetCAUserCertEx([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2, [XmlElement(Form = XmlSchemaForm.Unqualified)] int arg3)
    {
      return (bool) this.Invoke(StringTable.StringTable.GetString2(1043678), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      })[0];
    }

    public void TelvilorSetCAUserCertExAsync(string arg0, string arg1, string arg2, int arg3)
    {
      this.TelvilorSetCAUserCertExAsync(arg0, arg1, arg2, arg3, (object) null);
    }

    public void TelvilorSetCAUserCertExAsync(string arg0, string arg1, string arg2, int arg3, object userState)
    {
      if (this.TelvilorSetCAUserCertExOperationCompleted == null)
        this.TelvilorSetCAUserCertExOperationCompleted = new SendOrPostCallback(this.OnTelvilorSetCAUserCertExOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043678), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      }, this.TelvilorSetCAUserCertExOperationCompleted, userState);
    }

    private void OnTelvilorSetCAUserCertExOperationCompleted(object arg)
    {
      if (this.TelvilorSetCAUserCertExCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorSetCAUserCertExCompleted((object) this, new TelvilorSetCAUserCertExCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorDecode([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043722), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorDecodeAsync(string arg0)
    {
      this.TelvilorDecodeAsync(arg0, (object) null);
    }

    public void TelvilorDecodeAsync(string arg0, object userState)
    {
      if (this.TelvilorDecodeOperationCompleted == null)
        this.TelvilorDecodeOperationCompleted = new SendOrPostCallback(this.OnTelvilorDecodeOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043722), new object[1]
      {
        (object) arg0
      }, this.TelvilorDecodeOperationCompleted, userState);
    }

    private void OnTelvilorDecodeOperationCompleted(object arg)
    {
      if (this.TelvilorDecodeCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorDecodeCompleted((object) this, new TelvilorDecodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string TelvilorGetSn([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043748), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetSnAsync(string arg0)
    {
      this.TelvilorGetSnAsync(arg0, (object) null);
    }

    public void TelvilorGetSnAsync(string arg0, object userState)
    {
      if (this.TelvilorGetSnOperationCompleted == null)
        this.TelvilorGetSnOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetSnOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043748), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetSnOperationCompleted, userState);
    }

    private void OnTelvilorGetSnOperationCompleted(object arg)
    {
      if (this.TelvilorGetSnCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetSnCompleted((object) this, new TelvilorGetSnCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorGetSign([XmlElement(Form = XmlSchemaForm.Unqualified)] long arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043772), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetSignAsync(long arg0)
    {
      this.TelvilorGetSignAsync(arg0, (object) null);
    }

    public void TelvilorGetSignAsync(long arg0, object userState)
    {
      if (this.TelvilorGetSignOperationCompleted == null)
        this.TelvilorGetSignOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetSignOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043772), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetSignOperationCompleted, userState);
    }

    private void OnTelvilorGetSignOperationCompleted(object arg)
    {
      if (this.TelvilorGetSignCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetSignCompleted((object) this, new TelvilorGetSignCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorGetRandom([XmlElement(Form = XmlSchemaForm.Unqualified)] int arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043800), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorGetRandomAsync(int arg0)
    {
      this.TelvilorGetRandomAsync(arg0, (object) null);
    }

    public void TelvilorGetRandomAsync(int arg0, object userState)
    {
      if (this.TelvilorGetRandomOperationCompleted == null)
        this.TelvilorGetRandomOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetRandomOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043800), new object[1]
      {
        (object) arg0
      }, this.TelvilorGetRandomOperationCompleted, userState);
    }

    private void OnTelvilorGetRandomOperationCompleted(object arg)
    {
      if (this.TelvilorGetRandomCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetRandomCompleted((object) this, new TelvilorGetRandomCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public int TelvilorVerify([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2)
    {
      return (int) this.Invoke(StringTable.StringTable.GetString2(1043832), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      })[0];
    }

    public void TelvilorVerifyAsync(string arg0, string arg1, string arg2)
    {
      this.TelvilorVerifyAsync(arg0, arg1, arg2, (object) null);
    }

    public void TelvilorVerifyAsync(string arg0, string arg1, string arg2, object userState)
    {
      if (this.TelvilorVerifyOperationCompleted == null)
        this.TelvilorVerifyOperationCompleted = new SendOrPostCallback(this.OnTelvilorVerifyOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043832), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      }, this.TelvilorVerifyOperationCompleted, userState);
    }

    private void OnTelvilorVerifyOperationCompleted(object arg)
    {
      if (this.TelvilorVerifyCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorVerifyCompleted((object) this, new TelvilorVerifyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorVerifyLogin([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043858), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      })[0];
    }

    public void TelvilorVerifyLoginAsync(string arg0, string arg1, string arg2)
    {
      this.TelvilorVerifyLoginAsync(arg0, arg1, arg2, (object) null);
    }

    public void TelvilorVerifyLoginAsync(string arg0, string arg1, string arg2, object userState)
    {
      if (this.TelvilorVerifyLoginOperationCompleted == null)
        this.TelvilorVerifyLoginOperationCompleted = new SendOrPostCallback(this.OnTelvilorVerifyLoginOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043858), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      }, this.TelvilorVerifyLoginOperationCompleted, userState);
    }

    private void OnTelvilorVerifyLoginOperationCompleted(object arg)
    {
      if (this.TelvilorVerifyLoginCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorVerifyLoginCompleted((object) this, new TelvilorVerifyLoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public bool TelvilorSetCAUserCert([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2)
    {
      return (bool) this.Invoke(StringTable.StringTable.GetString2(1043894), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      })[0];
    }

    public void TelvilorSetCAUserCertAsync(string arg0, string arg1, string arg2)
    {
      this.TelvilorSetCAUserCertAsync(arg0, arg1, arg2, (object) null);
    }

    public void TelvilorSetCAUserCertAsync(string arg0, string arg1, string arg2, object userState)
    {
      if (this.TelvilorSetCAUserCertOperationCompleted == null)
        this.TelvilorSetCAUserCertOperationCompleted = new SendOrPostCallback(this.OnTelvilorSetCAUserCertOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043894), new object[3]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2
      }, this.TelvilorSetCAUserCertOperationCompleted, userState);
    }

    private void OnTelvilorSetCAUserCertOperationCompleted(object arg)
    {
      if (this.TelvilorSetCAUserCertCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorSetCAUserCertCompleted((object) this, new TelvilorSetCAUserCertCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorSaveSign([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg2, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg3)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1043934), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      })[0];
    }

    public void TelvilorSaveSignAsync(string arg0, string arg1, string arg2, string arg3)
    {
      this.TelvilorSaveSignAsync(arg0, arg1, arg2, arg3, (object) null);
    }

    public void TelvilorSaveSignAsync(string arg0, string arg1, string arg2, string arg3, object userState)
    {
      if (this.TelvilorSaveSignOperationCompleted == null)
        this.TelvilorSaveSignOperationCompleted = new SendOrPostCallback(this.OnTelvilorSaveSignOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043934), new object[4]
      {
        (object) arg0,
        (object) arg1,
        (object) arg2,
        (object) arg3
      }, this.TelvilorSaveSignOperationCompleted, userState);
    }

    private void OnTelvilorSaveSignOperationCompleted(object arg)
    {
      if (this.TelvilorSaveSignCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorSaveSignCompleted((object) this, new TelvilorSaveSignCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public int TelvilorRemainingDay([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
    {
      return (int) this.Invoke(StringTable.StringTable.GetString2(1043964), new object[2]
      {
        (object) arg0,
        (object) arg1
      })[0];
    }

    public void TelvilorRemainingDayAsync(string arg0, string arg1)
    {
      this.TelvilorRemainingDayAsync(arg0, arg1, (object) null);
    }

    public void TelvilorRemainingDayAsync(string arg0, string arg1, object userState)
    {
      if (this.TelvilorRemainingDayOperationCompleted == null)
        this.TelvilorRemainingDayOperationCompleted = new SendOrPostCallback(this.OnTelvilorRemainingDayOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1043964), new object[2]
      {
        (object) arg0,
        (object) arg1
      }, this.TelvilorRemainingDayOperationCompleted, userState);
    }

    private void OnTelvilorRemainingDayOperationCompleted(object arg)
    {
      if (this.TelvilorRemainingDayCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorRemainingDayCompleted((object) this, new TelvilorRemainingDayCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorBase64([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1044002), new object[1]
      {
        (object) arg0
      })[0];
    }

    public void TelvilorBase64Async(string arg0)
    {
      this.TelvilorBase64Async(arg0, (object) null);
    }

    public void TelvilorBase64Async(string arg0, object userState)
    {
      if (this.TelvilorBase64OperationCompleted == null)
        this.TelvilorBase64OperationCompleted = new SendOrPostCallback(this.OnTelvilorBase64OperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1044002), new object[1]
      {
        (object) arg0
      }, this.TelvilorBase64OperationCompleted, userState);
    }

    private void OnTelvilorBase64OperationCompleted(object arg)
    {
      if (this.TelvilorBase64Completed == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorBase64Completed((object) this, new TelvilorBase64CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    [SoapDocumentMethod("", RequestNamespace = "http://service.zenbeno.com/", ResponseNamespace = "http://service.zenbeno.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string TelvilorGetUsername([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
    {
      return (string) this.Invoke(StringTable.StringTable.GetString2(1044028), new object[2]
      {
        (object) arg0,
        (object) arg1
      })[0];
    }

    public void TelvilorGetUsernameAsync(string arg0, string arg1)
    {
      this.TelvilorGetUsernameAsync(arg0, arg1, (object) null);
    }

    public void TelvilorGetUsernameAsync(string arg0, string arg1, object userState)
    {
      if (this.TelvilorGetUsernameOperationCompleted == null)
        this.TelvilorGetUsernameOperationCompleted = new SendOrPostCallback(this.OnTelvilorGetUsernameOperationCompleted);
      this.InvokeAsync(StringTable.StringTable.GetString2(1044028), new object[2]
      {
        (object) arg0,
        (object) arg1
      }, this.TelvilorGetUsernameOperationCompleted, userState);
    }

    private void OnTelvilorGetUsernameOperationCompleted(object arg)
    {
      if (this.TelvilorGetUsernameCompleted == null)
        return;
      InvokeCompletedEventArgs e = (InvokeCompletedEventArgs) arg;
      this.TelvilorGetUsernameCompleted((object) this, new TelvilorGetUsernameCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
    }

    public new void CancelAsync(object userState)
    {
      base.CancelAsync(userState);
    }

    private bool IsLocalFileSystemWebService(string url)
    {
      if (url == null || url == string.Empty)
        return false;
      Uri uri = new Uri(url);
      return uri.Port >= 1024 && string.Compare(uri.Host, StringTable.StringTable.GetString2(1044064), StringComparison.OrdinalIgnoreCase) == 0;
    }
  }
}
