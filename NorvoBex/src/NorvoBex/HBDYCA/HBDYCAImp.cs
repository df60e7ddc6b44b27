/*
 * Provides a certificate-authority driver on top of CommonCA that reaches a COM signing component
 * through late-bound reflection calls, and also emits the HTML object tags and JavaScript that
 * drive the same component in the browser. CAInit creates the COM object and stores it in
 * ClientSDK, and every certificate, signing, verifying, encrypting and decrypting call then goes
 * through that one shared instance, so CAInit must run before them and CAClose drops it. The
 * certificate getters first refresh the shared usercert array by choosing a policy ("SIGN" or
 * "ENCRYPT"), then splitting the returned user list on "||" and reading fixed positions from it.
 * Server-side verification instead loads an interop assembly from disk and uses a separate class.
 * Exceptions caught inside the methods are logged and turned into "", "0" or "1" instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace NorvoBex.HBDYCA
{
    internal class HBDYCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM instance set by CAInit. It is null before CAInit and after CAClose, so
        /// ClientSDK.GetType() throws NullReferenceException in every caller, and each caller's
        /// catch block turns that into its failure value.
        /// </summary>
        private object ClientSDK;

        // ProgID

        private string[] ProgIDS = new string[] { "PlugIn.PDF", "CSVS_C_SDK.1" };

        public override int CAType()
        {
            return (int)AlvorioCAType.EpCATypes.HBDYCA;
        }

        /// <summary>
        /// Returns the field's array itself, so a caller that writes into the array changes what
        /// later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override int CAInit(int CAType)
        {

            try
            {
                // This CLSID is the same one as the 'ClientSDK' object tag that EpClientObj emits,
                // so server and browser drive the same component; an unregistered class makes
                // CreateInstance throw, which gives 0 here.
                Type tys = System.Type.GetTypeFromCLSID(System.Guid.Parse("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));


                ClientSDK = Activator.CreateInstance(tys);

                // The CAType argument is not read; the result is 1 on success and 0 on any
                // exception.
                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);

                return 0;

            }

        }

        /// <summary>
        /// Only the reference is dropped; calls made after this fail into their catch blocks until
        /// CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            ClientSDK = null;
        }

        /// <summary>
        /// Raw "||"-separated list from the last GetUserData call; usercert holds its split parts
        /// and is overwritten by every InitSCert or InitECert call.
        /// </summary>
        private string userData;
        private string[] usercert;
        /// <summary>
        /// The policy is set before the list is requested, so the list is read under that policy.
        /// StringSplitOptions.None keeps empty fields, so positions stay fixed: "A||B||C||D" gives
        /// four entries, and callers read index 0 (serial), 1 (a DN string) and 3 (certificate
        /// text).
        /// </summary>
        public void GetUserData(string mark)
        {
            try
            {
                // Cleared first so that a failing SOF_SetCertAppPolicy does not leave the previous
                // list's text behind.
                userData = "";
                ClientSDK.GetType().InvokeMember("SOF_SetCertAppPolicy", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { mark });
                userData = ClientSDK.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, ClientSDK, null).ToString();
                usercert = userData.Split(new string[] { "||" }, StringSplitOptions.None);
            }
            catch (Exception ex)
            {
                // Exceptions stop here, and usercert is cleared to null. Callers only fail when
                // they index usercert, and their own catch then turns that into "".
                usercert = null;
                ShowLog("GetUserData失败");
            }
        }

        /// <summary>
        /// Selects the signing certificate list; every getter calls this or InitECert again instead
        /// of relying on an earlier call, so each read reflects the key present at that moment.
        /// </summary>
        public void InitSCert()
        {
            GetUserData("SIGN");
        }
        public void InitECert()
        {
            try
            {
                GetUserData("ENCRYPT");
            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// No certificate is selected here and all arguments are ignored; selection happens lazily
        /// in each getter, so this returns 1 unless an exception occurs.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {

            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Entry 0 of the signing list. A null usercert or an empty list throws inside the try, and
        /// the result is "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                InitSCert();
                return usercert[0];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);

                return "";
            }

        }

        /// <summary>
        /// Takes the name between the last "CN=" and the last ", OU=" in entry 1 of the encryption
        /// list. Example: "C=CN, CN=Foo Ltd, OU=Dept" gives start 6+3=9 and end 16, so Substring(9,
        /// 7) is "Foo Ltd". If either marker is missing, the length is negative, Substring throws,
        /// and "" is returned; the script's ClientSignCertCN uses JavaScript substring, which swaps
        /// or clamps its bounds instead of throwing.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitECert();
                string unitname = usercert[1];
                int start = unitname.LastIndexOf("CN=") + 3;
                return unitname.Substring(start, unitname.LastIndexOf(", OU=") - start);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Passes the signing serial from entry 0 with info code 16, the same call the script's
        /// CertYouXiaoQi makes; the component's string is returned unparsed.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                InitSCert();
                string EndDate = ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0], 16 }).ToString();
                return EndDate;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {

                // The signing certificate is loaded first, as in the other getters. WhichDN does
                // not affect the result. Bfjg in the script asks for the same info code 5.
                InitSCert();
                return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0], 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Entry 3 of the signing list, the same position the script's SignCert reads;
        /// GetCertEncrypt reads entry 3 of the encryption list instead.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                InitSCert();
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The P7 sign mode is set to 0 on every call before signing, so a mode left by another
        /// caller does not carry over. The empty first argument and the ignored nDigest match the
        /// script's SignData. On failure the log entry includes the signed text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                ClientSDK.GetType().InvokeMember("SOF_SetP7SignMode", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { 0 });
                return ClientSDK.GetType().InvokeMember("SOF_SignDataByP7", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { "", strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA签名异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the signature and original data reach the component; strCer, nDigest and the
        /// address, port and server flag are ignored. A component status of "0" maps to "1"
        /// (verified); any other status, or a null result that makes ToString throw, gives "0".
        /// This is the reverse of DataVerifyOnServer, where "0" means verified.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string sStatus = ClientSDK.GetType().InvokeMember("SOF_VerifySignedDataByP7", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { StrDs, strOrgData }).ToString();
                if (sStatus == "0")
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
                WriteLog(LogLevel.Error, "HBDYCA验签异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }

        /// <summary>
        /// Under a web request the bin folder comes from MapPath, and otherwise from the WinForms
        /// startup path; both are absolute, which Assembly.LoadFile requires. Any load failure is
        /// rethrown as AlvorioCAException with a deployment message, and a missing class gives a
        /// second AlvorioCAException.
        /// </summary>
        private Type GetDynCAType()
        {
            //规定动态加载命名空间SVS_S_SDK_COMLib中类名为CSVS_S_SDKClass
            //不管什么时候如果动态获取的类型是空则抛出异常
            string path = "";
            if (HttpContext.Current != null)
            {
                path = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                path = Application.StartupPath;
            }
            Assembly DllAss;
            try
            {
                DllAss = Assembly.LoadFile(path + "\\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
            }
            Type CATypeX = DllAss.GetType("SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (CATypeX == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }
            return CATypeX;
        }
        /// <summary>
        /// Creates a new verifier on every call, so no server settings carry over between calls.
        /// CAVerifyURL1 must hold "host:port": "host:8080" splits into "host" and 8080. A missing
        /// key or a value without ':' throws and gives "1"; parts after a second ':' are ignored.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type type = GetDynCAType();
                object verifier = Activator.CreateInstance(type);
                MethodInfo method = null;
                method = type.GetMethod("SOF_SetServerInfo");
                if (method == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                string[] cAVerifyURL = ConfigurationManager.AppSettings["CAVerifyURL1"].Split(new char[] { ':' });
                // The path string and the trailing 80 are passed exactly as written; only the host
                // and the first port come from configuration.
                object[] serverInfo = new object[] { cAVerifyURL[0], Convert.ToInt32(cAVerifyURL[1]), "/hbcaDSS/hbusiness", 80 };
                //设置服务器配置信息
                if (Convert.ToInt32(method.Invoke(verifier, serverInfo)) == 0)
                {
                    // The hash method is set only when SOF_SetServerInfo returns 0; otherwise this
                    // step is skipped and verification still runs with the component's current
                    // setting.
                    method = type.GetMethod("SOF_SetHashMethod");
                    if (method == null)
                    {
                        throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                    }
                    object[] objArray3 = new object[] { "SHA1" };
                    method.Invoke(verifier, objArray3);
                }
                method = type.GetMethod("SOF_VerifySignedDataPkcs7");
                object[] parameters = new object[] { Ds };
                if (method == null)
                {
                    throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
                }
                // Only the signature value is sent, so OrgDate and Cer do not take part. A
                // status of 0 gives "0" (verified); null or any other status gives "1".
                object status = method.Invoke(verifier, parameters);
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
                WriteLog(LogLevel.Error, "HBDYCA服务器验签异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                // Every failure, including a missing module, is reported as "1", the same as a
                // failed verification.
                return "1";
            }


        }
        /// <summary>
        /// Reads entry 3 under the ENCRYPT policy, so it returns the encryption certificate even
        /// when the signing certificate was read just before.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitECert();
                return usercert[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// A path to an existing file selects the soft-certificate branch; null, empty or missing
        /// paths make File.Exists false and use the key branch. The file is read before the try, so
        /// a read failure reaches the caller instead of returning "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EncryptedStr = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHBDYCA使用软证书加密");
                // Only the PEM marker lines are removed; the base64 body keeps its line breaks
                // when it is passed to SOF_EnvelopeEncrypt.
                string strCerPfx = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                                .Replace("-----END CERTIFICATE-----", "");

                try
                {
                    EncryptedStr = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strCerPfx, strData }).ToString();


                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBDYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tHBDYCA使用CA锁加密");

                try
                {
                    // The key branch needs the encryption list to hold at least four entries;
                    // otherwise the indexing throws and "" is returned without encrypting.
                    InitECert();
                    string certstr = usercert[3];

                    EncryptedStr=ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { certstr, strData }).ToString();


                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBDYCA读Key加密异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            return EncryptedStr;
        }
        /// <summary>
        /// The ENCRYPT policy is selected before decrypting, and the decryption only runs if entry
        /// 3 exists; a shorter list throws first and gives "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitECert();
                string certstr = usercert[3];
                return ClientSDK.GetType().InvokeMember("SOF_EnvelopeDecrypt", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBDYCA数据解密异常：" + ex.Message + Environment.NewLine + "HBDYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds browser script that repeats the server-side logic against the 'ClientSDK',
        /// 'tgsign' and 'ocxTGSeal' objects from EpClientObj. "[PID]" is emitted as literal text
        /// inside the element ids.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder bufferBack = new StringBuilder();


            // ConnectDevice is called twice: a result of 0 raises the initialisation error, and a
            // result above 1 raises the multiple-keys error. Only QianZhangInfo calls HBDYInit.
            bufferBack.AppendLine("function HBDYInit(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 0)ThrowEx('证书初始化失败！');if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') > 1)ThrowEx('您插入了多把锁！');}");

            bufferBack.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");



            // Defaults to two empty strings, so the script gets ip='' and port='' when
            // QianZhangVerifyURL is unset. A set value without ':' splits into one element, and
            // reading phParts[1] below then throws while the script is being built.
            string[] phParts = new string[] { "", "" };
            // 手写签章的验签地址
            string HWVerifyURL = ConfigurationManager.AppSettings["QianZhangVerifyURL"];
            if (!string.IsNullOrEmpty(HWVerifyURL))
            {
                phParts = HWVerifyURL.Split(':');
            }

            // Script-wide globals shared by the functions below; the script's GetUserData
            // overwrites userData with the split array, the same way the C# version fills
            // usercert.
            bufferBack.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum;");
            bufferBack.AppendLine("function GetUserData(Mark){ userData =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userData = $$('ClientSDK').SOF_GetUserList(); userData = userData.split('||') ;return userData;}");
            bufferBack.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
            bufferBack.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

            // Each accessor fills a hidden field through $$('[PID]...') as well as returning the
            // value, and calls ThrowEx instead of returning an empty string.
            bufferBack.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0];$$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', OU=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3]; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ InitSCert();var certID = userData[0];var strSerial = $$('ClientSDK').SOF_GetKeySN(certID);var rtn = strSerial; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // Always yields an empty string; no component call is made.
            bufferBack.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn= ''; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Runs HBDYInit before reading the signing serial. A GetPic result shorter than 20
            // characters counts as empty: "ERR" (length 3) becomes ''.
            bufferBack.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ HBDYInit(); InitSCert(); var certSN= userData[0];var ip='" + phParts[0] + "';var port='" + phParts[1] + "';var result=$$('ocxTGSeal').GetPic('SEAL_SERVICE_USER','SEAL_SERVICE_PASSWORD',ip,port,certSN);if(result.length<20){result= '';} var rtn = result; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; $$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Returns a boolean, true only for status '0', unlike the "1"/"0" strings from the C#
            // DataVerify.
            bufferBack.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");

            // An empty result shows an alert and returns undefined instead of calling ThrowEx.
            bufferBack.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            bufferBack.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // The script's check returns 1 without testing pwd, while the C# CheckUserPin returns
            // 2 without testing strPwd.
            bufferBack.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            bufferBack.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return bufferBack;

        }



        /// <summary>
        /// Zero-sized object tags whose ids are the names the emitted script looks up through $$;
        /// the first CLSID matches the one CAInit creates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder htmlBack = new StringBuilder();

            htmlBack.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            htmlBack.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");
            htmlBack.AppendLine("<object classid='clsid:20F0BFAA-97F3-4795-A493-6F2588D92B21' height='0' width='0' id='tgsign' ></object>");
            htmlBack.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal' ></object>");

            return htmlBack;
        }
        public override StringBuilder EpClientJS4JS()
        {

            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// strPwd is ignored, so every password gives 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {

            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// A new dictionary on every call, with three fixed base64 entries keyed by the labels for
        /// original data, public key and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> kv = new Dictionary<string, string>();
            kv.Add("数据原文", "MQ==");
            kv.Add("数据公钥", "MIIDwjCCAyugAwIBAgIQehVdW866NSpCqcJ0nY1EdzANBgkqhkiG9w0BAQUFADB5MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSFVCRUkxDjAMBgNVBAcMBVdVSEFOMTswOQYDVQQKDDJIdWlCZWkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyIENPLkxURDENMAsGA1UEAwwESEJDQTAeFw0xODA0MTAwNjM5NDFaFw0xOTA0MjIwNjM5NDFaMEkxCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmuZbljJcxDzANBgNVBAcMBuWSuOWugTEYMBYGA1UEAwwP5oub5qCH5LyB5LiaeG4xMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCqFRvCYIcNHzWcTo0KNhAaQ3oDt0p9Nd0MgB3/JvHcKyC08qaO94uE34IQa8Arbgp9zeBm+HHe33J1JCeLq1MHpGmYHu5PkYPTinFzTzkcwxxtiDGJbXpoVDhfcFTF3AX8Z0J+1/nvq7+ixSHVvifKvdiPRzAQKPOK3OG+hoNFnwIDAQABo4IBeTCCAXUwHwYDVR0jBBgwFoAUW3rHqNXdqVodwk/Jk6AV5GuSxDswDAYDVR0TBAUwAwEBADAQBgVUEAsHAQQHDAUqNjlCKjCB8AYDVR0fBIHoMIHlMDagNKAypDAwLjELMAkGA1UEBhMCQ04xEDAOBgNVBAsMB0FERDFDUkwxDTALBgNVBAMMBGNybDkwMaAvoC2GK2h0dHA6Ly93d3cuaGJjYS5vcmcuY24vY3JsX3JzYTEwMjQvY3JsOS5jcmwweKB2oHSGcmxkYXA6Ly8yMjEuMjMyLjIyNC43NDoxMzg5L0NOPWNybDksT1U9QUREMUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDATBgUqVgsHAwQKEwgxMjM0NTYtNzALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFG5TwMuuTErlY4IaYR394mj351TdMA0GCSqGSIb3DQEBBQUAA4GBAFy3Ygb/ZMU1T0MFqlgpyDib6in5+qzHH01FiRlOZvURCig9J2ozfoeJn9GiLeK6/ttwzxHIejuP3PYQU7geCesOrY26UiRiSaYbGwscsA17QEvpGxVnaRULN5zUuMHRi9cVm6rDChsTuNeCTC+zFxm0O+NI7YZg2FBXUosIeh2/");
            kv.Add("数据签名值", "MIIFOgYJKoZIhvcNAQcCoIIFKzCCBScCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIDxjCCA8IwggMroAMCAQICEHoVXVvOujUqQqnCdJ2NRHcwDQYJKoZIhvcNAQEFBQAweTELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhVQkVJMQ4wDAYDVQQHDAVXVUhBTjE7MDkGA1UECgwySHVpQmVpIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlciBDTy5MVEQxDTALBgNVBAMMBEhCQ0EwHhcNMTgwNDEwMDYzOTQxWhcNMTkwNDIyMDYzOTQxWjBJMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5rmW5YyXMQ8wDQYDVQQHDAblkrjlroExGDAWBgNVBAMMD+aLm+agh+S8geS4mnhuMTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAqhUbwmCHDR81nE6NCjYQGkN6A7dKfTXdDIAd/ybx3CsgtPKmjveLhN+CEGvAK24Kfc3gZvhx3t9ydSQni6tTB6RpmB7uT5GD04pxc085HMMcbYgxiW16aFQ4X3BUxdwF/GdCftf576u/osUh1b4nyr3Yj0cwECjzitzhvoaDRZ8CAwEAAaOCAXkwggF1MB8GA1UdIwQYMBaAFFt6x6jV3alaHcJPyZOgFeRrksQ7MAwGA1UdEwQFMAMBAQAwEAYFVBALBwEEBwwFKjY5QiowgfAGA1UdHwSB6DCB5TA2oDSgMqQwMC4xCzAJBgNVBAYTAkNOMRAwDgYDVQQLDAdBREQxQ1JMMQ0wCwYDVQQDDARjcmw5MDGgL6AthitodHRwOi8vd3d3LmhiY2Eub3JnLmNuL2NybF9yc2ExMDI0L2NybDkuY3JsMHigdqB0hnJsZGFwOi8vMjIxLjIzMi4yMjQuNzQ6MTM4OS9DTj1jcmw5LE9VPUFERDFDUkwsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwEwYFKlYLBwMEChMIMTIzNDU2LTcwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBRuU8DLrkxK5WOCGmEd/eJo9+dU3TANBgkqhkiG9w0BAQUFAAOBgQBct2IG/2TFNU9DBapYKcg4m+op+fqsxx9NRYkZTmb1EQooPSdqM36HiZ/Roi3iuv7bcM8RyHo7j9z2EFO4HgnrDq2NulIkYkmmGxsLHLANe0BL6RsVZ2kVCzec1LjB0YvXFZuqwwobE7jXgkwvsxcZtDvjSO2GYNhQV1KLCHodvzGCATQwggEwAgEBMIGNMHkxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIVUJFSTEOMAwGA1UEBwwFV1VIQU4xOzA5BgNVBAoMMkh1aUJlaSBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBDZW50ZXIgQ08uTFREMQ0wCwYDVQQDDARIQkNBAhB6FV1bzro1KkKpwnSdjUR3MAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYBdHKH46Q5nirsYrnAjKE9UCR5/gwKWIVB6klMJtNFLLkliwIrLhpKGFHHxlSIKhMD7OH6wlE0BrR+cYt68k4I4O0mso8kSWl3B6PA323hxgPlp0OmodcW+O8lfq6I+PssBfCNWbnX/zqd+cjiQzSyJ1a/NvrdlxPVCxkMwra9Dyg==");

            return kv;


        }
    }
}
