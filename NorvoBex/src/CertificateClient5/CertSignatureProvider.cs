using CaContracts;
using NorvoBex;
using Microsoft.Win32;
using PinDialogs;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

namespace CertificateClient5
{
    /// <summary>
    /// 飞天CA
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CertSignatureProvider
        : NorvoBex.CommonCA
    {
        #region 成员变量

        private string[] m_ProgIDs;

        private object m_SignInterface = null;

        private string g_UserPIN = "";

        private string g_ContName = StringTable.StringTable.GetString2(369336);

        private string g_EncContName = StringTable.StringTable.GetString2(369698);
        #endregion

        #region 静态成员

        /// <summary>
        /// 注册表中的KeySN的ext
        /// </summary>
        public static string RegistryKeyPath = StringTable.StringTable.GetString2(370302);
        #endregion

        public CertSignatureProvider()
        {
            m_ProgIDs = new string[] { "", "" };
        }

        #region 重载函数

        public override int CAType()
        {
            return 122;
        }

        public override string[] GetProgID()
        {
            return m_ProgIDs;
        }

        public override int CAInit(int type)
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840)));
                m_SignInterface = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(353916) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            m_SignInterface = null;
        }

        public override int CertInit(int bCaseSensitive, string rootCertURL, string crlURL)
        {
            try
            {
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_ContName });

                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
                if (
                    Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                     new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )
                    )
                    )
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354338) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                if (!Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                    new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" })))
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 2, "" }
                        ).ToString();

                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354372) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (!Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                    new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )
                    )
                    )
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 0, "" }
                        ).ToString().Split(',')[0].Split('=')[1].ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354414) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (!Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                     new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )
                    )
                    )
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 6, "" }
                        ).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354446) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string addDN)
        {
            try
            {
                if (!Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                     new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )
                    )
                    )
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 1, "" }
                        ).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354484) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (!Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                     new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )
                    )
                    )
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 8, "" }
                        ).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354522) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string Base64Data, short type)
        {
            m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
            try
            {
                if (
                   !m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                       new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                       ).ToString().Equals(StringTable.StringTable.GetString2(69826)))
                {
                    return "";
                }

                if (g_UserPIN != "")
                {
                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_UserPIN });
                }
                else
                {
                    g_UserPIN = ResolveDeviceKey();

                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_UserPIN });
                }

                string signval = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308828), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { "", Base64Data }
                    ).ToString();
                return signval;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354586) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + Base64Data);
                return "";
            }
        }

        public string ResolveDeviceKey()
        {
            try
            {
                if (g_UserPIN == "")
                {
                    var g = GetDeviceNum(); if (g == null)
                    {
                        return "";
                    }
                    var key = "";

                    if (File.Exists(System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                    {
                        key = ReadStoredDeviceKey(g);
                    }
                    if (key == "")
                    {
                        var f1 = new PinDialog();
                        f1.ShowDialog();
                        g_UserPIN = f1.GetUserPin();
                    }
                    else
                        g_UserPIN = key;
                }
                return g_UserPIN;

            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// 飞天方式读取个人口令
        /// </summary>
        /// <param name="KeySN"></param>
        public static string ReadStoredDeviceKey(string KeySN)
        {
            try
            {
                string encryptedKey = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, KeySN);
                if (encryptedKey != "")
                {
                    return ComFunction.Decrypt3DES(encryptedKey, KeySN.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// 获取KeySN的值
        /// </summary>
        /// <param name="preKey">父目录标志</param>
        /// <param name="regKey">注册表名称</param>
        /// <param name="KeyName">注册表中该值得Name</param>
        public static string ReadRegistryValue(RegistryKey preKey, string regKey, string KeyName)
        {
            string szItemVale = "";
            RegistryKey lm = preKey.OpenSubKey(regKey, true);
            if (lm != null)
            {
                try
                {
                    szItemVale = lm.GetValue(KeyName).ToString();
                }
                catch (Exception)
                { }
            }

            return szItemVale;
        }


        public override string DataVerify(string p7sign, string base64EncodeData, string cert, short signal0, string timestamp, short signal1, short signal2)
        {
            try
            {
                var result = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308880), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { cert, p7sign }
                    ).ToString();

                if (result == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                    return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354610) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + p7sign + StringTable.StringTable.GetString2(94774) + base64EncodeData + StringTable.StringTable.GetString2(94796) + cert);
                return "";
            }
        }

        public override string DataVerifyOnServer(string ServerSignTBS, string UserSignTBS, string cert)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>加密证书</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                object bCerttype = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                    new object[] { StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    );
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
                if (!Convert.ToBoolean(bCerttype))
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308618), 8, "" }
                        ).ToString();
                }
                return "";

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354634) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密获取会话密钥
        /// </summary>
        /// <param name="Data">本地产生的会话密钥  Hex格式字符串</param>
        /// <returns>Base64EncodeData：被加密后的数据</returns>
        public override string GetEncryptSK(string Data, string filename)
        {
            m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_EncContName });
            string Base64EncodeData;
            if (File.Exists(filename))
            {
                ShowLog(StringTable.StringTable.GetString2(354674));
                Base64EncodeData = File.ReadAllText(filename)
                    .Replace(StringTable.StringTable.GetString2(82702), "")
                   .Replace(StringTable.StringTable.GetString2(82760), "");
                Base64EncodeData = Base64EncodeData.Replace(StringTable.StringTable.GetString2(80340), "");
                Base64EncodeData = Base64EncodeData.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(354704), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { Base64EncodeData });
                    Base64EncodeData = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { "", Data }
                        ).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354738) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                    Base64EncodeData = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(354770));
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
                try
                {
                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                        );
                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
                    Base64EncodeData = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { "", Data }
                        ).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354800) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                    Base64EncodeData = "";
                }
            }
            return Base64EncodeData;
        }
        /// <summary>
        /// 解密会话密钥
        /// </summary>
        /// <param name="Base64EncodeData">Base64Data被加密后的数据</param>
        /// <returns>解密后的数据</returns>
        public override string GetDecryptSK(string Base64EncodeData)
        {
            try
            {
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_EncContName });
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });
                object bCerttype = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                   new object[] { StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                   );
                string pCertSignData = "";
                if (!Convert.ToBoolean(bCerttype))
                {
                    pCertSignData = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308618), 1, "" }
                        ).ToString();

                }
                else
                {
                    return "";
                }
                if (pCertSignData.ToString().IndexOf(StringTable.StringTable.GetString2(169840)) > 0)
                {
                    if (g_UserPIN == "")
                    {
                        g_UserPIN = ResolveDeviceKey();
                        if (g_UserPIN == "" || g_UserPIN == null)
                        {
                            PinDialog f = new PinDialog();
                            f.ShowDialog();
                            g_UserPIN = f.GetUserPin();
                        }
                    }
                    m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_UserPIN });
                }


                if (m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10426), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { Base64EncodeData }
                    ).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(309168), BindingFlags.InvokeMethod, null, m_SignInterface, null).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(354832) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回客户端js代码
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string newUrl = "";
            if (System.Web.HttpContext.Current != null)
            {
                newUrl = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }

            script.AppendLine(StringTable.StringTable.GetString2(354856));
            script.AppendLine(StringTable.StringTable.GetString2(354888));
            script.AppendLine(StringTable.StringTable.GetString2(355322));
            script.AppendLine(StringTable.StringTable.GetString2(356022));
            script.AppendLine(StringTable.StringTable.GetString2(357042));
            script.AppendLine(StringTable.StringTable.GetString2(357984));
            script.AppendLine(StringTable.StringTable.GetString2(358980));
            script.AppendLine(StringTable.StringTable.GetString2(359908));
            script.AppendLine(StringTable.StringTable.GetString2(97972));
            script.AppendLine(StringTable.StringTable.GetString2(360848));
            script.AppendLine(StringTable.StringTable.GetString2(361160));
            script.AppendLine(StringTable.StringTable.GetString2(361654));
            script.AppendLine(StringTable.StringTable.GetString2(362062) + newUrl + StringTable.StringTable.GetString2(362812));
            script.AppendLine(StringTable.StringTable.GetString2(312972));
            script.AppendLine(StringTable.StringTable.GetString2(363334));
            script.AppendLine(StringTable.StringTable.GetString2(364318) + newUrl + StringTable.StringTable.GetString2(365056));
            script.AppendLine(StringTable.StringTable.GetString2(365730));
            script.AppendLine(StringTable.StringTable.GetString2(366898));
            script.AppendLine(StringTable.StringTable.GetString2(367674));
            return script;
        }
        /// <summary>
        /// 返回插入网页的object代码【iwebsign使用】
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(368786));
            html.AppendLine(StringTable.StringTable.GetString2(369008));
            html.AppendLine(StringTable.StringTable.GetString2(104472));
            return html;
        }
        /// <summary>
        /// 返回Active控件的ID名称
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 取证书返回的类型
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        /// <summary>
        /// 返回插入网页的JS代码【js签章使用】
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }
        /// <summary>
        /// 验证个人口令是否正确
        /// </summary>
        /// <param name="pin">个人口令</param>
        /// <returns>1：正确，0：不正确 2:异常</returns>
        public override int CheckUserPin(string pin)
        {
            try
            {
                var axDocEdit = new AxIWEBOALib.AxDocEdit();

                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                frm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();

                var result = axDocEdit.CheckUserPin(6, pin, "");
                if (result == 1)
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
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(369230) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// 获取设备号
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal signaturePortal = null;
            try
            {
                signaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();

                signaturePortal.BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(signaturePortal);
                signaturePortal.EndInit();
                signaturePortal.WebShowInternalMsg(false);
                return signaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(369262) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(353946) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (signaturePortal != null)
                    signaturePortal.Dispose();
            }

        }

        /// <summary>
        /// 网盾先请求证书
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                if (m_SignInterface == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840)));
                    m_SignInterface = Activator.CreateInstance(t);
                }
                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { g_ContName });

                m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, m_SignInterface, new object[] { 1 });

                if (
                    (Convert.ToBoolean(m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, m_SignInterface,
                    new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "" }
                    )) == false))
                {
                    var r3 = m_SignInterface.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, m_SignInterface,
                        new object[] { StringTable.StringTable.GetString2(308536), 0, "" }
                        ).ToString();
                    if (r3.Contains(StringTable.StringTable.GetString2(369300)) || r3.Contains(StringTable.StringTable.GetString2(369318)))
                    {
                        return StringTable.StringTable.GetString2(11324);
                    }

                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// //0硬证书 1软证书
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        #endregion
    }
}
