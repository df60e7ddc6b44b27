/*
 * Generates the client-side script and markup that let a page use a certificate key device, with
 * two separate implementations chosen by IsIEBrowser. Under IE, EpClientObj emits an ActiveX
 * control with id SecCtrl, and EpClientJS emits EpCaObj prototype methods that call that control
 * directly. In other browsers, EpClientJS4JS emits a script reference, and EpClientJS emits
 * methods that call global KS_*s functions, plus an iWebNet helper that sends JSON to a local
 * service. Most EpCaObj methods copy their result into a page field and turn exceptions into
 * ThrowEx messages. The IE methods read a signing certificate cached by InitClientCert, while the
 * non-IE methods load it on first use.
 */
using System.Configuration;
using System.Text;
using System.Web;
using NorvoBex.HNHTCA;

namespace NorvoBex.HNHTGCHCA
{
    /// <summary>
    /// Each of the three StringBuilder overrides branches on IsIEBrowser, so the outputs of all
    /// three must be combined for the same browser case to give a working page.
    /// </summary>
    internal class HNHTGCHCAImp : HNHTCAImp
    {
        public override int CAType()
        {
            return 287;
        }

        public override bool URLProtocolSupport { get { return false; } }
        /// <summary>
        /// Both branches define mostly the same EpCaObj method names, so calling page code can use
        /// one interface whichever branch produced the script.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            var strEpCaScript = new StringBuilder();

