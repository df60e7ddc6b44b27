/*
 * Adapts a hosted ActiveX control to the CommonCA interface. CAInit creates the control inside a
 * new Form. CertInit runs the control's initialisation member and caches a success flag and an
 * info string. Most other members call control methods by name through reflection and turn the
 * results into strings or status codes. The control, its form, the flag and the info string are
 * shared state, and CAClose clears all four. CheckUserPin and GetDeviceNum each build a separate
 * control of their own and leave the shared one alone. Most failures are logged and returned as an
 * empty string or a fixed status value rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using AxCryptoKitJNSCtrlLib;
using CaContracts;
using NorvoBex;
using CryptoKitBridge;

namespace CryptoKitBridge
{
    internal class CryptoKitCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Native export bound at call time from the named DLL. The return is marshalled as a BSTR,
        /// which the interop marshaller converts to a managed string and frees. GetCertUnitName
        /// returns it directly.
        /// </summary>
        [DllImport("CryptoKit.JNS.dll", EntryPoint = "GetComName", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string GetComName();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 226;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see. The constructor fills both slots with empty strings.
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int option)
        {
            try
            {
                // Cached certificate state is reset first, so a repeated init never reports the
                // previous session's flag or info string, even if control creation below throws.
                this.certInitialized = false;
                this.certInfo = "";
                // BeginInit and EndInit bracket setup as ISupportInitialize requires, and adding
                // the control to a Form gives it a container. The form is kept in hostForm so it
                // stays referenced as long as the control.
                this.cryptoKitCtrl = new AxCryptoKitJNSCtrl();
                this.cryptoKitCtrl.BeginInit();
                this.hostForm = new Form();
                this.hostForm.Controls.Add(this.cryptoKitCtrl);
                this.cryptoKitCtrl.EndInit();
                // Returns 1 once the control is set up; an exception gives 0 after logging.
                return 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561460) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only references are cleared. After this, every member that uses cryptoKitCtrl hits a
            // null reference and falls into its catch until CAInit runs again.
            this.cryptoKitCtrl = null;
            this.certInitialized = false;
            this.certInfo = "";
            this.hostForm = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int option, string param1, string param2)
        {
            try
            {
                // The same three empty strings go to both reflected calls; option, param1 and
                // param2 are not passed on.
                string[] initArgs = new string[] { "", "", "" };
                // Convert.ToBoolean turns the control's return into the flag: a non-zero number or
                // the text "True" counts as success, and other text throws into the catch. The
                // second call stores its result in certInfo even when the first reported failure.
                this.certInitialized = Convert.ToBoolean(this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, initArgs));
                this.certInfo = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, initArgs).ToString();
                // Only the flag decides the return code; certInfo is not checked.
                if (this.certInitialized)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561520) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
                // A failure here is also shown in a message box, which is modal and blocks the
                // calling thread until it is dismissed.
                MessageBox.Show(StringTable.StringTable.GetString2(2561520) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // GetCertSN, GetCertValidDate, GetCertDN and GetCertConext all invoke this same
                // member name, each with a different single argument.
                object serialNumber = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    StringTable.StringTable.GetString2(81956)
                });
                // A null return from the control throws in ToString and lands in the catch, so
                // null and empty both give an empty string.
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    return serialNumber.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // The name comes from the native export rather than the control, so this works
                // before CAInit. A missing DLL or entry point throws, is logged, and gives an
                // empty string.
                return CryptoKitCertProvider.GetComName();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561588) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The control's value is returned as text with no parsing; a null result throws in
                // ToString and gives an empty string.
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    StringTable.StringTable.GetString2(94392)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561626) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                // Uses the same reflected member and error handling as GetCertValidDate and
                // differs only in the argument string.
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    StringTable.StringTable.GetString2(94454)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561666) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // GetCertEncrypt passes this same argument string to a different control member.
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561706) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                // Runs the initialisation member lazily when CertInit was skipped or failed.
                // Signing still proceeds if the flag stays false, so the control's own result
                // decides what comes back.
                if (!this.certInitialized)
                {
                    this.certInitialized = Convert.ToBoolean(this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                    {
                        "",
                        "",
                        ""
                    }));
                }
                // The data string is passed unchanged and the flag argument is not used. Any
                // exception gives an empty signature.
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    data
                }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry appends the input data after the stack trace.
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561748) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signedValue, short option1, string option2, short option3, short option4)
        {
            try
            {
                // The control's check receives only signedValue; data, cert and the four option
                // arguments are not passed. Its result, converted with Convert.ToBoolean, selects
                // one of two fixed strings, and an exception gives the same string as a false
                // result.
                if (Convert.ToBoolean(this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    signedValue
                })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561774) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signedValue);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signedValue)
        {
            string value = "";
            // The target address is read from appSettings. If the key is absent, value stays empty
            // and the empty address goes to UploadValues, where whatever is thrown is caught
            // below.
            if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
            {
                value = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
            }
            // Posts four form fields, two of them fixed, and returns success only if the response,
            // decoded with the system default code page, contains the marker string. Any other
            // response counts as failure.
            WebClient webClient = new WebClient();
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add(StringTable.StringTable.GetString2(2550334), StringTable.StringTable.GetString2(2561800));
            nameValueCollection.Add(StringTable.StringTable.GetString2(2550396), StringTable.StringTable.GetString2(2561836));
            nameValueCollection.Add(StringTable.StringTable.GetString2(2550556), signedValue);
            nameValueCollection.Add(StringTable.StringTable.GetString2(2550506), data);
            try
            {
                // UploadValues sends the collection as an HTML form post, with the table string as
                // the HTTP method. The reply bytes are decoded with Encoding.Default, so matching
                // depends on the machine's code page.
                byte[] byteArray = webClient.UploadValues(value, StringTable.StringTable.GetString2(82436), nameValueCollection);
                // The two result strings are the same two that DataVerify returns. A network or
                // HTTP error lands in the catch and gives the same string as a reply without the
                // marker.
                if (Encoding.Default.GetString(byteArray).Contains(StringTable.StringTable.GetString2(132)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561872) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return StringTable.StringTable.GetString2(11324);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a different control member from the GetCert readers, using the argument
                // that GetCertConext passes. GetEncryptSK uses this result as the certificate when
                // no file is found.
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561904) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certFile)
        {
            string stringA;
            // Both branches call the same encryption member with the data and a certificate
            // string. One branch reads the certificate from the file; the other re-runs the info
            // member and then takes the certificate from GetCertEncrypt.
            if (File.Exists(certFile))
            {
                base.ShowLog(StringTable.StringTable.GetString2(2561946));
                // Each Replace removes every occurrence of its substring, applied in this order.
                // File.ReadAllText honours a byte-order mark and otherwise assumes UTF-8.
                string cert = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                cert = cert.Replace(StringTable.StringTable.GetString2(80340), "");
                cert = cert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    stringA = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                    {
                        data,
                        cert
                    }).ToString();
                }
                catch (Exception ex)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2561978) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
                    stringA = "";
                }
            }
            else
            {
                base.ShowLog(StringTable.StringTable.GetString2(2562012));
                try
                {
                    // certInfo is refreshed before GetCertEncrypt runs. An error inside
                    // GetCertEncrypt is not seen here because that method returns an empty string,
                    // which is then passed on as the certificate.
                    this.certInfo = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                    {
                        "",
                        "",
                        ""
                    }).ToString();
                    stringA = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                    {
                        data,
                        this.GetCertEncrypt()
                    }).ToString();
                }
                catch (Exception ex2)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2562044) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex2.StackTrace);
                    stringA = "";
                }
            }
            // Empty after any failure on either branch.
            return stringA;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Refreshes certInfo with the same member and three empty strings as CertInit
                // before decrypting. The decryption call receives only the data string.
                this.certInfo = this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    "",
                    "",
                    ""
                }).ToString();
                return this.cryptoKitCtrl.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, this.cryptoKitCtrl, new string[]
                {
                    data
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2562078) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Output is a fixed sequence of string-table entries, each ended by AppendLine, so the
            // order of these calls is the line order of the result. No instance state is read.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(2562108));
            script.AppendLine(StringTable.StringTable.GetString2(2562208));
            script.AppendLine(StringTable.StringTable.GetString2(2562478));
            script.AppendLine(StringTable.StringTable.GetString2(2562688));
            script.AppendLine(StringTable.StringTable.GetString2(2562920));
            script.AppendLine(StringTable.StringTable.GetString2(2499104));
            script.AppendLine(StringTable.StringTable.GetString2(2563286));
            script.AppendLine(StringTable.StringTable.GetString2(2563646));
            script.AppendLine(StringTable.StringTable.GetString2(2564040));
            script.AppendLine(StringTable.StringTable.GetString2(98328));
            script.AppendLine(StringTable.StringTable.GetString2(2564380));
            script.AppendLine(StringTable.StringTable.GetString2(2564702));
            script.AppendLine(StringTable.StringTable.GetString2(2565058));
            script.AppendLine(StringTable.StringTable.GetString2(2565516));
            script.AppendLine(StringTable.StringTable.GetString2(2565838));
            script.AppendLine(StringTable.StringTable.GetString2(2566270));
            script.AppendLine(StringTable.StringTable.GetString2(2566660));
            script.AppendLine(StringTable.StringTable.GetString2(2566812));
            script.AppendLine(StringTable.StringTable.GetString2(102530));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two fixed entries, each ended by a newline; no state is read.
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(2567192));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            // HttpContext.Current is null outside an ASP.NET request, and the property access then
            // throws out of this method, which has no catch.
            string.Concat(HttpContext.Current.Request.ApplicationPath, StringTable.StringTable.GetString2(188912));
            script.AppendLine(StringTable.StringTable.GetString2(2567414));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Builds a throwaway control in its own Form instead of using cryptoKitCtrl, so this
            // works without CAInit and leaves shared state untouched.
            AxCryptoKitJNSCtrl axCryptoKitJNSCtrl = null;
            Form form = null;
            int result;
            try
            {
                axCryptoKitJNSCtrl = new AxCryptoKitJNSCtrl();
                axCryptoKitJNSCtrl.BeginInit();
                form = new Form();
                form.Controls.Add(axCryptoKitJNSCtrl);
                axCryptoKitJNSCtrl.EndInit();
                // verifyPIN returning 0 gives 0, and any other value gives 1; for example, 5 gives
                // 1. An exception gives 2 after logging. The early return still runs the finally
                // block, so the form is closed on every path.
                if (axCryptoKitJNSCtrl.verifyPIN(pin) == 0)
                {
                    return 0;
                }
                result = 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2567636) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
                result = 2;
            }
            finally
            {
                // form is null only when an exception came before it was assigned.
                if (form != null)
                {
                    form.Close();
                    form = null;
                }
                axCryptoKitJNSCtrl = null;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxCryptoKitJNSCtrl axCryptoKitJNSCtrl = null;
            Form form = null;
            string result;
            try
            {
                axCryptoKitJNSCtrl = new AxCryptoKitJNSCtrl();
                axCryptoKitJNSCtrl.BeginInit();
                form = new Form();
                form.Controls.Add(axCryptoKitJNSCtrl);
                axCryptoKitJNSCtrl.EndInit();
                // The control is disposed right after this read, before finally closes the form.
                string devKeyNumInfo = axCryptoKitJNSCtrl.GetDevKeyNumInfo();
                axCryptoKitJNSCtrl.Dispose();
                // A null device string is normalised to empty, so callers see the same value for
                // none and blank.
                if (devKeyNumInfo == null)
                {
                    devKeyNumInfo = "";
                }
                result = devKeyNumInfo;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2567670) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2561492) + ex.StackTrace);
                // The error is rethrown after logging, so callers must handle it. The finally
                // block still closes the form before the exception leaves the method.
                throw ex;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                    form = null;
                }
                axCryptoKitJNSCtrl = null;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new three-entry dictionary is built on each call, so callers may change it without
            // affecting later calls. If two key entries held the same text, the initializer's Add
            // would throw ArgumentException.
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(2503592)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(2505636)
                }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CryptoKitCertProvider()
        {
            // Both program IDs are empty strings, so GetProgID returns two empty strings.
            this.progIds = new string[2];
            this.progIds[0] = "";
            this.progIds[1] = "";
        }

        private string[] progIds;

        /// <summary>
        /// Set by CertInit, or lazily by SignData, and read only by SignData; cleared by CAInit and
        /// CAClose.
        /// </summary>
        private bool certInitialized;

        /// <summary>
        /// Holds the text from the control's info member. It is written by CertInit, GetEncryptSK
        /// and GetDecryptSK, cleared by CAInit and CAClose, and not read in this class.
        /// </summary>
        private string certInfo;

        /// <summary>
        /// Container for cryptoKitCtrl, kept so the two share a lifetime; only CAInit sets it.
        /// </summary>
        private Form hostForm;

        /// <summary>
        /// Shared control behind the reflected calls; it is null before CAInit and after CAClose.
        /// </summary>
        private AxCryptoKitJNSCtrl cryptoKitCtrl;
    }
}
