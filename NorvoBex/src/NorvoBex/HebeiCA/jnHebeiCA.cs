/*
 * Wraps a COM certificate component, created from a class id, behind the CommonCA contract so
 * callers can read certificate fields, sign and verify data, and wrap or unwrap session keys. Each
 * component call is late-bound through InvokeMember on mCertObj, with method names taken from
 * EncodedStrings, and most such calls are followed by a separate status call whose result must be
 * 0. The shared fields carry state between calls: mCertObj must first be created by CAInit,
 * CheckUserPin or GetDeviceNum, szCertNo is set by an open call and passed to later calls,
 * misDevLogin lets signing and key unwrapping skip a repeat open, and szDeviceSN caches a
 * certificate string once fetched. Failures are mostly logged through WriteLog and turned into an
 * empty string or 0.
 */
using System;
using System.Text;
using NorvoBex;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Runtime.CompilerServices;

namespace NorvoBex.HebeiCA
{
    /// <summary>
    /// Provider type for the CommonCA base. Instance fields hold one device session, so one object
    /// should serve one sequence of init, open and use calls.
    /// </summary>
    class jnHebeiCA : NorvoBex.CommonCA
    {
         /// <summary>
         /// Native certificate field reader used by GetCertUnitName. From its use, IInOutRetLen is
         /// in/out: a call with a null buffer and length 0 reports the size needed, and a second
         /// call fills a buffer of that size.
         /// </summary>
         [DllImport("getcertinfo.dll", EntryPoint = "GetStrCertInfo")]
         public static extern short GetStrCertInfo([MarshalAs(UnmanagedType.LPStr)]string sInCert,short ItemType,byte[] cInRet,ref UInt32 IInOutRetLen,int Convert);


        /// <summary>
        /// Two empty entries set in the constructor and handed back unchanged by GetProgID.
        /// </summary>
        private string[] mProgIDArray;
        /// <summary>
        /// Value returned by the component's open call and passed as the first argument to the
        /// field, sign, verify and key calls; stays empty until an open succeeds.
        /// </summary>
        string szCertNo;
        /// <summary>
        /// Set true only after an open plus status check succeeds in SignData, GetDecryptSK or
        /// CheckUserPin; CAInit and CheckUserPin reset it, CAClose does not.
        /// </summary>
        bool misDevLogin;
        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum creates it; after CAClose, calls inside
        /// the try blocks fail with NullReferenceException and are logged, while GetDeviceNum
        /// creates a fresh instance.
        /// </summary>
        Object mCertObj;
        /// <summary>
        /// Fetched once from the component with (szCertNo, 0) and then reused; nothing clears it,
        /// so a later open with a different szCertNo still sees the first value.
        /// </summary>
        string szDeviceSN;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 207;
        }

