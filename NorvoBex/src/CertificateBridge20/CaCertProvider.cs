/*
 * Adapts a COM certificate control to the CommonCA contract, so callers can read certificate
 * fields, sign and verify data, and wrap or unwrap symmetric keys. The control is created by class
 * ID, and each of its methods is called by name through late-bound InvokeMember, so nothing is
 * checked at compile time. Several operations then read the control's error code and turn a
 * nonzero code into an empty string. CertInit caches the signing and encryption certificate
 * strings that the getters and key functions read. Most failures are logged and returned as empty
 * strings, 0, or a fixed failure string instead of being thrown.
 */
using CaContracts;
using NorvoBex;
using log4net;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using StringTable;
using System.Runtime.CompilerServices;

namespace CertificateBridge20
{
    /// <summary>
    /// CA驱动接口实现
    /// </summary>
    internal class CaCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Two-element array handed out by GetProgID; the constructor sets both entries to empty
        /// strings and no shown method changes them.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound COM control instance. CAInit, InitDevice and DataVerifyOnServer each replace
        /// it with a new instance, and CAClose sets it to null. Methods that use it without
        /// creating it first (GetCertInfoEx, SignData, DataVerify, GetDecryptSK) hit a
        /// NullReferenceException when it is null, and their catch blocks turn that into an empty
        /// or failure result.
        /// </summary>
        private object caControl;
        /// <summary>
        /// Signing certificate text cached by CertInit. GetCertConext returns it and GetCertInfoEx
        /// queries it; it stays empty until CertInit succeeds.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Encryption certificate text cached by CertInit. GetCertEncrypt returns it, and
        /// GetEncryptSK uses it when no key file is found.
        /// </summary>
        private string encryptCert;
        /// <summary>
        /// Last error code read from the control by GetCertInfoEx, SignData and DataVerifyOnServer;
        /// it is -1 until the first read. The value goes through Convert.ToInt16, so a code outside
        /// the Int16 range throws OverflowException before it is stored.
        /// </summary>
        private int lastError;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertProvider()
        {
            // Fields start empty and no control exists yet, so every control-based call depends on
            // a later CAInit, InitDevice or CertInit.
            progIds = new string[] { "", "" };
            signCert = "";
            encryptCert = "";
            lastError = -1;
        }
        /// <summary>
        /// 返回当前CA控件类型
        /// </summary>
        /// <returns> 返回当前CA控件类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported to callers; nothing in this class reads it.
            return 0xEE;
        }
        /// <summary>
        /// 返回可用的CA控件ProgID数组
        /// </summary>
        /// <returns> 可用的CA控件ProgID数组</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller that writes into it changes what later
            // calls return.
            return progIds;
        }
        /// <summary>
        /// 初始化CA控件
        /// </summary>
        /// <returns> 初始化是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // Type.GetTypeFromCLSID does not fail for an unregistered class ID; the failure
                // shows up as an exception from CreateInstance, which the catch logs and reports
                // as 0.
                Type controlType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(194496)));
                // Replaces any earlier control instance, discarding whatever state that instance
                // held.
                caControl = Activator.CreateInstance(controlType);
                return 1;
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace, then reports failure as 0 instead of
                // rethrowing.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1069812) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA控件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference and calls nothing on the control. Afterwards, methods that
            // do not create their own instance fail through their catch paths until an init method
            // runs again.
            caControl = null;
        }
        /// <summary>
        /// 初始化用户所使用的证书
        /// </summary>
        /// <returns>0=初始化失败 1=初始化成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string arg1, string arg2)
        {
            try
            {
                // InitDevice builds a fresh control and runs its setup call. The certificates are
                // read only when setup reports success; otherwise the earlier cached values stay
                // as they were.
                if (InitDevice())
                {
                    // The same control method is called twice with different selector arguments:
                    // the first result is cached as signCert, the second as encryptCert. If the
                    // second call throws, signCert already holds the new value while encryptCert
                    // keeps the old one.
                    signCert = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194734), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1]
                    {
                    StringTable.StringTable.GetString2(69820)
                    }).ToString();
                    encryptCert = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194734), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1]
                    {
                    StringTable.StringTable.GetString2(0x2C3C)
                    }).ToString();
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1069872) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Creates a new control and calls its three-argument setup method. It succeeds only when
        /// the returned text equals the string-table entry that DataVerify and CheckUserPin also
        /// treat as success. Any exception, including an unregistered class, gives false without
        /// logging, so callers cannot tell the causes apart.
        /// </summary>
        bool InitDevice()
        {
            try
            {
                Type controlType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(194496)));
                caControl = Activator.CreateInstance(controlType);
                if (caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3]
                {
                StringTable.StringTable.GetString2(1069904),
                StringTable.StringTable.GetString2(69826),
                StringTable.StringTable.GetString2(1069980)
                }).ToString() != StringTable.StringTable.GetString2(69826))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns> 返回证书序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Asks the control for field code 0x02 of the cached signing certificate; the code
                // is passed to the control unchanged.
                return GetCertInfoEx(signCert, 0x02);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070000) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Two-step query: fetch the requested field of cert, then read the control's error code. A
        /// nonzero code discards the fetched value and returns "". Any exception, such as a null
        /// control or a null result, also returns "" without logging. If the first call throws,
        /// lastError keeps its previous value.
        /// </summary>
        private string GetCertInfoEx(string cert, int infoType)
        {
            try
            {
                string certInfo = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194800), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2]
                {
                cert,
                infoType
                }).ToString();
                // The error code must be read immediately after the call it describes; inserting
                // another control call in between would report that call's status instead.
                lastError = Convert.ToInt16(caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, caControl, null));
                if (lastError != 0)
                {
                    return "";
                }
                return certInfo;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取证书的单位名称
        /// </summary>
        /// <returns> 返回证书的单位名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return GetCertInfoEx(signCert, 0x11);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070036) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        /// <returns>返回证书的有效期 [yyyy/mm/dd hh:mm:ss]</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Field 0x0C of the signing certificate is fetched as a compact timestamp and then
                // reformatted.
                string certInfoEx = GetCertInfoEx(signCert, 0x0C);
                if (!string.IsNullOrEmpty(certInfoEx))
                {
                    // Expects at least ten characters laid out as five two-digit pairs,
                    // year-month-day-hour-minute. The century comes from the first two digits of
                    // the current clock year, so any year from 2000 to 2099 gives 20. For example,
                    // AABBCCDDEE becomes 20AA, BB, CC, DD, EE joined by the five string-table
                    // separators. Input shorter than ten characters throws
                    // ArgumentOutOfRangeException, which is logged and returned as "".
                    certInfoEx = DateTime.Now.Year.ToString().Substring(0, 2) + certInfoEx.Substring(0, 2) + StringTable.StringTable.GetString2(676634) + certInfoEx.Substring(2, 2) + StringTable.StringTable.GetString2(676640) + certInfoEx.Substring(4, 2) + StringTable.StringTable.GetString2(676646) + certInfoEx.Substring(6, 2) + StringTable.StringTable.GetString2(676652) + certInfoEx.Substring(8, 2) + StringTable.StringTable.GetString2(676658);
                }
                return certInfoEx;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070074) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的DN
        /// </summary>
        /// <returns> 返回证书的DN</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string cert)
        {
            try
            {
                // Queries field code 0x14 of the cached signing certificate through GetCertInfoEx.
                return GetCertInfoEx(signCert, 0x14);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070114) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书字符串
        /// </summary>
        /// <returns> 返回签名证书</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the text cached by CertInit, or "" when CertInit has not succeeded.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070154) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="plainText">原文</param>
        /// <param name="certType">证书类型</param>
        /// <returns>签名失败时 返回空字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string plainText, short certType)
        {
            try
            {
                // The control receives the plain text and the constant 6; no certificate argument
                // is passed. The signature is kept only if the error code read right afterwards is
                // 0.
                string signature = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194832), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2]
                {
                plainText,
                6
                }).ToString();
                lastError = Convert.ToInt16(caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, caControl, null));
                if (lastError != 0)
                {
                    return "";
                }
                return signature;
            }
            catch (Exception ex)
            {
                // Besides the message and stack trace, the log line also carries the plain text
                // after a separator entry.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070196) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + plainText);
                return "";
            }
        }
        /// <summary>
        /// 验证数据签名
        /// </summary>
        /// <param name="plainText">消息原文</param>
        /// <param name="certContext">证书信息</param>
        /// <param name="signedData">以base64编码的pkcs7消息体签名值</param>
        /// <param name="certType">证书类型(1=签名证书 2=加密证书)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string plainText, string certContext, string signedData, short certType, string extra, short option, short flag)
        {
            try
            {
                // Arguments reach the control as plain text, signature, certificate, then 6, which
                // differs from this method's parameter order. Success depends only on the returned
                // text equalling the success entry, and the error code is not read. The existing
                // control is used without re-initialising it.
                if (caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194858), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[4]
                {
                    plainText,
                    signedData,
                    certContext,
                    6
                }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    // Returns the success entry; the success and failure results are strings taken
                    // from the table, not booleans.
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(0x2C3C);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070222) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return StringTable.StringTable.GetString2(0x2C3C);
            }
        }
        /// <summary>
        /// 验证数据签名(连接服务器验证)
        /// </summary>
        /// <param name="plainText">消息原文(UTF-8 BASE64编码)</param>
        /// <param name="certContext">证书信息 BASE64编码</param>
        /// <param name="signedData">以base64编码的pkcs7消息体签名值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string plainText, string certContext, string signedData)
        {
            try
            {
                // Builds its own control and replaces the shared one, so later calls that reuse
                // caControl get this instance with this setup.
                Type controlType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(194496)));
                caControl = Activator.CreateInstance(controlType);
                // The setup call uses different arguments from InitDevice and is judged against
                // the same success entry.
                if (caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3]
                {
                StringTable.StringTable.GetString2(1070248),
                StringTable.StringTable.GetString2(0x90),
                StringTable.StringTable.GetString2(0x46)
                }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    // The verify call's return value is discarded, so the outcome depends only on
                    // the error code read next.
                    caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194858), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[4]
                    {
                    plainText,
                    signedData,
                    certContext,
                    6
                    }).ToString();
                    lastError = Convert.ToInt16(caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, caControl, null));
                    if (lastError == 0)
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                // Reached when setup fails or the error code is nonzero.
                return StringTable.StringTable.GetString2(0x2C3C);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070270) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return StringTable.StringTable.GetString2(0x2C3C);
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate text cached by CertInit.
                return encryptCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070302) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 从私钥文件中获取文件证书的加密私钥
        /// </summary>
        /// <param name="file">私钥文件名</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string input, string file)
        {
            // The result starts empty, so a failed InitDevice returns "" with no log entry.
            string encryptedKey = "";
            string result;
            if (InitDevice())
            {
                // An existing key file supplies the certificate text. Otherwise the cached
                // encryptCert from the last CertInit is used, because InitDevice does not refresh
                // it.
                if (File.Exists(file))
                {
                    ShowLog(StringTable.StringTable.GetString2(1070344));
                    // Reading and stripping happen outside the try, so an exception from
                    // File.ReadAllText, or from Replace on a null table entry, reaches the caller.
                    // Four table entries are removed from the file text before it is passed on.
                    string s = File.ReadAllText(file).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    s = s.Replace(StringTable.StringTable.GetString2(80340), "");
                    s = s.Replace(StringTable.StringTable.GetString2(80346), "");
                    try
                    {
                        // The control takes the input first and the prepared certificate text
                        // second.
                        encryptedKey = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2]
                        {
                        input,
                        s
                        }).ToString();
                        result = encryptedKey;
                    }
                    catch (Exception ex)
                    {
                        WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070376) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                        result = "";
                    }
                }
                else
                {
                    // No file was found, so the method logs a notice and falls back to the cached
                    // encryption certificate.
                    ShowLog(StringTable.StringTable.GetString2(1070410));
                    try
                    {
                        encryptedKey = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2]
                        {
                        input,
                        encryptCert
                        }).ToString();
                        result = encryptedKey;
                    }
                    catch (Exception ex2)
                    {
                        WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070442) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex2.StackTrace);
                        result = "";
                    }
                }
            }
            else
            {
                return encryptedKey;
            }
            return result;
        }
        /// <summary>
        /// 解密对称算法秘钥
        /// </summary>
        /// <param name="cipherText">密文</param>
        /// <returns>解密后的密文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cipherText)
        {
            try
            {
                // Passes the cipher text directly to the current control without re-initialising
                // it and without reading the error code. A null result or missing control is
                // logged and gives "".
                return caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195872), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1]
                {
                cipherText
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1070476) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <returns> 返回初始化控件的脚本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a client-side script from table entries. The order of the AppendLine calls is
            // the order of the script lines, and each call adds a trailing newline.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(1070506));
            script.AppendLine(StringTable.StringTable.GetString2(1070574));
            script.AppendLine(StringTable.StringTable.GetString2(1070946));
            script.AppendLine(StringTable.StringTable.GetString2(1071278));
            script.AppendLine(StringTable.StringTable.GetString2(1071610));
            script.AppendLine(StringTable.StringTable.GetString2(1071906));
            script.AppendLine(StringTable.StringTable.GetString2(1072202));
            script.AppendLine(StringTable.StringTable.GetString2(98328));
            script.AppendLine(StringTable.StringTable.GetString2(908898));
            script.AppendLine(StringTable.StringTable.GetString2(1072696));
            script.AppendLine(StringTable.StringTable.GetString2(1073064));
            script.AppendLine(StringTable.StringTable.GetString2(1073438));
            script.AppendLine(StringTable.StringTable.GetString2(1073988));
            script.AppendLine(StringTable.StringTable.GetString2(1074394));
            script.AppendLine(StringTable.StringTable.GetString2(1074726));
            script.AppendLine(StringTable.StringTable.GetString2(1075074));
            script.AppendLine(StringTable.StringTable.GetString2(1075336));
            script.AppendLine(StringTable.StringTable.GetString2(1075718));
            script.AppendLine(StringTable.StringTable.GetString2(1076178));
            script.AppendLine(StringTable.StringTable.GetString2(1076566));
            script.AppendLine(StringTable.StringTable.GetString2(1076952));
            return script;
        }
        /// <summary>
        /// 初始化控件(为签章或者盖章提供的初始化控件)
        /// </summary>
        /// <returns> 返回初始化控件的脚本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two fixed table lines, each followed by a newline.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(1077304));
            script.AppendLine(StringTable.StringTable.GetString2(910424));
            return script;
        }
        /// <summary>
        /// m_AxContext变量的名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty name is returned, so callers receive no variable name from this provider.
            return "";
        }
        /// <summary>
        /// 初始化控件(为签章或者盖章提供的初始化控件)
        /// </summary>
        /// <returns> 返回空的脚本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on each call.
            StringBuilder script = new StringBuilder();
            return script;
        }
        /// <summary>
        /// 返回当前CA证书类型
        /// </summary>
        /// <returns> 返回当前CA证书类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the same table entry that CertInit passes as its first selector.
            return StringTable.StringTable.GetString2(69820);
        }
        /// <summary>
        /// 验证口令对PIN码的所有权
        /// </summary>
        /// <param name="userPin">用户口令</param>
        /// <returns>0=验证失败 1=验证成功 2=操作失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            // Returns 1 only when InitDevice succeeds and the control's PIN method returns the
            // success entry. A failed InitDevice gives 0, not 2, because InitDevice handles its
            // own exceptions and && skips the PIN call. The value 2 comes only from an exception
            // in the PIN call or its result.
            try
            {
                if (InitDevice() && caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(1077518), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1]
                {
                userPin
                }).ToString().Equals(StringTable.StringTable.GetString2(69826)))
                {
                    return 1;
                }
                return 0;
            }
            catch
            {
                return 2;
            }
        }
        /// <summary>
        /// 获取介质序列号
        /// </summary>
        /// <returns>若成功则返回介质序列号 否则返回空字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Stays empty when InitDevice fails, and that case is not logged.
                string result = "";
                if (InitDevice())
                {
                    // The device method is called with one fixed table entry as its argument.
                    result = caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(1077546), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1]
                    {
                    StringTable.StringTable.GetString2(1077572)
                    }).ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1077594) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1069844) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取当前介质中证书数量
        /// </summary>
        /// <returns>若成功则返回证书数量 否则返回 0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always returns 1; the device is not queried.
            return 1;
        }
        /// <summary>
        /// 是否需要根证书检查
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always false.
            return false;
        }
    }
}
