/*
 * Wraps a COM certificate component, created from a class ID and called only through late-bound
 * reflection, behind the CommonCA provider contract. CAInit, or the lazy paths in CheckUserPin and
 * GetDeviceNum, create the COM object. LoadCertInfo then lists the key containers, takes the first
 * one, and caches its container name, signing certificate and encryption certificate in fields
 * that the getters return or read. Signing, symmetric-key decryption and CheckUserPin call
 * LoadCertInfo(true), which also gets a PIN and logs in to the container. That PIN comes from the
 * caller, from an encrypted copy in the registry, or from a dialog. Most public members catch
 * exceptions, log them with ShowLog and return an empty or failure value instead of throwing. The
 * class also builds client-side script and object markup for a web page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using NorvoBex;
using System.Windows.Forms;
using System.Configuration;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using CaContracts;

namespace CertDevice
{
    /// <summary>
    /// The cached certificate fields are filled only by LoadCertInfo. Before its first successful
    /// run they are null, and the getters that read them return null or fail.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Target of every reflective COM call. It is null until CAInit, CheckUserPin or
        /// GetDeviceNum creates it, and null again after CAClose. Calls made while it is null throw
        /// NullReferenceException, which the public methods catch and turn into their failure
        /// values.
        /// </summary>
        private object certObject;
        /// <summary>
        /// Holds the status or return value of the latest COM call. It is overwritten by each call
        /// and read right after, so its value never carries over between methods.
        /// </summary>
        private object result;
        /// <summary>
        /// First entry of the container list, kept after LoadCertInfo splits it.
        /// </summary>
        private string certEntry;
        /// <summary>
        /// Second part of certEntry. It is passed to the COM calls that read certificates, log in,
        /// sign, decrypt and read the device number.
        /// </summary>
        private string containerName;
        /// <summary>
        /// Signing certificate text returned by the COM object. Serial number, DN and unit-name
        /// queries read from it.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Encryption certificate text. GetCertEncrypt returns it, GetEncryptSK uses it when no
        /// certificate file exists, and GetCertValidDate parses it.
        /// </summary>
        private string encryptCert;
        /// <summary>
        /// An empty string means no PIN is known. CheckUserPin and GetUserPin set it, and a failed
        /// login in LoadCertInfo clears it so the next signing attempt asks again.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Full path of a file under the application startup folder. The file only has to exist to
        /// turn on the registry lookup of a saved PIN.
        /// </summary>
        private string pinFlagFile;
        /// <summary>
        /// Built once in the constructor and returned as the same array instance by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Subkey path under HKEY_CURRENT_USER where saved PINs are stored, one value per device
        /// number. The static constructor sets it.
        /// </summary>
        private static string pinRegistryKey;

        #region 初始化加载环境
        /// <summary>
        /// CA标识
        /// </summary>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant identifier. It does not depend on any state of the instance.
            return 292;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the constructor's array itself, not a copy, so a caller that changes its
            // elements changes what later calls see.
            return progIds;
        }

        /// <summary>
        /// 初始化证书对象
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int deviceType)
        {
            try
            {
                // GetTypeFromCLSID yields a COM type even for an unregistered class. A missing
                // registration therefore shows up as an exception from CreateInstance on the next
                // line.
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
                certObject = Activator.CreateInstance(comType);
                return 1;
            }
            catch (System.Exception ex)
            {
                // On any failure the method logs the message and stack trace and returns 0.
                // certObject keeps whatever value it had before.
                ShowLog(StringTable.StringTable.GetString2(3294964) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化证书信息
        /// </summary>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int deviceType, String userPin, String password)
        {
            try
            {
                // Only loads the container and the two certificates, with no login. deviceType and
                // password are unused, and the userPin parameter hides the field and is not
                // stored.
                if (LoadCertInfo(false))
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3295024) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA证书
        /// </summary>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops the only reference to the COM object. The cached certificate strings stay in
            // place, while methods that call into the object fail until CheckUserPin or
            // GetDeviceNum creates a new one.
            certObject = null;
        }

        /// <summary>
        /// 初始化证书信息
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadCertInfo(bool IsSign)
        {
            // First COM call, with two arguments. A non-zero status ends the load quietly with
            // false. Convert.ToInt16 maps a null result to 0, so a null return counts as success.
            result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830922),
                      BindingFlags.InvokeMethod, null, certObject, new object[2] { 11, StringTable.StringTable.GetString2(830946) });
            if (Convert.ToInt16(result) != 0)
            {
                return false;
            }
            // Reads the container list as one string. A null return makes ToString throw, and the
            // exception reaches the caller because this method has no handler of its own.
            String containerList = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576),
                BindingFlags.InvokeMethod, null, certObject, new object[] { }).ToString();
            // The same status method is queried after each data-returning call. A non-zero code
            // means the call before it failed, and that code is logged with a step-specific
            // prefix.
            result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830966),
                BindingFlags.InvokeMethod, null, certObject, new object[] { });
            if (Convert.ToInt16(result) != 0)
            {
                ShowLog(StringTable.StringTable.GetString2(831002) + result?.ToString());
                return false;
            }
            // An empty list is logged and rejected before splitting, so the indexing below only
            // runs on non-empty text.
            if (containerList == "")
            {
                ShowLog(StringTable.StringTable.GetString2(831050));
                return false;
            }
            // RemoveEmptyEntries drops empty pieces, and only the first container is used. A list
            // made only of separators leaves the array empty, and indexing it throws
            // IndexOutOfRangeException.
            string[] containers = containerList.Split(new string[] { StringTable.StringTable.GetString2(450380) }, StringSplitOptions.RemoveEmptyEntries);
            certEntry = containers[0];
            // The entry is split on a second separator and the second piece becomes the container
            // name. For example, an entry splitting into ["A", "B"] gives containerName "B". An
            // entry with one piece throws IndexOutOfRangeException.
            string[] nameParts = certEntry.Split(new string[] { StringTable.StringTable.GetString2(450390) }, StringSplitOptions.RemoveEmptyEntries);
            containerName = nameParts[1];

            // The signing certificate is read from the selected container. A null return throws
            // before the status check.
            signCert = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212),
                BindingFlags.InvokeMethod, null, certObject, new object[] { containerName }).ToString();
            result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830966),
                BindingFlags.InvokeMethod, null, certObject, new object[] { });
            if (Convert.ToInt16(result) != 0)
            {
                ShowLog(StringTable.StringTable.GetString2(831152) + result?.ToString());
                return false;
            }
            // The encryption certificate is read from the same container, again followed by a
            // status check.
            encryptCert = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156),
                BindingFlags.InvokeMethod, null, certObject, new object[] { containerName }).ToString();
            result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830966),
                BindingFlags.InvokeMethod, null, certObject, new object[] { });
            if (Convert.ToInt16(result) != 0)
            {
                ShowLog(StringTable.StringTable.GetString2(831216) + result?.ToString());
                return false;
            }
            // Only the signing path needs a PIN and a login. LoadCertInfo(false) stops after
            // caching the certificates.
            if (IsSign)
            {
                // GetUserPin writes into the userPin field, and its return value is ignored here.
                if (userPin == "")
                {
                    GetUserPin();
                }
                // An empty PIN, for example after the dialog closes with no entry, or one equal to
                // a fixed string, aborts without trying to log in.
                if (userPin == "" || userPin == StringTable.StringTable.GetString2(831296))
                {
                    return false;
                }
                // Login with the container name and PIN. The call's own return value is ignored,
                // and success is judged only by the status query that follows.
                certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, certObject,
                    new object[] { nameParts[1], userPin });
                result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830966),
                BindingFlags.InvokeMethod, null, certObject, new object[] { });
                if (Convert.ToInt32(result) != 0)
                {
                    // The rejected PIN is cleared so that the next LoadCertInfo(true) runs
                    // GetUserPin again instead of reusing it.
                    userPin = "";
                    // Asks the COM object for a count tied to the container and shows it to the
                    // user in a message box after the failed login.
                    int retryCount = (Convert.ToInt16(certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(831318),
                                            BindingFlags.InvokeMethod, null, certObject, new object[] { containerName })));
                    MessageBox.Show(StringTable.StringTable.GetString2(831362) + retryCount.ToString());
                    return false;
                }

            }
            // True means the container and both certificates were loaded, and, when IsSign is set,
            // the login status was zero.
            return true;
        }

        /// <summary>
        /// 注册表取数据
        /// </summary>
        /// <param name="basekey"></param>
        /// <param name="strKey"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String GetRegistryValue(RegistryKey basekey, String strKey, String valueName)
        {
            // Returns an empty string when the subkey is missing. OpenSubKey is asked for write
            // access, and if that access is refused the resulting exception is not caught here.
            String value = "";
            RegistryKey key = basekey.OpenSubKey(strKey, true);
            if (key != null)
            {
                try
                {
                    // GetValue returns null for a missing value, so ToString throws. The empty
                    // handler turns that into the empty result.
                    value = key.GetValue(valueName).ToString();
                }
                catch (Exception)
                {
                }
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUserPin()
        {
            try
            {
                // Does anything only when no PIN is cached. Otherwise the cached PIN is returned
                // unchanged.
                if (userPin == "")
                {
                    PinDialogs.PinDialog pinDialog;
                    // The saved-PIN lookup runs only when the flag file exists and a device number
                    // can be read.
                    if (File.Exists(pinFlagFile))
                    {
                        // GetDeviceNum calls LoadCertInfo(false), which reloads the certificates
                        // in the middle of a signing load. It cannot recurse back here, because
                        // the false path never asks for a PIN.
                        string deviceNum = GetDeviceNum();
                        if (!string.IsNullOrEmpty(deviceNum))
                        {
                            string savedPin = "";
                            savedPin = GetSavedPin(deviceNum);
                            // A PIN found in the registry is used as is, without showing the
                            // dialog.
                            if (savedPin != "")
                            {
                                userPin = savedPin;
                                return userPin;
                            }
                        }
                    }

                    // Modal prompt. Whatever GetPassword returns, including an empty string,
                    // becomes the cached PIN, and LoadCertInfo treats an empty PIN as abort.
                    pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    userPin = pinDialog.GetPassword();
                }
                return userPin;
            }
            catch (Exception)
            {
                // On an exception the field keeps its earlier value. LoadCertInfo reads the field,
                // not this return value.
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSavedPin(string deviceNum)
        {
            try
            {
                // The registry value's name is the device number itself.
                String str = GetRegistryValue(Registry.CurrentUser, pinRegistryKey, deviceNum);
                if (str != "")
                {
                    // Decryption key: the device number padded with '0' to at least 8 characters,
                    // then cut to the first 8. For example, "12345" gives "12345000" and
                    // "ABCDEFGHIJ" gives "ABCDEFGH".
                    return ComFunction.Decrypt3DES(str, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                // A decryption or registry failure yields an empty string, so GetUserPin falls
                // back to the dialog.
                return "";
            }
        }

        /// <summary>
        /// 获取指定的appsetting get返回数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAppSetting()
        {
            // A missing or empty setting is replaced by a fixed default string.
            string get_str = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
            if (String.IsNullOrEmpty(get_str))
            {
                get_str = StringTable.StringTable.GetString2(831402);
            }
            return get_str;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // A shared COM query method is called on the signing certificate with a numeric
                // selector. GetIssuerIndex, GetCertUnitName and GetCertDN call the same method
                // with other selectors.
                String certSN = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certObject,
                                new object[] { signCert, 2 }).ToString();
                return certSN;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(3295056) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书机构
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetIssuerIndex()
        {
            try
            {
                // Issuer text from the signing certificate. It is matched against the groups from
                // GetIssuer, which this code splits on '@' into groups and on ';' into names.
                string issuer = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certObject,
                                     new object[] { signCert, 17 }).ToString();
                string[] issuerGroups = GetIssuer().Split(new Char[] { '@' });
                for (int i = 0; i < issuerGroups.Length; i++)
                {
                    string[] issuerNames = issuerGroups[i].Split(new Char[] { ';' });
                    for (int j = 0; j < issuerNames.Length; j++)
                    {
                        // Returns the index of the first group containing a matching name. For
                        // "X;Y@Z" with an issuer containing "Z", the result is 1. An empty name,
                        // for example after a trailing ';', matches any issuer because
                        // Contains("") is true.
                        if (issuer.Contains(issuerNames[j]))
                        {
                            return i;
                        }
                    }
                }
                // 5 is returned both when no group matches and when an exception occurs.
                return 5;
            }
            catch (System.Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3295092) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return 5;
            }
        }

        /// <summary>
        /// 获取证书所属机构
        /// </summary>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same query method as GetCertSN, with a different selector applied to the signing
                // certificate.
                return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certObject,
                                    new object[] { signCert, 50 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(3295136) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The encryption certificate, not the signing one, supplies the date. Its text is
                // passed as UTF-8 bytes, so the X509Certificate2 constructor must accept that
                // textual form. NotAfter is in local time and ToString uses the current culture.
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(encryptCert));
                DateTime dt = cert.NotAfter;
                return dt.ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(3295174) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN 如果不指定,默认为证书DN
        /// </summary>
        /// <param name="DN"></param>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(String DN)
        {
            try
            {
                // The DN argument is ignored. The result always comes from the signing certificate
                // with a fixed selector.
                return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certObject,
                                     new object[] { signCert, 34 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(3295214) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书信息字符串
        /// </summary>
        /// <returns></returns>		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate, which is null until LoadCertInfo
                // succeeds.
                return signCert;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(3295254) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 原文签名
        /// </summary>
        /// <param name="pInData"></param>
        /// <returns>返回签名值</returns>
        /// <param name="nHashAlgID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string pInData, Int16 nHashAlgID)
        {
            try
            {
                String signValue = "";
                // Every call reloads the certificates and logs in again. If that fails, the empty
                // signValue is returned. nHashAlgID is unused.
                if (LoadCertInfo(true))
                {
                    signValue = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, certObject,
                                   new object[] { containerName, pInData }).ToString();
                }
                return signValue;
            }
            catch (Exception ex)
            {
                // The log message includes the input data as well as the exception details.
                ShowLog(StringTable.StringTable.GetString2(3295296) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + pInData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="certBase64Val"></param>
        /// <param name="pInData"></param>
        /// <param name="pOutData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string certBase64Val, string pInData, string pOutData, Int16 nKeyType, string _Pin, Int16 nHashAlgID, Int16 nNeedReVerify)
        {
            try
            {
                // Passes the data, the certificate and the signature to the COM verify method.
                // nKeyType, _Pin, nHashAlgID and nNeedReVerify are unused.
                result = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, certObject,
                                  new object[] { pInData, certBase64Val, pOutData });
                // Convert.ToBoolean maps the COM result to one of two fixed strings. An exception
                // yields the same string as a false result.
                if (Convert.ToBoolean(result))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3295322) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + certBase64Val + StringTable.StringTable.GetString2(94774) + pInData + StringTable.StringTable.GetString2(94796) + pOutData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 服务器端验证签名
        /// </summary>
        /// <param name="certBase64Val"></param>
        /// <param name="pInData"></param>
        /// <param name="pOutData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string certBase64Val, string pInData, string pOutData)
        {
            try
            {
                // Returns a fixed string without calling the COM object.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3295348) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取加密证书 服务器和客户端信任库导出来的证书直接打印信息会乱码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached encryption certificate, which is null before any successful
                // load.
                return encryptCert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3295380) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对密钥加密
        /// </summary>
        /// <param name="symmKeyVal"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string symmKeyVal, string certFilePath)
        {
            string outVal = "";
            // When the certificate file exists, the symmetric key is encrypted for that file's
            // certificate. Otherwise the container's own encryption certificate is used. Both
            // branches return an empty string on error.
            if (File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(3295422));
                try
                {
                    // The load result is ignored. The file branch takes its certificate from the
                    // file, but it still needs certObject to exist for the encrypt call.
                    LoadCertInfo(false);
                    // Four fixed substrings are stripped from the file text before the remainder
                    // is passed to the COM encrypt method as the certificate.
                    String certTrustedBase64Val = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    certTrustedBase64Val = certTrustedBase64Val.Replace(StringTable.StringTable.GetString2(80340), "");
                    certTrustedBase64Val = certTrustedBase64Val.Replace(StringTable.StringTable.GetString2(80346), "");
                    outVal = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, certObject,
                                   new object[] { certTrustedBase64Val, symmKeyVal }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3295454) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                    outVal = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(3295488));
                try
                {
                    // Uses the cached encryptCert, which holds whatever the last LoadCertInfo left
                    // there.
                    outVal = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, certObject,
                                       new object[] { encryptCert, symmKeyVal }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(3295520) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + e.StackTrace);
                    outVal = "";
                }
            }
            return outVal;
        }

        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="encData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encData)
        {
            try
            {
                String decrypted = "";
                // Decryption uses the container's private key, so it first logs in through
                // LoadCertInfo(true). If that fails, an empty string is returned.
                if (LoadCertInfo(true))
                {
                    decrypted = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), BindingFlags.InvokeMethod, null, certObject,
                                   new object[] { containerName, encData }).ToString();
                }
                return decrypted;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3295554) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region js对象
        /// <summary>
        /// 客户端js代码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            //设备js	
            StringBuilder script = new StringBuilder();
            string scriptPath = "";
            // If the setting is empty, GetAppSetting reads it again and returns its default, so
            // get_str ends up as either the setting or that default.
            string get_str = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
            if (String.IsNullOrEmpty(get_str))
            {
                get_str = GetAppSetting();
            }
            // HttpContext.Current exists only while a web request is handled, so outside a request
            // scriptPath stays empty. Inside one, the current millisecond (0 to 999) is appended,
            // so the URL varies between requests.
            if (System.Web.HttpContext.Current != null)
            {
                scriptPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();
            }
            // Most lines are fixed strings. Only the lines built with scriptPath and get_str
            // change between calls.
            script.AppendLine(StringTable.StringTable.GetString2(3295584));
            script.AppendLine(StringTable.StringTable.GetString2(835316) + scriptPath + StringTable.StringTable.GetString2(836008));
            script.AppendLine(StringTable.StringTable.GetString2(836532));
            script.AppendLine(StringTable.StringTable.GetString2(3295824));

            script.AppendLine(StringTable.StringTable.GetString2(3296392));
            script.AppendLine(StringTable.StringTable.GetString2(838454));
            script.AppendLine(StringTable.StringTable.GetString2(838832));
            script.AppendLine(StringTable.StringTable.GetString2(839288));

            script.AppendLine(StringTable.StringTable.GetString2(3296796));
            script.AppendLine(StringTable.StringTable.GetString2(840278));
            script.AppendLine(StringTable.StringTable.GetString2(840590));
            script.AppendLine(StringTable.StringTable.GetString2(841072));

            script.AppendLine(StringTable.StringTable.GetString2(841664));
            script.AppendLine(StringTable.StringTable.GetString2(842152));
            script.AppendLine(StringTable.StringTable.GetString2(842504));
            script.AppendLine(StringTable.StringTable.GetString2(843018));

            script.AppendLine(StringTable.StringTable.GetString2(843388));
            script.AppendLine(StringTable.StringTable.GetString2(843884));
            script.AppendLine(StringTable.StringTable.GetString2(844274));
            script.AppendLine(StringTable.StringTable.GetString2(845008));

            script.AppendLine(StringTable.StringTable.GetString2(845460));
            script.AppendLine(StringTable.StringTable.GetString2(845748));
            script.AppendLine(StringTable.StringTable.GetString2(846156));
            script.AppendLine(StringTable.StringTable.GetString2(847882));

            script.AppendLine(StringTable.StringTable.GetString2(3297220));
            script.AppendLine(StringTable.StringTable.GetString2(849224) + get_str + StringTable.StringTable.GetString2(849408));
            script.AppendLine(StringTable.StringTable.GetString2(849922));
            return script;
        }

        /// <summary>
        /// 客户端object
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder objectHtml = new StringBuilder();
            // Two fixed lines of markup. No state is read.
            objectHtml.AppendLine(StringTable.StringTable.GetString2(3298076));
            objectHtml.AppendLine(StringTable.StringTable.GetString2(3298326));
            return objectHtml;
        }

        /// <summary>
        /// 获取控件AxdName
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }
        #endregion

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType()
        {
            // Fixed string, independent of any loaded certificate.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 客户端typescript代码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            StringBuilder builder = new StringBuilder();
            return builder;
        }

        /// <summary>
        /// 获取读取证书方式 0 web读取 1 服务器端读取
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant, whatever the device state.
            return 1;
        }

        /// <summary>
        /// 判断是否本品牌证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Always returns the success string. No certificate is examined.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 如果返回有数据表示需要校对信息与服务器信息一致
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs, built anew on each call.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(850716));
            signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(852600));
            return signInfo;
        }

        /// <summary>
        /// 是否验证序列号 返回false就用签名获取序列号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            // Constant false, whatever the device state.
            return false;
        }


        /// <summary>
        /// 检查密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string password)
        {
            try
            {
                // The PIN is stored before loading so that LoadCertInfo(true) uses it instead of
                // prompting. An empty password still leads to GetUserPin. Returns 1 after a
                // successful login, 0 when the load or login fails, and 2 on an exception.
                userPin = password;
                //判断对象是否已经完全引用，防止用户重复调用造成无法使用控件
                if (certObject == null)
                {
                    // Creates the COM object the same way as CAInit when none exists yet.
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
                    certObject = Activator.CreateInstance(comType);
                }
                if (LoadCertInfo(true))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298588) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3294996) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 检查加密证书是否可用
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            // Constant false, whatever the device state.
            return false;
        }

        /// <summary>
        /// 获取唯一识别码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Created lazily because GetUserPin can call this method before CAInit has run.
                if (certObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
                    certObject = Activator.CreateInstance(comType);
                }
                string deviceNum = "";
                // The device number depends on the container name, so the certificates are loaded
                // first without a login. If that load fails, an empty string is returned.
                if (LoadCertInfo(false))
                {
                    // Another COM method is called with the container name and a numeric selector.
                    deviceNum = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1265880), BindingFlags.InvokeMethod, null, certObject,
                                                    new object[] { containerName, 520 }).ToString();
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                // Logs the full exception text, not just the message and stack trace.
                ShowLog(StringTable.StringTable.GetString2(855282) + ex.ToString());
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            // Starting with an empty PIN makes the first signing load look for a saved PIN or
            // prompt.
            userPin = "";
            // The suffix is joined by plain concatenation, so it has to bring its own path
            // separator.
            pinFlagFile = Application.StartupPath + StringTable.StringTable.GetString2(210056);
            // Two ProgID strings, returned by GetProgID.
            progIds = new string[] {
                StringTable.StringTable.GetString2(855302),
                StringTable.StringTable.GetString2(855350)
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CertificateProvider13()
        {
            // The static constructor runs once, before any instance uses the registry path.
            pinRegistryKey = StringTable.StringTable.GetString2(370302);
        }
    }
}
