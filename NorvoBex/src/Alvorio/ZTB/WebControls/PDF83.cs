/*
 * Produces the page markup and scripts for an ActiveX seal control, plus a few server-side helpers
 * for PDF signing. CreateObjScript emits the object tag, and InitScript emits a script fragment
 * built from the parent's CanOpenCloseFile, CanPrintFile and CanSignFile permissions. That
 * fragment either adds up command flags in bCmdState or injects server and serial settings read
 * from appSettings. OpenScript and CloseScript show and hide a container div, and FunctionScript
 * binds functions to the client object named by the parent's ID. On the server, GetImgStr hosts
 * the control in an off-screen WinForms form to read the seal image string, GetImgCnt counts the
 * entries in that string, and HasSeal scans a file for a marker line.
 */
namespace Alvorio.ZTB.WebControls
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Alvorio.ZTB.WebControls;
    using log4net;

    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 华测印章2008 
        /// </summary>
        public class PDF83 : AbstractDoc, IPdf
        {
            #region 第二版签章接口方法
            /// <summary>
            /// 初始化脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height are written with Unit.ToString, so Unit.Pixel(800) becomes
                // "800px". ObjId becomes the object's id, which is the same id SignEvent's script
                // block targets. PDFTip goes into the alert param as it stands.
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:8B10F9B2-AC50-432B-BDC9-0DA76E198ED2\" codebase=\"/HWPosSignLoginPro/HWPostil/HwPostil.cab#version=3,5,0,32\" " + " width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\"" + ">" + "<param name='alert'   value='" + parent.PDFTip + "' />" + "</object>";
            }
            #endregion

            /// <summary>
            /// 初始化脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {


                System.Text.StringBuilder builder = new System.Text.StringBuilder();

                // With open/close disallowed, bCmdState is declared and one bit is added for each
                // command present in the client-side commandValue object: WebOpen 0x0001, WebNew
                // 0x0002, WebPrint 0x0004, WebCopy 0x0008, WebSave 0x0010. If all five are
                // present, the result is 0x1F, which is 31.
                if (!parent.CanOpenCloseFile)
                {
                    builder.AppendLine("  var bCmdState = 0;");
                    builder.AppendLine("  if (commandValue[\"WebOpen\"] != undefined) bCmdState = bCmdState + 0x0001;");
                    builder.AppendLine("  if (commandValue[\"WebNew\"] != undefined) bCmdState = bCmdState + 0x0002;");
                    builder.AppendLine("  if (commandValue[\"WebPrint\"] != undefined) bCmdState = bCmdState + 0x0004;");
                    builder.AppendLine("  if (commandValue[\"WebCopy\"] != undefined) bCmdState = bCmdState + 0x0008;");
                    builder.AppendLine("  if (commandValue[\"WebSave\"] != undefined) bCmdState = bCmdState + 0x0010;");
                }

                // The CanOpenCloseFile test keeps the print bit 0x0004 from being added twice,
                // because the block above already adds it whenever open/close is disallowed.
                if (!parent.CanPrintFile && parent.CanOpenCloseFile)
                {
                    builder.AppendLine("  if (commandValue[\"WebPrint\"] != undefined) bCmdState = bCmdState + 0x0004;");
                }

                // When signing is disallowed, bit 0x0080 is added if CtrlEnable is present.
                // Otherwise the else branch emits the signing server setup instead of a flag.
                if (!parent.CanSignFile)
                {
                    builder.AppendLine("if(commandValue[\"CtrlEnable\"] != undefined) bCmdState = bCmdState+0x0080;");
                }
                else
                {
                    // AppSettings returns null for a missing key, and C# string concatenation
                    // treats null as empty. A missing key therefore produces an empty value in the
                    // script rather than an error.
                    string HWSO_ServerAddr1 = ConfigurationManager.AppSettings["HWSO_ServerAddr1"];
                    string HWSO_ServerAddr2 = ConfigurationManager.AppSettings["HWSO_ServerAddr2"];
                    string SerialNumber = ConfigurationManager.AppSettings["SerialNumber"];

                    // The first line closes with "\");" and the next two close with "\";", so each
                    // table prefix has to open the matching construct for its closing sequence.
                    builder.AppendLine(StringTable.StringTable.GetString2(4404176) + HWSO_ServerAddr1 + "\");");
                    builder.AppendLine(StringTable.StringTable.GetString2(4404260) + SerialNumber + "\";");
                    builder.AppendLine(StringTable.StringTable.GetString2(4404332) + HWSO_ServerAddr2 + "\";");
                    builder.AppendLine(StringTable.StringTable.GetString2(4404402));
                    builder.AppendLine(StringTable.StringTable.GetString2(4404490));

                }

                return builder.ToString();
            }

            /// <summary>
            /// 打开OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // This is a jQuery-style selector call that reveals the #divActiveX element, and
                // CloseScript hides the same element.
                return "$(\"#divActiveX\").show();";
            }

            /// <summary>
            /// 关闭OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "$(\"#divActiveX\").hide();";
            }

            /// <summary>
            /// 功能块脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // The first table string is emitted on its own line with no prefix. Every later
                // line is attached to the client object named by parent.ID.
                builder.AppendLine(StringTable.StringTable.GetString2(3559556));

                // This forwards to a page-level SetDocHidId function rather than to a method of
                // the control object.
                builder.AppendLine(parent.ID + ".setDocHidScript = function(hidId){ SetDocHidId(hidId);} ");

                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3560094));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4330200));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3556688));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4404622));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4405168));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3561770));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3561940));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563378));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563526));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563672));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563806));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563968));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564138));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564296));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564442));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564644));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564774));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564914));

                // 关闭
                builder.AppendLine(parent.ID + ".closeScript = function(){ WebClose(); }");
                return builder.ToString();
            }

            /// <summary>
            /// This is a platform-invoke binding to the native InternalCmd export, using ANSI
            /// strings. The StringBuilder parameter is marshalled as a writable buffer, so its
            /// capacity sets how much text the native side can return.
            /// </summary>
            [DllImport("HWPostil.ocx", CharSet = CharSet.Ansi, EntryPoint = "InternalCmd")]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, StringBuilder _Para3);


            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // Each call returns a new, empty builder.
                return new StringBuilder();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // This binds a handler to the control's OnSealOccur event. For ObjId "pdfObj", the
                // output is '<script for="pdfObj" event="OnSealOccur()"
                // type="text/javascript">if(pdfObj.Status == 0){WebSave();}</script>', so a save
                // runs only while Status is 0.
                return "<script for=\"" + parent.ObjId + "\" event=\"OnSealOccur()\" type=\"text/javascript\">if(" + parent.ObjId + ".Status == 0)" + "{" + "WebSave();}</script>";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                throw new NotSupportedException();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // The check matches only when the whole "<bcdata>1</bcdata>" marker sits on one
                // line, because the file is read line by line. Read errors give false, the same as
                // a missing marker.
                bool sealFound = false;
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(PDFPath);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains("<bcdata>1</bcdata>"))
                        {
                            sealFound = true;
                            break;
                        }
                    }
                    return sealFound;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The reader is closed on both return paths. The null check covers a
                    // constructor that threw before reader was assigned.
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
                // The borderless, auto-sized form is placed at (-22000, -22000) with a manual
                // start position and no taskbar entry. It is then made visible, so its window
                // exists to host the control while staying off screen.
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.AutoSize = true;
                form.Location = new System.Drawing.Point(-22000, -22000);
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.ShowInTaskbar = false;
                form.Visible = true;

                try
                {
                    // The control is created and added to the form before GetValueEx is called.
                    // The query uses fixed arguments, so neither idx nor strLicenseKey affects the
                    // result.
                    AxHWPOSTILLib.AxHWPostil hw = new AxHWPOSTILLib.AxHWPostil();
                    form.Controls.Add(hw);

                    return hw.GetValueEx("SealGetImgStr", 0, "value", 0, "").ToString();  //idx这个特性也没用,
                }
                catch (Exception)
                {
                    // Any failure, including a null result from GetValueEx that makes ToString
                    // throw, becomes a new Exception carrying a user-facing message. The original
                    // exception is not attached as the inner exception.
                    throw new Exception("重新安装印章客户端，或查看网站管理员是否将印章控件设置为可以对外服务！");
                }
                finally
                {
                    // The form is closed and disposed on both the success and failure paths.
                    // Disposing a form also disposes the controls it contains, including the
                    // hosted one.
                    form.Close();
                    form.Dispose();
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    // A null or empty image string counts as 0. Otherwise the string is split on
                    // "###": "a###b###c" gives 3, a string with no separator gives 1, and a
                    // trailing "a###" gives 2 because of the empty last piece. Any exception,
                    // including the one rethrown by GetImgStr, returns 1.
                    string ImgStr = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(ImgStr))
                    {
                        return 0;
                    }
                    string[] arr = System.Text.RegularExpressions.Regex.Split(ImgStr, "###");
                    return arr.Length;
                }
                catch
                {
                    return 1;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The free text comes from the string table, and the provider code is the literal
                // "1". A new dictionary is built on each call.
                Dictionary<string, string> Singinfo = new Dictionary<string, string>();
                Singinfo.Add("T_FREE_TEXT", StringTable.StringTable.GetString2(3565516));
                Singinfo.Add("T_PROVIDER_CODE", "1");
                return Singinfo;
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF83()
            {
            }
        }
    }
}
