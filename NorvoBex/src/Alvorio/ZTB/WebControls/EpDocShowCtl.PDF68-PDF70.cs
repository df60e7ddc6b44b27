/*
 * Three nested PDF document handlers of EpDocShowCtl do two kinds of work. The first kind builds
 * HTML and JavaScript text for a browser viewer plugin: CreateObjScript emits the object tag,
 * InitScript configures the loaded viewer, OpenScript and CloseScript give open and close
 * fragments, and FunctionScript and SignEvent define page event handlers. The second kind runs
 * desktop checks by hosting ActiveX controls on hidden Windows Forms forms, which can sign a file,
 * read seal data or read a certificate's expiry. The generated scripts call the viewer by a fixed
 * global name (ObjPDFDemo or pdfookIocx) and name handlers from the control's ID or ObjId, so the
 * page must supply matching names.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using AxiWebPDF;
using CertificateLib;
using Newtonsoft.Json;
using AxXSPDFComSDKEpUDLib;
using AxHWPOSTILLib;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : System.Web.UI.WebControls.WebControl
    {

        //用于PDF控件
        public partial class PDF68 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// Checks that the PIN can sign by really adding a signature through an ActiveX
            /// control. deviceNum() picks which control is used. It returns true only when the
            /// signing call succeeds and the document then reports at least one signature.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {

                //没有模拟验证PDF签名的方法，就只能是窗体操作了
                //定义窗体
                if (deviceNum() == 1)  //海云安
                {
                    // The control needs a host window, so a borderless form is built that never
                    // shows in the taskbar.
                    Form form = new Form();
                    form.FormBorderStyle = FormBorderStyle.None;
                    form.AutoSize = true;
                    // The location only takes effect because StartPosition is Manual; a point of
                    // -12000,-12000 keeps the form off every screen while it is visible.
                    form.Location = new Point(-12000, -12000);
                    form.StartPosition = FormStartPosition.Manual;
                    form.ShowInTaskbar = false;
                    form.Visible = true;
                    try
                    {
                        AxPDFReader axPDFReader = new AxPDFReader();
                        axPDFReader.Dock = DockStyle.Fill;
                        axPDFReader.Enabled = true;
                        axPDFReader.Location = new Point(0, 0);
                        axPDFReader.Name = "axPDFReader";
                        form.Controls.Add(axPDFReader);
                        // WebOpenLocalFile returns 1 on a successful open; any other value ends
                        // the check as false before any signing is tried.
                        if (axPDFReader.WebOpenLocalFile(pdfPath) == 1)
                        {
                            // A nonzero result from CreateSignature means signing failed, so the
                            // signature count is not consulted.
                            if (axPDFReader.CreateSignature(0, pin, 1, 0, "iWebPDF SkinElement 3", "SIGN_KEY_PLACEHOLDER") != 0)
                            { return false; }
                            // The count confirms the new signature is present, since a zero return
                            // from CreateSignature alone does not decide the result.
                            if (axPDFReader.SignatureCount() > 0)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;

                    }
                    catch (Exception ex)
                    {
                        ex.StackTrace.ToString();
                        // Any exception from hosting or from the control yields false, the same as
                        // a failed signature, so callers cannot tell the two causes apart.
                        return false;
                    }
                    finally
                    {
                        // This runs after every return in the try block and disposes the form
                        // together with the hosted control.
                        form.Dispose();
                    }
                }
                else  //龙源
                {
                    // This is the same off-screen hidden host as the other branch, used for the
                    // second control type.
                    Form formXS = new Form();
                    formXS.FormBorderStyle = FormBorderStyle.None;
                    formXS.AutoSize = true;
                    formXS.Location = new Point(-12000, -12000);
                    formXS.Visible = false;
                    formXS.StartPosition = FormStartPosition.Manual;
                    formXS.ShowInTaskbar = false; //任务栏不显示
                    formXS.Visible = true;
                    try
                    {
                        AxActiveX axActiveXLongYuan = new AxActiveX();
                        axActiveXLongYuan.Location = new Point(0, 0);
                        axActiveXLongYuan.Name = "axActiveXLongYuan";
                        formXS.Controls.Add(axActiveXLongYuan);

                        string strLic = LicenseKey;
                        // Unlock, layout mode and the JSON license are applied in this order, all
                        // before OpenFile.
                        axActiveXLongYuan.UnLockActiveX("UNLOCK_ID_PLACEHOLDER", "UNLOCK_KEY_PLACEHOLDER");
                        axActiveXLongYuan.XS_API_SetLayeoutDesignMode("0"); //签章平台不启用“无内边距”模式
                        axActiveXLongYuan.FX_SignPDF_AddAboutLicense(strLic); //json格式授权

                        // OpenFile reports success as a bool; on false the method returns false
                        // without signing.
                        if (axActiveXLongYuan.OpenFile(pdfPath, ""))
                        {
                            // The signature is added with the "pkcs7-digest" search type and the
                            // caller's PIN; a false result returns at once.
                            if (axActiveXLongYuan.AddSignatureFromSearchType("pkcs7-digest", 0, pin) != true)
                            { return false; }
                            if (axActiveXLongYuan.GetCurrentSignatureCount() > 0)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;


                    }
                    catch (Exception ex)
                    {
                        ex.StackTrace.ToString();
                        return false;
                    }
                    finally
                    {
                        // This disposes the second host form on every exit path, including the
                        // early returns.
                        formXS.Dispose();
                    }
                }

            }
            /// <summary>
            /// 将PDF的所有签章的数据合并后输出到字典对象
            /// 应包含签章时间的以“签章时间_”开头的键值
            /// </summary>
            /// <returns>PDF的所有签章的数据合并后输出到字典对象</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // 签章密钥序列号 , 签章密钥批次号
                return new Dictionary<string, string>() { { "PDFSealKey_SignSN", "SEAL_KEY_SN_PLACEHOLDER" }, { "PDFSealKey_Version", "SEAL_KEY_VERSION_PLACEHOLDER" } };
            }
            /// <summary>
            /// Reads the expiry text of a signing certificate; strLic plays no part in the result.
            /// It returns "" when deviceNum() is 1, when no certificate matches, or when anything
            /// throws, so an empty string covers all three cases.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                string tmNotAfterSystemTime;
                try
                {
                    // With device type 1 no certificate lookup is done at all.
                    if (deviceNum() == 1)
                    {
                        tmNotAfterSystemTime = "";
                        return tmNotAfterSystemTime;
                    }
                    CertificateXClass objCertificate = null;
                    CertificateCollectionXClass certificateCollectionHB = new CertificateCollectionXClass();

                    if (objCertificate == null)
                    {
                        // These filters narrow the load to certificates whose issuer contains the
                        // given text and whose key-usage flag is 32. Quiet is set before Load so
                        // that loading runs with that setting.
                        certificateCollectionHB.Quiet = 1;
                        certificateCollectionHB.CryptoInterface = 3;
                        certificateCollectionHB.ProviderModuleName = "ICBCSC.dll";
                        certificateCollectionHB.CF_KeyUsage = 32; // 允许PDF签章;
                        certificateCollectionHB.CF_Issuer_Contains = "政务网";

                        // Load returns the number of matches. With 0 matches the result is "".
                        // With 1 match it is taken directly. With 3 matches the user picks one in
                        // a dialog.
                        int iLoadNum = certificateCollectionHB.Load();
                        if (iLoadNum == 0)
                        {
                            tmNotAfterSystemTime = "";
                            return tmNotAfterSystemTime;
                        }
                        else if (iLoadNum == 1)
                        {
                            objCertificate = (CertificateXClass)certificateCollectionHB.GetAt(0);
                        }
                        else
                        {
                            // This shows a dialog only when more than one certificate matches, so
                            // the call can block on user input.
                            objCertificate = (CertificateXClass)certificateCollectionHB.SelectCertificateDialog();
                        }
                    }

                    // The expiry is returned exactly as the certificate object formats
                    // NotAfterSystemTime, without parsing.
                    tmNotAfterSystemTime = objCertificate.NotAfterSystemTime;
                    return tmNotAfterSystemTime;
                }
                catch (Exception ex)
                {
                    // Errors, including a dialog result that cannot be cast, collapse to "",
                    // matching the no-certificate case.
                    tmNotAfterSystemTime = "";
                    return tmNotAfterSystemTime;
                }
            }
            /// <summary>
            /// Sets the three inherited app settings to empty strings so this handler starts with
            /// no extra script, server address or license file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF68()
            {
                appExtraScript = "";
                appServerAddress = "";
                appLicenseFile = "";
            }
        }

        //用于PDF控件
        public class PDF69 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// P/Invoke into the OCX with ANSI marshaling; the StringBuilder acts as an output
            /// buffer, so the caller must give it enough capacity before the call.
            /// </summary>
            [DllImport("HWPostil.ocx", EntryPoint = "InternalCmd", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID,
    string _Para1, string _Para2,
    StringBuilder _Para3);

            /// <summary>
            /// Emits the viewer object tag, with id "iframe_" followed by parent.ObjId. Width and
            /// Height are written through Unit's string form, and parent.PDFTip is inserted as the
            /// TemplateFile parameter.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=iframe_" + parent.ObjId + " classid=\"clsid:5284A283-FE89-452D-AA3A-58590E99A8FF\" width=" + Width + " height=" + Height + ">" +
                    "<param name=\"ForceWordCount\" value=\"1\">" +
                    "<param name=\"Asyn\" value=\"true\">" +
                    "<param name=\"LocalProcess\" value=\"true\">" +
                    "<param name=\"Gates\" value=\"\">" +
                    "<param name=\"VersionCode\" value=\"3.0.0.0\">" +
                    "<param name=\"TemplateFile\" value=\"" + parent.PDFTip + "\">" +
                    "</object>";
            }

            /// <summary>
            /// Builds the start-up script for the viewer: menu locks from the parent's permission
            /// flags, optional QR document variables, and signature display.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // When the parent forbids opening and closing files, five menu entries are
                // switched off together.
                if (!parent.CanOpenCloseFile)
                {
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(303, false);");

                    sb.AppendLine("ObjPDFDemo.MenuClickAble(304, false);");
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(305, false);");
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(324, false);");
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(325, false);");
                }

                // The QR variables are added only when BZTCodeParam is non-empty; it must then be
                // a JSON object of string values.
                if (parent.BZTCodeParam != "")
                {
                    // The dictionary indexer throws if any of the five keys is absent, so a
                    // partial JSON object aborts the whole script build.
                    Dictionary<string, string> wDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    // Each value is JavaScript-encoded because it is spliced into a double-quoted
                    // literal in the emitted script.
                    string wApplicationCode = HttpUtility.JavaScriptStringEncode(wDictionary["applicationcode"]);
                    string wProjNo = HttpUtility.JavaScriptStringEncode(wDictionary["projectno"]);
                    string wDocNo = HttpUtility.JavaScriptStringEncode(wDictionary["codeNo"]);
                    string wRecno = HttpUtility.JavaScriptStringEncode(wDictionary["seq"]);
                    string wJsonStr = EpDocShowCtl.FormatPrefix(wDictionary["datum"], "PDF");

                    sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Document.Variables.Add(\"QR_allinfo\", \"" + wJsonStr + "\");");
                    sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Document.Variables.Add(\"QR_applicationcode\", \"" + wDocNo + "\");");
                    // An empty encoded value skips that one variable; the others are always added
                    // once the JSON is present.
                    if (wRecno != "")
                    {
                        sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Document.Variables.Add(\"QR_ProjNo\", \"" + wRecno + "\");");
                    }
                    sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Document.Variables.Add(\"QR_DocumentCodeNo\", \"" + wApplicationCode + "\");");
                    sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Document.Variables.Add(\"QR_Recno\", \"" + wProjNo + "\");");
                }

                // Stamp signatures are made visible on every start-up, before the print and sign
                // menu locks are applied.
                sb.AppendLine("ObjPDFDemo.PDFDocumentDoc.Signatures.DisplayStampSignatures = true;");
                if (!parent.CanPrintFile)
                {
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(342, false);");
                }
                if (!parent.CanSignFile)
                {
                    sb.AppendLine("ObjPDFDemo.MenuClickAble(323, false);");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Returns a bare member reference with no argument list, unlike CloseScript, so the
            /// caller must append the call and the file argument.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return "ObjPDFDemo.OpenLocalFile";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "ObjPDFDemo.CloseFile();";
            }

            /// <summary>
            /// Emits two global handlers named from parent.ID, one for menu clicks and one for
            /// viewer notifications, so parent.ID must be usable inside a JavaScript identifier.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("function " + parent.ID + "_OnMenuClicked(MenuID) {");
                sb.AppendLine("    if (303 == MenuID) {");//判断菜单项ID
                sb.AppendLine("        var strCaption = \"属    性\"; ");
                sb.AppendLine("             var strOpenPW = '';");
                sb.AppendLine("             var strOwnerPW = '';");
                sb.AppendLine("             var AuthorPW = strCaption;");
                sb.AppendLine("var strDocument = '12';");
                sb.AppendLine("var AccessPermission = 100;");
                sb.AppendLine("var AllowDocumentAssembly = true;");
                sb.AppendLine("var AllowAnnotationModify = true; ");
                sb.AppendLine("var AllowFormsFill = true;");
                sb.AppendLine("var AllowPageExtraction = true;");
                sb.AppendLine("var AllowPrintingOfDocument = true;");
                sb.AppendLine("var AllowCopyingContents = true;");
                sb.AppendLine("var AllowDegradedPrinting = true; ");

                // Applies encryption with empty open and owner passwords, the caption text as the
                // author password, and every permission flag true.
                sb.AppendLine("             ObjPDFDemo.PDFEncryption.SetEncryption(strOpenPW, strOwnerPW, AuthorPW, strDocument , AccessPermission , AllowDocumentAssembly , AllowAnnotationModify , AllowFormsFill , AllowPageExtraction , AllowPrintingOfDocument ,AllowCopyingContents , AllowDegradedPrinting  );");
                sb.AppendLine("    }");
                sb.AppendLine("    if (304 == MenuID) {");//保存文档
                sb.AppendLine("    ObjPDFDemo.PDFDocumentDoc.Document.Save(true);");
                sb.AppendLine("    }");
                sb.AppendLine("    if (305 == MenuID) {//另存为");
                sb.AppendLine("        var NewPathName = ObjPDFDemo.FileSaveAsDialog('*.pdf','PDF File(*.pdf)|*.pdf|');");
                sb.AppendLine("        if (NewPathName != '') {");
                sb.AppendLine("            if (ObjPDFDemo.PDFDocumentDoc.SaveAs(NewPathName)) {");
                sb.AppendLine("                //alert('另存为成功。');");
                sb.AppendLine("            }");
                sb.AppendLine("        }");
                sb.AppendLine("    }");
                sb.AppendLine("    if (324 == MenuID) { ");
                // This opens a window whose target is parent.ID followed by "_SignTo".
                sb.AppendLine("        window.open('" + parent.ID + "_SignTo');");
                sb.AppendLine("    }");
                sb.AppendLine("    if (325 == MenuID) { ");
                // The bodies for menus 325 and 326 are written as JavaScript comments, so those
                // clicks do nothing in the browser.
                sb.AppendLine("        //window.open('" + parent.ID + "_DangAn" + "');");
                sb.AppendLine("    }");

                sb.AppendLine("    if (326 == MenuID) { ");
                sb.AppendLine("        //window.open('" + parent.ID + "_AssignmentLog');");
                sb.AppendLine("    }");

                sb.AppendLine("}");

                // The notification handler reacts only to IDs 6, 101 and 7; other IDs fall through
                // with no action.
                sb.AppendLine("function " + parent.ID + "_OnActiveXNotify(NotifyID) {");
                sb.AppendLine("        if (NotifyID == 6) {"); //文档打开成功
                sb.AppendLine("         //lblFileStatus.innerText='';");
                // A one-page document gets PageKind 0; longer documents keep their current
                // setting.
                sb.AppendLine("         if(ObjPDFDemo.PageCount==1)");
                sb.AppendLine("         ObjPDFDemo.PageKind =0;");
                // After a successful open, the page's optional open hook named from parent.ID is
                // called.
                sb.AppendLine("     if (" + parent.ID + "_OnOpenSucceed) { ");//判断文档打开成功事件预留方法是否存在
                sb.AppendLine("                 " + parent.ID + "_OnOpenSucceed();");
                sb.AppendLine("             }");
                sb.AppendLine("        }");
                // When printing starts, stamp signatures are hidden if the document has any, then
                // the client prints. Either way the handler returns true, and the display flag is
                // left false afterward.
                sb.AppendLine("    if(NotifyID == 101){  ");//文档开始打印 
                sb.AppendLine("    if(ObjPDFDemo.PDFDocumentDoc.Signatures.CountSignature()>0)  ");//判断该文档签章个数
                sb.AppendLine("     { ");
                sb.AppendLine("     ObjPDFDemo.PDFDocumentDoc.Signatures.DisplayStampSignatures = false;");//打印时隐藏印章
                sb.AppendLine("     ObjPDFDemo.PrintingSignatures = false;"); //隐藏印章印章
                sb.AppendLine("     ObjPDFDemo.PrintOut();"); //使用客户端打印功能
                sb.AppendLine("     }");
                sb.AppendLine("     else{");
                sb.AppendLine("     ObjPDFDemo.PrintOut();"); //使用客户端打印功能
                sb.AppendLine("     }  ");
                sb.AppendLine("     return true;");
                sb.AppendLine("     }  ");
                // After a zoom change the page's zoom-text function named from parent.ID is
                // called, so the page must define it.
                sb.AppendLine("    if(NotifyID == 7){  ");//文档显示比例变化后触发通知-动态调整页眉文字大小
                sb.AppendLine(parent.ID + "_ModifyZoomText(true);");
                sb.AppendLine("    }  ");
                sb.AppendLine("}");
                return sb.ToString();
            }

            /// <summary>
            /// Returns a new empty builder on each call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }


            /// <summary>
            /// Emits two page functions named from parent.ObjId, not parent.ID. They rely on page
            /// globals PDFsignImg, imgSrc and _showSealImg, and on an element with id "sealimgtg".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "function " + parent.ObjId + "_SignData(Index, strSeal) {" +
                    " PDFsignImg[0] = ObjPDFDemo;" + "imgSrc[0] = strSeal;" +
                    "_showSealImg(0,0,0) " +
                    " }" +
                    " function " + parent.ObjId + "_RemoveSeal(Index) {" +
                    " ObjPDFDemo.PDFDocumentDoc.RemoveSeal();"+
                    " var o = document.getElementById(\"sealimgtg\");" +
                    " if (o != null) { o.style.display = \"none\" } ;" +
                    " var p = document.getElementById(PDFsignImg[0].id);" +
                    " p.style.display = \"block\"" +
                    " } ";
            }

            /// <summary>
            /// Returns 1 for any path, without reading the file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {

                return 1;//默认返回1
            }

            /// <summary>
            /// Treats a file as sealed if any text line contains "PublicKey". A missing, unreadable
            /// or empty file gives false.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool result = false;
                StreamReader sr = null;
                try
                {
                    // The PDF is read as text line by line, so the marker is found only when it is
                    // not inside compressed or binary content.
                    sr = new StreamReader(PDFPath);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Stops at the first match; the count of matches does not matter.
                        if (line.Contains("PublicKey"))
                        { result = true; break; }
                    }
                    return result;
                }
                catch
                {
                    // Every exception, such as a missing file or a denied access, becomes false
                    // rather than propagating.
                    return false;
                }
                finally
                {
                    // Closes the reader whether the scan returned normally or failed.
                    if (sr != null)
                    {
                        sr.Close();
                        sr = null;
                    }
                }
            }
            /// <summary>
            /// 获取所有签章数据（加密及对应的验签过的数据）
            /// </summary>
            /// <returns>字符串，若多个，英文半角逗号隔开</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Hosts the seal control on a hidden, borderless form outside the taskbar; the
                // arguments do not affect the value returned.
                Form formHW = new Form();
                formHW.FormBorderStyle = FormBorderStyle.None;
                formHW.AutoSize = true;
                // With Manual start position, the point -22000,-22000 keeps the visible form off
                // screen.
                formHW.Location = new Point(-22000, -22000);
                formHW.StartPosition = FormStartPosition.Manual;
                formHW.ShowInTaskbar = false; //任务栏不显示
                formHW.Visible = true;
                try
                {
                    AxHWPostil axHWPostil = new AxHWPostil();
                    formHW.Controls.Add(axHWPostil);

                    // The result is the control's "jsonVersion" value converted to a string;
                    // GetImgCnt treats it as a comma-separated list.
                    string jsonVersion = axHWPostil.GetValueEx("jsonVersion", 0, "", 0, "").ToString();
                    return jsonVersion;

                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a new general exception with a fixed message, and
                    // the original exception is not attached.
                    throw new Exception("初始化读写印章数据失败，请重试,或联系支持人员");
                }
                finally
                {
                    formHW.Dispose();
                }
            }
            /// <summary>
            /// Counts entries in GetImgStr's text. Empty or null gives 0. Any exception gives 1,
            /// which keeps callers on the seal-checking path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    string imgString = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(imgString))
                        return 0;
                    // The comma is a plain character in the regex, so "a,b,c" gives 3 and "a,b,"
                    // also gives 3 because the trailing empty part counts.
                    return Regex.Split(imgString, ",").Length; ;
                }
                catch
                {

                    return 1;//为1可以强制验证印章解析
                }
            }
            /// <summary>
            /// Returns true for any arguments without opening the file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            /// <summary>
            /// 将PDF的所有签章的数据合并后输出到字典对象
            /// 应包含签章时间的以“签章时间_”开头的键值
            /// </summary>
            /// <returns>PDF的所有签章的数据合并后输出到字典对象</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // 签章密钥序列号 , 签章密钥批次号   
                return new Dictionary<string, string>() { { "PDFSealKey_SignSN", "SEAL_KEY_SN_PLACEHOLDER" }, { "PDFSealKey_Version", "SEAL_KEY_VERSION_PLACEHOLDER" } };
            }
            /// <summary>
            /// Returns "" for any license, the same value other handlers use for no certificate.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        //用于PDF控件
        public partial class PDF70 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IDocRenderer, EpDocShowCtl.IPdf
        {
            public bool IsH5 = false;
            /// <summary>
            /// Emits a hidden plugin object with the fixed id pdfookIocx and a script that loads on
            /// window onload from the application's PDF folder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // TrimEnd stops a doubled slash. An application path of "/" gives
                // "/PDF/pdfook_main.js", and "/app/" gives "/app/PDF/pdfook_main.js".
                string wpdfApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/PDF/pdfook_main.js";
                return "<object id=\"pdfookIocx\" " +
                       "classid=\"clsid:88E5C68D-CCB1-4246-BB0A-AB3B4A6B2F3C\"" + //白鲸ocx安装文件对应CLSID
                       "type=\"application/pdfook-plugin\" width=\"" + Width + "\"  height=\"" + Height + "\"" +
                       "hidden=\"true\"></object>" +
                       "<script language=\"javascript\" for=\"window\" event=\"onload\" src=\"" + wpdfApplicationPath + "\" type=\"text/javascript\" ></script>"; //白鲸ocx相对路径
            }

            /// <summary>
            /// Checks the plugin install first, then uses the JavaScript-encoded BZTCodeParam as
            /// both the viewer's user name and the document user.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("pdfookIocx.CheckInstallPDFOCX();");
                string wUser = HttpUtility.JavaScriptStringEncode(parent.BZTCodeParam);
                sb.Append(@"pdfookIocx.UserName = """ + wUser + @""";");
                sb.Append(@"pdfookIocx.ActiveDocument.SetDocUser(""" + wUser + @""");");//用户与用户权限绑定
                return sb.ToString();
            }

            /// <summary>
            /// Repeats the install check before opening. The fragment ends at Open without
            /// arguments, so the caller must append the call and the file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                //打开文档
                return "pdfookIocx.CheckInstallPDFOCX();pdfookIocx.ActiveDocument.Open";
            }

            /// <summary>
            /// Returns a call with no trailing semicolon, unlike the other handler's close script.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                //关闭文档
                return "pdfookIocx.ActiveDocument.Close()";
            }
        }


    }



}
