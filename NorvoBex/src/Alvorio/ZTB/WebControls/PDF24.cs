/*
 * Builds client script for a signing object. It emits a null variable named by ObjId, page-level
 * flags taken from CanOpenCloseFile and CanSignFile, and functions prefixed with the control ID.
 * Those functions set the signature picture, locate the page element, and then either pass a file
 * URL or upload and sign. SignEvent chains those calls for one ObjId. HasSeal scans a file's text
 * lines on the server for a seal image name. The remaining IPdf members return fixed values.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SealClientLib;
using System.Collections.Generic;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public class PDF24 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The CAObject call sits behind a script line comment, so the emitted code only
                // declares the ObjId variable as null. Width and height appear only inside that
                // comment text.
                return "var " + parent.ObjId + " = null; //NCSignPDF.CAObject(\"" + Width.ToString() + "\",\"" + Height.ToString() + "\",\"" + parent.PDFTip + "\");"; 
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strReturn = new StringBuilder();

                strReturn.AppendLine("var id2_hex=\"\"; ");
                // C# bool.ToString() gives "True" or "False"; it is lowered to the script literals
                // true and false.
                strReturn.AppendLine("var CanOpenFile =" + parent.CanOpenCloseFile.ToString().ToLower() + "; ");
                // Open and close permission both come from the single CanOpenCloseFile property.
                strReturn.AppendLine("var CanCloseFile =" + parent.CanOpenCloseFile.ToString().ToLower() + "; ");
                // Five flags copy CanSignFile, so they are always all true or all false together.
                strReturn.AppendLine("var CanSignFile =" + parent.CanSignFile.ToString().ToLower() + "; ");
                strReturn.AppendLine("var SignByPaper =" + parent.CanSignFile.ToString().ToLower() + "; ");
                strReturn.AppendLine("var SignByKey =" + parent.CanSignFile.ToString().ToLower() + "; ");
                strReturn.AppendLine("var REPLACE_HEAD_SIGN = " + parent.CanSignFile.ToString().ToLower() + "; ");
                strReturn.AppendLine("var HAS_HEAD_SIGN = " + parent.CanSignFile.ToString().ToLower() + "; ");
                // The seal license key is written into the page as the global key.
                strReturn.AppendLine("var key=\"" + SealService.LICENSE_KEY + "\";");
                strReturn.AppendLine("var pdf_Height; ");
                strReturn.AppendLine("var pdf_Width; ");

                // The same CRLF removal and quote swap as elsewhere apply here, so id2_hex="" is
                // emitted as id2_hex=''.
                return strReturn.ToString().Replace("\r\n", "").Replace("\"", "'");
            }

            /// <summary>
            /// 调用文件脚本
            /// </summary>
            public override string OpenScript()
            {
                return "ncSignPdfFR0x5f_initCA();";
            }

            /// <summary>
            /// 获取电子签章
            /// </summary>
            public override string CloseScript()
            {
                return "setCASig();";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // The five calls are joined into one statement string, with the ObjId wrapped in
                // single quotes as the argument to the first two calls.
                return "setSigPic('" + parent.ObjId + "');" +
                       "setCAObject('" + parent.ObjId + "');" +
                       "CAObjJS();" +
                       "setSigImgType(2); " +
                       "doSign(); ";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder strReturn = new StringBuilder();
                //设置签字图片
                strReturn.AppendLine("function " + parent.ID + "_setSigPic(obj){");
                // signPicUrl is assigned without var, so it becomes or updates a page-level
                // variable holding the FormUrl value.
                strReturn.AppendLine("signPicUrl = '" + parent.FormUrl + "'; //签字图片  ");
                strReturn.AppendLine("var sigpic = obj.sigPic;");
                // Each setAttribute call is guarded by a check that setAttribute exists, so
                // objects without that method are skipped instead of throwing.
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"FormatType\", 0); ");
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"PageCount\", 0);");
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"Password\", \"\");");
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"PictureURL\", signPicUrl);");
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"width\",\"80\");  ");
                strReturn.AppendLine("sigpic.setAttribute && sigpic.setAttribute(\"height\",\"80\");");
                strReturn.AppendLine("} ");

                //设置签名接口
                strReturn.AppendLine("function " + parent.ID + "_setCAObject(obj){");
                // NCSignPDFObj is the page-level reference that the CAObjJS function assigns, and
                // this function writes to it.
                strReturn.AppendLine("    NCSignPDFObj.setAttribute(\"CAObject\",obj.getAttribute(\"CAObject\")); ");
                strReturn.AppendLine("} ");

                //NCSignPDF js控制对象JS引用  ,使其能够在js中处理服务器端返回的参数。
                strReturn.AppendLine("function " + parent.ID + "_CAObjJS(){ ");
                strReturn.AppendLine("NCSignPDFObj = null; ");
                strReturn.AppendLine("try{ ");
                // The element is first looked up through document.all. If that access throws, the
                // lookup falls back to a named property on document.
                strReturn.AppendLine("  NCSignPDFObj = document.all." + parent.ID + "; ");
                strReturn.AppendLine("}catch(e){ ");
                strReturn.AppendLine("  NCSignPDFObj = document." + parent.ID + "; ");
                strReturn.AppendLine("} ");
                strReturn.AppendLine("} ");

                //电子签章
                strReturn.AppendLine("function " + parent.ID + "_doSign(){ ");
                // The loose comparison also treats null as undefined. In that case nothing runs
                // and the function returns undefined.
                strReturn.AppendLine("  if(NCSignPDFObj != undefined){ ");
                // Only when signing is off and opening is allowed is the file URL handed over.
                // Every other flag combination uploads and signs.
                strReturn.AppendLine("      if(CanSignFile==false && CanOpenFile == true)   // 只传文件 ");
                strReturn.AppendLine("          NCSignPDFObj.setTransFileURL(fileUrl); ");
                strReturn.AppendLine("      else{ ");
                strReturn.AppendLine("          NCSignPDFObj.setUploadURL(uploadUrl);  // 上传 ");
                strReturn.AppendLine("          signResult=NCSignPDFObj.sign(\"\");  ");
                strReturn.AppendLine("      } ");
                // fileUrl, uploadUrl and signResult are not declared in this script. In the
                // transfer-only branch, signResult keeps whatever value it already had.
                strReturn.AppendLine("      return signResult; ");
                strReturn.AppendLine("  } ");
                strReturn.AppendLine("} ");

                return strReturn.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();

                return sb;
            }

            /// <summary>
            /// 分析pdf文件内容，判断是否被插入章
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                // bl stays false unless a matching line is found, and the loop stops at the first
                // match.
                bool bl = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        // A line matches only when it begins with /Name and contains /Seal_Image.
                        // For example, /Name /Seal_Image1 matches, but << /Name /Seal_Image does
                        // not.
                        if (str.StartsWith("/Name") && str.Contains(@"/Seal_Image"))
                        {
                            bl = true;
                            break;
                        }
                    }

                    return bl;
                }
                catch
                {
                    // Any read failure, such as a missing file or a denied path, is reported as no
                    // seal.
                    return false;
                }
                finally
                {
                    // The reader is closed on every exit path, including the early return inside
                    // the try block.
                    if (sr != null)
                        sr.Close();
                    sr = null;
                }
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            /// <summary>
            /// 初始化数字信封相关信息
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A fresh dictionary is created per call, with an empty PDFSignInfo entry.
                return new Dictionary<string, string>() { { "PDFSignType", "1" }, 
                                                            { "PDFSignInfo", "" } };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

        }
    }
}
