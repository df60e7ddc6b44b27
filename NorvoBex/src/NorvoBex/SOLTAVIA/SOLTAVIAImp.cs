/*
 * Implements a CommonCA provider on top of a certificate-collection COM object. CertInit stores an
 * '@'-separated settings string and loads a signing certificate and an encryption certificate. The
 * getters, signing, verification, encryption and decryption methods then work on those two cached
 * CertificateX references, reloading them when needed. Both certificates come from the one shared
 * certX collection, so CAInit, which creates it, must run before any method that loads from it;
 * DataVerify is the exception and creates the collection itself. CheckCert separately walks a
 * WebSocket service through a fixed chain of calls, and EpClientJS and EpClientObj emit browser
 * script and object tags that repeat the same certificate logic in the page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AxIWEBOALib;
using EpCertToolLib;
using HSICCERTXLib;
using WebSocketSharp;

namespace NorvoBex.SOLTAVIA
{
    internal class SOLTAVIAImp : CommonCA
    {
        /// <summary>
        /// CertInit fills the slots from the '@'-split settings string. CheckCert sends indexes 0
        /// and 1 in the CCX_New request, uses index 2 as the socket URL and puts index 3 into error
        /// text, so a shorter array makes CheckCert's indexing throw, which its catch turns into
        /// code 1.
        /// </summary>
        private string[] arrinfo = new string[4] { "", "", "", "" }; //项目名称  授权码  WS地址 单位

        private string[] ProgIDS = new[] { "", "" };

        /// <summary>
        /// Signing certificate, picked from certX with key-usage filter 32. The getters and
        /// SignData read it.
        /// </summary>
        CertificateX SignCer;
        /// <summary>
        /// Encryption certificate, picked from certX with filter 16. GetCertEncrypt, GetEncryptSK,
        /// GetDecryptSK and GetCertSKID use it.
        /// </summary>
        CertificateX EncCer;
        /// <summary>
        /// Shared collection. Each InitSignCer or InitEncCer call reloads it with its own filter,
        /// so its contents reflect whichever ran last, while SignCer and EncCer keep their own
        /// references.
        /// </summary>
        CertificateCollectionX certX;
        public override int CAType()
        {
            return 406;
        }

        /// <summary>
        /// Only creates the collection: 1 on success, 0 after logging if the COM object cannot be
        /// created. Without it certX stays null, and both Init methods throw into their catch and
        /// return false.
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
                ShowLog("MISANO驱动初始化异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, a getter finds SignCer null and calls InitSignCer, which fails on the null
        /// collection and returns false; the getter's property access then throws, and its catch
        /// returns "".
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        public override string GetIssuer()
        {
            // The issuer DN comes from the HBSZCAIssuer app setting, with a fixed DN used when the
            // setting is missing or empty.
            string strIssuer = ConfigurationManager.AppSettings["HBSZCAIssuer"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                strIssuer = "C=CN，S=Hubei，L=Wuhan，O=Hubei Digital Certificate Authority Center CO Ltd.，OU=ECC，CN=HBCA";
            }
            return strIssuer;
        }
        /// <summary>
        /// Loads the collection filtered to key usage 32. A Load result of 0 returns false, 1 takes
        /// the single entry at index 0, and any other value opens the selection dialog. An
        /// exception returns false and leaves SignCer unchanged.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                certX.CF_KeyUsage = 32;
                certX.Quiet = 0;
                certX.DEBUG = 0;
                int intRet = certX.Load();
                if (intRet == 0)
                { return false; }
                else if (intRet == 1)
                { SignCer = certX.GetAt(0); return true; }
                else
                {
                    SignCer = certX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same rules as InitSignCer but with filter 16, storing into EncCer. Because it reuses
        /// certX, calling it after InitSignCer replaces what the collection holds but leaves
        /// SignCer as it was.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.CF_KeyUsage = 16;
                certX.Quiet = 0;
                certX.DEBUG = 0;
                int intRet = certX.Load();
                if (intRet == 0)
                { return false; }
                else if (intRet == 1)
                { EncCer = certX.GetAt(0); return true; }
                else
                {
                    EncCer = certX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the settings string on '@' into arrinfo for CheckCert; for example "a@b@c@d"
        /// gives the URL "c" at index 2. An empty string is only logged, and the previous arrinfo
        /// is kept. Returns 1 only if both certificates load, and InitEncCer is not called when
        /// InitSignCer fails because &amp;&amp; short-circuits.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!string.IsNullOrEmpty(szSignCert))
                {
                    arrinfo = szSignCert.Split('@');
                }
                else
                {
                    ComFunction.ShowLog("szSignCert参数异常，请检查:" + szSignCert);
                }
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                return 0;

            }
            catch (Exception ex)
            {
                ShowLog("MISANO证书初始化异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The read-only getters share one pattern: load the signing certificate only when none is
        /// cached, then read one property. If loading fails, SignCer stays null, the property
        /// access throws, and the catch logs and returns "".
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
                ShowLog("MISANO证书获取单位名称异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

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
                ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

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
                ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's issuer DN whatever WhichDN holds.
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
                ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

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
                ShowLog("MISANO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike the getters, this reloads the signing certificate on every call, so each
        /// signature re-runs Load and, when several certificates match, the selection dialog.
        /// nDigest is not used. On failure the data is logged and "" is returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSignCer();
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("MISANO签名异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Builds a certificate from the Base64 text in strCer and treats a PKCS1Verify result of 0
        /// as a valid signature, returning the string "1". Any other result, or any exception while
        /// parsing or verifying, returns "0". The address, port, digest and server-verify arguments
        /// are not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (certX == null)
                {
                    certX = new CertificateCollectionX();
                }
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The result is compared as text after ToString, so a numeric 0 of any type
                // becomes "0" and counts as valid.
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
                ShowLog("MISANO验签异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";

            }
        }

        /// <summary>
        /// Always returns "0", whatever is passed in.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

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
                ShowLog("MISANO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the key by whether strCertPath names an existing file. If it does, the file is
        /// read as PEM, its BEGIN/END lines and all CR/LF are removed to leave one Base64 string,
        /// and that certificate's public key encrypts. Otherwise the encryption certificate on the
        /// key is reloaded and used. Both paths log and return "" on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                //软证书加密
                try
                {
                    ShowLog("MISANO使用软证书加密");
                    // Stripping "\r\n" first and then any lone "\r" or "\n" removes Windows, old
                    // Mac and Unix line endings alike.
                    string STRCER = File.ReadAllText(strCertPath)
                        .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    STRCER = STRCER.Replace("\r", "");
                    STRCER = STRCER.Replace("\n", "");
                    // Unlike DataVerify, this branch does not create certX, so it relies on
                    // CAInit; a null collection ends in the catch and returns "".
                    CertificateX fileCer = certX.CreateCertificateBase64(STRCER);
                    return fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MISANO证书公钥加密异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("MISANO使用CA锁加密");
                    // InitEncCer runs on every call here, so the dialog can appear again when
                    // several encryption certificates match.
                    InitEncCer();
                    return EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MISANO读Key加密异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

        }

        /// <summary>
        /// Reloads the encryption certificate on each call and decrypts with its private key. Any
        /// failure is logged and returns "".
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
                ShowLog("MISANO数据解密异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits browser script that mirrors this class. InitSignCer and InitEncCer use the same 32
        /// and 16 filters and Load rules, and the EpCaObj prototype methods read the page variables
        /// SignCer and EncCer, write results into fields whose ids carry the [PID] prefix, and call
        /// ThrowEx on errors. The $$ lookups use the ids emitted by EpClientObj, so both outputs
        /// must end up in the same page.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The HBSZCALicenseKey setting is spliced into a single-quoted script literal used by
            // QianZhangInfo. A fixed default string is used when the setting is missing or empty.
            string strAlvorioLicense = ConfigurationManager.AppSettings["HBSZCALicenseKey"];
            if (string.IsNullOrEmpty(strAlvorioLicense))
            {
                strAlvorioLicense = "YOUR_LICENSE_KEY";
            }
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // InitClientCert must run before the other prototype methods, since they read SignCer
            // and EncCer, which start as null.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + strAlvorioLicense + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for empty certificate or signature text before touching the control,
            // and counts PKCS1Verify == 0 as valid, the same rule DataVerify applies on the
            // server.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns the organization code only for the one issuer DN, compared exactly, as
            // GetUnitOrgNum does; any other issuer gives ''.
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {try{var rtn = SignCer.Issuer; if(rtn == 'C=CN,S=Hubei,L=Wuhan,O=Hubei Digital Certificate Authority Center CO Ltd.,OU=ECC,CN=HBCA')return SignCer.OrganizationCode;else return '';}catch(ex){ThrowEx('统一社会信用代码信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// Four zero-size object tags identified by class id. Their ids are the names the
        /// EpClientJS script finds through $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbHTML = new StringBuilder();
            sbHTML.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sbHTML.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbHTML.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            sbHTML.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            return sbHTML;
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();//无
        }

        public override string EpClientAxdName()
        {
            return "";//无
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Hosts the ActiveX control in a Form that is never shown, adding it between BeginInit and
        /// EndInit so it is initialised before use. The PIN is checked first with argument 36: a
        /// result of 1 is returned at once, 0 retries with argument 28 and returns that result, and
        /// any other value passes through. For example, 0 then 1 returns 1. An exception returns 2,
        /// and the finally block closes the form and disposes the control on every path.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit ax = null;
            Form f = null;
            try
            {
                ax = new AxDocEdit();
                f = new Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                f.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();

                int vRet = ax.CheckUserPin(36, strPwd, "");
                if (vRet == 1)
                {
                    return 1;
                }
                else if (vRet == 0)
                {
                    return ax.CheckUserPin(28, strPwd, "");
                }
                else
                {
                    return vRet;
                }
            }
            catch (Exception)
            {
                return 2;
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                }
                if (ax != null)
                {
                    ax.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new COM object on each call and returns the device serial for index 0 as text.
        /// Errors go to the error log, and "" is returned.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "MISANO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Fixed sample triple (original data, certificate, signature value), all Base64 and keyed
        /// by Chinese labels. Nothing here is computed.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            dic.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return dic;
        }

        /// <summary>
        /// Same lazy load as the other getters. Returns OrganizationCode only when the signing
        /// certificate's Issuer equals the fixed DN exactly, with case, commas and spacing all
        /// counting; any other issuer gives "".
        /// </summary>
        public override string GetUnitOrgNum()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                if (SignCer.Issuer == "C=CN,S=Hubei,L=Wuhan,O=Hubei Digital Certificate Authority Center CO Ltd.,OU=ECC,CN=HBCA")
                {
                    return SignCer.OrganizationCode;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("MISANO证书获取组织机构代码证号异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Always reloads the encryption certificate. An issuer whose upper-cased DN contains "GFA"
        /// gets "", and any other issuer gets the subject key identifier in upper case.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                InitEncCer();
                if (EncCer.Issuer.ToUpper().Contains("GFA"))
                {
                    return "";
                }
                else
                {
                    return EncCer.CertSubjectKeyID.ToUpper();
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "MISANO驱动获取秘钥标识符异常：" + ex.Message + Environment.NewLine
                    + "MISANO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Shared state of the CheckCert chain. CheckCert sets ws_url and danwei from arrinfo,
        /// CCX_Guid is set from the CCX_New reply, and CCX_Load, CCX_GetSize and CCX_GetAt read all
        /// three.
        /// </summary>
        private string ws_url = "";
        private string CCX_Guid = "";
        private string danwei = "";
        /// <summary>
        /// 解析JSON
        /// </summary>
        /// <param name="OrgData"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public string ParsingJson(string OrgData, string KeyWord)
        {
            // Text matching rather than a JSON parser: the lookbehind needs the quoted key, a
            // colon and an opening quote with no spaces between them, and the match runs up to the
            // next quote. For {"ErrorCode":"0","RetVal":"x1"} and KeyWord "RetVal" it returns
            // "x1". An unquoted number such as "ErrorCode":0, a space after the colon, or an empty
            // value gives no match and returns "". Case is ignored, and only the first match is
            // used.
            Regex rg = new Regex("(?<=\"" + KeyWord + "\":\")[^\"]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var matches = rg.Matches(OrgData);
            string Value = "";
            if (matches.Count > 0)
            {
                Value = matches[0].Value;
                if (Value.Contains("\""))
                {
                    Value = Value.Substring(0, Value.IndexOf("\""));
                }
            }
            return Value;
        }

        /// <summary>
        /// Runs CCX_New, CCX_Load, CCX_GetSize and CCX_GetAt(0) against the service at arrinfo[2].
        /// Each step opens a new connection and calls the next one only when its reply's ErrorCode
        /// is "0". Code 1 comes back for a passing chain and also for timeouts and exceptions. Code
        /// 0, with a message naming danwei, comes back when CCX_New, CCX_Load or CCX_GetAt report a
        /// non-"0" ErrorCode, or when CCX_GetSize reports zero certificates.
        /// </summary>
        public override string CheckCert()
        {

            string rtn = "";
            // A null or empty arrinfo returns code 1 without contacting the service.
            if (arrinfo == null || arrinfo.Length == 0)
            {
                ComFunction.ShowLog("arrinfo数组为空或 null");
                return "{\"code\": 1, \"errormsg\":\"\"}";
            }
            try
            {
                string[] arrinfotemp = arrinfo;
                ws_url = arrinfotemp[2];
                danwei = arrinfotemp[3];
                WebSocket ws = new WebSocket(ws_url);

                // The handler writes the captured rtn when a message arrives, and the first
                // non-empty message ends the wait loop below.
                ws.OnMessage += (sender, e) =>
                {
                    rtn = e.Data;
                };
                ws.Connect();
                ws.Send("{\"FuncName\": \"CCX_New\",\"ProjectName\": \"" + arrinfotemp[0] + "\",\"AuthCode\": \"" + arrinfotemp[1] + "\"}");
                DateTime dtrtnstart = DateTime.Now;
                // Polls every 10 ms and gives up once more than 1000 ms have passed since the
                // send. For example, a reply arriving after 1.2 s is ignored, and code 1 is
                // returned.
                while (string.IsNullOrEmpty(rtn))
                {
                    TimeSpan ts = DateTime.Now - dtrtnstart;
                    if (ts.TotalMilliseconds > 1000)
                    {
                        Console.WriteLine("CheckCert等待响应超时！");
                        return "{\"code\": 1, \"errormsg\":\"\"}";
                    }
                    Thread.Sleep(10);
                }

                // On success, RetVal carries the collection id that the later calls send back as
                // CCX_Guid.
                if (ParsingJson(rtn, "ErrorCode") == "0")
                {
                    CCX_Guid = ParsingJson(rtn, "RetVal");
                    rtn = CCX_Load();
                }
                else
                {

                    rtn = "{\"code\": 0, \"errormsg\": \"您当前使用非'" + danwei + "'的锁，请您致电CA客服联系电话：4000000000（QQ同号）。\"}";
                }
            }
            catch
            {
                // rtn may still be empty here; ParsingJson on "" finds no match and returns "", so
                // the log line still builds.
                ComFunction.ShowLog("guid获取失败：" + ParsingJson(rtn, "ErrorMessage"));
                rtn = "{\"code\": 1, \"errormsg\":\"\"}";
            }
            return rtn;

        }
        /// <summary>
        /// 加载证书集
        /// </summary>
        /// <returns></returns>
        private string CCX_Load()
        {
            // Asks the service to load the collection named by CCX_Guid. When ErrorCode is "0", it
            // continues with CCX_GetSize and returns that result unchanged.
            string rtn = "";
            try
            {
                WebSocket ws = new WebSocket(ws_url);

                ws.OnMessage += (sender, e) =>
                {
                    rtn = e.Data;
                };
                ws.Connect();
                ws.Send("{\"FuncName\": \"CCX_Load\",\"CCX_Guid\": \"" + CCX_Guid + "\"}");
                DateTime dtrtnstart = DateTime.Now;
                while (string.IsNullOrEmpty(rtn))
                {
                    TimeSpan ts = DateTime.Now - dtrtnstart;
                    if (ts.TotalMilliseconds > 1000)
                    {
                        ComFunction.ShowLog("CCX_Load等待响应超时！");
                        return "{\"code\": 1, \"errormsg\":\"\"}";
                    }
                    Thread.Sleep(10);
                }

                if (ParsingJson(rtn, "ErrorCode") == "0")
                {
                    rtn = CCX_GetSize();
                }
                else
                {

                    rtn = "{\"code\": 0, \"errormsg\": \"您当前使用非'" + danwei + "'的锁，请您致电CA客服联系电话：4000000000（QQ同号）。\"}";
                }
            }
            catch
            {
                ComFunction.ShowLog("加载证书集失败：" + ParsingJson(rtn, "ErrorMessage"));
                rtn = "{\"code\": 1, \"errormsg\":\"\"}";
            }
            return rtn;

        }
        /// <summary>
        /// 获取证书数量
        /// </summary>
        /// <returns></returns>
        private string CCX_GetSize()
        {
            // Reads the certificate count: "0" gives code 0, and any other RetVal moves on to
            // CCX_GetAt(0). When ErrorCode is not "0", neither branch runs, so the raw service
            // reply is returned as it is.
            string rtn = "";
            try
            {
                WebSocket ws = new WebSocket(ws_url);

                ws.OnMessage += (sender, e) =>
                {
                    rtn = e.Data;
                };
                ws.Connect();
                ws.Send("{\"FuncName\": \"CCX_GetSize\",\"CCX_Guid\": \"" + CCX_Guid + "\"}");
                DateTime dtrtnstart = DateTime.Now;
                while (string.IsNullOrEmpty(rtn))
                {
                    TimeSpan ts = DateTime.Now - dtrtnstart;
                    if (ts.TotalMilliseconds > 1000)
                    {
                        ComFunction.ShowLog("CCX_GetSize等待响应超时！");
                        return "{\"code\": 1, \"errormsg\":\"\"}";
                    }
                    Thread.Sleep(10);
                }

                if (ParsingJson(rtn, "ErrorCode") == "0")
                {
                    // RetVal is compared as text, so a count sent as an unquoted JSON number
                    // parses to "" and is treated as non-zero.
                    if (ParsingJson(rtn, "RetVal") == "0")
                    {
                        ComFunction.ShowLog("证书数量为0");
                        rtn = "{\"code\": 0, \"errormsg\": \"您当前使用非'" + danwei + "'的锁，请您致电CA客服联系电话：4000000000（QQ同号）。\"}";
                    }
                    else
                    {
                        rtn = CCX_GetAt(0);
                    }
                }
            }
            catch
            {
                ComFunction.ShowLog("加载证书数量失败：" + ParsingJson(rtn, "ErrorMessage"));
                rtn = "{\"code\": 1, \"errormsg\":\"\"}";
            }
            return rtn;
        }
        /// <summary>
        /// 获取签名证书对象
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string CCX_GetAt(int index)
        {
            // Final step: requests the certificate at index, which CCX_GetSize passes as 0. Only
            // the reply's ErrorCode matters, and success yields code 1 with an empty errormsg.
            string rtn = "";
            try
            {
                WebSocket ws = new WebSocket(ws_url);

                ws.OnMessage += (sender, e) =>
                {
                    rtn = e.Data;
                };
                ws.Connect();
                // index is appended as a bare JSON number, unlike the quoted string fields in the
                // other requests.
                ws.Send("{\"FuncName\": \"CCX_GetAt\",\"CCX_Guid\": \"" + CCX_Guid + "\",\"index\":" + index + "}");
                DateTime dtrtnstart = DateTime.Now;
                while (string.IsNullOrEmpty(rtn))
                {
                    TimeSpan ts = DateTime.Now - dtrtnstart;
                    if (ts.TotalMilliseconds > 1000)
                    {
                        ComFunction.ShowLog("CCX_GetAt等待响应超时！");
                        return "{\"code\": 1, \"errormsg\":\"\"}";
                    }
                    Thread.Sleep(10);
                }

                if (ParsingJson(rtn, "ErrorCode") == "0")
                {
                    rtn = "{\"code\": 1, \"errormsg\": \"\"}";
                }
                else
                {
                    rtn = "{\"code\": 0, \"errormsg\": \"您当前使用非'" + danwei + "'的锁，请您致电CA客服联系电话：4000000000（QQ同号）。\"}";
                }
            }
            catch
            {
                ComFunction.ShowLog("获取签名证书对象失败：" + ParsingJson(rtn, "ErrorMessage"));
                rtn = "{\"code\": 1, \"errormsg\":\"\"}";
            }
            return rtn;
        }
    }
}
