/*
 * Adapts a COM component, created from a CLSID kept in the string table, to the NorvoBex.CommonCA
 * contract for certificate queries, signing, verification, key encryption and browser script
 * output. CAInit creates the component, and the certificate and crypto methods reach it late-bound
 * through Type.InvokeMember, with member names and fixed arguments read from
 * StringTable.GetString2. The expected order is CAInit, then CertInit, then the query, signing and
 * crypto calls, then CAClose; apart from CAInit, only DataVerifyOnServer creates the component
 * when it is missing. The instance shares comObject, the isLoggedIn flag and the cached
 * certificateInfo across calls. Most failures are caught inside each method, logged, and turned
 * into 0, "" or a fixed table string, so callers must check return values instead of catching
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CaContracts;

namespace CertComBridge
{
    /// <summary>
    /// Every CommonCA override here either returns a constant or forwards to the late-bound
    /// component held in comObject.
    /// </summary>
    internal class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to a two-element array of empty strings. GetProgID hands out this
        /// same array reference, so a caller that writes into it changes what later GetProgID calls
        /// return.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Null until CAInit or DataVerifyOnServer assigns it, and null again after CAClose. All
        /// calls go through GetType().InvokeMember, so a member name that the component lacks only
        /// fails at run time, inside the caller's try block.
        /// </summary>
        private object comObject;

        /// <summary>
        /// Caches the result of the login call. Once it is true, CertInit and SignData skip logging
        /// in again until CAClose. While it is false, every call to either method tries again.
        /// </summary>
        private bool isLoggedIn;

        /// <summary>
        /// Starts as "" and is filled at most once per CAInit by CertInit or GetEncryptSK, since
        /// CAClose clears it. After that it is only checked for emptiness, so a component reply of
        /// "" makes the next call ask again.
        /// </summary>
        private string certificateInfo;

        /// <summary>
        /// Returns a fixed code and does not depend on any instance state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 124;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Guid parsing, CLSID lookup and Activator.CreateInstance all run inside the try. A
        /// malformed GUID string, an unregistered class or a failed activation is logged and
        /// reported as 0, and comObject keeps whatever value it had before. A successful call
        /// replaces any existing object without touching isLoggedIn or certificateInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                this.comObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077630) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the reference and resets isLoggedIn and certificateInfo, so the object created by
        /// a later CAInit on the same instance logs in and fetches the certificate info again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            this.comObject = null;
            this.isLoggedIn = false;
            this.certificateInfo = "";
        }

        /// <summary>
        /// Runs the login member only while isLoggedIn is false and fetches certificateInfo only
        /// while it is empty. Both calls pass the same three arguments: one table string and two
        /// empty strings. It returns 1 whenever neither call throws, even if the login reply
        /// converts to false. Called before CAInit, the null comObject throws
        /// NullReferenceException, which is caught, logged, and reported as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string param1, string param2)
        {
            try
            {
                if (!this.isLoggedIn)
                {
                    // Convert.ToBoolean turns the COM reply into the cached flag. A false reply
                    // leaves the flag false, so the next CertInit or SignData tries to log in
                    // again.
                    this.isLoggedIn = Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(1077690),
                        "",
                        ""
                    }));
                }
                if (string.IsNullOrEmpty(this.certificateInfo))
                {
                    // ToString is called on the reply directly, so a null reply throws, is caught
                    // below, and makes CertInit return 0.
                    this.certificateInfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(1077690),
                        "",
                        ""
                    }).ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077708) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Invokes the shared query member (table key 94270) with a single selector argument.
        /// GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext use the same member and
        /// differ only in the selector they pass. Any failure, including a missing comObject, is
        /// logged and gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(81956)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077740) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns only the second '@'-separated field of the reply. For example, "a@b@c" splits
        /// into ["a","b","c"] and yields "b". A reply without '@' gives a one-element array, so
        /// index 1 throws IndexOutOfRangeException, which is caught and turns into "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(94336)
                }).ToString().Split(new char[]
                {
                    '@'
                })[1];
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077776) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes the component's reply through unchanged, so its format is whatever the component
        /// returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(169374)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077814) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The selector is a fixed table string, so the value passed as type does not reach the
        /// component, and every call gets the same reply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string type)
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(94454)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077854) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same selector argument (table key 94510) that GetCertEncrypt passes to a
        /// different member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077894) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Shares the login-on-demand step with CertInit but does not fetch certificateInfo. The
        /// signing member receives the caller's data, a fixed table string and false. On failure
        /// the log line ends with the input data, so that data lands in the log output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short mode)
        {
            try
            {
                if (!this.isLoggedIn)
                {
                    this.isLoggedIn = Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(1077690),
                        "",
                        ""
                    }));
                }
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    data,
                    StringTable.StringTable.GetString2(94602),
                    false
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077936) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// Calls the verification member with signature, a fixed table string and data, and maps
        /// its boolean reply to one of two table strings. An exception gives the same string as a
        /// false reply. The log entry for an exception includes data, cert and signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signature, short option1, string option2, short option3, short option4)
        {
            try
            {
                if (Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    signature,
                    StringTable.StringTable.GetString2(169840),
                    data
                })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1077962) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Unlike the other crypto methods, this one creates comObject from the same CLSID when it
        /// is null, so it works without CAInit. Creating it here does not log in; verification
        /// never calls the login member. As in DataVerify, an exception gives the same string as a
        /// false reply. Errors go through base.WriteLog at Error level rather than ShowLog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            try
            {
                if (this.comObject == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                    this.comObject = Activator.CreateInstance(typeFromCLSID);
                }
                if (Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    signature,
                    StringTable.StringTable.GetString2(169840),
                    data
                })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1077988) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// Returns "" and does not use comObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Uses the same argument as GetCertConext but invokes a different member (table key
        /// 94850). Any failure is logged and gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1078020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses between two component members depending on whether certFilePath names an
        /// existing file. File.Exists returns false for null, empty or missing paths, which sends
        /// the call to the second branch. Each branch first logs a marker naming the path it took.
        /// Each branch fills certificateInfo if it is still empty, then encrypts, and an exception
        /// in either branch is logged and gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certFilePath)
        {
            string result;
            if (File.Exists(certFilePath))
            {
                this.ShowLog(StringTable.StringTable.GetString2(1078062));
                // Reading the file and stripping text happen before the try, so an I/O exception
                // here reaches the caller instead of becoming "". Each Replace removes every
                // occurrence of its table string, and the four removals run in a fixed order.
                string certText = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    if (string.IsNullOrEmpty(this.certificateInfo))
                    {
                        this.certificateInfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                        {
                            StringTable.StringTable.GetString2(1077690),
                            "",
                            ""
                        }).ToString();
                    }
                    // Four-argument form: the stripped certificate text, a fixed table string, the
                    // caller's data, and a second fixed table string (table key 95072).
                    result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        certText,
                        StringTable.StringTable.GetString2(169840),
                        data,
                        StringTable.StringTable.GetString2(95072)
                    }).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(1078094) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                    result = "";
                }
                return result;
            }
            this.ShowLog(StringTable.StringTable.GetString2(1078128));
            try
            {
                if (string.IsNullOrEmpty(this.certificateInfo))
                {
                    this.certificateInfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(1077690),
                        "",
                        ""
                    }).ToString();
                }
                // Two-argument form, used when no certificate file exists: the caller's data and
                // the same trailing table string (key 95072) as the file branch.
                result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    data,
                    StringTable.StringTable.GetString2(95072)
                }).ToString();
            }
            catch (Exception ex2)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1078160) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex2.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Invokes the decryption member with the input and a fixed table string (key 169840), the
        /// same one passed by the verify and file-encrypt calls. Any failure is logged and gives
        /// "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedData)
        {
            try
            {
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, this.comObject, new object[]
                {
                    encryptedData,
                    StringTable.StringTable.GetString2(169840)
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1078194) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1077662) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a new StringBuilder on each call, and each AppendLine adds a trailing newline.
        /// Both branches append 19 table strings. They share the first four, the thirteenth and the
        /// last five, and differ in the rest. base.UseCustomLayOut decides which set of lines is
        /// used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            if (base.UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(169996));
                script.AppendLine(StringTable.StringTable.GetString2(1078224));
                script.AppendLine(StringTable.StringTable.GetString2(1078488));
                script.AppendLine(StringTable.StringTable.GetString2(95964));
                script.AppendLine(StringTable.StringTable.GetString2(416668));
                script.AppendLine(StringTable.StringTable.GetString2(416992));
                script.AppendLine(StringTable.StringTable.GetString2(417358));
                script.AppendLine(StringTable.StringTable.GetString2(417658));
                script.AppendLine(StringTable.StringTable.GetString2(1078786));
                script.AppendLine(StringTable.StringTable.GetString2(172144));
                script.AppendLine(StringTable.StringTable.GetString2(1079050));
                script.AppendLine(StringTable.StringTable.GetString2(417988));
                script.AppendLine(StringTable.StringTable.GetString2(99328));
                script.AppendLine(StringTable.StringTable.GetString2(418298));
                script.AppendLine(StringTable.StringTable.GetString2(418646));
                script.AppendLine(StringTable.StringTable.GetString2(101508));
                script.AppendLine(StringTable.StringTable.GetString2(419038));
                script.AppendLine(StringTable.StringTable.GetString2(102236));
                script.AppendLine(StringTable.StringTable.GetString2(103716));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(169996));
                script.AppendLine(StringTable.StringTable.GetString2(1078224));
                script.AppendLine(StringTable.StringTable.GetString2(1078488));
                script.AppendLine(StringTable.StringTable.GetString2(95964));
                script.AppendLine(StringTable.StringTable.GetString2(347686));
                script.AppendLine(StringTable.StringTable.GetString2(348090));
                script.AppendLine(StringTable.StringTable.GetString2(419396));
                script.AppendLine(StringTable.StringTable.GetString2(419796));
                script.AppendLine(StringTable.StringTable.GetString2(1079320));
                script.AppendLine(StringTable.StringTable.GetString2(1079682));
                script.AppendLine(StringTable.StringTable.GetString2(1079966));
                script.AppendLine(StringTable.StringTable.GetString2(421200));
                script.AppendLine(StringTable.StringTable.GetString2(99328));
                script.AppendLine(StringTable.StringTable.GetString2(421596));
                script.AppendLine(StringTable.StringTable.GetString2(418646));
                script.AppendLine(StringTable.StringTable.GetString2(101508));
                script.AppendLine(StringTable.StringTable.GetString2(419038));
                script.AppendLine(StringTable.StringTable.GetString2(102236));
                script.AppendLine(StringTable.StringTable.GetString2(103716));
            }
            return script;
        }

        /// <summary>
        /// Returns three fixed table lines in a new builder on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(422094));
            script.AppendLine(StringTable.StringTable.GetString2(1080320));
            script.AppendLine(StringTable.StringTable.GetString2(1080530));
            return script;
        }

        /// <summary>
        /// Returns an empty builder, so callers receive no script text from this provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns the same value whatever pin is passed, and does not contact the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        /// <summary>
        /// Constant result that does not depend on the component or any instance state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call, so callers can change it without
        /// affecting later results. The collection initializer calls Add, so if two key lookups
        /// returned the same string, the call would throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                            StringTable.StringTable.GetString2(1080740)
                        },
                        {
                            StringTable.StringTable.GetString2(125756),
                            StringTable.StringTable.GetString2(1082984)
                        }
                    };
        }

        /// <summary>
        /// Sets certificateInfo to "" so the IsNullOrEmpty checks start from an empty cache.
        /// isLoggedIn starts false and comObject starts null by default, so CAInit must run before
        /// any call that uses the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertificateProvider()
        {
            this.progIds = new string[] { "", "" };
            this.certificateInfo = "";
        }
    }
}
