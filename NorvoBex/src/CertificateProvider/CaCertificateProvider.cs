/*
 * Signs, verifies, encrypts and decrypts data, and reads certificate details, through one of two
 * back ends. The first is a COM certificate collection that loads signing and encryption
 * certificates from a provider module. The second is a CertificateHelper, used when no signing
 * certificate is found. CertInit, CheckUserPin and GetDeviceNum look for a signing certificate and
 * set the shared useCertificateTool flag, and most later calls branch on that flag. The
 * certificates collection must exist before either Load method can succeed, and failures are
 * caught in each method and turned into empty strings or status codes. EpClientJS and EpClientObj
 * emit browser script and object markup that refer to each other's element ids.
 */
using AxIWEBOALib;
using LicenseDialog = PinDialogs.PinDialog;
using EpCertToolLib;
using NorvoBex.SNNCAService;
using Helpers;
using HSICCERTXLib;
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateProvider
{
    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        // Fields
        private string password;
        /// <summary>
        /// The two ProgIDs that GetProgID hands back, set once in the constructor.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Cached signing certificate, null until LoadSigningCertificate finds one. A load that
        /// finds nothing leaves any earlier value in place, and CAClose clears it.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Cached encryption certificate, kept and cleared the same way as signCertificate but
        /// filled by LoadEncryptCertificate.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// COM collection that both Load methods configure and query. CAInit, CheckUserPin and
        /// GetDeviceNum replace it, DataVerify and DataVerifyOnServer create it when it is null,
        /// and CAClose nulls it.
        /// </summary>
        private CertificateCollectionX certificates;
        /// <summary>
        /// True selects the COM certificate path in the getters, SignData, GetEncryptSK and
        /// GetDecryptSK; false selects CertificateHelper. Only CertInit ever sets it to false.
        /// </summary>
        private bool useCertificateTool;

        // Methods
        public CaCertificateProvider()
        {
            this.password = "";
            this.progIds = new string[] { "DocEdit.DocEdit", "ECertClient.easyCertBSC" };
        }

        public override int CAType()
        {
            return 139;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// caEnable is ignored. The method returns 1 when the COM collection can be constructed,
        /// and logs and returns 0 when construction throws.
        /// </summary>
        public override int CAInit(int caEnable)
        {
            try
            {
                this.certificates = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// After this, both Load methods fail inside their try blocks and return false until some
        /// method creates a new collection. Getters on the COM path then hit a null certificate and
        /// return an empty string.
        /// </summary>
        public override void CAClose()
        {
            this.certificates = null;
            this.signCertificate = null;
            this.encryptCertificate = null;
        }

        /// <summary>
        /// Returns true when an encryption certificate was picked and false otherwise. A result of
        /// false leaves encryptCertificate as it was, so callers that only test the field can still
        /// see an older certificate.
        /// </summary>
        public bool LoadEncryptCertificate()
        {
            try
            {
                this.certificates.Quiet = 1;
                this.certificates.CryptoInterface = 3;
                this.certificates.ProviderModuleName = "HB_JITCA_Obtalio_alvorio_RSA.dll";
                // Uses a different key-usage filter value from LoadSigningCertificate. Apart from
                // that and the field it fills, the two methods are the same, and the issuer filter
                // comes from the base class's GetIssuer.
                this.certificates.CF_KeyUsage = 0x10;
                this.certificates.CF_Issuer_Contains = this.GetIssuer();
                // Load applies the filters set above and returns how many certificates matched.
                int certCount = this.certificates.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.encryptCertificate = this.certificates.GetAt(0);
                    this.encryptCertificate.Quiet = 1;
                    return true;
                }
                // With two or more matches, the user chooses one in the collection's dialog
                // instead of the code taking the first.
                this.encryptCertificate = this.certificates.SelectCertificateDialog();
                this.encryptCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                // Any exception gives false, including the NullReferenceException raised when the
                // collection has not been created.
                return false;
            }
        }

        /// <summary>
        /// Returns 1 for an accepted PIN and 2 when something throws. The helper path returns 0 for
        /// a rejected PIN, and the control path passes back whatever code the control gives. The
        /// call replaces the collection, so a certificate cached earlier is only kept if the new
        /// load finds nothing.
        /// </summary>
        public override int CheckUserPin(string userPin)
        {
            int pinResult;
            try
            {
                // A fresh collection makes the signing lookup below start from an unconfigured
                // object.
                this.certificates = new CertificateCollectionXClass();
                this.LoadSigningCertificate();
                if (this.signCertificate == null)
                {
                    // With no signing certificate, the PIN is checked by CertificateHelper
                    // instead, and useCertificateTool is left unchanged.
                    CertificateHelper helper = new CertificateHelper();
                    if (helper.ValidPIN(userPin) == 1)
                    {
                        pinResult = 1;
                    }
                    else
                    {
                        pinResult = 0;
                    }
                }
                else
                {
                    // The PIN check goes through the AxDocEdit ActiveX control, hosted on a form
                    // that is never shown.
                    AxDocEdit docEdit = null;
                    Form form = null;
                    this.useCertificateTool = true;
                    try
                    {
                        docEdit = new AxDocEdit();
                        form = new Form();
                        ((ISupportInitialize)docEdit).BeginInit();
                        // The control is sited on the form between BeginInit and EndInit so that
                        // the underlying ActiveX object exists before CheckUserPin is called on
                        // it.
                        form.Controls.Add(docEdit);
                        ((ISupportInitialize)docEdit).EndInit();
                        int result = docEdit.CheckUserPin(28, userPin, "");
                        if (result == 1)
                        {
                            pinResult = 1;
                        }
                        else
                        {
                            // Any code other than 1 is returned unchanged.
                            pinResult = result;
                        }
                    }
                    catch (Exception exception)
                    {
                        this.WriteLog(NorvoBex.CABase.LogLevel.Error, "调用GetDeviceNum接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                        pinResult = 2;
                    }
                    finally
                    {
                        // The form and control are released on every path, including the exception
                        // path that sets 2.
                        if (form != null)
                        {
                            form.Close();
                        }
                        docEdit.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                pinResult = 2;
            }
            return pinResult;
        }

        /// <summary>
        /// Fills signCertificate using the same rules as LoadEncryptCertificate: none found gives
        /// false and keeps the old value, one found is taken directly, and several found open the
        /// selection dialog.
        /// </summary>
        public bool LoadSigningCertificate()
        {
            try
            {
                this.certificates.Quiet = 1;
                this.certificates.CryptoInterface = 3;
                this.certificates.ProviderModuleName = "HB_JITCA_Obtalio_alvorio_RSA.dll";
                this.certificates.CF_KeyUsage = 0x20;
                this.certificates.CF_Issuer_Contains = this.GetIssuer();
                int certCount = this.certificates.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.signCertificate = this.certificates.GetAt(0);
                    this.signCertificate.Quiet = 1;
                    return true;
                }
                this.signCertificate = this.certificates.SelectCertificateDialog();
                this.signCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The three arguments are unused. The method returns 1 when a signing certificate is
        /// found, or when the helper's certificate text is not PEM. It returns 2 for PEM text, and
        /// 0 for null text or an exception. It does not create the collection, so CAInit must run
        /// first or the signing lookup fails and the helper path is taken.
        /// </summary>
        public override int CertInit(int CA_Enable, string Ver, string ProductID)
        {
            int initResult;
            try
            {
                this.LoadSigningCertificate();
                if (this.signCertificate != null)
                {
                    // The result of loading the encryption certificate is ignored; only finding
                    // the signing certificate decides the return value.
                    this.LoadEncryptCertificate();
                    this.useCertificateTool = true;
                    initResult = 1;
                }
                else
                {
                    CertificateHelper helper = new CertificateHelper();
                    string conText = helper.GetCertificateText();
                    // A null certificate text returns 0 before useCertificateTool is touched, so
                    // the flag keeps its earlier value.
                    if (conText == null)
                    {
                        return 0;
                    }
                    // For example, text that starts "-----BEGIN CERTIFICATE-----" gives 2, while
                    // any other non-null text gives 1. Both cases switch later calls to
                    // CertificateHelper.
                    if (conText.Contains("BEGIN CERTIFICATE"))
                    {
                        this.useCertificateTool = false;
                        initResult = 2;
                    }
                    else
                    {
                        this.useCertificateTool = false;
                        initResult = 1;
                    }
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("调用CertInit接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                initResult = 0;
            }
            return initResult;
        }

        /// <summary>
        /// Returns "1" for a valid signature and "0" otherwise; the DN, format and type arguments
        /// are unused. The UTF-8 bytes of strCertB64 are parsed only to read the issuer. That
        /// issuer decides whether the COM collection or CertificateHelper performs the check.
        /// </summary>
        public override string DataVerify(string strOrginData, string strCertB64, string strSignedData, short nCertFmt, string strInCertDN, short nSignType, short nSignFmt)
        {
            try
            {
                X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(strCertB64));
                if (!certificate.Issuer.Contains("ncsaca"))
                {
                    if (this.certificates == null)
                    {
                        this.certificates = new CertificateCollectionXClass();
                    }
                    CertificateX verifyCertificate = this.certificates.CreateCertificateBase64(strCertB64);
                    // PKCS1Verify is given the signature and the original data, and a result of 0
                    // counts as valid here.
                    if (verifyCertificate.PKCS1Verify(strSignedData, strOrginData).ToString() == "0")
                    {
                        return "1";
                    }
                    return "0";
                }
                CertificateHelper helper = new CertificateHelper();
                // On this path only the certificate and the signature reach the helper;
                // strOrginData is not passed.
                if (helper.Verify(strCertB64, strSignedData))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception exception)
            {
                // The log line joins the original data, certificate and signature with '^' for
                // diagnosis.
                this.ShowLog("调用DataVerify异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace + System.Environment.NewLine + strOrginData + "^" + strCertB64 + "^" + strSignedData);
                return "0";
            }
        }

        /// <summary>
        /// Uses the same issuer split as DataVerify, but the strings run the other way: "0" means
        /// verified and "1" means failed or error. For example, PKCS1Verify returning 0 gives "1"
        /// in DataVerify and "0" here.
        /// </summary>
        public override string DataVerifyOnServer(string strOrginData, string strCertB64, string strSignedData)
        {
            try
            {
                X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(strCertB64));
                if (!certificate.Issuer.Contains("ncsaca"))
                {
                    if (this.certificates == null)
                    {
                        this.certificates = new CertificateCollectionXClass();
                    }
                    CertificateX verifyCertificate = this.certificates.CreateCertificateBase64(strCertB64);
                    if (verifyCertificate.PKCS1Verify(strSignedData, strOrginData).ToString() == "0")
                    {
                        return "0";
                    }
                    return "1";
                }
                bool result;
                bool detail;
                // The proxy timeout is 0x1388, which is 5000.
                CertificateAuthorityServices service = new CertificateAuthorityServices
                {
                    Timeout = 0x1388
                };
                string serviceUrl = ConfigurationManager.AppSettings[""];
                // A non-empty configured URL replaces the proxy's default endpoint; otherwise the
                // default is kept.
                if (!string.IsNullOrEmpty(serviceUrl))
                {
                    service.Url = serviceUrl;
                }
                // Only the signed data goes to the service, and the detail output is not read.
                service.checkSNCAPKCS7Certificate(strSignedData, out result, out detail);
                if (result)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception exception)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "调用DataVerify异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace + System.Environment.NewLine + strOrginData);
                // Any exception counts as a failure, which on this method's scale is "1".
                return "1";
            }
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Builds the source of a JavaScript function, EpDeviceInit, which finds the client device
        /// type and writes the matching markup into the page's 'object4js' element. Outside an HTTP
        /// request, requestUrl stays empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            string requestUrl = "";
            if (HttpContext.Current != null)
            {
                // The query value is the current millisecond, 0 to 999, which varies the codebase
                // URL from request to request.
                requestUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/?ca_jsdo=" + DateTime.Now.Millisecond.ToString();
            }
            string objectHtml = @"<div id='DivocCommVersion' style=""width:0;height:0;display:none;""></div><object id='EpStrongSignV2' classid='clsid:EC7EA8E0-EB55-4CEB-8D69-B60C2ECFAF80' codebase='" + requestUrl + "#version=3,1,0,2' width='0' height='0'></object><script language='JavaScript' type='text/javascript'>";
            // The device-type service address comes from the "OSS" setting and falls back to a
            // local port when that setting is empty.
            string serviceUrl = ConfigurationManager.AppSettings["OSS"];
            if (string.IsNullOrEmpty(serviceUrl))
            {
                serviceUrl = "http://127.0.0.1:9000";
            }

            builder.AppendLine("function EpDeviceInit() {");
            builder.AppendLine("var sWindowsVersion = '';");
            // The script takes the second-to-last ';'-separated part of the user agent. A part
            // longer than 10 characters keeps characters from index 4 on, so " Windows NT 6.1"
            // becomes "dows NT 6.1".
            builder.AppendLine("var sbVersion = navigator.userAgent.split(\";\");");
            builder.AppendLine("sWindowsVersion = sbVersion[(sbVersion.length - 2)];");
            builder.AppendLine("if (sWindowsVersion == undefined) {");
            builder.AppendLine("sWindowsVersion = '';");
            builder.AppendLine("} else if (sWindowsVersion.length > 10) {");
            builder.AppendLine("sWindowsVersion = sWindowsVersion.substr(4);");
            builder.AppendLine("}");

            // Without cookies or sessionStorage, the script warns the user and stops, because the
            // device type is cached in sessionStorage.
            builder.AppendLine("if (window.navigator.cookieEnabled == false || window.sessionStorage == undefined) {");
            builder.AppendLine("alert('Cookie功能未启用!');");
            builder.AppendLine("return false;");
            builder.AppendLine("}");

            builder.AppendLine("var sSessionStorage = window.sessionStorage;");
            builder.AppendLine("var sEpDevType = sSessionStorage.getItem('DevTypeEx');");

            builder.AppendLine("if (window.navigator.cookieEnabled == false || window.sessionStorage == undefined) {");
            builder.AppendLine("return false;");
            builder.AppendLine("}");

            // getItem returns null for a missing key, and null == undefined is true in JavaScript.
            // So the service is asked only once per browser session, by a synchronous POST whose
            // reply is stored under 'DevTypeEx'.
            builder.AppendLine("if (sEpDevType == undefined) {");
            builder.AppendLine("var olpHttp;");
            builder.AppendLine("if (window.XMLHttpRequest) {");
            builder.AppendLine("olpHttp = new XMLHttpRequest()");
            builder.AppendLine("} else {");
            builder.AppendLine("olpHttp = new ActiveXObject(\"Microsoft.XMLHTTP\")");
            builder.AppendLine("};");
            builder.AppendLine("olpHttp.open(\"POST\", \"" + serviceUrl + "/service/ca/JCCADevType?userAgent=\" + encodeURIComponent(navigator.userAgent) + \"&uri=\" + encodeURIComponent(document.documentURI) + \"&WindowsVersion=\" + sWindowsVersion + \"&rand=\" + Math.random(), false);");
            builder.AppendLine("olpHttp.send();");
            builder.AppendLine("sSessionStorage.setItem('DevTypeEx', olpHttp.responseText);");
            builder.AppendLine("sEpDevType = sSessionStorage.getItem('DevTypeEx');");
            builder.AppendLine("}");

            builder.AppendLine("if (sEpDevType != null) {");
            // The reply is split on '|' and only its first field is tested.
            builder.AppendLine("var sDevType = sEpDevType.split('|');");
            // INK2, INK3 and INKE use the Axd_BasINK markup from EpClientObj, and INKM uses
            // Axd_MobileINK. ANDROID and IOS write an object tag. 'false' or any other value shows
            // a message and makes the function return false.
            builder.AppendLine("if (sDevType[0] == 'INK2' || sDevType[0] == 'INK3' || sDevType[0] == 'INKE') {");
            builder.AppendLine("document.getElementById('object4js').innerHTML = document.getElementById('Axd_BasINK').innerHTML;");
            builder.AppendLine("document.getElementById('object4js').innerHTML = \"<object id='Axd_Bas' name='Axd_Bas' classid='" + objectHtml + "'></object>\";");
            builder.AppendLine("} else if (sDevType[0] == 'INKM') {");
            builder.AppendLine("document.getElementById('object4js').innerHTML = document.getElementById('Axd_MobileINK').innerHTML;");
            builder.AppendLine("} else if (sDevType[0] == 'false') {");
            builder.AppendLine("document.getElementById('object4js').innerHTML = \"<p><font color='red'>没有安装驱动或CA办公!</font>\";");
            builder.AppendLine("return false;");
            builder.AppendLine("} else if (sDevType[0] == 'ANDROID' || sDevType[0] == 'IOS') {");
            builder.AppendLine("document.getElementById('object4js').innerHTML = \"<object id='Axd_Bas' name='Axd_Bas' classid='" + objectHtml + "'></object>\";");
            builder.AppendLine("} else {");
            builder.AppendLine("document.getElementById('object4js').innerHTML = \"<p><font color='red'>没有安装驱动或CA办公!</font>\";");
            builder.AppendLine("return false;");
            builder.AppendLine("}");
            builder.AppendLine("}");
            builder.AppendLine("}");
            return builder;

        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Emits the hidden Axd_BasINK and Axd_MobileINK elements whose innerHTML the script from
        /// EpClientJS copies into 'object4js'. The ids must stay in step with that script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object id='Axd_BasINK'><object id='Axd_Bas' name='Axd_Bas' classid=', Culture=neutral, PublicKeyToken=f3a9c0c860386569' HEIGHT='0' VIEWASTEXT/><EE7BC4F6-8B83-4055-B721-370BDC0296E2 /></object></object>");
            builder.AppendLine("<object id='Axd_MobileINK'><object id='Axd_Bas' name='Axd_Bas' classid=', Culture=neutral, PublicKeyToken=f3a9c0c860386569' HEIGHT='0' VIEWASTEXT/><EE7BC4F6-8B83-4055-B721-370BDC0296E2 /></object></object>");
            builder.AppendLine("");
            builder.AppendLine("");
            return builder;
        }

        public override string ZhengShuType()
        {
            return "";
        }

        /// <summary>
        /// On the COM path, the signing certificate is loaded on first use. If the load finds
        /// nothing, reading Content throws and the catch returns an empty string.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.Content;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.GetConText();
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertConext接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CertB64 is ignored. Both paths return the certificate's issuer, not its subject.
        /// </summary>
        public override string GetCertDN(string CertB64)
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.Issuer;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.GetIssuer();
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertDN接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the encryption certificate's content, loading it lazily in the same way that the
        /// signing getters load theirs.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.encryptCertificate == null)
                    {
                        this.LoadEncryptCertificate();
                    }
                    return this.encryptCertificate.Content;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.GetConEncText();
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertEncrypt接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertSN()
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.SerialNumber;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.GetSerialNumber();
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertSN接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// On the helper path, every "/endVerify" is removed from the subject, so "X/endVerify"
        /// becomes "X".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.FriendlyName;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.GetSubject().Replace("/endVerify", "");
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertUnitName接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// On the COM path, the date returned is the certificate's NotAfter value, which is its
        /// expiry.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.NotAfterSystemTime;
                }
                CertificateHelper helper = new CertificateHelper();
                return helper.Get_Time();
            }
            catch (Exception exception)
            {
                this.ShowLog("调用GetCertValidDate接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// On the COM path, the encryption certificate is reloaded on every call, which can reopen
        /// the selection dialog, and then decrypted with its private key. On the helper path, the
        /// user logs in first when the device is not yet logged in. An empty result means the
        /// dialog was skipped, the login failed or something threw.
        /// </summary>
        public override string GetDecryptSK(string strSKinRSA)
        {
            string status = string.Empty;
            int errorCode = 0;
            try
            {
                if (this.useCertificateTool)
                {
                    this.LoadEncryptCertificate();
                    return this.encryptCertificate.PrivateDecrypt(strSKinRSA);
                }
                CertificateHelper helper = new CertificateHelper();
                if (!helper.DevIsLogged())
                {
                    LicenseDialog dialog = new LicenseDialog();
                    dialog.ShowDialog();
                    this.password = dialog.GetPassword();
                    // An empty entry, or one equal to the fixed literal, returns an empty string
                    // without any login attempt.
                    if ((this.password == "888888") || (this.password == ""))
                    {
                        return "";
                    }
                    if (helper.UserLogin(this.password, ref errorCode, "") == 0)
                    {
                        // A failed login shows the error number to the user, and the method
                        // returns an empty string.
                        MessageBox.Show("错误号为：" + errorCode.ToString());
                        return "";
                    }
                }
                // The status filled in by decrypt is not checked.
                return helper.decrypt(strSKinRSA, ref status);
            }
            catch (Exception exception)
            {
                this.ShowLog("" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Like CheckUserPin, this replaces the collection and looks for a signing certificate.
        /// With none, it returns the helper's serial number, or an empty string for null. With one,
        /// it switches to the COM path and returns the device serial number read by CertXClass for
        /// index 0.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                this.certificates = new CertificateCollectionXClass();
                this.LoadSigningCertificate();
                if (this.signCertificate == null)
                {
                    CertificateHelper helper = new CertificateHelper();
                    string deviceNum = helper.GetSerialNumber();
                    if (deviceNum == null)
                    {
                        return "";
                    }
                    return deviceNum;
                }
                this.useCertificateTool = true;
                try
                {
                    return new CertXClass().Alvorio_GetDevSN(0).ToString();
                }
                catch (Exception exception)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, "调用GetDeviceNum接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                    return "";
                }
            }
            catch (Exception exception2)
            {
                this.ShowLog("调用GetDeviceNum接口异常：" + exception2.Message + System.Environment.NewLine + exception2.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strSK, string strCertB64)
        {
            // strCertB64 may be a path to a certificate file. When the file exists, its PEM header
            // and footer are removed and the rest is used as the certificate.
            if (File.Exists(strCertB64))
            {
                this.ShowLog("有证书文件");
                strCertB64 = File.ReadAllText(strCertB64).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    if (this.useCertificateTool)
                    {
                        // The COM path also removes line breaks. For example, "-----BEGIN
                        // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB",
                        // while the helper path keeps "\r\nMIIB\r\n".
                        strCertB64 = strCertB64.Replace("\r", "");
                        strCertB64 = strCertB64.Replace("\n", "");
                        // This uses the existing collection and does not create it, so the
                        // collection must already exist.
                        CertificateX fileCertificate = this.certificates.CreateCertificateBase64(strCertB64);
                        return fileCertificate.PublicEncrypt(strSK);
                    }
                    CertificateHelper helper = new CertificateHelper();
                    string privateKey = "";
                    return helper.encrypt(strCertB64, strSK, ref privateKey);
                }
                catch (Exception exception)
                {
                    this.ShowLog("调用GetEncryptSK接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace);
                    return "";
                }
            }
            // Without a file, strCertB64 is not used. The SK is encrypted with the device's own
            // encryption certificate instead.
            this.ShowLog("无证书文件");
            try
            {
                if (this.useCertificateTool)
                {
                    this.LoadEncryptCertificate();
                    return this.encryptCertificate.PublicEncrypt(strSK);
                }
                // On the helper path, an empty SK returns an empty string without reading the
                // device certificate.
                if (strSK != "")
                {
                    CertificateHelper helper2 = new CertificateHelper();
                    string status = "";
                    string conEncText = helper2.ReadEncryptCertificate(ref status);
                    // The status left by ReadEncryptCertificate is cleared before the same
                    // variable is passed to encrypt.
                    status = "";
                    return helper2.encrypt(conEncText, strSK, ref status);
                }
                this.ShowLog("无证书文件，无sk");
                return "";
            }
            catch (Exception exception2)
            {
                this.ShowLog("调用GetEncryptSK接口异常：" + exception2.Message + System.Environment.NewLine + exception2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Ignores useCertificateTool and always asks a CertificateHelper built with false. Any
        /// exception gives an empty string.
        /// </summary>
        public override string GetSignatureInfo(string strInCertDN)
        {
            try
            {
                CertificateHelper helper = new CertificateHelper(false);
                return helper.GetContext(strInCertDN);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// nHash is unused. On the COM path, the signing certificate is loaded lazily and produces
        /// a PKCS1 string. On the helper path, the login follows the same rules as GetDecryptSK,
        /// with a different third argument passed to UserLogin.
        /// </summary>
        public override string SignData(string strDataB64, short nHash)
        {
            int errorCode = 0;
            try
            {
                if (this.useCertificateTool)
                {
                    if (this.signCertificate == null)
                    {
                        this.LoadSigningCertificate();
                    }
                    return this.signCertificate.PKCS1String(strDataB64);
                }
                CertificateHelper helper = new CertificateHelper();
                string status = "";
                if (!helper.DevIsLogged())
                {
                    LicenseDialog dialog = new LicenseDialog();
                    dialog.ShowDialog();
                    this.password = dialog.GetPassword();
                    if ((this.password == "888888") || (this.password == ""))
                    {
                        return "";
                    }
                    if (helper.UserLogin(this.password, ref errorCode, "576.3") == 0)
                    {
                        MessageBox.Show("错误号为：" + errorCode.ToString());
                        return "";
                    }
                }
                string signature = helper.VBSign64(strDataB64, ref status);
                // The signature is returned only when VBSign64 sets status to "1"; any other
                // status gives an empty string.
                if (status == "1")
                {
                    return signature;
                }
                return "";
            }
            catch (Exception exception)
            {
                this.ShowLog("调用SignData接口异常：" + exception.Message + System.Environment.NewLine + exception.StackTrace + System.Environment.NewLine + strDataB64);
                return "";
            }
        }
    }
}
