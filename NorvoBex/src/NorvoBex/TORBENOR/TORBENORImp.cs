/*
 * Wraps a COM client SDK, created from a fixed CLSID and called only through late-bound
 * reflection, in the CommonCA interface for certificate lookup, signing, verification and envelope
 * encryption. CAInit must succeed first, because nearly every later call goes through ClientSDK;
 * CAClose drops the object. The certificate getters reload the certificate list through
 * GetUserData, which overwrites the shared usercert array, then read one fixed index from it.
 * Server verification instead loads a separate interop assembly from disk. EpClientJS and
 * EpClientObj emit browser script and object tags that make the same SDK calls on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using System.Web;
using System.Configuration;


namespace NorvoBex.TORBENOR
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class TORBENORImp : CommonCA
    {
        /// <summary>
        /// ProgIDs returned by GetProgID for driver install and presence checks; nothing else in
        /// this class reads them.
        /// </summary>
        string[] ProgIDS ={"HWPOSTIL.HWPostilCtrl.1","CSVS_C_SDK.1"};
        /// <summary>
        /// Late-bound SDK instance. It is null until CAInit succeeds and again after CAClose. Calls
        /// made while it is null throw NullReferenceException, which each wrapped method's catch
        /// turns into its failure value.
        /// </summary>
        private object ClientSDK;
        /// <summary>
        /// Fields of the first certificate entry from the most recent GetUserData call. Index 0 is
        /// used as the serial, 1 as the subject string and 3 as the Base64 certificate. Every
        /// getter overwrites it, so a read of the signing policy is replaced by the next encryption
        /// read; all methods of the instance share it without locking.
        /// </summary>
        string[] usercert;

        public override int CAType()
        {
            // Fixed type code for this implementation, returned without consulting the SDK.
            return 87;
        }

        /// <summary>
        /// 获取各CA驱动的控件编号，用于驱动安装与市场本控件检测
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field's own array instance, so any change a caller makes is seen by
            // later calls.
            return ProgIDS;
        }

        /// <summary>
        /// 驱动初始化
        /// </summary>   
        /// <returns>1: 初始化成功; 0: 初始化失败</returns>
        public override int CAInit(int CAType)
        {
            // The CAType argument is not used; initialisation only creates the COM object.
            try
            {
                // The class is looked up by CLSID, the same one EpClientObj puts on the page. If
                // it is not registered, the failure comes out of the creation step and lands in
                // the catch, which returns 0.
                Type t = Type.GetTypeFromCLSID(
                    new Guid("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));
                ClientSDK = Activator.CreateInstance(t);

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA驱动初始化异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 释放对象
        /// </summary>
        public override void CAClose()
        {
            // Only the managed reference is dropped. No Marshal.ReleaseComObject call is made, so
            // the COM object lives until the runtime collects it.
            ClientSDK = null;
        }

        /// <summary>
        /// Loads the certificate list for one application policy and keeps the first entry's
        /// fields. It has no try block, so SDK or split failures propagate to the calling method's
        /// catch.
        /// </summary>
        public void GetUserData(string mark)
        {
            // The policy is set before the list is read, in the same order the generated client
            // script uses.
            ClientSDK.GetType().InvokeMember("SOF_SetCertAppPolicy", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { mark });
            // The list text holds entries separated by "&&&". For example,
            // "S1||CN=A||x||C1&&&S2||..." yields the entries "S1||CN=A||x||C1" and "S2||...". A
            // null result from SOF_GetUserList throws on ToString.
            string[] userCer = ClientSDK.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, null).ToString().Split(new string[] { "&&&" }, StringSplitOptions.None);
            // Only the first entry is used and later certificates are ignored. An empty list gives
            // a one-element array [""], so reading index 1 or 3 later throws
            // IndexOutOfRangeException.
            usercert = userCer[0].Split(new string[] { "||" }, StringSplitOptions.None);
        }
        public void InitSCert()
        {
            // Reloads usercert for the "SIGN" policy.
            GetUserData("SIGN");
        }
        public void InitECert()
        {
            // Reloads usercert for the "ENCRYPT" policy.
            GetUserData("ENCRYPT");
        }

        /// <summary>
        /// 证书环境初始化
        /// </summary>
        /// <param name="CertType">证书类型，Dll文件设置</param>
        /// <param name="szSignCert">证书信任列表</param>
        /// <param name="szEncCert">为null，不用</param>
        /// <returns>1：成功 0：失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 without touching the SDK or any of its arguments, so certificate setup
                // never reports failure.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书初始化异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // The list is re-read on every call rather than cached, so a key swapped between
                // calls is picked up.
                InitSCert();
                // A missing key or an empty list gives an empty string here, either the element
                // itself or the catch result.
                return usercert[0];

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取序列号异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书中所代表的使用者的名称
        /// </summary>
        /// <returns>证书主题</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The subject name is taken from the ENCRYPT list, not the signing list used by
                // the other getters.
                InitECert();
                string unitname = usercert[1];
                // The start is just after the last "CN=". For "C=X, CN=Acme, L=City", LastIndexOf
                // gives 6, so start is 9.
                int start = unitname.LastIndexOf("CN=") + 3;
                // The length runs to the last ", L=". In the example that is 13 - 9 = 4, giving
                // "Acme". If ", L=" is missing or comes before CN=, the length is negative and
                // Substring throws ArgumentOutOfRangeException, so the method returns "".
                return unitname.Substring(start, unitname.LastIndexOf(", L=") - start);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的有效期
        /// </summary>
        /// <returns>yyyyMMddHHmmss</returns>
        public override string GetCertValidDate()
        {

            try
            {
                InitSCert();
                // Passes the signing serial and selector 16 to SOF_GetCertInfo and returns the
                // SDK's text unchanged; no date reformatting happens here.
                return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0], 16 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取当前证书颁发者
        /// </summary>
        /// <param name="WhichDN">证书类型 0：签名证书 1：加密证书</param>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                InitSCert();
                // WhichDN is ignored. The call always uses the signing certificate's serial with
                // selector 5.
                return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0], 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥Base64字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                InitSCert();
                // Index 3 of the signing entry is returned as-is; the method does no Base64 check.
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">摘要类型,目前仅支持SHA1或SHA256<br />(HH_SGN_DIGEST_ALGORITHM_SHA1,HH_SGN_DIGEST_ALGORITHM_SHA256)</param>
        /// <returns>签名值Base64字符串</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Sign mode 0 is set before every signature, so a mode left behind by other code
                // does not carry over. nDigest is not passed to the SDK.
                ClientSDK.GetType().InvokeMember("SOF_SetP7SignMode", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { 0 });

                // The first argument is an empty string, so certificate selection is left to the
                // SDK. Null from the SDK throws on ToString and gives "".
                return ClientSDK.GetType().InvokeMember("SOF_SignDataByP7", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { "", strData }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA签名异常：" + ex.Message + Environment.NewLine
                                          + "HBXNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">签名数据原文</param>
        /// <param name="strCer">签名公钥（Base64字符串）</param>
        /// <param name="StrDs">签名值（Base64字符串）</param>
        /// <param name="nDigest">摘要类型，支持SHA1/SHA256</param>
        /// <param name="strAddress">服务器地址 </param>
        /// <param name="intPort">端口号</param>
        /// <param name="intSerVerify">是否需要调用验签服务器</param>
        /// <returns>1：数据匹配 0：数据不一致</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // An SDK result of "0" maps to "1" (match). Any other result maps to "0". strCer,
                // nDigest, strAddress, intPort and intSerVerify are not used.
                if (ClientSDK.GetType().InvokeMember("SOF_VerifySignedDataByP7", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { StrDs, strOrgData }).ToString() == "0")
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
                WriteLog(LogLevel.Error, "HBXNCA验签异常：" + ex.Message + Environment.NewLine
                                          + "HBXNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // Exceptions also return "0", so callers cannot tell an SDK failure from a
                // mismatch.
                return "0";
            }
        }
        /// <summary>
        /// 获取Dll中的CATYPE
        /// </summary>
        /// <returns></returns>
        private Type GetDynCAType()
        {
            // Finds the folder that should hold the interop assembly.
            string strSrvPath = "";
            // HttpContext.Current is non-null only on a thread serving a web request.
            if (HttpContext.Current != null)
            {
                // Inside a web request, the application's bin folder is used.
                strSrvPath = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                // Otherwise the Windows Forms startup folder is used, for desktop hosts.
                strSrvPath = Application.StartupPath;
            }

            System.Reflection.Assembly svsAssembly;

            try
            {
                // The path is built by string concatenation with a backslash. Any load failure is
                // replaced by AlvorioCAException, and the original exception is discarded.
                svsAssembly = System.Reflection.Assembly.LoadFile(strSrvPath + @"\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
            }

            // Assembly.GetType returns null rather than throwing when the name is not found, which
            // is why the next check exists.
            System.Type CAType = svsAssembly.GetType(" SVS_S_SDK_COMLib.CSVS_S_SDKClass");

            if (CAType == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }

            return CAType;
        }
        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate">签名数据原文</param> 
        /// <param name="Cer">签名公钥（Base64字符串）</param>
        /// <param name="Ds">签名值（Base64字符串）</param>
        /// <returns>1：数据匹配 0：数据不一致</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type CAType = GetDynCAType();
                // A fresh SDK instance is created on every verification; none is cached between
                // calls.
                Object CASite = Activator.CreateInstance(CAType);
                System.Reflection.MethodInfo methodInfo = null;
                methodInfo = CAType.GetMethod("SOF_SetServerInfo");
                if (methodInfo == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                // CAVerifyURL is expected as "host:port", for example "host:8080", which gives
                // ["host", "8080"]. A missing setting throws NullReferenceException, and a missing
                // port throws IndexOutOfRangeException; both reach the catch and return "0".
                string[] SVSArray = ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                // Server arguments are the host, the port as an int, a fixed service path and 30.
                // The port conversion throws FormatException on non-numeric text.
                Object[] methodParams = new Object[] { SVSArray[0], Convert.ToInt32(SVSArray[1]), "/hbcaDSS/hbusiness", 30 };
                // The hash method is set to SHA1 only when server setup returns 0. For any other
                // result, verification goes ahead without that call.
                if (Convert.ToInt32(methodInfo.Invoke(CASite, methodParams)) == 0)
                {
                    methodInfo = CAType.GetMethod("SOF_SetHashMethod");
                    if (methodInfo == null)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }
                    Object[] mStr = new Object[] { "SHA1" };
                    methodInfo.Invoke(CASite, mStr);
                }

                // Only the signature value is passed. OrgDate and Cer are not sent to the SDK.
                methodInfo = CAType.GetMethod("SOF_VerifySignedDataPkcs7");
                Object[] methodParam = new Object[] { Ds };
                if (methodInfo == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                object status = methodInfo.Invoke(CASite, methodParam);
                // A zero status gives "0". A null or non-zero status gives "1". Exceptions,
                // including the missing-method throws above, also give "0".
                if (status != null && Convert.ToInt32(status) == 0)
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
                WriteLog(LogLevel.Error, "HBXNCA服务器验签异常：" + ex.Message + Environment.NewLine
                                          + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }
        /// <summary>
        /// 获取密钥交换证书公钥
        /// </summary>
        /// <returns>加密证书公钥Base64字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reloads the ENCRYPT entry; index 3 is its certificate text, read the same way
                // GetCertConext reads the signing one.
                InitECert();
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密信封生成
        /// 后台：strCertPath不为空使用证书公钥加密，为空时使用密钥交换证书进行加密
        /// 前台：strCertPath是指对加密公钥进行URLENCODE编码
        /// </summary>
        /// <param name="strData">待加密数据</param>
        /// <param name="strCertPath">接受方证书(公钥，路径)</param>
        /// <returns>证书公钥加密后密文Base64字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Stays empty only if the SDK itself returns an empty string; both error paths return
            // "" directly.
            string strURLRes = "";


            // File.Exists is false for null, empty or non-path text, such as URL-encoded key
            // material, so these inputs fall through to the key-based branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHBXNCA使用软证书加密");
                // Only the PEM marker lines are removed. Line breaks and surrounding whitespace
                // stay in the text handed to the SDK.
                string strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");


                try
                {
                    // The certificate text and the data go to SOF_EnvelopeEncrypt in the same
                    // order as in the key branch.
                    strURLRes = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBXNCA证书公钥加密异常：" + ex.Message + Environment.NewLine
                                      + "HBXNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tHBXNCA使用CA锁加密");
                try
                {
                    // Uses the first ENCRYPT certificate on the key. With no such certificate,
                    // index 3 throws and the method returns "".
                    InitECert();
                    string CerEnc = usercert[3];
                    strURLRes = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { CerEnc, strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBXNCA读Key加密异常：" + ex.Message + Environment.NewLine
                                              + "HBXNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Holds the envelope from whichever branch ran.
            return strURLRes;

        }
        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData">密文（Base64字符串）</param>
        /// <returns>解密后数据</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Reloads the ENCRYPT policy on the SDK before decrypting. If the list lacks four
                // fields, the read below throws and the method returns "".
                InitECert();
                string certEncrypt = usercert[3];
                // SOF_EnvelopeDecrypt receives only the ciphertext; the certificate read above is
                // not passed to it.
                string tmpRes = ClientSDK.GetType().InvokeMember("SOF_EnvelopeDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strData }).ToString();
                return tmpRes;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBXNCA数据解密异常：" + ex.Message + Environment.NewLine
                                        + "HBXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端JS方法
        /// 不支持base64格式的只能 采用普通方式
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches define the same global helpers and EpCaObj methods. The non-custom
            // branch also copies each result into page fields whose ids start with the literal
            // text "[PID]" followed by a suffix.
            StringBuilder jsStr = new StringBuilder();


            // UseCustomLayOut is inherited; when set, results are returned only and not written to
            // page fields.
            if (UseCustomLayOut)
            {
                // InitClientCert always returns true; it does not check that the control exists.
                jsStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                jsStr.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum ,userCer;");
                // Mirrors the server-side GetUserData: it sets the policy, splits on "&&&" and
                // then "||", and stores the first entry in the global userData.
                jsStr.AppendLine(@"function GetUserData(Mark){ userData ="""";userCer ="""";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&'); userData = userCer[0].split('||') ;return userData;}");

                jsStr.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                jsStr.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");
                // The serial comes from index 0 of the SIGN entry, matching GetCertSN.
                jsStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return userData[0]; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Applies the same CN= to ", L=" extraction as GetCertUnitName, also on the
                // ENCRYPT entry.
                jsStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); return userData[3]; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); return userData[3];}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Reads the device serial from the DJAx object emitted by EpClientObj.
                jsStr.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Uses selector 16, as GetCertValidDate does.
                jsStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); return EndDate; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Asks DJAx for seal image xh in gif format.
                jsStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // Same mode-then-sign sequence as the server SignData.
                jsStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns a boolean, true when the SDK answers '0', whereas the server DataVerify
                // returns the strings "1" and "0".
                jsStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // An empty envelope only raises an alert, so the function returns undefined in
                // that case.
                jsStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                jsStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // CheckPin always returns 1; the pwd argument is not checked.
                jsStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Issuer lookup with selector 5 on the SIGN serial, matching GetCertDN.
                jsStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Same definitions as the custom branch; the methods below additionally store
                // their results in [PID] fields.
                jsStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                jsStr.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum,userCer;");
                jsStr.AppendLine(@"function GetUserData(Mark){ userData ="""";userCer ="""";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&');userData = userCer[0].split('||') ;return userData;}");

                jsStr.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                jsStr.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");
                // Stores the serial in the [PID]SN field as well as returning it.
                jsStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0]; $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Stores the extracted CN in [PID]CN.
                jsStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3];$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // Writes the original text to [PID]OrgData before signing and the signature to
                // [PID]DS after.
                jsStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;$$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                jsStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                jsStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                jsStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                jsStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            // The caller receives the builder and decides where to place the script.
            return jsStr;
        }


        public override StringBuilder EpClientObj()
        {
            StringBuilder ServerScripts = new StringBuilder();

            // The id ClientSDK is what the script's $$('ClientSDK') looks up. The CLSID matches
            // the one CAInit creates on the server. Size 0 keeps the controls invisible.
            ServerScripts.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            ServerScripts.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");
            // DJAx supplies the device serial and seal images used by the script.
            ServerScripts.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx' ></object>");

            return ServerScripts;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No script is generated for this variant.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            // No control package name is given.
            return "";
        }


        public override string ZhengShuType()
        {
            // Fixed certificate kind code returned to callers.
            return "2";
        }


        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 without using strPwd or the SDK.
            return 2;
        }


        public override int GetCerType()
        {
            // Fixed certificate type code.
            return 1;
        }


        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample of original text, certificate and signature value as Base64
            // constants, in a new dictionary built on each call.
            return new Dictionary<string, string>{

                { "数据原文", "MQ==" },

            { "数据公钥", "MIIDwjCCAyugAwIBAgIQehVdW866NSpCqcJ0nY1EdzANBgkqhkiG9w0BAQUFADB5MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSFVCRUkxDjAMBgNVBAcMBVdVSEFOMTswOQYDVQQKDDJIdWlCZWkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyIENPLkxURDENMAsGA1UEAwwESEJDQTAeFw0xODA0MTAwNjM5NDFaFw0xOTA0MjIwNjM5NDFaMEkxCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmuZbljJcxDzANBgNVBAcMBuWSuOWugTEYMBYGA1UEAwwP5oub5qCH5LyB5LiaeG4xMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCqFRvCYIcNHzWcTo0KNhAaQ3oDt0p9Nd0MgB3/JvHcKyC08qaO94uE34IQa8Arbgp9zeBm+HHe33J1JCeLq1MHpGmYHu5PkYPTinFzTzkcwxxtiDGJbXpoVDhfcFTF3AX8Z0J+1/nvq7+ixSHVvifKvdiPRzAQKPOK3OG+hoNFnwIDAQABo4IBeTCCAXUwHwYDVR0jBBgwFoAUW3rHqNXdqVodwk/Jk6AV5GuSxDswDAYDVR0TBAUwAwEBADAQBgVUEAsHAQQHDAUqNjlCKjCB8AYDVR0fBIHoMIHlMDagNKAypDAwLjELMAkGA1UEBhMCQ04xEDAOBgNVBAsMB0FERDFDUkwxDTALBgNVBAMMBGNybDkwMaAvoC2GK2h0dHA6Ly93d3cuaGJjYS5vcmcuY24vY3JsX3JzYTEwMjQvY3JsOS5jcmwweKB2oHSGcmxkYXA6Ly8yMjEuMjMyLjIyNC43NDoxMzg5L0NOPWNybDksT1U9QUREMUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDATBgUqVgsHAwQKEwgxMjM0NTYtNzALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFG5TwMuuTErlY4IaYR394mj351TdMA0GCSqGSIb3DQEBBQUAA4GBAFy3Ygb/ZMU1T0MFqlgpyDib6in5+qzHH01FiRlOZvURCig9J2ozfoeJn9GiLeK6/ttwzxHIejuP3PYQU7geCesOrY26UiRiSaYbGwscsA17QEvpGxVnaRULN5zUuMHRi9cVm6rDChsTuNeCTC+zFxm0O+NI7YZg2FBXUosIeh2/" },

            { "数据签名值", "MIIFOgYJKoZIhvcNAQcCoIIFKzCCBScCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIDxjCCA8IwggMroAMCAQICEHoVXVvOujUqQqnCdJ2NRHcwDQYJKoZIhvcNAQEFBQAweTELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhVQkVJMQ4wDAYDVQQHDAVXVUhBTjE7MDkGA1UECgwySHVpQmVpIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlciBDTy5MVEQxDTALBgNVBAMMBEhCQ0EwHhcNMTgwNDEwMDYzOTQxWhcNMTkwNDIyMDYzOTQxWjBJMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5rmW5YyXMQ8wDQYDVQQHDAblkrjlroExGDAWBgNVBAMMD+aLm+agh+S8geS4mnhuMTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAqhUbwmCHDR81nE6NCjYQGkN6A7dKfTXdDIAd/ybx3CsgtPKmjveLhN+CEGvAK24Kfc3gZvhx3t9ydSQni6tTB6RpmB7uT5GD04pxc085HMMcbYgxiW16aFQ4X3BUxdwF/GdCftf576u/osUh1b4nyr3Yj0cwECjzitzhvoaDRZ8CAwEAAaOCAXkwggF1MB8GA1UdIwQYMBaAFFt6x6jV3alaHcJPyZOgFeRrksQ7MAwGA1UdEwQFMAMBAQAwEAYFVBALBwEEBwwFKjY5QiowgfAGA1UdHwSB6DCB5TA2oDSgMqQwMC4xCzAJBgNVBAYTAkNOMRAwDgYDVQQLDAdBREQxQ1JMMQ0wCwYDVQQDDARjcmw5MDGgL6AthitodHRwOi8vd3d3LmhiY2Eub3JnLmNuL2NybF9yc2ExMDI0L2NybDkuY3JsMHigdqB0hnJsZGFwOi8vMjIxLjIzMi4yMjQuNzQ6MTM4OS9DTj1jcmw5LE9VPUFERDFDUkwsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwEwYFKlYLBwMEChMIMTIzNDU2LTcwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBRuU8DLrkxK5WOCGmEd/eJo9+dU3TANBgkqhkiG9w0BAQUFAAOBgQBct2IG/2TFNU9DBapYKcg4m+op+fqsxx9NRYkZTmb1EQooPSdqM36HiZ/Roi3iuv7bcM8RyHo7j9z2EFO4HgnrDq2NulIkYkmmGxsLHLANe0BL6RsVZ2kVCzec1LjB0YvXFZuqwwobE7jXgkwvsxcZtDvjSO2GYNhQV1KLCHodvzGCATQwggEwAgEBMIGNMHkxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIVUJFSTEOMAwGA1UEBwwFV1VIQU4xOzA5BgNVBAoMMkh1aUJlaSBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBDZW50ZXIgQ08uTFREMQ0wCwYDVQQDDARIQkNBAhB6FV1bzro1KkKpwnSdjUR3MAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYBdHKH46Q5nirsYrnAjKE9UCR5/gwKWIVB6klMJtNFLLkliwIrLhpKGFHHxlSIKhMD7OH6wlE0BrR+cYt68k4I4O0mso8kSWl3B6PA323hxgPlp0OmodcW+O8lfq6I+PssBfCNWbnX/zqd+cjiQzSyJ1a/NvrdlxPVCxkMwra9Dyg==" }

           };
        }
    }
}
