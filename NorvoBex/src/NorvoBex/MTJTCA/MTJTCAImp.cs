/*
 * Adapts a hardware-token certificate driver to the CommonCA contract. The server-side methods
 * load a signing and an encryption certificate from a USB key through one shared EpCertToolLib
 * certificate collection. They then read certificate fields, sign, verify, encrypt and decrypt
 * with those certificates. CAInit creates that collection, and InitSignCer, InitEncCer and the
 * file branch of GetEncryptSK depend on it; most getters load the signing certificate lazily while
 * SignCer is still null. EpClientJS and EpClientObj instead emit browser script and ActiveX object
 * tags that repeat the same load-then-choose flow on the client, and most methods turn caught
 * failures into an empty string, 0 or "0".
 */
using System;

using System.Collections.Generic;
using System.Configuration;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using EpCertToolLib;

using AlvorioServiceSecurity;

using System.IO;
using Convert = System.Convert;
using AxIWEBOALib;
using CertificateLib;
using HSICCERTXLib;

namespace NorvoBex.MTJTCA
{
    /// <summary>
    /// Holds the loaded signing and encryption certificates as instance state, so one instance
    /// serves one token session between CAInit and CAClose.
    /// </summary>
    class MTJTCAImp : CommonCA
    {
        /// <summary>
        /// Both program ids are empty; GetProgID hands out this same array instance, so a caller
        /// writing into it changes what later calls see.
        /// </summary>
        private String[] ProgIDS = { "", "" };
        /// <summary>
        /// Signing certificate, filled by InitSignCer and read by the lazy getters; null until the
        /// first successful load and again after CAClose.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Encryption certificate from InitEncCer; GetEncryptSK, GetDecryptSK and GetCertSKID
        /// reload it on every call instead of checking for null.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Shared collection used both to load token certificates and to parse certificates given
        /// as Base64; created in CAInit, cleared in CAClose, recreated only by DataVerify.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;

        private CertificateLib.CertificateXClass EncCer2;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionO;

        /// <summary>
        /// Fixed driver type number reported to the caller.
        /// </summary>
        public override int CAType()
        {
            return 323;
        }

