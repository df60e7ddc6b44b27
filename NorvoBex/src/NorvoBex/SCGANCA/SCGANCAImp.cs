/*
 * Connects a USB-key certificate driver, reached through PTALib COM interop, to the CommonCA
 * interface. It finds the key's certificates for a fixed list of issuer DNs, picks a signing and
 * an encryption certificate by KeyUsage bits, and signs, verifies, encrypts and decrypts with
 * them. CertFilter creates the driver object iTrusPTA and refills the shared m_certs list;
 * SignCertInit and EncCertInit then choose certSigner and certEncer from that list, and most
 * getters rerun them on every call. Most methods log failures through WriteLog and return "",
 * false, 0 or 2 rather than throw. Other methods emit browser-side JavaScript and HTML that repeat
 * the selection on the client.
 */
using System;
using System.Text;

namespace NorvoBex.SCGANCA
{
    class SCGANCAImp :CommonCA
    {
        /// <summary>
        /// Created only inside CertFilter; DataVerify and GetDecryptSK create it on demand when it
        /// is null, and CAClose sets it back to null.
        /// </summary>
        private PTALib.iTrusPTAExtClass iTrusPTA;     //调用驱动的对象
        /// <summary>
        /// Taken from iTrusPTA.Filter in CertFilter; filterCerts sets its Issuer before each read
        /// of iTrusPTA.MyCertificates.
        /// </summary>
        private PTALib.CertFilterClass certFilter;
        /// <summary>
        /// Scratch holder for each MyCertificates collection that filterCerts walks; it is replaced
        /// on every issuer pass.
        /// </summary>
        private PTALib.CertificatesClass icerts;
        /// <summary>
        /// Stays null until SignCertInit finds exactly one certificate with KeyUsage bit 128;
        /// SignData reuses whatever value it holds without rescanning.
        /// </summary>
        private PTALib.ICertificate certSigner;          //签名证书
        /// <summary>
        /// Stays null until EncCertInit picks exactly one certificate; GetCertEncrypt and
        /// GetEncryptSK read it right after calling EncCertInit.
        /// </summary>
        private PTALib.ICertificate certEncer;           //加密证书
        /// <summary>
        /// Set by CAInit; the certificate methods here work through iTrusPTA instead.
        /// </summary>
        private PTALib.iTrusPTAClass iTrusPTAObj;

        /// <summary>
        /// CA类别，注意，这里需要一致！！！
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 167;
        }

        /// <summary>
        /// 取对应CA的ProgId，适用于ActiveX接口，若没有，请直接返回空字符串""
        /// </summary>
        /// <returns></returns>
        public override String[] GetProgID()
        {
            // The field array itself is returned, so a caller that changes an element changes what
            // later calls see.
            return ProgIDS;
        }

        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType">类别</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Only creation of the COM object is tested; any exception it raises is logged and
                // reported as 0.
                iTrusPTAObj = new PTALib.iTrusPTAClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// m_certs is replaced with an empty list, so a later CAInit can reuse this instance.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            certFilter = null;
            icerts = null;
            certSigner = null;
            certEncer = null;
            m_certs = new System.Collections.ArrayList();
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // Returns 1 for any arguments; certificates are found later, when the getters call
                // SignCertInit or EncCertInit.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Builds a new driver object on every call and refills m_certs with the certificates of
        /// all issuers in arrayIssuerDN. An empty serial number is passed, so filterCerts skips its
        /// serial normalization.
        /// </summary>
        private void CertFilter()
        {
            iTrusPTA = new PTALib.iTrusPTAExtClass();
            certFilter = new PTALib.CertFilterClass();
            certFilter = (PTALib.CertFilterClass)iTrusPTA.Filter;

            this.icerts = new PTALib.CertificatesClass();
            string strserialNumber = "";
            string strdateFlag = "1";
            // filterCerts appends to this.m_certs and returns that same list, so the Clear here
            // keeps certificates from earlier lookups from piling up.
            this.m_certs.Clear();
            this.m_certs = filterCerts(this.arrayIssuerDN, strserialNumber, strdateFlag);
        }
      
