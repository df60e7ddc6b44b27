/*
 * Drives a hardware-key certificate library to sign, verify, encrypt and decrypt, and also emits
 * the browser script and object tags that do the same work in the page. The server methods fill
 * the signing or encryption certificate handle from a shared collection that CAInit must create
 * first. Each load filters by key usage and by the issuer list from GetIssuer. One match is used
 * directly; several matches open the library's selection dialog. Decryption tries the current
 * library first and, on an empty result, falls back to a second library for older data split on
 * "★". Most failures are logged and turned into "", "0", 0 or false rather than thrown.
 */
using System;
using System.Text;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Windows.Forms;
using EpCertToolLib;
using System.IO;
using System.Security.Cryptography;
using AxIWEBOALib;
using HSICCERTXLib;

namespace NorvoBex.CALRALIA
{
    class CALRALIAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array each time, so a caller that writes into it changes
        /// what every later call sees.
        /// </summary>
        string[] ProgIDS = { "", "" };

        /// <summary>
        /// Signing certificate from the current library. InitSignCer sets it, the getters and
        /// SignData load it lazily when null, and CAClose clears it. CheckCert checks this
        /// certificate in preference to its own load whenever it is set.
        /// </summary>
        private CertificateX SignCer;
        /// <summary>
        /// Encryption certificate from the current library. GetEncryptSK (hardware path),
        /// GetDecryptSK and GetCertSKID replace it on every call, while GetCertEncrypt loads it
        /// only when it is null.
        /// </summary>
        private CertificateX EncCer;
        /// <summary>
        /// Shared collection created by CAInit. InitSignCer and InitEncCer each rewrite its
        /// key-usage filter before loading, so the filter left on it is whichever of them ran last.
        /// DataVerify recreates it when null, and GetEncryptSK's file path uses it to build a
        /// certificate from base64.
        /// </summary>
        private CertificateCollectionX certX;
        /// <summary>
        /// Encryption certificate from the second library. InitOldEncCer sets it, and only
        /// GetOldDecryptSK reads it.
        /// </summary>
        private CertificateLib.CertificateXClass EncCer2;
        /// <summary>
        /// Second-library collection. Only OldCAInit creates it, so InitOldEncCer throws on it and
        /// returns false until that has run.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionO;

        public override int CAType()
        {
            return 260;
        }

