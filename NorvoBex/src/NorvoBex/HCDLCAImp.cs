/*
 * Implements a CA driver on the CommonCA base by reaching a certificate library entirely through
 * reflection, so its types and methods are looked up by name at run time. CAInit must run first:
 * it loads the assembly, caches the Type objects every other method depends on, and hands the
 * library its configuration. The first certificate in the store is cached as signcertobj together
 * with its serial number, and each reader method fills that cache lazily before querying it.
 * Signing, encryption, decryption and verification pass byte arrays through the library's PKCS#7
 * calls and exchange Base64 text with callers. The remaining methods return browser-side script
 * and markup, or fixed values for the base class.
 */
using System ;
using System . Text ;
using System . Text . RegularExpressions ;
using System . Web ;
using System . Collections . Generic ;
using System . IO ;
using System . Reflection ;

namespace NorvoBex . HCDLCA
{
    /// <summary>
    /// Every Type field below stays null until CAInit succeeds, so any other member called before
    /// it fails and falls into its own catch block.
    /// </summary>
    class HCDLCAImp : CommonCA
    {

        /// <summary>
        /// A single-quoted JSON-like text holding a 'license' blob and a 'trustCa' block
        /// (caCertPath, checkMode, crlUrl, retryPolicy, baseUrl), passed unchanged to the library's
        /// static config method in CAInit.
        /// </summary>
        private const string config = "{'license' : 'MIIG8gYJKoZIhvcNAQcCoIIG4zCCBt8CAQExDjAMBggqgRzPVQGDEQUAMIICNwYJKoZIhvcNAQcBoIICKASCAiR7Iklzc3VlciI6IigoKC4qQ049aVRydXNDaGluYSBSU0EgVGVzdCBVc2VyIENBLiopfCguKk9VPVRlc3QuKil8KC4qTz1pVHJ1c0NoaW5hLiopfCguKkM9Q04uKikpezR9fCgoLipDTj1pVHJ1c0NoaW5hIFNNMiBUZXN0IFVzZXIgQ0EuKil8KC4qT1U9VGVzdC4qKXwoLipPPWlUcnVzQ2hpbmEuKil8KC4qQz1DTi4qKSl7NH18KCguKkNOPWlUcnVzQ2hpbmEgRW50ZXJwcmlzZSBVc2VyIENBIC0gUlNBLiopfCguKk9VPUVudGVycHJpc2UuKil8KC4qTz1pVHJ1c0NoaW5hLiopfCguKkM9Q04uKikpezR9fCgoLipDTj1pVHJ1c0NoaW5hIEVudGVycHJpc2UgVXNlciBDQSAtIFNNMi4qKXwoLipPVT1FbnRlcnByaXNlLiopfCguKk89aVRydXNDaGluYS4qKXwoLipDPUNOLiopKXs0fXwoKC4qTz3lpKnlqIHor5rkv6HmtYvor5Xns7vnu58uKikpezF9KSIsInZlcnNpb24iOiIxLjAuMC4xIiwic29mdFZlcnNpb24iOiIzLjEuMC4wIiwibm90YWZ0ZXIiOiIyMDI4LTExLTA3Iiwibm90YmVmb3JlIjoiMjAxOC0xMS0wNyIsImNzaGFycCI6dHJ1ZSwibm9BbGVydCI6InRydWUifaCCA0QwggNAMIIC5aADAgECAhRfJZzazIK7fvMFswB7i47Jvfm18jAMBggqgRzPVQGDdQUAMFUxJjAkBgNVBAMMHeWkqeivmuWuieS/oea1i+ivlVNNMueUqOaIt0NBMQ4wDAYDVQQLDAVUT1BDQTEOMAwGA1UECgwFVE9QQ0ExCzAJBgNVBAYTAkNOMB4XDTE0MDkyNjA3NDYwOFoXDTE1MDkyNjA3NDYwOFowMTEYMBYGA1UEAwwPU2lnbkVTQTIwMTQwOTI3MRUwEwYDVQQKDAzlpKnor5rlronkv6EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASWFnhS5iMvZk7nfmotCwXi6MYYJzuh3EBm7EIZeH73ic6FcdAss7f8b1mOcu5d6gMHefQGyPiJuhbZf8ADkoWJo4IBszCCAa8wCQYDVR0TBAIwADALBgNVHQ8EBAMCBsAwgYoGCCsGAQUFBwEBBH4wfDB6BggrBgEFBQcwAoZuaHR0cDovL1lvdXJfU2VydmVyX05hbWU6UG9ydC9Ub3BDQS91c2VyRW5yb2xsL2NhQ2VydD9jZXJ0U2VyaWFsTnVtYmVyPTVBNDdFQ0YxMDU4MDRBNUM2QTVCMjI5MjlCNzVERjBERkJDMEQ3OTYwVwYDVR0uBFAwTjBMoEqgSIZGUG9ydC9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9NUE0N0VDRjEwNTgwNEE1QzZBNUIyMjkyOUI3NURGMERGQkMwRDc5NjBvBgNVHR8EaDBmMGSgYqBghl5odHRwOi8vWW91cl9TZXJ2ZXJfTmFtZTpQb3J0L1RvcENBL3B1YmxpYy9pdHJ1c2NybD9DQT01QTQ3RUNGMTA1ODA0QTVDNkE1QjIyOTI5Qjc1REYwREZCQzBENzk2MB8GA1UdIwQYMBaAFD2JxkfLcYWw2TvWSLCJ2ef+79rZMB0GA1UdDgQWBBRLO+1/h4KGh6ASkrEu5gAl2LURADAMBggqgRzPVQGDdQUAA0cAMEQCIL201xfMjR+Y7Gxuq+1y+SxLqSXfJfMfWpM/K4TuV2GCAiDoPocZ+ReODefsGqhvtQ27OpvcYiA/N1ZB55qbXTKEezGCAUUwggFBAgEBMG0wVTEmMCQGA1UEAwwd5aSp6K+a5a6J5L+h5rWL6K+VU00y55So5oi3Q0ExDjAMBgNVBAsMBVRPUENBMQ4wDAYDVQQKDAVUT1BDQTELMAkGA1UEBhMCQ04CFF8lnNrMgrt+8wWzAHuLjsm9+bXyMAwGCCqBHM9VAYMRBQCgaTAYBgkqhkiG9w0BCQMxCwYJKoZIhvcNAQcBMBwGCSqGSIb3DQEJBTEPFw0xNTA1MDExMDI1MTNaMC8GCSqGSIb3DQEJBDEiBCBqcuhJBGz2Ww53ZF4DnPgcNM6D4dmVgBl2PFD9njo35zAMBggqgRzPVQGCLQUABEYwRAIgKUeQm8Pp5paasN4Rs9mave45WMRuciO9d9u6oSdJM+sCIP0VzQy/dCrxCRpA2bHUIspznCDqyknsAXHIeeKLYCJc','trustCa' : { 'caCertPath' : 'C:\\\\caCert.cer','checkMode' : true,'crlUrl' : 'C:\\\\', 'retryPolicy' : [5, 10, 15],'baseUrl' : 'http://itrusdemo.com/TopCA/userEnroll/downloadCRL?accountHash=YOUR_ACCOUNT_HASH'} }";

