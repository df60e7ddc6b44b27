/*
 * Reaches two COM objects created by CLSID through late-bound reflection and uses them to provide
 * the CommonCA operations: reading certificate details, signing, verifying, encrypting and
 * decrypting. CAInit must run first to create iTrusPTA and SecureTool, and CAClose drops them.
 * Most operations first rebuild the shared AllCerts array. To do this, filterCerts gathers
 * certificates whose issuer matches a ZtbDN entry, then InitSCert keeps those with the signing
 * key-usage bit or InitECert keeps those with an encipherment bit, and the operation reads
 * AllCerts[0]. Most failures are caught, written through WriteLog, and turned into "", "0", 0 or
 * false instead of being thrown.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Text;

namespace NorvoBex.MELRAVEL
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    internal class MELRAVELImp : CommonCA
    {
        /// <summary>
        /// Created in CAInit from the first CLSID; certificate lookup (Filter, MyCertificates) and
        /// VerifySignature go through it, and it is null before CAInit and after CAClose.
        /// </summary>
        object iTrusPTA=null;
        /// <summary>
        /// Second object created in CAInit; GetEncryptSK sets an encryption certificate on it and
        /// then calls EncryptMessage, and GetDecryptSK calls DecryptMessage on it.
        /// </summary>
        object SecureTool = null;       
        /// <summary>
        /// Replaced by each filterCerts call with the issuer list it was given.
        /// </summary>
        string[] arrayIssuerDN=null;
        /// <summary>
        /// Rebuilt by InitSCert or InitECert at the start of most operations, so it holds whatever
        /// the latest of those calls found; readers use only index 0.
        /// </summary>
        object[] AllCerts = null;

        /// <summary>
        /// Issuer distinguished names a certificate must match to be found; filterCerts queries the
        /// store once per entry, and GetCertDN returns the first entry.
        /// </summary>
        string[] ZtbDN = new string[] { "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA" ,
                "C=CN, O=四川省数字证书认证管理中心有限公司, OU=绵阳市CA, CN=绵阳市CA",
                "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA"};
        /// <summary>
        /// Returned as-is by GetProgID.
        /// </summary>
        string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return (int)AlvorioCAType.EpCATypes.MELRAVEL;
        }

        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // If the first class is created but the second is not registered, the exception is
                // caught with iTrusPTA set and SecureTool still null, and 0 is returned.
                Type fox = Type.GetTypeFromCLSID(new Guid("F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9"));
                iTrusPTA = Activator.CreateInstance(fox);
                Type s = Type.GetTypeFromCLSID(new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D"));
                SecureTool = Activator.CreateInstance(s);

                
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL驱动初始化异常：" + e.Message+Environment.NewLine+"MELRAVEL错误堆栈为："+e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// After this, certificate operations fail inside their try blocks until CAInit runs again,
        /// and those failures come back as logged empty or false results.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            SecureTool = null;
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书类型</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success for any arguments without reading them.
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书初始化异常："+e.Message+Environment.NewLine+"MELRAVEL错误堆栈为："+e.StackTrace);
                return 0;
            }
        }
                
        /// <summary>
        /// 找证书
        /// </summary>
        /// <param name="arrayIssuerDN"></param>
        /// <param name="dateFlag"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        private object[] filterCerts(string[] arrayIssuerDN, string dateFlag, string serialNumber)
        {
            // Certificates from all issuers are appended in the order of the issuer list, so a
            // certificate found under the second DN comes after every one found under the first.
            ArrayList tmpArrayList = new ArrayList();
            this.arrayIssuerDN = arrayIssuerDN;
                        
            
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = "0" + serialNumber;
            }
            if (Convert.ToInt16(serialNumber.Substring(0, 1)) > 7)
            {
                serialNumber = "00" + serialNumber;
            }

            DataSet objDataSet = new DataSet();
            serialNumber = serialNumber.ToLower();

            for (int i = 0; i < this.arrayIssuerDN.Length; i++)
            {
                // Clear runs before Issuer is set on every pass, so each query starts from a
                // cleared filter instead of the previous issuer; MyCertificates is read only after
                // the filter is set.
                object objFilter = this.iTrusPTA.GetType().InvokeMember("Filter", BindingFlags.GetProperty, null, this.iTrusPTA, new object[] { });
                objFilter.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, objFilter, new object[] { });
                objFilter.GetType().InvokeMember("Issuer", BindingFlags.SetProperty, null, objFilter, new object[] { this.arrayIssuerDN[i] });

                object objCertificates = this.iTrusPTA.GetType().InvokeMember("MyCertificates", BindingFlags.GetProperty, null, this.iTrusPTA, new object[] { });

                int nCount = System.Convert.ToInt32(objCertificates.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, objCertificates, new object[] { }));

                DateTime CurrTime;
                // CurrTime is taken once per issuer, so every certificate of that issuer is judged
                // against the same moment.
                CurrTime = DateTime.Now;
                if (nCount > 0)
                {
                    // Item is read with indexes 1 through nCount inclusive.
                    for (int j = 1; j <= nCount; j++)
                    {
                        object objCertificate = objCertificates.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objCertificates, new object[] { j });
                        object notBefore = objCertificate.GetType().InvokeMember("ValidFrom", BindingFlags.GetProperty, null, objCertificate, null);
                        object notAfter = objCertificate.GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, objCertificate, null);

                        DateTime beginTime = Convert.ToDateTime(notBefore);
                        DateTime endTime = Convert.ToDateTime(notAfter);
                        switch (dateFlag)
                        {
                            case "0": tmpArrayList.Add(objCertificate); break;//全部的

                            // The comparisons are strict, so a certificate whose ValidFrom or
                            // ValidTo equals the current moment is left out of "1".
                            case "1": if (beginTime < CurrTime && CurrTime < endTime)
                                {
                                    tmpArrayList.Add(objCertificate);
                                }; break;//有效期内的

                            // Keeps certificates in their last 30 days. If ValidTo is 10 days
                            // ahead, the window began 20 days ago, so the certificate is kept. If
                            // ValidTo is 40 days ahead, the window starts 10 days from now, so it
                            // is dropped. An expired certificate fails the second test.
                            case "2": if (endTime.AddDays(-30) < CurrTime && CurrTime < endTime)
                                {
                                    tmpArrayList.Add(objCertificate);
                                }; break;//快过期的

                            // A certificate whose ValidFrom or ValidTo equals the current moment
                            // matches neither "1" nor "3".
                            case "3": if (CurrTime < beginTime || endTime < CurrTime)
                                {
                                    tmpArrayList.Add(objCertificate);
                                }; break;//未生效或已过期的

                            // Any other flag, null included, keeps every certificate just like
                            // "0".
                            default: tmpArrayList.Add(objCertificate); break;//全部的
                        }

                    }

                }
            }

            return tmpArrayList.ToArray();
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <param name="arrayCerts"></param>
        /// <returns></returns>
        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {
            // Keeps certificates whose KeyUsage has bit 0x80 (digital signature) set, preserving
            // order; for example 0xC0 & 0x80 = 0x80 is kept, while 0x30 & 0x80 = 0 is dropped.
            ArrayList tmpArrayList = new ArrayList();

            const int KU_DIGITAL_SIGNATURE = 0x0080; // Validate authenticity or integrity of message

            for (int i = 0; i < arrayCerts.Length; i++)
            {
                if ((System.Convert.ToInt32(arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { })) & KU_DIGITAL_SIGNATURE) != 0)
                {
                    tmpArrayList.Add(arrayCerts[i]);
                }
            }

            arrayCerts = tmpArrayList.ToArray();

            return arrayCerts;
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <param name="arrayCerts"></param>
        /// <returns></returns>
        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {
            // Either encipherment bit is enough. For example 0x20 & 0x30 = 0x20 is kept, and 0x80
            // & 0x30 = 0 is dropped. A certificate carrying both signing and encipherment bits
            // passes this filter and the signing one.
            ArrayList tmpArrayList = new ArrayList();

            const int KU_KEY_ENCIPHERMENT = 0x0020;
            const int KU_DATA_ENCIPHERMENT = 0x0010;

            for (int i = 0; i < arrayCerts.Length; i++)
            {
                if ((System.Convert.ToInt32(arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { })) & (KU_DATA_ENCIPHERMENT | KU_KEY_ENCIPHERMENT)) != 0)
                {
                    tmpArrayList.Add(arrayCerts[i]);
                }
            }

            arrayCerts = tmpArrayList.ToArray();

            return arrayCerts;
        }

        /// <summary>
        /// When no signing certificate matches, this returns true with AllCerts empty, so a caller
        /// indexing AllCerts[0] then fails inside its own try block. An exception from filterCerts,
        /// such as one raised before CAInit, also yields false.
        /// </summary>
        public bool InitSCert()
        {
            try
            {
                AllCerts = filterCerts(this.ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageSignature(AllCerts);
                // Exactly one certificate is required because callers always use AllCerts[0]; more
                // than one throws, is caught and logged below, and yields false with AllCerts
                // left empty.
                if (AllCerts.Length == 1)
                {//只能有一把锁
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                { return true; }
            }
            catch (Exception e)
            {                
                WriteLog(LogLevel.Error, "MELRAVEL签名证书查找异常：" + e.Message + Environment.NewLine + "MELRAVEL错误堆栈为：" + e.StackTrace);
                AllCerts = new object[0];
                return false;

            }
        }

        /// <summary>
        /// Same flow as InitSCert but keeps encipherment certificates. It returns true with
        /// AllCerts empty when none is found, and returns false with AllCerts empty on more than
        /// one or on a lookup error.
        /// </summary>
        public bool InitECert()
        {
            try
            {
                AllCerts = filterCerts(this.ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageEncipherment(AllCerts);

                if (AllCerts.Length == 1)
                {//也只能有一把锁
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                { return true; }
            }
            catch (Exception e)
            {                
                WriteLog(LogLevel.Error, "MELRAVEL加密证书查找异常：" + e.Message + Environment.NewLine + "MELRAVEL错误堆栈为：" + e.StackTrace);
                AllCerts = new object[0];
                return false;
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
                // The result of InitSCert is ignored; with several certificates or none AllCerts
                // is empty, so the index throws and is logged below.
                InitSCert();
                return AllCerts[0].GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
            }
            catch(Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取序列号异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                string Subject = AllCerts[0].GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
                // Takes the text after the first ", CN=" and appends a comma, so the return below
                // stops at the first comma. For "C=CN, O=X, CN=Name" this gives "Name" + "," and
                // then "Name".
                Subject = Subject.Substring(Subject.IndexOf(", CN=")+5, Subject.Length - Subject.IndexOf(", CN=") - 5)+",";
               

                return Subject.Substring(0, Subject.IndexOf(","));
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取单位名称异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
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
                InitSCert();

                // ValidTo is converted and then formatted with the current culture's default
                // pattern, so the returned text depends on the machine's culture settings.
                DateTime CertValidDate = System.Convert.ToDateTime(AllCerts[0].GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, AllCerts[0], null));

                return CertValidDate.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取证书有效期异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)//获取颁发者
        {
            try
            {
                InitSCert();
                // The issuer returned is the first entry of ZtbDN, not a value read from the
                // certificate; InitSCert only refreshes AllCerts here.
                return this.ZtbDN[0].ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取证书颁发者异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {               
                InitSCert();
                // Uses argument 2 for GetEncodedCert. DataVerify and the encryption paths use the
                // same argument, so this text matches what DataVerify compares against strCer.
                return AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取签名证书公钥异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                InitSCert();
                // uint is needed because 0x80000000 does not fit in int. The three flags combine
                // to 0x00000004 | 0x80000000 | 0x00000040 = 0x80000044.
                uint nDataOp = 0;
                nDataOp = 0x00000004;  //Detach
                nDataOp |= 0x80000000; //Base64                    

                nDataOp |= 0x00000040; //ClearString

                // Signs with AllCerts[0], the one signing certificate InitSCert found; on failure
                // the log also records strData.
                string Sig = AllCerts[0].GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { strData, nDataOp }).ToString();
                return Sig;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL签名异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace +"签名原文："+strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                InitSCert();

                // A non-null result whose signer certificate matches strCer counts as verified.
                // nDigest, the address, port and server flag are not used, and the key's
                // certificate is loaded first although only iTrusPTA is called.
                object signer = iTrusPTA.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strOrgData, StrDs, 1 });
                // CR and LF are removed on both sides, so line-wrapped base64 still matches:
                // "AB\r\nCD" compares equal to "ABCD". A null strCer throws here, and the catch
                // returns "0".
                if (signer != null && signer.GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString().Replace("\r", "").Replace("\n", "") == strCer.Replace("\r", "").Replace("\n", ""))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL验签异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace+"验签原文："+strOrgData+"验签签名证书公钥："+strCer+"验签签名值："+StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns the encoded encipherment certificate, or "" when InitECert found none or more
        /// than one, since AllCerts[0] then throws.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitECert();
                return AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL证书获取加密证书公钥异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // An existing file at strCertPath supplies the encryption certificate; otherwise the
            // key's encipherment certificate from InitECert is used. The file is read before the
            // try block, so a read error reaches the caller instead of being logged.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tMELRAVEL使用软证书加密");
                string strEncCert;
                // Strips the PEM header, footer and line breaks, leaving only the base64 body.
                // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes
                // "MIIB".
                strEncCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strEncCert = strEncCert.Replace("\r", "");
                strEncCert = strEncCert.Replace("\n", "");

                try
                {
                    // The certificate is set on SecureTool first, and EncryptMessage is then
                    // called on that same object.
                    SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strEncCert });

                    return SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "MELRAVEL证书公钥加密异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tMELRAVEL使用CA锁加密");
                try
                {
                    InitECert();
                    // The encoded certificate is passed to SetEncryptCertificate as GetEncodedCert
                    // returned it, without the ToString call or line-break removal used on the
                    // file path.
                    object objEncCert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });

                    SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { objEncCert });

                    return SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "MELRAVEL读Key加密异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                    return "";
                }
                
            }

        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The result of InitECert is ignored, and DecryptMessage receives only strData; no
                // certificate from AllCerts is passed to it.
                InitECert();

                return SecureTool.GetType().InvokeMember("DecryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "MELRAVEL数据解密异常："+e.Message + Environment.NewLine + "MELRAVEL错误堆栈为："+e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Each of the three script builders returns an empty StringBuilder.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any input without reading strPwd.
            return 2;
        }

        public override int GetCerType()
        {
            // Returns 1 on every call.
            return 1;
        }
    }
}
