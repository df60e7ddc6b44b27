/*
 * Builds HTML and JavaScript text for three nested PDF display schemes of the EpDocShowCtl web
 * control, reading only the parent control's ID, ObjId, Guid, license and permission properties.
 * PDF99 emits browser-side stub functions that all return its quoted licenseCode. PDF100 emits an
 * object tag plus an init script that opens a LoadPDF function, which its OpenScript must follow
 * to close. PDF101 emits no object tag, and its open script drives a selfScan object through a
 * registration, rendering and dialog sequence. PDF100 and PDF101 also emit the same signer-name
 * helper script and share a server-side scan of a PDF file for a detached PKCS#7 signature entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SqlServer.Server;
using System.Runtime.CompilerServices;

using System.Runtime.InteropServices;
using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 非ActiveX的Pdf显示控件
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// Epoint自己的落款套红方案（12个PDF控件套红方案）
        /// </summary>
        public partial class PDF99 : AbstractDoc, IDocRenderer, IPdf
        {
            #region PDF控件实现
            /// <summary>
            /// 函数初始化脚本
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Emits one assignment per line, each replacing a method on the client object
                // named by parent.ID with a function that ignores its arguments and returns the
                // same constant.
                StringBuilder sb = new StringBuilder();
                // licenseCode is wrapped in single quotes without escaping, so a quote or
                // backslash in it would change the emitted script; with ID doc1 and licenseCode
                // abc the next line becomes doc1.GetFzrStr = function (){return 'abc';};.
                string curStr = "'" + licenseCode + "'";
                sb.AppendLine(parent.ID + ".GetFzrStr = function (){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetImgStr = function (idx, strLicenseKey){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetImgCnt = function (strLicenseKey){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetSealCnt = function (pdfPath){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".UpgradeInfo = function (){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".SetServerCfg = function (strServerAddr, strServerName, strServerPasword){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".HasSeal = function (PDFPath){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".SignCheck = function (pdfPath, pin, LicenseKey){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetCAInfo = function (){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetCertInfo = function (){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".GetQZEndTime = function (strLic){return " + curStr + ";};");
                sb.AppendLine(parent.ID + ".T_PDFSignInfo = function (){return " + curStr + ";};");
                return sb.ToString();
            }

            #endregion

            /// <summary>
            /// licenseCode set here is the value FunctionScript quotes into every stub.
            /// </summary>
            public PDF99()
            {
                IsH5 = true;
                licenseCode = "";
            }
        }

        #region Epoint演示(12个PDF控件演示方案)

        /// <summary>
        /// Epoint演示方案
        /// </summary>
        public class PDF100 : AbstractDoc, IPdf
        {
            /// <summary>
            /// 建立对象
            /// </summary>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Unit.ToString keeps the unit, so a 600px by 400px control yields width="600px"
                // height="400px", and PDFTip becomes the object's inner content.
                return "<object id=\"" + parent.ObjId + "\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\">" + parent.PDFTip + "</object>";
            }

            /// <summary>
            /// 控件相关初始化
            /// </summary>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // The function body and the if block opened here are left unclosed; OpenScript's
                // text supplies the closing braces, so the two strings must be concatenated in
                // that order.
                sb.Append("if(!EpDocShowCtl.LoadPDF){EpDocShowCtl.LoadPDF=function(a1,a2,a3){");
                if (parent.CanPrintFile)
                {
                    // The typeof checks skip the print settings when the object lacks a PrintSetup
                    // member or its Orientation is not a number, so no script error is raised
                    // there.
                    sb.Append("if(typeof(" + parent.ObjId + ".PrintSetup)=='object' && typeof("
                        + parent.ObjId + ".PrintSetup.Orientation)=='number'){" + parent.ObjId + ".PrintSetup.Orientation=2;" + parent.ObjId + ".PrintSetup.PerPrintNumberOfPage = 2;}");
                }
                else
                {
                    sb.Append(parent.ObjId + ".IsPrint = false;");
                }
                // Both keys go inside double quotes without escaping, so they must not contain a
                // double quote, backslash or line break.
                sb.Append(parent.ObjId + ".LicenseKeyX = \"" + parent.LicenseKeyX + "\";");
                sb.Append(parent.ObjId + ".LicenseKey = \"" + parent.LicenseKey + "\";");
                if (!parent.CanSignFile)
                {
                    sb.Append(parent.ObjId + ".IsSeal=false;");
                }

                // Append adds no line breaks of its own, so this removal only affects line breaks
                // inside the parent property values.
                return sb.ToString().Replace(Environment.NewLine, "") //替换回车
                    .Replace("zzz", ""); //替换日期中的双引号
            }

            /// <summary>
            /// 打开文档
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // The first two braces close the LoadPDF function and if block opened by
                // InitScript, and both branches call LoadPDF on EpDocShowCtl.PdfObj; strDocUrl and
                // nRightFlag are not declared here, so the surrounding script must define them.
                return "EpDocShowCtl.PdfObj.LoadPDF(strDocUrl,0,nRightFlag);};}else{EpDocShowCtl.PdfObj.LoadPDF(strDocUrl,1,nRightFlag);}";
            }

            /// <summary>
            /// 关闭文档
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "EpDocShowCtl.PdfObj.FileClose();";
            }

            /// <summary>
            /// 保存签章
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Only the two PDFSignStatus calls are wrapped in try/catch, so their failures are
                // ignored, while an exception from SaveFile ends the script before the second
                // status call.
                return "try{" + parent.ObjId + ".PDFSignStatus(202);}catch(e){}" +
                       parent.ObjId + ".SaveFile();try{" + parent.ObjId + ".PDFSignStatus(203);}catch(e){}";
            }

            #region 函数
            /// <summary>
            /// 函数初始化脚本
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // parent.Guid is inserted as raw script text, not as a quoted string, so it must
                // be the name of a variable or an expression valid in the page.
                sb.AppendLine(parent.ID + ".GetFzrStr = function (){return CoType.sign(" + parent.Guid + ");}");
                sb.AppendLine(parent.ID + ".BF = function (){return SealHand.BF(" + parent.Guid + ");}");
                sb.AppendLine(parent.ID + ".BF = function (){return SealHand.BF(" + parent.Guid + ");}");
                sb.AppendLine("var SealHand = {");
                // The parameter c is never read; BF always inspects the object named by
                // parent.Guid, returning an empty string when that object is null, undefined,
                // empty or lacks a TraceData member.
                sb.AppendLine("  BF: function (c){");
                sb.AppendLine("    if (null == " + parent.Guid + " || undefined == " + parent.Guid + " || \"\" == " + parent.Guid + ")");
                sb.AppendLine("      return \"\";");
                sb.AppendLine("    if (typeof(" + parent.Guid + ".TraceData) == \"undefined\")");
                sb.AppendLine("      return \"\";");
                // A TraceData that exists but is null is also turned into an empty string.
                sb.AppendLine("    var a = null == " + parent.Guid + ".TraceData ? \"\" : " + parent.Guid + ".TraceData;");
                sb.AppendLine("    return a;");
                sb.AppendLine("  }");
                sb.AppendLine("}");
                sb.AppendLine("var CoType = {");
                // Returns a signer name only when f.SignStyle equals 1; any other style gives an
                // empty string.
                sb.AppendLine("  sign: function (f){");
                sb.AppendLine("        var c = \"\";");
                sb.AppendLine("        if(f.SignStyle == 1){");
                sb.AppendLine("            if (!f) {");
                sb.AppendLine("                return \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("            var tracedata = SealHand.BF(f);");
                // For SealIdType values other than "4" and "5" an empty trace string returns
                // early; for those two types the checks are skipped and the string goes straight
                // to eval.
                sb.AppendLine("            if (f.SealIdType != \"4\" && f.SealIdType != \"5\"){");
                sb.AppendLine("            if (!tracedata) {");
                sb.AppendLine("                return \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("            if (f.Action.toLowerCase() != \"modifysign\"){");
                sb.AppendLine("                if (tracedata.length <= 0) {");
                sb.AppendLine("                    return \"\";");
                sb.AppendLine("                }");
                sb.AppendLine("            }");
                sb.AppendLine("            }");
                // The trace text is evaluated as a script expression assigned to a, and var
                // hoisting makes a visible in the try block; if reading Name throws, the catch
                // yields an empty string.
                sb.AppendLine("            eval(\"var a =\" + tracedata);");
                sb.AppendLine("            try {");
                sb.AppendLine("                c = a.Name;");
                sb.AppendLine("            }");
                sb.AppendLine("            catch (g) {");
                sb.AppendLine("                c = \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("         }else{");
                sb.AppendLine("                c = '';");
                sb.AppendLine("         }");
                sb.AppendLine("        return c;");
                sb.AppendLine("    }");
                sb.AppendLine("}");

                return sb.ToString();
            }

            /// <summary>
            /// 创建JS对象
            /// </summary>
            /// <returns></returns>
            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder on every call.
                StringBuilder sb = new StringBuilder();

                return sb;
            }

            /// <summary>
            /// 模板是否存在证书信息?
            /// </summary>
            /// <param name="PDFPath">服务器模板PDF文件全路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Reports whether the file's text contains the signature marker, and never throws
                // to the caller.
                bool rltBool = false;

                StreamReader strmreader = null;

                try
                {
                    // StreamReader decodes the raw PDF bytes as text, which is enough because the
                    // searched marker is plain ASCII.
                    strmreader = new StreamReader(PDFPath);
                    string curLine;
                    while ((curLine = strmreader.ReadLine()) != null)
                    {
                        // Matches only when this exact text, with one space between the two names,
                        // sits within a single line; the first match stops the scan.
                        if (curLine.Contains("/SubFilter /adbe.pkcs7.detached"))
                        {
                            rltBool = true;
                            break;
                        }
                    }
                    return rltBool;

                }
                catch
                {
                    // A missing, unreadable or null path lands here and is reported the same as a
                    // file without the marker.
                    return false;
                }
                finally
                {
                    // The finally block runs after either return, so the reader is closed on every
                    // path that opened it.
                    if (strmreader != null)
                    {
                        strmreader.Close();
                    }
                    strmreader = null;
                }
            }

            /// <summary>
            /// 获取本地笔锋图片
            /// </summary>
            /// <param name="idx">序号</param>
            /// <param name="strLicenseKey">授权码</param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns an empty string whatever index and key are given.
                return "";
            }

            /// <summary>
            /// 获取PDF文件中的签章信息
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> returnDic = new Dictionary<string, string>();              

                // Both keys are always present with empty values, so callers can index them
                // without a lookup check.
                returnDic.Add("SignsnStr", "");
                returnDic.Add("SignuserStr", "");

                return returnDic;
            }

            /// <summary>
            /// 证书到期时间
            /// </summary>
            /// <param name="strLic">证书序列号</param>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for any serial number.
                return "";
            }
            #endregion
        }
        #endregion

        #region 模版网(12个PDF控件演示方案)
        /// <summary>
        /// 模版网
        /// </summary>
        public partial class PDF101 : AbstractDoc, IPdf
        {
            /// <summary>
            /// 建立对象
            /// </summary>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Returns an empty string, so this scheme adds no object element to the page.
                StringBuilder sb = new StringBuilder();
                return sb.ToString();
            }

            /// <summary>
            /// 控件相关初始化
            /// </summary>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Opens the same unclosed LoadPDF function and if block as PDF100, but sets only
                // the seal flag; there are no print or license lines.
                sb.Append("if(!EpDocShowCtl.LoadPDF){EpDocShowCtl.LoadPDF=function(a1,a2,a3){");

                if (!parent.CanSignFile)
                {
                    sb.Append(parent.ObjId + ".IsSeal=false;");
                }
                return sb.ToString().Replace(Environment.NewLine, "") //替换回车
                    .Replace("zzz", ""); //替换日期中的双引号
            }

            /// <summary>
            /// 打开文档
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // The emitted script branches on strDocUrl, init, checkfingersn and a selfScan
                // object, none of which it declares, so the page must supply them.
                StringBuilder sb = new StringBuilder();

                // A non-empty strDocUrl calls exit(); everything after the else runs only when
                // strDocUrl is empty.
                sb.Append("if(strDocUrl.length>0){");
                sb.Append(" exit();");
                sb.Append("}else{;");

                sb.Append("init();;");
                sb.Append("if(checkfingersn){;");

                // The read result is kept in zgs and used only when its length exceeds 5;
                // otherwise setlogmsginfo is called with a fixed code.
                sb.Append("var zgs = selfScan.ReadAsNv12Cpl2(false, 640, 480,30); /*亮都比较高*/");
                sb.Append("if (zgs.length > 5) {;");
                // When PullTz fails, a message box is shown and the emitted code returns false,
                // skipping the render step.
                sb.Append("    if (!selfScan.PullTz(getregCommStr())){");
                sb.Append("        MessageBox('注册失败！');");
                sb.Append("        return false");
                sb.Append("    }");
                sb.Append("    else{;");
                // Each backslash is written four times in C#, so the script literal holds two and
                // the runtime string holds one; getTimeByMillisend makes the file name differ per
                // call.
                sb.Append("        var filepath = 'D:\\\\CXSignpdf\\\\DismyPDFCpl' + getTimeByMillisend()  + '.pdf';");
                sb.Append("        var _pdftitle = '<图文混排请客函>';");
                sb.Append("        var _startpage = 1;");
                sb.Append("        var _endpage = 1;");

                // LruPdfWt runs only after CiWei succeeds for pages 1 to 1, and ShowDialog runs
                // only after LruPdfWt succeeds; a LruPdfWt failure logs a fixed code instead.
                sb.Append("        if (selfScan.CiWei(_startpage, _endpage, 1, 0)) {");
                sb.Append("            if (selfScan.LruPdfWt(zgs,0,0,0,0,0,0,filepath,0,_pdftitle)){");
                sb.Append("                console.log(\"图文混排 OK\");");
                sb.Append("                ShowDialog(selfScan.GetSessID(), 10, filepath);  ");
                sb.Append("            }");
                sb.Append("            else {");;
                sb.Append("                setlogmsginfo('32123');");
                sb.Append("            };");
                sb.Append("        };");
                sb.Append("    }");
                sb.Append("}else{;");
                sb.Append("    setlogmsginfo('2012.0321.01'); ");
                sb.Append("}");

                sb.Append("}else{;");
                sb.Append("var filepath = 'D:\\\\CXSignpdf\\\\DismyPDFCpl' + getTimeByMillisend()  + '.pdf';");
                // In the branch where checkfingersn is false, HandSignCrt is called before
                // registration, and the dialog opens only if PullTz succeeds.
                sb.Append("selfScan.HandSignCrt(116,true,true,220,88);/*添加手机版边框*/;; ");

                sb.Append("if (selfScan.PullTz(getregCommStr())){");
                // filepath here is the one declared two statements above in this same branch.
                sb.Append("    selfScan.SetDespathSendToMisc(DefHd(),'0','','',filepath,0,100,100,'1','0',1);");
                sb.Append("    ShowDialog(selfScan.GetSessID(), 10, filepath);  ");
                sb.Append("}");
                sb.Append("else{");
                sb.Append("   setlogmsginfo('registInter fail'); ");
                sb.Append("}");
                // The string ends with more closing braces than it opens, so it relies on blocks
                // left open by script emitted before it, such as the one InitScript starts.
                sb.Append("};");
                sb.Append("};");
                sb.Append("};");
                
                return sb.ToString();
            }

            /// <summary>
            /// 关闭文档
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Returns an empty string, so closing a document emits no script for this scheme.
                return "";
            }

            /// <summary>
            /// 保存签章
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Same sequence as PDF100.SignEvent: status calls guarded by try/catch around an
                // unguarded SaveFile.
                return "try{" + parent.ObjId + ".PDFSignStatus(202);}catch(e){}" +
                       parent.ObjId + ".SaveFile();try{" + parent.ObjId + ".PDFSignStatus(203);}catch(e){}";
            }

            #region 函数
            /// <summary>
            /// 函数初始化脚本
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // GetFzrStr returns whatever the global DoGetSaomiao returns; this script does not
                // define it, so the page must.
                sb.AppendLine(parent.ID + ".GetFzrStr = function (){return DoGetSaomiao();}");
                // This assignment comes before the `SealHand` object literal; `SealHand` is looked
                // up only when `BF` is called.
                sb.AppendLine(parent.ID + ".BF = function (){return SealHand.BF(" + parent.Guid + ");}");
                sb.AppendLine("var SealHand = {");
                sb.AppendLine("  BF: function (c){");
                // As in PDF100, parent.Guid is emitted unquoted and BF ignores its parameter c.
                sb.AppendLine("    if (null == " + parent.Guid + " || undefined == " + parent.Guid + " || \"\" == " + parent.Guid + ")");
                sb.AppendLine("      return \"\";");
                sb.AppendLine("    if (typeof(" + parent.Guid + ".TraceData) == \"undefined\")");
                sb.AppendLine("      return \"\";");
                sb.AppendLine("    var a = null == " + parent.Guid + ".TraceData ? \"\" : " + parent.Guid + ".TraceData;");
                sb.AppendLine("    return a;");
                sb.AppendLine("  }");
                sb.AppendLine("}");
                sb.AppendLine("var CoType = {");
                sb.AppendLine("  sign: function (f){");
                sb.AppendLine("        var c = \"\";");
                // The CoType.sign body is identical to PDF100's, so a change to the name
                // extraction must be made in both classes.
                sb.AppendLine("        if(f.SignStyle == 1){");
                sb.AppendLine("            if (!f) {");
                sb.AppendLine("                return \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("            var tracedata = SealHand.BF(f);");
                sb.AppendLine("            if (f.SealIdType != \"4\" && f.SealIdType != \"5\"){");
                sb.AppendLine("            if (!tracedata) {");
                sb.AppendLine("                return \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("            if (f.Action.toLowerCase() != \"modifysign\"){");
                sb.AppendLine("                if (tracedata.length <= 0) {");
                sb.AppendLine("                    return \"\";");
                sb.AppendLine("                }");
                sb.AppendLine("            }");
                sb.AppendLine("            }");
                // For SealIdType "4" or "5" the trace text reaches eval without the empty checks
                // above.
                sb.AppendLine("            eval(\"var a =\" + tracedata);");
                sb.AppendLine("            try {");
                sb.AppendLine("                c = a.Name;");
                sb.AppendLine("            }");
                sb.AppendLine("            catch (g) {");
                sb.AppendLine("                c = \"\";");
                sb.AppendLine("            }");
                sb.AppendLine("         }else{");
                sb.AppendLine("                c = '';");
                sb.AppendLine("         }");
                sb.AppendLine("        return c;");
                sb.AppendLine("    }");
                sb.AppendLine("}");

                return sb.ToString();
            }

            /// <summary>
            /// 创建JS对象
            /// </summary>
            /// <returns></returns>
            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();

                return sb;
            }

            /// <summary>
            /// 模板是否存在证书信息?
            /// </summary>
            /// <param name="PDFPath">服务器模板PDF文件全路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Same line-by-line marker scan as PDF100.HasSeal; a change to the marker text
                // must be made in both.
                bool rltBool = false;

                StreamReader strmreader = null;

                try
                {
                    // The file is decoded as text, and the ASCII marker is still found in binary
                    // PDF content.
                    strmreader = new StreamReader(PDFPath);
                    string curLine;
                    while ((curLine = strmreader.ReadLine()) != null)
                    {
                        if (curLine.Contains("/SubFilter /adbe.pkcs7.detached"))
                        {
                            rltBool = true;
                            break;
                        }
                    }
                    return rltBool;

                }
                catch
                {
                    // Any exception, including a missing or null path, is reported as false.
                    return false;
                }
                finally
                {
                    // Runs after either return, so the reader is closed whenever it was opened.
                    if (strmreader != null)
                    {
                        strmreader.Close();
                    }
                    strmreader = null;
                }
            }
            #endregion
        }
        #endregion
    }
}
