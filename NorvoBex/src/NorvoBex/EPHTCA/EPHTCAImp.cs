/*
 * Builds a certificate provider on the EpCertToolLib certificate collection. CAInit creates the
 * collection. InitSignCer and InitEncCer reload it with a key-usage filter and keep the chosen
 * signing and encryption certificates in fields. The getters, signing, encryption and decryption
 * methods read those fields and load them on demand. Verification builds its certificate from the
 * Base64 text it receives, while another group of methods emits HTML object tags and a page script
 * that repeat the same load-and-select steps in the browser. CAClose drops all three shared
 * objects, so CAInit must run again before the certificate methods work.
 */
using AxEpH5ToolLib;
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Configuration;

namespace NorvoBex.EPHTCA
{
    class EPHTCAImp : NorvoBex.CommonCA
    {
        /// <summary>
        /// Both entries are empty strings. GetProgID returns this same array object, so a caller
        /// that writes into it changes what later calls return.
        /// </summary>
        string[] ProgIDS = new string[]
        {
            "",//JS 在驱动安装时安装的控件对象
            ""
        };

        #region 签名会话处理
        /// <summary>
        /// Signing certificate chosen by InitSignCer. It is null until that succeeds and again
        /// after CAClose. The getters call InitSignCer only while it is null, so once set it is
        /// reused.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Encryption certificate filled by InitEncCer. GetCertEncrypt, GetEncryptSK and
        /// GetDecryptSK read it.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// The one collection that both Init methods reconfigure and reload. Only CAInit and
        /// DataVerify create it, so it must exist before InitSignCer, InitEncCer or the file branch
        /// of GetEncryptSK run.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 256;
        }
        /// <summary>
        /// CA会话初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>1 成功 0 失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Only the collection is created here. No certificate is loaded until InitSignCer
                // or InitEncCer runs, so a return of 1 does not mean a certificate is present.
                certX = new EpCertToolLib.CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取驱动的JS ProgIDS
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        /// <summary>
        /// CA资源关闭
        /// </summary>
        public override void CAClose()
        {
            // After this, InitSignCer and InitEncCer meet a null collection, catch the exception
            // and return false until CAInit runs again. DataVerify recreates the collection on its
            // own.
            this.certX = null;
            this.SignCer = null;
            this.EncCer = null;
        }
        /// <summary>
        /// 获取签名证书颁发者 
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The EPHTCAIssuer setting wins when present. A missing or empty setting falls back to
            // the built-in list below.
            string issuer = ConfigurationManager.AppSettings["EPHTCAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                // Issuer names are joined by '|'. Several names appear twice, once written as
                // 'C=CN, O=…' and once with spaces around each '=', so the list holds both
                // spellings.
                issuer = "C=CN, S=江苏省, L=南京市, O=江苏省电子商务证书认证中心有限责任公司, OU=JSCA, CN=JSCA_CA|C=CN, O=CFCA OCA1" +
        "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31" +
        "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31" +
        "|C=CN, O=CFCA SM2 OCA1" +
        "|C=CN, O=CFCA Operation CA2" +
        "|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA" +
        "|C=CN, O=SCCA, OU=SCCA, CN=SCCA" +
        "|C = CN, S = 江苏省, L = 南京市, O = 江苏省电子商务证书认证中心有限责任公司, OU = JSCA, CN = JSCA_CA" +
        "|C = CN, O = CFCA OCA1" +
        "|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31" +
        "|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31" +
        "|C = CN, O = CFCA SM2 OCA1" +
        "|C = CN, O = CFCA Operation CA2" +
        "|C = CN, O = BJCA, OU = BJCA, CN = Beijing SM2 CA" +
        "|C = CN, O = SCCA, OU = SCCA, CN = SCCA" +
        "|C=CN, S=江苏省, L=南京市, O=江苏省国信CA, OU=安全委员会, CN=GXCA_RSA";
            }
            return issuer;
        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // Sets the filter to 32 before Load. InitEncCer sets 16 on the same collection, so
                // whichever method ran last decides what the collection holds.
                this.certX.CF_KeyUsage = 32;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;
                // The Load result picks the path. 0 returns false and leaves SignCer unchanged.
                // Exactly 1 takes index 0 without asking. Any other value, say 3, shows the
                // selection dialog, stores its result and reports success.
                int loadResult = this.certX.Load();
                if (loadResult == 0)
                {
                    return false;
                }
                if (loadResult == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    return true;
                }
                this.SignCer = this.certX.SelectCertificateDialog();
                return true;
            }
            catch (Exception)
            {
                return false;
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
                // Same steps as InitSignCer, but with filter 16 and the result stored in EncCer.
                // It reloads the shared collection, replacing what InitSignCer loaded there, but
                // it does not touch SignCer.
                this.certX.CF_KeyUsage = 16;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;
                int loadResult = this.certX.Load();
                if (loadResult == 0)
                {
                    return false;
                }
                if (loadResult == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    return true;
                }
                this.EncCer = this.certX.SelectCertificateDialog();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // && short-circuits. If the signing certificate cannot be loaded, the encryption
                // one is not tried and 0 is returned, so both must succeed for 1. Each call
                // reloads the collection and may prompt twice.
                if (this.InitSignCer() && this.InitEncCer())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. The result of InitSignCer is not checked, so if it fails with SignCer
                // still null, the property read below throws. The catch then logs and returns an
                // empty string.
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return this.SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取签名证书的单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                // Same lazy load and empty-string fallback as GetCertSN, here returning
                // FriendlyName.
                return this.SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                // The expiry is returned as the text NotAfterSystemTime holds, unchanged.
                return this.SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书DN值
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                // Returns the Issuer of the signing certificate, with the same lazy load and '' on
                // failure.
                return this.SignCer.Issuer;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                // Base64 content of the signing certificate. The page script's SignCert reads the
                // same property.
                return this.SignCer.Content;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">待签名的数据或文本(被签名的数据内容数据格式必须为Hex或Base64编码格式的字符串)</param>
        /// <param name="nDigest">数据信息摘要算法(CABase.CAConstant.DATADIGEST算法)</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest )
        {
            try
            {
                // Unlike the getters, this reloads on every call, so Load, and possibly the
                // dialog, runs each time. If the reload returns false while an earlier SignCer is
                // still set, that earlier certificate signs.
                this.InitSignCer();
                return this.SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                // On failure the log also records the input text, and an empty string is returned.
                this.ShowLog("EPHTCA签名异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">被签名的数据原文</param>
        /// <param name="strCer">签名证书公钥,证书的格式必须为Base64编码</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">数据信息摘要算法(0不验证，223:SHA1RSA，224:SHA256RSA，225:SHA384RSA，226:SHA512RSA，227:MD2RSA，228:MD5RSA，229:GOST3411，230:SM3)</param>
        /// <param name="strAddress">证书服务器地址 opCenter返回为 “” 优证版返回证书服务地址</param>
        /// <param name="intPort">证书服务器端口 opCenter返回为 “0” 优证版返回服务端口</param>
        /// <param name="intSerVerify">服务验证模式(0:不验证 1:验证) opCenter返回为 “0” 优证版返回 “1”</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, Int16 intSerVerify)
        {
            try
            {
                // Verification uses the collection only to build a certificate, so it is created
                // here when CAInit has not run or CAClose cleared it. This lets DataVerify work on
                // its own.
                if (this.certX == null)
                {
                    this.certX = new EpCertToolLib.CertificateCollectionX();
                }
                // The certificate checked against is built from the caller's Base64 text, not
                // taken from SignCer.
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 means the signature matched and maps to "1". Any other
                // value, or an exception, gives "0". For example, a result of 0 becomes "0"
                // through ToString and matches.
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA验签异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 服务器验证签名
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always "0"; no server check is made here.
            return "0";
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of EncCer, with '' when it cannot be read.
                if (this.EncCer == null)
                {
                    this.InitEncCer();
                }
                return this.EncCer.Content;
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">待加密数据(加密数据为原文BASE64编码后的字符串)</param>
        /// <param name="strCertPath">加密证书Base64公钥</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string szEncryptB16;
            // The second argument is tried as a file path first. If a file exists there, its
            // certificate encrypts; otherwise the encryption certificate on the key is loaded.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    this.ShowLog("\tEPHTCA使用软证书加密");
                    // Strips the PEM BEGIN and END markers and every CR and LF, in any
                    // combination, leaving only the Base64 body. For example, a file holding a
                    // BEGIN line, two body lines and an END line becomes the two body lines joined
                    // into one string.
                    string szCertEnc = System.IO.File.ReadAllText(strCertPath)
                    .Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "")
                    .Replace("\r\n", "");
                    szCertEnc = szCertEnc.Replace("\r", "");
                    szCertEnc = szCertEnc.Replace("\n", "");
                    // Uses certX without creating it, so CAInit must have run. Otherwise the
                    // exception is logged and the result is empty.
                    EpCertToolLib.CertificateX fileCer = this.certX.CreateCertificateBase64(szCertEnc);
                    szEncryptB16 = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    this.ShowLog("EPHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                    szEncryptB16 = "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("\tEPHTCA使用CA锁加密");
                    // Reloads the encryption certificate on every call, as GetDecryptSK does, so
                    // the dialog may appear each time.
                    this.InitEncCer();
                    szEncryptB16 = this.EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    this.ShowLog("EPHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                    szEncryptB16 = "";
                }
            }
            // Either branch leaves an empty string here on failure.
            return szEncryptB16;
        }
        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData">解密数据(解密数据为BASE64编码密文)</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption uses the private key on the device, so the key's encryption
                // certificate is always reloaded. A certificate file is never used on this path.
                this.InitEncCer();
                return this.EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                this.ShowLog("EPHTCA数据解密异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region JS部分
        /// <summary>
        /// JS部分
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strBuilder = new StringBuilder();
            // 授权许可证书
            string license = ConfigurationManager.AppSettings["EPHTCALicenseKey"];
            // Falls back to a built-in value when EPHTCALicenseKey is missing or empty. The value
            // is placed inside a single-quoted script string, so it must not contain a single
            // quote or a line break.
            if (string.IsNullOrEmpty(license))
            {
                license = "LICENSE_KEY_PLACEHOLDER_1*" +
                               "LICENSE_KEY_PLACEHOLDER_2*";
            }
            // Page-level variables shared by the generated functions. SignCer and EncCer stay null
            // until InitClientCert, Encrypt or Decrypt fills them.
            strBuilder.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");

            // Script versions of InitSignCer and InitEncCer, using the same filters 32 and 16.
            // Unlike the C# methods, any Load result other than 1, including 0, opens the
            // selection dialog, and a failure is raised through ThrowEx rather than returned.
            strBuilder.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strBuilder.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // InitClientCert must run before the getters below, which read SignCer and EncCer
            // directly and throw if those are still null.
            strBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter reads one certificate property, writes it into the element whose id is
            // the suffix after [PID], and returns it. The [PID] token is emitted here as literal
            // text.
            strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // CertSubjectKeyID reads EncCer, while the validity date in CertYouXiaoQi and the
            // issuer in Bfjg read SignCer.
            strBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Registers the license with EpAx only when it is neither empty nor the text 'null'.
            // It then reads the seal from EpAx and falls back to EpAxHT when that read returns an
            // empty string.
            strBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + license + "';if(licensekey!='null' && licensekey!='') $$('EpAx').XSAddAboutLicense(licensekey); var rtn = $$('EpAx').ReadSealInfo(); if(rtn =='') { rtn =$$('EpAxHT').Alvorio_GetStampInfoExt(); } $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false without calling the control when the certificate or signature is
            // empty, or when no certificate could be built. Otherwise it returns true only for a
            // verify result of 0, the same rule DataVerify applies.
            strBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt reload EncCer before each use, matching GetEncryptSK and
            // GetDecryptSK. Decrypt returns '' for empty input without touching the key.
            strBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            strBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // The page-side PIN check uses mode 28 only, whereas the C# CheckUserPin tries 36
            // first.
            strBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            strBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return strBuilder;
        }
        /// <summary>
        /// 对象定义
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuilder = new StringBuilder();
            // Each control gets zero size and an id. CertificateCollectionX, DeviceAx, EpAx and
            // EpAxHT are the ids the EpClientJS script looks up through $$.
            strBuilder.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            strBuilder.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            strBuilder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='EpAx' ></object>");
            strBuilder.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            return strBuilder;
        }
        /// <summary>
        /// 生成JS对象模型
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuilder = new StringBuilder();


            // Returns an empty builder, so no extra script model is produced for this provider.
            return strBuilder;
        }

        /// <summary>
        /// 获取AXDName
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// 获取UEKEY类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 校验密码
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>返回值 校验状态(1：校验成功，0：校验失败)</returns>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form docFishForm = null;
            try
            {
                // The ActiveX control needs a parent window, so it is added to a Form that is
                // never shown. The Add call sits between BeginInit and EndInit.
                axDocEdit = new AxIWEBOALib.AxDocEdit();//创建控件
                docFishForm = new Form();//表单
                axDocEdit.BeginInit();

                docFishForm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Two-step check. Mode 36 runs first: a result of 1 returns 1, a result of 0
                // retries with mode 28 and returns that result as is, and any other code passes
                // through. For example, 0 then 1 gives 1, and 0 then 0 gives 0.
                int iResult = axDocEdit.CheckUserPin(36, strPwd, "");
                if (iResult == 1)
                {
                    return 1;
                }
                else if (iResult == 0)
                {
                    return axDocEdit.CheckUserPin(28, strPwd, "");
                }
                else
                {
                    return iResult;
                }
            }
            catch (Exception)
            {
                // 2 marks an exception, apart from the 1 and 0 results of the check.
                return 2;
            }
            finally
            {
                // Runs on every path, including the early returns. The form is closed and the
                // control disposed.
                if (docFishForm != null)
                {
                    docFishForm.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取硬件介质的序列号
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates the device object directly, without a hosting form, calls
                // Alvorio_GetDevSN with 0 and converts the result with ToString.
                HSICCERTXLib.CertXClass dev = new HSICCERTXLib.CertXClass();
                return dev.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                // Logs and then rethrows, so unlike the other getters the caller receives the
                // exception instead of an empty string.
                this.WriteLog(CABase.LogLevel.Error, "JSSNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }


        /// <summary>
        /// 获取证书类型  1：表示硬证书;2:表示手机证书      
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获得用于输出到书签的全部信息，用于在线检验
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed content: the same three Base64 strings under the original-data, public-key and
            // signature-value keys on every call. Nothing is read from the key or the
            // configuration.
            Dictionary<string, string> Infos = new Dictionary<string, string>();
            Infos.Add("数据原文", "MQ==");
            Infos.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            Infos.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return Infos;
        }

        /// <summary>
        /// 获取商用版印章信息
        /// </summary>
        /// <param name="sealinfoext"></param>
        /// <returns></returns>
        public override string GetSealInfo(string sealinfoext)
        {
            // Fixed text passed as the second argument of ReadImgData, together with seal type
            // "0", which is converted to the integer 0.
            string szIWP =
              "|SEAL_LICENSE_PLACEHOLDER";
            string szSealType = "0";
            AxEpH5ToolLib.AxEpH5Tool Eptool;
            Form form_Ep = null;
            try
            {
                // As in CheckUserPin, the control is added to a hidden Form between BeginInit and
                // EndInit before ReadImgData is called.
                Eptool = new AxEpH5ToolLib.AxEpH5Tool();
                form_Ep = new Form();
                Eptool.BeginInit();
                form_Ep.Controls.Add(Eptool);
                Eptool.EndInit();

                string result = Eptool.ReadImgData(Convert.ToInt32(szSealType), szIWP);
                // Null and empty results both come back as '', and so do exceptions, so callers
                // never receive null.
                if (string.IsNullOrEmpty(result))
                {
                    return "";
                }
                return result;
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                // The form is disposed on every path, including the early returns.
                if (form_Ep != null)
                {
                    form_Ep.Dispose();
                }
                form_Ep = null;
            }
        }

        /// <summary>
        /// 是否需要root验证
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Always false for this provider.
            return false;
        }
    }
}
