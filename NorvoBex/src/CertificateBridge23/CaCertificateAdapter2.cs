/*
 * Adapts one certificate provider to the NorvoBex.CommonCA contract by driving a COM object,
 * created from a CLSID held in the string table, whose methods are called by name through
 * late-bound reflection. CAInit creates that object and runs OpenCertStore, which configures it
 * and passes in a Base64-encoded XML issuer filter built from the semicolon-separated issuer list.
 * CertInit and the certificate getters then read the certificate text into m_strCertContext,
 * reloading it whenever it is empty, and hand it back to the object's GetCertInfo or SignData.
 * Server-side verification can recreate the object and can fall back to a second COM object. Other
 * members emit client script text, check a PIN through a hosted ActiveX control, and query device
 * state through CertXClass; many methods log failures and return an empty string, "false" or a
 * status code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;
using System.Xml;
using static NorvoBex.CABase;
using NorvoBex;
using HSICCERTXLib;

namespace CertificateBridge23
{
    internal class CaCertificateAdapter2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// 接口对象
        /// </summary>
        private object IAlvorio = null;
        /// <summary>
        /// Second COM object, created lazily in DataVerifyOnServer from a different string-table
        /// CLSID and then reused on later calls; it is used only for the VerifyPKCS7 fallback
        /// there.
        /// </summary>
        private object m_strSealXLObj = null;

        /// <summary>
        /// Cached certificate text returned by the object's GetCert. An empty value means it has
        /// not been loaded or the load failed, and every getter that reads it calls LoadCertContext
        /// again in that case. OpenCertStore resets it to empty.
        /// </summary>
        private string m_strCertContext = "";
        /// <summary>
        /// Cached encryption-certificate text filled by LoadEncryptCert and read by GetCertEncrypt.
        /// GetEncryptSK does not use this cache and asks the object directly.
        /// </summary>
        private string m_strEncCertContext = "";

        /// <summary>
        /// Holds a CertXClass instance only while GetDeviceNum or Repair4D2 runs, because each
        /// creates a new one and sets the field back to null in its finally block.
        /// </summary>
        private HSICCERTXLib.CertXClass pClass = null;
        /// <summary>
        /// Returned by GetProgID. Nothing in this class writes to it, so it keeps the two empty
        /// strings it starts with.
        /// </summary>
        private string[] Stype = new string[2] { "", "" };

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 104;
        }

        /// <summary>
        /// 获取数字证书CA证书颁发者信任列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The app-setting key and the fallback both come from the string table, and a missing
            // or empty setting uses the fallback. Callers split the result on ';'. For example,
            // "A;B" becomes two issuer entries in the XML filter.
            string strIssuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2131156)];
            if (string.IsNullOrEmpty(strIssuer))
                strIssuer = StringTable.StringTable.GetString2(3483192);
            return strIssuer;
        }

        /// <summary>
        /// 证书插件初始化
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int state)
        {
            try
            {
                // The COM object has to exist before OpenCertStore runs, because every call there
                // is made by reflection on IAlvorio. CAInit returns 1 only when creation succeeds
                // and OpenCertStore returns true. An exception during creation is logged and gives
                // 0.
                Type ThisType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                this.IAlvorio = System.Activator.CreateInstance(ThisType);//创建接口实例对象

                if (OpenCertStore())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3483132) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// This returns the Stype array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            //返回加载信息
            return Stype;
        }
        /// <summary>
        /// 关闭证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the object reference is dropped, and the cached certificate strings stay as
            // they are. DataVerifyOnServer is the only method here that recreates the object when
            // the reference is null.
            this.IAlvorio = null;
        }

        /// <summary>
        /// 初始化证书，选中证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int nCertNum, string strUnitName, string subject)
        {
            // The certificate text is reloaded on every CertInit, even when something is already
            // cached, so it reflects whatever the object currently holds. If the load fails the
            // cache is empty and the method returns 0.
            LoadCertContext();

            if (this.m_strCertContext == "")
                return 0;

            // The issuer check is skipped only when the setting is exactly "true". This is an
            // ordinal, case-sensitive comparison, so "True", "1" or a missing value keep the
            // check.
            string no_check_issuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3489478)];
            if (string.IsNullOrEmpty(no_check_issuer) || no_check_issuer != "true")
            {
                // Asks GetCertInfo for selector 8 of the cached certificate and compares the
                // result with a string-table value. If they are equal, CertInit returns 0.
                // Otherwise it falls through to return 1.
                bool bInvalidIssuer = this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 8 }).ToString() == StringTable.StringTable.GetString2(3498306);
                if (bInvalidIssuer)
                {
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// 读取数字证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenCertStore()
        {
            //打开证书，可以选择证书
            try
            {
                // The first call configures the object with a string-table argument and its result
                // is discarded. The ToString call still throws if the object returns null, and
                // that exception is caught below.
                this.IAlvorio.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { StringTable.StringTable.GetString2(550934) }).ToString();
                string[] str = GetIssuer().Split(new char[] { ';' });
                XmlDocument pXmlDoc = new XmlDocument();
                XmlElement pXmlElement = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028294));
                pXmlDoc.AppendChild(pXmlElement);
                // Builds one child element per issuer entry, holding that entry's text and a
                // second element with a fixed string-table value. For example, "X;Y" gives two
                // children. An empty issuer setting still gives one child with empty text, because
                // Split returns one element.
                for (int i = 0; i < str.Length; i++)
                {
                    XmlElement xml = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028322));
                    pXmlElement.AppendChild(xml);

                    XmlElement common = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028348));
                    common.InnerText = str[i];
                    xml.AppendChild(common);
                    XmlElement type = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028364));
                    type.InnerText = StringTable.StringTable.GetString2(69820);
                    xml.AppendChild(type);
                }
                // The XML is serialised through InnerXml, encoded with a code page named in the
                // string table, and then Base64-encoded, so it can be passed to the object as a
                // single string argument.
                byte[] bytes = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(pXmlDoc.InnerXml.ToString());
                string str1 = Convert.ToBase64String(bytes, 0, bytes.Length);

                // Hands the encoded issuer filter to the object with a second argument of 0. The
                // return value is not used.
                this.IAlvorio.GetType().InvokeMember(StringTable.StringTable.GetString2(1028392), System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { str1, 0 }).ToString();

                //枚举证书
                string legal = this.IAlvorio.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { StringTable.StringTable.GetString2(3484756) }).ToString();
                // Both caches are cleared after enumeration. The next CertInit or getter therefore
                // fetches certificate text from the object's current state instead of using stale
                // values.
                m_strCertContext = "";
                m_strEncCertContext = "";
                // The enumeration call's text decides the result: any non-empty string means true,
                // and an empty one means false.
                if (!string.IsNullOrEmpty(legal))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3484840) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// 调用插件加载证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCertContext()
        {
            try
            {

                // GetCert is called with no arguments. Any exception leaves the cache empty,
                // including a null return (which makes ToString throw) or a null IAlvorio, and is
                // not logged here.
                m_strCertContext = this.IAlvorio.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, null).ToString();
            }
            catch (Exception)
            {
                m_strCertContext = "";
            }
        }
        /// <summary>
        /// 调用插件加载加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadEncryptCert()
        {
            try
            {
                // Works like LoadCertContext but calls GetEncCert and fills the
                // encryption-certificate cache instead.
                m_strEncCertContext = this.IAlvorio.GetType().InvokeMember("GetEncCert", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, null).ToString();
            }
            catch (Exception)
            {
                m_strEncCertContext = "";
            }
        }
        /// <summary>
        /// SN
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The certificate is lazily reloaded. If that reload fails, the empty string is
                // still passed to GetCertInfo with selector 5, and the object's reply is returned
                // unchanged.
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();


                return this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498320) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书单位名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string strCertInfo;
            string strUnitName;
            try
            {
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();


                // Selector 2 gives the text the unit name is cut from. Selector 1 is upper-cased
                // and searched for a string-table marker, which decides which of the two parsing
                // branches is used.
                strCertInfo = this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 2 }).ToString();
                // When the marker is present, the unit name is the third '@'-separated field; for
                // example, "a@b@c@d" gives "c". Text with fewer than three fields throws
                // IndexOutOfRangeException, which the catch turns into "".
                if (this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 1 }).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                    strUnitName = strCertInfo.Split('@')[2];
                else
                {
                    //获取字符串中括号内容
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(3471350), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                    // The regex pattern comes from the string table, and only the first match is
                    // used. With no match, the whole selector-2 text goes on to the digit check
                    // below.
                    System.Text.RegularExpressions.MatchCollection match = reg.Matches(strCertInfo);
                    if (match.Count > 0)
                    {
                        // Drops the first three characters of the match and then cuts at the first
                        // comma. For example, a match "abcUnit,Rest" becomes "Unit". A match
                        // shorter than three characters throws and ends in the catch.
                        strCertInfo = match[0].Value.Substring(3, match[0].Value.Length - 3);
                        if (strCertInfo.Contains(","))
                        {
                            strCertInfo = strCertInfo.Substring(0, strCertInfo.IndexOf(','));
                        }
                    }
                    // Strips a trailing run of six digits. For example, "Unit123456" gives "Unit",
                    // while "Unit12345x" is kept whole.
                    if (IsLastSixDigits(strCertInfo))
                        strUnitName = strUnitName = strCertInfo.Substring(0, strCertInfo.Length - 6);
                    else
                        strUnitName = strCertInfo;
                }
            }
            catch (Exception ex)
            {
                // Any parsing or COM failure is logged and gives an empty unit name rather than an
                // exception.
                ShowLog(StringTable.StringTable.GetString2(3498356) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                strUnitName = "";
            }
            return strUnitName;



        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsLastSixDigits(string str_input)
        {
            // Requires more than six characters, so stripping the suffix always leaves at least
            // one character. For example, "123456" returns false.
            if (str_input.Length <= 6)
                return false;
            else
            {
                int ascii_code;
                string temp_SSNo = str_input.Substring(str_input.Length - 6);
                for (int i = 0; i < temp_SSNo.Length; i++)
                {
                    char item = temp_SSNo[i];
                    // Encoding.ASCII turns a non-ASCII character into '?' (63), which lies outside
                    // 48–57, so only the characters '0' through '9' count as digits.
                    ascii_code = Encoding.ASCII.GetBytes(item.ToString())[0];
                    if (ascii_code < 48 || ascii_code > 57)
                        return false;
                }
                return true;
            }

        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();


                // Returns GetCertInfo's reply for selector 4 exactly as the object formats it,
                // with no parsing. It returns "" after a logged failure.
                return this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498394) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书DN
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strPersonName)
        {
            try
            {
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();

                // Returns selector 1 of the cached certificate, which is the same text
                // GetCertUnitName searches for its marker.
                return this.IAlvorio.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { this.m_strCertContext, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498434) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书内容
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {

            try
            {
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();
                // Returns the cached text. After a failed reload this is "", because
                // LoadCertContext swallows its own exceptions.
                return m_strCertContext;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498474) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 数据签名函数
        /// </summary>
        /// <param name="signData"></param>
        /// <param name="nAlgType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string signData, short nAlgType)
        {
            try
            {
                if (string.IsNullOrEmpty(m_strCertContext))
                    LoadCertContext();

                string strCert = m_strCertContext;
                // Signs with the cached certificate text, passing the fixed arguments 0 and 1
                // after it. On failure the error log includes the input data, and the method
                // returns "".
                return this.IAlvorio.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { signData, strCert, 0, 1 }).ToString();
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(3498516) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + exp.StackTrace + StringTable.StringTable.GetString2(94638) + signData);
                return "";
            }

        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="signData"></param>
        /// <param name="oriData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string signData, string strCert, string oriData, short nType, string m_strSignatureTimeStamp, short nLen, short nAlgType)
        {
            try
            {
                // Convert.ToBoolean accepts a boolean, or the strings "True" and "False" in any
                // case. Any other string throws FormatException, which is logged and gives
                // "false". Results are the strings "true" and "false", not booleans.
                if (Convert.ToBoolean(this.IAlvorio.GetType().InvokeMember("VerifyData", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { signData, oriData, 0 })))
                {
                    return "true";
                }

                return "false";

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498542) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signData + StringTable.StringTable.GetString2(94774) + strCert + StringTable.StringTable.GetString2(94796) + oriData);
                return "false";
            }
        }

        /// <summary>
        /// 服务器端签名验证
        /// </summary>
        /// <param name="signData"></param>
        /// <param name="oriData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signData, string oriData, string cert)
        {
            try
            {
                if (this.IAlvorio == null)//局部变量线程不安全 需要重新创建调用对象
                {
                    Type ThisType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                    this.IAlvorio = System.Activator.CreateInstance(ThisType);//创建接口实例对象
                }



                // Reads the certificate setting and configures the object through the same call
                // OpenCertStore uses, then runs the same enumeration call. The results of both
                // calls are discarded.
                string strCenterCert = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3498568)];//证书中心运行证书
                this.IAlvorio.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { strCenterCert });


                this.IAlvorio.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { StringTable.StringTable.GetString2(3484756) });
                // A null reply makes ToString throw and ends in the catch. An empty reply returns
                // the string-table value for key 11324. A reply equal to the key-69826 value is
                // returned directly.
                object bflegal = this.IAlvorio.GetType().InvokeMember("VerfyMessageSign", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { signData, cert, oriData, 0 });
                if (!string.IsNullOrEmpty(bflegal.ToString()))
                {
                    if (bflegal.ToString() == StringTable.StringTable.GetString2(69826))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    // Only replies that are non-empty and not equal to the key-69826 value reach
                    // the fallback, which creates the second COM object on first use.
                    if (m_strSealXLObj == null)
                    {
                        Type ThisType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
                        m_strSealXLObj = System.Activator.CreateInstance(ThisType);//创建接口实例对象
                    }
                    object strtemp = m_strSealXLObj.GetType().InvokeMember("VerifyPKCS7", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, m_strSealXLObj, new object[] { signData, oriData, cert, (short)0, "", (short)0, (short)1 }).ToString();

                    // A fallback result equal to the key-11324 value is mapped to the key-69826
                    // value. Any other fallback result returns the key-11324 value.
                    if (strtemp != null && Convert.ToString(strtemp) == StringTable.StringTable.GetString2(11324))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }

                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }

            }
            catch (Exception ex)
            {
                // Unlike the client-side methods, this logs through WriteLog at error level. Every
                // failure returns the key-11324 value.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3498598) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTrustedIssuer(string signByte)
        {
            // The string's UTF-8 bytes are parsed as certificate data, and the issuer name is
            // upper-cased and searched for a string-table substring. There is no catch, so a parse
            // failure propagates to the caller.
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert1 = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(signByte));
            if (cert1.IssuerName.Name.ToUpper().Contains(StringTable.StringTable.GetString2(3498630)))
                return true;
            else return false;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate lazily and returns "" when that load fails.
                if (string.IsNullOrEmpty(m_strEncCertContext))
                    LoadEncryptCert();
                return m_strEncCertContext;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498646) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 给密钥加密
        /// </summary>
        /// <param name="m_str"></param>
        /// <param name="connstring"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string m_str, string connstring)
        {
            string m_strxx;
            // connstring is first treated as a file path. If the file exists, its text has five
            // string-table substrings removed before it is passed to EncryptMessage as the
            // certificate argument.
            if (File.Exists(connstring))  //做文件判断
            {
                ShowLog(StringTable.StringTable.GetString2(3498688));
                string strRead = File.ReadAllText(connstring);
                strRead = strRead.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                strRead = strRead.Replace(StringTable.StringTable.GetString2(80340), "");
                strRead = strRead.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {

                    m_strxx = this.IAlvorio.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { m_str, strRead, 0 }).ToString();

                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3498720) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                    m_strxx = "";
                }
            }
            else
            {
                // When no file exists at that path, the encryption certificate is fetched straight
                // from the object rather than from m_strEncCertContext. In this branch connstring
                // is not used further.
                ShowLog(StringTable.StringTable.GetString2(3498754));   //若配置文件为内容字符串即采用以下代码
                try
                {
                    string strEncCertContext = this.IAlvorio.GetType().InvokeMember("GetEncCert", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, null).ToString();
                    m_strxx = this.IAlvorio.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { m_str, strEncCertContext, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3498786) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                    m_strxx = "";
                }
            }
            // Both branches log any exception and return "" rather than throwing.
            return m_strxx;
        }
        /// <summary>
        /// 解密密钥
        /// </summary>
        /// <param name="m_str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string m_str)
        {
            try
            {
                // Passes the input and 0 to DecryptMessage and returns the reply. Any failure is
                // logged and gives "".
                return this.IAlvorio.GetType().InvokeMember("DecryptMessage", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, this.IAlvorio, new object[] { m_str, 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3498820) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// ActiveX相关的客户端JavaScript函数
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder strActiveXClientJS = new StringBuilder();
            // This setting key differs from the one CertInit reads, and an empty value falls back
            // to a string-table default.
            string no_check_issuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3484868)];
            if (string.IsNullOrEmpty(no_check_issuer))
                no_check_issuer = StringTable.StringTable.GetString2(3484904);

            // Builds the issuer filter with the same element keys, fixed value and code page as
            // OpenCertStore, so the client script receives the same Base64 form.
            string[] str = GetIssuer().Split(new char[] { ';' });//判断颁发机构
            XmlDocument pXmlDoc = new XmlDocument();
            XmlElement pXmlElement = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028294));//CertTypeList
            pXmlDoc.AppendChild(pXmlElement);
            byte[] arrayOfByte;
            for (int i = 0; i < str.Length; i++)
            {
                XmlElement xml = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028322));//CertType
                pXmlElement.AppendChild(xml);

                XmlElement common = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028348));//Common
                common.InnerText = str[i];
                xml.AppendChild(common);
                XmlElement type = pXmlDoc.CreateElement(StringTable.StringTable.GetString2(1028364));//Issuer
                type.InnerText = StringTable.StringTable.GetString2(69820);
                xml.AppendChild(type);
            }
            arrayOfByte = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(pXmlDoc.InnerXml.ToString());
            string issuer = System.Convert.ToBase64String(arrayOfByte, 0, arrayOfByte.Length);
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3482096));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3489404));

            string checkIssuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3489478)];//配置是否校验颁发者

            // This is the key CertInit reads. Here an empty value defaults to the key-69826
            // string, and the value is written into the script text.
            if (string.IsNullOrEmpty(checkIssuer))
                checkIssuer = StringTable.StringTable.GetString2(69826);
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3489510) + checkIssuer + StringTable.StringTable.GetString2(3489610));//正式环境 true 测试 fasle
            // Inserts no_check_issuer and the Base64 issuer filter into the script. The script
            // lines are appended in a fixed order, so inserting or moving lines changes the
            // emitted script.
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(544344) + no_check_issuer + StringTable.StringTable.GetString2(3489976) + issuer + StringTable.StringTable.GetString2(3498850));//自定义成true
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3490448));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3490934));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3491940));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3492228));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3492516));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3492932));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(1032424));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3493340));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3493822));
            // Interpolates no_check_issuer again, between two string-table fragments.
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(1534276) + no_check_issuer + StringTable.StringTable.GetString2(1229784));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3494300));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3494858));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3495560));
            // Third interpolation of no_check_issuer into the script.
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(1034834) + no_check_issuer + StringTable.StringTable.GetString2(3499110));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(1035426));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3496634));
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3497018));

            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3497170));//call函数
            strActiveXClientJS.AppendLine(StringTable.StringTable.GetString2(3497320));
            return strActiveXClientJS;
        }
        /// <summary>
        /// 证书js
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder strActiveXClientObj = new StringBuilder();
            // Emits a fixed sequence of string-table lines with no configuration-dependent parts.
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(122704));
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(113762));
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(1038612));
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(3498028));//自定义判断当前客户端
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(275910));
            strActiveXClientObj.AppendLine(StringTable.StringTable.GetString2(275464));
            return strActiveXClientObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            StringBuilder strBuilder = new StringBuilder();
            return strBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        #region 扩展接口3期

        /// <summary>
        /// 证书类型(版本号)
        /// </summary>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the same string-table value that OpenCertStore and EpClientJS use as the
            // fixed element text in the issuer XML.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 校验用户pin码
        /// </summary>
        /// <param name="pin">用户pin码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit m_DocEdit = null;
            Form m_Form = null;
            try
            {
                // The ActiveX control is placed in a Form that this method never displays, and it
                // is initialised between BeginInit and EndInit before its method is called.
                m_DocEdit = new AxIWEBOALib.AxDocEdit();
                m_Form = new Form();
                ((System.ComponentModel.ISupportInitialize)(m_DocEdit)).BeginInit();
                m_Form.Controls.Add(m_DocEdit);
                ((System.ComponentModel.ISupportInitialize)(m_DocEdit)).EndInit();
                // Tries selector 36 first and returns 1 if that succeeds. A result of 0 retries
                // with selector 28 and returns that result. Any other value is returned unchanged,
                // and an exception gives 2.
                int result = m_DocEdit.CheckUserPin(36, pin, "");
                if (result == 1)
                    return 1;
                else if (result == 0)
                    return m_DocEdit.CheckUserPin(28, pin, "");
                else return result;
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(3498232) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + exp.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block runs on every path, so the form is closed and the control
                // disposed after each PIN check.
                if (m_Form != null)
                    m_Form.Close();
                if (m_DocEdit != null)
                    m_DocEdit.Dispose();
            }
        }

        /// <summary>
        /// 获取设备编码信息以便人工注册设备
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                pClass = new CertXClass();
                // A new CertXClass is created on each call, and the device-serial query is made
                // with argument 0. An empty result returns "". Exceptions are logged and then
                // rethrown, unlike most methods here.
                string accId = pClass.Alvorio_GetDevSN(0).ToString();

                if (!string.IsNullOrEmpty(accId))
                    return accId;
                else
                    return "";

            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(3498266) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + exp.StackTrace);
                throw exp;
            }
            finally
            {
                pClass = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call with three fixed pairs. Dictionary.Add throws
            // on a duplicate key, so the three string-table keys have to be distinct.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            parameters.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1350574));
            parameters.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1353322));
            return parameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Repair4D2(int type)
        {
            try
            {
                // Any type other than 1 or 2 returns -1. An exception returns 1, which matches a
                // possible case-2 result.
                int result = -1;
                int res = -1;
                switch (type)
                {
                    //pkilib.lib
                    case 1:
                        // Starts a program located relative to the application's startup folder
                        // and blocks until it exits, then returns its exit code.
                        Process process = Process.Start(Application.StartupPath + StringTable.StringTable.GetString2(3499652), "");
                        //等待进程退出
                        process.WaitForExit();
                        result = process.ExitCode;
                        break;
                    //检查是否安装证书
                    case 2:
                        pClass = new CertXClass();
                        res = pClass.Alvorio_GetDevCertNum(0);
                        // A count of 2 is reported as 0, and other values pass through unchanged.
                        // For example, 1 returns 1 and 3 returns 3.
                        if (res == 2)
                            result = 0;
                        else
                            result = res;
                        break;
                }
                return result;
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(3499696) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3483164) + exp.StackTrace);
                return 1;
            }
            finally
            {
                pClass = null;
            }
        }
        #endregion

    }



}
