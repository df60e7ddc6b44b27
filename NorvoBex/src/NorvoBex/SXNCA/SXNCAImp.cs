/*
 * Wraps a COM certificate-collection component to implement the CommonCA contract for one
 * certificate provider. It picks a signing and an encryption certificate from a hardware key,
 * reads their fields, signs and verifies with PKCS#1, and seals and opens envelopes. The
 * server-side methods share three fields: the collection object created by CAInit and the two
 * chosen certificates, which CertInit fills, most getters fill lazily on first use, and CAClose
 * clears. Both selection methods first load through one provider module with an issuer filter; if
 * the chosen certificate's issuer lacks the expected text, they load again through a second module
 * with no filter. EpClientJS and EpClientObj emit browser script and object tags that repeat this
 * selection in the page and add a PIN-login decrypt path. The device-number and PIN methods reach
 * the hardware through an ActiveX control and reflection, and most errors are logged and turned
 * into empty strings or 0.
 */
using CertificateLib;
using System;
using System.Collections.Generic;
using System.Text;
using Alvorio.CaDotNetHbCaJS;

namespace NorvoBex.SXNCA
{
    class SXNCAImp : CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID; it holds a braced GUID string and a programmatic id.
        /// </summary>
        private string[] ProgIDS = new string[] { "{ED246EC5-E9A9-44DA-9F01-640294675000}", "HebcaP11XLib.CertX" };
        /// <summary>
        /// Set by InitSignCer and null until then or after CAClose; the lazy getters test this null
        /// to decide whether to select.
        /// </summary>
        private CertificateXClass SignCer = null;
        /// <summary>
        /// Set by InitEncCer and read by GetCertEncrypt, GetEncryptSK and GetDecryptSK, with the
        /// same null rules as SignCer.
        /// </summary>
        private CertificateXClass EncCer = null;
        /// <summary>
        /// Shared by both selection methods, which reconfigure the same properties before every
        /// Load, so the last call decides its filter state. CAInit creates it, and DataVerify also
        /// creates it when it is still null.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX = null;

        public override int CAType()
        {
            return 218;
        }

