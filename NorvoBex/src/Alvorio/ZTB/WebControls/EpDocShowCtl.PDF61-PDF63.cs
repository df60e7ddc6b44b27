/*
 * Provides three PDF handler classes nested in EpDocShowCtl. PDF61 and PDF62 count the signatures
 * in a PDF file, scan the file as text for a seal marker, read seal entries from a
 * signature-management ActiveX control hosted on a hidden form, and test-sign a file through a PDF
 * reader control. PDF61 counts signatures by loading Iwebpdf.dll through reflection, while PDF62
 * uses the KGPdfHummer API. PDF62 also builds the browser JavaScript that writes the PDF OBJECT
 * tag, configures it through InvokePdfFunEx calls and attaches wrapper methods to the page object,
 * and those later scripts need the element to exist when they run. PDF63 reuses PDF38 and adds an
 * IsH5 flag.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.IO;
using System.Web;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;

using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using com.kinggrid.pdf;
using com.kinggrid.pdf.executes;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region PDF61
        public partial class PDF61 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Counts the signing certificates that the Iwebpdf library reports for a PDF. Every
            /// member in these classes is marked NoInlining, so the JIT keeps each one as a
            /// separate call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                object pdfReader = null;
                int iRet = 0;
                try
                {
                    #region 客户端Pdf类（Iwebpdf）
                    string assemblyDir = this.GetType().Assembly.Location;
                    // Cuts this assembly's full path at the last backslash so Iwebpdf.dll is
                    // looked up beside it. For example, C:\app\bin\X.dll gives C:\app\bin.
                    assemblyDir = assemblyDir.Substring(0, assemblyDir.LastIndexOf(@"\"));
                    // Falls back to the Windows Forms startup folder when the cut leaves an empty
                    // string, as with \X.dll, where the only backslash is at index 0.
                    if (string.IsNullOrEmpty(assemblyDir))
                    {
                        assemblyDir = Application.StartupPath;
                    }
                    // Loads Iwebpdf.dll by file path and calls its static
                    // PDFReader.WebVerifySignature(object, byte[], bool) with the path, no byte
                    // data and true. The returned reader is kept in pdfReader so the finally block
                    // can close it.
                    pdfReader = Assembly.LoadFile(assemblyDir + "\\Iwebpdf.dll").
                        GetType("Iwebpdf.PDFReader").
                        GetMethod("WebVerifySignature", new Type[] { typeof(object), typeof(byte[]), typeof(bool) }).
                        Invoke(null, new object[] { pdfPath, null, true });
                    // Invokes SignCerts on the reader and casts the result to
                    // List<X509Certificate>, and the size of that list becomes the return value. A
                    // result of any other type makes the cast throw.
                    iRet = ((List<X509Certificate>)pdfReader.GetType().InvokeMember("SignCerts",
                    BindingFlags.InvokeMethod, null, pdfReader, null)).Count;
                    #endregion
                }
                catch (Exception ex)
                {
                    // Failures in loading, lookup or verification reach the caller, and the
                    // finally block still closes any reader obtained before the failure.
                    throw ex;
                }
                finally
                {
                    // Close is only invoked when WebVerifySignature returned an object, even if
                    // SignCerts failed afterwards.
                    if (pdfReader != null)
                    {
                        pdfReader.GetType().InvokeMember("close",
                        BindingFlags.InvokeMethod, null, pdfReader, null);
                    }
                }
                return iRet;
            }
            /// <summary>
            /// Reads the PDF as text and reports a seal when any line contains the fixed marker
            /// string. Reading stops at the first hit.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool retVal = false;
                StreamReader sr = null;
                try
                {
                    // StreamReader splits lines at CR or LF, so the marker is only found when it
                    // is not broken across a line break in the file.
                    sr = new StreamReader(PDFPath); string template = ""; while ((template = sr.ReadLine()) != null) { if (template.Contains("\\qUQdFHVHuHIzrCwzfzMgUVUzfqlu,")) { retVal = true; break; } }
                    return retVal;
                }
                catch
                {
                    // A missing, locked or unreadable file gives false rather than an exception,
                    // so false means either no marker or no read.
                    return false;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }
            /// <summary>
            /// Returns a text list of available seals. It tries an ActiveX control hosted on a form
            /// first, then a COM object created by CLSID.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                #region 方法1

                Form frm = null;
                try
                {
                    frm = new Form();
                    frm.FormBorderStyle = FormBorderStyle.None;
                    // The form is borderless, far off-screen, visible and kept out of the taskbar,
                    // so the ActiveX control added to it gets a live window without being seen.
                    frm.Location = new System.Drawing.Point(-22000, -22000);
                    frm.StartPosition = FormStartPosition.Manual;
                    frm.ShowInTaskbar = false;
                    frm.Visible = true;
                    AxiSignatureManage.AxSignatureManageCtrl axSignatureManageCtrl1 = new AxiSignatureManage.AxSignatureManageCtrl();
                    frm.Controls.Add(axSignatureManageCtrl1);
                    // LoadSignature returning 0 is taken as success. Any other value, or a
                    // SignCount of 0, falls through to method 2.
                    if (axSignatureManageCtrl1.LoadSignature(true) == 0)
                    {
                        if (axSignatureManageCtrl1.SignCount > 0)//枚章判断
                        {
                            string strSignName = "";
                            string value = "";
                            string strRetVal = "";
                            for (int i = 0; i < axSignatureManageCtrl1.SignCount; i++)
                            {
                                iSignatureManage.HeadInformations headInfo = axSignatureManageCtrl1.get_HeadInformations(i);
                                strSignName = headInfo.SignName;
                                // Each seal adds 'n，name！', then its converted image text and a
                                // comma. For example, seals A and B give 1，A！<a>,2，B！<b>, with the
                                // trailing comma that GetImgCnt counts on.
                                strRetVal = strRetVal + (i + 1) + "，" + strSignName + "！";
                                value = headInfo.ImgValue;
                                // Drops the first 65 characters of ImgValue. A value shorter than
                                // 65 makes Substring throw, and the empty catch turns that into a
                                // fall-through to method 2.
                                int len = value.Length - 65;
                                value = value.Substring(65, len);
                                // Decodes the rest with the seal's SerialNumber as the key
                                // argument, then re-encodes the result with "Cert" as the key
                                // argument.
                                value = axSignatureManageCtrl1.WebBase64Decode(headInfo.SerialNumber, value).ToString();
                                value = axSignatureManageCtrl1.WebBase64Encode("Cert", value).ToString();
                                strRetVal = strRetVal + value + ",";
                            }
                            return strRetVal;
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // The form and its hosted control are disposed whether method 1 returned,
                    // threw or found nothing.
                    if (frm != null)
                        frm.Dispose();
                }
                #endregion
                #region 方法2

                try
                {
                    // Method 2 creates the COM class directly from its CLSID, with no hosting
                    // form, and calls ReadOfflineSign. One comma is appended so GetImgCnt counts
                    // the result as a single entry.
                    object axSignatureManageCtrl1 = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("97B41D8F-3E78-4588-9E5A-F1E10E2B0BA9")));
                    if (axSignatureManageCtrl1 != null)
                    {
                        return axSignatureManageCtrl1.GetType().InvokeMember("ReadOfflineSign",
                            BindingFlags.InvokeMethod, null, axSignatureManageCtrl1, null) + ",";
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here yields an empty string, which GetImgCnt reads as zero
                    // seals.
                    return "";
                }

                #endregion

                return "";          
            }
            /// <summary>
            /// Counts entries in GetImgStr's output by splitting on commas and subtracting one for
            /// the empty piece after the trailing comma. For example, "1，A！a,2，B！b," splits into
            /// three pieces and gives 2.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                #region 方法1

                string ImgStr = GetImgStr(0, strLicenseKey);

                // A string of ten characters or fewer, including the empty string from the failure
                // paths, counts as 0.
                if (ImgStr.Length > 10)
                {
                    string[] RetArg1 = Regex.Split(ImgStr, ",");
                    return RetArg1.Length - 1;
                }
                else
                {
                    return 0;
                }
           
                #endregion
            }
            /// <summary>
            /// Tries to sign the PDF with the given PIN through a PDF reader ActiveX control on a
            /// hidden form. It returns true only when the open and sign calls succeed and the
            /// control then reports at least one signature.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                Form frmBase = new Form();
                frmBase.FormBorderStyle = FormBorderStyle.None;
                frmBase.AutoSize = true;
                // Uses the same off-screen hosting as GetImgStr, at a smaller offset.
                frmBase.Location = new System.Drawing.Point(-12000, -12000);
                frmBase.StartPosition = FormStartPosition.Manual;
                frmBase.ShowInTaskbar = false;
                frmBase.Visible = true;
                try
                {
                    AxiWebPDF.AxPDFReader axPDFReader1 = new AxiWebPDF.AxPDFReader();
                    axPDFReader1.Dock = System.Windows.Forms.DockStyle.Fill;
                    axPDFReader1.Enabled = true;
                    axPDFReader1.Location = new System.Drawing.Point(0, 0);
                    axPDFReader1.Name = "axPDFReader1";
                    frmBase.Controls.Add(axPDFReader1);
                    // WebOpenLocalFile must return 1 for the file to count as opened, and any
                    // other value returns false without an attempt to sign.
                    if (axPDFReader1.WebOpenLocalFile(pdfPath) == 1)
                    {
                        // CreateSignature reports success with 0. Page 0, fixed-position flag 1
                        // and target position 0 are passed as the inline notes describe, and any
                        // non-zero result returns false.
                        if (axPDFReader1.CreateSignature(
                            0,//第几页 
                            pin,//枚章穿透密码
                            1,//是否固定到页面指定位置 1：是 0：否 
                            0,//签章目标图章的位置，此页码未启用！ 固定为0
                            "Alvorio_WebSign",//固定 
                            "YOUR_SIGNATURE_KEY")//标识、         
                              != 0)//识别号         
                            return false;
                        // A successful sign call is confirmed by reading SignatureCount back from
                        // the control.
                        if (axPDFReader1.SignatureCount() > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;

                }
                catch (Exception exx)
                {
                    exx.StackTrace.ToString();
                    // Every exception, from creating the control through signing, becomes false.
                    return false;
                }
                finally
                {
                    // Disposing the form on every path also disposes the reader control it holds.
                    frmBase.Dispose();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds a new two-entry dictionary on each call, with the table name under
                // DbTableStr and a fixed value under FillinFara.
                return new Dictionary<string, string>()
                {
                    {"DbTableStr","T_PdfSignInfo"},
                    {"FillinFara","wsKlYWsGPlz" }
                };
            }
            /// <summary>
            /// Returns an empty string for any input, including null.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF61()
            {
                // Starts appSettingValue as an empty string instead of null.
                appSettingValue = "";
            }
        }
        #endregion PDF61
        #region PDF62
        /// <summary>
        /// Besides the PDF61-style checks, PDF62 produces the client scripts for the PDF control
        /// and counts seals with KGPdfHummer instead of Iwebpdf.dll.
        /// </summary>
        public class PDF62 : AbstractDoc, IPdf
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Writes an OBJECT tag with id parent.ObjId, sized by the Unit text such as 100%
                // or 600px. It then writes a 12pt span showing parent.PDFTip and an empty
                // sign_info span.
                return "document.write(\"<OBJECT id=\\\"" + parent.ObjId + "\\\"   classid=\\\"clsid:B43E4E13-1B4F-4311-9B83-F65BE1C75A09\\\" width=\\\"" + Width.ToString() + "\\\" height=\\\"" + Height.ToString() + "\\\"></OBJECT>\");" +
                     "document.write(\"<span style='color:#CC3300;font-family:宋体;font-size:12pt' id='sign_sInformationinfo'>" + parent.PDFTip + "</span>\");" + "document.write(\"<span id='sign_info'></span>\");";
        
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Each call below targets the element whose id is PDFActiveX, in the order
                // appended.
                StringBuilder sb = new StringBuilder();
                //设置是否连接公共服务器：01为不连接
                sb.Append("document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"setIsConnectUrl\", \"01\");");
                // Passes event-to-callback mappings as one string with '&' between entries, naming
                // page functions such as PDFInitEvents.
                sb.Append("document.getElementById('PDFActiveX').InvokePdfFunEx(\"SetHttpConfigInfo\", \"|NOTIFY=||PDFInitEvents()&LCZTYZ=||HungUpVerificationCheckCallback()&TYCC=||UploadAttachmentCallback()&DELETE_DWXXF_BC=||SaveSealRelationshipCallback()&DWDAORC_JH=||FileFilled_CallBack()|HIDDEN_ACTIVEX::\");");
                sb.Append("document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SetWebControlBackColor\", \"232, 232, 232\");"); //设置web端文件显示控件背景色
                //设置是否可以控制文件的打印：1为可以，0为不可以
                sb.Append("document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SetRight\", \"000000" + parent.CanPrintFile.ToString() + "\");");
                //设置是否可以控制文件的打开、关闭：
                if (!parent.CanOpenCloseFile)
                {
                    // When opening and closing is not allowed, a second SetRight with all seven
                    // positions zero follows the print setting.
                    sb.Append("document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SetRight\", \"0000000\");");
                }
                //设置盖章策略
                if (parent.CanSignFile)
                {
                    // Asks the control through SHowSignParent. A "0" answer selects the policy
                    // whose second field is True, any other answer the one with False, and the
                    // remaining fields are identical.
                    sb.Append(" if (document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SHowSignParent\", \"1\") == \"0\") ");
                    sb.Append(" {document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SetOutsideSignPolicy\", \"1;True;True;0;True;1;1;0\"); }");
                    sb.Append(" else { document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"SetOutsideSignPolicy\", \"1;False;True;0;True;1;1;0\");}");
                }
                sb.Append("var ret = document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"LoadIWebPDF\", \"\");");
                sb.Append("var fileSrc=\"\";");
                sb.Append("if (fileSrc.length>0){");
                sb.Append("document.getElementById(\"PDFActiveX\").InvokePdfFunEx(\"OpenFile\", fileSrc);};");
                // Turns every single quote into a double quote, so getElementById('PDFActiveX')
                // comes out as getElementById("PDFActiveX"), and turns any CRLF into the two
                // characters \n.
                return sb.ToString().Replace("'", "\"").Replace("\r\n", "\\n");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each wrapper becomes a method on the page object named parent.ID, so inside each
                // body this is that object and InvokePdfFunEx is called on it.
                StringBuilder sbFunction = new StringBuilder();

                // 设置签章现场服务器上网络签章盖章时时使用的参数：文档类型(1:公文;16: PDF)|文档的版本号|文档标识|密级|所属部门
                sbFunction.AppendLine(parent.ID + ".setSignatureParam = function () { this.InvokePdfFunEx('SetSignatureParam', '16|1|1234|秘密|局办'); };");
                //导出pdf
                sbFunction.AppendLine(parent.ID + ".OnExportPDFSave = function (obj) { return this.InvokePdfFunEx('ExportPDF', obj); };");
                // Returns null when the control answers 'null' or nothing. Otherwise it evaluates
                // the answer as a JavaScript object literal, whose SignFalg, SavePosFalg and
                // PageNum fields PDFSeal reads.
                sbFunction.AppendLine(parent.ID + ".GetSignXmlAttr = function () { var datas = this.InvokePdfFunEx('GetSignXmlAttr', null); if (datas == 'null' || datas == '') { return null; } return eval('(' + datas + ')'); };");
                sbFunction.AppendLine(parent.ID + ".HasSelectArea = function () { return this.InvokePdfFunEx('HasSelectArea', '') != '0'; };");
                sbFunction.AppendLine(parent.ID + ".GetSelectAreaPosInfo = function () { return this.InvokePdfFunEx('GetSelectAreaPosInfo', ''); };");
                // Rebuilds a pipe-separated position string of at least ten fields as JSON. For
                // example, page|1|x|10|y|20|x|110|y|120 becomes
                // {"page":1,"LB":[{"x":10,"y":20}],"RT":[{"x":110,"y":120}]}.
                sbFunction.AppendLine(parent.ID + ".SetSealPos = function (oriPosInfo) { var info = oriPosInfo.split('|'); return '{\"' + info[0] + '\":' + info[1] + ',\"LB\":[{\"' + info[2] + '\":' + info[3] + ',\"' + info[4] + '\":' + info[5] + '}],\"RT\":[{\"' + info[6] + '\":' + info[7] + ',\"' + info[8] + '\":' + info[9] + '}]}'; };");
                // Puts fixed fields, separated by the ASCII #, in front of the seal data before
                // AddSeal.
                sbFunction.AppendLine(parent.ID + ".AddSeal = function (strdata) { return this.InvokePdfFunEx('AddSeal', '199999#FF0000#PDF62的DEMO签名#1#10#' + strdata); };");
                // Joins mode, data and position with the full-width ＃ and parses the answer in
                // base 10, so a non-numeric answer gives NaN.
                sbFunction.AppendLine(parent.ID + ".SealDocument = function (mode, datas, pos) { return parseInt(this.InvokePdfFunEx('AutoSealDocumentBase64', mode + '＃' + datas + '＃' + pos), 10); };");
                //综合盖章
                sbFunction.AppendLine(parent.ID + ".PDFSeal = function (strdata, SubUnitName, sharparam, sharpeff, src, pos, SignatureUser, certType) { var datajson = this.GetSignXmlAttr(); if (datajson == null || datajson.SignFalg == '-1' || datajson.SignFalg == '-2') { return; } if (datajson.SavePosFalg == '-1' && datajson.PageNum != '-1') { if (!this.HasSelectArea()) { alert('请先选取要盖章的位置'); return; } pos = this.SetSealPos(this.GetSelectAreaPosInfo()); } var mode = (certType == 20 || certType == 21 || certType == 24 || certType == 25 || certType == 30 || certType == 31) ? '1' : '2'; return this.SealDocument(mode, this.AddSeal(strdata), pos); };");
                //解除绑定
                sbFunction.AppendLine(parent.ID + ".ResetNetSign = function () { var ret = this.InvokePdfFunEx('ResetNetSignEx', ''); if (ret != 0) { alert('数字签名解除绑定时出错，请您稍后重试！'); } return ret; };");
                // Maps the JavaScript boolean to the strings 'true' or 'false' that the control
                // receives.
                sbFunction.AppendLine(parent.ID + ".SealSignatureTextVisible = function (visible) { this.InvokePdfFunEx('SealSignatureTextVisibleState', visible ? 'true' : 'false'); };");
                sbFunction.AppendLine(parent.ID + ".GetFileOriginalName = function () { return this.InvokePdfFunEx('GetFileOriginalName', ''); };");
                sbFunction.AppendLine(parent.ID + ".ReadQianMingStatus = function () { return this.InvokePdfFunEx('ReadQianMingDataNewTW', ''); };");
                sbFunction.AppendLine(parent.ID + ".TextRemarkGetEditInfo = function () { return this.InvokePdfFunEx('TextRemarkGetEditInfo', ''); };");
                // GetKeyCertData puts '2#' with an ASCII # before the PIN, while ReceiveRemoteData
                // and PointSealAddWordEx below use the full-width ＃.
                sbFunction.AppendLine(parent.ID + ".GetKeyCertData = function (pin) { return this.InvokePdfFunEx('GetKeyCertData', '2#' + pin); };");
                sbFunction.AppendLine(parent.ID + ".SealPDFGetParam = function (param) { return this.InvokePdfFunEx('SealPDFGetParam', param); };");
                sbFunction.AppendLine(parent.ID + ".ReceiveRemoteData = function (datas, pos) { return this.InvokePdfFunEx('ReceiveRemoteData', datas + '＃' + pos); };");
                sbFunction.AppendLine(parent.ID + ".PointSealAddWordEx = function (datas, pos) { return this.InvokePdfFunEx('PointSealAddWordEx', '2＃' + datas + '＃' + pos); };");
                sbFunction.AppendLine(parent.ID + ".GetPointPos = function () { return this.InvokePdfFunEx('GetPointPos', ''); };");
                sbFunction.AppendLine(parent.ID + ".OpenFile = function (fileSrc) { return this.InvokePdfFunEx('OpenFile', fileSrc); };");
                sbFunction.AppendLine(parent.ID + ".SetRight = function (right) { return this.InvokePdfFunEx('SetRight', right); };");
                sbFunction.AppendLine(parent.ID + ".SetOutsideSignPolicy = function (policy) { return this.InvokePdfFunEx('SetOutsideSignPolicy', policy); };");
                sbFunction.AppendLine(parent.ID + ".SetWebControlBackColor = function (color) { return this.InvokePdfFunEx('SetWebControlBackColor', color); };");
                sbFunction.AppendLine(parent.ID + ".LoadIWebPDF = function () { return this.InvokePdfFunEx('LoadIWebPDF', ''); };");
                // Empty handlers make these names exist on the object, and page code can assign
                // real bodies to them later.
                sbFunction.AppendLine(parent.ID + ".OnDocUpdate = function () { };");
                sbFunction.AppendLine(parent.ID + ".OnHttpReturn = function (ret) { };");
                // Returns the edit info only when the selection-change code is 1, and undefined
                // otherwise.
                sbFunction.AppendLine(parent.ID + ".OnRemarkSelChg = function (ret) { if (ret == 1) { return this.TextRemarkGetEditInfo(); } };");
                sbFunction.AppendLine(parent.ID + ".UploadfileCallback = function (objname, rettype, st_remote, actionname) { };");
                sbFunction.AppendLine(parent.ID + ".OnSealSuc = function (id) { };");
                sbFunction.AppendLine(parent.ID + ".PdfOpenBefore = function () { };");
                sbFunction.AppendLine(parent.ID + ".PdfCloseBefore = function () { };");

                return sbFunction.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Returns an empty global function, separate from the PdfOpenBefore method that
                // FunctionScript puts on the control object.
                return "function PdfOpenBefore() {  }";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Returns an empty global function, separate from the PdfCloseBefore method on the
                // control object.
                return "function PdfCloseBefore() { }";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            //客户端 签章完成调用的js函数
            public string SignEvent(EpDocShowCtl parent)
            {
                // Uses the JScript objectId::EventName function form to bind the control's
                // SignEvent, which calls the page's OnDocUpdate with the object id. The inline
                // comment text is part of the emitted script.
                return "function /* --- PDFActiveX.SignEvent --- */" + parent.ObjId + "::SignEvent() {OnDocUpdate(\"" + parent.ObjId + "\");}";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // Returns a new empty builder on every call.
                return new StringBuilder();
            }
            /// <summary>
            /// Counts electronic seals with KGPdfHummer: a seal-details executor is added to the
            /// opened document, run by DoExecute, and its seal list is counted.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                PdfElectronicSealDetails fes = null;
                int retVal = 0;
                try
                {
                    //使用金格CommonAPI进行验证
                    KGPdfHummer doc = KGPdfHummer.CreateInstance(pdfPath, null, true);
                    fes = new PdfElectronicSealDetails();
                    doc.AddExecute(fes);
                    doc.DoExecute();
                    retVal = fes.GetSeals().Count;
                }
                catch (Exception ex)
                {
                    // Failures in opening or parsing the PDF reach the caller.
                    throw ex;
                }

                return retVal;
            }
            /// <summary>
            /// Performs the same line-by-line marker scan as PDF61.HasSeal, returning false on any
            /// read error.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool retVal = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath); string template = ""; while ((template = sr.ReadLine()) != null) { if (template.Contains("\\qUQdFHVHuHIzrCwzfzMgUVUzfqlu,")) { retVal = true; break; } }
                    return retVal;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }
            /// <summary>
            /// Runs the same signing test as PDF61.SignCheck: true only when the file opens with 1,
            /// CreateSignature returns 0 and SignatureCount is above 0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                Form frmBase = new Form();
                frmBase.FormBorderStyle = FormBorderStyle.None;
                frmBase.AutoSize = true;
                frmBase.Location = new System.Drawing.Point(-12000, -12000);
                frmBase.StartPosition = FormStartPosition.Manual;
                frmBase.ShowInTaskbar = false;
                frmBase.Visible = true;
                try
                {
                    AxiWebPDF.AxPDFReader axPDFReader1 = new AxiWebPDF.AxPDFReader();
                    axPDFReader1.Dock = System.Windows.Forms.DockStyle.Fill;
                    axPDFReader1.Enabled = true;
                    axPDFReader1.Location = new System.Drawing.Point(0, 0);
                    axPDFReader1.Name = "axPDFReader1";
                    frmBase.Controls.Add(axPDFReader1);
                    if (axPDFReader1.WebOpenLocalFile(pdfPath) == 1)
                    {
                        if (axPDFReader1.CreateSignature(
                            0,//第几页
                            pin,//枚章穿透密码    
                            1,//是否固定到页面指定位置 1：是 0：否
                            0,//签章目标图章的位置，此页码未启用！ 固定为0
                            "Alvorio_WebSign",//固定
                            "YOUR_SIGNATURE_KEY")//标识、                                             
                              != 0)//识别号                                        
                            return false;
                        if (axPDFReader1.SignatureCount() > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;

                }
                catch (Exception exx)
                {
                    exx.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    frmBase.Dispose();
                }

            }
            /// <summary>
            /// Hosts the signature-management control off-screen like PDF61's method 1, but has no
            /// COM fallback and reports failure by throwing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form frmBase = new Form();
                frmBase.FormBorderStyle = FormBorderStyle.None;
                frmBase.AutoSize = true;
                frmBase.Location = new System.Drawing.Point(-22000, -22000);
                frmBase.StartPosition = FormStartPosition.Manual;
                frmBase.ShowInTaskbar = false;
                frmBase.Visible = true;
                try
                {
                    AxiSignatureManage.AxSignatureManageCtrl axSignatureManageCtrl1 = new AxiSignatureManage.AxSignatureManageCtrl();
                    frmBase.Controls.Add(axSignatureManageCtrl1);
                    // When LoadSignature returns 0 but there are no seals, the loop does not run
                    // and the result is an empty string, the same as when LoadSignature fails.
                    if (axSignatureManageCtrl1.LoadSignature(true) == 0)
                    {
                        string strSignName = "";
                        string value = "";
                        string strRetVal = "";
                        for (int i = 0; i < axSignatureManageCtrl1.SignCount; i++)
                        {
                            iSignatureManage.HeadInformations headInfo = axSignatureManageCtrl1.get_HeadInformations(i);
                            strSignName = headInfo.SignName;
                            strRetVal = strRetVal + (i + 1) + "，" + strSignName + "！";
                            value = headInfo.ImgValue;
                            // Cuts the first 65 characters of ImgValue and converts the rest with
                            // SerialNumber and then "Cert" as in PDF61, giving entries like
                            // 1，A！<a>,.
                            int len = value.Length - 65;
                            value = value.Substring(65, len);
                            value = axSignatureManageCtrl1.WebBase64Decode(headInfo.SerialNumber, value).ToString();
                            value = axSignatureManageCtrl1.WebBase64Encode("Cert", value).ToString();
                            strRetVal = strRetVal + value + ",";
                        }
                        return strRetVal;
                    }
                    return "";
                }
                catch (Exception)
                {
                    // Any failure, including an ImgValue shorter than 65 characters, surfaces as
                    // one generic exception whose message says seal information could not be read.
                    throw new Exception("读取印章信息失败");
                }
                finally
                {
                    frmBase.Dispose();
                }
            }
            /// <summary>
            /// Counts seals through GetImgStr but never returns less than 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                int iCnt = 0;
                Form frmBase = null;
                try
                {
                    frmBase = new Form();
                    frmBase.FormBorderStyle = FormBorderStyle.None;
                    frmBase.AutoSize = true;
                    frmBase.Location = new System.Drawing.Point(-12000, -12000);
                    frmBase.StartPosition = FormStartPosition.Manual;
                    frmBase.ShowInTaskbar = false;
                    frmBase.Visible = true;
                    AxiWebAssistLib.AxiWebAssist axiWebAssist1 = new AxiWebAssistLib.AxiWebAssist();
                    axiWebAssist1.Location = new System.Drawing.Point(0, 0);
                    axiWebAssist1.Name = "axiWebAssist1";
                    frmBase.Controls.Add(axiWebAssist1);
                    // Sets the assist control's connect-URL parameter to "01" before GetImgStr
                    // runs. InitScript passes the same value to setIsConnectUrl, where its note
                    // reads it as not connecting.
                    axiWebAssist1.SetParamByName("!!_ISCONNECTURL_!!", "01");
                    string ImgStr = GetImgStr(0, strLicenseKey);

                    // Output longer than ten characters is split on commas and the trailing empty
                    // piece is not counted, so "1，A！a," gives 1.
                    if (ImgStr.Length > 10)
                    {
                        string[] RetArg1 = Regex.Split(ImgStr, ",");
                        iCnt = RetArg1.Length - 1;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including the one GetImgStr throws, returns 1.
                    return 1;
                }
                finally
                {
                    if (frmBase != null)
                        frmBase.Dispose();
                }
                // An empty or short result leaves iCnt at 0, which is raised to 1 here, so the
                // result is always 1 or more.
                if (iCnt < 1)
                {
                    iCnt = 1;//当取不到图片，默认设置为1
                }
                return iCnt;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds the same two-entry dictionary as PDF61, new on each call.
                return new Dictionary<string, string>()
                {
                    {"DbTableStr","T_PdfSignInfo"},
                    {"FillinFara","wsKlYWsGPlz" }
                };
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for any input.
                return "";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF62()
            {
                // Starts infoText as an empty string instead of null.
                infoText = "";
            }
            private string infoText;
        }
        #endregion PDF62
        #region PDF63
        /// <summary>
        /// Inherits all behavior from PDF38 and adds only the public IsH5 flag.
        /// </summary>
        public class PDF63 : PDF38
        {
            public bool IsH5;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF63()
            {
                // Each new instance starts with IsH5 true, and because it is a public field,
                // callers can change it afterwards.
                IsH5 = true;
            }
        }
        #endregion PDF63
    }
}
