/*
 * Adapts one certificate-key COM driver to the CommonCA interface, calling it only through
 * late-bound InvokeMember calls on GMCom. Server-side operations first run SZ_Login or
 * CheckUserPin. These take the first container from the driver's user list and cache its signing
 * and encryption certificates in fields. The certificate getters, encryption and decryption then
 * read those fields, so GMCom must exist (CAInit or a lazy creation) and a login pass must run
 * before the getters return anything useful. PINs are cached in the pin field, filled from the
 * registry through the helper tool or from a password dialog, and cleared after a failed login.
 * EpClientJS and EpClientObj emit the matching page markup and script, which repeat the same login
 * and certificate steps in the browser.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Alvorio.Ebpu.Api;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Win32;


namespace NorvoBex.SZZCCA
{
    class SZZCCAImp : CommonCA
    {
        private object GMCom;
        private object GMCom4Net;
        /// <summary>
        /// Holds the raw result of the latest driver call; each step overwrites it before checking
        /// it, so it carries nothing between methods.
        /// </summary>
        private object ret;
        private string containernametemp;
        /// <summary>
        /// Second "||" field of the first user-list entry, set by SZ_Login and CheckUserPin.
        /// Signing, decryption, device-info and PIN-retry calls all address this container.
        /// </summary>
        private string containername;
        private string indata;
        private string p7Sign;
        private string p1Sign;
        /// <summary>
        /// Base64 signing and encryption certificates exported from containername. They stay null
        /// until a login pass reaches the export steps, so the getters depend on an earlier
        /// CertInit, CheckUserPin or GetDeviceNum.
        /// </summary>
        private string sigCert;
        private string encCert;
        private string sEncCert;
        private string encData;

        #region "证书介质"
        
        /// <summary>
        /// 深证证书
        /// </summary>
        /// <returns>247</returns>
        public override int CAType()
        {
            return 247;
        }
        #endregion

        #region "加载驱动对象"

        public override string[] GetProgID()
        {
            // Returns the two ProgIDs held in ProgIDS; this list is separate from the class id
            // that CAInit instantiates.
            return ProgIDS;
        }

        /// <summary>
        /// 打开对应ca驱动
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same class id is repeated in CheckUserPin, GetDeviceNum and the object tag
                // in EpClientObj. Changing it here alone would make the server and the page create
                // different components.
                System.Guid clsid = new System.Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52");
                // A class id that is not registered surfaces as an exception from CreateInstance,
                // which the catch turns into a log entry and a return of 0.
                System.Type objType = System.Type.GetTypeFromCLSID(clsid);
                GMCom = System.Activator.CreateInstance(objType);
                
                return 1;
            }
            catch (Exception ee)
            {
                ShowLog("SZZCCA驱动初始化异常：" + ee.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + ee.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭驱动对象
        /// </summary>
        public override void CAClose()
        {
        }
        #endregion

        /// <summary>
        /// 切换为本方案，错误返回flase
        /// </summary>
        private bool SZ_Login(bool isNeedPwd)
        {
            // Configures the driver before enumeration; the string "0x100000" is the same value
            // the page script passes as 1048576. A nonzero result returns false without logging.
            ret = GMCom.GetType().InvokeMember("SOF_Config", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { 11, "0x100000" });
            // Convert.ToInt16 throws OverflowException for a code outside the Int16 range; that
            // exception leaves SZ_Login and reaches the public caller's catch.
            if (Convert.ToInt16(ret) != 0)
            {
                return false;
            }

            // SOF_GetUserList returns its data directly, and success is read separately through
            // SOF_GetLastError. This call-then-check pattern repeats after each export and after
            // SOF_Login.
            string szLs_ContainerNames = GMCom.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("枚举用户失败SOF_GetUserList:" + ret);
                return false;
            }
            // An empty list means no key is inserted or the key holds no certificate.
            if (szLs_ContainerNames == "")
            {
                ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                return false;
            }

            // Entries are separated by "&&&" and fields by "||", and only the first entry is used:
            // "A||C1&&&B||C2" gives the container "C1". An entry without a second field makes
            // ssConName[1] throw IndexOutOfRangeException, which propagates to the caller.
            string[] ss = szLs_ContainerNames.Split(new[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
            containernametemp = ss[0];
            string[] ssConName = containernametemp.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            containername = ssConName[1];

            sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret);
                return false;
            }

            encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret);
                return false;
            }

            // Only signing and decryption pass true. CertInit and GetDeviceNum pass false, so they
            // refresh the certificates without touching the PIN.
            if (isNeedPwd)
            {
                // A cached PIN is reused as is, and GetPinFromUser runs only when none is held. If
                // the PIN is still empty afterwards, or is the literal "undefined", false is
                // returned before SOF_Login is called.
                if (pin == "")
                {
                    GetPinFromUser();
                }
                if (pin == "" || pin == "undefined")
                {
                    return false;
                }

                //输入PIN
                GMCom.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { ssConName[1], pin });
                // SOF_Login was given ssConName[1], the same value as containername.
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                if (Convert.ToInt32(ret) != 0)
                {
                    // Clearing the cached PIN forces the next call to ask again instead of
                    // resending a rejected one. The remaining retry count is shown in a message
                    // box and false is returned.
                    pin = "";
                    short rtn = Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }));
                    MessageBox.Show("剩余密码重试次数 " + rtn);
                    return false;
                }
            }

            return true;
        }

        #region "证书操作"

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The parameters are not used and the Boolean result of SZ_Login is discarded. The
                // method therefore returns 1 whenever nothing throws, even when no key is present.
                // Only an exception, such as a null GMCom or a user-list entry without a container
                // field, yields 0.
                SZ_Login(false);
                return 1;
            }
            catch (Exception r1)
            {

                ShowLog("SZZCCA证书初始化异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return 0;
            }

        }

        public override string GetCertSN()
        {
            try
            {
                // Queries item 2 of the cached signing certificate, the same item the page's
                // ClientSignCertSN reads, so both sides report the same value.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 2 }).ToString();

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取序列号异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }

        }

        public override string GetCertUnitName()
        {

            try
            {
                // Item 50 of sigCert, matching the page's ClientSignCertCN.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 50 }).ToString();

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取单位名称异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {
                // Unlike the other getters, this one parses the cached encryption certificate
                // locally. The driver's text is converted to UTF8 bytes for X509Certificate2, and
                // NotAfter is formatted with the current culture. A parse failure is logged and
                // returns "".
                X509Certificate2 cert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(encCert));
                DateTime dt = cert.NotAfter;
                return dt.ToString();

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取证书有效期异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }

        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not consulted; every call returns item 34 of sigCert, the same item
                // the page's Bfjg reads.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 34 }).ToString();

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取证书颁发者异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书上下文
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate text, or null before any login pass has
                // exported it.
                return sigCert;
            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取签名证书公钥异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }
        }

        #endregion

        #region "数据加解密&&验签&&验签"

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Logs in with a PIN first, so this may show the password dialog or fail on a
                // wrong PIN, returning "".
                if (!SZ_Login(true))
                {
                    return "";
                }

                // nDigest is not used; the driver signs strData with the first container's key.
                return GMCom.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername, strData }).ToString();
            }
            catch (Exception r1)
            {
                // The failure log includes strData in full.
                ShowLog("SZZCCA签名异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace+ "签名原文：" + strData);
                return "";
            }

        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Argument order is certificate, original data, signature, matching the page's
                // VerifyData. Only these three parameters reach the driver, and no login is
                // needed.
                ret = GMCom.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { strCer, strOrgData, StrDs });
                // Convert.ToBoolean accepts a Boolean or numeric result (nonzero is true). A
                // result it cannot convert throws and ends as "0".
                if (Convert.ToBoolean(ret))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA验签异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值："+ StrDs);
                return "0";
            }

        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {

            try
            {
                // Returns "0" on every call without contacting any server.
                return "0";

            }
            catch (Exception r1)
            {

                WriteLog(LogLevel.Error, "SZZCCA服务器验签异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "1";
            }

        }

        /// <summary>
        /// 取得加密的证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached encryption certificate, or null if no login pass has exported
                // it.
                return encCert;

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA证书获取加密证书公钥异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取得加密的后密钥
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string sEncCert4JM = "";
            string sEncData;
            // An existing file at strCertPath selects the soft-certificate path. A missing file,
            // or a null or empty path, falls back to the encryption certificate exported from the
            // key.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSZZCCA使用软证书加密");
                try
                {
                    // Strips the PEM armour lines and every CR and LF so the driver receives a
                    // single base64 line. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAA==". Spaces and tabs are left in place.
                    sEncCert4JM = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    sEncCert4JM = sEncCert4JM.Replace("\r", "");
                    sEncCert4JM = sEncCert4JM.Replace("\n", "");

                    sEncData = GMCom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { sEncCert4JM, strData }).ToString();
                }
                catch (Exception r1)
                {
                    ShowLog("SZZCCA证书公钥加密异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                    // Failures are logged and returned as "" rather than thrown, on both paths.
                    sEncData = "";
                }

            }
            else
            {
                ShowLog("\tSZZCCA使用CA锁加密");
                try
                {
                    // No login happens here, so encCert must already have been set by an earlier
                    // login pass.
                    sEncData = GMCom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { encCert, strData }).ToString();

                }
                catch (Exception r1)
                {
                    ShowLog("SZZCCA读Key加密异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                    sEncData = "";
                }
            }
            return sEncData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Requires a verified PIN, like SignData.
                if (!SZ_Login(true))
                {
                    return "";
                }


                // Decrypts only with the first container, whereas the page script's Decrypt tries
                // every container in turn.
                return GMCom.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername, strData }).ToString();

            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA数据解密异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return "";
            }
        }
        #endregion

        public override StringBuilder EpClientJS()
        {
            StringBuilder res = new StringBuilder();
            string url = "";

            // Without an HTTP context the dialog URL stays empty. The Millisecond value (0–999)
            // varies the query string between calls.
            if (HttpContext.Current != null)
            {
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond;
            }

            // Page-level globals shared by every generated function: both certificates, the cached
            // tempPin, the chosen container and name, and list1, the last split user list, which
            // Decrypt walks.
            res.AppendLine("var sigcert = '';var enccert='';var tempPin='';"+
                           "var tempCertSN='';var uinfocontainer='';var uinfocn='';var list1;");

            // Script counterpart of SZ_Login: the same config value and list and error checks.
            // With type 1 it prompts for a PIN in a modal dialog only when no tempPin is cached.
            // Any thrown error makes it return false.
            res.AppendLine("function sz_login(type) {" +
                                    "try{" +
                                    "var rv = $$('GMCom').SOF_Config(11,1048576);" +
                                    "if(rv!=0){throw($$('GMCom').SOF_GetLastError());}" +
                                    "var sUserList = $$('GMCom').SOF_GetUserList();"+
                                    "if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}" +
                                    "sofGetUserList(sUserList);" +
                                    "if(type==1){" +
                                         "if(tempPin==''||tempPin==undefined) tempPin=window.showModalDialog('" + url + "'" + ", null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');" +
                                         "$$('GMCom').SOF_Login(uinfocontainer,tempPin);"+
                                         "if($$('GMCom').SOF_GetLastError()!=0)return false;" +
                                    "}"+
                                    "return true;" +
                                    "}catch(e){" +
                                    "return false;" +
                                    "}" +
                            "}");

            // Selects the first entry, as the server code does, and clears tempPin when the
            // selection changed. Because && binds tighter than ||, a container change alone also
            // clears it, so the first call (uinfocontainer still '') always resets the PIN.
            res.AppendLine("function sofGetUserList(sUserList){" +
                                "var uinfo_list = [];" +
                                "list1 = sUserList.split('&&&');" +
                                "var uinfo = {};" +
                                "if(list1[0].length > 0){" +
                                    "var list2 = list1[0].split('||');" +
                                    "if(uinfocn!=''&&list2[0]!=uinfocn||uinfocontainer!=list2[1]) tempPin='';" +
                                    "uinfocn=list2[0];" +
                                    "uinfocontainer = list2[1];" +
                                    "uinfo_list.push(uinfo);" +
                                "}" +
                       "}");
            // Ignores the result of sz_login(0) and exports the signing certificate from whatever
            // container was selected. Any exception is reported as a browser or driver problem.
            res.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  sz_login(0);" +
                "sigcert ="+
                "$$('GMCom').SOF_ExportUserCert(uinfocontainer);" +
                " return true; " +
                "}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ " +
                "var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); $$('[PID]SN').value=rtn;" +
                " return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ " +
                "var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,50);"+
                "$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Exports the signing certificate only when none is cached, then writes it to the
            // [PID]PublicKey field.
            res.AppendLine("EpCaObj.prototype.SignCert = function () {try{ " +
                "if(sigcert=='')sigcert = $$('GMCom').SOF_ExportUserCert(uinfocontainer);"+
                "var rtn = sigcert; $$('[PID]PublicKey').value=rtn;" +
                " return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            // Runs a PIN-less login only when no container has been chosen yet, and caches the
            // result in enccert for Encrypt and CertSubjectKeyID.
            res.AppendLine("EpCaObj.prototype.EncCert = function () {try{ " +
                "if(uinfocontainer=='')sz_login(0);"+
                "var rtn= $$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer);"+
                "enccert=rtn;$$('[PID]EPublicKey').value=rtn; return rtn;" +
                "}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Writes rtn to the field even when no container was found, in which case it is ''.
            // Item 520 is the same item GetDeviceNum requests.
            res.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';" +
                "if(uinfocontainer=='')sz_login(0);"+
                "if(uinfocontainer!='') rtn= $$('GMCom').SOF_GetDeviceInfo(uinfocontainer,520);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads enccert, so EncCert must have run first. The global regex removes every colon,
            // but replace(' ','') with a string pattern removes only the first space.
            res.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ " +
                            "var rtn= $$('GMCom').SOF_GetCertInfo(enccert,18).replace(/:/g,'');" +
                            "rtn = rtn.replace(' ','');$$('[PID]CK').value=rtn; return rtn;" +
                            "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Always clears the [PID]QZ field and returns '' without calling the driver.
            res.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                "$$('[PID]QZ').value='';return '';}");
            // Keeps the text after 'notafter' plus one separator character (8 letters + 1 = 9). If
            // the marker is missing, indexOf gives -1 and substring(8) returns the text from
            // position 8. Only the first space is removed.
            res.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ " +
                           "var rtn= $$('GMCom').SOF_GetCertInfo(sigcert,6);" +
                           "var strlen = rtn.length;" +
                           "var rtnindex = rtn.indexOf('notafter');" +
                           "rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn;}" +
                           "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The original data is written to [PID]OrgData before login, so that field is set even
            // when login fails and '' is returned.
            res.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{" +
                            "$$('[PID]OrgData').value=OrgData;" +
                            "if(!sz_login(1)) return '';" +
                            "var rtn= $$('GMCom').SOF_SignData(uinfocontainer, OrgData);" +
                            "$$('[PID]DS').value=rtn; return rtn;" +
                            "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                            "try{ return  $$('GMCom')" +
                            ".SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}" +
                            "catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Reuses a cached enccert and exports it only when it is empty; no PIN is involved.
            res.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{" +
                            "if(uinfocontainer=='')sz_login(0);" +
                            "if(!enccert)enccert=$$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer);"+
                            "return $$('GMCom').SOF_EncryptData(enccert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Tries each container in list1, from the last sz_login call, and stops at the first
            // non-empty result. If none succeeds, the last container's result is returned.
            res.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{" +
                            "var rtn ='';" +
                            "if(!sz_login(1)) return '';" +
                            "for(i=0;i<list1.length;i++){ " +
                               "rtn = $$('GMCom').SOF_DecryptData(list1[i].split('||')[1],JiaMiData);" +
                               "if(rtn !=''&&rtn !=undefined)break;"+
                           "}" +
                            "return rtn;"+
                            "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            res.AppendLine("EpCaObj.prototype.Bfjg = function () { " +
                            "try{ return $$('GMCom').SOF_GetCertInfo(sigcert,34);}" +
                            "catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password, otherwise the Boolean from sz_login4checkpin. A
            // rejected password clears tempPin so later calls prompt again.
            res.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{tempPin=pwd;var res=sz_login4checkpin(1);if(!res)tempPin='';return res;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Same steps as sz_login with type 1, except that it always logs in with tempPin and
            // never prompts.
            res.AppendLine("function sz_login4checkpin(type) {" +
                            "try{" +
                            "var rv = $$('GMCom').SOF_Config(11,1048576);" +
                            "if(rv!=0){throw($$('GMCom').SOF_GetLastError());}" +
                            "var sUserList = $$('GMCom').SOF_GetUserList();" +
                            "if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}" +
                            "sofGetUserList4checkpin(sUserList);" +
                            "$$('GMCom').SOF_Login(uinfocontainer,tempPin);" +
                            "if($$('GMCom').SOF_GetLastError()!=0)return false;" +
                            "return true;" +
                            "}catch(e){" +
                            "return false;" +
                            "}" +
                        "}");
            // Declares its own list1, so the global list1 walked by Decrypt is not refreshed. It
            // also does not compare names or clear tempPin.
            res.AppendLine("function sofGetUserList4checkpin(sUserList){" +
                                "var uinfo_list = [];" +
                                "var list1 = sUserList.split('&&&');" +
                                "var uinfo = {};" +
                                "if(list1[0].length > 0){" +
                                    "var list2 = list1[0].split('||');" +
                                    "uinfocontainer = list2[1];" +
                                    "uinfo_list.push(uinfo);" +
                                "}" +
                        "}");
            // Errors return '' instead of going through ThrowEx.
            res.AppendLine("EpCaObj.prototype.GetFingerprintHash = function (sInData) {" +
                            "try{return $$('GMCom').SOF_Ext_HashData(2, sInData, '','');}" +
                            "catch(ex){return '';} }");
            // Falls back to SignCert() when no certificate is passed, which also writes the
            // [PID]PublicKey field.
            res.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) {" +
                            "try{if(sInData)certBase64=sInData;else{certBase64=this.SignCert();}" +
                            " return $$('GMCom').SOF_GetCertInfo(certBase64, 8);}" +
                            "catch(ex){return '';} }");

            return res;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder res = new StringBuilder();
            
            // Uses the same class id as CAInit. The id 'GMCom' is the element every $$('GMCom')
            // call in EpClientJS looks up.
            res.AppendLine("<object classid='clsid:BFEAA574-D032-49EE-BAB4-D09D0D511D52' height='0' width='0' id='GMCom' ></object>");

            res.AppendLine("<object classid='clsid:FB5AD56C-F06C-3019-B26A-4E4A36103C87' width='0' height='0' id='TrustSTAMPX' style=display:none></object>");
            return res;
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

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Replaces the cached PIN with the argument first, so an empty strPwd leads to
                // GetPinFromUser further down.
                pin = strPwd;

                // Creates the driver on demand, so PIN checks work even if CAInit was never
                // called.
                if (GMCom == null)
                {
                    System.Guid clsid = new System.Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52");
                    System.Type objType = System.Type.GetTypeFromCLSID(clsid);
                    GMCom = System.Activator.CreateInstance(objType);
                }
                // Repeats the SZ_Login steps with numeric results instead of Booleans: 0 for a
                // failed step or missing PIN, 1 for an accepted PIN, 2 for an exception.
                ret = GMCom.GetType().InvokeMember("SOF_Config", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { 11, "0x100000" });
                if (Convert.ToInt16(ret) != 0)
                {
                    return 0;
                }

                string szLs_ContainerNames = GMCom.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { }).ToString();
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("枚举用户失败SOF_GetUserList:" + ret);
                    return 0;
                }
                if (szLs_ContainerNames == "")
                {
                    ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                    return 0;
                }
                string[] ss = szLs_ContainerNames.Split(new[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
                containernametemp = ss[0];
                string[] ssConName = containernametemp.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                containername = ssConName[1];

                sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret);
                    return 0;
                }

                encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret);
                    return 0;
                }

                //输入PIN
                if (pin == "")
                {
                    GetPinFromUser();
                }
                if (pin == "" || pin == "undefined")
                {
                    return 0;
                }

                GMCom.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { ssConName[1], pin });
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    // A rejected PIN clears the cache and returns the remaining retry count plus
                    // 100. For example, 3 tries left gives 103, so values from 100 up mark a wrong
                    // PIN.
                    return Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername })) + 100;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception r1)
            {
                ShowLog("SZZCCA校验PIN码异常：" + r1.Message + System.Environment.NewLine + "SZZCCA错误堆栈为：" + r1.StackTrace);
                return 2;
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Creates the driver on demand, as CheckUserPin does.
                if (GMCom == null)
                {
                    System.Guid clsid = new System.Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52");
                    System.Type objType = System.Type.GetTypeFromCLSID(clsid);
                    GMCom = System.Activator.CreateInstance(objType);
                }
                // SZ_Login(false) refreshes containername and both certificates without a PIN.
                // Because it never reaches GetPinFromUser, GetPinFromUser can call this method
                // without looping back.
                if (SZ_Login( false) && containername != "")
                {
                    return GMCom.GetType().InvokeMember("SOF_GetDeviceInfo", System.Reflection.BindingFlags.InvokeMethod, null, GMCom, new object[] { containername, 520 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception r1)
            {
                // Logs the whole exception text, then returns "".
                ShowLog("介质号获取失败：" + r1.ToString());
                return "";
            }
        }

        public override int GetCerType()
        {           
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary of three constant base64 entries on each call; nothing is
            // read from the key.
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add("数据原文", "MQ==");
            result.Add("数据公钥", "MIICrDCCAlCgAwIBAgIPBwACICADMREAAAAXkHRzMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDAzMzAxNjAwMDBaFw0yMTAzMzAxNjAwMDBaMH8xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBl5/Thx3ATEPMA0GA1UEBx4GbfFXM14CMS8wLQYDVQQKHiZt8VczXgJlP16ckceNLU4tX8NeAlM6ZT9enJHHjS1memFnXnNT8DEbMBkGA1UEAx4SZzpnhE4qTrptS4vVi8FOZgA2MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAERvJUe44ARSaPsMcgl/A8GXAZ2DovPzvMTTjzfrEY+9dSOIq5DIsE9mh+Ow1kzmXbwtWzAya/Rfdx+w544aHrFKOByzCByDAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQULjPU9FhAnM/b+vp+LMSohoN8adQwCwYDVR0PBAQDAgbAMCkGBSpWCwcBBCAxHoAceHYrVGJJa2NkcisvNkw1OW15WE1QY1ZFbTdvPTAvBgZggRyG7yQEJQwjODc5QDUwMDdTRjFNakF5TURBek16RXdNREF3TURBd01EQTIwHQYFKlYVAQMEFAwSMDA3MTEyMDIwMDMzMTEwMDMyMAwGCCqBHM9VAYN1BQADSAAwRQIhAP8CA2/zLxoDX1TfgqsdZq5lohGxI4R5PB8Llv59SISKAiBUWR9gM3hvtygQr5GUi/AJt31Ay7JXPXCatX0ZCM/TLg==");
            result.Add("数据签名值", "MEYCIQC77oNGoYh0B/TMCU5sWfV2voOFaqVOuJ9W75cI7PnsBAIhAMtQbEOPNNnaGAxQeINoqeRD+CAZYkcRYJ5ANPoq8Kai");
            return result;
        }

        /// <summary>
        /// Registry path under the current user where stored PINs are looked up, one value per
        /// device number.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";

        private string CertID = "";
        private string pin = "";
        /// <summary>
        /// Helper executable next to the application; its presence alone enables the registry
        /// lookup in GetPinFromUser.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "DECRYPTAX.DeCryptAxCtrl.1" };

        public string GetPinFromUser()
        {
            try
            {
                // A cached PIN is returned without any lookup or prompt.
                if (pin == "")
                {
                    //工具自动处理密码获取
                    if (File.Exists(DetectionToolPath))
                    {
                        // Reads the device number through a PIN-less login, then looks up a stored
                        // PIN under that number.
                        string deviceNum = GetDeviceNum();
                        if (deviceNum == null)
                        {
                            return "";
                        }
                        string result = "";
                        result = GetUserPin(deviceNum);
                        if (!string.IsNullOrEmpty(result))
                        {
                            pin = result;
                            return pin;
                        }
                    }
                    // Falls back to the password dialog when the tool is absent or no stored PIN
                    // was found; whatever passText holds, possibly empty, becomes the cached PIN.
                    frmPassWord pwd = new frmPassWord();
                    pwd.ShowDialog();
                    pin = pwd.passText;
                }
                return pin;

            }
            catch (Exception ee)
            {
                // On any exception this returns "" and leaves pin as it was.
                return "";
            }
        }

        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string value = "";
            // A missing subkey leaves the result "". A missing value makes GetValue return null,
            // so ToString throws inside the empty catch and the result is also "".
            RegistryKey tempKey = root.OpenSubKey(subkey, true);
            if (tempKey != null)
            {
                try
                {
                    value = tempKey.GetValue(name).ToString();
                }
                catch (Exception e)
                {

                }
            }
            return value;
        }

        /// <summary>
        /// 获取指定介质号下的PIN（明文）
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The registry value name is the device number itself.
                string userpin = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (userpin != "")
                {
                    // The 3DES key text is the device number padded with '0' to at least 8
                    // characters and cut to its first 8. For example, "AB12" gives "AB120000" and
                    // "1234567890" gives "12345678". Any failure returns "".
                    userpin = ComFunction.Decrypt3DES(userpin, deviceNum.PadRight(8, '0').Substring(0, 8));
                    return userpin;
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
