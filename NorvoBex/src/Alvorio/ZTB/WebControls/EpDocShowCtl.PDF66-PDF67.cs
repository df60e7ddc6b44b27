/*
 * Generates the HTML and client-side JavaScript for two variants of a browser-hosted PDF plugin,
 * and offers server-side helpers for seal detection and seal-id lookup. Each nested variant reads
 * permission flags and identifiers from the parent EpDocShowCtl. It returns strings that the
 * parent places on the page: object markup, start-up statements, open and close calls, and named
 * helper functions. PDF67 also reads application settings to build authentication values for the
 * client objects. The seal helpers read the PDF file as text, or host an ActiveX control in a
 * Windows Forms form to query it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region 内部类PDF66
        public partial class PDF66 : AbstractDoc, IPdf
        {
            #region 创建插件
            /// <summary>
            /// Builds statements that configure the plugin once at start-up. Each permission that
            /// is turned off on the parent adds the statements that disable that feature.
            /// ClearTemp() is appended last in every case. For example, with only CanPrintFile
            /// false, the result is "PDFObj.PrintCtrl(false);" followed by "ClearTemp();".
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                // One flag controls four statements: the annotation menu, opening, closing and the
                // menu bar are all locked together.
                if (!parent.CanOpenCloseFile)
                {
                    script.AppendLine("PDFObj.AllowAnnotationMenu=0;");
                    script.AppendLine(@"PDFObj.NotAllowOpenFile();");
                    script.AppendLine(@"PDFObj.NotAllowCloseFile();");
                    script.AppendLine(@"PDFObj.setShowMenubar(0);");
                }
                if (!parent.CanPrintFile)
                {
                    script.AppendLine("PDFObj.PrintCtrl(false);");
                }
                if (!parent.CanSignFile)
                {
                    script.AppendLine("PDFObj.AllowAddSealCtrl(false);");
                }
                script.AppendLine("ClearTemp();");
                return script.ToString();
            }
            /// <summary>
            /// Resolves the element by the server control's ClientID and passes a client variable
            /// fso, which must exist in page scope when this statement runs.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            { return "document.getElementById('" + PDFObj.ClientID + "').ShowPdf(fso);"; }
            /// <summary>
            /// Removes every seal from the document shown in the same element that OpenScript
            /// targets.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            { return "document.getElementById('" + PDFObj.ClientID + "').DeleteAllSeal();"; }
            /// <summary>
            /// Returns two global JavaScript functions that forward sign events to the element
            /// found by parent.ObjId. The element is looked up at call time, so it may be rendered
            /// later than this script.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return @"function PDFObj_SignEvent(a,b)
                {
                    document.getElementById('" + parent.ObjId + @"').signevent(a,b);
                }
                function PDFObj_OnSignEvent()
                {
                    document.getElementById('" + parent.ObjId + @"').onsignevent();
                }";
            }
            /// <summary>
            /// Emits one JavaScript function per viewer action, each named with parent.ID as a
            /// prefix. For example, ID "doc1" yields doc1_printpdf, doc1_doSign, doc1_OpenFile and
            /// so on, so two controls on one page do not clash.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine(@"function " + parent.ID + @"_printpdf()");
                script.AppendLine(@"{");
                script.AppendLine(@"    document.getElementById('" + parent.ObjId + @"').PrintPdf();");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_doSign()");
                script.AppendLine(@"{");
                script.AppendLine(@"    document.getElementById('" + parent.ObjId + @"').PopSignMenu();");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_OpenFile()");
                script.AppendLine(@"{");
                script.AppendLine(@"    document.getElementById('" + parent.ObjId + @"').OpenFile();");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_SaveFile()");
                script.AppendLine(@"{");
                script.AppendLine(@"    document.getElementById('" + parent.ObjId + @"').SaveFile();");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + "_FullScreen()");
                script.AppendLine("{");
                script.AppendLine("document.getElementById('" + parent.ObjId + "').FullScreen();");
                script.AppendLine("}");
                script.AppendLine(@"function " + parent.ID + @"_cleartemp()");
                script.AppendLine(@"{");
                script.AppendLine(@"    var iret = document.getElementById('" + parent.ObjId + @"').ClearTemp();");
                script.AppendLine(@"    return iret");
                script.AppendLine(@"}");
                // The flag parameter of the generated function is not used; the request is always
                // GetTotalPageCount.
                script.AppendLine(@"function " + parent.ID + @"_readextendcontent( flag)");
                script.AppendLine(@"{");
                // The doubled quotes in the verbatim string produce a double-quoted JavaScript
                // literal. The plugin's result is then converted with String() so callers always
                // get a string.
                script.AppendLine(@"    var content = document.getElementById('" + parent.ObjId + @"').ReadExtendContent(""GetTotalPageCount"");");
                script.AppendLine(@"    var strcontent=String(content);");
                script.AppendLine(@"    return strcontent");
                script.AppendLine(@"}");
                return script.ToString();
            }


            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                StringBuilder sb_jsobject = new StringBuilder();

                return sb_jsobject;
            }
            /// <summary>
            /// Scans the file as text, line by line, and returns true at the first line containing
            /// "OfflineSeal". It returns false when no line matches, and also when any exception
            /// occurs, such as a missing or locked file.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool bRtnFlag = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        // The break stops reading at the first match, so a large file is read only
                        // up to the marker.
                        if (str.Contains("OfflineSeal"))
                        {
                            bRtnFlag = true;
                            break;
                        }
                    }
                    return bRtnFlag;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs on the match, no-match and exception paths alike, so the reader is
                    // always closed once it was opened.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }
            /// <summary>
            /// Hosts the ActiveX wrapper in a new Form between BeginInit and EndInit, so that it is
            /// sited before GetValueEx is called. The result is the control's user seal id string.
            /// The idx and strLicenseKey arguments are not used here.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                AxHWNJPOSTILLib.AxHWNJPostil axHWNJPostil = new AxHWNJPOSTILLib.AxHWNJPostil();
                ((System.ComponentModel.ISupportInitialize)(axHWNJPostil)).BeginInit();
                System.Windows.Forms.Form parentFrm = new System.Windows.Forms.Form();
                parentFrm.Controls.Add(axHWNJPostil);
                ((System.ComponentModel.ISupportInitialize)(axHWNJPostil)).EndInit();
                String name = axHWNJPostil.GetValueEx("-usersealid", 0, "touhmsp", 0, "");
                // Only the control is disposed here; the returned name is already a managed
                // string.
                axHWNJPostil.Dispose();
                return name;
            }
            /// <summary>
            /// Counts the comma-separated entries that GetImgStr returns. For example, "a,b,c"
            /// gives 3, a single id gives 1, and "a,b," gives 3, because Regex.Split keeps the
            /// trailing empty element.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                string strret = GetImgStr(0, strLicenseKey);
                // Null or empty means no ids. Without this check, splitting "" would give one
                // empty element and a count of 1.
                if (String.IsNullOrEmpty(strret))
                {
                    return 0;
                }
                return Regex.Split(strret, ",").Length;
            }
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin ,string LicenseKey)
            {
                return true;
            }
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<String, String> T_PDFSignInfo()
            {
                Dictionary<String, String> sealInfo = new Dictionary<String, String>();
                string signerLicPrefix = "YOUR_SIGNER_LICENSE_PART1";
                string signerLicSuffix = "YOUR_SIGNER_LICENSE_PART2";
                sealInfo.Add("usersealid", signerLicPrefix + signerLicSuffix);
                return sealInfo;
            }

            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
            #endregion
        }
        #endregion
        #region 内部类PDF67
        public partial class PDF67 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Declares a native entry point of the control's library with ANSI string marshalling.
            /// The StringBuilder argument is an output buffer that the native side writes into, so
            /// its capacity must be set before the call.
            /// </summary>
            [DllImportAttribute("HWPostil.ocx", EntryPoint = "InternalCmd",
           CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(
                int _ControlID,
                int _OpenID,
                string _Para1,
                string _Para2,
                StringBuilder _Para3);
            /// <summary>
            /// Chooses the object markup from the request's user agent. When Page exists and the
            /// lower-cased agent contains "360" or "chrome", it uses the first class id and
            /// codebase; otherwise it uses the second, including when Page is null. Width and
            /// Height are written with Unit.ToString, e.g. "600px".
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                //实现该方法，可以兼容IE11，360，Chrome等浏览器
                if (parent.Page != null)
                {
                    // Lower-casing makes the match case-insensitive, so "Chrome/..." matches
                    // "chrome".
                    if (parent.Page.Request.UserAgent.ToLower().Contains("360") || parent.Page.Request.UserAgent.ToLower().Contains("chrome"))
                    {
                        // Here PDFTip is placed after the closing tag, so it is always rendered
                        // next to the object.
                        return @"
<object id='" + parent.ObjId + @"' 
	codebase = 'HWSignPDF.cab#version=100,1,0,5' 
	name = 'HWPostil1' 
	width = '" + Width.ToString() + @"' 
	height = '" + Height.ToString() + @"' 
	hspace = '0' 
	vspace = '0' 
	align = 'middle'
	classid = 'clsid:7CBB8D50-2804-43C8-A304-C9F645D27F02'>
</object> " + parent.PDFTip + @"";
                    }
                }
                // Here PDFTip sits inside the OBJECT element, so the browser shows it only as
                // fallback content when the object cannot load.
                return @"<OBJECT ID=""" + parent.ObjId + @"""
        CLASSID=""clsid:B508E14A-4E8C-468D-A2E6-3F7F4107E52B""
		Name = ""HWPostil1""
        Width = """ + Width.ToString() + @"""
		Height = """ + Height.ToString() + @"""
        HSpace = ""0""
        VSpace = ""0""
        Align = ""middle""
        codebase = ""te_activex.ocx#version=1,0,36,2"" style=""color:Black"">" + parent.PDFTip + @"</OBJECT> ";
            }

            /// <summary>
            /// Builds the start-up statements in a fixed order: activation and temp clearing, then
            /// the open/close locks, then authentication setup, then print and sign restrictions.
            /// Authentication from BZTCodeParam takes precedence; the WebServiceUrl setting is used
            /// only when BZTCodeParam is exactly "".
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();

                script.AppendLine("HWPostil1.Actived=true;");
                script.AppendLine("HWPostil1.ShowWindow = true;");
                script.AppendLine("HWPostil1_ClearTemp();");
                if (!parent.CanOpenCloseFile)
                {
                    script.AppendLine("HWPostil1.AllowAnnotationMenu=0;");
                    script.AppendLine(@"HWPostil1.NotAllowOpenFile();");
                    script.AppendLine(@"HWPostil1.NotAllowCloseFile();");
                    script.AppendLine(@"HWPostil1.setShowMenubar(0);");
                }
                string webServiceUrl = ConfigurationManager.AppSettings["WebServiceUrl"];
                if (parent.BZTCodeParam != "")
                {
                    // The JSON must be an object with string values for fileName, openType,
                    // userName, appID and token. A missing key makes the dictionary indexer throw.
                    var ztbCodeParam = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string fileName = ztbCodeParam["fileName"];
                    string openType = ztbCodeParam["openType"];
                    string username = ztbCodeParam["userName"];
                    string appID = ztbCodeParam["appID"];
                    // The token goes through FormatPrefix once, and the same result fills both the
                    // fileMac and token fields below.
                    string token = EpDocShowCtl.FormatPrefix(ztbCodeParam["token"], "PREFIX_PLACEHOLDER");
                    script.AppendLine(@"if(typeof(HWPostil1)!=""undefined"")");
                    script.AppendLine(@"{");
                    // For example, fileName "a.pdf", openType "1", userName "u", appID "X" and
                    // token T give
                    // "fileName=a.pdf&fileMac=T&openType=1&userName=u&token=T&appID=X&localhost=".
                    script.AppendLine(@"    HWPostil1.BZTCodeParam = " + "\"fileName=" + fileName + "&fileMac=" + token + "&openType=" + openType + "&userName=" + username + "&token=" + token + "&appID=" + appID + "&localhost=\";");
                    script.AppendLine(@"}");
                    // The default applies only to the LocalServiceObj call below. The BZTCodeParam
                    // string above was already built with the empty appID.
                    if (appID == "")
                    {
                        appID = "RZDoc";
                    }
                    // The typeof guards let the script run on pages where that client object is
                    // absent, instead of throwing a ReferenceError.
                    script.AppendLine(@"if(typeof(LocalServiceObj)!=""undefined"")");
                    script.AppendLine(@"{");
                    script.AppendLine(@"    LocalServiceObj.SetAppTokenAuth(""" + appID + @""", """ + token + @""");");
                    script.AppendLine(@"    LocalServiceObj.SetAppTokenAuth(""" + appID + @""", """ + token + @""");");
                    script.AppendLine(@"}");

                }
                else if (!String.IsNullOrEmpty(webServiceUrl))
                {
                    script.AppendLine(@"if(typeof(HWPostil1)!=""undefined"")");
                    script.AppendLine(@"{");
                    script.AppendLine(@"}");
                    if (!String.IsNullOrEmpty(webServiceUrl))
                    {
                        script.AppendLine(@"if(typeof(LocalServiceObj)!=""undefined"")");
                        script.AppendLine(@"{");
                        // The configured URL is embedded in a single-quoted JavaScript literal.
                        script.AppendLine(@"    LocalServiceObj.URL='" + webServiceUrl + @"';");
                        script.AppendLine(@"}");
                    }
                }

                // The print and sign restrictions are appended after authentication setup,
                // whichever branch ran.
                if (!parent.CanPrintFile)
                {
                    script.AppendLine("HWPostil1.PrintCtrl(false);");
                }
                if (!parent.CanSignFile)
                {
                    script.AppendLine("HWPostil1.AllowAddSealCtrl(false);");
                }
                return script.ToString();
            }
            /// <summary>
            /// Builds the call that opens the local file, with an optional token argument. Only
            /// when both WebServiceAppId and WebServiceAppKey are configured does it build a Mac
            /// from the id and the UTF-8 bytes of the key, and a token created with the argument
            /// 300. Otherwise Temp stays "" and OpenLocalFile receives an empty string.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                string webServiceAppId = ConfigurationManager.AppSettings["WebServiceAppId"];
                String webServiceAppKey = ConfigurationManager.AppSettings["WebServiceAppKey"];
                string timestamp = NorvoBex.ComFunction.GetUTCTime().ToString();
                string Temp = "";
                if (!String.IsNullOrEmpty(webServiceAppId) && !String.IsNullOrEmpty(webServiceAppKey))
                {
                    AlvorioServiceSecurity.Util.Mac Mac = new AlvorioServiceSecurity.Util.Mac(webServiceAppId, System.Text.Encoding.UTF8.GetBytes(webServiceAppKey));
                    // The token text is placed inside a double-quoted JavaScript literal in the
                    // returned statement.
                    Temp = "into23://ApplicationID:^:UUID:==:token " + AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(Mac, 300);
                }
                return @"document.getElementById('" + HWPostil1.ClientID + @"').OpenLocalFile(""" + Temp + @""");";
            }
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Same element as OpenScript, resolved by ClientID, removing all seals from the
                // document.
                return @"document.getElementById('" + HWPostil1.ClientID + @"').DeleteAllSeal();";
            }
            /// <summary>
            /// First registers a ReadyState callback that runs only when the plugin reports true.
            /// The callback sets view properties and registers handlers for codes 3, 21 and 22,
            /// then defines the ID-prefixed action functions. The handlers call HWPostil1_Close,
            /// HWPostil1_SignEvent and HWPostil1_OnSignEvent, which must be defined on the page.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine(@"if (typeof(HWPostil1)!=""undefined"")");
                script.AppendLine(@"{");
                script.AppendLine(@"    //添加对文件打开保存和操作的回调");
                script.AppendLine(@"    HWPostil1.ReadyState(function(v)");
                script.AppendLine(@"    {");
                script.AppendLine(@"        if (v == true)");
                script.AppendLine(@"        {");
                script.AppendLine(@"          try{HWPostil1.Actived=true;}catch(ex){}");
                // Append without a line break puts these six assignments on one output line, with
                // the JavaScript comment from the next AppendLine at its end. The assignments come
                // before the // and still run.
                script.Append(@"            HWPostil1.ShowWindow = true;");
                script.Append(@"            HWPostil1.FullScreen = false;");
                script.Append(@"            HWPostil1.PageSpacing = 'double';");
                script.Append(@"            HWPostil1.PageMode = 'single';");
                script.Append(@"            HWPostil1.ViewRotateAngle = 'noangle';");
                script.Append(@"            HWPostil1.PageZoom = 'fitwidth';");
                script.AppendLine(@"            //关闭插件请求");
                // Handler code 3 shows an alert and then calls HWPostil1_Close.
                script.AppendLine(@"            HWPostil1.RegisterFunc(3,function(v)");
                script.AppendLine(@"            {");
                script.AppendLine(@"                alert(""插件关闭请求发生"");");
                script.AppendLine(@"                HWPostil1_Close();");
                script.AppendLine(@"            })");
                script.AppendLine(@"            //添加签名事件回调");
                // Codes 21 and 22 forward their arguments to page-level sign handlers; code 22
                // drops its arguments.
                script.AppendLine(@"            HWPostil1.RegisterFunc(21,function(v,s)");
                script.AppendLine(@"            {");
                script.AppendLine(@"                HWPostil1_SignEvent(v,s);");
                script.AppendLine(@"            })");
                script.AppendLine(@"             HWPostil1.RegisterFunc(22,function(v,s)");
                script.AppendLine(@"             {");
                script.AppendLine(@"                 HWPostil1_OnSignEvent();");
                script.AppendLine(@"            })");
                script.AppendLine(@"        }");
                script.AppendLine(@"    })");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_printpdf()");
                script.AppendLine(@"{");
                script.AppendLine(@"    HWPostil1.PrintPdf();");
                script.AppendLine(@"}");
                // Signing is gated by an optional page hook. If HWPostil1_beforeSign exists, the
                // menu opens only when the hook returns a truthy value; if no hook exists, the
                // menu opens.
                script.AppendLine(@"function " + parent.ID + @"_doSign()");
                script.AppendLine(@"{");
                script.AppendLine(@"    var b_doSign=false;");
                script.AppendLine(@"    if(typeof(HWPostil1_beforeSign)=='function')");
                script.AppendLine(@"    {");
                script.AppendLine(@"        b_doSign=HWPostil1_beforeSign();");
                script.AppendLine(@"    }");
                script.AppendLine(@"    else");
                script.AppendLine(@"    {");
                script.AppendLine(@"        b_doSign=true;");
                script.AppendLine(@"    }");
                script.AppendLine(@"    if(b_doSign)");
                script.AppendLine(@"    {");
                script.AppendLine(@"        HWPostil1.PopSignMenu();");
                script.AppendLine(@"    }");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_OpenFile()");
                script.AppendLine(@"{");
                // Unlike OpenScript, this opens with an empty string and no token.
                script.AppendLine(@"    HWPostil1.OpenLocalFile('');");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_SaveFile()");
                script.AppendLine(@"{");
                script.AppendLine(@"    HWPostil1.SaveFile();");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + "_FullScreen()");
                script.AppendLine("{");
                script.AppendLine("HWPostil1.FullScreen();");
                script.AppendLine("}");
                script.AppendLine(@"function " + parent.ID + @"_cleartemp()");
                script.AppendLine(@"{");
                script.AppendLine(@"    var iret = HWPostil1.ClearTemp();");
                script.AppendLine(@"    return iret");
                script.AppendLine(@"}");
                script.AppendLine(@"function " + parent.ID + @"_readextendcontent( flag)");
                script.AppendLine(@"{");
                // As in PDF66, the request is fixed to GetTotalPageCount and the result is
                // converted to a string.
                script.AppendLine(@"    var content = HWPostil1.ReadExtendContent('GetTotalPageCount');");
                script.AppendLine(@"    var strcontent=String(content);");
                script.AppendLine(@"    return strcontent");
                script.AppendLine(@"}");
                return script.ToString();
            }


            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
              
                StringBuilder sb_jsobject = new StringBuilder();

                return sb_jsobject;
            }
            /// <summary>
            /// Same forwarding functions as PDF66, named PDFObj_SignEvent and PDFObj_OnSignEvent
            /// and targeting parent.ObjId.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return @"function PDFObj_SignEvent(a,b)
                {
                    document.getElementById('" + parent.ObjId + @"').signevent(a,b);
                }
                function PDFObj_OnSignEvent()
                {
                    document.getElementById('" + parent.ObjId + @"').onsignevent();
                }";
            }

            #region 正文处理
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                return 1;
            }
            /// <summary>
            /// Same text scan as PDF66.HasSeal: true at the first line containing "OfflineSeal",
            /// false on no match or on any exception, with the reader closed in finally.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool bRtnFlag = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        if (str.Contains("OfflineSeal"))
                        {
                            bRtnFlag = true;
                            break;
                        }
                    }
                    return bRtnFlag;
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
            /// Gives the ActiveX control a real window by hosting it in a borderless, auto-sized
            /// form shown off-screen. It then reads the user seal ids and closes the form on every
            /// path.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                System.Windows.Forms.Form parentFrm = new System.Windows.Forms.Form();
                parentFrm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                parentFrm.AutoSize = true;
                // The far negative coordinates keep the visible form off any screen. This takes
                // effect because StartPosition is Manual before the form is shown.
                parentFrm.Location = new System.Drawing.Point(-22000, -22000);

                parentFrm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                parentFrm.ShowInTaskbar = false;
                // The form is shown here, after every placement property is set, so it never
                // appears at a default position.
                parentFrm.Visible = true;
                try
                {
                    AxHWPOSTILLib.AxHWPostil HWPostil = new AxHWPOSTILLib.AxHWPostil();
                    parentFrm.Controls.Add(HWPostil);
                    // A null result would throw on ToString, and that exception is turned into the
                    // same error as a failed creation.
                    return HWPostil.GetValueEx("-usersealid", 0, "touhmsp", 0, "").ToString();
                }
                catch (Exception)
                {
                    // Any failure is replaced by a new Exception whose message asks the user to
                    // check that the signing control is installed. The original exception is not
                    // attached.
                    throw new Exception("获取签名信息失败，请检查是否安装华夏签名控件");
                }
                finally
                {
                    // Disposing the form also disposes the child controls added to it, including
                    // the ActiveX control.
                    parentFrm.Close();
                    parentFrm.Dispose();
                }
            }
            #endregion
        }
        #endregion
    }
}
