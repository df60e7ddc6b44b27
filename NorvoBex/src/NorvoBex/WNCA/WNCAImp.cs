/*
 * Reads certificates from the current user's Windows certificate store through CAPICOM COM
 * objects, and uses them to sign, verify, envelope-encrypt and decrypt data; it also emits the
 * browser-side JavaScript and object tags that do the same work in the client. CAInit creates the
 * COM instances once, and later methods drive them late-bound through InvokeMember, except the
 * encryption helpers, which use the typed CAPICOM interop. The signing certificate is found
 * through its thumbprint and cached in the Thumbprint and DigitalCert fields, and several getters
 * and SignData share that cache. The encryption certificate is chosen again on every call through
 * a selection dialog. Most failures are logged and turned into "", "0" or "1" results rather than
 * thrown.
 */
namespace NorvoBex.WNCA
{
    using NorvoBex.SNNCAService;
    using CAPICOM;
    using System;
    using System.Reflection;
    using System.Text;

    internal class WNCAImp : CommonCA
    {
        /// <summary>
        /// Returned as the same array instance by GetProgID, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "CAPICOM.Settings.1" };

        #region com属性，主要用来减少反射时间
        /// <summary>
        /// Late-bound store created in CAInit. InitszThumbprint, getDigitalCert and getKeyCert each
        /// reopen it before reading Certificates. FilterCertificates declares its own typed local
        /// of the same name, which hides this field there.
        /// </summary>
        private object MyStore = null;

        /// <summary>
        /// Set by the first successful InitszThumbprint and then used as the SHA1-hash search key
        /// in getDigitalCert. CAClose does not clear it, so a later CAInit goes on using the same
        /// thumbprint.
        /// </summary>
        private object Thumbprint = null;

        /// <summary>
        /// Signing-certificate cache. GetCertSN, GetCertUnitName, GetCertConext and SignData look
        /// it up only while it is null, while GetCertValidDate replaces it on every call through
        /// getDigitalCert.
        /// </summary>
        private object DigitalCert = null;

        /// <summary>
        /// Shared by SignData and DataVerify, which each set Content before use. Calls on one
        /// instance therefore must not interleave.
        /// </summary>
        private object SignedData = null;

        /// <summary>
        /// Reused by every SignData call. Its authenticated attributes are cleared before each
        /// signature so that signing-time entries do not pile up.
        /// </summary>
        private object Signer = null;

        private object TimeAttribute = null;

        /// <summary>
        /// Overwritten by each GetCertEncrypt and GetDecryptSK call; it is never checked as a
        /// cache.
        /// </summary>
        private object KeyCert = null;

        private object EnvelopedData = null;

        private object CertificateClass = null;
        #endregion



        public override int CAType()
        {
 	        return 77;
        }

        public override string[] GetProgID()
        {
 	        return ProgIDS;
        }

        /// <summary>
        /// Creates six COM instances from fixed CLSIDs and stores them in the fields that the other
        /// methods use, so it must run before any signing, verifying, decrypting or late-bound
        /// store work. It returns 1 on success and 0 after logging if any creation throws. The
        /// CAType argument is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID returns a type object even for a CLSID that is not registered,
                // so a missing component surfaces at CreateInstance and lands in the catch.
                Type theType = Type.GetTypeFromCLSID(new Guid("91D221C4-0CD4-461C-A728-01D509321556"));
                MyStore = Activator.CreateInstance(theType);

