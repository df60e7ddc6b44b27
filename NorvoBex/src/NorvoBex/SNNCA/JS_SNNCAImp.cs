/*
 * 功能：CA签名(ActiveX版)JS具体实现
 * */
using System;
using System.Security.Cryptography.X509Certificates;
using NorvoBex.SNNCAService;
using System.Text;
using System.Configuration;
using Alvorio.CaDotNetHbCaJS;

namespace NorvoBex.SNNCA
{
    /// <summary>
    /// SNNCAImp 的摘要说明。
    ///<OWNJS>JS_SNNCAImp</OWNJS>
    /// </summary>
    internal class JS_SNNCAImp : CommonCA
	{
		private string pin = "";
		
		#region 私有变量
		
		
		/// <summary>
		///指定生成控件的ProgID
		/// </summary>
		private string[] ProgIDS = new string[] {
            "HWPOSTIL.HWPostilCtrl.1",  //0
            "CAPICOM.Settings.1"    //1
        };

        #endregion


        #region CommonCA 成员 业务功能

        #region CA类型
        /// <summary>
        /// 指定CA类型
        /// </summary>
        /// <returns>返回CA类型</returns>
        public override int CAType()
        {
            // Fixed CA type code, returned on every call so callers of the CommonCA contract can
            // tell this implementation apart.
            return 139;
        }
        #endregion

        #region 通过ProgID读取控件
        /// <summary>
        /// 通过ProgID读取控件
        /// </summary>
        /// <returns>返回读出的ProgID的数组</returns>
        public override string[] GetProgID()
        {
            // Hands back the field's own array instance, so a caller that changes an entry changes
            // what every later call returns.
            return this.ProgIDS;
        }

        #endregion

