/*
 * Adapts a certificate library and an ActiveX device control to the NorvoBex.CommonCA interface.
 * CAInit creates the shared certificate collection, and CertInit then loads a signing certificate
 * and an encryption certificate through it. Most getters and crypto calls load the certificate
 * they need on first use if it is still null. Signing, verifying, sealing and opening use either
 * the cached certificates or ones built from Base64 text, and failures are logged and turned into
 * empty strings or code values. Other members emit client script text, read a device serial, and
 * check a PIN through a type loaded by reflection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Web.SessionState;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using CertificateLib;
namespace CertificateAdapters5
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filled by the constructor with two table strings. GetProgID hands out this same array,
        /// so a caller that writes into it changes what later callers see.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Cached by LoadSignCert and read by the serial, name, date, DN, content and signing
        /// methods. It stays null until a load succeeds, and CAClose sets it back to null.
        /// </summary>
        private CertificateLib.CertificateXClass signCert;
        /// <summary>
        /// Cached by LoadEncryptCert and used for sealing, opening and GetCertEncrypt. It is null
        /// until loaded and again after CAClose.
        /// </summary>
        private CertificateLib.CertificateXClass encryptCert;
        /// <summary>
        /// Shared by both loaders, DataVerify and the file branch of GetEncryptSK. Each loader sets
        /// all five filter properties before calling Load, so loading one certificate does not
        /// depend on filter values left by the other.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass certCollection;
        /// <summary>
        /// Returns a fixed provider code. Its meaning is defined by whatever consumes CommonCA.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override int CAType()
        {
            return 218;
        }
        /// <summary>
        /// Must run before CertInit, LoadSignCert or LoadEncryptCert, because they dereference
        /// certCollection without a null check. Returns 1 on success or 0 after logging if the
        /// collection constructor throws; flag is not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override int CAInit(int flag)
        {
            try
            {
                this.certCollection = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1735574) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Returns the array built in the constructor, not a copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Drops all three cached objects. A later lazy getter then calls a loader on a null
        /// collection, which throws inside the getter's try, so it logs and returns an empty string
        /// until CAInit runs again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override void CAClose()
        {
            this.certCollection = null;
            this.signCert = null;
            this.encryptCert = null;
        }

        /// <summary>
        /// Picks the signing certificate with key-usage filter 32 and a first provider module and
        /// issuer filter. A Load result of 0 returns false, 1 takes entry 0, and any other value,
        /// such as 2, opens SelectCertificateDialog for the user. If the chosen certificate's
        /// Issuer lacks a fixed table string, the search is repeated once with a second provider
        /// module name and an empty issuer filter. That second result replaces signCert and decides
        /// the return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public bool LoadSignCert()
        {
            certCollection.Quiet = 1;
            certCollection.CryptoInterface = 3;
            certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1735630);
            certCollection.CF_KeyUsage = 32;
            certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1735664);
            int i = certCollection.Load();
            if (i == 0)
            {
                return false;
            }
            if (i == 1)
            {
                this.signCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
            }
            else
            {
                this.signCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
            }

            // Runs only after a certificate was assigned. If the dialog returned nothing, signCert
            // is null here and the Issuer access throws to the caller.
            if (!this.signCert.Issuer.Contains(StringTable.StringTable.GetString2(484190)))
            {
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);
                certCollection.CF_KeyUsage = 32;
                // An empty string replaces the issuer filter set before the first load, so this
                // pass does not reuse it.
                certCollection.CF_Issuer_Contains = "";
                i = certCollection.Load();
                if (i == 0)
                {
                    return false;
                }

                if (i == 1)
                {
                    this.signCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                }
                else
                {
                    this.signCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// Same two-pass selection as LoadSignCert, but with key-usage filter 16, and the result is
        /// stored in encryptCert. The return value is false whenever either pass's Load yields 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public bool LoadEncryptCert()
        {
            certCollection.Quiet = 1;
            certCollection.CryptoInterface = 3;
            certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1735630);
            certCollection.CF_KeyUsage = 16;
            certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1735664);
            int i = certCollection.Load();
            if (i == 0)
            {
                return false;
            }
            if (i == 1)
            {
                this.encryptCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
            }
            else
            {
                this.encryptCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
            }

            if (!this.encryptCert.Issuer.Contains(StringTable.StringTable.GetString2(484190)))
            {
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);
                certCollection.CF_KeyUsage = 16;
                certCollection.CF_Issuer_Contains = "";
                i = certCollection.Load();
                if (i == 0)
                {
                    return false;
                }

                if (i == 1)
                {
                    this.encryptCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                }
                else
                {
                    this.encryptCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// Loads both certificates in order and returns 1 only when both loaders return true.
        /// Because &amp;&amp; short-circuits, a failed signing load skips the encryption load and
        /// returns 0. Exceptions, including those from dialogs or a null collection, are logged and
        /// also give 0; flag, arg2 and arg3 are not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override int CertInit(int flag, string arg2, string arg3)
        {
            try
            {
                if (this.LoadSignCert() && this.LoadEncryptCert())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1735898) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Lazily loads the signing certificate, then returns its SerialNumber. The loader's bool
        /// is not checked, so a failed load leaves signCert null. The property access then throws,
        /// and the catch logs it and returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertSN()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return signCert.SerialNumber;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1735928) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Follows the same lazy-load and empty-on-failure pattern as GetCertSN, but returns the
        /// signing certificate's FriendlyName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return signCert.FriendlyName;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1735962) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Lazy-loads the signing certificate and returns its NotAfterSystemTime string as given by
        /// the library. Returns an empty string when loading or reading fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return signCert.NotAfterSystemTime;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1735998) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Lazy-loads the signing certificate and returns its Issuer string. Returns an empty
        /// string after logging on any exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertDN(String field)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return signCert.Issuer;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736036) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Lazy-loads the signing certificate and returns its Content value, or an empty string
        /// after logging if anything throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertConext()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return signCert.Content;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736074) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";   
            }
        }

        /// <summary>
        /// Signs data with the signing certificate's PKCS1String, loading the certificate first if
        /// it is null. On failure the log entry includes the input data, and the method returns an
        /// empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string SignData(String data, short signType)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.LoadSignCert();
                }

                return (string)signCert.PKCS1String(data);
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736114) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace + StringTable.StringTable.GetString2(94638) + data);

                return "";
            }
        }

        /// <summary>
        /// Verifies signature over data using a certificate rebuilt from the Base64 text in cert.
        /// Only these three arguments are read. It creates the collection itself when CAInit has
        /// not run or CAClose cleared it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string DataVerify(String data, String cert, String signature, short arg4, String arg5, short arg6, short arg7)
        {
            try
            {
                if (this.certCollection == null)
                {
                    this.certCollection = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)this.certCollection.CreateCertificateBase64(cert);

                // The verify result is turned into text and compared with a table string. A match
                // returns string 11324 and anything else returns string 69826. An exception also
                // returns 69826, so a caller cannot tell a thrown error from a non-matching
                // result.
                string result = verifyCert.PKCS1Verify((object)signature, (object)data).ToString();
                if (result == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736138) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace +
                    StringTable.StringTable.GetString2(94760) + data +
                    StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);

                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Returns the same table string 69826 for every input without checking anything.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string DataVerifyOnServer(String data, String cert, String signature)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Lazy-loads the encryption certificate and returns its Content, or an empty string after
        /// logging on failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCert == null)
                {
                    this.LoadEncryptCert();
                }

                return encryptCert.Content;
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736162) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Seals data to a recipient certificate. If certFilePath names an existing file, the
        /// certificate comes from that file's text; otherwise the selected encryption certificate
        /// is used. Each branch logs its own error and returns an empty string when sealing throws,
        /// and ret is returned otherwise.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetEncryptSK(String data, String certFilePath)
        {
            string ret = "";
            if (System.IO.File.Exists(certFilePath))
            {
                this.ShowLog(StringTable.StringTable.GetString2(1736202));
                // Despite its name, pfxFilepath holds the file's text with five table strings
                // removed. What is left is passed on as Base64 certificate data.
                string pfxFilepath = System.IO.File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                pfxFilepath = pfxFilepath.Replace(StringTable.StringTable.GetString2(80340), "");
                pfxFilepath = pfxFilepath.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // Uses certCollection directly, so this branch needs CAInit to have run. A
                    // null collection throws here and ends in the catch.
                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(pfxFilepath);
                    ret = fileCert.EnvSeal((object)data);
                }
                catch (Exception caException)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736232) +
                        caException.Message + Environment.NewLine +
                        StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                    return "";   
                }
            }
            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(1736264));
                try
                {
                    // Unlike the lazy getters, this calls LoadEncryptCert every time, even when
                    // encryptCert is already set. Each call may show the selection dialog again.
                    // Its bool result is ignored, and a null certificate throws on the next line.
                    LoadEncryptCert();
                    ret = encryptCert.EnvSeal((object)data);
                }
                catch (Exception caException)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736294) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);
                    return "";    
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens a sealed envelope with the encryption certificate, loading it if it is null.
        /// EnvOpen's output is treated as Base64 and decoded as UTF-8; for example "aGk=" becomes
        /// bytes 0x68 0x69 and returns "hi". Bad Base64 or a failed open is logged and gives an
        /// empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetDecryptSK(String data)
        {
            try
            {
                if (this.encryptCert == null)
                {
                    LoadEncryptCert();
                }

                Byte[] bytes = Convert.FromBase64String((string)encryptCert.EnvOpen((object)data));
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception caException)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1736326) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                return "";   
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override StringBuilder EpClientJS()
        {
            StringBuilder jstr = new StringBuilder();

            // Reads an appSettings entry and falls back to a table string when the entry is
            // missing or empty. The value is spliced into four of the script lines below.
            string downAndConf = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1736354)];

            if (String.IsNullOrEmpty(downAndConf))
            {
                downAndConf = StringTable.StringTable.GetString2(1736372);
            }

            string httpPath = "";
            // Outside an HTTP request, HttpContext.Current is null and httpPath stays empty, so
            // the later line gets nothing between its two fragments. Inside a request, the current
            // millisecond (0 to 999) is embedded, so the path text can differ between calls.
            if (HttpContext.Current != null)
            {
                httpPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // Builds the script text line by line. The order of these AppendLine calls is the
            // order of the emitted lines, so inserting or moving one changes the output script.
            jstr.AppendLine(StringTable.StringTable.GetString2(1736660));
            jstr.AppendLine(StringTable.StringTable.GetString2(846156));
            jstr.AppendLine(StringTable.StringTable.GetString2(1737018) + downAndConf + StringTable.StringTable.GetString2(1737590));
            jstr.AppendLine(StringTable.StringTable.GetString2(1738238) + downAndConf + StringTable.StringTable.GetString2(1738810));
            jstr.AppendLine(StringTable.StringTable.GetString2(1739454) + downAndConf + StringTable.StringTable.GetString2(1489080));
            jstr.AppendLine(StringTable.StringTable.GetString2(1740020) + downAndConf + StringTable.StringTable.GetString2(1490024));
            jstr.AppendLine(StringTable.StringTable.GetString2(1345148));
            jstr.AppendLine(StringTable.StringTable.GetString2(1740586));
            jstr.AppendLine(StringTable.StringTable.GetString2(1740934));
            jstr.AppendLine(StringTable.StringTable.GetString2(1346122));
            jstr.AppendLine(StringTable.StringTable.GetString2(1346454));
            jstr.AppendLine(StringTable.StringTable.GetString2(274082));
            jstr.AppendLine(StringTable.StringTable.GetString2(1741278));
            jstr.AppendLine(StringTable.StringTable.GetString2(1741838));
            jstr.AppendLine(StringTable.StringTable.GetString2(1347530));
            jstr.AppendLine(StringTable.StringTable.GetString2(1230198));
            jstr.AppendLine(StringTable.StringTable.GetString2(1230612));
            jstr.AppendLine(StringTable.StringTable.GetString2(1231034));
            jstr.AppendLine(StringTable.StringTable.GetString2(1742198));
            jstr.AppendLine(StringTable.StringTable.GetString2(1233652));
            jstr.AppendLine(StringTable.StringTable.GetString2(1742836));
            jstr.AppendLine(StringTable.StringTable.GetString2(1743494));
            // Splices in httpPath, which is empty when no request context was present.
            jstr.AppendLine(StringTable.StringTable.GetString2(1744148) + httpPath + StringTable.StringTable.GetString2(1744414));
            jstr.AppendLine(StringTable.StringTable.GetString2(1745068));
            jstr.AppendLine(StringTable.StringTable.GetString2(1745246));
            jstr.AppendLine(StringTable.StringTable.GetString2(1745586));
            jstr.AppendLine(StringTable.StringTable.GetString2(1745980));
            jstr.AppendLine(StringTable.StringTable.GetString2(1746296));
            jstr.AppendLine(StringTable.StringTable.GetString2(1748390));
            jstr.AppendLine(StringTable.StringTable.GetString2(1748916));
            jstr.AppendLine(StringTable.StringTable.GetString2(1749136));
            return jstr;
        }

        /// <summary>
        /// Returns two fixed table lines.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override StringBuilder EpClientObj()
        {
            StringBuilder Obj = new StringBuilder();
            Obj.AppendLine(StringTable.StringTable.GetString2(1481514));
            Obj.AppendLine(StringTable.StringTable.GetString2(1361930));
            return Obj;
        }

        /// <summary>
        /// Returns an empty builder, so this provider emits no script here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder jstr = new StringBuilder();
            return jstr;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Reads a serial through an ActiveX control with ReadSerial(4). The control is created,
        /// added to a new Form between BeginInit and EndInit, and then queried. A null reading
        /// becomes an empty string. On error the message is shown and the exception is rethrown, so
        /// callers must handle it; the finally block closes the form and disposes the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            System.Windows.Forms.Form form = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                form = new System.Windows.Forms.Form();
                form.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();

                string returnStr = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();

                if (returnStr == null)
                {
                    returnStr = "";
                }

                return returnStr;
            }
            catch (Exception caException)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1749526) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                throw caException;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }

                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// Performs the same control setup and ReadSerial(4) call as GetDeviceNum. It maps null to
        /// an empty string and rethrows after showing any error; licPath is not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string GetDeviceNumWithLic(String licPath)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();

                string returnStr = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();


                if (returnStr == null)
                {
                    returnStr = "";
                }

                return returnStr;
            }
            catch (Exception caException)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1749526) +
                    caException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + caException.StackTrace);

                throw caException;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Checks a PIN by loading an assembly and type named in the string table, creating an
        /// instance and invoking a named method with the PIN. It returns 1 or 0, or 2 when
        /// reflection or the call throws. Assembly.Load sits outside the try, so a load failure
        /// propagates instead of returning 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override int CheckUserPin(String pin)
        {
            Assembly assembly = Assembly.Load(StringTable.StringTable.GetString2(1749564
            ));
            try
            {
                Type type = assembly.GetType(StringTable.StringTable.GetString2(1749612
                ));
                Object obj = System.Activator.CreateInstance(type);
                MethodInfo mi = type.GetMethod(StringTable.StringTable.GetString2(1443128
                ));
                // Invoke's return is converted with ToString, so a null return raises an exception
                // that the catch turns into 2.
                string result = mi.Invoke(obj, new String[] { pin }).ToString();

                // A result equal to string 69826 passes at once. A result equal to string 144
                // falls back to CAHepler.CheckPin, which passes only when it yields string 11324.
                // Any other result returns 0.
                if (result == StringTable.StringTable.GetString2(69826))
                {
                    return 1;
                }
                else if (result == StringTable.StringTable.GetString2(144))
                {
                    Alvorio.CaDotNetHbCaJS.CAHepler pinVerifier = new Alvorio.CaDotNetHbCaJS.CAHepler();
                    result = pinVerifier.CheckPin(pin).ToString();
                    if (result == StringTable.StringTable.GetString2(11324))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception axSecurityLibVerifyException)
            {
                this.ShowLog(StringTable.StringTable.GetString2(1749700
                ) +
                    axSecurityLibVerifyException.Message + Environment.NewLine +
                    StringTable.StringTable.GetString2(1735604) + axSecurityLibVerifyException.StackTrace);

                return 2;
            }
            finally
            {
                assembly = null;
            }
        }

        /// <summary>
        /// Returns a fixed value of 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns table string 11324. The catch would return 69826, matching the failure string
        /// used by DataVerify.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override string CheckCert()
        {
            try
            {
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call; only the first key has a non-empty
        /// value. If two of the table keys were equal, the initializer's Add would throw an
        /// ArgumentException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public override Dictionary<String, String> T_SignInfo()
        {
            return new Dictionary<String, String>()
                {
                    {StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                    {StringTable.StringTable.GetString2(122932), ""},
                    {StringTable.StringTable.GetString2(125756), ""}
                };
        }

        /// <summary>
        /// Fills progIds with two table strings. Certificate state is left to CAInit and CertInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  
        public CertificateProvider13()
        {
            this.progIds = new string[2] { StringTable.StringTable.GetString2(1752576), StringTable.StringTable.GetString2(1752588) };
        }
    }
}
