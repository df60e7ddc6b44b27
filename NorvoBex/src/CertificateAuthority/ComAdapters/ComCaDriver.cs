/*
 * Drives a COM component for certificate operations and exposes it through the CommonCA overrides.
 * It creates the component from a CLSID kept in the string table and calls its methods by name
 * through late binding. CAInit must create the object before the other calls work, except
 * DataVerifyOnServer, which creates it itself. The login state and the certificate data are
 * fetched once and kept in fields until CAClose clears them. Failures are caught and logged, and
 * the caller gets 0, an empty string or a string-table value instead of an exception.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using NorvoBex;

namespace CertificateAuthority.ComAdapters {
    [Obsolete("作废，具体咨询CA组")]
    internal class ComCaDriver : NorvoBex.CommonCA {
        /// <summary>
        /// GetProgID returns this same array, so callers share it rather than getting a copy.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Null until CreateComObject runs and again after CAClose; CallCom on null throws, and the
        /// caller's catch handles it.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Set only when the COM login call returns true, so a false result is tried again on the
        /// next EnsureLoggedIn.
        /// </summary>
        private bool loggedIn;
        /// <summary>
        /// Cached certificate data; fetched again while it is empty.
        /// </summary>
        private string certData;

        public ComCaDriver() {
            progIds = new string[] { "", "" };
            certData = "";
        }

        /// <summary>
        /// COM member names, the CLSID, log text and script lines are all looked up here by numeric
        /// id.
        /// </summary>
        private static string Text(int id) {
            return global::StringTable.StringTable.GetString2(id);
        }

        /// <summary>
        /// Late-bound call through reflection; any failure in the COM method propagates to the
        /// caller's try block.
        /// </summary>
        private object CallCom(int methodId, params object[] args) {
            return comObject.GetType().InvokeMember(Text(methodId), BindingFlags.InvokeMethod, null, comObject, args);
        }

        private void CreateComObject() {
            // An unregistered CLSID makes Activator.CreateInstance throw, which CAInit catches and
            // logs.
            Type comType = Type.GetTypeFromCLSID(new Guid(Text(169112)));
            comObject = Activator.CreateInstance(comType);
        }

        private void EnsureLoggedIn() {
            if (!loggedIn) {
                loggedIn = Convert.ToBoolean(CallCom(94136, "", "", ""));
            }
        }

        private void EnsureCertData() {
            if (string.IsNullOrEmpty(certData)) {
                certData = CallCom(94190, "", "", "").ToString();
            }
        }

        /// <summary>
        /// Builds one error entry: the message text, the exception message, a newline, a
        /// stack-trace label with the trace, then the optional extra text.
        /// </summary>
        private void LogError(int messageId, Exception ex, string extra = "") {
            WriteLog(NorvoBex.CABase.LogLevel.Error, Text(messageId) + ex.Message + Environment.NewLine + Text(169224) + ex.StackTrace + extra);
        }

        private string GetCertField(int fieldId, int errorId) {
            try {
                // Every certificate field goes through the same COM member, with only the
                // field-name argument changing; an exception yields an empty string.
                return CallCom(94270, Text(fieldId)).ToString();
            } catch (Exception ex) {
                LogError(errorId, ex);
                return "";
            }
        }

        public override int CAType() {
            return 69;
        }

        public override string[] GetProgID() {
            return progIds;
        }

        /// <summary>
        /// The type argument is not used; returns 1 when the object is created and 0 when creation
        /// fails.
        /// </summary>
        public override int CAInit(int type) {
            try {
                CreateComObject();
                return 1;
            } catch (Exception ex) {
                LogError(169188, ex);
                return 0;
            }
        }

        /// <summary>
        /// Clears every cached state, so the next CertInit logs in and reads the certificate data
        /// again.
        /// </summary>
        public override void CAClose() {
            comObject = null;
            loggedIn = false;
            certData = "";
        }

        /// <summary>
        /// Login must come before the certificate data is read; both arguments and the type are
        /// unused.
        /// </summary>
        public override int CertInit(int type, string first, string second) {
            try {
                EnsureLoggedIn();
                EnsureCertData();
                return 1;
            } catch (Exception ex) {
                LogError(169256, ex);
                return 0;
            }
        }

        public override string GetCertSN() {
            return GetCertField(81956, 169292);
        }

        public override string GetCertUnitName() {
            return GetCertField(94336, 169332);
        }

        public override string GetCertValidDate() {
            return GetCertField(169374, 169398);
        }

        public override string GetCertDN(string field) {
            return GetCertField(94454, 169442);
        }

        public override string GetCertConext() {
            return GetCertField(94510, 169486);
        }

        /// <summary>
        /// Ensures login but not object creation, so it depends on CAInit having run; flag is
        /// unused.
        /// </summary>
        public override string SignData(string data, short flag) {
            try {
                EnsureLoggedIn();
                return CallCom(94574, data, Text(94602), false).ToString();
            } catch (Exception ex) {
                // The data being signed is appended to the log entry.
                LogError(169532, ex, Text(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// The certificate argument only appears in the log; verification uses the certificate read
        /// from the COM object, and the boolean result selects one of two string-table values.
        /// </summary>
        public override string DataVerify(string data, string certificate, string signature, short dataFlag, string extra, short certFlag, short signFlag) {
            try {
                string cert = CallCom(94270, Text(94652)).ToString();
                if (Convert.ToBoolean(CallCom(169562, signature, cert, data))) {
                    return Text(11324);
                }
                return Text(69826);
            } catch (Exception ex) {
                LogError(169628, ex, Text(94760) + data + Text(94774) + certificate + Text(94796) + signature);
                return Text(69826);
            }
        }

        /// <summary>
        /// Creates the COM object if needed but does not log in; a true result returns Text(69826),
        /// while false or an exception returns Text(11324).
        /// </summary>
        public override string DataVerifyOnServer(string data, string certificate, string signature) {
            try {
                if (comObject == null) {
                    CreateComObject();
                }
                string cert = CallCom(94270, Text(94652)).ToString();
                if (Convert.ToBoolean(CallCom(169562, signature, cert, data))) {
                    return Text(69826);
                }
                return Text(11324);
            } catch (Exception ex) {
                LogError(169658, ex);
                return Text(11324);
            }
        }

        public override string GetCertEncrypt() {
            try {
                return CallCom(94850, Text(94510)).ToString();
            } catch (Exception ex) {
                LogError(169694, ex);
                return "";
            }
        }

        /// <summary>
        /// With an existing certificate file, the file text has four string-table fragments removed
        /// and is passed to one COM method; otherwise a different COM method encrypts with the data
        /// alone.
        /// </summary>
        public override string GetEncryptSK(string data, string certFile) {
            string result;
            if (System.IO.File.Exists(certFile)) {
                ShowLog(Text(169740));
                string cert = System.IO.File.ReadAllText(certFile).Replace(Text(82702), "").Replace(Text(82760), "");
                cert = cert.Replace(Text(80340), "");
                cert = cert.Replace(Text(80346), "");
                try {
                    EnsureCertData();
                    result = CallCom(169776, cert, Text(169840), data, Text(95072)).ToString();
                } catch (Exception ex) {
                    LogError(169850, ex);
                    result = "";
                }
            } else {
                ShowLog(Text(169888));
                try {
                    EnsureCertData();
                    result = CallCom(95022, data, Text(95072)).ToString();
                } catch (Exception ex) {
                    LogError(169924, ex);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the certificate from the COM object first and passes it with the data to the
        /// decrypt call; any failure yields an empty string.
        /// </summary>
        public override string GetDecryptSK(string data) {
            try {
                string cert = CallCom(94270, Text(94652)).ToString();
                return CallCom(95170, data, cert).ToString();
            } catch (Exception ex) {
                LogError(169962, ex);
                return "";
            }
        }

        /// <summary>
        /// Joins string-table lines in a fixed order: the head, then one of two nine-line bodies
        /// chosen by UseCustomLayOut, then the tail.
        /// </summary>
        public override StringBuilder EpClientJS() {
            int[] head = { 169996, 170066, 170316, 95964 };
            int[] body = UseCustomLayOut
                ? new int[] { 170600, 170928, 171242, 171544, 171878, 172144, 172380, 172646, 172958 }
                : new int[] { 174566, 174972, 175368, 175764, 176194, 176552, 176866, 177210, 177602 };
            int[] tail = { 173282, 173772, 174092, 102236, 118890 };

            StringBuilder script = new StringBuilder();
            foreach (int id in head) {
                script.AppendLine(Text(id));
            }
            foreach (int id in body) {
                script.AppendLine(Text(id));
            }
            foreach (int id in tail) {
                script.AppendLine(Text(id));
            }
            return script;
        }

        /// <summary>
        /// Two fixed string-table lines, one per AppendLine.
        /// </summary>
        public override StringBuilder EpClientObj() {
            StringBuilder markup = new StringBuilder();
            markup.AppendLine(Text(178078));
            markup.AppendLine(Text(113762));
            return markup;
        }

        public override StringBuilder EpClientJS4JS() {
            return new StringBuilder();
        }

        public override string EpClientAxdName() {
            return "";
        }

        public override string ZhengShuType() {
            return Text(69820);
        }

        /// <summary>
        /// Returns 2 for any PIN without calling the COM object.
        /// </summary>
        public override int CheckUserPin(string pin) {
            return 2;
        }

        public override int GetCerType() {
            return 1;
        }
    }

}
