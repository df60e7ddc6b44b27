/*
 * Wraps a COM signing component, created late-bound from a fixed CLSID, behind the
 * NorvoBex.CommonCA contract. Through it callers read certificate attributes, sign and verify
 * PKCS#7 data, and seal or open envelopes without a compile-time reference to the component.
 * CAInit creates the instance kept in comObject, and the methods then drive it by name through
 * Type.InvokeMember. Attribute reads and signing first run IsLoggedIn, or IsEncryptionReady for
 * the encryption certificate, and return "" when that check is false or when a caught exception
 * has been logged through ShowLog. The remaining members return fixed values or build browser-side
 * JavaScript and OBJECT markup for an ActiveX control.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using ThoughtWorks.QRCode.Codec;

namespace CertificateClient2
{
    /// <summary>
    /// The compiler warns with the attached message wherever this class is referenced; being
    /// internal, it can only be used inside this assembly.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class CertComAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Assigned only in the constructor; GetProgID returns this same array instance, so a
        /// caller that writes into it changes what later calls return.
        /// </summary>
        private String[] progIds = null;
        /// <summary>
        /// Null until CAInit succeeds or DataVerifyOnServer creates it, and null again after
        /// CAClose. Most methods dereference it without a check, so calling them before CAInit
        /// raises NullReferenceException: inside a try block it is logged and turned into a failure
        /// value, outside one it reaches the caller.
        /// </summary>
        private object comObject = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Casts the CAPlatform.UFLib enum member to int; the number returned is whatever that
            // enum assigns.
            return (int)CAPlatform.UFLib;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int sProvType)
        {
            try
            {
                // GetTypeFromCLSID yields a COM wrapper type for the registered class, and
                // Activator.CreateInstance then creates the object; if the class cannot be
                // created, the exception is caught below and CAInit returns 0 with comObject
                // unchanged.
                Type objtype = Type.GetTypeFromCLSID(new Guid("B0D77A63-628B-4136-A829-FDEA62664516"));
                this.comObject = Activator.CreateInstance(objtype);
                // 1 reports success and 0 failure, the same int convention CertInit follows.
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("实例化失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference; the runtime wrapper releases the COM object when it is
            // collected, and a later CAInit creates a fresh instance.
            comObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int ktype, string keyLable, string pwd)
        {
            try
            {
                // No argument is looked at and comObject is not touched, so this reports success
                // even before CAInit has run.
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("证书初始化失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean IsLoggedIn()
        {
            // Selects certificate 1, then asks GetCertAttribute (six-argument form, first argument
            // "0") for a value that is read as a boolean. The answer is inverted: a component
            // result of 0 or false gives true, and a nonzero or true result gives false. If the
            // result is a string such as "0", Convert.ToBoolean throws FormatException; that
            // exception is not caught here and lands in the caller's catch.
            Type objtype = comObject.GetType();
            objtype.InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
            objtype = comObject.GetType();
            Object retObj = objtype.InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", "", "", "", "0", "" });

            // Example: GetCertAttribute returns 0 → Convert.ToBoolean gives false → this returns
            // true, and attribute reads go ahead; a return of 1 blocks them and they yield "".
            if (Convert.ToBoolean(retObj))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean IsEncryptionReady()
        {
            // Same select-then-query sequence as IsLoggedIn, but the first GetCertAttribute
            // argument is "1" instead of "0". GetCertEncrypt and the fallback branch of
            // GetEncryptSK gate on it.
            Type objtype = comObject.GetType();
            objtype.InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
            objtype = comObject.GetType();
            Object retObj = objtype.InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "1", "", "", "", "0", "" });

            if (Convert.ToBoolean(retObj))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                if (IsLoggedIn())
                {
                    // Uses the three-argument GetCertAttribute form with index "0" and selector 2.
                    // If the component returns null, ToString throws; the catch logs it and the
                    // method returns "".
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 2, "" });
                    return retObj.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取 SN 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()
        {
            try
            {

                if (IsLoggedIn())
                {
                    // Same pattern as GetCertSN, with selector 9.
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 9, "" });
                    return retObj.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取 单位 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {

                if (IsLoggedIn())
                {
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 6, "" });
                    // Cuts the last character from the component's text; for example a 9-character
                    // result gives its first 8. An empty result makes Length - 1 equal -1, so
                    // Substring throws ArgumentOutOfRangeException, which is logged and turned
                    // into "".
                    return retObj.ToString().Substring(0, retObj.ToString().Length - 1);
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取过期日期 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string sType)
        {
            try
            {

                if (IsLoggedIn())
                {
                    // Selector 1 with index "0"; the result text is returned unchanged.
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 1, "" });
                    return retObj.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取 DN 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            try
            {

                if (IsLoggedIn())
                {
                    // Selector 8 with index "0"; GetCertEncrypt asks for the same selector with
                    // index "1".
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 8, "" });
                    return retObj.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取 context 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignData(string sInfo, Int16 flag)
        {
            try
            {
                if (IsLoggedIn())
                {
                    // The value read with selector 0 is passed unchanged as the first argument of
                    // SignMessagePkcs7, with the caller's text as the second. Whatever the
                    // component returns is converted to a string and handed back.
                    Object sign = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 0, "" });
                    Object retObj = comObject.GetType().InvokeMember("SignMessagePkcs7", BindingFlags.InvokeMethod, null, comObject, new object[] { sign, sInfo });
                    return retObj.ToString();

                }
                return "";
            }
            catch (Exception ex)
            {
                // The failure log includes the text that was being signed, along with the
                // exception details.
                this.ShowLog("签名时出错：" + ex.Message + Environment.NewLine + ex.StackTrace + "\r\n" + sInfo);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(string sp7bs, string sSrcData, string sCertBase64Code, Int16 iAlgID, string iEncodeType, Int16 iCharset, Int16 flag)
        {
            try
            {

                Type objtype = comObject.GetType();
                // Only the Base64 certificate and the PKCS#7 signature go to the component. A
                // component result of "0" maps to "-1" and any other result maps to "0". A null
                // result or an invocation error also ends in "-1" via the catch.
                Object retObj = objtype.InvokeMember("VerifySignedDataPkcs7", BindingFlags.InvokeMethod, null, comObject, new object[] { sCertBase64Code, sp7bs });

                if (retObj.ToString() == "0")
                {
                    return "-1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("验证时出错：" + ex.Message + Environment.NewLine + ex.StackTrace + "\r\n" + sp7bs + "\r\n" + sSrcData + "\r\n" + sCertBase64Code);
                return "-1";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(string sp7bs, string sSrcData, string sCertBase64Code)
        {
            // Creates the component on demand, so verification works without a prior CAInit. There
            // is no try/catch in this method, so a creation or invocation failure propagates to
            // the caller instead of being logged.
            if (comObject == null)
            {
                Type objtype = Type.GetTypeFromCLSID(new Guid("B0D77A63-628B-4136-A829-FDEA62664516"));
                this.comObject = Activator.CreateInstance(objtype);
            }

            Type objtype2 = comObject.GetType();
            Object retObj = objtype2.InvokeMember("VerifySignedDataPkcs7", BindingFlags.InvokeMethod, null, comObject, new object[] { sCertBase64Code, sp7bs });

            // A component result of "0" maps to "0" and any other result to "-1"; a null result
            // throws NullReferenceException to the caller.
            if (retObj.ToString() == "0")
            {
                return "0";
            }
            else
            {
                return "-1";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                if (IsEncryptionReady())
                {
                    // Index "1" with selector 8, read only after IsEncryptionReady returned true.
                    Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "1", 8, "" });
                    return retObj.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog("获取加密证书 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String mixFilePath, String certFilePath)
        {
            // File.Exists returns false for a null, empty or missing path, which sends the call to
            // the else branch. ReadAllText runs outside the try, so a read error in this branch
            // reaches the caller.
            if (File.Exists(certFilePath))
            {
                ShowLog("不存在证书文件，用UKeyProv 中的证书加密");
                // Strips the PEM BEGIN/END markers and then every CR and LF, leaving the Base64
                // body as one line. For example "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAQAB\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAQAB".
                string cert = File.ReadAllText(certFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");

                try
                {

                    // The certificate text goes in as the sixth SelectCert argument. DoEnvelope
                    // then gets an empty first argument, whereas the other branch passes it an
                    // attribute value. DoEnvelope's result text is what this method returns.
                    comObject.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, comObject, new Object[] { "1", "", "", "", "", cert });
                    Object retObj2 = comObject.GetType().InvokeMember("DoEnvelope", BindingFlags.InvokeMethod, null, comObject, new object[] { "", mixFilePath });
                    return retObj2.ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog("获取加密私钥 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            else
            {

                // Fallback for when the certificate file is absent: the envelope is made with a
                // value read from the component rather than from a file.
                ShowLog("不存在加密证书，用UFLib 中的证书加密");
                try
                {
                    if (IsEncryptionReady())
                    {
                        // Checks readiness with index "1" but reads selector 0 with index "0",
                        // then passes that value as DoEnvelope's first argument together with the
                        // file path.
                        Object retObj = comObject.GetType().InvokeMember("GetCertAttribute", BindingFlags.InvokeMethod, null, comObject, new object[] { "0", 0, "" });
                        Object retObj2 = comObject.GetType().InvokeMember("DoEnvelope", BindingFlags.InvokeMethod, null, comObject, new object[] { retObj, mixFilePath });
                        return retObj2.ToString();
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    this.ShowLog("获取加密私钥 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String mixFilePath)
        {
            // GetEnvelopeInfo runs outside the try, so a null comObject or an invocation error
            // propagates to the caller.
            Type objtype = comObject.GetType();
            Object retObj = objtype.InvokeMember("GetEnvelopeInfo", BindingFlags.InvokeMethod, null, comObject, new object[] { mixFilePath });
            try
            {
                // A nonzero status returns "" without reading the result. Convert.ToInt32 turns a
                // null result into 0, so a null status continues to GetOpenEnvelopeResult.
                if (System.Convert.ToInt32(retObj) != 0)
                {
                    return "";
                }

                // Called with no arguments; it returns the output of the GetEnvelopeInfo call made
                // just above, so the two calls must stay in this order.
                Object sPkResult = comObject.GetType().InvokeMember("GetOpenEnvelopeResult", BindingFlags.InvokeMethod, null, comObject, new object[] { });

                return sPkResult.ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("获取解密私钥 失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        #region ====前端动态准备文件==================================================
        /// <summary>
        /// Builds page script defining a global obj and two functions, EnveDecSealData and
        /// EnveSignData. obj starts as "", so the first method call on it throws. The inner catch
        /// rethrows while obj is still "", and the outer catch then injects a hidden DIV holding
        /// the OBJECT element, binds obj to it and calls the control again. Once obj is bound,
        /// later inner failures return an error text instead. The script relies on the page
        /// providing InitSignUI, login.userindex and the elements it looks up by id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {

            StringBuilder script = new StringBuilder();
            // The custom-layout branch reads the 'signfilepath' input and passes its value as an
            // extra picture argument. The other branch writes the picture to a fixed path and adds
            // a codebase download to the OBJECT tag its decrypt function injects.
            if (this.UseCustomLayOut)
            {

                script.AppendLine("var obj = \"\";");
                script.AppendLine("function EnveDecSealData(encSealData){");
                script.AppendLine("try{	");
                script.AppendLine("    var retval = \"\";");
                script.AppendLine("    var errCode = 0;");
                script.AppendLine("    try");
                script.AppendLine("    {");
                script.AppendLine("        //图片印章");
                script.AppendLine("        retVal = obj.openEnvelope(encSealData, \"\", InitSignUI());");
                script.AppendLine("     }");
                script.AppendLine("   catch (e) {");
                script.AppendLine("       if (obj === \"\") throw e;");
                script.AppendLine("       retVal=\"error：参数缺失\";");
                script.AppendLine("   }");
                script.AppendLine("   return retVal;	");
                script.AppendLine("}catch(e)");
                script.AppendLine("{");
                script.AppendLine("	var oEx=document.createElement(\"DIV\");");
                script.AppendLine("	oEx.style.display= 'none';");
                script.AppendLine("	oEx.innerHTML =\"<OBJECT id=axapi27f198 classid=CLSID:7858f8f3-8b93-470c-809f-4b0332c3cda7 VIEWASTEXT></OBJECT>\";");
                script.AppendLine("	document.body.appendChild(oEx);");
                script.AppendLine("	obj=document.getElementById(\"axapi27f198\");");
                // The retry repeats the same openEnvelope call, now on the injected control.
                script.AppendLine("	retval=obj.openEnvelope(encSealData,\"\",InitSignUI());");
                script.AppendLine("	var world=retval;");
                script.AppendLine("	return retval;");
                script.AppendLine("}");
                script.AppendLine("}");
                script.AppendLine("function EnveSignData(signMsg) {");
                script.AppendLine("try{");
                script.AppendLine("    var retval=\"\";");
                script.AppendLine("    var errCode = 0;");
                script.AppendLine("    try");
                script.AppendLine("    {");
                script.AppendLine("        //图片印章	");

                // The element position returned here sets the picture size computed on the next
                // lines.
                script.AppendLine("    var ref1=obj.envelopeDataPos(\"\", signMsg,0,\"测试用户\", true,1);");
                script.AppendLine("    var width = ref1.posX + ref1.posW+50;");
                script.AppendLine("	var height = 100;");
                script.AppendLine("	if (ref1.posH > 100)");
                script.AppendLine("				{");
                // Example: posH 80 keeps height 100; posH 150 gives Math.ceil(98 / 150) = 1, so
                // height is 150. Whenever posH is above 100 the factor is 1, so height equals
                // posH.
                script.AppendLine("					height = ref1.posH * Math.ceil(98 / ref1.posH);");
                script.AppendLine("				}");
                // Name is "img" + user index + epoch milliseconds + ".png"; for example index 7 at
                // time 123 gives "img7123.png".
                script.AppendLine("              var enveImgFileName =	\"img\" + login.userindex+ new Date().getTime()+\".png\";");
                script.AppendLine("");
                script.AppendLine("              let selectCert = document.getElementById('epCaOptionboxBL');");
                script.AppendLine("");
                script.AppendLine("              let count1 = selectCert.length;");
                script.AppendLine("              for(let i1=0;i1 <count1;i1++ ){}");

                script.AppendLine("	retVal=obj.envelopeDataPosAndMakePicture(\"\", signMsg, 0, \"测试用户\", true, width, height,enveImgFileName, 1, document.getElementById('signfilepath').value);");
                script.AppendLine("                  ");

                script.AppendLine("    }");
                script.AppendLine("    catch (e) {");
                script.AppendLine("        if (obj === \"\") throw e;");
                script.AppendLine("        retVal=\"error：参数缺失\";");
                script.AppendLine("    }");
                script.AppendLine("	return retVal;");
                script.AppendLine("}catch(e)");
                script.AppendLine("{");
                script.AppendLine("	var oEx=document.createElement(\"DIV\");");
                script.AppendLine("	oEx.style.display= 'none';");
                script.AppendLine(" oEx.innerHTML =\"<OBJECT id=axapi27f198 classid=CLSID:7858f8f3-8b93-470c-809f-4b0332c3cda7 VIEWASTEXT></OBJECT>\";");
                script.AppendLine("	document.body.appendChild(oEx);");
                script.AppendLine("	obj=document.getElementById(\"axapi27f198\");");
                // The fallback calls signMessagePkcs7 on the injected control, not the picture
                // call made in the try block.
                script.AppendLine("	retval=obj.signMessagePkcs7(signMsg,InitSignUI());");
                script.AppendLine("	return retval;");
                script.AppendLine("}");

                script.AppendLine("}");
                script.AppendLine("");
            }
            else
            {
                script.AppendLine("var obj = \"\";");
                script.AppendLine("function EnveDecSealData(encSealData){");
                script.AppendLine("try{	");
                script.AppendLine("    var retval = \"\";");
                script.AppendLine("    var errCode = 0;");
                script.AppendLine("    try");
                script.AppendLine("    {");
                script.AppendLine("        //图片印章");
                script.AppendLine("        retVal = obj.openEnvelope(encSealData, \"\", InitSignUI());");
                script.AppendLine("     }");
                script.AppendLine("   catch (e) {");
                script.AppendLine("       if (obj === \"\") throw e;");
                script.AppendLine("       retVal=\"error：参数缺失\";");
                script.AppendLine("   }");
                script.AppendLine("   return retVal;	");
                script.AppendLine("}catch(e)");
                script.AppendLine("{");
                script.AppendLine("	var oEx=document.createElement(\"DIV\");");
                script.AppendLine("	oEx.style.display= 'none';");
                // The codebase attribute lets the browser fetch the control from the relative ca/
                // path when it is not installed; the OBJECT tag injected by the signing function
                // below has no codebase.
                script.AppendLine("	oEx.innerHTML =\"<OBJECT id=axapi27f198 classid=CLSID:7858f8f3-8b93-470c-809f-4b0332c3cda7 codebase=ca/ViewCert.cab#version=8.0.0.6307></OBJECT>\";");
                script.AppendLine("	document.body.appendChild(oEx);");
                script.AppendLine("	obj=document.getElementById(\"axapi27f198\");");
                script.AppendLine("	retval=obj.openEnvelope(encSealData,\"\",InitSignUI());");
                script.AppendLine("	var world=retval;");
                script.AppendLine("	return retval;");
                script.AppendLine("}");
                script.AppendLine("}");
                script.AppendLine("function EnveSignData(signMsg) {");
                script.AppendLine("try{");
                script.AppendLine("    var retval=\"\";");
                script.AppendLine("    var errCode = 0;");
                script.AppendLine("    try");
                script.AppendLine("    {");
                script.AppendLine("        //图片印章	");

                script.AppendLine("    var ref1=obj.envelopeDataPos(\"\", signMsg,0,\"测试用户\", true,1);");
                script.AppendLine("    var width = ref1.posX + ref1.posW+50;");
                script.AppendLine("	var height = 100;");
                script.AppendLine("	if (ref1.posH > 100)");
                script.AppendLine("				{");
                script.AppendLine("					height = ref1.posH * Math.ceil(98 / ref1.posH);");
                script.AppendLine("				}");
                script.AppendLine("              var enveImgFileName =	\"img\" + login.userindex+ new Date().getTime()+\".png\";");

                // The picture goes to a fixed local file path instead of the page's 'signfilepath'
                // value.
                script.AppendLine("	retVal=obj.envelopeDataPosAndMakePicture(\"\", signMsg, 0, \"测试用户\", true, width, height,\"c:\\img111.png\", 1);");
                script.AppendLine("                  ");

                script.AppendLine("    }");
                script.AppendLine("    catch (e) {");
                script.AppendLine("        if (obj === \"\") throw e;");
                script.AppendLine("        retVal=\"error：参数缺失\";");
                script.AppendLine("    }");
                script.AppendLine("	return retVal;");
                script.AppendLine("}catch(e)");
                script.AppendLine("{");
                script.AppendLine("	var oEx=document.createElement(\"DIV\");");
                script.AppendLine("	oEx.style.display= 'none';");
                script.AppendLine(" oEx.innerHTML =\"<OBJECT id=axapi27f198 classid=CLSID:7858f8f3-8b93-470c-809f-4b0332c3cda7 VIEWASTEXT></OBJECT>\";");
                script.AppendLine("	document.body.appendChild(oEx);");
                script.AppendLine("	obj=document.getElementById(\"axapi27f198\");");
                script.AppendLine("	retval=obj.signMessagePkcs7(signMsg,InitSignUI());");
                script.AppendLine("	return retval;");
                script.AppendLine("}");

                script.AppendLine("}");
                script.AppendLine("");
            }

            return script;
        }

        /// <summary>
        /// 准备前端
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Uses the same id and classid as the element EpClientJS injects. getElementById
            // returns the first element with that id in document order, so when this markup is
            // already on the page the script's fallback binds to this element. The codebase path
            // is relative, two directory levels up.
            var script = new StringBuilder();
            script.AppendLine("	<OBJECT id=axapi27f198 classid=CLSID:7858f8f3-8b93-470c-809f-4b0332c3cda7 ");
            script.AppendLine("codebase=\"../../ca/EpClient.CAB#version=8.0.0.8004\" VIEWASTEXT></OBJECT>");
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String EpClientAxdName()
        {
            // An empty name; there is no separate control name for this adapter.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType()
        {
            // The same text as the CAPlatform member that CAType reports.
            return "UFLib";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {

            // Returns an empty builder, so anything this adds to a page is empty.
            StringBuilder script = new StringBuilder();

            return script;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(String PIN)
        {
            // The result does not depend on PIN; every call returns the
            // EPSecType.UKEY_USERPIN_NEED_CHANGE value.
            return (int)EPSecType.UKEY_USERPIN_NEED_CHANGE;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // A fixed value of 1, returned with no lookup.
            return 1;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertComAdapter()
        {
            // Only the ProgID list is set here; comObject stays null until CAInit or
            // DataVerifyOnServer creates it.
            this.progIds = new String[] { "bj_test_CASignatrue_Obj_CSP.UKeySignature", "bj_test_fj_fzsj.fj_fzsj_obj" };
        }

    }
}