        /// <summary>
        /// Creates only the collection object and does not read the CAType argument. Returns 1 on
        /// success, or logs and returns 0 when the COM class cannot be created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception E)
            {

                WriteLog(LogLevel.Error, "SXNCA驱动初始化异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Drops the references only. InitSignCer and InitEncCer dereference
        /// CertificateCollectionX, so CAInit has to run again before any selection.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Selects the signing certificate into SignCer and returns false only when a Load reports
        /// zero matches. The count from Load picks the path: 1 takes the single match with
        /// GetAt(0), and any other non-zero value opens the selection dialog. If the chosen
        /// certificate's Issuer lacks the expected text, the whole load is repeated through the
        /// second provider module with an empty issuer filter. A false from that second load leaves
        /// SignCer holding the certificate picked by the first load.
        /// </summary>
        public bool InitSignCer()
        {
            // All five properties are set on every call because InitEncCer changes the same shared
            // object. Key usage 32 is what separates this search from InitEncCer's 16.
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.ProviderModuleName = "SKFAPI20045.dll";
            CertificateCollectionX.CF_KeyUsage = 32;
            // A pipe-separated list of issuer names, used as the filter for the first load only.
            CertificateCollectionX.CF_Issuer_Contains = "C=CN, S=SHAANXI, L=XIAN, O=ShaanxiDigitalCertificateAuthority, CN=ShaanxiCA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1";
            int res = CertificateCollectionX.Load();
            if (res == 0)
            {
                return false;
            }
            else if (res == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            // A certificate from one of the other listed issuers passes the first filter but fails
            // this check, so selection runs again on the second module.
            if (!SignCer.Issuer.Contains("ShaanxiCA"))
            {
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.CF_KeyUsage = 32;
                // The empty filter accepts the second module's certificates whatever their issuer.
                CertificateCollectionX.CF_Issuer_Contains = "";
                res = CertificateCollectionX.Load();
                if (res == 0)
                {
                    return false;
                }
                else if (res == 1)
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                }
                else
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors InitSignCer for the encryption certificate. It uses the same two-stage load and
        /// issuer check, but with key usage 16, and stores the result in EncCer.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.ProviderModuleName = "SKFAPI20045.dll";
            CertificateCollectionX.CF_KeyUsage = 16;
            CertificateCollectionX.CF_Issuer_Contains = "C=CN, S=SHAANXI, L=XIAN, O=ShaanxiDigitalCertificateAuthority, CN=ShaanxiCA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1";
            int res = CertificateCollectionX.Load();
            if (res == 0)
            {
                return false;
            }
            else if (res == 1)
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            if (!EncCer.Issuer.Contains("ShaanxiCA"))
            {
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.CF_KeyUsage = 16;
                CertificateCollectionX.CF_Issuer_Contains = "";
                res = CertificateCollectionX.Load();
                if (res == 0)
                {
                    return false;
                }
                else if (res == 1)
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                }
                else
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so no encryption selection happens once signing selection
        /// fails. Returns 1 only when both selections succeed, and 0 on failure or on any
        /// exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())  //InitSignCer初始化签名证书;InitEncCer初始化加密证书
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书初始化异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// This lazy pattern is shared by the getters below: select SignCer if it is null, then
        /// read one property. The return of InitSignCer is ignored, so when nothing is found
        /// SignCer stays null and the property read throws. The catch then logs and returns an
        /// empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取序列号异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.FriendlyName;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取单位名称异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取证书有效期异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.Issuer;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取证书颁发者异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate Content, the same property the page script's SignCert function
        /// reads and writes to the public-key field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.Content;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取签名证书公钥异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces the PKCS#1 signature string for strData with the signing certificate. On
        /// failure the log entry includes the original text, and an empty string is returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null) InitSignCer();
                return SignCer.PKCS1String(strData);
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA签名异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate object from the Base64 text in strCer and checks StrDs against
        /// strOrgData with PKCS1Verify. A verify result of 0 maps to "1" (valid), and any non-zero
        /// code maps to "0". The method creates the collection itself when CAInit has not run, so
        /// verification needs no device and no prior selection.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (CertificateCollectionX == null) CertificateCollectionX = new CertificateCollectionXClass();
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);

                string strJson = (verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString();

                if (strJson == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA验签异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Returns the encryption certificate's Content, selecting it lazily, with the same null
        /// handling as the signing getters.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null) InitEncCer();

                return EncCer.Content;
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA证书获取加密证书公钥异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Envelope-seals strData for a recipient. If strCertPath names an existing file, that file
        /// is read as a PEM certificate and reduced to a single Base64 line for
        /// CreateCertificateBase64. Otherwise the encryption certificate on the device is
        /// reselected on every call, not only when EncCer is null, and used for sealing. Any
        /// failure is logged and yields an empty string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strJiaMi = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSXNCA使用软证书加密");
                string strCert = System.IO.File.ReadAllText(strCertPath);
                // The BEGIN and END lines are removed together with \r\n pairs, then lone \r and
                // \n, so Windows, Unix and bare-CR line endings all collapse to one line.
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // The shared collection serves only as a factory for the file certificate.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCert);

                    strJiaMi = fileCer.EnvSeal(strData);
                }
                catch (Exception E)
                {
                    WriteLog(LogLevel.Error, "SXNCA证书公钥加密异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSXNCA使用CA锁加密");
                try
                {
                    // The return of InitEncCer is not checked. If nothing is found and EncCer was
                    // null, EnvSeal throws and the catch returns an empty string.
                    InitEncCer();
                    strJiaMi = EncCer.EnvSeal(strData);
                }
                catch (Exception E)
                {
                    WriteLog(LogLevel.Error, "SXNCA读Key加密异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                    return "";
                }
            }
            return strJiaMi;
        }

        /// <summary>
        /// EnvOpen on the encryption certificate returns Base64, which is decoded to bytes and read
        /// as UTF-8. For example, an EnvOpen result of "aGk=" gives bytes 0x68 0x69 and the string
        /// "hi". Output that is not Base64 makes FromBase64String throw, which is logged and
        /// returns an empty string.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (EncCer == null) InitEncCer();

                byte[] res = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return Encoding.UTF8.GetString(res);
            }
            catch (Exception E)
            {
                WriteLog(LogLevel.Error, "SXNCA数据解密异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the page script as text. It declares page-level state and defines helper
        /// functions plus EpCaObj prototype methods for the page to call. The issuer filter CerDN
        /// and the password-page URL strKey are spliced into the script's string literals.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder WriteStr = new StringBuilder();

            // The issuer filter comes from the SXCerDN app setting. When that setting is missing
            // or empty, a default list is used that has one issuer more than the server-side
            // filter.
            string CerDN = System.Configuration.ConfigurationManager.AppSettings["SXCerDN"];
            if (string.IsNullOrEmpty(CerDN))
            {
                CerDN = "C=CN, S=SHAANXI, L=XIAN, O=ShaanxiDigitalCertificateAuthority, CN=ShaanxiCA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2";
            }
            string strKey = "";
            // HttpContext.Current is null outside a web request, so strKey stays empty and is
            // spliced into Login as an empty string.
            if (System.Web.HttpContext.Current!=null)
            {
                // TrimEnd avoids a double slash when the application is at the root ("/" becomes
                // ""). The millisecond value (0–999) varies the query string between renders, and
                // Title and Info carry the prompt text.
                strKey = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            // These globals are shared by every function below. temppin caches the PIN after a
            // successful login so that later selections and checks can reuse it.
            WriteStr.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var hascontrol=0;var obj,c;var strLicence = 'YOUR_HEBCA_LICENCE';var temppin='';");
            // A client-side Base64 decoder. It returns '' when the length is not a multiple of 4
            // or a character falls outside the alphabet. Each group of four characters yields up
            // to three character codes, and '=' padding (index 64) suppresses output. For example,
            // 'aGk=' gives codes 104 and 105, which is 'hi'.
            WriteStr.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Follows the same two-stage selection as the server's InitSignCer. The difference is
            // that the dialog branch applies the cached temppin through UserPIN, and any failure
            // is reported through ThrowEx.
            WriteStr.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').ProviderModuleName = 'SKFAPI20045.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = '32'; $$('CertificateCollectionX').CF_Issuer_Contains = '" + CerDN + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();if(temppin!='')SignCer.UserPIN(temppin);}if(SignCer.Issuer.indexOf('ShaanxiCA')==-1)ReInitSignCer();}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            WriteStr.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').ProviderModuleName = 'SKFAPI20045.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = '16'; $$('CertificateCollectionX').CF_Issuer_Contains = '" + CerDN + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{  EncCer = $$('CertificateCollectionX').SelectCertificateDialog();if(temppin!='')EncCer.UserPIN(temppin);}if(EncCer.Issuer.indexOf('ShaanxiCA')==-1) ReInitEncCer();}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // The second-stage load on the alternate module; unlike the server-side version, it
            // keeps the CerDN issuer filter.
            WriteStr.AppendLine("function ReInitSignCer(){ $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = '32'; $$('CertificateCollectionX').CF_Issuer_Contains = '" + CerDN + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");
            WriteStr.AppendLine("function ReInitEncCer(){  $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = '16'; $$('CertificateCollectionX').CF_Issuer_Contains = '" + CerDN + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{  EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");

            // The page calls this first; most prototype methods below read the SignCer or EncCer
            // it sets, and report failures through ThrowEx.
            WriteStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader writes its result into a page field whose id starts with the [PID]
            // token, and also returns it.
            WriteStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName;$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Selects the signing certificate if needed, then chooses the device-number source by
            // issuer: TrustNum for the expected issuer, otherwise the CFAx control's
            // ReadSerial(4), as in the server's GetDeviceNum.
            WriteStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(SignCer==null)InitSignCer();if(SignCer.Issuer.indexOf('ShaanxiCA')!=-1) var rtn = TrustNum();else var rtn = $$('CFAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature; otherwise returns true exactly
            // when PKCS1Verify returns 0, matching the server-side DataVerify mapping.
            WriteStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            WriteStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Reselects EncCer, then tries EnvOpen; a non-empty result is Base64 and is decoded
            // with decode64. An empty result from a certificate of the expected issuer falls back
            // to DecryptBySXCA. Otherwise the empty string is returned.
            WriteStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}else if(EncCer.Issuer.indexOf('ShaanxiCA')!=-1){return DecryptBySXCA(JiaMiData);}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            WriteStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Passes through the VerifyUserPin code unchanged except for 3. For code 3, an empty
            // pwd gives 2; otherwise the P11X certificate is logged in with the PIN, after a
            // logout if it was already logged in, the PIN is cached in temppin, and the result is
            // 1. An exception whose message contains the wrong-password text gives 0.
            WriteStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{var res = $$('CertificateCollectionX').VerifyUserPin(pwd);if(res==3){if(pwd == '') return 2;readyCert();c = selCa();if(c.logined) c.Logout();c.Login(pwd);temppin=pwd;return 1;}else return res; }catch(e){if(e.message.indexOf('密码不正确')!=-1) return 0;ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // InitSXCA clears temppin, so Login always prompts through the password page. The
            // envelope is then opened with the encryption certificate's Base64 added as recipient.
            WriteStr.AppendLine("function DecryptBySXCA(JiaMiData){try{InitSXCA();if(!Login(temppin)) return '';var b64Cert = obj.SelectEncryptCert().GetCertB64();c = obj.SelectEncryptCert();var pkcs7=obj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var rtn = pkcs7.UnEnvelopText(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // With no PIN argument, asks for one through a modal dialog at strKey. A non-empty
            // answer is used for c.Login and cached. A failed login shows the remaining retry
            // count from c.Device.RetryTime and returns false.
            WriteStr.AppendLine("function Login(pin) {try {var strpwd='';readyCert();c = selCa();{if(pin == ''||pin == undefined) {strpwd = window.showModalDialog('"+ strKey + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else strpwd = pin; }if (strpwd != undefined && strpwd != '') {c.Login(strpwd);temppin = strpwd;return true;} else {return false;}} catch (e) {alert('密码输入错误！剩余次数：'+c.Device.RetryTime);return false;}}");
            WriteStr.AppendLine("function InitSXCA(){temppin=''; readyCert();if (c == null) {c = selCa();};return true;}");
            // Reads a certificate extension by its OID string and strips every space from the
            // result.
            WriteStr.AppendLine("function TrustNum(){readyCert();if (c == null) {c = selCa();};var result = c.GetCertExtensionByOid('1.2.86.11.7.11');result = result.replace(/[ ]/g, '');return result;}");
            // When no certificates are counted, it alerts and returns undefined; otherwise it
            // returns the signing certificate selected from obj.
            WriteStr.AppendLine("function selCa() {var num = getCount();if (num <= 0) {return alert('没有检测到设备！');}try {return obj.SelectSignCert();} catch (e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(obj, e));}} ");
            WriteStr.AppendLine("function getCount() {var num = 0;try {num = obj.GetCertCount();} catch (e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(obj, e));}return num;} ");
            // Creates the certificate manager through ActiveX where window.ActiveXObject exists,
            // otherwise through a browser plugin registered for the MIME type. The plugin path
            // reuses an element with id npP11Xplugin or appends a zero-size embed element. It then
            // checks that the browser does not block the plugin and that the P11X component is
            // installed, and throws an Error otherwise.
            WriteStr.AppendLine("function HebcaP11XObject(strP11xName){var certMgr = null;if (window.ActiveXObject !== undefined){try {certMgr = new ActiveXObject('HebcaP11X.CertMgr');}catch (e) {throw Error('没有安装客户端软件或IE阻止其运行.');}}else {var hebcaMimeType = 'application/hebca-np11x-plugin';if (!(navigator.mimeTypes && navigator.mimeTypes[hebcaMimeType] && navigator.mimeTypes[hebcaMimeType].enabledPlugin)){throw Error('请检查数字证书多浏览器客户端是否被禁用!安装或启用后重新打开浏览器再试！');return null;}certMgr = document.getElementById('npP11Xplugin');if (certMgr){return certMgr;}var plugin_embed = document.createElement('embed');plugin_embed.setAttribute('id', 'npP11Xplugin');plugin_embed.setAttribute('type', hebcaMimeType);plugin_embed.setAttribute('width', 0);plugin_embed.setAttribute('height', 0);document.body.appendChild(plugin_embed);certMgr = document.getElementById('npP11Xplugin');try {certMgr.CheckBlockedByBrowser();}catch (e){throw Error('插件未安装或被浏览器阻止.');return null;}var bIsP11 = certMgr.CheckP11XInstalled();if (false == bIsP11){throw Error('数字证书助手未安装.');return null;}}return certMgr;} ");
            // Recreates obj and sets its licence. For user agents containing 'MSIE' or 'rv:11',
            // OnDeviceChange gets the function itself; for other browsers it gets the function
            // name as a string.
            WriteStr.AppendLine("function readyCert() {obj = new HebcaP11XObject('HebcaP11X.CertMgr');obj.Licence = strLicence;if (navigator.userAgent.indexOf('MSIE') >= 0|| navigator.userAgent.indexOf('rv:11') >= 0) {obj.OnDeviceChange = OpCallback;} else {obj.OnDeviceChange = 'OpCallback';}}");
            // The device-change handler rebuilds obj and reselects the signing certificate into c.
            WriteStr.AppendLine("function OpCallback() {obj = new HebcaP11XObject('HebcaP11X.CertMgr');obj.Licence = strLicence;c = selCa();}");
            // Takes the error text from the exception in ActiveX mode or for a TypeError;
            // otherwise it asks the plugin with GetLastErr.
            WriteStr.AppendLine("function HebcaP11XLastError(p11xObj, err){if (window.ActiveXObject !== undefined){return err.message;}else{if ('TypeError' == err.name)	{return err.message;}else{return p11xObj.GetLastErr();}}}");
            return WriteStr;
        }

        /// <summary>
        /// Emits the two hidden object tags the script looks up by id: CertificateCollectionX for
        /// selection, signing and encryption, and CFAx for seal info and the device serial.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder WriteStr = new StringBuilder();
            WriteStr.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            WriteStr.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            return WriteStr;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder WriteStr = new StringBuilder();

            return WriteStr;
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
        /// Reads the device serial through an ActiveX control hosted on a Form that is never shown,
        /// added between BeginInit and EndInit. ReadSerial(4) uses the same argument as the page
        /// script's fallback, and a null result becomes an empty string. Unlike most methods here,
        /// exceptions are logged and rethrown. The finally block closes the form and disposes the
        /// control on both paths.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            System.Windows.Forms.Form oForm = null;
            try
            {
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ocx.BeginInit();

                oForm = new System.Windows.Forms.Form();
                oForm.Controls.Add(ocx);

                ocx.EndInit();

                string serial = ocx.ReadSerial(4);
                ocx.Dispose();
                if (serial == null)
                {
                    serial = "";
                }
                return serial;
            }
            catch (Exception E)
            {
                ShowLog("SXNCA驱动获取硬件介质号异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                throw E;
            }
            finally
            {
                if (oForm != null)
                {
                    oForm.Close();
                }
                if (ocx != null)
                {
                    ocx.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses the same control-hosting sequence and null handling as GetDeviceNum; errors are
        /// logged and rethrown.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;

            try
            {
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ocx.BeginInit();

                System.Windows.Forms.Form oForm = new System.Windows.Forms.Form();
                oForm.Controls.Add(ocx);

                ocx.EndInit();

                string str = ocx.ReadSerial(4);
                ocx.Dispose();
                if (str == null)
                {
                    str = "";
                }
                return str;
            }
            catch (Exception E)
            {
                ShowLog("SXNCA驱动获取硬件介质号异常：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                throw E;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Checks a device PIN and returns 1 when accepted, 0 when rejected, and 2 on an exception
        /// inside the try. The collection class is loaded by name from the interop assembly, and
        /// VerifyUserPin is invoked on a fresh instance. "0" is accepted, "3" hands the PIN to
        /// CAHepler.CheckPin where only "1" is accepted, and any other code is rejected. For
        /// example, VerifyUserPin returning 3 and CheckPin returning 1 yields 1. A failure of
        /// Assembly.Load happens before the try and is not turned into 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            System.Reflection.Assembly aa = System.Reflection.Assembly.Load("Interop.CertificateLib");
            try
            {
                Type Obj = aa.GetType("CertificateLib.CertificateCollectionXClass");
                object Test = Activator.CreateInstance(Obj);

                System.Reflection.MethodInfo method = Obj.GetMethod("VerifyUserPin");
                string rtn = method.Invoke(Test, new object[] { strPwd }).ToString();
                if (rtn == "0")
                {
                    return 1;
                }
                else if (rtn == "3")
                {
                    CAHepler oCahelper = new CAHepler();
                    rtn = oCahelper.CheckPin(strPwd).ToString();
                    if (rtn == "1") return 1;
                    else return 0;
                }
                return 0;
            }
            catch (Exception E)
            {
                ShowLog("SXNCA驱动密码校验失败：" + E.Message + Environment.NewLine + "SXNCA错误堆栈为：" + E.StackTrace);
                return 2;
            }
            finally
            {
                aa = null;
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
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Fixed sample entries keyed by labels for original data, public key and signature value;
        /// only the original-data entry has a value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string> { { "数据原文", "MQ==" }, { "数据公钥", "" }, { "数据签名值", "" } };
        }
    }
}
