/*
 * Adapts one certificate authority's USB-key middleware to the CommonCA contract in two places: on
 * the server through the EpCertToolLib certificate objects, and in the browser through generated
 * script and object tags. A shared CertificateCollectionX, created by CAInit, is reconfigured and
 * reloaded by InitSignCer or InitEncCer to pick the signing or the encryption certificate, which
 * are cached in SignCer and EncCer. Most getters call InitSignCer lazily when SignCer is still
 * null and then read one property. Verification builds a throwaway certificate from Base64 text,
 * and the encryption methods choose between a certificate file on disk and the key's encryption
 * certificate. Most public operations catch failures and return an empty string or a status code.
 */
using EpCertToolLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using static NorvoBex.EpRSADecryptNew;

namespace NorvoBex.TORVEREX
{
    /// <summary>
    /// Callers are expected to run CAInit first, because several methods use certX without checking
    /// it for null.
    /// </summary>
    class TORVEREXImp : CommonCA
    {
        /// <summary>
        /// Returns the TORVEREX enum member as a number so the caller can match this implementation
        /// to its CA type.
        /// </summary>
        public override int CAType()
        {
            return (int)CACompany.TORVEREX;
        }
       
        private string[] ProgIDS = { "", "" };

        #region 变量
        /// <summary>
        /// Signing certificate chosen from the key; null until InitSignCer succeeds, and set back
        /// to null by CAClose.
        /// </summary>
        CertificateX SignCer;
        /// <summary>
        /// Encryption certificate; InitEncCer overwrites it only when at least one matching
        /// certificate loads, so a reload that finds nothing leaves the previous value in place.
        /// </summary>
        CertificateX EncCer;
        /// <summary>
        /// One collection serves signing selection, encryption selection and Base64 certificate
        /// creation; each Init call rewrites its filter properties, so the last Init decides what
        /// it holds.
        /// </summary>
        CertificateCollectionX certX;



        CertificateLib.CertificateXClass SignCer2;
        CertificateLib.CertificateCollectionXClass CertificateCollectionX2;
        #endregion 变量

        /// <summary>
        /// Creates the shared collection and returns 1; if construction throws, the error is logged
        /// and 0 is returned.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                certX = new CertificateCollectionX();

                return 1;

            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX驱动初始化异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, InitSignCer and InitEncCer fail on the null collection and return false, so
        /// the cached getters return empty strings until CAInit runs again. DataVerify and
        /// DataVerifyOnServer recreate the collection themselves, and so does the fallback path of
        /// GetDeviceNum.
        /// </summary>
        public override void CAClose()
        {
            certX = null;

            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Reads the issuer filter from the TORVEREXIssuer app setting; a missing or empty value
        /// falls back to three distinguished names joined by '|', and that text goes unchanged to
        /// CF_Issuer_Contains and into the generated script.
        /// </summary>
        public override string GetIssuer()
        {
            string Issuer = ConfigurationManager.AppSettings["TORVEREXIssuer"];

            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "C=CN,O=GUANG DONG CERTIFICATE AUTHORITY CO.,LTD.,CN=GDCA TrustAUTH E1 CA|C=CN,O=NETCA Certificate Authority,CN=NETCA|C=CN,O=NETCA Certificate Authority,CN=NETCA SM2 SubA CA";
            }
            return Issuer;
        }

        /// <summary>
        /// Loads certificates from the key and caches the signing one; returns true when one is
        /// chosen, and false when none match or any step throws.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {

                // These settings must be in place before Load reads them; InitEncCer writes the
                // same properties with KeyUsage 16, so the last Init to run decides the filter.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();

