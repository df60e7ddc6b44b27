/*
 * Implements one certificate-authority variant of the CommonCA contract on top of a COM
 * certificate collection. CAInit creates the collection, and the load methods filter it by issuer
 * and key usage to pick a signing certificate and an encryption certificate, asking the user
 * through a dialog when several match. Getters, signing and key unwrapping use those two cached
 * certificates, loading them on first use when CertInit has not already done so. Verification, and
 * wrapping a key for a certificate file, build a throwaway certificate from base64 text instead.
 * Most methods catch any exception and return an empty string, 0 or a fixed string-table value, so
 * callers see failure only through return values.
 */
namespace CertificateAuthentication
{
    using AxIWEBOALib;
    using CaContracts;
    using EpCertToolLib;
    using NorvoBex;
    using HSICCERTXLib;
    using log4net;
    using StringTable;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps the two chosen certificates between calls, so an instance carries the user's selection
    /// until CAClose drops it.
    /// </summary>
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Certificate chosen by LoadSignCertificate; the identity getters and SignData reload it
        /// only while it is null.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Certificate chosen by LoadEncryptCertificate; GetCertEncrypt reloads it only when null,
        /// but GetEncryptSK, GetDecryptSK and GetCertSKID reload it on every call.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// One collection shared by both load methods and by the base64 certificate builders; each
        /// load rewrites every filter property before Load because the other load may have left
        /// different ones.
        /// </summary>
        private CertificateCollectionX certificateCollection;
        /// <summary>
        /// Filled with two empty strings in the constructor and handed out by GetProgID.
        /// </summary>
        private string[] progIds;

        public override int CAType()
        {
            // Fixed type code 0x143 (323 decimal) that identifies this provider to callers.
            return 0x143;
        }

        public override int CAInit(int logLevel)
        {
            try
            {
                // Must run before LoadSignCertificate, LoadEncryptCertificate and the file branch
                // of GetEncryptSK, which use this collection without creating it.
                this.certificateCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640194) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override void CAClose()
        {
            // After this the load methods fail until CAInit runs again, because they need the
            // collection; DataVerify is the only member that recreates it.
            this.certificateCollection = null;
            this.signCertificate = null;
            this.encryptCertificate = null;
        }

        public override string GetIssuer()
        {
            // An app setting overrides the issuer filter; a missing or empty value falls back to
            // the string-table entry.
            string issuer = ConfigurationManager.AppSettings[StringTable.GetString2(2640254)];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = StringTable.GetString2(2640282);
            }
            return issuer;
        }

