/*
 * Adapts a COM component, created from a class id in CAInit, to the CommonCA contract, reaching
 * every member of it by late-bound reflection calls whose member names come from the string table.
 * Certificate-based methods load the signing or encryption certificate object on first use through
 * two mirror-image loaders, then cache it in a field. Each loader asks the init object for a fresh
 * object, sets four properties on it, requires exactly one match, reads a property from that
 * certificate and feeds it to a final call whose result is cached. Most public methods catch
 * exceptions, log message and stack trace through ShowLog and return a fallback value instead of
 * throwing. CAInit must run before anything that touches initObject, and CertInit clears both
 * caches so the next call reloads them.
 */
using System;
using System.Text;
using System.Reflection;

namespace HnyzCa
{
    class HnyzCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Root COM instance created by CAInit; every loader, DataVerify, GetEncryptSK and
        /// GetDecryptSK start their reflection chains here, so it must be non-null before they run.
        /// </summary>
        private Object initObject = null;//init 对象
        /// <summary>
        /// Cached signing certificate object from LoadSignerCertificate; null means not loaded yet,
        /// and each signing getter reloads it on demand. CertInit resets it to null.
        /// </summary>
        private Object signCertObject = null;//证书对象
        /// <summary>
        /// Cached encryption certificate object from LoadEncryptorCertificate, with the same
        /// null-means-reload rule; used by GetCertEncrypt, GetEncryptSK's no-file branch and
        /// GetDecryptSK.
        /// </summary>
        private Object encryptCertObject = null;//加密证书对象

        /// <summary>
        /// Fixed numeric type code returned to callers of the base contract; no state is consulted.
        /// </summary>
        public override int CAType()
        { return 42; }

