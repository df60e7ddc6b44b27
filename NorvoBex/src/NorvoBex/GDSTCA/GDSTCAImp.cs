/*
 * Puts a COM signing component, created from its CLSID, behind the CommonCA interface, and calls
 * every method of that component late-bound through InvokeMember. The component must exist in
 * GMCom before the other calls work: CAInit creates it, and CheckUserPin and GetDeviceNum create
 * it on demand. FS_Login then lists the users on the key, keeps the first container name, and
 * exports the signing and encryption certificates into fields that the getters and the encrypt
 * methods read later. Signing, decryption and PIN checks call FS_Login(true). That call takes the
 * PIN from the cached field, from a registry value decrypted with the device number, or from a
 * password dialog, and then logs in. EpClientJS and EpClientObj build browser script and object
 * tags that run the same list-export-login flow against the page's own COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.GDSTCA
{
    internal class GDSTCAImp:CommonCA
    {
        /// <summary>
        /// Late-bound COM instance. It is null until CAInit, CheckUserPin or GetDeviceNum creates
        /// it, and CAClose sets it back to null. Most methods call through it, so using them before
        /// creation throws and ends in their catch blocks.
        /// </summary>
        private object GMCom;
        /// <summary>
        /// Raw result of the most recent COM call. FS_Login and DataVerify write it and read it
        /// straight back, so no state passes between calls through it.
        /// </summary>
        private object ret;

        /// <summary>
        /// The first "&amp;&amp;&amp;"-separated entry of the user list, still in its
        /// "first||second" form.
        /// </summary>
        private string containernametemp;
        /// <summary>
        /// The second "||" field of the first user-list entry. It is the container argument for the
        /// export, login, PIN retry, sign, decrypt and device-info calls.
        /// </summary>
        private string containername;
        /// <summary>
        /// Signing certificate string from SOF_ExportUserCert. It is null until FS_Login reaches
        /// its export step.
        /// </summary>
        private string sigCert;
        /// <summary>
        /// Encryption certificate string from SOF_ExportExChangeUserCert. GetEncryptSK,
        /// GetCertEncrypt and GetCertValidDate read it.
        /// </summary>
        private string encCert;
        /// <summary>
        /// Cached PIN, where empty means unknown. CheckUserPin and GetPinFromUser set it, and a
        /// failed login clears it. While it is non-empty, FS_Login(true) reuses it and does not
        /// prompt again.
        /// </summary>
        private string pin = "";

        /// <summary>
        /// Helper executable beside the application. Only its existence is checked, and that check
        /// decides whether GetPinFromUser tries the stored registry PIN.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\" + "DetectionTool2.exe";
        /// <summary>
        /// Program IDs that GetProgID returns.
        /// </summary>
        private string[] ProgIDS = { "gdca_sof_com.SofMain.1", "EStamper.UI.NewForm" };
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds stored PINs, with one value per device number,
        /// read by GetUserPin.
        /// </summary>
        private static string REGSOFTKEYNAME = "SOFTWARE\\" + "AlvorioDetecitonTool" + "\\" + "Keys";

        public override int CAType()
        {
            return (int)AlvorioCAType.EpCATypes.GDSTCA;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// COM组件的初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the component from the same CLSID as the GMCom object tag in
                // EpClientObj. The method returns 0 and logs when the class is missing or cannot
                // be created.
                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);
                return 1;

            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }



        /// <summary>
        /// 初始化签名证书和加密证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                // The arguments are not used. A login without a PIN is enough to cache the
                // container name and both certificates, which the later getters depend on. An
                // exception from a COM call, for example when GMCom is still null, also returns 0.
                if (FS_Login(false))
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书初始化异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA,用于一些在使用CA过程中资源的释放处理
        /// </summary>
        public override void CAClose()
        {
            // After this, most methods need CAInit again. CheckUserPin and GetDeviceNum create the
            // object again on their own.
            GMCom = null;

        }


        private bool FS_Login(bool isNeedPwd)
        {

            // Configures the component before it lists users. A non-zero result stops the login at
            // once, and nothing is logged.
            ret = GMCom.GetType().InvokeMember("SOF_Config", System.Reflection.BindingFlags.InvokeMethod, null, GMCom,
                                              new object[] { 11, "0x100000" });


            //SOF_GetUserList - 枚举用户

            if (Convert.ToInt16(ret) != 0)
            {
                return false;
            }
            // All users come back in one string: entries are separated by "&&&" and fields inside
            // an entry by "||". For example, "n1||c1&&&n2||c2" gives containernametemp "n1||c1"
            // and containername "c1". Only the first entry is used.
            string strContainerName = GMCom.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod,
                                    null, GMCom, new object[] { }).ToString();

            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod,
                    null, GMCom, new object[] { });

            // The component reports failure through SOF_GetLastError rather than through the
            // return value, so each call is followed by this check. The first non-zero code ends
            // the method with false, and the fields keep whatever an earlier run stored.
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("枚举用户失败SOF_GetUserList:" + ret);
                return false;
            }

            if (strContainerName == "")
            {
                ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                return false;
            }
            // An entry with no "||" separator leaves index 1 out of range. That exception reaches
            // the caller's catch block instead of returning false.
            var strContainerArray = strContainerName.Split(new string[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
            containernametemp = strContainerArray[0];
            var strContainerArray1 = containernametemp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            containername = strContainerArray1[1];
            //枚举签名证书
            sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod,
                                                   null, GMCom, new object[]
                                                                    {
                                                                        containername

                                                                    }).ToString();

            // The signing certificate is exported first and the encryption certificate second.
            // Both are read back through the error check in the same way.
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod,
                      null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret);
                return false;
            }
            //枚举加密证书
            encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod,
                                                   null, GMCom, new object[]
                                                                    {
                                                                        containername

                                                                    }).ToString();
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod,
                     null, GMCom, new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret);
                return false;
            }

            // Only callers that need the private key (signing, decryption, PIN checks) ask for a
            // PIN. CertInit and GetDeviceNum stop after the export.
            if (isNeedPwd)
            {
                // GetPinFromUser stores its result in the pin field. Its return value is not
                // needed here.
                if (pin == "")
                {
                    GetPinFromUser();
                }
                // An empty PIN, for example from a cancelled or blank dialog, or the text
                // "undefined", ends the method before any login call.
                if (pin == "" || pin == "undefined")
                {

                    return false;
                }
                // The login call's return value is ignored. Success is judged only by
                // SOF_GetLastError on the next step.
                GMCom.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod
                                                                         , null, GMCom, new object[]
                                                                   {
                                                                       strContainerArray1[1],
                                                                       pin
                                                                   });
                ret = GMCom.GetType().InvokeMember("SOF_GetLastError", System.Reflection.BindingFlags.InvokeMethod,
                    null, GMCom, new object[] { });
                // On a wrong PIN, the cached value is cleared so the next call asks again. The
                // remaining retry count for the container is shown in a message box before false
                // is returned.
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    int number =
                            Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount",
                                                                     System.Reflection.BindingFlags.InvokeMethod,
                                                                     null, GMCom, new object[]
                                                                                      {
                                                                                          containername

                                                                                      }));
                    System.Windows.Forms.MessageBox.Show("剩余密码重试次数 " + number);
                    return false;
                }
            }
            return true;
        }


        private static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            // Returns "" when the subkey is missing. When the value is absent, GetValue gives
            // null, ToString throws, and the empty catch also leaves "".
            string ret = "";
            var rk = root.OpenSubKey(subkey, true);
            if (rk != null)
            {
                try
                {
                    ret = rk.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }

            }
            return ret;
        }

        private string GetPinFromUser()
        {
            try
            {
                // PIN sources are tried in this order: the cached field, the stored registry PIN,
                // then the modal password dialog. The first non-empty value stops the search. Any
                // exception returns "" and leaves pin as it was.
                if (pin == "")
                {

                    if (System.IO.File.Exists(DetectionToolPath))
                    {
                        // GetDeviceNum runs FS_Login(false) itself. Looking up a stored PIN
                        // therefore lists the key again and rewrites the cached container and
                        // certificates.
                        string deviceNum = GetDeviceNum();
                        if (deviceNum != null)
                        {
                            var register = "";

                            var userpin = "";
                            {
                                register = GetUserPin(deviceNum);
                                userpin = register;
                                pin = userpin;
                                // A stored, decrypted PIN skips the dialog completely.
                                if (pin != "")
                                    return pin;
                            }
                        }
                    }

                    // The dialog's text becomes the PIN even when it is empty. FS_Login then
                    // treats an empty PIN as a failure.
                    frmPassWord pwd = new frmPassWord();
                    pwd.ShowDialog();
                    pin = pwd.passText;
                }
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetUserPin(string deviceNum)
        {
            try
            {
                // The registry value is named by the device number. The result is decrypted with
                // Triple DES, using the device number forced to exactly 8 characters as the key
                // text. For example, "AB12" becomes "AB120000", and "0123456789" becomes
                // "01234567". A missing value or a decryption failure returns "".
                var softpin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (softpin != "")
                {
                    return ComFunction.Decrypt3DES(softpin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string GetIssuerFS()
        {
            // Uses the FSCerDN application setting when it is present and non-empty, and otherwise
            // the built-in list. The list is split by '@' into groups, and each group is split by
            // ';' into entries. The script in EpClientJS returns the index of the first group that
            // has an entry matching the certificate.
            string strCaDn = System.Configuration.ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(strCaDn))
            {
                strCaDn =
                    @"keyid:77:43:09:10:F7:15:8B:3A:B0:11:D2:4C:7B:07:94:04:F0:14:54:46;keyid:95:4D:13:1F:6B:21:91:09:6F:16:12:8A:65:BC:0B:56:0B:11:6B:C8;keyid:11:8F:E3:FD:39:19:1D:9C:19:1F:49:37:6E:AC:44:8C:55:EA:14:BD@keyid:C9:ED:D1:C9:81:60:83:37:75:67:E6:C7:07:69:7C:8D:12:AB:AB:FC;keyid:54:1D:35:C6:6D:2D:4F:8C:A9:28:F5:BF:2B:59:47:9B:29:38:4C:5C;keyid:0C:7B:EB:62:73:03:75:FA:8C:4A:24:0C:F6:8F:3B:21:65:7E:17:E9;keyid:06:B9:1F:D5:9D:B2:0C:F1:C4:84:74:42:C2:30:25:E2:09:DA:56:D8;keyid:B1:47:64:44:19:5F:65:CC:40:BB:06:4B:E9:79:04:E0:1E:EC:B5:4E;keyid:2D:09:43:82:F9:4A:57:6A:84:26:B0:75:F7:B3:AB:D4:F9:DC:C1:6F;keyid:B2:A3:D9:0F:62:06:4A:23:7C:9C:9B:BD:5A:3A:0C:E2:F9:7C:A2:70;keyid:5A:0A:C6:9C:63:4D:3A:6B:CE:5C:2F:EF:18:37:4E:FE:90:90:4A:EB;keyid:1C:6F:2E:FA:3B:4C:05:60:DA:70:E4:6F:2B:FE:5E:5A:4A:A3:D7:18;keyid:86:5B:3A:66:CF:B9:DF:45:1A:0D:DD:F9:8A:E0:A5:51:FA:31:F1:9D;keyid:06:84:94:44:8D:EB:A4:EA:F2:16:52:9E:25:92:11:79:B4:A5:2A:E9;keyid:08:8F:C8:40:40:82:1E:84:A3:FB:4C:6C:CE:91:A4:D1:5A:A2:C6:C6;keyid:F1:D4:F7:43:0D:02:0D:A0:BD:C0:51:A4:70:78:04:03:FB:B9:47:45@keyid:1F:E6:CF:D4:8F:C5:22:2A:97:4A:29:8A:15:E7:16:C9:92:34:C4:B6;keyid:AC:3B:EC:AF:0C:A3:50:0E:EF:AF:AF:B4:4F:6C:3B:DB:D1:57:D2:89;keyid:FB:B7:D4:56:17:58:8C:23:7D:D5:F8:42:01:D4:ED:77:9B:57:EB:E9@keyid:0D:0F:22:0B:72:A3:A1:D4:7D:BA:18:91:F7:C6:2F:3B:AB:00:8B:6B;keyid:45:EA:37:8D:72:3F:B5:A6:04:6F:C3:2A:C9:AD:DD:EE:E6:CB:4E:8D;keyid:51:2D:67:DB:FC:BC:E6:65:2D:C8:4E:6A:62:57:7F:09:8D:92:E3:A9;keyid:8A:7B:46:5A:CE:11:65:D8:53:B9:51:7A:42:EF:47:3D:0A:8C:B8:E8;keyid:6A:75:4B:7F:23:60:22:9D:DC:96:09:4B:5A:B3:10:32:57:4F:60:EA";
            }
            return strCaDn;
        }

        /// <summary>
        /// 获取身份标识
        /// 一般获签名证书的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Returns SOF_GetCertInfo selector 2 of the cached signing certificate, so
                // FS_Login must have run first. Any failure is logged and returns "".
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod,
                                                     null, GMCom, new object[] { sigCert, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        private int GetCAType()
        {
            try
            {
                var tc = GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod,
                                                     null, GMCom, new object[] { sigCert, 17 }).ToString();

                string[] bfjgs = GetIssuer().Split('@');
                for (int i = 0; i < bfjgs.Length; i++)
                {

                    var bfjg = bfjgs[i].Split(';');
                    for (int j = 0; j < bfjg.Length; j++)
                    {
                        if (tc.Contains(bfjg[j]))
                        {
                            return i;
                        }
                    }
                }
                return 5;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取锁CA公司类型异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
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
                // Returns selector 50 of the cached signing certificate. Errors are logged and
                // return "".
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod,
                                                      null, GMCom, new object[] { sigCert, 50 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Parses the UTF-8 bytes of the cached encryption certificate string as an
                // X509Certificate2. It returns NotAfter formatted by DateTime.ToString in the
                // current culture. A parse failure is logged and returns "".
                System.Security.Cryptography.X509Certificates.X509Certificate2 x509Cer = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(encCert));
                DateTime dt = x509Cer.NotAfter;

                return dt.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书颁发机构信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not used. The result is always selector 34 of the signing
                // certificate.
                return GMCom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod,
                                                      null, GMCom, new object[] { sigCert, 34 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {

            try
            {
                 // Returns the signing certificate string cached by FS_Login, which is null before
                 // any successful export.
                 return sigCert;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        #region 数据签名验签部分

        /// <summary>
        /// 获取数据的签名值
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">1:SHA1,2:SHA256</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // nDigest is not used. The login, which may prompt for the PIN, runs first. If it
                // fails, the method returns "" and SOF_SignData is never called. The signature is
                // made with the container found during that login.
                string strSign = ""; ;
                if (FS_Login(true))
                    strSign = GMCom.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod,
                                                    null, GMCom, new object[] { 
                                                    containername,
                                                    strData}).ToString();
                return strSign;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA签名异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据签名后的验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">签名算法1:sha1,2:sha256</param>
        /// <returns>1:验签成功，0:验签失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
            string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // Verification needs no login or cached state. It uses only the supplied
                // certificate, original data and signature. nDigest, strAddress, intPort and
                // intSerVerify are not used.
                ret = GMCom.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod,
                                                    null, GMCom, new object[] { 
                                                     strCer,
                                                     strOrgData,
                                                StrDs});

                // The COM result is converted to a bool, so true gives "1" and false gives "0". A
                // result that cannot be converted throws, and that path also returns "0" after
                // logging the inputs.
                if (Convert.ToBoolean(ret))
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA验签异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace +
                        "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs
                        );
                return "0";
            }

        }

        /// <summary>
        /// 在服务器端验签
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0成功，1失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDSTCA服务器验签异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }



   #endregion

        #region 数据加密解密部分

        /// <summary>
        /// 获取加密证书的公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate cached by FS_Login, which is null before any
                // export.
                return encCert;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密对称密钥
        /// </summary>
        /// <param name="strData">对称密钥（Base64编码）</param>
        /// <param name="strCertPath">证书地址</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Which certificate encrypts the data depends on whether strCertPath names an existing
            // file. A file path uses that certificate file, and anything else uses the key's
            // cached encryption certificate. Either branch returns "" after logging when a COM
            // call throws.
            string enc = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGDSTCA使用软证书加密");
                try
                {
                    // The login result is not checked. Only the text read from the file is used
                    // for encryption on this branch.
                    FS_Login(false);
                    // Strips the PEM marker lines and all line breaks so the component receives
                    // one Base64 string. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAQ==".
                    string SKstr = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    SKstr = SKstr.Replace("\r", "");
                    SKstr = SKstr.Replace("\n", "");

                    enc = GMCom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod,
                                                null, GMCom, new object[] {
                                                    SKstr,
                                                strData}).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GDSTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                    enc = "";
                }
            }
            else
            {
                // No login happens on this branch. It relies on encCert cached by an earlier
                // FS_Login, such as the one in CertInit.
                ShowLog("\tGDSTCA使用CA锁加密");
                try
                {
                    enc = GMCom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod,
                                                null, GMCom, new object[] {
                                                encCert,
                                                strData}).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GDSTCA读Key加密异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                    enc = "";
                }
            }
            return enc;
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string ret = "";
                // Decryption needs the private key, so it logs in with a PIN first. If login
                // fails, the method returns "" without calling SOF_DecryptData.
                if (FS_Login(true))
                    ret = GMCom.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod,
                                                null, GMCom, new object[] { 
                                                      containername,
                                                      strData}).ToString();
                return ret;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA数据解密异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region js部分


        /// <summary>
        /// 主体JS内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The returned script calls $$('GMCom') and $$('TrustSTAMPX'), which are the ids of
            // the object tags from EpClientObj, so both outputs belong on the same page.
            StringBuilder sb = new StringBuilder();
            string ShowPinPath = "";
            // GetIssuerFS reads the same setting, so this resolves to the setting or the built-in
            // list. The value is placed inside single quotes in the GetCAType script.
            string strCaDn = System.Configuration.ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(strCaDn))
            {
                strCaDn = GetIssuerFS();
            }
            // Outside an ASP.NET request, ShowPinPath stays "", and the PIN dialog in sz_login
            // opens with an empty URL. The millisecond value changes the query string on each
            // call.
            if (System.Web.HttpContext.Current != null)
            {
                ShowPinPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond;
            }

            // Script-level globals shared by all the functions. uinfocontainer and uinfocn come
            // from the user list, tempPin is the PIN held in the page, and sigcert and encert are
            // the exported certificates.
            sb.AppendLine("var sigcert = '';var enccert='';var tempPin='';var tempCertSN='';var uinfocontainer='';var uinfocn='';var encert = '';");
            // sz_login follows the same steps as FS_Login: configure, list users, parse. With type
            // 1, it opens the PIN dialog and logs in only when IsFSLogin reports that the
            // container is not already logged in. Any thrown error returns false.
            sb.AppendLine("function sz_login(type) {try{var rv = $$('GMCom').SOF_Config(11,1048576);if(rv!=0){throw($$('GMCom').SOF_GetLastError());}var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList(sUserList);if(type==1&&!IsFSLogin(uinfocontainer)){ tempPin=window.showModalDialog('" + ShowPinPath + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;}return true;}catch(e){return false;}}");
            // Parses the first user entry in the same way as FS_Login. It clears tempPin when the
            // name field or the container changes, so a different key triggers a new prompt.
            sb.AppendLine("function sofGetUserList(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');if(uinfocn!=''&&list2[0]!=uinfocn||uinfocontainer!=list2[1]) tempPin='';uinfocn=list2[0];uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");
            // InitClientCert logs in without a PIN and fills sigcert and encert. It returns false
            // when no container was found.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(!sz_login(0)||uinfocontainer=='') return false;sigcert= $$('GMCom').SOF_ExportUserCert(uinfocontainer);encert= $$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn =''; rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,50);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(sigcert=='')sigcert = $$('GMCom').SOF_ExportUserCert(uinfocontainer);var rtn = sigcert; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=encert; return encert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn =''; rtn =$$('GMCom').SOF_GetDeviceInfo(uinfocontainer,520);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn= '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // QianZhangInfo finalizes GMCom before it reads the stamp information. It then calls
            // sz_login(0) so the container is listed again for later calls.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{$$('GMCom').SOF_Finalize(); var rtn = $$('TrustSTAMPX').GetStampInfo(); if(rtn ==null)rtn ='';sz_login(0);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Keeps the text starting 9 characters after 'notafter', which is the keyword's 8
            // characters plus one separator, and then removes the first space. For example,
            // "notafter=2021 04" gives "202104".
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('GMCom').SOF_GetCertInfo(sigcert,6);var strlen = rtn.length;var rtnindex = rtn.indexOf('notafter');rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // sz_login(1) may prompt for the PIN. Its result is not checked before SOF_SignMessage
            // runs.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;sz_login(1);var rtn= $$('GMCom').SOF_SignMessage(1, uinfocontainer, OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return  $$('GMCom').SOF_VerifySignedMessage(SinInfo, OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt lists the key only when no container is known yet. It keeps the exported
            // certificate in enccert, a separate variable from encert.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(uinfocontainer=='')sz_login(0);if(!enccert)enccert=$$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer); return $$('GMCom').SOF_EncryptData(enccert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ sz_login(1);return $$('GMCom').SOF_DecryptData(uinfocontainer,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Replaces every '/' with ',' and drops one leading comma. For example, "/C=CN/O=X"
            // becomes "C=CN,O=X".
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn1 = $$('GMCom').SOF_GetCertInfo(sigcert,5);rtn1 = rtn1.replace(/\\//g,',');if(rtn1.indexOf(',')==0)rtn1 = rtn1.substring(1,rtn1.length);return rtn1;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin returns 2 for an empty password and 0 for a failed login, after clearing
            // tempPin, and 1 on success.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{tempPin=pwd;var res=sz_login4checkpin(1);if(!res){tempPin=''; return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Unlike sz_login, this always logs in with tempPin and skips the IsFSLogin check. Its
            // parser does not clear tempPin when the container changes.
            sb.AppendLine("function sz_login4checkpin(type) {try{$$('GMCom').SOF_Config(11,1048576); var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList4checkpin(sUserList);$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;return true;}catch(e){return false;}}");
            sb.AppendLine("function sofGetUserList4checkpin(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");

            //读取证书指纹（hash值）
            sb.AppendLine("EpCaObj.prototype.GetFingerprintHash = function (sInData) {try{return $$('GMCom').SOF_Ext_HashData(2, sInData, '','');}catch(ex){return '';} }");

            //获取证书的公钥
            sb.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) {try{if(sInData)certBase64=sInData;else{certBase64=this.SignCert();} return $$('GMCom').SOF_GetCertInfo(certBase64, 8);}catch(ex){return '';} }");
            
                // Returns '' when the input length is not a multiple of 4 or when it holds any
                // character outside the Base64 alphabet. Each 4-character group gives up to 3
                // characters. An '=' (index 64) in the third or fourth position suppresses the
                // matching output character.
                sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            //证书序列号
            sb.AppendLine("EpCaObj.prototype.GetCertSN = function () { try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //取出单位统一社会信用代码
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  var rtn =''; if(CAType ==0){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.86.11.7.3');}else if(CAType ==1 ){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.3.6.1.4.1.18760.15');}else if(CAType == 2){rtn = $$('GMCom').SOF_GetCertInfoByOid(sigcert,'1.2.156.112562.2.1.1.17');}else{rtn = '';}  if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length);  return rtn;}");
            //根据证书颁发者DN获得CA类型
            sb.AppendLine("function GetCAType () {  var rtn =$$('GMCom').SOF_GetCertInfo(sigcert,17);var UserBfjg = '" + strCaDn + "'; var CABfjg  =new Array(); CABfjg = UserBfjg.split('@');for (var i=0;i<CABfjg.length;i++) { var strUserBfjg = new Array();strUserBfjg =CABfjg[i].split(';');  for(var j=0;j<strUserBfjg.length;j++){if(rtn.search(strUserBfjg[j])!=-1) return i; }}return 5;}");
                //判断证书已经登陆
                sb.AppendLine("function IsFSLogin (sContainerName) {  var rtn =$$('GMCom').SOF_Ext_isLogin(sContainerName,1);if($$('GMCom').SOF_GetLastError() != 0){return false;} return rtn;}");

            return sb;
        }

        /// <summary>
        /// html注入对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Hidden zero-size object tags. Their ids GMCom and TrustSTAMPX are the names used by
            // the script from EpClientJS, and the first CLSID is the one CAInit instantiates.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:BFEAA574-D032-49EE-BAB4-D09D0D511D52' height='0' width='0' id='GMCom' style='display:none'></object>");
            sb.AppendLine("<object classid='clsid:FB5AD56C-F06C-3019-B26A-4E4A36103C87' width='0' height='0' id='TrustSTAMPX' style='display:none'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 安全资源中心数字证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }


        #endregion

        /// <summary>
        /// 额外JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override int GetCerType()
        {
            return 1; 
        }


        /// <summary>
        /// 证书可用性检测
        /// </summary>
        /// <returns>1:可用</returns>
        public override string CheckCert()
        {
            try
            {
           
                return "1";
                
            }
            catch (Exception)
            {
                return "0";
            }
        }


        /// <summary>
        /// 用于部分单位的连接测试
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample data for a connection test: original data, a certificate and a matching
            // signature, all as Base64 text.
            return new Dictionary<string, string>
                    {
                        {"数据原文",@"MQ=="},
                        { "数据公钥",@"MIICuzCCAl+gAwIBAgIPBwACICAEJxEAAAAYEZKRMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDA0MjYxNjAwMDBaFw0yMTA0MjYxNjAwMDBaMIGAMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBm3xVzNeAjETMBEGA1UECh4KZzpnhG1Li9UANDEjMCEGA1UECx4abfFXM14CZT9enJHHjS1OLV/DZnphZ15zU/AxEzARBgNVBAMeCmc6Z4RtS4vVADQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR03tsqf42BM0OHQnoCiVvPDj3N4Yh19G7ZM3+n+DKt6lxDqZoqwklMtlDb+9K4yIY9oAkWjvs541rrkxrngfa4o4HYMIHVMB8GA1UdIwQYMBaAFBGP4/05GR2cGR9JN26sRIxV6hS9MB0GA1UdDgQWBBT8ozZuFQZA2tAsgtTt1pO6B7U7XDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAyMDA0MjcwMDgwJwYGYIEchu8kBB0MGzU1NUA1MDA3WloxTWpBeU1EQTBNamN3TURnPTAmBgYqVgsHgX8EHAwaye7b2srQ1f64rrLJubrW0NDE1se728a9zKgwHQYFKlYVAQMEFAwSMDA3MDEyMDIwMDQyNzEwMDI4MAwGCCqBHM9VAYN1BQADSAAwRQIgPbw6r4Eo+9Xf9plb1FqthRFIS5thlH9MsYQ6NyLBM28CIQDsu0Tr8IYceWCCe88GBJAtPFdsHCludbmRNoESIm/1/g==" },
                        { "数据签名值",@"MIID3AYKKoEcz1UGAQQCAqCCA8wwggPIAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICvzCCArswggJfoAMCAQICDwcAAiAgBCcRAAAAGBGSkTAMBggqgRzPVQGDdQUAMGAxCzAJBgNVBAYTAkNOMTIwMAYDVQQKDClHVUFORyBET05HIENFUlRJRklDQVRFIEFVVEhPUklUWSBDTy4sTFRELjEdMBsGA1UEAwwUR0RDQSBUcnVzdEFVVEggRTEgQ0EwHhcNMjAwNDI2MTYwMDAwWhcNMjEwNDI2MTYwMDAwWjCBgDENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZt8VczXgIxEzARBgNVBAoeCmc6Z4RtS4vVADQxIzAhBgNVBAseGm3xVzNeAmU/XpyRx40tTi1fw2Z6YWdec1PwMRMwEQYDVQQDHgpnOmeEbUuL1QA0MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEdN7bKn+NgTNDh0J6Aolbzw49zeGIdfRu2TN/p/gyrepcQ6maKsJJTLZQ2/vSuMiGPaAJFo77OeNa65Ma54H2uKOB2DCB1TAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQU/KM2bhUGQNrQLILU7daTuge1O1wwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMjAwNDI3MDA4MCcGBmCBHIbvJAQdDBs1NTVANTAwN1paMU1qQXlNREEwTWpjd01EZz0wJgYGKlYLB4F/BBwMGsnu29rK0NX+uK6yybm61tDQxNbHu9vGvcyoMB0GBSpWFQEDBBQMEjAwNzAxMjAyMDA0MjcxMDAyODAMBggqgRzPVQGDdQUAA0gAMEUCID28Oq+BKPvV3/aZW9RarYURSEubYZR/TLGEOjciwTNvAiEA7LtE6/CGHHlggnvPBgSQLTxXbBwpbnW5kTaBEiJv9f4xgeEwgd4CAQEwczBgMQswCQYDVQQGEwJDTjEyMDAGA1UECgwpR1VBTkcgRE9ORyBDRVJUSUZJQ0FURSBBVVRIT1JJVFkgQ08uLExURC4xHTAbBgNVBAMMFEdEQ0EgVHJ1c3RBVVRIIEUxIENBAg8HAAIgIAQnEQAAABgRkpEwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDuzqj9Ll5RnMVPURpCooDPBEY6laroXi9S187qdcVJIQIgQRYUi5AqOwoBhviqXI8noEHEEi2mR+WOGrg7QYhA3tc=" },
            };
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The PIN is stored before the login, so FS_Login(true) uses it instead of
                // prompting. An empty strPwd falls through to GetPinFromUser. The method returns 1
                // when login succeeds, 0 when it fails (a wrong PIN is cleared again by FS_Login),
                // and 2 when an exception is thrown.
                pin = strPwd;
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                if (FS_Login(true))
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("GDSTCA校验PIN码异常：" + ex.Message + Environment.NewLine + "GDSTCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Creates the component on demand, so this method works without CAInit. It is
                // called from GetPinFromUser, possibly before any other setup.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                string Ret = "";
                // The login without a PIN is needed only to learn the container name. The result
                // is SOF_GetDeviceInfo selector 520 for that container, or "" when the login fails
                // or a call throws.
                if (FS_Login(false))
                    Ret = GMCom.GetType().InvokeMember("SOF_GetDeviceInfo", System.Reflection.BindingFlags.InvokeMethod,
                                                null, GMCom, new object[] { 
                                                    containername, 520}).ToString();
                return Ret;
            }
            catch (Exception ex)
            {
                ShowLog("介质号获取失败：" + ex.ToString());
                return "";
            }
        }
    }
}
