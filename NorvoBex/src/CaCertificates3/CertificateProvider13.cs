/*
 * Connects a smart-card certificate provider to the CommonCA contract. It loads a signing and an
 * encryption certificate through one shared CertificateLib collection, reads their fields, signs
 * and verifies data, seals and opens session keys, and emits client-side script and object markup.
 * CAInit must run first, because the load, verify and seal paths dereference the collection it
 * creates; CAClose drops that collection and both cached certificates. Getters load their
 * certificate on first use and keep it in a field. Server verification tries the library first,
 * then two late-bound COM components in turn, and most failures are logged and turned into empty
 * strings or status codes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Drawing;

namespace CaCertificates3 {
    /// <summary>
    /// Each override fills one slot of the base CommonCA contract; callers reach this provider only
    /// through those members.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA {
        /// <summary>
        /// Signing certificate, filled by LoadSignCertificate and read by most getters and by
        /// SignData; null until the first load and again after CAClose.
        /// </summary>
        private CertificateLib.CertificateXClass mCertificate;
        /// <summary>
        /// Encryption certificate, filled by LoadEncryptCertificate and used for sealing, opening
        /// and the key identifier.
        /// </summary>
        private CertificateLib.CertificateXClass mEncryptCertificate;
        /// <summary>
        /// Shared collection used both to load certificates from the device and to build
        /// certificates from base64 text; it is created in CAInit, or lazily in DataVerifyOnServer.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass mCertificates;
        /// <summary>
        /// COM instance for VerifyViaSignCom, created on its first call and reused afterwards.
        /// </summary>
        private object mSignComObject;
        /// <summary>
        /// COM instance for VerifyViaFallbackCom, cached the same way.
        /// </summary>
        private object mFallbackComObject;
        private string[] mProgIds;

        /// <summary>
        /// The two-element array is created once, and GetProgID hands out this same array instance
        /// on every call.
        /// </summary>
        public CertificateProvider13() {
            mProgIds = new string[] { "", "" };
        }

        /// <summary>
        /// 获取CA认证中心发布的证书类型(使用的数据格式为Base64)
        /// 该证书类型是在通用证书验证码平台分配，每个地区分配的证书类型，不能相同
        /// 证书类型必须是大于等于100的整数，小于100的固定为系统保留类型
        /// </summary>
        /// <returns>返回CA中心证书类型</returns>
        public override int CAType() {
            // Matches the CAType value written into the script by EpClientJS, so the two must
            // change together.
            return 127;
        }

        /// <summary>
        /// 当某一个地区的认证中心只能使用一个CA接口时，该返回值为CA名称，
        /// 当多个CA,必须根据证书的颁发者名称来判断是使用那个CA插件
        /// </summary>
        /// <returns>返回证书的颁发者的唯一标识，其内容为Issuers从证书获取的颁发者的DN值，一般为证书下的"OU"的值</returns>
        public override string GetIssuer() {
            // The configured issuer wins; a missing or empty setting falls back to the built-in
            // issuer name. The result filters certificate loads and becomes the CAName in
            // EpClientJS.
            string s = ConfigurationManager.AppSettings["AlvorioCa_Issuer"];
            if (string.IsNullOrEmpty(s)) {
                s = "示例签发机构(SampleIssuer)";
            }
            return s;
        }

        /// <summary>
        /// CA插件初始化方法
        /// </summary>
        /// <returns>操作是否成功，1为"成功"，0为"失败"</returns>
        public override int CAInit(int nType) {
            try {
                // Nothing is loaded here; the collection is only created so that later Load and
                // CreateCertificateBase64 calls have an object to work on.
                mCertificates = new CertificateLib.CertificateCollectionXClass();
                return 1;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】CAInit异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 返回当前证书类型支持的接口ProidID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID() {
            // Returns the field itself, so a caller writing into the array changes what later
            // calls see.
            return mProgIds;
        }
        public override void CAClose() {
            // Only the collection and the two certificates are released; the cached COM objects
            // stay alive, and CAInit must run again before any method that uses mCertificates
            // without a null check.
            mCertificates = null;
            mCertificate = null;
            mEncryptCertificate = null;
        }

        /// <summary>
        /// Every filter property is set on each call, so a previous encryption load cannot leave
        /// its key-usage filter behind.
        /// </summary>
        public bool LoadSignCertificate() {
            mCertificates.ProviderModuleName = "HSICC00.dll";
            mCertificates.CryptoInterface = 3;
            mCertificates.Quiet = 1;
            // The signing load filters on key usage 32; LoadEncryptCertificate differs only in
            // using 16 here.
            mCertificates.CF_KeyUsage = 32;
            mCertificates.CF_Issuer_Contains = GetIssuer();
            // A result of 0 reports failure. A result of 1 takes element 0 without prompting. Any
            // other value opens the selection dialog and stores whatever it returns.
            int resultcode = mCertificates.Load();
            if (resultcode == 0) {
                return false;
            }
            if (resultcode == 1) {
                mCertificate = (CertificateLib.CertificateXClass)mCertificates.GetAt(0);
                return true;
            }
            mCertificate = (CertificateLib.CertificateXClass)mCertificates.SelectCertificateDialog();
            return true;
        }
        /// <summary>
        /// Mirrors LoadSignCertificate with key-usage filter 16, and it stores its result in
        /// mEncryptCertificate.
        /// </summary>
        public bool LoadEncryptCertificate() {
            mCertificates.ProviderModuleName = "HSICC00.dll";
            mCertificates.CryptoInterface = 3;
            mCertificates.Quiet = 1;
            mCertificates.CF_KeyUsage = 16;
            mCertificates.CF_Issuer_Contains = GetIssuer();
            int resultcode = mCertificates.Load();
            if (resultcode == 0) {
                return false;
            }
            if (resultcode == 1) {
                mEncryptCertificate = (CertificateLib.CertificateXClass)mCertificates.GetAt(0);
                return true;
            }
            mEncryptCertificate = (CertificateLib.CertificateXClass)mCertificates.SelectCertificateDialog();
            return true;
        }
        /// <summary>
        /// The parameters are not read. The result is 1 only when both certificates load.
        /// </summary>
        public override int CertInit(int n, string MDE, string BOB) {
            try {
                // The && short-circuits, so the encryption load is skipped when the signing load
                // returns false.
                if (LoadSignCertificate() && LoadEncryptCertificate()) {
                    return 1;
                }
                return 0;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】CertInit异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN() {
            try {
                // This lazy-load pattern repeats in the getters below. If the load fails, the
                // field stays null and the following dereference throws, so the catch turns it
                // into a logged empty string.
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                return mCertificate.SerialNumber;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertSN异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>  
        /// 获取证书使用者名称 
        /// </summary> 
        /// <returns>证书使用者名称</returns>  
        public override string GetCertUnitName() {
            try {
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                string certUnitName = mCertificate.FriendlyName;
                // The non-greedy group takes the text inside the first pair of parentheses. For a
                // friendly name like "Name(示例单位ABC)" the value becomes "示例单位ABC", and empty
                // parentheses do not match.
                Regex CertUnitName_OU_Reg = new Regex(@"\((.+?)\)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection mcCertUnitName_OU_Reg = CertUnitName_OU_Reg.Matches(certUnitName);
                if (mcCertUnitName_OU_Reg.Count > 0) {
                    certUnitName = mcCertUnitName_OU_Reg[0].Groups[1].Value;
                }
                // Keeps only the first run of CJK characters, so "示例单位ABC" becomes "示例单位". A name
                // with no parentheses and no CJK characters is returned unchanged.
                Regex CertUnitName_Reg = new Regex(@"[\u4e00-\u9fa5]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                mcCertUnitName_OU_Reg = CertUnitName_Reg.Matches(certUnitName);
                if (mcCertUnitName_OU_Reg.Count > 0) {
                    certUnitName = mcCertUnitName_OU_Reg[0].Value;
                }
                return certUnitName;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertUnitName异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>  
        /// 获取证书有效日期 
        /// </summary> 
        /// <returns>证书有效日期</returns> 
        public override string GetCertValidDate() {
            try {
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                // Returns the library's NotAfterSystemTime text as is, with no parsing or
                // reformatting.
                return mCertificate.NotAfterSystemTime;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertValidDate异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string Issuer) {
            try {
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                // Returns the issuer of the loaded signing certificate.
                return mCertificate.Issuer;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertDN异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject() {
            // There is no try block here, so an exception from the load reaches the caller. A load
            // that returns false, or leaves the field null, yields an empty string instead.
            if (mCertificate == null) {
                if (!LoadSignCertificate() || mCertificate == null) {
                    return "";
                }
            }
            return mCertificate.OrganizationCode;
        }

        public override string GetCertConext() {
            try {
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                return mCertificate.Content;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertConext异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名方法
        /// 调用服务器端CA认证的DataSign方法时使用。
        /// </summary>
        /// <param name="strOriData">原文数据</param>
        /// <returns>签名值</returns>
        public override string SignData(string strOriData, short sHashAlg) {
            try {
                if (mCertificate == null) {
                    LoadSignCertificate();
                }
                // Signs the string with the signing certificate's PKCS1String.
                return mCertificate.PKCS1String(strOriData);
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】SignData异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace + "参数strOriData：" + strOriData);
                return "";
            }
        }
        /// <summary>
        /// 验证服务器端验证签名方法
        /// 一般客户端调用DataVerify方法，参数bType传0，此方法在本地验证签名有效性
        /// 服务器端使用时，调用此方法验证处理逻辑“如果客户端传来证书base64编码，且此证书不在服务器所信任的CA列表中，则无法验证签名的有效性”
        /// </summary>
        /// <param name="vData">原文数据</param>
        /// <param name="vCert">客户端传来的公钥证书的base64编码</param>
        /// <param name="vSignedData">签名值</param>
        /// <param name="bSignType">签名类型</param>
        /// <param name="DeviceInfo">对签名设备信息的验证。默认为“”，不验证签名的设备信息。</param>
        /// <param name="bType">验证类型</param>
        /// <param name="bCertType">证书类型</param>
        /// <returns>返回验证信息</returns>
        public override string DataVerify(string vData, string vCert, string vSignedData, short bSignType, string DeviceInfo, short bType, short bCertType) {
            try {
                // Uses mCertificates with no null check, so this method relies on CAInit having
                // run; that case lands in the catch and returns "1111".
                CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass)mCertificates.CreateCertificateBase64(vCert);
                // A library result of "1111" maps to "Success". Any other result, or an exception,
                // yields "1111".
                if (verifyCertificate.PKCS1Verify(vSignedData, vData).ToString() == "1111") {
                    return "Success";
                } else {
                    return "1111";
                }
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】DataVerify异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace + "参数vData：" + vData + "参数vCert：" + vCert + "参数vSignedData：" + vSignedData);
                return "1111";
            }
        }
        /// <summary>
        /// 服务器端验证签名方法
        /// </summary>
        /// <param name="vData">原文数据</param>
        /// <param name="vCert">证书的base64编码</param>
        /// <param name="vSignedData">签名值</param>
        /// <returns>返回验证信息</returns>
        public override string DataVerifyOnServer(string vData, string vCert, string vSignedData) {
            try {
                string sResult = "Error";
                // Unlike DataVerify, this path creates the collection on demand, so server-side
                // callers need not call CAInit first.
                if (mCertificates == null) {
                    mCertificates = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass)mCertificates.CreateCertificateBase64(vCert);
                // Here "1111" is the passing value. The library result is tried first, and the COM
                // paths run only when it differs.
                if (verifyCertificate.PKCS1Verify(vSignedData, vData).ToString() == "1111") {
                    sResult = "1111";
                } else {
                    // Both helpers return only "1111" or "Error". The fallback runs only on
                    // "Error", and an exception thrown inside VerifyViaSignCom goes to the outer
                    // catch without trying the fallback.
                    sResult = VerifyViaSignCom(vData, vCert, vSignedData);
                    if (sResult == "Error") {
                        sResult = VerifyViaFallbackCom(vData, vCert, vSignedData);
                    }
                }
                return sResult;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】DataVerifyOnServer异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "Error";
            }
        }

        public string VerifyViaSignCom(string vData, string vCert, string vSignedData) {
            object verifyResult;
            if (mSignComObject == null) {
                // GetTypeFromCLSID returns a type even when the class is not registered; the
                // failure then surfaces as an exception from CreateInstance.
                Type signComType = Type.GetTypeFromCLSID(new Guid("CB1A61E6-4E3E-AB9C-BFF9-A1F7342DBA1E"));
                mSignComObject = Activator.CreateInstance(signComType);
            }
            // Sets the ProviderModuleName property to 0 through late binding on every call, before
            // each verification.
            mSignComObject.GetType().InvokeMember("ProviderModuleName", BindingFlags.SetProperty, null, mSignComObject, new object[] { 0 });
            // Arguments are passed as data, certificate, signature, then the integer 1, in the
            // order the COM method receives them.
            verifyResult = (mSignComObject.GetType()).InvokeMember("PKCS1Verify", BindingFlags.InvokeMethod, null, mSignComObject, new object[] { vData, vCert, vSignedData, 1 });
            // Only a non-null result whose text is exactly "1111" passes.
            if (verifyResult != null && verifyResult.ToString() == "1111") {
                return "1111";
            } else {
                return "Error";
            }
        }

        public string VerifyViaFallbackCom(string vData, string vCert, string vSignedData) {
            object verifyResult;
            if (mFallbackComObject == null) {
                // Created once and cached in mFallbackComObject, as in VerifyViaSignCom.
                Type fallbackComType = System.Type.GetTypeFromCLSID(new Guid("4D61766D-7643-6972-2E6F-70656E73736C"));
                mFallbackComObject = Activator.CreateInstance(fallbackComType);
            }
            // Short-typed flag arguments follow the data, certificate and signature, with an empty
            // string in the fifth position. The result is converted to text straight away.
            verifyResult = (mFallbackComObject.GetType()).InvokeMember("PKCS1VerifyEx", BindingFlags.InvokeMethod, null, mFallbackComObject, new object[] { vData, vCert, vSignedData, (short)0, "", (short)0, (short)1 }).ToString();
            // This component reports a pass as "Success", which is mapped to the "1111" pass value
            // used by DataVerifyOnServer.
            if (verifyResult != null && Convert.ToString(verifyResult) == "Success") {
                return "1111";
            } else {
                return "Error";
            }
        }
        /// <summary>  
        /// 获取加密证书 
        /// </summary> 
        /// <returns>加密证书</returns>  
        public override string GetCertEncrypt() {
            try {
                // Loads the encryption certificate on first use and returns its Content.
                if (mEncryptCertificate == null) {
                    LoadEncryptCertificate();
                }
                return mEncryptCertificate.Content;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertEncrypt异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密密钥
        /// </summary> 
        /// <returns>加密后的密钥</returns>  
        public override string GetEncryptSK(string original, string certPath) {

            string tmpsEncryptedSK = "";
            // An existing file selects server-side sealing with that certificate. A missing path,
            // or null, selects client-side sealing with the device's encryption certificate.
            if (File.Exists(certPath)) {
                ShowLog("开始服务器加密过程");
                // Strips the PEM header, footer and line breaks, plus literal backslash-n
                // sequences, to leave bare base64. "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB".
                string cert = File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "");
                cert = cert.Replace("\n", "");
                cert = cert.Replace(@"\n", "");

                try {
                    // Needs mCertificates from CAInit; a missing collection ends in the catch with
                    // an empty result.
                    CertificateLib.CertificateXClass fileCertificate = (CertificateLib.CertificateXClass)mCertificates.CreateCertificateBase64(cert);
                    tmpsEncryptedSK = fileCertificate.EnvSeal(original);
                } catch (Exception exp) {
                    WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetEncryptSK标记1异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                    return "";
                }
            } else {
                ShowLog("开始客户端加密过程");
                try {
                    // Always reloads the encryption certificate, even when one is cached, so the
                    // device may prompt again.
                    LoadEncryptCertificate();
                    tmpsEncryptedSK = mEncryptCertificate.EnvSeal(original);
                } catch (Exception exp) {
                    WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetEncryptSK标记2异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                    return "";
                }
            }
            return tmpsEncryptedSK;
        }

        public override string GetDecryptSK(string sEncryptedSK) {
            // The load sits outside the try, so its exceptions reach the caller, while failures in
            // opening or decoding are logged and return "".
            LoadEncryptCertificate();
            try {
                // EnvOpen's output is treated as base64; it is decoded to bytes and then read as
                // UTF-8 text.
                byte[] vSealOpen = Convert.FromBase64String(mEncryptCertificate.EnvOpen(sEncryptedSK));
                return Encoding.UTF8.GetString(vSealOpen);
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetDecryptSK异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS() {
            StringBuilder sCAJS = new StringBuilder();
            string issuer = GetIssuer();
            // The issuer is encoded with code page 936 before base64, so the script carries ASCII
            // only. The same issuer text always yields the same CAName.
            byte[] buffer = Encoding.GetEncoding(936).GetBytes(issuer);
            string certIssuer = Convert.ToBase64String(buffer, 0, buffer.Length);

            // The configured file name wins; an empty setting falls back to the same module name
            // that the certificate loads use.
            string fileName = ConfigurationManager.AppSettings["AlvorioCa_FileName"];
            if (string.IsNullOrEmpty(fileName)) {
                fileName = "HSICC00.dll";
            }

            sCAJS.AppendLine("var epclientCASetting = new Object();");
            sCAJS.AppendLine("epclientCASetting.CA = new Array();");
            sCAJS.AppendLine("");

            sCAJS.AppendLine("//1、组织名称");
            // Entry 0 describes the signing side, with CertUsage 1 and OcxFlag 32.
            sCAJS.AppendLine("epclientCASetting.CA[0] = new Object();");
            sCAJS.AppendLine("epclientCASetting.CA[0].CAName = \"" + certIssuer + "\";");
            sCAJS.AppendLine("epclientCASetting.CA[0].CAType = 127;");
            sCAJS.AppendLine("epclientCASetting.CA[0].CertUsage = 1;//2017年2月7日 12:36:45 这里需要注意，client.js 模块这里的 8-CertEncrypt;其他模块这里的 0- CerSignstate1");
            sCAJS.AppendLine("epclientCASetting.CA[0].OcxPath = \"" + fileName + "\";");
            sCAJS.AppendLine("epclientCASetting.CA[0].OcxType = 3;");
            sCAJS.AppendLine("epclientCASetting.CA[0].OcxFlag = 32;  //32客户端OCX插件；16--客户端加密ocx");
            sCAJS.AppendLine("epclientCASetting.CA[0].SignType = 0;  //PKCS1");
            sCAJS.AppendLine("epclientCASetting.CA[0].EncryptType = 3;");

            // Entry 1 shares the name, type and path but describes the encryption side, with
            // CertUsage 8 and OcxFlag 16.
            sCAJS.AppendLine("epclientCASetting.CA[1] = new Object();");
            sCAJS.AppendLine("epclientCASetting.CA[1].CAName = \"" + certIssuer + "\";");
            sCAJS.AppendLine("epclientCASetting.CA[1].CAType = 127;");
            sCAJS.AppendLine("epclientCASetting.CA[1].CertUsage = 8;//2017年2月7日 12:36:45  这里需要注意，client.js 模块这里的 8-CertEncrypt;其他模块这里的 0- CerSignstate1");
            sCAJS.AppendLine("epclientCASetting.CA[1].OcxPath = \"" + fileName + "\";");
            sCAJS.AppendLine("epclientCASetting.CA[1].OcxType = 3;");
            sCAJS.AppendLine("epclientCASetting.CA[1].OcxFlag = 16   //32客户端OCX插件；16--客户端加密ocx");
            sCAJS.AppendLine("epclientCASetting.CA[1].SignType = 0;            //PKCS1");
            sCAJS.AppendLine("epclientCASetting.CA[1].EncryptType = 3;");

            return sCAJS;
        }

        public override StringBuilder EpClientObj() {
            StringBuilder sEpClientObj = new StringBuilder();
            // Builds fixed markup for an ActiveX object tag with its class id, cab codebase, size
            // and display parameters; nothing depends on configuration.
            sEpClientObj.AppendLine("<object id=\"TransoneCA\"");
            sEpClientObj.AppendLine("        classid=\"clsid:7A37BAC5-045D-4FC7-A354-F4FF6894F996\"");
            sEpClientObj.AppendLine("        codebase=\"/HSICC.cab#version=1,0,0,0\"");
            sEpClientObj.AppendLine("        style=\"width: 100%; height: 8%\">");
            sEpClientObj.AppendLine(" <param name=\"Caption\" value=\"示例签章控件\">");
            sEpClientObj.AppendLine(" <param name=\"Visible\" value=\"-1\">");
            sEpClientObj.AppendLine(" <param name=\"AutoScroll\" value=\"0\">");
            sEpClientObj.AppendLine(" <param name=\"AutoSize\" value=\"0\">");
            sEpClientObj.AppendLine(" <param name=\"AxBorderStyle\" value=\"1\">");
            sEpClientObj.AppendLine(" <param name=\"Color\" value=\"4278190095\">");
            sEpClientObj.AppendLine(" <param name=\"Font\" value=\"宋体\">");
            sEpClientObj.AppendLine("</object>");
            return sEpClientObj;
        }
        public override StringBuilder EpClientJS4JS() {
            // Returns an empty builder, so this provider adds nothing to this script output.
            return new StringBuilder();
        }
        /// <summary>
        /// 注入的object的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName() {
            // Returns an empty name.
            return "";
        }
        /// <summary>
        /// 返回证书盾签名类型，空代表pdf，doc代表doc
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType() {
            // Per the summary, an empty value would mean pdf; this provider reports doc.
            return "doc";
        }
        /// <summary>
        /// 获取使用证书的单位的组织机构代码
        /// </summary>
        /// <returns></returns>
        public override string GetUnitOrgNum() {
            if (mCertificate == null) {
                LoadSignCertificate();
            }
            // The second null check makes a failed load return an empty string rather than throw.
            return mCertificate == null ? "" : mCertificate.OrganizationCode;
        }
        /// <summary>
        /// 获取电子印章内部的硬件ID
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum() {
            try {
                // A new COM object is created on every call. The argument 0 is passed unchanged,
                // and errors are logged and then rethrown to the caller.
                var b = new HSICCERTXLib.CertXClass();
                return b.Alvorio_GetDevSN(0).ToString();
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetDeviceNum异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                throw exp;
            }
        }
        /// <summary>
        /// 校验用户PIN码，返回1代表校验通过
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string s) {
            try {
                // The ActiveX control is sited on a Form between BeginInit and EndInit so that it
                // is initialized before its method is called. The form is never shown.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                form.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // Returns 1 when the control reports 1 and 0 for any other result; an exception
                // yields 2, a third state callers can tell apart from a plain mismatch.
                if (axDocEdit.CheckUserPin(28, s, "") == 1) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】CheckUserPin异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType() {
            if (mCertificate == null) {
                LoadSignCertificate();
            }
            // The issuer is upper-cased and the subject lower-cased, so the Contains checks below
            // ignore case. There is no try block, so a missing certificate throws to the caller.
            string issuer = mCertificate.Issuer.ToUpper();
            string cer_Subject = mCertificate.Subject.ToLower();
            // In this issuer family, a subject containing "enterprise" gives 1 and any other
            // subject gives 2.
            if (issuer.Contains("CFCA") || issuer.Contains("CHINA FINANCIAL CERTIFICATION AUTHORITY")) {//金融版
                if (cer_Subject.Contains("enterprise")) {
                    return 1;
                }
                return 2;
            } else if (issuer.Contains("BEIJING CA")) {//北京版
                // Here the part after the first '@' decides the result. "name@r01" gives 2, while
                // "name@p01", or a subject with no '@', gives 1.
                string[] subjectParts = cer_Subject.Split('@');
                if (subjectParts.Length > 1 && subjectParts[1].StartsWith("r")) {
                    return 2;
                } else {
                    return 1;
                }
            } else if (issuer.Contains("JNCA") && cer_Subject.Contains("-无岗位")) {//济南
                if (cer_Subject.Contains("-无岗位")) {
                    return 1;
                }
                return 2;
            }
            // Issuers matching no branch return 1.
            return 1;
        }
        /// <summary>
        /// 校验证书有效性
        /// </summary>
        /// <returns></returns>
        public override string CheckCert() {
            try {
                // Always returns an empty string.
                return "";
            } catch (Exception) {
                return "1111";
            }
        }
        /// <summary>
        /// 证书信息的一些东西
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo() {
            // A new dictionary is built on every call with three fixed entries, so callers may
            // change it freely.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("C007", "1");
            dic.Add("C008", "证书持有者应遵守该CA认证中心的证书策略！<br/>Copy Protected by Example Co.,Ltd.");
            dic.Add("C009", "<SIGN_INFO_TOKEN_PLACEHOLDER>");
            return dic;
        }
        /// <summary>
        /// 获取数字证书的主键
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID() {
            try {
                if (mEncryptCertificate == null) {
                    LoadEncryptCertificate();
                }
                // The key identifier comes from the encryption certificate, not the signing one.
                return mEncryptCertificate.CertSubjectKeyID;
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】GetCertSKID异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetSignatureInfo(string license = "") {
            // An empty or null license falls back to the same built-in issuer name as GetIssuer's
            // default.
            if (string.IsNullOrEmpty(license)) {
                license = "示例签发机构(SampleIssuer)";
            }

            // The form is made visible but placed far off-screen and kept out of the taskbar, so
            // the hosted control gets a live window without being seen.
            Form loadForm = new Form();
            loadForm.Visible = true;
            loadForm.Location = new Point(-10000, -10000);
            loadForm.ShowInTaskbar = false;
            loadForm.Size = new Size(500, 500);
            try {
                AxOCXTOCHENLib.AxOcxToChen axOCX = new AxOCXTOCHENLib.AxOcxToChen();
                axOCX.Location = new Point(-22000, -22000);
                // Dock Fill sizes the control to the form, which governs its placement over the
                // Location values set around it.
                axOCX.Dock = DockStyle.Fill;
                axOCX.Location = new System.Drawing.Point(0, 0);
                axOCX.Name = "axCtrl";
                loadForm.Controls.Add(axOCX);

                if (!string.IsNullOrEmpty(license)) {
                    axOCX.XSAddAboutLicense(license);
                }

                // A null or empty reading returns an empty string; any other text is passed
                // through unchanged.
                string result = axOCX.ReadSealInfo();
                if (string.IsNullOrEmpty(result)) {
                    return "";
                } else {
                    return result;
                }
            } catch (Exception exp) {
                WriteLog(LogLevel.Error, "【认证插件编译动态链接类ANorvoBex_HSICCA.dll】Login异常：" + exp.Message + Environment.NewLine + "【ANorvoBex_HSICCA.dll】StackTrace：" + exp.StackTrace);
                return "";
            } finally {
                // Disposing the form also disposes the controls it holds, including the ActiveX
                // control, on every path: success, empty result or exception.
                if (loadForm != null) {
                    loadForm.Dispose();
                }
                loadForm = null;
            }
        }
    }
}
