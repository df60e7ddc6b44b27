/*
 * Adapts a COM component, created late-bound from a class ID string held in StringTable, to the
 * CertificateSigner operations: certificate queries, signing, verifying and encrypting or
 * decrypting session keys. Each call into the component goes through reflection's InvokeMember on
 * the single comObject field, with method names and fixed arguments also taken from StringTable.
 * CAInit must run first so that comObject exists; only DataVerifyOnServer creates the object
 * itself when it is missing. CertInit, SignData and GetEncryptSK perform a one-time init call and
 * a cached certificate-info fetch, tracked by isInitialized and certInfo. Failures are logged with
 * message and stack trace and returned as 0, an empty string or a string-table result instead of
 * being thrown.
 */
using CertificateBridge5;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace CertificateProvider9
{
    /// <summary>
    /// Keeps one COM instance per provider object; no member takes a lock, so concurrent callers
    /// share comObject, isInitialized and certInfo.
    /// </summary>
    class ComCertificateProvider:CertificateSigner
    {
        /// <summary>
        /// Returns a fixed type code that identifies this provider through the CertificateSigner
        /// overrides.
        /// </summary>
        public override int CAType()
        {
            return 140;
        }

        /// <summary>
        /// Both ProgID entries are empty strings, and GetProgID hands out this same array instance,
        /// so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Null until CAInit succeeds, and null again after CAClose. Most methods dereference it
        /// without a check, so calling them first raises a NullReferenceException that their catch
        /// blocks log and turn into a failure result.
        /// </summary>
        private object comObject;

        /// <summary>
        /// Resolves the COM type from the CLSID string and instantiates it. Returns 1 on success
        /// and 0 after logging any failure, such as a malformed GUID string or an activation error;
        /// nFlags is not read.
        /// </summary>
        public override int CAInit(int nFlags)
        {
            try
            {
                Type tpType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                comObject = Activator.CreateInstance(tpType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966676) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// The COM reference is dropped and isInitialized reset, so a later CAInit's new object is
        /// given the initializing call again. certInfo keeps its value, so the certificate-info
        /// fetch is not repeated.
        /// </summary>
        public override void CAClose()
        {
            comObject = null;
            isInitialized = false;
        }

        #region CertToolsEx证书访问接口

        /// <summary>
        /// Set only from the component's init call; if that call returns false the flag stays false
        /// and the call is made again on the next CertInit or SignData.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Starts empty so that the first CertInit or GetEncryptSK fetches it; an empty reply from
        /// the component leaves it empty, so the fetch is tried again on the next call.
        /// </summary>
        private string certInfo = "";

        /// <summary>
        /// Runs the init call and the certificate-info fetch, each with three empty strings, only
        /// while they are still outstanding. Returns 1 even when the init call yields false; only
        /// an exception gives 0. nFlags, sCertID and sExtParam are not passed on.
        /// </summary>
        public override int CertInit(int nFlags, string sCertID, string sExtParam)
        {
            try
            {
                if (isInitialized == false)
                    isInitialized = Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, comObject, new object[] { "", "", "" }));
                if (string.IsNullOrEmpty(certInfo))
                    certInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, comObject, new object[] { "", "", "" }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966736) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext call the same component
        /// query method and differ only in the selector argument. A null reply makes ToString
        /// throw, and the method then logs and returns an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(81956) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966768) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The reply is split on '@' and the third part is kept, so "a@b@c" yields "c". A
                // reply with fewer than two '@' throws IndexOutOfRangeException, which the catch
                // turns into an empty string.
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[2];
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966804) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(169374) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966842) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        public override string GetCertDN(string sType)
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966882) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        /// <summary>
        /// Passes the same selector that GetCertEncrypt sends to a different component method.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966922) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        /// <summary>
        /// Repeats the init call until it reports true, then sends sPlain, a fixed string-table
        /// argument and false to the component's sign method and returns its text. nAlgorithm is
        /// not used. On failure the log entry includes sPlain and the result is an empty string.
        /// </summary>
        public override string SignData(string sPlain, short nAlgorithm)
        {
            try
            {
                if (isInitialized == false)
                    isInitialized = Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, comObject, new object[] { "", "", "" }));
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, comObject, new object[] { sPlain, StringTable.StringTable.GetString2(94602), false }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966964) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sPlain);
            }
            return "";
        }

        /// <summary>
        /// Only sCertB64, a fixed argument and sPlainORI reach the component; eSignature appears
        /// only in the failure log. A true reply maps to one string-table result and false to the
        /// other, and an exception returns the same string as false.
        /// </summary>
        public override string DataVerify(string sPlainORI, string eSignature, string sCertB64, short nAlgorithm, string cDataMsgType, short FandL, short nResultType)
        {
            try
            {
                if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, comObject, new object[] { sCertB64, StringTable.StringTable.GetString2(94812), sPlainORI })))
                    return StringTable.StringTable.GetString2(11324);
                else
                    return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1966990) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + sPlainORI + StringTable.StringTable.GetString2(94774) + eSignature + StringTable.StringTable.GetString2(94796) + sCertB64);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Creates comObject when it is still null, so this method also works on a provider that
        /// has not run CAInit or has run CAClose. An exception returns the same string as a false
        /// verification result here.
        /// </summary>
        public override string DataVerifyOnServer(string sPlainORI, string eSignature, string sCertB64)
        {
            try
            {
                if (comObject == null)
                {
                    Type tpType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                    comObject = Activator.CreateInstance(tpType);
                }
                if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, comObject, new object[] { sCertB64, StringTable.StringTable.GetString2(94812), sPlainORI })))
                    return StringTable.StringTable.GetString2(69826);
                else
                    return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1967016) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace);
            }
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// Calls a component method separate from the certificate queries, with the selector
        /// GetCertConext also uses, and returns its text or an empty string after a logged failure.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, comObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1967048) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        #endregion

        /// <summary>
        /// Chooses the component call by whether sPfxPath names an existing file; a null, empty or
        /// invalid path makes File.Exists return false and takes the second branch. Both branches
        /// first fetch certInfo if it is still empty, and both return an empty string after logging
        /// any failure.
        /// </summary>
        public override string GetEncryptSK(string sCertB64, string sPfxPath)
        {
            string sReturn;
            if (System.IO.File.Exists(sPfxPath))
            {
                ShowLog(StringTable.StringTable.GetString2(1967090));
                // Each Replace removes every occurrence of its string-table substring from the
                // file text before the text is sent as PFX content. ReadAllText and these Replace
                // calls run outside the try, so an I/O error here reaches the caller without being
                // logged.
                string pfxBase64 = System.IO.File.ReadAllText(sPfxPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                pfxBase64 = pfxBase64.Replace(StringTable.StringTable.GetString2(80340), "");
                pfxBase64 = pfxBase64.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    if (string.IsNullOrEmpty(certInfo))
                        certInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, comObject, new object[] { "", "", "" }).ToString();
                    // Sends the cleaned file text, a fixed argument, sCertB64 and a second fixed
                    // argument to one component method; the branch below sends only sCertB64 and
                    // that second argument to another.
                    sReturn = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), BindingFlags.InvokeMethod, null, comObject, new object[] { pfxBase64, StringTable.StringTable.GetString2(94812), sCertB64, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1967122) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + e.StackTrace);
                    sReturn = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1967156));
                try
                {
                    if (string.IsNullOrEmpty(certInfo))
                        certInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, comObject, new object[] { "", "", "" }).ToString();
                    sReturn = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, comObject, new object[] { sCertB64, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1967188) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace);
                    sReturn = "";
                }
            }
            return sReturn;
        }

        /// <summary>
        /// Sends sData with a fixed argument to the component's decrypt method and returns the
        /// text, or an empty string after logging a failure. It does not read or change certInfo or
        /// isInitialized.
        /// </summary>
        public override string GetDecryptSK(string sData)
        {
            try
            {
                string sInfo = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, comObject, new object[] { sData, StringTable.StringTable.GetString2(94812) }).ToString();
                return sInfo;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1967222) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1966708) + ex.StackTrace); return "";
            }
        }

        /// <summary>
        /// Joins eighteen string-table entries, one per line, in the order of the AppendLine calls,
        /// so reordering them reorders the output. It does not use comObject, and each call returns
        /// a new builder.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJava = new StringBuilder();
            sbJava.AppendLine(StringTable.StringTable.GetString2(1967252));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1967484));
            sbJava.AppendLine(StringTable.StringTable.GetString2(95964));
            sbJava.AppendLine(StringTable.StringTable.GetString2(347686));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1095890));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1967732));
            sbJava.AppendLine(StringTable.StringTable.GetString2(419796));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1968154));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1088478));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1968612));
            sbJava.AppendLine(StringTable.StringTable.GetString2(421200));
            sbJava.AppendLine(StringTable.StringTable.GetString2(434806));
            sbJava.AppendLine(StringTable.StringTable.GetString2(421596));
            sbJava.AppendLine(StringTable.StringTable.GetString2(905224));
            sbJava.AppendLine(StringTable.StringTable.GetString2(101508));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1968916));
            sbJava.AppendLine(StringTable.StringTable.GetString2(102236));
            sbJava.AppendLine(StringTable.StringTable.GetString2(1969274));
            return sbJava;
        }

        /// <summary>
        /// Returns a new builder holding one string-table line, so a caller that appends to it does
        /// not affect later calls.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbLib = new StringBuilder();
            sbLib.AppendLine(StringTable.StringTable.GetString2(422094));
            return sbLib;
        }

        /// <summary>
        /// Builds a new three-entry dictionary from string-table key/value pairs on each call.
        /// Dictionary.Add throws ArgumentException if two keys resolve to the same string.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dicSignInfo = new Dictionary<string, string>();
            dicSignInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            dicSignInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1969638));
            dicSignInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1972362));
            return dicSignInfo;
        }
    }
}
