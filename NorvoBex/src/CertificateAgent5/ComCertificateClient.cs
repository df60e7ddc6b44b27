/*
 * Adapts a COM certificate component to the CommonCA interface. The component is created in CAInit
 * from a class id held in StringTable, and every later member drives it through late-bound
 * reflection calls. Certificate queries first obtain a certificate handle from the component and
 * then read fields from it; signing, verifying and session-key wrapping pass strings straight to
 * component methods. CreateLastTBFile builds an output file: it generates a random session key,
 * wraps it according to encryptMode, streams the source encrypted with a CryptoAPI-derived key,
 * appends signed metadata sections, then decrypts and verifies its own output. CAInit must succeed
 * before any other member that touches comObject, and LoginWithPin's static login state is shared
 * by every instance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NorvoBex;

namespace CertificateAgent5
{
    /// <summary>
    /// Each component call is Type.InvokeMember on comObject with a method name taken from
    /// StringTable, so names are resolved only at run time. A name the component lacks throws at
    /// the call, which lands in the calling method's catch or, for LoginWithPin and
    /// GetCertUniqueId, in their caller's catch.
    /// </summary>
    class ComCertificateClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound instance of the COM component; null until CAInit succeeds and set back to
        /// null by CAClose, after which component calls throw NullReferenceException.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Static, so one value is shared by all instances; CAClose resets it to 0, and
        /// LoginWithPin skips the device sequence and PIN prompt only when it is 1 and the
        /// component's check call returns 0.
        /// </summary>
        private static int loginState;
        /// <summary>
        /// Filled by the constructor with two StringTable entries and handed out unchanged by
        /// GetProgID, so callers receive the same array instance.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Fixed type code for this client; it does not depend on the component or any state.
        /// </summary>
        public override int CAType()
        {
            return 35;
        }

        /// <summary>
        /// Returns the array built in the constructor, so it is non-null for any constructed
        /// instance.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// mode is not used. Returns 1 when the component was created and 0 when building the Guid
        /// or creating the instance throws; the failure is logged with message and stack trace.
        /// </summary>
        public override int CAInit(int mode)
        {
            try
            {
                // new Guid throws FormatException if the table text is not a Guid, and
                // Activator.CreateInstance throws if the class id has no registered type; both
                // land in the catch below.
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                comObject = Activator.CreateInstance(comType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(773882) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the component reference and clears the shared login state, so the next
        /// LoginWithPin on any instance runs the full device sequence again after a new CAInit.
        /// </summary>
        public override void CAClose()
        {
            comObject = null;
            loginState = 0;
        }

        /// <summary>
        /// Result codes: 0 when anything throws, 1 when login fails, a check call reports nonzero,
        /// or the certificate type text matches neither recognised pair, and 2, 3 or 4 from the
        /// type-specific checks below. mode, param1 and param2 are ignored.
        /// </summary>
        public override int CertInit(int mode, string param1, string param2)
        {
            try
            {
                // LoginWithPin is outside its own try, so an exception there is caught here and
                // gives 0, not 1.
                if (LoginWithPin(0))
                {
                    // Obtains the certificate handle with the same arguments used by GetCertSN,
                    // GetCertUnitName, GetCertConext, SignData and GetCertUniqueId, so all of them
                    // read one and the same certificate.
                    object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 });
                    // After each component step the parameterless check call is made; any nonzero
                    // result ends the method with 1 before the next step runs.
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null)) != 0)
                    {
                        return 1;
                    }
                    // Reads a named field of the certificate (second argument 2); the text is then
                    // passed through the same conversion call SignData applies to data, and the
                    // converted text decides which branch applies.
                    object typeValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(773934), 0 });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null)) != 0)
                    {
                        return 1;
                    }
                    object typeText = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { typeValue });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null)) != 0)
                    {
                        return 1;
                    }
                    // First recognised pair of type texts: two further fields are read only for
                    // their check results, and the three branches below cover every combination,
                    // so this branch never falls through.
                    if ((typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016))))
                    {
                        comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(774084), 0 });
                        int firstStatus = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null));
                        comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(774114), 0 });
                        int secondStatus = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, null));
                        // Worked cases: first check nonzero gives 4 whatever the second gives;
                        // first 0 and second nonzero gives 2; both 0 gives 3.
                        if (firstStatus != 0)
                        {
                            return 4;
                        }
                        else if (firstStatus == 0 && secondStatus != 0)
                        {
                            return 2;
                        }
                        else if (firstStatus == 0 && secondStatus == 0)
                        {
                            return 3;
                        }
                    }
                    // Second recognised pair of type texts: the decision comes from a
                    // newline-separated info block (info code 7) rather than from check calls.
                    if ((typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774212))))
                    {
                        // Split('\n') keeps empty entries, so text with a trailing newline still
                        // yields an empty final part; fewer than six parts makes the index below
                        // throw and the method returns 0.
                        string[] parts = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { certHandle, 7 }).ToString().Split('\n');
                        // Example: "a\nb\nc\nd\ne\n" splits into six parts with parts[5] empty,
                        // giving 2; otherwise parts[3] equal to the table string gives 4 and
                        // anything else gives 3.
                        if (parts[5].ToString() == "")
                        {
                            return 2;
                        }
                        else if (parts[3].ToString() == StringTable.StringTable.GetString2(774272))
                        {
                            return 4;
                        }
                        else
                        {
                            return 3;
                        }
                    }
                }
                // Reached when login fails or the type text matches neither pair.
                return 1;
            }
            catch (Exception ex)
            {
                // Any exception, including ones from LoginWithPin and the index checks above, is
                // logged and reported as 0.
                ShowLog(StringTable.StringTable.GetString2(774296) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// index is not used. Returns true after a successful PIN check, false when the device
        /// sequence or PIN check fails; exceptions from the component are not caught here.
        /// </summary>
        public bool LoginWithPin(int index)
        {
            // Short-circuit order matters: the component check call runs only when loginState is
            // already 1.
            if (loginState == 1 && Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { 2 })) == 0)
            {
                return true;
            }
            // The same parameterless call opens the sequence and is repeated on both failure paths
            // after the device has been selected.
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
            // The returned count is passed back unchanged to the next call; a negative value is
            // logged and ends the login with false.
            object deviceCount = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
            if (Convert.ToInt32(deviceCount) < 0)
            {
                ShowLog(StringTable.StringTable.GetString2(427486));
                return false;
            }
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { deviceCount });
            // The check call after this step decides whether the PIN prompt is shown at all;
            // nonzero repeats the opening call and returns false.
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
            if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0])) != 0)
            {
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
                return false;
            }
            // ShowDialog blocks until the user closes the dialog; whatever GetPin returns,
            // including an empty string after a cancel, is passed on to the component.
            PinDialogs.PinDialog dialog = new PinDialogs.PinDialog();
            dialog.ShowDialog();
            string pin = dialog.GetPin();
            // The PIN call's result is compared as text with a StringTable entry; only an exact
            // match counts as success.
            if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { 2, pin }).ToString() == StringTable.StringTable.GetString2(69826))
            {
                return true;
            }
            // On a rejected PIN the opening call runs again before the failure is logged.
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
            ShowLog(StringTable.StringTable.GetString2(427626));
            return false;
        }

        /// <summary>
        /// Returns info code 3 of the shared certificate handle as text, or an empty string after
        /// logging when a component call throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 });
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { certHandle, 3 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774324) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads a field with second argument 1 (the type check in CertInit uses 2) under a
        /// table-supplied field name; returns "" after logging on failure.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 });
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 1, StringTable.StringTable.GetString2(427808), 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774356) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the second certificate handle (the arguments GetCertEncrypt uses) and reformats
        /// part of its info code 6 text; returns "" on any failure.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427862), 8 });
                // Takes nine characters starting at index 14, so the info text must be at least 23
                // characters long or Substring throws and the method returns "".
                string validDate = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { certHandle, 6 }).ToString().Substring(14, 9));
                // Splits the nine characters 5 + 2 + 2 with a table separator between them:
                // "abcdefghi" becomes "abcde", separator, "fg", separator, "hi".
                return validDate.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + validDate.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(7, 2);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774390) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// name is not used; the result is one fixed StringTable entry whatever the argument.
        /// </summary>
        public override string GetCertDN(string name)
        {
            try
            {
                return StringTable.StringTable.GetString2(427984);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774426) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the text form of the shared certificate handle; CreateLastTBFile writes this
        /// text as the signing certificate and later parses it as an X.509 certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774462) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// mode is not used. The data is first passed through the conversion call, then signed with
        /// the shared handle; the signature's text is returned, or "" after logging.
        /// </summary>
        public override string SignData(string data, short mode)
        {
            try
            {
                object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 });
                object encodedData = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { data });
                // The first argument repeats the table entry used to obtain the handle, and 4 is
                // passed as a fixed mode to the signing call.
                object signature = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { StringTable.StringTable.GetString2(427672), 4, certHandle, encodedData });
                return signature.ToString();
            }
            catch (Exception ex)
            {
                // The log line on failure includes the full input data.
                ShowLog(StringTable.StringTable.GetString2(774500) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// Only original, signedData and cert are used; mode, extra, option1 and option2 are
        /// ignored.
        /// </summary>
        public override string DataVerify(string original, string signedData, string cert, short mode, string extra, short option1, short option2)
        {
            try
            {
                // The first call takes the signed data and certificate; its result is passed to a
                // second call whose text must equal original exactly for success.
                object verifyResult = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { signedData, cert }));
                // The comparison is ordinal and case-sensitive, so any difference in whitespace or
                // case gives the failure value.
                if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { verifyResult }).ToString().Equals(original))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // Failures, including a component that rejects the signature by throwing, return
                // the same failure value as a mismatch; the log includes all three inputs.
                ShowLog(StringTable.StringTable.GetString2(774522) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + original + StringTable.StringTable.GetString2(94774) + signedData + StringTable.StringTable.GetString2(94796) + cert);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Text form of the second certificate handle (arguments 427862-entry and 8), the same
        /// handle GetEncryptSK uses when no certificate file is given.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427862), 8 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774544) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Three cases by certFile: an existing file supplies the certificate text, a non-empty
        /// path to a missing file returns "" without logging, and null or empty uses the
        /// component's own second certificate.
        /// </summary>
        public override string GetEncryptSK(string key, string certFile)
        {
            string result;
            // File.Exists returns false for null or empty paths, so those reach the last branch.
            if (File.Exists(certFile))
            {
                ShowLog(StringTable.StringTable.GetString2(774582));
                // ReadAllText sits outside the try, so an unreadable file throws to the caller;
                // four table strings are removed from the text before it goes to the component.
                string certContent = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object encodedKey = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { key }));
                    // The key is converted first, then wrapped with the certificate text using
                    // fixed mode 101; GetDecryptSK is the call that reverses this in
                    // CreateLastTBFile's checks.
                    result = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[3] { certContent, 101, encodedKey }).ToString());
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(774610) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                    return "";
                }
            }
            else if (!string.IsNullOrEmpty(certFile))
            {
                // A named but missing file is treated as a failure, not as a request to use the
                // component certificate.
                return "";
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(774640));
                try
                {
                    // Passes the handle object itself rather than file text, with the same mode
                    // 101 wrap as the file branch.
                    object encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427862), 8 });
                    object encodedKey = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { key }));
                    result = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[3] { encryptCert, 101, encodedKey }).ToString());
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(774668) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                    return "";
                }
            }
            return result;
        }

        /// <summary>
        /// Unwraps with the second certificate and fixed mode 5; returns "" after logging when the
        /// component throws.
        /// </summary>
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                return (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[3] { StringTable.StringTable.GetString2(427862), 5, encryptedKey }).ToString());
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(774698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(773910) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Writes the same output layout as CreateLastTBFile but with the source content only
        /// base64-encoded, an empty key section and without the two extra hash sections; signMode
        /// picks the machine-key text and is passed to signing.
        /// </summary>
        public override string CreateLastTBFileNoEnCryt(string sourceFile, string targetFile, string certFile, short signMode, string headerFirst, string headerSecond, string ownerCode, string ownerName, string clientInfo, string extraKey, string extraValue)
        {
            try
            {
                string message = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(message);
                // The temp file receives exactly the encoded content written to the target, so its
                // hash covers that section alone; it is hashed and deleted near the end.
                string tempFile = targetFile + StringTable.StringTable.GetString2(84834);
                FileStream targetStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
                FileStream tempStream = File.Open(tempFile, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85078), headerFirst);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85108), headerSecond);
                ShowLog(StringTable.StringTable.GetString2(774724));
                message = GetCertUniqueId();
                // An empty unique id aborts before the content is written; both streams are closed
                // first so neither file stays open.
                if (message == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(88884));
                    targetStream.Close();
                    tempStream.Close();
                    return StringTable.StringTable.GetString2(69826);
                }
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(774746), message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85168), GetCertSN());
                message = string.Format(StringTable.StringTable.GetString2(85200));
                ShowLog(message);
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85254));
                // Reads are capped at 768 bytes, a multiple of 3, so standard base64 of a full
                // chunk is 1024 characters with no padding, fits the 1200-byte buffer, and
                // consecutive chunks join into one continuous base64 text.
                byte[] readBuffer = new byte[777];
                byte[] encodedBuffer = new byte[1200];
                int count = 0;
                int totalRead = 0;
                long fileLength = new FileInfo(sourceFile).Length;
                FileStream sourceStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // An empty source file returns 0 on the first read, so the loop ends without
                    // writing content.
                    count = sourceStream.Read(readBuffer, 0, 768);
                    if (count == 0)
                    {
                        break;
                    }
                    totalRead += count;
                    count = ComFunction.Base64Enc(readBuffer, encodedBuffer, count);
                    targetStream.Write(encodedBuffer, 0, count);
                    tempStream.Write(encodedBuffer, 0, count);
                } while (totalRead < fileLength);
                sourceStream.Close();
                tempStream.Close();
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85412));
                message = string.Format(StringTable.StringTable.GetString2(85492));
                ShowLog(message);
                // SignFileWithSha1 reads the original source file, not the encoded content.
                string fileSignature = SignFileWithSha1(sourceFile, signMode);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85630), fileSignature);
                string certContent = ComFunction.GetCertContent(certFile);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85724), certContent);
                string encryptCert = GetCertEncrypt();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85766), encryptCert);
                string signCert = GetCertConext();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85808), signCert);
                // The key section is written empty because no session key exists in this path.
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85836), "");
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85914), ownerCode);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85938), ownerName);
                string unitName = GetCertUnitName();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85966), unitName);
                string timeStamp = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86028), timeStamp);
                // signMode 97 writes a fixed table string instead of the current machine key.
                if (!signMode.Equals((short)97))
                {
                    message = GetCurrentMachineKey();
                }
                else
                {
                    message = StringTable.StringTable.GetString2(774774);
                }
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86052), message);
                // Each of the machine key, clientInfo and the extra pair is followed by a hash of
                // the timestamp plus its value, so all three hashes change with the one timestamp
                // taken above.
                message = timeStamp + message;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86076), message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86108), clientInfo);
                message = timeStamp + clientInfo;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86126), message);
                // The hash must be taken before the temp file is deleted on the next line.
                string fileHash = ComFunction.HashFile(tempFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(tempFile);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86230), fileHash);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
                // The check text joins the content hash, signature, owner code, owner name and
                // unit name with a table separator and a trailing table string, then goes through
                // EncryptStr with a table key.
                string checkText = fileHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + ownerCode + StringTable.StringTable.GetString2(68794) + ownerName + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
                string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkText);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86338), checkValue);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86356), extraKey);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86376), extraValue);
                message = timeStamp + extraKey + extraValue;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86402), message);
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(86436));
                targetStream.Flush();
                targetStream.Close();
                ShowLog(StringTable.StringTable.GetString2(87864));
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Any exception is logged and the failure value is returned; streams opened before
                // the exception are not closed here.
                ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex.ToString());
            }
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Returns the success value only after the file is written, certificate checks pass and a
        /// decrypt-and-verify round trip succeeds; every other path returns the failure value.
        /// encryptMode 0 delegates to CreateLastTBFileNoEnCryt.
        /// </summary>
        public override string CreateLastTBFile(string sourceFile, string targetFile, string certFile, int encryptMode, short signMode, string headerFirst, string headerSecond, string ownerCode, string ownerName, string clientInfo, string extraValue, string extraKey)
        {
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83208));
                ShowLog(StringTable.StringTable.GetString2(83288));
                // Null or empty paths fail before any key is generated or file touched.
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                ShowLog(StringTable.StringTable.GetString2(83346));
                ShowLog(StringTable.StringTable.GetString2(83464));
                string message;
                // 64 random bytes become a 128-character lowercase hex string, which serves both
                // as the wrapped session key and as the input to CryptoAPI key derivation.
                byte[] sessionKeySource = new byte[64];
                using (System.Security.Cryptography.RNGCryptoServiceProvider randomSource = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    randomSource.GetBytes(sessionKeySource);
                }
                System.Text.StringBuilder sessionKeyBuilder = new System.Text.StringBuilder(sessionKeySource.Length * 2);
                foreach (byte keyByte in sessionKeySource)
                {
                    sessionKeyBuilder.Append(keyByte.ToString("x2"));
                }
                string sessionKey = sessionKeyBuilder.ToString();
                ShowLog(StringTable.StringTable.GetString2(83562));
                string encryptedKey = "";
                // Truncates to 16 bits before the comparisons: 65535 becomes -1 and 65536 becomes
                // 0, so those values select the -1 and 0 branches.
                encryptMode = (short)encryptMode;
                // -1 wraps the key with the certificate text in certFile; a missing file yields ""
                // and the empty check below fails.
                if (encryptMode == -1)
                {
                    ShowLog(StringTable.StringTable.GetString2(84152));
                    encryptedKey = GetEncryptSK(sessionKey, certFile);
                }
                else if (encryptMode == 0)
                {
                    // Returns straight away; the session key generated above is unused in this
                    // mode.
                    return CreateLastTBFileNoEnCryt(sourceFile, targetFile, certFile, signMode, headerFirst, headerSecond, ownerCode, ownerName, clientInfo, extraKey, extraValue);
                }
                else if (encryptMode == 1)
                {
                    ShowLog(StringTable.StringTable.GetString2(87262));
                    // Mode 1 wraps with the component certificate and proves the wrap by
                    // unwrapping and comparing with the original key.
                    encryptedKey = GetEncryptSK(sessionKey, "");
                    ShowLog(StringTable.StringTable.GetString2(84324));
                    if (GetDecryptSK(encryptedKey) != sessionKey)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                else if (encryptMode == 2)
                {
                    ShowLog(StringTable.StringTable.GetString2(84428));
                    // Mode 2 wraps twice: first with certFile, then that result with the component
                    // certificate; the check unwraps only the outer layer and compares it with the
                    // first layer.
                    string firstEncryptedKey = encryptedKey = GetEncryptSK(sessionKey, certFile);
                    encryptedKey = GetEncryptSK(encryptedKey, null);
                    if (string.IsNullOrEmpty(firstEncryptedKey) || GetDecryptSK(encryptedKey) != firstEncryptedKey)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                // Any mode other than -1, 0, 1 or 2 leaves encryptedKey empty, so it fails here.
                if (string.IsNullOrEmpty(encryptedKey))
                {
                    ShowLog(StringTable.StringTable.GetString2(89994));
                    return StringTable.StringTable.GetString2(69826);
                }
                message = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(message);
                message = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(message);
                // An existing target that cannot be deleted aborts with the failure value before
                // any stream is opened.
                if (File.Exists(targetFile))
                {
                    ShowLog(StringTable.StringTable.GetString2(84760));
                    try
                    {
                        File.Delete(targetFile);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84786));
                        ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message);
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                string tempFile = targetFile + StringTable.StringTable.GetString2(84834);
                FileStream targetStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
                FileStream tempStream = File.Open(tempFile, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85078), headerFirst);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85108), headerSecond);
                ShowLog(StringTable.StringTable.GetString2(774724));
                // The unique id is required; an empty result closes both streams and fails,
                // leaving the partly written files on disk.
                message = GetCertUniqueId();
                if (message == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(88884));
                    targetStream.Close();
                    tempStream.Close();
                    return StringTable.StringTable.GetString2(69826);
                }
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(774746), message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85168), GetCertSN());
                message = string.Format(StringTable.StringTable.GetString2(85200));
                ShowLog(message);
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85254));
                IntPtr cspHandle = IntPtr.Zero;
                ShowLog(StringTable.StringTable.GetString2(85284));
                // Tries the provider with four flag values in turn and stops at the first success;
                // if all fail a fifth call uses a different provider type and its result is not
                // checked, so a zero handle can reach the hash calls.
                if (!CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, 0u) &&
                    !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) &&
                    !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) &&
                    !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref cspHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                ShowLog(StringTable.StringTable.GetString2(85308));
                IntPtr hashHandle = IntPtr.Zero;
                IntPtr keyHandle = IntPtr.Zero;
                // Hash, derive and destroy must run in this order: the key is derived from the
                // hash state, and the hash handle is no longer needed afterwards.
                CryptCreateHash(cspHandle, HashAlgorithmId, 0u, 0u, ref hashHandle);
                // sessionKey is 128 characters, exactly the array length, so every byte is filled
                // with the code of one hex character and all 128 are hashed.
                byte[] keyBytes = new byte[128];
                for (int index = 0; index < sessionKey.Length; index++)
                {
                    keyBytes[index] = (byte)sessionKey[index];
                }
                CryptHashData(hashHandle, keyBytes, (uint)keyBytes.Length, 0u);
                CryptDeriveKey(cspHandle, KeyAlgorithmId, hashHandle, 0u, ref keyHandle);
                CryptDestroyHash(hashHandle);
                // A zero key handle releases the context, closes and deletes both files and fails.
                if (keyHandle == IntPtr.Zero)
                {
                    if (cspHandle != IntPtr.Zero)
                    {
                        CryptReleaseContext(cspHandle, 0u);
                    }
                    targetStream.Close();
                    tempStream.Close();
                    File.Delete(targetFile);
                    File.Delete(tempFile);
                    ShowLog(StringTable.StringTable.GetString2(84798));
                    return StringTable.StringTable.GetString2(69826);
                }
                // The buffer is 9 bytes longer than each 768-byte read so CryptEncrypt can
                // lengthen the final chunk in place; count is updated by reference to the
                // encrypted length.
                int bufferSize = 777;
                byte[] readBuffer = new byte[bufferSize];
                byte[] encodedBuffer = new byte[1200];
                int count = 0;
                int totalRead = 0;
                long fileLength = new FileInfo(sourceFile).Length;
                FileStream sourceStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // Read may return fewer than 768 bytes before the end; the loop tracks
                    // totalRead against the length taken before opening the file.
                    count = sourceStream.Read(readBuffer, 0, 768);
                    if (count == 0)
                    {
                        break;
                    }
                    totalRead += count;
                    // Only the chunk that brings totalRead up to the file length is encrypted with
                    // the final flag set; an empty file exits on the first read without such a
                    // call.
                    if (totalRead < fileLength)
                    {
                        CryptEncrypt(keyHandle, IntPtr.Zero, false, 0, readBuffer, ref count, bufferSize);
                    }
                    else
                    {
                        CryptEncrypt(keyHandle, IntPtr.Zero, true, 0, readBuffer, ref count, bufferSize);
                    }
                    // A final chunk of up to 777 bytes encodes to at most 1036 base64 characters,
                    // within the 1200-byte buffer.
                    count = ComFunction.Base64Enc(readBuffer, encodedBuffer, count);
                    targetStream.Write(encodedBuffer, 0, count);
                    tempStream.Write(encodedBuffer, 0, count);
                } while (totalRead < fileLength);
                sourceStream.Close();
                tempStream.Close();
                // Key and context are released once the content is encrypted; later steps need no
                // CryptoAPI handles.
                if (keyHandle != IntPtr.Zero)
                {
                    CryptDestroyKey(keyHandle);
                }
                if (cspHandle != IntPtr.Zero)
                {
                    CryptReleaseContext(cspHandle, 0u);
                }
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85412));
                message = string.Format(StringTable.StringTable.GetString2(85492));
                ShowLog(message);
                string fileSignature = SignFileWithSha1(sourceFile, signMode);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85630), fileSignature);
                // Adds a hash of the signature, a section CreateLastTBFileNoEnCryt does not write.
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85672), ComFunction.HashString(fileSignature));
                string certContent = ComFunction.GetCertContent(certFile);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85724), certContent);
                string encryptCert = GetCertEncrypt();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85766), encryptCert);
                string signCert = GetCertConext();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85808), signCert);
                // The wrapped session key and its hash are written so a reader can recover the key
                // used for the content.
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85836), encryptedKey);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85870), ComFunction.HashString(encryptedKey));
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85914), ownerCode);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85938), ownerName);
                string unitName = GetCertUnitName();
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85966), unitName);
                string timeStamp = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86028), timeStamp);
                if (!signMode.Equals((short)97))
                {
                    message = GetCurrentMachineKey();
                }
                else
                {
                    message = StringTable.StringTable.GetString2(774774);
                }
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86052), message);
                message = timeStamp + message;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86076), message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86108), clientInfo);
                message = timeStamp + clientInfo;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86126), message);
                string fileHash = ComFunction.HashFile(tempFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(tempFile);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86230), fileHash);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
                string checkText = fileHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + ownerCode + StringTable.StringTable.GetString2(68794) + ownerName + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
                string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkText);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86338), checkValue);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86356), extraKey);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86376), extraValue);
                message = timeStamp + extraKey + extraValue;
                message = ComFunction.HashString(message);
                WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86402), message);
                WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(86436));
                targetStream.Flush();
                targetStream.Close();
                ShowLog(StringTable.StringTable.GetString2(86458));
                message = string.Format(StringTable.StringTable.GetString2(86538));
                ShowLog(message);
                try
                {
                    // Runs after the target is complete: if a table-named file exists in the
                    // startup directory its text must equal the encryption certificate exactly,
                    // otherwise the target stays written and the failure value is returned.
                    string checkCertFile = System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(83610);
                    ShowLog(StringTable.StringTable.GetString2(86568) + checkCertFile);
                    if (File.Exists(checkCertFile))
                    {
                        ShowLog(StringTable.StringTable.GetString2(86582));
                        string checkCertContent = File.ReadAllText(checkCertFile);
                        if (encryptCert != checkCertContent)
                        {
                            ShowLog(StringTable.StringTable.GetString2(86608));
                            return StringTable.StringTable.GetString2(69826);
                        }
                    }
                    else
                    {
                        // A missing comparison file is only logged and does not stop the method.
                        ShowLog(StringTable.StringTable.GetString2(86722));
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(86750));
                    ShowLog(StringTable.StringTable.GetString2(86760) + ex.Message);
                    return StringTable.StringTable.GetString2(69826);
                }
                ShowLog(StringTable.StringTable.GetString2(90198));
                string signCertText = signCert;
                string encryptCertText = encryptCert;
                string encryptSubject = "";
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(90638) + signCertText);
                    // Both certificate texts are turned into bytes with the system default
                    // encoding and parsed as X.509; a parse error is caught and returns the
                    // failure value.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 signX509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(signCertText));
                    string signSubject = signX509.Subject;
                    System.Security.Cryptography.X509Certificates.X509Certificate2 encryptX509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(encryptCertText));
                    encryptSubject = encryptX509.Subject;
                    // Subjects are compared as plain strings, so the signing and encryption
                    // certificates must name the same subject.
                    if (signSubject != encryptSubject)
                    {
                        ShowLog(StringTable.StringTable.GetString2(90678));
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                catch (Exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(90758));
                    return StringTable.StringTable.GetString2(69826);
                }
                ShowLog(StringTable.StringTable.GetString2(86890));
                string decryptedFile = targetFile + StringTable.StringTable.GetString2(86910);
                // Decrypts the file just written with the in-memory session key and verifies the
                // result against the signing certificate and signature; only FileVerify's success
                // value returns success.
                if (DecryptFile(targetFile, decryptedFile, sessionKey, null))
                {
                    ShowLog(StringTable.StringTable.GetString2(86922));
                    if (FileVerify(decryptedFile, signCert, fileSignature, signMode, null, 0, 1) == StringTable.StringTable.GetString2(11324))
                    {
                        System.IO.File.Delete(decryptedFile);
                        ShowLog(StringTable.StringTable.GetString2(86952));
                        message = string.Format(StringTable.StringTable.GetString2(86964));
                        ShowLog(message);
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                // On either round-trip failure the decrypted copy is deleted and the method falls
                // through to the failure value.
                System.IO.File.Delete(decryptedFile);
                ShowLog(StringTable.StringTable.GetString2(84798));
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex.ToString());
            }
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Builds an identifier from the shared certificate handle based on its type text, using
        /// the same type read as CertInit; returns "" when the type matches neither recognised
        /// pair. Exceptions are not caught here.
        /// </summary>
        public string GetCertUniqueId()
        {
            ShowLog(StringTable.StringTable.GetString2(774786));
            string result = "";
            object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { StringTable.StringTable.GetString2(427672), 7 });
            // Unlike CertInit, no check calls are made between steps, so a component error shows
            // only as an exception or an unexpected value.
            object typeValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(773934), 0 });
            object typeText = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1] { typeValue });
            // First pair: the identifier is two named fields joined with no separator.
            if (typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016)))
            {
                object firstPart = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(427746), 0 });
                object secondPart = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(69938), 0 });
                result = firstPart.ToString() + secondPart.ToString();
            }
            // Second pair: a named field is preferred, falling back to info code 3, the serial
            // text GetCertSN returns.
            if (typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774212)))
            {
                object serialNumber = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2] { certHandle, 3 });
                object extensionValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4] { certHandle, 2, StringTable.StringTable.GetString2(70896), 0 });
                // The field value is checked for null and empty before use; a null serial result
                // in the fallback would throw at ToString.
                if (extensionValue != null && extensionValue.ToString() != "")
                {
                    string extensionText = extensionValue.ToString();
                    // Drops the first two characters: "ab1234" gives "1234"; a one-character value
                    // makes Substring throw.
                    result = extensionText.Substring(2, extensionText.Length - 2);
                }
                else
                {
                    result = serialNumber.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new empty builder on each call; the two methods below do the same.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            return new System.Text.StringBuilder();
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder();
        }

        /// <summary>
        /// pin is not inspected; the result is 2 for any input.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        /// <summary>
        /// Fixed value, independent of the certificate or component.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call from three StringTable key and value pairs; the
        /// initializer uses Add, so equal keys would throw ArgumentException.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(774830) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(777986) }
            };
        }

        /// <summary>
        /// Only progIds is set here; comObject stays null until CAInit.
        /// </summary>
        public ComCertificateClient()
        {
            progIds = new string[] { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(587574) };
        }
    }
}
