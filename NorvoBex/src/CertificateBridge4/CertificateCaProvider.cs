/*
 * Wraps a CertificateLib certificate collection behind the NorvoBex.CommonCA contract so that
 * callers can sign, verify, seal and open data and read certificate details. CAInit creates and
 * loads the collection, and the sign and encrypt certificates are then picked from it by reloading
 * with a key-usage filter. Most getters and SignData load the sign certificate on first use, while
 * GetCertEncrypt, GetEncryptSK and GetDecryptSK use the encrypt certificate. Most operations catch
 * exceptions, write a log entry and return 0, an empty string or a string-table entry, so failures
 * reach callers only through return values. CAClose clears all shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using CertificateLib;
using System.Text;
using System.Management;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Configuration;

namespace CertificateBridge4
{
    class CertificateCaProvider: NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached by LoadSignCertificate; the getters reload only while it is null, so one
        /// selection is reused until CAClose or another load replaces it.
        /// </summary>
        private CertificateXClass signCertificate;
        private CertificateXClass encryptCertificate;
        /// <summary>
        /// Shared by both load methods, so the key-usage filter set by the last load call stays on
        /// the collection until the next one changes it.
        /// </summary>
        private CertificateCollectionXClass certificateCollection;
        private string[] progIds;

        public CertificateCaProvider()
        {
            // GetProgID hands out this same two-element array, not a copy, so a caller that
            // changes it changes what later callers see.
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            // Fixed type code, returned unchanged on every call.
            return 175;
        }

        /// <summary>
        /// The argument is not read. Returns 1 once the collection is created, configured and
        /// loaded, or 0 after logging any exception.
        /// </summary>
        public override int CAInit(int i)
        {
            try
            {
                certificateCollection = new CertificateCollectionXClass();
                certificateCollection.CryptoInterface = 1;
                // Interface and provider module are set before the first Load call.
                certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(0x12A97A);
                certificateCollection.Load();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7D9C) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID() { return progIds; }
        public override void CAClose() { certificateCollection = null; signCertificate = null; encryptCertificate = null; }

        /// <summary>
        /// Reloads the shared collection filtered by key usage 32 and uses the count Load returns:
        /// 0 gives false and leaves any cached certificate as it was, 1 takes the entry at index 0,
        /// and 2 or more take whatever SelectCertificateDialog returns. It has no try block and
        /// needs CAInit to have created the collection, so exceptions reach the caller.
        /// </summary>
        public bool LoadSignCertificate()
        {
            certificateCollection.Quiet = 1;
            certificateCollection.CF_KeyUsage = 32;
            int certCount = certificateCollection.Load();
            if (certCount == 0) return false;
            else if (certCount == 1) { signCertificate = (CertificateXClass)certificateCollection.GetAt(0); return true; }
            else { signCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog(); return true; }
        }

        /// <summary>
        /// Same steps as LoadSignCertificate but with key usage 16, storing the result in
        /// encryptCertificate and leaving that filter on the collection.
        /// </summary>
        public bool LoadEncryptCertificate()
        {
            certificateCollection.Quiet = 1;
            certificateCollection.CF_KeyUsage = 16;
            int certCount = certificateCollection.Load();
            if (certCount == 0) return false;
            else if (certCount == 1) { encryptCertificate = (CertificateXClass)certificateCollection.GetAt(0); return true; }
            else { encryptCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog(); return true; }
        }

        public override int CertInit(int type, string cert, string flag)
        {
            // None of the arguments are read. Because && short-circuits, the encrypt certificate
            // is not loaded when no sign certificate is found, and 1 comes back only when both
            // loads succeed.
            try { if (LoadSignCertificate() && LoadEncryptCertificate()) { return 1; } else return 0; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7DD0) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return 0; }
        }

        public override string GetCertSN()
        {
            // When the lazy load finds no certificate the field stays null, so the property access
            // throws, and the catch turns that into an empty string.
            try { if (signCertificate == null) { LoadSignCertificate(); } return signCertificate.SerialNumber; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7DEC) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (signCertificate == null) { LoadSignCertificate(); }
                string s = signCertificate.FriendlyName;
                // The pattern comes from the string table and is matched case-insensitively. When
                // it matches, the first match's group 1 replaces the name; with no match the whole
                // FriendlyName is returned.
                Regex reg = new Regex(StringTable.StringTable.GetString2(0x12A9F2), RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection m = reg.Matches(s);
                if (m.Count > 0) { s = m[0].Groups[1].Value; }
                return s; 
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7E0C) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string GetCertValidDate()
        {
            // Returns the sign certificate's NotAfterSystemTime text as it is, or an empty string
            // on any exception.
            try { if (signCertificate == null) { LoadSignCertificate(); } return signCertificate.NotAfterSystemTime; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7E2E) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string GetCertDN(string cert)
        {
            // The cert argument is not read; the Issuer of the cached sign certificate is
            // returned.
            try { if (signCertificate == null) { LoadSignCertificate(); } return signCertificate.Issuer; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7E52) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string GetCertSubject()
        {
            // Returns the OrganizationCode property; on failure the log entry has no string-table
            // prefix.
            try { if (signCertificate == null) { LoadSignCertificate(); } return signCertificate.OrganizationCode; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string GetCertConext()
        {
            try { if (signCertificate == null) { LoadSignCertificate(); } return signCertificate.Content; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7E76) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override string SignData(string data, short flag)
        {
            // The flag argument is not read. The log entry for a failure also contains the data
            // that was being signed.
            try { if (signCertificate == null) { LoadSignCertificate(); }; return signCertificate.PKCS1String(data); }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7E9C) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace + StringTable.StringTable.GetString2(0x171AE) + data); return ""; }
        }

        /// <summary>
        /// An empty or null cert uses the cached sign certificate without loading it; otherwise the
        /// Base64 text becomes a certificate through the collection. If the verify result's text
        /// equals entry 0x110C2, entry 0x2C3C is returned, otherwise 0x110C2, and an exception also
        /// gives 0x110C2. The flag, oid, freeval and maxcount arguments are not read.
        /// </summary>
        public override string DataVerify(string inData, string cert, string signvalue, short flag, string oid, short freeval, short maxcount)
        {
            try
            {
                // Created here without Load, only so that CreateCertificateBase64 can be called
                // when CAInit has not run.
                if (certificateCollection == null) { certificateCollection = new CertificateCollectionXClass(); }
                CertificateXClass verifyCertificate = string.IsNullOrEmpty(cert) ? signCertificate : (CertificateXClass)certificateCollection.CreateCertificateBase64(cert);
                if (verifyCertificate.PKCS1Verify(signvalue, inData).ToString() == StringTable.StringTable.GetString2(0x110C2)) { return StringTable.StringTable.GetString2(0x2C3C); } return StringTable.StringTable.GetString2(0x110C2);
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7EB2) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace + StringTable.StringTable.GetString2(0x17228) + inData + StringTable.StringTable.GetString2(0x17236) + cert + StringTable.StringTable.GetString2(0x1724C) + signvalue); return StringTable.StringTable.GetString2(0x110C2); }
        }

        /// <summary>
        /// Starts from entry 0x2C3C and switches to 0x110C2 only when the verify result's text
        /// equals 0x110C2. Unlike DataVerify, this entry passes through as itself, and any other
        /// result or an exception gives 0x2C3C.
        /// </summary>
        public override string DataVerifyOnServer(string inData, string cert, string signvalue)
        {
            try { if (certificateCollection == null) { certificateCollection = new CertificateCollectionXClass(); }; CertificateXClass verifyCertificate = string.IsNullOrEmpty(cert) ? signCertificate : (CertificateXClass)certificateCollection.CreateCertificateBase64(cert); string sResult = StringTable.StringTable.GetString2(0x2C3C); if (verifyCertificate.PKCS1Verify(signvalue, inData).ToString() == StringTable.StringTable.GetString2(0x110C2)) { sResult = StringTable.StringTable.GetString2(0x110C2); } return sResult; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7EC8) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return StringTable.StringTable.GetString2(0x2C3C); }
        }

        public override string GetCertEncrypt()
        {
            // Lazily loads the encrypt certificate and returns its Content, or an empty string
            // when loading finds none or anything throws.
            try { if (encryptCertificate == null) { LoadEncryptCertificate(); } return encryptCertificate.Content; }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7EE4) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        /// <summary>
        /// If speCert names an existing file, that file's certificate seals the data; otherwise the
        /// encrypt certificate does. File.Exists returns false for a null or empty path, so those
        /// inputs take the second branch. Either branch returns an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string indata, string speCert)
        {
            string result = "";
            if (File.Exists(speCert))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(0x1F7F0A));
                    // Five string-table substrings are removed from the file text before it is
                    // read as Base64. This branch calls the collection directly, so it needs
                    // CAInit to have run.
                    string s = File.ReadAllText(speCert).Replace(StringTable.StringTable.GetString2(0x1430E), "").Replace(StringTable.StringTable.GetString2(0x14348), "").Replace(StringTable.StringTable.GetString2(0x12E0E), "");
                    s = s.Replace(StringTable.StringTable.GetString2(0x139D4), "");
                    s = s.Replace(StringTable.StringTable.GetString2(0x139DA), "");
                    CertificateXClass fileCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(s);
                    result = fileCertificate.EnvSeal(indata);
                }
                catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7F26) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
            } else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(0x1F7F44));
                    // Reloads on every call, unlike the getters, so the key-usage filter is reset
                    // to 16 and, when several certificates match, SelectCertificateDialog is
                    // called again.
                    LoadEncryptCertificate();
                    result = encryptCertificate.EnvSeal(indata);
                }
                catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7F60) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
            }
            return result;
        }

        public override string GetDecryptSK(string indata)
        {
            try
            {
                // Reloads the encrypt certificate on every call, then treats EnvOpen's result as
                // Base64. For example, "SGk=" decodes to the bytes 72 and 105 and comes back as
                // "Hi". Text that is not valid Base64 makes FromBase64String throw, and the outer
                // catch returns an empty string.
                LoadEncryptCertificate();
                string r = encryptCertificate.EnvOpen(indata);
                byte[] output = Convert.FromBase64String(r);
                try { return Encoding.UTF8.GetString(output); } catch (Exception) { return r; }
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F7F7E) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder ejs = new StringBuilder();
            // The endpoint comes from an app setting, and a table entry is used when the setting
            // is missing or empty.
            string epservice_url = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(0x18809A)];
            if (string.IsNullOrEmpty(epservice_url)) epservice_url = StringTable.StringTable.GetString2(0x1880B6);
            // Each AppendLine adds one table entry plus Environment.NewLine, and the order of the
            // calls is the order of the output. There is no try block, so configuration errors
            // reach the caller.
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12AE3E));
            ejs.AppendLine(StringTable.StringTable.GetString2(0xCE94C));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x1F7F98));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x1F8344));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x169004));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12B8FA));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x16274A));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12BC6A));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12BDB6));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12BF04));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12C07C));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12C1E6));
            // The endpoint is inserted twice into one line, between three table entries.
            ejs.AppendLine(StringTable.StringTable.GetString2(0x162B9C) +
epservice_url + StringTable.StringTable.GetString2(0x1629A2) +
epservice_url + StringTable.StringTable.GetString2(0x162C46));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x193604));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x1F86EC));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x163200));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x147908));
            ejs.AppendLine(StringTable.StringTable.GetString2(0xFCCA2));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12D2F4));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12D3DC));
            return ejs;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder ejs = new StringBuilder();
            // Three fixed table entries, one per line, built fresh on every call.
            ejs.AppendLine(StringTable.StringTable.GetString2(0x12D85C));
            ejs.AppendLine(StringTable.StringTable.GetString2(0xFD914));
            ejs.AppendLine(StringTable.StringTable.GetString2(0x1BC62));
            return ejs;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder each time, so callers can append to it without
            // affecting later calls.
            return new StringBuilder();
        }

        public override String EpClientAxdName() { return ""; }

        public override string ZhengShuType()
        {
            // Fixed string-table entry, independent of any loaded certificate.
            return StringTable.StringTable.GetString2(0x110BC);
        }

        public override String GetDeviceNum()
        {
            object deviceReader = null;
            try
            {
                // The CLSID text comes from the string table. An invalid GUID string makes the
                // Guid constructor throw, which is logged, and the method returns an empty string.
                deviceReader = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(0x195CA8))));
                // Late-bound call, through reflection, of the method named by a table entry, with
                // the single argument 0. A null return makes ToString throw, and that too ends in
                // an empty string.
                return deviceReader.GetType().InvokeMember(StringTable.StringTable.GetString2(0x195CF4), System.Reflection.BindingFlags.InvokeMethod, null, deviceReader, new Object[] { 0 }).ToString();
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F8972) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return ""; }
            finally { deviceReader = null; }
        }

        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit docEdit = new AxIWEBOALib.AxDocEdit();
            // The control is created and sited outside the try block, so failures while building
            // it reach the caller rather than returning 2.
            Form hostForm = new Form();
            ((System.ComponentModel.ISupportInitialize)(docEdit)).BeginInit();
            // The control is added to a form inside the BeginInit/EndInit bracket before any
            // method is called on it; the form is never shown.
            hostForm.Controls.Add(docEdit);
            ((System.ComponentModel.ISupportInitialize)(docEdit)).EndInit();
            try
            {
                // A control result of 1 gives 1 and any other result gives 0, while an exception
                // gives 2, so callers can tell a rejected PIN from a failed check.
                if (docEdit.CheckUserPin((short)28, pin, "") == 1) return 1;
                else return 0;
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x1F8996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x1F7DB8) + ex.StackTrace); return 2; }
            finally { docEdit = null; }
        }

        /// <summary>
        /// Fixed values that do not depend on any loaded certificate.
        /// </summary>
        public override bool NeedRootCheck() { return false; }
        public override int GetCerType() { return 1; }

        public override string CheckCert()
        {
            // Returns entry 0x2C3C without looking at any certificate; 0x110C2 comes back only if
            // that lookup itself throws.
            try { return StringTable.StringTable.GetString2(0x2C3C); }
            catch (Exception) { return StringTable.StringTable.GetString2(0x110C2); }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call. If two of the three key entries resolved to
            // the same text, the collection initializer's Add would throw ArgumentException.
            return new Dictionary<string, string>() { { StringTable.StringTable.GetString2(0x1E01C), StringTable.StringTable.GetString2(0x1E028) }, { StringTable.StringTable.GetString2(0x1E034), StringTable.StringTable.GetString2(0x15BC5E) }, { StringTable.StringTable.GetString2(0x1EB3C), StringTable.StringTable.GetString2(0x15C6C2) } };
        }
    }
}