        #region 验证服务器端验证签名(C#与VB语言)
        /// <summary>
        /// 验证服务器端验证签名(C#与VB语言)
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名串</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Result convention used on every path: "0" means the signature verified and "1" means
            // it did not. Exceptions are also folded into "1" by the catch below.
            string verifyOnSever = "0";
            try
            {
                X509Certificate2 certInput = null;
                // The certificate text is turned into UTF-8 bytes and parsed as an X.509
                // certificate. Text that cannot be parsed throws here, and the catch returns "1".
                certInput = new X509Certificate2(Encoding.UTF8.GetBytes(Cer));
                // The issuer text decides the route. Certificates whose issuer contains the marker
                // string are checked by the remote web service. All others are checked locally
                // through the COM certificate collection.
                if (certInput.Issuer.Contains("ShaanxiCA"))
                {
                    CertificateAuthorityServices service = new CertificateAuthorityServices();
                    // Bounds the remote call. A call that fails or runs past this limit throws and
                    // ends in the catch with "1".
                    service.Timeout = 5000;
                    // An empty or missing SNNCAVerifyURL setting leaves the service's own default
                    // address in place. Only a non-empty value overrides it.
                    string verifyUrl = ConfigurationManager.AppSettings["SNNCAVerifyURL"];
                    if (!string.IsNullOrEmpty(verifyUrl))
                    {
                        service.Url = verifyUrl;
                    }
                    bool isSignature;
                    bool isCert;
                    // On this route only the signature string Ds is sent, not the original text.
                    // The outcome below is decided by isSignature alone.
                    service.checkSNCAPKCS7Certificate(Ds, out isSignature, out isCert);


                    if (isSignature)
                    {
                        verifyOnSever = "0";
                    }
                    else
                    {
                        verifyOnSever = "1";
                    }
                    // Returns early, so the service route never reaches the shared return at the
                    // end of the method.
                    return verifyOnSever;
                }
                else
                {
                    EpCertToolLib.CertificateCollectionX selCertTmp = null;
                    if (selCertTmp == null)
                    {
                        // A new COM collection is created on every call. It is used only as a
                        // factory for wrapping the Base64 certificate below.
                        selCertTmp = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    EpCertToolLib.ICertificateX certWrap = (EpCertToolLib.ICertificateX)selCertTmp.CreateCertificateBase64(Cer);
                    // The COM result is compared as text. Only a value whose string form is
                    // exactly "0" counts as verified; any other code gives "1".
                    if (certWrap.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                    {
                        verifyOnSever = "0";
                    }
                    else
                    {
                        verifyOnSever = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message, the stack trace and the original text, so a failed
                // verification can be matched to the data that was being checked.
                WriteLog(CABase.LogLevel.Error, "SNNCA服务器验签异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate);
                verifyOnSever = "1";
            }

            return verifyOnSever;
        }
        #endregion
         
        #region EpClientJS(输出客户端JavaScript代码:ActiveX版)
        /// <summary>
        /// 输出客户端JavaScript代码:ActiveX版
        /// </summary>
        /// <returns>返回JS的语法</returns>
        public override StringBuilder EpClientJS()
        {
            // Assembles the whole client-side script as one string. Functions attached to
            // EpCaObj.prototype form the page-facing API, and the plain functions are helpers they
            // share.
            StringBuilder sb = new StringBuilder();
			string mypagePath = "";
			// Outside an HTTP request mypagePath stays empty. Example: an ApplicationPath of
			// "/app/" becomes "/app/pages/pwd.htm?id=…", and a root path "/" becomes
			// "/pages/pwd.htm?id=…". The current millisecond (0–999) varies the id in the query
			// string.
			if(System.Web.HttpContext.Current!= null)
			{
				mypagePath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id="+System.DateTime.Now.Millisecond.ToString()
					+ "&Title=输入口令&Info=请输入设备的用户口令:";
			}

            // Two issuer names joined by '|'. This text is injected verbatim as the
            // CF_Issuer_Contains filter in both certificate-loading functions below.
            string caName = "C=CN,S=Guangdong,L=Shenzhen,O=ShenZhen Certificate Authority,OU=szca,CN=SZCA SM2 CA|C=CN,S=Ningxia,L=Yinchuan,O=CWCA,CN=NXCA";
            string licenseKey = ConfigurationManager.AppSettings["SNNCALicenseKey"];
            // A missing or empty SNNCALicenseKey setting falls back to the literal value. It is
            // embedded in QianZhangInfo, whose script skips ReadImgData when the key is 'null' or
            // empty.
            if (string.IsNullOrEmpty(licenseKey))
            {
                licenseKey = "<SNNCA_LICENSE_KEY>";
            }
            // Script-wide state: hbcaobj is the certificate manager rebuilt by readyCert, c is the
            // certificate last chosen by selCa, and temppin caches a PIN that has already been
            // accepted so Login can reuse it.
            sb.AppendLine("var hbcaobj,c;var temppin='';var strLicence = '<HEBCA_LICENCE>' ;");
			// isEpCA is set only by InitClientCert. Almost every prototype method branches on it,
			// choosing between the CertificateCollectionX objects and the hbcaobj manager.
			sb.AppendLine("var isShanXiCA = ''; var isEpCA = '';");
            sb.AppendLine("var SignCer=null; var EncCer=null; ");
            // Filters the collection by key usage '32' and by issuer. If Load returns 1, the first
            // match is taken without asking; otherwise the user picks one from a dialog. SignCer
            // stays null when nothing is chosen.
            sb.AppendLine(@"function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + caName + @"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same sequence as InitSignCer, but with key usage '16' and filling EncCer.
            sb.AppendLine(@"function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + caName + @"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Must run before the other methods, because they read isEpCA, SignCer, EncCer or c.
            // If a signing certificate is found, the collection route is used. If not, temppin is
            // cleared and the manager route is prepared through readyCert and selCa.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); if(SignCer!= null){ InitEncCer(); isEpCA = true; return true; }else{ temppin=''; readyCert();c = selCa(); isEpCA = false; return true; }}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

			// Each getter writes its value into the hidden field whose id holds the [PID] token
			// and also returns it. On the manager route, spaces are removed from the extension
			// value with the global regex.
			sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() {try{ if(isEpCA){ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }else{var result = c.GetCertExtensionByOid('1.2.86.11.7.11');result = result.replace(/[ ]/g, '');$$('[PID]SN').value=result; return result;}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { try{ if(isEpCA){ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; } else{ var rtn = c.GetSubjectItem('CN');$$('[PID]CN').value=rtn;return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

			// The manager route calls SelectSignCert again, instead of reusing c, to read the
			// Base64 certificate.
			sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ if(isEpCA){ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn; } else{ var cc = hbcaobj.SelectSignCert();var rtn =cc.GetCertB64();$$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.EncCert =function() { try{ if(isEpCA){ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; } else{ var cc = hbcaobj.SelectEncryptCert();var rtn =cc.GetCertB64();$$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // On the manager route the device number is taken from the same certificate extension
            // that ClientSignCertSN reads, so both fields receive the same value.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(isEpCA){ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }else{ var result = c.GetCertExtensionByOid('1.2.86.11.7.11');result = result.replace(/[ ]/g, '');$$('[PID]DeviceNum').value=result; return result;}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {try{ if(isEpCA){ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }else{ var cc = hbcaobj.SelectEncryptCert();var result = cc.GetCertExtensionByOid('2.5.29.14');result = result.replace(/[ ]/g, '');$$('[PID]CK').value=result; return result;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // On the collection route the image is read only when the key is neither 'null' nor
            // empty. Otherwise rtn stays undefined and that is what gets written to the field.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ if(isEpCA){ var licensekey = '" + licenseKey + @"';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn;return rtn;} else{ var rtn = $$('Seal').ReadSealInfoBase64();$$('[PID]QZ').value=rtn;return rtn;}}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

			// The manager route formats NotAfter as year-month-day hour:minute:second, with no
			// zero padding and the month shifted from JavaScript's 0-based value.
			sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{  if(isEpCA){ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }else{var d = new Date(c.NotAfter);var rtn =d.getFullYear() + '-'+ (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours()+ ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // The manager route first requires Login, which may prompt for the PIN. It then signs
            // as PKCS#7 text, passing algorithm flag 1 for RSA certificates and 2 for SM2
            // certificates. Any other key type writes and returns an empty string.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if(isEpCA){ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn; } else{ $$('[PID]OrgData').value=OrgData;if(!Login(temppin)) return '';c = hbcaobj.SelectSignCert();var SourceData = OrgData;var signData = 'NoNe';var b64Cert = c.GetCertB64();var pkcs7 = hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var txtData = '';if (c.IsRSACert) {signData = pkcs7.SignText(0, SourceData, 1);$$('[PID]DS').value=signData; return signData; } else if (c.IsSM2Cert) {signData = pkcs7.SignText(0, SourceData, 2);$$('[PID]DS').value=signData; return signData; } else {$$('[PID]DS').value=''; return ''; }}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // This method does not read isEpCA. It returns false at once for empty input, then
            // chooses the route from the issuer of the supplied certificate. Issuers without the
            // uppercase marker use PKCS1Verify, where 0 means success; the others use PKCS#7
            // VerifyB64 on a freshly readied manager.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('SHAANXI')== -1){ if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }else{ readyCert(); var pkcs7 = hbcaobj.CreatePkcs7();var rtn = pkcs7.VerifyB64(SinInfo); return rtn; } }catch(ex){ThrowEx('数据验签出现异常!');}}");

            // The manager route calls InitClientCert again, which can switch isEpCA. It then
            // envelopes the data for the encryption certificate with mode 2.
            sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {try{ if(isEpCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);}else{ this.InitClientCert();var b64Cert = hbcaobj.SelectEncryptCert().GetCertB64();var pkcs7=hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var rtn = pkcs7.EnvelopText(OrgData,2);return rtn;}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Empty input returns '' only on the collection route. The manager route
            // re-initialises, requires Login, and unwraps the envelope with the encryption
            // certificate.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try{ if(isEpCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);}else{this.InitClientCert();if(!Login(temppin)) return '';var b64Cert = hbcaobj.SelectEncryptCert().GetCertB64();c = hbcaobj.SelectEncryptCert();var pkcs7=hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var rtn = pkcs7.UnEnvelopText(JiaMiData); return rtn;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

			sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isEpCA){ return SignCer.Issuer;}else{var result = c.GetIssuer();return result;}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
	
			// Return codes: 2 for an empty PIN; the control's own result on the collection route;
			// 1 on the manager route once Login does not throw. A rejected PIN or any other
			// exception gives 0. An accepted PIN is cached in temppin.
			sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd == '') return 2; if(isEpCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{ readyCert();c = selCa();if(c.logined) c.Logout();c.Login(pwd);temppin=pwd;return 1;}}catch(ex){return 0;}}");
	
		
			// An existing login on c short-circuits to true. With no cached PIN, the modal page at
			// mypagePath asks for one. Cancelling, or an empty answer, returns false. A rejected
			// PIN throws, and the alert then shows the device's remaining retry count.
			sb.AppendLine("function Login(pin) {try {var strpwd='';readyCert();c = selCa();if(c.logined) return true;{if(pin == ''||pin == undefined) {strpwd = window.showModalDialog('"+mypagePath+@"', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else strpwd = pin; }if (strpwd != undefined && strpwd != '') {c.Login(strpwd);temppin = strpwd;return true;} else {return false;}} catch (e) {alert('密码输入错误！剩余次数：'+c.Device.RetryTime);return false;}}");

			// With no certificates detected, the alert's return value (undefined) is returned, so
			// callers end up with c undefined.
			sb.AppendLine(@"function selCa() {var num = getCount();if (num <= 0) {return alert('没有检测到设备！');}try {return hbcaobj.SelectSignCert();} catch (e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(hbcaobj, e));}} ");
			// Returns 0 when counting throws, which makes selCa report that no device was found.
			sb.AppendLine(@"function getCount() {var num = 0;try {num = hbcaobj.GetCertCount();} catch ( e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(hbcaobj, e));}return num;} ");
			// Used with new, but it returns certMgr explicitly, so callers receive the ActiveX
			// object or the embed element itself. On the plugin route an existing 'npP11Xplugin'
			// element is reused rather than embedded twice.
			sb.AppendLine( @"function HebcaP11XObject(strP11xName){var certMgr = null;if (window.ActiveXObject !== undefined){try {certMgr = new ActiveXObject('HebcaP11X.CertMgr');}catch (e) {throw Error('没有安装客户端软件或IE阻止其运行.');}}else {var hebcaMimeType = 'application/hebca-np11x-plugin';if (!(navigator.mimeTypes && navigator.mimeTypes[hebcaMimeType] && navigator.mimeTypes[hebcaMimeType].enabledPlugin)){throw Error('请检查是否安装河北CA数字证书多浏览器客户端或被浏览器禁用!安装或启用后重新打开浏览器再试！');return null;}certMgr = document.getElementById('npP11Xplugin');if (certMgr){return certMgr;}var plugin_embed = document.createElement('embed');plugin_embed.setAttribute('id', 'npP11Xplugin');plugin_embed.setAttribute('type', hebcaMimeType);plugin_embed.setAttribute('width', 0);plugin_embed.setAttribute('height', 0);document.body.appendChild(plugin_embed);certMgr = document.getElementById('npP11Xplugin');try {certMgr.CheckBlockedByBrowser();}catch (e){throw Error('插件未安装或被浏览器阻止.');return null;}var bIsP11 = certMgr.CheckP11XInstalled();if (false == bIsP11){throw Error('数字证书助手未安装.');return null;}}return certMgr;} ");
			// Creates a fresh manager on every call and applies the licence. The device-change
			// handler is assigned as a function reference when the user agent contains 'MSIE' or
			// 'rv:11', and by name otherwise.
			sb.AppendLine(@"function readyCert() {hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence;if (navigator.userAgent.indexOf('MSIE') >= 0|| navigator.userAgent.indexOf('rv:11') >= 0) {hbcaobj.OnDeviceChange = OpCallback;} else {hbcaobj.OnDeviceChange = 'OpCallback';}}");
			// On a device change the manager is rebuilt and c is chosen again, so later calls use
			// the newly inserted device.
			sb.AppendLine(@"function OpCallback() {hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence;c = selCa();}");
			// Under ActiveX, or for a TypeError, the exception's own message is used; otherwise
			// the text comes from the plugin's GetLastErr.
			sb.AppendLine(@"function HebcaP11XLastError(p11xObj, err){if (window.ActiveXObject !== undefined){return err.message;}else{if ('TypeError' == err.name)	{return err.message;}else{return p11xObj.GetLastErr();}}}");

			// Builds its own manager instead of calling readyCert, so no device-change handler is
			// registered here.
			sb.AppendLine( @"function GetKeyName(){try{hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence; var devicename= hbcaobj.SelectDevice();var result = devicename.name.replace(/[ ]/g, '');return result;}catch(e){alert(e);}}");

			// True only when the subject contains the first marker text after position 0 and does
			// not contain the second. A match at position 0 is not counted, because the test is >
			// 0.
			sb.AppendLine("EpCaObj.prototype.IsMainLock = function (){try{var rtn = c.GetSubject();if(rtn.lastIndexOf('陕西省公共资源交易')>0&&rtn.lastIndexOf('子证')<0) return true;return false; }catch(ex){return false;}}");

			return sb;
        }

        #endregion

        #region EpClientObj(输出客户端初始化代码,一般是OBJECT标签:ActiveX版)
        /// <summary>
        /// 输出客户端初始化代码,一般是OBJECT标签<para></para>
        /// ActiveX时为OBJECT标签<para></para>
        /// Java时为APPLET标签
        /// </summary>
        /// <returns>返回OBJECT标签</returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size OBJECT tags whose ids (Seal, CertificateCollectionX, DeviceAx, EpAx)
            // are the ids the script from EpClientJS looks up through $$.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:8537D1E8-73B4-4060-8AC5-8817E3344C8E' width='0' height='0' id='Seal'></object>");
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");

            return sb;
        }
        #endregion

        #region EpClientAxdName(输出客户端文件名)

        /// <summary>
        /// 输出客户端文件名
        /// </summary>
        /// <returns>返回空字符串</returns>
        public override string EpClientAxdName()
        {
            // No client file name is supplied for this CA type.
            return "";
        }
        #endregion

        #region EpClientJS4JS(输出JavaScript调用的客户端切换驱动的JS代码,该方法与EpClientJS输出的内容可能是重复的)

        /// <summary>
        /// 输出JavaScript调用的客户端切换驱动的JS代码,该方法与EpClientJS输出的内容可能是重复的<para></para>
        /// 目前为无实现
        /// </summary>
        /// <returns>返回空的StringBuilder</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no additional script is produced here.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        #endregion

        #region ZhengShuType(证书类型)
        /// <summary>
        /// 证书类型(1个人证书,2单位证书,3应用证书)
        /// </summary>

        public override string ZhengShuType()
        {
            // Fixed certificate type "2" on every call.
            return "2";
        }

        #endregion

        #region IsNeedCheckGetCertSN(是否需要读取控件中的证书序列号再和收集的证书序列号对比验证)
        /// <summary>
        /// 是否需要读取控件中的证书序列号再和收集的证书序列号对比验证<para></para>
        /// 目前为无实现,直接为返回为false
        /// </summary>
        /// <returns>返回false</returns>
        public override bool IsNeedCheckGetCertSN()
        {
            // Always false, so callers never compare a serial number read from the control with
            // the collected one.
            return false;
        }

        #endregion

        #region CheckUserPin(检测用户口令是否正确)
        /// <summary>
        /// 检测用户口令是否正确<para></para>
        /// 服务器端不校验口令,直接返回1
        /// </summary>
        /// <param name="strPwd">需要校验的口令</param>
        /// <returns>返回值1为口令校验成功,其他均为失败</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Any strPwd, including null or empty, is accepted on the server, which always
                // reports 1.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        #endregion

        #region GetCerType
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed value 1 on every call.
            return 1;
        }
        #endregion

        /// <summary>
        /// 获取签章信息
        /// </summary>
        /// <param name="licence"></param>
        /// <returns></returns>
        public override string GetSignatureInfo(string licence)
        {
            try
            {
                // Delegates the licence to CAHepler.GetCertCssId. Any exception it raises is
                // swallowed, and the caller receives an empty string.
                CAHepler ca = new CAHepler(false);
                return ca.GetCertCssId(licence);
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
    }
}
