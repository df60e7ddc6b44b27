/*
 * Supplies the browser-side pieces for one certificate-signing integration: a type code, the
 * ActiveX identifiers, an OBJECT tag and a generated JavaScript block, plus fixed answers for the
 * PIN check and the key type. EpClientObj emits the OBJECT with id "activex", and every generated
 * script function reaches the control through getActivex(), which looks up that same id, so both
 * outputs have to be placed on the same page. EpClientJS picks one of two script variants from
 * UseCustomLayOut. The variants differ in the element ids they read and in how Ep_doSign validates
 * the selection. The class is marked Obsolete.
 */
using System;
using System.Text;
using App.ScriptBase2;

namespace CaSealControls
{
    /// <summary>
    /// spy
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacySealProvider : CertificateAuthorityClient6
    {
        /// <summary>
        /// Returns the constant 53 on every call, with no lookup or state involved.
        /// </summary>
        public override int CAType()
        {

            return 53;
        }

        /// <summary>
        /// Holds a ProgID string and a braced GUID; the GUID is the same value EpClientObj writes
        /// as the CLSID, so the two must be changed together.
        /// </summary>
        string[] progID = new string[]
                      {
                        "ServesCOMGUO.ServesOCX.1",
                        "{D06E8B70-CE49-4FC9-AE8F-C10F37D5F94D}"
                      };
        public override string[] GetProgID()
        {

            // Returns the field array itself, not a copy, so a caller that writes into it changes
            // what later calls return.
            return progID;
        }

        /// <summary>
        /// Builds a new script on each call. Both branches define getActivex, IsControlError,
        /// GetStatus, InitCertList and Ep_doSign, and only the custom branch adds ChangeCert. The
        /// custom branch targets the select "ddlCert" and the PIN input "txtPinCode"; the default
        /// branch targets "cboCertList" and "PIN".
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder epjs = new StringBuilder();
            if (UseCustomLayOut)
            {
                epjs.AppendLine("/*河北商代证书*/");
                epjs.AppendLine("function getActivex() {");
                epjs.AppendLine("    //设备信息");
                epjs.AppendLine("    var activex = document.getElementById(\"activex\"); // 对应HTML的OBJECT标记里的ID ");
                epjs.AppendLine("    return activex;");
                epjs.AppendLine("}");
                epjs.AppendLine("function IsControlError(a) {");
                // Any nonzero Error on the control counts as failure, so GetStatus is true only
                // when the control's last call left Error at 0.
                epjs.AppendLine("    return a.ocx.Error != 0;");
                epjs.AppendLine("}");
                epjs.AppendLine("function GetStatus() {");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    return !IsControlError(activex);");
                epjs.AppendLine("}");
                epjs.AppendLine("function InitCertList() {");
                epjs.AppendLine("    var ca = document.getElementById(\"ddlCert\");");
                // Emptying the list first means a second InitCertList call rebuilds it instead of
                // appending duplicates.
                epjs.AppendLine("    ca.options.length = 0; ");
                epjs.AppendLine("    var activex = getActivex();");
                // The first GetSelectSignID call is a probe: a control error aborts with -1, a
                // non-numeric result reports that no certificate is inserted and returns 0, and
                // only a non-null result goes on to the scan.
                epjs.AppendLine("    var obj = activex.ocx.GetSelectSignID();");
                epjs.AppendLine("    if (activex.ocx.Error != 0) {");
                epjs.AppendLine("        alert(\"调用控件GetSelectSignID失败，失败原因：\" + activex.ocx.ErrInfo);");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    if (IsNaN(obj)) {");
                epjs.AppendLine("        alert(\"证书未插入！\");");
                epjs.AppendLine("        return 0;");
                epjs.AppendLine("    } else if (obj != null) {");
                epjs.AppendLine("        var objText = \"\";");
                // Scans at most 100 slots, setting TempSignID before each GetSelectSignID; Error
                // 30 ends the scan quietly, while any other nonzero Error alerts and returns -1.
                // For example, with certificates in slots 0 and 1 and Error 30 at slot 2, two
                // slots are examined.
                epjs.AppendLine("        for (var iCertCount = 0; iCertCount < 100; iCertCount++) {");
                epjs.AppendLine("            activex.ocx.TempSignID = iCertCount;");
                epjs.AppendLine("            var obj = activex.ocx.GetSelectSignID();");
                epjs.AppendLine("            if (activex.ocx.Error != 0) {");
                epjs.AppendLine("                if (activex.ocx.Error == 30) {");
                epjs.AppendLine("                    break;");
                epjs.AppendLine("                } else {");
                epjs.AppendLine("                    alert(\"调用控件GetSelectSignID失败，失败原因：\" + activex.ocx.ErrInfo);");
                epjs.AppendLine("                    return -1;");
                epjs.AppendLine("                }");
                epjs.AppendLine("            }");
                // IsCertUnitCA and isMySign must already be defined on the page; a null from
                // IsCertUnitCA stops the scan, false skips the slot, and a slot is listed only
                // when both checks pass.
                epjs.AppendLine("            var result = IsCertUnitCA(iCertCount);");
                epjs.AppendLine("            if (result == null) {");
                epjs.AppendLine("                break;");
                epjs.AppendLine("            }");
                epjs.AppendLine("            if (result == false) {");
                epjs.AppendLine("                continue;");
                epjs.AppendLine("            }");
                epjs.AppendLine("            if (isMySign(iCertCount) == false) {");
                epjs.AppendLine("                continue;");
                epjs.AppendLine("            }");
                epjs.AppendLine("            var obj = activex.ocx.GetSelectSignCertInfoDN(\"2.5.4.10\", \"0\");");
                epjs.AppendLine("            var optionVar = document.createElement(\"option\");");
                epjs.AppendLine("            optionVar.setAttribute(\"value\", iCertCount);");
                epjs.AppendLine("            optionVar.appendChild(document.createTextNode(obj));");
                epjs.AppendLine("            ca.appendChild(optionVar);");
                epjs.AppendLine("        }");
                // Returns 1 once the scan ends, even when no option was added.
                epjs.AppendLine("        return 1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("}");
                epjs.AppendLine("function ChangeCert() {");
                epjs.AppendLine("    var ddlCert = document.getElementById(\"ddlCert\");");
                epjs.AppendLine("    var activex = getActivex();");
                // The selected option's value is a slot index from InitCertList; SetSignID is
                // called only after TempSignID holds it, and must be defined on the page.
                epjs.AppendLine("    var iIndex = ddlCert.options[ddlCert.selectedIndex].value;");
                epjs.AppendLine("    activex.ocx.TempSignID = iIndex;");
                epjs.AppendLine("    SetSignID();");
                epjs.AppendLine("}");
                epjs.AppendLine("function Ep_doSign(signdata) {");
                // Ep_doSign returns -1 for empty data or a failed status check, otherwise whatever
                // Ep_userSignSingle returns.
                epjs.AppendLine("    if (signdata.length == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    ");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    ");
                // GetStatus returns a boolean and false == 0 holds in JavaScript, so this branch
                // is taken when the control reports an error.
                epjs.AppendLine("    if (GetStatus() == 0) {");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    } else {");
                epjs.AppendLine("        var $pin = $(\"#txtPinCode\");");
                // A PIN is demanded only when exactly one matching input exists; if the page has
                // no such input, $pin.val() is undefined and is passed on as it is.
                epjs.AppendLine("        if ($pin.length == 1 && $pin.val() == \"\") {");
                epjs.AppendLine("            alert(\"请输入PIN码\");");
                epjs.AppendLine("            return -1;");
                epjs.AppendLine("        }");
                epjs.AppendLine("        return Ep_userSignSingle(signdata, $pin.val());");
                epjs.AppendLine("    }");
                epjs.AppendLine();
                epjs.AppendLine("}");
            }
            else
            {
                epjs.AppendLine("/*河北商代证书*/");
                epjs.AppendLine("function getActivex(){");
                epjs.AppendLine("    //设备信息");
                epjs.AppendLine("    var activex = document.getElementById(\"activex\"); // 对应HTML的OBJECT标记里的ID ");
                epjs.AppendLine("    return activex;");
                epjs.AppendLine("}");
                epjs.AppendLine("function IsControlError(a) {");
                epjs.AppendLine("    return a.ocx.Error != 0;");
                epjs.AppendLine("}");
                epjs.AppendLine("function GetStatus() {");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    return !IsControlError(activex);");
                epjs.AppendLine("}");
                epjs.AppendLine("function InitCertList() {");
                // Unlike the custom branch, the list is not emptied first, so each call appends
                // options after any already present.
                epjs.AppendLine("    var ca = document.getElementById(\"cboCertList\");");
                epjs.AppendLine("    var activex = getActivex();");
                epjs.AppendLine("    var obj = activex.ocx.GetSelectSignID();");
                epjs.AppendLine("    if (activex.ocx.Error!=0) {");
                epjs.AppendLine("        alert(\"调用控件GetSelectSignID失败，失败原因：\"+activex.ocx.ErrInfo);");
                epjs.AppendLine("        return -1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    if(IsNaN(obj))");
                epjs.AppendLine("    {");
                epjs.AppendLine("        alert(\"证书未插入！\");");
                epjs.AppendLine("        return 0;");
                epjs.AppendLine("    }");
                epjs.AppendLine("    else if (obj != null)");
                epjs.AppendLine("    {");
                epjs.AppendLine("        var objText = \"\";");
                epjs.AppendLine("        for (var iCertCount = 0; iCertCount < 100; iCertCount++)");
                epjs.AppendLine("        {");
                epjs.AppendLine("            activex.ocx.TempSignID = iCertCount;");
                epjs.AppendLine("            var obj = activex.ocx.GetSelectSignID();");
                // Same stop rule as the custom branch: Error 30 ends the scan, any other nonzero
                // Error alerts and returns -1.
                epjs.AppendLine("            if (activex.ocx.Error == 30) { break; }");
                epjs.AppendLine("            else if (activex.ocx.Error != 0) { alert(\"调用控件GetSelectSignID失败，失败原因：\" + activex.ocx.ErrInfo); return -1; }");
                epjs.AppendLine("            var result = IsCertUnitCA(iCertCount);");
                epjs.AppendLine("            if (result == null) { break; } else if (result == false) { continue; }");
                epjs.AppendLine("            if(isMySign(iCertCount) == false) { continue; }");
                epjs.AppendLine("            var obj = activex.ocx.GetSelectSignCertInfoDN(\"2.5.4.10\", \"0\");");
                epjs.AppendLine("            var optionVar = document.createElement(\"option\");");
                epjs.AppendLine("            optionVar.setAttribute(\"value\", iCertCount);");
                epjs.AppendLine("            optionVar.appendChild(document.createTextNode(obj));");
                epjs.AppendLine("            ca.appendChild(optionVar);");
                epjs.AppendLine("        }");
                epjs.AppendLine("        return 1;");
                epjs.AppendLine("    }");
                epjs.AppendLine("}");
                epjs.AppendLine("function Ep_doSign(signdata) {");
                epjs.AppendLine("    var ca = document.getElementById(\"cboCertList\");");
                epjs.AppendLine("    ");
                // A list value of -1 is rejected before the data and status checks; the custom
                // branch has no such check.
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
                // The default layout reads the PIN from the element with id "PIN" instead of
                // "txtPinCode".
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
            // The id "activex" is what getActivex in the generated script looks up, and the CLSID
            // matches the GUID in progID.
            epobj.AppendLine("<OBJECT ID=\"activex\" classid=\"CLSID:D06E8B70-CE49-4FC9-AE8F-C10F37D5F94D\">");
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

            // Returns a fresh empty builder, so this provider adds no script through this path.
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {

            // The key type reported here is always "RSA".
            return "RSA";
        }

        /// <summary>
        /// Returns 2 for any pinCode, null included, without looking at it.
        /// </summary>
        public override int CheckUserPin(string pinCode)
        {
            return 2;
        }
    }
}
