/*
 * Adapts a COM certificate driver, created from a class id in CAInit, to the CommonCA contract by
 * calling its methods by name through reflection. CertInit must run after CAInit. It parses the
 * driver's user list into ClientID, which the certificate, signing, export and key-encryption
 * calls pass back to the driver. Serial number, validity and issuer are read by exporting the
 * signing certificate and asking the driver for one numbered info item, while the unit name comes
 * straight from the user-info call. Each driver call sits in a try block whose catch logs the
 * error and returns an empty string, "0" or 0. The client-script and PIN methods return fixed
 * values or empty builders.
 */
using System;
using System.Text;
using System.IO;

namespace NorvoBex.CQYBCA
{
    /// <summary>
    /// CQYBCA数字证书接口类。 
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CQYBCAImp : CommonCA
    {
        /// <summary>
        /// Holds the COM driver instance made in CAInit. Every other driver call reflects on it, so
        /// while it is null (before CAInit or after CAClose) those calls throw, and their catch
        /// blocks return the failure value.
        /// </summary>
        private object g_clsCQYBCA;
        /// <summary>
        /// Set by CertInit from the driver's user list; every later call passes it, so CertInit
        /// must succeed first.
        /// </summary>
        private string ClientID;

        /// <summary>
        /// 电子标书加密使用的证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            //--------------------证书极限特殊处理--------------------
            return "2";
        }
        /// <summary>
        /// GetProgID hands out this same array instance, not a copy, so a caller that changes an
        /// element changes it for this adapter too.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "SanitationSystemClient.EZCASanitationSystemClient.1" };

