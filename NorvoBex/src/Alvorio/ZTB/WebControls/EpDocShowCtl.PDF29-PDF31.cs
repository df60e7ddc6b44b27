/*
 * Generates the browser-side JavaScript that drives a document-viewer plug-in element for three
 * document variants. For the first variant, it also drives an ActiveX control on the server
 * through a hidden Windows Forms host. Each nested class supplies script fragments: object sizing
 * and event wiring, page-load handlers, delayed open/close calls and a signing routine. These
 * fragments address the element through the $$$ID$$$ token or the parent control's ObjId and ID.
 * PDF29 also queries cloud stamp data, reads a seal ID from a COM object created by CLSID, and
 * attempts a keyword signature on a file. Those server-side methods create and dispose their own
 * form on each call and share no state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using CertificateLib;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// Alvorio.ZTB.WebControls.EpDocShowCtl：嵌入在服务器端的控件或对象
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        #region 定义PDF类
        /// <summary>
        /// OFD文件在线签章在线签章接口实现
        /// </summary>
        public class PDF29 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Builds a script that finds the element by parent.ObjId and sets its CSS width and
            /// height from the Unit values' string form; a Unit of 800 pixels prints as "800px". It
            /// binds the element's event_TradeResult property to OnBzJEvent, which InitScript
            /// emits. parent.PDFTip is appended after the closing script tag, so it lands in the
            /// page as markup rather than script.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                /*传入OFD文件*/
                string strCreateObjScript = "<script language=\"JavaScript\"> " +          //PDF29
                                            "  var obj= document.getElementById(\"" + parent.ObjId + "\");  " +
                                            "  obj.style.width=\"" + Width + "\";"+
                                            "  obj.style.height=\"" + Height + "\";"+
                                            "  obj.event_TradeResult=OnBzJEvent; "+
                                            "  </script> "
                                           + parent.PDFTip;
                return strCreateObjScript;
            }

            /// <summary>
            /// Each line calls a handler named after the $$$ID$$$ token and passes a flag from the
            /// parent's permissions. CanOpenCloseFile feeds the load, open and close lines,
            /// CanPrintFile the form-field line, and CanSignFile the signed line.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strInitScript = new StringBuilder();
                strInitScript.Append("  event_$$$ID$$$_PageLoaded();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileOpened();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileClosed();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileRequestFormFields();" + (parent.CanPrintFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileSigned();" + (parent.CanSignFile ? "true" : "false") + ");\n");
                // OnBzJEvent forwards the plug-in's three event arguments to EventResultFun with
                // the 'DoFunction' tag. It then stops the element, closes its file, sets
                // window.returnValue to 'true' and closes the window, so any trade result ends the
                // session.
                strInitScript.Append("function OnBzJEvent(eId, eRtn, eRtnInfo) \r\n" +
                                        "{\r\n" +
                                        "   //alert(\"执行\"+eId);\r\n" +
                                        "   //用activeXupload.EventResult,也可以用DoFunctionUpload.DoUploadEvent，二者是一样的\r\n" +
                                        "   EventResultFun('DoFunction',eId, eRtn, eRtnInfo);  \r\n" +
                                        "   //切换为OFD读取卡签署\r\n" +
                                        "   //CUC签署完成后调用插件关闭当前文档\r\n" +
                                        "   $$$ID$$$.Stop();" +
                                        "   $$$ID$$$.CloseFile();\r\n" +
                                        "   window.returnValue='true';\r\n" +
                                        "   window.close();\r\n" +
                                        "} \r\n");
                // Replace is case-sensitive. Every lowercase "event_" prefix is stripped, so
                // "event_$$$ID$$$_FileOpened" becomes "$$$ID$$$_FileOpened", while OnBzJEvent and
                // EventResultFun are left intact. "window.event" is then rewritten to "window".
                return strInitScript.ToString().Replace("event_", "").Replace("window.event", "window");
            }
            public override string OpenScript()
            {
                // Defers the opened handler and alvorioRefreshActiveX by 500 ms; unlike
                // InitScript's text, the "event_" prefix is kept here.
                return "  window.setTimeout(\"event_$$$ID$$$_FileOpened();alvorioRefreshActiveX()\",500); \n";
            }
            public override string CloseScript()
            {
                // Same 500 ms deferral, for the closed handler.
                return "  window.setTimeout(\"event_$$$ID$$$_FileClosed();alvorioRefreshActiveX()\",500); \n";
            }
            public string SignEvent(EpDocShowCtl parent)
            {
                // Uses the parent's ObjId directly rather than the $$$ID$$$ token, so the name is
                // final when returned; ObjId "doc1" gives event_doc1_FileSigned().
                return "function SignEvent(){" +
                       "  event_" + parent.ObjId + "_FileSigned();" +
                                 "}";
            }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Emits the signing routine line by line. It addresses the element through
                // parent.ID, while the sealing calls pass parent.ObjId as their first argument.
                StringBuilder strScript = new StringBuilder();
                strScript.AppendLine("/*signed 替换处*/");
                strScript.AppendLine(parent.ID + ".DoSignature(); return;");
                strScript.AppendLine(parent.ID + ".Ep_ServerSignEx('MFK',1, 1,0,0); return;");
                // The revision-view check compares '$W_DOC_Visible' with the exact string "True",
                // so the alert shows only for that casing.
                strScript.AppendLine("if (" + parent.ID + ".GetValue('$W_DOC_Visible') == \"True\"){alert(\"文档处于修订状态,请切换到浏览视图。\");return;} ");
                // When WordCheckSeal fails, the user picks a seal kind in a 300x150 window. An
                // empty or cancelled choice stops the routine, and a failed WordDoCADSeal with
                // that kind alerts and stops.
                strScript.AppendLine("if (!" + parent.ID + ".WordCheckSeal(\"BookMark\",\"MC\")) {");
                strScript.AppendLine("      var sKind=" + parent.ID + ".openWindow(\"/XZZX/ss/sec/SecForOrgSign2.jsp?shape=&filename=\",300,150,false)");
                strScript.AppendLine("      if(sKind==null || sKind==\"\")return;" +
                                      "   if(!" + parent.ID + ".WordDoCADSeal(\"" + parent.ObjId + "\",sKind,false)){ " +
                                      "      alert(\"单位印章文件错误!\");" +
                                     "       return;" +
                                     "   }" +
                                     "}");
                // Seals with the fixed kind "USB_KEY"; flg is assigned without var, so in
                // non-strict script it becomes a global.
                strScript.AppendLine("var sKind=\"USB_KEY\"");
                strScript.AppendLine("flg=" + parent.ID + ".WordDoCADSeal(\"" + parent.ObjId + "\",sKind,false)");
                strScript.AppendLine("if(!flg){");
                strScript.AppendLine("  alert(\"盖章失败!\")");
                strScript.AppendLine("}else{");
                // When '$PDF_DocExtName' is "pdf", '$W_PDF_Page.Num' is set to '1' before
                // WordCreateCloudMark; other extensions create the mark directly.
                strScript.AppendLine("  if(" + parent.ID + ".GetValue('$PDF_DocExtName')==\"pdf\")" +
                                              " {" + parent.ID + ".SetValue('$W_PDF_Page.Num','1');" + //同时保存书签
                                              "  " + parent.ID + ".WordCreateCloudMark(\"BookMark\",\"MC\");} else {" + parent.ID + ".WordCreateCloudMark(\"BookMark\",\"MC\")" + "}");
                strScript.AppendLine("}/*signed 替换处*/");
                return strScript.ToString();
            }
            /// <summary>
            /// Returns a new empty builder on each call, so no script object is produced for this
            /// variant.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
            /// <summary>
            /// Reports false for any PDFPath.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }
            /// <summary>
            /// Hosts the ActiveX control in a borderless form placed far off screen and kept out of
            /// the taskbar. An AxHost control's methods work only once it is sited and created, so
            /// the form is made visible and the control added before any call.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form frmCheck = new Form();
                frmCheck.FormBorderStyle = FormBorderStyle.None;
                frmCheck.Location = new System.Drawing.Point(-22000, -22000);
                frmCheck.StartPosition = FormStartPosition.Manual;
                frmCheck.ShowInTaskbar = false;
                frmCheck.Visible = true;
                try
                {
                    AxZJGGZYPDFSignatureLib.AxZJGGZYPDFPlugInCtrl axZJGGZYSignature = new AxZJGGZYPDFSignatureLib.AxZJGGZYPDFPlugInCtrl();
                    axZJGGZYSignature.Dock = System.Windows.Forms.DockStyle.Fill;
                    axZJGGZYSignature.Location = new System.Drawing.Point(-22000, -22000);
                    axZJGGZYSignature.Name = "AxZJGGZYPDFSignatureLib";
                    frmCheck.Controls.Add(axZJGGZYSignature);
                    // Three Ep_InitCloudStamp calls run in sequence, each gated on the previous
                    // result containing the character "1" via IsNull. If the first result lacks
                    // "1", it is returned as is; for example, "0" comes back as "0". Only the last
                    // step blanks a result that lacks "1".
                    string rtnInfo = axZJGGZYSignature.Ep_InitCloudStamp("https://seal-service.example:8087/PDFSignAPI/initCloudPlugPointImage", "YOUR_APP_ID", "", "", "");
                    if (!IsNull(rtnInfo))
                    {
                        // A null result leaves the first call's text in rtnInfo, so the next check
                        // tests that earlier value.
                        var ret = axZJGGZYSignature.Ep_InitCloudStamp("https://seal-service.example:8087/PDFSignAPI/getDictCloudPlugMenu", "YOUR_APP_ID", "", "", "");
                        if (ret != null)
                        {
                            rtnInfo = ret.ToString();
                        }
                        if (!IsNull(rtnInfo))
                        {
                            // The trailing '@' makes Split yield four pieces, so strs[3] is a
                            // valid index. The pieces are passed positionally, with the seal ID
                            // from GetSn as the fifth argument.
                            string[] strs = "https://seal-service.example:7456/PDFSignAPI/initCloudPlugPoint@YOUR_APP_USER@YOUR_APP_SECRET@".Split('@');
                            string sn = GetSn();
                            // A fixed 500 ms pause separates reading the seal ID from the final
                            // call.
                            Thread.Sleep(500);
                            rtnInfo = axZJGGZYSignature.Ep_InitCloudStamp(strs[0], strs[1], strs[2], strs[3], sn);
                            if(!rtnInfo.Contains("1"))
                                rtnInfo = "";
                        }
                    }
                    return rtnInfo;
                }
                catch (Exception ex)
                {
                    // Any failure, including creating the control, yields "", which GetImgCnt
                    // counts as 0.
                    return "";
                }
                finally
                {
                    // Disposing the form also disposes the ActiveX control in its Controls
                    // collection.
                    if (frmCheck != null)
                        frmCheck.Dispose();
                    frmCheck = null;
                }
            }
            /// <summary>
            /// Returns true when rtn contains "1" anywhere, as in "10" or "ok1", and false
            /// otherwise. A null argument throws because Contains is called on it.
            /// </summary>
            public bool IsNull(string rtn)
            {
                if (!rtn.Contains("1"))
                    return false;
                return true;
            }
            /// <summary>
            /// 获取电子印章id
            /// </summary>
            /// <returns></returns>
            public string GetSn()
            {
                try
                {
                    // Late-binds the COM class registered under this CLSID, initialises it with
                    // Ep_Init and returns Ep_GetSealID's text. A missing registration, a failed
                    // call or a null result all fall into the catch and yield "".
                    Type pktType = Type.GetTypeFromCLSID(new Guid("a7f5055d-2a19-465c-8093-ebd2087e5723"));
                    object pkt = Activator.CreateInstance(pktType);
                    pktType.InvokeMember("Ep_Init", BindingFlags.InvokeMethod, null, pkt, new object[] { "" }).ToString();
                    string sealId = pktType.InvokeMember("Ep_GetSealID", BindingFlags.InvokeMethod, null, pkt, null).ToString();
                    return sealId;
                }
                catch(Exception ex)
                {
                    return "";
                }
            }
            public int GetImgCnt(string strLicenseKey)
            {
                // Counts ';'-separated entries: "a;b;c" gives 3 and "a" gives 1. A trailing ";"
                // adds an empty entry, so "a;" gives 2, and an empty or failed fetch gives 0.
                string str = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }
                else
                    return Regex.Split(str, ";").Length;
            }

            /// <summary>
            /// OFD电子签章判断
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Uses the same off-screen hosting as GetImgStr, with AutoSize turned on for the
                // form.
                Form frmCheck = new Form();
                frmCheck.FormBorderStyle = FormBorderStyle.None;
                frmCheck.AutoSize = true;
                frmCheck.Location = new System.Drawing.Point(-12000, -12000);
                frmCheck.StartPosition = FormStartPosition.Manual;
                frmCheck.ShowInTaskbar = false;
                frmCheck.Visible = true;
                try
                {
                    AxZJGGZYPDFSignatureLib.AxZJGGZYPDFPlugInCtrl axZJGGZYSignature = new AxZJGGZYPDFSignatureLib.AxZJGGZYPDFPlugInCtrl();
                    axZJGGZYSignature.Dock = System.Windows.Forms.DockStyle.Fill;
                    axZJGGZYSignature.Location = new System.Drawing.Point(-22000, -22000);
                    axZJGGZYSignature.Name = "AxZJGGZYPDFSignatureLib";
                    frmCheck.Controls.Add(axZJGGZYSignature);
                    //屏蔽一些不需要的功能
                    axZJGGZYSignature.Ep_ShowToolBarButton(400, 0);
                    axZJGGZYSignature.Ep_ShowToolBarButton(205, 0);
                    axZJGGZYSignature.Ep_ShowToolBarButton(402, 0);
                    axZJGGZYSignature.Ep_ShowToolBarButton(403, 0);
                    axZJGGZYSignature.Ep_ShowToolBarButton(492, 0);
                    // Success needs three steps in order. Ep_OpenFile must return 1, and the
                    // keyword signature with "MFK" and the given pin must return 0. The control
                    // must then report at least one signature; any other result returns false.
                    if (axZJGGZYSignature.Ep_OpenFile(pdfPath, "", "") == 1)
                    {
                        if (axZJGGZYSignature.Ep_AddSignatureFromKeyWord("MFK", 1, pin, 0, 0) != 0)
                            return false;
                        if (axZJGGZYSignature.Ep_GetSignatureCount() > 0)
                            return true;
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are swallowed and reported as false.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    if (frmCheck != null)
                        frmCheck.Dispose();
                    frmCheck = null;
                }
            }
            /// <summary>
            /// Returns a new dictionary holding the keys "SN" and "PIN" with the same constant
            /// values on every call.
            /// </summary>
            public Dictionary<string,string> T_PDFSignInfo()
            {
                Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                dicInfo.Add("SN", "KEY00");
                dicInfo.Add("PIN", "111111");
                return dicInfo;
            }
            public string GetQZEndTime(string strLic)
            {
                // Returns "" for any licence string.
                return "";
            }
        }

        /// <summary>
        /// In this variant, the browser script signs through DoWebPDFSignature using offsets from
        /// configuration, and the server-side members return constants.
        /// </summary>
        public class PDF30 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Unlike PDF29's version, this one binds no event handler. It reads the page globals
            /// strServeraddress and strOsskey into the element's Serveraddress property, so both
            /// must exist when the script runs or it raises a ReferenceError.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                /*传入PDF文件*/
                string strCreateObjScript = "<script language=\"JavaScript\"> " +
                                            "  var obj= document.getElementById(\"" + parent.ObjId + "\");  " +
                                            "  obj.style.width=\"" + Width + "\";" +
                                            "  obj.style.height=\"" + Height + "\";" +
                                            "  obj.Serveraddress=strServeraddress;" +
                                             "  obj.Serveraddress=strOsskey;" +

                                            "  </script> "
                                           + parent.PDFTip;

                return strCreateObjScript;
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strInitScript = new StringBuilder();
                // Emits the same handler lines as PDF29 plus a ServerSignEvent call carrying the
                // CanSignFile flag; the FileSigned call here takes no flag, and no OnBzJEvent
                // function is emitted.
                strInitScript.Append("  event_$$$ID$$$_PageLoaded();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileOpened();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileClosed();" + (parent.CanOpenCloseFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileRequestFormFields();" + (parent.CanPrintFile ? "true" : "false") + ");\n");
                strInitScript.Append("  event_$$$ID$$$_FileSigned();");
                strInitScript.Append("  event_$$$ID$$$_ServerSignEvent();" + (parent.CanSignFile ? "true" : "false") + ");\n");
                return strInitScript.ToString().Replace("event_", "").Replace("window.event", "window");
            }
            public override string OpenScript()
            {
                return "  window.setTimeout(\"event_$$$ID$$$_FileOpened();alvorioRefreshActiveX()\",500); \n";
            }
            public override string CloseScript()
            {
                return "  window.setTimeout(\"event_$$$ID$$$_FileClosed();alvorioRefreshActiveX()\",500); \n";
            }
            public string SignEvent(EpDocShowCtl parent)
            {
                return "function SignEvent(){" +
                       "  event_" + parent.ObjId + "_FileSigned();" +
                                 "}";
            }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder strScript = new StringBuilder();
                // PDFWebOffset must hold two values separated by ';'; "0.93;-0.3" emits
                // DoWebPDFSignature('0.93','-0.3'). A missing or empty setting throws with the
                // configuration hint, and a value without ';' throws IndexOutOfRangeException at
                // Split(';')[1].
                string offset = ConfigurationManager.AppSettings["PDFWebOffset"];
                if (string.IsNullOrEmpty(offset))
                    throw new Exception("WebConfig文件需要添加PDFWebOffset节点和值,例如0.93;-0.3");
                strScript.AppendLine(parent.ID + ".DoWebPDFSignature('" + offset.Split(';')[0] + "','" + offset.Split(';')[1] + "'); return;");
                // The remaining lines repeat PDF29's signing routine unchanged.
                strScript.AppendLine(parent.ID + ".DoSignature(); return;");
                strScript.AppendLine(parent.ID + ".Ep_ServerSignEx('MFK',1, 1,0,0); return;");
                strScript.AppendLine("if (" + parent.ID + ".GetValue('$W_DOC_Visible') == \"True\"){alert(\"文档处于修订状态,请切换到浏览视图。\");return;} ");
                strScript.AppendLine("if (!" + parent.ID + ".WordCheckSeal(\"BookMark\",\"MC\")) {");
                strScript.AppendLine("      var sKind=" + parent.ID + ".openWindow(\"/XZZX/ss/sec/SecForOrgSign2.jsp?shape=&filename=\",300,150,false)");
                strScript.AppendLine("      if(sKind==null || sKind==\"\")return;" +
                                      "   if(!" + parent.ID + ".WordDoCADSeal(\"" + parent.ObjId + "\",sKind,false)){ " +
                                      "      alert(\"单位印章文件错误!\");" +
                                     "       return;" +
                                     "   }" +
                                     "}");
                strScript.AppendLine("var sKind=\"USB_KEY\"");
                strScript.AppendLine("flg=" + parent.ID + ".WordDoCADSeal(\"" + parent.ObjId + "\",sKind,false)");
                strScript.AppendLine("if(!flg){");
                strScript.AppendLine("  alert(\"盖章失败!\")");
                strScript.AppendLine("}else{");
                strScript.AppendLine("  if(" + parent.ID + ".GetValue('$PDF_DocExtName')==\"pdf\")" +
                                              " {" + parent.ID + ".SetValue('$W_PDF_Page.Num','1');" + //同时保存书签
                                              "  " + parent.ID + ".WordCreateCloudMark(\"BookMark\",\"MC\");} else {" + parent.ID + ".WordCreateCloudMark(\"BookMark\",\"MC\")" + "}");
                strScript.AppendLine("}/*signed 替换处*/");
                return strScript.ToString();
        }
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
            public bool HasSeal(string PDFPath)
            {
                return false;
            }
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns "" on every call, so this variant fetches no stamp data.
                return "";
            }
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Uses the same "SN" and "PIN" keys as PDF29, with this variant's own constant
                // values.
                Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                dicInfo.Add("SN", "240100502450");
                dicInfo.Add("PIN", "");
                return dicInfo;
            }
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF31 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Produces the same output as PDF29.CreateObjScript: element sizing, event_TradeResult
            /// bound to OnBzJEvent, then PDFTip. The page must define OnBzJEvent for that binding
            /// to resolve.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                /*传入PDF文件*/
                string strCreateObjScript = "<script language=\"JavaScript\"> " +
                                            "  var obj= document.getElementById(\"" + parent.ObjId + "\");  " +
                                            "  obj.style.width=\"" + Width + "\";" +
                                            "  obj.style.height=\"" + Height + "\";" +
                                            "  obj.event_TradeResult=OnBzJEvent; " +
                                            "  </script> "
                                           + parent.PDFTip;

                return strCreateObjScript;
            }
        }
        #endregion
    }
}
