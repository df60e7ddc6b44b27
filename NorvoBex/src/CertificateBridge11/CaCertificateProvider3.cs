/*
 * Connects a certificate-suite COM library to the CommonCA provider contract. It finds a signing
 * certificate and an encryption certificate in a fixed crypto provider module, filtered by issuer,
 * and uses them to sign, verify, seal envelopes and open envelopes. It also builds client-side
 * script fragments. One shared certificate collection and two cached certificates make up the
 * state: CAInit creates the collection, CertInit loads both certificates, most getters load the
 * signing certificate on demand, and CAClose clears all three. Most failures are logged through
 * ShowLog and turned into "", 0, 2 or "1" rather than thrown; GetDeviceNumWithLic rethrows
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.CompilerServices;
using AxOCXTOCHENLib;//手印PDF阅读控件
using AxIWEBOALib;
using CertificateLib;//证书套件

using System.Management;
using System.Security.Cryptography.X509Certificates;
using CaContracts;

namespace CertificateBridge11
{
    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() { return 251; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The IssuerCA app setting wins when present; a missing or empty value falls back to
            // the built-in default, so the issuer filter used by both certificate loads is never
            // empty.
            string sIssuer = ConfigurationManager.AppSettings["IssuerCA"];
            if (string.IsNullOrEmpty(sIssuer))
            {
                sIssuer = "数字证书";
            }
            return sIssuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel() { return 1; }

        /// <summary>
        /// 加密证书
        /// </summary>
        CertificateXClass Factory_Enc = null;
        /// <summary>
        /// 签名证书
        /// </summary>
        CertificateXClass Factory = null;
        /// <summary>
        /// One collection serves two roles: searching the provider for certificates, and building
        /// certificate objects from Base64 text. CAInit and CheckUserPin create it,
        /// DataVerifyOnServer creates it on demand, and CAClose sets it to null.
        /// </summary>
        CertificateCollectionXClass FactoryCertificate = null;
        /// <summary>
        /// GetProgID hands out this same two-element array instance, not a copy, so a caller that
        /// writes into it changes what later calls return.
        /// </summary>
        string[] _progID = new string[] { "", "" };

        /// <summary>
        /// CA初始化函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int OpenPassword)
        {
            // Both cached certificates are cleared first, so after a re-init the next CertInit or
            // getter searches the provider again instead of reusing old objects.
            Factory = null;
            Factory_Enc = null;
            try
            {
                // If constructing the COM collection throws, the error is logged and 0 is
                // returned; the certificate fields stay null.
                FactoryCertificate = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CAInit:" + e.Message + System.Environment.NewLine + "StackTrac:" + e.StackTrace);
                return 0;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return _progID;
        }

        /// <summary>
        /// CA关闭函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Once this runs, LoadSignCertificate and LoadEncryptCertificate throw on the null
            // collection until CAInit or CheckUserPin creates a new one. The getters catch that
            // and return "".
            FactoryCertificate = null;
            Factory = null;
            Factory_Enc = null;
        }

        //检查签名证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            // All filter properties are set again on every call because LoadEncryptCertificate
            // shares the same collection and overwrites the key-usage filter. The two load methods
            // differ only in the key-usage value (32 here, 16 there) and in which field receives
            // the result.
            FactoryCertificate.CryptoInterface = 3;
            FactoryCertificate.ProviderModuleName = "WISEKEY_STD_BRAZIL.DLL";
            FactoryCertificate.Quiet = 1;
            FactoryCertificate.CF_KeyUsage = 32;//数字签名
            FactoryCertificate.CF_Issuer_Contains = GetIssuer();

            // Load's return value picks the path. 0 returns false and leaves Factory unchanged. 1
            // takes the entry at index 0. Any other value opens the library's selection dialog so
            // the user picks a certificate.
            int res = FactoryCertificate.Load();
            if (res == 0)
            {
                return false;//没有证书
            }
            else if (res == 1)
            {
                Factory = (CertificateXClass)FactoryCertificate.GetAt(0);
                return true;
            }
            else  //手工选择
            {
                Factory = (CertificateXClass)FactoryCertificate.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
		/// 加密证书
		/// </summary>
		/// <returns>是否找到加密证书</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            // Same filter setup as LoadSignCertificate, except key usage 16; the chosen
            // certificate goes to Factory_Enc, never to Factory.
            FactoryCertificate.CryptoInterface = 3;
            FactoryCertificate.ProviderModuleName = "WISEKEY_STD_BRAZIL.DLL";
            FactoryCertificate.Quiet = 1;
            FactoryCertificate.CF_KeyUsage = 16;//密钥加密
            FactoryCertificate.CF_Issuer_Contains = GetIssuer();

            int res = FactoryCertificate.Load();
            if (res == 0)
            {
                return false;//没有证书
            }
            else if (res == 1)
            {
                Factory_Enc = (CertificateXClass)FactoryCertificate.GetAt(0);
                return true;
            }
            else  //手工选择
            {
                Factory_Enc = (CertificateXClass)FactoryCertificate.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 选择操作员证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int CertFile, string OpPassWord, string SaPassWord)
        {
            try
            {
                // The && short-circuits: if no signing certificate is found, the encryption search
                // never runs. The result is 1 only when both loads return true, and 0 on any
                // exception.
                if (LoadSignCertificate() && LoadEncryptCertificate()) return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return 0;
            }

        }

        //证书序列号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // If CertInit has not run, the signing certificate is loaded on demand. When none
                // is found, Factory stays null, the property access throws, and the catch logs the
                // error and returns "". The other signing-certificate getters and SignData follow
                // the same pattern.
                if (Factory == null) LoadSignCertificate();
                return Factory.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        //证书主体
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (Factory == null) LoadSignCertificate();
                string temp = Factory.FriendlyName;
                // Only a friendly name that starts with O=, then CN=, then L=, in that order and
                // followed by another comma, matches. For example, "O=Unit,CN=Name,L=Town,C=XX"
                // yields group 1, "Unit".
                Regex r = new Regex(@"^O=([^,]+),CN=([^,]+),L=([^,]+),.*", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection m = r.Matches(temp);
                // With no match, for example when CN comes first, the whole friendly name is
                // returned unchanged.
                if (m.Count > 0)
                {
                    temp = m[0].Groups[1].Value;
                }
                return temp;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertUnitName" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        //证书有效期
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (Factory == null) LoadSignCertificate();
                // Returns the expiry as the library formats it; this method does no date parsing
                // or conversion.
                return Factory.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        //颁发者DN
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string certDN)
        {
            try
            {
                if (Factory == null) LoadSignCertificate();
                // Returns the issuer of the cached signing certificate; the result does not depend
                // on the argument.
                return Factory.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertDN" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }

        }

        //主题DN
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                if ((Factory == null))
                    LoadSignCertificate();
                // Returns the library's OrganizationCode property of the signing certificate, not
                // a full subject DN string.
                return Factory.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSubject" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (Factory == null) LoadSignCertificate();
                // GetCertEncrypt returns this same Content property, but for the encryption
                // certificate.
                return Factory.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short usSignOIDIndex)
        {
            try {
                if (Factory == null) LoadSignCertificate();
                // The data is passed boxed as object to the library's PKCS1String call. Any
                // failure, including having no signing certificate, yields "" instead of a
                // signature.
                return Factory.PKCS1String((object)data);
            }
            catch (Exception ex)
            {
                ShowLog("SignData:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string certBase64, string fileHASH, string signData, short cert_type, string algorithm, short p_alg, short limit)
        {
            try {
                // The signing certificate is loaded only when it will be used, that is, when
                // fileHASH is empty and nothing is cached yet.
                if (string.IsNullOrEmpty(fileHASH) && Factory == null)
                {
                    LoadSignCertificate();
                }
                // An empty fileHASH selects the cached signing certificate. Otherwise fileHASH is
                // parsed as a Base64 certificate through the shared collection, which must already
                // exist.
                CertificateXClass verifyCert = string.IsNullOrEmpty(fileHASH) ? Factory : (CertificateXClass)FactoryCertificate.CreateCertificateBase64(fileHASH);
                bool res = verifyCert.PKCS1Verify(signData, certBase64);
                
                string temp = res.ToString();


                // bool.ToString gives "True" or "False", so this maps success to "0" and every
                // other outcome to "1". Exceptions also produce "1", so callers cannot tell a bad
                // signature from an error.
                if (temp == "True") return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "1";
            }
        }

        //验签带证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signData, string certBase64, string fileHASH)
        {
            
            try
            {
                string res = "1";
                // Creating the collection here lets server-side verification run without CAInit
                // having been called.
                if (FactoryCertificate == null)
                {
                    FactoryCertificate = new CertificateCollectionXClass();
                }
                // The certificate comes entirely from the caller's Base64 text; no cached
                // certificate is involved. PKCS1Verify receives fileHASH and signData in that
                // order.
                CertificateXClass verifyCert = (CertificateXClass)FactoryCertificate.CreateCertificateBase64(certBase64);
                bool tempRes = verifyCert.PKCS1Verify(fileHASH, signData);
                string temp = tempRes.ToString();
                if (temp == "True")
                    res = "0";
                return res;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one logs through WriteLog at Error level rather
                // than ShowLog.
                WriteLog(LogLevel.Error, "DataVerifyOnServer:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "1";
            }
        }

        //获取加密证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate on demand. If none is found, Factory_Enc stays
                // null and the catch returns "".
                if ((Factory_Enc == null))
                    LoadEncryptCertificate();
                return Factory_Enc.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string priData, string certFilePath)
        {
            string result = "";
            // An existing certificate file takes priority. Only when the path does not exist does
            // sealing fall back to the encryption certificate found in the provider.
            if (System.IO.File.Exists(certFilePath))
            {
                try
                {
                    ShowLog("选择加密证书文件");
                    // PEM armour and whitespace are stripped, leaving bare Base64. For example,
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----"
                    // becomes "MIIB...". The shared collection must already exist.
                    String tempAppPath = System.IO.File.ReadAllText(certFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\n", "");
                    tempAppPath = tempAppPath.Replace("\r", "");
                    tempAppPath = tempAppPath.Replace(" ", "");
                    CertificateXClass fileCert = (CertificateXClass)FactoryCertificate.CreateCertificateBase64(tempAppPath);
                    // The envelope is sealed for the certificate read from the file, so only the
                    // holder of that certificate's key can open it.
                    result = fileCert.EnvSeal(priData);
                }
                catch (Exception ex)
                {
                    ShowLog("加密" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("加密证书文件不存在");
                    // This branch seals with the local encryption certificate, the same one
                    // GetDecryptSK later uses to open envelopes.
                    if ((Factory_Enc == null))
                        LoadEncryptCertificate();
                    result = Factory_Enc.EnvSeal(priData);
                }
                catch (Exception e)
                {
                    ShowLog("加密" + e.Message + System.Environment.NewLine + "StackTrac:" + e.StackTrace);
                    return "";
                }
            }
            return result;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="priData">要解密的信封</param>
        /// <returns>解密得到的字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string priData)
        {
            try
            {
                string str = "";
                if ((Factory_Enc == null))
                    LoadEncryptCertificate();
                // The opened envelope is treated as Base64 text of UTF-8 bytes and decoded twice:
                // Base64 to bytes, then bytes to a string.
                string s = Factory_Enc.EnvOpen(priData);
                // An empty open result returns "" before decoding. Text that is not valid Base64
                // makes FromBase64String throw, which the catch turns into "".
                if (string.IsNullOrEmpty(s)) return "";
                byte[] buff = Convert.FromBase64String(s);
                str = Encoding.UTF8.GetString(buff);
                return str;
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return "";
            }
        }

        //T++客户端CA配置页面
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds JavaScript source line by line. The provider module name is the only server
            // value inserted into the script.
            StringBuilder sbScript = new StringBuilder();
            string tempIssuerName = GetIssuer();
            // The ZhengShuType app setting can override the module name in the script; its default
            // is the module name hard-coded in the certificate loads.
            string tempZhengShuType = ConfigurationManager.AppSettings["ZhengShuType"];
            if (string.IsNullOrEmpty(tempZhengShuType))
            {
                tempZhengShuType = "WISEKEY_STD_BRAZIL.DLL";
            }
            sbScript.AppendLine("var AddOnInitX=function(){");
            sbScript.AppendLine("MyAddOn.SetCryptoInterface(3);");
            sbScript.AppendLine("MyAddOn.SetProviderModuleName('" + tempZhengShuType + "');");
            sbScript.AppendLine("};");

            sbScript.AppendLine("this.AddOnInit = function () {");
            // The generated client fetches the server's encryption certificate through the
            // 'security_getCertEncrypt' request.
            sbScript.AppendLine("this.svrCert = ASC.getHttp('security_getCertEncrypt');");
            sbScript.AppendLine("this.EnvType = ASC.GetState(");
            sbScript.AppendLine("''");
            sbScript.AppendLine(") || 'Add';");
            sbScript.AppendLine("this.ErrorCode = 0;");
            sbScript.AppendLine("this.SignData = '';");
            sbScript.AppendLine("this.LoginPIN = '';");
            sbScript.AppendLine("this.EncryptCert = 'MyCert';");
            // If AddOnValid is not 1, the script shows an error and returns before AddOnInitX, so
            // provider setup only runs when the add-on is present.
            sbScript.AppendLine("if (this.AddOnValid() != 1) {");
            sbScript.AppendLine("INF.error('电子印章控件没有安装', lang.installCA);");
            sbScript.AppendLine("return;");
            sbScript.AppendLine("}");
            sbScript.AppendLine("AddOnInitX();");
            sbScript.AppendLine("this.readEnvType = function (bs) {");
            sbScript.AppendLine("try {");
            sbScript.AppendLine("this.EnvType = bs;");
            // readEnvType maps numeric codes to short tags. The checks run top to bottom, so the
            // first matching line decides the tag; any other code, or an exception, gives ''.
            sbScript.AppendLine("if(this.EnvType==100027 || this.EnvType==100034)return 'EP';");
            sbScript.AppendLine("if(this.EnvType==100029 || this.EnvType==100040)return 'TA';");
            sbScript.AppendLine("if(this.EnvType==100018 || this.EnvType==100036)return 'LA';");
            sbScript.AppendLine("if(this.EnvType==100030 || this.EnvType==100040)return 'RA';");
            sbScript.AppendLine("return '';");
            sbScript.AppendLine("} catch (e) {");
            sbScript.AppendLine("return '';");
            sbScript.AppendLine("}");
            sbScript.AppendLine("};");
            // EnvelopEnd and DigestEnd behave the same: they clear the mask, reset the state
            // unless isEncrypt is set, and pass the result to onFinish when it is a function.
            sbScript.AppendLine("this.EnvelopEnd = function (ResultValue) {");
            sbScript.AppendLine("ASC.setMask(false);");
            sbScript.AppendLine("if (!this.isEncrypt)ASC.SetState('');");
            sbScript.AppendLine("if (ASC.isFunc(that.onFinish)) that.onFinish(ResultValue);");
            sbScript.AppendLine("},");
            sbScript.AppendLine("this.onEnvelopEnd = function (ResultValue) {");
            sbScript.AppendLine("this.EnvelopEnd(ResultValue);");
            sbScript.AppendLine("},");
            sbScript.AppendLine("this.DigestEnd = function (ResultValue) {");
            sbScript.AppendLine("ASC.setMask(false);");
            sbScript.AppendLine("if (!this.isEncrypt)ASC.SetState('');");
            sbScript.AppendLine("if (ASC.isFunc(that.onFinish)) that.onFinish(ResultValue);");
            sbScript.AppendLine("}");
            return sbScript;
        }

        //T++客户端CA加载页面
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbScript = new StringBuilder();
            // Non-IE browsers get an embed that points at a downloadable executable; IE gets a
            // zero-size object tag identified by class id.
            sbScript.AppendLine("if(!ASC.getBrowser().isIE) return '<embed src=\"/Alvorio/FormWeb/Files/PDFSign20150116.exe\" width=\"0\" height=\"0\" />';");
            sbScript.AppendLine("return '<object classid=\"clsid:9B2F020D-C56B-4926-B067-3D50AA11912B\" width=\"0px\" height=\"0px\"></object>';");
            return sbScript;
        }

        /// <summary>
        /// 特定系统消息的处理
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Always returns an empty builder, so no extra script is contributed.
            StringBuilder sbScript = new StringBuilder();
            return sbScript;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "100037";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string BFDLicCode)
        {
            AxOcxToChen axocx = null;
            Form from = null;
            try
            {
                // The ActiveX wrapper is placed in a hidden Form between BeginInit and EndInit, so
                // the control is fully initialised before any method is called on it.
                axocx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axocx)).BeginInit();
                from = new Form();
                from.Controls.Add(axocx);

                ((System.ComponentModel.ISupportInitialize)(axocx)).EndInit();
                // The license code is registered before ReadSerial(4) is called, and the serial
                // read depends on that registration.
                axocx.XSAddAboutLicense(BFDLicCode);

                string retsn = axocx.ReadSerial(4);
                axocx.Dispose();
                // A null serial is normalised to "", so callers get either a string or an
                // exception, never null.
                if (retsn == null) retsn = "";
                return retsn;
            }
            catch (Exception ex)
            {
                ShowLog("GetDeviceNumWithLic" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                // Unlike most methods here, failures are logged and then rethrown to the caller.
                throw ex;
            }
            finally
            {
                // The finally block closes the host form and disposes the control on both the
                // success path and the error path.
                if (from != null)
                {
                    from.Close();
                }
                if (axocx != null)
                {
                    axocx.Dispose();
                }

            }
        }

        /// <summary>
        /// 校验用户pin码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try {
                // Uses the same hidden-Form hosting pattern as GetDeviceNumWithLic so the
                // document-edit control is initialised before use.
                AxDocEdit doceditX = new AxDocEdit();
                Form frmDoceditX = new Form();
                ((System.ComponentModel.ISupportInitialize)(doceditX)).BeginInit();
                frmDoceditX.Controls.Add(doceditX);
                ((System.ComponentModel.ISupportInitialize)(doceditX)).EndInit();
                // The control's PIN-check result is returned as is; 2 is returned only when an
                // exception occurs.
                return doceditX.CheckUserPin(19, pin, "WISEKEY_STD_BRAZIL.DLL");
            }
            catch (Exception ex)
            {
                ShowLog("UserPin:" + ex.Message + System.Environment.NewLine + "StackTrac:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // A fresh collection replaces the old one after every PIN check, whether it
                // succeeded or failed. The cached Factory and Factory_Enc certificates are kept.
                FactoryCertificate = new CertificateCollectionXClass();
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Always reports "0|"; no certificate is inspected.
                return "0|";
            }
            catch (Exception)
            {
                return "1|";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call. Its provider module name is the same one
            // used by the certificate loads.
            return new Dictionary<string, string> {
                                                      { "OpenPassword","0" } ,
                                                      { "ProviderModuleName","WISEKEY_STD_BRAZIL.DLL" },
                                                      { "CountryIndex","0" }
                                                  };
        }
    }
}
