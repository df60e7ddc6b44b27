/*
 * Wraps a key-based certificate library behind the NorvoBex.CommonCA contract so the gateway can
 * sign, verify, encrypt and decrypt with certificates held on a user's key. LoadCertificates
 * rebuilds certificateList by querying the library once per configured issuer name. Two selection
 * methods then pick the signing or encryption certificate by its key-usage bits and cache it in a
 * field. The getters read from the cached signing certificate, and their catch blocks turn any
 * failure, a null selection included, into an empty string. CAClose drops the cached objects so
 * later calls reload them, while the remaining members emit client HTML and script, read a device
 * serial through an ActiveX control, or return fixed values.
 */
namespace CertificateGateway
{
    using CaProviderBase = NorvoBex.CommonCA;
    using NorvoBex;
    using static NorvoBex.CABase;
    using log4net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;
    using ResourceStrings;

    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// These masks match the first byte of the X.509 KeyUsage bit string: digitalSignature,
        /// keyEncipherment and dataEncipherment. They are tested against certificate.KeyUsage cast
        /// to int, so a usage of 0xA0 passes both the signing test (0xA0 &amp; 0x80) and the
        /// key-encipherment test (0xA0 &amp; 0x20).
        /// </summary>
        private const int DigitalSignatureUsage = 0x80;
        private const int KeyEnciphermentUsage = 0x20;
        private const int DataEnciphermentUsage = 0x10;

