/*
 * Provides PDF handlers for the EpDocShowCtl web control. PDF41 works on the server: it hosts
 * ActiveX controls in off-screen WinForms forms to sign a file and to list and count seals. PDF42,
 * PDF43 and PDF44 mostly build client-side JavaScript as strings, using the parent's ObjId, ID,
 * PDFTip and permission flags, with the tokens <ObjId> and <NoPdf> left in the returned text. The
 * script from FunctionScript declares strLic, which the function built by SignEvent reads, so both
 * scripts belong on the same page. The HasSeal methods of PDF41, PDF42 and PDF43 read the file as
 * text line by line and look for a marker that differs per class.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using NorvoBex;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AxiSignatureManage;
using System.Drawing;
using SealServiceClientLib;
using System.Security.Cryptography.X509Certificates;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 电子文件显示控件
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF41 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Creates the handler with no file or control attached; the ActiveX work happens
            /// inside each method call.
            /// </summary>
            public PDF41()
            {
                // A PDF41 always starts with configValue set to an empty string.
                configValue = "";
            }

            /// <summary>
            /// Returns true as soon as one line of the file contains the marker /_MsSignDict_. Any
            /// exception, such as a missing or locked file, returns false, so false means either
            /// unsealed or unreadable.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool result = false;
                StreamReader r = null;
                try
                {
                    r = new StreamReader(PDFPath);
                    string s;
                    while ((s = r.ReadLine()) != null)
                    {
                        if (s.Contains("/_MsSignDict_"))
                        {
                            result = true;
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The finally block runs after the return in the try as well, so the reader is
                    // closed on every path, including the early break.
                    if (r != null)
                        r.Close();
                    r = null;
                }
            }
            /// <summary>
            /// Opens the local file in an ActiveX PDF reader, asks it to create a signature with
            /// the given pin, and reports whether the document then holds at least one signature.
            /// Every failure, whether a bad open result, a nonzero sign result or an exception,
            /// comes back as false.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // The ActiveX control needs a parent window, so it is placed in a borderless form
                // that is shown far off screen and kept out of the taskbar.
                Form iForm = new Form();
                iForm.FormBorderStyle = FormBorderStyle.None;
                iForm.AutoSize = true;
                iForm.Location = new Point(-12000, -12000);
                iForm.StartPosition = FormStartPosition.Manual;
                iForm.ShowInTaskbar = false;
                // The form is made visible so that its window, and the window of the control added
                // to it, are actually created. The negative location keeps it out of sight.
                iForm.Visible = true;
                try
                {
                    AxiWebPDF.AxPDFReader axPDFViewer2 = new AxiWebPDF.AxPDFReader();
                    axPDFViewer2.Dock = DockStyle.Fill;
                    axPDFViewer2.Enabled = true;
                    axPDFViewer2.Location = new System.Drawing.Point(0, 0);
                    axPDFViewer2.Name = "axPDFViewer1";
                    iForm.Controls.Add(axPDFViewer2);
                    // Only a return value of 1 counts as a successful open; any other value
                    // returns false without trying to sign.
                    if (axPDFViewer2.WebOpenLocalFile(pdfPath) == 1)
                    {
                        // A nonzero result from CreateSignature is taken as failure. The pin is
                        // passed through, and the other arguments are fixed.
                        if (axPDFViewer2.CreateSignature(0, pin, 1, 0, "", "") != 0) //实现对PDF文件的签名
                        {
                            return false;
                        }
                        // Creating the signature is not enough on its own: the method also needs
                        // SignatureCount to be above zero afterwards.
                        if (axPDFViewer2.SignatureCount() > 0)
                        {
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                catch (System.Exception e)
                {
                    e.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Disposing the form also disposes the viewer control in its Controls
                    // collection, so each call cleans up its own ActiveX instance.
                    iForm.Dispose();
                }
            }

            /// <summary>
            /// Loads the available signatures into an ActiveX signature manager and returns an HTML
            /// string with two entries per seal: a numbered name line and a line of image data.
            /// GetImgCnt counts seals from this exact layout.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form iForm = new Form();
                iForm.FormBorderStyle = FormBorderStyle.None;
                iForm.AutoSize = true;
                // Uses the same off-screen hosting as SignCheck, at a different offset.
                iForm.Location = new Point(-22000, -22000);
                iForm.StartPosition = FormStartPosition.Manual;
                iForm.ShowInTaskbar = false;
                iForm.Visible = true;
                try
                {
                    AxSignatureManageCtrl axSignatureManage1 = new AxSignatureManageCtrl();
                    iForm.Controls.Add(axSignatureManage1);
                    // A return value of 0 means the signatures loaded. Any other value gives "",
                    // which GetImgCnt turns into a count of 1.
                    int isLoaded = axSignatureManage1.LoadSignature(true);
                    if (isLoaded == 0)
                    {
                        string certName = "";
                        string ImgData = "";
                        string sHtml = "";
                        // Each seal adds "n、印章名称：name<br>" and then "image<br>". With two seals
                        // the result has four breaks, for example
                        // "1、印章名称：A<br>X<br>2、印章名称：B<br>Y<br>".
                        for (int i = 0; i < axSignatureManage1.SignCount; i++)
                        {
                            iSignatureManage.HeadInformations temp = axSignatureManage1.get_HeadInformations(i);
                            certName = temp.SignName;
                            sHtml += (i + 1).ToString() + "、印章名称：" + certName + "<br>";
                            ImgData = temp.ImgValue;                         
                            // Drops the first 65 characters of ImgValue. If ImgValue is shorter
                            // than 65 characters, iLen is negative and Substring throws, and the
                            // catch below turns that into the generic exception.
                            int iLen = ImgData.Length - 65;
                            ImgData = ImgData.Substring(65, iLen);
                            // The trimmed data is decoded with the seal's SerialNumber and then
                            // re-encoded, and the re-encoded text is what goes into the HTML.
                            ImgData = axSignatureManage1.WebBase64Decode(temp.SerialNumber, ImgData).ToString();
                            ImgData = axSignatureManage1.WebBase64Encode(false, ImgData).ToString();
                            sHtml += ImgData + "<br>";

                        }
                        return sHtml;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (System.Exception)
                {
                    // Every exception, from the control or from Substring, is replaced by a new
                    // exception with a fixed message. The original is not attached as an inner
                    // exception.
                    throw new System.Exception("签章验证失败，请重新进行数字签名");
                }
                finally
                {
                    iForm.Dispose();
                }
            }

            /// <summary>
            /// 获得印章数量
            /// </summary>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // The result is never below 1. An exception, an empty seal list or a short HTML
                // result all yield 1, so callers cannot tell "one seal" from "none found".
                int cnt = 0;
                Form iForm = null;
                try
                {
                    iForm = new Form();
                    iForm.FormBorderStyle = FormBorderStyle.None;
                    iForm.AutoSize = true;
                    iForm.Location = new Point(-12000, -12000);
                    iForm.StartPosition = FormStartPosition.Manual;
                    iForm.ShowInTaskbar = false;
                    iForm.Visible = true;
                    AxiWebAssistLib.AxiWebAssist axiWebAssist1 = new AxiWebAssistLib.AxiWebAssist();
                    axiWebAssist1.Location = new Point(0, 0);
                    axiWebAssist1.Name = "axiWebAssist1";
                    iForm.Controls.Add(axiWebAssist1);
                    // PDFList is set to an empty string on a separately hosted helper control
                    // before the seal list is built.
                    axiWebAssist1.SetParamByName("PDFList", "");
                    // The count comes entirely from GetImgStr's HTML, called with index 0.
                    string html = this.GetImgStr(0, strLicenseKey);
                    // A result of 10 characters or fewer is treated as no seals. Otherwise each
                    // seal adds two "<br>" breaks, so the count is half the number of breaks. For
                    // example, "a<br>b<br>" splits into 3 pieces, which gives 1.
                    if (html.Length > 10)
                        cnt = Regex.Split(html, "<br>").Length / 2;
                }
                catch
                {
                    // This return still runs the finally block, so the form is disposed before the
                    // 1 reaches the caller.
                    return 1;
                }
                finally
                {
                    if (iForm != null)
                        iForm.Dispose();
                }
                // Raises 0 to 1. For example, "" from GetImgStr is 10 characters or fewer, so cnt
                // stays 0 and becomes 1 here.
                if (cnt < 1)
                    cnt = 1;
                return cnt;
            }

            /// <summary>
            /// Builds a new dictionary on every call with the keys "type" ("jz" here) and
            /// "iniScript" (empty), so a caller may change it without affecting later calls.
            /// </summary>
            public Dictionary<String, String> T_PDFSignInfo()
            {
                Dictionary<string, string> loadInfo = new Dictionary<string, string>()
                {
                    {"type","jz"},
                    {"iniScript",""},
                };
                return loadInfo;
            }

            /// <summary>
            /// Always returns an empty string, whatever license text is passed.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }


        /// <summary>
        /// Builds browser-side scripts that reach the viewer element through a global
        /// objId&lt;ObjId&gt; variable. Its HasSeal checks for its own marker.
        /// </summary>
        public class PDF42 : AbstractDoc, IPdf
        {
            public PDF42()
            {
            }

            #region 实现抽象类函数

            /// <summary>
            /// 创建OBJ脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The first line names the variable with parent.ObjId directly, while the later
                // lines keep the <ObjId> and <NoPdf> tokens as literal text. Width and Height are
                // written with Unit.ToString, so a 600-pixel width appears as '600px'. The text
                // ends with a closing double quote after PDFTip, and no opening quote appears
                // earlier in this method's text.
                return @"        var objId" + parent.ObjId + @" = document.getElementById(""objId<ObjId>""); 
        objId<ObjId>.width = function(){ return '" + Width.ToString() + @"'; };
        objId<ObjId>.height = function(){ return '" + Height.ToString() + @"'; };
        objId<ObjId>.innerHTML=<NoPdf>;" + parent.PDFTip + "\";";
            }

            /// <summary>
            /// 初始化证书脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder tmp = new StringBuilder();
                // Emits one jQuery hide statement per element for each permission the parent
                // denies. With all three flags true, the result is an empty string.
                if (!parent.CanOpenCloseFile)
                {
                    tmp.AppendLine("$(\"#imgOpen_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#imgClose_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#divOpen_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#divClose_<ObjId>\").css(\"display\",\"none\");");
                }
                if (!parent.CanPrintFile)
                {
                    tmp.AppendLine("$(\"#divPrint_<ObjId>\").css(\"display\",\"none\");"); //隐藏打印功能
                }
                if (!parent.CanSignFile)
                {
                    // The sign area is hidden with visibility rather than display, so it still
                    // takes up layout space.
                    tmp.AppendLine("document.getElementById(\"<ObjId>_divSign\").style.visibility = 'hidden';"); //隐藏签章功能
                }
                return tmp.ToString();
            }

            /// <summary>
            /// 大图脚本
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // 1 is the large view and 2 the small view, the same values that the Open and
                // Close functions in FunctionScript pass to OpenTypeSet.
                return "objId<ObjId>.OpenTypeSet(1);";
            }

            /// <summary>
            /// 小图脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "objId<ObjId>.OpenTypeSet(2);";
            }

            /// <summary>
            /// 功能脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Builds a one-line function named signEvent<ObjId>. It calls pdfSignOne with the
                // global strLic, which FunctionScript declares.
                string str = "function signEvent" + parent.ObjId + "(){";
                str += "	var info = \"\";";
                str += "	info = objId" + parent.ObjId + ".pdfSignOne(strLic);";
                str += "	return info;";
                str += "};";
                return str;
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder tmp = new StringBuilder();
                // strLic is read once, when this script runs, so the hidden field hidSignLicense
                // must already be in the page at that moment.
                tmp.AppendLine("var strLic = document.getElementById('hidSignLicense').value;");
                // Handlers are assigned to names such as <ID>_Open. This relies on the elements
                // with those ids being reachable as global names in the browser.
                tmp.AppendLine(parent.ID + "_Open.onclick=function(e){"); //定义大图功能
                tmp.AppendLine("    " + parent.ID + "_Open()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Close.onclick=function(e){"); //定义小图功能
                tmp.AppendLine("    " + parent.ID + "_Close()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Print.onclick=function(e){"); //定义打印功能
                tmp.AppendLine("    " + parent.ID + "_Print()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Sign.onclick=function(e){"); //定义签章验证功能
                tmp.AppendLine("    " + parent.ID + "_Sign()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Reader.onclick=function(e){");
                tmp.AppendLine("    " + parent.ID + "_Reader()");
                tmp.AppendLine("}");
                //业务逻辑
                tmp.AppendLine("function " + parent.ID + "_Open(){"); //定义大图功能
                // OpenType is assigned without var and so becomes a page-wide variable that
                // records the last view type set.
                tmp.AppendLine("    try {if(objId" + parent.ObjId + "!= null){OpenType=1;objId" + parent.ObjId + ".OpenTypeSet(OpenType);}");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Close(){"); //定义小图功能
                tmp.AppendLine("    try {if(objId" + parent.ObjId + " != null){OpenType=2;objId" + parent.ObjId + ".OpenTypeSet(OpenType);}");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Print(){"); //定义打印功能
                // A fixed print scale string is set before every PrintDoc call. Errors are
                // swallowed, so a failed print shows nothing.
                tmp.AppendLine("    try {objId" + parent.ObjId + ".PrintScale = \"75,75,10,10,fixed\";objId" + parent.ObjId + ".PrintDoc();");
                tmp.AppendLine("}catch(e){}}");
                tmp.AppendLine("function " + parent.ID + "_Sign(){"); //签章验证功能
                // Shows the signature properties only if VerifySignatures returns 0 and at least
                // one signature exists. Otherwise it alerts that the file is unsigned or the
                // signature is incomplete.
                tmp.AppendLine("    try { {var wSign = objId" + parent.ObjId + ".objSignatures;");
                tmp.AppendLine("        if(objId" + parent.ObjId + ".VerifySignatures()==0 && wSign.Count>0){");
                tmp.AppendLine("            objId" + parent.ObjId + ".ShowSigProperties()}");
                tmp.AppendLine("     else{{alert(\"电子文件未签章或者签章不完整！\");return;}");
                tmp.AppendLine("     }}}catch(e){}}");
                // The Reader function has an empty try block, so clicking that button does
                // nothing.
                tmp.AppendLine("function " + parent.ID + "_Reader(){"); //电子文件套红
                tmp.AppendLine("    try {");
                tmp.AppendLine("   } catch(e) { }");
                tmp.AppendLine("}");
                return tmp.ToString();
            }

            #endregion

            #region 实现接口函数

            /// <summary>
            /// 初始化客户端
            /// </summary>
            /// <returns></returns>
            public System.Text.StringBuilder CreateJSObject()
            {
                // Returns an empty builder; this class sets up no client object here.
                StringBuilder tmp = new StringBuilder();
                return tmp;
            }

            /// <summary>
            /// 检测是否签章
            /// </summary>
            /// <param name="PDFPath">PDF文件路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Same line-by-line scan as PDF41, but the marker is the text
                // "<alvoRioSeal><CountryText>", and it must appear whole on a single line to be
                // found.
                bool result = false;
                StreamReader r = null;
                try
                {
                    r = new StreamReader(PDFPath);
                    string s;
                    while ((s = r.ReadLine()) != null)
                    {
                        if (s.Contains("<alvoRioSeal><CountryText>"))
                        {
                            result = true;
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (r != null)
                        r.Close();
                    r = null;
                }
            }

            /// <summary>
            /// 获取印章信息
            /// </summary>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Always returns an empty string, whatever index or license is passed.
                return "";
            }

            /// <summary>
            /// 获得加载脚本
            /// </summary>
            /// <returns></returns>
            public Dictionary<String, String> T_PDFSignInfo()
            {
                //设置加载签章类型为UKey签章
                Dictionary<string, string> loadInfo = new Dictionary<string, string>()
                {
                    {"type","sec"},
                    {"iniScript",""},
                };
                // The only difference from the PDF41 and PDF43 dictionaries is the "type" value
                // "sec".
                return loadInfo;
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            #endregion
        }

        /// <summary>
        /// 华信PDF客户端对象
        /// </summary>
        public class PDF43 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Imports the native InternalCmd entry point with ANSI strings. The StringBuilder is
            /// marshalled as a writable buffer, so a caller must give it enough Capacity before the
            /// call.
            /// </summary>
            [DllImport("HWPostil.ocx", EntryPoint = "InternalCmd", CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);

            #region 实现抽象成员函数
            /// <summary>
            /// 创建OBJ脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Produces the same text as PDF42.CreateObjScript.
                return @"        var objId" + parent.ObjId + @" = document.getElementById(""objId<ObjId>""); 
        objId<ObjId>.width = function(){ return '" + Width.ToString() + @"'; };
        objId<ObjId>.height = function(){ return '" + Height.ToString() + @"'; };
        objId<ObjId>.innerHTML=<NoPdf>;" + parent.PDFTip + "\";";
            }
            /// <summary>
            /// 初始化证书脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder tmp = new StringBuilder();
                if (!parent.CanOpenCloseFile)
                {
                    tmp.AppendLine("$(\"#imgOpen_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#imgClose_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#divOpen_<ObjId>\").css(\"display\",\"none\");");
                    tmp.AppendLine("$(\"#divClose_<ObjId>\").css(\"display\",\"none\");");
                    // Unlike PDF42, this also hides the zoom-in image when opening and closing is
                    // not allowed.
                    tmp.AppendLine("$(\"#imgZoomin_<ObjId>\").css(\"display\",\"none\");");
                }
                if (!parent.CanPrintFile)
                {
                    tmp.AppendLine("$(\"#divPrint_<ObjId>\").css(\"display\",\"none\");"); //隐藏打印功能
                }
                if (!parent.CanSignFile)
                {
                    tmp.AppendLine("document.getElementById(\"<ObjId>_divSign\").style.visibility = 'hidden';"); //隐藏签章功能
                }
                
                return tmp.ToString();
            }
            /// <summary>
            /// 大图脚本
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                return "objId<ObjId>.OpenTypeSet(1);";
            }
            /// <summary>
            /// 小图脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "objId<ObjId>.OpenTypeSet(2);";
            }
            /// <summary>
            /// 功能脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder tmp = new StringBuilder();
                // Binds ten buttons to handler functions. Apart from the Open and Close calls in
                // CreateObjScript's output, every handler reaches the viewer through a function
                // named <ID>Obj() instead of the objId variable.
                tmp.AppendLine("var strLic = document.getElementById('hidSignLicense').value;");
                tmp.AppendLine(parent.ID + "_Open.onclick=function(e){");//定义大图功能
                tmp.AppendLine("    " + parent.ID + "_Open()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Close.onclick=function(e){");//定义小图功能
                tmp.AppendLine("    " + parent.ID + "_Close()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_zoomin.onclick=function(e){");//定义缩小功能
                tmp.AppendLine("    " + parent.ID + "_zoomin()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_zoomout.onclick=function(e){");//定义缩大功能
                tmp.AppendLine("    " + parent.ID + "_zoomout()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Print.onclick=function(e){");//定义打印功能
                tmp.AppendLine("    " + parent.ID + "_Print()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Sign.onclick=function(e){");//定义签章验证功能
                tmp.AppendLine("    " + parent.ID + "_Sign()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_SignList.onclick=function(e){");
                tmp.AppendLine("    " + parent.ID + "_SignList()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_ViewSign.onclick=function(e){");
                tmp.AppendLine("    " + parent.ID + "_ViewSign()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_Reader.onclick=function(e){");
                tmp.AppendLine("    " + parent.ID + "_Reader()");
                tmp.AppendLine("}");
                tmp.AppendLine(parent.ID + "_PdfWitness.onclick=function(e){");//定义存证验证功能
                tmp.AppendLine("    " + parent.ID + "_PdfWitness()");
                tmp.AppendLine("}");

                //业务逻辑
                tmp.AppendLine("function " + parent.ID + "_Open(){");//定义大图功能
                // The viewer is reached through the function <ID>Obj() and not through the objId
                // variable. Open acts only while OpenTypeGet() is not 1.
                tmp.AppendLine("    try {if("+parent.ID + "Obj().OpenTypeGet()!=1){OpenType=1;" + parent.ID + "Obj().OpenTypeSet(OpenType);}");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Close(){");//定义小图功能
                // Close acts only while the current type is not 2, so it does not change a type
                // that is already 2.
                tmp.AppendLine("    try {if(" + parent.ID + "Obj().OpenTypeGet()!=2){OpenType=2;" + parent.ID + "Obj().OpenTypeSet(OpenType);}");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Print(){");//定义打印功能
                // Prints without first setting PrintScale, unlike PDF42.
                tmp.AppendLine("    try {" + parent.ID + "Obj().PrintDoc();");
                tmp.AppendLine("}catch(e){}}");
                tmp.AppendLine("function " + parent.ID + "_zoomout(){");//定义zoomout功能
                tmp.AppendLine("    try {" + parent.ID + "Obj().ZoomOutView();}catch(e){}");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_zoomin(){");//定义zoomin功能
                tmp.AppendLine("    try {" + parent.ID + "Obj().ZoomInView();}catch(e){}");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Sign(){");//签章验证功能
                tmp.AppendLine("    try { {var wSign = " + parent.ID + "Obj().objSignatures;");
                // Uses the same test as PDF42, but the alert branch has no return statement.
                tmp.AppendLine("        if(" + parent.ID + "Obj().VerifySignatures()==0 && wSign.Count>0){");
                tmp.AppendLine("            "+parent.ID + "Obj().ShowSigProperties()}");
                tmp.AppendLine("    else{{alert(\"电子文件未签章或者签章不完整！\");}");
                tmp.AppendLine("     }}}catch(e){}}");
                tmp.AppendLine("function " + parent.ID + "_SignList(){");//电子签章列表
                tmp.AppendLine("    try {");
                tmp.AppendLine("    "+parent.ID + "Obj().DoSignListExt();");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");
                tmp.AppendLine("function " + parent.ID + "_Reader(){");//电子文件套红
                tmp.AppendLine("    try {");
                tmp.AppendLine("    " + parent.ID + "Obj().ShowRedHeaderControlPanel();");
                tmp.AppendLine("   } catch(e) { }");
                tmp.AppendLine("}");

                tmp.AppendLine("function " + parent.ID + "_ViewSign(){");
                tmp.AppendLine("    try {");
                // Calls ShowSignInfoList on the page-wide g_iframeSignFile, not on the viewer. If
                // that name is undefined, the catch swallows the error.
                tmp.AppendLine("    g_iframeSignFile.ShowSignInfoList();");
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");

                tmp.AppendLine("function " + parent.ID + "_PdfWitness(){");//存证
                tmp.AppendLine("    try {");
                tmp.AppendLine("    " + parent.ID + "Obj().ShowPdfWitness();"); 
                tmp.AppendLine("    } catch(e) { }");
                tmp.AppendLine("}");

                return tmp.ToString();
            }
            #endregion

            #region 实现接口函数

            /// <summary>
            /// 初始化客户端
            /// </summary>
            /// <returns></returns>
            public System.Text.StringBuilder CreateJSObject()
            {
                StringBuilder tmp = new StringBuilder();
                return tmp;
            }

            /// <summary>
            /// Still targets the objId&lt;ObjId&gt; variable, not &lt;ID&gt;Obj(), and depends on
            /// the strLic global from FunctionScript.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                string str = "function signEvent" + parent.ObjId + "(){";
                str += "	var info = \"\";";
                str += "	info = objId" + parent.ObjId + ".pdfSignOne(strLic);";
                str += "	return info;";
                str += "};";
                return str;
            }

            /// <summary>
            /// 获得印章数量
            /// </summary>
            /// <param name="pdfPath">PDF文件路径</param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Always reports one seal, whatever path is passed.
                return 1;
            }

            /// <summary>
            /// 检测是否签章
            /// </summary>
            /// <param name="PDFPath">PDF文件路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                bool result = false;
                StreamReader r = null;
                try
                {
                    r = new StreamReader(PDFPath);
                    string s;
                    while ((s = r.ReadLine()) != null)
                    {
                        // The marker here is "<SignatureProperties>". The reader handling and the
                        // false-on-error result are the same as in the other HasSeal methods.
                        if (s.Contains("<SignatureProperties>"))
                        {
                            result = true;
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (r != null)
                        r.Close();
                    r = null;
                }
            }

            /// <summary>
            /// 获取印章信息
            /// </summary>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Always returns an empty string.
                return "";
            }

            /// <summary>
            /// 获得加载脚本
            /// </summary>
            /// <returns></returns>
            public Dictionary<String, String> T_PDFSignInfo()
            {
                //设置加载签章类型为UKey签章
                Dictionary<string, string> loadInfo = new Dictionary<string, string>()
                {
                    {"type","jz"},
                    {"iniScript",""},
                };
                // Gives the same "jz" type as PDF41.
                return loadInfo;
            }

            public string GetQZEndTime(string strLic)
            {
                // Always returns an empty string.
                return "";
            }
            #endregion
        }

        /// <summary>
        /// 华信PDF客户端对象
        /// </summary>
        public partial class PDF44 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Same native import as PDF43, with the same StringBuilder buffer requirement.
            /// </summary>
            [DllImport("HWPostil.ocx", EntryPoint = "InternalCmd", CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);

            #region 实现抽象成员函数
            /// <summary>
            /// 创建OBJ脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Produces the same object script text as PDF42 and PDF43, keeping the <ObjId> and
                // <NoPdf> tokens as literal text.
                return @"        var objId" + parent.ObjId + @" = document.getElementById(""objId<ObjId>""); 
        objId<ObjId>.width = function(){ return '" + Width.ToString() + @"'; };
        objId<ObjId>.height = function(){ return '" + Height.ToString() + @"'; };
        objId<ObjId>.innerHTML=<NoPdf>;" + parent.PDFTip + "\";";
            }
            #endregion
        }

    }
}
