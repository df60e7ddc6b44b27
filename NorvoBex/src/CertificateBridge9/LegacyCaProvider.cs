/*
 * Wraps a COM component, created from a class ID kept in the string table, behind the
 * NorvoBex.CommonCA contract for certificate lookups, signing, verification and session-key
 * wrapping. CAInit creates the component and CertInit caches the signing and encryption
 * certificates in fields. Most other members then call component methods by late-bound reflection,
 * many of them passing the cached signing certificate. Each reflective call sits in a try block,
 * so a failure is logged and the method returns 0, an empty string or a fixed marker instead of
 * throwing. The client-side members only join string-table entries.
 */
using System;
using System.Text;

namespace CertificateBridge9
{
    /// <summary>
    /// Marked obsolete, so any code that references this provider gets a deprecation warning.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacyCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Handed out by reference from GetProgID. The constructor fills it with two empty strings
        /// and nothing here reassigns it.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound handle to the COM component. It is null until CAInit or DataVerifyOnServer
        /// creates it, and null again after CAClose; while null, every reflective call throws, is
        /// caught, and yields the method's failure value.
        /// </summary>
        private object caObject;
        /// <summary>
        /// Signing certificate text from CertInit. It is the first argument of the detail lookups
        /// and of SignData, and GetCertConext returns it as-is.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Encryption certificate text from CertInit. GetEncryptSK's no-file branch also overwrites
        /// it, so GetCertEncrypt returns whichever of the two ran last.
        /// </summary>
        private string encryptCert;
        public override int CAType()
        {
            return 71;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int initFlag)
        {
            try
            {
                // A malformed GUID string throws FormatException and a class that cannot be
                // instantiated makes CreateInstance throw; both reach the catch and return 0.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(152494)));
                caObject = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                // Log pattern shared by the catches: table prefix, exception message, newline, a
                // second table label, then the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152570) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Dropping the reference is the only cleanup. Until CAInit runs again, later component
            // calls fail and return their failure value, except DataVerifyOnServer, which
            // recreates the component itself.
            caObject = null;
        }

        public override int CertInit(int certType,
        string userPin,
        string certId)
        {
            try
            {
                // Parameterless call made before the certificate reads. The three parameters of
                // this method are never read, so the outcome depends only on the component, which
                // CAInit must already have created.
                caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
                // Both certificate reads pass 0. If either returns null, ToString throws and the
                // method returns 0, and signCert may already hold the new value while encryptCert
                // keeps the old one.
                signCert = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    0
                })
                    .ToString();
                encryptCert = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    0
                })
                    .ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152676) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // One lookup method serves GetCertSN, GetCertUnitName, GetCertValidDate and
                // GetCertDN; only the selector after signCert differs (5, 2, 4 and 1). Before
                // CertInit, signCert is empty and the component's answer for that is passed
                // through unchanged.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    signCert,
                    5
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152752) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    signCert,
                    2
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152792) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The value comes back exactly as the component formats it; no date parsing
                // happens here.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    signCert,
                    4
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152834) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string certId)
        {
            try
            {
                // certId is not passed on, so the DN always comes from the certificate CertInit
                // loaded.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    signCert,
                    1
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152878) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Makes no component call; an empty string means CertInit has not yet succeeded.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152922) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string data,
        short signType)
        {
            try
            {
                // Passes data, signCert and the fixed values 0 and 1; signType is not forwarded.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    data,
                    signCert,
                    0,
                    1
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                // The input data is appended after the stack trace, so log line size grows with
                // the payload.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152968) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        public override string DataVerify(string data,
        string certificate,
        string signedData,
        short dataType,
        string extra,
        short verifyMode,
        short flag)
        {
            try
            {
                // Only data and signedData reach the component; certificate, dataType, extra,
                // verifyMode and flag are only used in the error log.
                string result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    data,
                    signedData,
                    0
                })
                    .ToString();
                // If the component returns the string at 69826, the caller gets the string at
                // 11324. Any other result, empty included, returns the 69826 string, and so does
                // an exception.
                if (!string.IsNullOrEmpty(result) && result == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(152998) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string data,
        string certificate,
        string signedData)
        {
            try
            {
                // Creates the component on demand, so this works without CAInit and after CAClose.
                // The new instance stays in caObject for later calls.
                if (caObject == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(152494)));
                    caObject = Activator.CreateInstance(type);
                }

                // Repeats CertInit's parameterless call before verifying; the certificate fields
                // are neither read nor changed.
                caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
                string result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    data,
                    signedData,
                    0
                })
                    .ToString();
                // The mapping is reversed from DataVerify: a result equal to the 69826 string
                // returns that same string. Anything else, including an exception, returns the
                // 11324 string.
                if (!string.IsNullOrEmpty(result) && result == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }

                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(153028) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(153064) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string sessionKey,
        string certFilePath)
        {
            string certText;
            string result;
            // Picks the certificate source. An existing file at certFilePath is used; otherwise
            // the encryption certificate comes from the component. A null path makes File.Exists
            // return false, so it takes the else branch.
            if (System.IO.File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(153110));
                // The file read is outside the try, so an I/O error here reaches the caller
                // instead of producing an empty result. The four Replace calls strip table-defined
                // substrings before the text goes to the component.
                certText = System.IO.File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Uses a different component method than the else branch, with the cleaned
                    // file text in place of encryptCert.
                    result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(153146), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                    {
                        sessionKey,
                        certText,
                        0
                    })
                        .ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(153196) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(153234));
                try
                {
                    // Repeats the parameterless call and re-reads the encryption certificate
                    // before wrapping the key with it. As a side effect this updates encryptCert.
                    caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152638), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
                    encryptCert = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                    {
                        0
                    })
                        .ToString();
                    result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                    {
                        sessionKey,
                        encryptCert,
                        0
                    })
                        .ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(153270) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                    result = "";
                }
            }

            // Empty when the component call failed in either branch.
            return result;
        }

        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Passes the wrapped key and a fixed 0; no certificate is supplied.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[]
                {
                    encryptedKey,
                    0
                })
                    .ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(153308) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(152606) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Appends 18 table strings in fixed order, each followed by Environment.NewLine; the
            // script content comes entirely from the table.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(153342));
            script.AppendLine(StringTable.StringTable.GetString2(153426));
            script.AppendLine(StringTable.StringTable.GetString2(153866));
            script.AppendLine(StringTable.StringTable.GetString2(154256));
            script.AppendLine(StringTable.StringTable.GetString2(154638));
            script.AppendLine(StringTable.StringTable.GetString2(154956));
            script.AppendLine(StringTable.StringTable.GetString2(155280));
            script.AppendLine(StringTable.StringTable.GetString2(155638));
            script.AppendLine(StringTable.StringTable.GetString2(155922));
            script.AppendLine(StringTable.StringTable.GetString2(156252));
            script.AppendLine(StringTable.StringTable.GetString2(156632));
            script.AppendLine(StringTable.StringTable.GetString2(156918));
            script.AppendLine(StringTable.StringTable.GetString2(157374));
            script.AppendLine(StringTable.StringTable.GetString2(157710));
            script.AppendLine(StringTable.StringTable.GetString2(158064));
            script.AppendLine(StringTable.StringTable.GetString2(102530));
            script.AppendLine(StringTable.StringTable.GetString2(158430));
            script.AppendLine(StringTable.StringTable.GetString2(118890));
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Three table strings, one per line, make up the returned markup.
            html.AppendLine(StringTable.StringTable.GetString2(158718));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(104472));
            return html;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string userPin)
        {
            // Returns 2 for every PIN, including null or empty, without consulting the component.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public LegacyCaProvider()
        {
            // GetProgID hands out this array itself, so a caller that writes into it changes what
            // later callers see.
            progIds = new string[]
            {
                "",
                ""
            };
            // Empty rather than null, so the certificate getters return an empty string before
            // CertInit and the lookups never pass null.
            signCert = "";
            encryptCert = "";
        }
    }
}
