/*
 * Wraps a COM component, created from a class ID and driven entirely by late-bound reflection
 * calls, to implement the CommonCA contract. The contract covers key discovery, certificate field
 * lookup, signing, verification, and piecewise encryption and decryption. CAInit must run before
 * any member that touches caObject. CertInit then finds a key identifier and caches a certificate,
 * and HasSignCert refills that cache on demand. Signing and decryption first pass through
 * EnsureLogin, which may show a PIN dialog. Other members return fixed values, script or markup
 * built from the string table, or a serial number read through an ActiveX control hosted in a
 * temporary form.
 */
using AxOCXTOCHENLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using CaCertClient;
using NorvoBex;

namespace CaCertClient
{
    internal class CaCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Key identifier returned by the component's enumeration call in CertInit. It is passed to
        /// the certificate, login, sign, verify, encrypt and decrypt calls, and stays empty until
        /// CertInit succeeds.
        /// </summary>
        private string keyId;

        /// <summary>
        /// Late-bound COM instance created in CAInit and cleared in CAClose. While it is null,
        /// members that invoke on it throw NullReferenceException, which most of them catch, log
        /// and turn into an empty or zero result.
        /// </summary>
        private object caObject;

        /// <summary>
        /// Certificate text cached by CertInit or refilled by HasSignCert. GetCertConext returns it
        /// as is, and the field-lookup calls receive it as their first argument.
        /// </summary>
        private string signCert;

