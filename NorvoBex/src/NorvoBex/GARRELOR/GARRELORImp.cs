/*
 * Implements a certificate-authority driver on top of CommonCA. It reads signing and encryption
 * certificates from a USB key through a COM certificate collection, signs and verifies data, and
 * builds the page script and object tags that do the same work in a browser. CAInit creates the
 * shared CertificateCollectionX, so it must run before CertInit, InitSignCer or InitEncCer. Those
 * two methods fill SignCer and EncCer, and most getters load SignCer on first use when it is still
 * null. Server-side verification tries the local collection first and then two COM verifiers
 * created by CLSID. Most failures are logged through WriteLog and returned as "" or 0, though a
 * few methods let exceptions reach the caller.
 */
using AxIWEBOALib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CertificateLib;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;

namespace NorvoBex.GARRELOR
{
    /// <summary>
    /// Keeps the loaded certificates and the lazily created verifier objects as instance state, so
    /// one instance carries its certificates across calls until CAClose clears them or a later load
    /// replaces them.
    /// </summary>
    internal class GARRELORImp : CommonCA
    {
        /// <summary>
        /// The signing certificate picked by InitSignCer. It is null before the first load and
        /// after CAClose, so each method that reads it first checks for null and loads it.
        /// </summary>
        private CertificateXClass SignCer;
        /// <summary>
        /// Holds the certificate built from the caller's base64 text in DataVerify. It is replaced
        /// on every call to DataVerify.
        /// </summary>
        private CertificateXClass SignCer4Verify;
        /// <summary>
        /// The encryption certificate picked by InitEncCer. GetCertSKID loads it on demand when it
        /// is still null.
        /// </summary>
        private CertificateXClass EncCer;
        /// <summary>
        /// Created by CAInit, or by DataVerifyOnServer when it is missing. InitSignCer, InitEncCer
        /// and DataVerify all use it without a null check, so they throw while it is null.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into the array
        /// changes what later calls return.
        /// </summary>
        private String[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Returns a fixed type code that does not depend on any state or on CAInit.
        /// </summary>
        public override int CAType()
        {
            return 393;
        }
        /// <summary>
        /// Reads the JSSCerDN app setting and uses the built-in list only when the setting is
        /// missing or empty. A setting made only of spaces is returned as it is.
        /// </summary>
        public override string GetIssuer()
        {
            // The issuer filter is a list of DNs separated by '|'. Each DN appears both with and
            // without spaces around '=', so either format the driver reports will match.
            string szquond = System.Configuration.ConfigurationManager.AppSettings["JSSCerDN"];
            if (string.IsNullOrEmpty(szquond))
            {
                szquond = "C=CN, S=江苏, L=南京, O=江苏省电子政务数字证书, CN=江苏省电子政务证书认证中心|C=CN, S=江苏省, L=南京市, O=江苏省电子商务证书认证中心有限责任公司, OU=JSCA, CN=JSCA_CA|C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN, O=SCCA, OU=SCCA, CN=SCCA|C = CN, S = 江苏省, L = 南京市, O = 江苏省电子商务证书认证中心有限责任公司, OU = JSCA, CN = JSCA_CA|C = CN, O = CFCA OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA Operation CA2|C = CN, O = BJCA, OU = BJCA, CN = Beijing SM2 CA|C = CN, O = SCCA, OU = SCCA, CN = SCCA|C=CN, S=江苏省, L=南京市, O=江苏省国信CA, OU=安全委员会, CN=GXCA_RSA|C = CN, S = 江苏, L = 南京, O = 江苏省电子政务数字证书, CN = 江苏省电子政务证书认证中心|C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2";
            }
            // InitSignCer and InitEncCer pass this string to CF_Issuer_Contains as plain text, and
            // EpClientJS embeds it in the page script after base64 encoding.
            return szquond;
        }
        /// <summary>
        /// Only creates the COM collection. The CAType argument is not read, and the return value 1
        /// or 0 reports whether creation succeeded.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Each call replaces the collection but leaves SignCer and EncCer alone, so
                // certificates from an earlier collection stay in use until CertInit loads new
                // ones.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                // If the COM class cannot be created, the field keeps its previous value, which is
                // null on the first call, and the caller sees 0.
                WriteLog(LogLevel.Error, "SZYQCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// After this call InitSignCer and InitEncCer throw until CAInit runs again. Getters that
        /// wrap InitSignCer in a try then log the error and return "". JSverify, g_clsCFVerify and
        /// SignCer4Verify are not reset here.
        /// </summary>
        public override void CAClose()
        {
            this.CertificateCollectionX = null;
            this.SignCer = null;
            this.EncCer = null;
        }
        /// <summary>
        /// The collection is shared with InitEncCer, and every filter property is set again here,
        /// so the two methods can run in either order. Load returning 0 means no match, 1 means
        /// exactly one match used directly, and more than one opens a picker dialog.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.ProviderModuleName = ("SKF_USBKeyAPI_Alvorio.dll");
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            // This key-usage value is what separates the signing certificate from the one
            // InitEncCer picks with 0x10. If it changes, the two loads may return the same
            // certificate.
            CertificateCollectionX.CF_KeyUsage = 0x20;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            // Load applies the provider, key usage and issuer filters set just above.
            var rtn = CertificateCollectionX.Load();
            // On a false result SignCer keeps whatever it held before, so a certificate from an
            // earlier successful load stays in use.
            if (rtn == 0) return false;
            else if (rtn == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                // Casting a null dialog result gives null, and true is still returned. That is why
                // GetCertSubject and GetUnitOrgNum check SignCer for null a second time after
                // loading.
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            return true;
        }
        /// <summary>
        /// This is the same as InitSignCer except for CF_KeyUsage, which selects the certificate
        /// held in EncCer.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = ("SKF_USBKeyAPI_Alvorio.dll");
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x10;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            var rtn = CertificateCollectionX.Load();
            // As in InitSignCer, a failed load leaves EncCer at its previous value instead of
            // clearing it.
            if (rtn == 0) return false;
            else if (rtn == 1)
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            return true;
        }
        /// <summary>
        /// CertType, szSignCert and szEncCert are not read, because both certificates come from the
        /// device through the shared collection. The result is 1 only when both loads return true.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is not loaded when the
                // signing certificate fails.
                if (InitSignCer() && InitEncCer()) return 1;
                else return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书初始化异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// The serial number comes from the signing certificate, never from EncCer.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The return value of InitSignCer is ignored. If no certificate matched, SignCer
                // stays null, the next line throws, and the catch returns "".
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;            
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Derives a unit name from the signing certificate's FriendlyName by removing a numeric
        /// suffix in ASCII brackets and then in full-width brackets.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                string szquond = SignCer.FriendlyName;
                // (.+) is greedy, so only the last "(digits)" suffix is removed, for example
                // "Unit(12)(3)" becomes "Unit(12)".
                Regex reg = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection mc = reg.Matches(szquond);
                if (mc.Count > 0)
                {
                    // Neither pattern is anchored at the end, so any text after the matched
                    // bracket is lost as well. For example, "Unit(1)Dept" matches as "Unit" plus
                    // "(1)" and becomes "Unit".
                    szquond = mc[0].Groups[1].Value;
                }
                // A second pass strips the same suffix written with full-width parentheses, for
                // example "Unit（3）" becomes "Unit".
                reg = new Regex(@"(.+)(\（\d+\）)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                mc = reg.Matches(szquond);
                if (mc.Count > 0)
                {
                    szquond = mc[0].Groups[1].Value;
                }
                return szquond;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the control's NotAfterSystemTime string unchanged, so its format is whatever the
        /// certificate control produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.NotAfterSystemTime;                                   
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// WhichDN is not read. The result is the signing certificate's issuer DN, or "" when
        /// loading or reading fails.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Unlike the other getters this has no try, so a missing certificate throws to the caller.
        /// </summary>
        public override string GetCertSubject()
        {
            if (this.SignCer == null)
            {
                InitSignCer();
            }
            // The value returned is OrganizationCode, the same field GetUnitOrgNum returns. A null
            // SignCer after loading gives "" instead of an exception.
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }
        /// <summary>
        /// Returns the signing certificate's Content. The page script's SignCert function copies
        /// the same value into its PublicKey field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// nDigest is not read, so the choice of digest rests with PKCS1String alone.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                // The log entry includes the full original text, so the logs hold whatever data
                // was being signed.
                WriteLog(LogLevel.Error, "SZYQCA签名异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Only strOrgData, strCer and StrDs are used. The digest, address, port and server-verify
        /// arguments are not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Unlike DataVerifyOnServer, this does not create a missing collection, so a call
                // before CAInit or after CAClose ends in the catch and returns "0".
                this.SignCer4Verify = (CertificateXClass)this.CertificateCollectionX.CreateCertificateBase64(strCer);                
                // PKCS1Verify returns 0 when the signature is valid, and this method maps that to
                // "1", so its result is "1" for valid and "0" for invalid.
                return ((this.SignCer4Verify.PKCS1Verify(StrDs, strOrgData)).ToString() == "0") ? "1" : "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA验签异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Tries local verification first, then DataVerifyOnServer_JSCA, then
        /// DataVerifyOnServer_CFCA, and stops at the first that returns "0". "1" comes back only
        /// when all three reject the signature or something throws.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string determnt = "1";
                // Creating the collection here lets server verification work without CAInit, and
                // the collection created here is kept for later calls.
                if (this.CertificateCollectionX == null)
                {
                    this.CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)this.CertificateCollectionX.CreateCertificateBase64(Cer);
                // Results use the server convention: "0" means the signature passed and "1" means
                // it failed. This is the reverse of DataVerify.
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    determnt = "0";
                }
                else
                {
                    // Neither fallback has its own try, so an exception in one (for example, an
                    // unregistered COM class) skips the rest and goes to the outer catch.
                    determnt = DataVerifyOnServer_JSCA(OrgDate, Cer, Ds);
                    if (determnt == "1")
                    {
                        determnt = DataVerifyOnServer_CFCA(OrgDate, Cer, Ds);
                    }
                }
                return determnt;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA服务器验签异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                // Any exception counts as a failed verification under the "0" means passed
                // convention.
                return "1";
            }
        }
        /// <summary>
        /// Verifier created on first use by DataVerifyOnServer_JSCA and kept for the life of this
        /// instance. CAClose does not clear it.
        /// </summary>
        object JSverify = null;
        public string DataVerifyOnServer_JSCA(string OrgDate, string Cer, string Ds)
        {
            if (this.JSverify == null)
            {
                // The COM object is created once per instance and reused by later calls.
                Type jsAX = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                this.JSverify = Activator.CreateInstance(jsAX);
            }
            // Both members are reached by late binding through InvokeMember, so a misspelled
            // member name or a wrong argument count fails only at run time. Debug_ is set again
            // before every verification.
            this.JSverify.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, this.JSverify, new Object[] { 0 });
            var clsToSign =
    this.JSverify.GetType().InvokeMember("gtVerifySignatrue", BindingFlags.InvokeMethod, null, this.JSverify, new Object[] { OrgDate, Cer, Ds, 1 });
            // The component reports success as "0", and a null result counts as failure.
            return (clsToSign != null && clsToSign.ToString() == "0") ? "0" : "1";
        }

