/*
 * Reads certificates from a hardware key through the CertificateLib COM controls, and builds the
 * matching browser-side JavaScript and object tags. CAInit creates the shared
 * CertificateCollectionX. InitSignCer and InitEncCer then configure and load that collection to
 * fill SignCer and EncCer. The getters, SignData and the key-encryption paths load those
 * certificates lazily on first use. Server-side verification and CheckCert use their own
 * collections, so they do not depend on that shared state. EpClientJS repeats the same load, sign,
 * encrypt and decrypt steps as script text, including the same 100-character chunking and '★'
 * separator, so data encrypted on one side can be decrypted on the other.
 */
using CertificateLib;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;

namespace NorvoBex.TELMEZO
{
    /// <summary>
    /// 数字证书认证（中国）所实现的功能。
    /// 目前支持以下2种数字证书认证模式。
    /// （1）USBKey+远程服务认证模式
    /// （2）本机认证系统+远程服务认证模式
    /// </summary>
    class TELMEZOImp : CommonCA
    {
        /// <summary>
        /// 签名证书对象
        /// </summary>
        private CertificateXClass SignCer;

        /// <summary>
        /// 加密证书对象
        /// </summary>
        private CertificateXClass EncCer;

        /// <summary>
        /// 证书集合
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// ActiveX控件的ProgID
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        #region 服务端

