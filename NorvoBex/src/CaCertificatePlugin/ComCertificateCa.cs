/*
 * Adapts a late-bound COM component to the NorvoBex.CommonCA contract by forwarding certificate,
 * signing, verification and encryption calls through reflection (InvokeMember) to a COM object
 * created from a CLSID held in the string table. CAInit creates that shared object, and CertInit
 * asks it for two certificate strings that it keeps in signCert and encryptCert. Most later calls
 * pass one of those strings back to the object, so the required order is CAInit, then CertInit,
 * then the query and crypto methods. Failures are caught, logged with message and stack trace, and
 * returned as 0, an empty string or a fixed string-table entry instead of an exception.
 * CheckUserPin and GetDeviceNum build their own short-lived COM instances rather than using the
 * shared one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;

namespace CaCertificatePlugin
{
    class ComCertificateCa : NorvoBex.CommonCA
    {

        /// <summary>
        /// Set once in the constructor to two entries, the second of them empty, and returned as-is
        /// by GetProgID, so callers receive the same array instance each time.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Shared COM instance created by CAInit and cleared by CAClose. While it is null, every
        /// method that reflects on it throws NullReferenceException inside its try and falls into
        /// the logging catch.
        /// </summary>
        private object caComObject;

        /// <summary>
        /// Certificate string returned by the COM object in CertInit. It is passed back as the
        /// first argument of every field query and of SignData, and it starts as "" until CertInit
        /// succeeds.
        /// </summary>
        private string signCert;

        /// <summary>
        /// Certificate string from CertInit. The fallback branch of GetEncryptSK refreshes it, so
        /// GetCertEncrypt reports whichever call ran last.
        /// </summary>
        private string encryptCert;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed identifier that the host uses to tell this CA implementation apart from
            // others.
            return 93;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // Type.GetTypeFromCLSID resolves the registered COM class, and
                // Activator.CreateInstance creates it. An unregistered class or a malformed GUID
                // string throws into the catch below, which makes CAInit return 0.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(152494)));
                caComObject = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474372) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped, and nothing is released explicitly. Any later call
            // that needs the object fails into its catch until CAInit runs again.
            caComObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string value1, string value2)
        {
            try
            {
                // This parameterless call on the COM object has to run before the certificate
                // reads below, and its return value is ignored. GetEncryptSK and the private
                // instances in CheckUserPin and GetDeviceNum repeat the same call first.
                caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, null);
                // Member 114526 with argument 0 supplies the certificate that the query methods
                // and SignData use. If it returns null, ToString throws, CertInit returns 0, and
                // signCert keeps its earlier value.
                signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[1]
                {
                    0
                }).ToString();
                // Same pattern for the second certificate, read through member 114750. If this
                // read fails after the first one succeeded, signCert is already updated even
                // though CertInit returns 0.
                encryptCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[1]
                {
                    0
                }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate and GetCertDN all call the same COM
                // member 152712 with signCert and differ only in the integer selector (5, 2, 4 and
                // 1). They return its text, or "" when the call throws.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[2]
                {
                    signCert,
                    5
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[2]
                {
                    signCert,
                    2
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474500) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[2]
                {
                    signCert,
                    4
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                // The field argument is not forwarded. The result depends only on signCert and
                // selector 1, the same pair that CheckUserPin uses on its own instance.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[2]
                {
                    signCert,
                    1
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached certificate string from CertInit without touching the COM
                // object, so it works even after CAClose.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474618) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short option)
        {
            try
            {
                // Member 114598 receives the data, the signing certificate and two fixed integers
                // (0, 1). The option parameter is not passed on, and the COM result comes back
                // unchanged as text.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[4]
                {
                    data,
                    signCert,
                    0,
                    1
                }).ToString();
            }
            catch (Exception ex)
            {
                // The failure log appends the input data after the stack trace, so large payloads
                // go into the log as well.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474660) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string signature, string signedValue, short option1, string extra, short option2, short option3)
        {
            try
            {
                // Only data, signedValue and 0 reach COM member 114654. The signature parameter
                // appears only in the failure log.
                string verifyResult = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[3]
                {
                    data,
                    signedValue,
                    0
                }).ToString();
                // Maps the COM result onto the host's vocabulary. A result equal to entry 69826
                // becomes entry 11324, and any other value, including empty, becomes entry 69826.
                // An exception also gives 69826.
                if (!string.IsNullOrEmpty(verifyResult) && verifyResult == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474686) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signature + StringTable.StringTable.GetString2(94796) + signedValue);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string p_Txt, string p_Signture, string p_Cert)
        {
            // Server-side verification is not performed here, and the method always answers with
            // the same entry that DataVerify uses for its non-matching case.
            return StringTable.StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached string with no COM call, so it is "" before CertInit and
                // reflects any refresh made by GetEncryptSK.
                return encryptCert;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474712) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string privateKeyFilePath)
        {
            // Two paths: when a file exists at the given path, its text is used as the key
            // material; otherwise the method falls back to the token's certificate read through
            // COM.
            if (File.Exists(privateKeyFilePath))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(474754));
                    // Two string-table fragments are stripped from the file text before it is
                    // inspected, and both are removed wherever they occur.
                    string privateKey = File.ReadAllText(privateKeyFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    // GetCertContent is inherited from the base class and parses the stripped text
                    // to return its subject field.
                    string certName = GetCertContent(privateKey, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    // Both fragments must appear in the subject. If either is missing, the user
                    // sees a message box and gets "" without any COM call.
                    if (certName.Contains(StringTable.StringTable.GetString2(293116)) && certName.Contains(StringTable.StringTable.GetString2(474786)))
                    {
                        // Two further fragments are removed only after the subject check, so that
                        // check sees the text before these removals.
                        privateKey = privateKey.Replace(StringTable.StringTable.GetString2(80340), "");
                        privateKey = privateKey.Replace(StringTable.StringTable.GetString2(80346), "");
                        // COM member 114856 takes the data, the prepared text and 0, the same
                        // member the fallback path calls with encryptCert.
                        return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[3]
                        {
                            data,
                            privateKey,
                            0
                        }).ToString();
                    }
                    // This interactive dialog blocks the calling thread until it is dismissed,
                    // which matters if the host calls this from a non-UI context.
                    MessageBox.Show(StringTable.StringTable.GetString2(474802));
                    return "";
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474848) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                    return "";
                }
            }
            // The fallback path re-runs the parameterless preparation call on the shared object
            // and re-reads the second certificate, overwriting the encryptCert field before using
            // it.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(474882));
                caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, null);
                encryptCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[1]
                {
                    0
                }).ToString();
                // The freshly read encryptCert is passed as the second argument. An exception from
                // any of the three calls leaves encryptCert in whatever state it reached and
                // returns "".
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[3]
                {
                    data,
                    encryptCert,
                    0
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474914) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Decryption needs only the input and 0 and does not pass either cached
                // certificate. The COM object's result is returned as text, or "" on failure.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[2]
                {
                    data,
                    0
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(474948) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // The 19 string-table lines are appended in fixed order, each followed by a line
            // break, so the order of these calls is the order of the output the host receives.
            StringBuilder js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(474978));
            js.AppendLine(StringTable.StringTable.GetString2(475066));
            js.AppendLine(StringTable.StringTable.GetString2(475176));
            js.AppendLine(StringTable.StringTable.GetString2(153866));
            js.AppendLine(StringTable.StringTable.GetString2(154256));
            js.AppendLine(StringTable.StringTable.GetString2(154638));
            js.AppendLine(StringTable.StringTable.GetString2(154956));
            js.AppendLine(StringTable.StringTable.GetString2(155280));
            js.AppendLine(StringTable.StringTable.GetString2(475630));
            js.AppendLine(StringTable.StringTable.GetString2(155922));
            js.AppendLine(StringTable.StringTable.GetString2(156252));
            js.AppendLine(StringTable.StringTable.GetString2(156632));
            js.AppendLine(StringTable.StringTable.GetString2(156918));
            js.AppendLine(StringTable.StringTable.GetString2(157374));
            js.AppendLine(StringTable.StringTable.GetString2(476000));
            js.AppendLine(StringTable.StringTable.GetString2(476452));
            js.AppendLine(StringTable.StringTable.GetString2(102530));
            js.AppendLine(StringTable.StringTable.GetString2(158430));
            js.AppendLine(StringTable.StringTable.GetString2(476876));
            return js;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Same construction as EpClientJS, with four lines instead of 19.
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(158718));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(104472));
            html.AppendLine(StringTable.StringTable.GetString2(477774));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on every call, so callers may append to it freely.
            StringBuilder js = new StringBuilder();
            return js;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty string signals that this CA supplies no handler name.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed string-table entry, which does not depend on the loaded certificate.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string sUserPinCode)
        {
            // Locals are used instead of caComObject, so this check works without CAInit or
            // CertInit and leaves the shared state untouched.
            object certComponent = null;
            object pinComponent = null;
            try
            {
                certComponent = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(152494))));
                // A second, separate COM class is created for the PIN check. If either CLSID
                // cannot be resolved or created, the catch returns 2.
                pinComponent = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(477984))));
                certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, certComponent, null);
                // Repeats the CertInit sequence on the private instance to read the first
                // certificate, then reads its field with selector 1, as GetCertDN does.
                string certContent = certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, certComponent, new object[1]
                {
                    0
                }).ToString();
                string subjectDn = certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, certComponent, new object[2]
                {
                    certContent,
                    1
                }).ToString();
                // A subject equal to entry 478060 returns 1 immediately, and neither PIN call is
                // made.
                if (subjectDn == StringTable.StringTable.GetString2(478060))
                {
                    return 1;
                }
                // The PIN component is first called with fixed argument 478134. The same argument
                // then goes with the user's PIN to member 478222.
                pinComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, pinComponent, new object[1]
                {
                    StringTable.StringTable.GetString2(478134)
                });
                string pinResult = pinComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(478222), System.Reflection.BindingFlags.InvokeMethod, null, pinComponent, new object[2]
                {
                    StringTable.StringTable.GetString2(478134),
                    sUserPinCode
                }).ToString();
                // Only an exact match with entry 478254 counts as success. Any other result,
                // including null, gives 0, while an exception gives 2. The possible results are
                // therefore 1, 0 and 2.
                if (pinResult == StringTable.StringTable.GetString2(478254))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(478268) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Clearing the locals only drops the managed references. Nothing here releases the
                // COM objects explicitly.
                certComponent = null;
                pinComponent = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            object certComponent = null;
            try
            {
                // Uses its own instance, so the device number can be read without CAInit. It runs
                // the same preparation call before querying member 478302, which takes no
                // arguments.
                certComponent = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(152494))));
                certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, certComponent, null);
                return certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(478302), System.Reflection.BindingFlags.InvokeMethod, null, certComponent, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(478330) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(474404) + ex.StackTrace);
                return "";
            }
            finally
            {
                certComponent = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Tells the host to skip its root-certificate check for this CA.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed type code, independent of any loaded certificate.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Returns the same entry that DataVerify uses for a matching result, so this check
            // always reports the same outcome.
            return StringTable.StringTable.GetString2(11324);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with the same three fixed pairs is built on every call. The keys
            // are distinct entries, so the initializer cannot throw on duplicates.
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(478370)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(480782)
                }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertificateCa()
        {
            // Only the first ProgID is populated, and the second slot is left as "".
            progIds = new string[2]
            {
                StringTable.StringTable.GetString2(288918),
                ""
            };
            // Starting both certificates as "" means accessors called before CertInit return an
            // empty string rather than null.
            signCert = "";
            encryptCert = "";
        }
    }
}
