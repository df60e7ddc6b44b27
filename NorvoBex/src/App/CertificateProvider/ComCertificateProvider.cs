/*
 * Wraps a late-bound COM certificate component behind the NorvoBex.CommonCA overrides, calling
 * each member by reflection with names taken from the string table. CAInit creates the component
 * in certComponent. The store lookups in CertInit, SignData, GetCertConext, GetCertEncrypt and the
 * store branch of GetEncryptSK then choose a certificate into currentCert, which GetCertSN,
 * GetCertUnitName, GetCertValidDate and GetCertDN read. So CAInit has to run first, and the
 * readers see whatever certificate the last lookup left behind. Most methods catch and log
 * failures and return "", 0 or a fixed table string instead of throwing. CheckUserPin and
 * GetDeviceNum each create their own separate COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaContracts;

namespace App.CertificateProvider
{
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Two program ids filled in by the constructor. GetProgID hands out this array itself, so
        /// a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// The COM component created by CAInit, or on demand by DataVerifyOnServer. Every
        /// reflection chain that starts from the component goes through this object. It is null
        /// before CAInit and after CAClose.
        /// </summary>
        private object certComponent;

        /// <summary>
        /// The certificate the getters read. It is only assigned inside enumeration loops or in the
        /// more-than-one branch, so a lookup that finds nothing leaves the previous certificate in
        /// place.
        /// </summary>
        private object currentCert;

        /// <summary>
        /// The item taken at index 0 when a filtered collection holds more than one certificate. It
        /// is copied into currentCert straight away and is read nowhere else.
        /// </summary>
        private object selectedCert;

        public override int CAType()
        {
            return 88;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// d is not used. Returns 1 once the component exists. It returns 0 after logging when
        /// creation throws, and later calls then meet a null certComponent and end in their own
        /// catch blocks.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                // A malformed GUID text throws here, and an unregistered class makes
                // CreateInstance throw. Both land in the catch.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542008)));
                this.certComponent = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception ex)
            {
                // The log text is a label, the exception message, a newline, a second label and
                // the stack trace; the other catch blocks repeat this layout.
                this.ShowLog(StringTable.StringTable.GetString2(675958) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Chooses the certificate for the getters. d, e and i are not used. Returns 1 when a
        /// certificate was set. Returns 0 when every filter is empty, when the single-item path
        /// leaves currentCert null, or when a call throws.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // The three filter values are tried in this order. The first filter whose
                // collection is non-empty decides the result, and no later filter is tried after
                // that.
                string[] filters = new string[]
                {
                    StringTable.StringTable.GetString2(676018),
                    StringTable.StringTable.GetString2(676196),
                    StringTable.StringTable.GetString2(676278)
                };
                object certs = null;
                for (int i2 = 0; i2 < filters.Length; i2++)
                {
                    // On each pass the store is fetched afresh, its no-argument method is invoked,
                    // and only then is the filter value set. The collection is read from the
                    // component afterwards, not from the store.
                    object store = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), System.Reflection.BindingFlags.InvokeMethod, null, store, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.SetProperty, null, store, new object[]
                    {
                        filters[i2]
                    });
                    certs = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    // The count arrives as an object and is converted with Convert.ToInt32. A
                    // count of zero moves on to the next filter.
                    int certCount = Convert.ToInt32(certs.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), System.Reflection.BindingFlags.GetProperty, null, certs, null));
                    if (certCount != 0)
                    {
                        // With several matches the item at index 0 is taken without any choice.
                        // Example: the first filter counts 0 and the second counts 3, so item 0 of
                        // the second is chosen, 1 is returned, and the third filter is never
                        // queried.
                        if (certCount > 1)
                        {
                            this.selectedCert = certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676372), System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[]
                            {
                                0
                            });
                            this.currentCert = this.selectedCert;
                            return 1;
                        }
                        // Reaching this point means a count of one, or a negative count. Walking
                        // every item leaves currentCert on the last one.
                        System.Collections.IEnumerator enumerator = (certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certs, null) as System.Collections.IEnumerator);
                        while (enumerator.MoveNext())
                        {
                            this.currentCert = enumerator.Current;
                        }
                        // An enumeration that yields nothing leaves currentCert as an earlier call
                        // set it, so this test can see a certificate from a previous lookup.
                        if (this.currentCert != null)
                        {
                            return 1;
                        }
                        return 0;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676430) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Only certComponent and currentCert are cleared. Afterwards the getters and SignData hit
        /// the null fields and return their empty results from the catch, while DataVerifyOnServer
        /// creates a fresh component for itself.
        /// </summary>
        public override void CAClose()
        {
            this.certComponent = null;
            this.currentCert = null;
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads one property of currentCert as text. A null currentCert or a null property
                // value throws inside the try, so the caller gets "" plus a log entry.
                return this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), System.Reflection.BindingFlags.GetProperty, null, this.currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676462) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Only the first match of the table pattern is kept. With no match, Match.Value is
                // "", which passes through the replacements unchanged and is returned.
                string input = this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(676498), System.Reflection.BindingFlags.GetProperty, null, this.currentCert, null).ToString();
                string pattern = StringTable.StringTable.GetString2(676516);
                string unitName = System.Text.RegularExpressions.Regex.Match(input, pattern).Value;
                // The two removals on the next line run only when the match contains the marker
                // text. The removal after them runs on every result.
                if (unitName.Contains(StringTable.StringTable.GetString2(81702)))
                {
                    unitName = unitName.Replace(StringTable.StringTable.GetString2(80472), "").Replace(StringTable.StringTable.GetString2(81638), "");
                }
                unitName = unitName.Replace(StringTable.StringTable.GetString2(501734), "");
                return unitName;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676556) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        public override string GetCertValidDate()
        {
            try
            {
                // One substring is replaced before DateTime.Parse, which uses the current culture.
                // Text the culture cannot read throws, and the method then returns "".
                DateTime dateTime = DateTime.Parse(this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), System.Reflection.BindingFlags.GetProperty, null, this.currentCert, null).ToString().Replace(StringTable.StringTable.GetString2(676594), StringTable.StringTable.GetString2(80896)));
                // Each part is a plain int.ToString with no zero padding, so a month of 3 gives
                // "3" and a minute of 7 gives "7". The parts go in year, month, day, hour, minute,
                // second order, each followed by its own table separator.
                return string.Concat(new string[]
                {
                    dateTime.Year.ToString(),
                    StringTable.StringTable.GetString2(676634),
                    dateTime.Month.ToString(),
                    StringTable.StringTable.GetString2(676640),
                    dateTime.Day.ToString(),
                    StringTable.StringTable.GetString2(676646),
                    dateTime.Hour.ToString(),
                    StringTable.StringTable.GetString2(676652),
                    dateTime.Minute.ToString(),
                    StringTable.StringTable.GetString2(676658),
                    dateTime.Second.ToString(),
                    StringTable.StringTable.GetString2(676664)
                });
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676670) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// d is not used. The property read from currentCert has the same table name that the
        /// lookups set on the store to each filter value.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                return this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.GetProperty, null, this.currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676710) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Opens the store without setting a filter and walks the whole collection, so currentCert
        /// ends on the last item and replaces the choice CertInit made for every later getter.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                object store = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), System.Reflection.BindingFlags.InvokeMethod, null, store, null);
                object certs = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                System.Collections.IEnumerator enumerator = (certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certs, null) as System.Collections.IEnumerator);
                // An empty collection leaves currentCert unchanged, so the text then comes from
                // the certificate chosen before, or the call throws if there was none.
                while (enumerator.MoveNext())
                {
                    this.currentCert = enumerator.Current;
                }
                // The method called with argument 2 is the same one GetCertEncrypt calls on
                // currentCert and both verify methods call on the signer.
                return this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, this.currentCert, new object[]
                {
                    2
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676750) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// e is not used. Runs the filter walk of CertInit without stopping early, so each
        /// non-empty filter overwrites currentCert and the last non-empty one wins. Example: counts
        /// 2, 0 and 1 across the three filters end on the single item of the third.
        /// </summary>
        public override string SignData(string d, short e)
        {
            string[] filters = new string[]
            {
                StringTable.StringTable.GetString2(676018),
                StringTable.StringTable.GetString2(676196),
                StringTable.StringTable.GetString2(676278)
            };
            object certs = null;
            try
            {
                for (int i = 0; i < filters.Length; i++)
                {
                    object store = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), System.Reflection.BindingFlags.InvokeMethod, null, store, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.SetProperty, null, store, new object[]
                    {
                        filters[i]
                    });
                    certs = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    int certCount = Convert.ToInt32(certs.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), System.Reflection.BindingFlags.GetProperty, null, certs, null));
                    if (certCount != 0)
                    {
                        if (certCount > 1)
                        {
                            this.selectedCert = certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676372), System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[]
                            {
                                0
                            });
                            this.currentCert = this.selectedCert;
                        }
                        else
                        {
                            System.Collections.IEnumerator enumerator = (certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certs, null) as System.Collections.IEnumerator);
                            while (enumerator.MoveNext())
                            {
                                this.currentCert = enumerator.Current;
                            }
                        }
                    }
                }
                // d is passed with the fixed 20 and false. If no filter matched and currentCert
                // was never set, this throws, and the log entry also carries d.
                return this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(676792), System.Reflection.BindingFlags.InvokeMethod, null, this.currentCert, new object[]
                {
                    d,
                    20,
                    false
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676822) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
            }
            return "";
        }

        /// <summary>
        /// Returns the success string only when the component call does not throw and the signer
        /// it returns is the certificate e (CABase's strCer). Anything else yields the failure
        /// string. d and i are passed on, with the fixed 1.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short bs)
        {
            // o, p, t and bs are not used. Unlike DataVerifyOnServer, nothing here creates the
            // component, so CAInit must have run or the call throws into the catch.
            try
            {
                object signer = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), System.Reflection.BindingFlags.InvokeMethod, null, this.certComponent, new object[]
                {
                    d,
                    i,
                    1
                });
                // Both sides are split on whitespace, empty parts are dropped, and the parts are
                // joined again. The comparison therefore ignores spaces and line breaks but stays
                // ordinal and case-sensitive. "AB CD\r\nEF" equals "ABCDEF", "abcdef" does not,
                // and a null e throws into the catch.
                if (signer != null && string.Concat(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(e.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                // Besides the exception, the log entry records d, e and i, each after its own
                // label.
                this.ShowLog(StringTable.StringTable.GetString2(676848) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Creates certComponent when it is null, so this works without CAInit or after CAClose,
        /// and the new component stays in the field for later calls. Errors go through WriteLog at
        /// Error level rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                if (this.certComponent == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542008)));
                    this.certComponent = Activator.CreateInstance(typeFromCLSID);
                }
                object signer = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), System.Reflection.BindingFlags.InvokeMethod, null, this.certComponent, new object[]
                {
                    d,
                    i,
                    1
                });
                // The signer must be the certificate e (CABase's Cer).
                if (signer != null && string.Concat(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(e.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
                {
                    // A match returns the 69826 entry. Every other outcome, including a null
                    // signer or an exception, returns 11324, which is the reverse of the pairing
                    // DataVerify uses.
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(676874) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// Follows the same steps as GetCertConext: an unfiltered store, the last item becomes
        /// currentCert, and the argument-2 method's text is returned. It therefore also replaces
        /// currentCert for later getters.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object store = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), System.Reflection.BindingFlags.InvokeMethod, null, store, null);
                object certs = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                System.Collections.IEnumerator enumerator = (certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certs, null) as System.Collections.IEnumerator);
                while (enumerator.MoveNext())
                {
                    this.currentCert = enumerator.Current;
                }
                return this.currentCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, this.currentCert, new object[]
                {
                    2
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(676906) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Produces the envelope text for d, or "" on failure. When e names an existing file, the
        /// file's text supplies the recipient certificate; otherwise one is chosen from the store.
        /// File.Exists returns false for a null or empty e, which sends the call to the store
        /// branch.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            string result = "";
            if (System.IO.File.Exists(e))
            {
                this.ShowLog(StringTable.StringTable.GetString2(676948));
                // Three substrings are removed from the file text before it is loaded into the
                // certificate object.
                string certText = System.IO.File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                try
                {
                    object certCollection = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(676980), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    System.Collections.IEnumerator enumerator = (certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, null) as System.Collections.IEnumerator);
                    // Only the first item of this collection is moved to.
                    object fileCert = null;
                    if (enumerator.MoveNext())
                    {
                        fileCert = enumerator.Current;
                    }
                    // If the collection was empty, fileCert is still null here, so this call
                    // throws and the catch returns "". This branch never changes currentCert or
                    // selectedCert.
                    fileCert.GetType().InvokeMember(StringTable.StringTable.GetString2(677016), System.Reflection.BindingFlags.InvokeMethod, null, fileCert, new object[]
                    {
                        certText
                    });
                    // A new envelope is created from the component and the certificate is added to
                    // it. The envelope method is then called with d and the fixed 4, and its text
                    // becomes the result.
                    object envelope = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(677052), System.Reflection.BindingFlags.InvokeMethod, null, this.certComponent, null);
                    envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(484804), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[]
                    {
                        fileCert
                    });
                    result = envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[]
                    {
                        d,
                        4
                    }).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(677096) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
                    return "";
                }
                return result;
            }
            this.ShowLog(StringTable.StringTable.GetString2(677130));
            try
            {
                object envelope = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(677052), System.Reflection.BindingFlags.InvokeMethod, null, this.certComponent, null);
                string[] filters = new string[]
                {
                    StringTable.StringTable.GetString2(676018),
                    StringTable.StringTable.GetString2(676196),
                    StringTable.StringTable.GetString2(676278)
                };
                object certs = null;
                // Same walk as SignData: no early exit, and the certificate from the last
                // non-empty filter ends up in currentCert, which is then added to the envelope.
                for (int i = 0; i < filters.Length; i++)
                {
                    object store = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), System.Reflection.BindingFlags.InvokeMethod, null, store, null);
                    store.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.SetProperty, null, store, new object[]
                    {
                        filters[i]
                    });
                    certs = this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, this.certComponent, null);
                    int certCount = Convert.ToInt32(certs.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), System.Reflection.BindingFlags.GetProperty, null, certs, null));
                    if (certCount != 0)
                    {
                        if (certCount > 1)
                        {
                            this.selectedCert = certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676372), System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[]
                            {
                                0
                            });
                            this.currentCert = this.selectedCert;
                        }
                        else
                        {
                            System.Collections.IEnumerator enumerator = (certs.GetType().InvokeMember(StringTable.StringTable.GetString2(676400), System.Reflection.BindingFlags.InvokeMethod, null, certs, null) as System.Collections.IEnumerator);
                            while (enumerator.MoveNext())
                            {
                                this.currentCert = enumerator.Current;
                            }
                        }
                    }
                }
                envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(484804), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[]
                {
                    this.currentCert
                });
                return envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[]
                {
                    d,
                    4
                }).ToString();
            }
            catch (Exception ex2)
            {
                this.ShowLog(StringTable.StringTable.GetString2(677162) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex2.StackTrace);
            }
            return "";
        }

        public override string GetDecryptSK(string d)
        {
            try
            {
                // Calls a component method with d and the fixed 1 and returns its text. It does
                // not touch currentCert, and a null certComponent yields "" after a log entry.
                return this.certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(542998), System.Reflection.BindingFlags.InvokeMethod, null, this.certComponent, new object[]
                {
                    d,
                    1
                }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(677196) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        public override StringBuilder EpClientJS()
        {
            // Appends twenty table lines, one per AppendLine, in the fixed order shown. A new
            // builder is built on every call.
            StringBuilder js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(677226));
            js.AppendLine(StringTable.StringTable.GetString2(677348));
            js.AppendLine(StringTable.StringTable.GetString2(677718));
            js.AppendLine(StringTable.StringTable.GetString2(678064));
            js.AppendLine(StringTable.StringTable.GetString2(678410));
            js.AppendLine(StringTable.StringTable.GetString2(678742));
            js.AppendLine(StringTable.StringTable.GetString2(679076));
            js.AppendLine(StringTable.StringTable.GetString2(679404));
            js.AppendLine(StringTable.StringTable.GetString2(679724));
            js.AppendLine(StringTable.StringTable.GetString2(680028));
            js.AppendLine(StringTable.StringTable.GetString2(680424));
            js.AppendLine(StringTable.StringTable.GetString2(680856));
            js.AppendLine(StringTable.StringTable.GetString2(681274));
            js.AppendLine(StringTable.StringTable.GetString2(681618));
            js.AppendLine(StringTable.StringTable.GetString2(682040));
            js.AppendLine(StringTable.StringTable.GetString2(682270));
            js.AppendLine(StringTable.StringTable.GetString2(682478));
            js.AppendLine(StringTable.StringTable.GetString2(682690));
            js.AppendLine(StringTable.StringTable.GetString2(683134));
            js.AppendLine(StringTable.StringTable.GetString2(683626));
            return js;
        }

        public override StringBuilder EpClientObj()
        {
            // A single table line, returned in a new builder on each call.
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(684026));
            return html;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // HttpContext.Current is read outside any try, so this must run during an ASP.NET
            // request; elsewhere the null context throws to the caller. The base path is the
            // application path plus a table suffix.
            string basePath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            // Each of the four lines is a shared table prefix, then the base path, then its own
            // table suffix.
            js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(684236));
            js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(684310));
            js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(684412));
            js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(684486));
            return js;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns the same table entry that DataVerify returns on a match and
            // DataVerifyOnServer returns on a mismatch.
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// Has three outcomes: 1 when the control's check returns 1, 0 for any other value, and 2
        /// when anything throws. The control sits on a new form that this method never shows.
        /// BeginInit and EndInit bracket its addition to the form.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            try
            {
                // An ActiveX host needs a single-threaded apartment thread. On any other thread
                // its creation throws, and the method returns 2.
                AxIWEBOALib.AxDocEdit docEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form hostForm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)docEdit).BeginInit();
                hostForm.Controls.Add(docEdit);
                ((System.ComponentModel.ISupportInitialize)docEdit).EndInit();
                // d goes in as the second argument, between the fixed 22 and a table string.
                if (docEdit.CheckUserPin(22, d, StringTable.StringTable.GetString2(684558)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(684618) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            object value = null;
            try
            {
                // A separate COM object is created from its own CLSID on every call, independent
                // of certComponent and CAInit. It is not kept after the call.
                value = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(684652))));
                // Calls one method with no arguments and returns its text. Failure at creation or
                // at the call gives "" after a log entry.
                return value.GetType().InvokeMember(StringTable.StringTable.GetString2(684728), System.Reflection.BindingFlags.InvokeMethod, null, value, null).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(684742) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
            }
            return "";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary of three table pairs is built on each call, so a caller's edits do
            // not reach later calls. The initializer uses Add, so two equal keys would throw
            // ArgumentException.
            return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(122908),
                    StringTable.StringTable.GetString2(122920)
                },
                {
                    StringTable.StringTable.GetString2(122932),
                    StringTable.StringTable.GetString2(684782)
                },
                {
                    StringTable.StringTable.GetString2(125756),
                    StringTable.StringTable.GetString2(687642)
                }
            };
        }

        /// <summary>
        /// Only progIds is filled here; certComponent stays null until CAInit or DataVerifyOnServer
        /// creates it.
        /// </summary>
        public ComCertificateProvider()
        {
            this.progIds = new string[]
            {
                StringTable.StringTable.GetString2(209538),
                StringTable.StringTable.GetString2(691902)
            };
        }
    }
}
