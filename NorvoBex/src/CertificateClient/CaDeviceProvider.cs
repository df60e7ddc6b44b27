/*
 * Acts as a certificate provider that sends certificate lookup, signing, verification, encryption,
 * decryption and random-key requests to a remote HTTP service, keyed by a per-device key.
 * EnsureDeviceKey obtains that key when it is empty. It first tries a 3DES-encrypted registry
 * value, but only when a local key file exists, and otherwise asks the user through a modal
 * DeviceKeyDialog. CertInit must succeed before the getters return anything but empty strings,
 * because it fetches and caches the certificate details and both certificates. Each service reply
 * is parsed by GetJsonValue. A reply that does not report success clears the device key, so the
 * next operation acquires it again. HttpRequest and PostForm carry all traffic, and HttpRequest
 * also changes process-wide ServicePointManager settings.
 */
namespace CertificateClient
{
    using System;
    using CaProviderBase = NorvoBex.CommonCA;

    internal class CaDeviceProvider : NorvoBex.CommonCA
    {



        /// <summary>
        /// Root address of the service. The static constructor appends a fixed suffix to it to
        /// build each of the endpoint URLs below, once per process.
        /// </summary>
        private static string baseUrl;

        private static string reservedUrl;
        /// <summary>
        /// Queried with GET by CertInit, with the device key placed in the query string, to obtain
        /// the certificate details.
        /// </summary>
        private static string certInfoUrl;
        /// <summary>
        /// Endpoint for SignData. The device key and the URL-encoded text travel in the request
        /// body.
        /// </summary>
        private static string signUrl;

        /// <summary>
        /// Endpoint for DataVerify, called through PostForm as a form post.
        /// </summary>
        private static string verifyUrl;
        /// <summary>
        /// Endpoint for GetEncryptSK, called through HttpRequest with the device key and
        /// URL-encoded text in the body.
        /// </summary>
        private static string encryptUrl;
        /// <summary>
        /// Endpoint for GetDecryptSK, called through PostForm.
        /// </summary>
        private static string decryptUrl;
        /// <summary>
        /// Called twice by CertInit with different trailing parameters: the first reply fills
        /// certContext and the second fills encryptCert.
        /// </summary>
        private static string certFileUrl;

        /// <summary>
        /// Queried by GenRandom_Key with the device key in the query string.
        /// </summary>
        private static string randomKeyUrl;

        /// <summary>
        /// Key that identifies this device to the service. An empty value means it must be
        /// reacquired, so every operation that talks to the service calls EnsureDeviceKey first.
        /// Any reply without success resets it to empty.
        /// </summary>
        private string deviceKey;
        private string unitName;

        /// <summary>
        /// Certificate serial number cached by CertInit and returned by GetCertSN.
        /// </summary>
        private string certSN;

        private string validDate;
        private string certDN;
        /// <summary>
        /// Raw JSON reply of the first certificate-file request. It is kept so certContext can be
        /// read from its data field.
        /// </summary>
        private string certResponse;

        /// <summary>
        /// Certificate content taken from the data field of certResponse and returned by
        /// GetCertConext.
        /// </summary>
        private string certContext;
        /// <summary>
        /// Second certificate returned by the service, returned by GetCertEncrypt.
        /// </summary>
        private string encryptCert;

        private string unitOrgNum;

