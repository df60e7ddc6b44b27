/*
 * Wraps a COM certificate control and exposes it through the CommonCA interface; the control is
 * created by CLSID and every call to it is made late-bound through InvokeMember. CAInit creates
 * the control and registers the configured issuer list with it. CertInit then loads the control's
 * configured certificate into certContent, and the serial, validity, DN, signing and
 * key-encryption methods pass that value back to the control. caControl and certContent are shared
 * state, so CAInit and then CertInit must run before the certificate queries, and CAClose drops
 * the control. Other methods build client-side script text, return fixed capability values, or
 * verify signatures on the server, where the control is created on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.IO;
using System.Xml;
using CaContracts;
using NorvoBex;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace CertificateBridge40
{
    /// <summary>
    /// Holds one COM control instance per provider object; nothing here synchronizes access, so
    /// concurrent callers share caControl and certContent.
    /// </summary>
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM object; null until CAInit or DataVerifyOnServer creates it, and null
        /// again after CAClose. When it is null, a method that calls InvokeMember on it throws
        /// NullReferenceException inside its own try and gets logged.
        /// </summary>
        private object caControl;
        /// <summary>
        /// Set to "" by the constructor and filled by CertInit; passed as the certificate argument
        /// to ADSafeGetCertProperty and ADSafeSignMsg and returned as is by GetCertConext.
        /// </summary>
        private string certContent;
        /// <summary>
        /// Two empty strings set by the constructor and not changed anywhere in this class.
        /// </summary>
        private string[] progIds;


        /// <summary>
        /// 返回对应的CA厂商枚举
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed vendor value; no method in this class reads it.
            return 114;
        }

        /// <summary>
        /// 返回当前类对应CA的Issuer
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // Semicolon-separated issuer names; CheckCertIssuer and EpClientJS both split this on
            // ';', so an entry must not itself contain a semicolon.
            string issuers = ConfigurationManager.AppSettings["CanAnIssuer"];
            if (string.IsNullOrEmpty(issuers))
            {
                // Built-in list of two issuer names, used only when the setting is missing or
                // empty.
                issuers = "湖北省电子政务云证书授权;江西省数字证书认证中心";
            }
            return issuers;
        }

        /// <summary>
        /// 客户端初始化
        /// </summary>
        /// <param name="level">要求的算法等级</param>
        /// <returns>成功返回1,失败返回0</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int level)
        {
            try
            {
                // The COM class is located by a fixed CLSID; if it is not registered,
                // Activator.CreateInstance throws and the catch below returns 0.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("ec5835a1-abf8-4cbc-af78-b338552aee4c"));
                caControl = Activator.CreateInstance(typeFromCLSID);
                // Success needs both a created control and a non-empty result from the issuer
                // check; an empty check result returns 0 without logging.
                if (CheckCertIssuer())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Catches failures from creating the control and from CheckCertIssuer; the message
                // and stack trace are shown and 0 is returned.
                ShowLog("ActiveX控件加载失败,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Builds &lt;CERLIST&gt; with one
        /// &lt;CERT&gt;&lt;ID&gt;issuer&lt;/ID&gt;&lt;STATUS&gt;…&lt;/STATUS&gt;&lt;/CERT&gt; per
        /// configured issuer, encodes it, Base64s it and registers it with the control before
        /// asking it to check issuers. For "A;B" there are two CERT elements; for "A;" the trailing
        /// empty entry still yields a CERT with an empty ID. EpClientJS builds the same XML, so a
        /// change here must be mirrored there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckCertIssuer()
        {
            string[] issuers = GetIssuer().Split(';');
            XmlDocument issuerListDoc = new XmlDocument();
            XmlElement certListElement = issuerListDoc.CreateElement("CERLIST");
            issuerListDoc.AppendChild(certListElement);
            foreach (string issuer in issuers)
            {
                XmlElement certElement = issuerListDoc.CreateElement("CERT");
                certListElement.AppendChild(certElement);
                XmlElement idElement = issuerListDoc.CreateElement("ID");
                idElement.InnerText = issuer;
                certElement.AppendChild(idElement);
                XmlElement statusElement = issuerListDoc.CreateElement("STATUS");
                statusElement.InnerText = StringTable.StringTable.GetString2(69820);
                certElement.AppendChild(statusElement);
            }
            // The XML text becomes bytes in an encoding whose name comes from the string table, so
            // the Base64 payload depends on that table entry.
            byte[] issuerListBytes = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(issuerListDoc.InnerXml.ToString());
            string issuerListBase64 = Convert.ToBase64String(issuerListBytes, 0, issuerListBytes.Length);
            // The return value is discarded; if the control returns null, ToString throws and
            // CAInit's catch handles it.
            caControl.GetType().InvokeMember("ADSafeAddCheckItemList", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { issuerListBase64, 0 }).ToString();
            // The trust mode here is the literal "UNIT_IE", while DataVerifyOnServer takes it from
            // the CanAnOCX setting.
            caControl.GetType().InvokeMember("SetWtrust", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { "UNIT_IE" }).ToString();
            // Must follow the two calls above, because the check runs against the list and trust
            // mode just registered; any non-empty string counts as success.
            if (!string.IsNullOrEmpty(caControl.GetType().InvokeMember("CheckCertIssuerEx", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { StringTable.StringTable.GetString2(543686) }).ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取算法等级对应的控件ProgID
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that writes into the array
            // changes what later calls see.
            return progIds;
        }

        /// <summary>
        /// 释放控件资源
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only releases the reference; later calls fail into their catch blocks until CAInit
            // runs again, except DataVerifyOnServer, which recreates the control.
            caControl = null;
        }

        /// <summary>
        /// 初始化证书链
        /// </summary>
        /// <param name="level">算法等级</param>
        /// <param name="certContext">证书base64编码</param>
        /// <param name="protectPas">保护口令</param>
        /// <returns>0表示获取证书链失败</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int level, string certContext, string protectPas)
        {
            try
            {
                // The certificate comes from the control's own configuration, not from the
                // arguments; 1 means a non-empty certificate string was obtained.
                certContent = caControl.GetType().InvokeMember("ADSafeGetConfigCertificate", System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString();
                if (string.IsNullOrEmpty(certContent))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                // If the call throws, certContent keeps its previous value (initially "").
                ShowLog("证书初始化错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取当前用户证书的序列号
        /// </summary>
        /// <returns>注册失败或出错时返回空字符串</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Property selector 5 on the certificate loaded by CertInit; this class also uses
                // 4 for the end date and 1 for the DN.
                return caControl.GetType().InvokeMember("ADSafeGetCertProperty", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { certContent, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取当前证书的序列号错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书所属单位名
        /// </summary>
        /// <returns>注册失败或出错时返回空字符串</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // GetCertInformation returns '@'-separated fields; the field to return depends on
                // whether the selector-1 property contains "CN=" (compared upper-cased).
                string retStr = caControl.GetType().InvokeMember("GetCertInformation", System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString();
                if (string.IsNullOrEmpty(retStr))
                {
                    return "";
                }
                // Case trace: with info "a@b@c", a selector-1 value containing "cn=" returns "c",
                // and any other value returns "b". Too few fields throw IndexOutOfRangeException,
                // which the catch turns into "".
                if (caControl.GetType().InvokeMember("ADSafeGetCertProperty", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { certContent, 1 }).ToString().ToUpper().Contains("CN="))
                {
                    return retStr.Split('@')[2];
                }
                return retStr.Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog("获取当前证书所属单位名错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书持有者名
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                string certInfo = caControl.GetType().InvokeMember("GetCertInformation", System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString();
                // This picks the reverse of GetCertUnitName: field 1 when the queried value
                // contains "CN=", otherwise field 2. The member name invoked here comes from the
                // string table.
                if (caControl.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString()
                    .ToUpper()
                    .Contains("CN="))
                {
                    certInfo = certInfo.Split('@')[1];
                }
                else
                {
                    certInfo = certInfo.Split('@')[2];
                }
                if (!string.IsNullOrEmpty(certInfo))
                {
                    // Drops the first character. For example, "xName" becomes "Name", and a
                    // one-character field becomes "".
                    certInfo = certInfo.Substring(1, certInfo.Length - 1);
                }
                return certInfo;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书持有者名为错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书结束时间
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Selector 4 on the loaded certificate; the returned text is passed through
                // unformatted.
                return caControl.GetType().InvokeMember("ADSafeGetCertProperty", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { certContent, 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书结束时间错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书中指定项的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string attributeName)
        {
            try
            {
                // Selector 1, the same property GetCertUnitName tests for "CN="; the whole
                // property string is returned.
                return caControl.GetType().InvokeMember("ADSafeGetCertProperty", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { certContent, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书中指定项的值,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书(包括证书链)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns whatever CertInit stored, or "" if CertInit has not run or did not
                // succeed.
                return certContent;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书链错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="toBeSignData">待签名的数据(非base64格式)</param>
        /// <param name="alg">算法</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string toBeSignData, short alg)
        {
            try
            {
                // Arguments are the plain data, the certificate from CertInit, then the fixed
                // values 0 and 1; the control's result is returned as a string.
                return caControl.GetType().InvokeMember("ADSafeSignMsg", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[4] { toBeSignData, certContent, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                // The logged text includes the data that was being signed, after a string-table
                // label.
                ShowLog("签名方法出错,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace + StringTable.StringTable.GetString2(94638) + toBeSignData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名是否成功
        /// </summary>
        /// <param name="toBeSignedData">正文,非base64格式</param>
        /// <param name="signedValue">正文加签后的数据</param>
        /// <param name="signCertEncode">签名证书</param>
        /// <param name="alg">算法</param>
        /// <param name="hashalg">摘要</param>
        /// <param name="isbase64">是否是base64编码的证书</param>
        /// <param name="version">签名验证版本</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string toBeSignedData, string signedValue, string signCertEncode, short alg, string hashalg, short isbase64, short version)
        {
            try
            {
                // Convert.ToString turns a null result into "" instead of throwing. When the
                // control's result equals one string-table constant, a second constant is
                // returned; in every other case, including exceptions, the first constant is
                // returned.
                if (Convert.ToString(caControl.GetType().InvokeMember("CheckSignedMsgEx", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[4] { toBeSignedData, signCertEncode, signedValue, 0 })) == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // Logs the data, signature and certificate along with the error, separated by
                // string-table labels.
                ShowLog("本地验证签名出错,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace + StringTable.StringTable.GetString2(94760) + toBeSignedData + StringTable.StringTable.GetString2(94774) + signedValue + StringTable.StringTable.GetString2(94796) + signCertEncode);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 服务器验证签名是否成功
        /// </summary>
        /// <param name="toBeSignedData">正文,非base64格式</param>
        /// <param name="signedValue">正文加签后的数据</param>
        /// <param name="signCertEncode">签名证书</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string toBeSignedData, string signedValue, string signCertEncode)
        {
            try
            {
                // Creates the control lazily, so server verification works without CAInit; the new
                // instance stays in caControl for later calls.
                if (caControl == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("ec5835a1-abf8-4cbc-af78-b338552aee4c"));
                    caControl = Activator.CreateInstance(typeFromCLSID);
                }
                // CanAnOCX is the same setting that EpClientJS writes into client script; if it is
                // absent, null is passed to SetWtrust.
                string signCert = ConfigurationManager.AppSettings["CanAnOCX"];
                caControl.GetType().InvokeMember("SetWtrust", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { signCert });
                // The issuer check result is discarded; the call runs before each verification,
                // after the trust mode is set.
                caControl.GetType().InvokeMember("CheckCertIssuerEx", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { StringTable.StringTable.GetString2(543686) });
                object verifyResult = caControl.GetType().InvokeMember("CheckSignedMsgEx", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[4] { toBeSignedData, signCertEncode, signedValue, 0 });
                // Only a result equal to that string-table constant is returned as it is; an empty
                // or different result, or an exception, returns the other constant. A null result
                // makes ToString throw, which also ends in the catch.
                if (!string.IsNullOrEmpty(verifyResult.ToString()))
                {
                    if (verifyResult.ToString() == StringTable.StringTable.GetString2(69826))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one logs at error level through WriteLog rather
                // than ShowLog.
                WriteLog(CABase.LogLevel.Error, "签章验证（服务器）失败，原因:" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1201132) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Fetches the encryption certificate straight from the control; it does not depend
                // on certContent.
                return caControl.GetType().InvokeMember("ADSafeGetEncCertificate", System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密对称密钥
        /// </summary>
        /// <param name="symmStr">对称密钥</param>
        /// <param name="encrytCert">加密证书</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string symmStr, string encrytCert)
        {
            // Splits symmStr into 100-character chunks, encrypts each one separately, and joins
            // the results with '★'. For 250 characters, the loop takes [0,100) and [100,200) and
            // the remainder adds [200,250), giving 3 chunks. At exactly 200, the remainder is
            // empty and skipped. At 100 or fewer, a single chunk is used, even an empty one. A
            // null symmStr throws before any try.
            List<string> chunks = new List<string>();
            if (symmStr.Length > 100)
            {
                string chunk = "";
                int chunkIndex;
                for (chunkIndex = 0; chunkIndex < symmStr.Length / 100; chunkIndex++)
                {
                    chunk = symmStr.Substring(chunkIndex * 100, 100);
                    chunks.Add(chunk);
                }
                // After the loop, chunkIndex equals Length/100, so this takes the tail that starts
                // where the last full chunk ended.
                chunk = symmStr.Substring(chunkIndex * 100, symmStr.Length - chunkIndex * 100);
                if (!string.IsNullOrEmpty(chunk))
                {
                    chunks.Add(chunk);
                }
            }
            else
            {
                chunks.Add(symmStr);
            }
            // encrytCert is treated as a file path. If the file exists, its PEM text is the key
            // source; otherwise the control's own encryption certificate is used.
            if (File.Exists(encrytCert))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1210520));
                    // Strips certificate armor and CRLF pairs; public-key armor is stripped next,
                    // so either PEM kind is accepted. Lone LF characters are left in.
                    string certText = File.ReadAllText(encrytCert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                        .Replace("\r\n", "");
                    certText = certText.Replace("-----BEGIN PUBLIC KEY-----", "");
                    certText = certText.Replace("-----END PUBLIC KEY-----", "");
                    string encrypted = "";
                    foreach (string chunk in chunks)
                    {
                        // '★' is the separator that GetDecryptSK looks for first.
                        encrypted += caControl.GetType().InvokeMember("ADSafeSymmEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { chunk, certText, 0 }).ToString() + "★";
                    }
                    // Removes the separator that was appended after the last chunk.
                    encrypted = encrypted.TrimEnd('★');
                    return encrypted;
                }
                catch (Exception ex)
                {
                    ShowLog("加密密钥失败,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                    return "";
                }
            }
            try
            {
                ShowLog("开始进行加密密钥...");
                // Fallback path: the file did not exist, so the control's encryption certificate
                // replaces the argument.
                string encCert = caControl.GetType().InvokeMember("ADSafeGetEncCertificate", System.Reflection.BindingFlags.InvokeMethod, null, caControl, null).ToString();
                string encrypted = "";
                foreach (string chunk in chunks)
                {
                    encrypted += caControl.GetType().InvokeMember("ADSafeSymmEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { chunk, encCert, 0 }).ToString() + "★";
                }
                encrypted = encrypted.TrimEnd('★');
                return encrypted;
            }
            catch (Exception ex2)
            {
                ShowLog(StringTable.StringTable.GetString2(1210636) + ex2.Message + Environment.NewLine + "分析:" + ex2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="base64Str">对称密钥</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string base64Str)
        {
            try
            {
                string[] parts = null;
                // Accepts the '★' output of GetEncryptSK and otherwise splits on ';'. Input with
                // neither separator is decrypted as a single part.
                if (base64Str.Contains("★"))
                {
                    parts = base64Str.Split(new string[1] { "★" }, StringSplitOptions.None);
                }
                else
                {
                    parts = base64Str.Split(new string[1] { ";" }, StringSplitOptions.None);
                }
                string decrypted = "";
                for (int i = 0; i < parts.Length; i++)
                {
                    // Each part is decrypted on its own with mode 0, and the plain texts are
                    // concatenated in order, reversing the chunking in GetEncryptSK.
                    string decryptedPart = caControl.GetType().InvokeMember("ADSafeSymmDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { parts[i], 0 }).ToString();
                    // All or nothing: a single empty part result discards everything decrypted so
                    // far.
                    if (string.IsNullOrEmpty(decryptedPart))
                    {
                        return "";
                    }
                    decrypted += decryptedPart;
                }
                return decrypted;
            }
            catch (Exception ex)
            {
                ShowLog("解密密钥错误,原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取jscript代码
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Assembles client script line by line from string-table fragments, splicing in the
            // CanAnOCX value and the Base64 issuer list; the order of the AppendLine calls is the
            // order of lines in the script.
            StringBuilder script = new StringBuilder();
            string ocxSetting = ConfigurationManager.AppSettings["CanAnOCX"];
            // Issuer XML and encoding match CheckCertIssuer exactly, so the client registers the
            // same list as the server-side control.
            string[] issuers = GetIssuer().Split(';');
            XmlDocument issuerListDoc = new XmlDocument();
            XmlElement certListElement = issuerListDoc.CreateElement("CERLIST");
            issuerListDoc.AppendChild(certListElement);
            foreach (string issuer in issuers)
            {
                XmlElement certElement = issuerListDoc.CreateElement("CERT");
                certListElement.AppendChild(certElement);
                XmlElement idElement = issuerListDoc.CreateElement("ID");
                idElement.InnerText = issuer;
                certElement.AppendChild(idElement);
                XmlElement statusElement = issuerListDoc.CreateElement("STATUS");
                statusElement.InnerText = StringTable.StringTable.GetString2(69820);
                certElement.AppendChild(statusElement);
            }
            byte[] issuerListBytes = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(issuerListDoc.InnerXml.ToString());
            string issuerListBase64 = Convert.ToBase64String(issuerListBytes, 0, issuerListBytes.Length);
            script.AppendLine(StringTable.StringTable.GetString2(1210708));
            // The Base64 issuer list is placed between two fragments; the CanAnOCX value appears
            // here and again further down.
            script.AppendLine(StringTable.StringTable.GetString2(1109814) + ocxSetting + StringTable.StringTable.GetString2(1210750) + issuerListBase64 + StringTable.StringTable.GetString2(1210952));
            script.AppendLine(StringTable.StringTable.GetString2(1211152));
            script.AppendLine(StringTable.StringTable.GetString2(1211538));
            script.AppendLine(StringTable.StringTable.GetString2(1212254));
            script.AppendLine(StringTable.StringTable.GetString2(1032076));
            script.AppendLine(StringTable.StringTable.GetString2(1032424));
            script.AppendLine(StringTable.StringTable.GetString2(1212548));
            script.AppendLine(StringTable.StringTable.GetString2(1213010));
            script.AppendLine(StringTable.StringTable.GetString2(1213386) + ocxSetting + StringTable.StringTable.GetString2(1213556));
            script.AppendLine(StringTable.StringTable.GetString2(1213808));
            script.AppendLine(StringTable.StringTable.GetString2(1214266));
            script.AppendLine(StringTable.StringTable.GetString2(1214732));
            script.AppendLine(StringTable.StringTable.GetString2(1034834) + ocxSetting + StringTable.StringTable.GetString2(1215974));
            script.AppendLine(StringTable.StringTable.GetString2(1035426));
            script.AppendLine(StringTable.StringTable.GetString2(1216740));
            script.AppendLine(StringTable.StringTable.GetString2(1217024));
            script.AppendLine(StringTable.StringTable.GetString2(1217218));
            return script;
        }

        /// <summary>
        /// Returns an event-handler script block bound to LSFSinfoAddin1 whose only action is an
        /// alert message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<SCRIPT LANGUAGE=\"JavaScript\" EVENT=\"OnEvent(eventname,flag,errMsg)\" FOR=LSFSinfoAddin1>");
            html.AppendLine("        alert('请网网大厅代码改为EpClientOcx.js');");
            html.AppendLine("  </SCRIPT>");
            return html;
        }

        /// <summary>
        /// Returns an empty builder; callers receive no script from this provider.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Uses the same string-table entry that CheckCertIssuer and EpClientJS write into each
            // STATUS element.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 获取设备序列号
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Uses a separate COM class with slot 0 for the device serial; unlike the other
                // methods, the exception is logged and then thrown to the caller.
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取设备号失败，原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 验证PIN 码是否正确
        /// </summary>
        /// <returns>1:认证成功 0:认证失败  2:出现错误</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // Hosts the ActiveX wrapper on a new, never-shown Form. The BeginInit,
                // Controls.Add, EndInit order creates the underlying control before CheckUserPin
                // is called on it.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)axDocEdit).BeginInit();
                form.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)axDocEdit).EndInit();
                // The first argument is passed as the literal 28. Only a reply of 1 counts as
                // success, any other reply gives 0, and an exception gives 2.
                if (axDocEdit.CheckUserPin(28, pin, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("控件验证pin码出错，原因:" + ex.Message + Environment.NewLine + "分析:" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取证书类型 需要区分标准数字证书&amp;标准交易证书
        /// 标准交易证书时返回 1,试用证书返回2
        /// 标准数字证书返回 0。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed at 1, the value the summary gives for a standard trade certificate.
            return 1;
        }

        /// <summary>
        /// 获取页面返回值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps page keys to field names; the first pair comes from the string table, and the
            // other two name the signing and encryption certificate fields.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { "Certificate", "strSignCert" },
                { "EncCertificate", "strEncCert" }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // Fixed level; nothing in this class reads it.
            return 9;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Returns a fixed string-table constant, the same one the verification methods
                // return on their failure paths.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed value for every certificate this provider handles.
            return false;
        }

        /// <summary>
        /// Only the two fields are initialized; caControl stays null until CAInit or
        /// DataVerifyOnServer creates it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            certContent = "";
            progIds = new string[2] { "", "" };
        }
    }
}
