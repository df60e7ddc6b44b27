/*
 * Implements a certificate-authority plugin on top of a certificate collection component. CAInit
 * creates the collection, and CertInit uses it to load a signing certificate and an encryption
 * certificate, filtered by the issuer from GetIssuer. The certificate getters, SignData,
 * GetCertEncrypt and GetEncryptSK use those cached certificates, reloading one through its loader
 * when it is still null. Session keys are encrypted in 100-character chunks joined by a
 * table-supplied separator, and GetDecryptSK splits on that same separator to rebuild the key.
 * Other members build client script and markup from table strings, read device serials through
 * ActiveX controls hosted on a new Form, and check a user PIN. Most methods log any exception with
 * its message and stack trace and return an empty string, 0 or false, but the two device-number
 * methods rethrow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace CertificateAuthorityPlugin2
{
    /// <summary>
    /// Caches a signing certificate, an encryption certificate and the collection used to find
    /// them; a new instance has none of them until CAInit and the loaders run.
    /// </summary>
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Sets search filters on the shared collection, including key-usage value 32 and the
        /// configured issuer, then loads the matches. With no match it returns false and leaves
        /// signingCertificate unchanged; with one match it takes index 0; with several it shows a
        /// selection dialog. If the collection is null (before CAInit or after CAClose), the
        /// property set throws and the catch returns false.
        /// </summary>
        public bool LoadSigningCertificate()
        {
            bool result;
            try
            {
                // The filters stay on the shared collection after this call, which is why each
                // loader sets every filter again before its own Load.
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1223034);
                this.certificateCollection.CF_KeyUsage = 32;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                // Load returns the number of matching certificates, which picks one of the three
                // branches below.
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    result = false;
                }
                else
                {
                    if (certCount == 1)
                    {
                        this.signingCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.GetAt(0);
                    }
                    else
                    {
                        // When several certificates match, the user picks one; a dialog result
                        // that cannot be cast to the certificate class throws into the catch.
                        this.signingCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451220) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Follows the same steps as LoadSigningCertificate but uses key-usage value 16 and stores
        /// the result in encryptCertificate. Because both loaders write their filters to one
        /// collection, the order in which they run only matters within a single Load.
        /// </summary>
        public bool LoadEncryptCertificate()
        {
            bool result;
            try
            {
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1223034);
                this.certificateCollection.CF_KeyUsage = 16;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    result = false;
                }
                else
                {
                    if (certCount == 1)
                    {
                        this.encryptCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.GetAt(0);
                    }
                    else
                    {
                        this.encryptCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451256) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads the issuer filter from an appSettings key. A missing or empty setting falls back
        /// to a default table string. Both loaders and EpClientJS use this value.
        /// </summary>
        public override string GetIssuer()
        {
            string issuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3450942)];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = StringTable.StringTable.GetString2(3450970);
            }
            return issuer;
        }

        /// <summary>
        /// Returns a fixed type code and reads no state.
        /// </summary>
        public override int CAType()
        {
            return 262;
        }

        /// <summary>
        /// Creates the collection that both loaders and GetEncryptSK's file branch depend on.
        /// Returns 1 on success and 0 if construction throws. The handle argument is not read.
        /// </summary>
        public override int CAInit(int ulHandle)
        {
            int result;
            try
            {
                this.certificateCollection = new CertificateLib.CertificateCollectionXClass();
                result = 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451160) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes an element also changes
        /// the array the next caller gets.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Only drops references. After this, any getter that reloads calls a loader that fails on
        /// the null collection and returns false. The certificate then stays null, the property
        /// access throws, and the getter returns an empty string.
        /// </summary>
        public override void CAClose()
        {
            this.certificateCollection = null;
            this.signingCertificate = null;
            this.encryptCertificate = null;
        }

        /// <summary>
        /// The flag, data and PIN arguments are not read. &amp;&amp; short-circuits, so the
        /// encryption certificate is not loaded when the signing load fails. Returns 1 only when
        /// both loads succeed, otherwise 0.
        /// </summary>
        public override int CertInit(int lFlag, string sInData, string sPin = "")
        {
            int result;
            try
            {
                if (this.LoadSigningCertificate() && this.LoadEncryptCertificate())
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451292) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        public override string GetCertSN()
        {
            string result;
            try
            {
                // This lazy reload is shared by every signing-side getter. If the load finds
                // nothing, the field stays null, the next property access throws, and the catch
                // returns an empty string.
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                result = this.signingCertificate.SerialNumber;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451324) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns the signing certificate's friendly name as is, unless it contains a
        /// table-supplied marker. In that case it returns the text between the first and second
        /// '@'; for example, a marked name "a@b@c" gives "b". A marked name with no '@' makes Split
        /// return one element, index 1 throws, and the result is an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                string friendlyName = this.signingCertificate.FriendlyName;
                if (!friendlyName.Contains(StringTable.StringTable.GetString2(81668)))
                {
                    result = friendlyName;
                }
                else
                {
                    result = friendlyName.Split(new char[]
                    {
                        '@'
                    })[1];
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451360) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Passes the signing certificate's NotAfterSystemTime string through unchanged.
        /// </summary>
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                result = this.signingCertificate.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451398) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// The subject argument is not read; the value comes from the signing certificate's Issuer
        /// property.
        /// </summary>
        public override string GetCertDN(string subject)
        {
            string result;
            try
            {
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                result = this.signingCertificate.Issuer;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451438) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns the signing certificate's Content property, loading the certificate first if
        /// none is cached.
        /// </summary>
        public override string GetCertConext()
        {
            string result;
            try
            {
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                result = this.signingCertificate.Content;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451478) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Signs plainData with the signing certificate through PKCS1String; algorithmType is not
        /// read. On failure the log entry also carries the plain data, and an empty string is
        /// returned.
        /// </summary>
        public override string SignData(string plainData, short algorithmType)
        {
            try
            {
                if (this.signingCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                return this.signingCertificate.PKCS1String(plainData);
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451516) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + plainData);
            }
            return "";
        }

        /// <summary>
        /// Builds a certificate from the base64 text in pCert and runs PKCS1Verify of sourceStr
        /// against signedData. Only those three arguments are read. Unlike the other methods, it
        /// creates the collection itself when CAInit has not run or CAClose has cleared it.
        /// </summary>
        public override string DataVerify(string signedData, string pCert, string sourceStr, short algorithmType, string userUniqueID, short appId, short lsignType)
        {
            string result;
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.CreateCertificateBase64(pCert);
                // The verify result's text is compared with one table string. A match returns a
                // different table string, and any other result returns the compared string itself,
                // so callers see the returned values, not the component's raw result.
                if (verifyCertificate.PKCS1Verify(sourceStr, signedData).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    result = StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    result = StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451542) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signedData + StringTable.StringTable.GetString2(94774) + pCert + StringTable.StringTable.GetString2(94796) + sourceStr);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Reads none of its arguments and always returns the same table string as DataVerify's
        /// non-matching branch.
        /// </summary>
        public override string DataVerifyOnServer(string signData, string pCert, string sourceData)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Returns the encryption certificate's Content property, loading that certificate first if
        /// none is cached; an empty string means the load or the read failed.
        /// </summary>
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                result = this.encryptCertificate.Content;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451568) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Encrypts encryptSK with a public key, chunk by chunk. The certificate comes from a file
        /// when xsSKHandle names an existing file, and from the store otherwise. Each encrypted
        /// chunk is followed by a table-supplied separator, and trailing underscore characters are
        /// trimmed from the joined text. GetDecryptSK splits on the same separator. A null
        /// encryptSK throws before any try block, so that exception reaches the caller.
        /// </summary>
        public override string GetEncryptSK(string encryptSK, string xsSKHandle)
        {
            this.ShowLog(StringTable.StringTable.GetString2(3451610));
            string encryptedKey = "";
            List<string> chunks = new List<string>();
            // For a 250-character key the loop runs 250/100 = 2 times, taking characters 0–99 and
            // 100–199, and the remainder check adds 200–249. A 300-character key gives exactly
            // three chunks and no remainder. Keys of 100 characters or fewer, including an empty
            // one, become a single chunk.
            if (encryptSK.Length > 100)
            {
                string chunk = "";
                int chunkIndex = 0;
                while (chunkIndex < encryptSK.Length / 100)
                {
                    chunk = encryptSK.Substring(chunkIndex * 100, 100);
                    chunks.Add(chunk);
                    chunkIndex++;
                }
                if (chunkIndex * 100 < encryptSK.Length)
                {
                    chunk = encryptSK.Substring(chunkIndex * 100, encryptSK.Length - chunkIndex * 100);
                    chunks.Add(chunk);
                }
            }
            else
            {
                chunks.Add(encryptSK);
            }
            encryptedKey = "";
            string result;
            // The file branch never touches encryptCertificate, so a key encrypted this way can
            // only be read back by whoever holds the private key of the file's certificate.
            if (System.IO.File.Exists(xsSKHandle))
            {
                try
                {
                    this.ShowLog(StringTable.StringTable.GetString2(3451628));
                    // Removes five table-supplied substrings from the file text before handing the
                    // rest to CreateCertificateBase64.
                    string certBase64 = System.IO.File.ReadAllText(xsSKHandle).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80340), "");
                    certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80346), "");
                    // This branch uses the collection created by CAInit and does not create one
                    // when it is missing.
                    CertificateLib.CertificateXClass fileCertificate = (CertificateLib.CertificateXClass)this.certificateCollection.CreateCertificateBase64(certBase64);
                    foreach (string keyChunk in chunks)
                    {
                        encryptedKey = encryptedKey + fileCertificate.PublicEncrypt(keyChunk) + StringTable.StringTable.GetString2(68794);
                    }
                    // Only underscore characters are trimmed, so whether the final separator is
                    // fully removed depends on the separator's text.
                    encryptedKey = encryptedKey.TrimEnd(new char[]
                    {
                        '_'
                    });
                    this.ShowLog(StringTable.StringTable.GetString2(3451660) + encryptedKey);
                    result = encryptedKey;
                }
                catch (Exception ex)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451682) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog(StringTable.StringTable.GetString2(3451716));
                    // Reloads on every call, so a store with several matching certificates shows
                    // the selection dialog each time. If nothing is found and no certificate was
                    // cached earlier, PublicEncrypt throws and the catch returns an empty string.
                    this.LoadEncryptCertificate();
                    foreach (string keyChunk in chunks)
                    {
                        encryptedKey = encryptedKey + this.encryptCertificate.PublicEncrypt(keyChunk) + StringTable.StringTable.GetString2(68794);
                    }
                    this.ShowLog(StringTable.StringTable.GetString2(3451748) + encryptedKey.TrimEnd(new char[]
                    {
                        '_'
                    }));
                    result = encryptedKey.TrimEnd(new char[]
                    {
                        '_'
                    });
                }
                catch (Exception ex2)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451770) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads the encryption certificate and splits the input on the separator used by
        /// GetEncryptSK. It then private-decrypts each piece, base64-decodes the result and appends
        /// its UTF-8 text to the session key. If any piece decrypts to an empty string, the whole
        /// call returns an empty string, discarding the pieces already decoded.
        /// </summary>
        public override string GetDecryptSK(string encryptsk)
        {
            string decryptedChunk = "";
            string sessionKey = "";
            byte[] keyBytes = null;
            // The full encrypted input is written to ShowLog before any work starts.
            this.ShowLog(StringTable.StringTable.GetString2(3451804) + encryptsk);
            string result;
            try
            {
                this.LoadEncryptCertificate();
                string[] encryptedChunks = encryptsk.Split(new string[]
                {
                    StringTable.StringTable.GetString2(68794)
                }, StringSplitOptions.None);
                foreach (string encryptedChunk in encryptedChunks)
                {
                    decryptedChunk = this.encryptCertificate.PrivateDecrypt(encryptedChunk);
                    if (decryptedChunk == "")
                    {
                        return "";
                    }
                    // Each decrypted piece must itself be base64 text. Invalid text throws
                    // FormatException, which the catch turns into an empty result, and an empty
                    // decoded array adds nothing.
                    keyBytes = Convert.FromBase64String(decryptedChunk);
                    if (keyBytes != null && keyBytes.Length != 0)
                    {
                        sessionKey += Encoding.UTF8.GetString(keyBytes);
                    }
                }
                this.ShowLog(StringTable.StringTable.GetString2(3451820));
                result = sessionKey;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3451834) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Assembles a client script from table strings, one AppendLine per line, so the order of
        /// the calls is the order of the output. The configured issuer goes into two lines, and an
        /// appSettings value, or a table default when the setting is missing or empty, goes into
        /// two others.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string value = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2264930)];
            string issuer = this.GetIssuer();
            if (string.IsNullOrEmpty(value))
            {
                value = StringTable.StringTable.GetString2(2264962);
            }
            script.AppendLine(StringTable.StringTable.GetString2(1224254));
            script.AppendLine(StringTable.StringTable.GetString2(846156));
            script.AppendLine(StringTable.StringTable.GetString2(1342926) + issuer + StringTable.StringTable.GetString2(2133432));
            script.AppendLine(StringTable.StringTable.GetString2(1344042) + issuer + StringTable.StringTable.GetString2(2134040));
            script.AppendLine(StringTable.StringTable.GetString2(1345148));
            script.AppendLine(StringTable.StringTable.GetString2(1740586));
            script.AppendLine(StringTable.StringTable.GetString2(2134644));
            script.AppendLine(StringTable.StringTable.GetString2(1346122));
            script.AppendLine(StringTable.StringTable.GetString2(1346454));
            script.AppendLine(StringTable.StringTable.GetString2(2135164) + value + StringTable.StringTable.GetString2(3451864));
            script.AppendLine(StringTable.StringTable.GetString2(1347168));
            script.AppendLine(StringTable.StringTable.GetString2(1347530));
            script.AppendLine(StringTable.StringTable.GetString2(2135722) + value + StringTable.StringTable.GetString2(2135894));
            script.AppendLine(StringTable.StringTable.GetString2(1230198));
            script.AppendLine(StringTable.StringTable.GetString2(2136148));
            script.AppendLine(StringTable.StringTable.GetString2(3452296));
            script.AppendLine(StringTable.StringTable.GetString2(3453500));
            script.AppendLine(StringTable.StringTable.GetString2(3454376));
            script.AppendLine(StringTable.StringTable.GetString2(1035426));
            script.AppendLine(StringTable.StringTable.GetString2(1233652));
            return script;
        }

        /// <summary>
        /// Builds a markup fragment of four fixed table strings, each on its own line.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(1235036));
            html.AppendLine(StringTable.StringTable.GetString2(1038612));
            html.AppendLine(StringTable.StringTable.GetString2(113762));
            html.AppendLine(StringTable.StringTable.GetString2(275910));
            return html;
        }

        /// <summary>
        /// Returns a new, empty builder, so this provider contributes no extra script here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string for the certificate type.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Creates a COM certificate object and returns the device serial for argument 0 as text.
        /// Failures are logged and rethrown with throw ex, which restarts the stack trace in this
        /// method, so the original trace appears only in the log.
        /// </summary>
        public override string GetDeviceNum()
        {
            string result;
            try
            {
                HSICCERTXLib.CertXClass certXClass = new HSICCERTXLib.CertXClass();
                result = certXClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3454698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Adds the ActiveX control to a new Form between BeginInit and EndInit, which gives it a
        /// container before any method is called. It then applies the license string and reads
        /// serial 4. The Form is not kept, the control is disposed after reading, and a null serial
        /// becomes an empty string. Exceptions are logged and rethrown.
        /// </summary>
        public override string GetDeviceNumWithLic(string epLic)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            string result;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                new Form
                {
                    Controls = 
                    {
                        axOcxToChen
                    }
                };
                axOcxToChen.EndInit();
                axOcxToChen.XSAddAboutLicense(epLic);
                string text = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                if (text == null)
                {
                    text = "";
                }
                result = text;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3454698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Returns false and reads no state.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Hosts a document control on a new Form the same way as GetDeviceNumWithLic and calls
        /// CheckUserPin with first argument 28. Returns 1 when the control answers 1, 0 for any
        /// other answer, and 2 when an exception occurs, so callers can tell a rejected PIN from a
        /// failure. The error goes to both ShowLog and WriteLog.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            int result;
            try
            {
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                if (axDocEdit.CheckUserPin(28, pin, "") == 1)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2882210) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2882210) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3451192) + ex.StackTrace);
                result = 2;
            }
            return result;
        }

        /// <summary>
        /// Returns a fixed value of 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary of three fixed table-string pairs on every call, so a caller can
        /// change it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(799300)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(802280)
                }
            };
        }

        /// <summary>
        /// Fills progIds with two empty strings, which GetProgID returns.
        /// </summary>
        public CertificateProvider13()
        {
            this.progIds = new string[]
            {
                "",
                ""
            };
        }

        /// <summary>
        /// Used by SignData and the signing-side getters. Null until LoadSigningCertificate finds a
        /// match; CAClose clears it.
        /// </summary>
        private CertificateLib.CertificateXClass signingCertificate;

        /// <summary>
        /// Used by GetCertEncrypt, GetEncryptSK's store branch and GetDecryptSK. Null until
        /// LoadEncryptCertificate finds a match; CAClose clears it.
        /// </summary>
        private CertificateLib.CertificateXClass encryptCertificate;

        /// <summary>
        /// Search and factory object shared by both loaders, GetEncryptSK and DataVerify. It is
        /// created by CAInit, or by DataVerify when missing, and cleared by CAClose.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass certificateCollection;

        /// <summary>
        /// Returned by reference from GetProgID.
        /// </summary>
        private string[] progIds;
    }
}
