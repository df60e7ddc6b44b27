/*
 * Supplies the page pieces for an ofd reader. These are script tags for four client scripts under
 * the application's Scripts folder, a null object variable, and functions prefixed with the
 * control ID. Those functions set the signature picture and either reload the file or upload
 * signed data. OpenScript and CloseScript name ofdInitCA() and ofdsignData(). The remaining IPdf
 * members return fixed values.
 */
using System;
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
        /// <summary>
        /// PDF2.5
        /// </summary>
        public class PDF25 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // As in PDF24, the CAObject call is inside a script comment, so only a null ObjId
                // variable is declared.
                return "var " + parent.ObjId + " = null;//NCSignPDF.CAObject(\"" + Width.ToString() + "\",\"" + Height.ToString() + "\",\"" + parent.PDFTip + "\");";
            }

            public StringBuilder CreateJSObject()
            {
                StringBuilder strBuilder = new StringBuilder();
                // This reads HttpContext.Current, so it needs an active HTTP request.
                string strRoot = HttpContext.Current.Request.ApplicationPath;
                // A trailing slash is ensured, so root / stays / and /app becomes /app/. This
                // gives /app/Scripts/ofd.reader.js.
                if (!strRoot.EndsWith("/"))
                    strRoot += "/";
                // The four tags are emitted in this order, and the browser loads them in that
                // order.
                strBuilder.AppendLine("<script language=\"javascript\" src=\"" + strRoot + "Scripts/ofdPb_Client.js\"></script>");
                strBuilder.AppendLine("<script language=\"javascript\" src=\"" + strRoot + "Scripts/ofd.reader.js\"></script>");
                strBuilder.AppendLine("<script language=\"javascript\" src=\"" + strRoot + "Scripts/ofd.reader.annot.js\"></script>");
                strBuilder.AppendLine("<script language=\"javascript\" src=\"" + strRoot + "Scripts/ofd.reader.page.js\"></script>");

                return strBuilder;
            }

            /// <summary>
            /// 调用文件脚本
            /// </summary>
            public override string OpenScript()
            {
                return "ofdInitCA();";
            }

            /// <summary>
            /// 获取电子签章
            /// </summary>
            public override string CloseScript()
            {
                return "ofdsignData();";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                return "";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder strReturn = new StringBuilder();

                strReturn.AppendLine("function " + parent.ID + "_setSigPic(obj){");
                // Here signPicUrl is declared with var, so it stays local to the function.
                strReturn.AppendLine("    var signPicUrl = '" + parent.FormUrl + "'; //签字图片  ");
                strReturn.AppendLine("    var sigpic = obj.sigPic;");
                strReturn.AppendLine("    sigpic.setAttribute && sigpic.setAttribute(\"FormatType\", 0); ");
                strReturn.AppendLine("    sigpic.setAttribute && sigpic.setAttribute(\"PageCount\", 0);                   //pdf文件页数 ");
                strReturn.AppendLine("    sigpic.setAttribute && sigpic.setAttribute(\"Password\", \"\");                         //pdf文件密码，其他格式文件不需要 ");
                strReturn.AppendLine("    sigpic.setAttribute && sigpic.setAttribute(\"PictureURL\",signPicUrl);          //文件地址 ");
                strReturn.AppendLine("} ");

                //电子签章
                strReturn.AppendLine("function " + parent.ID + "_ofdsignData(){");
                // Login always runs first, whichever branch follows.
                strReturn.AppendLine("    ofdLogin(); ");
                // Transfer-only mode reloads svrUrl plus fileUrl into the reader. Otherwise the
                // data is uploaded to svrUrl plus uploadUrl.
                strReturn.AppendLine("    if(CanSignFile==false && CanOpenFile == true)   { // 只传文件. ");
                strReturn.AppendLine("          ofdInitWebOcx(svrUrl+fileUrl,''); ");
                strReturn.AppendLine("    }else{ ");
                strReturn.AppendLine("     ofduploadData(svrUrl+uploadUrl); ");
                strReturn.AppendLine("    } ");
                // svrUrl, fileUrl, uploadUrl and isSign are not declared in this script, and the
                // return value is whatever isSign holds after the branch.
                strReturn.AppendLine("    return isSign; ");
                strReturn.AppendLine("} ");

                return strReturn.ToString();
            }

            /// <summary>
            /// 分析pdf文件内容，判断是否被插入章
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                // Returns false for any path, without reading the file.
                return false;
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
                // A new dictionary is built per call, with PDFSignType set to "1" and PDFSignInfo
                // empty.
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
