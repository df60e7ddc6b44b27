/*
 * Adapts a late-bound COM signing component to the CommonCA contract. CAInit creates the component
 * by CLSID and stores it in oSeccom. The certificate, signing, verification, encryption and
 * decryption members then call it through InvokeMember with a method name and an argument array.
 * The container id read from the component's user list is cached in CertID and the PIN in strPin;
 * CertInit clears both, and most calls fill CertID on demand when it is empty. Most failures are
 * logged and turned into an empty string or a numeric code instead of being thrown. EpClientJS and
 * EpClientObj emit browser script and object tags that make the same component calls on the client
 * page.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Reflection;
using NorvoBex;
using System.Windows.Forms;

namespace NorvoBex.BJCA
{
     /// <summary>
     /// Marked obsolete, so any reference to BJCAImp produces a compiler warning carrying the
     /// attribute's message; the class still behaves as written.
     /// </summary>
     [Obsolete("作废，具体咨询CA组")]
    class BJCAImp:CommonCA
    {
        /// <summary>
        /// PIN as returned by the password dialog, reused until cleared. SignData and GetDecryptSK
        /// reset it to empty when login fails, which makes the next call prompt again, and CertInit
        /// clears it too.
        /// </summary>
        string strPin = "";
        /// <summary>
        /// Container id parsed by GetCertID from the component's user list. Empty means not yet
        /// looked up, and the getters test for empty before calling GetCertID.
        /// </summary>
        string CertID = "";

        /// <summary>
        /// Returned by GetProgID as this same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1" };

        /// <summary>
        /// COM instance created in CAInit, or lazily in DataVerifyOnServer, and dropped by CAClose.
        /// The other members call it without a null check, so they depend on CAInit having
        /// succeeded; a null here raises NullReferenceException inside their try blocks and ends in
        /// their error value.
        /// </summary>
        private object oSeccom;

        /// <summary>
        /// Returns the fixed value 17 regardless of state.
        /// </summary>
        public override int CAType()
        {
            return 17;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 after the component instance is created, or 0 after logging when creation
        /// throws. The CAType argument is not consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Same CLSID as the oSeccom object tag emitted by EpClientObj, so the server code
                // and the page script create the same component class.
                Type seccomType = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                oSeccom = Activator.CreateInstance(seccomType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only releases the reference. Members that call oSeccom fail inside their try blocks
        /// until CAInit runs again; DataVerifyOnServer recreates the instance itself.
        /// </summary>
        public override void CAClose()
        {
            oSeccom = null;
        }
        /// <summary>
        /// Ignores its arguments and resets the cached PIN and container id, so the next operation
        /// re-reads the key and asks for a PIN again.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                strPin = "";
                CertID = "";
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书初始化异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Queries the component's user list and extracts the container id between the first '||'
        /// and the first '&amp;&amp;&amp;'. Example: "User||ABC&amp;&amp;&amp;rest" gives strOption
        /// "User||ABC" and CertID "ABC". A successful parse always overwrites CertID; on any
        /// exception it returns "" and leaves CertID unchanged.
        /// </summary>
        public string GetCertID()
        {
            ShowLog("准备获取：GetCertID");
            try
            {
                // Late-bound call with no arguments; a null result throws in ToString and ends in
                // the catch.
                string strContainerName1 = oSeccom.GetType().InvokeMember("GetUserList",
                BindingFlags.InvokeMethod, null, oSeccom, new object[] { }).ToString();
                ShowLog("strContainerName1：" + strContainerName1);
                // With no '&&&' the index is -1, Substring(0, -1) throws
                // ArgumentOutOfRangeException, and the method returns "". An empty user list is
                // handled the same way.
                int i = strContainerName1.IndexOf("&&&");
                string strOption = strContainerName1.Substring(0, i);
                // The start is the index just after '||', and the length runs to the end of
                // strOption. If '||' is absent, IndexOf gives -1, the start becomes 1, and the
                // result is strOption without its first character.
                this.CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);
                return CertID;
            }
            catch (Exception ex)
            {
                ShowLog("出错了：" + ex.Message);
                // Failures here go only to ShowLog, not through WriteLog as in the other members.
                return "";
            }
        }

        /// <summary>
        /// Exports the signing certificate for CertID, then returns the text GetCertInfo gives for
        /// that certificate with selector 2.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // If the lookup fails, CertID stays empty and the export below is attempted with
                // "".
                if (CertID == "")
                    GetCertID();
                object objCertEnc = oSeccom.GetType().InvokeMember("ExportUserCert",
                                                                   BindingFlags.InvokeMethod, null, oSeccom,
                                                                   new object[] { this.CertID });
                // An empty export stops here with "" instead of passing an empty certificate to
                // GetCertInfo. A null export throws in ToString and is logged by the catch.
                if (objCertEnc.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                string strSN = oSeccom.GetType().InvokeMember("GetCertInfo",
                                                              BindingFlags.InvokeMethod, null, oSeccom,
                                                              new object[] { objCertEnc, 2 }).ToString();
                return strSN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Calls GetUserInfo with the container id and selector 1 and returns its text; unlike
        /// GetCertSN, it needs no certificate export.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (CertID == "") GetCertID();
                string strCN = oSeccom.GetType().InvokeMember("GetUserInfo",
                                                              BindingFlags.InvokeMethod, null, oSeccom,
                                                              new object[] { CertID, 1 }).ToString();
                return strCN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Follows the same export-then-GetCertInfo path as GetCertSN but with selector 12. It has
        /// no empty-export check, so an empty certificate goes straight to GetCertInfo.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.CertID == "")
                    GetCertID();
                object objCertEnc = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null,
                                                                   oSeccom, new object[] { CertID });
                string strValidDate = oSeccom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null,
                                                                     oSeccom, new object[] { objCertEnc, 12 }).ToString();
                return strValidDate;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Returns one fixed distinguished-name string for every WhichDN value without calling the
        /// component. The script method Bfjg returns the same text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the signing certificate text exactly as ExportUserCert produces it. A null
        /// result throws in ToString and yields "" through the catch.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (this.CertID == "") GetCertID();
                object objCertEnc = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom,
                                                                    new object[] { CertID });
                return objCertEnc.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 进行签名
        /// </summary>
        /// <param name="strData">原数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The dialog's passText is stored as returned; if it comes back empty, the next
                // call prompts again.
                if (strPin == "")
                {// 获取不到密码就提示手动输入密码
                    frmPassWord frmP = new frmPassWord();
                    frmP.ShowDialog();
                    strPin = frmP.passText;
                }
                // GetCertID() is called here on every signature, so CertID is refreshed from the
                // key even when a value was already cached. The PIN is then checked by logging
                // into that container.
                Object userLogin = oSeccom.GetType().InvokeMember("UserLogin",
                                                                  BindingFlags.InvokeMethod, null, oSeccom,
                                                                  new object[] { GetCertID(), strPin });
                // Any login result other than 1 ends the call with "" before SignData is invoked.
                // A reply that Convert.ToInt32 cannot convert throws and is logged by the catch.
                if (Convert.ToInt32(userLogin) != 1)
                {
                    ShowLog("登录失败！");
                    // Clearing the PIN makes the next SignData or GetDecryptSK show the password
                    // dialog again instead of retrying the rejected PIN.
                    strPin = "";
                    return "";
                }
                if (CertID == "") GetCertID();
                string strSign = oSeccom.GetType().InvokeMember("SignData",
                                                                BindingFlags.InvokeMethod, null, oSeccom,
                                                                new object[] { CertID, strData }).ToString();
                return strSign;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA签名异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">签名原文</param>
        /// <param name="strCer">签名证书链</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            try
            {
                // Passes certificate, original data and signature to VerifySignedData in that
                // order. A result of exactly "1" maps to "1" and anything else to "0"; a null
                // result or an exception also gives "0".
                object verifyResult = oSeccom.GetType().InvokeMember("VerifySignedData",
                                                            BindingFlags.InvokeMethod, null, oSeccom,
                                                            new object[] { strCer, strOrgData, StrDs });
                if (verifyResult.ToString() == "1")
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
                WriteLog(LogLevel.Error, "BJCA验签异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 获取ca服务器直接验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Uses the opposite encoding from DataVerify. A component result of "1" returns "0",
            // and any other result, a null, or an exception returns "1".
            try
            {
                object verifyResult;
                // Creates the component itself when CAInit was not called or CAClose released it,
                // so this method can run on its own. The new instance stays in oSeccom for later
                // calls.
                if (oSeccom == null)
                {
                    Type seccomType = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                    oSeccom = Activator.CreateInstance(seccomType);
                }
                verifyResult = oSeccom.GetType().InvokeMember("VerifySignedData",
                                                     BindingFlags.InvokeMethod, null, oSeccom,
                                                     new object[] { Cer, OrgDate, Ds });
                if (verifyResult != null && Convert.ToString(verifyResult) == "1")
                {
                    return "0";
                }
                else
                {
                    return "1"; ;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA服务器验签异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Exports the exchange certificate of the container, the same export that GetEncryptSK's
        /// key path uses as the envelope recipient.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (CertID == "") GetCertID();
                Object objCertEnc = oSeccom.GetType().InvokeMember("ExportExChangeUserCert",
                                                                   BindingFlags.InvokeMethod, null, oSeccom,
                                                                   new object[] { CertID });
                return objCertEnc.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 使用证书对称密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
          
            // A certificate file takes priority over the key. File.Exists returns false for null,
            // empty or missing paths, which sends the call to the key branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBJCA使用软证书加密");

                // This read sits outside the try, so I/O errors while reading the file propagate
                // to the caller instead of being logged.
                string strCert = File.ReadAllText(strCertPath);
                // Strips the PEM armor lines and line breaks so only the Base64 body reaches
                // EncodeP7EnvelopedData. Example: "-----BEGIN
                // CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END CERTIFICATE-----" becomes
                // "ABCDEFGH"; spaces or tabs would remain.
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "");
                strCert = strCert.Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    return oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData",
                                                          BindingFlags.InvokeMethod, null, oSeccom,
                                                          new object[] { strCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BJCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tBJCA使用CA锁加密");
                ShowLog("投标人加密CertID：" + CertID);
                if ("" == CertID) // 加密时候会调用该方法，此时CertID为空，必须获取
                {
                    GetCertID();
                }

               
                try
                {
                    // Exports the exchange certificate from the key and passes the returned object
                    // directly to EncodeP7EnvelopedData as the recipient. This path performs no
                    // PIN prompt or login.
                    object objCertEnc = oSeccom.GetType().InvokeMember("ExportExChangeUserCert",
                                                                       BindingFlags.InvokeMethod, null, oSeccom,
                                                                       new object[] { CertID });
                   return oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData",
                                                          BindingFlags.InvokeMethod, null, oSeccom,
                                                          new object[] { objCertEnc, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BJCA读Key加密异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
        }
        /// <summary>
        /// 使用证书解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The PIN is requested before the key is checked, so the dialog can appear even
                // when no key is present.
                if (strPin == "")
                {// 获取不到密码就提示手动输入密码
                    frmPassWord frmP = new frmPassWord();
                    frmP.ShowDialog();
                    strPin = frmP.passText;
                }

                if (CertID == "")
                    GetCertID();

                ShowLog("证书标示certID：" + CertID);
                // A second empty check catches a failed lookup and stops before UserLogin is
                // called with an empty container id.
                if (CertID == "")
                {
                    ShowLog("未检测到证书，请检查证书是否插好！");
                    return "";
                }
                // Decryption requires a successful login with the cached PIN. The result goes
                // through Convert.ToInt32, so a non-numeric reply throws and is logged by the
                // catch.
                object userLogin = oSeccom.GetType().InvokeMember("UserLogin",
                                                                  BindingFlags.InvokeMethod, null, oSeccom,
                                                                  new object[] { CertID, strPin });
                // On a rejected PIN, the component's raw result is shown and strPin is cleared so
                // the next call prompts again.
                if (Convert.ToInt32(userLogin) != 1)
                {
                    ShowLog("密码错误！" + userLogin.ToString());
                    strPin = "";
                    return "";
                }
                ShowLog("证书标示certID：" + CertID);
                // Decrypts with the logged-in container; the envelope text is passed unchanged and
                // the component's text result is returned.
                return oSeccom.GetType().InvokeMember("DecodeP7EnvelopedData",
                                                      BindingFlags.InvokeMethod, null, oSeccom,
                                                      new object[] { CertID, strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA数据解密异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client-side script that mirrors the server members using the page's 'oSeccom',
        /// 'Ax' and 'iWebOA' objects looked up through $$. Both branches declare the same globals,
        /// GetCertID and the same sixteen EpCaObj prototype methods. They differ only in that the
        /// second branch also writes many results into page elements whose ids start with the
        /// literal text [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder _sbDef = new StringBuilder();

            string sPwdPath = "";
            // Without a current HTTP request, sPwdPath stays empty and the emitted dialog url is
            // ''.
            if (HttpContext.Current != null)
            {
                // Trimming the trailing '/' avoids a double slash: ApplicationPath "/app" or
                // "/app/" gives "/app/pages/ca.htm", and the root "/" gives "/pages/ca.htm".
                sPwdPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/ca.htm";
            }

            // When UseCustomLayOut is true, each emitted method only returns its value and leaves
            // page fields untouched.
            if (UseCustomLayOut)
            {
                // Page-level globals shared by the emitted methods: CertID and strPin decide
                // whether SignData and Decrypt open the PIN dialog, and EnCertID is declared
                // alongside them.
                _sbDef.AppendLine("" +
                                "var CertID = '';" +
                                "var EnCertID = '';" +
                                "var strPin='';");
                // Script counterpart of the server GetCertID with the same '&&&' and '||' parsing.
                // It assigns the result to strContainerName and returns it, leaves the CertID
                // global unchanged, and hands exceptions to ThrowEx.
                _sbDef.AppendLine("function GetCertID() {" +
                                    "try{" +
                                        "var strContainerName1=$$('oSeccom').GetUserList();" +
                                        "var i=strContainerName1.indexOf('&&&');" +
                                        "var strOption=strContainerName1.substring(0,i);" +
                                        "return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);" +
                                    "}catch(ex){ThrowEx('读取锁信息出错！');}" +
                                  "}");

                // InitClientCert returns true without touching the component.
                _sbDef.AppendLine("EpCaObj.prototype.InitClientCert = function () {" +
                                    " try{" +
                                        " return true; " +
                                    "}catch(ex){" +
                                        "ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');" +
                                    "}" +
                                "}");
                // An empty export only raises an alert and still calls GetCertInfo, unlike the
                // server GetCertSN, which stops at that point.
                _sbDef.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                                    "try{" +
                                        " var strCert=$$('oSeccom').ExportUserCert(GetCertID());" +
                                        "if(strCert==''){alert('获取用户证书错误！')}" +
                                        "return $$('oSeccom').GetCertInfo(strCert,2);" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                                    "try{ " +
                                        "return $$('oSeccom').GetUserInfo(GetCertID(), 1)" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                                    "try{" +
                                        "return $$('oSeccom').ExportUserCert(GetCertID());" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取签名证书出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.EncCert = function(){" +
                                    "try{" +
                                        "return $$('oSeccom').ExportExChangeUserCert(GetCertID());" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')" +
                                    "}" +
                                "}");
                // The device number and seal information come from the 'Ax' object emitted by
                // EpClientObj; DeviceNum uses the same ReadSerial(4) call as the server
                // GetDeviceNum.
                _sbDef.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                                    "try{ " +
                                        "return $$('Ax').ReadSerial(4);" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                                    "try{ " +
                                        "return '';" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                                    "try{ " +
                                        "return $$('Ax').ReadSealInfo();" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取签章信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                                    "try{" +
                                        "var strCert=$$('oSeccom').ExportUserCert(GetCertID()); " +
                                        "return $$('oSeccom').GetCertInfo(strCert, 12);" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // Passes the caller's xh argument unchanged to ReadInfoByType.
                _sbDef.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {" +
                                    "try{ " +
                                        "return $$('Ax').ReadInfoByType(xh);" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // The PIN dialog opens only while both script globals CertID and strPin are empty.
                // Once either is set, later calls reuse the stored values without prompting; a failed
                // login clears strPin.
                _sbDef.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                                    "try{" +
                                    "var url='" + sPwdPath + "';if(CertID=='' && strPin =='' ){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')} " +
                                    "var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);" +
                                    "if(ret!=1){alert('用户登录失败！');strPin='';return''}" +
                                    "else{ CertID=strPin;return $$('oSeccom').SignData(GetCertID(),OrgData)}" +
                                    "}catch(ex){" +
                                    "ThrowEx('数据签名出现异常，请检查锁是否插好!')" +
                                    "}" +
                                "}");
                // Returns true only when VerifySignedData yields '1'; because the comparison uses
                // ==, a numeric 1 also matches.
                _sbDef.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                                    "try{" +
                                    "return $$('oSeccom').VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';" +
                                    "}catch(ex){" +
                                    "ThrowEx('数据验签出现异常!');" +
                                    "}" +
                                "}");
                // Client encryption always targets the plugged-in key's exchange certificate and
                // has no certificate-file path as GetEncryptSK does.
                _sbDef.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                                    "try{" +
                                    "var certContent = $$('oSeccom').ExportExChangeUserCert(GetCertID());" +
                                    "return $$('oSeccom').EncodeP7EnvelopedData(certContent,OrgData);" +
                                    "}catch(ex){" +
                                    "ThrowEx('加密出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");

                // Prompts only while both globals are empty, then looks up the key, logs in and
                // decrypts. An empty key id or a failed login throws an Error that the catch
                // passes to ThrowEx with ex.description, and a failed login also clears strPin. An
                // empty decryption result only raises an alert and returns nothing.
                _sbDef.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {" +
                                        "try{" +
                                    "var url='" + sPwdPath + "';" +
                                    "if( CertID=='' && strPin =='' ){ " +
                                        "strPin =window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');" +
                                    "} " +
                                    "var certID=GetCertID();" +
                                    "if(certID==''){" +
                                    "throw(new Error(-1,'未检测到证书，请检查证书是否插好！'));" +
                                    "}else{" +
                                    "var ret=$$('oSeccom').UserLogin(certID,strPin);" +
                                    "if(ret!=1){strPin='';" +
                                    "throw(new Error(-1,'密码错误！'));" +
                                    "}else{ " +
                                    "var rtn = $$('oSeccom').DecodeP7EnvelopedData(GetCertID(),JiaMiData); if(rtn=='') alert('解密失败！！'); else return rtn;"+
                                    "}" +
                                    "}" +
                                    "}catch(ex){" +
                                    "ThrowEx('解密过程出现异常，可能的原因：'+ex.description)" +
                                    "}}");
                // Returns the same fixed issuer text as the server GetCertDN.
                _sbDef.AppendLine("EpCaObj.prototype.Bfjg = function () {" +
                                    " try{ " +
                                        "return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // Validates through the 'iWebOA' object with the same arguments as the server
                // CheckUserPin. It stores pwd in strPin only when the result is '1', so later
                // SignData and Decrypt calls skip the dialog.
                _sbDef.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { " +
                                    "try{ " +
                                        "var rtn = $$('iWebOA').CheckUserPin(11, pwd, '');" +
                                        " if(rtn == '1') strPin = pwd;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('密码缓存异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
            }
            else
            {
                // Same globals as the custom branch; the methods below add writes into page
                // fields.
                _sbDef.AppendLine("" +
                                "var CertID = '';" +
                                "var EnCertID = ''; " +
                                "var strPin='';");
                _sbDef.AppendLine("function GetCertID() {" +
                                    "try{" +
                                        "var strContainerName1=$$('oSeccom').GetUserList();" +
                                        "var i=strContainerName1.indexOf('&&&');" +
                                        "var strOption=strContainerName1.substring(0,i);" +
                                        "return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);" +
                                    "}catch(ex){ThrowEx('读取锁信息出错！');}" +
                                  "}");
               
                _sbDef.AppendLine("EpCaObj.prototype.InitClientCert = function () {" +
                                    " try{" +
                                        " return true; " +
                                    "}catch(ex){" +
                                    "ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');" +
                                    "}" +
                                "}");
                // Besides returning the serial, this stores it in the element with id '[PID]SN'.
                // The following methods do the same with their own ids: CN, PublicKey, EPublicKey,
                // DeviceNum, CK, QZ and YXQ.
                _sbDef.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                                    "try{" +
                                        " var strCert=$$('oSeccom').ExportUserCert(GetCertID());" +
                                        "if(strCert==''){alert('获取用户证书错误！')}" +
                                        "var rtn=$$('oSeccom').GetCertInfo(strCert,2);" +
                                        "$$('[PID]SN').value=rtn;" +
                                        "return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                                    "try{ " +
                                        "var rtn= $$('oSeccom').GetUserInfo(GetCertID(), 1);" +
                                        "$$('[PID]CN').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                    "ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                                    "try{" +
                                        "var rtn= $$('oSeccom').ExportUserCert(GetCertID());" +
                                        "$$('[PID]PublicKey').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取签名证书出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.EncCert = function(){" +
                                    "try{" +
                                        "var rtn= $$('oSeccom').ExportExChangeUserCert(GetCertID());" +
                                        "$$('[PID]EPublicKey').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                                    "try{ " +
                                        "var rtn= $$('Ax').ReadSerial(4);" +
                                        "$$('[PID]DeviceNum').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // Always clears '[PID]CK' and returns an empty string.
                _sbDef.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                                    "try{ " +
                                        "$$('[PID]CK').value='';" +
                                        "return '';" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                                    "try{ " +
                                        "var rtn= $$('Ax').ReadSealInfo();" +
                                        "$$('[PID]QZ').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取签章信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                                    "try{" +
                                        "var strCert=$$('oSeccom').ExportUserCert(GetCertID()); " +
                                        "var rtn= $$('oSeccom').GetCertInfo(strCert, 12);" +
                                        "$$('[PID]YXQ').value=rtn;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {" +
                                    "try{ " +
                                        "return $$('Ax').ReadInfoByType(xh);" +
                                    "}catch(ex){" +
                                        "ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // Records OrgData in '[PID]OrgData' before signing. It writes the signature, or ''
                // after a failed login, into '[PID]DS'.
                _sbDef.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                                    "try{ " +
                                    "$$('[PID]OrgData').value=OrgData;" +
                                    "var url='" + sPwdPath + "';" +
                                    "if(CertID=='' && strPin =='' ){" +
                                    "strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')" +
                                    "} " +
                                    "var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);" +
                                    "if(ret!=1){alert('用户登录失败！');strPin='';$$('[PID]DS').value='';return''}" +
                                    "else{" +
                                    "CertID=strPin;" +
                                    "var rtn= $$('oSeccom').SignData(GetCertID(),OrgData);" +
                                    "$$('[PID]DS').value=rtn;" +
                                    " return rtn;" +
                                    "}" +
                                    "}catch(ex){" +
                                    "ThrowEx('数据签名出现异常，请检查锁是否插好!')" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                                    "try{" +
                                    "return $$('oSeccom').VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';" +
                                    "}catch(ex){" +
                                    "ThrowEx('数据验签出现异常!');" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                                    "try{" +
                                    "var certContent = $$('oSeccom').ExportExChangeUserCert(GetCertID());" +
                                    "return $$('oSeccom').EncodeP7EnvelopedData(certContent,OrgData);" +
                                    "}catch(ex){" +
                                    "ThrowEx('加密出现异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
                // Same flow as the custom-branch Decrypt; it writes no page field.
                _sbDef.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {" +
                                    "try{" +
                                    "var url='" + sPwdPath + "';" +
                                    "if( CertID=='' && strPin =='' ){ " +
                                    "strPin =window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');" +
                                    "} " +
                                    "var certID=GetCertID();" +
                                    "if(certID==''){" +
                                    "throw(new Error(-1,'未检测到证书，请检查证书是否插好！'));" +
                                    "}else{" +
                                    "var ret=$$('oSeccom').UserLogin(certID,strPin);" +
                                    "if(ret!=1){strPin='';" +
                                    "throw(new Error(-1,'密码错误！'));" +
                                    "}else{ " +
                                    "var rtn = $$('oSeccom').DecodeP7EnvelopedData(GetCertID(),JiaMiData); if(rtn=='') alert('解密失败！！'); else return rtn;" +
                                    "}" +
                                    "}" +
                                    "}catch(ex){" +
                                    "ThrowEx('解密过程出现异常，可能的原因：'+ex.description)" +
                                    "}" +
                                "}");
                _sbDef.AppendLine("EpCaObj.prototype.Bfjg = function () {" +
                                    " try{ " +
                                        "return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';" +
                                    "}catch(ex){" +
                                    "ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');" +
                                    "}}");
                _sbDef.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { " +
                                    "try{ " +
                                        "var rtn = $$('iWebOA').CheckUserPin(11, pwd, '');" +
                                        " if(rtn == '1') strPin = pwd;" +
                                        " return rtn;" +
                                    "}catch(ex){" +
                                        "ThrowEx('密码缓存异常，请检查锁是否插好!');" +
                                    "}" +
                                "}");
            }
            return _sbDef;
        }

        /// <summary>
        /// Emits the zero-size object tags whose ids 'Ax' and 'oSeccom' are what the EpClientJS
        /// script looks up through $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder _sbDef = new StringBuilder();
            _sbDef.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            // Uses the same CLSID that CAInit instantiates on the server.
            _sbDef.AppendLine("<object classid='clsid:FCAA4851-9E71-4BFE-8E55-212B5373F040' height='0' width='0' id='oSeccom'></object>");
            return _sbDef;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed string "2" without consulting any state.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty builder, so this implementation adds no extra script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 1 when the control accepts the PIN and 0 when it rejects it. It returns 2 when
        /// the control cannot be created or the call throws, so callers can tell a wrong PIN from a
        /// driver problem.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit oEdit = new AxIWEBOALib.AxDocEdit();

                Form form = new Form();
                // The control is placed on a new Form between BeginInit and EndInit, giving the
                // ActiveX wrapper a container before CheckUserPin is called; the form is never
                // shown.
                oEdit.BeginInit();
                form.Controls.Add(oEdit);
                oEdit.EndInit();

                // Uses the same arguments (11, the PIN, an empty string) as the script CheckPin
                // emitted by EpClientJS.
                int ret = oEdit.CheckUserPin(11,strPwd,"");
                if (ret == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Hosts the control on a new Form the same way as CheckUserPin and returns ReadSerial(4)
        /// as text.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen g = null;
            try
            {
                g = new AxOCXTOCHENLib.AxOcxToChen();
                g.BeginInit();
                Form form = new Form();
                form.Controls.Add(g);
                g.EndInit();
                string s = g.ReadSerial(4);
                g.Dispose();
                return s;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BJCA错误堆栈为：" + ex.StackTrace);
                // Unlike most members, this one logs the failure and then rethrows it, so callers
                // must handle the exception.
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns the fixed value 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
