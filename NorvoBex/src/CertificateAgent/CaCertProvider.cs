/*
 * Wraps a late-bound COM component for certificate operations and adds a small web lookup for the
 * unit name. CAInit creates the component into m_oCert. Each query method then repeats the same
 * setup on it: two calls that pass m_strLicense, then a call with three empty strings. After that
 * comes one member call whose result is returned as text. The unit-name path is different: it
 * reads the device number from the component, sends an HTTP GET carrying an HMAC-signed expiry
 * token, and reads a nested JSON field from the reply. Most failures are logged and turned into an
 * empty string, 0 or 2, but the two device-number methods log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;

using static NorvoBex.CABase;

namespace CertificateAgent
{
    /// <summary>
    /// Every component method below works on m_oCert, which only CAInit sets. If one runs first,
    /// InvokeMember on null throws, and that method's catch block turns the error into its failure
    /// value.
    /// </summary>
    internal class CaCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Fixed code with no logic behind it; it is separate from the value GetCerType returns.
        /// </summary>
        public override int CAType()
        {
            return 403;
        }

        public override string GetIssuer()
        {
            // The application-settings key comes from the string table; the issuer is whatever
            // that setting holds.
            string issuer = ConfigurationManager.AppSettings[ResourceHost.StringTable.GetString(2656178)];
            // AppSettings gives null for a missing key. Both null and an empty value become an
            // empty string, so callers never receive null.
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "";
            }
            return issuer;
        }

        /// <summary>
        /// The offline flag is never read; the result depends only on whether the component can be
        /// created.
        /// </summary>
        public override int CAInit(int offline)
        {
            try
            {
                // The class ID text comes from the string table. A malformed value makes the Guid
                // constructor throw FormatException, and an unregistered class makes
                // CreateInstance throw; both end in the catch below.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.GetString(3341472)));
                // Keeps the instance that every other component method reaches through reflection.
                this.m_oCert = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception ex)
            {
                // On failure the message and stack trace are logged and 0 is returned; m_oCert
                // keeps whatever value it had before.
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341548) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Returns the field's own array, not a copy, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.m_strProgID;
        }

        /// <summary>
        /// Releases nothing; the component instance stays referenced by m_oCert after this call.
        /// </summary>
        public override void CAClose()
        {
        }

        /// <summary>
        /// Builds a token that carries its own expiry and an HMAC-SHA1 signature over that expiry.
        /// The result does not depend on any instance state, and the only time input is the current
        /// UTC clock.
        /// </summary>
        public static string CreateAuthToken(string host, string key)
        {
            // The expiry is five minutes ahead, counted in milliseconds since the Unix epoch; the
            // cast to long drops the fractional part.
            long expiryMillis = (long)(DateTime.UtcNow.AddMinutes(5.0) - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
            // Decimal digits pass through URL escaping unchanged. So a 13-digit count becomes 13
            // ASCII bytes, which Base64 turns into 20 characters ending in one padding character.
            string encodedExpiry = Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.EscapeDataString(expiryMillis.ToString(CultureInfo.InvariantCulture))));
            // The HMAC key is the UTF-8 bytes of key, and the using block disposes the HMAC object
            // once the signature is made.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                // What gets signed is the Base64 expiry text, not the raw number. The 20-byte
                // SHA-1 MAC encodes to 28 Base64 characters, and then three table-driven
                // replacements run; the last one deletes its match.
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(encodedExpiry))).Replace(ResourceHost.StringTable.GetString(1435672), ResourceHost.StringTable.GetString(69476)).Replace(ResourceHost.StringTable.GetString(265632), ResourceHost.StringTable.GetString(69482)).Replace(ResourceHost.StringTable.GetString(1420504), "");
                // The layout is host, separator, signature, separator, encoded expiry, with the
                // same table separator used in both places.
                return host + ResourceHost.StringTable.GetString(87024) + signature + ResourceHost.StringTable.GetString(87024) + encodedExpiry;
            }
        }

        /// <summary>
        /// Makes one request and returns the whole body as text. Exceptions from creating the
        /// request, or from GetResponse (which throws for non-success HTTP statuses), pass straight
        /// to the caller.
        /// </summary>
        public static string HttpGetText(string host)
        {
            HttpWebRequest request = WebRequest.Create(host) as HttpWebRequest;
            // The method name and the header name both come from the string table. The header
            // value is a fresh token built from a fixed table host and key, so each call gets a
            // new five-minute expiry.
            request.Method = ResourceHost.StringTable.GetString(1585678);
            ((NameValueCollection)request.Headers)[ResourceHost.StringTable.GetString(1314732)] = CreateAuthToken(ResourceHost.StringTable.GetString(3341612), ResourceHost.StringTable.GetString(3341642));
            string responseText = "";
            // Disposing the response closes its stream, so the body has to be read completely
            // inside this block.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // With no encoding given, StreamReader decodes as UTF-8 unless a byte-order mark
                // indicates another encoding.
                responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            return responseText;
        }

        /// <summary>
        /// The steps run in order: device number from the component, appended to a base URL from
        /// the string table, then fetched with HttpGetText. Any failure along the way, including
        /// GetDeviceNum rethrowing, gives an empty string, and nothing is logged here.
        /// </summary>
        public string GetMyCertUniqueIdentifier()
        {
            string responseText;
            try
            {
                string deviceNum = GetDeviceNum();
                // The device number is placed directly after the base URL text.
                string requestUrl = ResourceHost.StringTable.GetString(3341656) + deviceNum;
                CreateAuthToken(ResourceHost.StringTable.GetString(3341612), ResourceHost.StringTable.GetString(3341642));
                responseText = HttpGetText(requestUrl);
            }
            catch (Exception)
            {
                responseText = "";
            }
            return responseText;
        }

        /// <summary>
        /// None of the three parameters is used. The method only runs the two licence calls, so a
        /// bad licence or a missing component shows up as 0.
        /// </summary>
        public override int CertInit(int offline, string sn, string strTimeMark)
        {
            try
            {
                // Both calls pass the same m_strLicense to two different members. Every component
                // method below opens with this same pair, so a new query method has to repeat it.
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341822) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Shared query sequence: the licence pair, a member called with three empty strings, then
        /// a query member given a table key that picks the field.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                // The query-style getters use this member for the three-empty-string step.
                // GetCertEncrypt, GetEncryptSK and GetDecryptSK use a different member at this
                // step.
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                // If the component returns null, ToString throws NullReferenceException, and the
                // catch turns that into an empty string.
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(87488)
                }).ToString();
            }
            catch (Exception ex)
            {
                // Each method logs under its own table prefix, followed by a shared stack-trace
                // label.
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341856) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Parses the web reply as JSON and reads a string two levels deep. An empty reply makes
        /// Parse throw, which is logged and gives an empty string. A missing outer key makes the
        /// second indexer run on null and throw, with the same result. A missing inner key instead
        /// casts to null, and null is returned.
        /// </summary>
        public override string GetCertUnitName()
        {
            string unitName;
            try
            {
                unitName = (string)Newtonsoft.Json.Linq.JObject.Parse(GetMyCertUniqueIdentifier())[ResourceHost.StringTable.GetString(1242290)][ResourceHost.StringTable.GetString(3341894)];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341920) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                unitName = "";
            }
            return unitName;
        }

        /// <summary>
        /// Same request, JSON path, fallbacks and log prefix as GetCertUnitName. Because it is not
        /// an override, only code holding a CaCertProvider reference can reach it.
        /// </summary>
        public string GetUnitNameFromInfo()
        {
            string unitName;
            try
            {
                unitName = (string)Newtonsoft.Json.Linq.JObject.Parse(GetMyCertUniqueIdentifier())[ResourceHost.StringTable.GetString(1242290)][ResourceHost.StringTable.GetString(3341894)];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341920) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                unitName = "";
            }
            return unitName;
        }

        /// <summary>
        /// Same sequence as GetCertSN; only the table key handed to the query member is different.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(495184)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3341960) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// dnFlag is never read. The field is chosen by a fixed table key, so every flag value
        /// gives the same result.
        /// </summary>
        public override string GetCertDN(string dnFlag)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(266360)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342002) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Same sequence with its own key. GetCertEncrypt also passes this key to its own query
        /// member.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(266416)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342044) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// hashAlgId is not passed on. The component receives the data, a fixed table value and
        /// false, and its reply is returned as text.
        /// </summary>
        public override string SignData(string data, short hashAlgId)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266480), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    data,
                    ResourceHost.StringTable.GetString(266508),
                    false
                }).ToString();
            }
            catch (Exception ex)
            {
                // On failure the input data is added to the log entry after a table label, so
                // large inputs make large log lines.
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342084) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace + ResourceHost.StringTable.GetString(266544) + data);
            }
            return "";
        }

        /// <summary>
        /// Only signdata and cert reach the component, with a fixed table value between them. data,
        /// hashAlgID, strTimeMark, v3 and bits appear only in the failure log.
        /// </summary>
        public override string DataVerify(string cert, string data, string signdata, short hashAlgID, string strTimeMark, short v3, short bits)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(341456), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    signdata,
                    ResourceHost.StringTable.GetString(341734),
                    cert
                }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry records cert, data and signdata, each after its own table label.
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342112) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace + ResourceHost.StringTable.GetString(266666) + cert + ResourceHost.StringTable.GetString(266680) + data + ResourceHost.StringTable.GetString(266702) + signdata);
            }
            return "";
        }

        /// <summary>
        /// Returns a fixed table string for any input, without touching the component. It is the
        /// same string CheckCert returns from its catch block.
        /// </summary>
        public override string DataVerifyOnServer(string cert, string text, string signdata)
        {
            return ResourceHost.StringTable.GetString(70514);
        }

        /// <summary>
        /// Encryption-side query: after the licence pair it calls the alternate three-empty-string
        /// member, then a different query member with the key GetCertConext uses.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266096), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266756), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(266416)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342140) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// The file does not change which component calls run. Both branches call the same members
        /// with cert; they differ only in the status message shown and the error prefix logged. A
        /// failure in either branch gives an empty string.
        /// </summary>
        public override string GetEncryptSK(string cert, string fileName)
        {
            string encryptedKey;
            if (File.Exists(fileName))
            {
                try
                {
                    base.ShowLog(ResourceHost.StringTable.GetString(3342184));
                    File.ReadAllText(fileName).Replace(ResourceHost.StringTable.GetString(88944), "").Replace(ResourceHost.StringTable.GetString(89002), "").Replace(ResourceHost.StringTable.GetString(81380), "")
                        .Replace(ResourceHost.StringTable.GetString(85696), "")
                        .Replace(ResourceHost.StringTable.GetString(85702), "");
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        this.m_strLicense
                    });
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        this.m_strLicense
                    });
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266096), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        "",
                        "",
                        ""
                    });
                    // The component's reply for cert is turned into text with ToString; a null
                    // reply throws and lands in the catch.
                    encryptedKey = this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3342218), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        cert
                    }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342248) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                    encryptedKey = "";
                }
            }
            else
            {
                try
                {
                    base.ShowLog(ResourceHost.StringTable.GetString(3342284));
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        this.m_strLicense
                    });
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        this.m_strLicense
                    });
                    this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266096), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        "",
                        "",
                        ""
                    });
                    // Same call as the other branch; the empty-string fallback below carries this
                    // branch's own log prefix.
                    encryptedKey = this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3342218), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                    {
                        cert
                    }).ToString();
                }
                catch (Exception ex2)
                {
                    WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342318) + ex2.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex2.StackTrace);
                    encryptedKey = "";
                }
            }
            return encryptedKey;
        }

        /// <summary>
        /// Uses the same setup as the encryption methods, including the alternate third member,
        /// then passes securityStr to the decrypting member. Failures give an empty string.
        /// </summary>
        public override string GetDecryptSK(string securityStr)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266096), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3342354), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    securityStr
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3342384) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Builds the client script by appending twenty table strings in a fixed order, each
        /// followed by a newline. Reordering these calls reorders the emitted script.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(ResourceHost.StringTable.GetString(3342416));
            script.AppendLine(ResourceHost.StringTable.GetString(3342788));
            script.AppendLine(ResourceHost.StringTable.GetString(3343012));
            script.AppendLine(ResourceHost.StringTable.GetString(3344076));
            script.AppendLine(ResourceHost.StringTable.GetString(3344638));
            script.AppendLine(ResourceHost.StringTable.GetString(3344956));
            script.AppendLine(ResourceHost.StringTable.GetString(3345258));
            script.AppendLine(ResourceHost.StringTable.GetString(3345580));
            script.AppendLine(ResourceHost.StringTable.GetString(3345912));
            script.AppendLine(ResourceHost.StringTable.GetString(3346212));
            script.AppendLine(ResourceHost.StringTable.GetString(3346520));
            script.AppendLine(ResourceHost.StringTable.GetString(3346798));
            script.AppendLine(ResourceHost.StringTable.GetString(3348214));
            script.AppendLine(ResourceHost.StringTable.GetString(3348480));
            script.AppendLine(ResourceHost.StringTable.GetString(3349314));
            script.AppendLine(ResourceHost.StringTable.GetString(3350150));
            script.AppendLine(ResourceHost.StringTable.GetString(3350712));
            script.AppendLine(ResourceHost.StringTable.GetString(490190));
            script.AppendLine(ResourceHost.StringTable.GetString(3351318));
            script.AppendLine(ResourceHost.StringTable.GetString(3352018));
            return script;
        }

        /// <summary>
        /// A new builder holding one table string and a trailing newline is made on each call.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(ResourceHost.StringTable.GetString(3352536));
            return script;
        }

        /// <summary>
        /// This variant has no script, so an empty builder is returned rather than null.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table string and does not touch the component.
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceHost.StringTable.GetString(70508);
        }

        /// <summary>
        /// Unlike the other getters, a failure here is logged and then rethrown, so callers must
        /// catch it. GetMyCertUniqueIdentifier does, and turns it into an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            string deviceNum;
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                // Same query member as GetCertSN, with the device-number key from the string
                // table.
                deviceNum = this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(3352776)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3352792) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                throw ex;
            }
            return deviceNum;
        }

        /// <summary>
        /// lic is never read; the component receives m_strLicense. So the result matches
        /// GetDeviceNum, and failures are rethrown the same way.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                return this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266176), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    ResourceHost.StringTable.GetString(3352776)
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3352792) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                throw ex;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Three-valued result: 1 when the component's reply equals either of two table strings, 0
        /// for any other reply, and 2 when any step throws.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            try
            {
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3341802), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(1997704), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    this.m_strLicense
                });
                this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(266042), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    "",
                    "",
                    ""
                });
                // The pin is the only caller input passed to the component in this method.
                string reply = this.m_oCert.GetType().InvokeMember(ResourceHost.StringTable.GetString(3352834), BindingFlags.InvokeMethod, null, this.m_oCert, new object[]
                {
                    pin
                }).ToString();
                // String equality here is ordinal and case-sensitive, so a reply that differs only
                // in case counts as rejected.
                bool pinAccepted = reply == ResourceHost.StringTable.GetString(752) || reply == ResourceHost.StringTable.GetString(495766);
                int pinResult;
                if (pinAccepted)
                {
                    pinResult = 1;
                }
                else
                {
                    pinResult = 0;
                }
                return pinResult;
            }
            catch (Exception ex)
            {
                // The failure goes both to the visible log and to the error log. It uses a
                // different stack-trace label from the other methods.
                this.ShowLog(ResourceHost.StringTable.GetString(3352860) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(1800862) + ex.StackTrace);
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3352860) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(1800862) + ex.StackTrace);
            }
            // Reached only through the catch, because the try block returns on every path.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// The try block holds only a table lookup, so the fallback runs only if that lookup
        /// throws. The fallback equals DataVerifyOnServer's constant.
        /// </summary>
        public override string CheckCert()
        {
            string result;
            try
            {
                result = ResourceHost.StringTable.GetString(11968);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceHost.StringTable.GetString(3352878) + ex.Message + Environment.NewLine + ResourceHost.StringTable.GetString(3341582) + ex.StackTrace);
                result = ResourceHost.StringTable.GetString(70514);
            }
            return result;
        }

        /// <summary>
        /// A new dictionary with three fixed table pairs is built on each call. If two keys came
        /// back equal, the collection initializer's Add would throw ArgumentException.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    ResourceHost.StringTable.GetString(294802),
                    ResourceHost.StringTable.GetString(294814)
                },
                {
                    ResourceHost.StringTable.GetString(294826),
                    ResourceHost.StringTable.GetString(979074)
                },
                {
                    ResourceHost.StringTable.GetString(297650),
                    ResourceHost.StringTable.GetString(982054)
                }
            };
        }

        /// <summary>
        /// The fields are set by their initializers; the component is not created until CAInit
        /// runs.
        /// </summary>
        public CaCertProvider()
        {
        }

        /// <summary>
        /// Late-bound component object. It is null until CAInit succeeds and is never cleared,
        /// since CAClose does nothing.
        /// </summary>
        private object m_oCert = null;

        /// <summary>
        /// Licence text read from the string table when the instance is constructed. It is passed
        /// to the two opening calls of every component method.
        /// </summary>
        private string m_strLicense = ResourceHost.StringTable.GetString(3352914);

        /// <summary>
        /// Two empty entries, returned as they are by GetProgID.
        /// </summary>
        private string[] m_strProgID = new string[]
        {
            "",
            ""
        };
    }
}
