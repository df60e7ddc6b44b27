/*
 * Implements a certificate-authority plugin for NorvoBex.CommonCA on top of COM objects created by
 * CLSID and on CAPICOM, covering certificate lookup, signing, verification and digital-envelope
 * encryption and decryption. CAInit must run first, because nearly every other method calls into
 * the COM objects it creates. Signing-certificate lookups go from GetCert to InitInnerCert and are
 * cached in m_Cert and m_SignCert, while the encryption certificate is looked up again by
 * GetCert_EncryptCert on every request. Most overrides catch exceptions, log them through WriteLog
 * and return an empty string or a fixed table string instead of throwing.
 */
using NorvoBex.SNNCAService;
using CaContracts;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using CAPICOM;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Security.Cryptography;
using System.Reflection;

namespace CertificateAuthorityClient4
{
    /// <summary>
    /// Every late-bound call here goes through Type.InvokeMember with a member name taken from
    /// StringTable.GetString2, so a wrong name, binding flag or argument count only shows up at
    /// runtime as an exception caught by the calling override.
    /// </summary>
    class CertAuthorityPlugin2 : NorvoBex.CommonCA
    {
        // OCX或者COM组件对象
        private Object m_OBJCtl;

        //证书对象
        private Object m_Cert;

        /// <summary>
        /// Cached result of GetCert, filled lazily by GetCertSN, GetCertUnitName, GetCertConext and
        /// SignData, and refreshed on every GetCertValidDate call.
        /// </summary>
        private Object m_SignCert;

        /// <summary>
        /// Shared by SignData and DataVerify, which each set its content property before invoking
        /// it, so calls must not overlap.
        /// </summary>
        private Object m_Sign;

        /// <summary>
        /// Receives the signing certificate and the time attribute in SignData and is then passed
        /// as the first argument of the sign call.
        /// </summary>
        private Object m_SignAttribute;

        //Time Attribute对象
        private Object m_TimeAttribute;

        //Encrypt Certificate
        private Object m_EncrtyCert;

        /// <summary>
        /// Used only by GetDecryptSK, which adds the encryption certificate to one of its
        /// collections before decoding input.
        /// </summary>
        private Object m_VerifyObj;

        /// <summary>
        /// Created in CAInit and released in CAClose together with the other COM objects.
        /// </summary>
        private Object m_Utilities;

        /// <summary>
        /// Returns the constant 77 whatever the state; nothing in this class reads it back.
        /// </summary>
        public override int CAType()
        {
            return 77;
        }

        /// <summary>
        /// Both ids come from the string table, and GetProgID hands out this same array instance on
        /// every call.
        /// </summary>
        string[] PROG_ID = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(501482) };

        public override string[] GetProgID()
        {
            return PROG_ID;
        }

        /// <summary>
        /// Creates six COM objects in a fixed order and ignores iSlot. If any GUID parse or
        /// creation throws, the objects after it are not created, those before it stay assigned,
        /// the error is logged and 0 is returned; 1 means all six exist.
        /// </summary>
        public override int CAInit(int iSlot)
        {
            try
            {
                {
                    // new Guid throws FormatException for a malformed string, and
                    // Activator.CreateInstance throws when the CLSID is not registered; both land
                    // in the catch below.
                    Type oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483548)));
                    m_OBJCtl = Activator.CreateInstance(oType);

                    oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
                    m_Sign = Activator.CreateInstance(oType);

