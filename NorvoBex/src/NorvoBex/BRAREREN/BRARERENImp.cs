/*
 * Adapts a certificate device, reached through a COM component, to the CommonCA contract by making
 * late-bound reflection calls on one shared instance. CAInit creates that instance and sets its
 * provider. CertInit then caches the signing and encryption certificates, and the read, sign,
 * envelope and PIN methods use the instance and those cached strings, so calls must come in that
 * order. Failures are logged and returned as empty strings or flag codes rather than thrown.
 * DataVerifyOnServer instead loads an interop assembly from disk and calls a verification server
 * named in app settings, while EpClientJS and EpClientObj emit browser script and object tags that
 * drive the same component on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Configuration;
using System.Security;

using System.Security.Cryptography.Xml;



namespace NorvoBex.BRAREREN
{
    ///<summary>
    ///单例CA业务中介者
    ///</summary>
    internal class BRARERENImp :CommonCA
    {
        /// <summary>
        /// Provider settings passed to KS_SetProv by both CAInit and GetDeviceNum; the emitted
        /// client script hardcodes the same three values ('XACA', 0, ''), so a change here must be
        /// repeated there to keep server and browser in step.
        /// </summary>
        private static string KS_PROVIDER = "XACA";
        private static Int32 KS_ALG = 0;
        private static string KS_PATH ="";

        /// <summary>
        /// Base64 certificate text filled by CertInit; it stays empty until CertInit succeeds, and
        /// every certificate-info method passes it to KS_GetCertInfo.
        /// </summary>
        private string sigCert = "";
        /// <summary>
        /// Encryption certificate from CertInit, returned by GetCertEncrypt and used by
        /// GetEncryptSK when no certificate file is given.
        /// </summary>
        private string encCert = "";
        /// <summary>
        /// GetProgID returns this array itself, so a caller that writes into it changes what later
        /// callers get.
        /// </summary>
        private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };
        public BRARERENImp()
        {

        }

        #region 厂商编号+ProgID相关

        /// <summary>
        /// Fixed code this implementation reports for itself; nothing in this class reads it.
        /// </summary>
        public override int CAType()
        {
            return 67;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #endregion


        #region 锁头、证书初始化、证书操作

        /// <summary>
        /// Late-bound COM instance: every member is called by name through InvokeMember, so a wrong
        /// name or argument list only shows up at run time as an exception, which each caller
        /// catches. It is null before CAInit and after CAClose, and any call in that state throws a
        /// NullReferenceException inside the try and takes the failure return.
        /// </summary>
        private object TCSafeTool;

        /// <summary>
        /// Returns 1 on success and 0 on any exception; the CAType argument does not affect what is
        /// created.
        /// </summary>
        public override int CAInit(int CAType)
        {
           
            try
            {
                Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                // CreateInstance fails if the class for this CLSID is not registered on the
                // machine, which lands in the catch and returns 0.
                TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                // The value KS_SetProv returns is not inspected, so only an exception, not a
                // nonzero status, makes this method return 0.
                TCSafeTool.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[]{KS_PROVIDER , KS_ALG , KS_PATH  });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN驱动初始化异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            
            // Dropping the reference makes every later device call fail into its catch branch
            // until CAInit runs again; the cached certificate strings are kept.
            TCSafeTool = null;
        }

        /// <summary>
        /// Depends on CAInit having set TCSafeTool. Cert type 2 goes to sigCert and type 1 to
        /// encCert, matching GetCert(2) and GetCert(1) in the client script. Returns 1, or 0 if
        /// either read throws, in which case sigCert may already hold the new value while encCert
        /// keeps its old one.
        /// </summary>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            try
            {
                // ToString throws if the COM call returns null, which also ends in the catch and
                // returns 0.
                sigCert = TCSafeTool.GetType().InvokeMember("KS_GetCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { 2 }).ToString();
                encCert = TCSafeTool.GetType().InvokeMember("KS_GetCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { 1 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书初始化异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }



        //签名证书序列号
        public override string GetCertSN()
        {
            try
            {
                // Item code 2 on the signing certificate, the same code the client script's
                // ClientSignCertSN uses.
                return TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { sigCert, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取序列号异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Item code 15, the same code ClientSignCertCN uses in the client script.
                return TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { sigCert, 15 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads item 12 and rewrites its first six characters as a dash-separated date with a "20"
        /// prefix, the same transformation CertYouXiaoQi does in the client script.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                string strValidDate = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { sigCert, 12 }).ToString();

                // Trace: a value starting "abcdef" yields "20ab-cd-ef". Fewer than six characters
                // make Substring throw, and the method then returns "".
                return "20" + strValidDate.Substring(0, 2) + "-" + strValidDate.Substring(2, 2) + "-" + strValidDate.Substring(4, 2);
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {


                // Reads item 20 of the signing certificate, the same code Bfjg uses in the client
                // script.
                return  TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { sigCert , 20 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate as is; it is "" if CertInit has not
                // succeeded.
                return sigCert;
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Signs with hash algorithm argument 0, as XASignData is called from the client script.
        /// Returns the component's signature string, or "" on an exception, in which case the log
        /// line includes the original text.
        /// </summary>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                 return TCSafeTool.GetType().InvokeMember("KS_SignData", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData,0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN签名异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Maps the component's result to strings: "1" when KS_VerifySignData returns "0", and "0"
        /// for any other result or any exception. The certificate is passed after the signature
        /// value, which is the order the client's XAVerifySignData also uses.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                 // Compares the result's text with "0", so a numeric zero and the string "0" both
                 // count as verified.
                 if (TCSafeTool.GetType().InvokeMember("KS_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strOrgData, StrDs, strCer, 0 }).ToString() == "0")
                    return "1";
                else 
                   return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN验签异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }
        private Assembly ass;
        /// <summary>
        /// Loads Interop.NetONEX.dll from the web app's bin folder when an HttpContext exists,
        /// otherwise from the Windows Forms startup folder. A missing file or a missing
        /// SVSClientXClass type becomes a AlvorioCAException. The loaded assembly is kept in ass,
        /// which DataVerifyOnServer then uses for Base64XClass, so this must run before that
        /// lookup.
        /// </summary>
        private Type GetDynCAType()
        {
            string dirPath = "";
            // A current HttpContext means the code is running inside the web application, so the
            // bin folder is used instead of the desktop startup folder.
            if (System.Web.HttpContext.Current != null)
            {
                dirPath = System.Web.HttpContext.Current.Server.MapPath(@"~\bin");
            }
            else
            {
                dirPath = System.Windows.Forms.Application.StartupPath;
            }

            try
            {
                // Assembly.LoadFile needs an absolute path, which both MapPath and StartupPath
                // supply.
                ass = Assembly.LoadFile(dirPath + "\\Interop.NetONEX.dll");
            }
            catch
            {
                // Any load error, not only a missing file, is turned into this exception;
                // DataVerifyOnServer's catch then logs it and returns "1".
                throw new AlvorioCAException(0, "CA模块文件[Interop.NetONEX.dll]丢失，请从DllImport获取。");
            }
            Type t = ass.GetType("NetONEX.SVSClientXClass");

            if (t == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。");
            }

            return t;
        }
        /// <summary>
        /// 新安CA服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //从配置文件获取配置信息            
                string url = "";     //可在配置文件修改         
                // When the setting is absent the method returns "1" without loading anything or
                // calling the server.
                if (ConfigurationManager.AppSettings["ZKCAVerifyURL"] != null)
                {                    
                    url = ConfigurationManager.AppSettings["ZKCAVerifyURL"];             
                }                
                else                
                {                    
                    return "1";         
                } 

                string beCert = Cer;               
                string bSign = Ds;             
                string[] cAddressTmp = url.Split(':');

                // Loads the interop assembly into ass, which the Base64XClass lookup below relies
                // on.
                Type t1 = GetDynCAType();
                PropertyInfo pLhost = t1.GetProperty("ServerAddress");                
                if (pLhost == null)              
                {                 
                    throw new Exception("CA模块函数丢失，请检查。");             
                }              
                // A fresh verifier is created on every call, so host and port are set per request
                // and no state carries over between calls.
                object verifier = Activator.CreateInstance(t1);              
                pLhost.SetValue(verifier, cAddressTmp[0], null);              
                PropertyInfo pLport = t1.GetProperty("ServerPort");               
                if (pLport == null)              
                {                  
                    throw new Exception("CA模块函数丢失，请检查。");                
                }              
                // Convert.ToInt32 rejects a non-numeric port by throwing, which is caught below.
                pLport.SetValue(verifier, Convert.ToInt32(cAddressTmp[1]), null);  
                //从原数据获取base64编码值得原文              
                Type t3 = ass.GetType("NetONEX.Base64XClass");              
                // If Base64XClass is missing from the assembly, t3 is null and GetMethod throws a
                // NullReferenceException, which is handled by the same catch as the other
                // failures.
                MethodInfo methodBase64 = t3.GetMethod("EncodeBytes");              
                if (methodBase64 == null)              
                {                  
                    throw new Exception("CA模块函数丢失，请检查。");                
                }              
                object base64Encoder = Activator.CreateInstance(t3);              
                // The original text is Base64-encoded by the interop's own encoder before being
                // sent, so the server receives the Base64 form rather than the raw string.
                string bOrgBase64 = methodBase64.Invoke(base64Encoder, new object[] { OrgDate }).ToString();              
                MethodInfo method = t1.GetMethod("SVSVerifyPKCS1");              
                if (method == null)              
                {
                    throw new Exception("CA模块函数丢失，请检查。");                
                }              
                // Only a status of 200 from SVSVerifyPKCS1 yields "0"; any other status, a missing
                // member or any exception yields "1". A missing ZKCAVerifyURL setting returns "1"
                // before any call. These values are the opposite way round from DataVerify, so
                // callers must read each method by its own mapping.
                if (Convert.ToInt32(method.Invoke(verifier, new object[] { beCert, bSign, bOrgBase64 })) == 200)              
                {
                    return "0";             
                }
                return "1";            
            }           
            catch (Exception ex)            
            {
                WriteLog(LogLevel.Error, "BRAREREN服务器验签异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "1";            
            }         
        }

        /// <summary>
        /// Returns the cached encryption certificate, "" before CertInit succeeds.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encCert;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Makes an envelope of strData. If strCertPath names an existing file, that certificate
        /// file is used; otherwise the device's encryption certificate cached by CertInit is used.
        /// Returns the envelope text, or "" on an exception.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strSessionKey;
            // File.Exists returns false for null, empty or missing paths, so all of those take the
            // device-certificate branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBRAREREN使用软证书加密");
                // Strips the PEM header and footer lines and then all CR and LF characters,
                // leaving one unbroken Base64 line, the same form KS_GetCert returns for encCert.
                string strBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strBase64 = strBase64.Replace("\r", "");
                strBase64 = strBase64.Replace("\n", "");
                try
                {
                    strSessionKey = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData,strBase64 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BRAREREN证书公钥加密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                    strSessionKey = "";
                }
                


            }
            else
            {
                ShowLog("\tBRAREREN使用CA锁加密");
                try
                {
                    strSessionKey = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData, encCert }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BRAREREN读Key加密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                    strSessionKey = "";
                }

            }

            return strSessionKey;
        }


        /// <summary>
        /// Opens an envelope produced by KS_MakeEnvelope, using the device's key through the
        /// instance from CAInit; returns "" on any exception.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN数据解密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 客户端js代码相关

        /// <summary>
        /// Builds browser script that talks to the object tags from EpClientObj by their ids
        /// ('TCSafeTool', 'EpH5Tool', plus 'iWebOA' and 'pObj'). It depends on $$, EpCaObj and
        /// ThrowEx existing on the page. Each prototype method writes its result into an element
        /// whose id starts with the literal text [PID] and also returns it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder Sb = new StringBuilder();


            Sb.AppendLine("var KS_PROVIDER = ''; var KS_PATH = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var KS_ALG = 0;  ");

            // Overrides the provider settings only with non-null, non-empty arguments; callers
            // pass empty algorithm and path, so only the provider changes.
            Sb.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ KS_PROVIDER = p_provider;} if(p_alg != null && p_alg != ''){KS_ALG = p_alg;}  if(p_path != null && p_path != ''){KS_PATH = p_path;}}");
            // Calls KS_SetProv before each device action and alerts the component's last error
            // message. A nonzero provider status returns '' early; otherwise the certificate read
            // result is returned even when an error code was reported.
            Sb.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
            Sb.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");

            Sb.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");

            // Returns the raw status, which VerifyData below compares with 0, the same mapping
            // DataVerify uses on the server.
            Sb.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");

            Sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            Sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            Sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");


            Sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

            Sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            Sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            Sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // If KS_GGZYGainSeal returns data, it is parsed as JSON and formatted as '1-' +
            // HolderName + '@@@' + data. Otherwise the key's seal is read, its first two
            // characters are kept, and only the rest is passed to DecAsnSeal.
            Sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn=''; $$('TCSafeTool').KS_SetProv('XACA', 0,''); var sealinfo =  $$('TCSafeTool').KS_GGZYGainSeal('');if(sealinfo){ var sealobj = JSON.parse(sealinfo); rtn = '1-' + sealobj.HolderName + '@@@'+ sealobj.data; }else{var lRet4 =  $$('TCSafeTool').KS_ReadSealFromKey(); rtn =lRet4.substring(0,2) + $$('EpH5Tool').DecAsnSeal(lRet4.substring(2)); } $$('[PID]QZ').value = rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Same date rewriting as GetCertValidDate: 'abcdef...' becomes '20ab-cd-ef'.
            Sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Differs from QianZhangInfo only in the fallback branch, where the whole key seal
            // string is passed to DecAsnSeal with no two-character prefix kept.
            Sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function () {try{ var rtn=''; $$('TCSafeTool').KS_SetProv('XACA', 0,''); var sealinfo =  $$('TCSafeTool').KS_GGZYGainSeal('');if(sealinfo){ var sealobj = JSON.parse(sealinfo); rtn = '1-' + sealobj.HolderName + '@@@'+ sealobj.data; }else{var lRet4 =  $$('TCSafeTool').KS_ReadSealFromKey(); rtn = $$('EpH5Tool').DecAsnSeal(lRet4); } $$('[PID]QZ').value = rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            Sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; XINANinit('XACA','',''); var rtn = XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            Sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            Sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty envelope result is treated as failure: the user is alerted and '' is
            // returned.
            Sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");


            Sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

       
            // A CheckUserPin result of 2 from the iWebOA object is returned directly. A result of
            // 1 still checks the PIN on the device but returns 1 whatever the device says. Any
            // other result returns 1 when KS_CheckPIN gives 0, else 0.
            Sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // xh of -1 collects every signature and any other value keeps only that index. Entries
            // are built as (i+1)-name@@@value|||, the final '|||' is removed, and '' is returned
            // when LoadSignature reports true or when the collected text is 10 characters or
            // fewer.
            Sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

        // Detects the key only through the error code left by KS_SetProv: 1 when it is 0, else 0.
        Sb.AppendLine("EpCaObj.prototype.Alvorio_IsUKIn = function () { try{ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if($$('TCSafeTool').KS_GetLastErrorCode()!= 0) {return 0;} else{return 1;}}catch(ex){ThrowEx('读锁失败');}}");
        Sb.AppendLine("EpCaObj.prototype.Alvorio_DeleteFile = function () { try{ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var Iret2 = $$('TCSafeTool').KS_DeleteSealFromKey();  if($$('TCSafeTool').KS_GetLastErrorCode() != 0) {alert($$('TCSafeTool').KS_GetLastErrorMsg());} else{alert('删章成功'); return true;}return result;}catch(ex){ThrowEx('删章失败!!!');}}");

        // The seal type prefix comes from the first substring found in QzCode, checked in order
        // seal01, seal02, seal03; for example 'x_seal02' gives '2-' + data, and no match gives
        // '4-'. Loose comparison with '-1' works because indexOf returns a number.
        Sb.AppendLine("EpCaObj.prototype.Alvorio_WriteFile = function (QzCode,QianZhangInfoAsn1) { try{ var data = ''; var result = ''; if(QzCode.indexOf('seal01')!='-1') {data='1-' + QianZhangInfoAsn1;} else if(QzCode.indexOf('seal02')!='-1') {data='2-' + QianZhangInfoAsn1;}else if(QzCode.indexOf('seal03')!='-1') {data='3-' + QianZhangInfoAsn1;}else{data = '4-' + QianZhangInfoAsn1;}   var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var Iret3 = $$('TCSafeTool').KS_WriteSealToKey(data);  if ($$('TCSafeTool').KS_GetLastErrorCode() != 0) {  alert($$('TCSafeTool').KS_GetLastErrorMsg());  } else { alert('写章成功');return true;}return result;}catch(ex){ThrowEx('写章失败！！！');}}");
        Sb.AppendLine("EpCaObj.prototype.Alvorio_ReadFile = function () { try{ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var iret4 = $$('TCSafeTool').KS_ReadSealFromKey(); if ($$('TCSafeTool').KS_GetLastErrorCode() != 0) {  alert($$('TCSafeTool').KS_GetLastErrorMsg());  } else { return iret4;}return result;}catch(ex){ThrowEx('读章失败！！！');}}");
            return Sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder Sb = new StringBuilder();

            // Same CLSID CAInit uses, with the id the script above looks up; the second tag
            // provides DecAsnSeal for the seal-reading methods.
            Sb.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            Sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpH5Tool' ></object>");
        
            return Sb;
        }

        /// <summary>
        /// This implementation emits no additional script for this hook.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override String EpClientAxdName()
        {
            return "";
        }
        #endregion


        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 1 when KS_CheckPIN yields "0", 0 for any other result, and 2 when the call
        /// throws, for example before CAInit.
        /// </summary>
        public override Int32 CheckUserPin(string strPwd)
        {
            try
            {
                if (TCSafeTool.GetType().InvokeMember("KS_CheckPIN", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strPwd }).ToString() == "0")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
                
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN驱动密码校验失败：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override Int32 GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// Returns fixed sample data (original text, certificate and signature value, all Base64)
        /// under the Chinese labels used as keys. A new dictionary is built on each call, so a
        /// caller's changes do not affect later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> NP = new Dictionary<string, string>();
            NP.Add("数据原文", "MQ==");
            NP.Add("数据公钥", "MIIDvjCCAqagAwIBAgIEANsnNDANBgkqhkiG9w0BAQUFADCBjDELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhlTmFuMRIwEAYDVQQHDAlaaGVuZ1pob3UxNzA1BgNVBAoMLkhlTmFuIFByb3ZpbmNlIEluZm9ybWF0aW9uIERldmVsb3BtZW50IENvLixMdGQxDzANBgNVBAsMBkhOWEFDQTEPMA0GA1UEAwwGSE5YQUNBMB4XDTE4MTIxOTA2NDMzOVoXDTE5MTIxOTA2NDMzOVowgYIxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K+V5bqU55SoMR8wHQYDVQQLDBbmlrDngrnlm73ms7BSU0HmtYvor5U1MRMwEQYDVQQDDAoxMTExMTExMS01MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCcQPWQnqQZwxIkV/gfxy2jQ6Eg6Tnih66LlAMR3nUjMQRc2A4PKij8S1ZukfHf81ZqahiCLdLlLjmZic6geomAxNWAElY8+e3LB2+hLdQopPDNlpONGsHQ5FF44baEChAVcidaWZhYjRrGZgrSHq7DDc/ELzQxAcius8GDnAJBDQIDAQABo4GzMIGwMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBQEhDacvGPItV3ca7PhkcdAJVW6EDA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2FfcnNhLmNybDALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFML1ZpYPyUhCIAn47nVtSL/5KAEqMAkGA1UdEwQCMAAwDQYJKoZIhvcNAQEFBQADggEBADq9wW6aiSCvBlafw3aUUHxFasi2uHsYyLAKk2AaSud8if82dSom1YancnukJMuFUsdNdzsoGPcNAkm8e2BdWn3rHi4jRqhhHtgdfqHDTKblAqMRyhaVGSwczkhy3FqCfZpV8F20gB4ywYReB+XKFtOTHjXmpk01h1vOvO3EElQjb4xmzDv3m8nwxGpqtp4Z1tTORhtN6+X1oRHWaCYC+5CW/FvUPCKaRhj/bs0ZDprZ/0Z5QQwRQ55NZLVzxTtDQ4hNWj6hXbY52v760LbgMb+y2zrGhZfDTEL42FBQixLWSQ5UnE1xsFPdbO1esv8v4r+kxdjipVoU3fv2cbfsQb0=");
            NP.Add("数据签名值", "NnfKqFErtHb3FTgUtDrYSuLuRMpFLTT7rASelmjbbbnKVE5bxaxd9FnPrvpcuG1KKQghTm1rKX0msW1HxqH2znONnXmZnH263I9h/vAsdj2lug45MEDbHxcidHsAJ+HvHb1ybrp2k12xO7MQMjc+gxGTR9ZkeLkGmQAme/zkzbk=");
            
            
            return NP;
        }

        /// <summary>
        /// Creates and configures its own COM instance instead of using the one from CAInit; the
        /// finally block puts the instance from CAInit back, so the other methods keep working.
        /// </summary>
        public override string GetDeviceNum()
        {
            // The instance from CAInit is saved here so the finally block can restore it whether
            // the read succeeds, fails or returns early.
            object previous = TCSafeTool;
            try
            {
                Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                // Uses the same provider settings as CAInit, so the device read does not depend on
                // CAInit having run.
                TCSafeTool.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { KS_PROVIDER, KS_ALG, KS_PATH });
                
                
                return TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] {  }).ToString().ToString();
            }
            catch (Exception ex)
            {
                // A failure only logs and returns ""; the finally block still restores the
                // previous instance.
                WriteLog(LogLevel.Error, "BRAREREN驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                TCSafeTool = previous;
            }

        }
        
        
    }

}
