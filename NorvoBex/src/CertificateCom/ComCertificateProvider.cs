/*
 * Exposes certificate reading, signing, verification, session-key exchange and client script text
 * through the NorvoBex.CommonCA contract, by driving a COM object that is created from a CLSID and
 * called late-bound through reflection. Every method name passed to the COM object, and most fixed
 * text, is looked up in StringTable by integer id. Most certificate getters first reset the
 * connection settings with SetConnection and then go through InvokeInSession, which opens the
 * device, makes one call and runs a close step when a status check asks for it. Calls that reach
 * the COM object need comObject to be set first, which only CAInit, CheckUserPin and GetDeviceNum
 * do. Failures are caught in each public method, logged with a stack trace, and turned into an
 * empty string or a fixed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace CertificateCom
{
    internal class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the late-bound instance. It stays null until CAInit or CheckUserPin assigns it,
        /// and CAClose sets it back to null; GetDeviceNum replaces it only for the length of its
        /// call.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Two program ids from the string table. GetProgID returns this same array instance, so a
        /// caller that changes an element changes it here too.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Target, mode and parameter are passed in this order to the open call in OpenDevice.
        /// SetConnection changes them, and connectionMode starts at the int default of 0.
        /// </summary>
        private string connectionTarget;
        private string connectionParam;
        private int connectionMode;

        /// <summary>
        /// Script lines written before the layout-specific part of the client script.
        /// </summary>
        private static readonly int[] ClientScriptHead = { 195938, 196114, 196562, 197216, 197914, 198626, 199042 };

        /// <summary>
        /// Script lines used when a custom layout is active.
        /// </summary>
        private static readonly int[] ClientScriptCustomLayout = { 1142884, 1143262, 1143638, 1143916, 1144192, 1144588, 2228760, 1144826, 707750, 1145458 };

        /// <summary>
        /// Script lines used for the default layout.
        /// </summary>
        private static readonly int[] ClientScriptDefaultLayout = { 199270, 199726, 200182, 200554, 200924, 201414, 201698, 202042, 2308460, 203008 };

        /// <summary>
        /// Script lines written after the layout-specific part of the client script.
        /// </summary>
        private static readonly int[] ClientScriptTail = { 203464, 203866, 204302, 204862, 205220, 102530 };

        public ComCertificateProvider()
        {
            // Only progIds and the two string settings are set here. The COM object is not created
            // until CAInit or one of the methods that build their own instance.
            progIds = new string[] { Text(209538), Text(209576) };
            connectionTarget = "";
            connectionParam = Text(209634);
        }

        private static string Text(int id)
        {
            // Looks the text up again on every call; nothing is cached in this class.
            return StringTable.StringTable.GetString2(id);
        }

        private static object CreateComObject()
        {
            // The CLSID comes from the string table as text. A malformed value throws from the
            // Guid constructor and a failed activation throws from CreateInstance; both reach the
            // caller's catch block.
            Type comType = Type.GetTypeFromCLSID(new Guid(Text(194496)));
            return Activator.CreateInstance(comType);
        }

        private object InvokeCom(int methodNameId, object[] args)
        {
            // The name is resolved through the string table and the arguments are passed by
            // position. A null args array is used for methods that take no arguments, and
            // comObject must already be set.
            return comObject.GetType().InvokeMember(Text(methodNameId), BindingFlags.InvokeMethod, null, comObject, args);
        }

        private object OpenDevice()
        {
            // The returned status is read as an int by InvokeInSession, where 0 means the open
            // worked; other callers ignore it.
            return InvokeCom(194670, new object[] { connectionTarget, connectionMode, connectionParam });
        }

        /// <summary>
        /// Opens the device, calls the given method and closes the device again when needed.
        /// </summary>
        private string InvokeInSession(int methodNameId, object[] args)
        {
            // Starting from an empty string means a failed open yields "" rather than a null
            // result.
            object result = "";
            if (Convert.ToInt32(OpenDevice()) != 0)
            {
                // When the open status is nonzero, the method with id 194694 is called with no
                // arguments and the requested call is skipped.
                InvokeCom(194694, null);
                return result.ToString();
            }
            result = InvokeCom(methodNameId, args);
            // After the call, the method with id 194758 decides whether cleanup runs: a nonzero
            // result triggers the 194694 call again. For example, open returns 0, the call returns
            // certificate text and the check returns 1, so 194694 runs and the certificate text is
            // still returned.
            if (Convert.ToInt32(InvokeCom(194758, null)) != 0)
            {
                InvokeCom(194694, null);
            }
            return result.ToString();
        }

        private void LogError(int messageId, Exception ex, string extra = "")
        {
            // The extra text is appended directly after the stack trace with no separator, so
            // callers pass their own label text at its start.
            WriteLog(NorvoBex.CABase.LogLevel.Error, Text(messageId) + ex.Message + Environment.NewLine + Text(2307948) + ex.StackTrace + extra);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 165;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // The d argument is ignored. The method returns 1 once the instance exists and 0
                // after logging a creation failure.
                comObject = CreateComObject();
                return 1;
            }
            catch (Exception ex)
            {
                LogError(2307916, ex);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference; no COM method is called here.
            comObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            // Ignores all arguments and always reports 1.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConnection(string target, int mode, string param)
        {
            // A null or empty target or parameter leaves the earlier value in place.
            if (target != null && target != "")
            {
                connectionTarget = target;
            }
            // An int's text is never empty, so this branch always runs and mode is always
            // replaced, including by 0.
            if (mode.ToString() != "")
            {
                connectionMode = mode;
            }
            if (param != null && param != "")
            {
                connectionParam = param;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertificate(int certType)
        {
            // The certificate getters pass type 2. GetCertEncrypt and the device branch of
            // GetEncryptSK pass type 1.
            return InvokeInSession(194734, new object[] { certType });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string QueryCertInfo(string cert, int infoType)
        {
            return InvokeInSession(194800, new object[] { cert, infoType });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SignHash(string data, int mode)
        {
            return InvokeInSession(194832, new object[] { data, mode });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string VerifySignature(string data, string signature, string cert, int mode)
        {
            // Unlike InvokeInSession, the open status is not checked and no close step follows.
            // The verify result is returned as text.
            OpenDevice();
            return InvokeCom(194858, new object[] { data, signature, cert, mode }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Each getter points the connection at the table target with mode 0. Because the
                // parameter is empty, the value set in the constructor or by an earlier
                // SetConnection call is kept.
                SetConnection(Text(194896), 0, "");
                object cert = GetCertificate(2);
                // Only this getter checks for an empty certificate before querying. The getters
                // for unit name, valid date and DN query info types 15, 12 and 20 even when the
                // certificate is empty.
                if (cert.ToString() != "")
                {
                    return QueryCertInfo(cert.ToString(), 2);
                }
                return "";
            }
            catch (Exception ex)
            {
                LogError(2308008, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                object cert = GetCertificate(2);
                return QueryCertInfo(cert.ToString(), 15);
            }
            catch (Exception ex)
            {
                LogError(2308044, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                object cert = GetCertificate(2);
                // A result shorter than six characters makes Substring throw, and the catch then
                // returns "".
                string shortDate = QueryCertInfo(cert.ToString(), 12).Substring(0, 6);
                string fullDate = Text(194986) + shortDate;
                // The table prefix is put in front before the text is cut into pieces of 4, 2 and
                // 2 characters joined by a separator text. With a two-character prefix "xy" and
                // the short date "250131", the result is "xy25", separator, "01", separator, "31".
                // The whole text needs at least eight characters.
                return fullDate.Substring(0, 4) + Text(68788) + fullDate.Substring(4, 2) + Text(68788) + fullDate.Substring(6, 2);
            }
            catch (Exception ex)
            {
                LogError(2308082, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                object cert = GetCertificate(2);
                return QueryCertInfo(cert.ToString(), 20);
            }
            catch (Exception ex)
            {
                LogError(2308122, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                return GetCertificate(2);
            }
            catch (Exception ex)
            {
                LogError(2308162, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                // Signs with mode 0 and ignores e. On failure, the data to be signed is written to
                // the log after a label text.
                return SignHash(d, 0);
            }
            catch (Exception ex)
            {
                LogError(2308204, ex, Text(94638) + d);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                // The third parameter i is passed as the signature and the second parameter e as
                // the certificate; the remaining parameters are ignored. If the device returns the
                // text with id 69826, the method returns the text with id 11324. Any other result,
                // and any exception, returns the 69826 text.
                if (VerifySignature(d, i, e, 0) == Text(69826))
                {
                    return Text(11324);
                }
                return Text(69826);
            }
            catch (Exception ex)
            {
                LogError(2308230, ex, Text(94760) + d + Text(94774) + e + Text(94796) + i);
                return Text(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            // Always returns the 69826 text without touching the device.
            return Text(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                SetConnection(Text(194896), 0, "");
                return GetCertificate(1);
            }
            catch (Exception ex)
            {
                LogError(2308256, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string cert;
            string result;
            // e is treated as a file path, and File.Exists returns false for a null or empty path.
            // If the file exists, the certificate comes from it after four table texts are
            // stripped out. Otherwise it is the device's type-1 certificate. Either way it goes to
            // method 195732 together with d.
            if (File.Exists(e))
            {
                try
                {
                    ShowLog(Text(2308298));
                    cert = File.ReadAllText(e).Replace(Text(82702), "").Replace(Text(82760), "");
                    cert = cert.Replace(Text(80340), "");
                    cert = cert.Replace(Text(80346), "");
                    result = InvokeCom(195732, new object[] { d, cert }).ToString();
                }
                catch (Exception ex)
                {
                    LogError(2308330, ex);
                    result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(Text(2308364));
                    SetConnection(Text(194896), 0, "");
                    string deviceCert = GetCertificate(1).ToString();
                    result = InvokeCom(195732, new object[] { d, deviceCert }).ToString();
                }
                catch (Exception ex)
                {
                    LogError(2308396, ex);
                    result = "";
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                // Calls the COM object directly, without opening the device first. It relies on
                // comObject already being set.
                return InvokeCom(195872, new object[] { d }).ToString();
            }
            catch (Exception ex)
            {
                LogError(2308430, ex);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            AppendLines(script, ClientScriptHead);
            // UseCustomLayOut, inherited from the base class, chooses one of the two ten-line
            // layout blocks that sit between the fixed head and tail blocks.
            AppendLines(script, UseCustomLayOut ? ClientScriptCustomLayout : ClientScriptDefaultLayout);
            AppendLines(script, ClientScriptTail);
            return script;
        }

        private static void AppendLines(StringBuilder script, int[] lineIds)
        {
            foreach (int lineId in lineIds)
            {
                // Each id becomes exactly one line, ending in Environment.NewLine.
                script.AppendLine(Text(lineId));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // Builds three fixed lines from the string table. The layout flag is not consulted
            // here.
            script.AppendLine(Text(206034));
            script.AppendLine(Text(104264));
            script.AppendLine(Text(206252));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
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
            return Text(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            try
            {
                // Builds a new instance, replacing any instance from CAInit and keeping the new
                // one after the call. The open status is ignored. The method returns 1 when the
                // PIN check gives the 69826 text, 0 for any other result, and 2 after logging an
                // exception.
                comObject = CreateComObject();
                InvokeCom(194670, new object[] { Text(194896), 0, "" });
                if (InvokeCom(206456, new object[] { d }).ToString() == Text(69826))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogError(2308724, ex);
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
            // Saves the current instance so the finally block can restore it.
            object previous = comObject;
            try
            {
                // The instance is created only for this call, and the finally block puts back on
                // every path any instance made earlier by CAInit.
                comObject = CreateComObject();
                InvokeCom(194670, new object[] { Text(194896), 0, "" });
                // An empty array is passed here rather than null, so the method is invoked with
                // zero arguments.
                return InvokeCom(209438, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                LogError(2308758, ex);
                return "";
            }
            finally
            {
                comObject = previous;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary of three fixed key/value pairs from the string table on
            // each call.
            return new Dictionary<string, string>()
            {
                { Text(122908), Text(122920) },
                { Text(122932), Text(2235532) },
                { Text(125756), Text(2237512) }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 9;
        }
    }
}
