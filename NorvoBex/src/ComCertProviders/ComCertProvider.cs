/*
 * Wraps a COM certificate component, created from the class ID in string table entry 1846734, as a
 * NorvoBex.CommonCA provider, calling it only through late-bound InvokeMember. CAInit stores the
 * component in certKit. CertInit then runs a fixed setup-and-select sequence whose string result
 * becomes certId. The certificate, signing and key methods pass certId back into further component
 * calls, and they first rerun that sequence through ReadCertificateId whenever certId is still
 * empty. CheckUserPin and GetDeviceNum create and discard their own component instance instead of
 * using certKit. The remaining overrides return constants or script text built from string table
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using NorvoBex;

namespace ComCertProviders {
    /// <summary>
    /// Methods that touch certKit need a successful CAInit first, because a null certKit makes
    /// GetType throw. Overrides with a try block log that exception and return their failure value.
    /// ReadCertificateId, GetCertField, GetCertSubject and GetCertSubjectName have no try block, so
    /// it reaches their caller.
    /// </summary>
    internal class ComCertProvider : NorvoBex.CommonCA {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            // A fixed type code that does not depend on the component or its state.
            return 159;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            // Returns the stored array itself, not a copy, so a caller that writes into it changes
            // what later calls return.
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d) {
            try {
                // new Guid throws on a malformed string and Activator.CreateInstance throws if the
                // class cannot be created; both go to the catch, which logs and returns 0. The
                // parameter d is not used, and 1 means the component was created.
                var certKitType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.Get(1846734)));
                this.certKit = Activator.CreateInstance(certKitType);
                return 1;
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1846810) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {
            // Only drops the reference; the runtime wrapper frees the COM object once it is
            // collected. certId is left as it was, so later calls skip the lazy re-read but still
            // fail on the null certKit.
            this.certKit = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i) {
            try {
                var certKitType = this.certKit.GetType();
                certKitType.InvokeMember(ResourceStrings.StringTable.Get(1846870), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					2,
					ResourceStrings.StringTable.Get(1846914)
                });
                var certKitType2 = this.certKit.GetType();
                certKitType2.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					ResourceStrings.StringTable.Get(804590),
					3
                });
                var certKitType3 = this.certKit.GetType();
                certKitType3.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					ResourceStrings.StringTable.Get(4504),
					ResourceStrings.StringTable.Get(803118)
                });
                // If the component returns null, ToString throws NullReferenceException, which the
                // catch turns into 0. An empty identifier also returns 0 but is still stored, so
                // later lazy checks will select again.
                this.certId = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(1847018), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					"",
					1,
					0,
					""
                }).ToString();
                return !string.IsNullOrEmpty(this.certId) ? 1 : 0;
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847050) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCertificateId() {
            var certKitType = this.certKit.GetType();
            certKitType.InvokeMember(ResourceStrings.StringTable.Get(1846870), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
					2,
					ResourceStrings.StringTable.Get(1846914)
            });
            var certKitType2 = this.certKit.GetType();
            certKitType2.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
					ResourceStrings.StringTable.Get(804590),
					3
            });
            var certKitType3 = this.certKit.GetType();
            certKitType3.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
					ResourceStrings.StringTable.Get(4504),
					ResourceStrings.StringTable.Get(803118)
            });
            return this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(1847018), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
					"",
					1,
					0,
					""
            }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertField(int d) {
            // Lazy selection. While the component keeps returning an empty identifier, every call
            // reruns the whole sequence.
            if (string.IsNullOrEmpty(this.certId)) {
                this.certId = this.ReadCertificateId();
            }

            // Two steps: member 141558 turns certId into certificate text, then member 141940
            // extracts field number d from that text. The callers use field 2 for the serial
            // number, 23 for the unit name, 18 for the validity value, 8 for the DN and 57 for the
            // subject.
            var certificate = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(141558), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
				this.certId
            }).ToString();
            return this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(141940), BindingFlags.InvokeMethod, null, this.certKit, new object[]
            {
				certificate,
				d
            }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
                // Any failure, including a null certKit, is logged and turned into "".
                return this.GetCertField(2);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847082) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
                return this.GetCertField(23);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847118) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
                // Keeps only the text before the first space, so a field "X Y" yields "X". A field
                // with no space comes back whole.
                return this.GetCertField(18).Split(' ')[0];
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847156) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d) {
            try {
                return this.GetCertField(8);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847196) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
                if (string.IsNullOrEmpty(this.certId)) {
                    this.certId = this.ReadCertificateId();
                }

                // Unlike GetCertField, this returns the whole certificate text from member 141558
                // without extracting a field.
                var certificate = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(141558), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					this.certId
                }).ToString();
                if (certificate != null) {
                    return certificate;
                }
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847236) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e) {
            try {
                if (string.IsNullOrEmpty(this.certId)) {
                    this.certId = this.ReadCertificateId();
                }

                // The length passed to the component is d.Length in UTF-16 characters, not bytes.
                // A null d throws here and ends in the catch, which returns "". The parameter e is
                // not used.
                int length = d.Length;
                var signature = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(142170), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					this.certId,
					d,
					length
                }).ToString();
                // An answer equal to entry 4504 is treated as failure and mapped to "", so callers
                // only ever see a signature or an empty string.
                return signature != ResourceStrings.StringTable.Get(4504) ? signature : "";
            } catch (Exception ex) {
                // The log line includes the full input d after entry 32656.
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847278) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace + ResourceStrings.StringTable.Get(32656) + d);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as) {
            try {
                int length = d.Length;
                return this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(142224), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					e,
					d,
					length,
					i
                }).ToString() == ResourceStrings.StringTable.Get(4400) ? ResourceStrings.StringTable.Get(4400) : ResourceStrings.StringTable.Get(4504);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847304) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace + ResourceStrings.StringTable.Get(32818) + d + ResourceStrings.StringTable.Get(32832) + e + ResourceStrings.StringTable.Get(32854) + i);
            }

            return ResourceStrings.StringTable.Get(4504);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i) {
            // Does no server check and always reports entry 4504, the same value DataVerify uses
            // for failure.
            return ResourceStrings.StringTable.Get(4504);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                if (string.IsNullOrEmpty(this.certId)) {
                    this.certId = this.ReadCertificateId();
                }

                // Member 141662 returns a second certificate text for certId, separate from the
                // one GetCertConext returns.
                var encryptCert = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(141662), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					this.certId
                }).ToString();
                if (encryptCert != null) {
                    return encryptCert;
                }
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847330) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e) {
            var encryptedKey = "";
            if (File.Exists(e)) {
                try {
                    ShowLog(ResourceStrings.StringTable.Get(1847372));
                    // The four Replace calls strip every occurrence of entries 752, 810, 864 and
                    // 870 before the text goes to the component. Their order matters only if one
                    // entry's removal can create another entry's text.
                    string certText = File.ReadAllText(e).Replace(ResourceStrings.StringTable.Get(752), "").Replace(ResourceStrings.StringTable.Get(810), "");
                    certText = certText.Replace(ResourceStrings.StringTable.Get(864), "");
                    certText = certText.Replace(ResourceStrings.StringTable.Get(870), "");
                    encryptedKey = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(980752), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                    {
					certText,
					d
                    }).ToString();
                } catch (Exception ex) {
                    WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847404) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
                    return "";
                }
            } else {
                try {
                    // Reached whenever the path is missing or does not exist, which is the usual
                    // path when no file is configured.
                    ShowLog(ResourceStrings.StringTable.Get(1847438));
                    if (string.IsNullOrEmpty(this.certId)) {
                        this.certId = this.ReadCertificateId();
                    }

                    string encryptCert = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(141662), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                    {
					this.certId
                    }).ToString();
                    if (encryptCert != null) {
                        encryptedKey = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(980752), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                        {
						encryptCert,
						d
                        }).ToString();
                    }
                } catch (Exception ex2) {
                    WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847470) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex2.StackTrace);
                    return "";
                }
            }

            return encryptedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d) {
            try {
                if (string.IsNullOrEmpty(this.certId)) {
                    this.certId = this.ReadCertificateId();
                }

                var decryptedKey = this.certKit.GetType().InvokeMember(ResourceStrings.StringTable.Get(980660), BindingFlags.InvokeMethod, null, this.certKit, new object[]
                {
					this.certId,
					d
                }).ToString();
                if (decryptedKey != "" && decryptedKey != null) {
                    return decryptedKey;
                }
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1847504) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            var script = new StringBuilder();
            // Five empty defaults make sure settingParts[0] and settingParts[1] exist when the setting is absent
            // or empty.
            var settingParts = new string[]
            {
				"",
				"",
				"",
				"",
				""
            };
            var value = ConfigurationManager.AppSettings[ResourceStrings.StringTable.Get(123778)];
            if (!string.IsNullOrEmpty(value)) {
                // When the setting is present, it replaces the defaults. It must contain at least
                // one ':', otherwise reading settingParts[1] below throws IndexOutOfRangeException. Text
                // after a second ':' is split off and never used.
                settingParts = value.Split(new char[]
                {
					':'
                });
            }

            script.AppendLine(ResourceStrings.StringTable.Get(1847534));
            script.AppendLine(ResourceStrings.StringTable.Get(1847566));
            script.AppendLine(ResourceStrings.StringTable.Get(1848032));
            script.AppendLine(ResourceStrings.StringTable.Get(1848392));
            script.AppendLine(ResourceStrings.StringTable.Get(1848640));
            script.AppendLine(ResourceStrings.StringTable.Get(1848906));
            script.AppendLine(ResourceStrings.StringTable.Get(1849248));
            script.AppendLine(ResourceStrings.StringTable.Get(1849574));
            script.AppendLine(ResourceStrings.StringTable.Get(1850022));
            script.AppendLine(ResourceStrings.StringTable.Get(1850482));
            script.AppendLine(ResourceStrings.StringTable.Get(1851018));
            // With the setting "A:B", A is placed after entry 1851326 and B after entry 1851520.
            // With no setting, both slots are empty strings.
            script.AppendLine(ResourceStrings.StringTable.Get(1851326) + settingParts[0] + ResourceStrings.StringTable.Get(1851520) + settingParts[1] + ResourceStrings.StringTable.Get(1851548));
            script.AppendLine(ResourceStrings.StringTable.Get(1852088));
            script.AppendLine(ResourceStrings.StringTable.Get(1410752));
            script.AppendLine(ResourceStrings.StringTable.Get(1852436));
            script.AppendLine(ResourceStrings.StringTable.Get(1852670));
            script.AppendLine(ResourceStrings.StringTable.Get(1853302));
            script.AppendLine(ResourceStrings.StringTable.Get(1853838));
            script.AppendLine(ResourceStrings.StringTable.Get(1854338));
            script.AppendLine(ResourceStrings.StringTable.Get(1854886));
            script.AppendLine(ResourceStrings.StringTable.Get(1855118));
            script.AppendLine(ResourceStrings.StringTable.Get(1855602));
            script.AppendLine(ResourceStrings.StringTable.Get(1855722));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            var script = new StringBuilder();
            // The returned builder always holds exactly this one line.
            script.AppendLine(ResourceStrings.StringTable.Get(1856062));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            // No component name is supplied; callers get an empty string.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            // The certificate type is a fixed string table entry, not read from the certificate.
            return ResourceStrings.StringTable.Get(13234);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
            // A new, empty builder on each call.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel() {
            // A fixed PIN level of 1, whatever the component or token says.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d) {
            // Creation happens before the try, so a bad class ID or failed creation throws to the
            // caller instead of producing result 2.
            var certComponentType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.Get(1846734)));
            var certComponent = Activator.CreateInstance(certComponentType);
            int result;
            try {
                var certComponentType2 = certComponent.GetType();
                certComponentType2.InvokeMember(ResourceStrings.StringTable.Get(1846870), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					2,
					ResourceStrings.StringTable.Get(1846914)
                });
                var certComponentType3 = certComponent.GetType();
                certComponentType3.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					ResourceStrings.StringTable.Get(804590),
					3
                });
                var certComponentType4 = certComponent.GetType();
                certComponentType4.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					ResourceStrings.StringTable.Get(4504),
					ResourceStrings.StringTable.Get(803118)
                });
                var selectedCertId = certComponent.GetType().InvokeMember(ResourceStrings.StringTable.Get(1847018), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					"",
					1,
					0,
					""
                }).ToString();
                var certComponentType5 = certComponent.GetType();
                // The PIN is checked against the identifier this instance just selected, not
                // against certId.
                // Three-state result: 1 when the component answers with entry 7928, 0 for any
                // other answer, and 2 when an exception occurred. Callers must not treat the
                // result as a boolean.
                result = ((certComponentType5.InvokeMember(ResourceStrings.StringTable.Get(141820), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					selectedCertId,
					d
                }).ToString() == ResourceStrings.StringTable.Get(7928)) ? 1 : 0);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1856282) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
                result = 2;
            } finally {
                // Clearing the local only drops this method's reference; the instance is freed
                // when collected.
                certComponent = null;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
            var certComponentType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.Get(1846734)));
            var certComponent = Activator.CreateInstance(certComponentType);
            string result;
            try {
                var certComponentType2 = certComponent.GetType();
                certComponentType2.InvokeMember(ResourceStrings.StringTable.Get(1846870), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					2,
					ResourceStrings.StringTable.Get(1846914)
                });
                var certComponentType3 = certComponent.GetType();
                certComponentType3.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					ResourceStrings.StringTable.Get(804590),
					3
                });
                var certComponentType4 = certComponent.GetType();
                certComponentType4.InvokeMember(ResourceStrings.StringTable.Get(1846988), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					ResourceStrings.StringTable.Get(4504),
					ResourceStrings.StringTable.Get(803118)
                });
                string selectedCertId = certComponent.GetType().InvokeMember(ResourceStrings.StringTable.Get(1847018), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					"",
					1,
					0,
					""
                }).ToString();
                var certComponentType5 = certComponent.GetType();
                var certData = certComponentType5.InvokeMember(ResourceStrings.StringTable.Get(1856316), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					selectedCertId
                }).ToString();
                var certComponentType6 = certComponent.GetType();
                result = certComponentType6.InvokeMember(ResourceStrings.StringTable.Get(153434), BindingFlags.InvokeMethod, null, certComponent, new object[]
                {
					certData,
					0
                }).ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.Get(1856358) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.Get(1846842) + ex.StackTrace);
                // throw ex rethrows the same exception object, so the trace the caller sees starts
                // at this method. The log written just before keeps the original frames.
                throw ex;
            } finally {
                certComponent = null;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            // A constant, not read from the certificate.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert() {
            // Always reports entry 4400, the same value DataVerify returns for a successful match,
            // without checking anything.
            return ResourceStrings.StringTable.Get(4400);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            // Returns a new dictionary with the same three fixed string-table pairs on each call,
            // so callers may change it freely.
            return new Dictionary<string, string>
            {
                {
					ResourceStrings.StringTable.Get(29190),
					ResourceStrings.StringTable.Get(29202)
                },
                {
					ResourceStrings.StringTable.Get(29214),
					ResourceStrings.StringTable.Get(1856398)
                },
                {
					ResourceStrings.StringTable.Get(31974),
					ResourceStrings.StringTable.Get(1860082)
                }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertSubjectName() {
            return this.GetCertField(57);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject() {
            return this.GetCertField(57);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertProvider() {
            this.certKit = null;
            this.certId = "";
            this.progIds = new string[]
            {
                ResourceStrings.StringTable.Get(1860430),
                ""
            };
        }

        /// <summary>
        /// The late-bound COM instance shared by every method except CheckUserPin and GetDeviceNum;
        /// it is set by CAInit and cleared by CAClose.
        /// </summary>
        private object certKit;

        /// <summary>
        /// The identifier returned by the component's selection call. It is set by CertInit or
        /// lazily, and an empty value means selection has not yet succeeded.
        /// </summary>
        private string certId;

        /// <summary>
        /// Returned as is by GetProgID.
        /// </summary>
        private string[] progIds;
    }
}