        /// <summary>
        /// Returned as is by GetProgID. It holds a single empty entry.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Only the existence of this file is checked. Its presence decides whether EnsureDeviceKey
        /// looks in the registry before prompting the user.
        /// </summary>
        private string localKeyFilePath;

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that LoadStoredKey reads. Each value in it is named by a
        /// device number.
        /// </summary>
        public static string RegistryKeyPath;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaDeviceProvider()
        {
            this.deviceKey = "";
            this.unitName = "";
            this.certSN = "";
            this.validDate = "";
            this.certDN = "";
            this.certResponse = "";
            this.certContext = "";
            this.encryptCert = "";
            this.unitOrgNum = "";
            this.progIds = new string[] { "" };
            // Built from the executable's folder through System.Windows.Forms, so this constructor
            // relies on the WinForms Application type being available.
            this.localKeyFilePath = System.Windows.Forms.Application.StartupPath + StringTable.StringDecoder.hfdHRSDkYsc(556570);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static CaDeviceProvider()
        {
            baseUrl = StringTable.StringDecoder.hfdHRSDkYsc(3803494);
            reservedUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803560);
            certInfoUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803584);
            signUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803626);
            verifyUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803648);
            encryptUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803674);
            decryptUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803708);
            certFileUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803742);
            randomKeyUrl = baseUrl + StringTable.StringDecoder.hfdHRSDkYsc(3803768);
            RegistryKeyPath = StringTable.StringDecoder.hfdHRSDkYsc(572304);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code that identifies this provider to the NorvoBex.CommonCA base.
            return 374;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                this.deviceKey = "";
                return 1;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935228) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string deviceType, string newPinCode)
        {
            this.deviceKey = "";
            this.unitName = "";
            this.certSN = "";
            this.validDate = "";
            this.certDN = "";
            this.certResponse = "";
            this.certContext = "";
            this.encryptCert = "";
            this.unitOrgNum = "";
            try
            {
                // Blanking the key here makes the following check always true, so every CertInit
                // call goes through EnsureDeviceKey (registry or dialog) rather than reusing a
                // cached key.
                this.deviceKey = "";
                if (this.deviceKey == "") { //换取证书时 这里需要重新获取SN
                    EnsureDeviceKey();
                }
                // Besides the empty key, a specific value from StringTable is also treated as "no
                // key" and stops the method before any network call.
                if (this.deviceKey == "" || this.deviceKey == StringTable.StringDecoder.hfdHRSDkYsc(1023652))
                {
                    return 0;
                }
                // Uses the GET style of HttpRequest with an empty body. The device key goes in the
                // query string between two fixed pieces.
                string certInfo = HttpRequest(certInfoUrl + StringTable.StringDecoder.hfdHRSDkYsc(3789822) + this.deviceKey + StringTable.StringDecoder.hfdHRSDkYsc(3789836), "", StringTable.StringDecoder.hfdHRSDkYsc(2273772));
                // Only an empty reply is caught here. HttpRequest turns exceptions into a
                // non-empty text, so that case reaches GetJsonValue below, and a parse error there
                // ends in the catch block.
                if (String.IsNullOrEmpty(certInfo))
                {
                    this.deviceKey = "";
                    return 0;
                }
                // GetJsonValue with only the first name reads a top-level field. Its text is
                // lower-cased before it is compared with the success value.
                string success = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return 0;
                }
                // Each of these five reads passes two names, so GetJsonValue takes its two-level
                // branch and reads data-object properties such as jsonObj[data][field].
                this.unitName = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1254174), StringTable.StringDecoder.hfdHRSDkYsc(3789854), "", "", "");
                this.certSN = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1254174), StringTable.StringDecoder.hfdHRSDkYsc(1576740), "", "", "");
                this.validDate = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1254174), StringTable.StringDecoder.hfdHRSDkYsc(3789874), "", "", "");
                this.certDN = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1254174), StringTable.StringDecoder.hfdHRSDkYsc(511406), "", "", "");
                this.unitOrgNum = GetJsonValue(certInfo, StringTable.StringDecoder.hfdHRSDkYsc(1254174), StringTable.StringDecoder.hfdHRSDkYsc(3789908), "", "", "");
                // First certificate-file request. The device key goes in the POST body, and the
                // trailing parameter matches the one used in the certInfo query.
                this.certResponse = HttpRequest(certFileUrl, StringTable.StringDecoder.hfdHRSDkYsc(3789932) + this.deviceKey + StringTable.StringDecoder.hfdHRSDkYsc(3789836), StringTable.StringDecoder.hfdHRSDkYsc(83782));
                success = GetJsonValue(this.certResponse, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return 0;
                }
                // The data field here is read as a whole (one name only), so certContext receives
                // the complete text of that element.
                this.certContext = GetJsonValue(this.certResponse, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
                // Same endpoint and body format as the request above, except for the trailing
                // parameter, which makes the service return the second certificate.
                string encCertResponse = HttpRequest(certFileUrl, StringTable.StringDecoder.hfdHRSDkYsc(3789932) + this.deviceKey + StringTable.StringDecoder.hfdHRSDkYsc(3789944), StringTable.StringDecoder.hfdHRSDkYsc(83782));
                success = GetJsonValue(encCertResponse, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return 0;
                }
                this.encryptCert = GetJsonValue(encCertResponse, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
                return 1;
            }
            catch (System.Exception e)
            {
                this.deviceKey = "";
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935284) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return certSN;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935354) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {

                return unitName;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935428) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {

                return validDate;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935484) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string cnType)
        {
            try
            {

                return certDN;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935710) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certContext;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935772) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strText, short flag)
        {
            try
            {
                // Encodes the text as UTF-8 URL form before it is concatenated into the body
                // string. This keeps characters such as & or = from splitting the form fields, and
                // it leaves only ASCII bytes for the Encoding.Default conversion in HttpRequest.
                strText = System.Web.HttpUtility.UrlEncode(strText, System.Text.Encoding.UTF8);
                if (this.deviceKey == "") { //签名时 这里需要重新获取SN
                    EnsureDeviceKey();
                }

                // The body is built by hand as a prefix, the device key, a separator and the
                // encoded text. The HTTP method is given explicitly instead of using HttpRequest's
                // default.
                string response = HttpRequest(signUrl, StringTable.StringDecoder.hfdHRSDkYsc(3789932) + this.deviceKey + StringTable.StringDecoder.hfdHRSDkYsc(3789962) + strText, StringTable.StringDecoder.hfdHRSDkYsc(83782));

                string success = GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    // Clearing the key makes the next SignData or other operation run
                    // EnsureDeviceKey again.
                    this.deviceKey = "";
                    return "";
                }
                return GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
            }
            catch (System.Exception e)
            {
                // By this point strText normally holds the URL-encoded form, so the log shows the
                // encoded text rather than the caller's original.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935832) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace + StringTable.StringDecoder.hfdHRSDkYsc(294740) + strText);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string strSrc, string strCert, string strSign, short lBase64, string newPinCode, short certPos, short flag)
        {
            try
            {
                if (this.deviceKey == "") { //这里需要重新获取SN
                    EnsureDeviceKey();
                }
                // Unlike SignData, the values are not encoded here because BuildQueryString
                // URL-encodes each form value.
                System.Collections.Generic.Dictionary<string, string> postdic = new System.Collections.Generic.Dictionary<string, string>();
                postdic.Add(StringTable.StringDecoder.hfdHRSDkYsc(3789994), this.deviceKey);
                postdic.Add(StringTable.StringDecoder.hfdHRSDkYsc(3790004), strSrc);
                postdic.Add(StringTable.StringDecoder.hfdHRSDkYsc(2273464), strSign);
                // PostForm returns an empty string on any failure. JObject.Parse then throws on
                // that empty text, which the catch block turns into the negative result.
                string successSign = PostForm(verifyUrl, postdic);
                string successSign1 = GetJsonValue(successSign, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!successSign1.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return StringTable.StringDecoder.hfdHRSDkYsc(69870);
                }
                // The data field carries the verification outcome, compared case-insensitively
                // with the same value used for the success check.
                if (GetJsonValue(successSign, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "").ToString().ToLower().Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    return StringTable.StringDecoder.hfdHRSDkYsc(11324);
                }
                return StringTable.StringDecoder.hfdHRSDkYsc(69870);
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935898) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace + StringTable.StringDecoder.hfdHRSDkYsc(294862) + strSrc + StringTable.StringDecoder.hfdHRSDkYsc(294876) + strCert + StringTable.StringDecoder.hfdHRSDkYsc(294898) + strSign);
                return StringTable.StringDecoder.hfdHRSDkYsc(69870);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(935922) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string text, string sRandom)
        {
            try
            {
                text = System.Web.HttpUtility.UrlEncode(text, System.Text.Encoding.UTF8);
                if (this.deviceKey == "") { //这里需要重新获取SN
                    EnsureDeviceKey();
                }
                string response = HttpRequest(encryptUrl, StringTable.StringDecoder.hfdHRSDkYsc(3789932) + this.deviceKey + StringTable.StringDecoder.hfdHRSDkYsc(3789962) + text, StringTable.StringDecoder.hfdHRSDkYsc(83782));

                string success = GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return "";
                }
                return GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(3790032) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string qText)
        {
            try
            {
                if (this.deviceKey == "") { //这里需要重新获取SN
                    EnsureDeviceKey();
                }
                System.Collections.Generic.Dictionary<string, string> postdic = new System.Collections.Generic.Dictionary<string, string>();
                postdic.Add(StringTable.StringDecoder.hfdHRSDkYsc(3789994), this.deviceKey);
                postdic.Add(StringTable.StringDecoder.hfdHRSDkYsc(3790056), qText);
                string SuccessSign = PostForm(decryptUrl, postdic);
                string success = GetJsonValue(SuccessSign, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
                if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
                {
                    this.deviceKey = "";
                    return "";
                }
                return GetJsonValue(SuccessSign, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.hfdHRSDkYsc(936212) + e.Message + System.Environment.NewLine + StringTable.StringDecoder.hfdHRSDkYsc(935258) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            // The token combines the application path with DateTime.Now.Millisecond, which is only
            // the 0–999 millisecond part of the current time. A call at 12:00:00.042 inserts "42".
            string page_token = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringDecoder.hfdHRSDkYsc(343396) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringDecoder.hfdHRSDkYsc(343436);
            System.Text.StringBuilder strJs = new System.Text.StringBuilder();
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3790082));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(1038780));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3790294) + page_token + StringTable.StringDecoder.hfdHRSDkYsc(3790444));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3792112));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3792428));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3792744));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3793856));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3794970) + page_token + StringTable.StringDecoder.hfdHRSDkYsc(3795110));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3104884));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3796378));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3796700));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3797008));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3798432));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3799852));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3800978));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3802136));
            strJs.AppendLine(StringTable.StringDecoder.hfdHRSDkYsc(3802378));
            return strJs;
        }



     

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }



  

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string newPinCode)
        {
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string HttpRequest(string strUrl, string content, string method = "POST")
        {
            try
            {
                System.Net.HttpWebRequest http = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strUrl);

                http.Method = method;
                http.ContentType = StringTable.StringDecoder.hfdHRSDkYsc(95146);
                // A null Proxy makes the request go directly to the server, bypassing any system
                // proxy.
                http.Proxy = null;
                http.UserAgent = StringTable.StringDecoder.hfdHRSDkYsc(1254564);
                http.Headers.Add(StringTable.StringDecoder.hfdHRSDkYsc(1254748), StringTable.StringDecoder.hfdHRSDkYsc(1254782));
                http.Accept = StringTable.StringDecoder.hfdHRSDkYsc(1254880);


                // For URLs starting with a particular prefix (matched ignoring case), this branch
                // sets process-wide ServicePointManager values. These values then also apply to
                // every later request in the process, including those made by PostForm.
                if (strUrl.StartsWith(StringTable.StringDecoder.hfdHRSDkYsc(1576894), System.StringComparison.OrdinalIgnoreCase))
                {

                    // The callback accepts a server certificate only when there are no SSL policy
                    // errors.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);
                    // Per request, this branch uses HTTP/1.0. The other settings here are static
                    // and remain in effect after this call.
                    http.ProtocolVersion = System.Net.HttpVersion.Version10;
                    System.Net.ServicePointManager.CheckCertificateRevocationList = true;
                    System.Net.ServicePointManager.DefaultConnectionLimit = 100;
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                }
                else
                {
                    // This branch installs an inline callback with the same rule as
                    // ValidateServerCertificate: it passes only when there are no policy errors.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (
                    object send,
                    System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                    System.Security.Cryptography.X509Certificates.X509Chain chain,
                    System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                }
                // A body is written only when content is non-empty, so GET-style calls from
                // CertInit and GenRandom_Key pass an empty string.
                if (!String.IsNullOrEmpty(content))
                {
                    string xmlToPost = content;
                    // Encoding.Default is the system's ANSI code page, so non-ASCII text may not
                    // round-trip. This is why callers URL-encode their text first.
                    byte[] data = System.Text.Encoding.Default.GetBytes(xmlToPost);
                    http.ContentLength = data.Length;
                    using (System.IO.Stream requestStream = http.GetRequestStream())
                    {
                        requestStream.Write(data, 0, data.Length);
                        requestStream.Close();
                    }
                }
                // The method is lower-cased before comparison, so any casing of it selects this
                // branch.
                if (method.ToLower() == StringTable.StringDecoder.hfdHRSDkYsc(1576840))
                {
                    // Reads the reply of a new WebRequest created from strUrl alone, rather than
                    // the configured http object.
                    using (System.Net.WebResponse wr = System.Net.HttpWebRequest.Create(strUrl).GetResponse())
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(wr.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
                else
                {
                    // The configured request, with its headers and any body written above, is sent
                    // here.
                    System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)(http.GetResponse());

                    using (System.IO.StreamReader reader = new System.IO.StreamReader(webResponse.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (System.Exception ex)
            {
                return StringTable.StringDecoder.hfdHRSDkYsc(3803462) + ex.Message + StringTable.StringDecoder.hfdHRSDkYsc(1254240);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetJsonValue(string srcstr, string name, string name2 = "", string name3 = "", string name4 = "", string name5 = "")
        {
           Newtonsoft.Json.Linq.JObject jsonObj = Newtonsoft.Json.Linq.JObject.Parse(srcstr);

            if (String.IsNullOrEmpty(name2)) {
                return jsonObj[name].ToString(); 
            } else if (!String.IsNullOrEmpty(name3))
            {
                return jsonObj[name][name2][name3].ToString();
            }
            else if (!String.IsNullOrEmpty(name4))
            {
                return jsonObj[name][name2][name3][name4].ToString();
            }
            else
            {
                return jsonObj[name][name2].ToString();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey regLocation, string RegPath, string Key)
        {
            string ReturnValue = "";
            Microsoft.Win32.RegistryKey SubKey = regLocation.OpenSubKey(RegPath, true);
            if (SubKey != null)
            {

                try
                {
                    ReturnValue = SubKey.GetValue(Key).ToString();
                }
                catch (System.Exception)
                {
                }
            }
            return ReturnValue;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string EnsureDeviceKey()
        {
            try
            {
                if (this.deviceKey == "")
                {
                    if (System.IO.File.Exists(localKeyFilePath))
                    {
                        // GetDeviceNum is inherited. A null result ends acquisition without
                        // prompting the user, whereas an empty stored key falls through to the
                        // dialog.
                        string deviceSNo = GetDeviceNum();
                        if (deviceSNo == null)
                        {
                            return "";
                        }
                        string localCertSNo = "";
                        localCertSNo = LoadStoredKey(deviceSNo);
                        if (!String.IsNullOrEmpty(localCertSNo))
                        {
                            this.deviceKey = localCertSNo;
                            return this.deviceKey;
                        }
                    }
                    DeviceKeyDialog frm = new DeviceKeyDialog();
                    // ShowDialog blocks until the form closes, so this call needs a UI-capable
                    // thread.
                    frm.ShowDialog();
                    this.deviceKey = frm.GetDeviceKey();
                }
                return this.deviceKey;
            }
            catch (System.Exception)
            {
                return "";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string LoadStoredKey(string deviceNum)
        {
            try
            {

                string reg1 = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, RegistryKeyPath, deviceNum);
                if (reg1 != "")
                {
                    // The 3DES key is the device number forced to exactly 8 characters: "1234"
                    // becomes "12340000" and "ABCDEFGHIJ" becomes "ABCDEFGH".
                    return NorvoBex.ComFunction.Decrypt3DES(reg1, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostForm(string strUrl, System.Collections.Generic.Dictionary<string, string> postdic)
        {
            string result = "";
            try
            {
                System.Net.HttpWebRequest http = System.Net.WebRequest.Create(strUrl) as System.Net.HttpWebRequest;
                http.Method = StringTable.StringDecoder.hfdHRSDkYsc(83782);
                string formData = BuildQueryString(postdic, false);
                // ASCII is enough because BuildQueryString has already percent-encoded every
                // value. Keys are appended as given, though.
                byte[] postdatabyte = new System.Text.ASCIIEncoding().GetBytes(formData);
                http.ContentType = StringTable.StringDecoder.hfdHRSDkYsc(95146);
                http.ContentLength = postdatabyte.Length;
                using (System.IO.Stream postdatastream = http.GetRequestStream())
                {
                    postdatastream.Write(postdatabyte, 0, postdatabyte.Length);
                }
                using (System.Net.HttpWebResponse httpResp = http.GetResponse() as System.Net.HttpWebResponse)
                {
                    // The response is read inside the using block so the response is closed only
                    // after the whole body has been read.
                    result = new System.IO.StreamReader(httpResp.GetResponseStream()).ReadToEnd();
                }
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string BuildQueryString(System.Collections.Generic.Dictionary<string, string> dicPara, bool bIsenc)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            if (bIsenc)
            {
                result.Append(StringTable.StringDecoder.hfdHRSDkYsc(2073836));
            }
            foreach (System.Collections.Generic.KeyValuePair<string, string> temp in dicPara)
            {
                result.Append(temp.Key);
                result.Append(StringTable.StringDecoder.hfdHRSDkYsc(1414012));
                result.Append(System.Web.HttpUtility.UrlEncode(temp.Value));
                result.Append(StringTable.StringDecoder.hfdHRSDkYsc(82912));
            }

            // Removes the delimiter appended after the last pair. With one pair {k:"a b"}, this
            // leaves k, the separator and "a+b" with nothing trailing.
            result.Remove(result.Length - 1, 1);

            return result.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            return unitOrgNum;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GenRandom_Key(int len = 0)
        {
            if (this.deviceKey == "") { //换取时 这里需要重新获取SN
                EnsureDeviceKey();
            }

            // The same check as in CertInit: an empty key or the StringTable value treated as "no
            // key" returns before any request.
            if (this.deviceKey == "" || this.deviceKey == StringTable.StringDecoder.hfdHRSDkYsc(1023652))
            {
                return "";
            }
            string response = HttpRequest(randomKeyUrl + StringTable.StringDecoder.hfdHRSDkYsc(3789822) + this.deviceKey, "", StringTable.StringDecoder.hfdHRSDkYsc(2273772));
            if (String.IsNullOrEmpty(response))
            {
                this.deviceKey = "";
                return "";
            }
            string success = GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1255538), "", "", "", "").ToString().ToLower();
            if (!success.Equals(StringTable.StringDecoder.hfdHRSDkYsc(132)))
            {
                this.deviceKey = "";
                return "";
            }
            return GetJsonValue(response, StringTable.StringDecoder.hfdHRSDkYsc(1254174), "", "", "", "");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int SM4EncryptFile(string devinceSNo, string strFilePath, string strNewFilePath)
        {
            try
            {
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }



    }
}
