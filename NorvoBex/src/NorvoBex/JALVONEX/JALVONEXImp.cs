/*
 * Supplies the browser-side pieces for one certificate driver. EpClientObj emits hidden object
 * tags with ids signx and DJAx. EpClientJS emits JavaScript that defines EpCaObj prototype
 * methods, and those methods call the two controls by id through $$. The script comes in two
 * variants, chosen by the inherited UseCustomLayOut flag. The custom variant only returns the
 * values it reads. The default variant also copies most of them into page elements whose ids start
 * with the literal [PID] token. Both variants define a shared InitDialogMode helper that the
 * certificate-reading methods call before each selection.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.JALVONEX
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn wherever this class is referenced, but the
    /// type still compiles and runs. Its behaviour comes from overriding members of the base driver
    /// class.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class JALVONEXImp : AHCA.AHCAImp
    {
        public override int CAType()
        {
            // Fixed type code for this driver; the value is returned as-is and nothing in this
            // class derives it.
            return 59;
        }

        /// <summary>
        /// 返回注册表信息数组
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Hands back the ProgIDS field itself, not a copy, so a caller that writes into the
            // returned array changes what every later call sees.
            return ProgIDS;
        }

        /// <summary>
        /// 获取CA驱动涉及到的类型
        /// </summary>
        /// <returns></returns>
        System.Type GetDynCAType()
        {
            string com_name = "";
            if (System.Web.HttpContext.Current != null)
            {
                com_name = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                com_name = Application.StartupPath;
            }
            System.Reflection.Assembly ass;
            try
            {
                ass = System.Reflection.Assembly.LoadFile(com_name + "\\Interop.SVS_SOFT_COMLib.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_SOFT_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
            }
            Type type = ass.GetType("SVS_SOFT_COMLib.SvsVerifyClass");
            if (type == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }
            return type;
        }

        /// <summary>
        /// 签名验证
        /// </summary>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(String OrgDate, String Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (System.Reflection.TargetInvocationException tie)
            {
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + tie.InnerException.Message, null);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message, null);
            }
        }



        /// <summary>
        /// 客户端脚本
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Each generated JavaScript definition is added with AppendLine, so every prototype
            // method lands on its own line of the emitted script.
            StringBuilder sb = new StringBuilder();
            // The custom-layout branch returns at its end, so the default block below runs only
            // when UseCustomLayOut is false. Both blocks define the same set of script methods, so
            // changing one method means finding its twin in the other block.
            if (UseCustomLayOut)
            {
                //初始化证书选择
                #region init

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                //初始化验证模式
                sb.AppendLine("function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");

                #endregion

                //验证模式为公钥验证
                #region client_sn
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region client_cn
                // The generated ClientSignCertCN drops a trailing six-character numeric suffix
                // from the subject name. For a 13-character name ending in 123456, name.length>6
                // holds and isNaN('123456') is false, so only the first 7 characters are returned.
                // A name of six characters or fewer is returned unchanged.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region sign_cert
                // SignCert and EncCert read the same certificate-info index and differ only in
                // SetSelectCertMode: 0 here, 1 in EncCert. The selection mode alone decides which
                // certificate's content comes back.
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                #endregion

                #region enc_cert
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                #endregion

                #region device_no
                // DeviceNum queries the DJAx object directly and skips InitDialogMode and
                // selectcert, so reading it involves no certificate selection dialog.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region CertSubjectKeyID
                // CertSubjectKeyID in this variant returns an empty string without calling any
                // device object, so nothing inside its try block can throw.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region qz_info
                // QianZhangInfo passes the caller's xh straight through to GetValueEx together
                // with fixed 'gif' and trailing arguments; the script makes no range check on xh.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region cert_youxiaoqi
                // CertYouXiaoQi selects with mode 1, the same mode EncCert uses, so the validity
                // period comes from the certificate chosen under that mode, not the one SignCert
                // reads.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                #endregion

                //验证模式为私钥验证
                #region sign_data
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                #endregion

                #region ty_verify
                // VerifyData receives (OrgData, SingCerInfo, SinInfo) but hands VerifySign the
                // signature before the certificate. It turns the control's status into a boolean
                // by comparing it with 0, and it opens no selection dialog.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                #endregion

                #region jiami chuli
                // Encrypt selects under mode 1 and reads that certificate's info, and only a
                // non-empty value is used to seal the envelope. On an empty value or a non-zero
                // SealEnvelope status it alerts and returns undefined instead of throwing.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                #endregion

                #region jiemi chuli
                // A non-zero OpenEnvelope status is thrown as new Error(-1, rtn). Under the
                // JScript Error(number, description) form, the status then reaches the catch as
                // ex.description and is shown in the message. Status 0 returns the envelope data.
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                #endregion

                #region BFJG

                // Bfjg returns a fixed issuer string held in the script, so it reports the same
                // text whatever key is inserted.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region CheckPin
                //此函数为提前缓存密码，减少CA客户端弹出，应用在定标时添加大量签名情况
                //非工商专用
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(2, pwd, ''); if(rtn == 1) return 1; else  rtn = $$('iWebOA').CheckUserPin(15, pwd, 'EnterSafe ePass3003 CSP v1.0'); return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                #endregion
                // Leave before the default-mode block; nothing below runs when UseCustomLayOut is
                // true.
                return sb;
            }

            //+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
            //默认模式处理
            #region init

            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //初始化验证模式
            sb.AppendLine("function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");

            #endregion

            //验证模式为公钥验证
            #region client_sn
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region client_cn
            // Each default-mode reader follows the same steps as its custom twin, then writes the
            // result into a page element whose id is the literal [PID] token plus a suffix, and
            // returns the same value. Here the suffix is CN, and the value is written after the
            // numeric suffix is trimmed.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}$$('[PID]CN').value=name; return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region sign_cert
            // The signing certificate content goes to [PID]PublicKey and the encryption
            // certificate, below, to [PID]EPublicKey; both come from the same info index under
            // different selection modes.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            #endregion

            #region enc_cert
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            #endregion

            #region device_no
            // The device serial from DJAx is stored in [PID]DeviceNum; if GetValue throws, the
            // element keeps its earlier value and ThrowEx is called.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region CertSubjectKeyID
            // CertSubjectKeyID sets [PID]CK to an empty string on every call, overwriting any
            // earlier value.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region qz_info
            // Seal data for index xh goes into [PID]QZ, so each call replaces the element's value
            // with the last seal read.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region cert_youxiaoqi
            // The validity period, read under selection mode 1, is stored in [PID]YXQ.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            #endregion

            //验证模式为私钥验证
            #region sign_data
            sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){var rtn= document.getElementById('signx').GetSignResult();$$('[PID]DS').value=rtn; return rtn;}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            #endregion

            #region ty_verify
            // VerifyData and the methods after it write no page elements, unlike the readers
            // above; their text matches the custom-layout versions.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            #endregion

            #region jiami chuli
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            #endregion

            #region jiemi chuli
            sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            #endregion

            #region BFJG

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region CheckPin
            //此函数为提前缓存密码，减少CA客户端弹出，应用在定标时添加大量签名情况
            //非工商专用
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(2, pwd, ''); if(rtn == 1) return 1; else  rtn = $$('iWebOA').CheckUserPin(15, pwd, 'EnterSafe ePass3003 CSP v1.0'); return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion
            // The builder is created fresh on each call, so the caller owns it and appending to it
            // affects no other call.
            return sb;
        }

        /// <summary>
        /// 对象处理标记
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // The script methods look these objects up by id, so the ids signx and DJAx must match
            // the strings used in EpClientJS. Width and height 0 keep the controls invisible on
            // the page.
            sb.AppendLine("<object classid='clsid:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' width='0' height='0' id='signx' ></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return sb;
        }

        /// <summary>
        /// No client package name is supplied for this driver; the empty string is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {

            // A new empty builder on each call, so this driver adds no extra script to that
            // output.
            return new StringBuilder();
        }

        //注册表信息
        private string[] ProgIDS = new string[2] { "HWPOSTIL.HWPostilCtrl.1", "SIGNX.SignXCtrl.1" };

        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
    }
}
