/*
 * Wraps two COM controls, created by CLSID and driven only through late-bound reflection calls.
 * Through the base provider's overrides they provide certificate lookup, signing, signature checks
 * and key encryption. CAInit must run first to create the controls, and CAClose drops them again.
 * Certificate operations first call LoadSigningCertificate or LoadEncryptionCertificate. These
 * enumerate the configured stores through FindCertificates, filter by key-usage bits and store the
 * matches in the shared certificates field, which the caller then reads at index 0. Most public
 * methods catch their own exceptions, log them and return an empty string, 0 or the table's
 * failure string instead of throwing.
 */
namespace CertificateProvider10
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
#pragma warning disable 612
    /// <summary>
    /// Implements the base provider's contract for one COM certificate toolkit. Every member name
    /// passed to InvokeMember is looked up in StringTable, so the control member being called is
    /// decided by a table entry, not by text in this class.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class CaCertificateProvider3 : CaCertificates5.CaCertificateProvider3
    {
        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // FindCertificates searches these eight store names in array order, and GetCertDN
            // returns the first of them.
            this.storeNames = new string[] { StringTable.StringTable.GetString2(571250), StringTable.StringTable.GetString2(571460), StringTable.StringTable.GetString2(543260), StringTable.StringTable.GetString2(543064), StringTable.StringTable.GetString2(571668), StringTable.StringTable.GetString2(571850), StringTable.StringTable.GetString2(572060), StringTable.StringTable.GetString2(572238) };
            // Holds the two entries GetProgID hands out.
            this.progIds = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(543604) };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // Type.GetTypeFromCLSID returns a type even for an unregistered CLSID. A missing
                // control therefore surfaces as an exception from Activator.CreateInstance, which
                // the catch logs and turns into 0.
                this.activeControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(554420))));
                // If the first control is created but this one fails, activeControl stays set,
                // encryptControl keeps its previous value, and the method still returns 0.
                this.encryptControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542084))));
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572446) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the references are dropped. Afterwards the load helpers fail quietly and return
            // false, and methods that read certificates[0] or call a control get an exception that
            // their own catch logs.
            this.activeControl = null;
            this.encryptControl = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed provider code 0x65, which is 101 decimal; nothing in this class reads it.
            return 0x65;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string path, string pin)
        {
            try
            {
                // mode, path and pin are not used; the controls are created in CAInit, and this
                // method reports 1 whatever it is given.
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572506) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string certificate, string signature, short hashType, string extra, short option, short flag)
        {
            try
            {
                // The load result is ignored, and the loaded certificate is not read here;
                // verification goes straight to activeControl.
                this.LoadSigningCertificate();
                // A non-null result from the control whose certificate matches the supplied one is
                // a successful verification. Anything else, or an exception, returns the failure
                // string.
                object signer = this.activeControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), BindingFlags.InvokeMethod, null, this.activeControl, new object[] { data, signature, 1 });
                // Both sides are decoded from Base64 and re-encoded, so they compare equal when
                // their bytes match even if the text differs in whitespace that
                // Convert.FromBase64String skips. Malformed Base64 on either side throws
                // FormatException and ends in the catch with the failure string. The signer is
                // exported with argument 2, the same call GetCertConext returns.
                if (signer != null && Convert.ToBase64String(Convert.FromBase64String(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString())) == Convert.ToBase64String(Convert.FromBase64String(certificate)))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                // The log line carries the exception plus the raw data, certificate and signature
                // that were passed in.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572760) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string certificate, string signature)
        {
            // No server call is made; the result is the same table entry DataVerify returns on
            // failure.
            return StringTable.StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // UseCustomLayOut is inherited state. Both branches append 23 lines: the first six,
            // the seventeenth and the last five entries are identical, and the rest differ.
            if (UseCustomLayOut)
            {
                builder.AppendLine(StringTable.StringTable.GetString2(554976));
                builder.AppendLine(StringTable.StringTable.GetString2(556690));
                builder.AppendLine(StringTable.StringTable.GetString2(559090));
                builder.AppendLine(StringTable.StringTable.GetString2(559604));
                builder.AppendLine(StringTable.StringTable.GetString2(560220));
                builder.AppendLine(StringTable.StringTable.GetString2(199042));
                builder.AppendLine(StringTable.StringTable.GetString2(572990));
                builder.AppendLine(StringTable.StringTable.GetString2(573512));
                builder.AppendLine(StringTable.StringTable.GetString2(561332));
                builder.AppendLine(StringTable.StringTable.GetString2(561630));
                builder.AppendLine(StringTable.StringTable.GetString2(562172));
                builder.AppendLine(StringTable.StringTable.GetString2(562462));
                builder.AppendLine(StringTable.StringTable.GetString2(562748));
                builder.AppendLine(StringTable.StringTable.GetString2(172144));
                builder.AppendLine(StringTable.StringTable.GetString2(226696));
                builder.AppendLine(StringTable.StringTable.GetString2(563008));
                builder.AppendLine(StringTable.StringTable.GetString2(530068));
                builder.AppendLine(StringTable.StringTable.GetString2(574034));
                builder.AppendLine(StringTable.StringTable.GetString2(563898));
                builder.AppendLine(StringTable.StringTable.GetString2(565120));
                builder.AppendLine(StringTable.StringTable.GetString2(565572));
                builder.AppendLine(StringTable.StringTable.GetString2(565890));
                builder.AppendLine(StringTable.StringTable.GetString2(566134));
            }
            else
            {
                builder.AppendLine(StringTable.StringTable.GetString2(554976));
                builder.AppendLine(StringTable.StringTable.GetString2(556690));
                builder.AppendLine(StringTable.StringTable.GetString2(559090));
                builder.AppendLine(StringTable.StringTable.GetString2(559604));
                builder.AppendLine(StringTable.StringTable.GetString2(560220));
                builder.AppendLine(StringTable.StringTable.GetString2(199042));
                builder.AppendLine(StringTable.StringTable.GetString2(560292));
                builder.AppendLine(StringTable.StringTable.GetString2(560812));
                builder.AppendLine(StringTable.StringTable.GetString2(567050));
                builder.AppendLine(StringTable.StringTable.GetString2(567426));
                builder.AppendLine(StringTable.StringTable.GetString2(568046));
                builder.AppendLine(StringTable.StringTable.GetString2(568428));
                builder.AppendLine(StringTable.StringTable.GetString2(568808));
                builder.AppendLine(StringTable.StringTable.GetString2(176552));
                builder.AppendLine(StringTable.StringTable.GetString2(569160));
                builder.AppendLine(StringTable.StringTable.GetString2(569498));
                builder.AppendLine(StringTable.StringTable.GetString2(530068));
                builder.AppendLine(StringTable.StringTable.GetString2(574650));
                builder.AppendLine(StringTable.StringTable.GetString2(563898));
                builder.AppendLine(StringTable.StringTable.GetString2(565120));
                builder.AppendLine(StringTable.StringTable.GetString2(565572));
                builder.AppendLine(StringTable.StringTable.GetString2(565890));
                builder.AppendLine(StringTable.StringTable.GetString2(566134));
            }
            // Each entry ends with AppendLine's Environment.NewLine; the builder is returned for
            // the caller to render or extend.
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Returns 2 for any pin without examining it.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // If no single signing certificate is found, certificates is empty. The index on
                // the next line then throws, and the catch logs and returns an empty string.
                this.LoadSigningCertificate();
                // Argument 2 selects the same output DataVerify decodes as Base64, so this text is
                // in the form DataVerify compares against.
                return this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, this.certificates[0], new object[] { 2 }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572692) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string keyword)
        {
            try
            {
                this.LoadSigningCertificate();
                // The value comes from storeNames[0], not from the loaded certificate, and keyword
                // is not used. Because the load catches its own exceptions, this catch is reached
                // only if storeNames itself cannot be read.
                return this.storeNames[0].ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572652) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Same export as GetCertConext, but after LoadEncryptionCertificate, so the
                // certificate is one carrying the 0x10 or 0x20 usage bit.
                this.LoadEncryptionCertificate();
                return this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, this.certificates[0], new object[] { 2 }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572786) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                this.LoadSigningCertificate();
                // Read as a property with no arguments rather than invoked as a method.
                return this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(81956), BindingFlags.GetProperty, null, this.certificates[0], new object[0]).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572538) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                this.LoadSigningCertificate();
                // The property value is treated as a subject string, and the slicing below assumes
                // it contains the table's marker entry.
                string subject = this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(10156), BindingFlags.GetProperty, null, this.certificates[0], new object[0]).ToString();
                // Start is five characters past where the marker begins, and the length stops one
                // character short of the end. For a 40-character subject with the marker at index
                // 10 that is Substring(15, 24), characters 15 to 38. With no marker, IndexOf gives
                // -1 and this becomes Substring(4, Length - 5); a subject under five characters
                // throws into the catch. The delimiter is appended so that the next line's IndexOf
                // always finds one.
                subject = subject.Substring(subject.IndexOf(StringTable.StringTable.GetString2(293124)) + 5, (subject.Length - subject.IndexOf(StringTable.StringTable.GetString2(293124))) - 6) + StringTable.StringTable.GetString2(81702);
                // Cuts at the first delimiter, so only the first field after the marker is
                // returned; if the slice held no delimiter, the whole slice comes back.
                return subject.Substring(0, subject.IndexOf(StringTable.StringTable.GetString2(81702)));
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572574) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                this.LoadSigningCertificate();
                // Reads the same property FindCertificates treats as the end of validity. ToString
                // uses the current culture's date format, so the returned text depends on machine
                // settings.
                DateTime time = Convert.ToDateTime(this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, this.certificates[0], null));
                return time.ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572612) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Keeps certificates whose key-usage value has bit 0x80 set. For example, 0xA0 passes
        /// because 0xA0 &amp; 0x80 is 0x80, while 0x30 gives 0 and is dropped. Input order is
        /// preserved, an empty array gives an empty array, and a null array throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] FilterSigningCertificates(object[] certs)
        {
            ArrayList matches = new ArrayList();
            int signatureUsage = 0x80;
            for (int i = 0; i < certs.Length; i++)
            {
                // Convert.ToInt32 turns a null property value into 0, which drops the certificate;
                // a non-numeric value throws to the caller.
                if ((Convert.ToInt32(certs[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, certs[i], new object[0])) & signatureUsage) != 0)
                {
                    matches.Add(certs[i]);
                }
            }
            certs = matches.ToArray();
            return certs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // The loaded certificate is not passed on, since only data goes to the control;
                // the certificates field is still overwritten as a side effect.
                this.LoadEncryptionCertificate();
                // A null result from the control makes ToString throw, which the catch turns into
                // an empty string.
                return this.encryptControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542998), BindingFlags.InvokeMethod, null, this.encryptControl, new object[] { data }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572960) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certFile)
        {
            string encryptedKey;
            // File.Exists returns false for a null, empty or inaccessible path, so those cases
            // fall through to the store-based path below.
            if (System.IO.File.Exists(certFile))
            {
                this.ShowLog(StringTable.StringTable.GetString2(572828));
                // The four Replace calls strip table-defined substrings from the file text before
                // it is handed to the control.
                string certText = System.IO.File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // This set-up call comes before the encrypt call on the next line, which
                    // receives only data.
                    this.encryptControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, this.encryptControl, new object[] { certText });
                    encryptedKey = this.encryptControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, this.encryptControl, new object[] { data }).ToString();
                }
                catch (Exception exception)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572860) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace);
                    encryptedKey = "";
                }
                // Returning here means the store path below runs only when the file is not found.
                return encryptedKey;
            }
            // Fallback: the recipient certificate comes from the certificate stores instead of a
            // file.
            this.ShowLog(StringTable.StringTable.GetString2(572894));
            try
            {
                this.LoadEncryptionCertificate();
                // Same member and argument as GetCertConext, but the raw result object, not its
                // string form, is what gets passed to the control.
                object encryptCert = this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, this.certificates[0], new object[] { 2 });
                this.encryptControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, this.encryptControl, new object[] { encryptCert });
                encryptedKey = this.encryptControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, this.encryptControl, new object[] { data }).ToString();
            }
            catch (Exception exception2)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572926) + exception2.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception2.StackTrace);
                encryptedKey = "";
            }
            // Both paths yield an empty string on any failure, so callers cannot tell a missing
            // certificate from a control error except through the log.
            return encryptedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] FilterEncryptionCertificates(object[] certs)
        {
            // A certificate passes when either bit is set. For 0x30 the mask gives 0x30 and it is
            // kept; for 0x80 it gives 0 and it is dropped. A value of 0xA0 passes both this filter
            // (0x20) and the signing filter (0x80).
            ArrayList matches = new ArrayList();
            int dataEnciphermentUsage = 0x10;
            int keyEnciphermentUsage = 0x20;
            for (int i = 0; i < certs.Length; i++)
            {
                if ((Convert.ToInt32(certs[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, certs[i], new object[0])) & (dataEnciphermentUsage | keyEnciphermentUsage)) != 0)
                {
                    matches.Add(certs[i]);
                }
            }
            certs = matches.ToArray();
            return certs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // The stored array itself is returned, not a copy, so a caller writing into it changes
            // what later calls see.
            return this.progIds;
        }

        /// <summary>
        /// Walks each store name in turn through activeControl and gathers matches from all stores
        /// into one array. There is no de-duplication, so a certificate held in several stores
        /// appears once per store.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object[] FindCertificates(string[] stores, string validity, string keyUsage)
        {
            ArrayList matches = new ArrayList();
            // Kept in a field; the loop reads the field, which refers to the same array the caller
            // passed.
            this.searchStores = stores;
            if (string.IsNullOrEmpty(keyUsage))
            {
                // A null or empty keyUsage gets a table prefix so the first-character check below
                // has something to read.
                keyUsage = StringTable.StringTable.GetString2(69826) + keyUsage;
            }
            // Convert.ToInt16 of the first character throws FormatException if it is not a digit,
            // and that exception reaches the load helper's catch.
            if (Convert.ToInt16(keyUsage.Substring(0, 1)) > 7)
            {
                keyUsage = StringTable.StringTable.GetString2(542264) + keyUsage;
            }
            keyUsage = keyUsage.ToLower();
            for (int j = 0; j < this.searchStores.Length; j++)
            {
                // The store object is fetched fresh from the control on each pass. Its no-argument
                // method is invoked, then its name is set, and only after that is the certificate
                // collection read from the control itself.
                object store = this.activeControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), BindingFlags.GetProperty, null, this.activeControl, new object[0]);
                store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), BindingFlags.InvokeMethod, null, store, new object[0]);
                store.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), BindingFlags.SetProperty, null, store, new object[] { this.searchStores[j] });
                object storeCerts = this.activeControl.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), BindingFlags.GetProperty, null, this.activeControl, new object[0]);
                // The count comes back through reflection; zero skips the inner loop for this
                // store.
                int certCount = Convert.ToInt32(storeCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), BindingFlags.GetProperty, null, storeCerts, new object[0]));
                DateTime time = new DateTime();
                if (certCount > 0)
                {
                    // The collection is indexed from 1 to certCount inclusive, the usual COM
                    // convention, and index 0 is never read.
                    for (int k = 1; k <= certCount; k++)
                    {
                        object cert = storeCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, storeCerts, new object[] { k });
                        object validFromValue = cert.GetType().InvokeMember(StringTable.StringTable.GetString2(542334), BindingFlags.GetProperty, null, cert, null);
                        object validToValue = cert.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, cert, null);
                        DateTime validFrom = Convert.ToDateTime(validFromValue);
                        DateTime validTo = Convert.ToDateTime(validToValue);
                        // Both load helpers pass this entry, which keeps every certificate. Both
                        // dates are still converted first, so a certificate whose date properties
                        // cannot be converted throws before this test.
                        if (validity == StringTable.StringTable.GetString2(69826))
                        {
                            matches.Add(cert);
                        }
                        else if (validity == StringTable.StringTable.GetString2(11324))
                        {
                            if ((validFrom < time) && (time < validTo))
                            {
                                matches.Add(cert);
                            }
                        }
                        else if (validity == StringTable.StringTable.GetString2(69820))
                        {
                            if ((validTo.AddDays(-30.0) < time) && (time < validTo))
                            {
                                matches.Add(cert);
                            }
                        }
                        else if (validity == StringTable.StringTable.GetString2(144))
                        {
                            if ((time < validFrom) || (validTo < time))
                            {
                                matches.Add(cert);
                            }
                        }
                        else
                        {
                            // Any validity value outside the four table entries keeps the
                            // certificate, the same as the first branch.
                            matches.Add(cert);
                        }
                    }
                }
            }
            return matches.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                this.LoadSigningCertificate();
                // 100 is passed to the signing member together with data; flag is not used.
                int num = 100;
                return this.certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320514), BindingFlags.InvokeMethod, null, this.certificates[0], new object[] { data, num }).ToString();
            }
            catch (Exception exception)
            {
                // The log appends the data being signed.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(572734) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(572478) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// Searches every store with no date filter, keeps signature-capable certificates and
        /// leaves them in certificates. Exactly one match returns true. No match also returns true,
        /// with an empty array, so callers reading certificates[0] throw into their own catch. No
        /// caller in this class checks the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSigningCertificate()
        {
            try
            {
                // An empty keyUsage is passed, so FindCertificates applies its null-or-empty
                // prefix.
                this.certificates = this.FindCertificates(this.storeNames, StringTable.StringTable.GetString2(69826), "");
                this.certificates = this.FilterSigningCertificates(this.certificates);
                if (this.certificates.Length == 1)
                {
                    return true;
                }
                if (this.certificates.Length > 1)
                {
                    // This throws inside the try, so more than one match ends up as a false
                    // return, not an exception, with certificates left empty.
                    this.certificates = new object[0];
                    throw new Exception(StringTable.StringTable.GetString2(542376));
                }
                // Reached only when nothing matched; certificates is empty at this point.
                return true;
            }
            catch (Exception)
            {
                // Covers exceptions from the search or the filter, such as a null activeControl
                // after CAClose.
                this.certificates = new object[0];
                return false;
            }
        }

        /// <summary>
        /// Same as LoadSigningCertificate but with the encryption filter. It overwrites the same
        /// certificates field, so whichever load ran last decides what certificates[0] holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptionCertificate()
        {
            try
            {
                this.certificates = this.FindCertificates(this.storeNames, StringTable.StringTable.GetString2(69826), "");
                this.certificates = this.FilterEncryptionCertificates(this.certificates);
                if (this.certificates.Length == 1)
                {
                    return true;
                }
                if (this.certificates.Length > 1)
                {
                    this.certificates = new object[0];
                    // Caught a few lines below, so more than one match ends as false with an empty
                    // array.
                    throw new Exception(StringTable.StringTable.GetString2(542376));
                }
                // Zero matches still return true, with certificates empty.
                return true;
            }
            catch (Exception)
            {
                this.certificates = new object[0];
                return false;
            }
        }

        // Fields
        private object activeControl;
        /// <summary>
        /// Created in CAInit and used only by GetEncryptSK and GetDecryptSK.
        /// </summary>
        private object encryptControl;
        /// <summary>
        /// Set once in the constructor and passed to every FindCertificates call.
        /// </summary>
        private string[] storeNames;
        /// <summary>
        /// Refers to the stores array of the most recent FindCertificates call.
        /// </summary>
        private string[] searchStores;
        /// <summary>
        /// Shared by both load helpers; it holds only the result of the latest load and is emptied
        /// on failure.
        /// </summary>
        private object[] certificates;
        /// <summary>
        /// Set in the constructor and returned as is by GetProgID.
        /// </summary>
        private string[] progIds;
    }
    #pragma warning restore 612
}
