/*
 * Picks a signing certificate and an encryption certificate from the local certificate store
 * through a COM certificate library, filtering by key usage and issuer. It then reads their
 * fields, signs and verifies data, and encrypts or decrypts session key text with them for the
 * host's CommonCA contract. CAInit creates one shared collection object, which both certificate
 * loaders reuse, along with the file-based encryption path. The verify methods create it lazily if
 * it is missing. The two certificate fields are filled by CertInit, or on first use by each
 * getter. Server-side verification tries the library's PKCS#1 check first, then falls back in
 * fixed order through four late-bound COM components, caching each instance. The remaining members
 * emit HTML and script fragments for the client page, report constant capability values, or host
 * ActiveX controls in a hidden Form to read a device serial or check a PIN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using HSICCERTXLib;
using System.Reflection;
using NorvoBex;

namespace CertificateClient14
{
    /// <summary>
    /// 北京CA4.0 Client
    /// </summary>
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by LoadSignCertificate. The getters and SignData reload it
        /// whenever it is still null, and CAClose clears it so the next call reloads.
        /// </summary>
        private CertificateLib.CertificateXClass certSignCQ = null;
        /// <summary>
        /// Encryption certificate chosen by LoadEncryptCertificatecq. GetCertEncrypt, the non-file
        /// path of GetEncryptSK and GetDecryptSK read it.
        /// </summary>
        private CertificateLib.CertificateXClass certEncryptCQ = null;
        /// <summary>
        /// One collection object is shared by both loaders, so its filter properties keep whatever
        /// the most recent loader set. DataVerify, DataVerifyOnServer and GetEncryptSK also use it
        /// to parse Base64 certificates.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass certCollecyionCQ;
        /// <summary>
        /// Cached late-bound COM instance for DataVerifybyHs. Like cexXX (DataVerifybyZtCom),
        /// cexXXX (DataVerifyByFsCom) and cexSign (DataVerifyByShCom), it is created on first use
        /// and kept for the object's life; CAClose does not reset these four.
        /// </summary>
        private object cexX;
        private object cexXX;
        private object cexXXX;
        private object cexSign;
        /// <summary>
        /// Returned unchanged by GetProgID; the constructor fills it with two empty strings.
        /// </summary>
        private string[] _progid;

        public CaCertificateProvider3()
        {
            _progid = new string[] { "", "" };
        }

        public override int CAType()
        {
            // Constant type code reported to the host; nothing in this class reads it.
            return 170;
        }

        /// <summary>
        /// 颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The issuer value read from the CAClientIssuer app setting is matched as a substring
            // (CF_Issuer_Contains) by both loaders, and EpClientJS inserts it into the client
            // script. A missing or empty setting falls back to the built-in literal.
            string issuer = global::System.Configuration.ConfigurationManager.AppSettings["CAClientIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "BJCA";
            }
            return issuer;
        }

        /// <summary>
        /// 初始化CA控件。
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public override int CAInit(int site)
        {
            try
            {
                // Only the shared collection is created here, and the site argument is not used.
                // Returns 1 on success; if the COM class cannot be created, it logs the error and
                // stack trace and returns 0.
                certCollecyionCQ = new CertificateLib.CertificateCollectionXClass();


                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取进度名称=》
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // The same array instance is returned on every call, so a caller that writes into it
            // changes what later callers see.
            return _progid;
        }

        /// <summary>
        /// 释放CA控件初始化资源。
        /// </summary>
        public override void CAClose()
        {
            // Only the collection and the two certificate references are dropped; the cached
            // verifier instances survive.
            certCollecyionCQ = null;
            certSignCQ = null;
            certEncryptCQ = null;
        }


        /// <summary>
        /// 本部门设置签名证书
        /// </summary>
        /// <returns></returns>
        public bool LoadSignCertificate()
        {
            try
            {

                // Quiet mode, crypto interface, provider module, key usage and issuer are all set
                // before Load, because Load returns how many certificates match the filters set at
                // that moment.
                certCollecyionCQ.Quiet = 1;//控制不弹提示
                certCollecyionCQ.CryptoInterface = 3;//加载CSP标准库
                certCollecyionCQ.ProviderModuleName = "BJCA CSP Standard";
                //加载签名证书，KeyUsage=32为签名
                certCollecyionCQ.CF_KeyUsage = 32;
                certCollecyionCQ.CF_Issuer_Contains = this.GetIssuer();
                // The count decides the branch below; the collection keeps the loaded items so
                // GetAt(0) can read the first one.
                int myCertCount = certCollecyionCQ.Load();


                //判断签名证书加载结果，如果找到一个符合条件的证书则直接使用，如
                //果不止一个符合条件的证书或找不到符合条件的证书则弹出一个选择证
                //书的对话框供用户选择证书
                if (myCertCount == 0)
                {
                    // certSignCQ keeps its previous value, which is null on a first call, so each
                    // getter's null check will try loading again on the next call.
                    return false;
                }
                else if (myCertCount == 1)
                {
                    // With exactly one match, the certificate is taken without any UI.
                    certSignCQ = certCollecyionCQ.GetAt(0) as CertificateLib.CertificateXClass;
                    return true;
                }
                else
                {
                    // The dialog's return value is cast with as, so a result of another type
                    // leaves certSignCQ null while the method still returns true.
                    certSignCQ = certCollecyionCQ.SelectCertificateDialog() as CertificateLib.CertificateXClass;
                    return true;
                }

            }
            catch (Exception myError)
            {
                // Any COM error from filtering, loading or the dialog is swallowed and reported
                // only as false, with no log entry.
                return false;
            }

        }


        /// <summary>
        /// 添加部门加密证书
        /// </summary>
        /// <returns></returns>
        public bool LoadEncryptCertificatecq()
        {
            // Works like LoadSignCertificate but filters on key usage 16 and stores the result in
            // certEncryptCQ. Because the collection is shared, running this after the signing
            // loader replaces its key usage filter.
            try
            {

                certCollecyionCQ.Quiet = 1;//控制不弹提示
                certCollecyionCQ.CryptoInterface = 3;//加载CSP标准库
                certCollecyionCQ.ProviderModuleName = "BJCA CSP Standard";
                //加载加密证书，KeyUsage=16为加密
                certCollecyionCQ.CF_KeyUsage = 16;
                certCollecyionCQ.CF_Issuer_Contains = this.GetIssuer();
                // The match count drives the same 0, 1 or many branching as the signing loader.
                int myCertCount = certCollecyionCQ.Load();


                //判断加密证书加载结果，如果找到一个符合条件的证书则直接使用，如
                //果不止一个符合条件的证书或找不到符合条件的证书则弹出一个选择证
                //书的对话框供用户选择证书
                if (myCertCount == 0)
                {
                    // certEncryptCQ keeps its previous value, so GetCertEncrypt's null check will
                    // retry on its next call.
                    return false;
                }
                else if (myCertCount == 1)
                {
                    certEncryptCQ = certCollecyionCQ.GetAt(0) as CertificateLib.CertificateXClass;
                    return true;
                }
                else
                {
                    // With more than one match, the library's selection dialog decides, and the as
                    // cast may yield null.
                    certEncryptCQ = certCollecyionCQ.SelectCertificateDialog() as CertificateLib.CertificateXClass;
                    return true;
                }
            }
            catch (Exception myError)
            {
                return false;
            }

        }

        /// <summary>
        /// 初始化数字证书。
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public override int CertInit(int site, string certid, string pass)
        {
            try
            {
                // Both loads must succeed. The && short-circuits, so the encryption certificate is
                // not loaded when no signing certificate is found. For example, two signing
                // certificates and one encryption certificate give a selection dialog for signing,
                // an automatic pick for encryption, and a return of 1. The site, certid and pass
                // arguments are not used.
                if (LoadSignCertificate() == true && LoadEncryptCertificatecq() == true)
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
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取用户证书SN。
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy-load pattern shared by the getters. If loading fails, certSignCQ stays
                // null, the property access throws, and the catch logs the error and returns an
                // empty string.
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }

                return certSignCQ.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取用户证书文号（暂时采用FriendlyName实现）。
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }
                // FriendlyName is what this provider returns for the unit-name query.
                return certSignCQ.FriendlyName;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效期止(yyyy-MM-dd HH:mm:ss)
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }
                   // NotAfterSystemTime is returned exactly as the library formats it.
                   return certSignCQ.NotAfterSystemTime;

            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书绑定信息。
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string signDN)
        {
            try
            {
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }
                // The signDN argument is ignored; the result is the Issuer string of the signing
                // certificate.
                return certSignCQ.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书数据。
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }

                // Returns the library's Content string for the signing certificate, which
                // GetCertEncrypt mirrors for the encryption certificate.
                return certSignCQ.Content;

            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 用户签名
        /// </summary>
        /// <param name="clearText"></param>
        /// <returns></returns>
        public override string SignData(string clearText, short Attached)
        {
            try
            {
                if (certSignCQ == null)
                {
                    LoadSignCertificate();
                }
                // PKCS1String signs clearText with the signing certificate. Attached is not used,
                // so the output always has the PKCS#1 form named in T_SignInfo. A failure logs the
                // clear text along with the error.
                return certSignCQ.PKCS1String(clearText);
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace + "clearText:" + clearText);
                return "";
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cert"></param>
        /// <param name="signValue"></param>
        /// <returns></returns>
        public override string DataVerify(string data, string cert, string signValue, short Attached, string content, short flag, short baseEncodingType)
        {
            try
            {

                // The collection is created here if needed, so verification works even when CAInit
                // was never called.
                if (certCollecyionCQ == null)
                {

                    certCollecyionCQ = new CertificateLib.CertificateCollectionXClass();
                }
                // The cert argument is passed straight to CreateCertificateBase64, with no PEM
                // header or footer stripping, unlike DataVerifyOnServer.
                CertificateLib.CertificateXClass verifyCert = certCollecyionCQ.CreateCertificateBase64( cert )as CertificateLib.CertificateXClass;
                // The result is compared through ToString against "True", which is how a .NET true
                // prints. Valid returns "0" and invalid returns "-1"; Attached, content, flag and
                // baseEncodingType are not used.
                if (verifyCert.PKCS1Verify(signValue, data).ToString() == "True")
                {
                    return "0";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {

                // Any exception is logged with the data, certificate and signature and counts as a
                // failed verification.
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace + "clearText:" + data + "pinCert:" + cert + "signValue:" + signValue);
                return "-1";
            }
        }

        /// <summary>
        /// 服务值验证签名
        /// </summary>
        /// <param name="ClearText"></param>
        /// <param name="pinCert"></param>
        /// <param name="signValueByHex"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string ClearText, string pinCert, string signValueByHex)
        {
            try
            {
                string returnValue = "0";
                string isVerify = "";
                // The IsVerifyOnServer setting controls the check. "-1" turns verification off, so
                // every call reports success "0". A missing or empty value becomes "0", and any
                // value other than "-1" runs the checks.
                isVerify = global::System.Configuration.ConfigurationManager.AppSettings["IsVerifyOnServer"];
                if (string.IsNullOrEmpty(isVerify))
                {
                    isVerify = "0";
                }
                if (isVerify == "-1")
                {
                    return "0";
                }
                if (certCollecyionCQ == null)
                {
                    certCollecyionCQ = new CertificateLib.CertificateCollectionXClass();
                }
                // PEM header and footer markers are removed before Base64 parsing; line breaks are
                // left in place.
                CertificateLib.CertificateXClass verifyCert = certCollecyionCQ.CreateCertificateBase64(pinCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")) as CertificateLib.CertificateXClass;

                // The primary check is the library's own PKCS#1 verify with the hex signature
                // value and clear text.
                if (verifyCert.PKCS1Verify(signValueByHex, ClearText).ToString() == "True")
                {
                    returnValue = "0";
                }
                else
                {
                    // In the fallback chain, each verifier runs only when the one before it
                    // returned "-1", and the first "0" ends the chain. For example, if the PKCS#1
                    // check fails, DataVerifybyHs returns "-1" and DataVerifybyZtCom returns "0",
                    // the result is "0" and the last two components are never created. Each
                    // fallback catches its own exceptions and returns "-1", so a broken component
                    // just passes control to the next one.
                    returnValue = DataVerifybyHs(ClearText, pinCert, signValueByHex);
                    if (returnValue == "-1")
                    {
                        returnValue = DataVerifybyZtCom(ClearText, pinCert, signValueByHex);
                        if (returnValue == "-1")
                        {
                            returnValue = DataVerifyByFsCom(ClearText, pinCert, signValueByHex);
                            if (returnValue == "-1")
                            {
                                returnValue = DataVerifyByShCom(ClearText, pinCert, signValueByHex);
                                if (returnValue == "-1")
                                {
                                    return "-1";
                                }

                            }
                        }
                    }
                }
                return returnValue;
            }
            catch (Exception ex)
            {

                // An exception outside the fallbacks, such as a null pinCert or a certificate that
                // will not parse, is logged at error level and treated as a failed verification.
                this.WriteLog(CABase.LogLevel.Error, "JSIcc_V5_Client DataVerifyOnServer Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }

        /// <summary>
        /// Calls the COM component late-bound through InvokeMember, so no interop types are needed.
        /// The instance is created from a fixed CLSID on the first call and reused from cexX
        /// afterwards.
        /// </summary>
        private string DataVerifybyHs(string ClearText, string pinCert, string signValueByHex)
        {
            try
            {
                object sRet;
                if (cexX == null)
                {
                    Type comType = System.Type.GetTypeFromCLSID(new Guid("69750007-3B13-4B69-9998-B83407BAC56F"));
                    cexX = global::System.Activator.CreateInstance(comType);
                }
                // Seven arguments go in the order the COM method takes them, with clear text first
                // and the trailing numeric values typed as short. The result is converted to a
                // string at once.
                sRet = cexX.GetType().InvokeMember("Alvorio_VerifyPkcs7AndReturnContent", System.Reflection.BindingFlags.InvokeMethod, null, cexX, new object[]
                    { ClearText, pinCert, signValueByHex, (short)0, "", (short)0, (short)1 }).ToString();
                // The method returns content rather than a boolean, so any non-empty result other
                // than "-1" counts as a successful verification.
                if (sRet != null && System.Convert.ToString(sRet) != "-1" && System.Convert.ToString(sRet) != "")
                {
                    return "0";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "JSIcc_V5_Client DataVerifybyHs Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }

        private string DataVerifybyZtCom(string ClearText, string pinCert, string signValueByHex)
        {
            try
            {
                object sRet;
                if (cexXX == null)
                {
                    // The instance is created once from its CLSID and cached in cexXX.
                    Type comType = System.Type.GetTypeFromCLSID(new Guid("8E986C02-BDA2-4D5F-9DCE-023363EF35B9"));
                    cexXX = global::System.Activator.CreateInstance(comType);
                }
                // The argument order here is certificate, clear text, signature, unlike
                // DataVerifybyHs, which takes clear text first.
                sRet = cexXX.GetType().InvokeMember("VerifyData", System.Reflection.BindingFlags.InvokeMethod, null, cexXX, new object[]
                    { pinCert, ClearText, signValueByHex });
                // Only a result that prints as "True" counts as success; null or any other value
                // gives "-1".
                if (sRet != null && sRet.ToString() == "True")
                {
                    return "0";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "JSIcc_V5_Client LoadCertificatecq Error:" + ex.Message + System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }

        private string DataVerifyByFsCom(string ClearText, string pinCert, string signValueByHex)
        {
            try
            {
                object sRet;
                if (cexXXX == null)
                {
                    // The instance is created once from its CLSID and cached in cexXXX.
                    Type comType = System.Type.GetTypeFromCLSID(new Guid("954552AF-EDD3-440F-A395-595BFD3B92FD"));
                    cexXXX = global::System.Activator.CreateInstance(comType);
                }
                // Calls the same method name as DataVerifyByShCom, but on a different COM class,
                // with arguments in the order certificate, clear text, signature.
                sRet = cexXXX.GetType().InvokeMember("WebVerifyP7SignedMsgBase64", System.Reflection.BindingFlags.InvokeMethod, null, cexXXX, new object[]
                    { pinCert, ClearText, signValueByHex });
                if (sRet != null && System.Convert.ToString(sRet) == "True")
                {
                    return "0";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "JSIcc_V5_Client LoadCertificatecq Error:" + ex.Message + System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }
        private string DataVerifyByShCom(string ClearText, string pinCert, string signValueByHex)
        {
            try
            {
                if (cexSign == null)
                {
                    // The instance is created once from its CLSID and cached in cexSign.
                    Type comType = System.Type.GetTypeFromCLSID(new Guid("91B35ABF-6D02-46F4-B298-BB7E7BB98BD9"));
                    cexSign = global::System.Activator.CreateInstance(comType);
                }
                // Convert.ToBoolean turns a null result into false. A string other than "True" or
                // "False" throws and ends in the catch, which returns "-1".
                if (System.Convert.ToBoolean(cexSign.GetType().InvokeMember("WebVerifyP7SignedMsgBase64", System.Reflection.BindingFlags.InvokeMethod, null, cexSign, new object[]
                    { pinCert, ClearText, signValueByHex })))
                {
                    return "0";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "DataVerifyByShCom Error:" + ex.Message + System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }


        /// <summary>
        /// 获取部门加密证书Content。
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                if (certEncryptCQ == null)
                {
                    // If loading fails, certEncryptCQ stays null, so reading Content throws and
                    // the catch returns an empty string.
                    LoadEncryptCertificatecq();
                }          

                return this.certEncryptCQ.Content;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 加密SK值
        /// </summary>
        /// <param name="spareSK"></param>
        /// <param name="certFileName"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string spareSK, string certFileName)
        {
            // Splits spareSK into chunks of at most 100 characters, each encrypted on its own. For
            // length 250, the loop runs 250/100 = 2 times for characters 0–99 and 100–199, and the
            // remainder check (200 < 250) adds characters 200–249, giving three chunks. For
            // exactly 200 there are two chunks and no remainder. A length of 100 or less,
            // including empty, gives one chunk.
            System.Collections.Generic.List<string> arraySK = new System.Collections.Generic.List<string>();
            if (spareSK.Length > 100)
            {
                string _spareSK = "";
                int i = 0;
                for (; i < spareSK.Length / 100; i++)
                {
                    _spareSK = spareSK.Substring(i * 100, 100);
                    arraySK.Add(_spareSK);
                }
                if (i * 100 < spareSK.Length)
                {
                    _spareSK = spareSK.Substring(i * 100, spareSK.Length - i * 100);
                    arraySK.Add(_spareSK);
                }
            }
            else
            {
                arraySK.Add(spareSK);
            }


            string EncryptValue = "";
            // If certFileName names an existing file, the recipient's certificate is read from it;
            // otherwise the locally selected encryption certificate is used.
            if (global::System.IO.File.Exists(certFileName))
            {
                try
                {
                    ShowLog("开始从文件加载证书。");
                    // The PEM markers and Environment.NewLine sequences are removed so that only
                    // Base64 text reaches the parser.
                    string cert = global::System.IO.File.ReadAllText(certFileName).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(global::System.Environment.NewLine, "");
                    cert = cert.Replace("-----BEGIN CERTIFICATE-----", "");
                    cert = cert.Replace("-----END CERTIFICATE-----", "");
                    // Relies on certCollecyionCQ already existing, created by CAInit or by one of
                    // the verify methods.
                    CertificateLib.CertificateXClass fileCertificate = certCollecyionCQ.CreateCertificateBase64(cert) as CertificateLib.CertificateXClass;
                    foreach (string v in arraySK)
                    {
                        // Each ciphertext is followed by ★ and the trailing separators are
                        // trimmed, so three chunks give three ciphertexts joined by two ★.
                        // GetDecryptSK splits on the same character.
                        EncryptValue += fileCertificate.PublicEncrypt(v) + "★";
                    }

                    return EncryptValue.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("从数据库加载证书。");
                    // The load result is not checked. If no encryption certificate is found and
                    // none was loaded earlier, PublicEncrypt throws and the catch returns an empty
                    // string.
                    LoadEncryptCertificatecq();
                    foreach (string v in arraySK)
                    {
                        EncryptValue += certEncryptCQ.PublicEncrypt(v) + "★";
                    }

                    return EncryptValue.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                    return "";
                }

            }


        }

        /// <summary>
        /// 解密加密的SK值--返回值有可能为空-请注意加以判断
        /// private
        /// </summary>
        /// <param name="eStr"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string eStr)
        {
            string returnValue = "";
            byte[] s = null;
            string[] arrayE = null;
            try
            {
                // The encryption certificate is reloaded on every call, which can bring up the
                // selection dialog again when several certificates match.
                LoadEncryptCertificatecq();
                // Input produced by GetEncryptSK is split on ★; otherwise "@" is used. Input
                // containing neither character is treated as a single part.
                if (eStr.Contains("★"))
                {
                    arrayE = eStr.Split(new string[] { "★" }, StringSplitOptions.None);
                }
                else
                {
                    arrayE = eStr.Split(new string[] { "@" }, StringSplitOptions.None);
                }
                foreach (string v in arrayE)
                {
                    // Each part is decrypted with the private key, Base64-decoded and read as
                    // UTF-8, and the parts are joined in order. One failing part makes the whole
                    // result empty rather than partial.
                    s = global::System.Convert.FromBase64String(certEncryptCQ.PrivateDecrypt(v));
                    returnValue += global::System.Text.Encoding.UTF8.GetString(s);

                }
                return returnValue;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端加载JS
        /// </summary>
        public override global::System.Text.StringBuilder EpClientJS()
        {
            // Builds the script block written into the client page, one element per line.
            global::System.Text.StringBuilder returnValue = new global::System.Text.StringBuilder();
            string issuer = this.GetIssuer();
            // The LTSVRIP app setting falls back to a built-in host and port literal. The value is
            // inserted between two string-table fragments further down.
            String ltSvrIP = global::System.Configuration.ConfigurationManager.AppSettings["LTSVRIP"];
            if (string.IsNullOrEmpty(ltSvrIP))
            {
                ltSvrIP = "203.0.113.221:40102";
            }

            string APPPath = "/";
            if (System.Web.HttpContext.Current != null)
            {
                APPPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/ep_client/";
            }
            string timeJS = "?v=2016";
            if (System.Web.HttpContext.Current != null)
            {
                timeJS = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/ep_client/?v=2016" + System.DateTime.Now.Millisecond.ToString() + "";
            }
            // The script paths are fixed and rooted at /ep_client/, independent of the application
            // path.
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/js.css\" type=\"text/javascript\">%3c/script%3e'));</script>");
            returnValue.AppendLine("<script src=\"/ep_client/js.css\" type=\"text/javascript\"></script>");
            // Fragments come from the string table by numeric id, and the issuer is spliced
            // between each of the two pairs here.
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2038498) + issuer + global::StringTable.StringTable.GetString2(2039096));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2039550) + issuer + global::StringTable.StringTable.GetString2(2040146));
            //js当前文件加载，因为本JS中需要使用对象，需要时间。所以直接用document.write写入
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/lib/PDFObject/pdfobject.js\"type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            // Each library is written with document.write, so the browser loads them in the order
            // these lines appear.
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/WebCA.min.js?v=2016\"type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/base64.js?v=2016\"type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/grcode.js?v=2016\"type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/CertVerify.js?v=2016\" type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/crypto.js?v=2016\" type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/CertMinJs.js?v=2016\"type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/compress.js?v=2016\" type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            returnValue.AppendLine("<script type=\"text/javascript\">document.write(unescape('%3Cscript src=\"/ep_client/jscore/webos.min.js?v=2016\" type=\"text/javascript\"%3E%3C/script%3E'));</script>");
            // The server address setting is spliced between this pair of string-table fragments.
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(1229638) + ltSvrIP + global::StringTable.StringTable.GetString2(2040594));
            // The remaining string-table fragments are appended one per line, in this order.
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(1348160));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(1348578));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2041008));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2042208));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2043230));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2043614));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2044084));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2044670));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2045166));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(1035426));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(1233652));
            returnValue.AppendLine(global::StringTable.StringTable.GetString2(2045992));


            return returnValue;

        }
        /// <summary>
        /// 客户端插件加载材料。
        /// </summary>
        /// <returns></returns>
        public override global::System.Text.StringBuilder EpClientObj()
        {
            global::System.Text.StringBuilder returnValue = new global::System.Text.StringBuilder();

            // Each OBJECT tag embeds an ActiveX control by CLSID, and page scripts reach it
            // through its id. Only this first control gives a codeBase to install from.
            returnValue.AppendLine("<OBJECT id=hs_xsign_plugin classid=CLSID:4cb58908-7926-496b-8329-019495da1288 codeBase=IESign.ocx></OBJECT>");
            returnValue.AppendLine("<OBJECT id=ocx_toview classid=CLSID:AD81517A-54D0-4F29-B9AD-CDE29C3320AE></OBJECT>");
            returnValue.AppendLine("<OBJECT id=dscruner classid=clsid:F0129346-1895-4DF5-A1BA-ECAACCCEDD76></OBJECT>");
            returnValue.AppendLine("<OBJECT id=ocx_picedit classid=CLSID:E6BA9D47-001B-4BA8-879F-730EB115E7AE></OBJECT>");
            returnValue.AppendLine("<OBJECT id=ocx_peopleinfo classid=CLSID:C42E17EB-1982-4393-9014-FB9B1CC13569></OBJECT>");

            return returnValue;

        }
        /// <summary>
        /// 插件JS优化代码
        /// </summary>
        /// <returns></returns>
        public override global::System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this provider adds no extra script.
            global::System.Text.StringBuilder returnValue = new global::System.Text.StringBuilder();

            return returnValue;
        }

        /// <summary>
        /// OCX的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {

            // An empty string is reported for the control name.
            return "";
        }
        /// <summary>
        /// 返回ZPF表示时间戳,返回NOT表示不支持时间戳
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {

            return "ZPF";
        }
        /// <summary>
        /// 获取硬件的设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on each call and device index 0 is read. Errors are
                // logged and rethrown to the caller, unlike most members here, which return an
                // empty string.
                CertXClass certX = new CertXClass();
                
                return certX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 获取硬件的设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen serialReader = null;
            try
            {
                // The ActiveX wrapper is initialised inside a new Form between BeginInit and
                // EndInit, so the control has a container before its methods are called. The form
                // is never shown.
                serialReader = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(serialReader)).BeginInit();
                Form hostForm = new Form();
                hostForm.Controls.Add(serialReader);
                ((ISupportInitialize)(serialReader)).EndInit();
                // The license string is applied before ReadSerial, which is called with the
                // literal 4. A null serial is returned as an empty string.
                serialReader.XSAddAboutLicense(lic);
                string devserial = serialReader.ReadSerial(4);
                serialReader.Dispose();
                if (devserial == null)
                {
                    devserial = "";
                }
                return devserial;
            }
            catch (Exception ex)
            {
                ShowLog("Class Error:" + ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 检查用户pin码是否正确
        /// </summary>
        /// <param name="pin">pin值</param>
        /// <returns>成功返回0</returns>
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit editovalue = null;
            Form hostForm = null;
            try
            {
                // Uses the same hosting pattern as GetDeviceNumWithLic. The finally block closes
                // the form and disposes the control on every path, including after an exception.
                editovalue = new AxIWEBOALib.AxDocEdit();
                hostForm = new Form();
                ((global::System.ComponentModel.ISupportInitialize)(editovalue)).BeginInit();
                hostForm.Controls.Add(editovalue);
                ((global::System.ComponentModel.ISupportInitialize)(editovalue)).EndInit();
                // The literal 36 and an empty string are passed along with the PIN. A result of 1
                // is returned as 1, and any other value is passed through unchanged.
                int iresult = editovalue.CheckUserPin(36, pin, "");
                if (iresult == 1)
                {
                    return 1;
                }
                else
                {
                    return iresult; //返回已经经过-1修正的大于0为错。0为成功。
                }
            }
            catch (Exception Ex)
            {
                ShowLog("Class Error:" + Ex.Message + global::System.Environment.NewLine + "Error StackTrace:" + Ex.StackTrace);
                // Any exception while hosting the control or checking the PIN is reported as 2.
                return 2;
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                if (editovalue != null)
                {
                    editovalue.Dispose();
                }
            }
        }
        /// <summary>
        /// 证书种类
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Constant certificate kind reported to the host.
            return 1;
        }
        /// <summary>
        /// 证书能否用
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                // Returns an empty string on every call, with no certificate inspection.
                return "";
            }
            catch (Exception Ex)
            {
                return "-1";
            }
        }
        /// <summary>
        /// 数字证书信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // The SignDataType value of PKCS#1 matches the PKCS1String used by SignData and the
            // PKCS1Verify used by both verify methods.
            return new Dictionary<string, string> {
				{
					"SignMethod",
					"WEBPoint"
				},
				{
					"SecurityType",
					"INTERCHANGE1"
				},
				{
					"SignDataType",
					"PKCS#1"
				}
			};
        }

        /// <summary>
        /// 本产品是否需要检验根有效性
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Constant false, so the host is told that no root certificate check is needed for
            // this provider.
            return false;
        }

    }
}
