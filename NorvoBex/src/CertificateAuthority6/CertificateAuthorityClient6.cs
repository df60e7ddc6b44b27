/*
 * Adapts a USB-key certificate library, loaded by reflection, to the CommonCA contract. CAInit
 * loads the assembly and stores its types in fields. CertInit reads the key's certificate list and
 * picks the signing and encryption certificates. The getters, signing and key-wrapping methods
 * then call members on those cached certificate objects by reflection, so CAInit must run first.
 * Signature checks use a separate certificate library, and server-side verification tries a remote
 * PKCS#7 service configured from app settings before a local fallback. Nearly every method catches
 * all exceptions, logs them and returns an empty string or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Data;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Configuration;
using System.Web;
using System.Management;
using System.Reflection.Emit;
using NorvoBex;

namespace CertificateAuthority6
{
    class CertificateAuthorityClient6 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds two empty strings, handed out as-is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Cached certificate objects from the key library. CertInit sets them, and the getters
        /// reload them lazily while they are still null. In the single-certificate case both fields
        /// refer to the same object.
        /// </summary>
        private object signCert;
        private object encryptCert;
        /// <summary>
        /// Set only by CAInit. Every other method calls members on these through reflection, so
        /// until CAInit succeeds they are null and those calls fail into their catch blocks.
        /// </summary>
        private Assembly usbKeyAssembly;
        Type cryptoEncoderType;
        Type usbKeyManageType;
        Type certManagerType;
        Type certType;
        Type sm2CertType;

        public CertificateAuthorityClient6()
        {
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 223;
        }
        public override int CheckPinLevel()
        {
            return 1;
        }
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller editing an element changes
            // what later calls return.
            return progIds;
        }
        public override int CAInit(int mode)
        {
            try
            {
                // Loads the key library by assembly name and resolves the five types. It then
                // invokes a static method on the manage type, passing text that names its
                // certificate-manager factory. Returns 1 on success and 0 after logging any
                // failure, such as the assembly not loading.
                string factoryName = "GetCertManagerInstance";
                string factoryCall = "Alvorio.WebOffice.UsbKey.AlvorioUsbKeyManage." + factoryName + "()";
                usbKeyAssembly = Assembly.Load("Alvorio.WebOffice.UsbKey");
                usbKeyManageType = usbKeyAssembly.GetType("Alvorio.WebOffice.UsbKey.AlvorioUsbKeyManage");
                cryptoEncoderType = usbKeyAssembly.GetType("Alvorio.Security.Base.CryptoEncoder");
                certManagerType = usbKeyAssembly.GetType("Alvorio.Security.PKI.SignUsbKeyCertManager");
                certType = usbKeyAssembly.GetType("Alvorio.Security.BaseCert.NewCertClass.Core.CertX509Cert");
                sm2CertType = usbKeyAssembly.GetType("Alvorio.Security.BaseCert.NewCertClass.Core.SM.SM2.SM2Cert");
                // The method name comes from the string table. It is invoked with a null target,
                // so it must be static, and its return value is ignored.
                usbKeyManageType.GetMethod(StringTable.StringTable.GetString2(1877670)).Invoke(null, new object[] { factoryCall });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("金格航信CAInit:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return 0;
            }
        }
        public override int CertInit(int mode, string param1, string param2)
        {
            try
            {
                // Loads the key's certificate list, then reads its count and its first item. One
                // certificate whose usage list has exactly two entries serves both roles. Exactly
                // two certificates are split by LoadSignCert and LoadEncryptCert. Any other count,
                // or one certificate with a usage list of another size, returns 0.
                object encoder = cryptoEncoderType.GetMethod("GetInstance").Invoke(null, null);
                certManagerType.GetMethod("LoadCertList", new Type[] { }, new System.Reflection.ParameterModifier[0]).Invoke(encoder, null);
                object certCount = certManagerType.GetMethod("get_Count").Invoke(encoder, null);
                object firstCert = certManagerType.GetMethod("GetItem").Invoke(encoder, new object[] { 0 });
                object usage = certType.GetMethod(StringTable.StringTable.GetString2(2581700)).Invoke(firstCert, null);
                // A boxed count outside the short range throws OverflowException, which lands in
                // the catch as failure.
                int count = Convert.ToInt16(certCount);
                // A direct cast: any other runtime type throws InvalidCastException, handled below
                // as failure.
                List<string> usageList = (List<string>)usage;
                if (count == 1 && usageList.Count == 2)
                {
                    // Both roles share one object here, so GetCertConext and GetCertEncrypt read
                    // the same certificate.
                    this.signCert = firstCert;
                    this.encryptCert = firstCert;
                }
                else
                {
                    if (count == 2)
                    {
                        // The && short-circuits, so a failed signing lookup skips the encryption
                        // lookup. If signing succeeds and encryption fails, signCert stays set
                        // even though 0 is returned.
                        if (LoadSignCert() && LoadEncryptCert())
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
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("金格航信CertInit:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Reloads the list, filters it with property value 128 and keeps the first match as
        /// signCert. Any exception is swallowed and reported as false, leaving signCert unchanged.
        /// </summary>
        private bool LoadSignCert()
        {
            try
            {
                object encoder = cryptoEncoderType.GetMethod("GetInstance").Invoke(null, null);
                object certList = certManagerType.GetMethod("LoadCertList", new Type[] { }, new System.Reflection.ParameterModifier[0]).Invoke(encoder, null);
                object filtered = certManagerType.GetMethod(
                    "GetCertByPropertyEx", new Type[] { typeof(int) }, new System.Reflection.ParameterModifier[0]).Invoke(certList, new object[] { 128 }
                    );
                MethodInfo getItem = certManagerType.GetMethod("GetItem");
                this.signCert = getItem.Invoke(filtered, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same steps as LoadSignCert, but filters with 32 and stores the first match in
        /// encryptCert.
        /// </summary>
        private bool LoadEncryptCert()
        {
            try
            {
                object encoder = cryptoEncoderType.GetMethod("GetInstance").Invoke(null, null);
                object certList = certManagerType.GetMethod("LoadCertList", new Type[] { }, new System.Reflection.ParameterModifier[0]).Invoke(encoder, null);
                object filtered = certManagerType.GetMethod(
                    "GetCertByPropertyEx", new Type[] { typeof(int) }, new System.Reflection.ParameterModifier[0]).Invoke(certList, new object[] { 32 }
                    );
                MethodInfo getItem = certManagerType.GetMethod("GetItem");
                this.encryptCert = getItem.Invoke(filtered, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }
        public override void CAClose()
        {
            return;
        }
        public override string GetCertSN()
        {
            try
            {
                // The result of LoadSignCert is ignored. If loading fails, signCert stays null,
                // the invoke below throws, and the catch returns an empty string.
                if (this.signCert == null) LoadSignCert();
                return certType.GetMethod("get_CertSN").Invoke(this.signCert, null).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("金格航信GetCertSN:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCert == null) LoadSignCert();
                MethodInfo ownerMethod = certType.GetMethod("get_CertOwnerCN");
                object owner = ownerMethod.Invoke(this.signCert, null);
                MethodInfo subjectMethod = certType.GetMethod("get_CertSubject");
                object subject = subjectMethod.Invoke(this.signCert, null);
                // The lazy group is anchored to the end of input, so it captures everything after
                // the first "CN=" through the end of the concatenated text, including the
                // string-table suffix. No match yields an empty group value, not an exception.
                Regex cnRegex = new Regex("CN=(.*?)$");
                string unitName = cnRegex.Match(owner.ToString() + StringTable.StringTable.GetString2(81702)).Groups[1].Value;
                // Subjects containing this marker are upper-cased first, so its Latin letters
                // match in any case. The unit name is then the third '@'-separated piece: "a@b@c"
                // gives "c". Fewer than three pieces throws IndexOutOfRangeException, which the
                // catch turns into an empty result.
                if (subject.ToString().ToUpper().Contains("CA政务服务中心"))
                {
                    unitName = unitName.Split('@')[2];
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetCertUnitName:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                DateTime validDate;
                // This branch does not call LoadSignCert. It filters with 128 directly on the
                // encoder instance, without loading the list first.
                if (this.signCert == null)
                {
                    object encoder = cryptoEncoderType.GetMethod("GetInstance").Invoke(null, null);
                    object filtered = certManagerType.GetMethod(
                        "GetCertByPropertyEx", new Type[] { typeof(int) }, new System.Reflection.ParameterModifier[0]).Invoke(encoder, new object[] { 128 }
                        );
                    MethodInfo getItem = certManagerType.GetMethod("GetItem");
                    this.signCert = getItem.Invoke(filtered, new object[] { 0 });
                }
                // Every lowercase 't' in the effective-date text becomes a space before
                // DateTime.Parse, which parses with the current culture.
                validDate = DateTime.Parse(certType.GetMethod("get_CertEffectiveDate").Invoke(this.signCert, null).ToString().Replace("t", " "));
                // Components are not zero-padded, so a minute value of 7 prints as "7" rather than
                // "07". The hour is in 24-hour form.
                return validDate.Year.ToString() + "/" + validDate.Month.ToString() + "/" + validDate.Day.ToString() + " " + validDate.Hour.ToString() + ":" + validDate.Minute.ToString() + ":" + validDate.Second.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetCertValidDate:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string field)
        {
            try
            {
                if (this.signCert == null) LoadSignCert();
                // Returns the whole subject string of the signing certificate, loaded lazily as in
                // GetCertSN.
                return certType.GetMethod("get_CertSubject").Invoke(this.signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetCertDN:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                if (this.signCert == null) LoadSignCert();
                // Returns the signing certificate's hash property as text. GetCertEncrypt reads
                // the same property from encryptCert.
                return certType.GetMethod("get_CertHashProperty").Invoke(this.signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetCertConext:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string data, short flag)
        {
            try
            {
                // Does not load signCert lazily and relies on an earlier CertInit or getter. A
                // null target makes the invoke fail into the catch. The Base64 round trip returns
                // the same UTF-8 bytes, which GMSignData signs and which are returned as Base64.
                byte[] rawData = Encoding.UTF8.GetBytes(data);
                byte[] signInput = Convert.FromBase64String(Convert.ToBase64String(rawData));
                return
                    Convert.ToBase64String((byte[])certType.GetMethod("GMSignData", new Type[] { typeof(byte[]) }, new System.Reflection.ParameterModifier[0]).Invoke(this.signCert, new object[] { signInput }));
            }
            catch (Exception ex)
            {
                // The failure log includes the input data itself.
                ShowLog("金格航信SignData:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace + "_" + data);
                return "";
            }
        }
        public override string DataVerify(string data, string signature, string cert, short dataType, string extra, short flag1, short flag2)
        {
            try
            {
                // The certificate text is Base64-decoded and given to the SM2 certificate type.
                // The code treats a null result from X509CheckCert as a passed check, and any
                // non-null result as failure. Only after that is the signature checked with
                // PKCS#1. Success is the string "True" and failure an empty string.
                byte[] certBytes = Convert.FromBase64String(cert);
                object sm2Cert = Activator.CreateInstance(this.sm2CertType, new object[] { certBytes });
                object checkResult = sm2CertType.GetMethod("X509CheckCert", new Type[] { }, new System.Reflection.ParameterModifier[0]).Invoke(sm2Cert, null);
                if (checkResult != null)
                {
                    return "";
                }
                else
                {
                    CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)new CertificateLib.CertificateCollectionXClass().CreateCertificateBase64(cert);
                    // The result is compared through its string form, so only a value that prints
                    // exactly as "True" counts.
                    if (verifyCert.PKCS1Verify(signature, data).ToString() == "True")
                    {
                        return "True";
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("金格航信DataVerify:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace
                    + StringTable.StringTable.GetString2(94760) + data
                    + StringTable.StringTable.GetString2(94774) + signature
                    + StringTable.StringTable.GetString2(94796) + cert);
                return "";
            }
        }
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            try
            {
                // Parses the certificate from the cert text's bytes in the system default
                // encoding. The local fallback below parses the same text again as Base64.
                X509Certificate2 certificate = new X509Certificate2(System.Text.Encoding.Default.GetBytes(cert));
                // Certificates from this one named test issuer skip the remote service and use
                // only the local PKCS#1 check.
                if (certificate.Issuer.Contains("CFCA SM2 OCA4 TEST CA"))
                {
                    CertificateLib.CertificateXClass testCert = (CertificateLib.CertificateXClass)new CertificateLib.CertificateCollectionXClass().CreateCertificateBase64(cert);
                    if (testCert.PKCS1Verify(signature, data).ToString() == "True")
                    {
                        return "True";
                    }
                    return "";
                }

                // Three app settings, keyed by string-table names, configure the remote client.
                // All three must be non-empty. Otherwise the log records which ones are present,
                // masked by DescribeSetting, and verification fails.
                string setting1 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3280912)];
                string setting2 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3280940)];
                string setting3 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3280962)];
                if (string.IsNullOrEmpty(setting1) || string.IsNullOrEmpty(setting3) || string.IsNullOrEmpty(setting2))
                {
                    WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(3280984) + DescribeSetting(setting1)
                        + StringTable.StringTable.GetString2(3281060) + DescribeSetting(setting2)
                        + StringTable.StringTable.GetString2(3281088) + DescribeSetting(setting3));
                    return "";
                }

                // The remote service verifies the signature as PKCS#7 over data. No error means
                // "True". Error code 501 is logged and fails with no local retry. Any other error
                // falls back to X509Certificate2.Verify chain validation plus a local PKCS#1
                // check, and both must pass.
                Scca.Api.ISccaClient client = new Scca.Api.DefaultSccaClient(setting1, setting2, setting3);
                Scca.Api.Request.SccaUapVerifypkcs7Request request = new Scca.Api.Request.SccaUapVerifypkcs7Request();
                request.toSign = data;
                request.signedData = signature;
                Scca.Api.Response.SccaUapVerifypkcs7Response response = client.Execute<Scca.Api.Response.SccaUapVerifypkcs7Response>(request);
                if (!response.IsError)
                {
                    return "True";
                }
                if (response.code == 501)
                {
                    WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(3281114));
                    return "";
                }

                CertificateLib.CertificateXClass localCert = (CertificateLib.CertificateXClass)new CertificateLib.CertificateCollectionXClass().CreateCertificateBase64(cert);
                if (certificate.Verify() && localCert.PKCS1Verify(signature, data).ToString() == "True")
                {
                    return "True";
                }
                // The failure log includes the remote service's message.
                WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(3281148) + response.message);
                return "";
            }
            catch (Exception ex)
            {
                // Any exception, including a certificate that cannot be parsed, is logged at error
                // level and reported as failure.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3281148) + ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Masks a setting for logging: null or empty gives "", anything else gives "***". The log
        /// thus shows whether a value is present without revealing it.
        /// </summary>
        private static string DescribeSetting(string value)
        {
            return string.IsNullOrEmpty(value) ? "" : "***";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load as in GetCertSN. If loading fails, the invoke on a null target throws
                // and an empty string is returned.
                if (this.encryptCert == null) LoadEncryptCert();
                return certType.GetMethod("get_CertHashProperty").Invoke(this.encryptCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetCertEncrypt:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds a certificate object from Base64 text, encrypts the UTF-8 bytes of plainText with
        /// SMPubEncData and returns the result as Base64. It has no catch of its own; both callers
        /// in GetEncryptSK wrap it.
        /// </summary>
        private string EncryptWithCert(string certBase64, string plainText)
        {
            object cert = Activator.CreateInstance(this.certType, new object[] { certBase64 });
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            return
                Convert.ToBase64String((byte[])certType.GetMethod("SMPubEncData", new Type[] { typeof(byte[]) }, new System.Reflection.ParameterModifier[0]).Invoke(cert, new object[] { plainBytes }));
        }
        public override string GetEncryptSK(string key, string certPath)
        {
            string certText;
            string result;
            // A file that exists at certPath takes precedence over the key's encryption
            // certificate. The PEM header, footer and every CR and LF are stripped to leave one
            // Base64 line. The file read sits outside any try, so an I/O error propagates to the
            // caller.
            if (System.IO.File.Exists(certPath))
            {
                ShowLog("使用文件方式设置加密对象");
                certText = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    result = EncryptWithCert(certText, key);
                }
                catch (Exception ex)
                {
                    ShowLog("使用文件方式设置加密对象发生异常:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("使用USBKEY方式设置加密对象");
                try
                {
                    // Passes the encryption certificate's hash-property text to EncryptWithCert as
                    // the Base64 certificate.
                    string encryptCertText = GetCertEncrypt();
                    result = EncryptWithCert(encryptCertText, key);
                }
                catch (Exception ex)
                {
                    ShowLog("使用USBKEY方式设置加密对象发生异常:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // The ciphertext is Base64-decoded and passed to the SM2 certificate constructor.
                // SMPriDecData is then invoked with no arguments, and its bytes are read as UTF-8,
                // matching the UTF-8 encoding used in EncryptWithCert.
                byte[] encryptedBytes = Convert.FromBase64String(encryptedKey);
                object sm2Cert = Activator.CreateInstance(this.sm2CertType, new object[] { encryptedBytes });
                byte[] plainBytes = (byte[])sm2CertType.GetMethod("SMPriDecData", new Type[] { }, new System.Reflection.ParameterModifier[0]).Invoke(sm2Cert, null);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetDecryptSK:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            // Appends string-table entries one per line in a fixed order. The result depends only
            // on the table, not on instance state.
            StringBuilder viewSignProvider = new StringBuilder();
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2582838));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2583212));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1566132));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2583434));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3281392));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3282332));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2584668));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2585052));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3282710));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(98328));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3283434));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1568534));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1568966));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1569432));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2585478));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3180726));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1570524));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2585790));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(1575180));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(682690));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(118890));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(102530));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3283792));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(3284258));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(846156));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2586658));
            viewSignProvider.AppendLine(StringTable.StringTable.GetString2(2587006));
            return viewSignProvider;
        }

        public override StringBuilder EpClientObj()
        {
            // Same pattern as EpClientJS, with its own set of string-table entries.
            StringBuilder epclientobj = new StringBuilder();
            epclientobj.AppendLine(StringTable.StringTable.GetString2(1235036));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(1575778));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(104472));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(104264));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(3284854));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(3285066));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(3285284));
            epclientobj.AppendLine(StringTable.StringTable.GetString2(2204096));
            return epclientobj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder epclientjs = new StringBuilder();
            // Needs a live HTTP request, because HttpContext.Current is null outside one. Trimming
            // and then appending '/' leaves exactly one trailing slash: "/" stays "/" and "/app"
            // becomes "/app/".
            String rootpath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            epclientjs.AppendLine("<script type='text/javascript' src='" + rootpath + @"epclient/DIVCA.js' defer></script>");
            return epclientjs;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "";
        }

        public override int CheckUserPin(string pin)
        {
            // Returns 1 for any pin without inspecting it.
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            return "";
        }

        public override string GetDeviceNum()
        {

            // The portal control is created inside a BeginInit/EndInit pair and added to a new
            // Form before EndInit, so it has a container. The serial number comes from
            // WebGetKeySn. The finally block disposes the control whether the read succeeds or
            // throws.
            AxiSignaturePortalLib.AxiSignaturePortal signaturePortal = null;
            try
            {
                signaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                signaturePortal.BeginInit();
                System.Windows.Forms.Form hostForm = new System.Windows.Forms.Form();
                hostForm.Controls.Add(signaturePortal);
                signaturePortal.EndInit();
                signaturePortal.WebShowInternalMsg(false);
                return signaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                ShowLog("金格航信GetDeviceNum:" + ex.Message + Environment.NewLine + "info:" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (signaturePortal != null)
                {
                    signaturePortal.Dispose();
                }
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, mapping three fixed keys to string-table
            // values. Callers can modify it without affecting later calls.
            Dictionary<string, string> ret = new Dictionary<string, string>
			{
				{
					"XIAPUSHOUJI",
					StringTable.StringTable.GetString2(122920)
				},
				{
					"XIAEMAIL",
					StringTable.StringTable.GetString2(3285644)
				},
				{
					"KEYSN",
					StringTable.StringTable.GetString2(3288488)
				}
			};
            return ret;
        }
    }
}
