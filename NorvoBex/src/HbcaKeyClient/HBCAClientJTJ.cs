/*
 * Adapts a COM signing component to the NorvoBex.CommonCA contract. CAInit creates the COM
 * instance from the class id in SealLibDotNet.SealLibString.NewCA and keeps it in obj. The
 * certificate, signing, verification and key methods reach it only through late-bound InvokeMember
 * calls, so CAInit must succeed first; DataVerifyOnServer is the exception and creates the
 * instance itself when obj is null. CertInit and SignData share the sealLibRuned flag, and
 * ucuserCert caches the EXE_2 text. Most failures are caught and turned into empty strings or
 * error codes, but GetDeviceNum rethrows. The EpClient methods only build page markup, while
 * GetDeviceNum and CheckUserPin host ActiveX controls on a Form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using static NorvoBex.CABase;
using CaPluginBase = NorvoBex.CommonCA;
using log4net;
using HbcaKeyClient;

/// <summary>
/// 此类是密码锁客户端接口实现类,此类实现了CAInterface中定义的接口
/// </summary>
namespace HbcaKeyClient
{
    internal class HBCAClientJTJ : NorvoBex.CommonCA
    {

        private string[] progID;
        /// <summary>
        /// Late-bound COM instance. It is null before CAInit, after a failed CAInit and after
        /// CAClose, and then every obj.GetType() call throws NullReferenceException, which each
        /// method's catch turns into its failure value.
        /// </summary>
        private object obj;
        /// <summary>
        /// Becomes true once an invocation of the Run member returns a value that Convert.ToBoolean
        /// reads as true. Only CertInit and SignData set it, and CAClose does not reset it, so
        /// after a close and a new CAInit those two do not invoke Run again.
        /// </summary>
        private bool sealLibRuned = false;
        /// <summary>
        /// Text returned by the SealLibString.EXE_2 member; an empty value means it has not been
        /// fetched, and that is the only case in which CertInit fetches it.
        /// </summary>
        private string ucuserCert = "";
        public override int CAType()
        {
            // Fixed identifier for this adapter, returned unchanged on every call.
            return 84;
        }

        public override string[] GetProgID()
        {
			return progID;
        }

        /// <summary>
        /// CA初始化,证书锁初始化设备
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int deviceType)
        {
            try
            {
                // new Guid throws FormatException if the constant is not a GUID, and
                // CreateInstance throws if no COM class is registered for it; both land in the
                // catch and return 0, leaving obj as it was.
                Type ele = Type.GetTypeFromCLSID(new Guid(SealLibDotNet.SealLibString.NewCA));
                obj = Activator.CreateInstance(ele);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化设备出错：" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA关闭,关闭证书锁,或者关闭证书锁通讯套件
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped; no member of the COM object is invoked, and
            // sealLibRuned and ucuserCert keep their values.
            this.obj = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <param name="password"></param>
        /// <param name="userCert"></param>
        /// <returns></returns>
        public override int CertInit(int deviceType, string password, string userCert)
        {

            //政务UKey，不需要先读证书状态
            try
            {
                // Run is invoked with an empty string, the Run name and an empty string until it
                // has once returned true, so repeated CertInit calls skip it after a success; a
                // false result leaves the flag false and the next call tries again.
                if (!sealLibRuned)
                {
                    object executeRes = obj.GetType().InvokeMember(SealLibDotNet.SealLibString.Run, BindingFlags.InvokeMethod, null, obj, new object[] { "", SealLibDotNet.SealLibString.Run, "" });
                    sealLibRuned = Convert.ToBoolean(executeRes);
                }
                if (string.IsNullOrEmpty(ucuserCert))
                {
                    // The certificate text is fetched once and cached; a null return throws on
                    // ToString and reaches the catch, so the method returns 0 even when Run
                    // already set the flag to true.
                    object executeRes = obj.GetType().InvokeMember(SealLibDotNet.SealLibString.EXE_2, BindingFlags.InvokeMethod, null,
                        obj, new object[] { "", SealLibDotNet.SealLibString.Run, "" });
                    ucuserCert = executeRes.ToString();
                }
                // The result depends only on the Run flag, so an empty certificate string still
                // yields 1.
                return sealLibRuned ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog("证书初始化错:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Invokes EXE with the selector "3" and passes the text through; a null result
                // throws on ToString and returns "" through the catch, the same value an empty
                // result gives.
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "3" });
                if (!string.IsNullOrEmpty(res.ToString()))
                {
                    return res.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The EXE "2" result is split on '@' and the second piece returned: for "a@b@c"
                // that is "b", while text without '@' gives a one-element array, index 1 throws
                // IndexOutOfRangeException and the catch returns "".
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "2" });
                string temp = res.ToString();
                string[] n_Cert;
                char[] separator = { '@' };

                n_Cert = temp.Split(separator);
                return n_Cert[1];
            }
            catch (Exception ex)
            {
                ShowLog("获取证书单位名称发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Run is invoked first and its converted result discarded, so sealLibRuned is not
                // updated here; a Run result Convert.ToBoolean cannot read throws and the method
                // returns "" without reaching EXE "12".
                Convert.ToBoolean(obj.GetType().InvokeMember("Run", BindingFlags.InvokeMethod, null, obj, new object[] { "", "Run", "" }));
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "12" });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN值
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override string GetCertDN(string type)
        {
            try
            {
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "2.5.4.3" });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN值发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书所在CA中心
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Selector "105" is the same one GetCertEncrypt sends, so both methods return the
                // same EXE text for the same object state.
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "105" });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书所在CA中心发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 对数据进行签名
        /// </summary>
        /// <param name="data"></param>
        /// <param name="base64">是否是签名服务器回来的数据</param>
        /// <returns></returns>
        public override string SignData(string data, short base64)
        {
            try
            {
                // Same lazy Run step as CertInit, sharing the flag, so signing can be the first
                // call after CAInit; a false Run result does not stop the Sign call below.
                if (!sealLibRuned)
                {
                    object executeRes = obj.GetType().InvokeMember(SealLibDotNet.SealLibString.Run, BindingFlags.InvokeMethod, null, obj, new object[] { "", SealLibDotNet.SealLibString.Run, "" });
                    sealLibRuned = Convert.ToBoolean(executeRes);
                }


                // Sign receives the data, an empty second argument and false; a null result throws
                // on ToString and the method returns "".
                object res = obj.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, obj, new object[] { data, "", false });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("对数据进行签名发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace + "-------data------" + data);
                return "";
            }
        }

        /// <summary>
        /// 验证数据签名
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="sigData"></param>
        /// <param name="userCert"></param>
        /// <param name="hashType"></param>
        /// <param name="SignType"></param>
        /// <param name="dgist"></param>
        /// <param name="base64">是否是签名服务器回来的数据</param>
        /// <returns></returns>
        public override string DataVerify(string srcData, string sigData, string userCert, short hashType, string AlgPara, short DgstAlg, short base64)
        {
            try
            {
                // verifyp7bs gets userCert first and srcData third, and its result is read with
                // Convert.ToBoolean, so a null result counts as a failed check.
                object res = obj.GetType().InvokeMember("verifyp7bs", BindingFlags.InvokeMethod, null, obj, new object[] { userCert, "", srcData });
                if (Convert.ToBoolean(res))
                {

                    // This method returns "0" for a passed check and "1" otherwise, the reverse of
                    // DataVerifyOnServer, so callers must know which of the two they called.
                    return "0";//签名值验证通过
                }
                else
                {
                    return "1"; //签名值验证失败
                }
            }
            catch (Exception ex)
            {
                ShowLog("证书在线验证出错:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace + "-------data------" + srcData + "-------sigData------" + sigData + "-------userCert------" + userCert);
                // Any exception, including one from a null obj, is reported as a failed
                // verification.
                return "1"; //签名值验证失败

            }
        }

        /// <summary>
        /// 证书在线验证
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="sigData"></param>
        /// <param name="userCert"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string srcData, string sigData, string userCert)
        {
            try
            {
                // Unlike the other members, this one creates the COM instance on demand, so it
                // works before CAInit or after CAClose, and the instance it creates stays in obj
                // for later calls.
                if (obj == null)
                {
                    Type ele = Type.GetTypeFromCLSID(new Guid(SealLibDotNet.SealLibString.NewCA));
                    obj = Activator.CreateInstance(ele);
                }
                object res = obj.GetType().InvokeMember("verifyp7bs", BindingFlags.InvokeMethod, null, obj, new object[] { userCert, "", srcData });
                if (Convert.ToBoolean(res))
                {
                    // Here "1" means verified and "0" failed.
                    return "1";//签名值验证通过
                }
                else
                {
                    return "0"; //签名值验证失败
                }
            }
            catch (Exception ex)
            {
                // Errors go to WriteLog at FATAL level instead of ShowLog, and only the message
                // and stack trace are written, not the data.
                WriteLog(LogLevel.FATAL, "证书在线验证出错:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "0"; //签名值验证失败

            }
        }

        /// <summary>
        /// 获取证书加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { "105" });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书加密证书发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用另一种公钥加密后的私钥字符串转换为有公钥加密后的私钥字符串
        /// </summary>
        /// <param name="dbcert"></param>
        /// <param name="s_cryCertFileName">加密证书文件</param>
        /// <returns></returns>
        public override string GetEncryptSK(string dbcert, string s_cryCertFileName)
        {
            // The second argument is treated as a path when a file exists there and otherwise
            // takes the string branch; File.Exists returns false for null, empty or inaccessible
            // paths, so those also take the string branch.
            if (File.Exists(s_cryCertFileName))
            {
                ShowLog("GetEncryptSK encryptedData param is file");
                // PEM marker lines and every CR and LF are removed, leaving one unbroken base64
                // body; a file holding the two markers around "MIIB\r\nAQ==" becomes "MIIBAQ==".
                // ReadAllText sits outside the try, so an IO failure here reaches the caller
                // instead of returning "".
                string encryptedData = File.ReadAllText(s_cryCertFileName).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                encryptedData = encryptedData.Replace("\r", "");
                encryptedData = encryptedData.Replace("\n", "");
                try
                {
                    // EXE is invoked with four arguments here (the stripped certificate, an empty
                    // string, dbcert and selector "15"), unlike the one-argument EXE calls
                    // elsewhere.
                    object res = obj.GetType().InvokeMember("EXE", BindingFlags.InvokeMethod, null, obj, new object[] { encryptedData, "", dbcert, "15" });
                    return res.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK file EXE_2 Error,Message:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("GetEncryptSK encryptedData param is string");
                try
                {
                    // This branch refreshes ucuserCert from EXE_2 before converting, and a failure
                    // there skips the conversion and returns "".
                    object certRes = obj.GetType().InvokeMember(SealLibDotNet.SealLibString.EXE_2, BindingFlags.InvokeMethod, null,
                        obj, new object[] { "", SealLibDotNet.SealLibString.Run, "" });
                    this.ucuserCert = certRes.ToString();
                    // CrySM2Func receives dbcert with the same "15" selector that the file branch
                    // passes to EXE.
                    object res = obj.GetType().InvokeMember("CrySM2Func", BindingFlags.InvokeMethod, null, obj, new object[] { dbcert, "15" });
                    return res.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK string CrySM2Func Error,Message:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                    return "";
                }
            }
        }


        /// <summary>
        /// 解密后的私钥字符串
        /// </summary>
        /// <param name="sealStr">当前私钥智能密码锁的值</param>
        /// <returns></returns>
        public override string GetDecryptSK(string sealStr)
        {
            try
            {
                // Refreshes ucuserCert as the string branch of GetEncryptSK does, then passes
                // sealStr and an empty second argument to InterDecryptSK; a failure in either step
                // returns "".
                object certRes = obj.GetType().InvokeMember(SealLibDotNet.SealLibString.EXE_2, BindingFlags.InvokeMethod, null,
                    obj, new object[] { "", SealLibDotNet.SealLibString.Run, "" });
                this.ucuserCert = certRes.ToString();
                object res = obj.GetType().InvokeMember("InterDecryptSK", BindingFlags.InvokeMethod, null, obj, new object[] { sealStr, "" });
                return res.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("解密后的私钥字符串转换发生错误:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端//需要安装的 JS字段
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches emit the same event bindings and differ only in the final ShowMask
            // script: the custom layout calls it at once, while the other wraps it in a jQuery
            // ready handler.
            StringBuilder js = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                // Markup is emitted verbatim: an IE conditional comment opener and a server-side
                // include of SealLoad.htm, followed by handlers bound to the element with id
                // SealSetupAddIn.
                js.AppendLine("<!--[if IE]>");
                js.AppendLine("<!--#include file=\"/WebPages/sealloadJG/SealLoad.htm\" -->");
                // Each JavaScript handler forwards one control event to a page function; the
                // disconnect event goes to OnUniTrustSealOutDisConnect rather than a function of
                // the same name.
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealDetect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealDetect();");
                js.AppendLine("</script>");
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealDisConnect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealOutDisConnect();");
                js.AppendLine("</script>");
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealConnect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealConnect();");
                js.AppendLine("</script>");
                // This VBScript handler calls OnSelectCert once the DataBase element reaches
                // readyState 4, the complete state.
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=DataBase event=onreadystatechange> ");
                js.AppendLine("if DataBase.readystate=4 then ");
                js.AppendLine("OnSelectCert() ");
                js.AppendLine("end if ");
                js.AppendLine("</script>");
                // On detect, the script copies UKeyDevType into CertDeviceType, calls OutSetDevice
                // and then OnUniTrustSealOutDetect; On Error Resume Next lets later lines run even
                // if an earlier one fails.
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealDetect()\"> ");
                js.AppendLine("On Error Resume Next ");
                js.AppendLine("dim device_type ");
                js.AppendLine("devType=SealSetupAddIn.UKeyDevType ");
                js.AppendLine("SealSetupAddIn.CertDeviceType = devType ");
                js.AppendLine("Call SealSetupAddIn.OutSetDevice ");
                js.AppendLine("OnUniTrustSealOutDetect() ");
                js.AppendLine("</script> ");
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealDisConnect()\"> ");
                js.AppendLine("OnUniTrustSealOutDisConnect() ");
                js.AppendLine("</script> ");
                // The connect handler repeats the detect steps, so a key plugged in later gets the
                // same device setup as one found at load.
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealConnect()\"> ");
                js.AppendLine("On Error Resume Next ");
                js.AppendLine("dim device_type ");
                js.AppendLine("devType=SealSetupAddIn.UKeyDevType ");
                js.AppendLine("SealSetupAddIn.CertDeviceType = devType ");
                js.AppendLine("Call SealSetupAddIn.OutSetDevice ");
                js.AppendLine("OnUniTrustSealOutDetect() ");
                js.AppendLine("</script> ");
                js.AppendLine("<script language=javascript>ShowMask();</script>");
                js.AppendLine("<![if gt IE 4]>");
            }
            else
            {
                js.AppendLine("<!--[if IE]>");
                js.AppendLine("<!--#include file=\"/WebPages/sealloadJG/SealLoad.htm\" -->");
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealDetect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealDetect();");
                js.AppendLine("</script>");
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealDisConnect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealOutDisConnect();");
                js.AppendLine("</script>");
                js.AppendLine("<script language=javascript event=\"OnUniTrustSealConnect()\" for=SealSetupAddIn>");
                js.AppendLine("OnUniTrustSealConnect();");
                js.AppendLine("</script>");
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=DataBase event=onreadystatechange> ");
                js.AppendLine("if DataBase.readystate=4 then ");
                js.AppendLine("OnSelectCert() ");
                js.AppendLine("end if ");
                js.AppendLine("</script>");
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealDetect()\"> ");
                js.AppendLine("On Error Resume Next ");
                js.AppendLine("dim device_type ");
                js.AppendLine("devType=SealSetupAddIn.UKeyDevType ");
                js.AppendLine("SealSetupAddIn.CertDeviceType = devType ");
                js.AppendLine("Call SealSetupAddIn.OutSetDevice ");
                js.AppendLine("OnUniTrustSealOutDetect() ");
                js.AppendLine("</script> ");
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealDisConnect()\"> ");
                js.AppendLine("OnUniTrustSealOutDisConnect() ");
                js.AppendLine("</script> ");
                js.AppendLine("<script type=\"text/vbscript\" language=vbscript for=SealSetupAddIn event=\"OnUniTrustSealConnect()\"> ");
                js.AppendLine("On Error Resume Next ");
                js.AppendLine("dim device_type ");
                js.AppendLine("devType=SealSetupAddIn.UKeyDevType ");
                js.AppendLine("SealSetupAddIn.CertDeviceType = devType ");
                js.AppendLine("Call SealSetupAddIn.OutSetDevice ");
                js.AppendLine("OnUniTrustSealOutDetect() ");
                js.AppendLine("</script> ");
                // $(function(){...}) defers ShowMask until the DOM is ready, so pages using this
                // branch must have jQuery loaded for $ to exist.
                js.AppendLine("<script language=javascript>$(function(){ShowMask();});</script>");
                js.AppendLine("<![if gt IE 4]>");
            }
           
            return js;
        }

        /// <summary>
        /// 需要安装的 字段 Object
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            // Both hidden object tags use the id SealSetupAddIn but carry different class ids, and
            // both point at the same cab; the script handlers emitted by EpClientJS bind to that
            // id.
            js.AppendLine("<object id=\"SealSetupAddIn\" style=\"DISPLAY: none\" classid='clsid:93392038-FC77-456F-8B5A-008399618EF8' codebase=/webpages/cab/UniTrustAddin.cab#version=1,0,0,10></object>");
            js.AppendLine("<object id=\"SealSetupAddIn\" style=\"DISPLAY: none\" classid='clsid:59AB57FA-201D-49F9-B5B3-D3230E8FF35B' codebase=/webpages/cab/UniTrustAddin.cab#version=1,0,0,10></object>");

            return js;
        }

        /// <summary>
        /// CA ocx的类名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty name is returned, so this adapter offers no control class name.
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "8";
        }
        /// <summary>
        /// 客户端需要安装JS插件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, never null, so callers can render or append to it without
            // a null check.
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// 获取设备的序列号
        /// </summary>
        /// <returns>返回设备的序列号字符串</returns>
        public override string GetDeviceNum()
        {
            // The control is hosted on a Form that is never shown: BeginInit, adding it to the
            // form's Controls and EndInit, in that order, site it in a container before GetValue
            // is called.
            AxHWPOSTILLib.AxHWPostil ep = null;
            System.Windows.Forms.Form f = null;
            //无法从SealLib.dll调用到GetDeviceNum方法，所以在此生成验证控件来进行获取序列号值
            try
            {
                ep = new AxHWPOSTILLib.AxHWPostil();
                ep.BeginInit();//salLib中的CreateForm方法代码，也仅仅运行了这一句代码，无法显示控件
                f = new System.Windows.Forms.Form();
                f.Controls.Add(ep);
                ep.EndInit();//salLib中的CreateForm方法代码，也仅仅运行了这一句代码，无法显示控件
                // GetValue is called with "320", and a null result is mapped to "" below so
                // callers always get a string.
                string SNstr = ep.GetValue("320");
                ep.Dispose();
                if (SNstr == null)
                {
                    SNstr = "";
                }
                return SNstr;
            }
            catch (Exception ex)
            {
                ShowLog("GetDeviceNum Error, Message:" + ex.Message + Environment.NewLine + "Stack Tace:" + ex.StackTrace);
                // Unlike most members, errors here are logged and rethrown, so callers must handle
                // the exception themselves.
                throw ex;
            }
            finally
            {
                // The finally block closes the form and disposes the control on every path,
                // including after the dispose inside the try.
                if (f != null)
                {
                    f.Close();
                }

                if (ep != null)
                {
                    ep.Dispose();
                }
            }
        }

        /// <summary>
        /// 验证UKey的口令是否正确
        /// </summary>
        /// <param name="strPwd">UKey口令</param>
        /// <returns>0失败1成功2异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Uses the same hosting pattern as GetDeviceNum with an AxDocEdit control; setting the
            // local to null in finally only drops the reference.
            System.Windows.Forms.Form oldForm = new System.Windows.Forms.Form();
            try
            {

                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                axDocEdit.BeginInit();
                oldForm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();

                // CheckUserPin is called with 25 and the entered PIN first, and only a result of 1
                // counts as success on this attempt.
                if (axDocEdit.CheckUserPin(25, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    // The second call's result is returned unchanged, so any value the control
                    // gives, not only 0 or 1, reaches the caller.
                    return axDocEdit.CheckUserPin(25, strPwd, "123456");//验证密码，先用用户输入的密码验证，如果通不过用默认密码123456过一次再验证
                                                                        //还是通不过的话，第二次在返回false
                }
            }
            catch (Exception)
            {
                // Any exception, including a control that cannot be created, yields 2.
                return 2;
            }
            finally
            {
                oldForm = null;
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1机构证书2个人证书0老证书</returns>
        public override int GetCerType()
        {
            // Always reports 1, whatever key is present.
            return 1;
        }

        #region 证书信息
        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns>证书组合字段名称</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // The three keys are fixed and distinct, so Add cannot throw for a duplicate; each
            // value is display text.
            Dictionary<string, string> DicSignInfo = new Dictionary<string, string>();
            DicSignInfo.Add("SignInfo", "政务UKey时间戳信息");//不用改，该结构是对应的UKeyToSql的表结构
            DicSignInfo.Add("SignTime", "政务UKey签名时间");//不用改，该结构是对应的UKeyToSql的表结构
            DicSignInfo.Add("acPDFObj", "为作者签名插件AxPDFObj的ID属性值,调用签名接口进行签名后返回ACSEAL_SIGN_TEXT，然后可以将签名结果在界面进行展示");
            return DicSignInfo;
        }
        #endregion
    }



   
}
