/*
 * Adapts one certificate provider to the NorvoBex.CommonCA contract that the host calls through
 * its overrides. Most members return fixed values (empty strings, 1, or string-table entries), so
 * only two operations do real work. CertInit creates a COM object from a CLSID and keeps it in
 * comObject, which DataVerifyOnServer later calls by late binding, so CertInit must succeed first.
 * DataVerify instead loads a helper assembly from the web application's folder on each call and
 * invokes its DataVerify method through reflection. Failures are caught and logged, and each
 * member returns its fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Reflection;

namespace CertificateAgent3
{
    class CaComBridge2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the COM instance made by CertInit; it stays null until CertInit succeeds, and
        /// DataVerifyOnServer depends on it.
        /// </summary>
        private object comObject = null;
        /// <summary>
        /// Built once per instance from two string-table entries; GetProgID hands out this same
        /// array.
        /// </summary>
        private string[] progIds = new string[] { StringTable.StringTable.GetString2(1456716) , StringTable.StringTable.GetString2(1456766) };
        
        /// <summary>
        /// NoInlining keeps this member as its own frame, so it shows up by name in the stack
        /// traces that the catch blocks log; the same attribute appears on every member below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // A fixed type code that the base class or host reads; this class does not use it
            // itself.
            return 188;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int Pramv)
        {
            // Needs no setup and keeps no state, so it reports success (1) whatever Pramv is.
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(1459644) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID() 
        {
            // Returns the field itself rather than a copy, so a caller that edits the array
            // changes what later calls return.
            return this.progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose() {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int iCertType, string sCertSN, string sCertDN) {
            try {
                // new Guid throws FormatException if the table entry is not a valid GUID, and
                // CreateInstance throws if the class is not registered; both reach the catch and
                // give 0.
                System.Type type = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(1459696)));
                // If CreateInstance throws, this assignment does not run and comObject keeps its
                // earlier value (null on first use).
                this.comObject = System.Activator.CreateInstance(type);

            return 1;
            }
            catch (Exception exc) {
                ShowLog(StringTable.StringTable.GetString2(1459772) + exc.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + exc.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
            // There is no certificate lookup, so callers always get an empty serial number; the
            // other getters below follow the same pattern.
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1459800) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1459832) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1459866) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string iType) {
            try {
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1459902) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1459938) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string sContent, short iIsBase64) {
            try {
            return "";
            }
            catch (Exception e) {
                // The log line adds sContent after the stack trace, so the content being signed
                // ends up in the log on failure.
                ShowLog(StringTable.StringTable.GetString2(1459976) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace + StringTable.StringTable.GetString2(94638) + sContent);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string sSigntureData, string sSrcData, string sFingerSrcData, short iSignType, string sDN, short iCertSN, short iIsBase64) {
            try {
                // The helper type is resolved again on every call, and a new instance is made each
                // time, so the helper keeps no state between verifications.
                Type type = LoadHelperType();
                // GetMethod matches by name only, so an overloaded helper method throws
                // AmbiguousMatchException and a missing one gives null and then
                // NullReferenceException. Both reach the catch. The two short arguments are passed
                // boxed as Int16, so the helper's parameters must accept that type. Example: if
                // the helper returns the entry 11324 string, that entry is passed back; any other
                // result, including null (Convert.ToString gives an empty string), yields entry
                // 69826.
                if (Convert.ToString(type.GetMethod(nameof(DataVerify)).Invoke(Activator.CreateInstance(type), new object[] { sSigntureData, sSrcData, sFingerSrcData, iSignType, sDN, iCertSN, iIsBase64 })) == StringTable.StringTable.GetString2(11324)) {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e) {
                // The signature, source data and fingerprint data are all added to the log
                // message, so large inputs make long log entries.
                ShowLog(StringTable.StringTable.GetString2(1459998) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace + StringTable.StringTable.GetString2(94760) + sSigntureData + StringTable.StringTable.GetString2(94774) + sSrcData + StringTable.StringTable.GetString2(94796) + sFingerSrcData);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string InData, string CertB64String, string OutData)
        {
            try
            {
                // Calls the member named by table entry 1460020 on the stored COM object, passing
                // InData and OutData in that order. If CertInit never succeeded, comObject is null
                // and this throws NullReferenceException. A null return also throws, at ToString.
                // Both go to the catch.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1460020), (BindingFlags.InvokeMethod), null, this.comObject, new object[] { InData, OutData }).ToString();
            }
            catch (Exception e)
            {
                // Unlike the other members, this one logs through WriteLog at Error level rather
                // than ShowLog.
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1460054) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                // On any failure the caller gets table entry 11324.
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Type LoadHelperType() {
            // HttpContext.Current is only set on a thread serving a request, so calling this
            // elsewhere throws NullReferenceException, which DataVerify catches.
            string path = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178) );
            Assembly assembly;
            try
            {
                // The file name is appended directly to the mapped path, so any path separator has
                // to come from one of the two table entries.
                assembly = Assembly.LoadFile(path + StringTable.StringTable.GetString2(1460082));
            }
            catch
            {
                // Any load error is replaced by a fixed message, so the original exception and its
                // detail are not passed on.
                throw new Exception(StringTable.StringTable.GetString2(1460134));
            }
            // GetType returns null instead of throwing when the name is not found, which is why
            // the explicit check follows.
            Type type = assembly.GetType(StringTable.StringTable.GetString2(1460234));
            if (type == null)
            {
                throw new Exception(StringTable.StringTable.GetString2(195378));
            }
            return type;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1460284) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sSymStr, string sAppPath) {
            // File.Exists returns false rather than throwing for a null, empty or unreadable path,
            // so those inputs take the else branch.
            if (System.IO.File.Exists(sAppPath)) {
                // The two branches differ only in the message they log; both return an empty
                // string.
                ShowLog(StringTable.StringTable.GetString2(1460322) );
                try {
                   return "";
                }
                catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1460350) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
            return "";
                }
            }
            else {
                ShowLog(StringTable.StringTable.GetString2(1460380) );
                try {
                    return "";
                }
                catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1460408) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
            return "";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sEncryptSK) {
            try {
            return "";
            }
            catch (Exception e) {
                ShowLog(StringTable.StringTable.GetString2(1460438) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1459672) + e.StackTrace);
                return "";
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            // The output is sixteen table entries, each followed by a newline, in exactly this
            // order; reordering the calls changes the text callers get.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(1460464));
            sb.AppendLine(StringTable.StringTable.GetString2(1460524));
            sb.AppendLine(StringTable.StringTable.GetString2(1460694));
            sb.AppendLine(StringTable.StringTable.GetString2(1461268));
            sb.AppendLine(StringTable.StringTable.GetString2(1463230));
            sb.AppendLine(StringTable.StringTable.GetString2(1463736));
            sb.AppendLine(StringTable.StringTable.GetString2(1464242));
            sb.AppendLine(StringTable.StringTable.GetString2(98328));
            sb.AppendLine(StringTable.StringTable.GetString2(1464712));
            sb.AppendLine(StringTable.StringTable.GetString2(1465006));
            sb.AppendLine(StringTable.StringTable.GetString2(1465576));
            sb.AppendLine(StringTable.StringTable.GetString2(1466206));
            sb.AppendLine(StringTable.StringTable.GetString2(1466540));
            sb.AppendLine(StringTable.StringTable.GetString2(1466752));
            sb.AppendLine(StringTable.StringTable.GetString2(1466996));
            sb.AppendLine(StringTable.StringTable.GetString2(118890));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
        // A new builder holding three table entries on separate lines is returned on every call.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(StringTable.StringTable.GetString2(1467296));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
        sb.AppendLine(StringTable.StringTable.GetString2(1467504));
        return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
        // Returns a new, empty builder, so callers receive no extra text from this provider.
        StringBuilder sb = new StringBuilder();
        return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            // Returns a fixed table entry; nothing here depends on the installed certificate.
            return StringTable.StringTable.GetString2(69820);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string sPinCode)
        {
            // Returns 1 for any sPinCode, including null or empty, because no device check takes
            // place.
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // The collection initializer calls Add for each pair, so if two of the key entries
            // were equal this would throw ArgumentException; each call builds a new dictionary, so
            // callers may change it freely.
            return new Dictionary<string, string> { { StringTable.StringTable.GetString2(122908) , StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932) , StringTable.StringTable.GetString2(1467736) }, { StringTable.StringTable.GetString2(125756) , StringTable.StringTable.GetString2(1470732) } };
        }
    }
}
