/*
 * Provides the PDF89 renderer for EpDocShowCtl, producing the HTML and script text that embed an
 * object on the page and drive it through the _pdf89 script variable. CreateObjScript emits the
 * object tag, and InitScript turns the parent's open, print and sign permissions into
 * button-status assignments. OpenScript and CloseScript emit the open and close statements, and
 * SignEvent hooks the signature-finished event to the control's _SignAfter function. Of its IPdf
 * methods, HasSeal scans the PDF file as text for a marker; the rest return fixed values or throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        
        /// <summary>
        /// 即时通
        /// </summary>
        public class PDF89 : AbstractDoc, IPdf
        {
            #region 抽象方法
            /// <summary>
            /// Returns a new empty builder on each call, so it contributes no script object.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height are written through Unit.ToString, so a 300-pixel width appears
                // as 300px; PDFTip becomes the object's inner content, which browsers show when
                // the object cannot be rendered.
                return "<OBJECT id=\"" + parent.ObjId 
                    + "\" width=\"" + Width + "\" height=\"" + Height + "\">" + parent.PDFTip + "</OBJECT>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder initBlock = new StringBuilder();
                // bool.ToString gives "True" or "False", which is lowered to the script literals
                // true and false.
                initBlock.Append("\t_pdf89.OpenFileButtonStatus = " + parent.CanOpenCloseFile.ToString().ToLower() + ";\r\n");
                // With CanPrintFile false this line reads _pdf89.PrintButtonStatus = false;
                // preceded by a tab and followed by CR LF.
                initBlock.Append("\t_pdf89.PrintButtonStatus = " + parent.CanPrintFile.ToString().ToLower() + ";\r\n");
                initBlock.Append("\t_pdf89.SignatureButtonStatus = " + parent.CanSignFile.ToString().ToLower() + ";\r\n");
                // The verify and delete-signature buttons follow CanSignFile rather than flags of
                // their own, so one permission switches all three signing buttons together.
                initBlock.Append("\t_pdf89.VerifyButtonStatus = " + parent.CanSignFile.ToString().ToLower() + ";\r\n");
                initBlock.Append("\t_pdf89.DeleteSignatureStatus = " + parent.CanSignFile.ToString().ToLower() + ";\r\n");
                // Any [;view;] token becomes a space and every backslash character is doubled; the
                // tabs and line breaks here are control characters, not backslashes, so they are
                // left as they are.
                return initBlock.ToString().Replace("[;view;]", " ").Replace("\\", "\\\\");
            }

            public override string OpenScript()
            {
                // The emitted statement reads a script variable named sUrl from the code it is
                // placed into and opens nothing when that variable is null.
                return "if (sUrl != null) { _pdf89.Openfile(sUrl); }";
            }

            public override string CloseScript()
            {
                // The file is closed when EpDocShowCtl.bIsSavaOrPrint is false, or when _IsStatus
                // is the string "1" even if that flag is true; with the flag true and _IsStatus
                // "0" it stays open.
                return "if (!EpDocShowCtl.bIsSavaOrPrint || _IsStatus == \"1\") { _pdf89.Closefile();}";
            }
            public string SignEvent(EpDocShowCtl parent)
            {
                // Emits a JScript handler in the object::event form, so a control with ObjId
                // "obj1" yields function obj1::OnSignatureFinished(), which calls
                // obj1_SignAfter().
                return "function " + parent.ObjId + "::OnSignatureFinished(){\r\n\t" + 
                    parent.ObjId + "_SignAfter();\r\n" + "}";
            }

            #endregion
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // One signature per line, each prefixed by parent.ID as in PDF88; the _epAlert
                // entry keeps its msg parameter in the text.
                StringBuilder functionBlock = new StringBuilder();
                functionBlock.AppendLine(parent.ID + "_pdf89_btnOpen_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_btnClose_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_btnPrint_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_btnSign_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_btnVerify_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_btnDel_click()");
                functionBlock.AppendLine(parent.ID + "_pdf89_Trim()");
                functionBlock.AppendLine(parent.ID + "_epAlert(msg)");
                functionBlock.AppendLine(parent.ID + "_pdf89_OnError()");
                functionBlock.AppendLine(parent.ID + "_pdf89_VerifyOK()");
                functionBlock.AppendLine(parent.ID + "_pdf89_Script11()");
                functionBlock.AppendLine(parent.ID + "_pdf89_Script12()");
                functionBlock.AppendLine(parent.ID + "_pdf89_Script13()");
                functionBlock.AppendLine(parent.ID + "_pdf89_Script14()");
                functionBlock.AppendLine(parent.ID + "_pdf89_CrossBrowserAddEvent()");
                return functionBlock.ToString();
            }

            public int GetSealCnt(string pdfPath)
            {
                // Unsupported: any path throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>
            /// 用于判断pdf文件是否已经Seal
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                // Reads the file as text line by line and stops at the first line containing the
                // marker, so an empty file or one without it gives false; any exception, such as a
                // missing or locked file, also gives false instead of propagating.
                bool hasFlag = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Contains("Adobe.Acrobat.PDF"))
                        {
                            hasFlag = true;
                            break;
                        }
                    }
                    return hasFlag;
                }
                catch
                { return false; }
                finally
                {
                    // This runs after the return in the try block as well, so the reader is closed
                    // on the found, not-found and failing paths.
                    if (sr != null)
                    {
                        sr.Close();
                        sr = null;
                    }
                }
            }

            /// <summary>
            /// 得到pdf文件的印章信息
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // No seal information is read; every call returns an empty string.
                return "";
            }

            /// <summary>
            /// 获得签章张数
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                // Fixed count of 1 for any license string.
                return 1;
            }

            /// <summary>
            /// 签章后check
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Reports success for any arguments without opening the file.
                return true;
            }

        

            /// <summary>
            /// 无此功能
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }



            /// <summary>
            /// 暂时无用, 可以在此生成一个SignInfor对象，用于预加盖pdf89标准的章
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A new dictionary per call, with F_PDF_DATA and F_CLSC_CNT mapped to empty
                // strings.
                return new Dictionary<string, string>
                {
                    {"F_PDF_DATA", ""}, {"F_CLSC_CNT", ""}
                };
            }

            /// <summary>
            /// Both this overload and GetQZEndTimeWithStrLic throw, while GetQZEndTime(string)
            /// returns an empty string.
            /// </summary>
            public string GetQZEndTime()
            {
                throw new NotSupportedException();
            }

            public string GetQZEndTimeWithStrLic(string strLic)
            {
                throw new NotSupportedException();
            }
        }//class
    }//outter class
}//namespace
