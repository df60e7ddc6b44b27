/*
 * Wraps a COM component, created from a CLSID in CAInit, behind the CommonCA overrides. Every call
 * to the component is late-bound through InvokeMember, with method names looked up in StringTable.
 * Most certificate reads follow one sequence: InitializeCertSession, a selector call with 0 or 1,
 * a call with no arguments, and a read call with an integer index whose result is returned as a
 * string. The certComObject field is the shared state: CAInit must succeed before any method that
 * uses it, and CAClose clears it. Exceptions from component calls are caught in the calling
 * override, written to ShowLog with message and stack trace, and turned into an empty string, 0 or
 * a fixed table string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CaProviderBaseLib
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly; it is also marked
    /// obsolete, so uses of it inside the assembly raise an obsolete warning.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// The instance's progIds field gets two table strings here and is never reassigned.
        /// GetProgID returns this same array, so a caller that changes an element changes what
        /// later calls see.
        /// </summary>
        public CaCertificateProvider3()
        {
            progIds = new string[2] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(265534) };
        }
        /// <summary>
        /// Fixed provider type code; nothing in this class reads it back.
        /// </summary>
        public override int CAType()
        {
            return 22;
        }
        /// <summary>
        /// initFlag is ignored. The CLSID string from the table is resolved to a type, and the
        /// instance is created from it. Returns 1 on success and 0 if either step throws, for
        /// example when the class cannot be created. Calling it again replaces certComObject with a
        /// new instance.
        /// </summary>
        public override int CAInit(int initFlag)
        {
            try
            {
                System.Type type = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(299220)));
                certComObject = System.Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(933710) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Only drops the reference. After this, every method that touches certComObject throws
        /// NullReferenceException inside its try and returns its failure value until CAInit runs
        /// again.
        /// </summary>
        public override void CAClose()
        {
            certComObject = null;
        }
        /// <summary>
        /// Returns 1 for any arguments. The device type, serial and name are neither used nor
        /// stored, and nothing in the try can throw.
        /// </summary>
        public override int CertInit(int usrDevType, string usrCertSN, string usrCertUN)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(933762) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Public and without a catch, so a failing component call or a null certComObject
        /// propagates to the caller; the overrides here always call it inside their own try. It
        /// makes one call with f, then a check call; if the check's string result is not ordinally
        /// equal to table entry 69826, the same method is called again with s. It ends with a call
        /// taking the integer 1. A null result from the check call throws at ToString.
        /// </summary>
        public void InitializeCertSession()
        {
            string f = StringTable.StringTable.GetString2(933790);
            string s = StringTable.StringTable.GetString2(933808);
            certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(933820), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { f });
            if (!certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(933866), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { StringTable.StringTable.GetString2(485168) }).ToString().Equals(StringTable.StringTable.GetString2(69826)))
            {
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(933820), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { s });
            }
            certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299348), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 1 });
        }
        /// <summary>
        /// Runs the common sequence with selector 0 and read index 4. The result of the no-argument
        /// call is ignored here, unlike in SignData.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 0 });
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(933896) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Same sequence with selector 0 and read index 8, and then a trailing six-character number
        /// is stripped. For example, "ABC123456" has length 9, its last six characters "123456"
        /// parse, and "ABC" is returned.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 0 });
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                string value = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 8 }).ToString();
                // A value of six characters or fewer is returned whole, so "123456" stays as it
                // is.
                if (value.Length > 6)
                {
                    string subValue = value.Substring(value.Length - 6, 6);
                    int len = 0;
                    // len is never read; only whether parsing succeeds matters. int.TryParse also
                    // accepts a leading sign and surrounding white space, so a tail such as "
                    // +1234" is stripped as well.
                    if (int.TryParse(subValue, out len))
                    {
                        value = value.Substring(0, value.Length - 6);
                    }
                }
                return value;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(933928) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Uses selector 1 instead of 0 and read index 6; the string is passed on in whatever
        /// format the component returns.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 1 });
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 6 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(933962) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns a fixed table string. MACKey is ignored and the component is not called.
        /// </summary>
        public override string GetCertDN(string MACKey)
        {
            try
            {
                return StringTable.StringTable.GetString2(933998);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(934086) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Selector 0 and read index 9. GetCertEncrypt uses the same index with selector 1, so the
        /// two differ only in the selector value.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 0 });
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 9 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(934122) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// nOption is ignored. A signature is read only when the no-argument call returns 0 and the
        /// sign call with data and 1 also returns 0. Because of short-circuit evaluation, the sign
        /// call is skipped when the first result is nonzero. Convert.ToInt32 turns a null result
        /// into 0, so null counts as success. Any other outcome returns "", the same value as an
        /// exception.
        /// </summary>
        public override string SignData(string data, short nOption)
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 0 });
                object userLogInResult = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                string prvSign = "";
                if (Convert.ToInt32(userLogInResult) == 0 && Convert.ToInt32(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299824), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[2] { data, 1 })) == 0)
                {
                    prvSign = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299836), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { }).ToString();
                }
                return prvSign;
            }
            catch (Exception ex)
            {
                // The log line ends with the full input data after a table separator.
                ShowLog(StringTable.StringTable.GetString2(934160) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }
        /// <summary>
        /// Only the certificate, data and signature are used; type, caKey, inDataType and encode
        /// are ignored. The component gets them in the order encCert, signData, inData, followed by
        /// 1 and 0. There is no InitializeCertSession call, so only CAInit is required. A result of
        /// 0 maps to table entry 11324 and anything else to 69826. An exception also returns 69826,
        /// so errors look the same as a failed check.
        /// </summary>
        public override string DataVerify(string encCert, string inData, string signData, short type, string caKey, short inDataType, short encode)
        {
            try
            {
                int verifyInt = Convert.ToInt32(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74376), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[5] { encCert, signData, inData, 1, 0 }));
                if (verifyInt == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // Logs the certificate, data and signature in full, each after its own table
                // label.
                ShowLog(StringTable.StringTable.GetString2(934182) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + encCert + StringTable.StringTable.GetString2(94774) + inData + StringTable.StringTable.GetString2(94796) + signData);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// Always returns the same value DataVerify gives for failure, without calling the
        /// component.
        /// </summary>
        public override string DataVerifyOnServer(string encCert, string inData, string signData)
        {
            return StringTable.StringTable.GetString2(69826);
        }
        /// <summary>
        /// Selector 1 and read index 9, the same read that GetEncryptSK's else branch uses to get
        /// its key.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitializeCertSession();
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 1 });
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 9 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(934204) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Takes the key from the file at keyPath when it exists, and otherwise from the component.
        /// Either key is passed with rndNo to the same call, and its result is read only when that
        /// call returns 0. File.Exists is false for a null or empty path, so such paths use the
        /// component.
        /// </summary>
        public override string GetEncryptSK(string rndNo, string keyPath)
        {
            string result = "";
            string strSymKenc;
            if (System.IO.File.Exists(keyPath))
            {
                ShowLog(StringTable.StringTable.GetString2(934242));
                // The file is read before the try, so an I/O exception here, such as the file
                // being removed after the existence check, reaches the caller instead of being
                // logged. The two table strings are removed wherever they occur in the text.
                string cSymK = System.IO.File.ReadAllText(keyPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                try
                {
                    // The third argument is the string "1", not the integer used in other calls. A
                    // nonzero result leaves result empty and does not log anything.
                    if (Convert.ToInt32(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300018), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[3] { rndNo, cSymK, "1" })) == 0)
                    {
                        result = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300046), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(934270) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(934300));
                try
                {
                    InitializeCertSession();
                    certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 1 });
                    certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { });
                    object encKey = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 9 });
                    // encKey is passed as the raw object returned by the component. An empty key
                    // skips the call, and a null key throws at ToString, which leads to the logged
                    // "" return.
                    if (encKey.ToString() != "" && Convert.ToInt32(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300018), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[3] { rndNo, encKey, "1" })) == 0)
                    {
                        result = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300046), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[0] { }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(934328) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                    return "";
                }
            }
            strSymKenc = result.ToString();
            if (strSymKenc.Length > 0)
            {
                // Exactly one trailing character is removed, whatever it is, so "XYZ!" becomes
                // "XYZ"; an empty result stays empty.
                strSymKenc = strSymKenc.Substring(0, strSymKenc.Length - 1);
            }
            return strSymKenc;
        }
        /// <summary>
        /// Calls the component directly, without InitializeCertSession or the selector sequence. On
        /// a 0 result it reads with index 0; on a nonzero result it returns "".
        /// </summary>
        public override string GetDecryptSK(string encKey)
        {
            string res = "";
            try
            {
                if (Convert.ToInt32(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300190), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { encKey })) == 0)
                {
                    res = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(300218), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[1] { 0 }).ToString();
                }
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(934358) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(933738) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds a new builder on each call from sixteen table strings in a fixed order, each
        /// followed by a line break, so callers can change the builder freely.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(199042));
            sb.AppendLine(StringTable.StringTable.GetString2(934384));
            sb.AppendLine(StringTable.StringTable.GetString2(934980));
            sb.AppendLine(StringTable.StringTable.GetString2(935514));
            sb.AppendLine(StringTable.StringTable.GetString2(936288));
            sb.AppendLine(StringTable.StringTable.GetString2(262428));
            sb.AppendLine(StringTable.StringTable.GetString2(936810));
            sb.AppendLine(StringTable.StringTable.GetString2(937162));
            sb.AppendLine(StringTable.StringTable.GetString2(317490));
            sb.AppendLine(StringTable.StringTable.GetString2(263646));
            sb.AppendLine(StringTable.StringTable.GetString2(937434));
            sb.AppendLine(StringTable.StringTable.GetString2(258412));
            sb.AppendLine(StringTable.StringTable.GetString2(301948));
            sb.AppendLine(StringTable.StringTable.GetString2(259508));
            sb.AppendLine(StringTable.StringTable.GetString2(118890));
            sb.AppendLine(StringTable.StringTable.GetString2(259964));
            return sb;
        }
        /// <summary>
        /// Two table strings, each on its own line, in a new builder.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(264938));
            sb.AppendLine(StringTable.StringTable.GetString2(307944));
            return sb;
        }
        /// <summary>
        /// Returns an empty builder rather than null, so callers can append to it or print it
        /// without a null check.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Fixed table string; no component call.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        /// <summary>
        /// Returns 2 for any PIN; the PIN is not passed to the component.
        /// </summary>
        public override int CheckUserPin(string PIN)
        {
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Creates a new dictionary on each call with three fixed pairs. Dictionary.Add would throw
        /// ArgumentException if two of the looked-up keys were equal.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            info.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(880114));
            info.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(883526));
            return info;
        }
        /// <summary>
        /// Late-bound instance created in CAInit; it is null before that succeeds and after
        /// CAClose. Every InvokeMember call resolves its member through this object's runtime type.
        /// </summary>
        private object certComObject;
        /// <summary>
        /// Assigned only in the constructor and returned by GetProgID.
        /// </summary>
        private string[] progIds;
    }
}