                Type theType1 = Type.GetTypeFromCLSID(new Guid("94AFFFCC-6C05-4814-B123-A941105AA77F"));
                SignedData = Activator.CreateInstance(theType1);
                Type theType2 = Type.GetTypeFromCLSID(new Guid("60A9863A-11FD-4080-850E-A8E184FC3A3C"));
                Signer = Activator.CreateInstance(theType2);
                Type theType3 = Type.GetTypeFromCLSID(new Guid("54BA1E8F-818D-407F-949D-BAE1692C5C18"));
                TimeAttribute = Activator.CreateInstance(theType3);
                Type theType4 = Type.GetTypeFromCLSID(new Guid("F3A12E08-EDE9-4160-8B51-334D982A9AD0"));
                EnvelopedData = Activator.CreateInstance(theType4);
                Type theType5 = Type.GetTypeFromCLSID(new Guid("9171C115-7DD9-46BA-B1E5-0ED50AFFC1B8"));
                CertificateClass = Activator.CreateInstance(theType5);
                // Instances are created in order, so when a later creation throws, the fields
                // assigned before it keep their new instances and the rest keep their previous
                // values.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references; each COM object is released when its runtime wrapper is
        /// collected. Thumbprint, DigitalCert and KeyCert keep their values, so GetCertSN can still
        /// answer from a cached certificate, while SignData and DataVerify then fail inside their
        /// try blocks and return their failure values.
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

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// Finds the signing certificate and caches its thumbprint. The store is opened with
        /// location 2, name "my" and mode 0, which the script constants in EpClientJS name as
        /// current-user and read-only. The collection is then narrowed by four successive Find
        /// calls, and item 1 is taken. A failed Open only shows a message, and the later calls on
        /// the store then throw to the public caller's catch. An empty result makes Item(1) throw
        /// the same way.
        /// </summary>
        private object InitszThumbprint()
        {
            try
            {
                MyStore.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, MyStore, new object[] { 2, "my", 0 });
            }
            catch (Exception)
            {
                ShowLog("选择的证书有问题，请确认USBkey是否正确插入!");
            }
            object Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            // Find type 12 filters by key usage, and 128 is 0x80, the digital-signature usage in
            // the script constants.
            object FilteredCertificates = Certificates.GetType().InvokeMember("Find" , BindingFlags.InvokeMethod , null , Certificates , new object[] {12 , 128 });
            // Type 9 is the time-valid filter in the script constants.
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 9 });
            // Type 6 with value 6 filters on the extended property that the script calls
            // CERT_KEY_SPEC_PROP_ID.
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 6, 6 });
            // Type 2 keeps certificates whose issuer name matches the fixed string.
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 2, "ShaanxiCA" });
            // CAPICOM collections are 1-based, so index 1 is the first certificate that passed
            // every filter.
            object ICertificate = FilteredCertificates.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, FilteredCertificates, new object[] { 1 });
            Thumbprint = ICertificate.GetType().InvokeMember("Thumbprint", BindingFlags.GetProperty, null, ICertificate, null);
            return Thumbprint;
        }
        /// <summary>
        /// Resolves the cached thumbprint to a certificate object, calling InitszThumbprint first
        /// when no thumbprint is held yet; exceptions from that call propagate to the caller. It
        /// also assigns the DigitalCert field as a side effect. It returns null only when reopening
        /// the store throws, and callers treat null as "no certificate" and return "".
        /// </summary>
        private object getDigitalCert()
        {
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
                return null;
            }
            object Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            // Find type 0 is the SHA1-hash search in the script constants, so this keeps only the
            // certificate whose thumbprint was cached.
            object FilteredCertificates = Certificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, Certificates, new object[] { 0, Thumbprint });
            DigitalCert = FilteredCertificates.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, FilteredCertificates, new object[] { 1 });
            return DigitalCert;
        }

        /// <summary>
        /// Builds the encryption-certificate set with the same filter chain as InitszThumbprint,
        /// except that key usage 16, data encipherment in the script constants, replaces the
        /// signing usage. It then calls Select, which shows the user a picker, and returns the
        /// first certificate picked. Nothing is cached here, so every caller gets a fresh dialog.
        /// An empty selection makes Item(1) throw to the caller.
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
            object Certificates = MyStore.GetType().InvokeMember("Certificates", BindingFlags.GetProperty, null, MyStore, null);
            object FilteredCertificates = Certificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, Certificates, new object[] { 12, 16});
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 9 });
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 6, 6 });
            FilteredCertificates = FilteredCertificates.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { 2, "ShaanxiCA" });

            object SelectedCertificate = FilteredCertificates.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, FilteredCertificates, new object[] { });
            return SelectedCertificate.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, SelectedCertificate, new object[] { 1 });
        }

        /// <summary>
        /// Uses the cached signing certificate, loading it on first use. The result is "" when the
        /// certificate cannot be loaded or when any call throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();//获取数字证书对象
                    if (DigitalCert == null)
                        return "";
                }
                return DigitalCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, DigitalCert, null).ToString();//获取证书的序列号
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();//获取数字证书对象
                    if (DigitalCert == null)
                        return "";
                }
                // GetInfo with 0 asks for the subject simple name, matching
                // CAPICOM_INFO_SUBJECT_SIMPLE_NAME = 0 in the script constants.
                return DigitalCert.GetType().InvokeMember("GetInfo", BindingFlags.InvokeMethod, null, DigitalCert, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always performs a fresh lookup instead of reading the cache. If getDigitalCert returns
        /// null, the GetType call on it throws, and the catch returns "". ValidToDate arrives as a
        /// DateTime, so ToString formats it with the current culture.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object Certificates = getDigitalCert();
                return Certificates.GetType().InvokeMember("ValidToDate", BindingFlags.GetProperty, null, Certificates, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the same fixed issuer string that the script's Bfjg returns, whatever WhichDN
        /// holds.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = " + "ShaanxiCA" + " " + "O = " + "ShaanxiDigitalCertificateAuthority" + " " + "L = " + "XIAN" + " " + "S = " + "SHAANXI" + " " + "C = " + "CN";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();//获取数字证书对象
                    if (DigitalCert == null)
                        return "";
                }
                //获取证书公钥
                object iCer = DigitalCert;
                // Export with 0 gives the base64 encoding of the whole certificate, the same form
                // that DataVerify compares against its strCer argument.
                return iCer.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, iCer, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces a base64 CMS signature over strData with the cached signing certificate and one
        /// authenticated signing-time attribute. Content is set before the certificate lookup, so a
        /// lookup that returns null leaves the shared SignedData holding this text while the method
        /// returns "". nDigest is not read. On any exception the input text is logged and "" is
        /// returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                SignedData.GetType().InvokeMember("Content", BindingFlags.SetProperty, null, SignedData, new object[] { strData });
                if (DigitalCert == null)
                {
                    DigitalCert = getDigitalCert();//获取数字证书对象
                    if (DigitalCert == null)
                        return "";
                }
                Signer.GetType().InvokeMember("Certificate", BindingFlags.SetProperty, null, Signer, new object[] { DigitalCert });
                // Name 0 is the signing-time attribute in the script constants.
                TimeAttribute.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, TimeAttribute, new object[] { 0 });
                // Only the date part is kept, so a signature made at 15:42 carries midnight of
                // that day as its signing time.
                TimeAttribute.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, TimeAttribute, new object[] { DateTime.Now.Date });
                object AuthenticatedAttributes = Signer.GetType().InvokeMember("AuthenticatedAttributes", BindingFlags.GetProperty, null, Signer, null);
                // The Signer instance is reused across calls, so without Clear each call would add
                // another time attribute to the earlier ones.
                AuthenticatedAttributes.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, AuthenticatedAttributes, null);
                AuthenticatedAttributes.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, AuthenticatedAttributes, new object[] { TimeAttribute });
                // false asks for an attached signature that embeds the content, and 0 selects
                // base64 output.
                return SignedData.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, SignedData, new object[] { Signer, false, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA签名异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" only when three checks pass: the signature verifies, the content embedded in
        /// it equals strOrgData, and the signer's exported certificate matches strCer after both go
        /// through NormalizeCer. Any mismatch or exception gives "0". nDigest, strAddress, intPort
        /// and intSerVerify are not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                SignedData.GetType().InvokeMember("Content", BindingFlags.SetProperty, null, SignedData, new object[] { strOrgData });//原文
                // false means the signature is attached, and 1 selects signature-and-certificate
                // verification in the script constants. For an attached signature, Verify replaces
                // Content with the embedded data, which is why the comparison below reads Content
                // back.
                SignedData.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, SignedData, new object[] { StrDs, false, 1 });
                object verifiedContent = SignedData.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, SignedData, null);
                // A signature over "abc" checked against strOrgData "abd" passes Verify, but fails
                // here and returns "0".
                if (verifiedContent == null || verifiedContent.ToString() != strOrgData)
                    return "0";
                object Signers = SignedData.GetType().InvokeMember("Signers", BindingFlags.GetProperty, null, SignedData, null);
                object SignerOne = Signers.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, Signers, new object[] { 1 });
                object SignerCert = SignerOne.GetType().InvokeMember("Certificate", BindingFlags.GetProperty, null, SignerOne, null);
                // Checks that the signature was made by the certificate the caller claims, not
                // just by any certificate that verifies.
                if (NormalizeCer(SignerCert.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, SignerCert, new object[] { 0 }).ToString()) != NormalizeCer(strCer))
                    return "0";
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA验签异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Checks a signature through a web-service client, whose URL is replaced by the
        /// SNCAVerifyURL app setting when that setting is non-empty. It returns "0" when the
        /// service reports the signature valid, and "1" when it reports it invalid, when Ds is
        /// empty, or when any step throws. DataVerify, by contrast, uses "1" for a valid signature.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            #region 服务器验签
            try
            {
                if (SignedData == null)
                {
                    Type theType = Type.GetTypeFromCLSID(new Guid("94AFFFCC-6C05-4814-B123-A941105AA77F"));
                    SignedData = Activator.CreateInstance(theType);
                }

                CertificateAuthorityServices certificateAuthorityServices = new CertificateAuthorityServices();
                string SNCAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["SNCAVerifyURL"];
                if (!string.IsNullOrEmpty(SNCAVerifyURL))
                {
                    certificateAuthorityServices.Url = SNCAVerifyURL;
                }
                if (Ds != "")
                {
                    bool isValid = false;
                    bool isTimeOut = false;

                    certificateAuthorityServices.checkSNCAPKCS7Certificate(Ds, out isValid, out isTimeOut);
                    if (isValid)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
            #endregion

        }
        /// <summary>
        /// Calls getKeyCert on every call, so each call shows the selection dialog. It returns the
        /// chosen certificate as base64, or "" when no certificate is obtained or an error occurs.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                KeyCert = getKeyCert();//获取数字证书对象
                if (KeyCert == null)
                    return "";
                object iCer = KeyCert;
                return iCer.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, iCer, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient certificate in one of two ways. When strCertPath names an existing
        /// file, the file is read as PEM text. Otherwise the user picks an encryption certificate
        /// from the store. File.Exists is false for a null or empty path, so those paths take the
        /// store branch. Only the store branch rejects empty strData.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tWNCA使用软证书加密");
                // Removes the PEM markers and then every line break, leaving the bare base64 body
                // that Import expects. "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB".
                string szRecipientCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                szRecipientCert = szRecipientCert.Replace("\r", "");
                szRecipientCert = szRecipientCert.Replace("\n", "");
                try
                {
                    ICertificate2 Certificate = null;
                    Certificate = B64CerToCertificate(szRecipientCert);
                    return EncryptDatabyCert(strData, Certificate);

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "WNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tWNCA使用CA锁加密");
                try
                {
                    if (strData != "")
                    {
                        ICertificate2 FilteredCertificates = null;
                        // Filters by data-encipherment usage and shows the picker; a null result
                        // comes back when the store cannot be opened or the selection fails.
                        FilteredCertificates = FilterCertificates(CAPICOM_KEY_USAGE.CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);
                        return EncryptDatabyCert(strData, FilteredCertificates);
                    }
                    else
                    {
                        ShowLog("请输入需要加密的数据！");
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "WNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Picks the decryption certificate, which opens the dialog, and adds it as a recipient of
        /// the shared EnvelopedData. It then decrypts the base64 envelope and returns the recovered
        /// Content. Empty input shows a message and returns "", as does any exception.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (strData != "")
                {
                    KeyCert = getKeyCert();//获取数字证书对象
                    if (KeyCert == null)
                        return "";
                    object iCer = KeyCert;

                    object Recipients = EnvelopedData.GetType().InvokeMember("Recipients",BindingFlags.GetProperty,null,EnvelopedData,new object[]{});
                    Recipients.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, Recipients, new object[] { iCer });

                    EnvelopedData.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData });
                    return EnvelopedData.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, EnvelopedData, null).ToString();
                }
                else
                {
                    ShowLog("加密密文不能为空！");
                    return "";
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "WNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "WNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Typed variant of the store search. It opens the current-user "MY" store read-only and
        /// narrows it by the given key usage, by validity at the current time and by issuer name.
        /// The true third argument keeps only valid certificates at each step. The result is the
        /// first certificate the user picks in the multi-select dialog. Any failure, including an
        /// empty result, shows one message and returns null.
        /// </summary>
        private ICertificate2 FilterCertificates(CAPICOM_KEY_USAGE uSel)
        {
            ICertificate2 FilteredCertificates = null;
            try
            {
                Store MyStore = new Store();
                MyStore.Open(CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, "MY", CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);

                FilteredCertificates = (ICertificate2)((ICertificates2)((ICertificates2)((ICertificates2)((ICertificates2)MyStore.Certificates)
                .Find(CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, uSel, true))
                .Find(CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID, DateTime.Now, true))
                .Find(CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, "ShaanxiCA", true))
                .Select("请选择用户证书", "选择您想使用的证书", true)[1];
            }
            catch (Exception)
            {
                ShowLog("we were unable to open your certificate stores, aborting");
                return null;
            }
            return FilteredCertificates;
        }

        /// <summary>
        /// Returns null when the input is empty or when Import rejects it, so callers get null
        /// instead of an exception. The instance is created before the empty check.
        /// </summary>
        public ICertificate2 B64CerToCertificate(string sB64Cer)
        {
            ICertificate2 Certificate = null;
            Certificate = new CertificateClass();
            if (sB64Cer == "")
            {
                return null;
            }
            try
            {
                Certificate.Import(sB64Cer);
            }
            catch (Exception)
            {
                return null;
            }
            return Certificate;
        }

        /// <summary>
        /// Builds a new envelope on each call, encrypted for the one certificate, and returns it as
        /// base64. Only a failure in Encrypt is turned into ""; exceptions from setting Content or
        /// adding the recipient reach the caller, whose catch logs them.
        /// </summary>
        private string EncryptDatabyCert(string secretkey, CAPICOM.ICertificate2 selectedCert)
        {
            CAPICOM.EnvelopedData env = new EnvelopedData();
            env.Content = secretkey;
            env.Recipients.Add((ICertificate)selectedCert);
            string envelopString = "";
            try
            {
                envelopString = env.Encrypt(CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch (Exception)
            {
                ShowLog("数字证书加密失败:");
                return "";
            }
            return envelopString;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Emits the client script as text. It declares the numeric constants, then four helper
        /// functions, then methods attached to EpCaObj.prototype. Many of those methods also write
        /// their result into elements whose ids contain the literal "[PID]", which this method
        /// leaves as is. Its certificate filters mirror the C# lookups, so a change to one side's
        /// filter values needs the same change on the other.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();



            // These values name the bare numbers passed in the C# InvokeMember calls; keep both
            // sides equal when changing either. Thumbprint, DigitalCert and KeyCert become
            // page-level caches.
            sb.AppendLine("var CAPICOM_CURRENT_USER_STORE = 2;" +
                "var CAPICOM_ENCODE_BASE64 = 0;" +
                "var CAPICOM_INFO_SUBJECT_SIMPLE_NAME = 0;" +
                "var CAPICOM_CERTIFICATE_FIND_ISSUER_NAME = 2;" +
                "var CAPICOM_STORE_OPEN_READ_ONLY = 0;" +
                "var CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME = 0;" +
                "var CAPICOM_E_CANCELLED = -2138568446;" +
                "var CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE = 1;" +
                "var CAPICOM_CERTIFICATE_FIND_TIME_VALID = 9;" +
                "var CAPICOM_CERTIFICATE_FIND_SHA1_HASH = 0;" +
                "var CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY = 6;" +
                "var CERT_KEY_SPEC_PROP_ID = 6;" +
                "var CAPICOM_CERTIFICATE_FIND_KEY_USAGE = 12;" +
                "var CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE = 0x00000080;" +
                "var CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE = 16;" +
                "var CAPICOM_HASH_ALGORITHM_SHA1 = 0;" +
                " var Thumbprint; var DigitalCert;var KeyCert;");

                // Same filter chain as the C# InvokeMember version, but a cancelled open, detected
                // by CAPICOM_E_CANCELLED, produces no alert.
                sb.AppendLine(@"function InitszThumbprint() {" +
                    @"var szStore = 'my';" +
                    @"if (typeof (MyStore) != 'object') {" +
                    @"var MyStore = new ActiveXObject('CAPICOM.Store'); }" +
                    @"try {" +
                    @"MyStore.Open(CAPICOM_CURRENT_USER_STORE, szStore, CAPICOM_STORE_OPEN_READ_ONLY);" +
                    @"}" +
                    @"catch (e) {" +
                    @"if (e.number != CAPICOM_E_CANCELLED) {" +
                    @"alert('选择的证书有问题，请确认USBkey是否正确插入!');" +
                    @"}" +
                    @"}" +
                    @"var Certificates = MyStore.Certificates" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE)" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID)" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY, CERT_KEY_SPEC_PROP_ID)" +
                    @".find(CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, 'ShaanxiCA');" + 
                    @" Thumbprint = Certificates.Item(1).Thumbprint;" +
                    @"return Thumbprint;" +
                    @"}");
                // Uses the cached thumbprint for the hash search, although it also calls
                // InitszThumbprint once more for a local that is never read.
                sb.AppendLine(@"function getDigitalCert() {" +
                    @"  if(Thumbprint==null) Thumbprint = InitszThumbprint();" +
                    @"var szThumbprint = InitszThumbprint();var MyStore = new ActiveXObject('CAPICOM.Store');" +
                   @"try {" +
                    @"MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);" +
                    @"}" +
                    @"catch (e) {" +
                    @"if (e.number != CAPICOM_E_CANCELLED) {" +
                    @"alert('选择证书有问题，请确认USBkey正确插入!');return false;}" +
                    @"}" +
                    @"var FilteredCertificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_SHA1_HASH, Thumbprint);" +
                    @"DigitalCert = FilteredCertificates.Item(1);" +
                    @"return DigitalCert;" +
                    @"}");
                // Like the C# getKeyCert: data-encipherment usage, the picker, and the first
                // picked certificate.
                sb.AppendLine(@"function getKeyCert() {" +
                    @"var szThumbprint = InitszThumbprint();var MyStore = new ActiveXObject('CAPICOM.Store');" +
                    @"try {" +
                    @" MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);" +
                    @"}" +
                    @"catch (e) {" +
                    @"if (e.number != CAPICOM_E_CANCELLED) {" +
                    @"alert('选择证书有问题，请确认USBkey正确插入!');return false;}" +
                    @"}" +
                    @"var Certificates = MyStore.Certificates" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE)" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID)" +
                    @".Find(CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY, CERT_KEY_SPEC_PROP_ID)" +
                    @".find(CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, 'ShaanxiCA');" +
                    @"var SelectedCertificate = Certificates.Select();" +
                    @"KeyCert = SelectedCertificate.Item(1);" +
                    @"return KeyCert; }");

                // SHA1 hash of the data. The script's SignData signs this hash value rather than
                // the original text.
                sb.AppendLine(@"function GetHash(OrgData) {" +
                    @"try {" +
                    @"var HashedData = new ActiveXObject('CAPICOM.HashedData');" +
                    @"var SourceData = OrgData;" +
                    @"HashedData.Algorithm = CAPICOM_HASH_ALGORITHM_SHA1;" +
                    @"HashedData.Hash(OrgData);" +
                    @"return HashedData.Value;" +
                    @"}" +
                    @" catch (e) {" +
                    @"alert('获取hash失败：' + e.description);" +
                    @"return false;" +
                    @"}" +
                    @"} ");
                // Clears the page-level certificate caches so that the next method call looks them
                // up again.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ DigitalCert = null; KeyCert = null; return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.GetInfo(CAPICOM_INFO_SUBJECT_SIMPLE_NAME);$$('[PID]CN').value=rtn; return rtn; }");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { if(DigitalCert==null) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64); $$('[PID]PublicKey').value=rtn; return rtn;}");
                sb.AppendLine("EpCaObj.prototype.EncCert =function() { if(KeyCert==null) KeyCert=getKeyCert(); var Certificates = KeyCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64);$$('[PID]EPublicKey').value=rtn; return rtn; }");
                // Reads the device serial through the getSN object tag. When the serial is empty
                // it branches on GetLastError, with a separate alert for each of two specific
                // codes and a generic alert for any other non-zero code.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var sn = $$('getSN').GetUsbKeySN(); if (sn == '') { var err =  $$('getSN').GetLastError(); if (err == 0x80001001) { alert('插入了多支key，请同时只插入1支key进行操作'); return ''; } else if (err == 0x000000E0) { alert('没有插入key，请插入1支key进行操作'); return ''; } else if (err != 0) { alert('获取设备SN失败，错误码:' + err); return''; }} var rtn = sn; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Scans the certificate extensions by OID friendly name and concatenates the
                // formatted data of each match. It then removes every space, but only the first
                // carriage return and the first line feed, since the string forms of replace act
                // once.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {var szResult = '';var isResult = true;if(KeyCert==null) KeyCert=getKeyCert();var Certificates = KeyCert;if (Certificates.Extensions() == null) {alert('qq！');} else {for (var i = 1; i <= Certificates.Extensions().Count; i++) {if (Certificates.Extensions(i).OID.FriendlyName == '使用者密钥标识符') {szTmp = Certificates.Extensions(i).EncodedData.Format(isResult);for (var j = 0; j <= szTmp.length; j++) {szResult = szResult + szTmp.substr(j, 1);}}} var rtn = szResult.replace(/[ ]/g, '').replace('\\r', '').replace('\\n', ''); $$('[PID]CK').value=rtn;return rtn;}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Builds the text from the Date parts without zero padding, so single-digit
                // months, days, hours, minutes and seconds appear as one digit.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{ var Certificates = getDigitalCert();var d= new Date(Certificates.ValidToDate); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Signs the SHA1 hash from GetHash, not OrgData itself, with a signing-time
                // attribute and base64 output. It stores the result in the DS element. One
                // specific error number is kept silent, and the method returns false.
                sb.AppendLine("EpCaObj.prototype.SignData = function(OrgData) {try { $$('[PID]OrgData').value=OrgData; var SignedData = new ActiveXObject('CAPICOM.SignedData');var Signer = new ActiveXObject('CAPICOM.Signer');var TimeAttribute = new ActiveXObject('CAPICOM.Attribute');SignedData.Content = GetHash(OrgData);if (DigitalCert == null) DigitalCert = getDigitalCert();Signer.Certificate = DigitalCert;var Today = new Date();TimeAttribute.Name = CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME;TimeAttribute.Value = Today.getVarDate();Today = null;Signer.AuthenticatedAttributes.Add(TimeAttribute);var rtn = SignedData.Sign(Signer, false, CAPICOM_ENCODE_BASE64); $$('[PID]DS').value=rtn; return rtn;}catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return false;} }");
                // Removes whitespace from the signer's exported certificate, and removes PEM
                // markers and whitespace from the supplied one, before comparing them. A mismatch
                // or a verification error returns false.
                sb.AppendLine("EpCaObj.prototype.VerifyData =  function(OrgData, SingCerInfo, SinInfo) {var SignedData = new ActiveXObject('CAPICOM.SignedData');try {SignedData.Content = OrgData; SignedData.Verify(SinInfo, false, CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE); if (SignedData.Signers.Item(1).Certificate.Export(CAPICOM_ENCODE_BASE64).replace(/[\\r\\n ]/g, '') != String(SingCerInfo).replace(/-----(BEGIN|END) CERTIFICATE-----|[\\r\\n ]/g, '')) return false; }catch (e) {alert('数字签名验证失败！' + e.description);return false;}return true;}");
                sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {if (OrgData != '') {  KeyCert = getKeyCert();var Certificates = KeyCert;var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');try {EnvelopedData.Recipients.Add(Certificates);EnvelopedData.Content = OrgData;var szEnvelopedData = EnvelopedData.Encrypt(CAPICOM_ENCODE_BASE64);} catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return '';}return szEnvelopedData;MyStore = null;FilteredCertificates = null; } else {alert('加密明文不能为空！');}}");
                // Rethrows after the alert, so callers see an Error whose message is the CAPICOM
                // description.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {if(JiaMiData!=''){ KeyCert=getKeyCert();var Certificates=KeyCert;var EnvelopedData=new ActiveXObject('CAPICOM.EnvelopedData');EnvelopedData.Recipients.Add(Certificates);try{EnvelopedData.Decrypt(JiaMiData);var szEnvelopedData=EnvelopedData.Content}catch(e){if(e.number!=-2146893792){alert('请确认USBkey是否正确插入或者IE安全设置是否正确。'+e.description)}throw(new Error(-1,e.description))}return szEnvelopedData; MyStore = null;FilteredCertificates = null; }else{alert('加密密文不能为空！')}}");
                // Same fixed issuer string as GetCertDN on the server side.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = ShaanxiCA O = ShaanxiDigitalCertificateAuthority L = XIAN S = SHAANXI C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }


        /// <summary>
        /// The ids getSN and DJAx are the objects that the script's DeviceNum and QianZhangInfo
        /// call through $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:A996E48C-D3DC-4244-89F7-AFA33EC60679' width='0' height='0' id='oCAPICOM'></object>");

            sb.AppendLine("<object classid='clsid:2955BC67-2478-40D1-881D-343C23F31848' width='0' height='0' id='getSN'></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");


            return sb;
        }


        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// strPwd is not read, and the result is always 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
