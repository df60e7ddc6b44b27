/*
 * Three nested document types turn an embedded PDF signing control into page markup and browser
 * script, and for two of them also drive a control on the server. For each type, the base-class
 * overrides emit the object tag, the menu or variable setup, open and close fragments, and one
 * block of client functions named after the parent control's ID. The IPdf members answer
 * server-side questions: whether a file carries a seal, how many seal images exist, and the sign
 * settings. PDF52 and PDF53 host a Windows Forms ActiveX control on a hidden form to read seal
 * images or test-sign a file. PDF51 returns fixed values for every IPdf member.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// <see cref="EpDocShowCtl"/> 的摘要说明。
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// pdf签章文件
        /// </summary>
        public partial class PDF51 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Emits the client functions for this document type, each named parent.ID plus a
            /// suffix such as _Open or _Save, and each acting on the page object whose id is
            /// parent.ObjId. The _Open and _SignCopy bodies are empty, and _AddOpinion and
            /// _GetWordContent return constants, so only close, save, print and sign reach the
            /// control. The JavaScript parameter called parent in _Sign is whatever the page passes
            /// in; it is not the C# control.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbJS = new StringBuilder();
                sbJS.AppendLine("function " + parent.ID + "_Open(url, userName, YC_OPINIONSET)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Close()");
                sbJS.AppendLine("{");
                // _Close maps the control's result to a boolean: only a return value of exactly 1
                // counts as success, and any other value gives false without a message.
                sbJS.AppendLine("   if (" + parent.ObjId + ".CloseSeal() == 1)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return true;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   else");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return false;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");   
                sbJS.AppendLine("function " + parent.ID + "_Save(strUrl, userName, isHasSeal)");
                sbJS.AppendLine("{");
                // _Save uses the same rule as _Close, treating only 1 as success, but it also
                // alerts the user before returning false.
                sbJS.AppendLine("   if (" + parent.ObjId + ".SaveSeal() == 1)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return true;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   else");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       alert(\"电子印章保存失败\");");
                sbJS.AppendLine("       return false;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Print()");
                sbJS.AppendLine("{");
                // _Print and _PrintPreview emit the same PrintPDF call and differ only in the
                // numeric argument passed to the control.
                sbJS.AppendLine("   " + parent.ObjId + ".PrintPDF(100);");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Sign(url,KeyWord,parent)");
                sbJS.AppendLine("{");
                // bIsValid on the passed object works as a guard. It is set to true before AddSeal
                // runs, so a second call while it is true does nothing. It is reset to false only
                // when AddSeal does not return 1, which lets the user try again.
                sbJS.AppendLine("   if(parent.bIsValid==false){");
                sbJS.AppendLine("       parent.bIsValid=true;");
                sbJS.AppendLine("       if (" + parent.ObjId + ".AddSeal()!=1)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("          parent.bIsValid=false;");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_SignCopy(strUrl,isHasSeal, closeType)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_AddOpinion(strCerthtml,bHTML)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   return 1;");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_GetWordContent()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   return \"\";");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_PrintPreview()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   " + parent.ObjId + ".PrintPDF(0);");
                sbJS.AppendLine("}");
             
                return sbJS.ToString();
            }

            /// <summary>
            /// Returns a new, empty builder on every call, so a caller that appends its content
            /// adds nothing for this document type.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                StringBuilder objScript = new StringBuilder();
                return objScript;
            }

            /// <summary>
            /// Reports no seal for any path, without opening the file.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Gives the same fixed text whatever index or license key is passed; the matching
            /// GetImgCnt always reports one image.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "空";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            /// <summary>
            /// Builds a fresh dictionary on every call with exactly two keys, "sqlCon" and
            /// "comIdentity", so a caller can modify the result without affecting later calls.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                    {"sqlCon","YOUR_SQL_CONNECTION"},
                    {"comIdentity","YOUR_COMPANY_IDENTITY"},
                };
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
        /// pdf签章文件
        /// </summary>
        public class PDF52 : AbstractDoc, IPdf
        {
            /// <summary> 
            /// 实现金格其他功能的命令 
            /// </summary> 
            /// <param name="_ControlID">定义中为1</param> 
            /// <param name="_OpenID">是格式号，定义在附录二中，把参数“提取印章个数cmdExZCount”的内码（常量）带入</param> 
            /// <param name="_Para1">是印章编号（0,1,2……共SealCount-1个）</param> 
            /// <param name="_Para2">不用写</param> 
            /// <param name="_Para3"></param> 
            /// <returns>返回本身的印章数量</returns> 
            [System.Runtime.InteropServices.DllImportAttribute("HWPostil.ocx", EntryPoint = "InternalCmd", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);

            /// <summary>
            /// Width and Height go through Unit.ToString and are placed without quotes, so
            /// Unit.Pixel(600) becomes width=600px. PDFTip is passed to the control as its eviewer
            /// parameter.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:195B4CB5-C27D-44B8-8063-368A693A04A9\" width=" + Width.ToString() + " height=" + Height.ToString() + "><param name=\"eviewer\" value=\"" + parent.PDFTip + "\" /></object>";
            }

            /// <summary>
            /// Emits one statement per menu element to disable, and nothing for a permission that
            /// is granted. With every Can... flag true the result is an empty string; with only
            /// CanPrintFile false it is the single mnuFilePrint line. CanOpenCloseFile covers five
            /// elements at once.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sbJs = new StringBuilder();
                if (!parent.CanOpenCloseFile)
                {
                    sbJs.AppendLine("    document.getElementById(\"mnuFileNew\").disabled = true;");
                    sbJs.AppendLine("    document.getElementById(\"mnuFileOpen\").disabled = true;");
                    sbJs.AppendLine("    document.getElementById(\"mnuFileClose\").disabled = true;");
                    sbJs.AppendLine("    document.getElementById(\"mnuFileSave\").disabled = true;");
                    sbJs.AppendLine("    document.getElementById(\"mnuFileSaveAs\").disabled = true;");
                }
                if (!parent.CanPrintFile)
                    sbJs.AppendLine("    document.getElementById(\"mnuFilePrint\").disabled = true;");
                if (!parent.CanSignFile)
                    sbJs.AppendLine("    document.getElementById(\"mnuFileSign\").disabled = true;");

                return sbJs.ToString();
            }

            /// <summary>
            /// The fragment starts with a dot and ends in a comparison, so it becomes a boolean
            /// expression only after an object reference is written in front of it. It is true when
            /// LoadFile returns zero or more.
            /// </summary>
            public override string OpenScript()
            {
                return ".HWPostil1.LoadFile(url)>=0";
            }

            /// <summary>
            /// Closing needs no call to the control for this type; the fragment is a bare statement
            /// that always reports success.
            /// </summary>
            public override string CloseScript()
            {
                return "return true;";
            }

            /// <summary>
            /// Emits the client functions for this control. _Open and _Close return booleans, _Save
            /// hands off to a page function, and _Sign forwards the control's result to an optional
            /// page hook. _GetWordContent returns null and _PrintPreview returns false.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbJS = new StringBuilder();
                sbJS.AppendLine("function " + parent.ID + "_Open(url,strUserName,YC_OPINIONSET)");
                sbJS.AppendLine("{");
                // A missing object element ends _Open early with an alert and false, before any
                // member of the control is touched. The same alert is shown if any later call
                // throws.
                sbJS.AppendLine("   if (" + parent.ObjId + "==null)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       window.alert(\"您没有正确安装政务公文处理控件，请重新安装!\");");
                sbJS.AppendLine("       return false;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   try");
                sbJS.AppendLine("   {");
                // A file type of 3 has to be cleared before a new load. The function continues
                // only if ShowDialog(14) returns 1 and the file type afterwards reads 0, in which
                // case the file is closed. Any other outcome stops the open with false.
                sbJS.AppendLine("       if (" + parent.ObjId + ".HWPostil1.FileType == 3)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           if (" + parent.ObjId + ".ShowDialog(14) == 1)");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               if (" + parent.ObjId + ".HWPostil1.FileType == 0)");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   " + parent.ObjId + ".HWPostil1.CloseFile()");
                sbJS.AppendLine("               }");
                sbJS.AppendLine("               else");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   return false;");
                sbJS.AppendLine("               }");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           else");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return false;");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("       }");
                // isRead and pdffingerprintsignature are page-level script variables that are not
                // declared in this block. The signature variable is cleared when the load returns
                // '1' or isRead is false. In every case that does not throw, the function still
                // returns true.
                sbJS.AppendLine("       if (" + parent.ObjId + ".loadFromURL(url,\"\",\"\"+parent.PDFCurrUser+\"\",\"\",\"Open\")=='1' || isRead==false)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           pdffingerprintsignature='';");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   catch(e)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       window.alert(\"您没有正确安装政务公文处理控件，请重新安装!\");");
                sbJS.AppendLine("       return false;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   return true;");
                sbJS.AppendLine("}");

                sbJS.AppendLine("function " + parent.ID + "_Close()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   " + parent.ObjId + ".CloseFile();");
                sbJS.AppendLine("   return true;");
                sbJS.AppendLine("}");

                sbJS.AppendLine("function " + parent.ID + "_Save(url,strUserName,YC_OPINIONSET)");
                sbJS.AppendLine("{");
                // The page function name is EpDocAdd followed by ObjId, built from two Append
                // calls so that the call and its comparison stay on one line with the opening
                // brace. For an ObjId of "doc1" the result is if
                // (EpDocAdddoc1(url,strUserName,YC_OPINIONSET)==true).
                sbJS.Append("   if (EpDocAdd" + parent.ObjId);
                sbJS.Append("(url,strUserName,YC_OPINIONSET)==true)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return true;");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   else");
                sbJS.AppendLine("       return false;");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Print()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("       " + parent.ObjId + ".PrintDoc(1);");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Sign(url,KeyWord,parent){");
                // The signature call always uses the same fixed arguments. The typeof check lets
                // pages that define no hrServerEventAfterAddSeal skip the hook without a
                // ReferenceError, while pages that do define it receive the control's raw return
                // value.
                sbJS.AppendLine("   var returnvalue = " + parent.ObjId + ".signature(1,1,\"\",\"E\", \"\");");
                sbJS.AppendLine("   if(typeof hrServerEventAfterAddSeal == \"function\"){");
                sbJS.AppendLine("       hrServerEventAfterAddSeal(returnvalue);");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_SignCopy(url,isHasSeal,closetype){");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_AddOpinion(strCerthtml,bHTML){");
                sbJS.AppendLine("    return true;");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_GetWordContent()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   return null;");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_PrintPreview()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   return false;");
                sbJS.AppendLine("}");
                return sbJS.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Produces a return statement that attaches two event handlers and is true only if
            /// both attachEvent calls return 1. Because &amp;&amp; short-circuits, the
            /// ondocumentopened handler is never attached when the first attach fails.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "return " + parent.ObjId + ".attachEvent(\"oncloseip\",BackParsePage) == 1 && " + parent.ObjId + ".attachEvent(\"ondocumentopened\",SetModify) == 1";
            }

            /// <summary>
            /// Reports one seal for any path, without reading the file.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                return 1;
            }

            /// <summary>
            /// Scans the file as text, one line at a time, and stops at the first line containing
            /// the fixed marker, so a large file is read only up to that point. Any failure, such
            /// as a missing file or a denied read, counts as no seal. The finally block closes the
            /// reader on every path.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool bHasSignatureLine = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string sTemLine;
                    while ((sTemLine = sr.ReadLine()) != null)
                    {
                        if (sTemLine.Contains("<OpenBusiness@wondersoft.com.cn>"))
                        {
                            bHasSignatureLine = true;
                            break;
                        }
                    }
                    return bHasSignatureLine;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                    sr = null;
                }
            }


            /// <summary>
            /// ActiveX controls need a live window handle, so the control is placed on a borderless
            /// form that is shown but moved to -22000,-22000 and kept off the taskbar. The value
            /// comes from a single GetValueEx lookup. Any exception is replaced by one fixed
            /// message, so the original error is not passed on. Disposing the form in finally also
            /// disposes the control it hosts.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                System.Windows.Forms.Form testForm = new System.Windows.Forms.Form();
                testForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                testForm.AutoSize = true;//自动大小
                testForm.Location = new System.Drawing.Point(-22000, -22000);
                testForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                testForm.ShowInTaskbar = false;
                testForm.Visible = true; //防止GetValueEx失效
                try
                {
                    AxHWPOSTILLib.AxHWPostil axHWPostil1 = new AxHWPOSTILLib.AxHWPostil();
                    testForm.Controls.Add(axHWPostil1);
                    return axHWPostil1.GetValueEx("GroupName", 0, "Value", 0, "").ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("请确保HwPostil1正确安装");
                }
                finally
                {
                    testForm.Dispose();
                }

            }

            /// <summary>
            /// Counts images by splitting the text from GetImgStr; null or empty text gives 0. If
            /// GetImgStr throws, for example because the control is missing, the count falls back
            /// to 1 rather than passing the error on.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    string input = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(input))
                        return 0;

                    // The image string is split on the literal three-character separator "~*~",
                    // so "a~*~b" gives 2 parts "a" and "b".
                    return input.Split(new string[] { "~*~" }, StringSplitOptions.None).Length;
                }
                catch
                {
                    return 1;
                }
            }

            /// <summary>
            /// Accepts every file, PIN and key without opening anything.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            /// <summary>
            /// Same two keys as in the other types, but comIdentity is an empty string here.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                  {"sqlCon","YOUR_SQL_CONNECTION"},
                  {"comIdentity",""}
                };
            }

            /// <summary>
            /// Always returns an empty string for this type.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// <summary>
        /// pdf签章文件5.3
        /// </summary>
        public partial class PDF53 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Unlike the other object tag, this one also carries an inline style that stretches
            /// the element to 100% and positions it absolutely, on top of the width and height
            /// attributes.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=\"" + parent.ObjId + "\"  style=\"width:100%;height:100%;position:absolute\" classid=\"clsid:C935870A-F2AF-4A61-9A1F-D809DF0D3029\" width=" + Width.ToString() + " height=" + Height.ToString() + "><param name=\"eviewer\" value=\"" + parent.PDFTip + "\" /></object>";
            }

            /// <summary>
            /// Only declares four page variables holding the permission flags; it does not disable
            /// any elements itself. Each line starts with three tabs and ends in CRLF. For example,
            /// CanPrintFile false gives var dcanPrintFile=false;.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sbJs = new StringBuilder();
                // bool.ToString gives "True" or "False", so it is lowered to emit the lowercase
                // boolean literals in the browser script.
                sbJs.Append("			var dcanOpenCloseFile=" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ";\r\n");
                sbJs.Append("			var dcanPrintFile=" + parent.CanPrintFile.ToString().ToLowerInvariant() + ";\r\n");
                sbJs.Append("			var dcanSignFile=" + parent.CanSignFile.ToString().ToLowerInvariant() + ";\r\n");
                sbJs.Append("			var dcanRemarkFile=" + parent.CanRemarkFile.ToString().ToLowerInvariant() + ";\r\n");


                // Any "//文档初始化" marker in the text gets a line break added after it, and any
                // "dtop.HrOffice" is rewritten to "dtop.theDocument".
                return sbJs.ToString().Replace("//文档初始化", "//文档初始化\r\n" + "").Replace("dtop.HrOffice", "dtop.theDocument");
            }

            /// <summary>
            /// OpenPDF must return more than zero here, while the other type accepts zero as
            /// success.
            /// </summary>
            public override string OpenScript()
            {
                return ".theDocument.OpenPDF(url,true)>0";
            }

            /// <summary>
            /// Unlike the other fragments, this one looks the control up through the fixed element
            /// id theDocument instead of parent.ObjId.
            /// </summary>
            public override string CloseScript()
            {
                // Close succeeds only when ClosePDF returns nonzero, the same sense as _Close in
                // FunctionScript, which treats 0 as failure.
                return "return document.getElementById(\"theDocument\").ClosePDF()!=0;";
            }

            /// <summary>
            /// Same handler pair as in the other type; true only when both attaches return 1, and
            /// the second is skipped if the first fails.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "return " + parent.ObjId + ".attachEvent(\"oncloseip\",BackParsePage) == 1 && " + parent.ObjId + ".attachEvent(\"ondocumentopened\",SetModify) == 1";
            }

            /// <summary>
            /// Emits the client functions, all of which reach the control through the script name
            /// theDocument rather than parent.ObjId. Open, close, save, print and sign return a
            /// two-element array of [success, message]. _AddOpinion returns a single string that is
            /// empty on success. _PrintPreview and _GetWordContent pass the control's own result
            /// through. Each try/catch turns a thrown error into its description.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbJS = new StringBuilder();
                sbJS.AppendLine("function " + parent.ID + "_Open(url, userName, YC_OPINIONSET)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   try");
                sbJS.AppendLine("   {");
                // A page count above zero means something is already loaded. A loaded PDF is
                // closed first, and a failed close stops the open. Any other loaded type is
                // refused with a message, so the user must close it by hand before a PDF can be
                // opened.
                sbJS.AppendLine("       if (theDocument.PageCount > 0)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           if (theDocument.FileType == \"pdf\")");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               if (theDocument.ClosePDF() == 0)");
                sbJS.AppendLine("                   return [false, theDocument.LastErrorString];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           else");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return [false, \"打开新文档之前,请关闭原文档.\"];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       if (theDocument.OpenPDF(url,true) > 0)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [true, \"\"];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       else");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [false, theDocument.LastErrorString];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   catch (ex)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return [false, ex.description];");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Close()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   try");
                sbJS.AppendLine("   {");
                // With nothing loaded there is nothing to close, so _Close still reports [true,
                // ""]. Only a ClosePDF result of 0 counts as failure.
                sbJS.AppendLine("       if (theDocument.PageCount > 0)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           if (theDocument.ClosePDF() == 0)");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return [false, theDocument.LastErrorString];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           else");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return [true, \"\"];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       else");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [true, \"\"];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   catch (ex)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return [false, ex.description];");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Save(url, userName, YC_OPINIONSET)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   try");
                sbJS.AppendLine("   {");
                // Date.SimpleGuid is not a standard JavaScript method, so the page must provide it
                // before _Save runs. The save counts as successful only when SavePDF echoes back
                // the exact name it was given, and that name is returned as the second array
                // element.
                sbJS.AppendLine("       var filePath = Date.SimpleGuid() + \".pdf\";");
                sbJS.AppendLine("       var resPath = theDocument.SavePDF(filePath);");
                sbJS.AppendLine("       if (resPath == filePath)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [true, resPath];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       else");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [false, theDocument.LastErrorString];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("   catch (ex)");
                sbJS.AppendLine("   {");
                sbJS.AppendLine("       return [false, ex.description];");
                sbJS.AppendLine("   }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Print()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("           try");
                sbJS.AppendLine("           {");
                // The print call's return value is not checked, so only a thrown error can produce
                // a failure result.
                sbJS.AppendLine("               theDocument.PrintPDF2(\"\", true);");
                sbJS.AppendLine("               return [true, \"\"];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           catch (ex)");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return [false, ex.description];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_PrintPreview()");
                sbJS.AppendLine("{");
                sbJS.AppendLine("   return theDocument.PrintPreview();");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_Sign(url,KeyWord,parent)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("       try");
                sbJS.AppendLine("       {");
                // AfterSetModify runs only after AddSeal returns 1, so a failed or cancelled seal
                // leaves the page's modified state untouched.
                sbJS.AppendLine("           if (theDocument.AddSeal() == 1)");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               AfterSetModify();//在flow-office-ep.js方法中");
                sbJS.AppendLine("               return [true, \"\"];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           else");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return [ false, theDocument.LastErrorString];");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       catch (ex)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return [false, ex.description];");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_SignCopy(strUrl,isHasSeal, closeType)");
                sbJS.AppendLine("{");
                // Copying a signed document is not done in the viewer; the function only tells the
                // user to download the PDF and returns nothing.
                sbJS.AppendLine("   alert(\"请下载.pdf文件然后查看签章痕迹\");");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_AddOpinion(strCertHtml, bHTML)");
                sbJS.AppendLine("{");
                sbJS.AppendLine("       try");
                sbJS.AppendLine("       {");
                // Opinions are written only when RemarkType is 2; any other type returns
                // LastErrorString at once. Begin and end keyword remarks are added using the page
                // count as the page argument, then the document is saved, the remark whose content
                // type equals the begin marker receives strCertHtml, and finally each page's
                // rectangle text is cleared.
                sbJS.AppendLine("           if (theDocument.RemarkType == 2)");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               if (theDocument.AddKeyWordRemark(theDocument.PageCount, \"<*INNERHTML_BEGIN*>\", \"<*INNERHTML_BEGIN*>\", 10, 0.3, 2, '8.1', 0, 0, '8.1', \"\") < 0)");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   return theDocument.LastErrorString;");
                sbJS.AppendLine("               }");
                sbJS.AppendLine("               if (theDocument.AddKeyWordRemark(theDocument.PageCount, \"<*INNERHTML_END*>\", \"<*INNERHTML_END*>\", 10, 0.3, 2, '8.1', 0, 0, '8.1', \"\") < 0)");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   return theDocument.LastErrorString;");
                sbJS.AppendLine("               }");
                // An empty path makes SavePDF write in place, and an empty result is treated as
                // failure, so the remark lookup that follows works on the saved state.
                sbJS.AppendLine("               if (theDocument.SavePDF(\"\") == \"\")");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   return theDocument.LastErrorString;");
                sbJS.AppendLine("               }");
                // The search has no upper bound on i. It stops at the first remark whose content
                // type matches the begin marker; otherwise only an exception from the control ends
                // it, and the catch returns that exception's description.
                sbJS.AppendLine("               for (var i = 1; ; i++)");
                sbJS.AppendLine("               {");
                sbJS.AppendLine("                   if (theDocument.RemarkContentType(theDocument.PageCount, i, \"<*INNERHTML_BEGIN*>\", \"<*INNERHTML_END*>\") == \"<*INNERHTML_BEGIN*>\")");
                sbJS.AppendLine("                   {");
                sbJS.AppendLine("                       var RemarkID = theDocument.GetRemarkID(theDocument.PageCount, i, \"<*INNERHTML_BEGIN*>\");");
                sbJS.AppendLine("                       if (theDocument.SetRemarkContent(RemarkID, strCertHtml) != 1)");
                sbJS.AppendLine("                           return (theDocument.LastErrorString);");
                sbJS.AppendLine("                       break;");
                sbJS.AppendLine("                   }");
                sbJS.AppendLine("               }");
                sbJS.AppendLine("               for (var i = 1; i <= theDocument.PageCount; i++)");
                sbJS.AppendLine("               {");
                // The same rectangle, built from the control's Left, Top, Width and Height, is
                // cleared on pages 1 through PageCount. The first non-empty result is returned as
                // the error, and the remaining pages are skipped.
                sbJS.AppendLine("                   var errStr = theDocument.ClearRectString(i, theDocument.Left, theDocument.Top, theDocument.Left + theDocument.Width, theDocument.Top + theDocument.Height);");
                sbJS.AppendLine("                   if (errStr != \"\")");
                sbJS.AppendLine("                   {");
                sbJS.AppendLine("                       return errStr;");
                sbJS.AppendLine("                   }");
                sbJS.AppendLine("               }");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           else");
                sbJS.AppendLine("           {");
                sbJS.AppendLine("               return theDocument.LastErrorString;");
                sbJS.AppendLine("           }");
                sbJS.AppendLine("           return \"\";");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("       catch (ex)");
                sbJS.AppendLine("       {");
                sbJS.AppendLine("           return ex.description;");
                sbJS.AppendLine("       }");
                sbJS.AppendLine("}");
                sbJS.AppendLine("function " + parent.ID + "_GetWordContent()");
                sbJS.AppendLine("{");
                // Passes the control's text result straight through, with no try/catch around it.
                sbJS.AppendLine("   return theDocument.GetWordContent();");
                sbJS.AppendLine("}");
                return sbJS.ToString();
            }

            /// <summary>
            /// Returns a new, empty builder every time, so this type adds no object script.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                StringBuilder objScript = new StringBuilder();
                return objScript;
            }

            /// <summary>
            /// A line counts as a seal line only if it both starts with one string from the table
            /// and contains a second string from the table. Scanning stops at the first such line.
            /// Read errors give false, and the reader is closed in finally.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool bHasSignatureLine = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string sTemLine;
                    while ((sTemLine = sr.ReadLine()) != null)
                    {
                        if (sTemLine.StartsWith(StringTable.StringTable.GetString2(3711422)) && sTemLine.Contains(StringTable.StringTable.GetString2(3711446)))
                        {
                            bHasSignatureLine = true;
                            break;
                        }
                    }
                    return bHasSignatureLine;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                    sr = null;
                }
            }

            /// <summary>
            /// BeginInit and EndInit bracket the moment the control is added to a form, so its
            /// ActiveX side is created before GetSignImage(3, "") is called. The result is the
            /// control's own string, with no parsing. The finally block disposes the control
            /// whether the call succeeded or threw.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                AxAnyPDFActiveXLib.AxAnyPDFActiveX axAnyPdf = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
                try
                {
                    ((ISupportInitialize)axAnyPdf).BeginInit();
                    System.Windows.Forms.Form hostForm = new System.Windows.Forms.Form();
                    hostForm.Controls.Add(axAnyPdf);
                    ((ISupportInitialize)axAnyPdf).EndInit();
                    string imgStr = axAnyPdf.GetSignImage(3, "");
                    axAnyPdf.Dispose();
                    return imgStr;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (axAnyPdf != null)
                    {
                        axAnyPdf.Dispose();
                    }
                }
            }

            /// <summary>
            /// Reports one image for any license key, without creating the control.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            /// <summary>
            /// Test-signs a file on a hidden host form, moved to -12000,-12000 because the control
            /// needs a live window. Any file left open in the control is closed before the
            /// requested path is opened. Only an OpenFile result of 0 leads on to signing, and a
            /// failed open returns false.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                System.Windows.Forms.Form testForm = new System.Windows.Forms.Form();
                testForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                testForm.AutoSize = true;
                testForm.Location = new System.Drawing.Point(-12000, -12000);
                testForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                testForm.ShowInTaskbar = false;
                testForm.Visible = true;
                AxAnyPDFActiveXLib.AxAnyPDFActiveX axAnyPdf = null;
                try
                {
                    axAnyPdf = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
                    axAnyPdf.Location = new System.Drawing.Point(0, 0);
                    axAnyPdf.Name = StringTable.StringTable.GetString2(1923752);
                    testForm.Controls.Add(axAnyPdf);
                    axAnyPdf.CloseFile(-1);
                    if (axAnyPdf.OpenFile(1, pdfPath, "", "") == 0)
                    {
                        // The page count is used as the page argument for keyword signing. A
                        // nonzero result from the first AddKeyWordSign causes exactly one retry
                        // with a second image from the table, and the retry's own result is not
                        // checked.
                        int pageCount = axAnyPdf.GetPageCount();
                        string signImage = StringTable.StringTable.GetString2(4178442);
                        axAnyPdf.SetSignImage(1, signImage, "");
                        axAnyPdf.SetSignCert(1, "", "", "");
                        if (axAnyPdf.AddKeyWordSign(1, pageCount, StringTable.StringTable.GetString2(3638962), "") != 0)
                        {
                            signImage = StringTable.StringTable.GetString2(4178450);
                            axAnyPdf.SetSignImage(1, signImage, "");
                            axAnyPdf.SetSignCert(1, "", "", "");
                            axAnyPdf.AddKeyWordSign(1, pageCount, StringTable.StringTable.GetString2(3638962), "");
                        }
                        // The answer depends only on whether the control now reports at least one
                        // signature. Whether either AddKeyWordSign call reported success plays no
                        // part.
                        if (axAnyPdf.GetSignCount(0, 0, "") > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // Cleanup runs on every path: the control is removed from the form and
                    // disposed before the form itself is disposed.
                    testForm.Controls.Remove(axAnyPdf);
                    if (axAnyPdf != null)
                    {
                        axAnyPdf.Dispose();
                    }
                    if (testForm != null)
                    {
                        testForm.Dispose();
                    }
                }
            }
        }
    }
}
