/*
 * Generates the client-side JavaScript for a document viewer control that hosts a PDF plugin
 * object named HTKOCX. The scripts create the object, initialise it, show and hide the ebDoc
 * container, and define an OpenDoc function. Each script method builds its string from the parent
 * control's ID, ObjId, PDFTip and permission flags. InitScript reads two license settings into
 * instance fields, and FunctionScript later embeds those fields in the ShowControl call, so
 * InitScript must run first on the same instance for the configured values to appear. The seal
 * count, seal check and seal image members return fixed values and do not read their inputs.
 */
using Alvorio.ZTB.Entity;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 标准版PDF实现类138
    /// </summary>
    public partial class EpDocShowCtl
    {
        public partial class PDF72 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Clears both license fields so that FunctionScript always has a value to embed; the
            /// configured values replace them only when InitScript runs.
            /// </summary>
            public PDF72()
            {
                #region 注册公钥。否则签章系统不会处理签章。
                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_GW3);
                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_BDSFJGGCZRWSTBTP);
                #endregion

                licenseKey = "";
                fileTag = "";

            }

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Unit renders through its string form, so Unit.Pixel(600) becomes "600px" inside
                // objWidth; PDFTip is written as the class id without any escaping.
                return @"var " + parent.ObjId + " = document.createElement(\"object\");  var objWidth = \"" + Width
                           + "\"; var objHeight = \"" + Height
                           + "\"; var objBorder = \"0\"; var objClassId = \"" + parent.PDFTip + "\";";
            }

            //Initialize the PDF Control
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder init = new StringBuilder();
                // The object is appended before any ShowTools calls so that the toolbar settings
                // act on the attached element.
                init.AppendLine("\n document.body.appendChild(HTKOCX);");
                // Each permission that is false hides its own fixed set of toolbar indexes: two
                // for open/close, four for signing and one for printing. When a flag is true, its
                // lines are not emitted and the plugin's defaults stay in place.
                if (!parent.CanOpenCloseFile)
                {
                    init.AppendLine(" HTKOCX.ShowTools(3)= false;");
                    init.AppendLine(" HTKOCX.ShowTools(8) = false;");
                }

                if (!parent.CanSignFile)
                {
                    init.AppendLine(" HTKOCX.ShowTools(0) = false;");
                    init.AppendLine(" HTKOCX.ShowTools(2) = false;");
                    init.AppendLine(" HTKOCX.ShowTools(11) = false;");
                    init.AppendLine(" HTKOCX.ShowTools(12) = false;");
                }
                if (!parent.CanPrintFile)
                {
                    init.AppendLine(" HTKOCX.ShowTools(5) = false;");
                }

                // These settings overwrite the values set in the constructor; a missing key leaves
                // the field null.
                licenseKey = ConfigurationManager.AppSettings["PDFBussinessLicense72"];
                fileTag = ConfigurationManager.AppSettings["PDFDocumentLicense72"];

                //set value
                if (!String.IsNullOrEmpty(licenseKey))
                {
                    // Both licenses are assigned only when the business license setting is
                    // non-empty, and the document license is written whatever its own value is.
                    init.AppendLine("  HTKOCX.DocumentLicense =\"" + fileTag + "\"; HTKOCX.BusinessLicense =\"" + licenseKey + "\"");
                }
                init.AppendLine("  }");
                return init.ToString();
            }

            public override string OpenScript()
            {
                return @" document.getElementById(""ebDoc"").style.display = 'block';";
            }

            public override string CloseScript()
            {
                return @"
                        document.getElementById(""ebDoc"").style.display = 'none';
                        document.getElementById(""ebDoc"").innerHTML = '';";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder functionScript = new StringBuilder();
                // Each emitted line is prefixed with the control ID, and the function itself is
                // named ID + "OpenDoc", so several controls on one page get distinct names.
                functionScript.AppendLine(parent.ID + "OpenDoc = function(fileId,fileName,isEdit)");
                functionScript.AppendLine(parent.ID + "  {");
                // A name starting with "pdf:" makes the function return before the container is
                // shown or anything is loaded.
                functionScript.AppendLine(parent.ID + "    if(fileName.substr(0,4)==\"pdf:\")        //查看签章");
                functionScript.AppendLine(parent.ID + "    return;");
                functionScript.AppendLine(parent.ID + "    var download72=\"/Alvorio/AlvorioScanWebApi/AlvorioScanDownload/GetFile?fileID=\" + fileId;");
                functionScript.AppendLine(parent.ID + "   document.getElementById(\"ebDoc\").style.display = 'block';");

                // Splits the URL on the HTML-escaped separator "&amp;" and rejoins the pieces with
                // a plain "&". For example, "a?x=1&amp;y=2" becomes "a?x=1&y=2".
                functionScript.AppendLine(parent.ID + "    var downloadUrLWithNoMArk = download72.split(\"&amp;\");");
                functionScript.AppendLine(parent.ID + "    var downloadUrL = \"\";");
                functionScript.AppendLine(parent.ID + "   for (var i = 0; i < downloadUrLWithNoMArk.length; i++) {");
                functionScript.AppendLine(parent.ID + "       if (downloadUrL == \"\") {");
                functionScript.AppendLine(parent.ID + "           downloadUrL = downloadUrLWithNoMArk[i];");
                functionScript.AppendLine(parent.ID + "       }");
                functionScript.AppendLine(parent.ID + "       else {");
                functionScript.AppendLine(parent.ID + "           downloadUrL += \"&\" + downloadUrLWithNoMArk[i];");
                functionScript.AppendLine(parent.ID + "       }");
                functionScript.AppendLine(parent.ID + "   }");
                // This return is reached only when the split yields nothing to join, so
                // ShowControl is never called with an empty address.
                functionScript.AppendLine(parent.ID + "   if (downloadUrL == \"\")");
                functionScript.AppendLine(parent.ID + "       return;");
                // The container is emptied before the new markup is assigned, so output from the
                // previous document does not remain.
                functionScript.AppendLine(parent.ID + "   document.getElementById(\"ebDoc\").innerHTML = '';");
                // The extension is always appended, so a name of "bid" becomes "bid.pdf", and a
                // name that already ends in ".pdf" becomes "x.pdf.pdf".
                functionScript.AppendLine(parent.ID + "   var pdfName = fileName + \".pdf\";");
                // The licenses are baked into the script text at generation time, and the HTML
                // returned by ShowControl, at a fixed 720px height, replaces the container's
                // content.
                functionScript.AppendLine(parent.ID + " document.getElementById(\"ebDoc\").innerHTML = HTKOCX.ShowControl(\"" + licenseKey + "\",\"" + fileTag + "\",downloadUrL, \"\", \"720px\", isEdit, pdfName);");
                functionScript.AppendLine(parent.ID + "}");
                return functionScript.ToString();
            }

            /// <summary>
            /// 电子签章事件
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// 调用设置签章对象
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                // The ObjId suffix keeps the function names unique for each control; every emitted
                // body is empty, and Initdocinfo is declared inside the second function.
                return @"function InitPDFObjByCode" + parent.ObjId + @"() {
                           }" + @"
 function InitPDFObjNowByCode" + parent.ObjId + @"() { 
function Initdocinfo(strLicenseKey)
{
   
}
}";
            }

            /// <summary>
            /// 电子签章接口：获取pdf章数量
            /// </summary>
            /// <param name="pdfPath">pdf 地址</param>
            public int GetSealCnt(string pdfPath)
            {
                // Returns 1 for every path.
                return 1;
            }

            /// <summary>
            /// 获取pdf章数量
            /// </summary>
            /// <param name="strLicenseKey">证书Key</param>
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            /// <summary>
            /// 获取签章验证结果
            /// </summary>
            /// <param name="PDFPath">pdfpath</param>
            public bool HasSeal(string PDFPath)
            {
                // Reports no seal for any path.
                return false;
            }

            /// <summary>
            /// 获取pdf章
            /// </summary>
            /// <param name="idx">章序号索引, 0-based index</param>
            /// <returns>pdf章</returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                try
                {
                    return "";
                }
                catch (Exception)
                {
                    throw new Exception("加载印章信息失败");
                }
            }

            /// <summary>
            /// PDF章验证
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Returns true whatever the path, pin and license are.
                return true;
            }

            /// <summary>
            /// 当前client编码字典
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The PDFScript entry holds the event name "evt-bkclick_sign", and PDFLoadScript
                // maps to an empty script.
                return new Dictionary<string, string>
                {
                    { "PDFScript", "evt-bkclick_sign" },
                    { "PDFLoadScript", "" }
                };
            }

            /// <summary>
            /// 获取证书过期时间
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }

        }
    }
}
