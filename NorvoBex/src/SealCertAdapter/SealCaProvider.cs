/*
 * Wraps two certificate back ends behind the overridden members of NorvoBex.SELBEVEX.SELBEVEXImp:
 * an EpCertToolLib certificate collection (certMode 1) and a COM sign client called by name
 * through reflection (certMode 2). CAInit creates both objects. CertInit runs DetectCertMode and
 * loads the certificates or the client's certificate text, and the getters, signing, verification
 * and encryption methods then branch on certMode and reuse that cached state. GetSealInfo repeats
 * detection on its own and turns seal images, read locally or fetched over HTTP, into JSON.
 * CheckCert combines a signed timestamp post, an online registration and a LocalMachine registry
 * marker kept by LicenseChecker, and EpClientJS emits page script built from configuration.
 */
namespace SealCertAdapter {
    /// <summary>
    /// Instance fields hold the state of one certificate session and are read and written without
    /// locking; only RegisterCertOnline takes the static syncRoot. Most members catch every
    /// exception, log it and return an empty string, 0 or a fixed table string instead of throwing,
    /// so callers learn of a failure only from the returned value.
    /// </summary>
    internal class SealCaProvider : NorvoBex.SELBEVEX.SELBEVEXImp {
        /// <summary>
        /// Back end selector. 1 uses signCert and encryptCert from the EpCertToolLib collection, 2
        /// uses the COM signClient, and -1 is what DetectCertMode returns after an exception.
        /// Mode-based getters test only 1 and 2, so with -1 they fall through both branches and
        /// return an empty string. The constructor starts at 1, so getters called before CertInit
        /// take the collection path.
        /// </summary>
        private int certMode;
        /// <summary>
        /// Certificate text that ReadCertContent reads from signClient in mode 2. An empty string
        /// means no certificate: InitSignClient resets it to empty, ReadCertContent stores empty on
        /// failure, and CertInit and GetSealInfo stop when it is empty.
        /// </summary>
        private string certContent;
        /// <summary>
        /// COM object created from the CLSID string at table key 276702 and reached only through
        /// Type.InvokeMember. Its method names are therefore resolved at run time, and a wrong name
        /// or argument list shows up only as an exception inside the calling method's catch.
        /// </summary>
        private object signClient;
        /// <summary>
        /// Signing certificate picked by LoadSignCert; every successful call replaces it. Mode-1
        /// getters call LoadSignCert only when it is null, so once it is set it is reused until
        /// CAClose or the next explicit load.
        /// </summary>
        private EpCertToolLib.CertificateX signCert;
        /// <summary>
        /// Encryption certificate picked by LoadEncryptCert. GetCertEncrypt loads it only when it
        /// is null, while GetCertSKID, GetDecryptSK and the no-file branch of GetEncryptSK reload
        /// it on every call.
        /// </summary>
        private EpCertToolLib.CertificateX encryptCert;
        /// <summary>
        /// One collection object serves both loaders, DataVerify, DataVerifyOnServer and
        /// GetEncryptSK. Because LoadSignCert and LoadEncryptCert share it, each rewrites every
        /// filter property before Load instead of relying on what the other left behind.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certCollection;
        /// <summary>
        /// Parts of the unitData passed to CertInit, split on '@'. The constructor seeds two empty
        /// strings so indexes 0 and 1 exist before CertInit runs, and an empty unitData leaves the
        /// current array untouched. CheckCert, SubmitTimestampCheck and RegisterCertOnline read
        /// these entries.
        /// </summary>
        private string[] unitInfo;
        /// <summary>
        /// Set by CertInit in mode 2 when the client's issuer contains table key 1556170. Together
        /// with toolIssuerMatched it sends CheckCert down its timestamp and registration path;
        /// nothing in this class sets either flag back to false.
        /// </summary>
        private bool comIssuerMatched;
        /// <summary>
        /// Mode-1 counterpart of comIssuerMatched, set by CertInit from the issuer of the loaded
        /// sign certificate.
        /// </summary>
        private bool toolIssuerMatched;
        /// <summary>
        /// Serial number from the last GetCertSN call that did not throw. CheckCert hands it to
        /// LicenseChecker, which looks the serial up itself when this is still empty.
        /// </summary>
        private string lastCertSN;
        /// <summary>
        /// Raised by DetectCertMode when the subject tag equals a fixed value. It forces mode 1
        /// and, in CertInit, stops the second issuer test from setting toolIssuerMatched. Only
        /// assignments to true exist, so it stays true for the life of the instance.
        /// </summary>
        private bool specialSubject;
        /// <summary>
        /// First capture group of the table regex applied to the sign certificate subject in
        /// DetectCertMode; empty when the pattern does not match.
        /// </summary>
        private string subjectTag;
        private System.Windows.Forms.Form hostForm;
        private AxZJGGZYPDFSignatureLib.AxZJGGZYPDFPlugInCtrl pdfPluginCtrl;
        /// <summary>
        /// Static lock shared by every SealCaProvider instance, created in the static constructor
        /// and used only by RegisterCertOnline around payload building and logging.
        /// </summary>
        private static readonly object syncRoot;

        /// <summary>
        /// Fixed provider id. LicenseChecker.IsRegistered passes the same 107 to CAInit, although
        /// CAInit does not read its argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 107;
        }

