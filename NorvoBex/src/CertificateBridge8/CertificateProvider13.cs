/*
 * Implements one certificate provider of the NorvoBex CommonCA contract on top of COM certificate
 * objects. It finds a signing and an encryption certificate, exposes their serial number, issuer,
 * validity, content and subject unit, signs and verifies data, and seals or opens keys. The two
 * certificate fields are filled lazily by LoadSignCertificate and LoadEncryptCertificate: when
 * Load returns 1 they take the first entry, and otherwise they ask the user to pick one.
 * Operations that need the private key (SignData, GetDecryptSK) first run EnsurePin, which takes a
 * PIN from the cache, the registry or a dialog and checks it through ValidatePin before handing it
 * to the certificate. CAClose drops the cached certificates and PIN, so the next call reloads
 * them, and the remaining overrides emit fixed client-side script and markup text drawn from the
 * string table.
 */
namespace CertificateBridge8
{
    using CaContracts;
    using Microsoft.Win32;
    using AxHWPOSTILLib;
    using NetONEX;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows.Forms;
    using NorvoBex;
    using HUNCA;

    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID. Both entries start empty and nothing in this class changes
        /// them, and callers get this same array instance, not a copy.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Filled lazily by LoadSignCertificate. Every sign-side getter reloads it when it is null,
        /// and CAClose resets it.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Encryption-side counterpart, used by GetCertEncrypt, the fallback path of GetEncryptSK
        /// and GetDecryptSK.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// Recreated in each method that encodes or decodes, so it carries no state between calls.
        /// </summary>
        private Base64XClass base64;
        /// <summary>
        /// PIN cache shared by EnsurePin, CheckUserPin, SignData and GetDecryptSK. EnsurePin may
        /// also load it from the registry before checking it, and any failed check, cancel or
        /// CAClose resets it to empty.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Holds the certificate that the most recent DataVerify call built from the caller's
        /// base64 text.
        /// </summary>
        private CertificateX verifyCertificate;
        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER where ReadUserPin looks for stored PINs, with
        /// one value per device number.
        /// </summary>
        public static string RegistryPath = StringTable.StringTable.GetString2(370302);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            // Two empty ProgID slots; GetProgID hands this array out directly.
            this.progIds = new string[] { "", "" };
            // An empty PIN makes EnsurePin prompt, unless it finds a stored PIN first.
            this.userPin = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 0x102;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidatePin(string pin)
        {
            // Both certificates are reloaded on every call. When Load does not return 1, the user
            // therefore sees a picker for each one before the PIN is checked, although only the
            // sign certificate is used below.
            this.LoadSignCertificate();
            this.LoadEncryptCertificate();
            int error = 0;
            string algorithm = this.signCertificate.Algorithm;
            // The empty PIN is rejected before the length rule, so it gets its own message.
            if (pin == "")
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303222));
                return false;
            }
            // Accepted lengths run from 4 to 16 characters inclusive: "123" fails, "1234" and a
            // 16-character PIN pass, and a 17-character PIN fails.
            if ((pin.Length < 4) || (pin.Length > 0x10))
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303278));
                return false;
            }
            try
            {
                // Calls the verify method by late binding with the PIN and reads the result as an
                // int. Here -1 and positive values are failures, while 0 or any other negative
                // value passes.
                error = Convert.ToInt32(this.signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), BindingFlags.InvokeMethod, null, this.signCertificate, new object[] { pin }));
            }
            catch (Exception exception)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303336) + exception.ToString());
                return false;
            }
            // The algorithm comparison only chooses which message goes with -1. A positive result
            // is rejected the same way for either algorithm, with the number placed inside the
            // message.
            if ((algorithm == StringTable.StringTable.GetString2(94812)) && (error == -1))
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303388));
                return false;
            }
            if ((algorithm == StringTable.StringTable.GetString2(94812)) && (error > 0))
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303494) + error.ToString() + StringTable.StringTable.GetString2(2303558));
                return false;
            }
            if ((algorithm != StringTable.StringTable.GetString2(94812)) && (error == -1))
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303574));
                return false;
            }
            if ((algorithm != StringTable.StringTable.GetString2(94812)) && (error > 0))
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303494) + error.ToString() + StringTable.StringTable.GetString2(2303558));
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnsurePin()
        {
            try
            {
                string enteredPin = "";
                // The stored registry PIN is read, keyed by the device number, only when a file
                // exists at a table-defined path under the startup folder. This overwrites the
                // cached PIN even when the registry holds nothing.
                if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                {
                    enteredPin = ReadUserPin(this.GetDeviceNum());
                    this.userPin = enteredPin;
                }
                // A cached or stored PIN is checked first, and if it passes it is used without
                // showing any dialog.
                if ((this.userPin != "") && (this.userPin != null))
                {
                    if (!this.ValidatePin(this.userPin))
                    {
                        // A rejected cached PIN gets exactly one retry through the dialog. A
                        // cancel, an empty entry or a second failure clears the cache and returns
                        // false.
                        PinDialogs.PinDialog dialog = new PinDialogs.PinDialog();
                        dialog.ShowDialog();
                        enteredPin = dialog.GetPin();
                        // A match between the dialog's exit field and a table string marks a
                        // cancel, which returns false without a message.
                        if (dialog.exit == StringTable.StringTable.GetString2(93762))
                        {
                            this.userPin = "";
                            return false;
                        }
                        if (enteredPin == "")
                        {
                            this.userPin = "";
                            MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                            return false;
                        }
                        if (this.ValidatePin(enteredPin))
                        {
                            this.userPin = enteredPin;
                            return true;
                        }
                        this.userPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365728));
                        return false;
                    }
                    return true;
                }
                // With no cached PIN, the same dialog flow runs once.
                PinDialogs.PinDialog dialog2 = new PinDialogs.PinDialog();
                dialog2.ShowDialog();
                enteredPin = dialog2.GetPin();
                if (dialog2.exit == StringTable.StringTable.GetString2(93762))
                {
                    this.userPin = "";
                    return false;
                }
                if (enteredPin == "")
                {
                    this.userPin = "";
                    MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                    return false;
                }
                if (this.ValidatePin(enteredPin))
                {
                    this.userPin = enteredPin;
                    return true;
                }
                this.userPin = "";
                MessageBox.Show(StringTable.StringTable.GetString2(1365728));
                return false;
            }
            catch (Exception)
            {
                // Any exception, including one thrown while ValidatePin loads certificates, clears
                // the PIN and reports failure.
                this.userPin = "";
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSignCertificate()
        {
            // The CF_KeyUsage value is 0x20 here and 0x10 in LoadEncryptCertificate, and that
            // value is the only difference between the two loaders. CryptoInterface is 1 for both.
            CertificateCollectionXClass collection = new CertificateCollectionXClass();
            collection.CF_KeyUsage = 0x20;
            collection.CryptoInterface = 1;
            // A Load result of 1 takes entry 0 directly. Any other result hands the choice to the
            // user through a dialog, and only a certificate chosen that way gets Quiet set here.
            if (collection.Load() == 1)
            {
                this.signCertificate = collection.GetAt(0);
            }
            else
            {
                this.signCertificate = collection.SelectCertificateDialog();
                this.signCertificate.Quiet = 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadEncryptCertificate()
        {
            // Same flow as LoadSignCertificate with the other key-usage value. Exceptions are not
            // caught here, so they reach the callers' catch blocks.
            CertificateCollectionXClass collection = new CertificateCollectionXClass();
            collection.CF_KeyUsage = 0x10;
            collection.CryptoInterface = 1;
            if (collection.Load() == 1)
            {
                this.encryptCertificate = collection.GetAt(0);
            }
            else
            {
                this.encryptCertificate = collection.SelectCertificateDialog();
                this.encryptCertificate.Quiet = 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            try
            {
                // Does no work and reports success. Certificates are loaded later, by CertInit or
                // on first use.
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006610) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clearing these fields makes the lazy getters reload certificates, and makes
            // EnsurePin obtain a PIN again, on the next call.
            this.signCertificate = null;
            this.encryptCertificate = null;
            this.base64 = null;
            this.userPin = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int type, string arg1, string arg2)
        {
            try
            {
                // Loads both certificates eagerly. Returns 1 when both loads complete, and 0 after
                // logging if either throws, keeping any certificate already loaded.
                this.LoadSignCertificate();
                this.LoadEncryptCertificate();
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006670) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lazy-load pattern shared by the sign-side getters: the certificate is loaded
                // only when the field is null, so a loaded certificate stays in use until CAClose.
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.SerialNumber;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006702) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string unitName = "";
                string prefix = "";
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // Picks a subject attribute prefix from the first table string, in branch order,
                // that occurs in the issuer text. An issuer containing several of them gets the
                // earliest branch's prefix, and no match or a null issuer leaves the prefix empty.
                if (this.signCertificate.Issuer != null)
                {
                    string issuer = this.signCertificate.Issuer;
                    string[] parts = issuer.Split(new char[] { ',' });
                    int index = parts.Length - 1;
                    // Splitting the last comma-separated issuer part on '=' throws when that part
                    // has no '='. The method then ends with an empty result through the catch.
                    string issuerName = parts[index].Split(new char[] { '=' })[1];
                    if (issuer.IndexOf(StringTable.StringTable.GetString2(3006738)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(1161604);
                    }
                    else if (issuer.IndexOf(StringTable.StringTable.GetString2(114344)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(743222);
                    }
                    else if (issuer.IndexOf(StringTable.StringTable.GetString2(3006762)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(743222);
                    }
                    else if (issuer.IndexOf(StringTable.StringTable.GetString2(3006770)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(1161598);
                    }
                    else if (issuer.IndexOf(StringTable.StringTable.GetString2(69880)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(1235938);
                    }
                    else if (issuer.IndexOf(StringTable.StringTable.GetString2(3006782)) != -1)
                    {
                        prefix = StringTable.StringTable.GetString2(1161604);
                    }
                    else
                    {
                        prefix = "";
                    }
                }
                if (this.signCertificate.Subject != null)
                {
                    string subject = "";
                    // An empty prefix always passes this test, because IndexOf of an empty string
                    // is 0.
                    if (this.signCertificate.Subject.IndexOf(prefix) != -1)
                    {
                        // The substring starts at the prefix joined with a further table string.
                        // If that combined text is absent, IndexOf gives -1, Substring throws, and
                        // the catch returns an empty string.
                        subject = this.signCertificate.Subject.Substring(this.signCertificate.Subject.IndexOf(prefix + StringTable.StringTable.GetString2(1161592)));
                    }
                    else
                    {
                        return "";
                    }
                    // The result is the text between the first and second '=' of the first
                    // comma-separated piece, or of the whole remainder when no comma follows: for
                    // a remainder "K=Unit A,L=City" it is "Unit A".
                    if (subject.IndexOf(',') != -1)
                    {
                        unitName = subject.Split(new char[] { ',' })[0].Split(new char[] { '=' })[1];
                    }
                    else
                    {
                        unitName = subject.Split(new char[] { '=' })[1];
                    }
                }
                // Stays empty when the subject is null.
                return unitName;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006800) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // Returns the NotAfterSystemTime text exactly as the COM certificate provides it.
                return this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006838) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // Ignores the field argument and always returns the full issuer text.
                return this.signCertificate.Issuer;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006878) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.Content;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006918) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                // Quiet is set before the PIN check, and the PIN reaches the certificate only
                // after EnsurePin succeeds. A failed or cancelled PIN gives an empty signature
                // instead of an exception.
                this.signCertificate.Quiet = 1;
                if (!this.EnsurePin())
                {
                    return "";
                }
                this.signCertificate.UserPIN = this.userPin;
                // PKCS1String receives the data as given, whereas DataVerify base64-encodes the
                // data before verifying it.
                return this.signCertificate.PKCS1String(data).ToString();
            }
            catch (Exception exception)
            {
                // The log entry adds the input data after the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006960) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string certificate, string signature, short option1, string extra, short option2, short option3)
        {
            try
            {
                // Only the data, certificate and signature arguments are used; the option and
                // extra parameters are not read.
                CertificateCollectionXClass collection = new CertificateCollectionXClass();
                this.verifyCertificate = collection.CreateCertificateBase64(certificate);
                this.base64 = new Base64XClass();
                // The data is base64-encoded before verification. A PKCS1Verify result of 0
                // selects table string 11324, and any other result or any exception selects 69826.
                if (this.verifyCertificate.PKCS1Verify(signature, this.base64.EncodeString(data)) == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                // The log entry appends the data, certificate and signature texts.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3006986) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string certificate, string signature)
        {
            try
            {
                WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(3007012));
                Hunca client = new Hunca();
                // Passes certificate, data and signature to the Hunca client in that order, which
                // differs from this method's parameter order.
                int status = client.HuncaVerify(certificate, data, signature);
                WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(3007044) + status.ToString());
                // Only status 200 yields table string 69826; every other status and any exception
                // yield 11324.
                if (status == 200)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3007082) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                // Loaded only when null, like the sign-side getters, although the fallback path of
                // GetEncryptSK replaces it on every call.
                return this.encryptCertificate.Content;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3007124) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string key, string certificatePath)
        {
            string result = "";
            // When certificatePath names an existing file, the key is sealed for the certificate
            // in that file. Otherwise it is sealed for the encryption certificate, which is
            // reloaded here on each call and not just when null.
            if (File.Exists(certificatePath))
            {
                try
                {
                    this.ShowLog(StringTable.StringTable.GetString2(3007166));
                    // Four table strings are removed from the file text so that the remainder can
                    // be passed to CreateCertificateBase64.
                    string content = File.ReadAllText(certificatePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    content = content.Replace(StringTable.StringTable.GetString2(80340), "");
                    content = content.Replace(StringTable.StringTable.GetString2(80346), "");
                    CertificateCollectionXClass collection = new CertificateCollectionXClass();
                    CertificateX fileCertificate = collection.CreateCertificateBase64(content);
                    this.base64 = new Base64XClass();
                    // The key is base64-encoded before EnvSeal, and GetDecryptSK reverses this
                    // after EnvOpen.
                    result = fileCertificate.EnvSeal(this.base64.EncodeString(key));
                }
                catch (Exception exception)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3007198) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                    return "";
                }
                return result;
            }
            try
            {
                this.ShowLog(StringTable.StringTable.GetString2(3007232));
                this.LoadEncryptCertificate();
                this.base64 = new Base64XClass();
                // Any exception while loading or sealing is logged and yields an empty string.
                result = this.encryptCertificate.EnvSeal(this.base64.EncodeString(key));
            }
            catch (Exception exception2)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3007264) + exception2.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception2.StackTrace);
                return "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sealedKey)
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                // Opening needs the PIN, so EnsurePin must succeed first; a failure or cancel
                // returns an empty string.
                if (!this.EnsurePin())
                {
                    return "";
                }
                this.encryptCertificate.UserPIN = this.userPin;
                string opened = this.encryptCertificate.EnvOpen(sealedKey);
                this.base64 = new Base64XClass();
                // EnvOpen's output is base64-decoded, undoing the encoding that GetEncryptSK
                // applies to the key before sealing.
                return this.base64.DecodeString(opened);
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3007298) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            string scriptUrl = "";
            // Outside an HTTP request the URL part stays empty, but the final line is still
            // emitted around it.
            if (HttpContext.Current != null)
            {
                // Appending the current millisecond (0 to 999) makes the URL text change from call
                // to call in most cases.
                scriptUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();
            }
            // Lines are appended in fixed order, and the last one wraps scriptUrl between two
            // table strings.
            builder.AppendLine(StringTable.StringTable.GetString2(3007328));
            builder.AppendLine(StringTable.StringTable.GetString2(3023090));
            builder.AppendLine(StringTable.StringTable.GetString2(3052706));
            builder.AppendLine(StringTable.StringTable.GetString2(3052906));
            builder.AppendLine(StringTable.StringTable.GetString2(3053454));
            builder.AppendLine(StringTable.StringTable.GetString2(3053888));
            builder.AppendLine(StringTable.StringTable.GetString2(3056430));
            builder.AppendLine(StringTable.StringTable.GetString2(3056748));
            builder.AppendLine(StringTable.StringTable.GetString2(327186));
            builder.AppendLine(StringTable.StringTable.GetString2(3057072));
            builder.AppendLine(StringTable.StringTable.GetString2(1049804));
            builder.AppendLine(StringTable.StringTable.GetString2(3057566));
            builder.AppendLine(StringTable.StringTable.GetString2(3057998));
            builder.AppendLine(StringTable.StringTable.GetString2(3058814));
            builder.AppendLine(StringTable.StringTable.GetString2(3059276));
            builder.AppendLine(StringTable.StringTable.GetString2(3059594));
            builder.AppendLine(StringTable.StringTable.GetString2(3060682));
            builder.AppendLine(StringTable.StringTable.GetString2(3061004));
            builder.AppendLine(StringTable.StringTable.GetString2(3061530));
            builder.AppendLine(StringTable.StringTable.GetString2(3061954));
            builder.AppendLine(StringTable.StringTable.GetString2(1786222) + scriptUrl + StringTable.StringTable.GetString2(2495508));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Returns a single fixed line from the string table.
            builder.AppendLine(StringTable.StringTable.GetString2(247480));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            // Unlike EpClientJS, this reads HttpContext.Current without a null check, so it must
            // run inside a request. Each of the eight lines joins the same table prefix, the
            // application path and a different table suffix.
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062304));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062376));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062436));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062512));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062574));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062646));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062718));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3062786));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Everything here is late bound: the COM class is created from a CLSID held in the
            // string table, and each member is reached by name through InvokeMember.
            object comObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(691944))));
            object certificate = null;
            object certificates = null;
            try
            {
                certificates = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), BindingFlags.InvokeMethod, null, comObject, new object[0]);
                // The collection gets the same 0x20 value that LoadSignCertificate uses, plus a
                // second property set to 2, before the counting call.
                certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), BindingFlags.SetProperty, null, certificates, new object[] { 0x20 });
                certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(1054968), BindingFlags.SetProperty, null, certificates, new object[] { 2 });
                int count = Convert.ToInt32(certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), BindingFlags.InvokeMethod, null, certificates, new object[0]).ToString());
                // Return codes are 0 for no certificate or a rejected PIN, 1 for a PIN that
                // passed, and 2 when an exception escapes the inner checks.
                if (count < 1)
                {
                    return 0;
                }
                // With exactly one certificate it is taken at index 0; with more than one, a
                // different method is called to obtain one.
                if (count == 1)
                {
                    certificate = certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), BindingFlags.InvokeMethod, null, certificates, new object[] { 0 });
                }
                else
                {
                    certificate = certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(1054978), BindingFlags.InvokeMethod, null, certificates, new object[0]);
                }
                certificate.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), BindingFlags.SetProperty, null, certificate, new object[] { 1 });
                int verifyResult = 0;
                try
                {
                    // Unlike ValidatePin, no empty or length check runs first and no message box
                    // is shown. A verify call that throws just clears the cache and returns 0.
                    verifyResult = Convert.ToInt32(certificate.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), BindingFlags.InvokeMethod, null, certificate, new object[] { pin }).ToString());
                }
                catch (Exception)
                {
                    this.userPin = "";
                    return 0;
                }
                string algorithm = certificate.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), BindingFlags.GetProperty, null, certificate, new object[0]).ToString();
                // Same acceptance rule as ValidatePin: -1 and positive results fail for either
                // algorithm, and anything else passes and caches the PIN.
                if ((algorithm == StringTable.StringTable.GetString2(94812)) && (verifyResult == -1))
                {
                    this.userPin = "";
                    return 0;
                }
                if ((algorithm == StringTable.StringTable.GetString2(94812)) && (verifyResult > 0))
                {
                    this.userPin = "";
                    return 0;
                }
                if ((algorithm != StringTable.StringTable.GetString2(94812)) && (verifyResult == -1))
                {
                    this.userPin = "";
                    return 0;
                }
                if ((algorithm != StringTable.StringTable.GetString2(94812)) && (verifyResult > 0))
                {
                    this.userPin = "";
                    return 0;
                }
                this.userPin = pin;
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3062854) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block runs on every return path, including the early returns of 0.
                certificate = null;
                certificates = null;
                comObject = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxHWPostil postil = null;
            try
            {
                // The ActiveX control is initialized and placed on a new form, which is never
                // shown, so it has a parent container before GetValue is read.
                postil = new AxHWPostil();
                postil.BeginInit();
                Form form = new Form();
                form.Controls.Add(postil);
                postil.EndInit();
                string deviceNum = postil.GetValue(StringTable.StringTable.GetString2(332896));
                Regex regex = new Regex(StringTable.StringTable.GetString2(332940));
                // When the value matches the table pattern, its first two characters are dropped,
                // so a 10-character match comes back as 8 characters.
                if (regex.IsMatch(deviceNum))
                {
                    deviceNum = deviceNum.Substring(2, deviceNum.Length - 2);
                }
                // The control is disposed on the normal path; on an exception, the catch logs and
                // returns an empty string.
                postil.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3062888) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3006642) + exception.StackTrace);
                return "";
            }
            finally
            {
                postil = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed key/value pairs from the string table on
            // each call.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1089112) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2304840) }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadUserPin(string deviceNum)
        {
            try
            {
                // The stored value is looked up under HKEY_CURRENT_USER at RegistryPath, with the
                // device number as the value name.
                string encrypted = ReadRegistryValue(Registry.CurrentUser, RegistryPath, deviceNum);
                if (encrypted != "")
                {
                    // The 3DES key is the device number right-padded with '0' to eight characters
                    // and cut to eight: "12345" gives "12345000" and "ABCDEFGHIJ" gives
                    // "ABCDEFGH".
                    return ComFunction.Decrypt3DES(encrypted, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                // Any failure, including a decryption error, yields an empty PIN, which EnsurePin
                // treats as no stored PIN.
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(RegistryKey root, string path, string name)
        {
            string value = "";
            // The subkey is opened writable although only a read follows. A missing subkey leaves
            // the result empty.
            RegistryKey key = root.OpenSubKey(path, true);
            if (key != null)
            {
                try
                {
                    // A missing value makes GetValue return null, and the exception from ToString
                    // is swallowed, so the result stays empty.
                    value = key.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return value;
        }
    }
}
