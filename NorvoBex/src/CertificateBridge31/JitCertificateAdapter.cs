/*
 * Adapts an ActiveX signing control, hosted on a Windows Forms form, to the NorvoBex.CommonCA
 * contract so callers can select a certificate, read its fields, sign and verify data, and seal or
 * open envelopes. CAInit must run first: it builds the form and keeps its control in signer, which
 * the certificate methods use, and CAClose drops that reference. Methods that read or use a
 * certificate first call SetCert with a fixed StringTable key and treat a return of 0 as success.
 * Exceptions are written through ShowLog with message and stack trace, and the method returns an
 * empty string or 0 instead of rethrowing.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using CaContracts;

namespace CertificateBridge31
{
    internal class JitCertificateAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set once by the constructor and handed out as-is by GetProgID, so every caller gets the
        /// same array instance.
        /// </summary>
        private String[] progIds;
        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; being public, other code can reach
        /// the same control instance.
        /// </summary>
        public AxJITDSIGNLib.SELTATRO.AxJITDSign signer;


        #region 接口部分

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 CAType()
        {
            // Constant type code that reads no state, so it is valid even before CAInit.
            return 14;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see.
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 CAInit(Int32 mode)
        {
            try
            {
                // The control is created inside the form's InitializeComponent; only the control
                // is kept, the form is not shown, and mode is not used.
                SignerUi.SignerForm form = new SignerUi.SignerForm();
                signer = form.jitSigner;
                // 1 reports success; the catch path reports 0.
                Int32 i = 1;
                return i;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532664) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only clears the reference; nothing is disposed here. Later calls that use signer hit
            // a null reference inside their try block and return their failure value.
            signer = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 CertInit(Int32 mode, String arg1, String arg2)
        {
            try
            {
                // Sets choose type 1 on the control before selecting; mode, arg1 and arg2 are not
                // used.
                signer.SetCertChooseType(1);
                // A SetCert result of 0 becomes 1 for the caller; any other result, or an
                // exception, becomes 0.
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532724) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                // Selects the certificate again on every call instead of relying on CertInit, so
                // each getter needs only CAInit beforehand.
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    // Field index 2 of the selected certificate is returned; a failed selection
                    // gives an empty string, never null.
                    return signer.GetCertInfo(StringTable.StringTable.GetString2(308536), 2, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532756) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()
        {
            try
            {
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    // Reads field 0 twice, finds a marker string in it and returns the text from 3
                    // characters past the marker's start. Example: marker at index 10, result
                    // starts at index 13. With no marker IndexOf gives -1, so the result starts at
                    // index 2; a field shorter than the start index throws
                    // ArgumentOutOfRangeException, which the catch turns into an empty string.
                    return signer.GetCertInfo(StringTable.StringTable.GetString2(308536), 0, "").Substring(signer.GetCertInfo(StringTable.StringTable.GetString2(308536), 0, "").IndexOf(StringTable.StringTable.GetString2(501734)) + 3);
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532792) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    // Field index 6 is returned as the control's own text, without parsing.
                    return signer.GetCertInfo(StringTable.StringTable.GetString2(308536), 6, ""); ;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532830) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertDN(String certData)
        {
            try
            {
                // certData is ignored and the same StringTable string is returned on every call.
                return StringTable.StringTable.GetString2(532870);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532936) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            try
            {
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    // Field index 8 of the signing certificate; GetCertEncrypt reads the same
                    // index under a different key.
                    return signer.GetCertInfo(StringTable.StringTable.GetString2(308536), 8, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(532976) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String SignData(String data, short flag)
        {
            try
            {
                if (signer.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                {
                    // Signs data through DetachSign with an empty first argument; flag is not
                    // used.
                    return signer.DetachSign("", data);
                }
                return "";
            }
            catch (Exception ex)
            {
                // Unlike the other logs, this one also appends the input data.
                ShowLog(StringTable.StringTable.GetString2(533018) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String DataVerify(String data, String certificate, String signedData, short flag1, String extra, short flag2, short flag3)
        {
            try
            {
                // No SetCert here: certificate, extra and the three flags are ignored, and only
                // signedData and data reach the control. A result of 0 picks one StringTable
                // string; any other result, or an exception, picks the other.
                if (signer.VerifyDetachedSign(signedData, data) == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(533044) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                // Uses a different certificate key from the signing methods; GetDecryptSK and the
                // no-file branch of GetEncryptSK use this same key.
                if (signer.SetCert(StringTable.StringTable.GetString2(533070), "", "", "", "", "") == 0)
                {
                    return signer.GetCertInfo(StringTable.StringTable.GetString2(533070), 8, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(533078) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String data, String certFile)
        {
            // The recipient certificate comes from certFile's text when the file exists, otherwise
            // from field 8 of the certificate that GetCertEncrypt reads.
            if (File.Exists(certFile))
            {
                ShowLog(StringTable.StringTable.GetString2(533120));
                // Four fixed strings are stripped before the text is passed to SetCert.
                // ReadAllText runs outside the try block, so a read failure propagates to the
                // caller instead of being logged.
                String certText = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // EncryptEnvelop runs only if loading the file-based certificate succeeded.
                    if (signer.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", "", certText) == 0)
                    {
                        return signer.EncryptEnvelop("", data);
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(533152) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(533186));
                try
                {
                    if (signer.SetCert(StringTable.StringTable.GetString2(533070), "", "", "", "", "") == 0)
                    {
                        // Field 8 is loaded through the same key as the file branch, so both
                        // branches seal with EncryptEnvelop the same way; if this second SetCert
                        // fails, an empty string is returned.
                        String encryptCert = signer.GetCertInfo(StringTable.StringTable.GetString2(533070), 8, "");
                        if (signer.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", "", encryptCert) != 0) return "";
                        return signer.EncryptEnvelop("", data);
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(533218) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                    return "";
                }
                // Reached when selecting the certificate returns non-zero.
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String envelope)
        {
            try
            {
                // Uses the key GetCertEncrypt reads; a non-zero result stops before any
                // decryption.
                if (signer.SetCert(StringTable.StringTable.GetString2(533070), "", "", "", "", "") != 0)
                {
                    return "";
                }

                // DecryptEnvelop returns only a status; the plain text is then read with GetData,
                // so the two calls must stay in this order on the same control.
                if (signer.DecryptEnvelop(envelope) == 0)
                {
                    return signer.GetData();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(533252) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(532696) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // A new empty builder on each call; the other two ClientJS/Obj methods behave the
            // same.
            return new StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 CheckUserPin(String pin)
        {
            // Always 2 whatever pin is given; the pin never reaches the control.
            return 2;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 GetCerType()
        {
            // Constant 1, independent of which certificate is selected.
            return 1;
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public JitCertificateAdapter()
        {
            // The only place progIds is assigned; it always holds two StringTable entries.
            progIds = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(533282) };
        }
    }
}