        /// <summary>
        /// Issuer list for the COM client: the configured app setting, or a fixed table string when
        /// the setting is missing or empty. InitSignClient and EpClientJS split the result on ';'
        /// and emit one XML item per piece.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetIssuer() {
            string issuer = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1516000)];
            // IsNullOrEmpty covers both an absent key, for which AppSettings returns null, and a
            // key present with an empty value.
            if (string.IsNullOrEmpty(issuer)) {
                issuer = ResourceHost.StringTable.Get(1516020);
            }
            return issuer;
        }

        /// <summary>
        /// Substring filter that both certificate loaders apply through CF_Issuer_Contains and that
        /// EpClientJS writes twice into the script. It falls back to a table string the same way
        /// GetIssuer does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetIssuerFilter() {
            string filter = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1518650)];
            if (string.IsNullOrEmpty(filter)) {
                filter = ResourceHost.StringTable.Get(1551994);
            }
            return filter;
        }

        /// <summary>
        /// Selects the signing certificate from the shared collection. The filters are reapplied on
        /// each call and Load returns the match count: zero gives false, exactly one match is taken
        /// directly, and any other count calls SelectCertificateDialog, whose result is stored.
        /// Quiet is set on the chosen certificate as well as on the collection. Any exception
        /// returns false, including the one raised by a null collection after CAClose or after a
        /// failed collection step in CAInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadSignCert() {
            try {
                ((EpCertToolLib.ICertificateCollectionX)certCollection).Quiet = 1;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CryptoInterface = 3;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).ProviderModuleName = ResourceHost.StringTable.Get(1555414);
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CF_KeyUsage = 32;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CF_Issuer_Contains = GetIssuerFilter();
                // Key usage 32 here, against 16 in LoadEncryptCert, is the only filter that
                // differs, so the two loaders can pick different certificates from the same
                // provider module.
                int count = ((EpCertToolLib.ICertificateCollectionX)certCollection).Load();
                if (count == 0) {
                    return false;
                }
                // Only 0 and 1 are tested, so a negative count from Load also reaches the dialog
                // branch.
                if (count == 1) {
                    signCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).GetAt(0);
                    ((EpCertToolLib.ICertificateX)signCert).Quiet = 1;
                    return true;
                } else {
                    // With several matches every call reaches SelectCertificateDialog again.
                    // Callers that load only when signCert is null therefore avoid repeating it.
                    signCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).SelectCertificateDialog();
                    ((EpCertToolLib.ICertificateX)signCert).Quiet = 1;
                    return true;
                }
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Same steps as LoadSignCert with key usage 16, storing the pick in encryptCert. CertInit,
        /// GetSealInfo, GetCertEncrypt, GetCertSKID, GetEncryptSK and GetDecryptSK call it, and
        /// with several matching certificates each call reaches SelectCertificateDialog again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadEncryptCert() {
            try {
                ((EpCertToolLib.ICertificateCollectionX)certCollection).Quiet = 1;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CryptoInterface = 3;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).ProviderModuleName = ResourceHost.StringTable.Get(1555414);
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CF_KeyUsage = 16;
                ((EpCertToolLib.ICertificateCollectionX)certCollection).CF_Issuer_Contains = GetIssuerFilter();
                int count = ((EpCertToolLib.ICertificateCollectionX)certCollection).Load();
                if (count == 0) {
                    return false;
                }
                if (count == 1) {
                    encryptCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).GetAt(0);
                    ((EpCertToolLib.ICertificateX)encryptCert).Quiet = 1;
                    return true;
                } else {
                    encryptCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).SelectCertificateDialog();
                    ((EpCertToolLib.ICertificateX)encryptCert).Quiet = 1;
                    return true;
                }
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Creates the back-end objects. A failure creating the EpCertToolLib collection is
        /// swallowed so the COM path can still start, and certCollection keeps its previous value.
        /// The sign client is then created from its CLSID and configured by InitSignClient. The
        /// method returns 1 only when that configuration succeeds; a false result or any exception
        /// gives 0, and an exception is logged with its message and stack trace. caType is not
        /// read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int caType) {
            try {
                try {
                    certCollection = new EpCertToolLib.CertificateCollectionXClass();
                } catch (System.Exception) {
                }
                // A malformed CLSID string makes new Guid throw, and a class that cannot be
                // instantiated fails in CreateInstance. Both end in the outer catch and return 0.
                System.Type clientType = System.Type.GetTypeFromCLSID(new System.Guid(ResourceHost.StringTable.Get(276702)));
                signClient = System.Activator.CreateInstance(clientType);
                if (InitSignClient()) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572478) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Chooses the back end. A device serial whose first two characters equal a table string
        /// yields 1 at once. Otherwise LoadSignCert runs: with no certificate the result is 2, and
        /// with one the result is 1 only when its issuer exactly equals one of four fixed strings
        /// or its subject tag marks it special, else 2. Any exception outside the serial read
        /// returns -1. As side effects it replaces signCert and sets subjectTag and possibly
        /// specialSubject.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int DetectCertMode() {
            try {
                string devSN = "";
                try {
                    // A missing or failing HSICCERTXLib device leaves devSN empty instead of
                    // aborting, so detection falls through to the certificate checks.
                    devSN = new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
                } catch (System.Exception) {
                    devSN = "";
                }
                // The length guard keeps Substring from throwing. A serial of "" or one character
                // skips straight to LoadSignCert, while "AB123" compares "AB" with the table
                // string.
                if (devSN.Length >= 2 && devSN.Substring(0, 2) == ResourceHost.StringTable.Get(85174)) {
                    return 1;
                }
                if (LoadSignCert()) {
                    // Groups[1].Value is an empty string when the pattern does not match, so
                    // subjectTag becomes empty rather than null.
                    subjectTag = System.Text.RegularExpressions.Regex.Match(((EpCertToolLib.ICertificateX)signCert).Subject, ResourceHost.StringTable.Get(1555534)).Groups[1].Value;
                    if (subjectTag == ResourceHost.StringTable.Get(1555560)) {
                        specialSubject = true;
                    }
                    // Issuers are compared with ==, so a certificate whose issuer merely contains
                    // one of these strings still gets mode 2 unless specialSubject is set.
                    if (((EpCertToolLib.ICertificateX)signCert).Issuer == ResourceHost.StringTable.Get(1555572) || ((EpCertToolLib.ICertificateX)signCert).Issuer == ResourceHost.StringTable.Get(1555676) || ((EpCertToolLib.ICertificateX)signCert).Issuer == ResourceHost.StringTable.Get(1555834) || specialSubject || ((EpCertToolLib.ICertificateX)signCert).Issuer == ResourceHost.StringTable.Get(1572510)) {
                        return 1;
                    } else {
                        return 2;
                    }
                } else {
                    // When no sign certificate is found in the collection, the COM client is used.
                    return 2;
                }
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572588) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Drops the references to both back ends and both certificates. certMode, certContent and
        /// the issuer flags keep their values, so after CAClose mode-1 getters fail inside
        /// LoadSignCert on the null collection, log the error and return empty until CAInit runs
        /// again. DataVerify and DataVerifyOnServer recreate the collection when needed, and
        /// DataVerifyOnServer and GetSealInfo recreate the client.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose() {
            certCollection = null;
            signCert = null;
            encryptCert = null;
            signClient = null;
        }

        /// <summary>
        /// Configures signClient with the issuer list. Each ';'-separated piece of GetIssuer
        /// becomes an item element with a name child holding the issuer and a type child holding
        /// the value ZhengShuType returns. The XML is encoded with a named code page, converted to
        /// base64 and passed to the client, followed by a second client call. Return values are
        /// only converted with ToString, so success means that no exception occurred. Errors go to
        /// ShowLog and return false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InitSignClient() {
            try {
                // Split keeps empty pieces: "A;B;" gives three items, the last with an empty name.
                string[] issuers = GetIssuer().Split(new char[] { ';' });
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlElement root = doc.CreateElement(ResourceHost.StringTable.Get(1367466));
                doc.AppendChild(root);
                for (int idx = 0; idx < issuers.Length; idx++) {
                    System.Xml.XmlElement item = doc.CreateElement(ResourceHost.StringTable.Get(1367494));
                    root.AppendChild(item);
                    System.Xml.XmlElement nameNode = doc.CreateElement(ResourceHost.StringTable.Get(1367520));
                    nameNode.InnerText = issuers[idx];
                    item.AppendChild(nameNode);
                    System.Xml.XmlElement typeNode = doc.CreateElement(ResourceHost.StringTable.Get(1367536));
                    typeNode.InnerText = ResourceHost.StringTable.Get(70508);
                    item.AppendChild(typeNode);
                }
                // The document has no XML declaration, so the named encoding affects only these
                // bytes. Encoding.GetEncoding throws for an unknown name, and the catch then
                // returns false.
                byte[] xmlBytes = System.Text.Encoding.GetEncoding(ResourceHost.StringTable.Get(1367548)).GetBytes(doc.InnerXml.ToString());
                string xmlBase64 = System.Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
                // Passes the base64 XML with a second argument of 0; the returned string is
                // discarded.
                signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(1367564), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { xmlBase64, 0 }).ToString();
                // Second client call with a fixed table argument. DataVerifyOnServer invokes the
                // same method name with the configured service URL instead.
                signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(729580), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { ResourceHost.StringTable.Get(736878) }).ToString();
                // Cleared so that mode-2 checks see no certificate until ReadCertContent fetches
                // one again.
                certContent = "";
                return true;
            } catch (System.Exception ex) {
                ShowLog(ResourceHost.StringTable.Get(1572628) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Prepares a certificate session. unitData is split on '@' into unitInfo and logged, then
        /// DetectCertMode sets certMode. Mode 1 needs both certificates to load and may then set
        /// toolIssuerMatched; mode 2 needs non-empty content from the client and may set
        /// comIssuerMatched. Any other mode, including -1 from a failed detection, still returns 1.
        /// certType and extra are not read, and exceptions are logged and return 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int certType, string unitData, string extra) {
            try {
                if (!string.IsNullOrEmpty(unitData)) {
                    // "U1@U2" yields {"U1","U2"}. A value without '@' yields a single element, and
                    // CheckCert's read of unitInfo[1] then throws into its catch. An empty or null
                    // unitData keeps the previous array.
                    unitInfo = unitData.Split(new char[] { '@' });
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1556034) + unitData);
                } else {
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1556066));
                }
                certMode = DetectCertMode();
                if (certMode == 1) {
                    // DetectCertMode has already loaded the sign certificate, so this loads it a
                    // second time. With several matching certificates SelectCertificateDialog runs
                    // again, and its second result is the one kept.
                    if (LoadSignCert() && LoadEncryptCert()) {
                        // && binds tighter than ||, so this reads A || (B && !specialSubject). An
                        // issuer containing key 1556104 always matches, while one containing only
                        // key 1556148 matches only for a non-special subject. GetCertDN returns
                        // the issuer and ignores its argument.
                        if (GetCertDN("").Contains(ResourceHost.StringTable.Get(1556104)) || GetCertDN("").Contains(ResourceHost.StringTable.Get(1556148)) && !specialSubject) {
                            toolIssuerMatched = true;
                        }
                        return 1;
                    } else {
                        return 0;
                    }
                } else if (certMode == 2) {
                    // Fills certContent from the client; an empty result ends the setup with 0.
                    ReadCertContent();
                    if (certContent == "") {
                        return 0;
                    }
                    if (GetCertDN("").Contains(ResourceHost.StringTable.Get(1556170))) {
                        comIssuerMatched = true;
                    }
                }
                // Reached after a successful mode-2 check and also for any mode other than 1 or 2.
                return 1;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572660) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the client's certificate text into certContent and stores an empty string on any
        /// failure, so that CertInit and GetSealInfo can test for empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadCertContent() {
            try {
                certContent = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286420), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
            } catch (System.Exception) {
                certContent = "";
            }
        }

        /// <summary>
        /// Serial number of the active certificate: signCert in mode 1, loaded on demand, or a
        /// client call in mode 2. The value, which is empty for other modes, is also cached in
        /// lastCertSN for CheckCert. On an exception the cache keeps its earlier value and an empty
        /// string is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
                string serialNumber = "";
                if (certMode == 1) {
                    if (signCert == null) {
                        LoadSignCert();
                    }
                    serialNumber = ((EpCertToolLib.ICertificateX)signCert).SerialNumber;
                } else if (certMode == 2) {
                    serialNumber = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286090), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                lastCertSN = serialNumber;
                return serialNumber;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572692) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unit name derived from the certificate. Mode 1 parses GetCertConext's text with
        /// X509Certificate2 and, for two issuer markers, takes the second '@' field of the subject,
        /// otherwise the tool certificate's FriendlyName. Mode 2 branches on the client's issuer.
        /// One marker takes the third '@' field of the subject. A second marker either returns the
        /// subject as is or extracts and trims a name from a client-parsed subject. Any other
        /// issuer takes the text before the first comma. Index and substring errors are caught and
        /// give an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
                string unitName = "";
                if (certMode == 1) {
                    string name = "";
                    // The UTF-8 bytes of the certificate text go straight to the X509Certificate2
                    // constructor. If GetCertConext returned an empty string after its own
                    // failure, the constructor throws and the method returns empty.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext()));
                    string subject = cert.Subject;
                    // An empty subject leaves unitName empty.
                    if (!string.IsNullOrEmpty(subject)) {
                        if (cert.Issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556258)) || cert.Issuer.ToUpper().Contains(ResourceHost.StringTable.Get(495962))) {
                            // Subject "CN=A@B@C" splits into {"CN=A","B","C"} and yields "B". A
                            // subject without '@' throws IndexOutOfRangeException, which is caught
                            // below.
                            name = subject.Split(new char[] { '@' })[1];
                        } else {
                            if (signCert == null) {
                                LoadSignCert();
                            }
                            // FriendlyName of the EpCertToolLib certificate is used when neither
                            // marker appears in the uppercased issuer.
                            name = ((EpCertToolLib.ICertificateX)signCert).FriendlyName;
                            unitName = name;
                        }
                        unitName = name;
                    }
                } else if (certMode == 2) {
                    string subjectName = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286172), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                    string issuer = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286214), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                    if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410))) {
                        // Index 2 is the third '@' field: "X@Y@Z@W" gives "Z", and fewer than
                        // three fields throw into the catch.
                        unitName = subjectName.Split(new char[] { '@' })[2];
                    } else if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556170))) {
                        // The issuer is uppercased before every Contains test here, so a table
                        // marker matches only through its uppercase form.
                        if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556270))) {
                            unitName = subjectName;
                        } else {
                            // The certificate text is fetched again, and a client call with
                            // argument 2 returns the subject string to search.
                            string content = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286420), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                            subjectName = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(324606), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { content, 2 }).ToString();
                            // Takes the text from the last occurrence of the table marker to the
                            // end. If the marker is absent, LastIndexOf gives -1 and Substring
                            // throws into the catch.
                            unitName = subjectName.Substring(subjectName.LastIndexOf(ResourceHost.StringTable.Get(451360)), subjectName.Length - subjectName.LastIndexOf(ResourceHost.StringTable.Get(451360)));
                            // Keeps the piece before the first comma, and the next line drops its
                            // first two characters: a tail "QRName Co,S=1" becomes "QRName Co" and
                            // then "Name Co". A piece shorter than two characters throws.
                            unitName = unitName.Split(new char[] { ',' })[0];
                            unitName = unitName.Substring(2, unitName.Length - 2);
                            // TrimUnitName receives the uppercased issuer to decide whether suffix
                            // trimming applies.
                            unitName = TrimUnitName(issuer.ToUpper(), unitName);
                        }
                    } else {
                        // "CN=Name,O=Org" yields "CN=Name"; the attribute prefix is kept.
                        unitName = subjectName.Split(new char[] { ',' })[0];
                    }
                }
                return unitName;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572728) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Strips trailing parts from a unit name unless the issuer contains either of two exempt
        /// markers. When the first case-insensitive pattern matches anywhere in the name, the last
        /// six characters are cut. When the second pattern matches and its text differs from a
        /// fixed value, the length of the match plus two characters is cut from the end. A cut
        /// longer than the name throws, and the catch returns the name as trimmed so far.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string TrimUnitName(string issuer, string name) {
            try {
                if (!issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556334)) && !issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556346))) {
                    System.Text.RegularExpressions.Match match = new System.Text.RegularExpressions.Regex(ResourceHost.StringTable.Get(1556358), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Match(name);
                    if (match.Success) {
                        // The six characters always come off the end, wherever the match was
                        // found.
                        name = name.Substring(0, name.Length - 6);
                    }
                    match = new System.Text.RegularExpressions.Regex(ResourceHost.StringTable.Get(1556380), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Match(name);
                    if (match.Success) {
                        string suffix = match.Value;
                        if (!ResourceHost.StringTable.Get(1556436).Equals(suffix)) {
                            // Example: a 20-character name with a 4-character match keeps its
                            // first 14 characters (20 - 4 - 2).
                            name = name.Substring(0, name.Length - suffix.Length - 2);
                        }
                    }
                    return name;
                } else {
                    return name;
                }
            } catch (System.Exception) {
                return name;
            }
        }

        /// <summary>
        /// Expiry of the active certificate as text: NotAfterSystemTime from the tool in mode 1,
        /// loaded on demand, or a client call in mode 2. Each back end's format is returned as
        /// received.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
                string validDate = "";
                if (certMode == 1) {
                    if (signCert == null) {
                        LoadSignCert();
                    }
                    validDate = ((EpCertToolLib.ICertificateX)signCert).NotAfterSystemTime;
                } else if (certMode == 2) {
                    validDate = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286292), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                return validDate;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572766) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the issuer name of the active certificate; field is not read. CertInit,
        /// CheckCert and GetSealInfo base their issuer tests on this value, and an exception yields
        /// an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field) {
            try {
                string issuer = "";
                if (certMode == 1) {
                    if (signCert == null) {
                        LoadSignCert();
                    }
                    issuer = ((EpCertToolLib.ICertificateX)signCert).Issuer;
                } else if (certMode == 2) {
                    issuer = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286214), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                return issuer;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572806) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Subject key identifier of the encryption certificate in mode 1, which is reloaded on
        /// every call, or the result of a client call in mode 2. Failures go to ShowLog rather than
        /// WriteLog and return an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSKID() {
            try {
                string keyId = "";
                if (certMode == 1) {
                    LoadEncryptCert();
                    keyId = ((EpCertToolLib.ICertificateX)encryptCert).CertSubjectKeyID;
                } else if (certMode == 2) {
                    keyId = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(1556536), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                return keyId;
            } catch (System.Exception ex) {
                ShowLog(ResourceHost.StringTable.Get(1572846) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Text of the signing certificate, which GetCertUnitName, CheckCert, SubmitTimestampCheck,
        /// GetEffectiveDate and GetSealInfo reuse. Mode 1 reads Content from signCert, loaded on
        /// demand; mode 2 makes the same client call as ReadCertContent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
                string content = "";
                if (certMode == 1) {
                    if (signCert == null) {
                        LoadSignCert();
                    }
                    content = ((EpCertToolLib.ICertificateX)signCert).Content;
                } else if (certMode == 2) {
                    content = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286420), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                return content;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572900) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs data with the active certificate. CertInit(1, "", "") runs first on every call,
        /// which re-detects the mode and reloads the certificates; because unitData is empty,
        /// unitInfo is left alone. Its return value is not checked, so signing proceeds with
        /// whatever state it left. Mode 1 uses PKCS1String on signCert, and mode 2 passes data, the
        /// certificate text, 0 and 1 to the client. flag is not read, and on failure the log line
        /// includes the input data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag) {
            CertInit(1, "", "");
            try {
                string signature = "";
                if (certMode == 1) {
                    if (signCert == null) {
                        LoadSignCert();
                    }
                    signature = ((EpCertToolLib.ICertificateX)signCert).PKCS1String(data);
                } else if (certMode == 2) {
                    string content = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286420), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                    signature = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(1367832), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, content, 0, 1 }).ToString();
                }
                return signature;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572942) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace + ResourceHost.StringTable.Get(266544) + data);
                return "";
            }
        }

        /// <summary>
        /// Verifies a signature against a certificate given as text. Certificates from a set of
        /// recognised issuers, and signatures ending with a table suffix, are checked locally with
        /// EpCertToolLib PKCS1Verify; everything else goes to the sign client's verify method. Both
        /// paths compare the verifier's result with table string 70514 and return string 11968 on a
        /// match and 70514 otherwise. An exception also returns 70514. verifyType, extra, option1
        /// and option2 are not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string certBase64, string signature, short verifyType, string extra, short option1, short option2) {
            try {
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(certBase64));
                string issuer = cert.Issuer;
                string decodedIssuer = "";
                // Only issuers that contain key 1556148 are re-rendered through
                // X500DistinguishedName with comma separators for the regex test. For other
                // issuers decodedIssuer stays empty and the regex runs on an empty string.
                if (issuer.Contains(ResourceHost.StringTable.Get(1556148))) {
                    System.Security.Cryptography.X509Certificates.X500DistinguishedName issuerName = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(issuer);
                    decodedIssuer = issuerName.Decode(System.Security.Cryptography.X509Certificates.X500DistinguishedNameFlags.UseCommas);
                }
                string pattern = ResourceHost.StringTable.Get(1556824);
                // && binds tighter than ||, so the test reads: marker A, or marker B, or both C
                // and D, or marker E, or the decoded issuer matching the pattern, or the suffix on
                // the signature, or marker F. Any single hit sends verification to the local tool.
                if (issuer.Contains(ResourceHost.StringTable.Get(1556258)) || issuer.Contains(ResourceHost.StringTable.Get(495962)) || (issuer.Contains(ResourceHost.StringTable.Get(1556956)) && issuer.Contains(ResourceHost.StringTable.Get(1556984)) || (issuer.Contains(ResourceHost.StringTable.Get(1556104)) || System.Text.RegularExpressions.Regex.IsMatch(decodedIssuer, pattern) || signature.EndsWith(ResourceHost.StringTable.Get(1572968)) || issuer.Contains(ResourceHost.StringTable.Get(1557002))))) {
                    if (signature.EndsWith(ResourceHost.StringTable.Get(1572968))) {
                        // The last three characters are removed whenever the suffix test matched.
                        signature = signature.Substring(0, signature.Length - 3);
                    }
                    // The collection is recreated when it is missing, so this path also works
                    // after CAClose or a failed collection step in CAInit.
                    if (certCollection == null) {
                        certCollection = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    // The certificate under test is built from certBase64 rather than taken from
                    // the store, so no certificate selection happens here.
                    EpCertToolLib.CertificateX verifyCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).CreateCertificateBase64(certBase64);
                    if (((EpCertToolLib.ICertificateX)verifyCert).PKCS1Verify(signature, data).ToString() == ResourceHost.StringTable.Get(70514)) {
                        return ResourceHost.StringTable.Get(11968);
                    } else {
                        return ResourceHost.StringTable.Get(70514);
                    }
                }
                // Fallback verification through the COM client with data, signature, certificate
                // text and 0. If CAInit never ran, signClient is null and the call throws into the
                // catch.
                if (signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(1367888), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, signature, certBase64, 0 }).ToString() == ResourceHost.StringTable.Get(70514)) {
                    return ResourceHost.StringTable.Get(11968);
                } else {
                    return ResourceHost.StringTable.Get(70514);
                }
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572978) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace + ResourceHost.StringTable.Get(266666) + data + ResourceHost.StringTable.Get(266680) + certBase64 + ResourceHost.StringTable.Get(266702) + signature);
                return ResourceHost.StringTable.Get(70514);
            }
        }

        /// <summary>
        /// Verification variant with a different route and result mapping. The local EpCertToolLib
        /// branch uses DataVerify's issuer test except that the suffix is searched with Contains,
        /// and here a tool result equal to 70514 returns 70514. Otherwise the client is created if
        /// needed, pointed at the configured service URL and tried in up to three ways: a quick
        /// check that a second setting can switch off, the client verify method, and a separate COM
        /// verifier. Exceptions return 11968.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string certBase64, string signature) {
            object verifier = null;
            try {
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(certBase64));
                string issuer = cert.Issuer;
                string decodedIssuer = "";
                if (issuer.Contains(ResourceHost.StringTable.Get(1556148))) {
                    System.Security.Cryptography.X509Certificates.X500DistinguishedName issuerName = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(issuer);
                    decodedIssuer = issuerName.Decode(System.Security.Cryptography.X509Certificates.X500DistinguishedNameFlags.UseCommas);
                }
                string pattern = ResourceHost.StringTable.Get(1556824);
                // Contains rather than EndsWith means the suffix anywhere in the signature
                // triggers local verification, yet the last three characters are still the ones
                // removed.
                if (issuer.Contains(ResourceHost.StringTable.Get(1556258)) || issuer.Contains(ResourceHost.StringTable.Get(495962)) || (issuer.Contains(ResourceHost.StringTable.Get(1556956)) && issuer.Contains(ResourceHost.StringTable.Get(1556984)) || (issuer.Contains(ResourceHost.StringTable.Get(1556104)) || System.Text.RegularExpressions.Regex.IsMatch(decodedIssuer, pattern) || signature.Contains(ResourceHost.StringTable.Get(1572968)) || issuer.Contains(ResourceHost.StringTable.Get(1557002))))) {
                    if (signature.Contains(ResourceHost.StringTable.Get(1572968))) {
                        signature = signature.Substring(0, signature.Length - 3);
                    }
                    if (certCollection == null) {
                        certCollection = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    EpCertToolLib.CertificateX verifyCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).CreateCertificateBase64(certBase64);
                    if (((EpCertToolLib.ICertificateX)verifyCert).PKCS1Verify(signature, data).ToString() == ResourceHost.StringTable.Get(70514)) {
                        return ResourceHost.StringTable.Get(70514);
                    } else {
                        return ResourceHost.StringTable.Get(11968);
                    }
                }
                // The client is created here when missing, but InitSignClient is not called on
                // this path.
                if (signClient == null) {
                    System.Type clientType = System.Type.GetTypeFromCLSID(new System.Guid(ResourceHost.StringTable.Get(276702)));
                    signClient = System.Activator.CreateInstance(clientType);
                }
                string serviceUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522014)];
                // The configured service URL goes to the method InitSignClient calls with a fixed
                // value; a missing setting passes null.
                signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(729580), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { serviceUrl });
                // The quick check runs only while the setting at key 1573004 is empty.
                // Convert.ToBoolean turns the client's result into the decision, and true returns
                // 70514 immediately.
                if (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1573004)]) && System.Convert.ToBoolean(signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286548), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, signature, 0 }))) {
                    return ResourceHost.StringTable.Get(70514);
                } else {
                    object result = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(1367888), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, signature, certBase64, 0 });
                    // A client result that is empty or differs from 70514 sends the data to the
                    // second verifier, which receives the certificate, the data, data.Length (a
                    // count of UTF-16 characters) and the signature.
                    if (string.IsNullOrEmpty(result.ToString()) || result.ToString() != ResourceHost.StringTable.Get(70514)) {
                        verifier = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid(ResourceHost.StringTable.Get(1502758))));
                        // Only a second-verifier result other than 11968 returns 11968; a result
                        // equal to 11968 falls through to 70514 below.
                        if (verifier.GetType().InvokeMember(ResourceHost.StringTable.Get(84196), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[] { certBase64, data, data.Length, signature }).ToString() != ResourceHost.StringTable.Get(11968)) {
                            return ResourceHost.StringTable.Get(11968);
                        }
                    }
                }
                // Reached when the client verify returned 70514 or the second verifier returned
                // 11968.
                return ResourceHost.StringTable.Get(70514);
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572978) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return ResourceHost.StringTable.Get(11968);
            } finally {
                // Clears the local reference to the second verifier on every exit path.
                verifier = null;
            }
        }

        /// <summary>
        /// Text of the encryption certificate: Content of encryptCert in mode 1, loaded only when
        /// null, or in mode 2 a client call that GetEncryptSK also makes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                string content = "";
                if (certMode == 1) {
                    if (encryptCert == null) {
                        LoadEncryptCert();
                    }
                    content = ((EpCertToolLib.ICertificateX)encryptCert).Content;
                } else if (certMode == 2) {
                    content = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286644), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                }
                return content;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573036) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts data with a public key. When certPath names an existing file, its text is
        /// stripped of five table strings and parsed. Issuers matching DataVerify's set, without
        /// the signature test, are encrypted with EpCertToolLib PublicEncrypt, and others with the
        /// client's encrypt method. When there is no file, the session's own encryption certificate
        /// is used. Errors on either path are logged and return an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certPath) {
            // File.Exists returns false for a null, empty or inaccessible path, so those cases
            // fall back to the session certificate.
            if (System.IO.File.Exists(certPath)) {
                ShowLog(ResourceHost.StringTable.Get(1573078));
                // The stripped text is what X509Certificate2 and CreateCertificateBase64 receive;
                // text that does not parse makes the constructor throw into the catch below.
                string certText = System.IO.File.ReadAllText(certPath).Replace(ResourceHost.StringTable.Get(88944), "").Replace(ResourceHost.StringTable.Get(89002), "").Replace(ResourceHost.StringTable.Get(81380), "");
                certText = certText.Replace(ResourceHost.StringTable.Get(85696), "");
                certText = certText.Replace(ResourceHost.StringTable.Get(85702), "");
                try {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(certText));
                    System.Security.Cryptography.X509Certificates.X500DistinguishedName issuerName = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(cert.Issuer);
                    // Here the issuer is always decoded with comma separators before the tests,
                    // whereas DataVerify decodes it only for one marker.
                    string issuer = issuerName.Decode(System.Security.Cryptography.X509Certificates.X500DistinguishedNameFlags.UseCommas);
                    string pattern = ResourceHost.StringTable.Get(1556824);
                    if (issuer.Contains(ResourceHost.StringTable.Get(1556258)) || issuer.Contains(ResourceHost.StringTable.Get(495962)) || (issuer.Contains(ResourceHost.StringTable.Get(1556956)) && issuer.Contains(ResourceHost.StringTable.Get(1556984)) || (issuer.Contains(ResourceHost.StringTable.Get(1556104)) || System.Text.RegularExpressions.Regex.IsMatch(issuer, pattern) || issuer.Contains(ResourceHost.StringTable.Get(1557002))))) {
                        certText = certText.Replace(ResourceHost.StringTable.Get(85696), "");
                        certText = certText.Replace(ResourceHost.StringTable.Get(85702), "");
                        // Uses certCollection, which CAInit, DataVerify or DataVerifyOnServer must
                        // have created; a null collection throws into the catch.
                        EpCertToolLib.CertificateX fileCert = ((EpCertToolLib.ICertificateCollectionX)certCollection).CreateCertificateBase64(certText);
                        return ((EpCertToolLib.ICertificateX)fileCert).PublicEncrypt(data);
                    } else {
                        // Client encryption receives the data, the cleaned certificate text and 0.
                        return signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286750), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, certText, 0 }).ToString();
                    }
                } catch (System.Exception ex) {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1557026) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1557060) + ex.StackTrace);
                    return "";
                }
            } else {
                ShowLog(ResourceHost.StringTable.Get(1573110));
                try {
                    string cipher = "";
                    if (certMode == 1) {
                        // The encryption certificate is reloaded on every call in this branch.
                        LoadEncryptCert();
                        cipher = ((EpCertToolLib.ICertificateX)encryptCert).PublicEncrypt(data);
                    } else if (certMode == 2) {
                        // Mode 2 first reads the client's encryption certificate and passes it
                        // back for encryption.
                        string encryptContent = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286644), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null).ToString();
                        cipher = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286750), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { data, encryptContent, 0 }).ToString();
                    }
                    return cipher;
                } catch (System.Exception ex) {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1557124) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1557060) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Decrypts with the private key of the session's encryption certificate. Mode 1 reloads
        /// encryptCert on each call and uses PrivateDecrypt, and mode 2 passes the cipher and 0 to
        /// the client. Other modes and errors return an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cipher) {
            try {
                string plain = "";
                if (certMode == 1) {
                    LoadEncryptCert();
                    plain = ((EpCertToolLib.ICertificateX)encryptCert).PrivateDecrypt(cipher);
                } else if (certMode == 2) {
                    plain = signClient.GetType().InvokeMember(ResourceHost.StringTable.Get(286900), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new object[] { cipher, 0 }).ToString();
                }
                return plain;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573142) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the page script as text. Configuration supplies the service URL, a four-part '@'
        /// host setting, two mode switches, a custom check switch with its '@' parameters, and unit
        /// name and code with table fallbacks. The issuer list becomes the same base64 XML that
        /// InitSignClient sends, and the issuer filter and XML are spliced into fixed fragments.
        /// One of three init bodies is chosen, function wrappers are appended in a fixed order, and
        /// a check body closes the script. There is no catch, so wrongly shaped configuration
        /// throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS() {
            string issuerFilter = GetIssuerFilter();
            string serviceUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522014)];
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Four empty parts are the default, so the init bodies can index 0 to 3 when the
            // setting is absent.
            string[] hostParts = new string[] { "", "", "", "" };
            string hostSetting = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522044)];
            if (!string.IsNullOrEmpty(hostSetting)) {
                // A configured value needs at least three '@' separators. "a@b" splits into two
                // parts, and reading hostParts[2] below throws IndexOutOfRangeException out of
                // this method.
                hostParts = hostSetting.Split(new char[] { '@' });
            }
            string primaryMode = "";
            primaryMode = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522076)];
            string secondaryMode = "";
            secondaryMode = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522110)];
            string customCheck = "";
            customCheck = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522154)];
            string customCheckSetting = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522170)];
            string[] customCheckParts = new string[] { "", "" };
            if (!string.IsNullOrEmpty(customCheckSetting)) {
                // Only index 0 of the custom check parts is used, inside checkBody.
                customCheckParts = customCheckSetting.Split(new char[] { '@' });
            }
            string[] issuers = GetIssuer().Split(new char[] { ';' });
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = doc.CreateElement(ResourceHost.StringTable.Get(1367466));
            doc.AppendChild(root);
            for (int idx = 0; idx < issuers.Length; idx++) {
                System.Xml.XmlElement item = doc.CreateElement(ResourceHost.StringTable.Get(1367494));
                root.AppendChild(item);
                System.Xml.XmlElement nameNode = doc.CreateElement(ResourceHost.StringTable.Get(1367520));
                nameNode.InnerText = issuers[idx];
                item.AppendChild(nameNode);
                System.Xml.XmlElement typeNode = doc.CreateElement(ResourceHost.StringTable.Get(1367536));
                typeNode.InnerText = ResourceHost.StringTable.Get(70508);
                item.AppendChild(typeNode);
            }
            // Same encoding and base64 step as InitSignClient, so the script and signClient
            // receive identical issuer XML.
            byte[] xmlBytes = System.Text.Encoding.GetEncoding(ResourceHost.StringTable.Get(1367548)).GetBytes(doc.InnerXml.ToString());
            string xmlBase64 = System.Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
            // Same app setting keys and fallbacks that UnitSettings and QueryUnitStatus use for
            // unit name and code.
            string unitName = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522258)];
            if (string.IsNullOrEmpty(unitName)) {
                unitName = ResourceHost.StringTable.Get(1522274);
            }
            string unitCode = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522396)];
            if (string.IsNullOrEmpty(unitCode)) {
                unitCode = ResourceHost.StringTable.Get(1522414);
            }
            script.AppendLine(ResourceHost.StringTable.Get(1522462));
            script.AppendLine(ResourceHost.StringTable.Get(1522656));
            script.AppendLine(ResourceHost.StringTable.Get(1522822));
            script.AppendLine(ResourceHost.StringTable.Get(1523374) + serviceUrl + ResourceHost.StringTable.Get(1523466));
            script.AppendLine(ResourceHost.StringTable.Get(1523478));
            script.AppendLine(ResourceHost.StringTable.Get(1523518));
            script.AppendLine(ResourceHost.StringTable.Get(1026208));
            script.AppendLine(ResourceHost.StringTable.Get(1523662) + issuerFilter + ResourceHost.StringTable.Get(1524100));
            script.AppendLine(ResourceHost.StringTable.Get(1524778) + issuerFilter + ResourceHost.StringTable.Get(1525214));
            script.AppendLine(ResourceHost.StringTable.Get(1525884));
            script.AppendLine(ResourceHost.StringTable.Get(1526002) + xmlBase64 + ResourceHost.StringTable.Get(1557192));
            string funcBody1 = ResourceHost.StringTable.Get(1527398) + xmlBase64 + ResourceHost.StringTable.Get(1527488);
            string funcBody2 = ResourceHost.StringTable.Get(1527726);
            string funcBody3 = ResourceHost.StringTable.Get(1527886);
            string funcBody4 = ResourceHost.StringTable.Get(1529160);
            string funcBody5 = ResourceHost.StringTable.Get(1529320);
            string funcBody6 = ResourceHost.StringTable.Get(1529482);
            string funcBody7 = ResourceHost.StringTable.Get(1529662);
            string funcBody8 = ResourceHost.StringTable.Get(1529822);
            string initBody;
            // primaryMode wins over secondaryMode. The primary branch also appends an extra line
            // and joins the four host parts with one separator, the default branch joins them with
            // another, and the secondary branch uses no host parts.
            if (!string.IsNullOrEmpty(primaryMode)) {
                script.AppendLine(ResourceHost.StringTable.Get(1529982));
                initBody = ResourceHost.StringTable.Get(1530376) + hostParts[0] + ResourceHost.StringTable.Get(1531042) + hostParts[1] + ResourceHost.StringTable.Get(1531042) + hostParts[2] + ResourceHost.StringTable.Get(1531042) + hostParts[3] + ResourceHost.StringTable.Get(1531052);
            } else if (!string.IsNullOrEmpty(secondaryMode)) {
                initBody = ResourceHost.StringTable.Get(1531236);
            } else {
                initBody = ResourceHost.StringTable.Get(1531778) + hostParts[0] + ResourceHost.StringTable.Get(1532436) + hostParts[1] + ResourceHost.StringTable.Get(1532436) + hostParts[2] + ResourceHost.StringTable.Get(1532436) + hostParts[3] + ResourceHost.StringTable.Get(1532448);
            }
            string funcBody9 = ResourceHost.StringTable.Get(1571050);
            string funcBody10 = ResourceHost.StringTable.Get(1571344);
            string funcBody11 = ResourceHost.StringTable.Get(1532654);
            string funcBody12 = ResourceHost.StringTable.Get(1532800) + serviceUrl + ResourceHost.StringTable.Get(1532848);
            string funcBody14 = ResourceHost.StringTable.Get(1533164);
            string funcBody13 = ResourceHost.StringTable.Get(1533260);
            string funcName1 = ResourceHost.StringTable.Get(1533336);
            string funcName2 = ResourceHost.StringTable.Get(1533686);
            string funcName3 = ResourceHost.StringTable.Get(1533826);
            string funcName4 = ResourceHost.StringTable.Get(1534218);
            string funcName5 = ResourceHost.StringTable.Get(1534364);
            string funcName6 = ResourceHost.StringTable.Get(1529482);
            string funcName7 = ResourceHost.StringTable.Get(1534508);
            string funcName8 = ResourceHost.StringTable.Get(1534654);
            string funcName9 = ResourceHost.StringTable.Get(1571642);
            string funcName10 = ResourceHost.StringTable.Get(1571864);
            string funcName11 = ResourceHost.StringTable.Get(1534808);
            string funcName12 = ResourceHost.StringTable.Get(1534916);
            string funcName14 = ResourceHost.StringTable.Get(1535120);
            string funcName13 = ResourceHost.StringTable.Get(1535218);
            // From here the order of AppendLine calls is the order of the emitted script. Each
            // wrapper is prefix + name + the shared separator at key 517166 + body + suffix, and
            // initBody sits between the seventh and eighth functions.
            script.AppendLine(ResourceHost.StringTable.Get(1535266));
            script.AppendLine(ResourceHost.StringTable.Get(1537952) + funcName1 + ResourceHost.StringTable.Get(517166) + funcBody1 + ResourceHost.StringTable.Get(517214));
            script.AppendLine(ResourceHost.StringTable.Get(517338) + funcName2 + ResourceHost.StringTable.Get(517166) + funcBody2 + ResourceHost.StringTable.Get(517482));
            script.AppendLine(ResourceHost.StringTable.Get(517586) + funcName3 + ResourceHost.StringTable.Get(517166) + funcBody3 + ResourceHost.StringTable.Get(517734));
            script.AppendLine(ResourceHost.StringTable.Get(517834) + funcName4 + ResourceHost.StringTable.Get(517166) + funcBody4 + ResourceHost.StringTable.Get(517966));
            script.AppendLine(ResourceHost.StringTable.Get(518064) + funcName5 + ResourceHost.StringTable.Get(517166) + funcBody5 + ResourceHost.StringTable.Get(518192));
            script.AppendLine(ResourceHost.StringTable.Get(518296) + funcName6 + ResourceHost.StringTable.Get(517166) + funcBody6 + ResourceHost.StringTable.Get(518430));
            script.AppendLine(ResourceHost.StringTable.Get(518538) + funcName7 + ResourceHost.StringTable.Get(517166) + funcBody7 + ResourceHost.StringTable.Get(518686));
            script.AppendLine(ResourceHost.StringTable.Get(1538134) + initBody + ResourceHost.StringTable.Get(1538242));
            script.AppendLine(ResourceHost.StringTable.Get(519042) + funcName8 + ResourceHost.StringTable.Get(517166) + funcBody8 + ResourceHost.StringTable.Get(519184));
            script.AppendLine(ResourceHost.StringTable.Get(519282) + funcName9 + ResourceHost.StringTable.Get(517166) + funcBody9 + ResourceHost.StringTable.Get(519428));
            script.AppendLine(ResourceHost.StringTable.Get(1572280) + funcName10 + ResourceHost.StringTable.Get(517166) + funcBody10 + ResourceHost.StringTable.Get(519716));
            script.AppendLine(ResourceHost.StringTable.Get(519796) + funcName11 + ResourceHost.StringTable.Get(517166) + funcBody11 + ResourceHost.StringTable.Get(519940));
            script.AppendLine(ResourceHost.StringTable.Get(520040) + funcName12 + ResourceHost.StringTable.Get(517166) + funcBody12 + ResourceHost.StringTable.Get(520188));
            // Function 13 is emitted before function 14.
            script.AppendLine(ResourceHost.StringTable.Get(520320) + funcName13 + ResourceHost.StringTable.Get(517166) + funcBody13 + ResourceHost.StringTable.Get(520442));
            script.AppendLine(ResourceHost.StringTable.Get(520546) + funcName14 + ResourceHost.StringTable.Get(517166) + funcBody14 + ResourceHost.StringTable.Get(520724));
            script.AppendLine(ResourceHost.StringTable.Get(1539564));
            script.AppendLine(ResourceHost.StringTable.Get(1540594));
            script.AppendLine(ResourceHost.StringTable.Get(1541056));
            script.AppendLine(ResourceHost.StringTable.Get(1541568));
            script.AppendLine(ResourceHost.StringTable.Get(1541976));
            script.AppendLine(ResourceHost.StringTable.Get(1558886));
            string checkBody;
            // A non-empty custom check setting replaces the unit name and code check with the
            // first custom parameter.
            if (!string.IsNullOrEmpty(customCheck)) {
                checkBody = ResourceHost.StringTable.Get(1542262) + customCheckParts[0] + ResourceHost.StringTable.Get(1542384);
            } else {
                checkBody = ResourceHost.StringTable.Get(1544196) + unitName + ResourceHost.StringTable.Get(1544532) + unitCode + ResourceHost.StringTable.Get(1544564);
            }
            // The check body is wrapped last, so it closes the script.
            script.AppendLine(ResourceHost.StringTable.Get(1547270) + checkBody + ResourceHost.StringTable.Get(1547370));
            return script;
        }

        /// <summary>
        /// Fixed markup of eight lines; the line at key 1478284 is written twice.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj() {
            System.Text.StringBuilder markup = new System.Text.StringBuilder();
            markup.AppendLine(ResourceHost.StringTable.Get(294598));
            markup.AppendLine(ResourceHost.StringTable.Get(1547512));
            markup.AppendLine(ResourceHost.StringTable.Get(1478284));
            markup.AppendLine(ResourceHost.StringTable.Get(566140));
            markup.AppendLine(ResourceHost.StringTable.Get(434154));
            markup.AppendLine(ResourceHost.StringTable.Get(1547720));
            markup.AppendLine(ResourceHost.StringTable.Get(1478284));
            markup.AppendLine(ResourceHost.StringTable.Get(521746));
            return markup;
        }

        /// <summary>
        /// Emits one line that loads a script under the web application's root path.
        /// HttpContext.Current must be set, so this works only inside an ASP.NET request; outside
        /// one, it is null and the property access throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS() {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            string scriptPath = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceHost.StringTable.Get(265632);
            script.AppendLine(ResourceHost.StringTable.Get(265638) + scriptPath + ResourceHost.StringTable.Get(265714));
            return script;
        }

        /// <summary>
        /// An empty string is returned as this provider's handler name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }

        /// <summary>
        /// Returns the same table value that is written into every type element of the issuer XML.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            return ResourceHost.StringTable.Get(70508);
        }

        /// <summary>
        /// Checks a PIN through the AxIWEBOALib.AxDocEdit ActiveX control. The control is added to
        /// a new Form, which is never shown, between BeginInit and EndInit so it is created with a
        /// parent. 1 from the control returns 1, any other result returns 0, and an exception
        /// returns 2. Whatever was created is disposed in finally, even when creation failed
        /// partway.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin) {
            System.Windows.Forms.Form form = null;
            AxIWEBOALib.AxDocEdit docEdit = null;
            try {
                docEdit = new AxIWEBOALib.AxDocEdit();
                form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(docEdit)).BeginInit();
                form.Controls.Add(docEdit);
                ((System.ComponentModel.ISupportInitialize)(docEdit)).EndInit();
                if (docEdit.CheckUserPin(28, pin, "") == 1) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573172) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return 2;
            } finally {
                if (form != null) {
                    form.Dispose();
                }
                if (docEdit != null) {
                    docEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// Device serial from the same HSICCERTXLib call DetectCertMode makes; here a failure is
        /// logged and returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
            try {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1572588) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Fixed certificate type value 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call, so a caller may modify it without
        /// affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo() {
            return new System.Collections.Generic.Dictionary<string, string>() {
                { ResourceHost.StringTable.Get(294802), ResourceHost.StringTable.Get(294814) },
                { ResourceHost.StringTable.Get(294826), ResourceHost.StringTable.Get(1559310) },
                { ResourceHost.StringTable.Get(297650), ResourceHost.StringTable.Get(1562898) }
            };
        }

        /// <summary>
        /// Decides the certificate check result. When CertInit matched either issuer flag and
        /// unitInfo[0] is set and differs from a fixed value, a signed timestamp post decides. On
        /// success the registry marker is checked and, if it is missing, online registration runs
        /// and records it, all returning one result string; on failure a message box names the
        /// unit. With the flags but no usable unit, QueryUnitStatus decides. Without the flags,
        /// only one exact sign-certificate issuer can pass, through the third '@' field of its
        /// subject. Exceptions go to ShowLog and return a fixed error string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.STAThread]
        public override string CheckCert() {
            try {
                if (comIssuerMatched || toolIssuerMatched) {
                    if (!string.IsNullOrEmpty(unitInfo[0]) && unitInfo[0] != ResourceHost.StringTable.Get(1563590)) {
                        if (SubmitTimestampCheck()) {
                            // The unit string joins unitInfo[0] and unitInfo[1] with a table
                            // separator. lastCertSN may be empty, in which case IsRegistered
                            // initialises a separate provider to find the serial.
                            SealCaProvider.LicenseChecker checker = new SealCaProvider.LicenseChecker(unitInfo[0] + ResourceHost.StringTable.Get(87024) + unitInfo[1], lastCertSN);
                            // IsRegistered also stores the registry value name that
                            // RecordRegistration later writes, so it must run first.
                            if (checker.IsRegistered()) {
                                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1563598));
                            } else if (RegisterCertOnline()) {
                                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1563610));
                                // The registry write runs on the thread pool, and this method
                                // continues without waiting for it.
                                checker.RecordRegistration();
                            } else {
                                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1563654));
                            }
                            // The same result string is returned whether the marker existed,
                            // registration succeeded or registration failed.
                            return ResourceHost.StringTable.Get(1563710);
                        }
                        // Reached only when SubmitTimestampCheck returns false, which happens only
                        // for a non-zero response code that carries a message.
                        NorvoBex.TELVALIO.HyperlinkMessageBox.Show(ResourceHost.StringTable.Get(1563768), ResourceHost.StringTable.Get(1563926), ResourceHost.StringTable.Get(1563950) + unitInfo[0]);
                        return ResourceHost.StringTable.Get(1564050);
                    } else {
                        if (QueryUnitStatus()) {
                            return ResourceHost.StringTable.Get(1563710);
                        } else {
                            return ResourceHost.StringTable.Get(1564216);
                        }
                    }
                } else {
                    // signCert must be loaded here; in mode 2 it may be null, and the cast then
                    // throws into the catch.
                    if (((EpCertToolLib.ICertificateX)signCert).Issuer == ResourceHost.StringTable.Get(1564376)) {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext()));
                        string subject = cert.Subject;
                        // The subject is uppercased before the split, and index 2 is the third '@'
                        // field: "CN=A@B@C" gives "C". Fewer than three fields throw into the
                        // catch.
                        string unitTag = subject.ToUpper().Split(new char[] { '@' })[2];
                        // A subject without the table separator fails whatever the field holds.
                        if (!subject.Contains(ResourceHost.StringTable.Get(87024))) {
                            return ResourceHost.StringTable.Get(1564566);
                        } else {
                            if (unitTag == ResourceHost.StringTable.Get(1564668)) {
                                return ResourceHost.StringTable.Get(1563710);
                            } else {
                                return ResourceHost.StringTable.Get(1564566);
                            }
                        }
                    } else {
                        // Any other issuer is logged together with its name and rejected.
                        NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1564682) + GetCertDN(""));
                        return ResourceHost.StringTable.Get(1564712);
                    }
                }
            } catch (System.Exception ex) {
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1573206) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1564830) + ex.StackTrace);
                return ResourceHost.StringTable.Get(1564844);
            }
        }

        /// <summary>
        /// Collects seal images for the current certificate as JSON array text. The method
        /// recreates missing back ends, re-runs DetectCertMode, loads certificates or client
        /// content itself, and then reads issuer, serial, content, expiry and unit name. Issuers in
        /// one marker list fetch seals remotely by serial, a second list reads them through a local
        /// control, and others return empty. Each "type-name" entry with its image becomes one JSON
        /// object whose picture size depends on issuer and type. sealKey is passed on to
        /// ReadSealImage, which does not read it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetSealInfo(string sealKey) {
            try {
                if (signClient == null) {
                    System.Type clientType = System.Type.GetTypeFromCLSID(new System.Guid(ResourceHost.StringTable.Get(276702)));
                    signClient = System.Activator.CreateInstance(clientType);
                }
                if (certCollection == null) {
                    certCollection = new EpCertToolLib.CertificateCollectionXClass();
                }
                // Detection runs again here instead of relying on an earlier CertInit, so certMode
                // and signCert reflect the device present now.
                certMode = DetectCertMode();
                if (certMode == 1) {
                    if (!LoadSignCert() || !LoadEncryptCert()) {
                        return "";
                    }
                } else if (certMode == 2) {
                    // Mode 2 reinitialises the client with the issuer list, which clears
                    // certContent, and then reads the content again.
                    InitSignClient();
                    ReadCertContent();
                    if (string.IsNullOrEmpty(certContent)) {
                        return "";
                    }
                }
                string issuer = GetCertDN("");
                string certSN = GetCertSN();
                string content = GetCertConext();
                string validDate = GetCertValidDate();
                string unitName = GetCertUnitName();
                // One ZJQZInfo instance is reused for every entry, so fields not reassigned in the
                // loop carry over from the previous entry.
                Newtonsoft.Json.Linq.JArray seals = new Newtonsoft.Json.Linq.JArray();
                NorvoBex.TELVALIO.ZJQZInfo sealInfo = new NorvoBex.TELVALIO.ZJQZInfo();
                sealInfo.certname = unitName;
                sealInfo.signcert = content;
                sealInfo.sealtime = validDate;
                string picHeight = "";
                string picWidth = "";
                string sealData = "";
                // The issuer is uppercased before these tests, so the table markers are compared
                // against uppercase text.
                if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556170)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556258)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(495962)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1564908)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556956)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1564926)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1564952)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1557002))) {
                    sealData = FetchRemoteSeals(certSN);
                } else if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410)) || issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1564908))) {
                    sealData = ReadSealImage(sealKey);
                } else {
                    return "";
                }
                string[] entries = System.Text.RegularExpressions.Regex.Split(sealData, ResourceHost.StringTable.Get(1564996));
                if (entries.Length == 0) {
                    return "";
                }
                int index = 1;
                foreach (string entry in entries) {
                    string[] parts = System.Text.RegularExpressions.Regex.Split(entry, ResourceHost.StringTable.Get(1565012));
                    // "2-Contract Seal" gives type "2" and name "Contract Seal", and only the
                    // first '-' splits, so "2-A-B" gives the name "A-B". An empty entry, which an
                    // empty sealData produces, has no '-': IndexOf gives -1, Substring(0, -1)
                    // throws, and the whole call returns empty.
                    int dash = parts[0].IndexOf('-');
                    string sealType = parts[0].Substring(0, dash);
                    string sealName = parts[0].Substring(dash + 1);
                    // parts[1] is the image text; an entry without the image separator throws
                    // IndexOutOfRangeException.
                    sealInfo.sealimg = parts[1];
                    sealInfo.sealname = sealName;
                    // For issuer marker 84410, two seal types get fixed square sizes, one type
                    // keeps the decoded image's height with a fixed width, and every other type
                    // uses the decoded image's pixel size.
                    if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410)) && sealType.Equals(ResourceHost.StringTable.Get(11968))) {
                        picHeight = ResourceHost.StringTable.Get(1565022);
                        picWidth = ResourceHost.StringTable.Get(1565022);
                    } else if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410)) && sealType.Equals(ResourceHost.StringTable.Get(70508))) {
                        picHeight = ResourceHost.StringTable.Get(1565032);
                        picWidth = ResourceHost.StringTable.Get(1565032);
                    } else if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410)) && sealType.Equals(ResourceHost.StringTable.Get(764))) {
                        picHeight = System.Drawing.Image.FromStream(new System.IO.MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(parts[1]))).Height.ToString();
                        picWidth = ResourceHost.StringTable.Get(1565040);
                    } else if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(84410))) {
                        System.Drawing.Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(parts[1])));
                        picHeight = image.Height.ToString();
                        picWidth = image.Width.ToString();
                    }
                    // The sizes for issuer marker 1556170 are assigned after the block above, so
                    // for an issuer containing both markers they win for these seal types.
                    if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556170)) && sealType.Equals(ResourceHost.StringTable.Get(11968))) {
                        picHeight = ResourceHost.StringTable.Get(1565050);
                        picWidth = ResourceHost.StringTable.Get(1565050);
                    }
                    if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556170)) && sealType.Equals(ResourceHost.StringTable.Get(70508))) {
                        picWidth = ResourceHost.StringTable.Get(1565060);
                        System.Drawing.Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(sealInfo.sealimg)));
                        int width = image.Width;
                        int height = image.Height;
                        // Height scales the image to a width of 95: a 190×100 image gives 95 / 190
                        // × 100 = 50, formatted with the table format string.
                        picHeight = (95f / width * height).ToString(ResourceHost.StringTable.Get(1565068));
                    }
                    if (issuer.ToUpper().Contains(ResourceHost.StringTable.Get(1556170)) && sealType.Equals(ResourceHost.StringTable.Get(764))) {
                        picWidth = ResourceHost.StringTable.Get(1565060);
                        System.Drawing.Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(sealInfo.sealimg)));
                        int width = image.Width;
                        int height = image.Height;
                        picHeight = (95f / width * height).ToString(ResourceHost.StringTable.Get(1565068));
                    }
                    // Indexes start at 1 and follow the order of the entries in sealData.
                    sealInfo.index = index.ToString();
                    index++;
                    sealInfo.sealtype = sealType;
                    sealInfo.sealPicH = picHeight;
                    sealInfo.sealPicW = picWidth;
                    // Serialising and deserialising takes a snapshot of the shared sealInfo, so
                    // later iterations that change it do not alter entries already added.
                    seals.Add(Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(sealInfo)));
                }
                return seals.ToString();
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573236) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
            }
            // Reached only after an exception has been logged.
            return "";
        }

        /// <summary>
        /// Reads seal image data through the AxEpH5ToolLib.AxEpH5Tool control, hosted on a Form
        /// that is never shown, in the same way as CheckUserPin. The image name and index come from
        /// the string table, with key 764 as the index fallback, and the index must parse as an
        /// integer. A null or empty result becomes an empty string, errors are logged and return
        /// empty, and the form is disposed in finally.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadSealImage(string sealKey) {
            string imageName = ResourceHost.StringTable.Get(1565118);
            string imageIndex = ResourceHost.StringTable.Get(1569076);
            if (string.IsNullOrEmpty(imageIndex)) {
                imageIndex = ResourceHost.StringTable.Get(764);
            }
            AxEpH5ToolLib.AxEpH5Tool h5Tool;
            System.Windows.Forms.Form form = null;
            try {
                h5Tool = new AxEpH5ToolLib.AxEpH5Tool();
                form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(h5Tool)).BeginInit();
                form.Controls.Add(h5Tool);
                ((System.ComponentModel.ISupportInitialize)(h5Tool)).EndInit();
                string imageData = h5Tool.ReadImgData(System.Convert.ToInt32(imageIndex), imageName);
                if (string.IsNullOrEmpty(imageData)) {
                    return "";
                }
                return imageData;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1569082) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            } finally {
                // Disposing the form also disposes the controls it contains, which covers h5Tool
                // once it has been added.
                if (form != null) {
                    form.Dispose();
                }
                form = null;
            }
        }

        /// <summary>
        /// This provider reports that no root check is needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck() {
            return false;
        }

        /// <summary>
        /// Fetches seals for a certificate serial from an HTTP service. The access key and secret
        /// key come from settings with one shared table fallback, and a token is created from them.
        /// A JSON request with a header holding key, time and token and a body holding the serial
        /// is posted to the configured URL plus a fixed path. A response code equal to 11968 yields
        /// the items joined into the text GetSealInfo splits. Any other code, an empty item list or
        /// any exception returns empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FetchRemoteSeals(string certSN) {
            try {
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1569112));
                string sealData = "";
                string accessKey = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1569136)];
                if (string.IsNullOrEmpty(accessKey)) {
                    accessKey = ResourceHost.StringTable.Get(1569176);
                }
                string secretKey = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1569204)];
                if (string.IsNullOrEmpty(secretKey)) {
                    secretKey = ResourceHost.StringTable.Get(1569176);
                }
                NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(1569232), accessKey));
                long timestamp = NorvoBex.ComFunction.GetUTCTime();
                // CreateToken receives a Mac built from the access key and the UTF-8 bytes of the
                // secret key, along with 120 as given.
                string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(accessKey, System.Text.Encoding.UTF8.GetBytes(secretKey)), 120);
                Newtonsoft.Json.Linq.JObject request = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JObject header = new Newtonsoft.Json.Linq.JObject();
                header[ResourceHost.StringTable.Get(1569252)] = accessKey;
                header[ResourceHost.StringTable.Get(1569280)] = timestamp;
                header[ResourceHost.StringTable.Get(1314732)] = token;
                request[ResourceHost.StringTable.Get(1569302)] = header;
                Newtonsoft.Json.Linq.JObject body = new Newtonsoft.Json.Linq.JObject();
                body[ResourceHost.StringTable.Get(1315462)] = certSN;
                request[ResourceHost.StringTable.Get(1569314)] = body;
                string serviceUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1569330)];
                if (string.IsNullOrEmpty(serviceUrl)) {
                    serviceUrl = ResourceHost.StringTable.Get(1569372);
                }
                NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(1569466), serviceUrl));
                // PostRequest returns null on failure, and JObject.Parse then throws into the
                // catch, so network errors surface only as an empty result.
                Newtonsoft.Json.Linq.JObject response = Newtonsoft.Json.Linq.JObject.Parse(PostRequest(serviceUrl + ResourceHost.StringTable.Get(1569498), request.ToString()));
                // The code is read from a nested object. A missing object makes the second indexer
                // run on null and throw, which the catch turns into an empty result.
                string code = response[ResourceHost.StringTable.Get(1569534)][ResourceHost.StringTable.Get(1242248)].ToString();
                if (code == ResourceHost.StringTable.Get(11968)) {
                    string dataText = response[ResourceHost.StringTable.Get(1569550)][ResourceHost.StringTable.Get(1569566)].ToString();
                    string sealType = "";
                    string sealImage = "";
                    string sealName = "";
                    Newtonsoft.Json.Linq.JArray items = Newtonsoft.Json.Linq.JArray.Parse(dataText);
                    if (items.Count == 0) {
                        NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1569588));
                        return "";
                    }
                    for (int idx = 0; idx < items.Count; idx++) {
                        sealType = items[idx][ResourceHost.StringTable.Get(1037854)].ToString();
                        sealName = items[idx][ResourceHost.StringTable.Get(1037796)].ToString();
                        sealImage = items[idx][ResourceHost.StringTable.Get(1569616)].ToString();
                        // Each item adds its type, a join string, its name, the image separator,
                        // its image and a trailing entry separator, the layout that GetSealInfo
                        // parses with its two Regex.Split calls.
                        sealData = sealData + sealType + ResourceHost.StringTable.Get(69476) + sealName + ResourceHost.StringTable.Get(1565012) + sealImage + ResourceHost.StringTable.Get(1037390);
                    }
                    // Drops the last three characters of the combined text, at the end where the
                    // final item's trailing separator was appended.
                    sealData = sealData.Substring(0, sealData.Length - 3);
                } else {
                    NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(1569640), code));
                    return "";
                }
                return sealData;
            } catch (System.Exception) {
                return "";
            }
        }

        /// <summary>
        /// Posts body to url and returns the response text, or null after logging any error. The
        /// ServicePointManager certificate callback and protocol set assigned here are
        /// process-wide, so they also apply to every later HttpWebRequest in the application
        /// domain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string PostRequest(string url, string body) {
            try {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptServerCertificate);
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                request.Method = ResourceHost.StringTable.Get(87968);
                // HttpWebRequest.Timeout is in milliseconds, so the request waits up to 30 seconds
                // for a response.
                request.Timeout = 30000;
                request.ContentType = ResourceHost.StringTable.Get(87980);
                // ContentLength counts UTF-8 bytes, which matches what StreamWriter writes,
                // because its default encoding is UTF-8 without a byte order mark.
                request.ContentLength = (long)System.Text.Encoding.UTF8.GetBytes(body).Length;
                System.IO.StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream());
                writer.Write(body);
                writer.Flush();
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                // The response body is decoded with the encoding named by ContentEncoding, or with
                // a table encoding name when that header is empty. An unknown name makes
                // GetEncoding throw, and the method returns null.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1) {
                    encoding = ResourceHost.StringTable.Get(1037276);
                }
                return new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding)).ReadToEnd();
            } catch (System.Exception ex) {
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1569686) + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Accepts the server certificate only when SslPolicyErrors is None, so any name mismatch,
        /// missing certificate or chain error rejects the connection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AcceptServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Asks a service whether the current certificate's unit is known. The URL is the
        /// configured unit name, then GetCertSN, then the unit code, so "P" + "123" + "S" gives
        /// "P123S" and those settings act as URL prefix and suffix. An empty body is posted, the
        /// response is logged, and the boolean at a fixed key is returned; any error returns false.
        /// The GetCertSN call also refreshes lastCertSN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool QueryUnitStatus() {
            try {
                SealCaProvider.UnitSettings settings = new SealCaProvider.UnitSettings();
                if (string.IsNullOrEmpty(settings.GetUnitName())) {
                    settings.SetUnitName(ResourceHost.StringTable.Get(1522274));
                }
                if (string.IsNullOrEmpty(settings.GetUnitCode())) {
                    settings.SetUnitCode(ResourceHost.StringTable.Get(1522414));
                }
                string url = settings.GetUnitName() + GetCertSN() + settings.GetUnitCode();
                NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(1569704), url));
                // A null response from PostRequest makes Parse throw; that is not a WebException,
                // so the second catch handles it.
                Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(PostRequest(url, ""));
                string prefix = ResourceHost.StringTable.Get(1569726);
                Newtonsoft.Json.Linq.JObject current = result;
                string text;
                if (result == null) {
                    text = null;
                } else {
                    text = current.ToString();
                }
                NorvoBex.ComFunction.ShowLog(prefix + text);
                // ToObject<bool> throws when the key is missing or its value is not convertible,
                // which also ends in false.
                return result[ResourceHost.StringTable.Get(1242290)].ToObject<bool>();
            } catch (System.Net.WebException ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573270) + ex.Message);
                return false;
            } catch (System.Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573314) + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Posts a signed timestamp for the unit. It returns false only when the response carries a
        /// non-zero code together with a message; a missing result object, a non-zero code without
        /// a message and every exception return true. The timestamp is the current Unix time in
        /// milliseconds, signed with PKCS1StringExt of signCert and sent with the certificate text,
        /// unitInfo[0] and a mode-dependent kind string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SubmitTimestampCheck() {
            try {
                SealCaProvider.UnitSettings settings = new SealCaProvider.UnitSettings();
                if (string.IsNullOrEmpty(settings.GetTimestampUrl())) {
                    settings.SetTimestampUrl(ResourceHost.StringTable.Get(1569852));
                }
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1569956) + settings.GetTimestampUrl());
                // Waits one second before reading the clock, so each call takes at least that
                // long.
                System.Threading.Thread.Sleep(1000);
                System.TimeSpan elapsed = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                // Convert.ToInt64 rounds the fractional milliseconds to the nearest whole number,
                // giving a thirteen-digit value for current times.
                string timestamp = System.Convert.ToInt64(elapsed.TotalMilliseconds).ToString();
                string plain = timestamp.ToString();
                // The signing certificate is loaded from the collection whatever certMode is. If
                // none is found, signCert may be null, and the PKCS1StringExt call below throws
                // into the general catch, which returns true.
                LoadSignCert();
                string signature = ((EpCertToolLib.ICertificateX)signCert).PKCS1StringExt(plain);
                // certMode 1 selects one kind string and every other mode the other.
                string certKind = certMode == 1 ? ResourceHost.StringTable.Get(86880) : ResourceHost.StringTable.Get(1569972);
                // The timestamp is sent twice, as the first and the last constructor argument.
                string request = Newtonsoft.Json.JsonConvert.SerializeObject(new TimestampRequest<string, string, string, string, string, string>(timestamp, GetCertConext(), unitInfo[0], certKind, signature, timestamp));
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570016) + request);
                string response = PostRequest(settings.GetTimestampUrl(), request);
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570032) + response);
                Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(response);
                // Without the result object the method falls through to true.
                if (result[ResourceHost.StringTable.Get(1242290)] != null) {
                    Newtonsoft.Json.Linq.JToken data = result[ResourceHost.StringTable.Get(1242290)];
                    int code = System.Convert.ToInt32(data[ResourceHost.StringTable.Get(1242248)].ToString());
                    string message = data[ResourceHost.StringTable.Get(1570048)]?.ToString();
                    if (code == 0) {
                        return true;
                    }
                    if (code != 0 && !string.IsNullOrEmpty(message)) {
                        NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570074) + message);
                        return false;
                    }
                    // A non-zero code with an empty message is logged and then also leads to true
                    // below.
                    NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(1570086), code, message ?? ResourceHost.StringTable.Get(1570158)));
                }
                return true;
            } catch (System.Net.WebException er) {
                // When the exception carries an HTTP response, its status code and body are
                // appended to the log line; the method still returns true.
                string errorMsg = ResourceHost.StringTable.Get(1570170) + er.Message;
                System.Net.HttpWebResponse errorResponse = er.Response as System.Net.HttpWebResponse;
                if (errorResponse != null) {
                    errorMsg += string.Format(ResourceHost.StringTable.Get(1570190), (int)errorResponse.StatusCode);
                    using (System.IO.Stream responseStream = errorResponse.GetResponseStream()) {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(responseStream)) {
                            errorMsg += ResourceHost.StringTable.Get(1570214) + reader.ReadToEnd();
                        }
                    }
                }
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573366) + errorMsg);
                return true;
            } catch (Newtonsoft.Json.JsonException ej) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573408) + ej.Message);
                return true;
            } catch (System.Exception em) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(1573460) + em.Message + ResourceHost.StringTable.Get(1570382) + em.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// Effective date of the certificate text, reformatted with a table format.
        /// GetEffectiveDateString gives local time in the current culture, and DateTime.Parse reads
        /// it back with that same culture. Nothing is caught here; RegisterCertOnline, the caller
        /// in this class, catches any failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetEffectiveDate() {
            return System.DateTime.Parse(new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext())).GetEffectiveDateString()).ToString(ResourceHost.StringTable.Get(70926));
        }

        /// <summary>
        /// Registers the unit and certificate online. After a two-second pause, a payload is built
        /// under syncRoot from the unit parts, unit name, serial, effective date and expiry. Its
        /// JSON text is hashed with MD5 into a checksum, and an envelope holding a fixed string,
        /// the checksum and the payload is posted. A nested response field equal to 11968 returns
        /// true. Anything else is thrown as an error, logged and returned as false, as is any
        /// earlier failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RegisterCertOnline() {
            string[] parts = new string[unitInfo.Length];
            unitInfo.CopyTo(parts, 0);
            SealCaProvider.UnitSettings settings = new SealCaProvider.UnitSettings();
            if (string.IsNullOrEmpty(settings.BQUrl)) {
                settings.BQUrl = ResourceHost.StringTable.Get(1570400);
            }
            // Pauses two seconds before any request work, so each registration attempt takes at
            // least that long.
            System.Threading.Thread.Sleep(2000);
            try {
                System.Collections.Generic.Dictionary<string, object> payload;
                // Holding the static syncRoot means only one instance at a time builds its payload
                // through these getter calls.
                lock (syncRoot) {
                    // parts[1] requires at least two unit parts; with fewer, the indexer throws
                    // inside the try and the method returns false.
                    payload = new System.Collections.Generic.Dictionary<string, object>() {
                        { ResourceHost.StringTable.Get(1570556), ResourceHost.StringTable.Get(1573502) },
                        { ResourceHost.StringTable.Get(1570642), parts[0] },
                        { ResourceHost.StringTable.Get(1570666), parts[1] },
                        { ResourceHost.StringTable.Get(1570694), GetCertUnitName() },
                        { ResourceHost.StringTable.Get(1570718), GetCertSN() },
                        { ResourceHost.StringTable.Get(1570734), GetEffectiveDate() },
                        { ResourceHost.StringTable.Get(1570756), GetCertValidDate() }
                    };
                }
                string payloadJson = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
                // The checksum covers exactly the JSON string produced on the previous line, so
                // any change to payload keys, order or value formatting changes it.
                string checksum = ComputeMd5Hex(payloadJson);
                string request = Newtonsoft.Json.JsonConvert.SerializeObject(new RegisterEnvelope<string, RegisterPayload<string, System.Collections.Generic.Dictionary<string, object>>>(ResourceHost.StringTable.Get(1570774), new RegisterPayload<string, System.Collections.Generic.Dictionary<string, object>>(checksum, payload)));
                lock (syncRoot) {
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570830) + request);
                }
                string response = PostRequest(settings.BQUrl, request);
                lock (syncRoot) {
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570852) + response);
                }
                Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(response);
                // The null-conditional operators turn a missing field into null, which fails the
                // comparison and leads to the thrown error.
                if (result[ResourceHost.StringTable.Get(1570870)]?[ResourceHost.StringTable.Get(1570894)]?.ToString() == ResourceHost.StringTable.Get(11968)) {
                    return true;
                }
                // The error text falls back to a table string when the response has no error
                // field.
                string error = result[ResourceHost.StringTable.Get(1570906)]?.ToString() ?? ResourceHost.StringTable.Get(1570916);
                throw new System.Exception(ResourceHost.StringTable.Get(1570938) + error);
            } catch (System.Exception ex) {
                lock (syncRoot) {
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(1570960) + ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Hex digest of the UTF-8 bytes of text: MD5 yields 16 bytes, each formatted with the
        /// table format string and appended in order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ComputeMd5Hex(string text) {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()) {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                byte[] hash = md5.ComputeHash(bytes);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int idx = 0; idx < hash.Length; idx++) {
                    builder.Append(hash[idx].ToString(ResourceHost.StringTable.Get(85688)));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Organization code from signCert, loaded on demand. Unlike the other getters it does not
        /// look at certMode, so it reads the EpCertToolLib certificate in both modes. Errors go to
        /// ShowLog and return empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum() {
            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return ((EpCertToolLib.ICertificateX)signCert).OrganizationCode;
            } catch (System.Exception ex) {
                ShowLog(ResourceHost.StringTable.Get(1570976) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.Get(1571022) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The defaults make the instance usable before CertInit: mode 1, no certificate content,
        /// two empty unit parts, and an empty serial and subject tag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SealCaProvider() {
            certMode = 1;
            certContent = "";
            unitInfo = new string[] { "", "" };
            lastCertSN = "";
            subjectTag = "";
        }

        /// <summary>
        /// Creates the lock shared by every instance before any RegisterCertOnline call can use it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SealCaProvider() {
            syncRoot = new object();
        }

        /// <summary>
        /// Snapshot of four app settings taken at construction. Setters change only this instance,
        /// so QueryUnitStatus, SubmitTimestampCheck and RegisterCertOnline each apply their table
        /// fallbacks to a fresh copy.
        /// </summary>
        public class UnitSettings {
            private string unitName;
            private string unitCode;
            private string timestampUrl;
            private string registerUrl;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public string GetUnitName() {
                return unitName;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetUnitName(string value) {
                unitName = value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public string GetUnitCode() {
                return unitCode;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetUnitCode(string value) {
                unitCode = value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public string GetTimestampUrl() {
                return timestampUrl;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetTimestampUrl(string value) {
                timestampUrl = value;
            }

            /// <summary>
            /// URL that RegisterCertOnline posts to; null when the setting is absent, until the
            /// caller assigns its fallback.
            /// </summary>
            public string BQUrl {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    return registerUrl;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    registerUrl = value;
                }
            }

            /// <summary>
            /// Unit name and code use the same keys that EpClientJS reads; missing settings leave
            /// the fields null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public UnitSettings() {
                SetUnitName(System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522258)]);
                SetUnitCode(System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(1522396)]);
                SetTimestampUrl(System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(5848380)]);
                BQUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.Get(5848396)];
            }
        }

        /// <summary>
        /// Reports whether the current process runs under WOW64 by calling IsWow64Process on the
        /// process handle.
        /// </summary>
        public static class Wow64Probe {
            [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "IsWow64Process")]
            private static extern bool IsWow64Process([System.Runtime.InteropServices.In()] System.IntPtr processHandle, [System.Runtime.InteropServices.Out()] out bool isWow64);

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static bool IsRunningWow64() {
                bool isWow64 = false;
                try {
                    // The non-short-circuit & evaluates both sides, so the result is true only
                    // when the call succeeds and sets isWow64. A missing Kernel32.dll returns
                    // false.
                    return IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out isWow64) & isWow64;
                } catch (System.DllNotFoundException) {
                    return false;
                }
            }
        }

        /// <summary>
        /// Caches, as a value under a LocalMachine registry key, whether a unit and certificate
        /// pair has been registered. The value name is the certificate serial, a table separator
        /// and the first '@' part of the unit string. IsRegistered computes and stores that name
        /// and RecordRegistration writes it, so both must be called on the same instance in that
        /// order.
        /// </summary>
        public class LicenseChecker {
            private string unitData;
            private string certSN;
            private string registryValueName;
            private SealCaProvider provider;

            /// <summary>
            /// Each checker creates its own SealCaProvider, which is used only when certSN is
            /// empty.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public LicenseChecker(string unitData, string certSN) {
                registryValueName = "";
                provider = new SealCaProvider();
                this.unitData = unitData;
                this.certSN = certSN;
            }

            /// <summary>
            /// Chooses one of two registry paths depending on whether the process runs under WOW64.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static string GetRegistryKeyPath() {
                if (!SealCaProvider.Wow64Probe.IsRunningWow64()) {
                    return ResourceHost.StringTable.Get(1585688);
                }
                return ResourceHost.StringTable.Get(1585826);
            }

            /// <summary>
            /// Returns whether the registry value exists. An empty serial is first resolved through
            /// the checker's own provider, which runs CAInit and CertInit and can reach certificate
            /// selection. When the first unit part is empty, registryValueName stays empty and
            /// GetValue("") reads the key's default value instead. A missing key or any exception
            /// gives false, and the stored value's content is not checked.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool IsRegistered() {
                if (string.IsNullOrEmpty(certSN)) {
                    NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(5848410));
                    provider.CAInit(107);
                    provider.CertInit(1, unitData, "");
                    certSN = provider.GetCertSN();
                }
                string[] parts = new string[] { "", "" };
                parts = unitData.Split(new char[] { '@' });
                try {
                    if (!string.IsNullOrEmpty(parts[0])) {
                        registryValueName = certSN + ResourceHost.StringTable.Get(87024) + parts[0];
                        NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(5848448) + registryValueName);
                    } else {
                        NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(5848468) + parts[0]);
                    }
                    using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetRegistryKeyPath())) {
                        // OpenSubKey opens the key read-only and returns null for a missing key,
                        // which the null test turns into false.
                        return registryKey != null && registryKey.GetValue(registryValueName) != null;
                    }
                } catch (System.Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Queues the registry write on the thread pool and returns at once; a failed write is
            /// never reported to the caller.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RecordRegistration() {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(WriteRegistration));
            }

            /// <summary>
            /// CreateSubKey opens or creates the key under LocalMachine with write access. Any
            /// failure, such as missing rights, is swallowed, so the next CheckCert finds no marker
            /// and tries online registration again.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void WriteRegistration(object state) {
                try {
                    using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GetRegistryKeyPath())) {
                        // The stored value is the table string 11968; IsRegistered only tests that
                        // the value exists.
                        registryKey.SetValue(registryValueName, ResourceHost.StringTable.Get(11968));
                    }
                } catch (System.Exception) {
                }
            }
        }
    }
}
