/*
 * Gives a host framework access to a USB-key certificate through the CertificateLib and
 * EpCertToolLib COM libraries, both for the desktop process and for a browser page. InitSignCer
 * and InitEncCer load the signing certificate (key usage 32) or the encryption certificate (key
 * usage 16), filtered by the issuer list from GetIssuer, and cache them in SignCer and EncCer. The
 * certificate getters, the chunked encryption in GetEncryptSK and the decryption in GetDecryptSK
 * all read those cached certificates. SignData, DataVerify and DataVerifyOnServer work through a
 * separately cached EpCertToolLib collection. EpClientJS and EpClientObj emit JavaScript and
 * object tags that repeat the same load, sign, verify and encrypt flows on the client. Most
 * failures are logged and turned into "", 0, "0" or false; the two device-number methods log and
 * then rethrow.
 */
using CertificateLib;
using EpCertToolLib;
using NMHTCAImp = CertificateClient14.CaCertificateProvider3;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.NMHTNEWCA
{
    /// <summary>
    /// One CommonCA implementation: callers reach it only through the overridden members, and the
    /// public Init* helpers are also called internally and lazily.
    /// </summary>
    class NMHTNEWCAImp : CommonCA
    {
        // 应用签名证书
        private CertificateLib.CertificateXClass SignCer { get; set; }
        // 应用加密证书
        private CertificateLib.CertificateXClass EncCer { get; set; }

        /// <summary>
        /// Shared by CAInit, which creates it, InitSignCer, which replaces it on every call,
        /// InitEncCer, which reuses it, and the soft-certificate branch of GetEncryptSK. All three
        /// of those consumers need it to be non-null.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// 证书DLL名称
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// CFCA老数据服务器验签
        /// </summary>
        private Object g_clsCFVerify;
        /// <summary>
        /// BJCA-Seccom4Net老数据服务器验签
        /// </summary>
        private Object oSeccom4Net;
        /// <summary>
        /// BJCA-Seccom老数据服务器验签
        /// </summary>
        private Object oSeccom;
        /// <summary>
        /// XLHTCA验签
        /// </summary>
        private Object XTXAPP;

        private NMHTCAImp nmhtcabase = new NMHTCAImp();

        public override int CAType()
        {
            return 382;
        }
        /// <summary>
        /// 获取 发行者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // A non-empty NMIssuer value in the application settings overrides the built-in list
            // completely; a missing key or an empty value falls back to it.
            string NMIssuer = ConfigurationManager.AppSettings["NMIssuer"];
            if (string.IsNullOrEmpty(NMIssuer))
            {
                // The fallback is a single string of distinguished names separated by "|". The
                // same text goes to CF_Issuer_Contains here and is also spliced into the generated
                // script.
                NMIssuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN, O=NMG CA, CN=NMG Certificate Authority Center|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, O=CQC, CN=CQC CA|C=CN, O=China Financial Certification Authority, CN=CFCA TEST OCA1|CN=InnerMongoliaCA, O=Inner Mongolia integrated digital certifcate card service Co. Ltd, L=Huhhot, S=Inner Mongolia, C=CN|C=CN, O=SCCA, OU=SCCA, CN=SCCA|C=CN, O=BJCA, OU=Public Trust CA, CN=Public Trust CA-2|C=CN, O=BJCA, OU=Public Trust CA, CN=Public Trust CA-1|C=CN, O=CPP, CN=CPPCA|C=CN, S=Guangdong, L=Shenzhen, O=ShenZhen Certificate Authority, OU=szca, CN=SZCA SM2 CA|C=CN, O=NMG CA, CN=NMG SM2 CA|C=CN, S=Ningxia, L=Yinchuan, O=CWCA, CN=NXCA|C=CN, O=UniTrust, CN=SHECA SM2";
            }
            // Because EpClientJS puts this value inside single-quoted JavaScript literals, a
            // configured value must not contain a single quote.
            return NMIssuer;
        }

        /// <summary>
        /// COM对象初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Creates only the collection object and loads no certificate. This gives InitEncCer a
            // collection to work on even if InitSignCer has not run yet. Returns 1 on success; on
            // failure it logs and returns 0.
            try
            {
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA驱动初始化异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取 COMObjectName
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Drops all three references. After this, the getters reload lazily through InitSignCer
        /// and InitEncCer. InitEncCer keeps failing until CAInit or InitSignCer creates a new
        /// collection.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>

        public bool InitSignCer()
        {
            try
            {
                // A fresh collection replaces the shared one on each call. Every filter property
                // is then set again, so nothing from an earlier InitEncCer call carries over.
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                CertificateCollectionX.Quiet = 1;  //0显示对话框 1不显示对话框 2对协议进行加密保护
                CertificateCollectionX.CryptoInterface = 3;  //0SKF 1oic 2CSP 3p11
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionX.CF_KeyUsage = 32;	//32签名证书 16加密证书
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                // The result of Load is treated as a match count. For example, 0 returns false and
                // leaves SignCer unchanged, 1 takes the only certificate, and 2 or more opens the
                // selection dialog.
                int intcout = CertificateCollectionX.Load();
                if (intcout == 0)
                {
                    return false;
                }
                else if (intcout == 1)
                {
                    SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                // Reached only when more than one certificate matched the usage and issuer
                // filters.
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns false, so callers see a failed
                // load rather than an exception.
                ShowLog("NMHTNEWCA证书初始化InitSignCer异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            // Reuses the existing CertificateCollectionX instead of creating one. If neither
            // CAInit nor InitSignCer has run, the property access throws and the method returns
            // false.
            try
            {
                CertificateCollectionX.Quiet = 1;  //0显示对话框 1不显示对话框 2对协议进行加密保护
                CertificateCollectionX.CryptoInterface = 3;  //0SKF 1oic 2CSP 3p11
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // The only setting that differs from InitSignCer is key usage 16 instead of 32.
                // The same Load count rule then selects the certificate.
                CertificateCollectionX.CF_KeyUsage = 16;	//32签名证书 16加密证书
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                int intcout = CertificateCollectionX.Load();
                if (intcout == 0)
                {
                    return false;
                }
                else if (intcout == 1)
                {
                    EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The signing certificate must load first, because InitSignCer creates the collection that
        /// InitEncCer reuses. If either step fails the result is 0, and 1 means both certificates
        /// are cached.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!InitSignCer())
                {
                    return 0;
                }
                if (!InitEncCer())
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书初始化异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer fails, SignCer stays null, reading the property
                // throws, and the catch turns that into "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The unit name reported to callers is the certificate's FriendlyName.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Reports the certificate's NotAfterSystemTime, its expiry, as the valid date.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the signing certificate's Issuer whatever value WhichDN has.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content of the signing certificate is the public certificate text that callers
                // store and later pass to DataVerify.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// SignCer2 and CertificateCollectionX2 serve only DataVerifyOnServer. EpSignCer and certX
        /// hold EpCertToolLib objects, which are kept apart from the CertificateLib objects above.
        /// </summary>
        private CertificateLib.CertificateXClass SignCer2;
        private EpCertToolLib.CertificateX EpSignCer;
        private EpCertToolLib.CertificateCollectionX certX;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX2;
        public override string SignData(string strData, short nDigest)
        {

            try
            {
                // certX is created once and shared with DataVerify and DataVerifyOnServer. Its
                // filter settings are rewritten on every call.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }

                certX.Quiet = 1;  //0显示对话框 1不显示对话框 2对协议进行加密保护
                certX.CryptoInterface = 3;  //0SKF 1oic 2CSP 3p11
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 32;	//32签名证书 16加密证书
                certX.CF_Issuer_Contains = GetIssuer();

                // Exactly one match takes that certificate. Any other count, zero included, opens
                // the selection dialog. Quiet is set on the chosen certificate as well as on the
                // collection.
                if (certX.Load() == 1)
                {
                    EpSignCer = certX.GetAt(0);
                    EpSignCer.Quiet = 1;
                }
                else
                {
                    EpSignCer = certX.SelectCertificateDialog();
                    EpSignCer.Quiet = 1;
                }
                // Signs strData with PKCS#1 using the key in the device and returns the signature
                // text. An empty string is returned only through the catch below.
                return EpSignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                // The log entry includes the original text, so a failed signature can be matched
                // to its input.
                ShowLog("NMHTNEWCA签名异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                //此接口使用时必须传入Base64编码格式的公钥证书
                EpCertToolLib.CertificateX m_CertificateX = certX.CreateCertificateBase64(strCer);
                // PKCS1Verify reports 0 on success. For example, a verifier result of 0 gives "1"
                // (verified), and any other value gives "0".
                if (m_CertificateX.PKCS1Verify(StrDs, strOrgData).ToString() != "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception, such as from a certificate string that is not Base64, is reported
                // as "0", the same as a failed check.
                return "0";
            }
        }

        /// <summary>
        /// Checks the signature twice, once with EpCertToolLib and once with CertificateLib, and
        /// returns "0" as soon as either verifier reports 0.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (null == certX) { certX = new EpCertToolLib.CertificateCollectionXClass(); }
                var certX2 = certX.CreateCertificateBase64(Cer);
                certX2.Quiet = 1;
                // The EpCertToolLib check drops the first six characters of Ds, while the
                // CertificateLib check below uses Ds whole. A Ds shorter than six characters makes
                // Substring throw, which lands in the catch block.
                if (certX2.PKCS1Verify(Ds.Substring(6), OrgDate).ToString() == "0")
                {
                    return "0";
                }
                if (CertificateCollectionX2 == null)
                {
                    // Created once and then reused for later calls. SignCer2 is overwritten with
                    // the certificate built from each call's Cer.
                    CertificateCollectionX2 = new CertificateLib.CertificateCollectionXClass();
                }
                SignCer2 = (CertificateLib.CertificateXClass)CertificateCollectionX2.CreateCertificateBase64(Cer);

                if (SignCer2.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }

                return "1";
            }
            catch (Exception ex)
            {
                // Besides logging, it shows a message box, so a failure here blocks the calling
                // thread until the box is closed.
                MessageBox.Show("NMHTNEWCA服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                WriteLog(LogLevel.Error, "NMHTNEWCA服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// CFCA老数据服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        private string DataVerifyOnServer_CFCA(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The COM object is created from its CLSID on first use and cached in the field.
                // InvokeMember calls it late-bound, so no interop type is needed.
                if (g_clsCFVerify == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                    g_clsCFVerify = Activator.CreateInstance(t);
                }

                // 验签
                object verifyResult = g_clsCFVerify.GetType().InvokeMember("DataVerify",  //调用的方法名称    
                       BindingFlags.InvokeMethod, //设定调用类型为“调用方法”    
                       null,       //设定绑定器为默认绑定器     
                       g_clsCFVerify,  //对象的引用     
                       new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 });

                // The string "1" from DataVerify is mapped to "0". A null result, any other value
                // or an exception gives "1".
                if (verifyResult != null)
                {
                    if (Convert.ToString(verifyResult) == "1")
                    {
                        return "0";
                    }
                }
                return "1";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NMHTNEWCA -- CFCA老数据服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA -- CFCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// BJCA-Seccom4Net老数据服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        private string DataVerifyOnServer_BJCA(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (oSeccom4Net == null)
                {
                    // Same lazy CLSID creation as the CFCA variant, cached in oSeccom4Net.
                    Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                    oSeccom4Net = Activator.CreateInstance(t);
                }

                // 验签
                object verifyResult = oSeccom4Net.GetType().InvokeMember("VerifySignedDataAndCert",  //调用的方法名称    
                       BindingFlags.InvokeMethod, //设定调用类型为“调用方法”    
                       null,       //设定绑定器为默认绑定器     
                       oSeccom4Net,  //对象的引用     
                       new object[] { Cer,OrgDate, Ds });

                if (verifyResult != null)
                {
                    // Here the COM result "0" is what maps to "0", the reverse of the CFCA
                    // helper's trigger value. Anything else gives "1".
                    if (verifyResult.ToString() == "0")
                    {
                        return "0";
                    }
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NMHTNEWCA -- BJCA老数据服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA -- BJCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// BJCA-Seccom老数据服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        private string DataVerifyOnServer_BJCAOld(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (oSeccom == null)
                {
                    // Lazily created late-bound object, cached in oSeccom.
                    Type t = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                    oSeccom = Activator.CreateInstance(t);
                }

                // 验签
                object verifyResult = oSeccom.GetType().InvokeMember("VerifySignedData",  //调用的方法名称    
                       BindingFlags.InvokeMethod, //设定调用类型为“调用方法”    
                       null,       //设定绑定器为默认绑定器     
                       oSeccom,  //对象的引用     
                       new object[] { Cer, OrgDate, Ds });
                if (verifyResult != null)
                {
                    string res = Convert.ToString(verifyResult);
                    // Like the CFCA helper, a result of "1" is reported as "0", and everything
                    // else, including null, as "1".
                    if (res == "1")
                    {
                        return "0";
                    }
                }
                return "1";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NMHTNEWCA -- BJHHHTCA老数据服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA -- BJHHHTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// XLHTCA服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        private string DataVerifyOnServer_XLHTCA(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (XTXAPP == null)
                {
                    // Lazily created late-bound object, cached in XTXAPP.
                    Type t = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = Activator.CreateInstance(t);
                }

                // 验签
                bool verifyResult = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData",  //调用的方法名称    
                       BindingFlags.InvokeMethod, //设定调用类型为“调用方法”    
                       null,       //设定绑定器为默认绑定器     
                       XTXAPP,  //对象的引用     
                       new object[] { Cer, OrgDate, Ds }));
                // The COM result is converted with Convert.ToBoolean. true gives "0" and false
                // gives "1". A result that cannot be converted throws, and the catch returns "1".
                if (verifyResult)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NMHTNEWCA -- XLHTCA老数据服务器验签异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA -- XLHTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. A failed load leaves EncCer null, and
                // the catch returns "".
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            List<String> lstSK = new List<string>();
            // Splits the input into 100-character pieces, each encrypted on its own. For example,
            // 250 characters give pieces of 100, 100 and 50; exactly 200 give two pieces and no
            // remainder; 100 or fewer stay as one piece.
            if (strData.Length > 100)
            {
                string lstSmall = "";
                int i = 0;
                for (; i < strData.Length / 100; i++)
                {
                    lstSmall = strData.Substring(i * 100, 100);
                    lstSK.Add(lstSmall);
                }
                // Adds the shorter final piece, if any is left after the whole 100-character
                // blocks.
                if (i * 100 < strData.Length)
                {
                    lstSmall = strData.Substring(i * 100, strData.Length - i * 100);
                    lstSK.Add(lstSmall);
                }
            }
            else
            {
                lstSK.Add(strData);
            }
            String rtn = "";
            // A file at strCertPath selects a certificate read from disk. Any other path,
            // including an empty one, uses the encryption certificate on the key.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    this.ShowLog("\tNMHTNEWCA使用软证书加密");
                    // Removes the PEM header, footer and all line breaks, so only the Base64 body
                    // reaches CreateCertificateBase64.
                    string myRetResult = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    myRetResult = myRetResult.Replace("\r", "");
                    myRetResult = myRetResult.Replace("\n", "");
                    // Uses the shared CertificateCollectionX, so CAInit or InitSignCer must have
                    // run before this branch.
                    CertificateLib.CertificateXClass fileCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(myRetResult);
                    foreach (var item in lstSK)
                    {
                        // Each piece's ciphertext is followed by "★". TrimEnd then removes the
                        // trailing one, leaving "c1★c2★c3", the format that GetDecryptSK and the
                        // generated Decrypt split apart.
                        rtn += fileCer.PublicEncrypt(item) + "★";
                    }
                    return rtn.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("NMHTNEWCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("\tNMHTNEWCA使用CA锁加密");
                    // Reloads the encryption certificate on every call instead of using a cached
                    // EncCer. If no certificate loads, EncCer may be null and the call ends in the
                    // catch with "".
                    InitEncCer();
                    foreach (var item in lstSK)
                    {
                        rtn += EncCer.PublicEncrypt(item) + "★";
                    }
                    return rtn.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("NMHTNEWCA读Key加密异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Reverses GetEncryptSK: each piece is decrypted with the private key and the UTF-8 texts
        /// are joined in order. Any failing piece makes the whole result "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            string backdata = "";
            byte[] bt = null;
            try
            {
                // Reloads the encryption certificate on each call, so the private key used is the
                // one currently on the key.
                InitEncCer();
                string[] dataspl = null;
                // "★" is the separator GetEncryptSK writes. Input without it is split on "_"
                // instead. An input with neither character is treated as one piece.
                if (strData.Contains("★"))
                {
                    dataspl = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                }
                else
                {
                    dataspl = strData.Split(new string[] { "_" }, StringSplitOptions.None);
                }
                foreach (var item in dataspl)
                {
                    // PrivateDecrypt is expected to return Base64. For example, ciphertext "c1★c2"
                    // becomes Base64 b1 and b2, each is decoded to UTF-8 text, and the texts are
                    // concatenated.
                    bt = Convert.FromBase64String(this.EncCer.PrivateDecrypt(item));
                    backdata += Encoding.UTF8.GetString(bt);
                }
                return backdata;
            }
            catch (Exception ex)
            {
                ShowLog("NMHTNEWCA数据解密异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 客户端脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that reuses this class's issuer list and key-usage values (32
            // for signing, 16 for encryption). The helper functions and EpCaObj.prototype methods
            // look up page objects with $$ by ids such as CertificateCollectionX and
            // EpCertificateCollectionX, which EpClientObj emits.
            StringBuilder strScript = new StringBuilder();
            //证书发行者名字
            string issue = GetIssuer();
            // Read from the NMLicenseKey application setting, with a built-in value when the
            // setting is missing or empty. It is spliced into QianZhangInfo, which passes it to
            // the NMAx control before reading the seal, unless it is empty or the text 'null'.
            string NMLicenseKey = ConfigurationManager.AppSettings["NMLicenseKey"];
            if (string.IsNullOrEmpty(NMLicenseKey))
            {
                NMLicenseKey = @"NM_LICENSE_KEY_PLACEHOLDER";
            }

            // These script globals hold the loaded certificates: SignCer and EncCer come from
            // CertificateCollectionX, and SignCer2 and EncCer2 come from EpCertificateCollectionX.
            // InitClientCert loads all four, and the getter methods assume it has already run.
            // Encrypt and Decrypt reload EncCer themselves.
            strScript.AppendLine("var SignCer=null; var EncCer=null;var SignCer2=null; var EncCer2=null;var Encrycrtx='';");
            //base64解密函数，解密一个字符串，传入解密后的字符串编码方式必须是UTF-8
            strScript.AppendLine(@"function decode64(input){ var keyStr = ""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";
                                 var output = '';
                                 var chr1, chr2, chr3 = '';
                                 var enc1, enc2, enc3, enc4 = '';
                                 var i = 0;

                                 if (input.length % 4 != 0) {
                                     return '';
                                 }
                                 var base64test = /[^A-Za-z0-9\+\/\=]/g;
                                 if (base64test.exec(input)) {
                                     return '';
                                 }
                                 do {
                                     enc1 = keyStr.indexOf(input.charAt(i++));
                                     enc2 = keyStr.indexOf(input.charAt(i++));
                                     enc3 = keyStr.indexOf(input.charAt(i++));
                                     enc4 = keyStr.indexOf(input.charAt(i++));
                                
                                     chr1 = (enc1 << 2) | (enc2 >> 4);
                                     chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);
                                     chr3 = ((enc3 & 3) << 6) | enc4;
                                
                                     output = output + String.fromCharCode(chr1);
                                
                                     if (enc3 != 64) {
                                         output += String.fromCharCode(chr2);
                                     }
                                     if (enc4 != 64) {
                                         output += String.fromCharCode(chr3);
                                     }
                                     chr1 = chr2 = chr3 = '';
                                     enc1 = enc2 = enc3 = enc4 = '';
                                 } while (i < input.length);
                                 return output;
                             }");

            //读取签名证书
            strScript.AppendLine(@"function InitSignCer()" +
            @"{ try{"+
           "$$('CertificateCollectionX').Quiet = 1;"+
           "$$('CertificateCollectionX').CryptoInterface = 3;" +
           "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
           "$$('CertificateCollectionX').CF_KeyUsage = '32';"+
           "$$('CertificateCollectionX').CF_Issuer_Contains = '" + issue + "';" +
            "var rtn = $$('CertificateCollectionX').Load();"+
           "if(rtn == 1){" +
           "SignCer = $$('CertificateCollectionX').GetAt(0);}"+
            "else{" +
           "SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}" +
            "catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");

            //读取加密证书
            strScript.AppendLine(@"function InitEncCer()" +
            @"{ try{" +
           "$$('CertificateCollectionX').Quiet = 1;" +
           "$$('CertificateCollectionX').CryptoInterface = 3;" +
           "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
           "$$('CertificateCollectionX').CF_KeyUsage = '16';" +
           "$$('CertificateCollectionX').CF_Issuer_Contains = '" + issue + "';" +
            "var rtn = $$('CertificateCollectionX').Load();" +
           "if(rtn == 1){" +
           "EncCer = $$('CertificateCollectionX').GetAt(0);}" +
            "else{" +
           "EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}" +
            "catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            //读取签名证书
            strScript.AppendLine(@"function InitSignCer2()" +
            @"{ try{" +
           "$$('EpCertificateCollectionX').Quiet = 1;" +
           "$$('EpCertificateCollectionX').CryptoInterface = 3;" +
           "$$('EpCertificateCollectionX').CF_KeyUsage = '32';" +
           "$$('EpCertificateCollectionX').CF_Issuer_Contains = '" + issue + "';" +
           "$$('EpCertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';"+
            "var rtn = $$('EpCertificateCollectionX').Load();" +
           "if(rtn == 1){" +
           "SignCer2 = $$('EpCertificateCollectionX').GetAt(0);}" +
            "else{" +
           "SignCer2 = $$('EpCertificateCollectionX').SelectCertificateDialog();}" +
           "if(SignCer2!=null)SignCer2.Quiet = 1;}" +
            "catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");

            //读取加密证书
            strScript.AppendLine(@"function InitEncCer2()" +
            @"{ try{" +
           "$$('EpCertificateCollectionX').Quiet = 1;" +
           "$$('EpCertificateCollectionX').CryptoInterface = 3;" +
           "$$('EpCertificateCollectionX').CF_KeyUsage = '16';" +
           "$$('EpCertificateCollectionX').CF_Issuer_Contains = '" + issue + "';" + 
           "$$('EpCertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
            "var rtn = $$('EpCertificateCollectionX').Load();" +
           "if(rtn == 1){" +
           "EncCer2 = $$('EpCertificateCollectionX').GetAt(0);}" +
            "else{" +
           "EncCer2 = $$('EpCertificateCollectionX').SelectCertificateDialog();}" +
           "if(EncCer2!=null)EncCer2.Quiet = 1;}" +
            "catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            //合法性校验
            strScript.AppendLine(@"function IsValidSk(str) {
                  var reg='/^[a-zA-Z0-9+/=]+$/';
                  if(!eval(reg).test(str)){
                    return '';
                  }
                  return str;
                  }");

            //初始化客户端证书
            strScript.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { " +
                @"try{" +
                @"InitSignCer();" +
                @"InitEncCer();" +
                @"InitSignCer2();" +
                @"InitEncCer2();" +
                @" return true;" +
                @"}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //签名证书序列号
            strScript.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () { " +
                @"try{" +
                @"var rtn = SignCer.SerialNumber;" +
                @"$$('[PID]SN').value=rtn;" +
                 "return rtn;" +
                 @"}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //签名证书CN
            strScript.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () { " +
                @"try{" +
                @"var rtn = SignCer.FriendlyName;" +
                @"$$('[PID]CN').value=rtn;" +
                 "return rtn;" +
                 @"}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //读取签名证书
            strScript.AppendLine(@"EpCaObj.prototype.SignCert = function () { " +
                @"try{" +
                @"var rtn = SignCer.Content;" +
                @" $$('[PID]PublicKey').value=rtn;"+
                "return rtn;" +
                 @"}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            //读取加密证书
            strScript.AppendLine(@"EpCaObj.prototype.EncCert = function () { " +
                @"try{" +
                @"var rtn = EncCer.Content;" +
                @"$$('[PID]EPublicKey').value=rtn;"+
                "return rtn;" +
                 @"}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //读取硬件介质号
            strScript.AppendLine(@"EpCaObj.prototype.DeviceNum = function () { " +
                @"try{" +
                @"var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);" +
                @"$$('[PID]DeviceNum').value=rtn;"+
                "return rtn;" +
                 @"}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //读取证书密钥标识符
            strScript.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () { " +
                @"try{" +
                @"var rtn = EncCer.CertSubjectKeyID;" +
                 @"$$('[PID]CK').value=rtn;" +
                 "return rtn;" +
                 @"}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //签名证书有效期
            strScript.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () { " +
                @"try{" +
                @"var rtn = SignCer.NotAfterSystemTime;" +
                @"$$('[PID]YXQ').value=rtn;" +
                "return rtn;" +
                 @"}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //读取签章信息
            strScript.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function (xh) {" +
            @"try{" +
            "var licensekey = '" + NMLicenseKey + "';" +
            @"if(licensekey!='null' && licensekey!=''){ $$('NMAx').XSAddAboutLicense(licensekey);}" +
            @"var rtn = $$('NMAx').ReadSealInfo();" +
            @"$$('[PID]QZ').value=rtn;" +
            @"return rtn;" +
            @"}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //签名方法
            strScript.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) { " +
                @"try{" +
                @"$$('[PID]OrgData').value=OrgData;" +
                @"var rtn = SignCer2.PKCS1String(OrgData);" +
                @"$$('[PID]DS').value=rtn;"+
                @"return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //验签方法
            strScript.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                @"try {" +
                @"if (SingCerInfo == '' || SinInfo == '') return false;" +
                @"var VerCer = $$('EpCertificateCollectionX').CreateCertificateBase64(SingCerInfo);" +
                @"if (VerCer == null) return false;" +
                @"return VerCer.PKCS1Verify(SinInfo, OrgData) == 0;" +
                @"} catch (ex) {" +
                @"ThrowEx('数据验签出现异常!');}" +
                @" }");

            //加密方法
            strScript.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {" +
                @"try{ InitEncCer();" +
                @"var SingLstSingLst = new Array();" +
                @"if(OrgData.length>100){ var Small =''; for(var i = 0;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i * 100+100); SingLstSingLst[i] = Small;}" +
                @"Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = EncCer.PublicEncrypt(SingLstSingLst[j]); rtn = rtn+rtn1+'★';}"+
                @"rtn = rtn.substring(0,rtn.length - 1); return rtn;" +
                @"} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!');" +
                @"}}");

            //解密方法
            strScript.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData)" +
                @"{try{" +
                @"if (JiaMiData == '')return '';" +
                @"InitEncCer();" +
                @"var OrgstrData = new Array();" +
                @"OrgstrData = JiaMiData.replace(/★/g,'_').split('_');" +
                @"var rtn = '';" +
                @"var result = '';" +
                @"for (var i = 0; i< OrgstrData.length; i++){" +
                @"var basertn = EncCer.PrivateDecrypt(OrgstrData[i]);" +
                @"if (basertn == '')return '';" +
                @"else{rtn = decode64(basertn);" +
                @"if (rtn != '')result += decodeURIComponent(escape(rtn));" +
                @"else return '';}}" +
                @"if(result.indexOf('★')>0)return result;" +
                @"else return IsValidSk(result);" +
                @"} catch(ex) { ThrowEx('解密过程出现异常');}}");

            //解密方法-注册
            strScript.AppendLine(@"EpCaObj.prototype.Decrypt1 = function (JiaMiData) { " +
                @"try{ if(JiaMiData =='') return ''; "+
                "return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);" +
                @"}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //解密方法
            strScript.AppendLine(@"EpCaObj.prototype.Decrypt2 = function (JiaMiData) { " +
                @"try{ if(JiaMiData =='') return ''; "+
                @"var rtn = $$('AXSecurity').DecryptString(JiaMiData);" +
                @"if(rtn!='') {" +
                @"return rtn;" +
                @"}else "+
                "return '';}"+
                "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            //获取证书唯一标志 - 获取锁列表
            strScript.AppendLine(@"function GetCertID() { 
                try{
                var strContainerName1 = $$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);
                return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);
                }catch(ex){ThrowEx('读取锁信息出错！');}}");

            //解密方法
            strScript.AppendLine(@"EpCaObj.prototype.Decrypt3 = function (JiaMiData) {" +
                @"try{ if(JiaMiData =='') return ''; var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); " +
                @"if(rtn=='') {" +
                @"return '';}" +
                @"else "+
                @"return rtn;" +
                @"}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            //解密方法 - 含口令登录
            strScript.AppendLine(@"EpCaObj.prototype.Decrypt6 = function (JiaMiData, pin){try{ var certID=GetCertID1();if(certID==''){ throw(new Error(-1,'未检测到证书，请检查证书是否插好！'));}else{var ret=$$('oSeccomold').UserLogin(certID,pin);if(ret!=1){throw(new Error(-1,'密码错误！'));}else{ var rtn = $$('oSeccomold').DecodeP7EnvelopedData(GetCertID1(),JiaMiData); if(rtn=='') return rtn; else return rtn;}}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            //校验口令
            strScript.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{" +
            @"return $$('iWebOA').CheckUserPin(28, pwd , ''); "+
              @"}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //获取签名证书颁发者
            strScript.AppendLine(@"EpCaObj.prototype.Bfjg = function () { " +
                @"try{" +
                @"return SignCer.Issuer;" +
                @"}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //获取组织机构代码
            strScript.AppendLine(@"EpCaObj.prototype.ClientOrganizationID = function () { " +
               @"try{"+
               @"return SignCer.OrganizationCode;" +
               @"}catch(ex){ThrowEx('读取证书组织机构代码证异常，请检查锁是否插好!');}}");
            // The generated Encrypt splits text like GetEncryptSK does; for example, 250
            // characters give 100, 100 and 50 characters joined by "★". Decrypt turns "★" into
            // "_", splits, and runs each piece through decode64 and then
            // decodeURIComponent(escape(...)) to read UTF-8. Its result passes through IsValidSk,
            // which keeps only Base64 characters, unless "★" appears after the first position.
            // GetCertID takes the text before the first "&&&" and after "||", so "a||b&&&c" yields
            // "b".
            return strScript;
        }
        /// <summary>
        /// 客户端控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Object tags sized 0 by 0, whose ids must match the names the script from EpClientJS
            // passes to $$.
            StringBuilder strObj = new StringBuilder();
            // CertificateCollectionX serves the script's InitSignCer and InitEncCer, and
            // EpCertificateCollectionX serves InitSignCer2, InitEncCer2 and VerifyData.
            strObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            //新的证书读取器
            strObj.AppendLine("<object classid='clsid:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='EpCertificateCollectionX'></object>");

            // DeviceAx is read by the script's DeviceNum method.
            strObj.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");

            //签章控件
            strObj.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='NMAx' ></object>");

            //解密控件
            strObj.AppendLine(@"<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");

            // NMAx, DeCryptOCX and AXSecurity serve QianZhangInfo, Decrypt1 and Decrypt2
            // respectively.
            strObj.AppendLine(@"<object classid='clsid:F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6' height='0' width='0' id='AXSecurity'></object>");

            return strObj;
        }
        /// <summary>
        /// 客户端脚本（JS）
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this provider adds no script through this member.
            StringBuilder strScript = new StringBuilder();

            return strScript;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed certificate-type code reported to the framework as a string.
            return "3";
        }

        //锁类唯一ID
        public override string GetDeviceNum()
        {
            HSICCERTXLib.CertXClass certx = null;
            string doneNum;
            try
            {
                // A new COM object is created for every call, and the device serial is read with
                // Alvorio_GetDevSN(0).
                certx = new HSICCERTXLib.CertXClass();
                doneNum = certx.Alvorio_GetDevSN(0).ToString();
                return doneNum;
            }
            catch (Exception ex)
            {
                this.ShowLog("NMHTNEWCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                // Logs and then rethrows, unlike the certificate getters, so callers must handle
                // the exception themselves.
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 通过License获取硬件介质号
        /// </summary>
        /// <param name="lic"></param>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen emp = null;
            try
            {
                // The ActiveX wrapper is placed in a new Form's control collection between
                // BeginInit and EndInit, so the hosted control is created before its methods run.
                emp = new AxOCXTOCHENLib.AxOcxToChen();
                emp.BeginInit();
                System.Windows.Forms.Form form = new Form();
                form.Controls.Add(emp);
                emp.EndInit();
                // The licence must be applied before ReadSerial(4) is called. A null serial is
                // turned into "" before returning.
                emp.XSAddAboutLicense(lic);
                string deviceNum = emp.ReadSerial(4);
                emp.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                this.ShowLog("NMHTNEWCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                // Logged and rethrown, the same as GetDeviceNum.
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 验证密码使用
        /// </summary>
        /// <param name="strPwd"></param>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit doc = null;
            System.Windows.Forms.Form form = null;
            try
            {
                // Hosts the control in a throwaway Form in the same way as GetDeviceNumWithLic,
                // then checks the PIN with CheckUserPin(36, strPwd, "").
                doc = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                doc.BeginInit();
                form.Controls.Add(doc);
                doc.EndInit();
                // A result of 1 means the PIN was accepted. Any other value from the control is
                // passed straight back.
                int result = doc.CheckUserPin(36, strPwd, "");
                if (result == 1)
                {
                    return 1;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("NMHTNEWCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "NMHTNEWCA错误堆栈为：" + ex.StackTrace);
                // An exception gives 2, so callers cannot tell it apart from a control that itself
                // returned 2.
                return 2;
            }
            finally
            {
                // Runs on every path and closes the form and disposes the control, so each call
                // releases its own host.
                if (form != null)
                {
                    form.Close();
                }
                if (doc != null)
                {
                    doc.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取证书类型（证书区分测试正式证书）
        /// </summary>
        /// <returns>0 非正式证书 1 正式证书</returns>
        public override int GetCerType()
        {
            // Always reports 1, which the summary defines as a formal (non-test) certificate.
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // No check is made, and "1" is returned on every call.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 获取本地签名账户信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample with three entries: original data, the signer's public
            // certificate and the signature value, all Base64 literals. The labels are the Chinese
            // keys in the dictionary.
            return new Dictionary<string, string>()
                { 
                    {"数据原文", "MQ=="}, 
                    {"数据公钥","MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw="},
                    {"数据签名值","5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI="}
                };
        }

        /// <summary>
        /// 是否需要进行根校验
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Tells the framework that this provider needs no root-certificate check.
            return false;
        }
    }
}
