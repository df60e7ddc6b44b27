/*
 * Generates client script that drives a viewer element, found by the parent control's ID, and
 * checks for seals on the server. InitScript emits a page-level svrUrl read from the SSPServer app
 * setting, followed by PDF.Init() and a HasSeal call whose argument comes from CanSignFile.
 * FunctionScript emits functions prefixed with the control ID that use svrUrl and that element to
 * import, stamp, upload and fetch files. SignCheck hosts the AxSSPViews ActiveX control on a
 * hidden form and reports whether the imported document holds any stamp. The remaining IPdf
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
        public partial class PDF23 : AbstractDoc, IPdf
        {
            /// <summary>
            /// 文档初始化Script(除Obj标签)
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strReturn = new StringBuilder();
                string server = System.Configuration.ConfigurationManager.AppSettings["SSPServer"];
                // A missing or empty SSPServer setting stops page rendering, because every
                // generated function builds its URLs from svrUrl.
                if (String.IsNullOrEmpty(server))
                {
                    throw new Exception("请在appsetting中配置SSPServer");
                }
                strReturn.AppendLine("var svrUrl = '" + server + "';");

                strReturn.AppendLine("PDF.Init();");
                if (parent.CanSignFile)
                {
                    strReturn.AppendLine("HasSeal(true)");
                }
                else
                {
                    strReturn.AppendLine("HasSeal(false)");
                }

                // Removing CRLF joins the lines into one statement string, and double quotes
                // become single quotes. For example, server S with CanSignFile false gives var
                // svrUrl = 'S';PDF.Init();HasSeal(false).
                return strReturn.ToString().Replace("\r\n", "").Replace("\"", "'");
            }

            /// <summary>
            /// 调用文件脚本
            /// </summary>
            public override string OpenScript()
            {
                return "PDF.OpenFile()";
            }

            /// <summary>
            /// 获取电子签章
            /// </summary>
            public override string CloseScript()
            {
                return "PDF.SignFile()";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                return "";
            }

            /// <summary>
            /// 函数脚本
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder strReturn = new StringBuilder();

                strReturn.AppendLine("    //采用js函数中的写法。  ");
                // PDF is a page-level variable bound to the element whose id equals the control
                // ID. Every function below calls methods on it.
                strReturn.AppendLine("  var PDF = document.getElementById(\"" + parent.ID + "\");");
                strReturn.AppendLine("function " + parent.ID + "_PDF_Init(){");
                // The file is stamped only when ImportDocFile returns 0. Any other return value
                // leaves the function without further calls.
                strReturn.AppendLine("    if (PDF.ImportDocFile(svrUrl+'" + parent.FileUrl + "') == 0){");
                strReturn.AppendLine("        PDF.StampFileXY(0,0,0);//入口参数0=可读文件 1=可写文件 2=读写文件   ");
                strReturn.AppendLine("    }");
                strReturn.AppendLine("}");

                strReturn.AppendLine("function " + parent.ID + "_PDF_SignFile(){");
                // DocIsEdit and HasSeal are hidden page elements looked up by fixed ids, so they
                // must exist on the page for these functions to work.
                strReturn.AppendLine("  document.getElementById(\"DocIsEdit\").value = 0;");
                // Login, stamping, embedding and upload run only when the document already reports
                // at least one stamp. With zero stamps, only DocIsEdit is reset.
                strReturn.AppendLine("  if (PDF.GetStampNum() >= 1){");
                strReturn.AppendLine("    if (PDF.Login(\"\",\"\",\"" + SealService.LICENSE_KEY + "\")){");
                strReturn.AppendLine("      PDF.StampXY(0,0,-2880,-180,-2880,-90,0,0);  ");
                strReturn.AppendLine("      PDF.EmbedSeal();  ");
                strReturn.AppendLine("      PDF.HTTPPost(0,svrUrl + \"/Handler/UploadHandler.ashx\" ,\"\");  ");
                strReturn.AppendLine("    }  ");
                strReturn.AppendLine("  }  ");
                strReturn.AppendLine("}");

                strReturn.AppendLine("function " + parent.ID + "_PDF_OpenFile(){");
                strReturn.AppendLine("  document.getElementById('DocIsEdit').value = 0;  ");
                strReturn.AppendLine("  PDF.OpenDocFile();");
                // HTTPPost is called with mode 3 here and mode 0 in the sign function. The tip is
                // shown only when this call returns 0.
                strReturn.AppendLine("  if (PDF.HTTPPost(3,svrUrl + \"/Handler/UploadHandler.ashx\",\"\") == 0){ //获取服务器文件到本地");
                // The value of the 'tip' tag is evaluated as a script expression, and showTip is
                // called on the resulting object.
                strReturn.AppendLine("    eval('(' + PDF.GetTagValue('tip') + ')').showTip();");
                strReturn.AppendLine("  }");
                strReturn.AppendLine("}");

                strReturn.AppendLine("function " + parent.ID + "_HasSeal(bl){ ");
                strReturn.AppendLine("  document.getElementById(\"HasSeal\").value = bl;");
                strReturn.AppendLine("  if (bl){");
                // When bl is true, the viewer logs in with the seal license key and then draws the
                // page. The flag is also written to the HasSeal element in both cases.
                strReturn.AppendLine("         PDF.Login(\"0\", \"0\", \"" + SealService.LICENSE_KEY + "\");");
                strReturn.AppendLine("         PDF.DrawPage(0,-1,\"#000000\");");
                strReturn.AppendLine("  } ");
                strReturn.AppendLine("} ");

                return strReturn.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                StringBuilder strReturn = new StringBuilder();

                return strReturn;
            }

            public bool HasSeal(string PDFPath)
            {
                return false;
            }


            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return -1;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // The ActiveX control is placed on a borderless form far off screen and kept out
                // of the taskbar, so it gets a window without showing one.
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                frm.AutoSize = true;
                frm.Location = new System.Drawing.Point(-12000, -12000);
                frm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                frm.ShowInTaskbar = false;
                frm.Visible = true;

                try
                {
                    AxSSPViewsLib.AxSSPViews ocx = new AxSSPViewsLib.AxSSPViews();

                    ocx.Dock = System.Windows.Forms.DockStyle.Fill;
                    ocx.Location = new System.Drawing.Point(0, 0);
                    ocx.Name = "ddd";
                    frm.Controls.Add(ocx);
                    ocx.remoteServer = "sspserver.example";
                    ocx.backServer = @"C:\SSPView";

                    // If import fails, control leaves the try block and reaches the final return
                    // false.
                    if (ocx.ImportDocFile(pdfPath) == 0)
                    {
                        // A non-zero StampFileXY result means the file could not be opened for
                        // stamping, so the check reports no seal.
                        if (ocx.StampFileXY(0, 0, 0) != 0)
                            return false;

                        if (ocx.GetStampNum() > 0)
                            return true;
                        else
                            return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception thrown while creating or driving the control is reported as
                    // false rather than rethrown.
                    return false;
                }
                finally
                {
                    // Disposing the form also disposes the control added to its Controls
                    // collection, on every exit path.
                    frm.Dispose();
                }

                return false;
            }

            /// <summary>
            /// 初始化数字信封相关信息
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Each call returns a new dictionary, so callers may change it freely. PDFSignInfo
                // is always an empty string here.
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
