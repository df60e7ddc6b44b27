/*
 * Builds the JavaScript that a page emits to drive an in-browser document plug-in, and hosts
 * ActiveX controls inside hidden WinForms forms to read seal information and test signing on the
 * server. InitScript sets up toolbar tools, registration and permission hooks on etdoc.OCX, and
 * can first post to a REST service to get an activation code. FunctionScript defines methods on a
 * page object named by the parent ID, and each method reaches the plug-in element through its
 * ObjId. Both script builders read SealConfigValue, and FunctionScript reloads ReservedValue from
 * configuration on each call. PDF11 supplies only the object tag that embeds the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using NorvoBex;
using EpSignature;
using System.IO;
using AxXSPDFComSDKEpLib;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using AxOCXTOCHENLib;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 电子印章（徽章）控件，支持PDF文档签章、图片文件盖章、多选盖章等功能 
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF9: AbstractDoc,IPdf
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF9()
            {
                // Starts the three config strings empty, so the seal-service blocks in InitScript
                // and FunctionScript are skipped until SealConfigValue is given a value.
                SealConfigValue = "";
                ReservedValue = "";
                AltSealConfigValue = "";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // With no BZTCodeParam, only the custom tool and the registration call are
                // emitted. They sit inside a try block that stays open until the closing catch
                // appended near the end of this method.
                if (string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    sb.Append("try{");
                    sb.Append("etdoc.OCX.AddCustomTool(\"11,CA印章,34,880,False\");"); //业务办理添加自定义工具           
                    sb.Append("etdoc.OCX.RegisterApp(\"admin 123456\", \"" + parent.RegisterKey + "\");");
                }
                else
                {
                    // BZTCodeParam is a JSON object of strings. The indexer reads baseurl, key,
                    // uid and restpath, so a missing one throws KeyNotFoundException; appguid is
                    // optional and defaults to an empty string.
                    Dictionary<string, string> dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string baseUrl = dic["baseurl"];
                    string key = dic["key"];
                    string UID = dic["uid"];
                    string restPath = dic["restpath"];
                    string AppGlobalUniqueID = "";
                    if (dic.ContainsKey("appguid"))
                    {
                        AppGlobalUniqueID = dic["appguid"];
                    }
                    long utcTime = ComFunction.GetUTCTime();

                    // The token is derived from baseUrl and the UTF-8 bytes of key, then sent to
                    // the REST endpoint together with the user id, the current UTC time and the
                    // app id.
                    string UUID = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(baseUrl, Encoding.UTF8.GetBytes(key)), 120);
                    // Doubled braces are literal braces in string.Format, and utc_time is left
                    // unquoted so it goes out as a JSON number. For example, uid u1, time 1700 and
                    // an empty appguid give
                    // {"username":"u1","utc_time":1700,"uuid":"...","appid":""}.
                    string stmtFormat = "{{\"username\":\"{0}\",\"utc_time\":{1},\"uuid\":\"{2}\",\"appid\":\"{3}\"}}";
                    string parameters = string.Format(stmtFormat, UID, utcTime, UUID, AppGlobalUniqueID);

                    // PostMsg sends the UTF-8 JSON body to restPath, and the RtnContent text of
                    // its reply is parsed below.
                    string rtnString = ComFunction.PostMsg(restPath, Encoding.UTF8.GetBytes(parameters)).RtnContent;
                    string activeCode = "";
                    // A reply body of the literal text null leaves activeCode empty. Any other
                    // body must deserialize into a response with a custom.activecode member.
                    if (rtnString != "null")
                    {
                         activeCode = Newtonsoft.Json.JsonConvert.DeserializeObject<NorvoBex.TBFile.TBFileCAQRResponse>(rtnString).custom.activecode;
                    }
                   
                    // In batch signing the tools are added at once. Otherwise they are deferred by
                    // 500 ms inside setTimeout, whose wrapper is closed just after the catch
                    // below.
                    if (parent.isBZTBatchSign)
                    {
                        sb.Append("try{");
                    }
                    else
                    {
                        sb.Append("setTimeout(function(){try{ ");
                    }
                    sb.Append("etdoc.OCX.AddCustomTool(\"11,CA印章,34,880,False\");"); //业务办理添加自定义工具
                    // The port check is case-insensitive through ToLower, and only a restPath
                    // containing :8090 gets the extra annotation tool.
                    if (restPath.ToLower().Contains(":8090"))
                    {
                        sb.Append("etdoc.OCX.AddCustomTool(\"20,文字批注,2,880,False\");"); //单点登录添加批注工具
                    }
                    // This catch closes the first try, or the deferred one. A new try is opened
                    // right after it for registration and is closed by the final catch, so both
                    // branches end balanced.
                    sb.Append("}catch(e){}");
                    if (!parent.isBZTBatchSign)
                    {
                        sb.Append(" },500);");
                    }
                    sb.Append("try{");
                    sb.Append("etdoc.OCX.RegisterApp(\"admin 123456\", \"" + parent.RegisterKey + "\");");
                    // The activation code and app id go into their plug-in fields only when
                    // GetData reports the field empty, so values already on the page are kept.
                    sb.Append("if(etdoc.UI.GetData($(etdoc.OCX.bztxzkzfcode).val())==\"\"" + ")"+"{$(etdoc.OCX.bztxzkzfcode).val(\"" + activeCode + "\");}");
                    sb.Append("if(etdoc.UI.GetData($(etdoc.OCX.bztdb).val())==\"\"" + ")"+"{$(etdoc.OCX.bztdb).val(\"" + AppGlobalUniqueID + "\");}");
                }
              
                // Both branches share the hooks from here on. Each permission flag is written into
                // the script as a true or false literal at render time, so later changes to the
                // flags on the server do not reach a page already rendered.
                sb.Append("etdoc.OCX.SetPrintWatermarkV4=function(){return false;};");   //屏蔽批注中设置打印水印窗口
                // The state hooks first tell OptionOcxInterface whether documents may be opened
                // and closed, swallowing its errors. They then delegate to the matching ocxoption
                // handler so its result is still returned to the plug-in.
                sb.Append("etdoc.OCX.SetFileState=function(state,windowid){try{ OptionOcxInterface.OpenCloseDoc(" + (parent.CanOpenCloseFile ? "true" : "false") + ");}catch(e){}return ocxoption.SetFileState(state,windowid);};");
                sb.Append("etdoc.OCX.FileStateChanged=function(nstate,windowid){if(nstate==1000){try{ OptionOcxInterface.OpenCloseDoc(" + (parent.CanOpenCloseFile ? "true" : "false") + ");}catch(e){}  }else if(nstate==1001){ try{ OptionOcxInterface.OpenCloseDoc(" + (parent.CanOpenCloseFile ? "true" : "false") + ");}catch(e){} }return ocxoption.FileStateChanged(nstate,windowid);};");
                // bool.ToString yields True or False with a capital letter, and that text is what
                // ResolvePermission receives. On every tool-state change the verify button is
                // enabled or disabled before delegating to ocxoption.
                sb.Append("etdoc.OCX.SetToolState=function(strstate,windowid){try{ if(EasyToSign.ResolvePermission('" + parent.CanVerifySign.ToString() + "','VerifyDoc', '2')){$(etdoc.OCX.vyifysign).attr('disabled', false );}else{ $(etdoc.OCX.vyifysign).attr('disabled', true );}}catch(e){}return ocxoption.SetToolState(strstate,windowid);};");
                if (!parent.CanVerifySign)
                {
                    sb.Append("etdoc.UI.CanShowCtrl('verifyseal,verifyseals',false);");//隐藏印章验证按钮
                }
                // Save-as follows CanPrintFile, while download, import, export and seal state
                // follow CanSignFile. Hand signing follows CanHandSignFile, and the view and
                // comment hooks below follow CanRemarkFile.
                sb.Append("etdoc.OCX.CanSaveAs=function(){return " + (parent.CanPrintFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanDownLoadFile=function(){return " + (parent.CanSignFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanImportFile=function(){return " + (parent.CanSignFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanExportFile=function(){return " + (parent.CanSignFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanSetSealState=function(){return " + (parent.CanSignFile ? "true" : "false") + "};");

                sb.Append("etdoc.OCX.CanAddSign=function(){return " + (parent.CanHandSignFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanSetHandTypeState=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");

                sb.Append("etdoc.OCX.CanSetLastTypeView=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanSetAllTypeView=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanSetOnlyColorView=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanAddComment=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");
                sb.Append("etdoc.OCX.CanHandCommentSet=function(){return " + (parent.CanRemarkFile ? "true" : "false") + "};");
                // SealConfigValue is read as semicolon-separated ip, port, callbackUrl and
                // serviceFlag. It needs at least four parts, or the indexing throws
                // IndexOutOfRangeException while the script is built.
                if (!string.IsNullOrEmpty(SealConfigValue))
                {
                    sb.AppendLine("var epocx = etdoc.OCX;");
                    sb.AppendLine("epocx.XSSetOpt(\"ip\", \"" + SealConfigValue.Split(';')[0] + "\");" +
                                        "epocx.XSSetOpt(\"port\", \"" + SealConfigValue.Split(';')[1] + "\");" +
                                        "epocx.XSSetOpt(\"callbackUrl\", \"" + SealConfigValue.Split(';')[2] + "\");" +
                                        "epocx.XSSetOpt(\"serviceFlag\", \"" + SealConfigValue.Split(';')[3] + "\");" +
                                        "XS_Ajaxctl.SocketSend(\"Socket\",null,\"SetSocketOpt\");");
                    sb.AppendLine("try{etdoc.OCX.CreateSealXSSignature(" + ");}catch(e){alert(\"卓维ocx函数报错,请确认ocx是否加载成功\");}");  //注册手写签批
                }

                // Closes whichever try was opened last in the branch taken above.
                sb.Append("}catch(e){}");
                // Each CR from the AppendLine calls becomes a space and each LF is removed, so a
                // CR LF pair turns into one space and the script is returned as a single line.
                return sb.ToString().Replace("\r", " ").Replace("\n", "");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Opening only asks the page's etdoc object to load its editor.
                return "etdoc.loadEditor();";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "XS_Ajaxctl.close();";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Nothing happens unless the plug-in element's dianxiang property is true. Each
                // OnNewLogFile handler, on window.XStar when present and on the element itself,
                // forwards the stream and file type to XS_Ajaxctl.AddNewLog and returns true.
                // SignEvent then runs, and SignEvent_Done is scheduled after XS_Ajaxctl.SignDelay
                // milliseconds, a value read in the browser at run time.
                return "if(document.getElementById(\"" + parent.ObjId
                            + "\").dianxiang==true){if(window.XStar!=null){window.XStar.OnNewLogFile = function(bstrPDFBinStream,VerNum,bstrUtf16StrFileType,LogPageNum,NumOfPage,ScalFlagInFile){XS_Ajaxctl.AddNewLog(\"Stream\",bstrPDFBinStream,bstrUtf16StrFileType);return true;};}"
                            + "document.getElementById(\"" + parent.ObjId
                            + "\").OnNewLogFile = function(bstrPDFBinStream,VerNum,bstrUtf16StrFileType,LogPageNum,NumOfPage,ScalFlagInFile){XS_Ajaxctl.AddNewLog(\"Stream\",bstrPDFBinStream,bstrUtf16StrFileType);return true;};"
                            + "XS_Ajaxctl.SignEvent();"
                            + "eval(\"setTimeout(function() {XS_Ajaxctl.SignEvent_Done();}, \"+XS_Ajaxctl.SignDelay+\")\");}";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                var sb = new StringBuilder();
                // Each function hangs off a page object named by parent.ID and looks up the
                // plug-in element by ObjId only when called, so the element just has to exist by
                // call time.
                sb.AppendLine(parent.ID + "._SetOption = function(property,value){document.getElementById(\"" + parent.ObjId + "\").XSSetOpt(property,value);};");
                // The all-page and last-page functions differ only in the mode value passed to
                // XSShowAllPageView.
                sb.AppendLine(parent.ID + "._SetAllPageShowState = function(){document.getElementById(\"" + parent.ObjId + "\").XSShowAllPageView(1);};");
                sb.AppendLine(parent.ID + "._SetLastPageShowState = function(){document.getElementById(\"" + parent.ObjId + "\").XSShowAllPageView(2);};");
                sb.AppendLine(parent.ID + "._SetColorView = function(){document.getElementById(\"" + parent.ObjId + "\").XSOnlyShowRedView();};");
                // The boolean becomes 1 or 0 for SetPermission, whose first argument is fixed at
                // 2.
                sb.AppendLine(parent.ID + "._SetHandMarkState = function(bEnableHandMark){document.getElementById(\"" + parent.ObjId + "\").SetPermission(2,(bEnableHandMark? 1:0));};");

                // Comment operations go to a separate element whose id is ObjId with _AnnotManager
                // appended, not to the plug-in element itself.
                sb.AppendLine(parent.ID + "._CmtAddAll = function(){EpDocShowCtlAnnotManager.LoadAllComments(document.getElementById(\"" + parent.ObjId + "_AnnotManager\"));};");                   //新批注机制
                sb.AppendLine(parent.ID + "._CmtClearAll = function(){EpDocShowCtlAnnotManager.RemoveAllComments(document.getElementById(\"" + parent.ObjId + "_AnnotManager\"));};");                  //新批注机制
                sb.AppendLine(parent.ID + "._CmtDelSelected = function(){EpDocShowCtlAnnotManager.RemoveSelectedComments(document.getElementById(\"" + parent.ObjId + "_AnnotManager\"));};");	            //新批注机制
                sb.AppendLine(parent.ID + "._CmtDelByAuthor = function(author){EpDocShowCtlAnnotManager.RemoveCommentByProperty(document.getElementById(\"" + parent.ObjId + "_AnnotManager\"), 'author' ,author);};");	 //新批注机制

                // SignEvent's script becomes the body of _SignEvent, so it runs only when that
                // function is called.
                sb.AppendLine(parent.ID + "._SignEvent = function(){" + SignEvent(parent) + "};");
                // ReservedValue is reloaded from configuration on every call, replacing whatever
                // the constructor or a caller set before.
                ReservedValue = System.Configuration.ConfigurationManager.AppSettings["HzwLicenseKey"];

                // When present, the value is split on @ and its first three parts are passed to
                // CreateSealXSSignature, so it must contain at least three parts.
                if (!string.IsNullOrEmpty(ReservedValue))
                {
                    // When the BztSave field holds 2, the signature is created with the license
                    // parts and the red view is set; otherwise the plain call without arguments is
                    // used. The NoProperty variant differs only in passing false instead of true,
                    // and both functions return true.
                    sb.AppendLine(parent.ID + "._CreatSeal = function(){ if($(document.getElementById(\"" + parent.ObjId + "\").BztSave).val()==2){"
                        +"document.getElementById(\"" + parent.ObjId + "\").CreateSealXSSignature(true,'"+ ReservedValue.Split('@')[0] + "','" + ReservedValue.Split('@')[1] + "','" + ReservedValue.Split('@')[2] + "');"
                        +"document.getElementById(\"" + parent.ObjId + "\").SetSealRedView();}else{document.getElementById(\"" + parent.ObjId + "\").CreateSealXSSignature();};return true;};");
                    sb.AppendLine(parent.ID + "._CreatSealNoProperty = function(){ if($(document.getElementById(\"" + parent.ObjId + "\").BztSave).val()==2){"
                      + "document.getElementById(\"" + parent.ObjId + "\").CreateSealXSSignature(false,'" + ReservedValue.Split('@')[0] + "','" + ReservedValue.Split('@')[1] + "','" + ReservedValue.Split('@')[2] + "');"
                      + "document.getElementById(\"" + parent.ObjId + "\").SetSealRedView();}else{document.getElementById(\"" + parent.ObjId + "\").CreateSealXSSignature();};return true;};");
                }

                // Unlike in InitScript, epocx here is the element found by ObjId. The XSSetOpt
                // calls and SocketSend run as soon as this script is evaluated rather than inside
                // a function; only _InitOtherWork is deferred.
                if (!string.IsNullOrEmpty(SealConfigValue))
                {
                    sb.AppendLine("var epocx = document.getElementById(\"" + parent.ObjId + "\");");
                    sb.AppendLine("epocx.XSSetOpt(\"ip\", \"" + SealConfigValue.Split(';')[0] + "\");" +
                                        "epocx.XSSetOpt(\"port\", \"" + SealConfigValue.Split(';')[1] + "\");" +
                                        "epocx.XSSetOpt(\"callbackUrl\", \"" + SealConfigValue.Split(';')[2] + "\");" +
                                        "epocx.XSSetOpt(\"serviceFlag\", \"" + SealConfigValue.Split(';')[3] + "\");" +
                                        "XS_Ajaxctl.SocketSend(\"Socket\",null,\"SetSocketOpt\");");
                    sb.AppendLine(parent.ID + "._InitOtherWork = function(){document.getElementById(\"" + parent.ObjId + "\").CreateSealXSSignature()};");
                }

                // FindContent is called with an empty string. A found result reports PageNumber
                // plus one, so a zero-based PageNumber of 0 shows as page 1.
                sb.AppendLine(parent.ID + "._CtrlF = function(){var obj = document.getElementById(\"" + parent.ObjId + "\").FindContent(\"\");if(obj){alert(\"第\"+parseInt(obj.PageNumber+1)+\"页上有查找到的内容.\");}else{alert(\"没找到相关内容.\");}};"); //查找
                sb.AppendLine(parent.ID + "._CtrlB = function(){document.getElementById(\"" + parent.ObjId + "\").OpenFile(\"\",\"\");};");
                // Saving passes the element's current FilePath as the target, along with the
                // success message.
                sb.AppendLine(parent.ID + "._CtrlS = function(){document.getElementById(\"" + parent.ObjId + "\").SaveFile(\"\",document.getElementById(\"" + parent.ObjId + "\").FilePath ,\"\",\"已成功保存\");};");
                sb.AppendLine(parent.ID + "._Search = function(){var obj = document.getElementById(\"" + parent.ObjId + "\").FindContent(\"\");};");
                sb.AppendLine(parent.ID + "._SetSignSocketOpt = function(){XS_Ajaxctl.SocketSend(\"Socket\",null,\"SetSocketOpt\");};");
                sb.AppendLine(parent.ID + "._LedgerCode_Changed = function(){XS_Ajaxctl.SocketSend(\"Socket\",null,\"GetPrintCode\");};");
                // Defined as a no-op, so calls to it do nothing.
                sb.AppendLine(parent.ID + "._IdToBlueFinished = function(){};");
                return sb.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder on each call.
                return new StringBuilder();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // The PDF is read as text line by line, and a seal is recognised only when a line
                // starts with /Seal; indented or mid-line occurrences do not match.
                bool hasSeal = false;
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(PDFPath);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("/Seal"))
                        {
                            hasSeal = true;
                            break;
                        }
                    }
                    return hasSeal;
                }
                catch
                {
                    // Any failure, such as a missing or locked file, is reported as no seal.
                    return false;
                }
                finally
                {
                    // Closing in finally releases the file on the found, not-found and failing
                    // paths alike.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    reader = null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                #region  方式2
                // The seal reader is an ActiveX control, so it is hosted in a transparent,
                // borderless form placed far off-screen. This first attempt applies the license
                // key.
                var fm = new System.Windows.Forms.Form();
                fm.Opacity = 0;
                fm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;//无边框
                fm.Location = new System.Drawing.Point(-22000, -22000);   //隐藏
                fm.ShowInTaskbar = false;    //不在任务栏显示
                fm.Visible = true;           //可见，ocx才能获取句柄

                try
                {
                    var sh = new AxOcxToChen();
                    sh.Dock = DockStyle.Fill;                    //填充整个窗口
                    sh.Location = new System.Drawing.Point(0, 0);
                    
                    sh.Name = "AxcOcxKX";
                    fm.Controls.Add(sh);
                    // An empty key skips licensing, and errors from applying the key are ignored
                    // so reading still goes ahead.
                    if (!string.IsNullOrEmpty(strLicenseKey))
                    {
                        try
                        {
                            sh.XSAddAboutLicense(strLicenseKey);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    
                    string strSealInfo = sh.ReadSealInfo();
                  
                    fm.Visible = false;
                    // Only a non-empty result returns here. An empty result or an exception falls
                    // through to the second attempt after this form is disposed.
                    if (!string.IsNullOrEmpty(strSealInfo))
                    {
                        return strSealInfo;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Disposing the form also disposes the hosted control, and this runs even
                    // after the return above.
                    if (fm != null)
                    {
                        fm.Dispose();
                    }
                    fm = null;
                }
                #endregion
                #region 方式1
                // The second attempt repeats the hosting without a license key. It returns an
                // empty string when it reads nothing or throws.
                var fm1 = new System.Windows.Forms.Form();
                fm1.Opacity = 0;
                fm1.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;//无边框
                fm1.Location = new System.Drawing.Point(-22000, -22000);   //隐藏
                fm1.ShowInTaskbar = false;    //不在任务栏显示
                fm1.Visible = true;           //可见，ocx才能获取句柄
                try
                {
                    var sh1 = new AxOcxToChen();
                    sh1.Dock = DockStyle.Fill;                    //填充整个窗口
                    sh1.Location = new System.Drawing.Point(0, 0);
                    sh1.Name = "AxcOcxKX";
                    fm1.Controls.Add(sh1);
                    string strSealInfo1 = sh1.ReadSealInfo();
                    
                    fm1.Visible = false;
                    if (string.IsNullOrEmpty(strSealInfo1))
                    {
                        return "";
                    }
                    else
                    {
                        return strSealInfo1;
                    }

                }
                catch (Exception)
                {
                    return "";
                }
                finally
                {
                    if (fm1 != null)
                    {
                        fm1.Dispose();
                    }
                    fm1 = null;
                }
                #endregion
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                string strSealInfo = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(strSealInfo))
                {
                    return 0;
                }
                // An empty or failed read yields 0; otherwise entries are counted by splitting on
                // the literal <br/> separator. For example, a<br/>b gives 2, and a trailing
                // separator adds one empty entry, so a<br/> also gives 2.
                return Regex.Split(strSealInfo, "<br/>").Length;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // As in GetImgStr, the signing control needs a window handle, so it is hosted in a
                // visible borderless form placed off-screen with manual positioning.
                var fm = new System.Windows.Forms.Form();
                fm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                fm.AutoSize = true;
                fm.Location = new System.Drawing.Point(-12000, -12000);
                fm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                fm.ShowInTaskbar = false;
                fm.Visible = true; //可见，ocx才能获取句柄
                try
                {
                    AxXSPDFComSDKEpLib.AxActiveX obj = new AxXSPDFComSDKEpLib.AxActiveX();
                    obj.Location = new System.Drawing.Point(0, 0);
                    obj.Name = "Qzhnds";
                    fm.Controls.Add(obj);
                    string license = LicenseKey;
                    // The control is unlocked and licensed before the file is opened, and a file
                    // that fails to open yields false.
                    obj.UnLockActiveX("admin", "123456");
                    obj.FX_SignPDF_AddAboutLicense(license);  // 华正印章
                    if (obj.OpenFile(pdfPath, ""))
                    {
                        // A trial signature is attempted with the given pin, and a non-zero result
                        // means failure. Success is confirmed only if the document then reports at
                        // least one signature.
                        if (obj.XSFindTxtAddSignature2("test", 0, pin, 3, 0) != 0) return false;
                        if (obj.GetCurrentSignatureCount() > 0) return true;
                        return false;
                    }
                    return false;      
                }
                catch (Exception ex)
                {
                    // Any exception makes the check return false.
                    var msg = ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    if (fm != null)
                    {
                        fm.Dispose();
                    }
                    fm = null;
                }

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a fixed two-entry map with keys esap and config, built anew on each
                // call.
                return new Dictionary<string, string> { { "esap", "bravevik" }, { "config", "bravevik" } };
            }

            // 华正印章授权剩于期限
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string whatever license text is passed.
                return "";
            }
        }
        
        public partial class PDF11 : AbstractDoc, IPdf
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The object tag is written with document.write inside a single-quoted JavaScript
                // string. Width and Height use Unit's text form, such as 800px, and PDFTip is the
                // tag's inner content, which a browser shows when the plug-in type cannot be
                // loaded.
                return "document.write ('<object id=\"" + parent.ObjId + "\" type=\"application/x-eastrushdocx2-plugin\" width=\"" + Width + "\" height=\"" + Height + "\">" + parent.PDFTip + "</object>');";
            }
        }
    }
}
