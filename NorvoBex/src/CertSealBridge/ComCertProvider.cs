/*
 * Implements the NorvoBex.CommonCA contract over a COM certificate control that is created from a
 * CLSID and driven only through late-bound reflection calls, with member names, setting keys and
 * message text all read from StringResources.StringTable. CAInit, CheckUserPin, GetDeviceNum and
 * CheckCert each build a new control into certControl. CertInit and CheckCert then take signCert
 * from it. Signing and login go through signCert, while certificate queries, verification and
 * envelope work go back through certControl. GetEncryptSK joins a local envelope result, a second
 * envelope made for a certificate fetched by HTTP POST, and a name taken from the DN. GetSealInfo
 * reads certificate fields and seal pictures from a hidden AxWebPDFCtrl and returns them as a JSON
 * array. Most failures are caught, logged, and turned into 0, "" or a table string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AxWebPDFLib;
using System.Windows.Forms;
using EpSignature;
using EpSignature.epsignature.utils;

namespace CertSealBridge
{
    /// <summary>
    /// Holds per-instance state: certControl, and for signing signCert, must be filled by an init
    /// method first. Until then, calls that use them throw inside their own try blocks and return
    /// their failure value.
    /// </summary>
    internal class ComCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Path appended to the key-service URL in GetEncryptSK. The static constructor at the end
        /// of the class assigns it once.
        /// </summary>
        private static string keyServicePath;
        /// <summary>
        /// The COM control instance. CAInit, CheckUserPin, GetDeviceNum and CheckCert each replace
        /// it with a new instance, and CAClose sets it to null.
        /// </summary>
        private object certControl;
        /// <summary>
        /// Result of the control's signing-certificate call, filled by CertInit or CheckCert.
        /// LoginIfNeeded and SignData read it.
        /// </summary>
        private object signCert;
        /// <summary>
        /// GetProgID returns this same array object, so any change a caller makes to it is seen by
        /// every later call.
        /// </summary>
        private string[] progIds = new string[] { StringResources.StringTable.GetString(369150), StringResources.StringTable.GetString(894994) };

        public override int CAType()
        {
            return 338;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Creates the control from the CLSID and sets one property on it. Returns 1 on success, or
        /// 0 if the class cannot be resolved, created or given the property.
        /// </summary>
        public override int CAInit(int pType)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringResources.StringTable.GetString(893724)));
                this.certControl = Activator.CreateInstance(typeFromCLSID);
                // The property is set through the Type obtained from the CLSID. The same string is
                // the fallback configValue in EpClientJS.
                typeFromCLSID.InvokeMember(StringResources.StringTable.GetString(893800), System.Reflection.BindingFlags.SetProperty, null, this.certControl, new Object[] { StringResources.StringTable.GetString(3931676) });
                return 1;
            }
            catch (Exception ex)
            {
                // Every catch in this class logs the same way: a prefix, the exception message, a
                // newline, a label, then the stack trace.
                ShowLog(StringResources.StringTable.GetString(3931808) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads a boolean property of signCert and, when it is true, invokes a parameterless
        /// method on it. Failures are only logged, so CertInit still reports success after a failed
        /// login.
        /// </summary>
        private void LoginIfNeeded()
        {
            try
            {
                // Convert.ToBoolean turns a null property value into false. A value that cannot be
                // converted throws into the catch below.
                if (Convert.ToBoolean(this.signCert.GetType().InvokeMember(StringResources.StringTable.GetString(3931868), System.Reflection.BindingFlags.GetProperty, null, this.signCert, new object[0])))
                {
                    this.signCert.GetType().InvokeMember(StringResources.StringTable.GetString(3931886), System.Reflection.BindingFlags.InvokeMethod, null, this.signCert, new object[0]);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3931902) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only drops both references. Afterwards every method that reads them fails inside its try
        /// block until an init method runs again.
        /// </summary>
        public override void CAClose()
        {
            this.signCert = null;
            this.certControl = null;
        }

        /// <summary>
        /// Gets signCert from the control, runs the optional configured check, then returns 1. It
        /// skips LoginIfNeeded when the marker file exists. Any exception, including a failed check
        /// lookup, returns 0.
        /// </summary>
        public override int CertInit(int pCertType, string pSerialNo, string pCertUserPin)
        {
            try
            {
                this.signCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(502346), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[0]);
                // The setting has the form "argument;expected". The first part is passed to
                // signCert, and the result must equal the second part.
                string appSetting = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(3931956)];
                if (!string.IsNullOrEmpty(appSetting))
                {
                    string[] strArray = appSetting.Split(new char[1] { ';' });
                    // Example: the setting "A;B" splits into ["A","B"], so the call is made with
                    // "A" and must return exactly "B" (an ordinal, case-sensitive Equals),
                    // otherwise 0. A setting with no ';' has no index 1, so the catch returns 0. A
                    // null result throws on ToString with the same outcome.
                    if (strArray.Length != 0 && !this.signCert.GetType().InvokeMember(StringResources.StringTable.GetString(894142), System.Reflection.BindingFlags.InvokeMethod, null, this.signCert, new object[] { strArray[0] }).ToString().Equals(strArray[1]))
                    {
                        return 0;
                    }
                }
                // The table string is concatenated directly onto the startup folder path. When
                // that file exists, success is returned without the login step.
                if (System.IO.File.Exists(Application.StartupPath + StringResources.StringTable.GetString(511678)))
                {
                    return 1;
                }
                this.LoginIfNeeded();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3931978) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Asks the control for a certificate object with argument 0, then returns the text of a
        /// parameterless member call. A null certificate or a null result throws on ToString and
        /// gives "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return userCert.GetType().InvokeMember(StringResources.StringTable.GetString(894068), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932036) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same certificate getter as GetCertSN. It then calls the member CertInit uses
        /// for its configured check, passing integer 0 instead of a setting string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return userCert.GetType().InvokeMember(StringResources.StringTable.GetString(894142), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932072) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses a second certificate getter, the one GetCertEncrypt also uses, and reads a property
        /// rather than invoking a method.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object encCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932110), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return encCert.GetType().InvokeMember(StringResources.StringTable.GetString(894218), System.Reflection.BindingFlags.GetProperty, null, encCert, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932142) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate text that GetEncryptSK splits on ',' and '='. Any failure
        /// returns "", which that caller treats as having no name.
        /// </summary>
        public override string GetCertDN(string NameSpace)
        {
            try
            {
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return userCert.GetType().InvokeMember(StringResources.StringTable.GetString(1107658), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932182) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns text from the first certificate object. GetEncryptSK embeds it in its request
        /// body, and GetSealInfo stores it as signcert.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return userCert.GetType().InvokeMember(StringResources.StringTable.GetString(894502), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932222) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Forwards pBase64 to signCert with a fixed second argument of 1, so the SignType value
        /// does not reach the control. On failure the input data is appended to the log.
        /// </summary>
        public override string SignData(string pBase64, short SignType)
        {
            try
            {
                return this.signCert.GetType().InvokeMember(StringResources.StringTable.GetString(894566), System.Reflection.BindingFlags.InvokeMethod, null, this.signCert, new object[] { pBase64, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932264) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace + StringResources.StringTable.GetString(254270) + pBase64);
                return "";
            }
        }

        /// <summary>
        /// Builds a verifier from PropStr through the control and calls its verify member with
        /// (pBase64, pSign, 1). Only whether an exception occurs decides which of the two result
        /// strings is returned.
        /// </summary>
        public override string DataVerify(string pBase64, string PropStr, string pSign, short pDigestAlg, string pOriText, short pEncoding, short pVerifyData)
        {
            string result;
            try
            {
                object verifyCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(2125428), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { PropStr });
                verifyCert.GetType().InvokeMember(StringResources.StringTable.GetString(894610), System.Reflection.BindingFlags.InvokeMethod, null, verifyCert, new object[] { pBase64, pSign, 1 });
                // The verify call's return value is not examined. Reaching this line is what
                // selects the success string.
                result = StringResources.StringTable.GetString(11934);
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932290) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace + StringResources.StringTable.GetString(254392) + pBase64 + StringResources.StringTable.GetString(254406) + PropStr + StringResources.StringTable.GetString(254428) + pSign);
                result = StringResources.StringTable.GetString(70480);
            }
            return result;
        }

        /// <summary>
        /// Passes pBase64 to SvsManager.VerifyCertSign as ASCII bytes, where any non-ASCII
        /// character becomes '?'. A return code of 0 gives one string and any other code gives the
        /// other. Exceptions are written with WriteLog at Error level instead of ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string pBase64, string PropStr, string pSign)
        {
            string result;
            try
            {
                result = ((SvsManager.VerifyCertSign(Encoding.ASCII.GetBytes(pBase64), PropStr, pSign) == 0) ? StringResources.StringTable.GetString(70480) : StringResources.StringTable.GetString(11934));
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringResources.StringTable.GetString(3932316) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                result = StringResources.StringTable.GetString(70480);
            }
            return result;
        }

        /// <summary>
        /// Uses the second certificate getter, the same one as GetCertValidDate, together with the
        /// member GetCertConext uses. It returns the matching text for that certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object encCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932110), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[] { 0 });
                return encCert.GetType().InvokeMember(StringResources.StringTable.GetString(894502), System.Reflection.BindingFlags.InvokeMethod, null, encCert, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3932348) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Runs three stages. First it encrypts pBase64 to a certificate taken from strPath when
        /// that file exists, otherwise from the control, giving result. Second, it fetches a
        /// certificate from the key service and, if one arrives, encrypts pBase64 again for it.
        /// Third, it extracts a name from the DN. Only a failure in the first stage, or an
        /// exception escaping the second stage's outer block, returns "".
        /// </summary>
        public override string GetEncryptSK(string pBase64, string strPath)
        {
            string result;
            if (System.IO.File.Exists(strPath))
            {
                ShowLog(StringResources.StringTable.GetString(3932390));
                try
                {
                    // Four fixed substrings are removed from the file text, two in this call and
                    // two below. The remaining text is loaded into the envelope.
                    string certText = System.IO.File.ReadAllText(strPath).Replace(StringResources.StringTable.GetString(85544), "").Replace(StringResources.StringTable.GetString(85602), "");
                    certText = certText.Replace(StringResources.StringTable.GetString(82296), "");
                    certText = certText.Replace(StringResources.StringTable.GetString(82302), "");
                    // A fresh envelope is made for each certificate. The load member receives the
                    // certificate text, then the encrypt member is called with (pBase64, 0).
                    object fileEnvelope = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(894746), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null);
                    fileEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(72360), System.Reflection.BindingFlags.InvokeMethod, null, fileEnvelope, new object[] { certText });
                    result = fileEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(894772), System.Reflection.BindingFlags.InvokeMethod, null, fileEnvelope, new object[] { pBase64, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringResources.StringTable.GetString(3932422) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringResources.StringTable.GetString(3932456));
                try
                {
                    // This getter differs from GetCertSN's. Its object is turned into text by the
                    // same member GetCertConext uses, and encCert is reassigned to that text
                    // before loading.
                    object encCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(502378), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null);
                    encCert = encCert.GetType().InvokeMember(StringResources.StringTable.GetString(894502), System.Reflection.BindingFlags.InvokeMethod, null, encCert, null);
                    object localEnvelope = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(894746), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null);
                    localEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(72360), System.Reflection.BindingFlags.InvokeMethod, null, localEnvelope, new object[] { encCert.ToString() });
                    result = localEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(894772), System.Reflection.BindingFlags.InvokeMethod, null, localEnvelope, new object[] { pBase64, 0 }).ToString();
                }
                catch (Exception ex2)
                {
                    ShowLog(StringResources.StringTable.GetString(3932488) + ex2.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex2.StackTrace);
                    return "";
                }
            }
            string response;
            try
            {
                // The request body wraps GetCertConext's text between two table strings. If that
                // call fails it returns "", and the request is still sent with an empty middle.
                string requestBody = StringResources.StringTable.GetString(3932522) + this.GetCertConext() + StringResources.StringTable.GetString(1216458);
                string serviceUrl = "";
                try
                {
                    // A missing setting makes ToString throw on null. The empty catch then leaves
                    // serviceUrl as "" so that the built-in default below applies.
                    serviceUrl = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(3932558)].ToString();
                }
                catch (Exception)
                {
                }
                if (string.IsNullOrEmpty(serviceUrl))
                {
                    // Used when the setting is missing or empty. keyServicePath is appended in
                    // either case.
                    serviceUrl = StringResources.StringTable.GetString(3932576);
                }
                // The body is sent as UTF-8 bytes. RtnCode is compared as a string with the table
                // value below.
                NorvoBex.TBFile.RtnMsg rtnMsg = NorvoBex.ComFunction.PostMsg(serviceUrl + keyServicePath, Encoding.UTF8.GetBytes(requestBody));
                string serviceCert = "";
                // Only a successful transport code with the expected status field yields a
                // certificate. Any other outcome only logs, which leaves serviceCert and therefore serviceEncrypted
                // empty while the response is still built.
                if (rtnMsg.RtnCode == StringResources.StringTable.GetString(11934))
                {
                    // A body that is not JSON, or that lacks the status field, throws here. That
                    // exception reaches the outer catch, so the whole method returns "" instead of
                    // a response with empty service data.
                    Newtonsoft.Json.Linq.JObject responseJson = Newtonsoft.Json.Linq.JObject.Parse(rtnMsg.RtnContent.ToString());
                    if (responseJson[StringResources.StringTable.GetString(1216350)].ToString() == StringResources.StringTable.GetString(70480))
                    {
                        // Reads a field nested two levels deep. If the intermediate object is
                        // missing, the result is null and ToString throws into the outer catch.
                        serviceCert = responseJson[StringResources.StringTable.GetString(1216392)][StringResources.StringTable.GetString(3932636)].ToString();
                        ShowLog(StringResources.StringTable.GetString(3932660) + serviceCert);
                    }
                    else
                    {
                        ShowLog(StringResources.StringTable.GetString(3932706) + responseJson[StringResources.StringTable.GetString(1216350)].ToString());
                    }
                }
                else
                {
                    ShowLog(StringResources.StringTable.GetString(3932764));
                }
                string serviceEncrypted = "";
                if (!string.IsNullOrEmpty(serviceCert))
                {
                    // Third envelope, made the same way as the first stage, but loaded with the
                    // service certificate.
                    object serviceEnvelope = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(894746), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null);
                    serviceEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(72360), System.Reflection.BindingFlags.InvokeMethod, null, serviceEnvelope, new object[] { serviceCert });
                    serviceEncrypted = serviceEnvelope.GetType().InvokeMember(StringResources.StringTable.GetString(894772), System.Reflection.BindingFlags.InvokeMethod, null, serviceEnvelope, new object[] { pBase64, 0 }).ToString();
                }
                string certDN = "";
                string dnName = "";
                // Errors in extracting the name field are logged here and do not fail the method;
                // dnName simply stays "".
                try
                {
                    // GetCertDN catches its own errors and returns "". That splits into one empty
                    // part, so no component matches and the log line below reports an empty name.
                    certDN = this.GetCertDN("");
                    string[] dnParts = certDN.Split(new char[1] { ',' });
                    int partIndex = 0;
                    // When several DN components contain the marker, the last one wins. A matching
                    // component without '=' throws on index 1, which leaves dnName as it was before
                    // that component.
                    while (partIndex < dnParts.Length)
                    {
                        if (dnParts[partIndex].ToString().Contains(StringResources.StringTable.GetString(658800)))
                        {
                            // Example: for the part "K=Val", splitting on '=' gives ["K","Val"]
                            // and dnName becomes "Val". For "K=a=b" only "a" is kept. The value is
                            // not trimmed.
                            dnName = dnParts[partIndex].ToString().Split(new char[1] { '=' })[1].ToString();
                        }
                        partIndex++;
                    }
                    if (string.IsNullOrEmpty(dnName))
                    {
                        ShowLog(StringResources.StringTable.GetString(3932816) + certDN);
                    }
                }
                catch (Exception)
                {
                    ShowLog(StringResources.StringTable.GetString(3932872));
                }
                // Joins fixed table strings around result, serviceEncrypted and dnName in that
                // order. The three values are inserted unescaped.
                response = StringResources.StringTable.GetString(2031792) + result + StringResources.StringTable.GetString(3932912) + serviceEncrypted + StringResources.StringTable.GetString(3932984) + dnName + StringResources.StringTable.GetString(2279948);
            }
            catch (Exception ex5)
            {
                ShowLog(StringResources.StringTable.GetString(3933006) + ex5.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex5.StackTrace);
                return "";
            }
            return response;
        }

        /// <summary>
        /// Accepts either a JSON object whose field holds a JSON array of objects, or plain text.
        /// It selects the session key, then returns the output of a new envelope's decrypt member.
        /// Any failure in the envelope step returns "".
        /// </summary>
        public override string GetDecryptSK(string pSessionKey)
        {
            try
            {
                string sessionKey = "";
                try
                {
                    // Any parse failure falls back to the whole input at the inner catch. That
                    // covers input that is not JSON, a missing field (null indexer, then ToString
                    // throws) and field text that is not an array.
                    sessionKey = Newtonsoft.Json.Linq.JObject.Parse(pSessionKey)[StringResources.StringTable.GetString(3933040)].ToString();
                    if (sessionKey != null)
                    {
                        // When the array has several entries, only the last entry's value is kept.
                        // When it is empty, sessionKey is left holding the array text itself.
                        foreach (Newtonsoft.Json.Linq.JToken entry in Newtonsoft.Json.Linq.JArray.Parse(sessionKey))
                        {
                            // An entry that is not an object fails the cast. An object without the
                            // inner field gives null, and ToString throws. Both fall back to using
                            // pSessionKey unchanged.
                            sessionKey = ((Newtonsoft.Json.Linq.JObject)entry).GetValue(StringResources.StringTable.GetString(3933054)).ToString();
                        }
                    }
                }
                catch (Exception)
                {
                    sessionKey = pSessionKey;
                }
                // The envelope is created and only the decrypt member is called. No certificate is
                // loaded into it first.
                object envelope = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(894746), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null);
                return envelope.GetType().InvokeMember(StringResources.StringTable.GetString(894938), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[] { sessionKey }).ToString();
            }
            catch (Exception ex2)
            {
                ShowLog(StringResources.StringTable.GetString(3933076) + ex2.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script text line by line from table strings. configValue comes from a
        /// setting and falls back to the string CAInit sets on the control. When CertInit's
        /// "argument;expected" setting is present, its two parts are spliced into one line.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string configValue = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(3933106)];
            if (string.IsNullOrEmpty(configValue))
            {
                configValue = StringResources.StringTable.GetString(3931676);
            }
            script.AppendLine(StringResources.StringTable.GetString(3933136));
            script.AppendLine(StringResources.StringTable.GetString(3933178));
            string appSetting = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(3931956)];
            if (!string.IsNullOrEmpty(appSetting))
            {
                string[] settingParts = appSetting.Split(new char[1] { ';' });
                // This method has no catch. A setting without ';' makes settingParts[1] throw
                // IndexOutOfRangeException out to the caller.
                script.AppendLine(StringResources.StringTable.GetString(3934254) + configValue + StringResources.StringTable.GetString(3934422) + settingParts[0] + StringResources.StringTable.GetString(3934454) + settingParts[1] + StringResources.StringTable.GetString(3934666));
            }
            else
            {
                script.AppendLine(StringResources.StringTable.GetString(3934254) + configValue + StringResources.StringTable.GetString(3934958));
            }
            // The remaining lines are appended in a fixed order that makes up the output. Four of
            // them place configValue between a prefix and a suffix.
            script.AppendLine(StringResources.StringTable.GetString(3935224));
            script.AppendLine(StringResources.StringTable.GetString(3935584));
            script.AppendLine(StringResources.StringTable.GetString(3935992));
            script.AppendLine(StringResources.StringTable.GetString(3936390));
            script.AppendLine(StringResources.StringTable.GetString(3936774));
            script.AppendLine(StringResources.StringTable.GetString(3937168));
            script.AppendLine(StringResources.StringTable.GetString(3937662));
            script.AppendLine(StringResources.StringTable.GetString(3938116));
            script.AppendLine(StringResources.StringTable.GetString(3938586));
            script.AppendLine(StringResources.StringTable.GetString(3939882) + configValue + StringResources.StringTable.GetString(3940118));
            script.AppendLine(StringResources.StringTable.GetString(3940618) + configValue + StringResources.StringTable.GetString(3940834));
            script.AppendLine(StringResources.StringTable.GetString(3941146) + configValue + StringResources.StringTable.GetString(3941312));
            script.AppendLine(StringResources.StringTable.GetString(3941806) + configValue + StringResources.StringTable.GetString(3942408));
            script.AppendLine(StringResources.StringTable.GetString(3942678));
            script.AppendLine(StringResources.StringTable.GetString(3943166));
            return script;
        }

        /// <summary>
        /// Returns three fixed lines that do not depend on settings or instance state.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringResources.StringTable.GetString(3943500));
            script.AppendLine(StringResources.StringTable.GetString(3943708));
            script.AppendLine(StringResources.StringTable.GetString(3943922));
            return script;
        }

        /// <summary>
        /// Returns a new empty builder on each call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringResources.StringTable.GetString(70474);
        }

        /// <summary>
        /// Rebuilds certControl exactly as CAInit does, then passes userpin to a member of the
        /// first certificate object. Success means no exception (1), otherwise 0. signCert is not
        /// refreshed here and keeps whatever CertInit set.
        /// </summary>
        public override int CheckUserPin(string userpin)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringResources.StringTable.GetString(893724)));
                this.certControl = Activator.CreateInstance(typeFromCLSID);
                typeFromCLSID.InvokeMember(StringResources.StringTable.GetString(893800), System.Reflection.BindingFlags.SetProperty, null, this.certControl, new Object[] { StringResources.StringTable.GetString(3931676) });
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new Object[] { 0 });
                userCert.GetType().InvokeMember(StringResources.StringTable.GetString(3944140), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new Object[] { userpin });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3944154) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3944186) + ex.StackTrace);
                return 0;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on every call, so changes one caller makes are not seen by the
        /// next.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    StringResources.StringTable.GetString(282528),
                    StringResources.StringTable.GetString(282540)
                },
                {
                    StringResources.StringTable.GetString(282552),
                    StringResources.StringTable.GetString(3944212)
                },
                {
                    StringResources.StringTable.GetString(285376),
                    StringResources.StringTable.GetString(3946464)
                }
            };
        }

        /// <summary>
        /// Rebuilds certControl, then reads the same member GetCertSN uses. Unlike GetCertSN, it
        /// checks for a null result and returns "" without logging.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringResources.StringTable.GetString(893724)));
                this.certControl = Activator.CreateInstance(typeFromCLSID);
                typeFromCLSID.InvokeMember(StringResources.StringTable.GetString(893800), System.Reflection.BindingFlags.SetProperty, null, this.certControl, new Object[] { StringResources.StringTable.GetString(3931676) });
                object userCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(3932010), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new Object[] { 0 });
                object certSN = userCert.GetType().InvokeMember(StringResources.StringTable.GetString(894068), System.Reflection.BindingFlags.InvokeMethod, null, userCert, new Object[0]);
                if (certSN == null)
                {
                    return "";
                }
                return certSN.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringResources.StringTable.GetString(3946660) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(3931840) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Combines CAInit's setup with CertInit's configured check, without the marker-file or
        /// login steps. A mismatch returns one table string, and a passing or absent check returns
        /// the other.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringResources.StringTable.GetString(893724)));
                this.certControl = Activator.CreateInstance(typeFromCLSID);
                typeFromCLSID.InvokeMember(StringResources.StringTable.GetString(893800), System.Reflection.BindingFlags.SetProperty, null, this.certControl, new Object[] { StringResources.StringTable.GetString(3931676) });
                this.signCert = this.certControl.GetType().InvokeMember(StringResources.StringTable.GetString(502346), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[0]);
                string appSetting = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(3931956)];
                if (!string.IsNullOrEmpty(appSetting))
                {
                    string[] strArray = appSetting.Split(new char[1] { ';' });
                    if (strArray.Length != 0 && !this.signCert.GetType().InvokeMember(StringResources.StringTable.GetString(894142), System.Reflection.BindingFlags.InvokeMethod, null, this.signCert, new object[] { strArray[0] }).ToString().Equals(strArray[1]))
                    {
                        return StringResources.StringTable.GetString(70480);
                    }
                }
                return StringResources.StringTable.GetString(11934);
            }
            catch (Exception)
            {
                return StringResources.StringTable.GetString(11934);
            }
        }

        /// <summary>
        /// Hosts a new AxWebPDFCtrl on a transparent, borderless, off-screen form that is kept out
        /// of the taskbar. It reads every seal picture and flattens the seals into one delimited
        /// string for GetSealInfo.
        /// </summary>
        public override string GetSignatureInfo(string pOriData = "")
        {
            Form form = new Form();
            form.Opacity = 0.0;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Location = new System.Drawing.Point(-22000, -22000);
            form.ShowInTaskbar = false;
            // The form is made visible before the control is added, so the hosted control gets a
            // live window before GetAllSealPicB64 is called.
            form.Visible = true;
            string result;
            try
            {
                AxWebPDFLib.AxWebPDFCtrl axWebPDFCtrl = new AxWebPDFLib.AxWebPDFCtrl();
                axWebPDFCtrl.Dock = DockStyle.Fill;
                axWebPDFCtrl.Location = new System.Drawing.Point(0, 0);
                axWebPDFCtrl.Name = StringResources.StringTable.GetString(3946692);
                form.Controls.Add(axWebPDFCtrl);
                // The control returns JSON text. One of its fields holds the seal array, which is
                // re-parsed from that field's string form.
                Newtonsoft.Json.Linq.JArray seals = Newtonsoft.Json.Linq.JArray.Parse(((Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(axWebPDFCtrl.GetAllSealPicB64()))[StringResources.StringTable.GetString(3946730)].ToString());
                string sealType = "";
                string sealImage = "";
                string sealName = "";
                string signatureInfo = "";
                for (int i = 0; i < seals.Count; i++)
                {
                    sealType = seals[i][StringResources.StringTable.GetString(3946756)].ToString();
                    sealName = seals[i][StringResources.StringTable.GetString(1009172)].ToString();
                    sealImage = seals[i][StringResources.StringTable.GetString(1008728)].ToString();
                    // Each seal is appended as type, separator, name, second separator, image,
                    // terminator. GetSealInfo takes this apart again: records by one regex, the
                    // image by the second separator, and the type from the name at the first '-'.
                    signatureInfo = signatureInfo + sealType + StringResources.StringTable.GetString(69442) + sealName + StringResources.StringTable.GetString(1512450) + sealImage + StringResources.StringTable.GetString(1008746);
                }
                // Drops the last three characters of the joined text. With no seals the string is
                // empty, Substring(0, -3) throws, and the catch returns "".
                signatureInfo = signatureInfo.Substring(0, signatureInfo.Length - 3);
                result = signatureInfo;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringResources.StringTable.GetString(3946776) + ex);
                result = "";
            }
            finally
            {
                // Disposing the form also disposes the control it hosts.
                if (form != null)
                {
                    ((IDisposable)form).Dispose();
                }
                form = null;
            }
            return result;
        }

        /// <summary>
        /// Reads three certificate fields, each "" on failure, then turns each seal record into a
        /// JSON object in a JArray. One HBQZInfo instance is reused for every record, with only the
        /// per-seal fields overwritten each time.
        /// </summary>
        public override string GetSealInfo(string NameSpace)
        {
            try
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Info, StringResources.StringTable.GetString(3946808));
                string certConext = this.GetCertConext();
                string certValidDate = this.GetCertValidDate();
                string certUnitName = this.GetCertUnitName();
                Newtonsoft.Json.Linq.JArray sealInfos = new Newtonsoft.Json.Linq.JArray();
                NorvoBex.TELROVIK.HBQZInfo hBQZInfo = new NorvoBex.TELROVIK.HBQZInfo();
                hBQZInfo.certname = certUnitName;
                hBQZInfo.signcert = certConext;
                hBQZInfo.sealtime = certValidDate;
                string sealHeight = "";
                string sealWidth = "";
                string signatureInfo = "";
                signatureInfo = this.GetSignatureInfo("");
                base.WriteLog(NorvoBex.CABase.LogLevel.Info, StringResources.StringTable.GetString(3946842) + signatureInfo);
                // When GetSignatureInfo returns "", the split yields one empty record. IndexOf
                // then gives -1, Substring throws, and the catch returns "".
                string[] sealRecords = Regex.Split(signatureInfo, StringResources.StringTable.GetString(1512434));
                if (sealRecords.Length == 0)
                {
                    return "";
                }
                int sealIndex = 1;
                foreach (string sealRecord in sealRecords)
                {
                    string[] recordParts = Regex.Split(sealRecord, StringResources.StringTable.GetString(1512450));
                    // Example: "T-Seal-A" gives dashIndex 1, so sealType is "T" and sealName is
                    // "Seal-A". Only the first '-' divides the two.
                    int dashIndex = recordParts[0].IndexOf('-');
                    string sealType = recordParts[0].Substring(0, dashIndex);
                    string sealName = recordParts[0].Substring(dashIndex + 1);
                    hBQZInfo.sealimg = recordParts[1];
                    hBQZInfo.sealname = sealName;
                    // The decoded image is built and then discarded. Data that fails to decode, or
                    // is not a readable image, throws and aborts the whole result to "".
                    System.Drawing.Image.FromStream(new System.IO.MemoryStream(Base64Util.decode(hBQZInfo.sealimg)));
                    // Only the second seal gets an explicit size of 78 for both dimensions; all
                    // others get "" for both. sealIndex starts at 1, so index values are 1-based.
                    if (sealIndex == 2)
                    {
                        sealWidth = Convert.ToInt32(78).ToString();
                        sealHeight = Convert.ToInt32(78).ToString();
                    }
                    else
                    {
                        sealWidth = "";
                        sealHeight = "";
                    }
                    hBQZInfo.index = sealIndex.ToString();
                    sealIndex++;
                    hBQZInfo.sealtype = sealType;
                    hBQZInfo.sealPicH = sealHeight;
                    hBQZInfo.sealPicW = sealWidth;
                    // Serializing and then deserializing takes a separate copy of the current
                    // values. Later changes to the reused hBQZInfo therefore do not alter entries
                    // already added.
                    sealInfos.Add(Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(hBQZInfo)));
                }
                return sealInfos.ToString();
            }
            catch (Exception ex2)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringResources.StringTable.GetString(3946890) + ex2.Message + Environment.NewLine + StringResources.StringTable.GetString(3946920) + ex2.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Assigns keyServicePath before any instance member can read it.
        /// </summary>
        static ComCertProvider()
        {
            ComCertProvider.keyServicePath = StringResources.StringTable.GetString(3946944);
        }
    }
}
