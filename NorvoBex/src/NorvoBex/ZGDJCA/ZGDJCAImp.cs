/*
 * Wraps a USB-key certificate device behind the CommonCA interface. It drives a COM object created
 * from a fixed CLSID through late-bound InvokeMember calls for certificate export, signing,
 * verification and envelope encryption. The COM object lives in oSeccom from CAInit until CAClose,
 * and the certificate ID and PIN are cached in fields. Each method that needs the certificate ID
 * calls GetCertID first when CertID is empty. Signing and decryption share one login flow: try the
 * cached PIN, otherwise prompt with frmPassWord, and cache whichever PIN the key accepts.
 * EpClientJS and EpClientObj emit browser script and object tags that repeat the same device calls
 * on the page, and a stored PIN can be read from the current user's registry and decrypted with a
 * key built from the device serial.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Management;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using log4net;
using NorvoBex;
using System.Reflection;

namespace NorvoBex.ZGDJCA
{
    /// <summary>
    /// CA锁驱动
    /// </summary>
    class ZGDJCAImp : CommonCA
    {
        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER that GetUserPin reads. Each value there is named
        /// by a device serial and holds that device's encrypted PIN.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        /// <summary>
        /// PIN that last logged in successfully. Empty means the next sign or decrypt must prompt.
        /// It is cleared by CertInit and by every failed or cancelled login.
        /// </summary>
        private string strPin = "";
        /// <summary>
        /// Certificate ID parsed from the device's user list by GetCertID. Empty means it has not
        /// been read yet, which makes the next certificate operation read it again.
        /// </summary>
        private string CertID = "";
        /// <summary>
        /// Two entries. GetProgID hands out this same array instance, so a caller that changes an
        /// element changes what later calls see.
        /// </summary>
        string[] ProgIDS = new string[]
        {
           "Foxit.FoxitReaderSDKCtrl.3",
           "DJCASecCOM.DJCASecCOMV2.1",
        };

        /// <summary>
        /// Late-bound COM object that every device call goes through. It is null before CAInit,
        /// after CAClose or when creation failed; the calls then throw and each method's catch
        /// returns its failure value.
        /// </summary>
        object oSeccom = null;

        /// <summary>
        /// CA类型，用来与系统里面定义的常量匹配
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 142;
        }

        /// <summary>
        /// 安装或者部署的时候需要的CLSID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// CA驱动初始化，可以创建一个控件和COM对象，用来后续的操作。
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The CAType argument is not read. Success depends only on creating the COM
                // object.
                Type seccomType = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                // GetTypeFromCLSID yields a type even for an unregistered class, and Activator
                // then throws. A missing driver therefore ends in the catch and returns 0.
                this.oSeccom = Activator.CreateInstance(seccomType);
                return 1;
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA驱动初始化异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA驱动并释放资源
        /// </summary>
        public override void CAClose()
        {
            // 清空对象
            oSeccom = null;
        }

        /// <summary>
        /// 初始化本应用中证书，使用该控件签名或验证签名之前需要初始化证书。
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Resets the cached PIN and certificate ID, so the next operation re-reads the
                // certificate and asks for a PIN again. The three arguments are not used, and
                // plain assignments cannot throw, so the result is 1.
                strPin = "";
                CertID = "";
                return 1;
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书初始化异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取CertID
        /// </summary>
        /// <returns></returns>
        public string GetCertID()
        {
            ShowLog("准备获取：GetCertID");
            try
            {
                // 2.调用 GetUserList 获取证书列表
                object retUserList = oSeccom.GetType().InvokeMember("GetUserList", BindingFlags.InvokeMethod, null, oSeccom, new object[0]);

                string strContainerName1 = retUserList.ToString();

                ShowLog("strContainerName1：" + strContainerName1);

                // Only the text before the first "&&&" of the user list is used. If "&&&" is
                // absent, IndexOf gives -1 and Substring throws, so the catch returns "" and
                // CertID keeps its old value.
                int index = strContainerName1.IndexOf("&&&");
                string strOption = strContainerName1.Substring(0, index);
                // Takes everything after the first "||" in that text. Example:
                // "userA||9F3C&&&userB||77AA" gives strOption "userA||9F3C" and CertID "9F3C".
                // With no "||", IndexOf is -1, the start becomes 1 and the length len-1, so only
                // the first character is dropped.
                this.CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);

                return CertID;
            }
            catch (Exception e)
            {
                // Any failure, including a null oSeccom, is logged and turned into "". Callers
                // ignore this return value and go on with whatever CertID already held, possibly
                // "".
                ShowLog("出错了：" + e.Message);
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

                // Lazy read: the certificate ID is fetched once and reused until CertInit clears
                // it.
                if (CertID == "")
                {
                    GetCertID();
                }

                //获取证书
                object retCert = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                // An empty export means no certificate could be read from the key. It is checked
                // here before GetCertInfo is asked for the serial field.
                if (retCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                // 序列号
                return oSeccom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { retCert, 2 }).ToString();

            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取序列号异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (CertID == "")
                {
                    GetCertID();
                }

                // User info field 1 is read straight from the key by certificate ID, without
                // exporting the certificate first.
                return oSeccom.GetType().InvokeMember("GetUserInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, 1 }).ToString();

            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取单位名称异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Unlike GetCertSN, this method does not check the exported certificate for empty
                // before asking GetCertInfo for field 12. A failure there surfaces only through
                // the catch.
                if (CertID == "")
                {
                    GetCertID();
                }

                //获取证书
                object retCert = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });

                //获取有效日期
                return oSeccom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { retCert, 12 }).ToString();

            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取证书有效期异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取颁发者信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // The issuer DN is a constant. WhichDN is ignored, the key is never queried, and
                // returning a literal cannot reach the catch.
                return "CN = DJCA,OU = DJCA,O = DJCA,C = CN";

            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取证书颁发者异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (CertID == "")
                {
                    GetCertID();
                }

                // Returns the signing certificate exactly as ExportUserCert gives it. If GetCertID
                // failed, an empty CertID is passed to the device.
                return oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID }).ToString();
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取签名证书公钥异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // Both UserLogin and SignData take the certificate ID, so it must be known before
                // either call.
                if (CertID == "")
                {
                    GetCertID();
                }

                string strMessage = "";
                // When DetectionTool2.exe sits in the application's startup folder, the PIN comes
                // from the registry for the first device serial. It replaces any cached PIN,
                // possibly with "", which then forces the prompt below.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    strMessage = GetUserPin(GetDeviceNum());
                    strPin = strMessage;
                }

                // Cached-PIN path: the stored PIN is tried silently first, and the dialog appears
                // only if the key rejects it. A user who has logged in once is not asked again for
                // each signature.
                if (this.strPin != "" && this.strPin != null)
                {
                    string ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strPin }).ToString();
                    // UserLogin reports success as the string "1". Every other value is treated as
                    // a rejected PIN.
                    if (ret != "1")
                    {
                        frmPassWord fp = new frmPassWord();
                        fp.ShowDialog();
                        strMessage = fp.passText;
                        // The dialog sets exit to "exit" when the user backs out. That case and an
                        // empty entry both clear the cached PIN and return "" without signing.
                        if (fp.exit == "exit")
                        {
                            this.strPin = "";
                            return "";
                        }
                        if (strMessage == "")
                        {
                            this.strPin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return "";
                        }
                        ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strMessage }).ToString();
                        if (ret == "1")
                        {
                            // Only a PIN the key accepted is cached for later calls.
                            this.strPin = strMessage;

                        }
                        else
                        {
                            MessageBox.Show("Ukey密码输入错误！");
                            this.strPin = "";
                            return "";
                        }
                    }
                }
                else
                {
                    // With no cached PIN the user must enter one. The same cancel, empty and
                    // rejected checks apply, each clearing strPin.
                    frmPassWord fp = new frmPassWord();
                    fp.ShowDialog();
                    strMessage = fp.passText;
                    if (fp.exit == "exit")
                    {
                        this.strPin = "";
                        return "";
                    }
                    if (strMessage == "")
                    {
                        this.strPin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return "";
                    }
                    string ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strMessage }).ToString();

                    if (ret == "1")
                    {
                        this.strPin = strMessage;

                    }
                    else
                    {
                        MessageBox.Show("Ukey密码输入错误！");
                        this.strPin = "";
                        return "";
                    }
                }
                // 签名
                return oSeccom.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData }).ToString();
            }
            catch (Exception objErr)
            {
                // Any exception also yields "", the same value as a cancelled or failed login, so
                // callers cannot tell these cases apart from the result.
                ShowLog("ZGDJCA签名异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Arguments go to VerifySignedData as certificate, original data, signature.
                // nDigest, strAddress, intPort and intSerVerify are not used.
                string retv = oSeccom.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCer, strOrgData, StrDs }).ToString();
                // Returns "1" only for a verified signature. Any other device result or an
                // exception gives "0".
                if (retv == "1") // 验证签名成功
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA验签异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验证签名
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the COM object on demand, so this works without CAInit and also after
                // CAClose.
                if (oSeccom == null)
                {

                    Type seccomType = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                    oSeccom = Activator.CreateInstance(seccomType);
                }

                //验证签章
                object objRet = oSeccom.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { Cer, OrgDate, Ds });
                // The result codes are the reverse of DataVerify: "0" here means verified, and "1"
                // means failed, null or errored.
                if (objRet != null && Convert.ToString(objRet) == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception objErr)
            {
                WriteLog(LogLevel.Error, "ZGDJCA服务器验签异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // The exchange certificate exported here is the same one GetEncryptSK's key branch
                // encrypts to.
                if (CertID == "")
                {
                    GetCertID();
                }
                // 获取加密证书
                return (oSeccom.GetType().InvokeMember("ExportExChangeUserCert", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID }).ToString());
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA证书获取加密证书公钥异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData into an enveloped message, either for a certificate file at strCertPath
        /// or, when no such file exists, for the exchange certificate on the inserted key. Failures
        /// in the device calls return "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRet;

            // File.Exists is false for null, empty or inaccessible paths, and all of these fall
            // through to the key branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tZGDJCA使用软证书加密");
                // Strips the PEM header, footer and all line breaks so only the base64 body
                // remains. A header line, body lines and a footer line become one continuous body
                // string.
                string keyContent = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                keyContent = keyContent.Replace("\r", "");
                keyContent = keyContent.Replace("\n", "");
                try
                {
                    strRet = oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { keyContent, strData }).ToString();
                }
                catch (Exception objErr)
                {
                    ShowLog("ZGDJCA证书公钥加密异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                    strRet = "";
                }
            }
            else
            {
                ShowLog("\tZGDJCA使用CA锁加密");
                // CertID is logged before the lazy read below, so this entry may still show it
                // empty.
                ShowLog("投标人加密CertID：" + CertID);

                if (CertID == "")
                {
                    GetCertID();
                }
                try
                {
                    object userPublicKey = oSeccom.GetType().InvokeMember("ExportExChangeUserCert", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                    // The exported certificate object is passed to EncodeP7EnvelopedData as
                    // returned, without converting it to a string.
                    strRet = oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { userPublicKey, strData }).ToString();
                }
                catch (Exception objErr)
                {
                    ShowLog("ZGDJCA读Key加密异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                    strRet = "";
                }
            }
            return strRet;
        }
        /// <summary>
        /// Decrypts an enveloped message with the key after the same PIN login flow as SignData,
        /// but without the registry PIN lookup.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (CertID == "")
                {
                    GetCertID();
                }

                #region 输入密码解密

                string strMessage = "";
                // Tries the cached PIN first and shows the dialog only if the key rejects it. A
                // cancel, an empty entry or a rejected entry clears strPin and returns "".
                if (this.strPin != "" && this.strPin != null)
                {
                    string ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strPin }).ToString();
                    if (ret != "1")
                    {
                        frmPassWord fp = new frmPassWord();
                        fp.ShowDialog();
                        strMessage = fp.passText;
                        if (fp.exit == "exit")
                        {
                            this.strPin = "";
                            return "";
                        }
                        if (strMessage == "")
                        {
                            this.strPin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return "";
                        }

                        ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strMessage }).ToString();

                        if (ret == "1")
                        {
                            this.strPin = strMessage;

                        }
                        else
                        {
                            MessageBox.Show("Ukey密码输入错误！");
                            this.strPin = "";
                            return "";
                        }
                    }
                }
                else
                {
                    // No cached PIN: the user must enter one before decryption is attempted.
                    frmPassWord fp = new frmPassWord();
                    fp.ShowDialog();
                    strMessage = fp.passText;
                    if (fp.exit == "exit")
                    {
                        this.strPin = "";
                        return "";
                    }
                    if (strMessage == "")
                    {
                        this.strPin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return "";
                    }

                    string ret = oSeccom.GetType().InvokeMember("UserLogin", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strMessage }).ToString();

                    if (ret == "1")
                    {
                        this.strPin = strMessage;

                    }
                    else
                    {
                        MessageBox.Show("Ukey密码输入错误！");
                        this.strPin = "";
                        return "";
                    }
                }
                #endregion

                ShowLog("证书标示certID：" + CertID);
                // This check runs after the login steps. With no certificate ID, the user may
                // already have been prompted before getting this empty result.
                if (CertID == "")
                {
                    ShowLog("未检测到证书，请检查证书是否插好！");
                    return "";
                }
                ShowLog("证书标示certID：" + CertID);
                // DecodeP7EnvelopedData is given the certificate ID, not an exported certificate.
                return oSeccom.GetType().InvokeMember("DecodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData }).ToString();
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA数据解密异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 客户端脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the client-side script as text. It looks up page objects with ids oSeccom,
            // XTXAPP and pObj, and relies on $$, ThrowEx and the EpCaObj constructor existing on
            // the page.
            StringBuilder sb = new StringBuilder();
            string pwPage = "";
            if (HttpContext.Current != null)
            {
                // Outside a web request pwPage stays empty. The current millisecond (0 to 999)
                // varies the query string from call to call, and the dialog title and label travel
                // in the same URL.
                pwPage = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=密码输入框&Info=密码:";
            }
            // Script-level PIN cache, the browser counterpart of the strPin field.
            sb.AppendLine(" var strPin='';");

            // Same parsing as the C# GetCertID: the text before the first '&&&', then everything
            // after the first '||'.
            sb.AppendLine("function GetCertID() {"
               + "try{"
               + "var strContainerName1=$$('oSeccom').GetUserList();"
               + "var i=strContainerName1.indexOf('&&&');"
               + "var strOption=strContainerName1.substring(0,i);"
               + "return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);"
               + "}catch(ex){ThrowEx('读取锁信息出错！');}}"
               );
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}var rtn=$$('oSeccom').GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn= $$('oSeccom').GetUserInfo(GetCertID(), 1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('oSeccom').ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // Returns the first non-empty device serial, as GetDeviceNum does. With no devices, or
            // only empty serials, the result is ''.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn='';var keyCount= $$('XTXAPP').GetDeviceCount();for (i = 0; i < keyCount; i++) {var keySN =$$('XTXAPP').GetDeviceSNByIndex(i);if (rtn != keySN) {rtn = keySN;break;}}$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // ReadSealInfo(-1) reads every signature rather than one index.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').ExportUserCert(GetCertID()); var rtn= $$('oSeccom').GetCertInfo(strCert, 12);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The unqualified CheckPin and CheckPin2 here resolve to the global functions below,
            // which log in through oSeccom, not to the prototype CheckPin. A cached PIN is tried
            // first, and the dialog appears only if it fails or none is cached.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var rtn = ''; if(strPin!=null && strPin!=''){var flag1 = CheckPin(strPin);if(flag1!=1){var f = CheckPin2();if(f==0){return '';}} }else{ var f = CheckPin2();if(f==0){return '';} }var rtn= $$('oSeccom').SignData(GetCertID(),OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').ExportExChangeUserCert(GetCertID());return $$('oSeccom').EncodeP7EnvelopedData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty input returns '' before any PIN check or prompt.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';if(strPin!=null && strPin!=''){var flag1 = CheckPin(strPin);if(flag1!=1){var f = CheckPin2();if(f==0){return '';}} }else{var f = CheckPin2();if(f==0){return '';} }  var rtn = $$('oSeccom').DecodeP7EnvelopedData(GetCertID(),JiaMiData); if(rtn=='') alert('解密失败！！'); return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = DJCA,OU = DJCA,O = DJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // This prototype method checks the PIN through an 'iWebOA' page object rather than
            // oSeccom. It returns 2 for an empty PIN and otherwise that object's result, caching
            // the PIN only on '1'.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} var rtn = $$('iWebOA').CheckUserPin(11, pwd, ''); if(rtn == '1'){strPin = pwd;}else{strPin='';} return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // Returns 2 for an empty PIN, 1 when UserLogin accepts it and 0 otherwise, updating
            // strPin to match.
            sb.AppendLine("function CheckPin(pwd) { if(pwd==''){strPin = ''; return 2;}var certID=GetCertID(); var rtn = $$('oSeccom').UserLogin(certID,pwd);if(rtn==1){strPin = pwd; return 1;}else{strPin = '';return 0;}}");
            // showModalDialog returns undefined when closed without a value. That counts as a
            // cancel and returns 0 without an alert, while an empty or rejected entry alerts
            // before returning 0.
            sb.AppendLine("function CheckPin2() { var pwd=window.showModalDialog('" + pwPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return 0;}  var flag = CheckPin(pwd);if(flag==1){ strPin = pwd; return 1;}else{strPin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return 0;} }"
               );
            // 读取印章信息
            sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            // The preceding ReadSealInfo builds entries of the form '1-name@@@data' joined by
            // '|||', with a 1-based index. xh of -1 takes every signature, and any other value
            // takes only that index. It returns '' when LoadSignature(true) is truthy or the text
            // is 10 characters or shorter.
            return sb;
        }

        /// <summary>
        /// 客户端脚本COM
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits hidden zero-size object tags. The ids pObj, oSeccom and XTXAPP are looked up
            // by the EpClientJS script, and the oSeccom and XTXAPP class ids match those CAInit
            // and GetDeviceNum create on the desktop side.
            StringBuilder sb = new StringBuilder();
            // 印章操作
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            // 压缩解压
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:FCAA4851-9E71-4BFE-8E55-212B5373F040' height='0' width='0' id='oSeccom'></object>");

            //获取加密设备CA硬件介质号信息
            sb.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='XTXAPP'></object>");

            return sb;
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
            return "2";
        }

        /// <summary>
        /// Returns an empty builder, so nothing is added here for this device.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 密码校验
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Hosts the control on a Form that is never shown, wrapping BeginInit/EndInit around
            // adding it, the usual AxHost sequence for getting the control created before its
            // methods are called.
            AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
            Form tempForm = new Form();
            ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
            tempForm.Controls.Add(axDocEdit);
            ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

            try
            {
                //校验用户
                int iRet = axDocEdit.CheckUserPin(11, strPwd, "");
                // Returns 1 for an accepted PIN, 0 for any other device result and 2 when the
                // check call itself throws.
                if (iRet == 1)
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA驱动密码校验失败：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return 2;
            }
            finally
            {
                axDocEdit = null;
            }
        }

        /// <summary>
        /// 硬件介质号,CA
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // A fresh enumeration object is created on every call. Creation happens outside the
            // try, so a creation failure propagates to the caller instead of becoming "".
            Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
            object xtxapp = Activator.CreateInstance(xtxAppType);

            try
            {
                string rtn = "";
                var count = Convert.ToInt32(xtxapp.GetType().InvokeMember("GetDeviceCount", BindingFlags.InvokeMethod, null, xtxapp, new object[] { }).ToString());
                for (int i = 0; i < count; i++)
                {
                    var keySN = xtxapp.GetType().InvokeMember("GetDeviceSNByIndex", BindingFlags.InvokeMethod, null, xtxapp, new object[] { i }).ToString();
                    // rtn is still empty here, so the first non-empty serial is returned at once
                    // and empty serials are skipped. Example: serials "", "K7" give "K7"; zero
                    // devices gives "".
                    if (rtn != keySN)
                    {
                        rtn = keySN;
                        return rtn;
                    }
                }

                return rtn;
            }
            catch (Exception objErr)
            {
                ShowLog("ZGDJCA驱动获取硬件介质号异常：" + objErr.Message + Environment.NewLine + "ZGDJCA错误堆栈为：" + objErr.StackTrace);
                return "";
            }
            finally
            {
                xtxapp = null;
            }
        }

        /// <summary>
        /// 证书类型，这个用于电子投标文件制作工具中标识证书类型，1 表示签名/加密分离证书，2表示签名加密一体证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Looks up the encrypted PIN stored for deviceNum and decrypts it. A missing value or any
        /// exception yields "".
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string tmpPin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (tmpPin != "")
                {
                    // The 3DES key is the serial padded with '0' or cut to exactly 8 characters:
                    // "AB12" becomes "AB120000", and "ABCDEFGHIJ" becomes "ABCDEFGH".
                    return ComFunction.Decrypt3DES(tmpPin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            string registData = "";
            // The subkey is opened with write access. A missing subkey returns null and the result
            // stays "".
            Microsoft.Win32.RegistryKey aimDir = root.OpenSubKey(subkey, true);
            if (aimDir != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws and the empty
                    // catch leaves registData as "".
                    registData = aimDir.GetValue(name).ToString();
                }
                catch (System.Exception)
                {
                }
            }
            return registData;
        }
    }
}
