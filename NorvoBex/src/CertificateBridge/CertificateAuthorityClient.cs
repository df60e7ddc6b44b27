/*
 * Adapts the CommonCA contract to two HTTP services. The client service at clientServiceUrl
 * supplies the certificate pair, signs data and wraps or unwraps keys. The verify service at
 * verifyServiceUrl answers certificate field queries and checks signatures. The constructor sets
 * default URLs and credentials, CAInit may replace the verify URL, key and secret from app
 * settings, and CertInit caches signCert and encryptCert, which the later queries embed.
 * Verify-service requests go through BuildSignedRequest, while client-service requests are sent
 * without key or digest. Failures are logged or swallowed and reported as an empty string, 0 or a
 * fixed status string, never rethrown.
 */
namespace CertificateBridge
{
    class CertificateAuthorityClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Base URL of the service that supplies certificates, signs and handles key envelopes; it
        /// is set only in the constructor, and CAInit does not override it.
        /// </summary>
        string clientServiceUrl;
        /// <summary>
        /// Base URL for certificate queries and signature checks; it starts from the same default
        /// EpClientJS falls back to, and CAInit replaces it when the app setting is non-empty.
        /// </summary>
        string verifyServiceUrl;
        /// <summary>
        /// Sent in plain form in every signed body and also mixed into the digest input.
        /// </summary>
        string appKey;
        /// <summary>
        /// Enters only the digest input and is never written into a request body itself; EpClientJS
        /// does emit it into the script it builds.
        /// </summary>
        string appSecret;
        /// <summary>
        /// Filled by CertInit and cleared to "" by CAClose; it is null before the first successful
        /// CertInit, and string concatenation then embeds it as empty text.
        /// </summary>
        string signCert;
        /// <summary>
        /// Same lifecycle as signCert, but GetCertSKID and GetCertEncrypt read this one instead.
        /// </summary>
        string encryptCert;
        /// <summary>
        /// GetProgID hands out this very array instance, so a caller that changes an element
        /// changes what later calls return.
        /// </summary>
        string[] progIds;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant, independent of configuration or of any cached certificate.
            return 311;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            // The flag argument plays no part. Any setting that is missing makes AppSettings
            // return null, which IsNullOrEmpty treats like an empty value, so the constructor
            // default stays and the method still returns 1. Only an exception, for example from
            // reading configuration, yields 0.
            try
            {
                string configuredUrl = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129832)];
                if (!string.IsNullOrEmpty(configuredUrl))
                {
                    verifyServiceUrl = configuredUrl;
                }
                string configuredKey = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129858)];
                if (!string.IsNullOrEmpty(configuredKey))
                {
                    appKey = configuredKey;
                }
                string configuredSecret = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129888)];
                if (!string.IsNullOrEmpty(configuredSecret))
                {
                    appSecret = configuredSecret;
                }
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certName, string pin)
        {
            try
            {
                // HttpGet turns every network or HTTP failure into null, so a failed fetch skips
                // parsing and leaves the previously cached certificates in place.
                string response = HttpGet(clientServiceUrl + Decoding.StringLookup.Get(3129926));
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    // A missing key makes the indexer yield null and ToString then throws; the
                    // catch below returns 0. If only the second key is missing, signCert has
                    // already been replaced by then.
                    signCert = ((object)json[Decoding.StringLookup.Get(3129992)]).ToString();
                    encryptCert = ((object)json[Decoding.StringLookup.Get(3130020)]).ToString();
                }
                // Both certificates must be non-empty. After a failed fetch the cached values
                // decide the result: a prior success returns 1 again, while CAClose followed by a
                // failed fetch returns 0.
                if (!string.IsNullOrEmpty(signCert) && !string.IsNullOrEmpty(encryptCert))
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                // Logs through ShowLog with the message and stack trace separated by a newline.
                ShowLog(Decoding.StringLookup.Get(3130054) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clears to empty strings rather than null; queries made after this send an empty
            // certificate instead of failing locally.
            signCert = "";
            encryptCert = "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The certificate sits between two fixed fragments, and the trailing fragment is
                // what selects the certificate field to report. The response is always read from
                // the same nested key.
                string request = Decoding.StringLookup.Get(3130130) + signCert + Decoding.StringLookup.Get(3130176);
                // Wraps the request with app key, timestamp and digest; see BuildSignedRequest.
                string body = BuildSignedRequest(request);
                // HttpPost returns null on failure, which the emptiness check below turns into a
                // "" result.
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130224), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    // A response without the status key makes ToString throw on null; the catch
                    // logs it and the method returns "".
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        // The value comes from the same nested path in all four field queries,
                        // because the request fragment rather than the response key decides which
                        // field the service returns.
                        return ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3130280)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130300) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same flow as GetCertSN; only the trailing request fragment and the log prefix
                // differ.
                string request = Decoding.StringLookup.Get(3130130) + signCert + Decoding.StringLookup.Get(3130344);
                string body = BuildSignedRequest(request);
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130224), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        return ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3130280)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130392) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Same flow as GetCertSN with its own trailing fragment, so the service decides
                // the format of the returned value.
                string request = Decoding.StringLookup.Get(3130130) + signCert + Decoding.StringLookup.Get(3130438);
                string body = BuildSignedRequest(request);
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130224), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        return ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3130280)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130486) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                // Same request shape as the other field queries, built from signCert and this
                // method's own trailing fragment.
                string request = Decoding.StringLookup.Get(3130130) + signCert + Decoding.StringLookup.Get(3130534);
                string body = BuildSignedRequest(request);
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130224), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        return ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3130280)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130582) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {
            try
            {
                // Queries the encryption certificate instead of the signing one, with its own
                // trailing fragment; it shares a log prefix with GetCertDN.
                string request = Decoding.StringLookup.Get(3130130) + encryptCert + Decoding.StringLookup.Get(3130630);
                string body = BuildSignedRequest(request);
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130224), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        return ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3130280)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130582) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate as is: null before CertInit, "" after
                // CAClose.
                return signCert;
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3130678) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                // The data is base64-encoded through ToBase64 and placed in the body without app
                // key, timestamp or digest, unlike calls to the verify service.
                string body = Decoding.StringLookup.Get(3130728) + ToBase64(data) + Decoding.StringLookup.Get(1313664);
                string response = HttpPost(clientServiceUrl + Decoding.StringLookup.Get(3130766), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    // The client service reports status under a different key and success value
                    // than the verify service, so the two parsing paths cannot be merged.
                    string status = ((object)json[Decoding.StringLookup.Get(3130820)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(69768))
                    {
                        // The signature text is returned exactly as the service sends it.
                        return ((object)json[Decoding.StringLookup.Get(105256)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The log line also appends the raw input data after a fixed label.
                ShowLog(Decoding.StringLookup.Get(3130844) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace + Decoding.StringLookup.Get(94580) + data);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signature, short dataFlag, string option, short signFlag, short verifyFlag)
        {
            try
            {
                // Embeds the caller's certificate, the base64 form of data and the signature as
                // given. The result does not depend on the cached certificates.
                string request = Decoding.StringLookup.Get(3130130) + cert + Decoding.StringLookup.Get(3130878) + ToBase64(data) + Decoding.StringLookup.Get(3130906) + signature + Decoding.StringLookup.Get(1313664);
                string body = BuildSignedRequest(request);
                // Posts to a verification path distinct from the field-query path used by
                // GetCertSN and the others.
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130940), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        string result = ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3131006)]).ToString();
                        // The result is upper-cased before the comparison, so the service may
                        // answer in any letter case.
                        if (!string.IsNullOrEmpty(result) && result.ToUpper() == Decoding.StringLookup.Get(857190))
                        {
                            // A match returns the string from Get(11294); every other outcome,
                            // including exceptions, reaches the Get(69768) return at the end.
                            return Decoding.StringLookup.Get(11294);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logs the data, certificate and signature along with the error, each after its
                // own label.
                ShowLog(Decoding.StringLookup.Get(3131030) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace + Decoding.StringLookup.Get(94702) + data + Decoding.StringLookup.Get(94716) + cert + Decoding.StringLookup.Get(94738) + signature);
            }
            return Decoding.StringLookup.Get(69768);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            try
            {
                // Builds the same request as DataVerify, then repeats BuildSignedRequest's signing
                // steps inline instead of calling it.
                string request = Decoding.StringLookup.Get(3130130) + cert + Decoding.StringLookup.Get(3130878) + ToBase64(data) + Decoding.StringLookup.Get(3130906) + signature + Decoding.StringLookup.Get(1313664);
                request = ToBase64(request);
                // Local time in a looked-up format; since it changes between calls, the digest and
                // body differ for identical inputs.
                string timestamp = System.DateTime.Now.ToString(Decoding.StringLookup.Get(3131064));
                // The digest input is appKey, the base64 request, the timestamp and appSecret in
                // that order, encoded as UTF-8.
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(appKey + request + timestamp + appSecret);
                // BitConverter.ToString renders the digest bytes as uppercase hex pairs joined by
                // hyphens, for example 0x0A, 0xFF become "0A-FF"; that text then has the looked-up
                // string removed and is lower-cased.
                string digest = System.BitConverter.ToString(EpSignature.epsignature.utils.SignUtil.degist(payload, Decoding.StringLookup.Get(1332230)), 0).Replace(Decoding.StringLookup.Get(68730), string.Empty).ToLower();
                string body = Decoding.StringLookup.Get(3131096) + appKey + Decoding.StringLookup.Get(3131120) + System.Uri.EscapeDataString(request) + Decoding.StringLookup.Get(3131144) + timestamp + Decoding.StringLookup.Get(3131178) + digest + Decoding.StringLookup.Get(1313664);
                string response = HttpPost(verifyServiceUrl + Decoding.StringLookup.Get(3130940), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(1491636)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(1478456))
                    {
                        // Same case-insensitive comparison of the nested result as in DataVerify.
                        string result = ((object)json[Decoding.StringLookup.Get(1311660)][(object)Decoding.StringLookup.Get(3131006)]).ToString();
                        if (!string.IsNullOrEmpty(result) && result.ToUpper() == Decoding.StringLookup.Get(857190))
                        {
                            // Here a match returns the string from Get(69768) and every other path
                            // the string from Get(11294), the reverse assignment of DataVerify, so
                            // each caller must read the result of the method it calls.
                            return Decoding.StringLookup.Get(69768);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors go to WriteLog at Error level rather than ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, Decoding.StringLookup.Get(3131206) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return Decoding.StringLookup.Get(11294);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached encryption certificate: null before CertInit, "" after
                // CAClose.
                return encryptCert;
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3131246) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string key, string cert)
        {
            try
            {
                // Only the key is sent, base64-encoded through ToBase64; the body carries no
                // certificate.
                string body = Decoding.StringLookup.Get(3130728) + ToBase64(key) + Decoding.StringLookup.Get(1313664);
                string response = HttpPost(clientServiceUrl + Decoding.StringLookup.Get(3131296), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(3130820)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(69768))
                    {
                        // On success it returns the envelope field as the client service sends it,
                        // with no decoding.
                        return ((object)json[Decoding.StringLookup.Get(3131356)]).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3131394) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string envelope)
        {
            try
            {
                // The envelope is inserted as given, without the base64 step GetEncryptSK applies
                // to its input.
                string body = Decoding.StringLookup.Get(3130728) + envelope + Decoding.StringLookup.Get(1313664);
                string response = HttpPost(clientServiceUrl + Decoding.StringLookup.Get(3131432), body);
                if (!string.IsNullOrEmpty(response))
                {
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(response);
                    string status = ((object)json[Decoding.StringLookup.Get(3130820)]).ToString();
                    if (!string.IsNullOrEmpty(status) && status == Decoding.StringLookup.Get(69768))
                    {
                        string encoded = ((object)json[Decoding.StringLookup.Get(3131492)]).ToString();
                        // The unwrapped value is base64-decoded as UTF-8; text that is not valid
                        // base64 makes FromBase64 yield "".
                        return FromBase64(encoded);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog(Decoding.StringLookup.Get(3131530) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
            }
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            // These fallbacks use the same lookups as the constructor's key, secret and verify
            // URL, so with no settings the script matches the server-side defaults.
            string keyValue = Decoding.StringLookup.Get(3131568);
            string secretValue = Decoding.StringLookup.Get(3131596);
            string urlValue = Decoding.StringLookup.Get(3131648);
            // Reads the three app settings on its own instead of using the fields, so the output
            // is correct even when CAInit has not run.
            string configuredUrl = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129832)];
            if (!string.IsNullOrEmpty(configuredUrl))
            {
                urlValue = configuredUrl;
            }
            string configuredKey = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129858)];
            if (!string.IsNullOrEmpty(configuredKey))
            {
                keyValue = configuredKey;
            }
            string configuredSecret = System.Configuration.ConfigurationManager.AppSettings[Decoding.StringLookup.Get(3129888)];
            if (!string.IsNullOrEmpty(configuredSecret))
            {
                secretValue = configuredSecret;
            }
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // The first script line carries the key and secret values and the second the service
            // URL; AppendLine ends each with Environment.NewLine.
            script.AppendLine(Decoding.StringLookup.Get(3131702) + keyValue + Decoding.StringLookup.Get(3131728) + secretValue + Decoding.StringLookup.Get(3131766));
            script.AppendLine(Decoding.StringLookup.Get(3131774) + urlValue + Decoding.StringLookup.Get(3131766));
            // The remaining lines are fixed text that does not depend on configuration or state.
            script.AppendLine(Decoding.StringLookup.Get(3131894));
            script.AppendLine(Decoding.StringLookup.Get(3131954));
            script.AppendLine(Decoding.StringLookup.Get(3132394));
            script.AppendLine(Decoding.StringLookup.Get(3132934));
            script.AppendLine(Decoding.StringLookup.Get(3133464));
            script.AppendLine(Decoding.StringLookup.Get(3133778));
            script.AppendLine(Decoding.StringLookup.Get(3134094));
            script.AppendLine(Decoding.StringLookup.Get(3135152));
            script.AppendLine(Decoding.StringLookup.Get(3136208));
            script.AppendLine(Decoding.StringLookup.Get(3137258));
            script.AppendLine(Decoding.StringLookup.Get(3138316));
            script.AppendLine(Decoding.StringLookup.Get(3139298));
            script.AppendLine(Decoding.StringLookup.Get(850668));
            script.AppendLine(Decoding.StringLookup.Get(851500));
            script.AppendLine(Decoding.StringLookup.Get(3139770));
            script.AppendLine(Decoding.StringLookup.Get(3140420));
            script.AppendLine(Decoding.StringLookup.Get(3141566));
            script.AppendLine(Decoding.StringLookup.Get(3142092));
            script.AppendLine(Decoding.StringLookup.Get(118832));
            script.AppendLine(Decoding.StringLookup.Get(3142658));
            script.AppendLine(Decoding.StringLookup.Get(1714966));
            script.AppendLine(Decoding.StringLookup.Get(838042));
            script.AppendLine(Decoding.StringLookup.Get(3143426));
            return script;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            // Returns a new empty builder on every call.
            return new System.Text.StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Requires HttpContext.Current, so this works only inside an ASP.NET request;
            // elsewhere the null context throws, and no catch is present. ApplicationPath is "/"
            // at the site root or a path such as "/app" otherwise.
            string scriptRoot = System.Web.HttpContext.Current.Request.ApplicationPath + Decoding.StringLookup.Get(595614);
            // Each of the four lines wraps the same root path between a shared prefix and its own
            // suffix.
            script.AppendLine(Decoding.StringLookup.Get(595620) + scriptRoot + Decoding.StringLookup.Get(3144014));
            script.AppendLine(Decoding.StringLookup.Get(595620) + scriptRoot + Decoding.StringLookup.Get(3144076));
            script.AppendLine(Decoding.StringLookup.Get(595620) + scriptRoot + Decoding.StringLookup.Get(3144136));
            script.AppendLine(Decoding.StringLookup.Get(595620) + scriptRoot + Decoding.StringLookup.Get(3144198));
            return script;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Accepts every PIN, including null or empty, without any check.
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Always returns an empty string; nothing in the try block can reach the catch.
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Decoding.StringLookup.Get(3144262) + ex.Message + System.Environment.NewLine + Decoding.StringLookup.Get(3130094) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed pairs on each call, so a caller may change
            // it without affecting later calls.
            return new System.Collections.Generic.Dictionary<string, string>() { { Decoding.StringLookup.Get(122850), Decoding.StringLookup.Get(122862) }, { Decoding.StringLookup.Get(122874), Decoding.StringLookup.Get(1414488) }, { Decoding.StringLookup.Get(125698), Decoding.StringLookup.Get(1418028) } };
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string BuildSignedRequest(string request)
        {
            // The order matters: the digest covers the base64 text before escaping, so a receiver
            // must unescape the field before recomputing. For appKey "k", base64 "eA==", timestamp
            // T and secret "s", the digest input is "keA==Ts".
            request = ToBase64(request);
            string timestamp = System.DateTime.Now.ToString(Decoding.StringLookup.Get(3131064));
            string digest = System.BitConverter.ToString(EpSignature.epsignature.utils.SignUtil.degist(System.Text.Encoding.UTF8.GetBytes(appKey + request + timestamp + appSecret), Decoding.StringLookup.Get(1332230)), 0).Replace(Decoding.StringLookup.Get(68730), string.Empty).ToLower();
            // EscapeDataString percent-encodes the '+', '/' and '=' that base64 can contain, for
            // example "a+b=" becomes "a%2Bb%3D", so they survive in the body. The secret itself is
            // never written here.
            return Decoding.StringLookup.Get(3131096) + appKey + Decoding.StringLookup.Get(3131120) + System.Uri.EscapeDataString(request) + Decoding.StringLookup.Get(3131144) + timestamp + Decoding.StringLookup.Get(3131178) + digest + Decoding.StringLookup.Get(1313664);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string HttpPost(string url, string body)
        {
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                request.Method = Decoding.StringLookup.Get(82378);
                request.ContentType = Decoding.StringLookup.Get(1692086);
                // The length is the UTF-8 byte count, which matches the bytes StreamWriter writes
                // with its default UTF-8 encoding.
                request.ContentLength = (long)System.Text.Encoding.UTF8.GetBytes(body).Length;
                System.IO.StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream());
                writer.Write(body);
                // Flushing pushes the buffered body into the request stream before GetResponse
                // sends the request.
                writer.Flush();
                // GetResponse throws a WebException for error status codes as well as for network
                // faults, and the catch turns every such case into null.
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                string encoding = response.ContentEncoding;
                // When the response has no Content-Encoding header, a fixed encoding name is used
                // instead. Encoding.GetEncoding throws for a name it does not know, which also
                // ends in null.
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = Decoding.StringLookup.Get(1418460);
                }
                return new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding)).ReadToEnd();
            }
            catch
            {
                return null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string HttpGet(string url)
        {
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                // A plain request with no body; errors and encoding are handled as in HttpPost.
                request.Method = Decoding.StringLookup.Get(1692180);
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = Decoding.StringLookup.Get(1418460);
                }
                return new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding)).ReadToEnd();
            }
            catch
            {
                return null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ToBase64(string text)
        {
            string result = "";
            // GetBytes runs outside the try, so a null argument throws to the caller, where each
            // public method's own catch handles it. With an encoding that maps "ab" to 0x61 0x62,
            // the result is "YWI=".
            byte[] bytes = System.Text.Encoding.GetEncoding(Decoding.StringLookup.Get(1418474)).GetBytes(text);
            try
            {
                result = System.Convert.ToBase64String(bytes);
            }
            catch
            {
                // Falls back to the input text unchanged if conversion fails.
                result = text;
            }
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FromBase64(string text)
        {
            try
            {
                // Input that is null, has a length that is not a multiple of four or contains
                // non-base64 characters throws here and yields "".
                byte[] bytes = System.Convert.FromBase64String(text);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateAuthorityClient()
        {
            // Defaults that CAInit may partly replace; the client URL keeps this value for the
            // object's lifetime.
            clientServiceUrl = Decoding.StringLookup.Get(3144310);
            verifyServiceUrl = Decoding.StringLookup.Get(3131648);
            appKey = Decoding.StringLookup.Get(3131568);
            appSecret = Decoding.StringLookup.Get(3131596);
            // A single empty entry, so GetProgID never returns null or an empty array.
            progIds = new string[] { "" };
        }
    }
}
