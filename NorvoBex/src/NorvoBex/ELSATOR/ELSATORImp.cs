/*
 * Implements a certificate-authority driver on CommonCA. It talks to a USB-key client SDK through
 * a COM object that is created in CAInit and then driven by late-bound InvokeMember calls, so
 * CAInit must run before any key operation. Certificate getters all go through GetUserData, which
 * reads one "||"-separated entry for a policy mark, caches it per mark, and leaves its fields in
 * usercert for the getter to index. DataVerifyOnServer uses a separate interop assembly loaded
 * from disk instead of the key object. EpClientObj and EpClientJS emit the HTML object tags and
 * browser script that give the page the same operations on the client side.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Configuration;

using System.Reflection;

using System.Runtime.InteropServices;
using System.Web;

using System.Data;
using log4net;
using NorvoBex;
using ECaType = NorvoBex.AlvorioCAType.EpCATypes;

namespace NorvoBex.ELSATOR
{
    /// <summary>
    /// The instance holds mutable state (the COM object, the last split entry and the two caches)
    /// that every getter reads and writes, so a getter's result can depend on which mark the
    /// previous call loaded.
    /// </summary>
    class ELSATORImp:CommonCA 
    {
        /// <summary>
        /// Late-bound COM instance; member names are resolved only when InvokeMember runs, so a
        /// wrong name or signature shows up as an exception inside the calling method's try, not at
        /// compile time.
        /// </summary>
        private object ClientSDK;
        /// <summary>
        /// Holds the first "&amp;&amp;&amp;" entry from the most recent key read; it is reset to ""
        /// before each read and left unchanged on a cache hit.
        /// </summary>
        private string userData ;
        /// <summary>
        /// Fields of the most recently loaded entry. Every GetUserData call overwrites it, and
        /// getters that skip InitSCert or InitECert read whatever the previous call left.
        /// </summary>
        private string[] usercert;
        /// <summary>
        /// Program IDs reported through GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "CSVS_C_SDK.1" };
        /// <summary>
        /// Raw entry for the SIGN mark; null until the first key read for that mark. Nothing in
        /// this class resets it, CAClose included, so the same instance keeps returning the first
        /// key's certificate.
        /// </summary>
        private string signCertData;
        /// <summary>
        /// Raw entry for the ENCRYPT mark; it follows the same caching rules as signCertData.
        /// </summary>
        private string encCertData;
       

        /// <summary>
        /// The enum value is cast to int because the base class signature returns int.
        /// </summary>
        public override int CAType()
        {
            return (int)ECaType.ELSATOR;
        }
        /// <summary>
        /// The field array itself is returned, so a caller that writes into it changes what later
        /// calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the client SDK COM object is created, -1 when activation gives null, and
        /// 0 on an exception such as an unregistered CLSID. The CLSID matches the ClientSDK object
        /// tag in EpClientObj.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in the ClientSDK object tag, so the server and the page
                // create the same component.
                Type _type = Type.GetTypeFromCLSID(new Guid("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));
                ClientSDK = Activator.CreateInstance(_type);
                if (ClientSDK == null)
                {
                    ShowLog("CAInit失败");
                    return -1;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only the COM reference is dropped; the cached certificate strings stay. Call CAInit
        /// again before any SDK call.
        /// </summary>
        public override void CAClose()
        {
            // After this, any SDK call throws a NullReferenceException, which each method's catch
            // logs and turns into its failure value. Cached hits in GetUserData still work because
            // they never touch ClientSDK.
            ClientSDK = null;
        }

        /// <summary>
        /// Returns the cached string for this usage when one exists, so the key is queried only on
        /// the first call per mark. Each entry is "||"-separated: other methods read index 0 as the
        /// serial number, 1 as the subject DN and 3 as the base64 certificate.
        /// </summary>
        public void GetUserData(string mark)
        {
            // A cache hit rebuilds usercert from the stored string and returns before any SDK
            // call, so the key is not read again and the SDK's application policy is left as the
            // last key read set it.
            if ("SIGN".Equals(mark) && signCertData != null)
            {
                usercert = signCertData.Split(new string[] { "||" }, StringSplitOptions.None);
                return;
            }
            else if ("ENCRYPT".Equals(mark) && encCertData != null)
            {
                usercert = encCertData.Split(new string[] { "||" }, StringSplitOptions.None);
                return;
            }
            // Cleared so that the value from an earlier mark is not mistaken for this mark's data.
            userData = "";
            // The policy mark picks which certificate SOF_GetUserList returns, so it must be set
            // before the list call.
            ClientSDK.GetType().InvokeMember("SOF_SetCertAppPolicy",
            BindingFlags.InvokeMethod, null, ClientSDK, new object[] { mark });
            // Returns all matching entries as one string; the first read can come back null, and
            // the retry below handles that case.
            object userList = ClientSDK.GetType().InvokeMember("SOF_GetUserList",
                    BindingFlags.InvokeMethod, null, ClientSDK, null);
            // A null first read is retried once before the missing-key message is shown.
            if (userList == null)
            {
                userList = ClientSDK.GetType().InvokeMember("SOF_GetUserList",
                    BindingFlags.InvokeMethod, null, ClientSDK, null);
                if (userList == null || "".Equals(userList))
                {
                    ShowLog("没有检测到CA证书，请确认是否插入了UKEY");
                }

            }

            // Only the first entry is kept. For example "A||B||C||D&&&E||F||G||H" gives userData
            // "A||B||C||D".
            userData = userList.ToString().Split(new string[] { "&&&" }, StringSplitOptions.None)[0];
            // Only the SIGN and ENCRYPT marks are cached; any other mark is still split but is
            // read again from the key on every call.
            if (mark.Equals(Mark.SIGN))
            {
                signCertData = userData;
            }
            else if (mark.Equals(Mark.ENCRYPT))
            {
                encCertData = userData;
            }
            else
            {
                ShowLog("没有设置算法过滤标识。");
            }
            // StringSplitOptions.None keeps empty fields, so positions stay fixed: "SN||||x||CERT"
            // gives ["SN","","x","CERT"], and index 3 is still the certificate.
            usercert = userData.Split(new string[] { "||" }, StringSplitOptions.None);



        }

        /// <summary>
        /// Loads the SIGN entry into usercert; the sign-side getters call this first.
        /// </summary>
        public void InitSCert()
        {
            this.GetUserData(Mark.SIGN);
        }


        /// <summary>
        /// Loads the ENCRYPT entry into usercert; the encryption getters and the envelope methods
        /// call this first.
        /// </summary>
        public void InitECert()
        {
            this.GetUserData(Mark.ENCRYPT);
        }

        /// <summary>
        /// The certificate type and both certificate arguments are not read; the method returns 1
        /// without touching the key.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns field 0 of the SIGN entry. Any failure, such as no key or an entry with no
        /// fields, is logged and returned as "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                this.InitSCert();
                //获取证书序列号
                return usercert[0];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Upper-cases the whole subject DN, splits it on ',' and returns the value of the first CN
        /// part. For example "cn=Foo Ltd,o=Bar" returns "FOO LTD". Returns null when no CN is
        /// found. A part without '=' throws, and the catch turns that into "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                this.InitSCert();
                //获取证书单位名称
                string unitName = usercert[1];
                if (!"".Equals(unitName))
                {
                    string[] unitNames = unitName.ToUpper().Split(',');
                    foreach (string names in unitNames)
                    {
                        string name = names.Split('=')[0];
                        string value = names.Split('=')[1];
                        if ("CN".Equals(name))
                        {
                            return value;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Loads the SIGN entry, then asks the SDK about its certificate text. The result is the
        /// SDK's return value converted with ToString, with no parsing or date conversion.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.InitSCert();
                //获取证书有效期
                object[] certInfoParam;
                // Info code 16 is passed with the certificate text at index 3. The client script
                // uses the same code for the end date.
                certInfoParam = new object[] { usercert[3], 16 };
                // If the SDK returns null, ToString throws, and the catch turns that into "".
                var certInfoResult = ClientSDK.GetType().InvokeMember("SOF_GetCertInfoEx",BindingFlags.InvokeMethod, null, ClientSDK, certInfoParam);
                return certInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored, and usercert is not refreshed here. It uses whichever certificate
        /// the last GetUserData call left, and throws, returning "", if none has been read yet.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            // Because usercert is not refreshed, calling GetCertEncrypt first makes this read the
            // encryption certificate's issuer instead of the signing one.
            try
            {
                //获取证书颁发者
                object[] certInfoParam;
                // Info code 5 is the same code the client script's Bfjg uses to read the issuer.
                certInfoParam = new object[] { usercert[3], 5 };
                // The result has the same shape as in GetCertValidDate: whatever the SDK returns,
                // converted with ToString.
                var certInfoResult = ClientSDK.GetType().InvokeMember("SOF_GetCertInfoEx",BindingFlags.InvokeMethod, null, ClientSDK, certInfoParam);
                return certInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Field 3 of the SIGN entry is the base64 signing certificate, which is returned as it is
        /// stored, without decoding.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                this.InitSCert();
                //获取签名证书公钥
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always signs in P7 mode 0 with an empty first argument; nDigest is not passed on. A null
        /// result is logged and returned as "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                object modeResult;
                // The mode is set on every call, so the SDK object signs in mode 0 even if other
                // code changed the mode earlier.
                modeResult = ClientSDK.GetType().InvokeMember("SOF_SetP7SignMode",
                BindingFlags.InvokeMethod, null, ClientSDK, new object[] { 0 });
                // A null or empty result from the mode call only shows a message; signing still
                // goes ahead.
                if (modeResult == null || "".Equals(modeResult))
                {
                    ShowLog("SignData--SOF_GetUserList失败");
                }
                object[] parameter;
                // The first argument is passed as an empty string and the data as the second
                // argument, the same order the browser-side SignData uses.
                parameter = new object[] { "", strData };
                object sRst = ClientSDK.GetType().InvokeMember("SOF_SignDataByP7",
                    BindingFlags.InvokeMethod, null, ClientSDK, parameter);
                if (sRst == null)
                {
                    ShowLog("CA签名失败");
                    return "";
                }
                return sRst.ToString();
            }
            catch (Exception ex)
            {
                // The log entry also carries the data that was to be signed.
                WriteLog(LogLevel.Error, "HBXYCA签名异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        //验签 
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                object[] parameterDataVerify;
                // Signature first, then the original data. The certificate, digest, address, port
                // and server-verify arguments are never passed on.
                parameterDataVerify = new object[] { StrDs, strOrgData };
                object strResult = ClientSDK.GetType().InvokeMember("SOF_VerifySignedDataByP7",
                    BindingFlags.InvokeMethod, null, ClientSDK, parameterDataVerify);
                // The SDK reports success as "0" and this method maps it to "1". For example SDK
                // "0" gives "1", and any other result gives "0". A null result throws on ToString
                // and also ends as "0". DataVerifyOnServer uses the opposite convention.
                if ("0" == (strResult.ToString()))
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
                WriteLog(LogLevel.Error, "HBXYCA验签异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Under ASP.NET the interop assembly is loaded from the site's bin folder; otherwise it is
        /// loaded from the folder of the running executable. A failed load is rethrown with a
        /// deployment message.
        /// </summary>
        private Type GetDynCAType()
        {
            string sPath = "";
            // HttpContext.Current is non-null only while code runs inside an ASP.NET request, so
            // the same class finds the assembly both in a web site and in a desktop host.
            if (HttpContext.Current != null)
            {
                sPath = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                sPath = Application.StartupPath;
            }

            Assembly assemblyDyn;
            try
            {
                // LoadFile needs an absolute path, which both branches above provide; the file
                // name is joined with a literal backslash.
                assemblyDyn = Assembly.LoadFile(sPath + @"\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                // The catch has no variable, so the original load error is not kept in the thrown
                // exception.
                throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
            }
            Type typeDyn = assemblyDyn.GetType(" SVS_S_SDK_COMLib.CSVS_S_SDKClass");

            // GetType returns null rather than throwing when the name is not found in the
            // assembly, so the null check is the only signal.
            if (typeDyn == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }
            return typeDyn;
        }


        /// <summary>
        /// Verifies on a remote service instead of the client key. Returns "0" when
        /// SOF_VerifySignedDataPkcs7 gives status 0, and "1" for null or any other status. Only
        /// the signature value Ds reaches the service; OrgDate and Cer are not sent.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type typeDyn = GetDynCAType();

                // A new component is created on every call, so server settings are made again each
                // time and nothing carries over between verifications.
                object objDyn = Activator.CreateInstance(typeDyn);
                MethodInfo methodInfoDyn = null;
                // Each method is looked up by name on the interop type, and a null MethodInfo is
                // reported as a missing module before any invoke.
                methodInfoDyn = typeDyn.GetMethod("SOF_SetServerInfo");
                if (methodInfoDyn == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }

                // CAVerifyURL must be "host:port", for example "verifyhost:8000" gives host
                // "verifyhost" and port 8000. Only the two exception types below are translated,
                // so a missing setting or a non-numeric port propagates to the caller unchanged.
                string[] serverurl = ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                // Host, integer port, the fixed service path and the value 30 are passed
                // positionally in the order SOF_SetServerInfo takes them.
                object[] parametersDyn = new object[] { serverurl[0], Convert.ToInt32(serverurl[1]), "/hbcaDSS/hbusiness", 30 };
                // SOF_SetHashMethod is called only when SOF_SetServerInfo returns 0. On any other
                // result, verification still runs with the component's own hash setting.
                if (Convert.ToInt32(methodInfoDyn.Invoke(objDyn, parametersDyn)) == 0)
                {
                    methodInfoDyn = typeDyn.GetMethod("SOF_SetHashMethod");

                    if (methodInfoDyn == null)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }
                    //创建调用后台方法的参数数组
                    object[] parametersDyn1 = new object[] { "SHA1" };
                    methodInfoDyn.Invoke(objDyn, parametersDyn1);
                }
                methodInfoDyn = typeDyn.GetMethod("SOF_VerifySignedDataPkcs7");

                // Only the signature value goes to the service; SOF_VerifySignedDataPkcs7 is given
                // a single argument.
                object[] parametersDyn2 = new object[] { Ds };

                if (methodInfoDyn == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                object objValueResult = methodInfoDyn.Invoke(objDyn, parametersDyn2);

                // The return is converted with Convert.ToInt32, so a non-numeric return throws
                // instead of falling into the "1" branch.
                if (objValueResult != null && Convert.ToInt32(objValueResult) == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Reflection wraps any exception thrown inside an invoked method in
                // TargetInvocationException, so the inner message carries the component's own
                // error.
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + e.InnerException.Message, null);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // A COMException usually has no inner exception, so its own message is used in
                // that case.
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + (e.InnerException != null ? e.InnerException.Message : e.Message), null);
            }

        }

        /// <summary>
        /// 获取CA的加密公钥
        /// </summary>
        /// <returns>
        /// </returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // After this call usercert holds the ENCRYPT entry, which affects a later
                // GetCertDN that does not reload.
                this.InitECert();
                //获取加密证书公钥
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// RSA数字信封加密
        /// </summary>
        /// <param name="strData">加密数据源</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Uses a certificate file when the path exists; otherwise it falls back to the
            // encryption certificate on the key. A missing or null path silently selects the key
            // branch because File.Exists returns false.
            string ret = "";
            if (File.Exists(strCertPath))
            {

                // Only the PEM marker lines are removed; line breaks stay in the text passed to
                // the SDK. For example "-----BEGIN CERTIFICATE-----\nMIIB...\n-----END
                // CERTIFICATE-----" becomes "\nMIIB...\n".
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    // A null SDK return throws on ToString and is reported through the catch as
                    // "".
                    ret = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt",
                                    BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBXYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    // This branch needs the key inserted, because InitECert may have to read the
                    // key when nothing is cached yet.
                    this.InitECert();
                    //获取加密证书公钥
                    string encCert = usercert[3];
                    ret = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt",
                                    BindingFlags.InvokeMethod, null, ClientSDK, new object[] { encCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBXYCA读Key加密异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return ret;
        }


        /// <summary>
        /// RSA数字信封解密
        /// </summary>
        /// <param name="strData">需解密的Key</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // InitECert runs first so that a missing key or SDK failure surfaces here, before
                // the decrypt call; the certificate text itself is not passed to
                // SOF_EnvelopeDecrypt.
                this.InitECert();
                string cert = usercert[3];

                // Only the enveloped data is passed; the SDK chooses the decryption key itself.
                return ClientSDK.GetType().InvokeMember("SOF_EnvelopeDecrypt",
                                    BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXYCA数据解密异常：" + ex.Message + Environment.NewLine + "HBXYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取客户端驱动JS
        public override StringBuilder EpClientJS()
        {
            // The script is returned as text for the page; the server-side COM object is not used
            // here, and each script function calls the page object whose id appears in
            // EpClientObj.
            StringBuilder csbResult = new StringBuilder();
            // The custom-layout script reads the key on every call. The default script caches the
            // first list entry per mark and also writes each result into the page's [PID]-prefixed
            // fields.
            if (UseCustomLayOut)
            {
                // Both layouts define InitClientCert to return true, so the page's initial check
                // always passes.
                csbResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // These globals are shared by all generated functions, so userData after any call
                // holds the entry for whichever mark was loaded last.
                csbResult.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum ,userCer;");
                // SOF_GetUserList may return several entries separated by '&&&'; only the first
                // one is used.
                csbResult.AppendLine("function GetUserData(Mark){ userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&'); userData = userCer[0].split('||') ;return userData;}");
                // The split into userData happens on the first entry only. For example
                // "A||B||C||D&&&E" gives ["A","B","C","D"].
                csbResult.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                csbResult.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");
                // As on the server, index 0 of the entry is the serial number.
                csbResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return userData[0]; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The CN runs from after the last "CN=" up to the last ", O=", or ", L=" when no
                // "O=" appears after position 0. For example "CN=Foo, O=Bar" gives "Foo".
                csbResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); var unitname = userData[1]; if(unitname.toUpperCase().lastIndexOf('O=') > 0) return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', O=')); else return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); return userData[3]; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); return userData[3];}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The custom layout reads the device number from the DJAx object, while the
                // default layout uses certs_obj.GetKeySN.
                csbResult.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // The custom layout passes the serial number at index 0 to SOF_GetCertInfo,
                // whereas the default layout and GetCertValidDate pass the certificate at index 3
                // to SOF_GetCertInfoEx.
                csbResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); return EndDate; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // This mirrors the server SignData call: mode 0 is set, then the data is signed
                // with an empty first argument.
                csbResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // This returns a boolean that is true only when the SDK answers '0', unlike the
                // server DataVerify, which returns the strings "1" and "0".
                csbResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // When the result is empty, the script shows an alert and the function returns
                // undefined instead of throwing.
                csbResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                csbResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Tries PIN check type 31 first and falls back to type 4 with the named CSP when
                // the result is not 1.
                csbResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(31, pwd, ''); if(rtn!=1) rtn = $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');  return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // The issuer is looked up by serial number at index 0 with code 5, the same code
                // the server GetCertDN uses with the certificate text.
                csbResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                // The default layout also writes each result into the page's [PID]-prefixed input
                // fields.
                csbResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                // The declaration also initialises the two cache strings, which the GetUserData
                // cache test below relies on.
                csbResult.AppendLine("var certID, certID2, SignCertB64='', CryptCertB64='', IssuerDN, userDN, EndDate ,userData , DeviceNum,userCer;");
                // The cache test relies on SignCertB64 and CryptCertB64 being initialised to '' in
                // the declaration above.
                csbResult.AppendLine("function GetUserData(Mark){if(Mark=='SIGN'&&SignCertB64!=''){ userData = SignCertB64.split('||');return userData;}else if(Mark=='ENCRYPT'&&CryptCertB64!=''){userData = CryptCertB64.split('||');return userData;} userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&');userData = userCer[0].split('||');  if(Mark=='SIGN'){SignCertB64=userCer[0];}else if(Mark=='ENCRYPT'){CryptCertB64=userCer[0];} return userData;}");
                csbResult.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                csbResult.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");
                // "[PID]" is emitted as literal text in the element ids written here and below.
                csbResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0]; $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // This variant loads the ENCRYPT entry before reading the subject, while the
                // custom layout loads SIGN, so the two can return different names when the
                // certificates differ.
                csbResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn =''; if(unitname.toUpperCase().lastIndexOf('O=') > 0) rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', O=')); else rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3];$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // GetKeySN is called on the certs_obj object declared in EpClientObj.
                csbResult.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('certs_obj').GetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // The function returns '' straight away; the field write after the return
                // statement is never reached.
                csbResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // This matches the server GetCertValidDate call: certificate text at index 3 with
                // code 16.
                csbResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfoEx(userData[3], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The seal index xh is not used here; 0 is passed instead, unlike the custom
                // layout, which passes xh.
                csbResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // The original data is stored in the page field before signing and the signature
                // afterwards, so both fields hold matching values after a successful call.
                csbResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;$$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                csbResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                csbResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // This is identical to the custom layout's CheckPin; the PIN check happens in the
                // browser object, while the server CheckUserPin does not check anything.
                csbResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(31, pwd, ''); if(rtn!=1) rtn = $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');  return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                csbResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            return csbResult;
        }

        /// <summary>
        /// The ids here are the names the generated script looks up through $$; the first CLSID is
        /// the same one CAInit activates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder csbResult = new StringBuilder();
            // Each object is zero-sized so that it loads on the page without showing; the ids are
            // what the script functions pass to $$.
            csbResult.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            csbResult.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");
            csbResult.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx' ></object>");
            csbResult.AppendLine("<object classid='clsid:18201FEF-1AC1-4900-8862-5EC6154BB307' height='0' width='0' id='certs_obj' ></object>");
            return csbResult;
        }

        /// <summary>
        /// No separate script is generated for this entry point; callers get an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder csbResult = new StringBuilder();
            return csbResult;
        }

        /// <summary>
        /// CA驱动名称。
        /// </summary>
        public override string EpClientAxdName()
        {

            // An empty name is returned for this driver.
            return "";
        }

        public override string ZhengShuType()
        {
            // The fixed code "2" is returned regardless of the certificate on the key.
            return "2";
        }

        /// <summary>
        /// No PIN is checked; the fixed value 2 is always returned.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            // The type is fixed to the personal signing value regardless of what is on the key.
            return (int)ECertType.RT_PERSONAL_SIGN;
        }

        /// <summary>
        /// Fixed sample of data, certificate and PKCS#7 signature. The three values must stay
        /// consistent with one another, so replace them together or not at all.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Callers look up the three values by these exact dictionary keys, so renaming a key
            // breaks the lookup even if the values stay valid.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIID8zCCA1ygAwIBAgIQS43IhqDdxZQfTNnzsRPV9zANBgkqhkiG9w0BAQUFADB5MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSFVCRUkxDjAMBgNVBAcMBVdVSEFOMTswOQYDVQQKDDJIdWlCZWkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyIENPLkxURDENMAsGA1UEAwwESEJDQTAeFw0xNzAxMTMwMjUwNDJaFw0xODAxMTMwMjUwNDJaMGwxCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmuZbljJcxDzANBgNVBAcMBuatpuaxiTEqMCgGA1UECgwh5rmW5YyX55yB5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DMQ8wDQYDVQQDDAbmooHmrKMwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANISl0HRLQoyandKDx+K6wdUVk1bYqhd3vIbNyn+QAQBTbG0NH9sSRzcwDlzwNCcKFV74G4uLNL4QoYfCl+5VIguqu8qeUVyqlp5Fh3FEoV4cuIr+q+fZJLsixORSiHPHJ2gc9ArepWSYuDnkgY131+i5Fx2YD6LycE/317z3CuNAgMBAAGjggGHMIIBgzAfBgNVHSMEGDAWgBRbeseo1d2pWh3CT8mToBXka5LEOzAMBgNVHRMEBTADAQEAMBAGBVQQCwcBBAcMBSoyMkEqMIHwBgNVHR8EgegwgeUwNqA0oDKkMDAuMQswCQYDVQQGEwJDTjEQMA4GA1UECwwHQUREMUNSTDENMAsGA1UEAwwEY3JsOTAxoC+gLYYraHR0cDovL3d3dy5oYmNhLm9yZy5jbi9jcmxfcnNhMTAyNC9jcmw5LmNybDB4oHagdIZybGRhcDovLzIyMS4yMzIuMjI0Ljc0OjEzODkvQ049Y3JsOSxPVT1BREQxQ1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQU3Tynm5Mh2DEfprxxyWuqrzkWENswIQYFKlYLBwEEGDEWoBQTEjM3MDgyOTE5OTYxMjA3MDA0NDANBgkqhkiG9w0BAQUFAAOBgQCHG1Jw9beGfRsDYu20aluIsw/vkrCW3kVaj7oLTq2xQlaNYbDW2wnkvue8fMtmMEGnIwDuVm1qLePVyacuiJWl1+gHPcAVrM6Rp/5udzaVCA+uvXvpTbVWj/X/VVxP/Jg0xGPoE94FIrMq37OBrZmYq18OVEuPBj/5G+iYXXri2A==" }, { "数据签名值", "MIIFawYJKoZIhvcNAQcCoIIFXDCCBVgCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIID9zCCA/MwggNcoAMCAQICEEuNyIag3cWUH0zZ87ET1fcwDQYJKoZIhvcNAQEFBQAweTELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhVQkVJMQ4wDAYDVQQHDAVXVUhBTjE7MDkGA1UECgwySHVpQmVpIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlciBDTy5MVEQxDTALBgNVBAMMBEhCQ0EwHhcNMTcwMTEzMDI1MDQyWhcNMTgwMTEzMDI1MDQyWjBsMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5rmW5YyXMQ8wDQYDVQQHDAbmrabmsYkxKjAoBgNVBAoMIea5luWMl+ecgeWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEPMA0GA1UEAwwG5qKB5qyjMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDSEpdB0S0KMmp3Sg8fiusHVFZNW2KoXd7yGzcp/kAEAU2xtDR/bEkc3MA5c8DQnChVe+BuLizS+EKGHwpfuVSILqrvKnlFcqpaeRYdxRKFeHLiK/qvn2SS7IsTkUohzxydoHPQK3qVkmLg55IGNd9fouRcdmA+i8nBP99e89wrjQIDAQABo4IBhzCCAYMwHwYDVR0jBBgwFoAUW3rHqNXdqVodwk/Jk6AV5GuSxDswDAYDVR0TBAUwAwEBADAQBgVUEAsHAQQHDAUqMjJBKjCB8AYDVR0fBIHoMIHlMDagNKAypDAwLjELMAkGA1UEBhMCQ04xEDAOBgNVBAsMB0FERDFDUkwxDTALBgNVBAMMBGNybDkwMaAvoC2GK2h0dHA6Ly93d3cuaGJjYS5vcmcuY24vY3JsX3JzYTEwMjQvY3JsOS5jcmwweKB2oHSGcmxkYXA6Ly8yMjEuMjMyLjIyNC43NDoxMzg5L0NOPWNybDksT1U9QUREMUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFN08p5uTIdgxH6a8cclrqq85FhDbMCEGBSpWCwcBBBgxFqAUExIzNzA4MjkxOTk2MTIwNzAwNDQwDQYJKoZIhvcNAQEFBQADgYEAhxtScPW3hn0bA2LttGpbiLMP75Kwlt5FWo+6C06tsUJWjWGw1tsJ5L7nvHzLZjBBpyMA7lZtai3j1cmnLoiVpdfoBz3AFazOkaf+bnc2lQgPrr176U21Vo/1/1VcT/yYNMRj6BPeBSKzKt+zga2ZmKtfDlRLjwY/+RvomF164tgxggE0MIIBMAIBATCBjTB5MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSFVCRUkxDjAMBgNVBAcMBVdVSEFOMTswOQYDVQQKDDJIdWlCZWkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyIENPLkxURDENMAsGA1UEAwwESEJDQQIQS43IhqDdxZQfTNnzsRPV9zAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIGAa73hGxZZnU0/r8dXVnwGyMym2Beo8tO72zj/ex67lX/6vigT4rZs4H3V90h1JxMOadhXAHCn7DLBNTwMjicnBj1Kq8qb4ieKTm8wZ04/HROPVt65RCitjUBq+9rNbtckwODq8z8S+a5hGkGjxVIxV1HRxzPQ9sz2bB84mFvuozU=" } };
        }

    }
}
