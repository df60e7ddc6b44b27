/*
 * Serves the same CA type as GALVABEXImp but keeps no ActiveX control in this process. CAInit
 * always succeeds without creating anything, GetProgID reports no ProgIDs, and CheckUserPin always
 * answers EXIT. DataVerifyOnServer does its server-side work by creating a fresh GALVABEXImp for
 * each call. The browser script and object tags match GALVABEXImp's, except that ClientSignCertSN
 * here does not strip whitespace.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text;

namespace NorvoBex.GALVABEX
{
    class JS_GALVABEXImp : CommonCA
    {
        /// <summary>
        /// Empty array, returned by GetProgID as the same instance on every call.
        /// </summary>
        private String[] ProgIDS = new String[] { };

        public override int CAType() { return (int)CABase.CATYPE.GALVABEX; }

        public override string[] GetProgID() { return ProgIDS; }

        /// <summary>
        /// Succeeds unconditionally and builds no form or control, since no method in this class
        /// calls one directly.
        /// </summary>
        public override int CAInit(int CAType) { return (int)CABase.ERRORTYPE.OPERATE_CONTINUE; }

        /// <summary>
        /// Delegates to GALVABEXImp, so the result uses that method's codes: "0" means verified and
        /// "1" means failed. Any exception, including one thrown while building GALVABEXImp, also
        /// becomes "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Each call builds a new GALVABEXImp, and no CAInit is needed, because the
                // callee's DataVerifyOnServer creates its own control on an STA thread.
                return new GALVABEXImp().DataVerifyOnServer(OrgDate, Cer, Ds);
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// The emitted text matches GALVABEXImp.EpClientJS except in ClientSignCertSN. Keeping both
        /// clients behaving alike means changing both scripts together.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder JS = new StringBuilder();
            // A missing setting gives null, and Append(null) adds nothing, so remoteServer in
            // QianZhangInfo becomes an empty string.
            string URL = ConfigurationManager.AppSettings["CAVerifyURL"];
            JS.AppendLine("var strSignCert='';var strEncryptCert=''; var userPin='';");
            JS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if ($$('VALLEMEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');}  var b =$$('VALLEMEXToolKits').ReadCertFromKey(); return b; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Writes the serial exactly as SOF_GetCertInfo returns it, whitespace included.
            JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 23); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('VALLEMEXToolKits').GetCertData(); $$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ this.InitClientCert();$$('VALLEMEXToolKits').ReadEncryptCertFromUsbKey();var rtn = $$('VALLEMEXToolKits').GetEncryptCertData(); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_GetDeviceInfoOnUsbKey(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strEncryptCert, 37); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            JS.Append("EpCaObj.prototype.QianZhangInfo = function () { try{ $$('SignKits').remoteServer ='").Append(URL).AppendLine("'; $$('SignKits').backServer='NDJZ';var rtn = $$('SignKits').GetSealPic(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 18); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The order matters: InitClientCert opens the key and reads the certificate before
            // SignDataWithKey, and GetSignData then fetches the signature that call produced.
            JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ this.InitClientCert();this.SignCert();$$('[PID]OrgData').value=OrgData;$$('VALLEMEXToolKits').SignDataWithKey(OrgData); var rtn = $$('VALLEMEXToolKits').GetSignData(); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('VALLEMEXToolKits').SOF_VerifySignedData(SingCerInfo, OrgData, OrgData.length, SinInfo) != 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.InitClientCert(); strEncryptCert = this.EncCert(); return $$('VALLEMEXToolKits').SOF_PubKeyEncryptLongData(strEncryptCert, OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Alerts and returns '' when the key cannot be opened with an empty password; other
            // failures raise ThrowEx with the error's description text.
            JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if ($$('VALLEMEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');return'';} return  $$('VALLEMEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);  }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            JS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ strSignCert = this.SignCert(); return $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 32);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password without touching the key, 1 when the key opens, and
            // 0 otherwise.
            JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} if($$('VALLEMEXToolKits').OpenUSBKeyWithPassword(pwd)){ return 1;}else {return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            JS.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            JS.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            JS.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            JS.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return JS;
        }

        /// <summary>
        /// The id values must stay "VALLEMEXToolKits" and "SignKits" because the generated script looks
        /// up the objects by those ids.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder wVALLEMEXToolKits = new StringBuilder();
            wVALLEMEXToolKits.Append("<object classid='CLSID:B5C01095-0313-4B22-93E2-CA53011CD003' height='0' width='0' id='VALLEMEXToolKits'></object>");
            wVALLEMEXToolKits.Append("<object classid='CLSID:CBF3C31F-4AAC-41A8-A68F-CC10C3A89C01' height='0' width='0' id='SignKits'></object>");
            return wVALLEMEXToolKits;
        }

        public override String EpClientAxdName() { return ""; }

        public override String ZhengShuType() { return "2"; }//2 代表签名证书

        /// <summary>
        /// Returns a new, empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Never examines strPwd and always returns EXIT, the same code GALVABEXImp returns when
        /// its control throws during the PIN check.
        /// </summary>
        public override int CheckUserPin(String strPwd) { return (int)CABase.ERRORTYPE.EXIT; }

        /// <summary>
        /// Reports the signing-certificate type, matching ZhengShuType's "2".
        /// </summary>
        public override int GetCerType()
        {
            return (int)CABase.CERTTYPE.CERT_SIGN;
        }
    }
}
