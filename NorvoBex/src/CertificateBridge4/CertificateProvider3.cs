/*
 * Adapts a COM security component, created from a fixed CLSID, to the NorvoBex.CommonCA provider
 * contract, and also emits page script and markup that place the same component in a browser page.
 * CAInit stores the component in securityObject, and every call to it goes through late-bound
 * reflection by member name. QueryCertInfo, ReadCertField, SignWithCert and VerifySignature first
 * call the connect member with the stored server address, port and option. Most public overrides
 * reset those options with SetConnectionOptions, delegate to one of these helpers, and turn an
 * exception into a Fatal log entry plus an empty or sentinel result. DataVerifyOnServer instead
 * loads a client assembly from disk and checks a signature through a remote service configured in
 * AppSettings.
 */
using CaProviderBase = NorvoBex.CommonCA;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CertificateBridge4
{
    class CertificateProvider3 : NorvoBex.CommonCA
    {
        #region 基本流程
        /// <summary>
        /// Late-bound COM instance that the certificate, signing and key helpers invoke. It is null
        /// until CAInit succeeds and again after CAClose, so helper calls in those states throw
        /// NullReferenceException. CheckUserPin overwrites it with a fresh instance.
        /// </summary>
        private object securityObject;//AxSecurityLib.AxSecurity
        /// <summary>
        /// GetProgID returns this array instance itself, so a caller that edits it changes what
        /// later calls see.
        /// </summary>
        private string[] progIds = new string[] { "AlvorioCaAdapter.Security.1", "NorvoBex.AlvorioCaAdapter-17.CSDEcm01.1" };

        /// <summary>
        /// Connection settings passed to the connect member. They start as an empty address, port 0
        /// and the literal default option, and SetConnectionOptions replaces the strings only when
        /// it is given non-empty values.
        /// </summary>
        private string serverAddress = "";
        private string connectionOption = "DEFAULT_CONNECTION_OPTION";
        private int serverPort;
        /// <summary>
        /// Set as a side effect of LoadClientType and read again by DataVerifyOnServer to resolve
        /// two more types, so LoadClientType must run before those lookups.
        /// </summary>
        private System.Reflection.Assembly clientAssembly;

        #region "//0  初始化框架接口；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {

            // Constant provider code reported to the framework; nothing else in this class reads
            // it.
            return 136;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {

            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // The same CLSID is hard-coded in CheckUserPin, GetDeviceNum and the classid of
                // the script and OBJECT markup built by EpClientJS and EpClientObj, so all of them
                // must change together. The argument d is not used.
                Type m = Type.GetTypeFromCLSID(new Guid("E1F41ED9-907F-44D2-82B1-933399C013E2"));
                securityObject = Activator.CreateInstance(m);
                // Returns 1 once the instance exists, and 0 after a Fatal log entry when resolving
                // or creating the instance throws.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region "// 释放ＣＡ对象；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference. The helpers do not test for null, so any certificate call
            // made after this throws until CAInit runs again.
            securityObject = null;
        }
        #endregion

        #region 手动设置服务器
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                object o;
                // Ignores d, e and i and connects with the values stored by SetConnectionOptions.
                // The component answers 0 on success, which this method maps to 1; any other code
                // maps to 0.
                o = securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { serverAddress, serverPort, connectionOption });
                if (Convert.ToInt32(o) != 0)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 保存服务器设置
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConnectionOptions(string d, int e, string i)
        {
            // A null or empty string leaves the current address or option untouched, so the
            // wrappers' call with ("", 0, "") keeps both strings.
            if (d != null && d != "")
            {
                serverAddress = d;
            }
            // An int's text is never empty, so the port is assigned on every call; the wrappers'
            // ("", 0, "") therefore sets serverPort to 0.
            if (e.ToString() != "")
            {
                serverPort = e;
            }
            if (i != null && i != "")
            {
                connectionOption = i;
            }
        }
        #endregion

        #region 查询证书信息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string QueryCertInfo(int d)
        {
            // Starts as an empty string, so a failed connect hands "" back to the caller.
            Object o = "";
            // Call pattern shared by these helpers: connect with the stored settings, and on a
            // nonzero status fetch the component's error text, show it with ShowLog and return an
            // empty result.
            object m = securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { serverAddress, serverPort, connectionOption });
            if (Convert.ToInt32(m) != 0)
            {
                object k = securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                ShowLog(k.ToString());
                return o.ToString();

            }
            // Queries with selector d; the wrappers pass 1 or 2. A separate status member is read
            // afterwards, and a nonzero status only shows the error text while the value obtained
            // here is still returned.
            o = securityObject.GetType().InvokeMember("QGIZ3KDVU1A1U", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d });
            if (Convert.ToInt32(securityObject.GetType().InvokeMember("Q0QVZZ5WHTCXBRUPX", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null)) != 0)
            {
                object l = securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                ShowLog(l.ToString());
            }
            return o.ToString();
        }
        #endregion

        #region "// 读取证书字段；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCertField(string d, int e)
        {
            object i = "";
            // Same connect-then-call pattern as QueryCertInfo, except the error text is fetched
            // but not shown on either failure path.
            object m = securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { serverAddress, serverPort, connectionOption });
            if (Convert.ToInt32(m) != 0)
            {
                securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                return i.ToString();
            }
            // Reads item e from the certificate text d; GetCertSN, GetCertUnitName,
            // GetCertValidDate and GetCertDN pass 2, 15, 12 and 20. Only GetCertSN checks for an
            // empty certificate first, so the others can pass "" through to the component.
            i = securityObject.GetType().InvokeMember("LSSIGNBASE64", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d, e });
            if (Convert.ToInt32(securityObject.GetType().InvokeMember("Q0QVZZ5WHTCXBRUPX", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null)) != 0)
            {
                securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
            }
            return i.ToString();
        }
        #endregion

        #region //6   对Token 数据进行签名；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SignWithCert(string d, int e)
        {
            //returns: string: 签名值
            object m;
            object i = "";
            m = securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { serverAddress, serverPort, connectionOption });
            if (Convert.ToInt32(m) != 0)
            {
                object k = securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                ShowLog(k.ToString());
                return i.ToString();
            }
            // Produces the signature text for data d with option e. A nonzero status afterwards is
            // shown, but the value obtained here is still returned.
            i = securityObject.GetType().InvokeMember("V7OATFWTLRJM45TP3A", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] {  d, e });
            if (Convert.ToInt32(securityObject.GetType().InvokeMember("Q0QVZZ5WHTCXBRUPX", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null)) != 0)
            {
                object l = securityObject.GetType().InvokeMember("FCHLA1RAUB03815TXVLE", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, null);
                ShowLog(l.ToString());
            }
            return i.ToString();
        }
        #endregion

        #region 7  验证签名；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string VerifySignature(string d, string e, string i, int o)
        {
            object m = securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { serverAddress, serverPort, connectionOption });
            // Arguments are passed in the order received, with option o last. The component's
            // result is returned as text, so a null result throws NullReferenceException into the
            // caller's catch block.
            object n = securityObject.GetType().InvokeMember("YC1Q5TG1YUG1ZNPV", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d, e, i, o });
            return (n.ToString());
        }
        #endregion

        #region "// 证书序列号；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Keeps the stored address and option but sets the port to 0 before QueryCertInfo
                // connects.
                SetConnectionOptions("", 0, "");
                string os = QueryCertInfo(2);
                // QueryCertInfo returns "" when connecting fails; in that case the field read is
                // skipped and "" is returned.
                if (os.ToString() != "")
                {
                    return (ReadCertField(os.ToString(), 2));
                }
                return ("");
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "// 证书使用者；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                SetConnectionOptions("", 0, "");
                string os = QueryCertInfo(2);
                // Unlike GetCertSN, this passes the certificate text on without an empty check.
                return (ReadCertField(os.ToString(), 15));
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "// 证书有效期
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                SetConnectionOptions("", 0, "");
                string os = QueryCertInfo(2);
                // Takes the first six characters of item 12 and prefixes "20", so a value
                // beginning "abcdef" becomes "20abcdef" and then "20ab-cd-ef". A value shorter
                // than six characters makes Substring throw, and the catch turns that into an
                // empty string.
                string tosn = ReadCertField(os.ToString(), 12).Substring(0, 6);
                tosn = "20" + tosn;
                return (tosn.Substring(0, 4) + '-' + tosn.Substring(4, 2) + '-' + tosn.Substring(6, 2));
            }
            catch(Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "//  证书主体DN
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {

            try
            {
                // Parameter d is not used; the value is read from the certificate queried with
                // selector 2.
                SetConnectionOptions("", 0, "");
                string os = QueryCertInfo(2);
                return (ReadCertField(os.ToString(), 20));
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "//证书明文；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                SetConnectionOptions("", 0, "");
                // Returns the raw result of the query with selector 2, which is "" when connecting
                // failed.
                return (QueryCertInfo(2));
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "// 对数据进行签名 返回base64签名值；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                SetConnectionOptions("", 0, "");
                // The short e is not forwarded; SignWithCert always receives option 0.
                return (SignWithCert(d, 0));
            }
            catch (Exception ex)
            {
                // The log entry includes the input data d alongside the exception.
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + Environment.NewLine + "数据：" + d);
                return ("");
            }
        }
        #endregion

        #region "// 验证数据；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short Aa)
        {
            try
            {
                SetConnectionOptions("", 0, "");
                // Only d, e and i are used. The certificate i goes in as the second argument and
                // the signature e as the third, with option 0.
                string v = VerifySignature(d, i, e, 0);
                // Inverts the component's answer: "1" yields "0", anything else yields "1", and an
                // exception also yields "1". This is the opposite of DataVerifyOnServer, where "1"
                // means success.
                if (v == "1")
                {
                    return ("0");
                }
                return ("1");
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + Environment.NewLine + "原文：" + d + Environment.NewLine + "签名：" + e + Environment.NewLine + "证书：" + i);
                return ("1");
            }
        }
        #endregion

        #region "// 使用代理服务验证数据；
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type LoadClientType()
        {
            string strDir = "";
            // Uses the web application's bin folder while a request is in progress, otherwise the
            // desktop application's startup folder.
            if (System.Web.HttpContext.Current != null)
            {

                strDir = System.Web.HttpContext.Current.Server.MapPath("~/bin/");
            }
            else
            {
                strDir = Application.StartupPath;
            }
            try
            {
                // The file loaded is AlvorioCaInterop.dll from the web bin folder, or from the
                // application folder outside a web request, while the error text names a different
                // file.
                clientAssembly = System.Reflection.Assembly.LoadFile(strDir + "/AlvorioCaInterop.dll");

            }
            catch
            {
                // Any load failure is rethrown as AlvorioCAException with code 0, which
                // DataVerifyOnServer catches and reduces to "0".
                throw new NorvoBex.AlvorioCAException(0, "DLL文件" + "/NewCaOpenApiNoTimestampClient.dll" + "加载失败,请检查服务端是否有该文件", null);
            }

            Type clientType = clientAssembly.GetType("AlvorioCa.Client.OpenApiNoTimestampClient");
            // A null lookup means the assembly loaded but lacks the client type; that case also
            // becomes an AlvorioCAException.
            if (clientType == null)
            {
                throw new NorvoBex.AlvorioCAException(0, "无法加载DLL：AlvorioCa.DLL，函数NewCAClient(),请检查DLL是否有效！！！", null);
            }

            return (clientType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {

            //params： string d：被签名的原文, string e：签名值，string i：证书
            //returns：string：返回1为验签证成功，否则为服务返回码，异常时为0；
            try
            {
                string mssUrl = "";
                // The ServerCertVerify setting is required and must hold host and port separated
                // by a colon. When it is absent, the exception thrown here makes the method return
                // "0".
                if (System.Configuration.ConfigurationManager.AppSettings["ServerCertVerify"] != null)
                {
                    mssUrl = System.Configuration.ConfigurationManager.AppSettings["ServerCertVerify"];
                }
                else
                {
                    throw new NorvoBex.AlvorioCAException(0, "请在Web.Config中配置<add key=\"ServerCertVerify\"value=\"[IP地址]:[端口号]\"/>;"
                          + "参数IP为：签名验签的服务器IP地址,端口号为：进行签名验签的端口", null);
                }

                string signed_str = e;
                string base_cert = i;
                // For a setting "host:9000", param[0] is "host" and param[1] is "9000", which
                // becomes 9000 for ServerPort. A value with no colon makes param[1] throw
                // IndexOutOfRangeException, and a non-numeric port throws FormatException; both
                // end in "0".
                string[] param = mssUrl.Split(':');

                // Loading the client type also sets clientAssembly, which the apiType and utilType
                // lookups below rely on.
                Type clientType = LoadClientType();
                System.Reflection.PropertyInfo ip = clientType.GetProperty("ServerAddr");
                if (ip == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "无法加载DLL属性ServerAddr，请检查DLL是否有效！！！", null);
                }
                // p is the client instance whose ServerAddr and ServerPort are set and on which
                // Verify is later called.
                object p = Activator.CreateInstance(clientType);
                ip.SetValue(p, param[0], null);

                System.Reflection.PropertyInfo port = clientType.GetProperty("ServerPort");
                if (port == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "无法加载DLL属性ServerAddr，请检查DLL是否有效！！！", null);
                }
                port.SetValue(p, Convert.ToInt32(param[1]), null);

                // Resolves the same type name as clientType, but InitApi is invoked on a separate
                // new instance, not on p.
                Type apiType = clientAssembly.GetType("AlvorioCa.Client.OpenApiNoTimestampClient");
                System.Reflection.MethodInfo initapi = apiType.GetMethod("InitApi");
                if (initapi == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "无法加载DLL属性ServerAddr，请检查DLL是否有效！！！", null);
                }
                Object apiInstance = Activator.CreateInstance(apiType);
                initapi.Invoke(apiInstance, null);
                Type utilType = clientAssembly.GetType("Util.SecurityUtil");
                System.Reflection.MethodInfo cert = utilType.GetMethod("HashText");
                if (cert == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "无法加载DLL属性ServerAddr，请检查DLL是否有效！！！", null);
                }
                Object ocert = Activator.CreateInstance(utilType);
                // HashText runs on the original text d, and its string result is what Verify
                // receives in place of d.
                string hash = cert.Invoke(ocert, new object[] { d }).ToString();

                System.Reflection.MethodInfo mvefy = clientType.GetMethod("Verify");
                if (mvefy == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "无法加载DLL属性ServerAddr，请检查DLL是否有效！！！", null);
                }
                // Verify takes the signature, the certificate and the hash in that order and
                // returns an integer code. 200 maps to "1", and any other code is returned as its
                // text, e.g. 500 becomes "500".
                int verify = Convert.ToInt32(mvefy.Invoke(p, new object[] { signed_str, base_cert, hash }));
                if (verify == 200)
                {
                    return ("1");

                }

                return (verify.ToString());
            }
            catch (Exception ex)
            {
                // Every failure, whether from configuration, loading, reflection or the service
                // call, is logged and returned as "0".
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("0");
            }

        }


        #endregion

        #region "// 证书公钥
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                SetConnectionOptions("", 0, "");
                // Uses selector 1 rather than 2; the dynamic branch of GetEncryptSK queries with
                // the same selector.
                return (QueryCertInfo(1));
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return ("");
            }
        }
        #endregion

        #region "//加密对策会话秘钥sk；
        //加密对策会话秘钥sk；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            //params2: string e:对称密钥存储路径；
            //params1: string d:SM2的公钥
            //returns: string:加密后的sk
            string o;
            // File.Exists returns false for a null or missing path, which selects the dynamic
            // branch.
            if (File.Exists(e) == true)
            {
                ShowLog("使用固定的对称密钥");
                // Strips the begin and end markers and then all line breaks, removing "\r\n"
                // before "\n" so Windows line endings leave no stray "\r". A file "-----BEGIN
                // ENCRYPT KEY-----\nAB\nCD\n-----END ENCRYPT KEY-----" yields "ABCD".
                string i = File.ReadAllText(e).Replace("-----BEGIN ENCRYPT KEY-----", "").Replace("-----END ENCRYPT KEY-----", "");
                i = i.Replace("\r\n", "");
                i = i.Replace("\n", "");
                try
                {
                    // The public key d and the key text from the file go to the encrypt member.
                    // This branch makes no connect call, and an exception leaves o empty.
                    o = securityObject.GetType().InvokeMember("BGWYP2IWKNATSS1FOE8P", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d, i }).ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                    o = "";
                }
            }
            else
            {
                ShowLog("生成动态的对称密钥");
                //对称密钥获取
                try
                {
                    SetConnectionOptions("", 0, "");
                    // The dynamic branch connects through QueryCertInfo and passes the queried
                    // content as the second argument instead of file text.
                    string certContent = QueryCertInfo(1).ToString();
                    o = securityObject.GetType().InvokeMember("BGWYP2IWKNATSS1FOE8P", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d, certContent }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                    o = "";
                }
            }
            // Holds the encrypted result, or an empty string when either branch threw.
            return o;
        }
        #endregion

        #region "// 解密服务对策会话秘钥sk；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            //d:经SM2公钥加密的sk；：返回解密后的结果；
            string i;
            try
            {
                // A single call with no connect step. Any exception, including one from a null
                // securityObject, yields an empty string.
                i = securityObject.GetType().InvokeMember("PFC2AO4HHESP35FVFWW0", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { d }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                i = "";
            }
            return i;
        }
        #endregion

        #endregion

        #region "//2  客户端第二次交互对象；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder i = new StringBuilder();
            // Both branches emit the same element-creation code. It appends an OBJECT with the
            // fixed id and the component's CLSID to the page body only when no element with that
            // id exists, so injecting the script twice does not duplicate it.
            if (this.UseCustomLayOut)
            {
                i.AppendLine("var PageOcx = document.getElementById('__rwe3fgertYUPOIrfduiot435sgfdio');");
                i.AppendLine("if (PageOcx == null) {");
                i.AppendLine("    PageOcx = document.createElement('OBJECT');");
                i.AppendLine("    PageOcx.id = '__rwe3fgertYUPOIrfduiot435sgfdio';");
                i.AppendLine("    PageOcx.name = '__rwe3fgertYUPOIrfduiot435sgfdio';");
                i.AppendLine("    PageOcx.classid = 'clsid:E1F41ED9-907F-44D2-82B1-933399C013E2';");
                i.AppendLine("    PageOcx.height = 300;");
                i.AppendLine("    PageOcx.width = 600;");
                i.AppendLine("    document.body.appendChild(PageOcx);");
                i.AppendLine("};");
                i.AppendLine("function GetCaoSoft() {");
                //增加以下内容对IE11进行兼容
                i.AppendLine("  var browser = navigator.appName;//获取浏览器名字");
                i.AppendLine("  if (browser == 'Microsoft Internet Explorer') { //如果是IE浏览器的话，判断是哪个版本");
                i.AppendLine("      var b_version = navigator.appVersion;//呼应上面window.navigator对象属性的介绍");
                i.AppendLine("      var version = b_version.split(';');//解析数据");
                i.AppendLine("      var trim_Version = version[1].replace(/[ ]/g, '');//去掉浏览器版本里面的空格");
                i.AppendLine("      var IE11 = b_version.match(/rv:([\\d.]+)\\) like Gecko/);");
                i.AppendLine("      if (IE11 != null) {//IE11");
                // In this branch the IE11 path looks up the element id 'PageOcx', while every
                // other lookup uses the fixed id created above.
                i.AppendLine("          return document.getElementById('PageOcx');");
                i.AppendLine("      }");
                i.AppendLine("  }");
                i.AppendLine("  return document.getElementById('__rwe3fgertYUPOIrfduiot435sgfdio');");
                i.AppendLine("};");
                i.AppendLine("function EpInvoke(func, parms) {");
                i.AppendLine("    var _parms = '';");
                i.AppendLine("    if (parms.length > 0) {");
                // The custom-layout EpInvoke joins each parameter's mnBq4dJXB value with '~' and
                // passes one string to Note. Three parameters with values a, b and c send "a~b~c",
                // and zero parameters send an empty string.
                i.AppendLine("       _parms = parms[0].mnBq4dJXB");
                i.AppendLine("       if (parms.length > 1) {");
                i.AppendLine("           for (var i = 1; i < parms.length; i++) {");
                i.AppendLine("             _parms = _parms + '~' + parms[i].mnBq4dJXB");
                i.AppendLine("           }");
                i.AppendLine("       }");
                i.AppendLine("    }");
                i.AppendLine("    var j = GetCaoSoft().Note(func, _parms);");
                // A result carrying an error shows an alert with its code and message and throws a
                // string; otherwise the result's json member is returned.
                i.AppendLine("    if (j.isset('error')) {");
                i.AppendLine("        alert(j.error.code + '\\n' + j.error.message);");
                i.AppendLine("        throw '客户端错误,请检查并重新打开当前窗口:' + j.error.message;");
                i.AppendLine("        return j;");
                i.AppendLine("    } else {");
                i.AppendLine("        return j.json;");
                i.AppendLine("    }");
                i.AppendLine("};");
            }
            else
            {
                i.AppendLine("var PageOcx = document.getElementById('__rwe3fgertYUPOIrfduiot435sgfdio');");
                i.AppendLine("if (PageOcx == null) {");
                i.AppendLine("    PageOcx = document.createElement('OBJECT');");
                i.AppendLine("    PageOcx.id = '__rwe3fgertYUPOIrfduiot435sgfdio';");
                i.AppendLine("    PageOcx.name = '__rwe3fgertYUPOIrfduiot435sgfdio';");
                i.AppendLine("    PageOcx.classid = 'clsid:E1F41ED9-907F-44D2-82B1-933399C013E2';");
                i.AppendLine("    PageOcx.height = 300;");
                i.AppendLine("    PageOcx.width = 600;");
                i.AppendLine("    document.body.appendChild(PageOcx);");
                i.AppendLine("};");
                i.AppendLine("function GetCaoSoft() {");
                //增加以下内容对IE11进行兼容
                i.AppendLine("  var browser = navigator.appName;//获取浏览器名字");
                i.AppendLine("  if (browser == 'Microsoft Internet Explorer') { //如果是IE浏览器的话，判断是哪个版本");
                i.AppendLine("      var b_version = navigator.appVersion;//呼应上面window.navigator对象属性的介绍");
                i.AppendLine("      var version = b_version.split(';');//解析数据");
                i.AppendLine("      var trim_Version = version[1].replace(/[ ]/g, '');//去掉浏览器版本里面的空格");
                i.AppendLine("      var IE11 = b_version.match(/rv:([\\d.]+)\\) like Gecko/);");
                i.AppendLine("      if (IE11 != null) {//IE11");
                i.AppendLine("          return document.getElementById('__rwe3fgertYUPOIrfduiot435sgfdio');");
                i.AppendLine("      }");
                i.AppendLine("  }");
                i.AppendLine("  return document.getElementById('__rwe3fgertYUPOIrfduiot435sgfdio');");
                i.AppendLine("};");
                i.AppendLine("function EpInvoke(func, parms) {");
                // The default-layout EpInvoke passes each mnBq4dJXB value to callMethod as a
                // separate argument. Helper.ShowMsg and zero-parameter calls pass undefined
                // instead.
                i.AppendLine("    if (func == 'Helper.ShowMsg' || parms.length == 0) {");
                i.AppendLine("        var j = GetCaoSoft().callMethod(func, undefined);");
                i.AppendLine("        if (j.isset('error')) {");
                i.AppendLine("            alert(j.error.code + '\\n' + j.error.message);");
                i.AppendLine("            throw '客户端错误,请检查并重新打开当前窗口:' + j.error.message;");
                i.AppendLine("            return j;");
                i.AppendLine("        } else {");
                i.AppendLine("            return j.json;");
                i.AppendLine("        }");
                i.AppendLine("    } else {");
                i.AppendLine("        var c = parms.length;");
                i.AppendLine("        var r = null;");
                // Only one to six parameters are spread out. Seven or more reach the default case,
                // which shows an alert and leaves r null before the error check.
                i.AppendLine("        switch (c) {");
                i.AppendLine("            case 1:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            case 2:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB, parms[1].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            case 3:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB, parms[1].mnBq4dJXB, parms[2].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            case 4:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB, parms[1].mnBq4dJXB, parms[2].mnBq4dJXB, parms[3].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            case 5:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB, parms[1].mnBq4dJXB, parms[2].mnBq4dJXB, parms[3].mnBq4dJXB, parms[4].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            case 6:");
                i.AppendLine("                r = GetCaoSoft().callMethod(func, parms[0].mnBq4dJXB, parms[1].mnBq4dJXB, parms[2].mnBq4dJXB, parms[3].mnBq4dJXB, parms[4].mnBq4dJXB, parms[5].mnBq4dJXB);");
                i.AppendLine("                break;");
                i.AppendLine("            default:");
                i.AppendLine("                alert('参数太多，请扩充');");
                i.AppendLine("        }");
                i.AppendLine("        if (r.isset('error')) {");
                i.AppendLine("            alert(r.error.code + '\\n' + r.error.message);");
                i.AppendLine("            throw '客户端错误,请检查并重新打开当前窗口:' + r.error.message;");
                i.AppendLine("            return r;");
                i.AppendLine("        } else {");
                i.AppendLine("            return r.json;");
                i.AppendLine("        }");
                i.AppendLine("    }");
                i.AppendLine("};");
            }
            return (i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder i = new StringBuilder();
            // Static markup form of the same object, carrying the fixed id and CLSID that the
            // script from EpClientJS looks up by id.
            i.AppendLine("<OBJECT ID=\"__rwe3fgertYUPOIrfduiot435sgfdio\" name =\"__rwe3fgertYUPOIrfduiot435sgfdio\" classid=\"clsid:E1F41ED9-907F-44D2-82B1-933399C013E2\" VIEWASTEXT>" + "\n");
            i.AppendLine("<PARAM  NAME=\"_Version\" VALUE=\"65536\">" + "\n");
            i.AppendLine("<PARAM  NAME=\"_ExtentY\" VALUE=\"1\">" + "\n");
            i.AppendLine("</OBJECT>");
            return (i);
        }
        #endregion

        #region "//3  客户端第二次交互对象；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder i = new StringBuilder();
            // Returns an empty builder, so no script is emitted for this case.
            return (i);
        }
        #endregion

        #region "//4 Axd名称-签章验证专用
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return ("");
        }
        #endregion

        #region "// 证书类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return ("UKEY");
        }
        #endregion

        #region "// 是否验证设备唯一性（默认否）
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return (false);
        }
        #endregion

        #region "//验证用户密码
        //验证用户密码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Unlike GetDeviceNum, the new instance replaces securityObject for good, discarding
            // the one from CAInit. Creation happens outside the try, so a failure there reaches
            // the caller.
            Type comType = Type.GetTypeFromCLSID(new Guid("E1F41ED9-907F-44D2-82B1-933399C013E2"));
            securityObject = Activator.CreateInstance(comType);
            try
            {

                // Connects with an empty address, port 0 and an empty option instead of the stored
                // settings, and ignores the returned status.
                securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { "", 0, "" });

                string s = securityObject.GetType().InvokeMember("ATI3D3PNKNU4GGT9808", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { pin }).ToString();
                // Three outcomes: 1 when the component answers "1" for the PIN, 0 for any other
                // answer, and 2 when an invocation throws.
                if (s == "1")
                {
                    return (1);
                }
                return (0);
            }
            catch (Exception ex)
            {

                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return (2);

            }

        }
        #endregion

        #region "//获取证书类型，RSA或SM2
        //获取证书类型，RSA或SM2
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return (1);
        }
        #endregion

        #region 获取硬件序列号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Keeps the CAInit instance aside because a temporary one is created for this query.
            object previous = securityObject;
            try
            {
                Type m = Type.GetTypeFromCLSID(new Guid("E1F41ED9-907F-44D2-82B1-933399C013E2"));
                securityObject = Activator.CreateInstance(m);

                // As in CheckUserPin, connects with empty settings and ignores the status before
                // reading the device value.
                securityObject.GetType().InvokeMember("SVWPXTZGAIR2OBBN0HOM", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { "", 0, "" });

                string cert = securityObject.GetType().InvokeMember("UVOSJBXSPEBC", System.Reflection.BindingFlags.InvokeMethod, null, securityObject, new object[] { }).ToString();
                return cert.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(NorvoBex.CABase.LogLevel.Fatal, "Ex.Message" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The component made by CAInit is put back even on success, so calls that follow
                // GetDeviceNum can still use securityObject.
                securityObject = previous;
            }
        }
        #endregion

        #region 获取签名信息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Built fresh on each call, mapping three field keys to their display labels.
            // Dictionary.Add throws on a repeated key, so any added key must be distinct.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SignIp", "签名IP");
            dic.Add("SignDevice", "签名设备");
            dic.Add("SignAddr", "签名地址");
            return dic;
        }
        #endregion
    }
}