        /// <summary>
        /// Verifier created on first use by DataVerifyOnServer_CFCA and kept for the life of this
        /// instance, like JSverify.
        /// </summary>
        object g_clsCFVerify = null;
        public string DataVerifyOnServer_CFCA(string OrgDate, string Cer, string Ds)
        {
            if (g_clsCFVerify == null)
            {
                Type cfAX = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(cfAX);
            }
            // The component's DataVerify is called with the same seven-argument shape as this
            // class's DataVerify, here with a zero digest, empty address, zero port and 1 as the
            // last flag.
            var rtn = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFVerify, new Object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
            // This component returns "1" on success, and that is mapped to "0" to match the
            // DataVerifyOnServer convention.
            return (rtn != null && Convert.ToString(rtn) == "1") ? "0" : "1";
        }
        /// <summary>
        /// Gets a public key from a cloud key-management endpoint instead of reading the encryption
        /// certificate. It takes the access key, secret, key id and URL from app settings, signs a
        /// POST with Signer, and returns the key body from the JSON reply.
        /// </summary>
        public override string GetCertEncrypt()
        {
            // A missing setting gives null. A null kmsUrl makes new Uri throw, and the outer catch
            // turns that into "".
            var accessKeyId = System.Configuration.ConfigurationManager.AppSettings["HUAWEICLOUD_SDK_AK"];
            var accessKeySecret = System.Configuration.ConfigurationManager.AppSettings["HUAWEICLOUD_SDK_SK"];
            var keyId = System.Configuration.ConfigurationManager.AppSettings["HUAWEICLOUD_key_id"];
            string kmsUrl = System.Configuration.ConfigurationManager.AppSettings["KMS_SERVICE_URL"];
            try
            {
                // This sets the protocol for the whole process, not only for this request, and
                // must run before the request object is created.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                Signer signer = new Signer();
                string publicKey = "";
                signer.Key = accessKeyId;
                signer.Secret = accessKeySecret;

                //创建HttpRequest
                HttpRequest httpRequest = new HttpRequest("POST", new Uri(kmsUrl), null, null);
                httpRequest.headers.Add("Content-Type", "application/json;charset=UTF-8");
                // The key id is inserted without JSON escaping, so it must not contain quotes or
                // backslashes, or the body stops being valid JSON.
                httpRequest.body = "{\"key_id\":\"" + keyId + "\"}";
                // The signer works from httpRequest.body, so the bytes written to the stream must
                // be exactly that body, or the key service will reject the signature.
                var httpWebRequest = signer.Sign(httpRequest);
                try
                {
                    StreamWriter requestStream = new StreamWriter(httpWebRequest.GetRequestStream());
                    requestStream.Write(httpRequest.body);
                    requestStream.Flush();
                    // The reply must be a JSON object with a public_key field. A missing field
                    // gives a null token whose ToString throws, and the inner catch then leaves
                    // publicKey as "".
                    Stream response = httpWebRequest.GetResponse().GetResponseStream();
                    // Strips the PEM header, footer and line breaks, so callers get only the
                    // base64 key body on one line.
                    publicKey = Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(response).ReadToEnd().ToString())["public_key"].ToString()
                        .Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "").Replace("\r\n", "").Replace("\n", "");
                }
                catch (WebException wex)
                {
                    WriteLog(LogLevel.Error, "SZYQCA证书初始化异常：" + wex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + wex.StackTrace);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SZYQCA证书初始化异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                }
                // A web or parse failure is only logged here, so the caller gets "" rather than an
                // exception, the same as the outer catch.
                return publicKey;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// publicKeyStr must be a PEM EC public key. The result is base64 of the DER-encoded SM2
        /// ciphertext of the UTF-8 bytes, or "" if any step fails.
        /// </summary>
        private static string LocalEnc(string srcData, string publicKeyStr)
        {
            var encodedContent = "";
            try
            {
                PemReader pr = new PemReader(new StringReader(publicKeyStr));
                // The cast throws when the PEM holds anything other than an EC public key, and the
                // catch then returns "".
                ECPublicKeyParameters masterKeyPublic = (ECPublicKeyParameters)pr.ReadObject();
                pr.Reader.Close();
                encodedContent = Convert.ToBase64String(SM2Util.EncodeSM2CipherToDER(SM2Util.Encrypt(masterKeyPublic, System.Text.Encoding.UTF8.GetBytes(srcData))));
            }
            catch (Exception ex)
            {
                // Errors go to ComFunction.ShowLog instead of WriteLog, and the log line includes
                // the full key text.
                ComFunction.ShowLog("公钥:" + publicKeyStr + ", 错误: " + ex.Message);
            }
            return encodedContent;
        }

