/*
 * Adapts a set of COM certificate components to the NorvoBex.CommonCA contract: it signs,
 * verifies, encrypts and decrypts data, reads certificate fields, checks a PIN, reads a key number
 * and builds client-side HTML. CAInit must run first, because it creates the four late-bound COM
 * objects that almost every other method calls through reflection. Each certificate read follows
 * the same sequence on the shared sign object: set Index, call CertProperty with a numeric code,
 * then read the result property. These property settings stay on the shared objects between calls,
 * so one method's settings can affect a later method that does not reset them. Failures are mostly
 * logged and turned into an empty string or a numeric status code instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using CaContracts;
using NorvoBex;

namespace CertificateBridge6
{
    /// <summary>
    /// The fields below are the only per-instance state. Callers must call the methods in order:
    /// CAInit first, then the other operations, with CAClose last.
    /// </summary>
    internal class CertificateComBridge3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filled by the constructor with two entries from the string table and handed out by
        /// GetProgID.
        /// </summary>
        private string[] m_progID;
        /// <summary>
        /// Sign object, created by CAInit. It serves the certificate-property reads (Index,
        /// CertProperty, result) and its TrustedMode is set by CertInit and GetCertEncrypt.
        /// </summary>
        private object m_SignAX;
        /// <summary>
        /// Object used only by SignData to produce the P7Sign output.
        /// </summary>
        private object m_SsvrAX;
        /// <summary>
        /// Verify object, used by DataVerify and DataVerifyOnServer. DataVerifyOnServer recreates
        /// it if it is null.
        /// </summary>
        private object m_VerifyAX;
        /// <summary>
        /// Holds cmsInfo and cmsData between calls. Encrypt and Decrypt read their input from
        /// cmsData and write their output back to it.
        /// </summary>
        private object m_EncryptAX;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed value that identifies this bridge to the CommonCA caller.
            return 49;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's array itself, not a copy, so a caller that changes an element
            // changes it for every later caller.
            return this.m_progID;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // Creates the four COM objects one after another from their CLSIDs. If one fails,
                // the objects created before it stay assigned, the error is logged and the method
                // returns 0. It returns 1 only when all four exist.
                Type type = Type.GetTypeFromCLSID(new Guid("BA33F4D4-A442-476E-8CDD-20F1ED25EE3E"));
                this.m_SignAX = Activator.CreateInstance(type);
                type = Type.GetTypeFromCLSID(new Guid("C58BB20D-0EC1-47F1-9C82-FB5E542125F2"));
                this.m_SsvrAX = Activator.CreateInstance(type);
                type = Type.GetTypeFromCLSID(new Guid("1A668511-8AEF-4ADE-A8CD-7747E22CF283"));
                this.m_VerifyAX = Activator.CreateInstance(type);
                type = Type.GetTypeFromCLSID(new Guid("19F581B5-C86C-404D-9409-BD1770D5D638"));
                this.m_EncryptAX = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::CAInit initError:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Releases the references only. After this, every method except DataVerifyOnServer
            // fails with a null reference and falls into its catch path. In the file branch of
            // GetEncryptSK the first call is outside the try, so that failure reaches the caller.
            this.m_SignAX = null;
            this.m_SsvrAX = null;
            this.m_VerifyAX = null;
            this.m_EncryptAX = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // All three parameters are ignored. The only effect is setting TrustedMode to 0 on
                // the sign object. Returns 1 on success and 0 after logging an error.
                this.m_SignAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    0
                });
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::CertInit initError" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Sets Index to 1 before the property call, because CertProperty reads from
                // whichever Index was set last. GetCertEncrypt leaves Index at 0.
                this.m_SignAX.GetType().InvokeMember("Index", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    1
                });
                this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    7
                });
                // If result is null, ToString throws, and the catch turns this into an empty
                // string.
                return this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertSN error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                this.m_SignAX.GetType().InvokeMember("Index", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    1
                });
                this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    1
                });
                object certSubject = this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]);
                // The subject text is parsed in three ways, tried in order. A separator found at
                // position 0 does not count, because the test is > 0.
                if (certSubject.ToString().LastIndexOf("|||") > 0)
                {
                    // Takes the text between the last "CN=" and the last "|||". Example:
                    // "O=Org,CN=Acme|||tail" gives start 6+3=9 and length 13-6-3=4, which is
                    // "Acme".
                    return certSubject.ToString().Substring(certSubject.ToString().LastIndexOf("CN=") + 3, certSubject.ToString().LastIndexOf("|||") - certSubject.ToString().LastIndexOf("CN=") - 3);
                }
                // Reached only when no "|||" exists, because "|||" also contains "||" and the
                // first branch wins. The same CN= slice is then cut at the last "||".
                if (certSubject.ToString().LastIndexOf("||") > 0)
                {
                    return certSubject.ToString().Substring(certSubject.ToString().LastIndexOf("CN=") + 3, certSubject.ToString().LastIndexOf("||") - certSubject.ToString().LastIndexOf("CN=") - 3);
                }
                // Fallback: returns the third '@'-separated field. With fewer than three fields
                // the index throws, the error is logged, and the method returns an empty string.
                return certSubject.ToString().Split(new char[]
                {
                    '@'
                })[2];
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertUnitName error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Index is not set here, so the property is read for whatever Index the last
                // caller left on the sign object.
                this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    5
                });
                object validity = this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]);
                // Keeps the text before the first space. If there is no space, IndexOf gives -1,
                // Substring throws, and the catch returns an empty string.
                return validity.ToString().Substring(0, validity.ToString().IndexOf(" "));
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertValidDate error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            // Uses the return value of CertProperty as a status, with 0 meaning success. Any other
            // status skips the parse and falls through to the empty string at the end.
            string result = "";
            try
            {
                if (Convert.ToInt32(this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    1
                })) == 0)
                {
                    result = this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]).ToString();
                    // A null or empty d returns the whole result. A d that is not found in the
                    // text also returns the whole result unchanged.
                    if (!string.IsNullOrEmpty(d))
                    {
                        int position = result.IndexOf(d);
                        if (position >= 0)
                        {
                            // Example: result "C=X, CN=Name, E=a" with d "CN=" becomes "Name,
                            // E=a", the comma is found at 4 and 4 > 1, so the final value is
                            // "Name".
                            result = result.Substring(position + d.Length);
                            position = result.IndexOf(",");
                            // A comma at position 0 or 1 is not cut, so the text after d is
                            // returned in full.
                            if (position > 1)
                            {
                                result = result.Substring(0, position);
                            }
                        }
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertDN error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Same sequence as GetCertSN with code 8 and Index 1. GetCertEncrypt uses the same
                // code with Index 0 and TrustedMode 1.
                this.m_SignAX.GetType().InvokeMember("Index", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    1
                });
                this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    8
                });
                return this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertConext error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                // The short parameter e is ignored. A fixed second argument of 1 is passed to
                // SignP7, and a non-zero status yields an empty string.
                this.m_SsvrAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_SsvrAX, new object[]
                {
                    0
                });
                if (Convert.ToInt32(this.m_SsvrAX.GetType().InvokeMember("SignP7", BindingFlags.InvokeMethod, null, this.m_SsvrAX, new object[]
                {
                    d,
                    1
                })) == 0)
                {
                    return this.m_SsvrAX.GetType().InvokeMember("P7Sign", BindingFlags.GetProperty, null, this.m_SsvrAX, new object[0]).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // The log includes the full input data.
                this.ShowLog("BJCA::SignData error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + "\r\nINDATA=" + d);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short s)
        {
            try
            {
                // Passes d, e and i with a fixed 1. The four parameters o, p, t and s are not
                // used. A COM status of 0 becomes "1", and anything else, including an exception,
                // becomes "0".
                if (Convert.ToInt32(this.m_VerifyAX.GetType().InvokeMember("VerifyDigestSignature", BindingFlags.InvokeMethod, null, this.m_VerifyAX, new object[]
                {
                    d,
                    e,
                    i,
                    1
                })) == 0)
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::DataVerify error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + "\r\nINDATA=" + d + "\r\nSV=" + e + "\r\nEncCert=" + i);
                return "0";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                // Recreates the verify object on demand, so this method still works after CAClose
                // or a failed CAInit.
                if (this.m_VerifyAX == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("1A668511-8AEF-4ADE-A8CD-7747E22CF283"));
                    this.m_VerifyAX = Activator.CreateInstance(type);
                }
                this.m_VerifyAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_VerifyAX, new object[]
                {
                    0
                });
                object verifyResult = this.m_VerifyAX.GetType().InvokeMember("VerifyDigestSignature", BindingFlags.InvokeMethod, null, this.m_VerifyAX, new object[]
                {
                    d,
                    e,
                    i,
                    1
                });
                // Uses the opposite convention to DataVerify: a result that prints as "0" returns
                // "0". A null result, any other value or an exception returns "1".
                if (verifyResult != null && verifyResult.ToString() == "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                // Logs through base.WriteLog at error level instead of ShowLog, and does not
                // include the input values.
                base.WriteLog(CABase.LogLevel.Error, "BJCA::DataVerify error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "1";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Sets TrustedMode to 1 and Index to 0 on the shared sign object and leaves them
                // set. Later reads that do not reset Index, such as GetCertValidDate and
                // GetCertDN, then read from Index 0.
                this.m_SignAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    1
                });
                this.m_SignAX.GetType().InvokeMember("Index", BindingFlags.SetProperty, null, this.m_SignAX, new object[]
                {
                    0
                });
                this.m_SignAX.GetType().InvokeMember("CertProperty", BindingFlags.InvokeMethod, null, this.m_SignAX, new object[]
                {
                    8
                });
                return this.m_SignAX.GetType().InvokeMember("result", BindingFlags.GetProperty, null, this.m_SignAX, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetCertEncrypt error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            // e is treated as a file path. If the file exists, its certificate text is loaded into
            // cmsInfo before encrypting. If it does not, the method encrypts with whatever cmsInfo
            // the encrypt object already holds.
            if (File.Exists(e))
            {
                this.ShowLog("Oriedrect init Error");
                this.m_EncryptAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                {
                    0
                });
                // Strips the PEM BEGIN/END lines and all CR and LF characters, leaving one
                // unbroken base64 body. This code is outside the try, so a read error reaches the
                // caller.
                string certText = File.ReadAllText(e).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    this.m_EncryptAX.GetType().InvokeMember("cmsInfo", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                    {
                        certText
                    });
                    this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                    {
                        d
                    });
                    if (Convert.ToInt32(this.m_EncryptAX.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, this.m_EncryptAX, new object[0])) == 0)
                    {
                        object encryptedData = this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.GetProperty, null, this.m_EncryptAX, new object[0]).ToString();
                        // cmsInfo is cleared only after a successful Encrypt. After a failure it
                        // keeps the loaded certificate text for the next call.
                        this.m_EncryptAX.GetType().InvokeMember("cmsInfo", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                        {
                            ""
                        });
                        return encryptedData.ToString();
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    this.ShowLog("BJCA::GetEncryptSK error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                    return "";
                }
            }
            // The log line is written whenever this branch runs, and encryption is still
            // attempted.
            this.ShowLog("BJCA::GetEncryptSK error: encCert not exists=");
            try
            {
                this.m_EncryptAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                {
                    0
                });
                this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                {
                    d
                });
                // The status is converted to a 64-bit integer here, but it is still compared with
                // zero as in the file branch. On success the output is read back from cmsData.
                if (Convert.ToInt64(this.m_EncryptAX.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, this.m_EncryptAX, new object[0])) == 0L)
                {
                    return this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.GetProperty, null, this.m_EncryptAX, new object[0]).ToString().ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetEncryptSK error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                // Uses the same object as GetEncryptSK. The ciphertext goes in through cmsData,
                // and a zero status means cmsData now holds the plaintext. Any other status
                // returns an empty string.
                this.m_EncryptAX.GetType().InvokeMember("TrustedMode", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                {
                    0
                });
                this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.SetProperty, null, this.m_EncryptAX, new object[]
                {
                    d
                });
                if (Convert.ToInt64(this.m_EncryptAX.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, this.m_EncryptAX, new object[0])) == 0L)
                {
                    return this.m_EncryptAX.GetType().InvokeMember("cmsData", BindingFlags.GetProperty, null, this.m_EncryptAX, new object[0]).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetDecryptSK error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // Both branches begin with the same object tag and end with the same six string-table
            // entries. They differ only in the lines in between, chosen by UseCustomLayOut.
            if (this.UseCustomLayOut)
            {
                script.AppendLine("<object id=\"axWebControl\" classid=\"clsid:1DB93C09-DAB1-455C-A18A-E762F0AEC3C8\" codebase=\"ep_driver.cab#version=8,10,50,86\" width=\"0\" height=\"0\">");
                script.AppendLine(StringTable.StringTable.GetString2(129958));
                script.AppendLine(StringTable.StringTable.GetString2(130352));
                script.AppendLine(StringTable.StringTable.GetString2(131374));
                script.AppendLine(StringTable.StringTable.GetString2(131750));
                script.AppendLine(StringTable.StringTable.GetString2(160936));
                script.AppendLine(StringTable.StringTable.GetString2(132466));
                script.AppendLine(StringTable.StringTable.GetString2(161800));
                script.AppendLine(StringTable.StringTable.GetString2(133440));
                script.AppendLine(StringTable.StringTable.GetString2(133850));
                script.AppendLine(StringTable.StringTable.GetString2(134258));
                script.AppendLine(StringTable.StringTable.GetString2(135558));
                script.AppendLine(StringTable.StringTable.GetString2(136122));
                script.AppendLine(StringTable.StringTable.GetString2(136730));
                script.AppendLine(StringTable.StringTable.GetString2(293800));
                script.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            else
            {
                script.AppendLine("<object id=\"axWebControl\" classid=\"clsid:1DB93C09-DAB1-455C-A18A-E762F0AEC3C8\" codebase=\"ep_driver.cab#version=8,10,50,86\" width=\"0\" height=\"0\">");
                script.AppendLine(StringTable.StringTable.GetString2(294080));
                script.AppendLine(StringTable.StringTable.GetString2(294552));
                script.AppendLine(StringTable.StringTable.GetString2(295824));
                script.AppendLine(StringTable.StringTable.GetString2(296292));
                script.AppendLine(StringTable.StringTable.GetString2(296826));
                script.AppendLine(StringTable.StringTable.GetString2(297180));
                script.AppendLine(StringTable.StringTable.GetString2(297682));
                script.AppendLine(StringTable.StringTable.GetString2(298006));
                script.AppendLine(StringTable.StringTable.GetString2(298494));
                // From here down the entries match the custom-layout branch in the same order.
                script.AppendLine(StringTable.StringTable.GetString2(134258));
                script.AppendLine(StringTable.StringTable.GetString2(135558));
                script.AppendLine(StringTable.StringTable.GetString2(136122));
                script.AppendLine(StringTable.StringTable.GetString2(136730));
                script.AppendLine(StringTable.StringTable.GetString2(293800));
                script.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            return script;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Builds six fixed lines from the string table, with no branching and no state.
            html.AppendLine(StringTable.StringTable.GetString2(142194));
            html.AppendLine(StringTable.StringTable.GetString2(142406));
            html.AppendLine(StringTable.StringTable.GetString2(142622));
            html.AppendLine(StringTable.StringTable.GetString2(142844));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(104472));
            return html;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // This bridge supplies no JS-for-JS content and returns an empty builder.
            return new StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No control name is supplied for this bridge.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Constant type code returned as a string.
            return "0";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            try
            {
                // The ActiveX control has to be added to a Form between BeginInit and EndInit
                // before its methods can be called. The Form is never shown.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                ((ISupportInitialize)axDocEdit).BeginInit();
                form.Controls.Add(axDocEdit);
                ((ISupportInitialize)axDocEdit).EndInit();
                // A fixed first argument of 13 is passed with the PIN. The method returns 1 only
                // when the control returns exactly 1, and 0 for any other value.
                if (axDocEdit.CheckUserPin(13, d, "") != 1)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::CheckUserPin Error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                // 2 means the check could not run, which is separate from a wrong PIN (0).
                return 2;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;
            string result;
            try
            {
                // Hosts the portal control the same way as CheckUserPin, turns off its internal
                // messages and then reads the key number.
                axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((ISupportInitialize)axiSignaturePortal).BeginInit();
                Form form = new Form();
                form.Controls.Add(axiSignaturePortal);
                ((ISupportInitialize)axiSignaturePortal).EndInit();
                axiSignaturePortal.WebShowInternalMsg(false);
                result = axiSignaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                this.ShowLog("BJCA::GetDeviceNum Error:" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                // Unlike most methods here, the error is logged and then rethrown to the caller
                // rather than turned into a default value.
                throw ex;
            }
            finally
            {
                if (axiSignaturePortal != null)
                {
                    // Runs on both success and failure, so the control is disposed before the
                    // result is returned or the exception leaves the method.
                    axiSignaturePortal.Dispose();
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed certificate-type value returned to the caller.
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateComBridge3()
        {
            // The two program IDs come from the string table, and GetProgID returns this array.
            this.m_progID = new string[]
            {
                StringTable.StringTable.GetString2(209538),
                StringTable.StringTable.GetString2(299186)
            };
        }
    }
}
