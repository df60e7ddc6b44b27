/*
 * Three nested viewer classes build JavaScript strings that embed and drive browser PDF plug-ins,
 * and also offer server-side helpers that inspect signed PDFs. The script members take the owning
 * control as a parameter and read its ObjId, ID, PDFTip and permission flags, so their output
 * depends on that control's state. The scripts expect globals such as urlstring and result to
 * exist in the page script around them. On the server side, PDF54 hosts an ActiveX viewer inside a
 * hidden WinForms form, while PDF55 either scans the PDF file as text or late-binds to a COM
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using log4net;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Drawing;
using AxGGZYPDFViewerLib;
using SealServiceClientLib;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
      
        
        /// <summary>
        /// PDF5.3
        /// </summary>
        public partial class PDF53 : AbstractDoc, IPdf
        {

            #region IPdf 成员
            /// <summary>
            /// Gives the names of the sign-info values this viewer uses: the key cAPKSN maps to
            /// "sn" and cAPKSubject maps to "dn". Each class fills the same two keys with its own
            /// values.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("cAPKSN", "sn");
                d.Add("cAPKSubject", "dn");
                return d;
            }

            /// <summary>
            /// Always returns an empty string, whatever license text is passed in.
            /// </summary>
            public string GetQZEndTime(string strLic) {

                return "";
            }
            #endregion
        }
        /// <summary>
        /// PDF5.4
        /// </summary>
        public class PDF54 : AbstractDoc, IPdf
        {

            #region IPdf 成员

            /// <summary>
            /// Emits a document.write call that writes an object tag whose id is "AX" followed by
            /// ObjId. Width and height come from Unit.ToString, for example "600px". The PDFTip
            /// span sits inside the object, so per HTML rules the browser shows it only when the
            /// plug-in cannot render.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent,Unit Width,Unit Height)
            {
                return @"
document.write(""<object id='AX"""+parent.ObjId+ @"""classid='clsid:DD6BC5F9-E64A-44F9-A58A-F1A33DDB25BE' width='" + Width.ToString() + @"' height='" + Height.ToString() + @"' viewastext style='position:absolute;'><span>"+parent.PDFTip+"</span>\");"; //DD6BC5F9-E64A-44F9-A58A-F1A33DDB25BE
            }
            /// <summary>
            /// Builds a chain of setPDFProperty calls that sets which toolbar buttons are shown
            /// from the control's CanOpenCloseFile, CanPrintFile, CanSignFile and CanHandSignFile
            /// flags.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sbScript = new StringBuilder();
                sbScript.Append(@"try{axobj_bodatabject.setPDFProperty('HideToolbar',1);");
                sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowSave'," + (parent.CanOpenCloseFile ? "true" : "false") + @")"); //savefile
                sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowOpen'," + (parent.CanOpenCloseFile ? "true" : "false") + @")"); //openfile
                sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowClose'," + (parent.CanOpenCloseFile ? "true" : "false") + @")"); //closefile
                sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowPrint'," + (parent.CanPrintFile ? "true" : "false") + @")"); //print

                // A non-empty BZTCodeParam selects the set of calls that adds ShowBZTSign and
                // writes 0 to the three Disable properties. An empty value shows ShowSignValidity,
                // lets CanHandSignFile alone control hand signing, and writes 1 to those
                // properties.
                if (parent.BZTCodeParam != "")
                {
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign normal
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowQSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign seal
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowHandSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //show hand
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowBZTSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign bzt
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableCACertificate',0);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableIECAService',0);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableServerCertificate',0);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('SignValidationCheckBoxOptions',7);");
                }
                else
                {
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign normal
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowQSign'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign seal
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowSignValidity'," + (parent.CanSignFile ? "true" : "false") + @")"); //sign validate
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('ShowHandSign'," + (parent.CanHandSignFile ? "true" : "false") + @")"); //show hand
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableCACertificate',1);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableIECAService',1);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableServerCertificate',1);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('SignValidationCheckBoxOptions',7);");
                }


                // When the TYBGovEntry.Manager app setting is missing or empty, these calls are
                // appended after the branch above. Each Disable property is therefore written
                // again, last with 1, so in script order they follow whatever the branch set.
                if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["TYBGovEntry.Manager"]))
                {
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableIECAService',0);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableServerCertificate',0);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableIECAService',1);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('DisableServerCertificate',1);");
                    sbScript.Append(@"axobj_bodatabject.setPDFProperty('SignValidationCheckBoxOptions',7);");
                }

                string strReturn = sbScript.ToString();
                // The builder uses the placeholder name axobj_bodatabject, and this replace turns
                // it into the real client variable name axobj_. The next step rewrites any
                // document.getElementById call in the built text to document.getElementsByName.
                strReturn = strReturn.Replace("axobj_bodatabject", "axobj_");
                return strReturn.Replace("document.getElementById", "document.getElementsByName");
            }
            /// <summary>
            /// Passes FzKey22 to the plug-in as RegisterKey and then opens the file at the page's
            /// urlstring. The plug-in's return value goes into result, and any exception sets
            /// result to -1 so the caller can test for one failure code. The // lines inside the
            /// string are JavaScript comments and do nothing.
            /// </summary>
            public override string OpenScript()
            {
                return @"try
                        {
                        axobj_bodatabject.setPDFProperty('RegisterKey','"+FzKey22+@"');
                        var result=axobj_bodatabject.OpenHttpReadFile(urlstring);
                        //AuthorKeyWordSignStamp
                        //KeywordsStampSignDone
                        //axobj_bodatabject.setPDFProperty('QSignPosition','"+FzKeyPosition+ @"');
                        // SetActiveStatus(1);
                        }catch(e){result=-1;}";
            }

            /// <summary>
            /// Closes the plug-in's file and ignores any script error, so it is harmless when
            /// nothing is open.
            /// </summary>
            public override string CloseScript()
            {
                return "try{axobj_bodatabject.closefile();}catch(e){}";
            }
            /// <summary>
            /// Attaches the plug-in's OnSignOK event to a function built with the Function
            /// constructor, which calls SignCompleted_ followed by ObjId. That page function must
            /// exist before a signature completes.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "document.getElementById('AX" + parent.ObjId + "').OnSignOK = Function( \"SignCompleted_" + parent.ObjId + "()\" ); ";
            }
            /// <summary>
            /// Defines client helper functions, such as CloseFile, PrintAction, ZOOM, IFSIGN and
            /// SIGN. Every emitted line starts with the control's ID, so each control on the page
            /// gets its own set of names. The helpers find the plug-in as the first element named
            /// 'AX'.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbScript = new StringBuilder();
                sbScript.AppendLine(parent.ID + "getObj = function(){return document.getElementsByName('AX')[0];}");
               
                // CloseFile turns the plug-in's numeric close code into a message: -1 to -5 and 0
                // each get a fixed text. Any other code, such as a success value, returns an empty
                // string, and an exception returns the system-error text with the exception
                // appended.
                sbScript.AppendLine(parent.ID + "CloseFile = function(){");
                sbScript.AppendLine(parent.ID + @"try{var obj = getObj();");
                sbScript.AppendLine(parent.ID + "var closeResult=obj.closefile();");
                sbScript.AppendLine(parent.ID + "var error='';");
                sbScript.AppendLine(parent.ID + "if (-1 == closeResult){error = '文件正被使用，被CASign.OCX打开；';}");
                sbScript.AppendLine(parent.ID + "if(-2 == closeResult){error = '文件正被使用，被金格打开；';}");
                sbScript.AppendLine(parent.ID + "if(0 == closeResult){error = '文件已经被关闭；';}");
                sbScript.AppendLine(parent.ID + "if(-3 == closeResult){error = '系统错误；';}");
                sbScript.AppendLine(parent.ID + "if(-4==closeResult){error='非法读取文件';}");
                sbScript.AppendLine(parent.ID + "if(-5==closeResult){error='插件超时';}");
                sbScript.AppendLine(parent.ID + "return error;}catch(e){return '系统错误！'+e.toString();}};");

                sbScript.AppendLine(parent.ID + @"PrintAction = function(){try{var obj = getObj();obj.printpdffile();}catch(e){alert('系统错误！'+e.toString())};};");

                sbScript.AppendLine(parent.ID + "LoadAllLocation = function(strLocation){return getObj().LoadAllLocation(strLocation);};");

                sbScript.AppendLine(parent.ID + "LoadAllImage = function(strImage){return getObj().LoadAllImage(strImage);};");

                sbScript.AppendLine(parent.ID + "SaveToPath = function(uuid){getObj().setPDFProperty('ext1',uuid);};");

                sbScript.AppendLine(parent.ID + "LoadJSvr = function(){var URLValue = getObj().getPDFURL();var tmpResult=getObj().LoadAllLocation(showUserName());return URLValue;};");

                sbScript.AppendLine(parent.ID + "ZOOM=function(iZoomValue){getObj().setPDFProperty('ZOOM',iZoomValue)};");

                sbScript.AppendLine(parent.ID + "IFSIGN = function(){return getObj().issigned();};");

                // Before calling qzsign with the user name, SIGN sets the IsClickSign property to
                // '1'. Note the trailing space inside that property name.
                sbScript.AppendLine(parent.ID + @"SIGN = function(strUserName){try{getObj().setPDFProperty('IsClickSign ','1'); getObj().qzsign(strUserName);}catch(e){alert('系统错误！'+e.toString())};};");

                sbScript.AppendLine(parent.ID + @"PRINT = function(){try{getObj().printpdffile();}catch(e){alert('系统错误！'+e.toString())};");
                sbScript.AppendLine(parent.ID + "};");
                return sbScript.ToString();

            }
            /// <summary>
            /// Returns a new empty builder, so this viewer adds no extra JavaScript object.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Always reports that the PDF has no seal, without reading the path.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Creates the viewer ActiveX control between BeginInit and EndInit and adds it to a
            /// new Form, so the control is sited before GGZYGetSignatureInfo is called. Any
            /// exception gives an empty string. The control is disposed in every case.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                AxGGZYPDFViewer axGGZYPDFViewer1 = null;
                try
                {
                    axGGZYPDFViewer1 = new AxGGZYPDFViewerLib.AxGGZYPDFViewer();
                    ((System.ComponentModel.ISupportInitialize)(axGGZYPDFViewer1)).BeginInit();
                    Form dummyForm = new Form();
                    dummyForm.Controls.Add(axGGZYPDFViewer1);
                    ((System.ComponentModel.ISupportInitialize)(axGGZYPDFViewer1)).EndInit();
                    return axGGZYPDFViewer1.GGZYGetSignatureInfo();
                }
                catch (Exception ex)
                {
                    return "";
                }
                finally
                {
                    if (axGGZYPDFViewer1 != null)
                    {
                        axGGZYPDFViewer1.Dispose();

                    }
                }
            }
            /// <summary>
            /// Counts the signature entries by splitting GetImgStr's text on the literal "||". For
            /// example, "a||b||c" gives 3. An empty or null string gives 0, which also happens when
            /// GetImgStr failed.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {

                string str = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }
                return Regex.Split(str, @"\|\|").Length;

            }
            /// <summary>
            /// Builds a borderless form at (-12000, -12000), outside the taskbar, and makes it
            /// visible so the hosted ActiveX viewer can be created while staying off screen.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin,string LicenseKey)
            {
                Form  dummyForm = new Form();
                dummyForm.FormBorderStyle = FormBorderStyle.None;
                dummyForm.AutoSize = true;
                dummyForm.Location = new System.Drawing.Point(-12000, -12000);

                dummyForm.Visible = false;
                dummyForm.StartPosition = FormStartPosition.Manual;
                dummyForm.ShowInTaskbar = false;
                dummyForm.Visible = true;
                AxGGZYPDFViewer axGGZYPDFViewer1 = null;
                   
                try
                {
                    axGGZYPDFViewer1 = new AxGGZYPDFViewerLib.AxGGZYPDFViewer();
                    axGGZYPDFViewer1.Location = new System.Drawing.Point(0, 0);
                    axGGZYPDFViewer1.Name = "axGGZYPDFViewer1";
                    dummyForm.Controls.Add(axGGZYPDFViewer1);
                  
                    // The PDF is opened from a local path with mode 0, and any non-zero result
                    // counts as a failed check. Next, the keyword sign call with
                    // "AuthorKeyWordSignStamp" must return 0. Only then does a positive
                    // GGZYIsPdfSigned result give true.
                    if (axGGZYPDFViewer1.GGZYOpenPdfByPath(pdfPath, Convert.ToInt16(0)) == 0)
                    {
                        if (axGGZYPDFViewer1.GGZYKeyWordSign("AuthorKeyWordSignStamp") != 0)
                        {
                            return false;
                        }
                      
                        if (axGGZYPDFViewer1.GGZYIsPdfSigned() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception vg)
                {
                    string stackTrace = vg.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Runs on every return path. It removes the viewer from the form first, then
                    // disposes both, so no hidden window or ActiveX instance outlives the call.
                    dummyForm.Controls.Remove(axGGZYPDFViewer1);
                    if (axGGZYPDFViewer1 != null)
                    {
                        axGGZYPDFViewer1.Dispose();

                    }
                    if (dummyForm != null)
                    {
                        dummyForm.Dispose();
                    }
                    dummyForm = null;
                    axGGZYPDFViewer1 = null;
                }
            }
            /// <summary>
            /// For this viewer, cAPKSN maps to the literal "cAPKSN" and cAPKSubject maps to an
            /// empty string.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("cAPKSN", "cAPKSN");
                d.Add("cAPKSubject", "");
                return d;
            }
            /// <summary>
            /// Always returns an empty string, whatever license text is passed in.
            /// </summary>
            public string GetQZEndTime(string strLic) {

                return "";
            }
            #endregion
        }
        /// <summary>
        /// PDF5.5
        /// </summary>
        public partial class PDF55 : AbstractDoc, IPdf
        {
            /// <summary>
            /// A P/Invoke import of the InternalCmd export from the named OCX. Strings are
            /// marshalled as ANSI. The StringBuilder must be given enough capacity before the call,
            /// because native code writes its output into it.
            /// </summary>
            [DllImport("HBCAPdfSignCtrl.ocx", EntryPoint = "InternalCmd", CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);

            #region IPdf 成员
            /// <summary>
            /// Writes the object tag the same way as PDF54, but with this plug-in's classid. The
            /// PDFTip span is again fallback text.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return @"
document.write(""<object id='AX""" + parent.ObjId + @"""classid='clsid:B30D6F9C-F3BF-4DC1-AE8B-60331B42CB16' width='" + Width.ToString() + @"' height='" + Height.ToString() + @"' viewastext style='position:absolute;'><span>" + parent.PDFTip + "</span>\");";
            }
            /// <summary>
            /// Instead of setting plug-in properties, this hides page buttons by their element ids.
            /// The ids btnOpen, btnSave, btnPrint, btnSigin and btnBZT must exist on the page,
            /// otherwise setting style on a null element throws. When every permission flag is
            /// true, the result is empty.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sbScript = new StringBuilder();
                if (!parent.CanOpenCloseFile) {
                    sbScript.Append(@"document.getElementById('btnOpen').style.display = 'none';"); //本地打开
                    sbScript.Append(@"document.getElementById('btnSave').style.display = 'none';");
                }   
                if (!parent.CanPrintFile) {
                    sbScript.Append(@"document.getElementById('btnPrint').style.display = 'none';");
                }
                if (!parent.CanSignFile) {
                    sbScript.Append(@"document.getElementById('btnSigin').style.display = 'none';");
                    sbScript.Append(@"document.getElementById('btnBZT').style.display = 'none';");
                }
                sbScript.Append(@"");
               return sbScript.ToString();
            }
            /// <summary>
            /// Assigns the page's result variable from a page-level OpenFile call on urlstring. The
            /// statement has no try, so errors reach the caller's script.
            /// </summary>
            public override string OpenScript()
            {
                return "result = OpenFile(urlstring)"; 
            }
            /// <summary>
            /// Calls the page-level CloseFile and swallows any error.
            /// </summary>
            public override string CloseScript()
            {
                return "try{CloseFile()}catch(e){}";
            }
            /// <summary>
            /// Emits the same helper names as PDF54, but maps them to this plug-in's API, for
            /// example PrintPreview, SetZoomRatio and IfSignSuccess. Each line is again prefixed
            /// with the control's ID.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbScript = new StringBuilder();
                sbScript.AppendLine(parent.ID + "getObj = function(){return document.getElementsByName('AX')[0];};");
               
                sbScript.AppendLine(parent.ID + "CloseFile = function(){");
                // Tries CloseFile first. If that call throws, it retries with the lowercase
                // closefile, so either spelling of the plug-in method works.
                sbScript.AppendLine(parent.ID + "try{var result=getObj().CloseFile();}catch(e){var result=getObj().closefile();}");
                sbScript.AppendLine(parent.ID + "var error='';");
                // Uses the same return-code-to-message mapping as PDF54. A code outside -5 to 0
                // returns an empty string.
                sbScript.AppendLine(parent.ID + "if (-1 == result){error = '文件正被使用，被CASign.OCX打开；';}if(-2 == result){error = '文件正被使用，被金格打开；';}if(0 == result){error = '文件已经被关闭；';}");
                sbScript.AppendLine(parent.ID + "if(-3 == result){error = '系统错误；';}if(-4==result){error='非法读取文件';}if(-5==result){error='插件超时';}");
                sbScript.AppendLine(parent.ID + "return error;};");

                sbScript.AppendLine(parent.ID + @"PrintAction = function(){try{var obj = getObj();obj.PrintPreview();alert(result.toString());alert('成功！');}catch(e){alert('系统错误！'+e.toString())};};");

                sbScript.AppendLine(parent.ID + "LoadAllLocation = function(strLocation){return getObj().LoadAllLocation(strLocation);};");

                sbScript.AppendLine(parent.ID + "LoadAllImage = function(strImage){return getObj().LoadAllImage(strImage);};");

                // Passes the uuid by assigning the plug-in's ext1 property directly, not through
                // setPDFProperty.
                sbScript.AppendLine(parent.ID + "SaveToPath = function(uuid){getObj().ext1=uuid;};");

                // Returns the page's url variable and calls LoadAllLocation with the page's
                // showUserName() output.
                sbScript.AppendLine(parent.ID + "LoadJSvr = function(){var URLValue = url;var tmpResult=getObj().LoadAllLocation(showUserName());return URLValue;};");

                sbScript.AppendLine(parent.ID + "ZOOM=function(iZoomValue){getObj().SetZoomRatio(iZoomValue);};");

                sbScript.AppendLine(parent.ID + "IFSIGN = function(){return getObj().IfSignSuccess();};");

                // SIGN enables the object and puts it in active status 1. It does not pass on
                // strUserInfo.
                sbScript.AppendLine(parent.ID + @"SIGN = function(strUserInfo){try{getObj().enabled = true;getObj().SetActiveStatus(1);}catch(e){alert('系统错误！'+e.toString())};};");

                sbScript.AppendLine(parent.ID + @"PRINT = function(){try{getObj().PrintPreview();}catch(e){alert('系统错误！'+e.toString())};");
                sbScript.AppendLine(parent.ID + "};");
                return sbScript.ToString();
            }
            /// <summary>
            /// Returns a new empty builder, so this viewer adds no extra JavaScript object.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
            /// <summary>
            /// Works the same as PDF54's SignEvent: the plug-in's OnSignOK calls SignCompleted_
            /// followed by ObjId.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "document.getElementById('AX" + parent.ObjId + "').OnSignOK = Function( \"SignCompleted_" + parent.ObjId + "()\" ); ";
            }

            /// <summary>
            /// Always returns 1, whatever the path.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                return 1;
            }

            /// <summary>
            /// Reads the PDF as text, line by line, and returns true at the first line that
            /// contains the HBCA_DWSealValue marker. For example, a file with that marker on its
            /// third line stops after three reads. A missing or unreadable file returns false, and
            /// the reader is closed on every path.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool result = false;
                
                StreamReader rdr = null;
                try
                {
                    rdr = new StreamReader(PDFPath);
                    string line = null;
				    while ((line = rdr.ReadLine()) != null)
				    {
					    if( line.Contains("HBCA_DWSealValue")) {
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
                    if (rdr != null)
                    {
                        rdr.Close();
                    }
                    rdr = null;
                }
            }

            /// <summary>
            /// Creates a COM object from its CLSID and late-binds getSealPositionText2 with
            /// argument 1, using BindingFlags.SetProperty. The result is converted to a string. The
            /// idx and license arguments are not used.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                try
                {
                    Guid guid = new Guid("{e1fcec1a-2e36-4e34-a66a-fbfb0bd48ddf}");
                    object obj= Activator.CreateInstance(Type.GetTypeFromCLSID(guid));
                    int respId=Convert.ToInt16(1);
                    return obj.GetType().InvokeMember("getSealPositionText2",
                          BindingFlags.SetProperty, null, obj, new object[] { respId }).ToString();
                }
                catch (Exception)
                {
                    throw new Exception("gfca调用对象出错");
                }
            }
            /// <summary>
            /// Uses the same "||" split count as PDF54. Here, though, any exception from GetImgStr
            /// returns 1, not 0.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    string str = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(str))
                    {
                        return 0;
                    }
                    return Regex.Split(str, @"\|\|").Length;
                }
                catch
                {
                    return 1;
                }
            }
            /// <summary>
            /// Always returns true, whatever the inputs.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }
            /// <summary>
            /// For this viewer, cAPKSN maps to "GetPLACertSN" and cAPKSubject maps to an empty
            /// string.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("cAPKSN", "GetPLACertSN");
                d.Add("cAPKSubject", "");
                return d;
            }
            #endregion

        }

    }
}
