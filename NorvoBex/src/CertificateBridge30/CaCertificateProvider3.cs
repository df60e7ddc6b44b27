/*
 * Adapts a COM certificate component, created at run time from a class ID, to the CommonCA
 * contract. CAInit creates the object and holds it in certComObject, and GetDeviceNum re-creates
 * it. Most certificate methods first make sure certId is filled, through ReadCertId, then call a
 * COM method by late binding with InvokeMember, taking its name from the string table. certId and
 * certComObject are the only shared state, so CAInit has to run before the certificate, signing
 * and key methods, and CAClose releases the object. Failures are caught, logged and turned into an
 * empty string, 0, 2 or a failure marker instead of being thrown. The class also produces browser
 * script and markup, and can verify signatures on the server when a setting allows it.
 */
using BJCA_SVS_CLIENTCOMLib;
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CertificateBridge30
{
    /// <summary>
    /// Each override catches its own exceptions and returns a neutral value, so callers must check
    /// return values rather than rely on exceptions.
    /// </summary>
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached certificate identifier. An empty value means it has not been read yet; the
        /// constructor and CAInit set it empty, and ReadCertId fills it on first use.
        /// </summary>
        private string certId;

        /// <summary>
        /// Late-bound COM instance behind every certificate call. It stays null until CAInit or
        /// GetDeviceNum creates it, so any call made before then throws NullReferenceException,
        /// which the calling method catches and turns into its fallback value.
        /// </summary>
        private object certComObject;

        /// <summary>
        /// Set in the constructor to a one-element array.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code that identifies this provider; it is returned unchanged.
            return 266;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the array the constructor built, not a copy, so a caller that changes an
            // element changes it here too.
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                // The class ID text comes from the string table. A malformed GUID throws
                // FormatException, and a class that is not registered makes CreateInstance throw;
                // both are caught below and give 0.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
                this.certComObject = Activator.CreateInstance(typeFromCLSID);
                // Clearing the cache makes the next certificate call ask the new object for its
                // identifier.
                this.certId = "";
                return 1;
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace and returns 0 so the caller can see that setup
                // failed.
                ShowLog(StringTable.StringTable.GetString2(1353518) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Releases only the COM reference and keeps certId. Later calls reuse the cached
            // identifier and fail on the null object, returning their fallback values.
            this.certComObject = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certType, string certInfo)
        {
            try
            {
                // Does no work and returns 1 for any arguments.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353582) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadCertId()
        {
            // Logs entry before any lookup, so the log shows each call, including calls answered
            // from the cache.
            ShowLog(StringTable.StringTable.GetString2(918034));
            try
            {
                // Skips the COM round trip once an identifier is cached.
                if (string.IsNullOrEmpty(this.certId))
                {
                    // Calls the parameterless COM method that returns the list text, then converts
                    // the result to a string; a null result throws here and lands in the catch.
                    string userList = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[0]).ToString();
                    ShowLog(StringTable.StringTable.GetString2(918092) + userList);
                    // Only the text before the first separator is used, so the first entry in the
                    // list wins. If no separator is found, IndexOf gives -1, Substring(0, -1)
                    // throws, and the method returns "" with certId still empty.
                    int endIndex = userList.IndexOf(StringTable.StringTable.GetString2(450380));
                    string firstEntry = userList.Substring(0, endIndex);
                    // Keeps everything after the marker, skipping two characters from where the
                    // marker starts. For example, with the marker at index 5 of a 12-character
                    // entry, the start is 7 and the length is 12 - 5 - 2 = 5. If the marker is
                    // missing, IndexOf gives -1, the length becomes one more than the text allows,
                    // and the call throws.
                    this.certId = firstEntry.Substring(firstEntry.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, firstEntry.Length - firstEntry.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);
                }
                return this.certId;
            }
            catch (Exception ex)
            {
                // On failure the result is "" and certId is left unchanged, so the next caller
                // retries the lookup.
                ShowLog(StringTable.StringTable.GetString2(918132) + ex.Message);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string result;
            try
            {
                // Makes sure an identifier is cached before the lookup. If ReadCertId fails,
                // certId stays "" and the COM call receives an empty identifier.
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                // Fetches the certificate content for the cached identifier. GetCertUnitName,
                // GetCertValidDate and GetCertConext use the same method.
                object certContext = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId
                });
                // An empty content string means no certificate was found, which is logged and
                // reported as "". A null result would throw on ToString and also give "".
                if (certContext.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    result = "";
                }
                else
                {
                    // Passes the content and field selector 2 to the COM field reader. The sibling
                    // getters use the same method with selectors 17 and 12.
                    result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        certContext,
                        2
                    }).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353616) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                // Same lookup as GetCertSN; only the field selector and the log message differ.
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                object certContext = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId
                });
                if (certContext.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    result = "";
                }
                else
                {
                    // Reads the field selected by 17 from the certificate content.
                    result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        certContext,
                        17
                    }).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353654) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                // Same identifier and content lookup as GetCertSN.
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                object certContext = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId
                });
                if (certContext.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    result = "";
                }
                else
                {
                    // Reads the field selected by 12, which the lines below treat as text that
                    // starts with an eight-digit date.
                    object validDate = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        certContext,
                        12
                    });
                    // The value must start with year, month and day in that order. For example,
                    // "20301231..." gives "2030", "12" and "31", joined by the separator from the
                    // string table. Text shorter than eight characters throws and the method
                    // returns "".
                    string year = validDate.ToString().Substring(0, 4);
                    string month = validDate.ToString().Substring(4, 2);
                    string day = validDate.ToString().Substring(6, 2);
                    result = year + StringTable.StringTable.GetString2(68788) + month + StringTable.StringTable.GetString2(68788) + day;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353694) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string certContent)
        {
            string result;
            try
            {
                // Ignores certContent and returns a fixed string from the string table.
                result = StringTable.StringTable.GetString2(918304);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353736) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string result;
            try
            {
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                // Returns the raw content string, including "" when none is found. Unlike the
                // field getters, it does not log an empty result.
                result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353778) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            string result;
            try
            {
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                // Signs data with the cached identifier. The flag argument is not used, and the
                // signature is whatever text the COM method returns.
                result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId,
                    data
                }).ToString();
            }
            catch (Exception ex)
            {
                // The failure log includes the input data after the stack trace.
                ShowLog(StringTable.StringTable.GetString2(1353822) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signature, short flag, string extra, short option1, short option2)
        {
            string result;
            try
            {
                // Only cert, data and signature reach the COM method; flag, extra and both options
                // are ignored. If the result cannot be converted by Convert.ToBoolean, the
                // exception is caught and the failure marker is returned.
                bool verified = System.Convert.ToBoolean(this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    cert,
                    data,
                    signature
                }));
                // The two string-table values are this provider's success and failure markers;
                // DataVerifyOnServer and the catch below return the same ones.
                if (verified)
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
                ShowLog(StringTable.StringTable.GetString2(1353850) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                // An exception is reported with the same marker as a failed check, so callers
                // cannot tell the two apart.
                result = StringTable.StringTable.GetString2(69826);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            string result;
            try
            {
                // Verification runs only when the setting exists and equals the expected string.
                // Checking for null first means a missing key falls through to the failure marker.
                if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1353878)] != null && StringTable.StringTable.GetString2(1353906).Equals(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1353878)]))
                {
                    // Uses the early-bound verification engine class instead of the late-bound
                    // certComObject, so this path does not need CAInit.
                    BJCASVSEngineClass bJCASVSEngineClass = new BJCASVSEngineClass();
                    int verifyResult = bJCASVSEngineClass.VerifySignedData(cert, data, signature);
                    // A return of 0 maps to failure and any other value maps to success.
                    if (verifyResult == 0)
                    {
                        result = StringTable.StringTable.GetString2(69826);
                    }
                    else
                    {
                        result = StringTable.StringTable.GetString2(11324);
                    }
                }
                else
                {
                    // With the setting absent or different, every signature is reported as failed,
                    // without any check being made.
                    result = StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one logs through WriteLog at Error level instead
                // of ShowLog.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1353920) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = StringTable.StringTable.GetString2(69826);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                // Fetches the encryption certificate for the cached identifier. The second path of
                // GetEncryptSK calls the same COM method.
                result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1353954) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certFilePath)
        {
            string result;
            string certText;
            // An existing file supplies the recipient certificate; otherwise the card's own
            // encryption certificate is used.
            if (File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(1353998));
                // Reads the file and removes four string-table substrings from the text before it
                // is passed on. The read is outside the try, so file errors reach the caller
                // instead of becoming "".
                certText = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Encrypts sessionKey with the cleaned certificate text.
                    result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        certText,
                        sessionKey
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1354032) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                // Fallback path that uses the card's own certificate.
                ShowLog(StringTable.StringTable.GetString2(1354068));
                try
                {
                    // Calls ReadCertId directly, which returns the cached identifier or fills
                    // certId, then fetches the encryption certificate as GetCertEncrypt does.
                    object encryptCert = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        this.ReadCertId()
                    });
                    // Passes the fetched certificate object, not its string form, to the same
                    // encryption method as the file path.
                    result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                    {
                        encryptCert,
                        sessionKey
                    }).ToString();
                }
                catch (Exception ex2)
                {
                    ShowLog(StringTable.StringTable.GetString2(1354102) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            string result;
            try
            {
                if (string.IsNullOrEmpty(this.certId))
                {
                    this.certId = this.ReadCertId();
                }
                // Decrypts encryptedKey with the cached identifier through the COM method and
                // returns its text result.
                result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
                {
                    this.certId,
                    encryptedKey
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1354138) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // Uses a configured value, or the string-table default when the setting is missing or
            // empty; the value is inserted into one script line.
            string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1354170)];
            if (string.IsNullOrEmpty(text))
            {
                text = StringTable.StringTable.GetString2(1354204);
            }
            // The lines are appended in a fixed order and form one script, so reordering them
            // changes the emitted script.
            script.AppendLine(StringTable.StringTable.GetString2(1354768));
            script.AppendLine(StringTable.StringTable.GetString2(1354804));
            script.AppendLine(StringTable.StringTable.GetString2(1355448));
            script.AppendLine(StringTable.StringTable.GetString2(1355698));
            script.AppendLine(StringTable.StringTable.GetString2(1356306));
            script.AppendLine(StringTable.StringTable.GetString2(1356846));
            script.AppendLine(StringTable.StringTable.GetString2(1357272));
            script.AppendLine(StringTable.StringTable.GetString2(1357722));
            script.AppendLine(StringTable.StringTable.GetString2(98328));
            // The only line with a variable part; the configured value sits between two fixed
            // fragments.
            script.AppendLine(StringTable.StringTable.GetString2(1358264) + text + StringTable.StringTable.GetString2(1358406));
            script.AppendLine(StringTable.StringTable.GetString2(1358812));
            script.AppendLine(StringTable.StringTable.GetString2(1359628));
            script.AppendLine(StringTable.StringTable.GetString2(1360120));
            script.AppendLine(StringTable.StringTable.GetString2(1360560));
            script.AppendLine(StringTable.StringTable.GetString2(1361054));
            script.AppendLine(StringTable.StringTable.GetString2(924614));
            script.AppendLine(StringTable.StringTable.GetString2(1361438));
            return script;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Two fixed lines of page markup, returned in a new builder on each call.
            html.AppendLine(StringTable.StringTable.GetString2(1361718));
            html.AppendLine(StringTable.StringTable.GetString2(1361930));
            return html;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name for this provider.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing is added for this case.
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed value from the string table.
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string data)
        {
            // Returns "" without using data.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            int result;
            try
            {
                // Hosts an ActiveX control in a new form that is never shown. BeginInit, adding it
                // to the form, then EndInit sites the control before its method is called.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Passes 11, the pin and an empty string. A return of 1 maps to 1 and any other
                // value maps to 0.
                if (axDocEdit.CheckUserPin(11, pin, "") == 1)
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
                ShowLog(StringTable.StringTable.GetString2(1362138) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                // Returns 2 for an exception, so callers can tell a failed check (0) from an error
                // (2).
                result = 2;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string result;
            try
            {
                string deviceNum = "";
                // Creates a new COM object and replaces any existing one, so this method also
                // works without CAInit.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
                this.certComObject = Activator.CreateInstance(typeFromCLSID);
                // certId is not cleared first, so a cached identifier is returned without asking
                // the new object.
                string currentCertId = this.ReadCertId();
                // With no marker in the identifier, the result stays "".
                if (currentCertId.Contains(StringTable.StringTable.GetString2(188912)))
                {
                    // Keeps the text after a one-character marker. For example, with the marker at
                    // index 3 of a 7-character identifier, the start is 4 and the length is 7 - 3
                    // - 1 = 3.
                    deviceNum = currentCertId.Substring(currentCertId.IndexOf(StringTable.StringTable.GetString2(188912)) + 1, currentCertId.Length - currentCertId.IndexOf(StringTable.StringTable.GetString2(188912)) - 1);
                }
                result = deviceNum;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1362174) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1353552) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Returns 1 in every case.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new three-entry dictionary from string-table keys and values on each call,
            // so callers may change it freely.
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(1362216)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(1365092)
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // Runs before any field is set.
            Bootstrap.NoOpHelper.Initialize();
            // An empty identifier makes the first certificate call run ReadCertId.
            this.certId = "";
            // Holds one ProgID, which GetProgID returns.
            this.progIds = new string[]
            {
                StringTable.StringTable.GetString2(114026)
            };
        }
    }
}
