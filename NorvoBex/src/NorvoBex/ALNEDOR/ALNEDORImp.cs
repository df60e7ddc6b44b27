/*
 * Drives a certificate COM component, created from a fixed class id, through late-bound reflection
 * calls to read certificates, sign, verify, encrypt and decrypt. It also emits the matching page
 * markup and script for the browser side. CAInit must run first to create the component. Most
 * certificate operations then call GetCertID, which picks an id from the component's user list and
 * logs in, and they export the signing or exchange certificate once into fields that later calls
 * reuse. certId, signCert and encCert are shared by all these methods; they are filled lazily and
 * CAClose does not reset them. Most public methods catch failures, log them, and return an empty
 * string or a fixed status code instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
namespace NorvoBex.ALNEDOR
{
    /// <summary>
    /// Each instance holds its own component reference and certificate cache, so two instances
    /// select, log in and export independently.
    /// </summary>
    internal class ALNEDORImp : CommonCA
    {
        #region 私有变量
        /// <summary>
        /// Late-bound component instance. It is null until CAInit or DataVerifyOnServer creates it,
        /// and null again after CAClose; calling GetType() on null then throws
        /// NullReferenceException, which the calling method's catch block logs.
        /// </summary>
        object XTXAPP;
        /// <summary>
        /// Base64 signing certificate exported from the token. An empty value means it has not been
        /// exported yet, which the certificate getters test before calling InitSignCer.
        /// </summary>
        string signCert = "";
        /// <summary>
        /// Base64 exchange (encryption) certificate. It is filled by InitEncCer on first use from
        /// GetCertEncrypt or from the token branch of GetEncryptSK.
        /// </summary>
        string encCert = "";
        /// <summary>
        /// Id last taken from the user list by GetCertID. SignData and GetDecryptSK reuse it once
        /// it is non-empty, while InitSignCer and InitEncCer parse the list and log in again on
        /// every call.
        /// </summary>
        string certId = "";
        /// <summary>
        /// GetProgID hands out this same array instance each time, so a caller that edits it
        /// changes what later callers receive.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };
        #endregion
        #region 基本
        public override int CAType()
        {
            // Fixed type code reported for this implementation; the value is not interpreted
            // anywhere in this class.
            return 284;
        }
        public override Int32 CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID returns a type even for an unregistered class. In that case
                // CreateInstance throws a COMException, which the catch turns into a logged 0.
                Type t = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // Drops only the component reference; the cached id and certificates stay set, so
            // GetCertConext and GetCertEncrypt can still return them without a component.
            XTXAPP = null;
        }
        public string GetCertID()
        {
            // The loop below expects the list as entries of the form name||id, each followed by
            // the three-character terminator &&&.
            string strUserList = XTXAPP.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { }).ToString();
            string UserDateType = "";
            // Example: "A||id1&&&移动证书||id2&&&" gives i=5, name "A" and certId "id1", then leaves
            // "移动证书||id2&&&". There i=9, certId becomes "id2" and the name matches, so the loop
            // breaks.
            while (true)
            {
                int i = strUserList.IndexOf("&&&");
                // A value of -1 (no terminator left) and a value of 0 (text starts with a
                // terminator) both stop the loop; an empty list therefore leaves certId at its
                // previous value.
                if (i <= 0)
                {
                    break;
                }
                string strOneUser = strUserList.Substring(0, i);
                // An entry without "||" makes IndexOf return -1, so Substring throws
                // ArgumentOutOfRangeException, which propagates to whoever called GetCertID.
                string UserName = strOneUser.Substring(0, strOneUser.IndexOf("||"));

                int buf = strOneUser.IndexOf("||") + 2;
                // The id is everything after the first "||" up to the terminator.
                certId = strOneUser.Substring(buf, strOneUser.Length - buf);
                UserDateType = UserName;

                buf = strUserList.Length;
                i = i + 3;
                // Skips the entry plus its three-character terminator; buf - i is exactly the
                // length that remains.
                strUserList = strUserList.Substring(i, buf - i);
                // Stops at the first entry with this exact name. If none matches, the loop
                // consumes the whole list and certId ends as the last entry's id.
                if (UserDateType == "移动证书")
                {
                    break;
                }
            }
            // Logs in with the chosen id on every call, and exceptions from the component
            // propagate out unhandled.
            XTXAPP.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, "<APP_ID_PLACEHOLDER>" });
            return certId;
        }
        /// <summary>
        /// 将签名证书赋值给signCert
        /// </summary>
        public void InitSignCer()
        {
            // Runs the selection and login first, so the exported certificate belongs to the id
            // chosen just now.
            GetCertID();
            signCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId }).ToString();
        }
        /// <summary>
        /// 将加密证书赋值给encCert
        /// </summary>
        public void InitEncCer()
        {
            GetCertID();
            // Same sequence as InitSignCer, but exports the exchange certificate used for
            // encryption.
            encCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId }).ToString();
        }
        #endregion
        #region 证书
        public override Int32 CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success without using its arguments or the component; certificates are
                // exported later, on demand, by the getters.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书初始化异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // The export happens once; later calls reuse signCert until the instance is
                // discarded.
                if (signCert == "") { InitSignCer(); }
                // Returns the component's text for info item 2 unchanged; any failure, including a
                // failed login or export, becomes "".
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == "") { InitSignCer(); }
                // Same lazy export as GetCertSN, but reads info item 17.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 17 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == "") { InitSignCer(); }
                string sztmp = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 12 }).ToString();
                // Expects at least 14 digits in the form yyyyMMddHHmmss; for example,
                // "20250102030405" becomes "2025-01-02 03:04:05". Shorter text throws inside
                // Substring and yields "".
                DateTime dt = Convert.ToDateTime(sztmp.Substring(0, 4) + "-" + sztmp.Substring(4, 2) + "-" + sztmp.Substring(6, 2) + " " + sztmp.Substring(8, 2) + ":" + sztmp.Substring(10, 2) + ":" + sztmp.Substring(12, 2));
                // DateTime.ToString() uses the current culture, so the returned text format
                // depends on the machine's locale.
                return dt.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signCert == "") { InitSignCer(); }
                // Reads info item 34 from the signing certificate.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 34 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertSubject()
        {
            try
            {
                // Returns "" on every call and never reaches the component.
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA驱动获取证书主题信息异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        // 在封装层，Base64:
        //证书公钥
        public override string GetCertConext()
        {
            try
            {
                if (signCert == "") { InitSignCer(); }
                // Returns the cached Base64 text as-is; it is only read from the token when still
                // empty.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 签名+验签
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects and logs in only when no id is cached yet; later signatures reuse that
                // id without logging in again.
                if (certId == "") { certId = GetCertID(); }
                // Signs strData with the token key for certId and returns the component's result
                // as text.
                return XTXAPP.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA签名异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component's result is converted to text and parsed by Convert.ToBoolean.
                // Text other than "True" or "False" throws FormatException, which yields "0".
                bool bRet = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCer, strOrgData, StrDs }).ToString());
                // Here "1" means the signature verified and "0" means it did not.
                if (bRet) return "1";
                else return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA验签异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other methods, this one creates the component itself when CAInit has
                // not run or CAClose cleared it.
                if (XTXAPP == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = Activator.CreateInstance(t);
                }

                bool bRet = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { Cer, OrgDate, Ds }).ToString());
                // The codes are the reverse of DataVerify: "0" means verified, and "1" means
                // rejected or an exception occurred.
                if (bRet) return "0";
                else return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA服务器验签异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        #endregion
        #region 加密解密
        // Base64:
        //证书公钥
        public override string GetCertEncrypt()
        {
            try
            {
                if (encCert == "") { InitEncCer(); }
                return encCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strEnc = "";

            #region 加密
            // A file at strCertPath selects software-certificate encryption; any other path,
            // including null or empty, uses the exchange certificate from the token.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tMYNCA使用软证书加密");
                    // Removes the PEM header and footer lines to leave the bare Base64 body.
                    string EncCer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    EncCer = EncCer.Replace("\r", "");
                    // Removing "\r" and "\n" separately also covers files with Unix or old Mac
                    // line endings.
                    EncCer = EncCer.Replace("\n", "");
                    strEnc = XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { EncCer, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "MYNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                    strEnc = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tMYNCA使用CA锁加密");
                    // Exports the exchange certificate once, which also selects the token
                    // certificate and logs in.
                    if (encCert == "") { InitEncCer(); }
                    strEnc = XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { encCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "MYNCA读Key加密异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                    strEnc = "";
                }
            }
            #endregion

            // Either branch returns "" after a logged failure.
            return strEnc;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                try
                {
                    if (certId == "") { certId = GetCertID(); }
                    // Decrypts with the private key on the token for the selected id.
                    return XTXAPP.GetType().InvokeMember("SOF_PriKeyDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, strData }).ToString();
                }
                catch (Exception)
                {
                    // An inner failure returns "" with no log entry.
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA数据解密异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region JS
        /// <summary>
        /// 生成js业务代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script that repeats the server-side flow in the browser: the same global id
            // and certificate caches, the same list parsing, and the same info item codes.
            StringBuilder js = new StringBuilder();

            //初始化相关：
            js.AppendLine("var certId = '';var signCert = ''; var encCert = '';");//【获取属性时会用到】

            // date2str pads M, d, h, m and s to two digits when the token is two letters long, and
            // keeps the last n digits of the year for an n-letter y run. For example, 2025-01-02
            // 03:04:05 with "yyyy年MM月dd日 hh时mm分ss秒" gives "2025年01月02日 03时04分05秒".
            js.AppendLine("function date2str(x,y) {var z = {M:x.getMonth()+1,d:x.getDate(),h:x.getHours(),m:x.getMinutes(),s:x.getSeconds()}; y = y.replace(/(M+|d+|h+|m+|s+)/g,function(v) {return ((v.length>1?\"0\":\"\")+eval('z.'+v.slice(-1))).slice(-2)});return y.replace(/(y+)/g,function(v) {return x.getFullYear().toString().slice(-v.length)});}");

            //证书选择模式
            js.AppendLine("function GetCertID() {try{ var strUserList= $$('xtxsync').SOF_GetUserList(); var strCertID =''; while (true) { var i = strUserList.indexOf(\"&&&\"); if (i <= 0 ) { break; } var strOneUser = strUserList.substring(0, i); var strName = strOneUser.substring(0, strOneUser.indexOf(\"||\")); strCertID = strOneUser.substring(strOneUser.indexOf(\"||\") + 2, strOneUser.length); var len = strUserList.length; strUserList = strUserList.substring(i + 3, len); if(strName == '移动证书'){ break; }} return strCertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            // InitClientCert fills the script's global certId from the user list and logs in.
            // SignData and Decrypt read that global, so InitClientCert has to run before them.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ certId = GetCertID(); var rtn = $$('xtxsync').SOF_Login(certId, '<APP_ID_PLACEHOLDER>'); if(rtn) return true; else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //初始化签名证书信息：
            js.AppendLine("function InitSignCer(){ try{ signCert = $$('xtxsync').SOF_ExportUserCert(certId); }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            //初始化加密证书：
            js.AppendLine("function InitEncCer(){ try{ encCert = $$('xtxsync').SOF_ExportExChangeUserCert(certId); }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Each getter exports the signing certificate on first use, writes its result into a
            // page field, and returns the result.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 17); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Returns the Base64 signing certificate and copies it into the PublicKey field.
            js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(signCert == '')InitSignCer(); $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(encCert == '')InitEncCer(); $$('[PID]EPublicKey').value=encCert; return encCert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Reads info item 57 from the signing certificate; ClientOrganizationID below reads
            // the same item.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 57); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //读取使用者密钥标识符
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(encCert, 62); $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //读取有效期：
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 12); var date = new Date(rtn.substr(0,4), rtn.substr(4,2) - 1, rtn.substr(6,2), rtn.substr(8,2), rtn.substr(10,2), rtn.substr(12,2)); var rtnnew = date2str(date, \"yyyy年MM月dd日 hh时mm分ss秒\"); $$('[PID]YXQ').value=rtnnew; return rtnnew;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Uses the second embedded object, PdfSealObj, rather than the certificate component.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('PdfSealObj').GetSealList(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in a page field before signing, then stores the signature
            // value.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('xtxsync').SOF_SignData(certId, OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns the component's verification result directly, without mapping it to a status
            // code.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('xtxsync').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //数据加解密：
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_PubKeyEncrypt(encCert, OrgData); return rtn; }catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Uses the global certId without any check, so an empty id is passed through as it
            // stands.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var rtn = $$('xtxsync').SOF_PriKeyDecrypt(certId, JiaMiData); return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Always returns 1 without calling the component.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Reads info item 34, matching the server-side GetCertDN.
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 34);  return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //表单中用到的国密专有字段：
            js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 57); return rtn;}catch(ex){ThrowEx('读取证书社会统一信用代码出现异常，请检查锁是否插好!');}}");
            // The caller receives the builder and can append more script before rendering it.
            return js;

        }
        /// <summary>
        /// 生成数据obj类型
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The two zero-sized objects supply the ids 'PdfSealObj' and 'xtxsync' that the
            // generated script looks up, so renaming one id requires changing the script too.
            html.AppendLine("<object classid='clsid:1A5F8EA9-5A10-47EF-81E7-DF7AD23955BC' height='0' width='0' id='PdfSealObj' ></object>");
            // Uses the same class id that CAInit passes to GetTypeFromCLSID.
            html.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='xtxsync' ></object>");
            return html;
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // No script is produced in this mode.
            return js;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed certificate type code returned as text.
            return "2";
        }
        #endregion

        public override string GetDeviceNum()
        {
            try
            {
                // Returns "" without consulting the token.
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Returns 0 without checking strPwd; the catch would return 2 but has nothing
                // inside the try that can throw.
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "MYNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        public override bool NeedRootCheck()
        {
            // Tells the caller to skip root certificate checking for this implementation.
            return false;
        }
        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            try
            {
                // Reports "1" without examining any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override Dictionary<String, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, holding three fixed Base64 values under text
            // labels, so callers may change their copy freely.
            return new Dictionary<String, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI="},
                {"数据签名值","AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U="}
            };
        }
    }
}
