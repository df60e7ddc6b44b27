/*
 * Adapts a certificate library, loaded at run time, to the NorvoBex.CommonCA contract. Every
 * library type and member is reached through reflection, using names drawn from StringTable.
 * CAInit (or GetDeviceNum) must run first: it loads the assembly and fills the five Type fields
 * that all later library calls depend on. CertInit then picks one certificate store by issuer and
 * keeps that store's first certificate in currentCert, which the read, sign and encrypt methods
 * use as their target. Each public method that calls into the library wraps that call in a try
 * block that logs through ShowLog and returns "", 0 or a fixed string-table entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.Web;
using NorvoBex;
using System.Data;
using System.Management;
using System.Text.RegularExpressions;
using CaContracts;
namespace CertificateInterop
{
    class CertificateGateway2 : NorvoBex.CommonCA
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 236;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 1;
        }

        /// <summary>
        /// Returns the array built in the constructor. Every call hands back the same instance, so
        /// a change a caller makes to its elements is seen by later callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Reads the issuer list from the app setting named by a string-table entry, falling back
        /// to a second entry when the setting is absent or empty. SelectCertificate and EpClientJS
        /// take their issuer list from here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            //返回当前客户端支持的证书颁发者,多个用";"隔开
            string ztName = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1876854)];
            if (string.IsNullOrEmpty(ztName))
            {
                ztName = StringTable.StringTable.GetString2(1876876);
            }
            return ztName;
        }
        /// <summary>
        /// Loads the library assembly by name, resolves the five types kept in the fields, then
        /// calls a static setup method on initType with one string argument. Returns 1 on success,
        /// or 0 after logging if anything throws. Assembly.GetType returns null for an unknown
        /// name. Only a null initType fails here, through GetMethod; a null in another field
        /// surfaces later as an exception in the method that uses it. GetDeviceNum repeats these
        /// same steps inline.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int num)
        {
            try
            {
                caAssembly = Assembly.Load(StringTable.StringTable.GetString2(1877410));
                initType = caAssembly.GetType(StringTable.StringTable.GetString2(1877440));
                contextType = caAssembly.GetType(StringTable.StringTable.GetString2(1877478));
                certStoreType = caAssembly.GetType(StringTable.StringTable.GetString2(1877528));
                certType = caAssembly.GetType(StringTable.StringTable.GetString2(1877574));
                envelopeType = caAssembly.GetType(StringTable.StringTable.GetString2(1877628));
                // The static setup runs only after all five types are resolved, and its return
                // value is discarded.
                initType.GetMethod(StringTable.StringTable.GetString2(1877670)).Invoke(null, new object[] { StringTable.StringTable.GetString2(1877686) });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1883844) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Obtains a context from a static parameterless method on contextType and hands it to
        /// SelectCertificate. Returns 1 only when exactly one issuer's store qualifies. If CAInit
        /// has not run, contextType is null, and the resulting exception is logged and turned into
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int num, string conditionKey, string conditionValues)
        {
            try
            {
                object context = contextType.GetMethod(StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                return SelectCertificate(context) ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1883932) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Queries one store per issuer in the GetIssuer list and counts the stores that qualify.
        /// Only when the count is exactly one does it read item 0 of that store into currentCert. A
        /// store qualifies when the integer read from it is 1, or when it is 2 and the issuer is
        /// the fourth one (index 3). Example: issuers "A;B;C;D" with values 0, 1, 0, 2 give
        /// certCount 2 and return false. Values 0, 1, 0, 0 give 1 and select B's item 0. On false,
        /// currentCert keeps whatever it held before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SelectCertificate(object context)
        {
            string allCertIssuer = GetIssuer();
            // Split keeps empty segments, so a trailing ';' adds an empty issuer that is still
            // queried.
            string[] issuers = allCertIssuer.Split(';');

            int certCount = 0;
            object cert = null;
            MethodInfo currMethod = null;
            for (int i = 0; i < issuers.Length; i++)
            {
                currMethod = certStoreType.GetMethod(StringTable.StringTable.GetString2(1883964));
                object temp = currMethod.Invoke(context, new object[] { issuers[i] });
                // Convert.ToInt16 throws OverflowException for values outside the short range. The
                // exception escapes to CertInit, which logs it and returns 0.
                int kl = Convert.ToInt16(certStoreType.GetMethod(StringTable.StringTable.GetString2(1588922)).Invoke(temp, null));
                if (kl == 1 || ((kl == 2) && (i == 3)))
                {
                    certCount++;
                    // cert ends up as the last qualifying store, but it is used only when that
                    // store is the sole match.
                    cert = temp;
                }
            }

            if (certCount == 1)
            {
                currMethod = certStoreType.GetMethod(StringTable.StringTable.GetString2(1271466));
                // This item fetch runs on the chosen store object, not on the context; an
                // exception here propagates to CertInit.
                currentCert = currMethod.Invoke(cert, new object[] { 0 });
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Creates a fresh context and reads item 0 directly from it into currentCert, with no
        /// issuer filtering. Any exception yields false and leaves currentCert unchanged. Only
        /// GetDeviceNum calls it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool LoadDefaultCertificate()
        {
            try
            {
                object context = contextType.GetMethod(StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                MethodInfo currMethod = certStoreType.GetMethod(StringTable.StringTable.GetString2(1271466));
                currentCert = currMethod.Invoke(context, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The loaded assembly, type fields and currentCert all stay set after this call, so later
        /// calls keep using them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
        }

        /// <summary>
        /// Reads one member of currentCert through certType and returns its text; GetDeviceNum
        /// reads the same member. Before a certificate is selected, currentCert is null and
        /// reflection rejects the instance call, so the logged failure returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return certType.GetMethod(StringTable.StringTable.GetString2(1271320)).Invoke(currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1883984) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Applies a string-table regular expression to the text of one certificate member. It
        /// keeps the first match minus its first three characters, then deletes every occurrence of
        /// another string-table entry. Example: a 10-character match keeps its last 7 characters
        /// before the deletion. When nothing matches, or the match is shorter than three
        /// characters, Substring throws ArgumentOutOfRangeException and the catch returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                object subject = certType.GetMethod(StringTable.StringTable.GetString2(676498)).Invoke(currentCert, null);
                Regex re = new Regex(StringTable.StringTable.GetString2(1884020));
                Match match = re.Match(subject.ToString());
                return match.ToString().Substring(3, match.ToString().Length - 3).Replace(StringTable.StringTable.GetString2(81638), "");
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884064) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads a certificate member as text, swaps one string-table entry for another, and parses
        /// the result with DateTime.Parse under the current culture. A format the culture rejects
        /// is logged and returns "". The output joins year, month and day with one separator entry,
        /// adds another entry, then joins hour, minute and second with a third. Parts are not
        /// zero-padded, so month 3 prints as "3", not "03".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                DateTime beforeTime = DateTime.Parse(certType.GetMethod(StringTable.StringTable.GetString2(1884102)).Invoke(currentCert, null).ToString().Replace(StringTable.StringTable.GetString2(676594), StringTable.StringTable.GetString2(80896)));
                return beforeTime.Year.ToString() + StringTable.StringTable.GetString2(188912) + beforeTime.Month.ToString() + StringTable.StringTable.GetString2(188912) + beforeTime.Day.ToString() + StringTable.StringTable.GetString2(80896) + beforeTime.Hour.ToString() + StringTable.StringTable.GetString2(80512) + beforeTime.Minute.ToString() + StringTable.StringTable.GetString2(80512) + beforeTime.Second.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884122) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the text of one fixed member of currentCert, or "" after logging when the read
        /// fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnName)
        {
            try
            {
                return certType.GetMethod(StringTable.StringTable.GetString2(591246)).Invoke(currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884162) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads the same certificate member as GetCertEncrypt, so both return identical text for a
        /// given currentCert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certType.GetMethod(StringTable.StringTable.GetString2(1884202)).Invoke(currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884222) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs the UTF-8 bytes of data with currentCert and returns the signature Base64-encoded.
        /// The Base64 round trip in the first step gives back exactly the bytes it was handed, so
        /// temp equals Encoding.UTF8.GetBytes(data). Passing an explicit Type array picks the
        /// overload that takes exactly one byte[], so GetMethod does not raise
        /// AmbiguousMatchException when the member is overloaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string SignData(string data, short hashFuncTypeg)
        {
            try
            {
                byte[] temp = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
                return Convert.ToBase64String((Byte[])certType.GetMethod(StringTable.StringTable.GetString2(1884264), new Type[] { typeof(System.Byte[]) }, new ParameterModifier[0]).Invoke(currentCert, new object[] { temp }));
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884280) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }
        /// <summary>
        /// Builds an envelope object from the Base64-decoded signature and calls a parameterless
        /// member on it. A non-null result returns entry 11324, the entry ZhengShuType and
        /// CheckCert also return. A null result, an empty signature, or any exception (such as
        /// FormatException from bad Base64) returns entry 69826. The failure log also records
        /// plainText, cert and signature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string plainText, string cert, string signature, short cerRequest, string weakdata3, short weakdata2, short weakdata1)
        {
            // CAInit runs on every call, reloading the types and re-running the library's static
            // setup each time.
            CAInit(0);
            try
            {
                if (String.IsNullOrEmpty(signature))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                byte[] temp = Convert.FromBase64String(signature);
                object wrappedData = Activator.CreateInstance(envelopeType, new object[] { temp });
                if (envelopeType.GetMethod(StringTable.StringTable.GetString2(1884306), new Type[] { }, new ParameterModifier[0]).Invoke(wrappedData, null) != null)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884322) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + plainText + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// Returns entry 69826, the same value DataVerify gives when verification does not pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string cert, string plainText, string signature)
        {
            try
            {
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1884348) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        /// <summary>
        /// GetEncryptSK passes this text to EncryptWithCertificate when no certificate file is
        /// supplied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return certType.GetMethod(StringTable.StringTable.GetString2(1884202)).Invoke(currentCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884380) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Constructs a certificate object from certBase64 through the certType constructor that
        /// takes one string. It encrypts the UTF-8 bytes of SK with the byte[] overload and returns
        /// the result as Base64. It catches nothing itself; GetEncryptSK wraps both of its calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string EncryptWithCertificate(string certBase64, string SK)
        {
            object context = Activator.CreateInstance(certType, new object[] { certBase64 });
            byte[] bytes = Encoding.UTF8.GetBytes(SK);
            return Convert.ToBase64String((Byte[])certType.GetMethod(StringTable.StringTable.GetString2(1884422), new Type[] { typeof(System.Byte[]) }, new ParameterModifier[0]).Invoke(context, new object[] { bytes }));
        }

        /// <summary>
        /// When jsonCerInfo names an existing file, that file's cleaned text is the encryption
        /// certificate; otherwise the currentCert text from GetCertEncrypt is used. File.Exists
        /// returns false for null, empty or malformed paths, so those inputs take the currentCert
        /// branch. Either branch returns "" after logging when encryption throws. File.ReadAllText
        /// runs outside the try block, so a read failure propagates to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string SK, string jsonCerInfo)
        {
            string sEncryptResult;
            if (System.IO.File.Exists(jsonCerInfo))
            {
                ShowLog(StringTable.StringTable.GetString2(1884444));
                // The three replacements run in this order, and then two more entries are removed
                // entirely. Chained Replace calls act on each other's output, so reordering them
                // can change the resulting text.
                string txtCert = System.IO.File.ReadAllText(jsonCerInfo).Replace(StringTable.StringTable.GetString2(82702), StringTable.StringTable.GetString2(1856)).Replace(StringTable.StringTable.GetString2(82760), StringTable.StringTable.GetString2(1914)).Replace(StringTable.StringTable.GetString2(77326), StringTable.StringTable.GetString2(2003));
                txtCert = txtCert.Replace(StringTable.StringTable.GetString2(80340), "");
                txtCert = txtCert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    sEncryptResult = EncryptWithCertificate(txtCert, SK);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1884474) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                    sEncryptResult = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1884508));
                try
                {
                    // If GetCertEncrypt fails, it has already logged and returned "", and that
                    // empty text then reaches the certType constructor.
                    string certInfo = GetCertEncrypt();
                    sEncryptResult = EncryptWithCertificate(certInfo, SK);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1884538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                    sEncryptResult = "";
                }
            }
            return sEncryptResult;
        }
        /// <summary>
        /// Base64-decodes targetData, wraps the bytes in a new envelope object, calls its
        /// parameterless byte[]-returning member, and decodes the result as UTF-8. A null
        /// targetData, bad Base64 or a library failure each yields "" after logging.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string targetData)
        {
            try
            {
                byte[] base64String = Convert.FromBase64String(targetData);
                object wrappedData = Activator.CreateInstance(envelopeType, new object[] { base64String });
                byte[] decryptMsg = (Byte[])envelopeType.GetMethod(StringTable.StringTable.GetString2(1272776), new Type[] { }, new ParameterModifier[0]).Invoke(wrappedData, null);
                return Encoding.UTF8.GetString(decryptMsg);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1884572) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }
        #region 
        /// <summary>
        /// Builds the client script line by line from fixed string-table entries. The app ID is
        /// spliced into the tenth line and the issuer list into the last, and the AppendLine order
        /// is the order of the emitted lines. The app ID comes from its own app setting and falls
        /// back to a default entry when that setting is missing or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // This reads the same key as GetIssuer, so when it is empty, GetIssuer re-reads it and
            // returns its default entry instead.
            string ztName = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1876854)];
            if (string.IsNullOrEmpty(ztName))
            {
                ztName = GetIssuer();//返回当前客户端支持的证书颁发者,多个用";"隔开
            }
            string appID = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1884602)];
            if (string.IsNullOrEmpty(appID))
            {
                appID = StringTable.StringTable.GetString2(1884634);
            }
            sb.AppendLine(StringTable.StringTable.GetString2(1889968));
            sb.AppendLine(StringTable.StringTable.GetString2(1890248));
            sb.AppendLine(StringTable.StringTable.GetString2(1566132));
            sb.AppendLine(StringTable.StringTable.GetString2(1890486));
            sb.AppendLine(StringTable.StringTable.GetString2(1891214));
            sb.AppendLine(StringTable.StringTable.GetString2(1891436));
            sb.AppendLine(StringTable.StringTable.GetString2(1891812));
            sb.AppendLine(StringTable.StringTable.GetString2(1892190));
            sb.AppendLine(StringTable.StringTable.GetString2(98328));
            sb.AppendLine(StringTable.StringTable.GetString2(1534276) + appID + StringTable.StringTable.GetString2(1551588));
            sb.AppendLine(StringTable.StringTable.GetString2(1568534));
            sb.AppendLine(StringTable.StringTable.GetString2(1892566));
            sb.AppendLine(StringTable.StringTable.GetString2(1569432));
            sb.AppendLine(StringTable.StringTable.GetString2(1893016));
            sb.AppendLine(StringTable.StringTable.GetString2(1570142));
            sb.AppendLine(StringTable.StringTable.GetString2(1570524));
            sb.AppendLine(StringTable.StringTable.GetString2(1893324));
            sb.AppendLine(StringTable.StringTable.GetString2(682690));
            sb.AppendLine(StringTable.StringTable.GetString2(118890));
            sb.AppendLine(StringTable.StringTable.GetString2(1893526) + ztName + StringTable.StringTable.GetString2(1893748));
            return sb;
        }

        /// <summary>
        /// Returns two fixed string-table lines that depend on no configuration or state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(1038612));
            sb.AppendLine(StringTable.StringTable.GetString2(1536564));
            return sb;
        }
        /// <summary>
        /// Emits one line embedding the web application's virtual path plus a separator entry. It
        /// reads HttpContext.Current with no null check, so it must run inside an ASP.NET request;
        /// outside one, it throws NullReferenceException to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            string xx = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + xx + StringTable.StringTable.GetString2(1894422));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(11324);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int CheckUserPin(string data)
        {
            ///  返回值1表示用户密码正确
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            /// 返回值1：代表单位证书
            return 1;
        }

        /// <summary>
        /// Returns entry 11324 without looking at currentCert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            return StringTable.StringTable.GetString2(11324);
        }
        /// <summary>
        /// Repeats CAInit's loading and setup, then reads an integer from the context itself rather
        /// than from a per-issuer store, and continues only when it is 1 or 2. It fetches item 0
        /// from the context and discards it, then calls LoadDefaultCertificate, which builds a
        /// second context and stores that context's item 0 in currentCert. The returned text comes
        /// from the member GetCertSN reads. A call here therefore also replaces the certificate
        /// used by later reads, signing and encryption. Any other value, a failed load or an
        /// exception returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                caAssembly = Assembly.Load(StringTable.StringTable.GetString2(1877410));
                initType = caAssembly.GetType(StringTable.StringTable.GetString2(1877440));
                contextType = caAssembly.GetType(StringTable.StringTable.GetString2(1877478));
                certStoreType = caAssembly.GetType(StringTable.StringTable.GetString2(1877528));
                certType = caAssembly.GetType(StringTable.StringTable.GetString2(1877574));
                envelopeType = caAssembly.GetType(StringTable.StringTable.GetString2(1877628));
                initType.GetMethod(StringTable.StringTable.GetString2(1877670)).Invoke(null, new object[] { StringTable.StringTable.GetString2(1877686) });
                object context = contextType.GetMethod(
                    StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                int KL = Convert.ToInt16(
                    certStoreType.GetMethod(
                        StringTable.StringTable.GetString2(1588922)).Invoke(
                            context, null));
                // Unlike in SelectCertificate, a value of 2 is accepted here with no condition on
                // issuer position.
                if (KL == 1 || KL == 2)
                {
                    certStoreType.GetMethod(
                        StringTable.StringTable.GetString2(1271466)).Invoke(context, new object[] { 0 });
                    if (LoadDefaultCertificate())
                    {
                        return certType.GetMethod(
                          StringTable.StringTable.GetString2(1271320)).Invoke(currentCert, null).ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1894498) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1883876) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// Builds a new dictionary on every call from three fixed key/value entries, so a caller
        /// may modify it without affecting other calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> input = new Dictionary<string, string>();
            input.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            input.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1894538));
            input.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1896902));
            return input;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Filled once by the constructor and handed out by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// The certificate object targeted by GetCertSN, the read methods, SignData and
        /// GetCertEncrypt. It is set by SelectCertificate and LoadDefaultCertificate, and stays
        /// null until one of them succeeds.
        /// </summary>
        private object currentCert;
        /// <summary>
        /// This field and the five Type fields below are set by CAInit and GetDeviceNum. Library
        /// calls made before then fail and end in the callers' catch blocks.
        /// </summary>
        private Assembly caAssembly;
        private Type contextType;
        private Type initType;
        /// <summary>
        /// Its members are invoked both on per-issuer store objects and, in LoadDefaultCertificate
        /// and GetDeviceNum, directly on context objects.
        /// </summary>
        private Type certStoreType;
        private Type certType;
        /// <summary>
        /// DataVerify and GetDecryptSK each construct a new instance of this type from raw bytes;
        /// no instance is kept between calls.
        /// </summary>
        private Type envelopeType;

        /// <summary>
        /// Builds progIds from two string-table entries. No library loading happens here, so CAInit
        /// or GetDeviceNum must still run before any library call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateGateway2()
        {
            progIds = new string[] {
                StringTable.StringTable.GetString2(31),
                StringTable.StringTable.GetString2(47)
            };
        }
    }
}
