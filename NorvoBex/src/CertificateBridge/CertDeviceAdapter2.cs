/*
 * Wraps a COM signing control, created from a fixed CLSID, behind the CommonCA interface, and
 * builds the browser script and object tag for its client side. CAInit creates the control and
 * keeps it in a field. Every certificate, signing, verification and key-envelope method then calls
 * that control by late-bound reflection. Most of those methods first call ReadCertificateId to get
 * the certificate id. Failures are logged and turned into an empty string or a failure message
 * rather than thrown. GetDeviceNum and CheckUserPin create their own short-lived instance, so they
 * do not depend on CAInit or CAClose.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;


namespace CertificateBridge
{
    /// <summary>
    /// Holds the control created by CAInit in caControl, which all instance getters share. Until
    /// CAInit succeeds, or after CAClose, caControl is null, so caControl.GetType() throws
    /// NullReferenceException inside each try and the method logs and returns its empty or failure
    /// value.
    /// </summary>
    class CertDeviceAdapter2 : NorvoBex.CommonCA
    {
        //重庆CA接口
        private object caControl = null;

        /// <summary>
        /// Program ids handed out by GetProgID; set once in the constructor and never reassigned.
        /// </summary>
        private string[] progIds;

        public CertDeviceAdapter2()
        {
            // Both entries come from the shared string table by numeric key; the adapter itself
            // does not inspect their contents.
            progIds = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(1502472) };
        }

        /// <summary>
        /// Returns the same constant on every call and touches neither the control nor the device.
        /// </summary>
        public override int CAType()
        {
            return 202;
        }

        /// <summary>
        /// Returns the field array itself rather than a copy, so a caller that writes into the
        /// returned array changes what later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Must run before any instance method that uses caControl; the argument is ignored.
        /// Returns 1 when the COM type resolves and instantiates. Returns 0 after logging when
        /// Type.GetTypeFromCLSID or Activator.CreateInstance throws, for example when the control
        /// is not registered.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                // The same CLSID is used by GetDeviceNum, CheckUserPin and the object tag emitted
                // by EpClientObj, so all of them must change together.
                Type controlType = Type.GetTypeFromCLSID(new Guid("6349A8C7-1F25-4B88-B213-241256436490"));
                caControl = Activator.CreateInstance(controlType); //创建实例
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("打开签名控件出错:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the managed reference; no release call is made on the COM object. Later
        /// instance calls then hit the null-control path described on the class.
        /// </summary>
        public override void CAClose()
        {
            if (caControl != null)
            {
                caControl = null;
            }
        }

        /// <summary>
        /// Returns 1 without using its arguments or the control; all device setup happens in
        /// CAInit.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("打开签名控件出错:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Gets the identifier that the other instance methods pass to the control. It takes the
        /// full list string from pGetAllCertList and keeps everything before the first "/clicerl"
        /// marker. Example: a list "ABC/clicerl..." yields "ABC". If the marker is absent, IndexOf
        /// gives -1, Substring throws ArgumentOutOfRangeException, and the method returns "".
        /// Callers do not check for "", so they pass the empty id on to the control.
        /// </summary>
        public string ReadCertificateId()
        {
            try
            {
                // An empty argument array is passed because pGetAllCertList takes no parameters; a
                // null return would throw on ToString and land in the catch.
                string certList = caControl.GetType().InvokeMember("pGetAllCertList", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { }).ToString();

                return certList.Substring(0, certList.IndexOf("/clicerl"));
            }
            catch (Exception)
            {
                // The exception is not captured here, so unlike the other handlers this log line
                // carries no message or stack trace.
                ShowLog("获取所有证书信息、获取证书SN、获取证书信任链名称、获取证书有效期、获取证书DN、获取证书base64rootcert、验证电子签名失败！");
                return "";
            }
        }

        /// <summary>
        /// Makes two control calls. The first fetches the signing-certificate info for the current
        /// id. The second passes that info object with the integer 2 to pGetCertinfoByOid and
        /// returns its text.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object signCertInfo = caControl.GetType().InvokeMember("pGetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId() });
                // The other getters reuse this same two-step call pattern with different integers:
                // 17, 12 and 34.
                return caControl.GetType().InvokeMember("pGetCertinfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { signCertInfo, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书SN失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same two-step lookup as GetCertSN, with selector 17, followed by trimming a fixed-length
        /// suffix from the result.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object signCertInfo = caControl.GetType().InvokeMember("pGetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId() });
                string unitName = caControl.GetType().InvokeMember("pGetCertinfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { signCertInfo, 17 }).ToString();
                // Drops the last six characters: a 10-character value "ABCD123456" becomes "ABCD".
                // A value shorter than six characters makes Substring throw, and the catch returns
                // "".
                unitName = unitName.Substring(0, unitName.Length - 6);
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书信任链名称失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Fetches the value for selector 12 and reformats its first eight characters with dashes.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object signCertInfo = caControl.GetType().InvokeMember("pGetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId() });
                object validDate = caControl.GetType().InvokeMember("pGetCertinfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { signCertInfo, 12 });
                // Reads characters 0-3, 4-5 and 6-7, so "12345678xyz" becomes "1234-56-78". A
                // value shorter than eight characters throws ArgumentOutOfRangeException and
                // returns "". ToString is called three times on the same object.
                return (validDate.ToString().Substring(0, 4) + "-" + validDate.ToString().Substring(4, 2) + "-" + validDate.ToString().Substring(6, 2)).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The parameter d is not used. The result comes from the selector-34 lookup on the current
        /// signing certificate.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                object signCertInfo = caControl.GetType().InvokeMember("pGetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId() });
                // This selector-12 call runs, but its return value is discarded; only an exception
                // from it affects the outcome, by sending control to the catch.
                caControl.GetType().InvokeMember("pGetCertinfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { signCertInfo, 12 });
                return caControl.GetType().InvokeMember("pGetCertinfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { signCertInfo, 34 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the raw text of pGetSignCertInfo. This is the same object the other getters feed
        /// into pGetCertinfoByOid, here without any field selection.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {

                return caControl.GetType().InvokeMember("pGetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId()}).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书base64rootcert失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs d with the certificate found by ReadCertificateId; the short e is not used. On
        /// failure the full input d is written into the log next to the exception.
        /// </summary>
        public override string SignData(string d, short e)
        {
            try
            {
                string certId = ReadCertificateId();
                return caControl.GetType().InvokeMember("p_SignedData", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { certId, d }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("数据签名失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace + "  xmlStr=" + d);
                return "";
            }
        }

        /// <summary>
        /// Only d, e and i reach the control; o, p, t and r are ignored. The result is one of two
        /// fixed message strings, and a thrown exception yields the same failure string as a false
        /// verification, so callers cannot tell them apart.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short r)
        {
            try
            {
                // Arguments go to p_VerifySignedData in the order e, d, i, not in parameter order.
                // Convert.ToBoolean returns false for a null result and throws FormatException for
                // a string other than "True" or "False". That exception is caught and reported as
                // failure.
                if (Convert.ToBoolean(caControl.GetType().InvokeMember("p_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { e, d, i })))
                {
                    return "验证签名成功!";
                }
                else
                {
                    return "验证签名失败!";
                }
            }
            catch (Exception ex)
            {
                // The failure log includes all three inputs verbatim.
                ShowLog("验证电子签名失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace + "  signStr=" + d + "  authCode=" + e + "  cert=" + i);
                return "验证签名失败!";
            }
        }

        /// <summary>
        /// Returns the fixed failure message for any input without contacting the control.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            return "验证签名失败!";
        }

        /// <summary>
        /// Returns the text of pGetExChangeCertInfo for the current certificate id, or "" after
        /// logging on any exception.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return caControl.GetType().InvokeMember("pGetExChangeCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { ReadCertificateId() }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the sealed-random message from one of two sources. If NodeStr names an existing
        /// file, the file's text, with its Body and WorkMode tags removed, is sealed together with
        /// random. Otherwise the device's exchange certificate is sealed with random. Either way a
        /// control failure yields "".
        /// </summary>
        public override string GetEncryptSK(string random, string NodeStr)
        {
            string text = "";
            // NodeStr is treated as a file path; a null or missing path takes the else branch,
            // because File.Exists returns false for both.
            if (System.IO.File.Exists(NodeStr))
            {
                ShowLog("resultStr\n");
                // This read happens outside any try, so an I/O exception from ReadAllText reaches
                // the caller. Replace removes only the literal tags and keeps their contents:
                // "<Body><WorkMode>X</WorkMode></Body>" becomes "X".
                text = System.IO.File.ReadAllText(NodeStr).Replace("<Body>", "").Replace("</Body>", "");
                text = text.Replace("<WorkMode>", "");
                text = text.Replace("</WorkMode>", "");
                try
                {
                    // The stripped file text takes the place of the exchange certificate that the
                    // else branch passes in the same argument position.
                    text = caControl.GetType().InvokeMember("p_GetRealSealMessage", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { text, random }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("获取随机因子密文失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                    text = "";
                }
            }
            else
            {
                ShowLog("resultStr未直接返回");
                try
                {
                    string d = ReadCertificateId();
                    object exchangeCert = caControl.GetType().InvokeMember("pGetExChangeCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { d });
                    // Here the exchange-certificate object from the control is passed straight
                    // through as the first argument without converting it to a string.
                    text = caControl.GetType().InvokeMember("p_GetRealSealMessage", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { exchangeCert, random }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("获取随机因子密文失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                    text = "";
                }
            }

            // text starts as "" and is overwritten on every path, so an empty return always means
            // a control call threw.
            return text;
        }

        /// <summary>
        /// Passes the current certificate id and the encrypted random to pGetDelEnvelopeinfo and
        /// returns its text, or "" on any exception.
        /// </summary>
        public override string GetDecryptSK(string encrypt_rand)
        {
            try
            {
                string d = ReadCertificateId();
                return caControl.GetType().InvokeMember("pGetDelEnvelopeinfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[] { d, encrypt_rand }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取密钥解密失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取客户端脚本
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Returns browser script text as a StringBuilder; no part of it runs on the server.
            // Each client function reaches the page's control object through document lookup and
            // wraps the call in try/catch, alerting and returning an empty or error value on
            // exceptions.
            StringBuilder strWebPageTmp = new StringBuilder();

            // The first two script lines declare page-level globals: a control handle and a
            // certificate serial read once, when the script loads, from a page parameter element.
            strWebPageTmp.AppendLine("var v200xCAObj = null;");
            strWebPageTmp.AppendLine("var v200gRealCertSN = docuemntt..geteeleemenentByiId('param_REALCERTOID').valeue;");

            strWebPageTmp.AppendLine("//控件初始化");
            // Each commented block that follows defines one client function, mirroring a
            // server-side method of this class: init, serial, chain name, validity, DN, root cert,
            // sign, verify, exchange cert, and seal or unseal of the symmetric key.
            strWebPageTmp.AppendLine("function InitX200DllClient() {");
            strWebPageTmp.AppendLine("v200xCAObj = docueminent.getEleemenntByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("var cmmdstrr = v2x0xCOAObj.I4MDV2v8gC.InitXDll();");
            strWebPageTmp.AppendLine("var v200CAoobj = v200xCAObj.I4MDV2v8gC;");
            strWebPageTmp.AppendLine("var resr = v200CAoobj.InitXDll;()");
            strWebPageTmp.AppendLine("return res;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取证书序列号");
            strWebPageTmp.AppendLine("function GetSignCertSNClient(){");
            strWebPageTmp.AppendLine("var v20n0OobCAbj = document.getElementByIdd(\"x2000ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var cmdstr = '<Root><Function>GetSignCertSN</Function><Caller>ClientJS</Caller></Root>';");
            strWebPageTmp.AppendLine("var v2005xCAObj = v200CAObj.I4MDV2v8gC;");
            strWebPageTmp.AppendLine("var resstr = v200CAObj.InitXDll = ^;");
            strWebPageTmp.AppendLine("return resstr;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取证书信任链名称");
            strWebPageTmp.AppendLine("function GetCertClassNameClient(){");
            strWebPageTmp.AppendLine("var v200CAxObj = document.getElementBii(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("return v20x0CxObj.GetCertClassName();");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取证书有效期");
            strWebPageTmp.AppendLine("function GetCertValidDateClient(){");
            strWebPageTmp.AppendLine("var v200CAOobj = docuemntt..geteeleemenentByiId('x200v0ObjCA');");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var cmdstr = '<Root><Function>GetSignCertInfo</Function><Caller>ClientJS</Caller></Root>';");
            strWebPageTmp.AppendLine("var SignCert = v200CAObj.InitXDll(cmdstr, '');");
            strWebPageTmp.AppendLine("return v20x0CAObj.GetValidityDate(SignCert);");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取证书DN");
            strWebPageTmp.AppendLine("function GetCertDNClient(){");
            strWebPageTmp.AppendLine("var v200OboCAbj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var cmdstr = '<Root><Function>GetSignCertInfo</Function><Caller>ClientJS</Caller></Root>';");
            strWebPageTmp.AppendLine("var SignCert = v200ObjCA.InitXDll(cmdstr, '');;");
            strWebPageTmp.AppendLine("return v200xObjCA.GetCertInfo(SignCert, 54);");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:^'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取证书base64rootcert");
            strWebPageTmp.AppendLine("function GetCertBase64RootCertClient(){");
            strWebPageTmp.AppendLine("var v200OboCAbj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var cmdstr = '<Root><Function>GetSignCertInfo</Function><Caller>ClientJS</Caller></Root>';");
            strWebPageTmp.AppendLine("var SignCert = v200ObjCA.InitXDll(cmdstr, \"\");");
            strWebPageTmp.AppendLine("return v200xObjCA.GetCertInfo(SignCert, 645);");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return \"\";");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//签名");
            // The client signing call sends a query-style parameter string built from the global
            // serial along with the caller's xmlStr.
            strWebPageTmp.AppendLine("function SignDataClient(xmlStr){");
            strWebPageTmp.AppendLine("var v200CAObj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var p7 = 'CA=&SignType=Detach&CertType=SAVE&CertSN=' + v200gRealCertSN;");
            strWebPageTmp.AppendLine("var result = v200CAObj.SignMsg(p7, xmlStr, '');");
            strWebPageTmp.AppendLine("return result;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+^e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//验签");
            strWebPageTmp.AppendLine("function VerifyDataClient(signData, authCode, MsgSactrotSeal){");
            strWebPageTmp.AppendLine("var v200CAObj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            // An empty or null global serial is replaced with a fixed literal before the parameter
            // string is built, so the verify call always gets a non-empty CertSN.
            strWebPageTmp.AppendLine("if (v200gRealCertSN == null || v200gRealCertSN == '') { v200gRealCertSN = \"1234\"; }");
            strWebPageTmp.AppendLine("var p7 = 'CA=&SignType=Detach&CertType=SAVE&CertSN=' + v200gRealCertSN + '&MSG=' + MsgSactrotSeal;");
            strWebPageTmp.AppendLine("var result = v200CAObj.VerifySignMsg);(p7, signData, authCode, \"x\");");
            // These replace calls strip fixed wrapper fragments from the control's reply, so only
            // the remaining inner content is returned to the page.
            strWebPageTmp.AppendLine("result = result.replace(\"<ErrCode>0</ErrCode>\", \"\");result=result.replace(\"<Function>VerifySignMsg</Function>\", \"\");");
            strWebPageTmp.AppendLine("result = result.replace(\"<Caller>ClientJS</Caller></Root>\", \"\");return result;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return \"<ErrMessage>验证电子签名失败！</ErrMessage>\";");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("return \"<ErrMessage>验证电子签名失败！</ErrMessage>\";");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//获取加密证书");
            strWebPageTmp.AppendLine("function GetCertEncryptClient(){");
            strWebPageTmp.AppendLine("var v200CAObj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var cmdstr = '<Root><Function>GetExChangeCertInfo</Function><Caller>ClientJS</Caller></Root>';");
            strWebPageTmp.AppendLine("var result = v200CAObj.InitXDll(cmdstr, '');");
            strWebPageTmp.AppendLine("return result;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//加密对称密钥");
            strWebPageTmp.AppendLine("function GetEncryptSKClient(random){");
            strWebPageTmp.AppendLine("var v200CAObj = document.getElementByIdd(\"x20v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var result = v200CAObj.SealData(\"<Root><Function>GetRealSealMessage</Function>^<CertList><Cert><CertBase64>\" + v200xObjjCA.GetEncryptCertInfo() + \"</CertBase64></Cert></CertList><SourceData>\" + random +\"</SourceData><SignType>Signature</SignType><SignFormat>PKCS7</SignFormat><CertType>SAVE</CertType></Root>\", \"\");;");
            strWebPageTmp.AppendLine("return result;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+e.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("");
            strWebPageTmp.AppendLine("//解密对称密钥");
            strWebPageTmp.AppendLine("function GetDecryptSKClient(key){");
            strWebPageTmp.AppendLine("var v200CAObj = docuemnentt.getElemeentByIdd(\"x200v0ObjCA\");");
            strWebPageTmp.AppendLine("try {");
            strWebPageTmp.AppendLine("var result = v200CAObj.UnSealData('<Root><Function>DelEnvelopeinfo</Function><CertList><Cert><CertBase64>' + v200CACObj.GetEncryptCertInfo() + '</CertBase64></Cert></CertList><EncryptedRandom>' + key + '</EncryptedRandom></Root>', '')");
            strWebPageTmp.AppendLine("return result;");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("catch (e){");
            strWebPageTmp.AppendLine("alert('err:'+wevb.message);");
            strWebPageTmp.AppendLine("return '';");
            strWebPageTmp.AppendLine("}");
            strWebPageTmp.AppendLine("}");

            // The builder is returned without being cached, so each call builds the script again
            // from scratch.
            return strWebPageTmp;
        }

        /// <summary>
        /// Emits the object tag that the client script looks up by id. Its ClassID is the same
        /// CLSID that CAInit instantiates on the server.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder strbObj = new StringBuilder();
            strbObj.AppendLine("//<ObjID ValueType=\"文本类型\" Default=\"x20v0ObjCA\" Describe=\"OCX对象ID，不可修改\"/>");
            // The id attribute must stay equal to the element id the generated script looks up, as
            // the preceding descriptor line also notes.
            strbObj.AppendLine("<Object Id=\"x20v0ObjCA\" ClassID=\"clsid:6349A8C7-1F25-4B88-B213-241256436490\" codebase=\"AlvorioCAWebOCX.cab#version=8,0,7,1153\"></Object>");

            return strbObj;
        }

        /// <summary>
        /// Returns a new empty builder, so this adapter contributes no extra script for this hook.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 获取客户端axd的名称
        /// </summary>
        /// <returns>String.Empty表示取默认值</returns>
        public override string EpClientAxdName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns "" for any input and never touches the control.
        /// </summary>
        public override string DecryptDataOnServer(string tempEncryptedData)
        {
            return "";
        }

        /// <summary>
        /// 是否需要Root检测
        /// </summary>
        public override bool NeedRootCheck()
        {
            // Constant result; no device or control call is made.
            return false;
        }

        /// <summary>
        /// 获取设备编码
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Repeats ReadCertificateId's marker parsing on a fresh control instance, so it works
            // whether or not CAInit has run. On any failure, including a missing "/clicerl"
            // marker, it logs and returns "".
            object objSCOMOCX = null;
            try
            {
                objSCOMOCX = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6349A8C7-1F25-4B88-B213-241256436490")));

                string strXML = objSCOMOCX.GetType().InvokeMember("pGetAllCertList", System.Reflection.BindingFlags.InvokeMethod, null, objSCOMOCX, new object[] { }).ToString();

                return strXML.Substring(0, strXML.IndexOf("/clicerl"));

            }
            catch (Exception ex)
            {
                ShowLog("获取设备编码失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                return "";
            }
            finally
            {
                // Only clears the local reference; the COM object is not explicitly released.
                objSCOMOCX = null;
            }
        }

        /// <summary>
        /// 认证方式：0：USBkey认证、1：证书认证、2：其它认证（指纹）
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed value with no device access, matching the doc comment's certificate option.
            return 1;
        }

        /// <summary>
        /// 验证用户口令
        /// </summary>
        /// <param name="inPin"></param>
        /// <returns>0：失败；1：成功；2：异常</returns>
        public override int CheckUserPin(string inPin)
        {
            // Creates its own control instance, takes the certificate id the same way as
            // ReadCertificateId, and sends that id with inPin to pUser_ChangeUserPass.
            object objSCOMOCX = null;
            try
            {
                objSCOMOCX = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6349A8C7-1F25-4B88-B213-241256436490")));
                string strXML = objSCOMOCX.GetType().InvokeMember("pGetAllCertList", System.Reflection.BindingFlags.InvokeMethod, null, objSCOMOCX, new object[] { }).ToString();
                string strCerID = strXML.Substring(0, strXML.IndexOf("/clicerl"));

                string strResult = objSCOMOCX.GetType().InvokeMember("pUser_ChangeUserPass", System.Reflection.BindingFlags.InvokeMethod, null, objSCOMOCX, new object[] { strCerID, inPin }).ToString();

                // Success means the reply is exactly the eight-character string "00000000"; any
                // other text, including with whitespace or a different case, returns 0.
                if (strResult == "00000000")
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
                ShowLog("验证用户口令失败:" + ex.Message + Environment.NewLine + "异常栈:" + ex.StackTrace);
                // Covers control creation failure, a missing "/clicerl" marker and a null reply,
                // so the value 2 does not say which step failed.
                return 2;
            }
            finally
            {
                objSCOMOCX = null;
            }

        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may modify it freely. It has exactly
        /// three keys, f11, f12 and f13, whose values come from the string table by numeric key.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "f11", StringTable.StringTable.GetString2(122920) }, { "f12", StringTable.StringTable.GetString2(1499128) }, { "f13", StringTable.StringTable.GetString2(1502276) } };
        }
    }
}
