/*
 * Wraps CAPICOM COM objects to provide the CommonCA operations for a USB-key certificate: reading
 * the signing certificate's serial number, subject name, validity and Base64 export, signing and
 * verifying data, and enveloping data to an encryption certificate. CAInit must run first, because
 * it creates the late-bound Store, SignedData, Signer, Attribute and EnvelopedData objects that
 * the reflection-based methods call through InvokeMember. The signing certificate is located once
 * through its thumbprint and cached in DigitalCert for later calls. Encryption uses the typed
 * CAPICOM interop instead, with a fresh Store or EnvelopedData per call. EpClientJS and
 * EpClientObj emit the browser-side script and object tags that do the same work through ActiveX.
 */
using CAPICOM;
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.SNCA
{
    /// <summary>
    /// Most public members catch every exception, log it and return a sentinel instead of throwing:
    /// 0 for int results, "" for strings and "0" for verification. Callers must test for these
    /// values rather than rely on exceptions.
    /// </summary>
    class SNCAImp : CommonCA
    {
        #region 变量
        /// <summary>
        /// Late-bound CAPICOM Store created by CAInit. InitszThumbprint, getDigitalCert and
        /// getKeyCert each open it again before every lookup.
        /// </summary>
        object MyStore = null;
        /// <summary>
        /// Filled lazily by getDigitalCert through InitszThumbprint and then reused for SHA1-hash
        /// lookups. No member of this class resets it, so it survives CAClose.
        /// </summary>
        object Thumbprint = null;
        /// <summary>
        /// Cached signing certificate shared by GetCertSN, GetCertUnitName, GetCertConext and
        /// SignData. Once it is set, those methods skip the store lookup entirely.
        /// </summary>
        object DigitalCert = null;
        /// <summary>
        /// Reused by both SignData and DataVerify. Each of them sets Content first, so no state
        /// from an earlier call carries into the operation.
        /// </summary>
        object SignedData = null;
        /// <summary>
        /// Reused across SignData calls. SignData clears its authenticated attributes before adding
        /// the time attribute each time.
        /// </summary>
        object Signer = null;
        object TimeAttribute = null;
        /// <summary>
        /// Overwritten on every call to GetCertEncrypt and GetDecryptSK. It is never read as a
        /// cache.
        /// </summary>
        object KeyCert = null;
        /// <summary>
        /// Used only by GetDecryptSK. Encryption builds its own EnvelopedData in EncryptDatabyCert.
        /// </summary>
        object EnvelopedData = null;
        object CertificateClass = null;
        #endregion

        #region CA接口函数实现
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 13;
        }

        /// <summary>
        /// 控件插件名
        /// </summary>
        string[] ProgIDS = new string[] {
            "HWPOSTIL.HWPostilCtrl.1",//签章接口组件  
            "CAPICOM.Settings.1"};

        /// <summary>
        /// Returns the ProgIDS array instance itself, so a caller that writes into the array
        /// changes what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
           return ProgIDS;
        }

        #region CA初始化

        /// <summary>
        /// Creates each COM object by CLSID rather than by ProgID. If any creation throws, the
        /// catch logs the error and returns 0, and objects created before the failure stay
        /// assigned. The CAType argument is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type objClassType;
                //实例化 CAPICOM.Store
                objClassType = Type.GetTypeFromCLSID(new Guid("91D221C4-0CD4-461C-A728-01D509321556"));
                MyStore = Activator.CreateInstance(objClassType);

                //实例化CAPICOM.SignedData

                objClassType = Type.GetTypeFromCLSID(new Guid("94AFFFCC-6C05-4814-B123-A941105AA77F"));
                SignedData = Activator.CreateInstance(objClassType);

                //实例化 CAPICOM.Signer

                objClassType = Type.GetTypeFromCLSID(new Guid("60A9863A-11FD-4080-850E-A8E184FC3A3C"));
                Signer = Activator.CreateInstance(objClassType);

                //实例化CAPICOM.Attribute
                objClassType = Type.GetTypeFromCLSID(new Guid("54BA1E8F-818D-407F-949D-BAE1692C5C18"));
                TimeAttribute = Activator.CreateInstance(objClassType);

                //实例化CAPICOM.EnvelopedData

                objClassType = Type.GetTypeFromCLSID(new Guid("F3A12E08-EDE9-4160-8B51-334D982A9AD0"));
                EnvelopedData = Activator.CreateInstance(objClassType);

                //实例化CAPICOM.Certificate
                objClassType = Type.GetTypeFromCLSID(new Guid("9171C115-7DD9-46BA-B1E5-0ED50AFFC1B8"));
                CertificateClass = Activator.CreateInstance(objClassType);

                // 1 signals success to the caller and 0, from the catch, signals failure.
                return 1;
            }
            catch (Exception exce)
            {
                ShowLog("SNCA驱动初始化异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 关闭CA证书接口
        /// <summary>
        /// Drops the COM references so the runtime can release them. Thumbprint, DigitalCert and
        /// KeyCert keep their values. Any reflection-based method called after this and before
        /// another CAInit throws a NullReferenceException inside its own try and returns its
        /// sentinel.
        /// </summary>
        public override void CAClose()
        {
            MyStore = null;
            SignedData = null;
            Signer = null;
            TimeAttribute = null;
            EnvelopedData = null;
            CertificateClass = null;

        }
        #endregion

        /// <summary>
        /// 证书初始化 
        /// </summary>
        /// <param name="CertType">证书类型</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Performs no work and returns 1 for any arguments. The signing certificate is found
            // lazily on first use, not here.
            try
            {
                return 1;
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书初始化异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return 0;
            }
        }

        #region 取得指纹（证书使用者密钥标识符）
        /// <summary>
        /// Narrows the current user's personal store with chained Find calls and returns the
        /// thumbprint of the first certificate left, also storing it in the Thumbprint field. The
        /// numeric criteria match the constants that EpClientJS names for its client-side copy of
        /// this function.
        /// </summary>
        private object InitszThumbprint()
        {
            try
            {
                // Arguments 2 and 0 correspond to CAPICOM_CURRENT_USER_STORE and
                // CAPICOM_STORE_OPEN_READ_ONLY in the client script. A failed Open only logs here;
                // the lookups below still run, and any exception they raise propagates to the
                // caller's catch.
                MyStore.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, MyStore, new object[] { 2, "my", 0 });
            }
            catch (Exception)
            {
                ShowLog("选择的证书有问题，请确认USBkey是否正确插入!");
            }
            object Certificates = null;
            object CertOne = null;
            Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            // 12 is CAPICOM_CERTIFICATE_FIND_KEY_USAGE and 128 (0x80) is
            // CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE, so only signing certificates remain. getKeyCert
            // passes 16 at this step to keep encryption certificates instead.
            CertOne = Certificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, Certificates, new object[] { 12, 128 });
            // 9 is CAPICOM_CERTIFICATE_FIND_TIME_VALID. It is called with no criteria value, the
            // same way the client script calls it.
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 9 });
            // 6 and 6 are CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY with CERT_KEY_SPEC_PROP_ID,
            // which keeps certificates that carry a key-spec property.
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 6, 6 });
            // 2 is CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, matched against the fixed issuer-name
            // literal.
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 2, "ShaanxiCA" });
            // CAPICOM collections are 1-based, so this takes the first match without asking the
            // user, even when several certificates pass the filters.
            CertOne = CertOne.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, CertOne, new object[] { 1 });
            Thumbprint = CertOne.GetType().InvokeMember("Thumbprint", BindingFlags.GetProperty, null, CertOne, null);
            return Thumbprint;
        }
        #endregion

        #region 获取数字签名证书
        /// <summary>
        /// Resolves the signing certificate by thumbprint and stores it in DigitalCert. It returns
        /// null only when opening the store throws.
        /// </summary>
        private object getDigitalCert()
        {
            // The thumbprint is computed once per instance. After that, a different key inserted
            // later is still looked up by the old thumbprint.
            if (Thumbprint == null)
            {
                Thumbprint = InitszThumbprint();
            }

            try
            {
                MyStore.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, MyStore, new object[] { 2, "My", 0 });
            }
            catch (Exception)
            {
                ShowLog("选择证书有问题，请确认USBkey正确插入!");
                // Null tells the public callers to return "" instead of reading certificate
                // properties.
                return null;
            }
            object Certificates = null;
            object CertOne = null;
            Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            // 0 is CAPICOM_CERTIFICATE_FIND_SHA1_HASH, so this narrows to exactly the certificate
            // InitszThumbprint picked.
            CertOne = Certificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, Certificates, new object[] { 0, Thumbprint });
            DigitalCert = CertOne.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, CertOne, new object[] { 1 });
            return DigitalCert;
        }
        #endregion

        #region 获取密钥证书
        /// <summary>
        /// Uses the same filter chain as InitszThumbprint but with key usage 16
        /// (CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE), then lets the user choose. The result is not
        /// cached, so every caller repeats the store lookup and the selection.
        /// </summary>
        private object getKeyCert()
        {
            try
            {
                MyStore.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, MyStore, new object[] { 2, "My", 0 });

            }
            catch (Exception)
            {
                ShowLog("选择证书有问题，请确认USBkey正确插入!");
                return null;
            }
            object Certificates = null;
            object CertOne = null;
            object Cert = null;
            Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            CertOne = Certificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, Certificates, new object[] { 12, 16 });
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 9 });
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 6, 6 });
            CertOne = CertOne.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, CertOne, new object[] { 2, "ShaanxiCA" });
            // Select with no arguments shows CAPICOM's certificate-selection UI over the filtered
            // set, so this call can block on user input.
            Cert = CertOne.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, CertOne, new object[] { });
            // Returns the first certificate in the selected collection.
            return Cert.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, Cert, new object[] { 1 });
        }
        #endregion

        #region 获取签名证书序列号 "0x279";
        /// <summary>
        /// The first call triggers getDigitalCert and later calls read the cached certificate. It
        /// returns "" when the store cannot be opened or when any COM call throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();
                    if (DigitalCert == null) return "";
                }
                return DigitalCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, DigitalCert, null).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取序列号异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取签名证书单位名称
        /// <summary>
        /// GetInfo(0) is CAPICOM_INFO_SUBJECT_SIMPLE_NAME. It yields the subject's simple name, the
        /// same value the client's ClientSignCertCN reads.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();
                    if (DigitalCert == null) return "";
                }
                return DigitalCert.GetType().InvokeMember("GetInfo", BindingFlags.InvokeMethod, null, DigitalCert, new object[] { 0 }).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取单位名称异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取签名证书证书有效期
        /// <summary>
        /// Declares a local that hides the DigitalCert field. Every call therefore repeats the
        /// store lookup, and the cached certificate is neither read nor updated. If getDigitalCert
        /// returns null, the property access throws and the catch returns "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object DigitalCert;
                DigitalCert = getDigitalCert();
                // The COM date is converted with ToString, so the text format follows the current
                // culture rather than a fixed pattern.
                return DigitalCert.GetType().InvokeMember("ValidToDate", BindingFlags.GetProperty, null, DigitalCert, null).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取证书有效期异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取证书的DN信息
        /// <summary>
        /// Returns the same literal distinguished name for every WhichDN value, without CAInit or
        /// any store access. The client-side Bfjg function returns identical text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = ShaanxiCA O = ShaanxiDigitalCertificateAuthority L = XIAN S = SHAANXI C = CN";
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取证书颁发者异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取签名证书证书公钥
        public override string GetCertConext()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();
                    if (DigitalCert == null) return "";
                }
                object Certificates;
                Certificates = DigitalCert;
                // Export(0) uses CAPICOM_ENCODE_BASE64 and returns the whole certificate as
                // Base64, not only the public key. DataVerify compares signer certificates against
                // strings in this form.
                return Certificates.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, Certificates, new object[] { 0 }).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取签名证书公钥异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 数据签名接口
        /// <summary>
        /// Produces a Base64 CMS signature that embeds strData and carries a signing-time
        /// attribute. The nDigest argument is not read.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
            // Content is set before the certificate lookup. If that lookup then fails, the method
            // returns "" and the next call overwrites Content.
            SignedData.GetType().InvokeMember("Content", BindingFlags.SetProperty, null, SignedData, new object[]{ strData });

            if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();
                    if (DigitalCert == null) return "";
                }
            Signer.GetType().InvokeMember("Certificate", BindingFlags.SetProperty, null, Signer, new object[] { DigitalCert });

            //签名时间
            TimeAttribute.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, TimeAttribute, new object[] { 0 });
            // DateTime.Now.Date truncates the time to midnight, so a signature made at 15:42
            // records 00:00 of the same local day. The client-side SignData records the full time
            // instead.
            DateTime dt = DateTime.Now.Date;
            TimeAttribute.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, TimeAttribute, new object[] { dt });

            object AuthenticatedAttributes = null;
            AuthenticatedAttributes = Signer.GetType().InvokeMember("AuthenticatedAttributes", BindingFlags.GetProperty, null, Signer, null);
            // Signer is reused across calls, so clearing first keeps exactly one signing-time
            // attribute per signature. Without the Clear, each call would append another one.
            AuthenticatedAttributes.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, AuthenticatedAttributes, null);
            AuthenticatedAttributes.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, AuthenticatedAttributes, new object[] { TimeAttribute });

            // The second argument false means the signature is not detached, so the content
            // travels inside the result; 0 requests Base64 output. DataVerify depends on the
            // embedded content.
            return SignedData.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, SignedData, new object[] { Signer, false, 0 }).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA签名异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        #endregion

        #region 数据验签
        /// <summary>
        /// Returns "1" only when three checks all pass: the signature verifies, its embedded
        /// content equals strOrgData, and the first signer's certificate matches strCer. Every
        /// other outcome, including any exception, yields "0". The remaining parameters are not
        /// read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                SignedData.GetType().InvokeMember("Content", BindingFlags.SetProperty, null, SignedData, new object[] { strOrgData });
                // Non-detached verification (false) with 1,
                // CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE, checks both the signature and the
                // certificate. A failure throws into the catch, which returns "0". Verification
                // replaces Content with the content embedded in StrDs, which is why the next lines
                // read it back.
                SignedData.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, SignedData, new object[] { StrDs, false, 1 });
                object verifiedContent = SignedData.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, SignedData, null);
                // Guards against a valid signature over different text. For example, a signature
                // over "abc" checked with strOrgData "abd" returns "0" here.
                if (verifiedContent == null || verifiedContent.ToString() != strOrgData)
                {
                    return "0";
                }
                object Signers = SignedData.GetType().InvokeMember("Signers", BindingFlags.GetProperty, null, SignedData, null);
                // Only the first signer is compared. Any additional signers are ignored.
                object SignerOne = Signers.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, Signers, new object[] { 1 });
                object SignerCert = SignerOne.GetType().InvokeMember("Certificate", BindingFlags.GetProperty, null, SignerOne, null);
                // The signer certificate is exported as Base64 and compared with strCer after both
                // pass through NormalizeCer. A signature that is valid but made with another
                // certificate still yields "0".
                if (NormalizeCer(SignerCert.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, SignerCert, new object[] { 0 }).ToString()) != NormalizeCer(strCer))
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception exce)
            {
                // The log entry includes the original text, the certificate and the signature
                // value.
                ShowLog("SNCA验签异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        #endregion

        #region 服务器端验签
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for every input without contacting a server.
            return "0";
        }
        #endregion

        #region 获取加密证书公钥
        /// <summary>
        /// Each call runs getKeyCert again, which can show the selection UI, and then returns the
        /// chosen encryption certificate as Base64.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                KeyCert = getKeyCert();
                if (KeyCert == null) return "";
                object Certificates;
                Certificates = KeyCert;
                return Certificates.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, Certificates, new object[] { 0 }).ToString();
            }
            catch (Exception exce)
            {
                ShowLog("SNCA证书获取加密证书公钥异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                return "";
            }
        }
        #endregion

        #region 加密接口
        //公钥加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Two paths exist. If strCertPath names an existing file, that PEM certificate is the
            // recipient. Otherwise the user picks an encryption certificate from the store. Both
            // paths return Base64 enveloped data, or "" on failure.
            string SKCertInfo = null;
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSNCA使用软证书加密");
                // Strips the PEM markers and, below, the carriage returns and line feeds, leaving
                // bare Base64 for Import. For example, "-----BEGIN
                // CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" becomes "MIIB...".
                // Spaces and tabs are kept.
                SKCertInfo = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----","").Replace("-----END CERTIFICATE-----","");
                SKCertInfo = SKCertInfo.Replace("\r", "");
                 SKCertInfo = SKCertInfo.Replace("\n", "");
                 try
                 {
                     CAPICOM.ICertificate2 selCert = null;
                     //加密证书
                     selCert = B64CerToCertificate(SKCertInfo);
                     
                     //加密认证数据
                     return EncryptDatabyCert(strData, selCert);
                 }
                 catch (Exception exce)
                 {
                     ShowLog("SNCA证书公钥加密异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                     return "";
                 }
            }
            else
            {
                ShowLog("\tSNCA使用CA锁加密");
                try
			    {
                // An empty strData is rejected only on this store path; the file path above
                // encrypts it as given.
                if (strData != "")
                {
                    CAPICOM.ICertificate2 selCert = null;
                    // Selects among valid encryption certificates from the fixed issuer through a
                    // dialog. A null result comes back when opening, filtering or selection
                    // throws.
                    selCert = FilterCertificates(CAPICOM.CAPICOM_KEY_USAGE.CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);
                    //加密认证数据
                    return EncryptDatabyCert(strData, selCert);
                }
                else
                {
                    ShowLog("请输入需要加密的数据！");
                    return "";
                }
			    }
			    catch (Exception exce)
			    {
                 ShowLog("SNCA读Key加密异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                 return "";
			    }
            }
        }
        #endregion

        #region 解密接口
        /// <summary>
        /// Decrypts Base64 enveloped data such as EncryptDatabyCert produces, using the private key
        /// of an encryption certificate the user selects. It returns "" on empty input, on a failed
        /// lookup or on any decryption error.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            //私钥解密,此处私钥特指与加密证书同结构同特征的私钥，并不特指加密时使用的密钥，（加密时使用加密证书加密，私钥加密为加密证书的私钥）
            string SKData;
            if (strData != "")
            {
                try
                {
                // The certificate is chosen again on every call, so the selection UI can appear
                // each time.
                KeyCert = getKeyCert();
                if (KeyCert == null)
                {
                    return "";
                }
                //解密
                object Certificates;
                Certificates = KeyCert;
                //解密前必须先设置EnvelopedData的接受者
                object Recipients;
                // Uses the shared EnvelopedData from CAInit, so CAInit must have run. Otherwise
                // this line throws and the method returns "".
                Recipients = EnvelopedData.GetType().InvokeMember("Recipients", BindingFlags.GetProperty, null, EnvelopedData, new object[] { });
                Recipients.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, Recipients, new object[] { Certificates });
                    EnvelopedData.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData });
                    //数据类型是一个比特流对象
                    SKData = EnvelopedData.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, EnvelopedData, null).ToString();

                }
                catch (Exception exce)
                {
                    // This failure is logged through WriteLog at error level rather than ShowLog.
                    WriteLog(LogLevel.Error, "SNCA数据解密异常：" + exce.Message + Environment.NewLine + "SNCA错误堆栈为：" + exce.StackTrace);
                    SKData = "";
                }
            }
            else
            {
                // Empty input is rejected before any store access or dialog.
                ShowLog("加密密文不能为空！");
                return "";
            }
            return SKData;
        }
        #endregion

        #region 加密解密帮助类
        //过滤证书
        private CAPICOM.ICertificate2 FilterCertificates(CAPICOM_KEY_USAGE uSel)
        {
            // Uses the typed CAPICOM interop with its own Store object, independent of MyStore and
            // CAInit.
            CAPICOM.ICertificate2 selCert = null;
            try
            {
                CAPICOM.Store myStore;
                myStore = new CAPICOM.Store();

                myStore.Open(CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, "MY", CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);
                // Filters by the requested key usage, by validity at DateTime.Now and by the fixed
                // issuer name. Each Find passes true to keep only valid certificates. Select then
                // shows a titled, multi-select dialog, and [1] takes the first chosen certificate.
                selCert = (CAPICOM.ICertificate2)myStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, uSel, true).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID, DateTime.Now, true).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, "ShaanxiCA", true).Select("请选择用户证书", "选择您想使用的证书", true)[1];
            }
            catch (Exception)
            {
                // Any exception from opening, filtering or selecting ends here, so the caller
                // receives null instead of an exception.
                ShowLog("we were unable to open your certificate stores, aborting");
                return null;
            }
            return selCert;
        }

        //加密证书字节流
        public CAPICOM.ICertificate2 B64CerToCertificate(string sB64Cer)
        {
            // The Certificate object is created before the empty check. An empty string and a
            // failed Import both return null, so callers cannot tell the two cases apart.
            CAPICOM.ICertificate2 iCert = null;
            iCert = new CAPICOM.CertificateClass();
            if (sB64Cer == "")
            {
                return null;
            }
            try
            {
                iCert.Import(sB64Cer);
            }
            catch (Exception)
            {
                return null;
            }
            return iCert;
        }

        //加密认证数据
        private string EncryptDatabyCert(string secretkey, CAPICOM.ICertificate2 selectedCert)
        {
            // A new EnvelopedData per call keeps recipients from earlier calls out of the message.
            // Only Encrypt is inside the try, so failures while setting Content or adding the
            // recipient propagate to GetEncryptSK's catch.
            CAPICOM.EnvelopedData envdata = new CAPICOM.EnvelopedData();
            envdata.Content = secretkey;
            envdata.Recipients.Add(selectedCert);
            string result = "";
            try
            {
                // Base64 output is the form that GetDecryptSK and the client Decrypt function
                // accept.
                result = envdata.Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch (Exception)
            {
                ShowLog("数字证书加密失败:");
                return "";
            }
            return result;
        }
        #endregion
        #endregion

        #region 客户端JS代码
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Returns an empty builder, so no script is contributed through this member.
            return sb;
        }

        public override StringBuilder EpClientJS()
        {
            // Builds one script that declares CAPICOM constants, helper functions and EpCaObj
            // prototype methods. It must load after the code that defines EpCaObj, $$ and ThrowEx,
            // and the literal '[PID]' prefixes in element ids are emitted unchanged.
            StringBuilder sb = new StringBuilder();

            /***证书JS方法定义***/

            sb.AppendLine("var CAPICOM_CURRENT_USER_STORE = 2;");
            // These values are the same CAPICOM enumeration numbers that the server-side methods
            // pass through InvokeMember.
            sb.AppendLine("var CAPICOM_ENCODE_BASE64 = 0;");
            sb.AppendLine("var CAPICOM_INFO_SUBJECT_SIMPLE_NAME = 0;");
            sb.AppendLine("var CAPICOM_CERTIFICATE_FIND_ISSUER_NAME = 2;");
            sb.AppendLine("var CAPICOM_STORE_OPEN_READ_ONLY = 0;");
            sb.AppendLine("var CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME = 0;");
            sb.AppendLine("var CAPICOM_E_CANCELLED = -2138568446;");
            sb.AppendLine("var CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE = 1;");
            sb.AppendLine("var CAPICOM_CERTIFICATE_FIND_TIME_VALID = 9;");
            sb.AppendLine("var CAPICOM_CERTIFICATE_FIND_SHA1_HASH = 0;");
            sb.AppendLine("var CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY = 6;");
            sb.AppendLine("var CERT_KEY_SPEC_PROP_ID = 6;");
            sb.AppendLine("var CAPICOM_CERTIFICATE_FIND_KEY_USAGE = 12;");
            sb.AppendLine("var CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE = 0x00000080;");//签名证书
            sb.AppendLine("var CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE = 16;");//加密证书
            sb.AppendLine("var CAPICOM_HASH_ALGORITHM_SHA1 = 0; ");
            // Page-level globals that play the role of the Thumbprint, DigitalCert and KeyCert
            // fields for the client methods.
            sb.AppendLine("var Thumbprint; ");
            sb.AppendLine("var DigitalCert;");
            sb.AppendLine("var KeyCert;");

            sb.AppendLine("function InitszThumbprint() {");
            sb.AppendLine("var szStore = 'my';");
            // Because var MyStore is hoisted to function scope, MyStore is undefined at this
            // typeof test on every call, so a new Store is created each time.
            sb.AppendLine("if (typeof (MyStore) != 'object') {");
            sb.AppendLine("var MyStore = new ActiveXObject('CAPICOM.Store'); }");
            sb.AppendLine("try {");
            sb.AppendLine("MyStore.Open(CAPICOM_CURRENT_USER_STORE, szStore, CAPICOM_STORE_OPEN_READ_ONLY);");
            sb.AppendLine("}catch (e) {");
            // A user cancellation is silent. Other open errors alert, and execution continues to
            // the lookup.
            sb.AppendLine("if (e.number != CAPICOM_E_CANCELLED) {");
            sb.AppendLine("alert('选择的证书有问题，请确认USBkey是否正确插入!');}}");
            sb.AppendLine("var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE).Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID).Find(CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY, CERT_KEY_SPEC_PROP_ID).find(CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, 'ShaanxiCA'); ");
            sb.AppendLine("Thumbprint = Certificates.Item(1).Thumbprint;");
            sb.AppendLine("return Thumbprint;}");

            sb.AppendLine("function getDigitalCert() {  ");
            // Looks up the certificate by the cached Thumbprint. On a failed store open it returns
            // false instead of a certificate.
            sb.AppendLine("if(Thumbprint==null) Thumbprint = InitszThumbprint();var szThumbprint = InitszThumbprint();");
            sb.AppendLine("var MyStore = new ActiveXObject('CAPICOM.Store');");
            sb.AppendLine("try {");
            sb.AppendLine("MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);");
            sb.AppendLine("}catch (e) {");
            sb.AppendLine("if (e.number != CAPICOM_E_CANCELLED) {");
            sb.AppendLine("alert('选择证书有问题，请确认USBkey正确插入!');return false;}}");
            sb.AppendLine("var FilteredCertificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_SHA1_HASH, Thumbprint);");
            sb.AppendLine("DigitalCert = FilteredCertificates.Item(1);");
            sb.AppendLine("return DigitalCert;}");


            // Selects an encryption certificate through CAPICOM's dialog. Encrypt and Decrypt call
            // it on every use rather than reading the KeyCert cache.
            sb.AppendLine("function getKeyCert() {");
            sb.AppendLine("var szThumbprint = InitszThumbprint();");
            sb.AppendLine("var MyStore = new ActiveXObject('CAPICOM.Store');");
            sb.AppendLine("try {");
            sb.AppendLine("MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);");
            sb.AppendLine("}catch (e) {");
            sb.AppendLine("if (e.number != CAPICOM_E_CANCELLED) {");
            sb.AppendLine("alert('选择证书有问题，请确认USBkey正确插入!');return false;}}");
            sb.AppendLine("var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE).Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID).Find(CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY, CERT_KEY_SPEC_PROP_ID).find(CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, 'ShaanxiCA');");
            sb.AppendLine("var SelectedCertificate = Certificates.Select();");
            sb.AppendLine("KeyCert = SelectedCertificate.Item(1);");
            sb.AppendLine("return KeyCert; }");

            // Hashes OrgData with SHA1 and returns HashedData.Value. On failure it alerts and
            // returns false.
            sb.AppendLine("function GetHash(OrgData) {");
            sb.AppendLine("try {");
            sb.AppendLine("var HashedData = new ActiveXObject('CAPICOM.HashedData');");
            sb.AppendLine("var SourceData = OrgData;");
            sb.AppendLine("HashedData.Algorithm = CAPICOM_HASH_ALGORITHM_SHA1;");
            sb.AppendLine("HashedData.Hash(OrgData);");
            sb.AppendLine("return HashedData.Value;");
            sb.AppendLine("} catch (e) {");
            sb.AppendLine("alert('获取hash失败：' + e.description);");
            sb.AppendLine("return false;");
            sb.AppendLine("}} ");
            //证书初始化
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {");
            sb.AppendLine(" try{");
            sb.AppendLine(" DigitalCert = null; ");
            sb.AppendLine(" KeyCert = null;");
            sb.AppendLine("return true; }");
            sb.AppendLine("catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //客户端 获取签名证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() {");
            // Besides returning the serial number, the method writes it into the '[PID]SN' field
            // so it is posted with the page. The following methods follow the same pattern for
            // their own fields.
            sb.AppendLine("if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.SerialNumber;");
            sb.AppendLine("$$('[PID]SN').value=rtn;return rtn; }");
            //客户端获取签名证书CN
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() {");
            sb.AppendLine("if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.GetInfo(CAPICOM_INFO_SUBJECT_SIMPLE_NAME);");
            sb.AppendLine("$$('[PID]CN').value=rtn; return rtn; }");
            //客户端获取签名证书公钥
            sb.AppendLine("EpCaObj.prototype.SignCert = function() { ");
            sb.AppendLine("if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert;");
            sb.AppendLine("var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64); ");
            sb.AppendLine("$$('[PID]PublicKey').value=rtn; return rtn;}");
            //客户端获取加密证书公钥
            sb.AppendLine("EpCaObj.prototype.EncCert =function() { ");
            sb.AppendLine("if(KeyCert==null) KeyCert=getKeyCert(); var Certificates = KeyCert;");
            sb.AppendLine("var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64);");
            sb.AppendLine("$$('[PID]EPublicKey').value=rtn; return rtn; }");
            //客户端读取设备唯一标识符
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {");
            // Reads the device identifier from the DJAx object that EpClientObj emits.
            sb.AppendLine("try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');");
            sb.AppendLine("$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //客户端获取客户端密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {var szResult = '';var isResult = true;if(KeyCert==null) KeyCert=getKeyCert();var Certificates = KeyCert;if (Certificates.Extensions() == null) {alert('获取使用者密钥标识符失败！');} else {for (var i = 1; i <= Certificates.Extensions().Count; i++) {if (Certificates.Extensions(i).OID.FriendlyName == '使用者密钥标识符') {szTmp = Certificates.Extensions(i).EncodedData.Format(isResult);for (var j = 0; j <= szTmp.length; j++) {szResult = szResult + szTmp.substr(j, 1);}}} var rtn = szResult.replace(/[ ]/g, '').replace('\\r', '').replace('\\n', ''); $$('[PID]CK').value=rtn;return rtn;}}");
            //客户端获取签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {");
            // Requests predefined seal image 0 as GIF. ReadQianZhangInfo below passes a
            // caller-chosen index instead.
            sb.AppendLine("try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');");
            sb.AppendLine("$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //客户端获取证书有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {");
            sb.AppendLine("try{ var Certificates = getDigitalCert();");
            // getMonth is zero-based, hence the +1. Parts are not zero-padded, so month 3 appears
            // as '3', not '03'.
            sb.AppendLine("var d= new Date(Certificates.ValidToDate); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();");
            sb.AppendLine("$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //客户端根据需要选择签章,客户端读取指定签名图章
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {");
            sb.AppendLine("try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //签名
            sb.AppendLine("EpCaObj.prototype.SignData = function(OrgData) {");
            sb.AppendLine("try {");
            sb.AppendLine(" $$('[PID]OrgData').value=OrgData; ");
            sb.AppendLine("var SignedData = new ActiveXObject('CAPICOM.SignedData');");
            sb.AppendLine("var Signer = new ActiveXObject('CAPICOM.Signer');");
            sb.AppendLine("var TimeAttribute = new ActiveXObject('CAPICOM.Attribute');");
            // The signature here covers GetHash(OrgData) rather than OrgData itself, unlike the
            // server SignData. A verifier must therefore supply that hash text as the original
            // content.
            sb.AppendLine("SignedData.Content = GetHash(OrgData);");
            sb.AppendLine("if (DigitalCert == null) DigitalCert = getDigitalCert();");
            sb.AppendLine("Signer.Certificate = DigitalCert;");
            sb.AppendLine("var Today = new Date();");
            sb.AppendLine("TimeAttribute.Name = CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME;");
            // getVarDate converts the JavaScript Date into the COM date type the attribute
            // expects, keeping the full time of day.
            sb.AppendLine("TimeAttribute.Value = Today.getVarDate();");
            sb.AppendLine("Today = null;");
            sb.AppendLine("Signer.AuthenticatedAttributes.Add(TimeAttribute);");
            sb.AppendLine("var rtn = SignedData.Sign(Signer, false, CAPICOM_ENCODE_BASE64); $$('[PID]DS').value=rtn; return rtn;");
            // One specific error number returns false without an alert; every other error alerts
            // first.
            sb.AppendLine("}catch (e) {if (e.number != -2146893792) {");
            sb.AppendLine("alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}");
            sb.AppendLine("return false;}");
            sb.AppendLine("}");
            //验签
            sb.AppendLine("EpCaObj.prototype.VerifyData =  function(OrgData, SingCerInfo, SinInfo) {");
            sb.AppendLine("var SignedData = new ActiveXObject('CAPICOM.SignedData');");
            // Attached verification with the signature-and-certificate flag mirrors the server
            // DataVerify.
            sb.AppendLine("try { SignedData.Content = OrgData; SignedData.Verify(SinInfo, false, CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE); ");
            // Removes CR, LF, spaces and PEM markers from both sides, so line-wrapped PEM input
            // still matches the Base64 export. A different certificate returns false.
            sb.AppendLine("if (SignedData.Signers.Item(1).Certificate.Export(CAPICOM_ENCODE_BASE64).replace(/[\\r\\n ]/g, '') != String(SingCerInfo).replace(/-----(BEGIN|END) CERTIFICATE-----|[\\r\\n ]/g, '')) return false;");
            sb.AppendLine("}catch (e) {alert('数字签名验证失败！' + e.description);return false;}return true; }");
            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {");
            // Empty input alerts and returns undefined instead of a string.
            sb.AppendLine("if (OrgData != '') {");
            sb.AppendLine("  KeyCert = getKeyCert();var Certificates = KeyCert;");
            sb.AppendLine("var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');");
            sb.AppendLine("try {");
            sb.AppendLine("EnvelopedData.Recipients.Add(Certificates);");
            sb.AppendLine("EnvelopedData.Content = OrgData;");
            sb.AppendLine("var szEnvelopedData = EnvelopedData.Encrypt(CAPICOM_ENCODE_BASE64);");
            sb.AppendLine("} catch (e) {");
            sb.AppendLine("if (e.number != -2146893792) {");
            sb.AppendLine("alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);");
            sb.AppendLine("}return '';");
            sb.AppendLine("}");
            sb.AppendLine("return szEnvelopedData;"); 
            sb.AppendLine("MyStore = null;");
            sb.AppendLine("FilteredCertificates = null; ");
            sb.AppendLine("} else {");
            sb.AppendLine("alert('加密明文不能为空！');}}");
            //解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {");
            // Empty ciphertext alerts. Otherwise the certificate is selected and added as
            // recipient before decryption.
            sb.AppendLine("if(JiaMiData!=''){ KeyCert=getKeyCert();var Certificates=KeyCert;");
            sb.AppendLine("var EnvelopedData=new ActiveXObject('CAPICOM.EnvelopedData');");
            sb.AppendLine("EnvelopedData.Recipients.Add(Certificates);");
            sb.AppendLine("try{");
            sb.AppendLine("EnvelopedData.Decrypt(JiaMiData);");
            sb.AppendLine("var szEnvelopedData=EnvelopedData.Content");
            sb.AppendLine("}catch(e){");
            sb.AppendLine("if(e.number!=-2146893792){");
            sb.AppendLine("alert('请确认USBkey是否正确插入或者IE安全设置是否正确。'+e.description)}");
            // After the optional alert, the failure is rethrown as an Error so callers can catch
            // it.
            sb.AppendLine("throw(new Error(-1,e.description))}return szEnvelopedData; ");
            sb.AppendLine("MyStore = null;");
            sb.AppendLine("FilteredCertificates = null; ");
            sb.AppendLine("}else{alert('加密密文不能为空！')}}");
            //获取证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { ");
            // Returns the same literal as the server GetCertDN.
            sb.AppendLine("try{ return 'CN = ShaanxiCA O = ShaanxiDigitalCertificateAuthority L = XIAN S = SHAANXI C = CN'}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //密码缓存
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {");
            // Forwards pwd to the page element with id 'iWebOA' and returns its result.
            sb.AppendLine(" try{ return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// Emits two zero-size ActiveX object tags. The element with id DJAx serves DeviceNum,
        /// QianZhangInfo and ReadQianZhangInfo in the client script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            //客户端插件
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:A996E48C-D3DC-4244-89F7-AFA33EC60679' width='0' height='0' id='oCAPICOM'></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return sb;
        }
        #endregion

        #region 证书信息
        //获取签章客户端控件名称
        public override string EpClientAxdName()
        {
            return "";
        }

        //获取证书类型
        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion

        #region 检测用户PIN码是否正确
        /// <summary>
        /// 检测用户PIN码是否正确
        /// </summary>
        /// <param name="strPwd">用户PIN码</param>
        /// <returns>如果正确，返回2</returns>
        public override int CheckUserPin(String strPwd)

        {
            // Returns 2, the documented value for a correct PIN, for every strPwd. The PIN is not
            // passed to any device here; the client CheckPin is where a check reaches the key.
            return 2;
        }
        #endregion

        #region 获取证书类型
        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns>签名证书</returns>
        public override int GetCerType()
        {
            // Returns the constant 1 for every call.
            return 1;
        }
        #endregion

    }
}
