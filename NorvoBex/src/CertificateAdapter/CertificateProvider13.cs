/*
 * Adapts a COM signing component to the CommonCA contract. The component is created from a CLSID
 * and driven only through late-bound reflection calls, covering certificate lookup, attribute
 * reads, signing, verification, session-key encryption and decryption, and PIN checks. CAInit
 * creates the shared object otob. CertInit then asks it for the signing certificate ID (strSignID)
 * and a certificate string (certsn), and each attribute getter reuses certsn, refilling it through
 * CheckSN when it is empty. Signing and decryption first pass through DoLogin, which can show a
 * PIN dialog. Errors are logged through WriteLog and reported as 0 or an empty string; other
 * members return client script fragments and fixed settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using NorvoBex;
using CaContracts;
using PinDialogs;

namespace CertificateAdapter
{
    /// <summary>
    /// 电子认证接口实现类
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// 签名证书的证书唯一序列号，即连接证书库成功后查找具体证书对应的唯一ID
        /// </summary>
        string strSignID;
        /// <summary>
        /// 易柏签对象
        /// </summary>
        object otob;

        /// <summary>
        /// Result of the lookup call made with strSignID and selector 1. It is the key passed to
        /// every attribute read and is what GetCertConext returns; an empty value makes CheckSN
        /// fetch it again.
        /// </summary>
        string certsn;
        /// <summary>
        /// Two program identifiers read from the string table in the constructor and handed out by
        /// GetProgID.
        /// </summary>
        string[] tbr_id;

        /// <summary>
        /// Starts both IDs empty, so CheckSN treats the certificate as not yet fetched until
        /// CertInit or a getter fills it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            strSignID = "";
            certsn = "";
            tbr_id = new string[] { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(3162398) };
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code; it is not read from the COM component.
            return 235;
        }
        /// <summary>
        /// 证书控件的名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the array built in the constructor itself, not a copy, so a caller that
            // changes an element changes what later calls return.
            return tbr_id;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int nAuth)
        {
            try
            {
                // Resolves the COM class from a GUID in the string table and creates one instance;
                // this otob is used by every later call, so CAInit must succeed before CertInit or
                // any getter. If resolving or creating fails, the catch returns 0 and otob keeps
                // its previous value.
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3151174)));
                otob = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151250) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭开启的CA操作接口对象
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops the reference only. Each member that uses otob does so inside a try block, so
            // calls made after this end in the catch and return 0 or an empty string.
            otob = null;
        }
        /// <summary>
        /// 证书初始化接口
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int nAuth, string UserInfo, string ServerIP)
        {
            try
            {
                // This call takes no arguments and yields the signing certificate ID; a null
                // result throws on ToString and is caught below.
                strSignID = otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151310), BindingFlags.InvokeMethod, null, otob, null).ToString();
                // An empty ID means no certificate was found, so 0 is returned and certsn keeps
                // whatever value it had.
                if (string.IsNullOrEmpty(strSignID))
                {
                    return 0;
                }
                // Looks the certificate up by ID with selector 1; CheckSN repeats exactly this
                // call, so a change here must be mirrored there.
                certsn = otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, 1 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151360) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 检查是否有签名证书
        /// </summary>
        /// <param name="sn">要检查的证书的证书唯一序列号</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckSN(string sn)
        {
            // Every call site passes certsn, so this both tests and refills the field: a non-empty
            // value passes straight through, and an empty one repeats CertInit's lookup using the
            // current strSignID.
            if (string.IsNullOrEmpty(sn))//签名证书id为空，获取签名证书id
            {
                sn = otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, 1 }).ToString();
                // Stores the result even when it is empty, so the next getter tries the lookup
                // again instead of keeping a failed result.
                certsn = sn;
                if (!string.IsNullOrEmpty(sn))//是否获取到签名证书id
                {
                    return true;//获取签名证书id成功
                }
                else
                {
                    return false;//获取签名证书id失败
                }
            }
            else
            {
                return true;
            }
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
                // All attribute getters share this shape: make sure certsn is set, then call one
                // attribute-read member with certsn and a numeric selector. Only the selector
                // differs between GetCertSN, GetCertUnitName, GetCertValidDate and GetCertDN.
                if (CheckSN(certsn))//检查是否有签名证书
                {
                    // A null result from the component throws on ToString and is logged like any
                    // other failure, giving an empty string.
                    return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, otob, new Object[] { certsn, 2 }).ToString();
                }
                else
                {
                    return "";//获取签名证书失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151424) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (CheckSN(certsn))//检查是否有签名证书
                {
                    // Same read as GetCertSN, with selector 49 instead of 2.
                    return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, otob, new Object[] { certsn, 49 }).ToString();
                }
                else
                {
                    return "";//获取签名证书失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151460) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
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
                if (CheckSN(certsn))//检查是否有签名证书
                {
                    // Same read with selector 6; an empty string covers both a missing certificate
                    // and an error, so callers cannot tell them apart.
                    return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, otob, new Object[] { certsn, 6 }).ToString();
                }
                else
                {
                    return "";//获取签名证书失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151498) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN属性
        /// </summary>
        /// <param name="strDNKey">证书DN属性字段</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strDNKey)
        {
            try
            {
                if (CheckSN(certsn))//检查是否有签名证书
                {
                    // Same read with the fixed selector 33.
                    return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, otob, new Object[] { certsn, 33 }).ToString();
                }
                else
                {
                    return "";//获取签名证书失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (CheckSN(certsn))//检查是否有签名证书
                {
                    // Returns the cached lookup value itself; no further COM read is made.
                    return certsn;
                }
                else
                {
                    return "";//获取签名证书失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对字符串数据进行数字签名
        /// </summary>
        /// <param name="strSource">字符串数据</param>
        /// <param name="nFlag">加密值</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strSource, short nFlag)
        {
            try
            {
                // DoLogin runs before every signature, so the PIN dialog can appear here whenever
                // its first status call returns false. A cancelled or rejected PIN gives an empty
                // string.
                if (Convert.ToBoolean(DoLogin()))
                {
                    // Signs with strSignID rather than certsn, so only the ID set by CertInit is
                    // needed here; strSource is passed through unchanged.
                    return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151620), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, strSource }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Appends the source text to the log entry, so a failed call records the data that
                // was being signed.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151638) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + strSource);
                return "";
            }
        }


        /// <summary>
        /// Returns true straight away when the component's status call for strSignID converts to
        /// true. Otherwise it asks for a PIN in PinDialog and returns whether the component accepts
        /// that PIN. SignData and GetDecryptSK call it on every operation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoLogin()
        {
            // Convert.ToBoolean accepts a bool, a number or a "True"/"False" string from the COM
            // call; any other string throws, and the caller's catch handles it.
            if (Convert.ToBoolean(otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151664), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID })))
            {
                return true;
            }
            // Modal prompt; any result other than OK, such as closing the window, returns false
            // without calling the component.
            PinDialog sr = new PinDialog();
            if (sr.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            string usbkey_pin = sr.GetYBHPIN();
            // Checks the PIN against strSignID. Success is recognised only when the returned
            // string equals table entry 69826, the same value CheckUserPin tests for.
            if (otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151696), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, usbkey_pin }).ToString() == StringTable.StringTable.GetString2(69826))
            {
                return true;
            }
            else
            {
                // Reports the rejection in a message box; nothing retries, so the caller's
                // operation returns an empty string.
                MessageBox.Show(StringTable.StringTable.GetString2(3151732));
                return false;
            }
        }

        /// <summary>
        /// 验证签名数据
        /// </summary>
        /// <param name="strSource">签名原串</param>
        /// <param name="strSignData">签名数据</param>
        /// <param name="strCert">签名证书公钥</param>
        /// <param name="nSourceFlag">签名原串类型（1：字符串，2：文件路径）</param>
        /// <param name="strSignDetach">是否签名分离(字符串"1"：分离，字符串"0"：未分离)</param>
        /// <param name="nSignFlag">签名类型(2：BASE64签名值，1：二进制流签名值)</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strSource, string strSignData, string strCert, short nSourceFlag, string strSignDetach, short nSignFlag, short nVerifyType)
        {
            try
            {
                // Translates the component's answer: a result equal to entry 69826 returns entry
                // 11324, and any other result returns entry 69826.
                if (otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151758), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, strSource, strCert }).ToString() == StringTable.StringTable.GetString2(69826))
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
                // Logs source, signature and certificate together, so a failed verification can be
                // reproduced from the log.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151788) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strSource + StringTable.StringTable.GetString2(94774) + strSignData + StringTable.StringTable.GetString2(94796) + strCert);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// 在服务器端验证签名
        /// </summary>
        /// <param name="strSource">签名的原文</param>
        /// <param name="strSignData">签名的数据</param>
        /// <param name="strCert">签名的证书</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strSource, string strSignData, string strCert)
        {
            // Performs no check and always returns entry 69826, the same string DataVerify returns
            // for a non-matching result or an exception.
            return StringTable.StringTable.GetString2(69826);
        }
        /// <summary>
        /// 获取证书加密公钥(BASE64)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Same lookup member as CertInit, with selector 0 instead of 1. It reads strSignID
                // directly without CheckSN, so CertInit must have run first.
                return otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151814) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 使用证书公钥加密会话密钥
        /// </summary>
        /// <param name="strSessionKey">会话密钥</param>
        /// <param name="exportFilePath">证书公钥文件路径</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strSessionKey, string exportFilePath)
        {
            List<string> listStr = new List<string>();
            // Cuts the key into 200-character chunks that are encrypted one by one. For example,
            // 450 characters give chunks 0–199 and 200–399 from the loop and a 50-character tail
            // from Substring(400, 50); a key of 200 characters or fewer stays whole.
            if (strSessionKey.Length > 200)
            {
                string tempStr = "";
                for (int i = 0; i < strSessionKey.Length / 200; i++)
                {
                    tempStr = strSessionKey.Substring(i * 200, 200);
                    listStr.Add(tempStr);
                }
                // Adds a tail only when the length is not a multiple of 200. At 400 characters
                // 2*200 equals the length, so no empty chunk is added.
                if (strSessionKey.Length / 200 * 200 < strSessionKey.Length)
                {
                    tempStr = strSessionKey.Substring(strSessionKey.Length / 200 * 200, strSessionKey.Length - strSessionKey.Length / 200 * 200);
                    listStr.Add(tempStr);
                }
            }
            else
            {
                listStr.Add(strSessionKey);
            }
            string encryptValue = "";
            // Two encryption paths: with an existing certificate file, each chunk is encrypted
            // against that file's text; without one, against the certificate behind strSignID.
            if (File.Exists(exportFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(3151856));
                // Removes four table strings from the file text and passes the rest to the
                // component as its certificate argument.
                string tempCert = File.ReadAllText(exportFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                tempCert = tempCert.Replace(StringTable.StringTable.GetString2(80340), "");
                tempCert = tempCert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    foreach (string s in listStr)
                    {
                        // Each chunk's ciphertext is followed by the separator from entry 1210556.
                        // GetDecryptSK splits on the same entry, so both methods must keep using
                        // it.
                        encryptValue += otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3151888), BindingFlags.InvokeMethod, null, otob, new Object[] { s, tempCert }).ToString() + StringTable.StringTable.GetString2(1210556);
                    }
                    // TrimEnd removes trailing '★' characters from the joined text before it is
                    // returned.
                    return encryptValue.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3151932) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after both the return and the catch, and deletes a fixed file under
                    // Application.StartupPath; File.Delete does nothing if that file does not
                    // exist.
                    File.Delete(Application.StartupPath + StringTable.StringTable.GetString2(3151966));
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(3151986));
                try
                {
                    foreach (string s in listStr)
                    {
                        // Uses a different member than the file path does, passing strSignID, the
                        // chunk and 0. A failure on any chunk discards the chunks already done and
                        // returns an empty string.
                        encryptValue += otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3152018), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, s, 0 }).ToString() + StringTable.StringTable.GetString2(1210556);
                    }
                    return encryptValue.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3152058) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 使用证书私钥对加密的会话密钥进行解密
        /// </summary>
        /// <param name="strEnvelopeData">加密会话密钥，String类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strEnvelopeData)
        {
            String tempChar;
            String finalResult = "";
            try
            {
                // Decryption passes the same PIN gate as signing.
                if (Convert.ToBoolean(DoLogin()))
                {
                    // Splitting with StringSplitOptions.None keeps empty pieces, so an empty input
                    // or a trailing separator sends an empty string to the component.
                    foreach (string s in strEnvelopeData.Split(new string[] { StringTable.StringTable.GetString2(1210556) }, StringSplitOptions.None))
                    {
                        tempChar = otob.GetType().InvokeMember(StringTable.StringTable.GetString2(3152092), BindingFlags.InvokeMethod, null, otob, new Object[] { strSignID, s, 0 }).ToString();
                        // Plain text of each piece is appended in order, rebuilding the key that
                        // GetEncryptSK cut into 200-character chunks.
                        finalResult += tempChar;
                    }
                    return finalResult;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3152132) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取客户端组件JS函数体
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            string ApplicationPath = "";
            // Falls back to a fixed table value when the setting is missing or empty; catype is
            // then inserted into two of the script lines below.
            string catype = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3152162)];
            if (string.IsNullOrEmpty(catype))
            {
                catype = StringTable.StringTable.GetString2(3150540);
            }
            if (HttpContext.Current != null)
            {//工作流中，HttpContext.Current为null；
                // Builds the path used in the last script line from the application path, a table
                // fragment and the current millisecond, which is 0–999.
                ApplicationPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();//DateTime.Now.Millisecond变相清除缓存
            }
            // Script lines are appended in a fixed order, each ending in AppendLine's newline;
            // only catype and ApplicationPath change between calls.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(3152200));
            sb.AppendLine(StringTable.StringTable.GetString2(3152360));
            sb.AppendLine(StringTable.StringTable.GetString2(3152832));
            sb.AppendLine(StringTable.StringTable.GetString2(3153248));
            sb.AppendLine(StringTable.StringTable.GetString2(3153662));
            sb.AppendLine(StringTable.StringTable.GetString2(3153978));
            sb.AppendLine(StringTable.StringTable.GetString2(2213532) + catype + StringTable.StringTable.GetString2(3154292));
            sb.AppendLine(StringTable.StringTable.GetString2(3154720));
            sb.AppendLine(StringTable.StringTable.GetString2(3155112) + catype + StringTable.StringTable.GetString2(3155282));
            sb.AppendLine(StringTable.StringTable.GetString2(3155526));
            sb.AppendLine(StringTable.StringTable.GetString2(3155940));
            sb.AppendLine(StringTable.StringTable.GetString2(3156392));
            sb.AppendLine(StringTable.StringTable.GetString2(3156752));
            sb.AppendLine(StringTable.StringTable.GetString2(3157946));
            sb.AppendLine(StringTable.StringTable.GetString2(3158728));
            sb.AppendLine(StringTable.StringTable.GetString2(3158968));
            sb.AppendLine(StringTable.StringTable.GetString2(3159366) + ApplicationPath + StringTable.StringTable.GetString2(3159516));
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Returns two fixed table lines; unlike EpClientJS, nothing here depends on
            // configuration or the request.
            sb.AppendLine(StringTable.StringTable.GetString2(2010510));
            sb.AppendLine(StringTable.StringTable.GetString2(3159876));
            return sb;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed table string; the COM component is not consulted.
            return StringTable.StringTable.GetString2(69820);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Needs a current web request: HttpContext.Current is used directly, so outside a
            // request this throws instead of returning.
            string ApplicationPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(3160082));
            return sb;
        }


        /// <summary>
        /// 校验用户PIN码(1：正确，0：错误)
        /// </summary>
        /// <param name="strPin">用户PIN码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strPin)
        {
            try
            {
                // Creates a separate COM instance from the same CLSID as CAInit. The PIN can
                // therefore be checked without CAInit or CertInit, and otob and strSignID are left
                // untouched.
                object bj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3151174))));
                // Repeats CertInit's ID lookup on the new instance; if no ID comes back, the
                // result is 0.
                string str = bj.GetType().InvokeMember(StringTable.StringTable.GetString2(3151310), BindingFlags.InvokeMethod, null, bj, null).ToString();
                if (string.IsNullOrEmpty(str))//签名证书id
                {
                    return 0;
                }
                // Same PIN-check member and success string as DoLogin, but with the caller's PIN
                // and no dialog.
                if (bj.GetType().InvokeMember(StringTable.StringTable.GetString2(3151696), BindingFlags.InvokeMethod, null, bj, new Object[] { str, strPin }).ToString().Equals(StringTable.StringTable.GetString2(69826)))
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
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3160148) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string AboutLicense)
        {
            AxOCXTOCHENLib.AxOcxToChen dev_obj = null;
            try
            {
                // A new ActiveX control is created on every call and disposed in finally.
                dev_obj = new AxOCXTOCHENLib.AxOcxToChen();

                ((ISupportInitialize)dev_obj).BeginInit();
                // The control is placed in a new Form's Controls between BeginInit and EndInit, so
                // it has a parent before its methods are called; the form is never shown.
                Form temp = new Form();
                temp.Controls.Add(dev_obj);
                ((ISupportInitialize)dev_obj).EndInit();

                // Passes the caller's licence text first, then reads; a null or empty serial from
                // ReadSerial(4) becomes an empty string.
                dev_obj.XSAddAboutLicense(AboutLicense);//产商 license信息
                string strSN = dev_obj.ReadSerial(4);
                if (string.IsNullOrEmpty(strSN))
                {
                    return "";
                }
                else
                {
                    return strSN;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3160182) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3151282) + ex.StackTrace);
                return "";
            }
            finally
            {
                // The null check covers a failure in the control's constructor, where dev_obj was
                // never assigned.
                if (dev_obj != null) { dev_obj.Dispose(); }
            }
        }
        /// <summary>
        /// 0=文件,1=安装分发盘,2=硬件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs from the string table; a new dictionary is built on each
            // call.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            dic.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(3160222));
            dic.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(3162202));
            return dic;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsCheckOverdue()
        {
            // Constant answers: true here and false from NeedRootCheck, whatever the certificate's
            // state.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
