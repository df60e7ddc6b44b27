/*
 * Wraps a certificate library, loaded by reflection, behind the CommonCA operations: it reads
 * certificate details, signs, verifies, encrypts and decrypts. CAInit must run first because it
 * resolves the Type handles that every other call reflects through. CertInit then fills the
 * signing and encryption certificate fields, and the getters fill them lazily if they are still
 * null. Payloads travel as UTF-8 bytes in and Base64 text out. Failures are logged and turned into
 * empty strings or status codes. The class also emits browser script and markup that repeat these
 * operations on the client, and it reads device IDs and checks PINs through COM controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.Reflection;
namespace NorvoBex.HRSZCA
{
    /// <summary>
    /// Instances hold state between calls: the reflected Type handles set by CAInit and the two
    /// certificate objects. Results therefore depend on call order, not only on arguments.
    /// </summary>
    class HRSZCAImp: CommonCA
    {
        /// <summary>
        /// object格式证书
        /// </summary>
        private Object hrszocx = null;
        private Object certobj = null;
        private Object t_Certsnew = null;
        /// <summary>
        /// Set by CertInit, by InitSignCert or by GetCertValidDate's own lookup. The getters treat
        /// null as "not loaded yet" and fill it on demand. When the store holds one certificate,
        /// this field and enccertobj refer to the same object.
        /// </summary>
        private Object signcertobj;//签名证书
        private Object enccertobj;//加密证书
        private Assembly ass = null;
        /// <summary>
        /// These stay null until CAInit succeeds. Any method called before that dereferences a null
        /// Type, throws, and falls into its catch, which returns the failure value.
        /// </summary>
        private Type type_CertStore = null;
        private Type type_TCA = null;
        private Type type_CertSet = null;
        private Type type_Certificate = null;
        private Type type_Pkcs7 = null;
        private Type type_tca = null;
        private string[] ProgIDS = { "", "" };
        public override int CAType()
        {
            return 88;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Assembly.GetType returns null for a name it cannot find instead of throwing. A
                // wrong type name is therefore not reported here; it surfaces later as a
                // NullReferenceException in whichever method first uses that handle.
                ass = Assembly.Load("topesa-CSharp");
                type_TCA = ass.GetType("tca.esa.pub.TCA");
                type_CertStore = ass.GetType("tca.esa.pub.CertStore");
                type_CertSet = ass.GetType("tca.esa.pub.CertSet");
                type_Certificate = ass.GetType("tca.esa.pub.Certificate");
                type_Pkcs7 = ass.GetType("tca.esa.pub.Pkcs7");
                type_tca = ass.GetType("tca.esa.pub");
                // The same config literal and map entries appear again in DataVerifyOnServer,
                // which configures the library on its own. Both copies must be changed together.
                string config = "dEwBCgAAAAEyMDI0MDkyOTAwMDAwMDIwNzQwOTI5MDAwMDAwMEQCIH0xuGRKXPLFcvjkYhFIOfaq0x3k+yRnpuRWnr4AkBUiAiA74poCMRlpWuN7yloKJ452wdItDIbrJ+2Qqp7WANIngQJSfGUjXYgQ0+jNk9aCCLU/Ae7msY4wFKKtiT87lG26BjahgDabu+3JmZwaFDKAFsnGKAoJasG7zGr+7edbtEy5";
                Dictionary<string, object> confMap = new Dictionary<string, object>();
                confMap.Add("ESA_CFG_RUNMODE", 1);
                confMap.Add("ESA_CFG_RSASIGN_DEFHASLALG", 11);
                // config is static, so it is invoked with a null target. Any exception from
                // loading or configuring ends in the catch, which returns 0 and leaves the
                // instance unusable.
                type_TCA.GetMethod("config").Invoke(null, new object[] { confMap, config });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                Object certs = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                Object count = type_CertSet.GetMethod("size").Invoke(certs, null);
                // The first entry is fetched before the count is checked. Whatever happens when
                // the set is empty, any exception is caught and CertInit returns 0.
                Object cert = type_CertSet.GetMethod("get").Invoke(certs, new object[] { 0 });
                // Convert.ToInt16 throws OverflowException above 32767. That is caught too and
                // yields 0.
                int nCount = Convert.ToInt16(count);//获取证书个数
                // With exactly one certificate, it serves both roles, and no validity or key-usage
                // filtering is applied.
                if (nCount == 1)
                {
                    signcertobj = cert;
                    enccertobj = cert;
                }
                else if (nCount == 2)
                {
                    // The || short-circuits: if the signing lookup fails, the encryption lookup is
                    // not attempted and enccertobj keeps its previous value. Either failure
                    // returns 0.
                    if (InitSignCert() == false || InitEncCert() == false)
                        return 0;
                    else
                        return 1;
                }
                else
                {
                    // Any count other than 1 or 2 returns 0 and leaves both certificate fields
                    // unchanged.
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书初始化异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        #region 初始化签名证书
        private bool InitSignCert()
        {
            try
            {
                Object certs = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                // The explicit empty Type[] selects the parameterless byValidity overload. A plain
                // GetMethod("byValidity") would throw AmbiguousMatchException if the type has more
                // than one overload.
                Object validCerts = type_CertSet.GetMethod("byValidity", new Type[] { }, new ParameterModifier[] { }).Invoke(certs, null);
                // This narrows the valid set to key-usage value 128, and the first match becomes
                // signcertobj. If nothing matches, the exception from get(0) is swallowed below
                // and the method returns false.
                Object signCerts = type_CertSet.GetMethod("byKeyUsage", new Type[] { typeof(Int32) }, new ParameterModifier[] { }).Invoke(validCerts, new object[] { 128 });
                MethodInfo method = type_CertSet.GetMethod("get");
                signcertobj = method.Invoke(signCerts, new object[] { 0 });
                return true;
            }
            catch
            {
                // The bare catch hides the reason for the failure, and signcertobj keeps whatever
                // it held before. Callers that ignore the return value may go on with null.
                return false;
            }
        }
        #endregion

        #region 初始化加密证书
        private bool InitEncCert()
        {
            try
            {
                Object certs = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                Object validCerts = type_CertSet.GetMethod("byValidity", new Type[] { }, new ParameterModifier[] { }).Invoke(certs, null);
                // This follows the same chain as InitSignCert but filters on key-usage value 32,
                // and the result goes to enccertobj.
                Object encCerts = type_CertSet.GetMethod("byKeyUsage", new Type[] { typeof(Int32) }, new ParameterModifier[] { }).Invoke(validCerts, new object[] { 32 });
                MethodInfo method = type_CertSet.GetMethod("get");
                enccertobj = method.Invoke(encCerts, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        public override void CAClose()
        {
            // Only these two fields are cleared. signcertobj, enccertobj and the Type handles
            // survive, so later calls on the same instance reuse the certificates already chosen.
            hrszocx = null;
            certobj = null;
        }

        public override string GetCertSN()
        {
            try
            {
                // InitSignCert's result is ignored. If it fails, signcertobj stays null, and
                // invoking an instance method with a null target throws TargetException, which the
                // catch turns into "".
                if (signcertobj == null)
                    InitSignCert();
                return type_Certificate.GetMethod("serialNumber").Invoke(signcertobj, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (signcertobj == null)
                    InitSignCert();
                MethodInfo mToString = type_Certificate.GetMethod("subject");
                Object username = mToString.Invoke(signcertobj, null);
                Object issuername = type_Certificate.GetMethod("issuer").Invoke(signcertobj, null);
                // The lazy +? stops at the first comma, so only the CN value is captured. The
                // comma appended to the subject makes the match work when CN is the last field.
                // Example: "O=x, CN=a@b@c" becomes "O=x, CN=a@b@c," and the group captures
                // "a@b@c".
                Regex reg = new Regex(@"CN=(.+?),");
                string str = reg.Match(username.ToString() + ",").Groups[1].Value;
                // For issuers whose uppercased text contains the marker, the third '@'-separated
                // part is taken: "a@b@c" gives "c". A CN with fewer than two '@' characters throws
                // IndexOutOfRangeException, and the method returns "".
                if (issuername.ToString().ToUpper().Contains("CFCA"))
                {
                    //CFCA证书，使用@标识
                    str = str.Split('@')[2];
                }
                return str;
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (signcertobj == null)
                {
                    // This fallback differs from InitSignCert: it filters only by key-usage 128
                    // and skips the byValidity step, so it can pick a certificate that has
                    // expired.
                    Object certs = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                    Object signCert = type_CertSet.GetMethod("byKeyUsage", new Type[] {typeof(Int32)}, new ParameterModifier[] { }).Invoke(certs, new object[] { 128 });
                    MethodInfo method = type_CertSet.GetMethod("get");
                    signcertobj = method.Invoke(signCert, new object[] { 0 });
                }
                // The library's notAfter text is stripped of its fixed time-zone suffix so that
                // DateTime.Parse, which uses the current culture, can read it. Any other text
                // format throws and yields "".
                DateTime dt = DateTime.Parse(type_Certificate.GetMethod("notAfter").Invoke(signcertobj, null).ToString().Replace(" GMT+0800 (中国标准时间)", " "));
                // The parts are not zero-padded. For example, 7 March 2025 at 09:05:00 becomes
                // "2025/3/7 9:5:0".
                return dt.Year.ToString() + "/" + dt.Month.ToString() + "/" + dt.Day.ToString() + " " + dt.Hour.ToString() + ":" + dt.Minute.ToString() + ":" + dt.Second.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signcertobj == null)
                    InitSignCert();
                // This returns the issuer text of the signing certificate, loading that
                // certificate first if needed.
                return type_Certificate.GetMethod("issuer").Invoke(signcertobj, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (signcertobj == null)
                    InitSignCert();
                // This returns the signing certificate's own Base64 encoding, which the client
                // script also produces for comparison.
                return type_Certificate.GetMethod("toBase64").Invoke(signcertobj, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                type_Certificate.GetMethod("toBase64").Invoke(signcertobj, null);
                byte[] plainText = System.Text.Encoding.UTF8.GetBytes(strData);
                // Unlike the getters, this never loads signcertobj itself, so CertInit or a getter
                // must have set it first. The UTF-8 bytes of strData are signed with the flag
                // false, and the PKCS#7 bytes come back as Base64.
                byte[] pkcs7 = (byte[])type_Certificate.GetMethod("signMessage", new Type[] { typeof(byte[]), typeof(Boolean) }, new ParameterModifier[] { }).Invoke(signcertobj, new object[] { plainText, false });
                return Convert.ToBase64String(pkcs7);
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA签名异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Bad Base64 in StrDs throws FormatException, which the catch turns into "0".
                byte[] pkcs7 = Convert.FromBase64String(StrDs);
                byte[] plainText = System.Text.Encoding.UTF8.GetBytes(strOrgData);
                Object p7 = Activator.CreateInstance(type_Pkcs7, new object[] { pkcs7 });
                // A non-null result from verifyNessage counts as a valid signature and gives "1";
                // null gives "0".
                if (type_Pkcs7.GetMethod("verifyNessage", new Type[] { typeof(byte[])}, new ParameterModifier[] { }).Invoke(p7, new object[] { plainText }) != null)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA验签异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer  + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type type_tca_server = null;
                Type type_Pkcs7_server = null;
                byte[] pkcs7 = Convert.FromBase64String(Ds);
                byte[] plainText = System.Text.Encoding.UTF8.GetBytes(OrgDate);
                // The two locals are declared null just above, so this block runs on every call.
                // The assembly is loaded and configured again each time, independent of CAInit.
                if (type_Pkcs7_server == null)
                {
                    Dictionary<string, object> confMap = new Dictionary<string, object>();
                    Assembly ass = Assembly.Load("topesa-CSharp");
                    type_tca_server = ass.GetType("tca.esa.pub.TCA");
                    type_Pkcs7_server = ass.GetType("tca.esa.pub.Pkcs7");
                    string config = "dEwBCgAAAAEyMDI0MDkyOTAwMDAwMDIwNzQwOTI5MDAwMDAwMEQCIH0xuGRKXPLFcvjkYhFIOfaq0x3k+yRnpuRWnr4AkBUiAiA74poCMRlpWuN7yloKJ452wdItDIbrJ+2Qqp7WANIngQJSfGUjXYgQ0+jNk9aCCLU/Ae7msY4wFKKtiT87lG26BjahgDabu+3JmZwaFDKAFsnGKAoJasG7zGr+7edbtEy5";
                    confMap.Add("ESA_CFG_RUNMODE", 1);//1.debug模式2.release模式
                    confMap.Add("ESA_CFG_RSASIGN_DEFHASLALG", 11);//RSA签名默认使用的摘要算法标识
                    type_tca_server.GetMethod("config").Invoke(null, new object[] { confMap, config });
                }
                Object p7 = Activator.CreateInstance(type_Pkcs7_server, new object[] { pkcs7 });
                Object verifyResult = type_Pkcs7_server.GetMethod("verifyNessage", new Type[] { typeof(byte[]) }, new ParameterModifier[] { }).Invoke(p7, new object[] { plainText });
                // The codes here run the other way from DataVerify: a non-null verification result
                // returns "0", and null returns "1".
                if (verifyResult != null)
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRSZCA服务器验签异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                // Exceptions return "1", the same code as a null verification result. They are
                // logged with WriteLog at error level instead of ShowLog.
                return "1";
            }
        }

        #region 加解密接口
        /// <summary>
        /// 取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // This is the lazy load for the encryption certificate. If InitEncCert fails, the
                // Invoke below throws and the method returns "".
                if (enccertobj == null)
                    InitEncCert();
                return type_Certificate.GetMethod("toBase64").Invoke(enccertobj, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="b64Cert">公钥证书，Base64编码</param>
        /// <param name="plainStr">明文数据</param>
        private string encString(string b64Cert, string plainStr)
        {
            // The recipient certificate is built from its Base64 text. This method has no catch,
            // so a bad certificate or a failed encryption propagates to GetEncryptSK, which logs
            // it and returns "".
            Object cert = Activator.CreateInstance(type_Certificate, new object[] { b64Cert });
            byte[] plainText = System.Text.Encoding.UTF8.GetBytes(plainStr);
            MethodInfo method = type_Certificate.GetMethod("encryptMessage",new Type[]{typeof(byte[])}, new ParameterModifier[] { });
            byte[] p7 = (byte[])method.Invoke(cert, new object[] { plainText });
            return Convert.ToBase64String(p7);
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns>密文,base64编码</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string enc = "";
            //如果指定证书路径存在，说明使用软证书加密；反之使用CA锁加密
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHRSZCA使用软证书加密");
                // The PEM armour and every CR and LF are removed, leaving one Base64 line. For
                // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAbc=\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAbc=".
                string strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    enc = encString(strCert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("HRSZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                    enc = "";
                }
            }
            else
            {
                ShowLog("\tHRSZCA使用CA锁加密");
                try
                {
                    // GetCertEncrypt logs its own failure and returns "". The exception then comes
                    // from encString and is logged a second time here.
                    string strCert = GetCertEncrypt();
                    enc = encString(strCert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("HRSZCA读Key加密异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                    enc = "";
                }
            }
            return enc;
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="strData">密文，base64编码</param>
        /// <returns>明文</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                byte[] p7 = Convert.FromBase64String(strData);
                Object Pkcs7 = Activator.CreateInstance(type_Pkcs7, new object[] { p7 });
                // No certificate is passed to decryptMessage, so the private key used for
                // decryption is chosen inside the library.
                byte[] plainText = (byte[])type_Pkcs7.GetMethod("decryptMessage", new Type[] { }, new ParameterModifier[] { }).Invoke(Pkcs7, null);
                // The bytes are decoded as UTF-8, which mirrors encString, so text round-trips
                // through GetEncryptSK and GetDecryptSK unchanged.
                return System.Text.Encoding.UTF8.GetString(plainText);
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA数据解密异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion


        public override StringBuilder EpClientJS()
        {
            // The generated script defines EpCaObj methods that share the page-level globals
            // declared on the first line. It calls ready, $$, ThrowEx, Pkcs7 and CertStore without
            // defining them, so the page must supply these before the methods run.
            StringBuilder RetBB = new StringBuilder();
            RetBB.AppendLine("var certs;var cert ='' ;var ctrl = null;var websock = true;var CertKit;var newcerts;");
            // cert is set to the first certificate only when certs is already set or ready()
            // returns true. Every later method that reads cert depends on this having succeeded.
            RetBB.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(certs!=null ||ready()){ cert = certs.get(0);OnLoad();return true;} return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            RetBB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = cert.serialNumber();$$('EpCa1_SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            RetBB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{  var rtn = getCNFromSubject(cert);$$('EpCa1_CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // When the kit finds one valid certificate, the global cert's Base64 is used.
            // Otherwise the first found entry is used if its keyusage is 128, else the second. The
            // result is also written into the EpCa1_PublicKey field.
            RetBB.AppendLine("EpCaObj.prototype.SignCert = function() {try{var lisence=\"Q0FGRkM3REY4NzM5QzZFNEEzQ0FEQkE4RTZBRjNFODVBNTEwRUIzMUMzQUQ0NTMzRDg2NzYwOUM1ODRGQjRBNjlDQzA4ODJGOEVEMDE2MDk0RDE0NzUxNkMwQUVGMEY0NkM5QjFDN0MyRjdGQjVDNzNCRkQxMEQ1N0I4M0Q1NDhFQjQxRjU3NUIyOUJFODMxRjM4NUZEREM0NDM4RDg2MzAwOUY4QjUwMzZEN0U3MTU4MkM4NjJBNUVBQzZDRkQyQkVGNzlCNkVERjMxMjUzQkM3NkFGM0UzOTBCMDZDMUU0MEJEMkJBMkIyMEU5MjQwOThFQTY4MjYzREUxMTg0MTZGQTU2RkUwOUE4QkU0Q0Q1NDU3NkQzRTMxQUM2QTg3QjM5RDQwQzM4MjlDNUQ4QTcxQUE0MUVCMzRGOEIzNjdBOUI3MjU5QUUzQjBENEYzOEM3REQxRjE3Njc4N0EwRjcwQzNGRTNEODRGN0NBRDFCQTZERjYxQkU3Rjg1RUVERTI5QUYwNDY4MjUzREM2NUVEMUE5RTM2QTUxMDdFNkRBRDQyRkY2NjE2RTQ2Mg==\";var json_lisence = {lisence: lisence};CertKit = szitrus.certkit(json_lisence);var validity = {eq:-1,le:-1,ge:0};var certinfo = {serialnumber: \"\",subject: \"\",issuer: \"\",container: \"\",csp: \"\",usage: \"\",validity: validity,};newcerts = CertKit.find(certinfo);if(newcerts.length==1){var rtn=cert.toBase64();}else if(newcerts[0].keyusage==128){rtn=newcerts[0].encoded;}else{rtn=newcerts[1].encoded;}$$('EpCa1_PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            // This follows the same selection as SignCert but tests keyusage 56, and it writes the
            // result into EpCa1_EPublicKey.
            RetBB.AppendLine("EpCaObj.prototype.EncCert = function() {try{var lisence=\"Q0FGRkM3REY4NzM5QzZFNEEzQ0FEQkE4RTZBRjNFODVBNTEwRUIzMUMzQUQ0NTMzRDg2NzYwOUM1ODRGQjRBNjlDQzA4ODJGOEVEMDE2MDk0RDE0NzUxNkMwQUVGMEY0NkM5QjFDN0MyRjdGQjVDNzNCRkQxMEQ1N0I4M0Q1NDhFQjQxRjU3NUIyOUJFODMxRjM4NUZEREM0NDM4RDg2MzAwOUY4QjUwMzZEN0U3MTU4MkM4NjJBNUVBQzZDRkQyQkVGNzlCNkVERjMxMjUzQkM3NkFGM0UzOTBCMDZDMUU0MEJEMkJBMkIyMEU5MjQwOThFQTY4MjYzREUxMTg0MTZGQTU2RkUwOUE4QkU0Q0Q1NDU3NkQzRTMxQUM2QTg3QjM5RDQwQzM4MjlDNUQ4QTcxQUE0MUVCMzRGOEIzNjdBOUI3MjU5QUUzQjBENEYzOEM3REQxRjE3Njc4N0EwRjcwQzNGRTNEODRGN0NBRDFCQTZERjYxQkU3Rjg1RUVERTI5QUYwNDY4MjUzREM2NUVEMUE5RTM2QTUxMDdFNkRBRDQyRkY2NjE2RTQ2Mg==\";var json_lisence = {lisence: lisence};CertKit = szitrus.certkit(json_lisence);var validity = {eq:-1,le:-1,ge:0};var certinfo = {serialnumber: \"\",subject: \"\",issuer: \"\",container: \"\",csp: \"\",usage: \"\",validity: validity,};newcerts = CertKit.find(certinfo);if(newcerts.length==1){var rtn=cert.toBase64();}else if(newcerts[0].keyusage==56){rtn=newcerts[0].encoded;}else{rtn=newcerts[1].encoded;}$$('EpCa1_EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // GetDev is tried first. Only if it returns '' is the token plugin loaded and its
            // enumerated device name used instead.
            RetBB.AppendLine("EpCaObj.prototype.DeviceNum =function() {try{var token = new mToken('mTokenPlugin');var rtn='';rtn= GetDev();if(rtn == ''){var flag = token.SOF_LoadLibrary(token.GM3000);var deviceName = token.SOF_EnumDevice();rtn = deviceName;}$$('EpCa1_DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
            // This and QianZhangInfo always write and return empty values.
            RetBB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('EpCa1_CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            RetBB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = \"\"; $$('EpCa1_QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // The notAfter text is reformatted by GMTToStr into year-month-day hour:minute:second,
            // without zero padding.
            RetBB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = cert.notAfter().toString();rtn = GMTToStr(rtn); $$('EpCa1_YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            RetBB.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{  $$('EpCa1_OrgData').value=OrgData; var rtn =cert.signMessage(OrgData,false);  $$('EpCa1_DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The verification result is assigned to the global cert. After a call, the other
            // methods that read cert act on whatever verify returned, which may be null.
            RetBB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var p7 = new Pkcs7(SinInfo);cert = p7.verify(OrgData);if(cert!=null){return true;}return false; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // When certs is null, ready() is called, but its result is not checked before cert is
            // used.
            RetBB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(certs ==null)ready();var rtn = cert.encryptMessage(OrgData);return rtn;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            RetBB.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(certs ==null)ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn; } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            RetBB.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return cert.issuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // This always returns 1; the password is not examined.
            RetBB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return  1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            RetBB.AppendLine("function filterCert(){try{ certs=CertStore.listAllCerts(); return certs;}catch(e){ThrowEx('列举证书失败！');}};");
            RetBB.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");
            // websock becomes false for Internet Explorer 4 or later and for Trident user agents.
            // GetDev uses this flag to choose between the embedded object and the wrapper.
            RetBB.AppendLine("function OnLoad(){var browserName=navigator.appName;var browserNum=parseInt(navigator.appVersion);if((browserName==\"Microsoft Internet Explorer\")&&(browserNum>=4)||(navigator.userAgent.indexOf(\"Trident\")>=0)){websock=false}else{websock=true;}};");
            // The non-websock path uses the FTctrl element emitted by EpClientObj. The other path
            // builds a wrapper with the same CLSID that GetDeviceNum uses on the server.
            RetBB.AppendLine("function GetDev(){var rtn = '';if(!websock){ctrl=$$('FTctrl');rtn=ctrl.GetSN();}else{ctrl = new ESActiveX(1239, \"{85EC38F4-9ADA-4797-8572-E2D79A10B114}\");ctrl.load();rtn= ctrl.GetSN();}return rtn;};");
            return RetBB;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder RetBB = new StringBuilder();
            // The id FTctrl and this CLSID must stay in step with GetDev in EpClientJS and with
            // GetDeviceNum.
            RetBB.AppendLine("<object classid='clsid:85EC38F4-9ADA-4797-8572-E2D79A10B114' width='0' height='0' id='FTctrl'></object>");
            return RetBB;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder RetBB = new StringBuilder();
            // Paths are made relative to the application root. An ApplicationPath of "/" gives
            // "/", and "/app/" gives "/app/", so a trailing slash never doubles.
            string rqName = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";


            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/HRSZtopEsa.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/szitrus-certkit-2.10.min.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/clientConf.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/ESActiveX.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/base64.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/mToken.js\"></script>");
            RetBB.AppendLine("<script type=\"text/javascript\" src=\"" + rqName + "JavaScript/mTokenBasicOper.js\"></script>");
            return RetBB;
        }

        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// 证书类型标识
        /// </summary>
        /// <returns>0：CFCA（东软签名）证书1：（天诚盛业）证书</returns>
        public override string ZhengShuType()
        {
            return "1";
        }


        /// <summary>
        /// PKCS11校验PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX control is hosted on a Form that is never shown, so it is created and
            // sited before use.
            Form mForm = null;
            AxIWEBOALib.AxDocEdit axDE = null;
            try
            {
                axDE = new AxIWEBOALib.AxDocEdit();
                mForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDE)).BeginInit();
                mForm.Controls.Add(axDE);
                ((System.ComponentModel.ISupportInitialize)(axDE)).EndInit();
                // Success is judged only by the absence of an exception: 1 if CheckUserPin returns
                // normally, 2 if anything throws.
                axDE.CheckUserPin(22, strPwd, "EnterSafe ePass3003 CSP v1.0");
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Both objects are disposed on every path, including when construction fails
                // partway and one of them is still null.
                if (mForm != null)
                {
                    mForm.Dispose();
                }
                if (axDE != null)
                {
                    axDE.Dispose();
                }
            }
        }


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1：签名证书；2：加密证书</returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取硬件介质ID
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            object ctrl = null;
            try
            {
                // The COM class is created from its CLSID and GetSN is late-bound, so no interop
                // reference is needed. A missing registration throws and falls through to the
                // fallback.
                ctrl = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("85EC38F4-9ADA-4797-8572-E2D79A10B114")));
                return ctrl.GetType().InvokeMember("GetSN", BindingFlags.InvokeMethod, null, ctrl, null).ToString();
            }
            catch (Exception ex)
            {
                // When COM fails, the device list is read through Device_HR instead. Whatever the
                // buffer holds is returned, even if the enumeration call failed.
                Device_HR dev_hr = new Device_HR();
                bool bPresent = true;
                StringBuilder szNameList = new StringBuilder(256);
                // The buffer capacity and puiSize must match; the callee receives the size by
                // reference along with the buffer.
                uint puiSize = 256;
                dev_hr.Dev_SKF_EnumDev(bPresent, szNameList, ref puiSize);
                string str_SN = szNameList.ToString();
                ShowLog("HRSZCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return str_SN;
            }
        }

        /// <summary>
        /// 是否需要进行根证书链的查找验证
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Returning false means callers skip root certificate chain checks for this CA type.
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // This returns a fixed sample of original data, certificate and signature, all in
            // Base64, keyed by Chinese labels. The values are constants and are not read from the
            // device.
            return new Dictionary<string, string>() {
                { "数据原文","MQ==" },{"数据公钥","MIIEKTCCAxGgAwIBAgIUYb2YU5j3lKrjI1Os52pdfONTjE0wDQYJKoZIhvcNAQEFBQAwgYkxQzBBBgNVBAMMOlNoZW4gWmhlbiBpVHJ1c0NoaW5hIENsYXNzIEVudGVycHJpc2UgU3Vic2NyaWJlciBDQSAtIFRlc3QxGDAWBgNVBAsMD+a1i+ivlemDqOivleeUqDEbMBkGA1UECgwS5aSp6K+a5a6J5L+h6K+V55SoMQswCQYDVQQGEwJDTjAeFw0xNjA3MjcxNDI2MThaFw0xNzA3MjcxNDI2MThaMIGIMSAwHgYJKoZIhvcNAQkBFhF6aGFuZ2xpdUB0ZXN0LmNvbTEPMA0GA1UEAwwG5byg5YWtMRUwEwYDVQQLDAzmtYvor5XkuJPnlKgxGzAZBgNVBAoMEuWuiOato+aLm+agh+WFrOWPuDEfMB0GA1UECwwWRVhUOjUzMDEwMTE5NjQwNzIzNzQxNzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBANmbujHPIRrBAQAYBwzevtMmCbSgcqQ9uQfsJlITreONMce+RgGP7Rb+19YbvMb3sWNzaIN68NzkuVcxRH1AsyfCtU0M7IbO3qRBFqVN8PiMs+m4HvwjZZQnGm9EKYteW/DBBL0Y3op8Qvf7MwqVHEHzN4EdUlRp1lUUgibyfgayDFcPo/fWsMY1KzwklYQf5WYdAtbdPme73PCi4/kSOWsyTRQZll+galLG1bgFY544Hx41VRWKXBeCKewlbarhdx9hHgWGdabDtY/V1IeDZPJCIESwBN5MqbN18tRSq+asbULonLikiKucn9t2ujcIIZ6O3SVIUxp+CeG4arOYcrUCAwEAAaOBhzCBhDAJBgNVHRMEAjAAMAsGA1UdDwQEAwIDuDBqBgNVHR8EYzBhMF+gXaBbhllodHRwOi8vc3p0b3BjYS5zeml0cnVzLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NjQ5MjhGMDI4Mjc5RUYyNTk3NURBNjhDNUZFNThDQTZFOUU1NEVGRjANBgkqhkiG9w0BAQUFAAOCAQEASnnZDG38FonJ7bbkLSVXrYgABNnJiRSp/455QLqHYYCR2rsk0XmI/kriwk49iyJeUN2X15C3PsR42wfx1ya8lrWXfNIO0u6ytsizD6iWW0hZnelftu9ozXtovqIXI3NkSibXVDtfbpTLmXlehnSmh0r8M4lZUL8QGKHojIenjvDWegwenIY2q7wY3awtFqrkZAmvBM3dzV1y5taq71Sfoh/Wp7kRnZYj9SORIYBvHQgXmqZ7w0NjOmFuUpnsAqe6fx9poYhgigYrqLmxA9QaH+k9sv7kgWb5Xf8DWJ4Z7SuACCIdW3hTpy+OfhwJZw4/UvmjH8PuFByTPSm97SnB3g=="}
                ,{"数据签名值","MIIGNwYJKoZIhvcNAQcCoIIGKDCCBiQCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIELTCCBCkwggMRoAMCAQICFGG9mFOY95Sq4yNTrOdqXXzjU4xNMA0GCSqGSIb3DQEBBQUAMIGJMUMwQQYDVQQDDDpTaGVuIFpoZW4gaVRydXNDaGluYSBDbGFzcyBFbnRlcnByaXNlIFN1YnNjcmliZXIgQ0EgLSBUZXN0MRgwFgYDVQQLDA/mtYvor5Xpg6jor5XnlKgxGzAZBgNVBAoMEuWkqeivmuWuieS/oeivleeUqDELMAkGA1UEBhMCQ04wHhcNMTYwNzI3MTQyNjE4WhcNMTcwNzI3MTQyNjE4WjCBiDEgMB4GCSqGSIb3DQEJARYRemhhbmdsaXVAdGVzdC5jb20xDzANBgNVBAMMBuW8oOWFrTEVMBMGA1UECwwM5rWL6K+V5LiT55SoMRswGQYDVQQKDBLlrojmraPmi5vmoIflhazlj7gxHzAdBgNVBAsMFkVYVDo1MzAxMDExOTY0MDcyMzc0MTcwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDZm7oxzyEawQEAGAcM3r7TJgm0oHKkPbkH7CZSE63jjTHHvkYBj+0W/tfWG7zG97Fjc2iDevDc5LlXMUR9QLMnwrVNDOyGzt6kQRalTfD4jLPpuB78I2WUJxpvRCmLXlvwwQS9GN6KfEL3+zMKlRxB8zeBHVJUadZVFIIm8n4GsgxXD6P31rDGNSs8JJWEH+VmHQLW3T5nu9zwouP5EjlrMk0UGZZfoGpSxtW4BWOeOB8eNVUVilwXginsJW2q4XcfYR4FhnWmw7WP1dSHg2TyQiBEsATeTKmzdfLUUqvmrG1C6Jy4pIirnJ/bdro3CCGejt0lSFMafgnhuGqzmHK1AgMBAAGjgYcwgYQwCQYDVR0TBAIwADALBgNVHQ8EBAMCA7gwagYDVR0fBGMwYTBfoF2gW4ZZaHR0cDovL3N6dG9wY2Euc3ppdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTY0OTI4RjAyODI3OUVGMjU5NzVEQTY4QzVGRTU4Q0E2RTlFNTRFRkYwDQYJKoZIhvcNAQEFBQADggEBAEp52Qxt/BaJye225C0lV62IAATZyYkUqf+OeUC6h2GAkdq7JNF5iP5K4sJOPYsiXlDdl9eQtz7EeNsH8dcmvJa1l3zSDtLusrbIsw+olltIWZ3pX7bvaM17aL6iFyNzZEom11Q7X26Uy5l5XoZ0podK/DOJWVC/EBih6IyHp47w1noMHpyGNqu8GN2sLRaq5GQJrwTN3c1dcubWqu9Un6If1qe5EZ2WI/UjkSGAbx0IF5qme8NDYzphblKZ7AKnun8faaGIYIoGK6i5sQPUGh/pPbL+5IFm+V3/A1ieGe0rgAgiHVt4U6cvjn4cCWcOP1L5ox/D7hQckz0pve0pwd4xggHKMIIBxgIBATCBojCBiTFDMEEGA1UEAww6U2hlbiBaaGVuIGlUcnVzQ2hpbmEgQ2xhc3MgRW50ZXJwcmlzZSBTdWJzY3JpYmVyIENBIC0gVGVzdDEYMBYGA1UECwwP5rWL6K+V6YOo6K+V55SoMRswGQYDVQQKDBLlpKnor5rlronkv6Hor5XnlKgxCzAJBgNVBAYTAkNOAhRhvZhTmPeUquMjU6znal1841OMTTAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBAJMJ3NwKvaaLe2w2dRp4Mo5owUnQdz/Nr7+7+FM/fuJJfrathLces5LtXmrRXzz8zrLtm/YBquM2XlWRtPt9fuZ+vGa/kkKW22IapQDDSLnsKlBDD62HeE5TCis3BnGzeQfnMyJ2NtfNKJiY1dBYSRdNWI0d3Jx1YkBDowkZKx3hTmXd28dP1k1Q/N0rwtX6GrV/uBTSz2K2S3u7oW63bv76WHnu5ze8x/p7fNyXNhuCVJ5R5gnQfRapBZmUxhScsrxkB+I1uU9EVFoUeNJmPaHX3JYhdEP4u3tQs1P/F2IaGWRSkK2eocfnED1cwnEnA9epkVta1yMpvLuEwfxez/c="}
            };
        }
    }

}
