/*
 * Nested renderers of EpDocShowCtl that build HTML and client-side JavaScript as strings, which
 * embed and drive a browser document viewer. PDF95, PDF96 and PDF97 add only a parameterless
 * constructor to their base classes. PDF98 writes an object element and an onload script that
 * initialises the viewer, sets toolbar permissions and, when BZTCodeParam is given, first posts a
 * signed XML request to get an activation code. PDF98.InitScript stores the parent's ObjId in a
 * field that OpenScript reads later, so InitScript must run first. PDF99 writes a placeholder div
 * that loads EpOcx.js, and its InitScript saves the element id used by OpenScript and CloseScript.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Web.SessionState; 
using Alvorio;


namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// Has no behaviour of its own; everything comes from PDF9.
        /// </summary>
        public class PDF95 : PDF9
        {
            public PDF95()
                : base()
            {
            }
        }

        /// <summary>
        /// Has no behaviour of its own; everything comes from PDF28.
        /// </summary>
        public class PDF96 : PDF28
        {
            public PDF96()
                : base()
            {
            }
        }

        /// <summary>
        /// Takes all of its script generation from AbstractDoc.
        /// </summary>
        public class PDF97 : AbstractDoc
        {
            public PDF97()
                : base()
            {
            }
        }

        /// <summary>
        /// State is shared across calls: InitScript fills objId and registerKey, and OpenScript
        /// then reuses objId, so one instance should serve a single parent control.
        /// </summary>
        public class PDF98 : AbstractDoc, EpDocShowCtl.IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                StringBuilder script = new StringBuilder();
                // Width and Height are written with Unit.ToString(), so Unit.Pixel(800) becomes
                // "800px".
                script.Append("<object id=\"" + parent.ObjId + "\" class=\"EpDocViewer\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\"/> ");

                #region 初始化豆壳控件
                script.Append("<script for=\"window\" event=\"onload\">");
                script.Append("<!--");
                script.Append("-->");
                script.Append("</script>");
                #endregion
                return script.ToString();
            }

            private string objId;
            private string appSettingValue;
            private string registerKey;

            /// <summary>
            /// Builds one inline onload script: it initialises the viewer, optionally loads a seal
            /// URL, applies three permission flags, then calls CreateLinkRecord.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Cached here because OpenScript has no parent parameter and depends on this
                // value.
                objId = parent.ObjId;
                registerKey = parent.RegisterKey;

                StringBuilder script = new StringBuilder();
                script.Append("<script for=\"window\" event=\"onload\">");
                script.Append("<!--");
                // An empty BZTCodeParam means a plain initialisation with no network request.
                if (string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    script.Append("EpDocViewer_Init();");
                }
                else
                {
                    // BZTCodeParam must be a JSON object of strings. AccessKeyId, AccessKeySecret,
                    // appid and url are read with the indexer, so a missing one throws
                    // KeyNotFoundException. AreaCode is optional and defaults to "".
                    var bztParam = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string accessKeyId = bztParam["AccessKeyId"];
                    string key = bztParam["AccessKeySecret"];
                    string appid = bztParam["appid"];
                    string url = bztParam["url"];
                    string AreaCode = "";
                    if (bztParam.ContainsKey("AreaCode"))
                    {
                        AreaCode = bztParam["AreaCode"];
                    }
                    long TimeStamp = NorvoBex.ComFunction.GetUTCTime();
                    // The token is derived from the access key id and the UTF-8 bytes of the
                    // secret, and goes into the request's sign element.
                    string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(accessKeyId, System.Text.Encoding.UTF8.GetBytes(key)), 120L);
                    // The account element carries appid, timestamp the current UTC time, sign the
                    // token and consumer the AreaCode, which may be empty.
                    string postdata = string.Format("<request><service function=\"ActiveCode\"><account>{0}</account><timestamp>{1}</timestamp><sign>{2}</sign>" +
                        "<consumer>{3}</consumer></service></request>", appid, TimeStamp, token, AreaCode);
                    string responseVal = NorvoBex.ComFunction.PostMsg(url, System.Text.Encoding.UTF8.GetBytes(postdata)).RtnContent;

                    string randnum = "";
                    // An empty response leaves the activation code empty. A non-empty one must be
                    // JSON with a custom.activecode member, or deserialization fails.
                    if (responseVal != "")
                    {
                        randnum = Newtonsoft.Json.JsonConvert.DeserializeObject<NorvoBex.TBFile.TBFileCAQRResponse>(responseVal).custom.activecode;
                    }
                    // Batch signing selects the XML-based initialiser; both branches then call
                    // zhendoApi.
                    if (parent.isBZTBatchSign)
                    {
                        script.Append("EpDocViewer_InitByXML();");
                    }
                    else
                    {
                        script.Append("EpDocViewer_Init();");
                    }
                    script.Append("zhendoApi();");
                    // setTimeout with a string evaluates it in global scope after 10 ms, so
                    // tjquery becomes a page-wide variable holding the activation code.
                    script.Append("setTimeout('var tjquery=\"" + randnum + "\";',10);");
                }
                #region 自动加载SealURL的配置项
                // The seal URL call is emitted only when the OpenSealURL app setting has a value.
                appSettingValue = System.Configuration.ConfigurationManager.AppSettings["OpenSealURL"];
                if (!string.IsNullOrEmpty(appSettingValue))
                {
                    script.Append("EpDocViewer_OpenSealURL('" + appSettingValue + "');");
                }
                #endregion
                #region 文档管理权限
                // Each call passes the ToString() text of one parent permission property.
                script.Append("EpDocViewer_AlwaysEnableButton('" + parent.CanOpenCloseFile.ToString() + "', '');");
                script.Append("EpDocViewer_AlwaysEnableButton('" + parent.CanPrintFile.ToString() + "', '');");
                script.Append("EpDocViewer_AlwaysEnableButton('" + parent.CanSignFile.ToString() + "', '');");
                #endregion
                #region 绑定页面控件

                script.Append("CreateLinkRecord('" + registerKey + "');");
                #endregion

                script.Append("-->");
                script.Append("</script>");
                // Order matters: each CRLF first becomes a space and any remaining LF is then
                // dropped, so the script ends up on one line.
                return script.ToString().Replace("\r\n", " ").Replace("\n", "");
            }

            /// <summary>
            /// Relies on objId from InitScript; before that call it is "" and the script passes ''.
            /// </summary>
            public override string OpenScript()
            {
                string myFileName = "document.pdf";

                StringBuilder scriptBuf = new StringBuilder();
                scriptBuf.Append("EpDocViewer_OpenFromDB('" + objId + "');");
                scriptBuf.Append("processframehidden();");
                // Needs jQuery on the page. After 200 ms it shows the load message for the fixed
                // name document.pdf, sizes #zdCon2 to the width of #zt and hides #imageshow.
                scriptBuf.Append("setTimeout(function () {$(\"#zt\").text(\"" + myFileName + "载入成功!\"); $(\"#zdCon2\").width($(\"#zt\").width()); $(\"#imageshow\").hide();}, 200);");
                return scriptBuf.ToString();
            }

            /// <summary>
            /// 脚本：关闭文档的脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "EpDocViewer_CloseFile();";
            }

            /// <summary>
            /// Returns an ActiveX object tag whose id and click handler both take the parent's
            /// ObjId as a suffix, so the page must define a matching Signature{ObjId}() function.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {

                return "<object type=\"application/x-itst-activex\"  clsid=\"{5953FEB0-6DC0-43B0-976E-F1A65FCE4755}\"  ProgID=\"iClientDocSignatureLib.SignatureCtrl\" CODEBASE=\"/epointztbweb/upload/Signature.cab#version=4,5,0.0\" ID=\"Signature" +
                parent.ObjId+"\" event_Click=\"Signature" + parent.ObjId+"()\"></object>";
            }

            /// <summary>
            /// Each line defines a global alias named with parent.ID (not ObjId) that forwards both
            /// this and all arguments to the matching EpDocViewer_ function. Several controls can
            /// therefore share the same viewer functions under different prefixes. AppendLine keeps
            /// each definition on its own line.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine(parent.ID + "_CreateAnnotation = function () { return EpDocViewer_CreateAnnotation.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_GetFocusAnnotation = function () { return EpDocViewer_GetFocusAnnotation.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_PlayAnnotation = function () { return EpDocViewer_PlayAnnotation.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_GetAnnotationsCount = function () { return EpDocViewer_GetAnnotationsCount.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_CreateLinkByViewerToAnnotation = function () { return EpDocViewer_CreateLinkByViewerToAnnotation.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_browsePDFByPath = function () { return EpDocViewer_browsePDFByPath.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_OpenFromDB = function () { return EpDocViewer_OpenFromDB.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowPDF = function () { return EpDocViewer_ShowPDF.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowPDFPath = function () { return EpDocViewer_ShowPDFPath.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_SetConfig = function () { return EpDocViewer_SetConfig.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowAppendixList = function () { return EpDocViewer_ShowAppendixList.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_QuanBView = function () { return EpDocViewer_QuanBView.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_Reset_Btn = function () { return EpDocViewer_Reset_Btn.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_checkFujian = function () { return EpDocViewer_checkFujian.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_bq_GuanBi = function () { return EpDocViewer_bq_GuanBi.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowPDFCustom = function () { return EpDocViewer_ShowPDFCustom.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowAppendix = function () { return EpDocViewer_ShowAppendix.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_ShowAppendix2 = function () { return EpDocViewer_ShowAppendix2.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_showsign = function () { return EpDocViewer_showsign.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_executeParam = function () { return EpDocViewer_executeParam.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_executeParam2222 = function () { return EpDocViewer_executeParam2222.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_executeParam2 = function () { return EpDocViewer_executeParam2.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_closesignwin = function () { return EpDocViewer_closesignwin.apply(this, arguments); };");
                // Resets the global GLOBALSHOWSEAL to "No" every time this script runs.
                script.AppendLine("var GLOBALSHOWSEAL = \"No\";");
                script.AppendLine(parent.ID + "_showsign_chrome = function () { return EpDocViewer_showsign_chrome.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_showsign_IE = function () { return EpDocViewer_showsign_IE.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_CloseFile = function () { return EpDocViewer_CloseFile.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_GetPageCount = function () { return EpDocViewer_GetPageCount.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_SetCurrentPageNo = function () { return EpDocViewer_SetCurrentPageNo.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_GetContentControlText = function () { return EpDocViewer_GetContentControlText.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_GetAnnotationAt = function () { return EpDocViewer_GetAnnotationAt.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_SaveToBuffer = function () { return EpDocViewer_SaveToBuffer.apply(this, arguments); };");
                script.AppendLine(parent.ID + "_PrintFile = function () { return EpDocViewer_PrintFile.apply(this, arguments); };");
                return script.ToString();
            }

            /// <summary>
            /// Returns a new, empty builder.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                StringBuilder scriptBuf = new StringBuilder();
                return scriptBuf;
            }

            #region IPDF 成员

            /// <summary>
            /// These IPdf members ignore their arguments and return constants: a fixed image path,
            /// a count of 1, true, and an empty end time.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "/epointtsc/BarCode.aspx";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            #endregion

            /// <summary>
            /// Starts the cached fields empty, so scripts built before InitScript contain '' rather
            /// than depending on null concatenation.
            /// </summary>
            public PDF98()
            {
                objId = "";
                appSettingValue = "";
                registerKey = "";
            }
        }

        public partial class PDF99 : AbstractDoc, IDocRenderer, IPdf
        {

            public bool IsH5;
            #region abs

            /// <summary>
            /// Writes a placeholder div and an onload script that loads the viewer script EpOcx.js
            /// from the application's own docviewer folder.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // The trailing slash is trimmed so the path joins cleanly: an application root of
                // "/" gives "/common/docviewer/main", and "/app" gives
                // "/app/common/docviewer/main".
                String path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/common/docviewer/main";
                var script = "<div id=\"" + parent.ObjId + "\" class=\"EpDocViewer\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\">正在下载插件，请稍后...</div>";
                script += "\r\n<script for=\"window\" event=\"onload\">\r\n";
                script += "<!--\r\n";
                // unescape turns %3C and %3E into angle brackets at run time, so a literal script
                // tag never sits inside this inline script block. The loaded tag gets the id ObjId
                // + "EpOcx_js".
                script += "	document.write(unescape(\"%3Cscript src='" + path + "/EpOcx.js' type='text/javascript' id='" + parent.ObjId + "EpOcx_js'%3E%3C/script%3E\"));\r\n";
                script += "-->\r\n";
                script += "</script>";

                script += "\r\n";
                return script;
            }
            #endregion

            /// <summary>
            /// Set by InitScript to parent.ObjId and used as the element id selector by OpenScript
            /// and CloseScript, so InitScript must be called before them.
            /// </summary>
            String licenseCode;

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();

                // When deserialization yields null, an empty dictionary is used so that defaults
                // can still be added.
                var ob = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                string cssparam = "";
                if (ob != null)
                {
                    if (ob.ContainsKey("isnotjssealnospace"))
                    {
                        cssparam = ob["isnotjssealnospace"];
                    }
                }
                else
                {
                    ob = new Dictionary<string, string>();
                }
                // A missing or empty isnotjssealnospace becomes "none" and is written back into
                // the config.
                if (string.IsNullOrEmpty(cssparam))
                {
                    cssparam = "none";
                    ob["isnotjssealnospace"] = cssparam;
                }
                string ipurl = System.Configuration.ConfigurationManager.AppSettings["IPURL"];
                if (string.IsNullOrEmpty(ipurl))
                {
                    ipurl = "";
                }
                // The IPURL setting is used only when the caller did not supply WEBBASEPATHGLOBAL;
                // a missing setting gives "".
                if (!ob.ContainsKey("WEBBASEPATHGLOBAL"))
                {
                    ob.Add("WEBBASEPATHGLOBAL", ipurl);
                }

                // For a param that deserializes to null and no IPURL, this produces
                // {"isnotjssealnospace":"none","WEBBASEPATHGLOBAL":""}.
                var configJson = Newtonsoft.Json.JsonConvert.SerializeObject(ob);

                licenseCode = parent.ObjId;
                // Config is applied only when EpDocViewer_Ready fires, because the element gains
                // its methods only after EpOcx.js has loaded.
                script.Append("\r\n	window.addEventListener('EpDocViewer_Ready', function(){ \r\n");
                script.Append("		var EpOcx = document.querySelector('#" + licenseCode + "');\r\n");
                script.Append("		EpOcx.Config(" + configJson + ");");
                script.Append("\r\n	}); \r\n");

                // Unlike Config, CreateLinkRecord runs at once with the same JSON and does not
                // wait for the ready event.
                script.Append("		CreateLinkRecord(" + configJson + ");\r\n");
                // Collapses newlines the same way PDF98.InitScript does, so the script is emitted
                // on one line.
                return script.ToString().Replace("\r\n", " ").Replace("\n", "");
            }

            public override string OpenScript()
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("var EpOcx = document.querySelector('#" + licenseCode + "');\r\n");
                sb.Append("EpOcx.OpenFromDB();\r\n");

                return sb.ToString();
            }

            /// <summary>
            /// 脚本：关闭文档的脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("var EpOcx = document.querySelector('#" + licenseCode + "');\r\n");
                // Guards the close call: if EpOcx.js has not yet added IsCreated, or no document
                // was created, the script does nothing.
                sb.Append("if(typeof(EpOcx.IsCreated) == \"function\")\r\n");
                sb.Append("{\r\n");
                sb.Append("	if(EpOcx.IsCreated())\r\n");
                sb.Append("	{\r\n");
                sb.Append("		EpOcx.ClosePdfFile();\r\n");
                sb.Append("	}\r\n");
                sb.Append("}\r\n");
                return sb.ToString();
            }
        }//class
    }
}
