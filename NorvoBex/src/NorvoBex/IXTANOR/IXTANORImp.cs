/*
 * Connects a CommonCA provider to a USB key through COM SDKs. A certificate collection object
 * loads the key's certificates, and two server SDK objects are pointed at separate endpoints.
 * CertInit and the signing, content and verification methods each rerun Init and then GetUserList
 * before they read the certificate at index cb_userName. GetCertSN, GetCertUnitName and
 * CheckUserPin rely on an earlier load. A PIN cached in tempPin is pushed into the loaded
 * certificates, and CheckUserPin replaces it only after a trial signature succeeds. GetPinFromUser
 * looks for a stored PIN in the current user's registry before it falls back to a password dialog.
 */
using HBCAPDFSEALOCX;
using System;
using System.Windows.Forms;

namespace NorvoBex.IXTANOR
{
    /// <summary>
    /// 湖北省第三方CA证书模块。
    /// </summary>
    internal class IXTANORImp : CommonCA
    {
        /// <summary>
        /// Registry path under the current user read by GetUserPin. Each value name is a device
        /// number, and its data is decrypted with a key built from that number.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";

        /// <summary>
        /// Session PIN, where empty means none is known yet. GetUserList copies it into every
        /// loaded certificate, SignData sets it before signing, and CheckUserPin overwrites it only
        /// after a test signature succeeds.
        /// </summary>
        private string tempPin = "";

        /// <summary>
        /// Executable in the application startup folder. GetPinFromUser tries the registry lookup
        /// only when this file exists.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";

        private object GMCom;

        /// <summary>
        /// Index into certsSdk of the certificate the operations use. It is only ever assigned 0,
        /// so the first loaded certificate is always chosen.
        /// </summary>
        private int cb_userName;

        /// <summary>
        /// Returned as-is by GetProgID, including the empty first entry.
        /// </summary>
        private string[] ProgIDS = new string[2]
        {
         "",
         "SIGNX.SignXCtrl.1"
        };

        private HBCAPDFSEALOCX.PdfViewer pdfViewer1;

        /// <summary>
        /// Recreated by every Init call, so each public operation that calls Init works on a fresh
        /// collection and drops the earlier one.
        /// </summary>
        private UCAPICOMLib.CertificateCollectionXClass certsSdk;

        private SVS_S_SDK_COMLib.CSVS_S_SDK serverSdk;

        private SVS_S_SDK_COMLib.CSVS_S_SDK tssSdk;

        /// <summary>
        /// Shared between CheckUserPin, GetCertSN, GetCertUnitName and DataVerify, so each of them
        /// replaces whatever the previous call left here.
        /// </summary>
        private UCAPICOMLib.CertificateXClass cert;

        public override int CAType()
        {
            return 375;
        }

