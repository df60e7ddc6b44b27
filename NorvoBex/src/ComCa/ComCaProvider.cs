/*
 * Wraps a COM component, created from a CLSID held in the string table, behind the CommonCA
 * overrides, and calls its methods by name through late-bound reflection. CAInit creates the
 * instance and CAClose drops it; most other members use the field as it stands, while CheckUserPin
 * and GetDeviceNum create an instance for the call when none exists and then put the field back.
 * Before each sequence of COM calls the code first invokes one setup method with initArgument,
 * initMode and initOption. Certificate readers go through ReadCert and GetCertField. Failures are
 * logged and turned into empty strings or status codes rather than thrown.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Win32;
using NorvoBex;
using CaProviderBase = NorvoBex.CommonCA;
using ResourceStrings;

namespace ComCa
{
    using StringTable = global::ResourceStrings.StringTable;
    internal class ComCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance shared by every member; null until CAInit succeeds and again
        /// after CAClose.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Filled by the constructor and returned by GetProgID as the same array reference, so
        /// changes a caller makes to the returned array reach this instance.
        /// </summary>
        private string[] progIds;
        private string initArgument;
        private string initOption;
        /// <summary>
        /// No member of this class assigns it, so every setup call passes 0.
        /// </summary>
        private int initMode;
        /// <summary>
        /// Public and static, and read by DecryptRegistryValue at each call, so changing it
        /// redirects every later registry lookup for all instances.
        /// </summary>
        public static string registryPath = StringTable.uxNGTSVKIAB(90574);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 205;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            int result;
            try
            {
                // The type is resolved from the CLSID on every call, even when an instance already
                // exists; a malformed GUID string or a failed lookup throws and the method returns
                // 0.
                Type comObjectType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(402600)));
                // An existing instance is kept, so calling CAInit again does not replace it.
                if (comObject == null)
                {
                    comObject = Activator.CreateInstance(comObjectType);
                }
                result = 1;
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982034) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, members that use comObject without creating it fail with a
            // NullReferenceException inside their own try blocks and return empty results until
            // CAInit runs again.
            comObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            int result;
            try
            {
                result = 1;
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982098) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadCert(int d)
        {
            object cert = "";
            comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                 initArgument,
                 initMode,
                 initOption

            });
            cert = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(336106), BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                d
            });
            return cert.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCertField(string d, int e)
        {
            object fieldValue = "";
            comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                 initArgument,
                 initMode,
                 initOption

            });
            fieldValue = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(336130), BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                d,
                e
            });
            return fieldValue.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string result;
            try
            {
                object cert = ReadCert(2);
                // Only this reader checks for empty certificate text before the field lookup; the
                // others pass empty text straight to the COM object.
                if (cert.ToString() != "")
                {
                    result = GetCertField(cert.ToString(), 2);
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982132) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                result = GetCertField(ReadCert(2).ToString(), 17);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982170) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                // Substring(0, 6) throws ArgumentOutOfRangeException when the field is shorter
                // than six characters, which the catch turns into an empty result.
                string shortDate = GetCertField(ReadCert(2).ToString(), 12).Substring(0, 6);
                string fullDate = StringTable.uxNGTSVKIAB(336240) + shortDate;
                // Splits the prefixed string into characters 0 to 3, 4 to 5 and 6 to 7 joined by
                // hyphens, so "ABCDEFGH" becomes "ABCD-EF-GH"; a prefixed string shorter than 8
                // characters throws and yields "".
                result = fullDate.Substring(0, 4) + '-' + fullDate.Substring(4, 2) + '-' + fullDate.Substring(6, 2);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982210) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            string result;
            try
            {
                // Reads field 20 from the selector 2 certificate.
                result = GetCertField(ReadCert(2).ToString(), 20);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982252) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string result;
            try
            {
                // Returns the raw certificate text from selector 2 without extracting any field.
                result = ReadCert(2);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(982294) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptRegistryValue(string d)
        {
            string result;
            try
            {
                // Looks under HKEY_CURRENT_USER at registryPath, with d used as the value name.
                string encryptedValue = ReadRegistryString(Registry.CurrentUser, ComCaProvider.registryPath, d);
                if (encryptedValue != "")
                {
                    // The 3DES key text comes from the value name itself: it is padded with '0' to
                    // at least eight characters and cut to eight, so "ab12" gives "ab120000" and
                    // "abcdefghij" gives "abcdefgh".
                    result = ComFunction.Decrypt3DES(encryptedValue, d.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception)
            {
                // Any failure, including a decryption error or a null d, yields an empty string
                // rather than an exception.
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadRegistryString(RegistryKey d, string e, string i)
        {
            string registryValue = "";
            // The subkey is opened writable; if that access is refused, the exception leaves this
            // method and is caught by DecryptRegistryValue.
            RegistryKey registryKey = d.OpenSubKey(e, true);
            if (registryKey != null)
            {
                try
                {
                    // GetValue returns null for a missing value, so ToString throws and the empty
                    // catch leaves the result as "".
                    registryValue = registryKey.GetValue(i).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registryValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            string result;
            try
            {
                string str = "";
                // The extra steps below run only when this file exists next to the executable.
                // StartupPath carries no trailing separator, so the appended table string has to
                // supply one.
                if (System.IO.File.Exists(Application.StartupPath + StringTable.uxNGTSVKIAB(90422)))
                {
                    comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                         initArgument,
                         initMode,
                         initOption

                    });
                    // The COM result is used as the registry value name, and through it as the key
                    // source, for DecryptRegistryValue.
                    str = DecryptRegistryValue(comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(982338), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                      StringTable.uxNGTSVKIAB(982364)
                    }).ToString());
                    // The decrypted value goes to the same COM method that CheckUserPin calls, and
                    // its result is discarded; an exception here still aborts signing and returns
                    // "".
                    comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(982386), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                       str
                    }).ToString();
                }
                string signature = "";
                // Setup runs again on both branches, so the signing call always follows a fresh
                // setup whether or not the file-guarded steps ran.
                comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                     initArgument,
                     initMode,
                     initOption

                });
                // Signs d with a constant second argument of 0.
                signature = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(336376), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    d,
                    0

                }).ToString();
                result = signature;
            }
            catch (Exception exception)
            {
                // The log entry includes the input data d after the stack trace.
                ShowLog(StringTable.uxNGTSVKIAB(982414) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace + StringTable.uxNGTSVKIAB(32656) + d);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            string result;
            try
            {
                comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                     initArgument,
                     initMode,
                     initOption

                });
                // Arguments are passed as d, i, e, so the method's second and third parameters
                // reach the COM object in swapped order.
                if (comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(336430), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    d,
                    i,
                    e,
                    0

                }).ToString() == StringTable.uxNGTSVKIAB(4504))
                {
                    // Maps the COM reply: a reply equal to the 4504 string gives the 4400 string,
                    // and any other reply gives 4504; the catch below also gives 4504.
                    result = StringTable.uxNGTSVKIAB(4400);
                }
                else
                {
                    result = StringTable.uxNGTSVKIAB(4504);
                }
            }
            catch (Exception exception)
            {
                // Logs at Error level through WriteLog, together with all three inputs, rather
                // than through ShowLog.
                WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(982442) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace + StringTable.uxNGTSVKIAB(32818) + d + StringTable.uxNGTSVKIAB(32832) + e + StringTable.uxNGTSVKIAB(32854) + i);
                result = StringTable.uxNGTSVKIAB(4504);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            // Always returns the same fixed table string without making any call.
            return StringTable.uxNGTSVKIAB(4504);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                // Selector 1, unlike the signing-certificate readers, which use 2.
                result = ReadCert(1);
            }
            catch (Exception exception)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(982470) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string result;
            // The certificate comes either from file e, when it exists, or from the COM object
            // through ReadCert(1).
            if (System.IO.File.Exists(e))
            {
                ShowLog(StringTable.uxNGTSVKIAB(982514));
                // ReadAllText and the string replacements sit outside the try, so an I/O error
                // reading e is not caught here and reaches the caller.
                string cert = System.IO.File.ReadAllText(e).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "");
                // Four table strings are stripped in order, and the remaining text is passed as
                // the certificate.
                cert = cert.Replace(StringTable.uxNGTSVKIAB(864), "");
                cert = cert.Replace(StringTable.uxNGTSVKIAB(870), "");
                try
                {
                    comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                         initArgument,
                         initMode,
                         initOption

                    });
                    // Encrypts d against the certificate text through the COM object.
                    result = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(337666), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                     d,
                     cert
                    }).ToString();
                }
                catch (Exception exception)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(982548) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.uxNGTSVKIAB(982584));
                try
                {
                    // ReadCert already runs setup itself, so this branch needs no separate setup
                    // call before the encryption call.
                    string cert = ReadCert(1).ToString();
                    result = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(337666), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                     d,
                     cert
                    }).ToString();
                }
                catch (Exception exception2)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(982618) + exception2.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            string result;
            try
            {
                comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                     initArgument,
                     initMode,
                     initOption

                });
                // Passes d to the COM method and returns its reply as text; errors give "".
                result = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(337806), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    d
                }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(982654) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Emits 21 table strings in fixed order, each followed by a newline, so reordering or
            // removing a call changes the generated script.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.uxNGTSVKIAB(982686));
            script.AppendLine(StringTable.uxNGTSVKIAB(982862));
            script.AppendLine(StringTable.uxNGTSVKIAB(983546));
            script.AppendLine(StringTable.uxNGTSVKIAB(984274));
            script.AppendLine(StringTable.uxNGTSVKIAB(985016));
            script.AppendLine(StringTable.uxNGTSVKIAB(62018));
            script.AppendLine(StringTable.uxNGTSVKIAB(985462));
            script.AppendLine(StringTable.uxNGTSVKIAB(985870));
            script.AppendLine(StringTable.uxNGTSVKIAB(986278));
            script.AppendLine(StringTable.uxNGTSVKIAB(986602));
            script.AppendLine(StringTable.uxNGTSVKIAB(986924));
            script.AppendLine(StringTable.uxNGTSVKIAB(987434));
            script.AppendLine(StringTable.uxNGTSVKIAB(987848));
            script.AppendLine(StringTable.uxNGTSVKIAB(988254));
            script.AppendLine(StringTable.uxNGTSVKIAB(436136));
            script.AppendLine(StringTable.uxNGTSVKIAB(988888));
            script.AppendLine(StringTable.uxNGTSVKIAB(989294));
            script.AppendLine(StringTable.uxNGTSVKIAB(989646));
            script.AppendLine(StringTable.uxNGTSVKIAB(990032));
            script.AppendLine(StringTable.uxNGTSVKIAB(990622));
            script.AppendLine(StringTable.uxNGTSVKIAB(990932));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Two table strings in fixed order, each on its own line.
            html.AppendLine(StringTable.uxNGTSVKIAB(412428));
            html.AppendLine(StringTable.uxNGTSVKIAB(402320));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.uxNGTSVKIAB(13234);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            // Snapshot of the field; the finally block restores it, so an instance created here is
            // discarded after the call and an existing one is left in place.
            object previous = comObject;
            int result;
            try
            {
                if (comObject == null)
                {
                    // The instance is created before the empty-input check, so a creation failure
                    // returns 2 even for empty input.
                    comObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(402600))));
                }
                // Null or empty input returns 0 without making any COM call.
                if (string.IsNullOrEmpty(d))
                {
                    result = 0;
                }
                else
                {
                    comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                     initArgument,
                     initMode,
                     initOption

                    });
                    // Returns 1 only when the COM reply equals the 4504 string; any other reply
                    // returns 0.
                    if (comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(982386), BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                            d

                    }).ToString() == StringTable.uxNGTSVKIAB(4504))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(991446) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                // 2 marks an exception, separate from 0 for a rejected or empty input.
                result = 2;
            }
            finally
            {
                comObject = previous;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three table-string pairs on every call, so callers can
            // change it without affecting later calls.
            return new Dictionary<string, string>
            {
               {
               StringTable.uxNGTSVKIAB(29190),

                   StringTable.uxNGTSVKIAB(29202)
               },
               {
               StringTable.uxNGTSVKIAB(29214),

                   StringTable.uxNGTSVKIAB(991482)
               },
               {
               StringTable.uxNGTSVKIAB(31974),

                   StringTable.uxNGTSVKIAB(995342)
               }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Same snapshot-and-restore pattern as CheckUserPin: an instance created for this call
            // does not outlive it.
            object previous = comObject;
            string result;
            try
            {
                if (comObject == null)
                {
                    comObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(402600))));
                }
                comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                 initArgument,
                 initMode,
                 initOption

                });
                // Same COM call and argument as the first step of SignData, but returning the raw
                // reply without the registry lookup or decryption.
                result = comObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(982338), BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    StringTable.uxNGTSVKIAB(982364)

                }).ToString();
            }
            catch (Exception exception)
            {
                // Errors are logged and yield "", and the finally block below still restores the
                // field.
                ShowLog(StringTable.uxNGTSVKIAB(996034) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(982068) + exception.StackTrace);
                result = "";
            }
            finally
            {
                comObject = previous;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCaProvider()
        {
            // Only the setup arguments and ProgIDs are set here; the COM instance is not created
            // until CAInit, CheckUserPin or GetDeviceNum runs.
            progIds = new string[] { StringTable.uxNGTSVKIAB(996076), StringTable.uxNGTSVKIAB(996126) };
            initArgument = StringTable.uxNGTSVKIAB(996168);
            initOption = StringTable.uxNGTSVKIAB(348562);
        }
    }
}
