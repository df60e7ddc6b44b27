/*
 * Drives a certificate USB-key COM component through late-bound reflection calls. It reads the
 * signing and encryption certificates, signs, verifies, envelope-encrypts and decrypts data, and
 * also emits the matching browser script and object tags. CAInit creates one COM object that the
 * session methods share, and CertInit must follow it so the component gets initialized and
 * GetValue fills the cached certificate fields that the getters return. Most COM steps are
 * followed by GetErrorCode, where "0" means success and anything else becomes a 0, false or
 * empty-string result. The PIN is cached in a field, filled from a registry entry or a password
 * dialog, and cleared when the key rejects it. Server-side verification loads an interop assembly
 * from disk and uses its own object instead of the shared session.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Web;
using Microsoft.Win32;
using NorvoBex.JLAXNCA;


namespace NorvoBex
{
    namespace JLAXNCA
    {

        /// <summary>
        /// All session state lives in instance fields (COM object, cached PIN, cached certificate
        /// data), so each instance stands for one key session and its methods depend on the order
        /// in which they are called.
        /// </summary>
        class JLAXNCAImp : CommonCA
        {
            /// <summary>
            /// GetProgID returns this array itself, not a copy, so a caller that changes an element
            /// changes what later callers receive.
            /// </summary>
            string[] ProgIDS = { "", "" };
            /// <summary>
            /// Set by GetDynCAType to the interop assembly it loads from disk; only
            /// DataVerifyOnServer uses it.
            /// </summary>
            private Assembly ass;
            /// <summary>
            /// XML configuration passed to the COM Initialize call by CertInit, GetDecryptSK,
            /// GetDeviceNum and CheckUserPin; the browser script in EpClientJS uses a variant that
            /// adds a checkkeytimes element.
            /// </summary>
            private static string InitParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR01BLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>";
            /// <summary>
            /// Shared COM session created in CAInit and released in CAClose; every session method
            /// calls it through InvokeMember, so it must be non-null before any of them runs.
            /// </summary>
            private object JITComVCTKEx = null;
            /// <summary>
            /// Holds the last GetErrorCode result as a string; "0" is the only value treated as
            /// success, and each check overwrites it.
            /// </summary>
            string errorcode = "1";
            /// <summary>
            /// Cached key PIN; empty means not yet known, which makes GetPIN ask again.
            /// </summary>
            private string PIN = "";


            /// <summary>
            /// Of these selection arguments, only strCertType changes (to "SC" or "EC" in SignInit,
            /// EncInit and SignData); the others stay empty and are passed straight to SetCertEx
            /// and GetCertInfo.
            /// </summary>
            string strCertStoreType = "";
            string strCertType = "";
            string strCertDN = "";
            string strCertEmail = "";
            string strCertBase64Data = "";
            string strCertOID = "";
            /// <summary>
            /// Cache of certificate data filled by GetValue during CertInit; the getter methods
            /// return these values and get empty strings until CertInit has succeeded.
            /// </summary>
            string CertSN = "";
            string CertCN = "";
            string SignCert = "";
            string EnCert = "";
            string YouXiaoQi = "";
            string Bfjg = "";
            /// <summary>
            /// Only ever set to null, in CAClose.
            /// </summary>
            private object CertInfo = null;
            /// <summary>
            /// Guards the COM Initialize call in CertInit so it runs once per session; CAClose
            /// resets it so the next CertInit initializes again.
            /// </summary>
            private bool InitFlag = false;

            /// <summary>
            /// CA类型编号
            /// </summary>
            /// <returns></returns>
            public override int CAType()
            {
                // Fixed type number that identifies this implementation to the caller.
                return 322;
            }

            /// <summary>
            /// 获取驱动插件的名称。如果存在两种方式，则返回一个插件的名称。例如：1.axds/axca。 2.DynCAKey/DynCAToken。只返回第一个插件的名称。
            /// </summary>
            /// <returns>打包数据用的标识符，建议使用ActiveX的控件ID</returns>
            public override string[] GetProgID()
            {

                return ProgIDS;
            }

            /// <summary>
            /// 驱动初始化
            /// 【此阶段，不应进行与CA锁的交互操作。只做对象实始化】
            /// </summary>
            /// <returns>1成功，0失败</returns>
            public override int CAInit(int CAType)
            {
                try
                {
                    // Resolves the component class by its registered CLSID; if it cannot be
                    // created, the exception is logged and the method reports 0.
                    Type StandardDataLib = System.Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                    // Only the object is created here; the component's Initialize call waits for
                    // CertInit, in line with the rule that this stage must not talk to the key.
                    JITComVCTKEx = Activator.CreateInstance(StandardDataLib);
                    return 1;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JLAXCA驱动初始化异常：" + e.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + e.StackTrace);
                    return 0;
                }
              
            }

            public override void CAClose()
            {
                // Requires a successful CAInit, since a null object would throw here. "Finalize"
                // is the component's own method called by name, not the .NET finalizer; the fields
                // are then reset so a later CertInit starts a fresh session.
                JITComVCTKEx.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, JITComVCTKEx, null);
                JITComVCTKEx = null;
                CertInfo = null;
                InitFlag = false;
                
            }
            /// <summary>
            /// 初始化证书（签名证书，加密证书）
            /// 1.初始化证书信息，包括
            /// 【1】证书的SN
            /// 【2】签名证书，【3】加密证书，【4】证书有效期，【5】证书颁发者
            /// </summary>
            /// <param name="CertType">登陆的类型</param> 
            /// <param name="szSignCert">签名证书（用base64编码的证书）</param>
            /// <param name="szEncCert">加密证书（用base64编码的证书）</param>
            /// <returns>1，成功，0失败 </returns>
            public override int CertInit(int CertType, string szSignCert, string szEncCert)
            {
                try
                {
                    // Initialize runs only on the first CertInit of a session; later calls reuse
                    // the initialized component.
                    if (!InitFlag)
                    {
                        JITComVCTKEx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { InitParam });
                        InitFlag = true;
                    }
                    // The error code is read even when Initialize was skipped, so then it reflects
                    // whatever the component last reported.
                    errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                    if (errorcode != "0")
                    {           
                        return 0;
                    }
                    // Choose type 1 is set before any certificate is selected; SignData,
                    // doValidateCer and CheckUserPin set the same value before their own
                    // selections.
                    JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
                    // GetValue selects the signing and then the encryption certificate and caches
                    // their data; CertInit returns 1 only if both selections succeed.
                    if (GetValue())
                    {
                        return 1;
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书初始化异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return 0;
                }   
            }

            /// <summary>
            /// Sign data is read first, then encryption data. Each GetCertInfo call passes
            /// strCertType, which SignInit and EncInit have just set, so the same index reads from
            /// whichever certificate is selected. If EncInit fails, the sign fields are already
            /// updated, EnCert and YouXiaoQi keep their old values, and false is returned.
            /// </summary>
            public bool GetValue()
            {
                if (SignInit())
                {
                    // Reads info indexes 2, 0, 8 and 1 of the selected signing certificate into
                    // CertSN, CertCN, SignCert and Bfjg. Index 8 is read again under "EC" for
                    // EnCert.
                    CertSN = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 2, strCertOID }).ToString();
                    CertCN = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 0, strCertOID }).ToString();
                    SignCert = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 8, strCertOID }).ToString();
                    Bfjg = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 1, strCertOID }).ToString();
                }
                else
                {
                    return false;
                }
                if (EncInit())
                {
                    EnCert = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 8, strCertOID }).ToString();
                    YouXiaoQi = JITComVCTKEx.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertType, 6, strCertOID }).ToString();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Selects the "SC" certificate by the fixed issuer DN string. The fourth argument is
            /// the CertSN value cached by any earlier read (empty on the first call), whereas
            /// EncInit always passes an empty string there.
            /// </summary>
            public bool SignInit()
            {

                //初始化签名证书
                strCertType = "SC";
                // The issuer DN string here is the same filter used by every SetCert and SetCertEx
                // call in the class and in the generated script, so changing it means changing all
                // of them.
                JITComVCTKEx.GetType().InvokeMember("SetCertEx", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertStoreType,strCertType, strCertDN,CertSN, strCertEmail, "CN=AnXin SM2 CA,O=AnXin CA,C=CN", strCertBase64Data });
                errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                if (errorcode != "0")
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Selects the "EC" certificate the same way as SignInit and leaves strCertType at
            /// "EC", so GetCertInfo calls made after it read the encryption certificate.
            /// </summary>
            public bool EncInit()
            {
                
                //初始化加密证书
                strCertType = "EC";
                JITComVCTKEx.GetType().InvokeMember("SetCertEx", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCertStoreType, strCertType, strCertDN,"", strCertEmail, "CN=AnXin SM2 CA,O=AnXin CA,C=CN", strCertBase64Data });
                errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                if (errorcode != "0")
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// 证书序列号
            /// </summary>
            /// <returns></returns>
            public override string GetCertSN()
            {
                try
                {
                    return CertSN;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            /// <summary>
            /// 证书单位名称
            /// </summary>
            /// <returns></returns>
            public override string GetCertUnitName()
            {
                try
                {
                    // Takes the text between the first three characters and the first comma. For
                    // example "CN=Foo,O=Bar" gives stop 6 and returns "Foo". With no comma, stop
                    // is -1, Substring throws, and the catch returns "".
                    int stop = CertCN.IndexOf(',');
                    return CertCN.Substring(3, stop-3);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            /// <summary>
            /// 证书有效期
            /// </summary>
            /// <returns></returns>
            public override string GetCertValidDate()
            {
                try
                {
                    return YouXiaoQi;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }



            /// <summary>
            /// 证书颁发者
            /// </summary>
            /// <param name="WhichDN">使用 DN_QIANG_QIAN 或 DN_PU_QIAN(=0)</param>
            /// <returns></returns>
            public override string GetCertDN(string WhichDN)
            {
                try
                {
                    // Returns the issuer value cached from GetCertInfo index 1 during CertInit.
                    return Bfjg;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            /// <summary>
            /// 证书内容（使用CA证书库验证签名的情况，需要提取证书）
            /// </summary>
            /// <returns></returns>
            public override string GetCertConext()
            {
                 try
                {
                    // Returns the signing certificate read as info index 8 under "SC" during
                    // CertInit.
                    return SignCert;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

   
            /// <summary>
            /// 对一组数据进行签名，要求使用私有方式。
            /// 注意：如果UKEY锁需要输入密码，则通过这个函数来触发。
            /// </summary>
            /// <param name="strData">被签名数据</param>
            /// <param name="nDigest">数据摘要算法，SGD_SM3为摘要算法标识.参照:Define.Digest</param>
            /// <returns>签名结果，当签名失败时，返回空字符串。</returns>
            public override string SignData(string strData, Int16 nDigest)
            {
                try
                {
                    // Sets strCertType to "SC" so later GetCertInfo calls on the shared fields
                    // read the signing certificate.
                    strCertType = "SC";
                    // Fills PIN from the registry or a dialog when it is empty; a cached PIN is
                    // reused without asking.
                    if (GetPIN())
                    {
                    JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
                    // Uses SetCert (not SetCertEx) to select the "SC" certificate by issuer, right
                    // before presenting the PIN.
                    JITComVCTKEx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "SC", "","","", "CN=AnXin SM2 CA,O=AnXin CA,C=CN","" });
                    // SetPinCode must return "0". On any other value the cached PIN is cleared, so
                    // the next signing attempt asks for it again instead of resending the rejected
                    // one.
                    if (!JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN }).ToString().Equals("0"))
                        {
                            PIN = "";
                            return "";
                        }
                        // The detached signature string is returned as the component gives it,
                        // without a GetErrorCode check.
                        return JITComVCTKEx.GetType().InvokeMember("DetachSignStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();//返回签名值
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA签名异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                    return "";
                }
            }


            /// <summary>
            /// Asks for a PIN only when none is cached and returns true after that. An empty answer
            /// is stored as empty, so the next call asks again.
            /// </summary>
            public bool GetPIN()
            {
                if (PIN == "")
                PIN = GetPinFromUser();

                return true;

            }

            /// <summary>
            /// 验证数据（本地）
            /// </summary>
            /// <param name="strOrgData">原文</param>
            /// <param name="strCer">待验证的签名证书</param>
            /// <param name="StrDs">签名值</param>
            /// <param name="nDigest">数据摘要算法，SGD_SM3为摘要算法标识.参照:Define.Digest</param>
            /// <param name="strAddress">ldap服务器地址（未使用）</param>
            /// <param name="intPort">ldap服务器端口（未使用）</param>
            /// <param name="intSerVerify">检查证书链要求（未使用）</param>
            /// <returns>验证成功，返回"1"；失败，返回"0"；</returns>
            public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
            {
                try
                {
                    // The component returns "0" when the signature matches the original text; that
                    // is mapped to this method's "1" for success, and anything else to "0".
                    if (JITComVCTKEx.GetType().InvokeMember("VerifyDetachedSignStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { StrDs, strOrgData }).ToString() == "0")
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
                    WriteLog(LogLevel.Error, "JLAXCA验签异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                    return "0";
                }
            }

            #region 获取动态CA加密类型
            /// <summary>
            /// Finds the server-side verification class by loading the interop assembly from the
            /// application's binary folder; DataVerifyOnServer calls it on every verification.
            /// </summary>
            private Type GetDynCAType()
            {
                string CApath = "";
                // Under ASP.NET the folder is the site's bin directory from MapPath; outside a web
                // request it is the WinForms startup folder.
                if (HttpContext.Current != null)
                {
                    CApath = HttpContext.Current.Server.MapPath("~\\bin");
                }
                else
                {
                    CApath =Application.StartupPath;
                }
                try
                {
                    // Any load failure is replaced by an exception whose message names the missing
                    // file and points to the deployment document.
                    this.ass = Assembly.LoadFile(CApath + "\\Interop.JITClientCOMAPILib.dll");
                }
                catch
                {
                    throw new AlvorioCAException(0, "CA模块文件[Interop.JITClientCOMAPILib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
                }
                // The class is looked up by its full type name; if the assembly lacks it, an
                // exception is thrown rather than returning null.
                Type SHBPic = this.ass.GetType("JITClientCOMAPILib.JITClientProcClass");
                if (SHBPic == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                return SHBPic;
            }
            #endregion

            #region 服务器端验证
            ///<summary>服务器端验证
            ///</summary>
            ///<returns></returns>
            public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
            {
                try
                {
                    // CAVerifyURL is expected as host:port. Only the part before the first colon
                    // goes to the connect call, while the whole value is used in the service URI
                    // below. A missing setting makes Split throw a NullReferenceException, which
                    // is not one of the caught types and leaves the method.
                    string ServerIp = ConfigurationManager.AppSettings["CAVerifyURL"];
                    string[] vverifyServer0 = ServerIp.Split(':');
                    Type caType = this.GetDynCAType();
                    MethodInfo method = caType.GetMethod("InitServerConnectEx");
                    if (method == null)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }
                    // A fresh object from the loaded assembly, separate from the shared key
                    // session, so server verification does not disturb it.
                    object caObj = Activator.CreateInstance(caType);
                    // The second argument passed with the host is the fixed number 8000.
                    object[] connectArgs = new object[] { Convert.ToString(vverifyServer0[0]), 8000 };
                    object result = method.Invoke(caObj, connectArgs);
                    // A non-zero connect result ends the call with "1" before the URI is set.
                    if (Convert.ToInt32(result) != 0)
                    {
                        return "1";
                    }
                    method = caType.GetMethod("SetServerUriEx");
                    if (method == null)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }
                    object[] uriArgs = new object[] { "http://" + ServerIp + "/signserver/service/xml" };
                    result = method.Invoke(caObj, uriArgs);
                    if (Convert.ToInt32(result) != 0)
                    {
                        // When the URI cannot be set, the server connection is closed through
                        // FinalizeServerConnectEx if the method exists, and "1" is returned.
                        MethodInfo finalize = caType.GetMethod("FinalizeServerConnectEx");
                        if (finalize != null)
                        {
                            finalize.Invoke(caObj, null);
                        }
                        return "1";
                    }
                    if (Convert.ToInt32(result) == 0)
                    {
                        // At this point result is 0, so this branch always runs once connect and
                        // URI setup have succeeded.
                        method = caType.GetMethod("VerifyDetachedSign");
                        if (method == null)
                        {
                            throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                        }
                        object[] verifyArgs = new object[] { Ds, OrgDate };
                        result = method.Invoke(caObj, verifyArgs);
                        // Only a VerifyDetachedSign result of 0 yields "0". Every non-zero result
                        // of any step yields "1", the opposite mapping to DataVerify.
                        if (Convert.ToInt32(result) != 0)
                        {
                            return "1";
                        }
                        return "0";
                    }
                    return "1";
                }
                catch (TargetInvocationException e)
                {
                    // Reflection wraps exceptions from the invoked methods in
                    // TargetInvocationException; the inner message is appended to a
                    // driver-installation hint and rethrown as the CA exception type.
                    throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + e.InnerException.Message, null);
                }
                catch (COMException onp)
                {
                    throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + onp.InnerException.Message, null);
                }
            }
            #endregion


            /// <summary>
            /// 加密证书内容
            /// </summary>
            /// <returns></returns>
            public override string GetCertEncrypt()
            {
                try
                {
                    // Returns the encryption certificate read as info index 8 under "EC" during
                    // CertInit.
                    return EnCert;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }


            /// <summary>
            /// 重要：明文数据使用证书进行加密。
            ///       如果使用软证书，则使用证书文件中的证书进行加密，将密文返回。
            ///       如果使用CA锁，则直接使用CA锁的加密证书进行加密。
            /// </summary>
            /// <param name="strData">明文数据</param>          
            /// <param name="strCertPath">证书路径</param>  
            /// <returns>加密后的数据，加密失败返回""。</returns>
            public override string GetEncryptSK(string strData, string strCertPath)
            {
                string EncData = "";
                // The branch depends only on whether a file exists at strCertPath; a null or
                // non-existent path takes the key branch.
                if (File.Exists(strCertPath))
                {
                    try
                    {
                        //软证书情况下
                        ShowLog("\tJLAXCA使用软证书加密");
                        // Turns a PEM file into bare base64: the BEGIN/END marker lines are
                        // removed, then every carriage return and newline, so "-----BEGIN
                        // CERTIFICATE-----\nAB\nCD\n-----END CERTIFICATE-----" becomes "ABCD".
                        string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                        strCert = strCert.Replace("\r", "");
                        strCert = strCert.Replace("\n", "");
                        // doValidateCer first selects the key's "EC" certificate; SetCertByBase64
                        // then replaces that selection with the file's certificate, so the
                        // envelope is made for the file certificate.
                        if (doValidateCer())
                        {
                            JITComVCTKEx.GetType().InvokeMember("SetCertByBase64", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strCert }).ToString();//加密证书
                            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                            if (errorcode != "0")
                            {
                                return "";

                            }
                            // The first argument is an empty string and the second the plain text;
                            // the error code is checked after the call because a failed call can
                            // still return a value.
                            EncData = JITComVCTKEx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();
                            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                            if (errorcode != "0")
                            {
                                return "";
                            }
                            return EncData;
                        }
                        return "";
                    }
                    catch (Exception ex)
                    {
                        WriteLog(LogLevel.Error, "JLAXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
                else
                {
                    try
                    {

                        //锁的情况下
                        ShowLog("\tJLAXCA使用CA锁加密");
                        // With no certificate file, the key's own "EC" certificate selected by
                        // doValidateCer is the envelope recipient.
                        if (doValidateCer())
                        {
                            EncData = JITComVCTKEx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "", strData }).ToString();
                            errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                            if (errorcode != "0")
                            {
                                return "";

                            }
                            return EncData;
                        }
                        return "";
                    }
                    catch (Exception ex)
                    {
                        WriteLog(LogLevel.Error, "JLAXCA读Key加密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
            }


            /// <summary>
            /// 验证锁中的证书，证书可用返回true
            /// </summary>
            /// <returns></returns>
            public bool doValidateCer()
            {
                // Sets choose type 1 and then selects the "EC" certificate by issuer DN, checking
                // the error code after each step; a failure at either step returns false, and the
                // selection stays active for the encryption that follows.
                JITComVCTKEx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { 1 });
                errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                if (errorcode != "0")
                {
                    return false;
                }
                JITComVCTKEx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] {"EC", "", "","", "CN=AnXin SM2 CA,O=AnXin CA,C=CN","" });
                errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                if (errorcode != "0")
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// 重要：使用当前UKEY密钥中的证书进行解密
            /// 注意：用于消息的解密。  
            /// </summary>
            /// <param name="strData">密文数据（要求BASE64编码）</param>
            /// <returns>解密后的数据，解密失败返回""。</returns>
            public override string GetDecryptSK(string strData)
            {
                try
                {
                    if (GetPIN())
                    {
                        // Finalize followed by Initialize restarts the component session before
                        // the PIN is presented. The certificate selection made by CertInit is
                        // lost, but the cached certificate fields and InitFlag are unchanged.
                        JITComVCTKEx.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, JITComVCTKEx, null);
                        JITComVCTKEx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { InitParam });
                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            return "";
                        }
                        // Unlike SignData, the SetPinCode result is judged through GetErrorCode; a
                        // rejected PIN is cleared from the cache so it is asked for again next
                        // time.
                        JITComVCTKEx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { PIN });
                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            PIN = "";
                            return "";

                        }
                        // Seek flag "1" is set right before DecryptEnvelop; the generated browser
                        // script passes the number 1 for the same step.
                        JITComVCTKEx.GetType().InvokeMember("SetSeekFlag", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { "1" });
                        JITComVCTKEx.GetType().InvokeMember("DecryptEnvelop", BindingFlags.InvokeMethod, null, JITComVCTKEx, new object[] { strData });
                        errorcode = JITComVCTKEx.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                        if (errorcode != "0")
                        {
                            return "";

                        }
                        // The decrypted plain text is fetched with a separate getData call after
                        // DecryptEnvelop reports error code "0".
                        return JITComVCTKEx.GetType().InvokeMember("getData", BindingFlags.InvokeMethod, null, JITComVCTKEx, null).ToString();
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLAXCA数据解密异常：" + ex.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                
            }


            /// <summary>
            /// Builds browser script that repeats the server flow against the page element created
            /// by EpClientObj. Module variables hold the same cached values as the C# fields, and
            /// the returned values are also written into form elements whose ids start with the
            /// literal text "[PID]".
            /// </summary>
            public override StringBuilder EpClientJS()
            {
                StringBuilder js = new StringBuilder();
                // This copy of the initialization XML has an extra checkkeytimes item that the
                // server-side InitParam lacks.
                js.AppendLine("var InitParam = '<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR01BLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist><checkkeytimes><item times=\"1\" ></item></checkkeytimes></authinfo>';");
                js.AppendLine("var PIN = '';var decinit=false;var strCertStoreType = '';var strCertType = '';var strCertDN = '';var strCertSN = '';var strCertEmail = '';var strCertIssuserDN = '';var strCertBase64Data = '';var strCertOID='';var CertSN='';var CertCN ='';var SignCert ='';var EnCert ='';var YouXiaoQi ='';var Bfjg ='';var CertSubjectKey = '';var DeviceNum ='';var IsFinalize = false;var InitFlag =false;");
                // Takes the page element with id 'JITComVCTKEx' from EpClientObj as the client
                // object. IsFinalize is set only when GetValue succeeds, so SignData, VerifyData
                // and Encrypt initialize lazily on first use.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{if($$('JITComVCTKEx'))JITHTTPCLIENT=$$('JITComVCTKEx');JITHTTPCLIENT.Initialize(InitParam);InitFlag=true;if(JITHTTPCLIENT.GetErrorCode()!=0){return false;}else{JITHTTPCLIENT.SetCertChooseType(1);if(GetValue()){IsFinalize = true;return true;}else return false;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                js.AppendLine("function GetValue(){var bool = SignInit();if(bool) {CertSN =JITHTTPCLIENT.GetCertInfo(strCertType, 2, strCertOID);CertCN = JITHTTPCLIENT.GetCertInfo(strCertType, 0, strCertOID);SignCert=JITHTTPCLIENT.GetCertInfo(strCertType, 8, strCertOID);Bfjg = JITHTTPCLIENT.GetCertInfo(strCertType, 1, strCertOID);}else {return false;} bool = EncInit();if(bool){EnCert=JITHTTPCLIENT.GetCertInfo(strCertType, 8, strCertOID);YouXiaoQi = JITHTTPCLIENT.GetCertInfo(strCertType, 6, strCertOID);CertSubjectKey=JITHTTPCLIENT.GetCertInfo(strCertType, 7, '2.5.29.14');return true;}else return false;}");
                js.AppendLine("function SignInit(){strCertType = 'SC';JITHTTPCLIENT.SetCert(strCertType, '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', strCertBase64Data);if (JITHTTPCLIENT.GetErrorCode() != 0) {return false; } return true;}");
                js.AppendLine("function EncInit(){strCertType = 'EC';JITHTTPCLIENT.SetCert(strCertType, '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', strCertBase64Data);if (JITHTTPCLIENT.GetErrorCode() != 0) {return false; } return true;}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('[PID]SN').value=CertSN;return CertSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Same extraction as GetCertUnitName: the text from index 3 up to the first comma
                // of CertCN.
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var stop=CertCN.indexOf(','); var rtn = CertCN.substring(3,stop); $$('[PID]CN').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('[PID]PublicKey').value=SignCert; return SignCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('[PID]EPublicKey').value=EnCert;return EnCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // The form field gets the whole JSON text from GetKeyDevInfo, while the method
                // returns only the SerialNumber of the first array entry, the same value
                // GetDeviceNum returns on the server.
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn1 = JITHTTPCLIENT.GetKeyDevInfo();var rtn = JSON.parse(rtn1)[0].SerialNumber;$$('[PID]DeviceNum').value=rtn1; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // All whitespace is stripped from the subject key identifier before it is stored
                // and returned.
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {CertSubjectKey=CertSubjectKey.replace(/\\s+/g,'');$$('[PID]CK').value= CertSubjectKey;return CertSubjectKey; }");
                // Tries the 'DJAx' page element's GetValueEx first and falls back to a global
                // GetValueEx function with extra empty arguments when that throws.
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var rtn='';try{rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){rtn=GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'','','','','');}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('[PID]YXQ').value=YouXiaoQi;return YouXiaoQi;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // A signature result containing the text '0xE0000056' is replaced by an empty
                // string before it is stored and returned.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(!IsFinalize) this.InitClientCert() ;$$('[PID]OrgData').value=OrgData;JITHTTPCLIENT.SetCertChooseType(1);JITHTTPCLIENT.SetCert('SC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');var rtn =JITHTTPCLIENT.DetachSignStr('',OrgData);if(rtn.indexOf('0xE0000056')>-1)rtn='';$$('[PID]DS').value=rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(!IsFinalize) this.InitClientCert() ;var rtn = JITHTTPCLIENT.VerifyDetachedSignStr(SinInfo,OrgData);if(rtn==0) return true;return false}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
                // Empty input triggers an alert and returns nothing; otherwise doValidateCer
                // selects the "EC" certificate before EncryptEnvelopStr.
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!IsFinalize) this.InitClientCert() ;var rtn ='';if(OrgData.length==0){alert('原文不能为空，请输入原文!');}else{if(doValidateCer(OrgData)){rtn= JITHTTPCLIENT.EncryptEnvelopStr('',OrgData);if(JITHTTPCLIENT.GetErrorCode()!=0) {return '';}else{return rtn;}}}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // The decinit flag limits the Finalize/Initialize/select/seek sequence to the
                // first Decrypt on a page; later calls go straight to DecryptEnvelop.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ if(!decinit){JITHTTPCLIENT.Finalize();JITHTTPCLIENT.Initialize(InitParam);InitFlag=true;JITHTTPCLIENT.SetCertChooseType(1);JITHTTPCLIENT.SetCert('EC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');JITHTTPCLIENT.SetSeekFlag(1);decinit=true;}JITHTTPCLIENT.DecryptEnvelop(JiaMiData);if(JITHTTPCLIENT.GetErrorCode()!=0){return '';}else{rtn = JITHTTPCLIENT.GetData();return rtn;}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Bfjg; }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Returns 0 for an empty password. The session is restarted before SetPinCode, and
                // the password is cached in PIN only when SetPinCode returns 0. An Initialize
                // failure returns false rather than 0.
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd =='')return 0;JITHTTPCLIENT.Finalize();JITHTTPCLIENT.Initialize(InitParam);InitFlag=true;if(JITHTTPCLIENT.GetErrorCode()!=0){return false;}else{var result=JITHTTPCLIENT.SetPinCode(pwd);if(result==0){PIN=pwd;return 1;}else {return 0;}}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Unlike the C# doValidateCer, this version calls Finalize on the client object
                // whenever a step fails.
                js.AppendLine("function doValidateCer(OrgData){var result = true;JITHTTPCLIENT.SetCertChooseType(1);if(JITHTTPCLIENT.GetErrorCode()!=0){JITHTTPCLIENT.Finalize();return false;}JITHTTPCLIENT.SetCert('EC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');if(JITHTTPCLIENT.GetErrorCode()!=0){JITHTTPCLIENT.Finalize();result = false;}return result;}");
                
                return js;
            }
            public override StringBuilder EpClientObj()
            {
                StringBuilder html = new StringBuilder();
                // The element ids 'JITComVCTKEx' and 'DJAx' are the names the generated script
                // looks up, so they must match EpClientJS.
                html.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITComVCTKEx' ></object>");
                html.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");
                return html;
            }
            /// <summary>
            /// 返回类型2为HttpClient
            /// </summary>
            /// <returns></returns>
            public override string ZhengShuType()
            {
                return "2";
            }



            public override string EpClientAxdName()
            {
                return "";
            }

            public override StringBuilder EpClientJS4JS()
            {
                StringBuilder js4js = new StringBuilder();

                // TrimEnd plus "/" gives exactly one trailing slash: an application path of "/"
                // becomes "/", and "/app" becomes "/app/". It needs a current HTTP request.
                string ApplicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "AnXinJS/base64-polyfill.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "AnXinJS/initfun.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "AnXinJS/initxml.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "AnXinJS/JITHTTPCLIENT.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "AnXinJS/json2.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "common/aip_server.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "common/common.js\"></script>");
                js4js.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "common/nativeAjaxpost.js\"></script>");
                return js4js;
            }
            /// <summary>
            /// 获取硬件介质编号。
            /// </summary>
            /// <returns>获取硬件介质编号。</returns>
            public override string GetDeviceNum()
            {
                try
                {

                    // Uses its own short-lived component object instead of the shared session, so
                    // it works before CAInit and leaves that session untouched.
                    Type StandardDataLib = System.Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                    object objobj = Activator.CreateInstance(StandardDataLib);
                    objobj.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, objobj, new object[] { InitParam });         
                    string ret1 = objobj.GetType().InvokeMember("GetKeyDevInfo", BindingFlags.InvokeMethod, null, objobj, null).ToString();
                    // GetKeyDevInfo returns a JSON array; the SerialNumber of its first element is
                    // returned, so '[{"SerialNumber":"X1"}]' gives "X1". An empty array throws
                    // before Finalize is reached; the exception is logged and rethrown.
                    string ret = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.Linq.JArray.Parse(ret1)[0].ToString())["SerialNumber"].ToString();
                    objobj.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, objobj, null);
                    return ret;

                    
                }
                catch (Exception err)
                {
                    WriteLog(LogLevel.Error, "JXNNCA驱动获取硬件介质号异常：" + err.Message + Environment.NewLine + "JXNNCA错误堆栈为：" + err.StackTrace);
                    throw err;
                }

            }

            /// <summary>
            /// Checks a PIN on a separate component object. It returns 1 when JITVerifyPinCode
            /// returns "0", 0 for an empty password, an initialize error or a rejected PIN, and 2
            /// when an exception occurs.
            /// </summary>
            public override int CheckUserPin(string strPwd)
            {
                //验证用户
                try
                {
                    if (string.IsNullOrEmpty(strPwd))
                    {
                        return 0;
                    }
                    Type StandardDataLib = System.Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                    object objobj = Activator.CreateInstance(StandardDataLib);
                    // Finalize is called on the new object before Initialize, the same sequence
                    // the browser CheckPin uses.
                    objobj.GetType().InvokeMember("Finalize", BindingFlags.InvokeMethod, null, objobj, null);
                    objobj.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, objobj, new object[] { InitParam });
                    if (objobj.GetType().InvokeMember("GetErrorCode", BindingFlags.InvokeMethod, null, objobj, null).ToString() != "0")
                    {
                        return 0;
                    }
                    objobj.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, objobj, new object[] { 1 });
                    if(objobj.GetType().InvokeMember("JITVerifyPinCode", BindingFlags.InvokeMethod, null, objobj, new object[] { strPwd }).ToString().Equals("0"))
                    {
                        return 1;
                    }
                    return 0;
                    
                }
                catch (Exception err)
                {
                    // On an exception the full text is shown in a message box before logging, then
                    // 2 is returned so callers can tell a failure apart from a rejected PIN.
                    System.Windows.Forms.MessageBox.Show(err.ToString());
                    WriteLog(LogLevel.Error, "JLAXCA驱动密码校验失败：" + err.Message + Environment.NewLine + "JLAXCA错误堆栈为：" + err.StackTrace);
                    return 2;
                }

            }

            /// <summary>
            /// 获取证书类型。
            /// </summary>
            /// <returns>登录时使用的证书类型。</returns>
            public override int GetCerType()
            {
                return 1;
            }

            public override Dictionary<string,string> T_SignInfo()
            {
                // Fixed set of base64 sample data, a certificate and a signature value, keyed by
                // labels for original data, public key and signature value.
                Dictionary<string, string> t_SignInfo = new Dictionary<string, string> {
{"数据原文","MQ==" },
{"数据公钥","MIIDAjCCAqegAwIBAgIQLW46hQZunOyTVkKgkKJGrzAMBggqgRzPVQGDdQUAMDcxCzAJBgNVBAYTAkNOMREwDwYDVQQKDAhBblhpbiBDQTEVMBMGA1UEAwwMQW5YaW4gU00yIENBMB4XDTE3MDgwNDA1NTMwNVoXDTE5MDEzMTA1NTMwNVowZTELMAkGA1UEBhMCQ04xHjAcBgNVBAoMFeWQieael+aUv+WKoeacjeWKoee9kTEeMBwGA1UECwwV5ZCJ5p6X55yB5YWs5YWx6LWE5rqQMRYwFAYDVQQDDA3mtYvor5XkvIHkuJozMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEz7tvAPycXxcHvCYs33B9UK7VctAZYE0SNgLla0VrcdnBOB+XAZ2P4j0ArzpO+rtNPJAju7TfzU8f0JGicY9IE6OCAWMwggFfMB0GA1UdDgQWBBR/dlle//MgRsfhmVH2EJj2SSLntzCB7QYDVR0fBIHlMIHiMDKgMKAupCwwKjELMAkGA1UEBhMCQ04xDDAKBgNVBAsMA0NSTDENMAsGA1UEAwwEY3JsNDAyoDCgLoYsaHR0cDovL2Nvbm5lY3Rvci5hbnhpbmNhLmNvbS9zbTJjcmwvY3JsNC5jcmwweKB2oHSGcmxkYXA6Ly9zbTJsZGFwLmFueGluY2EuY29tOjM5MC9DTj1jcmw0LE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAOBgNVHQ8BAf8EBAMCBsAwHQYFKlYLBwQEFBMSMUpFSTk4MDM5NDg1NzIzMDA5MB8GA1UdIwQYMBaAFLt/+V44afhZZwmqd+HGgwQY6QEVMAwGCCqBHM9VAYN1BQADRwAwRAIgJH+ipIs5UvVoQPp7kOKnfkaRQTEzWZONHbscR1HIhXICIHSCx3pZGd1XiT02gh8JiH3jnnbOue79BbgNpN5g3pbe"},
{"数据签名值","MIID+QYKKoEcz1UGAQQCAqCCA+kwggPlAgEBMQwwCgYIKoEcz1UBgxEwDAYKKoEcz1UGAQQCAaCCAwYwggMCMIICp6ADAgECAhAtbjqFBm6c7JNWQqCQokavMAwGCCqBHM9VAYN1BQAwNzELMAkGA1UEBhMCQ04xETAPBgNVBAoMCEFuWGluIENBMRUwEwYDVQQDDAxBblhpbiBTTTIgQ0EwHhcNMTcwODA0MDU1MzA1WhcNMTkwMTMxMDU1MzA1WjBlMQswCQYDVQQGEwJDTjEeMBwGA1UECgwV5ZCJ5p6X5pS/5Yqh5pyN5Yqh572RMR4wHAYDVQQLDBXlkInmnpfnnIHlhazlhbHotYTmupAxFjAUBgNVBAMMDea1i+ivleS8geS4mjMwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATPu28A/JxfFwe8JizfcH1QrtVy0BlgTRI2AuVrRWtx2cE4H5cBnY/iPQCvOk76u008kCO7tN/NTx/QkaJxj0gTo4IBYzCCAV8wHQYDVR0OBBYEFH92WV7/8yBGx+GZUfYQmPZJIue3MIHtBgNVHR8EgeUwgeIwMqAwoC6kLDAqMQswCQYDVQQGEwJDTjEMMAoGA1UECwwDQ1JMMQ0wCwYDVQQDDARjcmw0MDKgMKAuhixodHRwOi8vY29ubmVjdG9yLmFueGluY2EuY29tL3NtMmNybC9jcmw0LmNybDB4oHagdIZybGRhcDovL3NtMmxkYXAuYW54aW5jYS5jb206MzkwL0NOPWNybDQsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MA4GA1UdDwEB/wQEAwIGwDAdBgUqVgsHBAQUExIxSkVJOTgwMzk0ODU3MjMwMDkwHwYDVR0jBBgwFoAUu3/5Xjhp+FlnCap34caDBBjpARUwDAYIKoEcz1UBg3UFAANHADBEAiAkf6KkizlS9WhA+nuQ4qd+RpFBMTNZk40duxxHUciFcgIgdILHelkZ3VeJPTaCHwmIfeOeds657v0FuA2k3mDelt4xgbkwgbYCAQEwSzA3MQswCQYDVQQGEwJDTjERMA8GA1UECgwIQW5YaW4gQ0ExFTATBgNVBAMMDEFuWGluIFNNMiBDQQIQLW46hQZunOyTVkKgkKJGrzAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIgRtr7c+ju7YfZF5FP9dzK8h+5+ookj0uXOPRvsxm+bPsCIQCqyJKPggsU4taz/Hog62z558X0hMwXENWajBuyawT3+Q=="}
                };
                return t_SignInfo;
            }

            public override bool NeedRootCheck()
            {
                return false;
            }

            /// <summary>
            /// 从注册表读取并解密设备对应的用户密码
            /// </summary>
            /// <param name="deviceNum">硬件介质编号</param>
            /// <returns>用户密码，读取失败返回""</returns>
            public static string GetUserPin(string deviceNum)
            {
                try
                {
                    // Looks up the value named by the device number under REGSOFTKEYNAME in the
                    // current user's hive; an empty result means no stored PIN.
                    string ks2 = GetRegistryData(Registry.CurrentUser, JLAXNCAImp.REGSOFTKEYNAME, deviceNum);
                    if (ks2 != "")
                    {
                        // The 3DES key text is the device number padded with '0' to at least 8
                        // characters and cut to 8: "1234" gives "12340000", "ABCDEFGHIJ" gives
                        // "ABCDEFGH". Any exception, including a decryption failure, makes the
                        // method return "".
                        return ComFunction.Decrypt3DES(ks2, deviceNum.PadRight(8, '0').Substring(0, 8));
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    return "";
                }
            }

            /// <summary>
            /// 读注册表
            /// </summary>
            /// <param name="root"></param>
            /// <param name="subkey"></param>
            /// <param name="name"></param>
            /// <returns></returns>
            public static string GetRegistryData(RegistryKey root, string subkey, string name)
            {
                string registData = "";
                // The subkey is opened with write access even though it is only read; a missing
                // subkey returns null, and "" is returned.
                RegistryKey rk = root.OpenSubKey(subkey, true);
                if (rk != null)
                {
                    try
                    {
                        // A missing value makes GetValue return null, so ToString throws; the
                        // exception is swallowed and "" is returned.
                        registData = rk.GetValue(name).ToString();
                    }
                    catch (Exception ee)
                    {
                    }
                }


                return registData;
            }

            /// <summary>
            /// 获取用户密码
            /// </summary>
            /// <returns>返回用户验证密码</returns>
            public string GetPinFromUser()
            {             
                string pin = "";
                // The registry lookup is tried only when a helper executable sits beside the
                // application. GetDeviceNum rethrows its errors, so a key read failure leaves this
                // method with an exception.
                if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    pin = JLAXNCAImp.GetUserPin(GetDeviceNum());
                }
                if (pin == "")
                {
                    // Without a stored PIN, a modal password dialog is shown and its passText is
                    // read after it closes; an empty entry is cached as empty.
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    pin = frm.passText;
                }
                PIN = pin;
                return this.PIN;
            }

            /// <summary>
            /// Current-user registry subkey where GetUserPin finds each device's encrypted PIN,
            /// stored under a value named by the device number.
            /// </summary>
            public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        }
       
    }
}
