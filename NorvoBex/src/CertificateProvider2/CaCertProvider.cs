/*
 * Wraps a COM component, created from a class ID kept in the string table, behind the CommonCA
 * overrides, and reaches it only through late-bound InvokeMember calls on certobj. CAInit (or
 * DataVerifyOnServer on its own) creates the component. LoadKeyContainer parses the component's
 * container listing into the shared context field. LoadCertContext and LoadEncryptCert build on
 * that to cache the signing and encryption certificates in signcert and encodecert. Certificate
 * queries fill those caches lazily when they find an empty string, while signing and decryption
 * pass context straight to the component. Most failures are logged through WriteLog and become an
 * empty string, 0 or the failure result string, and several overrides return fixed values.
 */
using System;
using System.Text;
using System.IO;

using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using BCDataLib;
using BCStandardDataLib;

using CertificateLib;
using NorvoBex;

namespace CertificateProvider2
{
    /// <summary>
    /// Holds one COM instance and the strings derived from it; all of them live in instance fields,
    /// so every call on the same object shares the same container and cached certificates.
    /// </summary>
    class CaCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit or DataVerifyOnServer creates the component, and null again after
        /// CAClose; any InvokeMember call made while it is null throws NullReferenceException,
        /// which the surrounding catch blocks turn into their failure value.
        /// </summary>
        object certobj = null;
        /// <summary>
        /// Container name set by LoadKeyContainer from the last record it parsed; it is passed to
        /// the component for signing, certificate export and decryption, and GetDecryptSK treats an
        /// empty value as not yet loaded.
        /// </summary>
        string context = "";
        /// <summary>
        /// Encryption certificate text as returned by the component; the empty string is the
        /// not-loaded marker that GetCertEncrypt and GetEncryptSK check before calling
        /// LoadEncryptCert.
        /// </summary>
        string encodecert = "";
        /// <summary>
        /// Signing certificate text cached by LoadCertContext; the empty string makes each
        /// certificate query load it first, and a failed load leaves it empty so the next call
        /// tries again.
        /// </summary>
        string signcert = "";
        /// <summary>
        /// Two-element array handed out by GetProgID; both entries are empty, and the same array
        /// instance is returned each time, so a caller that writes into it changes what later
        /// callers see.
        /// </summary>
        string[] AXDProgID = { "", "" };

