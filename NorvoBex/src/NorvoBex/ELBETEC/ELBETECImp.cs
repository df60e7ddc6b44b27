/*
 * Wraps one CA middleware, reached through the EpCertToolLib certificate collection, behind the
 * CommonCA contract: it picks a signing and an encryption certificate from the collection and
 * signs, verifies, encrypts and decrypts with them. CAInit must run first because it creates the
 * collection that every certificate call goes through. CertInit or the lazy checks in the getters
 * then fill SignCer and EncCer. The class also builds browser script and object tags that repeat
 * the same selection and crypto steps on the client side. PIN checks and seal images go through
 * ActiveX controls hosted on hidden WinForms forms.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace NorvoBex.ELBETEC
{
    /// <summary>
    /// Keeps one collection object and the two certificates chosen from it as instance state, so
    /// every call on the same instance shares one selection until CAClose clears it.
    /// </summary>
    class ELBETECImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this two-element array itself, so a caller that changes its entries
        /// changes what later calls return.
        /// </summary>
        string[] ProgIDS = new string[] { "","" };
        /// <summary>
        /// Set by InitSignCer; SignData, the getters and the serial/name/validity lookups all read
        /// it.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Set by InitEncCer; GetCertEncrypt, GetDecryptSK and the key-based branch of GetEncryptSK
        /// read it.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer;

        /// <summary>
        /// Shared by both Init methods, which overwrite its key-usage filter before each Load, so
        /// the filter left on it depends on which Init ran last.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        

        public override int CAType()
        {
            return 407;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Only failure path of initialisation is the collection constructor throwing, in
                // which case 0 is returned and certX stays null.
                certX = new EpCertToolLib.CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 关闭驱动 
        /// </summary>
        public override void CAClose()
        {
            // Dropping all three references means the next certificate call needs CAInit again;
            // DataVerify is the one method that recreates certX itself.
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        public override string GetIssuer()
        {
            // The configuration value, when present, fully replaces the built-in list below; there
            // is no merging.
            string issuer = System.Configuration.ConfigurationManager.AppSettings["EPHTCAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                // Pipe-separated issuer DNs; the list repeats its entries with spaces around '='
                // as well as without, so a string comparison against either rendering of the same
                // DN can find a match.
                issuer = "C=CN, S=江苏省, L=南京市, O=江苏省电子商务证书认证中心有限责任公司, OU=JSCA, CN=JSCA_CA|C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN, O=SCCA, OU=SCCA, CN=SCCA|C = CN, S = 江苏省, L = 南京市, O = 江苏省电子商务证书认证中心有限责任公司, OU = JSCA, CN = JSCA_CA|C = CN, O = CFCA OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA Operation CA2|C = CN, O = BJCA, OU = BJCA, CN = Beijing SM2 CA|C = CN, O = SCCA, OU = SCCA, CN = SCCA|C=CN, S=江苏省, L=南京市, O=江苏省国信CA, OU=安全委员会, CN=GXCA_RSA";
            }
            return issuer;
        }

        public bool InitSignCer()
        {
            try
            {
                // Filter value 32 is used for the signing certificate and 16 in InitEncCer for the
                // encryption one; it must be set before Load because Load reads the filter.
                this.certX.CF_KeyUsage = 32;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;

                // Load returns how many certificates passed the filter: 0 gives false, 1 takes
                // that certificate without asking, and 2 or more opens the selection dialog, so a
                // user with several matching certificates is prompted on each call.
                int iLen = this.certX.Load();
                if (iLen == 0)
                {
                    return false;
                }
                else if (iLen == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    return true;
                }
                else
                {
                    // Whatever the dialog returns is stored and true is returned, so a cancelled
                    // dialog could still report success; callers that use SignCer afterwards rely
                    // on their own catch blocks.
                    this.SignCer = this.certX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool InitEncCer()
        {
            try
            {
                // Same flow as InitSignCer but with the encryption filter, and it leaves that
                // filter on the shared collection.
                this.certX.CF_KeyUsage = 16;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;

                int iLen = this.certX.Load();
                if (iLen == 0)
                {
                    return false;
                }
                else if (iLen == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    return true;
                }
                else
                {
                    this.EncCer = this.certX.SelectCertificateDialog();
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
                // Short-circuit order means the encryption certificate is only loaded after a
                // signing certificate was found; CertType and both certificate strings passed in
                // are not consulted.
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
                ShowLog("EPHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy fill: if no signing certificate was chosen yet it is loaded now; if that
                // fails SignCer stays null, the property access throws, and the catch below turns
                // it into an empty string.
                if(this.SignCer == null)
                {
                   InitSignCer();
                }
                return this.SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return this.SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the expiry time as the library's string; the same value is what the
                // client script's CertYouXiaoQi reads.
                return this.SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                // Whatever WhichDN holds, the issuer DN of the signing certificate is returned.
                return this.SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (this.SignCer == null)
                {
                    InitSignCer();
                }
                return this.SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Unlike the getters, signing always reloads the certificate first, so a
                // multi-certificate store shows the selection dialog on every signature; the
                // result is the library's PKCS#1 signature string, or "" on any error.
                this.InitSignCer();
                return this.SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA签名异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification only needs the collection as a factory for a certificate object, so
                // it recreates certX if CAInit was never called or CAClose cleared it.
                if (this.certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionX();
                }
                // The certificate comes from the caller's Base64 text, not from the local store,
                // so verification works without a key device.
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The boxed result is compared by its text form, so both a numeric 0 and a string
                // "0" count as success; for example a result of 0 gives "1", and a result of -1
                // gives "0".
                if (((object)verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0")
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
                ShowLog("EPHTCA验签异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData+ "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Server-side verification is not performed by this implementation; every call reports
            // "0".
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (this.EncCer == null)
                {
                    InitEncCer();
                }
                return this.EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {    
            string rtnvalue;
            // An existing file at strCertPath selects encryption with a certificate file; any
            // other path, including null or empty, falls through to the certificate on the device.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {

                    ShowLog("\tEPHTCA使用软证书加密");
                    // Strips PEM armour and line breaks so only Base64 is left; for example
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END CERTIFICATE-----"
                    // becomes "MIIBAA==". Removing "\r\n" first and then single "\r" and "\n"
                    // covers Windows, Unix and old Mac line endings.
                    String sFileText = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    sFileText = sFileText.Replace("\r", "");
                    sFileText = sFileText.Replace("\n", "");


                    // Uses certX directly, so CAInit must have run on this instance before the
                    // file branch is used.
                    EpCertToolLib.CertificateX fileCer = this.certX.CreateCertificateBase64(sFileText);
                    rtnvalue = fileCer.PublicEncrypt(strData);
                    return rtnvalue;
                }
                catch (Exception e)
                {
                    ShowLog("EPHTCA证书公钥加密异常：" + e.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + e.StackTrace);
                    rtnvalue = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tEPHTCA使用CA锁加密");
                    // Reloads the encryption certificate before each encryption, as SignData does
                    // for signing.
                    this.InitEncCer();
                    rtnvalue = this.EncCer.PublicEncrypt(strData);
                    return rtnvalue;
                }
                catch (Exception e)
                {
                    ShowLog("EPHTCA读Key加密异常：" + e.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + e.StackTrace);
                    rtnvalue = "";
                }
            }
            return rtnvalue;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption needs the private key, so it always goes through the device's
                // encryption certificate; failure returns "" and logs the error.
                this.InitEncCer();
                return this.EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("EPHTCA数据解密异常：" + ex.Message + Environment.NewLine + "EPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /**
         * 获取页面内嵌驱动
         */
        public override StringBuilder EpClientJS()
        {
            StringBuilder strBuff = new StringBuilder();
            // The licence passed to the seal control's ReadImgData comes from configuration,
            // falling back to a built-in literal.
            string license = System.Configuration.ConfigurationManager.AppSettings["EPHTCALicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                license = "|LICENSE_KEY_PLACEHOLDER";
            }

            // The script keeps its own SignCer and EncCer globals in the page; the server-side
            // fields above are not shared with it.
            strBuff.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Mirrors InitSignCer, except that any count other than 1, including 0, opens the
            // selection dialog instead of returning false.
            strBuff.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strBuff.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            strBuff.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The getters write their result into page inputs whose ids contain the literal [PID]
            // token as written here, then return the value too.
            strBuff.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Concatenates the licence into a single-quoted script literal, so a licence
            // containing a quote would break the generated script; an empty seal result is
            // replaced by an error text instead of "".
            strBuff.AppendLine("EpCaObj.prototype.QianZhangInfo = function(xh) { try { var rtn = $$('EpH5Tool').ReadImgData(0, '" + license + "'); if (rtn == '') { rtn = '签章报错'; } $$('EpCa1_QZ').value = rtn; return rtn; } catch (ex) { ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Empty certificate or signature returns false early; otherwise it uses the same
            // "result equals 0" rule as the server's DataVerify.
            strBuff.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            strBuff.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            strBuff.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
            strBuff.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            strBuff.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return strBuff;
        }

        /**
        * 获取客户端驱动对象
        */
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuff = new StringBuilder();

            // Each object tag's id must match a name that the generated script looks up with $$(),
            // such as CertificateCollectionX, DeviceAx and EpH5Tool.
            strBuff.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            strBuff.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            strBuff.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='EpAx' ></object>");
            strBuff.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            strBuff.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpH5Tool'></object>");
            return strBuff;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /**
         * 获取驱动名称
         */
        public override string EpClientAxdName()
        {
            return "";
        }

        /**
         * 获取证书类型
         */
        public override string ZhengShuType()
        {
            // Fixed value "2"; GetCerType below returns a different fixed value, 1.
            return "2";
        }

        #region  密码验证

        /// <summary>
        /// The PIN check runs through an ActiveX control, which needs a host container, so a hidden
        /// form is created just for this call.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axt = null;
            System.Windows.Forms.Form frm = null;
            try
            {
                // BeginInit and EndInit around adding the control to the form let the ActiveX
                // control be created before CheckUserPin is called.
                axt = new AxIWEBOALib.AxDocEdit();
                frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axt)).BeginInit();
                frm.Controls.Add(axt);
                ((System.ComponentModel.ISupportInitialize)(axt)).EndInit();

                // Tries type code 36 first; 1 returns 1, 0 falls back to code 28 and returns that
                // result, and any other value is returned as is, so for example a -1 from the
                // first call reaches the caller unchanged.
                int s = axt.CheckUserPin(36, strPwd, "");
                if (s == 1)
                {
                    return 1;
                }
                else if (s == 0)
                {
                    return axt.CheckUserPin(28, strPwd, "");
                }
                else
                {
                    return s;
                }
            }
            catch (Exception ex)
            {
                // 2 is the result when the control cannot be created or the call throws, so
                // callers can tell it apart from the control's own 0 and 1.
                return 2;
            }
            finally
            {
                // Closing the form and disposing the control on every path releases the ActiveX
                // instance even when CheckUserPin threw.
                if (frm != null)
                {
                    frm.Close();
                }
                if (axt != null)
                {
                    axt.Dispose();
                }
            }
        }
        #endregion


        #region KEY

        /// <summary>
        /// 获取证书设备唯一序列号
        /// </summary>
        /// <returns> DeviceID </returns>


        public override string GetDeviceNum()
        {
            try
            {
                HSICCERTXLib.CertX c = new HSICCERTXLib.CertX();
                // Index 0 selects the device to read; unlike the other getters, errors are logged
                // and then rethrown, so callers must catch them.
                return c.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }
        public override int GetCerType()
        {
            return 1;
        }
        #endregion

        public override Dictionary<string, string>  T_SignInfo()
        {
            // Returns a fixed Base64 triple, keyed as original data, signing certificate and
            // signature value, which lines up with the strOrgData, strCer and StrDs arguments of
            // DataVerify.
            Dictionary<string, string> res = new Dictionary<string, string>() {
                                { "数据原文","MQ==" },
                                { "数据公钥","MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==" },
                                { "数据签名值","MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q=="}
            };

            return res;
        }

        /// <summary>
        /// 获取签章
        /// </summary>
        /// <param name="sealinfoext">扩展信息</param>
        /// <returns></returns>
        public override string GetSealInfo(string sealinfoext)
        {
            // Uses the built-in licence literal directly and does not read the EPHTCALicenseKey
            // setting that EpClientJS reads; sealinfoext is not consulted either.
            string license = "|LICENSE_KEY_PLACEHOLDER";
            string iSignatureIndex = "0";       
         
                string strSealInfo = "";
                AxEpH5ToolLib.AxEpH5Tool axt = null;
                System.Windows.Forms.Form frm = null;
                try
                {
                    axt = new AxEpH5ToolLib.AxEpH5Tool();
                    frm = new System.Windows.Forms.Form();
                    ((System.ComponentModel.ISupportInitialize)(axt)).BeginInit();
                    frm.Controls.Add(axt);
                    ((System.ComponentModel.ISupportInitialize)(axt)).EndInit();

                    // Index 0 requests the first seal; an empty or null image string is normalised
                    // to "".
                    string imgString = axt.ReadImgData(Convert.ToInt32(iSignatureIndex), license);
                    if (string.IsNullOrEmpty(imgString))
                    {
                        return "";
                    }
                    else
                    {
                        return imgString;
                    }
                }
                catch (Exception e)
                {
                    ComFunction.ShowLog("ex：" + e.ToString());
                    return "";
                }
                finally
                {
                    // Only the form is disposed here; disposing a WinForms form also disposes the
                    // controls in its Controls collection, which covers the hosted seal control.
                    if (frm != null)
                    {
                        frm.Dispose();
                    }
                    frm = null;
                }
           
          

        }

        /// <summary>
        /// 是否需要验证证书链
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Fixed false, so this implementation never asks for certificate-chain checking.
            return false;
        }
    }
}
