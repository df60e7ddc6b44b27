/*
 * Adapts a COM certificate component to the CommonCA contract by late binding. CAInit creates the
 * COM object from a CLSID and stores it in m_objICBCAP. Every certificate, signing, verification
 * and key method then calls named members on that object through InvokeMember. Certificate fields
 * come from one list string that LoadCertInfo splits into strArray3, so methods that read that
 * array depend on a load having run. Server-side verification instead loads a security assembly
 * from disk and calls its methods by reflection, and the EpClient methods emit the HTML and script
 * that drive the browser-side control.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Configuration;
using System.IO;
using System.Web;
using NorvoBex;
using CaContracts;

namespace CertificateAuthorityBridge
{
    /// <summary>
    /// 福建RGCA 适配方案
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class ComCaProvider : NorvoBex.CommonCA
    {

        #region 基本实现
        /// <summary>
        /// CA类型
        /// </summary>
        public override int CAType()
        {
            return 87;
        }

        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so any change a caller makes to
        /// an element is seen by later calls.
        /// </summary>
        string[] m_ProgID = new string[] { "SJSignatureService.SJSignatureService", "NorvoBex.RGCA_FJ.FJToYTCAUtil" };

        /// <summary>
        /// 证书的ProgID 取CA驱动在本机的注册名称 
        /// SJSignatureService.SJSignatureService - 默认
        /// </summary>
        public override string[] GetProgID()
        {
            return m_ProgID;
        }

        /// <summary>
        /// CA接口初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int iii)
        {
            // Must run before any certificate, signing or encryption call, because all of them
            // invoke members on m_objICBCAP. Returns 1 once the COM object is created and 0 if
            // creation fails, with the exception logged.
            try
            {
                this.m_objICBCAP = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("73DFBA5E-5814-4baa-9BEF-7774EE33543B")));
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CAInit:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// CA接口关闭
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // Clearing the reference means later InvokeMember calls throw a
            // NullReferenceException. The callers' catch blocks log that and return their empty or
            // failure value until CAInit is called again.
            this.m_objICBCAP = null;
        }
        #endregion

        #region 证书方法
        /// <summary>
        /// Calls GetCertAttribute with only the serial number and throws its result away. It then
        /// fetches GetCertList and splits it on the literal "_|_" with empty entries kept, so field
        /// positions stay fixed even when a field is blank. The methods below read slot 0 as the
        /// serial number, slot 1 as the subject, and slot 3 as certificate content.
        /// </summary>
        public void LoadCertInfo(string strCertSN)
        {
            this.m_objICBCAP.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { strCertSN });
            string[] strArray2 = this.m_objICBCAP.GetType().InvokeMember("GetCertList", BindingFlags.InvokeMethod, null, this.m_objICBCAP, null).ToString().Split(new string[] { "_|_" }, StringSplitOptions.None);
            this.strArray3 = strArray2;
        }
        /// <summary>
        /// Filled only by LoadCertInfo and reused between calls. Until the first load it is null,
        /// and any method that indexes it throws into its own catch block.
        /// </summary>
        String[] strArray3;
        /// <summary>
        /// Both loaders pass an empty serial number, so they produce the same strArray3. Callers
        /// pick one or the other by name only.
        /// </summary>
        public void LoadCertInfoPrimary()
        {
            this.LoadCertInfo("");
            return;
        }
        public void LoadCertBriveTorondary()
        {
            this.LoadCertInfo("");
            return;
        }
        private object m_objICBCAP;
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="iN"></param>
        /// <param name="inOuter"></param>
        /// <param name="iPos"></param>
        /// <returns></returns>
        public override int CertInit(int iN, string inOuter, string iPos)
        {
            try
            {
                // Always returns 1. The try body contains nothing that can throw, so the catch
                // branch is never reached.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书初始化:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获得证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reloads the list on every call, so the serial number reflects the certificate
                // the component reports right now.
                this.LoadCertInfoPrimary();
                return strArray3[0];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获得证书序列号:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获得证书关联单位信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                this.LoadCertBriveTorondary();
                string iSubject = strArray3[1];
                // The name is the text between the last "CN=" and the last ",OU". For
                // "O=X,CN=Acme,OU=Dept": startIndex is 4, LastIndexOf(",OU") is 11, so length is
                // 11-4-3=4 and Substring(7,4) gives "Acme".
                int startIndex = iSubject.LastIndexOf("CN=");
                // If ",OU" is absent, LastIndexOf returns -1 and the length goes negative.
                // Substring then throws, and the method logs the error and returns "".
                int iLength = iSubject.LastIndexOf(",OU") - startIndex - 3;
                return iSubject.Substring(startIndex+3,iLength);
             }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获得证书关联单位信息:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 查找证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Uses the serial number left in strArray3 by the last load and does not reload.
                // It passes attribute selector 16 to the two-argument GetCertAttribute.
                return this.m_objICBCAP.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { strArray3[0], 16 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "查找证书有效期:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string p)
        {
            try
            {
                // The parameter p is not passed on. The DN is read with selector 5 for the serial
                // number in strArray3[0], which comes from the last load.
                return this.m_objICBCAP.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { strArray3[0], 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书DN:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                this.LoadCertInfoPrimary();
                // Returns the same slot 3 that GetCertEncrypt and the key methods use.
                return strArray3[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书内容:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 签名
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="iBUF"></param>
        /// <param name="iAlg"></param>
        /// <returns></returns>
        public override string SignData(string iBUF, short iAlg)
        {
            try
            {
                // The sign type is reset to 0 on every call before SignedForString runs, so the
                // mode is always set before signing. The log line on failure includes the full
                // input text.
                this.m_objICBCAP.GetType().InvokeMember("SetSignType", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { 0 });
                return this.m_objICBCAP.GetType().InvokeMember("SignedForString", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { "", iBUF }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,"SignData:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace + "当前待签名JSON：" + iBUF);
                return "";
            }
        }
        #endregion

        #region 验签
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="iBUF">原文</param>
        /// <param name="iSignature">签名结果</param>
        /// <param name="iCertContext">证书内容</param>
        /// <param name="iDigestAlg"></param>
        /// <param name="iSignatureAlg"></param>
        /// <param name="iFlag"></param>
        /// <returns></returns>
        public override string DataVerify(string iBUF, string iSignature, string iCertContext, short iDigestAlg, string iSignatureAlg, short iAltType, short iFlag)
        {
            try
            {
                // The component's result is compared with the string "1". Any other value,
                // including a different text form of success, falls into the failure branch. Only
                // the original text and certificate content are passed to the component.
                if (this.m_objICBCAP.GetType().InvokeMember("VerifySignedString", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { iCertContext, iBUF }).ToString() == "1")
                {
                    return "0";//验证成功
                }
                else
                {
                    return "1";//验证失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "数据签名:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace + "_InData_" + iBUF + "_SignData_" + iSignature + "_CertContext_" + iCertContext);
                return "1";//验证失败
            }
        }

        private Type mGetType()
        {
            string AssemblyPath = "";
            // A web request resolves the site's ~/Bin folder. Outside a request, such as in a
            // desktop host, it uses the Windows Forms startup folder instead.
            if (HttpContext.Current != null)
            {
                AssemblyPath = HttpContext.Current.Server.MapPath("~/Bin");
            }
            else
            {
                AssemblyPath = System.Windows.Forms.Application.StartupPath;
            }
            Assembly assembly = null;
            try
            {
                // Assembly.LoadFile needs an absolute path. Any load failure is wrapped in
                // AlvorioCAException, and the original exception is not attached.
                assembly = Assembly.LoadFile(AssemblyPath + "/AlvorioServiceSecurity.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "网站未找到EpointServiceSecurity.dll！", null);
            }

            Type securityType = assembly.GetType("Alvorio.WebServiceSecurity.Client.AlvorioServiceSecurity");
            if (securityType == null)
            {
                throw new AlvorioCAException(0, "AlvorioServiceSecurity.dll:无法抽取RxMver！", null);
            }
            return securityType;
        }

        /// <summary>
        /// 使用服务器代码进行验签，此功能在服务器端系统上生效，可不实施
        /// </summary>
        /// <param name="iMessage">原文</param>
        /// <param name="iSignature"></param>
        /// <param name="iCertContext"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string iMessage, string iSignature, string iCertContext)
        {
            try
            {
                Type tp = mGetType();
                object teo = Activator.CreateInstance(tp);
                MethodInfo mth = null;
                // Each method is looked up by name on the loaded type. If a lookup returns null,
                // it is turned into an AlvorioCAException, which the outer catch then handles.
                mth = tp.GetMethod("InitServiceMode");
                if (mth == null)
                {
                    throw new AlvorioCAException(0, "AlvorioServiceSecurity.dll:无法抽取RxMver！", null);
                }
                // ProxyConfig must be "host:port". For "host:8080", ss[0] is "host" and ss[1]
                // becomes 8080. A missing setting, a missing colon or a non-numeric port throws
                // here and reaches the outer catch.
                string tmp = System.Configuration.ConfigurationManager.AppSettings["ProxyConfig"];
                string[] ss = tmp.Split(':');
                object[] initArgs = new object[4] { ss[0], System.Convert.ToInt32(ss[1]), "YOUR_APP_KEY", 30 };
                // Caching is turned off with SetUseCache("0") only when InitServiceMode returns 0.
                // For any other result, the check runs without that call.
                if (System.Convert.ToInt32(mth.Invoke(teo, initArgs)) == 0)
                {
                    mth = tp.GetMethod("SetUseCache");
                    if (mth == null)
                    {
                        throw new AlvorioCAException(0, "AlvorioServiceSecurity.dll:无法抽取RxMver！", null);
                    }
                    object[] useCacheArgs = new object[1] { "0" };
                    mth.Invoke(teo, useCacheArgs);
                }
                mth = tp.GetMethod("CheckSignPackage");
                object[] checkArgs = new object[1] { iCertContext };
                if (mth == null)
                {
                    throw new AlvorioCAException(0, "AlvorioServiceSecurity.dll:无法抽取RxMver！", null);
                }
                object checkResult;
                // An exception raised by the check itself is treated as a verification failure and
                // returns "1". Errors earlier in setup return "0" from the outer catch.
                try
                {
                    checkResult = mth.Invoke(teo, checkArgs);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "数据服务器验签:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                    return "1";//验证失败
                }
                // Any object returned by CheckSignPackage counts as failure ("1"), and only a null
                // result counts as success ("0"). The value of the returned object is never
                // examined.
                if (checkResult != null)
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
                WriteLog(LogLevel.Error, "数据服务器验签(不使用):" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "0";
            }
        }
        #endregion

        #region 加密解密
        /// <summary>
        /// 获取加密证书数据
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                this.LoadCertBriveTorondary();
                return strArray3[3];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取加密证书数据:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密会话密钥 根据传过来的加密证书，如果是服务器指向的本地证书则
        /// 用配置的证书进行加密返回，否则用传过来的进行加密返回
        /// </summary>
        /// <param name="iBUF"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string iBUF, string iOutCertEncrypt)
        {
            string base64Out = "";
            // The second argument is checked first as a file path. If that file exists, its text
            // is treated as a PEM certificate. Otherwise the component's own certificate from slot
            // 3 is used.
            if (File.Exists(iOutCertEncrypt))
            {
                ShowLog("加密使用文件证书作为加密");
                // Only the BEGIN and END marker lines are removed. The line breaks of the Base64
                // body stay in the string passed to SendEncrypted.
                string fromFileToken = File.ReadAllText(iOutCertEncrypt).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", ""); ;
                try
                {
                    base64Out = this.m_objICBCAP.GetType().InvokeMember("SendEncrypted", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { fromFileToken, iBUF }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "加密会话密钥以及下载时用的1:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("加密使用服务器证书作为加密");
                try
                {
                    this.LoadCertBriveTorondary();
                    string strSN = this.strArray3[3];
                    

                    base64Out = this.m_objICBCAP.GetType().InvokeMember("SendEncrypted", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { strSN, iBUF }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "加密会话密钥以及下载时用的2:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                    return "";
                }
            }
            return base64Out;
        }

        public override string GetDecryptSK(string iBUF)
        {
            try
            {
                this.LoadCertBriveTorondary();
                string strSN=this.strArray3[3];


                // The list is reloaded before decryption, but ReceiveDecrypted receives only the
                // input text.
                return this.m_objICBCAP.GetType().InvokeMember("ReceiveDecrypted", BindingFlags.InvokeMethod, null, this.m_objICBCAP, new object[] { iBUF }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "解密会话密钥" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region JS相关
        /// <summary>
        ///客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            //自定义布局
            if (UseCustomLayOut)
            {
                sb.AppendLine("<div id=\"PDFRellOX11\"> </div>");
                sb.AppendLine("<script type=\"text/javascript\" language=\"JScript\">");
                sb.AppendLine("function InitAlvorioCliect(){");
                sb.AppendLine("var retStr=GetCertSN();");
                // The page-side init returns 0 when the serial number text contains "失败".
                // Otherwise it starts calling check_cert every 5000 ms and returns 1.
                sb.AppendLine("if (retStr.indexOf(\"失败\")>=0){ return 0;}"); 
                sb.AppendLine("window.setInterval(\"check_cert()\", 5000);");
                sb.AppendLine("return 1;}");
                sb.AppendLine("function getRoot(){");
                sb.AppendLine("return ''; }");
                sb.AppendLine("function LoginClientCert(){return 1;}");
                sb.AppendLine("function LoginClientCertNext(){return 1;}");
                sb.AppendLine("function GetCertSN(){return InstMan.GetCertSN();}");
                sb.AppendLine("function check_cert(){InstMan.InitCertID();return InstMan.GetCertSN();}");
                sb.AppendLine("function GetCertUnitName(){return InstMan.GetCertUnitName();}");
                // The script's validity date is the first 8 characters of the serial number, not
                // the server-side GetCertValidDate result.
                sb.AppendLine("function GetCertValidDate(){return InstMan.GetCertSN().substr(0,8);}");
                sb.AppendLine("function GetCertContext(){return InstMan.GetCertContext();}");
                sb.AppendLine("function Sign(){return InstMan.SignData('', 1);}");
                sb.AppendLine("function VerifyCert(){return 1;}");
                sb.AppendLine("function VerifySignData(){return 1;}");
                sb.AppendLine("function DelSeal(id){}");
                sb.AppendLine("function IsExistsSeal(id){}");
                sb.AppendLine("function DelSeal(id){}");
                sb.AppendLine("function MoveCur(){}");
                sb.AppendLine("function AddSign(id,hs){return InstMan.RGCABatchAddSig(id, hs);}");
                sb.AppendLine("function GetSealId(){return '';}");
                sb.AppendLine("function GetAddSealActionResult(){return InstMan.GetAddSealActionResult();}");
                sb.AppendLine("function CertAuth(sealFind, pagenum){return PDFObj.CertAuth(sealFind, pagenum);}");
                sb.AppendLine("function AddSeal(fileid){return InstMan.AddSeal(fileid);}");
                // JavaScript keeps the last of several function declarations with the same name.
                // So this DelSeal(fileid), which forwards to the control, replaces the empty ones
                // above it.
                sb.AppendLine("function DelSeal(fileid){return InstMan.DelSeal(fileid);}");
                sb.AppendLine("function GetOcx(){return InstMan;}");
                sb.AppendLine("</script>");
            }
            else
            {
                sb.AppendLine("<script language=\"JScript\" for=window event=onload type=\"text/javascript\">");
                sb.AppendLine("function InitAlvorioCliect() {");
                sb.AppendLine("var retStr=GetCertSN();");
                sb.AppendLine("if (retStr.indexOf(\"失败\")>=0){ return 0;}");
                sb.AppendLine("window.setInterval(\"check_cert()\", 5000);");
                sb.AppendLine("return 1;}");
                sb.AppendLine("function getRoot() {");
                sb.AppendLine("var vPath = location.href.substr(7).split('/');");
                sb.AppendLine("return 'http://' + vPath[0] + '/' + vPath[1] + '/';}");
                sb.AppendLine("function LoginClientCert(){return 1;}");
                sb.AppendLine("function LoginClientCertNext(){return 1;}");
                sb.AppendLine("function GetCertSN() {return document.getElementById('InstMan').GetCertSN();}");
                sb.AppendLine("function check_cert(){document.getElementById('InstMan').InitCertID();return document.getElementById('InstMan').GetCertSN();}");
                sb.AppendLine("function GetCertUnitName() {return document.getElementById('InstMan').GetCertUnitName();}");
                sb.AppendLine("function GetCertValidDate() {return document.getElementById('InstMan').GetCertSN().substr(0,8);}");
                sb.AppendLine("function GetCertContext() {return document.getElementById('InstMan').GetCertContext();}");
                sb.AppendLine("function Sign() {return document.getElementById('InstMan').SignData('', 1);}");
                sb.AppendLine("function VerifyCert() {return 1;}");
                sb.AppendLine("function VerifySignData() {return 1;}");
                sb.AppendLine("function DelSeal(id){}");
                sb.AppendLine("function IsExistsSeal(id){}");
                sb.AppendLine("function DelSeal(id){}");
                sb.AppendLine("function MoveCur(){}");
                sb.AppendLine("function AddSign(id,hs){return document.getElementById('InstMan').RGCABatchAddSig(id, hs);}");
                sb.AppendLine("function GetSealId()");
                sb.AppendLine("{ return '';}");
                sb.AppendLine("function GetAddSealActionResult()");
                sb.AppendLine("{return document.getElementById(\"InstMan\").GetAddSealActionResult();}");
                sb.AppendLine("function CertAuth(sealFind, pagenum){return PDFObj.CertAuth(sealFind, pagenum);}");
                sb.AppendLine("function AddSeal(fileid){return document.getElementById(\"InstMan\").AddSeal(fileid);}");
                sb.AppendLine("function DelSeal(fileid){return document.getElementById(\"InstMan\").DelSeal(fileid);}");
                sb.AppendLine("function GetOcx(){return document.getElementById(\"InstMan\");}");
                sb.AppendLine("</script>");
            }
            return sb;
        }

        /// <summary>
        ///客户端JS-OCX对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id 'InstMan' is the name every script function from EpClientJS looks up. Zero
            // width and height keep the control out of view.
            sb.AppendLine("<object id='InstMan' classid='clsid:105D3D3B-C453-4BA5-A455-0499C3B2550A' width='0' height='0'>"); //无签章界面
            sb.AppendLine("<param name=\"SystemPath\" value=\"\">");              //控件调用系统目录
            sb.AppendLine("</object>");
            return sb;
        }


        /// <summary>
        /// 客户端js4js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this provider emits no extra script through this path.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        #endregion

        #region 扩展方法

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "RGCA";
        }
        /// <summary>
        /// 验证PIN
        /// </summary>
        /// <param name="iPin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string iPin)
        {
            return 2;
        }

        /// <summary>
        /// 获取证书功能类型 1：加密 2：签名 3:电子印章 4:加密和签名,该参数需要与一证通管理平台上配置的参数保持一致,默认1：加密
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 返回电子签章验证签名接口时需要的证书数据和数字签名值
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The clsid is the same one written in EpClientObj's object tag. The size value of "0"
            // likewise matches that tag's zero dimensions.
            dic.Add("clsid", "105D3D3B-C453-4BA5-A455-0499C3B2550A");
            dic.Add("url", "/sdk/index.axd?class=com.constant.FileIncludeConstant&method=getFileUrl&classname=ocx2jswhinfosign");
            dic.Add("size", "0");
            return dic;
        }
        #endregion
    }
}
