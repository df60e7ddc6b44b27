/*
 * Builds the browser-side script and ActiveX object markup for a USB-key certificate provider,
 * handing both back to the CYRATORImp base as StringBuilders. EpClientObj emits the page objects
 * netonex, DJAx and IGetBuffer, which the generated functions reach through $$(id), so both
 * outputs must end up on the same page. EpClientJS adds methods to EpCaObj.prototype that share
 * page-global variables. The init functions load the signing certificate into Signcrtx and the
 * encryption certificate into Encrycrtx, and the read, sign and decrypt methods then use them, so
 * InitClientCert or the matching init has to run first. UseCustomLayOut chooses between two
 * variants: one gets the PIN from the key's buffer service, the other caches the PIN and also
 * writes each result into page fields.
 */
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NorvoBex.CYRATOR;

namespace NorvoBex.HNJTCA
{
    /// <summary>
    /// The obsolete mark makes every use of this class raise a compiler warning. It still overrides
    /// the CYRATORImp members, so existing callers keep working.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class HNJTCAImp : CYRATORImp
    {
        public override int CAType()
        {
            return 111;
        }

        /// <summary>
        /// 加载客户端JS函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // ajaxPage stays empty when there is no HttpContext, and the PIN dialogs in the script
            // then open an empty URL.
            string ajaxPage = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Trimming '/' avoids a double slash. For example, ApplicationPath "/app/" gives
                // "/app/pages/pwd.htm?id=437&…", and "/" gives "/pages/pwd.htm?id=…". The id is
                // the current millisecond, 0 to 999.
                ajaxPage = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') +
                           "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Both branches define the same functions. In this branch the PIN comes from
            // HuncaGetBuffer on every call and the reader functions only return their value. The
            // else branch caches the PIN and also writes each value into an element whose id
            // starts with the literal [PID].
            if (UseCustomLayOut)
            {
            #region 荆腾版驱动
            // These page-global variables are the state shared by every generated method, and each
            // init call overwrites colx.
            js.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = ''; var Pin ='';");
            // Appends " GMT" before parsing, so "2024/01/01 00:00:00" is read as UTC and comes
            // back as the browser's local date and time.
            js.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
            // Filters certificates by CF_KeyUsage 32 and by an issuer containing "湖南". With no
            // match it alerts and returns false, with one match it takes it directly, and with
            // several it shows a selection dialog. The encryption init uses CF_KeyUsage 16 in the
            // same way.
            js.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1;}");
            js.AppendLine("EpCaObj.prototype.EncryCertInit =function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Encrycrtx = colx.GetAt(0); } else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;}");
            // Prepares b64x and a colx loaded through CryptoInterface 3; VerifyData relies on both
            // being set here.
            js.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
            // Returns true whenever neither init throws, even if an init found no certificate and
            // returned false.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            // Takes the text between the last "G=" in Subject and the next ", ". For "CN=x, G=abc,
            // O=y" this gives "abc". When no ", " follows, indexOf returns -1, and JavaScript's
            // substring(2, -1) yields the first two characters.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1); return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.EncCert = function () { try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return Encrycrtx.GetExtensionString(\"2.5.29.14\", 0);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // VerifyPIN results are read by algorithm. RSA with -1 means a wrong PIN, non-RSA with
            // -1 means the key is locked, and non-RSA with a positive value is the number of
            // retries left. Each failure clears Pin and returns 0, while an empty PIN returns ''.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ Pin = this.HuncaGetBuffer(); if(Pin!=''&& Pin!=null){ var rtn = Signcrtx.VerifyPIN(Pin); var algo = Signcrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) { alert('UKey密码不正确，请输入正确的密码！'); Pin=''; return 0;} if(algo != \"RSA\" && rtn == -1) { alert('UKey密码已经被锁死，请联系管理员进行解锁操作'); Pin=''; return 0;} if (algo != \"RSA\" && rtn > 0){ alert('UKey密码不正确，请输入正确的密码,还剩'+rtn+'次重试机会！'); Pin=''; return 0;} Signcrtx.UserPIN = Pin; return Signcrtx.PKCS1String(OrgData.toString()); } else { alert('请确保UKey已经插入！！');return '';} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            // A signature counts as valid only when PKCS1Verify returns 0. The original data is
            // Base64-encoded before the comparison. The certificate built from SingCerInfo is a
            // separate object, so Signcrtx stays the key's own certificate.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
            // Rebuilds Encrycrtx from its own Base64 Content through a new collection, then seals
            // the Base64-encoded data. Decrypt reverses both steps with EnvOpen and DecodeString.
            js.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Reloads Encrycrtx before checking the PIN, so a certificate chosen in a dialog may
            // be prompted for again. PIN results are handled as in SignData.
            js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); Pin = this.HuncaGetBuffer(); if(Pin!=''&& Pin!=null){ var rtn = Encrycrtx.VerifyPIN(Pin); var algo = Encrycrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) { alert('UKey密码不正确，请输入正确的密码！'); Pin=''; return 0;} if(algo != \"RSA\" && rtn == -1) { alert('UKey密码已经被锁死，请联系管理员进行解锁操作'); Pin=''; return 0;} if (algo != \"RSA\" && rtn > 0){ alert('UKey密码不正确，请输入正确的密码,还剩'+rtn+'次重试机会！'); Pin=''; return 0;} Encrycrtx.UserPIN = Pin; var cipherData = Encrycrtx.EnvOpen(JiaMiData); return b64x.DecodeString(cipherData);} else { alert('请确保UKey已经插入！！');return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 0 for an empty password or a failed check. On success it stores pwd in both
            // Signcrtx.UserPIN and the shared Pin, which later calls reuse.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd!='') { Pin =''; this.SignCertInit(); var rtn = Signcrtx.VerifyPIN(pwd); var algo = Signcrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) return 0; if(algo != \"RSA\" && rtn == -1) return 0; if (algo != \"RSA\" && rtn > 0) return 0; Signcrtx.UserPIN = pwd; Pin = pwd ; return 1;} else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // A zero error report with an empty buffer opens the ajaxPage dialog and returns what
            // the user enters. Reports -1, -2 and -3 alert and return ''. Any other report returns
            // the buffered value as is.
            js.AppendLine("EpCaObj.prototype.HuncaGetBuffer = function (){ var userPin; var ProjectID = \"YOUR_PROJECT_ID\"; userPin = $$('IGetBuffer').GetGolBufferSe(ProjectID); var rtn = $$('IGetBuffer').GetErrorReport(); if(rtn == 0 && userPin =='' ){ userPin=window.showModalDialog('" + ajaxPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');return userPin } if (rtn == -1){ alert('未找到该Ukey缓存！'); return ''; } if(rtn == -2){ alert('当前UKey不属于交通专用!'); return ''; }if (rtn == -3){ alert('未知错误，请确保UKey已经插入计算机！'); return '';} return userPin; }");

            #endregion
            }
            else
            {
                js.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = ''; var Pin ='';");
                js.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                js.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet  = 1;}");
                js.AppendLine("EpCaObj.prototype.EncryCertInit =function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Encrycrtx = colx.GetAt(0); } else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;}");
                js.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Same as the custom branch, except the value is also stored in the [PID]SN field;
                // the following readers do the same with their own fields.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber;$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = Signcrtx.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = Encrycrtx.GetExtensionString(\"2.5.29.14\", 0); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The dialog opens only while Pin is empty. A failed check clears Pin, so the next
                // call prompts again, while a successful PIN is reused for later signing and
                // decryption.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; if(Pin=='') Pin=window.showModalDialog('" + ajaxPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes'); var rtn = Signcrtx.VerifyPIN(Pin); var algo = Signcrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) { alert('UKey密码不正确，请输入正确的密码！'); Pin=''; return 0;} if(algo != \"RSA\" && rtn == -1) { alert('UKey密码已经被锁死，请联系管理员进行解锁操作'); Pin=''; return 0;} if (algo != \"RSA\" && rtn > 0){ alert('UKey密码不正确，请输入正确的密码,还剩'+rtn+'次重试机会！'); Pin=''; return 0;} Signcrtx.UserPIN = Pin; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                js.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();if(Pin=='') Pin=window.showModalDialog('" + ajaxPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes'); var rtn = Encrycrtx.VerifyPIN(Pin); var algo = Encrycrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) { alert('UKey密码不正确，请输入正确的密码！'); Pin=''; return 0;} if(algo != \"RSA\" && rtn == -1) { alert('UKey密码已经被锁死，请联系管理员进行解锁操作'); Pin=''; return 0;} if (algo != \"RSA\" && rtn > 0){ alert('UKey密码不正确，请输入正确的密码,还剩'+rtn+'次重试机会！'); Pin=''; return 0;} Encrycrtx.UserPIN = Pin; var cipherData = Encrycrtx.EnvOpen(JiaMiData); return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Unlike the custom branch, Bfjg and CheckPin here have no try/catch, so device
                // errors reach the caller, and CheckPin does not reject an empty pwd first.
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { return Signcrtx.Issuer;}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { Pin =''; this.SignCertInit(); var rtn = Signcrtx.VerifyPIN(pwd); var algo = Signcrtx.Algorithm; if (algo == \"RSA\" && rtn == -1) return 0; if(algo != \"RSA\" && rtn == -1) return 0; if (algo != \"RSA\" && rtn > 0) return 0; Signcrtx.UserPIN = pwd; Pin = pwd ; return 1; }");
            }
            return js;
        }
 
        /// <summary>
        /// 加载客户端对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Each object is zero-sized, and its id is the name the script passes to $$().
            html.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            html.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            html.AppendLine("<object classid='clsid:EA40E81A-7930-42AE-A2AB-53E335D76557' height='0' width='0' id='IGetBuffer'></object>");
            return html;
        }

        /// <summary>
        /// 校验用户PIN
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // strPwd is not read; the constant 2 is returned for any input, including null.
            return 2;
        }
    }
}
