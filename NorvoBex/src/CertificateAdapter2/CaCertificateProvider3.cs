/*
 * Adapts a QR-code login flow to the CommonCA base class. ProcessTBFileRequest shows a modal QR
 * form and, when it closes with OK, copies the signing and encryption certificates, device number,
 * app credentials and server URL from the returned context into instance fields. Most other
 * overrides read those fields: serial, issuer, expiry and Base64 export come straight from the
 * signing certificate, while unit name, certificate kind and org number are parsed from its
 * subject, issuer and extensions. GetSignatureInfo posts a token-authenticated request to the
 * stored server URL and joins the returned entries. CAInit and CAClose clear the certificates, so
 * the QR request has to run after them and before any certificate getter.
 */
using CaContracts;
using NorvoBex;
using NorvoBex.TBFile;
using AlvorioServiceSecurity.Auth;
using AlvorioServiceSecurity.Util;
using EpSignature.epsignature.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QrCodeLogin;
using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace CertificateAdapter2
{
    /// <summary>
    /// Holds one signing/encryption certificate pair per instance; each successful QR request
    /// overwrites the pair and its related fields.
    /// </summary>
    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set to two empty strings by the constructor and returned unchanged by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Null until a QR request succeeds with certificate data. GetCertSN, GetCertValidDate,
        /// GetCertDN, GetCertConext and IsPersionalKey read it without a null check and throw
        /// NullReferenceException while it is null; GetCertUnitName, GetCerType and GetUnitOrgNum
        /// return a default instead.
        /// </summary>
        private X509Certificate2 signCert;
        /// <summary>
        /// Read only by GetCertEncrypt, which throws while this is null.
        /// </summary>
        private X509Certificate2 encryptCert;
        /// <summary>
        /// Starts empty and is filled from the QR context; GetDeviceNum returns it as is.
        /// </summary>
        private string deviceNum;
        /// <summary>
        /// appId and appSecret start empty and together build the auth token in GetSignatureInfo.
        /// </summary>
        private string appId;
        private string appSecret;
        /// <summary>
        /// Holds a format template from the constructor until ProcessTBFileRequest replaces it with
        /// that template filled with caContext.mp_serverurl; GetSignatureInfo posts to the result.
        /// </summary>
        private string serverUrl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Returns the constant 195 whatever the instance state.
            return 195;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int iPortID)
        {
            // The port id is ignored. Only the certificates are cleared, so deviceNum, appId,
            // appSecret and serverUrl keep their values from an earlier QR request.
            this.signCert = null;
            this.encryptCert = null;
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clears the same two fields as CAInit and leaves the rest untouched.
            this.signCert = null;
            this.encryptCert = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int iPortID, string Password, string CaHwobj)
        {
            // All arguments are ignored and 1 is returned; certificates are loaded only by
            // ProcessTBFileRequest.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // X509Certificate2.SerialNumber is a hex string; lower-casing it gives the same form
            // GetSignatureInfo sends to the server.
            return this.signCert.SerialNumber.ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            if (this.signCert == null)
            {
                return "";
            }
            string result = "";
            string issuer = this.signCert.Issuer;
            // When the subject or the upper-cased issuer contains one of two markers, the name is
            // read from certificate extensions; otherwise it is cut from a subject attribute.
            if (this.signCert.Subject.Contains(StringTable.StringTable.GetString2(2073264)) || this.signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(395480)))
            {
                result = this.GetUnitNameFromExtensions();
            }
            else
            {
                string subject = this.signCert.Subject;
                // The +3 offsets below skip three characters from the match start, and the value
                // runs to the next comma or to the end of the subject. With a match at index 10
                // and a comma at 20, Substring(13, 7) takes characters 13 to 19.
                int startIndex = subject.IndexOf(StringTable.StringTable.GetString2(501734));
                if (startIndex == -1)
                {
                    // With no match the method returns empty at once and skips the issuer-specific
                    // adjustments below.
                    return result;
                }
                int commaIndex = subject.IndexOf(',', startIndex);
                if (commaIndex == -1)
                {
                    result = subject.Substring(startIndex + 3, subject.Length - startIndex - 3);
                }
                else
                {
                    result = subject.Substring(startIndex + 3, commaIndex - startIndex - 3);
                }
            }
            // For this issuer the first result is replaced by another attribute. There is no -1
            // check here, so when the attribute is absent, IndexOf(',', -1) throws
            // ArgumentOutOfRangeException to the caller.
            if (this.signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(194896)))
            {
                string subject = this.signCert.Subject;
                int startIndex = subject.IndexOf(StringTable.StringTable.GetString2(704242));
                int commaIndex = subject.IndexOf(',', startIndex);
                if (commaIndex == -1)
                {
                    result = subject.Substring(startIndex + 3, subject.Length - startIndex - 3);
                }
                else
                {
                    result = subject.Substring(startIndex + 3, commaIndex - startIndex - 3);
                }
            }
            // For one issuer the result is read as '@'-separated segments. If the first segment
            // equals a marker, the third is kept, otherwise the second; "a@b@c" gives "c" or "b".
            // Fewer segments than needed throw IndexOutOfRangeException.
            if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)) && !this.signCert.Subject.Contains(StringTable.StringTable.GetString2(2073264)) && StringTable.StringTable.GetString2(1176440).Equals(result.Split(new char[]
{
                '@'
            })[0]))
            {
                result = result.Split(new char[]
                {
                    '@'
                })[2];
            }
            else if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)) && !StringTable.StringTable.GetString2(1176440).Equals(result.Split(new char[]
{
                '@'
            })[0]) && !this.signCert.Subject.Contains(StringTable.StringTable.GetString2(2073264)))
            {
                result = result.Split(new char[]
                {
                    '@'
                })[1];
            }
            else if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(2073280)) && result.Contains(StringTable.StringTable.GetString2(2073280)))
            {
                result = result.Split(new char[]
                {
                    '@'
                })[1];
            }
            // Runs after the chain above and keeps the text before the first '@'; a value without
            // '@' comes back from Split whole and is left unchanged.
            if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(2073292)) || issuer.ToUpper().Contains(StringTable.StringTable.GetString2(2073310)))
            {
                result = result.Split(new char[]
                {
                    '@'
                })[0];
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // NotAfter is in local time and is formatted with a pattern from the string table.
            return this.signCert.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string certSN)
        {
            // The certSN argument is ignored; this returns the issuer DN of the loaded signing
            // certificate, not its subject.
            return this.signCert.Issuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // DER export encoded as Base64; GetUnitNameFromExtensions parses this string back into
            // a certificate.
            return Convert.ToBase64String(this.signCert.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short iIsPKCS1)
        {
            string result = "";
            try
            {
                // The result is ComFunction.HashString of the input, and iIsPKCS1 is not used. On
                // an exception the message, stack trace and input data are logged and an empty
                // string is returned.
                result = ComFunction.HashString(data);
            }
            catch (Exception ex)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2073322) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2073352) + ex.StackTrace + StringTable.StringTable.GetString2(1838040) + data);
                result = "";
                return result;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strData, string strSignCert, string strSignData, short iIsPKCS1hQ, string strCertSN, short iIsUnique, short iIsSN)
        {
            string result;
            // The certificate and signature arrive as Base64 and the data is taken as UTF-8, with
            // an algorithm name from the string table. Only IsGood is read: success returns string
            // 11324 and failure 69826. The remaining parameters are not used.
            if (ComFunction.VerifySignature(Convert.FromBase64String(strSignCert), Encoding.UTF8.GetBytes(strData), Convert.FromBase64String(strSignData), StringTable.StringTable.GetString2(1838058)).IsGood)
            {
                result = StringTable.StringTable.GetString2(11324);
            }
            else
            {
                result = StringTable.StringTable.GetString2(69826);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strData, string eSignCert, string strSignData)
        {
            try
            {
                // Tries the data first as UTF-8 text, then as Base64-decoded bytes; a match on
                // either returns string 69826. If strData is not valid Base64, the second decode
                // throws, and the catch below logs it and returns 11324.
                if (GMUtil.verifyByCert(Base64Util.decode(strSignData), Encoding.UTF8.GetBytes(strData), Base64Util.decode(eSignCert)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else if (GMUtil.verifyByCert(Base64Util.decode(strSignData), Base64Util.decode(strData), Base64Util.decode(eSignCert)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2073376) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2073352) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Same export form as GetCertConext, but for the encryption certificate.
            return Convert.ToBase64String(this.encryptCert.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certEncr)
        {
            // certEncr is read as a path to a certificate file on disk, not as certificate
            // content. The data is encrypted as UTF-8, and a result that is not IsGood yields an
            // empty string.
            ResultMessage resultMessage = ComFunction.EncryptWithCert(File.ReadAllBytes(certEncr), Encoding.UTF8.GetBytes(data));
            if (resultMessage.IsGood)
            {
                return resultMessage.RtnContent;
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string eskData)
        {
            // Returns an empty string for any input.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The app id comes from an appSettings key, falls back to a table default when that is
            // missing or empty, and can be overridden by ExtInfo below.
            string eappId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(12620)];
            if (string.IsNullOrEmpty(eappId))
            {
                eappId = StringTable.StringTable.GetString2(12644);
            }
            string orgId = "";
            if (base.ExtInfo != null)
            {
                // One key sets orgId and another overrides eappId. A third key's value is
                // converted to a string and discarded.
                foreach (string extKey in base.ExtInfo.Keys)
                {
                    if (extKey == StringTable.StringTable.GetString2(1272934))
                    {
                        orgId = base.ExtInfo[extKey].ToString();
                    }
                    else
                    {
                        if (extKey == StringTable.StringTable.GetString2(1272966))
                        {
                            base.ExtInfo[extKey].ToString();
                        }
                        else
                        {
                            if (extKey == StringTable.StringTable.GetString2(1272982))
                            {
                                eappId = base.ExtInfo[extKey].ToString();
                            }
                        }
                    }
                }
            }
            // With a custom layout nothing is appended and an empty builder is returned.
            if (!base.UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(12668));
                // orgId and eappId are spliced between fixed script fragments, with eappId
                // appearing twice; orgId stays empty unless ExtInfo supplied it.
                script.AppendLine(StringTable.StringTable.GetString2(2073398) + orgId + StringTable.StringTable.GetString2(2073696) + eappId + StringTable.StringTable.GetString2(2073730) + eappId + StringTable.StringTable.GetString2(2075684));
                script.AppendLine(StringTable.StringTable.GetString2(1307478));
                script.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Always returns a new, empty builder.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string UserPin)
        {
            // The PIN is not checked, and 2 is returned for any input.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Without a loaded certificate, 2 is returned.
            if (this.signCert == null)
            {
                return 2;
            }
            // The issuer is upper-cased and the subject lower-cased, so each marker below is
            // compared against text in that case.
            string upperIssuer = this.signCert.Issuer.ToUpper();
            string lowerSubject = this.signCert.Subject.ToLower();
            if (upperIssuer.Contains(StringTable.StringTable.GetString2(1235574)))
            {
                if (lowerSubject.Contains(StringTable.StringTable.GetString2(1235586)))
                {
                    return 1;
                }
                return 2;
            }
            else if (upperIssuer.Contains(StringTable.StringTable.GetString2(114344)))
            {
                // Compares the first character of the subject's second '@' segment with a table
                // string: equal gives 2, anything else 1. For "a@bc" that character is "b". A
                // subject without '@' throws IndexOutOfRangeException, and an empty segment throws
                // from Substring.
                if (lowerSubject.Split(new char[]
                {
                    '@'
                })[1].Substring(0, 1) == StringTable.StringTable.GetString2(69826))
                {
                    return 2;
                }
                return 1;
            }
            else if (upperIssuer.Contains(StringTable.StringTable.GetString2(1235604)) && lowerSubject.Contains(StringTable.StringTable.GetString2(1235612)))
            {
                if (lowerSubject.Contains(StringTable.StringTable.GetString2(1235612)))
                {
                    return 1;
                }
                return 2;
            }
            else
            {
                // Any issuer matching none of the markers gives 1.
                return 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NorvoBex.AlvorioCAType.EpCertType CertType() {
            // Always reports the double-certificate type.
            NorvoBex.AlvorioCAType.EpCertType epCertType = NorvoBex.AlvorioCAType.EpCertType.MPDoubleCert;
            return epCertType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ResultMessage ProcessTBFileRequest(TBFileCAContext caContext)
        {
            try
            {
                // The using block disposes the form on every path, including exceptions.
                using (QrLoginForm qrLoginForm = new QrLoginForm())
                {
                    qrLoginForm.FormBorderStyle = FormBorderStyle.None;
                    qrLoginForm.StartPosition = FormStartPosition.CenterParent;
                    // Certificate data is read from caContext after the dialog closes, so the form
                    // is handed that same context object.
                    qrLoginForm.SetCaContext(caContext);
                    if (qrLoginForm.ShowDialog() == DialogResult.OK)
                    {
                        // If OK returns without certificate data, Good is still returned and every
                        // field keeps its earlier value.
                        if (caContext.body != null && caContext.body.qrinfo != null && caContext.body.qrinfo.certobject != null)
                        {
                            // Each certificate string is passed to X509Certificate2 as its UTF-8
                            // bytes; a parse failure ends in the catch below.
                            this.signCert = new X509Certificate2(Encoding.UTF8.GetBytes(caContext.body.qrinfo.certobject.signcert));
                            this.encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(caContext.body.qrinfo.certobject.decryptcert));
                            this.deviceNum = caContext.body.qrinfo.certobject.devicenum;
                            this.appId = caContext.AppId;
                            this.appSecret = caContext.AppSecret;
                            // Overwrites the template with the formatted URL.
                            this.serverUrl = string.Format(this.serverUrl, caContext.mp_serverurl);
                        }
                        return ResultMessage.Good;
                    }
                    // Any dialog result other than OK becomes an error with a fixed code and
                    // message.
                    return ResultMessage.Error(ConfigStrings.StringResources.LookupString29, StringTable.StringTable.GetString2(2101974));
                }
            }
            catch (Exception ex)
            {
                // Exceptions become an error with an empty code and the exception message.
                return ResultMessage.Error("", ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUnitNameFromExtensions()
        {
            try
            {
                string unitName = "";
                // Rebuilds a certificate from the Base64 text of GetCertConext, passed as UTF-8
                // bytes.
                X509Certificate2 rawData = new X509Certificate2(Encoding.UTF8.GetBytes(this.GetCertConext()));
                X509ExtensionEnumerator enumerator;
                if (rawData.Subject.Contains(StringTable.StringTable.GetString2(114344)) && rawData.Subject.Contains(StringTable.StringTable.GetString2(2102006)))
                {
                    enumerator = rawData.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Extension extension = enumerator.Current;
                        if (extension.Oid.Value == StringTable.StringTable.GetString2(2102030))
                        {
                            unitName = Encoding.UTF8.GetString(extension.RawData);
                            // Substring(2) drops the first two characters of the decoded extension
                            // bytes; for a short DER-encoded string these are its tag and length.
                            // The last matching extension wins.
                            unitName = unitName.Substring(2);
                        }
                    }
                }
                else if (rawData.Issuer.Contains(StringTable.StringTable.GetString2(2102050)))
                {
                    enumerator = rawData.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        // For each extension with this OID, provided the subject holds the marker,
                        // the comma-separated subject parts are scanned. The text after the first
                        // separator is taken from any part that starts with the marker, and the
                        // last match wins.
                        if (enumerator.Current.Oid.Value == StringTable.StringTable.GetString2(1396470) && rawData.Subject.Contains(StringTable.StringTable.GetString2(1235938)))
                        {
                            foreach (string subjectPart in rawData.Subject.Split(new char[]
                            {
                                ','
                            }))
                            {
                                if (subjectPart.Trim().StartsWith(StringTable.StringTable.GetString2(1235938)))
                                {
                                    unitName = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.StringTable.GetString2(1161592)) + 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string extensionValue = "";
                    enumerator = rawData.Extensions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Extension extension = enumerator.Current;
                        // Keeps the decoded value of the last extension with this OID; if none
                        // matches, the value stays empty and the subject scan is skipped.
                        if (extension.Oid.Value == StringTable.StringTable.GetString2(782320))
                        {
                            extensionValue = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }
                    if (extensionValue.Contains(StringTable.StringTable.GetString2(1397014)))
                    {
                        foreach (string subjectPart in rawData.Subject.Split(new char[]
                        {
                            ','
                        }))
                        {
                            if (subjectPart.Trim().StartsWith(StringTable.StringTable.GetString2(1161598)))
                            {
                                unitName = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.StringTable.GetString2(1161592)) + 1);
                            }
                        }
                    }
                }
                // An empty result from any branch falls back to parsing the subject.
                if (unitName == "")
                {
                    unitName = this.GetUnitNameFromSubject();
                }
                return unitName;
            }
            catch (Exception ex)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2102064) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2102102) + ex.StackTrace);
            }
            // An exception is logged and returns empty without trying the subject fallback.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUnitNameFromSubject()
        {
            string result;
            try
            {
                if (this.signCert == null)
                {
                    result = "";
                    return result;
                }
                string fieldValue = "";
                string subject = this.signCert.Subject;
                // For this issuer the attribute value is split on '@' and its second segment
                // returned, so "a@b" gives "b". The other issuer path uses a two-character offset
                // and returns the value whole.
                if (this.signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    int startIndex = subject.IndexOf(StringTable.StringTable.GetString2(501734));
                    // There is no -1 check; a missing attribute throws here, and the catch below
                    // logs it and returns an empty string.
                    int commaIndex = subject.IndexOf(',', startIndex);
                    if (commaIndex == -1)
                    {
                        fieldValue = subject.Substring(startIndex + 3, subject.Length - startIndex - 3);
                    }
                    else
                    {
                        fieldValue = subject.Substring(startIndex + 3, commaIndex - startIndex - 3);
                    }
                    result = fieldValue.Split(new char[]
                    {
                        '@'
                    })[1];
                }
                else
                {
                    int startIndex = subject.IndexOf(StringTable.StringTable.GetString2(293046));
                    int commaIndex = subject.IndexOf(',', startIndex);
                    if (commaIndex == -1)
                    {
                        fieldValue = subject.Substring(startIndex + 2, subject.Length - startIndex - 2);
                    }
                    else
                    {
                        fieldValue = subject.Substring(startIndex + 2, commaIndex - startIndex - 2);
                    }
                    result = fieldValue;
                }
            }
            catch (Exception ex)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2102064) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2102102) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Empty until a QR request supplied a device number.
            return this.deviceNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            string result = "";
            if (this.signCert == null)
            {
                return "";
            }
            string upperIssuer = this.signCert.Issuer.ToUpper();
            string lowerSubject = this.signCert.Subject.ToLower();
            // The whole lower-cased subject is split on '@'. When its first segment differs from
            // the marker, the second segment without its first character is returned: segments "a"
            // and "b123" give "123". Other issuers give an empty string.
            if (upperIssuer.Contains(StringTable.StringTable.GetString2(114344)) && !StringTable.StringTable.GetString2(1176440).Equals(lowerSubject.Split(new char[]
            {
                '@'
            })[0]))
            {
                result = lowerSubject.Split(new char[]
                {
                    '@'
                })[1].Substring(1);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {
            // Always an empty string.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSignatureInfo(string data)
        {
            string signatureInfo = "";
            try
            {
                string certificateSN = this.signCert.SerialNumber.ToLower();
                long utctime = ComFunction.GetUTCTime();
                // The token is built from appId and appSecret, with 120 as its lifetime argument;
                // while both are still empty from the constructor, the token is built from empty
                // values.
                string token = TokenAuth.CreateToken(new Mac(this.appId, Encoding.UTF8.GetBytes(this.appSecret)), 120L);
                string requestFormat = StringTable.StringTable.GetString2(2102130);
                // The template is filled in order with appId, UTC time, token and serial number.
                string requestBody = string.Format(requestFormat, new object[]
                {
                    this.appId,
                    utctime,
                    token,
                    certificateSN
                });
                JsonConvert.SerializeObject(requestFormat);
                // The response is parsed as JSON. A missing array or field throws, and the catch
                // below returns an empty string.
                ResultMessage resultMessage = ComFunction.PostMsg(this.serverUrl, Encoding.UTF8.GetBytes(requestBody));
                JObject responseJson = JObject.Parse(resultMessage.RtnContent);
                // Four fixed slots order the output: kind 11324 goes to slot 0, 144 to slot 1,
                // 69820 to slot 2 and anything else to slot 3, each with its own prefix. A
                // repeated kind overwrites its slot.
                string[] signatureParts = new string[4];
                foreach (JToken entry in responseJson[StringTable.StringTable.GetString2(2102320)][StringTable.StringTable.GetString2(2102336)])
                {
                    entry[StringTable.StringTable.GetString2(2102350)].ToString();
                    string entryValue = entry[StringTable.StringTable.GetString2(2102370)].ToString();
                    string kind = entry[StringTable.StringTable.GetString2(2102388)].ToString();
                    if (kind == StringTable.StringTable.GetString2(11324))
                    {
                        signatureParts[0] = StringTable.StringTable.GetString2(2102408) + entryValue;
                    }
                    else if (kind == StringTable.StringTable.GetString2(69820))
                    {
                        signatureParts[2] = StringTable.StringTable.GetString2(2102436) + entryValue;
                    }
                    else if (kind == StringTable.StringTable.GetString2(144))
                    {
                        signatureParts[1] = StringTable.StringTable.GetString2(2102464) + entryValue;
                    }
                    else
                    {
                        signatureParts[3] = StringTable.StringTable.GetString2(2102492) + entryValue;
                    }
                }
                string[] infoParts = signatureParts;
                // Joins the non-empty slots with a table separator and skips empty ones; slots A,
                // null, C, D give "A", sep, "C", sep, "D".
                for (int i = 0; i < infoParts.Length; i++)
                {
                    string infoPart = infoParts[i];
                    if (string.IsNullOrEmpty(signatureInfo) && !string.IsNullOrEmpty(infoPart))
                    {
                        signatureInfo += infoPart;
                    }
                    else if (!string.IsNullOrEmpty(signatureInfo) && !string.IsNullOrEmpty(infoPart))
                    {
                        signatureInfo = signatureInfo + StringTable.StringTable.GetString2(1592146) + infoPart;
                    }
                }
            }
            catch (Exception ex)
            {
                base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2102514) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2073352) + ex.StackTrace);
                return "";
            }
            return signatureInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPersionalKey()
        {
            // Returns false only when the issuer and the subject both contain their markers; every
            // other certificate is reported as personal.
            return !this.signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(2102548)) || !this.signCert.Subject.Contains(StringTable.StringTable.GetString2(2102558));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // GetProgID returns these two empty strings, and serverUrl starts as a template that
            // ProcessTBFileRequest fills later.
            this.progIds = new string[] { "", "" };
            this.deviceNum = "";
            this.appId = "";
            this.appSecret = "";
            this.serverUrl = StringTable.StringTable.GetString2(1876770);
        }
    }
}