        public override int CAInit(int CAType)
        {
            // Returns 1 once the COM object is created from the fixed class id. It returns 0 after
            // logging the message and stack when the lookup or instantiation throws.
            try
            {
                GMCom = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307")));
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBNewCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Loads the key's certificates and returns 1 only when both Init and GetUserList
            // succeed. Either failure shows a message box and returns 0, and an exception is
            // logged and also returns 0.
            try
            {
                if (!Init(out string errMsg))
                {
                    MessageBox.Show("初始化失败: " + errMsg);
                    return 0;
                }
                bool userList = GetUserList(out errMsg);
                if (!userList)
                {
                    MessageBox.Show("获取用户列表失败: " + errMsg);
                    return 0;
                }
                cb_userName = 0;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRIBEZANewCA证书初始化异常：" + ex.Message + Environment.NewLine + "BRIBEZANewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Prefers RSA certificates and falls back to SM2. For example, on a key holding only an
        /// SM2 certificate, the first Load finds Size 0, the filter becomes "sm2", and the second
        /// Load finds one certificate.
        /// </summary>
        private bool GetUserList(out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            // Needs certsSdk already created by Init. This line sits outside the try, so an
            // exception here reaches the caller instead of becoming errMsg.
            certsSdk.CF_CertAlg = "";
            try
            {
                certsSdk.CF_CertAlg = "rsa";
                if (certsSdk.Load() != 0 || certsSdk.Size == 0)
                {
                    certsSdk.CF_CertAlg = "sm2";
                }
                // Runs whichever filter was chosen above, so with RSA certificates present the
                // collection is loaded a second time with the same filter.
                if (certsSdk.Load() != 0)
                {
                    // The message carries the SDK's LastError code and ErrorString text from the
                    // failed Load.
                    errMsg = string.Format("加载证书异常, 错误码: {0}, 错误信息: {1}", certsSdk.LastError.ToString(), certsSdk.ErrorString);
                    return result;
                }
                if (certsSdk.Size == 0)
                {
                    errMsg = "没有检测到证书, 请插入Key!";
                    return result;
                }
                // Gives each loaded certificate the cached PIN, which is still empty if no PIN has
                // been verified or fetched yet.
                for (int i = 0; i < certsSdk.Size; i++)
                {
                    ((UCAPICOMLib.CertificateXClass)certsSdk.GetAt(i)).setUserPIN(tempPin);
                }
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                result = false;
                return result;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates a new collection, sets its key usage and crypto interface values before any
        /// Load, then configures the server SDKs. It returns false with errMsg taken from
        /// ServerInit or from the exception message.
        /// </summary>
        private bool Init(out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            try
            {
                certsSdk = new UCAPICOMLib.CertificateCollectionXClass();
                certsSdk.CF_KeyUsage = 32;
                certsSdk.CryptoInterface = 1;
                if (!ServerInit(out errMsg))
                {
                    return result;
                }
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                result = false;
                errMsg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Host, ports, paths and timeouts are fixed strings, with the numbers parsed by
        /// Convert.ToInt32. Each SOF_SetServerInfo call must return 0, and the second SDK object is
        /// created only after the first one succeeds.
        /// </summary>
        private bool ServerInit(out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            serverSdk = new SVS_S_SDK_COMLib.CSVS_S_SDKClass();
            string pszAddress = "203.0.113.10";
            int port = Convert.ToInt32("8082");
            string pszURL = "/hbcaDSS/hbusiness";
            int timeout = Convert.ToInt32("80");
            if (serverSdk.SOF_SetServerInfo(pszAddress, port, pszURL, timeout) != 0)
            {
                errMsg = "初始化DSS失败!";
                return result;
            }
            tssSdk = new SVS_S_SDK_COMLib.CSVS_S_SDKClass();
            string pszAddress2 = "203.0.113.10";
            int port2 = Convert.ToInt32("8084");
            string pszURL2 = "/hbcaTSS/hbusiness";
            int timeout2 = Convert.ToInt32("80");
            if (tssSdk.SOF_SetServerInfo(pszAddress2, port2, pszURL2, timeout2) != 0)
            {
                errMsg = "初始化TSS失败!";
                return result;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// 获取证书公钥。
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // A failed Init or GetUserList only shows a message. The code still reads the
                // certificate at cb_userName afterwards, and any exception from that read is
                // caught below and becomes an empty string.
                if (!Init(out string errMsg))
                {
                    MessageBox.Show("初始化失败: " + errMsg);
                }
                else if (!GetUserList(out errMsg))
                {
                    MessageBox.Show("获取用户列表失败: " + errMsg);
                }
                else
                {
                    cb_userName = 0;
                }
                UCAPICOMLib.CertificateXClass certificateXClass = (UCAPICOMLib.CertificateXClass)certsSdk.GetAt(cb_userName);
                if (certificateXClass == null)
                {
                    ShowLog("获取证书对象失败!");
                    return "";
                }
                // Returns the Content string of the selected certificate, or an empty string when
                // GetAt yields null.
                return certificateXClass.Content;
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 无此功能，加密时的接收方证书需直接使用可信个人证书库中的公钥进行加密
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN值。
        /// </summary>
        /// <param name="WhichDN">标识是使用者还是颁发者</param>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 加密会话密钥
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            return "";
        }


        /// <summary>
        /// 签名。
        /// </summary>
        /// <param name="strData">原文。</param>
        /// <param name="nDigest">摘要算法。</param>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Same load sequence as GetCertConext, where failures are shown and the code then
                // continues to GetAt.
                if (!Init(out string errMsg))
                {
                    MessageBox.Show("初始化失败: " + errMsg);
                }
                else if (!GetUserList(out errMsg))
                {
                    MessageBox.Show("获取用户列表失败: " + errMsg);
                }
                else
                {
                    cb_userName = 0;
                }
                UCAPICOMLib.CertificateXClass certificateXClass = (UCAPICOMLib.CertificateXClass)certsSdk.GetAt(cb_userName);
                if (certificateXClass == null)
                {
                    ShowLog("获取证书对象失败!");
                    return "";
                }
                // Sets the cached PIN on this certificate object right before signing, in addition
                // to what GetUserList applied.
                certificateXClass.UserPIN = tempPin;
                // Builds a PKCS#7 signature over strData with the second argument fixed at 1. A
                // null or empty result shows a message and returns an empty string.
                string p7Signature = certificateXClass.PKCS7String(strData, 1);
                if (string.IsNullOrEmpty(p7Signature))
                {
                    MessageBox.Show("签名失败！");
                    return "";
                }
                return p7Signature;
            }
            catch (Exception ex)
            {
                // The log entry includes the original text along with the message and stack trace.
                ShowLog("HBNewCA签名异常：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 签名验签的方法
        /// </summary>
        /// <param name="strOrgData">签名原文</param>
        /// <param name="strCer">验签证书</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">时间戳服务器地址</param>
        /// <param name="intPort">时间戳服务器端口</param>
        /// <param name="intSerVerify">0=本地校验 1=服务器校验</param>
        /// <returns>0=验签失败 1=验签成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (!Init(out string errMsg))
                {
                    MessageBox.Show("初始化失败: " + errMsg);
                }
                else if (!GetUserList(out errMsg))
                {
                    MessageBox.Show("获取用户列表失败: " + errMsg);
                }
                else
                {
                    cb_userName = 0;
                }
                // Verifies with a newly created certificate object, passing only the original text
                // and the signature value to PKCS7Verify. A return of 0 maps to "1", and any other
                // code or an exception maps to "0".
                cert = new UCAPICOMLib.CertificateXClass();
                if (cert.PKCS7Verify(strOrgData, StrDs) != 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("HBNewCA验签异常：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 输出客户端js内容。
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder js = new System.Text.StringBuilder();
            if (System.Web.HttpContext.Current != null)
            {
                string pwdPageUrl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Emits browser script that declares global variables and attaches methods to
            // EpCaObj.prototype. Each method is wrapped in a try/catch that reports a fixed
            // message through ThrowEx.
            js.AppendLine("var certs=''; var signCert=''; var certsArr=''; ");
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ } catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function() { try{  return SignCert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function() { try{  $$('[PID]EPublicKey').value='';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{  $$('[PID]CN').value=''; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{$$('[PID]DeviceNum').value=''; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{  $$('[PID]CK').value='';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ $$('[PID]QZ').value=''; return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  $$('[PID]YXQ').value='';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{  $$('[PID]DS').value='';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{  }catch(ex){ThrowEx('数据验签出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ } catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{  }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return ''; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return js;
        }

        /// <summary>
        /// 输出客户端obj内容。
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder();
        }

        /// <summary>
        /// 输出客户端js内容。
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder js = new System.Text.StringBuilder();
            // Reads HttpContext.Current without a check, so this must be called while a web
            // request is being handled.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // Script references are built relative to the application root, so the JavaScript/hb
            // folder must exist under that path.
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/hb/jquery-3.4.1.js\"></script>");
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/hb/multibrowser.js\"></script>");
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/hb/usbkeyMonitor2.js\"></script>");
            return js;
        }

        /// <summary>
        /// 输出客户端对象id。
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Checks a PIN by setting it on the current certificate and signing a fixed test string.
        /// An empty signature returns 0, success caches the PIN and returns 1, and an exception is
        /// logged and returns 2. It relies on certsSdk having been loaded earlier.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                cert = (UCAPICOMLib.CertificateXClass)certsSdk.GetAt(cb_userName);
                if (cert == null)
                {
                    MessageBox.Show("获取证书对象失败!");
                }
                cert.UserPIN = strPwd;
                if (cert.PKCS7String("ABC123", 1) == "")
                {
                    return 0;
                }
                // The PIN is cached only after the test signature succeeds, so a wrong PIN never
                // replaces the cached one.
                tempPin = strPwd;
                cert.setUserPIN(tempPin);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBNewCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Returns the cached PIN when there is one. Otherwise, if the tool file exists, it tries
        /// the registry PIN for the device number, and if that gives nothing it shows frmPassWord
        /// modally. Any exception returns an empty string.
        /// </summary>
        public string GetPinFromUser()
        {
            try
            {
                if (tempPin == "")
                {
                    if (System.IO.File.Exists(DetectionToolPath))
                    {
                        string deviceNum = GetDeviceNum();
                        // A null device number ends the lookup with an empty string, and no dialog
                        // is shown.
                        if (deviceNum == null)
                        {
                            return "";
                        }
                        tempPin = GetUserPin(deviceNum);
                        if (!string.IsNullOrEmpty(tempPin))
                        {
                            return tempPin;
                        }
                    }
                    frmPassWord frmPassWord = new frmPassWord();
                    frmPassWord.ShowDialog();
                    // Whatever the dialog returns is cached, including an empty string, and later
                    // calls then repeat the lookup because tempPin is still empty.
                    tempPin = frmPassWord.passText;
                }
                return tempPin;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string when the registry has no value for the device or when decryption
        /// throws.
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string registryData = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (registryData != "")
                {
                    // The key is the device number padded with '0' to eight characters and then
                    // cut to eight. For example, "12345" becomes "12345000" and "1234567890"
                    // becomes "12345678".
                    return ComFunction.Decrypt3DES(registryData, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads from whichever collection the last Init loaded. If none was loaded, the
                // exception is logged and an empty string is returned.
                cert = (UCAPICOMLib.CertificateXClass)certsSdk.GetAt(cb_userName);
                if (cert == null)
                {
                    MessageBox.Show("获取证书对象失败!");
                }
                return cert.getSerialNumber();
            }
            catch (Exception ex)
            {
                ShowLog("HBNewCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Returns the friendly name of the selected certificate as the unit name, and logs
                // and returns an empty string on any exception.
                cert = (UCAPICOMLib.CertificateXClass)certsSdk.GetAt(cb_userName);
                if (cert == null)
                {
                    MessageBox.Show("获取证书对象失败!");
                }
                return cert.getFriendlyName();
            }
            catch (Exception ex)
            {
                ShowLog("HBNewCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Opens the subkey with write access. A missing subkey returns an empty string. A missing
        /// value makes GetValue return null, so ToString throws, the empty catch swallows it, and
        /// the method also returns an empty string.
        /// </summary>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {

            string result = "";
            Microsoft.Win32.RegistryKey registryKey = root.OpenSubKey(subkey, true);
            if (registryKey != null)
            {
                try
                {
                    result = registryKey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// 获取证书类型;
        /// </summary>
        /// <returns>0表示单证书,1表示双证书</returns>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