        /// <summary>
        /// Creates only the shared collection, which InitSignCer, InitEncCer and the lazy getters
        /// all depend on. If this returns 0 (after showing the log), those methods fall into their
        /// own fallback values. The CAType argument is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA驱动初始化异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Called by GetDecryptSK right before the legacy path, so each fallback starts from a
        /// freshly created second-library collection. Errors are logged and give 0.
        /// </summary>
        public int OldCAInit()
        {
            try
            {
                CertificateCollectionO = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动初始化异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        //关闭驱动
        public override void CAClose()
        {
            // Only the three current-library handles are cleared. Afterwards InitSignCer and
            // InitEncCer throw on the null collection and return false until CAInit runs again,
            // while DataVerify rebuilds the collection itself.
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        public override string GetIssuer()
        {
            // A non-empty app setting named CALRALIAIssuer replaces the built-in list completely;
            // the built-in list is issuer names joined with "|". The same string is passed
            // unchanged as CF_Issuer_Contains to both collections and is pasted into the generated
            // script inside single quotes.
            string CALRALIAIssuer = ConfigurationManager.AppSettings["CALRALIAIssuer"];
            if (string.IsNullOrEmpty(CALRALIAIssuer))
            {
                CALRALIAIssuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA"
                + "|C=CN, O=UniTrust, CN=SHECA SM2"
                + "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA33"
                + "|C=CN, S=Liaoning, L=Shenyang, O=Liaoning Digital Certificate Authority Management Co.Ltd, OU=lnca, CN=LNCA"
                + "|C=CN, S=LiaoNing, O=LNCA, CN=LNCA SM2"
                + "|C=CN, O=AnXin CA, CN=AnXin SM2 CA"
                 + "|C=CN, CN=AnXintestsm2root";
            }
            return CALRALIAIssuer;
        }
        //初始化签名证书句柄
        public bool InitSignCer()
        {
            try
            {
                // The collection is reconfigured before each load: quiet mode, crypto interface 3,
                // the provider module, key-usage filter 0x20 (the '32' in the generated script)
                // and the issuer filter. Load's count picks the path: 0 gives false and leaves
                // SignCer as it was, 1 takes index 0, any other count opens the selection dialog.
                // Any exception gives false, including a null collection or a dialog that yields
                // null, since setting Quiet on null throws.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName ="SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 0x20;//数字签名
                certX.CF_Issuer_Contains = GetIssuer();
                int retValue = certX.Load(); //加载能加载到的证书
                if (retValue == 0)
                {
                    return false;
                }
                else
                {
                    if (retValue == 1)
                    {
                        SignCer = certX.GetAt(0); //直接用加载到的证书

                        SignCer.Quiet = 1;
                    }
                    else
                    {
                        SignCer = certX.SelectCertificateDialog();  //选择证书
                        SignCer.Quiet = 1;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        //初始化加密证书句柄
        public bool InitEncCer()
        {

            try
            {
                // Same sequence as InitSignCer but with key-usage filter 0x10 (the '16' in the
                // generated script). Because it rewrites the shared collection's filter, the
                // collection is left set for encryption certificates after CertInit, while SignCer
                // itself is not touched.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 0x10;//解密-密钥加密密钥
                certX.CF_Issuer_Contains = GetIssuer();
                int retValue = certX.Load(); //加载能加载到的证书
                if (retValue == 0)
                {
                    return false;
                }
                else
                {
                    if (retValue == 1)
                    {
                        EncCer = certX.GetAt(0); //直接用加载到的证书

                        EncCer.Quiet = 1;
                    }
                    else
                    {
                        EncCer = certX.SelectCertificateDialog();  //选择证书
                        EncCer.Quiet = 1;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType, szSignCert and szEncCert are not read. A 0 comes from any step failing or
            // from an exception, which is shown through ShowLog.
            try
            {
                // Runs in order and stops at the first failure: the signing certificate, then the
                // encryption certificate, then the project check, which checks the signing
                // certificate chosen first.
                if (InitSignCer() && InitEncCer() && CheckCert() == "1")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书初始化异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 读取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Lazy-load pattern shared by the signing getters: when SignCer is null,
                // InitSignCer is tried once. Its result is not checked, so after a failed load the
                // property read throws and the catch returns "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取单位名称异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 读取单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {

                string unitName = "";
                // The signing certificate's Content text is turned into UTF-8 bytes and parsed as
                // an X509Certificate2. The branches below run as an else-if chain, so only the
                // first matching one applies. Inside a branch, a later matching extension or
                // subject part overwrites unitName, so the last match wins.
                X509Certificate2 x509 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext()));
                //cfca 
                if (x509.Subject.Contains("CFCA") && x509.Subject.Contains("Individual"))
                {

                    X509ExtensionEnumerator ex = x509.Extensions.GetEnumerator();

                    while (ex.MoveNext())
                    {

                        X509Extension x509Extension = ex.Current;
                        if (x509Extension.Oid.Value == "1.2.86.1")
                        {
                            unitName = System.Text.Encoding.UTF8.GetString(x509Extension.RawData);
                            unitName = unitName.Substring(2);
                        }

                    }
                }
                //安心
                else if (x509.Issuer.Contains("AnXin"))
                {
                    // Only when this extension OID is present and "OU" appears anywhere in the
                    // subject is the subject split on commas. The text after the first "=" of the
                    // last part starting with "OU" is then taken, so "CN=User, OU=Dept, O=Org"
                    // yields "Dept". A comma inside a value splits that value too.
                    X509ExtensionEnumerator ex = x509.Extensions.GetEnumerator();
                    while (ex.MoveNext())
                    {
                        X509Extension x509Extension = ex.Current;
                        if (x509Extension.Oid.Value == "1.2.156.10260.4.1.1")
                        {
                            if (x509.Subject.Contains("OU"))
                            {
                                string[] arrySignCerSubject = x509.Subject.Split(',');
                                foreach (string item in arrySignCerSubject)
                                {
                                    if (item.Trim().StartsWith("OU"))
                                    {
                                        unitName = item.Trim().Substring(item.Trim().IndexOf("=") + 1);
                                    }
                                }
                            }
                        }
                    }
                }
                //上海CA
                else if (x509.Issuer.Contains("SHECA"))
                {
                    // No OID test is applied here, so the same subject scan repeats once per
                    // extension with the same result, and does not run at all when the certificate
                    // has no extensions. StartsWith("O") also matches "OU=", so "OU=Dept, O=Org"
                    // yields "Org" while "O=Org, OU=Dept" yields "Dept".
                    X509ExtensionEnumerator ex = x509.Extensions.GetEnumerator();
                    while (ex.MoveNext())
                    {
                        X509Extension x509Extension = ex.Current;
                        {
                            if (x509.Subject.Contains("O"))
                            {
                                string[] subs = x509.Subject.Split(',');

                                foreach (string item in subs)
                                {
                                    if (item.Trim().StartsWith("O"))
                                    {
                                        unitName = item.Trim().Substring(item.Trim().IndexOf("=") + 1);
                                    }
                                }
                            }

                        }
                    }



                }

                else
                {
                    // Keeps the text of the last extension with this OID. Only when that text
                    // contains "SF" is the subject scanned, with the same StartsWith("O") matching
                    // as the branch above; otherwise unitName stays "".
                    string extValue = "";
                    X509ExtensionEnumerator ex = x509.Extensions.GetEnumerator();
                    while (ex.MoveNext())
                    {
                        X509Extension x509Extension = ex.Current;
                        if (x509Extension.Oid.Value == "1.2.156.112562.2.1.1.1")
                        {
                            extValue = System.Text.Encoding.UTF8.GetString(x509Extension.RawData);

                        }
                    }

                    if (extValue.Contains("SF"))
                    {
                        string[] subs = x509.Subject.Split(',');

                        foreach (string item in subs)
                        {
                            if (item.Trim().StartsWith("O"))
                            {
                                unitName = item.Trim().Substring(item.Trim().IndexOf("=") + 1);
                            }

                        }
                    }


                }
                // Any branch that leaves unitName empty falls back to the signing certificate's
                // FriendlyName through GetPUName, which itself returns "" on failure.
                if (unitName == "")
                {
                    unitName = GetPUName();
                }

                return unitName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CALRALIA证书获取单位名称异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetUnitNameForPersonKey()
        {

            try
            {
                // Returns the FriendlyName directly, skipping the extension and subject parsing
                // that GetCertUnitName does first.
                return GetPUName();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CALRALIA证书获取单位名称异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public string GetPUName()
        {
            try
            {
                // Same lazy load as the other signing getters. Errors here go to WriteLog instead
                // of ShowLog and give "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.FriendlyName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 读取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The expiry value is returned exactly as the library gives it, with no parsing or
                // formatting here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取DN
        /// </summary>
        /// <param name="WhichDN">SignCert还是EncCert</param>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not read. For either value the result is the signing certificate's
                // issuer, not the encryption certificate's DN and not a subject.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Issuer;
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取签名证书主题
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                // Uses the same parsing as GetCertUnitName through GetCertConext. When that
                // returns "", the empty byte array makes the X509Certificate2 constructor throw,
                // and the catch here returns "".
                X509Certificate2 x509 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext()));
                return x509.Subject.ToString();

            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取证书使用者异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {

                // Content is handed out as text; callers in this class turn it into UTF-8 bytes
                // and parse it as a certificate.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Content;
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not passed on; the library call receives only the text. On failure
                // the log also records the original text.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA签名异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Client端验签
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The collection is needed here only to build a certificate from the caller's
                // base64, so it is recreated if CAClose cleared it. nDigest, strAddress, intPort
                // and intSerVerify are not read.
                if (certX == null)
                {
                    certX = new CertificateCollectionXClass();
                }
                // The certificate being verified is kept in a local, so SignCer stays the own one.
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // PKCS1Verify reports a valid signature as 0, compared here through its ToString
                // text. A 0 maps to "1" (valid), while any other code or an exception maps to "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("CALRALIA验签异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Server端验签
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always returns "0" whatever the input, so server-side verification never reports
            // success here.
            return "0";
        }

        /// <summary>
        /// 读取加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Unlike the encryption and decryption paths, this loads EncCer only when it is
                // null, so it returns whichever encryption certificate was loaded last.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;

            }
            catch (Exception e)
            {
                ShowLog("CALRALIA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        ///加密 
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;
            // A path to an existing file selects the file certificate. Any other path, including
            // null or empty, for which File.Exists is false, selects the hardware key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tCALRALIA使用软证书加密");
                    // The PEM armor lines are removed, then every CR and LF is stripped, leaving
                    // bare base64 for CreateCertificateBase64. A file holding "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----\r\n" becomes
                    // "MIIB...".
                    string CerB64 = File.ReadAllText(strCertPath)
                                .Replace("-----BEGIN CERTIFICATE-----", "")
                                .Replace("-----END CERTIFICATE-----", "")
                                .Replace("\r\n", "");
                    CerB64 = CerB64.Replace("\r", "");
                    CerB64 = CerB64.Replace("\n", "");
                    // The shared collection builds the certificate, so CAInit must have run first;
                    // otherwise the exception here gives "".
                    CertificateX fileCer = certX.CreateCertificateBase64(CerB64);
                    result = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CALRALIA证书公钥加密异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tCALRALIA使用CA锁加密");
                    // The return value is not checked. If nothing loads, EncCer keeps its earlier
                    // value; if it is null, PublicEncrypt throws and the result is "".
                    InitEncCer();
                    result = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CALRALIA读Key加密异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate is reloaded on every call. A null or empty plaintext,
                // not an exception, switches to the legacy path, and OldCAInit must run first
                // because InitOldEncCer configures the collection it creates. An exception from
                // the current library returns "" without trying the legacy path.
                InitEncCer();
                string result = EncCer.PrivateDecrypt(strData);
                if (result == null || result == "")
                {
                    OldCAInit();
                    return GetOldDecryptSK(strData);
                }
                return result;
            }
            catch (Exception ex)
            {
                ShowLog("CALRALIA数据解密异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 老数据解密
        /// </summary>
        public string GetOldDecryptSK(string strData)
        {
            string decrypted = "";
            string result = "";
            byte[] bytes = null;
            try
            {
                // The result is not checked. EncCer2 keeps any earlier value or stays null, and in
                // the null case the first PrivateDecrypt throws and "" is returned.
                InitOldEncCer();
                // The ciphertext is a list of chunks joined by "★", each decrypted separately;
                // input without "★" is a single chunk. Each decrypted chunk is base64 text whose
                // bytes are decoded as UTF-8 and appended, so "c1★c2" gives text(c1) followed by
                // text(c2).
                string[] parts = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i];
                    decrypted = EncCer2.PrivateDecrypt(part);
                    // One empty chunk makes the whole result "", even when earlier chunks
                    // decrypted. A chunk that is not valid base64 throws in FromBase64String and
                    // also gives "".
                    if (decrypted == "")
                    {
                        return "";
                    }
                    else
                    {
                        bytes = System.Convert.FromBase64String(decrypted);
                        // A chunk whose base64 decodes to no bytes adds nothing, but the loop goes
                        // on to the next chunk.
                        if (bytes != null && bytes.Length != 0)
                        {
                            result = result + System.Text.Encoding.UTF8.GetString(bytes);
                        }
                    }
                }
                return result;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA老数据解密异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public bool InitOldEncCer()
        {

            try
            {
                // Uses the same configuration as InitEncCer (quiet mode, interface 3, provider,
                // key usage 0x10, issuer list) on the second collection. The chosen certificate is
                // cast to the second library's concrete class, and no Quiet is set on it. A null
                // collection or a failed cast is logged and gives false.
                CertificateCollectionO.Quiet = 1;
                CertificateCollectionO.CryptoInterface = 3;
                CertificateCollectionO.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionO.CF_KeyUsage = 0x10;//解密-密钥加密密钥
                CertificateCollectionO.CF_Issuer_Contains = GetIssuer();
                int retValue = CertificateCollectionO.Load(); //加载能加载到的证书
                if (retValue == 0)
                {
                    return false;
                }
                else
                {
                    if (retValue == 1)
                    {
                        // When the load finds no certificate, EncCer2 is left unchanged and false
                        // is returned.
                        EncCer2 = (CertificateLib.CertificateXClass)CertificateCollectionO.GetAt(0); //直接用加载到的证书
                    }
                    else
                    {
                        EncCer2 = (CertificateLib.CertificateXClass)CertificateCollectionO.SelectCertificateDialog();  //选择证书
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA老加密证书初始化异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 创建JS驱动代码
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds page script that mirrors the server flow on the page's ActiveX objects. The
            // script finds them by id through $$, using the ids declared by EpClientObj. Errors
            // inside the script are raised through ThrowEx instead of being turned into empty
            // values.
            StringBuilder sb = new StringBuilder();
            // The issuer list and, below, the license key are inserted inside single-quoted script
            // strings, so their text becomes part of the script source.
            string CALRALIAIssuer = GetIssuer();
            // The app setting LNNLicenseKey is read; when it is missing or empty, a fixed
            // placeholder text goes into the script. QianZhangInfo calls ReadImgData only when the
            // key is neither 'null' nor empty.
            string liceseeky = ConfigurationManager.AppSettings["LNNLicenseKey"];
            if (string.IsNullOrEmpty(liceseeky))
            {
                liceseeky = "YOUR_LICENSE_KEY";
            }
            // Script globals shared by the functions below: SignCer and EncCer come from the
            // current page object, and OldEncCer from the legacy one. The decode64 that follows
            // returns '' for input whose length is not a multiple of 4 or that holds characters
            // outside the base64 alphabet, and Decrypt1 treats that '' as failure.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            //解密用 
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            //签名证书
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CALRALIAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // The script's InitSignCer and InitEncCer repeat the server filters, with '32' and
            // '16' as the decimal forms of 0x20 and 0x10. Both use the same page collection, so
            // each call re-filters it. Quiet is set on the chosen certificate only when one was
            // actually chosen.
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CALRALIAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            //判断客户端证书
            sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {   
                try{
                 InitSignCer();
                 InitEncCer();
                    if(SignCer ==null){return false;} 
                        else if((SignCer.Issuer.indexOf('CFCA')!='-1') && (SignCer.Subject.indexOf('LNWLZB')!='-1')){return true;}
                        else if(SignCer.Issuer.indexOf('LNCA')!='-1'){return true;}
                        else if(SignCer.Issuer.indexOf('BJCA')!='-1') {return true;}
                        else if(SignCer.Issuer.indexOf('AnXin')!='-1'&&SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}
                        else if(SignCer.Issuer.indexOf('SHECA')!='-1'&&SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}
                        else if(SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}
                        else{return false;}
                    }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //读取序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //读取证书信息
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //读取签名证书
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //读取加密证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //读取登录设备
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //读取使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //读取证书有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //读取签章
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + liceseeky + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验签
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密
            sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData){try{ 
                           if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); 
                           if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}return rtn;
                    } catch(ex) { ThrowEx('解密过程出现异常');}}");
            //PIN缓存
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //证书颁发者 
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //老解密 
            sb.AppendLine("function InitOldEncCer(){ try{ $$('CertificateCollectionO').Quiet = 1;$$('CertificateCollectionO').CryptoInterface = 3; $$('CertificateCollectionO').CF_KeyUsage = '16';$$('CertificateCollectionO').CF_Issuer_Contains = '" + CALRALIAIssuer + "';$$('CertificateCollectionO').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionO').Load(); if(rtn == 1){ OldEncCer = $$('CertificateCollectionO').GetAt(0);} else{ OldEncCer = $$('CertificateCollectionO').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Script version of GetOldDecryptSK with the same "★" splitting and abort-on-empty
            // rule. decode64 returns one character per decoded byte, so each chunk is then decoded
            // as UTF-8 to match the server result.
            sb.AppendLine("function Decrypt1(JiaMiData){try{if (JiaMiData == '')return '';InitOldEncCer();var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = OldEncCer.PrivateDecrypt(OrgstrData[i]);if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += decodeURIComponent(escape(rtn));else return '';}}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            // InitClientCert runs both inits, then applies CheckCert's issuer and subject tests in
            // the same order, except that the third issuer test passes with no extension code
            // check. VerifyData returns false for empty inputs or a null certificate and treats a
            // 0 from PKCS1Verify as valid. Decrypt returns '' for empty input and calls Decrypt1
            // when the current decryption yields '' or null.
            return sb;
        }
        /// <summary>
        /// 创建JS驱动加载代码
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Each tag's id is the name the generated script looks up with $$, so renaming one
            // here means changing the matching lookups too. Width and height 0 keep the objects
            // invisible.
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionO'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            sb.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        //判断驱动类型
        public override string ZhengShuType()
        {
            return "2";
        }
        public override int CheckUserPin(string strPwd)
        {
            // The control is added to a hidden form between BeginInit and EndInit, so the ActiveX
            // object exists before CheckUserPin is called on it. The library's code is returned as
            // given, an exception gives 2, and the finally block always closes the form and
            // disposes the control.
            AxDocEdit axAxControl = null;
            Form hideForm = null;

            try
            {
                axAxControl = new AxDocEdit();
                hideForm = new Form();
                axAxControl.BeginInit();
                hideForm.Controls.Add(axAxControl);
                axAxControl.EndInit();

                int rtn = axAxControl.CheckUserPin(100, strPwd, "");
                if (rtn == 1)
                {
                    return 1;
                }

                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CALRALIA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // 确保正确关闭惟一的使用窗口，以结束进程  
                if (hideForm != null)
                {
                    hideForm.Close();
                }
                if (axAxControl != null)
                {
                    axAxControl.Dispose();
                }
            }
        }
        public override string GetDeviceNum()
        {
            try
            {
                // A new library object is created on each call, device index 0 is read, and the
                // value is returned through ToString.
                CertXClass certXClass = new CertXClass();
                return certXClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // lic is not read, so this returns the same value as GetDeviceNum.
                CertXClass certXClass = new CertXClass();
                return certXClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetDevCompany()
        {
            try
            {
                // Same pattern as GetDeviceNum, reading the device maker for index 0.
                CertXClass certXClass = new CertXClass();
                return certXClass.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CALRALIA驱动获取介质厂商异常：" + e.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //证书类型
        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            // This local certX hides the field. The check uses its own collection with no issuer
            // filter and Quiet = 0. When SignCer is already held, that certificate is the one
            // checked.
            CertificateX certX = null;
            // A fresh collection is loaded on every call, with only the 0x20 key-usage filter set.
            CertificateCollectionX certcol = null;
            try
            {

                certcol = new CertificateCollectionXClass();
                certcol.CF_KeyUsage = 0x20;

                certcol.Quiet = 0;
                certcol.DEBUG = 0;
                int result = certcol.Load(); //加载能加载到的证书
                // The load count is checked before SignCer, so a count of 0 gives "0" even when a
                // signing certificate is already held.
                if (result == 0)
                {
                    return "0";
                }

                if (SignCer != null)
                {
                    certX = SignCer;
                }
                else if (result == 1)
                {
                    certX = certcol.GetAt(0); //直接用加载到的证书
                }
                else
                {
                    certX = certcol.SelectCertificateDialog();  //选择证书
                }
                // The issuer and subject tests run as an else-if chain, so only the first issuer
                // match decides. A certificate that matches the third issuer test but has no
                // accepted code gets "0", even if its subject has the marker that the last test
                // would accept.
                X509Certificate2 x509 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(certX.Content));
                if (x509.Issuer.Contains("CFCA") && x509.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }
                else if (x509.Issuer.Contains("LNCA"))
                {
                    return "1";
                }
                else if (x509.Issuer.Contains("BJCA"))
                {
                    // The code is read from one extension the same way as in GetCertUnitName:
                    // UTF-8 decoding, then the first two characters dropped. Only three fixed
                    // codes pass; for example, raw bytes 0C 04 followed by "2354" give "2354" and
                    // "1". A missing extension leaves "" and falls through to "0".
                    string code = "";
                    X509ExtensionEnumerator ex = x509.Extensions.GetEnumerator();
                    while (ex.MoveNext())
                    {


                        X509Extension x509Extension = ex.Current;
                        if (x509Extension.Oid.Value == "1.2.156.112562.2.1.1.30")
                        {
                            code = System.Text.Encoding.UTF8.GetString(x509Extension.RawData);
                            code = code.Substring(2);
                        }

                    }

                    if (code.Equals("2398") || code.Equals("2354") || code.Equals("2637"))
                    {
                        return "1";
                    }
                }
                else if (x509.Issuer.Contains("AnXin") && x509.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }
                else if (x509.Issuer.Contains("SHECA") && x509.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }
                else if (x509.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }


                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA判断本项目锁异常：" + e.Message + Environment.NewLine + "LNNCA错误堆栈为：" + e.StackTrace);
                return "0";
            }
            finally
            {
                certcol = null;
                certX = null;
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        //获取自验签数据
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may change it freely. It holds
            // three fixed base64 values under the original-data, public-certificate and
            // signature-value keys.
            Dictionary<string, string> _dictionary = new Dictionary<string, string>();
            _dictionary.Add("数据原文","MQ==");
            _dictionary.Add("数据公钥","MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g=="); 
            _dictionary.Add("数据签名值","MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q=="); 
            return _dictionary;
        }
        public override string GetCertSKID()
        {
            // Reloads the encryption certificate on every call. If loading fails, EncCer can be
            // null and "" is returned.
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