        /// <summary>
        /// Appends to m_certs the certificates the driver reports for each issuer DN in arrayCerts,
        /// in array order, and returns m_certs. It needs iTrusPTA and certFilter, which CertFilter
        /// sets up first.
        /// </summary>
        private System.Collections.ArrayList filterCerts(string[] arrayCerts, string serialNumber, string dateFlag)
        {
            DateTime dt = DateTime.Now;
            if (serialNumber != "")
            {
                // The serial is padded to whole bytes and gets a leading "00" when its first digit
                // is above 7. For example, "123" becomes "0123" and is left there, while "8F"
                // becomes "008F" and then "008f". A first character that is not a decimal digit
                // makes Convert.ToUInt32 throw.
                if (serialNumber.Length % 2 == 1)
                {
                    serialNumber = '0' + serialNumber;
                }
                if (Convert.ToUInt32(serialNumber.Substring(0, 1)) > 7)
                {
                    serialNumber = "00" + serialNumber;
                }
                serialNumber = serialNumber.ToLower();
            }

            // The filter is cleared and set again for each issuer, so each read of MyCertificates
            // reflects one issuer's DN.
            for (int k = 0; k < arrayCerts.Length; k++)
            {
                certFilter.Clear();
                // NUL characters are stripped from the DN before it is handed to the driver's
                // filter.
                certFilter.Issuer = arrayCerts[k].Replace("\0", "");
                this.icerts = (PTALib.CertificatesClass)iTrusPTA.MyCertificates;
                // The driver's collection is indexed from 1 to Count inclusive, not from 0.
                for (int l = 1; l <= (int)this.icerts.Count; l++)
                {
                    PTALib.ICertificate Certificate = (PTALib.ICertificate)this.icerts[l];
                    this.m_certs.Add(Certificate);
                }
            }
            return this.m_certs;
        }

