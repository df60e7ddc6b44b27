/*
 * Wraps a COM certificate component behind the CommonCA contract. The component is created from a
 * CLSID held in the string table, and every call to it is late-bound through InvokeMember. The COM
 * object lives in comInstance and is created lazily by EnsureComInstance. Most public methods
 * first call CertInit, which re-initializes the device and refreshes certContent, the cached
 * certificate that the info getters then query. After each device call, CheckError turns a failed
 * call into an empty string. Server-side verification reads host, port and mode from an app
 * setting, then uses SecurityUtil or a reflectively loaded assembly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using NorvoBex;
using NetworkTools;
using PinDialogs;
using SecurityHelpers;
using SignatureModels;
using StringResources;
using CaProviderBase = NorvoBex.CommonCA;

namespace CaCertificates
{
    using StringTable = StringResources.StringTable;
    /// <summary>
    /// 方正证书服务
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        public override int CAType()
        {
            return 254;
        }

        /// <summary>
        /// ProgIDs reported to callers; fixed by the constructor to two entries and never used here
        /// to create the COM object, which is created from a CLSID instead.
        /// </summary>
        string[] progIds;

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Set by LoadServiceType and read afterwards by VerifyWithSvrUtil to resolve further
        /// types, so LoadServiceType must run first in that path.
        /// </summary>
        System.Reflection.Assembly serviceAssembly;

        /// <summary>
        /// Late-bound COM object; null until EnsureComInstance runs, and reset to null by CAClose
        /// and by the device-number methods so the next call re-creates it.
        /// </summary>
        object comInstance = null;
        /// <summary>
        /// Last non-blank arguments passed to the COM init method; InitCertificate keeps the
        /// previous value whenever a blank one is supplied.
        /// </summary>
        string initName;
        string initOption;
        int initFlag;
        /// <summary>
        /// Certificate read during the last successful InitCertificate; if a later init fails, the
        /// old value (initially "") stays and is what the getters use.
        /// </summary>
        string certContent;

        /// <summary>
        /// Filled from the app setting on each DataVerifyOnServer call and read by the three
        /// verification helpers, so those helpers see whatever the last parse left.
        /// </summary>
        string serverHost;
        int serverPort;

        public ComCertificateProvider()
        {
            // An empty userPin means no PIN is cached; EnsureUserPin then prompts for one.
            userPin = "";
            initName = "";
            progIds = new string[]{"EPFZSDK4Dll.ESDKUtility", "EPFZSDKDll.clsAlvoRioHelper"};
            initOption = StringTable.GetString(369246);
            certContent = "";
            serverHost = "";
        }

        /// <summary>
        /// Returns 1 once the COM object exists, or 0 after logging if the CLSID lookup or
        /// activation throws; the argument is not used.
        /// </summary>
        public override Int32 CAInit(Int32 d)
        {
            try
            {
                EnsureComInstance();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return 0;
            }
        }

        public void EnsureComInstance()
        {
            // Only creates the object once; repeated calls reuse the same instance until something
            // sets the field back to null.
            if (comInstance == null)
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(3749866)));
                comInstance = Activator.CreateInstance(type);
            }
        }

        public override void CAClose()
        {
            comInstance = null;
        }

        /// <summary>
        /// Ignores all its arguments and always initializes with the fixed string-table name, flag
        /// 0 and an empty option, so the option set in the constructor stays in effect. Callers in
        /// this class discard its result, so a failed init just leaves the earlier certContent in
        /// place.
        /// </summary>
        public override Int32 CertInit(Int32 d, string y93e, string yzFe)
        {
            try
            {
                if (InitCertificate(StringTable.GetString(864614), 0, ""))
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                ShowLog("初始化接口异常！" + e.Message + Environment.NewLine + StringTable.GetString(354226) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Blank d or f leaves the previously stored name or option untouched. Initialization
        /// succeeds only when the COM init method returns 0. On any other code, a second COM call
        /// fetches error text for the log and the method returns false without touching
        /// certContent. On success the certificate is re-read with argument 2 and cached.
        /// </summary>
        bool InitCertificate(string d, Int32 e, string f)
        {
            try
            {
                EnsureComInstance();

                if (d != null && d != "")
                {
                    initName = d;
                }
                if (e.ToString() != "")
                {
                    initFlag = e;
                }
                if (f != null && f != "")
                {
                    initOption = f;
                }

                if (Convert.ToInt32(comInstance.GetType().InvokeMember(StringTable.GetString(354290), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { initName, initFlag, initOption })) != 0)
                {
                    object retInt = comInstance.GetType().InvokeMember(StringTable.GetString(354314), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, null);

                    ShowLog(StringTable.GetString(3749942) + retInt.ToString());

                    return false;
                }

                certContent = ReadCertificate(2);
                return true;
            }
            catch (Exception ex)
            {
                ShowLog("初始化证书时异常！" + ex.Message + Environment.NewLine + StringTable.GetString(3750006) + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// The argument is the result of the COM call just made. A non-zero status from the status
        /// method means that call failed; the error method is then invoked, its text discarded, and
        /// "" returned. Otherwise d is passed through. So "" from any caller can mean a device
        /// error.
        /// </summary>
        string CheckError(string d)
        {
            if (Convert.ToInt32(comInstance.GetType().InvokeMember(StringTable.GetString(354378), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, null).ToString()) != 0)
            {
                comInstance.GetType().InvokeMember(StringTable.GetString(354314), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, null).ToString();
                return "";
            }
            else
            {
                return d;
            }
        }
         

        /// <summary>
        /// The argument selects which certificate the COM read returns: 2 is used for the cached
        /// certContent, 1 by GetCertEncrypt and GetEncryptSK.
        /// </summary>
        string ReadCertificate(Int32 d)
        {
            EnsureComInstance();

            string returnValue = comInstance.GetType().InvokeMember(StringTable.GetString(354354), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d }).ToString();
            return CheckError(returnValue);
        }

        /// <summary>
        /// Queries one field of the given certificate by numeric selector; the getters below pass
        /// 2, 1008, 12 and 20.
        /// </summary>
        string GetCertInfo(string d, Int32 e)
        {
            EnsureComInstance();

            string returnValue = comInstance.GetType().InvokeMember(StringTable.GetString(354420), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d, e }).ToString();
            return CheckError(returnValue);
        }

        public override string GetCertSN()
        {
            try
            {
                CertInit(1, "", "");

                // Re-initializes first so the query runs against a freshly read certificate; an
                // empty certContent after a failed init is still passed through.
                return GetCertInfo(certContent, 2);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                CertInit(1, "", "");

                return GetCertInfo(certContent, 1008);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书持有人单位接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                CertInit(1, "", "");

                // The device field is taken as two-digit year, month and day. The first six
                // characters "yyMMdd" become "20yyMMdd" and are returned as "20yy-MM-dd". A field
                // shorter than six characters throws inside Substring, which the catch turns into
                // "".
                string dt = GetCertInfo(certContent, 12).Substring(0, 6);
                string validDate = "20" + dt;
                return validDate.Substring(0, 4) + "-" + validDate.Substring(4, 2) + "-" + validDate.Substring(6, 2);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效日期接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The argument is not used; the value comes from selector 20 of the cached certificate.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                CertInit(1, "", "");

                return GetCertInfo(certContent, 20);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书绑定的身份证号接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Returns the certificate cached by the init just performed rather than querying a field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                CertInit(1, "", "");

                return certContent;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书公钥接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return "";
            }
        }

        public override string SignData(string d, short e)
        {
            try
            {
                // May show a modal PIN dialog; if the PIN is missing or rejected nothing is signed
                // and "" is returned.
                if (!EnsureUserPin())
                {
                    return "";
                }

                CertInit(1, "", "");

                // Only d and a fixed 0 are passed to the COM signing method; e is not forwarded.
                string returnValue = comInstance.GetType().InvokeMember(StringTable.GetString(354452), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d, 0 }).ToString();

                return CheckError(returnValue);
            }
            catch (Exception ex)
            {
                ShowLog("签名接口异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace + "签名原文" + d);

                return "";
            }
        }

        /// <summary>
        /// Returns "1" if either of two COM verification methods reports "0" with no device error,
        /// otherwise "0". A device error makes CheckError return "", which also counts as failure.
        /// Only d, f and e are forwarded, in that order, with a trailing 0. Exceptions are logged
        /// at error level rather than shown.
        /// </summary>
        public override string DataVerify(string d, string e, string f, short i, string o, short p, short r)
        {
            try
            {
                CertInit(1, "", "");

                string re = comInstance.GetType().InvokeMember(StringTable.GetString(354478), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d, f, e, 0 }).ToString();

                // The first method's result is checked first; the second method is tried only when
                // the first does not yield "0".
                if (CheckError(re) != "0")
                {
                    re = 
                      comInstance.GetType().InvokeMember
                      (
                       StringTable.GetString(3750034),

                       System.Reflection.BindingFlags.InvokeMethod,
         
                       null, 

                       comInstance, 

                       new object[] { d, f, e, 0 }

                      ).ToString();

                    if (CheckError(re) != "0")
                    {
                        return "0";
                    }
                }

                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验签异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);
                return "0";
            }
        }

        //在后台进行验签
        public override string DataVerifyOnServer(string originalData, string SignedData, string cert)
        {
            try
            {
                // The setting is read as "host:port@mode". For "h:9000@m", str[0] is "h", str[1]
                // is "9000@m", the port becomes 9000 and the mode "m". A value without ':' or '@'
                // throws on indexing, and that lands in the catch and returns "-1".
                if (ConfigurationManager.AppSettings[StringTable.GetString(1796)] != null)
                {
                    string[] str = ConfigurationManager.AppSettings[StringTable.GetString(1796)].Split(new char[] { ':' });
                    serverHost = str[0];
                    string type = str[1].Split(new char[] { '@' })[1];
                    serverPort = Convert.ToInt32(str[1].Split(new char[] { '@' })[0]);
                    bool flag = false;
                    // One mode value selects SecurityUtil alone. Any other value tries the
                    // client-service path and falls back to the assembly path only if the first
                    // returns false. If the first throws, the fallback is skipped and the outer
                    // catch returns "-1".
                    if (StringTable.GetString(11934).Equals(type))
                    {
                        flag = VerifyOnSecurityServer(originalData, SignedData, cert);
                    }
                    else
                    {
                        flag = VerifyWithClientService(originalData, SignedData, cert) || VerifyWithSvrUtil(originalData, SignedData, cert);
                    }

                    if (flag)
                    {
                        return "0";
                    }
                }
                else
                {
                    // A missing setting is treated as an error, so it is logged and reported as
                    // "-1" like any other failure.
                    throw new AlvorioCAException(0, StringTable.GetString(400328), null);
                }
                return "-1";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "验签异常！" + ex.Message + Environment.NewLine + "异常信息：" + ex.StackTrace);
                return "-1";
            }
        }

        /// <summary>
        /// The original text is encoded with Encoding.Default, the system ANSI code page, so the
        /// result depends on the machine's code page. Any error, including bad Base64 in
        /// SignedData, is swallowed and reported as false. An error code of zero or above counts as
        /// verified.
        /// </summary>
        bool VerifyOnSecurityServer(string originalData, string SignedData, string cert)
        {
            SecurityUtil.Initialize(AddressBuilder.Build(serverHost, serverPort));

            SignResult returnValue;
            try
            {
                byte[] originalBytes = System.Text.Encoding.Default.GetBytes(originalData);
                byte[] signedBytes = Convert.FromBase64String(SignedData);

                returnValue = SecurityUtil.VerifyPkcs7(originalBytes, cert, null, signedBytes);

                if (Convert.ToInt32(returnValue.GetErrorCode()) >= 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Reflection chain: load the type and instantiate it, take a client object and a helper
        /// object from two parameterless methods, set host and port on the client, and encode the
        /// original with the helper. Then call the client's verify method with cert, where 200
        /// means accepted. Finally, the encoded data must equal the content decoded from cert as a
        /// PKCS#7 SignedCms.
        /// </summary>
        bool VerifyWithClientService(string originalData, string SignedData, string cert)
        {
            Type SvrUtil_type = LoadServiceType(StringTable.GetString(2383838));
            object obj = "";
            try
            {
                obj = Activator.CreateInstance(SvrUtil_type);
            }
            catch (Exception e)
            {
                // Activation failure is rethrown as a plain Exception with string-table text,
                // dropping the inner exception.
                throw new Exception(StringTable.GetString(2383908));
            }

            MethodInfo client_method = SvrUtil_type.GetMethod(StringTable.GetString(2366802));
            if (client_method == null)
            {
                throw new Exception(StringTable.GetString(2383934));
            }
            object client = client_method.Invoke(obj, new object[] { });

            client.GetType().GetProperty(StringTable.GetString(355046)).SetValue(client, serverHost, null);

            client.GetType().GetProperty(StringTable.GetString(355106)).SetValue(client, Convert.ToInt32(serverPort), null);

            MethodInfo helper_method = SvrUtil_type.GetMethod(StringTable.GetString(843610));
            if (helper_method == null)
            {
                throw new Exception(StringTable.GetString(2384012));
            }
            object helper = helper_method.Invoke(obj, new object[] { });

            object encodedData = helper.GetType().GetMethod(StringTable.GetString(843656)).Invoke(helper, new object[] { originalData });
            string.Format(StringTable.GetString(2384084), encodedData.ToString().Replace(StringTable.GetString(69484), StringTable.GetString(2384094)));

            MethodInfo verify_method = client.GetType().GetMethod(StringTable.GetString(3670558));
            if (verify_method == null)
            {
                throw new Exception(StringTable.GetString(3670606));
            }
            // Both sides are Base64-decoded and re-encoded before comparing, so they compare as
            // bytes rather than as raw strings.
            if (Convert.ToInt32(verify_method.Invoke(client, new object[] { cert })) == 200)
            {
                System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms();
                signedCms.Decode(Convert.FromBase64String(cert));
                return Convert.ToBase64String(Convert.FromBase64String(encodedData.ToString())).Equals(Convert.ToBase64String(signedCms.ContentInfo.Content));
            }

            return false;
        }

        /// <summary>
        /// Every missing property or method raises AlvorioCAException, and the caller's catch then
        /// reports "-1". The tool object is created and its named method invoked once before
        /// hashing. The hash of originalData is then passed with SignedData and cert to the verify
        /// method, whose result must equal 200.
        /// </summary>
        bool VerifyWithSvrUtil(string originalData, string SignedData, string cert)
        {
            Type SvrUtil_type = LoadServiceType(StringTable.GetString(354940));
            System.Reflection.PropertyInfo pi = SvrUtil_type.GetProperty(StringTable.GetString(355046));
            if (pi == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(355076), null);
            }
            object svrUtil = Activator.CreateInstance(SvrUtil_type);

            pi.SetValue(svrUtil, serverHost, null);

            System.Reflection.PropertyInfo pi2 = SvrUtil_type.GetProperty(StringTable.GetString(355106));
            if (pi2 == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(355076), null);
            }
            pi2.SetValue(svrUtil, Convert.ToInt32(serverPort), null);

            // Resolved from serviceAssembly, which LoadServiceType set just above in this method.
            Type SecSignTool_type = serviceAssembly.GetType(StringTable.GetString(2643828));

            MethodInfo SecSignTool_SecSignTool_method = SecSignTool_type.GetMethod(StringTable.GetString(843194));
            if (SecSignTool_SecSignTool_method == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(355076), null);
            }

            object secSignTool = Activator.CreateInstance(SecSignTool_type);

            SecSignTool_SecSignTool_method.Invoke(secSignTool, null);

            Type Hash_type = serviceAssembly.GetType(StringTable.GetString(355130));

            MethodInfo Hash_type_GetStringHash_method = Hash_type.GetMethod(StringTable.GetString(355174));
            if (Hash_type_GetStringHash_method == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(355076), null);
            }

            object hashTool = Activator.CreateInstance(Hash_type);

            string message = Hash_type_GetStringHash_method.Invoke(hashTool, new object[] { originalData }).ToString();

            MethodInfo SvrUtil_VerifyByCert_method = SvrUtil_type.GetMethod(StringTable.GetString(355200));

            if (SvrUtil_VerifyByCert_method == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(355076), null);
            }

            var returnValue = SvrUtil_VerifyByCert_method.Invoke(svrUtil, new object[] { SignedData, cert, message });

            if (Convert.ToInt32(returnValue) == 200)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base directory is the mapped web path when an HTTP context exists, otherwise the
        /// WinForms startup path. The assembly file name from the string table is appended
        /// directly, with no separator added. The assembly is reloaded on every call, and a type
        /// that cannot be found raises AlvorioCAException.
        /// </summary>
        Type LoadServiceType(string d)
        {
            string e = "";
            if (HttpContext.Current != null)
            {
                e = HttpContext.Current.Server.MapPath(StringTable.GetString(354790));
            }
            else
            {
                e = Application.StartupPath;
            }

            try
            {
                serviceAssembly = System.Reflection.Assembly.LoadFile(e + StringTable.GetString(354804));
            }
            catch
            {
                throw new AlvorioCAException(0, StringTable.GetString(2643730), null);
            }

            Type returnValue = serviceAssembly.GetType(d);
            if (returnValue == null)
            {
                throw new AlvorioCAException(0, StringTable.GetString(354990), null);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the certificate with selector 1 instead of the cached selector-2 certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                CertInit(1, "", "");

                return ReadCertificate(1);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书加密公钥接口调用异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// If a file exists at path e, its text is stripped of four string-table substrings and
        /// used as the key. That branch requires a second successful init and returns "" when init
        /// fails, and its result bypasses CheckError. Otherwise the key is the certificate read
        /// with selector 1. Both branches pass d and the key to the same COM method.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            // Sits outside the try blocks, but CertInit catches its own exceptions.
            CertInit(1, "", "");

            if (System.IO.File.Exists(e))//私钥文件存在
            {
                ShowLog("私钥文件存在");

                string keystr = System.IO.File.ReadAllText(e).Replace(StringTable.GetString(85544), "").Replace(StringTable.GetString(85602), "");

                keystr = keystr.Replace(StringTable.GetString(82296), "");
                keystr = keystr.Replace(StringTable.GetString(82302), "");

                try
                {
                    string tb = "";
                    if (InitCertificate(StringTable.GetString(864614), 0, ""))
                    {
                        tb = comInstance.GetType().InvokeMember(StringTable.GetString(355344), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d, keystr }).ToString();
                    }
                    return tb;
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书加密免责声明接口调用异常:" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("私钥文件不存在");

                try
                {
                    string key = ReadCertificate(1);

                    return comInstance.GetType().InvokeMember(StringTable.GetString(355344), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d, key }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书加密免责声明接口调用异常:" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Errors from the COM decrypt call come back as "" through CheckError; exceptions are
        /// logged and also give "".
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            try
            {
                CertInit(1, "", "");

                string returnValue = comInstance.GetType().InvokeMember(StringTable.GetString(355484), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d }).ToString();

                return CheckError(returnValue);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "解密免责声明接口调用异常！" + ex.Message + Environment.NewLine + StringTable.GetString(354226) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Concatenates a fixed sequence of string-table entries, each followed by a newline, in
        /// the order shown.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(StringTable.GetString(3734702));
            sb.AppendLine(StringTable.GetString(3734828));
            sb.AppendLine(StringTable.GetString(3735652));
            sb.AppendLine(StringTable.GetString(3735928));
            sb.AppendLine(StringTable.GetString(3736158));
            sb.AppendLine(StringTable.GetString(3736424));
            sb.AppendLine(StringTable.GetString(3736698));
            sb.AppendLine(StringTable.GetString(3737056));
            sb.AppendLine(StringTable.GetString(3737420));
            sb.AppendLine(StringTable.GetString(3737730));
            sb.AppendLine(StringTable.GetString(3738054));
            sb.AppendLine(StringTable.GetString(361026));
            sb.AppendLine(StringTable.GetString(3738452));
            sb.AppendLine(StringTable.GetString(3739038));
            sb.AppendLine(StringTable.GetString(3739624));
            sb.AppendLine(StringTable.GetString(3739862));
            sb.AppendLine(StringTable.GetString(3740346));
            sb.AppendLine(StringTable.GetString(3740788));
            sb.AppendLine(StringTable.GetString(3741230));
            sb.AppendLine(StringTable.GetString(3741634));
            sb.AppendLine(StringTable.GetString(3741922));
            sb.AppendLine(StringTable.GetString(3742380));

            return sb;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(StringTable.GetString(3749590));

            return sb;
        }

        /// <summary>
        /// No script is supplied for this provider; an empty builder is returned.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            return sb;
        }

        public override string EpClientAxdName()
        {
            string axdFile = "";
            return axdFile;
        }

        public override string ZhengShuType()
        {
            return StringTable.GetString(70474);
        }

        /// <summary>
        /// Cached PIN shared by CheckUserPin and EnsureUserPin; "" means none.
        /// </summary>
        string userPin;
        /// <summary>
        /// 检查pin是否正确
        /// </summary>
        /// <returns></returns>
        public override Int32 CheckUserPin(string d)
        {
            try
            {
                if (InitCertificate(StringTable.GetString(864614), 0, "") && comInstance.GetType().InvokeMember(StringTable.GetString(366068), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { d }).ToString() == "0")
                {
                    userPin = d;
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "用户Pin码逻辑控密异常！" + ex.Message + Environment.NewLine + "异常信息：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Prompts only when no PIN is cached, then re-initializes and checks the PIN through the
        /// same COM method as CheckUserPin. A rejected PIN is cleared so the next call prompts
        /// again. A failed init returns false but keeps the cached PIN.
        /// </summary>
        public bool EnsureUserPin()
        {
            if (userPin == "")
            {
                PinDialog frm = new PinDialog();
                frm.ShowDialog();
                userPin = frm.GetPin();
            }
            if (InitCertificate(StringTable.GetString(864614), 0, ""))
            {
                if (comInstance.GetType().InvokeMember(StringTable.GetString(366068), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { userPin }).ToString() == "0")
                {
                    return true;
                }

                userPin = "";
                return false;
            }

            return false;
        }
        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Three fixed keys, with values taken from the string table on each call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["sealtype"] = StringTable.GetString(282540);
            dic["sealid"] = StringTable.GetString(2072054);
            dic["signinfo"] = StringTable.GetString(2073898);
            return dic;
        }

        /// <summary>
        /// Always creates a new COM object, replacing any existing one, and initializes it before
        /// reading the device number. The finally block drops the object, so the next method call
        /// re-creates it through EnsureComInstance. Any exception returns "" without logging.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(3749866)));
                comInstance = Activator.CreateInstance(type);
                string deviceNum = "";
                if (InitCertificate(StringTable.GetString(864614), 0, ""))
                {
                    deviceNum = comInstance.GetType().InvokeMember(StringTable.GetString(369050), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { }).ToString();
                }
                return CheckError(deviceNum);
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                comInstance = null;
            }
        }

        /// <summary>
        /// Same steps as GetDeviceNum; the argument is not used.
        /// </summary>
        public override string GetDeviceNumWithLic(string d)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(3749866)));
                comInstance = Activator.CreateInstance(type);
                string deviceNum = "";
                if (InitCertificate(StringTable.GetString(864614), 0, ""))
                {
                    deviceNum = comInstance.GetType().InvokeMember(StringTable.GetString(369050), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { }).ToString();
                }
                return CheckError(deviceNum);
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                comInstance = null;
            }
        }
    }
}
