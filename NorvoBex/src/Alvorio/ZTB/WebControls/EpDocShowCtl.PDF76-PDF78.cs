/*
 * Emits the HTML and JavaScript strings that embed and drive three PDF client variants for
 * EpDocShowCtl. PDF76 only writes a client onload function that sets viewer properties and starts
 * the control. PDF77 writes an ActiveX object tag, a script that hides toolbar items, empty client
 * callbacks, and open/close calls routed through the parent frame. PDF78 writes a different object
 * tag and a script carrying seal settings read from app configuration. In PDF78, InitScript stores
 * the object id that OpenScript and CloseScript read, so it must run before them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {

        /// 内部使用：76
        public partial class PDF76 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Builds a script that assigns an onload function on the client object named by
            /// parent.ID, one AppendLine per statement so the emitted script keeps its line breaks.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(parent.ID + ".EpDocShowCtlOnLoad = function() {");
                sb.AppendLine(parent.ID + ".PDF.Width=");
                sb.AppendLine(parent.ID + ".PDF.Height=");
                sb.AppendLine(parent.ID + ".PDF.Left=");
                sb.AppendLine(parent.ID + ".PDF.Top=");

                sb.AppendLine(parent.ID + ".PDF.FilePath=\"\";");

                //设置按钮可用状态
                sb.AppendLine(parent.ID + ".PDF.ShowTooBar=true;");
                // The parent's permission flags become the JavaScript literals true or false, so
                // the client viewer enables print and sign only when CanPrintFile and CanSignFile
                // are set.
                sb.AppendLine(parent.ID + ".PDF.printable=" + (parent.CanPrintFile ? "true" : "false") + ";"); //打印
                sb.AppendLine(parent.ID + ".PDF.signable=" + (parent.CanSignFile ? "true" : "false") + ";"); //签章
                sb.AppendLine(parent.ID + ".PDF.savetoserver=false;");
                sb.AppendLine(parent.ID + ".PDF.setVersionNO=false;");
                sb.AppendLine(parent.ID + ".PDF.showVersion=false;");
                sb.AppendLine(parent.ID + ".PDF.ViewMode=1;");

                // StartEpDocControl is called last, after every property above has been assigned,
                // so the control starts with those values in place.
                sb.AppendLine(parent.ID + ".StartEpDocControl();");

                sb.AppendLine(parent.ID + "};");
                return sb.ToString();

            }

            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();
                return sb;
            }

            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return Common.EpDocShowCtlNoImg;
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a two-entry dictionary whose INFO text says the 76 version does not
                // support this, with an empty T_PDFSignInfo value.
                return new Dictionary<string, string>() { { "INFO", "注意：76版本不支持 :)" }, { "T_PDFSignInfo", "" } };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// 内部使用：77
        public class PDF77 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height are Unit values written through their string form as unquoted
                // attributes. parent.PDFTip sits inside the object element, so a browser that
                // cannot load the object shows it instead.
                return "<object id=\"" + parent.ObjId + "\" codebase=\"HTML/BelveLioViewer_V4.cab#version=1,0,0,8\" width=" + Width + " height=" + Height + " classid=\"CLSID:C64B0B35-6111-4583-82E8-ECCB8531BDD7\" style=\"border:solid 0px\" >"
                     + "<param name=\"Caption\" value=\"\" />"
                     + "<param name=\"ToolBarItem\" value=\"\" />"
                     + parent.PDFTip + "</object>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Each missing permission appends its own statement that fetches the toolbar and
                // hides the print or sign item. The statement uses the page variable objPDF, which
                // the SignEvent script assigns. When both permissions are granted, the result is
                // an empty string.
                if (!parent.CanPrintFile)
                {
                    //无打印按钮权限
                    sb.Append("var oToolBarItem = objPDF.GetToolBarItem();oToolBarItem.setItemVisible(oToolBarItem.printItem,false);");
                }
                if (!parent.CanSignFile)
                {
                    //无签章按钮权限
                    sb.Append("var oToolBarItem = objPDF.GetToolBarItem();oToolBarItem.setItemVisible(oToolBarItem.signItem,false);");
                }
                // Collapses CRLF to CR and turns the encoded apostrophe entity back into a plain
                // quote before the script is emitted.
                return sb.ToString().Replace("\r\n", "\r").Replace("&#39;", "'");
            }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Defines the client callbacks on the object named by parent.ID. openPDFClient
                // calls OpenPDF with an empty path; the others do nothing or return false or an
                // empty string.
                sb.AppendLine(parent.ID + ".openPDFClient = function(methodResult,context) {");
                sb.AppendLine(parent.ID + ".OpenPDF(\"\");");
                sb.AppendLine(parent.ID + "};");
                sb.AppendLine(parent.ID + ".closePDFClient = function(methodResult,context) {");
                sb.AppendLine(parent.ID + "};");
                sb.AppendLine(parent.ID + ".loadDocError = function() {");
                sb.AppendLine(parent.ID + "};");
                sb.AppendLine(parent.ID + ".getReadOnly = function() { return false;");
                sb.AppendLine(parent.ID + "};");
                sb.AppendLine(parent.ID + ".getUserID = function() { return '';");
                sb.AppendLine(parent.ID + "};");
                sb.AppendLine(parent.ID + ".getUserName = function() { return '';");
                sb.AppendLine(parent.ID + "};");
                return sb.ToString();
            }

            /// <summary>
            /// Open and close go through the parent frame's task function, so this page must be
            /// hosted in a frame that defines callAlvorioTaskFunction.
            /// </summary>
            public override string OpenScript()
            {
                //调用PDF客户端方法须通过相应的接口中路径
                return "parent.callAlvorioTaskFunction('openCurrentAttachmentPDFClient','');";
            }

            /// <summary>
            /// Like OpenScript, this goes through the parent frame's callAlvorioTaskFunction, here
            /// with the close action name.
            /// </summary>
            public override string CloseScript()
            {
                //调用PDF客户端方法须通过相应的接口中路径
                return "parent.callAlvorioTaskFunction('closeCurrentAttachmentPDFClient','');";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Assigns objPDF to the object element and defines a global SignEvent(id,
                // subject). SignEvent calls AddSignAndSeal2 and saves the file only when the
                // returned string does not start with 'i'; for example "ok" saves and "ignored"
                // does not.
                return "objPDF=document.getElementById(\"" + parent.ObjId + "\");function SignEvent(id,subject){" +
                        "\tvar s=" + parent.ObjId + ".AddSignAndSeal2();" +
                        "if(s.indexOf('i')!=0)objPDF.SaveAsFile('',false,true,true)}";
            }

            public StringBuilder CreateJSObject()
            {
                //反手签不能用这个
                StringBuilder sb = new StringBuilder();
                return sb;
            }

            public int GetSealCnt(string pdfPath)
            {
                throw new Exception();
            }

            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>() { { "INFO", "注意：77版本不支持" }, { "T_PDFSignInfo", "" } };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF78 : AbstractDoc, IPdf, IDocRenderer
        {
            /// 表示是否为H5版查看器
            public bool IsH5 = false;

            /// <summary>
            /// Holds the object's element id, not a URL. InitScript sets it, and OpenScript and
            /// CloseScript read it; before InitScript runs they would look up an empty id.
            /// </summary>
            private string pdfUrl;

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Trims the trailing slash so the path has no double slash: an ApplicationPath of
                // "/" gives "/html/PDFViewer/images/bkedit.jpg", and "/app" gives
                // "/app/html/PDFViewer/images/bkedit.jpg".
                string objEditBk = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/html/PDFViewer/images/bkedit.jpg";
                string ss = "<object id=\"" + parent.ObjId + "\" codebase=\"Install/iSignatureHTML_win32.exe#version=3,0,0,8\" width=" + Width + " height=" + Height + " classid=\"CLSID:E66AB33B-D524-47A6-8DBC-7F7557F25316\"   >";
                ss = ss + "<param name=\"IsToolBarShowing\" value=\"true\" /><param name=\"EditBk\" value=\"" + objEditBk + "\" /><param name=\"ObjName\" value=\"" + parent.ObjId + "\" />";
                ss += "<param name=\"IsCommentEdit\" value=\"true\" />"
                     + "<param name=\"IsMenuOpening\" value=\"true\" />"
                     + "<param name=\"LicString\" value=\"\" />"
                     + "<param name=\"ViewMode\" value=\"1\" />"
                     + "<param name=\"ItemVisible\" value=\"all\" />";
                ss += "</object>";

                return ss;
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                pdfUrl = parent.ObjId;
                // Seal settings are collected in a dictionary so they can be serialized into a
                // single JSON object.
                Dictionary<String, String> Dic = new Dictionary<String, String>();
                string server = ConfigurationManager.AppSettings["ServiceUrl"];
                string noservice = ConfigurationManager.AppSettings["noservice"];
                string sealFormat = ConfigurationManager.AppSettings["sealFormat"];
                // Only sealFormat gets a default. A missing ServiceUrl or noservice stays null,
                // and Json.NET serializes it as JSON null.
                if (String.IsNullOrEmpty(sealFormat))
                {
                    sealFormat = "selmar2012";
                }
                Dic.Add("registerKey", parent.RegisterKey);
                Dic.Add("eventtype", "pchande");
                Dic.Add("noseal", noservice);
                Dic.Add("server", server);
                Dic.Add("sealformat", sealFormat);
                Dic.Add("sealtype", "online");
                // The JSON is embedded directly as a JavaScript object literal, both in the
                // ReturnReg call and in the global sealSetting variable.
                string sealSetting = JsonConvert.SerializeObject(Dic);
                StringBuilder sb = new StringBuilder();
                // pdfEvent accepts either a bare event string or an object with eventname, parses
                // it as an integer, and handles only event 7. For event 7 it passes the seal
                // settings and the unescaped data.signsettings to the object's ReturnReg.
                sb.Append("var pdfEvent=function(data){ var strname = typeof data === 'string'? data:data.eventname; var pdfObj = document.getElementById(\"" + pdfUrl + "\");");
                sb.Append("switch(parseInt(strname)){ case 7:{ pdfObj.ReturnReg(" + sealSetting + ",unescape(data.signsettings));break; } } };");
                sb.Append("var sealSetting = " + sealSetting + ";");
                // Applies the same CRLF and apostrophe normalization as PDF77's init script.
                return sb.ToString().Replace("\r\n", "\r").Replace("&#39;", "'");


            }

            public override string OpenScript()
            {
                // Opens the viewer's popup window on the element whose id InitScript saved.
                return "document.getElementById(\"" + pdfUrl + "\").OpenPopupWindow();";
            }
            public override string CloseScript()
            {
                return "document.getElementById(\"" + pdfUrl + "\").ClosePopupWindow();";
            }
        }
    }
}
