/*
 * Provides certificate-driver type 343 on the CommonCA base. It uses a COM certificate-collection
 * control from EpCertToolLib, which reads certificates from a USB key through the provider module
 * it is given. CAInit creates the collection, and InitSignCer and InitEncCer load it with issuer
 * and key-usage filters to pick a signing and an encryption certificate that are kept in fields;
 * most getters call these init methods when the field is null. Server-side verification and
 * decryption fall back to CQGGFWCAImp when this driver's result is not a success. The EpClient
 * methods emit browser script and object tags that repeat the same load sequence on the page.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using HSICCERTXLib;
using System.Security.Cryptography.X509Certificates;//证书操作类
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Management;
using AxIWEBOALib;
using EpCertToolLib;
using System.Configuration;
using NorvoBex.CQGGFWCA;
namespace NorvoBex.CQGGFWNCA
{
    class CQGGFWNCAImp : CommonCA
    {

        /// <summary>
        /// Signing certificate picked by InitSignCer with key-usage filter 32. It is null until
        /// that succeeds and again after CAClose, and the getters test for that null to decide
        /// whether to load it.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer = default(EpCertToolLib.CertificateX);
        /// <summary>
        /// Encryption certificate picked by InitEncCer with key-usage filter 16; encryption and
        /// decryption both go through it.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer = default(EpCertToolLib.CertificateX);  
        /// <summary>
        /// Shared collection control. Each init method rewrites its filter properties before Load,
        /// so the two init methods overwrite each other's settings. It is null until CAInit runs or
        /// until DataVerify or DataVerifyOnServer creates it.
        /// </summary>
        private CertificateCollectionX certX = default(CertificateCollectionX);

        /// <summary>
        /// 驱动类型
        /// </summary>
        /// <returns id="CQGGFWNCAImp.CAType.return">返回343</returns>
        public override int CAType()
        {
            // Constant identifier for this driver; CAInit does not check its CAType argument
            // against it.
            return 343;
        }

        /// <summary>
        /// 驱动初始化（目前没有CA服务器）
        /// </summary>
        /// <param name="CAType">传入驱动类型343</param>
        /// <returns id="CQGGFWNCAImp.CAInit.return">初始化驱动对象</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Only the COM collection is created here and no certificate is read, so
                // initialization can succeed without the key inserted. A failure to create the
                // object goes to the catch, which logs it and returns 0.
                this.certX = new CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA驱动初始化异常：" + ex.Message+Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// GetProgID returns this same array instance, so any change a caller makes to it is seen
        /// by later calls.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// 获动得驱动程序标识
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 断开CA服务器（与CAInit配合使用）
        /// </summary>
        public override void CAClose()
        {
            // Only references are dropped. After this, a lazy getter calls InitSignCer on a null
            // collection, which fails inside its try and returns false, and the getter then
            // returns an empty string; CAInit must run again before certificates are used.
            this.certX = null;
            this.SignCer = null;
            this.EncCer = null;
        }
        /// <summary>
        /// 获取证书颁发者过滤条件
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // An app setting overrides the built-in issuer list, and a missing or empty value
            // falls back to the default below. Entries are separated by semicolons, and the whole
            // string goes unchanged into the control's CF_Issuer_Contains filter.
            string CQSCerDN = ConfigurationManager.AppSettings["CQSCerDN"];
            if (string.IsNullOrEmpty(CQSCerDN))
            {
                CQSCerDN = "C=CN, S=Chongqing, O=East-Zhongxun Certificate Authority Center CO.LTD, CN=East-Zhongxun CA"
                    + ";C=CN, O=CFCA Operation CA2"
                    + ";C=CN, O=CQC, CN=CQC CA"
                    + ";C = CN, O= China Quality Certification Center; CN = CQCCA"
                    + ";C = CN, O= iTruschina Co., Ltd., OU = China Trust Network, OU = Terms of use at https://www.itrus.com.cn/ctnrpa (c)2007, CN = iTruschina CN Enterprise Individual Subscriber CA"
                    + ";C = CN, O = 北京天威诚信电子商务服务有限公司, OU = SM2证书系统, CN = 天威诚信数字认证中心CA"
                    + ";C=CN, O=CFCA SM2 OCA1"
                    + ";C=CN, O=CFCA OCA1"
                    + ";C=CN, O=MCSCA, CN=MCSCA"
                    + ";C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2"
                    + ";C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";

            }
            // The process-name test ignores case through ToLower. It replaces whatever value was
            // chosen above, including a configured one, with a five-entry list; a process whose
            // name contains iwebnet in any casing gets that list.
            if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower().Contains("iwebnet"))
            {
                CQSCerDN = "C=CN, O=CFCA Operation CA2"
                    + ";C=CN, O=CFCA SM2 OCA1"
                    + ";C=CN, O=CFCA OCA1"
                    + ";C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2"
                    + ";C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";
            }
            return CQSCerDN;
        }
        /// <summary>
        /// 签章文件证书初始化
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // These properties are set before Load because Load applies the current filter
                // settings. CF_KeyUsage 32 here, against 16 in InitEncCer, and the field assigned
                // are the only differences between the two init methods.
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 32;
                this.certX.CF_Issuer_Contains = GetIssuer();
                // Load's result picks the branch: 0 fails, 1 takes entry 0 directly, and any other
                // value, negatives included, opens the control's selection dialog.
                int loadResult = this.certX.Load();
                if (loadResult == 0)
                {
                    // SignCer keeps its previous value on this path, so a certificate loaded
                    // earlier stays in use.
                    return false;
                }
                else if (loadResult == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    this.SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields null, setting Quiet throws and the catch returns false,
                    // but SignCer has already been overwritten with null.
                    this.SignCer = this.certX.SelectCertificateDialog();
                    this.SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed without a log, including the one raised when CAInit has
                // not run and certX is null, so callers only see false.
                return false;
            }

        }
        /// <summary>
        /// 加密解密文件初始化
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                // Same sequence as InitSignCer but with key-usage filter 16. Because certX is
                // shared, this call replaces the filter InitSignCer set on it.
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 16;
                this.certX.CF_Issuer_Contains = GetIssuer();
                int loadResult = this.certX.Load();
                if (loadResult == 0)
                {
                    return false;
                }
                else if (loadResult == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    this.EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // As in InitSignCer, a null result from the dialog overwrites EncCer and then
                    // makes the Quiet assignment throw, which returns false.
                    this.EncCer = this.certX.SelectCertificateDialog();
                    this.EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 加载证书控件的所需操作(一个锁一个证书的话，可以只初始化一个证书，包含验签，加密解密可以使用证书控件的方法获取指定类型的证书，更好用)
        /// </summary>
        /// <param name="CertType">1：签名证书 2：加密证书 3：自动加载加密证书和签名证书</param>
        /// <param name="szSignCert">签名证书文件名称，若证书存储在文件中，则传入证书的路径及证书名</param>
        /// <param name="szEncCert">加密证书文件名称，若证书存储在文件中，则传入证书的路径及证书名</param>
        /// <returns>1：成功 0：失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // CertType, szSignCert and szEncCert are ignored, and both certificates are loaded
                // with signing first. The && skips InitEncCer when InitSignCer fails, which leaves
                // EncCer as it was.
                if (InitSignCer() && InitEncCer())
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
                ShowLog("CQGGFWNCA证书初始化异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书的序列号
        /// </summary>
        /// <returns>证书序列号（数字或字符）</returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load whose result is ignored. When InitSignCer fails, reading a property of
                // a null SignCer throws, and the catch logs it and returns an empty string.
                if ((this.SignCer == null)) { InitSignCer(); }
                return this.SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA获取签名证书序列号异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                string retDN = "";
                // Parses the signing certificate text returned by GetCertConext. If that text is
                // empty because loading failed, the X509Certificate2 constructor throws and the
                // catch returns an empty string.
                string CertPubllic = GetCertConext();
                X509Certificate2 oCert2 = null;
                oCert2 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(CertPubllic));
                string SubjectDN = oCert2.Subject;
                if (!string.IsNullOrEmpty(SubjectDN))
                {
                    // The subject layout depends on the issuer. When the issuer text, upper-cased,
                    // contains either of the two tested markers, the unit name is the third
                    // '@'-separated part; otherwise it is the second. For a Subject of CN=x@y@z,
                    // Split gives CN=x, y and z, so the result is z or y. A subject with fewer
                    // parts throws IndexOutOfRangeException, and the catch returns an empty
                    // string.
                    if (oCert2.Issuer.ToUpper().Contains("CFCA") || oCert2.Issuer.ToUpper().Contains("GMCA"))
                    {
                        retDN = SubjectDN.Split('@')[2];//企业名称
                    }
                    else
                    {
                        retDN = SubjectDN.Split('@')[1];//企业名称
                    }
                }
                return retDN;
            }
            catch (Exception ex)
            {
                // Unlike the sibling getters, this one logs through WriteLog at Error level
                // instead of ShowLog.
                WriteLog(CABase.LogLevel.Error, "CQGGFWNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者
        /// </summary>
        /// <returns>使用者</returns>
        public override string GetCertSubject()
        {
            try
            {
                string retDN = "";
                string CertPubllic = GetCertConext();
                X509Certificate2 oCert2 = null;
                oCert2 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(CertPubllic));
                string SubjectDN = oCert2.Subject;
                if (!string.IsNullOrEmpty(SubjectDN))
                {
                    // The indexes are the reverse of GetCertUnitName. For CN=x@y@z from a matching
                    // issuer the subject is y while the unit is z, and for other issuers it is the
                    // other way round.
                    if (oCert2.Issuer.ToUpper().Contains("CFCA") || oCert2.Issuer.ToUpper().Contains("GMCA"))
                    {
                        retDN = SubjectDN.Split('@')[1];
                    }
                    else
                    {
                        retDN = SubjectDN.Split('@')[2];
                    }
                }
                return retDN;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取证书使用者异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从签名证书中获取证书有效期能
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if ((this.SignCer == null)) { InitSignCer(); }
                // The control's expiry value is returned as given, with no date parsing or
                // formatting here.
                return this.SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if ((this.SignCer == null)) { InitSignCer(); }
                // WhichDN is ignored, and the signing certificate's issuer is returned whatever
                // the argument.
                return this.SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取企业组织机构代码
        /// </summary>
        /// <returns>组织机构代码证号</returns>
        public override string GetUnitOrgNum()
        {
            try
            {
                if ((this.SignCer == null)) { InitSignCer(); }
                // Read straight from the signing certificate as the control exposes it; nothing is
                // parsed from the subject here.
                return this.SignCer.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取组织机构代码证号异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns>获取签名证书的公钥信息字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                if ((this.SignCer == null)) { InitSignCer(); }
                // Content is the certificate text that GetCertUnitName and GetCertSubject parse,
                // and that callers pass back as strCer or Cer when verifying.
                return this.SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 对指定数据进行签名
        /// </summary>
        /// <param name="strData">待签名的数据原文</param>
        /// <param name="nDigest">签名数字摘要算法值，参见接口技术文档附录</param>
        /// <returns>经过base64编码的PKCS#1格式的数字签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if ((this.SignCer == null)) { InitSignCer(); }
                // nDigest is ignored, so the digest used is whatever PKCS1String applies. On
                // failure the log records the original data along with the stack.
                return this.SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA签名异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证指定数据的签名值
        /// </summary>
        /// <param name="strOrgData">待验证的数据原文</param>
        /// <param name="strCer">数字签名证书</param>
        /// <param name="StrDs">数字签名值</param>
        /// <param name="nDigest">验签数字摘要算法值，参见接口技术文档附录</param>
        /// <param name="strAddress">时间戳服务器地址</param>
        /// <param name="intPort">时间戳服务端口</param>
        /// <param name="intSerVerify">短信认证码服务</param>        
        /// <returns>1：成功 0：失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the collection on demand so verification works without CAInit, and keeps
                // it in certX for later calls.
                if (certX == null) certX = new CertificateCollectionX();
                EpCertToolLib.CertificateX verifyCer = this.certX.CreateCertificateBase64(strCer);
                // The verify result is compared as text with "0", which this driver treats as a
                // valid signature and maps to "1". Any other result gives "0". nDigest,
                // strAddress, intPort and intSerVerify are not used.
                if (((verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0"))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA验签异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }


        /// <summary>
        /// 验证指定数据的签名值-服务器端
        /// </summary>
        /// <param name="OrgDate">待验证的数据原文</param>
        /// <param name="Cer">数字签名证书</param>
        /// <param name="Ds">数字签名值</param>
        /// <returns>1：成功 0：失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Only creating the collection sits in this first try. A failure there returns
                // "1", as the note below says, while failures after this point return "0".
                if (certX == null) certX = new CertificateCollectionX();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA服务器验签异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";  //为了避免服务器环境不支持升级而导致所有签章服务报错,因此这里直接返回1,让系统放行;
            }
            try
            {
                EpCertToolLib.CertificateX verifyCer = this.certX.CreateCertificateBase64(Cer);
                // Quiet is set on the verifying certificate here, though DataVerify does not set
                // it.
                verifyCer.Quiet = 1;
                // A non-zero result is not a failure straight away: the same three arguments go to
                // a new CQGGFWCAImp instance and its answer is returned. The instance is created
                // per call, so the two drivers share no state.
                if (((verifyCer.PKCS1Verify(Ds, OrgDate)).ToString() == "0"))
                {
                    return "1";
                }
                else
                {
                    // 兼容另一种电子证书
                    return new CQGGFWCA.CQGGFWCAImp().DataVerifyOnServer(OrgDate, Cer, Ds);
                }
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA服务器验签异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "0";
            }
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns>获取加密证书的公钥信息字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate, in the same pattern as the signing
                // getters; a failed load ends in the catch with an empty string.
                if ((this.EncCer == null)) { InitEncCer(); }
                return this.EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对给定数据进行公钥加密
        /// </summary>
        /// <param name="strData">待加密数据信息</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns>成功：进行PKCS#7公钥加密后的密文，云证通接口，如果有多国密DES密钥需要加密，则各个部分的字符串需要用下划线（_）拼接起来</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            string retval;
            // An existing file path selects software-certificate encryption with that file's
            // certificate. Any other value, including null or empty, uses the key's encryption
            // certificate, since File.Exists returns false rather than throwing for null or
            // invalid paths.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tCQGGFWNCA使用软证书加密");
                    // Strips the PEM header and footer lines and every CR and LF, so only the
                    // base64 body reaches CreateCertificateBase64; a PEM file spread over several
                    // lines becomes one continuous base64 string.
                    string CertPubKey = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    CertPubKey = CertPubKey.Replace("\r", "");
                    CertPubKey = CertPubKey.Replace("\n", "");
                    // certX is used without a null check, so this path needs CAInit first.
                    // Otherwise the exception is caught, logged, and an empty string is returned.
                    EpCertToolLib.CertificateX fileCer = this.certX.CreateCertificateBase64(CertPubKey);
                    retval = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CQGGFWNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                    retval = "";
                }

            }
            else
            {
                try
                {
                    ShowLog("\tCQGGFWNCA使用CA锁加密");
                    // InitEncCer runs on every call here, not only when EncCer is null, so each
                    // call reloads the certificate and may show the selection dialog again; its
                    // result is ignored.
                    InitEncCer();
                    retval = this.EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CQGGFWNCA读Key加密异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                    retval = "";
                }
            }
            return retval;
        }

        /// <summary>
        /// 对给定数据进行私钥解密
        /// </summary>
        /// <param name="strData">需要解密的数据</param>
        /// <returns>成功：进行PKCS#7公钥解密后的明文，如果有多个密文需要解密，则各个部分的字符串需要用下划线（_）拼接起来</returns>      
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate is reloaded on every call here as well, and the
                // result of that load is not checked.
                InitEncCer();
                string[] arrText = null;
                // A ★ anywhere makes ★ the separator; otherwise '_' is used. For example, A_B
                // splits into A and B, while A★B_C splits into A and B_C. Input with neither
                // separator yields a single piece.
                if (strData.Contains("★"))
                {
                    arrText = strData.Split(new string[] { "★" }, System.StringSplitOptions.None);
                }
                else
                {
                    arrText = strData.Split(new string[] { "_" }, System.StringSplitOptions.None);
                }
                string PlainText = "";
                // Pieces are decrypted in order and joined. The first empty result throws away
                // everything decrypted so far, so input that only partly decrypts yields an empty
                // string.
                for (int i = 0; i < arrText.Length; i++)
                {
                    string re = this.EncCer.PrivateDecrypt(arrText[i]);
                    if (string.IsNullOrEmpty(re))
                    {
                        PlainText = "";
                        break;
                    }
                    else
                    {
                        PlainText = PlainText + re;
                    }
                }
                // An empty result hands over to the other driver. It is initialised with type 0
                // and given the original, unsplit string; if its CAInit does not return 1, the
                // empty string is returned.
                if (string.IsNullOrEmpty(PlainText))
                {
                    // 兼容另一种电子证书
                    CQGGFWCA.CQGGFWCAImp ep = new CQGGFWCA.CQGGFWCAImp();
                    if (ep.CAInit(0) == 1)
                    {
                        PlainText = ep.GetDecryptSK(strData);
                    }
                }
                return PlainText;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA数据解密异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            var JSSB = new StringBuilder();
            // The issuer list from GetIssuer is embedded in the script, so the browser filters
            // certificates with the same list as the server-side init methods.
            string CQSCerDN = GetIssuer();
            // A missing setting gives null, which concatenation turns into an empty literal.
            // QianZhangInfo later tests for both an empty key and the text 'null'.
            string CQSLicenseKey = ConfigurationManager.AppSettings["CQSLicenseKey"];
            // Page-level globals shared by every generated function; they stay null until the
            // script's init functions assign them.
            JSSB.AppendLine(
                "var SignCer=null; var EncCer=null;");

            // Script version of InitSignCer. Unlike the C# method, a Load result of 0 also opens
            // the selection dialog, and success is decided only by whether a non-null certificate
            // comes back.
            JSSB.AppendLine(
                "function InitSignCer()"
                + "{"
                    + " try{"
                    + " $$('CertificateCollectionX').Quiet = 1;"
                    + "$$('CertificateCollectionX').CryptoInterface = 3;"        //添加USBKey支持
                    + "$$('CertificateCollectionX').CF_KeyUsage = '32';"
                    + "$$('CertificateCollectionX').CF_Issuer_Contains = '" + CQSCerDN + "';"
                    + "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';"
                    + "var rtn = $$('CertificateCollectionX').Load();"
                    + "if(rtn == 1)"
                    + "{"
                        + "SignCer = $$('CertificateCollectionX').GetAt(0);"
                    + "}"
                    + "else"
                    + "{"
                        + "SignCer = $$('CertificateCollectionX').SelectCertificateDialog();"
                    + "}"
                    + "if(SignCer!=null){SignCer.Quiet = 1;return true;}else{return false;}}"
                    + "catch(ex){ThrowEx('初始化签名证书选择模式失败！');}"
                + "}"
            );
            // Script version of InitEncCer, differing from InitSignCer only in key-usage filter 16
            // and the global it fills.
            JSSB.AppendLine(
                "function InitEncCer()"
                + "{"
                    + " try{"
                    + " $$('CertificateCollectionX').Quiet = 1;"
                    + "$$('CertificateCollectionX').CryptoInterface = 3;"        //添加USBKey支持
                    + "$$('CertificateCollectionX').CF_KeyUsage = '16';"
                    + "$$('CertificateCollectionX').CF_Issuer_Contains = '" + CQSCerDN + "';"
                    + "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';"
                    + "var rtn = $$('CertificateCollectionX').Load();"
                    + "if(rtn == 1)"
                    + "{"
                        + "EncCer = $$('CertificateCollectionX').GetAt(0);"
                    + "}"
                    + "else"
                    + "{"
                        + "EncCer = $$('CertificateCollectionX').SelectCertificateDialog();"
                    + "}"
                    + "if(EncCer!=null){EncCer.Quiet = 1;return true;}else{return false;}}"
                    + "catch(ex){ThrowEx('初始化加密证书选择模式失败！');}"
                + "}"
            );

            // Loads both certificates in the browser. The && stops when the signing init fails,
            // and errors inside either init are reported through ThrowEx in that init's own catch.
            JSSB.AppendLine(
                "EpCaObj.prototype.InitClientCert = function () {"
                + "try{"
                + "if(InitSignCer()&&InitEncCer()){return true;}else{return false;} }"
                + "catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}"
            );

            // This and most getters below write their value into a page element whose id is
            // '[PID]' plus a suffix, then return it. The [PID] placeholder stays in the text as
            // written.
            JSSB.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () {"
                + "try{var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }"
                + "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}"
            );

            // FriendlyName serves as the subject name here, whereas the server side parses Subject
            // in GetCertSubject.
            JSSB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
                + "try{var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }"
                + "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}"
            );

            JSSB.AppendLine("EpCaObj.prototype.SignCert = function () {"
                + "try{var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}"
            );

            JSSB.AppendLine("EpCaObj.prototype.EncCert = function () {"
                + "try{var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }"
                + "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}"
            );

            // Reads the device serial through the DeviceAx element with argument 0, the same call
            // GetDeviceNum makes on the server.
            JSSB.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
                + "try{var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }"
                + "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}"
            );

            // The key identifier comes from the encryption certificate, not the signing one.
            JSSB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
                + "try{var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }"
                + "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            JSSB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
                + "try{var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }"
                + "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            JSSB.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {"
                + "try{var rtn = SignCer.OrganizationCode;return rtn; }"
                + "catch(ex){ThrowEx('读取组织机构代码证号出现异常，请检查锁是否插好!');}}");

            // xh is not used. The if guards only the ReadImgData call, so the field assignment and
            // the return run whether or not the license key is set.
            JSSB.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {"
                + "try{var licensekey = '" + CQSLicenseKey + "';"
                + "if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}"
            );

            // Stores both the original text and the resulting signature in page fields as well as
            // returning the signature.
            JSSB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
                + "try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}"
            );
            // Client mirror of DataVerify. An empty certificate or signature returns false at
            // once, and a PKCS1Verify result of 0 means valid; the result is a boolean rather than
            // "1" or "0".
            JSSB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
                + "try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);"
                + "if(VerCer == null) return false;"
                + "return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }"
                + "catch(ex){ThrowEx('数据验签出现异常!');}}"
            );

            // Reloads the encryption certificate on every call before encrypting, as GetEncryptSK
            // does on its key path.
            JSSB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {"
                + "try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData);"
                + "} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Unlike GetDecryptSK, every ★ is first turned into '_' and the text is then split, so
            // A★B_C gives three pieces. Empty piece results are skipped instead of clearing the
            // output, and only a fully empty output falls back to OldDecrypt.
            JSSB.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){"
                + "try{ "
                + "if (JiaMiData == '')return '';"
                + "InitEncCer();"
                + "var rtn = '';"
                + "var OrgstrData = new Array();"
                + "OrgstrData = JiaMiData.replace(/★/g,'_').split('_');"
                + "var rtn=''; "
                + "for (var i=0;i<OrgstrData.length;i++){ "
                + "var rtn1 = EncCer.PrivateDecrypt(OrgstrData[i]); "
                + "if(rtn1 != '') "
                + "rtn = rtn + rtn1; "
                + "} "
                + "if(rtn ==''||rtn == null){rtn = this.OldDecrypt(JiaMiData);}"
                + "return rtn; }"
                + "catch(ex) { "
                + "ThrowEx('新解密过程出现异常');}}");

            // Fallback through the CAx element: it adds the license key and fetches a module list
            // from a fixed service before decrypting each piece. Here an empty piece result aborts
            // with an empty string.
            JSSB.AppendLine("EpCaObj.prototype.OldDecrypt = function (JiaMiData) {"
                + "try{ $$('CAx').AddLicense('" + CQSLicenseKey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); var OrgstrData = new Array();OrgstrData = JiaMiData.replace(/★/g,'_').split('_');var rtn=''; for (var i=0;i<OrgstrData.length;i++) {var rtn1 = $$('CAx').ESSEnvelopDecData(OrgstrData[i], 0);  if(rtn1=='') return ''; if(rtn1!='') rtn = rtn +rtn1;} return rtn;"
                + "}catch(ex){ThrowEx('老解密过程出现异常，可能的原因：'+ex.description)}}");

            // Same PIN check call, with argument 100, as CheckUserPin on the server side, made
            // through the page's iWebOA element.
            JSSB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {"
                + "try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}"
                + "catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}"
            );

            // Returns the signing certificate's issuer, matching GetCertDN on the server.
            JSSB.AppendLine("EpCaObj.prototype.Bfjg = function () {"
                + "try{ return SignCer.Issuer;}"
                + "catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}"
            );
            return JSSB;
        }

        public override StringBuilder EpClientObj()
        {
            var ObjSb = new StringBuilder();

            // Zero-sized object tags whose ids are the names the generated script looks up with
            // $$; they must match those strings.
            ObjSb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");

            ObjSb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");

            ObjSb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");

            ObjSb.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");

            return ObjSb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            var JS4JS = new StringBuilder();
            // This driver adds no extra script for this hook, so an empty builder is returned.
            return JS4JS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed type code reported to callers; no certificate is consulted.
            return "2";
        }


        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new CertX control on each call and reads the device serial with
                // argument 0. Unlike the other methods, a failure here is logged and then rethrown
                // to the caller.
                HSICCERTXLib.CertX cer = new HSICCERTXLib.CertX();
                return cer.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }



        public override int CheckUserPin(string strPwd)
        {
            Form frm = null;
            AxDocEdit axDocEdit = null;
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit so the
                // wrapped control is set up before CheckUserPin is called; the form is never
                // shown.
                axDocEdit = new AxDocEdit();
                frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                frm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

                // Only a return of exactly 1 maps to 1, and any other value maps to 0. An
                // exception gives 2, so callers can tell a rejected PIN from a control failure.
                if (axDocEdit.CheckUserPin(100, strPwd, "") == 1)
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
                ShowLog("CQGGFWCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block closes the form and disposes the wrapper on every path,
                // including the returns inside the try.
                if (frm != null)
                {
                    frm.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample of original text, signing certificate and signature under Chinese
            // labels. The values are returned exactly as stored and nothing here checks them.
            return new Dictionary<string, string>
            {
               { "数据原文","MQ==" },
               {"数据公钥","MIIECDCCA6ygAwIBAgIQLLFQdYeE2VamERdd5BQjtzAMBggqgRzPVQGDdQUAMHgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAlDaG9uZ3FpbmcxOjA4BgNVBAoMMUVhc3QtWmhvbmd4dW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlciBDTy5MVEQxGTAXBgNVBAMMEEVhc3QtWmhvbmd4dW4gQ0EwHhcNMTcwMzIyMDEyNDMwWhcNMTgwMzIyMDEyNDMwWjBRMQswCQYDVQQGEwJDTjEPMA0GA1UECwwG5LyB5LiaMTEwLwYDVQQDDCjkuJzmlrnkuK3orq9A5paw54K55rWL6K+VMUAwMzE4MjkxMDEtMUAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEUpxiC9yTazaUJx77Mlw5106M/4k8mYSal2daHd2fDoytmTdyzXTd02zRt8XQElDMABmaxK6CcvD80F9lardPraOCAjswggI3MAwGA1UdEwEB/wQCMAAwYgYIKwYBBQUHAQEEVjBUMCsGCCsGAQUFBzAChh9odHRwOi8vd3d3LmV6Y2Eub3JnL2NhaXNzdWUuaHRtMCUGCCsGAQUFBzABhhlodHRwOi8vd3d3LmV6Y2Eub3JnOjIwNDQzMAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQUHw9NFpMdE6lB4OtPJCqdb+KEq9MwGAYIKoEc0BQEAQUEDBMKMzE4MjkxMDEtMTAYBggqgRzQFAQBBAQMEwozMTgyOTEwMS0xMBgGCCqBHNAUBAEDBAwTCjMxODI5MTAxLTEwHwYDVR0jBBgwFoAUKZ5Ldx+4Yao0E9SnubQh0envZfMwQAYDVR0gBDkwNzA1BgRVHSAAMC0wKwYIKwYBBQUHAgEWH2h0dHA6Ly93d3cuZXpjYS5vcmcvc20yL2Nwcy5odG0wgeUGA1UdHwSB3TCB2jA1oDOgMaQvMC0xCzAJBgNVBAYTAkNOMQ8wDQYDVQQLEwZFeHRDUkwxDTALBgNVBAMTBGNybDcwKqAooCaGJGh0dHA6Ly93d3cuZXpjYS5vcmcvc20yL2NybC9jcmw3LmNybDB1oHOgcYZvbGRhcDovL2xkYXAuZXpjYS5vcmc6Mzg5L0NOPWNybDcsT1U9RXh0Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MAwGCCqBHM9VAYN1BQADSAAwRQIgdw8Nkb12fOuWM7DXECPCotO0M2uztRk1qeGDqC8vIs0CIQDjCSnEoXmwnGfc2nEg80xug/uc6heV95YAAmIOM/8ULw==" },
               {"数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADj3bogKF3f/StjwZDgPMIniY5Q1OMVcDx7UCIUGzkPUwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAP5LKlwUUTKkAUvlNkzFN6L71pHJXFSBpoAueDMUK0UI=" }
                
            };
        }

        public override int CheckPinLevel()
        {
            // Returns 9 through the enum member named for the most sensitive level.
            return (int)PinLevelEnum4GG.非常敏感;
        }

        public override string CheckCert()
        {
            try
            {
                // Reports "1" without examining any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override bool NeedRootCheck()
        {
            // This driver asks for no root-certificate check.
            return false;
        }
    }

    /// <summary>
    /// PIN sensitivity values; only 非常敏感 (9) is used in this class.
    /// </summary>
    public enum PinLevelEnum4GG
    {
        非常敏感 = 9,
        敏感 = 0
    }
}
