/*
 * Builds the HTML and JavaScript text that the EpDocShowCtl web control emits for three document
 * kinds: IMG1 for images, and PDF1 and PDF2 for PDF viewers embedded as object elements. Each
 * nested class overrides AbstractDoc members. CreateObjScript returns markup, InitScript returns
 * setup statements, FunctionScript defines global functions prefixed with the parent control's ID,
 * and OpenScript and CloseScript return single calls. The parent supplies the ID, ObjId, PDFTip,
 * resource URLs and permission flags. PDF2 also inspects PDF files on the server for signatures,
 * either through a reflection-loaded library or by scanning the file as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration.Assemblies;
using System.Reflection;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class IMG1 : AbstractDoc
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                //控制父控件不能为空
                if (parent.Page == null)
                {
                    // With no hosting page, the imageReady field is cleared, so the branch below
                    // writes fixed root-relative script paths instead of calling GetResUrl.
                    imageReady = false;
                }

                // The output order matters: the jQuery and EpUI script tags come first, so later
                // scripts that may depend on them load after them.
                StringBuilder sb = new StringBuilder();
                //添加JS依赖
                sb.Append("<script src=\"" + parent.GetResUrl("/alvorio/uploader/strianfiles/js/JQuery1.7.2.js") + "\"></script>");
                sb.Append("<script src=\"" + parent.GetResUrl("/alvorio/uploader/strianfiles/js/EpUI.js") + "\"></script>");

                // The ready path adds the initNolicense and sso scripts and resolves every path
                // through GetResUrl. The fallback path emits only the event and no-license
                // scripts.
                if (imageReady)
                {
                    // Each tag's id is the control ID plus a suffix. For example, a control with
                    // ID "doc1" produces id "doc1_initNolicense", so several controls on one page
                    // get distinct tags.
                    sb.Append("<script EpType=\"docShow\" name=\"initNolicense\" id=\"" + parent.ID + "_initNolicense\" type=\"text/javascript\"  src=\"" + parent.GetResUrl("/AlvorioJsUI/EpWebUI/BelveLioControl/js/initNolicense.js") + "\"></script>");
                    sb.Append("<script EpType=\"docShow\" name=\"sso\" id=\"" + parent.ID + "_sso\" type=\"text/javascript\"  src=\"" + parent.GetResUrl("/AlvorioJsUI/EpWebUI/BelveLioControl/js/sso.js") + "\"></script>");
                    sb.Append("<script EpType=\"docShow\" name=\"EpDocShowEvent\" id=\"" + parent.ID + "_EpDocShowEvent\" type=\"text/javascript\"  src=\"" + parent.GetResUrl("/AlvorioJsUI/EpWebUI/BelveLioControl/js/EpDocShowEvent.js") + "\"></script>");
                    sb.Append("<script EpType=\"docShow\" name=\"EpDocShowNoLicense\" id=\"" + parent.ID + "_EpDocShowNoLicense\" type=\"text/javascript\"  src=\"" + parent.GetResUrl("/AlvorioJsUI/EpWebUI/BelveLioControl/js/EpDocShowNoLicense.js") + "\"></script>");
                }
                else
                {
                    // These src values are hard-coded site-root paths rather than GetResUrl
                    // results, so they only resolve when the scripts live at that root.
                    sb.Append("<script EpType=\"docShow\" name=\"EpDocShowEvent\" id=\"" + parent.ID + "_EpDocShowEvent\" type=\"text/javascript\"  src=\"/AlvorioJsUI/EpWebUI/BelveLioControl/js/EpDocShowEvent.js\"></script>");
                    sb.Append("<script EpType=\"docShow\" name=\"EpDocShowNoLicense\" id=\"" + parent.ID + "_EpDocShowNoLicense\" type=\"text/javascript\"  src=\"/AlvorioJsUI/EpWebUI/BelveLioControl/js/EpDocShowNoLicense.js\"></script>");
                }
                //--添加HTML
                sb.Append("<div EpType=\"docShow\"><div>");
                // Closes the empty inner div; the outer docShow div stays open until the last
                // append.
                sb.Append("</div>");
                // This overlay is pulled 160px above its container and given a very high z-index,
                // so the hint text sits over content drawn above the control.
                sb.Append(" <div style='position:absolute; top: -160px; left: 0px;z-index: 99999!important;' EpType=\"docShow\">");
                sb.Append("<span class=\"className1\">下滑至图片底部开始阅读</span>");
                sb.Append("</div>");
                // Closes the outer docShow div opened before the inner one, which balances the
                // markup.
                sb.Append("</div>");
                return sb.ToString();
            }

            /// <summary>
            /// The typeof guard calls EpDocShowOpenImg_TemporaryEncap only when the page has
            /// defined it, so opening an image never raises a missing-function error.
            /// </summary>
            public override string OpenScript()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("if( typeof EpDocShowOpenImg_TemporaryEncap == 'function' ){");
                sb.Append(" EpDocShowOpenImg_TemporaryEncap(); ");
                sb.Append("}");

                return sb.ToString();
            }

            /// <summary>
            /// The returned script does nothing until EpDocShowStatus equals 'initfinish'. Only
            /// then does it run lazyLoadImg and the three ID-prefixed helpers, in that order.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\r\n if( EpDocShowStatus != null && EpDocShowStatus == 'initfinish' ){ lazyLoadImg(); ");
                // Function names are built by concatenation. For ID "doc1" this line yields
                // "doc1_SetCursorDev(); ", which must match a function defined elsewhere under the
                // same prefix.
                sb.Append(parent.ID + "_SetCursorDev(); ");
                sb.Append(parent.ID + "_Image_Rotate(); ");
                sb.Append(parent.ID + "_Image_Scroll(); }\r\n");
                return sb.ToString();
            }

        }

        /// <summary>
        /// 以PDF控件形式提供在线显示PDF文件
        /// </summary>
        public partial class PDF1 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Width and Height are written through Unit.ToString(), so Unit.Pixel(600) appears as
            /// width="600px". PDFTip is inserted between single quotes in the _Text param.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<object classid=\"" + parent.ObjId + "\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\" align=\"middle\" codebase=\"\"><param name=\"_Version\" value=\"65537\"><param name=\"_ExtentX\" value=\"20690\">");
                sb.Append("<param name=\"_ExtentY\" value=\"16748\">");
                sb.Append("<param name=\"_StockProps\" value=\"0\">");
                sb.Append("<param name=\"_Text\" value='" + parent.PDFTip + "'>");
                sb.Append("</object>");
                return sb.ToString();
            }

            /// <summary>
            /// Returns only an empty statement and a line break, so code that concatenates init
            /// scripts still gets valid text for this document type.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(";\r\n");
                return sb.ToString();
            }

            /// <summary>
            /// Each line assigns a global function named parent.ID plus a suffix. Permission
            /// setters write straight to the object returned by EpDocShowGetTrueDocObject(). Page
            /// navigation goes through the shared EpDocShowPDF helpers with the 'embed' argument.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // _GetDocType lets client code tell PDF1 apart from PDF2, which returns "PDF2"
                // instead.
                sb.AppendLine(parent.ID + "_GetDocType = function(){ return \"PDF1\"; };");
                sb.AppendLine(parent.ID + "_SetCanSign = function( bCanSign ){ EpDocShowGetTrueDocObject().CanSignFile = bCanSign; };");
                sb.AppendLine(parent.ID + "_SetCanOpen = function( bCanOpen ){ EpDocShowGetTrueDocObject().CanOpenFile = bCanOpen; };");
                sb.AppendLine(parent.ID + "_SetCanPrint = function( bCanPrint ){ EpDocShowGetTrueDocObject().CanPrintFile = bCanPrint; };");
                sb.AppendLine(parent.ID + "_SetWindowMenu_HideMenu = function( bHideMenu ){ EpDocShowGetTrueDocObject().WindowMenu_HideMenu = bHideMenu; };");
                sb.AppendLine(parent.ID + "_SetCanMarkFile = function( bCanMark ){ EpDocShowGetTrueDocObject().CanMarkFile = bCanMark; };");
                sb.AppendLine(parent.ID + "_SetCanDoAllRedline = function( bCanDoAllRedline ){ EpDocShowGetTrueDocObject().CanDoAllRedline = bCanDoAllRedline; };");
                sb.AppendLine(parent.ID + "_DelAllRedline = function(){ EpDocShowGetTrueDocObject().DelAllRedline(1, 0); };");
                sb.AppendLine(parent.ID + "_GetDocName = function(){ return EpDocShowPDFGetDocName('embed'); };");
                sb.AppendLine(parent.ID + "_GetPageCount = function(){ return EpDocShowPDFGetPageCount(); };");
                sb.AppendLine(parent.ID + "_GotoNextPage = function(){ EpDocShowPDFGotoNextPage('embed'); };");
                sb.AppendLine(parent.ID + "_GotoPreviousPage = function(){ EpDocShowPDFGotoPreviousPage('embed'); };");
                sb.AppendLine(parent.ID + "_GotoSelectedPage = function( nPageNo ){ EpDocShowPDFGotoSelectedPage(nPageNo); };");

                return sb.ToString();
            }

            public override string OpenScript()
            {
                return "EpDocShowOpenPdf();";
            }

            public override string CloseScript()
            {
                return "EpDocShowClosePdf();";
            }

            /// <summary>
            /// For PDF1, HasSeal reports false for every path without reading the file.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Returns an empty string whatever the index and key.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            /// <summary>
            /// Builds a new two-entry table on each call: "EnforceableNo" holds a fixed literal and
            /// "signNo" an empty string.
            /// </summary>
            public Dictionary<String, String> T_PDFSignInfo()
            {
                Dictionary<String, String> table = new Dictionary<String, String>();
                table.Add("EnforceableNo", "2033-1-1");
                table.Add("signNo", "");

                return table;
            }

            /// <summary>
            /// Returns an empty string for any input.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// <summary>
        ///  以Object控件形式提供在线显示PDF文件
        /// </summary>
        public partial class PDF2 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Holds the HWImageConfig app setting as last read by InitScript. Each InitScript call
            /// overwrites it, and it stays "" until the first call.
            /// </summary>
            String configuredKey = "";

            /// <summary>
            /// 创建object脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="Width">控件宽度</param>
            /// <param name="Height">控件高度</param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Same object markup as PDF1, plus wmode set to transparent both as an attribute
                // and as a param.
                return "<object classid=\"" + parent.ObjId + "\" wmode=\"transparent\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\" align=\"middle\"><param name=\"wmode\" value=\"transparent\" />" + "<param name=\"_Version\" value=\"65537\"><param name=\"_ExtentX\" value=\"20690\"><param name=\"_ExtentY\" value=\"16748\"><param name=\"_StockProps\" value=\"0\"><param name=\"_Text\" value='" + parent.PDFTip + "'></object>";
            }

            /// <summary>
            /// 初始化PDF控件
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Every statement addresses the element by parent.ID through
                // document.getElementById and then its TrueDocObject, so it must run after that
                // element exists in the page.
                StringBuilder sb = new StringBuilder();
                //--设置打开文档
                if (parent.CanOpenCloseFile)
                {
                    // CanOpenFile follows CanOpenCloseFile on the parent, not a property named
                    // CanOpenFile.
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.CanOpenFile = true;\r\n");
                }
                else
                {
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.CanOpenFile = false;\r\n");
                }
                //---设置打印文档
                sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.CanPrintFile = " + parent.CanPrintFile.ToString() + ";\r\n");
                //--设置签章按钮
                sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.FormCanShowWithoutLicense = " + parent.CanSignFile.ToString() + ";\r\n");
                //--区分控件状态
                if (!parent.CanSignFile)
                {
                    //--无需授权鉴证
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.FormCanShowWithoutLicense = false;\r\n");
                }
                else
                {
                    //--无需授权鉴证
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.FormCanShowWithoutLicense = true;");
                }

                //添加设置文档的“是否允许显示批注”的状态的支持

                if (!parent.CanRemarkFile)
                {
                    // The CanRemarkFile statement is chosen by parent.CanRemarkFile and written as
                    // a literal true or false.
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.CanRemarkFile = false;");
                }
                else
                {
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.CanRemarkFile = true;" + ";\r\n");

                }

                //--读取手写图片配置
                configuredKey = System.Configuration.ConfigurationManager.AppSettings["HWImageConfig"];
                // The handwriting setup runs only when HWImageConfig is present and non-empty. It
                // sets the record image config with the fixed '0' and '51' arguments, hides the
                // window menu, and clears existing handwriting.
                if (!string.IsNullOrEmpty(configuredKey))
                {
                    // The configured value is placed between single quotes inside the script, so
                    // the Replace on the return line also affects it.
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.SetRecordImageConfig('" + configuredKey + "','0','51');");
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.SetWindowMenu_HideMenu(true);");
                    sb.Append("document.getElementById('" + parent.ID + "').TrueDocObject.SetClearAllHW();");
                }
                // A trailing line break ends the block, so the next script appended by the caller
                // starts on its own line.
                sb.Append("\r\n");
                // Turns "&amp;" back into "&" and "&#39;" back into a single quote across the
                // whole script. For example, a setting stored as "a&amp;b" is emitted as "a&b".
                return sb.ToString().Replace("&amp;", "&").Replace("&#39;", "'");
            }

            /// <summary>
            /// 功能脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // This builds a fuller function set than PDF1: a getter for each permission flag,
                // plus helpers for seals, handwriting and form visibility. Navigation helpers pass
                // 'object' instead of 'embed'.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(parent.ID + "_GetDocType = function(){ return \"PDF2\"; };");
                // Setting the sign flag also calls FormVisible(19, true) on the same object, so
                // both happen together in one call.
                sb.AppendLine(parent.ID + "_SetCanSign = function( bCanSign ){ EpDocShowGetTrueDocObject().CanSignFile = bCanSign; EpDocShowGetTrueDocObject().FormVisible( 19, true); };");
                sb.AppendLine(parent.ID + "_GetCanSign = function(){ return EpDocShowGetTrueDocObject().CanSignFile; };");
                sb.AppendLine(parent.ID + "_SetCanOpen = function( bCanOpen ){ EpDocShowGetTrueDocObject().CanOpenFile = bCanOpen; };");
                sb.AppendLine(parent.ID + "_GetCanOpen = function(){ return EpDocShowGetTrueDocObject().CanOpenFile; };");
                sb.AppendLine(parent.ID + "_SetCanPrint = function( bCanPrint ){ EpDocShowGetTrueDocObject().CanPrintFile = bCanPrint; };");
                sb.AppendLine(parent.ID + "_GetCanPrint = function(){ return EpDocShowGetTrueDocObject().CanPrintFile; };");
                sb.AppendLine(parent.ID + "_SetWindowMenu_HideMenu = function( bHideMenu ){ EpDocShowGetTrueDocObject().WindowMenu_HideMenu = bHideMenu; };");
                sb.AppendLine(parent.ID + "_GetWindowMenu_HideMenu = function(){ return EpDocShowGetTrueDocObject().WindowMenu_HideMenu; };");
                sb.AppendLine(parent.ID + "_SetCanMarkFile = function( bCanMark ){ EpDocShowGetTrueDocObject().CanMarkFile = bCanMark; };");
                sb.AppendLine(parent.ID + "_GetCanMarkFile = function(){ return EpDocShowGetTrueDocObject().CanMarkFile; };");
                sb.AppendLine(parent.ID + "_SetCanDoAllRedline = function( bCanDoAllRedline ){ EpDocShowGetTrueDocObject().CanDoAllRedline = bCanDoAllRedline; };");
                sb.AppendLine(parent.ID + "_GetCanDoAllRedline = function(){ return EpDocShowGetTrueDocObject().CanDoAllRedline; };");
                sb.AppendLine(parent.ID + "_DelAllRedline = function(){ EpDocShowGetTrueDocObject().DelAllRedline(3, 0); };");
                sb.AppendLine(parent.ID + "_SetCanRemarkFile = function( bCanRemark ){ EpDocShowGetTrueDocObject().CanRemarkFile = bCanRemark; };");
                sb.AppendLine(parent.ID + "_GetCanRemarkFile = function(){ return EpDocShowGetTrueDocObject().CanRemarkFile; };");
                sb.AppendLine(parent.ID + "_SetFormCanShowWithoutLicense = function( bCanShow ){ EpDocShowGetTrueDocObject().FormCanShowWithoutLicense = bCanShow; };");
                sb.AppendLine(parent.ID + "_SetCanDeleteSeal = function( bCanDelete ){ EpDocShowGetTrueDocObject().CanDeleteSeal = bCanDelete; };");
                // Uses the same '0' and '51' arguments as the server-side InitScript. The two call
                // sites must stay in step if either changes.
                sb.AppendLine(parent.ID + "_SetRecordImageConfig = function( sConfig ){ EpDocShowGetTrueDocObject().SetRecordImageConfig( sConfig, '0', '51'); };");
                sb.AppendLine(parent.ID + "_ClearAllHW = function(){ EpDocShowGetTrueDocObject().SetClearAllHW(); };");
                sb.AppendLine(parent.ID + "_FormVisible = function( nForm, bVisible ){ EpDocShowGetTrueDocObject().FormVisible( nForm, bVisible); };");
                sb.AppendLine(parent.ID + "_GetDocName = function(){ return EpDocShowPDFGetDocName('object'); };");
                sb.AppendLine(parent.ID + "_GotoNextPage = function(){ EpDocShowPDFGotoNextPage('object'); };");
                sb.AppendLine(parent.ID + "_GotoPreviousPage = function(){ EpDocShowPDFGotoPreviousPage('object'); };");
                sb.AppendLine(parent.ID + "_GetPageCount = function(){ return EpDocShowPDFGetPageCount(); };");
                sb.AppendLine(parent.ID + "_GotoSelectedPage = function( nPageNo ){ EpDocShowPDFGotoSelectedPage(nPageNo); };");
                return sb.ToString();
            }

            /// <summary>
            /// 打开PDF文档脚本
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                return "EpDocShowOpenPdf();";
            }

            /// <summary>
            /// 关闭PDF文档脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "EpDocShowClosePdf();";
            }

            /// <summary>
            /// Returns two script blocks bound through for/event attributes to the object with
            /// ObjId. OnSignFile triggers EpDocShowEvent_SealLoading and OnAfterSignFile triggers
            /// EpDocShowEvent_SealLoadFinish.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "<script for=\"" + parent.ObjId + "\" event=\"OnSignFile()\" > EpDocShowEvent_SealLoading();</script><script for=\"" + parent.ObjId + "\" event=\"OnAfterSignFile()\" > EpDocShowEvent_SealLoadFinish();</script>";
            }


            /// <summary>
            /// 创建JS对象脚本
            /// </summary>
            /// <returns></returns>
            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();
                return sb;
            }

            /// <summary>
            /// 获取印章数量方法
            /// </summary>
            /// <param name="pdfPath">PDF路径</param>
            /// <returns></returns>
            public int GetSealCnt(String pdfPath)
            {
                object Debao = null;
                int sealCnt = 0;
                try
                {
                    // Cuts the assembly's file path at its last backslash to leave its directory.
                    // For example, "C:\app\bin\x.dll" becomes "C:\app\bin".
                    string strMyPath = GetType().Assembly.Location;
                    strMyPath = strMyPath.Substring(0, strMyPath.LastIndexOf("\\"));
                    // When that yields an empty string, the WinForms application startup folder is
                    // used instead.
                    if (string.IsNullOrEmpty(strMyPath))
                    {
                        strMyPath = System.Windows.Forms.Application.StartupPath;
                    }
                    //验证PDF签名
                    Debao = System.Reflection.Assembly.LoadFile(strMyPath + @"\iSignature_PDF_API.dll").GetType("PDFControlAPI.PDFControlAPI").GetMethod("VerifyPDFSignature", new Type[] { typeof(System.String), typeof(System.Byte[]), typeof(System.Boolean) }).Invoke(null, new object[] { pdfPath, null, true });

                    // LstRurSignCerts is called on the returned object, and its result is cast to
                    // List<X509Certificate>. The certificate count is taken as the seal count, so
                    // a document with three signing certificates returns 3.
                    List<System.Security.Cryptography.X509Certificates.X509Certificate> lt = (List<System.Security.Cryptography.X509Certificates.X509Certificate>)(Debao.GetType().InvokeMember("LstRurSignCerts", System.Reflection.BindingFlags.InvokeMethod, null, Debao, null));
                    sealCnt = lt.Count;//取PDF印章数量: 
                }
                catch (Exception e)
                {
                    // Any failure from loading, reflection or the cast reaches the caller as an
                    // exception rather than as a zero count.
                    throw e;
                }
                finally
                {
                    // Dispose is invoked through reflection whenever the verification object was
                    // created, including when a later step threw.
                    if (Debao != null)
                    {
                        Debao.GetType().InvokeMember("Dispose", System.Reflection.BindingFlags.InvokeMethod, null, Debao, null);
                    }
                }
                return sealCnt;
            }

            /// <summary>
            /// 获取印章状态
            /// </summary>
            /// <param name="PDFPath">PDF文件路径</param>
            /// <returns></returns>
            public bool HasSeal(String PDFPath)
            {
                // This check does not use the signature library. It reads the PDF as text, line by
                // line, and looks for a signature filter marker.
                Boolean bHasSeal = false; //签章标记
                StreamReader reader = null;
                try
                {
                    // A missing file, null path or read error is caught below and yields false, so
                    // an unreadable file is reported the same as an unsigned one.
                    reader = new StreamReader(PDFPath);
                    string lineText;
                    //--判断控件中是否有印章
                    while ((lineText = reader.ReadLine()) != null)
                    {
                        // string.Contains is an ordinal, case-sensitive match, so only this exact
                        // uppercase spelling sets the flag. The loop stops at the first hit.
                        if (lineText.Contains("/SUBFILTER/ADBE.PKCS7.DETACHED"))
                        {
                            bHasSeal = true;
                            break;
                        }
                    }
                    // The finally block still runs after this return, so the reader is closed on
                    // both the found and not-found paths.
                    return bHasSeal;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (reader != null)
                    {
                        // Closing the reader releases the file handle even when reading threw
                        // partway through.
                        reader.Close();
                    }
                    reader = null;
                }
            }

        }

    }
}
