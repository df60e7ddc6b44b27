/*
 * Wraps a COM signing component, created from a fixed CLSID, behind the CommonCA interface.
 * CAInit, or the lazy checks in CheckUserPin and GetDeviceNum, creates the object. FS_Login then
 * reads the first user container on the key and caches its container name and its exported signing
 * and encryption certificates in fields. The certificate, signing, encryption and decryption
 * methods read those fields or pass them back to the component through late-bound InvokeMember
 * calls. PIN-gated operations call FS_Login(true), which takes the PIN from the cached pin field,
 * from a registry value named by the device number, or from a password dialog. EpClientJS and
 * EpClientObj instead emit browser script and object tags that repeat the same login, user-list
 * parsing and CA classification against an embedded control with the same CLSID.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Reflection;
using System.Configuration;
using System.Windows.Forms;
using System.Net.Mime;
using System.IO;
using Microsoft.Win32;


namespace NorvoBex.FSCA
{
    /// <summary>
    /// 方格 CA 实现类
    /// </summary>
    class FSCAImp : CommonCA
    {
        #region 变量

        /// <summary>
        /// 国密控件
        /// </summary>
        private object GMCom = null;
        /// <summary>
        /// 临时变量
        /// </summary>
        private object ret = null;
        /// <summary>
        /// key内用户信息
        /// </summary>
        private string containernametemp;
        /// <summary>
        /// 用户名
        /// </summary>
        private string containername;
        /// <summary>
        /// 签名证书
        /// </summary>
        private string sigCert;
        /// <summary>
        /// 加密证书
        /// </summary>
        private string encCert;
        /// <summary>
        /// 密码
        /// </summary>
        private string pin = "";
        /// <summary>
        /// 硬件指纹识别服务软件路径
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";
        /// <summary>
        /// 控件ProgID
        /// </summary>
        private string[] ProgIDS = new string[] { "gdca_sof_com.SofMain.1", "EStamper.UI.NewForm" };
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER where GetUserPin looks for a value whose name is the
        /// device number.
        /// </summary>
        private static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys"; //存放注册表数据的Key节点 
        #endregion

        #region 父类方法

        /// <summary>
        /// 获取CAType
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant reported to callers of the base class; nothing else in this class reads it.
            return 80;
        }

        /// <summary>
        /// 获取ProgIDS信息
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field array itself rather than a copy, so a caller that writes into it
            // changes what later calls return.
            return ProgIDS;
        }
        /// <summary>
        /// 初始化CA产品
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CAInit(int CAType)
        {
            // The CAType argument is not used. Any failure while resolving or activating the COM
            // class is caught below and reported as 0.
            try
            {
                // The same CLSID is repeated in CheckUserPin, GetDeviceNum and the object tag in
                // EpClientObj. Changing it here alone would leave those pointing at another
                // component.
                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);
                return 1;
            }
            catch (Exception ex)
            {
                // GMCom stays null after a failure here, so later methods that call
                // GMCom.GetType() without a null check fall into their own catch blocks.
                ShowLog("FSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType">证书类别</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // All three parameters are ignored. The only work is a PIN-less FS_Login, which fills
            // containername, sigCert and encCert for the getters that follow.
            try
            {
                if (FS_Login(false))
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
                ShowLog("FSCA证书初始化异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void CAClose()
        {
            // Only the COM reference is dropped; pin, containername and both certificates stay
            // cached. Until CAInit runs again, methods that use GMCom without a null check throw
            // into their catch blocks, while CheckUserPin and GetDeviceNum recreate the object.
            GMCom = null;
        }
        #endregion

        #region CA调用


        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="isNeedPwd">是否需要PIN码</param>
        /// <returns>成功返回true,失败返回false</returns>
        private bool FS_Login(bool isNeedPwd)
        {
            //初始化驱动
            ret = GMCom.GetType().InvokeMember("SOF_Config", BindingFlags.InvokeMethod, null, GMCom, new object[] { 11, 1048576 });
            // Here the config call's own return value is the status: any non-zero value aborts
            // without logging. The later steps instead query SOF_GetLastError.
            if (Convert.ToInt16(ret) != 0)
            {
                return false;
            }
            //获取所有的用户容器列表
            var sUserList = GMCom.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, GMCom, new object[] { }).ToString();
            // From here on, each component call is followed by a SOF_GetLastError query, and a
            // non-zero result from that query is what counts as failure; the returned strings are
            // not otherwise checked.
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("枚举用户失败SOF_GetUserList:" + ret?.ToString());
                return false;
            }
            // An empty list is logged with a hint to insert the key and check the client. It
            // returns before any splitting, so no field is changed.
            if (sUserList == "")
            {
                ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                return false;
            }
            //字符处理
            string[] users = sUserList.Split(new string[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);


            // Entries are separated by "&&&", and only the first one is used. For
            // "nameA||cont1&&&nameB||cont2", containernametemp becomes "nameA||cont1" and the
            // second container is ignored.
            containernametemp = users[0];
            // Empty fields are dropped before indexing, so the container name must be the second
            // non-empty "||" field. For "nameA||cont1", containername is "cont1", and the first
            // field is not kept anywhere.
            string[] userFields = containernametemp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            containername = userFields[1];

            //读取key里的证书
            sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
            // The exported signing certificate is cached in sigCert for GetCertConext, GetCertSN,
            // GetCertDN, GetCertUnitName, GetCAType and GetDeviceNum.
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret?.ToString());
                return false;
            }

            // The exported encryption certificate is cached in encCert for GetCertEncrypt,
            // GetCertValidDate and the key-based branch of GetEncryptSK.
            encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret?.ToString());
                return false;
            }
            // The user list and both certificates are re-read before this branch on every call, so
            // each PIN-gated operation (SignData, GetDecryptSK, CheckUserPin) refreshes the cached
            // fields first.
            if (isNeedPwd)
            {
                if (pin == "")
                {
                    // The return value is discarded; GetPinFromUser works through its side effect
                    // on the pin field.
                    GetPinFromUser();
                }
                // An empty PIN, such as an empty dialog entry, or the literal text "undefined"
                // ends the attempt before the component's login is called.
                if (pin == "" || pin == "undefined")
                {
                    return false;
                }
                // userFields[1] is the same value already stored in containername.
                GMCom.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, GMCom, new object[] { userFields[1], pin });
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, GMCom, new object[] { });
                // A rejected login clears the cached pin, so the next attempt asks again instead
                // of resubmitting the same value. The component's remaining retry count is then
                // shown in a message box.
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    int count = Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername }));
                    System.Windows.Forms.MessageBox.Show("剩余密码重试次数 " + count.ToString());
                    return false;

                }
            }
            // True means the first container and both certificates were read and, when a PIN was
            // required, the login succeeded. False carries no reason beyond what was logged.
            return true;


        }

        /// <summary>
        /// 获取注册表的硬件指纹检测工具设置的PIN码
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            // Yields "" when the subkey is missing, or when the value is absent, because GetValue
            // then returns null and ToString throws inside the try.
            string Result = "";
            // The subkey is opened with write access although only a read follows. A failure while
            // opening is outside the try and reaches the caller, where GetUserPin's catch turns it
            // into "".
            Microsoft.Win32.RegistryKey writekey = root.OpenSubKey(subkey, true);
            if (writekey != null)
            {
                try
                {
                    Result = writekey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                    return Result;
                }

            }
            return Result;
        }
        /// <summary>
        /// 从用户获取PIN密码
        /// </summary>
        /// <returns></returns>
        private string GetPinFromUser()
        {

            // PIN sources are tried in order: the cached field, then the registry value for this
            // device, and only then the modal password dialog.
            try
            {
                if (pin == "")
                {
                    frmPassWord f;
                    // The registry route is taken only when the detection tool executable is
                    // present in the application's startup folder.
                    if (File.Exists(DetectionToolPath)) //如果有安装硬件指纹识别工具，从工具中获取PIN
                    {
                        // GetDeviceNum runs FS_Login(false) again while an outer FS_Login(true) is
                        // still in progress. Both pick the first container, so containername,
                        // sigCert and encCert are rewritten with the same values.
                        string deviceNum = GetDeviceNum();
                        if (deviceNum != null)
                        {
                            string pwd = ""; pwd = GetUserPin(deviceNum);
                            // An empty or failed decryption falls through to the dialog rather
                            // than ending the attempt.
                            if (!string.IsNullOrEmpty(pwd))
                            {
                                pin = pwd;
                                return pin;
                            }
                        }
                    }
                    // The dialog is modal. Whatever passText holds after it closes becomes the
                    // cached pin, and FS_Login's empty check stops the login if nothing was
                    // entered.
                    f = new frmPassWord();




                    f.ShowDialog();

                    pin = f.passText;
                }
                return pin;
            }
            catch (Exception)
            {
                // On an exception the pin field is left as it was and "" is returned; FS_Login
                // does not use this return value anyway.
                return "";
            }
        }

        /// <summary>
        /// Decrypts the stored value with an 8-character key built from the device number, padded
        /// right with '0' and cut to 8 characters. "1234" gives "12340000"; "ABCDEFGHIJ" gives
        /// "ABCDEFGH".
        /// </summary>
        private static string GetUserPin(string deviceNum)
        {
            try
            {
                // The registry value name is the device number itself, so each key device has its
                // own stored entry.
                string point = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (point != "")
                {
                    return ComFunction.Decrypt3DES(point, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }

        }
        /// <summary>
        /// 获取方格的构造
        /// </summary>
        /// <returns></returns>
        private String GetIssuerFS()
        {
            // The FSCerDN app setting wins when present. Otherwise a built-in list is used: groups
            // separated by '@', each a ';'-separated list of keyid entries. The position of a
            // group is the classification index the browser GetCAType returns. In this class, only
            // EpClientJS calls this method.
            string detail = ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(detail))
            {
                detail = "keyid:77:43:09:10:F7:15:8B:3A:B0:11:D2:4C:7B:07:94:04:F0:14:54:46;keyid:95:4D:13:1F:6B:21:91:09:6F:16:12:8A:65:BC:0B:56:0B:11:6B:C8;keyid:11:8F:E3:FD:39:19:1D:9C:19:1F:49:37:6E:AC:44:8C:55:EA:14:BD@keyid:C9:ED:D1:C9:81:60:83:37:75:67:E6:C7:07:69:7C:8D:12:AB:AB:FC;keyid:54:1D:35:C6:6D:2D:4F:8C:A9:28:F5:BF:2B:59:47:9B:29:38:4C:5C;keyid:0C:7B:EB:62:73:03:75:FA:8C:4A:24:0C:F6:8F:3B:21:65:7E:17:E9;keyid:06:B9:1F:D5:9D:B2:0C:F1:C4:84:74:42:C2:30:25:E2:09:DA:56:D8;keyid:B1:47:64:44:19:5F:65:CC:40:BB:06:4B:E9:79:04:E0:1E:EC:B5:4E;keyid:2D:09:43:82:F9:4A:57:6A:84:26:B0:75:F7:B3:AB:D4:F9:DC:C1:6F;keyid:B2:A3:D9:0F:62:06:4A:23:7C:9C:9B:BD:5A:3A:0C:E2:F9:7C:A2:70;keyid:5A:0A:C6:9C:63:4D:3A:6B:CE:5C:2F:EF:18:37:4E:FE:90:90:4A:EB;keyid:1C:6F:2E:FA:3B:4C:05:60:DA:70:E4:6F:2B:FE:5E:5A:4A:A3:D7:18;keyid:86:5B:3A:66:CF:B9:DF:45:1A:0D:DD:F9:8A:E0:A5:51:FA:31:F1:9D;keyid:06:84:94:44:8D:EB:A4:EA:F2:16:52:9E:25:92:11:79:B4:A5:2A:E9;keyid:08:8F:C8:40:40:82:1E:84:A3:FB:4C:6C:CE:91:A4:D1:5A:A2:C6:C6;keyid:F1:D4:F7:43:0D:02:0D:A0:BD:C0:51:A4:70:78:04:03:FB:B9:47:45@keyid:1F:E6:CF:D4:8F:C5:22:2A:97:4A:29:8A:15:E7:16:C9:92:34:C4:B6;keyid:AC:3B:EC:AF:0C:A3:50:0E:EF:AF:AF:B4:4F:6C:3B:DB:D1:57:D2:89;keyid:FB:B7:D4:56:17:58:8C:23:7D:D5:F8:42:01:D4:ED:77:9B:57:EB:E9@keyid:0D:0F:22:0B:72:A3:A1:D4:7D:BA:18:91:F7:C6:2F:3B:AB:00:8B:6B;keyid:45:EA:37:8D:72:3F:B5:A6:04:6F:C3:2A:C9:AD:DD:EE:E6:CB:4E:8D;keyid:51:2D:67:DB:FC:BC:E6:65:2D:C8:4E:6A:62:57:7F:09:8D:92:E3:A9;keyid:8A:7B:46:5A:CE:11:65:D8:53:B9:51:7A:42:EF:47:3D:0A:8C:B8:E8;keyid:6A:75:4B:7F:23:60:22:9D:DC:96:09:4B:5A:B3:10:32:57:4F:60:EA;keyid:89:31:04:91:7B:43:AA:AA:9A:BF:84:1D:9B:86:EE:F0:B8:70:99:A0;";
            }

            return detail;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>成功返回证书序列号，失败返回空字符串</returns>
        public override string GetCertSN()
        {
            // Needs sigCert from an earlier FS_Login. GetCAType catches its own errors and answers
            // 5 on failure, which sends the call to the plain info-item branch.
            try
            {
                string sin = "";
                if (GetCAType() == 0) //如果是联通的CA锁,要特殊处理序列号获取
                {
                    // All dots are removed from the OID value; for example "12.34" becomes "1234".
                    // The browser's ClientSignCertSN instead drops the first two characters when a
                    // dot is present, so the two results can differ for the same certificate.
                    sin = GMCom.GetType().InvokeMember("SOF_GetCertInfoByOid", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, "1.2.86.21.1.3" }).ToString().Replace(".", "");
                }
                else
                {
                    sin = GMCom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 2 }).ToString();
                }
                return sin;
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取提供证书的CA公司类型
        /// </summary>
        /// <returns></returns>
        private int GetCAType()
        {
            // Reads info item 17 of the signing certificate as text and splits GetIssuer() into
            // '@' groups and ';' entries. It returns the index of the first group with an entry
            // contained in that text, or 5 when nothing matches or any call throws. With issuer
            // "A;B@C;D" and text containing "D", the result is 1.
            try
            {

                string strCAID = "keyid:89:31:04:91:7B:43:AA:AA:9A:BF:84:1D:9B:86:EE:F0:B8:70:99:A0";
                string csn = GMCom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 17 }).ToString();
                string issuer = GetIssuer();
                string[] forArry = issuer.Split('@');

                for (int k = 0; k < forArry.Length; k++)
                {
                    //以国密标准的Key作为分割依据进行判定。读取 公司-CA
                    string[] oneCertBfjg = forArry[k].Split(';');
                    for (int i = 0; i < oneCertBfjg.Length; i++)
                    {
                        // The strCAID test does not depend on the loop variables, so it decides
                        // the result on the first inner pass, before any group entry is tried.
                        if (csn.Contains(strCAID))
                        {
                            return 5;
                        }
                        else
                        {
                            // string.Contains("") is true, so an empty entry matches any text. A
                            // trailing ';', or an empty issuer string that splits to one empty
                            // entry, ends the search at that group's index; an empty issuer yields
                            // 0.
                            if (csn.Contains(oneCertBfjg[i]))
                            {
                                return k;
                            }
                        }
                    }
                }
                return 5;
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取锁CA公司类型异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return 5;
            }

        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns>成功返回单位名称，失败返回空字符串</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Info item 50 of the cached signing certificate; before any FS_Login, sigCert is
                // null.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 50 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>成功返回证书有效期，失败返回空字符串</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The expiry is taken from the encryption certificate exported by FS_Login, whose
                // text is passed as UTF-8 bytes to X509Certificate2. NotAfter is local time, and
                // ToString uses the current culture's format. A parse failure is logged and gives
                // "".
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.UTF8Encoding.UTF8.GetBytes(encCert));
                DateTime dateEnd = cert.NotAfter;
                return dateEnd.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN">颁发证书的CA</param>
        /// <returns>成功返回证书颁发者，失败返回空字符串</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not used; the result is info item 34 of the cached signing
                // certificate.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 34 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns>成功返回签名证书，失败返回空字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached field as it is, so the result is null, not "", until FS_Login
                // has exported a certificate. Nothing in the try can throw.
                return sigCert;
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">原始数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns>成功返回签名值，失败返回空字符串</returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            //需要证书pin校验的必须写在这里，不能写在构造函数里面！
            try
            {
                // nDigest is not used. A failed or cancelled login returns "" without logging, so
                // an empty result alone does not tell a PIN problem from a component error.
                string sin = "";
                if (FS_Login(true))
                {
                    // Signs with the container's key through the component; the algorithm is
                    // chosen by the component, not here.
                    sin = GMCom.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername, strData }).ToString();
                }

                return sin;
            }
            catch (Exception ex)
            {
                // The full original data is written to the log along with the error.
                ShowLog("FSCA签名异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 本地验签
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer">证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">服务器地址</param>
        /// <param name="intPort">端口</param>
        /// <param name="intSerVerify">是否服务器验签</param>
        /// <returns>成功返回验签结果，失败返回"0"</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Only the certificate, data and signature go to the component. nDigest,
                // strAddress, intPort and intSerVerify are ignored, and neither a login nor an
                // inserted key is needed.
                ret = GMCom.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, GMCom, new object[] { strCer, strOrgData, StrDs });
                // The component's result is converted to a boolean; only true gives "1", anything
                // else or an exception gives "0".
                if (Convert.ToBoolean(ret))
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
                ShowLog("FSCA验签异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns "0" for every input without contacting any server.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "FSCA服务器验签异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>成功返回加密证书，失败返回空字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached field as it is: null before a successful FS_Login.
                return encCert;
            }
            catch (Exception ex)
            {
                ShowLog("FSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="strData">原始数据</param>
        /// <param name="strCertPath">外部证书路径</param>
        /// <returns>成功返回加密值，失败返回空字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The branch depends only on whether strCertPath names an existing file. A null or
            // missing path uses the key's own encryption certificate.
            string EncryptDataStr = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tFSCA使用软证书加密");
                try
                {
                    // The login result is ignored; this branch encrypts with the certificate from
                    // the file either way.
                    FS_Login(false);
                    string cer;
                    // The PEM header and footer lines and all CR/LF characters are stripped to
                    // leave the bare base64 body. "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAAA\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAAA".
                    cer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    cer = cer.Replace("\r", "");
                    cer = cer.Replace("\n", "");
                    EncryptDataStr = GMCom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, GMCom, new object[] { cer, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                    EncryptDataStr = "";
                }
            }
            else
            {

                ShowLog("\tFSCA使用CA锁加密");
                try
                {
                    // No login happens in this branch, so encCert comes from whatever FS_Login ran
                    // earlier; before that, it is null.
                    EncryptDataStr = GMCom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, GMCom, new object[] { encCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FSCA读Key加密异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                    EncryptDataStr = "";
                }
            }
            return EncryptDataStr;
        }

        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData">加密数据</param>
        /// <returns>成功返回解密值，失败返回空字符串</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string sDecryptData = "";
                // Decryption uses the container's private key, so it goes through the PIN-gated
                // login. A failed login returns "" without logging.
                if (FS_Login(true))
                {
                    sDecryptData = GMCom.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod, null, GMCom, new object[] { containername, strData }).ToString();
                }

                return sDecryptData;

            }
            catch (Exception ex)
            {
                ShowLog("FSCA数据解密异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 输出EpClient插件需要的js
        /// </summary>
        /// <returns>返回js内容</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser script whose global variables (sigcert, encert, tempPin,
            // uinfocontainer, CAType and others) are shared by all the emitted functions.
            // InitClientCert is expected to run first, to fill the certificates and CAType.
            StringBuilder js = new StringBuilder();
            string pwdURL = "";
            string detail = ConfigurationManager.AppSettings["FSCerDN"];
            // GetIssuerFS reads the same setting again before falling back to its built-in list,
            // so the outcome is the setting when present and otherwise that list.
            if (string.IsNullOrEmpty(detail)) { detail = GetIssuerFS(); }
            // Outside an ASP.NET request, pwdURL stays empty, and the dialog call emitted below is
            // given an empty address.
            if (System.Web.HttpContext.Current != null)
            {
                // The current millisecond (0–999) is appended as the id query value.
                pwdURL = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString();
            }

            //签名验证部分和FSAPI保持一致
            js.AppendLine("var sigcert = '';var enccert='';var tempPin='';var tempCertSN='';var uinfocontainer='';var uinfocn='';var encert = '';var CAType ='';");
            // sz_login configures the component and parses the first user entry. With type 1, and
            // when IsFSLogin reports the container is not logged in, it asks for the PIN in a
            // modal dialog and logs in. Any error returns false instead of throwing.
            js.AppendLine("function sz_login(type) {try{var rv = $$('GMCom').SOF_Config(11,1048576);if(rv!=0){throw($$('GMCom').SOF_GetLastError());}var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList(sUserList);if(type==1&&!IsFSLogin(uinfocontainer)){ tempPin=window.showModalDialog('" + pwdURL + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;}return true;}catch(e){return false;}}");
            // && binds tighter than ||, so tempPin is cleared when a previously known user name
            // changed or when the container differs from the cached one. Either way, the next
            // PIN-gated call asks again.
            js.AppendLine("function sofGetUserList(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');if(uinfocn!=''&&list2[0]!=uinfocn||uinfocontainer!=list2[1]) tempPin='';uinfocn=list2[0];uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");
            // Logs in without a PIN, exports both certificates into sigcert and encert, and
            // classifies the issuer. An empty container name makes it return false.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  if(!sz_login(0)||uinfocontainer=='') return false;sigcert= $$('GMCom').SOF_ExportUserCert(uinfocontainer);encert= $$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer);CAType = GetCAType(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // For CAType 0, the OID value loses its first two characters whenever it contains a
            // dot; other types use info item 2. The result is also written into the page element
            // whose id ends in SN.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn =''; if(CAType ==0) {var rtn =$$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.21.1.3');if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length);}else{rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); }$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,50);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Exports the signing certificate again only if InitClientCert left sigcert empty.
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(sigcert=='')sigcert = $$('GMCom').SOF_ExportUserCert(uinfocontainer);var rtn = sigcert; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=encert; return encert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the same rules as ClientSignCertSN, writing into the DeviceNum element instead.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn =''; if(CAType ==0) {var rtn =$$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.21.1.3');if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length);}else{rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); }$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always yields an empty string.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn= '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The signing component is finalized before the stamp control is read, then logged
            // into again without a PIN. Finalizing first and logging in afterwards is the order
            // this code keeps.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{$$('GMCom').SOF_Finalize(); var rtn = $$('TrustSTAMPX').GetStampInfo(); if(rtn ==null)rtn ='';sz_login(0);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Takes the text after 'notafter' plus one separator character (index + 9). JavaScript
            // replace with a string pattern removes only the first space: "x notafter:A B C"
            // yields "AB C". Without 'notafter', indexOf is -1 and the text from character 8 is
            // returned.
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('GMCom').SOF_GetCertInfo(sigcert,6);var strlen = rtn.length;var rtnindex = rtn.indexOf('notafter');rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The login result is ignored, so a failed PIN surfaces as an exception or bad result
            // from the signing call.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;sz_login(1);var rtn= $$('GMCom').SOF_SignMessage(1, uinfocontainer, OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // SingCerInfo is not passed on; verification uses only the signature and the original
            // data.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return  $$('GMCom').SOF_VerifySignedMessage(SinInfo, OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Reads and caches the encryption certificate into enccert, a variable separate from
            // the encert that InitClientCert fills.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(uinfocontainer=='')sz_login(0);if(!enccert)enccert=$$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer); return $$('GMCom').SOF_EncryptData(enccert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ sz_login(1);return $$('GMCom').SOF_DecryptData(uinfocontainer,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Replaces every '/' in info item 5 with ',' and drops one leading comma: "/C=CN/O=X"
            // becomes "C=CN,O=X".
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn1 = $$('GMCom').SOF_GetCertInfo(sigcert,5);rtn1 = rtn1.replace(/\\//g,',');if(rtn1.indexOf(',')==0)rtn1 = rtn1.substring(1,rtn1.length);return rtn1;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //外部调用设置pin码的接口
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{tempPin=pwd;var res=sz_login4checkpin(1);if(!res){tempPin=''; return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Unlike sz_login, this ignores the config result, skips the IsFSLogin check and
            // always submits tempPin. CheckPin clears tempPin again when this returns false.
            js.AppendLine("function sz_login4checkpin(type) {try{$$('GMCom').SOF_Config(11,1048576); var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList4checkpin(sUserList);$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;return true;}catch(e){return false;}}");
            // Sets only uinfocontainer from the first entry; tempPin and uinfocn are left
            // untouched.
            js.AppendLine("function sofGetUserList4checkpin(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");
            //提供指纹信息 入参证书 1为老的和普通的没有区别； 2提供证书原始数据
            js.AppendLine("EpCaObj.prototype.GetFingerprintHash = function (sInData) {try{return $$('GMCom').SOF_Ext_HashData(2, sInData, '','');}catch(ex){return '';} }");
            // certBase64 is assigned without var, so in non-strict script it becomes a global.
            // With no argument, the signing certificate from SignCert is used.
            js.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) {try{if(sInData)certBase64=sInData;else{certBase64=this.SignCert();} return $$('GMCom').SOF_GetCertInfo(certBase64, 8);}catch(ex){return '';} }");
            // Decodes standard base64 into a string of character codes; for example "TWFu" gives
            // "Man". Input whose length is not a multiple of 4, or that has a character outside
            // the alphabet, returns ''.
            js.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Unlike ClientSignCertSN, this always uses info item 2 with no CAType special case
            // and writes no page element.
            js.AppendLine("EpCaObj.prototype.GetCertSN = function () { try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The OID used depends on CAType (0, 1 or 2), and CAType 0 falls back to a second OID
            // when the first is empty; other types give ''. A value containing a dot loses its
            // first two characters.
            js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  var rtn =''; if(CAType ==0){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.11.7.3');if(rtn=='')rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.11.7.7550243.1');}else if(CAType ==1 ){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.3.6.1.4.1.18760.15');}else if(CAType == 2){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.156.112562.2.1.1.17');}else{rtn = '';}  if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length);  return rtn;}");
            // Mirrors the C# GetCAType, but over the issuer list embedded as a quoted literal. The
            // keyid test comes before each entry test, so a certificate containing it yields 5
            // even though that keyid is listed in the last group of the built-in list.
            js.AppendLine("function GetCAType () {var keyid = 'keyid:89:31:04:91:7B:43:AA:AA:9A:BF:84:1D:9B:86:EE:F0:B8:70:99:A0';  var rtn =$$('GMCom').SOF_GetCertInfo(sigcert,17);var UserBfjg = '" + detail + "'; var CABfjg  =new Array(); CABfjg = UserBfjg.split('@');for (var i=0;i<CABfjg.length;i++) { var strUserBfjg = new Array();strUserBfjg =CABfjg[i].split(';');  for(var j=0;j<strUserBfjg.length;j++){  if (rtn.search(keyid)!=-1) {return 5;  } if(rtn.search(strUserBfjg[j])!=-1) return i; }}return 5;}");

            // A component error reports not logged in, which makes sz_login prompt for the PIN.
            js.AppendLine("function IsFSLogin (sContainerName) {  var rtn =$$('GMCom').SOF_Ext_isLogin(sContainerName,1);if($$('GMCom').SOF_GetLastError() != 0){return false;} return rtn;}");
            return js;
        }

        /// <summary>
        /// 输出EpClient插件需要的html
        /// </summary>
        /// <returns>返回html内容</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Both tags are zero-size, and their ids are what the script's $$ lookups use. The
            // first uses the same CLSID as CAInit.
            html.AppendLine("<object classid='clsid:BFEAA574-D032-49EE-BAB4-D09D0D511D52' height='0' width='0' id='GMCom' ></object>");
            html.AppendLine("<object classid='clsid:FB5AD56C-F06C-3019-B26A-4E4A36103C87' width='0' height='0' id='TrustSTAMPX' style=display:none></object>");
            return html;
        }
        /// <summary>
        /// 获取程序集类型
        /// </summary>
        /// <returns>返回类型名称</returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }

        /// <summary>
        /// 客户端证书类别
        /// </summary>
        /// <returns>用于区分客户端CA类型，2代表国密证书</returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取CA公用js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 个人/企业证书类别
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 检查CA
        /// </summary>
        /// <returns>成功返回1，失败返回0</returns>
        public override string CheckCert()
        {
            try
            {

                // Returns "1" without any check; nothing in the try can throw.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// T签名验证 一共三个信息 字典类型
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, holding three fixed base64 strings: original
            // data, certificate and signature value. None of them is read from the key.
            var setDic = new Dictionary<string, string>();
            setDic.Add("数据原文", "MQ==");
            setDic.Add("数据公钥", "MIICuzCCAl+gAwIBAgIPBwACICAEJxEAAAAYEZKRMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDA0MjYxNjAwMDBaFw0yMTA0MjYxNjAwMDBaMIGAMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBm3xVzNeAjETMBEGA1UECh4KZzpnhG1Li9UANDEjMCEGA1UECx4abfFXM14CZT9enJHHjS1OLV/DZnphZ15zU/AxEzARBgNVBAMeCmc6Z4RtS4vVADQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR03tsqf42BM0OHQnoCiVvPDj3N4Yh19G7ZM3+n+DKt6lxDqZoqwklMtlDb+9K4yIY9oAkWjvs541rrkxrngfa4o4HYMIHVMB8GA1UdIwQYMBaAFBGP4/05GR2cGR9JN26sRIxV6hS9MB0GA1UdDgQWBBT8ozZuFQZA2tAsgtTt1pO6B7U7XDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAyMDA0MjcwMDgwJwYGYIEchu8kBB0MGzU1NUA1MDA3WloxTWpBeU1EQTBNamN3TURnPTAmBgYqVgsHgX8EHAwaye7b2srQ1f64rrLJubrW0NDE1se728a9zKgwHQYFKlYVAQMEFAwSMDA3MDEyMDIwMDQyNzEwMDI4MAwGCCqBHM9VAYN1BQADSAAwRQIgPbw6r4Eo+9Xf9plb1FqthRFIS5thlH9MsYQ6NyLBM28CIQDsu0Tr8IYceWCCe88GBJAtPFdsHCludbmRNoESIm/1/g==");
            setDic.Add("数据签名值", "MIID3AYKKoEcz1UGAQQCAqCCA8wwggPIAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICvzCCArswggJfoAMCAQICDwcAAiAgBCcRAAAAGBGSkTAMBggqgRzPVQGDdQUAMGAxCzAJBgNVBAYTAkNOMTIwMAYDVQQKDClHVUFORyBET05HIENFUlRJRklDQVRFIEFVVEhPUklUWSBDTy4sTFRELjEdMBsGA1UEAwwUR0RDQSBUcnVzdEFVVEggRTEgQ0EwHhcNMjAwNDI2MTYwMDAwWhcNMjEwNDI2MTYwMDAwWjCBgDENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZt8VczXgIxEzARBgNVBAoeCmc6Z4RtS4vVADQxIzAhBgNVBAseGm3xVzNeAmU/XpyRx40tTi1fw2Z6YWdec1PwMRMwEQYDVQQDHgpnOmeEbUuL1QA0MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEdN7bKn+NgTNDh0J6Aolbzw49zeGIdfRu2TN/p/gyrepcQ6maKsJJTLZQ2/vSuMiGPaAJFo77OeNa65Ma54H2uKOB2DCB1TAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQU/KM2bhUGQNrQLILU7daTuge1O1wwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMjAwNDI3MDA4MCcGBmCBHIbvJAQdDBs1NTVANTAwN1paMU1qQXlNREEwTWpjd01EZz0wJgYGKlYLB4F/BBwMGsnu29rK0NX+uK6yybm61tDQxNbHu9vGvcyoMB0GBSpWFQEDBBQMEjAwNzAxMjAyMDA0MjcxMDAyODAMBggqgRzPVQGDdQUAA0gAMEUCID28Oq+BKPvV3/aZW9RarYURSEubYZR/TLGEOjciwTNvAiEA7LtE6/CGHHlggnvPBgSQLTxXbBwpbnW5kTaBEiJv9f4xgeEwgd4CAQEwczBgMQswCQYDVQQGEwJDTjEyMDAGA1UECgwpR1VBTkcgRE9ORyBDRVJUSUZJQ0FURSBBVVRIT1JJVFkgQ08uLExURC4xHTAbBgNVBAMMFEdEQ0EgVHJ1c3RBVVRIIEUxIENBAg8HAAIgIAQnEQAAABgRkpEwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDuzqj9Ll5RnMVPURpCooDPBEY6laroXi9S187qdcVJIQIgQRYUi5AqOwoBhviqXI8noEHEEi2mR+WOGrg7QYhA3tc=");
            return setDic;
        }
        /// <summary>
        /// 是否需要验证证书
        /// </summary>
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// 密码验证
        /// </summary>
        /// <param name="strPwd">证书PIN</param>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The given PIN is cached first, so FS_Login(true) uses it without asking. An
                // empty strPwd instead makes FS_Login try the registry value or the dialog. A
                // rejected PIN is cleared again inside FS_Login.
                pin = strPwd;
                // This lets the check work without CAInit having run.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
                if (FS_Login(true))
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
                ShowLog("FSCA校验PIN码异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                // Exceptions give 2, distinct from 0 for a rejected or missing PIN.
                return 2;
            }
        }

        /// <summary>
        /// 是否验证加密证书
        /// </summary>
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
        /// <summary>
        /// 获取证书唯一标识符  改用方格的
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Same selection as GetCertSN, but a PIN-less login runs first, so fresh
                // certificates are used. It returns "" when the login fails.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
                string deviceNum = "";
                if (FS_Login(false))
                {
                    if (GetCAType() == 0) //如果是联通的CA锁,要特殊处理序列号获取
                    {
                        // For "12.34", all dots are removed, giving "1234". GetUserPin uses this
                        // value as both the registry value name and the source of its key.
                        deviceNum = GMCom.GetType().InvokeMember("SOF_GetCertInfoByOid", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, "1.2.86.21.1.3" }).ToString().Replace(".", "");
                    }
                    else
                    {
                        deviceNum = GMCom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, GMCom, new object[] { sigCert, 2 }).ToString();
                    }
                }

                return deviceNum;
            }
            catch (Exception ex)
            {
                ShowLog("介质号获取失败：" + ex.ToString());
                return "";
            }

        }

        #endregion

        public FSCAImp()
        {
        }
    }

}
