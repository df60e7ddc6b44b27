/*
 * Wraps a certificate component for the CommonCA base: it loads a signing certificate and an
 * encryption certificate from one shared certificate collection, then uses them to make and check
 * PKCS#1 signatures and to seal and open keys. CAInit creates that collection, and the load
 * methods, the PIN checks and GetEncryptSK all reuse it, so CAInit must run first;
 * DataVerifyOnServer alone creates it when it is null. Most getters load the signing certificate
 * on demand while it is still null. The PIN lives in a field. SignData first tries a PIN kept in
 * the current-user registry and decrypted with a key built from a device serial. EnsureUserPin
 * then checks that PIN or falls back to a PIN dialog, and CAClose clears the collection, both
 * certificates and the PIN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Web;
using Microsoft.Win32;
using System.Configuration;
using System.Text.RegularExpressions;
using log4net;
using CertificateLib;
using CaContracts;
using NorvoBex;

namespace CertificateSigning9
{
    /// <summary>
    /// Holds the collection, both certificates and the PIN as instance state, so every call on one
    /// instance works against whatever the last load or PIN check left behind.
    /// </summary>
    class CertificateSigner : NorvoBex.CommonCA
    {
        
        /// <summary>
        /// Set only by LoadSigningCertificate. It is null until then and again after CAClose, and
        /// the getters check for null to decide whether to load.
        /// </summary>
        private CertificateXClass signCertificate;
        private CertificateXClass encryptCertificate;
        /// <summary>
        /// Each load overwrites the collection's CryptoInterface, ProviderModuleName, Quiet and
        /// CF_KeyUsage, so the settings from the most recent load stay in effect for later calls.
        /// </summary>
        private CertificateCollectionXClass certificateCollection;
        
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that DecryptRegistryPin reads. The static constructor
        /// sets it once from the string table.
        /// </summary>
        public static String RegistryKeyPath;
        /// <summary>
        /// An empty string means no usable PIN is known. EnsureUserPin, SignData and GetDecryptSK
        /// all treat "" as the signal to stop.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Two empty entries, returned as they are by GetProgID.
        /// </summary>
        private String[] progIds = new String[2] { "","" };
        static CertificateSigner()
        {
            // The static constructor runs before the class is first used, so DecryptRegistryPin,
            // which is static, always sees the path already set.
            RegistryKeyPath = StringTable.StringTable.GetString2(370302);
        }
        public CertificateSigner()
        {
            // Starting from "" rather than null keeps the comparisons with "" in SignData and
            // GetDecryptSK consistent from the first call.
            this.userPin = "";
        }
        public override int CAType()
        {
            return 217;
        }
        /// <summary>
        /// Only creates the collection and ignores UserType. It returns 1 on success, and 0 after
        /// logging if construction throws.
        /// </summary>
        public override int CAInit(int UserType)
        {
            try
            {
                this.certificateCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447262) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return this.progIds;
        }
        public override void CAClose()
        {
            // After this, any load method throws on the null collection and returns false through
            // its catch, so CAInit must run again before the instance is reused.
            this.certificateCollection = null;
            this.signCertificate = null;
            this.encryptCertificate = null;
            this.userPin = "";
        }

        /// <summary>
        /// Searches with CryptoInterface 2 first and retries with 1 only when that finds nothing,
        /// with the same provider, quiet mode and key-usage filter 32 both times. With exactly one
        /// match it takes that certificate without asking, and with two or more it opens the
        /// library's selection dialog. It returns false on zero matches or on any exception,
        /// leaving signCertificate as it was.
        /// </summary>
        public bool LoadSigningCertificate()
        {
            try
            {
                this.certificateCollection.CryptoInterface = 2;
                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CF_KeyUsage = 32;
                // Load returns the number of certificates that pass the filter, and that count
                // picks the branch below.
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    // All four settings are set again, so the second Load differs from the first
                    // only in the interface.
                    this.certificateCollection.CryptoInterface = 1;
                    this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);

                    this.certificateCollection.Quiet = 1;
                    this.certificateCollection.CF_KeyUsage = 32;
                    certCount = this.certificateCollection.Load();

                }
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.signCertificate = (CertificateXClass)this.certificateCollection.GetAt(0);
                    return true;
                }
                // Two or more matches: the user picks one, and the method returns true without
                // checking what the dialog returned.
                this.signCertificate = (CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                return true;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447354) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Runs the same two-pass search as LoadSigningCertificate, but with key-usage filter 16,
        /// and stores the result in encryptCertificate. It reconfigures the shared collection too.
        /// </summary>
        public bool LoadEncryptionCertificate()
        {
            try
            {
                this.certificateCollection.CryptoInterface = 2;
                this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);

                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CF_KeyUsage = 16;
                int certCount = this.certificateCollection.Load();
                if (certCount == 0)
                {
                    this.certificateCollection.CryptoInterface = 1;
                    this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1447322);

                    this.certificateCollection.Quiet = 1;
                    this.certificateCollection.CF_KeyUsage = 16;
                    certCount = this.certificateCollection.Load();
                }

                if (certCount == 0)
                {//未找到 
                    return false;
                }
                if (certCount == 1)
                {
                    this.encryptCertificate = (CertificateXClass)this.certificateCollection.GetAt(0);
                    return true;
                }
                this.encryptCertificate = (CertificateXClass)this.certificateCollection.SelectCertificateDialog();
                return true;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447390) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447426) + ex.StackTrace);
                return false;
            }
        }
        public override int CertInit(int t, string Unitname, string unitcode)
        {
            try
            {
                // Because && short-circuits, the encryption load is skipped when the signing load
                // fails. The result is 1 only when both succeed, and t, Unitname and unitcode are
                // not used.
                if (LoadSigningCertificate() && LoadEncryptionCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447458) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // The getters below share this lazy pattern. The load result is ignored, so if no
                // certificate is found the property access throws NullReferenceException, and the
                // catch logs it and returns "".
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                return this.signCertificate.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447490) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                // Starts from FriendlyName and replaces it with capture group 1 of the first
                // match. When nothing matches, the full friendly name is returned unchanged.
                string unitName = this.signCertificate.FriendlyName;
                Regex regex = new Regex(StringTable.StringTable.GetString2(1223154)
                    , RegexOptions.IgnoreCase | RegexOptions.Compiled);//获取组织（单位）名
                MatchCollection mc = regex.Matches(unitName);
                if (mc.Count > 0)
                {
                    unitName = mc[0].Groups[1].Value;
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447526) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                // Returns the library's end-of-validity text as it is, without parsing or
                // reformatting.
                return this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447564) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// CertOID is ignored, and the result is always the signing certificate's Issuer.
        /// </summary>
        public override string GetCertDN(string CertOID)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                return this.signCertificate.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447604) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertSubject()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                // Returns the certificate's OrganizationCode property, not a full subject string.
                return this.signCertificate.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447644) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }
                // Returns the Content property of the signing certificate, the same property
                // GetCertEncrypt reads from the encryption certificate.
                return this.signCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1447680) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the device serial first; each call to GetDeviceNum creates a new control. Only
        /// when the file under the startup folder exists does it decrypt the registry PIN for that
        /// serial and store it in userPin. Otherwise it returns "" and leaves userPin unchanged.
        /// </summary>
        public string LoadStoredUserPin()
        {
            string DeviceNum = this.GetDeviceNum();
            string Unitname = "";
            if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
            {
                Unitname = CertificateSigner.DecryptRegistryPin(DeviceNum);
                this.userPin = Unitname;
            }
            return Unitname;
        }

        /// <summary>
        /// Leaves userPin either holding a PIN the collection accepted or empty. A stored PIN is
        /// checked first, and when it passes nothing else runs. A rejected or missing PIN leads to
        /// the dialog. A special exit value, an empty entry or a rejected entry all clear userPin,
        /// and the last two also show a message.
        /// </summary>
        public void EnsureUserPin()
        {
            String Uname = "";
            if (this.userPin != "" && this.userPin != null)
            {
                // The check method is called by name through reflection, and its result is
                // compared as text with a fixed string-table value. Equality counts as acceptance
                // here.
                object invokeRet = this.certificateCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, this.certificateCollection, new object[] { this.userPin });
                if (invokeRet.ToString() != StringTable.StringTable.GetString2(69826))
                {
                    PinDialogs.PinDialog G3 = new PinDialogs.PinDialog();
                    G3.ShowDialog();
                    Uname = G3.GetPin();
                    // When the dialog's exit field holds this string-table value, the attempt ends
                    // silently with userPin cleared.
                    if (G3.exit == StringTable.StringTable.GetString2(93762))
                    {
                        this.userPin = "";
                        return;
                    }
                    if (Uname == "")
                    {
                        this.userPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                        return;
                    }
                    // The entered PIN gets one check only. A wrong entry is not prompted for
                    // again.
                    if (this.certificateCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, this.certificateCollection, new object[] { Uname }).ToString() == StringTable.StringTable.GetString2(69826))
                    {
                        this.userPin = Uname;
                        return;
                    }
                    this.userPin = "";
                    MessageBox.Show(StringTable.StringTable.GetString2(1365728));
                    return;
                }
            }
            else
            {
                //口令为空，弹出口令界面
                PinDialogs.PinDialog G3 = new PinDialogs.PinDialog();
                G3.ShowDialog();
                Uname = G3.GetPin();
                if (G3.exit == StringTable.StringTable.GetString2(93762))
                {
                    this.userPin = "";
                    return;
                }
                if (Uname == "")
                {
                    this.userPin = "";
                    MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                    return;
                }
                // Same reflective check as for a stored PIN, here applied to the freshly entered
                // value.
                object off = this.certificateCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, this.certificateCollection, new object[] { Uname });
                if (off.ToString() == StringTable.StringTable.GetString2(69826))
                {
                    this.userPin = Uname;
                    return;
                }
                this.userPin = "";
                MessageBox.Show(StringTable.StringTable.GetString2(1365728));
            }
        }

        /// <summary>
        /// When the startup-folder file exists, it decrypts the stored PIN using a serial read
        /// under the license string that EpClientJS also uses as its default WebKey. That PIN
        /// overrides any earlier userPin. EnsureUserPin then validates it or prompts, and an empty
        /// result returns "" without signing. nflag is not used.
        /// </summary>
        public override string SignData(string SourceData, short nflag)
        {
            string Uname = "";
            try
            {
                if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                {
                    Uname = CertificateSigner.DecryptRegistryPin(this.GetDeviceNumWithLic(StringTable.StringTable.GetString2(1447722)));
                    this.userPin = Uname;
                }
                EnsureUserPin();
                if (this.userPin == "")
                {
                    return "";
                }
                // The result is ignored and the certificate is reloaded on every call, so the
                // selection dialog can appear again each time several certificates match. A null
                // certificate ends in the catch.
                LoadSigningCertificate();
                
                // The PIN is set on the certificate before PKCS1String produces the signature
                // text.
                this.signCertificate.UserPIN = userPin;
                return this.signCertificate.PKCS1String(SourceData);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1448286) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + SourceData);
                return "";
            }
        }
        /// <summary>
        /// Verifies against the Base64 Certificate when one is given, otherwise against the loaded
        /// signing certificate. When PKCS1Verify's text equals string 69826 it returns string
        /// 11324, and otherwise it returns 69826; exceptions also return 69826. ntype, RandomData,
        /// nFlag and OidIndex are not used.
        /// </summary>
        public override string DataVerify(string Signature, string Certificate,
            string SourceData, short ntype, string RandomData, short nFlag, short OidIndex)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSigningCertificate();
                }

                CertificateXClass verifyCertificate = string.IsNullOrEmpty(Certificate) ? this.signCertificate : (CertificateXClass)this.certificateCollection.CreateCertificateBase64(Certificate);
                if (verifyCertificate.PKCS1Verify(SourceData, Signature).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1448312) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + Signature + StringTable.StringTable.GetString2(94774) + Certificate + StringTable.StringTable.GetString2(94796) + SourceData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Works without CAInit by creating the collection itself, and needs no loaded certificate.
        /// When PKCS1Verify's text equals string 69826 it returns 69826, and otherwise it returns
        /// 11324. Errors go to WriteLog at error level and also return 11324.
        /// </summary>
        public override string DataVerifyOnServer(string Signature, string Certificate, string SourceData)
        {
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCertificate = (CertificateXClass)this.certificateCollection.CreateCertificateBase64(Certificate);
                if (verifyCertificate.PKCS1Verify(SourceData, Signature).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception a)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1448338) + a.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + a.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        /// <summary>
        /// Loads the encryption certificate lazily when it is null and returns its Content; any
        /// failure is logged and gives "".
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptionCertificate();
                }
                return this.encryptCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1448370) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Certificate is treated as a file path. When the file exists, five string-table fragments
        /// are removed from its text wherever they appear, and the rest is parsed as Base64 into a
        /// certificate that seals ToEncryptKey. Otherwise the local encryption certificate is
        /// reloaded and used. Both paths log and return "" on failure, and the file path needs the
        /// collection from CAInit.
        /// </summary>
        public override string GetEncryptSK(string ToEncryptKey, string Certificate)
        {
            string result = "";
            if (File.Exists(Certificate))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1448412));
                    string certText = File.ReadAllText(Certificate).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                    CertificateXClass fileCertificate = (CertificateXClass)this.certificateCollection.CreateCertificateBase64(certText);
                    result = fileCertificate.EnvSeal(ToEncryptKey);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1448444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                    return "";
                }
                return result;
            }
            try
            {
                ShowLog(StringTable.StringTable.GetString2(1448478));
                this.LoadEncryptionCertificate();
                result = this.encryptCertificate.EnvSeal(ToEncryptKey);
            }
            catch (Exception ex2)
            {
                ShowLog(StringTable.StringTable.GetString2(1448510) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex2.StackTrace);
                return "";
            }
            return result;
        }
        /// <summary>
        /// Unlike SignData, this does not read the registry. It relies on a userPin left by an
        /// earlier call or obtained through EnsureUserPin's dialog.
        /// </summary>
        public override string GetDecryptSK(string EncryptKey)
        {
            try
            {
                EnsureUserPin();
                if (userPin == "")
                {
                    return "";
                }
                LoadEncryptionCertificate();
                
                this.encryptCertificate.UserPIN = userPin;
                // EnvOpen's output is decoded from Base64 and then from UTF-8, so the opened
                // content must itself be Base64 text. Otherwise FormatException is thrown, and the
                // catch turns it into "".
                byte[] bytes = Convert.FromBase64String(this.encryptCertificate.EnvOpen((object)EncryptKey));
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1448544) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds text line by line from string-table fragments, splicing in WebKey and RequestUrl.
        /// WebKey comes from appSettings and falls back to the same license string SignData uses
        /// when the key is missing or empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder EpClientObj = new StringBuilder();
            string WebKey = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1448574)];
            if (string.IsNullOrEmpty(WebKey))
            {
                WebKey = StringTable.StringTable.GetString2(1447722);
            }
            string RequestUrl = "";
            // RequestUrl is built only inside an ASP.NET request and stays "" otherwise. It embeds
            // DateTime.Now.Millisecond (0 to 999), so it varies between calls, for example
            // ".../123..." and then ".../987...".
            if (HttpContext.Current != null)
            {
                RequestUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(1391748);
            }
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1448606));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(846156));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1448762));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1450212));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1451658));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1227002));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1451850));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1227882));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1228214));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1452288) + WebKey + StringTable.StringTable.GetString2(1452450) + WebKey + StringTable.StringTable.GetString2(1452608));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1228924));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1229286));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1452956) + WebKey + StringTable.StringTable.GetString2(1452450) + WebKey + StringTable.StringTable.GetString2(1453126));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1453470));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1454112));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1454592));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1454880));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1455538));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1455912));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1456042) + RequestUrl + StringTable.StringTable.GetString2(1456178));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1456902) + WebKey + StringTable.StringTable.GetString2(1452450) + WebKey + StringTable.StringTable.GetString2(1457008));
            return EpClientObj;
        }
        /// <summary>
        /// Returns two fixed string-table lines, in this order.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder EpClientObj = new StringBuilder();
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(1235036));
            EpClientObj.AppendLine(StringTable.StringTable.GetString2(113762));
            return EpClientObj;
        }
        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }


        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns a fixed string-table value.
            return StringTable.StringTable.GetString2(69820);
        }
        /// <summary>
        /// Creates the ActiveX wrapper and places it on a new Form that is never shown, between
        /// BeginInit and EndInit, because AxHost controls need a container. It then reads the
        /// serial with argument 4. A null or empty serial, or a logged exception, gives "".
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(ocxToChen1)).BeginInit();
            Form freeForm = new Form();
            freeForm.Controls.Add(ocxToChen1);
            ((System.ComponentModel.ISupportInitialize)(ocxToChen1)).EndInit();

            try
            {
                string sn = "";
                sn=ocxToChen1.ReadSerial(4);
                ocxToChen1.Dispose();
                if (!string.IsNullOrEmpty(sn))
                {
                    return sn;
                }
                return "";
            }
            catch (Exception EvtException)
            {
                ShowLog(StringTable.StringTable.GetString2(1457294) + EvtException.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + EvtException.StackTrace);
                return "";
            }
            finally
            {
                ocxToChen1 = null;
            }
        }
        /// <summary>
        /// Hosts the control the same way as GetDeviceNum but registers the license before reading,
        /// and turns a null serial into "". Unlike GetDeviceNum, errors are logged at error level
        /// and rethrown, so SignData's catch handles them and returns "".
        /// </summary>
        public override string GetDeviceNumWithLic(string license)
        {
            AxOCXTOCHENLib.AxOcxToChen ocxToChen1 = null;
            try
            {
                ocxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocxToChen1)).BeginInit();
                Form freeForm = new Form();
                freeForm.Controls.Add(ocxToChen1);
                ((System.ComponentModel.ISupportInitialize)(ocxToChen1)).EndInit();
                ocxToChen1.XSAddAboutLicense(license);
                string sn = ocxToChen1.ReadSerial(4);
                ocxToChen1.Dispose();
                if(sn==null)
                {
                    sn = "";
                }
                return sn;
            }
            catch (Exception EvtException)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1457334) + EvtException.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + EvtException.StackTrace);
                throw EvtException;
            }
        }
        /// <summary>
        /// Reads the value named after the device serial under RegistryKeyPath and decrypts it with
        /// 3DES. The key is the serial right-padded with '0' to at least 8 characters and cut to 8.
        /// For example, "A1B2C" gives "A1B2C000" and "1234567890" gives "12345678". A missing value
        /// or any exception, including a null device, returns "".
        /// </summary>
        public static string DecryptRegistryPin(string device)
        {
            try
            {
                string PassWorld = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, device);
                if (PassWorld != "")
                {
                    return ComFunction.Decrypt3DES(PassWorld, device.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// OpenSubKey returns null for an absent subkey, which leaves "". A missing value makes
        /// GetValue return null, so ToString throws and the empty catch also leaves "".
        /// </summary>
        public static string ReadRegistryValue(RegistryKey regkey, string subkey, string key)
        {
            string valueText = "";
            RegistryKey registryKey = regkey.OpenSubKey(subkey, true);
            if (registryKey != null)
            {
                try
                {
                    object value = registryKey.GetValue(key);
                    valueText = value.ToString();
                }
                catch (Exception)
                {
                }
            }
            return valueText;
        }
        /// <summary>
        /// Creates a COM object from a string-table CLSID instead of using the collection, then
        /// calls the same PIN-check method name through reflection. It returns 1 when the PIN
        /// matches, 0 when it does not, and 2 when the call throws. Activation happens before the
        /// try, so a failure to create the object reaches the caller.
        /// </summary>
        public override int CheckUserPin(string Pin)
        {
            object objDLL= Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(1457366))));
            try
            {
                object invokeRet = objDLL.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, objDLL, new object[] { Pin });
                if (invokeRet.ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1457442) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1447294) + ex.StackTrace);
                return 2;
            }
            finally
            {
                objDLL = null;
            }
        }

        public override bool NeedRootCheck()
        {
            // Always false.
            return false;
        }


        public override int GetCerType()
        {
            // Always 1.
            return 1;
        }

        /// <summary>
        /// Always returns string-table value 11324, without examining any certificate.
        /// </summary>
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
        /// Builds a new dictionary on each call with three fixed pairs. The keys must stay
        /// distinct, or the collection initializer throws ArgumentException at run time.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> rlt = new Dictionary<string, string>(){
            {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)}, 
            {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(1457476)}, 
            {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(1459296)}};
            return rlt;
        }

    }
}
