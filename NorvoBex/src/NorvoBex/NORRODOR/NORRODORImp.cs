/*
 * Adapts one CA driver to the CommonCA contract. On the server it uses a CertificateLib
 * certificate collection to choose a signing certificate and an encryption certificate from a key,
 * then signs, verifies, envelope-encrypts and decrypts with them. For the browser it emits the
 * same logic as JavaScript, plus the object tags that script needs. CAInit must run first to
 * create the shared collection; InitSignCer and InitEncCer then reconfigure and reload that one
 * collection, and the getters call them lazily while SignCer or EncCer is still null. Signing and
 * decryption pass through VerifyPinEx, which takes the PIN from the cache, a registry store keyed
 * by device number, or a password dialog. Most methods log exceptions and return "", "0" or 0
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using System.Windows.Forms;
using System.Configuration;
using System.Reflection;
using System.IO;


namespace NorvoBex.NORRODOR
{
    /// <summary>
    /// Per-instance state is the two chosen certificates, the collection they came from, and the
    /// cached PIN with its failure counter; CAInit and CAClose drop the certificates so they are
    /// reloaded on demand.
    /// </summary>
    class NORRODORImp : CommonCA
    {
        /// <summary>
        /// Filled by InitSignCer and null until then. CAInit and CAClose reset it, which is why the
        /// signing-side getters check it and reload before use.
        /// </summary>
        private CertificateXClass SignCer = null;
        /// <summary>
        /// Filled by InitEncCer. GetCertEncrypt, GetDecryptSK and the key branch of GetEncryptSK
        /// reload it when null.
        /// </summary>
        private CertificateXClass EncCer = null;
        /// <summary>
        /// One collection shared by both Init methods. Each Init rewrites the filter properties
        /// before Load, so the filters left in place belong to whichever ran last. It is created in
        /// CAInit, or in DataVerifyOnServer when null. DataVerify and the file branch of
        /// GetEncryptSK need it to exist already; otherwise they fail inside their try block and
        /// return their failure value.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX = null;

        /// <summary>
        /// Consecutive wrong-PIN count kept by VerifyPinEx.
        /// </summary>
        private int errortimes = 0;

        /// <summary>
        /// key=注册表路径，value=pin加密值
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";

        /// <summary>
        /// Cached PIN shared by VerifyPinEx, GetPinFromUser and CheckUserPin; an empty string means
        /// no PIN is known yet and triggers a new lookup.
        /// </summary>
        private string pin = "";

        /// <summary>
        /// Both entries are empty, and GetProgID hands out this array itself.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Late-bound COM object created on first use in DataVerifyOnServer_JSCA and reused by
        /// later calls.
        /// </summary>
        object JSverify = null;

        public override int CAType()
        {
            return 253;
        }

        public override string GetIssuer()
        {
            // A non-empty NORRODORIssuer app setting replaces the built-in list completely. The
            // value becomes CF_Issuer_Contains in both Init methods and is also pasted into
            // single-quoted JavaScript literals by EpClientJS, so it must not contain a single
            // quote.
            String issuerFromConfiguration = ConfigurationManager.AppSettings["NORRODORIssuer"];
            if (string.IsNullOrEmpty(issuerFromConfiguration))
            {
                // Fallback is a '|'-separated list of issuer distinguished names, each given in
                // both a compact form ("C=CN, O=...") and a spaced form ("C = CN, O = ...").
                return "C=CN, S=江苏省, L=南京市, O=江苏省电子商务证书认证中心有限责任公司, OU=JSCA, CN=JSCA_CA|C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C = CN, O = CFCA OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA Operation CA2|C = CN, S = 江苏省, L = 南京市, O = 江苏省电子商务证书认证中心有限责任公司, OU = JSCA, CN = JSCA_CA|C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2|C = CN, O = JSGXCA, OU = JSGXCA, CN = JSGXCA_SM2";
            }
            return issuerFromConfiguration;
        }

        public override int CheckPinLevel()
        {
            return 1;
        }


        /// <summary>
        /// 初始化驱动
        /// </summary>
        /// <param name="CAType">证书类型</param>
        /// <returns>执行结果1成功0失败</returns>
        public override int CAInit(int CAType)
        {
            // Clearing the certificates first means a re-init never keeps certificates taken from
            // an earlier collection, even when creating the new collection fails.
            SignCer = null;
            EncCer = null;
            try
            {
                // Creating the collection is the only step that can throw here; a failure is
                // logged and reported as 0.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA驱动初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //获取ProgID为了是兼容不会安装驱动获取不到驱动模块的问题
        public override string[] GetProgID()
        {
            // The shared array is returned, not a copy, so a caller that writes into it changes
            // what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 关闭证书库
        /// </summary>
        public override void CAClose()
        {
            // Only drops references; nothing is disposed. Later calls that need the collection
            // require CAInit again, except DataVerifyOnServer, which recreates it.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Sets up the shared collection for signing certificates before loading it: provider
        /// module, crypto interface 3, quiet mode, key-usage filter 0x20 and the issuer filter from
        /// GetIssuer. Load's result picks the branch. 0 returns false and leaves SignCer as it was.
        /// 1 takes the certificate at index 0 without prompting. Any other value opens the
        /// selection dialog. Throws when CAInit has not created the collection.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.ProviderModuleName = "GXCASKF_HT.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Same sequence as InitSignCer, but with key-usage filter 0x10 and storing into EncCer.
        /// Running it after InitSignCer replaces the filters InitSignCer set on the shared
        /// collection; SignCer keeps the object it already took.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = "GXCASKF_HT.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x10;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Loads the signing certificate first. Because &amp;&amp; short-circuits, no encryption
        /// certificate is attempted when signing fails, and 0 is returned. Exceptions, including
        /// the one raised when CAInit never created the collection, are logged and give 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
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
                ShowLog("标准版多CA证书初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 得到证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If no certificate can be chosen, SignCer stays null and reading
                // SerialNumber throws; the catch turns that into a logged empty string. The
                // getters below follow the same pattern.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取序列号异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到企业名称
        /// </summary>
        /// <returns>企业名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Drops a trailing parenthesised number and anything after it: with the greedy
                // (.+) before \(\d+\), "Acme Co(12345)" and "Acme Co(12345)_2" both yield "Acme
                // Co", and "A(1)(2)" yields "A(1)". A name with no such part is returned
                // unchanged.
                string strCN = SignCer.FriendlyName;
                string Pattern = @"(.+)(\(\d+\))";
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(Pattern, System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection mc = rx.Matches(strCN);
                if (mc.Count > 0)
                {
                    strCN = mc[0].Groups[1].Value;
                }
                return strCN;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returned exactly as the library formats it; no date parsing happens here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到证书颁发者信息
        /// </summary>
        /// <returns>证书颁发者信息</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the signing certificate's issuer whatever WhichDN holds.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            // This getter has no try block. A missing certificate gives "" through the null check,
            // but an exception from InitSignCer itself, for example before CAInit, reaches the
            // caller.
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }

        /// <summary>
        /// 得到签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The browser script writes this same property into its [PID]PublicKey field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名函数
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">摘要算法,0代表SHA-1摘要算法,1代表MD5摘要算法,2代表SM3摘要算法</param>
        /// <returns>签名结果</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The PIN must verify before PKCS1String runs. A failed or empty PIN returns "",
                // the same value a signing exception gives, so callers cannot tell the two apart.
                if (!VerifyPinEx())
                {
                    return "";
                }
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA签名异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 验证签名函数
        /// </summary>
        /// <param name="strOrgData">待验证签名的原文</param>
        /// <param name="strCer">签名数据对应的证书</param>
        /// <param name="StrDs">签名数据</param>
        /// <param name="nDigest">摘要算法,0代表SHA-1摘要算法,1代表MD5摘要算法,2代表SM3摘要算法</param>
        /// <param name="strAddress">无效证书发布地址</param>
        /// <param name="intPort">端口号</param>
        /// <param name="intSerVerify">是否启用服务器端验证</param>
        /// <returns>0代表失败,1代表成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Builds a certificate from the base64 text in strCer using the shared collection,
                // which must already exist; otherwise the catch returns "0". A PKCS1Verify result
                // of 0 counts as a valid signature, so this method reports success as "1", the
                // opposite of DataVerifyOnServer.
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// 在ie服务器端验证签名
        /// </summary>
        /// <param name="OrgDate">签名原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0代表成功，1代表失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Starts at the failure value; here "0" means verified and "1" means not verified.
                string rtn = "1";
                if (CertificateCollectionX == null)
                {
                    // Created here when missing, so server-side verification works without a prior
                    // CAInit.
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    rtn = "0";
                }
                else
                {
                    // When the CertificateLib check does not return 0, the same inputs get a
                    // second check through DataVerifyOnServer_JSCA, whose "0"/"1" is returned
                    // unchanged.
                    rtn = DataVerifyOnServer_JSCA(OrgDate, Cer, Ds);  //兼容江苏CA的证书
                }
                return rtn;
            }
            catch (Exception ex)
            {
                // Failures here go through WriteLog at Error level instead of ShowLog, and count
                // as not verified.
                WriteLog(LogLevel.Error, "标准版多CA服务器验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 兼容江苏CA证书签名信息，证书由CFCA发布,和CFCA驱动的验签实现是一样的
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public string DataVerifyOnServer_JSCA(string OrgDate, string Cer, string Ds)
        {
            // Calls gtVerifySignatrue by late binding with the original text, the certificate, the
            // signature and a fixed 1. Only a result whose text is "0" gives "0"; a null or any
            // other result gives "1". Exceptions pass up to DataVerifyOnServer, which turns them
            // into "1".
            object rtn;
            if (JSverify == null)
            {
                // Type.GetTypeFromCLSID only resolves the class id; it is Activator.CreateInstance
                // that throws when the class cannot be created. In that case JSverify stays null,
                // so the next call tries again.
                Type tp = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB")); //(获得OCX的类型)  
                JSverify = Activator.CreateInstance(tp);
            }
            // Debug_ is set to 0 before every verification, not only after creation.
            JSverify.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSverify, new object[] { 0 });//设置调试模式
            rtn = JSverify.GetType().InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod, null, JSverify, new object[] { OrgDate, Cer, Ds, 1 });
            if (rtn != null)
            {
                if (rtn.ToString() == "0")
                {
                    return "0";
                }
            }
            return "1";
        }

        #region 加密/解密

        /// <summary>
        /// 取加密证书公钥
        /// </summary>
        /// <returns>证书公钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same lazy pattern for EncCer. A missing encryption certificate ends in the catch
                // and returns "".
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密主题密钥
        /// </summary>
        /// <param name="strData">密钥</param>
        /// <param name="strCertPath">临时证书文件路径</param>
        /// <returns>加密数据</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // If strCertPath names an existing file, that file's certificate is used and EncCer is
            // never touched; otherwise the key's encryption certificate is used. Both branches
            // return "" on failure.
            string EnData = "";
            if (File.Exists(strCertPath))     //基础平台加载临时证书文件
            {
                try
                {
                    ShowLog("\t标准版多CA使用软证书加密");
                    // Turns PEM text into bare base64 by removing the BEGIN/END lines and then
                    // every CR and LF. For example "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAAA=". Other characters, such as spaces, are kept.
                    string strCer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCer = strCer.Replace("\r", "");
                    strCer = strCer.Replace("\n", "");
                    // Needs the collection from CAInit; when it is null the exception is caught
                    // and "" returned.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                    // VerifyPinEx is not called on either encryption path, unlike GetDecryptSK.
                    EnData = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("标准版多CA证书公钥加密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else     //未加载临时证书文件
            {
                try
                {
                    ShowLog("\t标准版多CA使用CA锁加密");
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }
                    EnData = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("标准版多CA读Key加密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return EnData;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string _base64Key = "";
                // The encryption certificate is loaded first. A verified PIN is then required
                // before EnvOpen, and any failure along the way, including a wrong PIN, returns
                // "".
                if (EncCer == null)
                {
                    InitEncCer();
                }
                if (!VerifyPinEx())
                {
                    return "";
                }
                _base64Key = EncCer.EnvOpen(strData);
                if (string.IsNullOrEmpty(_base64Key))      //标准CA没法设置RSA密钥对，所以只能采用软证书模式解密，失败后去掉base64编码返回
                {
                    return "";
                }
                // EnvOpen's result is read as base64 of the plaintext bytes and decoded as UTF-8.
                // For example "YWJj" becomes bytes 0x61 0x62 0x63 and then "abc". Text that is not
                // valid base64 throws FormatException and ends in the catch with "".
                Byte[] _baseKeyBytes = Convert.FromBase64String(_base64Key);
                _base64Key = System.Text.Encoding.UTF8.GetString(_baseKeyBytes);       //标准CA不会处理原文的base64编码，转一下
                return _base64Key;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA数据解密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        public override StringBuilder EpClientJS()
        {
            // Builds the browser-side script. It repeats the server's certificate selection,
            // signing, verification, encryption and decryption against the page objects from
            // EpClientObj, found by id through $$, and attaches the operations to
            // EpCaObj.prototype. Server values are spliced into string literals: the PIN page URL,
            // the issuer filter and the license string.
            StringBuilder strJS = new StringBuilder(16);
            string strPinPath = "";
            if (System.Web.HttpContext.Current != null)
            {
                // The PIN page URL is relative to the application root, with the current
                // millisecond (0–999) as the id parameter so the URL varies between requests.
                // Without an HttpContext it stays empty.
                strPinPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            string istt = GetIssuer();
            // A missing or empty NORRODORLicenseKey falls back to a fixed text. Either way the
            // value is inserted into the DeviceNum and QianZhangInfo script functions.
            string lic = ConfigurationManager.AppSettings["NORRODORLicenseKey"];        //证书授权字符串
            if (string.IsNullOrEmpty(lic))
            {
                lic = "YOUR_LICENSE_KEY";
            }

            // Script-level state: the two chosen certificates, the cached PIN, and the serial
            // number of the certificate seen last.
            strJS.AppendLine("var SignCer=null; var EncCer=null;var strPin='';var tempCertSN='';");
            // decode64 returns '' when the input length is not a multiple of 4 or the input holds
            // characters outside the base64 alphabet. Otherwise it returns one character per
            // decoded byte, so 'YWJj' gives 'abc'. Padding '=' (index 64) suppresses the second
            // and third output characters of the last group.
            strJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Uses the same filters as the C# InitSignCer (interface '3', key usage 0x20, issuer
            // list), but any Load result other than 1, including 0, opens the selection dialog.
            strJS.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3'; $$('CertificateCollectionX').ProviderModuleName = 'GXCASKF_HT.dll';$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + istt + "';$$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作！');}}");
            strJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3'; $$('CertificateCollectionX').ProviderModuleName = 'GXCASKF_HT.dll';$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + istt + "';$$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作！');}}");
            // Re-reads the signing certificate on each call and clears strPin when the serial
            // number differs from the one recorded last. The first call also clears it, because
            // tempCertSN starts empty.
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer();var rtnSN=SignCer.SerialNumber;if(tempCertSN==''||tempCertSN!=rtnSN) strPin = '';tempCertSN=rtnSN; InitEncCer(); return true; }catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            // Removes a trailing '(digits)' and an optional '_digits' suffix, so 'Acme
            // Co(12345)_2' becomes 'Acme Co', the same result GetCertUnitName gives on the server.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            // Picks the device-number source by issuer. An Issuer containing 'JSCA' after its
            // first character uses JSKeySerial.gtKeySerial(). Otherwise the license is registered
            // with OcxToChen, with errors ignored, and ReadSerial(4) is called, as GetDeviceNum
            // does.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{if(SignCer.Issuer.indexOf('JSCA')>0){var denum = $$('JSKeySerial').gtKeySerial();$$('[PID]DeviceNum').value=denum; return denum;}var licensekey = '" + lic + "';try{$$('OcxToChen').XSAddAboutLicense(licensekey);}catch(e){} var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            // Registers the license with OcxToChen, ignoring failures, before reading seal
            // information into the [PID]QZ field.
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{$$('OcxToChen').XSAddAboutLicense('" + lic + "');}catch(e){}var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            // Asks for the PIN only when strPin is empty, then checks it; a VerifyUserPin result
            // of 1 clears strPin and stops with an alert. If PKCS1String returns '', two specific
            // LastError codes raise alerts, and the empty signature is still written to [PID]DS.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var url='" + strPinPath + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            // Returns false without calling the control when the certificate or the signature is
            // empty. As on the server, a PKCS1Verify result of 0 means valid.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            // Reloads the encryption certificate on every call before sealing.
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Handles the PIN the same way as SignData, then opens the envelope. A non-empty
            // result is base64-decoded and re-read as UTF-8 through
            // decodeURIComponent(escape(...)), the browser counterpart of GetDecryptSK. An empty
            // result shows the PIN alerts where they apply, then passes the same input to
            // DecryptByJSCA.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();var url='" + strPinPath + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}rtn = EncCer.EnvOpen(JiaMiData); if(rtn){rtn = decodeURIComponent(escape(decode64(rtn))); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return DecryptByJSCA(JiaMiData);}} catch(ex){ThrowEx('解密异常，请安装最新版驱动程序后再次进行相关操作！');}}");
            // Sends the data through the B64SessionKey property of JsEnDecrypt. A
            // gtDecryptSessionKey result of 0 means the property now holds the answer; any other
            // result is thrown and reported through ThrowEx with the error description.
            strJS.AppendLine("function DecryptByJSCA(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password without touching the device. Returns 1 after a
            // VerifyUserPin result of 0, caching the password in strPin. Returns 0 otherwise,
            // clearing strPin.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;}try{ rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){strPin = pwd;return 1;}else{ strPin = '';return 0;}}catch(ex){ThrowEx('密码缓存异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            return strJS;
        }

        /// <summary>
        /// 客户端返回插件对象
        /// </summary>
        /// <returns>客户端返回插件对象</returns>
        public override StringBuilder EpClientObj()
        {
            // The ids CertificateCollectionX, OcxToChen, JsEnDecrypt and JSKeySerial are the names
            // the EpClientJS script looks up with $$, so they must stay in step with it.
            StringBuilder a = new StringBuilder();
            // CheckUserPin and VerifyPinEx create this same class id on the server to check PINs.
            a.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            a.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
            a.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            a.AppendLine("<object classid='clsid:6B797360-F4BC-44CD-8223-898A6CABDD26' height='0' width='0' id='JSKeySerial' ></object>");
            a.AppendLine("<object classid='clsid:4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6' height='0' width='0' id='JSKeySerial1' ></object>");
            return a;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No script is supplied for this variant.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Places the OcxToChen ActiveX wrapper on a Form that is never shown, between BeginInit
        /// and EndInit, so the control is set up before ReadSerial(4) is called. A null serial
        /// becomes "". Errors are logged and rethrown, and the finally block closes the form.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen ocxtochen = null;
            Form aform = null;
            try
            {
                ocxtochen = new AxOCXTOCHENLib.AxOcxToChen();
                ocxtochen.BeginInit();

                aform = new Form();
                aform.Controls.Add(ocxtochen);
                ocxtochen.EndInit();

                String deviceNum = ocxtochen.ReadSerial(4);
                ocxtochen.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                ShowLog("CFCA获取介质号异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (aform != null)
                {
                    aform.Close();
                }
                ocxtochen.Dispose();
            }
        }

        /// <summary>
        /// Same steps as GetDeviceNumWithLic: the wrapper sits on a Form that is never shown,
        /// ReadSerial(4) supplies the number, null becomes "", and failures are logged and rethrown
        /// to the caller.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocxtochen = null;
            Form aform = null;
            try
            {
                ocxtochen = new AxOCXTOCHENLib.AxOcxToChen();
                ocxtochen.BeginInit();

                aform = new Form();
                aform.Controls.Add(ocxtochen);
                ocxtochen.EndInit();
                String deviceNum = ocxtochen.ReadSerial(4);
                ocxtochen.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                ShowLog("CFCA获取介质号异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (aform != null)
                {
                    aform.Close();
                }
                ocxtochen.Dispose();
            }
        }

        /// <summary>
        /// 校验用户PIN码
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>1正确,0错误,2超时</returns>

        public override int CheckUserPin(string strPwd)
        {
            // Each check creates a fresh instance, before the try block, so a creation failure
            // reaches the caller instead of returning 2. A result whose text is "0" caches the
            // password in pin and returns 1. Any other result clears pin and returns 0. An
            // exception during the call returns 2. errortimes is not changed here.
            object JSver = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));      //江苏CA 标准版证书也会有超时问题
            try
            {
                if (JSver.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, JSver, new object[] { strPwd }).ToString() == "0")
                {
                    pin = strPwd;
                    return 1;
                }
                pin = "";
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA驱动密码校验失败：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                JSver = null;
            }
        }

        /// <summary>
        /// 是否需要检验根证书是否下载
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 得到证书类型（1:企业证书2：个人证书）
        /// </summary>
        /// <returns>证书类型（1:企业证书2：个人证书）</returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 证书检测
        /// </summary>
        /// <returns>CA类型</returns>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 江苏电子签过程信息
        /// </summary>
        /// <returns>过程信息</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary of three fixed base64 values, labelled as original data,
            // certificate and signature value; nothing is read from the device.
            Dictionary<string, string> d = new Dictionary<string, string>()
            {
                { "数据原文","MQ==" },
                { "数据公钥","MIIECzCCA3SgAwIBAgIIICAFKAVkkmEwDQYJKoZIhvcNAQEFBQAwgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT+DERMA8GA1UECx4IAEoAUwBDAEExFzAVBgNVBAMeDgBKAFMAQwBBAF8AQwBBMB4XDTIwMDUyODA3MjUzMloXDTIxMDUyODA3MjUzMlowgeMxDjAMBgNVBFgMBTAwMDAxMQ8wDQYDVQQaHgZeAo+WUzoxLTArBgNVBA8eJAA5ADEAMwAyADEAMQAxADIAMAA3ADgAMgAxADUAMQA3ADUAQjEZMBcGA1UELR4QAGUAbgB0AEMAZQByAHQAMjENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GbF+Cz3cBMQ8wDQYDVQQHHgZTV06sXgIxGTAXBgNVBAoeEE8BThptS4vVi8FOZgAwADMxDzANBgNVBAseBgA1ADYAMTEZMBcGA1UEAx4QTwFOGm1Li9WLwU5mADAAMzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA7Ke09sZj2aqEnTLJ6USNrQvuWlz0VoyEni5gZ/YS5pW25gfb79wTcnQHXd2mOeFzqqlnExFopjHjFXY/Zw1bksXoVDhHUF7NfN79uWx5TkkYZ7aq2bjgQl/6BSYRRLU0yngu9u1DSRyzBNIWSprr7u2jd6kaYIhh3SV8z4Uxn20CAwEAAaOCARkwggEVMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMDEGA1UdJQQqMCgGCCsGAQUFBwMCBggrBgEFBQcDCAYIKwYBBQUHAwQGCCsGAQUFBwMIMB8GA1UdIwQYMBaAFFbAyBFUVTYGSn3tJlDoiL23o3oJMEcGCCsGAQUFBwEBBDswOTA3BggrBgEFBQcwAoEraHR0cDovLzEwLjEwOC41LjI6ODg4MC9kb3dubG9hZC9KU0NBX0NBLmNlcjA/BgNVHR8EODA2MDSgMqAwhi5odHRwOi8vd3d3LmpzY2EuY29tLmNuL2NybGRvd25sb2FkL0pTQ0FfQ0EuY3JsMB0GA1UdDgQWBBR5Dqyu68HXPh+UOTDKdOIxlMadNzANBgkqhkiG9w0BAQUFAAOBgQB1G/poVwW/PtJ3nplRYwIpUFbMj9FXgRuJSjuUVd8QzIugUbUoH7Si1C0uJfhPhvOhwgva8w/JV0t2q0cOXkXYaCFkWj6s78/cEUn9pZ7VjVu/WHOEGfzD+7RXX06g88qHW7bUZpmC7k2MKhLJ383spVOz3mkhb4QNIO6ZlVPVeA=="},
                { "数据签名值","oCBeGSykMHtxnNpVNK1vvSA4j8hixsJN1ZBMwe2AdTkkOChYkZXVpXFnW7plyPaHucIxYkKJ1/zL4yC8hZBft+tzWMiIn1fP7d2zzAlYemQ31kUR+sdPvprLZFKjPZM+quhDlsQSJwXw6HuouPtJTY7Jez1NvhhBdNKL0nXbiVQ=" }
            };
            return d;
        }

        /// <summary>
        /// 获取注册表数据
        /// </summary>
        /// <param name="root">注册表根节点</param>
        /// <param name="subkey">子节点</param>
        /// <param name="name">键名称</param>
        /// <returns></returns>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            string registData = "";
            // The subkey is opened with write access requested. If that is refused, OpenSubKey
            // throws out of this method, and GetUserPin catches it.
            Microsoft.Win32.RegistryKey aimdir = root.OpenSubKey(subkey, true);
            if (aimdir != null)
            {
                try
                {
                    // A missing value name makes GetValue return null, so ToString throws and the
                    // empty catch keeps "". A missing subkey gives "" through the null check.
                    registData = aimdir.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registData;
        }
        /// <summary>
        /// 密码缓存处理,
        /// 如果注册表中保存有密码且用户工具可用，则从注册表中取密码，否则从用户界面去密码
        /// </summary>
        /// <returns></returns>
        public string GetPinFromUser()
        {
            //使用授权证书从注册表中读取密码缓存
            String licence = "YOUR_LICENSE_KEY";
            try
            {
                // Looks for a PIN only when none is cached. If DetectionTool2.exe is in the
                // application's startup folder, the device number is read and used to fetch a
                // stored PIN. When that finds nothing, or the tool is absent, the frmPassWord
                // dialog is shown modally.
                if (pin == "")
                {
                    string pinFromReg = "";
                    if (System.IO.File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                    {
                        // GetDeviceNumWithLic rethrows its errors. An unreadable device therefore
                        // skips the dialog, and this method returns "" through the outer catch.
                        string aDeviceNum = GetDeviceNumWithLic(licence);
                        if (!string.IsNullOrEmpty(aDeviceNum))
                        {
                            pinFromReg = GetUserPin(aDeviceNum);
                            pin = pinFromReg;
                        }
                    }
                    //如果使用工具获取失败，尝试读取用户控件界面
                    if (pinFromReg == "")
                    {
                        frmPassWord aFormPwd = new frmPassWord();
                        aFormPwd.ShowDialog();
                        // Whatever passText holds after the dialog closes becomes the cached PIN;
                        // VerifyPinEx then checks it against the device.
                        pin = aFormPwd.passText;
                    }
                }
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }
           
        /// <summary>
        /// 获取存储的用户CA密码
        /// </summary>
        /// <returns>密码字符串，如果失败返回空串</returns>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The value is named by the device number under REGSOFTKEYNAME in
                // HKEY_CURRENT_USER. A missing value gives "", and no decryption is attempted.
                string strPin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (strPin != "")
                {
                    // The key text is the device number padded with '0' to 8 characters and cut to
                    // 8: "AB12" gives "AB120000" and "1234567890" gives "12345678". It is passed
                    // with the stored text to ComFunction.Decrypt3DES, and any exception returns
                    // "".
                    return ComFunction.Decrypt3DES(strPin, (deviceNum.PadRight(8, '0')).Substring(0, 8));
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
        /// 验证Pin码密码对话框
        /// </summary>
        /// <returns>True/False</returns>
        bool VerifyPinEx()
        {
            // A PIN is fetched only when none is cached; if the fetch still gives "", the method
            // fails without any message.
            if (pin == "")
            {
                pin = GetPinFromUser();
            }
            if (pin == "")
            {
                return false;
            }
            // Checks the PIN through a new instance of the class id the page uses for
            // CertificateCollectionX. A result other than "0" clears the cached PIN, so the next
            // call asks again.
            object JSver = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));      //江苏CA 标准版证书也会有超时问题
            if (JSver.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, JSver, new object[] { pin }).ToString().ToString() != "0")
            {
                errortimes++;
                pin = "";
                // More than 5 consecutive failures switch to the locked message, so the sixth
                // wrong PIN in a row is the first to show it. A correct PIN resets the count to 0.
                if (errortimes > 5)
                {
                    System.Windows.Forms.MessageBox.Show("您的ca介质锁由于密码输错次数过多已被锁定，请联系13800000000、13900000000进行解锁。");

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("锁密码错误，请确认后重新输入！");
                }
                pin = "";
                return false;
            }
            errortimes = 0;
            return true;
        }

    }
}
