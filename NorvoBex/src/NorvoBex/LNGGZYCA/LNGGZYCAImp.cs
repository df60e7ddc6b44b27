/*
 * Implements one certificate-authority driver on top of CommonCA: it finds a signing certificate
 * and an encryption certificate on a hardware key, uses them to sign, verify, encrypt and decrypt,
 * and reads names and other fields from them. The shared collection object certX is created in
 * CAInit and reconfigured by InitSignCer and InitEncCer. Most getters call InitSignCer lazily when
 * SignCer is still null, so CAInit must run first or those calls fail and return empty text.
 * Decryption falls back to an older certificate library through OldCAInit, InitOldEncCer and
 * GetOldDecryptSK. EpClientObj, EpClientJS4JS and EpClientJS generate page markup and script: an
 * ActiveX path for IE and a local HTTP service path for other browsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Cryptography;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using AlvorioServiceSecurity;
using System.Web;
using System.Configuration;
using ThoughtWorks.QRCode.Codec;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using EpSignature;
using Alvorio.Ebpu.Api;
using System.Security.Cryptography;
using System.IO;
using System.Web.UI;
using System.Security.Cryptography;

namespace NorvoBex.LNGGZYCA
{
    /// <summary>
    /// Keeps two sets of state: the current-library collection with its chosen signing and
    /// encryption certificates, and an older-library collection with its own encryption certificate
    /// that only the fallback decrypt path uses.
    /// </summary>
    class LNGGZYCAImp: CommonCA
    {
        /// <summary>
        /// Signing certificate picked by InitSignCer. It is null until a successful pick and again
        /// after CAClose, which is why each reader checks for null and calls InitSignCer first.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Encryption certificate picked by InitEncCer. GetEncryptSK, GetDecryptSK and GetCertSKID
        /// call InitEncCer again on every call, so this usually holds the last certificate loaded
        /// rather than one cached from start-up.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// One collection object is shared by InitSignCer and InitEncCer. Each of them overwrites
        /// the key-usage and issuer filters before calling Load, so the filters in force are
        /// whichever method ran last.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;

        /// <summary>
        /// Encryption certificate from the older library. InitOldEncCer sets it, and only
        /// GetOldDecryptSK reads it.
        /// </summary>
        private CertificateLib.CertificateXClass EncCer2;
        /// <summary>
        /// Created by OldCAInit. InitOldEncCer dereferences it, so calling InitOldEncCer before
        /// OldCAInit ends in a logged exception and a false result.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionO;
        /// <summary>
        /// GetProgID returns this fixed pair of empty strings.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// The fixed driver code 325 also appears as the platformcode string in the non-IE script
        /// built by EpClientJS. The two values have to change together.
        /// </summary>
        public override int CAType()
        {
            return 325;
        }

        /// <summary>
        /// Creates the collection that InitSignCer, InitEncCer and the file branch of GetEncryptSK
        /// depend on. Returns 1 on success. If the COM object cannot be created, it logs the error
        /// and returns 0.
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
                ShowLog("LNGGZYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Runs just before the fallback decrypt in GetDecryptSK. Each call builds a new
        /// older-library collection and replaces any earlier one. Returns 1 or 0 in the same way as
        /// CAInit.
        /// </summary>
        public int OldCAInit()
        {
            try
            {
                CertificateCollectionO = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "LNGGZYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
         
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Drops only the current-library references. The older-library collection and EncCer2 are
        /// left alone. Until CAInit runs again, InitSignCer and InitEncCer hit a null certX, catch
        /// the exception and return false.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Returns the issuer filter text that is passed as CF_Issuer_Contains on the server and
        /// also pasted into the generated client script inside single quotes. A configured value
        /// replaces the built-in list completely.
        /// </summary>
        public override string GetIssuer()
        {
            //CN=Beijing SM2 CA,OU=BJCA,O=BJCA,C=CN
            //CN=SHECA SM2,O=UniTrust,C=CN
            //CN=CFCA ACS SM2 OCA33,O=China Financial Certification Authority,C=CN
            //CN=LNCA,OU=lnca,O=Liaoning Digital Certificate Authority Management Co.Ltd,S=Liaoning,L=Shenyang,C=CN
            //CN=LNCA SM2,O=LNCA,S=LiaoNing,C=CN



            //【安心】
            //CN=AnXin SM2 CA,O=AnXin CA,C=CN

            //【安心】测试
            //CN=AnXintestsm2root,C=CN
            //CN=AnXin SM2 CA,O=AnXin CA,C=CN
            //【深圳】
            //CN=SZCA SM2 CA,OU=szca,O=ShenZhen Certificate Authority,L=Shenzhen,S=Guangdong,C=CN

            //CN=GDCA Public CA1,O=Global Digital Cybersecurity Authority Co.\\, Ltd.,C=CN



            //CN=SHECA G2,O=UniTrust,C=CN
            //读取配置文件里配置的CA信息
            string CA = System.Configuration.ConfigurationManager.AppSettings["LNGGZYCAIssuer"];

       
            // A missing key yields null and an empty value yields "". Both cases fall back to the
            // built-in list.
            if (string.IsNullOrEmpty(CA))
            {
                // The built-in list joins one issuer DN per entry with '|'. Entries use the
                // "C=..., O=..., CN=..." order, and the commented DNs above are the same issuers
                // written in reverse order.
                CA = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA" +
               "|C=CN, O=UniTrust, CN=SHECA SM2" +
               "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA33" +
               "|C=CN, S=Liaoning, L=Shenyang, O=Liaoning Digital Certificate Authority Management Co.Ltd, OU=lnca, CN=LNCA" +
               "|C=CN, S=LiaoNing, O=LNCA, CN=LNCA SM2" +
               "|C=CN, O=AnXin CA, CN=AnXin SM2 CA" +
               "|C=CN, CN=AnXintestsm2root" +
               "|C=CN, O=AnXin CA, CN=AnXin SM2 CA" +
               "|C=CN, S=Guangdong, L=Shenzhen, O=ShenZhen Certificate Authority, OU=szca, CN=SZCA SM2 CA" +
               "|C=CN, O=Global Digital Cybersecurity Authority Co., Ltd., CN=GDCA Public CA1"+
                "|C=CN, O=UniTrust, CN=SHECA G2";
            }
            return CA;
        }
        /// <summary>
        /// Picks the signing certificate. It sets quiet mode, crypto interface 3, the provider
        /// module, key-usage filter 32 and the issuer filter on the shared collection, then loads
        /// it. Returns true once SignCer is set and false on an empty result or any exception.
        /// </summary>
        public bool InitSignCer() 
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
               certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();
                // Load's result controls the choice. 0 means nothing matched, so the method
                // returns false and SignCer is left unchanged. 1 means one match, which is taken
                // directly. Any other value goes to the selection dialog.
                int rtn = certX.Load();
                if (rtn == 0)
                    return false;
                else if (rtn == 1)
                {
                    // With exactly one matching certificate, it is taken without prompting the
                    // user.
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields no certificate, setting Quiet on the null result
                    // throws. The catch below then turns that into false.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception exp)
            {
                return false;
            }
        }
        /// <summary>
        /// Same steps as InitSignCer, but with key-usage filter 16 so that the encryption
        /// certificate is picked. Because the collection is shared, this call leaves filter 16 in
        /// place for whatever loads next.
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
                    return false;
                else if (rtn == 1)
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
            catch (Exception exp)
            {
                return false;
            }
        }
        /// <summary>
        /// Succeeds only when both certificates can be picked and CheckCert accepts the result.
        /// Because of the &amp;&amp; short-circuit, InitEncCer is not attempted when InitSignCer
        /// fails. Every failure path returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    // CheckCert sees that SignCer is now set, so it inspects this certificate
                    // instead of loading a new list.
                    if (CheckCert() == "1")
                    {
                        return 1;
                    }
                }
               
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("LNGGZYCA证书初始化异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            
        }

        /// <summary>
        /// If no signing certificate can be loaded, SignCer stays null and reading SerialNumber
        /// throws. The exception is logged and "" is returned.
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
                ShowLog("LNGGZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Derives the unit name from the signing certificate. The first issuer/subject rule that
        /// matches decides which subject part or extension holds the name. When the chosen rule
        /// finds nothing, or no rule matches, it falls back to the certificate's friendly name. An
        /// exception inside a rule returns "" without that fallback.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // Starts empty so that the check at the end can tell whether any rule produced a
                // value.
                string sjjg = "";
                // The certificate text from GetCertConext is passed to X509Certificate2 as UTF-8
                // bytes. If GetCertConext returned "", the constructor throws and the method
                // returns "".
                X509Certificate2 x = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                // Subject and issuer tests are plain substring checks on the whole DN string, so a
                // marker is found in any attribute, not just in a particular one.
                if (x.Subject.Contains("CFCA") && x.Subject.Contains("Individual"))
                {
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        // When several extensions carry this OID, the last one seen supplies the
                        // value.
                        if (extension.Oid.Value == "1.2.86.1")
                        {
                            sjjg = Encoding.UTF8.GetString(extension.RawData);
                            // Drops the first two characters of the raw value decoded as text. For
                            // example, a raw value read as "xyUnit A" becomes "Unit A". A raw
                            // value shorter than two characters throws, and the outer catch
                            // returns "".
                            sjjg = sjjg.Substring(2);
                        }
                    }
                }else if (x.Issuer.Contains("AnXin") && x.Subject.Contains("LNGSYZ") && x.Subject.Contains("LNSGGZY"))
                {
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        // The subject is parsed once per extension, and every pass gives the same
                        // result. A certificate with no extensions therefore leaves the value
                        // empty, and the friendly-name fallback applies.
                        string[] x1 = x.Subject.Split(',');
                        foreach (string xx1 in x1)
                        {
                            if (xx1.Trim().StartsWith("CN"))
                            {
                                // Takes the text after '@' in the CN value. For example,
                                // "CN=abc@Unit A" becomes "Unit A". A CN without '@' makes Split
                                // return one element, index 1 throws, and the method returns "".
                                sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1).Split('@')[1];
                            }
                        }
                    }
                }
                else if (x.Issuer.Contains("AnXin") && x.Subject.Contains("LNSGGZY"))
                {
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        // Splitting on ',' cuts any value that itself contains a comma. For
                        // example, "CN=A, B, OU=C" yields the parts "CN=A", " B" and " OU=C".
                        if (x.Subject.Contains("OU"))
                        {
                            string[] x1 = x.Subject.Split(',');
                            foreach (string xx1 in x1)
                            {
                                if (xx1.Trim().StartsWith("OU"))
                                {
                                    sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                        else
                        {
                            string[] x1 = x.Subject.Split(',');
                            foreach (string xx1 in x1)
                            {
                                if (xx1.Trim().StartsWith("CN"))
                                {
                                    sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else if (x.Issuer.Contains("SHECA") && x.Subject.Contains("LNSGGZY"))
                {
                    string[] x1 = x.Subject.Split(',');
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        if (x.Subject.Contains("CN"))
                        {
                            foreach (string xx1 in x1)
                            {
                                
                                if (xx1.Trim().StartsWith("CN"))
                                {
                                    sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                    // For example, "CN=abc@xyz, OU=Unit A" ends as "Unit A", while "CN=Unit A" is
                    // kept unchanged.
                    if (sjjg.Contains("@"))
                    {
                        foreach (string xx1 in x1)
                        {
                            if (xx1.Trim().StartsWith("OU"))
                            {
                                sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                   
                  
                }
                else if (x.Issuer.Contains("GDCA") && x.Subject.Contains("LNSGGZY"))
                {
                    string[] x1 = x.Subject.Split(',');
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        if (x.Subject.Contains("CN"))
                        {
                            foreach (string xx1 in x1)
                            {

                                if (xx1.Trim().StartsWith("CN"))
                                {
                                    sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                    // The OU substitution only runs when the CN value contains '@'.
                    if (sjjg.Contains("@"))
                    {
                        foreach (string xx1 in x1)
                        {
                            if (xx1.Trim().StartsWith("OU"))
                            {
                                sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                            }
                        }
                    }


                }
                else if (x.Issuer.Contains("SZCA") && x.Subject.Contains("LNSGGZY"))
                {
                    string qyorper = "";
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        if (extension.Oid.Value == "1.2.86.11.7.7550205")
                        {
                            qyorper = Encoding.UTF8.GetString(extension.RawData);
                            // Drops the first two characters of the decoded raw value before the
                            // comparison below, in the same way as the first branch.
                            qyorper = qyorper.Substring(2);
                        }
                    }
                    // For organisation certificates, the last CN part of the subject becomes the
                    // unit name.
                    if (qyorper.Equals("Orangizational"))
                    {
                        
                        var en1 = x.Extensions.GetEnumerator();
                        while (en1.MoveNext())
                        {
                            X509Extension extension = en1.Current;
                            string[] x1 = x.Subject.Split(',');
                            foreach (string xx1 in x1)
                            {
                                if (xx1.Trim().StartsWith("CN"))
                                {
                                    sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }else if (qyorper.Equals("Personal"))
                    {
                        // For person certificates, the unit comes from the O part of the subject.
                        var en2 = x.Extensions.GetEnumerator();
                        while (en2.MoveNext())
                        {
                            X509Extension extension = en2.Current;
                            string[] x1 = x.Subject.Split(',');
                            foreach (string xx1 in x1)
                            {
                                string[] xx1s = xx1.Trim().Split('=');
                                // Compares the attribute key exactly, so "OU=..." parts are not
                                // mistaken for "O=...".
                                if (xx1s[0].Equals("O"))
                                {
                                    sjjg= xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For every other certificate, it reads the whole raw value of the listed
                    // extension as text, with no characters dropped, and searches it for "SF".
                    string orgperson = "";
                    var en1 = x.Extensions.GetEnumerator();
                    while (en1.MoveNext())
                    {
                        X509Extension extension = en1.Current;
                        if (extension.Oid.Value == "1.2.156.112562.2.1.1.1")
                        {
                            orgperson = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }
                    if (orgperson.Contains("SF"))
                    {
                        string[] x1 = x.Subject.Split(',');
                        foreach (string xx1 in x1)
                        {
                            // StartsWith("O") also matches "OU=" parts, so whichever O or OU part
                            // comes last in the subject supplies the value.
                            if (xx1.Trim().StartsWith("O"))
                            {
                                sjjg = xx1.Trim().Substring(xx1.Trim().IndexOf("=") + 1);
                            }
                        }
                    }

                }
              
                // Falls back to the signing certificate's friendly name when no rule produced a
                // value.
                if (sjjg == "")
                {
                    sjjg = GetPUName();
                }
               
                return sjjg;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// GetPUName catches its own exceptions and returns "", so this outer handler rarely sees
        /// one.
        /// </summary>
        public override string GetUnitNameForPersonKey()
        {
            try
            {
                return GetPUName();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CALRALIA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's friendly name, loading the certificate first if
        /// needed. Failure to load leads to a null dereference, which is caught and logged, and ""
        /// is returned.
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
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the expiry time in whatever text form the certificate library produces. It does
        /// not parse or reformat the value.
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
                ShowLog("LNGGZYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the issuer DN of the signing certificate.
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
                ShowLog("LNGGZYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses the certificate text again with X509Certificate2 to get the subject DN in the
        /// .NET format. A parse failure is logged and returns "".
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                X509Certificate2 x = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));

                return x.Subject.ToString();

            }
            catch (Exception ex)
            {
                ShowLog("LNGGZYCA证书获取证书使用者异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certificate text returned here is what GetCertUnitName and GetCertSubject parse, so
        /// returning "" on failure makes those methods fail in turn.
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
                ShowLog("LNGGZYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">原文</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
           
            // Signs with the signing certificate, loading it first if needed. Any failure is
            // logged together with the original text and returns "".
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                
                // The certificate library does the signing directly on the string argument.
                return SignCer.PKCS1String(strData);
                
            }
            catch (Exception ex)
            {
                ShowLog("LNGGZYCA签名异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace+"验签原文："+ strData);
                return "";
            }
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer">证书</param>
        /// <param name="StrDs">签名数据</param>
        /// <param name="nDigest">签名算法</param>
        /// <param name="intSerVerify">是否服务器端验证</param>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            
            // Verifies locally with a certificate built from the base64 text in strCer. It returns
            // the string "1" for a valid signature and "0" for every other outcome, including
            // exceptions.
            try
            {
                // Creates the collection on demand, so verification also works when CAInit never
                // ran.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The library reports success as 0. The result is turned into text and mapped
                // below.
                string res = verifyCer.PKCS1Verify(StrDs, strOrgData).ToString();
                // For example, a library result of 0 gives "1", and any non-zero result gives "0".
                if (res == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
                
            }
            catch (System.Exception ex)
            {
                ShowLog("LNGGZYCA验签异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData +"验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Returns the encryption certificate text, loading the certificate first when none is
        /// held. A failed load leads to a null dereference, which is logged and returns "".
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if(EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
                
            }
            catch (Exception ex)
            {
                ShowLog("LNGGZYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strCertPath">传 "" 走key 传路径 走证书</param>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chooses between a certificate file and the hardware key. File.Exists returns false
            // for "" and for any path that does not exist, so both of those use the key.
            string SI;
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tLNGGZYCA使用软证书加密");
                    // Removes the PEM armour lines and line breaks to leave bare base64. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
                    // becomes "MIIB".
                    SI = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // After the "\r\n" pairs are gone, lone '\r' and '\n' characters are removed
                    // too, which covers files saved with other line-ending styles.
                    SI = SI.Replace("\r", "");
                    SI = SI.Replace("\n", "");
                    

                    // This uses certX, so it needs CAInit to have run first. Otherwise the null
                    // dereference is caught and the result is "".
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(SI);
                    
                    SI = fileCer.PublicEncrypt(strData);
                }
                catch (System.Exception err)
                {
                    ShowLog("LNGGZYCA证书公钥加密异常：" + err.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + err.StackTrace);
                    SI = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tLNGGZYCA使用CA锁加密");
                    // Reloads the encryption certificate on every call. Its boolean result is not
                    // checked: if the load fails, the earlier EncCer is used, and if there is
                    // none, the null dereference leads to "".
                    InitEncCer();
                    SI = EncCer.PublicEncrypt(strData);
                }
                catch (System.Exception err)
                {
                    ShowLog("LNGGZYCA读Key加密异常：" + err.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + err.StackTrace);
                    SI = "";
                }
            }
            return SI;
        }

        /// <summary>
        /// Decrypts with the current library first. A null or empty result is treated as
        /// undecryptable and triggers the older-library fallback.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                
                // Reloads the certificate before each decrypt, with the same unchecked result as
                // in GetEncryptSK.
                InitEncCer();
                string rtn = EncCer.PrivateDecrypt(strData);
                if(rtn == null || rtn == "")
                {
                    // The older collection is created just before the fallback, because nothing
                    // else in the class calls OldCAInit.
                    OldCAInit();
                    return GetOldDecryptSK(strData);
                }
                return rtn;
            }
            catch (Exception ex)
            {
                ShowLog("LNGGZYCA数据解密异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Decrypts data made of ciphertext chunks separated by '★'. Each chunk is expected to
        /// decrypt to base64, which is decoded to bytes and read as UTF-8 text, and the pieces are
        /// joined in order. For example, if chunk one gives the base64 of "ab" and chunk two gives
        /// that of "cd", the result is "abcd".
        /// </summary>
        public string GetOldDecryptSK(string strData)
        {
            string tmpRtn = "";
            string rtn = "";
            byte[] ret = null;
            try
            {
                InitOldEncCer();
                // StringSplitOptions.None keeps empty pieces, so a trailing '★' produces an empty
                // final chunk that is still passed to PrivateDecrypt.
                foreach (string item in strData.Split(new string[] { "★" }, StringSplitOptions.None))
                {
                    // If any chunk decrypts to "", the whole result is "", even when earlier
                    // chunks succeeded.
                    tmpRtn = EncCer2.PrivateDecrypt(item);
                    if (tmpRtn == "")
                    {
                        return "";
                    }
                    // A chunk that is not valid base64 makes FromBase64String throw, and the
                    // method then returns "". A chunk that decodes to zero bytes adds nothing.
                    ret = Convert.FromBase64String(tmpRtn);
                    if (ret != null && ret.Length > 0)
                    {
                        rtn += Encoding.UTF8.GetString(ret);
                    }
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA老数据解密异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Picks the older-library encryption certificate using the same settings as InitEncCer.
        /// Unlike InitEncCer, it does not set Quiet on the chosen certificate.
        /// </summary>
        public bool InitOldEncCer()
        {
            try
            {
                CertificateCollectionO.Quiet = 1;
                CertificateCollectionO.CryptoInterface = 3;
               CertificateCollectionO.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionO.CF_KeyUsage = 16;
                CertificateCollectionO.CF_Issuer_Contains = GetIssuer();
                int rtn = CertificateCollectionO.Load();
                if (rtn == 0)
                    return false;
                else if (rtn == 1)
                {
                    // The result is cast to the concrete class type. If the library hands back
                    // another implementation, the cast throws, and the catch logs it and returns
                    // false.
                    EncCer2 = (CertificateLib.CertificateXClass)CertificateCollectionO.GetAt(0);
                    return true;
                }
                else
                {
                    // When the dialog yields no certificate, EncCer2 becomes null without an error
                    // here, and GetOldDecryptSK then fails on the null and returns "".
                    EncCer2 = (CertificateLib.CertificateXClass)CertificateCollectionO.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA老加密证书初始化异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds the client script for the current request. For IE it drives the ActiveX objects
        /// that EpClientObj writes, looked up by element id. For other browsers it sends JSON
        /// messages to a local HTTP service. In both cases it defines the same set of EpCaObj
        /// prototype methods, so page code can call either version.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder JS = new StringBuilder();
            // The issuer text is pasted into single-quoted script literals, so the configured
            // value must not contain a single quote.
            string CAIssuer = GetIssuer();
            string aKey = System.Configuration.ConfigurationSettings.AppSettings["ZALTARIOLicenseKey"];
            if (string.IsNullOrEmpty(aKey))
            {
                aKey = "YOUR_LICENSE_KEY";
            }
            // The browser check runs against the current HTTP request, so this method only works
            // inside one.
            if (CheckIsIE())//IE
            {
                // Page-level globals shared by the generated functions. InitSignCer and InitEncCer
                // fill them, and the prototype methods read them.
                JS.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
                // Base64 decoder that returns a string of single-byte characters. It returns ''
                // when the length is not a multiple of 4 or when characters outside the alphabet
                // appear. For example, for "YWI=" the values are 24, 22, 8 and 64, so chr1 is
                // (24<<2)|(22>>4)=97 'a', chr2 is (6<<4)|(8>>2)=98 'b', and chr3 is skipped
                // because enc4 is 64, giving "ab".
                JS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; " +
                    "if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} " +
                    "do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); " +
                    "return output;}");

                //签名证书初始化
                JS.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
                // Client copy of the server InitEncCer, using filter '16' on the same ActiveX
                // collection as InitSignCer. Unlike the server method, a Load result of 0 also
                // opens the selection dialog.
                JS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
                //初始化证书
                JS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer();  if(SignCer ==null){return false;}  "+
                  "else if((SignCer.Issuer.indexOf('CFCA')!='-1') && (SignCer.Subject.indexOf('LNWLZB')!='-1')){return true;}"+
                  "else if(SignCer.Issuer.indexOf('LNCA')!='-1'){return true;}" +
                  "else if(SignCer.Issuer.indexOf('BJCA')!='-1'){return true;}" +
                  "else if(SignCer.Issuer.indexOf('AnXin')!='-1'&&SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}" +
                  "else if(SignCer.Issuer.indexOf('SHECA')!='-1'&&SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}" +
                  "else if(SignCer.Subject.indexOf('LNWLZB')!='-1'){return true;}" +
                  "else if((SignCer.Issuer.indexOf('SZCA')!='-1')&&(SignCer.Subject.indexOf('LNSGGZY')!='-1')){return true;}" +
                  "else if((SignCer.Issuer.indexOf('AnXin')!='-1')&&(SignCer.Subject.indexOf('LNSGGZY')!='-1')){return true;}" +
                  "else if((SignCer.Issuer.indexOf('SHECA')!='-1')&&(SignCer.Subject.indexOf('LNSGGZY')!='-1')){return true;}" +
                  "else if((SignCer.Issuer.indexOf('GDCA')!='-1')&&(SignCer.Subject.indexOf('LNSGGZY')!='-1')){return true;}" +
                  "else{return false;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                //序列号
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //使用者
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //签名证书
                JS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}" +
                    "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //加密证书
                JS.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //证书唯一号
                JS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //CK
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //有效期
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //签章信息
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + aKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                //签名
                JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //验签
                JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //Encrypt
                JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //Decrypt 
                JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");

                // Uses the same arguments as the server CheckUserPin: 100, the password and an
                // empty string.
                JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //签名证书颁发者
                JS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Client copy of InitOldEncCer. It uses the separate 'CertificateCollectionO'
                // object so that the current-library collection keeps its own filters.
                JS.AppendLine("function InitOldEncCer(){ try{ $$('CertificateCollectionO').Quiet = 1;$$('CertificateCollectionO').CryptoInterface = 3; $$('CertificateCollectionO').CF_KeyUsage = '16';$$('CertificateCollectionO').CF_Issuer_Contains = '" + CAIssuer + "';$$('CertificateCollectionO').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionO').Load(); if(rtn == 1){ OldEncCer = $$('CertificateCollectionO').GetAt(0);} else{ OldEncCer = $$('CertificateCollectionO').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
                // Client version of GetOldDecryptSK. It splits on '★', decrypts each chunk,
                // decodes it with decode64 and turns the byte string into text with
                // decodeURIComponent(escape(...)). An empty result at any step returns ''.
                JS.AppendLine("function Decrypt1(JiaMiData){try{if (JiaMiData == '')return '';InitOldEncCer();"+
                    "var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';"+
                    "for (var i = 0; i< OrgstrData.length; i++){var basertn = OldEncCer.PrivateDecrypt(OrgstrData[i]);"+
                    "if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += decodeURIComponent(escape(rtn));else return '';}}" +
                    "return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            }
            else //NONIE
            {
                // Settings for the non-IE path. The service address and port fall back to the
                // local defaults below, and the optional values are pasted into the script as they
                // are.
                string rootUrl = System.Configuration.ConfigurationSettings.AppSettings["IWebNetUrl"];
                if (string.IsNullOrEmpty(rootUrl))
                {
                    rootUrl = "http://127.0.0.1";
                }
                // The port is inserted into the script as a bare number, so the configured value
                // must be numeric for the generated script to parse.
                string port = System.Configuration.ConfigurationSettings.AppSettings["IWebNetPort"];
                if (string.IsNullOrEmpty(port))
                {
                    port = "11345";
                }
                // A missing PDF type or license key becomes null, and concatenating null in C#
                // yields "", so the script receives empty strings for them.
                string strPDFType = System.Configuration.ConfigurationSettings.AppSettings["IWebNetPDFType"];
                string strLicenseKey = System.Configuration.ConfigurationSettings.AppSettings["IWebNetLicenseKey"];
                string iWebNetTip = System.Configuration.ConfigurationSettings.AppSettings["iWebNetTip"];
                if (string.IsNullOrEmpty(iWebNetTip))
                {
                    iWebNetTip = "程序启动失败，请重装驱动后重启电脑尝试。";
                }
                // Must match the value returned by CAType. It is sent as the platform code in
                // InitClientCert and passed to Init.
                string platformcode = "325";



                // Exposes the configured values as page globals as well as inside the helper
                // object.
                JS.AppendLine("var IsHttps =\"" + rootUrl + "\";");
                JS.AppendLine("var strIWebNetPDFType =\"" + strPDFType + "\";");
                JS.AppendLine("var strIWebNetLicenseKey =\"" + strLicenseKey + "\";");

                // Helper object for the local service. Init stores the CA type, takes a saved port
                // from a cookie and probes the service with a synchronous GET that times out after
                // 150 ms. recon tries only def_port, because the loop bound is def_port+1. A
                // successful probe sets i to 999999, and the loop's increment makes it 1000000,
                // which skips the error message. For example, with port 11345 and a failed probe,
                // i ends at 11346 and the tip is shown.
                JS.AppendLine("var iWebNet={" +
              "config:{" +
              "rootUrl:\"" + rootUrl + "\"," +
              "catype:-1," +
              "def_port:" + port + "," +
              "port:" + port + "" +
              "},Init:function(catype,port){" +
              "if(!catype)return;" +
              "iWebNet.config.catype=catype;" +
              "csp=$.cookie(catype+'_port');" +
              "if(csp){iWebNet.config.port=csp}" +
              "if(port){iWebNet.config.def_port=port}" +
              "iWebNet.connect(iWebNet.config).done(function(data){" +
              "if(data.CAType==iWebNet.config.catype){" +
              "$.cookie(catype+\"_port\",port)" +
              "}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){" +
              "var i=iWebNet.config.def_port;" +
              "for(;i<iWebNet.config.def_port+1;i++){" +
              "iWebNet.config.port=i;" +
              "iWebNet.connect(iWebNet.config).done(function(data){" +
              "i=999999;" +
              "$.cookie(catype+\"_port\",i)" +
              "})}if(i==1000000){}else{iWebNet.showMsg('"+ iWebNetTip +"')}},connect:function(cfg){" +
              "$.support.cors=true;" +
              "return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{" +
              "alert(s)}},PostMsg:function(data){" +
              "var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){" +
              "rtn=d}).fail(function(jqXHR,textStatus,errorThrown){" +
              "throw errorThrown;});return rtn},Prepare:function(qrtype){" +
              "return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");


                //如果需要指定端口，请用 Init 方法。
                JS.AppendLine("EpCaObj.prototype.iWebOAMacAddress=function(type){var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'iWebOAMac'}}};var iwmac=iWebNet.PostMsg(mddata);if(iwmac!=''){return iwmac.body.qrinfo.ext['Mac']}}");
                // These helpers post a request whose qrcodetype names the query and read a single
                // field under body.qrinfo.ext. When the reply is '', they return undefined.
                JS.AppendLine("EpCaObj.prototype.MacAddress=function(type){var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}};var iwmac=iWebNet.PostMsg(mddata);if(iwmac!=''){return iwmac.body.qrinfo.ext['Mac']}}");
                JS.AppendLine("EpCaObj.prototype.iWebOAIP=function(){var iprtn=iWebNet.PostMsg(iWebNet.Prepare('iWebOAIp'));if(iprtn!=''){return iprtn.body.qrinfo.ext['Ip']}}");
                // IP and DriverVersion call Init first. The other helpers use whatever port an
                // earlier Init chose, or the configured default.
                JS.AppendLine("EpCaObj.prototype.IP=function(){iWebNet.Init('" + platformcode + "');var iprtn=iWebNet.PostMsg(iWebNet.Prepare('ActiveIp'));if(iprtn!=''){return iprtn.body.qrinfo.ext['Ip']}}");
                JS.AppendLine("EpCaObj.prototype.HostName=function(){var hdrtn=iWebNet.PostMsg(iWebNet.Prepare('HostName'));if(hdrtn!=''){return hdrtn.body.qrinfo.ext['HostName']}}");
                JS.AppendLine("EpCaObj.prototype.HardID=function(){var hnrtn=iWebNet.PostMsg(iWebNet.Prepare('HardID'));if(hnrtn!=''){return hnrtn.body.qrinfo.ext['HardID']}}");
                JS.AppendLine("EpCaObj.prototype.HardIDExt=function(){var hdrtnext=iWebNet.PostMsg(iWebNet.Prepare('HardDeskIDExt'));if(hdrtnext!=''){return hdrtnext.body.qrinfo.ext['HDExt']}}");
                JS.AppendLine("EpCaObj.prototype.CPUID=function(){var cpurtn=iWebNet.PostMsg(iWebNet.Prepare('CPUID'));if(cpurtn!=''){return cpurtn.body.qrinfo.ext['CPUID']}}");
                JS.AppendLine("EpCaObj.prototype.CPUIDExt = function() { var rtnCPU=iWebNet.PostMsg(iWebNet.Prepare('CPUIDExt'));if (rtnCPU!='')return rtnCPU.body.qrinfo.ext['CPUIDExt'];else return '';}");
                JS.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber=function(){var msnum=iWebNet.PostMsg(iWebNet.Prepare('MotherBoardSerialNumber'));if(msnum!=''){return msnum.body.qrinfo.ext['MotherBoardSerialNumber']}}");
                JS.AppendLine("EpCaObj.prototype.HardDeskID4WMI=function(){var hdwmi=iWebNet.PostMsg(iWebNet.Prepare('HardDeskID4WMI'));if(hdwmi!=''){return hdwmi.body.qrinfo.ext['HardDeskID4WMI']}}");
                JS.AppendLine("EpCaObj.prototype.DriverVersion=function(DQCode){iWebNet.Init('" + platformcode + "');var dvdata={'body':{'qrinfo':{'ext':{'DQCode':DQCode },'qrcodetype':'DriverVersion'}}}; var dvversion = iWebNet.PostMsg(dvdata);  if(dvversion!='') return dvversion.body.qrinfo.ext['DriverVersion']}");


                // Non-IE initialisation. It calls Init with the platform code, posts a CAType
                // request carrying that code, then posts CAInit and reports success only when
                // qrstatus is '1'. An empty reply makes rtn.body throw, which ends in ThrowEx.
                JS.AppendLine("EpCaObj.prototype.InitClientCert=function(){try{" +
                " iWebNet.Init('" + platformcode + "'); var pDataChange=iWebNet.Prepare('CAType');pDataChange.body.qrinfo.platformcode='" + platformcode + "';iWebNet.PostMsg(pDataChange);var pData=iWebNet.Prepare('CAInit');pData.body.qrinfo.platformcode='" + platformcode + "';var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false}" +
                "catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!')}}\r\n");

                // Like the IE version, it writes the value into the matching page field as well as
                // returning it. An empty reply returns '' and leaves the field unchanged.
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN=function(){" +
                "try{var rtnSN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertSN'));if(rtnSN!=''){var rtn=rtnSN.body.qrinfo.certobject['sn'];$$('[PID]SN').value=rtn;return rtn}else return''}" +
                "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!')}}");


                // Asks the service with request type 'GetUnitNameForPersonKey', which differs from
                // the method name, and reads certobject['cn'] from the reply.
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN=function(){" +
                 "try{var rtnCN=iWebNet.PostMsg(iWebNet.Prepare('GetUnitNameForPersonKey'));if(rtnCN!=''){var rtn=rtnCN.body.qrinfo.certobject['cn'];$$('[PID]CN').value=rtn;return rtn}else return''}" +
                 "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!')}}");

                // Reads the signing certificate text from certobject['signcert'] and stores it in
                // the public-key field.
                JS.AppendLine("EpCaObj.prototype.SignCert=function(){" +
                   "try{var rtnSC=iWebNet.PostMsg(iWebNet.Prepare('SignCert'));if(rtnSC!=''){var rtn=rtnSC.body.qrinfo.certobject['signcert'];$$('[PID]PublicKey').value=rtn;return rtn}else return''}" +
                   "catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!')}}");
                // The encryption certificate arrives under the key 'decryptcert', not under a key
                // named after encryption.
                JS.AppendLine("EpCaObj.prototype.EncCert=function(){" +
                    "try{var rtnEC=iWebNet.PostMsg(iWebNet.Prepare('EncCert'));if(rtnEC!=''){var rtn=rtnEC.body.qrinfo.certobject['decryptcert'];$$('[PID]EPublicKey').value=rtn;return rtn}else return''}" +
                    "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                //获取唯一号
                JS.AppendLine("EpCaObj.prototype.DeviceNum=function(){" +
                   "try{var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN!=''){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn}else return''}" +
                   "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
                //获取密钥标识符
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID=function(){" +
                    "try{var rtnCKID=iWebNet.PostMsg(iWebNet.Prepare('CertSubjectKeyID'));if(rtnCKID!=''){var rtn=rtnCKID.body.qrinfo.certobject['skid'];$$('[PID]CK').value=rtn;return rtn}else return''}" +
                    "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!')}}");
                //获取签章信息
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo=function(){" +
                    "try{var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'" + strPDFType + "','LicenseKey':'" + strLicenseKey + "'},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");



                // This and the following signing, verifying and crypto wrappers wrap their data in
                // signatureobjects or decryptobjects arrays and read element 0 of the reply.
                // VerifyData returns true only when that element's desc is '1'.
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi=function(){" +
                    "try{var rtnYXQ=iWebNet.PostMsg(iWebNet.Prepare('CertYouXiaoQi'));if(rtnYXQ!=''){var rtn=rtnYXQ.body.qrinfo.certobject['yxq'];$$('[PID]YXQ').value=rtn;return rtn;}else return'';}" +
                    "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!')}}");
                //获取签名结果
                JS.AppendLine("EpCaObj.prototype.SignData= function(OrgData){$$('[PID]OrgData').value=OrgData;try{" +
                    "var SignData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData}],'qrcodetype':'SignData'}}};var rtnSigned=iWebNet.PostMsg(SignData);if(rtnSigned!=''){var rtn=rtnSigned.body.qrinfo.signatureobjects[0]['signed'];$$('[PID]DS').value=rtn;return rtn;}else return'';}" +
                    "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                //验签
                JS.AppendLine("EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try{" +
                    "var VerifyData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData,'signed':SinInfo,'cert':SingCerInfo}],'qrcodetype':'VerifyData'}}};var rtnVRRes=iWebNet.PostMsg(VerifyData);if(rtnVRRes!=''){if(rtnVRRes.body.qrinfo.signatureobjects[0]['desc']=='1')return true;}return false;}" +
                    "catch(ex){ThrowEx('数据验签出现异常!')}}");

                //Encrypt
                JS.AppendLine("EpCaObj.prototype.Encrypt=function(OrgData){" +
                    "try{var EncData={'body':{'qrinfo':{'ext':{'CertPath':''},'decryptobjects':[{'org':OrgData}],'qrcodetype':'Encrypt'}}};" +
                    "var rtnVRRes=iWebNet.PostMsg(EncData);if(rtnVRRes!=''){return rtnVRRes.body.qrinfo.decryptobjects[0]['encryed'];}else return'';}" +
                    "catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                //Decrypt
                JS.AppendLine("EpCaObj.prototype.Decrypt= function(JiaMiData){" +
                    "try{var DecData={'body':{'qrinfo':{'decryptobjects':[{'encryed':JiaMiData}],'qrcodetype':'Decrypt'}}};" +
                    "var rtnDec=iWebNet.PostMsg(DecData);if(rtnDec!='')return rtnDec.body.qrinfo.decryptobjects[0]['org'];else return''}" +
                    "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                //获取签名证书的颁发者
                JS.AppendLine("EpCaObj.prototype.Bfjg=function(){" +
                     "try{var rtnBfjg=iWebNet.PostMsg(iWebNet.Prepare('Bfjg'));if(rtnBfjg!='')return rtnBfjg.body.qrinfo.certobject['dn'];else return''}" +
                     "catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!')}}");

                //Check密码
                JS.AppendLine("EpCaObj.prototype.CheckPin= function(pwd){" +"try{var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};" +
                   "var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp!=''){return rtnckp.body.qrinfo.ext['pwd']}return 0}" +
                   "catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");

                //获取版本号
                JS.AppendLine("EpCaObj.prototype.DriverVersion= function(area){try{var SSData={'body':{'qrinfo':{'ext':{'DQCode':area },'qrcodetype':'DriverVersion'}}};" +
                "var rtndev=iWebNet.PostMsg(SSData);if(rtndev!=''){return rtndev.body.qrinfo.ext['DriverVersion']}return''}" +
                "catch(ex){ThrowEx('获取版本号异常，可能的原因：'+ex.description)}}");


                // Reads the device maker from certobject['devcompany'] and returns '' when the
                // reply is empty.
                JS.AppendLine("EpCaObj.prototype.DevCompany= function(){" +
                  "try{var rtnCpname = iWebNet.PostMsg(iWebNet.Prepare('DevCompany'));if(rtnCpname !=''){return rtnCpname.body.qrinfo.certobject['devcompany'];}return''}" +
                  "catch(ex){ThrowEx('获取设备厂商失败，可能的原因：'+ex.description)}}");

                // Logs the request to the console. Errors are swallowed, so the function returns
                // undefined on an exception and '0' on an empty reply.
                JS.AppendLine("EpCaObj.prototype.NewBrowserPage = function(url) {" +
                  "try { var CPData = {'body': {'qrinfo': {'ext': {'PageAddress': url," +
                  "'BrowserType': ''},'qrcodetype': 'NewBrowserPage'}}}; console.log(CPData); var rtnourl = iWebNet.PostMsg(CPData); if (rtnourl != '') { return rtnourl.body.qrinfo.ext['res']; } else return '0'; } " +
                  "catch(ex) {}}");

                // Unlike the helpers without a catch, this returns '' rather than undefined when
                // the reply is empty.
                JS.AppendLine("EpCaObj.prototype.GetMacExt = function() { var rtnMac=iWebNet.PostMsg(iWebNet.Prepare('GetMacExt'));if (rtnMac!='')return rtnMac.body.qrinfo.ext['MacExt'];else return '';}");

                // Reads the organisation code from certobject['OrganizationCode'].
                JS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function(){try{var rtnOrganizationCode=iWebNet.PostMsg(iWebNet.Prepare('OrganizationCode'));if(rtnOrganizationCode!='')return rtnOrganizationCode.body.qrinfo.certobject['OrganizationCode'];else return''}catch(ex){ThrowEx('读取证书组织机构代码证号出现异常，请检查锁是否插好!')}}");

            }


            return JS;

        }

        /// <summary>
        /// Uses the current request's browser capability data and compares names in upper case.
        /// Both names the capability data may report for IE count as IE. With no current request,
        /// HttpContext.Current is null and the call throws to the caller.
        /// </summary>
        public bool CheckIsIE()
        {
            string brow = System.Web.HttpContext.Current.Request.Browser.Browser;
            if (brow.ToUpper() != "IE" && brow.ToUpper() != "INTERNETEXPLORER")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For IE only, writes zero-size object tags whose ids are the names the IE script looks up
        /// with $$. Renaming an id here means changing the same name in EpClientJS. Other browsers
        /// get an empty builder.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder sbObj = new StringBuilder();
            if (CheckIsIE())//IE
            {
                sbObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
                sbObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionO'></object>");
                sbObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
                sbObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
                sbObj.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
               
            }
            return sbObj;
        }
        /// <summary>
        /// For non-IE browsers, adds the jQuery cookie plugin that the helper object uses to
        /// remember the service port.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {

            StringBuilder sbObj = new StringBuilder();



            if (!CheckIsIE())
            {
                // Builds the site root path. For example, an application path of "/" gives "/" and
                // "/app" gives "/app/".
                string rootpath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
                sbObj.AppendLine("<script type=\"text/javascript\" src=\"" + rootpath + "UI/jquery.cookie.js\"></script>");

            }
            return sbObj;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed certificate-type code returned to the caller.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Checks the key PIN through an ActiveX control hosted in a hidden Form. Hosting it there,
        /// between BeginInit and EndInit, initialises the control before the call. Returns the
        /// control's result, or 2 when anything throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit Ax = null;
            System.Windows.Forms.Form pForm = null;
            try
            {
                Ax = new AxIWEBOALib.AxDocEdit();
                pForm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(Ax)).BeginInit();
                pForm.Controls.Add(Ax);
                ((System.ComponentModel.ISupportInitialize)(Ax)).EndInit();
                // Uses the same arguments as the generated IE script's CheckPin: 100, the password
                // and an empty string.
                int rtn = Ax.CheckUserPin(100, strPwd, "");
                if (rtn == 1)
                {
                    return 1;
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path. It closes the host form and disposes the control so that
                // each check leaves nothing behind.
                if (pForm != null) pForm.Close();
                if (Ax != null) Ax.Dispose();
            }
        }
        /// <summary>
        /// Creates a fresh COM object on each call and reads the serial of device index 0. Failures
        /// are logged and return "".
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                HSICCERTXLib.CertX ZGCAAX = new HSICCERTXLib.CertXClass();
                return ZGCAAX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
               
            }
        }
        /// <summary>
        /// Returns the same device serial as GetDeviceNum, by the same call.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                HSICCERTXLib.CertX ZGCAAX = new HSICCERTXLib.CertXClass();
                return ZGCAAX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                
            }
        }
        /// <summary>
        /// Reads the device maker for device index 0 from a fresh COM object. Failures are logged
        /// and return "".
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                HSICCERTXLib.CertX ZGCAAX = new HSICCERTXLib.CertXClass();
                string DevCompany = ZGCAAX.Alvorio_GetDevCompany(0).ToString();
                return DevCompany;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                
            }
        }
        public override int GetCerType()
        {
            //1 SM2
            return 1;
        }

        /// <summary>
        /// Decides whether the signing certificate belongs to this project. Returns "1" when the
        /// first matching issuer/subject rule accepts it and "0" otherwise, including on any
        /// exception.
        /// </summary>
        public override string CheckCert()
        {
            EpCertToolLib.CertificateX cer = null;
            EpCertToolLib.CertificateCollectionX cerList = null;
            try
            {
                // This list is filtered by key usage only, with no issuer filter. It is only
                // loaded when SignCer is still null.
                cerList = new EpCertToolLib.CertificateCollectionXClass();
                cerList.CF_KeyUsage = 32;
                // Quiet is 0 here, unlike in InitSignCer, so the library may show its own prompts
                // while loading.
                cerList.Quiet = 0;
                cerList.DEBUG = 0;
                // An already chosen SignCer is treated as a single-match load, so no new list is
                // read.
                int ret = SignCer != null ? 1 : cerList.Load();
                if (ret == 0)
                {
                    return "0";
                }
                if (ret == 1)
                {
                    // With one match, SignCer is used when set, and otherwise the list's first
                    // entry.
                    cer = SignCer ?? cerList.GetAt(0);
                }
                else
                {
                    cer = cerList.SelectCertificateDialog();
                }

                // Parses the chosen certificate with X509Certificate2 so the rules below can test
                // its issuer, subject and extensions.
                X509Certificate2 x = new X509Certificate2(Encoding.UTF8.GetBytes(cer.Content));
                if (x.Issuer.Contains("CFCA") && x.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }else if (x.Issuer.Contains("LNCA"))
                {
                    return "1";
                }else if (x.Issuer.Contains("BJCA"))
                {
                    // A certificate whose issuer matches this branch is decided here alone. If its
                    // extension value is not listed, control skips the remaining rules and returns
                    // "0", even when the subject would match a later rule.
                    string sjjg = "";
                    var en = x.Extensions.GetEnumerator();
                    while (en.MoveNext())
                    {
                        X509Extension extension = en.Current;
                        if (extension.Oid.Value == "1.2.156.112562.2.1.1.30")
                        {
                            sjjg = Encoding.UTF8.GetString(extension.RawData);
                            // Drops the first two characters of the decoded raw value, as in
                            // GetCertUnitName, before comparing it with the accepted values.
                            sjjg = sjjg.Substring(2);
                        }
                    }
                    if (sjjg.Equals("2398") || sjjg.Equals("2354") || sjjg.Equals("2637"))
                    {
                        return "1";
                    }
                }
                else if (x.Issuer.Contains("AnXin") && x.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }
                else if (x.Issuer.Contains("SHECA") && x.Subject.Contains("LNWLZB"))
                {
                    return "1";
                }else if (x.Subject.Contains("LNWLZB"))
                {
                    // Accepts any subject containing this marker once the earlier issuer rules
                    // have not matched. The two issuer-specific rules above with the same subject
                    // marker give the same result.
                    return "1";
                }else if (x.Issuer.Contains("SZCA") && x.Subject.Contains("LNSGGZY"))
                {
                    return "1";
                }
                else if (x.Issuer.Contains("AnXin") && x.Subject.Contains("LNSGGZY"))
                {
                    return "1";
                }
                else if (x.Issuer.Contains("SHECA") && x.Subject.Contains("LNSGGZY"))
                {
                    return "1";
                }else if (x.Issuer.Contains("GDCA") && x.Subject.Contains("LNSGGZY"))
                {
                    return "1";
                }
                // Reached only when no rule accepted the certificate.
                return "0";

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LNGGZYCA判断本项目锁异常：" + ex.Message + Environment.NewLine + "LNGGZYCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
            finally
            {
                cerList = null;
                cer = null;
            }
        }

        /// <summary>
        /// Reports that no root-certificate check is required for this driver.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a fixed sample keyed by labels for the original data, the certificate and the
        /// signature value, each stored as base64 text.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string> {
                {
                    "数据原文",
                    "MQ=="
                },
                {
                    "数据公钥",
                    "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g=="
                },
                {
                    "数据签名值",
                    "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q=="
                }
            };
        }

        public override string GetCertSKID()
        {
            // Reloads the encryption certificate before every read. Its result is not checked, so
            // if the load fails, the identifier of an earlier EncCer, if any, is returned.
            InitEncCer();
            // Returns "" when no encryption certificate has ever been picked.
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
