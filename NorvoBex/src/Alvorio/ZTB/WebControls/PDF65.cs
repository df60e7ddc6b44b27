/*
 * Builds the HTML object tag and script fragments for a PDF viewer variant of EpDocShowCtl whose
 * classid is the file name BDocShowCtrl.ocx rather than a clsid value. The constructor reads the
 * CTSSHZCServer app setting and sets ViewerPath. CreateObjScript writes ViewerPath as the classid,
 * and OpenScript passes it to doc.OpenFile. InitScript turns the parent's print and sign flags
 * into script assignments and forwards a BZTCode value from the parent's BZTCodeParam JSON to
 * SetControlParam. FunctionScript and SignEvent emit page functions named after parent.ID and an
 * OnSignCallBack handler keyed on parent.ObjId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.Management;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// PDF.NET 6.0
        /// </summary>
        public class PDF65 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            public bool IsH5 = false;
            private string ViewerPath;
            private string AppSettingValue;
            /// <summary>
            /// The setting is read once, at construction; CreateObjScript and InitScript test only
            /// the stored AppSettingValue.
            /// </summary>
            public PDF65()
            {
                ViewerPath = "BDocShowCtrl.ocx";
                AppSettingValue = System.Configuration.ConfigurationManager.AppSettings["CTSSHZCServer"];
            }
            /// <summary>
            /// 创建对象
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                if (!string.IsNullOrEmpty(AppSettingValue)) {
                    ViewerPath = "BDocShowCtrl.ocx";
                }
                // The tag carries no id attribute, unlike PDF64 and PDF66, and its classid is the
                // ViewerPath file name.
                return "<object name=\"EpDocCtl.Doc\" Width=\"" + Width.ToString() + "\" Height=\"" + Height.ToString() + "\""
                    + " classid=\"" + ViewerPath + "\">" +
            "<param name=\"_Version\" value=\"65536\" />" +
             "<param name=\"_ExtentX\" value=\"6350\" />" +
            "<param name=\"_ExtentY\" value=\"6350\" />" +
            "<param name=\"_StockProps\" value=\"0\" /></object>";
            }
            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder logStr = new StringBuilder();
                // Each flag becomes a literal assignment; e.g. CanPrintFile false with CanSignFile
                // true gives "doc.EnablePrint = false;" followed by "doc.EnableSign = true;".
                if (parent.CanPrintFile)
                {
                    logStr.AppendLine("doc.EnablePrint = true;");                    
                }
                else {
                    logStr.AppendLine("doc.EnablePrint = false;");      
                }
                if (parent.CanSignFile)
                {
                    logStr.AppendLine("doc.EnableSign = true;");
                }
                else
                {
                    logStr.AppendLine("doc.EnableSign = false;"); 
                }
                string sBZTCode = "";
                // A non-empty BZTCodeParam must be a JSON object; e.g. {"BZTCode":"A1"} gives
                // sBZTCode "A1". An object without a BZTCode key leaves it empty, and text that is
                // not a JSON object makes DeserializeObject throw out of InitScript.
                if (parent.BZTCodeParam != "")
                {
                    Dictionary<string, string> dt = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    if (dt.ContainsKey("BZTCode"))
                    {
                        sBZTCode = dt["BZTCode"];
                    }
                }
                string tempBZTCode = "BDocShowCtrl.ocx";
                if (!string.IsNullOrEmpty(AppSettingValue))
                {
                    tempBZTCode = "BDocShowCtrl.ocx";
                }
                // Handwriting is always switched off. sBZTCode is placed between double quotes
                // unchanged, so an empty value yields SetControlParam("BDocShowCtrl.ocx", "").
                logStr.Append( "doc.EnableHandWriting = false;"+"doc.SetControlParam(\""+tempBZTCode+"\", \"" + sBZTCode + "\");");


                return logStr.ToString().Replace("&#39;", "'").Replace("&lt;", "<");
            }
            /// <summary>
            /// 打开脚本
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Unlike PDF64, OpenFile receives ViewerPath as its argument, which holds
                // BDocShowCtrl.ocx after construction.
                return "    doc.OpenFile(\"" + ViewerPath + "\");break;";
            }
            /// <summary>
            /// 关闭脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {

                // Only closes the file; no event handlers are detached here.
                return "doc.CloseFile();break;";
            }
            /// <summary>
            /// 子类实现盖章事件
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // OnSignCallBack is set to a function that passes its ret argument on to
                // ObjId_OnSign when the control raises the sign callback.
                return "<SCRIPT language=\"JavaScript\" >" + parent.ObjId + ".OnSignCallBack = function(ret){ return " + parent.ObjId + "_OnSign(ret); };" +
            "</SCRIPT>";
            }
            /// <summary>
            /// 通用函数
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Emits the same set of page functions as PDF64, but _CertDoSign calls DoSign with
                // parent.ObjId as a quoted string, and _AddKeyWordSign shows an alert instead of
                // signing.
                System.Text.StringBuilder logStr = new StringBuilder();
                logStr.AppendLine("function " + parent.ID + "_OpenFile( FilePath )");
                logStr.AppendLine("{");
                logStr.AppendLine("	" + parent.ID + ".OpenFile(FilePath);");
                logStr.AppendLine("	return 0;");
                logStr.AppendLine("}");
                logStr.AppendLine("function " + parent.ID + "_CloseFile()");
                logStr.AppendLine("{");
                logStr.AppendLine("	" + parent.ID + ".CloseFile();");
                logStr.AppendLine("	return 0;");
                logStr.AppendLine("}");
                logStr.AppendLine("function " + parent.ID + "_PrintFile()");
                logStr.AppendLine("{");
                logStr.AppendLine("	" + parent.ID + ".PrintFile();");
                logStr.AppendLine("	return 0;");
                logStr.AppendLine("}");
                logStr.AppendLine("function " + parent.ID + "_CertDoSign(CertID)");
                logStr.AppendLine("{");
                logStr.AppendLine("	" + parent.ID + ".DoSign('" + parent.ObjId + "');");
                logStr.AppendLine("	return 0;");
                logStr.AppendLine("}");

                logStr.AppendLine("function " + parent.ID + "_AddKeyWordSign(keyWord)");
                logStr.AppendLine("{");
                logStr.AppendLine("	alert(\"高拍仪功能暂不提供!\");");
                logStr.AppendLine("   	return 0;");
                logStr.AppendLine("}");

                logStr.AppendLine("function piliangsign()");
                logStr.AppendLine("{");
                logStr.AppendLine("   " + parent.ID + ".SignForAll(1,'');");
                logStr.AppendLine("   return 0;");
                logStr.AppendLine("}");
                return logStr.ToString();
            }
        }
    }
}