        /// <summary>
        /// The certificate file is read, so a missing path throws, but encryption always uses the
        /// embedded key.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            var strCer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            // The embedded PEM is passed to LocalEnc as it is, so its header, footer and line
            // breaks must stay intact for PemReader to parse it.
            var keystore = @"-----BEGIN PUBLIC KEY-----
MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAERjt2uEBrUDjoOiR3IzRCD9D7Gt3WEqDRv9e2DMSZxSS6mWJLnb18Zj9g9uqVbRA19P+QlIMr/cvnjcZ6kE5W5g==
-----END PUBLIC KEY-----";
            strCer.Replace("\r", "").Replace("\n", "").Replace("\"", "");
            return LocalEnc(strData, keystore);
        }
        /// <summary>
        /// No decryption happens on this side. strData is not read and the result is always "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            return "";
        }
        /// <summary>
        /// Builds the page script. It declares page-level SignCer, EncCer and Encrycrtx holders,
        /// base64 helpers, and functions that load certificates from the page's COM objects. It
        /// also adds EpCaObj prototype methods that return values and copy them into page fields
        /// whose ids contain the [PID] placeholder.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder str = new StringBuilder();
            string issuer = GetIssuer();
            // The browser copy of the issuer filter is GB2312 bytes in base64, while the
            // in-process InitSignCer passes the plain string.
            Byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(issuer);
            var base64Issuer = Convert.ToBase64String(bytes, 0, bytes.Length);
            // JSLicenseKey falls back to a placeholder. The script skips the licence call only for
            // '' or 'null', so the placeholder itself is passed to the seal control.
            string szquond = System.Configuration.ConfigurationManager.AppSettings["JSLicenseKey"];
            if (string.IsNullOrEmpty(szquond))
            {
                szquond = "YOUR_SEAL_LICENSE_KEY";
            }
            // These page-level variables are shared by every prototype method, so InitClientCert
            // must run before the getters. Otherwise the getters fail and raise ThrowEx.
            str.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // decode64 returns '' for input whose length is not a multiple of four or that holds a
            // character outside the base64 alphabet. Otherwise each group of four characters
            // yields up to three characters, and '=' (index 64) drops the trailing ones. The
            // output holds raw byte values as character codes, not UTF-8 decoded text.
            str.AppendLine("function decode64(input){ " +
                "var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; " +
                "var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; " +
                "if (input.length % 4 != 0) { return ''; } " +
                "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; " +
                "if (base64test.exec(input)) { return '';} " +
                "do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); " +
                "enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); " +
                "chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } " +
                "if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';" +
                "enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // The pattern string is turned into a regex through eval. The function returns the
            // input unchanged only when every character is a letter, digit, '+', '/' or '=', and
            // returns '' otherwise.
            str.AppendLine("function IsValidSk(str) { var reg='/^[a-zA-Z0-9+/=]+$/'; if(!eval(reg).test(str)){return '';}return str;}");
            // Uses the same filter settings as the C# InitSignCer, but with the issuer list
            // base64-encoded and with no branch for zero matches. Any Load result other than 1,
            // including 0, opens the selection dialog.
            str.AppendLine("function InitSignCer(){ " +
                "try{" +
                "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
                "$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; " +
                "$$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + base64Issuer + "';" +
                "var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = " +
                "$$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}" +
                "}");
            // As in the script InitSignCer, any Load result other than 1 opens the dialog, and
            // errors become ThrowEx with a fixed message.
            str.AppendLine("function InitEncCer(){ " +
                "try{ " +
                "$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
                "$$('CertificateCollectionX').CryptoInterface = 3;" +
                "$$('CertificateCollectionX').Quiet = 1; " +
                "$$('CertificateCollectionX').CF_KeyUsage = 0x10; " +
                "$$('CertificateCollectionX').CF_Issuer_Contains = '" + base64Issuer + "';" +
                "var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}" +
                "else{ EncCer  = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}" +
                "}");
            // Both loads run, but only SignCer decides the result. A missing encryption
            // certificate shows up later, when EncCert, Encrypt or Decrypt run.
            str.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer();if(SignCer) return true;else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            str.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Unlike GetCertUnitName, this also strips a trailing "_digits" after the bracket
            // suffix, for example "Unit(3)_2" becomes "Unit".
            str.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');rtn = rtn.replace(/(.+)(\\（\\d+\\）)(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // SignCert and EncCert return the certificate Content and also copy it into the
            // PublicKey and EPublicKey page fields.
            str.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            str.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial through the DeviceAx page object, using the same call and
            // argument that GetDeviceNum uses in process.
            str.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The subject key identifier is taken from EncCer, matching GetCertSKID on the server
            // side.
            str.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            str.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The licence key is applied before ReadSealInfo. The strings 'null' and '' skip it.
            str.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var licensekey = '" + szquond + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The original text is written to the OrgData field before signing, so the page holds
            // both the text and its signature in DS.
            str.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false early for an empty certificate or signature. Otherwise it returns true
            // when PKCS1Verify gives 0, the same success value that the C# DataVerify maps to "1".
            str.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // EnvSeal needs EncCer, so InitClientCert or InitEncCer must have run first.
            str.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // EncCer is reloaded before every decrypt. The opened value is then base64-decoded and
            // returned only if it contains nothing but base64 characters.
            str.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return IsValidSk(rtn);}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Uses a separate decryptor. The ciphertext goes into B64SessionKey,
            // gtDecryptSessionKey returns 0 on success, and the plain value is then read back from
            // the same property.
            str.AppendLine("EpCaObj.prototype.Decrypt1=function(JiaMiData){try{if(JiaMiData =='') return '';$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{ return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Hands the ciphertext to the DeCryptOCX page object unchanged and returns its result
            // without any checks.
            str.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) {try{ if(JiaMiData =='') return '';return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Calls EncryCertInit to fill Encrycrtx, opens the envelope with it, and decodes the
            // result through a Base64X object from netonex. colx and b64x are assigned without
            // var, so they become page globals.
            str.AppendLine("EpCaObj.prototype.Decrypt3 = function(JiaMiData) { try{ if(JiaMiData =='') return '';this.EncryCertInit(); "
                + "colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();"
                + " var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); "
                + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Returns the control's CheckUserPin result unchanged, whereas the C# CheckUserPin
            // maps the result to 1, 0 or 2.
            str.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            str.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // There is no try here, so a null SignCer raises a plain script error instead of
            // ThrowEx.
            str.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  return SignCer.OrganizationCode;}");
            // Creates a new collection through netonex on each call. Any Load result other than 1
            // opens the dialog, and only a certificate picked through the dialog gets Quiet set.
            str.AppendLine("EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance();"
                + " colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();"
                + " var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog();"
                + " Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // This mirrors GetCerType, returning true where GetCerType returns 1.
            str.AppendLine("EpCaObj.prototype.IsUnit = function (){try{ "
                + "var Bfz = this.Bfjg(); var sub = SignCer.Subject;"
                + "if(Bfz.lastIndexOf('OU=JSCA')>0||Bfz.lastIndexOf('GXCA')>0) {if(sub.lastIndexOf('entCert')>0) return true;return false;} "
                +"else if (Bfz.lastIndexOf('CFCA')>0){var str = sub.split('@')[1];if(str.substring(0,1)=='0')return false;return true;}"
                +"else if (Bfz.lastIndexOf('智慧')>0){if(sub.lastIndexOf('org')>0) return true;return false;}"
                +"else {return true;}"
                + "}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            return str;
        }
        /// <summary>
        /// Emits zero-size object tags that create the page's COM controls by CLSID. A script
        /// function whose $$ lookup finds no matching tag fails inside its try and raises ThrowEx.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objHtml = new StringBuilder();
            // The id values here are the names EpClientJS looks up through $$(...), so the two
            // must stay in sync.
            objHtml.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            objHtml.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            objHtml.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            objHtml.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            objHtml.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            objHtml.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            objHtml.AppendLine("<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68E1A' width='0' height='0' id='MutiQZ'></object>");
            return objHtml;
        }
        /// <summary>
        /// Returns an empty builder, so this driver adds no script on this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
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
        /// Gives the same value and null handling as GetCertSubject. There is no try, so an
        /// exception from InitSignCer reaches the caller.
        /// </summary>
        public override string GetUnitOrgNum()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }
        /// <summary>
        /// Errors are logged and then rethrown, not turned into a default value.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                // A new control is created on every call, so nothing is cached between calls.
                HSICCERTXLib.CertXClass axCert = new HSICCERTXLib.CertXClass();
                return axCert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }
        /// <summary>
        /// Returns 1 for a correct PIN, 0 for a wrong one, and 2 when the control throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit axDocEdit = null;
            try
            {
                axDocEdit = new AxDocEdit();
                // The ActiveX control has to be hosted in a form between BeginInit and EndInit
                // before its methods can be called.
                Form frm = new Form();
                axDocEdit.BeginInit();
                frm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Only a control result of exactly 1 counts as a correct PIN. Any other value
                // returns 0.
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
                WriteLog(LogLevel.Error, "SZYQCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The control is disposed in all cases, but frm itself is not.
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
                axDocEdit = null;
            }
        }
        /// <summary>
        /// Returns 1 or 2 by issuer family. The issuer is matched in upper case and the subject in
        /// lower case.
        /// </summary>
        public override int GetCerType()
        {
            // There is no try here. If InitSignCer finds nothing, SignCer stays null and the next
            // line throws to the caller.
            if (SignCer == null)
            {
                InitSignCer();
            }
            string issue = SignCer.Issuer.ToUpper();
            string subject = SignCer.Subject.ToLower();
            // For the first issuer family, the lower-cased subject decides the type. A subject
            // containing "entCert" in any case gives 1, and any other subject gives 2.
            if (issue.Contains("JSCA") || issue.Contains("GXCA"))
            {
                if (subject.Contains("entcert"))
                {
                    return 1;
                }
                return 2;
            }
            else if (issue.Contains("CFCA"))
            {
                // For CFCA issuers the subject must contain '@', or indexing [1] throws. The first
                // character after it decides the type.
                if (subject.Split('@')[1].Substring(0,1)=="0")
                {
                    return 2;
                }
                return 1;
            }
            else if (issue.Contains("智慧") && subject.Contains("org"))
            {
                if (subject.Contains("org"))
                {
                    return 1;
                }
                return 2;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Returns "1" without examining any certificate.
        /// </summary>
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
        /// Returns a fixed original, certificate and signature set, usable as a known input for
        /// DataVerify.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            var dic = new Dictionary<string, string>();
            // The keys are literal Chinese labels, so any lookup must use these exact strings.
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw=");
            dic.Add("数据签名值", "5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI=");
            return dic;
        }
        /// <summary>
        /// Loads EncCer, not SignCer, on first use. If InitEncCer returns false, EncCer stays null
        /// and the catch returns "".
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                if (this.EncCer == null)
                {
                    InitEncCer();
                }
                return this.EncCer.CertSubjectKeyID;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA证书获取使用者秘钥标识符异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetSignatureInfo(string licence = "")
        {
            if (string.IsNullOrEmpty(licence))
            {
                licence = "YOUR_SEAL_LICENSE_KEY";
            }
            // The form is made visible off-screen so the seal control gets a real window without
            // appearing to the user.
            Form form = new Form();
            // The form is shown before the control is added, and its negative location keeps it
            // off the visible screen.
            form.Visible = true;
            form.Location = new System.Drawing.Point(-10000, -10000);
            form.ShowInTaskbar = false;
            form.Size = new System.Drawing.Size(500, 500);
            try
            {
                // The first Location is overwritten, because Dock Fill and the later Location
                // decide where the control sits.
                AxOCXTOCHENLib.AxOcxToChen axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.Location = new System.Drawing.Point(-22000, -22000);
                axOcxToChen.Dock = DockStyle.Fill;
                axOcxToChen.Location = new System.Drawing.Point(0, 0);
                axOcxToChen.Name = "axOcxToChen1";
                form.Controls.Add(axOcxToChen);
                // licence cannot be empty here because of the replacement at the top, so
                // XSAddAboutLicense runs on every call.
                if (!string.IsNullOrEmpty(licence))
                {
                    axOcxToChen.XSAddAboutLicense(licence);
                }
                // A null or empty reply from the control is returned as "".
                var sealInfo = axOcxToChen.ReadSealInfo();
                if (String.IsNullOrEmpty(sealInfo))
                {
                    return "";
                }
                else
                {
                    return sealInfo;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZYQCA获取签章信息异常：" + ex.Message + Environment.NewLine + "SZYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // Disposing the form also disposes the seal control it contains, in every path
                // including the early returns.
                if (form != null)
                {
                    form.Dispose();
                }
                form = null;
            }
        }
        /// <summary>
        /// index is not read, and the result is always "".
        /// </summary>
        public override string GetSealInfo(string index)
        {
            return "";
        }
    }
}
