/*
 * Adapts a COM component to the CommonCA provider interface. The component is created from a CLSID
 * held in the string table and is driven only through late-bound InvokeMember calls. Most
 * operations follow one pattern: invoke a component method, then read one property (0x444DE) whose
 * nonzero value is treated as failure; failures and exceptions become a logged error plus an empty
 * string, 0 or a failure string. The component instance, the cached PIN and the certificate text
 * are shared across calls, so an instance must exist before most members work, and CertInit fills
 * the certificate text that the field getters pass to the component. Operations that use the key
 * first pass through EnsureLoggedIn, which asks for the PIN once and reuses it until a login or
 * decryption fails.
 */
namespace CertAdapter
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using NorvoBex;

    /// <summary>
    /// Logging goes through the inherited WriteLog and ShowLog, and every catch block writes the
    /// exception message and stack trace behind table-supplied prefixes.
    /// </summary>
    internal class ComCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound instance. It is null until CAInit, GetDeviceNum or DataVerifyOnServer creates
        /// it, and null again after CAClose. Members that touch it while it is null throw
        /// NullReferenceException, which most of them catch and log. EnsureLoggedIn has no try, and
        /// GetEncryptSK calls it outside its own try, so there that exception reaches the caller.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Cached PIN. An empty string means none has been entered yet, so the next EnsureLoggedIn
        /// opens the PIN dialog. It is cleared after a failed login or a failed decryption so the
        /// user is asked again.
        /// </summary>
        private string pin;
        /// <summary>
        /// Certificate text returned by the component in CertInit. It is passed as the first
        /// argument of the field lookups in GetCertSN, GetCertUnitName, GetCertValidDate and
        /// GetCertDN, and stays an empty string until CertInit succeeds. DataVerify has a parameter
        /// of the same name that hides this field.
        /// </summary>
        private string signCert;

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Starts with an empty PIN and empty certificate text, so the first key operation prompts
        /// for the PIN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertProvider()
        {
            pin = "";
            signCert = "";
            progIds = new string[] { "", "" };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 0x13d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Creates the component instance from the table CLSID and returns 1. If creating the
        /// instance fails, the exception is logged and 0 is returned, and comObject keeps whatever
        /// value it had before, because the assignment never runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(0x4440E)));
                comObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F352) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference. Later component calls fail until CAInit, or a member that
        /// creates its own instance, runs again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            comObject = null;
        }

        /// <summary>
        /// First makes the seven-argument call with selector 2 and no PIN (GetCertConext,
        /// DataVerifyOnServer and GetDeviceNum make the same call), then checks the status
        /// property. It then requests the certificate with selector 0x24 and stores its text in
        /// signCert. Returns 1 on success. A nonzero status returns 0 and leaves signCert
        /// unchanged, and an exception is logged and returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string option, string value)
        {
            try
            {
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    return 0;
                }
                signCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F3BE), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x24, StringTable.StringTable.GetString2(0x444D2) }).ToString();
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F3EE) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads field selector 2 of the stored certificate through component method 0x26F412,
        /// which the other getters also use. No status check follows, so whatever comes back is
        /// converted to text. A null result throws inside the try and yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 2 }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F438) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same lookup with selector 0x11. Failures are logged and give an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 0x11 }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F460) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selector 12 and reformats its first eight characters as groups of 4, 2 and 2
        /// joined by a table separator. For a value starting "ABCDEFGH" the result is "ABCD",
        /// separator, "EF", separator, "GH". A value shorter than eight characters makes Substring
        /// throw, which is logged and returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string validDate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 12 }).ToString();
                validDate = validDate.Substring(0, 8);
                return (validDate.Substring(0, 4) + StringTable.StringTable.GetString2(0x10CB4) + validDate.Substring(4, 2) + StringTable.StringTable.GetString2(0x10CB4) + validDate.Substring(6, 2));
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F48A) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selectors 8, 5 and 4 in that order and joins them with the same table separator,
        /// giving value8, separator, value5, separator, value4. Any lookup that returns null throws
        /// and gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                object obj2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 8 });
                object obj3 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 5 });
                object obj4 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F412), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 4 });
                return (obj2.ToString() + StringTable.StringTable.GetString2(0x13F26) + obj3.ToString() + StringTable.StringTable.GetString2(0x13F26) + obj4.ToString());
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F4B6) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Repeats the first steps of CertInit: the no-PIN seven-argument call, the status check
        /// and the selector 0x24 certificate request. It returns the certificate text instead of
        /// storing it, so signCert is left as it was. A nonzero status or an exception gives an
        /// empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    return "";
                }
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F3BE), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x24, StringTable.StringTable.GetString2(0x444D2) }).ToString().ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F4E2) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数字签名
        /// </summary>
        /// <param name="dataForSign"></param>
        /// <param name="typeFlags"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string dataForSign, short typeFlags)
        {
            try
            {
                // 弹窗身份认证
                if (!EnsureLoggedIn())
                {
                    return "";
                }
                // Passes the data and an empty second argument to component method 0x26F510. The
                // status property is not read afterwards, so the returned object's text is the
                // result. A failed login has already returned an empty string before this point.
                string signature = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F510), BindingFlags.InvokeMethod, null, comObject, new object[] { dataForSign, "" }).ToString();
                return signature;
            }
            catch (Exception exception)
            {
                // The logged error includes the full data that was to be signed.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F52C) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace + StringTable.StringTable.GetString2(0x171AE) + dataForSign);
                return "";
            }
        }

        /// <summary>
        /// Shows the modal PIN dialog only when no PIN is cached, but always repeats the
        /// seven-argument call with selector 0x24 and the PIN, so a cached PIN is presented to the
        /// component on every key operation. On nonzero status it shows a table message, clears the
        /// PIN and returns false, so a later call prompts again. COM exceptions reach the caller.
        /// If GetPin returns an empty string, that value is sent and the cache stays empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnsureLoggedIn()
        {
            if (pin == "")
            {
                var pinDialog = new PinDialogs.PinDialog();
                pinDialog.ShowDialog();
                pin = pinDialog.GetPin();
            }
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x24, StringTable.StringTable.GetString2(0x444D2), pin, 0, 0x24, StringTable.StringTable.GetString2(0x444D2), "" });
            if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(0x15BC4C));
                pin = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 本地验签
        /// </summary>
        /// <param name="dataForVerify"></param>
        /// <param name="srcData"></param>
        /// <param name="signCert"></param>
        /// <param name="typeFlags"></param>
        /// <param name="b64Cert"></param>
        /// <param name="isCheckCertChain"></param>
        /// <param name="isCheckCertValidDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string dataForVerify, string srcData, string signCert, short typeFlags, string b64Cert, short isCheckCertChain, short isCheckCertValidDate)
        {
            try
            {
                // signCert here is the parameter, not the field, and no login happens first. A
                // nonzero status or an exception both return the 0x110C2 string, and a zero status
                // returns the 0x2C3C string.
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F54A), BindingFlags.InvokeMethod, null, comObject, new object[] { dataForVerify, "", signCert, srcData });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    return StringTable.StringTable.GetString2(0x110C2);
                }
                return StringTable.StringTable.GetString2(0x2C3C);
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F572) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace + StringTable.StringTable.GetString2(0x17228) + dataForVerify + StringTable.StringTable.GetString2(0x17236) + srcData + StringTable.StringTable.GetString2(0x1724C) + signCert);
                return StringTable.StringTable.GetString2(0x110C2);
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="dataForVerify"></param>
        /// <param name="srcData"></param>
        /// <param name="signCert"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string dataForVerify, string srcData, string signCert)
        {

            try
            {
                // Creates the instance itself when none exists, so this method can run without
                // CAInit; an existing instance is reused.
                if (comObject == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(0x4440E)));
                    comObject = Activator.CreateInstance(typeFromCLSID);
                }
                // Makes the no-PIN seven-argument call before verifying, which DataVerify does not
                // do.
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F54A), BindingFlags.InvokeMethod, null, comObject, new object[] { dataForVerify, "", signCert, srcData });
                // Here a nonzero status or an exception returns the 0x2C3C string and a zero
                // status returns the 0x110C2 string. This pairing is the reverse of DataVerify's,
                // so callers must compare against the string each method uses.
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    return StringTable.StringTable.GetString2(0x2C3C);
                }
                return StringTable.StringTable.GetString2(0x110C2);
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F590) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return StringTable.StringTable.GetString2(0x2C3C);
            }
        }
        /// <summary>
        /// Requests a certificate with selector 0x10024 instead of CertInit's 0x24, with no login
        /// and no status check. The result is not stored in any field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F3BE), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x10024, StringTable.StringTable.GetString2(0x444D2) }).ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F5B4) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts data against a certificate taken from a file when certFilePath names an
        /// existing file, otherwise from the component. Both paths make the seven-argument call
        /// with selector 0x10024 and the cached PIN, then call method 0x26F606, and return an empty
        /// string on nonzero status or exception. A null or missing path takes the component
        /// branch, because File.Exists returns false for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certFilePath)
        {
            if (!EnsureLoggedIn())
            {
                return "";
            }
            string encryptedKey;
            if (File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(0x26F5E2));
                // 从本地读取
                string certText = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(0x1430E), "").Replace(StringTable.StringTable.GetString2(0x14348), "");
                // Together with the two Replace calls on the line above, this strips four table
                // strings from the file text before it is used as the certificate. ReadAllText
                // runs outside the try, so an I/O error reaches the caller.
                certText = certText.Replace(StringTable.StringTable.GetString2(0x139D4), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(0x139DA), "");
                try
                {
                    comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x10024, StringTable.StringTable.GetString2(0x444D2), pin, 0, 0x10024, StringTable.StringTable.GetString2(0x444D2), "" });
                    object encrypted = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F606), BindingFlags.InvokeMethod, null, comObject, new object[] { data, "", "", certText });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                    {
                        return "";
                    }
                    encryptedKey = encrypted.ToString();
                }
                catch (Exception exception)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F628) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(0x26F64E));
                // 从证书获取
                try
                {
                    // Fetches the certificate object before the keyed call and hands that object,
                    // not its text, to the encryption call.
                    object encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F3BE), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x10024, StringTable.StringTable.GetString2(0x444D2) });
                    comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x10024, StringTable.StringTable.GetString2(0x444D2), pin, 0, 0x10024, StringTable.StringTable.GetString2(0x444D2), "" });
                    object encrypted = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F606), BindingFlags.InvokeMethod, null, comObject, new object[] { data, "", "", encryptCert });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                    {
                        return "";
                    }
                    encryptedKey = encrypted.ToString();
                }
                catch (Exception exception)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F672) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                    return "";
                }
            }
            return encryptedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedData)
        {
            try
            {
                if (!EnsureLoggedIn())
                {
                    return "";
                }
                // 解密
                object decryptedKey = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F698), BindingFlags.InvokeMethod, null, comObject, new object[] { encryptedData });
                // A nonzero status after decryption clears the cached PIN, so the next key
                // operation asks for it again, and returns an empty string.
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    pin = "";
                    return "";
                }
                return decryptedKey.ToString();
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x26F6C6) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x26F376) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script text line by line from table strings. A request URL is built only
        /// inside an ASP.NET request, where HttpContext.Current is not null. It joins the
        /// application path, a table string, the current millisecond component (0 to 999) and
        /// another table string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.StringTable.GetString2(0x13A86));
            string requestUrl = "";
            if (System.Web.HttpContext.Current != null)
            {
                requestUrl = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(0x22FCA) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(0x22FF2);
            }

            builder.AppendLine(StringTable.StringTable.GetString2(0x26F6E8));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26F738));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26F90E));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26FA9A));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26FC24));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26FD46));
            builder.AppendLine(StringTable.StringTable.GetString2(0x26FEE2));
            builder.AppendLine(StringTable.StringTable.GetString2(0x12E888));
            builder.AppendLine(StringTable.StringTable.GetString2(0x270154));
            builder.AppendLine(StringTable.StringTable.GetString2(0x2702B2));
            builder.AppendLine(StringTable.StringTable.GetString2(0x270474));
            builder.AppendLine(StringTable.StringTable.GetString2(0x27069E));
            builder.AppendLine(StringTable.StringTable.GetString2(0x27087A));
            builder.AppendLine(StringTable.StringTable.GetString2(0x270B54));
            builder.AppendLine(StringTable.StringTable.GetString2(0x270DBE));
            builder.AppendLine(StringTable.StringTable.GetString2(0x270F60));
            builder.AppendLine(StringTable.StringTable.GetString2(0xC2D6E));
            // The request URL is inserted between two table strings on the final line; outside a
            // request an empty string takes its place.
            builder.AppendLine(StringTable.StringTable.GetString2(0x2710F0) + requestUrl + StringTable.StringTable.GetString2(0x2711C0));
            return builder;
        }

        /// <summary>
        /// Returns two fixed table lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.StringTable.GetString2(0x475C4));
            builder.AppendLine(StringTable.StringTable.GetString2(0x829C2));
            return builder;
        }

        /// <summary>
        /// Returns an empty name on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns a fixed table string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(0x110BC);
        }

        /// <summary>
        /// Always creates a fresh instance and assigns it to comObject, replacing any earlier one,
        /// so later calls on this provider use the new instance. A nonzero status after the no-PIN
        /// seven-argument call is only logged, and the number is still requested with selector
        /// 0x24.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                var t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(0x4440E)));
                comObject = Activator.CreateInstance(t);
                comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x26F396), BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                object resLocal = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x444DE), BindingFlags.GetProperty, null, comObject, null);
                if (Convert.ToInt32(resLocal) != 0)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x2714CA) + resLocal.ToString());
                }
                object deviceNum = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(0x2714F8), BindingFlags.InvokeMethod, null, comObject, new object[] { 0x24, StringTable.StringTable.GetString2(0x1BA8DC) });
                return (deviceNum.ToString());
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x271526) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x271554) + exception.StackTrace);
                // Unlike the other members, this one rethrows after logging instead of returning a
                // default. throw exception restarts the exception's stack trace here, but the log
                // line above already holds the original trace.
                throw exception;
            }
        }

        /// <summary>
        /// Returns 1 for any userPin, including null, without contacting the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            try
            {
                return 1;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(0x271576) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(0x271598) + exception.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Returns the constant 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
    }
}
