/*
 * Connects one USB-key certificate component to the CommonCA contract. It finds the signing and
 * encryption certificates on the key, exposes their fields, signs and verifies data, encrypts with
 * a public key and decrypts with the private key. It also emits browser script and object tags
 * that repeat the same steps in the page. CAInit creates the shared collection `certX`. CertInit,
 * or any getter that finds its cached certificate null, then loads `SignCer` or `EncCer` by
 * resetting that collection's key-usage and issuer filters before each Load, and CAClose drops all
 * three. Failures are mostly logged and turned into "", "0" or 0 rather than thrown. Device
 * serial, vendor and PIN checks create a fresh component instance on every call.
 */
using System;
using System.IO;
using System.Text;

using static NorvoBex.CABase;
using CertificateLib;
using System.Configuration;

namespace NorvoBex.QHEPHTCA
{
    /// <summary>
    /// 锁厂商名称
    /// 北京数字认证股份有限公司
    /// 锁分类
    /// EPHTCA
    /// 类实现简介
    /// EPHTCA
    /// </summary>	
    class QHEPHTCAImp : CommonCA
    {
        /// <summary>
        /// Cached signing certificate. Null means it has not been loaded yet, or CAClose has
        /// cleared it. Every getter below calls InitSignCer when it finds null.
        /// </summary>
        EpCertToolLib.CertificateX SignCer = null;
        EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// One collection serves both certificate kinds. InitSignCer and InitEncCer overwrite its
        /// filter properties and call Load again, so its contents always reflect whichever Init ran
        /// last. It stays null until CAInit runs, and CAClose sets it back to null.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certX;

        /// <summary>
        /// Second verification component, used only by DataVerifyOnServer and created there on
        /// first use.
        /// </summary>
        CertificateLib.CertificateCollectionXClass CertificateCollectionX2 = null;