            if (IsIEBrowser)
            {
                // The four backslashes in the C# literal become two in the emitted script, which
                // the browser reads as one. ks_alg and ks_path are the defaults that HNHTinit
                // keeps whenever its arguments are empty.
                strEpCaScript.AppendLine(
                    "var signcertval = '';var ks_alg=0;var ks_path = 'C:\\\\CONT\\\\?'; ");

                // Replaces the provider, algorithm and path only when the matching argument is
                // non-empty, then selects them on SecCtrl. A non-zero result shows the control's
                // message, clears signcertval and returns false. On success it caches the signing
                // certificate in signcertval for the later methods.
                strEpCaScript.AppendLine(
                        "function HNHTinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}var lRet = $$('SecCtrl').KS_SetProv(ks_provider, ks_alg, ks_path);if(lRet != 0){alert($$('SecCtrl').KS_GetLastErrorMsg());signcertval ='';return false;} signcertval= GetCert(2);return true;}");

                // Judges success by the control's last error code rather than by any return value,
                // so it must run right after the control call it checks.
                strEpCaScript.AppendLine("function GetERROR(){ if($$('SecCtrl').KS_GetLastErrorCode() != 0 ){alert($$('SecCtrl').KS_GetLastErrorMsg());return false;}return true;}");
                // Both wrappers return '' when GetERROR reports an error, so callers see an empty
                // string instead of a partial result.
                strEpCaScript.AppendLine("function GetCert(type) { var result = $$('SecCtrl').KS_GetCert(type); if(GetERROR()){return result;} return ''; }");
                strEpCaScript.AppendLine("function GetCertInfo(cert, item){ var result = $$('SecCtrl').KS_GetCertInfo(cert, item); if(GetERROR()){return result;} return '';}");


                // Passes empty algorithm and path, so the defaults above stay in effect. This must
                // run before ClientSignCertSN, ClientSignCertCN, SignCert, CertYouXiaoQi, Bfjg and
                // ClientOrganizationID, because those only read signcertval.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.InitClientCert = function () { try{ return HNHTinit('GGZY','',''); }catch(ex){ThrowEx('请更新全省互认驱动程序，并使用IE浏览器访问系统！');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetCertInfo(signcertval, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = GetCertInfo(signcertval, 1008); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.SignCert = function () {try{$$('[PID]PublicKey').value=signcertval; return signcertval; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.EncCert = function () {try{ var rtn = GetCert(1);  $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('SecCtrl').KS_GetAllDeviceSerialNumber();  $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Re-runs HNHTinit and asks the control for seal data as JSON, keeping only its
                // data member behind the '1-章@@@' prefix. The field gets '' when init fails or no
                // seal is returned.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = '';if(HNHTinit('GGZY','','')) {var rtn = $$('SecCtrl').KS_GGZYGainSeal('');if(rtn !='' ) {var objimg = JSON.parse(rtn); rtn ='1-章@@@'+objimg.data;}}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Takes the first six characters, prefixes '20' and inserts dashes. For example,
                // 'abcdef' becomes '20abcdef' and then '20ab-cd-ef'.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = GetCertInfo(signcertval, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return  ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the input in the OrgData field before signing. If the last error code is
                // set, the signature written to the DS field is ''.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;  var rtn = $$('SecCtrl').KS_SignData(OrgData,0);if(!GetERROR())rtn ='';  $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The control's return value is discarded, and the result is true only when no
                // error code is set after verification.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SecCtrl').KS_VerifySignData(OrgData, SinInfo, SingCerInfo, 0); if(GetERROR()) return true;return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Reads the encryption certificate again on every call instead of caching it, then
                // builds the envelope. The result is '' on any control error.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encertval = GetCert(1); var rtn= $$('SecCtrl').KS_MakeEnvelope(OrgData, encertval); if(GetERROR()) return rtn; return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('SecCtrl').KS_OpenEnvelope(JiaMiData);  if(GetERROR()) return rtn; return ''; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Bfjg = function () { try{ var rtn = GetCertInfo(signcertval, 20);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Returns 2 for an empty PIN without touching the device, 0 when init fails or the
                // control rejects the PIN, and 1 when KS_CheckPIN returns 0.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2;if(!HNHTinit('GGZY','','')) return 0;var ret=$$('SecCtrl').KS_CheckPIN(pwd);if(ret == 0) return 1; else return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Falls back to a second certificate item when the first is empty. There is no try
                // block here, so control exceptions reach the caller directly.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientOrganizationID = function () {  var rtn = GetCertInfo(signcertval, 1001);if(rtn =='') rtn = GetCertInfo(signcertval, 1002);return rtn;}");

            }
            else
            {
                // An empty or missing app setting falls back to a built-in loopback root URL and
                // port, so the script always has somewhere to connect.
                var _strRootUrl = ConfigurationManager.AppSettings["IWebNetUrl"];
                if (string.IsNullOrEmpty(_strRootUrl)) { _strRootUrl = "http://127.0.0.1"; }
                var _strPort = ConfigurationManager.AppSettings["IWebNetPort"];
                if (string.IsNullOrEmpty(_strPort)) { _strPort = "11345"; }
                var _strSnKey = ConfigurationManager.AppSettings["strIWebNetLicenseKey"];
                var _pdftype = ConfigurationManager.AppSettings["strIWebNetPDFType"];
                // connect is a synchronous GET to rootUrl:port with a short timeout. Init keeps
                // the port that answered for a CA type in a cookie named after that type, and
                // recon tries def_port and the next two ports. PostMsg sends JSON synchronously,
                // returns the parsed reply or '', and rethrows on failure. Prepare wraps a
                // qrcodetype into the body shape that PostMsg expects.
                strEpCaScript.AppendLine(
                        "var iWebNet={config:{rootUrl:\"" + _strRootUrl + "\",catype:-1,def_port:" + _strPort +
                        ",port:" + _strPort +
                        "},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+3;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg(\"程序启动失败，请重装驱动后重启电脑尝试。\")}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alvorio.dialog.error(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");

                strEpCaScript.AppendLine("iWebNet.Init();");

                // The MacMode argument goes to the service unchanged. When PostMsg returns '', the
                // function returns undefined rather than a string.
                strEpCaScript.AppendLine(
                        "EpCaObj.prototype.iWebOAMacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'iWebOAMac'}}}; var iwmac = iWebNet.PostMsg(mddata); if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");

                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.MacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}}; var iwmac = iWebNet.PostMsg(mddata);  if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
                // Like HostName and HardID below, this reads one named member of body.qrinfo.ext
                // from the service reply.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.iWebOAIP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('iWebOAIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.IP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('ActiveIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.HostName = function () {var hdrtn = iWebNet.PostMsg(iWebNet.Prepare('HostName')); if(hdrtn!='') return hdrtn.body.qrinfo.ext['HostName']}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.HardID = function () {var hnrtn = iWebNet.PostMsg(iWebNet.Prepare('HardID')); if(hnrtn!='') return hnrtn.body.qrinfo.ext['HardID']}");

                // The same escaping applies as in the IE branch. sigcert and enccert are
                // script-wide caches that stay empty until SignCert or EncCert fills them.
                strEpCaScript.AppendLine("var  ks_path = 'C:\\\\CONT\\\\?';");
                strEpCaScript.AppendLine("var  sigcert= '',enccert='';");


                // Uses fixed provider, algorithm and path values, and returns true only when
                // KS_SetProvs returns 0.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.init = function (){var lRet = KS_SetProvs('GGZY', 0, ks_path);if (lRet != 0) { return false; } return true;}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.InitClientCert = function () { try{return this.init();}catch(ex){ThrowEx('确保驱动已正确安装!');}}");

