/*
 * Connects a NetONEX-based certificate component to the NorvoBex.CommonCA base class, handling
 * signing, verification, sealing and opening of data. Certificates are found through a certificate
 * collection filtered by key usage: authentication for signing, encipherment for encryption. When
 * Load returns 1 the first entry is taken without asking; any other result shows a selection
 * dialog. CertInit fills signCert and encryptCert, and the getter methods then read those fields,
 * so calling a getter before CertInit makes it log and return an empty string. SignData and the
 * store branch of GetEncryptSK share a cached userPin, which is asked for once through PinDialog.
 * The remaining members return fixed values or build HTML and script text for a browser page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using CaContracts;

namespace CertificateProvider
{
    /// <summary>
    /// Every certificate operation goes through NetONEX COM objects, and the provider keeps its
    /// state in the four private fields below. Most public methods catch every exception, log it
    /// and return an empty string, "-1", 0 or 2 instead of throwing.
    /// </summary>
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that writes into
        /// it changes what later callers get.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        /// <summary>
        /// The signing certificate. LoadSigningCertificate sets it, and GetCertSN, GetCertUnitName,
        /// GetCertValidDate, GetCertDN, GetCertConext, SignData and CheckUserPin read it. It is
        /// null before CertInit or SignData and after CAClose.
        /// </summary>
        private NetONEX.CertificateX signCert;
        /// <summary>
        /// The encryption certificate. LoadEncryptionCertificate sets it, and GetEncryptSK (when
        /// the file is missing) and GetDecryptSK also overwrite it. GetCertEncrypt reads whichever
        /// of these wrote it last.
        /// </summary>
        private NetONEX.CertificateX encryptCert;
        /// <summary>
        /// DataVerify, GetEncryptSK and GetDecryptSK each create a new Base64XClass here before
        /// using it, so no state carries over between calls.
        /// </summary>
        private NetONEX.Base64XClass base64;
        /// <summary>
        /// An empty value means "ask the user". The value is cleared after a failed SignData call,
        /// but CAClose does not clear it, so a PIN entered earlier survives a close and reopen.
        /// </summary>
        private string userPin = "";//证书密码

        /// <summary>
        /// This is a fixed type code handed to the base class. It does not depend on any loaded
        /// certificate.
        /// </summary>
        public override int CAType()
        {
            return 163;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        #region NetEase 

        /// <summary>
        /// Builds a fresh collection filtered to authentication key usage across both crypto
        /// interfaces and stores the chosen certificate in signCert. Exceptions are logged and
        /// shown, not rethrown, so callers detect failure only through signCert. If the dialog
        /// throws, signCert keeps its previous value. If the dialog returns nothing, the Quiet
        /// assignment throws and signCert has already been set to that empty result.
        /// </summary>
        public void LoadSigningCertificate()
        {
            try
            {
                NetONEX.CertificateCollectionXClass oCertificateCollection = new NetONEX.CertificateCollectionXClass();
                oCertificateCollection.CF_KeyUsage = (int)(NetONEX.CERT_FLAGSX.CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION);
                oCertificateCollection.CryptoInterface = (int)NetONEX.CERT_CRYPTOLIBS.CRYPTOLIB_BOTH;

                // Only a Load result of exactly 1 takes entry 0 silently. Any other value, whether
                // 0 or greater than 1, leads to the dialog.
                if (oCertificateCollection.Load() == 1)
                {
                    this.signCert = oCertificateCollection.GetAt(0);
                }
                else
                {
                    this.signCert = oCertificateCollection.SelectCertificateDialog();
                    // Quiet is set only on a certificate picked in the dialog, not on one taken
                    // through GetAt(0).
                    this.signCert.Quiet = 1;
                }
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "init签名证书加载异常" + e.Message + Environment.NewLine + "详细：" + e.StackTrace);
                this.ShowLog(e.Message);
            }
        }

        /// <summary>
        /// Same as LoadSigningCertificate except for the encipherment key-usage filter and the
        /// target field, encryptCert. It also has the same error handling and the same rule that
        /// the dialog runs only when Load does not return 1.
        /// </summary>
        public void LoadEncryptionCertificate()
        {
            try
            {
                NetONEX.CertificateCollectionXClass oCertificateCollection = new NetONEX.CertificateCollectionXClass();
                oCertificateCollection.CF_KeyUsage = (int)(NetONEX.CERT_FLAGSX.CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT);
                oCertificateCollection.CryptoInterface = (int)NetONEX.CERT_CRYPTOLIBS.CRYPTOLIB_BOTH;

                if (oCertificateCollection.Load() == 1)
                {
                    this.encryptCert = oCertificateCollection.GetAt(0);
                }
                else
                {
                    this.encryptCert = oCertificateCollection.SelectCertificateDialog();
                    this.encryptCert.Quiet = 1;
                }
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "init加密证书加载异常" + e.Message + Environment.NewLine + "详细：" + e.StackTrace);
                this.ShowLog(e.Message);
            }
        }


        /// <summary>
        /// Does nothing and returns 1 whatever iQuiet is. Certificates are loaded later, in
        /// CertInit.
        /// </summary>
        public override int CAInit(int iQuiet)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "cainit异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                this.ShowLog(ex.Message);

                return 0;
            }
        }

        /// <summary>
        /// Drops the certificate and Base64 references but keeps userPin. After this, the getters
        /// fail softly until CertInit runs again.
        /// </summary>
        public override void CAClose()
        {
            this.signCert = null;
            this.encryptCert = null;
            this.base64 = null;
        }

        /// <summary>
        /// Clears both fields first, so a certificate left over from an earlier call cannot make
        /// this call report success. The load methods swallow their own errors, so a failure shows
        /// up only as a null field. For example, if the signing load succeeds but the encryption
        /// load fails, this returns 0 while signCert stays set. The iType, sName and sID arguments
        /// are not used.
        /// </summary>
        public override int CertInit(int iType, string sName, string sID)
        {
            try
            {
                this.signCert = null;
                this.encryptCert = null;

                this.LoadSigningCertificate();

                this.LoadEncryptionCertificate();

                if (this.signCert == null || this.encryptCert == null)
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "certinit异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return 0;
            }

        }


        /// <summary>
        /// If signCert is null, reading SerialNumber throws, and the catch turns that into an empty
        /// string.
        /// </summary>
        public override string GetCertSN()
        { 
            try
            {
                return this.signCert.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书序列号异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Splits Subject on commas, takes the last part and returns the text between its first and
        /// second '='. For example, " CN=A, O=Unit" gives the parts " CN=A" and " O=Unit", and the
        /// result is "Unit". If the last part has no '=', the index is out of range, which the
        /// catch logs, returning an empty string. A comma inside a value moves the split point.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string[] ls_temp = this.signCert.Subject.Split(',');
                return ls_temp[ls_temp.Length - 1].Split('=')[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书单位名称异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the component's NotAfterSystemTime text unchanged, with no parsing or
        /// reformatting.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return this.signCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书有效期异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the Issuer of the signing certificate. The CertType argument is ignored.
        /// </summary>
        public override string GetCertDN(string CertType)
        {
            try
            {
                return this.signCert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书持有人标识异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Content as the component gives it.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return this.signCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书公钥异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Signs sData with PKCS1String using the signing certificate and the cached PIN. Because
        /// the certificate is reloaded on every call, the selection dialog can appear every time
        /// Load does not return 1. If that reload fails, the previous signCert is still used. When
        /// signing gives an empty string or throws, userPin is cleared so the next call asks again.
        /// The iFormat argument is not used.
        /// </summary>
        public override string SignData(string sData, short iFormat)
        {
            try
            {
                this.LoadSigningCertificate();//此处分开存储，防止第二次签名加载不到证书

                if (this.userPin == "")
                {
                    // The dialog is modal, and whatever GetPin returns is cached. An empty entry
                    // leaves userPin empty, so the prompt comes back on the next call.
                    PinDialogs.PinDialog oframe = new PinDialogs.PinDialog();
                    oframe.ShowDialog();
                    this.userPin = oframe.GetPin();
                }

                this.signCert.UserPIN = this.userPin;
                // The result goes through ToString, so a null return from PKCS1String throws here
                // and takes the catch path, which clears the PIN and returns an empty string.
                string signedData = this.signCert.PKCS1String(sData).ToString();
                if (signedData == "")
                {
                    this.userPin = "";
                }
                return signedData;
            }
            catch (Exception ex)
            {
                // The log line includes the full input data alongside the exception.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "签名失败" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace + "\nData：" + sData);
                this.userPin = "";
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from the Base64 text in sCert and verifies sSignature against the
        /// Base64 encoding of sData, not against sData itself. The result is "0" only when
        /// PKCS1Verify returns 0. Any other return value, and any exception such as malformed
        /// sCert, gives "-1". The iFormat, sHashFunc, iHashFlag and iEncoding arguments are
        /// ignored.
        /// </summary>
        public override string DataVerify(string sData, string sCert, string sSignature, short iFormat, string sHashFunc, short iHashFlag, short iEncoding)
        {
            try
            {
                NetONEX.CertificateCollectionXClass cc = new NetONEX.CertificateCollectionXClass();
                NetONEX.CertificateX verifyCert = cc.CreateCertificateBase64(sCert);

                this.base64 = new NetONEX.Base64XClass();

                if (verifyCert.PKCS1Verify(sSignature, this.base64.EncodeString(sData)) == 0)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验证签名失败" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace + "\nData：" + sData + "\nCert：" + sCert + "\nsSignature" + sSignature);
                return "-1";
            }
        }

        /// <summary>
        /// Always returns "-1", the same string DataVerify uses for a failed check.
        /// </summary>
        public override string DataVerifyOnServer(string sData, string sCert, string sSignature)
        {
            return "-1";
        }

        /// <summary>
        /// If encryptCert is null, the read throws, and the catch turns it into an empty string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return this.encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取加密证书异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals sData for a certificate, taking it from the PEM-style file at cert_path when that
        /// file exists and from the store otherwise. The file branch uses a local certificate and
        /// leaves encryptCert and userPin alone. The store branch overwrites encryptCert and may
        /// ask for the PIN. A null cert_path makes File.Exists return false, so it takes the store
        /// branch. Either branch returns an empty string on any exception. Unlike SignData, this
        /// method does not clear the cached PIN when it fails.
        /// </summary>
        public override string GetEncryptSK(string sData, string cert_path)
        {
            string vstr = "";

            if (File.Exists(cert_path))
            {
                this.ShowLog("证书文件存在");

                try
                {
                    // The header and footer markers are removed, then newlines and tabs. For
                    // example, "-----BEGIN CERTIFICATE-----\nMIIB\n-----END CERTIFICATE-----\n"
                    // becomes "MIIB". Carriage returns and spaces are left as they are.
                    string lv_temp = System.IO.File.ReadAllText(cert_path).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                    lv_temp = lv_temp.Replace("\n", "");
                    lv_temp = lv_temp.Replace("\t", "");

                    this.base64 = new NetONEX.Base64XClass();

                    NetONEX.CertificateCollectionXClass cc = new NetONEX.CertificateCollectionXClass();
                    NetONEX.CertificateX fileCert = cc.CreateCertificateBase64(lv_temp);
                    // The data is Base64-encoded before sealing. GetDecryptSK undoes this with
                    // DecodeString after EnvOpen.
                    vstr = fileCert.EnvSeal(this.base64.EncodeString(sData));
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "对称密钥加密异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                this.ShowLog("证书文件不存在");

                try
                {
                    // This repeats LoadEncryptionCertificate inline, with one difference: an
                    // exception here ends the method instead of being swallowed.
                    NetONEX.CertificateCollectionXClass oCertificateCollection = new NetONEX.CertificateCollectionXClass();

                    this.base64 = new NetONEX.Base64XClass();

                    oCertificateCollection.CF_KeyUsage = (int)(NetONEX.CERT_FLAGSX.CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT);
                    oCertificateCollection.CryptoInterface = (int)NetONEX.CERT_CRYPTOLIBS.CRYPTOLIB_BOTH;


                    if (oCertificateCollection.Load() == 1)
                    {
                        this.encryptCert = oCertificateCollection.GetAt(0);
                    }
                    else
                    {
                        this.encryptCert = oCertificateCollection.SelectCertificateDialog();
                        this.encryptCert.Quiet = 1;

                    }

                    // Uses the same PIN cache and prompt rule as SignData. The prompt appears only
                    // while userPin is empty.
                    if (this.userPin == "")
                    {
                        PinDialogs.PinDialog oframe = new PinDialogs.PinDialog();
                        oframe.ShowDialog();
                        this.userPin = oframe.GetPin();
                    }

                    this.encryptCert.UserPIN = this.userPin;

                    vstr = this.encryptCert.EnvSeal(this.base64.EncodeString(sData));
                }
                catch (Exception ex) 
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "对称密钥加密异常《无证书参数》" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                    return "";
                }

            }

            return vstr;
        }


        /// <summary>
        /// Opens sealed data with an encipherment certificate and Base64-decodes the result. The
        /// order must mirror GetEncryptSK, which encodes before sealing. No PIN is set on the
        /// certificate here. Any failure returns an empty string.
        /// </summary>
        public override string GetDecryptSK(string sData)
        {
            try
            {
                NetONEX.CertificateCollectionXClass oCertificateCollection = new NetONEX.CertificateCollectionXClass();
                this.base64 = new NetONEX.Base64XClass();
                oCertificateCollection.CF_KeyUsage = (int)(NetONEX.CERT_FLAGSX.CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT);
                oCertificateCollection.CryptoInterface = (int)NetONEX.CERT_CRYPTOLIBS.CRYPTOLIB_BOTH;

                // The Load result is not checked, and the dialog that follows runs on every call.
                // So, unlike the other loaders, this method always asks the user to choose.
                oCertificateCollection.Load();
                this.encryptCert = oCertificateCollection.SelectCertificateDialog();
                this.encryptCert.Quiet = 1;
               
                string vstr = this.encryptCert.EnvOpen(sData);

                return this.base64.DecodeString(vstr);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "对称密钥解密异常《无证书参数》" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
                return "";
            }
        }

        #endregion



        /// <summary>
        /// Returns an empty builder, so this method adds no script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns one script block, and both branches of UseCustomLayOut emit nearly the same
        /// functions. Only the non-custom branch adds DataInteface_DataVerify. The script reads the
        /// globals _cert, _cert_f and _userPIN and calls CRYPTO_ functions without declaring any of
        /// them, so the page must define them before these functions run.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder vstr = new StringBuilder();

            if (this.UseCustomLayOut)
            {
                vstr.AppendLine("<script type=\"text/javascript\">");
                // These are the two key-usage values that SessionCert passes to GetCert as i.
                vstr.AppendLine("var CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT = 16;");
                vstr.AppendLine("var CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION = 32;");


                // Loads a certificate for key usage i and stores it in _cert when j is 1, or in
                // _cert_f for any other j. Its catch is empty, so after a failure Certificate
                // stays undefined and is still assigned to the global.
                vstr.AppendLine("function GetCert(i, j) {");
                vstr.AppendLine("     var Certificate;");
                vstr.AppendLine("     try {");
                vstr.AppendLine("          var oCertificateCollection = new ActiveXObject(\"exponentCX.CertificateCollectionX\");");
                vstr.AppendLine("          oCertificateCollection.CF_KeyUsage = i;");
                vstr.AppendLine("          oCertificateCollection.CryptoInterface = CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION;");
                vstr.AppendLine("          \n");
                vstr.AppendLine("          if (oCertificateCollection.Load() == 1) {");
                vstr.AppendLine("               Certificate = oCertificateCollection(0);");
                vstr.AppendLine("          } else {");
                vstr.AppendLine("               Certificate = oCertificateCollection.SelectCertificateDialog();");
                vstr.AppendLine("               Certificate.Quiet = 1;");
                vstr.AppendLine("               \n");
                vstr.AppendLine("               if (!(Certificate.IsValid)) {");
                vstr.AppendLine("                    \n");
                vstr.AppendLine("               }");
                vstr.AppendLine("          }");
                vstr.AppendLine("     } catch (e) {");
                vstr.AppendLine("     }");
                vstr.AppendLine("     \n");
                vstr.AppendLine("     if (j == 1) {");
                vstr.AppendLine("          _cert = Certificate;");
                vstr.AppendLine("     } else {");
                vstr.AppendLine("          _cert_f = Certificate;");
                vstr.AppendLine("     }");
                vstr.AppendLine("}");

                #region 公共验证代码

                vstr.AppendLine("          \n");
                // Reloads both certificates on every call. Each getter below calls it, so a single
                // getCert() call runs SessionCert four times, which means eight GetCert calls and
                // possibly eight dialogs.
                vstr.AppendLine("           function SessionCert() {");
                vstr.AppendLine("            try {");
                vstr.AppendLine("             GetCert(CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION, 1);");
                vstr.AppendLine("             GetCert(CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT, 0);");
                vstr.AppendLine("            } catch (e) {");
                vstr.AppendLine("                alert(e.description);");
                vstr.AppendLine("            }");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                // Returns a one-element array whose object holds the cert, unit, validto and dn
                // values, in that order of calls.
                vstr.AppendLine("           function getCert() {");
                vstr.AppendLine("            var data = [{\"cert\": GetCertCN(), \"unit\": GetCertUnitName(), \"validto\": GetCertValidDate(), \"dn\": GetCertDN()}];");
                vstr.AppendLine("            return data;");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function GetCertValidDate() {");
                vstr.AppendLine("            try {");
                vstr.AppendLine("             SessionCert();");
                vstr.AppendLine("            } catch (e) {");
                vstr.AppendLine("                alert(e.description);");
                vstr.AppendLine("            }");

                vstr.AppendLine("             try {");
                // Keeps only the first 8 characters of the CRYPTO_ result.
                vstr.AppendLine("              return CRYPTO_GetCertNotAfterSystemTime(0).substring(0, 8);");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function GetCertUnitName() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                // Applies the same split rule as the C# GetCertUnitName, but to _cert.SubjectDN:
                // the text after the first '=' of the last comma-separated part.
                vstr.AppendLine("              var str = _cert.SubjectDN;");
                vstr.AppendLine("              var arr = str.split(\",\");");
                vstr.AppendLine("              var temp = arr[arr.length - 1];");
                vstr.AppendLine("              var arr1 = temp.split(\"=\")[1] ; ");
                  vstr.AppendLine("             return arr1;");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertSN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return CRYPTO_GetCertSN();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertCN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return CRYPTO_GetCertDN(0);");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertDN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                // Returns the signing certificate's Issuer, matching what the C# GetCertDN
                // returns.
                vstr.AppendLine("              return _cert.Issuer;");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                #endregion

                #region NetEase

                // InitCA always reports success. ClearCertInfo only drops the two globals, and the
                // next SessionCert call reloads them.
                vstr.AppendLine("           function InitCA(flag, name, id) {");
                vstr.AppendLine("              return 1;");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function ClearCertInfo() {");
                vstr.AppendLine("              _cert = null;");
                vstr.AppendLine("              _cert_f = null;");
                vstr.AppendLine("           }");

                // Refreshes the certificates and returns _cert.PKCS1String(data). The
                // $.base64.decode call needs a $ object with a base64 member on the page, and
                // throws otherwise.
                vstr.AppendLine("           function pkcs7_sign(data) {");
                vstr.AppendLine("              if (_userPIN == \"\") {");
                vstr.AppendLine("                 _userPIN = \"123456\";");
                vstr.AppendLine("              }");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("              var iSignResult;");
                vstr.AppendLine("              var strSignData;");
                vstr.AppendLine("              var digest = _cert.Content;");
                vstr.AppendLine("              var d = $.base64.decode(data);");
                vstr.AppendLine("              strSignData = _cert.PKCS1String(data);");

                vstr.AppendLine("              return strSignData;");
                vstr.AppendLine("           }");

                // These stubs return an empty string. SetUserPassword is the only way to change
                // _userPIN from outside.
                vstr.AppendLine("           function pkcs7_decrypt(data) {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function SetUserPassword(UserPassword) {");
                vstr.AppendLine("              _userPIN = UserPassword;");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertType() {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertInfoByOID(oid) {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");

                #endregion
                vstr.AppendLine("</script>");
            }
            else
            {
                // Used when UseCustomLayOut is false. It repeats the script above and adds
                // DataInteface_DataVerify.
                vstr.AppendLine("<script type=\"text/javascript\">");
                vstr.AppendLine("var CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT = 16;");
                vstr.AppendLine("var CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION = 32;");


                vstr.AppendLine("function GetCert(i, j) {");
                vstr.AppendLine("     var Certificate;");
                vstr.AppendLine("     try {");
                vstr.AppendLine("          var oCertificateCollection = new ActiveXObject(\"exponentCX.CertificateCollectionX\");");
                vstr.AppendLine("          oCertificateCollection.CF_KeyUsage = i;");
                // Same collection setup as in the custom branch, so both branches load
                // certificates the same way.
                vstr.AppendLine("          oCertificateCollection.CryptoInterface = CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION;");
                vstr.AppendLine("          \n");
                vstr.AppendLine("          if (oCertificateCollection.Load() == 1) {");
                vstr.AppendLine("               Certificate = oCertificateCollection(0);");
                vstr.AppendLine("          } else {");
                vstr.AppendLine("               Certificate = oCertificateCollection.SelectCertificateDialog();");
                vstr.AppendLine("               Certificate.Quiet = 1;");
                vstr.AppendLine("               \n");
                vstr.AppendLine("               if (!(Certificate.IsValid)) {");
                vstr.AppendLine("                    \n");
                vstr.AppendLine("               }");
                vstr.AppendLine("          }");
                vstr.AppendLine("     } catch (e) {");
                vstr.AppendLine("     }");
                vstr.AppendLine("     \n");
                vstr.AppendLine("     if (j == 1) {");
                vstr.AppendLine("          _cert = Certificate;");
                vstr.AppendLine("     } else {");
                vstr.AppendLine("          _cert_f = Certificate;");
                vstr.AppendLine("     }");
                vstr.AppendLine("}");

                #region 公共验证代码

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function SessionCert() {");
                vstr.AppendLine("            try {");
                vstr.AppendLine("             GetCert(CRYPTOLIB_CERTFLAGS_KEYUSAGE_AUTHENTICATION, 1);");
                vstr.AppendLine("             GetCert(CRYPTOLIB_CERTFLAGS_KEYUSAGE_ENCIPHERMENT, 0);");
                vstr.AppendLine("            } catch (e) {");
                vstr.AppendLine("                alert(e.description);");
                vstr.AppendLine("            }");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function getCert() {");
                vstr.AppendLine("            var data = [{\"cert\": GetCertCN(), \"unit\": GetCertUnitName(), \"validto\": GetCertValidDate(), \"dn\": GetCertDN()}];");
                vstr.AppendLine("            return data;");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function GetCertValidDate() {");
                vstr.AppendLine("            try {");
                vstr.AppendLine("             SessionCert();");
                vstr.AppendLine("            } catch (e) {");
                vstr.AppendLine("                alert(e.description);");
                vstr.AppendLine("            }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return CRYPTO_GetCertNotAfterSystemTime(0).substring(0, 8);");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("          \n");
                vstr.AppendLine("           function GetCertUnitName() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              var str = _cert.SubjectDN;");
                vstr.AppendLine("              var arr = str.split(\",\");");
                vstr.AppendLine("              var temp = arr[arr.length - 1];");
                vstr.AppendLine("              var arr1 = temp.split(\"=\")[1] ; ");
                  vstr.AppendLine("             return arr1;");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertSN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return CRYPTO_GetCertSN();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertCN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return CRYPTO_GetCertDN(0);");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertDN() {");
                vstr.AppendLine("             try {");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");

                vstr.AppendLine("             try {");
                vstr.AppendLine("              return _cert.Issuer;");
                vstr.AppendLine("             } catch (e) {");
                vstr.AppendLine("                 alert(e.description);");
                vstr.AppendLine("             }");
                vstr.AppendLine("           }");

                #endregion

                #region NetEase

                vstr.AppendLine("           function InitCA(flag, name, id) {");
                vstr.AppendLine("              return 1;");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function ClearCertInfo() {");
                vstr.AppendLine("              _cert = null;");
                vstr.AppendLine("              _cert_f = null;");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function pkcs7_sign(data) {");
                vstr.AppendLine("              if (_userPIN == \"\") {");
                vstr.AppendLine("                 _userPIN = \"123456\";");
                vstr.AppendLine("              }");
                vstr.AppendLine("              SessionCert();");
                vstr.AppendLine("              var iSignResult;");
                vstr.AppendLine("              var strSignData;");
                vstr.AppendLine("              var digest = _cert.Content;");
                vstr.AppendLine("              var d = $.base64.decode(data);");
                vstr.AppendLine("              strSignData = _cert.PKCS1String(data);");

                vstr.AppendLine("              return strSignData;");
                vstr.AppendLine("           }");
                // Verifies in the browser by building a certificate from DER Base64 with Deferred
                // set to 1. It returns PKCS1Verify's raw result over the original data, without
                // the Base64 encoding and the "0"/"-1" mapping that the C# DataVerify applies. The
                // iFormat, sHashFunc and iHashFlag arguments are ignored.
                vstr.AppendLine("           function DataInteface_DataVerify(sOriginalData, sCert, sSignature, iFormat, sHashFunc, iHashFlag)");
                vstr.AppendLine("           {");
                vstr.AppendLine("                 var Certificate = new ActiveXObject(\"exponentCX.Certificate\");");
                vstr.AppendLine("                 Certificate.Deferred = 1;");
                vstr.AppendLine("                 Certificate.CreateFromDER64(sCert);");
                vstr.AppendLine("                 return Certificate.PKCS1Verify(sSignature, sOriginalData);");
                vstr.AppendLine("            }");

                vstr.AppendLine("           function pkcs7_decrypt(data) {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function SetUserPassword(UserPassword) {");
                vstr.AppendLine("              _userPIN = UserPassword;");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertType() {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");

                vstr.AppendLine("           function GetCertInfoByOID(oid) {");
                vstr.AppendLine("              return \"\";");
                vstr.AppendLine("           }");
                vstr.AppendLine("</script>");
                #endregion
            }

            return vstr;
        }

        /// <summary>
        /// Emits an invisible ActiveX object tag, with its codebase under RemoteCaDir, followed by
        /// a VBScript helper that calls that object by its id, CryptoX. The object must load before
        /// XSignToB64 is called.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder vstr = new StringBuilder();
            vstr.AppendLine("<object id=\"CryptoX\" classid=\"CLSID:396DF06C-7490-4482-8664-8949CC676EFA\" codebase=\"" + RemoteCaDir + "/SnowCryptLib.exe\" width=0 height=0  VIEWASTEXT>");
            vstr.AppendLine("<param name=\"_Version\" value=\"65536\">");
            vstr.AppendLine("<param name=\"_ExtentX\" value=\"20108\">");
            vstr.AppendLine("<param name=\"_ExtentY\" value=\"9313\">");
            vstr.AppendLine("<param name=\"_StockProps\" value=\"0\">");
            vstr.AppendLine("<param name=\"ProgID\" value=\"exponentCX.CryptoX\">");
            vstr.AppendLine("</object>");
            vstr.AppendLine("<script LANGUAGE=\"VBScript\">");
            // When predefine is 0, the string is signed as it is. Any other value puts an XML
            // declaration in front of it first, so the same text gives a different signature. The
            // doubled quotes in the C# literal become VBScript's escaped quotes.
            vstr.AppendLine("function XSignToB64(sString, predefine)");
            vstr.AppendLine("XSignToB64 = \"\"");
            vstr.AppendLine("If predefine = 0 Then");
            vstr.AppendLine("XSignToB64 = CryptoX.Sign(2,sString)");
            vstr.AppendLine("Else");
            vstr.AppendLine("XSignToB64 = CryptoX.Sign(2,\"<?xml version=\"\"1.0\"\" encoding=\"\"GB2312\"\"?>\" & sString)");
            vstr.AppendLine("End If	");
            vstr.AppendLine("End Function");
            vstr.AppendLine("</script>");

            return vstr;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed type code that does not depend on any certificate.
        /// </summary>
        public override string ZhengShuType()
        {
            return "09";
        }

        /// <summary>
        /// Has three outcomes: 1 when VerifyPIN returns 0, 0 for any other return value, and 2 when
        /// an exception is thrown, including when signCert is still null before CertInit. A correct
        /// PIN is not copied into userPin.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            try
            {
                if (this.signCert.VerifyPIN(pin) == 0)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, "校验PIN码异常" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);

                return 2;
            }
        }

        /// <summary>
        /// Returns a constant 1 whatever certificates are loaded.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }



        /// <summary>
        /// Builds a new dictionary with three fixed entries on each call, so callers may change it
        /// freely. Two of the entries have the same value, and the algorithm entry reads
        /// "SHA1withRSA".
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> t_signinfo = new Dictionary<string, string>();
            t_signinfo.Add("签名方式", "Signed_MsgDigest");
            t_signinfo.Add("签名算法", "SHA1withRSA");
            t_signinfo.Add("ContentType", "Signed_MsgDigest");

            return t_signinfo;
        }

    }
}
