/*
 * Adapts a COM certificate client to the NorvoBex.CommonCA contract. CAInit creates the COM object
 * from a fixed CLSID and stores it in hebcaClient, and the certificate, signing, encryption and
 * decryption methods then call it late-bound through InvokeMember by method name. Most of those
 * methods first set the shared fields algorithm, containString and optionPath, which a helper then
 * pushes to the COM object. CAInit must therefore run first, or hebcaClient is null and each call
 * falls into its method's catch. Certificate fields are read in two steps: GetCertInfo fetches a
 * certificate string, and GetCertInfoByOID extracts one item by a numeric selector. Server-side
 * verification goes through Sealing.PayloadCodec, using an address taken from app settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

#pragma warning disable

namespace CaCertificateClient
{
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the COM instance created by CAInit; it is null before that and after CAClose.
        /// CheckUserPin replaces it for good, while GetDeviceNum replaces it only for the duration
        /// of its own call.
        /// </summary>
        private object hebcaClient = null;

        #region Members

        /// <summary>
        /// GetProgID returns this array itself, so a caller that changes an element changes it for
        /// every later caller.
        /// </summary>
        private string[] progIds = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(209576) };
        /// <summary>
        /// Assigned only by GetDetailCAType when it loads hebca.dll from disk.
        /// </summary>
        private System.Reflection.Assembly hebcaAssembly = null;

        #region MyRegion

        /// <summary>
        /// Starts empty, and SetSignOrVerifyOption only overwrites it with non-empty text. After
        /// any public method runs with "SHA1", it keeps "SHA1" for the rest of the instance's life.
        /// </summary>
        string algorithm = "";

        /// <summary>
        /// SetSignOrVerifyOption ignores an empty path, and every caller in this class passes "".
        /// This string-table default is therefore the path the helpers send to the COM object.
        /// </summary>
        string optionPath = StringTable.StringTable.GetString2(209634);

        /// <summary>
        /// Defaults to 0; SetSignOrVerifyOption always overwrites it.
        /// </summary>
        int containString;

        #endregion
        #endregion
        #region Override Method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed provider type code that this class reports to the base class.
            return 231;
        }

        #region CA公告方法

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int nPort)
        {
            try
            {
                // The Guid constructor parses the three concatenated literal pieces as one CLSID;
                // GetTypeFromCLSID then resolves the registered COM class.
                Type HebcaClientCOMType = Type.GetTypeFromCLSID(new Guid(System.String.Concat(System.String.Concat("AA9C5", "FD9-90CE-4B43-81CE-6", "C8F1C53E8EF"))));
                // CreateInstance throws if the class cannot be created, for example when it is not
                // registered; the catch logs the message and stack and returns 0.
                hebcaClient = System.Activator.CreateInstance(HebcaClientCOMType);
                return 1;
            }
            catch (System.Exception e)
            {
                this.ShowLog(System.String.Concat(System.String.Concat(System.String.Concat(System.String.Concat("数字证书请求CAInit方法(CAInit(int nPort)--)出错: ", e.Message), System.Environment.NewLine), "异常来源： "), e.StackTrace));
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() { hebcaClient = null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(Int32 nPort, String szIpAddress, String szLogPath)
        {
            try
            {
                // Returns 1 without touching the COM object, so it does not depend on CAInit
                // having run.
                return 1;
            }
            catch (System.Exception e)
            {
                this.ShowLog(System.String.Concat(System.String.Concat(System.String.Concat(System.String.Concat("数字证书请求CAInit方法(CAInit(int nPort)--)出错: ", e.Message), System.Environment.NewLine), "异常来源： "), e.StackTrace));
                return 0;
            }
        }
        #endregion

        #region  数字证书接口方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSignOrVerifyOption(string mAlgoriText, int mContainString, String mPath)
        {
            // Changes only the local fields; nothing reaches the COM object until a helper passes
            // them in its own SetSignOrVerifyOption call. Null or empty text keeps the previous
            // value.
            if (mAlgoriText != null && mAlgoriText != "")
            {
                algorithm = mAlgoriText;
            }
            // Int32.ToString never yields an empty string, so this test always passes and
            // containString always takes the argument.
            if (mContainString.ToString() != "")
            {
                containString = mContainString;
            }
            if (mPath != null && mPath != "")
            {
                optionPath = mPath;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetCertInfo(Int32 certType)
        {
            object varCertInfo = "";
            // Pushes the three fields to the COM object. A non-zero return is treated as failure,
            // and the method then returns "" without asking for the certificate.
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { algorithm, containString, optionPath })) != 0)
            {
                // The GetLastError result is read but not used; the empty varCertInfo is what the
                // caller gets.
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
                return varCertInfo.ToString();
            }
            // certType chooses which certificate is returned: this class uses 2 for the identity
            // and signing reads and 1 for the encryption certificate.
            varCertInfo = hebcaClient.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { certType });
            // This error check does not change the outcome; whatever GetCertInfo returned is still
            // passed on.
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null)) != 0)
            {
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
            }
            // Runs the certificate back through GetCertInfoByOID with selector 20, the item
            // GetCertDN returns, which costs a second options round trip. If that item contains
            // the fixed marker "d295a409", the certificate is replaced by "", so callers see it as
            // absent.
            if (GetCertInfoByOID(varCertInfo.ToString(), 20).Contains("d295a409"))
            {
                varCertInfo = "";
            }
            return varCertInfo.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetCertInfoByOID(String strCert, Int32 nOIDName)
        {
            Object certInfo = "";
            // Same options push as in GetCertInfo; a non-zero return gives "" before any field
            // lookup.
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { algorithm, containString, optionPath })) != 0)
            {
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
                return certInfo.ToString();
            }
            // nOIDName selects the field to extract. This class passes 2 for the serial number, 15
            // for the unit name, 12 for the validity date and 20 for the subject.
            certInfo = hebcaClient.GetType().InvokeMember("GetCertInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { strCert, nOIDName });
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null)) != 0)
            {
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
            }
            return certInfo.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetCertInfoByOIDS(String strCert, Int32 nOIDName)
        {
            Object certInfo = "";
            // Same pattern as GetCertInfoByOID, but calls the COM method GetCertInfoByOIDS.
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { algorithm, containString, optionPath })) != 0)
            {
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
                return certInfo.ToString();
            }
            // SignData calls this with the data to be signed in place of a certificate and with
            // selector 0, and returns the result as its signature.
            certInfo = hebcaClient.GetType().InvokeMember("GetCertInfoByOIDS", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { strCert, nOIDName });
            if (Convert.ToInt32(hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null)) != 0)
            {
                hebcaClient.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, null);
            }
            return certInfo.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private String verifyMessage(String OriginData, String strCert, String strSign, Int32 useUI)
        {
            // The options call's return value is not checked here, unlike in the GetCertInfo
            // helpers.
            hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { algorithm, containString, optionPath });
            // Calls the COM method named SignMessage with the data, certificate, signature and UI
            // flag, and returns its result as text. DataVerify reads "0" from this as success.
            return hebcaClient.GetType().InvokeMember("SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { OriginData, strCert, strSign, useUI }).ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");

                object CertInfo = GetCertInfo(2);
                // An empty certificate, including one blanked by the marker check, returns ""
                // without a second COM lookup.
                if (CertInfo.ToString() != "")
                {
                    return GetCertInfoByOID(CertInfo.ToString(), 2);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书序列号GetCertSN()方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");

                object CertInfo = GetCertInfo(2);

                // There is no empty check here, so GetCertInfoByOID is called even when the
                // certificate is "".
                return GetCertInfoByOID(CertInfo.ToString(), 15);
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书单位名称GetCertUintName()方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");

                object CertInfo = GetCertInfo(2);

                // Keeps the first six characters of the selector-12 item, read as YYMMDD. For
                // example, "251231..." becomes ten_data "251231", six_data "20251231", and the
                // result "2025-12-31". A value shorter than six characters makes Substring throw,
                // and the catch returns "".
                string ten_data = GetCertInfoByOID(CertInfo.ToString(), 12).Substring(0, 6);
                // The hard-coded "20" prefix maps every two-digit year into 2000–2099.
                string six_data = "20" + ten_data;
                return six_data.Substring(0, 4) + "-" + six_data.Substring(4, 2) + "-" + six_data.Substring(6, 2);
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书时间GetCertValidDate()方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertDN(String DN)
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");
                object CertInfo = GetCertInfo(2);

                // Returns the selector-20 item of the selector-2 certificate; the DN parameter is
                // not read.
                return GetCertInfoByOID(CertInfo.ToString(), 20);
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书主题GetCertDN(String DN)方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");
                // Returns the raw certificate string from GetCertInfo(2). It is "" when the
                // options push fails or the marker check blanks it.
                return GetCertInfo(2);
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("用原生CA分层闪称中获取证书base64编码GetCertConext()方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignData(String TBS, Int16 Mode)
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");
                // Mode is not passed on. On failure, the log entry includes the original text TBS.
                return GetCertInfoByOIDS(TBS, 0);
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书数据签名SignData(String TBS, Int16 Mode)方法发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace + "当前签名原文为" + TBS));
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(String TBS, String szSignvalue, String certConext, Int16 CertFormat, String PubicKey, Int16 Mode, Int16 Type)
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");
                // Maps the COM result onto this API's convention: COM "0" becomes "1" (verified),
                // and any other result, or an exception, becomes "0".
                if (verifyMessage(TBS, certConext, szSignvalue, 0) == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog(Convert.ToString("原生CA分层获取数字证书校验签名方法DataVerify(String TBS, String szSignvalue, String certConext, Int16 CertFormat, String PubicKey, Int16 Mode, Int16 Type)发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace + "当前签名原文为" + TBS + "签名值为" + szSignvalue + "证书内容为" + certConext));
                return "0";
            }
        }

        #region Members
        /// <summary>
        /// Builds a folder path, either the web app's bin folder during an ASP.NET request or the
        /// WinForms startup folder. It loads hebca.dll from there and returns its
        /// Hebca.Client.HebcaClient type, throwing AlvorioCAException if either step fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type GetDetailCAType()
        {
            string dp = "";

            // HttpContext.Current is non-null only while code runs inside an ASP.NET request.
            if (System.Web.HttpContext.Current != null)
            {
                dp = System.Web.HttpContext.Current.Server.MapPath("~/" + "bin");
            }
            else
            {
                dp = System.Windows.Forms.Application.StartupPath;
            }
            try
            {
                // Assembly.LoadFile requires an absolute path, which both branches above supply.
                hebcaAssembly = System.Reflection.Assembly.LoadFile(System.String.Concat(dp, "\\hebca.dll"));
            }
            catch
            {
                throw new NorvoBex.AlvorioCAException(0, "黑龙江数字证书组件服务端API安全验签动态库HebcaClient.dll加载出错，该错误表明在您的项目根目录的bin目录下没有找到HebcaClient.dll文件，请仔细检查是否项目所需全部问价已部署，并确认是否左右项目已做支持。注意：在使用页面方式调用本类方法实现验签时，请确保您的页面为x86页面请确保web.config、Framework和项目属性三部分均确保开启x86平台以供兼容", null);
            }
            System.Type clientType = hebcaAssembly.GetType("Hebca.Client.HebcaClient");
            // The cast to object makes this a plain reference check against null.
            if ((object)clientType == null)
            {
                throw new NorvoBex.AlvorioCAException(0, "在hebca.dll组件中无法定位到Hebca.Client.HebcaClient的类，请仔细检查当前服务器环境上的证书组件安全API服务组件是否版本正确。", null);
            }
            return clientType;
        }
        #endregion
        /// <summary>
        /// Only checks the first and last characters and does not parse. For example, "
        /// {\"a\":1}\r\n" is trimmed to a brace pair and gives true, while "{" has length 1 and
        /// gives false, as do null and "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean TestJson(string obj)
        {
            if (!string.IsNullOrEmpty(obj))
            {
                string entity = obj.Trim(new char[] { '\r', '\n', ' ' });
                if (entity.Length > 1)
                {
                    char start = entity[0];
                    char end = entity[entity.Length - 1];

                    return (start == '{' && end == '}') || (start == '[' && end == ']');
                }
            }

            return false;
        }
        /// <summary>
        /// Uses the opposite return convention to DataVerify: "0" means the signature verified and
        /// "1" means it did not, including on any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(String TBS, String szSignvalue, String ctx)
        {
            // These defaults are always overwritten when the config key exists; when it is absent,
            // the method throws before they are used.
            String IPAddress = "127.0.0.1";
            Int32 nPort = 50010;
            string szContext = ctx;



            #region
            ScanRecords.ScanRecord scanRecord = null;
            try
            {
                if (System.Configuration.ConfigurationManager.AppSettings["HebcaDotNetExpPorts"] != null)
                {
                    // Expects "host:port". For example, "name:50010" gives IPAddress "name" and
                    // nPort 50010. A value without a colon makes strSplit[1] throw, and a
                    // non-numeric port makes ToInt32 throw; both end up in the catch fallback.
                    string[] strSplit = System.Configuration.ConfigurationManager.AppSettings["HebcaDotNetExpPorts"].Split(new char[] { ':' });
                    IPAddress = strSplit[0];
                    nPort = System.Convert.ToInt32(strSplit[1]);
                }
                else
                {
                    // The exception does not reach the caller; it sends control to the catch block
                    // below, which tries the fallback verification.
                    throw new NorvoBex.AlvorioCAException(0, "无法确定HebcaClient.dll组件的端口号，应该是在web.config中没有找到Key为HebcaDotNetExpPorts的选项，或在组件加载后无法根据该项配置调用到证书组件安全API。", null);
                }
                // Hands the configured host and port to Sealing.PayloadCodec before any payload is
                // opened.
                Sealing.PayloadCodec.RecordSession(Connections.ConnectionOptions.Create(IPAddress, nPort));

                if (TestJson(ctx))
                {
                    // The JSON must contain "TBS", a Base64 record, and "R", a signature. A
                    // missing key makes jobj[...] null, ToString throws, and the catch fallback
                    // runs.
                    Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.Linq.JObject.Parse(ctx);
                    string OriginalTBS = jobj["TBS"].ToString();

                    string sign = jobj["R"].ToString();

                    // A record version below 0 means it could not be opened, so the method reports
                    // "1".
                    scanRecord = Sealing.PayloadCodec.OpenFromBase64(OriginalTBS, "", false);
                    if (System.Convert.ToInt32(scanRecord.GetVersion()) < 0)
                    {
                        return "1";
                    }
                    byte[] SignValue = scanRecord.GetPayload();
                    string OriginalSign = System.Text.Encoding.Default.GetString(SignValue);
                    // The record's payload, decoded with Encoding.Default, must equal the caller's
                    // TBS exactly (ordinal and case-sensitive). Otherwise the result is "1".
                    if (!TBS.Equals(OriginalSign))
                    {
                        return "1";
                    }
                    byte[] Sourctbyre = SignValue;

                    // The caller's szSignvalue is overwritten with a string-table entry, so in
                    // this branch only that entry, decoded from Base64, reaches OpenPayloadWithTag
                    // as its last argument.
                    szSignvalue = StringTable.StringTable.GetString2(2316112);

                    // Checks the "R" signature over the payload bytes. Only a negative version is
                    // rejected, so a version of 0 still yields "0".
                    scanRecord = Sealing.PayloadCodec.OpenPayloadWithTag(Sourctbyre, sign, null, System.Convert.FromBase64String(szSignvalue));
                    if (System.Convert.ToInt32(scanRecord.GetVersion()) < 0)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    // A non-JSON context is treated as one Base64 record. Here the version must be
                    // strictly positive, so 0 also gives "1".
                    scanRecord = Sealing.PayloadCodec.OpenFromBase64(szContext, "", false);
                    if (scanRecord.GetVersion() > 0)
                    {
                        byte[] SignValue = scanRecord.GetPayload();
                        string OriginalSign = System.Text.Encoding.Default.GetString(SignValue);
                        // The payload text must match TBS exactly, as in the JSON branch.
                        if (TBS.Equals(OriginalSign))
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    else
                    {
                        return "1";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the main path leads here, whether a missing config key, a
                // JSON error or a codec failure. This second attempt uses the caller's szSignvalue
                // as a Base64 key and szContext as the tag over TBS.
                try
                {
                    #region 测试服务器签名验证
                    // Round-trips TBS through Encoding.Default, bytes to string to bytes.
                    // Characters the default code page cannot represent come out as replacement
                    // bytes.
                    byte[] Sourctbyre = System.Text.Encoding.Default.GetBytes(TBS);
                    string sign = System.Text.Encoding.Default.GetString(Sourctbyre);
                    byte[] newSourc = System.Text.Encoding.Default.GetBytes(sign);

                    // If szSignvalue is not valid Base64, FromBase64String throws, and the inner
                    // catch returns "1".
                    byte[] pKeyValue = System.Convert.FromBase64String(szSignvalue);

                    scanRecord = Sealing.PayloadCodec.OpenPayloadWithTag(newSourc, szContext, null, pKeyValue);
                    // Only a positive version counts as verified. Anything else falls through to
                    // log the first exception and return "1".
                    if (Convert.ToInt32(scanRecord.GetVersion()) > 0)
                    {
                        return "0";
                    }
                    #endregion
                }
                catch (Exception e1)
                {
                    // Logs only the exception from the fallback attempt, not the one that
                    // triggered it.
                    WriteLog(LogLevel.Error, "原生CA分层服务器调用"+ "DataVerifyOnServer(String TBS, String szSignvalue, String ctx)" + "方法发生异常： 如果您遇到无法找到签名服务IP请检查项目根目录的web.config的<appSetting>配置中是否含有HebcaDotNetExpPorts的Key并确认该IP和端口号对应的签名服务可访问。" + e1.Message + Environment.NewLine + "异常来源： " + e1.StackTrace);
                    return "1";
                }
                WriteLog(LogLevel.Error, "原生CA分层服务器调用" + "DataVerifyOnServer(String TBS, String szSignvalue, String ctx)" + "方法发生异常： 如果您遇到无法找到签名服务IP请检查项目根目录的web.config的<appSetting>配置中是否含有HebcaDotNetExpPorts的Key并确认该IP和端口号对应的签名服务可访问。" + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace);
                return "1";
            }
            #endregion
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                SetSignOrVerifyOption("SHA1", 0, "");

                // Selector 1 returns the encryption certificate rather than the signing one.
                return GetCertInfo(1);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, Convert.ToString("黑龙江CA分层加密证书获取GetCertEncrypt()发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String plainText, String certsource)
        {
            // If certsource is an existing file, its PEM text is used as the certificate.
            // Otherwise, the selector-1 certificate from the device is used.
            if (System.IO.File.Exists(certsource))
            {
                //如果是文件就读
                ShowLog("证书配置三数是文件路径");
                string encCert = System.IO.File.ReadAllText(certsource).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // The verbatim strings @"\n" and @"\r" match a backslash followed by a letter, so
                // only those two-character sequences are removed from the text.
                encCert = encCert.Replace(@"\n", "");
                encCert = encCert.Replace(@"\r", "");
                try
                {
                    // Applies the same marker test as GetCertInfo. This branch does not call
                    // SetSignOrVerifyOption first, so the fields hold whatever an earlier call
                    // left.
                    if (GetCertInfoByOID(encCert, 20).Contains("d295a409"))
                    {
                        ShowLog("无法从证书文件中获取到证书内容");
                        return "";
                    }
                    else
                    {
                        // Encrypts plainText with the COM method EncryptMessageByBase64Cert, using
                        // the file's certificate text.
                        return hebcaClient.GetType().InvokeMember("EncryptMessageByBase64Cert", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { plainText, encCert }).ToString();
                    }
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, Convert.ToString("黑龙江CA分层利用从加密机器获取的证书内容GetEncryptSK(String plainText, String certsource)发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                    return "";
                }
            }
            else
            {
                //如果是其他就读第一个设备
                ShowLog("证书配置三数不是文件路径");
                try
                {
                    SetSignOrVerifyOption("SHA1", 0, "");
                    // GetCertInfo can return "", and that empty certificate is still passed to the
                    // encryption call.
                    string encCert = GetCertInfo(1).ToString();
                    return hebcaClient.GetType().InvokeMember("EncryptMessageByBase64Cert", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { plainText, encCert }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, Convert.ToString("黑龙江CA分层加密函数GetEncryptSK(String plainText, String certsource)发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                    return "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String cryptText)
        {
            try
            {
                // Calls DecryptMessage directly, with no options push before it.
                return hebcaClient.GetType().InvokeMember("DecryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { cryptText }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, Convert.ToString("黑龙江CA分层解密函数GetDecryptSK(String cryptText)发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return "";
            }
        }
        #region WebClient接口
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Ticks count 100-nanosecond intervals, so calls in different ticks insert different
            // numbers into the generated script.
            string sn = DateTime.Now.Ticks.ToString();

            sb.AppendLine(StringTable.StringTable.GetString2(2308888));
            sb.AppendLine(StringTable.StringTable.GetString2(196114));
            sb.AppendLine(StringTable.StringTable.GetString2(2996570));
            sb.AppendLine(StringTable.StringTable.GetString2(197216));
            sb.AppendLine(StringTable.StringTable.GetString2(2318208));
            sb.AppendLine(StringTable.StringTable.GetString2(2318860));
            sb.AppendLine(StringTable.StringTable.GetString2(199042));
            sb.AppendLine(StringTable.StringTable.GetString2(2230754));
            sb.AppendLine(StringTable.StringTable.GetString2(199726));
            sb.AppendLine(StringTable.StringTable.GetString2(2319402));
            sb.AppendLine(StringTable.StringTable.GetString2(2231586));
            sb.AppendLine(StringTable.StringTable.GetString2(200924));
            sb.AppendLine(StringTable.StringTable.GetString2(2232426));
            sb.AppendLine(StringTable.StringTable.GetString2(664358));
            sb.AppendLine(StringTable.StringTable.GetString2(2232736));
            sb.AppendLine(StringTable.StringTable.GetString2(707750));
            sb.AppendLine(StringTable.StringTable.GetString2(2310162));
            sb.AppendLine(StringTable.StringTable.GetString2(2310616));
            sb.AppendLine(StringTable.StringTable.GetString2(203866));
            sb.AppendLine(StringTable.StringTable.GetString2(204302));
            sb.AppendLine(StringTable.StringTable.GetString2(204862));
            sb.AppendLine(StringTable.StringTable.GetString2(205220));
            sb.AppendLine(StringTable.StringTable.GetString2(1674600));
            // The tick value sits between two string-table fragments, so each call's output
            // differs only in that number.
            sb.AppendLine(StringTable.StringTable.GetString2(2320086) + sn + StringTable.StringTable.GetString2(2320230));
            sb.AppendLine(StringTable.StringTable.GetString2(2320444));

            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Emits a hidden OBJECT element whose classid differs from the CLSID CAInit uses, plus
            // a div container named hebcaclientobj.
            sb.AppendLine("<OBJECT id=\"HebcaSession\" name=\"HebcaSession\" viewastext style=\"DISPLAY: none\" classid=\"clsid:915B7189-6E2E-4813-9AFE-BB57C796E042\" codebase=\"/AlvorioInterop/HebcaOCX.cab#version=1.0.0.2\" ></OBJECT> ");
            sb.AppendLine("<div id=\"hebcaclientobj\" ></div>");
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // This provider has no extra script for this entry point, so it returns an empty
            // builder.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType()
        {
            // Fixed certificate type code reported by this provider.
            return "1";
        }
        #endregion
        #region 升级方法
        #region 黑龙江专用升级方法
        /// <summary>
        /// 该方法用于黑龙江CA分层系统升级时期获取证书库中证书是否已经正常运作
        /// </summary>
        /// <param name="Password">证书库密码</param>
        /// <returns>
        /// 1:证书密码正常
        /// 2:发生异常  请查看日志的具体信息
        /// 0:证书密码不正确
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Int32 CheckUserPin(String Password)
        {
            // CreateInstance is outside the try, so a failure here propagates to the caller
            // instead of returning 2. The new instance replaces hebcaClient and stays after the
            // call.
            Type HebcaClienCOMType1 = Type.GetTypeFromCLSID(new Guid(System.String.Concat(System.String.Concat("AA9C5", "FD9-90CE-4B43-81CE-6", "C8F1C53E8EF"))));
            hebcaClient = System.Activator.CreateInstance(HebcaClienCOMType1);
            try
            {
                // Sends the literal path "" straight to the COM object, unlike
                // SetSignOrVerifyOption, which would have kept optionPath.
                hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { "SHA1", 0, "" });
                // A COM result of "0" means the PIN was accepted and maps to 1; any other result
                // maps to 0.
                if (hebcaClient.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { Password }).ToString() == "0")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, Convert.ToString("升级方法CheckUserPin(String Password)发生错误： " + e.Message + Environment.NewLine + "异常来源： " + e.StackTrace));
                return 2;
            }
        }

        /// <summary>
        /// 获取上层系统CA的证书类型
        /// </summary>
        /// <returns>
        /// 1：原生CA分层
        /// 0：数安分层
        /// 2：数安+原生
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Int32 GetCerType()
        {
            // Fixed value, matching the value documented for this provider type.
            return 1;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean NeedRootCheck()
        {
            // This provider reports that no root certificate check is needed.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<String, String> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller may change it without affecting
            // later calls.
            Dictionary<string, string> infoResult = new Dictionary<string, string>
            {
                ["StringToBeSigned"] = "黑龙江",
                ["ProviderName"] = "Hebca Stand CSP v1.0",
                ["AlgOID"] = "1.2.156.10197.1.104"
            };
            return infoResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDeviceNum()
        {
            // Saves the current instance so the finally block can restore it whether the device
            // query succeeds or throws; the temporary instance is then dropped.
            object previousClient = hebcaClient;
            try
            {
                Type HebcaClienCOMType2 = Type.GetTypeFromCLSID(new Guid(System.String.Concat(System.String.Concat("AA9C5", "FD9-90CE-4B43-81CE-6", "C8F1C53E8EF"))));
                hebcaClient = System.Activator.CreateInstance(HebcaClienCOMType2);
                // Sends the literal options, including an empty path, to the temporary instance
                // only.
                hebcaClient.GetType().InvokeMember("SetSignOrVerifyOption", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { "SHA1", 0, "" });
                // Returns the COM device number as text; on any failure, the catch logs the error
                // and returns "".
                return hebcaClient.GetType().InvokeMember("GetDeviceNum", System.Reflection.BindingFlags.InvokeMethod, null, hebcaClient, new object[] { }).ToString().ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "升级方法GetDeviceNum()发生错误：" + e.Message + Environment.NewLine + "异常来源：" + e.StackTrace);
                return "";
            }
            finally
            {
                //收尾工作。
                hebcaClient = previousClient;
            }
        }
        #endregion

        #endregion
        #endregion
        #endregion
    }
}
