/*
 * Finds certificates on an inserted key or in the certificate store through two COM components,
 * and uses them to sign, verify, encrypt and decrypt data. CAInit creates both components, and
 * every later call goes through late-bound reflection on them. Most public methods first call
 * InitSCert or InitECert, which refill the shared AllCerts field from a fresh issuer and key-usage
 * search, and then read AllCerts[0]. Failures are logged and turned into "" or "0". EpClientJS
 * emits a browser-side script that repeats the same search and operations against page objects.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Collections;

using System.Runtime.InteropServices;
using System.Reflection;
using static NorvoBex.CABase;
using NorvoBex.SCCA;


namespace NorvoBex.SCGACA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组", false)]
    class SCGACAImp: SCCAImp
    {
        /// <summary>
        /// Fixed type code 101 that this implementation reports; the CAType argument of CAInit is
        /// not consulted.
        /// </summary>
        public override int CAType()
        {
            return 101;
        }
        /// <summary>
        /// Issuer DNs that filterCerts searches one at a time. GetCertDN and the script's Bfjg
        /// return entry 0 as the issuer. EpClientJS writes the same eight strings into the script,
        /// so the two copies must be edited together.
        /// </summary>
        private string[] ZtbDN = new string[] {
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA",
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA",
                   "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA",
                   "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA",
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA",
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA",
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA",
                   "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA" };
        /// <summary>
        /// ProgIDs exposed by GetProgID; CAInit itself creates its objects by CLSID, not from these
        /// strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// COM object created in CAInit. Every search reads its Filter and MyCertificates
        /// properties, and DataVerify calls its VerifySignature. It is null before CAInit and after
        /// CAClose, so calls made then throw inside each method's try.
        /// </summary>
        private object iTrusPTA;
        /// <summary>
        /// Second COM object, used only for encryption and decryption: SetEncryptCertificate
        /// followed by EncryptMessage, or DecryptMessage.
        /// </summary>
        private object SecureTool;
        /// <summary>
        /// Receives the issuer list of the most recent filterCerts call.
        /// </summary>
        private string[] arrayIssuerDN;
        /// <summary>
        /// Returns 1 when both COM objects were created and 0 otherwise. If the first creation
        /// succeeds and the second throws, iTrusPTA stays set while SecureTool stays null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type t;
                // Type.GetTypeFromCLSID still returns a type for an unregistered CLSID. An
                // unregistered class surfaces as an exception from Activator.CreateInstance on the
                // next line, which the catch logs.
                Guid iTrusPTA_GUID = new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA");
                t = Type.GetTypeFromCLSID(iTrusPTA_GUID);
                iTrusPTA = Activator.CreateInstance(t);

                Guid SecureTool_GUID = new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D");
                t = Type.GetTypeFromCLSID(SecureTool_GUID);
                SecureTool = Activator.CreateInstance(t);
                // Both instances live in fields, so they are shared by every later call on this
                // object until CAClose.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Drops both COM references. Any later call reaches a null reference inside its try and
        /// returns its failure value until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            SecureTool = null;
        }
        /// <summary>
        /// Always returns 1. The arguments are not read, and the try body cannot throw.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书初始化异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //筛选证书
        private object[] filterCerts(string[] arrayIssuerDN, string dateFlag, string serialNumber)
        {
            // Visits the issuer DNs in order and, for each one, collects every certificate the
            // component's filtered MyCertificates collection returns, subject to dateFlag. With
            // two issuers matching 2 and 1 certificates and dateFlag "0", the result holds 3
            // items. A certificate returned under two issuers would appear twice.
            ArrayList Certresult = new ArrayList();


            this.arrayIssuerDN = arrayIssuerDN;
            // Every caller here passes "", which becomes "0". Its first digit, 0, is not greater
            // than 7, so no further prefix is added.
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = "0" + serialNumber;
            }
            // Convert.ToInt16 parses the first character as a decimal digit, so a serial starting
            // with a hex letter throws here.
            if (Convert.ToInt16(serialNumber.Substring(0, 1)) > 7)
            {
                serialNumber = "00" + serialNumber;
            }
            DataSet ds = new DataSet();
            serialNumber = serialNumber.ToLower();

            // The filter is cleared and given a new Issuer on each pass. MyCertificates is read
            // after that, so each pass sees only that issuer's certificates.
            for (int i = 0; i < arrayIssuerDN.Length; i++)
            {
                // Filter is read back as a property each time; the settings on the next two lines
                // are made on that returned object.
                object Filter= iTrusPTA.GetType().InvokeMember("Filter",BindingFlags.GetProperty,null, iTrusPTA, new object[]{});
                Filter.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, Filter, new object[] { });
                Filter.GetType().InvokeMember("Issuer", BindingFlags.SetProperty, null, Filter, new object[] { arrayIssuerDN[i] });

                object t_Certs = iTrusPTA.GetType().InvokeMember("MyCertificates", BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                // Count comes back as a COM variant, so it is converted before use. A count of 0
                // skips the inner loop for this issuer.
                int count = Convert.ToInt32(t_Certs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, t_Certs, new object[] { }));
                DateTime now = DateTime.Now;
                if (count > 0)
                {
                    // The certificate collection is indexed from 1, so j runs from 1 to count
                    // inclusive.
                    for (int j = 1; j <= count; j++)
                    {
                        // Item is read as a parameterised property with index j.
                        object t_Certs_item = t_Certs.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, t_Certs, new object[] { j });
                        object validFromObj = t_Certs_item.GetType().InvokeMember("ValidFrom", BindingFlags.GetProperty, null, t_Certs_item, null);
                        object validToObj = t_Certs_item.GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, t_Certs_item, null);

                        // A validity value that Convert.ToDateTime cannot read throws here and
                        // aborts the whole search, not just this certificate.
                        DateTime validFrom = Convert.ToDateTime(validFromObj);
                        DateTime validTo = Convert.ToDateTime(validToObj);


                        // dateFlag is compared as a string, so callers must pass "0" to "3". Any
                        // other value, including null, falls to default and keeps everything, the
                        // same as "0".
                        switch (dateFlag)
                        {
                            case "0":
                                Certresult.Add(t_Certs_item);
                                break;
                            case "1":
                                // "1" keeps certificates valid right now, with both bounds
                                // exclusive.
                                if (validFrom < now && now < validTo)
                                {
                                    Certresult.Add(t_Certs_item);
                                }
                                break;
                            case "2":
                                // "2" keeps certificates valid now that expire within 30 days. If
                                // validTo is at day 100, a certificate is kept while now is after
                                // day 70 and before day 100.
                                if (validTo.AddDays(-30) < now && now < validTo)
                                {
                                    Certresult.Add(t_Certs_item);
                                }
                                break;
                            case "3":
                                // "3" keeps certificates that are not yet valid or already
                                // expired, the complement of "1" apart from the exact boundary
                                // instants.
                                if (now < validFrom || validTo < now)
                                {
                                    Certresult.Add(t_Certs_item);
                                }
                                break;
                            default:
                                Certresult.Add(t_Certs_item);
                                break;
                        }
                    } //end for 
                } //end if
            } //end for i

            // Returns a new array of the COM certificate objects; nothing is copied from them.
            return Certresult.ToArray();
        }

        

        //筛选签名证书

        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {
            // Returns a new array of the certificates whose KeyUsage has the digital-signature bit
            // 0x80 set, keeping their input order. An empty input gives an empty array.
            ArrayList certlist = new ArrayList();
            int DIGITAL_SIGNATURE = 0x80;
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                int keyUsage = Convert.ToInt32(arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { }));

                // A KeyUsage of 0xC0 passes because 0xC0 & 0x80 = 0x80. A KeyUsage of 0x30 is
                // dropped.
                if ((keyUsage & DIGITAL_SIGNATURE) != 0) { certlist.Add(arrayCerts[i]); }
            }
            arrayCerts = certlist.ToArray();
            return arrayCerts;
        }

        //筛选加密证书

        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {
            ArrayList certlist = new ArrayList();
            // Keeps the certificates whose KeyUsage has either data encipherment 0x10 or key
            // encipherment 0x20 set. For example, 0x30, 0x20 and 0x10 pass, and 0x80 alone does
            // not.
            int DATA_ENCIPHERMENT = 0x10;
            int KEY_ENCIPHERMENT = 0x20;
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                int keyUsage = Convert.ToInt32(arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { }));

                // The mask is 0x30, so either bit is enough.
                if ((keyUsage & (DATA_ENCIPHERMENT | KEY_ENCIPHERMENT)) != 0) { certlist.Add(arrayCerts[i]); }
            }
            arrayCerts = certlist.ToArray();
            return arrayCerts;
        }

        /// <summary>
        /// Result of the most recent InitSCert or InitECert. Both write it, so a signing call
        /// followed by an encryption call sees different contents, and callers must run the
        /// matching Init immediately before reading AllCerts[0].
        /// </summary>
        private object[] AllCerts;

        //初始化签名证
        public Boolean InitSCert()
        {
            // Searches every listed issuer with no date filter, then keeps only signing
            // certificates.
            try
            {
                // AllCerts is assigned before the count check; with more than one certificate it
                // is emptied before the throw, so callers fail as they do with none.
                AllCerts = filterCerts(ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageSignature(AllCerts);
                // Both one certificate and none return true. Callers tell them apart only when
                // AllCerts[0] throws on an empty array.
                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    // Clears the list before the throw, so no certificate from a multi-key
                    // situation is used by a caller that ignores the return value.
                    AllCerts = new object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else return true;
            }
            catch (Exception)
            {
                // The exception message is discarded, and the only signal is false.
                return false;
            }
        }

        //初始化加密证

        public Boolean InitECert()
        {
            // Does the same as InitSCert but keeps encipherment certificates, and it overwrites
            // the same AllCerts field.
            try
            {
                AllCerts = filterCerts(ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageEncipherment(AllCerts);
                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    // With several keys present AllCerts becomes empty, and the next AllCerts[0]
                    // in GetCertEncrypt or GetEncryptSK throws into their catch.
                    AllCerts = new object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //获得证书序列号
        public override string GetCertSN()
        {
            try
            {
                // The result is ignored. With no certificate, AllCerts[0] throws and the catch
                // returns "". With several, AllCerts is empty and the same happens.
                InitSCert();
                // SerialNumber is read from the first signing certificate and returned as the
                // component's string form.
                return AllCerts[0].GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the CN value from the signing certificate's Subject, or "" after logging on any
        /// failure, including no certificate or several.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                // Subject is read as one string of comma-separated name parts.
                string fname = AllCerts[0].GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
                // Starts just after the first ", CN=" and appends a comma so the next line always
                // finds one. For "O=A, CN=Bob, OU=Z", the start is 8, the length is 17 - 3 - 6 =
                // 8, and the result is "Bob, OU=,".
                fname = fname.Substring(fname.IndexOf(", CN=") + 5, fname.Length - fname.IndexOf(", CN=") - 6) + ",";
                // Cuts at the first comma, so the example above yields "Bob".
                return fname.Substring(0, fname.IndexOf(","));
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获得证书有效期
        public override string GetCertValidDate()
        {
            // Returns the signing certificate's ValidTo as a string.
            try
            {
                InitSCert();
                DateTime d = Convert.ToDateTime(AllCerts[0].GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, AllCerts[0], null));
                // DateTime.ToString() uses the current culture, so the text format depends on the
                // machine settings.
                return d.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获得证书颁发者
        public override string GetCertDN(string WhichDN)
        {
            // Returns the first configured issuer DN, not a value read from the certificate.
            // WhichDN is not consulted, and InitSCert's outcome does not change the result.
            try
            {
                InitSCert();
                return ZtbDN[0].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书公钥
        public override string GetCertConext()
        {
            // Returns the encoded signing certificate. The argument 2 is the same one passed to
            // GetEncodedCert everywhere else in this file.
            try
            {
                InitSCert();
                return AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] {2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs strData with the first signing certificate through its SignMessage method and
        /// returns the component's output as a string. nDigest is not passed to the component.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();
                // Option value passed unchanged to SignMessage.
                int opt = 100;
                return AllCerts[0].GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { strData, opt }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA签名异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //数据验证签名
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                InitSCert();
                // A non-null result from VerifySignature whose encoded certificate matches strCer
                // gives "1". A null result, a different signer or any exception gives "0".
                object signer = iTrusPTA.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null,iTrusPTA, new object[] { strOrgData,StrDs, 1 });
                // With a null result there is no signer certificate to compare, so verification
                // fails.
                if (signer == null) return "0";
                string signerCer = Convert.ToString(signer.GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, signer, new object[] { 2 }));
                if (NormalizeCer(signerCer) == NormalizeCer(strCer)) return "1";
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SCGACA验签异常：" + e.Message + Environment.NewLine + "SCGACA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Always returns "0"; no server call is made.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        //获得加密证书
        public override string GetCertEncrypt()
        {
            // Returns the encoded encryption certificate, using the same GetEncodedCert(2) call as
            // GetCertConext but on the InitECert result.
            try
            {
                InitECert();
                return AllCerts[0].GetType().InvokeMember("GetEncodedCert",BindingFlags.InvokeMethod,null, AllCerts[0], new object[] {2}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        //数据加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // If strCertPath names an existing file, that PEM certificate is used as the
            // recipient. Otherwise the encryption certificate on the key is used. Either way
            // SecureTool is given the certificate before EncryptMessage.
            String EncryptedData;
            // A null or missing path makes File.Exists false, so the key branch is taken.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSCGACA使用软证书加密");
                // This read is outside the try, so an unreadable file raises to the caller instead
                // of being logged. Removing the PEM markers leaves the base64 body.
                string strCertFileContext = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Carriage returns and line feeds are removed so the body is one continuous base64
                // string.
                strCertFileContext = strCertFileContext.Replace("\r", "");
                strCertFileContext = strCertFileContext.Replace("\n", "");
                try
                {
                    // SetEncryptCertificate must come first. EncryptMessage encrypts for whatever
                    // certificate SecureTool currently holds, and that setting stays on the shared
                    // object for later calls.
                    SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strCertFileContext });
                    EncryptedData = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCGACA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // Key branch, taken when no certificate file exists at the path.
                ShowLog("\tSCGACA使用CA锁加密");
                try
                {
                    InitECert();
                    // The encoded certificate object is passed on as returned, without a ToString
                    // conversion.
                    object strCertEncrypt = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
                    SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strCertEncrypt });
                    EncryptedData = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCGACA读Key加密异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return EncryptedData;
        }
        //数据解密
        public override string GetDecryptSK(string strData)
        {
            // Decrypts through SecureTool. The InitECert result is not handed to SecureTool, so it
            // does not select the key used.
            try
            {
                InitECert();
                // A null result from DecryptMessage throws on ToString and is logged like any
                // other failure.
                return SecureTool.GetType().InvokeMember("DecryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCGACA数据解密异常：" + ex.Message + Environment.NewLine + "SCGACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always returns 2 and never checks strPwd.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        //外部导出到JS Begin
        #region 外部导出到JS
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that defines the issuer list, the search helpers, InitSCert
            // and InitECert, and EpCaObj prototype methods mirroring the C# operations. The script
            // relies on the page to provide $$, ThrowEx, JSDateAdd, EpCaObj and the named objects
            // iTrusPTA, SecureTool and Ax.
            StringBuilder rt = new StringBuilder();
            // Both branches emit the same helpers. The else branch also writes each result into
            // the page element whose id is PID followed by a suffix such as SN, CN, PublicKey or
            // DS.
            if (UseCustomLayOut)
            {
                // Must match the ZtbDN field item for item, so the script searches the same
                // issuers as the C# side.
                rt.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                // Unlike the C# version, this pads an odd-length serial with "0" and reads the
                // first digit as hex. For "abc", the padding gives "0abc", and since 0 is not
                // above 7 no "00" is added. The result is set as the filter's SerialNumber.
                // dateFlag is compared as a number, so callers pass 0, not "0".
                rt.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                // Removes non-signing certificates from the passed array itself with splice. i--
                // keeps the following element from being skipped, and the in-place change is why
                // InitSCert does not reassign the result.
                rt.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                rt.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                // Script-side counterparts of AllCerts, kept separate for signing and encryption
                // so the two searches do not overwrite each other.
                rt.AppendLine("var SignCerts=''; var EncCerts='';");

                // Always returns true; the catch can only run if the try body throws.
                rt.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // As in the C# version, both zero and one certificates return true. More than one
                // goes through ThrowEx, whose exception this same catch turns into false.
                rt.AppendLine("function InitSCert() { try { SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                rt.AppendLine("function InitECert() { try { EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");

                // Reads SerialNumber straight from the first signing certificate. An empty list
                // throws and gives the key-check message.
                rt.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();return SignCerts[0].SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                // The Subject cut runs to length - 1 as an end index rather than a length. The
                // appended comma and the next substring then keep the text up to the first comma
                // after "CN=".
                rt.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; return fname.substring(0, fname.indexOf(','));}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();return SignCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();return EncCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Formats ValidTo as year-month-day hour:minute:second without zero padding.
                // getMonth() is zero-based, hence the + 1.
                rt.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); return d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Builds the SignMessage option by OR-ing 0x04, 0x80000000 and 0x40. InitSCert
                // runs outside the try, but it catches its own errors.
                rt.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {InitSCert();try{ var OUTPUT_BASE64 = 0x04; var\tFUNCOPT_NOALERT\t= 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ;var MIN_CERTSTORE = 0x40; opt = opt|MIN_CERTSTORE;return SignCerts[0].SignMessage(OrgData, opt);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns true whenever VerifySignature returns a defined value. No certificate
                // comparison is made here.
                rt.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");

                // As in the C# key branch, the encryption certificate is set on SecureTool before
                // EncryptMessage.
                rt.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypts directly, with no certificate search first. The error text includes the
                // exception's description.
                rt.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Returns the first issuer DN from the script's list, as GetCertDN does.
                rt.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert();return ZtbDN[0];}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Returns 1 when CheckUKeyPIN reports success and 0 otherwise. Unlike the C#
                // CheckUserPin, this does check the PIN.
                rt.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Start of the else branch, which emits the same script text. Each value-returning
                // method also stores its result in a page field named from PID.
                rt.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                rt.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                rt.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                rt.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                rt.AppendLine("var SignCerts=''; var EncCerts='';");

                rt.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                rt.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                rt.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");

                // PID is concatenated into the script text, so the element id becomes PID followed
                // by "SN". Every suffixed field below is filled the same way.
                rt.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();var rtn = SignCerts[0].SerialNumber;$$('" + PID + "SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; var rtn = fname.substring(0, fname.indexOf(','));$$('" + PID + "CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();var rtn = SignCerts[0].GetEncodedCert(2);$$('" + PID + "PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();var rtn = EncCerts[0].GetEncodedCert(2);$$('" + PID + "EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4);$$('" + PID + "DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('" + PID + "CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('" + PID + "QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('" + PID + "YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                rt.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in the PID + "OrgData" field before signing and the
                // signature in PID + "DS" afterwards, so the page holds both together.
                rt.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { " + "$$('" + PID + "OrgData').value=OrgData; " + "InitSCert();try{ var OUTPUT_BASE64 = 0x04; var\tFUNCOPT_NOALERT\t= 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ;var MIN_CERTSTORE = 0x40; opt = opt|MIN_CERTSTORE;var rtn = SignCerts[0].SignMessage(OrgData, opt);$$('" + PID + "DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");

                rt.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                rt.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert();return ZtbDN[0];}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                rt.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            // Returns the builder for the caller to place into the page.
            return rt;
        }
        #endregion
    }
}
