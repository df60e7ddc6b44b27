/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA interface: it creates the component
 * from a class ID and calls its methods by name through late-bound reflection. CAInit must run
 * first to create the shared comObject. CertInit then runs two setup calls and caches the signing
 * certificate in signCert. GetCertSN, GetCertUnitName, GetCertValidDate and GetCertDN pass that
 * certificate back to the component with different integer selectors, while signing, verification
 * and key encryption go straight to the component. Most failures are logged and turned into an
 * empty string or a status code; GetDeviceNum logs and rethrows instead.
 */
namespace CertificateAdapter7
{
    /// <summary>
    /// Each adapter object holds its own COM instance, and all members read and write the fields
    /// below without locking.
    /// </summary>
    class ComCertificateAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance, set by CAInit or on demand by DataVerifyOnServer. It is null
        /// before CAInit and after CAClose; calls that use it then throw NullReferenceException
        /// inside their try blocks and return their failure value.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Signing certificate string returned by the component during CertInit. It is passed back
        /// as the first argument of the certificate queries and returned as is by GetCertConext.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Set by the constructor and handed out by GetProgID as the same array reference, so a
        /// caller that writes into it changes what later callers see.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant code reported to the common CA layer; it does not depend on any state.
            return 147;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                // Resolves the component's type from a class ID held in the string table. new Guid
                // throws FormatException on a malformed string, and GetTypeFromCLSID still returns
                // a type for an unregistered ID, so a missing registration surfaces as an
                // exception from CreateInstance.
                System.Type comType = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(104796)));
                comObject = System.Activator.CreateInstance(comType);
                // 1 means the instance exists. On the 0 path, comObject keeps whatever value it
                // had before, because the assignment is never reached.
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1975846) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, calls that use comObject fail into their catch blocks until CAInit runs
            // again, and GetCertConext returns null. DataVerifyOnServer is the only method that
            // recreates the instance itself.
            comObject = null;
            signCert = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int certType, string option1, string option2)
        {
            try
            {
                // First setup call, using the table's default address string. Its result is
                // converted with ToString and discarded, so a null return throws and lands in the
                // catch.
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(1975910) }).ToString();
                // Second setup call; its returned string alone decides the success code below.
                string strSignSn = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(1976474) }).ToString();
                // Cached for the certificate queries. A null return here also fails the method,
                // even when strSignSn was already set.
                signCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null).ToString();
                // Success depends only on strSignSn being non-empty; signCert stays stored even
                // when 0 is returned.
                if (!string.IsNullOrEmpty(strSignSn))
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976562) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Selector 5 on the cached signCert. If CertInit has not run, signCert is null and
                // is passed to the component as such.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 5 }).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976596) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Selector 2 returns a string that is split on '@' below.
                string certDN = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 2 }).ToString();
                // Upper-cased so the Contains test on the next line is independent of the case of
                // the component's answer, provided the table string is itself upper-case.
                var source = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null).ToString().ToUpper();
                // Chooses which '@'-separated field to return. For "a@b@c" the matching branch
                // returns "c" (index 2) and the other returns "b" (index 1). Too few fields raise
                // IndexOutOfRangeException, which the catch turns into an empty string.
                if (source.Contains(StringTable.StringTable.GetString2(114344)))
                {
                    return certDN.Split('@')[2];
                }
                return certDN.Split('@')[1];
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976634) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Selector 4; the component's string is returned without parsing.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 4 }).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976674) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strDnType)
        {
            try
            {
                // Selector 1 on the cached certificate; the whole result string is returned.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 1 }).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976716) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached field without calling the component, so this path never
                // reaches the catch. The value is null before CertInit and after CAClose.
                return signCert;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976758) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strInData, short nSignMethod)
        {
            try
            {
                // Asks the component for the signing certificate again rather than reading
                // signCert, so signing uses whatever certificate the component currently holds.
                string strSignCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null).ToString();
                // Signs strInData with this certificate and the fixed trailing arguments 0 and 1.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1109442), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, strSignCert, 0, 1 }).ToString();
            }
            catch (System.Exception ex)
            {
                // The input data is appended to the log entry after the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976802) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + strInData);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string strInData, string strSign, string strCert, short VeriMethod, string strExtra, short nSignMethod, short iFlag)
        {
            try
            {
                // Convert.ToString maps a null result to an empty string, so only an exact match
                // with table entry 69826 takes the first branch. That match returns entry 11324;
                // every other answer, including null, returns entry 69826.
                if (System.Convert.ToString(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1028922), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, strCert, strSign, 0 })) == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception ex)
            {
                // The log entry carries the data, the signature and the certificate, each after
                // its own table label.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976830) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strInData + StringTable.StringTable.GetString2(94774) + strSign + StringTable.StringTable.GetString2(94796) + strCert);
                // A failure reports the same value as a non-matching answer.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strInData, string strSign, string strCert)
        {
            try
            {
                // Creates the component on demand, so this call works without CAInit or after
                // CAClose.
                if (comObject == null)
                {
                    System.Type comType = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(104796)));
                    comObject = System.Activator.CreateInstance(comType);
                }
                // The address comes from the application-settings key in the table, falling back
                // to the same default that CertInit uses.
                string webURL = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1976858)];
                if (string.IsNullOrEmpty(webURL))
                {
                    webURL = StringTable.StringTable.GetString2(1975910);
                }
                // Repeats the two setup calls from CertInit, here with the configured address, on
                // every verification.
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { webURL });
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(1976474) });
                // Same verification call and argument order as DataVerify: data, certificate,
                // signature, 0. A null result throws at ToString and ends in the catch.
                object verifyResult = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1028922), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, strCert, strSign, 0 });
                // The mapping here differs from DataVerify. A match with entry 69826 returns
                // 69826, while an empty answer, any other answer and any exception all return
                // 11324.
                if (!string.IsNullOrEmpty(verifyResult.ToString()))
                {
                    if (verifyResult.ToString() == StringTable.StringTable.GetString2(69826))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976892) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Fetches the encryption certificate from the component on each call; nothing is
                // cached.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1976926) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strInData, string certificatePath)
        {
            string result;
            // An existing file at certificatePath supplies the certificate; otherwise the
            // component's own encryption certificate is used.
            if (System.IO.File.Exists(certificatePath))
            {
                ShowLog(StringTable.StringTable.GetString2(1976970));
                // The file is read outside the try block, so an I/O error here propagates to the
                // caller. The five Replace calls on this and the next two lines strip fixed table
                // strings from the text before it is passed on.
                string str = System.IO.File.ReadAllText(certificatePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                str = (str.Replace(StringTable.StringTable.GetString2(80340), ""));
                str = (str.Replace(StringTable.StringTable.GetString2(80346), ""));
                try
                {
                    // Encrypts strInData for the stripped file certificate, with a trailing 0.
                    result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, str, 0 }).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1977004) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1977040));
                try
                {
                    // Same call as GetCertEncrypt; its result feeds straight into the encryption
                    // call below.
                    string encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null).ToString();
                    result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, encryptCert, 0 }).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1977074) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                    result = "";
                }
            }
            // Both branches leave result set, either to the component's answer or to an empty
            // string.
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strInData)
        {
            try
            {
                // Takes only the input and a trailing 0; unlike GetEncryptSK, no certificate is
                // passed.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strInData, 0 }).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1977110) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            // Each AppendLine adds one line of script text in a fixed order. The address is
            // spliced into the first and fourteenth lines.
            System.Text.StringBuilder sb_js = new System.Text.StringBuilder();
            // Same settings key and default as DataVerifyOnServer, so the page script and the
            // server-side check use one address.
            string webURL = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1976858)];
            if (string.IsNullOrEmpty(webURL))
            {
                webURL = StringTable.StringTable.GetString2(1975910);
            }
            sb_js.AppendLine(StringTable.StringTable.GetString2(1109814) + webURL + StringTable.StringTable.GetString2(1977142));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1663590));
            sb_js.AppendLine(StringTable.StringTable.GetString2(546806));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1031732));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1032076));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1977406));
            sb_js.AppendLine(StringTable.StringTable.GetString2(121136));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1663992));
            sb_js.AppendLine(StringTable.StringTable.GetString2(274082));
            sb_js.AppendLine(StringTable.StringTable.GetString2(268398));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1977764));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1214266));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1978236));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1034834) + webURL + StringTable.StringTable.GetString2(1978606));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1978996));
            sb_js.AppendLine(StringTable.StringTable.GetString2(1087586));
            // A new builder on each call, owned by the caller.
            return sb_js;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb_obj = new System.Text.StringBuilder();
            // Two fixed lines from the table; nothing here depends on configuration.
            sb_obj.AppendLine(StringTable.StringTable.GetString2(554006));
            sb_obj.AppendLine(StringTable.StringTable.GetString2(1979296));
            return sb_obj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can append to it or print it
            // without a check.
            return new System.Text.StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty string rather than null.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                // The ActiveX control is added to a Form between BeginInit and EndInit so that it
                // is sited in a container before its methods are called. The form is never shown.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                // Argument 4 is passed unchanged to the control's ReadSerial.
                string devNo = axOcxToChen.ReadSerial(4);
                // The control is disposed before returning; the serial string stays valid
                // afterwards.
                axOcxToChen.Dispose();
                return devNo;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1979500) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                // Unlike the other members, the error is logged and then rethrown to the caller.
                throw ex;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // Hosts the control on a Form that is never shown, in the same way as
                // GetDeviceNum, so its methods can be called.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                frm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Returns 1 only when the control answers exactly 1. Any other answer gives 0 and
                // any exception gives 2, so callers can tell a non-matching answer from a failed
                // check.
                if (axDocEdit.CheckUserPin(19, pin, StringTable.StringTable.GetString2(884852)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1979542) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1975880) + ex.StackTrace);
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant; it does not depend on the loaded certificate.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed pairs from the table on each call. The
            // collection initializer calls Add, which throws on a duplicate key, so the three key
            // strings must differ.
            return new System.Collections.Generic.Dictionary<string, string> {
                { StringTable.StringTable.GetString2(122908),  StringTable.StringTable.GetString2(122920)},
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1979578)},
                { StringTable.StringTable.GetString2(125756) ,StringTable.StringTable.GetString2(1981430)}
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComCertificateAdapter()
        {
            // Two empty entries; GetProgID returns this same array.
            progIds = new string[2] {"", ""};
        }
    }
}