        /// <summary>
        /// The cached certificate object that the getter methods read; InitCert and
        /// SignStringByCertSerialNumber overwrite it.
        /// </summary>
        private object signcertobj = null;
        /// <summary>
        /// Returned as-is by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        private Assembly ass;
        private Type type_CertStore;
        private Type type_bySerialnumber;
        private Type type_TCA;
        private Type type_CertSet;
        private Type type_Certificate;
        private Type type_Pkcs7;
        /// <summary>
        /// Filled by InitCert from the cached certificate and passed by SignData as the lookup key;
        /// it stays empty until InitCert succeeds.
        /// </summary>
        private string serialNumber = ""; 
        public override int CAType()
        {
            return 243;
        }

        public override int CheckPinLevel()
        {
            return 1;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// The CAType argument is not read. The method returns 1 once every type lookup and the
        /// config call finish, and 0 after logging any exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                 
                //尝试获取类型
                ass = Assembly.Load("topesa-CSharp");//加载topesa-CSharp.dll
                // Assembly.GetType returns null rather than throwing when a name is missing, so a
                // wrong name shows up only later, as a NullReferenceException inside whichever
                // method first uses that Type.
                type_TCA = ass.GetType("topesa.topesa.TCA");//反射TCA类型
                type_CertStore = ass.GetType("topesa.topesa.CertStore");//反射CertStore类型
                type_bySerialnumber = ass.GetType("topesa.topesa.bySerialnumber");//反射bySerialnumber类型
                type_CertSet = ass.GetType("topesa.topesa.CertSet");//反射CertSet类型
                type_Certificate = ass.GetType("topesa.topesa.Certificate");//Certificate类型
                type_Pkcs7 = ass.GetType("topesa.topesa.Pkcs7");//反射Pkcs7类型
                // config is static on TCA, so null is passed as the target. This call must follow
                // the type lookups, and its failure also makes CAInit return 0.
                type_TCA.GetMethod("config").Invoke(null, new object[] { config });
                
      
             
                // Reaching this line means the config call returned without throwing; the method
                // does not check anything the library sends back.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA驱动初始化异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace

				}));
                // Callers see 0 both when the assembly cannot be loaded and when configuration
                // throws; the log message tells the two apart.
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 only when the store holds exactly one certificate and InitCert then succeeds.
        /// Zero or several certificates give 0, so a user with two certificates is rejected rather
        /// than having one picked for them. The arguments are not read.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                
                object CertSet_rtn = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);//调用CertStore.listAllCerts()静态方法
                // The library's size() result is boxed, so Convert.ToInt16 unboxes it for the
                // comparison.
                if (Convert.ToInt16(type_CertSet.GetMethod("size").Invoke(CertSet_rtn, null)) == 1)//已发现并初始化证书总数，如果只有一张
                {
                    object signcertobj = type_CertSet.GetMethod("get").Invoke(CertSet_rtn, new object[] { 0 }); //调用CertSet.get()方法
                    // InitCert lists the store again and sets the signcertobj and serialNumber
                    // fields itself; the object fetched on the line above lives only in this
                    // block.
                    return InitCert() ? 1 : 0;
                }
                // Also reached when the store is empty, which avoids the out-of-range get(0) that
                // would otherwise be called.
                return 0;
               



            }
            catch(Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书初始化异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace

				}));
                return 0;
            }
        }

        /// <summary>
        /// Always takes the certificate at index 0, whatever the store holds, and caches it
        /// together with its serial number. Every exception is swallowed and turned into false, so
        /// callers that ignore the result keep whatever was cached before.
        /// </summary>
        private bool InitCert()
        {
            try
            {
                object CertSet_rtn = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);//调用CertStore.listAllCerts()静态方法
                // The field is written before the serial number is read, so if the serialNumber
                // call then throws, signcertobj holds the new certificate while serialNumber keeps
                // its old value.
                this.signcertobj = type_CertSet.GetMethod("get").Invoke(CertSet_rtn, new object[] { 0 }); //调用CertSet.get()方法
                MethodInfo serialNumberMethod = type_Certificate.GetMethod("serialNumber");//获取序列号
                // ToString turns the library's return value into the text form that
                // SignStringByCertSerialNumber later hands to CertSet.bySerialnumber.
                this.serialNumber = serialNumberMethod.Invoke(this.signcertobj, null).ToString();
                return true;
            }
            catch 
            {
                // No logging happens here; the public callers that need logs do it themselves.
                return false;
            }
        }

        public override void CAClose()
        {
            
        }

        /// <summary>
        /// If InitCert fails, the empty starting value, or the last serial read, is returned
        /// instead of an error.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Lazy initialization: the store is read only on the first call, or after an
                // earlier InitCert left the field null.
                if (signcertobj == null)
                {
                    this.InitCert();
                }
                return serialNumber;
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取序列号异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// Pulls the CN value out of the certificate subject text.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signcertobj == null)
                {
                    this.InitCert();
                }
				
                object signSubjectrtn = type_Certificate.GetMethod("subject").Invoke(this.signcertobj, null);
                // Appending "," lets the lazy group stop at a comma even when CN is the last
                // attribute. For example "O=Org, CN=Name" becomes "O=Org, CN=Name," and the group
                // captures "Name"; "CN=Name, O=Org," also gives "Name", the first CN found.
                Match match = new Regex("CN=(.+?),").Match(signSubjectrtn.ToString() + ",");
				// With no CN in the subject the match fails, and Groups[1].Value is then an empty
				// string, not null.
				return match.Groups[1].Value;

            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取单位名称异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// Reads notAfter as text, removes the fixed time-zone suffix so DateTime.Parse receives
        /// only the date and time part, and reformats the result.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signcertobj == null)
                {
                    this.InitCert();
                }
                object signnotAfter = type_Certificate.GetMethod("notAfter").Invoke(this.signcertobj, null);


                //返回值：Thu Feb 28 2019 23:59:59 GMT+0800 (中国标准时间)

				DateTime _date = DateTime.Parse(signnotAfter.ToString().Replace(" GMT+0800 (中国标准时间)"," "));
                
                // Parts are written without zero padding, so a month of 3 and a minute of 7 appear
                // as "3" and "7", not "03" and "07", in a year/month/day hour:minute:second
                // layout.
                return _date.Year.ToString() + "/" + _date.Month.ToString() + "/" + _date.Day.ToString()+ " "+ _date.Hour.ToString() + ":" + _date.Minute.ToString() + ":" + _date.Second.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取证书有效期异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read; the full issuer text of the cached certificate is returned.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (this.signcertobj == null)
                {
                    this.InitCert();
                }
				// A null signcertobj, left when InitCert fails, makes this invoke throw, so the
				// catch block logs it and returns "".
				object signIssuerrtn = type_Certificate.GetMethod("issuer").Invoke(this.signcertobj, null);
                return signIssuerrtn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取证书颁发者异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// Returns the cached certificate as Base64 through its toBase64 method; GetCertEncrypt
        /// does the same call, so both return identical text.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (this.signcertobj == null)
                {
                    this.InitCert();
                }
                
                //返回可直接用的公钥
                    object sign_tobase64 = type_Certificate.GetMethod("toBase64").Invoke(this.signcertobj, null);
                    return sign_tobase64.ToString();
            
            }
            catch (Exception ex)
            {
                
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取签名证书公钥异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// nDigest is not read. On failure the catch block logs the input text and returns "", but
        /// a null from SignStringByCertSerialNumber is passed back as null.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The Base64 round trip leaves bin equal to the UTF-8 bytes of strData.
                string b64D = Convert.ToBase64String(Encoding.UTF8.GetBytes(strData));
                byte[] bin = Convert.FromBase64String(b64D);
                // The argument is evaluated before the callee runs InitCert, so the serial number
                // used for the lookup is the one cached before this call.
                string rtn = SignStringByCertSerialNumber(serialNumber, bin);
                return rtn;
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA签名异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace,
                    "验签原文："+strData

				}));
                return "";
            }
        }

        /// <summary>
        /// Re-reads the store, selects the certificate with the given serial number, signs binPlain
        /// with it as PKCS#7 and returns the signature as Base64.
        /// </summary>
        private string SignStringByCertSerialNumber(string certSerialNumber, byte[] binPlain)
        {
            // Refreshing the cache first means a removed or swapped token is noticed; on failure
            // null goes back to the caller instead of an exception.
            if (!InitCert())
            {
                return null;
            }

            object CertSet_rtn = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);//调用CertStore.listAllCerts()静态方法
            // bySerialnumber filters the set, and get(0) on the filtered set throws if nothing
            // matches, which SignData's catch block then logs.
            object CertSet_rtn_sn = type_CertSet.GetMethod("bySerialnumber").Invoke(CertSet_rtn, new object[] { certSerialNumber }); //调用CertSet.bySerialnumber()方法
            this.signcertobj = type_CertSet.GetMethod("get").Invoke(CertSet_rtn_sn, new object[] { 0 }); //调用CertSet.get()方法

            // The Type[] argument picks the signP7 overload that takes a byte array; the library's
            // byte[] result is cast and Base64-encoded.
            return Convert.ToBase64String((byte[])type_Certificate.GetMethod("signP7", new Type[] { typeof(byte[]) }).Invoke(this.signcertobj, new object[] { binPlain }));//调用Certificate.signP7()方法
            
        }

        /// <summary>
        /// Returns the strings "1" or "0". The decision rests only on StrDs: the PKCS#7 blob is
        /// expected to carry its own signer, and verify() returning any non-null object counts as
        /// success.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            try
            {
                // Null or empty input returns "0" before any Base64 decoding is tried.
                if (string.IsNullOrEmpty(StrDs))
                {
                    return "0";
                }
                byte[] bytes = Convert.FromBase64String(StrDs);
                // Malformed Base64 throws FormatException before this line, and the catch block
                // logs it and returns "0".
                object P7Object = Activator.CreateInstance(this.type_Pkcs7, new object[] { bytes });
                MethodInfo P7method_verify = type_Pkcs7.GetMethod("verify", new Type[] { });
                // verify is looked up with an empty Type[], so only its parameterless overload is
                // used.
                if (P7method_verify.Invoke(P7Object, null) != null)
                {
                    return  "1";
                }
                return  "0";
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA验签异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace,
                    "验签原文："+strOrgData,
                    "验签签名证书公钥："+strCer,
                    "验签签名值：" +StrDs
				}));
                return "0";
            }
            
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            
            try
            {
                
             
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, string.Concat(new object[]
				{
					"HCDLCA服务器验签异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "1";
            }
           
        }

        /// <summary>
        /// Returns the same Base64 text as GetCertConext, since both read the one cached
        /// certificate; GetEncryptSK uses it in token mode.
        /// </summary>
        public override string GetCertEncrypt()
        {
            
            try
            {
                if (this.signcertobj == null)
                {
                    this.InitCert();
                }

                //返回可直接用的公钥
                object sign_tobase64 = type_Certificate.GetMethod("toBase64").Invoke(this.signcertobj, null);
                return sign_tobase64.ToString();


            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA证书获取加密证书公钥异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate object from bare Base64 text, encrypts the UTF-8 bytes of plainStr
        /// to it as PKCS#7, and returns Base64. Exceptions pass to the caller, which logs them.
        /// </summary>
        private string EncString(string b64Cert, string plainStr)
        {
            // The Certificate constructor chosen through reflection is the one taking a string, so
            // b64Cert must be Base64 without PEM header lines or line breaks.
            object encertobj = Activator.CreateInstance(this.type_Certificate, new object[] { b64Cert }); //初始化Certificate
            Byte[] bin = System.Text.Encoding.UTF8.GetBytes(plainStr);
            // GetDecryptSK reverses this: Base64 decode, wrap in Pkcs7, decrypt, then UTF-8
            // decode.
            string enc = Convert.ToBase64String((Byte[])(type_Certificate.GetMethod("encryptP7", new Type[] { typeof(byte[]) }).Invoke(encertobj, new object[] { bin })));//调用Certificate.encryptP7()方法
           return enc;
        }

        /// <summary>
        /// Picks the encryption certificate: a file at strCertPath when one exists, otherwise the
        /// certificate on the token. An empty string is returned after any failure is logged.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // A path that is null, empty or missing makes File.Exists return false, so control
            // falls to token mode rather than throwing.
            if (File.Exists(strCertPath))
            {
                //软证书加密模式
                ShowLog("HCDLCA使用软证书加密");
                // Strips the PEM markers and every CR and LF so that only the Base64 body reaches
                // EncString; CRLF is removed first, then any lone CR or LF.
                string certpub = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                certpub = certpub.Replace("\r", "");
                certpub = certpub.Replace("\n", "");
                try
                {

                    return EncString(certpub, strData);//进行加密并返回密文
                }
                catch (Exception ex)
                {
                    ShowLog(string.Concat(new object[]
                {
                    "HCDLCA证书公钥加密异常：",
                    ex.Message,
                    Environment.NewLine,
                    "HCDLCA错误堆栈为：",
                    ex.StackTrace
                }));
                    return "";
                }
            }
            else
            {
                // If GetCertEncrypt fails it returns "", and EncString then throws on that empty
                // text, which is logged below.
                ShowLog("HCDLCA使用CA锁加密");
                try
                {
                    //CA锁证书加密模式
                    string certpub = GetCertEncrypt();
                    return EncString(certpub, strData);//进行加密并返回密文
                }
                catch (Exception ex)
                {
                    ShowLog(string.Concat(new object[]
				{
					"HCDLCA读Key加密异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                    return "";
                }
            }
        }

        /// <summary>
        /// Expects Base64 PKCS#7 data produced for a certificate whose private key the library can
        /// reach; the decrypted bytes are read back as UTF-8.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                byte[] bin = Convert.FromBase64String(strData);
                // A Pkcs7 object is built from the raw bytes through its byte[] constructor, as in
                // DataVerify.
                object P7Object = Activator.CreateInstance(type_Pkcs7, new object[] { bin });
                MethodInfo P7method_verify = type_Pkcs7.GetMethod("decrypt", new Type[] { });
                Byte[] output = (Byte[])P7method_verify.Invoke(P7Object, null);
                // Bytes that are not valid UTF-8 are not an error here; GetString replaces them
                // rather than throwing.
                return Encoding.UTF8.GetString(output);
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(new object[]
				{
					"HCDLCA数据解密异常：",
					ex.Message,
					Environment.NewLine,
					"HCDLCA错误堆栈为：",
					ex.StackTrace
				}));
                return "";
            }

        }

        /// <summary>
        /// Emits browser script that adds methods to EpCaObj.prototype, mirroring the server
        /// methods with the same library on the client. Results are written into page fields whose
        /// ids contain the literal text [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Page-level variables shared by every generated function; cert holds the client's
            // current certificate, much as signcertobj does on the server.
            js.AppendLine("var UnitSN ='';var BfDN='';var CertData ='';var cert=null;var P7 = null;var enccerts=null;var certs=null;var enccert=null;var EncCer=null;");

            // Clears the cached certificate and then calls ready(), so the next reader works on a
            // fresh certificate list.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { cert=null;enccert=null;if(ready())return true;return false;}");//初始化
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The global regex gathers every "CN=value" run that ends at ", " or at the end of the
            // text, and the loop keeps the last one, with substr(3) removing the "CN=" prefix.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn;if(cert!=null){UnitCN = cert.subject().match(/(CN)=([^=]+)(?=, |$)/g);for (var i = 0; i < UnitCN.length; i++) {if (UnitCN[i].indexOf(\"CN=\") === 0)rtn = UnitCN[i].substr(3, UnitCN[i].length);}$$('[PID]CN').value=rtn;return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");


            // Finding more than one certificate raises ThrowEx, but the enclosing empty catch
            // swallows it, so cert simply stays unchanged.
            js.AppendLine("function InitCer(){ try{certs = CertStore.listAllCerts();if(certs.size()>1) {ThrowEx('发现多本证书，请清理证书后重试！');}else {cert= certs.get(0);}}catch(ex){}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(cert==null) InitCer();var rtn = cert.toBase64();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(cert==null)InitCer(); var rtn = cert.toBase64();$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");


            //notAfter()返回格式：Sun Dec 20 2020 15:59:59 GMT+0800 (中国标准时间)

            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Copies the original text into the OrgData field before signing, so the page submits
            // both the data and its signature.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signedData = cert.signMessage(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // As on the server, the result depends only on whether verify() returns a signer;
            // OrgData and SingCerInfo are not read.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if(signer!=null){return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ ready();var rtn = cert.encryptMessage(OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Any decryption error falls back to DecryptOld with the same data, and whatever that
            // returns becomes the result.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){return DecryptOld(JiaMiData);ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            js.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");
            // InitCer catches its own errors, so ready() returns false only when TopESAConfig
            // throws.
            js.AppendLine("function ready(){try{TopESAConfig();InitCer();return true;}catch(e){return false;}}");
            // getMonth is zero-based, hence the +1; the parts are not zero-padded and are joined
            // as year-month-day hour:minute:second.
            js.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");

            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
   
            return js;
        }

        /// <summary>
        /// Provides the two ActiveX objects that the generated script reaches by id: KG_HADR_FACE
        /// for QianZhangInfo and pExt for DeviceNum.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
			html.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE' ></object>");
            html.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return html;
        }

        
        /// <summary>
        /// Links the client script file under the application path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // TrimEnd('/') prevents a double slash: "/" becomes "" giving "/JavaScript/...", and
            // "/app/" becomes "/app". HttpContext.Current is null outside a request, so this
            // throws there.
            js.AppendLine("<script type=\"text/javascript\" src=\"" + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/JavaScript/topEsa-MELVIRIO.js\"></script>");
            return js;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// This and the next few overrides return fixed values and read no arguments.
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }

        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            return "1";
        }
        /// <summary>
        /// Reads the key serial number on the server through the same WebGetKeySn call that the
        /// client's pExt object uses.
        /// </summary>
        public override string GetDeviceNum()
        {
			
            AxiSignaturePortalLib.AxiSignaturePortal SignaturePortal = null;
            try
            {
				// An ActiveX wrapper must be initialized inside a container, so the control is
				// added to a Form between BeginInit and EndInit before any of its methods are
				// called.
				SignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)SignaturePortal).BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(SignaturePortal);
                ((System.ComponentModel.ISupportInitialize)SignaturePortal).EndInit();
                // Turns off the control's internal message display before the read, so reading the
                // serial does not show the control's own messages.
                SignaturePortal.WebShowInternalMsg(false);
                return SignaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (SignaturePortal != null)
                {
                    // The finally block disposes the control whether the read succeeds or throws.
                    SignaturePortal.Dispose();
                }
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Fixed sample data keyed as original text, certificate and signature value, all Base64,
        /// matching the three inputs DataVerify receives.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"数据原文","MQ=="},
                {"数据公钥","MIIEFTCCAv2gAwIBAgIURmqJai9Sso+8lnxb+mBcAE4vSO0wDQYJKoZIhvcNAQELBQAwVzEkMCIGA1UEAwwbaVRydXNDaGluYSBSU0EgVGVzdCBVc2VyIENBMQ0wCwYDVQQLDARUZXN0MRMwEQYDVQQKDAppVHJ1c0NoaW5hMQswCQYDVQQGEwJDTjAeFw0xOTEyMjUwNzU1NDRaFw0yMDEyMjQwNzU1NDRaMHAxCzAJBgNVBAsMAlJBMRgwFgYDVQQKDA/lpKnlqIHor5rkv6FSU0ExITAfBgkqhkiG9w0BCQEWEjE3ODAwMDAwMDcxQHFxLmNvbTEkMCIGA1UEAwwb5oub5qCH5Luj55CG5rWL6K+V6LSm5oi3MDE5MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAuFrIa9CLyQ+w6ZQa6PxpOYbVwHL8P74jtiCZtRE1o1KE3hRCdGuvrEqdIxwWXitzRkP1OkdiEUKYtd0WQOn/pSM3dMIsmFpnaHTYbJwA4VnlapJTLXTR7X5gRxbZUakBvuJt/GeCUDUviL78amG8/UbLq7i7kpkdpFsSHke7A/I1WJJdo30gvMoR0YswDZ2mWCTFxBjyhAJ1IjnS4GVwF2ttb6t8cioAqbHfoTFvPylxHLTB0xN7in9NYBf8tng+Jgewn6VW4u+SESY7oTR9k+tPR+CIsL/VRrztdUNAB7/rpirp5CVWKiKXHrnKNmfq+129HME2RajPvY68ZCqIhwIDAQABo4G/MIG8MAkGA1UdEwQCMAAwCwYDVR0PBAQDAgTwMGIGA1UdHwRbMFkwV6BVoFOGUWh0dHA6Ly9pdHJ1c2NoaW5hLmNvbS9wdWJsaWMvaXRydXNjcmw/Q0E9MkUzNkYwRTlEMTkwNTJBQzIyRDU4QzdDMjg3RTUyMjMyMjI4OTNCRDAfBgNVHSMEGDAWgBS761apqhdhMecxNwv8w+jDajf45zAdBgNVHQ4EFgQU6wpn95e+/g61RP1C50egJ5sXu1QwDQYJKoZIhvcNAQELBQADggEBACntNX7w/Vbfl6faH3b0+kzI3fU4mhwYoaHVUCjGEb+3gsvj3JhUgI+X+pVn8KR2shfk7V2O+wytOWEDp2OpjW2gogiJFCs90KbRZQhLes7eWXX9Mp6JCTm6EelWBR/pnBnmHl2fxgghi+8b6pt1zjfNOtAAn6gCINBkU0W6bjOsq8dmOfsFk3nBWK+PvB6XLNmB72uKiVx43Qlnj5ggLR1lV1Br1putkiFmVNyrzV+GWp0iVzCehgRKmrIWCTne8oYUavrxjD9aw853yFiLKy1GqKSIiO8j956rROIpOixmwxGC+tYA9tWIcdm6IAhvhTwp2nNb2fgFIWzx7pNR5P8="},
                {"数据签名值","MIIF7wYJKoZIhvcNAQcCoIIF4DCCBdwCAQAxCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIEGTCCBBUwggL9oAMCAQICFEZqiWovUrKPvJZ8W/pgXABOL0jtMA0GCSqGSIb3DQEBCwUAMFcxJDAiBgNVBAMMG2lUcnVzQ2hpbmEgUlNBIFRlc3QgVXNlciBDQTENMAsGA1UECwwEVGVzdDETMBEGA1UECgwKaVRydXNDaGluYTELMAkGA1UEBhMCQ04wHhcNMTkxMjI1MDc1NTQ0WhcNMjAxMjI0MDc1NTQ0WjBwMQswCQYDVQQLDAJSQTEYMBYGA1UECgwP5aSp5aiB6K+a5L+hUlNBMSEwHwYJKoZIhvcNAQkBFhIxNzgwMDAwMDA3MUBxcS5jb20xJDAiBgNVBAMMG+aLm+agh+S7o+eQhua1i+ivlei0puaItzAxOTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALhayGvQi8kPsOmUGuj8aTmG1cBy/D++I7YgmbURNaNShN4UQnRrr6xKnSMcFl4rc0ZD9TpHYhFCmLXdFkDp/6UjN3TCLJhaZ2h02GycAOFZ5WqSUy100e1+YEcW2VGpAb7ibfxnglA1L4i+/GphvP1Gy6u4u5KZHaRbEh5HuwPyNViSXaN9ILzKEdGLMA2dplgkxcQY8oQCdSI50uBlcBdrbW+rfHIqAKmx36Exbz8pcRy0wdMTe4p/TWAX/LZ4PiYHsJ+lVuLvkhEmO6E0fZPrT0fgiLC/1Ua87XVDQAe/66Yq6eQlVioilx65yjZn6vtdvRzBNkWoz72OvGQqiIcCAwEAAaOBvzCBvDAJBgNVHRMEAjAAMAsGA1UdDwQEAwIE8DBiBgNVHR8EWzBZMFegVaBThlFodHRwOi8vaXRydXNjaGluYS5jb20vcHVibGljL2l0cnVzY3JsP0NBPTJFMzZGMEU5RDE5MDUyQUMyMkQ1OEM3QzI4N0U1MjIzMjIyODkzQkQwHwYDVR0jBBgwFoAUu+tWqaoXYTHnMTcL/MPow2o3+OcwHQYDVR0OBBYEFOsKZ/eXvv4OtUT9QudHoCebF7tUMA0GCSqGSIb3DQEBCwUAA4IBAQAp7TV+8P1W35en2h929PpMyN31OJocGKGh1VAoxhG/t4LL49yYVICPl/qVZ/CkdrIX5O1djvsMrTlhA6djqY1toKIIiRQrPdCm0WUIS3rO3ll1/TKeiQk5uhHpVgUf6ZwZ5h5dn8YIIYvvG+qbdc43zTrQAJ+oAiDQZFNFum4zrKvHZjn7BZN5wVivj7welyzZge9riolceN0JZ4+YIC0dZVdQa9abrZIhZlTcq81fhlqdIlcwnoYESpqyFgk53vKGFGr68Yw/WsPOd8hYiystRqikiIjvI/eeq0TiKTosZsMRgvrWAPbViHHZuiAIb4U8KdpzW9n4BSFs8e6TUeT/MYIBljCCAZICAQEwbzBXMSQwIgYDVQQDDBtpVHJ1c0NoaW5hIFJTQSBUZXN0IFVzZXIgQ0ExDTALBgNVBAsMBFRlc3QxEzARBgNVBAoMCmlUcnVzQ2hpbmExCzAJBgNVBAYTAkNOAhRGaolqL1Kyj7yWfFv6YFwATi9I7TAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBAH/P0mpwYZ2bglBlBGO7DqpZACyw4767pxblEfTPk7N155tiwKYRJ7/ga8Lp8R9gcG5Pp3XdjtteWI5RCkFteu2CKIHgWZ4RqcOveOjlrhvk3+eMeazfklXMEs0sr6bIP8BEX34TS9RrjnisgBKFdXCVzkiHfbCwbm66FIFML1R10hA5fBKycOPTUS6wW7g+bfVkjEytHu2Y4mfTS3iNqxmG/fsHjre88W7Os003/xMKVXneyVj4KT/z2mqkfeoS3VeBpvd393sO/Nn4lcNDfNjFKsz/YEdH+l2R4RXQGstnLdH4j+v5PqyOEgI/mYAN8UqnC1OYT8l3TzvmnvNP4pM="}
            };
        }

        /// <summary>
        /// Always false, so this driver asks for no encryption-certificate check.
        /// </summary>
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
    }
}
