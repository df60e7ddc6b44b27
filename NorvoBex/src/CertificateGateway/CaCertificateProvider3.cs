/*
 * Finds a signing certificate and an encryption certificate on a key device through a COM
 * certificate collection, filtered by a configured issuer, and uses them to sign, verify, encrypt
 * and decrypt strings for the CommonCA base. CAInit must run first to create the shared
 * collection. CertInit then loads both certificates, and most accessors reload the signing or
 * encryption certificate on their own while its field is still null. Most public methods catch
 * exceptions, log them, and return an empty string, "F", 0 or 2 instead of throwing. Other COM
 * objects handle PIN checks and device queries, and the page-script builders assemble string-table
 * entries with the issuer and a homepage inserted.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using NorvoBex;
namespace CertificateGateway
{
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by LoadEncryptionCertificate. It is null until a load assigns it and again after
        /// CAClose, and a failed reload leaves the previous value in place.
        /// </summary>
        private EpCertToolLib.CertificateX encptCertX = null;
        /// <summary>
        /// Set by LoadSigningCertificate, with the same lifetime rules as the encryption
        /// certificate field.
        /// </summary>
        private EpCertToolLib.CertificateX signCertX = null;
        /// <summary>
        /// Shared by both loaders and by the Base64 certificate builders. Each loader rewrites
        /// every search filter before calling Load, so filters from the other loader do not carry
        /// over.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certCollectX = null;
        /// <summary>
        /// Two empty entries. GetProgID returns this same array instance each time, so a caller
        /// that changes it changes later results.
        /// </summary>
        private string[] progID = new string[] { "", "" };

        public override int CAType()
        {
            return 320;
        }


        /// <summary>
        /// The argument is ignored. Returns 1 once the collection object exists, or logs and
        /// returns 0 if creating the COM object throws.
        /// </summary>
        public override int CAInit(int b)
        {
            try
            {
                certCollectX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progID;
        }

        /// <summary>
        /// After this call the loaders fail and return false until CAInit runs again, because they
        /// use certCollectX. The two verify methods recreate the collection on their own.
        /// </summary>
        public override void CAClose()
        {
            certCollectX = null;
            encptCertX = null;
            signCertX = null;
        }

        public override string GetIssuer()
        {
             
            // An empty or missing ca_issuer setting falls back to the built-in name. The result is
            // used as a substring filter by both loaders and is also inserted into EpClientJS.
            string issue = ConfigurationManager.AppSettings["ca_issuer"];
            if (string.IsNullOrEmpty(issue))
            {
                issue = "Jitsurag";
            }
            return issue;
        }

        /// <summary>
        /// Searches the key store for a signing certificate. The Load result is handled three ways:
        /// 0 returns false, 1 takes the only entry, and any other value asks the user to pick. Any
        /// exception returns false and leaves signCertX unchanged.
        /// </summary>
        public bool LoadSigningCertificate()
        {
            try
            {
                certCollectX.Quiet = 1;
                certCollectX.CryptoInterface = 3;
                certCollectX.ProviderModuleName = "ikey";
                // This key-usage filter value is the only search setting that differs from
                // LoadEncryptionCertificate, which uses 16.
                certCollectX.CF_KeyUsage = 32;
                certCollectX.CF_Issuer_Contains = this.GetIssuer();
                int res = certCollectX.Load();
                if (res == 0)
                {
                    return false;
                }
                else if (res == 1)
                {
                    signCertX = certCollectX.GetAt(0);
                    signCertX.Quiet = 1;
                    return true;
                }
                else
                {
                    // Blocks the calling thread on a selection dialog whenever the Load result is
                    // neither 0 nor 1.
                    signCertX = certCollectX.SelectCertificateDialog();
                    signCertX.Quiet = 1;
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Same search as LoadSigningCertificate, but with key-usage filter 16, and it stores the
        /// result in encptCertX.
        /// </summary>
        public bool LoadEncryptionCertificate()
        {
            try
            {
                certCollectX.Quiet = 1;
                certCollectX.CryptoInterface = 3;
                certCollectX.ProviderModuleName = "ikey";
                certCollectX.CF_KeyUsage = 16;
                certCollectX.CF_Issuer_Contains = this.GetIssuer();
                int res = certCollectX.Load();

                if (res == 0)
                {
                    return false;
                }
                else if (res == 1)
                {
                    encptCertX = certCollectX.GetAt(0);
                    encptCertX.Quiet = 1;
                    return true;
                }
                else
                {
                    encptCertX = certCollectX.SelectCertificateDialog();
                    encptCertX.Quiet = 1;
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// All three arguments are ignored. Because &amp;&amp; short-circuits, the encryption
        /// certificate is not loaded when the signing load fails. Returns 1 only when both loads
        /// report true.
        /// </summary>
        public override int CertInit(int b, string containp, string aa)
        {
            try
            {
                if (LoadSigningCertificate() && LoadEncryptionCertificate())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("CertInit Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If this lazy load fails, signCertX stays null, the next line throws, and the
                // catch returns an empty string.
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a display name from the signing certificate's FriendlyName. The rule depends on
        /// whether the uppercased Issuer contains one of two markers. Any failure yields an empty
        /// string.
        /// </summary>
        public override string GetCertUnitName()
        {
            string certName;
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                string name = signCertX.FriendlyName;
                string issuer = signCertX.Issuer;
                if (issuer.ToUpper().Contains("JITSURAG") || issuer.ToUpper().Contains("JIT小融网络"))
                {
                    // 正式证书版本命名
                    if (name.ToUpper().Contains("OU"))
                    {
                        // Used when the uppercased name contains "OU", so lowercase "ou" also
                        // counts. Example: "a@b@Unit@x" splits into four parts and gives "Unit".
                        // With fewer than three parts, the whole name is kept.
                        string[] arrName = name.Split('@');
                        certName = arrName.Length > 2 ? arrName[2] : name;
                    }
                    else
                    {
                        certName = name;
                    }
                }
                else
                {
                    // 测试证书版本命名
                    Regex regex = new Regex("CN=.*?,", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    // The lazy pattern runs from the first "CN=" up to the next comma. If the name
                    // has no comma after CN=, nothing matches and the whole FriendlyName goes on
                    // to the digit check.
                    MatchCollection mc = regex.Matches(name);

                    if (mc.Count > 0)
                    {
                        // Example: "CN=Acme Co123456,O=X" matches "CN=Acme Co123456,". Dropping
                        // the first three characters leaves "Acme Co123456,", and the next step
                        // trims it at the comma to "Acme Co123456".
                        name = mc[0].Value.Substring(3, mc[0].Value.Length - 3);

                        if (name.Contains(","))
                        {
                            name = name.Substring(0, name.IndexOf(','));
                        }
                    }

                    // Continuing the example, "Acme Co123456" ends in six digits, so the result is
                    // "Acme Co".
                    if (this.EndsWithSixDigits(name))
                    {
                        certName = name.Substring(0, name.Length - 6);
                    }
                    else
                    {
                        certName = name;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertSN Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                certName = "";
            }
            return certName;
        }

        /// <summary>
        /// Requires more than six characters, so a name made only of six digits is never reduced to
        /// an empty string. Example: "Unit123456" gives true and "Unit12345a" gives false.
        /// </summary>
        private bool EndsWithSixDigits(string str)
        {
            if (str.Length <= 6)
            {
                return false;
            }

            int chartEncoding;
            string toCheck = str.Substring(str.Length - 6);
            for (int c = 0; c < toCheck.Length; c++)
            {
                char cheCh = toCheck[c];
                // ASCII encoding turns any non-ASCII character into '?', code 63, so full-width or
                // other non-Latin digits fail the '0'–'9' range check (48–57).
                chartEncoding = Encoding.ASCII.GetBytes(cheCh.ToString())[0];
                if (chartEncoding < 48 || chartEncoding > 57)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the unprocessed FriendlyName that GetCertUnitName starts from, loading the
        /// signing certificate first if needed.
        /// </summary>
        public string GetFriendlyName()
        {
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.FriendlyName ;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertSN Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns NotAfterSystemTime from the library unchanged, in whatever format the library
        /// produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// The container argument is ignored. The value returned is the signing certificate's
        /// Issuer string.
        /// </summary>
        public override string GetCertDN(string containp)
        {
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Content property, loading the certificate first if the
        /// field is null.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nHashType is ignored, and the signature comes from PKCS1String on the signing
        /// certificate. On failure the input data is written to the log and an empty string is
        /// returned.
        /// </summary>
        public override string SignData(string data, short nHashType)
        {
            try
            {
                if (signCertX == null)
                {
                    LoadSigningCertificate();
                }
                return signCertX.PKCS1String(data);
            }
            catch (Exception e)
            {
                ShowLog("SignData DotNet Data Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + "Data:" + data);
                return "";
            }
        }

        /// <summary>
        /// Builds the certificate from certBase64 on every call, so the call does not depend on any
        /// loaded certificate. It creates the collection itself when CAInit has not run, and all
        /// other parameters are ignored.
        /// </summary>
        public override string DataVerify(string Hex, string certBase64, string SignValue, short nSvrCertVerifyType, string sCertVerifyPwd, short plain, short signtype)
        {
            try
            {
                if (certCollectX == null)
                {
                    certCollectX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCertX = certCollectX.CreateCertificateBase64(certBase64);
                // The signature is passed first and the data second. The result is compared in its
                // string form, and anything other than "T" becomes "F".
                string res1 = verifyCertX.PKCS1Verify(SignValue, Hex).ToString();
                if (res1 == "T") { return "T"; } else { return "F"; }
            }
            catch (Exception e)
            {
                ShowLog("DataVerify DotNet Data Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace
                    + "Data:" + Hex
                    + "CertBase64:" + certBase64
                    + "SignValue" + SignValue);
                return "F";
            }
        }

        /// <summary>
        /// Same as DataVerify, except that the certificate built from Base64 is set to Quiet before
        /// verifying.
        /// </summary>
        public override string DataVerifyOnServer(string Hex, string certBase64, string SignValue)
        {
            try
            {
                if (certCollectX == null)
                {
                    certCollectX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCertX = certCollectX.CreateCertificateBase64(certBase64);
                verifyCertX.Quiet = 1;
                string res1 = verifyCertX.PKCS1Verify(SignValue, Hex).ToString();
                if (res1 == "T") { return "T"; } else { return "F"; }
            }
            catch (Exception e)
            {
                ShowLog("DataVerify DotNet Data Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace
                    + "Data:" + Hex
                    + "CertBase64:" + certBase64
                    + "SignValue" + SignValue);
                return "F";
            }
        }

        /// <summary>
        /// Returns the encryption certificate's Content, loading the certificate first only while
        /// the field is null.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encptCertX == null)
                {
                    LoadEncryptionCertificate();
                }
                return encptCertX.Content;
            }
            catch (Exception e)
            {
                ShowLog("getCert DotNet Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// certBase64 is first treated as a file path. If the file exists, its certificate is used
        /// for encryption. Otherwise the value is not used at all, and the encryption certificate
        /// from the key is reloaded on every call, which may show the selection dialog.
        /// </summary>
        public override string GetEncryptSK(string data, string certBase64)
        {
            string a;
            if (File.Exists(certBase64))
            {
                try
                {
                    ShowLog("File Exists");
                    // Removing the PEM header and footer lines and then the \n and \r characters
                    // turns a PEM file with either line-ending style into one bare Base64 string.
                    string myCertStr = File.ReadAllText(certBase64).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\n", "");
                    myCertStr = myCertStr.Replace("\r","");
                    myCertStr = myCertStr.Replace("\r\n", "");
                    // Uses certCollectX without creating it, so this branch depends on CAInit.
                    // Without it, the exception is caught and an empty string is returned.
                    EpCertToolLib.CertificateX fileCertX = certCollectX.CreateCertificateBase64(myCertStr);
                    a = fileCertX.PublicEncrypt(data);
                }
                catch (Exception e)
                {
                    ShowLog("GetEncryptSK with isKKB Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                    a = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("File not Exists");
                    LoadEncryptionCertificate();
                    a = encptCertX.PublicEncrypt(data);
                }
                catch (Exception e)
                {
                    ShowLog("GetEncryptSK with Data Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                    a = "";
                }
            }
            return a;
        }

        public override string GetDecryptSK(string data)
        {
            try
            {
                // Reloads on every call. If the reload fails without reassigning the field, an
                // encryption certificate from an earlier load is still used.
                LoadEncryptionCertificate();
                return encptCertX.PrivateDecrypt(data);
            }
            catch (Exception e)
            {
                ShowLog("GetDecryptSK DotNet Error:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
         
        /// <summary>
        /// Assembles script lines from string-table entries in a fixed order, and AppendLine ends
        /// each with a newline. The issuer is inserted between two pairs of entries and the
        /// homepage between another pair. The homepage comes from ca_homepage, with a built-in
        /// fallback when the setting is empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string sIssuer = this.GetIssuer();
            string sHomePage = ConfigurationManager.AppSettings["ca_homepage"];
            if (string.IsNullOrEmpty(sHomePage))
            {
                sHomePage = "https://www.jit-e.com/home/index";
            }
            sb.AppendLine(StringTable.StringTable.GetString2(1533576));
            sb.AppendLine(StringTable.StringTable.GetString2(1342782));
            sb.AppendLine(StringTable.StringTable.GetString2(846156));
            sb.AppendLine(StringTable.StringTable.GetString2(1342926) + sIssuer + StringTable.StringTable.GetString2(1343364));
            sb.AppendLine(StringTable.StringTable.GetString2(1344042) + sIssuer + StringTable.StringTable.GetString2(1344478));
            sb.AppendLine(StringTable.StringTable.GetString2(1345148));
            sb.AppendLine(StringTable.StringTable.GetString2(1345434));
            sb.AppendLine(StringTable.StringTable.GetString2(3481082));
            // This entry is appended twice, once here and again after the next line, so moving
            // either changes the output.
            sb.AppendLine(StringTable.StringTable.GetString2(1346454));
            sb.AppendLine(StringTable.StringTable.GetString2(1346122));
            sb.AppendLine(StringTable.StringTable.GetString2(1346454));
            sb.AppendLine(StringTable.StringTable.GetString2(1346788));
            sb.AppendLine(StringTable.StringTable.GetString2(1347168));
            sb.AppendLine(StringTable.StringTable.GetString2(1347530));
            sb.AppendLine(StringTable.StringTable.GetString2(1534276) + sHomePage + StringTable.StringTable.GetString2(1534424));
            sb.AppendLine(StringTable.StringTable.GetString2(1348160));
            sb.AppendLine(StringTable.StringTable.GetString2(1348578));
            sb.AppendLine(StringTable.StringTable.GetString2(1349220));
            sb.AppendLine(StringTable.StringTable.GetString2(1349524));
            sb.AppendLine(StringTable.StringTable.GetString2(1534776));
            sb.AppendLine(StringTable.StringTable.GetString2(1233652));
            sb.AppendLine(StringTable.StringTable.GetString2(2452018));
            sb.AppendLine(StringTable.StringTable.GetString2(3482096));
            sb.AppendLine(StringTable.StringTable.GetString2(3482380));
            return sb;
        }

        /// <summary>
        /// Five string-table entries in fixed order, with no values inserted.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(1350012));
            sb.AppendLine(StringTable.StringTable.GetString2(1038612));
            sb.AppendLine(StringTable.StringTable.GetString2(1536564));
            sb.AppendLine(StringTable.StringTable.GetString2(275464));
            sb.AppendLine(StringTable.StringTable.GetString2(275910));
            return sb;
        }

        /// <summary>
        /// This provider supplies no extra script, so it returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Returns an empty name for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the type tag "certcollect" for this provider.
        /// </summary>
        public override string ZhengShuType()
        {
            return "certcollect";
        }

        /// <summary>
        /// Hosts the control in a throwaway Form so it is initialized inside a container before
        /// CheckUserPin is called. The control's result code is returned as is, and an exception
        /// returns 2.
        /// </summary>
        public override int CheckUserPin(string userpin)
        {
            AxIWEBOALib.AxDocEdit edt = null;
            Form from = null;
            try
            {
                edt = new AxIWEBOALib.AxDocEdit();
                from = new Form();
                ((System.ComponentModel.ISupportInitialize)(edt)).BeginInit();
                // Adding the control between BeginInit and EndInit completes its initialization
                // once it has a parent.
                from.Controls.Add(edt);
                ((System.ComponentModel.ISupportInitialize)(edt)).EndInit();
                int result = edt.CheckUserPin(100, userpin, "");
                if (result == 1) { return 1; }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every return path, so the form is closed and the control is disposed
                // even when CheckUserPin throws.
                if (from != null)
                {
                    from.Close();
                }
                if (edt != null)
                {
                    edt.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new device COM object per call, queries index 0, and returns the result as
        /// text. Any failure returns an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                HSICCERTXLib.CertX hsic = new HSICCERTXLib.CertXClass();
                return hsic.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetDeviceNum Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// The license argument is ignored, so this behaves exactly like GetDeviceNum.
        /// </summary>
        public override string GetDeviceNumWithLic(string licen)
        {
            try
            {
                HSICCERTXLib.CertX hsic = new HSICCERTXLib.CertXClass();
                return hsic.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetDeviceNum Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// Same pattern as GetDeviceNum, but queries the device company for index 0.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                HSICCERTXLib.CertX hsic = new HSICCERTXLib.CertXClass();
                return hsic.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetDeviceNum Error:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns the fixed value 1 for this provider.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// Returns "T" without examining any certificate.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "T";
            }
            catch (Exception ex)
            {
                return "F";
            }
             
        } 

        /// <summary>
        /// Returns false, telling callers to skip the root check for this provider.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary on each call. Dictionary.Add throws on a repeated key, so any
        /// new entry needs a key that is not already used.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            Dictionary<string, string> cert = new Dictionary<string, string>();
            cert.Add("7", "CN");
            cert.Add("5", "C");
            cert.Add("13", "企业数字签名证书介质CALIB库_HASH算法256");
            return cert;
        }




        /// <summary>
        /// Reloads the encryption certificate on every call and has no try block of its own. The
        /// loader swallows its own exceptions, so this returns an empty string only when no
        /// encryption certificate has ever been assigned.
        /// </summary>
        public override string GetCertSKID()
        {
            LoadEncryptionCertificate();
            return encptCertX == null ? "" : encptCertX.CertSubjectKeyID;
        }
    }
}
