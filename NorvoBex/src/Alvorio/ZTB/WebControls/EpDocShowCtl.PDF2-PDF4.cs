/*
 * Holds three PDF handlers nested in the web control. PDF2 and PDF3 run on the server: they host
 * ActiveX reader controls in a hidden, off-screen Windows Forms window so they can read seal data
 * or sign a file with a PIN. PDF3 and PDF4 also build the JavaScript that creates and configures a
 * browser-side ActiveX viewer, using the parent control's ID, ObjId, keys and permission flags. In
 * each server-side method the hidden form is shown before the control is added and is disposed in
 * finally, so every call builds and tears down its own control. PDF2's GetImgCnt counts the
 * "];"-terminated entries that its GetImgStr builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : System.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// PDF文档展示控件实例
        /// </summary>
        public partial class PDF2 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            ///
            public PDF2()
            {
            }

            /// <summary>
            /// 获取签章图片串
            /// </summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            ///
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // The AxHost wrapper needs a parent window before its methods can be called. This
                // borderless form is placed far off-screen and kept out of the taskbar, so
                // creating it shows nothing. StartPosition is Manual so that the Location set here
                // is used when Visible makes the form appear.
                Form PDF2FM = new Form();
                PDF2FM.FormBorderStyle = FormBorderStyle.None;
                PDF2FM.AutoSize = true;
                PDF2FM.Location = new System.Drawing.Point(-22000, -22000);
                PDF2FM.StartPosition = FormStartPosition.Manual;
                PDF2FM.ShowInTaskbar = false;
                PDF2FM.Visible = true;
                try
                {
                    AxiSignatureManage.AxSignatureManageCtrl axPDFReader = new AxiSignatureManage.AxSignatureManageCtrl();

                    // The form is already visible, so adding the control creates its window, and
                    // the control is then ready for LoadSignature.
                    PDF2FM.Controls.Add(axPDFReader);

                    // Only a return of 0 counts as success; any other code yields an empty string
                    // rather than an exception.
                    if (axPDFReader.LoadSignature(true) == 0)
                    {
                        string sn = "";
                        string imgStr = "";
                        string imgPath = "";
                        // Each seal adds one entry: a 1-based index, the name label and SignName,
                        // the image label, then the re-encoded image and "];". Two seals A and B
                        // give "1.…A-…<imgA>];2.…B-…<imgB>];".
                        for (int i = 0; i < axPDFReader.SignCount; i++)
                        {
                            iSignatureManage.HeadInformations hi = axPDFReader.get_HeadInformations(i);
                            sn = hi.SignName;
                            imgPath += (i + 1).ToString() + ".签章名称：" + sn + "-签章图片位置：";
                            imgStr = hi.ImgValue;
                            // Drops the first 65 characters of ImgValue. If ImgValue is shorter
                            // than 65, len is negative and Substring throws, which the catch below
                            // turns into the generic error.
                            int len = imgStr.Length - 65;
                            imgStr = imgStr.Substring(65, len);
                            // 解密
                            imgStr = axPDFReader.WebBase64Decode(hi.SerialNumber, imgStr).ToString();
                            // 加密
                            imgStr = axPDFReader.WebBase64Encode("背景", imgStr).ToString();
                            // The "];" terminator is what GetImgCnt splits on, so it must close
                            // every entry.
                            imgPath += imgStr + "];";
                        }

                        return imgPath;
                    }
                    else
                        return "";
                }
                catch (Exception e1)
                {
                    // Every failure, whether control creation, LoadSignature or decoding, is
                    // rethrown with this one fixed message, and the original exception is not
                    // attached.
                    throw new Exception("读取PDF文件数字签章错误,请确认是否为签章文件");
                }
                finally
                {
                    // Disposing the form also disposes the child controls it holds, so the ActiveX
                    // control is released here as well.
                    PDF2FM.Dispose();
                }
            }

            /// <summary>
            /// 获取签章图片串Cnt
            /// </summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // The idx of 0 passed here does not choose a seal; the full entry list comes back.
                string imgPath = GetImgStr(0, strLicenseKey);
                // The smallest possible entry, index plus both labels plus "];", is longer than 10
                // characters. So only the empty failure result falls through to 0.
                if (imgPath.Length > 10)
                {
                    // Every entry ends in "];", so the split leaves one empty trailing piece. Two
                    // entries give three pieces, and 3 - 1 = 2.
                    return Regex.Split(imgPath, "];").Length - 1;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// 签章验签
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Same hidden host window as GetImgStr, placed at a different off-screen point.
                Form PDF2FM = new Form();
                PDF2FM.FormBorderStyle = FormBorderStyle.None;
                PDF2FM.AutoSize = true;
                PDF2FM.Location = new System.Drawing.Point(-12000, -12000);
                PDF2FM.StartPosition = FormStartPosition.Manual;
                PDF2FM.ShowInTaskbar = false;
                PDF2FM.Visible = true;

                try
                {
                    AxiWebPDF.AxPDFReader axPDFReader = new AxiWebPDF.AxPDFReader();

                    axPDFReader.Dock = DockStyle.Fill;
                    axPDFReader.Enabled = true;
                    axPDFReader.Location = new System.Drawing.Point(0, 0);
                    axPDFReader.Name = "axPDFReader1";

                    PDF2FM.Controls.Add(axPDFReader);

                    // WebOpenLocalFile signals success with 1; any other value ends the check as
                    // false.
                    if (axPDFReader.WebOpenLocalFile(pdfPath) == 1)
                    {
                        // A non-zero return from CreateSignature fails at once. Otherwise the
                        // result depends on whether the document now reports at least one
                        // signature.
                        if (axPDFReader.CreateSignature(0, pin, 1, 0, "tempClient", "") != 0) return false;
                        if (axPDFReader.SignatureCount() > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    // Any exception is swallowed and reported as false, so callers cannot tell an
                    // error from a failed signature.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    PDF2FM.Dispose();
                }
            }

            /// <summary>
            /// 获取PDF签章中的签章者信息和签章时间
            /// </summary>
            /// <returns></returns>
            ///
            [MethodImpl(MethodImplOptions.NoInlining)]
            public System.Collections.Generic.Dictionary<string, string> T_PDFSignInfo()
            {
                // No document is read; the dictionary always holds the same two keys, with the
                // signer as "Test" and an empty date.
                System.Collections.Generic.Dictionary<string, string> signInfo = new System.Collections.Generic.Dictionary<string, string>();
                signInfo.Add("SealInfo.SignedBy", "Test"); //签章者
                signInfo.Add("SealInfo.SignDate", "");
                return signInfo;
            }
            /// <summary>
            /// Returns an empty string whatever strLic holds.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }


        }
        /// <summary>
        /// PDF文档展示控件实例
        /// </summary>
        public class PDF3 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            #region AbstractDoc接口部分

            /// <summary>
            /// 创建JS对象定义脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override String CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // Declares a script variable named "eddoc" plus ObjId and creates the ActiveX
                // object by ProgID. Width and Height are inserted through Unit's string form, so
                // 300 pixels becomes "300px". PDFTip is appended as script text.
                return "var eddoc" + parent.ObjId + " = new ActiveXObject(\"PDFCAPTUREX.PDFCapturexCtrl.1\");eddoc.style.width = \"" + Width + "\";eddoc.style.height = \"" + Height + "\";" + parent.PDFTip + "\r\n";
            }

            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Each SpecialAction call passes one permission flag as bool.ToString(), quoted,
                // so the script receives "True" or "False". Codes 2–3 take CanOpenCloseFile, 4
                // takes CanPrintFile, 12–14 take CanSignFile, 15 takes CanHandSignFile and 16–20
                // take CanRemarkFile.
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
                strBuilder.Append("eddoc.PDFNoToolBar = true;");
                strBuilder.Append("eddoc.Registration(\"" + parent.RegisterKey + "\");");
                strBuilder.Append("eddoc.SpecialAction(2,\"\",\"" + parent.CanOpenCloseFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(3,\"\",\"" + parent.CanOpenCloseFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(4,\"\",\"" + parent.CanPrintFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(12,\"\",\"" + parent.CanSignFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(13,\"\",\"" + parent.CanSignFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(14,\"\",\"" + parent.CanSignFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(15,\"\",\"" + parent.CanHandSignFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(16,\"\",\"" + parent.CanRemarkFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(17,\"\",\"" + parent.CanRemarkFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(18,\"\",\"" + parent.CanRemarkFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(19,\"\",\"" + parent.CanRemarkFile.ToString() + "\",\"\")" + ";");
                strBuilder.Append("eddoc.SpecialAction(20,\"\",\"" + parent.CanRemarkFile.ToString() + "\",\"\")" + ";");
                // Removes CR and turns LF into spaces, so any line break inside an inserted value
                // such as RegisterKey cannot split the script into several lines.
                return strBuilder.ToString().Replace("\r", "").Replace("\n", " ");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Emits the same SpecialAction call that the generated _OpenFile function makes.
                return "eddoc.SpecialAction(1,\"\",3,\"\")" + ";";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Uses code 4, the code InitScript uses for the print flag, here with the value 1.
                return "eddoc.SpecialAction(4,\"\",1,\"\")" + ";";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // The returned fragment opens an if block and leaves its brace unclosed. It is
                // valid script only after text that closes the block is appended.
                return "if(eddoc" + parent.ObjId + ".GetState() == 1) { var event_" + parent.ObjId + "=new QZBS_Client(document.applets[0],eddoc,eddoc,\"\");";
            }

            /// <summary>
            /// 创建函数型脚本
            /// </summary>
            /// <param name="mode"></param>
            /// <param name="idx"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each function is named after parent.ID with a suffix and forwards to a page
                // object of the same name. "{{" and "}}" are AppendFormat escapes for literal
                // braces, so ID "doc1" yields "function doc1_ShowFile(url){doc1.LoadFile(url);}".
                // These functions use ID, while CreateObjScript names its variable from ObjId.
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
                strBuilder.AppendFormat(
                    "function {0}_ShowFile(url){{{0}.LoadFile(url);}}",
                    parent.ID
                    );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                    "function {0}_CreateNewDoc(url){{{0}.CreateNewDoc(url);}}",
                    parent.ID
                    );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                    "function {0}_OpenFile(){{{0}.SpecialAction(1,\"\",3,\"\");}}",
                    parent.ID
                    );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                    "function {0}_Print(pages,count){{{0}.PrintOut(pages,count);}}",
                    parent.ID
                    );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                     "function {0}_SaveFile(url){{{0}.Save(url);}}",
                     parent.ID
                 );
                strBuilder.AppendLine();
                // Moves the object to the top-left corner and sets its width and height to 0,
                // after an alert that shows the body's client width.
                strBuilder.AppendFormat(
                 "function {0}_PrintMax(){{ {0}.style.posLeft=0;{0}.style.posTop=0; alert(document.body.clientWidth);{0}.style.width=0;{0}.style.height=0;/*document.body.scrollHeight - 5*/}}",
                 parent.ID
             );
                strBuilder.AppendLine();
                // DoSign runs only when LoadSealPerson, called with the applet named
                // _JSignHandler, returns 'SUCCESS'. Otherwise the function returns undefined.
                strBuilder.AppendFormat(
                "function {0}_AddSign(Seal_Index){{var rtn=LoadSealPerson(document.applets['_JSignHandler'],Seal_Index);if(rtn=='SUCCESS') {{return new QZBS_Client(document.applets['_JSignHandler'],{0},{0},' ').DoSign();}} }}",
                parent.ID
            );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                "function {0}_RotateRange(){{return {0}.RotateRange();}}",
                parent.ID
            );
                strBuilder.AppendLine();
                // Forwards to an object named pdf_browser_ followed by the ID, not to the ID-named
                // object itself.
                strBuilder.AppendFormat(
                "function {0}_UpImgFile(){{return pdf_browser_{0}.InsertImgFile();}}",
                parent.ID
            );
                strBuilder.AppendLine();
                strBuilder.AppendFormat(
                "function {0}_ZJSaveToServer(){{return SaveImgsToServer();}}",
                parent.ID
            );
                strBuilder.AppendLine();
                // Only the function name uses the ID. The body always clears a fixed pdf_browser_
                // object, empties the #qzbs input through jQuery and returns true.
                strBuilder.AppendFormat(
                "function {0}_Clear(){{pdf_browser_abf30.ClearAllObjects(); pdf_browser_abf30.ClearCurrObject(); pdf_browser_abf30.ClearMarkImagePath();pdf_browser_abf30.EnableMarkSeal(true);$('#qzbs').val('');return true;}}",
                parent.ID
            );
                strBuilder.AppendLine();

                // AppendLine after each function keeps each definition on its own line.
                return strBuilder.ToString();
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder every time.
                StringBuilder strBuilder = new StringBuilder();
                return strBuilder;
            }
            #endregion

            #region IPdf 成员

            /// <summary>
            /// 判断是否存在用章
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // Scans the file as text line by line. A line counts only if it begins with "/T
                // /Annot" and also contains "/Subtype /Widget", and the first match ends the scan.
                bool tag = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.StartsWith("/T /Annot")
                            && line.Contains("/Subtype /Widget"))
                        {
                            tag = true;
                            break;
                        }
                    }
                    return tag;
                }
                catch
                {
                    // A missing or unreadable file returns false, the same answer as a file
                    // without a matching line.
                    return false;
                }
                finally
                {
                    // Runs on every exit, including the early return inside the loop, so the file
                    // handle is always closed.
                    if (sr != null)
                        sr.Close();
                    //释放对象
                    sr = null;
                }
            }

            /// <summary>
            /// 获取签章图片串
            /// </summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Hosts a different ActiveX control than PDF2, in the same kind of hidden
                // off-screen form.
                Form PDF2FM = new Form();
                PDF2FM.FormBorderStyle = FormBorderStyle.None;
                PDF2FM.AutoSize = true;
                PDF2FM.Location = new System.Drawing.Point(-22000, -22000);
                PDF2FM.StartPosition = FormStartPosition.Manual;
                PDF2FM.ShowInTaskbar = false;
                PDF2FM.Visible = true;
                try
                {
                    AxOCXTOCHENLib.AxOcxToChen axPDFReader = new AxOCXTOCHENLib.AxOcxToChen();
                    axPDFReader.Dock = DockStyle.Fill;
                    axPDFReader.Location = new System.Drawing.Point(0, 0);
                    axPDFReader.Name = "axOcxToChen1";

                    PDF2FM.Controls.Add(axPDFReader);

                    // Whatever ReadSealInfo returns is passed through unchanged, with no
                    // re-encoding as in PDF2.
                    string imgPath = axPDFReader.ReadSealInfo();
                    return imgPath;
                }
                catch (Exception e1)
                {
                    // Any failure while reading seals yields an empty string, which GetImgCnt
                    // below counts as 0.
                    return "";
                }
                finally
                {
                    PDF2FM.Dispose();
                }
            }

            /// <summary>
            /// 获取签章图片串Cnt
            /// </summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // For "a];b];" the split gives "a", "b" and "", so two pieces are counted; "a];b"
                // without a final terminator also counts 2.
                string imgPath = GetImgStr(0, strLicenseKey);
                // Only non-empty pieces are counted, so an empty seal string counts as 0 and a
                // result ending in "];" counts exactly its entries.
                return Regex.Split(imgPath, "];").Count(s => s.Length > 0);
            }

            /// <summary>
            /// 签章验签
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // This host form keeps the default size and start position and differs from the
                // other hidden forms only in those settings.
                Form PDF2FM = new Form();
                PDF2FM.FormBorderStyle = FormBorderStyle.None;
                PDF2FM.Location = new System.Drawing.Point(-12000, -12000);
                PDF2FM.ShowInTaskbar = false;
                PDF2FM.Visible = true;

                try
                {
                    AxFoxitReaderSDKProLib.AxFoxitReaderSDK axPDFReader = new AxFoxitReaderSDKProLib.AxFoxitReaderSDK();
                    axPDFReader.Dock = DockStyle.Fill;
                    axPDFReader.Location = new System.Drawing.Point(0, 0);
                    axPDFReader.Name = "axFoxitReaderSDK1";

                    PDF2FM.Controls.Add(axPDFReader);

                    var licenseKey = LicenseKey;

                    var strInValidLicenseKey = "";
                    var strInValidUnlockKabCode = "";
                    // Both unlock arguments are empty strings. The caller's license key is added
                    // next, and both calls happen before the file is opened.
                    axPDFReader.UnLockActiveX(strInValidLicenseKey, strInValidUnlockKabCode);
                    short iRet = axPDFReader.FX_SignPDF_AddAboutLicense(licenseKey);

                    // Signing is attempted only when OpenFile returns true.
                    if (axPDFReader.OpenFile(pdfPath, "") == true)
                    {
                        // A false result from adding the signature returns at once. Otherwise
                        // success means the document now reports a signature count above zero.
                        var rt = axPDFReader.AddSignatureFromNormalType(0, 0f, 0f, 1, pin);
                        if (rt == false) return false;
                        var i = axPDFReader.GetCurrentSignatureCount();
                        if (i > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    // Every exception becomes false, matching the failure value of the checks
                    // above.
                    return false;
                }
                finally
                {
                    PDF2FM.Dispose();
                }
            }

            /// <summary>
            /// 获取PDF签章中的签章者信息和签章时间
            /// </summary>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public System.Collections.Generic.Dictionary<string, string> T_PDFSignInfo()
            {
                // Unlike PDF2, the signer value here is null, so callers reading SealInfo.SignedBy
                // must handle null.
                System.Collections.Generic.Dictionary<string, string> signInfo = new System.Collections.Generic.Dictionary<string, string>();
                signInfo.Add("SealInfo.SignedBy", null);
                signInfo.Add("SealInfo.SignDate", "");
                return signInfo;
            }

            /// <summary>
            /// Returns an empty string whatever strLic holds.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
            #endregion

        }

        /// <summary>
        /// PDF文档展示控件实例
        /// </summary>
        public partial class PDF4 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            #region AbstractDoc接口部分

            /// <summary>
            /// 创建JS对象定义脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override String CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // Same as PDF3's object script, except PDFTip is placed inside a script block
                // comment, so it does not run.
                return "var eddoc" + parent.ObjId + " = new ActiveXObject(\"PDFCAPTUREX.PDFCapturexCtrl.1\");eddoc.style.width = \"" + Width + "\";eddoc.style.height = \"" + Height + "\";/*" + parent.PDFTip + "*/\r\n";
            }

            /// <summary>
            /// Declares a native entry point with ANSI string marshaling. The StringBuilder
            /// parameter is marshaled as a writable character buffer, so a caller must set its
            /// capacity before the call.
            /// </summary>
            [DllImport("HWPostil.ocx", EntryPoint = "InternalCmd", CharSet = CharSet.Ansi)]
            public static extern int InternalCmd(int _ControlID, int _OpenID, string _Para1, string _Para2, System.Text.StringBuilder _Para3);


            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Unlike PDF3, lines are kept apart with AppendLine, and settings are emitted only
                // when a flag or parameter asks for them.
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
                if (parent.CanOpenCloseFile == false)
                {
                    // Runs only when open/close is not allowed: the body and menu elements inside
                    // the control's document are looked up and hidden.
                    strBuilder.AppendLine("var eddAppChild = eddoc.ActiveXEvtPort.document.getElementById(\"AppBodyChild\");"); //关闭控件空间
                    strBuilder.AppendLine("eddAppChild.Visible = false;");
                    strBuilder.AppendLine("var eddAppMenu = eddoc.ActiveXEvtPort.document.getElementById(\"BodyMenu\");"); //关闭控件空间上部菜单
                    strBuilder.AppendLine("eddAppMenu.Visible = false;");
                    strBuilder.AppendLine("var Normalbutton = eddoc.ActiveXEvtPort.document.getElementById(\"Normalbutton\");");
                }
                // Only an empty string skips this block. The JSON must be an object of string
                // values holding all five keys read below, or the dictionary indexer throws
                // KeyNotFoundException.
                if (parent.BZTCodeParam != "")
                {
                    var Dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);//BZTCodeParam在创建控件的时候传进来了一个参数
                    string appID = Dic["appID"];
                    string appSecret = Dic["appSecret"];
                    string signSvrUrl = Dic["signSvrUrl"];
                    string bztOrgID = Dic["bztOrgID"];
                    string htmlSrvUrl = EpDocShowCtl.FormatPrefix(Dic["htmlSrvUrl"], "");
                    strBuilder.AppendLine("eddoc.BztInfo.htmlSrvUrl=\"" + htmlSrvUrl + "\"" + ";");
                    strBuilder.AppendLine("eddoc.BztInfo.signSvrUrl=\"" + signSvrUrl + "\"" + ";");
                    // orgId is written only when bztOrgID is non-empty, while the other four
                    // values are written even when empty.
                    if (bztOrgID != "")
                    {
                        strBuilder.AppendLine("eddoc.BztInfo.orgId=\"" + bztOrgID + "\"" + ";");
                    }
                    strBuilder.AppendLine("eddoc.BztInfo.appId=\"" + appID + "\"" + ";");
                    strBuilder.AppendLine("eddoc.BztInfo.appSecret=\"" + appSecret + "\"" + ";");
                }
                if (parent.CanPrintFile == false)
                {
                    // Written only when printing is not allowed; when it is, nothing is emitted
                    // and the control keeps its own setting.
                    strBuilder.AppendLine("eddoc.AppConfig.ablePrint = false;" + ";");
                }
                if (parent.CanSignFile == false)
                {
                    // Written only when signing is not allowed.
                    strBuilder.AppendLine("eddoc.AppConfig.noCount = true;" + ";");
                }
                return strBuilder.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Opens by a fixed server-path argument that does not depend on the parent
                // control.
                return "eddoc.OpenFromServerPath(\"ewebeditor1\")" + ";";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Closes through the ActiveXControl member rather than through a SpecialAction
                // code as in PDF3.
                return "eddoc.ActiveXControl.Close();";
            }
            #endregion

        }
    }
}
