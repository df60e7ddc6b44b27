/*
 * Adapts a COM signing component to the NorvoBex.CommonCA contract; the component is created from
 * a CLSID and then driven only through late-bound reflection calls, with method names and fixed
 * arguments read from StringTable. CAInit creates the component and stores it in signer. The
 * certificate, signing, verification and key methods all call through signer, so CAInit must
 * succeed before they are used, and CAClose drops it. Login state is cached in isInitialized and
 * the chosen certificate in currentCert; CertInit and SignData fill these lazily, and the key
 * methods overwrite currentCert. Most methods catch their own exceptions, log them through
 * WriteLog and return "" or 0 instead of throwing. Two ActiveX controls, each hosted on a
 * throwaway Form, handle PIN checking and the device ID lookup.
 */
namespace CertAuthorityPlugin
{
    using System;
    using System.Reflection;
    using System.Text;
    using System.IO;
    using System.Windows.Forms;
    using CaContracts;
    using NorvoBex;
    using log4net;

    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array as it is; the constructor sets it to two empty strings and
        /// no shown code assigns it again.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// This is null before CAInit and after CAClose. Any method that then dereferences it
        /// throws NullReferenceException inside its try and returns its failure value.
        /// </summary>
        private object signer;
        /// <summary>
        /// This becomes true only when the reflected login call returns something Convert.ToBoolean
        /// reads as true; until then, CertInit and SignData repeat that call. CAClose resets it.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// This holds the string from the certificate-selection or import call. CertInit fetches
        /// one only when this is null or empty, while GetEncryptSK and GetDecryptSK replace it on
        /// every call.
        /// </summary>
        private string currentCert;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // This is a fixed identifier for this provider kind, returned to the host; nothing
            // here interprets it.
            return 0x8f;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            int result;
            try
            {
                // A malformed CLSID string makes the Guid constructor throw FormatException, and
                // an unregistered class makes creation fail; the catch below turns both into a
                // result of 0.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(94008)));
                this.signer = Activator.CreateInstance(typeFromCLSID);
                // 1 means the component exists. No method on it has been called yet, because login
                // happens later in CertInit or SignData.
                result = 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921764) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped and no method on the component is called, so a later
            // CAInit creates a new instance and the next login runs again.
            this.signer = null;
            this.isInitialized = false;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string certFilter, string pin)
        {
            int result;
            try
            {
                // The login call gets three empty strings; mode, certFilter and pin are not among
                // its arguments. If it returns false or 0, the flag stays false and the call is
                // retried on the next CertInit or SignData.
                if (!this.isInitialized)
                {
                    this.isInitialized = Convert.ToBoolean(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        "",
                        "",
                        ""
                    }));
                }
                // A certificate that is already chosen is kept, so repeated CertInit calls do not
                // query the component again. A null return makes ToString throw, which the catch
                // turns into 0.
                if (string.IsNullOrEmpty(this.currentCert))
                {
                    this.currentCert = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        "",
                        "",
                        ""
                    }).ToString();
                }
                // The result is 1 whenever nothing threw, including the case where the login call
                // returned false.
                result = 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921820) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string result;
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all
                // call the same reflected method and differ only in the selector string they pass.
                object serialNumber = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(81956)
                });
                // A null return makes serialNumber.ToString() throw, and the catch then returns
                // "", the same result as an empty string.
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    result = serialNumber.ToString();
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921850) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                // The part after the first '@' is returned; for example, "A@B@C" gives "B". A
                // result with no '@' makes index 1 out of range, so the error is logged and ""
                // returned.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(94336)
                }).ToString().Split(new char[]
                {
                    '@'
                })[1].ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921884) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                // The component's string is returned unparsed, in whatever format the component
                // produces.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(94392)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921920) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            string result;
            try
            {
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(94454)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921958) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string result;
            try
            {
                // This selector is the same one GetCertEncrypt passes, but here it goes to the
                // shared query method.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1921996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signType)
        {
            string result;
            try
            {
                // This is the same lazy login as CertInit, so SignData works without a prior
                // CertInit as long as CAInit created the component.
                if (!this.isInitialized)
                {
                    this.isInitialized = Convert.ToBoolean(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        "",
                        "",
                        ""
                    }));
                }
                // The arguments are the data, a fixed option string and the boolean true. The
                // string form of the component's return value is the result.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    data,
                    StringTable.StringTable.GetString2(94602),
                    true
                }).ToString();
            }
            catch (Exception ex)
            {
                // On failure, the input data is appended to the error log entry and "" is
                // returned.
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922036) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string certificate, string signedData, short verifyType, string extra, short option1, short option2)
        {
            string result;
            try
            {
                // The component's answer is read with Convert.ToBoolean and mapped to one of two
                // fixed StringTable result strings.
                bool verified = Convert.ToBoolean(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    signedData,
                    StringTable.StringTable.GetString2(169840)
                }));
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
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922060) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
                // This is the same string a rejected signature returns, so only the log tells an
                // exception apart from a failed verification.
                result = StringTable.StringTable.GetString2(69826);
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string certificate, string signedData)
        {
            // This always returns the failure string that DataVerify uses; nothing is sent
            // anywhere.
            return StringTable.StringTable.GetString2(69826);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                // This passes the selector that GetCertConext uses, but to a different reflected
                // method; the string form of the result is returned.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922084) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string key, string certFilePath)
        {
            string result;
            // There are two routes. If the file exists, the certificate text is read from it and
            // imported; otherwise the selection call used by CertInit supplies the certificate.
            // Either way, the key is then wrapped by the same reflected call with the same fixed
            // option.
            if (File.Exists(certFilePath))
            {
                // ShowLog reports which of the two branches was taken.
                base.ShowLog(StringTable.StringTable.GetString2(1922124));
                // Four fixed StringTable strings are removed from the file text before import.
                // Each Replace removes every occurrence, not just the first.
                string certText = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // The import result replaces currentCert, so a later CertInit keeps this
                    // certificate instead of selecting another.
                    this.currentCert = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94956), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        certText,
                        StringTable.StringTable.GetString2(169840)
                    }).ToString();
                    // A failure in either the import or the wrap call leaves the result as "".
                    result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        key,
                        StringTable.StringTable.GetString2(95072)
                    }).ToString();
                }
                catch (Exception ex)
                {
                    base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922154) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                base.ShowLog(StringTable.StringTable.GetString2(1922186));
                try
                {
                    // Unlike CertInit, this runs even when currentCert is already set, and it
                    // replaces that value.
                    this.currentCert = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        "",
                        "",
                        ""
                    }).ToString();
                    result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.signer, new object[]
                    {
                        key,
                        StringTable.StringTable.GetString2(95072)
                    }).ToString();
                }
                catch (Exception ex2)
                {
                    base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922216) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            string result;
            try
            {
                // The certificate is selected again before every decrypt, and currentCert is
                // overwritten.
                this.currentCert = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    "",
                    "",
                    ""
                }).ToString();
                // The encrypted key is passed with the same fixed string that DataVerify and the
                // import call use; the string form of the return value is the decrypted result.
                result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, this.signer, new object[]
                {
                    encryptedKey,
                    StringTable.StringTable.GetString2(169840)
                }).ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1922248) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Script text is built from fixed StringTable lines, each followed by a newline. The
            // order of the AppendLine calls is the order of the output lines, and no instance
            // state is used.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(95246));
            script.AppendLine(StringTable.StringTable.GetString2(170066));
            script.AppendLine(StringTable.StringTable.GetString2(170316));
            script.AppendLine(StringTable.StringTable.GetString2(95964));
            script.AppendLine(StringTable.StringTable.GetString2(96216));
            script.AppendLine(StringTable.StringTable.GetString2(1922276));
            script.AppendLine(StringTable.StringTable.GetString2(97148));
            script.AppendLine(StringTable.StringTable.GetString2(97542));
            script.AppendLine(StringTable.StringTable.GetString2(1922722));
            script.AppendLine(StringTable.StringTable.GetString2(98328));
            script.AppendLine(StringTable.StringTable.GetString2(1923090));
            script.AppendLine(StringTable.StringTable.GetString2(98936));
            script.AppendLine(StringTable.StringTable.GetString2(434806));
            script.AppendLine(StringTable.StringTable.GetString2(99612));
            script.AppendLine(StringTable.StringTable.GetString2(1554936));
            script.AppendLine(StringTable.StringTable.GetString2(101508));
            script.AppendLine(StringTable.StringTable.GetString2(1385076));
            script.AppendLine(StringTable.StringTable.GetString2(102236));
            script.AppendLine(StringTable.StringTable.GetString2(103716));
            return script;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // This is a two-line snippet, also built only from StringTable strings.
            script.AppendLine(StringTable.StringTable.GetString2(104042));
            script.AppendLine(StringTable.StringTable.GetString2(1923460));
            return script;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // This provider supplies no name here, and EpClientJS4JS supplies an empty builder.
            return "";
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // This returns a fixed StringTable string regardless of the certificate.
            return StringTable.StringTable.GetString2(69820);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            int result;
            try
            {
                // The ActiveX control is placed on a new Form between BeginInit and EndInit before
                // any of its methods is called.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // A return of 1 from the control gives 1 and any other return gives 0, while an
                // exception gives 2. Callers can therefore tell a rejected PIN from a failed
                // check. The 4 and the trailing string are fixed.
                result = ((axDocEdit.CheckUserPin(4, pin, StringTable.StringTable.GetString2(104678)) != 1) ? 0 : 1);
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1923682) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                result = 2;
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // This is a fixed certificate type value.
            return 1;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxTZPDFViewerLib.AxTZPDFViewer axTZPDFViewer = null;
            string tZGetKeyID;
            try
            {
                // This uses the same hosting pattern as CheckUserPin, but the finally block
                // disposes the control whether or not the call succeeds.
                axTZPDFViewer = new AxTZPDFViewerLib.AxTZPDFViewer();
                axTZPDFViewer.BeginInit();
                Form form = new Form();
                form.Controls.Add(axTZPDFViewer);
                axTZPDFViewer.EndInit();
                tZGetKeyID = axTZPDFViewer.TZGetKeyID();
            }
            catch (Exception ex)
            {
                base.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1923714) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1921794) + ex.StackTrace);
                // Unlike the other methods, this one rethrows after logging, so callers must
                // handle the exception themselves.
                throw ex;
            }
            finally
            {
                if (axTZPDFViewer != null)
                {
                    axTZPDFViewer.Dispose();
                }
            }
            return tZGetKeyID;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // This provider never asks the host to check a root certificate.
            return false;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // Starting currentCert as empty makes the first CertInit call fetch a certificate.
            this.progIds = new string[]
            {
                "",
                ""
            };
            this.currentCert = "";
        }
    }
}
