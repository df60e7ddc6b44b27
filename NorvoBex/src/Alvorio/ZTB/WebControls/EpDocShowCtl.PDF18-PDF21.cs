/*
 * Builds the HTML and JavaScript text for a browser-hosted PDF object, through four strategy
 * classes nested in EpDocShowCtl that each derive from AbstractDoc and implement IPdf.
 * Script-building methods take the parent control and read its ObjId, ID and PDFTip, plus its
 * CanOpenCloseFile, CanPrintFile and CanSignFile flags, then return the markup as strings. PDF19
 * and PDF20 override CreateObjScript, InitScript, OpenScript, CloseScript and FunctionScript,
 * while PDF21 overrides CreateObjScript to emit four objects. On the server side, HasSeal scans
 * the PDF file's text for a signature handler name. Several other IPdf members return fixed values
 * or throw NotSupportedException.
 */
namespace Alvorio.ZTB.WebControls
{
    using System;
using System.Collections.Generic;
    using System.Drawing.Design;
using System.IO;
using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Alvorio.ZTB;

    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// PDF18
        /// </summary>
        public partial class PDF18 : AbstractDoc, IPdf
        {

            /// <summary>签章事件
            /// 
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Returns a script block bound through the for/event attributes to the
                // OnSignatureComplete event of the element whose id is parent.ObjId, so the
                // browser calls that element's UploadWithWebBrowser when a signature finishes;
                // with ObjId "pdf1" the result is <script language="javascript" for="pdf1"
                // event="OnSignatureComplete()"> then pdf1.UploadWithWebBrowser(); then </script>.
                return "<script language=\"javascript\" for=\"" + parent.ObjId +
                    "\" event=\"OnSignatureComplete()\">\n"
                    + parent.ObjId
                    + ".UploadWithWebBrowser();\n"
                    + "</script>";
            }

            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder, so this class adds no extra object-creation
                // script.
                return new StringBuilder();
            }

            /// <summary>获取签章数量
            /// 
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Every call throws NotSupportedException, so a seal count can't be obtained
                // through this class; callers must use HasSeal for a yes/no answer instead.
                throw new NotSupportedException();
            }

            /// <summary>是否有盖章信息
            /// 
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Stays false unless a matching line is found, so an empty file yields false.
                bool bReturn = false;
                StreamReader readfile = null; //可读取文件的对象
                try
                {
                    // Opens the file as text with the reader's default encoding; a null, empty or
                    // missing path throws here and is turned into false by the catch below.
                    readfile = new StreamReader(PDFPath);
                    string linedata;
                    // Reads line by line, so the marker is found only if it sits whole within one
                    // line as split by the reader's line breaks.
                    while ((linedata = readfile.ReadLine()) != null) //读取一行数据
                    {
                        //若这行数据包含数字签字头"Adobe.PPKLite"，则证明有签字痕迹
                        if (linedata.Contains("Adobe.PPKLite"))
                        {
                            // The first line containing the handler name is enough, so the scan
                            // stops early instead of reading the rest of the file.
                            bReturn = true;
                            break;
                        }
                    }
                    return bReturn;
                }
                catch
                {
                    // Any failure while opening or reading, such as a missing file or a denied
                    // access, is reported as "no seal" rather than passed to the caller.
                    return false;
                }
                finally
                {
                    // Runs after either return, so the file handle is released whether the scan
                    // succeeded, stopped early or failed.
                    if (readfile != null)
                    {
                        readfile.Close();
                    }
                    readfile = null;
                }

            }

            /// <summary>获取印章图片
            /// 
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Always returns the empty string, whatever index or key is passed.
                return "";
            }

            /// <summary>获取签章数量
            /// 
            /// </summary>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // Every call throws NotSupportedException, so no image count is available from
                // this class.
                throw new NotSupportedException();
            }
            /// <summary>
            /// 签名验证
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Every call throws NotSupportedException, so signature verification isn't offered
                // by this class.
                throw new NotSupportedException();
            }

            /// <summary>签章信息
            /// 
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            { 
                // Builds a fresh two-entry result on each call, independent of any document:
                // errCode "0001" with the message that the document's signature count is 0.
                var o = new Dictionary<string, string>();
                o.Add("errCode", "0001");
                o.Add("errMsg", "文档签章数为0！");  
                return o;
            }

            /// <summary>签章时间
            /// 
            /// </summary>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                // Always returns the empty string; the license argument is not read.
                return "";
                
            }
            public PDF18()
            {
                // Clears both inherited settings to empty strings when the object is built.
                _ModuleTag = "";
                placeholderText = "";
            }
        }

        /// <summary>
        /// PDF19
        /// </summary>
        public class PDF19 : AbstractDoc, IPdf
        {
            #region AbstractDoc方法重写
            /// <summary>创建pdf对象
            /// 
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // Emits one object element whose id is parent.ObjId, so script elsewhere can
                // address it by that id. Width and height come from Unit.ToString, for example
                // Unit.Pixel(800) gives "800px" and Unit.Percentage(100) gives "100%". DocURL is
                // filled from parent.PDFTip. The nested comment/embed pair is a fallback that only
                // a browser without the object's support renders.
                return @"<object classid=""clsid:360AA401-80B6-4828-AC7F-66DFE94C0AB5"" 
        id=""" + parent.ObjId + @""" width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
        codebase=""https://www.pdfforge.cn/CertControl/WebProof.cab#version=18,0,0,199"">
            <param name=""DocURL"" value=""" + parent.PDFTip + @""">
            <param name=""SoftMode"" value=""0"">
            <param name=""Palette"" value=""-1"">
            <param name=""Menubar"" value=""0"">
            <param name=""Toolbar"" value=""0"">
            <comment>
            <embed Palette=""true"" 
                Menubar=""false"" 
                Toolbar=""false"" type=""application/pdf"">
            </embed>
            </comment>
            </object>";

            }

            /// <summary>初始化js
            /// 
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Collects one statement per restricted feature. When all three permission flags
                // are true, nothing is appended and the method returns the empty string.
                StringBuilder retStr = new StringBuilder();

                //添加操作功能按钮
                if (parent.CanOpenCloseFile == false)
                {
                    // Hides the active open/close buttons and shows their _ebtn counterparts;
                    // setting display to "" restores the element's default display instead of
                    // forcing a value.
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnOpenFile\").style.display =\"none\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_ebtnOpenFile\").style.display = \"\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnCloseFile\").style.display =\"none\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_ebtnCloseFile\").style.display = \"\";");
                }
                // Print is disabled rather than hidden, so the button stays visible but can't be
                // clicked.
                if (parent.CanPrintFile == false)
                {
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnPrintFile\").disabled = true;");
                }
                // The sign permission controls the element with the _btnPrintSign suffix, not a
                // separate sign button.
                if (parent.CanSignFile == false)
                {
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnPrintSign\").disabled = true;");
                }
                // The statements are returned without a function wrapper, so they run wherever the
                // caller places them.
                return retStr.ToString();
            }

            /// <summary>创建打开pdf文件的脚本
            /// 
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Returns only the header of an if statement; whatever statement the caller
                // appends after it runs only when act_OpenCloseFile(2) returns true. Argument 2 is
                // used for opening and 1 for closing.
                return @"if (act_OpenCloseFile(2) == true)";
            }

            /// <summary>创建关闭pdf的脚本
            /// 
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Same shape as OpenScript, but it passes 1, so the appended statement runs only
                // when the close action reports true.
                return @"if (act_OpenCloseFile(1) == true)";
            }

            /// <summary>签章事件
            /// 
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Produces the same event-binding script as PDF18.SignEvent, tied to parent.ObjId.
                return "<script language=\"javascript\" for=\"" + parent.ObjId 
                    + "\" event=\"OnSignatureComplete()\">\n" 
                    + parent.ObjId 
                    + ".UploadWithWebBrowser();\n" 
                    + "</script>";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Defines two page-turn handlers for a two-page spread view. Their element ids are
                // prefixed with 's' plus parent.ID, unlike the ids used in InitScript.
                StringBuilder retStr = new StringBuilder();
                retStr.AppendLine("//多页图形左右翻页");
                retStr.AppendLine("function OnPrePageButtonUp(pdfpageno,pagecont)");
                retStr.AppendLine("{");
                // The previous-page handler shows odd page numbers as they are and moves even ones
                // up by one: page 5 shows 5, and page 4 shows 5.
                retStr.AppendLine("if(pdfpageno %2 > 0)");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divImgForMultiView').innerText=pdfpageno;");
                retStr.AppendLine("else");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divImgForMultiView').innerText=(pdfpageno+1);");

                // The range label pairs the page with the one before it: page 4 gives "3-4". Page
                // 1 is handled separately to avoid "0-1" and gives "1-1".
                retStr.AppendLine("if(pdfpageno==1)");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divPageNoForMultiView').innerText=pdfpageno+'-'+pdfpageno;");
                retStr.AppendLine("else");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divPageNoForMultiView').innerText=(pdfpageno-1)+'-'+pdfpageno;");

                //重置起始页码
                retStr.AppendLine("var hidIndex = document.getElementById('s" + parent.ID + "_hidIndex');");
                // Stores the current page as the new starting index in the hidden field, so a
                // later turn or postback can start from it.
                retStr.AppendLine("hidIndex.value = pdfpageno;");

                retStr.AppendLine("}");
                retStr.AppendLine("");

                retStr.AppendLine("//多页图形左右翻页");
                retStr.AppendLine("function OnNextPageButtonUp(pdfpageno,pagecont)");
                retStr.AppendLine("{");
                // This handler mirrors the previous one in reverse: even pages are shown as they
                // are and odd ones move down by one, so page 4 shows 4 and page 5 shows 4.
                retStr.AppendLine("if(pdfpageno %2 < 1)");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divImgForMultiView').innerText=pdfpageno;");
                retStr.AppendLine("else");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divImgForMultiView').innerText=(pdfpageno-1);");

                // The range label uses the same formula as the previous-page handler: page 5 gives
                // "4-5", and page 1 gives "1-1".
                retStr.AppendLine("if(pdfpageno==1)");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divPageNoForMultiView').innerText=pdfpageno+'-'+pdfpageno;");
                retStr.AppendLine("else");
                retStr.AppendLine("document.getElementById('s" + parent.ID + "_divPageNoForMultiView').innerText=(pdfpageno-1)+'-'+pdfpageno;");

                //重置起始页码
                retStr.AppendLine("var hidIndex = document.getElementById('s" + parent.ID + "_hidIndex');");
                // Both handlers record the raw page number, not the adjusted number shown above.
                retStr.AppendLine("hidIndex.value = pdfpageno;");

                retStr.AppendLine("}");

                // Returns only function declarations, so nothing runs until the object calls these
                // handlers by name.
                return retStr.ToString();
            }
            #endregion

            /// <summary>创建pdf对象js
            /// 
            /// </summary>
            /// <returns></returns>
            public StringBuilder CreateJSObject()
            {
			    // As in PDF18, returns a new, empty builder.
			    return new StringBuilder();
            }

            /// <summary>获取签章数量
            /// 
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Every call throws NotSupportedException, as in PDF18.
                throw new NotSupportedException();
            }

            /// <summary>是否有盖章信息
            /// 
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Uses the same line-by-line scan as PDF18.HasSeal: true at the first line
                // containing the handler name, and false for no match or any exception.
                bool bReturn = false;
                StreamReader readfile = null; //可读取文件的对象
                try
                {
                    readfile = new StreamReader(PDFPath);
                    string linedata;
                    while ((linedata = readfile.ReadLine()) != null) //读取一行数据
                    {
                        //若这行数据包含数字签字头"Adobe.PPKLite"，则证明有签字痕迹
                        if (linedata.Contains("Adobe.PPKLite"))
                        {
                            bReturn = true;
                            break;
                        }
                    }
                    // The finally block still closes the reader after this return.
                    return bReturn;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (readfile != null)
                    {
                        readfile.Close();
                    }
                    readfile = null;
                }
            }

            /// <summary>获取印章图片
            /// 
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Always returns the empty string.
                return "";
            }

            /// <summary>获取签章数量
            /// 
            /// </summary>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // Every call throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>签名验证
            /// 
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Every call throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>签章信息
            /// 
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                var o = new Dictionary<string, string>();
                // Unlike PDF18 and PDF20, this always reports errCode "0000" with the message that
                // the signature count is 1, whatever the document holds.
                o.Add("errCode", "0000");
                o.Add("errMsg", "文档签章数为1！");  

                return o;
            }

            public string GetQZEndTime(string strLic)
            {
                // Always returns the empty string.
                return "";

            }



        }


        /// <summary>
        /// PDF20
        /// </summary>
        public class PDF20 : AbstractDoc, IPdf
        {
            #region AbstractDoc 方法重写
            /// <summary>创建PDF对象脚本
            /// 
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // Same structure as PDF19, but with a different classid and cab path, explicit
                // closing param tags, and no Menubar or Toolbar params. The id is still
                // parent.ObjId, so the functions from FunctionScript can reach it.
                return @"<object classid=""clsid:FAF2C49F-CA93-4E16-B9BB-8E09F203FDD2"" 
        id=""" + parent.ObjId + @""" width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
        codebase=""https://www.pdfforge.cn/CertControl/ffsetup.cab#version=20,0,0,24"">
            <param name=""DocURL"" value=""" + parent.PDFTip + @"""></param>
            <param name=""SoftMode"" value=""0""></param>
            <param name=""Palette"" value=""0""></param>
            <comment>
            <embed Palette=""true"" 
                Menubar=""false"" 
                Toolbar=""false"" type=""application/pdf"">
            </embed>
            </comment>
            </object>";

            }

            /// <summary>初始化JS
            /// 
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Builds the same permission statements as PDF19.InitScript; only the order within
                // the open/close group differs, which doesn't change the result.
                StringBuilder retStr = new StringBuilder();

                //功能按钮
                if (parent.CanOpenCloseFile == false)
                {
                    // Shows the _ebtn variants and hides the active buttons, so the user sees the
                    // alternate controls when open/close is not allowed.
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_ebtnOpenFile\").style.display = \"\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnOpenFile\").style.display  = \"none\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_ebtnCloseFile\").style.display = \"\";");
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnCloseFile\").style.display = \"none\";");
                }
                // Disables rather than hides, as in PDF19.
                if (parent.CanPrintFile == false)
                {
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnPrintFile\").disabled = true;");
                }
                if (parent.CanSignFile == false)
                {
                    retStr.AppendLine("document.getElementById(\"" + parent.ID + "_btnPrintSign\").disabled = true;");
                }

                // Returns the empty string when every permission flag is true.
                return retStr.ToString();
            }

            /// <summary>创建打开文件脚本
            /// 
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Returns an if header for the caller to complete; opening passes 2 to
                // act_OpenCloseFile.
                return @"if( act_OpenCloseFile(2) == true )";
            }

            /// <summary>创建关闭文件脚本
            /// 
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Returns an if header for the caller to complete; closing passes 1.
                return @"if(act_OpenCloseFile(1) == true )";
            }

            /// <summary>签章事件
            /// 
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Produces the same event-binding script as PDF18 and PDF19.
                return "<script language=\"javascript\" for=\"" + parent.ObjId + "\" event=\"OnSignatureComplete()\">\n" + parent.ObjId + ".UploadWithWebBrowser();\n" + "</script>";
            }



            /// <summary>创建functionjs
            /// 
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder retStr = new StringBuilder();
                // This top-level statement runs as soon as the script loads and re-enables the
                // sign button. Its id is built at run time from the page variable epdocctlid.
                retStr.AppendLine("document.getElementById('s'+epdocctlid+'_btnPrintSign').disabled = false;");
                retStr.AppendLine("");
                retStr.AppendLine("//pdf控件shuangji签章");
                // Defines a handler named after the control, so several controls on one page don't
                // clash. With ID "doc1" it is doc1_DbClkSignatureBox.
                retStr.AppendLine("function " + parent.ID + "_DbClkSignatureBox(sealid, left, top, width, height)");
                retStr.AppendLine("{");
                // Saves the clicked seal id in the control's hidden field before signing, so later
                // script can read which seal was used.
                retStr.AppendLine("document.getElementById('"+parent.ID + "_hidSignId').value = sealid;");

                // In a plain function call, this is the window, so this.pdf1 reaches the element
                // exposed under its id. The object's own URL and Login properties are passed back
                // into its DirectSealSignature method together with the seal id.
                retStr.AppendLine("this." + parent.ObjId + ".DirectSealSignature(sealid, " + parent.ObjId + ".URL, " + parent.ObjId + ".Login);");
                retStr.AppendLine("}");
                retStr.AppendLine("");
                retStr.AppendLine("//pdf控件签章");
                // Defines a handler that starts signing without a preselected seal: with ID "doc1"
                // and ObjId "pdf1" it becomes doc1_SignatureOperate(){
                // this.pdf1.SealSignature(pdf1.URL, pdf1.Login); }.
                retStr.AppendLine("function " + parent.ID + "_SignatureOperate()");
                retStr.AppendLine("{");
                retStr.AppendLine("this." + parent.ObjId + ".SealSignature(" + parent.ObjId + ".URL, " + parent.ObjId + ".Login);");
                retStr.AppendLine("}");

                retStr.AppendLine("");
                // Declares the completion handler named after parent.ID.
                retStr.AppendLine("function "+parent.ID+"_OnSignatureComplete()");
                retStr.AppendLine("{");
                
                retStr.AppendLine("//" + parent.ID + "_ChangeSignImage(document.getElementById('" + parent.ID + "_hidSignId').value);");
                retStr.AppendLine("//document.getElementById(\"" + parent.ObjId + "_btnOpenFile\").disabled = true;");
                retStr.AppendLine("//document.getElementById(\"" + parent.ObjId + "_btnPrintSign\").disabled = true;");
                retStr.AppendLine("//document.getElementById(\"" + parent.ObjId + "_btnSignature\").disabled = true;");
                retStr.AppendLine("//document.getElementById(\"" + parent.ObjId + "_btnSignatureVerify\").disabled = false;");
                retStr.AppendLine("//document.getElementById(\"" + parent.ObjId + "_btnShowSignatureInfo\").disabled = false;");

                retStr.AppendLine("//获取PDF签章信息");
                retStr.AppendLine("//"+parent.ID+"_divSignInfo.innerText = "+parent.ObjId+".GetSignature() + \"签章时间：\" + "+parent.ObjId+".SignTime;");

                retStr.AppendLine("//var parmName,parmValue;");
                retStr.AppendLine("//parmName=encodeURIComponent('businessid');");
                retStr.AppendLine("//parmValue=encodeURIComponent(document.getElementById('BusinessID').value);");
                retStr.AppendLine("//var sPost = parmName+'='+parmValue;");
                retStr.AppendLine("//parmName=encodeURIComponent('filename');");
                retStr.AppendLine("//parmValue=encodeURIComponent(document.getElementById('hidFileName').value);");
                retStr.AppendLine("//sPost += '&' + parmName+'='+parmValue;");
                retStr.AppendLine("//parmName=encodeURIComponent('filepath');");
                retStr.AppendLine("//parmValue=encodeURIComponent(m_strFileName);");
                retStr.AppendLine("//sPost += '&' + parmName+'='+parmValue;");
                retStr.AppendLine("//parmName=encodeURIComponent('signuser');");
                retStr.AppendLine("//parmValue=encodeURIComponent(document.getElementById('UserName').value);");
                retStr.AppendLine("//sPost += '&' + parmName+'='+parmValue;");

                // Closes the completion handler's body.
                retStr.AppendLine("}");//函数结束

                // Returns the sign-button statement followed by the three function declarations.
                return retStr.ToString();
            }
            #endregion

            /// <summary>创建pdf对象的js
            /// 
            /// </summary>
            /// <returns></returns>
            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder.
                return new StringBuilder();
            }

            /// <summary>获取盖章的数量
            /// 
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Every call throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>文档是否有盖章操作
            /// 
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Uses the same scan as the other classes: true only when some line contains the
                // handler name, and false on no match or any exception.
                bool bReturn = false;
                StreamReader readfile = null; //可读取文件的对象
                try
                {
                    readfile = new StreamReader(PDFPath);
                    string linedata;
                    while ((linedata = readfile.ReadLine()) != null) //读取一行数据
                    {
                        //若这行数据包含数字签字头"Adobe.PPKLite"，则证明有签字痕迹
                        if (linedata.Contains("Adobe.PPKLite"))
                        {
                            bReturn = true;
                            break;
                        }
                    }
                    // The reader is closed by the finally block after this return.
                    return bReturn;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (readfile != null)
                    {
                        readfile.Close();
                    }
                    readfile = null;
                }
            }

            /// <summary>获取印章图片
            /// 
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Always returns the empty string.
                return "";
            }

            /// <summary>获取签章数量
            /// 
            /// </summary>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // Every call throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>签章验证
            /// 
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Every call throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>签章信息
            /// 
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Always returns errCode "0001" with the message that the signature count is 0,
                // whatever the document holds.
                var o = new Dictionary<string, string>();
                o.Add("errCode", "0001");
                o.Add("errMsg", "文档签章数为0！");

                return o;
            }

            public string GetQZEndTime(string strLic)
            {
                // Always returns the empty string.
                return "";
                
            }

        }


        /// <summary>
        /// PDF21 印章服务端印章
        /// </summary>
        public partial class PDF21 : AbstractDoc, IPdf
        {
            /// <summary>创建pdf对象脚本
            /// 
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // Emits four object elements one after another, each with the same width, height,
                // cab path and DocURL taken from parent.PDFTip. They differ in classid, and the
                // last three also set a BackColor param. Each nested embed is given empty Palette,
                // Menubar and Toolbar attributes, unlike the true/false values used in PDF19 and
                // PDF20.
                return @"<object classid=""clsid:FAF2C49F-CA93-4E16-B9BB-8E09F203FDD2"" 
        width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
        codebase=""https://www.pdfforge.cn/CertControl/ffsetup.cab#version=20,0,0,24"">
            <param name=""DocURL"" value=""" + parent.PDFTip + @"""></param>
            <param name=""SoftMode"" value=""0""></param>
            <param name=""Palette"" value=""0""></param>
            <comment>
            <embed Palette="""" 
                Menubar="""" 
                Toolbar="""" type=""application/pdf""></embed>
            </comment>
            </object>
<object classid=""clsid:E77E049B-23FC-4DB8-B756-60529A35FAD5"" 
width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
codebase=""https://www.pdfforge.cn/CertControl/ffsetup.cab#version=20,0,0,24"">
    <param name=""DocURL"" value=""" + parent.PDFTip + @"""></param>
    <param name=""BackColor"" value=""000080""></param>
    <param name=""SoftMode"" value=""0""></param>
    <param name=""Palette"" value=""0""></param>
    <comment>
    <embed Palette="""" 
        Menubar="""" 
        Toolbar="""" type=""application/pdf""></embed>
    </comment>
    </object>
<object classid=""clsid:486E13CD-4A22-4CDB-AC9E-C14C06E40F14""  
width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
codebase=""https://www.pdfforge.cn/CertControl/ffsetup.cab#version=20,0,0,24"">
    <param name=""DocURL"" value=""" + parent.PDFTip + @"""></param>
    <param name=""BackColor"" value=""4194304""></param>
    <param name=""SoftMode"" value=""0""></param>
    <param name=""Palette"" value=""0""></param>
    <comment>
    <embed Palette="""" 
        Menubar="""" 
        Toolbar="""" type=""application/pdf""></embed>
    </comment>
    </object>

<object classid=""clsid:3B82B3AB-67F9-429A-A6C7-4CC5263C8D1E"" 
width=""" + Width.ToString() + @""" height=""" + Height.ToString()
                                                   + @""" align=""center"" 
codebase=""https://www.pdfforge.cn/CertControl/ffsetup.cab#version=20,0,0,24"">
    <param name=""DocURL"" value=""" + parent.PDFTip + @"""></param>
    <param name=""BackColor"" value=""16777088""></param>
    <param name=""SoftMode"" value=""0""></param>
    <param name=""Palette"" value=""0""></param>
    <comment>
    <embed Palette="""" 
        Menubar="""" 
        Toolbar="""" type=""application/pdf""></embed>
    </comment>
    </object>";

            }
        }
    }
}
