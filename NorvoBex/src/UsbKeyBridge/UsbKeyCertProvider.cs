namespace UsbKeyBridge
{
    using UsbKeyControl = AxSecNdjzLib.AxSecNdjz;
    using CaPluginBase = NorvoBex.CommonCA;
    using UsbKeyForms;
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Adapts a USB key control to the CommonCA contract. CAInit creates a form and takes its key
    /// control, and most members then call that control through the UsbKey field. Each catch logs
    /// the exception and returns an empty string, 0, or a fixed resource string instead of
    /// throwing.
    /// </summary>
    internal class UsbKeyCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Both ProgIDs are read from the resource table when the instance is constructed.
        /// GetProgID hands out this same array, so a caller that writes into it changes what later
        /// calls return.
        /// </summary>
        private string[] progIds = new string[] { Resources.ResourceStrings.Get(302004), Resources.ResourceStrings.Get(302054) };
        /// <summary>
        /// Holds the form that owns the control in UsbKey. It is set by CAInit, and by CheckUserPin
        /// when no control exists, and it is cleared by CAClose.
        /// </summary>
        private UsbKeyForm keyForm;
        /// <summary>
        /// Shared by most members. It is null until CAInit succeeds and again after CAClose; in
        /// that state any member that dereferences it throws a NullReferenceException, which its
        /// catch turns into an empty or failure result.
        /// </summary>
        public UsbKeyControl UsbKey;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code, 0x8a (138 decimal), reported to the caller.
            return 0x8a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            int result;
            try
            {
                // The control is taken from a new form, so each CAInit call replaces any earlier
                // form and control.
                this.keyForm = new UsbKeyForm();
                this.UsbKey = this.keyForm.KeyControl;
                result = 1;
            }
            catch (Exception exception)
            {
                // Most catches below follow this pattern: a member-specific resource prefix, the
                // exception message, a newline, a shared label and the stack trace go to ShowLog,
                // and the method returns its neutral value instead of rethrowing.
                this.ShowLog(Resources.ResourceStrings.Get(293648) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Dropping both references puts the instance back in its pre-CAInit state; no call is
            // made on the control here.
            this.UsbKey = null;
            this.keyForm = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            int result;
            try
            {
                // The key is opened with an empty password before the certificate is read. The
                // read's own result is ignored, so 1 means only that the open succeeded, not that
                // a certificate was found.
                bool keyOpened = this.UsbKey.OpenUSBKeyWithPassword("");
                this.UsbKey.ReadCertFromKey();
                result = keyOpened ? 1 : 0;
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293708) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string certSN;
            try
            {
                UsbKeyControl usbKey = this.UsbKey;
                
                // The certificate is re-read first; if the read reports false, the method returns
                // an empty string instead of querying certificate data.
                if (usbKey.ReadCertFromKey())
                {
                    // Selector 2 is passed to SOF_GetCertInfo together with the current
                    // certificate data, and the returned object is converted to a string. This
                    // return skips the assignment below.
                    return usbKey.SOF_GetCertInfo(usbKey.GetCertData(), 2).ToString();
                }
                certSN = "";
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293740) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                certSN = "";
            }
           return certSN;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string unitName;
            try
            {
                UsbKeyControl usbKey = this.UsbKey;
                // Unlike GetCertSN, no ReadCertFromKey call runs first, so the value depends on
                // GetCertData alone, with no refresh from the key.
                unitName = usbKey.SOF_GetCertInfo(usbKey.GetCertData(), 0x17).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293776) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                unitName = "";
            }
            return unitName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                // Same query as GetCertUnitName but with selector 0x12. Because the method returns
                // from inside the try, result is only assigned on the exception path.
                return this.UsbKey.SOF_GetCertInfo(this.UsbKey.GetCertData(), 0x12).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293814) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            string result;
            try
            {
                // Uses selector 0x20 on the current certificate data, again without a fresh read
                // from the key.
                return this.UsbKey.SOF_GetCertInfo(this.UsbKey.GetCertData(), 0x20).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293854) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string result;
            try
            {
                // Reads the certificate before returning the raw data. The read's result is
                // ignored, so the data is returned even if the read reports false.
                this.UsbKey.ReadCertFromKey();
                return this.UsbKey.GetCertData();
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293894) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            string signedData;
            try
            {
                // Three steps run in order: open with an empty password, read the certificate,
                // sign d. A false from open or from sign gives an empty string, while a false from
                // the read is not checked.
                if (this.UsbKey.OpenUSBKeyWithPassword(""))
                {
                    this.UsbKey.ReadCertFromKey();
                    if (this.UsbKey.SignDataWithKey(d))
                    {
                        // GetSignData returns an object, so the signature is passed on as its
                        // string form.
                        signedData = this.UsbKey.GetSignData().ToString();
                    }
                    else
                    {
                        signedData = "";
                    }
                }
                else
                {
                    signedData = "";
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293936) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                signedData = "";
            }
            return signedData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(
            string d,
            string e,
            string i,
            short o,
            string p,
            short t,
            short @as)
        {
            string verifyResult;
            try
            {
                // The current certificate, d, the length of d in UTF-16 chars (3 for "abc") and i
                // go to SOF_VerifySignedData, whose object result Convert.ToBoolean turns into a
                // bool. A null d throws at d.Length and ends in the catch.
                if (Convert.ToBoolean(this.UsbKey.SOF_VerifySignedData(this.UsbKey.GetCertData(), d, d.Length, i)))
                {
                    // The outcome is a resource string, not a bool: one string for a verified
                    // signature, and another for a rejected one or for any exception.
                    verifyResult = Resources.ResourceStrings.Get(4400);
                }
                else
                {
                    verifyResult = Resources.ResourceStrings.Get(4504);
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(293962) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                verifyResult = Resources.ResourceStrings.Get(4504);
            }
            return verifyResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            string result;
            try
            {
                // Returns without doing any verification, giving the same string DataVerify
                // returns for a rejected signature.
                return Resources.ResourceStrings.Get(4504);
            }
            catch (Exception exception)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.Get(293988) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = Resources.ResourceStrings.Get(4400);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string encryptCert;
            try
            {
                UsbKeyControl usbKey = this.UsbKey;
                // The encryption certificate is read separately from the signing one; a false read
                // yields an empty string.
                if (usbKey.ReadEncryptCertFromUsbKey())
                    encryptCert = usbKey.GetEncryptCertData().ToString();
                else
                    encryptCert = "";
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(294020) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                encryptCert = "";
            }
            return encryptCert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            UsbKeyControl usbKey = this.UsbKey;

            string path;
            object fileCertEncrypted;
            string encryptedSK;
            object keyCertEncrypted;
            
            // The read result is ignored and this call sits outside any try, so an exception here
            // propagates to the caller, unlike every other member. Without a control (before
            // CAInit) the read is skipped and the encrypt calls below fail into their catch.
            if (usbKey != null)
            {
                usbKey.ReadCertFromKey();
            }
            // e is treated as a file path. File.Exists is false for a null or empty path, so those
            // cases fall through to the key's encryption certificate.
            if (File.Exists(e))
            {
                this.ShowLog(Resources.ResourceStrings.Get(294062));
                // Despite its name, path holds the file's certificate text with three
                // resource-defined substrings stripped out. This read sits outside any try, so an
                // I/O failure propagates to the caller.
                path = File.ReadAllText(e).Replace(Resources.ResourceStrings.Get(0x2f0), "").Replace(Resources.ResourceStrings.Get(810), "");
                path = path.Replace(Resources.ResourceStrings.Get(870), "");
                try
                {
                    // d is encrypted with the certificate text taken from the file.
                    fileCertEncrypted = this.UsbKey.SOF_PubKeyEncryptLongData(path, d);
                    encryptedSK = fileCertEncrypted.ToString();
                }
                catch (Exception exception)
                {
                    this.ShowLog(Resources.ResourceStrings.Get(294094) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                    encryptedSK = "";
                }
            }
            else
            {
                this.ShowLog(Resources.ResourceStrings.Get(294128));
                try
                {
                    // GetCertEncrypt returns an empty string when no encryption certificate can be
                    // read, and that empty string is still passed to the encrypt call as the
                    // certificate.
                    path = this.GetCertEncrypt();
                    keyCertEncrypted = this.UsbKey.SOF_PubKeyEncryptLongData(path, d);
                    encryptedSK = keyCertEncrypted.ToString();
                }
                catch (Exception exception2)
                {
                    this.ShowLog(Resources.ResourceStrings.Get(294160) + exception2.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception2.StackTrace);
                    encryptedSK = "";
                }
            }
            return encryptedSK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            string decryptedSK;
            try
            {
                // Same open-then-read order as SignData; a failed open returns an empty string
                // without touching the certificate.
                if (!this.UsbKey.OpenUSBKeyWithPassword(""))
                {
                    decryptedSK = "";
                }
                else
                {
                    this.UsbKey.ReadCertFromKey();
                    // Decrypts d with the key's private key, passing an empty string as the first
                    // argument.
                    decryptedSK = this.UsbKey.SOF_PriKeyDecryptLongData("", d).ToString();
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(294194) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                decryptedSK = "";
            }
            return decryptedSK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // The configured value is spliced into one line below. A missing setting yields null,
            // which string concatenation treats as empty, so that line keeps just its two fixed
            // parts.
            string serverAddress = ConfigurationManager.AppSettings[Resources.ResourceStrings.Get(159198)];
            // Each AppendLine adds one resource-defined line plus Environment.NewLine, so the
            // output text follows exactly this order.
            builder.AppendLine(Resources.ResourceStrings.Get(294224));
            builder.AppendLine(Resources.ResourceStrings.Get(294342));
            builder.AppendLine(Resources.ResourceStrings.Get(294810));
            builder.AppendLine(Resources.ResourceStrings.Get(295276));
            builder.AppendLine(Resources.ResourceStrings.Get(295738));
            builder.AppendLine(Resources.ResourceStrings.Get(296108));
            builder.AppendLine(Resources.ResourceStrings.Get(296626));
            builder.AppendLine(Resources.ResourceStrings.Get(297028));
            builder.AppendLine(Resources.ResourceStrings.Get(297512) + serverAddress + Resources.ResourceStrings.Get(297682));
            builder.AppendLine(Resources.ResourceStrings.Get(297998));
            builder.AppendLine(Resources.ResourceStrings.Get(298458));
            builder.AppendLine(Resources.ResourceStrings.Get(298722));
            builder.AppendLine(Resources.ResourceStrings.Get(299312));
            builder.AppendLine(Resources.ResourceStrings.Get(299738));
            builder.AppendLine(Resources.ResourceStrings.Get(300200));
            builder.AppendLine(Resources.ResourceStrings.Get(300736));
            builder.AppendLine(Resources.ResourceStrings.Get(301104));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // The two parts are joined with Append, so unlike EpClientJS no newline separates
            // them.
            builder.Append(Resources.ResourceStrings.Get(301494));
            builder.Append(Resources.ResourceStrings.Get(301716));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Fixed empty name; nothing is read from the control.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Constant resource string; no call is made to the control.
            return Resources.ResourceStrings.Get(20854);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            StringBuilder builder = new StringBuilder();
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            // Remembers the control held on entry so the finally block can restore it.
            UsbKeyControl previous = this.UsbKey;
            int result;
            try
            {
                // Creates the control if there is none yet, so a PIN check can run before CAInit.
                if (this.UsbKey == null)
                {
                    this.keyForm = new UsbKeyForm();
                    this.UsbKey = this.keyForm.KeyControl;
                }
                // d is tried as the key password: the method returns 1 if the open succeeds, 0 if
                // it does not, and 2 if anything throws.
                if (this.UsbKey.OpenUSBKeyWithPassword(d))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(Resources.ResourceStrings.Get(301930) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                result = 2;
            }
            finally
            {
                // Runs even after the returns above, so UsbKey ends as it was on entry. A control
                // created for this check is not kept in UsbKey, though keyForm still points to the
                // new form.
                this.UsbKey = previous;
            }
           return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string deviceNum;
            UsbKeyControl usbKey = null;
            UsbKeyForm form = null;
            
            try
            {
                // Builds its own form and control on each call and never touches UsbKey or
                // keyForm, so it works before CAInit and leaves the shared state unchanged.
                form = new UsbKeyForm();
                usbKey = form.KeyControl;
                string deviceInfo = "";
                deviceInfo = usbKey.SOF_GetDeviceInfoOnUsbKey();
                deviceNum = deviceInfo;
            }
            catch (Exception exception)
            {   
                this.ShowLog(Resources.ResourceStrings.Get(301964) + exception.Message + Environment.NewLine + Resources.ResourceStrings.Get(293680) + exception.StackTrace);
                deviceNum = "";
            }
            finally
            {
                // Clears only the local reference; the form is not stored anywhere.
                usbKey = null;
            }
            return deviceNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Constant false; nothing is checked.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant 1, whatever the key or certificate.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            // Constant false; nothing is checked.
            return false;
        }

        
    }
}