                // A non-zero error code only raises an alert. The value returned, even if empty,
                // is still cached and written to the PublicKey field.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.SignCert = function () { try { sigcert = KS_GetCerts(2); if(KS_GetLastErrorCodes() != 0){alert(KS_GetLastErrorMsgs()); } $$('[PID]PublicKey').value=sigcert;return sigcert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.EncCert = function () {try { enccert = KS_GetCerts(1); if(KS_GetLastErrorCodes() != 0){alert(KS_GetLastErrorMsgs()); } $$('[PID]EPublicKey').value=enccert;return enccert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Loads the signing certificate through SignCert only when sigcert is empty. Later
                // calls reuse the cached value without reading the device again.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientSignCertSN = function () { try{ if(!sigcert){this.SignCert();} var rtn =  KS_GetCertInfos(sigcert, 2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientSignCertCN = function () { try{ if(!sigcert){this.SignCert();} var rtn =  KS_GetCertInfos(sigcert, 1008); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                // Reformats only a 12-character value and passes any other length through
                // unchanged. For example, 'abcdefghijkl' becomes '20ab-cd-ef gh:ij:kl'.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(!sigcert){this.SignCert();} var rtn =  KS_GetCertInfos(sigcert, 12); if(rtn.length==12){rtn= '20'+rtn.substring(0, 2)+'-' +rtn.substring(2,4) + '-' + rtn.substring(4,6)+' '+rtn.substring(6,8)+':'+rtn.substring(8,10)+':'+rtn.substring(10)} $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Bfjg = function () { try{  if(!sigcert){this.SignCert();} var rtn =  KS_GetCertInfos(sigcert, 20); ;return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // The return codes match the IE version: 2 for an empty PIN, 1 when KS_CheckPINs
                // returns 0, and 0 otherwise.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{ this.init(); pinRet= KS_CheckPINs(pwd);if(pinRet==0) return 1; else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");


                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.DeviceNum = function () {try{ this.init(); var rtn =  KS_GetAllDeviceSerialNumbers(); if( KS_GetLastErrorCodes() != 0){alert(KS_GetLastErrorMsgs()); } $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = '';if(this.init()) {var rtn = KS_GGZYGainSeals('');if(rtn !='' ) {var objimg = JSON.parse(rtn); rtn ='1-章@@@'+objimg.data;}}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{  $$('[PID]OrgData').value=OrgData;var rtn = KS_SignDatas(OrgData, 0);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns true only when KS_VerifySignDatas returns 0. Unlike the IE branch, the
                // result comes from the return value, not the last error code.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag = KS_VerifySignDatas(OrgData, SinInfo, SingCerInfo, 0); return flag == 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Reads the encryption certificate only once, then reuses enccert for every later
                // envelope.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Encrypt = function (OrgData) {try{ if(!enccert){this.EncCert();} var ret = KS_MakeEnvelopes(OrgData, enccert); return ret;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var ret = KS_OpenEnvelops(JiaMiData);return ret;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Reads sigcert exactly as it stands, without loading it first, so SignCert or one
                // of the certificate readers must have run before this.
                strEpCaScript.AppendLine(
                    "EpCaObj.prototype.ClientOrganizationID = function () {  var rtn = KS_GetCertInfos(sigcert, 1001);if(rtn =='') rtn = KS_GetCertInfos(sigcert, 1002);return rtn;}");
               
            }
            return strEpCaScript;
        }

        /// <summary>
        /// The zero-size control with id SecCtrl is the object every IE-branch script call reaches
        /// through $$('SecCtrl'). Other browsers get an empty builder.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            var strEpCaObj = new StringBuilder();
            if (IsIEBrowser)
            {
                strEpCaObj.AppendLine(
                    "<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B68' height='0' width='0' id='SecCtrl'></object>");
            }
            return strEpCaObj;
        }

        /// <summary>
        /// Emitted only for non-IE browsers, the same case as the non-IE script from EpClientJS,
        /// whose KS_*s calls depend on this reference being on the page.
        /// </summary>
        public override StringBuilder EpClientJS4JS() {
            var strEpCaJSRef = new StringBuilder();
            if (!IsIEBrowser)
            {
                // Trimming the trailing slash keeps the joined URL to a single slash. An
                // application path of '/' becomes '', which gives '/JavaScript/zszs.js'.
                var strBaseUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
                strEpCaJSRef.AppendLine(
                    @"<script type=""text/javascript"" src=""" + strBaseUrl + @"/JavaScript/zszs.js""></script>");
            }
            return strEpCaJSRef;
        }
    }
}
