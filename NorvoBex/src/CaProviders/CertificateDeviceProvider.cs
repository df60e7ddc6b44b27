/*
 * Adapts a COM secure control to the CommonCA provider contract, so the rest of the program can
 * read certificate details, sign, verify, encrypt and decrypt with a USB key. The control is
 * created by CLSID in CAInit, or lazily in CheckUserPin and GetDeviceNum, and stored in
 * secureControl. LoadKeyInfo then queries the key, splits its info string to get the device name,
 * and caches the certificate container and the exported certificate in fields. The getters return
 * those fields or pass them to later SOF calls, so a load must run before them. Signing and
 * decryption go through LoadKeyInfo(true), which logs in with a PIN taken from the field, from a
 * registry value decrypted with the device number, or from a dialog. Every SOF call is made by
 * late binding through InvokeMember, and a nonzero SOF_GetLastError code after a step ends the
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Management;
using System.Reflection;
using CaContracts;
using System.Web;

namespace CaProviders
{
    class CertificateDeviceProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Registry subkey under the current user that DecryptStoredPin reads. Its value names are
        /// device numbers and its values are the encrypted stored PINs.
        /// </summary>
        public static string registryPath = "Software\\AudBkNomgSEMdmcQbAepoOZlgIXCW8XYAcu";   //注册表

        private string extraInfo;

        /// <summary>
        /// Returned as is by GetProgID. The constructor fills it with two empty entries.
        /// </summary>
        private String[] progIds;

        /// <summary>
        /// The COM object every SOF call is invoked on. It stays null until CAInit, CheckUserPin or
        /// GetDeviceNum creates it.
        /// </summary>
        object secureControl;                       //接口对象
        object auxiliaryObject;
        /// <summary>
        /// Raw return of the latest checked call. It is shared across methods, so read it only
        /// right after the call that set it.
        /// </summary>
        object callResult;
        String usbKeyInfo;                          //USB-KEY信息
        /// <summary>
        /// Second non-empty comma-separated field of the first key entry. It is passed to the user
        /// list, export, login, sign, decrypt, retry count and device serial calls.
        /// </summary>
        String deviceName;                          //设备名称
        String signCertBase64;
        String encryptCertBase64;
        String certSerialNumber;
        /// <summary>
        /// Set from SOF_GetUserList by LoadKeyInfo or CheckUserPin and passed to SOF_GetCertInfo.
        /// It is null until one of them gets that far.
        /// </summary>
        String certContext;                         //证书容器
        /// <summary>
        /// Exported user certificate. GetCertEncrypt returns it, GetCertValidDate parses it, and
        /// GetEncryptSK encrypts to it when no certificate file is given.
        /// </summary>
        String certBase64;                          //证书base64
        String publicKeyDigest;
        String keyDigests;
        /// <summary>
        /// An empty value means the PIN is not known yet. After a failed login it is cleared, so
        /// the next attempt asks again.
        /// </summary>
        String userPin;                             //pin码
        /// <summary>
        /// ReadUserPin takes the registry route only when File.Exists reports true for this path;
        /// otherwise it shows the PIN dialog.
        /// </summary>
        string pinFilePath;                         //PIN标记文件路径

        public CertificateDeviceProvider()
        {
            extraInfo = "";
            userPin = "";
            pinFilePath = Application.StartupPath + "";
            progIds = new string[] { "", "" };
        }

        /// <summary>
        /// 获得CA索引
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // This index is also written into the page script as EPSCAType by EpClientJS, so the
            // two values must change together.
            return 247;
        }

        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="initFlag"></param>
        /// <returns></returns>
        public override int CAInit(int initFlag)
        {
            try
            {
                //创建安全控件对象
                Type controlType = Type.GetTypeFromCLSID(new Guid("401464FB-6007-4DE9-8353-B57D1A6B779C"));
                secureControl = Activator.CreateInstance(controlType);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭使用
        /// </summary>
        public override void CAClose()
        {
        }

        /// <summary>
        /// 加载SOF库
        /// </summary>
        /// <returns></returns>
        bool LoadKeyInfo(bool login)
        {

            // This version check with fixed arguments is the first gate. A nonzero result returns
            // false without logging.
            callResult = secureControl.GetType().InvokeMember("SOF_GetVersion", BindingFlags.InvokeMethod, null, secureControl, new object[] { 11, "48c4e4facb27caf03d0d3a432283708f02653f69823027ce799321ac83f138cc" });
            if (Convert.ToInt16(callResult) != 0)
                return false;

            // The info string holds entries split by "|" and fields split by ",". For example,
            // "a,KEY01,x|b,KEY02,y" gives usbKeyInfo "a,KEY01,x" and deviceName "KEY01".
            String keyInfo = secureControl.GetType().InvokeMember("SOF_GetUsbKeyInfo", BindingFlags.InvokeMethod, null, secureControl, new object[] { }).ToString();

            // SOF_GetLastError reports on the call just before it, so each step reads it
            // immediately to tie any error to that step.
            callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

            if (Convert.ToInt16(callResult) != 0)
            {
                ShowLog("加载SOF_GetUsbKeyInfo:" + (callResult == null ? null : callResult.ToString()));
                return false;
            }
            // An empty info string is treated as no key inserted.
            if (keyInfo == "")
            {
                ShowLog("未找到USB-KEY!");
                return false;
            }


            // Only the first entry is used when several keys are present. Because empty fields are
            // removed, "a,,KEY01" still yields "KEY01"; an entry with fewer than two non-empty
            // fields makes the index throw, and the caller's catch handles it.
            String[] strArr = keyInfo.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            usbKeyInfo = strArr[0];

            //设备名称
            String[] strArr1 = usbKeyInfo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            deviceName = strArr1[1];

            //获得证书配置
            certContext = secureControl.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }).ToString();
            callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

            if (Convert.ToInt16(callResult) != 0)
            {
                ShowLog("加载GetCertConextString失败:" + (callResult == null ? null : callResult.ToString()));
                return false;
            }


            //获得证书配置
            certBase64 = secureControl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }).ToString();
            callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

            if (Convert.ToInt16(callResult) != 0)
            {
                ShowLog("加载GetCertEncrypt失败:" + (callResult == null ? null : callResult.ToString()));
                return false;
            }

            //登录证书
            if (login)
            {
                // ReadUserPin may fill the field from the registry or the dialog. If it is still
                // empty or null, the login call is skipped and false is returned.
                if (userPin == "")
                {
                    ReadUserPin();
                }
                if (userPin == "" || userPin == null)
                {
                    return false;
                }
                // strArr1[1] is the same value as deviceName.
                secureControl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, secureControl, new object[] { strArr1[1], userPin });

                callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

                // On a failed login the PIN is cleared and the remaining retry count is shown in a
                // modal message box, which blocks until the user dismisses it.
                if (Convert.ToInt32(callResult) != 0)
                {
                    userPin = "";
                    int ints = Convert.ToInt16(secureControl.GetType().InvokeMember("SOF_GetPinRetryCount", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }));
                    MessageBox.Show("密码错误,剩余重试次数" + ints);
                    return false;
                }
            }
            return true;
        }
        #region 证书相关
        /// <summary>
        /// 初始化key
        /// </summary>
        /// <param name="initFlag"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <returns></returns>
        public override int CertInit(int initFlag, string param1, string param2)
        {
            try
            {
                // The boolean result is not checked, so this returns 1 even when no key is found.
                // Only an exception gives 0.
                LoadKeyInfo(false);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return 0;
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
                // Relies on certContext from an earlier load. Without one, null is passed to the
                // control, and any resulting exception yields an empty string.
                return secureControl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, secureControl, new object[] { certContext, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 证书唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                return secureControl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, secureControl, new object[] { certContext, 50 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("证书唯一标识：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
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
                // A parse failure lands in the catch and yields an empty string, including the
                // case where certBase64 is still null and GetBytes throws. NotAfter is formatted
                // with the current culture.
                X509Certificate2 x509 = new X509Certificate2(Encoding.UTF8.GetBytes(certBase64));
                DateTime dt2 = x509.NotAfter;
                return dt2.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书拥有者信息
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public override string GetCertDN(string field)
        {
            try
            {
                return secureControl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, secureControl, new object[] { certContext, 34 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("证书拥有者信息：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取读取证书配置的字符串
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached container string, which is null before any load.
                return certContext;
            }
            catch (Exception ex)
            {
                ShowLog("获取读取证书配置的字符串：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 签名相关
        
        /// <summary>
        /// 生成签名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public override string SignData(string source, short signType)
        {
            try
            {
                // Refreshes device and certificate data and logs in, possibly prompting for the
                // PIN. A failed load and an exception both give an empty string, so callers cannot
                // tell them apart.
                if (!LoadKeyInfo(true))
                {
                    return "";
                }
                return secureControl.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName, source }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("生成签名错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace + " SOURCE: " + source);

                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="signCert"></param>
        /// <param name="signValue"></param>
        /// <param name="flag1"></param>
        /// <param name="extra"></param>
        /// <param name="flag2"></param>
        /// <param name="flag3"></param>
        /// <returns></returns>
        public override string DataVerify(string source, string signCert, string signValue, short flag1, string extra, short flag2, short flag3)
        {
            try
            {
                // Verifies against the certificate the caller supplies, not the cached one, so no
                // key login is needed. It still needs secureControl to exist.
                callResult = secureControl.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, secureControl, new object[] { signCert, source, signValue });
                // The control's return is converted to a boolean and reported as "1" or "0". Any
                // exception, including a null control, is also reported as "0".
                if (Convert.ToBoolean(callResult))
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
                ShowLog("验证签名错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace + " SOURCE: " + source + " LCGGF: " + signCert + " GHWF:" + signValue);
                return "0";
            }
        }


        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="signCert"></param>
        /// <param name="signValue"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string source, string signCert, string signValue)
        {
            try
            {
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验证签名错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "1";
            }
        }
        #endregion

        #region 加密解密相关

        /// <summary>
        /// 返回加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // The same certificate text that SOF_ExportUserCert produced in the last load.
                return certBase64;
            }
            catch (Exception ex)
            {
                ShowLog("返回加密证书错误：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生成加密值
        /// </summary>
        /// <param name="data"></param>
        /// <param name="certFile"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string data, string certFile)
        {
            String encryDataBase64Str = "";

            if (File.Exists(certFile))
            {
                ShowLog("签名证书加密");
                try
                {
                    // Strips the PEM armor lines so only the Base64 body is passed. For example,
                    // "-----BEGIN CERTIFICATE-----\nMIIB...\n-----END CERTIFICATE-----" becomes
                    // "MIIB...".
                    String certText = File.ReadAllText(certFile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    certText = certText.Replace("\n", "");
                    certText = certText.Replace("\t", "");

                    encryDataBase64Str = secureControl.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, secureControl, new object[] { certText, data }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("加密方法GetEncryptSK:" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                    encryDataBase64Str = "";
                }
            }
            else
            {
                ShowLog("加密证书加密");
                try
                {
                    // Encrypts to the cached certificate, so a prior load must have set
                    // certBase64.
                    encryDataBase64Str = secureControl.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, secureControl, new object[] { certBase64, data }).ToString();
                }
                catch (Exception ex1)
                {
                    ShowLog("加密方法GetEncryptSK:" + ex1.Message + Environment.NewLine + "Stack Trace: " + ex1.StackTrace);
                    encryDataBase64Str = "";
                }
            }

            // In both branches an empty string signals failure.
            return encryDataBase64Str;
        }

        /// <summary>
        /// 对称秘钥解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Decryption uses the key on the device, so the same load-and-login path as
                // SignData runs first.
                if (!LoadKeyInfo(true))
                {
                    return "";
                }
                return secureControl.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName, data }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("对称秘钥解密：" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return "";
            }
        }



        #endregion

        #region js相关

        /// <summary>
        /// 加载js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder html = new StringBuilder();

            String url = "";
            if (HttpContext.Current != null)
            {
                // Trimming the trailing slash turns "/" into "" and "/app/" into "/app", so the
                // path joins cleanly. The millisecond value (0 to 999) appended as a query varies
                // the URL between requests. Without an HttpContext, url stays empty and the script
                // tag gets an empty src.
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/public/UKEY/EpClient_Hebca2.js?" + DateTime.Now.Millisecond.ToString();
            }

            html.AppendLine("<!-- 驱动端插件加载 START -->\r\n");
            html.AppendLine("<script src=\"" + url + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            html.AppendLine("<script  type=\"text/javascript\" charset=\"utf-8\">\r\n");
            html.AppendLine("var axdName='Weboc_THW';");
            // Must equal the value returned by CAType.
            html.AppendLine("var EPSCAType = 247;");                   //证书接口索引值
            html.AppendLine("</script>");
            // This script uses a root-relative path and does not include the application path that
            // the first script gets.
            html.AppendLine("<script src=\"/public/UKEY/iSignature_Plugin_activex_Gov_Core_JS_For_auto.js\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            html.AppendLine("<!-- 驱动端插件加载 END -->\r\n");

            return html;
        }

        /// <summary>
        /// 加载控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<!--请插入驱动安装包！-->\r\n");
            html.AppendLine("<div id=\"mobi_obj\" />\r\n");
            return html;
        }

        /// <summary>
        /// 获得axd控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 加载前端cadll.js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "HEBCA2";
        }
        #endregion

        /// <summary>
        /// 登录IKEY
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            // Runs the same load-and-login sequence as LoadKeyInfo(true) but returns codes instead
            // of showing a message. It returns 0 for a control, key, certificate or missing-PIN
            // failure, 1 on success, 100 plus the remaining retries on a wrong PIN (3 left gives
            // 103), and 2 on an exception.
            try
            {
                // The argument is stored first, so a non-empty pin skips ReadUserPin. An empty pin
                // falls back to the registry or the dialog.
                userPin = pin;
                // Creating the control here lets this method work even if CAInit was never called.
                if (secureControl == null)
                {
                    Type controlType = Type.GetTypeFromCLSID(new Guid("401464FB-6007-4DE9-8353-B57D1A6B779C"));
                    secureControl = Activator.CreateInstance(controlType);
                }

                callResult = secureControl.GetType().InvokeMember("SOF_GetVersion", BindingFlags.InvokeMethod, null, secureControl, new object[] { 11, "48c4e4facb27caf03d0d3a432283708f02653f69823027ce799321ac83f138cc" });

                if (Convert.ToInt16(callResult) != 0)
                    return 0;

                String keyInfo = secureControl.GetType().InvokeMember("SOF_GetUsbKeyInfo", BindingFlags.InvokeMethod, null, secureControl, new object[] { }).ToString();

                callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

                if (Convert.ToInt16(callResult) != 0)
                {
                    ShowLog("加载SOF_GetUsbKeyInfo:" + (callResult == null ? null : callResult.ToString()));
                    return 0;
                }
                if (keyInfo == "")
                {
                    ShowLog("未找到USB-KEY!");
                    return 0;
                }


                String[] strArr = keyInfo.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                usbKeyInfo = strArr[0];

                //设备名称
                String[] strArr1 = usbKeyInfo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                deviceName = strArr1[1];

                certContext = secureControl.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }).ToString();


                callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

                if (Convert.ToInt16(callResult) != 0)
                {
                    ShowLog("加载GetCertConextString失败:" + (callResult == null ? null : callResult.ToString()));
                    return 0;
                }

                //获得证书配置
                certBase64 = secureControl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }).ToString();
                callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

                if (Convert.ToInt16(callResult) != 0)
                {
                    ShowLog("加载GetCertEncrypt失败:" + (callResult == null ? null : callResult.ToString()));
                    return 0;
                }

                if (userPin == "")
                {
                    ReadUserPin();
                }
                if (userPin == "" || userPin == null)
                {
                    return 0;
                }
                secureControl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, secureControl, new object[] { strArr1[1], userPin });

                callResult = secureControl.GetType().InvokeMember("SOF_GetLastError", BindingFlags.InvokeMethod, null, secureControl, new object[] { });

                if (Convert.ToInt32(callResult) != 0)
                {
                    // Clearing the PIN makes the next attempt read or prompt for it again.
                    userPin = "";
                    int ints = Convert.ToInt16(secureControl.GetType().InvokeMember("SOF_GetPinRetryCount", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName }));
                    return ints + 100;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                ShowLog("验证SOF_Login:" + ex.Message + Environment.NewLine + "Stack Trace: " + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获得设备编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Lazily creates the control, because ReadUserPin can reach this method before
                // CAInit has run.
                if (secureControl == null)
                {
                    Type controlType = Type.GetTypeFromCLSID(new Guid("401464FB-6007-4DE9-8353-B57D1A6B779C"));
                    secureControl = Activator.CreateInstance(controlType);
                }
                //参数为false时不登录证书
                if (LoadKeyInfo(false) && deviceName != "")
                {
                    return secureControl.GetType().InvokeMember("SOF_GetDevSN", BindingFlags.InvokeMethod, null, secureControl, new object[] { deviceName, 520 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("获取设备编号错误：" + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }



        /// <summary>
        /// 获取签名加密证书的摘要信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed values that are not read from the key or the certificate.
            return new Dictionary<string, string>
            {
                {"signAlg", "SHA1"},
                {"signedAttr", "contentType;signingTime;messageDigest;signingCertificateV2"},
                {"unSignedAttr", "timeStampToken"},
            };
        }
        #region 公用方法

        /// <summary>
        /// 获取注册表中对应的key的值
        /// </summary>
        /// <param name="rootKey">表示要打开软件对应节点</param>
        /// <param name="subKey">注册表路径</param>
        /// <param name="keyName">注册表中该路径下的键值</param>
        /// <returns>对应注册表键值内容</returns>
        public static string ReadRegistryValue(RegistryKey rootKey, string subKey, string keyName)
        {
            string value = "";
            // The subkey is opened writable. When it is missing, OpenSubKey returns null and the
            // empty default is returned.
            RegistryKey key = rootKey.OpenSubKey(subKey, true);
            if (key != null)
            {
                try
                {
                    // A missing value name makes GetValue return null, so ToString throws. The
                    // empty catch swallows that and leaves the result empty.
                    value = key.GetValue(keyName).ToString();
                }
                catch (Exception)
                {

                }
            }
            return value;
        }

        /// <summary>
        /// 获得Pin码
        /// </summary>
        /// <returns></returns>
        public string ReadUserPin()
        {
            try
            {
                // A PIN that is already known is returned without a registry read or a prompt.
                if (userPin == "")
                {
                    if (File.Exists(pinFilePath))
                    {

                        // Loads key info without login to get the device serial. On failure this
                        // is an empty string, which DecryptStoredPin then uses as the registry
                        // value name.
                        String deviceNum = GetDeviceNum();
                        if (deviceNum == null)
                        {
                            return "";
                        }
                        String pin = "";
                        // Whatever DecryptStoredPin returns, including an empty string, becomes
                        // the PIN. LoadKeyInfo and CheckUserPin treat an empty PIN as none.
                        pin = DecryptStoredPin(deviceNum);
                        userPin = pin;
                    }
                    else
                    {
                        PinDialogs.PinDialog inputPin = new PinDialogs.PinDialog();
                        inputPin.ShowDialog();
                        // The dialog's GetPin result becomes userPin; callers treat empty or null
                        // as no PIN.
                        userPin = inputPin.GetPin();
                    }
                }

                return userPin;
            }
            catch (Exception)
            {
                // Any exception gives an empty result and leaves userPin as it was.
                return "";
            }
        }


        /// <summary>
        /// Looks up the stored value named by the device number and decrypts it. The key is the
        /// device number padded right with '0' to eight characters and cut to eight: "A1B2C" gives
        /// "A1B2C000", and "0123456789AB" gives "01234567". A missing value or any exception
        /// returns an empty string.
        /// </summary>
        public static string DecryptStoredPin(string deviceNum)
        {
            try
            {
                string storedValue = ReadRegistryValue(Registry.CurrentUser, CertificateDeviceProvider.registryPath, deviceNum);
                if (storedValue != "")
                    return NorvoBex.ComFunction.Decrypt3DES(storedValue, deviceNum.PadRight(8, '0').Substring(0, 8));
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

    }
}
