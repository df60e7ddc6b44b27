/*
 * Builds the client-side script that repeats this driver's flow in the browser, calling the
 * control through $$('SecCtrl'), the element that EpClientObj emits. HNHTinit sets the provider
 * and caches the signing certificate in the script's own signcertval. GetERROR shows the control's
 * last error and reports whether the call succeeded. The EpCaObj prototype methods build on these
 * to read certificate items, sign, verify, envelope and check PINs. Results are also written into
 * page fields whose ids carry the [PID] token, and exceptions inside try blocks go to ThrowEx with
 * a message.
 */
using System.Text;

namespace NorvoBex.HNHTCA
{
    partial class HNHTCAImp
    {
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // The C# literal \\\\ becomes \\ in the script source, which the script reads as one
            // backslash, so ks_path matches the driver's default.
            sb.AppendLine("var signcertval = '';var ks_alg=0;var ks_path = 'C:\\\\CONT\\\\?'; ");
            sb.AppendLine("function HNHTinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}var lRet = $$('SecCtrl').KS_SetProv(ks_provider, ks_alg, ks_path);if(lRet != 0){alert($$('SecCtrl').KS_GetLastErrorMsg());signcertval ='';return false;} signcertval= GetCert(2);return true;}");

            sb.AppendLine("function GetERROR(){ if($$('SecCtrl').KS_GetLastErrorCode() != 0 ){alert($$('SecCtrl').KS_GetLastErrorMsg());return false;}return true;}");

            sb.AppendLine("function GetCert(type) { var result = $$('SecCtrl').KS_GetCert(type); if(GetERROR()){return result;} return ''; }");

            sb.AppendLine("function GetCertInfo(cert, item){ var result = $$('SecCtrl').KS_GetCertInfo(cert, item); if(GetERROR()){return result;} return '';}");


            // Passes '' for the algorithm, which HNHTinit skips, so ks_alg stays 0. The readers
            // below use signcertval as cached here, so this has to run before them.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return HNHTinit('GGZY','',''); }catch(ex){ThrowEx('请更新全省互认驱动程序，并使用IE浏览器访问系统！');}}");

            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetCertInfo(signcertval, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = GetCertInfo(signcertval, 1008); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('[PID]PublicKey').value=signcertval; return signcertval; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = GetCert(1);  $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('SecCtrl').KS_GetAllDeviceSerialNumber();  $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // Runs HNHTinit itself, then parses the control's JSON reply and returns its data
            // field prefixed with 1-章@@@. An empty reply, or a failed HNHTinit, gives an empty
            // result.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = '';if(HNHTinit('GGZY','','')) {var rtn = $$('SecCtrl').KS_GGZYGainSeal('');if(rtn !='' ) {var objimg = JSON.parse(rtn); rtn ='1-章@@@'+objimg.data;}}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // Shapes the date the same way as GetCertValidDate. Script substring takes end
            // indexes, so (4,6) and (6,8) pick the same characters as C# Substring(4,2) and
            // Substring(6,2).
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = GetCertInfo(signcertval, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return  ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;  var rtn = $$('SecCtrl').KS_SignData(OrgData,0);if(!GetERROR())rtn ='';  $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Decides only by the control's error code, not by the value KS_VerifySignData
            // returns.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SecCtrl').KS_VerifySignData(OrgData, SinInfo, SingCerInfo, 0); if(GetERROR()) return true;return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encertval = GetCert(1); var rtn= $$('SecCtrl').KS_MakeEnvelope(OrgData, encertval); if(GetERROR()) return rtn; return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('SecCtrl').KS_OpenEnvelope(JiaMiData);  if(GetERROR()) return rtn; return ''; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = GetCertInfo(signcertval, 20);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Returns 2 for an empty PIN, 0 when HNHTinit fails or KS_CheckPIN is nonzero, and 1
            // when KS_CheckPIN returns 0.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2;if(!HNHTinit('GGZY','','')) return 0;var ret=$$('SecCtrl').KS_CheckPIN(pwd);if(ret == 0) return 1; else return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // Falls back to item 1002 only when item 1001 comes back empty. There is no try block,
            // so a control exception reaches the caller.
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  var rtn = GetCertInfo(signcertval, 1001);if(rtn =='') rtn = GetCertInfo(signcertval, 1002);return rtn;}");

            return sb;
        }
    }
}