                // Load's count decides the path: 0 means nothing matched, 1 takes the sole
                // certificate with no prompt, and any other count, for example 2, opens the
                // selection dialog.
                int rtn = certX.Load();
                if (rtn == 0)//没有证书
                {
                    return false;
                }
                else if (rtn == 1)//仅有一个证书
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed here without logging, so callers only ever see false.
                return false;
            }
        }

        /// <summary>
        /// Mirrors InitSignCer with KeyUsage 16 and caches the result in EncCer; Load runs again on
        /// every call, so methods that call this each time can show the dialog each time when more
        /// than one certificate matches.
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
                {
                    return false;
                }
                else if (rtn == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true; ;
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
        /// Both certificates are required: the encryption lookup runs only after the signing lookup
        /// succeeds, and 1 is returned only if both return true.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer())
                {
                    if (InitEncCer())
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书初始化异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If the lazy selection fails, SignCer stays null, the property read throws, and the catch
        /// returns an empty string.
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
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Friendly name of the signing certificate, with the same lazy selection and empty-string
        /// fallback as GetCertSN; errors go to WriteLog rather than ShowLog.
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
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Gives the same result and handling as GetCertUnitName, but is not part of the override
        /// set.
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
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Expiry text is taken straight from NotAfterSystemTime with no reformatting.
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
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the Issuer string of the signing certificate after the same lazy selection.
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
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Content property of the signing certificate, or an empty string when selection or the
        /// read fails.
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
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with PKCS1String on the lazily selected signing certificate; on failure the log
        /// also records the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX签名异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from strCer and checks StrDs against strOrgData; a PKCS1Verify
        /// result of 0 maps to "1", and any other result or an exception maps to "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Recreates the collection when CAClose or a skipped CAInit left it null; here it
                // is needed only to build the certificate.
                if (certX == null)
                {
                    certX = new CertificateCollectionX();
                }
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")//0 验签成功 1 验签失败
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
                ShowLog("TORVEREX验签异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Runs the same check as DataVerify but with the opposite encoding: a result of 0 gives
        /// "0", and a mismatch or exception gives "1", so the two methods' strings must not be read
        /// alike.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new CertificateCollectionX();
                }
                CertificateX verifyCer = certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                // Quiet is set on the verifying certificate here, which DataVerify does not do.
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")//0 验签成功 1 验签失败
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX验签异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }

        /// <summary>
        /// Content of the encryption certificate; unlike the signing getters, it falls back to
        /// InitEncCer.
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
            catch (Exception ex)
            {
                ShowLog("TORVEREX证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// A path naming an existing file selects a software certificate; otherwise the key's
        /// encryption certificate is reloaded and used. Either branch returns an empty string on
        /// failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn_Encrypt;
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("TORVEREX使用软证书加密");
                    // Strips the PEM armour and every line break so only the Base64 body is left;
                    // a file with a header, two body lines and a footer becomes one continuous
                    // Base64 string. CRLF pairs are removed first, then any lone CR or LF.
                    string cert_value = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    cert_value = cert_value.Replace("\r", "");
                    cert_value = cert_value.Replace("\n", "");

                    // Uses the shared collection directly, so certX must already exist from
                    // CAInit; a null collection ends in the catch below.
                    CertificateX fileCer = certX.CreateCertificateBase64(cert_value);
                    rtn_Encrypt = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TORVEREX证书公钥加密异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                    rtn_Encrypt = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("TORVEREX使用CA锁加密");
                    // Runs on every call, so each encryption reloads the key and may prompt; if
                    // the reload finds nothing, an EncCer cached earlier is used, and a null one
                    // throws into the catch.
                    InitEncCer();
                    rtn_Encrypt = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TORVEREX读Key加密异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                    rtn_Encrypt = "";
                }
            }

            return rtn_Encrypt;
        }

        /// <summary>
        /// Reselects the encryption certificate on each call, decrypts with its private key, and
        /// returns empty text on any exception.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitEncCer();

                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX数据解密异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser script: page globals, a Base64 decoder, client-side InitSignCer and
        /// InitEncCer that mirror the server ones, and EpCaObj prototype methods that read the same
        /// certificate properties.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJs = new StringBuilder();

            string Issuer = GetIssuer();

            // The license key comes from the TORVEREXLicenseKey app setting, with a built-in
            // default when it is missing or empty; it is written into the script for the
            // seal-image read.
            string LicenseKey = ConfigurationManager.AppSettings["TORVEREXLicenseKey"];

            if (string.IsNullOrEmpty(LicenseKey))
            {
                LicenseKey = "LICENSE_KEY_PLACEHOLDER";
            }

            sbJs.AppendLine("var nowState = 0; ");
            sbJs.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");

            // Client Base64 decoder: it returns '' when the input length is not a multiple of 4,
            // for example 6, or when a character falls outside the alphabet. Each 4-character
            // group yields up to 3 characters, with fewer where '=' (index 64) pads the end.
            sbJs.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Unlike the server version, any Load result other than 1, including 0, goes to the
            // selection dialog, and Quiet is set only when a certificate comes back.
            sbJs.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sbJs.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Selects the signing certificate and then the encryption certificate; any exception
            // becomes a message passed to ThrowEx.
            sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Each of these getters writes its value into a page field before returning it, and
            // reports failure through ThrowEx.
            sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the same fallback as GetDeviceNum: a "NO_SN" answer from DeviceAx is replaced
            // by the signing certificate's KeySerialNum.
            sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);if(rtn=='NO_SN'){rtn= SignCer.KeySerialNum;} $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Reads seal image data from EpAx only when the key string is neither 'null' nor
            // empty.
            sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + LicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for empty inputs or when no certificate can be built; otherwise it
            // returns true only when PKCS1Verify gives 0, the same success test DataVerify uses.
            sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sbJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Empty cipher text returns '' before the key is touched; otherwise the encryption
            // certificate is reselected, as in GetDecryptSK.
            sbJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Passes 100 and an empty string, the same arguments the server-side CheckUserPin
            // uses.
            sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return sbJs;
        }

        /// <summary>
        /// Emits three zero-size ActiveX object tags whose ids are the names the generated script
        /// looks up with $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            sbObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sbObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sbObj;
        }


        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJs = new StringBuilder();

            return sbJs;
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
        /// Adds the AxDocEdit control to a Form that is never shown, between BeginInit and EndInit,
        /// so the control is initialised before CheckUserPin runs. The control's code is returned
        /// as it is, and 2 is returned when anything throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            System.Windows.Forms.Form provider = null;

            try
            {
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                provider = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                provider.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();


                int rslt = axDocEdit1.CheckUserPin(100, strPwd, "");
                if (rslt == 1)
                {
                    return 1;
                }
                else
                {
                    return rslt;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on success and on failure, closing the form and disposing the control so
                // neither outlives the call.
                if (provider != null) { provider.Close(); }

                if (axDocEdit1 != null) { axDocEdit1.Dispose(); }
            }
        }

        /// <summary>
        /// Asks the device class for the serial number of device 0; on "NO_SN" it uses the signing
        /// certificate's KeySerialNum, creating the collection and selecting the certificate first
        /// if needed. Failures are logged and return "".
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {

                HSICCERTXLib.CertXClass ClientCertX = new HSICCERTXLib.CertXClass();

                string DeviceNum = ClientCertX.Alvorio_GetDevSN(0).ToString();

                if (DeviceNum == "NO_SN")
                {
                    if (certX == null)
                    {
                        certX = new CertificateCollectionX();
                    }

                    if (SignCer == null)
                    {
                        InitSignCer();
                    }

                    DeviceNum = SignCer.KeySerialNum;
                }

                return DeviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
               
            }
        }

        /// <summary>
        /// Performs the same lookup as GetDeviceNum, with the "NO_SN" fallback and the empty-string
        /// result on failure.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {

                HSICCERTXLib.CertXClass ClientCertX = new HSICCERTXLib.CertXClass();

                string DeviceNum = ClientCertX.Alvorio_GetDevSN(0).ToString();

                if (DeviceNum == "NO_SN")
                {
                    if (certX == null)
                    {
                        certX = new CertificateCollectionX();
                    }

                    if (SignCer == null)
                    {
                        InitSignCer();
                    }

                    DeviceNum = SignCer.KeySerialNum;
                }

                return DeviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// Vendor of device 0 from the same device class, or "" when the call throws.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {

                HSICCERTXLib.CertXClass ClientCertX = new HSICCERTXLib.CertXClass();

                string DeviceCompany = ClientCertX.Alvorio_GetDevCompany(0).ToString();

                return DeviceCompany;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TORVEREX驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        //证书类型
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Reports "1" unconditionally.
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

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a fixed sample of original text, a signing certificate and a signature value,
        /// each in Base64, in a new dictionary on every call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> T_Signed = new Dictionary<string, string>();
            T_Signed.Add("数据原文", "MQ==");
            T_Signed.Add("数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==");
            T_Signed.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=");

            return T_Signed;
        }

        /// <summary>
        /// This method has no try block: InitEncCer swallows its own errors, and the null test
        /// turns a missing certificate into "". If the reload finds nothing, an EncCer cached
        /// earlier is read instead.
        /// </summary>
        public override string GetCertSKID()
        {
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }

        /// <summary>
        /// Makes the same file-or-key choice and certificate-text cleanup as GetEncryptSK, but
        /// calls PublicEncryptExt.
        /// </summary>
        public override string GetEncryptSKExt(string strData, string strCertPath)
        {
            string rtn_Encrypt;
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("TORVEREX使用软证书加密");

                    string cert_value = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    cert_value = cert_value.Replace("\r", "");
                    cert_value = cert_value.Replace("\n", "");

                    CertificateX fileCer = certX.CreateCertificateBase64(cert_value);
                    rtn_Encrypt = fileCer.PublicEncryptExt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TORVEREX证书公钥加密异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                    rtn_Encrypt = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("TORVEREX使用CA锁加密");
                    InitEncCer();
                    rtn_Encrypt = EncCer.PublicEncryptExt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TORVEREX读Key加密异常：" + ex.Message + Environment.NewLine + "TORVEREX错误堆栈为：" + ex.StackTrace);
                    rtn_Encrypt = "";
                }
            }

            return rtn_Encrypt;
        }

        /// <summary>
        /// Ext counterpart of GetDecryptSK: it reselects the encryption certificate and calls
        /// PrivateDecryptExt, returning "" on any exception.
        /// </summary>
        public override string GetDecryptSKExt(string strData)
        {
            try
            {
                InitEncCer();

                return EncCer.PrivateDecryptExt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("TORVEREX数据解密异常：" + ex.Message + Environment.NewLine + "TORNETEC错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
    }
}
