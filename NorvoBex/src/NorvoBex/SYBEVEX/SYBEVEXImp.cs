/*
 * Supplies browser script for a driver whose client side talks to a local HTTP service through
 * synchronous jQuery requests instead of page-embedded plugin objects. InitClientCert fetches the
 * certificate details once into the script-level certinfo variable, and the certificate getters
 * read from it, so it must run before them. Signing, verification, encryption, decryption, PIN
 * checks, seals and machine details are each a POST to a named action on the same service. Each of
 * them counts as successful only when the reply's ret field is 0.
 */
using System;
using System.Text;
using static NorvoBex.CABase;
using NorvoBex.LANRIRIO;

namespace NorvoBex.SYBEVEX
{
    /// <summary>
    /// Derives from LANRIRIOImp and overrides only the browser-side members and the type codes.
    /// Everything else comes from the base class.
    /// </summary>
    class SYBEVEXImp : LANRIRIOImp
    {

        /// <summary>
        /// 标识驱动类型的int
        /// </summary>
        /// <returns>驱动类型</returns>
        public override int CAType()
        {
            return 291;
        }

        /// <summary>
        /// 客户端执行的javascript语句
        /// </summary>
        /// <returns>客户端执行的javascript语句</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder data = new StringBuilder();
            data.AppendLine("var certinfo;");
            // GetMsg switches jQuery's default to synchronous mode before sending the request, so
            // the success callback has set rtn before the function returns. If the request fails,
            // rtn stays '' and InitClientCert reports false.
            data.AppendLine("function GetMsg(){$.ajaxSettings.async=false;var rtn='';$.ajax({type:\"GET\",url:\"http://localhost:21098/sdtzwy/getCertInfo\",dataType: 'json',success:function(d){rtn=d.data},beforeSend:function(xhr){xhr.setRequestHeader(\"Access-Control-Request-Headers:'Content-Type'\")}});return rtn;};");
            // PostMsg sends inputdata as the body to the action appended to the service path and
            // returns the parsed JSON reply, or '' if no success callback ran. In that case
            // callers read status.ret as undefined and take their failure branch.
            data.AppendLine("function PostMsg(inputdata,acdata){ $.ajaxSettings.async = false;var rtn='';$.ajax({url:\"http://localhost:21098/sdtzwy/\"+acdata,dataType: 'json',contentType: 'application/json',data: inputdata==\"\"?\"\":inputdata,type: \"post\",success: function(data){rtn = data},beforeSend:function(xhr){xhr.setRequestHeader(\"Access-Control-Request-Headers:'Content-Type'\")}});return rtn;}");
            // Turns on jQuery CORS support before the first request. Returns true only when the
            // service gave back non-empty certificate data.
            data.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  jQuery.support.cors = true;certinfo = GetMsg(); if(certinfo !='')return true;return false;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//客户端初始化CA驱动
            // From here on, the getters read fields of certinfo. If InitClientCert has not run,
            // certinfo is undefined, the property access throws, and ThrowEx reports the device
            // message.
            data.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn= certinfo.signCertNum;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//读取证书序列号
            data.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn= certinfo.certName;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读取证书持有者
            data.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn=certinfo.signCert;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            data.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn=certinfo.encCert; $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            data.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= certinfo.keyNum;$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//读取设备编号
            data.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{$$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//读取总线读取使用者密钥标识符
            // Writes '' to the QZ field when the service reports failure.
            data.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ''; var status = PostMsg('','getSealPic');if(status.ret ==0){rtn = status.data.seals;}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//总线读取签章数据
            data.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn= certinfo.certValidate;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Sends the text, turned into a string by concatenation with '', with withOrign set to
            // '1'. On failure, the DS field is set to ''.
            data.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = '';var inputdata = JSON.stringify({orign:''+OrgData,withOrign:'1'}); var status = PostMsg(inputdata,'sign');if(status.ret ==0){rtn = status.data.signature;}$$('[PID]DS').value=rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
            // Sends only the signature and the original text; the certificate argument is not part
            // of the request. The result is true or false according to ret.
            data.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{   var inputdata = JSON.stringify({signature:''+SinInfo,orign:''+OrgData}); var status = PostMsg(inputdata,'verifyP7Sign'); if(status.ret ==0 )return true;return false; }catch(ex){ThrowEx('数据验签出现异常!');}}");//验签：参数 原文 签名证书数据 签名值
            // Envelopes the data for certinfo.encCert, so it also depends on InitClientCert having
            // run.
            data.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var inputdata =  '{\"encStr\":\"'+OrgData+'\",\"cert\":\"'+certinfo.encCert+'\"}'; var status = PostMsg(inputdata,'encStr'); if(status.ret ==0 )return status.data.encRet;return ''; } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//客户端加密
            // Returns the reply's symKey field as the decrypted result, or '' on failure.
            data.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var inputdata = '{\"decStr\":\"'+JiaMiData+'\"}';var status = PostMsg(inputdata,'decStr'); if(status.ret ==0 )return status.data.symKey;return ''; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Uses the same codes as the MILARA script: 2 for an empty PIN without any request, 1
            // when the service accepts the PIN, and 0 otherwise.
            data.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd=='')return 2;var inputdata = '{\"pin\":\"'+pwd+'\"}';  var rtn = PostMsg(inputdata,'verifyPin'); if(rtn.ret!=0){return 0;}else{return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//验证密码
            // Converts a hex string into an array of byte values, two characters per byte: "0aFF"
            // gives [10, 255], and an odd-length string gives null.
            data.AppendLine("function Str2Bytes(str){try{var pos = 0;var len = str.length;if(len %2 != 0){return null; }len /= 2;var hexA = new Array(); for(var i=0; i<len; i++){var s = str.substr(pos, 2);  var v = parseInt(s, 16);  hexA.push(v);  pos += 2; } return hexA;}catch(ex){ThrowEx('转二进制流失败!');}}");
            data.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn=certinfo.certIssuer;return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//证书颁发机构
            // IP and MacAddress each make their own getComputerInfo request and return '' when ret
            // is not 0.
            data.AppendLine("EpCaObj.prototype.IP = function () {try{ var rtn = PostMsg('','getComputerInfo');if(rtn.ret==0)return rtn.data.ip;return '';}catch(ex){ThrowEx('获取IP出错，请检查服务是否开启!');}}");//获取IP
            data.AppendLine("EpCaObj.prototype.MacAddress = function (type) { try{ var rtn = PostMsg('','getComputerInfo');if(rtn.ret==0)return rtn.data.mac;return '';}catch(ex){ThrowEx('获取MAC出错，请检查服务是否开启!');}}");
            data.AppendLine("EpCaObj.prototype.HostName = function () { return '';}");//获取主机名
            data.AppendLine("EpCaObj.prototype.HardID = function () {return ''; }");//获取硬盘ID
            return data;
        }

        public override StringBuilder EpClientObj()
        {
            // Returns no object tags, since the script reaches the device through the HTTP service
            // rather than page objects.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }


    }
}
