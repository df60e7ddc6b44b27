/*
 * Adapts a late-bound COM signing component, created from a CLSID taken from the string table, to
 * the CommonCA contract, using reflection calls whose member names also come from that table.
 * CAInit creates the component into a shared field and CertInit then stores a certificate context
 * string; the certificate-query, signing and verification methods pass that component and context
 * to further calls. Failures in nearly every operation are written to the log and turned into a
 * default result (0, 2 or an empty string) rather than thrown; the two device-number methods log
 * and rethrow instead. PIN checks and device serial reads go through separate ActiveX controls
 * hosted in a throwaway Form. The browser-side script methods return text built from table strings
 * with a configurable provider name spliced in.
 */
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace CaIntegration
{
    /// <summary>
    /// Each public member overrides a CommonCA member, so callers reach this adapter only through
    /// the base type's contract and expect its codes: 1 or 0 for the init methods, an empty string
    /// for a failed query.
    /// </summary>
    internal class CaProviderAdapter : NorvoBex.CommonCA
    {
        public CaProviderAdapter()
        {
            // Holds two empty strings; GetProgID hands back this same array instance on every
            // call, so a caller that changes an element changes what later callers see.
            this.progIds = new string[] { "", "" };
        }

        /// <summary>
        /// Fixed type code reported to the base framework for this adapter.
        /// </summary>
        public override int CAType()
        {
            return 176;
        }

        /// <summary>
        /// Must run before CertInit and the certificate, signing and decryption methods, because
        /// they all dereference signComponent; without it those calls throw inside their own try
        /// blocks and return their failure values.
        /// </summary>
        public override int CAInit(int d)
        {
            int result;
            try
            {
                // The CLSID string is parsed by the Guid constructor, so a malformed table entry
                // raises FormatException here and the method returns 0, as does a class that is
                // not registered.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                this.signComponent = Activator.CreateInstance(typeFromCLSID);
                result = 1;
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274200) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = 0;
            }
            return result;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override void CAClose()
        {
            this.signComponent = null;
            this.certContext = null;
        }

        /// <summary>
        /// Requires CAInit to have set signComponent; a null component throws a
        /// NullReferenceException here that the catch turns into 0.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            int result;
            try
            {
                // Configures the component with a fixed argument; it is the same table entry
                // DataVerifyOnServer and EpClientJS fall back to when no provider name is
                // configured. The ToString result is discarded, but it still throws if the member
                // returns null.
                this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    StringTable.StringTable.GetString2(2274260)
                }).ToString();
                // The parameterless call's result is kept as certContext, which GetCertSN,
                // GetCertUnitName, GetCertValidDate, GetCertDN and SignData all pass back to the
                // component. If the call returns null, ToString throws and the method returns 0
                // with certContext unchanged.
                this.certContext = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, this.signComponent, null).ToString();
                result = 1;
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274824) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Serial number query; uses the same component member as the other certificate queries
        /// with selector 5, returning an empty string on any failure, including a null result.
        /// </summary>
        public override string GetCertSN()
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    this.certContext,
                    5
                }).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274860) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Reads field 2 of the certificate info and returns one '@'-separated part of it, picking
        /// the index from a second component query.
        /// </summary>
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                string certInfo = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    this.certContext,
                    2
                }).ToString();
                // Uppercases a parameterless query result and checks it for a table substring; a
                // match selects the third '@' part, otherwise the second.
                if (this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), BindingFlags.InvokeMethod, null, this.signComponent, null).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    // For "a@b@c" the match branch yields "c" and the other branch "b"; with fewer
                    // parts than needed, Split leaves the index out of range, and the resulting
                    // exception is logged and turns into an empty string.
                    result = certInfo.Split(new char[]
                    {
                        '@'
                    })[2];
                }
                else
                {
                    result = certInfo.Split(new char[]
                    {
                        '@'
                    })[1];
                }
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274904) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Same query member with selector 4; the component's string comes back as is, with no
        /// parsing or date conversion.
        /// </summary>
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    this.certContext,
                    4
                }).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274942) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Same query member with selector 1; the d argument plays no part in the call.
        /// </summary>
        public override string GetCertDN(string d)
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    this.certContext,
                    1
                }).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2274982) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns the value CertInit stored: null before CertInit or after CAClose, since reading
        /// a field cannot reach the catch.
        /// </summary>
        public override string GetCertConext()
        {
            string result;
            try
            {
                result = this.certContext;
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275022) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Signs d with the stored certificate context, passing fixed 0 and 1 as the last two
        /// arguments; the e argument does not reach the component.
        /// </summary>
        public override string SignData(string d, short e)
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    d,
                    this.certContext,
                    0,
                    1
                }).ToString();
            }
            catch (Exception value)
            {
                // The failure log ends with the input data d, so whatever was being signed is
                // written to the log.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275064) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Verifies with d and i plus a fixed 0, then maps the Convert.ToBoolean result onto one of
        /// two table strings; e appears only in the failure log.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            string result;
            try
            {
                // Convert.ToBoolean accepts a bool, a number (nonzero is true) or the text
                // "True"/"False"; any other string throws FormatException and the method returns
                // an empty string.
                if (Convert.ToBoolean(this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    d,
                    i,
                    0
                })))
                {
                    result = StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    result = StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275094) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Works without CAInit: it creates the component itself when the field is null and sets
        /// the provider on every call, so it does not depend on CertInit's setup.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            string result;
            try
            {
                if (this.signComponent == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                    this.signComponent = Activator.CreateInstance(typeFromCLSID);
                }
                // Provider name comes from an appSettings key; a missing or empty value falls back
                // to the table entry CertInit uses.
                string providerName = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2275130)];
                if (string.IsNullOrEmpty(providerName))
                {
                    providerName = StringTable.StringTable.GetString2(2274260);
                }
                this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    providerName
                });
                // Kept as an object so it can be checked for an empty string before
                // Convert.ToBoolean, which would throw on "".
                object verifyResult = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    d,
                    i,
                    0
                });
                // An empty result is treated the same as false and gets the same table string; a
                // null result throws on ToString and yields "" through the catch.
                if (!string.IsNullOrEmpty(verifyResult.ToString()))
                {
                    if (Convert.ToBoolean(verifyResult))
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
                    result = StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275162) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Calls a parameterless member and returns its string; GetEncryptSK uses the same member
        /// when no certificate file exists.
        /// </summary>
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, this.signComponent, null).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275198) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Encrypts d under a certificate taken from file path e when that file exists, otherwise
        /// from the component's own certificate. Each branch returns an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            string result = "";
            // File.Exists returns false for null, empty or invalid paths, so those inputs take the
            // component-certificate branch rather than throwing.
            if (File.Exists(e))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(2275240));
                    // Strips five table strings from the file text before passing it on, so the
                    // component receives the certificate with those markers and separators
                    // removed.
                    string strCert = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    strCert = strCert.Replace(StringTable.StringTable.GetString2(80340), "");
                    strCert = strCert.Replace(StringTable.StringTable.GetString2(80346), "");
                    result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                    {
                        d,
                        strCert,
                        0
                    }).ToString();
                }
                catch (Exception value)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275272) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                    return "";
                }
                return result;
            }
            try
            {
                ShowLog(StringTable.StringTable.GetString2(2275306));
                // The certificate text comes from the same call as GetCertEncrypt and is passed
                // unchanged to the encryption member.
                string strCert2 = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, this.signComponent, null).ToString();
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    d,
                    strCert2,
                    0
                }).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275338) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                return "";
            }
            return result;
        }

        /// <summary>
        /// Decrypts d through the component with a fixed second argument 0; a null result or
        /// missing component yields an empty string.
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            string result;
            try
            {
                result = this.signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), BindingFlags.InvokeMethod, null, this.signComponent, new object[]
                {
                    d,
                    0
                }).ToString();
            }
            catch (Exception value)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275372) + value.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + value.StackTrace);
                result = "";
            }
            return result;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string providerName = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2275130)];
            if (string.IsNullOrEmpty(providerName))
            {
                providerName = StringTable.StringTable.GetString2(2274260);
            }
            script.AppendLine(StringTable.StringTable.GetString2(2266780) + providerName + StringTable.StringTable.GetString2(2266928));
            script.AppendLine(StringTable.StringTable.GetString2(1663590));
            script.AppendLine(StringTable.StringTable.GetString2(546806));
            script.AppendLine(StringTable.StringTable.GetString2(1031732));
            script.AppendLine(StringTable.StringTable.GetString2(1032076));
            script.AppendLine(StringTable.StringTable.GetString2(1452288) + providerName + StringTable.StringTable.GetString2(1601176) + providerName + StringTable.StringTable.GetString2(1601334));
            script.AppendLine(StringTable.StringTable.GetString2(121136));
            script.AppendLine(StringTable.StringTable.GetString2(1663992));
            script.AppendLine(StringTable.StringTable.GetString2(1452956) + providerName + StringTable.StringTable.GetString2(1601176) + providerName + StringTable.StringTable.GetString2(1601682));
            script.AppendLine(StringTable.StringTable.GetString2(268398));
            script.AppendLine(StringTable.StringTable.GetString2(122220));
            script.AppendLine(StringTable.StringTable.GetString2(1664346));
            script.AppendLine(StringTable.StringTable.GetString2(1664678));
            script.AppendLine(StringTable.StringTable.GetString2(1034834) + providerName + StringTable.StringTable.GetString2(1665062));
            script.AppendLine(StringTable.StringTable.GetString2(2266966));
            script.AppendLine(StringTable.StringTable.GetString2(2267216));
            return script;
        }

        /// <summary>
        /// Returns a fixed two-line snippet; unlike EpClientJS it has no configurable part.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(1361930));
            script.AppendLine(StringTable.StringTable.GetString2(1665612));
            return script;
        }

        /// <summary>
        /// This adapter supplies no script here or axd name below; both come back empty.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns 1 when the control reports a match, 0 for any other return code, and 2 when the
        /// control cannot be created or the call throws, so callers can tell a wrong PIN from a
        /// failure.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form form = null;
            int result;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                // The control is added to a Form between BeginInit and EndInit so the ActiveX
                // control has a container when its initialisation completes.
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Passes the fixed value 19, the PIN d and a table string to the control; only an
                // exact return of 1 counts as success.
                if (axDocEdit.CheckUserPin(19, d, StringTable.StringTable.GetString2(884852)) == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275398) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + ex.StackTrace);
                result = 2;
            }
            finally
            {
                // Runs on success and failure alike, so the temporary Form and the control are
                // released however the check ends.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Fixed certificate type code for this adapter.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Reads a device serial with argument 4 through a hosted ActiveX control; unlike most
        /// methods here, errors are logged and then rethrown to the caller.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form form = null;
            string result;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                form = new Form();
                form.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                string serial = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                // A null serial from the control is normalised to an empty string, so callers get
                // null only if an exception escapes.
                if (serial == null)
                {
                    serial = "";
                }
                result = serial;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Same as GetDeviceNum except that license text d is registered with the control before
        /// the serial is read; its failure log uses the same table message.
        /// </summary>
        public override string GetDeviceNumWithLic(string d)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form form = null;
            string result;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                form = new Form();
                form.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                // Must come before ReadSerial, since the read is expected to run with the license
                // already applied.
                axOcxToChen.XSAddAboutLicense(d);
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2274232) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new dictionary of three fixed key and value pairs from the string table on
        /// every call, so callers may modify the result without affecting later calls.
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
                    StringTable.StringTable.GetString2(122944)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(125770)
                }
            };
        }

        /// <summary>
        /// Fixed PIN level reported to the framework.
        /// </summary>
        public override int CheckPinLevel()
        {
            return 9;
        }

        /// <summary>
        /// The COM component reached only through reflection; set by CAInit or lazily by
        /// DataVerifyOnServer, cleared by CAClose.
        /// </summary>
        private object signComponent;

        /// <summary>
        /// Certificate context string returned by the component in CertInit and passed back to it
        /// by the certificate queries and SignData.
        /// </summary>
        private string certContext;

        /// <summary>
        /// Set in the constructor and exposed unchanged by GetProgID.
        /// </summary>
        private string[] progIds;
    }
}
