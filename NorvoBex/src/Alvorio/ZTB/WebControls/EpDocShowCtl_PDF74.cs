/*
 * Generates the scripts for a PDF viewer variant that works with a page-level object with the id
 * "pdfObj". CreateObjScript always declares the object variables. Unless the PDFDocIsEncrypt
 * setting is "1", it also appends the object and loads the application's PdfShow.aspx page.
 * InitScript passes the print and sign permissions to the object as 1 or 0. The generated OpenDoc
 * first requests a personal stamp image synchronously and overlays it as a watermark. It then
 * either opens "pdf:" names in a new window or rebuilds the pdfObj element and loads the file into
 * it. OpenScript and CloseScript show the ebDoc container, or hide and empty it.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 导入2000Script插件
    /// </summary>
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 导入2000Script插件2000
        /// </summary>
        public partial class PDF74 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The setting is compared as an exact string, so only "1" selects the branch
                // without loading the page; a missing key falls through to the other branch.
                if (ConfigurationManager.AppSettings["PDFDocIsEncrypt"] == "1")
                {
                    return @"var " + parent.ObjId + " = document.createElement(\"object\"); var objWidth = \"" + Width
                      + "\"; var objHeight = \"" + Height
                      + "\"; var objBorder = \"0\"; var objClassId = \"" + parent.PDFTip + "\";";
                }
                else
                {
                    // The trailing slash is trimmed so that the path joins cleanly: an application
                    // path of "/" gives "/pdfview/PdfShow.aspx", and "/app" gives
                    // "/app/pdfview/PdfShow.aspx".
                    string path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pdfview/PdfShow.aspx";

                    // This branch appends the object to the body, looks it up by the id "pdfObj"
                    // and points it at the viewer page.
                    string KingbasePath = @"document.body.appendChild(pdfObj);var pdfobject = document.getElementById(""pdfObj"");pdfobject.Load(""" + path + @""");";
                    KingbasePath = KingbasePath + "pdfobject.Load(\"" + path + "\");";

                    return @"var " + parent.ObjId + " = document.createElement(\"object\"); var objWidth = \"" + Width
                      + "\"; var objHeight = \"" + Height
                      + "\"; var objBorder = \"0\"; var objClassId = \"" + parent.PDFTip + "\"; " + KingbasePath;
                }
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder init = new StringBuilder();
                init.Append("document.body.appendChild(pdfObj);");
                init.Append("pdfObj.CanPrintFile = " + parent.CanPrintFile.ToString() + ";");
                init.Append("pdfObj.CanSignFile = " + parent.CanSignFile.ToString() + ";");
                // Two fixed attribute fragments are removed from the body markup by reassigning
                // innerHTML, which rebuilds the body's content from the edited text.
                init.Append("document.body.innerHTML = document.body.innerHTML.replace(\"https://docs.example/pdf/viewer.cab#version=1,0,0,6\",\"\").replace(\"mime-type=application/x-wpsppdf\",\"\");");
                // bool.ToString gives "True" or "False", and these are mapped to 1 and 0, so
                // CanPrintFile = true is emitted as "pdfObj.CanPrintFile = 1;".
                return init.ToString().Replace("True", "1").Replace("False", "0");
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder functionScript = new StringBuilder();
                functionScript.AppendLine("function OpenDoc(fileId, fileName, isEdit)");
                functionScript.AppendLine("{");
                // async:false makes the stamp request finish before the rest of OpenDoc runs, so
                // any watermark is added before the document is loaded.
                functionScript.AppendLine(@"        var reqObj = jQuery.httpData(jQuery.extend({}, {
            Title: ""获取个人签名章节点图"",
            Target: JSONHelper.Target.Bussiness,
            Url: ""/pages/signmanage/GetImages.aspx"",
            Type: ""post"",
            Data: jQuery.httpBuildQuery({
            }), async:false
        }));");
                // A watermark is created only when the request succeeds and the returned markup
                // contains a non-empty ImgUrl value.
                functionScript.AppendLine(@"  if (reqObj.IsSuccess) {
            var imgurl=jQuery(reqObj.Data).find(""ImgUrl"").val();
            if(imgurl)
            {
                var personstamp = createWaterMark(imgurl);
                document.body.appendChild(personstamp);         
            }
        }");
                // Names starting with "pdf:" are opened in a new window through PdfShow.aspx, with
                // the name URI-encoded, and the function returns without touching pdfObj.
                functionScript.AppendLine("if (fileName.substr(0, 4) == \"pdf:\") { //查看签章");
                functionScript.AppendLine("      window.open(\"/pdfview/PdfShow.aspx?filename=\" + encodeURIComponent(fileName) + \"&fileId=\" + fileId + \"&file_title=\" + fileName, \"_blank\");");
                functionScript.AppendLine(parent.ID + "return; }");
                functionScript.AppendLine(parent.ID + "document.getElementById(\"ebDoc\").style.display = 'block';");
                // Any earlier object with id "pdfObj" is removed, then a fresh one is appended to the body.
                functionScript.AppendLine("var oldPdfObj = document.getElementById(\"pdfObj\"); if (oldPdfObj) { oldPdfObj.parentNode.removeChild(oldPdfObj); }");
                // The new object is sized to 100% in both directions and takes the "pdfObj" id, so
                // the lookup that follows returns this element.
                functionScript.AppendLine(parent.ID + "var obj = document.createElement('object');");
                functionScript.AppendLine(parent.ID + "obj.id = \"pdfObj\";");
                functionScript.AppendLine("obj.setAttribute(\"width\", '100%');");
                functionScript.AppendLine("obj.setAttribute(\"height\", '100%');");
                functionScript.AppendLine("document.body.appendChild(obj);");
                functionScript.AppendLine(parent.ID + "var pdfobject = document.getElementById(\"pdfObj\");");
                // With isEdit equal to 0, seven fixed toolbar indexes are hidden; any other value
                // leaves the toolbar as the plugin sets it.
                functionScript.AppendLine(parent.ID + "if (isEdit == 0) {");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(0) = false;");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(2) = false;");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(5) = false;");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(10) = false;//是否允许显示文字工具");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(12) = false;//隐藏印章签名工具");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(11) = false;//显示批注工具");
                functionScript.AppendLine(parent.ID + "     pdfobject. ShowTools(13) = false;//隐藏文档水印工具");
                functionScript.AppendLine(parent.ID + "}");
                // The file name goes into the address unencoded, unlike in the "pdf:" branch.
                functionScript.AppendLine(parent.ID + " var url = \"/Alvorio/AlvorioScanWebApi/AlvorioScanDownload/GetFile?fileID=\" + fileId + \"&fileName=\" + fileName;");
                functionScript.AppendLine(parent.ID + "  pdfobject.PDFLoad(url);");
                functionScript.AppendLine(parent.ID + "}");
                functionScript.AppendLine(parent.ID + "OpenDoc = OpenDoc;");
                return functionScript.ToString();
            }

            /// <summary>
            /// 返回电子签章操作
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Only the container's display is changed; its existing content is kept, unlike in
                // CloseScript.
                return @" var ebdoc = document.getElementById(""ebDoc""); 
            //ebdoc.style.position='absolute'; ebdoc.style.top=80;ebdoc.style.width=10;ebdoc.style.height=10;
            ebdoc.style.display = 'block'; ";
            }

            /// <summary>
            /// 返回电子签章操作
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Clearing innerHTML after hiding the container drops any loaded content, so the
                // next open starts from an empty container.
                return @"document.getElementById(""ebDoc"").style.display = 'none';document.getElementById(""ebDoc"").innerHTML = '';";
            }
        }
    }
}
