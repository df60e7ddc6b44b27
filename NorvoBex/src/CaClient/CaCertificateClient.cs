/*
 * Wraps a COM component, created from a fixed CLSID and driven entirely through late-bound
 * reflection calls, to serve the certificate, signing, verification and key operations declared by
 * NorvoBex.CommonCA. CAInit stores one instance in caComObject, and the certificate, signing and
 * key methods call members on it, so they need CAInit first; without it they catch the resulting
 * exception, log it and return an empty or fixed result. DataVerifyOnServer creates the instance
 * itself when needed and clears it afterwards. GetSealInfo and GetDeviceNum each make their own
 * short-lived instance. The remaining members return fixed values or build text blocks from
 * decoded entries and configuration.
 */
namespace CaClient {
    using System;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Configuration;
    using System.Web;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Apart from the base class, the only state is the ProgID list fixed at construction and the
    /// COM instance set by CAInit, so every call on one object goes through the same caComObject.
    /// </summary>
    internal class CaCertificateClient : NorvoBex.CommonCA {

        /// <summary>
        /// The constructor sets two ProgIDs here, and GetProgID hands out this same array rather
        /// than a copy, so a caller's changes show up in later calls.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Late-bound COM instance shared by the certificate, signing and key methods. CAInit sets
        /// it, and so does DataVerifyOnServer when it is null. CAClose clears it unless configured
        /// otherwise, and DataVerifyOnServer clears it after its call.
        /// </summary>
        private object caComObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 6;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            return this.progIds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int dwLicense) {
            try {

                // new Guid throws FormatException if the decoded string is not a GUID, and
                // CreateInstance throws if no component is registered under that CLSID; both cases
                // land in the catch below.
                Type ob = Type.GetTypeFromCLSID(new Guid(StringTable.StringDecoder.Decode(1048254)));

                //生成组件对象
                this.caComObject = Activator.CreateInstance(ob);
                // 1 means success and 0 failure, the same convention CertInit follows.
                return 1;
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048330) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {
            // An app setting decides whether the COM instance survives CAClose: when it equals the
            // decoded constant, the method returns early and the instance stays usable without a
            // new CAInit.
            string str = ConfigurationManager.AppSettings[StringTable.StringDecoder.Decode(1048382)];
            if (!string.IsNullOrEmpty(str) && str == StringTable.StringDecoder.Decode(11324)) {
                return;
            }
            // Only the reference is dropped; no explicit COM release call is made here.
            this.caComObject = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int ulType, string pwd, string sOption) {
            try {
                // All three arguments are ignored and the result is 1 on every call.
                return 1;
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048440) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
                // Calls a COM method with argument 0 to get a certificate object. GetCertUnitName
                // and GetCertConext repeat the same call, so each getter fetches the certificate
                // afresh instead of caching it.
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048468), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                //返回字符串使用GetProperty成员调用
                object oCert = oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(83302), BindingFlags.GetProperty, null, oCertCol, null);
                // The property value is turned into text and every occurrence of a decoded
                // substring is removed; a null value makes ToString throw, and the method then
                // returns an empty string.
                return oCert.ToString().Replace(StringTable.StringDecoder.Decode(82242), "");
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048518) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048468), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                object oCert = oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(511260), BindingFlags.GetProperty, null, oCertCol, null);
                string s = oCert.ToString();
                // The marker test runs on the upper-cased text, so any case of the input matches,
                // provided the decoded marker is itself upper case.
                if (s.ToUpper().Contains(StringTable.StringDecoder.Decode(80400))) {
                    // Keeps only the text between the first and second '@', so "a@b@c" yields "b".
                    // With no '@' at all, index 1 is out of range and the catch returns an empty
                    // string.
                    s = s.Split('@')[1];
                }
                return s;
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048550) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID() {
            try {
                // Uses a different COM method from GetCertSN's, again with argument 0;
                // GetCertValidDate and GetCertEncrypt start from this same object.
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048584), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                // The same member is called with 10 here and with 0 in GetCertConext and
                // GetCertEncrypt; the argument selects which value comes back, and it is returned
                // as text unchanged.
                return oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048630), BindingFlags.InvokeMethod, null, oCertCol, new object[] { 10 }).ToString();
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048652) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048584), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                object oBeginTime = oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048688), BindingFlags.GetProperty, null, oCertCol, null);
                // Turns the Chinese date and time unit characters into separators:
                // "2020年01月02日03时04分05秒" becomes "2020-01-02 03:04:05 ", with a trailing space
                // left by the second marker.
                return oBeginTime.ToString().Replace('年', '-').Replace('月', '-').Replace('日', ' ').Replace('时', ':').Replace('分', ':').Replace('秒', ' ');
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048724) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string sTempCert) {
            try {
                // Ignores sTempCert and returns the same decoded string on every call, without
                // touching the COM instance.
                return StringTable.StringDecoder.Decode(1048760);
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048876) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048468), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                // Same first call as GetCertSN, then the member GetCertSKID uses, here with
                // argument 0. GetSealInfo embeds this value in each seal entry.
                return oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048630), BindingFlags.InvokeMethod, null, oCertCol, new object[] { 0 }).ToString();
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048912) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string sPlainText, short iFlag) {
            try {
                // The plain text goes to a decoded COM method with two zero arguments, and iFlag
                // is not passed on. On failure the log line below includes the plain text itself.
                return this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(305416), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { sPlainText, 0, 0 }).ToString();
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048950) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace + StringTable.StringDecoder.Decode(294740) + sPlainText);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string sSignValue, string sPlainText, string sSignCert, short iAlgorithmId, string pIDAddr, short iSignParam, short iEncoding) {
            try {
                // A non-empty COM result yields the decoded constant 11324 and an empty one yields
                // 69870. A null result makes ToString throw and the catch also returns 69870. Only
                // the first three parameters reach the COM call; the other four are ignored.
                if (this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048972), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { sSignValue, sPlainText, sSignCert }).ToString() != "") {
                    return StringTable.StringDecoder.Decode(11324);
                } else {
                    return StringTable.StringDecoder.Decode(69870);
                }
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1048996) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace + StringTable.StringDecoder.Decode(294862) + sSignValue + StringTable.StringDecoder.Decode(294876) + sPlainText + StringTable.StringDecoder.Decode(294898) + sSignCert);
                return StringTable.StringDecoder.Decode(69870);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string psSignvalue, string psPlainText, string psSignCert) {
            // Creates the instance on demand, so this method works without a prior CAInit. The
            // creation sits outside the try, so a failure here reaches the caller and is not
            // logged.
            if (this.caComObject == null) {
                Type ob = Type.GetTypeFromCLSID(new Guid(StringTable.StringDecoder.Decode(1048254)));
                this.caComObject = Activator.CreateInstance(ob);
            }
            try {
                object retResult = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048972), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { psSignvalue, psPlainText, psSignCert });
                // The mapping is the reverse of DataVerify: non-empty text returns 69870, while a
                // null or empty result returns 11324, as does an exception.
                if (retResult != null && retResult.ToString() != "") {
                    return StringTable.StringDecoder.Decode(69870);
                } else {
                    return StringTable.StringDecoder.Decode(11324);
                }
            } catch (Exception e) {
                // Logs through WriteLog at error level, where the client-side methods use ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.Decode(1049018) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return StringTable.StringDecoder.Decode(11324);
            } finally {
                // Runs after the COM call whatever its outcome, so the shared instance is gone
                // even if CAInit had set it. Methods relying on it then fall into their catch
                // blocks until CAInit runs again.
                this.caComObject = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                // Same calls as GetCertSKID, but with 0 in the second one, so it returns the kind
                // of value GetCertConext gives, read from the object the other COM method returns.
                object oCertCol = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048584), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { 0 });
                return oCertCol.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048630), BindingFlags.InvokeMethod, null, oCertCol, new object[] { 0 }).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringDecoder.Decode(1049046) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                // On failure this returns the decoded constant 11324, where the other getters
                // return an empty string.
                return StringTable.StringDecoder.Decode(11324);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sSignCert, string sFilePath) {
            string sAdm, sEncryptSK;
            // When a file exists at sFilePath, its text with four decoded substrings stripped
            // becomes the third COM argument; otherwise an empty string is passed. Reading the
            // file happens outside the try, so an I/O error reaches the caller.
            if (File.Exists(sFilePath)) {
                ShowLog(StringTable.StringDecoder.Decode(1049084));
                sAdm = File.ReadAllText(sFilePath).Replace(StringTable.StringDecoder.Decode(84332), "").Replace(StringTable.StringDecoder.Decode(84390), "");
                sAdm = sAdm.Replace(StringTable.StringDecoder.Decode(81686), "");
                sAdm = sAdm.Replace(StringTable.StringDecoder.Decode(81692), "");
                try {
                    // The second argument is fixed at 0 in both branches.
                    sEncryptSK = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1049112), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { sSignCert, 0, sAdm }).ToString();
                } catch (Exception e) {
                    // This branch logs e.ToString(), which already includes the exception type,
                    // message and stack trace.
                    ShowLog(StringTable.StringDecoder.Decode(1049138) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.ToString());
                    sEncryptSK = "";
                }
            } else {
                ShowLog(StringTable.StringDecoder.Decode(1049168));
                try {
                    sEncryptSK = this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1049112), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { sSignCert, 0, "" }).ToString();
                } catch (Exception e) {
                    ShowLog(StringTable.StringDecoder.Decode(1049196) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                    sEncryptSK = "";
                }
            }
            // Either failure gives an empty string, the same as a COM call that returns empty
            // text.
            return sEncryptSK;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sEncryptSK) {
            try {
                // Passes the encrypted key and 0 to a decoded COM method on the shared instance;
                // GetEncryptSK's file input plays no part here.
                return this.caComObject.GetType().InvokeMember(StringTable.StringDecoder.Decode(1049226), BindingFlags.InvokeMethod, null, this.caComObject, new object[] { sEncryptSK, 0 }).ToString();
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1049252) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSealInfo(string sCert) {
            // Makes a separate COM instance and calls the certificate-fetching member on it with
            // 0, discarding the result. The seal fields below still read the certificate through
            // GetCertConext and GetCertUnitName on the shared instance.
            object OCAAPI = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringDecoder.Decode(1048254))));
            OCAAPI.GetType().InvokeMember(StringTable.StringDecoder.Decode(1048468), BindingFlags.InvokeMethod, null, OCAAPI, new object[] { 0 });

            // Nothing in this method catches exceptions, so network, HTTP status, JSON and cast
            // errors all reach the caller.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(StringTable.StringDecoder.Decode(1049278));
            request.Method = StringTable.StringDecoder.Decode(83782);
            // Timeout is in milliseconds, so the request gives up after 10 seconds.
            request.Timeout = 10000;
            // A fresh GUID string with a decoded substring removed goes into the request body, so
            // each request carries a different value.
            string signedStr = System.Guid.NewGuid().ToString().Replace(StringTable.StringDecoder.Decode(68832), "");
            string param = StringTable.StringDecoder.Decode(1049326) + signedStr + StringTable.StringDecoder.Decode(1049370);
            // ContentLength must equal the bytes written. StreamWriter over a stream defaults to
            // UTF-8 without a byte-order mark, which matches the UTF8.GetBytes count.
            request.ContentLength = Encoding.UTF8.GetBytes(param).Length;
            using (StreamWriter writer = new StreamWriter(request.GetRequestStream())) {
                writer.Write(param);
                writer.Flush();
            }

            string result;
            using (var respone = (HttpWebResponse)request.GetResponse()) {
                var responeEncoding = respone.ContentEncoding;
                // When the response names no content encoding, a decoded encoding name is used;
                // Encoding.GetEncoding throws on a name it does not know.
                if (responeEncoding == null || responeEncoding.Length < 1) {
                    responeEncoding = StringTable.StringDecoder.Decode(1049586);
                }
                using (StreamReader reader = new StreamReader(respone.GetResponseStream(), Encoding.GetEncoding(responeEncoding))) { result = reader.ReadToEnd(); }
            }
            if (string.IsNullOrEmpty(result)) {
                return "";
            }
            // The response holds a JSON string under one key, and that string is parsed as JSON
            // again below. A missing key gives null, and ToString then throws.
            string zs = JObject.Parse(result)[StringTable.StringDecoder.Decode(1049600)].ToString();
            if (string.IsNullOrEmpty(zs)) {
                return "";
            }
            // The seal list is read as text and reparsed into an array; each element must be a
            // JSON object, or the foreach cast throws.
            JArray seals = JArray.Parse(JObject.Parse(zs)[StringTable.StringDecoder.Decode(1049642)].ToString());
            JArray returnarray = new JArray();
            int iCount = 0;
            foreach (JObject item in seals) {
                JObject o = new JObject();
                // iCount numbers the entries from 1 in array order.
                iCount++;
                o.Add(StringTable.StringDecoder.Decode(1049664), iCount.ToString());
                o.Add(StringTable.StringDecoder.Decode(1049678), item[StringTable.StringDecoder.Decode(1049698)].ToString());
                o.Add(StringTable.StringDecoder.Decode(1049718), item[StringTable.StringDecoder.Decode(1049736)].ToString());
                o.Add(StringTable.StringDecoder.Decode(1049754), "");
                o.Add(StringTable.StringDecoder.Decode(1049774), "");
                o.Add(StringTable.StringDecoder.Decode(1049794), "");
                o.Add(StringTable.StringDecoder.Decode(1049814), "");
                // GetCertConext and GetCertUnitName run once per seal, each making two COM calls,
                // so N seals cost 4N calls on the shared instance.
                o.Add(StringTable.StringDecoder.Decode(1049840), GetCertConext());
                o.Add(StringTable.StringDecoder.Decode(1049860), "");
                o.Add(StringTable.StringDecoder.Decode(1049886), item[StringTable.StringDecoder.Decode(1049906)].ToString());
                o.Add(StringTable.StringDecoder.Decode(1049936), GetCertUnitName());
                // Treats the value as millimetres and converts it to pixels at 96 per inch: 40
                // gives 40 × 96 / 25.4 ≈ 151.18, which Convert.ToInt32 rounds to 151. Both size
                // fields are read and written under the same key.
                o.Add(StringTable.StringDecoder.Decode(1049956), Convert.ToInt32(Convert.ToInt32(item[StringTable.StringDecoder.Decode(1049956)]) * 96 / 25.4).ToString());
                o.Add(StringTable.StringDecoder.Decode(1049976), Convert.ToInt32(Convert.ToInt32(item[StringTable.StringDecoder.Decode(1049976)]) * 96 / 25.4).ToString());
                returnarray.Add(o);
            }
            // JArray.ToString produces indented JSON, and an empty seal list gives "[]".
            return returnarray.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            // An app setting picks one of two forms for a single line. When it is missing or
            // empty, a fixed line is used; otherwise the line is built around the setting's value.
            string clientServerPath = ConfigurationManager.AppSettings[StringTable.StringDecoder.Decode(1049996)];
            StringBuilder sb = new StringBuilder();
            // The surrounding lines are fixed decoded entries, appended in this order, each ending
            // with a line break.
            sb.AppendLine(StringTable.StringDecoder.Decode(399030)); sb.AppendLine(StringTable.StringDecoder.Decode(1050016)); sb.AppendLine(StringTable.StringDecoder.Decode(1050498)); sb.AppendLine(StringTable.StringDecoder.Decode(1051008)); sb.AppendLine(StringTable.StringDecoder.Decode(1051424)); sb.AppendLine(StringTable.StringDecoder.Decode(1051838)); sb.AppendLine(StringTable.StringDecoder.Decode(1052218)); sb.AppendLine(StringTable.StringDecoder.Decode(1052642));
            if (string.IsNullOrEmpty(clientServerPath)) {
                sb.AppendLine(StringTable.StringDecoder.Decode(1053014));
            } else {
                sb.AppendLine(StringTable.StringDecoder.Decode(1053646) + clientServerPath + StringTable.StringDecoder.Decode(1054204));
            }
            sb.AppendLine(StringTable.StringDecoder.Decode(1054334)); sb.AppendLine(StringTable.StringDecoder.Decode(1054542)); sb.AppendLine(StringTable.StringDecoder.Decode(1054830)); sb.AppendLine(StringTable.StringDecoder.Decode(1055034)); sb.AppendLine(StringTable.StringDecoder.Decode(1055986)); sb.AppendLine(StringTable.StringDecoder.Decode(1056620)); sb.AppendLine(StringTable.StringDecoder.Decode(1056884));
            sb.AppendLine(StringTable.StringDecoder.Decode(1057328)); sb.AppendLine(StringTable.StringDecoder.Decode(1057708)); sb.AppendLine(StringTable.StringDecoder.Decode(1058010)); sb.AppendLine(StringTable.StringDecoder.Decode(1058382)); sb.AppendLine(StringTable.StringDecoder.Decode(1058682)); sb.AppendLine(StringTable.StringDecoder.Decode(1059010));
            sb.AppendLine(StringTable.StringDecoder.Decode(318980)); sb.AppendLine(StringTable.StringDecoder.Decode(1059330)); sb.AppendLine(StringTable.StringDecoder.Decode(1059478)); sb.AppendLine(StringTable.StringDecoder.Decode(1059668)); sb.AppendLine(StringTable.StringDecoder.Decode(1059888)); sb.AppendLine(StringTable.StringDecoder.Decode(1060052));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            StringBuilder sb = new StringBuilder();
            // One fixed line on every call.
            sb.AppendLine(StringTable.StringDecoder.Decode(1060244));
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            // Same decoded constant on every call.
            return StringTable.StringDecoder.Decode(69864);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
            StringBuilder sb = new StringBuilder();
            // HttpContext.Current is only set during an ASP.NET request; outside one it is null
            // and this line throws.
            string appPath = HttpContext.Current.Request.ApplicationPath;
            // The application path goes between fixed entries on three lines, so the output
            // follows the virtual directory the site runs under.
            sb.AppendLine(StringTable.StringDecoder.Decode(389008) + appPath + StringTable.StringDecoder.Decode(1060466));
            sb.AppendLine(StringTable.StringDecoder.Decode(389008) + appPath + StringTable.StringDecoder.Decode(1060554));
            sb.AppendLine(StringTable.StringDecoder.Decode(1060628) + appPath + StringTable.StringDecoder.Decode(1060656));
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin) {
            // The PIN is ignored and 1 is returned on every call.
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
            object OCAAPI = null;
            try {
                // Each call makes a new COM instance, independent of the shared one, so this works
                // without CAInit.
                OCAAPI = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringDecoder.Decode(1048254))));
                return OCAAPI.GetType().InvokeMember(StringTable.StringDecoder.Decode(1060760), BindingFlags.InvokeMethod, null, OCAAPI, new object[] { 0 }).ToString();
            } catch (Exception e) {
                ShowLog(StringTable.StringDecoder.Decode(1060790) + e.Message + Environment.NewLine + StringTable.StringDecoder.Decode(1048358) + e.StackTrace);
                return "";
            } finally {
                // Clearing the local only drops this method's reference; it does not release the
                // COM object at once.
                OCAAPI = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean NeedRootCheck() {
            // Fixed answer on every call, with no COM access.
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateClient() {
            // Fixed pair of decoded ProgIDs, built once per instance and shared through GetProgID.
            this.progIds = new string[] { StringTable.StringDecoder.Decode(1060826), StringTable.StringDecoder.Decode(1060888) };
        }
    }
}
