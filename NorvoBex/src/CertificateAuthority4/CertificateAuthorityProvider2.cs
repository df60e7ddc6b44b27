/*
 * Connects a certificate library to the CommonCA provider contract, so callers can read
 * certificate details and sign, verify, seal and open data through one set of overrides. Signing
 * and encryption certificates come from a collection filtered by key usage: when Load returns 1
 * the first entry is taken, otherwise the user picks one in SelectCertificateDialog. CertInit must
 * run before the certificate getters, because they read the signCertificate and encryptCertificate
 * fields it fills, and CAClose clears them again. A PIN gathered by dialog is cached in userPin
 * and shared by SignData and GetDecryptSK until a failure resets it. The EpClient methods assemble
 * page script and object markup from string-table entries.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CertificateAuthority4
{
    /// <summary>
    /// Holds at most one signing and one encryption certificate at a time; each load overwrites the
    /// previous choice.
    /// </summary>
    class CertificateAuthorityProvider2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Fixed type code reported to callers; nothing else in this class reads it.
        /// </summary>
        public override int CAType()
        {
            return 120;
        }

        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what every later call returns.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Null until CertInit or SignData loads it, and again after CAClose; the getters that read
        /// it then hit a NullReferenceException inside their try blocks and return "".
        /// </summary>
        private NetONEX.CertificateX signCertificate;
        /// <summary>
        /// Set by CertInit and overwritten by every GetDecryptSK call and by GetEncryptSK when no
        /// certificate file exists, so GetCertEncrypt reports whichever certificate was loaded
        /// last.
        /// </summary>
        private NetONEX.CertificateX encryptCertificate;

        /// <summary>
        /// Replaced with a new instance before each use, so no encoding state carries from one call
        /// to the next.
        /// </summary>
        private NetONEX.Base64XClass base64;

        /// <summary>
        /// Builds a fresh collection on each call, so a user who has to pick from the dialog sees
        /// it again every time this runs.
        /// </summary>
        public void LoadSigningCertificate()
        {
            NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
            // The key-usage filter decides which certificates Load gathers; LoadEncryptCertificate
            // uses 16 here to select its certificate separately.
            certificates.CF_KeyUsage = 32;
            certificates.CryptoInterface = 3;
            // When Load returns 1 the first entry is used and the method returns early, so Quiet
            // is never set on that path.
            if (certificates.Load() == 1)
            {
                signCertificate = certificates.GetAt(0);
                return;
            }
            // Any other Load result falls back to the user's choice; an exception from the dialog
            // or from setting Quiet reaches the caller, which for CertInit means a logged error
            // and 0.
            signCertificate = certificates.SelectCertificateDialog();
            signCertificate.Quiet = 1;
        }
        
        /// <summary>
        /// Same steps as LoadSigningCertificate with key-usage filter 16, filling
        /// encryptCertificate instead.
        /// </summary>
        public void LoadEncryptCertificate()
        {
            NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
            certificates.CF_KeyUsage = 16;
            certificates.CryptoInterface = 3;
            if (certificates.Load() == 1)
            {
                encryptCertificate = certificates.GetAt(0);
                return;
            }
            encryptCertificate = certificates.SelectCertificateDialog();
            encryptCertificate.Quiet = 1;
        }

        /// <summary>
        /// Returns 1 without loading or changing anything, and userCerId is not read; certificates
        /// are loaded later by CertInit.
        /// </summary>
        public override int CAInit(int userCerId)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161076) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the certificate and encoder references but leaves userPin as it is, so a PIN
        /// cached before closing is still used by the next SignData or GetDecryptSK.
        /// </summary>
        public override void CAClose()
        {
            signCertificate = null;
            encryptCertificate = null;
            base64 = null;
        }

        /// <summary>
        /// certtype, username and password are not read. The signing certificate loads first, so if
        /// the encryption load then throws, signCertificate stays set while 0 is returned.
        /// </summary>
        public override int CertInit(int certtype, string username, string password)
        {
            try
            {
                LoadSigningCertificate();
                LoadEncryptCertificate();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161136) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Serial number of the signing certificate; "" if CertInit has not filled it.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return signCertificate.SerialNumber;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161168) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads one extension from the signing certificate, strips a string-table substring from
        /// it, and branches on the result: two values take the unit from the '@'-separated subject
        /// item, a third reads a subject field and chooses between the common name and the
        /// organization, and any other value gives "". Exceptions from the helpers, such as a
        /// missing field, are logged and turn into "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string unitType = signCertificate.GetExtensionString(StringTable.StringTable.GetString2(773934), 0).Replace(StringTable.StringTable.GetString2(80896), "");
                string unitName = "";


                if (unitType == StringTable.StringTable.GetString2(1161204) || unitType == StringTable.StringTable.GetString2(1161300))
                {
                    return ExtractOrganizationUnit(signCertificate.Subject);
                }
                else if (unitType == StringTable.StringTable.GetString2(1161396))
                {
                    // If certKind matches neither of the two expected values, unitName keeps its
                    // initial "" and that is returned.
                    string certKind = ExtractSubjectField(signCertificate.Subject, StringTable.StringTable.GetString2(1161492));
                    if (certKind == StringTable.StringTable.GetString2(1161512))
                    {
                        unitName = GetSubjectCommonName(signCertificate.Subject);
                    }
                    else if (certKind == StringTable.StringTable.GetString2(1161532))
                    {
                        unitName = GetSubjectOrganization(signCertificate.Subject);
                    }
                    return unitName;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161554) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Finds the first occurrence of the field name plus a string-table separator and cuts the
        /// value off at the next comma, so a value that contains a comma is truncated. Skipping
        /// field.Length + 1 characters drops the field name and exactly one more character. If the
        /// field is absent, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException,
        /// which the caller catches.
        /// </summary>
        public string ExtractSubjectField(string subject, string field)
        {

            return subject.Substring(subject.IndexOf(field + StringTable.StringTable.GetString2(1161592))).Split(',')[0].Substring(field.Length + 1);
        }

        /// <summary>
        /// Only the first comma-separated item containing the marker is examined; the loop stops
        /// there whether or not a value is found. For the item "X@b@c", Split gives ["X", "b", "c"]
        /// and the result is "c".
        /// </summary>
        public string ExtractOrganizationUnit(string subject)
        {
            string result = string.Empty;
            foreach (string item in subject.Split(','))
            {
                if (item.Contains(StringTable.StringTable.GetString2(501734)))
                {
                    string[] parts = item.Split('@');
                    // An item with no '@' yields a single part, so the method stops and returns
                    // the empty result.
                    if(parts.Length <= 1)
                    {
                        break;
                    }
                    result = parts[2];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Common-name lookup through ExtractSubjectField, so it inherits that method's first-match
        /// and comma-cut rules.
        /// </summary>
        public string GetSubjectCommonName(string subject)
        {
            return ExtractSubjectField(subject, StringTable.StringTable.GetString2(1161598));
        }

        /// <summary>
        /// Organization lookup through ExtractSubjectField, with the same first-match and comma-cut
        /// rules.
        /// </summary>
        public string GetSubjectOrganization(string subject)
        {
            return ExtractSubjectField(subject, StringTable.StringTable.GetString2(1161604));
        }

        /// <summary>
        /// Passes the certificate's NotAfterSystemTime through unchanged, in whatever format the
        /// library produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return signCertificate.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161610) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// type is not read; the issuer of the signing certificate is returned for every request.
        /// </summary>
        public override string GetCertDN(string type)
        {
            try
            {
                return signCertificate.Issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161650) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Content of the signing certificate as the library exposes it; "" if nothing is loaded.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return signCertificate.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161690) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reloads the signing certificate on every call, so the selection dialog can appear again,
        /// then shows the PIN dialog only when no PIN is cached. type is not read.
        /// </summary>
        public override string SignData(string data, short type)
        {
            try
            {
                LoadSigningCertificate();
                if(userPin == "")
                {
                    PinDialogs.PinDialog form = new PinDialogs.PinDialog();
                    form.ShowDialog();
                    userPin = form.GetPin();
                }
                signCertificate.UserPIN = userPin;
                // Signs data as passed; only DataVerify base64-encodes its plain text before
                // checking.
                return signCertificate.PKCS1String(data).ToString();
            }
            catch (Exception e)
            {
                // Clearing the cached PIN on any failure makes the next SignData or GetDecryptSK
                // call ask for it again, so a mistyped PIN is not reused.
                userPin = "";
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161732) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// Only plantText, certBase64 and signText are read; type, signPlantBase64, isseal and
        /// ishash have no effect.
        /// </summary>
        public override string DataVerify(string plantText, string certBase64, string signText, short type, string signPlantBase64,short isseal, short ishash)
        {
            try
            {
                NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
                NetONEX.CertificateX verifyCertificate = certificates.CreateCertificateBase64(certBase64);
                base64 = new NetONEX.Base64XClass();
                // The plain text is base64-encoded before PKCS1Verify. A result of 0 maps to one
                // string-table value, while any other result and any exception map to another.
                if (verifyCertificate.PKCS1Verify(signText, base64.EncodeString(plantText)) == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161758) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace + StringTable.StringTable.GetString2(94760) + plantText + StringTable.StringTable.GetString2(94774) + certBase64 + StringTable.StringTable.GetString2(94796) + signText);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// No check is made; this returns the same string-table value that DataVerify gives for a
        /// nonzero result or an exception.
        /// </summary>
        public override string DataVerifyOnServer(string base64cert, string plantText, string signText)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Content of whichever encryption certificate was loaded last by CertInit, GetEncryptSK or
        /// GetDecryptSK.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCertificate.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161784) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals text for either the certificate read from cerPath or, when that file does not
        /// exist, the encryption certificate chosen from the store. Returns the sealed string, or
        /// "" when sealing fails.
        /// </summary>
        public override string GetEncryptSK(string text, string cerPath)
        {
            string sealedText = "";
            if (System.IO.File.Exists(cerPath))
            {
                ShowLog(StringTable.StringTable.GetString2(1161826));
                // Reading the file happens before the try block, so an I/O failure here reaches
                // the caller instead of returning "". The four replacements remove string-table
                // fragments so the rest can be passed to CreateCertificateBase64.
                string certText = System.IO.File.ReadAllText(cerPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    base64 = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
                    NetONEX.CertificateX recipientCertificate = certificates.CreateCertificateBase64(certText);
                    // The text is base64-encoded before EnvSeal; GetDecryptSK decodes after
                    // EnvOpen to undo this step.
                    sealedText = recipientCertificate.EnvSeal(base64.EncodeString(text));
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161858) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1161892));
                try
                {
                    // Repeats LoadEncryptCertificate's steps inline and stores the result in
                    // encryptCertificate, replacing what CertInit chose.
                    NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
                    base64 = new NetONEX.Base64XClass();
                    certificates.CF_KeyUsage = 16;
                    certificates.CryptoInterface = 3;
                    if (certificates.Load() == 1)
                    {
                        encryptCertificate = certificates.GetAt(0);
                    }
                    else
                    {
                        encryptCertificate = certificates.SelectCertificateDialog();
                        encryptCertificate.Quiet = 1;
                    }
                    sealedText = encryptCertificate.EnvSeal(base64.EncodeString(text));
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161924) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                    return "";
                }
            }
            return sealedText;
        }

        /// <summary>
        /// Reverses GetEncryptSK: reloads the encryption certificate, supplies the cached or newly
        /// entered PIN, opens the envelope with EnvOpen and base64-decodes the result. Any failure
        /// clears userPin and returns "".
        /// </summary>
        public override string GetDecryptSK(string text)
        {
            try
            {
                NetONEX.CertificateCollectionXClass certificates = new NetONEX.CertificateCollectionXClass();
                base64 = new NetONEX.Base64XClass();
                certificates.CF_KeyUsage = 16;
                certificates.CryptoInterface = 3;
                if (certificates.Load() == 1)
                {
                    encryptCertificate = certificates.GetAt(0);
                }
                else
                {
                    encryptCertificate = certificates.SelectCertificateDialog();
                    encryptCertificate.Quiet = 1;
                }
                string opened;
                if(userPin == "")
                {
                    PinDialogs.PinDialog form = new PinDialogs.PinDialog();
                    form.ShowDialog();
                    userPin = form.GetPin();
                }
                encryptCertificate.UserPIN = userPin;
                opened = encryptCertificate.EnvOpen(text);
                // Decoding here matches the EncodeString applied before EnvSeal in GetEncryptSK;
                // text sealed without that encoding would not decode correctly.
                return base64.DecodeString(opened);
            }
            catch (Exception e)
            {
                userPin = "";
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1161958) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1161108) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Each of the six lines joins a common prefix, the request's application path plus a
        /// suffix, and a distinct entry. HttpContext.Current must be set, so this only works during
        /// a web request; otherwise the NullReferenceException reaches the caller.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            string basePath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1161988));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1162054));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1162136));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1162212));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1162298));
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1162384));
            
            return builder;
        }
        /// <summary>
        /// Both branches append 28 entries. The first four, the sixth and the last thirteen are
        /// identical, and the fifth and seventh to fifteenth differ, so a change to the shared
        /// script must be made in both branches.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            if (UseCustomLayOut)
            {
                builder.AppendLine(StringTable.StringTable.GetString2(974068));
                builder.AppendLine(StringTable.StringTable.GetString2(958872));
                builder.AppendLine(StringTable.StringTable.GetString2(1162472));
                builder.AppendLine(StringTable.StringTable.GetString2(1163136));
                builder.AppendLine(StringTable.StringTable.GetString2(1163832));
                builder.AppendLine(StringTable.StringTable.GetString2(976276));
                builder.AppendLine(StringTable.StringTable.GetString2(960966));
                builder.AppendLine(StringTable.StringTable.GetString2(1164348));
                builder.AppendLine(StringTable.StringTable.GetString2(961560));
                builder.AppendLine(StringTable.StringTable.GetString2(961802));
                builder.AppendLine(StringTable.StringTable.GetString2(1165712));
                builder.AppendLine(StringTable.StringTable.GetString2(1166010));
                builder.AppendLine(StringTable.StringTable.GetString2(1166430));
                builder.AppendLine(StringTable.StringTable.GetString2(962862));
                builder.AppendLine(StringTable.StringTable.GetString2(963138));
                builder.AppendLine(StringTable.StringTable.GetString2(963416));
                builder.AppendLine(StringTable.StringTable.GetString2(963928));
                builder.AppendLine(StringTable.StringTable.GetString2(964670));
                builder.AppendLine(StringTable.StringTable.GetString2(965444));
                builder.AppendLine(StringTable.StringTable.GetString2(260256));
                builder.AppendLine(StringTable.StringTable.GetString2(1166700));
                builder.AppendLine(StringTable.StringTable.GetString2(1167630));
                builder.AppendLine(StringTable.StringTable.GetString2(1167866));
                builder.AppendLine(StringTable.StringTable.GetString2(1168336));
                builder.AppendLine(StringTable.StringTable.GetString2(1168800));
                builder.AppendLine(StringTable.StringTable.GetString2(1169340));
                builder.AppendLine(StringTable.StringTable.GetString2(1169508));
                builder.AppendLine(StringTable.StringTable.GetString2(1169664));
            }
            else
            {
                builder.AppendLine(StringTable.StringTable.GetString2(974068));
                builder.AppendLine(StringTable.StringTable.GetString2(958872));
                builder.AppendLine(StringTable.StringTable.GetString2(1162472));
                builder.AppendLine(StringTable.StringTable.GetString2(1163136));
                builder.AppendLine(StringTable.StringTable.GetString2(1170044));
                builder.AppendLine(StringTable.StringTable.GetString2(976276));
                builder.AppendLine(StringTable.StringTable.GetString2(978352));
                builder.AppendLine(StringTable.StringTable.GetString2(1170558));
                builder.AppendLine(StringTable.StringTable.GetString2(979110));
                builder.AppendLine(StringTable.StringTable.GetString2(979444));
                builder.AppendLine(StringTable.StringTable.GetString2(1171990));
                builder.AppendLine(StringTable.StringTable.GetString2(1172350));
                builder.AppendLine(StringTable.StringTable.GetString2(1172840));
                builder.AppendLine(StringTable.StringTable.GetString2(982308));
                builder.AppendLine(StringTable.StringTable.GetString2(982666));
                builder.AppendLine(StringTable.StringTable.GetString2(963416));
                builder.AppendLine(StringTable.StringTable.GetString2(963928));
                builder.AppendLine(StringTable.StringTable.GetString2(964670));
                builder.AppendLine(StringTable.StringTable.GetString2(965444));
                builder.AppendLine(StringTable.StringTable.GetString2(260256));
                builder.AppendLine(StringTable.StringTable.GetString2(1166700));
                builder.AppendLine(StringTable.StringTable.GetString2(1167630));
                builder.AppendLine(StringTable.StringTable.GetString2(1167866));
                builder.AppendLine(StringTable.StringTable.GetString2(1168336));
                builder.AppendLine(StringTable.StringTable.GetString2(1168800));
                builder.AppendLine(StringTable.StringTable.GetString2(1169340));
                builder.AppendLine(StringTable.StringTable.GetString2(1169508));
                builder.AppendLine(StringTable.StringTable.GetString2(1169664));
            }
            return builder;
        }

        /// <summary>
        /// Three fixed string-table entries, the same on every call.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.StringTable.GetString2(973066));
            builder.AppendLine(StringTable.StringTable.GetString2(113762));
            builder.AppendLine(StringTable.StringTable.GetString2(142844));
            return builder;
        }

        /// <summary>
        /// No name is supplied; callers get "".
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Shared PIN cache. Empty means "ask the user", it is filled only by the dialogs in
        /// SignData and GetDecryptSK, and it is reset only when one of those fails.
        /// </summary>
        private string userPin = "";
        /// <summary>
        /// Returns 2 for any input; the pin argument is neither checked nor stored in userPin.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call, so callers may change the returned
        /// copy without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1173192) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1175676) }
            };
        }
    }
}
