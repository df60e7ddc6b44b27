/*
 * Finds one certificate on a plugged-in key, reads its details, signs, verifies, encrypts and
 * decrypts through two COM objects reached only by late-bound reflection, and emits browser script
 * and object tags that do the same on the client. CAInit must run first: it creates iTrusPTA and
 * SecureTool, and every later call goes through those two fields. Each certificate getter first
 * calls InitSCert or InitECert. These run filterCerts over the issuer list ZtbDN, then a key-usage
 * filter, and store the survivors in the shared AllCerts field, whose first element the getter
 * then reads. Errors are logged through WriteLog and returned as "" or "0" rather than thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;
using System.Data;

namespace NorvoBex.SCCA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class SCCAImp : CommonCA
    {
        #region 接口定义
        /// <summary>
        /// COM object created in CAInit that supplies Filter, MyCertificates and VerifySignature.
        /// It is null before CAInit and after CAClose, so calls then throw inside their try blocks
        /// and return "" or "0".
        /// </summary>
        private object iTrusPTA;
        /// <summary>
        /// Second COM object, used for SetEncryptCertificate, EncryptMessage and DecryptMessage. It
        /// keeps the last certificate set on it between calls.
        /// </summary>
        private object SecureTool;
        #endregion

        #region 构造
        /// <summary>
        /// Issuer DNs searched by filterCerts, one query per entry, with results appended in this
        /// order. GetCertDN returns entry 0 whichever certificate is found. EpClientJS writes the
        /// same list into script in both branches, so a change here must be repeated there.
        /// </summary>
        private string[] ZtbDN = new string[] {"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA",
                                                        "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA",
                                                        "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA",
                                                        "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA",
                                                        "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA",
                                                        "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA",
                                                        "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA",
                                                        "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA" };

        /// <summary>
        /// Two ProgIDs handed to callers through GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[2] { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };
        #endregion

        #region 初始化
        /// <summary>
        /// Fixed code 10 for this implementation; nothing here depends on state.
        /// </summary>
        public override int CAType()
        {
            return 10;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates both COM objects from their class IDs. Returns 1 when both are created and 0
        /// after logging any exception. The CAType argument does not affect which objects are
        /// created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not check registration here. If the class is not
                // registered, CreateInstance throws and the catch returns 0.
                Type IUKey = Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                iTrusPTA = Activator.CreateInstance(IUKey);

                // If this second creation fails after the first succeeded, iTrusPTA stays set
                // while SecureTool stays null, and the method still returns 0.
                Type ISecureTool = Type.GetTypeFromCLSID(new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D"));
                SecureTool = Activator.CreateInstance(ISecureTool);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references. CAInit must be called again before any method that reaches
        /// iTrusPTA or SecureTool.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            SecureTool = null;
        }

        /// <summary>
        /// Returns 1 without choosing a certificate. Selection happens on each getter call through
        /// InitSCert or InitECert.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 获取证书
        /// <summary>
        /// Holds the issuer list of the most recent filterCerts call; the loop below reads this
        /// field, not the parameter.
        /// </summary>
        private string[] arrayIssuerDN;

        /// <summary>
        /// For each issuer DN it resets the COM filter, sets Issuer, reads MyCertificates and keeps
        /// the items that pass the dateFlag test. The result is ordered by issuer, then by
        /// collection position. dateFlag "0" keeps all items, "1" keeps currently valid ones, "2"
        /// keeps those expiring within 30 days, "3" keeps not-yet-valid or expired ones, and any
        /// other value keeps all.
        /// </summary>
        private Object[] filterCerts(string[] arrayIssuerDN2, string dateFlag, string serialNumber)
        {
            ArrayList m_certs = new ArrayList();

            arrayIssuerDN = arrayIssuerDN2;
            // An empty serial becomes "0", so Substring(0, 1) below has a character to read. For
            // example, "" becomes "0", whose digit 0 is not above 7.
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = "0" + serialNumber;
            }
            // Convert.ToInt16 parses the first character as decimal. A leading 8 or 9 gets "00"
            // prepended, so "9a" becomes "009a", while a leading letter throws FormatException out
            // to the caller's catch.
            if (Convert.ToInt16(serialNumber.Substring(0, 1)) > 7)
            {
                serialNumber = "00" + serialNumber;
            }
            DataSet ds = new DataSet();
            serialNumber = serialNumber.ToLower();
            for (int j = 0; j < arrayIssuerDN.Length; j++)
            {
                 // The filter object is fetched again on every pass, and Clear runs before Issuer
                 // is set, so only this pass's issuer applies.
                 object CertFilter = iTrusPTA.GetType().InvokeMember(
                     "Filter",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     iTrusPTA,
                     new object[] { });
                CertFilter.GetType().InvokeMember(
                      "Clear",
                     System.Reflection.BindingFlags.InvokeMethod,
                     null,
                     CertFilter,
                     new object[] { });
                CertFilter.GetType().InvokeMember(
                      "Issuer",
                     System.Reflection.BindingFlags.SetProperty,
                     null,
                     CertFilter,
                     new object[] { arrayIssuerDN[j] });

                 // The collection is read only after the filter is set for this issuer. Keep the
                 // order Clear, Issuer, MyCertificates.
                 object m_Certs = iTrusPTA.GetType().InvokeMember(
                     "MyCertificates",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     iTrusPTA,
                     new object[] { });
                // The Count result comes back as object and is converted here. When it is zero,
                // the pass adds nothing.
                int count = Convert.ToInt32(m_Certs.GetType().InvokeMember(
                     "Count",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     m_Certs,
                     new object[] { }));
                // One timestamp per issuer pass, so every certificate in the pass is compared
                // against the same instant.
                DateTime now = DateTime.Now;
                if (count > 0)
                {
                    // The collection is indexed from 1 to Count inclusive. For example, with Count
                    // 3 the loop requests Item(1), Item(2) and Item(3).
                    for (int i = 1; i <= count; i++)
                    {
                        object t_Certs = m_Certs.GetType().InvokeMember(
                             "Item",
                             System.Reflection.BindingFlags.GetProperty,
                             null,
                             m_Certs,
                             new object[] { i });
                        object v1 = t_Certs.GetType().InvokeMember(
                                                   "ValidFrom",
                                                   System.Reflection.BindingFlags.GetProperty,
                                                   null,
                                                   t_Certs,
                                                   null);
                        object v2 = t_Certs.GetType().InvokeMember(
                                                  "ValidTo",
                                                  System.Reflection.BindingFlags.GetProperty,
                                                  null,
                                                  t_Certs,
                                                  null);
                        // A ValidFrom or ValidTo value that cannot convert throws here, out of
                        // filterCerts, and is caught by InitSCert or InitECert.
                        DateTime validFrom = Convert.ToDateTime(v1);
                        DateTime validTo = Convert.ToDateTime(v2);
                        switch (dateFlag)
                        {
                            case "0":
                                m_certs.Add(t_Certs);
                                break;
                            case "1":
                                // The comparisons are strict, so a certificate whose ValidFrom or
                                // ValidTo equals now exactly is left out.
                                if (validFrom < now && now < validTo)
                                    m_certs.Add(t_Certs);
                                break;
                            case "2":
                                // If ValidTo is 20 days ahead, ValidTo minus 30 days lies 10 days
                                // in the past, so it passes. If ValidTo is 40 days ahead, that
                                // point lies 10 days ahead of now, so it is dropped.
                                if (validTo.AddDays(-30) < now && now < validTo)
                                    m_certs.Add(t_Certs);
                                break;
                            case "3":
                                // This is nearly the complement of case "1". A certificate whose
                                // ValidFrom or ValidTo equals now lands in neither case.
                                if (now < validFrom || validTo < now)
                                    m_certs.Add(t_Certs);
                                break;
                            // A null dateFlag also reaches this branch, because a C# string switch
                            // on null falls to default.
                            default:
                                m_certs.Add(t_Certs);
                                break;
                        }
                    }
                }
            }
            return m_certs.ToArray();
        }

        /// <summary>
        /// Keeps the certificates whose KeyUsage has bit 0x80 set and returns a new array. The
        /// caller's array is not changed, because only the local parameter is reassigned.
        /// </summary>
        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {
            int DIGITAL_SIGNATURE = 0x80;
            ArrayList m_Certs = new ArrayList();
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                int keyusage = Convert.ToInt32(arrayCerts[i].GetType().InvokeMember(
                     "KeyUsage",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     arrayCerts[i],
                     new object[] { }));
                 // For example, KeyUsage 0xC0 & 0x80 = 0x80 is nonzero, so the certificate is
                 // kept, while 0x30 & 0x80 = 0, so it is dropped.
                 int  KeyUsageYes = keyusage & DIGITAL_SIGNATURE;
                if (KeyUsageYes != 0)
                {
                    m_Certs.Add(arrayCerts[i]);
                }
            }
            arrayCerts = m_Certs.ToArray();
            return arrayCerts;
        }

        /// <summary>
        /// Keeps the certificates whose KeyUsage has 0x10 or 0x20 set, a combined mask of 0x30. A
        /// certificate with 0xB0 passes both this filter and the signature filter, so the same
        /// certificate can serve both roles.
        /// </summary>
        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {
            int DATA_ENCIPHERMENT = 0x10;
            int KEY_ENCIPHERMENT = 0x20;
            ArrayList m_Certs = new ArrayList();
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                int keyusage = Convert.ToInt32(arrayCerts[i].GetType().InvokeMember(
                     "KeyUsage",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     arrayCerts[i],
                     new object[] { }));
                // For example, 0x20 & 0x30 = 0x20, so the certificate is kept, while 0x80 & 0x30 =
                // 0, so it is dropped.
                int  KeyUsageYes = keyusage & (DATA_ENCIPHERMENT | KEY_ENCIPHERMENT);
                if (KeyUsageYes != 0)
                {
                    m_Certs.Add(arrayCerts[i]);
                }
            }
            arrayCerts = m_Certs.ToArray();
            return arrayCerts;
        }

        /// <summary>
        /// Rebuilds AllCerts from every issuer with no date restriction, then keeps only signing
        /// certificates. AllCerts is shared with InitECert, so whichever ran last decides what the
        /// getters read.
        /// </summary>
        public bool InitSCert()
        {
            try
            {
                AllCerts = filterCerts(ZtbDN, "0", "");
                // The date filter runs first, then the key-usage filter. Both reassign AllCerts,
                // so a failure in filterCerts leaves AllCerts as it was.
                AllCerts = filterCertsByKeyUsageSignature(AllCerts);
                // An empty result still returns true. Callers then index AllCerts[0], which
                // throws, and their own catch logs the error and returns "". With more than one
                // certificate AllCerts is emptied, the exception is caught below and false is
                // returned, so callers fail the same way as with no certificate.
                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    AllCerts = new Object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                    return true;
            }
            catch (Exception)
            {
                // Also reached when filterCerts throws, for example when iTrusPTA is null.
                // AllCerts then keeps its previous contents, and callers, which ignore this return
                // value, read from those.
                return false;
            }
        }

        /// <summary>
        /// Same flow as InitSCert, except that it keeps certificates usable for data or key
        /// encipherment.
        /// </summary>
        public bool InitECert()
        {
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
                    AllCerts = new Object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shared result of the last InitSCert or InitECert call. It is null until one of them
        /// completes filtering, so an early AllCerts[0] throws NullReferenceException into the
        /// caller's catch.
        /// </summary>
        private Object[] AllCerts;

        /// <summary>
        /// Returns the SerialNumber property of the first signing certificate as text, or "" after
        /// logging.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The boolean result is not checked. A failed or empty selection shows up only as
                // an exception on AllCerts[0].
                InitSCert();
                return AllCerts[0].GetType().InvokeMember(
                     "SerialNumber",
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     AllCerts[0],
                     new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Extracts the CN value from the signing certificate's Subject string, or returns "" after
        /// logging.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                string FName =AllCerts[0].GetType().InvokeMember(
                        "Subject",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        AllCerts[0],
                        new object[] { })
                        .ToString();
                // The cut starts after ", CN=" and stops one character before the end of Subject.
                // For "C=CN, CN=Abc, OU=D" (length 18, match at 4), it takes 8 characters from
                // index 9, "Abc, OU=", then appends ",".
                FName = FName.Substring(FName.IndexOf(", CN=") + 5, FName.Length - FName.IndexOf(", CN=") - 6) + ",";
                // Because a comma was appended, IndexOf(",") always finds one. In the example this
                // returns "Abc".
                return FName.Substring(0, FName.IndexOf(","));
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Converts ValidTo to DateTime and formats it with the parameterless ToString, so the text
        /// follows the current culture.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                InitSCert();
                object v1 = AllCerts[0].GetType().InvokeMember(
                                                   "ValidTo",
                                                   System.Reflection.BindingFlags.GetProperty,
                                                   null,
                                                   AllCerts[0],
                                                   null);
                DateTime d = Convert.ToDateTime(v1);
                return d.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// InitSCert swallows its own exceptions and indexing the fixed array cannot fail, so this
        /// returns ZtbDN[0] whatever WhichDN is or which certificate is present.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                InitSCert();
                return ZtbDN[0].ToString();
            }catch(Exception ex){
                WriteLog(LogLevel.Error, "SCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the encoded signing certificate from GetEncodedCert(2). The same argument is
        /// used wherever a certificate is encoded here and in the emitted script, so DataVerify's
        /// string comparison lines up with these values.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                InitSCert();
                return AllCerts[0].GetType().InvokeMember(
                       "GetEncodedCert",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       AllCerts[0],
                       new object[] { 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with the first signing certificate through SignMessage with flag 4, the
        /// same flag the emitted script uses. On failure the log includes the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();
                return AllCerts[0].GetType().InvokeMember(
                      "SignMessage",
                      System.Reflection.BindingFlags.InvokeMethod,
                      null,
                      AllCerts[0],
                      new object[] { strData, 4 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA签名异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// The InitSCert call only refreshes AllCerts, which the verification below does not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                InitSCert();
                // A non-null result from VerifySignature whose signer certificate matches strCer
                // counts as valid ("1"). Anything else or an exception gives "0". The result is a
                // string flag, not a bool.
                object signer = iTrusPTA.GetType().InvokeMember(
                      "VerifySignature",
                      System.Reflection.BindingFlags.InvokeMethod,
                      null,
                      iTrusPTA,
                      new object[] { strOrgData, StrDs, 1 });
                // Carriage returns and line feeds are removed from both sides, so a certificate
                // wrapped over several lines still equals its single-line form. A null strCer
                // throws here and yields "0".
                if (signer != null && signer.GetType().InvokeMember(
                      "GetEncodedCert",
                      System.Reflection.BindingFlags.InvokeMethod,
                      null,
                      signer,
                      new object[] { 2 }).ToString().Replace("\r", "").Replace("\n", "") == strCer.Replace("\r", "").Replace("\n", ""))
                {
                    return "1";
                }
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA验签异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" for every input without any verification.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Same as GetCertConext, but it selects through InitECert, so it returns the encoded
        /// encryption certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitECert();
                return AllCerts[0].GetType().InvokeMember(
                       "GetEncodedCert",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       AllCerts[0],
                       new object[] { 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, that PEM certificate is used. Otherwise the
        /// encryption certificate from the key is used. Both paths set the certificate on the
        /// shared SecureTool before EncryptMessage, so the last certificate set stays on it. A null
        /// path makes File.Exists return false and takes the key path.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSCCA使用软证书加密");
                // ReadAllText runs outside the try, so a read failure propagates to the caller
                // instead of returning "". The header, footer and line breaks are stripped,
                // leaving the base64 lines joined into one string.
                string strEncCer = System.IO.File.ReadAllText(strCertPath)
                  .Replace("-----BEGIN CERTIFICATE-----", "")
                  .Replace("-----END CERTIFICATE-----", "");
                strEncCer = strEncCer.Replace("\r", "");
                strEncCer = strEncCer.Replace("\n", "");
                try
                {
                    SecureTool.GetType().InvokeMember(
                        "SetEncryptCertificate",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        SecureTool,
                        new object[] { strEncCer });
                    return SecureTool.GetType().InvokeMember(
                      "EncryptMessage",
                      System.Reflection.BindingFlags.InvokeMethod,
                      null,
                      SecureTool,
                      new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSCCA使用CA锁加密");
                try
                {
                    InitECert();
                    // Here the raw result of GetEncodedCert is passed to SetEncryptCertificate
                    // without ToString, unlike the file path, which passes a string.
                    object strEncCer = AllCerts[0].GetType().InvokeMember(
                       "GetEncodedCert",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       AllCerts[0],
                       new object[] { 2 });
                    SecureTool.GetType().InvokeMember(
                       "SetEncryptCertificate",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       SecureTool,
                       new object[] { strEncCer });
                    return SecureTool.GetType().InvokeMember(
                     "EncryptMessage",
                     System.Reflection.BindingFlags.InvokeMethod,
                     null,
                     SecureTool,
                     new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// InitECert refreshes AllCerts, but DecryptMessage receives only strData. What it decrypts
        /// with is left to SecureTool.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitECert();
                return SecureTool.GetType().InvokeMember(
                       "DecryptMessage",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       SecureTool,
                       new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCA数据解密异常：" + ex.Message + Environment.NewLine + "SCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds page script that mirrors this class, using the objects emitted by EpClientObj
        /// plus $$('iWebOA') and the page functions JSDateAdd and ThrowEx. The two branches define
        /// the same functions. In the else branch, getters also write their result into the element
        /// whose id is the literal "[PID]" followed by a suffix.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA'," +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA'," +
                                                        "'C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', " +
                                                        "'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA'," +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                // Unlike the C# version, this pads an odd-length serial with "0", parses the first
                // digit as hex and sets CertFilter.SerialNumber. dateFlag is compared numerically,
                // so callers pass 0, not "0".
                sb.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                
                // splice followed by i-- keeps the next element from being skipped. The array is
                // changed in place, which InitSCert relies on because it ignores the return value.
                sb.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");

                sb.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");


                // Unlike AllCerts, signing and encryption selections are kept in separate globals,
                // so one does not overwrite the other.
                sb.AppendLine("var SignCerts=''; var EncCerts='';");

                // Returns true without touching any object. The catch can only run if that
                // statement throws.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                // If ThrowEx throws, the enclosing catch turns that into false, and SignCerts
                // keeps all matching certificates. The C# InitSCert empties AllCerts instead.
                sb.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                sb.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();return SignCerts[0].SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // JS substring takes an end index, so (start, length-1) covers the same range as
                // the C# Substring arithmetic in GetCertUnitName.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; return fname.substring(0, fname.indexOf(','));}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();return SignCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();return EncCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Reads from the 'Ax' object with argument 4. No certificate selection is
                // involved.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Parts are not zero-padded. A month of 3, day 5 and time 09:05:07 give "-3-5
                // 9:5:7" after the year.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); return d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                
                // InitSCert runs before the try, but it catches its own errors. VerifyData returns
                // true whenever VerifySignature gives anything other than undefined.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {InitSCert();try{ return SignCerts[0].SignMessage(OrgData, 0x04);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");

                // SignFile signs the text that iWebOA.HashFile returns for the path, so VerifyFile
                // must hash the file the same way before verifying.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert();return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Encrypt sets the key's encryption certificate on SecureTool each time. Decrypt
                // selects no certificate.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Mirrors GetCertDN: the first issuer DN is returned whichever certificate is
                // found.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert();return ZtbDN[0];}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin converts the CheckUKeyPIN result to 1 or 0.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // The same definitions as above, except that most getters also store their result
                // in "[PID]"-prefixed page elements.
                sb.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA'," +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA'," +
                                                        "'C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', " +
                                                        "'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA'," +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', " +
                                                        "'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                sb.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");

                sb.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");

                sb.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");


                sb.AppendLine("var SignCerts=''; var EncCerts='';");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                sb.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                sb.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");

                // Writes the serial into element "[PID]SN" before returning it.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();var rtn = SignCerts[0].SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; var rtn = fname.substring(0, fname.indexOf(','));$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();var rtn = SignCerts[0].GetEncodedCert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();var rtn = EncCerts[0].GetEncodedCert(2);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // The original data is written to "[PID]OrgData" before signing, so it is set even
                // when signing fails. The signature goes to "[PID]DS".
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData; InitSCert();try{ var rtn = SignCerts[0].SignMessage(OrgData, 0x04);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
      
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert();return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert();return ZtbDN[0];}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        /// <summary>
        /// Emits three zero-size object tags whose ids match the $$ lookups in EpClientJS. The
        /// SecureTool class ID equals the one CAInit uses, while the iTrusPTA tag's class ID
        /// differs from CAInit's.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:41992E4D-6707-4342-842E-7EF66DED5163' width='0' height='0' id='iTrusPTA'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");
            sb.AppendLine("<object classid='clsid:0AA5FDF3-548C-4907-96A3-8C12CAC1932D' height='0' width='0' id='SecureTool'></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Returns the fixed value 2 without reading strPwd. PIN checking exists only in the
        /// emitted CheckPin script.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        #endregion

        #region 新增加获取证书类型
        /// <summary>
        /// Fixed value 1, with no dependence on the certificate found.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        #endregion
    }
}