        /// <summary>
        /// 是否有签名证书
        /// </summary>
        /// <returns></returns>
        public bool SignCertInit()
        {
            try
            {
                // Reruns the full lookup, then needs one or two certificates in m_certs. With
                // none, or with more than two, it raises AlvorioCAException; its own catch logs it
                // and returns false.
                CertFilter();
                // certSigner is cleared only after CertFilter succeeds, so an exception from the
                // lookup leaves the certificate chosen earlier in place.
                certSigner = null;
                System.Collections.ArrayList signertemp = new System.Collections.ArrayList();
                if(((int)this.m_certs.Count) > 0 && ((int)this.m_certs.Count) <= 2) { 
                    for (int k = 0; k < this.m_certs.Count; k++)
                    {
                        PTALib.ICertificate Certificate = (PTALib.ICertificate)this.m_certs[k];
                        if (Certificate.CommonName != null || Certificate.CommonName != "")
                        {
                            if ((Certificate.KeyUsage & 128) == 128)
                            {
                                signertemp.Add((PTALib.ICertificate)Certificate);
                            }
                        }
                    }
                   // Example: two certificates with KeyUsage 192 and 48. 192 & 128 = 128 keeps the
                   // first, and 48 & 128 = 0 drops the second, so signertemp holds one entry and
                   // certSigner becomes the first certificate. If both have the bit, or neither
                   // does, certSigner stays null.
                   if (signertemp.Count == 1)
                    {
                        certSigner = (PTALib.ICertificate)signertemp[0];
                    }
                   // True only means one or two certificates were found; callers must still check
                   // certSigner, which may be null.
                   return true;
                }else if(((int)this.m_certs.Count) > 2)
                {
                    // This exception and the one for zero certificates are caught by this method's
                    // own catch, so callers see false plus a log entry, not the message text.
                    throw new AlvorioCAException(1, "系统检测到您有多把锁，请只插入一把！", null);
                }else if(((int)this.m_certs.Count) == 0)
                {
                    throw new AlvorioCAException(1, "未插入锁！", null);
                }
                return false;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 是否有加密证书
        /// </summary>
        /// <returns></returns>
        public bool EncCertInit()
        {
            try
            {
                // certEncer is cleared before the lookup, so any failure below leaves it null
                // rather than holding an earlier choice.
                certEncer = null;
                CertFilter();
                System.Collections.ArrayList encertemp = new System.Collections.ArrayList();
                // With one certificate, bit 32 of KeyUsage selects it. With two certificates, bit
                // 16 is tested first, and bit 32 when no certificate has bit 16.
                if (((int)this.m_certs.Count) == 1)
                {
                    PTALib.ICertificate encCertPath = (PTALib.ICertificate)this.m_certs[0];
                    if (encCertPath.CommonName != null || encCertPath.CommonName != "")
                    {
                        if ((encCertPath.KeyUsage & 32) == 32)
                        {
                            certEncer = (PTALib.ICertificate)this.m_certs[0];
                        }
                    }
                    return true;
                }else if(((int)this.m_certs.Count) == 2)
                {
                    // keyOnlyTemp gathers certificates that have bit 32 but not bit 16. Because of
                    // the else-if, a certificate with both bits lands only in encertemp.
                    System.Collections.ArrayList keyOnlyTemp = new System.Collections.ArrayList();
                    for (int k = 0; k < this.m_certs.Count; k++)
                    {
                        PTALib.ICertificate encCertPath = (PTALib.ICertificate)this.m_certs[k];
                        if (encCertPath.CommonName != null || encCertPath.CommonName != "")
                        {
                            if ((encCertPath.KeyUsage & 16) == 16)
                            {
                                encertemp.Add(this.m_certs[k]);
                            }
                            else if ((encCertPath.KeyUsage & 32) == 32)
                            {
                                keyOnlyTemp.Add(this.m_certs[k]);
                            }
                        }
                    }
                    // Example: KeyUsage values 192 and 32. Neither has bit 16, so encertemp is
                    // empty and is replaced by keyOnlyTemp, which holds only the second
                    // certificate, and that one becomes certEncer.
                    if (encertemp.Count == 0)
                    {
                        encertemp = keyOnlyTemp;
                    }
                    // certEncer is set only when exactly one certificate has the bit; otherwise
                    // it stays null.
                    if (encertemp.Count == 1)
                    {
                        certEncer = (PTALib.ICertificate)encertemp[0];
                    }
                   return true;
                }else if(((int)this.m_certs.Count) > 2)
                {
                    throw new AlvorioCAException(1, "系统检测到您有多把锁，请只插入一把！", null);
                }else if(((int)this.m_certs.Count) == 0)
                {
                    throw new AlvorioCAException(1, "未插入锁！", null);
                }
                return false;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA加密证书初始化异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 取证书序列号
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                SignCertInit();
                // Every getter reruns SignCertInit, so each call enumerates the key again. If no
                // single signing certificate was picked, certSigner is null; the resulting
                // exception is caught and "" is returned.
                return certSigner.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取证书CN
        /// </summary>
        /// <returns></returns>
        public override String GetCertUnitName()
        {
            try
            {
                SignCertInit();
                // Returns the common name of the signing certificate chosen on this call.
                return certSigner.CommonName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override String GetCertValidDate()
        {
            try
            {
                SignCertInit();
                DateTime validDate = certSigner.ValidTo;
                // DateTime.ToString() with no format uses the current culture, so the text of the
                // date depends on the server's locale settings.
                return validDate.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 证书签发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override String GetCertDN(string WhichDN)
        {
            try
            {
                SignCertInit();
                // Returns the issuer DN of the signing certificate.
                return certSigner.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取签名证书
        /// </summary>
        /// <returns></returns>
        public override String GetCertConext()
        {
            try
            {
                SignCertInit();
                // Returns the signing certificate in PEM encoding; DataVerify compares such text
                // after NormalizeCertText.
                return certSigner.GetEncodedCert(PTALib.CERT_ENCODING.PEM_ENCODING);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #region 数字签名 验签名

        /// <summary>
        ///  签名
        /// </summary>
        /// <param name="strData">外部传入的需要摘要或签名的数据</param>
        /// <param name="nDigest">摘要算法标志，见常量定义</param>
        /// <returns></returns>
        public override String SignData(string strData, short nDigest)
        {
            try
            {
                // The lookup runs only while certSigner is null. After one success, later
                // signatures reuse the same certificate object even if the key has been swapped.
                if (certSigner == null)
                {
                    SignCertInit();
                }
                // The text is signed with the driver's GBK option, so the verifier must treat the
                // original text the same way.
                return certSigner.SignMessage(strData, PTALib.OPTION.GBKOPTION);
            }
            catch (Exception ex)
            {
                // The original data is written into the error log along with the exception.
                WriteLog(LogLevel.Error, "SCGANCA签名异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法标志，同调用头部文件定义</param>
        /// <param name="strAddress">OCSP服务器地址</param>
        /// <param name="intPort">OCSP服务器端口号</param>
        /// <param name="intSerVerify">0/1，是否服务器验证 0=本地验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // iTrusPTA is only created inside CertFilter, so it runs first when no certificate
                // lookup has run on this instance yet.
                if (iTrusPTA == null)
                {
                    CertFilter();
                }
                // The driver checks the signature against the original text with the ASC option
                // and returns the signer's certificate, or null when verification yields none.
                PTALib.ICertificate Certificate = (PTALib.ICertificate)iTrusPTA.VerifySignature(strOrgData, StrDs, PTALib.OPTION.ASCOPTION);
                if (Certificate == null)
                {
                    return "";
                }
                string userName = Certificate.CommonName;
                if (!string.IsNullOrEmpty(userName))
                {
                    // When strCer is given, the signer's PEM and strCer are both run through
                    // NormalizeCertText and must match exactly. With an empty strCer, any signer
                    // with a common name passes.
                    if (!string.IsNullOrEmpty(strCer))
                    {
                        string signerCert = NormalizeCertText(Certificate.GetEncodedCert(PTALib.CERT_ENCODING.PEM_ENCODING));
                        if (!string.Equals(signerCert, NormalizeCertText(strCer), StringComparison.Ordinal))
                        {
                            return "";
                        }
                    }
                    // "1" means verified; every failure path, including exceptions, returns "".
                    return "1";
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA验签异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns the fixed string "0" for any input.
            return "0";
        }

        /// <summary>
        /// Reduces certificate text to its bare base64 body so that different wrappings compare
        /// equal. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
        /// becomes "MIIB". Null becomes "".
        /// </summary>
        private static string NormalizeCertText(string cert)
        {
            if (cert == null)
            {
                return "";
            }
            return cert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace(" ", "").Trim();
        }

        #endregion

        #region 数字加密数字解密
        /// <summary>
        /// 取加密证书
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                EncCertInit();
                // If EncCertInit left certEncer null, the resulting exception is caught here and
                // "" is returned.
                return certEncer.GetEncodedCert(PTALib.CERT_ENCODING.PEM_ENCODING);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="strCertPath">文件证书路径</param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, string strCertPath)
        {
            // Userlist is filled from the certEncer chosen by this call, before either branch
            // runs.
            EncCertInit();

           PTALib.CertificatesClass Userlist = new PTALib.CertificatesClass();
            Userlist.Add(certEncer);

            String strCertbase64, strEncData, msg;
            // An existing file at strCertPath selects the software-certificate branch. A missing
            // or empty path falls through to encryption with the key's certificate.
            if (System.IO.File.Exists(strCertPath)) //如果是证书文件
            {
                ShowLog("\tSCGANCA使用软证书加密");
                // The PEM markers, CR, LF and double quotes are removed, but spaces are kept,
                // unlike NormalizeCertText.
                strCertbase64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCertbase64 = strCertbase64.Replace("\r", "");
                strCertbase64 = strCertbase64.Replace("\n", "");
                strCertbase64 = strCertbase64.Replace("\"", "");
                try
                {
                    PTALib.ICertificate myCert = new PTALib.CertificateClass();
                    PTALib.CertificatesClass myist = new PTALib.CertificatesClass();
                    // The certificate is built from the stripped base64 text and is the only
                    // recipient of this encryption.
                    myCert.CreateFromStream(strCertbase64);
                    myist.Add(myCert);
                    strEncData = myist.EncryptMessage(strData, PTALib.OPTION.GBKOPTION);
                    // The ciphertext is written out through ShowLog.
                    ShowLog("EncData = " + strEncData);
                    msg = strEncData;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCGANCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                    msg = "";
                }
            }
            else
            {
                //数据加密 
                ShowLog("\tSCGANCA使用CA锁加密");
                // GetCertEncrypt reruns EncCertInit and its returned PEM is discarded. Userlist
                // still holds the certificate chosen at the top of this method.
                GetCertEncrypt();
                try
                {
                    // Encrypts for the recipients in Userlist with the GBK option; any failure is
                    // logged and gives "".
                    msg = Userlist.EncryptMessage(strData, PTALib.OPTION.GBKOPTION);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCGANCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                    msg = "";
                }
            }

            return msg;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override String GetDecryptSK(string strData)
        {
            try
            {
                // This depends on iTrusPTA the same way DataVerify does.
                if (iTrusPTA == null)
                {
                    CertFilter();
                }
                // Decrypts with the driver object using the ASC option; failures are logged and
                // return "".
                return iTrusPTA.DecryptMessage(strData, PTALib.OPTION.ASCOPTION);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA数据解密异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        public override StringBuilder EpClientJS()
        {
            StringBuilder strResult = new StringBuilder();
            // A missing or empty setting becomes the literal text "null". The generated DeviceNum
            // and QianZhangInfo functions compare against 'null' and '' and skip XSAddAboutLicense
            // in that case.
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["GACALicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "null";
            }
            // Page-level globals shared by the generated functions: selSign and selEnc hold the
            // chosen certificates, and SignCerttemp holds the last signing-certificate search.
            strResult.AppendLine("var selSign=null;var selEnc=null;var SignCerttemp=null;");
            //初始化
            strResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ GetSignCert();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");


            // GetSignCert and GetEncCert accept exactly one certificate from the PTA script object
            // and raise ThrowEx otherwise. The generated getters call GetSignCert only when
            // selSign is already set, so InitClientCert has to run before them to set selSign.
            strResult.AppendLine("function GetSignCert(){SignCerttemp = PTA.filterSignCerts();if(SignCerttemp.length == 1) selSign=SignCerttemp[0];else ThrowEx('请确保只插入了一把锁！');}");
            // Only the generated Encrypt function uses GetEncCert; EncCert takes the first
            // encrypting certificate directly, without checking the count.
            strResult.AppendLine("function GetEncCert(){var EncCerts = PTA.filterEncryptCerts();if(EncCerts.length == 1) selEnc=EncCerts[0];else ThrowEx('请确保只插入了一把锁！');}");

            //证书序列号
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(selSign) GetSignCert();var rtn = selSign.SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //证书CN
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(selSign) GetSignCert();var fname = selSign.CommonName;$$('[PID]CN').value=fname; return fname;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //签名证书
            strResult.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(selSign) GetSignCert();var rtn = selSign.GetEncodedCert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            //加密证书
            strResult.AppendLine("EpCaObj.prototype.EncCert = function () {try{var EncCerts = PTA.filterEncryptCerts();var rtn = EncCerts[0].GetEncodedCert(2);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //设备唯一标志符
            strResult.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //获取印章信息
            strResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //证书使用者密钥标识符
            strResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //证书有效期
            strResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(selSign) GetSignCert();var d= new Date(selSign.ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //获取印章信息
            strResult.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //签名
            strResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { if(selSign) GetSignCert();$$('[PID]OrgData').value=OrgData; try{ var rtn = PTA.SignMessage(OrgData, selSign, 32);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //验签
            strResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return PTA.VerifySignature(OrgData, SinInfo, 32);  }catch(ex){ThrowEx('数据验签出现异常!');}}");

            //加密
            strResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ GetEncCert();var sname = selEnc.Subject;var iname = selEnc.Issuer;var encMsg =PTA.encryptMessage(OrgData,iname,sname);return encMsg;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}"); 

            //解密
            strResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{PTA.filterEncryptCerts();var msg = PTA.decryptMessage(JiaMiData);if(msg==0){return '';}else if(msg==1){var EncCerts = PTA.filterEncryptCerts();if(EncCerts.length==0){alert('请插入证书！');return false;}else{msg = PTA.decryptMessage(JiaMiData,EncCerts[0]);}}if(msg==0) return '';return msg;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            //签发者DN
            strResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(selSign) GetSignCert();return selSign.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //CheckPin
            strResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd!='') {if(selSign) GetSignCert();var Result = false;Result = selSign.CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}else{return 2;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // In the generated Decrypt, a result of 0 gives "". A result of 1 repeats the attempt
            // with the first encrypting certificate, or alerts and returns false when there is
            // none. CertYouXiaoQi adds 1 to getMonth() because JavaScript months start at 0, and
            // it does not zero-pad any field.
            return strResult;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strResult = new StringBuilder();
            // The generated JavaScript reaches this object through $$('Ax') for license, serial
            // and seal calls, so the id must stay 'Ax'.
            strResult.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");
            return strResult;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strResult = new StringBuilder();
            // Gives the application root with exactly one trailing slash: "/" stays "/", and
            // "/app" becomes "/app/". It needs a current HttpContext, so it works only inside a
            // web request.
            string AppPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strResult.AppendLine("<script type=\"text/javascript\" src=\"" + AppPath + "JavaScript/pta.js\"></script>");
            strResult.AppendLine("<script type=\"text/javascript\" src=\"" + AppPath + "JavaScript/jquery.min.js\"></script>");
            strResult.AppendLine("<script type=\"text/javascript\" src=\"" + AppPath + "JavaScript/itrusca.func.js\"></script>");
            return strResult;
        }


        /// <summary>
        /// 取设备号
        /// </summary>
        /// <param name="lic"></param>
        /// <returns>硬件唯一标识符</returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            // Reads the device serial through a fresh ActiveX wrapper after registering lic with
            // it. Unlike most methods here, it logs failures and then rethrows them.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;

            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                // The wrapper is added to a form's controls between BeginInit and EndInit, so it
                // is initialized before its methods are called.
                System.Windows.Forms.Form testFrom = new System.Windows.Forms.Form();
                testFrom.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();                              

                // The license is registered before ReadSerial, matching the order in the generated
                // DeviceNum function.
                axOcxToChen1.XSAddAboutLicense(lic);
                string str = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                // A null serial is turned into "", so callers get a string whenever no exception
                // occurs.
                if (str == null)
                {
                    str = "";
                }
                return str;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA介质号读取异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 取设备号
        /// </summary>
        /// <returns>硬件唯一标识符</returns>
        public override string GetDeviceNum()
        {
            // Same steps as GetDeviceNumWithLic, but no license is registered before the serial is
            // read.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;

            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                System.Windows.Forms.Form testFrom = new System.Windows.Forms.Form();
                testFrom.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();


                string serial = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                if (serial != null)
                {
                    return serial;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA介质号读取异常：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                // The exception is logged and passed on to the caller, not turned into "".
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 验证PIN
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>0=验证失败，1=验证通过，2=异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // If no single signing certificate is chosen, the call on a null certSigner throws
                // and the result is 2. So 2 covers missing or ambiguous keys as well as driver
                // errors.
                SignCertInit();
                if (certSigner.CheckUKeyPIN(strPwd))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGANCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SCGANCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }


        public override int GetCerType()
        {
            // Returns 1 without looking at the key.
            return 1;
        }


        public override System.Collections.Generic.Dictionary<string,string> T_SignInfo()
        {
            // Returns a fixed sample set under three Chinese keys: original data, public-key
            // certificate and signature value. The values are constants, not read from the key.
            System.Collections.Generic.Dictionary<string, string> t_singinfo = new System.Collections.Generic.Dictionary<string, string>();

            

            t_singinfo.Add("数据原文", "MQ==");

            t_singinfo.Add("数据公钥", "MIIFqjCCBJKgAwIBAgIIb0wAngAATgcwDQYJKoZIhvcNAQEFBQAwaTELMAkGA1UEBhMCQ04xPDA6BgNVBAoMM05hdGlvbmFsIEUtR292ZXJubWVudCBOZXR3b3JrIEFkbWluaXN0cmF0aW9uIENlbnRlcjEcMBoGA1UEAwwTQ0VHTiBSU0EgQ2xhc3MgMiBDQTAeFw0xODAxMDgwMjU4MDlaFw0xOTAxMDgwMjU4MDlaMEkxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnpnZLmtbfnnIExJjAkBgNVBAMMHea1t+azsOaWsHVrZXnkuKrkurrlj4zor4HkuaYyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA22FDfMnO/wfyQ8hzhhEEOJMgHXZDf00Rap4yHroZA7NrL1yhvOkhkIgd/eksdUYPusBWCvKQ4K9TOOTwtVKrgt43fefYaHFeyu0lSkNdqJw1BrYy5bWQOEVaVVbQ2lNeB/CsTIyBW1TgFF8lf1vaNpbLt3mw/EkPc9STAQXDu/9rE4sz5IWTeDhgkI+iegxBW1bK2hWscoN8um4AotcqxXYRv/mHXhtbDNxvXrEEV4CWATC5lTsoi0u3p+ZBlMs0CYDLx1dqGUM46vnETCCpcydONjn6hPvCgKUbqUaByMbvCis5sbGi+CnRm3SkdfWzgPT7mripIdn6DDIcnaN25QIDAQABo4ICdDCCAnAwDAYDVR0TBAUwAwEBADAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDgYDVR0PAQH/BAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDBUBgNVHSAETTBLMEkGCCsGAQUFBwIBMD0wOwYIKwYBBQUHAgEWL2h0dHA6Ly93d3cuc3RhdGVjYS5nb3YuY24vQ29sdW1uL0NvbHVtbl8yNDguaHRtMB8GA1UdIwQYMBaAFPCY9gi7sxiRPzFTO11u+iSpDec8MIHFBgNVHR8Egb0wgbowgbeggbSggbGGga5sZGFwOi8vbGRhcC5zdGF0ZWNhLmNlZ24uY246Mzg5L0NOPUNFR04gUlNBIENsYXNzIDIgQ0EsQ049Q0VHTiBSU0EgQ2xhc3MgMiBDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1zaWNjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwgb8GCCsGAQUFBwEBBIGyMIGvMIGsBggrBgEFBQcwAoaBn2xkYXA6Ly9sZGFwLnN0YXRlY2EuY2Vnbi5jbjozODkvQ049Q0VHTiBSU0EgQ2xhc3MgMiBDQSxDTj1DRUdOIFJTQSBDbGFzcyAyIENBLCBPVT1jQUNlcnRpZmljYXRlcywgbz1zaWNjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAdBgNVHQ4EFgQUDZS0xsoQMaW+SotKiWrnIox0SFswDQYJKoZIhvcNAQEFBQADggEBAMpDU1LQQF7/uI/S6ybn7tKsNQf24TCsfkPeT7T0zgv5FB3dEhvDOIL8H106sva39Qvy8KoP6Tcrq1JLLfKR9llK0Xip9uclrDPw0eBBW+EY/qNNsGMtCc1cwvfvbTE+iXOPbj4gIIm4SYm3FSn6dV7c8iZy0rEDpLL+SLSUY6AA83ukUQ5i7NMD/CND12WvlCyeJWdb48uVV166sRRdBxioS6nCoz/SthzKXZ4L1otPdvVZulbhd4nVJpG0TZGCe2U+N4w5ET64ZbWqTGnyP+mqxZtDEixg1KXZI4BTxFSrCj52IMdc69GZMQD2v0qbAjloyOR4zvgI2ydI/QStG5s=");

            t_singinfo.Add("数据签名值", "e9or5RV+riou3Pw8eRAwy6Tzogd7/Rno0cfBGBiOGkFW9a24KLzGChdsKshhnUQrq77Una1AEmKzpTMUKgpTbLmzQhKkLgrbtxvDChoTxqorhnoB3+Gbb01a7lfaci+tUmhmWeIdK9Oy6nYL9j5AmN8KCzpwvLSXoqNR8JTWZ9gt37xJzGTxYgJ7CswAe67eklhmp602aTvul67XcML9VnYap+5DHAToNCSO/70+v++/NmECPj8OcpA2cvH8ppdipAfhIAH9hYqJYegYLNINpLnIpBd798iyVIgF6cD6L0anf+yV9KIZTEPYxn5ue3F3Mgaa02JwG1UKwShF0arn+g==");

            return t_singinfo;
        }

        /// <summary>
        /// Shared list of driver certificates: filterCerts fills it, SignCertInit and EncCertInit
        /// read it, and CAClose replaces it.
        /// </summary>
        System.Collections.ArrayList m_certs = new System.Collections.ArrayList();
        /// <summary>
        /// Issuer DNs searched in this order; the order sets the order of certificates in m_certs.
        /// Up to two certificates across all of them are accepted before the more-than-one-key
        /// error is raised.
        /// </summary>
        string[] arrayIssuerDN = new string[] {    "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA",
                                                  "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA",
                                                  "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA",
                                                  "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA",
                                                  "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA",
                                                  "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA",
                                                  "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA",
                                                  "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA"
                                                 };
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
    }
}
