/*
 * Adapts a COM signing component, created from a CLSID and driven only through late-bound
 * reflection calls, to the certificate-authority client base class. CAInit creates the component
 * and CertInit runs its initialisation and caches one value. The certificate, signing,
 * verification and key methods each invoke one component method by name with fixed selector
 * arguments. Every component call sits in a try block, so failures are logged with message and
 * stack trace and become an empty string, 0 or a marker string instead of an exception. CAClose
 * drops the component and resets the cached flag and value so that the next CAInit starts over.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.IO;
using System.Web.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using NorvoBex;

namespace CaBridge2
{
    /// <summary>
    /// Each provider instance owns one component reference and two cached values. Every method
    /// reads and writes them without synchronisation, so concurrent calls on one instance share
    /// that state.
    /// </summary>
    internal class ComCaProvider : App.ScriptBase2.CertificateAuthorityClient6
    {
        /// <summary>
        /// Holds two empty entries. GetProgID returns this same array, so a caller that writes into
        /// it changes what later calls see.
        /// </summary>
        string[] PROGID = new string[] { "", "" };

        /// <summary>
        /// The component created by CAInit, or lazily by DataVerifyOnServer. It is typed as object,
        /// so every call goes through Type.InvokeMember by name. While it is null those calls throw
        /// NullReferenceException, which each method catches, logs and turns into its failure
        /// value.
        /// </summary>
        object oMyObject;
        /// <summary>
        /// This is set from the component's initialisation result and reset by CAClose, so a
        /// reopened provider initialises its new component again.
        /// </summary>
        bool m_bCertInit = false;
        /// <summary>
        /// This is cached across calls and cleared by CAClose.
        /// </summary>
        string m_CAValue = "";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // A constant for every instance; nothing else in this class reads it.
            return 109;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return PROGID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int dwCertStoreLocation)
        {
            // dwCertStoreLocation is not used. A malformed CLSID string throws FormatException
            // when parsed, and an unregistered class fails at CreateInstance. Both cases land in
            // the catch and return 0.
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1092464)));
                // Replaces any previous reference without clearing m_bCertInit or m_CAValue; only
                // CAClose resets those.
                oMyObject = System.Activator.CreateInstance(type);
               
                return 1;
            }
            catch (Exception e)
            {
                // Every log in this class follows this format: a per-method prefix, the exception
                // message, a newline, a label and the stack trace.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092540) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // The reference is dropped and the cached state reset here. The COM object is
            // released when the runtime collects it, not at this point.
            oMyObject = null;            
            m_bCertInit = false;
            m_CAValue = "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int dwChoice, string bstrReserved1, string bstrReserved2)
        {
            try
            {
                // The initialisation call is repeated until it first reports true. A false or
                // failed result leaves the flag false, so the next CertInit or SignData tries
                // again.
                if (m_bCertInit == false)
                {
                    m_bCertInit = Convert.ToBoolean(oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { "", "", "", "" }));
                }
                // The value is fetched once and kept even if the initialisation returned false. If
                // initialisation succeeds but this call throws, the catch returns 0 while the flag
                // stays true, and the next CertInit skips initialisation and retries only this
                // fetch.
                if (String.IsNullOrEmpty(m_CAValue))
                {
                    m_CAValue = oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { "", "", "", "" }).ToString();
                }
                // dwChoice and both reserved strings are never passed on; the result depends only
                // on the cached flag.
                return m_bCertInit ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092596) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Reads one certificate field by passing a selector to the component method shared
                // with GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext; only the
                // selector differs. Nothing here checks m_bCertInit. Without a prior CAInit the
                // null component makes this return an empty string.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(81956) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092626) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // The returned text is split on '@' and its third part is returned, so "a@b@c@d"
                // gives "c". With fewer than two '@' characters the index is out of range, the
                // exception is caught and an empty string is returned.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[2];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092660) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Returned exactly as the component formats it; no date parsing happens here.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(169374) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092696) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string bstrReserved)
        {
            try
            {
                // bstrReserved is ignored; the same selector is sent whatever it holds.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092734) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // GetCertEncrypt sends this same selector to a different component method.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092772) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string bstrOriginalData, short p_AlgorithmType)
        {
            try
            {
                // Runs the component's initialisation lazily if it has not yet succeeded, here
                // with three empty strings. Unlike CertInit, it does not fill m_CAValue.
                if (m_bCertInit == false)
                {
                    m_bCertInit = Convert.ToBoolean(oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { "", "", "" }));
                }
                // p_AlgorithmType is not used. The signing call always receives the data, a fixed
                // selector and false, and the component's result is returned in its string form.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { bstrOriginalData, StringTable.StringTable.GetString2(94602), false }).ToString();
            }
            catch (Exception ex)
            {
                // The error log also records the full original data.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092812) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + bstrOriginalData);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string bstrOriginalData, string SN, string bstrSignature, short nSignAlg1, string bstrCAValue, short dwStoreLocation, short nSignAlg)
        {
            try
            {
                // Verification is delegated to the component with the signature, a fixed selector
                // and the original data, and the signature must be made with the certificate in SN
                // (CABase's strCer). The algorithm and store arguments are used only in the error log.
                if (IsSignedBy(bstrSignature, SN) && Convert.ToBoolean(oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { bstrSignature, StringTable.StringTable.GetString2(94812), bstrOriginalData })))
                {
                    // Returned only when both checks pass. A failed check and an exception both
                    // yield the other marker.
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092836) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + bstrOriginalData + StringTable.StringTable.GetString2(94774) + SN + StringTable.StringTable.GetString2(94796) + bstrSignature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string bstrOriginalData, string SN, string bstrSignature)
        {
            try
            {
                // Creates the component on demand with the same CLSID as CAInit, so this method
                // works without a prior CAInit. It leaves m_bCertInit and m_CAValue untouched, and
                // the new component stays in oMyObject for later calls.
                if (oMyObject == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1092464)));
                    oMyObject = System.Activator.CreateInstance(type);
                }
                // Uses the same checks and component call as DataVerify, and && skips the
                // component call when IsSignedBy fails. The markers run the other way from
                // DataVerify: passing both checks returns the 69826 string, while a failed check
                // or an exception returns the 11324 string.
                if (IsSignedBy(bstrSignature, SN) && Convert.ToBoolean(oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { bstrSignature, StringTable.StringTable.GetString2(94812), bstrOriginalData })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Unlike DataVerify, the inputs are not written to the log.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092860) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a different component method from the GetCertSN group, passing the
                // selector that GetCertConext uses.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092890) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string bstrPubkey, string bstrText)
        {
            string szRetValue;
            // bstrText is read as a file path only when such a file exists. Otherwise it is not
            // used, and the second branch encrypts with just the public key and a fixed argument.
            if (File.Exists(bstrText))
            {
                ShowLog(StringTable.StringTable.GetString2(1092930));
                // The read runs before the try block, so an I/O error here reaches the caller
                // instead of being logged. Four fixed substrings are then removed in turn before
                // the content is passed on.
                string szContent = File.ReadAllText(bstrText).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                szContent = szContent.Replace(StringTable.StringTable.GetString2(80340), "");
                szContent = szContent.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Fills the cache that CertInit uses, here with three empty arguments. The
                    // cached value is not passed to the encryption call.
                    if (String.IsNullOrEmpty(m_CAValue))
                    {
                        m_CAValue = oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { "", "", "" }).ToString();
                    }
                    // Sends the cleaned file content, a fixed selector, the public key and a fixed
                    // trailing argument.
                    szRetValue = oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { szContent, StringTable.StringTable.GetString2(94812), bstrPubkey, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1092960) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                    szRetValue = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1092992));
                try
                {
                    if (String.IsNullOrEmpty(m_CAValue))
                    {
                        m_CAValue = oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { "", "", "" }).ToString();
                    }
                    // Both branches pass the same trailing argument.
                    szRetValue = oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { bstrPubkey, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1093022) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                    szRetValue = "";
                }
            }
            // Empty when the component call fails in either branch.
            return szRetValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string bstrSecKey)
        {
            try
            {
                // The secret key goes to the component with a fixed selector and an empty third
                // argument, and the result is returned in its string form.
                return oMyObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), System.Reflection.BindingFlags.InvokeMethod, null, oMyObject, new object[] { bstrSecKey, StringTable.StringTable.GetString2(94812), "" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1093054) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1092570) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbClientInfo = new StringBuilder();
            // UseCustomLayOut chooses one of two fixed sets of 22 lines. The sets share their
            // first four lines and several later entries, and their last two entries appear in
            // opposite order. Each entry goes in through AppendLine, so each one ends with a
            // newline.
            if (UseCustomLayOut)
            { 
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(169996));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093082));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093338));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(95964));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(416668));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093628));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093994));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1094348));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1094748));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(417658));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1095050));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(172144));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1095306));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(417988));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(434806));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(418298));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(905224));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(101508));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1095526));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(102236));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(102530));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1007528));
            }
            else
            {
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(169996));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093082));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093338));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(95964));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(347686));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1095890));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1093994));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1094348));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(419396));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(419796));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1096318));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(673874));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1096672));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(421200));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(434806));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(421596));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(905224));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(101508));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1096942));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(102236));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1007528));
                sbClientInfo.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            // A new builder is returned on every call, so callers may append to it without
            // affecting later calls.
            return sbClientInfo;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbClientInfo = new StringBuilder();
            // Two fixed lines, independent of the component and of any cached state.
            sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1097358));
            sbClientInfo.AppendLine(StringTable.StringTable.GetString2(1097580));
            return sbClientInfo;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string szPin)
        {
            // The PIN is ignored and the component is never consulted; every call returns 2.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs go into a new dictionary on each call, so a caller's
            // changes never reach later calls.
            Dictionary<string, string> dicSignInfo = new Dictionary<string, string>() { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1097792) }, { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1100220) } };
            return dicSignInfo;
        }
    }
}