        /// <summary>
        /// 返回CA的类型标识
        /// </summary>
        /// <returns>CA的类型标识</returns>
        public override int CAType()
        {
            // Fixed identifier for this implementation; it does not depend on any state or
            // configuration.
            return 171;
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns>证书颁发者</returns>
        public override string GetIssuer()
        {
            // The app setting is read on every call and is never cached. A non-empty value
            // replaces the built-in default completely. The result is used as CF_Issuer_Contains
            // in InitSignCer and InitEncCer, and it is pasted into the generated client script.
            string Cer = ConfigurationManager.AppSettings["AlvorioCerDN"];
            if (string.IsNullOrEmpty(Cer))
                return "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN, O=UniTrust, CN=SHECA SM2|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA33|C=CN, S=Liaoning, L=Shenyang, O=Liaoning Digital Certificate Authority Management Co.Ltd, OU=lnca, CN=LNCA|C=CN, S=LiaoNing, O=LNCA, CN=LNCA SM2";
            return Cer;
        }

        /// <summary>
        /// 初始化CA对象
        /// </summary>
        /// <param name="CAType">CA类型值</param>
        /// <returns>0：失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // This collection is shared by InitSignCer, InitEncCer and the file branch of
                // GetEncryptSK, and none of them checks it for null. CAInit must therefore run
                // first. Calling it again replaces the collection but keeps any SignCer or EncCer
                // already loaded.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 得到所对应的ActiveX控件的ProgID
        /// </summary>
        /// <returns>所对应的ActiveX控件的ProgID</returns>
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that changes an element
            // changes what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 关闭CA对象
        /// </summary>
        public override void CAClose()
        {
            // After this, any lazy getter calls InitSignCer or InitEncCer, which dereferences the
            // null collection. That exception is caught, so the Init call returns false. For
            // example, GetCertSN after CAClose finds SignCer null, InitSignCer fails,
            // SignCer.SerialNumber then throws, and the caught exception yields "" until CAInit
            // runs again.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// 以签名证书模式打开证书对象
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // These properties are set on the shared collection and stay set. InitEncCer
                // overwrites them with its own key-usage value, so whichever Init ran last decides
                // the filter left on the collection.
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Key usage 0x20 selects the signing certificate here and 0x10 selects the
                // encryption certificate in InitEncCer. The client script uses the decimal
                // equivalents '32' and '16'.
                CertificateCollectionX.CF_KeyUsage = 0x20;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                // The Load result picks the path: 0 means no matching certificate and the method
                // returns false, 1 takes the only match directly, and any other value lets the
                // user choose in the control's dialog.
                int code = CertificateCollectionX.Load();
                if (code == 0)
                {
                    return false;
                }
                else if (code == 1)
                {
                    // With exactly one match, the first entry is taken without any prompt.
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // On an exception SignCer keeps its previous value, which is null on the first
                // attempt. Callers that read SignCer afterwards then fail and fall into their own
                // catch blocks.
                WriteLog(LogLevel.Error, "LNNCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 以加密证书模式打开证书对象
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Same steps as InitSignCer except that key usage 0x10 is used and the result goes
                // to EncCer.
                CertificateCollectionX.CF_KeyUsage = 0x10;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                int code = CertificateCollectionX.Load();
                if (code == 0)
                {
                    return false;
                }
                else if (code == 1)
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
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA加密证书初始化异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 初始化证书对象
        /// </summary>
        /// <param name="CertType">1加密证书、2签名证书、3双证书</param>
        /// <param name="szSignCert">签名证书路径</param>
        /// <param name="szEncCert">加密证书路径</param>
        /// <returns>返回0：失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits, so when the signing certificate cannot be loaded the
                // encryption certificate is not attempted. The result is 1 only when both loads
                // report true.
                if (InitSignCer() && InitEncCer())
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书初始化异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>证书序列号，失败返回空字符串</returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: SignCer is only fetched when missing. If InitSignCer fails, SignCer
                // stays null, the property access throws, and the catch turns that into "".
                if (SignCer == null)
                    InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书单位名称，失败返回空字符串</returns>
        public override string GetCertUnitName()
        {
            try
            {
                string Content = "";
                // Parses the signing certificate from the UTF-8 bytes of the content text returned
                // by GetCertConext. If that call returned "" after a failure, the constructor
                // throws and this method returns "".
                System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                // Certificates whose subject contains both markers take the name from an
                // extension. All other certificates go to the extension check that follows.
                if (Certificate.Subject.Contains("CFCA") && Certificate.Subject.Contains("Individual"))//CFCA个人证书，获取扩展信息
                {
                    var extensions = Certificate.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        var extension = extensions.Current;
                        // The loop does not stop at a match, so the last matching extension wins.
                        // Substring(2) drops the first two characters of the decoded raw bytes.
                        // Raw data shorter than two characters throws, and the method then returns
                        // "".
                        if (extension.Oid.Value == "1.2.86.1")
                        {
                            Content = Encoding.UTF8.GetString(extension.RawData);
                            Content = Content.Substring(2);
                        }
                    }
                }
                else //根据证书扩展项判断企业证书类型
                {
                    string ExtesionVal = "";
                    var extensions = Certificate.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        var extension = extensions.Current;
                        // The extension's raw bytes are decoded as UTF-8 text. Only the presence
                        // of "SF" in that text is tested afterwards.
                        if (extension.Oid.Value == "1.2.156.112562.2.1.1.1")//自然人企业证书，获取证件号
                        {
                            ExtesionVal = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }
                    // Without "SF", Content stays "" and the method falls back to GetPUName below.
                    if (ExtesionVal.Contains("SF"))
                    {
                        //自然人企业证书，获取统一社会信用代码
                        string[] Subjects = Certificate.Subject.Split(',');
                        foreach (string subject in Subjects)
                        {
                            // The subject is split on commas and the last part starting with the
                            // letter O wins, because the loop keeps overwriting Content.
                            if (subject.Trim().StartsWith("O"))
                            {
                                // Keeps the text after the first '='. For example, " O=Example
                                // Org" trims to "O=Example Org", IndexOf("=") is 1, and the result
                                // is "Example Org".
                                Content = subject.Trim().Substring(subject.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // An empty result from either branch falls back to the friendly name, so a
                // certificate with no usable extension or O part still yields a name.
                if (Content == "")
                {
                    Content = GetPUName();
                }
                return Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书P，U，N属性
        /// </summary>
        public string GetPUName()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                string friendlyName = SignCer.FriendlyName;
                // The friendly name is returned unchanged when it has no '@'.
                if (!friendlyName.Contains("@")) { return friendlyName; }
                // Returns the second '@'-separated segment. For example, "a@b@c" gives "b", and
                // "a@" gives "".
                return friendlyName.Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期，失败返回空字符串</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the control's expiry text unchanged, with no parsing or reformatting.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得指定的签章证书中的有关DN
        /// </summary>
        /// <param name="WhichDN">获得的DN段</param>
        /// <returns>指定的DN内容</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥,失败返回空字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the certificate text itself. GetCertUnitName parses this same text with
                // X509Certificate2.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">待签名的数据</param>
        /// <param name="nDigest">摘要算法。理论上应该为0（SHA-1），目前锁只能为SHA-1</param>
        /// <returns>签名数据，失败返回空字符串</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // PKCS1String on the signing certificate produces the signature. The client
                // script's SignData calls the same method on the same certificate choice, so
                // signatures from the server and the browser come from the same call.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA签名异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证数据签名
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书公钥。仅用于本地验签。</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法。理论上应该为0（SHA-1），目前锁只能为SHA-1。仅用于本地验签。</param>
        /// <param name="strAddress">服务器地址。仅用于服务器验签。</param>
        /// <param name="intPort">服务器端口。仅用于服务器验签。</param>
        /// <param name="intSerVerify">服务器验签模式。仅用于服务器验签。</param>
        /// <returns>失败返回空字符串（用于发起本地验签请求时，本地服务直接返回本地验签结果）</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification only needs the public certificate, so a collection is created when
                // missing and CAInit is not required.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 counts as a match. This method returns "1" for a
                // match, "0" for a mismatch and "" on an exception, which is the opposite of
                // DataVerifyOnServer's codes.
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA验签异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// 在服务器进行数据签名验签
        /// </summary>
        /// <param name="OrgDate">待验证的原文</param>
        /// <param name="Cer">签名证书的公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>验签结果,0：成功，1：失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Uses a fresh collection, so this method does not touch or depend on the shared
                // CertificateCollectionX, SignCer or EncCer.
                CertificateCollectionXClass _CertCollectX = new CertificateCollectionXClass();
                CertificateXClass _CertX = (CertificateXClass)_CertCollectX.CreateCertificateBase64(Cer);
                // A null certificate or a non-zero verify result both give "1". Only a verify
                // result of 0 gives "0", and an exception also gives "1".
                if (_CertX != null && _CertX.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA服务器验签异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        #endregion

        #region 客户端

        /// <summary>
        /// 取得加密证书公钥
        /// </summary>
        /// <returns>加密证书公钥,失败返回空字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate only when it is missing. A failed load leads to
                // "" through the catch block.
                if (EncCer == null)
                    InitEncCer();
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取得文件中的会话密钥
        /// </summary>
        /// <param name="strData">生成的会话密钥</param>
        /// <param name="strCertPath">加密证书的路径，如果是空字符串则不通过文件获取证书，使用锁进行加密</param>
        /// <returns>加密后的会话密钥</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            List<string> StrData100 = new List<string>();
            string temp;

            // Splits the input into 100-character pieces. For example, 250 characters gives the
            // loop two passes (0–99 and 100–199), then i=2 and the remainder check adds 200–249.
            // 200 characters gives exactly two pieces and no remainder. 100 characters or fewer,
            // including "", is kept as a single piece. A null strData throws here, before any try
            // block.
            if (strData.Length > 100)
            {
                temp = "";
                int i;
                for (i = 0; i < (strData.Length / 100); i++)
                {
                    temp = strData.Substring(i * 100, 100);
                    StrData100.Add(temp);
                }
                // The remainder check only adds a piece when the length is not a multiple of 100.
                if (i * 100 < strData.Length)
                {
                    temp = strData.Substring(i * 100, strData.Length - (i * 100));
                    StrData100.Add(temp);
                }
            }
            else
            {
                StrData100.Add(strData);
            }
            //数据加密
            string strResult = "";
            // File.Exists returns false for null or empty paths, so those always use the key
            // certificate branch.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tLNNCA使用软证书加密");
                    // Removes the PEM header and footer, then all line breaks ("\r\n" first, then
                    // any lone "\r" or "\n"), leaving bare Base64 for CreateCertificateBase64.
                    string strCertContent = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCertContent = strCertContent.Replace("\r", "");
                    strCertContent = strCertContent.Replace("\n", "");
                    // Uses the shared collection without a null check, so this branch requires
                    // CAInit to have run.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCertContent);
                    foreach (string data in StrData100)
                    {
                        // Each piece is encrypted separately and the results are joined with '★'.
                        // GetDecryptSK and the client Decrypt split on the same character, so the
                        // separator must stay in step across all three.
                        strResult = strResult + fileCer.PublicEncrypt(data) + "★";
                    }
                    strResult = strResult.TrimEnd('★');
                    return strResult;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LNNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tLNNCA使用CA锁加密");
                    // InitEncCer runs on every call here rather than lazily, so each encryption
                    // reloads the key certificate through Load and may show the selection dialog
                    // again.
                    InitEncCer();
                    foreach (string data in StrData100)
                    {
                        strResult = strResult + EncCer.PublicEncrypt(data) + "★";
                    }
                    return strResult.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LNNCA读Key加密异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 获取客户端解密后的加密文档的会话密钥
        /// </summary>
        /// <param name="strData">待解密的会话密钥</param>
        /// <returns>解密后的会话密钥</returns>
        public override string GetDecryptSK(string strData)
        {
            string RetnDeEncrypt = "";
            string result = "";
            byte[] OrgByte = null;
            try
            {
                // Reloads the encryption certificate on every call, then decrypts each
                // '★'-separated piece in order.
                InitEncCer();
                string[] OrgStr = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                foreach (string item in OrgStr)
                {
                    //解密之后获Base64码
                    RetnDeEncrypt = EncCer.PrivateDecrypt(item);
                    // An empty result for any piece abandons the whole decryption and returns "".
                    // Partial results are discarded.
                    if (RetnDeEncrypt == "")
                    {
                        return "";
                    }
                    // Each decrypted piece is expected to be Base64. Its bytes are read as UTF-8
                    // and appended, so pieces decrypting to the Base64 of "ab" and of "cd" give
                    // "abcd". Invalid Base64 throws and the method returns "".
                    OrgByte = Convert.FromBase64String(RetnDeEncrypt);

                    if (OrgByte != null && OrgByte.Length > 0)
                        result += Encoding.UTF8.GetString(OrgByte);
                }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA数据解密异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 产生客户端程序
        /// </summary>
        /// <returns>客户端程序</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder Rule = new StringBuilder();
            // The license setting and the issuer filter are read once here and embedded as
            // literals in the script, so changes to the config only reach clients when the script
            // is generated again.
            string LNLicenseKey = ConfigurationManager.AppSettings["LNNLicenseKey"];
            string DN = GetIssuer();
            // A missing or empty setting falls back to a fixed default. The script's DeviceNum
            // then still passes its non-empty check.
            if (string.IsNullOrEmpty(LNLicenseKey))
            {
                LNLicenseKey = "YOUR_LICENSE_KEY";
            }

            #region Base64decode
            // Globals shared by every generated function. SignCer and EncCer stay null until
            // InitSignCer or InitEncCer runs in the browser.
            Rule.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Standard Base64 decoder that returns a string of byte-valued characters. Input whose
            // length is not a multiple of 4, or that has characters outside the alphabet, returns
            // ''. Each 4 characters give up to 3 bytes, and '=' (index 64) suppresses the trailing
            // ones. For example, "QQ==" gives enc1=16, enc2=16, so chr1=(16<<2)|(16>>4)=65 and
            // only 'A' is output.
            Rule.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\";"
                                    + "var output = '';"
                                    + "var chr1, chr2, chr3 = '';"
                                    + "var enc1, enc2, enc3, enc4 = '';"
                                    + "var i = 0;"
                                    + "if (input.length % 4 != 0) { return ''; }"
                                    + "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g;"
                                    + "if (base64test.exec(input)) { return '';}"
                                    + "do {"
                                        + "enc1 = keyStr.indexOf(input.charAt(i++));"
                                        + "enc2 = keyStr.indexOf(input.charAt(i++));"
                                        + "enc3 = keyStr.indexOf(input.charAt(i++));"
                                        + "enc4 = keyStr.indexOf(input.charAt(i++));"
                                        + "chr1 = (enc1 << 2) | (enc2 >> 4);"
                                        + "chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);"
                                        + "chr3 = ((enc3 & 3) << 6) | enc4; "
                                        + "output = output + String.fromCharCode(chr1); "
                                        + "if (enc3 != 64) { output += String.fromCharCode(chr2); }"
                                        + "if (enc4 != 64) { output += String.fromCharCode(chr3); }"
                                        + "chr1 = chr2 = chr3 = '';"
                            + "enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); "
                        + "return output;}");
            #endregion

            // Browser version of InitSignCer. The script calls $$ and ThrowEx and extends
            // EpCaObj.prototype, and none of these are defined in the text built here, so the page
            // must supply them. Unlike the server version, a Load result of 0 also goes to the
            // selection dialog.
            Rule.AppendLine(@"function InitSignCer(){
                    try{
                        $$('CertificateCollectionX').Quiet = 1;
                        $$('CertificateCollectionX').CryptoInterface = 3;
                        $$('CertificateCollectionX').CF_KeyUsage = '32';
                        $$('CertificateCollectionX').CF_Issuer_Contains = '" + DN + @"';
                        $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
                        var rtn = $$('CertificateCollectionX').Load();
                        if(rtn == 1){
                            SignCer = $$('CertificateCollectionX').GetAt(0);
                        }
                        else{
                            SignCer = $$('CertificateCollectionX').SelectCertificateDialog();
                        }
                    }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}
                }");
            // Browser version of InitEncCer, with key usage '16' instead of '32'. The functions
            // below that read EncCer depend on it having run.
            Rule.AppendLine(@"function InitEncCer(){
                    try{
                        $$('CertificateCollectionX').Quiet = 1;
                        $$('CertificateCollectionX').CryptoInterface = 3;
                        $$('CertificateCollectionX').CF_KeyUsage = '16';
                        $$('CertificateCollectionX').CF_Issuer_Contains = '" + DN + @"';
                        $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
                        var rtn = $$('CertificateCollectionX').Load();
                        if(rtn == 1){
                            EncCer = $$('CertificateCollectionX').GetAt(0);
                        }
                        else{
                            EncCer = $$('CertificateCollectionX').SelectCertificateDialog();
                        }
                    }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}
                }");
            // Loads both certificates in order. The sign and encrypt helpers handle their own
            // errors, so this normally returns true even when a load failed.
            Rule.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {
                    try{
                        InitSignCer();
                        InitEncCer();
                        return true;
                    }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}
                }");
            // This function and those after it write their result into a page element whose id has
            // the literal [PID] prefix as written, and they also return the value.
            Rule.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {
                                        try{
                                                  var rtn = SignCer.SerialNumber;
                                                  $$('[PID]SN').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}
                    }");
            // Same '@' rule as the server's GetPUName, so the browser and the server derive the
            // same name from the friendly name.
            Rule.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {
                                        try{
                                                  var cn = SignCer.FriendlyName;
                                                  if(cn.indexOf('@') == -1){$$('[PID]CN').value=cn; return cn;}
                                                  var rtn = cn.split('@')[1];
                                                  $$('[PID]CN').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}
                    }");
            Rule.AppendLine(@"EpCaObj.prototype.SignCert = function () { 
                                        //读取Base64编码格式签名证书
                                        try{
                                                  var rtn = SignCer.Content;
                                                  $$('[PID]PublicKey').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}
                            }");
            Rule.AppendLine(@"EpCaObj.prototype.EncCert = function () {
                                        //读取Base64编码格式加密证书
                                        try{
                                                  var rtn = EncCer.Content;
                                                  $$('[PID]EPublicKey').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}
                    }");
            // The license is only registered when the embedded value is neither the text 'null'
            // nor empty. The device serial is then read from the JSAx control.
            Rule.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {
                                        //读取硬件唯一性标识
                                        try{
                                                  var licensekey = '" + LNLicenseKey + @"';
                                                  if(licensekey!='null' && licensekey!='')
                                                            $$('JSAx').XSAddAboutLicense('" + LNLicenseKey + @"');
                                                  var rtn= $$('JSAx').ReadSerial(4);
                                                  $$('[PID]DeviceNum').value=rtn;                                                  
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}
                    }");
            Rule.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {
                                        //读取证书密钥标识符信息（SubjectKeyID）
                                        try{
                                                  var rtn = EncCer.CertSubjectKeyID;
                                                  $$('[PID]CK').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}
                }");
            Rule.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {
                                        //读取证书有效期
                                        try{
                                                  var rtn = SignCer.NotAfterSystemTime;
                                                  $$('[PID]YXQ').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}
                }"); 
            // Unlike DeviceNum, this function registers the license on every call without checking
            // it first.
            Rule.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function (xh) {
                                        //读取签章信息
                                        try{
                                                  $$('JSAx').XSAddAboutLicense('" + LNLicenseKey + @"');
                                                  var rtn = $$('JSAx').ReadSealInfo();
                                                  $$('[PID]QZ').value=rtn;                                                  
                                                  return rtn;
                                        }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}
                }");
            // The original text and the signature are both written to page fields, so a form post
            // carries the pair needed for server-side DataVerify.
            Rule.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {
                                        //对数据进行签名
                                        try{
                                                  $$('[PID]OrgData').value=OrgData;
                                                  var rtn = SignCer.PKCS1String(OrgData);
                                                  $$('[PID]DS').value=rtn;
                                                  return rtn;
                                        }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}
                    }");
            // Returns false for empty inputs or an unreadable certificate, and true only when
            // PKCS1Verify returns 0, matching the server's success test.
            Rule.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {
                                        //对数据签名进行验证
                                        try{
                                                    if(SingCerInfo==''||SinInfo=='') return false;                                                    
                                                    var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);     
                                                    if(VerCer == null) return false;
                                                    return VerCer.PKCS1Verify(SinInfo, OrgData)== 0;
                                        }catch(ex){ThrowEx('数据验签出现异常!');}
                    }"); 
            // Same chunking as GetEncryptSK. For 250 characters, the loop bound 250/100-1=1.5
            // gives pieces 0–99 and 100–199, and the remainder is 200–249. For 200 characters, the
            // bound 1 gives one piece plus a 100-character remainder. In both cases the pieces
            // match the server's. The trailing '★' is removed with substring.
            Rule.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {
                    //使用公钥对数据进行加密   
                    try{ 
                        InitEncCer();
                        var SingLstSingLst = new Array();
                        if(OrgData.length>100){
                            var Small ='';
                            var i = 0;
                            for(i;i<OrgData.length/100-1;i++){
                                Small = OrgData.substring(i * 100, i * 100+100);
                                SingLstSingLst[i] = Small;
                            }
                            Small = OrgData.substring(i * 100, OrgData.length);
                            SingLstSingLst[i] = Small;
                        }
                        else SingLstSingLst[0] = OrgData;                         

                        var rtn ='';
                        for (var j=0;j<SingLstSingLst.length;j++)   {var rtn1 = EncCer.PublicEncrypt(SingLstSingLst[j]); rtn = rtn+rtn1+'★';}
                        rtn = rtn.substring(0,rtn.length - 1);
                        return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }  
                    }");
            // Mirrors GetDecryptSK. Each piece is privately decrypted and Base64-decoded, and
            // decodeURIComponent(escape(...)) turns the byte string into UTF-8 text. An empty
            // result at any step aborts with ''.
            Rule.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData){
                        //使用私钥对数据进行解密  
                        try{                               
                            if (JiaMiData == '')return '';
                            InitEncCer();

                            var OrgstrData = new Array();
                            OrgstrData = JiaMiData.split('★');

                            var rtn = '';
                            var result = '';
                            for (var i = 0; i< OrgstrData.length; i++){
                                        var basertn = EncCer.PrivateDecrypt(OrgstrData[i]);
                                        if (basertn == '')return '';
                                        else{
                                               rtn = decode64(basertn);
                                               if (rtn != '')result += decodeURIComponent(escape(rtn));
                                               else return '';
                                        }
                            }
                            return result; 
                        } catch(ex) { ThrowEx('解密过程出现异常');}
                }");
            // Alternative decryption through the LNCAToolkits1 control. An empty result is turned
            // into a thrown Error carrying the control's ErrorMessage, which the catch adds to the
            // message shown.
            Rule.AppendLine(@"EpCaObj.prototype.Decrypt1 = function (JiaMiData) {
                        try{
                            $$('LNCAToolkits1').InitClientCertEx(0);
                            var rtn=$$('LNCAToolkits1').DecryptDataEx(JiaMiData,0);
                            if(rtn==''){throw(new Error(-1,$$('LNCAToolkits1').ErrorMessage))}
                            return rtn
                        } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}
                }");
            Rule.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {
                        //密码缓存
                        try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}
                    }");
            // Returns the signing certificate's issuer, the same value the server's GetCertDN
            // returns.
            Rule.AppendLine(@"EpCaObj.prototype.Bfjg = function () {
                        //证书颁发机构
                        try{
                                  return SignCer.Issuer;
                        }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}
                }");
            // Returns the builder so the caller can append to it or emit it as it stands.
            return Rule;
        }

        /// <summary>
        /// 产生对象主体
        /// </summary>
        /// <returns>对象主体</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder ReturnObj = new StringBuilder();
            // The ids here are the ones the script looks up with $$, so these tags must be on the
            // same page as the output of EpClientJS.
            ReturnObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            ReturnObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            ReturnObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            ReturnObj.AppendLine("<object classid='clsid:6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9' height='0' width='0' id='LNCAToolkits1' ></object>");
            return ReturnObj;
        }

