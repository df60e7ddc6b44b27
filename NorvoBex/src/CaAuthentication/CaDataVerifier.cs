/*
 * Verifies CA signatures on the server and supplies the browser-side script for a signature
 * library, plugged into the TALBEZAImp base through overrides. Server verification first locates
 * the signature library DLL beside the web application, or beside the desktop executable outside a
 * request, and loads it by reflection. It then initialises the library from the CAComInfo app
 * setting and passes the signature value to its verify method, mapping the outcome to the codes
 * "0" or "2". The client overrides emit script that drives an ActiveX object of the same library
 * for reader detection, certificate reading, signing and verification. The remaining overrides
 * return fixed values.
 */
namespace CaAuthentication {
    using System;
    using System.Text;
    using System.Management;
    using System.Security.Cryptography;
    using System.Web.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Xml.Serialization;
    using System.Reflection;
    using ThoughtWorks.QRCode.Codec;
    using NorvoBex;

    /// <summary>
    /// The Obsolete attribute makes the compiler warn wherever this class is referenced, but the
    /// class still compiles and runs normally.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    //------------------------------------------------------------------------------
    class CaDataVerifier : NorvoBex.TALBEZA.TALBEZAImp {

        /// <summary>
        /// Filled once by the constructor and handed out by GetProgID as the same array instance,
        /// so a caller that edits an element changes what later calls see.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaDataVerifier() {
            progIds = new string[] { "PROG_ID_1", "PROG_ID_2" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType() {
            // Fixed provider type code that the base uses to tell this provider apart; the value
            // has no meaning inside this class.
            return 33;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            return progIds;
        }

        /// <summary>
        /// Builds the library path from a folder plus the DLL file name, loads the assembly and
        /// returns the reflected type, turning either failure into an AlvorioCAException with code
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Type GetSignatureLibType()  //获取签名库方法调用接口
        {
            string realpath = "";
            // HttpContext.Current is non-null only while a web request is running; MapPath
            // resolves the name against the request path, and GetDirectoryName keeps just the
            // folder, so the named DLL is used only to find that folder.
            if (HttpContext.Current != null)
            {
                realpath =
                    System.IO.Path.GetDirectoryName(HttpContext.Current.Server.MapPath("BouncyCastle.Crypto.dll"));
            }
            else {
                // Outside a web request, the folder of the running Windows Forms executable is
                // used instead.
                realpath = System.Windows.Forms.Application.StartupPath;
            }

            Assembly assembly;
            try {
                // LoadFile needs an absolute path, which the backslash concatenation forms; the
                // original exception is dropped and only the fixed message is kept.
                assembly = Assembly.LoadFile(realpath +
                    @"\ChenSignatureLib.dll");
            }
            catch (Exception) {
                throw new AlvorioCAException(0, "加载ChenSignatureLib.dll失败", null);
            }
            // GetType returns null rather than throwing when the type name is absent, hence the
            // explicit check.
            Type signatureLibType = assembly.GetType("ChenSignatureLib.ChenSignature");
            if (null == signatureLibType) {
                throw new AlvorioCAException(0, "反射ChenSignatureLib方法失败。",
                        null);
            }
            return signatureLibType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sUserCert, string srcData, string szSignValue) {
            try {
                Type signatureLibType = GetSignatureLibType();
                // A fresh library instance is created for every verification, so initialisation
                // below also runs on every call; this needs a public parameterless constructor.
                object signatureLib = Activator.CreateInstance(signatureLibType);

                MethodInfo methodInfo = null;

                // GetMethod matches by name only; if the library overloads the name it throws
                // AmbiguousMatchException, which the outer catch turns into "2".
                methodInfo = signatureLibType.GetMethod("CALib_Init");
                if (null == methodInfo) {
                    throw new AlvorioCAException(0, "反射ChenSignatureLib方法失败。",
                            null);
                }

                object[] pars = new object[4];
                // The setting must hold at least two colon-separated parts: for "a:8000", pars[0]
                // is "a" and pars[1] is 8000. A missing setting, a single part or a non-numeric
                // second part throws, and the catch below returns "2".
                string[] caConfig = System.Configuration.ConfigurationManager
                    .AppSettings["CAComInfo"].Split(':');
                pars[0] = caConfig[0];
                pars[1] = Convert.ToInt32(caConfig[1]);
                // The third and fourth arguments are fixed values passed through unchanged.
                pars[2] = "32323258";
                pars[3] = 30;
                // The container is added only when initialisation returns 0; any other return
                // skips straight to verification without raising an error.
                if (Convert.ToInt32(methodInfo.Invoke(signatureLib, pars)) == 0) {
                    methodInfo = signatureLibType.GetMethod("CALib_AddContainer");
                    if (null == methodInfo) {
                        throw new AlvorioCAException(0, "反射ChenSignatureLib方法失败。",
                                null);
                    }
                    object[] pars2 = new object[1];
                    pars2[0] = "18";
                    // The return value of adding the container is not checked.
                    methodInfo.Invoke(signatureLib, pars2);
                }

                methodInfo = signatureLibType.GetMethod("CALib_P10VerifyP7");

                object[] par = new object[1] { szSignValue, };
                if (null == methodInfo) {
                    throw new AlvorioCAException(0, "反射ChenSignatureLib方法失败。",
                            null);
                }
                object result = methodInfo.Invoke(signatureLib, par);

                // Only a non-null result that converts to 0 counts as valid: a return of -1 or
                // null yields "2".
                if (result != null && Convert.ToInt32(result) == 0) {
                    return "0";//有效
                }
                else {
                    return "2";//无效
                }
            }
            catch (Exception e) {
                this.WriteLog(CABase.LogLevel.Error, "Alvorio_CA---Verify::验证服务器出现错误" + e.Message
                        + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "2";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            StringBuilder sb = new StringBuilder();
            //针对全局标识进行处理
            if (this.UseCustomLayOut == true) {
                // The ActiveX object is created when the script block runs, and every function
                // below shares it until CloseCA sets it to null.
                sb.AppendLine("var ChenSignature=new ActiveXObject(\"ChenSignatureLibCOM.ChenSignature\");");
                sb.AppendLine("function FindReader(){");
                sb.AppendLine("    try{");
                // The try block lets a missing hidden field be ignored, so the reader check still
                // runs.
                sb.AppendLine("        if(document.getElementById(\"__ChenSignatureLibhash\").value==\"\"){");
                // Adjusts page globals that position the message box; with GinitX 0, the first
                // coordinate becomes 667-100+0.75 = 567.75 before string concatenation begins.
                sb.AppendLine("            GinitX = 0.75+GinitX;");
                sb.AppendLine("            GshowX = 3.10+GshowX;");
                sb.AppendLine("            return MessageBox(\"CA登录\",667-100+GinitX+\",130,\"+GshowX+\",天津CA工具未完全安装,请下载相关工具安装,caxj0010\",\"1\");");
                sb.AppendLine("        }");
                sb.AppendLine("    }catch(e_FindReader){}");
                sb.AppendLine("    var i=ChenSignature.CALib_FindReader();");
                sb.AppendLine("    if (i!=0) return 1;");
                sb.AppendLine("    return 0;");
                sb.AppendLine("}");
                sb.AppendLine("function GetUserCert(p){");
                // The custom branch passes p to the library, while the default branch calls it
                // with no argument.
                sb.AppendLine("    var i=ChenSignature.CALib_GetUserCert(p);");
                sb.AppendLine("    if (i==\"\") return 5;");
                sb.AppendLine("    return i;");
                sb.AppendLine("}");
                sb.AppendLine("function PublicCASign(b,i){");
                sb.AppendLine("    var v=ChenSignature.CALib_P1OSignP7()");
                sb.AppendLine("    document.getElementById(i).value=v;");
                sb.AppendLine("    if(document.getElementById(i).value==\"\"){");
                sb.AppendLine("        alert(\"服务端的签名(PCS线)\");");
                sb.AppendLine("        document.getElementById(i).value=v;");
                sb.AppendLine("        return 7;");
                sb.AppendLine("    }else{");
                sb.AppendLine("        return 1;");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("function LocalCASign(i){");
                // Signs the element's innerText and stores the result in its value, so the element
                // must carry the source text as content and have a value property.
                sb.AppendLine("    var v=ChenSignature.CALib_P1TSignP7(document.getElementById(i).innerText);");
                sb.AppendLine("    document.getElementById(i).value=v;");
                sb.AppendLine("    if(document.getElementById(i).value==\"\"){");
                sb.AppendLine("        alert(\"签名Error\");");
                sb.AppendLine("        return 7;");
                sb.AppendLine("    }else{");
                sb.AppendLine("        return 1;");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("function VerifyStrP7(b){");
                // Returns false for an empty element id; otherwise it returns whatever the
                // library's verify call returns.
                sb.AppendLine("    if(b==\"\") return false;");
                sb.AppendLine("    var s=ChenSignature.CALib_P1OVerifyP7(document.getElementById(b).value);");
                sb.AppendLine("    return s;");
                sb.AppendLine("}");
                sb.AppendLine("function CloseCA(){");
                sb.AppendLine("    ChenSignature=null;");
                sb.AppendLine("}");
            }
            else {
                // The default layout writes results to innerText and reports errors with plain
                // alert dialogs.
                sb.AppendLine("var ChenSignature=new ActiveXObject(\"ChenSignatureLibCOM.ChenSignature\");");
                sb.AppendLine("function FindReader(){");
                sb.AppendLine("    try{");
                sb.AppendLine("        if(document.getElementById(\"__ChenSignatureLibhash\").value==\"\"){");
                sb.AppendLine("            return alert(\"天津CA工具未完全安装,请下载相关工具安装,caxj0010\");");
                sb.AppendLine("        }");
                sb.AppendLine("    }catch(e_FindReader){}");
                sb.AppendLine("    var i=ChenSignature.CALib_FindReader();");
                sb.AppendLine("    if (i!=0) return 1;");
                sb.AppendLine("    return 0;");
                sb.AppendLine("}");
                sb.AppendLine("function GetUserCert(p){");
                sb.AppendLine("    var i=ChenSignature.CALib_GetUserCert();");
                sb.AppendLine("    if (i==\"\") return 5;");
                sb.AppendLine("    return i;");
                sb.AppendLine("}");
                sb.AppendLine("function PublicCASign(b,i){");
                sb.AppendLine("    var v=ChenSignature.CALib_P1OSignP7()");
                sb.AppendLine("    alert(v);");
                sb.AppendLine("    document.getElementById(i).innerText=v;");
                sb.AppendLine("    if(document.getElementById(i).innerText==\"\"){");
                sb.AppendLine("        alert(\"服务端的签名(PCS线)\");");
                sb.AppendLine("        document.getElementById(i).innerText=v;");
                sb.AppendLine("        return 7;");
                sb.AppendLine("    }else{");
                sb.AppendLine("        return 1;");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("function LocalCASign(i){");
                sb.AppendLine("    var v=ChenSignature.CALib_P1TSignP7(document.getElementById(i).innerText);");
                sb.AppendLine("    document.getElementById(i).innerText=v;");
                sb.AppendLine("    if(document.getElementById(i).innerText==\"\"){");
                sb.AppendLine("        alert(\"签名Error\");");
                sb.AppendLine("        return 7;");
                sb.AppendLine("    }else{");
                sb.AppendLine("        return 1;");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("function VerifyStrP7(b){");
                sb.AppendLine("    if(b==\"\") return false;");
                sb.AppendLine("    var s=ChenSignature.CALib_P1OVerifyP7(document.getElementById(b).innerText);");
                sb.AppendLine("    return s;");
                sb.AppendLine("}");
                sb.AppendLine("function CloseCA(){");
                sb.AppendLine("    ChenSignature=null;");
                sb.AppendLine("}");
            }
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            StringBuilder sb = new StringBuilder();
            // Emits an empty handler block bound to the OnWndProc event of the page object with
            // that id.
            sb.AppendLine("<script language=\"JAVASCRIPT\" FOR=\"ChenSignature\" EVENT=\"OnWndProc(Hwnd,Msg,wParam,lParam)\">");
            sb.AppendLine("</script>");
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
            // Returns an empty builder rather than null, so callers get an empty string.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            // A fixed certificate-type code is returned for every call.
            return "0";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin) {
            // The pin is ignored, and 2 is returned for every input.
            return 2;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            // A new dictionary is built on every call, so a caller that edits it does not affect
            // later calls.
            return new Dictionary<string, string>() { { "SignMethod", "OnWndProc" }, { "SignFunc", "IP" }, { "SignTimeStamp", "DT" } };
        }
    }
}
