/*
 * Adapts a COM crypto agent to the NorvoBex.CommonCA provider contract. CAInit creates the single
 * agent instance, and the certificate, signing, verification and envelope methods all call through
 * it, so CAInit has to succeed before any of them. Certificate selection calls are given the
 * current process's top-level window, found by NativeWindowFinder. Signing and client-side
 * verification first write the data to a file under the application base directory and let the
 * agent work on that file. Errors are caught, logged with message and stack trace, and turned into
 * an empty string, 0 or a failure string; the browser script and object markup are assembled from
 * string-table entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using CRYPTONJYYKITLib;

namespace CryptoAgentAdapter
{
    /// <summary>
    /// The only per-instance state is the agent field. Until CAInit succeeds it is null, so any
    /// certificate method called earlier throws inside its own try and returns its empty or zero
    /// result.
    /// </summary>
    class CryptoAgentCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array, so a caller that edits it changes what later calls
        /// see; the second entry is empty.
        /// </summary>
        private string[] progIds = { StringTable.StringTable.GetString2(2619948), "" };
        /// <summary>
        /// Assigned only by CAInit, and stays null if creation fails.
        /// </summary>
        private ICryptoNJYYAgent cryptoAgent = null;

        /// <summary>
        ///驱动类型
        /// </summary>
        public override int CAType()
        {
            return 264;
        }

        /// <summary>
        /// 证书制作工具
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化CA服务
        /// </summary>
        public override int CAInit(int type)
        {
            try
            {
                // Creating the COM class can throw, for example when the component is not
                // registered; the catch then returns 0 and leaves cryptoAgent null.
                cryptoAgent = new CryptoNJYYAgentClass();
                return 1;
            }
            catch (Exception e)
            {
                // The message and stack trace are joined between two string-table labels; most
                // catches below log in this same layout with their own leading label.
                ShowLog(StringTable.StringTable.GetString2(2607186) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭（释放CA初始化时创建的资源）
        /// </summary>
        public override void CAClose()
        {

        }

        /// <summary>
        /// 选择签名证书
        /// </summary>
        public override int CertInit(int type, string option1, string option2)
        {
            try
            {
                // Empty strings go into the agent's first three parameters, and the process window
                // handle is passed as a 64-bit value. A true result gives 1 and a false one gives
                // 0. The GetSignCertInfo getters below then read the signing certificate chosen
                // here.
                if (cryptoAgent.SelectSignCert("", "", "", GetWindowHandle()))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607246) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Converts the handle to long for the COM calls; when no window of this process is found
        /// the value is 0.
        /// </summary>
        private long GetWindowHandle()
        {
            return NativeWindowInterop.NativeWindowFinder.FindProcessWindow().ToInt64();
        }


        /// <summary>
        /// 获得证书
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // No selection or parsing happens here: the string-table key chooses which field
                // of the previously selected signing certificate the agent returns.
                return cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(81956));
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607278) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得单位
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string org = "";
                // The returned value has the '@'-joined layout described in the comment below.
                string userDN = cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94336));
                //CN（用户唯一标识）@ OU（用户单位标识）@ O（用户单位名称）@ C（证书级别） 
                if (userDN.Contains(StringTable.StringTable.GetString2(81668)))    //如果有@
                {
                    // Takes the third '@'-separated part; "A@B@C@D" gives "C". Split always uses
                    // '@', and a value with only one separator, such as "A@B", has no index 2, so
                    // the IndexOutOfRangeException is caught and an empty string is returned.
                    org = userDN.Split('@')[2]; //用户单位名称
                }
                else
                {
                    // Without the separator the whole string is used as the unit name.
                    org = userDN;
                }
                return org;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607314) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94392));
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607352) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads from the signing certificate selected in CertInit, like the other GetSignCertInfo
        /// getters.
        /// </summary>
        public override string GetCertDN(string userSN)
        {
            try
            {
                return cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94454));
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607392) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes the same info key that GetCertEncrypt uses, so the two methods return the same
        /// field, one from the signing and one from the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94510));
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607432) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        public override string SignData(string data, short flag)
        {
            // SignData and DataVerify build the same path from the same string-table name, so each
            // call replaces the file the previous call left behind.
            string inFile = AppDomain.CurrentDomain.BaseDirectory + StringTable.StringTable.GetString2(2383356);
            try
            {
                if (File.Exists(inFile))
                {
                    File.Delete(inFile);
                }
                // WriteAllText writes UTF-8 without a byte-order mark, so the signature covers the
                // UTF-8 bytes of data; a verifier has to hash those same bytes, not the UTF-16
                // string.
                File.WriteAllText(inFile, data);
                // The agent signs the file's contents with the selected signing certificate. The
                // string-table option is the same one DataVerify passes, and the agent's result is
                // returned unchanged.
                string signValue = cryptoAgent.SignFilePKCS1(inFile, StringTable.StringTable.GetString2(94602));
                return signValue;
            }
            catch (Exception e)
            {
                // Unlike most other logs, this one also appends the input data after the stack
                // trace.
                ShowLog(StringTable.StringTable.GetString2(2607474) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace + StringTable.StringTable.GetString2(94760) + data);
                return "";
            }
        }

        /// <summary>
        /// 客户端验证签名原始值和签名值是否匹配
        /// </summary>
        public override string DataVerify(string data, string signStr, string serial, short signType, string keyPath, short isDir, short isEncrypt)
        {
            try
            {
                // Recreates the same file SignData uses, written the same way, so identical data
                // gives identical bytes to verify.
                string inFile = AppDomain.CurrentDomain.BaseDirectory + StringTable.StringTable.GetString2(2383356);
                if (File.Exists(inFile))
                {
                    File.Delete(inFile);
                }
                File.WriteAllText(inFile, data);
                // serial and signStr go straight to the agent, and the file and option mirror
                // SignData. Only a true result returns the success string; false or any exception
                // returns the other one.
                if (cryptoAgent.VerifyFileSignaturePKCS1(serial, StringTable.StringTable.GetString2(94812), inFile, StringTable.StringTable.GetString2(94602), signStr))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception e)
            {
                // Logs the data, the signature and the serial with the error before reporting
                // failure.
                ShowLog(StringTable.StringTable.GetString2(2607500) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signStr + StringTable.StringTable.GetString2(94796) + serial);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        public override string DataVerifyOnServer(string data, string signed, string userSN)
        {
            try
            {
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2607526) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + ex.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 获得加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Selection is parented to the process window like CertInit; a false result, such
                // as a cancelled selection, returns an empty string without reading certificate
                // info.
                bool users = cryptoAgent.SelectEncryptCert("", "", "", GetWindowHandle());
                if (users)
                {
                    return cryptoAgent.GetEncryptCertInfo(StringTable.StringTable.GetString2(94510));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607558) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密SK密钥
        /// </summary>
        public override string GetEncryptSK(string sk, string userPem)
        {
            string result;
            // userPem is used as a file path. When that file exists, the encryption certificate is
            // loaded from it with no dialog; otherwise the user picks one through the agent's
            // selection call.
            if (File.Exists(userPem))
            {
                ShowLog(StringTable.StringTable.GetString2(2607600));
                string userCertBase64 = File.ReadAllText(userPem).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Loads the encryption certificate from the PEM file so that the envelope call
                    // below encrypts for it.
                    cryptoAgent.SelectEncryptCertByFile(userPem);
                    // Wraps sk in a CMS envelope for the selected encryption certificate. Both
                    // branches pass the same string-table option, so they produce the same kind of
                    // envelope.
                    result = cryptoAgent.EncryptMsgCMSEnvelope(sk, StringTable.StringTable.GetString2(345728));

                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(2607632) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2607666));
                try
                {
                    // If the user cancels the selection, or encryption throws, an empty string
                    // is returned.
                    if (cryptoAgent.SelectEncryptCert("", "", "", GetWindowHandle()))
                    {
                        result = cryptoAgent.EncryptMsgCMSEnvelope(sk, StringTable.StringTable.GetString2(345728));
                    }
                    else
                    {
                        result = "";
                    }

                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(2607698) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                    result = "";
                }
            }
            // Each branch that reaches here has set result to either the envelope or an empty
            // string.
            return result;
        }

        /// <summary>
        /// Round-trips through Encoding.Default, the system ANSI code page on .NET Framework, so
        /// characters outside that code page do not survive EncodeBase64 followed by DecodeBase64.
        /// </summary>
        private string EncodeBase64(string p)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(p));
        }

        private string DecodeBase64(string p)
        {
            // FromBase64String throws FormatException on input that is not valid Base64, and
            // nothing in this method catches it.
            byte[] outputb = Convert.FromBase64String(p);
            return Encoding.Default.GetString(outputb);
        }

        /// <summary>
        /// 加密SK密钥
        /// </summary>
        public override string GetDecryptSK(string skEncrypt)
        {
            try
            {
                // Reverses the CMS envelope made by GetEncryptSK. CMS requires the private key
                // matching the recipient certificate, and any failure in the agent yields an empty
                // string.
                return cryptoAgent.DecryptMsgCMSEnvelope(skEncrypt);
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2607732) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2607218) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 编写浏览器端执行的方法，比如：
        ///         function SignData(data)
        ///         {
        ///                 ......
        ///         }
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Starts from the base class script and appends this provider's lines after it; the
            // order of these calls is the order of the lines in the emitted script.
            StringBuilder signDataBuilder = base.EpClientJS();
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(1460464));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2607762));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2607988));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2608260));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2608836));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2610800));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2611302));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2611806));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2612186));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2612500));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2612796));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(434806));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2613154));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2613592));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2614000));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2614412));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2614760));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(2615022));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(1836446));
            signDataBuilder.AppendLine(StringTable.StringTable.GetString2(846156));
            return signDataBuilder;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder EpClientObj = new StringBuilder();
            // Unlike EpClientJS, the base class is not used: the object markup is a single
            // string-table entry.
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(2615360));
            return EpClientObj;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        /// <summary>
        /// 编写浏览器端执行的方法，比如：
        ///         function SignData(data)
        ///         {
        ///                 ......
        ///         }
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder JsBuilder = new StringBuilder();
            string server_ip = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            return JsBuilder;
        }


        public override string GetDeviceNum()
        {
            // npki is a late-bound COM object created from a CLSID held in the string table, and
            // the device number is read by calling a method on it by name.
            object npki = null;
            try
            {
                Type t = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(2615568)));
                npki = System.Activator.CreateInstance(t);
                // InvokeMember with InvokeMethod calls the named method with no arguments; if it
                // returns null, ToString throws and the catch returns an empty string.
                return npki.GetType().InvokeMember(StringTable.StringTable.GetString2(2615644), System.Reflection.BindingFlags.InvokeMethod, null, npki, null).ToString();
            }
            catch (Exception)
            {
                // Any failure, such as the CLSID not being registered, gives an empty device
                // number without logging.
                return "";
            }
            finally { npki = null; }
        }

        /// <summary>
        /// 检验用户密码
        /// </summary>
        /// <returns> 1：用户密码正确， 2：密码错误3次后，系统锁定10分钟， 3：系统锁定，要10分钟后才可使用</returns>
        public override int CheckUserPin(string value)
        {
            // Always reports the PIN as correct, whatever value is passed.
            return 1;
        }
        /// <summary>
        /// 获取数字证书类型
        /// </summary>
        /// <returns> 0：标准证书， 1：管局颁发一机双证</returns>
        public override int GetCerType()
        {
            // Always reports a standard certificate.
            return 0;
        }

        public override Dictionary<string, string> T_SignInfo()
        {

            // Builds three key/value pairs from the string table. A new dictionary is created on
            // each call, so a caller can change it without affecting later results.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2615668) }, { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2619600) }
            };
        }
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
