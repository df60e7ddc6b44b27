/*
 * Implements the CommonCA provider contract on top of a PKI control held in SignControl, plus a
 * COM object created from a class ID that DataVerifyOnServer uses. CAInit builds a ControlHost and
 * stores its control in SignControl. Every certificate, signing, envelope and decrypt call then
 * goes through that shared field, and CAClose clears it. Most calls first set a certificate
 * filter, for signing or encryption, then select a key store, and read data only when that
 * selection converts to true. GetDeviceNum and CheckUserPin build a short-lived control of their
 * own instead. Errors are logged and turned into an empty string or a numeric code rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Web;

using static NorvoBex.CABase;
using AlvorioServiceSecurity;
using NorvoBex;
using CaProviderBase = NorvoBex.CommonCA;
using ResourceStrings;
using AxSZCAPKIALib2;
using SzcaPkiaHost;
namespace CertificateClient2
{
    using StringTable = global::ResourceStrings.StringTable;
    /// <summary>
    /// Numeric results follow one pattern across the class: 1 for success and 0 for failure.
    /// CheckUserPin adds a third value, 2, when an exception occurs.
    /// </summary>
    internal class CertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created lazily by DataVerifyOnServer and kept for later calls, so the COM object is
        /// built once per provider instance. If creation throws, the field stays null and the next
        /// call tries again.
        /// </summary>
        object ATCAProxy = null;

        /// <summary>
        /// Certificate filter for the encryption certificate. GetCertEncrypt uses it, and so do
        /// GetEncryptSK's fallback branch and GetDecryptSK through the P1 calls.
        /// </summary>
        string encryptCertFilter = StringTable.uxNGTSVKIAB(183022);

        /// <summary>
        /// Certificate filter set before every signing-side key-store selection: serial number,
        /// unit name, validity, DN, certificate data and signing.
        /// </summary>
        string signCertFilter = StringTable.uxNGTSVKIAB(182990);

        /// <summary>
        /// Shared control set by CAInit and cleared by CAClose. While it is null, each method that
        /// uses it throws NullReferenceException inside its try block and returns its failure
        /// value.
        /// </summary>
        public AxSZCAPKIA SignControl;

        /// <summary>
        /// Holds the ControlHost that supplied SignControl, so it stays referenced for the
        /// provider's lifetime.
        /// </summary>
        ControlHost controlHost;

        /// <summary>
        /// Every override in the class is marked NoInlining, so each method keeps its own frame in
        /// the stack traces that the catch blocks write to the log.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed code returned as this provider's CA type. It depends on no state.
            return 89;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Creates its own control rather than using SignControl, so this method works even
            // before CAInit has run.
            AxSZCAPKIALib.AxSZCAPKIA pkiControl = null;

            System.Windows.Forms.Form hostForm = null;
            try
            {
                pkiControl = new AxSZCAPKIALib.AxSZCAPKIA();

               
                ((System.ComponentModel.ISupportInitialize)(pkiControl)).BeginInit();

                // The control is added to a new Form between BeginInit and EndInit, so it is
                // inside a container when initialisation ends.
                hostForm = new Form();
                hostForm.Controls.Add(pkiControl);

                ((System.ComponentModel.ISupportInitialize)(pkiControl)).EndInit();

                // The CSP is set before the key serial number is read. CheckUserPin passes the
                // same string-table entry to AxSetCSP.
                pkiControl.AxSetCSP(StringTable.uxNGTSVKIAB(2059328));

                string serialNumber = pkiControl.AxGetKeySeriesNumber();
                return serialNumber;
            }
            catch (System.Exception e)
            {
                // The log gets the exception message and stack trace, each after its own
                // string-table prefix. An empty return string signals the failure to the caller.
                WriteLog(LogLevel.Error, StringTable.uxNGTSVKIAB(2078924)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                  );
                return "";
            }
            finally
            {
                hostForm = null;

            }

        }

       #region 公司Api
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int caType)
        {
            try
            {
                // Each call creates a new ControlHost and replaces SignControl, so calling CAInit
                // again drops the earlier control reference from this provider.
                this.controlHost = new ControlHost();
                SignControl = controlHost.PkiaControl;

                return 1;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.uxNGTSVKIAB(2076604)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only SignControl is cleared here. controlHost keeps its reference until CAInit
            // replaces it.
            SignControl = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int caType, string Ak, string App)
        {
            try
            {
                // AxInit returns an object. Convert.ToBoolean maps a non-zero number or the text
                // "True" to true. Any other text throws FormatException, which lands in the catch
                // and gives 0.
                object ret = SignControl.AxInit();

                if (System.Convert.ToBoolean(ret)) { return 1; }

                return 0;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076664)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Every signing-side method uses this order: filter, then key-store selection. A
                // field is read only when the selection converts to true; otherwise the initial
                // empty string is returned.
                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                object cert = "";
                if (System.Convert.ToBoolean(ret2))
                {
                    // The info field name comes from the string table. GetCertDN and
                    // GetCertUnitName ask for a different field, entry 161182.
                    cert = SignControl.AxGetCertInfo(StringTable.uxNGTSVKIAB(161142));
                }

                return cert.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076696)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same filter and key-store sequence as GetCertSN. The difference is in how the
                // returned subject is processed.
                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                object cert = "";
                if (System.Convert.ToBoolean(ret2))
                {
                    object subject = SignControl.AxGetCertInfo(StringTable.uxNGTSVKIAB(161182));

                    // The subject is split on commas. Each part containing the string-table marker
                    // is split on '=' and its second piece is kept. With subject "A=x,B=y" and a
                    // marker matched only by "B=y", the result is "y". If several parts match, the
                    // last one wins; a matching part with no '=' throws IndexOutOfRangeException,
                    // and the catch returns an empty string.
                    string[] arrCT = subject.ToString().Split(',');

                    for (int i = 0; i < arrCT.Length; i++)
                    {
                        if (arrCT[i].IndexOf(StringTable.uxNGTSVKIAB(92352)) > -1)
                        {
                            cert = arrCT[i].Split('=')[1];
                        }
                    }

                }

                // If no part matches, or key-store selection fails, cert still holds the initial
                // empty string.
                return cert.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                   StringTable.uxNGTSVKIAB(2076732)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                object cert = "";
                if (System.Convert.ToBoolean(ret2))
                {
                    // Same flow as GetCertSN, but it reads the info field named by entry 161224.
                    cert = SignControl.AxGetCertInfo(StringTable.uxNGTSVKIAB(161224));
                }

                return cert.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076770)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string Ak)
        {
            try
            {
                object s1 = "";

                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                if (System.Convert.ToBoolean(ret2))
                {
                    // Returns the same subject field that GetCertUnitName parses, without
                    // splitting it.
                    s1 = SignControl.AxGetCertInfo(StringTable.uxNGTSVKIAB(161182));
                }

                return s1.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076810)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                object s1 = "";

                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                if (System.Convert.ToBoolean(ret2))
                {
                    // AxGetCertData returns the certificate data itself rather than one named
                    // field. GetCertEncrypt calls it the same way under the encryption filter.
                    s1 = SignControl.AxGetCertData();
                }

                return s1.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076850)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string str_Src, short algId)
        {
            try
            {
                object s1 = "";

                SignControl.AxSetCertFilterStr(signCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                if (System.Convert.ToBoolean(ret2))
                {
                    // Detached mode is switched on before every signature. That is the form
                    // DataVerify checks with AxVerifyDetach.
                    SignControl.AxSetDetach(true);

                    s1 = SignControl.AxSign(str_Src);
                }

                return s1.ToString();
            }
            catch (System.Exception e)
            {
                // Besides the message and stack trace, this log also records the source text that
                // failed to sign, after a string-table separator.
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076892)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    + StringTable.uxNGTSVKIAB(32656)
                    + str_Src
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string src, string sign, string cert, short algId,
            string pciKey, short length, short initType)
        {
            try
            {
                // cert and src are passed to AxVerifyDetach. A non-empty result returns entry 4400
                // and an empty result returns entry 4504. An exception also returns entry 4504,
                // after logging src, sign and cert.
                object s1 = SignControl.AxVerifyDetach(cert, src);
                if (s1.ToString() != "")
                {
                    return StringTable.uxNGTSVKIAB(4400);
                }
                return StringTable.uxNGTSVKIAB(4504);
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076918)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    + StringTable.uxNGTSVKIAB(32818)
                    + src
                    + StringTable.uxNGTSVKIAB(32832)
                    + sign
                    + StringTable.uxNGTSVKIAB(32854)
                    + cert
                    );
                return StringTable.uxNGTSVKIAB(4504);
            }



        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string src, string sign, string cert)
        {
            string out_Flag = "";

            

            try
            {          

                System.Type typ;
                // The COM type is resolved from the class ID in entry 161392 only when no instance
                // is cached yet.
                if (ATCAProxy == null)
                {
                    typ = System.Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(161392)));
                    ATCAProxy = System.Activator.CreateInstance(typ);
                }
                out_Flag = "";
                System.Object result = new System.Object();

                // Calls, late-bound, the method named by entry 161468 with cert, src and out_Flag,
                // in a new argument array built for this call.
                result = ATCAProxy.GetType().InvokeMember(
                 StringTable.uxNGTSVKIAB(161468), System.Reflection.BindingFlags.InvokeMethod
                 , null, ATCAProxy, new object[] { cert, src, out_Flag }
                 );

                if (result != null)
                {

                    // A result of 1 maps to entry 4504. Any other number, a null result, or an
                    // exception maps to entry 4400. A result that Convert.ToInt32 cannot convert
                    // throws and lands in the catch.
                    int result_num = Convert.ToInt32(result);
                    if (result_num == 1)
                    {
                        return StringTable.uxNGTSVKIAB(4504);
                    }

                    return StringTable.uxNGTSVKIAB(4400);
                }
                return StringTable.uxNGTSVKIAB(4400);

            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                   StringTable.uxNGTSVKIAB(2076944)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return StringTable.uxNGTSVKIAB(4400);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                object s1 = "";
                // Same sequence as GetCertConext, but with the encryption filter, so it returns
                // the encryption certificate's data.
                SignControl.AxSetCertFilterStr(encryptCertFilter);

                object ret2 = SignControl.AxSetKeyStore();
                if (System.Convert.ToBoolean(ret2))
                {
                    s1 = SignControl.AxGetCertData();
                }

                return s1.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2076976)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string src, string certfile)
        {
            // The branch depends on whether certfile exists. With a file, the certificate comes
            // from disk; without one, it comes from the key store.
            if (System.IO.File.Exists(certfile))
            {
                ShowLog(StringTable.uxNGTSVKIAB(2077018));

                // Four string-table entries are removed from the file text in sequence, each on
                // the previous result, before the text is passed to AxSetCert.
                string cer_Context = System.IO.File.ReadAllText(certfile).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "");
                cer_Context = cer_Context.Replace(StringTable.uxNGTSVKIAB(864), "");
                cer_Context = cer_Context.Replace(StringTable.uxNGTSVKIAB(870), "");

                try
                {

                    // The envelope is built only when AxSetCert converts to true. Otherwise the
                    // empty string is returned.
                    object retcert = SignControl.AxSetCert(cer_Context);
                   
                    object retdata = "";
                    if (System.Convert.ToBoolean(retcert))
                    {
                        retdata = SignControl.AxEnvelopP1(src);
                    }
                    return retdata.ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(LogLevel.Error, 
                        StringTable.uxNGTSVKIAB(2077050)
                        + e.Message
                        + System.Environment.NewLine
                        + StringTable.uxNGTSVKIAB(2076636)
                        + e.StackTrace
                        );
                    return "";
                }
            }
            else
            {
                // With no file, the encryption certificate is selected from the key store through
                // the P1 variants of the filter and store calls, then src is enveloped.
                ShowLog(StringTable.uxNGTSVKIAB(2077084));

                object imgdata = "";

                try
                {

                    SignControl.AxSetCertFilterStrP1(this.encryptCertFilter);

                    object retcert1 = SignControl.AxSetKeyStoreP1();
                    if (System.Convert.ToBoolean(retcert1))
                    {
                        imgdata = SignControl.AxEnvelopP1(src);
                    }
                    return imgdata.ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(LogLevel.Error,
                        StringTable.uxNGTSVKIAB(2077116)
                        + e.Message
                        + System.Environment.NewLine
                        + StringTable.uxNGTSVKIAB(2076636)
                        + e.StackTrace
                        );
                    return "";
                }
            }


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string src)
        {
            try
            {
                object s1 = "";

                // Uses the same P1 filter and store pair as GetEncryptSK's fallback branch, then
                // passes src to AxDecodeP1.
                SignControl.AxSetCertFilterStrP1(this.encryptCertFilter);

                object retcert1 = SignControl.AxSetKeyStoreP1();
                if (System.Convert.ToBoolean(retcert1))
                {
                    s1 = SignControl.AxDecodeP1(src);
                }

                return s1.ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2077150)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbHtml = new StringBuilder();
            // The address comes from the appSettings key in entry 2077180. When that key is
            // missing or empty, the default in entry 2077212 is used.
            string IP = System.Configuration.ConfigurationManager.AppSettings[StringTable.uxNGTSVKIAB(2077180)];

            if (string.IsNullOrEmpty(IP))
            {
                IP = StringTable.uxNGTSVKIAB(2077212);
            }

            // Both branches start with the same three lines and end with the same five. Both also
            // share entry 166086 in the middle. Only the default branch uses IP. The builder is
            // returned in append order, so reordering lines changes the output.
            if (this.UseCustomLayOut)
            {
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161718));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161746));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161956));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(162238));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(162762));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(163600));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(164100));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(164600));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(165020));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(2077776));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(165560));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(166086));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(166320));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(166960));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(167436));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(167994));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(168586));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(2077996));
            }
            else
            {
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161718));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161746));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(161956));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(169558));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(170170));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(171194));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(171808));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(172422));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(172958));
                // IP is placed twice into this one line, between entries 2078508, 277380 and
                // 2078652.
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(2078508) + IP + StringTable.uxNGTSVKIAB(277380) + IP + StringTable.uxNGTSVKIAB(2078652));
                
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(173666));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(166086));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(174290));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(166960));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(167436));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(167994));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(168586));
                sbHtml.AppendLine(StringTable.uxNGTSVKIAB(2077996));
            }
            return sbHtml;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbHtml = new StringBuilder();

            // Two fixed string-table lines, with nothing depending on state or configuration.
            sbHtml.AppendLine(StringTable.uxNGTSVKIAB(175098));
            sbHtml.AppendLine(StringTable.uxNGTSVKIAB(68572));
            return sbHtml;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's array itself, not a copy, so a caller that changes an element
            // changes what later calls see.
            return this._progID;
        }
        /// <summary>
        /// Two elements, both empty strings.
        /// </summary>
        string[] _progID = { "", "" };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No name is supplied for this provider, so the result is always an empty string.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, and a new one on each call.
            StringBuilder sbHtml = new StringBuilder();


            return sbHtml;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed string-table entry returned as this provider's certificate type.
            return StringTable.uxNGTSVKIAB(13234);
        }
        #endregion
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string sPin)
        {
            // Like GetDeviceNum, this builds a short-lived control on a new Form instead of using
            // SignControl. Unlike GetDeviceNum, it calls AxInit before setting the CSP.
            AxSZCAPKIALib.AxSZCAPKIA pkiControl = null;
            Form hostForm = null;
            try
            {
                pkiControl = new AxSZCAPKIALib.AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(pkiControl)).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(pkiControl);
                ((System.ComponentModel.ISupportInitialize)(pkiControl)).EndInit();
                pkiControl.AxInit();

                pkiControl.AxSetCSP(StringTable.uxNGTSVKIAB(2059328));

                // The login result is converted to text and compared with entry 4504. A match
                // gives 1, any other result gives 0, and an exception gives 2, so the caller can
                // tell a wrong PIN from a failed call.
                string imgsresult = pkiControl.AxLoginKey(sPin).ToString();

                if (imgsresult.Equals(StringTable.uxNGTSVKIAB(4504)))
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error,
                    StringTable.uxNGTSVKIAB(2078894)
                    + e.Message
                    + System.Environment.NewLine
                    + StringTable.uxNGTSVKIAB(2076636)
                    + e.StackTrace
                    );
                return 2;
            }
            finally
            {
                hostForm = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed certificate type code, independent of any selected certificate.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Tells the caller that this provider needs no root-certificate check.
            return false;
        }

        #region 扩展返回信息，供后台获取
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Built fresh on every call with three fixed key/value pairs from the string table. A
            // caller can change the returned dictionary without affecting later calls.
            Dictionary<string, string> dict = new Dictionary<string, string>();

            dict.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
            dict.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(191480));

            dict.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(194788));
            return dict;
        }

        
        #endregion
    }
}
