/*
 * Wraps a COM control, created from a fixed CLSID, and a device-certificate object it hands out,
 * for a certificate-authority base class. All calls go through late-bound reflection
 * (InvokeMember), and results are converted with ToString. For most results the string "0" from
 * the control means success. The normal order is: CAInit stores the control in caControl, CertInit
 * fetches the device object into deviceCert, and the getters, signing and encryption then read
 * those two fields. Calling out of order makes GetType() throw on a null field, and each method
 * catches that and returns its failure value (0, "0", "1" or ""). DataVerifyOnServer can create
 * and initialise the control itself. The class also emits the browser script and object tag that
 * drive the same control on the client.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Security.Cryptography;

namespace CertificateAdapter3
{
    class CertAuthorityAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to two fixed strings; GetProgID returns this same array instance,
        /// so a caller that edits it changes what later calls see.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound instance of the COM control. It is set by CAInit, or lazily by
        /// DataVerifyOnServer, and set to null by CAClose; every method that calls through it needs
        /// it to be non-null first.
        /// </summary>
        private object caControl;
        /// <summary>
        /// Device-certificate object from the control's getDevCert. CertInit, DataVerify and
        /// DataVerifyOnServer each replace it, so the getters read whichever object was fetched
        /// last.
        /// </summary>
        private object deviceCert;
        /// <summary>
        /// Returns the fixed value 98 without touching the control or any state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 98;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Resolves the COM class from its CLSID and instantiates it. It returns 1 on success; if
        /// the class is not registered or creation fails, it logs the exception and returns 0, and
        /// caControl keeps its previous value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                Type controlType = Type.GetTypeFromCLSID(new Guid("CDAD357C-8D94-4190-8AED-872D698F19CF"));
                caControl = Activator.CreateInstance(controlType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】CAInit方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only drops the two references, so the COM wrappers are freed whenever the runtime
        /// collects them. Until CAInit runs again, every method except DataVerifyOnServer hits a
        /// null field and returns its failure value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            caControl = null;
            deviceCert = null;
        }
        /// <summary>
        /// Returns 1 only when SetPin on the control gives "0" and getDevCert then gives a non-null
        /// object. It returns 0 in every other case, including a null caControl (CAInit not run) or
        /// a null SetPin result, because both throw inside the try.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certInfo, string pin)
        {
            try
            {
                // The boxed integer -1 is the only argument passed to SetPin; the result is
                // compared as text, so a numeric 0 and the string "0" both count as success.
                if (caControl.GetType().InvokeMember("SetPin", BindingFlags.InvokeMethod, null, caControl, new object[]
                {
                    -1
                }).ToString() == "0")
                {
                    // Stored even when the method returns 0, so on that path deviceCert ends up
                    // null.
                    deviceCert = caControl.GetType().InvokeMember("getDevCert", BindingFlags.InvokeMethod, null, caControl, null);
                    if (deviceCert != null)
                    {
                        return 1;
                    }
                    return 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】CertInit方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Returns the text form of the device object's getSerialNumber. If deviceCert is null or
        /// the call fails, it logs and returns "", which callers cannot tell apart from an empty
        /// serial.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return deviceCert.GetType().InvokeMember("getSerialNumber", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertSN方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Same pattern as GetCertSN but reads getOrgName from the stored device object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return deviceCert.GetType().InvokeMember("getOrgName", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertUnitName方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads getNotAfter from the stored device object. If the control returns a date value
        /// rather than text, ToString formats it with the current culture.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return deviceCert.GetType().InvokeMember("getNotAfter", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertValidDate方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the device object's getComName result as text, or "" after logging on any
        /// failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                return deviceCert.GetType().InvokeMember("getComName", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertDN方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 得到证书内容
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Reads getSignCert from the stored device object; GetCertEncrypt reads getEncCert
                // from that same object.
                return deviceCert.GetType().InvokeMember("getSignCert", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertText方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Only caControl is used here, so this works once CAInit has succeeded and does not depend
        /// on deviceCert. The control's SignHash result is returned as text, or "" on failure, and
        /// the failure log includes the input data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signType)
        {
            try
            {
                return caControl.GetType().InvokeMember("SignHash", BindingFlags.InvokeMethod, null, caControl, new object[]
                {
                    data
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】SignData方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace +
                    "【时代数安CA】SignData签名信息为:" + data);
                return "";
            }
        }
        /// <summary>
        /// Fetches a fresh device object and asks it to check the signature with
        /// VerifySignHash(data, signature). The return convention is "1" when the control answers
        /// "0" and "0" for any other answer or exception. For example, a control reply of "0" makes
        /// this method return "1".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string dataLength, string signature, short verifyType, string certText, short optionA, short optionB)
        {
            try
            {
                // Replacing deviceCert here means later calls to GetCertSN and the other getters
                // read this new object, not the one from CertInit.
                deviceCert = caControl.GetType().InvokeMember("getDevCert", BindingFlags.InvokeMethod, null, caControl, null);
                if (deviceCert.GetType().InvokeMember("VerifySignHash", BindingFlags.InvokeMethod, null, deviceCert, new object[]
                {
                    data,
                    signature
                }).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                "【时代数安CA】DataVerify方法出现异常：" + ex.Message + Environment.NewLine +
                "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace +
                "【时代数安CA】原文为:" + data +
                "【时代数安CA】原文长度为:" + dataLength +
                "【时代数安CA】签名信息为：" + signature);
                return "0";
            }
        }
        /// <summary>
        /// Uses the opposite convention from DataVerify: "0" means the signature verified and "1"
        /// covers every failure, including exceptions. It does not need CAInit, because it creates
        /// the control when caControl is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
            try
            {
                if (caControl == null)
                {
                    // Lazy creation uses the same CLSID as CAInit, and the instance is kept in
                    // caControl for later calls.
                    Type controlType = Type.GetTypeFromCLSID(new Guid("CDAD357C-8D94-4190-8AED-872D698F19CF"));
                    caControl = Activator.CreateInstance(controlType);
                }
                string basePath = "";
                if (HttpContext.Current != null)
                {
                    // In a web request, MapPath with a relative name resolves against the current
                    // request's folder, so GetDirectoryName yields that physical folder.
                    basePath = Path.GetDirectoryName(HttpContext.Current.Server.MapPath("VBScript.EncodeDecode.dll"));
                }
                else
                {
                    // Outside a web request, falls back to the folder of the executable that
                    // started the process.
                    basePath = Application.StartupPath;
                }
                //初始化
                if (caControl.GetType().InvokeMember("Init", BindingFlags.InvokeMethod, null, caControl, new object[]
                {
                    basePath + "/_enhancers.dll",
                    "_config.ini"
                }).ToString() == "0")
                {
                    // Init is called on every invocation, even when the control already existed,
                    // and this branch runs only when it returned "0".
                    deviceCert = caControl.GetType().InvokeMember("getDevCert", BindingFlags.InvokeMethod, null, caControl, null);
                    // The caller-supplied certificate text is imported into the freshly fetched
                    // device object before verification.
                    if (deviceCert.GetType().InvokeMember("ImportCert", BindingFlags.InvokeMethod, null, deviceCert, new object[]
                    {
                        cert
                    }).ToString() == "0")
                    {
                        if (deviceCert.GetType().InvokeMember("VerifySignHash", BindingFlags.InvokeMethod, null, deviceCert, new object[]
                        {
                            data,
                            signature
                        }).ToString() == "0")
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    // ImportCert answered something other than "0", so verification is skipped.
                    return "1";
                }
                // Init answered something other than "0".
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】DataVerifyOnServer方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Returns getEncCert from the stored device object as text, or "" after logging on
        /// failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return deviceCert.GetType().InvokeMember("getEncCert", BindingFlags.InvokeMethod, null, deviceCert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetCertEncrypt方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// With an existing certificate file, it imports that certificate into deviceCert and then
        /// encrypts. With no such file (File.Exists is false for a null path too), it encrypts with
        /// whatever certificate deviceCert already holds. The file read sits outside any try, so
        /// I/O errors reach the caller rather than producing "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certPath)
        {
            string encryptedKey = "";
            if (System.IO.File.Exists(certPath))
            {
                ShowLog("读取密钥。");
                // Strips the PEM markers, then CRLF pairs and then bare LFs. For example,
                // "-----BEGIN CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----"
                // becomes "AAAABBBB"; a lone CR would remain.
                string certBase64 = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r\n", "");
                certBase64 = certBase64.Replace("\n", "");
                try
                {
                    // The import acts on the shared deviceCert, which the certificate getters also
                    // read. If ImportCert does not return "0", encryptedKey stays "" and that is
                    // returned.
                    if (deviceCert.GetType().InvokeMember("ImportCert", BindingFlags.InvokeMethod, null, deviceCert,
                        new object[] { certBase64 }).ToString() == "0")
                    {
                        encryptedKey = deviceCert.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, deviceCert, new object[] { data }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error,
                        "【时代数安CA】GetEncryptSK方法出现异常：" + ex.Message + Environment.NewLine +
                        "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    // Uses deviceCert as left by the last CertInit, DataVerify or
                    // DataVerifyOnServer call; a null deviceCert ends in the catch and returns "".
                    encryptedKey = deviceCert.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, deviceCert, new object[] { data }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error,
                        "【时代数安CA】GetEncryptSK方法出现异常：" + ex.Message + Environment.NewLine +
                        "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                    return "";
                }
            }
            return encryptedKey;
        }
        /// <summary>
        /// Forwards the data to the control's own GetDecryptSK method on caControl, not deviceCert,
        /// and returns its text or "" on failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                return caControl.GetType().InvokeMember("GetDecryptSK", BindingFlags.InvokeMethod, null, caControl, new object[] { data }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    "【时代数安CA】GetDecryptSK方法出现异常：" + ex.Message + Environment.NewLine +
                    "【时代数安CA】出现异常堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds the client-side script that works with the object tag from EpClientObj, whose id
        /// is obj.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            if (UseCustomLayOut)
            {
                // The focus helpers forward focus and blur to the obj element and ignore any error
                // the control raises.
                script.AppendLine("function OnGotFocus() {");
                script.AppendLine("try { ");
                script.AppendLine("        \t\tobj.focus();");
                script.AppendLine("\t\t\t} catch (err) ");
                script.AppendLine("\t\t\t{");
                script.AppendLine("\t\t\t}\t\t\t");
                script.AppendLine("}");
                script.AppendLine("function OnLostFocus() {");
                script.AppendLine("try {");
                script.AppendLine("    \t\t\tobj.blur();");
                script.AppendLine("    \t\t   } catch (err) {");
                script.AppendLine("    \t\t   }  ");
                script.AppendLine("    \t\t   ");
                script.AppendLine("    }");
                // changepin asks the control to start a PIN change with SetPin(0) and stops at
                // once when ErrCode is nonzero.
                script.AppendLine("        function changepin() {");
                script.AppendLine("            obj.SetPin(0);");
                script.AppendLine("            if (obj.ErrCode != 0) {");
                script.AppendLine("                return false;");
                script.AppendLine("            }");
                // setTimeout with a string evaluates it in global scope, so changepinResult must
                // stay a global function with that exact name.
                script.AppendLine("            var tId = window.setTimeout(\"changepinResult()\", 500);");
                script.AppendLine("        }");
                // Polls every 500 ms until ProcessStatus equals 100; then it reads PinStatus and
                // calls AfterChangePIN to finish.
                script.AppendLine("        function changepinResult() {");
                script.AppendLine("            if (obj.ProcessStatus != 100) {");
                script.AppendLine("                var tId=window.setTimeout(\"changepinResult()\", 500);");
                script.AppendLine("                return false;");
                script.AppendLine("            }");
                script.AppendLine("            var sTxt;");
                script.AppendLine("            sTxt = obj.PinStatus;");
                script.AppendLine("            //alert(sTxt);");
                script.AppendLine("            obj.AfterChangePIN();");
                script.AppendLine("        }");
            }
            else
            {
                // Any function renamed here must still match the element id obj and the names the
                // page calls.
                script.AppendLine("function OnGotFocus() {");
                script.AppendLine("try { ");
                script.AppendLine("        \t\tobj.focus();");
                script.AppendLine("\t\t\t} catch (err) ");
                script.AppendLine("\t\t\t{");
                script.AppendLine("\t\t\t}\t\t\t");
                script.AppendLine("}");
                script.AppendLine("function OnLostFocus() {");
                script.AppendLine("try {");
                script.AppendLine("    \t\t\tobj.blur();");
                script.AppendLine("    \t\t   } catch (err) {");
                script.AppendLine("    \t\t   }  ");
                script.AppendLine("    \t\t   ");
                script.AppendLine("    }");
                script.AppendLine("        function changepin() {");
                script.AppendLine("            obj.SetPin(0);");
                script.AppendLine("            if (obj.ErrCode != 0) {");
                script.AppendLine("                return false;");
                script.AppendLine("            }");
                script.AppendLine("            var tId = window.setTimeout(\"changepinResult()\", 500);");
                script.AppendLine("        }");
                script.AppendLine("        function changepinResult() {");
                script.AppendLine("            if (obj.ProcessStatus != 100) {");
                script.AppendLine("                var tId=window.setTimeout(\"changepinResult()\", 500);");
                script.AppendLine("                return false;");
                script.AppendLine("            }");
                script.AppendLine("            var sTxt;");
                script.AppendLine("            sTxt = obj.PinStatus;");
                script.AppendLine("            //alert(sTxt);");
                script.AppendLine("            obj.AfterChangePIN();");
                script.AppendLine("        }");
            }
            return script;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // Embeds the same CLSID that CAInit instantiates on the server, with id obj so the
            // script from EpClientJS can reach it.
            script.AppendLine("\t\t<object id=\"obj\" classid=\"clsid:CDAD357C-8D94-4190-8AED-872D698F19CF\" type=\"application/x-oleobject\"");
            script.AppendLine("        ></object>");
            return script;
        }
        /// <summary>
        /// Returns an empty builder, so no extra script is added for this hook.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Returns an empty name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns the fixed text "63" without touching the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "63";
        }
        /// <summary>
        /// Returns the constant 2 and makes no call to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            return 2;
        }
        /// <summary>
        /// Returns the constant 1 regardless of state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Only fills progIds; no COM object is created here, so CAInit or DataVerifyOnServer must
        /// run before any control call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertAuthorityAdapter()
        {
            progIds = new string[]
            {
                "时代数安CA认证系统",
                "[时代数安CA]GetProgIDString"
            };
        }
    }
}
