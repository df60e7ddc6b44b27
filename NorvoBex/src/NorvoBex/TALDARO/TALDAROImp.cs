/*
 * Adds one certificate-driver variant on top of ALVOLIX.ALVOLIXImp: server-side verification goes
 * to the base class, and the client side is produced as text. EpClientObj emits two zero-size
 * ActiveX object tags with ids oSeccom and TT. EpClientJS emits script that finds those objects
 * through $$ and adds methods to EpCaObj.prototype for reading certificates, signing, verifying,
 * encrypting and time stamps. Most of those methods write their result into page elements whose
 * ids start with [PID] before returning it. The two builders only work together, because the
 * script depends on the ids that the markup declares.
 */
using System;
using System.Text;

namespace NorvoBex.TALDARO
{
    [Obsolete("作废，具体咨询CA组")]
    class TALDAROImp : ALVOLIX.ALVOLIXImp  
    {
        /// <summary>
        /// CA驱动类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 144;
        }

        /// <summary>
        /// 服务端数据验签
        /// </summary>
        /// <param OrgData="OrgData">源串</param>
        /// <param Cer="Cer">证书</param>
        /// <param Ds="Ds">签名</param>
        /// <returns>0-验签成功 1-验签失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Only exceptions are mapped here; any string the base returns, whether success or
            // failure, passes through unchanged.
            try
            {
                return base.DataVerifyOnServer(OrgDate, Cer, Ds);
            }
            catch (System.Exception)
            {

                // A thrown exception becomes the documented failure code "1", so callers see a
                // failed verification instead of an error.
                return "1";
            }
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            // Every generated method before the time-stamp group wraps its work in try/catch and
            // turns errors into ThrowEx messages. CertSubjectKeyID and QianZhangInfo return an
            // empty string without calling the plug-in, and Bfjg returns a fixed issuer string.
            // The validity method keeps the first 8 characters of the certificate field and
            // inserts dashes after the 4th and 6th, so 'ABCDEFGH' becomes 'ABCD-EF-GH'.
            System.Text.StringBuilder agr = new System.Text.StringBuilder();


            agr.AppendLine("var CertID = '';var EnCertID = '';");//缓存的ID号
            // GetCertID takes the user list from oSeccom and keeps the text before the first
            // '&&&'. From that text it returns what follows the first '||', so 'a||b&&&c||d' gives
            // 'b'. A list without '&&&' gives an empty string. The certificate, signing,
            // encryption and decryption methods call it each time, so they use the first container
            // in the list.
            agr.AppendLine(@"function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
            //检查驱动是否正确安装
            agr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");


            //获取当前用户的证书序列号
            agr.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // 证书中的CN字段 
            agr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}"); //ok
            //获得签名证书用户证书
            agr.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('oSeccom').SOF_ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}"); //OK
             //获得加密证书用户证书
            agr.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");//ok
            //获取当前驱动对应的设备唯一标识符
            agr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('oSeccom').GetDeviceSNByIndex(0);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//ok
            //获取证书的密钥ID
            agr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}"); //ok
            //获取签章信息
            agr.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= '';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//ok
            //获取证书的有效期
            agr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var rtn= $$('oSeccom').SOF_GetCertInfo(strCert, 12).substring(0,8); var ret1=  rtn; var rtn=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}"); //OK
             //数据签名
            agr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(GetCertID(),OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}"); //ok
             //数据验签
            agr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");//ok
             //数据加密
            agr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");//ok
             //数据解密
            agr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') {alert('解密失败！！！');} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}"); //ok
            //获取证书发证机构
            agr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//ok
            //验证PIN码
            agr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");   //ok
            //时间戳
            agr.AppendLine("EpCaObj.prototype.TimeRequest = function (OrgData) { return $$('TT').CreateTSRequest(OrgData, 0);}");
            // The time-stamp methods use the TT object and have no try/catch, so plug-in errors
            // reach the caller directly.
            agr.AppendLine("EpCaObj.prototype.CreateTime = function (OrgData) { return $$('TT').CreateTS(OrgData);}");
            // Success here means VerifyTS returned '0', whereas VerifyData treats '1' as success.
            agr.AppendLine("EpCaObj.prototype.VerifyTime = function (OrgData,OrgData1) { return $$('TT').VerifyTS(OrgData,OrgData1)=='0';}");
            // analysisTime and analysisOrgData differ only in the selector passed to GetTSInfo.
            agr.AppendLine("EpCaObj.prototype.analysisTime = function (OrgData) { return $$('TT').GetTSInfo(OrgData,1);}");
            agr.AppendLine("EpCaObj.prototype.analysisOrgData = function (OrgData) { return $$('TT').GetTSInfo(OrgData,2);}");


            return agr;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder agr = new System.Text.StringBuilder();
            // These ids must match the $$('oSeccom') and $$('TT') lookups in EpClientJS; renaming
            // either one breaks every generated method that uses it.
            agr.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            agr.AppendLine("<object classid='clsid:9EB69914-8BCD-49F0-A3BB-F1A33B41FD79' height='0' width='0' id='TT'></object>");
            return agr;
        }

        /// <summary>
        /// No control name is supplied for this driver.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// No extra script is supplied here; the driver's script comes from EpClientJS.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        //证书类型
        public override string ZhengShuType()
        {
            // A fixed value, with no input consulted.
            return "2";
        }

        /// <summary>
        /// 验证pin 码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // strPwd is ignored, and 2 is returned for any password.
            return 2;
        }
    }
}
