/*
 * Connects a USB-key certificate device to the common CA layer. It loads signing and encryption
 * certificates from the key through a COM certificate collection, and uses them for signing,
 * verification, encryption, decryption and certificate queries. CAInit must run first, because it
 * creates the shared collection that InitSignCer and InitEncCer filter and load. Most getters call
 * those init methods when their cached certificate is null, and turn any exception into "" or "0".
 * EpClientJS and EpClientObj emit browser script and object tags that repeat the same loading
 * logic in the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Configuration;
using EpCertToolLib;
using System.IO;
using log4net;
using HSICCERTXLib;
namespace NorvoBex.ELNEDOR
{
    /// <summary>
    /// CA-USBKey接入实现
    /// </summary>
    class ELNEDORImp : CommonCA
    {
        #region 属性

        /// <summary>
        /// Signing certificate cached by InitSignCer. It is null until the first successful load
        /// and again after CAClose, and that null is what makes the getters reload it.
        /// </summary>
        private CertificateX SignCer;
        /// <summary>
        /// Encryption certificate cached by InitEncCer. Several callers reload it on every call, so
        /// it can change between calls if the user picks a different certificate in the dialog.
        /// </summary>
        private CertificateX EncCer;
        /// <summary>
        /// Collection shared by both init methods, the verify methods and the software-certificate
        /// encryption path. Each Load uses whatever filter properties were set just before it.
        /// </summary>
        private CertificateCollectionX certX;
        private CertificateLib.CertificateXClass SignCer2;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX2;
        #endregion
        #region 重写基类方法

        public override int CAType()
        {
            return 333;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // Only creates the collection and does not touch the device, so a return of 1 does
                // not mean a key is plugged in.
                certX = new CertificateCollectionX();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR驱动初始化异常：" + ex.Message + Environment.NewLine +
                    "ELNEDOR错误堆栈为：" + ex.StackTrace
                    );
                return 0;
            }
        }
        /// <summary>
        /// 获取可供Js调用的Com控件的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the ProgIDS array itself rather than a copy, so a caller that writes into it
            // changes what later calls return.
            return ProgIDS;
        }

        public override void CAClose()
        {
            // Once these are cleared, InitSignCer and InitEncCer hit a null collection, throw
            // inside their try and return false until CAInit runs again. Only DataVerify and
            // DataVerifyOnServer recreate the collection themselves.
            certX = null;
            SignCer = null;
            EncCer = null;
        }


        /// <summary>
        /// 获取颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The ELNEDORIssuer setting wins when it is present. It also ends up inside single
            // quotes in the client script, so it must not contain a single quote.
            string Issuer = ConfigurationManager.AppSettings["ELNEDORIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                // Used when the setting is missing or empty: a '|'-separated list of issuer names.
                // It is handed to CF_Issuer_Contains as one whole string.
                Issuer = "C=CN,O=GUANG DONG CERTIFICATE AUTHORITY CO.,LTD.,CN=GDCA TrustAUTH E1 CA|C=CN,S=hebei,L=shijiazhuang,O=hebca,OU=hebca,CN=HBSM2CA|C=CN,S=SHAANXI,L=XIAN,O=ShaanxiDigitalCertificateAuthority,CN=ShaanxiCA|C=CN,O=NETCA Certificate Authority,CN=NETCA SM2 SubA CA|C=CN,S=Chongqing,O=East-Zhongxun Certificate Authority Center CO.LTD,CN=East-Zhongxun CA|C=CN,O=China Financial Certification Authority,CN=CFCA ACS SM2 OCA33|C=CN,O=Sichuan Digital Certificate Authority Management Center,OU=SM2 Certificate System,CN=SCEGB CA|C=CN,S=ShanXi,L=TaiYuan,O=ShanXi Digital Certificate Authority,CN=ShanXi Digital Certificate Authority|C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA";
            }
            return Issuer;
        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // These properties are set again before every Load because the collection is
                // shared with InitEncCer, which writes the same fields.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";

                // The key-usage filter is the only setting that differs from InitEncCer: 32 here,
                // 16 there.
                certX.CF_KeyUsage = 32;

                certX.CF_Issuer_Contains = GetIssuer();
                // Load returns a count. 0 leaves SignCer unchanged and reports failure, and 1
                // takes the single match without prompting. Any other value, negative ones
                // included, opens the selection dialog.
                int c = certX.Load();
                if (c == 0) { return false; }
                if (c == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields null, setting Quiet throws, so SignCer is left null and
                    // the catch returns false.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Every exception, including a null collection before CAInit, becomes false with
                // nothing logged.
                return false;
            }
        }

        public override string GetSealInfo(string index)
        {
            AxEpH5ToolLib.AxEpH5Tool Ep = null;
            System.Windows.Forms.Form f = null;
            try
            {
                // The ActiveX control needs a host, so it is placed on an invisible Form and
                // initialized with BeginInit/EndInit before it is called.
                Ep = new AxEpH5ToolLib.AxEpH5Tool();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(Ep)).BeginInit();
                f.Controls.Add(Ep);
                ((System.ComponentModel.ISupportInitialize)(Ep)).EndInit();
                string qz = Ep.GetSealInfo(index);
                // Null and empty seal data both come back as "", and so does an exception, so
                // callers cannot tell an empty seal from a failure.
                if (string.IsNullOrEmpty(qz))
                {
                    return "";
                }
                else
                {
                    return qz;
                }
            }
            catch (System.Exception ex)
            {
                return "";
            }
            finally
            {
                if (f != null)
                {
                    // Disposing the form also disposes the controls in its Controls collection,
                    // which is why Ep gets no separate Dispose.
                    f.Dispose();
                }
                f = null;
            }

        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";

                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                // Same count rules as InitSignCer. 0 keeps the previous EncCer and returns false,
                // 1 picks the match silently, and anything else prompts. A null from the dialog
                // leaves EncCer null.
                int c = certX.Load();
                if (c == 0) { return false; }
                if (c == 1)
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
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">   证书类型，“1”：公安网 “2”：上报网 “3”：互联网，</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Short-circuit evaluation means the encryption certificate is loaded only after
                // the signing load succeeds. CertType, szSignCert and szEncCert are not read.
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
                ShowLog("ELNEDOR证书初始化异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return 0;
            }

        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The reload result is ignored. If InitSignCer fails, SignCer stays null, the
                // property access throws, and the catch logs and returns "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }

        }
        /// <summary>
        /// 获取证书名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns FriendlyName. Errors go through WriteLog at error level here, not
                // through ShowLog.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ELNEDOR证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
        }
        /// <summary>
        /// Returns the same value as GetCertUnitName with the same error handling, but it is not an
        /// override.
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
                WriteLog(CABase.LogLevel.Error, "ELNEDOR证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Passes the component's NotAfterSystemTime string through unparsed, so its format
                // is whatever the component produces.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR证书获取证书有效期异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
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
                // WhichDN is not read. The signing certificate's issuer is returned whatever is
                // requested.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR证书获取证书有效期异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The same Content property that the client script's SignCert reads.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">摘要算法  1：MD5算法；2：SHA1算法；3：SHA256算法；4：SHA384算法；5：SHA512算法；6：SHA1WithRSA；  7：SHA256WithRSA；8：SHA384WithRSA；9：SHA512WithRSA；</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not passed on, since PKCS1String receives only the text. On failure
                // the log entry includes the original data.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR签名异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace + "验签原文：" + strData
                     );
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">证书</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">  摘要算法  1：MD5算法；2：SHA1算法；3：SHA256算法；4：SHA384算法；5：SHA512算法；6：SHA1WithRSA；  7：SHA256WithRSA；8：SHA384WithRSA；9：SHA512WithRSA；</param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            try
            {
                // Recreated here so verification still works after CAClose or without CAInit.
                // Verifying needs only the Base64 certificate passed in, not the USB key.
                if (certX == null)
                {
                    certX = new CertificateCollectionX();
                }
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 maps to "1". Any non-zero result, or an exception such
                // as a bad Base64 certificate, gives "0".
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
                ShowLog("ELNEDOR验签异常：" + ex.Message + Environment.NewLine +
                    "ELNEDOR错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData +
                    "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs
                    );
                return "0";
            }
        }
        /// <summary>
        /// 服务器端验章
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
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
                // The mapping here is the reverse of DataVerify. A PKCS1Verify result of 0 returns
                // "0", any other result returns "1", and an exception also returns "1". Callers
                // must read this method's results with that mapping.
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }

            }
            catch (System.Exception ex)
            {
                ShowLog("ELNEDOR验签异常：" + ex.Message + Environment.NewLine +
                    "ELNEDOR错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate +
                    "验签签名证书公钥：" + Cer + "验签签名值：" + Ds
                    );
                return "1";
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // If the reload fails, EncCer stays null and the property access lands in the
                // catch, which returns "".
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine +
                    "ELNEDOR错误堆栈为：" + ex.StackTrace
                    );
                return "";
            }
        }
        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="strData">需要加密字符串</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn;

            // An existing file at strCertPath selects the software-certificate path. Any other
            // value, including null or a missing path, goes to the device path.
            if (File.Exists(strCertPath))//使用软证书加密
            {
                try
                {
                    ShowLog("ELNEDOR使用软证书加密");
                    string cer_key_sj = File.ReadAllText(strCertPath);
                    // Strips the PEM armor lines and every line break to leave bare Base64. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END
                    // CERTIFICATE-----" becomes "AAAABBBB". The separate "\r" and "\n" passes
                    // handle files that do not use CRLF.
                    cer_key_sj = cer_key_sj.Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "")
                        .Replace("\r\n", "");

                    cer_key_sj = cer_key_sj.Replace("\r", "");
                    cer_key_sj = cer_key_sj.Replace("\n", "");
                    // Uses the shared collection only to build the certificate. If CAInit has not
                    // run, it is null and the catch returns "".
                    CertificateX fileCer = certX.CreateCertificateBase64(cer_key_sj);

                    rtn = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("ELNEDOR证书公钥加密异常：" + ex.Message + Environment.NewLine +
                         "ELNEDOR错误堆栈为：" + ex.StackTrace
                             );
                    rtn = "";
                }
            }
            else//使用设备加密
            {
                try
                {
                    ShowLog("ELNEDOR使用CA锁加密");
                    // Reloads the encryption certificate on every call, which may open the
                    // selection dialog. If the load fails without throwing, an earlier cached
                    // EncCer is used; with none cached, the null access is caught.
                    InitEncCer();
                    rtn = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("ELNEDOR读Key加密异常：" + ex.Message + Environment.NewLine +
                         "ELNEDOR错误堆栈为：" + ex.StackTrace
                             );
                    rtn = "";
                }
            }

            // Both paths return "" on any error, so an empty result means encryption failed.
            return rtn;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Reloads on every call like the device encryption path; the private key for
                // decryption stays on the device.
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("ELNEDOR数据解密异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
        }

        /// <summary>
        /// 客户端js脚本生成
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string Issuer = GetIssuer();
            // The license key from the ELNEDORLicenseKey setting, or the literal below when it is
            // missing or empty. It is embedded in single quotes inside QianZhangInfo.
            string Lic = ConfigurationManager.AppSettings["ELNEDORLicenseKey"];
            if (string.IsNullOrEmpty(Lic))
            {
                Lic = "LICENSE_KEY_PLACEHOLDER";
            }
            // SignCer and EncCer are page globals filled by InitClientCert. The getters below read
            // them, so InitClientCert must run first; otherwise they throw and report through
            // ThrowEx.
            sb.AppendLine("var nowState = 0; ");
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // Turns each group of four Base64 characters into up to three character codes. For
            // example, "QQ==" gives enc1=16, enc2=16, enc3=64 and enc4=64, so
            // chr1=(16<<2)|(16>>4)=65, "A", and the index 64 of '=' suppresses chr2 and chr3. It
            // returns '' when the length is not a multiple of 4 or when a character falls outside
            // the alphabet.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Client copies of InitSignCer and InitEncCer, with the same filters and provider
            // module. Here a Load result of 1 takes the first certificate, and every other value,
            // 0 included, opens the dialog. A null selection skips the Quiet setting.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Relies on $$, ThrowEx and EpCaObj already existing on the page. The ids it looks up
            // come from the EpClientObj markup.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter copies its result into a page element whose id is the literal "[PID]"
            // text plus a suffix, then returns it. Any exception, such as a null SignCer, goes to
            // ThrowEx with a message.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device number through DeviceAx with index 0, as GetDeviceNum does on the
            // server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads CertSubjectKeyID from EncCer, the same property GetCertSKID returns on the
            // server.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // xh is not read. ReadImgData runs only when the key is neither empty nor the string
            // 'null'. Otherwise rtn, hoisted by var, stays undefined, and that is what gets
            // written to the element and returned.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + Lic + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature, or when no certificate can be
            // built. It returns true only when PKCS1Verify gives 0, the same rule DataVerify uses.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt reload the encryption certificate on each call, like the server
            // methods. Decrypt returns '' for empty input without touching the device.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // CheckPin passes the same arguments to the element with id iWebOA that the server
            // CheckUserPin passes to its hosted control.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Returns the signing certificate's issuer, the same value GetCertDN returns on the
            // server.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }
        /// <summary>
        /// 客户端dll文件生成
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The ids here are the names the script looks up with $$. EpAx is the object
            // QianZhangInfo reads from, and the zero size keeps all three invisible.
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this path emits no script at all.
            return new StringBuilder();
        }
        /// <summary>
        /// 定义客户端上助手插件名字
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            /*2:签名证书,3:加密证书*/
            return "2";
        }
        /// <summary>
        /// CA-USB设备登陆
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit doc = null;
            System.Windows.Forms.Form f = null;
            try
            {
                // Same hidden-form hosting pattern as GetSealInfo, needed before the ActiveX
                // method can be called.
                doc = new AxIWEBOALib.AxDocEdit();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(doc)).BeginInit();
                f.Controls.Add(doc);
                ((System.ComponentModel.ISupportInitialize)(doc)).EndInit();
                // Both branches return the control's result unchanged. An exception returns 2,
                // which callers cannot tell apart from the control itself returning 2.
                int msg = doc.CheckUserPin(100, strPwd, "");
                if (msg == 1)
                {
                    return 1;
                }
                else
                {
                    return msg;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ELNEDOR驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return 2;
            }
            finally
            {
                if (f != null)
                {
                    // Unlike GetSealInfo, the form is closed and the control disposed as two
                    // separate steps.
                    f.Close();
                }
                if (doc != null)
                {
                    doc.Dispose();
                }

            }
        }
        /// <summary>
        /// CA-USB获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new component object on each call and asks for device 0.
                CertXClass o = new CertXClass();
                return o.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ELNEDOR驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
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
                // lic is not read, so this behaves exactly like GetDeviceNum.
                CertXClass o = new CertXClass();
                return o.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ELNEDOR驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
            finally
            {
            }
        }
        public override string GetDevCompany()
        {
            try
            {
                CertXClass o = new CertXClass();
                // Same pattern as GetDeviceNum, asking device 0 for its manufacturer.
                return o.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "ELNEDOR驱动获取介质厂商异常：" + ex.Message + Environment.NewLine +
                     "ELNEDOR错误堆栈为：" + ex.StackTrace
                     );
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// 设备类型为CAUSB驱动固定为1
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// 检测证书链，用来过滤Win10系统不可用的证书
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
               // Returns "1" on every call; no certificate chain is examined here.
               return "1";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }
        /// <summary>
        /// 是否要进行测试
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 解析证书信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, holding three fixed Base64 values for original
            // data, certificate and signature value. Nothing is read from the device.
            Dictionary<string, string> rtn = new Dictionary<string, string>();
           rtn.Add("数据原文", "MQ==");
            rtn.Add("数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==");
            rtn.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=");       
            return rtn;
        }
        /// <summary>
        /// 提供SKID
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            // Reloads on every call. If the load fails, an earlier cached EncCer is still
            // returned, and "" comes back only when EncCer is null.
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
        #endregion

        /// <summary>
        /// Two empty strings; GetProgID hands out this same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
    }


}
