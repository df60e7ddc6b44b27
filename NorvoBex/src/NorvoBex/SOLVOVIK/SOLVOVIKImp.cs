/*
 * Implements the CommonCA contract by calling a USB-key service on the loopback address over HTTP.
 * That service reads certificate details, exports the signing and encryption certificates, signs
 * and verifies data, does SM2 encryption and decryption, and produces random values. The PIN is
 * cached in hbpin. CertInit always asks for a new one; the other key operations call
 * GetPinFromUser only when the cache is empty, and a response whose success is not true clears it
 * so the next call asks again. CertInit must succeed before the certificate getters return
 * anything, because they only hand back fields it filled. EpClientJS emits browser script that
 * calls the same endpoints straight from the page and keeps its own PIN and certificate variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Alvorio;
using NorvoBex;
using EpSignature.epsignature.utils;

namespace NorvoBex.SOLVOVIK
{

    /// <summary>
    /// Each public override reports failure as 0, "0" or an empty string instead of throwing,
    /// except GenRandom_Key, whose parsing errors reach the caller.
    /// </summary>
    internal class SOLVOVIKImp : CommonCA
    {
        /// <summary>
        /// HEBCA对接获取证书和pin码
        /// </summary>
        private string hbpin = "";
        /// <summary>
        /// These certificate fields are cleared at the start of CertInit and filled only after its
        /// certificate query succeeds. If a later export step fails they can hold partial data.
        /// </summary>
        private string username = "";//证书持有者名称
        private string serialNumber = "";//证书序列号
        private string validityEndTime = "";//证书截止日期
        private string issuer = "";//证书颁发者
        private string getSignCertStr = "";//获取证书
        private string signcert = "";//签名证书
        private string enccert = "";//加密证书
        private string unitOrgNum = "";//组织机构代码

        #region 获取证书和pin码命令地址  

        /// <summary>
        /// Base address of the local key service. Static initializers run in textual order, so this
        /// is set before the endpoint URLs below are built from it, and EpClientJS also embeds it
        /// in the generated script.
        /// </summary>
        private static string getCerturl = $"http://127.0.0.1:15322/api/ukey";
        /// 获取Ukey设备Id
        private static string getUkeyIdUrl = $"{getCerturl}/getUkeyId";
        //获取Ukey证书
        private static string getUkeyCertificateUrl = $"{getCerturl}/getUkeyCertificate";
        // 签名数据
        private static string signDataUrl = $"{getCerturl}/signData";
        //验签
        private static string verifySignUrl = $"{getCerturl}/verifySign";
        // SM2加密数据
        private static string encryptDataSm2Url = $"{getCerturl}/encryptDataSm2";
        // SM2解密数据
        private static string decryptDataSm2Url = $"{getCerturl}/decryptDataSm2";
        //导出证书
        private static string exportCertUrl = $"{getCerturl}/exportCert";
        // 产生随机数
        private static string getRandomUrl = $"{getCerturl}/getRandom";

        #endregion 获取证书和pin码命令地址
        public override int CAType()
        {
            return 374;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// GetProgID hands back this same array instance, so a change a caller makes to it is seen
        /// by every later call.
        /// </summary>
        private string[] ProgIDS = new string[] { "" };   //ProgID数组
        /// <summary>
        /// 锁驱动初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Initialization only forgets any cached PIN so that the next key operation asks
                // for it again. The return value 1 signals success and 0 is returned only from the
                // catch.
                hbpin = "";//HEBCA对接使用
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭驱动
        /// </summary>
        public override void CAClose()
        {
        }
        /// <summary>
        /// 初始设备
        /// </summary>
        /// <param name="CertType">证书类型，1：单证书，2：双证书</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Every field is reset before any request, so a failed initialization never leaves the
            // previous key's values behind.
            hbpin = "";
            username = "";
            serialNumber = "";
            validityEndTime = "";
            issuer = "";
            getSignCertStr = "";
            signcert = "";
            enccert = "";
            unitOrgNum = "";
            try
            {
                // The PIN was just cleared, so the test below always passes and every CertInit
                // asks for the PIN again, even if one was cached before.
                hbpin = "";
                //1.获取PIN码
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                // Both an empty PIN and the literal text "undefined" count as no PIN; in that case
                // the method returns 0 without contacting the service.
                if (hbpin == "" || hbpin == "undefined")
                {
                    return 0;
                }
                //2.通过Pin码获取证书信息
                string pinCert = ClientRequest(getUkeyCertificateUrl + "?pin=" + hbpin + "&type=1", "", "GET");
                // ClientRequest turns transport errors into an errorhttp JSON object, not an empty
                // string, so this check catches only an empty reply. An errorhttp reply has no
                // success key: ParsingJson then throws, and the catch below logs the error and
                // returns 0.
                if (string.IsNullOrEmpty(pinCert))
                {
                    hbpin = "";
                    return 0;
                }
                // The success value is a JSON token whose ToString yields text such as "True" for
                // a boolean. Lowercasing lets both a boolean true and the string "true" pass the
                // comparison.
                string pinErrCertcode = ParsingJson(pinCert, "success", "", "", "", "").ToString().ToLower();
                if (!pinErrCertcode.Equals("true"))
                {
                    hbpin = "";
                    return 0;
                }
                // A second key with no third key reaches ParsingJson's last branch, so this reads
                // result["data"]["userName"]. The organization code comes from the service's
                // userNumber field.
                username = ParsingJson(pinCert, "data", "userName", "", "", "");
                serialNumber = ParsingJson(pinCert, "data", "serialNumber", "", "", "");
                validityEndTime = ParsingJson(pinCert, "data", "validityEndTime", "", "", "");
                issuer = ParsingJson(pinCert, "data", "issuer", "", "", "");
                unitOrgNum = ParsingJson(pinCert, "data", "userNumber", "", "", "");
                //3.通导出签名证书
                getSignCertStr = ClientRequest(exportCertUrl, "pin=" + hbpin + "&type=1");
                if (!ParsingJson(getSignCertStr, "success", "", "", "", "").ToString().ToLower().Equals("true"))
                {
                    hbpin = "";
                    return 0;
                }
                // The export reply's data value is the certificate text itself, and it is stored
                // as returned.
                signcert = ParsingJson(getSignCertStr, "data", "", "", "", "");


                //4.导出加密证书
                string getEncCertStr = ClientRequest(exportCertUrl, "pin=" + hbpin + "&type=0");
                if (!ParsingJson(getEncCertStr, "success", "", "", "", "").ToString().ToLower().Equals("true"))
                {
                    hbpin = "";
                    return 0;
                }
                enccert = ParsingJson(getEncCertStr, "data", "", "", "", "");
                // 1 is returned only after the certificate query and both exports have succeeded.
                return 1;
            }
            catch (Exception ex)
            {
                hbpin = "";
                WriteLog(LogLevel.Error, "HEBCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// //返回证书序列号。
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // This getter returns the value cached by CertInit, which stays empty until
            // initialization succeeds. The same holds for the unit name, validity and issuer
            // getters below.
            try
            {
                //返回类似：4815438
                return serialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回单位名称。
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                return username;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回证书有效期。格式为：YYYY-MM-DD
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                return validityEndTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回颁发者DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // The issuer text is returned whatever WhichDN holds.
                return issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // This is the exported signing certificate text from CertInit, not a value parsed
                // from it.
                return signcert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名函数。 
        /// </summary>
        /// <param name="strData">签名原文</param> 
        /// <param name="nDigest">摘要算法ID</param>  
        /// <returns>返回BASE64编码签名结果</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                //1.获取PIN码
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                //3.请求签名
                string signDataStr = ClientRequest(signDataUrl, "pin=" + hbpin + "&originalData=" + HttpUtility.UrlEncode(strData, System.Text.Encoding.UTF8));
                string pinSignDatacode = ParsingJson(signDataStr, "success", "", "", "", "").ToString().ToLower();
                if (!pinSignDatacode.Equals("true"))
                {
                    // Clearing the PIN after a failed reply makes the next call ask the user
                    // again. The empty string is the failure signal to callers.
                    hbpin = "";
                    return "";
                }
                return ParsingJson(signDataStr, "data", "", "", "", "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA签名异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名函数时验证签名摘要值是否相等
        /// </summary>
        /// <param name="strOrgData">签名原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="strDS">签名值</param>
        /// <param name="nDigest">摘要算法ID</param>
        /// <param name="strAddress">在线验证地址</param>
        /// <param name="intPort">在线验证端口</param>
        /// <param name="intSerVerify">1：http协议。2：OCSP协议</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Both values are encoded here, and EncodeDictionary encodes them again in
                // HttpPostFrom. The service therefore receives them encoded twice: "+" becomes
                // "%2b" here and "%252b" on the wire.
                strOrgData = HttpUtility.UrlEncode(strOrgData, System.Text.Encoding.UTF8);
                StrDs = HttpUtility.UrlEncode(StrDs, System.Text.Encoding.UTF8);
                //1.获取PIN码
                if (hbpin == "")
                {
                    GetPinFromUser();
                }

                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("pin", hbpin);
                dict.Add("originalData", strOrgData);
                dict.Add("signData", StrDs);
                //3.请求验签
                string verifySignDatacode = HttpPostFrom(verifySignUrl, dict);
                // HttpPostFrom returns an empty string on any error. JObject.Parse then throws on
                // the empty input, and the catch returns "0".
                string pinVerifySign = ParsingJson(verifySignDatacode, "success", "", "", "", "").ToString().ToLower();
                if (!pinVerifySign.Equals("true"))
                {
                    hbpin = "";
                    return "0";
                }
                // success only says the request worked, while data carries the verification
                // outcome. Both must be true for "1", and every other path returns "0".
                string verifySign = ParsingJson(verifySignDatacode, "data", "", "", "", "").ToString().ToLower();
                if (verifySign.Equals("true"))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // By this point strOrgData and StrDs hold their URL-encoded forms, so the log
                // shows the encoded values.
                WriteLog(LogLevel.Error, "HEBCA验签异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 返回加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // This is the exported encryption certificate text cached by CertInit.
                return enccert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密函数,这里请求的是SM2加密接口
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // The data is encoded before it is concatenated into the form body, so its own &
                // or = characters stay inside the originalData field.
                strData = HttpUtility.UrlEncode(strData, System.Text.Encoding.UTF8);
                //1.获取PIN码
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                // This goes through ClientRequest as a POST, whose body is converted with the
                // system default code page. Decryption instead uses HttpPostFrom, which encodes
                // its body as ASCII.
                string cryptoDataStr = ClientRequest(encryptDataSm2Url, "pin=" + hbpin + "&originalData=" + strData);
                string pinCryptocode = ParsingJson(cryptoDataStr, "success", "", "", "", "").ToString().ToLower();
                if (!pinCryptocode.Equals("true"))
                {
                    hbpin = "";
                    return "";
                }
                return ParsingJson(cryptoDataStr, "data", "", "", "", "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA加密异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 解密函数,这里请求的是SM2解密接口
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // As in DataVerify, the value is encoded here and again by EncodeDictionary, so
                // the service receives it encoded twice.
                strData = HttpUtility.UrlEncode(strData, System.Text.Encoding.UTF8);
                //1.获取PIN码
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("pin", hbpin);
                dict.Add("encryptData", strData);
                //3.请求解密
                string cryptoDataStr = HttpPostFrom(decryptDataSm2Url, dict);
                string pinCryptocode = ParsingJson(cryptoDataStr, "success", "", "", "", "").ToString().ToLower();
                if (!pinCryptocode.Equals("true"))
                {
                    hbpin = "";
                    return "";
                }
                return ParsingJson(cryptoDataStr, "data", "", "", "", "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// epclient.js动态生成
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The password page URL is built under the current application path, with the current
            // millisecond (0–999) as id, so the query string changes between calls. This needs
            // HttpContext.Current, so the method works only while an HTTP request is being served.
            string pwdurl =System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
           
            StringBuilder strResult = new StringBuilder();
            // These page-level variables are shared by the generated functions. strPin mirrors the
            // server-side PIN cache, and InitClientCert fills the certificate variables that the
            // getter functions read later, so it must run first.
            strResult.AppendLine("var strPin='';var signcert='';var enccert='';var certyxq='';var certsn='';var certDN='';var certName='';");
            // This base64 decoder returns an empty string when the input length is not a multiple
            // of 4 or the input holds a character outside the base64 alphabet. The padding
            // character "=" maps to index 64, which suppresses the trailing output bytes.
            strResult.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // The modal password dialog opens only when strPin is empty. The ajax call is
            // synchronous, so rtn and the certificate variables are set before the function
            // returns. Any error clears strPin, and the alert text depends on whether the status
            // text mentions NetworkError.
            strResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{var rtn='';var url='" + pwdurl + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin==undefined||strPin==''){alert('请输入密码！');return false;}$.ajax({ url: '" + getCerturl + "/getUkeyCertificate?pin='+strPin+'&type=1',data: '',  xhrFields: { withCredentials: true},contentType : 'application/x-www-form-urlencoded',type:'GET',async:false,success: function(r){console.log(r);rtn=r;certyxq=r.data.validityEndTime.toString();certsn=r.data.serialNumber.toString();certDN=r.data.issuer.toString();certName=r.data.userName.toString();},error: function(r){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});if(rtn){return true;}else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The getter functions copy cached values into page fields whose ids contain the [PID]
            // marker and return the same value.
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn =certsn; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn =certName;$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // The pin and type travel in the query string and again in a JSON-shaped body; type 1
            // selects the signing certificate and type 0, in EncCert, the encryption certificate.
            strResult.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = '';$.ajax({ url: '" + getCerturl + "/exportCert?pin='+strPin+'&type=1',data: '{\"pin\":\"'+strPin+'\",\"type\":\"1\"}', contentType : 'application/x-www-form-urlencoded',type:'POST',async:false,success: function(r){console.log(r);rtn=r.data.toString();},error: function(r){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = '';$.ajax({ url: '" + getCerturl + "/exportCert?pin='+strPin+'&type=0',data: '{\"pin\":\"'+strPin+'\",\"type\":\"0\"}', contentType : 'application/x-www-form-urlencoded',type:'POST',async:false,success: function(r){console.log(r);rtn=r.data.toString();},error: function(r){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}}); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Like InitClientCert, this prompts for the PIN only when none is cached, then fetches
            // the device id and writes it to the DeviceNum field.
            strResult.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn ='';var url='"+pwdurl+"'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin==undefined||strPin==''){alert('请输入密码！');return '';}$.ajax({ url: '" + getCerturl + "/getUkeyId?pin='+strPin+'&type=1',data: '', contentType : 'application/x-www-form-urlencoded',type:'GET',async:false,success: function(r){rtn=r.data;},error: function(){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The subject key id and seal info functions always write and return an empty string.
            strResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn ='';var ret = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn =certyxq; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
           
            // Signing sends multipart FormData. With mimeType set, the reply arrives as text,
            // which is why it goes through JSON.parse before data is read; the other functions
            // read r.data directly.
            strResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn  = '';var signdata = {\"pin\":strPin,\"originalData\":OrgData};var formdata = new FormData();  for (var key in signdata) { formdata.append(key, signdata[key]);  }$.ajax({ url: '" + getCerturl + "/signData',data: formdata, mimeType: 'multipart/form-data',contentType : false,processData: false,type:'POST',async:false,success: function(r){console.log(r);rtn=JSON.parse(r).data;},error: function(r){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // The original data and signature are URI-encoded before going into the form data. The
            // function returns the service's data value, or false when the request errors.
            strResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{OrgData =encodeURIComponent(OrgData);SinInfo=encodeURIComponent(SinInfo);var dataSend={'pin':strPin,'originalData':OrgData,'signData':SinInfo};var formdata = new FormData();  for (var key in dataSend) { formdata.append(key, dataSend[key]);}$.ajax({ url: '" + getCerturl + "/verifySign',data: formdata, contentType : false,processData: false,type:'POST',async:false,success: function(r){console.log(r);rtn=r.data;},error: function(r){rtn=false;strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});return rtn;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt pass a plain object that jQuery form-encodes, after
            // encodeURIComponent has already encoded the payload once.
            strResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{OrgData =encodeURIComponent(OrgData);var dataSend={'pin':strPin,'originalData':OrgData};$.ajax({ url: '" + getCerturl + "/encryptDataSm2',data: dataSend, contentType : 'application/x-www-form-urlencoded',type:'POST',async:false,success: function(r){console.log(r);rtn=r.data.toString();},error: function(r){rtn='';strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{JiaMiData =encodeURIComponent(JiaMiData);var dataSend={'pin':strPin,'encryptData':JiaMiData};$.ajax({ url: '" + getCerturl + "/decryptDataSm2',data: dataSend, contentType : 'application/x-www-form-urlencoded',type:'POST',async:false,success: function(r){console.log(r);rtn=r.data.toString();},error: function(r){rtn='';strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            strResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{var rtn =certDN; return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin returns '2' for an empty password. It returns '1' when the certificate
            // query with that password succeeds, and only then caches the password in strPin. Any
            // other outcome returns '0' and clears strPin.
            strResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==undefined||pwd=='')return '2';try{ var rtn=''; $.ajax({ url: '" + getCerturl + "/getUkeyCertificate?pin='+pwd+'&type=1',data: '', contentType : 'application/x-www-form-urlencoded',type:'GET',async:false,success: function(r){console.log(r);if(String(r.success).toLowerCase()=='true'){rtn=r;strPin=pwd;}else{strPin='';}},error: function(r){strPin='';if(r.statusText.indexOf('NetworkError')>-1){alert('连接本地服务失败，请确认本地服务程序是否已运行！');}else{alert(r.responseJSON.data);}}});if(rtn){return '1';}else return '0'; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return strResult;
        }


        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strResult = new StringBuilder();

            return strResult;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder strResult = new StringBuilder();

            return strResult;
        }

        /// <summary>
        /// 校验锁的PIN码，未实现
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for every input; the password argument is not inspected.
            return 2 ;
        }

        /// <summary>
        /// 获取证书类型 1 普通证书 2 内网双证
        /// 政采的双控改造后，这里只能是1了 
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports a single certificate, matching the type=1 that CertInit uses for the
            // certificate query.
            return 1;
        }

        #region  方法
        /// <summary>
        /// post请求
        /// </summary>
        /// <param name="Uri">请求地址</param>
        /// <param name="JsonStr">请求参数</param>
        /// <returns></returns>
        private static string ClientRequest(string Uri, string JsonStr, string Method = "POST")
        {
            try
            {
                // The ServicePointManager settings below are process-wide statics, so each call
                // changes TLS and validation behaviour for every later HTTP request in the
                // process, not just this one.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Uri);
                request.Method = Method;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Proxy = null;
                request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; zh-CN; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
                request.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.8,zh-hk;q=0.6,ja;q=0.4,zh;q=0.2");
                request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                //HTTPS证书校验
                if (Uri.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    // Validate serer certificate
                    ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                    // Forces HTTP/1.0 for https requests.
                    request.ProtocolVersion = new Version(1, 0);
                    //使用证书验证机制来检查吊销列表
                    ServicePointManager.CheckCertificateRevocationList = true;
                    //并发连接的最大数量
                    ServicePointManager.DefaultConnectionLimit = 100;
                    //支持100-continue提示
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                else
                {
                    // Installs a callback that accepts a server certificate only when there are no
                    // SSL policy errors, and allows TLS 1.0 to 1.2.
                    ServicePointManager.ServerCertificateValidationCallback
          = new System.Net.Security.RemoteCertificateValidationCallback(
              (sender, cert, chain, error) => { return error == System.Net.Security.SslPolicyErrors.None; }
            );
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                // A body is written only when one is supplied. GET callers pass an empty string,
                // and writing a body on a GET would make the request stream call throw.
                if (!string.IsNullOrEmpty(JsonStr))
                {

                    string result = JsonStr;
                    // Bytes come from the system default code page, and ContentLength is set to
                    // the byte count, which can differ from the character count for non-ASCII
                    // text.
                    byte[] hasDate = Encoding.Default.GetBytes(result);
                    request.ContentLength = hasDate.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(hasDate, 0, hasDate.Length);
                        stream.Close();
                    }
                }
                // For GET, a fresh request with default settings is created from the same Uri and
                // its body returned, so the headers set above apply only to the POST path below.
                if (Method.ToLower() == "get")
                {
                    using (WebResponse webResponse = WebRequest.Create(Uri).GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
                using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including non-success HTTP statuses that make GetResponse throw,
                // becomes {"errorhttp":"message"}. That object has no success key, so callers'
                // ParsingJson calls throw and their own catch handles the failure.
                return "{\"errorhttp\":\"" + ex.Message + "\"}";
            }
        }
        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when the SSL policy check reported no errors.
            return errors == System.Net.Security.SslPolicyErrors.None;

        }

        /// <summary>
        /// 解析json
        /// </summary>
        /// <param name="OrgData"></param>
        /// <param name="KeyWord"></param>
        /// <param name="nodeKey"></param>
        /// <param name="nodeKey1"></param>
        /// <param name="nodeKey2"></param>
        /// <param name="nodeKey3"></param>
        /// <returns></returns>
        private string ParsingJson(string OrgData, string KeyWord, string nodeKey = "", string nodeKey1 = "", string nodeKey2 = "", string nodeKey3 = "")
        {
            // Parse throws on an empty or non-JSON string, which is how HttpPostFrom's empty
            // result turns into an exception for callers. For
            // {"success":true,"data":{"userName":"x"}}, the arguments ("data","userName") return
            // "x", and ("success") returns "True".
            Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(OrgData);
            if (string.IsNullOrEmpty(nodeKey))
            {
                // A missing key yields null, and ToString on it throws NullReferenceException.
                // Callers rely on their catch blocks for that case.
                return result[KeyWord].ToString();
            }
            else if (!string.IsNullOrEmpty(nodeKey1))
            {
                return result[KeyWord][nodeKey][nodeKey1].ToString();
            }
            else if (!string.IsNullOrEmpty(nodeKey2))
            {
                return result[KeyWord][nodeKey][nodeKey1][nodeKey2].ToString();
            }
            return result[KeyWord][nodeKey].ToString();
        }
        /// <summary>
        /// 获取检测工具密码
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            // The subkey is opened with write access. A missing subkey gives an empty result, and
            // a missing value makes GetValue return null, whose ToString throws inside the try and
            // leaves the empty result. Exceptions from opening the key are not caught here;
            // GetUserPin's catch handles them.
            string result = "";
            Microsoft.Win32.RegistryKey myKey = root.OpenSubKey(subkey, true);
            if (myKey != null)
            {
                try
                {
                    result = myKey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// 获取Pin码
        /// </summary>
        /// <returns></returns>
        public string GetPinFromUser()
        {
            try
            {
                // Does nothing when a PIN is already cached and returns it unchanged.
                if (hbpin == "")
                {
                    //1.获取Ukey设备Id
                    if (File.Exists(DetectionToolPath))
                    {
                        string strDeviceNum = GetDeviceNum();
                        // A null device number ends the lookup with an empty result, and no dialog
                        // is shown.
                        if (strDeviceNum == null)
                        {
                            return "";
                        }
                        string userPin = "";
                        userPin = GetUserPin(strDeviceNum);
                        // A stored password found for this device is cached and returned without
                        // any prompt.
                        if (!string.IsNullOrEmpty(userPin))
                        {
                            hbpin = userPin;
                            return hbpin;
                        }

                    }
                    // The dialog is the fallback when there is no detection tool or no stored
                    // password. Its passText may be empty if nothing was entered, and callers
                    // check for that.
                    frmPassWord PassWordFrom = new frmPassWord();
                    PassWordFrom.ShowDialog();
                    hbpin = PassWordFrom.passText;

                }
                return hbpin;
            }
            catch (System.Exception)
            {
                // On an exception the empty string is returned and hbpin keeps whatever value it
                // had.
                return "";
            }
        }
        /// <summary>
        /// Registry path under the current user where stored passwords are kept, one value per
        /// device number.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";

        /// <summary>
        /// 获取检测工具密码
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <returns></returns>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string passText = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (passText != "")
                {
                    // The key passed to Decrypt3DES is the device number right-padded with '0' to
                    // at least 8 characters and cut to the first 8. "1234" gives "12340000", and
                    // "ABCDEFGHIJ" gives "ABCDEFGH".
                    return ComFunction.Decrypt3DES(passText, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 模拟表单提交
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string HttpPostFrom(string url, Dictionary<string, string> data)
        {
            string result = "";
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                string postData = EncodeDictionary(data, false);
                // ASCII is enough here because EncodeDictionary URL-encodes every value, so the
                // body holds only ASCII characters. ContentLength must match the byte count.
                byte[] byteData = (new ASCIIEncoding()).GetBytes(postData);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = byteData.Length;
                using (Stream requestStream = req.GetRequestStream())
                {
                    requestStream.Write(byteData, 0, byteData.Length);
                }
                using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
                {
                    //获取响应内容
                    result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed and the empty initial result is returned. The calling
                // methods then fail in ParsingJson and handle the failure in their own catch.
                string msg = ex.Message;
            }

            return result;
        }
        //参数拼接
        private static string EncodeDictionary(Dictionary<string, string> dict, bool questionMark)
        {
            // Each pair is written as key=encoded value followed by "&", and the last character is
            // removed at the end. For pin "1" and a "x y", the output is "pin=1&a=x+y", since
            // UrlEncode turns a space into "+". With an empty dictionary and no question mark, the
            // removal throws ArgumentOutOfRangeException.
            StringBuilder postString = new StringBuilder();
            if (questionMark)
                postString.Append("?");

            foreach (var item in dict)
            {
                postString.Append(item.Key);
                postString.Append("=");
                postString.Append(HttpUtility.UrlEncode(item.Value));
                postString.Append("&");
            }
            postString.Remove(postString.Length - 1, 1);
            return postString.ToString();
        }
        public override string GetUnitOrgNum()
        {
            // Filled by CertInit from the certificate query's userNumber field.
            return unitOrgNum;
        }
        /// <summary>
        /// 产生随机数
        /// </summary>
        /// <param name="KeyLen"></param>
        /// <returns></returns>
        public override string GenRandom_Key(int KeyLen = 0)
        {
            //请求产生随机数接口
            if (hbpin == "")
            {
                GetPinFromUser();
            }
            if (hbpin == "" || hbpin == "undefined")
            {
                return "";
            }
            // The random value is fetched with a GET that carries the pin in the query string; the
            // data field of a successful reply is returned.
            string rootKey = ClientRequest(getRandomUrl + "?pin=" + hbpin + "", "", "GET");
            if (string.IsNullOrEmpty(rootKey))
            {
                hbpin = "";
                return "";
            }
            string pinErrcode = ParsingJson(rootKey, "success", "", "", "", "").ToString().ToLower();
            if (!pinErrcode.Equals("true"))
            {
                hbpin = "";
                return "";
            }
            return ParsingJson(rootKey, "data", "", "", "", "");

        }
        /// <summary>
        /// 本地文件SM4加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="inFilepath"></param>
        /// <param name="outFilepath"></param>
        /// <returns></returns>
        public override int SM4EncryptFile(string strData, string inFilepath, string outFilepath)
        {
            //解析
            try
            {
                // strData, false and the two paths are passed to GMUtil.EncryptFile_ECB. Any
                // exception maps to 0; otherwise the method returns 1.
                GMUtil guntil = new GMUtil();
                guntil.EncryptFile_ECB(strData, false, inFilepath, outFilepath);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

    }
}