        /// <summary>
        /// Two entries: an empty first one and a table string second. GetProgID hands out this same
        /// array instance on every call, so any change a caller makes to it persists for later
        /// callers.
        /// </summary>
        private string[] progIds = new string[] { "", ResourceStrings.StringTable.tBpGVyvFAV(1515586) };

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// nCALevel is not used. Returns 1 once the component instance exists and 0 after logging
        /// if parsing the class id, resolving the type or creating the instance throws; on failure
        /// initObject keeps its previous value.
        /// </summary>
        public override int CAInit(int nCALevel)
        {
            try
            {
                // new Guid throws FormatException for a malformed id string, and an unregistered
                // class id makes CreateInstance throw; both end in the catch below.
                Type t = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.tBpGVyvFAV(345636)));
                initObject = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121120) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// All three parameters are ignored. The method only drops the cached certificates, so the
        /// next getter or crypto call reloads them through the current initObject.
        /// </summary>
        public override int CertInit(int nCALevel, string sServerIP, string nServerPort)
        {
            try
            {
                signCertObject = null;
                encryptCertObject = null;
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121204) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Releases only the root instance. Cached certificate objects stay set, so getters that
        /// already loaded a certificate keep answering from the cache, while calls that start from
        /// initObject hit a NullReferenceException and fall into their catch blocks.
        /// </summary>
        public override void CAClose()
        {
            initObject = null;
        }

        /// <summary>
        /// Has no try block: every failure, including the two count checks, propagates to the
        /// calling getter, which logs it and returns its fallback. signCertObject is assigned only
        /// at the very end, so a failed load leaves it null and the next call retries the whole
        /// sequence.
        /// </summary>
        public void LoadSignerCertificate()
        {
            // A new object is requested from initObject on every load rather than reused between
            // loads.
            object RET0 = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345712), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
            Type type = RET0.GetType();
            // This first property value is the only input that differs from
            // LoadEncryptorCertificate; the next three settings are identical in both loaders.
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263044), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(848118) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263870), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4504) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504586), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4400) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345798), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(1504600) });
            // The count comes back as an untyped object and is converted with Convert.ToInt32,
            // which turns a null result into 0 and so into the first exception below.
            Object nCount = RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263104), System.Reflection.BindingFlags.InvokeMethod, null, RET0, null);
            // Exactly one match is required: a count of 0 raises one message and 2 or more raises
            // another, both with error code 1 and no inner exception.
            if (Convert.ToInt32(nCount) == 0)
            {
                throw new NorvoBex.AlvorioCAException(1, ResourceStrings.StringTable.tBpGVyvFAV(1504718), null);
            }
            else if (Convert.ToInt32(nCount) > 1)
            {
                throw new NorvoBex.AlvorioCAException(1, ResourceStrings.StringTable.tBpGVyvFAV(1504744), null);
            }
            // Index 0 is taken because the checks above guarantee a single entry.
            Object Cert = type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263128), System.Reflection.BindingFlags.InvokeMethod, null, RET0, new object[] { 0 });
            // This property value is read from the matched certificate and passed as the argument
            // of the final call that produces the cached object.
            Object oHashAlgorithm = Cert.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504780), System.Reflection.BindingFlags.GetProperty, null, Cert, null);
            RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263104), System.Reflection.BindingFlags.InvokeMethod, null, RET0, null);
            // Only reached when every prior reflection call succeeded; this is the single place
            // the signing cache is filled.
            signCertObject = RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(133458), System.Reflection.BindingFlags.InvokeMethod, null, RET0, new object[] { oHashAlgorithm });
        }

        /// <summary>
        /// Same sequence as LoadSignerCertificate, differing only in the value set on the first
        /// property and in filling encryptCertObject. A change to one loader's property setup or
        /// count rules normally needs the same change in the other.
        /// </summary>
        public void LoadEncryptorCertificate()
        {
            object RET0 = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345712), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
            Type type = RET0.GetType();
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263044), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(848148) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263870), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4504) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504586), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4400) });
            type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345798), System.Reflection.BindingFlags.SetProperty, null, RET0, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(1504600) });
            Object nCount = RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263104), System.Reflection.BindingFlags.InvokeMethod, null, RET0, null);
            if (Convert.ToInt32(nCount) == 0)
            {
                throw new NorvoBex.AlvorioCAException(1, ResourceStrings.StringTable.tBpGVyvFAV(1504718), null);
            }
            else if (Convert.ToInt32(nCount) > 1)
            {
                throw new NorvoBex.AlvorioCAException(1, ResourceStrings.StringTable.tBpGVyvFAV(1504744), null);
            }
            Object Cert = type.InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263128), System.Reflection.BindingFlags.InvokeMethod, null, RET0, new object[] { 0 });
            Object oHashAlgorithm = Cert.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504780), System.Reflection.BindingFlags.GetProperty, null, Cert, null);
            RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263104), System.Reflection.BindingFlags.InvokeMethod, null, RET0, null);
            encryptCertObject = RET0.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(133458), System.Reflection.BindingFlags.InvokeMethod, null, RET0, new object[] { oHashAlgorithm });
        }

        /// <summary>
        /// Loads the signing certificate if needed and returns one property as text. Any exception,
        /// including load failures and a null property value whose ToString throws, is logged and
        /// yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }
                Object ret = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(178), System.Reflection.BindingFlags.GetProperty, null, signCertObject, null);
                return ret.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121278) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the text that sits between two markers in a property string of the signing
        /// certificate. Start is the first marker's index plus 2 and length is the second marker's
        /// index minus the first's minus 2; with markers at 10 and 20 the result covers characters
        /// 12 to 19.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }

                string strDN = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1105592), System.Reflection.BindingFlags.GetProperty, null, signCertObject, null).ToString();

                // Only first occurrences are used. If the second marker is missing (IndexOf gives
                // -1) or precedes the first, the length is negative and Substring throws
                // ArgumentOutOfRangeException, which the catch turns into an empty string; a
                // missing first marker makes the start index 1.
                string sRetVal = strDN.Substring(strDN.IndexOf(ResourceStrings.StringTable.tBpGVyvFAV(334324)) + 2, strDN.IndexOf(ResourceStrings.StringTable.tBpGVyvFAV(1504812)) - strDN.IndexOf(ResourceStrings.StringTable.tBpGVyvFAV(334324)) - 2);

                return sRetVal.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121344) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a property of the signing certificate as produced by ToString on whatever object
        /// the component hands back, so its format comes from that object, not from this class.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }

                Object ret = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263316), System.Reflection.BindingFlags.GetProperty, null, signCertObject, null);

                return ret.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121414) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The obj parameter is ignored; the value always comes from the cached signing
        /// certificate.
        /// </summary>
        public override string GetCertDN(string obj)
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }
                Object ret = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263206), System.Reflection.BindingFlags.GetProperty, null, signCertObject, null);

                return ret.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121472) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the same property that GetCertEncrypt reads, but from the signing certificate
        /// instead of the encryption one.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }
                Object ret = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(133568), System.Reflection.BindingFlags.GetProperty, null, signCertObject, null);

                return ret.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121538) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// oid is ignored; sContent is passed unchanged as the only argument. A null result from
        /// the component gives an empty string, as does any exception.
        /// </summary>
        public override string SignData(string sContent, short oid)
        {
            try
            {
                if (signCertObject == null)
                {
                    LoadSignerCertificate();
                }

                Object ret = signCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263442), System.Reflection.BindingFlags.InvokeMethod, null, signCertObject, new object[] { sContent });
                if (ret != null)
                {
                    return ret.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The log line also appends the full content that was being signed.
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121596) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace + ResourceStrings.StringTable.tBpGVyvFAV(11418) + sContent);
                return "";
            }
        }

        /// <summary>
        /// Uses only the original data, signed data and certDN; iAlg, server, port and log type are
        /// ignored. It never touches the cached certificates and builds its own objects from
        /// initObject on every call.
        /// </summary>
        public override string DataVerify(string strOriginData, string strSignedData, string certDN, short iAlg, string sServerIP, short nPort, short nLogType)
        {
            try
            {
                // Fresh object from the same member the loaders use, with two of the same
                // properties set to the same values as in the loaders.
                Object curObject = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345712), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
                curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263870), System.Reflection.BindingFlags.SetProperty, null, curObject, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4504) });
                curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504586), System.Reflection.BindingFlags.SetProperty, null, curObject, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4400) });

                // A second helper object is created from initObject; its method applied to the
                // original data yields the value passed into the final check.
                Object curObject1 = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60208), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
                Object oHashAlgorithm = curObject1.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60326), System.Reflection.BindingFlags.InvokeMethod, null, curObject1, new object[] { strOriginData });

                // The signed data goes into a member of the first object, and the returned object
                // receives the same two property settings before the check runs.
                Object curObject2 = curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263802), System.Reflection.BindingFlags.InvokeMethod, null, curObject, new object[] { strSignedData });
                curObject2.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263870), System.Reflection.BindingFlags.SetProperty, null, curObject2, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4504) });
                curObject2.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504586), System.Reflection.BindingFlags.SetProperty, null, curObject2, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4400) });

                // The final check takes certDN and the value derived from the original data.
                Object objReturn = curObject2.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263468), System.Reflection.BindingFlags.InvokeMethod, null, curObject2, new object[] { certDN, oHashAlgorithm });
                // Convert.ToInt32 maps a null result to 0, so null is treated like a 0 result.
                // Nonzero results and exceptions both return the same other table string, so
                // callers cannot tell a failed check from an error.
                if (Convert.ToInt32(objReturn) == 0)
                {
                    return ResourceStrings.StringTable.tBpGVyvFAV(4400);
                }
                else
                {
                    return ResourceStrings.StringTable.tBpGVyvFAV(4504);
                }
            }
            catch (Exception ex)
            {
                // The log records the original data, signed data and certDN in addition to the
                // exception details.
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121642) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace + ResourceStrings.StringTable.tBpGVyvFAV(11418) + strOriginData + ResourceStrings.StringTable.tBpGVyvFAV(24196) + strSignedData + ResourceStrings.StringTable.tBpGVyvFAV(24218) + certDN);
                return ResourceStrings.StringTable.tBpGVyvFAV(4504);
            }
        }

        /// <summary>
        /// Loads the encryption certificate if needed and returns the same property GetCertConext
        /// reads from the signing one; failures give an empty string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encryptCertObject == null)
                {
                    LoadEncryptorCertificate();
                }

                Object ret = encryptCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(133568), System.Reflection.BindingFlags.GetProperty, null, encryptCertObject, null);
                return ret.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121692) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        //获取种子密钥
        public override string GetEncryptSK(string sContent, string sFilePath)
        {
            // Stays empty unless one branch succeeds; both branches return an empty string
            // directly from their catch blocks.
            string sResult = "";
            // File.Exists is false for a null, empty or invalid path, so those inputs take the
            // certificate branch below instead of the file branch.
            if (System.IO.File.Exists(sFilePath))
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1504826));
                // The file is read and four table substrings are stripped before use. This read
                // sits outside the try block, so an I/O failure here propagates out of
                // GetEncryptSK instead of being logged.
                string sFileData = System.IO.File.ReadAllText(sFilePath).Replace(ResourceStrings.StringTable.tBpGVyvFAV(752), "").Replace(ResourceStrings.StringTable.tBpGVyvFAV(810), "");
                sFileData = sFileData.Replace(ResourceStrings.StringTable.tBpGVyvFAV(864), "");
                sFileData = sFileData.Replace(ResourceStrings.StringTable.tBpGVyvFAV(870), "");
                try
                {
                    Object curObject = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(345712), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
                    // The cleaned file text goes through the same member that DataVerify uses on
                    // signed data, and the returned object performs the final call in place of
                    // encryptCertObject.
                    Object oHashAlgorithm = curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263802), System.Reflection.BindingFlags.InvokeMethod, null, curObject, new object[] { sFileData });

                    Object curObject2 = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60208), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
                    // The helper from initObject processes sContent; the same two-step preparation
                    // of sContent appears in the other branch.
                    Object oHashAs = curObject2.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60326), System.Reflection.BindingFlags.InvokeMethod, null, curObject2, new object[] { sContent });

                    Object objReturn = oHashAlgorithm.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263852), System.Reflection.BindingFlags.InvokeMethod, null, oHashAlgorithm, new object[] { oHashAs });
                    // A null result makes ToString throw, which the catch turns into an empty
                    // string.
                    sResult = objReturn.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121790) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // Without the file, the cached encryption certificate is loaded if needed and
                // performs the final call itself.
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1504858));
                try
                {
                    if (encryptCertObject == null)
                    {
                        LoadEncryptorCertificate();
                    }

                    Object curObject = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60208), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);
                    Object oHashAs = curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60326), System.Reflection.BindingFlags.InvokeMethod, null, curObject, new object[] { sContent });

                    Object objReturn = encryptCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263852), System.Reflection.BindingFlags.InvokeMethod, null, encryptCertObject, new object[] { oHashAs });
                    sResult = objReturn.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121876) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                    return "";
                }
            }
            return sResult;
        }

        /// <summary>
        /// Loads the encryption certificate if needed, then sets the same two properties as the
        /// loaders on the cached object each call, which changes that shared object for later users
        /// too.
        /// </summary>
        public override string GetDecryptSK(string strSeed)
        {
            try
            {
                if (encryptCertObject == null)
                {
                    LoadEncryptorCertificate();
                }

                encryptCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263870), System.Reflection.BindingFlags.SetProperty, null, encryptCertObject, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4504) });
                encryptCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504586), System.Reflection.BindingFlags.SetProperty, null, encryptCertObject, new object[] { ResourceStrings.StringTable.tBpGVyvFAV(4400) });

                Object curObject = initObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(60208), System.Reflection.BindingFlags.InvokeMethod, null, initObject, null);

                // The seed goes to the encryption certificate; a null result returns an empty
                // string, otherwise the helper created just above converts it and the text form is
                // returned.
                Object hashECC = encryptCertObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(263884), System.Reflection.BindingFlags.InvokeMethod, null, encryptCertObject, new object[] { strSeed });
                if (hashECC != null)
                {
                    Object objReturn = curObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1504890), System.Reflection.BindingFlags.InvokeMethod, null, curObject, new object[] { hashECC });

                    return objReturn.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(121906) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(121148) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a new empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder EpClientJS = new StringBuilder();
            return EpClientJS;
        }

        /// <summary>
        /// Both branches emit 18 table lines, each followed by a newline from AppendLine. They
        /// share the first four and last five lines and differ in the nine in between, chosen by
        /// the inherited UseCustomLayOut flag.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder EpClientJS = new StringBuilder();

            if (UseCustomLayOut)
            {   //html 排版样式
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1504918));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1504968));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1505646));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1506326));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1506612));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1506922));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1507386));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1507664));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1507942));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(357076));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1508316));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1508542));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1508920));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1509342));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1510182));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1510650));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1511266));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(763684));
            }
            else
            {
                // Same opening four lines as the custom-layout branch.
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1504918));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1504968));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1505646));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1506326));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1511542));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1511932));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1512476));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1512848));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1513220));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1513684));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1513996));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1514300));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1514760));
                // From here the five closing lines match the custom-layout branch exactly.
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1509342));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1510182));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1510650));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1511266));
                EpClientJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(763684));
            }
            return EpClientJS;
        }

        /// <summary>
        /// Returns a new builder holding a single table line.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder epClientObj = new StringBuilder();
            epClientObj.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1515378));
            return epClientObj;
        }

        /// <summary>
        /// No name is provided; always an empty string.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string; no state is read.
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.tBpGVyvFAV(20854);
        }

        /// <summary>
        /// strPinCode is not examined and the component is not called; the result is always the
        /// constant 2.
        /// </summary>
        public override int CheckUserPin(string strPinCode)
        {
            return 2;
        }

        /// <summary>
        /// Always returns the constant 1 regardless of which certificate is loaded.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
