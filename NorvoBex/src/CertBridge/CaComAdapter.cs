using System;
using System.Text;
using System.IO;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CertBridge
{
    /// <summary>
    /// Adapter that runs the base CA operations through a COM component created from a CLSID,
    /// calling each COM member by name with late-bound reflection. CAInit must run first so that
    /// caCom is set. Until then, every call except DataVerifyOnServer throws a
    /// NullReferenceException, which is caught, logged and turned into that method's failure value.
    /// The class is marked obsolete.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaComAdapter : NorvoBex.CommonCA
    {

        /// <summary>
        /// Late-bound COM instance shared by every method. It is null before CAInit, after CAClose,
        /// or when creation failed.
        /// </summary>
        private object caCom;
        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so callers share it.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaComAdapter()
        {
            // Set once here; nothing else in this class changes it.
            progIds = new string[] { "", "" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 23;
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
                // CreateInstance throws when the COM class can't be created, and the catch logs
                // the error and returns 0.
                Type Tp = Type.GetTypeFromCLSID(new Guid("8B70D285-2A1B-49ED-9AB3-C881FCBA6C08"));
                caCom = Activator.CreateInstance(Tp);
                // 1 means success and 0 means failure, the same convention CertInit uses.
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "CAInit失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops the reference only. Later COM calls need CAInit again, except
            // DataVerifyOnServer, which recreates the object itself.
            caCom = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int type, string certId, string Containner)
        {
            try
            {
                // None of this method's arguments reach the COM method, which is called with an
                // empty argument list. The result is inverted into the base convention: COM 0
                // becomes 1, and any other code becomes 0. A non-numeric result makes
                // Convert.ToInt32 throw, which also ends in 0.
                int rtCode = System.Convert.ToInt32(caCom.GetType().InvokeMember("CertInit", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { }));
                if (rtCode == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "CertInit失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return caCom.GetType().InvokeMember("GetCertSN", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取序列号失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text after the first "CN=" up to the next comma or the end of the
                // string. For "CN=Unit A,O=Org", start is 0 and end is 9, so Substring(3, 6) gives
                // "Unit A". For "CN=Root" there is no comma, so end becomes 7 and the result is
                // "Root".
                string v = caCom.GetType().InvokeMember("GetCertSubject", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
                // If the subject has no "CN=", start is -1, the IndexOf below throws
                // ArgumentOutOfRangeException, and the catch returns "".
                int start = v.IndexOf("CN=");
                int end = v.IndexOf(",", start, v.Length - start);
                if (end < 0)
                {
                    end = v.Length;
                }
                return v.Substring(start + 3, end - start - 3);
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书主题失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return caCom.GetType().InvokeMember("GetNotAfter", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书有效期失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string path)
        {
            try
            {
                // The path argument is not used. This returns the whole subject string, the same
                // text that GetCertUnitName parses.
                return caCom.GetType().InvokeMember("GetCertSubject", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取发布者失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Makes the same COM call as GetCertEncrypt, so both methods return the same text.
                return caCom.GetType().InvokeMember("ExportEncryptPublicKey", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取公钥失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string signData, short sType)
        {
            try
            {
                // Only signData is passed to the COM method; sType does not reach it.
                return caCom.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { signData }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "签名失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace + "，签名数据" + signData);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string signData, string sigValue, string pubKey, short method, string szCertId, short encrtype, short CertType)
        {
            try
            {
                // Only signData and pubKey are passed to the COM method; sigValue appears only in
                // the error log. The result is inverted: COM "1" yields "0", and anything else
                // yields "1". An exception also yields "1", the same value as a failed check.
                if (caCom.GetType().InvokeMember("VerifySignedDataUpCert", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { signData, pubKey }).ToString() == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "验签失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace + "，签名数据" + signData + "，签名串" + sigValue + "，公钥" + pubKey);
                return "1";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signData, string signResult, string subject)
        {
            try
            {
                // Creates the COM object lazily, so this method works without CAInit and after
                // CAClose. The new instance stays in caCom and is reused by later calls.
                if (caCom == null)
                {
                    Type Tp = Type.GetTypeFromCLSID(new Guid("8B70D285-2A1B-49ED-9AB3-C881FCBA6C08"));
                    caCom = Activator.CreateInstance(Tp);                   
                }
                // Same COM call as DataVerify, with subject as the second argument. Here COM "1"
                // passes through as "1", while any other result or an exception gives "0", the
                // opposite mapping to DataVerify.
                if (caCom.GetType().InvokeMember("VerifySignedDataUpCert", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { signData, subject }).ToString() == "1")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "服务器端验签失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "0";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return caCom.GetType().InvokeMember("ExportEncryptPublicKey", System.Reflection.BindingFlags.InvokeMethod, null, caCom, null).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取加密证书失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string enData, string key_path)
        {
            // File.Exists returns false for a missing or null path, so those cases take the else
            // branch. The file read below sits outside any try, so a read error propagates to the
            // caller.
            if (File.Exists(key_path))
            {
                // ShowLog "1" and "0" record which branch ran.
                this.ShowLog("1");
                // Strips the PEM header and footer markers, leaving the base64 body. Line breaks
                // inside the file are not removed.
                string key = File.ReadAllText(key_path).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
                key = key.Replace("PUBLIC KEY", "");
                key = key.Replace("-----", "");
                try
                {
                    // Imports the stripped key. A result of 0 leads to EncryptData with mode 2.
                    // Any other result returns "" without encrypting.
                    int iRet = System.Convert.ToInt32(caCom.GetType().InvokeMember("ImportEncryptPublicKey", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { "", key }));
                    if (iRet == 0)
                    {
                        return caCom.GetType().InvokeMember("EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { enData, 2 }).ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "导入加密公钥失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                    return "";
                }
            }

            else
            {
                this.ShowLog("0");
                try
                {
                    // Without a key file, the data is encrypted with mode 1 and no key is
                    // imported.
                    return caCom.GetType().InvokeMember("EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { enData, 1 }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "加密数据失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                    return "";
                }
            }


        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string enData)
        {
            try
            {
                // Passes the input straight to the COM decrypt call; any COM error is logged and
                // returns "".
                return caCom.GetType().InvokeMember("DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, caCom, new object[] { enData }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "解密数据失败" + ex.Message + Environment.NewLine + "错误堆栈" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a JavaScript login snippet. The custom-layout branch differs only in loading
            // the client script when its global object isn't defined yet.
            StringBuilder s = new StringBuilder();

            if (UseCustomLayOut)
            {
                s.AppendLine("");
                // If the global already exists, the login function is called directly and no
                // script is fetched.
                s.AppendLine("if (!window.HebcaSvsClient) {");
                s.AppendLine("    $.getScript('./HebcaSvsClient_1.02.9999_20201022.js', function () {");
                // {0}, {1} and {2} are left as literal placeholders in the returned text. They
                // map, in order, to the logo path, server URL and app name parameters of the
                // function defined below.
                s.AppendLine("        EpLoginHebca(\"{0}\", \"{1}\", \"{2}\");");
                s.AppendLine("    });");
                s.AppendLine("} else {");
                s.AppendLine("    EpLoginHebca(\"{0}\", \"{1}\", \"{2}\");");
                s.AppendLine("}");
                s.AppendLine("function EpLoginHebca(logo_path, qrCodeText, appName) {");
                s.AppendLine("    var hebcaClient = new HebcaSvsClient({");
                s.AppendLine("        alertWhenTimeout: false, logoSrc: logo_path, serverUrl: qrCodeText, appName: appName,");
                // On success the signed data is handed to window.EpLogin; on failure
                // window.EpLogin is called with an empty string.
                s.AppendLine("        onLoginSuccess: function (signedData, userInfo) { window.EpLogin(signedData); },");
                s.AppendLine("        onLoginFailed: function (error) { window.EpLogin(''); }");
                s.AppendLine("    });");
                s.AppendLine("    hebcaClient.startLogin();");
                s.AppendLine("}");
                s.AppendLine("");
            }
            else
            {
                s.AppendLine("");
                // In this branch the client script is fetched on every run, whether or not it was
                // loaded before.
                s.AppendLine("$.getScript('./HebcaSvsClient_1.02.9999_20201022.js', function () {");
                s.AppendLine("    EpLoginHebca(\"{0}\", \"{1}\", \"{2}\");");
                s.AppendLine("});");
                s.AppendLine("function EpLoginHebca(logo_path, qrCodeText, appName) {");
                s.AppendLine("    var hebcaClient = new HebcaSvsClient({");
                s.AppendLine("        alertWhenTimeout: false, logoSrc: logo_path, serverUrl: qrCodeText, appName: appName,");
                s.AppendLine("        onLoginSuccess: function (signedData, userInfo) { window.EpLogin(signedData); },");
                s.AppendLine("        onLoginFailed: function (error) { window.EpLogin(''); }");
                s.AppendLine("    });");
                s.AppendLine("    hebcaClient.startLogin();");
                s.AppendLine("}");
                s.AppendLine("");
            }
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder s = new StringBuilder();
            // {13} stays as a literal placeholder in the returned text.
            s.AppendLine("EpLogin(\"{13}\");");
            s.AppendLine("");
            return s;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; EpClientAxdName likewise returns an empty string.
            StringBuilder s = new StringBuilder();
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "BJCA";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string text)
        {
            // Returns 2 without looking at the text.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
    }
}
