/*
 * Adapts a certificate driver to the CommonCA interface; the driver is a COM object called by
 * reflection-based late binding. The COM object is created by CAInit, or on demand by CheckUserPin
 * and GetDeviceNum. FS_Login then takes the first user the driver lists and caches its container
 * name and both certificates in fields that the getters and crypto methods read. Key operations
 * call FS_Login(true), which uses the cached PIN, a PIN decrypted from the registry by device
 * number, or a dialog. EpClientObj and EpClientJS emit the page objects and the browser script
 * that drive the same driver on the client.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Web.Configuration;
using System.Web;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Configuration;
using System.Reflection.Emit;
namespace NorvoBex.FSNewCA
{
    /// <summary>
    /// All driver state lives in instance fields shared by every method. CertInit, or another
    /// successful FS_Login, must run before the certificate getters return anything. The cached pin
    /// survives between calls until a failed login clears it.
    /// </summary>
    internal class FSNewCAImp : CommonCA
    {
        //驱动对象
        private object GMCom;
        //函数执行结果
        private object ret = null;
        //用户证书容器名
        private string containernametemp;
        //用户证书容器名
        private string containername;
        //用户证书
        private string sigCert;
        /// <summary>
        /// Text of the exchange certificate exported by FS_Login. GetEncryptSK encrypts to it when
        /// no certificate file exists, and GetCertValidDate parses it locally for the expiry date.
        /// </summary>
        private string encCert;
        //密码
        private string pin = "";
        /// <summary>
        /// Resolved once per instance from the executable's startup folder. GetPinFromUser only
        /// tries the registry PIN lookup when a file exists at this path.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";
        /// <summary>
        /// Two ProgIDs that GetProgID returns as-is; nothing else in this class reads them.
        /// </summary>
        private string[] ProgIDS = new string[] { "gdca_sof_com.SofMain.1", "TRUSTSTMAPPDF.TrustStmapPdfCtrl.1" };
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER whose value names are device numbers and whose values are
        /// the encrypted PINs that GetUserPin decrypts.
        /// </summary>
        private static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        /// <summary>
        /// 获取软件类型 软件返回376
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant type code for this adapter. It does not depend on the CAType argument
            // passed to CAInit.
            return 376;
        }

        /// <summary>
        /// 获取控件插件Progid
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the shared array itself, so a caller that writes into it changes what later
            // calls see.
            return ProgIDS;
        }

        /// <summary>
        /// CA驱动初始化
        /// </summary>        
        /// <param name="CAType">0：清华辰方 1：清华紫光 2：北京数字证书 3：网证通 4：方正</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The CAType argument is not used. The object is always created from the fixed
                // CLSID that EpClientObj also writes into the page's object tag.
                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);
            }
            catch (Exception ex)
            {
                // Any creation failure, such as an unregistered class, is logged with its stack
                // and reported as 0. GMCom keeps its previous value because the assignment never
                // happens.
                ShowLog("FSNewCA驱动初始化异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            // 1 only means the COM object exists; CertInit must still run before any certificate
            // is cached.
            return 1;
        }

        /// <summary>
        /// 用户证书初始化
        /// </summary>        
        /// <param name="CertType">用户证书类型 0：IE证书仓库 1：USBKEY硬证书</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Both arguments are ignored. A login without a PIN refreshes containername,
                // sigCert and encCert from the first listed user, which every certificate getter
                // depends on.
                if (FS_Login(false))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and mapped to 0. This includes the NullReferenceException
                // raised when CAInit never ran and GMCom is null.
                ShowLog("FSNewCA证书初始化异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// CA关闭
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // Only drops the reference; the cached certificates and pin stay set. Later calls that
            // dereference GMCom throw inside their try blocks and return their failure values,
            // while CheckUserPin and GetDeviceNum recreate the object.
            GMCom = null;
        }
        /// <summary>
        /// 登录获取签名证书
        /// </summary>
        /// <param name="isNeedPwd"></param>
        /// <returns></returns>
        private bool FS_Login(bool isNeedPwd)
        {
            // Configuration call with fixed arguments that must succeed before enumeration. ret is
            // a shared field, so each step overwrites the previous result.
            ret = GMCom.GetType().InvokeMember("SOF_Config",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { 11, 1048576 });
            // Convert.ToInt16 turns a null ret into 0, so a null result counts as success here.
            if (Convert.ToInt16(ret) != 0)
            {
                return false;
            }
            //枚举用户
            string slist = GMCom.GetType().InvokeMember("SOF_GetUserList",
                   BindingFlags.InvokeMethod, null,
                   GMCom, new object[] { }).ToString();
            // The driver reports errors through SOF_GetLastError rather than exceptions, so each
            // driver call is followed by this check.
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("枚举用户失败SOF_GetUserList:" + ret.ToString());
                return false;
            }
            //判断用户
            if (slist == "")
            {
                ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                return false;
            }

            // Entries are separated by "&&&" and fields within an entry by "||", and only the
            // first entry is used. Example: "A||B&&&C||D" gives users ["A||B", "C||D"], uinfo
            // ["A", "B"] and containername "B".
            string[] users = slist.Split(new string[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);

            // The raw first entry is kept in containernametemp; only its second field is used
            // afterwards.
            containernametemp = users[0];

            string[] uinfo = containernametemp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            // An entry without a second "||" field makes this index throw. FS_Login has no catch
            // of its own, so the calling method's catch turns this into its failure result.
            containername = uinfo[1];


            // The signing certificate is exported once and cached; the getters read this cached
            // text instead of asking the driver again.
            sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { containername }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                   BindingFlags.InvokeMethod, null,
                   GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret.ToString());
                return false;
            }


            // Exported the same way as the signing certificate. A failure here returns false but
            // leaves the newly assigned containername and sigCert in place.
            encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { containername }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                   BindingFlags.InvokeMethod, null,
                   GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret.ToString());
                return false;
            }


            // Only key operations pass true; reading certificates works without a PIN.
            if (isNeedPwd)
            {
                //获取密码
                if (pin == "") { GetPinFromUser(); }
                // The text "undefined" is rejected the same way as an empty PIN, before the driver
                // is called.
                if (pin == "" || pin == "undefined")
                {
                    return false;
                }

                //登录KEY
                GMCom.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, GMCom, new object[] { uinfo[1], pin });
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                // Unlike the earlier checks this converts with ToInt32. On failure the cached pin
                // is cleared so the next key operation asks again. The remaining retry count is
                // then shown in a Windows Forms message box.
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    int ilast = Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }));
                    System.Windows.Forms.MessageBox.Show("剩余密码重试次数 " + ilast);
                    return false;
                }
            }

            // A successful login leaves pin cached, so later FS_Login(true) calls skip both the
            // registry lookup and the dialog.
            return true;
        }

        #region 获取PIN密码
        /// <summary>
        /// 获取注册表中指定的数据
        /// </summary>
        /// <param name="root">根目录</param>
        /// <param name="subkey">子目录</param>
        /// <param name="name">键名</param>
        /// <returns></returns>
        private static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            // Returns empty when the subkey is missing or the value is absent. An absent value
            // makes ToString throw on null, and the empty catch swallows that.
            string result = "";
            // The subkey is opened with write access requested; afterwards only GetValue is used.
            RegistryKey item = root.OpenSubKey(subkey, true);
            if (item != null)
            {
                try
                {
                    result = item.GetValue(name).ToString();//相应键的键值；
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// 获取PIN密码
        /// </summary>
        /// <returns></returns>
        private string GetPinFromUser()
        {
            try
            {
                // When a pin is already cached it is returned with no lookup. FS_Login ignores
                // this method's return value and reads the pin field, so the assignments below are
                // what matter.
                if (pin == "")
                {
                    //判断是否存在检测工具
                    if (File.Exists(DetectionToolPath))
                    {
                        //读取介质号
                        string strDeviceNum = GetDeviceNum();
                        // GetDeviceNum runs FS_Login(false) itself, which re-exports the
                        // certificates before the device number is read. It returns an empty
                        // string rather than null when it fails.
                        if (strDeviceNum != null)
                        {
                            string strPin = "";
                            // The registry lookup comes first; only a non-empty decrypted PIN
                            // skips the dialog.
                            strPin = GetUserPin(strDeviceNum);
                            if (!string.IsNullOrEmpty(strPin))
                            {
                                pin = strPin;
                                return pin;
                            }
                        }
                    }
                    //弹出密码输入框
                    frmPassWord frm = new frmPassWord();
                    // The dialog is modal. Whatever passText holds after it closes becomes the
                    // cached pin, and FS_Login then rejects empty or "undefined".
                    frm.ShowDialog();
                    pin = frm.passText;
                }
                return pin;
            }
            catch (Exception)
            {
                // Any exception returns empty and leaves pin as it was.
                return "";
            }
        }
        /// <summary>
        /// 从注册表中获取对应介质号的PIN
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <returns></returns>
        private static string GetUserPin(string deviceNum)
        {
            try
            {
                // The device number is used as the registry value name.
                string str = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (str != "")
                {
                    // The 3DES key is the device number padded with '0' to eight characters, or
                    // cut to its first eight. For example "1234" becomes "12340000" and
                    // "ABCDEFGHIJ" becomes "ABCDEFGH".
                    return ComFunction.Decrypt3DES(str, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                // No stored value and a decryption exception both give empty, which GetPinFromUser
                // treats as no stored PIN.
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion


        private string GetIssuerFS()
        {
            // The FSCerDN application setting overrides the built-in list. EpClientJS reads the
            // same setting before calling this.
            string IssuerFS = ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(IssuerFS))
            {
                // Built-in issuer list in the format the CA type lookups expect. '@' separates
                // groups and ';' separates entries within a group, and a group's position becomes
                // the CA type number.
                IssuerFS = "keyid:77:43:09:10:F7:15:8B:3A:B0:11:D2:4C:7B:07:94:04:F0:14:54:46;keyid:95:4D:13:1F:6B:21:91:09:6F:16:12:8A:65:BC:0B:56:0B:11:6B:C8;keyid:11:8F:E3:FD:39:19:1D:9C:19:1F:49:37:6E:AC:44:8C:55:EA:14:BD@keyid:C9:ED:D1:C9:81:60:83:37:75:67:E6:C7:07:69:7C:8D:12:AB:AB:FC;keyid:54:1D:35:C6:6D:2D:4F:8C:A9:28:F5:BF:2B:59:47:9B:29:38:4C:5C;keyid:0C:7B:EB:62:73:03:75:FA:8C:4A:24:0C:F6:8F:3B:21:65:7E:17:E9;keyid:06:B9:1F:D5:9D:B2:0C:F1:C4:84:74:42:C2:30:25:E2:09:DA:56:D8;keyid:B1:47:64:44:19:5F:65:CC:40:BB:06:4B:E9:79:04:E0:1E:EC:B5:4E;keyid:2D:09:43:82:F9:4A:57:6A:84:26:B0:75:F7:B3:AB:D4:F9:DC:C1:6F;keyid:B2:A3:D9:0F:62:06:4A:23:7C:9C:9B:BD:5A:3A:0C:E2:F9:7C:A2:70;keyid:5A:0A:C6:9C:63:4D:3A:6B:CE:5C:2F:EF:18:37:4E:FE:90:90:4A:EB;keyid:1C:6F:2E:FA:3B:4C:05:60:DA:70:E4:6F:2B:FE:5E:5A:4A:A3:D7:18;keyid:86:5B:3A:66:CF:B9:DF:45:1A:0D:DD:F9:8A:E0:A5:51:FA:31:F1:9D;keyid:06:84:94:44:8D:EB:A4:EA:F2:16:52:9E:25:92:11:79:B4:A5:2A:E9;keyid:08:8F:C8:40:40:82:1E:84:A3:FB:4C:6C:CE:91:A4:D1:5A:A2:C6:C6;keyid:F1:D4:F7:43:0D:02:0D:A0:BD:C0:51:A4:70:78:04:03:FB:B9:47:45@keyid:1F:E6:CF:D4:8F:C5:22:2A:97:4A:29:8A:15:E7:16:C9:92:34:C4:B6;keyid:AC:3B:EC:AF:0C:A3:50:0E:EF:AF:AF:B4:4F:6C:3B:DB:D1:57:D2:89;keyid:FB:B7:D4:56:17:58:8C:23:7D:D5:F8:42:01:D4:ED:77:9B:57:EB:E9@keyid:0D:0F:22:0B:72:A3:A1:D4:7D:BA:18:91:F7:C6:2F:3B:AB:00:8B:6B;keyid:45:EA:37:8D:72:3F:B5:A6:04:6F:C3:2A:C9:AD:DD:EE:E6:CB:4E:8D;keyid:51:2D:67:DB:FC:BC:E6:65:2D:C8:4E:6A:62:57:7F:09:8D:92:E3:A9;keyid:8A:7B:46:5A:CE:11:65:D8:53:B9:51:7A:42:EF:47:3D:0A:8C:B8:E8;keyid:6A:75:4B:7F:23:60:22:9D:DC:96:09:4B:5A:B3:10:32:57:4F:60:EA";
            }
            return IssuerFS;
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Info type 2 is read from the cached sigCert, so a login must have succeeded
                // first.
                string strSn = GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { sigCert, 2 }).ToString();
                return strSn;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        private int GetCAType()
        {
            try
            {
                // The issuer text (info type 17) is matched against GetIssuer(), not
                // GetIssuerFS(). The groups are split on '@' and the entries on ';', and the index
                // of the first group with an entry contained in the text is returned. Example: for
                // "a;b@c;d" and text containing "d", the result is 1.
                string certCaType = GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { sigCert, 17 }).ToString();
                string[] userBfjgS = GetIssuer().Split(new char[] { '@' });
                for (int i = 0; i < userBfjgS.Length; i++)
                {
                    string[] strUserBfjg = userBfjgS[i].Split(new char[] { ';' });
                    for (int j = 0; j < strUserBfjg.Length; j++)
                    {
                        if (certCaType.Contains(strUserBfjg[j]))
                        {
                            return i;
                        }
                    }
                }
                // 5 means that no group matched; the catch below also returns 5.
                return 5;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取锁CA公司类型异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return 5;
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Info type 50 of the signing certificate; the IE script's ClientSignCertCN reads
                // the same type.
                string strSn = GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { sigCert, 50 }).ToString();
                return strSn;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                string strNotAfter;

                // Parses encCert locally with X509Certificate2 instead of asking the driver. The
                // bytes passed in are the UTF-8 encoding of the exported certificate text, and any
                // parse error is logged and returns empty.
                System.Security.Cryptography.X509Certificates.X509Certificate2 PubCert =
                    new System.Security.Cryptography.X509Certificates.X509Certificate2(
                        System.Text.Encoding.UTF8.GetBytes(encCert)
                    );
                DateTime DataMin = PubCert.NotAfter;

                // DateTime.ToString() follows the current thread culture, so the format varies by
                // machine settings.
                strNotAfter = DataMin.ToString();
                return strNotAfter;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取发证机关(颁发者）
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored; info type 34 of the signing certificate is always returned.
                string issuerDN = GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { sigCert, 34 }).ToString();
                return issuerDN;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // No driver call is made: the text cached by the last FS_Login is returned, or
                // null if none has run.
                return sigCert;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">签名原文</param>
        /// <param name="nDigest">摘要算法（暂未用）</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                string sds = "";
                // Signing needs a PIN login; if the login fails, empty is returned without calling
                // the driver. nDigest is not used.
                if (FS_Login(true))
                {
                    sds = GMCom.GetType().InvokeMember("SOF_SignData",
                      BindingFlags.InvokeMethod, null,
                      GMCom, new object[] { containername, strData }).ToString();
                }
                return sds;
            }
            catch (Exception ex)
            {
                // The log text includes the data that was to be signed.
                ShowLog("FSNewCA签名异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">验签原文</param>
        /// <param name="strCer">验签签名证书公钥</param>
        /// <param name="StrDs">验签签名值</param>
        /// <param name="nDigest">摘要算法（暂未用）</param>
        /// <param name="strAddress">服务器地址（验签）</param>
        /// <param name="intPort">端口（验签）</param>
        /// <param name="intSerVerify">是否服务器验签（0不服务器验签 1服务器验签）</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The server address, port, mode and digest arguments are ignored. Verification
                // also goes through a PIN login.
                if (FS_Login(true))
                {
                    ret = GMCom.GetType().InvokeMember("SOF_VerifySignedData",
                     BindingFlags.InvokeMethod, null,
                     GMCom, new object[] { strCer, strOrgData, StrDs });
                }
                else
                {
                    // After a failed login ret still holds the last value FS_Login stored, and a
                    // nonzero number converts to true. Resetting it to null makes
                    // Convert.ToBoolean return false, so the result is "0".
                    ret = null;
                }
                if (Convert.ToBoolean(ret))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA验签异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 服务器验签 目前无法验签 跳过
        /// </summary>
        /// <param name="OrgDate">验签原文</param>
        /// <param name="Cer">验签签名证书公钥</param>
        /// <param name="Ds">验签签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns "0" without contacting any server, so the catch below is never reached.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "FSNewCA服务器验签异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "1"; ;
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
                // Returns the exchange certificate cached by the last FS_Login, or null.
                return encCert;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 密钥加密
        /// </summary>
        /// <param name="strData">加密信息</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encData = "";
            // An existing file path selects encryption to that certificate. Otherwise the device's
            // own exchange certificate cached in encCert is used.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tFSNewCA使用软证书加密");
                //软证书加密
                try
                {
                    // Runs the driver's configuration and enumeration steps before encrypting; the
                    // login result is not checked.
                    FS_Login(false);
                    //读加密证书 
                    String EncodeCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    //去格式
                    EncodeCert = EncodeCert.Replace("\r", "");
                    // Stripping the PEM marker lines and the CR/LF characters leaves only the
                    // base64 body. A file of BEGIN line, "MIIB...", END line becomes "MIIB...".
                    EncodeCert = EncodeCert.Replace("\n", "");
                    encData = GMCom.GetType().InvokeMember("SOF_EncryptData",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { EncodeCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FSNewCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                    encData = "";
                }
            }
            else
            {
                ShowLog("\tFSNewCA使用CA锁加密");
                //读Key加密
                try
                {
                    // This branch performs no login, so encCert must already be set by an earlier
                    // CertInit or login.
                    encData = GMCom.GetType().InvokeMember("SOF_EncryptData",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { encCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FSNewCA读Key加密异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                    encData = "";
                }
            }
            return encData;
        }
        /// <summary>
        /// 密钥解密
        /// </summary>
        /// <param name="strData">解密信息</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string str = "";
                // Decryption uses the private key, so it requires a PIN login; empty is returned
                // when the login fails.
                if (FS_Login(true))
                {
                    str = GMCom.GetType().InvokeMember("SOF_DecryptData",
                       BindingFlags.InvokeMethod, null,
                       GMCom, new object[] { containername, strData }).ToString();
                }
                return str;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA数据解密异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端js插件函数，表单提交时用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both script variants attach methods to EpCaObj.prototype and reach page elements and
            // the driver through $$. The marker [PID] appears literally inside the element ids.
            StringBuilder StrBuilder = new StringBuilder();
            // ServerUrl is used only by the IE branch's PIN dialog; the other branch opens a fixed
            // path.
            string ServerUrl = "";
            // The issuer list written into the IE script's GetCAType function comes from FSCerDN,
            // or from the built-in default when that setting is empty.
            string IssuerFS = ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(IssuerFS))
            {
                // GetIssuerFS reads the same setting again and falls back to its built-in list.
                // The result is pasted inside single quotes in the script.
                IssuerFS = GetIssuerFS();
            }
            if (HttpContext.Current != null)
            {
                // The dialog URL is relative to the application root and carries the current
                // millisecond (0 to 999) as its id. Without a current request ServerUrl stays
                // empty.
                ServerUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            // The branch is chosen per request from the browser name. In the IE text, sz_login(0)
            // only enumerates and records the first entry's CN and container. sz_login(1) also
            // asks for a PIN through the ServerUrl dialog and logs in, unless IsFSLogin reports
            // the container already logged in. sofGetUserList clears tempPin when the container
            // differs, or when a previously seen CN differs, because && binds tighter than ||.
            // Since uinfocontainer starts empty, the first enumeration clears it too.
            if (CheckIsIE())
            {
                //定义变量
                StrBuilder.AppendLine("var sigcert = '';var enccert='';var tempPin='';var tempCertSN='';var uinfocontainer='';var uinfocn='';var encert = '';var CAType ='';");
                //登陆函数
                StrBuilder.AppendLine("function sz_login(type) {" +
                    "try{" +
                        "var rv = $$('GMCom').SOF_Config(11,1048576);" +
                        "if(rv!=0){" +
                            "throw($$('GMCom').SOF_GetLastError());" +
                        "}" +
                        "var sUserList = $$('GMCom').SOF_GetUserList();" +
                        "if($$('GMCom').SOF_GetLastError()!=0){" +
                            "throw($$('GMCom').SOF_GetLastError());" +
                        "}" +
                        "sofGetUserList(sUserList);" +
                        "if(type==1&&!IsFSLogin(uinfocontainer)){ " +
                            //弹出密码
                            "tempPin=window.showModalDialog('" + ServerUrl + @"',"
                        + @" null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');" +
                            "$$('GMCom').SOF_Login(uinfocontainer,tempPin);" +
                            "if($$('GMCom').SOF_GetLastError()!=0)return false;" +
                        "}return true;}catch(e){return false;}}");
                //解析枚举用户函数
                StrBuilder.AppendLine("function sofGetUserList(sUserList){" +
                    "var uinfo_list = []; " +
                    "var list1 = sUserList.split('&&&');" +
                    "var uinfo = {};" +
                    "if(list1[0].length > 0){" +
                        //第一个证书是签名证书
                        "var list2 = list1[0].split('||');" +
                        "if(uinfocn!=''&&list2[0]!=uinfocn||uinfocontainer!=list2[1]) tempPin='';" +
                        "uinfocn=list2[0];" +
                        "uinfocontainer = list2[1];" +
                        "uinfo_list.push(uinfo);" +
                    "} }");


                //初始化用户证书，安装插件是调用
                StrBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  if(!sz_login(0)||uinfocontainer=='') return false;sigcert= $$('GMCom').SOF_ExportUserCert(uinfocontainer);encert= $$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer);CAType = GetCAType(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //获取证书序列号，表单提交前放入SN隐藏域
                StrBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //获取cn，表单提交前放入CN隐藏域
                StrBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,50);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //获取签名证书，表单提交前放入PublicKey隐藏域
                StrBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(sigcert=='')sigcert = $$('GMCom').SOF_ExportUserCert(uinfocontainer);var rtn = sigcert; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
                //获取加密证书，表单提交前放入EPublicKey隐藏域
                StrBuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=encert; return encert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //获取设备唯一标识符
                StrBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';if(uinfocontainer=='')sz_login(0);if(uinfocontainer!='') rtn= $$('GMCom').SOF_GetDeviceInfo(uinfocontainer,520);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //获取证书使用者密钥标识符
                StrBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn= '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //获取签章信息
                StrBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{$$('GMCom').SOF_Finalize(); var rtn = $$('TrustStampPdfCtrl').GetStampInfo(); if(rtn ==null)rtn ='';sz_login(0);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //获取有效期
                StrBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('GMCom').SOF_GetCertInfo(sigcert,6);var strlen = rtn.length;var rtnindex = rtn.indexOf('notafter');rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //对数据进行签名
                StrBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;sz_login(1);var rtn= $$('GMCom').SOF_SignMessage(1, uinfocontainer, OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //对数据验签
                StrBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return  $$('GMCom').SOF_VerifySignedMessage(SinInfo, OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //对数据进行加密
                StrBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(uinfocontainer=='')sz_login(0);if(!enccert)enccert=$$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer); return $$('GMCom').SOF_EncryptData(enccert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //对数据进行解密
                StrBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ sz_login(1);return $$('GMCom').SOF_DecryptData(uinfocontainer,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //证书颁发者
                StrBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn1 = $$('GMCom').SOF_GetCertInfo(sigcert,5);rtn1 = rtn1.replace(/\\//g,',');if(rtn1.indexOf(',')==0)rtn1 = rtn1.substring(1,rtn1.length);return rtn1;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                // CheckPin returns 2 for an empty password. Otherwise it stores the password in
                // tempPin and calls sz_login4checkpin, which always attempts SOF_Login with no
                // IsFSLogin check and no dialog. Failure clears tempPin and returns 0; success
                // keeps it for later sz_login(1) calls. Its enumeration helper sets only
                // uinfocontainer and leaves tempPin alone, so the password just stored is not
                // erased.
                StrBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{tempPin=pwd;var res=sz_login4checkpin(1);if(!res){tempPin=''; return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //登陆函数
                StrBuilder.AppendLine("function sz_login4checkpin(type) {" +
                    "try{$$('GMCom').SOF_Config(11,1048576); " +
                    "var sUserList = $$('GMCom').SOF_GetUserList();" +
                    "if($$('GMCom').SOF_GetLastError()!=0){" +
                        "throw($$('GMCom').SOF_GetLastError());" +
                    "}" +
                    "sofGetUserList4checkpin(sUserList);" +
                        "$$('GMCom').SOF_Login(uinfocontainer,tempPin);" +
                        "if($$('GMCom').SOF_GetLastError()!=0)return false;" +
                        "return true;}catch(e){return false;}}");
                //解析枚举用户函数
                StrBuilder.AppendLine("function sofGetUserList4checkpin(sUserList){" +
                    "var uinfo_list = []; " +
                    "var list1 = sUserList.split('&&&');" +
                    "var uinfo = {};" +
                    "if(list1[0].length > 0){" +
                        //第一个证书是签名证书
                        "var list2 = list1[0].split('||');" +
                        "uinfocontainer = list2[1];" +
                        "uinfo_list.push(uinfo);" +
                    "} }");
                //获取哈希信息
                StrBuilder.AppendLine("EpCaObj.prototype.GetFingerprintHash = function (sInData) {" +
                    "try{return $$('GMCom').SOF_Ext_HashData(2, sInData, '','');}catch(ex){return '';} }");
                //获取证书指纹
                StrBuilder.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) {try{if(sInData)certBase64=sInData;else{certBase64=this.SignCert();} return $$('GMCom').SOF_GetCertInfo(certBase64, 8);}catch(ex){return '';} }");
                // 解码函数
                StrBuilder.AppendLine("function decode64(input){ " +
                    "var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; " +
                "var output = ''; " +
                "var chr1, chr2, chr3 = ''; " +
                "var enc1, enc2, enc3, enc4 = ''; " +
                "var i = 0; " +
                 "if (input.length % 4 != 0) { return ''; } " +
                 "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; " +
                  "if (base64test.exec(input)) { return '';} " +
                  "do { " +
                  "enc1 = keyStr.indexOf(input.charAt(i++)); " +
                  "enc2 = keyStr.indexOf(input.charAt(i++)); " +
                 "enc3 = keyStr.indexOf(input.charAt(i++)); " +
                  "enc4 = keyStr.indexOf(input.charAt(i++)); " +
                  "chr1 = (enc1 << 2) | (enc2 >> 4); " +
                 "chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); " +
                 "chr3 = ((enc3 & 3) << 6) | enc4;  " +
                  "output = output + String.fromCharCode(chr1);  " +
                 "if (enc3 != 64) { output += String.fromCharCode(chr2); } " +
                  "if (enc4 != 64) { output += String.fromCharCode(chr3); } " +
                  "chr1 = chr2 = chr3 = '';" +
                 "enc1 = enc2 = enc3 = enc4 = ''; " +
                 "} while (i < input.length); return output;" +
            "}");
                //获取证书序列号
                StrBuilder.AppendLine("EpCaObj.prototype.GetCertSN = function () { try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //获取企业代码
                StrBuilder.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  var rtn =''; if(CAType ==0){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.11.7.3');if(rtn=='')rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.11.7.7550243.1');}else if(CAType ==1 ){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.3.6.1.4.1.18760.15');}else if(CAType == 2){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.156.112562.2.1.1.17');}else{rtn = '';}  if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length);  return rtn;}");
                //获取CA类型（按颁发者分组序号返回，未匹配返回5）
                StrBuilder.AppendLine("function GetCAType () {  var rtn =$$('GMCom').SOF_GetCertInfo(sigcert,17);var UserBfjg = '" + IssuerFS + @"'; var CABfjg  =new Array(); CABfjg = UserBfjg.split('@');for (var i=0;i<CABfjg.length;i++) { var strUserBfjg = new Array();strUserBfjg =CABfjg[i].split(';');  for(var j=0;j<strUserBfjg.length;j++){if(rtn.search(strUserBfjg[j])!=-1) return i; }}return 5;}");

                // IsFSLogin lets sz_login(1) skip the PIN dialog, and any driver error counts as
                // not logged in. The GetCAType function above mirrors the C# method but matches
                // with String.search, which treats each entry as a regular expression.
                // ClientOrganizationID depends on the CAType set during InitClientCert and drops
                // the first two characters when its value contains a dot.
                StrBuilder.AppendLine("function IsFSLogin (sContainerName) {  var rtn =$$('GMCom').SOF_Ext_isLogin(sContainerName,1);if($$('GMCom').SOF_GetLastError() != 0){return false;} return rtn;}");
            }
            else
            {
                //定义变量
                StrBuilder.AppendLine("var gsSelectContainer =''; var SignCert='';var sContainer=''; var EncCert=''; var pin='';var pubKey='';");
                //初始化证书
                StrBuilder.AppendLine(@"EpCaObj.prototype.InitClientCert =function(){return true;}");
                // InitClientCert returns true at once in this branch; the setup happens in
                // InitClientCertAsync. It takes the first user entry, exports the signing
                // certificate into SignCert and logs in. Without a cached pin it opens a
                // fixed-path password window, polls every 800 ms until the window closes, then
                // reads window.returnVaule as the pin. callback(true) runs only for login code 0.
                // The methods that read SignCert need this to have run.
                StrBuilder.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback){ try{ gPKISvc.init(3);var res = gPKISvc.SOF_GetUserList(); gsSelectContainer = res.Result[0];var sContainer = gsSelectContainer.split('||')[1];var rtn = gPKISvc.SOF_ExportUserCert(sContainer);SignCert = rtn.Result.UserCert; var CERT_TYPE_SIGN = 1; if (pin == null || pin == '') { var iWidth = 500;var iHeight = 300;var iTop = (window.screen.availHeight - 30 - iHeight) / 2;var iLeft = (window.screen.availWidth - 10 - iWidth) / 2;var $windowObj = window.open('/PDFDemo/pages/pwd.htm?id=872', '弹出窗口', 'width=' + iWidth + ', height=' + iHeight + ',top=' + iTop + ',left=' + iLeft + ',toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no,status=no,alwaysRaised=yes,depended=yes');   var loop = setInterval(function() { if ($windowObj != null && $windowObj.closed) { clearInterval(loop); pin = window.returnVaule; if (pin == null || pin == '') {\r\nalert('请输入密码！'); }  var login = gPKISvc.SOF_Login(sContainer, pin); if (login.code == 0) { callback(true); } else if (login.code > 0) { alert('密码错误，剩余重试次数' + login);  } else if (rtn == -1) {alert('介质已被锁定!'); } return true;} }, 800);}else{var login = gPKISvc.SOF_Login(sContainer, pin); if (login.code == 0) {callback(true); } else if (login.code > 0) {  alert('密码错误，剩余重试次数' + login);  } else if (rtn == -1) { alert('介质已被锁定!');  }return true;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //获取签名证书
                StrBuilder.AppendLine("EpCaObj.prototype.SignCert = function() { try{  return SignCert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //获取加密证书
                StrBuilder.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var res = gPKISvc.SOF_ExportExChangeUserCert(sContainer); $$('[PID]EPublicKey').value=res.Result.UserCert;EncCert=res.Result.UserCert; return res.Result.UserCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //获取证书序列号
                StrBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = '';  var info_type=parseInt('0x00000002',16); var usercert=SignCert; var res = gPKISvc.SOF_GetCertInfo(usercert, info_type); return gPKISvc.base64Decode(res.Result.Info);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //获取证书CN
                StrBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = '';  var info_type=parseInt('0x00000031',16); var usercert=SignCert; var res = gPKISvc.SOF_GetCertInfo(usercert, info_type);  $$('[PID]CN').value=res.Result.Info; return res.Result.Info; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //获取设备唯一标识符
                StrBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var devInfoType = parseInt('0x00000208', 16); var res = gPKISvc.SOF_GetDeviceInfo(sContainer,devInfoType); $$('[PID]DeviceNum').value=res.Result.DeviceInfo; return res.Result.DeviceInfo; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //获取证书使用者密钥标识符
                StrBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';var info_type=parseInt('0x0001000A',16); var usercert=SignCert; var res= gPKISvc.SOF_GetCertInfo(usercert, info_type); $$('[PID]CK').value=res.Result.Info; console.log(res.Result.Info); return res.Result.Info;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //获取签章信息
                StrBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1];var res=gPKISvc.SOF_Ext_GetSealInfoAlvoRio(sContainer); rtn=res.Result ; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //获取证书有效期
                StrBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = ''; var info_type=parseInt('0x00010008',16); var usercert=SignCert;var res= gPKISvc.SOF_GetCertInfo(usercert, info_type);  $$('[PID]YXQ').value=res.Result.Info; console.log(res.Result.Info); return res.Result.Info;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //对数据进行签名
                StrBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var res=gPKISvc.SOF_SignMessage(0,sContainer, OrgData);  $$('[PID]DS').value=res.Result.SignData; return res.Result.SignData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //进行数据验签
                StrBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{   var sContainer = gsSelectContainer.split('||')[1];   var restxtOrgData=gPKISvc.SOF_VerifySignedMessage(SinInfo, null); if(restxtOrgData.ErrorCode!='00000000'){ return false; } var resOrgData=gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 1); var resSignCert=gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 2); if(resOrgData.Result.Info==OrgData && resSignCert.Result.Info.replace(/\\s/g,'')==SingCerInfo.replace(/\\s/g,'')){ return true; }else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //对数据进行加密
                StrBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{if(gsSelectContainer==''){gPKISvc.init(3);var res = gPKISvc.SOF_GetUserList(); gsSelectContainer = res.Result[0];var sContainer = gsSelectContainer.split('||')[1];}  if (EncCert == ''){var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var res = gPKISvc.SOF_ExportExChangeUserCert(sContainer); $$('[PID]EPublicKey').value = res.Result.UserCert; EncCert = res.Result.UserCert;} var res = gPKISvc.SOF_EncryptData(EncCert, OrgData);return res.Result.EncryptData;} catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //数据解密
                StrBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{gPKISvc.init(3);var res = gPKISvc.SOF_GetUserList(); gsSelectContainer = res.Result[0];var sContainer = gsSelectContainer.split('||')[1];  var res= gPKISvc.SOF_DecryptData(sContainer, JiaMiData);  return res.Result.DecryptData; } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //证书颁发者
                StrBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var usercert=SignCert; var res= gPKISvc.SOF_GetCertInfo(usercert, 5); return  res.Result.Info }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin here logs in directly with the given password and returns true only for
                // code 0. VerifyData above accepts a signature only when the driver reports
                // ErrorCode "00000000", the embedded original equals OrgData exactly, and the
                // embedded certificate equals SingCerInfo once all whitespace is removed. Hex info
                // types are parsed with parseInt; '0x00000208' is 520, the same device-info type
                // GetDeviceNum uses.
                StrBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd!=''){   var login = gPKISvc.SOF_Login(sContainer, pwd);  if (login.code == 0) { return  true; } else if (login.code > 0) {alert('密码错误，剩余重试次数' + login); } else if (rtn == -1) {alert('介质已被锁定!');}}  }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            // Both branches return the same builder. In the IE text, CertYouXiaoQi keeps what
            // follows "notafter" plus one separator and removes only the first space, so
            // "notafter:X Y Z" gives "XY Z". Bfjg turns every '/' into ',' and drops a leading
            // comma, so "/C=CN/O=X" gives "C=CN,O=X". decode64 turns "TWE=" into "Ma" and returns
            // empty for lengths not divisible by 4.
            return StrBuilder;
        }

        public bool CheckIsIE()
        {
            // Reads HttpContext.Current directly, so this is only meaningful during a request. The
            // browser name is compared in upper case against two spellings.
            string browser = HttpContext.Current.Request.Browser.Browser;
            if (browser.ToUpper() != "IE" && browser.ToUpper() != "INTERNETEXPLORER")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 插件对象及脚本引用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder StrBuilder = new StringBuilder();
            string strPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            // Both object tags are emitted for every browser. Their ids, GMCom and
            // TrustStampPdfCtrl, are the names the IE script looks up through $$, and the first
            // uses the same CLSID as CAInit.
            StrBuilder.AppendLine("<object classid='clsid:BFEAA574-D032-49EE-BAB4-D09D0D511D52' height='0' width='0' id='GMCom' ></object>");
            StrBuilder.AppendLine("<object classid='clsid:FB5AD56C-F06C-3019-B26A-4E4A36103C87' width='0' height='0' id='TrustStampPdfCtrl' style=display:none></object>");
            //签名验签会调用
            StrBuilder.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "/JavaScript/fs/gdca-common.js\"></script>");
            // The scripts are loaded from JavaScript/fs under the application root and are
            // included for both browser branches.
            StrBuilder.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "/JavaScript/fs/gdca-pki-service-min.js\"></script>");

            return StrBuilder;
        }

        /// <summary>
        /// 获取Js插件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Empty name; this adapter delivers its client code through EpClientObj and EpClientJS
            // instead.
            return "";
        }

        /// <summary>
        /// 数字证书类型 1公安网2信安证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Constant, returned without querying the device.
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder, so this entry point contributes no script.
            return new StringBuilder();
        }

        /// <summary>
        /// 是否是一证一密
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Constant 1, returned without querying the device.
            return 1;
        }
        /// <summary>
        /// 检验是否存在CA证书
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                // Always reports "1" without touching the driver, so the catch cannot be reached.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample of base64 original data, signing certificate and signature value under
            // three label keys. A new dictionary is built on each call, so a caller's changes do
            // not persist.
            return new Dictionary<string, string>
            {
                {"数据原文","MQ==" },
                {"数据公钥","MIICuzCCAl+gAwIBAgIPBwACICAEJxEAAAAYEZKRMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDA0MjYxNjAwMDBaFw0yMTA0MjYxNjAwMDBaMIGAMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBm3xVzNeAjETMBEGA1UECh4KZzpnhG1Li9UANDEjMCEGA1UECx4abfFXM14CZT9enJHHjS1OLV/DZnphZ15zU/AxEzARBgNVBAMeCmc6Z4RtS4vVADQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR03tsqf42BM0OHQnoCiVvPDj3N4Yh19G7ZM3+n+DKt6lxDqZoqwklMtlDb+9K4yIY9oAkWjvs541rrkxrngfa4o4HYMIHVMB8GA1UdIwQYMBaAFBGP4/05GR2cGR9JN26sRIxV6hS9MB0GA1UdDgQWBBT8ozZuFQZA2tAsgtTt1pO6B7U7XDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAyMDA0MjcwMDgwJwYGYIEchu8kBB0MGzU1NUA1MDA3WloxTWpBeU1EQTBNamN3TURnPTAmBgYqVgsHgX8EHAwaye7b2srQ1f64rrLJubrW0NDE1se728a9zKgwHQYFKlYVAQMEFAwSMDA3MDEyMDIwMDQyNzEwMDI4MAwGCCqBHM9VAYN1BQADSAAwRQIgPbw6r4Eo+9Xf9plb1FqthRFIS5thlH9MsYQ6NyLBM28CIQDsu0Tr8IYceWCCe88GBJAtPFdsHCludbmRNoESIm/1/g=="},
                {"数据签名值","MIID3AYKKoEcz1UGAQQCAqCCA8wwggPIAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICvzCCArswggJfoAMCAQICDwcAAiAgBCcRAAAAGBGSkTAMBggqgRzPVQGDdQUAMGAxCzAJBgNVBAYTAkNOMTIwMAYDVQQKDClHVUFORyBET05HIENFUlRJRklDQVRFIEFVVEhPUklUWSBDTy4sTFRELjEdMBsGA1UEAwwUR0RDQSBUcnVzdEFVVEggRTEgQ0EwHhcNMjAwNDI2MTYwMDAwWhcNMjEwNDI2MTYwMDAwWjCBgDENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZt8VczXgIxEzARBgNVBAoeCmc6Z4RtS4vVADQxIzAhBgNVBAseGm3xVzNeAmU/XpyRx40tTi1fw2Z6YWdec1PwMRMwEQYDVQQDHgpnOmeEbUuL1QA0MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEdN7bKn+NgTNDh0J6Aolbzw49zeGIdfRu2TN/p/gyrepcQ6maKsJJTLZQ2/vSuMiGPaAJFo77OeNa65Ma54H2uKOB2DCB1TAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQU/KM2bhUGQNrQLILU7daTuge1O1wwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMjAwNDI3MDA4MCcGBmCBHIbvJAQdDBs1NTVANTAwN1paMU1qQXlNREEwTWpjd01EZz0wJgYGKlYLB4F/BBwMGsnu29rK0NX+uK6yybm61tDQxNbHu9vGvcyoMB0GBSpWFQEDBBQMEjAwNzAxMjAyMDA0MjcxMDAyODAMBggqgRzPVQGDdQUAA0gAMEUCID28Oq+BKPvV3/aZW9RarYURSEubYZR/TLGEOjciwTNvAiEA7LtE6/CGHHlggnvPBgSQLTxXbBwpbnW5kTaBEiJv9f4xgeEwgd4CAQEwczBgMQswCQYDVQQGEwJDTjEyMDAGA1UECgwpR1VBTkcgRE9ORyBDRVJUSUZJQ0FURSBBVVRIT1JJVFkgQ08uLExURC4xHTAbBgNVBAMMFEdEQ0EgVHJ1c3RBVVRIIEUxIENBAg8HAAIgIAQnEQAAABgRkpEwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDuzqj9Ll5RnMVPURpCooDPBEY6laroXi9S187qdcVJIQIgQRYUi5AqOwoBhviqXI8noEHEEi2mR+WOGrg7QYhA3tc="}
            };
        }

        public override bool IsNeedCheckGetCertSN()
        {
            // Constant false, independent of the device state.
            return false;
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The password is stored before logging in, so FS_Login(true) uses it instead of
                // prompting; a failed login clears it again.
                pin = strPwd;
                // The COM object is created on demand, so a PIN can be checked without a prior
                // CAInit. A creation failure ends in the catch and returns 2.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
                // Returns 1 for a successful login and 0 for a rejected PIN or an empty user list;
                // exceptions give 2.
                if (FS_Login(true))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("FSNewCA校验PIN码异常：" + ex.Message + Environment.NewLine + "FSNewCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            // Constant false, independent of the device state.
            return false;
        }

        /// <summary>
        /// 获取介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Created on demand so the device number can be read without a prior CAInit.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
                // FS_Login(false) refreshes containername and the cached certificates. Device info
                // type 520 is then read for that container, the same type the IE script's
                // DeviceNum requests.
                if (FS_Login(false) && containername != "")
                {
                    return GMCom.GetType().InvokeMember("SOF_GetDeviceInfo",
                    BindingFlags.InvokeMethod, null,
                    GMCom, new object[] { containername, 520 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // Any failure, including a user entry without a container field, is logged with
                // its full text and returns empty.
                ShowLog("介质号获取失败：" + ex.ToString());
                return "";
            }
        }
    }
}