                    oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483700)));
                    m_SignAttribute = Activator.CreateInstance(oType);

                    oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483776)));
                    m_TimeAttribute = Activator.CreateInstance(oType);

                    oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483852)));
                    m_VerifyObj = Activator.CreateInstance(oType);

                    oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483928)));
                    m_Utilities = Activator.CreateInstance(oType);

                    return 1;
                }
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484004) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops only the six COM objects created by CAInit; m_Cert, m_SignCert and m_EncrtyCert
        /// keep their values, so a later CAInit reuses the cached certificate objects.
        /// </summary>
        public override void CAClose()
        {
            {
                m_OBJCtl = null;
                m_SignAttribute = null;
                m_Sign = null;
                m_TimeAttribute = null;
                m_Utilities = null;
                m_VerifyObj = null;
            }
        }

        /// <summary>
        /// Does no work and returns 1 for any slot, key container and PIN.
        /// </summary>
        public override int CertInit(int iSlot, string sKeyCont, string sPin)
        {
            try
            {
                {
                    return 1;
                }
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484056) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Runs a filtered lookup through m_OBJCtl and stores the outcome in m_Cert. Apart from the
        /// first call, nothing here catches exceptions, so an empty result or a failed call
        /// propagates to the override that started the lookup.
        /// </summary>
        private Object InitInnerCert()
        {
            try
            {
                // A failure of this opening call only shows a message, and the lookup below still
                // runs on whatever state the control has.
                m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, m_OBJCtl, new Object[] { 2, StringTable.StringTable.GetString2(68924), 0 });
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484096));
            }

            // Reads a collection property; each of the next four calls invokes the same member on
            // the previous result, narrowing it step by step.
            Object objCerts = m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, m_OBJCtl, null);

            // The second argument here, 128, is the only argument that differs from the matching
            // chain in GetCert_EncryptCert, which passes 16.
            Object objCert = objCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCerts, new Object[] { 12, 128 });

            Object objCert1 = objCert.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert, new Object[] { 9 });

            Object objCert2 = objCert1.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert1, new Object[] { 6, 6 });

            // The same table string 484190 is the issuer-name criterion in
            // GetFrameworkCertCollection.
            Object objCert3 = objCert2.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert2, new Object[] { 2, StringTable.StringTable.GetString2(484190) });

            // Takes the item at index 1 of the narrowed result; if nothing matched, this access
            // throws.
            Object objExtendedProperties = objCert3.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, objCert3, new Object[] { 1 });

            // Assigns m_Cert directly as well as returning it, and GetCert assigns the same value
            // again.
            m_Cert = objExtendedProperties.GetType().InvokeMember(StringTable.StringTable.GetString2(484212), BindingFlags.GetProperty, null, objExtendedProperties, null);
            return m_Cert;
        }

        /// <summary>
        /// Returns the signing certificate, or null when the second opening call fails. As a side
        /// effect it sets m_SignCert, which the callers also assign from the return value.
        /// </summary>
        private Object GetCert()
        {
            // Only the first call, or the first after m_Cert is nulled, runs InitInnerCert; later
            // calls reuse the earlier result.
            if (m_Cert == null)
            {
                m_Cert = InitInnerCert();
            }

            try
            {
                // Same member as in InitInnerCert but with a different string argument. Here a
                // failure aborts and returns null, which callers turn into an empty string.
                m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, m_OBJCtl, new Object[] { 2, StringTable.StringTable.GetString2(484236), 0 });
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484244));
                return null;
            }

            Object objCerts = m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, m_OBJCtl, null);

            // Passes (0, m_Cert), so the object found by InitInnerCert is the criterion for this
            // second lookup, and item 1 of its result becomes m_SignCert.
            Object objCert3 = objCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCerts, new Object[] { 0, m_Cert });
            m_SignCert = objCert3.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, objCert3, new Object[] { 1 });

            return m_SignCert;
        }

        /// <summary>
        /// Repeats InitInnerCert's opening call and filter chain with a different first filter and
        /// never reads or writes m_Cert, so the whole lookup runs on every call. It returns null
        /// only when the opening call fails; other failures throw.
        /// </summary>
        private Object GetCert_EncryptCert()
        {
            try
            {
                {
                    m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, m_OBJCtl, new Object[] { 2, StringTable.StringTable.GetString2(484236), 0 });
                }
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484244));
                return null;
            }

            {
                Object objCerts = m_OBJCtl.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, m_OBJCtl, null);

                Object objCert = objCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCerts, new Object[] { 12, 16 });

                Object objCert1 = objCert.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert, new Object[] { 9 });

                Object objCert2 = objCert1.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert1, new Object[] { 6, 6 });

                Object objCert3 = objCert2.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, objCert2, new Object[] { 2, StringTable.StringTable.GetString2(484190) });

                // Instead of reading a property from item 1 as InitInnerCert does, invokes a
                // parameterless method on the narrowed collection and takes item 1 of what that
                // returns.
                Object objExtendedProperties = objCert3.GetType().InvokeMember(StringTable.StringTable.GetString2(484292), BindingFlags.InvokeMethod, null, objCert3, new Object[0]);

                return objExtendedProperties.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, objExtendedProperties, new Object[] { 1 });
            }
        }

        /// <summary>
        /// Looks up the signing certificate lazily and returns its property 81956 as a string; a
        /// failed lookup or any exception yields "".
        /// </summary>
        public override string GetCertSN()
        {
            {
                try
                {
                    if (m_SignCert == null)
                    {
                        m_SignCert = GetCert();
                        if (m_SignCert == null)
                        {
                            return "";
                        }
                    }
                    return m_SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), BindingFlags.GetProperty, null, m_SignCert, null).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484308) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Same lazy lookup as GetCertSN, then invokes a method with argument 0 on the certificate
        /// and returns its string form.
        /// </summary>
        public override string GetCertUnitName()
        {
            {
                try
                {
                    if (m_SignCert == null)
                    {
                        m_SignCert = GetCert();
                        if (m_SignCert == null)
                        {
                            return "";
                        }
                    }

                    return m_SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(484340), BindingFlags.InvokeMethod, null, m_SignCert, new Object[] { 0 }).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484358) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Calls GetCert on every call, so it always refreshes m_SignCert. A null result makes the
        /// property read throw, and the catch turns that into "".
        /// </summary>
        public override string GetCertValidDate()
        {
            {
                try
                {
                    Object objCert = GetCert();
                    return objCert.GetType().InvokeMember(StringTable.StringTable.GetString2(484392), BindingFlags.GetProperty, null, objCert, null).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484418) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns a fixed table string for any iEe, without touching the certificate.
        /// </summary>
        public override string GetCertDN(string iEe)
        {
            {
                try
                {
                    return StringTable.StringTable.GetString2(484454);
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484620) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Lazy lookup as in GetCertSN. The member 484656 with argument 0 is the same call
        /// GetCertEncrypt makes on the encryption certificate, so both return the same kind of
        /// value for different certificates.
        /// </summary>
        public override string GetCertConext()
        {
            {
                try
                {
                    if (m_SignCert == null)
                    {
                        m_SignCert = GetCert();
                        if (m_SignCert == null)
                        {
                            return "";
                        }
                    }
                    Object objExten = m_SignCert;
                    return objExten.GetType().InvokeMember(StringTable.StringTable.GetString2(484656), BindingFlags.InvokeMethod, null, objExten, new Object[] { 0 }).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484672) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// iAlg is not passed to any COM call.
        /// </summary>
        public override string SignData(string strPlainText, short iAlg)
        {
            {
                try
                {
                    // Content is set before the certificate lookup, so when the lookup fails and
                    // "" is returned, m_Sign still holds this plaintext.
                    m_Sign.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.SetProperty, null, m_Sign, new Object[] { strPlainText });

                    if (m_SignCert == null)
                    {
                        m_SignCert = GetCert();
                        if (m_SignCert == null)
                        {
                            return "";
                        }
                    }

                    m_SignAttribute.GetType().InvokeMember(StringTable.StringTable.GetString2(386306), BindingFlags.SetProperty, null, m_SignAttribute, new Object[] { m_SignCert });

                    // The time attribute gets 0 and DateTime.Now.Date, which is local midnight:
                    // signing at 15:42 on a given day records 00:00 of that day.
                    m_TimeAttribute.GetType().InvokeMember(StringTable.StringTable.GetString2(484728), BindingFlags.SetProperty, null, m_TimeAttribute, new Object[] { 0 });
                    m_TimeAttribute.GetType().InvokeMember(StringTable.StringTable.GetString2(484740), BindingFlags.SetProperty, null, m_TimeAttribute, new Object[] { DateTime.Now.Date });

                    Object objAttributes = m_SignAttribute.GetType().InvokeMember(StringTable.StringTable.GetString2(484754), BindingFlags.GetProperty, null, m_SignAttribute, null);
                    // Adds the time attribute to the signer's attribute collection.
                    // m_SignAttribute and m_TimeAttribute are long-lived fields, so every SignData
                    // call works on the same two objects.
                    objAttributes.GetType().InvokeMember(StringTable.StringTable.GetString2(484804), BindingFlags.InvokeMethod, null, objAttributes, new Object[] { m_TimeAttribute });

                    {
                        // Invokes the sign member with the prepared signer, false and 0, and
                        // returns the result as a string.
                        return m_Sign.GetType().InvokeMember(StringTable.StringTable.GetString2(74092), BindingFlags.InvokeMethod, null, m_Sign, new Object[] { m_SignAttribute, false, 0 }).ToString();
                    }
                }
                catch (Exception exp)
                {
                    // On failure the log line also includes the full plaintext.
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484814) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace + StringTable.StringTable.GetString2(94638) + strPlainText);
                    return "";
                }
            }
        }

        /// <summary>
        /// Only m_sPlain and m_sCert reach a COM call; m_sSignMsg is used only in the log line, and
        /// the remaining parameters are not read. The outcome depends only on whether those two
        /// calls throw: 11324 if not, 69826 if so.
        /// </summary>
        public override string DataVerify(string m_sPlain, string m_sSignMsg, string m_sCert, short iEncodeLen, string sCAPath, short iMode, short iDataBase64)
        {
            {
                try
                {
                    m_Sign.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.SetProperty, null, m_Sign, new Object[] { m_sPlain });
                    // m_sCert is the first argument of the verify call, with false and 1.
                    m_Sign.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), BindingFlags.InvokeMethod, null, m_Sign, new Object[] { m_sCert, false, 1 });

                    return StringTable.StringTable.GetString2(11324);
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484836) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + m_sPlain + StringTable.StringTable.GetString2(94774) + m_sSignMsg + StringTable.StringTable.GetString2(94796) + m_sCert);
                    return StringTable.StringTable.GetString2(69826);
                }
            }
        }

        /// <summary>
        /// Asks the remote service about m_sCert and maps its first out flag onto the same two
        /// result strings DataVerify uses.
        /// </summary>
        public override string DataVerifyOnServer(string m_sPlain, string m_sSignMsg, string m_sCert)
        {
            try
            {
                // Re-creates m_Sign from the same CLSID as CAInit when it is null.
                if (m_Sign == null)
                {
                    Type oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
                    m_Sign = Activator.CreateInstance(oType);
                }
                CertificateAuthorityServices ws = new CertificateAuthorityServices();
                // An app setting, when present and non-empty, replaces the proxy's default service
                // URL.
                string URL = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(484858)];
                if (!string.IsNullOrEmpty(URL))
                {
                    ws.Url = URL;
                }

                // An empty m_sCert returns 69826 without calling the service. A null m_sCert is
                // not equal to "" and is passed on to the service.
                if (m_sCert != "")
                {
                    bool bl = false, bl1 = false;

                    // Only bl decides the result: true gives 69826 and false gives 11324; bl1 is
                    // read from the service and then ignored.
                    ws.checkSNCAPKCS7Certificate(m_sCert, out bl, out bl1);
                    if (bl == true)
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484888) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Runs a fresh encryption-certificate lookup, overwriting m_EncrtyCert, then returns the
        /// same member call as GetCertConext.
        /// </summary>
        public override string GetCertEncrypt()
        {
            {
                try
                {
                    m_EncrtyCert = GetCert_EncryptCert();
                    if (m_EncrtyCert == null)
                    {
                        return "";
                    }
                    Object objExten = m_EncrtyCert;
                    return objExten.GetType().InvokeMember(StringTable.StringTable.GetString2(484656), BindingFlags.InvokeMethod, null, objExten, new Object[] { 0 }).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484916) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// When strPubkCert names an existing file, the certificate comes from that file; otherwise
        /// it comes from the user's certificate store. File.Exists returns false for null, empty or
        /// invalid paths, so those take the store branch.
        /// </summary>
        public override string GetEncryptSK(string outData, string strPubkCert)
        {
            if (File.Exists(strPubkCert))
            {
                ShowLog(StringTable.StringTable.GetString2(484954));

                string strTemp;

                // The file is read outside the try, so I/O errors propagate to the caller. Four
                // table strings are removed from the text before it is imported.
                strTemp = File.ReadAllText(strPubkCert).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");

                strTemp = strTemp.Replace(StringTable.StringTable.GetString2(80340), "");
                strTemp = strTemp.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    CAPICOM.ICertificate2 capiCert = null;

                    // ImportCertificate returns null on failure. Envelope adds its recipient
                    // outside its own try, so a failure there is caught by this method's catch.
                    capiCert = ImportCertificate(strTemp);

                    return Envelope(outData, capiCert);
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(484982) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(485012));
                try
                {
                    // Only the store branch checks for empty outData; the file branch envelopes
                    // whatever it is given.
                    if (outData != "")
                    {
                        CAPICOM.ICertificate2 capiCert = null;

                        // Asks GetFrameworkCertCollection for a certificate with data-encipherment
                        // key usage, which may show a selection dialog.
                        capiCert = GetFrameworkCertCollection(CAPICOM.CAPICOM_KEY_USAGE.CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);

                        return Envelope(outData, capiCert);
                    }
                    else
                    {
                        ShowLog(StringTable.StringTable.GetString2(485040));
                        return "";
                    }
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(485066) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Empty inData logs a message and returns "". Otherwise it fetches the encryption
        /// certificate, registers it with m_VerifyObj, decodes inData and returns the recovered
        /// content.
        /// </summary>
        public override string GetDecryptSK(string inData)
        {
            {
                try
                {
                    if (inData != "")
                    {
                        m_EncrtyCert = GetCert_EncryptCert();
                        if (m_EncrtyCert == null)
                        {
                            return "";
                        }

                        // m_VerifyObj lives across calls, so every call adds the encryption
                        // certificate to the same collection again.
                        Object objCertificates = m_VerifyObj.GetType().InvokeMember(StringTable.StringTable.GetString2(485096), BindingFlags.GetProperty, null, m_VerifyObj, new Object[] { });
                        objCertificates.GetType().InvokeMember(StringTable.StringTable.GetString2(484804), BindingFlags.InvokeMethod, null, objCertificates, new Object[] { m_EncrtyCert });

                        // The property read next is the same member name SignData sets as content
                        // on m_Sign.
                        m_VerifyObj.GetType().InvokeMember(StringTable.StringTable.GetString2(371292), BindingFlags.InvokeMethod, null, m_VerifyObj, new Object[] { inData });
                        return m_VerifyObj.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.GetProperty, null, m_VerifyObj, null).ToString();
                    }
                    ShowLog(StringTable.StringTable.GetString2(485120));
                    return "";
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(485142) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(484032) + exp.StackTrace);
                    return "";
                }
            }
        }

        //绑定证书
        private CAPICOM.ICertificate2 GetFrameworkCertCollection(CAPICOM.CAPICOM_KEY_USAGE dwUsage)
        {
            // Returns one certificate from a current-user store, or null on any failure, including
            // an empty match or a cancelled dialog.
            CAPICOM.ICertificate2 oCert = null;
            try
            {
                {
                    CAPICOM.Store CertStore = new CAPICOM.Store();
                    // The store name comes from the string table and the store is opened
                    // read-only.
                    CertStore.Open(CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, StringTable.StringTable.GetString2(485168), CAPICOM.CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);
                    // Narrows by key usage, by validity at DateTime.Now and by issuer name,
                    // passing true to each Find so only valid certificates are kept. Select then
                    // shows CAPICOM's selection dialog with multi-select enabled, and [1] takes
                    // the first item because CAPICOM collections start at 1. An empty selection
                    // makes the index throw.
                    oCert = (CAPICOM.ICertificate2)((CAPICOM.ICertificates2)CertStore.Certificates).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, dwUsage, true).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID, DateTime.Now, true).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, StringTable.StringTable.GetString2(484190), true).Select(StringTable.StringTable.GetString2(485176), StringTable.StringTable.GetString2(485194), true)[1];

                    return oCert;
                }
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(485216));
                return null;
            }
        }

        //字符串生成证书
        public CAPICOM.ICertificate2 ImportCertificate(string pubkCert)
        {
            // Builds a CAPICOM certificate from an encoded string. An empty string, or an Import
            // that throws, returns null.
            CAPICOM.ICertificate2 oCert = null;
            oCert = new CAPICOM.CertificateClass();

            if (pubkCert == "")
            {
                return null;
            }
            try
            {
                oCert.Import(pubkCert);
            }
            catch (Exception exp)
            {
                return null;
            }
            return oCert;
        }

        //数字信封加密
        private string Envelope(string str, CAPICOM.ICertificate2 oCert)
        {
            // Encrypts str for a single recipient and returns the enveloped data Base64-encoded,
            // or "" if Encrypt throws; setting Content and adding the recipient are outside the
            // try.
            CAPICOM.IEnvelopedData oEnvelopedData = new CAPICOM.EnvelopedDataClass();
            oEnvelopedData.Content = str;
            oEnvelopedData.Recipients.Add(oCert);
            string sOP = "";

            try
            {
                sOP = oEnvelopedData.Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(485332));
                return "";
            }
            return sOP;
        }

        /// <summary>
        /// Always returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Emits 21 table strings, each on its own line, in a fixed order; no state is read.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder xmlObjJS = new StringBuilder();
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(485354));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(486796));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(488118));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(489146));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(490512));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(491072));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(491372));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(491790));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(492266));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(492718));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(493136));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(494054));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(495258));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(495662));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(434806));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(496372));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(497950));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(498586));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(499660));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(500690));
            xmlObjJS.AppendLine(StringTable.StringTable.GetString2(118890));
            return xmlObjJS;
        }

        /// <summary>
        /// Emits three table strings as separate lines.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder xmlObj = new StringBuilder();
            xmlObj.AppendLine(StringTable.StringTable.GetString2(501060));
            xmlObj.AppendLine(StringTable.StringTable.GetString2(501274));
            xmlObj.AppendLine(StringTable.StringTable.GetString2(247480));
            return xmlObj;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Returns 2 for any sPin without consulting the COM objects.
        /// </summary>
        public override int CheckUserPin(string sPin)
        {
            return 2;
        }

        /// <summary>
        /// Returns the constant 1 regardless of state.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
