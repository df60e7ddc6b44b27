/*
 * Adapts a USB-key certificate toolkit to the CommonCA contract. CAInit creates one certificate
 * collection object. Each later load reconfigures that object to pick either the signing or the
 * encryption certificate from the key, and the picks are cached in two fields. Getters and signing
 * fill those caches lazily, while key-based encryption, decryption and the subject key id reload
 * the encryption certificate on every call. CertInit loads both certificates and accepts only a
 * signing certificate whose OU equals the configured unit. EpClientJS and EpClientObj emit a
 * browser script and object tags that repeat the same selection and OU check on the client.
 */
using static NorvoBex.CABase;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.AHWNNCA
{
    class AHWNNCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate picked by InitSignCer. It stays null until a load succeeds, and each
        /// getter below tries a load while it is still null.
        /// </summary>
        EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate picked by InitEncCer. GetCertEncrypt loads it lazily, while
        /// GetEncryptSK, GetDecryptSK and GetCertSKID reload it on every call.
        /// </summary>
        EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// The single collection shared by both Init methods. Its filter properties are overwritten
        /// on each load, so whichever Init ran last decides the current filter. CAInit creates it
        /// and CAClose clears it.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX = null;
        /// <summary>
        /// Two empty entries. GetProgID hands out this same array instance on every call, so a
        /// caller that changes it affects later callers.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            return 380;
        }
        /// <summary>
        /// The CAType argument is not read. Returns 1 after creating the collection, or 0 with the
        /// exception logged when the COM class cannot be created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {

                ShowLog("AHWNNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Only drops the references. After this, InitSignCer and InitEncCer fail on the null
        /// collection and return false until CAInit runs again. DataVerify and DataVerifyOnServer
        /// create a fresh collection themselves.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        public override string GetIssuer()
        {
            // The AHWNNCAIssuer app setting overrides the built-in issuer string, and a missing or
            // empty setting falls back to the default. Both Init methods use the result as the
            // issuer filter, and EpClientJS embeds it in the client script.
            string Issuer = ConfigurationManager.AppSettings["AHWNNCAIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "C=CN, S=AnHui, L=HeFei, O=AnHui Certification Authority, OU=AHCA, CN=AHCASM2";
            }
            return Issuer;
        }

        /// <summary>
        /// Loads certificates from the key with the signing key-usage filter and stores the pick in
        /// SignCer. CAInit must have created the collection first; on a null collection the first
        /// property set throws and the method returns false with SignCer unchanged.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";

                // Key-usage filter 32 is used for the signing certificate; InitEncCer sets 16 on
                // the same collection.
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();

                // The Load result drives the choice. A result of 0 returns false, 1 takes the
                // entry at index 0 without a prompt, and any other value, say 2, opens the
                // selection dialog.
                int rtn = certX.Load();
                if (rtn == 0)
                return false;

                if (rtn == 1)
                {
                    SignCer = (EpCertToolLib.CertificateX)certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                // Should the dialog return null, setting Quiet throws and the catch turns that
                // into false.
                SignCer = (EpCertToolLib.CertificateX)certX.SelectCertificateDialog();
                SignCer.Quiet = 1;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hosts the seal ActiveX control on a hidden Form so it is sited and initialised between
        /// BeginInit and EndInit before GetSealInfo is called. A null or empty result and any
        /// exception all come back as an empty string.
        /// </summary>
        public override string GetSealInfo(string index)
        {
            AxEpH5ToolLib.AxEpH5Tool epH5Tool= null;
            Form form = null;
            try
            {
                epH5Tool = new AxEpH5ToolLib.AxEpH5Tool();
                form = new System.Windows.Forms.Form();
                epH5Tool.BeginInit();
                form.Controls.Add(epH5Tool);
                epH5Tool.EndInit();
                string rtn = epH5Tool.GetSealInfo(index);
                if (string.IsNullOrEmpty(rtn))
                {
                    return "";
                }
                else
                {
                    return rtn;
                }
            }
            catch (System.Exception)
            {
                return "";
            }
            finally
            {
                // Disposing the form also disposes the control added to it, which releases the
                // ActiveX instance created above.
                if (form != null)
                {
                    form.Dispose();
                }
                form = null;
            }
        }

        /// <summary>
        /// Same flow as InitSignCer but with key-usage filter 16, storing the pick in EncCer. It
        /// rewrites the shared collection's filters, so running it after InitSignCer leaves the
        /// collection set for encryption certificates.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int rtn = certX.Load();
                if (rtn == 0)
                    return false;

                if (rtn == 1)
                {
                    EncCer = (EpCertToolLib.CertificateX)certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                EncCer = (EpCertToolLib.CertificateX)certX.SelectCertificateDialog();
                EncCer.Quiet = 1;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// CertType and both certificate strings are not read; the certificates come from the key.
        /// Returns 1 only when both loads succeed and the signing certificate's first OU value
        /// equals the unit, otherwise 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The AHWNOUid app setting names the accepted unit. A missing or empty setting falls
            // back to the same built-in code that EpClientJS uses.
            string unit = ConfigurationManager.AppSettings["AHWNOUid"];
            if (string.IsNullOrEmpty(unit))
            {
                unit = "01116";
            }
            try
            {
                // The && short-circuits, so the encryption load is never tried if the signing load
                // fails. The signing certificate is loaded first, so the OU check below reads the
                // certificate that was just chosen.
                if (InitSignCer() && InitEncCer())
                {
                    // Captures the text after the first OU= up to the next comma. For example, the
                    // subject "C=CN, OU=01116, CN=X" yields 01116, which equals the default unit
                    // and gives 1. A subject with no OU falls through to the final return 0
                    // without any message.
                    Match OUM = Regex.Match(SignCer.Subject, @"OU=([^,]*)");
                    if (OUM.Success)
                    {
                        if (OUM.Groups[1].Value == unit)
                        {
                            return 1;
                        }
                        else
                        {
                            MessageBox.Show("无法识别您的证书，请使用与本平台适配的CA证书，详情请咨询：400-000-0000。");
                            return 0;
                        }
                    }
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Lazy pattern shared by the getters below. If SignCer is null a load is attempted; if
        /// that also fails, the null dereference throws, is logged, and an empty string is
        /// returned.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the signing certificate's FriendlyName. Failures go to WriteLog at error level
        /// rather than to ShowLog.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.FriendlyName;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same body as GetCertUnitName, returning the signing certificate's FriendlyName.
        /// </summary>
        public string GetPUName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.FriendlyName;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the signing certificate's NotAfterSystemTime text as the toolkit supplies it,
        /// with no parsing.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.NotAfterSystemTime;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read; the signing certificate's Issuer is returned for every argument.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Issuer;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// Returns the signing certificate's Content, the same value the client script's SignCert
        /// writes into its public-key field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Content;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is not read. PKCS1String signs strData with the signing certificate, and the
        /// failure log includes the original data.
        /// </summary>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.PKCS1String(strData);
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA签名异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs are used; the digest, address, port and server-verify
        /// arguments are ignored. Builds a certificate from the base64 strCer and returns "1" when
        /// PKCS1Verify yields 0, and "0" for any other result or an exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Verification does not depend on CAInit, because a null collection is created
                // here; this also works after CAClose.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(strCer);
                return verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0" ? "1" : "0";
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA验签异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite encoding to DataVerify. A PKCS1Verify result of 0 maps to "0", any
        /// other result maps to "1", and an exception also returns "1", so callers must read the
        /// codes accordingly.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                return verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0" ? "0" : "1";
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA验签异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }

        /// <summary>
        /// Returns the encryption certificate's Content, loading it from the key only while EncCer
        /// is still null.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// Picks the certificate by whether strCertPath names an existing file. An existing file is
        /// read as a PEM certificate; otherwise the encryption certificate is reloaded from the
        /// key. Either way PublicEncrypt is applied to strData, and failures give an empty string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("AHWNNCA使用软证书加密");
                    // Strips the PEM armour lines and CRLF breaks so only the base64 body reaches
                    // CreateCertificateBase64.
                    string certenc = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // Also removing lone CR and LF covers files saved with other line-ending
                    // styles.
                    certenc = certenc.Replace("\r", "");
                    certenc = certenc.Replace("\n", "");
                    // Uses the shared collection without creating it, so this path needs CAInit to
                    // have run. A null collection throws here and returns an empty string.
                    EpCertToolLib.CertificateX fileCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(certenc);
                    return fileCer.PublicEncrypt(strData);
                }
                catch (System.Exception ex)
                {
                    ShowLog("AHWNNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("AHWNNCA使用CA锁加密");
                    // The load result is ignored. If the load fails, EncCer keeps whatever it held
                    // before, or stays null and the next line throws into the catch.
                    InitEncCer();
                    return EncCer.PublicEncrypt(strData);
                }
                catch (System.Exception ex)
                {
                    ShowLog("AHWNNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// Reloads the encryption certificate before every PrivateDecrypt. The selection dialog can
        /// therefore appear on each call whenever Load returns a value other than 0 or 1.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (System.Exception ex)
            {
                ShowLog("AHWNNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// Builds the client-side script as text. The issuer, licence key and unit are read from
        /// configuration with the same fallbacks as GetIssuer and CertInit and spliced into the
        /// script, so a configuration change reaches the page on the next call.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            string Issuer = GetIssuer();
            string license = ConfigurationManager.AppSettings["AHWNNCALicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                license = "YOUR_LICENSE_KEY";
            }
            string unit = ConfigurationManager.AppSettings["AHWNOUid"];
            if (string.IsNullOrEmpty(unit))
            {
                unit = "01116";
            }
            // These become page-level globals. The prototype methods below read SignCer and EncCer
            // after InitClientCert has filled them.
            js.AppendLine("var nowState = 0; ");
            js.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // A base64 decoder that returns '' when the length is not a multiple of 4 or a
            // character lies outside the alphabet. Each group of four indices forms three bytes,
            // and '=' (index 64) suppresses the trailing ones. Example: TWFu gives indices 19, 22,
            // 5, 46, so chr1 = 76|1 = 77, chr2 = 96|1 = 97 and chr3 = 64|46 = 110, which is "Man".
            js.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Client copy of InitSignCer with the same filter values. Unlike the C# method it has
            // no early exit when Load returns 0, and it sets Quiet only when a certificate came
            // back.
            js.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            js.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Client copy of CertInit. It loads both certificates, then compares the first OU of
            // the signing subject with the unit; a mismatch alerts and returns false, and an
            // exception goes to ThrowEx.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer();var User = SignCer.Subject; var UserOU = User.match(/OU=([^,]*)/);if(UserOU && UserOU[1] && UserOU[1] == '" + unit + "' ){return true;} else{alert(\"无法识别您的证书，请使用与本平台适配的CA证书，详情请咨询：400-000-0000。\");return false;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter below writes its value into a page field whose id keeps the literal
            // [PID] prefix as emitted here, then returns that value.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial at index 0 through the DeviceAx object, the client
            // counterpart of GetDeviceNum.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // ReadImgData is called only when the licence key is neither the text 'null' nor
            // empty; otherwise rtn stays undefined, and that is what gets written and returned.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + license + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(5,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature, false when no certificate is
            // built, and true only when PKCS1Verify yields 0, which matches DataVerify's mapping.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt reload the encryption certificate on each call, as GetEncryptSK
            // and GetDecryptSK do. Decrypt returns '' for empty input without touching the key.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Client counterpart of CheckUserPin, passing the same first and third arguments to
            // the object with id iWebOA.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return js;
        }
        /// <summary>
        /// Zero-size object tags whose ids CertificateCollectionX, DeviceAx and EpAx are the names
        /// the EpClientJS script looks up, so both outputs must be placed on the same page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            html.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            html.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return html;

        }
        public override StringBuilder EpClientJS4JS()
        {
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
        /// Hosts the document control on a hidden Form, as GetSealInfo does, and asks it to check
        /// the PIN. The control's result is returned as is, and any exception returns 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit iWebOA = null;
            Form form = null;
            try
            {
                iWebOA = new AxIWEBOALib.AxDocEdit();
                form = new System.Windows.Forms.Form();
                iWebOA.BeginInit();
                form.Controls.Add(iWebOA);
                iWebOA.EndInit();
                int rt = iWebOA.CheckUserPin(100, strPwd, "");
                if (rt == 1)
                {
                    return 1;
                }
                else
                {
                    return rt;
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form is closed and the control disposed explicitly. Both null checks skip
                // objects that were never created because an earlier constructor threw.
                if (form != null)
                {
                    form.Close();
                }
                if (iWebOA != null)
                {
                    iWebOA.Dispose();
                }

            }
        }

        /// <summary>
        /// Creates a new COM instance on each call and returns the serial at index 0 as text;
        /// errors give an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// lic is not read, so the result is the same as GetDeviceNum.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
           
        }

        /// <summary>
        /// Same pattern as GetDeviceNum, returning the manufacturer text at index 0.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevCompany(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "AHWNNCA驱动获取介质厂商异常：" + ex.Message + System.Environment.NewLine + "AHWNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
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
            catch (System.Exception)
            {
                return "0";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// Builds a new dictionary on each call, holding three fixed base64 entries: original data,
        /// a certificate and a signature value. Callers may modify it without affecting later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> t_SingInfo = new Dictionary<string, string>();
            t_SingInfo.Add("数据原文", "MQ==");
            t_SingInfo.Add("数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==");
            t_SingInfo.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=");
            return t_SingInfo;
        }
       

        /// <summary>
        /// Reloads the encryption certificate on each call and returns its subject key id, or an
        /// empty string when EncCer is still null after the load attempt. There is no try block
        /// here, because InitEncCer catches its own errors.
        /// </summary>
        public override string GetCertSKID()
        {
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
