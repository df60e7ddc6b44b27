/*
 * Wraps a COM certificate object, created from a CLSID, behind the NorvoBex.CommonCA overrides. It
 * calls that object by late binding through InvokeMember, with method names and selector arguments
 * fetched from the string table by number. CAInit must run first to create certObject. Nearly
 * every other method calls into certObject and, on any exception (including a null object), logs
 * the message and stack trace and returns "" or 0 instead of throwing. Two flags record whether
 * the signing and encryption setup calls have reported success, and CAClose drops the object and
 * clears both flags. The remaining members return fixed values or client script text assembled
 * line by line from string-table entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace CertificateAdapters3
{
    internal class CertificateComAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set once in the constructor to a two-entry array and handed out unchanged by GetProgID,
        /// so callers share this same array instance.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Late-bound COM instance; null before CAInit, after CAClose, or when creation failed.
        /// DataVerifyOnServer recreates it on demand, but no other method does.
        /// </summary>
        private object certObject;

        /// <summary>
        /// Becomes true only when the signing setup call returns a value that Convert.ToBoolean
        /// reads as true. While it stays false, CertInit and SignData repeat the setup on every
        /// call.
        /// </summary>
        private bool signInitialized;

        /// <summary>
        /// Set only by CertInit. GetEncryptSK runs the same encryption setup call without reading
        /// or updating this flag.
        /// </summary>
        private bool encryptInitialized;

        public CertificateComAdapter()
        {
            this.progIds = new string[]
        {
            "",
            ""
        };
        }

        public override int CAType()
        {
            // Fixed code that does not depend on any state of this instance.
            return 90;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override int CAInit(int caType)
        {
            try
            {
                // An invalid GUID string throws here, and a class that cannot be instantiated
                // throws from CreateInstance. Both land in the catch, so a failed init leaves
                // certObject as it was and returns 0.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(395276)));
                this.certObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception ex)
            {
                // The log text is a prefix, the exception message, a newline, a second label and
                // the stack trace; every catch in this class follows the same layout.
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395352) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Once null, calls on certObject throw NullReferenceException, which each method's
            // catch turns into its failure value until CAInit runs again.
            this.certObject = null;
            this.signInitialized = false;
            this.encryptInitialized = false;
        }

        public override int CertInit(int certType, string pin, string certId)
        {
            try
            {
                // Signing setup runs before encryption setup, and each runs only while its flag is
                // false. A false result leaves the flag unset, so the next CertInit retries it.
                // The method still returns 1 when a setup reports false; only an exception yields
                // 0.
                if (!this.signInitialized)
                {
                    // The last argument is a string-table entry; the same four-argument shape is
                    // used by the encryption setup below and in GetEncryptSK.
                    this.signInitialized = Convert.ToBoolean(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    "",
                    "",
                    "",
                    StringTable.StringTable.GetString2(104678)
                }));
                }
                if (!this.encryptInitialized)
                {
                    this.encryptInitialized = Convert.ToBoolean(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    "",
                    "",
                    "",
                    StringTable.StringTable.GetString2(104678)
                }));
                }
                return 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395412) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Every certificate getter calls the same info method (entry 94270) and passes one
                // selector string to choose which field comes back; the COM result is returned via
                // ToString without parsing.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(81956)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Upper-casing makes the Contains check below case-insensitive. This value is used
                // only for that test and is never returned.
                string subject = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(94454)
                }).ToString().ToUpper();
                if (subject.Contains(StringTable.StringTable.GetString2(395480)))
                {
                    // Takes the text before the first comma of another field, then the part after
                    // its first '='. Example: "A=Foo,B=Bar" becomes "A=Foo", then "Foo". If the
                    // part has no '=', index 1 throws and the catch returns "".
                    return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                    {
                        StringTable.StringTable.GetString2(395492)
                    }).ToString().Split(new char[]
                        {
                            ','
                        })[0].Split(new char[]
                        {
                            '='
                        })[1].ToString();
                }
                // Takes the text between the first '@' and the next '|'. Example: "x@Unit|y"
                // becomes "Unit|y", then "Unit". If there is no '@', indexing throws and the catch
                // returns "".
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(395492)
                }).ToString().Split(new char[]
                    {
                        '@'
                    })[1].Split(new char[]
                        {
                        '|'
                })[0].ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395514) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(94392)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string field)
        {
            try
            {
                // Uses the same selector as the upper-cased lookup in GetCertUnitName, but returns
                // the text with its original casing.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(94454)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395592) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Same selector as GetCertEncrypt, but passed to the info method instead of that
                // method's own call.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395632) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string data, short flag)
        {
            try
            {
                // Same lazy setup as in CertInit, so SignData can work without a prior CertInit.
                // Here all four arguments are empty strings.
                if (!this.signInitialized)
                {
                    this.signInitialized = Convert.ToBoolean(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    "",
                    "",
                    "",
                    ""
                }));
                }
                // The sign call takes the data, a fixed string-table selector and false; its
                // result is returned as text.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    data,
                    StringTable.StringTable.GetString2(94602),
                    false
                }).ToString();
            }
            catch (Exception ex)
            {
                // The input data is appended to the error log after the stack trace.
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395674) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        public override string DataVerify(string signedValue, string certValue, string plainText, short mode, string extra, short option1, short option2)
        {
            try
            {
                // Passes plainText first and signedValue second. A true result returns entry
                // 11324; a false result or an exception both fall through to entry 69826.
                if (Convert.ToBoolean(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    plainText,
                    signedValue
                })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395700) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signedValue + StringTable.StringTable.GetString2(94774) + certValue + StringTable.StringTable.GetString2(94796) + plainText);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        public override string DataVerifyOnServer(string signedValue, string certValue, string plainText)
        {
            try
            {
                // Creates the COM object here when it is missing, so this path can run without a
                // prior CAInit.
                if (this.certObject == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(395276)));
                    this.certObject = Activator.CreateInstance(typeFromCLSID);
                }
                // In this method a true result maps to entry 69826, while false, an exception or a
                // failed creation all give entry 11324.
                if (Convert.ToBoolean(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    plainText,
                    signedValue
                })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395726) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
            }
            return StringTable.StringTable.GetString2(11324);
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a separate method (entry 94850) with the same selector GetCertEncrypt
                // shares with GetCertConext.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395758) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string key, string certFile)
        {
            string encryptedKey;
            // Two paths. If the file exists, its text is loaded into the COM object before
            // encrypting. Otherwise the encryption setup is run and the key is encrypted with
            // whatever certificate that setup selects. Both paths return "" on any exception.
            if (File.Exists(certFile))
            {
                this.ShowLog(StringTable.StringTable.GetString2(395800));
                // Four string-table substrings are removed in sequence before the text is handed
                // to the COM object.
                string certContent = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // The load result is discarded; a null return makes ToString throw, which
                    // sends flow to the catch with "" as the result.
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345650), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                    {
                        certContent
                    }).ToString();
                    // Both branches encrypt with the same method and the same fixed second
                    // argument, so only the certificate source differs.
                    encryptedKey = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345682), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                    {
                        key,
                        StringTable.StringTable.GetString2(345728)
                    }).ToString();
                }
                catch (Exception ex)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395832) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                    encryptedKey = "";
                }
            }
            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(395866));
                try
                {
                    // Same call and arguments as the encryption setup in CertInit; its boolean
                    // result is ignored here.
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                    {
                        "",
                        "",
                        "",
                        StringTable.StringTable.GetString2(104678)
                    });
                    encryptedKey = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345682), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                    {
                        key,
                        StringTable.StringTable.GetString2(345728)
                    }).ToString();
                }
                catch (Exception ex2)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395898) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex2.StackTrace);
                    encryptedKey = "";
                }
            }
            return encryptedKey;
        }

        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Decrypts through a separate COM method, passing the same string-table entry that
                // the setup calls use as their last argument.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(395932), BindingFlags.InvokeMethod, null, this.certObject, new object[]
                {
                    encryptedKey,
                    StringTable.StringTable.GetString2(104678)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(395978) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(395384) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The two variants share several entries, including the first, fourth and final five
            // lines, and differ in the rest. Each AppendLine adds a line break, so the order of
            // these calls is the order of the emitted script.
            if (base.UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(346500));
                script.AppendLine(StringTable.StringTable.GetString2(396008));
                script.AppendLine(StringTable.StringTable.GetString2(396308));
                script.AppendLine(StringTable.StringTable.GetString2(396634));
                script.AppendLine(StringTable.StringTable.GetString2(396884));
                script.AppendLine(StringTable.StringTable.GetString2(397210));
                script.AppendLine(StringTable.StringTable.GetString2(398090));
                script.AppendLine(StringTable.StringTable.GetString2(398398));
                script.AppendLine(StringTable.StringTable.GetString2(398734));
                script.AppendLine(StringTable.StringTable.GetString2(398994));
                script.AppendLine(StringTable.StringTable.GetString2(399232));
                script.AppendLine(StringTable.StringTable.GetString2(399498));
                script.AppendLine(StringTable.StringTable.GetString2(399812));
                script.AppendLine(StringTable.StringTable.GetString2(400282));
                script.AppendLine(StringTable.StringTable.GetString2(400664));
                script.AppendLine(StringTable.StringTable.GetString2(401022));
                script.AppendLine(StringTable.StringTable.GetString2(102236));
                script.AppendLine(StringTable.StringTable.GetString2(401356));
                script.AppendLine(StringTable.StringTable.GetString2(110132));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(346500));
                script.AppendLine(StringTable.StringTable.GetString2(401524));
                script.AppendLine(StringTable.StringTable.GetString2(401776));
                script.AppendLine(StringTable.StringTable.GetString2(396634));
                script.AppendLine(StringTable.StringTable.GetString2(402054));
                script.AppendLine(StringTable.StringTable.GetString2(402464));
                script.AppendLine(StringTable.StringTable.GetString2(403380));
                script.AppendLine(StringTable.StringTable.GetString2(403784));
                script.AppendLine(StringTable.StringTable.GetString2(404216));
                script.AppendLine(StringTable.StringTable.GetString2(404566));
                script.AppendLine(StringTable.StringTable.GetString2(404884));
                script.AppendLine(StringTable.StringTable.GetString2(405228));
                script.AppendLine(StringTable.StringTable.GetString2(405626));
                script.AppendLine(StringTable.StringTable.GetString2(400282));
                script.AppendLine(StringTable.StringTable.GetString2(400664));
                script.AppendLine(StringTable.StringTable.GetString2(401022));
                script.AppendLine(StringTable.StringTable.GetString2(102236));
                script.AppendLine(StringTable.StringTable.GetString2(401356));
                script.AppendLine(StringTable.StringTable.GetString2(110132));
            }
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // Two fixed lines, appended in this order to a new builder on each call.
            script.AppendLine(StringTable.StringTable.GetString2(406266));
            script.AppendLine(StringTable.StringTable.GetString2(152290));
            return script;
        }

        public override string EpClientAxdName()
        {
            // No name is supplied for this adapter.
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns a fixed string-table entry and does not touch certObject.
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            // A new empty builder, so callers that append to it get no script from this adapter.
            return new StringBuilder();
        }

        public override int CheckUserPin(string pin)
        {
            // Returns 2 for any pin, including null, without calling the COM object.
            return 2;
        }

        public override int GetCerType()
        {
            // Fixed value regardless of state.
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call with three key/value pairs from the string
            // table. The collection initializer calls Add, so two equal keys would throw
            // ArgumentException.
            return new Dictionary<string, string>
        {
            {
                StringTable.StringTable.GetString2(122908),
                StringTable.StringTable.GetString2(122920)
            },
            {
                StringTable.StringTable.GetString2(122932),
                StringTable.StringTable.GetString2(406488)
            },
            {
                StringTable.StringTable.GetString2(125756),
                StringTable.StringTable.GetString2(408484)
            }
        };
        }
    }
}
