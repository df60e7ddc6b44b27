/*
 * Adapts a hardware certificate device to the NorvoBex.CommonCA contract by passing each
 * certificate, signing, verification and encryption call on to the CertDeviceClient2 held in the
 * device field. CAInit or GetDeviceNum must run first, because each creates that client and the
 * forwarding methods use it directly. SignData, GetEncryptSK and GetDecryptSK first obtain a PIN
 * through ResolveUserPin and check it with CheckUserPin. That PIN is the cached one, one stored
 * encrypted in the current user's registry, or one typed into a dialog. Most wrappers log
 * exceptions through ShowLog and return an empty string or 0 rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Cryptography;
using System.Diagnostics;
using Microsoft.Win32;
using NorvoBex.CertDevice;

namespace CertificateBridge44
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        #region 字段   

        private string[] progIds = { "", "" };
        CertDeviceClient2 device;
        /// <summary>
        /// Cached PIN shared by every PIN-gated operation. While it is empty, ResolveUserPin must
        /// obtain a new one, and it is reset to empty whenever CheckUserPin rejects it.
        /// </summary>
        private string userPin = "";
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER holding stored PINs, one value per device number. The
        /// path text comes from the string table.
        /// </summary>
        public static string registryPath = StringTable.StringTable.GetString2(370302);

        #endregion

        #region 辅助方法

        /// <summary>
        /// Reads the registry value named by the device number and decrypts it with 3DES. The key
        /// is the device number padded on the right with '0' and cut to eight characters, so
        /// "12345" gives "12345000" and "ABCDEFGHIJ" gives "ABCDEFGH". Any exception, including
        /// from a null deviceNumber, gives an empty string.
        /// </summary>
        public static string ReadStoredPin(string deviceNumber)
        {
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                string encryptedPin = ReadRegistryValue(currentUser, registryPath, deviceNumber);
                if (encryptedPin != "")
                    return NorvoBex.ComFunction.Decrypt3DES(encryptedPin, deviceNumber.PadRight(8, '0').Substring(0, 8));
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns empty when the subkey is missing. It also returns empty when the value is
        /// absent, because ToString on the null from GetValue throws and that exception is
        /// swallowed.
        /// </summary>
        public static string ReadRegistryValue(RegistryKey root, string Path, string key)
        {
            string recentUserPath = "";
            RegistryKey currentUser = root.OpenSubKey(Path, true);
            if (currentUser != null)
            {
                try
                {
                    recentUserPath = currentUser.GetValue(key).ToString();
                }
                catch
                {

                }
            }
            return recentUserPath;
        }

        #endregion

        #region 重写父类方法,实现必须实现的方法

        public override int CAType()
        {
            return 300;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Replaces any earlier device client with a new one. Returns 1 only when the library
        /// initialised, and 0 on failure, with construction errors logged.
        /// </summary>
        public override int CAInit(int result)
        {
            try
            {
                device = new CertDeviceClient2();
                return device.CAInit();
            }
            catch (Exception ex)
            {
                ShowLog("连接设备类出错：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
           
        }

        public override int CertInit(int result, string deviceNo, string pwd)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化证书错误：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Exceptions give an empty string, and that includes calls made before CAInit has created
        /// the device client.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return device.GetCertSN();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书编号出错：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The unit name is the OU element taken from the device's DN text.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return (device.GetCertUnitName()).Replace(@"X509Certificate docConform = new X509Certificate();", "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书持有人失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return device.GetCertValidDate();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the CN element pulled out of the device's DN text.
        /// </summary>
        public override string GetCertDN(string result)
        {
            try
            {
                return device.GetCertDN();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike its neighbours, this method has no try/catch, so device errors, or a device not
        /// yet created, reach the caller.
        /// </summary>
        public override string GetCertConext()
        {
            return device.GetCertConext();
        }

        /// <summary>
        /// The PIN is verified before the device is asked to sign. When it is rejected, the cache
        /// is cleared so the next call reads the registry or prompts again, and an empty string is
        /// returned.
        /// </summary>
        public override string SignData(string sourceData, short uniqueflag)
        {
            try {
                userPin = ResolveUserPin();
                if (CheckUserPin(userPin) != 1)
                {
                    userPin = "";
                    return "";
                }
                return device.SignData(sourceData);
            }
            catch (Exception ex)
            {
                ShowLog("签名报错：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        #endregion
        #region 辅助方法
        /// <summary>
                 /// 辅助方法
                 /// </summary>
                 /// <returns></returns>
        public string ResolveUserPin()
        {
            // A cached PIN is returned as is; only an empty cache triggers the lookup.
            if (userPin == "")
            {
                // GetDeviceNum builds and initialises a new device client, so the device field is
                // replaced each time a PIN has to be resolved.
                string deviceNum = GetDeviceNum();
                string DeviceInfo = "";
                // Whether this marker file exists beside the executable decides if a
                // registry-stored PIN may be used. The file's contents are never read.
                string flagFilePath = Application.StartupPath + @"\Cohdf3582kJhfSjdsaq1413xoOhGTUYf";
                if (File.Exists(flagFilePath))
                {
                    DeviceInfo = ReadStoredPin(deviceNum);
                    // A missing or undecryptable stored PIN comes back as empty, which leads to
                    // the prompt.
                    if (DeviceInfo == "" || DeviceInfo == null)
                    {
                        PinDialogs.PinDialog inputForm = new PinDialogs.PinDialog();
                        inputForm.ShowDialog();
                        // The dialog's result becomes the cached PIN, and the caller verifies it.
                        userPin = inputForm.GetPin();
                    }
                    else
                        userPin = DeviceInfo;
                }
                else
                {
                    // DeviceInfo is still empty on this path, so without the marker file the
                    // dialog is always shown.
                    if (DeviceInfo == "")
                    {
                        PinDialogs.PinDialog inputForm = new PinDialogs.PinDialog();
                        inputForm.ShowDialog();
                        userPin = inputForm.GetPin();
                    }
                    else
                        userPin = DeviceInfo;
                }
            }
            return userPin;
        }

        #endregion

        #region 实现必须实现的方法

        /// <summary>
        /// Only sourceData and signval reach the device. The result is "VerifySuccess" or
        /// "VerifyFailed", and exceptions map to "VerifyFailed".
        /// </summary>
        public override string DataVerify(string sourceData, string inSealInfo, string signval, short signup, string signning, short signtime, short result)
        {
            try
            {
                //信息验签
                return device.DataVerify(sourceData, signval);
            }
            catch (Exception ex)
            {
                ShowLog("验签出错：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "VerifyFailed";
            }
        }

        public override string DataVerifyOnServer(string value, string cert, string CertAlgID)
        {
            try
            {
                return "VerifyFailed";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验签出错：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "VerifySuccess";
            }
        }


        #endregion
        #region 非必须实现
        public override string GetCertEncrypt()
        {
            try
            {
                //获取证书公钥
                return device.GetCertEncrypt();
            }
            catch (Exception ex)
            {
                ShowLog("获取公钥失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same PIN gate as SignData. The returned text joins the device outputs around
        /// "sign", the format GetDecryptSK expects back.
        /// </summary>
        public override string GetEncryptSK(string data, string entChr)
        {
            try
            {
                userPin = ResolveUserPin();
                if (CheckUserPin(userPin) != 1)
                {
                    userPin = "";
                    return "";
                }
                //加密
                return device.GetEncryptSK(data);
            }
            catch (Exception ex)
            {
                ShowLog("获取公钥失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Expects text in the format GetEncryptSK produces. Input without the "sign" separator
        /// makes the device client throw, which is logged and turned into an empty string.
        /// </summary>
        public override string GetDecryptSK(string decryData)
        {
            try
            {
                userPin = ResolveUserPin();
                if (CheckUserPin(userPin) != 1)
                {
                    userPin = "";
                    return "";
                }
                //解密
                return device.GetDecryptSK(decryData);
            }
            catch (Exception ex)
            {
                ShowLog("获取公钥失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 导出脚本方法

        /// <summary>
        /// Every injected block is wrapped in typeof checks, so it only sets properties on page
        /// objects that exist and does nothing on pages that lack them.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"    if (typeof (EpExCertSK) != 'undefined' && typeof (EpExCertSK.setting) != 'undefined') {");
            sb.AppendLine(@"        INZL2SBVZ17Js = true;");
            sb.AppendLine(@"        //TODO：此处添加本CA特有的外部密钥注入脚本，该脚本将被添加在客户端页面中");
            sb.AppendLine(@"        EpExCertSK.setting.InetCSPToke = '^sxht';");
            sb.AppendLine(@"        EpExCertSK.setting.ExPriveKeyES = '1';");
            sb.AppendLine(@"    }");

            sb.AppendLine(@"    if (typeof (CRYPT_API_LIST) != 'undefined' && typeof (CRYPT_API_LIST.api_items) != 'undefined') {");
            sb.AppendLine(@"        CRYPT_API_LIST.api_items = 'CRYPT_API_LIST.api_items';");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    if (typeof (EpCryptDevUseX) != 'undefined') {");
            sb.AppendLine(@"        EpCryptDevUseX.UseeType = 'www.sxca.com.cn(青海政务)';");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    if (typeof (EpCert_Encry_ChangeF) != 'undefined') {");
            sb.AppendLine(@"        EpCert_Encry_ChangeF.bIsAddAlvorioCADB = 'true';");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    if (typeof (BelveLio) != 'undefined' && typeof (BelveLio.interfaceInit) != 'undefined') {");
            sb.AppendLine(@"       BelveLio.interfaceInit.IfCApreSignSave = 0;");
            sb.AppendLine(@"  }");

            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Emits the ActiveX OBJECT tag for the device control, with an empty CodeBase.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<OBJECT ID=\"EpDevice\" CLASSID=\"CLSID:28F47286-B22C-44F1-AF60-71937EBDB9C4\">");
            sb.AppendLine(@"<PARAM NAME=""CodeBase"" VALUE="""">");
            sb.AppendLine(@"</OBJECT>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        #endregion

        #region CA可能要使用的部分

        public override string ZhengShuType()
        {
            return "RSA";
        }

        #endregion

        #region 校验用户口令（兼测试）

        /// <summary>
        /// Returns 1 only when the device accepts the PIN, and 0 on rejection or any exception.
        /// Every PIN-gated operation compares the result against 1.
        /// </summary>
        public override int CheckUserPin(string pwd)
        {
            try
            {
                return device.CheckUserPin(pwd);
            }
            catch (Exception ex)
            {
                ShowLog("获取公钥失败：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 获取介质信息

        /// <summary>
        /// Always builds a new device client, dropping the previous one. The client reruns its own
        /// initialisation and returns the certificate serial number as the device number, and any
        /// failure gives an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                device = new CertDeviceClient2();
                return device.GetDeviceNum();
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so a caller that changes it does not affect later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>(){
                {@"CertSN","getCertSNByOriginalDataPack"},
                {@"CertIssuer","getCertIssuerByOriginalDataPack"},
                {@"CheckCert","checkCertByOriginalDataPack"}
            };

        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