        /// <summary>
        /// Both ProgID entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        ///  锁类型标识符
        /// </summary>
        /// <returns>
        /// 53 表示 IEP-Intel体系；103 表示 CTG；104 表示 卓怡；105 表示 CFCA;<br/> 
        /// 111 表示 BJCANozeDJ33；112 表示 BJCANozeIC208；113 表示 BJCANozeIC368；<br/> 
        /// 114 表示 BJCANozeZYUKONKJ9；115 表示 BJCANozeIC228；<br/> 
        /// 116 表示 BJCANozeSJY0010;<br/>
        /// 117表示 BJCANozeEIToken;<br/> 
        /// 118 表示 BJCANozeZYTianXiaRuanJian;<br/> 
        /// 119 表示 BJCANozeGDSJ;<br/> 
        /// 121 表示 BJCANozeGDRuanJian;<br/> 
        /// 122 表示 BJCANozeBTSJ2;<br/> 
        /// 123 表示 BJCANozeWH;<br/> 
        /// 124 表示 BJCANozeSZHTDJ22;
        /// 126 表示 BJCANozeWSTX; 
        /// 127 表示 BJCANozeHideBJCA; 
        /// 128 表示 BJCANozeYDWasSX; 
        /// 129 表示 BJCANozeGWCASX; 
        /// 132 表示 BJCANozeYYD70; 
        /// 131 表示 BJCANozeHB; 
        /// 134 表示 BJCANozeQHDS;
        /// 135 表示 BJCANozeONEKEYSJ;
        /// 136 表示 BJCANozePZUKey;
        /// 137 表示 BJCANozeSZGX;
        /// 151 表示 HBCAYueTai;
        /// 152 表示 HBCAEast;
        /// 153 表示 HBCATjEast;
        /// 154 表示 HBCASConest;
        /// 155 表示 HBCASZWS;
        /// 156 表示 HBCAWHZW;
        /// 157 表示 HBCAYTZW;
        /// 161 表示 SEALBJCAIC208; 
        /// 162 表示 SEALCFCAZYWS; 
        /// 163 表示 SEALBJCAIC368SHKJDZ;
        /// 164 表示 SEALCFCAIC208CBY; 
        /// 165 表示 SEALCFCAIC208CBSQ;
        /// 166 表示 SEALCFCAIC368CBSQ;
        /// 167 表示 SEALBJCAIC208YNGQ;
        /// 171 表示 SEALGZCAIC208;
        /// 181 表示 SESAMEIC;
        /// 22001 表示 Key-Unknown
        /// 299 - QHEPHTCA
        /// </returns>
        public override int CAType()
        {
            // 299 is the identifier this class reports, as listed at the end of the return summary
            // above.
            return 299;
        }
        /// <summary>
        /// 此方法必须在证书初始化之前调用
        /// </summary>
        /// <param name="CAType">证书类型标识</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Must run before InitSignCer, InitEncCer or the file branch of GetEncryptSK.
                // Those use `certX` without a null check, so without CAInit they throw, and their
                // catch blocks turn that into a false or empty result.
                certX = new EpCertToolLib.CertificateCollectionXClass();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return 0;
            }
        }
        /// <summary>
        /// 获取插件组件ProgID
        /// </summary>
        /// <returns>0:ActiveX控件的对象名，用于加载安装到浏览器 1:ActiveX控件的CLASSID_CreateInstance方法可以识别的ProgId 2:CLASSID_CreateInstance方法可以识别的客户端组件ProgID</returns>
        public override string[] GetProgID()
        {
            // Returns the field's own array rather than a copy, so every caller shares the same
            // two entries.
            return ProgIDS;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // After this, InitSignCer and InitEncCer fail (their access to `certX` throws inside
            // the try) until CAInit runs again. DataVerify and DataVerifyOnServer recreate `certX`
            // themselves when they find it null.
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// /获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The issuer filter comes from the QHEPHTCAIssuer app setting. A missing or empty
            // value falls back to the built-in string below.
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["QHEPHTCAIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                // Fallback holds two issuer DNs joined by '|'. The whole string goes unchanged
                // into `CF_Issuer_Contains` here and into the page script in EpClientJS.
                Issuer = "C=CN,S=Hubei,L=Wuhan,O=Hubei Digital Certificate Authority Center CO Ltd.,OU=ECC,CN=HBCA|C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA";
            }
            return Issuer;
        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns>证书初始化成功返回true,否则返回false</returns>
        public bool InitSignCer()
        {
            try
            {
                // Every filter is set again on each call, because InitEncCer changes `CF_KeyUsage`
                // on the same shared collection.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Signing filter value 0x20; the page script's InitSignCer passes the same value
                // written as decimal '32'.
                certX.CF_KeyUsage = 0x20;
                certX.CF_Issuer_Contains = GetIssuer();
                // The load result is handled in three cases. 0 returns false and leaves `SignCer`
                // as it was; 1 takes the only entry; any other value asks the user to pick one in
                // a dialog.
                int rtn = certX.Load();
                if (rtn == 0)
                {
                    return false;
                }
                else if (rtn == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields null, setting Quiet throws, and the catch returns false
                    // with `SignCer` now null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns>证书初始化成功返回true,否则返回false</returns>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Same steps as InitSignCer, but with filter 0x10 (decimal '16' in the page
                // script), and the result goes into `EncCer`. Running it reloads the shared
                // collection with encryption certificates.
                certX.CF_KeyUsage = 0x10;
                certX.CF_Issuer_Contains = GetIssuer();
                int rtn = certX.Load();
                if (rtn == 0)
                {
                    return false;
                }
                else if (rtn == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    EncCer = certX.SelectCertificateDialog();
                    EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///  选证初始化。
        /// </summary>
        /// <param name="CertType">证书类型，CA中心分配证书,该项填写为-1，其他方式为1</param>
        /// <param name="szSignCert">签名证书内容为：P7B字符串</param>
        /// <param name="szEncCert">加密证书P7B字符串</param>
        /// <returns>返回 1 ：初始化成功
        /// 返回0 ：初始化失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits: if the signing certificate fails, the encryption
                // certificate is never loaded. Both must succeed for 1. The three parameters play
                // no part in the result.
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
                ShowLog("QHEPHTCA证书初始化异常：" + ex.Message+Environment.NewLine+"QHEPHTCA错误堆栈为："+ex.StackTrace);
                
                return 0;
            }
        }
        /// <summary>
        /// 获取证书SN
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer fails, `SignCer` stays null, the property access
                // throws, and the catch returns "". GetPUName, GetCertValidDate, GetCertDN,
                // GetCertConext and SignData use the same pattern.
                if (SignCer == null) InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书中的单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                string unitname = "";
                // Builds a .NET certificate from the UTF-8 bytes of the signing certificate's
                // content. When GetCertConext returns "", the constructor throws on the empty
                // array and the method returns "".
                System.Security.Cryptography.X509Certificates.X509Certificate2 SignCer2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                // Three ways to read the unit name, chosen by marker substrings in the subject or
                // issuer. If none of them yields a value, the code falls back to the friendly name
                // at the end.
                if (SignCer2.Subject.Contains("CFCA") && SignCer2.Subject.Contains("Individual"))
                {

                    System.Security.Cryptography.X509Certificates.X509ExtensionEnumerator enu = SignCer2.Extensions.GetEnumerator();

                    while (enu.MoveNext())
                    {
                        System.Security.Cryptography.X509Certificates.X509Extension X509Extension = enu.Current;
                        // If several extensions match this OID, the last one wins, because the
                        // loop keeps overwriting `unitname`.
                        if (X509Extension.Oid.Value == "1.2.86.1")
                        {
                            unitname = Encoding.UTF8.GetString(X509Extension.RawData);
                            // Drops the first two characters of the decoded extension bytes. For a
                            // short DER string value, these are the tag and length bytes in front
                            // of the text.
                            unitname = unitname.Substring(2);
                        }
                    }

                }
                else if (SignCer2.Issuer.Contains("AnXin"))
                {
                    // For this issuer, the name comes from the subject's OU component, but only
                    // when an extension with the OID below is present.
                    System.Security.Cryptography.X509Certificates.X509ExtensionEnumerator enu = SignCer2.Extensions.GetEnumerator();
                    while (enu.MoveNext())
                    {

                        System.Security.Cryptography.X509Certificates.X509Extension X509Extension = enu.Current;
                        if (X509Extension.Oid.Value == "1.2.86.11.7.1" && SignCer2.Subject.Contains("OU"))
                        {
                            // Splits the subject on commas. The value after the first '=' of the
                            // last component that starts with OU is kept. For example, "CN=a,
                            // OU=Dept" gives "Dept".
                            foreach (string s in SignCer2.Subject.Split(','))
                            {
                                if (s.Trim().StartsWith("OU"))
                                {
                                    unitname = s.Trim().Substring(s.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string A1 = "";
                    System.Security.Cryptography.X509Certificates.X509ExtensionEnumerator enu = SignCer2.Extensions.GetEnumerator();

                    while (enu.MoveNext())
                    {
                        System.Security.Cryptography.X509Certificates.X509Extension X509Extension = enu.Current;
                        // Keeps the decoded raw bytes of the last extension with this OID. The
                        // branch below only checks whether that text contains "SF".
                        if (X509Extension.Oid.Value == "1.2.156.112562.2.1.1.1")
                        {

                            A1 = Encoding.UTF8.GetString(X509Extension.RawData);


                        }
                    }
                    if (A1.Contains("SF"))
                    {
                        foreach (string s in SignCer2.Subject.Split(','))
                        {
                            // A prefix of "O" also matches OU components, so the last component
                            // starting with O or OU supplies the name. For example, "CN=a,
                            // OU=Dept, O=Corp" gives "Corp", and "CN=a, O=Corp, OU=Dept" gives
                            // "Dept".
                            if (s.Trim().StartsWith("O"))
                            {
                                unitname = s.Trim().Substring(s.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // An empty result from all three branches falls back to the signing certificate's
                // friendly name.
                if (unitname == "")
                {
                    unitname = GetPUName();
                }
                return unitname;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "CALRALIA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace + "");

                return "";
            }
        }

        public string GetPUName()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                // Lazily loads the signing certificate like the getters below and returns its
                // friendly name, or "" on any failure.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "QHEPHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");

                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                // Returns the component's NotAfterSystemTime text unchanged; no date parsing is
                // done here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null) InitSignCer();
                // Returns the signing certificate's issuer, whatever DN is requested.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns>签名证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">待签名的数据</param>
        /// <param name="nDigest">签名原文hash算法标识，1：SHA,2：MD2,3：MD5,4:SM3杂凑算法 其他的与这行开头“数字签名验证设置中的签名原文杂凑算法选择一致”，不一致请修改此处代码。</param>
        /// <returns>数字签名值</returns>
        public override string SignData(string strData, short nDigest)
        {

            try
            {
                if (SignCer == null) InitSignCer();
                // Signs with the key's signing certificate through PKCS1String. Any failure is
                // logged with the original text and returns "".
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA签名异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "" + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"> 签名原文</param>
        /// <param name="strCer">签名数字证书</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">签名原文hash算法标识</param>
        /// <param name="strAddress">身份认证服务ip地址</param>
        /// <param name="intPort">身份认证服务端口</param>
        /// <param name="intSerVerify">身份认证服务校验选项</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification needs only a certificate built from the base64 input, not the key.
                // `certX` is recreated here if CAInit never ran or CAClose cleared it.
                if (certX == null) certX = new EpCertToolLib.CertificateCollectionXClass();
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
               
                // The component reports a successful check as 0, so a result of 0 is turned into
                // "1" (valid) and anything else into "0". Exceptions also return "0".
                if ((verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0")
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
                ShowLog("QHEPHTCA验签异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "" + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Same lazy creation of the collection as in DataVerify.
                if (certX == null) certX = new EpCertToolLib.CertificateCollectionXClass();
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                // This method maps results the opposite way from DataVerify. It returns "0" as
                // soon as either component's PKCS1Verify yields 0, and "1" only when both yield
                // non-zero or when anything throws.
                if ((verifyCer.PKCS1Verify(Ds, OrgDate)).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    // The second component is tried only when the first check yields non-zero, and
                    // it is kept for later calls.
                    if (CertificateCollectionX2 == null)
                    {
                        CertificateCollectionX2 = new CertificateLib.CertificateCollectionXClass();
                    }
                    // The cast assumes the second library returns its concrete certificate class.
                    // If it does not, the cast throws and the method returns "1" through the
                    // catch.
                    CertificateLib.CertificateXClass verifyCer2 = (CertificateLib.CertificateXClass)CertificateCollectionX2.CreateCertificateBase64(Cer);
                    if ((verifyCer2.PKCS1Verify(Ds, OrgDate)).ToString() == "0")
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }

                }
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA验签异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "" + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        /// <summary>
        /// 获取证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazily loads the encryption certificate and returns its content, or "" if
                // loading fails.
                if (EncCer == null) InitEncCer();
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
        }
          public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strSKEC = "";
            // An existing file at `strCertPath` selects software-certificate encryption. Any other
            // path, including an empty one, falls through to the key's encryption certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tQHEPHTCA使用软证书加密");
                    // Turns a PEM file into bare base64 by removing the header and footer lines
                    // and every CR and LF. For example, a file with a header, two base64 lines and
                    // a footer becomes one joined base64 string.
                    string cer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    cer = cer.Replace("\r", "");
                    cer = cer.Replace("\n", "");
                    // Uses `certX` without a null check, so this branch needs CAInit to have run.
                    // Otherwise the catch logs the error and returns "".
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(cer);
                    strSKEC = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("QHEPHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                    strSKEC = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tQHEPHTCA使用CA锁加密");
                    // Reloads the encryption certificate on every call, which may show the
                    // selection dialog again. If the reload finds nothing, `EncCer` keeps any
                    // earlier selection.
                    InitEncCer();
                    strSKEC = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("QHEPHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                    strSKEC = "";
                }
            }
            return strSKEC;
        }
        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="strData">被解密的数据</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Reloads before each decryption. A Load result of 0 leaves a previously chosen
                // `EncCer` in use. If none was ever chosen, the null access throws and "" is
                // returned.
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);

            }
            catch (Exception ex)
            {
                ShowLog("QHEPHTCA数据解密异常：" + ex.Message + Environment.NewLine + "QHEPHTCA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder StrJS = new StringBuilder();
            // The issuer and license key are pasted into single-quoted script literals, so a
            // configured value must not contain a single quote or backslash, or the generated
            // script breaks.
            string Issuer = GetIssuer();
            // License key for the seal-image call in the script, read from QHEPLicenseKey, with a
            // built-in fallback when that setting is empty.
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["QHEPLicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "|YOUR_LICENSE_KEY";
            }

            // The script's InitSignCer and InitEncCer reach the key through the ids that
            // EpClientObj gives its object tags. InitEncCerOld uses the second object and a
            // different CryptoInterface value.
            StrJS.AppendLine("var nowState = 0; ");
            ///初始化加密证书加密解密方法的选择
            StrJS.AppendLine("function InitEncCerOld(){ try{ $$('CertificateCollectionX2').CryptoInterface = '1';" +
                "$$('CertificateCollectionX2').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; $$('CertificateCollectionX2').Quiet = 1; $$('CertificateCollectionX2').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX2').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX2').GetAt(0);} else{ EncCer = $$('CertificateCollectionX2').SelectCertificateDialog();}" +
                "}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Page-level state shared by all the functions below. `SignCer` and `EncCer` stay null
            // until InitClientCert or the Init functions run.
            StrJS.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // Base64 decoder for Decrypt1. It returns '' when the input length is not a multiple
            // of 4 or it holds characters outside the base64 set. Padding has index 64 and
            // suppresses the trailing characters. For example, "TWE=" gives indices 19, 22, 4 and
            // 64: chr1 = 76|1 = 77 ('M'), chr2 = 96|1 = 97 ('a'), and no chr3, so the result is
            // "Ma".
            StrJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            ///初始化签名证书
            StrJS.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; " +
                "$$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            ///初始化加密证书
            StrJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; " +
                "$$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;" +
                "}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Client counterpart of CertInit: loads the signing certificate first, then the
            // encryption certificate, on the same page object. The getters, SignData, Encrypt and
            // Decrypt that follow rely on `SignCer` and `EncCer` having been set here.
            StrJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            ///获取签名证书序列号
            StrJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            ///获取签名证书使用者
            StrJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            ///获取签名证书公钥
            StrJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            ///获取加密证书公钥
            StrJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            ///读取设备唯一标识符
            StrJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            ///获取证书密钥标识符
            StrJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            ///获取证书有效期至
            StrJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            ///获取签章图片
            StrJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            /////数据签名
            StrJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            ////数据签名验证
            StrJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            ////数据加密(公钥加密）
            StrJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            ///数据解密(私钥解密）
            StrJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}" +
                "return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");

            //密码缓存
            StrJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Issuer getter in the page script, matching GetCertDN on the server.
            StrJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Fallback used by Decrypt when PrivateDecrypt yields '' or null. It reloads `EncCer`
            // through the second object's InitEncCerOld, opens the envelope with EnvOpen, and
            // base64-decodes any non-empty result with decode64.
            StrJS.AppendLine("function Decrypt1(JiaMiData){if(JiaMiData =='') return '';var rtn = '';InitEncCerOld();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}return rtn;}");

            // The caller receives the script as a StringBuilder. The '[PID]' tokens in field ids
            // are left unchanged here.
            return StrJS;
        }
        public override StringBuilder EpClientObj()
        {

            StringBuilder StrObj = new StringBuilder();
            //证书
            StrObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            // Each tag is zero-sized. Its id must match the name the script from EpClientJS uses
            // for it: CertificateCollectionX, DeviceAx, EpAx and CertificateCollectionX2.
            StrObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            //印章控件
            StrObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            // Object behind InitEncCerOld and the Decrypt1 fallback in the page script.
            StrObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX2'></object>");
            return StrObj;
        }
        public override StringBuilder EpClientJS4JS()
        {

            StringBuilder StrJS4JS = new StringBuilder();

            return StrJS4JS;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 获取锁数据接口类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed data-interface type for this key.
            return "2";
        }

        /// <summary>
        /// 检查用户PIN码是否正确
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>0:密码校验成功；1:PIN 码为空；2:校验失败或者系统异常；3:PIN 码校验次数受限，6：表示PIN 码校验次数超限</returns>
        public override int CheckUserPin(string strPwd)
        {
            // The PIN check goes through a WinForms ActiveX control, which is created and hosted
            // on a hidden form only for the length of this call.
            AxIWEBOALib.AxDocEdit iDoc = null;
            System.Windows.Forms.Form f = null;
            try
            {
                iDoc = new AxIWEBOALib.AxDocEdit();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(iDoc)).BeginInit();
                // The control is added to a form between BeginInit and EndInit so that it is
                // initialized before CheckUserPin is called on it.
                f.Controls.Add(iDoc);
                ((System.ComponentModel.ISupportInitialize)(iDoc)).EndInit();
                // The component's code is returned unchanged in every case (the check for 1
                // returns the same value). Exceptions map to 2, which the summary lists as a check
                // failure or system error.
                int result = iDoc.CheckUserPin(100, strPwd, "");
                if (result == 1) return 1;
                else return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CALRALIA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace + "");
                return 2;
            }
            finally
            {
                // Closes the form and disposes the control on both the success path and the
                // failure path, so no hidden window stays open.
                if (f != null) f.Close();
                if (iDoc != null) iDoc.Dispose();
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // A new component instance reads the serial of device 0 on every call. Any failure
                // returns "".
                string deviceSN = new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
                return deviceSN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "");

                return "";
            }
            finally
            {

            }
        }
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Same read as GetDeviceNum, again through a new component instance.
                string str = new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
                return str;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "");

                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获取介质厂商
        /// </summary>
        /// <returns></returns>
        public override string GetDevCompany()
        {
            try
            {
                // Reads the vendor of device 0 through a new component instance. Any failure
                // returns "".
                string devCompany = new HSICCERTXLib.CertXClass().Alvorio_GetDevCompany(0).ToString();
                return devCompany;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CALRALIA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace + "");
                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获取锁类型
        /// </summary>
        /// <returns>锁类型</returns>
        public override int GetCerType()
        {
            // Fixed key type reported to callers.
            return 1;
        }

        public override string CheckCert()
        {
            // Works on its own local collection, so it leaves `certX`, `SignCer` and `EncCer`
            // untouched.
            EpCertToolLib.CertificateX sCert = null;
            EpCertToolLib.CertificateCollectionX cert = null;
            try
            {
                cert = new EpCertToolLib.CertificateCollectionXClass();
                cert.CF_KeyUsage = 0x20;
                // Quiet is 0 here, unlike the Init methods. No issuer filter or provider module is
                // set, so any certificate passing the key-usage filter is considered.
                cert.Quiet = 0;
                cert.DEBUG = 0;
                // Same three-way handling of the Load result as InitSignCer: 0 returns "0", 1
                // takes the single entry, and any other value opens the selection dialog.
                int rtn = cert.Load();
                if (rtn == 0)
                {
                    return "0";
                }
                else if (rtn == 1)
                {
                    sCert = cert.GetAt(0);
                }
                else
                {
                    sCert = cert.SelectCertificateDialog();
                }
                // A null dialog result makes `sCert.Content` throw, and the catch returns "0".
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert1 = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(sCert.Content));
                // "1" means the selected certificate's issuer contains either of the two
                // substrings below. Any other issuer, and any failure, gives "0".
                if (cert1.Issuer.Contains("HBCA"))
                {
                    return "1";
                }
                else if (cert1.Issuer.Contains("BJCA"))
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
                WriteLog(LogLevel.Error, "LNNCA判断本项目锁异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace + "");
                return "0";
            }
            finally
            {
                cert = null;
                sCert = null;
            }
        }

        /// <summary>
        /// 功能点有没有判定CA锁根CA，确定需要判定才返回true，需要重写
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Root-CA checking is not requested for this key.
            return false;
        }
        /// <summary>
        /// T_SignInfo签名测试数据结构
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {

            // Fixed sample data for signature testing: an original text, a signing certificate and
            // a signature value, all in base64, keyed by Chinese labels.
            System.Collections.Generic.Dictionary<string, string> dicInfo = new System.Collections.Generic.Dictionary<string, string>();
            dicInfo.Add("数据原文", "MQ==");
            dicInfo.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            dicInfo.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return dicInfo;
        }
        /// <summary>
        /// 公钥-SK标识符
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            // Reloads the encryption certificate first. If the reload finds nothing and no earlier
            // selection exists, `EncCer` stays null and "" is returned.
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
