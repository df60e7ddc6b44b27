/*
 * Adapts a COM component, created from a CLSID and driven only through late-bound InvokeMember
 * calls, to the NorvoBex.CommonCA contract, and uses two ActiveX controls for PIN checks and
 * device serial reads. The expected order is CAInit to create the component, then CertInit to run
 * the initialization call and cache certificate text in fields; most other methods then reuse
 * caComponent. CAClose drops the component and resets the cache, so the next CAInit and CertInit
 * start over. Every COM member name and most arguments come from StringTable.GetString2 lookups.
 * Most failures are logged and turned into an empty string or 0 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Reflection;
using AxIWEBOALib;
using AxOCXTOCHENLib;

using System.Media;
using NorvoBex;

using ThoughtWorks.QRCode.Codec;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using MessageBox = System.Windows.Forms.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CertificateAuthorityClient2
{
    using StringTable = global::StringTable.StringTable;
    /// <summary>
    /// Every method reads or writes the shared fields below without any locking, so overlapping
    /// calls on one instance share the same cached state.
    /// </summary>
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to two empty strings and returned by GetProgID; no other method
        /// here writes it.
        /// </summary>
        string[] progIds;
        /// <summary>
        /// Result of the component's initialization call. CertInit skips that call while it is true
        /// and returns 1 or 0 from it; CAInit and CAClose reset it, and SignData and CheckUserPin
        /// overwrite it with a fresh result.
        /// </summary>
        bool isInitialized;
        /// <summary>
        /// Cached result of member 94190. CertInit fetches it only while it is empty, so clearing
        /// it in CAInit or CAClose forces a refetch; GetEncryptSK and GetDecryptSK overwrite it.
        /// </summary>
        string signCertificate;
        /// <summary>
        /// Filled from member 94270 with selector entry 94652, first in CertInit and again on every
        /// DataVerify, where it is the second argument of the verify call.
        /// </summary>
        String certInfo;
        /// <summary>
        /// Filled from member 94850 with selector entry 94652 in CertInit and again in
        /// GetDecryptSK, which passes it to member 95170.
        /// </summary>
        String encryptCertInfo;
        /// <summary>
        /// Late-bound COM instance used by nearly every method. It is created in CAInit and
        /// CheckUserPin and set to null in CAClose; while null, each method that calls GetType on
        /// it throws inside its try and returns its fallback value.
        /// </summary>
        Object caComponent;

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // A fixed constant that involves no state or component call.
            return 180;
        }

        /// <summary>
        /// 返回签名服务的名称
        /// </summary>
        /// <returns>返回签名服务的名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that changes an element changes
            // what later calls return.
            return progIds;
        }

        /// <summary>
        /// 初始化ca驱动。返回值非1表示不能继续下去，给出提示
        /// </summary>
        /// <param name="caIndex">caIndex</param>
        /// <returns>非1表示不能继续下去，给出提示</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int caIndex)
        {
            try
            {
                // Resetting the flag and the cached certificate here means the next CertInit
                // reruns the initialization call and the certificate fetch, even after a repeated
                // CAInit.
                isInitialized = false;
                signCertificate = "";
                // A malformed GUID string or a class that cannot be created throws here, and the
                // catch returns 0; caComponent then keeps whatever value it had before.
                Type componentType = Type.GetTypeFromCLSID(new Guid(StringTable.GetString2(94008)));
                caComponent = Activator.CreateInstance(componentType);
                return 1;
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace. The 0 return tells the caller, per the
                // summary, not to continue.
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947748) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 释放锁，以便下次重新调用初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Until CAInit runs again, every method that calls into caComponent fails inside its
            // try and returns its fallback value.
            caComponent = null;
            isInitialized = false;
            signCertificate = "";
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int certIndex, string option, string extra)
        {
            try
            {
                // The initialization call and the certInfo read run only until one initialization
                // succeeds. A false result leaves the flag false, so the next CertInit retries
                // both.
                if (!isInitialized)
                {
                    // Convert.ToBoolean turns the COM return value into a bool. A value that
                    // cannot be converted throws, and CertInit then returns 0.
                    isInitialized = Convert.ToBoolean(caComponent.GetType().InvokeMember(StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }));
                    certInfo = caComponent.GetType().InvokeMember(StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94652) }).ToString();
                }

                // This check does not depend on the branch above: the certificate is fetched
                // whenever the cache is empty, even if initialization just returned false.
                if (string.IsNullOrEmpty(signCertificate))
                {
                    signCertificate = caComponent.GetType().InvokeMember(StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }).ToString();
                    encryptCertInfo = caComponent.GetType().InvokeMember(StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94652) }).ToString();
                }

                // Only isInitialized decides the result, so an empty certificate string still
                // gives 1 once initialization has succeeded.
                return isInitialized ? 1 : 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947808) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);

                return 0;
            }

        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>返回证书序列号，20位字符串，有可能前面会有空格，需去除</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Member 94270 takes a single selector argument. The other getters call it with
                // other selector entries: 94336, 94392, 94454 and 94510.
                Object value = caComponent.GetType().InvokeMember
                            (StringTable.GetString2(94270),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(81956) });
                // A null COM return makes ToString throw, which lands in the catch and gives an
                // empty string. A non-empty value is returned untrimmed, so the leading spaces the
                // summary mentions reach the caller.
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    return value.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947840) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书机构名称
        /// </summary>
        /// <returns>返回机构名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                Object value = caComponent.GetType().InvokeMember
                            (StringTable.GetString2(94270),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94336) });
                // When the value contains the marker from entry 81668, the text after the first
                // '@' and before any second '@' is returned; for example "a@b@c" gives "b". If the
                // marker is present but there is no '@', index 1 is out of range and the catch
                // returns an empty string.
                if (value.ToString().Contains(StringTable.GetString2(81668)))
                {
                    return value.ToString().Split('@')[1];
                }
                return value.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947876) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>返回证书有效期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                Object value = caComponent.GetType().InvokeMember
                            (StringTable.GetString2(94270),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94392) });
                // The component's value is returned unchanged. A null return throws in ToString
                // and gives an empty string.
                return value.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947914) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书的DN项信息
        /// </summary>
        /// <param name="dnItem">dnItem</param>
        /// <returns>返回证书DN项信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnItem)
        {
            try
            {
                // Uses selector 94454, the same one CheckUserPin uses to choose between its two
                // PIN-check modes.
                Object value = caComponent.GetType().InvokeMember
                        (StringTable.GetString2(94270),
                                    BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94454) });

                return value.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947954) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的执行范围
        /// </summary>
        /// <returns>返回证书的执行范围</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Selector 94510 is also passed by GetCertEncrypt, but to member 94850 instead of
                // 94270.
                Object value = caComponent.GetType().InvokeMember
                            (StringTable.GetString2(94270),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94510) });

                return value.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1947994) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 开始签名
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="mode">mode</param>
        /// <returns>如果失败，可以抛出异常，出错信息为异常的信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short mode)
        {
            try
            {
                // Initialization runs again before every signature and updates isInitialized. Its
                // result is not checked before the signing call that follows.
                isInitialized = Convert.ToBoolean(caComponent.GetType().InvokeMember(StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }));

                // Member 94574 receives the data, the fixed entry 94602 and true, and its result
                // is returned as a string.
                Object value = caComponent.GetType().InvokeMember
                            (StringTable.GetString2(94574),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { data, StringTable.GetString2(94602), true });
                return value.ToString();
            }
            catch (Exception ex)
            {
                // The log also records the input data after entry 94638, and the method returns an
                // empty string.
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1948036) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace + StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="certificate">certificate</param>
        /// <param name="signatureValue">signatureValue</param>
        /// <param name="flag1">flag1</param>
        /// <param name="extra">extra</param>
        /// <param name="flag2">flag2</param>
        /// <param name="flag3">flag3</param>
        /// <returns>验证成功返回1，其他返回签名服务器响应的信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string certificate, string signatureValue, short flag1, string extra, short flag2, short flag3)
        {
            try
            {
                // certInfo is read again before each verification, so the check uses the
                // component's current value rather than the one CertInit cached.
                certInfo = caComponent.GetType().InvokeMember(StringTable.GetString2(94270),
                                        BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94652) }).ToString();

                // A true result from member 94672 returns entry 11324; anything that converts to
                // false returns entry 69826.
                if (Convert.ToBoolean(caComponent.GetType().InvokeMember(StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, caComponent, new object[] { signatureValue, certInfo })))
                {
                    return StringTable.GetString2(11324);
                }
                return StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1948062) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace + StringTable.GetString2(94760) + data + StringTable.GetString2(94774) + certificate + StringTable.GetString2(94796) + signatureValue);
                // An exception gives the same entry as a failed check, so the return value alone
                // cannot tell the two apart.
                return StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// ca在服务器上的验章
        /// </summary>
        /// <param name="data">数据原文</param>
        /// <param name="SignatureValue">签章值</param>
        /// <param name="Signature_Certificate">签名证书</param>
        /// <returns>验证成功返回1，其他返回签名服务器响应的信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string SignatureValue, string Signature_Certificate)
        {
            // Returns the same entry that DataVerify uses for a failed check, without calling the
            // component.
            return StringTable.GetString2(69826);
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>返回加密证书内容</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Same member that CertInit uses for encryptCertInfo, but with selector 94510
                // instead of 94652. The result is returned without being cached.
                Object value = caComponent.GetType().InvokeMember(StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94510) });

                return value.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1948088) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对称秘钥加密
        /// </summary>
        /// <param name="keyData">密钥数据原文</param>
        /// <param name="certPath">加密证书文件路径</param>
        /// <returns>已加密的密钥数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string keyData, string certPath)
        {
            string result;
            // There are two paths. With an existing file at certPath, the certificate text comes
            // from that file; otherwise it comes from member 94190. Both paths end in the same
            // call to member 95022.
            if (File.Exists(certPath))
            {
                this.ShowLog(StringTable.GetString2(1948130));
                // File.ReadAllText runs outside the try, so an I/O error here reaches the caller
                // instead of becoming an empty string. Four string-table entries are removed from
                // the text before it is parsed and passed on.
                string certContent = File.ReadAllText(certPath).Replace(StringTable.GetString2(82702), "").Replace(StringTable.GetString2(82760), "");
                certContent = certContent.Replace(StringTable.GetString2(80340), "");
                certContent = certContent.Replace(StringTable.GetString2(80346), "");
                try
                {
                    // Import parses the UTF-8 bytes of the stripped text. Content it cannot parse
                    // throws, and the catch returns an empty string.
                    X509Certificate2 x509Certificate = new X509Certificate2();
                    byte[] certBytes = Encoding.UTF8.GetBytes(certContent);
                    x509Certificate.Import(certBytes);
                    string subject = x509Certificate.Subject;
                    string issuer;
                    // The subject test picks entry 94812 or 169840 as the second argument of
                    // member 94956. CheckUserPin tests entry 114344 the same way against a
                    // component value.
                    if (!subject.Contains(StringTable.GetString2(114344)))
                    {
                        issuer = StringTable.GetString2(94812);
                    }
                    else
                    {
                        issuer = StringTable.GetString2(169840);
                    }
                    // The result replaces signCertificate. Because the field is then non-empty, a
                    // later CertInit keeps this value instead of refetching it.
                    this.signCertificate = caComponent.GetType().InvokeMember(StringTable.GetString2(94956), BindingFlags.InvokeMethod, null, caComponent, new object[] { certContent, issuer }).ToString();
                    // keyData goes to member 95022 with the fixed entry 95072, and the string
                    // result becomes the method's return value.
                    result = caComponent.GetType().InvokeMember(StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, caComponent, new object[] { keyData, StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, StringTable.GetString2(1948162) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                // No file at certPath, or a null or empty path, leads here, since File.Exists
                // returns false for those.
                this.ShowLog(StringTable.GetString2(1948196));
                try
                {
                    // The certificate comes from the component rather than a file, and the same
                    // encrypt call follows.
                    this.signCertificate = caComponent.GetType().InvokeMember(StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }).ToString();
                    result = caComponent.GetType().InvokeMember(StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, caComponent, new object[] { keyData, StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex2)
                {
                    this.WriteLog(LogLevel.Error, StringTable.GetString2(1948228) + ex2.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// 对称秘钥解密
        /// </summary>
        /// <param name="keyData">密钥数据密文</param>
        /// <returns>秘钥解密的对应数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string keyData)
        {
            try
            {
                // Both certificate fields are refreshed on every call rather than taken from
                // CertInit's cache. encryptCertInfo is then passed with keyData to member 95170.
                signCertificate = caComponent.GetType().InvokeMember(StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }).ToString();
                encryptCertInfo = caComponent.GetType().InvokeMember(StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94652) }).ToString();
                return caComponent.GetType().InvokeMember(StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, caComponent, new object[] { keyData, encryptCertInfo }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1948262) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 电子印章系统调用接口JS代码
        /// </summary>
        /// <returns>返回字符数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the script text one line at a time from string-table entries. Only two lines
            // include configuration values.
            StringBuilder script = new StringBuilder();
            // AppSettings returns null for a missing key, and string concatenation treats null as
            // empty, so a missing key just leaves that value out of the line.
            string max_Device_num = ConfigurationManager.AppSettings[StringTable.GetString2(1948292)];
            string portname = ConfigurationManager.AppSettings[StringTable.GetString2(1948324)];
            script.AppendLine(StringTable.GetString2(1948356));
            script.AppendLine(StringTable.GetString2(396634));
            script.AppendLine(StringTable.GetString2(1948540));
            script.AppendLine(StringTable.GetString2(1948764));
            script.AppendLine(StringTable.GetString2(96216));
            script.AppendLine(StringTable.GetString2(1949014));
            script.AppendLine(StringTable.GetString2(1949582));
            script.AppendLine(StringTable.GetString2(97542));
            // The two values are joined with no separator; for example, a device count of "2" and
            // a port name of "x" give "2x" between the surrounding entries.
            script.AppendLine(StringTable.GetString2(349376) + max_Device_num + portname + StringTable.GetString2(1949978));
            script.AppendLine(StringTable.GetString2(98328));
            // Same pair of configuration values as above, placed between a different pair of
            // entries.
            script.AppendLine(StringTable.GetString2(1358264) + max_Device_num + portname + StringTable.GetString2(1950396));
            script.AppendLine(StringTable.GetString2(98936));
            script.AppendLine(StringTable.GetString2(99612));
            script.AppendLine(StringTable.GetString2(1950794));
            script.AppendLine(StringTable.GetString2(1951396));
            script.AppendLine(StringTable.GetString2(1951816));
            script.AppendLine(StringTable.GetString2(1952386));
            script.AppendLine(StringTable.GetString2(1953084));
            script.AppendLine(StringTable.GetString2(1953272));
            // A new builder is returned on each call, so callers can append to it freely.
            return script;

        }

        /// <summary>
        /// ca控件作为对象加入客户端的js代码
        /// </summary>
        /// <returns>ca控件作为对象的JS</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two fixed lines; nothing here depends on instance state or configuration.
            StringBuilder epClientObj = new StringBuilder();
            epClientObj.AppendLine(StringTable.GetString2(104042));
            epClientObj.AppendLine(StringTable.GetString2(235544));
            return epClientObj;
        }

        /// <summary>
        /// ca的axd插件的名字
        /// </summary>
        /// <returns>axd插件的名字</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No axd name is supplied; callers receive an empty string.
            return "";
        }


        /// <summary>
        /// 电子印章系统调用接口JS代码
        /// </summary>
        /// <returns>返回字符数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on each call.
            StringBuilder script = new StringBuilder();
            return script;

        }

        /// <summary>
        /// 证书在服务器端验证的类型
        /// </summary>
        /// <returns>证书在服务器端验证的类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed entry 69820, independent of any certificate or component state.
            return StringTable.GetString2(69820);
        }

        /// <summary>
        /// 检验用户口令
        /// </summary>
        /// <param name="yhkl">用户口令</param>
        /// <returns>口令有效则返回1，如果返回不是1，提示：请插入电子钥匙再试!</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string yhkl)
        {
            // The control and its host form are created inside the try and released in finally, so
            // they last only for this call.
            AxDocEdit axwo = null;
            Form frm = null;
            try
            {
                axwo = new AxDocEdit();
                frm = new Form();
                // The control is placed on a form that is never shown, between BeginInit and
                // EndInit, before any of its methods are called.
                axwo.BeginInit();
                frm.Controls.Add(axwo);
                axwo.EndInit();
                // A new COM instance replaces caComponent, so this call also changes the component
                // the other methods use. isInitialized is overwritten with the new initialization
                // result.
                Type caComponentType = Type.GetTypeFromCLSID(new Guid(StringTable.GetString2(94008)));
                caComponent = Activator.CreateInstance(caComponentType);
                isInitialized = Convert.ToBoolean(caComponent.GetType().InvokeMember(StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, caComponent, new object[] { "", "", "" }));

                // The PIN-check mode depends on whether the selector-94454 value contains entry
                // 114344: mode 4 with entry 104678 when it does, and mode 16 with entry 178462
                // when it does not.
                if (caComponent.GetType().InvokeMember(StringTable.GetString2(94270),
                                    BindingFlags.InvokeMethod, null, caComponent, new object[] { StringTable.GetString2(94454) }).ToString().Contains(StringTable.GetString2(114344)))
                {
                    if (axwo.CheckUserPin(4, yhkl, StringTable.GetString2(104678)) == 1)
                    {
                        return 1;
                    }

                }
                else
                {
                    if (axwo.CheckUserPin(16, yhkl, StringTable.GetString2(178462)) == 1)
                    {
                        return 1;
                    }
                }


                // 0 means the control did not return 1 for the PIN. 2, from the catch, means an
                // exception, so callers can tell a rejected PIN from a failure.
                return 0;
            }

            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1953938) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form is closed and the control disposed whether the check succeeded, failed
                // or threw.
                if (frm != null)
                    frm.Close();
                if (axwo != null)
                    axwo.Dispose();
            }
        }

        /// <summary>
        /// 获取设备号，如果返回空，则默认无设备号
        /// </summary>
        /// <returns>设备号字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOcxToChen oc = null;
            Form frm = null;
            try
            {
                // The control is hosted on an unshown form in the same way as in CheckUserPin
                // before the serial is read.
                oc = new AxOcxToChen();
                oc.BeginInit();
                frm = new Form();
                frm.Controls.Add(oc);
                oc.EndInit();
                // A null serial is turned into an empty string, which the summary treats as no
                // device number.
                string aft_shendeviceno = oc.ReadSerial(4);

                oc.Dispose();
                if (aft_shendeviceno == null)
                {
                    aft_shendeviceno = "";
                }
                return aft_shendeviceno;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1953972) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                // Unlike most methods here, the error is rethrown after logging. throw ex restarts
                // the stack trace at this line, while the logged text keeps the original trace.
                throw ex;
            }
            finally
            {
                if (frm != null)
                    frm.Close();
                if (oc != null)
                    oc.Dispose();
            }
        }


        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <returns>设备序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOcxToChen oc = null;
            try
            {
                oc = new AxOcxToChen();
                oc.BeginInit();
                Form frm = new Form();
                frm.Controls.Add(oc);
                oc.EndInit();
                // The license string is given to the control before the serial read; apart from
                // that, the read sequence matches GetDeviceNum.
                oc.XSAddAboutLicense(lic);
                string aft_shendeviceno = oc.ReadSerial(4);

                oc.Dispose();
                if (aft_shendeviceno == null)
                {
                    aft_shendeviceno = "";
                }

                // A null serial becomes an empty string, as in GetDeviceNum.
                return aft_shendeviceno;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(1953972) + ex.Message + Environment.NewLine + StringTable.GetString2(1947780) + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        ///  给前端判断是渲染核心包的证书还是渲染PDF核心包的证书
        /// </summary>
        /// <returns>  交由PDF核心包验章和ExE核心包验章的对应方式为：0-pdf类型，可沿用PDF核心包签章对应的验章api；1-exe类型，可沿用core包签章对应的验章api；2-sns类型，可沿用OFD核心包签章对应的验章api。 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed 1, which by the summary's mapping is the exe type.
            return 1;
        }

        /// <summary>
        ///  是否需要root证书
        /// </summary>
        /// <returns>返回true表示服务器端需要root证书，false表示不需要</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed false: by the summary, the server side does not need a root certificate for
            // this provider.
            return false;
        }

        /// <summary>
        ///  返回签名信息的名字集合
        /// </summary>
        /// <returns>返回签名信息的名字集合 Key 签名信息的编码，值为签名信息的中文名 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed code and name pairs from the string table. A new dictionary is built on
            // each call, so callers may change it.
            Dictionary<string, string> result = new Dictionary<string, string> {
            {StringTable.GetString2(122908),StringTable.GetString2(122920) },
            {StringTable.GetString2(122932),StringTable.GetString2(406488) },
            {StringTable.GetString2(125756),StringTable.GetString2(1954008) }
            };
            return result;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // certInfo and encryptCertInfo start as empty strings, so they are not null before
            // CertInit fills them.
            progIds = new string[] { "", "" };
            certInfo = "";
            encryptCertInfo = "";
        }
    }
}
