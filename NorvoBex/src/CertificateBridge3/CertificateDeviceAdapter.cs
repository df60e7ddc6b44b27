/*
 * Adapts one certificate device, reached through a COM object created from a CLSID, to the
 * NorvoBex.CommonCA contract by late-bound InvokeMember calls whose member names come from
 * StringTable.StringTable.GetString2. CAInit stores that object in certControl, and GetDeviceNum
 * and CheckUserPin create a fresh one. Every device member then goes through that field, so with
 * certControl null the calls throw and the callers' catch blocks return their failure value.
 * OpenSession and LoginWithPin run the same device-open sequence, and LoginWithPin then asks for a
 * PIN and verifies it. The certificate, signing, verification and key members fetch a certificate
 * by a string-table name plus a numeric selector and pass it to further device calls, logging
 * failures through ShowLog; the EpClient members return fixed script and markup for the web page.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using CaContracts;


namespace CertificateBridge3
{
    internal class CertificateDeviceAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance shared by all device calls; null until CAInit, GetDeviceNum or
        /// CheckUserPin assigns it, and null again after CAClose.
        /// </summary>
        private object certControl;
        /// <summary>
        /// Filled by the constructor with two entries, the second empty; GetProgID hands out this
        /// same array, so a caller that changes it changes what later callers see.
        /// </summary>
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code for this adapter; no device call is made.
            return 4;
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
                // The CLSID string from the table is parsed by new Guid, which throws
                // FormatException if it is malformed; that and any COM creation failure land in
                // the catch and yield 0. The argument d is not used.
                Type certControlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                certControl = Activator.CreateInstance(certControlType);
                return 1;
            }
            catch (Exception ex)
            {
                // Logs the exception message and stack trace, each after its own string-table
                // prefix, on separate lines.
                ShowLog(StringTable.StringTable.GetString2(821506) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return 0;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {

            // Only drops the reference and makes no device call; later device members fail until
            // CAInit, GetDeviceNum or CheckUserPin creates a new instance.
            certControl = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // The three arguments are ignored; the result is OpenSession mapped to 1 or 0, and
                // any exception, including a null certControl, also gives 0.
                return OpenSession() ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821558) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoginWithPin()
        {
            // The first device call, with argument 2, decides everything: a zero result skips the
            // open and PIN steps and returns true at the end. Unlike OpenSession, this method has
            // no try block, so device exceptions reach the caller's catch.
            if (Convert.ToInt32(certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, certControl, new object[]
            {
          2
            })) != 0)
            {
                // Parameterless device member 427418 is called here and again on each later
                // failure path before returning false.
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                object deviceType = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                // A negative value from member 427448 ends the attempt with a log entry and false;
                // otherwise the same value is passed back to member 427508.
                if (Convert.ToInt32(deviceType) < 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(427486));
                    return false;
                }
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
              deviceType
                });
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                // A nonzero result from member 427582 calls 427418 and fails without showing the
                // PIN dialog.
                if (Convert.ToInt32(certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, certControl, new object[0])) != 0)
                {
                    certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                    return false;
                }
                // Blocks on a modal dialog; the dialog's own result is not checked, so whatever
                // GetPin returns is sent to the device.
                PinDialogs.PinDialog dpinHelper = new PinDialogs.PinDialog();
                dpinHelper.ShowDialog();
                var pin = dpinHelper.GetPin();

                // Member 427602 receives 2 and the PIN, and success means its string form equals
                // string-table entry 69826. CheckUserPin uses the same test.
                if (certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  2
                               , pin
                }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return true;
                }
                // A rejected PIN calls 427418, logs, and returns false.
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                ShowLog(StringTable.StringTable.GetString2(427626));
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The pair (427672, 7) selects the certificate that GetCertUnitName,
                // GetCertConext, SignData and GetDeviceNum also use.
                object signCert = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
              StringTable.StringTable.GetString2(427672),
              7
                });
                // Member 427708 reads a value from the certificate with selector 2 and name
                // 427746; the value is kept only to be appended after the second lookup.
                object commonName = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
              signCert,
              2,
              StringTable.StringTable.GetString2(427746),
              0
                });
                // Result is the lookup by name 69938 followed by the lookup by name 427746, with
                // no separator: for values "Y" and "X" the result is "YX". GetDeviceNum builds the
                // same string.
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
             signCert,
            2,
              StringTable.StringTable.GetString2(69938),
              0
                }).ToString() + commonName.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821586) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Nested call: the certificate (427672, 7) is fetched inline and read with
                // selector 1 and name 427808. No OpenSession runs first, so this relies on an open
                // session already existing.
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                  {
                StringTable.StringTable.GetString2(427672),
                7
                  }),
                  1,
                    StringTable.StringTable.GetString2(427808),
                  0
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821618) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Fetches the certificate selected by (427862, 8), the same pair used by
                // GetCertEncrypt and the device branch of GetEncryptSK.
                object encryptCert = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  StringTable.StringTable.GetString2(427862),
                   8
                });
                // Member 427898 with selector 6 returns a string. Substring(14, 9) needs at least
                // 23 characters, and a shorter result throws ArgumentOutOfRangeException, which
                // the catch turns into "".
                string endTime = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  encryptCert,
                  6
                }).ToString().Substring(14, 9);
                // Splits the 9 characters 5/2/2 and joins them with entry 68788 as separator:
                // "012345678" becomes "01234" + sep + "56" + sep + "78".
                return endTime.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + endTime.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + endTime.Substring(7, 2);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821652) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {

            try
            {
                // Returns a fixed string-table entry whatever d is, with no device call, so the
                // catch is reached only if the lookup itself throws.
                return StringTable.StringTable.GetString2(427984);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821688) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // OpenSession's bool is not checked; the certificate fetch runs either way and
                // throws into the catch if the device refuses.
                OpenSession();
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                 StringTable.StringTable.GetString2(427672),
                 7
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821724) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                // The PIN step's bool is not checked; signing is attempted either way, and any
                // exception from the PIN step is logged by this method's catch.
                LoginWithPin();
                object signCert = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  StringTable.StringTable.GetString2(427672),
                    7
                });
                // Member 428326 converts the input d into the form the signing member takes; the
                // short argument e is not used.
                object encodedData = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                   d
                });
                // Member 428364 is called with (427672, 4, signCert, encodedData), and its string
                // form is the signature returned to the caller.
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  StringTable.StringTable.GetString2(427672),
                  4,
             signCert,
                 encodedData
                }).ToString();
            }
            catch (Exception ex)
            {
                // On failure the log also records the input data d after entry 94638, and the
                // method returns "".
                ShowLog(StringTable.StringTable.GetString2(821762) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                // Member 428418 combines e and i into a signed-content object, and member 428454
                // then extracts a value from it.
                object signedContent = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                    e,
                    i
                });
                // Ordinal, case-sensitive comparison with d: equal gives entry 11324 and unequal
                // gives entry 69826. The catch also returns 69826, so callers see an exception the
                // same as a mismatch. Arguments o, p, t and @as are not used.
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                   signedContent
                }).ToString().Equals(d) ? StringTable.StringTable.GetString2(11324) : StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The log line records d, e and i, each after its own string-table label.
                ShowLog(StringTable.StringTable.GetString2(821784) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Same pattern as GetCertConext, but with the (427862, 8) certificate; the
                // OpenSession result is not checked.
                OpenSession();
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  StringTable.StringTable.GetString2(427862),
                    8
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821806) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string result;
            // e is treated as a file path. File.Exists returns false for null, empty or invalid
            // paths instead of throwing, so those cases fall through to the device-certificate
            // branch.
            if (System.IO.File.Exists(e))
            {
                // The two ShowLog calls record which branch ran: this one for the file, and the
                // one after the if block for the device certificate.
                ShowLog(StringTable.StringTable.GetString2(821844));
                // File reading and the four Replace calls sit outside the try, so an I/O error
                // here goes to the caller instead of giving "". Each Replace deletes every
                // occurrence of a string-table entry, and what remains is passed to the device as
                // the certificate.
                string certBase64 = System.IO.File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80340), "");
                certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object encodedData = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                    
                        d
                    });
                    // Member 428670 gets (certificate, 101, encodedData) in both branches; only
                    // the certificate argument differs: text from the file here, the device
                    // certificate object below.
                    result = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                       certBase64,
                       101,
                  encodedData
                    }).ToString();
                    return result;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(821872) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                    result = "";
                    return result;
                }
            }
            ShowLog(StringTable.StringTable.GetString2(821902));
            try
            {
                object encryptCert = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                    StringTable.StringTable.GetString2(427862),
                        8
                });
                object encodedData = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                        d
                });
                // The device branch fetches the (427862, 8) certificate and encodes d exactly as
                // the file branch does.
                result = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  encryptCert,
                  101,
                  encodedData
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821930) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                result = "";
                return result;
            }
            return result;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                // Runs the PIN step first and ignores its result; member 428806 then gets (427862,
                // 5, d), and its string form is returned.
                LoginWithPin();
                return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                  StringTable.StringTable.GetString2(427862),
             5,
             d
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(821960) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(821534) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string pinDialogPath = "";
            // HttpContext.Current is non-null only inside an ASP.NET request; outside one,
            // pinDialogPath stays "" and the later line is built with nothing in its place.
            if (HttpContext.Current != null)
            {
                // The path is ApplicationPath plus a prefix, the current millisecond (0 to 999),
                // and a suffix, so successive calls usually give different values, e.g.
                // ".../prefix" + "417" + suffix.
                pinDialogPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // Script text is emitted in this fixed order, and each AppendLine adds
            // Environment.NewLine; only the second line carries computed content.
            script.AppendLine(StringTable.StringTable.GetString2(821986));
            script.AppendLine(StringTable.StringTable.GetString2(822232) + pinDialogPath + StringTable.StringTable.GetString2(823062));
            script.AppendLine(StringTable.StringTable.GetString2(823732));
            script.AppendLine(StringTable.StringTable.GetString2(824596));
            script.AppendLine(StringTable.StringTable.GetString2(825088));
            script.AppendLine(StringTable.StringTable.GetString2(825592));
            script.AppendLine(StringTable.StringTable.GetString2(825996));
            script.AppendLine(StringTable.StringTable.GetString2(826400));
            script.AppendLine(StringTable.StringTable.GetString2(826716));
            script.AppendLine(StringTable.StringTable.GetString2(827214));
            script.AppendLine(StringTable.StringTable.GetString2(827514));
            script.AppendLine(StringTable.StringTable.GetString2(434806));
            script.AppendLine(StringTable.StringTable.GetString2(828234));
            script.AppendLine(StringTable.StringTable.GetString2(435580));
            script.AppendLine(StringTable.StringTable.GetString2(828918));
            script.AppendLine(StringTable.StringTable.GetString2(829408));
            script.AppendLine(StringTable.StringTable.GetString2(829800));
            script.AppendLine(StringTable.StringTable.GetString2(151326));
            script.AppendLine(StringTable.StringTable.GetString2(830186));
            return script;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Returns a fresh builder holding one fixed string-table line, followed by a newline.
            html.AppendLine(StringTable.StringTable.GetString2(152078));
            return html;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always empty for this adapter.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            return new StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Replaces certControl with a new COM instance on every call, so any earlier
                // session state on the old object is no longer reachable through this adapter.
                Type certControlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                certControl = Activator.CreateInstance(certControlType);
                string deviceNum = "";
                // If OpenSession returns false, the method returns the empty deviceNum; if it
                // succeeds, the value is built exactly as in GetCertSN.
                if (OpenSession())
                {
                    object signCert = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                   StringTable.StringTable.GetString2(427672),
                    7
                    });
                    object commonName = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                   signCert,
                   2,
                  StringTable.StringTable.GetString2(427746),
                     0
                    });
                    return certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                    signCert,
                        2,
                  StringTable.StringTable.GetString2(69938),
                   0
                    }).ToString() + commonName.ToString();
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                // Uses its own log prefixes (830672, 830708) instead of the 821534 stack-trace
                // label used elsewhere.
                ShowLog(StringTable.StringTable.GetString2(830672) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            try
            {
                // Also recreates the COM instance. Because && evaluates left to right, OpenSession
                // runs even when d is empty, and the empty-PIN check only decides what happens
                // afterwards.
                Type certControlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                certControl = Activator.CreateInstance(certControlType);
                if (OpenSession() && !string.IsNullOrEmpty(d))
                {
                    // A result equal to entry 69826 gives 1. Otherwise member 427418 is called and
                    // the result is 0; a failed session or empty d also gives 0, and any exception
                    // gives 2.
                    if (certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, certControl, new object[]
                    {
                  2,
             d
                }).ToString() == StringTable.StringTable.GetString2(69826))
                    {
                        return 1;
                    }
                    certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                    return 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(830732) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
                return 2;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenSession()
        {
            // Same open sequence as LoginWithPin without the PIN prompt; a zero result from the
            // first call means nothing needs opening and the method returns true.
            if (Convert.ToInt32(certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, certControl, new object[]
            {
                  2
            })) != 0)
            {
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                object deviceType = certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                if (Convert.ToInt32(deviceType) < 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(427486));
                    return false;
                }
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, certControl, new object[]
                {
                        deviceType
                });
                certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                // On a nonzero result here, this method calls member 830762 and then 427418 before
                // failing; LoginWithPin calls only 427418 at this point.
                if (Convert.ToInt32(certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, certControl, new object[0])) != 0)
                {
                    certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(830762), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                    certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certControl, new object[0]);
                    return false;
                }
                return true;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed value 1 with no device call.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed string-table pairs on every call, so
            // callers may change their copy freely.
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(774830)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(777986)
                }
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            // Always false for this adapter.
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateDeviceAdapter()
        {
            // The first ProgID comes from the string table and the second is an empty string;
            // GetProgID returns exactly this array.
            progIds = new string[]
            {
            StringTable.StringTable.GetString2(113970),
            ""
            };
        }
    }
}