        /// <summary>
        /// 产生加载时需要执行的JS
        /// </summary>
        /// <returns>加载时需要执行的JS</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No load-time script; an empty builder is returned.
            StringBuilder Rule4JS = new StringBuilder();

            return Rule4JS;
        }

        /// <summary>
        /// 获取客户端控件的名称
        /// </summary>
        /// <returns>客户端控件的名称</returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns>证书类型，“1”为普通证书，“2”为人社证书，“3”为其他</returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            HSICCERTXLib.CertXClass Xe = null;
            try
            {
                // Creates a new COM object on every call and reads the device serial from it.
                Xe = new HSICCERTXLib.CertXClass();
                return Xe.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                // Unlike most methods here, which return "" or "0" on failure, this logs and
                // rethrows, so callers must handle the exception.
                throw ex;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Hosts the ActiveX control on a new Form, registers the given license, and reads the
        /// device serial. Any failure is logged and rethrown.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen SSTSBeiX = null;
            try
            {
                // The control is initialized inside BeginInit/EndInit and added to a form's
                // Controls, which gives the ActiveX wrapper a container before its methods are
                // called.
                SSTSBeiX = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(SSTSBeiX)).BeginInit();
                System.Windows.Forms.Form Frm = new System.Windows.Forms.Form();
                Frm.Controls.Add(SSTSBeiX);
                ((System.ComponentModel.ISupportInitialize)(SSTSBeiX)).EndInit();
                SSTSBeiX.XSAddAboutLicense(lic);
                string rs = SSTSBeiX.ReadSerial(4);
                SSTSBeiX.Dispose();
                // A null serial is normalized to "", so callers always get a string when no
                // exception occurs.
                if (rs == null) rs = "";
                return rs;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }
        #endregion

