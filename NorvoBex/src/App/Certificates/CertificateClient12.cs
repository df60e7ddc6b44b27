/*
 * Adapts the CommonCA contract to an HTTP service at serviceUrl, which handles certificate lookup,
 * signing, verification, key encryption and decryption, and PIN checks. Each request body is built
 * by joining fixed strings from the string table with instance values. PostForm or PostCheck sends
 * the body and reads one property from the JSON reply. The signing certificate, the encryption
 * certificate and the device id are cached in fields and fetched lazily; an empty string means
 * "not fetched yet". PIN entry goes through VerifyUserPin, which sets pinState so that later
 * DataVerify and GetDecryptSK calls skip the prompt. The EpClient methods only build HTML or
 * script text for a web page.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Web;
using NorvoBex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace App.Certificates
{
    /// <summary>
    /// Each instance keeps its own caches, so one instance stands for one device session. CAClose
    /// resets the certificate and device caches but leaves userPin and pinState as they are, so a
    /// PIN that was accepted stays accepted after CAClose.
    /// </summary>
    class CertificateClient12 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate text exactly as the service returned it. It stays empty until
        /// FetchSignCert gets a non-empty reply, so a failed fetch is simply retried by the next
        /// getter that finds it empty.
        /// </summary>
        string signCert = "";
        /// <summary>
        /// Encryption certificate text, filled by FetchCertEncrypt under the same
        /// empty-means-unfetched rule as signCert.
        /// </summary>
        string encryptCert = "";
        /// <summary>
        /// PIN typed into PinDialog. It is cached so the dialog opens only once, until a rejected
        /// check clears it.
        /// </summary>
        string userPin = "";
        /// <summary>
        /// Starts equal to the string that DataVerify and GetDecryptSK compare against, and while
        /// it still holds that value they call VerifyUserPin. A successful VerifyUserPin replaces
        /// it with another table string, and the prompt is then skipped for the rest of this
        /// instance's life.
        /// </summary>
        string pinState = StringTable.StringTable.GetString2(69826);
        /// <summary>
        /// Device id parsed by FetchDeviceId and inserted into the certificate, signing and
        /// decryption requests. SignData reads it without refreshing it.
        /// </summary>
        string deviceId = "";
        /// <summary>
        /// Single endpoint that every PostForm and PostCheck call in this class posts to.
        /// </summary>
        string serviceUrl = StringTable.StringTable.GetString2(1427486);
        /// <summary>
        /// Two empty entries, handed out unchanged by GetProgID.
        /// </summary>
        string[] progIds = new string[] { "", "" };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code that does not depend on any instance state.
            return 329;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // The next getter re-queries the service because these fields are empty again. userPin
            // and pinState are deliberately left untouched here.
            signCert = "";
            encryptCert = "";
            deviceId = "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // Nothing is set up at this point; the service is contacted lazily by the getters.
                return 1;
            }
            catch (System.Exception e)
            {
                // Every catch in this class logs the same shape: a table message, then the
                // exception message, a newline, a second table label and the stack trace.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1411814) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FetchDeviceId()
        {
            // Three requests go out in a fixed order. The replies to the first two are discarded,
            // and only the third reply is parsed for the id.
            string requestString = StringTable.StringTable.GetString2(1411870);
            PostForm(serviceUrl, requestString);
            requestString = StringTable.StringTable.GetString2(1411942);
            PostForm(serviceUrl, requestString);

            requestString = StringTable.StringTable.GetString2(1412074);
            string response = PostForm(serviceUrl, requestString);

            if (! string.IsNullOrEmpty(response))
            {
                // The id starts two characters after the marker. For example, with the marker at
                // index 5 the id is taken from index 7 to the end. If the marker is missing,
                // IndexOf gives -1, so the start becomes 1 and the first character is dropped.
                int indexOf = response.IndexOf(StringTable.StringTable.GetString2(450390)) + 2;
                // If the marker sits in the last character, the start runs past the end and
                // Substring throws. That exception is not caught here and reaches the caller's
                // catch.
                deviceId = response.Substring(indexOf, response.Length - indexOf);
            }

            // If the reply is null or empty, the previously cached deviceId is returned unchanged.
            return deviceId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FetchSignCert()
        {
            // The device id is refreshed on every call, which costs three service round trips
            // before the certificate request is even sent.
            FetchDeviceId();

            // The body is a request prefix, then deviceId, then the closing string that ends most
            // request bodies in this class.
            string requestString = StringTable.StringTable.GetString2(1412148) + deviceId + StringTable.StringTable.GetString2(1272004);
            string response = PostForm(serviceUrl, requestString);

            if (! string.IsNullOrEmpty(response))
            {
                // The cache is only overwritten by a non-empty reply, so a failed call keeps
                // whatever value signCert already had.
                signCert = response;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FetchCertEncrypt()
        {
            // Same flow as FetchSignCert, but with a different request prefix and the reply stored
            // in encryptCert.
            FetchDeviceId();

            string requestString = StringTable.StringTable.GetString2(1412246) + deviceId + StringTable.StringTable.GetString2(1272004);
            string response = PostForm(serviceUrl, requestString);

            if (! string.IsNullOrEmpty(response))
            {
                encryptCert = response;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int index, string subject, string issuer)
        {
            try
            {
                // Nothing is checked or stored for the given index, subject or issuer.
                return 1;
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412360) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: an empty signCert triggers FetchSignCert. If that fetch fails,
                // signCert stays empty and the query below is still sent with it.
                if (signCert == "")
                {
                    FetchSignCert();
                }

                // The certificate getters share this prefix and the certificate text; only the
                // suffix differs, and it selects which attribute the service returns.
                string requestString = StringTable.StringTable.GetString2(1412390) + signCert + StringTable.StringTable.GetString2(1412484);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    // The service value is returned as is, with no parsing.
                    return (response);
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412534) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == "")
                {
                    FetchSignCert();
                }

                string requestString = StringTable.StringTable.GetString2(1412390) + signCert + StringTable.StringTable.GetString2(1412568);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    // The unit name starts three characters after the marker. For example, with
                    // the marker at index 10 the result starts at index 13. A missing marker gives
                    // a start of 2.
                    int indexOf = response.IndexOf(StringTable.StringTable.GetString2(501734)) + 3;
                    return (response.Substring(indexOf, response.Length - indexOf));
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412618) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == "")
                {
                    FetchSignCert();
                }

                string requestString = StringTable.StringTable.GetString2(1412390) + signCert + StringTable.StringTable.GetString2(1412654);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    return (response);
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412704) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string DnFormat)
        {
            try
            {
                if (signCert == "")
                {
                    FetchSignCert();
                }

                // Same query pattern as the other getters, using the suffix for the distinguished
                // name.
                string requestString = StringTable.StringTable.GetString2(1412390) + signCert + StringTable.StringTable.GetString2(1412742);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    return (response);
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412792) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                if (signCert == "")
                {
                    FetchSignCert();
                }

                string requestString = StringTable.StringTable.GetString2(1412390) + signCert + StringTable.StringTable.GetString2(1412830);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    return (response);
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412880) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        #region HttpPost
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostForm(string url, string requestString)
        {
            try
            {
                // Posts the body and returns one string property from the JSON reply, or null on
                // any failure.
                HttpWebRequest request = (HttpWebRequest)(WebRequest.Create(url));
                request.Method = StringTable.StringTable.GetString2(82436);
                // Both connecting and getting the response are limited to 15000 ms, which is 15
                // seconds.
                request.Timeout = 15000;
                request.ContentType = StringTable.StringTable.GetString2(1270608);
                // ContentLength is counted in UTF-8 bytes and the writer emits no byte-order mark,
                // so the declared length matches the bytes written. For example, "é" counts as 2.
                request.ContentLength = Encoding.UTF8.GetByteCount(requestString);
                StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                writer.Write(requestString);
                // StreamWriter buffers its output. Without this Flush, the body would not reach
                // the request stream before GetResponse is called.
                writer.Flush();
                request.ProtocolVersion = HttpVersion.Version10;

                //获得响应
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // The Content-Encoding header is used as an encoding name. When it is absent, a
                // fixed name from the table is used. An unknown name makes Encoding.GetEncoding
                // throw, and the catch below turns that into null.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = StringTable.StringTable.GetString2(1270678); //默认编码
                }

                // The whole reply must be a JSON object, otherwise the cast throws and null is
                // returned. A missing property gives a null token, which Convert.ToString turns
                // into an empty string.
                return System.Convert.ToString(((JObject)JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd()))[StringTable.StringTable.GetString2(1412914)]);
            }
            catch (System.Exception)
            {
                // Failures are reported as null rather than thrown, which is why callers test with
                // IsNullOrEmpty and treat null and empty the same.
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostCheck(string url, string requestString)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)(WebRequest.Create(url));
                request.Method = StringTable.StringTable.GetString2(82436);
                request.Timeout = 15000;
                request.ContentType = StringTable.StringTable.GetString2(1270608);
                // This length counts characters, not bytes. The ASCII writer emits one byte per
                // ASCII character, so the two agree for plain ASCII bodies.
                request.ContentLength = requestString.Length;
                StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII);
                writer.Write(requestString);
                writer.Flush();
                request.ProtocolVersion = HttpVersion.Version10;

                //获得响应
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = StringTable.StringTable.GetString2(1270678); //默认编码
                }

                // Reads a different property from the one PostForm reads, so the two methods are
                // not interchangeable.
                return System.Convert.ToString(((JObject)JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd()))[StringTable.StringTable.GetString2(1412930)]);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Same lazy load as the attribute getters.
                if (signCert == "")
                {
                    FetchSignCert();
                }

                // Returns the cached certificate text, which is empty if the fetch failed.
                return (signCert);
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1412948) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strRaw, short signMode)
        {
            try
            {
                // deviceId is used as it stands, with no fetch. It is empty unless an earlier call
                // such as FetchDeviceId, GetDeviceNum or a certificate getter has filled it.
                string requestString = StringTable.StringTable.GetString2(1412988) + deviceId + StringTable.StringTable.GetString2(1413074) + strRaw + StringTable.StringTable.GetString2(1272004);
                // If PostForm returns null, Replace throws a NullReferenceException. The catch
                // below then logs it and returns an empty string.
                string response = PostForm(serviceUrl, requestString).Replace(StringTable.StringTable.GetString2(77326), "");

                if (! string.IsNullOrEmpty(response))
                {
                    return response;
                }
                return "";
            }
            catch (System.Exception e)
            {
                // The log entry also carries the raw input that was being signed.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413104) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace + StringTable.StringTable.GetString2(94638) + strRaw);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string strRaw, string strSigedData, string strCertSignCert, short HashMode, string strCertSignCert2, short CertCount, short signMode)
        {
            try
            {
                // The && short-circuits, so VerifyUserPin runs only while pinState still has its
                // initial value. A rejected PIN returns an empty string, which is neither of the
                // two status strings below.
                if (pinState == StringTable.StringTable.GetString2(69826) && ! VerifyUserPin())
                {
                    return "";
                }

                // Body order: signed data, then the raw data, then the signer certificate, each
                // joined by table separators.
                string requestString = StringTable.StringTable.GetString2(1413128) + strSigedData + StringTable.StringTable.GetString2(1413074) + strRaw + StringTable.StringTable.GetString2(1413232) + strCertSignCert + StringTable.StringTable.GetString2(1272004);
                string status = PostForm(serviceUrl, requestString);
                // The returned status is written at Error level on every call, whatever its value.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413268) + status);
                // Only an exact match gives the success string. Anything else, including a null
                // reply, falls through to the other string.
                if (status == StringTable.StringTable.GetString2(11324))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413286) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace + StringTable.StringTable.GetString2(94760) + strRaw + StringTable.StringTable.GetString2(94774) + strSigedData + StringTable.StringTable.GetString2(94796) + strCertSignCert);
                return StringTable.StringTable.GetString2(69826);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strRaw, string strSigedData, string strCertSignCert)
        {
            try
            {
                // Sends the same body as DataVerify but has no PIN gate and does not log the
                // status.
                string requestString = StringTable.StringTable.GetString2(1413128) + strSigedData + StringTable.StringTable.GetString2(1413074) + strRaw + StringTable.StringTable.GetString2(1413232) + strCertSignCert + StringTable.StringTable.GetString2(1272004);
                string status = PostForm(serviceUrl, requestString);
                if (status == StringTable.StringTable.GetString2(11324))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413310) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. If it fails, an empty string is
                // returned.
                if (encryptCert == "")
                {
                    FetchCertEncrypt();
                }

                return encryptCert;
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413340) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strKey, string strSecCertFilePath)
        {
            try
            {
                // The choice depends only on whether the path exists. If it does not, the cached
                // encryption certificate is used instead.
                if (System.IO.File.Exists(strSecCertFilePath))
                {
                    // 用专用证书去加密
                    ShowLog(StringTable.StringTable.GetString2(1413380));

                    // The file is read in full, and several table strings are removed from its
                    // text before it is sent as the certificate.
                    string mark = System.IO.File.ReadAllText(strSecCertFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    mark = mark.Replace(StringTable.StringTable.GetString2(80340), "");
                    mark = mark.Replace(StringTable.StringTable.GetString2(80346), "");
                    // The inner try gives failures of this branch their own log message before the
                    // outer handler is reached.
                    try
                    {
                        // 在UKEY下加密数据
                        string requestString = StringTable.StringTable.GetString2(1413400) + mark + StringTable.StringTable.GetString2(1413074) + strKey + StringTable.StringTable.GetString2(1272004);
                        string response = PostForm(serviceUrl, requestString);

                        if (! string.IsNullOrEmpty(response))
                        {
                            return response;
                        }
                        return "";
                    }
                    catch (System.Exception e)
                    {
                        WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413494) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                        return "";
                    }
                }
                else
                {
                    // 用加密证书去加密
                    ShowLog(StringTable.StringTable.GetString2(1413526));
                    // The encryption certificate is fetched only when it is not cached yet. The
                    // request is sent even if that fetch leaves it empty.
                    if (encryptCert == "")
                    {
                        FetchCertEncrypt();
                    }
                    string requestString = StringTable.StringTable.GetString2(1413400) + encryptCert + StringTable.StringTable.GetString2(1413074) + strKey + StringTable.StringTable.GetString2(1272004);
                    string response = PostForm(serviceUrl, requestString);
                    if (! string.IsNullOrEmpty(response))
                    {
                        return response;
                    }
                    return "";
                }
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413556) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strDecryptKey)
        {
            try
            {
                // Same short-circuit PIN gate as DataVerify.
                if (pinState == StringTable.StringTable.GetString2(69826) && ! VerifyUserPin())
                {
                    return "";
                }

                // Unlike the certificate fetches, the device id here is fetched only when it is
                // empty, so an id cached earlier is reused.
                if (deviceId == "")
                {
                    deviceId = FetchDeviceId();
                }

                string requestString = StringTable.StringTable.GetString2(1413588) + deviceId + StringTable.StringTable.GetString2(1413074) + strDecryptKey + StringTable.StringTable.GetString2(1272004);
                string response = PostForm(serviceUrl, requestString);

                if (! string.IsNullOrEmpty(response))
                {
                    return response;
                }
                return "";
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1413680) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder result = new System.Text.StringBuilder();

            string file = "";
            if (HttpContext.Current != null)
            {
                // The path joins ApplicationPath, a table string, the current millisecond (0–999)
                // and another table string. For example, "/app" and millisecond 437 put "437"
                // between the two strings. Outside a web request, file stays empty.
                file = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }

            result.AppendLine(StringTable.StringTable.GetString2(1413708));
            result.AppendLine(StringTable.StringTable.GetString2(1413916));
            result.AppendLine(StringTable.StringTable.GetString2(1414352));
            result.AppendLine(StringTable.StringTable.GetString2(1414554));
            result.AppendLine(StringTable.StringTable.GetString2(1415194));
            result.AppendLine(StringTable.StringTable.GetString2(1415778));
            result.AppendLine(StringTable.StringTable.GetString2(1416162));
            result.AppendLine(StringTable.StringTable.GetString2(1416554));
            result.AppendLine(StringTable.StringTable.GetString2(1417084));
            result.AppendLine(StringTable.StringTable.GetString2(1417750));
            result.AppendLine(StringTable.StringTable.GetString2(1418112));
            result.AppendLine(StringTable.StringTable.GetString2(1418472));
            result.AppendLine(StringTable.StringTable.GetString2(1419016));
            result.AppendLine(StringTable.StringTable.GetString2(1419556));
            result.AppendLine(StringTable.StringTable.GetString2(1420082));
            result.AppendLine(StringTable.StringTable.GetString2(1420208));
            result.AppendLine(StringTable.StringTable.GetString2(1420736));
            result.AppendLine(StringTable.StringTable.GetString2(1421190));
            result.AppendLine(StringTable.StringTable.GetString2(1421672));
            result.AppendLine(StringTable.StringTable.GetString2(1422162));
            // This is the only appended line with runtime content: the file path built above.
            result.AppendLine(StringTable.StringTable.GetString2(1422540) + file + StringTable.StringTable.GetString2(1422752));
            result.AppendLine(StringTable.StringTable.GetString2(1423406));
            result.AppendLine(StringTable.StringTable.GetString2(1423864));
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder htmlObject = new StringBuilder();

            // Two fixed lines; the result does not depend on any state.
            htmlObject.AppendLine(StringTable.StringTable.GetString2(265148));
            htmlObject.AppendLine(StringTable.StringTable.GetString2(369008));

            return htmlObject;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder result = new StringBuilder();

            // HttpContext.Current is used without a null check, so this method needs to run inside
            // an HTTP request.
            string url = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            result.AppendLine(StringTable.StringTable.GetString2(188918) + url + StringTable.StringTable.GetString2(1424206));

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty name is returned.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed table string that does not depend on any state.
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                string ukeyID = "";
                // Refreshes the device id, which takes three round trips.
                string certSN = FetchDeviceId();
                if (certSN.Contains(StringTable.StringTable.GetString2(188912)))
                {
                    // Keeps the text after the first marker. For example, for a 10-character id
                    // with the marker at index 4, it returns Substring(5, 5). Without the marker,
                    // the result is an empty string.
                    ukeyID = certSN.Substring(certSN.IndexOf(StringTable.StringTable.GetString2(188912)) + 1, certSN.Length - certSN.IndexOf(StringTable.StringTable.GetString2(188912)) - 1);
                }

                return ukeyID;
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1424280) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Checks the PIN passed in, not the cached userPin, and it leaves pinState
                // unchanged.
                string certSN = FetchDeviceId();
                string requestString = StringTable.StringTable.GetString2(1424318) + certSN + StringTable.StringTable.GetString2(1424398) + strPwd + StringTable.StringTable.GetString2(1272004);
                // An exact match returns 1. A null reply from PostCheck or any other value returns
                // 0.
                if (PostCheck(serviceUrl, requestString) == StringTable.StringTable.GetString2(11324))
                {
                    return 1;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1424428) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1411844) + e.StackTrace);
                // 2 means the check could not be completed, for example when FetchDeviceId throws.
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool VerifyUserPin()
        {
            // The dialog is shown only when no PIN is cached. ShowDialog is modal, so the calling
            // thread blocks until the user closes it.
            if (userPin == "")
            {
                PinDialogs.PinDialog pInput = new PinDialogs.PinDialog();//实例化登录口令登录框
                pInput.ShowDialog();
                userPin = pInput.GetPassword();
            }
            // The device id is re-fetched for every verification, even when one is already cached.
            string certSN = FetchDeviceId();
            string requestString = StringTable.StringTable.GetString2(1424318) + certSN + StringTable.StringTable.GetString2(1424398) + userPin + StringTable.StringTable.GetString2(1272004);
            if (PostCheck(serviceUrl, requestString) != StringTable.StringTable.GetString2(11324))
            {
                // After the message box, the PIN is cleared so the next call prompts again instead
                // of resending the rejected value.
                MessageBox.Show(StringTable.StringTable.GetString2(1424460));
                userPin = "";
                return false;
            }

            // Switches pinState away from its initial value, which stops DataVerify and
            // GetDecryptSK from prompting again.
            pinState = StringTable.StringTable.GetString2(11324);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Boolean NeedRootCheck()
        {
            // This adapter asks for no root check.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed value.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Returns the success string without contacting the service.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (System.Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed entries is built on each call, so callers may
            // change it without affecting later calls.
            Dictionary<string, string> sInfo = new Dictionary<string, string>();
            sInfo[StringTable.StringTable.GetString2(122908)] = StringTable.StringTable.GetString2(122920);
            sInfo[StringTable.StringTable.GetString2(122932)] = StringTable.StringTable.GetString2(1424478);
            sInfo[StringTable.StringTable.GetString2(125756)] = StringTable.StringTable.GetString2(1427138);
            return sInfo;
        }
    }
}
