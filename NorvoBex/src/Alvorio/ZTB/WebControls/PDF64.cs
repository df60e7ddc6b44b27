/*
 * Builds the HTML object tag and the script fragments for one PDF viewer variant of EpDocShowCtl,
 * and also runs some server-side checks on PDF files. Most script builders read the parent
 * control's ObjId, ID, PDFTip or permission flags, so the tag and the functions that call it must
 * come from the same parent. HasSeal scans a PDF file's text lines for a widget annotation
 * pattern. GetImgStr, GetImgCnt and SignCheck each create their own AxAnyPDFActiveX control on a
 * Windows Forms form and dispose of it before returning. The class has no fields, so calls share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using System.Drawing;
using System.Management;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Windows.Forms;

/// <summary>
/// PDF.NET 6.0
/// </summary>
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// Holds no fields, so one instance can serve any number of parent controls; every method
        /// takes what it needs from its arguments.
        /// </summary>
        public class PDF64 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// 创建对象
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The element id is parent.ObjId, the same identifier SignEvent binds its SCRIPT
                // FOR block to. Width and height come from Unit.ToString, so Unit.Percentage(100)
                // is written as "100%" and Unit.Pixel(600) as "600px".
                return "<object id=\"" + parent.ObjId + "\" name=\"EpDocCtl.PDF\" classid=\"clsid:A638F412-0940-4A95-B3F0-834F2B294F2E\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\"><param name=\"BackColor\" value=\"-2147483633\" /><param name=\"SignתƬ\" value=\"" + parent.PDFTip + "\" /></object>";
            }
            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder logStr = new StringBuilder();
                // Each line assigns one permission flag as a property of a script variable named
                // doc, which must already exist in the script that receives this fragment.
                logStr.Append("doc.CanOpenCloseFile = " + parent.CanOpenCloseFile.ToString().ToLower() + ";\r\n");
                logStr.Append("doc.CanPrintFile  = " + parent.CanPrintFile.ToString().ToLower() + ";\r\n");
                logStr.Append("doc.CanSignFile  = " + parent.CanSignFile.ToString().ToLower() + ";\r\n");
                logStr.Append("doc.CanRemarkFile  = " + parent.CanRemarkFile.ToString().ToLower() + ";\r\n");
                // The fragment ends with break;, as do OpenScript and CloseScript, so each is
                // meant to sit inside a case or loop body in the surrounding script.
                logStr.Append("break;");
                // Undoes HTML encoding of apostrophes and "<" in the assembled script. The boolean
                // values are written in script casing, "true" or "false".
                return logStr.ToString().Replace("&#39;", "'").Replace("&lt;", "<");
            }
            /// <summary>
            /// 打开脚本
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Calls OpenFile with no arguments, unlike the page-level _OpenFile function from
                // FunctionScript, which passes a path and an empty string.
                return "    doc.OpenFile();break;";
            }
            /// <summary>
            /// 关闭脚本
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {

                // Closes the file and then detaches three handlers by name with -=; the names
                // signObj_OnMouseDown, signObj_OnSignResult and signObj_OnLoadEvent must match the
                // handlers that were attached for the removal to have effect.
                return "doc.CloseFile();doc.OnMouseDown -= " + "signObj_OnMouseDown;doc.OnSignResult -= " + "signObj_OnSignResult;doc.OnLoadEvent -= " + "signObj_OnLoadEvent;break;";

            }
            /// <summary>
            /// 子类实现盖章事件
            /// </summary>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Routes the control's OnSignResult(strRes, Result) event to a page function named
                // after ObjId, which the page must define; e.g. ObjId "pdf1" calls
                // pdf1_OnSignResult(strRes, Result).
                return "<SCRIPT FOR= \"" + parent.ObjId + "\" EVENT=\"OnSignResult(strRes,Result)\"> " + parent.ObjId + "_OnSignResult(strRes, Result);</SCRIPT>";
            }
            /// <summary>
            /// 通用函数
            /// </summary>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();

                // Each wrapper is named after parent.ID and returns 0, e.g. ID "Doc1" gives
                // Doc1_OpenFile and Doc1_PrintFile. The wrappers reach the control through a
                // script global named parent.ID, not ObjId.
                sb.AppendLine("function " + parent.ID + "_OpenFile( FilePath )");
                sb.AppendLine("{");
                sb.AppendLine("	" + parent.ID + ".OpenFile(FilePath,'');");
                sb.AppendLine("	return 0;");
                sb.AppendLine("}");
                sb.AppendLine("function " + parent.ID + "_CloseFile()");
                sb.AppendLine("{");
                // The CloseFile call is emitted as a script comment; the function instead calls
                // CheckQianZhang(1), which the hosting page has to provide.
                sb.AppendLine("	//" + parent.ID + ".CloseFile(1);");
                sb.AppendLine("	CheckQianZhang(1);");
                sb.AppendLine("	return 0;");
                sb.AppendLine("}");
                sb.AppendLine("function " + parent.ID + "_PrintFile()");
                sb.AppendLine("{");
                sb.AppendLine("	" + parent.ID + ".PrintFile();");
                sb.AppendLine("	return 0;");
                sb.AppendLine("}");
                sb.AppendLine("function " + parent.ID + "_CertDoSign(CertID)");
                sb.AppendLine("{");
                // Reads DevType and the image data from a page object named signatureobj and hands
                // both to SetSignImage; the certificate call is emitted commented out.
                sb.AppendLine("	var DevType=signatureobj.DevType;");
                sb.AppendLine("	" + parent.ID + ".SetSignImage(DevType ,signatureobj.GetData(),'');");
                sb.AppendLine("	//" + parent.ID + ".setSignCert(CertID, \"\", \"\");");
                sb.AppendLine("	return 0;");
                sb.AppendLine("}");

                sb.AppendLine("function " + parent.ID + "_AddKeyWordSign(keyWord)");
                sb.AppendLine("{");
                // The page count is passed as the page argument, so for a 5-page file
                // AddKeyWordSign receives 5 together with the keyword.
                sb.AppendLine("	var cPageCnt=" + parent.ID + ".GetPageCount();");
                sb.AppendLine("   	" + parent.ID + ".AddKeyWordSign(cPageCnt,keyWord,'');");
                sb.AppendLine("   	return 0;");
                sb.AppendLine("}");

                // piliangsign carries no parent.ID prefix, so its name is the same for every
                // control; where two definitions land in one page, JavaScript keeps the last one.
                sb.AppendLine("function piliangsign()");
                sb.AppendLine("{");
                sb.AppendLine("   " + parent.ID + ".SignForAll(1,'');");
                sb.AppendLine("   return 0;");
                sb.AppendLine("}");
                return sb.ToString();
            }
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// 是否已经签章
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Reads the file as text line by line and returns true at the first line that
                // starts with a Widget annotation dictionary and contains a /Rect beginning "1.0
                // 1.0". Any exception, such as a missing file, gives false.
                bool boolReturn = false;

                StreamReader sr = null;


                try
                {

                    sr = new StreamReader(PDFPath);


                    string str;


                    while ((str = sr.ReadLine()) != null)
                    {
                        // Both substrings must appear on the same line as returned by ReadLine;
                        // text split across lines or stored in a compressed stream does not match.
                        if (str.StartsWith("<</Type/Annot/Subtype/Widget") && str.Contains("/Rect[ 1.0 1.0 "))
                        {
                            boolReturn = true;
                            break;
                        }
                    }
                    return boolReturn;
                }
                catch
                {

                    return false;

                }
                finally
                {
                    // Runs on all three exits (match found, end of file, exception), so the file
                    // handle is released each time.
                    if (sr != null) sr.Close();
                    sr = null;
                }
            }
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Places the new control on a new Form between BeginInit and EndInit, then returns
                // the string GetSignImage(3, "") yields; GetImgCnt treats that string as a
                // comma-separated list.
                AxAnyPDFActiveXLib.AxAnyPDFActiveX AxAnyPDFActiveX1 = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
                try
                {
                    ((System.ComponentModel.ISupportInitialize)(AxAnyPDFActiveX1)).BeginInit();
                    System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                    form.Controls.Add(AxAnyPDFActiveX1);
                    ((System.ComponentModel.ISupportInitialize)(AxAnyPDFActiveX1)).EndInit();


                    string strPath = AxAnyPDFActiveX1.GetSignImage(3, "");
                    AxAnyPDFActiveX1.Dispose();
                    return strPath;
                }
                catch (Exception se)
                {
                    throw se;
                }
                finally
                {
                    if (AxAnyPDFActiveX1 != null) AxAnyPDFActiveX1.Dispose();
                }
            }

            public int GetImgCnt(string strLicenseKey)
            {
                // Counts the comma-separated entries in GetImgStr's result: null or empty gives 0,
                // "a" gives 1, "a,b,c" gives 3, and "a,b," also gives 3 because Regex.Split keeps
                // the empty last entry.
                string imgString = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(imgString))
                {
                    return 0;
                }
                else
                {
                    return Regex.Split(imgString, ",").Length;
                }
            }

            /// <summary>
            /// 做印盖对检查
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Opens pdfPath in a control hosted off screen, tries a keyword sign with the page
                // count as page argument, and returns true only if GetSignCount then reports at
                // least one signature. A failed open or any exception returns false.
                Form fm = new Form();
                fm.FormBorderStyle = FormBorderStyle.None;
                fm.AutoSize = true;
                // The form is made visible but placed at (-12000, -12000), borderless and out of
                // the taskbar, so it does not show on screen.
                fm.Location = new Point(-12000, -12000);
                fm.StartPosition = FormStartPosition.Manual;
                fm.ShowInTaskbar = false;
                fm.Visible = true;
                AxAnyPDFActiveXLib.AxAnyPDFActiveX md5 = null;
                try
                {
                    md5 = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
                    md5.Location = new System.Drawing.Point(0, 0);
                    md5.Name = "axAnyPDFActiveX1";
                    fm.Controls.Add(md5);
                    md5.CloseFile(-1);
                    // OpenFile returning 0 counts as success; any other code returns false without
                    // attempting a sign.
                    if (md5.OpenFile(1, pdfPath, "", "") == 0)
                    {
                        int dd = md5.GetPageCount();
                        string strSeal = string.Empty;
                        strSeal = ZTBIMGCreateRandom1();
                        md5.SetSignImage(1, strSeal, "");
                        md5.SetSignCert(1, "", "", "");
                        // A nonzero result from the first AddKeyWordSign triggers one retry using
                        // the image from ZTBIMGCreateRandom2; the final answer is decided by
                        // GetSignCount alone.
                        if (md5.AddKeyWordSign(1, dd, "CaXwXz", "") != 0)
                        {
                            strSeal = ZTBIMGCreateRandom2();
                            md5.SetSignImage(1, strSeal, "");
                            md5.SetSignCert(1, "", "", "");
                            md5.AddKeyWordSign(1, dd, "CaXwXz", "");

                        }
                        if (md5.GetSignCount(0, 0, "") > 0)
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
                catch (Exception ec)
                {
                    ec.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Removes and disposes the control and then the form on every exit, including
                    // the returns inside try.
                    fm.Controls.Remove(md5);
                    if (md5 != null) md5.Dispose();
                    if (fm != null) fm.Dispose();
                    fm = null;
                    md5 = null;
                }
            }
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds a new two-entry map on each call, with Name "CertSignTime" and Value
                // "iSignatureHTML::getreqCertTime", so changes made by one caller do not carry
                // into the next call.
                Dictionary<string, string> dtReturn = new Dictionary<string, string>() { { "Name", "CertSignTime" }, { "Value", "iSignatureHTML::getreqCertTime" } };

                return dtReturn;
            }


            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string whatever strLic holds.
                return "";
            }
        }
    }
}