        /// <summary>
        /// Filled with two string-table entries in the constructor. GetProgID returns this same
        /// array reference, so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Returns a fixed provider code; nothing about it depends on the component.
            return 210;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            // The flag argument is ignored. The method returns 1 once the instance exists, and 0
            // after logging any exception from parsing the GUID text or creating the instance.
            int result;
            try
            {
                // A malformed GUID string throws FormatException here. That exception, like a
                // failure in CreateInstance, lands in the catch below.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.tBpGVyvFAV(10946)));
                caObject = Activator.CreateInstance(typeFromCLSID);
                result = 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11022) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped. Every later member that uses caObject fails until
            // CAInit runs again.
            caObject = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certName, string pin)
        {
            // The flag, certName and pin arguments are ignored. A null return from the enumeration
            // call makes ToString throw, which is logged and yields 0.
            try
            {
                keyId = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11078), BindingFlags.InvokeMethod, null, caObject, null).ToString();
                // An empty key identifier means no key was found. The method returns 0 and leaves
                // signCert unchanged.
                if (string.IsNullOrEmpty(keyId))
                {
                    return 0;
                }

                // Fetches the certificate with selector 1; GetCertEncrypt calls the same member
                // with 0. The method returns 1 even if the fetched text is empty, because
                // HasSignCert retries later.
                signCert = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11102), BindingFlags.InvokeMethod, null, caObject, new object[2] { keyId, 1 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11128) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasSignCert(string cert)
        {
            // A non-empty argument is accepted without asking the component. An empty one triggers
            // a re-query with keyId and selector 1, and a non-empty answer is cached in signCert.
            // Exceptions propagate to the calling member's catch.
            if (string.IsNullOrEmpty(cert))
            {
                cert = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11102), BindingFlags.InvokeMethod, null, caObject, new object[2] { keyId, 1 }).ToString();
                if (!string.IsNullOrEmpty(cert))
                {
                    signCert = cert;
                    return true;
                }

                return false;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The four getters differ only in the selector passed to the same lookup member: 2
                // here, then 49, 6 and 33. Each returns an empty string when no certificate is
                // available or the call throws.
                if (HasSignCert(signCert))
                {
                    string serialNumber = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11158), BindingFlags.InvokeMethod, null, caObject, new object[2] { signCert, 2 }).ToString();
                    return serialNumber;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11190) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    // Same lookup as GetCertSN with selector 49.
                    string unitName = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11158), BindingFlags.InvokeMethod, null, caObject, new object[2] { signCert, 49 }).ToString();
                    return unitName;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11224) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    // Same lookup with selector 6. The component's text is returned unparsed.
                    string validDate = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11158), BindingFlags.InvokeMethod, null, caObject, new object[2] { signCert, 6 }).ToString();
                    return validDate;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11260) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnType)
        {
            try
            {
                // The dnType argument is ignored, so every call uses selector 33 and returns the
                // same text.
                if (HasSignCert(signCert))
                {
                    string certDN = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11158), BindingFlags.InvokeMethod, null, caObject, new object[2] { signCert, 33 }).ToString();
                    return certDN;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11298) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached certificate text itself. The catch can only see exceptions
                // from HasSignCert's refill call.
                if (HasSignCert(signCert))
                {
                    return signCert;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11336) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signType)
        {
            try
            {
                // The signType argument is ignored. The data is signed only after EnsureLogin
                // succeeds; a refused login yields an empty string with no log entry.
                if (EnsureLogin())
                {
                    string signature = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11376), BindingFlags.InvokeMethod, null, caObject, new object[2] { keyId, data }).ToString();
                    return signature;
                }

                return "";
            }
            catch (Exception ex)
            {
                // The log entry also carries the input data after the stack trace.
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11394) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace + ResourceStrings.StringTable.tBpGVyvFAV(11418) + data);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EnsureLogin()
        {
            // Asks the component whether keyId is already logged in. Convert.ToBoolean maps a null
            // result to false, and a true result skips the PIN prompt entirely.
            if (Convert.ToBoolean(caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11432), BindingFlags.InvokeMethod, null, caObject, new object[1] { keyId })))
            {
                return true;
            }

            // The dialog result is not checked. Whatever passText holds once the modal dialog
            // closes is sent as the PIN.
            NorvoBex.frmPassWord pinForm = new NorvoBex.frmPassWord();
            pinForm.ShowDialog();
            string pin = pinForm.passText;
            string loginResult = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11464), BindingFlags.InvokeMethod, null, caObject, new object[2] { keyId, pin }).ToString();
            // Success means the login reply equals entry 4504, the same comparison DataVerify and
            // CheckUserPin make. Otherwise a message box is shown and false is returned. This
            // method has no catch of its own, so exceptions reach the caller's.
            if (loginResult == ResourceStrings.StringTable.tBpGVyvFAV(4504))
            {
                return true;
            }

            MessageBox.Show(ResourceStrings.StringTable.tBpGVyvFAV(11500));
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signedData, short signType, string extra, short flag, short all)
        {
            try
            {
                // Only keyId, data and signedData reach the component; the cert, signType, extra,
                // flag and all arguments are ignored.
                string verifyResult = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11526), BindingFlags.InvokeMethod, null, caObject, new object[3] { keyId, data, signedData }).ToString();
                // The component's reply is translated, not passed through. A reply equal to entry
                // 4504 returns entry 4400, while any other reply and any exception return entry
                // 4504.
                if (verifyResult == ResourceStrings.StringTable.tBpGVyvFAV(4504))
                {
                    return ResourceStrings.StringTable.tBpGVyvFAV(4400);
                }

                return ResourceStrings.StringTable.tBpGVyvFAV(4504);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11556) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return ResourceStrings.StringTable.tBpGVyvFAV(4504);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signedData)
        {
            // Ignores its arguments and returns entry 4504. That is the same value DataVerify
            // gives for a non-matching or failed verification.
            return ResourceStrings.StringTable.tBpGVyvFAV(4504);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                // Uses the certificate fetch from CertInit with selector 0 instead of 1. The
                // result is not cached, and an empty keyId is passed through unchecked.
                string encryptCert = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11102), BindingFlags.InvokeMethod, null, caObject, new object[2] { keyId, 0 }).ToString();
                result = encryptCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11580) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certFile)
        {
            // A null data throws at the length check below, outside both try blocks, so that
            // exception reaches the caller unlogged.
            List<string> pieces = new List<string>();
            // Input longer than 200 characters is cut into 200-character pieces plus a remainder.
            // Example: 450 characters gives pieces of 200, 200 and 50. At exactly 400 characters
            // the loop takes two full pieces and no remainder piece is added.
            if (data.Length > 200)
            {
                string piece = "";
                int i;
                for (i = 0; i < data.Length / 200; i++)
                {
                    // The loop runs data.Length / 200 times using integer division. Each pass
                    // takes a full 200-character slice starting at i * 200.
                    piece = data.Substring(i * 200, 200);
                    pieces.Add(piece);
                }

                if (i * 200 < data.Length)
                {
                    piece = data.Substring(i * 200, data.Length - i * 200);
                    pieces.Add(piece);
                }
            }
            else
            {
                // Data of 200 characters or fewer, including an empty string, is sent as a single
                // piece.
                pieces.Add(data);
            }

            string encryptedText = "";
            // If certFile exists, each piece is encrypted against that file's certificate text
            // without using keyId. Otherwise each piece is encrypted through keyId with selector
            // 0. Neither path checks login first.
            if (System.IO.File.Exists(certFile))
            {
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(11620));
                // Every occurrence of four string-table entries is removed from the file text
                // before it is passed to the component.
                string certText = System.IO.File.ReadAllText(certFile).Replace(ResourceStrings.StringTable.tBpGVyvFAV(752), "").Replace(ResourceStrings.StringTable.tBpGVyvFAV(810), "");
                certText = certText.Replace(ResourceStrings.StringTable.tBpGVyvFAV(864), "");
                certText = certText.Replace(ResourceStrings.StringTable.tBpGVyvFAV(870), "");
                try
                {
                    foreach (string piece in pieces)
                    {
                        // Pieces are joined with entry 11694, the same entry GetDecryptSK splits
                        // on, which keeps piece boundaries across the round trip. The TrimEnd
                        // below removes only trailing '★' characters.
                        encryptedText = encryptedText + caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11650), BindingFlags.InvokeMethod, null, caObject, new object[2] { piece, certText }).ToString() + ResourceStrings.StringTable.tBpGVyvFAV(11694);
                    }
                    return encryptedText.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11700) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after the return value is computed, on both success and failure. It
                    // deletes a fixed file under the startup folder, not certFile.
                    System.IO.File.Delete(Application.StartupPath + ResourceStrings.StringTable.tBpGVyvFAV(11732));
                }
            }

            ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(11752));
            try
            {
                foreach (string piece in pieces)
                {
                    // One exception from any piece discards the pieces already encrypted and
                    // returns an empty string.
                    encryptedText = encryptedText + caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11782), BindingFlags.InvokeMethod, null, caObject, new object[3] { keyId, piece, 0 }).ToString() + ResourceStrings.StringTable.tBpGVyvFAV(11694);
                }

                return encryptedText.TrimEnd('★');
            }
            catch (Exception ex2)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11822) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex2.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedData)
        {
            string decryptedPiece = "";
            string decryptedText = "";
            string[] pieces = null;
            try
            {
                if (EnsureLogin())
                {
                    // StringSplitOptions.None keeps empty segments, so an empty input or a
                    // trailing separator still sends an empty piece to the decrypt member.
                    pieces = encryptedData.Split(new string[1] { ResourceStrings.StringTable.tBpGVyvFAV(11694) }, StringSplitOptions.None);
                    foreach (string piece in pieces)
                    {
                        decryptedPiece = caObject.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11854), BindingFlags.InvokeMethod, null, caObject, new object[3] { keyId, piece, 0 }).ToString();
                        // Decrypted pieces are concatenated with nothing between them, which
                        // matches the way GetEncryptSK cut the input. A failure on any piece
                        // returns an empty string for the whole call.
                        decryptedText += decryptedPiece;
                    }

                    return decryptedText;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.StringTable.tBpGVyvFAV(11894) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(11052) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            string generatedPath = "";
            // The setting named by entry 11922 is read from the application configuration. A
            // missing or empty value falls back to entry 11958, and the result is spliced into two
            // of the script lines.
            string clientSetting = ConfigurationManager.AppSettings[ResourceStrings.StringTable.tBpGVyvFAV(11922)];
            if (string.IsNullOrEmpty(clientSetting))
            {
                clientSetting = ResourceStrings.StringTable.tBpGVyvFAV(11958);
            }

            // Outside an ASP.NET request HttpContext.Current is null, so generatedPath stays empty
            // in the final line. Inside one, the path includes the current millisecond (0 to 999).
            if (HttpContext.Current != null)
            {
                generatedPath = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.tBpGVyvFAV(12524) + DateTime.Now.Millisecond + ResourceStrings.StringTable.tBpGVyvFAV(12564);
            }

            // Lines are emitted in this fixed order, and each AppendLine adds Environment.NewLine.
            StringBuilder js = new StringBuilder();
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(12624));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(12784));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(13256));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(13672));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(14086));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(14402));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(14716) + clientSetting + ResourceStrings.StringTable.tBpGVyvFAV(14852));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(15280));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(15672) + clientSetting + ResourceStrings.StringTable.tBpGVyvFAV(15842));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(16086));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(16500));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(16952));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(17312));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(18506));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(19288));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(19528));
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(19926) + generatedPath + ResourceStrings.StringTable.tBpGVyvFAV(20076));
            return js;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two fixed string-table lines, returned in a new builder on each call.
            StringBuilder html = new StringBuilder();
            html.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(20436));
            html.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(20648));
            return html;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always returns an empty string.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns a fixed string-table entry.
            return ResourceStrings.StringTable.tBpGVyvFAV(20854);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // HttpContext.Current is dereferenced without the null check EpClientJS makes. Outside
            // a request this throws NullReferenceException to the caller.
            string basePath = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.tBpGVyvFAV(20860);
            js.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(20866) + basePath + ResourceStrings.StringTable.tBpGVyvFAV(20942));
            return js;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // Builds a separate component instance instead of using caObject. The check
                // therefore works without CAInit and leaves keyId, signCert and caObject
                // untouched.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.tBpGVyvFAV(10946)));
                object caInstance = Activator.CreateInstance(typeFromCLSID);
                string foundKeyId = caInstance.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11078), BindingFlags.InvokeMethod, null, caInstance, null).ToString();
                if (string.IsNullOrEmpty(foundKeyId))
                {
                    return 0;
                }

                string loginResult = caInstance.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(11464), BindingFlags.InvokeMethod, null, caInstance, new object[2] { foundKeyId, pin }).ToString();
                // Returns 1 only when the login reply equals entry 4504. An empty key, a different
                // reply or any exception gives 0 without logging.
                if (loginResult.Equals(ResourceStrings.StringTable.tBpGVyvFAV(4504)))
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string license)
        {
            AxOcxToChen axOcxToChen = null;
            Form form = null;
            try
            {
                axOcxToChen = new AxOcxToChen();
                // The control is added to a new Form between BeginInit and EndInit, following the
                // usual AxHost hosting pattern, before its methods are called.
                axOcxToChen.BeginInit();
                form = new Form();
                form.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                // The license is registered before ReadSerial(4) is called on the control.
                axOcxToChen.XSAddAboutLicense(license);
                string text = axOcxToChen.ReadSerial(4);
                // A null or empty serial is normalized to an empty string.
                if (string.IsNullOrEmpty(text))
                {
                    return "";
                }

                return text;
            }
            catch (Exception ex)
            {
                // Exceptions are passed on to the caller rather than logged.
                throw ex;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    // The control is disposed whether or not the read succeeded.
                    axOcxToChen.Dispose();
                }

                form = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Returns a fixed type code.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call. Dictionary.Add throws ArgumentException on a
            // duplicate key, so the three key entries must differ.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(ResourceStrings.StringTable.tBpGVyvFAV(21008), ResourceStrings.StringTable.tBpGVyvFAV(21020));
            signInfo.Add(ResourceStrings.StringTable.tBpGVyvFAV(21032), ResourceStrings.StringTable.tBpGVyvFAV(21044));
            signInfo.Add(ResourceStrings.StringTable.tBpGVyvFAV(23024), ResourceStrings.StringTable.tBpGVyvFAV(23038));
            return signInfo;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsCheckOverdue()
        {
            // Fixed flag; nothing is computed.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed flag; nothing is computed.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertProvider()
        {
            // Starting from empty strings lets the IsNullOrEmpty checks behave before CertInit
            // runs. caObject remains null until CAInit.
            keyId = "";
            signCert = "";
            progIds = new string[2] { ResourceStrings.StringTable.tBpGVyvFAV(23234), ResourceStrings.StringTable.tBpGVyvFAV(23292) };
        }
    }
}