        /// <summary>
        /// 判断是否需要用户输入根证书密码
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Fixed answer: no root-certificate password prompt is required.
            return false;
        }
        public override int CheckUserPin(string strPwd)
        {
            // Always reports success, whatever password is passed in.
            return 1;
        }
        public override int GetCerType()
        {
            // Fixed certificate-type value, independent of the loaded certificates.
            return 1;
        }
        /// <summary>
        /// 获取当前锁是否是本项目锁
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Decides whether the attached key holds an accepted certificate, returning "1" or
            // "0". It uses its own collection, so SignCer, EncCer and the shared collection are
            // left unchanged.
            CertificateXClass _CertX = null;
            CertificateCollectionXClass _CertCollectX = null;
            try
            {
                _CertCollectX = new CertificateCollectionXClass();
                _CertCollectX.Quiet = 1;
                _CertCollectX.CryptoInterface = 3;
                _CertCollectX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Uses the same key usage as InitEncCer but sets no issuer filter, so certificates
                // from any issuer are considered.
                _CertCollectX.CF_KeyUsage = 0x10;
                int code = _CertCollectX.Load();
                if (code == 0)
                {
                    // No certificate found gives "0" without any issuer checks.
                    return "0";
                }
                else if (code == 1)
                {
                    _CertX = (CertificateXClass)_CertCollectX.GetAt(0);
                }
                else
                {
                    _CertX = (CertificateXClass)_CertCollectX.SelectCertificateDialog();
                }
                // Issuer and subject are tested in a fixed else-if order, and the first matching
                // issuer branch decides. For example, a certificate whose issuer matches the third
                // marker but whose extension code is not in the list returns "0", even if its
                // subject contains "LNWLZB", because the last branch is never reached.
                var Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(_CertX.Content));
                //CFCA-辽宁电子认证根CA SM2
                if (Certificate.Issuer.Contains("CFCA") && Certificate.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }//LNCA
                else if (Certificate.Issuer.Contains("LNCA"))
                {
                    return "1";
                }//BJCA
                else if (Certificate.Issuer.Contains("BJCA"))
                {
                    // Searches the extensions without stopping, so the last one with this OID
                    // wins. The first two characters of its UTF-8 text are dropped before
                    // comparing.
                    string ExtesionVal = "";
                    var extensions = Certificate.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        var extension = extensions.Current;
                        if (extension.Oid.Value == "1.2.156.112562.2.1.1.30")
                        {
                            ExtesionVal = Encoding.UTF8.GetString(extension.RawData);
                            ExtesionVal = ExtesionVal.Substring(2);
                        }
                    }
                    // Only these three exact codes are accepted. Any other value, or a missing
                    // extension, falls through to "0".
                    if (ExtesionVal.Equals("2398") || ExtesionVal.Equals("2354") || ExtesionVal.Equals("2637"))
                    {
                        return "1";
                    }
                }//其他CA
                else if (Certificate.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }
                // Reached when no branch returned "1", including when the third issuer branch
                // matched but its code did not.
                return "0";
            }
            catch (Exception ex)
            {
                // Any exception, including a failed selection or a certificate that cannot be
                // parsed, is logged and reported as "0".
                WriteLog(LogLevel.Error, "LNNCA判断本项目锁异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
            finally
            {
                // Clears the local references. The shared fields are never touched by this method.
                _CertCollectX = null;
                _CertX = null;
            }
        }
        /// <summary>
        /// 客户端解密数据获得动态令牌信息，不包含数据原文解密
        /// </summary>
        /// <returns>数据原文，数据公钥，数据签名值信息</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed Base64 texts under the keys
            // for original data, public key and signature value. Nothing here reads the key or the
            // configuration.
            Dictionary<string, string> listDescription = new Dictionary<string, string>();
            listDescription.Add("数据原文", "MQ==");
            listDescription.Add("数据公钥", "MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw=");
            listDescription.Add("数据签名值", "5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI=");
            return listDescription;
        }
    }
}
