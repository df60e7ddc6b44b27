/*
 * Wraps a late-bound component behind the NorvoBex.CommonCA overrides, to read fields of a signing
 * certificate, sign and verify data, and run the encryption certificate's methods on encoded or
 * raw input. CAInit must run first: it creates the component that the certificate operations reach
 * through reflection, with member names taken from the string table, and CAClose drops it. The
 * signing and encryption certificates are loaded on first use, cached in fields and cleared by
 * CertInit. Most operations catch exceptions, write message and stack trace through ShowLog and
 * return an empty string, 0 or a fixed string-table value instead of throwing. The remaining
 * overrides return constants, or text lines built from string-table entries.
 */
using CaContracts;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.CertificateClient
{
    class CaCertificateClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Instance created by CAInit and set back to null by CAClose; every call that starts from
        /// it throws NullReferenceException while it is null, which the catching methods turn into
        /// a logged failure result.
        /// </summary>
        private object caComponent = null;
        /// <summary>
        /// Cached by LoadSignCertificate the first time a getter or SignData needs it; null means
        /// not yet loaded, and CertInit resets it so the next call loads again.
        /// </summary>
        private object signCertificate = null;
        /// <summary>
        /// Cached by LoadEncryptCertificate for GetCertEncrypt, GetDecryptSK and the no-file path
        /// of GetEncryptSK; null means not yet loaded.
        /// </summary>
        private object encryptCertificate = null;
        /// <summary>
        /// Filled once in the constructor with two entries, the first empty; GetProgID returns this
        /// array itself, so a caller that changes its elements changes what later calls see.
        /// </summary>
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant; nothing in this class computes or reads it.
            return 42;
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
                // The CLSID comes from a GUID string in the string table; a malformed string makes
                // new Guid throw FormatException, and any failure to create the instance also
                // lands in the catch, which returns 0.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(691944)));
                this.caComponent = Activator.CreateInstance(type);
                // 1 means the component now exists and the certificate operations can use it.
                return 1;
            }
            catch (Exception ex)
            {
                // Every catch in this class logs the same shape: a prefix entry, the exception
                // message, a new line, a second label entry and the stack trace.
                this.ShowLog(StringTable.StringTable.GetString2(692020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // Clearing both caches makes the next certificate call run LoadSignCertificate or
                // LoadEncryptCertificate again, reading the certificate afresh from the component.
                this.signCertificate = null;
                this.encryptCertificate = null;
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692080) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the component is dropped; cached certificate objects stay until CertInit, so
            // getters that find a cached certificate still answer, while calls that start from the
            // component fail.
            this.caComponent = null;
        }

        /// <summary>
        /// Finds exactly one certificate through the component and caches it in signCertificate; it
        /// throws instead of logging, so callers wrap it, as the getters below do inside their try
        /// blocks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSignCertificate()
        {
            // A collection object is obtained from the component; all member access here is
            // late-bound through InvokeMember, so a wrong name or argument only fails at run time
            // with a reflection or COM exception.
            object certCollection = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
            // Four property settings shape what the load will find; only this first value differs
            // from LoadEncryptCertificate, which otherwise repeats this method step for step.
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(692214) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(69826) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692236), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(11324) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692250), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(692290) });
            // The load method's result is read as a match count; Convert.ToInt32 accepts whatever
            // numeric type the component returns.
            object loadCount = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, null);
            // Exactly one match is required: a count of 0 throws the first exception, a count of 2
            // or more throws the second, both with code 1; only a count of 1 goes on.
            if (Convert.ToInt32(loadCount) == 0)
            {
                throw new NorvoBex.AlvorioCAException(1, StringTable.StringTable.GetString2(692420), null);
            }
            if (Convert.ToInt32(loadCount) > 1)
            {
                throw new NorvoBex.AlvorioCAException(1, StringTable.StringTable.GetString2(692446), null);
            }
            // Index 0 is the single element the count allows; the property read from it is the key
            // for the final lookup.
            object firstCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { 0 });
            object thumbprint = firstCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692496), System.Reflection.BindingFlags.GetProperty, null, firstCert, null);
            // The collection is loaded a second time, then searched with the value read from the
            // first item, and the object that search returns is what gets cached.
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, null);
            this.signCertificate = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { thumbprint });
        }

        /// <summary>
        /// Mirrors LoadSignCertificate for the encryption certificate: same component calls, same
        /// exactly-one check and same lookup, differing only in the first property value, with the
        /// result stored in encryptCertificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadEncryptCertificate()
        {
            object certCollection = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(692528) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(69826) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692236), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(11324) });
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692250), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(692290) });
            object loadCount = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, null);
            if (Convert.ToInt32(loadCount) == 0)
            {
                throw new NorvoBex.AlvorioCAException(1, StringTable.StringTable.GetString2(692420), null);
            }
            if (Convert.ToInt32(loadCount) > 1)
            {
                throw new NorvoBex.AlvorioCAException(1, StringTable.StringTable.GetString2(692446), null);
            }
            object firstCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { 0 });
            object thumbprint = firstCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692496), System.Reflection.BindingFlags.GetProperty, null, firstCert, null);
            certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, null);
            this.encryptCertificate = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { thumbprint });
        }

        /// <summary>
        /// Loads the signing certificate on first use and returns one of its properties as text;
        /// any failure, including the exactly-one check in LoadSignCertificate, is logged and
        /// yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // A null property value makes ToString throw, which also ends in the empty-string
                // path.
                return this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), System.Reflection.BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692536) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // The whole property text is read first and then cut between two string-table
                // markers.
                string subject = this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(10156), System.Reflection.BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
                // The cut starts two characters after the first marker and runs up to the second.
                // Example: first marker at index 10 and second at 25 gives Substring(12, 13),
                // characters 12 to 24. An absent first marker gives IndexOf -1, so the cut starts
                // at index 1. A second marker before the first gives a negative length, Substring
                // throws, and the catch returns an empty string.
                return subject.Substring(subject.IndexOf(StringTable.StringTable.GetString2(293116)) + 2, subject.IndexOf(StringTable.StringTable.GetString2(293124)) - subject.IndexOf(StringTable.StringTable.GetString2(293116)) - 2).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692572) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // The value is passed on exactly as the component's ToString renders it; no date
                // parsing or formatting happens here.
                return this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(692610), System.Reflection.BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692650) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // The result comes from a property of the cached signing certificate, loaded on
                // first use like the other getters.
                return this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692690) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // The same property key is read from the encryption certificate in GetCertEncrypt,
                // so the two methods return the same kind of value for the two certificates.
                return this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), System.Reflection.BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(692730) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // The certificate's method receives d unchanged; a null result becomes an empty
                // string rather than an error.
                object signature = this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(692772), System.Reflection.BindingFlags.InvokeMethod, null, this.signCertificate, new object[] { d });
                if (signature != null)
                {
                    return signature.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // On failure the input d is appended to the log after an extra label entry.
                this.ShowLog(StringTable.StringTable.GetString2(692798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                return "";
            }
        }

        /// <summary>
        /// Verifies against a certificate built from e rather than the cached signing certificate,
        /// so it needs the component but not LoadSignCertificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short flag)
        {
            try
            {
                // A fresh collection is made on every call and gets two of the property settings
                // the load methods use.
                object certCollection = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(69826) });
                certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692236), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[] { StringTable.StringTable.GetString2(11324) });
                // The component's encoder object converts d; the verify call later receives i
                // together with this encoded form of d.
                object base64Encoder = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692824), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                object encodedData = base64Encoder.GetType().InvokeMember(StringTable.StringTable.GetString2(692870), System.Reflection.BindingFlags.InvokeMethod, null, base64Encoder, new object[] { d });
                // A certificate object is built from e by the same collection method GetEncryptSK
                // uses for certificate text read from a file, and the collection's two property
                // settings are repeated on it.
                object signerCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692898), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { e });
                signerCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, signerCert, new object[] { StringTable.StringTable.GetString2(69826) });
                signerCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692236), System.Reflection.BindingFlags.SetProperty, null, signerCert, new object[] { StringTable.StringTable.GetString2(11324) });
                // A zero from the verify method maps to the entry that the catch also returns, so
                // a failed check and an exception give the same result; any nonzero value maps to
                // the other entry. These are the same two entries assigned as property values
                // above.
                if (Convert.ToInt32(signerCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692948), System.Reflection.BindingFlags.InvokeMethod, null, signerCert, new object[] { i, encodedData })) == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The log adds d, e and i, each after its own label entry.
                this.ShowLog(StringTable.StringTable.GetString2(692974) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                // Loads the encryption certificate on first use and returns the same property that
                // GetCertConext reads from the signing certificate.
                return this.encryptCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), System.Reflection.BindingFlags.GetProperty, null, this.encryptCertificate, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(693000) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two paths: a certificate read from the file at e when that file exists,
        /// otherwise the cached encryption certificate. Both encode d and return the text result of
        /// the same certificate method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string result = "";
            // File.Exists returns false for null, empty or inaccessible paths, which sends those
            // calls down the cached-certificate path.
            if (System.IO.File.Exists(e))
            {
                this.ShowLog(StringTable.StringTable.GetString2(693042));
                // Four string-table substrings are stripped from the file text before it is handed
                // to the collection as certificate text; the read is outside the try, so an
                // exception from ReadAllText reaches the caller.
                string certText = System.IO.File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object certCollection = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                    // The certificate built from the file serves this call only and does not
                    // replace encryptCertificate.
                    object fileCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692898), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { certText });
                    object base64Encoder = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692824), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                    object encodedData = base64Encoder.GetType().InvokeMember(StringTable.StringTable.GetString2(692870), System.Reflection.BindingFlags.InvokeMethod, null, base64Encoder, new object[] { d });
                    // The encoded form of d goes to the certificate's method, and its result is
                    // returned as text; a null result throws on ToString and gives an empty
                    // string.
                    result = fileCert.GetType().InvokeMember(StringTable.StringTable.GetString2(693074), System.Reflection.BindingFlags.InvokeMethod, null, fileCert, new object[] { encodedData }).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(693092) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                    return "";
                }
                return result;
            }
            // This log entry marks the path that uses the cached encryption certificate.
            this.ShowLog(StringTable.StringTable.GetString2(693126));
            try
            {
                // The certificate is loaded on first use, then the same encode-then-call sequence
                // as the file path runs on it.
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                object base64Encoder = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692824), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                object encodedData = base64Encoder.GetType().InvokeMember(StringTable.StringTable.GetString2(692870), System.Reflection.BindingFlags.InvokeMethod, null, base64Encoder, new object[] { d });
                result = this.encryptCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(693074), System.Reflection.BindingFlags.InvokeMethod, null, this.encryptCertificate, new object[] { encodedData }).ToString();
            }
            catch (Exception ex2)
            {
                this.ShowLog(StringTable.StringTable.GetString2(693158) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex2.StackTrace);
                return "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                // Two property settings are applied to the certificate itself on every call, with
                // the values the load methods set on the collection.
                this.encryptCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, this.encryptCertificate, new object[] { StringTable.StringTable.GetString2(69826) });
                this.encryptCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(692236), System.Reflection.BindingFlags.SetProperty, null, this.encryptCertificate, new object[] { StringTable.StringTable.GetString2(11324) });
                object base64Encoder = this.caComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(692824), System.Reflection.BindingFlags.InvokeMethod, null, this.caComponent, null);
                // d goes to the certificate's method as given, without the encoding step
                // GetEncryptSK applies.
                object decryptedData = this.encryptCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(693192), System.Reflection.BindingFlags.InvokeMethod, null, this.encryptCertificate, new object[] { d });
                // A non-null result is converted by a second method of the encoder and returned as
                // text; null gives an empty string.
                if (decryptedData != null)
                {
                    return base64Encoder.GetType().InvokeMember(StringTable.StringTable.GetString2(693210), System.Reflection.BindingFlags.InvokeMethod, null, base64Encoder, new object[] { decryptedData }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(693238) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(692052) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // A new empty builder is returned on each call.
            return new StringBuilder();
        }

        /// <summary>
        /// Builds one of two 18-line variants from string-table entries, chosen by UseCustomLayOut;
        /// the first four and last five entries are the same in both and the nine in between
        /// differ. AppendLine ends each entry with Environment.NewLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // The custom variant returns early, so only one variant is ever built per call.
            if (this.UseCustomLayOut)
            {
                js.AppendLine(StringTable.StringTable.GetString2(693268));
                js.AppendLine(StringTable.StringTable.GetString2(693318));
                js.AppendLine(StringTable.StringTable.GetString2(693996));
                js.AppendLine(StringTable.StringTable.GetString2(694676));
                js.AppendLine(StringTable.StringTable.GetString2(694962));
                js.AppendLine(StringTable.StringTable.GetString2(695272));
                js.AppendLine(StringTable.StringTable.GetString2(695736));
                js.AppendLine(StringTable.StringTable.GetString2(696014));
                js.AppendLine(StringTable.StringTable.GetString2(696292));
                js.AppendLine(StringTable.StringTable.GetString2(172144));
                js.AppendLine(StringTable.StringTable.GetString2(696666));
                js.AppendLine(StringTable.StringTable.GetString2(696892));
                js.AppendLine(StringTable.StringTable.GetString2(697270));
                js.AppendLine(StringTable.StringTable.GetString2(697692));
                js.AppendLine(StringTable.StringTable.GetString2(698532));
                js.AppendLine(StringTable.StringTable.GetString2(699000));
                js.AppendLine(StringTable.StringTable.GetString2(699616));
                js.AppendLine(StringTable.StringTable.GetString2(531686));
                return js;
            }
            // Default variant: same opening four and closing five entries, with its own nine in
            // between.
            js.AppendLine(StringTable.StringTable.GetString2(693268));
            js.AppendLine(StringTable.StringTable.GetString2(693318));
            js.AppendLine(StringTable.StringTable.GetString2(693996));
            js.AppendLine(StringTable.StringTable.GetString2(694676));
            js.AppendLine(StringTable.StringTable.GetString2(699892));
            js.AppendLine(StringTable.StringTable.GetString2(700282));
            js.AppendLine(StringTable.StringTable.GetString2(700826));
            js.AppendLine(StringTable.StringTable.GetString2(701198));
            js.AppendLine(StringTable.StringTable.GetString2(701570));
            js.AppendLine(StringTable.StringTable.GetString2(702034));
            js.AppendLine(StringTable.StringTable.GetString2(702346));
            js.AppendLine(StringTable.StringTable.GetString2(702650));
            js.AppendLine(StringTable.StringTable.GetString2(703110));
            js.AppendLine(StringTable.StringTable.GetString2(697692));
            js.AppendLine(StringTable.StringTable.GetString2(698532));
            js.AppendLine(StringTable.StringTable.GetString2(699000));
            js.AppendLine(StringTable.StringTable.GetString2(699616));
            js.AppendLine(StringTable.StringTable.GetString2(531686));
            return js;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // A single string-table entry, followed by a new line, is the whole result.
            html.AppendLine(StringTable.StringTable.GetString2(703728));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always empty for this class.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // A fixed string-table entry; nothing about the loaded certificates affects it.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            // Returns 2 whatever PIN string is passed; no call to the component is made.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant 1 for every instance.
            return 1;
        }

        /// <summary>
        /// Only progIds is set here; the component and certificates stay null until CAInit and
        /// first use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateClient()
        {
            this.progIds = new string[]
            {
            "",
            StringTable.StringTable.GetString2(703936)
            };
        }
    }
}
