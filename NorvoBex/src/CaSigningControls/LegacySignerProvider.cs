/*
 * Provides a certificate-signing integration with a browser part and a server part. The browser
 * part is an OBJECT tag with id "activex" plus generated JavaScript that lists certificates by
 * walking the control's cursor and hands signing to Ep_userSignSingle. On the server,
 * DataVerifyOnServer loads a helper assembly from a fixed relative path through getAssmblyType,
 * calls its verifySign by reflection, optionally runs CheckPinCode, and returns a Base64 envelope
 * of an XML document holding the data, the signature and certInfo. Load, lookup and invocation
 * failures surface as AlvorioCAException. The class is marked Obsolete.
 */
using System;
using System.Text;
using System.Web;
using System.Reflection;
using System.Windows.Forms;
using NorvoBex;
using CaProviderBaseLib;

namespace CaSigningControls
{
    /// <summary>
    /// fyd
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacySignerProvider : CaCertificateProvider3
    {
        /// <summary>
        /// Returns the constant 59 on every call.
        /// </summary>
        public override int CAType()
        {
            return 59;
        }

        /// <summary>
        /// The braced GUID is the same CLSID that EpClientObj writes, so the two must change
        /// together.
        /// </summary>
        string[] progID = new string[]
                      {
                        "Zzca.CertOcx.1",
                        "{E7F08BBD-835C-4520-8B22-6148CA459BCE}"
                      };
        public override string[] GetProgID()
        {
            // Returns the field array itself, so changes a caller makes to it persist across
            // calls.
            return progID;
        }

        /// <summary>
        /// Builds the helper path on each call: inside a web request it is mapped from the site
        /// root with Server.MapPath, otherwise it is built from the Windows Forms startup folder.
        /// Any exception from Assembly.LoadFile, such as a missing file, becomes an
        /// AlvorioCAException asking for the newest component, and an absent type name raises a
        /// second AlvorioCAException.
        /// </summary>
        private Type getAssmblyType()
        {
            string loadPath = "";

            if (HttpContext.Current != null)
            {
                loadPath = HttpContext.Current.Server.MapPath("/Support/Downloads/HebeiFYD.dll");
            }
            else
            {
                loadPath = Application.StartupPath + @"\Support\Downloads\HebeiFYD.dll";
            }
            Assembly asmb;
            try
            {
                // LoadFile needs an absolute path, which both branches above produce.
                asmb = Assembly.LoadFile(loadPath);
            }
            catch
            {
                throw new AlvorioCAException(0, "您需要下载最新的证书识别组件~！", null);
            }

            // Assembly.GetType returns null instead of throwing when the name is absent, hence the
            // explicit check.
            Type t = asmb.GetType("OlyActiveXTest.OlyActiveX");
            if (t == null)
            {
                throw new AlvorioCAException(0, "加载证书识别组件失败~", null);
            }
            return t;
        }
        /// <summary>
        /// Verifies a signature with the helper and, on success, wraps the inputs in an XML
        /// envelope. A null or empty pinYZ skips CheckPinCode. Only TargetInvocationException and
        /// COMException are turned into AlvorioCAException; other exceptions pass through
        /// unchanged.
        /// </summary>
        public override string DataVerifyOnServer(string sData, string sSignature, string pinYZ)
        {
            try
            {
                // Round-tripping sData through Base64 throws FormatException when it is not valid
                // Base64, which neither handler catches, so bad input fails before the helper is
                // loaded.
                string dfdfd = Convert.ToBase64String(Convert.FromBase64String(sData));

                // A new helper instance is created for every verification; nothing is kept between
                // calls.
                object COMSceneObj = Activator.CreateInstance(getAssmblyType());

                //验证签名
                MethodInfo miVerifySign = COMSceneObj.GetType().GetMethod("verifySign");
                // The order is signature, data, then a fixed algorithm identifier string, and it
                // must match the parameter order of the helper's verifySign.
                object[] objVerifyData = new object[3] { sSignature, sData, "1.2.156.10197.1.401" };
                // Invoke wraps any exception thrown inside verifySign in
                // TargetInvocationException, which the first handler below unwraps to report the
                // inner message.
                object isTrue = miVerifySign.Invoke(COMSceneObj, objVerifyData);

                // Only a result equal to a boxed int 0 counts as failure; any other returned value
                // is taken as a valid signature.
                if (isTrue.Equals(0))
                {
                    // This plain Exception matches neither handler below, so callers see it as
                    // Exception rather than AlvorioCAException.
                    throw new Exception("签名验证错误！");
                }
                else
                {
                    if (!string.IsNullOrEmpty(pinYZ))
                    {
                        // Runs only after the signature has been accepted, so a bad signature is
                        // reported before any PIN problem.
                        CheckPinCode(pinYZ);
                    }

                    try
                    {
                        // Decoding and re-encoding normalizes the signature, for example by
                        // dropping line breaks that FromBase64String ignores; if it is not valid
                        // Base64, the exception is swallowed and the original text is kept.
                        sSignature = Convert.ToBase64String(Convert.FromBase64String(sSignature));//Base64编码签名
                    }
                    catch { }

                    // Elements are concatenated in the fixed order origin, value, privateInfo;
                    // certInfo is whatever the field holds at this point, since this method never
                    // sets it.
                    StringBuilder sbXML = new StringBuilder();
                    sbXML.Append("<signature>");
                    sbXML.Append("<origin>" + sData + "</origin>");
                    sbXML.Append("<value>" + sSignature + "</value>");
                    sbXML.Append("<privateInfo>" + certInfo + "</privateInfo>");
                    sbXML.Append("</signature>");

                    // The XML is encoded as UTF-8 and then as Base64, so a reader must reverse
                    // both steps.
                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(sbXML.ToString()));
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // The message joins a fixed prefix with the helper's own exception message.
                throw new AlvorioCAException(0, "服务器端验证签名失败：" + ex.InnerException.Message, null);
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                throw new AlvorioCAException(0, "服务器端验证签名失败：" + comEx.Message, null);
            }
        }
        /// <summary>
        /// Returns a new script on each call. The custom variant reads "ddlCert" and "txtPinCode",
        /// clears the list first and adds ChangeCert; the default variant reads "cboCertList" and
        /// "PIN" and makes Ep_doSign reject a selection value of -1.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder epjs = new StringBuilder();
            if (UseCustomLayOut)
            {
                epjs.AppendLine("/*河北范冶达证书*/");
                epjs.AppendLine("function getActivex() {");
                epjs.AppendLine("    //设备信息");
                epjs.AppendLine("    var activex = document.getElementById(\"activex\"); // 对应HTML的OBJECT标记里的ID ");
                epjs.AppendLine("    return activex;");
                epjs.AppendLine("}");      
                epjs.AppendLine("function GetStatus() {");
                // GetStatus always returns 1, so the status check in Ep_doSign never rejects a
                // call here.
                epjs.AppendLine("    return 1;");
                epjs.AppendLine("}");
                epjs.AppendLine("function InitCertList() {");
                epjs.AppendLine("    var ca = document.getElementById(\"ddlCert\");");
                epjs.AppendLine("    ca.options.length = 0; ");
                epjs.AppendLine("    var activex = getActivex();");
                // GetCertList returns a count: -1 means failure, 0 means no certificate, and a
                // positive number starts a cursor over that many certificates.
                epjs.AppendLine("    var iCertCount = activex.ocx.GetCertList();");
                epjs.AppendLine("    if (iCertCount == -1) {");
                epjs.AppendLine("        alert(\"获取证书列表失败：\" + activex.ocx.GetErrMsg());");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    } else if (iCertCount == 0) {");
                epjs.AppendLine("        alert(\"您未插入证书！\");");
                epjs.AppendLine("        return 0;");
                epjs.AppendLine("    } else if (iCertCount > 0) {");
                epjs.AppendLine("        var objText = \"\";");
                // Each pass reads CertName for the cursor's current certificate before GetNextCert
                // advances it; swapping the two would label each option with the next
                // certificate's name. With a count of 3, the options get values 0, 1 and 2 in
                // cursor order.
                epjs.AppendLine("        for (index = 0; index < iCertCount; index++) {");
                epjs.AppendLine("            var name = activex.ocx.CertName;");
                epjs.AppendLine("            var optionVar = document.createElement(\"option\");");
                epjs.AppendLine("            optionVar.setAttribute(\"value\", index);");
                epjs.AppendLine("            optionVar.appendChild(document.createTextNode(name));");
                epjs.AppendLine("            ca.appendChild(optionVar);");
                epjs.AppendLine("            activex.ocx.GetNextCert();");
                epjs.AppendLine("        }");
                // Returns the count reported by GetCertList instead of a fixed code.
                epjs.AppendLine("        return iCertCount;");
                epjs.AppendLine("    }");
                epjs.AppendLine("}");
                epjs.AppendLine("function ChangeCert() {");
                epjs.AppendLine("    var ddlCert = document.getElementById(\"ddlCert\");");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    var iIndex = ddlCert.options[ddlCert.selectedIndex].value;");
                // Passes the selected option's value, the cursor position recorded by
                // InitCertList, to SetCertSel.
                epjs.AppendLine("    activex.ocx.SetCertSel(iIndex);");
                epjs.AppendLine("}");
                epjs.AppendLine("function Ep_doSign(signdata) {");
                epjs.AppendLine("    if (signdata.length == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    ");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    ");
                epjs.AppendLine("    if (GetStatus() == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    } else {");
                epjs.AppendLine("        var $pin = $(\"#txtPinCode\");");
                epjs.AppendLine("        if ($pin.length == 1 && $pin.val() == \"\") {");
                epjs.AppendLine("            alert(\"请输入PIN码\");");
                epjs.AppendLine("            return -1;");
                epjs.AppendLine("        }");
                // Ep_userSignSingle must already be defined on the page; it receives the data and
                // the PIN value, which is undefined when no txtPinCode input exists.
                epjs.AppendLine("        return Ep_userSignSingle(signdata, $pin.val());");
                epjs.AppendLine("    }");
                epjs.AppendLine();
                epjs.AppendLine("}");
            }
            else
            {
                epjs.AppendLine("/*河北范冶达证书*/");
                epjs.AppendLine("function getActivex(){");
                epjs.AppendLine("    //设备信息");
                epjs.AppendLine("    var activex = document.getElementById(\"activex\"); // 对应HTML的OBJECT标记里的ID ");
                epjs.AppendLine("    return activex;");
                epjs.AppendLine("}");
                epjs.AppendLine("function GetStatus() {");
                epjs.AppendLine("    return 1;");
                epjs.AppendLine("}");
                epjs.AppendLine("function InitCertList() {");
                // The default variant does not clear the list first, so repeated calls append more
                // options.
                epjs.AppendLine("    var ca = document.getElementById(\"cboCertList\");");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    var iCertCount = activex.ocx.GetCertList();");
                epjs.AppendLine("    if (iCertCount == -1)");
                epjs.AppendLine("    {");
                // This variant's failure alert leaves out the control's GetErrMsg text.
                epjs.AppendLine("        alert(\"获取证书列表失败\");");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    else if (iCertCount == 0)");
                epjs.AppendLine("    {");
                epjs.AppendLine("        alert(\"您未插入证书！\");");
                epjs.AppendLine("        return 0;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    else if (iCertCount > 0)");
                epjs.AppendLine("    {");
                epjs.AppendLine("        var objText = \"\";");
                epjs.AppendLine("        for (index = 0; index < iCertCount; index++)");
                epjs.AppendLine("        {");
                epjs.AppendLine("            var name = activex.ocx.CertName;");
                epjs.AppendLine("            var optionVar = document.createElement(\"option\");");
                epjs.AppendLine("            optionVar.setAttribute(\"value\", index);");
                epjs.AppendLine("            optionVar.appendChild(document.createTextNode(name));");
                epjs.AppendLine("            ca.appendChild(optionVar);");
                epjs.AppendLine("            activex.ocx.GetNextCert();");
                epjs.AppendLine("        }");
                epjs.AppendLine("        return iCertCount;");
                epjs.AppendLine("    }");
                epjs.AppendLine("}");
                epjs.AppendLine("function Ep_doSign(signdata) {");
                epjs.AppendLine("    var ca = document.getElementById(\"cboCertList\");");
                epjs.AppendLine("    ");
                // A list value of -1 is rejected before the data and status checks.
                epjs.AppendLine("    if (ca.value == -1)");
                epjs.AppendLine("    {");
                epjs.AppendLine("        alert(\"请选择证书\");");
                epjs.AppendLine("        ");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    "); 
                epjs.AppendLine("    if (signdata.length == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    ");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    ");
                epjs.AppendLine("    if (GetStatus() == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    } else {");
                // The default variant reads the PIN from the element with id "PIN".
                epjs.AppendLine("        var $pin = $(\"#PIN\");");
                epjs.AppendLine("        if ($pin.length == 1 && $pin.val() == \"\") {");
                epjs.AppendLine("            alert(\"请输入PIN码\");");
                epjs.AppendLine("            return -1;");
                epjs.AppendLine("        }");
                epjs.AppendLine("        return Ep_userSignSingle(signdata, $pin.val());");
                epjs.AppendLine("    }");
                epjs.AppendLine();
                epjs.AppendLine("}");
            }
            return epjs;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder epobj = new StringBuilder();
            // The id "activex" is the one getActivex looks up, and the CLSID matches the GUID in
            // progID.
            epobj.AppendLine("<OBJECT ID=\"activex\" classid=\"CLSID:E7F08BBD-835C-4520-8B22-6148CA459BCE\">");
            epobj.AppendLine("</OBJECT>");
            return epobj;
        }

        public override string EpClientAxdName()
        {

            // Returns an empty name on every call.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {

            // Returns a fresh empty builder on each call, so no script is added through this path.
            return new StringBuilder();
        }

        public override int CheckUserPin(string pinCode)
        {
            // Returns 2 for any pinCode without examining it; the server-side PIN check happens in
            // DataVerifyOnServer through CheckPinCode instead.
            return 2;
        }
    }
}