        /// <summary>
        /// 哪家CA
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed value, distinct from the 37 that DYCAImp returns.
            return 30;
        }
        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 初始化Ca驱动
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // The CAType argument is not used; the same single driver class is always created.
            try
            {
                //--------------------静态链接库获取对象的方式-----------------
                System.Type t1 = System.Type.GetTypeFromCLSID(new Guid("D538AA4C-73A8-4069-B466-DF2D71FDCDAF"));
                // GetTypeFromCLSID does not check registration, so an unregistered class shows up
                // as an exception from CreateInstance, and the catch turns that into 0.
                this.g_clsCQYBCA = Activator.CreateInstance(t1);
                // Success is 1 and failure is 0, matching DYCAImp.
                return 1;
            }
            catch (Exception em)
            {
                // A failed creation never reaches the assignment above, so g_clsCQYBCA keeps
                // whatever it held before; a failed re-init after an earlier success leaves the
                // old driver in place.
                WriteLog(CABase.LogLevel.Error, "CQYBCA驱动初始化异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭Ca驱动
        /// </summary>
        public override void CAClose()
        {
            // Only the driver reference is dropped, and ClientID is kept. After this, every driver
            // call throws inside its try and returns its failure value until CAInit runs again.
            g_clsCQYBCA = null;
        }

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <param name="CertType"></param>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType, szSignCert and szEncCert are not used; the certificate is chosen only from
            // the driver's user list.
            try
            {
                //--------------------静态链接库方式获取证书ID-----------------
                char[] charSeparator = new char[] { '|', '|' };
                // Called with no arguments. The result is handled as text holding one or more
                // entries joined by "&&&", each entry being fields separated by '|'.
                object strRetUserList = g_clsCQYBCA.GetType().InvokeMember("SOF_GetUserList",
                        System.Reflection.BindingFlags.InvokeMethod, null,
                        g_clsCQYBCA,
                        new object[] { });
                int Pos=strRetUserList.ToString().IndexOf("&&&");
                // This two-element array is always replaced by one of the Split results below
                // before it is read.
                string[] szCertUserList = new string[2];
                // Pos > 0 means "&&&" was found after the start; a list that begins with "&&&"
                // takes the single-entry branch.
                if (Pos > 0)
                {
                    //有重复用户
                    string[] temp = System.Text.RegularExpressions.Regex.Split(strRetUserList.ToString(), "&&&",
                       System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // Splitting on the char '|' turns each "||" separator into an empty field
                    // between values. For example, "a||b||c" gives a, "", b, "", c, so index 2
                    // below picks b.
                    szCertUserList = temp[0].Split(charSeparator);
                    // The loop stops one short of the end because each step compares entry i with
                    // entry i + 1. For example, A&&&B&&&B compares A with B, then B with B, and
                    // takes B.
                    for (int i = 0; i < temp.Length - 1; i++)
                    {
                        // The first entry equal to the one after it is used. If no neighbours
                        // match, the first entry is used.
                        if (temp[i] == temp[i + 1])
                        {
                            szCertUserList = temp[i].Split(charSeparator);
                            break;
                        }
                    }
                }
                else
                {
                    // A list with "&&&" only at position 0 is split here as a single entry, so the
                    // marker text stays inside the first field.
                    szCertUserList = strRetUserList.ToString().Split(charSeparator);
                }
                // Fewer than three fields throws IndexOutOfRange, which is caught and gives 0.
                ClientID = szCertUserList[2];
                // 1 only means a third field existed; an empty third field still sets ClientID to
                // "" and returns 1.
                return 1;
            }
            catch (Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书初始化异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                // On failure ClientID keeps its previous value, and later calls go on using it.
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The signing certificate is exported and then queried by numeric info code: 2 for
                // the serial number, 18 for validity and 32 for the issuer.
                object m_strRetUserCert = g_clsCQYBCA.GetType().InvokeMember("SOF_ExportUserCert",
                        System.Reflection.BindingFlags.InvokeMethod, null,
                        g_clsCQYBCA,
                        new object[] { ClientID });
                //--------------------证书序列号-----------------
                return g_clsCQYBCA.GetType().InvokeMember("SOF_GetCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null,
                        g_clsCQYBCA,
                        new object[] { m_strRetUserCert.ToString(), 2 }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取序列号异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                // Empty string is the failure value for every string getter in this class, so a
                // failed read looks the same to callers as an empty result.
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            // Unlike the other certificate getters, this one asks the driver directly by ClientID
            // with info code 1, without exporting the certificate first.
            try
            {
                //--------------------证书CN属性-----------------
                return g_clsCQYBCA.GetType().InvokeMember("SOF_GetUserInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null,
                        g_clsCQYBCA,
                        new object[] { ClientID,1 }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取单位名称异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // The certificate is exported again on each call; no earlier export is reused between
            // the getters.
            try
            {
                //--------------------证书有效期-----------------
                object m_strRetUserCert = g_clsCQYBCA.GetType().InvokeMember("SOF_ExportUserCert",
               System.Reflection.BindingFlags.InvokeMethod, null,
               g_clsCQYBCA,
               new object[] { ClientID });
                return g_clsCQYBCA.GetType().InvokeMember("SOF_GetCertInfo",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { m_strRetUserCert.ToString(), 18 }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取证书有效期异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 签名证书DN属性
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is not used. Every call returns the same info item, 32, whatever DN part was
            // asked for.
            try
            {
                //--------------------证书颁发者OU-----------------
                object m_strRetUserCert = g_clsCQYBCA.GetType().InvokeMember("SOF_ExportUserCert",
                System.Reflection.BindingFlags.InvokeMethod, null,
                g_clsCQYBCA,
                new object[] { ClientID });
                return g_clsCQYBCA.GetType().InvokeMember("SOF_GetCertInfo",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { m_strRetUserCert.ToString(), 32 }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取证书颁发者异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书数据
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // Returns the same exported text that GetCertSN, GetCertValidDate and GetCertDN pass
            // into SOF_GetCertInfo, so it fails in the same cases they do.
            try
            {
                //--------------------证书BASE64数据-----------------
                return g_clsCQYBCA.GetType().InvokeMember("SOF_ExportUserCert",
                System.Reflection.BindingFlags.InvokeMethod, null,
                g_clsCQYBCA,
                new object[] { ClientID }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取签名证书公钥异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // nDigest is not passed on. Only ClientID and the data reach the driver, so the digest
            // choice rests with the driver.
            try
            {
                //--------------------数据签名-----------------
                return g_clsCQYBCA.GetType().InvokeMember("SOF_SignData",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { ClientID, strData }).ToString();
            }
            catch (System.Exception em)
            {
                // The full text that was to be signed is appended to the log entry.
                WriteLog(CABase.LogLevel.Error, "CQYBCA签名异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace + "签名原文："
                       + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // nDigest, strAddress, intPort and intSerVerify are not used. The driver gets the
            // certificate first, then the original data, then the signature, which differs from
            // this method's parameter order.
            try
            {
                //--------------------验证签名-----------------
                if ((bool)g_clsCQYBCA.GetType().InvokeMember("SOF_VerifySignedData",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { strCer, strOrgData, StrDs }))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA验签异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace + "验签原文："
                       + strOrgData + "验签签名证书公钥："
                       + strCer + "验签签名值："
                       + StrDs);
                // Any exception, including a cast failure when the driver's result is not a bool,
                // gives the same "0" as a signature that does not verify.
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书数据
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Exports the exchange certificate, not the signing one that GetCertConext returns;
            // GetEncryptSK makes the same call on its key path.
            try
            {
                //--------------------读取加密证书-----------------
                return g_clsCQYBCA.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { ClientID }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA证书获取加密证书公钥异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Set only on the two success paths. Each catch returns directly, so the final return
            // always has a value.
            string strSK;
            // An existing file path selects the soft-certificate path. A missing file, an empty
            // path or null falls through to the key path, which relies on ClientID from CertInit.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tCQYBCA使用软证书加密");
                // PEM header and footer lines are stripped so only the base64 body, still with its
                // line breaks, goes to EncryptEnvelopedData.
                string strBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // The file is read before this try, so an unreadable file throws to the caller
                // instead of returning an empty string.
                try
                {
                    // The driver receives the data and the recipient certificate text, and the
                    // envelope comes back as a string.
                    strSK = g_clsCQYBCA.GetType().InvokeMember("EncryptEnvelopedData",
                       System.Reflection.BindingFlags.InvokeMethod, null,
                       g_clsCQYBCA,
                       new object[] { strData, strBase64 }).ToString();
                }
                catch (System.Exception em)
                {
                    WriteLog(CABase.LogLevel.Error, "CQYBCA证书公钥加密异常："
                           + em.Message + Environment.NewLine
                           + "CQYBCA错误堆栈为：" + em.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tCQYBCA使用CA锁加密");
                try
                {
                    // Without a soft certificate file, the exchange (encryption) certificate from
                    // the key is used as the envelope recipient.
                    object strRetCert = g_clsCQYBCA.GetType().InvokeMember("SOF_ExportExChangeUserCert",
              System.Reflection.BindingFlags.InvokeMethod, null,
              g_clsCQYBCA,
              new object[] { ClientID });
                    //--------------------数字信封加密-----------------   
                    strSK = g_clsCQYBCA.GetType().InvokeMember("EncryptEnvelopedData",
                       System.Reflection.BindingFlags.InvokeMethod, null,
                       g_clsCQYBCA,
                       new object[] { strData, strRetCert.ToString() }).ToString();

                }
                catch (System.Exception em)
                {
                    WriteLog(CABase.LogLevel.Error, "CQYBCA读Key加密异常："
                           + em.Message + Environment.NewLine
                           + "CQYBCA错误堆栈为：" + em.StackTrace);
                    return "";
                }
            }
            return strSK;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Only the envelope text is passed; no ClientID or certificate goes with it, so any
            // key choice is left to the driver.
            try
            {
                //--------------------解密数据-----------------
                return g_clsCQYBCA.GetType().InvokeMember("DecryptEnvelopedData",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 g_clsCQYBCA,
                 new object[] { strData }).ToString();
            }
            catch (System.Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "CQYBCA数据解密异常："
                       + em.Message + Environment.NewLine
                       + "CQYBCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 客户端加载script
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            //--------------------证书极限特殊处理--------------------
            StringBuilder JsInClient = new StringBuilder();
            // No client script, tags or PIN cache for this adapter; the empty builders are what
            // callers receive.
            return JsInClient;
        }

        /// <summary>
        /// 客户端加载js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            //--------------------证书极限特殊处理--------------------
            StringBuilder JsInClient = new StringBuilder();
            return JsInClient;
        }
        /// <summary>
        /// 客户端加载js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            //--------------------证书极限特殊处理--------------------
            StringBuilder JsInClient = new StringBuilder();
            // Empty, like the other two client-script builders, so no object tags are emitted for
            // this adapter.
            return JsInClient;
        }
        /// <summary>
        /// 检查PIN是否已被缓存
        /// </summary>
        /// <param name="strPwd">PIN码</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            //--------------------证书极限特殊处理--------------------
            return 2;
        }
        /// <summary>
        /// 获取锁类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            //--------------------证书极限特殊处理--------------------
            return 1;
        }
    }
}
