/*
 * Supplies an obsolete certificate-authority provider that works through COM objects. It uses a
 * signer component held by the base class to read certificate subject data, a verifier component
 * created on demand from a CLSID, and an ActiveX DocEdit control placed in an unshown form for PIN
 * checks. Calls go through Type.InvokeMember with method names from the string table, so names and
 * argument lists are not checked at compile time. Each reflective path catches its own exceptions,
 * logs them, and falls back to an empty or failure value.
 */
using System;
using System.Text;
using NorvoBex;
namespace ComCaProviders
{
    [Obsolete("作废，具体咨询CA组")]
    internal class ComDocEditCaProvider : App.ScriptBase2.CertificateAuthorityClient6
    {
        /// <summary>
        /// Set once in the constructor and returned as the same array instance by GetProgID.
        /// </summary>
        private string[] progID;

        public ComDocEditCaProvider()
        {
            progID = (new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(415376) });
        }
        public override int CAType() { return 38; }

        public override string[] GetProgID() { return progID; }

        /// <summary>
        /// Both branches begin with the same line and end with the same five lines; only the middle
        /// lines depend on UseCustomLayOut.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strB_js = new StringBuilder();
            if (UseCustomLayOut)
            {
                strB_js.AppendLine(StringTable.StringTable.GetString2(199042));
                strB_js.AppendLine(StringTable.StringTable.GetString2(265790));
                strB_js.AppendLine(StringTable.StringTable.GetString2(411208));
                strB_js.AppendLine(StringTable.StringTable.GetString2(412348));
                strB_js.AppendLine(StringTable.StringTable.GetString2(267114));
                strB_js.AppendLine(StringTable.StringTable.GetString2(256810));
                strB_js.AppendLine(StringTable.StringTable.GetString2(267466));
                strB_js.AppendLine(StringTable.StringTable.GetString2(267840));
                strB_js.AppendLine(StringTable.StringTable.GetString2(268104));
                strB_js.AppendLine(StringTable.StringTable.GetString2(268398));
                strB_js.AppendLine(StringTable.StringTable.GetString2(268686));
                strB_js.AppendLine(StringTable.StringTable.GetString2(932616));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269392));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269676));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269996));
                strB_js.AppendLine(StringTable.StringTable.GetString2(933022));
            }
            else
            {
                strB_js.AppendLine(StringTable.StringTable.GetString2(199042));
                strB_js.AppendLine(StringTable.StringTable.GetString2(271666));
                strB_js.AppendLine(StringTable.StringTable.GetString2(412978));
                strB_js.AppendLine(StringTable.StringTable.GetString2(414256));
                strB_js.AppendLine(StringTable.StringTable.GetString2(273186));
                strB_js.AppendLine(StringTable.StringTable.GetString2(262946));
                strB_js.AppendLine(StringTable.StringTable.GetString2(273630));
                strB_js.AppendLine(StringTable.StringTable.GetString2(274082));
                strB_js.AppendLine(StringTable.StringTable.GetString2(274422));
                strB_js.AppendLine(StringTable.StringTable.GetString2(268398));
                strB_js.AppendLine(StringTable.StringTable.GetString2(274794));
                strB_js.AppendLine(StringTable.StringTable.GetString2(932616));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269392));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269676));
                strB_js.AppendLine(StringTable.StringTable.GetString2(269996));
                strB_js.AppendLine(StringTable.StringTable.GetString2(933022));
            }
            return strB_js;
        }

        /// <summary>
        /// Reads the unit name from SignerComponent, which must already be set. The first call,
        /// with argument 1, is made before the subject string is read, and its return value is
        /// discarded. Any failure, including a missing marker, is logged and yields an empty
        /// string.
        /// </summary>
        public override string GetCertUnitName()
        {
            string certUnitName = string.Empty;
            try
            {
                Type type = SignerComponent.GetType();

                type.InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, SignerComponent, new object[] { 1 });
                string subjectInfo = type.InvokeMember(StringTable.StringTable.GetString2(105182), System.Reflection.BindingFlags.InvokeMethod, null, SignerComponent, new object[] { }).ToString();
                // IndexOf > 0 ignores a match at position 0, so a subject that starts with the
                // marker goes to the parsing branch.
                if (subjectInfo.IndexOf(StringTable.StringTable.GetString2(81668)) > 0)
                {
                    certUnitName = type.InvokeMember(StringTable.StringTable.GetString2(105038), System.Reflection.BindingFlags.InvokeMethod, null, SignerComponent, new object[] { }).ToString();
                    return certUnitName;
                }
                else
                {
                    // If this marker is absent, index is -1 and Substring throws
                    // ArgumentOutOfRangeException, which the catch turns into an empty name.
                    int index = subjectInfo.IndexOf(StringTable.StringTable.GetString2(501734));
                    string subjectString = subjectInfo.Substring(index, subjectInfo.Length - index);
                    int index1 = subjectString.IndexOf(StringTable.StringTable.GetString2(81702));
                    // Skips the first three characters of the tail, which begins at the marker,
                    // and keeps everything up to the terminator. A terminator that is missing or
                    // sits before position 3 makes the length negative and throws.
                    string info = subjectString.Substring(3, index1 - 3);
                    // A trailing six-character group that int.TryParse accepts is stripped only
                    // when the name is longer than six characters, e.g. "ABCD123456" becomes
                    // "ABCD" while "ABCD12345X" is kept.
                    if (info.Length > 6)
                    {
                        string no = info.Substring(info.Length - 6, 6);
                        int noInt = 0;
                        if (int.TryParse(no, out noInt))
                        {
                            info = info.Substring(0, info.Length - 6);
                        }
                    }
                    certUnitName = info;
                }
            }
            catch (Exception Eep) { WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(933578) + Eep.Message + Environment.NewLine + StringTable.StringTable.GetString2(933616) + Eep.StackTrace); certUnitName = ""; }

            return certUnitName;
        }

        /// <summary>
        /// The verifier is created from a CLSID the first time it is needed and kept in
        /// VerifierComponent for later calls. This method returns the same pair of strings as
        /// LegacyCaProvider. The success string comes back only when the call's result matches the
        /// string this method otherwise returns on failure.
        /// </summary>
        public override string DataVerifyOnServer(string signedPic, string oldPic, string certSN)
        {
            try
            {
                object commonService;
                if (VerifierComponent == null)
                {
                    Type objType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
                    VerifierComponent = Activator.CreateInstance(objType);
                }
                commonService = VerifierComponent;
                Type type = commonService.GetType();

                // The first three arguments come from the caller and the last four are fixed. A
                // null result makes ToString throw, which lands in the catch and gives the failure
                // return.
                string errvalue = type.InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, VerifierComponent, new object[] {
                    signedPic, oldPic, certSN, 0, "", 0, 2
                }).ToString();
                if (errvalue != null && Convert.ToString(errvalue) == StringTable.StringTable.GetString2(11324)) return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception Eep) { WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(933644) + Eep.Message + Environment.NewLine + StringTable.StringTable.GetString2(933616) + Eep.StackTrace); }
            return StringTable.StringTable.GetString2(11324);
        }

        public override StringBuilder EpClientJS4JS() { return new StringBuilder(); }

        /// <summary>
        /// Returns 1 if either check accepts the PIN, 0 if both reject it, and 2 if creating or
        /// calling the control throws. The control is added to a new, never-shown Form between
        /// BeginInit and EndInit so that it is initialised as a hosted control. The check with
        /// first argument 27 and a string-table value runs first, then the one with 26 and an empty
        /// string.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            try
            {
                AxIWEBOALib.AxDocEdit docedit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form signform = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(docedit)).BeginInit();
                signform.Controls.Add(docedit);
                ((System.ComponentModel.ISupportInitialize)(docedit)).EndInit();

                if (1 == docedit.CheckUserPin(27, strPin, StringTable.StringTable.GetString2(265358))) return 1;
                if (1 == docedit.CheckUserPin(26, strPin, "")) return 1;
                return 0;
            }
            catch (Exception Eep) { WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(933676) + Eep.Message + Environment.NewLine + StringTable.StringTable.GetString2(933616) + Eep.StackTrace); return 2; }

        }

        /// <summary>
        /// Constant value for this provider, independent of any certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
