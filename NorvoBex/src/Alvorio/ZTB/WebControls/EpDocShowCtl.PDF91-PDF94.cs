/*
 * Nested viewer variants of the control, each deriving from AbstractDoc, turn the parent
 * EpDocShowCtl's flags (print, sign, mask, toolbar, zoom, rotation, open/close) into HTML markup
 * and JavaScript text for the page, and return that text as strings. PDF91, PDF92 and PDF93 each
 * emit global variables named with the parent's ID as a prefix, and each maps the same flags
 * slightly differently. PDF92 reads a download URL from app settings once, at construction, and
 * reuses it in its markup and open script. PDF93 also implements IPdf with server-side helpers: a
 * line scan of a file for a marker, and an off-screen WinForms host for an ActiveX control that
 * reads an image string, whose segments are then counted. PDF94 adds nothing to AbstractDoc.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Runtime.InteropServices;
using log4net;

using System.Data.SqlTypes;
using System.Windows.Forms;

using System.Drawing;
using System.IO;
namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// EpDocShowCtl为一个PDF的浏览控件
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF91 : AbstractDoc
        {
            /// <summary>
            /// 打开文件
            /// </summary>
            public override string OpenScript()
            {
                // Returns only the call text; the OpenFile function itself must already exist in
                // the page script for this to run.
                return "OpenFile()";
            }

            /// <summary>
            /// 关闭文件
            /// </summary>
            public override string CloseScript()
            {
                return "CloseFile()";
            }
            /// <summary>
            /// 签章事件
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {

                // The same element reference is passed twice, looked up through the IE-style
                // document.all collection; for ObjId "pdf1" the result is
                // "DoSign(document.all.pdf1,document.all.pdf1,0,1);".
                return "DoSign(document.all." + parent.ObjId + ",document.all." + parent.ObjId + ",0,1);";
            }

            /// <summary>
            /// 获取js脚本
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each line emits a global JavaScript assignment whose name is the control ID plus
                // a suffix, so that several controls on one page keep separate variables; with ID
                // "Doc1" and UseMask true, the next-but-three line gives "Doc1_ShowMask=true;".
                StringBuilder FunctionScriptBuilder = new StringBuilder();
                FunctionScriptBuilder.AppendLine(parent.ID + "_Temp=\"\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_hSign=0;");

                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMask=" + (parent.UseMask ? "true" : "false") + ";");
                // The mapping is inverted: the mask password flag is true exactly when
                // CanOpenCloseFile is false.
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMaskPassWord=" + (parent.CanOpenCloseFile ? "false" : "true") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowToolBar=" + (parent.UseToolBar ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowZoom=" + (parent.UseZoom ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowRotation=" + (parent.UseRotation ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowPrint=" + (parent.CanPrintFile ? "true" : "false") + ";");

                FunctionScriptBuilder.AppendLine(parent.ID + "_Use_ZWSign=" + (parent.CanSignFile ? "true" : "false") + ";");
                // For this variant the seal count is always written as 1, whatever the parent
                // settings.
                FunctionScriptBuilder.AppendLine(parent.ID + "_SealCnt=1;");
                // The toolbar function is called last, after all the assignments above, so that
                // the globals it may read are already set when the script runs top to bottom.
                FunctionScriptBuilder.AppendLine("EpDocShowCtl_PDF91_ToolBarScript();");


                return FunctionScriptBuilder.ToString();
            }

            /// <summary>
            /// ocx对位的变量
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                // Nothing is appended, so callers always receive an empty builder.
                StringBuilder sb = new StringBuilder();


                return sb;
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns a fixed one-element array string whatever the index or key; this agrees
                // with GetImgCnt below reporting 1.
                return "[\"1\"]";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                // Always 1; the license key is not consulted.
                return 1;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Every call reports success, whatever the path, PIN or key.
                return true;
            }
            /// <summary>
            /// Ocx用不到这个方法，直接返回空
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// <summary>
        /// Unlike PDF91 this variant renders its own object markup and an init script, and it opens
        /// the document from a configured URL.
        /// </summary>
        public class PDF92 : AbstractDoc
        {
            private string pdfSourceUrl;
            /// <summary>
            /// Ocx是否为H5版
            /// </summary>
            public bool IsH5 = false;

            public PDF92()
            {
                // Read from appSettings once per instance; if the key is absent the field is null,
                // and string concatenation then inserts it as an empty string.
                pdfSourceUrl = ConfigurationManager.AppSettings["PDF92DownUrl"];
            }

            /// <summary>
            /// 创建控件
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The object is hidden by inline style (display none, zero size) even though its
                // width and height attributes come from the Unit values, e.g. "600px"; the embed
                // carries the configured download URL.
                return @"<object xmlns:ime=""http://www.microsoft.com/ime/"" border=""0"" width=""" + Width.ToString() + @""" height=""" + Height.ToString() + @""" style=""display: none; width: 0; height: 0"">"
                    + @"<embed type=""application/pdf-plugin"" version=""0.4.2.1"" import=""piedPiperPDF9.dll"" downurl=""" + pdfSourceUrl + @""" />"
                    + "</object>";
            }

            /// <summary>
            /// 初始化ocx运行环境
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();

                // Both branches write an explicit value, so the plugin's print and sign switches
                // are always set, unlike PDF93 which writes only the false case.
                if (parent.CanPrintFile)
                {
                    sb.Append("PPDF92.ShowPrint=true;");
                }
                else
                {
                    sb.Append("PPDF92.ShowPrint=false;");
                }

                if (parent.CanSignFile)
                {
                    sb.Append("PPDF92.SignEnabled=true;");
                }
                else
                {
                    sb.Append("PPDF92.SignEnabled=false;");
                }

                string ProID = "";
                // BZTCodeParam is treated as a JSON object of string pairs; for '{"标段编号":"A01"}'
                // the output gains PPDF92.BZTCodeParam="标段编号=A01";.
                if (parent.BZTCodeParam != "")
                {
                    Dictionary<string, string> CodeDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    // When the key is missing nothing is appended and ProID stays empty.
                    if (CodeDic.ContainsKey("标段编号"))
                    {
                        ProID = CodeDic["标段编号"];
                        sb.Append("PPDF92.BZTCodeParam=\"标段编号=" + ProID + "\";");
                    }
                }

                // Append adds no line breaks itself, so this stripping of CRLF and tabs only
                // affects values taken from BZTCodeParam, keeping the emitted script on one line.
                return sb.ToString().Replace("\r\n", "").Replace("\t", "  ");
            }

            /// <summary>
            /// 打开pdf
            /// </summary>
            public override string OpenScript()
            {
                // The configured URL is embedded in quotes together with the second argument 2; a
                // null URL yields an empty first argument.
                return "PPDF92.Open(\"" + pdfSourceUrl + "\",2); ";
            }
            /// <summary>
            /// 关闭pdf
            /// </summary>
            public override string CloseScript()
            {
                // No close script is produced for this variant.
                return "";
            }

            /// <summary>
            /// 增加功能js处理
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Compared with PDF91 this adds the macro flag, a fixed runtime key and several
                // extra globals, sets the seal count to 0 and does not call a toolbar function.
                StringBuilder FunctionScriptBuilder = new StringBuilder();

                FunctionScriptBuilder.AppendLine(parent.ID + "_IncludeMacros=" + (parent.CanCheckMcr ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMask=" + (parent.UseMask ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMaskPassWord=" + (parent.CanOpenCloseFile ? "false" : "true") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowToolBar=" + (parent.UseToolBar ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowZoom=" + (parent.UseZoom ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowRotation=" + (parent.UseRotation ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowPrint=" + (parent.CanPrintFile ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_RunTimeKey=\"ProUseKey\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SignGet=1;");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SignSet=1;");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ss=\"\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_PreTip=\"请调用关闭文件\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_strLic=\"\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_BackDocID=\"-1\";");

                // The spaces around "=" are harmless in JavaScript; these three lines match those
                // emitted by PDF93.
                FunctionScriptBuilder.AppendLine(parent.ID + "_Use_ZWSign = " + (parent.CanSignFile ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SealCnt = 0;");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ZWPosMax = 0;");
                return FunctionScriptBuilder.ToString();
            }

            /// <summary>
            /// 签章动作
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Signing produces no script for this variant.
                return "";
            }
        }

        /// <summary>
        /// 发布版本PDFOcx
        /// </summary>
        public class PDF93 : AbstractDoc, IPdf
        {
            /// <summary>
            /// ANSI marshalling converts the .NET strings to single-byte text; the StringBuilder
            /// acts as a writable output buffer, and its Capacity bounds how much the native side
            /// can return.
            /// </summary>
            [DllImport("HWPostil.ocx", CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);

            #region IPdf 成员
            /// <summary>
            /// 初始化ocx
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The object gets ObjId as its id, and the inline script writes PDFTip into the
                // element "readdetail"; the null check and try/catch let pages without that
                // element load without a script error.
                return "<object  border=\"0\" id=\"" + parent.ObjId + "\" width=\"" + Width + "\" height=\"" + Height +
                        "\" style=\"display: none; width: 0; height: 0\"></object>" +
                        "<script type=\"text/javascript\">try{var readdetail = document.getElementById(\"readdetail\");if (readdetail != null) readdetail.innerHTML = \"" +
                        parent.PDFTip + "\";}catch(e){}</script>";
            }

            /// <summary>
            /// 初始化ocx运行环境
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder result = new StringBuilder();

                // Declared at script level so that later page functions can share them; they stay
                // undefined unless the block below assigns them.
                result.AppendLine("var docAssistOcx;");
                result.AppendLine("var readdetailtype;");
                result.AppendLine("var readdetail;");
                // The two element lookups happen only when opening and closing are not allowed.
                if (!parent.CanOpenCloseFile)
                {
                    result.AppendLine("try {");
                    result.AppendLine("readdetailtype = document.getElementById(\"readdetailtype\");");
                    result.AppendLine("readdetail = document.getElementById(\"readdetail\");");
                    result.AppendLine("} catch (e) {");
                    result.AppendLine("}");
                }
                // Only the restrictive values are written; when printing or signing is allowed
                // nothing is emitted and the object keeps its own default.
                if (!parent.CanPrintFile)
                {
                    result.AppendLine("PPDF93.ShowPrint=false;");
                }
                if (!parent.CanSignFile)
                {
                    result.AppendLine("PPDF93.SignEnabled=false;");
                }
                // The error handler is attached through named access on document, so it depends on
                // an element reachable as document.PDF93 at the time this runs.
                result.AppendLine("document.PDF93.onerror=function(){");
                result.AppendLine("console.error('控件加载失败')");
                result.AppendLine("}");
                return result.ToString();
            }

            /// <summary>
            /// 打开pdf
            /// </summary>
            public override string OpenScript()
            {
                return "OpenFile();";
            }
            /// <summary>
            /// 关闭pdf
            /// </summary>
            public override string CloseScript()
            {
                // Closing is done by calling the page function with false rather than by a
                // dedicated close call.
                return "CheckDocAssistInit(false);";
            }

            /// <summary>
            /// 增加功能js处理
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Same output as PDF92's FunctionScript except that the _ss, _PreTip, _strLic and
                // _BackDocID globals are not emitted.
                StringBuilder FunctionScriptBuilder = new StringBuilder();

                FunctionScriptBuilder.AppendLine(parent.ID + "_IncludeMacros=" + (parent.CanCheckMcr ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMask=" + (parent.UseMask ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowMaskPassWord=" + (parent.CanOpenCloseFile ? "false" : "true") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowToolBar=" + (parent.UseToolBar ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowZoom=" + (parent.UseZoom ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowRotation=" + (parent.UseRotation ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ShowPrint=" + (parent.CanPrintFile ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_RunTimeKey=\"ProUseKey\";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SignGet=1;");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SignSet=1;");

                FunctionScriptBuilder.AppendLine(parent.ID + "_Use_ZWSign = " + (parent.CanSignFile ? "true" : "false") + ";");
                FunctionScriptBuilder.AppendLine(parent.ID + "_SealCnt = 0;");
                FunctionScriptBuilder.AppendLine(parent.ID + "_ZWPosMax = 0;");
                return FunctionScriptBuilder.ToString();
            }
            public StringBuilder CreateJSObject()
            {
                // Always a new, empty builder.
                return new StringBuilder();
            }
            /// <summary>
            /// 签章动作
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Builds the same DoSign call text as PDF91.SignEvent.
                return "DoSign(document.all." + parent.ObjId + ",document.all." + parent.ObjId + ",0,1);";
            }

            /// <summary>
            /// 获取签章个数
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                // Constant 1; the path is not read.
                return 1;
            }
            /// <summary>
            /// 是否有章 
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                // Reads the file as text line by line and reports true at the first line
                // containing "SignatureEmbedded=1"; binary content is decoded too, but the ASCII
                // marker still matches.
                bool result = false;
                StreamReader SourceStream = null;
                try
                {
                    SourceStream = new StreamReader(PDFPath);
                    string strTemp;
                    while ((strTemp = SourceStream.ReadLine()) != null)
                    {
                        if (strTemp.Contains("SignatureEmbedded=1"))
                        {
                            result = true;
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    // Any failure, such as a missing or locked file, is reported as "no seal"
                    // rather than thrown.
                    return false;
                }
                finally
                {
                    // The reader is closed whether the scan matched, finished or failed.
                    if (SourceStream != null)
                    {
                        SourceStream.Close();
                    }
                    SourceStream = null;
                }
            }
            /// <summary>
            /// 获取加密图片字符串
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // The ActiveX wrapper needs a parent window before it can be created, so a
                // borderless form is shown far off-screen (-22000, -22000) and kept out of the
                // taskbar.
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {

                    AxHWPOSTILLib.AxHWPostil Hwp = new AxHWPOSTILLib.AxHWPostil();
                    //将控件添加到窗体上
                    f.Controls.Add((System.Windows.Forms.Control)Hwp);

                    // The idx and license key arguments are not passed on; the result comes only
                    // from this GetValueEx call, converted with ToString.
                    return Hwp.GetValueEx("SewerImageEx", 0, "", 0, "").ToString();
                }
                catch (Exception)
                {
                    // Any failure is replaced by a generic exception carrying only this message,
                    // so the inner cause is not kept.
                    throw new Exception("图片章检查出错");
                }
                finally
                {
                    // Disposing the form also disposes its child controls, including the hosted
                    // ActiveX wrapper.
                    f.Dispose();
                }
            }
            /// <summary>
            /// 获取加密图片数量
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                // Any exception, including the one rethrown by GetImgStr, makes this return 1
                // rather than 0.
                try
                {
                    string key = GetImgStr(0, strLicenseKey);
                    // An empty or null string counts as zero images.
                    if (string.IsNullOrEmpty(key)) { return 0; }
                    // Regex.Escape is needed because brackets are regex metacharacters;
                    // "[a][b][c]" splits on "][" into 3 parts, and "[a]" gives 1.
                    return Regex.Split(key, Regex.Escape("][")).Length;
                }
                catch { return 1; }
            }
            /// <summary>
            /// 判断章
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Always true, whatever the arguments.
                return true;
            }

            /// <summary>
            /// 获取PDF签章数据
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds a new dictionary on each call with the two fixed entries SignSN and Sign.
                return new Dictionary<string, string>
                {
                    {"SignSN", "SIGN_SN_PLACEHOLDER"},
                    {"Sign", "SIGN_DATA_PLACEHOLDER"}
                };
            }
            /// <summary>
            /// 获取证书有效日期
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                // Always an empty string for this variant.
                return "";
            }
            #endregion
        }

        /// <summary>
        /// Declares no members, so all behaviour comes from AbstractDoc.
        /// </summary>
        public class PDF94 : AbstractDoc
        {
        }
    }
}
