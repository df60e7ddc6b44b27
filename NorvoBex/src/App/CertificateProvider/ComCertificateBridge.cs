/*
 * Adapts a COM security component to the NorvoBex.CommonCA contract by calling its methods through
 * late-bound reflection. The CLSID, the member names and the compared result values all come from
 * StringTable keys. Two fields hold the shared state: securityObject is created by CAInit, or
 * lazily by DataVerifyOnServer, and certificateObject is obtained from it by CertInit and replaced
 * by DataVerify. Callers must run CAInit, then CertInit, before the certificate getters, SignData
 * or GetEncryptSK. Each COM-backed member catches any exception, logs it at Fatal level and
 * returns a default (0, "" or a table entry), so an out-of-order call fails quietly rather than
 * throwing.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using ResourceStrings;

namespace App.CertificateProvider
{
    using StringTable = ResourceStrings.StringTable;
    /// <summary>
    /// Everything the COM component exposes is reached with Type.InvokeMember, so no interop
    /// assembly is referenced and a wrong member name only shows up at run time as a logged
    /// exception.
    /// </summary>
    class ComCertificateBridge : NorvoBex.CommonCA
    {
        /// <summary>
        /// Built once per instance from two table entries; GetProgID hands out this same array
        /// object, so a caller that changes an element changes what later calls return.
        /// </summary>
        string[] progIds = new string[] { StringTable.GetString(1564318), StringTable.GetString(2101694) };
        /// <summary>
        /// CA证书类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed value 98, independent of any COM state.
            return 98; 
        }
        /// <summary>
        /// Late-bound COM instance, null until CAInit succeeds or DataVerifyOnServer creates it,
        /// and set back to null by CAClose.
        /// </summary>
        object securityObject = null;
        /// <summary>
        /// 获取当前CA控件的ProgID信息
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// 初始化CA插件
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int d)
        {
            try
            {
                // new Guid throws FormatException for a malformed table entry and CreateInstance
                // throws if the CLSID is not registered; both land in the catch, so the method
                // returns 1 only when the object was created. The argument d is not used.
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(2093492)));
                securityObject = Activator.CreateInstance(comType);
                return 1;
            }
            catch (Exception ex)
            {
                // Every catch in this class logs in the same shape: a per-method prefix, the
                // exception message, a newline, a second fixed prefix and the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093568) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 【关闭CA插件】
        /// </summary>
        public override void CAClose()
        {
            // Only the managed references are dropped; Marshal.ReleaseComObject is not called, so
            // the COM objects go away when the runtime collects their wrappers. Later calls that
            // need either field then hit a NullReferenceException inside their try and return
            // their default.
            securityObject = null;
            certificateObject = null;
        }

        /// <summary>
        /// Certificate object returned by the component's member under key 2093628; written by
        /// CertInit and by every DataVerify call, and read by the getters and by GetEncryptSK.
        /// </summary>
        object certificateObject = null;

        /// <summary>
        /// 【初始化证书】
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int d, string certName, string userPin)
        {
            string result = null;

            try
            {
                // The component's method is called with the single argument -1 and its result is
                // turned into a string; a null result makes ToString throw, which is caught and
                // gives 0. The parameters d, certName and userPin are not passed on.
                result = securityObject.GetType().InvokeMember(StringTable.GetString(1164232), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { -1 }).ToString();
                // Only when the result equals table entry 4504 is the certificate fetched; on any
                // other result certificateObject keeps whatever an earlier call left in it.
                if (result == StringTable.GetString(4504))
                {
                    certificateObject = securityObject.GetType().InvokeMember(StringTable.GetString(2093628), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);

                    // Success here means only that a non-null object came back; no property of the
                    // certificate is checked.
                    if (certificateObject != null)
                        return 1;
                    return 0;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093660) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 【获取证书序列号】
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Each getter calls one no-argument method on certificateObject and returns its
                // ToString; before a successful CertInit the field is null, the exception is
                // caught and "" is returned.
                return certificateObject.GetType().InvokeMember(StringTable.GetString(2093692), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093706) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 【获取证书使用单位名】
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                return certificateObject.GetType().InvokeMember(StringTable.GetString(2093742), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093756) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 【获取证书有效期】
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                return certificateObject.GetType().InvokeMember(StringTable.GetString(834744), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093794) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 【获取证书DN】
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string d)
        {
            try
            {
                // The parameter d is ignored; the DN comes from the certificate held in
                // certificateObject.
                return certificateObject.GetType().InvokeMember(StringTable.GetString(2093834), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093856) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 【获取证书扩展信息】
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                return certificateObject.GetType().InvokeMember(StringTable.GetString(2093896), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093920) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 【数据签名】
        /// </summary>
        /// <returns></returns>
        public override string SignData(string d, short flag)
        {
            string signature = null;
            try
            {
                // Signs through securityObject rather than certificateObject, passing only d; flag
                // is not used. Any failure, including a null return, yields "".
                signature = securityObject.GetType().InvokeMember(StringTable.GetString(807074), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d }).ToString();
            }
            catch (Exception ex)
            {
                signature = "";
                // The log entry appends the input d after the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093962) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace + StringTable.GetString(32656)
                    + d);
            }
            return signature;
        }
        /// <summary>
        /// 【数据验签】
        /// </summary>
        /// <returns></returns>
        public override string DataVerify(string d, string e, string signedData, short option, string certData, short flag1, short flag2)
        {
            try
            {
                // Refetches the certificate and overwrites certificateObject, so the getters
                // called after DataVerify read this new object.
                certificateObject = securityObject.GetType().InvokeMember(StringTable.GetString(2093628), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                // Only d and signedData reach the COM verify call; e is used in the log text
                // alone, and option, certData, flag1 and flag2 are not used. A result equal to
                // entry 4504 returns entry 4400, and any other result, or an exception, returns
                // entry 4504.
                if (certificateObject.GetType().InvokeMember(StringTable.GetString(807286), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, new object[] { d, signedData }).ToString() == StringTable.GetString(4504))
                    return StringTable.GetString(4400);
                return StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2093988) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace + StringTable.GetString(32818)
                   + d + StringTable.GetString(32832) + e + StringTable.GetString(32854) + signedData);
                return StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// 【服务器签名验签】
        /// </summary>
        /// <returns></returns>
        public override string DataVerifyOnServer(string d, string certificate, string signedData)
        {
            string basePath = "";
            try
            {
                // Unlike the client-side members, this one creates securityObject itself when
                // CAInit has not run, and keeps an existing instance otherwise.
                if (securityObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(2093492)));
                    securityObject = Activator.CreateInstance(comType);
                }

                basePath = "";
                // HttpContext.Current is non-null only while an ASP.NET request is being served;
                // there the path comes from Server.MapPath, otherwise the WinForms executable's
                // folder is used.
                if (HttpContext.Current != null)
                {
                    basePath = HttpContext.Current.Server.MapPath(StringTable.GetString(337406));
                }
                else
                {
                    basePath = Application.StartupPath;
                }

                // basePath and the table entry are joined by plain string concatenation, not
                // Path.Combine, so any separator has to come from the entry itself.
                string result = securityObject.GetType().InvokeMember(StringTable.GetString(2094014), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] {
                                  basePath + StringTable.GetString(2094032), StringTable.GetString(2094058) }).ToString();
                if (result == StringTable.GetString(4504))
                {
                    // Uses a local certificate object, so server-side verification leaves the
                    // shared certificateObject untouched.
                    object verifyCertificate = securityObject.GetType().InvokeMember(StringTable.GetString(2093628), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                    // The caller's certificate string is loaded into that object before verifying;
                    // a load result other than entry 4504 stops the check.
                    result = verifyCertificate.GetType().InvokeMember(StringTable.GetString(2094078), System.Reflection.BindingFlags.InvokeMethod, null, verifyCertificate, new object[] { certificate }).ToString();
                    if (result == StringTable.GetString(4504))
                    {
                        result = verifyCertificate.GetType().InvokeMember(StringTable.GetString(807286), System.Reflection.BindingFlags.InvokeMethod, null, verifyCertificate, new object[] { d, signedData
                        }).ToString();
                        // Entry 4504 is returned only when all three COM calls return entry 4504;
                        // any other result at any step, or any exception, returns entry 4400.
                        if (result == StringTable.GetString(4504))
                            return StringTable.GetString(4504);
                        return StringTable.GetString(4400);
                    }
                    else
                        return StringTable.GetString(4400);
                }
                else
                    return StringTable.GetString(4400);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2094094) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);

                return StringTable.GetString(4400);
            }
        }
        /// <summary>
        /// 【获取证书加密公钥】
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same pattern as the other getters: "" whenever certificateObject is null or the
                // call fails.
                return certificateObject.GetType().InvokeMember(StringTable.GetString(2094126), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2094154) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 【获取证书加密私钥】
        /// </summary>
        /// <returns></returns>
        public override string GetEncryptSK(string data, string e)
        {
            string result = "";
            // File.Exists returns false for a null, empty or missing path, so such an e falls
            // through to the branch using the current certificate.
            if (System.IO.File.Exists(e))
            {
                ShowLog(StringTable.GetString(2094196));
                // Reading the file and the four replacements run before the try, so an I/O
                // exception from ReadAllText reaches the caller instead of being logged. Each
                // listed table entry is removed wherever it appears in the text.
                string certContent= System.IO.File.ReadAllText(e).Replace(StringTable.GetString(752), "").Replace(StringTable.GetString(810), "");
                certContent = certContent.Replace(StringTable.GetString(864), "");
                certContent = certContent.Replace(StringTable.GetString(870), "");

                try
                {
                    // The cleaned file text is loaded into the shared certificateObject; only a
                    // load result equal to entry 4504 leads to the call with data, and any other
                    // result leaves result as "".
                    string loadResult = certificateObject.GetType().InvokeMember(StringTable.GetString(2094078), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, new object[] { certContent }).ToString();
                    if(loadResult==StringTable.GetString(4504))
                    result = certificateObject.GetType().InvokeMember(StringTable.GetString(1715586), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, new object[] { data }).ToString();
                    
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2094228) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // With no file at e, the certificate most recently set by CertInit or DataVerify
                // is used.
                try
                {
                    result = certificateObject.GetType().InvokeMember(StringTable.GetString(1715586), System.Reflection.BindingFlags.InvokeMethod, null, certificateObject, new object[] { data }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2094262) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                    return "";
                }
            }
            return result;
        }

        /// <summary>
        /// 【解密私钥解密】
        /// </summary>
        /// <returns></returns>
        public override string GetDecryptSK(string d)
        {
            string decrypted = null;
            try
            {
                // Calls securityObject directly with d, so it needs CAInit but not CertInit; any
                // failure, including a null return, gives "".
                decrypted = securityObject.GetType().InvokeMember(StringTable.GetString(1458162), System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, StringTable.GetString(2094296) + ex.Message + Environment.NewLine + StringTable.GetString(2093600) + ex.StackTrace);
                decrypted = "";
            }
            return decrypted;
        }
        /// <summary>
        /// 调整CA客户端
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();

            // UseCustomLayOut is inherited. Both branches emit the same two opening lines and the
            // same five closing lines (keys 2096720 through 2098136) and differ only in the lines
            // between them.
            if (UseCustomLayOut)
            {
                // AppendLine adds Environment.NewLine after each table entry, so every entry
                // becomes its own line of the returned script.
                script.AppendLine(StringTable.GetString(2094326));
                script.AppendLine(StringTable.GetString(2094386));
                script.AppendLine(StringTable.GetString(2094916));
                script.AppendLine(StringTable.GetString(2095176));
                script.AppendLine(StringTable.GetString(2095432));
                script.AppendLine(StringTable.GetString(2095682));
                script.AppendLine(StringTable.GetString(2095936));
                script.AppendLine(StringTable.GetString(165020));
                script.AppendLine(StringTable.GetString(2096190));
                script.AppendLine(StringTable.GetString(1559188));
                script.AppendLine(StringTable.GetString(2096448));
                script.AppendLine(StringTable.GetString(2096720));
                script.AppendLine(StringTable.GetString(2097044));
                script.AppendLine(StringTable.GetString(2097312));
                script.AppendLine(StringTable.GetString(2097746));
                script.AppendLine(StringTable.GetString(2098136));
            }
            else
            {
                script.AppendLine(StringTable.GetString(2094326));
                script.AppendLine(StringTable.GetString(2094386));

                script.AppendLine(StringTable.GetString(2098380));
                script.AppendLine(StringTable.GetString(2098716));
                script.AppendLine(StringTable.GetString(2099050));
                script.AppendLine(StringTable.GetString(2099394));
                script.AppendLine(StringTable.GetString(2099746));
                script.AppendLine(StringTable.GetString(2100094));
                script.AppendLine(StringTable.GetString(2100378));
                script.AppendLine(StringTable.GetString(2100716));
                script.AppendLine(StringTable.GetString(2101058));

                script.AppendLine(StringTable.GetString(2096720));
                script.AppendLine(StringTable.GetString(2097044));
                script.AppendLine(StringTable.GetString(2097312));
                script.AppendLine(StringTable.GetString(2097746));
                script.AppendLine(StringTable.GetString(2098136));
            }
            return script;
        }

        /// <summary>
        /// 【调整CA客户端】
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();

            // Always the same two table entries, with no dependency on layout or COM state.
            script.AppendLine(StringTable.GetString(1561448));
            script.AppendLine(StringTable.GetString(2101478));

            return script;
        }

        /// <summary>
        /// 【调整CA客户端】
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();

            // Returns a new, empty builder on every call.
            return script;
        }

        public override string EpClientAxdName()
        {
            // No client component name is reported for this provider.
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed table entry 13234, independent of the loaded certificate.
            return StringTable.GetString(13234);
        }

        /// <summary>
        /// 校验CA密码
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override int CheckUserPin(string d)
        {
            // Always 2 for any d; no COM call is made and the PIN is not checked here.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// 
        /// 0：签名，1：加密，2：所有。
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed at 1 without asking the component or the loaded certificate.
            return 1;
        }
    }
}
