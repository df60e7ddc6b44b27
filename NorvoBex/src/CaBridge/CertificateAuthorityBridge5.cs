/*
 * Adapts a COM signing component to the CommonCA interface, so the rest of the program can sign
 * and verify data, read certificate fields, and wrap or unwrap session keys. The component is
 * created from a CLSID and driven only through late-bound reflection calls. CAInit must run first,
 * because it fills signComponent and the certificate and key methods all call through that field.
 * Called before CAInit or after CAClose, those methods throw on the null field, and their catch
 * blocks log the error and return an empty or failure result. Most methods follow one pattern:
 * invoke a named member, ToString the result, and on any exception write an error log with message
 * and stack trace. The EpClient methods instead assemble page text from string table entries and
 * app settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
namespace CaBridge
{
    class CertificateAuthorityBridge5 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM object created in CAInit; it is null before that call and again after
        /// CAClose, and every certificate or key call goes through it.
        /// </summary>
        private object signComponent;
        /// <summary>
        /// Set by the constructor and passed as the only argument to the first setup call in
        /// CAInit, so it must be assigned before CAInit runs.
        /// </summary>
        private string initParameter;
        /// <summary>
        /// Two empty strings from the constructor, handed back unchanged by GetProgID.
        /// </summary>
        private string[] progIds;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 0x53;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int option)
        {
            // Returns 1 only when creation and both setup calls succeed, and 0 if any step throws;
            // the option argument is not used.
            try
            {
                // GetTypeFromCLSID does not check that the class is registered, so an unregistered
                // class shows up as an exception from CreateInstance, which lands in the catch.
                Type componentType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                signComponent = Activator.CreateInstance(componentType);
                signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { initParameter });
                // This is the same member and argument that CertInit later calls as its check;
                // here the return value is ignored.
                signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { StringTable.StringTable.GetString2(543686) });
                return 1;
            }
            catch (System.Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543768) + error.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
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
            signComponent = null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int option, string pin, string certId)
        {
            // Ignores option, pin and certId; the result depends only on the component's reply. A
            // non-empty string gives 1 and an empty one gives 0, while a null reply makes ToString
            // throw and the catch also returns 0.
            try
            {
                string o = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { StringTable.StringTable.GetString2(543686) }).ToString();
                if (!string.IsNullOrEmpty(o))
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543828) + error.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // If the member returns null, ToString throws and the catch returns an empty
                // string, the same as the other getters in this class.
                string serialNumber = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114184), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
                return serialNumber;
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543860) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Splits the returned text on '@' and keeps the third piece, so "a@b@c" yields
                // "c". A value with fewer than two '@' signs, such as "a@b", throws
                // IndexOutOfRangeException and the method returns an empty string.
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114266), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString().Split(new char[] { '@' })[2].ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543896) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114398), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543934) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string name)
        {
            try
            {
                // The name argument is not used; the full value returned by the member comes back
                // unchanged.
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543974) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Reads the same member that SignData calls first to obtain the value it passes
                // alongside the data.
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544014) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                // Fetches the value GetCertConext returns and passes it with the data and the
                // fixed arguments 0 and 1; the flag parameter is not used.
                string szCertDN = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { data, szCertDN, 0, 1 }).ToString();
            }
            catch (System.Exception error)
            {
                // The data being signed is appended to the log entry after the stack trace.
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544056) + error.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signature, short option1, string extra, short option2, short option3)
        {
            try
            {
                // Only data and signature reach the component, with a fixed third argument of 0.
                // The cert, extra and option parameters play no part in the check; cert only
                // appears in the error log.
                var component = signComponent;
                var type = component.GetType();
                var result = type.InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { data, signature, 0 });
                // Convert.ToBoolean treats a null result as false and any non-zero number as true.
                // A string it cannot parse throws FormatException, which the catch turns into the
                // failure value.
                if (Convert.ToBoolean(result))
                {
                    // The success value is the same string table entry that ZhengShuType returns.
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (System.Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544082) + error.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                // This is the same value as the negative branch, so a caller cannot tell a thrown
                // exception from a failed verification.
                return StringTable.StringTable.GetString2(69826);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            // Makes no call at all and returns the same failure value that DataVerify uses.
            return StringTable.StringTable.GetString2(69826);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // This is the member whose value GetEncryptSK uses as key material when no
                // certificate file is found.
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544108) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certFilePath)
        {
            // Chooses the key material for wrapping sessionKey. If certFilePath names an existing
            // file, its text is used with five string table entries removed; otherwise the
            // component's own value is read through the GetCertEncrypt member. Both branches call
            // the same member with sessionKey, that material and a trailing 0, and either branch
            // returns an empty string on failure. A null or missing path makes File.Exists return
            // false and takes the fallback branch.
            string evpkBase64;
            string result;
            if (File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(544150));
                // The read and the removals run outside the try, so an I/O error here reaches the
                // caller instead of being logged and turned into an empty result.
                evpkBase64 = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                evpkBase64 = evpkBase64.Replace(StringTable.StringTable.GetString2(80340), "");
                evpkBase64 = evpkBase64.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    result = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { sessionKey, evpkBase64, 0 }).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544182) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(544216));
                try
                {
                    // Fallback path, which needs CAInit to have run because both calls go through
                    // signComponent.
                    var certEncrypt = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, null).ToString();
                    result = signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { sessionKey, certEncrypt, 0 }).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544248) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(543800) + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Passes the encrypted key with a fixed second argument of 0 and returns the
                // component's text, or an empty string if the call throws.
                return signComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, signComponent, new object[] { encryptedKey, 0 }).ToString();
            }
            catch (Exception error)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(544282) + error.Message + Environment.NewLine + StringTable.StringTable.GetString2(543800) + error.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // AppSettings returns null for a missing key, and concatenating null adds nothing, so
            // an absent setting leaves a gap in the first script line instead of failing.
            var cid = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(544312)];
            StringBuilder js = new StringBuilder();
            // The inherited UseCustomLayOut flag picks one of two line sets. Both emit the same
            // first line and the same last seven lines, and only the nine lines between them
            // differ.
            if (UseCustomLayOut)
            {
                // The user-agent setting is spliced into the fifth line from the end; as with cid,
                // a missing key inserts nothing.
                var userAgent = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                js.AppendLine(StringTable.StringTable.GetString2(544344) + cid + StringTable.StringTable.GetString2(544502));
                js.AppendLine(StringTable.StringTable.GetString2(115364));
                js.AppendLine(StringTable.StringTable.GetString2(544762));
                js.AppendLine(StringTable.StringTable.GetString2(115940));
                js.AppendLine(StringTable.StringTable.GetString2(116192));
                js.AppendLine(StringTable.StringTable.GetString2(545212));
                js.AppendLine(StringTable.StringTable.GetString2(116710));
                js.AppendLine(StringTable.StringTable.GetString2(117006));
                js.AppendLine(StringTable.StringTable.GetString2(132888));
                js.AppendLine(StringTable.StringTable.GetString2(117556));
                js.AppendLine(StringTable.StringTable.GetString2(117892));
                js.AppendLine(StringTable.StringTable.GetString2(545474));
                js.AppendLine(StringTable.StringTable.GetString2(545910));
                js.AppendLine(StringTable.StringTable.GetString2(118226));
                js.AppendLine(StringTable.StringTable.GetString2(546344) + userAgent + StringTable.StringTable.GetString2(546504));
                js.AppendLine(StringTable.StringTable.GetString2(118890));
                js.AppendLine(StringTable.StringTable.GetString2(119096));
            }
            else
            {
                var userAgent = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                js.AppendLine(StringTable.StringTable.GetString2(544344) + cid + StringTable.StringTable.GetString2(544502));
                js.AppendLine(StringTable.StringTable.GetString2(119356));
                js.AppendLine(StringTable.StringTable.GetString2(546806));
                js.AppendLine(StringTable.StringTable.GetString2(120088));
                js.AppendLine(StringTable.StringTable.GetString2(120430));
                js.AppendLine(StringTable.StringTable.GetString2(547284));
                js.AppendLine(StringTable.StringTable.GetString2(547640));
                js.AppendLine(StringTable.StringTable.GetString2(121512));
                js.AppendLine(StringTable.StringTable.GetString2(112434));
                js.AppendLine(StringTable.StringTable.GetString2(122220));
                js.AppendLine(StringTable.StringTable.GetString2(117892));
                js.AppendLine(StringTable.StringTable.GetString2(545474));
                js.AppendLine(StringTable.StringTable.GetString2(545910));
                js.AppendLine(StringTable.StringTable.GetString2(118226));
                js.AppendLine(StringTable.StringTable.GetString2(546344) + userAgent + StringTable.StringTable.GetString2(546504));
                js.AppendLine(StringTable.StringTable.GetString2(118890));
                js.AppendLine(StringTable.StringTable.GetString2(119096));
            }
            return js;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Emits two fixed lines and reads no settings or component state.
            StringBuilder txtXSign = new StringBuilder();
            txtXSign.AppendLine(StringTable.StringTable.GetString2(122704));
            txtXSign.AppendLine(StringTable.StringTable.GetString2(113762));
            return txtXSign;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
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
        public override int CheckUserPin(string pin)
        {
            // Returns 2 for any pin without consulting the component.
            return 2;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller that changes it does not affect
            // later calls.
            return new Dictionary<string, string> {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(548014)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(550586)}
            };
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateAuthorityBridge5()
        {
            // This must be assigned here because CAInit passes it to the component's first setup
            // call.
            initParameter = StringTable.StringTable.GetString2(550934);
            progIds = new string[] { "", "" };
        }
    }

}