        /// <summary>
        /// 组件名称，可以有多个，甚至可设置为空
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return mProgIDArray;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // The component is resolved by a class id string; if it cannot be created, the
                // exception is logged and 0 is returned instead of 1.
                Type certType = Type.GetTypeFromCLSID(new Guid(EncodedStrings.Get(730324)));
                mCertObj = Activator.CreateInstance(certType);
                // Resetting login and handle keeps a re-init from reusing a session opened before.
                misDevLogin = false;
                szCertNo = "";
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730400) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            mCertObj = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int certIndex, string arg1, string arg2)
        {
            try
            {
                // A status of 0 means success. Convert.ToUInt16 throws on a negative or too-large
                // status, which the catch turns into 0.
                int ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730460), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                if (ret == 0)
                {
                    // Open with arguments (0, 2); SignData and GetDecryptSK open with (0, 0)
                    // instead, and the returned value only counts once the status call after it
                    // reports 0.
                    szCertNo = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730490), BindingFlags.InvokeMethod, null, mCertObj, new object[] { 0, 2 }).ToString();
                    ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                    if (ret == 0)
                    {
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730556) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The same field call with (szCertNo, 0, n) serves several getters: n is 1 here, 5
                // in GetCertValidDate and 3 in GetCertDN.
                string sn = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730588), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0, 1 }).ToString();
                return sn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730640) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Two-pass read: the first GetStrCertInfo call passes a null buffer so length
                // receives the needed size, then a buffer of that size is filled.
                byte[] buffer = null;
                uint length = 0;
                short itemType = 20;
                if (string.IsNullOrEmpty(szDeviceSN))
                {
                    szDeviceSN = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730676), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0 }).ToString();
                }
                int convert = 1;
                // Item type 20 and convert 1 go to the native call unchanged; a nonzero status
                // from the size query gives an empty result.
                short ret = GetStrCertInfo(szDeviceSN, itemType, buffer, ref length, convert);
                if (ret != 0)
                {
                    return "";
                }
                buffer = new byte[length];
                // The status of the filling call is not looked at; length is updated again by
                // reference and sizes the copy below.
                ret = GetStrCertInfo(szDeviceSN, itemType, buffer, ref length, convert);
                byte[] result = new byte[length];
                for (int k = 0; k < length; k++)
                {
                    result[k] = buffer[k];
                }
                // Encoding.Default decodes with the system's default code page, then surrounding
                // white space is trimmed.
                return Encoding.Default.GetString(result).Trim();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730720) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string validDate = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730588), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0, 5 }).ToString();
                return validDate;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730758) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string item)
        {
            try
            {
                // The item argument is not used: field 3 is returned whole whatever item asks for.
                string dn = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730588), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0, 3 }).ToString();
                return dn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730798) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(szDeviceSN))
                {
                    szDeviceSN = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730676), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0 }).ToString();
                }
                // The cached hex string becomes bytes, then Base64; for example "3082" gives bytes
                // 0x30, 0x82 and the result "MII=".
                byte[] certBytes = HexStringToBytes(szDeviceSN);
                return Convert.ToBase64String(certBytes);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(730838) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] HexStringToBytes(string hex)
        {
            // Every occurrence of the separator string is removed first; if an odd number of
            // characters remains, that string is appended so the text splits into pairs. Empty
            // input yields an empty array, and a non-hex pair makes Convert.ToByte throw
            // FormatException.
            hex = hex.Replace(EncodedStrings.Get(1204), "");
            if (hex.Length % 2 != 0)
            {
                hex += EncodedStrings.Get(1204);
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int k = 0; k < bytes.Length; k++)
            {
                // Pair k spans characters 2k and 2k+1, parsed in base 16; for "3082", k = 1 reads
                // "82" and stores 0x82.
                bytes[k] = Convert.ToByte(hex.Substring(k * 2, 2), 16);
            }
            return bytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string source, short signType)
        {
            try
            {
                int ret = -1;
                // The first call opens the device and sets szCertNo; once misDevLogin is true,
                // later calls reuse that szCertNo without reopening.
                if (!misDevLogin)
                {
                    szCertNo = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730490), BindingFlags.InvokeMethod, null, mCertObj, new object[] { 0, 0 }).ToString();
                    ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                    if (ret == 0)
                    {
                        misDevLogin = true;
                    }
                    else
                    {
                        return "";
                    }
                }
                // The length passed with the data is measured after GetDataLength's substitution,
                // not source.Length.
                int length = GetDataLength(source);
                string signed = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730880), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, source, length, 0 }).ToString();
                // The signature only counts when the status call after signing returns 0;
                // otherwise the caller gets an empty string.
                ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                if (ret == 0)
                {
                    return signed;
                }
                return "";
            }
            catch (Exception ex)
            {
                // The log entry also appends the source data that failed to sign.
                WriteLog(LogLevel.Error, EncodedStrings.Get(730920) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace + EncodedStrings.Get(12208) + source);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDataLength(string data)
        {
            Regex regex = new Regex(EncodedStrings.Get(730946));
            // Result is the length of data after replacing every regex match with the replacement
            // string, so it can differ from data.Length.
            return regex.Replace(data, EncodedStrings.Get(730968)).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string signedValue, string certificate, string originalData, short signType, string extra, short option1, short option2)
        {
            try
            {
                // The certificate comes from the component with (szCertNo, 0); the certificate,
                // signType, extra and option parameters are not used.
                string cert = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730976), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 0 }).ToString();
                int certLength = GetDataLength(cert);
                int originalLength = GetDataLength(originalData);
                int signedLength = GetDataLength(signedValue);
                // Each string is passed with its GetDataLength length, as in the signing and
                // key-wrapping calls.
                string result = mCertObj.GetType().InvokeMember(EncodedStrings.Get(731024), BindingFlags.InvokeMethod, null, mCertObj,
                    new object[] { szCertNo, cert, certLength, originalData, originalLength, signedValue, signedLength, 0 }).ToString();
                // A component result equal to the 4504 string maps to the 4400 string; any other
                // result, and any exception, yields the 4504 string.
                if (result == EncodedStrings.Get(4504))
                {
                    return EncodedStrings.Get(4400);
                }
                return EncodedStrings.Get(4504);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(731070) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return EncodedStrings.Get(4504);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string signature, string cert)
        {
            // Returns the same string DataVerify uses for a non-matching component result, without
            // calling the component.
            return EncodedStrings.Get(4504);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // The same certificate call as for szDeviceSN but with second argument 1; the
                // result is converted afresh each time and not cached.
                string certHex = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730676), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 1 }).ToString();
                byte[] certBytes = HexStringToBytes(certHex);
                return Convert.ToBase64String(certBytes);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(731096) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certFile)
        {
            int keyLength = -1;
            int certLength = -1;
            string cert = "";
            // With an existing file, the certificate is read from disk; otherwise it is fetched
            // from the component with (szCertNo, 1).
            if (File.Exists(certFile))
            {
                ShowLog(EncodedStrings.Get(731138));
                // File reading and the four substring removals happen before the try, so an IO
                // error here propagates to the caller instead of being logged.
                string content = File.ReadAllText(certFile).Replace(EncodedStrings.Get(752), "").Replace(EncodedStrings.Get(810), "");
                content = content.Replace(EncodedStrings.Get(864), "");
                content = content.Replace(EncodedStrings.Get(870), "");
                try
                {
                    // The cleaned text must be valid Base64 or FromBase64String throws
                    // FormatException, caught below; the bytes are re-encoded as hex for the
                    // component.
                    cert = BytesToHex(Convert.FromBase64String(content));
                    keyLength = GetDataLength(sessionKey);
                    // The hex certificate is passed with argument 7 to a component conversion, and
                    // its result replaces cert before its length is measured.
                    cert = mCertObj.GetType().InvokeMember(EncodedStrings.Get(731170), BindingFlags.InvokeMethod, null, mCertObj, new object[] { cert, 7 }).ToString();
                    certLength = GetDataLength(cert);
                    // Key wrapping takes (szCertNo, certificate, its length, session key, its
                    // length, 0); no status call follows, so the component's return is passed back
                    // as is.
                    return mCertObj.GetType().InvokeMember(EncodedStrings.Get(731222), BindingFlags.InvokeMethod, null, mCertObj,
                        new object[] { szCertNo, cert, certLength, sessionKey, keyLength, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, EncodedStrings.Get(731262) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(EncodedStrings.Get(731296));
                try
                {
                    keyLength = GetDataLength(sessionKey);
                    cert = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730976), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, 1 }).ToString();
                    certLength = GetDataLength(cert);
                    return mCertObj.GetType().InvokeMember(EncodedStrings.Get(731222), BindingFlags.InvokeMethod, null, mCertObj,
                        new object[] { szCertNo, cert, certLength, sessionKey, keyLength, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, EncodedStrings.Get(731328) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                    return "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BytesToHex(byte[] bytes)
        {
            string hex = "";
            if (bytes != null)
            {
                for (int k = 0; k < bytes.Length; k++)
                {
                    // Each byte is formatted with the same format string and appended in order; a
                    // null array gives an empty string.
                    hex += bytes[k].ToString(EncodedStrings.Get(6876));
                }
            }
            return hex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                int ret = -1;
                if (!misDevLogin)
                {
                    // Unlike SignData, the open result is discarded, so szCertNo keeps whatever an
                    // earlier open set.
                    mCertObj.GetType().InvokeMember(EncodedStrings.Get(730490), BindingFlags.InvokeMethod, null, mCertObj, new object[] { 0, 0 });
                    ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                    if (ret == 0)
                    {
                        misDevLogin = true;
                    }
                    else
                    {
                        return "";
                    }
                }
                int length = GetDataLength(encryptedKey);
                // No status call follows the unwrap, so the component's return is passed straight
                // back.
                string key = mCertObj.GetType().InvokeMember(EncodedStrings.Get(731362), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo, encryptedKey, length, 0 }).ToString();
                return key;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, EncodedStrings.Get(731402) + ex.Message + Environment.NewLine + EncodedStrings.Get(730432) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Lines of script text are appended in a fixed order, each followed by a newline.
            sb.AppendLine(EncodedStrings.Get(731432));
            sb.AppendLine(EncodedStrings.Get(731492));
            sb.AppendLine(EncodedStrings.Get(732090));
            sb.AppendLine(EncodedStrings.Get(732498));
            sb.AppendLine(EncodedStrings.Get(732858));
            sb.AppendLine(EncodedStrings.Get(733298));
            sb.AppendLine(EncodedStrings.Get(733742));
            sb.AppendLine(EncodedStrings.Get(734120));
            sb.AppendLine(EncodedStrings.Get(734400));
            sb.AppendLine(EncodedStrings.Get(734772));
            sb.AppendLine(EncodedStrings.Get(735168));
            sb.AppendLine(EncodedStrings.Get(736196));
            sb.AppendLine(EncodedStrings.Get(737088));
            sb.AppendLine(EncodedStrings.Get(737812));
            sb.AppendLine(EncodedStrings.Get(738586));
            sb.AppendLine(EncodedStrings.Get(738920));
            sb.AppendLine(EncodedStrings.Get(739554));
            sb.AppendLine(EncodedStrings.Get(740110));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(EncodedStrings.Get(741488));
            sb.AppendLine(EncodedStrings.Get(741706));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // HttpContext.Current is null outside an ASP.NET request, and this method has no try,
            // so the exception reaches the caller.
            string scriptPath = HttpContext.Current.Request.ApplicationPath + EncodedStrings.Get(243872);
            sb.AppendLine(EncodedStrings.Get(620656) + scriptPath + EncodedStrings.Get(741932));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return EncodedStrings.Get(24144);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // A fresh component instance is created on each check, replacing any open session
                // and clearing misDevLogin.
                Type certType = Type.GetTypeFromCLSID(new Guid(EncodedStrings.Get(730324)));
                mCertObj = Activator.CreateInstance(certType);
                misDevLogin = false;
                int ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730460), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                if (ret == 0)
                {
                    // Open with (0, pin); on a zero status the session counts as logged in, so
                    // SignData and GetDecryptSK skip their own open.
                    szCertNo = mCertObj.GetType().InvokeMember(EncodedStrings.Get(742008), BindingFlags.InvokeMethod, null, mCertObj, new object[] { 0, pin }).ToString();
                    ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                    if (ret == 0)
                    {
                        misDevLogin = true;
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                // Returns 1 for success, 0 for a nonzero status and 2 for any exception; the
                // exception is not logged.
                return 2;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string deviceNum = "";
            // No try here: creation or call failures propagate. The open uses (0, 2) like CertInit
            // and misDevLogin is left unchanged; an empty string comes back if either status check
            // fails.
            Type certType = Type.GetTypeFromCLSID(new Guid(EncodedStrings.Get(730324)));
            mCertObj = Activator.CreateInstance(certType);
            int ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730460), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
            if (ret == 0)
            {
                szCertNo = mCertObj.GetType().InvokeMember(EncodedStrings.Get(730490), BindingFlags.InvokeMethod, null, mCertObj, new object[] { 0, 2 }).ToString();
                ret = Convert.ToUInt16(mCertObj.GetType().InvokeMember(EncodedStrings.Get(730518), BindingFlags.InvokeMethod, null, mCertObj, new object[0]));
                if (ret == 0)
                {
                    deviceNum = mCertObj.GetType().InvokeMember(EncodedStrings.Get(742038), BindingFlags.InvokeMethod, null, mCertObj, new object[] { szCertNo }).ToString();
                }
            }
            return deviceNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public jnHebeiCA()
        {
            // szDeviceSN starts empty so the first GetCertUnitName or GetCertConext call fetches
            // it.
            mProgIDArray = new string[] { "", "" };
            szCertNo = "";
            szDeviceSN = "";
        }
    }
}
