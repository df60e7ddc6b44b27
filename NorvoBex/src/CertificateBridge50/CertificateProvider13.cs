/*
 * Implements a certificate-backed signing and envelope provider on top of the CertificateLib
 * collection and certificate classes, as an override of NorvoBex.CommonCA. CAInit creates the
 * shared certificateCollection, and LoadSignCertificate or LoadEncryptCertificate then configure
 * that one collection and fill the signCertificate or encryptCertificate field. Most getters and
 * crypto methods load their certificate lazily when the field is null, then read a property or
 * call a signing, sealing or opening method on it. CAClose drops all three references, so a later
 * call needs CAInit again before any load. Verification builds a throwaway certificate from
 * caller-supplied Base64, and the page-script builders assemble text from string-table entries and
 * application settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Xml;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using CertificateLib;

using AxOCXTOCHENLib;
using CaContracts;


namespace CertificateBridge50
{
    /// <summary>
    /// Keeps the loaded certificates between calls, so one instance is used from CAInit through
    /// CAClose; nothing here guards concurrent callers that would share the same collection and
    /// fields.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filled by LoadSignCertificate and read by every signing and certificate-info getter.
        /// </summary>
        CertificateXClass signCertificate = null;
        /// <summary>
        /// Filled by LoadEncryptCertificate and used by GetCertEncrypt, GetEncryptSK's fallback
        /// path and GetDecryptSK.
        /// </summary>
        CertificateXClass encryptCertificate = null;
        /// <summary>
        /// Created in CAInit, or on demand by the verify methods; the load methods reconfigure this
        /// same object, so a sign load and an encrypt load overwrite each other's settings on it.
        /// </summary>
        CertificateCollectionXClass certificateCollection = null;
        /// <summary>
        /// A two-element array of empty strings; GetProgID hands out this same instance, so a
        /// caller writing into it changes what later calls see.
        /// </summary>
        string[] progIds = {"", "",
    };



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {

            return 184;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            // Clears any certificates from an earlier session so the getters reload against the
            // new collection.
            this.signCertificate = null;
            this.encryptCertificate = null;
            try
            {
                // The only failure path: if the collection cannot be created, the exception is
                // logged with its stack trace and 0 is returned instead of 1.
                this.certificateCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962348) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String[] GetProgID()
        {

            // Returns the field itself, not a copy.
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {

            // After this, LoadSignCertificate and LoadEncryptCertificate would dereference a null
            // collection until CAInit runs again.
            this.certificateCollection = null;
            this.signCertificate = null;
            this.encryptCertificate = null;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            // Needs CAInit first, since certificateCollection is dereferenced without a check.
            // Quiet is set before Load so the first pass is tried with this provider module.
            this.certificateCollection.CryptoInterface = 3;
            this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1962412);
            this.certificateCollection.Quiet = 1;
            this.certificateCollection.CF_KeyUsage = 32;
            int result = certificateCollection.Load();
            // A result of 0 means nothing was found under the first provider module, so the module
            // name is switched and Load is tried once more; false is returned only if both passes
            // give 0.
            if (result == 0)
            {
                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);
                result = certificateCollection.Load();
                if (result == 0)
                {
                    return false;
                }

            }
            // Exactly 1 takes the sole entry at index 0 without prompting; any other nonzero
            // result goes to the selection dialog. Both paths return true.
            if (result == 1)
            {
                this.signCertificate = (CertificateXClass)this.certificateCollection.GetAt(0);
                return true;
            }
            else
            {
                //选择证书  CF_KeyUsage位置签名证书，16位置加密证书
                this.signCertificate = (CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            // Same two-pass search as LoadSignCertificate, differing only in the key-usage filter
            // and the field it fills.
            this.certificateCollection.CryptoInterface = 3;
            this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1962412);
            this.certificateCollection.Quiet = 1;
            this.certificateCollection.CF_KeyUsage = 16;
            int result = certificateCollection.Load();
            if (result == 0)
            {

                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);
                result = certificateCollection.Load();
                if (result == 0)
                {
                    return false;
                }

            }
            // With result 1 the first certificate is taken directly; otherwise the user picks one
            // in the dialog.
            if (result == 1)
            {
                this.encryptCertificate = (CertificateXClass)this.certificateCollection.GetAt(0);
                return true;
            }
            else
            {
                //选择证书  CF_KeyUsage位置签名证书，16位置加密证书
                this.encryptCertificate = (CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, String e, String i)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is only loaded when the
                // signing load returns true; the three parameters are not read.
                if (this.LoadSignCertificate() && this.LoadEncryptCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e1)
            {
                ShowLog(StringTable.StringTable.GetString2(1962448) + e1.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e1.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                // Lazy load: if the load leaves the field null, the property access throws, the
                // catch logs it and "" is returned.
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }

                return this.signCertificate.SerialNumber;

            }
            catch (Exception e)
            {
                // Each catch block in this class logs a string-table prefix, the message, a second
                // entry, then the stack trace, and returns a neutral value.
                ShowLog(StringTable.StringTable.GetString2(1962482) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()
        {
            try
            {
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }
                // The friendly name is the fallback answer when the pattern does not match.
                String unitName = this.signCertificate.FriendlyName;

                Regex regex = new Regex(StringTable.StringTable.GetString2(1223154), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection matches = regex.Matches(unitName);
                if (matches.Count > 0)
                {
                    // Only group 1 of the first match is kept. For example, with no match the full
                    // friendly name comes back unchanged; with one or more matches only that
                    // captured part of the first is returned.
                    unitName = matches[0].Groups[1].Value;
                }
                return unitName;

            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962520) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }

                // Returned as the string the certificate object gives, with no date parsing here.
                return this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962560) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertDN(String b)
        {
            try
            {
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }
                // Returns the issuer of the signing certificate; the parameter b is not read.
                return this.signCertificate.Issuer;



            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962602) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSubject()
        {
            // Unlike its neighbours this method has no try block, so an exception thrown by
            // LoadSignCertificate reaches the caller; a null field after loading gives "" instead.
            if (this.signCertificate == null)
            {

                this.LoadSignCertificate();
            }

            return this.signCertificate == null ? "" : this.signCertificate.OrganizationCode;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext() {

            try
            {
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }

                // Content of the signing certificate, as returned by the library, after a lazy
                // load.
                return this.signCertificate.Content;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962644) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignData(String e, Int16 f)
        {
            try
            {
                if (this.signCertificate == null)
                {

                    this.LoadSignCertificate();
                }

                // Signs the input string with the signing certificate's PKCS1String; the Int16
                // parameter is not read.
                return this.signCertificate.PKCS1String(e);


            }
            catch (Exception exception)
            {
                // The log line also carries the input that was being signed.
                ShowLog(StringTable.StringTable.GetString2(1962688) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + e);
                return "";


            }
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(String source, String certBase64, String signedString, Int16 hashType, String extra, Int16 flag, Int16 option)
        {
            try
            {
                // Verification does not need CAInit: a missing collection is created here, but
                // only to parse the supplied certificate, not to load stored ones.
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCertificate = (CertificateXClass)this.certificateCollection.CreateCertificateBase64(certBase64);

                // The verifier's result is turned into a string and compared with string-table
                // entry 69826. A match returns entry 11324, anything else returns 69826, and an
                // exception also returns 69826. DataVerifyOnServer maps the same comparison the
                // other way, so callers must read each method's return by its own mapping.
                if (verifyCertificate.PKCS1Verify(signedString, source).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }

            }
            catch (Exception e)
            {
                // On failure the source, certificate and signature are all written to the log
                // alongside the error.
                ShowLog(StringTable.StringTable.GetString2(1962716) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace + StringTable.StringTable.GetString2(94760) + source + StringTable.StringTable.GetString2(94774) + certBase64 + StringTable.StringTable.GetString2(94796) + signedString);
                return StringTable.StringTable.GetString2(69826);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(String source, String CertBase64, String signedString)
        {
            try
            {
                // Starts from entry 11324 and switches to 69826 only when the verifier's string
                // equals 69826; an exception returns 11324.
                String result = StringTable.StringTable.GetString2(11324);
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCertificate = (CertificateXClass)this.certificateCollection.CreateCertificateBase64(CertBase64);

                if (verifyCertificate.PKCS1Verify(signedString, source).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    result = StringTable.StringTable.GetString2(69826);
                }

                return result;


            }
            catch (Exception e)
            {
                // Unlike the other methods this one logs through WriteLog at error level rather
                // than ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1962744) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {

                    this.LoadEncryptCertificate();
                }

                // Content of the encryption certificate, after a lazy load of it.
                return this.encryptCertificate.Content;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962778) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String plainText, String certFilePath)
        {

            String result = "";
            // Two sources for the recipient: a certificate file when the path exists, otherwise
            // this instance's own encryption certificate.
            if (File.Exists(certFilePath))
            {
                //加载加密证书
                try
                {
                    this.ShowLog(StringTable.StringTable.GetString2(1962822));
                    // Five string-table substrings are removed from the file text, and what
                    // remains is parsed as Base64. The file branch uses certificateCollection
                    // without a null check, so CAInit must have run.
                    String CertInContent = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    CertInContent = CertInContent.Replace(StringTable.StringTable.GetString2(80340), "");
                    CertInContent = CertInContent.Replace(StringTable.StringTable.GetString2(80346), "");
                    CertificateXClass recipientCertificate = (CertificateXClass)this.certificateCollection.CreateCertificateBase64(CertInContent);
                    // EnvSeal wraps the plain text for that recipient; failures in either branch
                    // are logged and give "".
                    result = recipientCertificate.EnvSeal(plainText);
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(1962856) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                    return "";
                }


            }
            else
            {
                try
                {
                    this.ShowLog(StringTable.StringTable.GetString2(1962892));
                    if (this.encryptCertificate == null)
                    {
                        // Falls back to loading the encryption certificate when no file is given
                        // or the path does not exist.
                        this.LoadEncryptCertificate();
                    }

                    result = this.encryptCertificate.EnvSeal(plainText);
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(1962926) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                    return "";
                }


            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String envelope)
        {
            //解密需要使用证书加密电子信封的证书私钥
            if (this.encryptCertificate == null)
            {
                // Opening needs the encryption certificate's private key, so it is loaded lazily
                // as in the other methods.
                this.LoadEncryptCertificate();
            }
            // EnvOpen returns Base64 text, decoded here to bytes and then read as UTF-8. This line
            // sits before the try, so a bad envelope or bad Base64 throws to the caller rather
            // than returning "".
            byte[] buffer = Convert.FromBase64String(this.encryptCertificate.EnvOpen(envelope));
            try
            {

                return Encoding.UTF8.GetString(buffer);


            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1962962) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {

            // Both values come from appSettings under string-table keys; a missing key gives null,
            // and for the second one that skips the XML block.
            string ActionString = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1109760)];
            string qianzhangurl = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1109792)];
            string qianzhangBase64 = "";
            if (!string.IsNullOrEmpty(qianzhangurl))
            {
                // The URL setting is split on '@'. For example, "a@b" gives two child elements
                // under the root, each holding a URL node ("a", then "b") and a code node with the
                // fixed entry 69820.
                string[] qianzhangurls = qianzhangurl.Split(new char[] { '@' });
                XmlDocument cDoc = new XmlDocument();
                XmlElement rootElement = cDoc.CreateElement(StringTable.StringTable.GetString2(1028294));
                cDoc.AppendChild(rootElement);

                for (int i = 0; i < qianzhangurls.Length; i++)
                {
                    XmlElement cnNode = cDoc.CreateElement(StringTable.StringTable.GetString2(1028322));
                    rootElement.AppendChild(cnNode);
                    XmlElement urlNode = cDoc.CreateElement(StringTable.StringTable.GetString2(1028348));
                    urlNode.InnerText = qianzhangurls[i];
                    cnNode.AppendChild(urlNode);
                    XmlElement codeNode = cDoc.CreateElement(StringTable.StringTable.GetString2(1028364));
                    codeNode.InnerText = StringTable.StringTable.GetString2(69820);
                    cnNode.AppendChild(codeNode);
                }
                // The XML text is encoded with the encoding named by a string-table entry, then
                // Base64-encoded so it can sit inside the generated script; with no URL setting
                // the placeholder stays "".
                byte[] tempBuffer = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(cDoc.InnerXml.ToString());
                qianzhangBase64 = Convert.ToBase64String(tempBuffer, 0, tempBuffer.Length);
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(1224254));
            sb.AppendLine(StringTable.StringTable.GetString2(846156));
            sb.AppendLine(StringTable.StringTable.GetString2(1962994));
            sb.AppendLine(StringTable.StringTable.GetString2(1964284));
            sb.AppendLine(StringTable.StringTable.GetString2(1478660));
            sb.AppendLine(StringTable.StringTable.GetString2(1227002));
            sb.AppendLine(StringTable.StringTable.GetString2(1451850));
            sb.AppendLine(StringTable.StringTable.GetString2(1227882));
            sb.AppendLine(StringTable.StringTable.GetString2(1228214));
            sb.AppendLine(StringTable.StringTable.GetString2(111758));
            sb.AppendLine(StringTable.StringTable.GetString2(1228924));
            sb.AppendLine(StringTable.StringTable.GetString2(1229286));
            sb.AppendLine(StringTable.StringTable.GetString2(1961920));
            sb.AppendLine(StringTable.StringTable.GetString2(1652228));
            sb.AppendLine(StringTable.StringTable.GetString2(1230612));
            sb.AppendLine(StringTable.StringTable.GetString2(1454592));
            // The only line built from runtime values: the action setting and the Base64 XML are
            // spliced between fixed fragments.
            sb.AppendLine(StringTable.StringTable.GetString2(1965568) + ActionString + StringTable.StringTable.GetString2(1109970) + qianzhangBase64 + StringTable.StringTable.GetString2(1966008));
            sb.AppendLine(StringTable.StringTable.GetString2(1233652));
            sb.AppendLine(StringTable.StringTable.GetString2(1966264));
            return sb;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            // Three fixed lines from the string table, built fresh on each call.
            result.AppendLine(StringTable.StringTable.GetString2(122704));
            result.AppendLine(StringTable.StringTable.GetString2(1481514));
            result.AppendLine(StringTable.StringTable.GetString2(113762));
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {

            // An empty builder and an empty name.
            return new StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType()
        {
            // Same string-table entry that EpClientJS writes into each code node.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // The ActiveX control is placed on a new Form between BeginInit and EndInit before any
            // call is made on it.
            AxOcxToChen axToChen = new AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(axToChen)).BeginInit();
            Form frm1 = new Form();
            frm1.Controls.Add(axToChen);
            ((System.ComponentModel.ISupportInitialize)(axToChen)).EndInit();
            try
            {
                // ReadSerial is called with 4; a null or empty answer is reported as "", as is any
                // exception after it is logged.
                String result = axToChen.ReadSerial(4);
                axToChen.Dispose();
                if (!string.IsNullOrEmpty(result))
                { return result; }
                else
                { return ""; }
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1966598) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return "";
            }
            finally
            {
                // Clears the local reference; the control's Dispose is on the success path inside
                // try.
                axToChen = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // The COM type comes from a CLSID held in the string table and is created outside the
            // try, so a failure to create it reaches the caller.
            object pinControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1443052))));
            try
            {
                // Calls a method named by the string table through late binding, passing the PIN.
                // A result whose string equals entry 69826 gives 1, any other result gives 0, and
                // an exception gives 2.
                if ((pinControl.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, pinControl, new object[] { pin })).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return 1;

                }
                else
                {
                    return 0;
                }


            }
            catch (Exception e)
            {

                ShowLog(StringTable.StringTable.GetString2(1966640) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1962382) + e.StackTrace);
                return 2;
            }
            finally
            {
                pinControl = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck() {

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {

            // Fixed value, independent of the loaded certificates.
            return 1;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Always returns entry 11324; no certificate is examined.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new three-entry dictionary from string-table pairs on each call, so callers
            // may change it without affecting later results.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908)      , StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932)      , StringTable.StringTable.GetString2(1424478) },
                { StringTable.StringTable.GetString2(125756)   , StringTable.StringTable.GetString2(1427138) },
            };
        }
    }
}
