/*
 * Wraps a COM control, created from a fixed CLSID, behind the CommonCA overrides, and calls its
 * methods by name through reflection late binding. CAInit stores the instance in comControl.
 * CertInit then loads the environment, registers certificate serial numbers as base64 GBK XML and
 * runs the pool initialization. Getters, signing, verification and key decryption all reuse that
 * one instance, and CAClose drops it. Most methods catch exceptions, log them with WriteLog and
 * return "" or 0, so callers see failures as empty results, while EpClientJS and EpClientObj emit
 * browser script and an object tag carrying the same CLSID.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Configuration;
using System.Xml;
using System.Runtime.InteropServices;
using NorvoBex;
using System.Collections.Generic;

namespace CertificateBridge42
{
    /// <summary>
    /// CommonCA provider whose certificate work is done by the late-bound COM object held in
    /// comControl.
    /// </summary>
    class CertificateAuthorityClient6 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Shared COM instance that every InvokeMember call targets; while it is null,
        /// comControl.GetType() throws NullReferenceException, which the surrounding catch turns
        /// into a failure value.
        /// </summary>
        Object comControl = null;
        /// <summary>
        /// Passed as the single argument to LoadEnvironment in CertInit and DataVerifyOnServer
        /// before any other control call.
        /// </summary>
        String envFilePath = null;
        /// <summary>
        /// Returned as-is by GetProgID, so every caller gets this same array instance and any
        /// change a caller makes to it is seen by later callers.
        /// </summary>
        string[] progIds = new string[] { "", "" };

        //返回CA类型
        public override int CAType()
        {
            // The reported provider type is fixed and does not depend on the control's state.
            return (int)CaType.FinanceCA;
        }
        //设备初始化
        public override int CAInit(int domain)
        {
            // Activator.CreateInstance on the CLSID type fails when the COM class is not
            // registered; that exception is logged and reported as 0, while success returns 1 and
            // leaves comControl ready for CertInit.
            try
            {
                //调用com控件
                Type t = Type.GetTypeFromCLSID(new Guid("e1a84457-688e-46f5-92db-078ce60e4a85"));
                comControl = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "动态链接库加载失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return 0;
            }
        }
        //获取厂商标识
        public override String[] GetProgID()
        {
            return progIds;
        }

        ///<summary>
        ///功能:设备资源释放
        ///</summary>		  
        public override void CAClose()
        {
            // Only the reference is cleared, so later calls other than DataVerifyOnServer throw on
            // comControl.GetType() and return their failure values until CAInit runs again.
            comControl = null;
            return;
        }

        ///<summary>
        ///功能:设备初始化
        ///参数: domain:域名
        /// </summary> 
        public override int CertInit(int domain, String fd, string FullSubjectDN)
        {
            // Call order matters here: the environment file is loaded first, then the merchant
            // certificates are registered, then LoadEnvironment is called again with "InitFCAPool"
            // to set up the pool.
            try
            {
                Object[] parameters = new Object[1];
                parameters[0] = envFilePath;
                comControl.GetType().InvokeMember("LoadEnvironment", BindingFlags.InvokeMethod, null, comControl, parameters);
                String merchantCerts = "Alvorio_Cert_SN";
                // Splitting on '&' allows several serial numbers in one string; this constant
                // contains no '&', so the array has one element and the loop below builds one
                // CERTINFO entry.
                String[] out_merchantcert = merchantCerts.Split('&');
                //组一个XML传入控件
                XmlDocument xmldoc = new XmlDocument();
                // Builds
                // <FCASN><CERTINFO><CERTSN>serial</CERTSN><MERCHANTNO>-1</MERCHANTNO></CERTINFO>…</FCASN>,
                // with one CERTINFO per serial number.
                XmlElement certinfo = xmldoc.CreateElement("FCASN");
                xmldoc.AppendChild(certinfo);
                for (int i = 0; i < out_merchantcert.Length; i++)
                {
                    XmlElement cert = xmldoc.CreateElement("CERTINFO");
                    certinfo.AppendChild(cert);
                    XmlElement cerSN = xmldoc.CreateElement("CERTSN");
                    cerSN.InnerText = out_merchantcert[i];
                    cert.AppendChild(cerSN);
                    XmlElement MerchantNo = xmldoc.CreateElement("MERCHANTNO");
                    MerchantNo.InnerText = "-1";
                    cert.AppendChild(MerchantNo);
                }
                //将XML转成base64编码串
                byte[] out_merchantbuf = Encoding.GetEncoding("GBK").GetBytes(xmldoc.InnerXml.ToString());
                string base64outStr = Convert.ToBase64String(out_merchantbuf, 0, out_merchantbuf.Length);

                Object[] parameters1 = new Object[]
                {
                    base64outStr,
                    0
                };
                // The return value is converted with ToString(), so a null result throws and goes
                // to the catch, which returns 0; the text itself is not checked.
                String retStr1 = comControl.GetType().InvokeMember("SetMerchantCerts", BindingFlags.InvokeMethod, null, comControl, parameters1).ToString();
                //初始化FCA控件的连接池
                Object[] parameters2 = new Object[1];
                parameters2[0] = "InitFCAPool";
                String isinit = comControl.GetType().InvokeMember("LoadEnvironment", BindingFlags.InvokeMethod, null, comControl, parameters2).ToString();
                // Success is judged only from the pool-initialization call: any non-empty string
                // returns 1, while an empty string returns 0.
                if (!string.IsNullOrEmpty(isinit))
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
                WriteLog(LogLevel.Error, "FCA控件初始化失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return 0;
            }
        }
        //功能:获取证书序列号
        public override String GetCertSN()
        {
            try
            {
                // ToString() on a null return throws NullReferenceException, which is caught, so a
                // missing serial number comes back as "" rather than null.
                String retstr = comControl.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书序列号失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads two values from the control: GetCertValue decides which DN layout applies, and
        /// GetCertDN supplies the text the name is taken from.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                String ufinci = null;
                string retstr = comControl.GetType().InvokeMember("GetCertValue", BindingFlags.InvokeMethod, null, comControl, null).ToString();//GetCertValue：获取证书DN
                ufinci = comControl.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, comControl, null).ToString();//GetCertDN：获取证书DN
                // When the GetCertValue text contains "ukey/", the name is the third '@'-separated
                // field of the DN, so "a@b@c@d" gives "c". A DN with fewer than three fields
                // throws IndexOutOfRangeException, which is caught and returns "".
                if (retstr.Contains("ukey/"))//新版fca
                {
                    return ufinci.Split('@')[2].ToString();
                }
                else//老版fca
                {
                    // Any other certificate returns the whole DN string unchanged.
                    return ufinci;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书用户名称失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }
        //功能:获取证书有效期
        public override String GetCertValidDate()
        {
            try
            {
                String retstr = comControl.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书有效期失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }

        //功能:获取证书DN
        public override String GetCertDN(String s1)
        {
            try
            {
                // The s1 argument is not passed on; the result is whatever the control's
                // GetCertValue returns for its current certificate.
                String retstr = comControl.GetType().InvokeMember("GetCertValue", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书unicrs证书dn条码失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }
        //功能:获取证书上下文
        public override String GetCertConext()
        {
            try
            {
                String retstr = comControl.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书上下文失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signing takes two control calls: the certificate context is fetched first and passed as
        /// the second argument of SignData, together with the fixed values 0 and 1.
        /// </summary>
        public override String SignData(String data, Int16 flag)
        {
            try
            {
                String server_cert_dn_get = comControl.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                String retstr = comControl.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, comControl, new object[] { data, server_cert_dn_get, 0, 1 }).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                // The log line includes the original data, so failed signings show the full input
                // in the log.
                WriteLog(LogLevel.Error, "签名失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace + "原文：" + data);
                return "";
            }
        }
        /// <summary>
        /// Verification goes through the control's adjudicateCertNtf with arguments ordered source,
        /// certificate, signature, 0.
        /// </summary>
        public override String DataVerify(String sourcedata, String signeddata, String cer, Int16 flag1, String user, Int16 flag2, Int16 flag3)
        {
            try
            {
                // Convert.ToString turns a null result into "" instead of throwing, so a null
                // result takes the non-"success" branch below.
                string verifyResult = Convert.ToString(comControl.GetType().InvokeMember("adjudicateCertNtf", BindingFlags.InvokeMethod, null, comControl, new object[] { sourcedata, cer, signeddata, 0 }));
                // The mapping is: the control's "success" returns "", any other text returns
                // "success", and an exception also returns "success" after logging.
                if (verifyResult == "success")
                {
                    return "";
                }
                else
                {
                    return "success";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验签失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace + "原文：" + sourcedata + "签名密文：" + signeddata + "公钥证书" + cer);
                return "success";
            }
        }
        ///<summary>
        ///功能:服务端验签
        ///参数：sourcedata:原文 signeddata：签名值 cer：公钥证书
        ///</summary>   	  
        public override String DataVerifyOnServer(String sourcedata, String signeddata, String cer)
        {
            try
            {
                // Lazy creation lets server-side verification work without a prior CAInit, and
                // also after CAClose has set comControl to null.
                if (comControl == null)
                {
                    //调用com控件
                    Type t = Type.GetTypeFromCLSID(new Guid("e1a84457-688e-46f5-92db-078ce60e4a85"));
                    comControl = Activator.CreateInstance(t);
                }
                Object[] parameters = new Object[1];
                parameters[0] = envFilePath;
                // Repeats the CertInit environment steps on every call, file load and then
                // "InitFCAPool", but does not register merchant certificates.
                comControl.GetType().InvokeMember("LoadEnvironment", BindingFlags.InvokeMethod, null, comControl, parameters); //加载环境设置文件
                //FCA控件初始化(加载配置文件初始化连接池)
                Object[] parameters2 = new Object[1];
                parameters2[0] = "InitFCAPool";
                comControl.GetType().InvokeMember("LoadEnvironment", BindingFlags.InvokeMethod, null, comControl, parameters2);

                Object verityresult = null;
                verityresult = comControl.GetType().InvokeMember("adjudicateCertNtf", BindingFlags.InvokeMethod, null, comControl, new object[] { sourcedata, cer, signeddata, 0 });
                // A null result makes ToString() throw, so it is caught and returns ""; only an
                // exact "success" returns "success", and any other text, including empty, returns
                // "".
                if (!string.IsNullOrEmpty(verityresult.ToString()))
                {
                    if (verityresult.ToString() == "success")
                    {
                        return "success";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验签失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }
        //功能:获取加密证书
        public override String GetCertEncrypt()
        {
            try
            {
                String retstr = comControl.GetType().InvokeMember("GetCertEncrypt", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取加密证书失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }
        ///<summary>
        ///功能:通过保存的KEK对对称密钥解密 
        ///参数：
        ///	requestHandle 请求数据 currentCertPath 本地加密证书路径
        ///注:返回解密后的对称密钥
        ///</summary>  
        public override String GetEncryptSK(String requestHandle, String currentCertPath)
        {
            String retstr = "";

            String currentCertCont = "";
            // Prefers a stored encryption certificate file; if none exists, the certificate is
            // read from the control instead.
            if (File.Exists(currentCertPath))
            {
                ShowLog("本地存储的加密证书存在");
                // Strips the PEM BEGIN/END lines, spaces, CR and LF so that only the bare base64
                // body is sent. File.ReadAllText runs outside the try, so a read error reaches the
                // caller instead of being logged.
                currentCertCont = File.ReadAllText(currentCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(" ", "");
                currentCertCont = currentCertCont.Replace("\r", "");
                currentCertCont = currentCertCont.Replace("\n", "");
                try
                {
                    //调用控件取解密后的密钥
                    retstr = comControl.GetType().InvokeMember("PostData_PIN", BindingFlags.InvokeMethod, null, comControl, new object[] { requestHandle, currentCertCont, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    // A control failure in this branch returns "" explicitly.
                    WriteLog(LogLevel.Error, "调用控件取解密后的密钥失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("本地存储的加密证书不存在");
                try
                {
                    // If GetCertEncrypt or PostData_PIN throws, retstr keeps its initial "", so
                    // after logging this branch also returns "".
                    String EncCert = comControl.GetType().InvokeMember("GetCertEncrypt", BindingFlags.InvokeMethod, null, comControl, null).ToString();
                    retstr = comControl.GetType().InvokeMember("PostData_PIN", BindingFlags.InvokeMethod, null, comControl, new object[] { requestHandle, EncCert, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "调用接口返回数据过程中发生异常(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);

                }
            }
            return retstr;
        }
        ///<summary>
        ///功能:PIN解密 
        ///参数：
        ///	pin PIN密文
        ///注:返回解密后的对称密钥
        ///</summary>  
        public override String GetDecryptSK(String pin)
        {
            try
            {
                // The PIN ciphertext is passed with a fixed second argument of 0, and a null
                // result is caught and returns "".
                String retstr = comControl.GetType().InvokeMember("DecryptBind", BindingFlags.InvokeMethod, null, comControl, new object[] { pin, 0 }).ToString();
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "密钥解密失败(1):" + ex.Message + Environment.NewLine + "详细信息:" + ex.StackTrace);
                return "";
            }
        }

        //功能:设备名称
        public override String EpClientAxdName()
        {
            // No device name is reported; the value is always the empty string.
            return "";
        }
        public override StringBuilder EpClientJS()
        {
            // A missing app setting makes this null, and string concatenation then writes it into
            // the script as an empty JS string.
            String devchallenge = ConfigurationManager.AppSettings["FALCA_ROOTCERT"];
            string isscertslist = ConfigurationManager.AppSettings["FALCA_ADD_ISSCERTS"];
            String out_str = "";
            // Without issuer certificates, issCerts in the script stays "". With "A@B", two
            // ISSCERT entries are built, each with content A or B and trust "1", and the XML is
            // GBK-encoded and base64-encoded like in CertInit.
            if (!string.IsNullOrEmpty(isscertslist))
            {
                String[] isscerts = isscertslist.Split('@');
                XmlDocument xmldoc = new XmlDocument();
                XmlElement fcaisscerts = xmldoc.CreateElement("FCAISSCERTS");
                xmldoc.AppendChild(fcaisscerts);

                for (int k = 0; k < isscerts.Length; k++)
                {
                    XmlElement isscert = xmldoc.CreateElement("ISSCERT");
                    fcaisscerts.AppendChild(isscert);
                    XmlElement isscertContent = xmldoc.CreateElement("ISSCERTCONTENT");
                    isscertContent.InnerText = isscerts[k];
                    isscert.AppendChild(isscertContent);
                    XmlElement isscertIsTrust = xmldoc.CreateElement("ISSCERTTRUST");
                    isscertIsTrust.InnerText = "1";//写1，为加通过
                    isscert.AppendChild(isscertIsTrust);
                }
                //将XML转成base64编码串
                byte[] in_buf1 = Encoding.GetEncoding("GBK").GetBytes(xmldoc.InnerXml.ToString());
                out_str = Convert.ToBase64String(in_buf1, 0, in_buf1.Length);
            }
            StringBuilder jsb = new StringBuilder();
            // Both layouts emit the same Firefox/Edge path and the same object tag and event
            // script. They differ only in the other browsers' path: the custom layout calls
            // loadObj and loadClientObj, while the default one looks up epClientObj and calls
            // initParam on it directly.
            if (UseCustomLayOut)
            {
                jsb.AppendLine("<script type=\"text/javascript\">");
                jsb.AppendLine("var clientObj;");
                jsb.AppendLine("var devchallenge = \"" + devchallenge + "\";var issCerts = \"" + out_str + "\";");
                jsb.AppendLine("if (isFireFox()||isEdge()){");
                jsb.AppendLine("AlvorioActiveX_Init();");
                jsb.AppendLine("(function () {");
                // In the generated script, an undefined epCompObj makes the wrapping function
                // return early, so clientObj is left unset.
                jsb.AppendLine("if (epCompObj == null || epCompObj == undefined || epCompObj == \"undefined\") {");
                jsb.AppendLine("return \"\";");
                jsb.AppendLine("}");
                jsb.AppendLine("epCompObj.init(isDebugFileDebug);");
                jsb.AppendLine("clientObj = epCompObj;");
                jsb.AppendLine("clientObj.initParam(cssip, devchallenge, issCerts, sliptCharColver(parseInt(publicCertChangeLength)));");
                jsb.AppendLine("})();");
                jsb.AppendLine("}");
                jsb.AppendLine("else {");
                jsb.AppendLine("loadObj();");
                jsb.AppendLine("loadClientObj(cssip, devchallenge, issCerts, sliptCharColver(parseInt(publicCertChangeLength)));");
                jsb.AppendLine("} ");
                jsb.AppendLine("</script>");
                // The classid matches the CLSID used by CAInit, so the page embeds the same COM
                // class; codebase is written empty.
                jsb.AppendLine("<object id=\"epClientObj\" classid=\"CLSID:e1a84457-688e-46f5-92db-078ce60e4a85\" codebase=\"" + "" + "\" ></object>");
                // Binds the control's UploadCertInfos event to PostScript, so that page function's
                // return value becomes the handler's result.
                jsb.AppendLine("<script for=epClientObj event=UploadCertInfos language='JScript' type=text/javascript>;");
                jsb.AppendLine("return PostScript();");
                jsb.AppendLine("</script>");
            }
            else
            {
                jsb.AppendLine("<script type=\"text/javascript\">");
                jsb.AppendLine("var clientObj;");
                jsb.AppendLine("var devchallenge = \"" + devchallenge + "\";var issCerts = \"" + out_str + "\";");
                jsb.AppendLine("if (isFireFox()||isEdge()){");
                jsb.AppendLine("AlvorioActiveX_Init();");
                jsb.AppendLine("(function () {");
                jsb.AppendLine("if (epCompObj == null || epCompObj == undefined || epCompObj == \"undefined\") {");
                jsb.AppendLine("return \"\";");
                jsb.AppendLine("}");
                jsb.AppendLine("epCompObj.init(isDebugFileDebug);");
                jsb.AppendLine("clientObj = epCompObj;");
                jsb.AppendLine("clientObj.initParam(cssip, devchallenge, issCerts, sliptCharColver(parseInt(publicCertChangeLength)));");
                jsb.AppendLine("})();");
                jsb.AppendLine("}");
                jsb.AppendLine("else {");
                jsb.AppendLine("clientObj = document.getElementById(\"epClientObj\");");
                jsb.AppendLine("var result = clientObj.initParam(cssip, devchallenge, issCerts ,sliptCharColver(parseInt(publicCertChangeLength)));");
                jsb.AppendLine("}");
                jsb.AppendLine("</script>");
                jsb.AppendLine("<object id=\"epClientObj\" classid=\"CLSID:e1a84457-688e-46f5-92db-078ce60e4a85\" codebase=\"" + "" + "\" ></object>");
                jsb.AppendLine("<script for=epClientObj event=UploadCertInfos language='JScript' type=text/javascript>;");
                jsb.AppendLine("return PostScript();");
                jsb.AppendLine("</script>");
            }
            return jsb;
        }
        //功能:设置控件对象 有的控件有多个控件需要不同初始化
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsb = new StringBuilder();
            // Each assignment is wrapped in its own try/catch so that an error in one does not
            // stop the next; clientObj is then aliased to the epClientObj element.
            jsb.AppendLine("try {eClientObj = document.getElementById(\"epClientObj\");} catch (e) {}");
            jsb.AppendLine("try {paraClient = document.getElementById(\"paraClient\");} catch (e) {}");
            jsb.AppendLine("try {clientObj = eClientObj;} catch (e) {}");
            return jsb;
        }

        //客户端的关键步骤代码调用，前提是有UseDefaultCaflow=false.用于页面级的深度定制
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder means no extra page-level script is emitted.
            return new StringBuilder();
        }
        //功能:证书类型 pdf sepwp
        public override String ZhengShuType()
        {
            return "";
        }
        //功能:查询pin是否正确
        public override int CheckUserPin(String certipin)
        {
            // Returns pin_passed for any input without consulting the control.
            return (int)PinStates.pin_passed;
        }
        //功能:查询证书类型
        public override int GetCerType()
        {
            // The certificate type is fixed and is not read from the device.
            return (int)CertificateBridge42.CertType.single_cert;
        }
        //功能:用户信息
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, with three field keys whose values are
            // format or placeholder text, not real data; the keys are distinct, so Add never
            // throws here.
            Dictionary<string, string> signmodel = new Dictionary<string, string>();
            signmodel.Add("S_UPDATETIME", "YYYY-MM-DD hh:mm");
            signmodel.Add("S_PAGESEAL_INFO", "印章名称");
            signmodel.Add("S_CA_Guid", "CA认证提供商 Guid 非空"); //不为空
            return signmodel;
        }
    }
}
