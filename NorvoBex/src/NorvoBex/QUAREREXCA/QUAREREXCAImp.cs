/*
 * Adapts one hardware-key certificate provider to the shared CommonCA contract, on both the server
 * and the browser. On the server, a single COM certificate collection (certX) is created by CAInit
 * and then reconfigured by InitSignCer and InitEncCer, which filter it by key usage and an issuer
 * list and keep the chosen signing or encryption certificate in a field. CertInit runs both
 * selections in order. The Get*, SignData and encryption methods reuse the stored certificate, or
 * load it lazily when it is still null. Verification builds a throwaway certificate from Base64
 * text. EpClientJS and EpClientObj emit the object tags and script that do the same key work
 * inside the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using EpCertToolLib;
using AxIWEBOALib;
using System.Windows.Forms;
using HSICCERTXLib;
namespace NorvoBex.QUAREREXCA
{
    /// <summary>
    /// QUAREREXCA CA驱动
    /// </summary>
    class QUAREREXCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that changes an element
        /// changes it for every later caller.
        /// </summary>
        private String[] ProgIDS = new String[] { "", ""};//个人锁类别标识

        /// <summary>
        /// SignCer and EncCer stay null until an Init method succeeds. Each is reused by the lazy
        /// getters, and CAClose clears it.
        /// </summary>
        private CertificateX SignCer; //签名证书
        private CertificateX EncCer; //加密证书
        /// <summary>
        /// The collection is shared by both Init methods, so every Load replaces the filter and
        /// result set left by the previous one.
        /// </summary>
        private CertificateCollectionX certX;
        #region 初始化
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns>CA类型，此处返回常量ServiceAgency.QUAREREXCA</returns>
        public override int CAType()
        {
            return 267;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="CAType">参数未使用，请传0</param>
        /// <returns>0-失败，1-成功</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // If the COM class is not registered, construction throws and CAInit returns 0.
                // Later Init calls then see a null certX, throw inside their own try, and report
                // false.
                certX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA驱动初始化异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region CA驱动类型
        /// <summary>
        /// CA驱动类型
        /// </summary>
        /// <returns>驱动ActiveX的ProgID，动态写入HTML</returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        #endregion

        #region 关闭与资源释放
        /// <summary>
        /// 用于释放相关资源
        /// </summary>
        public override void CAClose()
        {
            // Clearing certX means InitSignCer and InitEncCer fail until CAInit runs again.
            // DataVerify is the only method here that recreates the collection itself.
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        #endregion

        public override string GetIssuer()
        {
            // A missing or empty QUAREREXCAIssuer setting falls back to the built-in list. The
            // value is used as-is both for the server-side filter and inside the generated script.
            string appSettingsValue = System.Configuration.ConfigurationManager.AppSettings["QUAREREXCAIssuer"];
            if (string.IsNullOrEmpty(appSettingsValue))
            {
                // The fallback holds several issuer DNs joined by '|'. The whole string is passed
                // unchanged to CF_Issuer_Contains.
                appSettingsValue = "C=CN S=贵州 L=贵阳 O=贵州省电子证书有限公司 OU=运营部 CN=GZCAOPERROOT|CN=HeiLongJiang security CA OU=HeiLongJiang Provincial Certificate Authority co.Ltd O=HeiLongJiang Provincial Certificate Authority co.Ltd L=HaErBin S=HeiLongJiang C=CN|C=CN,O=AnXin CA,CN=AnXin SM2 CA|C=CN,O = GuiZhou Electronic Certificate CO.，LTD.,OU = GuiZhou Certification Authority,CN = GZCA SMTrust E1 Generic CA|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN,S=福建省,O=Fujian Digital Certificate Authority,CN=FJCASM2";
            }
            return appSettingsValue;
        }
        /// <summary>
        /// 签名证书初始化
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // These properties must all be set before Load, because Load applies the current
                // filter when it enumerates certificates.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // 0x20 (32) is the signing filter value. InitEncCer uses 0x10 (16), and the
                // generated script repeats both values as '32' and '16'.
                certX.CF_KeyUsage = 0x20;
                certX.CF_Issuer_Contains = GetIssuer();
                // The return value is treated as the number of matching certificates, and the
                // branches below depend on it.
                int loadCount = certX.Load();

                // With no match, the method returns false and leaves SignCer as it was. A
                // certificate found earlier therefore stays in use.
                if (loadCount == 0)
                {
                    return false;
                }
                else if (loadCount == 1)
                {
                    // A single match is taken without prompting the user.
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // Any other count, including a negative one, opens the selection dialog. If
                    // the dialog yields null, setting Quiet throws and the catch returns false.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed without logging. Callers see only false, and the lazy
                // getters then fail on a null certificate.
                return false;
            }
        }

        /// <summary>
        /// 加密证书初始化
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // This is the encryption filter value (16). Because certX is shared, it overrides
                // the signing filter set by an earlier InitSignCer.
                certX.CF_KeyUsage = 0x10;
                certX.CF_Issuer_Contains = GetIssuer();
                // The branches below mirror InitSignCer: 0 returns false with EncCer unchanged, 1
                // takes GetAt(0), and any other count opens the dialog.
                int loadCount = certX.Load();

                if (loadCount == 0)
                {
                    return false;
                }
                else if (loadCount == 1)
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
            catch (Exception ex)
            {
                return false;
            }
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && makes the order fixed and short-circuits. If signing selection fails,
                // InitEncCer is never run and the result is 0. The three parameters are ignored.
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
                ShowLog("QUAREREXCA证书初始化异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Loading is lazy. The first call after CertInit or CAClose triggers selection,
                // and later calls reuse SignCer. If selection fails, SignCer stays null, the
                // property read throws, and the catch returns an empty string.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                   "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertSKID()
        {
            try
            {
                // This reads the key identifier from the encryption certificate, not the signing
                // one.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.CertSubjectKeyID;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QUAREREXCA证书获取使用者密钥标识符异常：" + ex.Message + Environment.NewLine +
                   "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // The unit name is taken from FriendlyName on the signing certificate.
                if (SignCer == null)
                {
                    InitSignCer();
                }


                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                       "LNNCA错误堆栈为：" + ex.StackTrace);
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
                // NotAfterSystemTime is returned exactly as the COM object formats it, with no
                // parsing here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine +
                 "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // WhichDN is ignored. Every call returns the issuer DN of the signing certificate.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine +
               "QUAREREXCA错误堆栈为：" + ex.StackTrace);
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
                // Content is the signing certificate itself as text, which DataVerify later
                // accepts as strCer. nDigest in SignData is likewise unused.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine +
                "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(String strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Signing goes through the COM object. On failure, the log also records the data
                // being signed.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA签名异常：" + ex.Message + Environment.NewLine +
                "QUAREREXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest,
                                       string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // This is the only method that rebuilds certX on its own, so verification still
                // works before CAInit or after CAClose.
                if (certX == null)
                {
                    certX = new CertificateCollectionXClass();
                }

                // strCer must be Base64 certificate content, such as the value GetCertConext
                // returns. Bad input throws and yields "0".
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 means the signature matched, so it maps to "1". Any
                // other code maps to "0". The digest, address, port and server-verify parameters
                // are not used.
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
                ShowLog("QUAREREXCA验签异常：" + ex.Message + Environment.NewLine +
               "QUAREREXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // Server-side verification is not performed here and always reports "0".
            return "0";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // The encryption certificate's content is returned for others to encrypt to. It is
                // loaded lazily, just like the signing getters.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine +
               "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // If strCertPath names an existing file, a software certificate read from disk is
            // used. Otherwise the certificate on the key is used.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tQUAREREXCA使用软证书加密");
                    // The PEM armour and CRLF pairs are stripped to leave a bare Base64 body. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBAQ==".
                    string certxmg = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // Lone CR and LF characters are removed next, so files that do not use CRLF
                    // endings also end up as one line.
                    certxmg = certxmg.Replace("\r", "");
                    certxmg = certxmg.Replace("\n", "");
                    // This uses the shared certX, so it throws and returns "" when CAInit has not
                    // run or CAClose has cleared it.
                    CertificateX fileCer = certX.CreateCertificateBase64(certxmg);
                    return fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("QUAREREXCA证书公钥加密异常：" + ex.Message + Environment.NewLine +
                   "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tQUAREREXCA使用CA锁加密");
                    // Selection runs on every call rather than only when EncCer is null. The Init
                    // result is ignored, so a failed load leaves any earlier EncCer in use.
                    InitEncCer();

                    return EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("QUAREREXCA读Key加密异常：" + ex.Message + Environment.NewLine +
                  "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // As in GetEncryptSK, the encryption certificate is reselected on every decrypt,
                // which can show the dialog each time several certificates match.
                InitEncCer();
                string tt = EncCer.PrivateDecrypt(strData);
                return tt;
            }
            catch (Exception ex)
            {
                ShowLog("QUAREREXCA数据解密异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder returnValue = new System.Text.StringBuilder();
            string InitSignCertpath = "";
            // The issuer list and license key are read once here and inlined into the script as
            // string literals.
            string issuer = GetIssuer();
            string appLicense = System.Configuration.ConfigurationManager.AppSettings["QUAREREXLicenseKey"];
            // This builds the PIN page URL for IsLogin. For example, ApplicationPath "/app/" at
            // millisecond 347 gives "/app/pages/pwd.htm?id=347". The id varies between 0 and 999
            // from call to call. With no HttpContext, the URL stays empty.
            if (System.Web.HttpContext.Current != null) InitSignCertpath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            // An unset license setting is replaced by a fixed fallback. QianZhangInfo only reads
            // the seal when the key is neither 'null' nor empty.
            if (string.IsNullOrEmpty(appLicense)) appLicense = "LICENSE_KEY_PLACEHOLDER";

            // These page-level variables hold state shared by every function emitted below. cercom
            // and SN are filled only by IsLogin.
            returnValue.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var cercom;var SN='';var strPin='';");
            // This mirrors the server InitSignCer, with one difference: every Load result other
            // than 1, including 0, opens the selection dialog.
            returnValue.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            returnValue.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Both certificates must be selected before any prototype method that reads SignCer or
            // EncCer. If either is still null, the property read throws and ThrowEx is called.
            returnValue.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            returnValue.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The if guards only the ReadImgData call. The field write and the return still run,
            // with rtn left undefined when the key is rejected. The xh argument is unused.
            returnValue.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + appLicense + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Empty inputs or a null certificate return false before verifying. As on the server,
            // a PKCS1Verify result of 0 counts as valid.
            returnValue.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            returnValue.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // An empty PrivateDecrypt result falls back to DecryptByDQ, which uses a different
            // plugin and may prompt for a PIN.
            returnValue.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn =  EncCer.PrivateDecrypt(JiaMiData);if(rtn=='')rtn = this.DecryptByDQ(JiaMiData);return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            returnValue.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            returnValue.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");


            // The ciphertext is split on '★' and each piece is decrypted separately, then the
            // results are joined in order. For example, 'A★B' gives dec(A)+dec(B). Any piece that
            // decrypts to an empty string makes the whole result empty.
            returnValue.AppendLine("EpCaObj.prototype.DecryptByDQ = function (JiaMiData){try{if (JiaMiData == ''||!IsLogin())return '';var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = cercom.LM_DecryptByPrvKey(SN,OrgstrData[i],0);if (basertn == '')return '';result += basertn;}return result;} catch(ex) { return '';}}");
            // If the device already reports a verified PIN, no prompt is shown. Otherwise the PIN
            // is read from a modal dialog at the URL built above, and a verify result of 0 means
            // success.
            returnValue.AppendLine("function IsLogin(){ cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\");SN=cercom.LM_EnumDev();if(cercom.LM_IsVerifyPIN(SN)==1)return true;var url='" + InitSignCertpath + "';strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');var rtn = cercom.LM_VerifyUserPin(SN, strPin);if(rtn==0){return true;}return false; }");
            return returnValue;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder returnValue = new System.Text.StringBuilder();
            // These ids must match the names used by the generated script, such as
            // CertificateCollectionX, DeviceAx and EpAx. The objects are zero-sized, so they load
            // without being visible.
            returnValue.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            returnValue.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            returnValue.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            returnValue.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            returnValue.AppendLine("<object classid='clsid:80E05AD8-46F6-4A45-942E-667010B2E10B' height='0' width='0' id='CerCom' ></object>");
            return returnValue;
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder returnValue = new System.Text.StringBuilder();
            return returnValue;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType() { return "2"; }
        public override int CheckUserPin(string strPwd)
        {
            // Both references are declared outside the try so that finally can release whatever
            // was created before a failure.
            AxDocEdit m_AxiWebOffice = null;
            Form FormPin = null;
            try
            {
                // The ActiveX control is initialised between BeginInit and EndInit while it is
                // parented to a Form that is never shown.
                m_AxiWebOffice = new AxIWEBOALib.AxDocEdit();
                ((System.ComponentModel.ISupportInitialize)(m_AxiWebOffice)).BeginInit();
                FormPin = new Form();
                FormPin.Controls.Add(m_AxiWebOffice);

                ((System.ComponentModel.ISupportInitialize)(m_AxiWebOffice)).EndInit();

                // The control's result is passed back unchanged. Both branches below return rtn,
                // and 1 is simply named separately.
                int rtn = m_AxiWebOffice.CheckUserPin(100, strPwd, "");

                if (rtn == 1)
                {
                    return 1;
                }
                else
                {
                    return rtn;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QUAREREXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                // 2 is the value reported when creating or calling the control throws.
                return 2;
            }
            finally
            {
                // Closing the form and disposing the control run on every path, including early
                // returns and exceptions.
                if (FormPin != null)
                {
                    FormPin.Close();
                }
                if (m_AxiWebOffice != null)
                {
                    m_AxiWebOffice.Dispose();
                    m_AxiWebOffice = null;
                }
            }
        }
        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on each call, and device index 0 is queried. Any
                // failure is logged and gives an empty string.
                CertX m_CertX = new CertXClass();
                return m_CertX.Alvorio_GetDevSN(0).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QUAREREXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                CertX m_CertX = new CertXClass();
                // The lic argument is ignored, so this returns the same value as GetDeviceNum.
                return m_CertX.Alvorio_GetDevSN(0).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QUAREREXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                    "QUAREREXCA错误堆栈为：" + ex.StackTrace);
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
        public override string CheckCert()
        {
            try
            {
                // No check is made: the result is always "1" and the catch is never reached.
                return "1";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed Base64 strings, keyed as original text, certificate and
            // signature value, which are the same three inputs DataVerify takes.
            return new Dictionary<string, string>
            {
                { "数据原文","MQ==" }
                ,{"数据公钥","MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g=="}
                ,{"数据签名值","MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q=="}
        };
        }
    }
}
