/*
 * Implements a certificate-authority provider over COM. CAInit creates the store, signed-data,
 * signer, attribute, enveloped-data and helper objects from their CLSIDs, and most other methods
 * then drive those objects through late-bound InvokeMember calls whose member names come from the
 * resource string table. The signing certificate is found in two passes: a filtered search yields
 * a thumbprint, and a second search uses that thumbprint. Both results are kept in fields, so
 * later calls reuse them. SignData, DataVerify, GetDecryptSK and the certificate lookups all
 * depend on the instances built by CAInit, so CAInit must succeed before they are called.
 * Session-key encryption instead creates typed CAPICOM objects on each call.
 */
using System;
using System.Linq;
using System.Text;
using NorvoBex.SNNCAService;

namespace CertificateAuthority2
{
    /// <summary>
    /// Each override answers a fixed question from the base class with either a constant, a
    /// resource string, or the result of a COM call chain; failures are caught, logged and turned
    /// into an empty string or a failure code rather than thrown.
    /// </summary>
    internal class CertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created in CAInit and set back to null by CAClose; both certificate lookups reopen it
        /// and read its collection.
        /// </summary>
        private object store = null;
        /// <summary>
        /// Filled by GetSignCertThumbprint; once it is non-null, GetSignCertificate skips the
        /// thumbprint search entirely.
        /// </summary>
        private object signCertThumbprint = null;
        /// <summary>
        /// Shared cache for GetCertSN, GetCertUnitName, GetCertConext and SignData; each of them
        /// fills it on first use and returns an empty string if the lookup gives null.
        /// </summary>
        private object signCertificate = null;
        private object signedData = null;
        private object signer = null;
        private object attribute = null;
        /// <summary>
        /// Overwritten by every GetCertEncrypt and GetDecryptSK call instead of being reused
        /// between them.
        /// </summary>
        private object encryptCertificate = null;
        private object envelopedData = null;
        private object helperObject = null;

        /// <summary>
        /// Built once per instance from two resource strings and returned as the same array by
        /// GetProgID.
        /// </summary>
        private string[] progIds = new string[]
        {
            ResourceStrings.StringTable.GetString(186930),
            ResourceStrings.StringTable.GetString(805962)
        };

