/*
 * Wraps one COM component, created from a class ID held in the string table, behind the CommonCA
 * overrides. Certificate reading, signing, verification and session-key encryption each become a
 * late-bound InvokeMember call on that shared object. CAInit must run first to fill comObject;
 * DataVerifyOnServer is the only member that creates its own instance when the field is null, and
 * CAClose drops it. Every COM call site catches any exception, writes the message and stack trace
 * through WriteLog, and returns a fallback such as 0, an empty string or a fixed string-table
 * entry instead of throwing. The remaining overrides return fixed values or script text assembled
 * from string-table entries.
 */
using CaContracts;
using NorvoBex;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace CertificateProviders4
{
    /// <summary>
    /// Marks the class obsolete for code that references it; its message refers callers to the CA
    /// group for details and has no effect at run time.
    /// </summary>
    [System.ObsoleteAttribute("作废，具体咨询CA组")]
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{
		/// <summary>
		/// The single late-bound COM instance that every reflective call goes through. While it is
		/// null, before CAInit succeeds or after CAClose, the GetType call on it throws a
		/// NullReferenceException, which the surrounding catch logs before returning that method's
		/// fallback.
		/// </summary>
		private object comObject;
		/// <summary>
		/// CertInit makes its COM call with argument 1 only while this field is null.
		/// </summary>
		private object signCert;
		/// <summary>
		/// CertInit makes its COM call with argument 2 only while this field is null.
		/// </summary>
		private object encryptCert;
		/// <summary>
		/// Filled once by the constructor; GetProgID hands out this same array rather than a copy,
		/// so a caller that changes it changes what later callers see.
		/// </summary>
		private string[] progIds;

        public override int CAType()
        {
            // A fixed type code that never touches the COM object, so it is valid before CAInit.
            return 76;
        }
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override int CAInit(int mode)
        {
			try
			{
				// GetTypeFromCLSID resolves the registered COM class and CreateInstance starts it.
				// If either throws, for example because the class is not registered, the catch
				// logs the error and the method returns 0, leaving comObject unchanged; 1 means
				// the object was created.
				Type typeFromCLSID = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
				this.comObject = System.Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (System.Exception ex)
			{
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(104872) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
			}
			return 0;
		}
        public override void CAClose()
        {
            this.comObject = null;
        }
        /// <summary>
        /// Invokes the same COM member up to twice, first with 1 and then with 2, each time only if
        /// the matching field is null. An exception in either call skips the rest, is logged and
        /// yields 0; otherwise the result is 1.
        /// </summary>
        public override int CertInit(int mode, string pin, string option)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        1
                    });
                }
                if (this.encryptCert == null)
                {
                    this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        2
                    });
                }
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(104952) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Calls a parameterless COM member and turns its result into text with ToString. A
                // null result or a missing COM object throws inside the try, so the caller gets an
                // empty string and a log entry; the getters below follow the same pattern.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(104982), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105004) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105038), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105072) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105108), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105144) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string field)
        {
            try
            {
                // The field argument is not passed to the COM member, so every call returns the
                // same DN text.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105182), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105204) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105242), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105274) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string data, short flag)
        {
            try
            {
                // Sends data together with a fixed second argument of 0 and returns the result as
                // text. On failure the log entry also carries the input data, appended after
                // string entry 94638.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    data,
                    0
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105334) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }
        public override string DataVerify(string data, string cert, string signedData, short flag, string option, short type1, short type2)
        {
            try
            {
                // Arguments go in this order: data, an empty string, signedData, then 1, 0, 0, 0.
                // InvokeMember passes these as boxed Int32 values.
                string verifyResult = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    data,
                    "",
                    signedData,
                    1,
                    0,
                    0,
                    0
                }).ToString();
                // A result equal to entry 69826 returns entry 11324. Any other result, including
                // an empty one, returns 69826. The catch also returns 69826.
                if (!string.IsNullOrEmpty(verifyResult) && verifyResult == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The error log appends data, cert and signedData after their own labelled
                // string-table entries, so failed inputs can be inspected.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105382) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signedData);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        public override string DataVerifyOnServer(string data, string cert, string signedData)
        {
            try
            {
                // Creates the COM object here when it is missing, using a different string-table
                // class ID from CAInit's, so this method can run without CAInit. The new instance
                // stays in comObject for later calls until CAClose.
                if (this.comObject == null)
                {
                    Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(105406)));
                    this.comObject = System.Activator.CreateInstance(typeFromCLSID);
                }
                // Calls the same member as DataVerify, but converts the arguments first, so the
                // late-bound call receives Int16 and String values where DataVerify sends Int32
                // values.
                string verifyResult = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    data,
                    "",
                    signedData,
                    System.Convert.ToInt16(1),
                    System.Convert.ToString(0),
                    System.Convert.ToInt16(0),
                    System.Convert.ToInt16(0)
                }).ToString();
                // The string pair is the reverse of DataVerify's. A result equal to entry 69826
                // returns 69826, and any other result returns 11324. The catch below also returns
                // 11324.
                if (!string.IsNullOrEmpty(verifyResult) && System.Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105482) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105512), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105550) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string sessionKey, string certFile)
        {
            string encryptedKey = "";
            // File.Exists returns false for a null, empty or missing path, so those cases take the
            // else branch, which sends only the session key to a different COM member.
            if (System.IO.File.Exists(certFile))
            {
                ShowLog(StringTable.StringTable.GetString2(105590));
                // Reads the whole file and removes every occurrence of three string-table entries
                // before the call. The read sits outside the try, so an I/O failure here reaches
                // the caller instead of the log.
                string skEncAsBase = System.IO.File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                try
                {
                    // Arguments go in this order: the stripped file text, 0, the session key, 0.
                    encryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105620), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        skEncAsBase,
                        0,
                        sessionKey,
                        0
                    }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105654) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(105686));
                try
                {
                    encryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105716), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        sessionKey
                    }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105744) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                    return "";
                }
            }
            // encryptedKey is replaced only after a COM call succeeds. Both catch blocks return
            // early, so a failure always yields an empty string.
            return encryptedKey;
        }
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Passes the encrypted key as the only argument; a null result or a COM error
                // comes back as an empty string.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74504), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    encryptedKey
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(105776) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(104902) + ex.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // UseCustomLayOut is inherited and chooses between two scripts of 17 lines each. Both
            // share the first two lines, the eleventh and the last five, and differ in the rest.
            // AppendLine adds a newline after each entry.
            if (UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(105804));
                script.AppendLine(StringTable.StringTable.GetString2(105872));
                script.AppendLine(StringTable.StringTable.GetString2(106260));
                script.AppendLine(StringTable.StringTable.GetString2(106530));
                script.AppendLine(StringTable.StringTable.GetString2(106808));
                script.AppendLine(StringTable.StringTable.GetString2(107068));
                script.AppendLine(StringTable.StringTable.GetString2(107334));
                script.AppendLine(StringTable.StringTable.GetString2(107600));
                script.AppendLine(StringTable.StringTable.GetString2(107840));
                script.AppendLine(StringTable.StringTable.GetString2(108106));
                script.AppendLine(StringTable.StringTable.GetString2(108380));
                script.AppendLine(StringTable.StringTable.GetString2(108670));
                script.AppendLine(StringTable.StringTable.GetString2(108946));
                script.AppendLine(StringTable.StringTable.GetString2(109306));
                script.AppendLine(StringTable.StringTable.GetString2(109578));
                script.AppendLine(StringTable.StringTable.GetString2(109886));
                script.AppendLine(StringTable.StringTable.GetString2(110132));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(105804));
                script.AppendLine(StringTable.StringTable.GetString2(105872));
                script.AppendLine(StringTable.StringTable.GetString2(110340));
                script.AppendLine(StringTable.StringTable.GetString2(110688));
                script.AppendLine(StringTable.StringTable.GetString2(111046));
                script.AppendLine(StringTable.StringTable.GetString2(111398));
                script.AppendLine(StringTable.StringTable.GetString2(111758));
                script.AppendLine(StringTable.StringTable.GetString2(112116));
                script.AppendLine(StringTable.StringTable.GetString2(112434));
                script.AppendLine(StringTable.StringTable.GetString2(112778));
                script.AppendLine(StringTable.StringTable.GetString2(108380));
                script.AppendLine(StringTable.StringTable.GetString2(113132));
                script.AppendLine(StringTable.StringTable.GetString2(108946));
                script.AppendLine(StringTable.StringTable.GetString2(109306));
                script.AppendLine(StringTable.StringTable.GetString2(109578));
                script.AppendLine(StringTable.StringTable.GetString2(109886));
                script.AppendLine(StringTable.StringTable.GetString2(110132));
            }
            return script;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Both entries are appended in this order, each followed by a newline.
            html.AppendLine(StringTable.StringTable.GetString2(113554));
            html.AppendLine(StringTable.StringTable.GetString2(113762));
            return html;
        }
        public override string EpClientAxdName()
        {
            // An empty name is returned whatever the state of the COM object.
            return "";
        }
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder, so callers of this path get no script text.
            return new System.Text.StringBuilder();
        }
        public override int CheckUserPin(string pin)
        {
            // Returns 2 for any pin, including null, without consulting the COM object.
            return 2;
        }
        public override int GetCerType()
        {
            // A constant that does not depend on any certificate the COM object holds.
            return 1;
        }
        public CertificateProvider13()
        {
            // Sets the two ProgIDs once at construction, so GetProgID works before CAInit and
            // after CAClose.
            this.progIds = new string[]
            {
                StringTable.StringTable.GetString2(113970),
                StringTable.StringTable.GetString2(114026)
            };
        }
    }
}