        /// <summary>
        /// Created by LoadCertificates and used for certificate queries, signature verification and
        /// decryption. DataVerify and GetDecryptSK treat null as not yet loaded.
        /// </summary>
        private PTALib.iTrusPTAExtClass ptaExt;
        /// <summary>
        /// Rebound to ptaExt.Filter in LoadCertificates. FindCertificates clears it and sets one
        /// issuer before each read of MyCertificates.
        /// </summary>
        private PTALib.CertFilterClass certFilter;
        private PTALib.CertificatesClass certificates;
        /// <summary>
        /// Set by SelectSigningCertificate only when exactly one candidate qualifies, and null
        /// otherwise. A null value makes the getters throw inside their try blocks, so they return
        /// empty strings.
        /// </summary>
        private PTALib.ICertificate signCertificate;
        /// <summary>
        /// Set by SelectEncryptionCertificate under the same exactly-one rule, and read by
        /// GetCertEncrypt and GetEncryptSK.
        /// </summary>
        private PTALib.ICertificate encryptCertificate;
        /// <summary>
        /// Holds every certificate returned across all issuer queries. Its count drives the
        /// selection rules: one or two are accepted, while none or more than two raise an error.
        /// </summary>
        private ArrayList certificateList;
        private PTALib.iTrusPTAClass pta;
        /// <summary>
        /// Issuer names from the resource string table, queried one at a time by FindCertificates.
        /// </summary>
        private string[] issuerNames;
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider()
        {
            this.certificateList = new ArrayList();
            this.issuerNames = new string[]
            {
                StringTable.GetString(1482344),
                StringTable.GetString(1482554),
                StringTable.GetString(1482762),
                StringTable.GetString(1483106),
                StringTable.GetString(1483208),
                StringTable.GetString(1483390),
                StringTable.GetString(1483600),
                StringTable.GetString(1483778)
            };
            this.progIds = new string[] { "", "" };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported through the base class contract.
            return 0xa7;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            int status;
            try
            {
                // Returns 1 when the library object can be created, and 0 after logging the
                // exception when it cannot.
                this.pta = new PTALib.iTrusPTAClass();
                status = 1;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "初始化时产生异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                status = 0;
            }
            return status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clears the cached library objects and both selections so the next signing,
            // verification or decryption call reloads everything. certificateList gets a fresh
            // list rather than being cleared.
            this.ptaExt = null;
            this.certFilter = null;
            this.certificates = null;
            this.signCertificate = null;
            this.encryptCertificate = null;
            this.certificateList = new ArrayList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string option, string value)
        {
            int status;
            try
            {
                // Reports success without touching the key, because certificates are loaded later
                // by the selection methods.
                status = 1;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "证书初始化时产生异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                status = 0;
            }
            return status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCertificates()
        {
            // New library objects are built on every call, so each selection sees the certificates
            // currently present on the key.
            this.ptaExt = new PTALib.iTrusPTAExtClass();
            this.certFilter = new PTALib.CertFilterClass();
            // The freshly created CertFilterClass is replaced at once by the filter ptaExt
            // exposes, so the filter FindCertificates edits belongs to ptaExt.
            this.certFilter = (PTALib.CertFilterClass) this.ptaExt.Filter;
            this.certificates = new PTALib.CertificatesClass();
            string serialNumber = "";
            string language = "804";
            // The clear matters because FindCertificates appends to this same list and returns it.
            // Without it, certificates from an earlier load would be counted again and would push
            // the count past the selection limits.
            this.certificateList.Clear();
            this.certificateList = this.FindCertificates(this.issuerNames, serialNumber, language);
        }

        /// <summary>
        /// Appends to certificateList and returns that same object, so the assignment in
        /// LoadCertificates leaves the field pointing at the list it already had.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList FindCertificates(string[] issuers, string serialNumber, string language)
        {
            // A non-empty serial is normalized in three steps: odd length gets a leading zero, a
            // first digit above 7 gets an F prefix, and the result is lower-cased. For example,
            // "ABC" becomes "0ABC", whose first digit is 0, giving "0abc". "8F" is already even
            // and its first digit 8 is above 7, so it becomes "F8F" and then "f8f".
            if (serialNumber != "")
            {
                if ((serialNumber.Length % 2) == 1)
                {
                    serialNumber = "0" + serialNumber;
                }
                if (Convert.ToUInt32(serialNumber.Substring(0, 1)) > 7)
                {
                    serialNumber = "F" + serialNumber;
                }
                serialNumber = serialNumber.ToLower();
            }
            // Runs one query per issuer: the filter is reset, its Issuer is set to the name with
            // 国家 removed, and MyCertificates is read again. Every issuer's results go into the
            // same list, so a certificate returned under two issuer names is counted twice.
            for (int i = 0; i < issuers.Length; i++)
            {
                this.certFilter.Clear();
                this.certFilter.Issuer = issuers[i].Replace("国家", "");
                this.certificates = (PTALib.CertificatesClass) this.ptaExt.MyCertificates;
                // The library collection is indexed from 1, so j runs from 1 through Count
                // inclusive.
                for (int j = 1; j <= this.certificates.Count; j++)
                {
                    PTALib.ICertificate certificate = (PTALib.ICertificate) this.certificates[j];
                    this.certificateList.Add(certificate);
                }
            }
            return this.certificateList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectSigningCertificate()
        {
            bool selected;
            try
            {
                // Resetting first ensures that a failed or ambiguous selection never leaves an
                // older certificate in place.
                this.signCertificate = null;
                this.LoadCertificates();
                ArrayList matches = new ArrayList();
                // With one or two certificates loaded, only those with a non-empty common name and
                // the digital-signature bit are kept, and signCertificate is set only when exactly
                // one remains. True is still returned when zero or two match. For example, usages
                // 0x80 and 0x20 give one match; two certificates both with 0x80 give two matches
                // and no selection.
                if ((this.certificateList.Count > 0) && (this.certificateList.Count <= 2))
                {
                    for (int i = 0; i < this.certificateList.Count; i++)
                    {
                        PTALib.ICertificate certificate = (PTALib.ICertificate) this.certificateList[i];
                        if ((certificate.CommonName != null) && ((certificate.CommonName != "")))
                        {
                            if (((int) certificate.KeyUsage & DigitalSignatureUsage) == DigitalSignatureUsage)
                            {
                                matches.Add(certificate);
                            }
                        }
                    }
                    if (matches.Count == 1)
                    {
                        this.signCertificate = (PTALib.ICertificate) matches[0];
                    }
                    selected = true;
                }
                else if (this.certificateList.Count > 2)
                {
                    // More than two certificates, or none at all, raise an exception that the
                    // catch below logs and turns into false.
                    throw new AlvorioCAException(1, "不能存在两张用以进行签名处理的证书", null);
                }
                else if (this.certificateList.Count == 0)
                {
                    throw new AlvorioCAException(1, "未获取到进行签名处理的证书", null);
                }
                else
                {
                    selected = false;
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "验证签名证书时遇到错误:" + Environment.NewLine + " 错误信息:" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                selected = false;
            }
            return selected;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectEncryptionCertificate()
        {
            bool selected;
            try
            {
                // Reset for the same reason as in the signing selection, so no stale certificate
                // survives a failed pass.
                this.encryptCertificate = null;
                this.LoadCertificates();
                ArrayList matches = new ArrayList();
                // A single certificate is taken if it has a common name and the key-encipherment
                // bit, and true is returned either way.
                if (this.certificateList.Count == 1)
                {
                    PTALib.ICertificate certificate = (PTALib.ICertificate) this.certificateList[0];
                    if ((certificate.CommonName != null) && ((certificate.CommonName != "")))
                    {
                        if (((int) certificate.KeyUsage & KeyEnciphermentUsage) == KeyEnciphermentUsage)
                        {
                            this.encryptCertificate = (PTALib.ICertificate) this.certificateList[0];
                        }
                    }
                    selected = true;
                }
                else if (this.certificateList.Count == 2)
                {
                    // With two certificates, one carrying the data-encipherment bit is preferred.
                    // One with only key encipherment goes to keyOnlyList, which is used only when
                    // no data-encipherment match exists. For example, with usages 0x80 and 0x20
                    // the first fails both tests and the second lands in keyOnlyList; matches
                    // stays empty, so the fallback picks the 0x20 certificate. Two certificates
                    // with 0x30 both match, and neither is chosen.
                    ArrayList keyOnlyList = new ArrayList();
                    int i;
                    for (i = 0; i < this.certificateList.Count; i++)
                    {
                        PTALib.ICertificate candidate = (PTALib.ICertificate) this.certificateList[i];
                        if ((candidate.CommonName != null) && ((candidate.CommonName != "")))
                        {
                            if (((int) candidate.KeyUsage & DataEnciphermentUsage) == DataEnciphermentUsage)
                            {
                                matches.Add(this.certificateList[i]);
                            }
                            else if (((int) candidate.KeyUsage & KeyEnciphermentUsage) == KeyEnciphermentUsage)
                            {
                                keyOnlyList.Add(this.certificateList[i]);
                            }
                        }
                    }
                    if (matches.Count == 0)
                    {
                        matches = keyOnlyList;
                    }
                    if (matches.Count == 1)
                    {
                        this.encryptCertificate = (PTALib.ICertificate) matches[0];
                    }
                    selected = true;
                }
                else if (this.certificateList.Count > 2)
                {
                    // A count outside one or two is reported through an exception that the catch
                    // logs, and the method returns false.
                    throw new AlvorioCAException(1, "不能存在两张用以进行签名处理的证书", null);
                }
                else if (this.certificateList.Count == 0)
                {
                    throw new AlvorioCAException(1, "未获取到进行签名处理的证书", null);
                }
                else
                {
                    selected = false;
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "验证加密证书时遇到错误:" + Environment.NewLine + " 错误信息:" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                selected = false;
            }
            return selected;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string serialNumber;
            try
            {
                // Selection runs again on every call, so the result reflects the key's current
                // contents. If nothing is selected, the dereference throws inside the try and the
                // method returns "".
                this.SelectSigningCertificate();
                serialNumber = this.signCertificate.SerialNumber;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取证书唯一编号时产生异常" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                serialNumber = "";
            }
            return serialNumber;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string commonName;
            try
            {
                this.SelectSigningCertificate();
                commonName = this.signCertificate.CommonName;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取证书颁发者时产生异常" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                commonName = "";
            }
            return commonName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string validDate;
            try
            {
                this.SelectSigningCertificate();
                validDate = this.signCertificate.ValidTo.ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取证书有效期时产生异常" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                validDate = "";
            }
            return validDate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnType)
        {
            string issuer;
            try
            {
                this.SelectSigningCertificate();
                issuer = this.signCertificate.Issuer;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取证书Certificate DN信息时产生异常" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                issuer = "";
            }
            return issuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string encodedCert;
            try
            {
                this.SelectSigningCertificate();
                // The DER-encoded certificate comes back from the library as a string and is
                // passed through unchanged.
                encodedCert = this.signCertificate.GetEncodedCert(PTALib.CERT_ENCODING.CERT_ENCODING_DER);
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取证书Context信息时产生异常" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                encodedCert = "";
            }
            return encodedCert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            string signResult;
            try
            {
                string signedData = "";
                // Selection runs only when nothing is cached, so repeated calls reuse the earlier
                // certificate until CAClose or another selection resets it. A failed selection
                // leaves the field null, and the signing call then throws into the catch, which
                // returns "".
                if (this.signCertificate == null)
                {
                    this.SelectSigningCertificate();
                }
                signedData = this.signCertificate.SignMessage(data, PTALib.OPTION.OP_NEST_SIGNEDDATA);
                signResult = signedData;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "签名时发生错误" + Environment.NewLine + "错误信息：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace + Environment.NewLine + " 原文：" + data);
                signResult = "";
            }
            return signResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string originalData, string signature, short signatureType, string certContent, short verifyType, short verifyMode)
        {
            try
            {
                // ptaExt is loaded lazily when no earlier call has created it, because
                // verification goes through it.
                if (this.ptaExt == null)
                {
                    this.LoadCertificates();
                }
                // VerifySignature yields the signer certificate as the library's certificate
                // class. Any exception it raises is caught below and produces "".
                PTALib.CertificateClass signer = (PTALib.CertificateClass) this.ptaExt.VerifySignature(data, signature, PTALib.OPTION.OP_NONEST_SIGNEDDATA);
                string commonName = signer.CommonName;
                // originalData is the expected signer certificate (CABase's strCer); when given,
                // the signer must be that certificate.
                if (!string.IsNullOrEmpty(originalData) && string.Concat(signer.GetEncodedCert(PTALib.CERT_ENCODING.CERT_ENCODING_DER).Split((char[]) null, StringSplitOptions.RemoveEmptyEntries)) != string.Concat(originalData.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries)))
                {
                    // The whitespace-split and concat on both sides removes every space, CR and LF
                    // before comparing. For example, "MIIB\r\nAAA" and "MIIB AAA" both reduce to
                    // "MIIBAAA". Any other difference rejects the signature.
                    return "";
                }
                // A signer with a non-empty common name yields the literal "804"; every other
                // outcome is an empty string.
                if ((commonName != null) && (commonName != ""))
                {
                    return "804";
                }
                return "";
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "验证签名时发生异常：" + Environment.NewLine + "异常原文：" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace + Environment.NewLine + "异常消息：" + data + Environment.NewLine + "异常原文：" + originalData + Environment.NewLine + "异常签名：" + signature);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string originalData, string verifyCode)
        {
            // Returns "0" without any verification work.
            return "0";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string encodedCert;
            try
            {
                this.SelectEncryptionCertificate();
                // A null encryptCertificate after selection throws here and is returned as "".
                encodedCert = this.encryptCertificate.GetEncodedCert(PTALib.CERT_ENCODING.CERT_ENCODING_DER);
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "从UKey获取加密证书时发生异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                encodedCert = "";
            }
            return encodedCert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certificatePath)
        {
            string encryptedKey;
            // Selection runs first, and the on-key encryption certificate goes into recipients
            // before the branch. recipients is used only when certificatePath does not name an
            // existing file. File.Exists returns false for null or empty paths, which also leads
            // to the on-key branch.
            this.SelectEncryptionCertificate();
            PTALib.CertificatesClass recipients = new PTALib.CertificatesClass();
            recipients.Add(this.encryptCertificate);
            if (System.IO.File.Exists(certificatePath))
            {
                this.ShowLog("文件方式加密");
                // Converts a PEM file into bare base64 by removing the BEGIN and END markers and
                // every CR, LF and space, and that text is passed to CreateFromStream. The file
                // read sits outside any try, so read errors propagate to the caller.
                string certText = System.IO.File.ReadAllText(certificatePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                certText = certText.Replace(" ", "");
                try
                {
                    PTALib.CertificateClass fileCertificate = new PTALib.CertificateClass();
                    fileCertificate.CreateFromStream(certText);
                    PTALib.CertificatesClass fileRecipients = new PTALib.CertificatesClass();
                    fileRecipients.Add(fileCertificate);
                    // The session key is encrypted to the file's certificate alone; the on-key
                    // certificate is not added to this recipient list.
                    string fileEncryptedKey = fileRecipients.EncryptMessage(sessionKey, PTALib.OPTION.OP_NEST_SIGNEDDATA);
                    this.ShowLog("密钥加密完成：" + fileEncryptedKey);
                    return fileEncryptedKey;
                }
                catch (Exception exception)
                {
                    this.WriteLog(LogLevel.ERROR, "加密时加密时出现异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                    encryptedKey = "";
                }
            }
            else
            {
                this.ShowLog("对象方式加密");
                this.GetCertEncrypt();
                try
                {
                    // Encrypts to the on-key certificate collected before the branch. A library
                    // failure is logged and returns "".
                    encryptedKey = recipients.EncryptMessage(sessionKey, PTALib.OPTION.OP_NEST_SIGNEDDATA);
                }
                catch (Exception exception2)
                {
                    this.WriteLog(LogLevel.ERROR, "加密时加密时出现异常" + exception2.Message + Environment.NewLine + "详细堆栈：" + exception2.StackTrace);
                    encryptedKey = "";
                }
            }
            return encryptedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Loaded lazily as in DataVerify; no certificate selection runs before decryption.
                if (this.ptaExt == null)
                {
                    this.LoadCertificates();
                }
                return this.ptaExt.DecryptMessage(data, PTALib.OPTION.OP_NONEST_SIGNEDDATA);
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "解密时加密时出现异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // This host is used both in the CA certificate URLs and in the tags of the
            // verification payload. A built-in default host applies when the setting is missing or
            // empty.
            string siteDns = ConfigurationManager.AppSettings["EpJSUtilSiteDns"];
            if (string.IsNullOrEmpty(siteDns))
            {
                siteDns = "seal.example";
            }
            // The first script block is an event handler bound to SealCtrl's OnHTTPSError. It adds
            // two CA certificates fetched from the host to the control's HTTPS list, stores the
            // list, and reopens the connection.
            builder.AppendLine("<script language=\"javascript\" type=\"text/javascript\" event=\"OnHTTPSError(ErrorType,FailUrl)\" for=\"SealCtrl\">");
            builder.AppendLine(" var url = document.getElementById(\"SealCtrl\").HTTPSGetCertificatesList();");
            builder.AppendLine("			document.getElementById(\"SealCtrl\").HTTPSAddCertificateToList('https://" + siteDns + "/webconfig/certificate/epssca1.cer', url);");
            builder.AppendLine("			document.getElementById(\"SealCtrl\").HTTPSAddCertificateToList('https://" + siteDns + "/webconfig/certificate/epssca2.cer', url);");
            builder.AppendLine("			document.getElementById(\"SealCtrl\").HTTPSSetCertificatesList(url);");
            builder.AppendLine("			document.getElementById(\"SealCtrl\").HTTPSOpen();");
            builder.AppendLine("</script>");
            builder.AppendLine("<script language=\"javascript\" type=\"text/javascript\" >");
            // The second block initializes the control and calls VerifyP7, with the argument
            // expression split across three AppendLine calls and closed by ");". With host H the
            // payload is " <AlvoRioCS>"+serial+"</AlvoRioCS> " + '<HXML>' + "H"+"</HXML>". After
            // that come the page's host and path inside ApplicationXML and DataResult.timestamp
            // inside Time.
            builder.AppendLine("var ret = XTXSInitControl(true);");
            builder.AppendLine("VerifyResult = Sealctrl.VerifyP7(\"804\",\" <AlvoRioCS>\"+Sealctrl.GetCertSN()+\"</AlvoRioCS> \" + '<" + siteDns + "XML>' + \"" + siteDns + "\"" + "+\"</" + siteDns + "XML>\"");
            builder.AppendLine("+ \" <ApplicationXML>\"+document.location.host+document.location.pathname+\"</ApplicationXML>\" + \" <Time>\"+DataResult.timestamp+\"</Time>\" ");
            builder.AppendLine("); ");
            builder.AppendLine("</script>");
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // A zero-size OBJECT whose id, SealCtrl, is what the EpClientJS event handler and
            // lookups refer to.
            builder.AppendLine(@"<OBJECT  ID=""SealCtrl"" WIDTH=0 HEIGHT=0   CLASSID=""CLSID:5239B4E3-0B2F-40EB-B54B-8BE3B0D99E86""></OBJECT>");
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            // Requires a live HttpContext. TrimEnd('/') keeps the join to a single slash:
            // application path "/" gives "/epclient.txm", and "/app" gives "/app/epclient.txm".
            string clientUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/epclient.txm";
            // Each document.write emits a script tag that asks the same handler for a different
            // method, selected by the method query value.
            builder.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + clientUrl + "?act=seal&method=epclientjs\" charset=\"utf-8\"></script>');");
            builder.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + clientUrl + "?act=seal&method=epclientrunjs\" charset=\"utf-8\"></script>');");
            builder.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + clientUrl + "?act=seal&method=epclientjs4js\" charset=\"utf-8\"></script>');");
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string license)
        {
            AxOCXTOCHENLib.AxOcxToChen ocxToChen = null;
            Form form = null;
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit, which
                // gives the control a container before any of its methods are called.
                ocxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize) ocxToChen).BeginInit();
                form = new Form();
                form.Controls.Add(ocxToChen);
                ((System.ComponentModel.ISupportInitialize) ocxToChen).EndInit();
                // The license string is registered with the control before the serial is read;
                // GetDeviceNum reads without this step.
                ocxToChen.XSAddAboutLicense(license);
                string deviceNum = ocxToChen.ReadSerial(4);
                ocxToChen.Dispose();
                // A null serial becomes "". Unlike the certificate methods, an exception here is
                // logged and then rethrown to the caller instead of being turned into an empty
                // string.
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取设备ID时发生异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                throw exception;
            }
            finally
            {
                form = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocxToChen = null;
            Form form = null;
            try
            {
                // Hosts the control the same way as GetDeviceNumWithLic, but registers no license
                // before reading the serial.
                ocxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize) ocxToChen).BeginInit();
                form = new Form();
                form.Controls.Add(ocxToChen);
                ((System.ComponentModel.ISupportInitialize) ocxToChen).EndInit();
                string deviceNum = ocxToChen.ReadSerial(4);
                ocxToChen.Dispose();
                if (deviceNum != null)
                {
                    return deviceNum;
                }
                return "";
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "获取设备ID时发生异常" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                throw exception;
            }
            finally
            {
                form = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // Returns 1 when the key accepts the PIN and 0 when it rejects it. Any exception
                // returns 2, including the null dereference that occurs when no single signing
                // certificate was selected.
                this.SelectSigningCertificate();
                if (this.signCertificate.CheckUKeyPIN(pin))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.ERROR, "访问登录失败" + exception.Message + Environment.NewLine + "详细堆栈：" + exception.StackTrace);
                return 2;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call with fixed signer, device and time entries,
            // none of which come from the key.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("signer", "公章");
            signInfo.Add("clientdevice", "F37DF519GFY97N");
            signInfo.Add("signtime", "2025-04-14T14:50:35.0000000+08:00");
            return signInfo;
        }
    }
}
