/*
 * Wraps a COM signing library as one provider on top of the shared CA base class. It covers
 * certificate reading, signing, verification, envelope encryption and decryption, PIN checks, and
 * the page markup that hosts the client control. Callers start with CAInit or CertInit: both
 * create the COM object and load its engine at most once, each step guarded by its own flag.
 * CertInit also lists the signing and encryption certificates into fields that the getters,
 * SignData, GetCertEncrypt and GetDecryptSK then read. CAClose drops those references and clears
 * both flags, so the next init builds a fresh object. Failures are mostly logged and returned as
 * an empty string, 0, "false" or 2; GetDeviceNum rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SignXLib;
using NorvoBex;
using System.Diagnostics;
using System.Web;
using System.IO;

namespace SignXCa
{
    class SignXCertProvider : NorvoBex.CommonCA
    {
        public SignXCertProvider()
        {

            // Both ProgIDs are handed out by GetProgID in this order; nothing else in the class
            // reads this array.
            this.progIds = new String[] { "恒宝CAOJSSignX.SignXObject.1", "visionsign.QIANXINWEBSIGN.1" };
        }

        /// <summary>
        /// Set to 1 once LoadEngine has run, so the engine is loaded at most once per COM object.
        /// </summary>
        private int InitCAF = 0;
        /// <summary>
        /// Set to 1 once SignXObj exists. EnsureSignXObject tests this flag rather than SignXObj
        /// for null, so CAClose has to reset the flag and the reference together.
        /// </summary>
        private int InitObjF = 0;
        /// <summary>
        /// One COM instance shared by every call on this provider; certificate listing, encryption
        /// and verification all go through it.
        /// </summary>
        private SignXLib.SignXObjectClass SignXObj;
        /// <summary>
        /// Signing certificate chosen by ListCertsSign or CheckUserPin. It stays null until a
        /// listing finds at least one certificate, and every signing-side getter dereferences it,
        /// so those getters fall into their catch and return "" before CertInit has run.
        /// </summary>
        private SignXLib.ICert SignX_Cert;
        private SignXLib.ICerts SignX_Certs;
        /// <summary>
        /// Encryption certificate chosen by LoadEncryptCerts; GetCertEncrypt and GetDecryptSK both
        /// depend on it being set.
        /// </summary>
        private SignXLib.ICert SignX_Cert_Encrypt;
        private SignXLib.ICerts SignX_Certs_Encrypt;
        private String[] progIds;
        public override int CAType()
        {
            return 151;
        }

        public override String[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Creates the COM object only on the first call after construction or after CAClose; later
        /// calls reuse the same instance.
        /// </summary>
        public void EnsureSignXObject()
        {
            if (InitObjF == 0)
            {
                SignXObj = new SignXLib.SignXObjectClass();
                InitObjF = 1;
            }
        }
        /// <summary>
        /// Needs SignXObj to exist already; on a fresh instance it must follow EnsureSignXObject,
        /// or the LoadEngine call throws and the caller's catch reports failure.
        /// </summary>
        public void EnsureEngineLoaded()
        {
            if (InitCAF == 0)
            {
                // The engine is loaded for the PROV_GM provider type, which is the same type the
                // certificate filters are added under.
                SignXObj.LoadEngine(PROVIDER_TYPE.PROV_GM, "", 1);
                InitCAF = 1;
            }
        }

        /// <summary>
        /// Returns 1 on success and 0 if creating the object or loading the engine threw; no
        /// certificates are listed here.
        /// </summary>
        public override int CAInit(int LogLevel)
        {
            try
            {
                this.EnsureSignXObject();
                this.EnsureEngineLoaded();

                return 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, one of the abnormal, exception information," + ex.Message + Environment.NewLine + "exception stack information，" + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Drops the COM and certificate references and clears the init flags.
        /// </summary>
        public override void CAClose()
        {
            SignXObj = null;
            InitObjF = 0;
            InitCAF = 0;
            SignX_Cert = null;
            SignX_Certs = null;
            SignX_Cert_Encrypt = null;
            SignX_Certs_Encrypt = null;
        }

        /// <summary>
        /// Lists signing certificates first and encryption certificates second. Each listing
        /// swallows its own exceptions, so a failed listing still yields 1 here; only object
        /// creation or engine loading can make this return 0.
        /// </summary>
        public override int CertInit(int LogLevel, String ProCommDate, String BackValue)
        {
            try
            {
                this.EnsureSignXObject();
                this.EnsureEngineLoaded();

                //signture with certificate
                this.ListCertsSign();

                //encrypt with certificate
                this.LoadEncryptCerts();

                return 1;
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, two exceptions, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return 0;
            }
        }

        public void ListCertsSign()
        {
            try
            {
                // Clearing first keeps the keyEncipherment filter from an earlier LoadEncryptCerts
                // from combining with the key-usage filter added next.
                this.SignXObj.ClearCertFilters(PROVIDER_TYPE.PROV_CM);
                this.SignXObj.AddCertFilter("KU", "digitalSignature|nonRepudiation", PROVIDER_TYPE.PROV_GM, ENCODING.NUM);

                this.SignX_Certs = this.SignXObj.ListCerts(PROVIDER_TYPE.PROV_CM);
                // The certificate collection is indexed from 1, hence i + 1. Each pass overwrites
                // the field, so the last certificate wins: with Count 3 it assigns items 1, 2 and
                // 3 and keeps item 3. With Count 0 the field keeps whatever it held before.
                for (int i = 0; i < this.SignX_Certs.Count; i++)
                {
                    this.SignX_Cert = this.SignX_Certs[i + 1] as ICert;
                }
            }
            catch (Exception)
            {
                // Exceptions only reach ShowLog here and are not rethrown, so CertInit cannot tell
                // that this step failed.
                this.ShowLog("using Javascript, three abnormality.");
            }
        }

        public void LoadEncryptCerts()
        {
            try
            {
                // Clears the signing filters left by ListCertsSign so that only key-encipherment
                // certificates are listed.
                this.SignXObj.ClearCertFilters(PROVIDER_TYPE.PROV_CM);
                this.SignXObj.AddCertFilter("KU", "keyEncipherment", PROVIDER_TYPE.PROV_GM, ENCODING.NUM);

                this.SignX_Certs_Encrypt = this.SignXObj.ListCerts(PROVIDER_TYPE.PROV_CM);
                // Same 1-based walk as the signing list, again keeping the last certificate, or
                // the earlier value when nothing matches.
                for (int i = 0; i < this.SignX_Certs_Encrypt.Count; i++)
                {
                    this.SignX_Cert_Encrypt = this.SignX_Certs_Encrypt[i + 1] as ICert;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("using Javascript, four exceptions, exception information：" + ex.ToString());
            }
        }

        public override String GetCertSN()
        {
            try
            {
                // The serial number is requested in NUM encoding and lower-cased before it is
                // returned.
                return this.SignX_Cert.GetItem("CERT_SN", ENCODING.NUM).ToLower();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, five exceptions, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        public override String GetCertUnitName()
        {
            try
            {
                // The organisation field of the subject DN is read as UTF-8; T_SignInfo names the
                // same item for the signer's name.
                return this.SignX_Cert.GetItem("CERT_DN_O", ENCODING.UTF8);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, six, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        public override String GetCertValidDate()
        {
            try
            {
                return this.SignX_Cert.GetItem("CERT_VALIDITY", ENCODING.NUM);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, seven, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        public override String GetCertDN(String VerifyType)
        {
            try
            {
                // ASCII commas become full-width commas, so "CN=a,O=b" comes back as "CN=a，O=b",
                // which changes how callers must split the DN.
                return this.SignX_Cert.GetItem("CERT_DN", ENCODING.UTF8).ToString().Replace(",", "，");
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, eight, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        public override String GetCertConext()
        {
            try
            {
                // Returns the whole signing certificate as Base64; DataVerify uses the same call
                // as its fallback value.
                return this.SignX_Cert.GetContent(CERT_ENCODING.BASE64);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, nine, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        public override String SignData(String SignText, short SignType)
        {
            try
            {
                // Signs with the certificate chosen at CertInit. On failure the log line includes
                // the plain text that was to be signed.
                return this.SignX_Cert.SignData(SignText);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, ten exceptions, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace + "，Original Sign to sign the Data：" + SignText);

                return "";
            }
        }

        /// <summary>
        /// The verification passes the supplied certificate, or the current signing certificate's
        /// content when none is given. The result comes back as text. Any exception yields the
        /// string "false", not an empty string.
        /// </summary>
        public override String DataVerify(String SignData, String SignSrcData, String CaCert, short PinFlag, String Pin, short EnvelopType, short ReqType)
        {
            try
            {
                // When SignSrcData is null or empty, the signing certificate's Base64 content goes
                // in its place as the second argument to VerifySignedData; CaCert is always passed
                // through unchanged.
                var XXX = string.IsNullOrEmpty(SignSrcData) ? this.SignX_Cert.GetContent(CERT_ENCODING.BASE64) : SignSrcData;
                var XX = this.SignXObj.VerifySignedData(CaCert, XXX, SignData);
                // The library's result is turned into text with ToString, so callers compare
                // strings rather than booleans.
                return XX.ToString();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, 11 exceptions, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace + "，The self-signed data signature data origin validation SignData:" + SignData + "SignSrcData:" + SignSrcData + "CaCert:" + CaCert);

                // Any exception, including a null SignX_Cert on the fallback path, makes this
                // return "false".
                return "false";
            }
        }

        public override String DataVerifyOnServer(String SignData, String SignSrcData, String CaCert)
        {
            // Returns "false" without contacting anything.
            return "false";
        }

        public override String GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate, not the signing one. It returns "" when
                // LoadEncryptCerts found nothing.
                return this.SignX_Cert_Encrypt.GetContent(CERT_ENCODING.BASE64);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, 12 anomalies, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Picks the recipient certificate from a file when CertPath points at an existing file,
        /// and otherwise from the loaded encryption certificate. Both paths call EncryptMessage
        /// with identical options and return "" on failure.
        /// </summary>
        public override String GetEncryptSK(String EncodingStrS, String CertPath)
        {
            String EncodingStrE;

            if (File.Exists(CertPath))
            {
                this.ShowLog("adopt common CA Encrypt.");

                string cert = File.ReadAllText(CertPath);
                // Strips PEM armour and all whitespace so that only bare Base64 remains; for
                // example "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAAA=".
                cert = cert.Replace("-----BEGIN CERTIFICATE-----", "");
                cert = cert.Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                cert = cert.Replace(" ", "");

                try
                {
                    // Envelopes the text for the file's certificate with 3DES as the symmetric
                    // algorithm and UTF-8 as the input encoding.
                    EncodingStrE = this.SignXObj.EncryptMessage(EncodingStrS, cert, 1, SYM_ALGOR.ALG_3DES, ENCODING.UTF8, 1);
                }
                catch (Exception ex)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, 13, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                    EncodingStrE = "";
                }
            }
            else
            {
                this.ShowLog("adopt CA common encryption.");

                // GetCertEncrypt returns "" on failure, and that empty certificate is still passed
                // to EncryptMessage; any exception that follows is caught below.
                String Cert = this.GetCertEncrypt();
                try
                {
                    EncodingStrE = this.SignXObj.EncryptMessage(EncodingStrS, Cert, 1, SYM_ALGOR.ALG_3DES, ENCODING.UTF8, 1);
                }
                catch (Exception ex)
                {
                    base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, 14, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                    EncodingStrE = "";
                }
            }


            return EncodingStrE;
        }

        public override String GetDecryptSK(String EnvelopedData)
        {
            String EncodingStrE;
            try
            {
                // Decrypts with the encryption certificate, so LoadEncryptCerts must have run and
                // found a certificate; otherwise the null reference is caught and "" is returned.
                EncodingStrE = this.SignX_Cert_Encrypt.DecryptMessage(EnvelopedData, ENCODING.UTF8, 1);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "using Javascript, 15, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                return "";
            }

            return EncodingStrE;
        }

        /// <summary>
        /// Emits a script that writes eleven hidden, zero-size object tags, AlvorioClient to
        /// AlvorioClient10. All of them share one CLSID. Page script that looks up these IDs needs
        /// them to exist under exactly these names.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sBuilderJS = new StringBuilder();
            sBuilderJS.AppendLine(@"<script type=" + '"' + "text/javascript" + '"' + ">");
            // Every object tag below takes its CLASSID from this one script variable, so changing
            // it here changes all eleven tags.
            sBuilderJS.AppendLine(@"var clsid1 = ""{3B88D913-103D-45DC-BEC1-F623BF03DD11}"";");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient' name='AlvorioClient' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            // The CLASSID value is assembled in the browser by concatenating strings around
            // clsid1, not written literally into the markup.
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient1' name='AlvorioClient1' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient2' name='AlvorioClient2' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient3' name='AlvorioClient3' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient4' name='AlvorioClient4' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient5' name='AlvorioClient5' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient6' name='AlvorioClient6' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient7' name='AlvorioClient7' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient8' name='AlvorioClient8' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient9' name='AlvorioClient9' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"document.write(""<object ID='AlvorioClient10' name='AlvorioClient10' "");");
            sBuilderJS.AppendLine(@"document.write(""WIDTH=0 HEIGHT=0"");");
            sBuilderJS.AppendLine(@"document.write(""CLASSID= "" + ""'CLSID:"" + clsid1 + ""'"");");
            sBuilderJS.AppendLine(@"document.write(""> "");");
            sBuilderJS.AppendLine(@"document.write(""</OBJECT>"");");

            sBuilderJS.AppendLine(@"</script>");
            return sBuilderJS;
        }

        /// <summary>
        /// Static markup for only the first four IDs, AlvorioClient to AlvorioClient3. None of
        /// these tags carries a CLASSID.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sBuilderObj = new StringBuilder();

            // Each tag sits absolutely at the top-left corner with zero width and height, so it
            // takes no space in the page layout.
            sBuilderObj.AppendLine(@"        <object ID=""AlvorioClient"" name=""AlvorioClient"" suseocx=""1"" width=0" + @" height=0 " + @"style=""position:absolute;top:0;left:0;width:0;height:0;""></object>");
            sBuilderObj.AppendLine(@"        <object ID=""AlvorioClient1"" name=""AlvorioClient1"" suseocx=""1"" width=0" + @" height=0" + @"style=""position:absolute;top:0;left:0;width:0;height:0;""></object>");
            sBuilderObj.AppendLine(@"        <object ID=""AlvorioClient2"" name=""AlvorioClient2"" suseocx=""1"" width=0" + @" height=0" + @"style=""position:absolute;top:0;left:0;width:0;height:0;""></object>");
            sBuilderObj.AppendLine(@"        <object ID=""AlvorioClient3"" name=""AlvorioClient3"" suseocx=""1"" width=0" + @" height=0" + @"style=""position:absolute;top:0;left:0;width:0;height:0;""></object>");

            return sBuilderObj;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sBuilderJS = new StringBuilder();

            // ApplicationPath is trimmed of a trailing slash and given exactly one back, so "/"
            // gives "/" and both "/app" and "/app/" give "/app/". The script path then reads
            // "/app/GTCaOrgAddIn/JobElement.js". This needs HttpContext.Current, so it only works
            // while serving a request.
            String strURL = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            //For loading addin's job element class
            sBuilderJS.AppendLine(@"_jobElementClassName[""9000""] = """ + strURL + @"GTCaOrgAddIn/JobElement.js"";");
            return sBuilderJS;
        }

        //--------------------------------------------------
        //Get type of CA
        //To be different for CA of each manufactures, and different bugs existed.
        //So each manufacturer needs define its own type of CA.
        //--------------------------------------------------
        public override String ZhengShuType()
        {
            return "hotspot";
        }

        public override String GetDeviceNum()
        {
            // Declared outside the try so that the finally block can dispose the control even when
            // creation or the call fails.
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;
            try
            {
                axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                // The control is placed in a Form between BeginInit and EndInit, which follows the
                // ISupportInitialize pattern used by Windows Forms ActiveX hosts. This gives the
                // control a parent container before its methods are called.
                axiSignaturePortal.BeginInit();

                System.Windows.Forms.Form f = new System.Windows.Forms.Form();

                f.Controls.Add(axiSignaturePortal);

                axiSignaturePortal.EndInit();

                axiSignaturePortal.WebShowInternalMsg(false);

                return axiSignaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "Invoke interface story Alvorio Hotspot security client tools to request encryption device number, an abnormal error occurred, please check, adv" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                // Unlike the other methods, this logs and then rethrows, so the caller has to
                // handle the failure.
                throw ex;
            }
            finally
            {
                // Only the control is disposed here; the temporary Form created above is left to
                // the garbage collector.
                if (axiSignaturePortal != null)
                    axiSignaturePortal.Dispose();
            }
        }

        /// <summary>
        /// Repeats the signing-certificate listing rather than relying on CertInit, so the PIN is
        /// checked against a freshly chosen certificate, again the last one in the list.
        /// </summary>
        public override int CheckUserPin(String pwd)
        {
            int nFuncRet;
            try
            {
                EnsureSignXObject();
                EnsureEngineLoaded();

                SignXObj.ClearCertFilters(PROVIDER_TYPE.PROV_CM);
                SignXObj.AddCertFilter("KU", "digitalSignature|nonRepudiation", PROVIDER_TYPE.PROV_GM, ENCODING.NUM);
                SignX_Certs = SignXObj.ListCerts(PROVIDER_TYPE.PROV_CM);

                for (int i = 0; i < SignX_Certs.Count; i++)
                {
                    SignX_Cert = SignX_Certs[i + 1] as ICert;
                }

                // Returns whatever code VerifyPIN gives; if no certificate was ever found,
                // SignX_Cert is null and the catch below takes over.
                nFuncRet = SignX_Cert.VerifyPIN(pwd);
            }
            catch (Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, "Password verification using signX, an abnormal error occurred, exception information：" + ex.Message + Environment.NewLine + "exception stack information：" + ex.StackTrace);

                // This method uses 2 to report that an exception occurred.
                nFuncRet = 2;
            }
            return nFuncRet;
        }

        public override int GetCerType()
        {
            return 1;
        }

        //--------------------------------------------------
        //Get signature's information
        //--------------------------------------------------
        public override Dictionary<String, String> T_SignInfo()
        {
            // Maps signature fields to item names; "CERT_DN_O" is the same key GetCertUnitName
            // reads.
            return new Dictionary<String, String>()
                            {
                                {"signPersonName" , "CERT_DN_O" }
                                , {"signTimeProperty" , "Get_Cert_Info_General" }
                                , {"signTime" , "GetCert_item_ValidTime" }

                            };
        }
    }
}
