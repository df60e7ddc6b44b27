/*
 * Wraps a smart-key signing component behind the CommonCA interface, reaching it through COM late
 * binding. CAInit creates two COM objects. CertInit initialises the component once and reads the
 * signing and encryption certificates into fields, and the getters then return those cached
 * strings. Signing, envelope encryption and decryption all drive the same JITComVCTKEx object,
 * where a GetErrorCode string of "0" marks success after each step. Once a PIN passes
 * VerifyUserPin it is cached in a field, so later calls skip the prompt. Server verification loads
 * an interop assembly by path, and EpClientJS and EpClientObj emit browser script and object tags
 * that repeat the same flow on the client.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;


namespace NorvoBex.JLAXCA
{
    #region CA类
    /// <summary>
    /// Instance state is the two COM objects plus the cached certificate fields. Every member that
    /// invokes JITComVCTKEx needs CAInit to have succeeded first, because each one dereferences
    /// that field directly.
    /// </summary>
    internal class JLAXCAImp : CommonCA
    {
        /// <summary>
        /// Fixed type number handed to the caller; the class never reads it itself.
        /// </summary>
        public override int CAType()
        {
            return 141;
        }

        /// <summary>
        /// Two empty program ids; GetProgID hands out this same array instance on every call.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Interop assembly assigned on every GetDynCAType call, so each server verification loads
        /// it again from disk.
        /// </summary>
        private Assembly ass = null;
        /// <summary>
        /// Creates the signing component and the certificate-info component from their class ids.
        /// Type.GetTypeFromCLSID does not check registration, so an unregistered class shows up as
        /// an exception from Activator.CreateInstance, which is logged and turned into 0. The
        /// component is not initialised here; CertInit does that lazily.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                System.Type oBJ = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                JITComVCTKEx = Activator.CreateInstance(oBJ);

                Type cert = Type.GetTypeFromCLSID(new Guid("6FA144DC-ADDC-45EE-B5D5-7F8888F92C36"));
                CertInfo = Activator.CreateInstance(cert);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 1、实现环境初始化
        /// </summary>
        string InitParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR01BLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR00uZGxs\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"bXRva2VuX2dtMzAwMF9wY3NjLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>";
        /// <summary>
        /// Holds the last GetErrorCode result as text and is shared by every method that calls the
        /// component; "0" means the preceding call succeeded. It starts as "1", so nothing reads as
        /// success before a real check has run.
        /// </summary>
        string errorcode = "1";
        /// <summary>
        /// Cached key PIN; empty means no PIN has been verified yet. Only GetPinFromUser sets it,
        /// after VerifyUserPin accepts the PIN, and GetPIN and GetDecryptSK reuse it afterwards.
        /// </summary>
        string PIN = "";
        /// <summary>
        /// This filter field and the others beside it stay empty and are passed unchanged to
        /// SetCertEx. Certificate selection therefore depends on the certificate type, the issuer
        /// name and, for signing, CertSN.
        /// </summary>
        string strCertStoreType = "";//证书存储位置
        /// <summary>
        /// Set to "SC" by SignInit or "EC" by EncInit; the GetCertInfo calls in GetValue read
        /// whichever certificate the most recent selection chose.
        /// </summary>
        string strCertType = "";
        string strCertDN = "";
        string strCertEmail = "";
        string strCertBase64Data = "";
        string strCertOID = "";
        /// <summary>
        /// Filled from GetCertInfo selector 2 on the signing certificate. SignInit passes it back
        /// to SetCertEx, so after the first read a later CertInit selects only the certificate with
        /// this serial.
        /// </summary>
        string CertSN = "";//序列号
        /// <summary>
        /// Subject text from selector 0; GetCertUnitName cuts the unit name out of it.
        /// </summary>
        string CertCN = "";//使用者信息
        string SignCert = "";//签名证书
        string EnCert = "";//加密证书
        /// <summary>
        /// Validity text from selector 6, read on the encryption certificate rather than the
        /// signing one.
        /// </summary>
        string YouXiaoQi = "";
        /// <summary>
        /// Issuer text from selector 1 of the signing certificate; GetCertDN returns it whatever
        /// WhichDN is.
        /// </summary>
        string Bfjg = "";//颁发机构

        /// <summary>
        /// Late-bound COM object for signing, envelope encryption and certificate selection; every
        /// call goes through InvokeMember because no interop type is referenced for it.
        /// </summary>
        object JITComVCTKEx = null;
        /// <summary>
        /// Certificate-info COM object used for VerifyUserPin and GetProviders; CheckUserPin
        /// replaces it with a fresh instance.
        /// </summary>
        object CertInfo = null;
        /// <summary>
        /// True once Initialize has run on JITComVCTKEx; CertInit uses it to initialise only once,
        /// and CAClose clears it.
        /// </summary>
        bool InitFlag = false;

        public JLAXCAImp()
        {
        }

        /// <summary>
        /// Finalises the component and drops both COM references. After this, CAInit has to run
        /// again before any method that touches JITComVCTKEx, since those methods dereference the
        /// field directly.
        /// </summary>
        public override void CAClose()
        {
            JITComVCTKEx.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, JITComVCTKEx, null);
            JITComVCTKEx = null;
            CertInfo = null;
            InitFlag = false;
        }
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                if (!InitFlag)
                {
                    // Initialize takes the XML library list held in InitParam. The same XML is
                    // also embedded in the script that EpClientJS returns, so any change to one
                    // has to be repeated in the other.
                    JITComVCTKEx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { InitParam });
                    InitFlag = true;
                }
                // Checked on every call, including calls where Initialize was skipped; any value
                // other than "0" makes CertInit return 0.
                errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                if (errorcode != "0")
                {
                    return 0;
                }
                else
                {
                    // Choose type 1 is set before GetValue selects certificates, the same value
                    // SignData and doValidateCer set before their own selections.
                    JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
                    // Returns 1 only when both the signing and the encryption certificate were
                    // found and their details cached.
                    if (GetValue())
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书初始化异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Selects the signing certificate and caches its serial, subject, certificate and issuer,
        /// then selects the encryption certificate and caches its certificate and validity. The
        /// signing fields are written before the encryption selection runs, so a false result after
        /// a failed EncInit still leaves them updated.
        /// </summary>
        public bool GetValue()
        {
            bool res = SignInit();
            if (res)
            {
                // The integer argument picks which detail GetCertInfo returns; the browser
                // script's GetValue uses the same numbers.
                CertSN = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 2, strCertOID }).ToString();
                CertCN = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 0, strCertOID }).ToString();
                SignCert = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 8, strCertOID }).ToString();
                Bfjg = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 1, strCertOID }).ToString();
            }
            else
            {
                return false;
            }
            res = EncInit();
            if (res)
            {
                EnCert = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 8, strCertOID }).ToString();
                YouXiaoQi = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 6, strCertOID }).ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the signing certificate by type "SC", the issuer name and the cached CertSN;
        /// true only when GetErrorCode then reports "0".
        /// </summary>
        public bool SignInit()
        {
            strCertType = "SC";
            JITComVCTKEx.GetType().InvokeMember("SetCertEx", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertStoreType, strCertType, strCertDN, CertSN, strCertEmail, "CN=AnXin SM2 CA,O=AnXin CA,C=CN", strCertBase64Data });
            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
            if (errorcode != "0")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Works like SignInit for the "EC" certificate but passes an empty serial, so the cached
        /// signing serial does not restrict the encryption certificate.
        /// </summary>
        public bool EncInit()
        {
            strCertType = "EC";
            JITComVCTKEx.GetType().InvokeMember("SetCertEx", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertStoreType, strCertType, strCertDN, "", strCertEmail, "CN=AnXin SM2 CA,O=AnXin CA,C=CN", strCertBase64Data });
            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
            if (errorcode != "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取证书序列号(十六进制)
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Value cached by GetValue; empty until CertInit has succeeded.
                return CertSN;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text between the three-character prefix and the first comma. For
                // CertCN "CN=Foo Co,O=X,C=CN" the comma is at index 9, so Substring(3, 6) gives
                // "Foo Co". With no comma, stop is -1, the length becomes -4, Substring throws,
                // and the catch returns "".
                int stop = CertCN.IndexOf(",");
                return CertCN.Substring(3, stop - 3);//使用者信息
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Validity of the encryption certificate as cached by GetValue.
                return YouXiaoQi;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Issuer of the signing certificate; the WhichDN argument does not change the
                // result.
                return Bfjg;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Base64 signing certificate from selector 8, cached by GetValue.
                return SignCert;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // GetPIN either prompts for and verifies a PIN or re-applies the cached one. It
                // returns true in both cases, so signing goes ahead with whatever PIN is cached at
                // that point.
                if (GetPIN())
                {
                    JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
                    // Selects the signing certificate by type and issuer only, without the serial
                    // filter that SignInit uses.
                    JITComVCTKEx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "SC", "", "", "", "CN=AnXin SM2 CA,O=AnXin CA,C=CN", "" });
                    JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN });

                    // DetachSignStr with an empty first argument returns detached signature text,
                    // so DataVerify needs the original data passed back in alongside it.
                    return JITComVCTKEx.GetType().InvokeMember("DetachSignStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA签名异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Makes a PIN available. With none cached it calls GetPinFromUser, which sets PIN only
        /// after successful verification; with one cached it sets that PIN on the component again.
        /// Both paths return true.
        /// </summary>
        public bool GetPIN()
        {
            if (PIN == "")
            {
                PIN = GetPinFromUser();
            }
            else
            {
                JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN });
            }
            return true;
        }

        public override string DataVerify(
            string strOrgData,
            string strCer,
            string StrDs,
            short nDigest,
            string strAddress,
            short intPort,
            short intSerVerify
        )
        {
            try
            {
                // VerifyDetachedSignStr takes the signature first and the original second; a
                // result of 0 means verified and maps to "1". The certificate, digest and address
                // arguments appear only in the error log.
                int res = Convert.ToInt32(JITComVCTKEx.GetType().InvokeMember("VerifyDetachedSignStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { StrDs, strOrgData }));
                if (res == 0)
                {
                    return "1";
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA验签异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Finds the interop type for server-side verification by loading its assembly from a path
        /// that depends on whether a web request is active.
        /// </summary>
        private Type GetDynCAType()
        {
            string DllPath = "";
            // 页面
            if (HttpContext.Current != null)
            {
                // Under a web request the assembly is looked for in the site's bin folder;
                // otherwise it is looked for beside the running executable.
                DllPath = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else // PC
            {
                DllPath = Application.StartupPath;
            }
            try
            {
                // LoadFile needs a full path; a missing or unreadable file becomes an
                // AlvorioCAException carrying deployment text.
                ass = Assembly.LoadFile(DllPath + "\\Interop.JITClientCOMAPILib.dll");
            }
            catch
            {
                throw new AlvorioCAException(
                    0,
                    "CA模块文件[Interop.JITClientCOMAPILib.dll]丢失，请参照《招投标驱动部署文档》部署。",
                    null
                );
            }
            // Assembly.GetType returns null for an unknown type name rather than throwing; the
            // next check turns that null into an exception.
            Type t = ass.GetType("JITClientCOMAPILib.JITClientProcClass");
            if (null == t)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }
            return t;
        }

        /// <summary>
        /// Verifies a detached signature through the signing server, using a fresh instance of the
        /// interop class: connect, set the service URI, then verify. It returns "0" only when
        /// VerifyDetachedSign returns 0, and "1" for any non-zero connect, URI or verification
        /// result. COM and invocation failures are rethrown as AlvorioCAException, and the Cer
        /// argument is never passed to the server.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Expected in the form host:port. Only urls[0], the part before the first colon,
                // goes to InitServerConnectEx along with 8000, while the full value including the
                // port is built into the service URI. A missing setting leaves url null, and Split
                // then throws a NullReferenceException that neither catch clause handles, so it
                // reaches the caller.
                string url = ConfigurationManager.AppSettings["CAVerifyURL"];
                string[] urls = url.Split(':');
                Type caType = GetDynCAType();
                // GetMethod returns null when no method has that name; each lookup here is checked
                // and reported as a missing module.
                MethodInfo serverConnect = caType.GetMethod("InitServerConnectEx");
                if (null == serverConnect)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                Object caObject = Activator.CreateInstance(caType);
                object[] args = new object[2] { Convert.ToString(urls[0]), 8000 };
                object result = serverConnect.Invoke(caObject, args);

                // A non-zero connect result ends with "1" straight away, without calling
                // FinalizeServerConnectEx.
                if (Convert.ToInt32(result) != 0)
                {
                    return "1";
                }

                serverConnect = caType.GetMethod("SetServerUriEx");
                if (null == serverConnect)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                args = new object[1] {
                    "http://" + url + "/signserver/service/xml"
                };
                result = serverConnect.Invoke(caObject, args);

                if (Convert.ToInt32(result) != 0)
                {
                    // After a failed URI set, the connection opened above is closed, provided the
                    // type offers FinalizeServerConnectEx.
                    MethodInfo serverDisconnect = caType.GetMethod("FinalizeServerConnectEx");
                    if (null != serverDisconnect)
                    {
                        serverDisconnect.Invoke(caObject, null);
                    }
                    return "1";
                }

                // connect
                if (Convert.ToInt32(result) == 0)
                {
                    // now verify signature
                    serverConnect = caType.GetMethod("VerifyDetachedSign");
                    // VerifyDetachedSign takes the signature before the original, the same order
                    // DataVerify uses with VerifyDetachedSignStr.
                    if (null == serverConnect)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }

                    args = new object[2] { Ds, OrgDate };
                    result = serverConnect.Invoke(caObject, args);

                    // A zero result here means verified and yields "0"; any non-zero result yields
                    // "1".
                    if (Convert.ToInt32(result) != 0)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                return "1";
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // MethodInfo.Invoke wraps any exception thrown inside the component in a
                // TargetInvocationException; the inner message is appended to the installation
                // hint.
                throw new AlvorioCAException(
                    0,
                    "服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message,
                    null
                );
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COMException can come from Activator.CreateInstance or from the calls
                // themselves; its inner message is used when present, otherwise its own message.
                throw new AlvorioCAException(
                    0,
                    "服务器上尚未安装好驱动，找不到所需的COM组件。" + (ex.InnerException != null ? ex.InnerException.Message : ex.Message),
                    null
                );
            }
        }

        /// <summary>
        /// Registry path under the current user where GetUserPin looks up a stored PIN for each
        /// device number.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";

        public override string GetCertEncrypt()
        {
            try
            {
                // Base64 encryption certificate from selector 8 of the "EC" certificate.
                return EnCert;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Envelope-encrypts strData to one of two certificates. When strCertPath names an existing
        /// file, the certificate in that file is used; otherwise the encryption certificate on the
        /// key is used. Every failure, whether an error code or an exception, returns an empty
        /// string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result = "";
            if (File.Exists(strCertPath))//加查证书文件是否存在
            {
                try
                {
                    ShowLog("\tJLAXCA使用软证书加密");
                    // Strips the PEM markers and, on the next line, the line breaks, leaving only
                    // the base64 body. A file with a header line, two base64 lines and a footer
                    // line ends up as the two base64 lines joined together.
                    string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    certBase64 = certBase64.Replace("\r", "").Replace("\n", "");
                    // doValidateCer first selects the key's encryption certificate.
                    // SetCertByBase64 runs after it, so the file certificate is the last one set
                    // before EncryptEnvelopStr.
                    if (doValidateCer())
                    {
                        JITComVCTKEx.GetType().InvokeMember("SetCertByBase64", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { certBase64 }).ToString();

                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            return "";
                        }
                        // EncryptEnvelopStr with an empty first argument returns the envelope
                        // text. The error code is read after the call, so a non-zero code discards
                        // any text that was returned.
                        result = JITComVCTKEx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();

                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            return "";
                        }
                        return result;
                    }
                    else
                        return "";
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else//调用key加密
            {
                try
                {
                    ShowLog("\tJLAXCA使用CA锁加密");
                    // No PIN is requested on this path; only the key's encryption certificate is
                    // selected before encrypting.
                    if (doValidateCer())
                    {
                        result = JITComVCTKEx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();

                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            return "";
                        }
                        return result;
                    }
                    else
                        return "";
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA读Key加密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Sets choose type 1, then selects the key's "EC" certificate by issuer, checking
        /// GetErrorCode after each step and returning false at the first non-zero code. Unlike the
        /// script version, it does not finalise the component on failure.
        /// </summary>
        public bool doValidateCer()
        {
            JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
            if (errorcode != "0")
            {
                return false;
            }
            JITComVCTKEx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "EC", "", "", "", "CN=AnXin SM2 CA,O=AnXin CA,C=CN", "" });
            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
            if (errorcode != "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decrypts an envelope with the key's private key and returns the plain text, or "" on any
        /// failure.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (GetPIN())
                {
                    // Finalize followed by Initialize resets the component before every
                    // decryption. InitFlag stays true, so CertInit will not initialise it again.
                    JITComVCTKEx.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, JITComVCTKEx, null);
                    JITComVCTKEx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { InitParam });
                    if (errorcode != "0")
                    {
                        return "";
                    }
                    // The PIN is set again because the reset above came after GetPIN had already
                    // applied it.
                    JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN });
                    errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                    if (errorcode != "0")
                    {
                        return "";
                    }
                    // Seek flag "1" is set before DecryptEnvelop; the script's Decrypt passes the
                    // same flag as a number.
                    JITComVCTKEx.GetType().InvokeMember("SetSeekFlag", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "1" });
                    JITComVCTKEx.GetType().InvokeMember("DecryptEnvelop", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strData });
                    errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                    if (errorcode != "0")
                    {
                        return "";
                    }
                    // getData returns the content produced by the preceding DecryptEnvelop call.
                    return JITComVCTKEx.GetType().InvokeMember("getData", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                }
                else return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA数据解密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /**
         * 浏览器端JS方式才可以
         */
        public override StringBuilder EpClientJS()
        {
            // Builds browser-side script that repeats this class's flow against the object tags
            // from EpClientObj. Module-level variables hold the same cached values, and the
            // EpCaObj.prototype methods read them, fill page elements whose ids contain [PID], and
            // call ThrowEx on failure.
            StringBuilder sb = new StringBuilder();
            String url = "";
            if (HttpContext.Current != null)
            {
                // Password page address with the current millisecond (0 to 999) as its id
                // parameter. Outside a web request it stays empty, and the script's GetPIN then
                // passes an empty address to showModalDialog.
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id="
                + System.DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            // Same XML as the InitParam field; keep the two in step.
            sb.AppendLine("var InitParam = '<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR01BLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR00uZGxs\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"bXRva2VuX2dtMzAwMF9wY3NjLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>';");
            // Script state. IsFinalize records that InitClientCert succeeded, so SignData,
            // VerifyData and Encrypt initialise only on first use; Decrypt clears it when a PIN is
            // rejected.
            sb.AppendLine("var PIN = '';var strCertStoreType = '';var strCertType = '';var strCertDN = '';var strCertSN = '';var strCertEmail = '';var strCertIssuserDN = '';var strCertBase64Data = '';var strCertOID='';var CertSN='';var CertCN ='';var SignCert ='';var EnCert ='';var YouXiaoQi ='';var Bfjg ='';var CertSubjectKey = '';var DeviceNum ='';var IsFinalize = false;var InitFlag =false;");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{if(!InitFlag) {$$('JITComVCTKEx').Initialize(InitParam);InitFlag=true;}if($$('JITComVCTKEx').GetErrorCode()!=0){return false;}else{$$('JITComVCTKEx').SetCertChooseType(1);if(GetValue()){IsFinalize = true;return true;}else return false;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("function GetValue(){var bool = SignInit();if(bool) {CertSN =$$('JITComVCTKEx').GetCertInfo(strCertType, 2, strCertOID);CertCN = $$('JITComVCTKEx').GetCertInfo(strCertType, 0, strCertOID);SignCert=$$('JITComVCTKEx').GetCertInfo(strCertType, 8, strCertOID);Bfjg = $$('JITComVCTKEx').GetCertInfo(strCertType, 1, strCertOID);}else {return false;} bool = EncInit();if(bool){EnCert=$$('JITComVCTKEx').GetCertInfo(strCertType, 8, strCertOID);YouXiaoQi = $$('JITComVCTKEx').GetCertInfo(strCertType, 6, strCertOID);CertSubjectKey=$$('JITComVCTKEx').GetCertInfo(strCertType, 7, '2.5.29.14');return true;}else return false;}");
            sb.AppendLine("function SignInit(){strCertType = 'SC';$$('JITComVCTKEx').SetCertEx(strCertStoreType, strCertType, strCertDN, CertSN, strCertEmail, 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', strCertBase64Data);if ($$('JITComVCTKEx').GetErrorCode() != 0) {return false; } return true;}");
            sb.AppendLine("function EncInit(){strCertType = 'EC';$$('JITComVCTKEx').SetCertEx(strCertStoreType, strCertType, strCertDN, '', strCertEmail,'CN=AnXin SM2 CA,O=AnXin CA,C=CN', strCertBase64Data);if ($$('JITComVCTKEx').GetErrorCode() != 0) {return false; } return true;}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('[PID]SN').value=CertSN;return CertSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Same cut as GetCertUnitName: from index 3 up to the first comma.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var stop=CertCN.indexOf(','); var rtn = CertCN.substring(3,stop); $$('[PID]CN').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('[PID]PublicKey').value=SignCert; return SignCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('[PID]EPublicKey').value=EnCert;return EnCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {CertSubjectKey=CertSubjectKey.replace(/\\s+/g,'');$$('[PID]CK').value= CertSubjectKey;return CertSubjectKey; }");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('[PID]YXQ').value=YouXiaoQi;return YouXiaoQi;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Runs InitClientCert when needed and stops if GetPIN fails. It then signs with the
            // "SC" certificate exactly as the C# SignData does, also writing the original and the
            // signature into page fields.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(!IsFinalize) this.InitClientCert() ;if(!GetPIN()) return false;$$('[PID]OrgData').value=OrgData;$$('JITComVCTKEx').SetCertChooseType(1);$$('JITComVCTKEx').SetCert('SC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');$$('JITComVCTKEx').SetPinCode(PIN);var rtn =$$('JITComVCTKEx').DetachSignStr('',OrgData);$$('[PID]DS').value=rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(!IsFinalize) this.InitClientCert() ;var rtn = $$('JITComVCTKEx').VerifyDetachedSignStr(SinInfo,OrgData);if(rtn==0) return true;return false}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!IsFinalize) this.InitClientCert() ;var rtn ='';if(OrgData.length==0){alert('原文不能为空，请输入原文!');}else{if(doValidateCer(OrgData)){rtn= $$('JITComVCTKEx').EncryptEnvelopStr('',OrgData);if($$('JITComVCTKEx').GetErrorCode()!=0) {return '';}else{return rtn;}}}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // A rejected PIN finalises the component and clears IsFinalize. Otherwise the script
            // re-initialises, selects the "SC" certificate and decrypts with seek flag 1.
            sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ if(!GetPIN()) {IsFinalize = false;$$('JITComVCTKEx').Finalize();return '';}$$('JITComVCTKEx').Initialize(InitParam);InitFlag=true;$$('JITComVCTKEx').SetCertChooseType(1);$$('JITComVCTKEx').SetCert('SC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');$$('JITComVCTKEx').SetPinCode(PIN);$$('JITComVCTKEx').SetSeekFlag(1);$$('JITComVCTKEx').DecryptEnvelop(JiaMiData);if($$('JITComVCTKEx').GetErrorCode()!=0){return '';}else{rtn = $$('JITComVCTKEx').getData();return rtn;}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Bfjg; }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 0 for an empty password. It returns 1 without checking the password when
            // GetKeyType detects the named provider; otherwise it returns 1 or 0 according to
            // VerifyUserPin's VerifyValue. On success the password becomes the cached PIN.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd =='')return 0;$$('JITComVCTKEx').Finalize();$$('JITComVCTKEx').Initialize(InitParam);InitFlag=true;if($$('JITComVCTKEx').GetErrorCode()!=0){return false;}else{if(GetKeyType()) return 1;else var result=$$('CertInfo').VerifyUserPin('ANXIN3KGM',pwd);var obj = eval('(' + result + ')');if(obj.VerifyValue==1){PIN=pwd;$$('JITComVCTKEx').SetPinCode(PIN);return 1;}else {return 0;}}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("function doValidateCer(OrgData){var result = true;$$('JITComVCTKEx').SetCertChooseType(1);if($$('JITComVCTKEx').GetErrorCode()!=0){$$('JITComVCTKEx').Finalize();return false;}$$('JITComVCTKEx').SetCert('EC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');if($$('JITComVCTKEx').GetErrorCode()!=0){$$('JITComVCTKEx').Finalize();result = false;}return result;}");
            // Drops the cached PIN when CertSN no longer matches the remembered strCertSN, then
            // either prompts through the password page or reuses PIN. Unlike the C# GetPIN, a
            // rejected password clears PIN, finalises the component and returns false.
            sb.AppendLine("function GetPIN(){ if(strCertSN=='')strCertSN=CertSN;else if(strCertSN!=CertSN){PIN='';CertSN=strCertSN;}if(PIN ==''){var password =window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else password = PIN;var result=$$('CertInfo').VerifyUserPin('ANXIN3KGM',password);var obj = eval('(' + result + ')');var vres = obj.VerifyValue;if(vres==1){$$('JITComVCTKEx').SetPinCode(password);PIN=password;return true;}else {PIN='';$$('JITComVCTKEx').Finalize();return false;}}");
            // Collects seals from the pObj control as "number-name@@@data" entries joined by
            // "|||", optionally only the one at index xh (-1 means all). Returns "" when
            // LoadSignature returns true or when nothing longer than ten characters was collected.
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||'; } if (sign.length > 10) { return sign.substring(0, sign.length - 3); } } return ''; }");
            // True only when the provider text exactly equals the one named provider, the same
            // test as the C# GetKeyType.
            sb.AppendLine("function GetKeyType(){var cspname=$$('CertInfo').GetProviders();if(cspname.length>0 && cspname=='FEITIAN ePassNG RSA Cryptographic Service Provider'){return true;}return false;}");
            return sb;
        }

        /**
        * 浏览器端控件对象
        */
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size object tags whose ids are the names the script looks up with $$; the
            // first two class ids are the ones CAInit creates in-process.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITComVCTKEx' ></object>");
            sb.AppendLine("<object classid='clsid:6FA144DC-ADDC-45EE-B5D5-7F8888F92C36' width='0' height='0' id='CertInfo' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            // pObj serves ReadSealInfo, and DJAx serves DeviceNum and QianZhangInfo in the script.
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return sb;
        }

        /**
         * 驱动的名字
         */
        public override string EpClientAxdName()
        {
            return "";
        }


        /**
       * 描述该证书支持什么类型的证书
       * @return  0: 所有证书均可用， 1：只能使用数字证书， 2：只能使用加密证书
       */
        public override string ZhengShuType()
        {
            return "2";
        }

        //是否存在根证书（0存在）
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 获取设备唯一标识方法，和GetValue('GET_KEY_SERIALNUMBER')获取的方式相同
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // The ActiveX wrapper is added to a Form that is never shown, between BeginInit and
            // EndInit, before GetValue is called. Any failure is logged and returns an empty
            // string, which GetUserPin then receives as the device number.
            AxHWPOSTILLib.AxHWPostil axHWPostil = null;
            try
            {
                axHWPostil = new AxHWPOSTILLib.AxHWPostil();
                axHWPostil.BeginInit();//定义控件
                Form form = new Form();
                form.Controls.Add(axHWPostil);
                axHWPostil.EndInit();
                string devid = axHWPostil.GetValue("GET_KEY_SERIALNUMBER");
                axHWPostil.Dispose();
                return devid;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (axHWPostil != null)
                {
                    axHWPostil.Dispose();
                }
            }

        }
        /// <summary>
        /// 判断USBKey口令是否正确
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 0 for an empty or rejected password or a failed initialisation, 1 when the
            // password is accepted or GetKeyType matches the named provider, and 2 when anything
            // throws. A separate signing-component instance is finalised and re-initialised for
            // the check, but the new certificate-info object replaces the shared CertInfo field.
            if (string.IsNullOrEmpty(strPwd))
                return 0;
            try
            {
                object oobj = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633")));

                Type cert = Type.GetTypeFromCLSID(new Guid("6FA144DC-ADDC-45EE-B5D5-7F8888F92C36"));
                CertInfo = Activator.CreateInstance(cert);
                oobj.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, oobj, null);
                oobj.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, oobj, new object[] { InitParam });
                if (oobj.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, oobj, null).ToString() != "0")
                {
                    return 0;
                }
                oobj.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, oobj, new object[] { 1 });
                if (GetKeyType())
                {
                    return 1;
                }
                // VerifyValue is 11 characters long, so stop + 14 skips the three characters that
                // follow the key. In text such as "VerifyValue":"1" those three are the closing
                // quote, the colon and the opening quote, and the character read is 1. Anything
                // other than "1" at that position returns 0.
                string result = CertInfo.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertInfo, new object[] { "ANXIN3KGM", strPwd }).ToString();
                int stop = result.IndexOf("VerifyValue");
                if (result.Substring(stop + 14, 1).CompareTo("1") != 0)
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLAXCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Compares the text from GetProviders with one exact provider name; any other text gives
        /// false.
        /// </summary>
        public bool GetKeyType()
        {
            string cspname = CertInfo.GetType().InvokeMember("GetProviders", BindingFlags.InvokeMethod, null, CertInfo, null).ToString();
            if (cspname.Length > 0 && cspname == "FEITIAN ePassNG RSA Cryptographic Service Provider")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>0:软证书 1：硬证书</returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed base64 sample of an original, a certificate and a detached signature value
            // under three label keys, returned in a new dictionary on each call.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            signInfo.Add("数据公钥", "MIIDAjCCAqegAwIBAgIQLW46hQZunOyTVkKgkKJGrzAMBggqgRzPVQGDdQUAMDcxCzAJBgNVBAYTAkNOMREwDwYDVQQKDAhBblhpbiBDQTEVMBMGA1UEAwwMQW5YaW4gU00yIENBMB4XDTE3MDgwNDA1NTMwNVoXDTE5MDEzMTA1NTMwNVowZTELMAkGA1UEBhMCQ04xHjAcBgNVBAoMFeWQieael+aUv+WKoeacjeWKoee9kTEeMBwGA1UECwwV5ZCJ5p6X55yB5YWs5YWx6LWE5rqQMRYwFAYDVQQDDA3mtYvor5XkvIHkuJozMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEz7tvAPycXxcHvCYs33B9UK7VctAZYE0SNgLla0VrcdnBOB+XAZ2P4j0ArzpO+rtNPJAju7TfzU8f0JGicY9IE6OCAWMwggFfMB0GA1UdDgQWBBR/dlle//MgRsfhmVH2EJj2SSLntzCB7QYDVR0fBIHlMIHiMDKgMKAupCwwKjELMAkGA1UEBhMCQ04xDDAKBgNVBAsMA0NSTDENMAsGA1UEAwwEY3JsNDAyoDCgLoYsaHR0cDovL2Nvbm5lY3Rvci5hbnhpbmNhLmNvbS9zbTJjcmwvY3JsNC5jcmwweKB2oHSGcmxkYXA6Ly9zbTJsZGFwLmFueGluY2EuY29tOjM5MC9DTj1jcmw0LE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAOBgNVHQ8BAf8EBAMCBsAwHQYFKlYLBwQEFBMSMUpFSTk4MDM5NDg1NzIzMDA5MB8GA1UdIwQYMBaAFLt/+V44afhZZwmqd+HGgwQY6QEVMAwGCCqBHM9VAYN1BQADRwAwRAIgJH+ipIs5UvVoQPp7kOKnfkaRQTEzWZONHbscR1HIhXICIHSCx3pZGd1XiT02gh8JiH3jnnbOue79BbgNpN5g3pbe");
            signInfo.Add("数据签名值", "MIID+QYKKoEcz1UGAQQCAqCCA+kwggPlAgEBMQwwCgYIKoEcz1UBgxEwDAYKKoEcz1UGAQQCAaCCAwYwggMCMIICp6ADAgECAhAtbjqFBm6c7JNWQqCQokavMAwGCCqBHM9VAYN1BQAwNzELMAkGA1UEBhMCQ04xETAPBgNVBAoMCEFuWGluIENBMRUwEwYDVQQDDAxBblhpbiBTTTIgQ0EwHhcNMTcwODA0MDU1MzA1WhcNMTkwMTMxMDU1MzA1WjBlMQswCQYDVQQGEwJDTjEeMBwGA1UECgwV5ZCJ5p6X5pS/5Yqh5pyN5Yqh572RMR4wHAYDVQQLDBXlkInmnpfnnIHlhazlhbHotYTmupAxFjAUBgNVBAMMDea1i+ivleS8geS4mjMwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATPu28A/JxfFwe8JizfcH1QrtVy0BlgTRI2AuVrRWtx2cE4H5cBnY/iPQCvOk76u008kCO7tN/NTx/QkaJxj0gTo4IBYzCCAV8wHQYDVR0OBBYEFH92WV7/8yBGx+GZUfYQmPZJIue3MIHtBgNVHR8EgeUwgeIwMqAwoC6kLDAqMQswCQYDVQQGEwJDTjEMMAoGA1UECwwDQ1JMMQ0wCwYDVQQDDARjcmw0MDKgMKAuhixodHRwOi8vY29ubmVjdG9yLmFueGluY2EuY29tL3NtMmNybC9jcmw0LmNybDB4oHagdIZybGRhcDovL3NtMmxkYXAuYW54aW5jYS5jb206MzkwL0NOPWNybDQsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MA4GA1UdDwEB/wQEAwIGwDAdBgUqVgsHBAQUExIxSkVJOTgwMzk0ODU3MjMwMDkwHwYDVR0jBBgwFoAUu3/5Xjhp+FlnCap34caDBBjpARUwDAYIKoEcz1UBg3UFAANHADBEAiAkf6KkizlS9WhA+nuQ4qd+RpFBMTNZk40duxxHUciFcgIgdILHelkZ3VeJPTaCHwmIfeOeds657v0FuA2k3mDelt4xgbkwgbYCAQEwSzA3MQswCQYDVQQGEwJDTjERMA8GA1UECgwIQW5YaW4gQ0ExFTATBgNVBAMMDEFuWGluIFNNMiBDQQIQLW46hQZunOyTVkKgkKJGrzAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIgRtr7c+ju7YfZF5FP9dzK8h+5+ookj0uXOPRvsxm+bPsCIQCqyJKPggsU4taz/Hog62z558X0hMwXENWajBuyawT3+Q==");
            return signInfo;
        }

        /// <summary>
        /// Looks up a PIN stored under REGSOFTKEYNAME, using the device number as the value name,
        /// and decrypts it with 3DES. The key text is the device number padded or cut to eight
        /// characters: "AB12" becomes "AB120000" and "0123456789" becomes "01234567". A missing
        /// value or any exception gives an empty string.
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string seal = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (seal != "")
                {
                    return ComFunction.Decrypt3DES(seal, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string stringDir = "";
            // Opens the key with the writable flag. A missing key leaves the result empty; a
            // missing value makes GetValue return null, so ToString throws and the catch sets the
            // result to empty.
            RegistryKey target_key = root.OpenSubKey(subkey, true);
            if (target_key != null)
            {
                try
                {
                    stringDir = target_key.GetValue(name).ToString();
                }
                catch (Exception ex)
                {
                    stringDir = "";
                }

            }
            return stringDir;
        }

        /// <summary>
        /// Takes the PIN from the registry when DetectionTool2.exe sits beside the executable and a
        /// stored PIN exists; otherwise it takes it from the password dialog. The PIN is then
        /// verified with CertInfo, and only a verified PIN is cached and applied to the component;
        /// a rejected one returns empty and leaves PIN unchanged. Exceptions are not caught here,
        /// so they surface in the catch of the calling SignData or GetDecryptSK.
        /// </summary>
        public string GetPinFromUser()
        {
            string pin = "";
            if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
            {
                pin = GetUserPin(GetDeviceNum());
            }
            if (pin == "")
            {
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                pin = frm.passText;
            }

            string result = CertInfo.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertInfo, new object[] { "ANXIN3KGM", pin }).ToString();
            // Same VerifyValue test as CheckUserPin. A result without that key makes stop -1, so
            // the character at index 13 is tested instead, or Substring throws when the text is
            // shorter than that.
            int stop = result.IndexOf("VerifyValue");
            if (result.Substring(stop + 14, 1).CompareTo("1") != 0)
            {
                return "";
            }
            PIN = pin;
            JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN });
            return PIN;
        }
    }
    #endregion
}
