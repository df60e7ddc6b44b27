/*
 * Adapts a NETCA PKI toolkit to the NorvoBex.CommonCA contract. It loads a signing and an
 * encryption certificate, reads their fields, signs and verifies data, wraps and unwraps a key,
 * checks a device PIN and emits client-side script lines. Two kinds of shared state drive it: a
 * late-bound toolkit object in pkiUtilities, reached through reflection with member names from
 * ResourceStrings.StringLookup, and the two certificates that CertInit fills. The expected order
 * is constructor, then CAInit, then CertInit, then the other calls, with CAClose dropping the
 * toolkit object. Most failures are caught, logged and turned into "", 0, 2 or a looked-up failure
 * string rather than thrown.
 */
namespace CertificateBridge
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Web;
    using NETNGDYGCA = NETCA;

    /// <summary>
    /// A few steps sit outside any try block, so callers must check returned values for failure and
    /// still expect exceptions from those steps. They are noted where they occur.
    /// </summary>
    internal class CertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created from a CLSID in CAInit, or lazily in DataVerifyOnServer. Every member is reached
        /// with InvokeMember, so a wrong looked-up name only fails at run time, as an exception
        /// caught by the calling method's handler.
        /// </summary>
        private object pkiUtilities;
        /// <summary>
        /// CertInit passes this keyword and encryptCertKeyword, each with certSource, to
        /// getX509Certificate to pick the two certificates. All three values are set in the
        /// constructor.
        /// </summary>
        private string signCertKeyword;
        private string encryptCertKeyword;
        /// <summary>
        /// Filled by CertInit. It is null before CertInit runs or after a failed lookup, and
        /// methods that read it then throw inside their try and return their failure value.
        /// </summary>
        private NetcaPkiLib.Certificate signCertificate;
        private NetcaPkiLib.Certificate encryptCertificate;
        private string certSource;
        /// <summary>
        /// The constructor fills this with two empty strings. GetProgID hands out this same array
        /// instance, so a caller that changes it changes what later calls see.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Native switch in the device-sharing library, called with the stdcall convention. Its int
        /// result is passed back unchanged by SetSdkDevicesStatus.
        /// </summary>
        [DllImport("NETCA_Device_ShareInfo.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="NetcaDeviceShareInfoSetUseSDKDevicesStatus")]
        private static extern int NativeSetUseSdkDevicesStatus(int status);
        public override int CAType()
        {
            return 0x15b;
        }

        /// <summary>
        /// Each method that reads a certificate, signs, verifies, encrypts, decrypts or queries the
        /// device calls this with 1 before doing so. Only CertInit logs the returned value; the
        /// others discard it.
        /// </summary>
        public static int SetSdkDevicesStatus(int status)
        {
            return NativeSetUseSdkDevicesStatus(status);
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Returns 1 once the toolkit object exists. It returns 0 after logging if the looked-up
        /// string is not a valid GUID or the object cannot be created.
        /// </summary>
        public override int CAInit(int mode)
        {
            try
            {
                SetSdkDevicesStatus(1);
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.Get(533756)));
                this.pkiUtilities = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3252648) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference. Later calls that use pkiUtilities then throw inside their try
        /// and return their failure value, except DataVerifyOnServer, which recreates the object.
        /// </summary>
        public override void CAClose()
        {
            this.pkiUtilities = null;
        }

        /// <summary>
        /// Returns 1 once both certificate lookups finish and the sign certificate has been logged.
        /// Any exception on the way returns 0.
        /// </summary>
        public override int CertInit(int mode, string parameter, string extra)
        {
            try
            {
                int statusResult = SetSdkDevicesStatus(1);
                this.ShowLog(ResourceStrings.StringLookup.Get(3252716) + statusResult.ToString());
                NetcaPkiLib.IUtilities utilities = new NetcaPkiLib.UtilitiesClass();
                // The returned device set is not stored. This call and MonitorDevice run before
                // the certificate lookups.
                utilities.CreateDeviceSetObject();
                try
                {
                    // Errors from device monitoring are swallowed, so a monitoring failure does
                    // not stop the certificate lookups.
                    utilities.MonitorDevice(3);
                }
                catch (Exception)
                {
                }
                // Clearing both fields first means a failed lookup leaves null rather than a
                // certificate from an earlier CertInit call.
                this.signCertificate = null;
                this.encryptCertificate = null;
                this.ShowLog(ResourceStrings.StringLookup.Get(3252758) + this.signCertKeyword);
                this.signCertificate = NETNGDYGCA.NetcaPKI.getX509Certificate(this.certSource, this.signCertKeyword);
                this.encryptCertificate = NETNGDYGCA.NetcaPKI.getX509Certificate(this.certSource, this.encryptCertKeyword);
                this.ShowLog(ResourceStrings.StringLookup.Get(3252808));
                // The sign certificate is dereferenced without a null check, so a null lookup
                // result ends in the catch and a return of 0. The encryption certificate may be
                // null, as the next line's check allows.
                this.ShowLog(ResourceStrings.StringLookup.Get(3252808) + this.signCertificate.ToString());
                this.ShowLog(ResourceStrings.StringLookup.Get(3252864) + ((this.encryptCertificate != null) ? this.encryptCertificate.ToString() : null));
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3252918) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads one property of the sign certificate by its looked-up name and returns its text. A
        /// null certificate or a failed property read yields "" after logging.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                SetSdkDevicesStatus(1);
                return this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(87900), BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3252954) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same pattern as GetCertSN but with a different looked-up property name.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                SetSdkDevicesStatus(1);
                return this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(301300), BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3252994) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Calls a method on the sign certificate with 0x1f and reshapes the text it returns into
        /// characters 0-3, 4-5 and 6-7, joined by a looked-up separator s. For a result
        /// "ABCDEFGHxx" this gives "ABCD"+s+"EF"+s+"GH". Text shorter than 8 characters throws
        /// ArgumentOutOfRangeException and the method returns "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253036));
                SetSdkDevicesStatus(1);
                this.ShowLog(ResourceStrings.StringLookup.Get(3253068));
                object validDate = this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534634), BindingFlags.InvokeMethod, null, this.signCertificate, new object[] { 0x1f });
                // A null result is logged as empty, but the next line's ToString then throws, so
                // the method returns "".
                this.ShowLog(ResourceStrings.StringLookup.Get(3253100) + ((validDate != null) ? validDate.ToString() : null));
                return (validDate.ToString().Substring(0, 4) + ResourceStrings.StringLookup.Get(69476) + validDate.ToString().Substring(4, 2) + ResourceStrings.StringLookup.Get(69476) + validDate.ToString().Substring(6, 2));
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253152) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads a single looked-up property of the sign certificate and returns its text, or ""
        /// after logging on failure.
        /// </summary>
        public override string GetCertDN(string field)
        {
            try
            {
                SetSdkDevicesStatus(1);
                return this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534720), BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253196) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Invokes on the sign certificate the same looked-up method that SignData calls on
        /// pkiUtilities, here with argument 3, and returns its text. GetCertEncrypt makes the
        /// identical call on the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                SetSdkDevicesStatus(1);
                return this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.signCertificate, new object[] { 0x3 }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253240) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with a fresh signer object from pkiUtilities in fixed steps: attach the sign
        /// certificate, set a property to 0, choose the algorithm, sign, then encode the result
        /// with argument 0. Any failure returns "" after logging.
        /// </summary>
        public override string SignData(string data, short mode)
        {
            try
            {
                SetSdkDevicesStatus(1);
                object signer = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534862), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[0]);
                // The algorithm code depends only on this certificate property. Text equal to the
                // key-11968 string picks 4; any other text picks 0x19.
                string name = this.signCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534910), BindingFlags.GetProperty, null, this.signCertificate, null).ToString();
                int algorithm = 0;
                if (name == ResourceStrings.StringLookup.Get(11968))
                {
                    algorithm = 4;
                }
                else
                {
                    algorithm = 0x19;
                }
                // The input string is turned into the toolkit's byte form with argument 0xfde9.
                // DataVerify, DataVerifyOnServer and GetEncryptSK make the same call, so signed,
                // verified and encrypted bytes are produced alike.
                object dataBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { data, 0xfde9 });
                // Attaches the sign certificate, passing an empty string and true as the other two
                // arguments.
                signer.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534950), BindingFlags.InvokeMethod, null, signer, new object[] { this.signCertificate, "", true });
                signer.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534990), BindingFlags.SetProperty, null, signer, new object[] { 0 });
                signer.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535010), BindingFlags.InvokeMethod, null, signer, new object[] { 1, algorithm });
                // Signs the converted bytes with second argument 1. The returned object is encoded
                // to text by the next call.
                object signedData = signer.GetType().InvokeMember(ResourceStrings.StringLookup.Get(74780), BindingFlags.InvokeMethod, null, signer, new object[] { dataBytes, 1 });
                return this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535046), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { signedData, 0 }).ToString();
            }
            catch (Exception exception)
            {
                // The failure log includes the full input data.
                this.ShowLog(ResourceStrings.StringLookup.Get(3253286) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace + ResourceStrings.StringLookup.Get(301602) + data);
                return "";
            }
        }

        /// <summary>
        /// Returns the key-11968 string when verification reports the key-535246 value. Any other
        /// result returns the key-70514 string, and so does any exception.
        /// </summary>
        public override string DataVerify(string data, string certificate, string signature, short signType, string option, short flag1, short flag2)
        {
            try
            {
                SetSdkDevicesStatus(1);
                object dataBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { data, 0xfde9 });
                // The signature text is decoded with a different looked-up method than the data,
                // using argument 0.
                object signatureBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535148), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { signature, 0 });
                object verifier = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534862), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[0]);
                // Called with false on the new verifier before the signature is inspected;
                // DataVerifyOnServer repeats this setup.
                verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535176), BindingFlags.InvokeMethod, null, verifier, new object[] { false });
                // Inspecting the signature yields a text value. If it equals the key-535246
                // string, the signature is checked against the data directly. Otherwise its
                // embedded content is extracted and compared with the data by pkiUtilities.
                string detachType = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535214), BindingFlags.InvokeMethod, null, verifier, new object[] { signatureBytes }).ToString();
                // The initial false is replaced in both branches; it only gives the variable a
                // value before the branch.
                object verifyResult = false;
                if (detachType == ResourceStrings.StringLookup.Get(535246))
                {
                    verifyResult = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535258), BindingFlags.InvokeMethod, null, verifier, new object[] { dataBytes, signatureBytes, false });
                }
                else
                {
                    object signedContent = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535290), BindingFlags.InvokeMethod, null, verifier, new object[] { signatureBytes, false });
                    verifyResult = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535306), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { dataBytes, signedContent });
                }
                // Success is decided by text comparison, so the verifier's result must print
                // exactly as the key-535246 string.
                if (verifyResult.ToString().Equals(ResourceStrings.StringLookup.Get(535246)))
                {
                    return ResourceStrings.StringLookup.Get(11968);
                }
                return ResourceStrings.StringLookup.Get(70514);
            }
            catch (Exception exception)
            {
                // The log records the data, certificate and signature inputs.
                this.ShowLog(ResourceStrings.StringLookup.Get(3253316) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace + ResourceStrings.StringLookup.Get(301724) + data + ResourceStrings.StringLookup.Get(301738) + certificate + ResourceStrings.StringLookup.Get(301760) + signature);
                return ResourceStrings.StringLookup.Get(70514);
            }
        }

        /// <summary>
        /// Runs the same verification steps as DataVerify, but creates pkiUtilities itself when it
        /// is null. This lets it work without CAInit or after CAClose. It logs through WriteLog at
        /// Error level.
        /// </summary>
        public override string DataVerifyOnServer(string data, string certificate, string signature)
        {
            try
            {
                SetSdkDevicesStatus(1);
                if (this.pkiUtilities == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.Get(533756)));
                    this.pkiUtilities = Activator.CreateInstance(typeFromCLSID);
                }
                object dataBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { data, 0xfde9 });
                object signatureBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535148), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { signature, 0 });
                object verifier = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534862), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[0]);
                verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535176), BindingFlags.InvokeMethod, null, verifier, new object[] { false });
                string detachType = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535214), BindingFlags.InvokeMethod, null, verifier, new object[] { signatureBytes }).ToString();
                object verifyResult = false;
                if (detachType == ResourceStrings.StringLookup.Get(535246))
                {
                    verifyResult = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535258), BindingFlags.InvokeMethod, null, verifier, new object[] { dataBytes, signatureBytes, false });
                }
                else
                {
                    object signedContent = verifier.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535290), BindingFlags.InvokeMethod, null, verifier, new object[] { signatureBytes, false });
                    verifyResult = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535306), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { dataBytes, signedContent });
                }
                // The mapping is the reverse of DataVerify. A match gives the key-70514 string,
                // while any other result gives the key-11968 string, which an exception also
                // returns.
                if (verifyResult.ToString().Equals(ResourceStrings.StringLookup.Get(535246)))
                {
                    verifyResult = ResourceStrings.StringLookup.Get(70514);
                }
                else
                {
                    verifyResult = ResourceStrings.StringLookup.Get(11968);
                }
                return verifyResult.ToString();
            }
            catch (Exception exception)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.Get(3253346) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return ResourceStrings.StringLookup.Get(11968);
            }
        }

        /// <summary>
        /// A null encryptCertificate, for instance when CertInit found none, yields "" after
        /// logging.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                SetSdkDevicesStatus(1);
                return this.encryptCertificate.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.encryptCertificate, new object[] { 3 }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253382) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Wraps key for a recipient certificate in one of two ways. If certPath names an existing
        /// file, that file's certificate text is loaded into a new toolkit certificate, the key is
        /// encrypted to it through pkiUtilities, and the result is encoded with argument 1.
        /// Otherwise the NETCA helper envelops the key with the encryptCertificate that CertInit
        /// loaded.
        /// </summary>
        public override string GetEncryptSK(string key, string certPath)
        {
            // This call, File.Exists and the file read below sit outside any try, so their
            // exceptions reach the caller. File.Exists returns false for a null, empty or invalid
            // path, which sends such input to the second branch.
            SetSdkDevicesStatus(1);
            if (File.Exists(certPath))
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253428));
                // Four looked-up substrings are stripped from the file text before it is loaded,
                // and each Replace removes every occurrence.
                string certText = File.ReadAllText(certPath).Replace(ResourceStrings.StringLookup.Get(89364), "").Replace(ResourceStrings.StringLookup.Get(89422), "");
                certText = certText.Replace(ResourceStrings.StringLookup.Get(85696), "");
                certText = certText.Replace(ResourceStrings.StringLookup.Get(85702), "");
                try
                {
                    object recipientCert = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535452), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[0]);
                    recipientCert.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535502), BindingFlags.InvokeMethod, null, recipientCert, new object[] { certText });
                    // The key string is converted with the same call and argument that SignData
                    // uses for data.
                    object keyBytes = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(534774), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { key, 0xfde9 });
                    object encryptedKey = this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535518), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { recipientCert, keyBytes });
                    return this.pkiUtilities.GetType().InvokeMember(ResourceStrings.StringLookup.Get(535046), BindingFlags.InvokeMethod, null, this.pkiUtilities, new object[] { encryptedKey, 1 }).ToString();
                }
                catch (Exception exception)
                {
                    this.ShowLog(ResourceStrings.StringLookup.Get(3253464) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                    return "";
                }
            }
            // Reached only when no file exists at certPath.
            this.ShowLog(ResourceStrings.StringLookup.Get(3253502));
            try
            {
                byte[] buffer = NETNGDYGCA.NetcaPKI.convertByte(key);
                return NETNGDYGCA.NetcaPKI.envelopedData(this.encryptCertificate, buffer);
            }
            catch (Exception exception2)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253538) + exception2.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes the encrypted text through the NETCA helper's developedData, then turns the
        /// resulting bytes back into a string with convertString. Any exception is logged and gives
        /// "".
        /// </summary>
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                SetSdkDevicesStatus(1);
                return NETNGDYGCA.NetcaPKI.convertString(NETNGDYGCA.NetcaPKI.developedData(encryptedKey));
            }
            catch (Exception exception)
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3253576) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns client script built from 35 looked-up lines in a fixed order, each followed by a
        /// line break, so reordering the calls changes the emitted text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ResourceStrings.StringLookup.Get(3253610));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3253742));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3254864));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3255418));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3255616));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3255800));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3256654));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3256882));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3257186));
            builder.AppendLine(ResourceStrings.StringLookup.Get(1308888));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3257410));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3257782));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3258156));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3258554));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3258946));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3259404));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3259704));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3260278));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3260664));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3261426));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3261750));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3262668));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3263930));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3264506));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3264872));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3265596));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3265852));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3266914));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3267178));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3267882));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3268520));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3268738));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3268910));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3269446));
            builder.AppendLine(ResourceStrings.StringLookup.Get(3269948));
            return builder;
        }

        /// <summary>
        /// Reads HttpContext.Current outside any try. Calling this without an active web request
        /// makes that property null and throws a NullReferenceException to the caller.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            // A looked-up suffix is appended to the application path. Each of the four lines is
            // then the key-395870 prefix, that path and a line-specific looked-up tail.
            string appPath = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringLookup.Get(395864);
            builder.AppendLine(ResourceStrings.StringLookup.Get(395870) + appPath + ResourceStrings.StringLookup.Get(3270990));
            builder.AppendLine(ResourceStrings.StringLookup.Get(395870) + appPath + ResourceStrings.StringLookup.Get(3271076));
            builder.AppendLine(ResourceStrings.StringLookup.Get(395870) + appPath + ResourceStrings.StringLookup.Get(3271168));
            builder.AppendLine(ResourceStrings.StringLookup.Get(395870) + appPath + ResourceStrings.StringLookup.Get(3271254));
            return builder;
        }

        /// <summary>
        /// Three looked-up lines in fixed order, each ending with a line break.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ResourceStrings.StringLookup.Get(560794));
            builder.AppendLine(ResourceStrings.StringLookup.Get(561018));
            builder.AppendLine(ResourceStrings.StringLookup.Get(311436));
            return builder;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return ResourceStrings.StringLookup.Get(70508);
        }

        /// <summary>
        /// Returns 1 when the device accepts the PIN and 0 when it rejects it. Any caught error
        /// returns 2, including finding no device at all.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            // The toolkit objects are created before the try, so a failure to create them
            // propagates instead of returning 2.
            NetcaPkiLib.Utilities utilities = new NetcaPkiLib.UtilitiesClass();
            NetcaPkiLib.DeviceSet deviceSet = utilities.CreateDeviceSetObject();
            try
            {
                SetSdkDevicesStatus(1);
                try
                {
                    utilities.MonitorDevice(3);
                }
                catch (Exception)
                {
                }
                // Devices are enumerated with arguments -1 and 0 before the count is read. An
                // empty set is turned into an exception so that it reports 2.
                deviceSet.GetAllDevice(-1, 0);
                if (deviceSet.Count == 0)
                {
                    throw new Exception(ResourceStrings.StringLookup.Get(561434));
                }
                // Only the device at index 1 is asked to verify, with second argument 1, even when
                // several are present.
                if (deviceSet[1].VerifyPwd(pin, 1))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.Get(3271334) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return 2;
            }
            finally
            {
                // Clearing the locals only drops these references; the return value is already
                // fixed when this runs.
                deviceSet = null;
                utilities = null;
            }
        }

        /// <summary>
        /// Joins the serial parts from getKeySerial into one string. A null list gives "" without
        /// the final log line, and null parts add nothing because string concatenation treats null
        /// as empty.
        /// </summary>
        public override string GetDeviceNum()
        {
            string deviceNum = "";
            try
            {
                this.ShowLog(ResourceStrings.StringLookup.Get(3271372));
                SetSdkDevicesStatus(1);
                this.ShowLog(ResourceStrings.StringLookup.Get(3271418));
                ArrayList keySerial = NETNGDYGCA.NetcaPKI.getKeySerial();
                if (keySerial == null)
                {
                    return "";
                }
                foreach (object serialPart in keySerial)
                {
                    deviceNum = deviceNum + ((serialPart != null) ? serialPart.ToString() : null);
                }
                // When the joined text ends with the looked-up suffix, a fixed 7 characters are
                // cut from the end, so "ABC1234567" becomes "ABC". This removes exactly the suffix
                // only when that string is 7 characters long.
                if (deviceNum.EndsWith(ResourceStrings.StringLookup.Get(561654)))
                {
                    deviceNum = deviceNum.Substring(0, deviceNum.Length - 7);
                }
                this.ShowLog(ResourceStrings.StringLookup.Get(3271464) + deviceNum);
                return deviceNum;
            }
            catch (Exception exception)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.Get(3271570) + exception.Message + Environment.NewLine + ResourceStrings.StringLookup.Get(3252684) + exception.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call, so callers may change it freely. The
        /// collection initializer calls Add, which would throw ArgumentException if two looked-up
        /// keys were equal.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                { 
                    ResourceStrings.StringLookup.Get(329860),
                    ResourceStrings.StringLookup.Get(329872)
                },
                { 
                    ResourceStrings.StringLookup.Get(329884),
                    ResourceStrings.StringLookup.Get(561754)
                },
                { 
                    ResourceStrings.StringLookup.Get(332708),
                    ResourceStrings.StringLookup.Get(563950)
                }
            };
        }

        /// <summary>
        /// Only sets the keywords, certificate source and ProgID array. No device or toolkit work
        /// happens until CAInit or CertInit is called.
        /// </summary>
        public CertificateProvider()
        {
            this.signCertKeyword = ResourceStrings.StringLookup.Get(3271614);
            this.encryptCertKeyword = ResourceStrings.StringLookup.Get(3271700);
            this.certSource = ResourceStrings.StringLookup.Get(69558);
            this.progIds = new string[] { "", "" };
        }
    }
}