        public bool LoadSignCertificate()
        {
            try
            {
                // Filters are set on the shared collection: quiet mode, crypto interface, provider
                // module, key usage 0x20 and an issuer substring; the encrypt loader differs only
                // in key usage.
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = StringTable.GetString2(1223034);
                this.certificateCollection.CF_KeyUsage = 0x20;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                // Load returns how many certificates pass the filters: 0 gives false, exactly 1 is
                // taken without asking, and 2 or more open a selection dialog.
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    // A zero count leaves signCertificate as it was, so a certificate picked by an
                    // earlier call stays in use.
                    return false;
                }
                if (certCount == 1)
                {
                    this.signCertificate = this.certificateCollection.GetAt(0);
                    this.signCertificate.Quiet = 1;
                    return true;
                }
                this.signCertificate = this.certificateCollection.SelectCertificateDialog();
                this.signCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                // Any exception, including a null collection before CAInit, returns false without
                // logging anything.
                return false;
            }
        }

        public bool LoadEncryptCertificate()
        {
            try
            {
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = StringTable.GetString2(1223034);
                // Key usage 0x10 selects the encryption certificate instead of 0x20 for signing;
                // otherwise this mirrors LoadSignCertificate step for step.
                this.certificateCollection.CF_KeyUsage = 0x10;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.encryptCertificate = this.certificateCollection.GetAt(0);
                    this.encryptCertificate.Quiet = 1;
                    return true;
                }
                this.encryptCertificate = this.certificateCollection.SelectCertificateDialog();
                this.encryptCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override int CertInit(int logLevel, string password, string keyFilePath)
        {
            try
            {
                // The && short-circuits, so when no signing certificate loads the encryption load
                // is not attempted; both must succeed for 1. logLevel, password and keyFilePath
                // are not read.
                return (this.LoadSignCertificate() && this.LoadEncryptCertificate()) ? 1 : 0;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640528) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy load whose result is ignored: if nothing has ever loaded, the field stays
                // null, the property access throws and the catch logs and returns an empty string.
                // The same pattern recurs in the other sign-certificate getters and SignData.
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.SerialNumber;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640560) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                string unitName = "";
                // The sign certificate's Content string is turned into UTF-8 bytes and parsed by
                // X509Certificate2; an empty string from GetCertConext makes the constructor
                // throw, ending in the catch.
                X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(this.GetCertConext()));
                X509ExtensionEnumerator enumerator;
                // Four mutually exclusive cases chosen by subject or issuer substrings, tested in
                // this order; only the first matching case runs, and each may leave unitName
                // empty.
                if (certificate.Subject.Contains(StringTable.GetString2(114344)) && certificate.Subject.Contains(StringTable.GetString2(2102006)))
                {
                    enumerator = certificate.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Extension extension = enumerator.Current;
                        // If several extensions carry this OID, the last one wins.
                        if (extension.Oid.Value == StringTable.GetString2(2102030))
                        {
                            unitName = Encoding.UTF8.GetString(extension.RawData);
                            // Drops the first two characters of the decoded raw value; for a DER
                            // value under 128 bytes these are the tag and length bytes, so only
                            // the content remains.
                            unitName = unitName.Substring(2);
                        }
                    }
                }
                else if (certificate.Issuer.Contains(StringTable.GetString2(2102050)))
                {
                    enumerator = certificate.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Extension extension = enumerator.Current;
                        // The OID test and the subject test must both hold; with no extensions at
                        // all this branch leaves unitName empty even when the subject matches.
                        if ((extension.Oid.Value == StringTable.GetString2(2640598)) && certificate.Subject.Contains(StringTable.GetString2(1235938)))
                        {
                            foreach (string subjectPart in certificate.Subject.Split(new char[] { ',' }))
                            {
                                if (subjectPart.Trim().StartsWith(StringTable.GetString2(1235938)))
                                {
                                    // Takes the text after the first occurrence of the separator
                                    // entry in the trimmed part; if the separator is absent
                                    // IndexOf gives -1 and Substring(0) keeps the whole part.
                                    // Later matching parts overwrite earlier ones.
                                    unitName = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.GetString2(1161592)) + 1);
                                }
                            }
                        }
                    }
                }
                else if (certificate.Issuer.Contains(StringTable.GetString2(2640640)))
                {
                    enumerator = certificate.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        // The current extension is never read here, so the subject scan repeats
                        // once per extension with the same outcome; a certificate without
                        // extensions yields no name.
                        if (certificate.Subject.Contains(StringTable.GetString2(1161598)))
                        {
                            foreach (string subjectPart in certificate.Subject.Split(new char[] { ',' }))
                            {
                                if (subjectPart.Trim().StartsWith(StringTable.GetString2(1161598)))
                                {
                                    unitName = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.GetString2(1161592)) + 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string extensionValue = "";
                    enumerator = certificate.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Extension extension = enumerator.Current;
                        // Decodes this extension's raw bytes as UTF-8 for the substring test
                        // below; the last extension with the OID decides.
                        if (extension.Oid.Value == StringTable.GetString2(782320))
                        {
                            extensionValue = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }
                    // Only when that extension text contains the marker entry is the subject
                    // scanned, using the same prefix as the previous branch.
                    if (extensionValue.Contains(StringTable.GetString2(1397014)))
                    {
                        foreach (string subjectPart in certificate.Subject.Split(new char[] { ',' }))
                        {
                            if (subjectPart.Trim().StartsWith(StringTable.GetString2(1161598)))
                            {
                                unitName = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.GetString2(1161592)) + 1);
                            }
                        }
                    }
                }
                // Any path that found nothing falls back to the sign certificate's friendly name,
                // which itself returns an empty string on failure.
                if (unitName == "")
                {
                    unitName = this.GetCertFriendlyName();
                }
                return unitName;
            }
            catch (Exception exception)
            {
                // Unlike most getters this logs through WriteLog at Error level rather than
                // ShowLog.
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(2640560) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public string GetCertFriendlyName()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.FriendlyName;
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(2640560) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640654) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string dnSeq)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // dnSeq is not read; the issuer DN of the sign certificate is returned whatever
                // sequence is asked for.
                return this.signCertificate.Issuer;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640654) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            try
            {
                // Parses the certificate afresh on each call instead of caching an
                // X509Certificate2.
                return new X509Certificate2(Encoding.UTF8.GetBytes(this.GetCertConext())).Subject.ToString();
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640694) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.Content;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640734) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string SignData(string str, short edtype)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // Signs str with the sign certificate through PKCS1String; edtype is not read.
                return this.signCertificate.PKCS1String(str);
            }
            catch (Exception exception)
            {
                // The logged message includes the input text.
                base.ShowLog(StringTable.GetString2(2640776) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace + StringTable.GetString2(94760) + str);
                return "";
            }
        }

        public override string DataVerify(string str, string base64CertContext, string base64Sign, short signatureAlgorithm, string certfile, short checkrevoke, short nocheckcertstatus)
        {
            try
            {
                // Recreates the collection if CAInit has not run or CAClose cleared it, so
                // verification works without any loaded user certificate.
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                // The signer's certificate comes from the caller as base64; the cached
                // certificates play no part.
                CertificateX verifyCertificate = this.certificateCollection.CreateCertificateBase64(base64CertContext);
                // The verify result is compared as text with entry 69826; a match returns entry
                // 11324 and any other result returns 69826, the same value the catch and
                // DataVerifyOnServer return. The algorithm, certfile and both status flags are not
                // read.
                return (verifyCertificate.PKCS1Verify(base64Sign, str).ToString() == StringTable.GetString2(69826)) ? StringTable.GetString2(11324) : StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640802) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace + StringTable.GetString2(94760) + str + StringTable.GetString2(94774) + base64CertContext + StringTable.GetString2(94796) + base64Sign);
                return StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string str, string base64CertContext, string base64Sign)
        {
            // Performs no verification and returns the same fixed entry for every input.
            return StringTable.GetString2(69826);
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                return this.encryptCertificate.Content;
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2640828) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string keystr, string skeppath)
        {
            string encryptedKey;
            // If a certificate file exists at skeppath, the key is wrapped for that file's
            // certificate; otherwise it is wrapped for the user's own encryption certificate.
            if (File.Exists(skeppath))
            {
                try
                {
                    base.ShowLog(StringTable.GetString2(2640870));
                    // Strips five string-table entries from the file text before the remainder is
                    // passed to CreateCertificateBase64 as base64.
                    string certContext = File.ReadAllText(skeppath).Replace(StringTable.GetString2(82702), "").Replace(StringTable.GetString2(82760), "").Replace(StringTable.GetString2(77326), "");
                    certContext = certContext.Replace(StringTable.GetString2(80340), "");
                    certContext = certContext.Replace(StringTable.GetString2(80346), "");
                    // Uses certificateCollection without a null check, so CAInit must have run
                    // first; an exception here is caught and returns an empty string.
                    CertificateX fileCertificate = this.certificateCollection.CreateCertificateBase64(certContext);
                    encryptedKey = fileCertificate.PublicEncrypt(keystr);
                    return encryptedKey;
                }
                catch (Exception exception)
                {
                    base.ShowLog(StringTable.GetString2(2640902) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                    encryptedKey = "";
                    return encryptedKey;
                }
            }
            try
            {
                base.ShowLog(StringTable.GetString2(2640936));
                // Reloads on every call, which can show the selection dialog again when several
                // certificates match; the load result is ignored, so if nothing has ever loaded
                // the null field throws and the catch returns an empty string.
                this.LoadEncryptCertificate();
                encryptedKey = this.encryptCertificate.PublicEncrypt(keystr);
            }
            catch (Exception exception2)
            {
                base.ShowLog(StringTable.GetString2(2640968) + exception2.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception2.StackTrace);
                encryptedKey = "";
            }
            return encryptedKey;
        }

        public override string GetDecryptSK(string wrappedSK)
        {
            try
            {
                // Also reloads on every call; PrivateDecrypt then unwraps with the chosen
                // certificate's private key, the counterpart of PublicEncrypt in GetEncryptSK.
                this.LoadEncryptCertificate();
                return this.encryptCertificate.PrivateDecrypt(wrappedSK);
            }
            catch (Exception exception)
            {
                base.ShowLog(StringTable.GetString2(2641002) + exception.Message + Environment.NewLine + StringTable.GetString2(2640226) + exception.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            string issuer = this.GetIssuer();
            // A second app setting, with its own string-table default, is spliced into the script
            // alongside the issuer.
            string str2 = ConfigurationManager.AppSettings[StringTable.GetString2(2641032)];
            if (string.IsNullOrEmpty(str2))
            {
                str2 = StringTable.GetString2(2641064);
            }
            // Script lines are emitted in this fixed order; the issuer goes into two of them and
            // the setting into one.
            builder.AppendLine(StringTable.GetString2(1342782));
            builder.AppendLine(StringTable.GetString2(846156));
            builder.AppendLine(StringTable.GetString2(1342926) + issuer + StringTable.GetString2(1343364));
            builder.AppendLine(StringTable.GetString2(1344042) + issuer + StringTable.GetString2(1344478));
            builder.AppendLine(StringTable.GetString2(1345148));
            builder.AppendLine(StringTable.GetString2(1345434));
            builder.AppendLine(StringTable.GetString2(1345784));
            builder.AppendLine(StringTable.GetString2(1346122));
            builder.AppendLine(StringTable.GetString2(1346454));
            builder.AppendLine(StringTable.GetString2(1346788));
            builder.AppendLine(StringTable.GetString2(1347168));
            builder.AppendLine(StringTable.GetString2(1347530));
            builder.AppendLine(StringTable.GetString2(1534276) + str2 + StringTable.GetString2(1551588));
            builder.AppendLine(StringTable.GetString2(1348160));
            builder.AppendLine(StringTable.GetString2(1348578));
            builder.AppendLine(StringTable.GetString2(1349220));
            builder.AppendLine(StringTable.GetString2(2574838));
            builder.AppendLine(StringTable.GetString2(1035426));
            builder.AppendLine(StringTable.GetString2(1233652));
            return builder;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Returns four fixed lines with no configuration input.
            builder.AppendLine(StringTable.GetString2(1350012));
            builder.AppendLine(StringTable.GetString2(1038612));
            builder.AppendLine(StringTable.GetString2(1536564));
            builder.AppendLine(StringTable.GetString2(2575220));
            return builder;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // This provider supplies no extra script here and no control name below, so both
            // return empty values.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string userPin)
        {
            AxDocEdit edit = null;
            Form form = null;
            try
            {
                // The control is placed on an unshown Form between BeginInit and EndInit so it is
                // initialised before CheckUserPin is called on it.
                edit = new AxDocEdit();
                form = new Form();
                ((ISupportInitialize) edit).BeginInit();
                form.Controls.Add(edit);
                ((ISupportInitialize) edit).EndInit();
                // The control's result is returned unchanged, whether 1 or any other value; 100
                // and the empty string are fixed arguments.
                int pinCheckResult = edit.CheckUserPin(100, userPin, "");
                if (pinCheckResult == 1)
                {
                    return 1;
                }
                return pinCheckResult;
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(1537016) + exception.Message + Environment.NewLine + StringTable.GetString2(1537060) + exception.StackTrace);
                // Any exception maps to 2, so 2 can mean either the control's own answer or a
                // failure here.
                return 2;
            }
            finally
            {
                // Closes the form and disposes the control on every path, including the early
                // returns.
                if (form != null)
                {
                    form.Close();
                }
                if (edit != null)
                {
                    edit.Dispose();
                }
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                // A new CertX is created per call and index 0 is queried; the result is converted
                // with ToString.
                return new CertX().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(2139432) + exception.Message + Environment.NewLine + StringTable.GetString2(1437090) + exception.StackTrace);
                return "";
            }
        }

        public override string GetDeviceNumWithLic(string licensePath)
        {
            try
            {
                // licensePath is not read; the result is the same as GetDeviceNum.
                return new CertX().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(2139432) + exception.Message + Environment.NewLine + StringTable.GetString2(1437090) + exception.StackTrace);
                return "";
            }
        }

        public override string GetDevCompany()
        {
            try
            {
                return new CertX().Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.GetString2(2607144) + exception.Message + Environment.NewLine + StringTable.GetString2(1537060) + exception.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            // Reports the same fixed entry without inspecting any certificate.
            return StringTable.GetString2(11324);
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed entries is built on each call, so callers may
            // change it without affecting later calls.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo[StringTable.GetString2(122908)] = StringTable.GetString2(122920);
            signInfo[StringTable.GetString2(122932)] = StringTable.GetString2(1350574);
            signInfo[StringTable.GetString2(125756)] = StringTable.GetString2(1353322);
            return signInfo;
        }

        public override string GetCertSKID()
        {
            // Reloads first, so a dialog can appear; a false load returns an empty string,
            // otherwise the encryption certificate's subject key identifier is returned.
            if (!this.LoadEncryptCertificate())
            {
                return "";
            }
            return this.encryptCertificate.CertSubjectKeyID;
        }

        public CertificateProvider13()
        {
            // GetProgID returns this array itself, so changes a caller makes to it are seen by
            // later callers.
            this.progIds = new string[] { "", "" };
        }
    }
}
