/*
 * Adapts one kind of hardware certificate device to the CommonCA contract by driving a COM
 * security object through late-bound reflection calls. CAInit must run first: it creates that
 * object, and every other server-side method reaches it through oSeccom. Each certificate call
 * first resolves the device's container name with GetCertID, then exports the signing or exchange
 * certificate and reads a field from it, or signs, verifies, encrypts or decrypts with that
 * container. Failures are caught per method, logged, and turned into "" or "0". The same
 * operations are also emitted as browser script and object tags, so pages can call the device from
 * the client side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Management;

namespace NorvoBex.PRIDATRO
{
    /// <summary>
    /// Each public certificate method rebuilds its state from the device on every call, so nothing
    /// is cached between calls except the COM object itself.
    /// </summary>
    class PRIDATROImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that changes an element
        /// changes it for this adapter too.
        /// </summary>
        string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1", "OCXTOCHEN.OcxToChenCtrl.1" };

        /// <summary>
        /// Late-bound COM object every device call goes through via InvokeMember. It is null before
        /// a successful CAInit and after CAClose, and in that state each method fails inside its
        /// own try block and returns its failure value.
        /// </summary>
        private object oSeccom = null;

        /// <summary>
        /// Constant identifier this adapter reports; it does not depend on the value passed to
        /// CAInit.
        /// </summary>
        public override int CAType()
        {
            return 121;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the COM object was created and 0 when creation threw; the parameter does
        /// not affect the outcome.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID without throwOnError still returns a type for an unregistered
                // class, so a missing component shows up as an exception from CreateInstance,
                // which the catch below logs.
                Type o = Type.GetTypeFromCLSID(new Guid("C37CDE1D-22AB-4bad-A4F5-D3C6ED2AA0F1"));
                oSeccom = Activator.CreateInstance(o);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference; later calls fail until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            oSeccom = null;
        }

        /// <summary>
        /// Returns 1 for any arguments and keeps no certificate state; the certificate is found
        /// again through GetCertID on each later call.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书初始化异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the device's user list and extracts the container name that the signing, export
        /// and decryption calls need. Only the first entry is used: the text before the first
        /// "&amp;&amp;&amp;", then whatever follows the first "||" inside it. Example:
        /// "alias||box1&amp;&amp;&amp;alias2||box2&amp;&amp;&amp;" gives left = "alias||box1", j =
        /// 5, result "box1". Any exception, including a null COM object, is shown through ShowLog
        /// and yields "". Unlike the other methods, this one does not use WriteLog.
        /// </summary>
        public string GetCertID()
        {
            string strContainerName = "";
            try
            {

                if (string.IsNullOrEmpty(strContainerName))
                {
                    // The ToString call on the result throws if the COM call returns null; the
                    // catch then turns that into "".
                    string strContainerName1 = oSeccom.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod,
                       null, oSeccom, new object[] { }).ToString();

                    ShowLog("strContainerName1：" + strContainerName1);

                    // If "&&&" is absent, i is -1, Substring(0, -1) throws
                    // ArgumentOutOfRangeException, and the method returns "".
                    int i = strContainerName1.IndexOf("&&&");
                    string left = strContainerName1.Substring(0, i);
                    int j = left.IndexOf("||");

                    // If "||" is absent, j is -1, so this takes left from index 1 and drops its
                    // first character instead of failing.
                    strContainerName = left.Substring(j + 2, left.Length - j - 2);
                }

                return strContainerName;
            }
            catch (Exception ex)
            {
                ShowLog("出错了：" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Three device calls per invocation: the user list in GetCertID, the certificate export,
        /// and the field query. The field query uses info code 2.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object oCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID() });

                // An empty export means no usable certificate, so the field query is skipped and
                // "" is returned. A null export would throw here and land in the catch instead.
                if (oCert.ToString() == "")
                {
                    return "";
                }

                return oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { oCert, 2 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same export-then-query sequence as GetCertSN, but reads info code 17.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object oCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID() });

                if (oCert.ToString() == "")
                {
                    return "";
                }

                return oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { oCert, 17 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads info code 12 and reformats it, assuming its first eight characters are four year
        /// digits, two month digits and two day digits.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object oCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID() });

                if (oCert.ToString() == "")
                {
                    return "";
                }

                object o = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { oCert, 12 });
                // Example: "YYYYMMDDhhmmss" becomes "YYYY-MM-DD". A value shorter than eight
                // characters makes Substring throw, and the method returns "".
                string year = o.ToString().Substring(0, 4);
                string month = o.ToString().Substring(4, 2);
                string date = o.ToString().Substring(6, 2);

                return year + "-" + month + "-" + date;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads info code 34 from the exported certificate. Unlike the sibling getters, it has no
        /// empty-export check, so an empty certificate goes straight into the field query.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                object oCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod,
                                    null, oSeccom, new object[] { GetCertID() });

                return oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod,
                null, oSeccom, new object[] { oCert, 34 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the exported signing certificate as text, as the device provides it.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID() }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with the container found by GetCertID. The COM call receives only the
        /// container name and the data, so nDigest has no effect on the result.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod,
                   null, oSeccom, new object[] { GetCertID(), strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA签名异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies with the certificate, original data and signature in the order the COM method
        /// takes them. "1" means the device reported a valid signature. An invalid signature and
        /// any exception both give "0", so callers cannot tell them apart.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,  string strAddress, short intPort , short intSerVerify)
        {
            try
            {
                // Convert.ToBoolean must be able to read the COM result: it accepts numeric and
                // boolean values, and for strings only "True" or "False". Any other form throws
                // and becomes "0" through the catch.
                bool signatureValid = Convert.ToBoolean(oSeccom.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { strCer, strOrgData, StrDs }));

                if (signatureValid)
                {
                    return "1";
                }

                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA验签异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" for every input without contacting anything.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Exports the exchange (encryption) certificate rather than the signing certificate used
        /// by GetCertConext.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID() }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData either to a certificate file on disk or to the device's own exchange
        /// certificate. The file branch is taken only when the file exists; a null or empty path
        /// makes File.Exists return false, so the device branch runs.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath) == true)
            {
                ShowLog("\tJSSZCA使用软证书加密");
                // This read and the string cleanup sit outside the try, so an I/O error here
                // propagates to the caller instead of returning "".
                string strHeartBleatCert = File.ReadAllText(strCertPath);
                // The PEM armor lines and CR/LF characters are stripped so that only the base64
                // body is passed to SOF_EncryptData. Other whitespace, such as spaces or tabs, is
                // left in place.
                strHeartBleatCert = strHeartBleatCert.Replace("-----BEGIN CERTIFICATE-----", "");
                strHeartBleatCert = strHeartBleatCert.Replace("-----END CERTIFICATE-----", "");
                strHeartBleatCert = strHeartBleatCert.Replace("\r", "");
                strHeartBleatCert = strHeartBleatCert.Replace("\n", "");
                try
                {
                    return oSeccom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod,
                       null, oSeccom, new object[] { strHeartBleatCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJSSZCA使用CA锁加密");

                try
                {
                    // The device branch encrypts to the exchange certificate read from the device.
                    // The same certificate's private key on the device is what GetDecryptSK uses.
                    object oCert = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod,
                                       null, oSeccom, new object[] { GetCertID() });

                    return oSeccom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod,
                         null, oSeccom, new object[] { oCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSZCA读Key加密异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Decrypts with the container found by GetCertID; the data must have been encrypted to
        /// that container's exchange certificate.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod,
                    null, oSeccom, new object[] { GetCertID(), strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSZCA数据解密异常：" + ex.Message + Environment.NewLine + "JSSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds browser script that repeats the server-side device calls against the page objects
        /// emitted by EpClientObj (ids oSeccom and JSAx). The script expects $$, ThrowEx and an
        /// EpCaObj constructor to exist in the page. Both branches define the same set of
        /// functions. In the branch taken when UseCustomLayOut is false, several getters also write
        /// their result into page fields whose ids start with the [PID] token.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder jsText = new StringBuilder();

            if (UseCustomLayOut) {
                jsText.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                jsText.AppendLine("var CertID = '';var EnCertID = ''; ");

                // Client copy of the C# GetCertID parsing: the same "&&&" and "||" split, with the
                // same first-entry result. It assigns strContainerName without var, so the value
                // also lands in a page-global variable.
                jsText.AppendLine("function GetCertID() {"
                                    + "try{var strContainerName1=$$('oSeccom').SOF_GetUserList();"
                                    + "var i=strContainerName1.indexOf('&&&');"
                                    + "var left=strContainerName1.substring(0,i);"
                                    + "var right = strContainerName1.substring(i + 3, strContainerName1.length);"
                                    + "var j = left.indexOf('||');"
                                    + "var name = left.substring(0, j);"
                                    + "return strContainerName=left.substring(j+2,left.length);"
                                    + "}catch(ex){ThrowEx('读取锁信息出错！');}}");

                // On an empty certificate this only alerts and still goes on to query info code 2,
                // unlike the C# method, which returns early.
                jsText.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {"
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());"
                                    + "if(strCert==''){alert('获取用户证书错误！')} "
                                    + "return $$('oSeccom').SOF_GetCertInfo(strCert,2);"
                                    + "}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                                    + "return $$('oSeccom').SOF_GetCertInfo(strCert, 17);"
                                    + "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.SignCert = function () {"
                                    + "try{ "
                                    + "return $$('oSeccom').SOF_ExportUserCert(GetCertID());"
                                    + "}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                // Reads through SOF_GetCertInfoByOidEx with the certificate alone. No C# method in
                // this class matches this call.
                jsText.AppendLine("EpCaObj.prototype.Organization = function () { "
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());"
                                    + "if(strCert==''){alert('获取用户证书错误！')} "
                                    + "return $$('oSeccom').SOF_GetCertInfoByOidEx(strCert);"
                                    + "}catch(ex){ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.EncCert = function(){"
                                    + "try{ "
                                    + "return $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());"
                                    + "}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                // Reads serial 4 from the JSAx object, not from oSeccom. In this branch no license
                // call is made first.
                jsText.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
                                    + "try{ "
                                    + "return $$('JSAx').ReadSerial(4); "
                                    + "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                // Passes the container name, not the exported certificate, together with the
                // subject key identifier OID 2.5.29.14.
                jsText.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
                                    + "try{ "
                                    + "return $$('oSeccom').SOF_GetCertInfoByOid(GetCertID(), '2.5.29.14');"
                                    + "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.QianZhangInfo =function (xh) {"
                                    + "try{ "
                                    + "return $$('JSAx').ReadSealInfo(); "
                                    + "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
                                    + "try{"
                        + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                        + "var vardate =$$('oSeccom').SOF_GetCertInfo(strCert, 12);"
                        + "var year = vardate.substring(0,4);"
                        + "var month = vardate.substring(4,6);"
                        + "var date =vardate.substring(6,8); "
                        + "return year+'-'+month+'-'+date; "
                + "}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
                                    + "try{ "
                                    + "return $$('oSeccom').SOF_SignData(GetCertID(),OrgData); "
                                    + "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // The loose == comparison with '1' turns the device result into a JavaScript
                // boolean, while the C# DataVerify returns the strings "1" and "0".
                jsText.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
                                    + "try{"
                                    + "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';"
                                    + "}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // File signing signs the hash produced by the iWebOA object, not the file's
                // contents. VerifyFile must hash the file the same way before it can verify. This
                // function returns the signature.
                jsText.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {"
                                    + "try{ "
                                    + "var hashValue = $$('iWebOA').HashFile(FilePath);"
                                    + "return $$('oSeccom').SOF_SignData(GetCertID(),hashValue);"
                                    + "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                jsText.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {"
                                    + "try{"
                                    + "var hashValue = $$('iWebOA').HashFile(FilePath);"
                                    + "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';"
                                    + "}catch(ex){ThrowEx('文件验签出现异常!');}}");

                jsText.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {"
                                    + "try{"
                                    + "var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());"
                                    + "return $$('oSeccom').SOF_EncryptData(certContent,OrgData);"
                                    + "}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // An empty result alerts and falls through without a return, so the caller
                // receives undefined.
                jsText.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {"
                                    + "try{ "
                                    + "var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); "
                                    + "if(rtn=='') {alert('解密失败！！！');} else return rtn;"
                                    + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                jsText.AppendLine("EpCaObj.prototype.Bfjg = function () { "
                        + "try{ "
                        + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                        + "return $$('oSeccom').SOF_GetCertInfo(strCert, 34);"
                        + "}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                // Returns 1 only when SOF_Login returns a value loosely equal to true, and 0
                // otherwise; exceptions go to ThrowEx. The server-side CheckUserPin does not reach
                // the device.
                jsText.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { "
                                   + "try{ "
                                   + "var rtn = $$('oSeccom').SOF_Login(GetCertID(),pwd);"
                                   + "if(rtn == true){return 1;}else{return 0;}"
                                   + "}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else {
                // The non-custom layout starts with the same initializer and container parsing as
                // the branch above.
                jsText.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                jsText.AppendLine("var CertID = '';var EnCertID = ''; ");

                jsText.AppendLine("function GetCertID() {"
                                    + "try{var strContainerName1=$$('oSeccom').SOF_GetUserList();"
                                    + "var i=strContainerName1.indexOf('&&&');"
                                    + "var left=strContainerName1.substring(0,i);"
                                    + "var right = strContainerName1.substring(i + 3, strContainerName1.length);"
                                    + "var j = left.indexOf('||');"
                                    + "var name = left.substring(0, j);"
                                    + "return strContainerName=left.substring(j+2,left.length);"
                                    + "}catch(ex){ThrowEx('读取锁信息出错！');}}");

                // Besides returning the serial, this stores it in the [PID]SN field. The CN,
                // PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ and signing getters below do the
                // same with their own fields.
                jsText.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {"
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());"
                                    + "if(strCert==''){alert('获取用户证书错误！')} "
                                    + "var rtn = $$('oSeccom').SOF_GetCertInfo(strCert,2); "
                                    + "$$('[PID]SN').value=rtn;"
                                    + " return rtn;"
                                    + "}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                                    + "var rtn = $$('oSeccom').SOF_GetCertInfo(strCert, 17); "
                                    + "$$('[PID]CN').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.SignCert = function () {"
                                    + "try{ "
                                    + "var rtn = $$('oSeccom').SOF_ExportUserCert(GetCertID());"//证书内容
                                    + "$$('[PID]PublicKey').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.Organization = function () { "
                                    + "try{ "
                                    + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());"
                                    + "if(strCert==''){alert('获取用户证书错误！')} "
                                    + "return $$('oSeccom').SOF_GetCertInfoByOidEx(strCert);"//证书中组织机构代码
                                    + "}catch(ex){ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.EncCert = function(){"
                                    + "try{ "
                                    + "var rtn = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID()); "//证书加密证书
                                    + "$$('[PID]EPublicKey').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                // First registers the license string with JSAx, then reads serial 4. If either
                // step throws, it reads again without registering, and only an error in that
                // second read reaches ThrowEx.
                jsText.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
                                    + "try{ "
                                    + "var rtn = '';"
                                    + "try{$$('JSAx').XSAddAboutLicense('YOUR_XS_LICENSE_KEY');rtn = $$('JSAx').ReadSerial(4);}catch(ex){ rtn = $$('JSAx').ReadSerial(4);} "
                                    + "$$('[PID]DeviceNum').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
                                    + "try{ "
                                    + "var rtn = $$('oSeccom').SOF_GetCertInfoByOid(GetCertID(), '2.5.29.14'); "//证书中密钥标识 
                                    + "$$('[PID]CK').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                // Same register-then-retry pattern as DeviceNum, applied to ReadSealInfo.
                jsText.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
                                    + "try{ "
                                    + "var rtn = '';"
                                    + "try{$$('JSAx').XSAddAboutLicense('YOUR_XS_LICENSE_KEY');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}"
                                    + "$$('[PID]QZ').value=rtn; "
                                    + "return rtn;"
                                    + "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
                                    + "try{"
                        + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                        + "var vardate =$$('oSeccom').SOF_GetCertInfo(strCert, 12);"
                        + "var year = vardate.substring(0,4);"
                        + "var month = vardate.substring(4,6);"
                        + "var date =vardate.substring(6,8); "
                        + "var rtn = year+'-'+month+'-'+date; "
                        + "$$('[PID]YXQ').value=rtn; "
                        + "return rtn;"
                + "}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                // Writes the original data to [PID]OrgData before signing and the signature to
                // [PID]DS after. If signing throws, OrgData is already filled in while DS is not.
                jsText.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
                                    + "try{ "
                                    + "$$('[PID]OrgData').value=OrgData;"
                                    + " var rtn = $$('oSeccom').SOF_SignData(GetCertID(),OrgData);"
                                    + "$$('[PID]DS').value=rtn; "
                                    + "return rtn; "
                                    + "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                jsText.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
                                    + "try{"
                                    + "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';"
                                    + "}catch(ex){ThrowEx('数据验签出现异常!');}}");

                jsText.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {"
                                    + "try{ "
                                    + "var hashValue = $$('iWebOA').HashFile(FilePath);"
                                    + "return $$('oSeccom').SOF_SignData(GetCertID(),hashValue);"
                                    + "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                jsText.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {"
                                    + "try{"
                                    + "var hashValue = $$('iWebOA').HashFile(FilePath);"
                                    + "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';"
                                    + "}catch(ex){ThrowEx('文件验签出现异常!');}}");

                jsText.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {"
                                    + "try{"
                                    + "var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());"
                                    + "return $$('oSeccom').SOF_EncryptData(certContent,OrgData);"
                                    + "}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {"
                                    + "try{ "
                                    + "var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); "
                                    + "if(rtn=='') {alert('解密失败！！！');} else return rtn;"
                                    + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                jsText.AppendLine("EpCaObj.prototype.Bfjg = function () { "
                        + "try{ "
                        + "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); "
                        + "return $$('oSeccom').SOF_GetCertInfo(strCert, 34);"
                        + "}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                jsText.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { "
                                   + "try{ "
                                   + "var rtn = $$('oSeccom').SOF_Login(GetCertID(),pwd);"
                                   + "if(rtn == true){return 1;}else{return 0;}"
                                   + "}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return jsText;
        }

        /// <summary>
        /// Emits zero-sized object tags for the two client components. The oSeccom tag uses the
        /// same CLSID that CAInit instantiates on the server, and both ids must match the $$
        /// lookups in the generated script.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder txt = new StringBuilder();
            txt.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx'></object>");
            txt.AppendLine("<object classid='clsid:C37CDE1D-22AB-4bad-A4F5-D3C6ED2AA0F1' height='0' width='0' id='oSeccom'></object>");
            return txt;
        }

        /// <summary>
        /// This adapter supplies no client package name and no extra script for EpClientJS4JS.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Fixed values that do not depend on the device or on the arguments: "2" here, 2 from
        /// CheckUserPin for any password, and 1 from GetCerType.
        /// </summary>
        public override string ZhengShuType() 
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd) {
            return 2;
        }

        public override int GetCerType() {
            return 1;
        }

        /// <summary>
        /// Returns a new dictionary on each call, holding a fixed sample: the original data, a
        /// base64 certificate and a base64 signature value, under Chinese labels for those three
        /// items. Callers may change the dictionary without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dl = new Dictionary<string, string>();
            dl.Add("数据原文", "MQ==");
            dl.Add("数据公钥", "MIID4zCCA0ygAwIBAgIPBwACIBcHBxEAAAAIFodkMA0GCSqGSIb3DQEBBQUAMIIBJDENMAsGA1UEBh4EAEMATjEbMBkGA1UECB4SAEcAdQBhAG4AZwBkAG8AbgBnMRswGQYDVQQHHhIARwB1AGEAbgBnAHoAaABvAHUxPTA7BgNVBAoeNABHAEQAQwBBACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkxRzBFBgNVBAsePgBHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MVEwTwYDVQQDHkgARwBEAEMAQQAgAEcAdQBhAG4AZwBkAG8AbgBnACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkwHhcNMTcwNzA2MTYwMDAwWhcNMTgwMTA2MTYwMDAwWjCBijENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZef13eXgIxITAfBgNVBAoeGILPXd6R0Wg8Y+FZRwBSAFMAQW1Li9UANTERMA8GA1UECx4IAEcARABDAEExITAfBgNVBAMeGILPXd6R0Wg8Y+FZRwBSAFMAQW1Li9UANTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAnYbcyDqZ44neP8nG9DdEykbjJzUhzVpUBZZk9g1Hrqjkda2/hC0Qq50xLShYmJljm8GroDg406X9FMCVHXlN388vYrblOsrSix4o+XzYVK4596Qd0TQXabYjhBoPwTZTHSBKotXCtaNpF0iqn/LasC8xLx9gJZYCQIea0mkHJTsCAwEAAaOBrTCBqjAfBgNVHSMEGDAWgBR3QwkQ9xWLOrAR0kx7B5QE8BRURjAdBgNVHQ4EFgQU1rwY4dWcu7/SZrCqdpFHqQRElTswCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMTcwNzA3MDA1MCQGBipWCweBfwQaDBjkvZvlsbHlhazlhbHotYTmupDmtYvor5UwHQYFKlYVAQMEFAwSMDA3MDIyMDE3MDcwNzQxNTY1MA0GCSqGSIb3DQEBBQUAA4GBAFHuAfgyfP6D9r9fl1qVbv0sCWaqfdH/FjQmpPHdaK48FZvwy7Lh1Mh9pbHLNYJQ0diJW4RLROju88fn46ztCX1/rgWLRwJCkLEL1mLEAAzwCXQComQI6RDzAVWj+4zJUIp0l6DPjCljaYG3NB9/tSumxybQ2bFyIAnxuvwE6GSV");
            dl.Add("数据签名值", "MIIGCAYJKoZIhvcNAQcCoIIF+TCCBfUCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIID5zCCA+MwggNMoAMCAQICDwcAAiAXBwcRAAAACBaHZDANBgkqhkiG9w0BAQUFADCCASQxDTALBgNVBAYeBABDAE4xGzAZBgNVBAgeEgBHAHUAYQBuAGcAZABvAG4AZzEbMBkGA1UEBx4SAEcAdQBhAG4AZwB6AGgAbwB1MT0wOwYDVQQKHjQARwBEAEMAQQAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MUcwRQYDVQQLHj4ARwB1AGEAbgBnAGQAbwBuAGcAIABDAGUAcgB0AGkAZgBpAGMAYQB0AGUAIABBAHUAdABoAG8AcgBpAHQAeTFRME8GA1UEAx5IAEcARABDAEEAIABHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MB4XDTE3MDcwNjE2MDAwMFoXDTE4MDEwNjE2MDAwMFowgYoxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBl5/Thx3ATEPMA0GA1UEBx4GXn9d3l4CMSEwHwYDVQQKHhiCz13ekdFoPGPhWUcAUgBTAEFtS4vVADUxETAPBgNVBAseCABHAEQAQwBBMSEwHwYDVQQDHhiCz13ekdFoPGPhWUcAUgBTAEFtS4vVADUwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAJ2G3Mg6meOJ3j/JxvQ3RMpG4yc1Ic1aVAWWZPYNR66o5HWtv4QtEKudMS0oWJiZY5vBq6A4ONOl/RTAlR15Td/PL2K25TrK0oseKPl82FSuOfekHdE0F2m2I4QaD8E2Ux0gSqLVwrWjaRdIqp/y2rAvMS8fYCWWAkCHmtJpByU7AgMBAAGjga0wgaowHwYDVR0jBBgwFoAUd0MJEPcVizqwEdJMeweUBPAUVEYwHQYDVR0OBBYEFNa8GOHVnLu/0mawqnaRR6kERJU7MAsGA1UdDwQEAwIGwDAWBgUqVgsHAwQNEwsyMDE3MDcwNzAwNTAkBgYqVgsHgX8EGgwY5L2b5bGx5YWs5YWx6LWE5rqQ5rWL6K+VMB0GBSpWFQEDBBQMEjAwNzAyMjAxNzA3MDc0MTU2NTANBgkqhkiG9w0BAQUFAAOBgQBR7gH4Mnz+g/a/X5dalW79LAlmqn3R/xY0JqTx3WiuPBWb8Muy4dTIfaWxyzWCUNHYiVuES0To7vPH5+Os7Ql9f64Fi0cCQpCxC9ZixAAM8Al0AqJkCOkQ8wFVo/uMyVCKdJegz4wpY2mBtzQff7Urpscm0NmxciAJ8br8BOhklTGCAeEwggHdAgEBMIIBOTCCASQxDTALBgNVBAYeBABDAE4xGzAZBgNVBAgeEgBHAHUAYQBuAGcAZABvAG4AZzEbMBkGA1UEBx4SAEcAdQBhAG4AZwB6AGgAbwB1MT0wOwYDVQQKHjQARwBEAEMAQQAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MUcwRQYDVQQLHj4ARwB1AGEAbgBnAGQAbwBuAGcAIABDAGUAcgB0AGkAZgBpAGMAYQB0AGUAIABBAHUAdABoAG8AcgBpAHQAeTFRME8GA1UEAx5IAEcARABDAEEAIABHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5Ag8HAAIgFwcHEQAAAAgWh2QwCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgDkHWKfYSLk+og/L3ZF4Z0aRIG9eYDmcfenxmvsQ5SKwg/qalHx27HHQrfUudhBZAJLAKKPLg6Ly1peGBDK6YozgWdIK3kJRdoGAbG5roJWmk5EwG66IKlfbhTrWaPwese1oiM93CzBGqMEXky+VinGTWsctmlNWYQ9AX54D2yD6");

            return dl;
        }
    }
}
