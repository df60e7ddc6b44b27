/*
 * Adapts a hardware-key certificate component (PTALib) to the CommonCA interface. Server-side
 * methods find the signing and encryption certificates in the certificate store, then sign,
 * verify, encrypt and decrypt through that component, while EpClientJS and EpClientObj emit the
 * page script and object tags that do the same work in the browser. CertFilter creates the
 * component lazily and refreshes the shared m_certs list for the configured issuer. SignCertInit
 * and EncCertInit pick certificates from that list by key-usage bits and cache them in certSigner
 * and certEncer. CAClose drops the component and the cached certificates, so the next call
 * rebuilds them.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.GARDALIX
{
    /// <summary>
    /// LYTWCA证书驱动动态库类实现
    /// </summary>
    internal class GARDALIXImp : CommonCA
    {
        /// <summary>
        /// Component root, created on first use by CertFilter. CertFilter, DataVerify and
        /// GetDecryptSK test it for null to decide whether setup is still needed, and CAClose
        /// resets it to null.
        /// </summary>
        private PTALib.iTrusPTAExtClass iTrusPTA;
        /// <summary>
        /// Holds the component's own Filter object; filterCerts clears it and sets Issuer before
        /// each read of MyCertificates.
        /// </summary>
        private PTALib.CertFilterClass certFilter;
        /// <summary>
        /// Last MyCertificates collection read; filterCerts reassigns it on every issuer pass.
        /// </summary>
        private PTALib.CertificatesClass icerts;
        /// <summary>
        /// Signing certificate chosen by SignCertInit; null when no single certificate with bit
        /// 0x80 was found. SignData reuses it while it is non-null.
        /// </summary>
        private PTALib.ICertificate certSigner;
        /// <summary>
        /// Encryption certificate chosen by EncCertInit. Unlike certSigner it is not reset at the
        /// start of a selection, so a run that finds no match leaves the previous value in place
        /// until CAClose.
        /// </summary>
        private PTALib.ICertificate certEncer;


        public override int CAType()
        {
            
            return (int)中间件类型.联银通;
        }

        public override string[] GetProgID()
        {
            // Returns the field array itself, so a caller that changes an element changes ProgIDS.
            return ProgIDS;
        }

        //3.1证书初始化
        public override int CAInit(int CAType)
        {
            try
            {
                // No setup happens here; the component is created lazily by CertFilter on the
                // first certificate, verify or decrypt call, so this reports 1.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA驱动初始化异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        //3.1关闭方法
        public override void CAClose()
        {
            // Nulling iTrusPTA makes the next CertFilter, DataVerify or GetDecryptSK call build a
            // fresh component. The cached certificates are dropped so they are selected again from
            // the new store.
            iTrusPTA = null;
            certFilter = null;
            icerts = null;
            certSigner = null;
            certEncer = null;

            // A new empty list replaces m_certs rather than clearing it, so a list previously
            // returned by filterCerts keeps its items.
            m_certs = new ArrayList();

        }

        //证书初始化（待加载的证书路径）
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Nothing is loaded from the given paths; certificates come from the store when
                // SignCertInit or EncCertInit runs, so this reports 1 for any input.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书初始化异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书过滤器
        /// </summary>
        private void CertFilter()
        {
            // Component objects are built once; later calls reuse them and only refresh the
            // certificate list below.
            if (iTrusPTA == null)
            {
                iTrusPTA = new PTALib.iTrusPTAExtClass();
                certFilter = new PTALib.CertFilterClass();
                // The filter created on the previous line is replaced by the component's own
                // Filter object, which is the one filterCerts configures before reading
                // MyCertificates.
                certFilter = (PTALib.CertFilterClass)iTrusPTA.Filter;
                icerts = (PTALib.CertificatesClass)iTrusPTA.MyCertificates;
            }
            String arraySerialNumber = "";
            String dateFlag = "1";
            // filterCerts appends to m_certs and returns that same list. Without this Clear, every
            // refresh would add the store's certificates again, and a single key would soon exceed
            // the count of two that SignCertInit and EncCertInit accept.
            m_certs.Clear();
            m_certs = filterCerts(arrayIssuerDN, arraySerialNumber, dateFlag);
        }

        /// <summary>
        /// 过滤证书公共方法
        /// </summary>
        /// <param name="arrayCerts"></param>
        /// <param name="serialNumber"></param>
        /// <param name="dateFlag"></param>
        /// <returns></returns>
        private ArrayList filterCerts(string[] arrayCerts, string serialNumber, string dateFlag)
        {
            if (serialNumber != "")
            {
                if ((serialNumber.Length % 2) == 1)
                {
                    serialNumber = "0" + serialNumber;
                }
                if (Convert.ToUInt32(serialNumber.Substring(0, 1)) > 7)
                {
                    serialNumber = "00" + serialNumber;
                }
                serialNumber = serialNumber.ToLower();
            }

            // One pass per issuer DN. With the single configured DN, each certificate the filter
            // yields is added once.
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                certFilter.Clear();
                // NUL characters are stripped from the DN before it is set as the filter's Issuer.
                certFilter.Issuer = arrayCerts[i].Replace("\0", "");
                // MyCertificates is read after the filter is set. The collection is 1-based, so
                // the inner loop runs from 1 to Count inclusive.
                icerts = (PTALib.CertificatesClass)iTrusPTA.MyCertificates;
                for (int j = 1; j <= icerts.Count; j++)
                {
                    PTALib.ICertificate cert = (PTALib.ICertificate)icerts[j];
                    m_certs.Add(cert);
                }
            }
            // Returns the m_certs field itself, not a copy.
            return m_certs;
        }

        //3.4签名证书初始化
        public bool SignCertInit()
        {
            try
            {
                // Re-reads the store on every call, so a key inserted or removed since the last
                // call is seen here.
                CertFilter();
                // Cleared first so a stale signer never survives a selection that finds no match.
                certSigner = null;
                ArrayList certList = new ArrayList();
                // Only a list of one or two certificates is searched. More than two raises the
                // multiple-keys message and none raises the no-key message; the catch below
                // handles both, so the method returns false.
                if (m_certs.Count > 0 && m_certs.Count <= 2)
                {
                    for (int i = 0; i < m_certs.Count; i++)
                    {
                        PTALib.ICertificate cer = (PTALib.ICertificate)m_certs[i];
                        if (cer.CommonName != null || cer.CommonName != "")
                        {
                            // Bit 0x80 is the one the page script names
                            // KEY_USAGE_DIGITAL_SIGNATURE. Example: for KeyUsage 0xC0 and 0x30,
                            // 0xC0 & 0x80 = 0x80 keeps the first and 0x30 & 0x80 = 0 skips the
                            // second, so the first becomes certSigner.
                            if (((uint)cer.KeyUsage & 0x80) == 0x80)
                            {
                                certList.Add(cer);

                            }
                        }
                    }
                    // Only a single match is taken. With two matching certificates certSigner
                    // stays null, yet true is still returned, and callers that then read
                    // certSigner fall into their own catch and return an empty string.
                    if (certList.Count == 1)
                    {
                        certSigner = (PTALib.ICertificate)certList[0];
                    }

                    return true;
                }
                else
                {
                    if (m_certs.Count > 2)
                    {
                        throw new AlvorioCAException(1, "系统检测到您有多把锁，请只插入一把！", null);
                    }
                    else
                    {
                        if (m_certs.Count == 0)
                        {
                            throw new AlvorioCAException(1, "未插入锁！", null);
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The AlvorioCAException messages thrown above end up here too, so they are logged
                // and the caller only sees false.
                WriteLog(LogLevel.Error, "LYTWCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        //3.2初始化加密证书
        public bool EncCertInit()
        {
            try
            {
                // Refreshes m_certs the same way SignCertInit does, so calling both re-reads the
                // store twice.
                CertFilter();
                ArrayList certList = new ArrayList();
                // A lone certificate becomes certEncer only when its KeyUsage has bit 0x20
                // (KEY_USAGE_KEY_ENCIPHERMENT in the page script); true is returned either way.
                if (m_certs.Count == 1)
                {
                    PTALib.ICertificate cer = (PTALib.ICertificate)m_certs[0];
                    if (cer.CommonName != null || cer.CommonName != "")
                    {
                        if (((uint)cer.KeyUsage & 0x20) == 0x20)
                        {
                            certEncer = (PTALib.ICertificate)m_certs[0];
                        }
                    }
                    return true;
                }
                else
                {
                    if (m_certs.Count == 2)
                    {
                        // Two-tier choice: certificates with bit 0x10 (KEY_USAGE_DATA_ENCIPHERMENT
                        // in the page script) go to certList, and those with 0x20 but not 0x10 go
                        // to keyOnlyList, which is used only when certList ends up empty.
                        ArrayList keyOnlyList = new ArrayList();
                        for (int i = 0; i < m_certs.Count; i++)
                        {
                            PTALib.ICertificate cer = (PTALib.ICertificate)m_certs[i];
                            if (cer.CommonName != null || cer.CommonName != "")
                            {
                                if (((uint)cer.KeyUsage & 0x10) == 0x10)
                                {
                                    certList.Add(m_certs[i]);
                                }
                                else if (((uint)cer.KeyUsage & 0x20) == 0x20)
                                {
                                    keyOnlyList.Add(m_certs[i]);
                                }
                            }
                        }
                        // Example: KeyUsage 0x20 and 0x80 gives no 0x10 match, so keyOnlyList
                        // holding the first certificate is used. KeyUsage 0x30 and 0x20 puts the
                        // first in certList, and the second is not used.
                        if (certList.Count == 0)
                        {
                            certList = keyOnlyList;
                        }
                        // Two matches in the chosen list leave certEncer unchanged.
                        if (certList.Count == 1)
                        {
                            certEncer = (PTALib.ICertificate)certList[0];
                        }
                        return true;
                    }
                    else
                    {
                        if (m_certs.Count > 2)
                        {
                            throw new AlvorioCAException(1, "系统检测到您有多把锁，请只插入一把！", null);
                        }
                        else
                        {
                            if (m_certs.Count == 0)
                            {
                                throw new AlvorioCAException(1, "未插入锁！", null);
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA加密证书初始化异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        //3.4读取用户证书序列号
        public override string GetCertSN()
        {
            try
            {
                // The result of SignCertInit is not checked. If no single signer was found,
                // certSigner is null, the property read throws, and the catch returns an empty
                // string.
                SignCertInit();
                return certSigner.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //3.4读取用户证书的单位名称
        public override string GetCertUnitName()
        {
            try
            {
                // Same lookup as GetCertSN, returning the CommonName of the selected signing
                // certificate.
                SignCertInit();
                return certSigner.CommonName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //3.4读取用户证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                SignCertInit();
                // DateTime.ToString() without a format gives text in the current culture's format.
                DateTime dt = certSigner.ValidTo;
                return dt.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //3.4读证书信任链
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the issuer of the signing certificate for any WhichDN value.
                SignCertInit();
                return certSigner.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //3.4获取签名证书公钥
        public override string GetCertConext()
        {
            try
            {
                SignCertInit();
                // The whole certificate is exported as base64 text, and DataVerify accepts that
                // form as strCer.
                return certSigner.GetEncodedCert(PTALib.CERT_ENCODING.CRYPT_STRING_BASE64);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //3.4生成签名数据
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selection runs only when no signer is cached, so repeated signatures use the
                // same certificate until CAClose clears it.
                if (certSigner == null)
                {
                    SignCertInit();
                }
                return certSigner.SignMessage(strData, PTALib.OPTION.NO_OPTION | PTALib.OPTION.OUTPUT_BASE64);
            }
            catch (Exception ex)
            {
                // The original text is written to the log along with the error.
                WriteLog(LogLevel.Error, "LYTWCA签名异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //3.4验签
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification needs only the component, so CertFilter runs only when the
                // component does not exist yet.
                if (iTrusPTA == null)
                {
                    CertFilter();
                }
                // StrDs is read as base64 signature data. The signer certificate returned, or
                // null, decides the outcome.
                PTALib.CertificateClass PTASigner = (PTALib.CertificateClass)iTrusPTA.VerifySignature(strOrgData, StrDs, PTALib.OPTION.INPUT_BASE64);
                if (PTASigner == null)
                {
                    return "";
                }
                string commonName = PTASigner.CommonName;
                // A signer without a common name counts as a failed check.
                if (string.IsNullOrEmpty(commonName))
                {
                    return "";
                }
                // When a certificate is supplied, the signer must match it byte for byte after
                // decoding; when strCer is null or empty, any signer with a common name passes.
                if (!string.IsNullOrEmpty(strCer))
                {
                    string signerCert = ((PTALib.ICertificate)PTASigner).GetEncodedCert(PTALib.CERT_ENCODING.CRYPT_STRING_BASE64);
                    if (!SameCert(signerCert, strCer))
                    {
                        return "";
                    }
                }
                // Success is the string "1"; every failure path, including exceptions, yields an
                // empty string.
                return "1";
               
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA验签异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        
        }

        /// <summary>
        /// Compares certificates by their decoded bytes, so text formatting does not matter: a PEM
        /// block with headers and line breaks equals the bare base64 of the same certificate.
        /// Lengths are checked first, so the loop never indexes past the shorter array.
        /// </summary>
        private static bool SameCert(string first, string second)
        {
            byte[] a = DecodeCert(first);
            byte[] b = DecodeCert(second);
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null becomes an empty string and decodes to an empty array. Text that is still not valid
        /// base64 after removing headers, whitespace and double quotes makes
        /// Convert.FromBase64String throw FormatException, which DataVerify catches and turns into
        /// an empty result.
        /// </summary>
        private static byte[] DecodeCert(string cert)
        {
            string body = (cert ?? "").Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            StringBuilder sb = new StringBuilder();
            foreach (char c in body)
            {
                if (!char.IsWhiteSpace(c) && c != '"')
                {
                    sb.Append(c);
                }
            }
            return Convert.FromBase64String(sb.ToString());
        }

        //3.4验签(使用当前时间进行验证)
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Reports "0" without looking at its inputs, a different value from DataVerify's "1"
            // for success.
            return "0";
        }

        //3.4获取加密证书公钥
        public override string GetCertEncrypt()
        {
            try
            {
                // As with the signing getters, a null certEncer after EncCertInit throws, and the
                // catch returns an empty string.
                EncCertInit();
                return certEncer.GetEncodedCert(PTALib.CERT_ENCODING.CRYPT_STRING_BASE64);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        // 加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The key's encryption certificate is selected and wrapped in a collection before the
            // branch; only the else branch encrypts with that collection.
            EncCertInit();
            PTALib.CertificatesClass enccert = new PTALib.CertificatesClass();
            enccert.Add(certEncer);
            // A certificate file at strCertPath takes precedence over the key's certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\t使用软证书加密");
                //读取文件
                string strFileP10 = File.ReadAllText(strCertPath);
                // Headers, CR, LF and double quotes are removed so CreateFromStream receives bare
                // base64 text.
                strFileP10 = strFileP10.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strFileP10 = strFileP10.Replace("\r", "");
                strFileP10 = strFileP10.Replace("\n", "");
                strFileP10 = strFileP10.Replace("\"", "");
                try
                {
                    ShowLog(strFileP10.ToString());
                    PTALib.CertificateClass cert = new PTALib.CertificateClass();
                    cert.CreateFromStream(strFileP10);
                    PTALib.CertificatesClass certs = new PTALib.CertificatesClass();
                    certs.Add(cert);
                    // Encrypts to the file's certificate alone and returns the result as base64.
                    string encdata = certs.EncryptMessage(strData, PTALib.OPTION.OUTPUT_BASE64);
                    ShowLog("EncData = " + encdata);
                    // 返回数据
                    return encdata;
                }

                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LYTWCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                

                    return "";
                }
            }

            else
            {

                ShowLog("\t使用CA锁加密");
                GetCertEncrypt();
                string encdata = "";
                try
                {
                    // Encrypts to the certificate selected at the start of the method; failures
                    // are logged and give an empty string.
                    encdata = enccert.EncryptMessage(strData, PTALib.OPTION.OUTPUT_BASE64);
                    // 返回数据
                    return encdata;
                }

                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LYTWCA读Key加密异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                    
                    return "";
                }
            }

        }

        //3.4数据解密
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // CertFilter runs only when the component is absent, so a decrypt after CAClose
                // rebuilds it.
                if (iTrusPTA == null)
                {
                    CertFilter();
                }
                // Input is read as base64; the decrypted text is returned, or an empty string on
                // any error.
                return iTrusPTA.DecryptMessage(strData, PTALib.OPTION.INPUT_BASE64);
            }
            catch (Exception e3)
            {
                WriteLog(LogLevel.Error, "LYTWCA数据解密异常：" + e3.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + e3.StackTrace);
                return "";
            }
        }


        #region 前端调用的JS（继承）
       

        //3.7获取JS脚本插件
        public override StringBuilder EpClientJS()
        {
            // Returns script text for the page. Its functions look up objects by the ids pObj,
            // pExt and iTrusPTA, which EpClientObj writes into the page, and they use $$ and
            // ThrowEx, which this script does not define.
            StringBuilder sbJS = new StringBuilder();          
            
            // This issuer DN matches arrayIssuerDN, so the browser and the server pick
            // certificates from the same issuer only while both copies agree.
            sbJS.AppendLine("var EncCert = ''; var SignCert = ''; var arrayIssuer = new Array(); arrayIssuer[0]= 'C=CN, O=示范市数字交易中心, OU=网络信息化中心, CN=示范市数字交易中心CA'; ");
            // Key-usage and option flag values used by the functions below; 0x80, 0x20 and 0x10
            // are the bits that SignCertInit and EncCertInit test.
            sbJS.AppendLine("var CurCert = ''; var Issuer = '';var iTrusPTA = $$('iTrusPTA');var KEY_USAGE_UNDEFINED= 0x00;var KEY_USAGE_ALL= 0x01;var KEY_USAGE_CRL_SIGN= 0x02;var KEY_USAGE_CERT_SIGN= 0x04;var KEY_USAGE_KEY_AGREEMENT= 0x08;var KEY_USAGE_DATA_ENCIPHERMENT\t= 0x10;var KEY_USAGE_KEY_ENCIPHERMENT\t= 0x20;var KEY_USAGE_NON_REPUDIATION\t= 0x40;var KEY_USAGE_DIGITAL_SIGNATURE\t= 0x80; var INPUT_BASE64= 0x01; var INPUT_HEX= 0x02; var OUTPUT_BASE64= 0x04;var OUTPUT_HEX= 0x08;var INNER_CONTENT= 0x10; var PLAINTEXT_UTF8= 0x20; var MIN_CERTSTORE= 0x40;var HTML_SHOW= 0x80; var MSG_BASE64= 0x04; var MSG_HEX= 0x08;var MSG_IMAGE = 0x100;");
            sbJS.AppendLine("function formatDate(strTime){ var date = new Date(strTime); return date.getFullYear()+\"年\"+(date.getMonth()+1)+\"月\"+date.getDate()+\"日\"; };");
            // Signing certificates are found with usage 128 in weak mode and encryption
            // certificates with usage 32 in strict mode; dateFlag 0 keeps matches regardless of
            // dates. Only an empty signing list makes this return false.
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ iTrusPTA = document.getElementById('iTrusPTA'); SignCert = filterCerts(arrayIssuer,'','',0,128,true);EncCert = filterCerts(arrayIssuer,'','',0,32,false); if(SignCert.length != 0) { return true; } else {return false;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = SignCert[0].SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Takes the text after the last 'CN=' in the first comma-separated part that contains
            // it. Example: 'C=CN, O=Org, CN=Name' splits into three parts, and the third gives
            // 'Name'.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn =''; var unitname = SignCert[0].Subject; var everyitem = unitname.split(',');var dic = {};for (var i = 0; i < everyitem.length;i++) {if(everyitem[i].indexOf('CN=')>=0){ rtn = everyitem[i].substring(everyitem[i].lastIndexOf('CN=') + 3);break; }else continue} $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Before the export is stored in the PublicKey field, its PEM headers are removed,
            // along with the first LF and the first CR, since a string pattern in replace matches
            // once.
            sbJS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = SignCert[0].GetEncodedCert().replace('-----BEGIN CERTIFICATE-----', '').replace('-----END CERTIFICATE-----', '').replace('\\n', '').replace('\\r',''); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = EncCert[0].GetEncodedCert().replace('-----BEGIN CERTIFICATE-----', '').replace('-----END CERTIFICATE-----', '').replace('\\n', '').replace('\\r',''); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Stores and returns an empty key identifier.
            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Passing -1 makes ReadSealInfo collect every seal.
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCert[0].ValidTo; var rtn1 = formatDate(rtn);$$('[PID]YXQ').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = SignMessage('txt','base64',true,OrgData,SignCert[0]); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Any non-null, non-empty signer returned by VerifySignature counts as success.
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var signer = ''; signer = VerifySignature('txt','base64',true,OrgData,SinInfo);if(signer!=null && signer!==''){return true;}else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ iTrusPTA = document.getElementById('iTrusPTA'); return encrypt(OrgData);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ iTrusPTA = document.getElementById('iTrusPTA'); return decrypt(JiaMiData); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCert[0].Issuer; }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Output looks like '1-name@@@data|||2-name@@@data' with the trailing '|||' cut off.
            // xh -1 collects every seal; any other value collects only that index. A true return
            // from LoadSignature, or a result of ten characters or fewer, gives an empty string.
            sbJS.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // For each issuer and serial-number pair, sets the component filter before reading
            // MyCertificates and keeps certificates that pass containUsage. dateFlag then decides:
            // 0 keeps all, 1 only those valid now, 2 those within 30 days before ValidTo via
            // JSDateAdd, 3 those not valid now, and any other value keeps all. String arguments
            // are wrapped into one-element arrays.
            sbJS.AppendLine("function filterCerts(arrayIssuerDN, subject, arraySerialNumber, dateFlag, keyUsage, weak) {iTrusPTA = document.getElementById('iTrusPTA');var m_certs = new Array();var i = 0;var m=0;if (typeof(arrayIssuerDN) == 'undefined') {arrayIssuerDN = new Array('');} else if (typeof(arrayIssuerDN) == 'string') {arrayIssuerDN = new Array(arrayIssuerDN);}if (typeof(arraySerialNumber) == 'undefined'){arraySerialNumber = new Array('');} else if (typeof(arraySerialNumber) == 'string') {arraySerialNumber = new Array(arraySerialNumber);}if(typeof(subject) == 'undefined')subject = '';for (i = 0; i < arrayIssuerDN.length; i++) {for(m = 0; m < arraySerialNumber.length; m++){var CertFilter = iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer = arrayIssuerDN[i];CertFilter.SerialNumber = arraySerialNumber[m];CertFilter.Subject = subject;var t_Certs = iTrusPTA.MyCertificates;var now = new Date();var t_count = parseInt(t_Certs.Count);if ( t_count> 0) {for (var j = 1; j <= t_count; j++) {if(!containUsage(t_Certs.Item(j),keyUsage,weak))continue;var validFrom = eval(t_Certs.Item(j).ValidFrom);var validTo = eval(t_Certs.Item(j).ValidTo);switch (dateFlag) {case 0 :m_certs.push(t_Certs.Item(j));break;case 1 :if (validFrom < now && now < validTo)m_certs.push(t_Certs.Item(j));break;case 2 :if (JSDateAdd(validTo, -30) < now && now < validTo)m_certs.push(t_Certs.Item(j));break;case 3 :if (now < validFrom || validTo < now)m_certs.push(t_Certs.Item(j));break;default :m_certs.push(t_Certs.Item(j));break;}}}}}return m_certs;}");
            // Builds option bits from the argument names. Example: the call from SignData ('txt',
            // 'base64', true) adds no input flag, adds OUTPUT_BASE64 0x04, skips INNER_CONTENT
            // because detached is true, and always adds MIN_CERTSTORE 0x40. A thrown error returns
            // ''.
            sbJS.AppendLine("function SignMessage(plainType,signedType,detached,plainData,cert){var signopt=0;var signedData = null;if(plainType=='base64'){signopt=INPUT_BASE64;}else if(plainType=='hex'){signopt=INPUT_HEX;}if(signedType == 'hex'){signopt |= OUTPUT_HEX;}else if (signedType=='base64'){signopt |= OUTPUT_BASE64;}if(!detached){signopt|=INNER_CONTENT;}signopt|=MIN_CERTSTORE;signopt|=0x80000000;try{if(plainType=='image') {signedData =cert.SignImage(plainData,signopt);}else if(plainType=='file'){}else if (plainType=='logon'){signedData = cert.SignLogonData(plainData,signopt);}else{signedData = cert.SignMessage(plainData,signopt);}}catch(e){return '';}return signedData;}");
            // Same mapping for verification: a 'txt' message adds no MSG flag, base64 signatures
            // add INPUT_BASE64, and a thrown error returns ''.
            sbJS.AppendLine("function VerifySignature(msgType,signedType,detached,plainData,signedData){var signopt=0;if(msgType=='base64'){signopt=MSG_BASE64;}else if(msgType=='hex'){signopt=MSG_HEX;}else if(msgType=='image'){signopt=MSG_IMAGE;}if(signedType == 'hex'){signopt |= INPUT_HEX;}else if (signedType=='base64'){signopt |= INPUT_BASE64;}if(!detached){signopt|=INNER_CONTENT;}var Signer = null;try{Signer=iTrusPTA.VerifySignature(plainData,signedData,signopt);}catch(e){return '';}return Signer;}");
            // Clears the filter so the collection is read without an issuer restriction, then
            // encrypts through that whole collection.
            sbJS.AppendLine("function encrypt(msg){var CertFilter = iTrusPTA.Filter;CertFilter.Clear();var certs = iTrusPTA.MyCertificates;return certs.EncryptMessage(msg,OUTPUT_BASE64);}");
            sbJS.AppendLine("function decrypt(msg){try{return iTrusPTA.DecryptMessage(msg,INPUT_BASE64);}catch(e){alert( '解密失败'+ e);}}");
            // Weak mode passes when any requested bit is set on the certificate; strict mode
            // requires each requested bit among the flags it checks. Example: usage 32 against
            // KeyUsage 0x30 passes strict mode because bit 0x20 is set.
            sbJS.AppendLine("function containUsage(cert,usage,weak){var keyUsage=cert.KeyUsage;var flag = true;if(weak){if((keyUsage&usage)==0){flag=false;}}else{if (usage & KEY_USAGE_CRL_SIGN)flag= flag &&(keyUsage & KEY_USAGE_CRL_SIGN);if (usage & KEY_USAGE_CERT_SIGN)flag= flag &&(keyUsage & KEY_USAGE_CERT_SIGN);if (usage & KEY_USAGE_KEY_AGREEMENT)flag= flag &&(keyUsage & KEY_USAGE_KEY_AGREEMENT);if (usage & KEY_USAGE_DATA_ENCIPHERMENT)flag= flag &&(keyUsage & KEY_USAGE_DATA_ENCIPHERMENT);if (usage & KEY_USAGE_KEY_ENCIPHERMENT)flag= flag &&(keyUsage & KEY_USAGE_KEY_ENCIPHERMENT);if (usage & KEY_USAGE_NON_REPUDIATION)flag= flag &&(keyUsage & KEY_USAGE_NON_REPUDIATION);if (usage & KEY_USAGE_NON_REPUDIATION)flag= flag &&(keyUsage & KEY_USAGE_NON_REPUDIATION);}return flag;}");

            return sbJS;

        }
        #endregion

        //3.7获取输出到页面的插件
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // Three zero-size object tags; their ids pObj, pExt and iTrusPTA are the names the
            // script from EpClientJS looks up.
            sbObj.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sbObj.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sbObj.AppendLine("<object classid='clsid:F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9' width='0' height='0' id='iTrusPTA'></object>");
            return sbObj;

        }

        public override StringBuilder EpClientJS4JS()
        {
            // No extra script is supplied for this mode, so callers get an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 获取唯一标识码
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // The ActiveX control gets a Form as its container between BeginInit and EndInit
            // before its methods are called, and it is disposed in finally on both paths. Errors
            // are logged and rethrown rather than turned into an empty string.
            AxiSignaturePortalLib.AxiSignaturePortal m_AxCertLib=null;
            try
            {
                //1 实例化基础控件对象
                m_AxCertLib = new AxiSignaturePortalLib.AxiSignaturePortal();
                //2 初始化ActiveX基础控件
                ((ISupportInitialize)(m_AxCertLib)).BeginInit();
                //3创建一个容器
                Form form = new Form();
                //4 将ActiveX基础控件添加到容器
                form.Controls.Add(m_AxCertLib);
                //5 完成ActiveX基础控件初始化过程
                ((ISupportInitialize)(m_AxCertLib)).EndInit();

                m_AxCertLib.WebShowInternalMsg(false);

                string strDeviceNum = m_AxCertLib.WebGetKeySn();

                ShowLog("getdevicenum = " + strDeviceNum);
                return strDeviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LYTWCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LYTWCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (m_AxCertLib != null)
                {
                    m_AxCertLib.Dispose();
                }
            }
        }

        /// <summary>
        /// 验证pin码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Accepts any PIN without checking it; the page script's CheckPin likewise returns 1.
            return 1;
        }

        public override int GetCerType()
        {
            return (int)CertType.非国密;
        }

        /// <summary>
        /// 专门核验用
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {

            // Each call builds a new dictionary of three fixed base64 entries, labelled original
            // data, certificate and signature value; none of them are read from the key.
            Dictionary<string, string> t_sign = new Dictionary<string, string>
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIC6jCCAo6gAwIBAgIUKLrGp3/qKRY32g+ihlBJGfaaXLMwDAYIKoEcz1UBg3UFADCBhzELMAkGA1UEBhMCQ04xKjAoBgNVBAoMIeS4tOayguW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEeMBwGA1UECwwV572R57uc5L+h5oGv5YyW5Lit5b+DMSwwKgYDVQQDDCPkuLTmsoLluILlhazlhbHotYTmupDkuqTmmJPkuK3lv4NDQTAeFw0xNzExMjIwMTUyMjRaFw0xODExMjIwMTUyMjRaMIGcMRswGQYJKoZIhvcNAQkBFgx0ZXN0QDE2My5jb20xHjAcBgNVBAsMFee9kee7nOS/oeaBr+WMluS4reW/gzEqMCgGA1UECgwh5Li05rKC5biC5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DMRMwEQYDVQQLDApJRDozNDMzNDMzMRwwGgYDVQQDDBPmtYvor5XmipXmoIfljZXkvY1DMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEmM9RNWqQpKNpRpdwXJUc+5+yWsqeEy+XK9uMB+fYOaiWaxF7BjQStFZYxgrVp/H2+X1Omszind4F2qtoS5T7eKOBvjCBuzAdBgNVHQ4EFgQUfe0q0QBswj1FQEw/GZKdUc57IcQwCQYDVR0TBAIwADALBgNVHQ8EBAMCBsAwFgYDVR0lAQH/BAwwCgYIKwYBBQUHAwgwagYDVR0fAQH/BGAwXjBcoFqgWIZWaHR0cDovL2l0cnVzZGVtby5jb20vVG9wQ0EvcHVibGljL2l0cnVzY3JsP0NBPTA1RjlDMjNGRUNGRjQ1RTRDOTg3MzhCNzk2QTMwRDdBMDI0OEIzRDQwDAYIKoEcz1UBg3UFAANIADBFAiEAzINWcUwsiiTQIS4Op/3MsDq2+1OGe1ytnX5bZqVtr+wCIF0QDSkj6TN9MPTKeJAbZe1eLz1UEWlownKXLPhb5672"},
                {"数据签名值","MIIENwYJKoZIhvcNAQcCoIIEKDCCBCQCAQExDjAMBggqgRzPVQGDEQUAMAsGCSqGSIb3DQEHAaCCAu4wggLqMIICjqADAgECAhQousanf+opFjfaD6KGUEkZ9ppcszAMBggqgRzPVQGDdQUAMIGHMQswCQYDVQQGEwJDTjEqMCgGA1UECgwh5Li05rKC5biC5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DMR4wHAYDVQQLDBXnvZHnu5zkv6Hmga/ljJbkuK3lv4MxLDAqBgNVBAMMI+S4tOayguW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/g0NBMB4XDTE3MTEyMjAxNTIyNFoXDTE4MTEyMjAxNTIyNFowgZwxGzAZBgkqhkiG9w0BCQEWDHRlc3RAMTYzLmNvbTEeMBwGA1UECwwV572R57uc5L+h5oGv5YyW5Lit5b+DMSowKAYDVQQKDCHkuLTmsoLluILlhazlhbHotYTmupDkuqTmmJPkuK3lv4MxEzARBgNVBAsMCklEOjM0MzM0MzMxHDAaBgNVBAMME+a1i+ivleaKleagh+WNleS9jUMwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASYz1E1apCko2lGl3BclRz7n7Jayp4TL5cr24wH59g5qJZrEXsGNBK0VljGCtWn8fb5fU6azOKd3gXaq2hLlPt4o4G+MIG7MB0GA1UdDgQWBBR97SrRAGzCPUVATD8Zkp1RznshxDAJBgNVHRMEAjAAMAsGA1UdDwQEAwIGwDAWBgNVHSUBAf8EDDAKBggrBgEFBQcDCDBqBgNVHR8BAf8EYDBeMFygWqBYhlZodHRwOi8vaXRydXNkZW1vLmNvbS9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9MDVGOUMyM0ZFQ0ZGNDVFNEM5ODczOEI3OTZBMzBEN0EwMjQ4QjNENDAMBggqgRzPVQGDdQUAA0gAMEUCIQDMg1ZxTCyKJNAhLg6n/cywOrb7U4Z7XK2dfltmpW2v7AIgXRANKSPpM30w9Mp4kBtl7V4vPVQRaWjCcpcs+FvnrvYxggEOMIIBCgIBATCBoDCBhzELMAkGA1UEBhMCQ04xKjAoBgNVBAoMIeS4tOayguW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEeMBwGA1UECwwV572R57uc5L+h5oGv5YyW5Lit5b+DMSwwKgYDVQQDDCPkuLTmsoLluILlhazlhbHotYTmupDkuqTmmJPkuK3lv4NDQQIUKLrGp3/qKRY32g+ihlBJGfaaXLMwDAYIKoEcz1UBgxEFADAMBggqgRzPVQGCLQUABEYwRAIgau5n0mTrwgsMHOVeWvTLjBR+MdG0alcID0Ek9daaZN4CIGvbxI9zufJw1V2mABfWb6jIynD+RHpSuQlSSDEGav04"}

            };

            return t_sign;

        }

        /// <summary>
        /// Shared certificate list: filterCerts fills it, CertFilter clears it, CAClose replaces
        /// it, and SignCertInit and EncCertInit read it.
        /// </summary>
        private ArrayList m_certs = new ArrayList();
        /// <summary>
        /// Issuer DNs used as filters; each entry adds one pass in filterCerts.
        /// </summary>
        private string[] arrayIssuerDN = new string[] { "C=CN, O=示范市数字交易中心, OU=网络信息化中心, CN=示范市数字交易中心CA" };
        private string[] ProgIDS = new string[] { "", "" };
    }
}