        /// <summary>
        /// EpClient API
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code for this provider; nothing else in the class reads it.
            return 284;
        }

        /// <summary>
        /// EpClient API
        /// 初始化CA
        /// </summary>
        /// <returns>1 初始化成功；0 初始化失败</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            // The parameter d is unused. On success the new instance replaces any earlier certobj;
            // on failure certobj keeps its previous value and the method returns 0.
            try
            {
                // new Guid throws FormatException for a malformed string, while GetTypeFromCLSID
                // returns a type even for an unregistered class, so that case only fails at
                // CreateInstance; both failures land in the catch below.
                Type __dt = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
                certobj = Activator.CreateInstance(__dt);
                return 1;
            }
            catch (Exception ex)
            {
                // Log format reused by every catch in the class: a prefix and the exception
                // message, a line break, then a second prefix and the stack trace.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631038) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// EpClient API
        /// IE设置API对应的ProgID
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy.
            return AXDProgID;
        }

        /// <summary>
        /// EpClient API
        /// 关闭CA
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference; context, signcert and encodecert keep their values, so
            // after a new CAInit the query methods reuse the old cached certificates rather than
            // reading them again.
            certobj = null;
        }

        /// <summary>
        /// 获取容器，通过设备对象组件的方法获取，并返回得到的结果
        /// </summary>
        /// <returns>字符串</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadKeyContainer()
        {
            // Calls a parameterless component method and parses its text as a run of records, each
            // ending in a record separator and holding a type and a name split by a field
            // separator. A null result makes ToString throw, and this method has no catch of its
            // own, so every exception reaches the caller.
            string returnstr = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            string certtype;
            do
            {
                // Stops when the record separator is missing (-1) or sits at index 0, since either
                // gives a value of 0 or less; in that case context keeps the name from the
                // previous record, or its earlier value on the first pass.
                int container = returnstr.IndexOf(StringTable.StringTable.GetString2(450380));
                if (container <= 0)
                {
                    break;
                }
                string temp = returnstr.Substring(0, container);
                // For a record T, separator, N, temp is everything before the record separator,
                // certtype becomes T and context becomes N, because the name is read from two
                // characters past the start of the field separator. A record without the field
                // separator makes Substring get a length of -1 and throw
                // ArgumentOutOfRangeException.
                certtype = temp.Substring(0, temp.IndexOf(StringTable.StringTable.GetString2(450390)));
                int tempi = temp.IndexOf(StringTable.StringTable.GetString2(450390)) + 2;
                context = temp.Substring(tempi, temp.Length - tempi);
                int tstart = returnstr.Length;
                // Drops the record plus three characters, which is the span the code allows for
                // the record separator, so the next pass starts on the following record. The loop
                // ends when certtype matches the wanted type string, and context then holds that
                // record's name.
                int tempc = container + 3;
                returnstr = returnstr.Substring(tempc, tstart - tempc);
            } while (certtype != StringTable.StringTable.GetString2(2631094));
            //拼到容器
            certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, certobj, new object[] { context, StringTable.StringTable.GetString2(2631106) });
            // The container call above runs whether the loop ended on a match or on the break, and
            // its return value is discarded; callers only receive the parsed name.
            return context;
        }
        /// <summary>
        /// 获取签名证书，通过设备对象组件的方法获取
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadCertContext()
        {
            // Parses the container listing again on every call, then asks the component for the
            // signing certificate of that container; exceptions are left to the calling method's
            // catch.
            LoadKeyContainer();
            signcert = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, certobj, new object[] { context }).ToString();
        }
        /// <summary>
        /// 获取数字证书加密证书，通过设备对象组件的方法获取
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadEncryptCert()
        {
            // Same sequence as LoadCertContext but with a different component member, and the
            // result goes into encodecert.
            LoadKeyContainer();
            encodecert = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, certobj, new object[] { context }).ToString();
        }

        /// <summary>
        /// Returns 1 without using its parameters or the component.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string f)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631310) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取证书系列号
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // The same component member serves all four certificate queries, and the integer
            // argument selects the field: this method passes 2, GetCertUnitName 17,
            // GetCertValidDate 12 and GetCertDN 34.
            try
            {
                // A throw from LoadCertContext skips the query and goes straight to the catch,
                // leaving signcert empty.
                if (signcert == "")
                    LoadCertContext();
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certobj, new object[] { signcert, 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631340) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取证书所属单位
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (signcert == "")
                    LoadCertContext();
                // Same call as GetCertSN with field selector 17.
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certobj, new object[] { signcert, 17 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631374) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (signcert == "")
                    LoadCertContext();
                // The value must have at least 14 characters, or Substring throws and the method
                // returns an empty string.
                string validDate = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certobj, new object[] { signcert, 12 }).ToString();
                // Cuts the value into pieces of 4, 2, 2, 2, 2 and 2 characters at offsets 0, 4, 6,
                // 8, 10 and 12, then joins them with separator strings from the table.
                // Convert.ToDateTime parses the result with the current culture and throws
                // FormatException if the pieces are not a valid date and time.
                DateTime datetime = Convert.ToDateTime(validDate.Substring(0, 4) + StringTable.StringTable.GetString2(68788) + validDate.Substring(4, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(6, 2) + StringTable.StringTable.GetString2(80896) + validDate.Substring(8, 2) + StringTable.StringTable.GetString2(80512) + validDate.Substring(10, 2) + StringTable.StringTable.GetString2(80512) + validDate.Substring(12, 2));
                // Formats the parsed value with the current culture's default pattern, so the
                // output text depends on the machine's culture settings.
                return datetime.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631410) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取证书区名称
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dn)
        {
            // The dn argument is not used; the field is always read with selector 34 from the
            // signing certificate.
            try
            {
                if (signcert == "")
                    LoadCertContext();
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, certobj, new object[] { signcert, 34 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631448) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取证书主体 
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            // Returns an empty string for every call, without touching the component.
            return "";
        }

        /// <summary>
        /// 获取签名证书通过设备对象组件方法获取
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Returns the cached signing certificate, loading it the first time; if the load
            // throws, the result is an empty string and nothing is cached.
            try
            {
                if (signcert == "")
                    LoadCertContext();
                return signcert;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631486) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 签名数据
        /// </summary>
        /// <param name="signdata">原文</param>
        /// <returns>签名值</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string signdata, short hashflag)
        {
            try
            {
                // Passes the current context and the input text to the component's signing member;
                // hashflag is unused, and context is used as it stands, without a call to
                // LoadKeyContainer.
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, certobj, new object[] { context, signdata }).ToString();
            }
            catch (Exception ex)
            {
                // Appends the input text to the log entry after one more table prefix.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631526) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + signdata);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 验证签名
        /// </summary>
        /// <param name="original">原始数据</param>
        /// <param name="signdata">签名</param>
        /// <param name="certificate">证书/公钥</param>
        /// <returns>验证结果</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string original, string signdata, string certificate, short d, string e, short f, short g)
        {
            try
            {
                // The component member takes the signature, the original and the certificate,
                // which is a different order from this method's parameters. Its result is turned
                // into text and parsed by Convert.ToBoolean, which accepts only True or False in
                // any letter case; any other text throws FormatException and yields the failure
                // string. The last four parameters are unused.
                if (Convert.ToBoolean(certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, certobj, new object[] { signdata, original, certificate }).ToString()))
                {
                    // The success string here is the same one CheckCert returns.
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The log entry includes all three inputs, each after its own table prefix.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631550) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + original + StringTable.StringTable.GetString2(94774) + signdata + StringTable.StringTable.GetString2(94796) + certificate);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// EpClient API
        /// 验证签名
        /// </summary>
        /// <param name="original">原始数据</param>
        /// <param name="signdata">签名</param>
        /// <param name="certificate">证书/公钥</param>
        /// <returns>验证结果</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string original, string signdata, string certificate)
        {
            try
            {
                // Creates the component itself when certobj is null, so server-side verification
                // works without CAInit; the instance it creates stays in certobj for later calls.
                if (certobj == null)
                {
                    Type __dt = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
                    certobj = Activator.CreateInstance(__dt);
                }
                // Same verification call, argument order and boolean parsing as DataVerify.
                if (Convert.ToBoolean(certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, certobj, new object[] { signdata, original, certificate }).ToString()))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631574) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取加密证书/证书
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate only when the cache is empty; after a failed
                // load the cache stays empty and this method returns an empty string.
                if (encodecert == "")
                {
                    LoadEncryptCert();
                }
                return encodecert;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631604) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 加密数据
        /// </summary>
        /// <param name="srcdata">原文</param>
        /// <param name="certpath">用于加密的证书/公钥路径</param>
        /// <returns>加密后的数据</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string srcdata, string certpath)
        {
            string certText = "";
            string encryptedsk;
            // An existing file at certpath supplies the certificate; otherwise the token's own
            // encryption certificate is used. File.Exists returns false for a null, empty or
            // invalid path, so those inputs also take the second branch.
            if (File.Exists(certpath))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(2631644));
                    // Each Replace works on the result of the one before it, and every occurrence
                    // of the five table strings is removed before the text reaches the component.
                    certText = File.ReadAllText(certpath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                    //加密
                    encryptedsk = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79806), BindingFlags.InvokeMethod, null, certobj, new object[] { certText, srcdata }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631674) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                    // A read or encryption failure is logged and gives an empty result; no
                    // fallback to the token certificate is tried.
                    encryptedsk = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(2631706));
                    // Loads the token's encryption certificate on first use and caches it for
                    // later calls.
                    if (encodecert == "")
                    {
                        LoadEncryptCert();
                    }
                    encryptedsk = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79806), BindingFlags.InvokeMethod, null, certobj, new object[] { encodecert, srcdata }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631736) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                    encryptedsk = "";
                }
            }
            // Returns the encrypted text, or an empty string after any failure in either branch.
            return encryptedsk;
        }

        /// <summary>
        /// EpClient API
        /// 解密数据
        /// </summary>
        /// <param name="encryptedsk">加密数据</param>
        /// <returns>解密后的数据</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedsk)
        {
            try
            {
                try
                {
                    // Loads the container only when context is still empty, so a value set by an
                    // earlier call is reused as it is.
                    if (context == "")
                        context = LoadKeyContainer();
                    return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(79714), BindingFlags.InvokeMethod, null, certobj, new object[] { context, encryptedsk }).ToString();
                }
                catch (Exception)
                {
                    // Any failure in loading the container or decrypting ends here, and the method
                    // returns an empty string without writing a log entry.
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2631768) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// EpClient API
        /// 获取JavaScript接口，返回一个完整的JS字符串
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the script from table strings in the order shown; AppendLine adds
            // Environment.NewLine after each one, and every call returns a new builder.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(2631796));
            sb.AppendLine(StringTable.StringTable.GetString2(1414554));
            sb.AppendLine(StringTable.StringTable.GetString2(2631904));
            sb.AppendLine(StringTable.StringTable.GetString2(2632962));
            sb.AppendLine(StringTable.StringTable.GetString2(2633582));
            sb.AppendLine(StringTable.StringTable.GetString2(2633828));
            sb.AppendLine(StringTable.StringTable.GetString2(2634086));
            sb.AppendLine(StringTable.StringTable.GetString2(2634544));
            sb.AppendLine(StringTable.StringTable.GetString2(1417750));
            sb.AppendLine(StringTable.StringTable.GetString2(1418112));
            sb.AppendLine(StringTable.StringTable.GetString2(2635000));
            sb.AppendLine(StringTable.StringTable.GetString2(2635466));
            sb.AppendLine(StringTable.StringTable.GetString2(2635928));
            sb.AppendLine(StringTable.StringTable.GetString2(2636750));
            sb.AppendLine(StringTable.StringTable.GetString2(2637106));
            sb.AppendLine(StringTable.StringTable.GetString2(2637556));
            sb.AppendLine(StringTable.StringTable.GetString2(2637932));
            sb.AppendLine(StringTable.StringTable.GetString2(2638340));
            sb.AppendLine(StringTable.StringTable.GetString2(2638670));
            sb.AppendLine(StringTable.StringTable.GetString2(2638878));
            sb.AppendLine(StringTable.StringTable.GetString2(2639266));
            return sb;
        }

        /// <summary>
        /// EpClient API
        /// 获取JS调用的接口，此接口将放入EpClient接口的window.parent.xx=xx.xx"来引用.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Two table strings, each followed by a line break, in a new builder on every call.
            sb.AppendLine(StringTable.StringTable.GetString2(2639690));
            sb.AppendLine(StringTable.StringTable.GetString2(2639910));
            return sb;
        }

        /// <summary>
        /// EpClient4 API
        /// 获取服务器端JS接口
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no server-side script is supplied.
            return new StringBuilder();
        }

        /// <summary>
        /// EpClient API
        /// 获取CA客户端控件的项目名字
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No control name is supplied; the result is always empty.
            return "";
        }

        /// <summary>
        /// EpClient API
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed table string, the same for every call.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// EpClient API
        /// 获取设备系列号
        /// </summary>
        /// <returns>设备系列号</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {

                // Returns an empty string without querying the component.
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2640124) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {

                // Returns 0 for any pin, without calling the component.
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2640162) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2631068) + ex.StackTrace);
                return 2; // 1效验密码成功  0密码错误  2未知错误
            }

        }

        // 获取是否需要ROOT证书检测
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always false, so callers are told no root check is required.
            return false;
        }

        /// <summary>
        /// EpClient API
        /// 获取证书类型
        /// </summary>
        /// <returns>整数类型</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1; // 证书类型:1国标证书,2全球信任证书
        }

        /// <summary>
        /// EpClient API
        /// CA检测入口
        /// </summary>
        /// <returns>字符串类型，"IDOK"表示证书效验正常，其他返回信息则表示错误信息</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Returns the success string without inspecting any certificate, the same value
                // DataVerify returns for a valid signature.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary of three fixed key and value pairs from the table on each
            // call; the collection initializer uses Add, so two equal keys would throw
            // ArgumentException.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1424478) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1427138) }
            };
        }
    }
}
