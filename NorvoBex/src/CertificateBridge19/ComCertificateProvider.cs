/*
 * Wraps a COM component, created from a class ID taken from the string table, behind the CommonCA
 * overrides, so that certificate fields, signing, verification and session-key work all run
 * through late-bound InvokeMember calls. CAInit creates the shared comObject field and CAClose
 * clears it. DataVerifyOnServer also creates the object if it is still null. The other COM-using
 * methods read the field without a null check. Most getters first call IsComReady or
 * IsEncryptReady, then call one member with a key string, a numeric index and an empty string, and
 * only the index changes between getters. Most exceptions are logged through ShowLog with message
 * and stack trace and turned into an empty string or a fixed string-table value.
 */
using CaContracts;
using System;
using System.Text;

namespace CertificateBridge19
{
    [Obsolete("作废，具体咨询CA组")]
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the two ProgID strings filled in by the constructor. GetProgID returns this same
        /// array object, so a caller that edits an element changes the array this provider keeps.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Late-bound COM instance shared by every call. It is null before CAInit succeeds and
        /// after CAClose. When it is null, any method that uses it without a check gets a
        /// NullReferenceException, which that method's catch logs and turns into its failure value.
        /// </summary>
        private object comObject;

        /// <summary>
        /// Returns a fixed type code of 20 whatever the state of the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 20;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Resolves the CLSID with throwOnError false and creates the instance. If creation fails,
        /// the exception is caught, logged with message and stack trace, and 0 is returned instead
        /// of 1. The parameter d is not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(308380)), throwOnError: false);
                comObject = Activator.CreateInstance(comType);
                return 1;
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308456) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference. Later getters then fail inside their try blocks and return "",
        /// while DataVerifyOnServer would create a new instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            comObject = null;
        }

        /// <summary>
        /// Makes no COM call and reads none of its arguments, so it reports 1 on every call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                return 1;
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308508) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Calls one member with the integer 1 and discards its result. Then it calls a second
        /// member with six arguments: a key string, three empty strings, a second table string and
        /// an empty string. It returns true only when that result converts to false, so a returned
        /// true gives false. Nothing here is caught, so exceptions reach the caller's catch block.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsComReady()
        {
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                1
            });
            if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                StringTable.StringTable.GetString2(308536),
                "",
                "",
                "",
                StringTable.StringTable.GetString2(308544),
                ""
            })))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same two-call sequence as IsComReady. The only difference is the first argument of the
        /// check call, which uses a different key string; GetCertEncrypt and the fallback path of
        /// GetEncryptSK depend on that key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsEncryptReady()
        {
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                1
            });
            if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
            {
                StringTable.StringTable.GetString2(308618),
                "",
                "",
                "",
                StringTable.StringTable.GetString2(308544),
                ""
            })))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the shared field-lookup member for index 2 under the IsComReady key. The getters
        /// below use the same member with indices 9, 6, 1 and 8, and SignData uses index 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (IsComReady())
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        2,
                        ""
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308652) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (IsComReady())
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        9,
                        ""
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308684) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads index 6 and drops the last character of its text, so a 9-character result returns
        /// its first 8 characters. An empty result makes Substring get length -1 and throw, and the
        /// catch then returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (IsComReady())
                {
                    object validDate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        6,
                        ""
                    });
                    return validDate.ToString().Substring(0, validDate.ToString().Length - 1);
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308718) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The parameter d is not passed on. The result depends only on index 1 of the current COM
        /// state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                if (IsComReady())
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        1,
                        ""
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308754) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (IsComReady())
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        8,
                        ""
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308790) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Two steps. It fetches the index-0 object, then passes that object and the input d to the
        /// signing member and returns its text. The parameter e is not used. On failure the log
        /// line also includes d.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                if (IsComReady())
                {
                    object certificate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        0,
                        ""
                    });
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308828), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        certificate,
                        d
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308858) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                return "";
            }
        }

        /// <summary>
        /// Only d and i reach the COM member, as (i, d); e is used only in the failure log. When
        /// the member's text equals table entry 69826 the method returns entry 11324, otherwise
        /// entry 69826. There is no null check on comObject, so a null object also ends with entry
        /// 69826 after logging.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308880), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    i,
                    d
                }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308926) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Creates the COM object on demand, so it can run without CAInit. It calls the same member
        /// and argument order as DataVerify, but the mapping is reversed: a result equal to entry
        /// 69826 is returned as that entry, any other result gives 11324, and an exception also
        /// gives 11324.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                if (comObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(308380)), throwOnError: false);
                    comObject = Activator.CreateInstance(comType);
                }
                if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308880), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    i,
                    d
                }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308948) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// Uses the IsEncryptReady check and reads index 8 under its key. GetCertConext reads the
        /// same index under the IsComReady key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (IsEncryptReady())
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308618),
                        8,
                        ""
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(308976) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two paths, chosen by whether a file exists at path e. The file path runs
        /// the check call with the file's text as its sixth argument and then calls the encrypt
        /// member with "" and d. The other path runs IsEncryptReady and then calls the same member
        /// with the index-0 object and d.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            if (System.IO.File.Exists(e))
            {
                ShowLog(StringTable.StringTable.GetString2(309014));
                // The file is read outside any try block, so an I/O error here reaches the caller
                // instead of being logged. Four table strings are removed from the text before it
                // is passed to the COM object.
                string certText = System.IO.File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // A result that converts to true ends the method with "" before any
                    // encryption. Only a false result leads on to the encrypt call, which matches
                    // the inverted check in IsComReady.
                    if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308618),
                        "",
                        "",
                        "",
                        "",
                        certText
                    })))
                    {
                        return "";
                    }
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        "",
                        d
                    }).ToString();
                }
                catch (Exception exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(309080) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                    return "";
                }
            }
            // This fallback path fetches the index-0 object under the IsComReady key, even though
            // its readiness check is IsEncryptReady.
            ShowLog(StringTable.StringTable.GetString2(309110));
            try
            {
                if (IsEncryptReady())
                {
                    object certificate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        StringTable.StringTable.GetString2(308536),
                        0,
                        ""
                    });
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                    {
                        certificate,
                        d
                    }).ToString();
                }
                return "";
            }
            catch (Exception exception2)
            {
                ShowLog(StringTable.StringTable.GetString2(309138) + exception2.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes d to one member and only when that call returns 0 reads the result from a second,
        /// argument-less member. Any other return code gives "". No readiness check is made here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                object result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10426), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[]
                {
                    d
                });
                if (Convert.ToInt32(result) == 0)
                {
                    return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309168), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]).ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(309186) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(308484) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a new StringBuilder on each call with 19 table lines. The two branches share the
        /// first three lines, the twelfth line and the last six, and differ in the rest depending
        /// on UseCustomLayOut.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            if (UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(199042));
                script.AppendLine(StringTable.StringTable.GetString2(309212));
                script.AppendLine(StringTable.StringTable.GetString2(309710));
                script.AppendLine(StringTable.StringTable.GetString2(310210));
                script.AppendLine(StringTable.StringTable.GetString2(310588));
                script.AppendLine(StringTable.StringTable.GetString2(310962));
                script.AppendLine(StringTable.StringTable.GetString2(311318));
                script.AppendLine(StringTable.StringTable.GetString2(225866));
                script.AppendLine(StringTable.StringTable.GetString2(172144));
                script.AppendLine(StringTable.StringTable.GetString2(226696));
                script.AppendLine(StringTable.StringTable.GetString2(311676));
                script.AppendLine(StringTable.StringTable.GetString2(312222));
                script.AppendLine(StringTable.StringTable.GetString2(312504));
                script.AppendLine(StringTable.StringTable.GetString2(312972));
                script.AppendLine(StringTable.StringTable.GetString2(313342));
                script.AppendLine(StringTable.StringTable.GetString2(313808));
                script.AppendLine(StringTable.StringTable.GetString2(314282));
                script.AppendLine(StringTable.StringTable.GetString2(102530));
                script.AppendLine(StringTable.StringTable.GetString2(314640));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(199042));
                script.AppendLine(StringTable.StringTable.GetString2(309212));
                script.AppendLine(StringTable.StringTable.GetString2(309710));
                script.AppendLine(StringTable.StringTable.GetString2(314918));
                script.AppendLine(StringTable.StringTable.GetString2(315398));
                script.AppendLine(StringTable.StringTable.GetString2(315874));
                script.AppendLine(StringTable.StringTable.GetString2(316348));
                script.AppendLine(StringTable.StringTable.GetString2(316820));
                script.AppendLine(StringTable.StringTable.GetString2(317178));
                script.AppendLine(StringTable.StringTable.GetString2(317490));
                script.AppendLine(StringTable.StringTable.GetString2(317826));
                script.AppendLine(StringTable.StringTable.GetString2(312222));
                script.AppendLine(StringTable.StringTable.GetString2(318472));
                script.AppendLine(StringTable.StringTable.GetString2(312972));
                script.AppendLine(StringTable.StringTable.GetString2(313342));
                script.AppendLine(StringTable.StringTable.GetString2(313808));
                script.AppendLine(StringTable.StringTable.GetString2(314282));
                script.AppendLine(StringTable.StringTable.GetString2(102530));
                script.AppendLine(StringTable.StringTable.GetString2(314640));
            }
            return script;
        }

        /// <summary>
        /// Returns three fixed table lines in a fresh builder on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(319106));
            script.AppendLine(StringTable.StringTable.GetString2(235544));
            script.AppendLine(StringTable.StringTable.GetString2(319326));
            return script;
        }

        /// <summary>
        /// These overrides return constants: an empty name, one fixed table string, and an empty
        /// builder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 2 for any input without contacting the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            return 2;
        }

        /// <summary>
        /// Fixed value 1, independent of the loaded certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Only fills progIds. The COM object is not created until CAInit or DataVerifyOnServer
        /// runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComCertificateProvider()
        {
            progIds = new string[]
            {
                StringTable.StringTable.GetString2(113970),
                StringTable.StringTable.GetString2(319536)
            };
        }
    }
}
