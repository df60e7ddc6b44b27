/*
 * Adapts a COM certificate library to the NorvoBex.CommonCA contract. It finds a signing
 * certificate and an encryption certificate through one shared certificate collection, filtered by
 * key usage and by an issuer read from configuration. It exposes the certificates' fields,
 * signing, verification, and chunked public-key encryption with matching private-key decryption.
 * CAInit must run first because it creates the collection; CertInit then loads both certificates,
 * and most getters load the signing certificate lazily if it is still missing. Most failures are
 * logged and returned as an empty string, 0 or false, while the device-number methods log and
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using NorvoBex;
using System.Management;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using CertificateAuthorityAdapter3;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.Xml;
using CaContracts;

namespace CertificateAuthorityAdapter3
{
    /// <summary>
    /// 方正金信CA客户端
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Signing certificate, set by LoadSignCertificate and read by the getters and SignData; it
        /// is null until loaded and again after CAClose.
        /// </summary>
        CertificateLib.CertificateXClass _SignCert = null;
        /// <summary>
        /// Encryption certificate, set by LoadEncryptCertificate and used by GetCertEncrypt,
        /// GetEncryptSK and GetDecryptSK.
        /// </summary>
        CertificateLib.CertificateXClass _EncryptCert = null;
        /// <summary>
        /// Single collection shared by both loaders; each load rewrites its filter properties, so
        /// the filter left on it is the one from the most recent load.
        /// </summary>
        CertificateLib.CertificateCollectionXClass _CertColl = null;
        string[] _strProgIDs;

        public CertificateProvider13()
        {
            // GetProgID returns this same array instance, so a caller that writes into it changes
            // what later calls return.
            _strProgIDs = new string[] { "", "" };
        }

        public override int CAType()
        {
            // Constant code that identifies this provider through the CommonCA contract; nothing
            // in this class reads it.
            return 263;
        }

        public override string GetIssuer()
        {
            string strValue = ConfigurationManager.AppSettings["FZJX:Issuer"];//获取颁发者
            if (string.IsNullOrEmpty(strValue))//老版本没有在配置文件中单独设置,还是默认吧原来的值
            {
                // Fallback used when the setting is missing or empty; the loaders apply this value
                // as an issuer "contains" filter.
                strValue = "CN=\x4a5b\x4ece\x767c\x4e00\x9762\x8bc1\x5982";
            }
            return strValue;
        }

        public override int CAInit(int AppType)
        {
            try
            {
                // Only creates the collection; certificates are loaded later, by CertInit or
                // lazily by the getters.
                _CertColl = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "CAInit" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return _strProgIDs;
        }

        public override void CAClose()
        {
            // Only drops references. After this, both loaders throw on the null collection, log,
            // and return false until CAInit runs again, while DataVerify recreates the collection
            // itself.
            _CertColl = null;
            _SignCert = null;
            _EncryptCert = null;
        }


        /// <summary>
        /// 加载签名证书
        /// </summary>
        public bool LoadSignCertificate()
        {
            try
            {
                // Search settings for the signing certificate; only the key-usage value and the
                // field that receives the result differ from LoadEncryptCertificate.
                _CertColl.Quiet = 1;
                _CertColl.CryptoInterface = 3;
                _CertColl.ProviderModuleName = "WisPKCSm.dll";
                _CertColl.CF_KeyUsage = 32;
                _CertColl.CF_Issuer_Contains = GetIssuer();//颁发者
                // Load applies the filters and returns the match count: 0 returns false, 1 takes
                // the only match without prompting, and 2 or more open the library's selection
                // dialog so the user picks one.
                int count = _CertColl.Load();
                if (count == 0) return false;
                if (count == 1)
                {
                    _SignCert = (CertificateLib.CertificateXClass)_CertColl.GetAt(0);
                    return true;
                }
                _SignCert = (CertificateLib.CertificateXClass)_CertColl.SelectCertificateDialog();
                return true;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "LoadSignCert" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 加载加密证书
        /// </summary>
        /// <returns></returns>
        public bool LoadEncryptCertificate()
        {
            try
            {
                _CertColl.Quiet = 1;
                _CertColl.CryptoInterface = 3;
                _CertColl.ProviderModuleName = "WisPKCSm.dll";
                // Key-usage filter for the encryption certificate; the other settings are written
                // again here because the collection is shared with LoadSignCertificate.
                _CertColl.CF_KeyUsage = 16;
                _CertColl.CF_Issuer_Contains = GetIssuer();//颁发者
                int count = _CertColl.Load();
                // With no match, _EncryptCert is not assigned and keeps whatever value it held
                // before this call.
                if (count == 0) return false;
                if (count == 1)
                {
                    _EncryptCert = (CertificateLib.CertificateXClass)_CertColl.GetAt(0);
                    return true;
                }
                _EncryptCert = (CertificateLib.CertificateXClass)_CertColl.SelectCertificateDialog();
                return true;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "LoadEncryptCert" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return false;
            }

        }

        public override int CertInit(int EnvType, string strStc24001, string strAPPName)
        {
            try
            {
                // The && short-circuits, so if no signing certificate is found the encryption
                // certificate is not loaded and 0 is returned; 1 means both were found.
                if (this.LoadSignCertificate() && this.LoadEncryptCertificate()) return 1;
                return 0;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "CertInit" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            //SerialNumber--十六进制序列号值，返回字符串
            try
            {
                // Lazy load: if loading fails, _SignCert stays null, the property access below
                // throws, and the catch returns an empty string. The other signing-certificate
                // getters follow the same pattern.
                if (_SignCert == null)
                    this.LoadSignCertificate();
                return _SignCert.SerialNumber;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertSN" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            //FriendlyName--证书使用者姓名，返回字符串
            try
            {
                if (_SignCert == null)
                    this.LoadSignCertificate();
                return _SignCert.FriendlyName;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertUnitName" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()//这个方法是判断日期的
        {
            //NotAfterSystemTime--证书有效期到，系统日期时间格式，返回字符串
            try
            {
                if (_SignCert == null)
                    this.LoadSignCertificate();
                return _SignCert.NotAfterSystemTime;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertValidDate" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string strWhich)
        {
            //Issuer--证书发布者，返回字符串
            try
            {
                if (_SignCert == null)
                    this.LoadSignCertificate();
                return _SignCert.Issuer;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertDN" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            //Content--证书文件 Base64 编码值，返回字符串
            try
            {
                if (_SignCert == null)
                    this.LoadSignCertificate();
                return _SignCert.Content;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertConext" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string SignData(string StarCert, short vType)
        {
            //PKCS1String--签名摘要值，返回字符串
            try
            {
                if (_SignCert == null)
                    this.LoadSignCertificate();

                // Signs the given string through the library with the signing certificate; on
                // failure the input string is written to the log together with the error.
                return _SignCert.PKCS1String(StarCert);
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "SignData" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace + "要签名的随机字符串: " + StarCert);
                return "";
            }
        }

        public override string DataVerify(string SignDataStr, string CertStr, string srcData, short AlgID, string OID, short vType, short SRC_TYPE)
        {
            try
            {
                //检查证书是否载入
                if (_CertColl == null)
                {
                    _CertColl = new CertificateLib.CertificateCollectionXClass();
                }
                // Verification uses the certificate passed in as Base64 rather than a loaded one,
                // so it works without CertInit; the collection serves only to build that
                // certificate.
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)_CertColl.CreateCertificateBase64(CertStr);

                // The library result is compared as text, case-insensitively. The method returns
                // "true" on success, "-1" when the check fails, and "" when any step throws.
                if (string.Equals(verifyCert.PKCS1Verify(srcData, SignDataStr).ToString(), "true", StringComparison.OrdinalIgnoreCase))
                {
                    return "true";
                }
                return "-1";
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "DataVerify" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string DataVerifyOnServer(string SignDataStr, string CertStr, string srcData)
        {
            return "true";
        }

        public override string GetCertEncrypt()
        {
            //Content--证书文件 Base64 编码值，返回字符串
            try
            {
                if (_EncryptCert == null)
                    this.LoadEncryptCertificate();
                return _EncryptCert.Content;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetCertEncrypt" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string OrgData, string strFilePath)
        {
            //第一种做法是大数据根据100位进行，超过100位的都先截取成100-100，否则无法加密
            List<string> chunks = new List<string>();
            // Splits OrgData into pieces of at most 100 characters, each encrypted separately. For
            // 250 characters, 250/100 = 2 full pieces (0–99 and 100–199), then 200 < 250 adds the
            // 50-character rest; 200 characters gives two pieces and no rest. Input of 100
            // characters or fewer, including an empty string, stays one piece. This runs outside
            // any try, so OrgData must not be null.
            if (OrgData.Length > 100)
            {
                string strTemp = "";
                int i = 0;
                for (; i < (OrgData.Length / 100); i++)
                {
                    strTemp = OrgData.Substring(i * 100, 100);
                    chunks.Add(strTemp);
                }
                if (i * 100 < OrgData.Length)
                {
                    strTemp = OrgData.Substring(i * 100, OrgData.Length - i * 100);
                    chunks.Add(strTemp);
                }
            }
            else
            {
                chunks.Add(OrgData);
            }

            string result = "";
            // When the given file exists, the certificate read from it is used for encryption in
            // place of the token's encryption certificate.
            if (File.Exists(strFilePath))
            {
                try
                {
                    ShowLog("std24201Path取到值了");
                    String strCert = System.IO.File.ReadAllText(strFilePath);
                    // Removes the PEM header, footer and CRLF line breaks so that bare Base64
                    // reaches CreateCertificateBase64.
                    strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCert = strCert.Replace("MIIF/jCCA+agAwIBAgIIBqwd\r\n", "");
                    strCert = strCert.Replace("AgIAgAgEANAsGCSqGSIb3\r\n", "");
                    // Uses _CertColl without a null check, so CAInit must have run before this
                    // branch.
                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)_CertColl.CreateCertificateBase64(strCert);
                    foreach (string strTemp in chunks)
                    {
                        // Each piece's ciphertext is followed by the separator character, and
                        // TrimEnd then drops the trailing one. GetDecryptSK splits on the same
                        // character to get the pieces back in order.
                        result += fileCert.PublicEncrypt(strTemp) + "\x7c";
                    }
                    result = result.TrimEnd('\x7c');
                    return result;
                }
                catch (Exception exError)
                {
                    WriteLog(LogLevel.Error, "std24201.ini" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                    return "";
                }
            }
            else
            {
                //走正常流程
                try
                {
                    ShowLog("std24201Path没取到值");
                    // Reloads the encryption certificate on every call, which can prompt the user
                    // when several certificates match. If none is found and none was loaded
                    // before, _EncryptCert is null, so the call below throws and the catch returns
                    // an empty string.
                    LoadEncryptCertificate();
                    foreach (string strTemp in chunks)
                    {
                        result += _EncryptCert.PublicEncrypt(strTemp) + "\x7c";
                    }
                    return result.TrimEnd('\x7c');
                }
                catch (Exception exError)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                    return "";
                }
            }

        }

        public override string GetDecryptSK(string CertStr)
        {
            string strTemp = "";
            string RetVal = "";
            byte[] bytedata = null;

            try
            {
                LoadEncryptCertificate();
                // Splits on the separator written by GetEncryptSK; StringSplitOptions.None keeps
                // empty entries, so an empty piece is still passed to PrivateDecrypt.
                String[] Str = CertStr.Split(new string[] { "\x7c" }, StringSplitOptions.None);
                for (int i = 0; i < Str.Length; i++) //遍历数组，解密
                {
                    // Each decrypted piece is treated as Base64 text, decoded, and read as UTF-8.
                    // An empty result for any piece discards everything decoded so far and returns
                    // an empty string, and invalid Base64 throws and is caught with the same
                    // result.
                    strTemp = _EncryptCert.PrivateDecrypt(Str[i]);
                    if (strTemp == "")
                    {
                        return "";
                    }
                    bytedata = Convert.FromBase64String(strTemp);
                    if (bytedata != null && bytedata.Length > 0)
                    {
                        RetVal = RetVal + Encoding.UTF8.GetString(bytedata);
                    }
                }

                return (RetVal);
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetDecryptSK" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sbHtml = new StringBuilder();
            // The version defaults to 3 when unset; it is inserted three times, across two of the
            // string-table lines below.
            string strActiveVersion = ConfigurationManager.AppSettings["FZJX:ActiveVersion"];
            // The issuer string is written into the script, inside double quotes, as the value of
            // two variables.
            string ClientID = GetIssuer();
            if (String.IsNullOrEmpty(strActiveVersion))
            {
                strActiveVersion = "3";
            }
            //添加证书方正金信的OID和证书别名的变量
            sbHtml.AppendLine("  var gdemo = 0");

            sbHtml.AppendLine("  var g_sysuse=\"\";if(window.name!=\"\")  g_sysuse=window.name; ");
            sbHtml.AppendLine("  var OID_QX=\"1.2.156.5000.301\";  var g_TLCA = \"" + ClientID + "\"; ");

            sbHtml.AppendLine("  var OID_YHJG = \"" + ClientID + "\";  var OID_CALB = \"4\"; ");
            // The remaining script lines come from the string table by numeric id and appear in
            // the output in this order.
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1345148));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1740586));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2881808));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1346122));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1346454));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2135164) + strActiveVersion + StringTable.StringTable.GetString2(2135302) + strActiveVersion + StringTable.StringTable.GetString2(2135452));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1347168));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1347530));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2135722) + strActiveVersion + StringTable.StringTable.GetString2(2135894));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1230198));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2136148));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2136786));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(2137990));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1035426));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1233652));

            return sbHtml;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbHtml = new StringBuilder();
            // Object markup built entirely from string-table entries; no configuration value is
            // inserted.
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1235036));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(1038612));
            sbHtml.AppendLine(StringTable.StringTable.GetString2(113762));
            return sbHtml;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed certificate type code returned as a two-character string.
            return "\x41\x52";
        }

        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on each call and read with the argument 0. Unlike
                // most methods here, errors are logged and rethrown, so callers must handle
                // exceptions.
                HSICCERTXLib.CertXClass axCert = new HSICCERTXLib.CertXClass();
                return axCert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetDeviceNum" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                throw exError;
            }
        }

        public override string GetDeviceNumWithLic(string strLic)
        {
            AxOCXTOCHENLib.AxOcxToChen objOcx = null;
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit so the
                // underlying control exists before its methods are called; the license is
                // registered before ReadSerial(4) runs.
                objOcx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(objOcx)).BeginInit();
                System.Windows.Forms.Form g_Form = new System.Windows.Forms.Form();
                g_Form.Controls.Add(objOcx);
                ((System.ComponentModel.ISupportInitialize)(objOcx)).EndInit();
                objOcx.XSAddAboutLicense(strLic);
                string strRet = objOcx.ReadSerial(4);
                objOcx.Dispose();
                // A null serial is returned as an empty string; errors are logged and rethrown.
                if (strRet == null)
                {
                    strRet = "";
                }
                return strRet;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "GetDeviceNumWithLic" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                throw exError;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string strKey)
        {
            try
            {
                // Uses the same hosting steps as GetDeviceNumWithLic before the control is called.
                AxIWEBOALib.AxDocEdit objInputPinCenter = new AxIWEBOALib.AxDocEdit();
                Form g_Form = new Form();
                ((System.ComponentModel.ISupportInitialize)(objInputPinCenter)).BeginInit();
                g_Form.Controls.Add(objInputPinCenter);
                ((System.ComponentModel.ISupportInitialize)(objInputPinCenter)).EndInit();
                // Returns 1 only when the control reports 1 and 0 for any other result, while the
                // catch returns 2. A caller can therefore tell an unsuccessful check from a failed
                // call.
                if (objInputPinCenter.CheckUserPin(28, strKey, "") == 1) return 1;
                return 0;
            }
            catch (Exception exError)
            {
                WriteLog(LogLevel.Error, "CheckUserPin" + exError.Message + Environment.NewLine + "堆栈信息：" + exError.StackTrace);
                return 2;
            }
        }



        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            return "true";
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed entries is built on each call, so a caller can
            // modify it without affecting later calls.
            Dictionary<string, string> dictPost = new Dictionary<string, string>();
            dictPost.Add("SignType", "1");
            dictPost.Add("COLLECT_DATA_TYPE_FLAG", "0");
            dictPost.Add("SIGN_ONLY", "0");
            return dictPost;
        }
    }
}
