/*
 * Provides the PDF90 renderer for EpDocShowCtl, which embeds an object named by ObjId and controls
 * it through the _pdf90 script variable. InitScript writes the print permission and an iAEnabled
 * setting. OpenScript sets the file path, starts loading and schedules attachment loading on a
 * timer, while CloseScript and SignEvent handle closing and the signature-finished event. On the
 * server side, GetImgStr briefly hosts the Sumatrapdf ActiveX control in a form to read its stamp
 * strings. Most other IPdf members return fixed values or throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 印章管理H5
        /// </summary>
        public class PDF90 : AbstractDoc, IPdf
        {
            #region 抽象方法

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Same tag layout as PDF89 but in lowercase: the id comes from ObjId, the sizes
                // from Unit.ToString, and PDFTip is the fallback content.
                return "<object id=\"" + parent.ObjId
                    + "\" width=\"" + Width + "\" height=\"" + Height + "\">" + parent.PDFTip + "</object>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                // Every appended fragment ends with CR LF and two tabs, which indents the next
                // statement in the emitted script.
                StringBuilder initBlock = new StringBuilder();

                if (!parent.CanSignFile)
                {
                    initBlock.Append("\t_pdf90.iAEnabled = \"0\";\r\n\t\t");
                }
                else
                {
                    initBlock.Append("\t_pdf90.iAEnabled = \"0\";\r\n\t\t");
                }

                // vPPC is a numeric literal, 1 when CanPrintFile is true and 0 otherwise, unlike
                // iAEnabled, which is emitted as the quoted string "0".
                if (!parent.CanPrintFile)
                {
                    initBlock.Append("\t_pdf90.vPPC = 0;\r\n\t\t");
                }
                else
                {
                    initBlock.Append("\t_pdf90.vPPC = 1;\r\n\t\t");
                }
                
                // As in PDF89, [;view;] becomes a space and each backslash is doubled; the
                // fragments hold only tab and line-break characters, no backslashes.
                return initBlock.ToString().Replace("[;view;]", " ").Replace("\\", "\\\\");
            }

            public override string OpenScript()
            {
                // The timer callback is a string, which the browser evaluates in global scope, so
                // it reaches the control through EpDocShowCtl._pdf90; pageCounts is read when the
                // 12000 ms timer fires, not when this text is built.
                return "_pdf90.filePath = sUrl;\r\n\t\t"
                + "_pdf90.pdfLoad();\r\n\t\t"
                //经测试发现，上面的pdfLoad()方法一触发，
                //需要等近10秒，控件才真正把pdf加载出来
                + "window.setTimeout(\"EpDocShowCtl._LoadAttachment(EpDocShowCtl."
                + "_pdf90,EpDocShowCtl._pdf90.pageCounts);\", 12000);";
            }


            public override string CloseScript()
            {
                // This close path calls the _pdf90 object.
                return "if (!EpDocShowCtl.bIsSavaOrPrint || _IsStatus == \"1\") { _pdf90.Closefile();}";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Same object::event handler as PDF89: a finished signature calls the
                // ObjId-prefixed _SignAfter function.
                return "function " + parent.ObjId + "::OnSignatureFinished(){\r\n\t" +
            parent.ObjId + "_SignAfter();\r\n" + "}";
            }

            #endregion
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // One signature per line, prefixed with parent.ID; the _pdfLoadFinish entry keeps
                // its obj and tid parameters, and the _CanSign entry carries a trailing space.
                StringBuilder functionBlock = new StringBuilder();

                functionBlock.AppendLine(parent.ID + "_pdf90_btnOpen_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_btnClose_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_btnPrint_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_btnSign_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_btnDel_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_btnLookSign_click()");
                functionBlock.AppendLine(parent.ID + "_pdf90_CanSign() ");
                functionBlock.AppendLine(parent.ID + "_pdf90_Trim()");//给服务端保存的方法去空格
                functionBlock.AppendLine(parent.ID + "_pdfLoadFinish(obj, tid)");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script10()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script11()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script12()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script13()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script14()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script15()");
                functionBlock.AppendLine(parent.ID + "_pdf90_Script16()");
                functionBlock.AppendLine(parent.ID + "_pdf90_CrossBrowserAddEvent()");
                return functionBlock.ToString();
            }

            /// <summary>
            /// Returns a new empty builder on each call.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            #region BLL会调用的接口

            /// <summary>
            /// 查看PDF中盖章次数
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Any path throws NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>
            /// 用于判断pdf文件是否已经Seal
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                // Unlike PDF88 and PDF89, HasSeal is unsupported here and throws for any path.
                throw new NotSupportedException();
            }

            /// <summary>
            /// 获取印章图片
            /// </summary>
            /// <param name="strLicenseKey">签章服务许可开通失效文件B64加密后的字符串</param>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // The result does not depend on idx or strLicenseKey; the stamp strings come from
                // a freshly created ActiveX control.
                AxAeolus_pdfCtrlLib.AxActiveX_Sumatrapdf spdf = null;
                try
                {
                    spdf = new AxAeolus_pdfCtrlLib.AxActiveX_Sumatrapdf();
                    // BeginInit and EndInit bracket the setup, and the control is added to a Form
                    // before EndInit so that it has a container when initialization completes.
                    spdf.BeginInit();
                    Form temp = new Form();//用于承载spdf的子窗体
                    temp.Controls.Add(spdf);
                    spdf.EndInit();
                    // The stamp strings are returned as they are; any exception while creating,
                    // hosting or querying the control yields an empty string instead.
                    string imgBase64 = spdf.GetStampStrs();
                    return imgBase64;
                }

                catch (Exception ex)
                {
                    return "";
                }
                finally
                {
                    // spdf stays null if the constructor throws, so disposal is skipped in that
                    // case; otherwise the control is disposed on both the success and failure
                    // paths.
                    if (spdf != null)
                    {
                        spdf.Dispose();//释放资源即可
                    }
                }
            }

      
         
             
            /// <summary>
        /// 获得签章张数
        /// </summary>
        /// <param name="strLicenseKey">签章服务许可开通失效文件B64加密后的字符串</param>
        public int GetImgCnt(string strLicenseKey)
        {
            // Fixed count of 1, whatever the license string.
            return 1;
        }

        /// <summary>
        /// 签章后check
        /// </summary>
        public bool SignCheck(string pdfPath, string pin, string LicenseKey)
        {
            // Returns true without inspecting the file, PIN or license.
            return true;
        }

        /// <summary>
        /// 获取签章权限失效日期
        /// </summary>
        public string GetQZEndTime(string strLic)
        {
            // Returns an empty string, so no expiry date is reported.
            return "";
        }
            #endregion

            /// <summary>
            /// 暂时无用, 可以在此生成一个SignInfor对象，用于预加盖pdf标准的章
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Unlike PDF88 and PDF89, which return a two-key dictionary, this throws
                // NotSupportedException.
                throw new NotSupportedException();
            }


            #region IPdf Members

            /// <summary>
            /// Both this overload and GetQZEndTimeWithStrLic throw, while GetQZEndTime(string)
            /// returns an empty string.
            /// </summary>
            public string GetQZEndTime()
            {
                throw new NotSupportedException();
            }

            #endregion

            #region IPdf Members


            public string GetQZEndTimeWithStrLic(string strLic)
            {
                throw new NotSupportedException();
            }

            #endregion
        }//class
    }//outter class
}//namespace