        /// <summary>
        /// Fixed type code for this provider; the value is a constant with no computation behind
        /// it.
        /// </summary>
        public override int CAType()
        {
            return 77;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Objects are created in a fixed order. If any creation throws, the method logs the error
        /// and returns 0, and the objects created before the failure remain assigned. It returns 1
        /// only when all six were created.
        /// </summary>
        public override int CAInit(int flag)
        {
            try
            {
                Type storeType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(133194)));
                store = Activator.CreateInstance(storeType);
                Type signedDataType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(132966)));
                signedData = Activator.CreateInstance(signedDataType);
                Type signerType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(133042)));
                signer = Activator.CreateInstance(signerType);
                Type attributeType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(133118)));
                attribute = Activator.CreateInstance(attributeType);
                Type envelopedDataType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1691668)));
                envelopedData = Activator.CreateInstance(envelopedDataType);
                Type helperType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1691744)));
                helperObject = Activator.CreateInstance(helperType);
                return 1;
            }
            catch (Exception ex)
            {
                // Log layout shared by every catch block in this class: a method-specific resource
                // prefix, the exception message, a newline, a common second prefix, then the stack
                // trace.
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360150) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the six references created by CAInit; signCertThumbprint, signCertificate and
        /// encryptCertificate are left untouched.
        /// </summary>
        public override void CAClose()
        {
            store = null;
            signedData = null;
            signer = null;
            attribute = null;
            envelopedData = null;
            helperObject = null;
        }

        /// <summary>
        /// No per-certificate setup is done here; the method reports success with 1 for any mode
        /// and arguments.
        /// </summary>
        public override int CertInit(int mode, string arg1, string arg2)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360202) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Opens the store, then narrows its certificate collection through four successive calls
        /// to the same member (resource 133458). Each call is applied to the previous result with
        /// its own arguments. The method then takes item 1 of the final collection and reads one
        /// property from it into signCertThumbprint.
        /// </summary>
        private object GetSignCertThumbprint()
        {
            try
            {
                store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133410), System.Reflection.BindingFlags.InvokeMethod, null, store, new object[]
                {
                    2,
                    ResourceStrings.StringTable.GetString(133422),
                    0
                });
            }
            catch (Exception)
            {
                // A failed open is only shown here and does not return; any exception from the
                // calls below propagates to the caller.
                ShowLog(ResourceStrings.StringTable.GetString(133482));
            }
            // Reads the certificate collection from the store as it stands after the open attempt.
            object t0 = store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133430), System.Reflection.BindingFlags.GetProperty, null, store, null);
            object t1 = t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
            {
                12,
                128
            });
            object t2 = t1.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t1, new object[]
            {
                9
            });
            object t3 = t2.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t2, new object[]
            {
                6,
                6
            });
            // The same resource string is used as the issuer-name criterion in
            // FindStoreCertificate.
            object t4 = t3.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t3, new object[]
            {
                2,
                ResourceStrings.StringTable.GetString(806326)
            });
            // Index 1 is the first element of the filtered collection; this is an indexed property
            // read, so the index is passed as the argument array.
            object t5 = t4.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133470), System.Reflection.BindingFlags.GetProperty, null, t4, new object[]
            {
                1
            });
            // Stored in the field as well as returned, so GetSignCertificate finds it already set
            // on later calls.
            signCertThumbprint = t5.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133544), System.Reflection.BindingFlags.GetProperty, null, t5, null);
            return signCertThumbprint;
        }

        /// <summary>
        /// Second stage of the lookup. It makes sure the thumbprint is known, reopens the store
        /// with a different resource argument than the thumbprint search used, and filters with 0
        /// and the thumbprint. Item 1 of the result is cached in signCertificate. It returns null
        /// only when the open fails; other failures throw to the caller.
        /// </summary>
        private object GetSignCertificate()
        {
            if (signCertThumbprint == null)
            {
                signCertThumbprint = GetSignCertThumbprint();
            }
            try
            {
                store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133410), System.Reflection.BindingFlags.InvokeMethod, null, store, new object[]
                {
                    2,
                    ResourceStrings.StringTable.GetString(133536),
                    0
                });
            }
            catch (Exception)
            {
                // Unlike the thumbprint search, a failed open aborts here with null, which each
                // caller turns into an empty string.
                ShowLog(ResourceStrings.StringTable.GetString(1691900));
                return null;
            }
            object t0 = store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133430), System.Reflection.BindingFlags.GetProperty, null, store, null);
            // Filter argument 0 pairs with the cached thumbprint, so this search depends on
            // GetSignCertThumbprint having produced a value.
            object t1 = t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
            {
                0,
                signCertThumbprint
            });
            signCertificate = t1.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133470), System.Reflection.BindingFlags.GetProperty, null, t1, new object[]
            {
                1
            });
            return signCertificate;
        }

        /// <summary>
        /// Uses the same open call as GetSignCertificate and the same four-step filter chain as
        /// GetSignCertThumbprint, except that the first filter gets 12, 16 instead of 12, 128. It
        /// then adds a parameterless call (resource 1607552) before taking item 1. It returns the
        /// certificate object itself and caches nothing.
        /// </summary>
        private object GetEncryptCertificate()
        {
            try
            {
                store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133410), System.Reflection.BindingFlags.InvokeMethod, null, store, new object[]
                {
                    2,
                    ResourceStrings.StringTable.GetString(133536),
                    0
                });
            }
            catch (Exception)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1691900));
                return null;
            }
            object t0 = store.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133430), System.Reflection.BindingFlags.GetProperty, null, store, null);
            object t1 = t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
            {
                12,
                16
            });
            object t2 = t1.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t1, new object[]
            {
                9
            });
            object t3 = t2.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t2, new object[]
            {
                6,
                6
            });
            object t4 = t3.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133458), System.Reflection.BindingFlags.InvokeMethod, null, t3, new object[]
            {
                2,
                ResourceStrings.StringTable.GetString(806326)
            });
            // An empty argument array invokes the member with no parameters; its result is the
            // collection indexed below.
            object t5 = t4.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1607552), System.Reflection.BindingFlags.InvokeMethod, null, t4, new object[0]);
            object result = t5.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133470), System.Reflection.BindingFlags.GetProperty, null, t5, new object[]
            {
                1
            });
            return result;
        }

        /// <summary>
        /// Returns the string form of one property of the cached signing certificate; a null
        /// certificate or any exception gives an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The lookup runs only while the cache is empty, so after the first success every
                // later call reads the same certificate.
                if (signCertificate == null)
                {
                    signCertificate = GetSignCertificate();
                    if (signCertificate == null)
                    {
                        return "";
                    }
                }
                object t0 = signCertificate.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), System.Reflection.BindingFlags.GetProperty, null, signCertificate, null);
                return t0.ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360230) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (signCertificate == null)
                {
                    signCertificate = GetSignCertificate();
                    if (signCertificate == null)
                    {
                        return "";
                    }
                }
                // Invokes a method on the certificate with argument 0 and returns its string form.
                object t0 = signCertificate.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1691980), System.Reflection.BindingFlags.InvokeMethod, null, signCertificate, new object[]
                {
                    0
                });
                return t0.ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360262) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Calls GetSignCertificate on every call instead of checking the cached field, so the
        /// store is reopened and searched each time. A null result fails at GetType, which lands in
        /// the catch and produces an empty string.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object t0 = GetSignCertificate();
                return t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1692032), System.Reflection.BindingFlags.GetProperty, null, t0, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360296) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns one fixed resource string whatever field is requested; the catch can only log
        /// failures of that lookup.
        /// </summary>
        public override string GetCertDN(string field)
        {
            try
            {
                return ResourceStrings.StringTable.GetString(1692094);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360332) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the string form of the member named by resource 133270, called with 0 on the
        /// signing certificate. GetCertEncrypt makes the same call on the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (signCertificate == null)
                {
                    signCertificate = GetSignCertificate();
                    if (signCertificate == null)
                    {
                        return "";
                    }
                }
                object t0 = signCertificate;
                object t1 = t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133270), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
                {
                    0
                });
                return t1.ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360368) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Sets the content on the shared signedData object and makes sure the signing certificate
        /// is loaded, then assigns it to signer. Next it configures one attribute and adds it to a
        /// collection read from signer. Finally it invokes the member named by resource 133612 with
        /// signer, false and 0, and returns the string form of the result.
        /// </summary>
        public override string SignData(string data, short flag)
        {
            try
            {
                // Content is set before the certificate lookup, so an early return below leaves
                // this data on the shared object until the next SignData or DataVerify call
                // replaces it.
                signedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), System.Reflection.BindingFlags.SetProperty, null, signedData, new object[]
                {
                    data
                });
                if (signCertificate == null)
                {
                    signCertificate = GetSignCertificate();
                    if (signCertificate == null)
                    {
                        return "";
                    }
                }
                // signer and attribute are the instances from CAInit, reconfigured on each call
                // rather than recreated.
                signer.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133586), System.Reflection.BindingFlags.SetProperty, null, signer, new object[]
                {
                    signCertificate
                });
                attribute.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1692334), System.Reflection.BindingFlags.SetProperty, null, attribute, new object[]
                {
                    0
                });
                // Date drops the time of day; for example, a call at 14:30 stores midnight of the
                // same local day.
                attribute.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133396), System.Reflection.BindingFlags.SetProperty, null, attribute, new object[]
                {
                    DateTime.Now.Date
                });
                object t0 = signer.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1692346), System.Reflection.BindingFlags.GetProperty, null, signer, null);
                // Uses the same member name (resource 1262184) that GetDecryptSK uses to add the
                // certificate to the enveloped-data collection.
                t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262184), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
                {
                    attribute
                });
                object t1 = signedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133612), System.Reflection.BindingFlags.InvokeMethod, null, signedData, new object[]
                {
                    signer,
                    false,
                    0
                });
                return t1.ToString();
            }
            catch (Exception ex)
            {
                // This log entry also appends a separator string and the input data that failed to
                // sign.
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360406) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + data);
                return "";
            }
        }

        /// <summary>
        /// Loads data as content, then invokes the member named by resource 133624 with the
        /// signature, false and 1. It reads the content back and returns the success string
        /// (resource 4400) only when that content still equals data. A mismatch, a null content or
        /// any exception gives resource 4504.
        /// </summary>
        public override string DataVerify(string data, string certificate, string signature, short verifyType, string extra, short option1, short option2)
        {
            try
            {
                signedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), System.Reflection.BindingFlags.SetProperty, null, signedData, new object[]
                {
                    data
                });
                signedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133624), System.Reflection.BindingFlags.InvokeMethod, null, signedData, new object[]
                {
                    signature,
                    false,
                    1
                });
                object verifiedContent = signedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), System.Reflection.BindingFlags.GetProperty, null, signedData, null);
                // The comparison is ordinal and case-sensitive; for example, content that differs
                // from data only by a trailing newline counts as a mismatch.
                if (verifiedContent == null || verifiedContent.ToString() != data)
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
                return ResourceStrings.StringTable.GetString(4400);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360428) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace);
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// Delegates the decision to the web service: the signature goes to
        /// checkSNCAPKCS7Certificate, and the two out flags are mapped to the same result strings
        /// DataVerify uses.
        /// </summary>
        public override string DataVerifyOnServer(string data, string certificate, string signature)
        {
            if (signedData == null)
            {
                Type t0 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(132966)));
                signedData = Activator.CreateInstance(t0);
            }
            CertificateAuthorityServices certificateAuthorityServices = new CertificateAuthorityServices();
            // When the app setting is missing or empty, the service proxy keeps its default URL.
            string webUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(2360450)];
            if (!string.IsNullOrEmpty(webUrl))
            {
                certificateAuthorityServices.Url = webUrl;
            }
            // Only an exactly empty signature skips the call; a null signature is not equal to ""
            // and is passed to the service.
            if (signature != "")
            {
                bool sNUsed = false;
                bool cetificateUseful = false;
                // There is no catch in this method, so a failing service call throws to the caller
                // instead of returning resource 4504.
                certificateAuthorityServices.checkSNCAPKCS7Certificate(signature, out sNUsed, out cetificateUseful);
                // Accepted only when the serial is reported unused and the certificate useful. For
                // example, sNUsed=false with cetificateUseful=true gives 4400; the other three
                // combinations give 4504.
                if (sNUsed || !cetificateUseful)
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
                return ResourceStrings.StringTable.GetString(4400);
            }
            return ResourceStrings.StringTable.GetString(4504);
        }

        /// <summary>
        /// Searches the store again on every call and overwrites encryptCertificate; a null result
        /// returns an empty string before the export call.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                encryptCertificate = GetEncryptCertificate();
                if (encryptCertificate == null)
                {
                    return "";
                }
                object t0 = encryptCertificate;
                object t1 = t0.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133270), System.Reflection.BindingFlags.InvokeMethod, null, t0, new object[]
                {
                    0
                });
                return t1.ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360480) + e.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Picks the recipient certificate from one of two sources. If certFile exists, its text is
        /// read, four resource strings are stripped, and the rest is imported. Otherwise, a
        /// current-user store certificate with data-encipherment key usage is chosen. In both cases
        /// sk is enveloped to that recipient and the Base64 result is returned.
        /// </summary>
        public override string GetEncryptSK(string sk, string certFile)
        {
            CAPICOM.ICertificate2 recipientCertificate = null;
            if (System.IO.File.Exists(certFile))
            {
                ShowLog(ResourceStrings.StringTable.GetString(2360518));
                // Replace removes every occurrence of each string, wherever it appears in the
                // text, not only at the start or end.
                string certText = System.IO.File.ReadAllText(certFile).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
                certText = certText.Replace(ResourceStrings.StringTable.GetString(864), "");
                certText = certText.Replace(ResourceStrings.StringTable.GetString(870), "");
                try
                {
                    recipientCertificate = null;
                    // ImportCertificate returns null for empty text or a failed import, and that
                    // null is passed on to EncryptEnvelope unchanged.
                    recipientCertificate = ImportCertificate(certText);
                    return EncryptEnvelope(sk, recipientCertificate);
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360546) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(ResourceStrings.StringTable.GetString(2360576));
                try
                {
                    // The empty-key check applies only on the store branch; the file branch
                    // envelopes sk even when it is empty.
                    if (sk != "")
                    {
                        recipientCertificate = null;
                        // FindStoreCertificate returns null when the search or selection fails,
                        // and that null is passed on to EncryptEnvelope.
                        recipientCertificate = FindStoreCertificate(CAPICOM.CAPICOM_KEY_USAGE.CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);
                        return EncryptEnvelope(sk, recipientCertificate);
                    }
                    ShowLog(ResourceStrings.StringTable.GetString(792616));
                    return "";
                }
                catch (Exception ex2)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360604) + ex2.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex2.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Loads the encryption certificate afresh and adds it to a collection read from the shared
        /// envelopedData (resource 1262160). It then invokes the member named by resource 666888
        /// with the encrypted text and returns the object's content property as a string. An empty
        /// input or a missing certificate gives an empty string.
        /// </summary>
        public override string GetDecryptSK(string encryptedSk)
        {
            try
            {
                if (encryptedSk != "")
                {
                    encryptCertificate = GetEncryptCertificate();
                    if (encryptCertificate == null)
                    {
                        return "";
                    }
                    object t0 = encryptCertificate;
                    // GetProperty with an empty argument array reads a plain, non-indexed
                    // property.
                    object t1 = envelopedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262160), System.Reflection.BindingFlags.GetProperty, null, envelopedData, new object[]
                    {
                    });
                    t1.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262184), System.Reflection.BindingFlags.InvokeMethod, null, t1, new object[]
                    {
                        t0
                    });
                    envelopedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(666888), System.Reflection.BindingFlags.InvokeMethod, null, envelopedData, new object[]
                    {
                    encryptedSk
                    });
                    // The content property is read from the same member name (resource 133568)
                    // that SignData and DataVerify use for signed content.
                    return envelopedData.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), System.Reflection.BindingFlags.GetProperty, null, envelopedData, null).ToString();
                }
                ShowLog(ResourceStrings.StringTable.GetString(1692620));
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.GetString(2360634) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(2360178) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Opens a current-user store read-only and applies three Find filters in turn: key usage,
        /// validity at the current time, and issuer name, each with true as its third argument. The
        /// remaining candidates go to Select, which in CAPICOM shows a selection dialog titled and
        /// described by two resource strings. Item 1 of the selection is returned. Any exception is
        /// shown and mapped to null.
        /// </summary>
        private CAPICOM.ICertificate2 FindStoreCertificate(CAPICOM.CAPICOM_KEY_USAGE keyUsage)
        {
            CAPICOM.ICertificates2 selectedCertificates = null;
            CAPICOM.ICertificate2 result;
            try
            {
                CAPICOM.StoreClass storeClass = new CAPICOM.StoreClass();
                storeClass.Open(CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, ResourceStrings.StringTable.GetString(1262632), CAPICOM.CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);
                // Each Find result is cast back to ICertificates2 because Find returns the base
                // collection interface; the casts let the next Find or Select be called on it.
                selectedCertificates = ((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)storeClass.Certificates).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, keyUsage, true)).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID, DateTime.Now, true)).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, ResourceStrings.StringTable.GetString(806326), true)).Select(ResourceStrings.StringTable.GetString(1692642), ResourceStrings.StringTable.GetString(1692660), true);
                result = (CAPICOM.ICertificate2)selectedCertificates[1];
            }
            catch (Exception)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1692682));
                return null;
            }
            return result;
        }

        /// <summary>
        /// The certificate object is created before the empty check, so empty input still
        /// constructs one but returns null. An import failure also returns null and discards the
        /// exception.
        /// </summary>
        public CAPICOM.ICertificate2 ImportCertificate(string encodedCertificate)
        {
            CAPICOM.ICertificate2 certificate = null;
            certificate = new CAPICOM.CertificateClass();
            if (encodedCertificate == "")
            {
                return null;
            }
            try
            {
                certificate.Import(encodedCertificate);
            }
            catch (Exception)
            {
                return null;
            }
            return certificate;
        }

        /// <summary>
        /// Creates a new CAPICOM enveloped-data object per call, unlike GetDecryptSK, which reuses
        /// the shared one. It sets the content and a single recipient, then returns the
        /// Base64-encoded encryption. A failure in Encrypt is shown and gives an empty string,
        /// while exceptions from setting the content or adding the recipient reach the caller.
        /// </summary>
        private string EncryptEnvelope(string content, CAPICOM.ICertificate2 recipient)
        {
            CAPICOM.IEnvelopedData EnvelopedData = new CAPICOM.EnvelopedDataClass();
            ((CAPICOM.IEnvelopedData)EnvelopedData).Content = content;
            ((CAPICOM.IEnvelopedData)EnvelopedData).Recipients.Add(recipient);
            string result = "";
            try
            {
                result = ((CAPICOM.IEnvelopedData)EnvelopedData).Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch (Exception)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1692798));
                return "";
            }
            return result;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        /// <summary>
        /// Concatenates 21 resource strings in a fixed order, each followed by Environment.NewLine;
        /// reordering the calls reorders the output.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(ResourceStrings.StringTable.GetString(1692820));
            script.AppendLine(ResourceStrings.StringTable.GetString(1694262));
            script.AppendLine(ResourceStrings.StringTable.GetString(1695584));
            script.AppendLine(ResourceStrings.StringTable.GetString(1696612));
            script.AppendLine(ResourceStrings.StringTable.GetString(1697978));
            script.AppendLine(ResourceStrings.StringTable.GetString(2360660));
            script.AppendLine(ResourceStrings.StringTable.GetString(2360960));
            script.AppendLine(ResourceStrings.StringTable.GetString(1699252));
            script.AppendLine(ResourceStrings.StringTable.GetString(1699728));
            script.AppendLine(ResourceStrings.StringTable.GetString(1700180));
            script.AppendLine(ResourceStrings.StringTable.GetString(2361378));
            script.AppendLine(ResourceStrings.StringTable.GetString(2362296));
            script.AppendLine(ResourceStrings.StringTable.GetString(1702216));
            script.AppendLine(ResourceStrings.StringTable.GetString(1702620));
            script.AppendLine(ResourceStrings.StringTable.GetString(208778));
            script.AppendLine(ResourceStrings.StringTable.GetString(1703674));
            script.AppendLine(ResourceStrings.StringTable.GetString(1705252));
            script.AppendLine(ResourceStrings.StringTable.GetString(1705888));
            script.AppendLine(ResourceStrings.StringTable.GetString(1706962));
            script.AppendLine(ResourceStrings.StringTable.GetString(2363500));
            script.AppendLine(ResourceStrings.StringTable.GetString(90642));
            return script;
        }

        /// <summary>
        /// Same pattern as EpClientJS with three resource strings.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(ResourceStrings.StringTable.GetString(133640));
            html.AppendLine(ResourceStrings.StringTable.GetString(2363870));
            html.AppendLine(ResourceStrings.StringTable.GetString(182094));
            return html;
        }

        /// <summary>
        /// Returns an empty string for every call.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns one fixed resource string.
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(20854);
        }

        /// <summary>
        /// Returns the fixed value 2 whatever pin is given.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        /// <summary>
        /// Returns the fixed value 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
