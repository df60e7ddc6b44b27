/*
 * Connects a certificate device, reached through a COM control, to the CommonCA contract in two
 * ways: on the server through late-bound InvokeMember calls, and in the browser through JavaScript
 * and an object tag that this class generates. CertInit must run before any call that touches
 * signx, because it creates the control instance. Until then those calls throw, and their catch
 * blocks log the error and return "" or "0". The certificate handle picked by Getsignbase is
 * cached in signbase and shared by the certificate getters. SignData, DataVerify and the generated
 * script wrap every payload in the same fixed XML text, so both sides build identical text for the
 * same input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Management;
using log4net;
using NorvoBex;

namespace NorvoBex.VALROREN
{
    /// <summary>
    /// CA锁驱动实现
    /// </summary>
	class VALRORENImp : CommonCA
	{
        /// <summary>
        /// COM对象控件
        /// </summary>
        private object signx = null;

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls return.
        /// </summary>
        string[] ProgIDS = { "", "" };

        /// <summary>
        /// Holds the handle string from Kii_SelectCertByDn and is filled lazily by the getters. ""
        /// means no certificate is selected yet. Getsignbase also returns "" on failure, so a
        /// failed selection is not cached and is retried on the next getter call.
        /// </summary>
        private string signbase = "";

        /// <summary>
        /// 返回CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed identifier 129. CAInit receives a CAType argument but never compares it with
            // this value.
            return 129;
        }

        /// <summary>
        /// 返回控件Id
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CA驱动初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            int rslt = 0;
            try
            {
                // The try block only assigns 1, so CAInit reports success without touching the
                // device. The control itself is created later, in CertInit.
                rslt = 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
                rslt = 0;
                return rslt;
            }
            return rslt;
        }

        /// <summary>
        /// Does nothing, so signx and the cached signbase survive and later calls keep using them.
        /// </summary>
        public override void CAClose()
        {
        }

        /// <summary>
        /// 证书信息初始化
        /// </summary>
        /// <param name="CertType">证书种类</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType, szSignCert and szEncCert are not read. The method only creates the
            // control.
            int rslt = 0;

            try
            {
                // This is the same CLSID as in the object tag from EpClientObj, so the server and
                // the page drive the same control class. If the class is not registered,
                // CreateInstance throws, the catch logs and returns 0, and signx keeps its
                // previous value.
                Type t = Type.GetTypeFromCLSID(new Guid("C74DC7BE-4016-4f4b-9DDD-C3FD9E752C22"));
                // Calling CertInit again replaces the instance, while signbase keeps any handle
                // cached from the previous instance.
                signx = Activator.CreateInstance(t);
                rslt = 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
                rslt = 0;
                return rslt;
            }
            return rslt;
        }

        /// <summary>
        /// Asks the control for the certificate whose DN has OU equal to "CZB" and returns its
        /// handle as text. Every exception becomes "", which callers read as "not selected yet".
        /// This includes a null signx and a null result whose ToString throws.
        /// </summary>
        public string Getsignbase()
        {
            try
            {
                return signx.GetType().InvokeMember("Kii_SelectCertByDn", BindingFlags.InvokeMethod, null, signx, new object[] { "OU", "CZB" }).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // This lazy selection is shared by GetCertSN, GetCertUnitName, GetCertValidDate,
                // GetCertConext and GetCertEncrypt. The first non-empty handle is kept for the
                // life of this object, and later calls skip the selection.
                if (signbase == "")
                {
                    signbase = Getsignbase();
                }
                // If the handle is still "" after selection, it is passed on unchanged, and the
                // control's answer or exception decides the result.
                return signx.GetType().InvokeMember("Kii_GetSerialNumber", BindingFlags.InvokeMethod, null, signx, new object[] { signbase }).ToString();
            }
            catch (Exception ex)
            {
                // Errors from either the selection or the control call are logged here, and the
                // method then falls through to return "".
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (signbase == "")
                {
                    signbase = Getsignbase();
                }
                string ggg = signx.GetType().InvokeMember("Kii_GetCertSubjectInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signbase, "CN" }).ToString();
                // The control returns the CN as '@'-separated fields, and the third field is
                // taken: "a@b@c@d" gives "c". With fewer than three fields the index throws, the
                // catch logs, and "" is returned. The generated ClientSignCertCN script applies
                // the same split('@')[2], so both sides return the same part.
                string[] cnFields = ggg.Split('@');
                return cnFields[2];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 获取证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (signbase == "")
                {
                    signbase = Getsignbase();
                }
                string validDate = signx.GetType().InvokeMember("Kii_GetCertNotAfter", BindingFlags.InvokeMethod, null, signx, new object[] { signbase }).ToString();
                // Reads the first eight characters as yyyyMMdd and builds year-month-day,
                // stripping leading zeros from month and day. For example, "20180105" gives
                // "2018-1-5" and "20181221" gives "2018-12-21". Input shorter than eight
                // characters makes Substring throw, which ends in "". The generated TranDateForm
                // keeps the zeros and would produce "2018-01-05".
                validDate = validDate.Substring(0, 4) + "-" + validDate.Substring(4, 2).TrimStart('0') + "-" + validDate.Substring(6, 2).TrimStart('0');
                return validDate;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 获取证书使用者信息
        /// </summary>
        /// <param name="WhichDN">证书使用者特征值，作保留</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {

                // Returns "" for every WhichDN; nothing is read from the certificate.
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Encodes the text as UTF-8, then reads those bytes back through Encoding.Default. The
        /// result therefore equals the input for ASCII text; otherwise it depends on which encoding
        /// Encoding.Default is on the running platform.
        /// </summary>
        public static string Utf16ToUtf8(string utf16String)
        {
            byte[] temp = Encoding.Unicode.GetBytes(utf16String);
            byte[] temp2 = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, temp);
            return Encoding.Default.GetString(temp2);
        }

        /// <summary>
        /// Takes the bytes through Encoding.Default, so Base64 produced here decodes back to the
        /// same text only through decode64 or another reader using that same encoding.
        /// </summary>
        public string encode64(string asiStr)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(asiStr));
        }

        public string decode64(string base64Str)
        {
            // Convert.FromBase64String throws FormatException for input that is not valid Base64;
            // the catch in GetDecryptSK turns that into "".
            byte[] decbuff = Convert.FromBase64String(base64Str);
            return Encoding.Default.GetString(decbuff);
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (signbase == "")
                {
                    signbase = Getsignbase();
                }
                // Returns whatever Kii_GetPubKey yields for the cached handle. The generated
                // SignCert script returns the result of the same call in the page.
                return signx.GetType().InvokeMember("Kii_GetPubKey", BindingFlags.InvokeMethod, null, signx, new object[] { signbase }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // strData is spliced into the XML unchanged, so characters such as < or & become
                // part of the markup, and the second entry always carries 123456. DataVerify and
                // both generated SignData and VerifyData scripts build this exact text. A change
                // here must be repeated in all of them, or the two sides sign and verify different
                // text.
                string strData1 = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                    + "<T>"
                    + "<D>"
                    + "<M><k>收款人名称：</k><v>" + strData + "</v></M>"
                    + "</D>"
                    + "<E>"
                    + "<M><k>流水号：</k><v>123456</v></M>"
                    + "</E>"
                    + "</T>";

                string res = "";
                // Kii_P7_Sign with flag 0 returns a status whose text "0" means success. The
                // signature is then fetched by a separate, argument-less Kii_GetSignData call, so
                // that fetch must follow the sign call on the same instance. Any other status
                // yields "".
                string rtn = signx.GetType().InvokeMember("Kii_P7_Sign", BindingFlags.InvokeMethod, null, signx, new object[] { strData1, 0 }).ToString();
                if ("0" == rtn)
                {
                    res = signx.GetType().InvokeMember("Kii_GetSignData", BindingFlags.InvokeMethod, null, signx, new object[] { }).ToString();
                    return res;
                }
                else
                {
                    return res;
                }
            }
            catch (Exception ex)
            {
                // The log entry ends with strData, so the signed text is written to the log.
                WriteLog(CABase.LogLevel.Error, "ZJZSCA签名异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
            }
            return "";
        }


        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">验证签名数据原文</param>
        /// <param name="strCer">签名证书的公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">指定摘要算法</param>
        /// <param name="strAddress">时间戳IP地址</param>
        /// <param name="intPort">时间戳端口</param>
        /// <param name="intSerVerify">是否启用服务器验签</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string strOrgData1 = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                  + "<T>"
                  + "<D>"
                  + "<M><k>收款人名称：</k><v>" + strOrgData + "</v></M>"
                  + "</D>"
                  + "<E>"
                  + "<M><k>流水号：</k><v>123456</v></M>"
                  + "</E>"
                  + "</T>";

                // Unlike in SignData, the text is passed to the control as Base64 of its UTF-8
                // bytes. The generated VerifyData script builds the equivalent string with
                // encode64(utf16to8(...)). strCer, nDigest, strAddress, intPort and intSerVerify
                // are not used.
                string oriB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(strOrgData1));
                string rtn = signx.GetType().InvokeMember("Kii_PKCS7VerifyEx", BindingFlags.InvokeMethod, null, signx, new object[] { StrDs, oriB64 }).ToString();
                // A status of "0" maps to "1" (valid) and anything else to "0". An exception also
                // returns "0", so a failed call and a rejected signature look the same to the
                // caller.
                if (rtn == "0")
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
                // Logs the plain text, certificate and signature together with the exception
                // details.
                WriteLog(CABase.LogLevel.Error, "ZJZSCA验签异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                if (signbase == "")
                {
                    signbase = Getsignbase();
                }
                // Returns the same string Getsignbase produced, with no further call to the
                // control. The generated EncCert script likewise returns the result of
                // Kii_SelectCertByDn.
                return signbase;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 读取加密证书公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            String stmp;
            stmp = "";
            if (File.Exists(strCertPath))
            {
                try
                {
                    stmp = "";
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "ZJZSCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
                    stmp = "";
                }
            }
            else
            {
                //通过CA锁进行加密(单次加密)
                try
                {
                    // This path is reached only when strCertPath names no existing file, which
                    // includes null or empty paths because File.Exists returns false for them. The
                    // control envelope-encrypts strData with the extra arguments "" and "0", the
                    // same call the generated Encrypt script makes.
                    ShowLog("\tZJZSCA使用CA锁加密");
                    stmp = signx.GetType().InvokeMember("Kii_PKCS7EnvelopEnc", BindingFlags.InvokeMethod, null, signx, new object[] { strData, "", "0" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "ZJZSCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
                    stmp = "";
                }
            }
            return stmp;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string rtn = signx.GetType().InvokeMember("Kii_PKCS7EnvelopDec", BindingFlags.InvokeMethod, null, signx, new object[] { strData }).ToString();
                // The control returns Base64. decode64 turns it into text through
                // Encoding.Default, and every NUL character is then removed, so "abc\0\0" becomes
                // "abc". The generated Decrypt script instead decodes the bytes as UTF-8 through
                // B64Dec.
                return decode64(rtn).Replace("\0", "");
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ZJZSCA数据解密异常：" + ex.Message + System.Environment.NewLine + "ZJZSCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 获取js插件代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {

            StringBuilder tempPID = new StringBuilder();
            // Both branches emit the same prototype methods and helper functions. The second
            // branch also copies each result into a page element whose id starts with the literal
            // text [PID] followed by SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ,
            // OrgData or DS. A change to any method must be made in both branches.
            if (UseCustomLayOut)
            {
                // The page-level signbase caches the handle from
                // $$('signxIE').Kii_SelectCertByDn('OU','CZB'), as the server field does. EncCert
                // re-selects on every call without using the cache, and CertYouXiaoQi reads the
                // expiry through Kii_SelectEncCertByRdn instead. keyStr is the Base64 alphabet
                // with '=' at index 64, which encode64 emits and decode64 treats as padding.
                // InitClientCert and CheckPin return fixed success values.
                tempPID.AppendLine("var signbase='';var keyStr = 'ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=';");
                //使用方法初始化控件 
                tempPID.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //得到客户端证书序列号
                tempPID.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB');var rtn = $$('signxIE').Kii_GetSerialNumber(signbase);return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //得到客户端CN
                tempPID.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetCertSubjectInfo(signbase,'CN'); return rtn.split('@')[2];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //得到客户端签名证书
                tempPID.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetPubKey(signbase);return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //得到客户端加密证书
                tempPID.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                //得到硬件设备唯一标识
                tempPID.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return '';}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //客户端主体密钥标识
                tempPID.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");
                //客户端签章信息
                tempPID.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //得到客户端证书有效期
                tempPID.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var resCert = $$('signxIE').Kii_SelectEncCertByRdn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetCertNotAfter(resCert);rtn=TranDateForm(rtn);return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数据签名
                tempPID.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var orgdatanew = '<?xml version=\"1.0\" encoding=\"utf-8\"?><T><D><M><k>收款人名称：</k><v>' + OrgData + '</v></M></D><E><M><k>流水号：</k><v>123456</v></M></E></T>';var rtn='';var res = $$('signxIE').Kii_P7_Sign(orgdatanew,0);if (0 == res) { rtn =$$('signxIE').Kii_GetSignData();return rtn;} return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                //验签
                tempPID.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{OrgData ='<?xml version=\"1.0\" encoding=\"utf-8\"?><T><D><M><k>收款人名称：</k><v>' + OrgData + '</v></M></D><E><M><k>流水号：</k><v>123456</v></M></E></T>';var oriB64 = encode64(utf16to8(OrgData));var rtn = $$('signxIE').Kii_PKCS7VerifyEx(SinInfo, oriB64);return rtn==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //公钥加密
                tempPID.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var rtn = $$('signxIE').Kii_PKCS7EnvelopEnc(OrgData,'','0');return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //私钥解密
                tempPID.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ var rtn =$$('signxIE').Kii_PKCS7EnvelopDec(JiaMiData); rtn = B64Dec(rtn);return rtn;}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");

                //判断密码框 
                tempPID.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //获取证书颁发者 
                tempPID.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); return $$('signxIE').Kii_GetCertSubject(signbase);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //utf16转utf8
                tempPID.AppendLine("function utf16to8(str) {var out, i, len, c;out = '';len = str.length;for(i = 0; i < len; i++) {c = str.charCodeAt(i);if ((c >= 0x0001) && (c <= 0x007F)) {out += str.charAt(i);} else if (c > 0x07FF) {out += String.fromCharCode(0xE0 | ((c >> 12) & 0x0F));out += String.fromCharCode(0x80 | ((c >>  6) & 0x3F));out += String.fromCharCode(0x80 | ((c >>  0) & 0x3F));} else {out += String.fromCharCode(0xC0 | ((c >>  6) & 0x1F));out += String.fromCharCode(0x80 | ((c >>  0) & 0x3F));}}return out;}");
                //base64编码发生
                tempPID.AppendLine("function encode64(input) {var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;do {chr1 = input.charCodeAt(i++);chr2 = input.charCodeAt(i++);chr3 = input.charCodeAt(i++);enc1 = chr1 >> 2;enc2 = ((chr1 & 3) << 4) | (chr2 >> 4);enc3 = ((chr2 & 15) << 2) | (chr3 >> 6);enc4 = chr3 & 63;if (isNaN(chr2)) {enc3 = enc4 = 64;} else if (isNaN(chr3)) {enc4 = 64;}output = output + keyStr.charAt(enc1) + keyStr.charAt(enc2) + keyStr.charAt(enc3) + keyStr.charAt(enc4);chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';} while (i < input.length);return output;}");
                //解密
                tempPID.AppendLine("function B64Dec(rtn){if(null != rtn){rtn = utf8to16(decode64(rtn));}return rtn;}");
                //utf8转utf16
                tempPID.AppendLine("function utf8to16(str) {var out, i, len, c;var char2, char3;out = '';len = str.length;i = 0;while(i < len) {c = str.charCodeAt(i++);switch(c >> 4) {case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7:out += str.charAt(i-1);break;case 12: case 13:char2 = str.charCodeAt(i++);out += String.fromCharCode(((c & 0x1F) << 6) | (char2 & 0x3F));break;case 14:char2 = str.charCodeAt(i++);char3 = str.charCodeAt(i++);out += String.fromCharCode(((c & 0x0F) << 12) |((char2 & 0x3F) << 6) |((char3 & 0x3F) << 0));break;}}return out;}");
                //base64解码
                tempPID.AppendLine("function decode64(input) {var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;if (input.length % 4 != 0) {return '';}var base64test = /[^A-Za-z0-9+/=]/g;if (base64test.exec(input)) {return '';}do {enc1 = keyStr.indexOf(input.charAt(i++));enc2 = keyStr.indexOf(input.charAt(i++));enc3 = keyStr.indexOf(input.charAt(i++));enc4 = keyStr.indexOf(input.charAt(i++));chr1 = (enc1 << 2) | (enc2 >> 4);chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);chr3 = ((enc3 & 3) << 6) | enc4;output = output + String.fromCharCode(chr1);if (enc3 != 64) {output += String.fromCharCode(chr2);}if (enc4 != 64) {output += String.fromCharCode(chr3);}chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';} while (i < input.length);return output;}");
                //转换日期格式
                tempPID.AppendLine("function TranDateForm(data) {var rtn = data.substring(0, 4) + '-' + data.substring(4, 6) + '-' + data.substring(6, 8);return rtn;}");
            }
            else
            {
                // utf16to8 emits one character per UTF-8 byte. Units 1 to 0x7F stay single, units
                // up to 0x7FF take two bytes, and higher units take three, so U+6536 becomes 0xE6
                // 0x94 0xB6; unit 0 takes the two-byte form. decode64 returns '' when the length
                // is not a multiple of four or when a character lies outside keyStr. utf8to16
                // reverses utf16to8 and skips lead bytes whose top four bits are 8 to 11 or 15.
                // TranDateForm slices yyyyMMdd into yyyy-MM-dd.
                tempPID.AppendLine("var signbase='';var keyStr = 'ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=';");
                //使用方法初始化控件 
                tempPID.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //得到客户端证书序列号
                tempPID.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB');var rtn = $$('signxIE').Kii_GetSerialNumber(signbase);$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //得到客户端CN
                tempPID.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetCertSubjectInfo(signbase,'CN'); rtn = rtn.split('@')[2];$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //得到客户端签名证书
                tempPID.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetPubKey(signbase);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //得到客户端加密证书
                tempPID.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                //得到硬件设备唯一标识
                tempPID.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn ='';$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //客户端主体密钥标识
                tempPID.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {var rtn ='';$$('[PID]CK').value=rtn; return rtn;}");
                //客户端签章信息
                tempPID.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn =''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //得到客户端证书有效期
                tempPID.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var resCert = $$('signxIE').Kii_SelectEncCertByRdn('OU', 'CZB'); var rtn = $$('signxIE').Kii_GetCertNotAfter(resCert);rtn=TranDateForm(rtn);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数据签名
                tempPID.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var orgdatanew = '<?xml version=\"1.0\" encoding=\"utf-8\"?><T><D><M><k>收款人名称：</k><v>' + OrgData + '</v></M></D><E><M><k>流水号：</k><v>123456</v></M></E></T>';;var rtn='';var res = $$('signxIE').Kii_P7_Sign(orgdatanew,0);if (0 == res) { rtn =$$('signxIE').Kii_GetSignData();$$('[PID]DS').value=rtn; return rtn;} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                //验签
                tempPID.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{OrgData ='<?xml version=\"1.0\" encoding=\"utf-8\"?><T><D><M><k>收款人名称：</k><v>' + OrgData + '</v></M></D><E><M><k>流水号：</k><v>123456</v></M></E></T>';var oriB64 = encode64(utf16to8(OrgData));var rtn = $$('signxIE').Kii_PKCS7VerifyEx(SinInfo, oriB64);return rtn==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //公钥加密
                tempPID.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var rtn = $$('signxIE').Kii_PKCS7EnvelopEnc(OrgData,'','0');return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //私钥解密
                tempPID.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ var rtn =$$('signxIE').Kii_PKCS7EnvelopDec(JiaMiData); rtn = B64Dec(rtn);return rtn;}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");

                //判断密码框 
                tempPID.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //获取证书颁发者 
                tempPID.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signbase=='') signbase = $$('signxIE').Kii_SelectCertByDn('OU', 'CZB'); return $$('signxIE').Kii_GetCertSubject(signbase);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //utf16转utf8
                tempPID.AppendLine("function utf16to8(str) {var out, i, len, c;out = '';len = str.length;for(i = 0; i < len; i++) {c = str.charCodeAt(i);if ((c >= 0x0001) && (c <= 0x007F)) {out += str.charAt(i);} else if (c > 0x07FF) {out += String.fromCharCode(0xE0 | ((c >> 12) & 0x0F));out += String.fromCharCode(0x80 | ((c >>  6) & 0x3F));out += String.fromCharCode(0x80 | ((c >>  0) & 0x3F));} else {out += String.fromCharCode(0xC0 | ((c >>  6) & 0x1F));out += String.fromCharCode(0x80 | ((c >>  0) & 0x3F));}}return out;}");
                //base64编码发生
                tempPID.AppendLine("function encode64(input) {var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;do {chr1 = input.charCodeAt(i++);chr2 = input.charCodeAt(i++);chr3 = input.charCodeAt(i++);enc1 = chr1 >> 2;enc2 = ((chr1 & 3) << 4) | (chr2 >> 4);enc3 = ((chr2 & 15) << 2) | (chr3 >> 6);enc4 = chr3 & 63;if (isNaN(chr2)) {enc3 = enc4 = 64;} else if (isNaN(chr3)) {enc4 = 64;}output = output + keyStr.charAt(enc1) + keyStr.charAt(enc2) + keyStr.charAt(enc3) + keyStr.charAt(enc4);chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';} while (i < input.length);return output;}");
                //解密
                tempPID.AppendLine("function B64Dec(rtn){if(null != rtn){rtn = utf8to16(decode64(rtn));}return rtn;}");
                //utf8转utf16
                tempPID.AppendLine("function utf8to16(str) {var out, i, len, c;var char2, char3;out = '';len = str.length;i = 0;while(i < len) {c = str.charCodeAt(i++);switch(c >> 4) {case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7:out += str.charAt(i-1);break;case 12: case 13:char2 = str.charCodeAt(i++);out += String.fromCharCode(((c & 0x1F) << 6) | (char2 & 0x3F));break;case 14:char2 = str.charCodeAt(i++);char3 = str.charCodeAt(i++);out += String.fromCharCode(((c & 0x0F) << 12) |((char2 & 0x3F) << 6) |((char3 & 0x3F) << 0));break;}}return out;}");
                //base64解码
                tempPID.AppendLine("function decode64(input) {var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;if (input.length % 4 != 0) {return '';}var base64test = /[^A-Za-z0-9+/=]/g;if (base64test.exec(input)) {return '';}do {enc1 = keyStr.indexOf(input.charAt(i++));enc2 = keyStr.indexOf(input.charAt(i++));enc3 = keyStr.indexOf(input.charAt(i++));enc4 = keyStr.indexOf(input.charAt(i++));chr1 = (enc1 << 2) | (enc2 >> 4);chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);chr3 = ((enc3 & 3) << 6) | enc4;output = output + String.fromCharCode(chr1);if (enc3 != 64) {output += String.fromCharCode(chr2);}if (enc4 != 64) {output += String.fromCharCode(chr3);}chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';} while (i < input.length);return output;}");
                //转换日期格式
                tempPID.AppendLine("function TranDateForm(data) {var rtn = data.substring(0, 4) + '-' + data.substring(4, 6) + '-' + data.substring(6, 8);return rtn;}");
            }

            // A new builder is created on each call, so callers may append to it freely.
            return tempPID;
        }


        /// <summary>
        /// 获取OBJECT对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder tempPID = new StringBuilder();
            // Emits a zero-sized object with id signxIE. Every generated script reaches the
            // control through $$('signxIE'), so this tag must be on any page that runs the
            // EpClientJS output. Its CLSID matches the one CertInit uses.
            tempPID.AppendLine("<object classid='clsid:C74DC7BE-4016-4f4b-9DDD-C3FD9E752C22' width='0' height='0' id='signxIE' ></object>");
            return tempPID;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder, so this driver contributes no script through this path.
            StringBuilder tempPID = new StringBuilder();
            return tempPID;
        }

        /// <summary>
        /// 获取axdname
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns "" on every call, so no name is supplied.
            return "";
        }

        /// <summary>
        /// 检查口令合法性
        /// </summary>
        /// <param name="strPwd">用户口令</param>
        /// <returns>
        /// 1为口令解锁成功
        /// 2为口令不正确
        /// 0为未检测到CA锁
        /// </returns>
        public override int CheckUserPin(string strPwd)
        {
            //1为口令解锁成功；2为口令不正确；0为未检测到CA锁
            return 2;
        }

        /// <summary>
        /// 获取证书种类
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed certificate-kind value 1, independent of the CertType passed to CertInit.
            return 1;
        }

        /// <summary>
        /// 证书测试工具
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample values for the certificate test tool, keyed by Chinese labels: source
            // data, public key and signature value. They are returned exactly as stored, and
            // nothing in this method checks them against the device.
            Dictionary<string, string> kv = new Dictionary<string, string>();
            kv.Add("数据原文", "MQ==");//原文
            kv.Add("数据公钥", "30818902818100DF7DE550B358A8FCF3C5785D8DCF51BD0E0F85EB3C49BAE02E2B34A9D37A6D1EF5931E7562EA1AF2380305E9B579ABC9731275EF310F0121EBCBAA3C23586D7FE99CC8AC1812D6965EB8F8149F364159E278C59B5B14A458C52427C38C7A7B037C5438BE85AA868A8ED05684A6D4D4D3E3AB7C4B2E71B6B007BD8362CAC12A9B0203010001");//公钥
            kv.Add("数据签名值", "MIIFjgYJKoZIhvcNAQcCoIIFfzCCBXsCAQExCzAJBgUrDgMCGgUAMIGeBgkqhkiG9w0BBwGggZAEgY08P3htbCB2ZXJzaW9uPSIxLjAiIGVuY29kaW5nPSJ1dGYtOCI/PjxUPjxEPjxNPjxrPuaUtuasvuS6uuWQjeensO+8mjwvaz48dj5NUT09PC92PjwvTT48L0Q+PEU+PE0+PGs+5rWB5rC05Y+377yaPC9rPjx2PjEyMzQ1Njwvdj48L00+PC9FPjwvVD6gggOvMIIDqzCCApOgAwIBAgIQEAAAAAAAAAAAAAAgFoEldTANBgkqhkiG9w0BAQUFADBZMQswCQYDVQQGEwJDTjEwMC4GA1UEChMnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRgwFgYDVQQDEw9DRkNBIFRFU1QgT0NBMTEwHhcNMTYxMjIxMDIyMzE4WhcNMTgxMjIxMDIyMzE4WjB3MQswCQYDVQQGEwJjbjEVMBMGA1UEChMMQ0ZDQSBURVNUIENBMRAwDgYDVQQLEwdDWkJBTkszMRQwEgYDVQQLEwtFbnRlcnByaXNlczEpMCcGA1UEAxQgMDQxQDg1NDQzMjY2QENaQkFOSy1PUEVAMDAwMDAwMDEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAN995VCzWKj888V4XY3PUb0OD4XrPEm64C4rNKnTem0e9ZMedWLqGvI4AwXptXmryXMSde8xDwEh68uqPCNYbX/pnMisGBLWll64+BSfNkFZ4njFm1sUpFjFJCfDjHp7A3xUOL6FqoaKjtBWhKbU1NPjq3xLLnG2sAe9g2LKwSqbAgMBAAGjgdQwgdEwHwYDVR0jBBgwFoAU/Au8RJoOMaGDqYGHJx4FQsa/VvgwCQYDVR0TBAIwADA6BgNVHR8EMzAxMC+gLaArhilodHRwOi8vMjEwLjc0LjQyLjMvT0NBMTEvUlNBL2NybDE1NjY3LmNybDALBgNVHQ8EBAMCBPAwHQYDVR0OBBYEFHBaouVg0y/l6EJPYi71ytoIvwAXMDsGA1UdJQQ0MDIGCCsGAQUFBwMCBggrBgEFBQcDAwYIKwYBBQUHAwQGCCsGAQUFBwMBBggrBgEFBQcDCDANBgkqhkiG9w0BAQUFAAOCAQEAAsB4e9Vmyfm+BFN+QKL+EkFWOE8JjlNYXS8LgXO+sxKpSEfv6DrM7YVRKucyADQGtJKR02KCpB7uadanZGwuNaSKM67QGkq1OeZAcxbmoArGyJLG7rR/jHwDy7a79gOpv3pyDcpDjXQruv0/W+HWDfoEBPtUE2UJs34FfpdfmoasSwGkV+15bSdtTHTXxJC76z39AMEyjWETCaOmfamqFB6a5meJGzrBZEpqVaP3PJ1sFLdgrE5yXjolzfC2AF9Vo/CxA6wJgLT6FsVkadz+Iv+w5MKLfsDkXKsZMMmxK65TEwbereTaA/uvKeoPB2W61HaAm9JEvGWLDWwekceN9jGCARMwggEPAgEBMG0wWTELMAkGA1UEBhMCQ04xMDAuBgNVBAoTJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEYMBYGA1UEAxMPQ0ZDQSBURVNUIE9DQTExAhAQAAAAAAAAAAAAACAWgSV1MAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAtL4kNEdRJXrASFiHJEQuxJEsHAK4xcDnwoNOuEQ7XQVTh0RJyis5fZwrI/Jqg37qqMrt8GbWUzzCDUB9eMUnbNCKPELkR79kZS3o73t8tq1CU3NmlGVIjZwr4DZlsH6RK9OPLH6xHWWMZNe54/9yi8ghWBgNDqUjTJnBkIqVDog==");//签名值
            return kv;
        }
	}
}