        /// <summary>
        /// Creates the certificate collection; the CAType argument is not read. Returns 1 on
        /// success, or logs and returns 0 if the COM class cannot be created.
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
                ShowLog("MTJTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, InitSignCer fails on the null collection, so the lazy getters end with
        /// SignCer still null and return an empty string from their catch blocks.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// The MTJTCAIssuer app setting wins when present and non-empty; otherwise the built-in
        /// distinguished name is used. Both the server loaders and the generated client script use
        /// it as a contains-filter.
        /// </summary>
        public override string GetIssuer()
        {
            String szIssuer = ConfigurationManager.AppSettings["MTJTCAIssuer"];
            if (string.IsNullOrEmpty(szIssuer))
            {
                szIssuer = "CN=InnerMongoliaCA, O=Inner Mongolia integrated digital certifcate card service Co. Ltd, L=Huhhot, S=Inner Mongolia, C=CN";
            }
            return szIssuer;
        }

        /// <summary>
        /// Loads signing certificates from the hardware token and picks one. Load's result decides:
        /// 0 means none matched and returns false, 1 takes the single entry at index 0, and any
        /// other value, such as 3, opens the selection dialog so the user chooses.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // Filters persist on the shared collection, so every setting is written again
                // here; otherwise a previous InitEncCer would leave the encipherment key usage in
                // place.
                certX.Quiet = 1;
                certX.CryptoInterface = EpCertToolLib.CERT_INTERFACE_TYPE.CI_HARDWARE_ONLY;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = EpCertToolLib.CERT_KEY_USAGE.CKU_DIGITAL_SIGNATURE;
                certX.CF_Issuer_Contains = GetIssuer();
                int nRet = certX.Load();
                if (nRet == 0)
                {
                    return false;
                }
                else if (nRet == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog call throws, the catch returns false and SignCer keeps its
                    // previous value.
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
        /// Same flow as InitSignCer but filtered on key-encipherment usage and stored into EncCer;
        /// because it reloads the shared collection, the collection afterwards holds encryption
        /// certificates.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = EpCertToolLib.CERT_INTERFACE_TYPE.CI_HARDWARE_ONLY;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = EpCertToolLib.CERT_KEY_USAGE.CKU_KEY_ENCIPHERMENT;
                certX.CF_Issuer_Contains = GetIssuer();

                int nRet = certX.Load();
                if (nRet == 0)
                {
                    return false;
                }
                else if (nRet == 1)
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
        /// The &amp;&amp; stops at the first false, so the encryption certificate is loaded only
        /// when the signing one succeeded; none of the three arguments are read. Returns 1 only
        /// when both loaded.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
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
                ShowLog("MTJTCA证书初始化异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If lazy loading fails, SignCer stays null, the property access throws, and the catch
        /// turns that into an empty string.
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
                ShowLog("MTJTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses the signing certificate's content into an X509Certificate2, picks a rule from
        /// markers in its subject or issuer, and falls back to the token's friendly name when the
        /// chosen rule produced nothing.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string UnitName = "";
                // The Base64 content is passed as its UTF-8 bytes; when GetCertConext returns an
                // empty string the constructor throws and the method returns an empty string.
                X509Certificate2 o2 = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                if (o2.Subject.Contains("CFCA") && o2.Subject.Contains("Individual"))
                {
                    var enu = o2.Extensions.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        var item = enu.Current;
                        // Every extension with this OID overwrites UnitName, so the last one wins;
                        // the first two characters of the decoded raw bytes are dropped.
                        if (item.Oid.Value == "1.2.86.1")
                        {
                            UnitName = Encoding.UTF8.GetString(item.RawData);

                            UnitName = UnitName.Substring(2);
                        }
                    }
                }
                else if (o2.Issuer.Contains("AnXin"))
                {
                    var enu = o2.Extensions.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        var item = enu.Current;
                        // For each matching extension the subject is split on commas and trimmed,
                        // and the text after '=' of every part starting with OU is kept; "CN=A,
                        // OU=Sales, O=B" yields "Sales", and with several OU parts the last wins.
                        if (item.Oid.Value == "1.2.156.10260.4.1.1" && o2.Subject.Contains("OU"))
                        {
                            foreach (string info in o2.Subject.Split(new[] { ',' }))
                            {
                                if (info.Trim().StartsWith("OU"))
                                {
                                    UnitName = info.Trim().Substring(info.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else if (o2.Issuer.Contains("SHECA"))
                {
                    var enu = o2.Extensions.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        var item = enu.Current;
                        // The subject scan repeats once per extension with the same outcome. Parts
                        // starting with O also match OU parts and the last match wins, so
                        // "OU=Sales, O=Unit" gives "Unit".
                        if (o2.Subject.Contains("O"))
                        {
                            foreach (string info in o2.Subject.Split(new[] { ',' }))
                            {
                                if (info.Trim().StartsWith("O"))
                                {
                                    UnitName = info.Trim().Substring(info.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string iType = "";
                    var enu = o2.Extensions.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        var item = enu.Current;
                        // The decoded text of this extension decides whether the subject is used
                        // at all; when the extension is absent, iType stays empty and so does
                        // UnitName.
                        if (item.Oid.Value == "1.2.156.112562.2.1.1.1")
                        {
                            iType = Encoding.UTF8.GetString(item.RawData);
                        }
                    }
                    // Only decoded text containing SF leads to the subject scan; otherwise the
                    // friendly-name fallback below applies.
                    if (iType.Contains("SF"))
                    {
                        foreach (string info in o2.Subject.Split(new[] { ',' }))
                        {
                            if (info.Trim().StartsWith("O"))
                            {
                                UnitName = info.Trim().Substring(info.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // An empty result from any branch, including a missing subject part, falls back to
                // the signing certificate's friendly name from the token.
                if (UnitName == "")
                {
                    UnitName = GetPUName();
                }
                return UnitName;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "MTJTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the FriendlyName of the signing certificate, loading it first if needed;
        /// GetCertUnitName relies on it as its fallback.
        /// </summary>
        public String GetPUName()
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
                WriteLog(CABase.LogLevel.Error, "MTJTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the NotAfterSystemTime text of the signing certificate unchanged, loading the
        /// certificate first if needed.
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
                ShowLog("MTJTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored; every call returns the issuer DN of the signing certificate, loaded
        /// lazily.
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
                ShowLog("MTJTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Parses the same content as GetCertUnitName and returns its subject in X500 string form;
        /// empty content makes the constructor throw and yields an empty string.
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                X509Certificate2 o2 = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                return o2.Subject.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("MTJTCA证书获取证书使用者异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// GetCertUnitName and GetCertSubject parse this value, so they share this lazy load of the
        /// signing certificate.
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
                ShowLog("MTJTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// nDigest is not read; the token-held signing certificate produces the signature through
        /// PKCS1String. A failure logs the input text and returns an empty string.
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
                ShowLog("MTJTCA签名异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies without the token: strCer is a Base64 certificate turned into a CertificateX by
        /// the collection, which is recreated here if CAClose cleared it. Only strCer, StrDs and
        /// strOrgData are used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
                                          short nDigest,
                                          string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The library's result is compared as text: 0 counts as a valid signature and maps
                // to "1", any other value to "0", and an exception also gives "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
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
                ShowLog("MTJTCA验签异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// This driver performs no server-side verification; the result is always "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Unlike GetEncryptSK, this loads the encryption certificate only while EncCer is null,
        /// then returns its content.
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
                ShowLog("MTJTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Chooses the key by whether strCertPath names an existing file: a file is read as a PEM
        /// certificate and its public key encrypts; otherwise the encryption certificate on the
        /// token is used. Each branch returns an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tMTJTCA使用软证书加密");
                    // Header and footer lines and every CR and LF are removed, leaving one Base64
                    // line, so a file holding the header, "AB", "CD" and the footer on separate
                    // lines becomes "ABCD".
                    String certContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----",
                            "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    certContent = certContent.Replace("\r", "");
                    certContent = certContent.Replace("\n", "");
                    // Uses certX directly, so CAInit must have run; a null collection throws and
                    // the method returns an empty string.
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(certContent);

                    return fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MTJTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tMTJTCA使用CA锁加密");
                    // The loader's result is not checked: when no certificate matched, an earlier
                    // EncCer is kept and used, and when there was none, PublicEncrypt throws and
                    // the catch returns an empty string.
                    InitEncCer();
                    return EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MTJTCA读Key加密异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }


        /// <summary>
        /// Reloads the encryption certificate before every decrypt, then decrypts with its private
        /// key on the token; any failure returns an empty string.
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
                ShowLog("MTJTCA数据解密异常：" + ex.Message + Environment.NewLine + "MTJTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client-side JavaScript as text. The script keeps its own SignCer and EncCer
        /// globals and defines EpCaObj prototype methods that call the ActiveX objects emitted by
        /// EpClientObj; it expects $$, EpCaObj and ThrowEx to exist on the page.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            String issuer = GetIssuer();
            // The license value is placed between single quotes inside QianZhangInfo; an absent or
            // empty setting is replaced by fixed text first.
            String license = ConfigurationManager.AppSettings["ZENLATOLicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                license = "YOUR_LICENSE_KEY";
            }
            // Globals shared by the generated functions below; the client InitSignCer and
            // InitEncCer fill SignCer and EncCer.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            //base64解码算法
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Client copy of InitSignCer: sets the collection's filters, loads, takes entry 0 when
            // the result is 1 and otherwise opens the dialog, so unlike the server version a
            // result of 0 also reaches the dialog branch. The issuer is inserted as-is between
            // single quotes.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = " +
                          "1;$$('CertificateCollectionX').CryptoInterface = " +
                          "3; $$('CertificateCollectionX').CF_KeyUsage = '" +
                          "32';$$('CertificateCollectionX').CF_Issuer_Contains = '" +
                          issuer +
                          "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same as the client InitSignCer but with a different key-usage value and storing into
            // EncCer; both share the CertificateCollectionX object, so whichever runs last leaves
            // its filters there.
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = " +
                          "1;$$('CertificateCollectionX').CryptoInterface = " +
                          "3; $$('CertificateCollectionX').CF_KeyUsage = '" +
                          "16';$$('CertificateCollectionX').CF_Issuer_Contains = '" +
                          issuer +
                          "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads the signing certificate, then the encryption one; the reader methods below use
            // the globals and report through ThrowEx when this has not run.
            sb.AppendLine(
                "EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader below writes its value into the page element whose id carries the [PID]
            // marker and also returns it.
            sb.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The device number comes from the DeviceAx object for device 0, as GetDeviceNum does
            // on the server.
            sb.AppendLine(
                "EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + license + "';" +
                "if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //进行签名算法
            sb.AppendLine(
                "EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验证签名算法
            sb.AppendLine(
                "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ " +
                "if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);" +
                "if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            //进行数据加密处理
            sb.AppendLine(
                "EpCaObj.prototype.Encrypt = function (OrgData) {" +
                "try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Empty input returns an empty string without touching the token; otherwise the
            // encryption certificate is reloaded before decrypting, as GetDecryptSK does on the
            // server.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){" +
                          "try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }" +
                          "catch(ex) { ThrowEx('解密过程出现异常');}}");
            //缓存密码的验证算法
            sb.AppendLine(
                "EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //获得签发机关
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }


        /// <summary>
        /// Emits four hidden ActiveX object tags; their ids are the names the EpClientJS script
        /// looks up through $$, so both places must use the same ids.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            sb.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");

            return sb;
        }

        /// <summary>
        /// This driver produces no separate script here and returns an empty builder.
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
        /// Checks a PIN through a document-edit ActiveX control hosted on a throwaway Form; the
        /// control is added between BeginInit and EndInit so it is set up before CheckUserPin is
        /// called on it.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            AxDocEdit oWebOffice = null;
            Form wndOffice = null;
            try
            {
                oWebOffice = new AxDocEdit();
                wndOffice = new Form();
                ((System.ComponentModel.ISupportInitialize)(oWebOffice)).BeginInit();
                wndOffice.Controls.Add(oWebOffice);
                ((System.ComponentModel.ISupportInitialize)(oWebOffice)).EndInit();
                // Both branches below return cc unchanged, so 1 and every other code pass straight
                // through; only an exception maps to 2.
                int cc = oWebOffice.CheckUserPin(100, strPwd, "");
                if (cc == 1)
                {
                    return 1;
                }
                else
                {
                    return cc;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CALRALIA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form is closed and the control disposed on every path, including after an
                // exception.
                if (wndOffice != null)
                {
                    wndOffice.Close();

                }
                if (oWebOffice != null)
                {
                    oWebOffice.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new COM object on each call and asks it for the serial number of device 0;
        /// errors return an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// lic is not read, so the result matches GetDeviceNum.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reads the manufacturer of device 0 from a fresh COM object; errors return an empty
        /// string.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                return new CertXClass().Alvorio_GetDevCompany(0).ToString(); ;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CALRALIA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// No check is made; the answer is always "1".
        /// </summary>
        public override string CheckCert()
        {
            return "1";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns three fixed entries without touching the token, keyed by Chinese labels for the
        /// original data, the Base64 certificate and the signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> xx = new Dictionary<string, string>();
            xx.Add("数据原文", "MQ==");
            xx.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            xx.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return xx;
        }

        /// <summary>
        /// Reloads the encryption certificate and returns its subject key identifier, or an empty
        /// string when InitEncCer reports failure; unlike GetDecryptSK, this method checks the
        /// loader's result.
        /// </summary>
        public override string GetCertSKID()
        {
            if (!InitEncCer())
            {
                return "";
            }
            return EncCer.CertSubjectKeyID;
        }
    }
}
