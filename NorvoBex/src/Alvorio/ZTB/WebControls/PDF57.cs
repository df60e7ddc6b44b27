/*
 * Implements the PDF57 document platform for EpDocShowCtl in two halves. The script methods build
 * HTML and JavaScript text from the parent control: CreateObjScript emits the OBJECT tag,
 * InitScript its param tags, FunctionScript page functions named after parent.ID that forward to
 * the embedded object, and SignEvent a handler that signs after a page check. The server-side
 * methods work on PDF files directly, either by reflection over PdfSign.dll, by scanning file
 * text, or by hosting ActiveX controls in an off-screen WinForms form that is disposed after each
 * call. The only instance state is the config value that InitScript stores.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary> PDF57 平台接口 </summary>
        public class PDF57 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// Holds the OKeyLib app setting read by the last InitScript call; it is overwritten on
            /// every call, so it does not carry values between calls.
            /// </summary>
            string appSettingValue = "";
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height are written unquoted through Unit's string form, and the
                // codebase attribute comes from parent.PDFTip; the element id is parent.ObjId,
                // which SignEvent also targets.
                return "<OBJECT ID='" + parent.ObjId + "' width=" + Width + " height=" + Height + " " + "CLASSID='CLSID:FF6B0767-E5A3-412C-8DBC-CF14128F2B6D' codebase='" + parent.PDFTip + "'></OBJECT>" ;
            }
            public override string InitScript(EpDocShowCtl parent)
            {

                // Param tags are plain string concatenation, so each parent value appears through
                // its ToString form and is not HTML-escaped.
                string JS = "";
                JS += "<param name='IsOneOpera' value='" + parent.CanOpenCloseFile + "'>";
                JS += "<param name='IsSign' value='" + parent.CanPrintFile + "'>";
                JS += "<param name='IsIllegalEvent' value='" + parent.CanSignFile + "'>";
                JS += "<param name='IsSecureToolbar' value='true'>";
                // Only the PenColor value depends on CanRemarkFile: the eight-digit value is used
                // when remarking is allowed and 5 otherwise.
                if (parent.CanRemarkFile)
                    JS += "<param name='PenColor' value='FFFFFF00'>";
                else
                    JS += "<param name='PenColor' value='5'>";

                // Reads the setting on each render; a missing key yields null, which the
                // IsNullOrEmpty check treats the same as an empty value.
                appSettingValue = System.Configuration.ConfigurationManager.AppSettings["OKeyLib"];

                // The three OKeyLib-related params are emitted together or not at all, so the
                // object sees CACheckFlag and OKeyType only when a library value is configured.
                if (!string.IsNullOrEmpty(appSettingValue))
                {
                    JS += "<param name='OKeyLib' value='" + appSettingValue + "'>";
                    JS += "<param name='CACheckFlag' value='8'>";
                    JS += "<param name='OKeyType'  value='0'>";
                }

                // The rewrite applies to the whole assembled string, including any text from the
                // OKeyLib setting: each backslash followed by &quot; becomes a plain double quote,
                // and signaturetype=HWPost becomes signaturetype=ET.
                return JS.Replace("\\&quot;", "\"").Replace("signaturetype=HWPost", "signaturetype=ET");
            }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each generated JavaScript function is named "<parent.ID>_<Action>" and calls the
                // element as document.<parent.ID>, while the OBJECT tag's id is parent.ObjId, so
                // the two names must resolve to the same element in the page.
                System.Text.StringBuilder strJS = new System.Text.StringBuilder();

                //页面打开方法
                strJS.AppendLine("function " + parent.ID + "_OpenServerFile(path){");
                // A leading slash is added to the path, so a caller passing "docs/a.pdf" opens
                // "/docs/a.pdf".
                strJS.AppendLine("document." + parent.ID + ".open('/'+path);");
                strJS.AppendLine("}");


                strJS.AppendLine("function " + parent.ID + "_AddWatermark(strText, strFontName, lFontSize, lColor, lLayout){");
                strJS.AppendLine("document." + parent.ID + ".AddWatermark(strText, strFontName, lFontSize, lColor, lLayout);");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_AddTraceMask(strText, strFontName, lFontSize, lColor, lLayout){");
                strJS.AppendLine("document." + parent.ID + ".AddTraceMask(strText, strFontName, lFontSize, lColor, lLayout);");
                strJS.AppendLine("}");


                //页面保存方法
                strJS.AppendLine("function " + parent.ID + "_SavePageAs(strHttpUrl,FldName,strFile,lHide){");
                // Unlike the open and watermark wrappers, this wrapper and most of those after it
                // return the object's result to the page.
                strJS.AppendLine("return document." + parent.ID + ".pageSaveAs(strHttpUrl,FldName,strFile,lHide);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_ScreenScale(nLeft,nRight)");
                strJS.AppendLine("{");
                strJS.AppendLine("return document." + parent.ID + ".ScreenScale(nLeft,nRight);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_NewScreen(){");
                strJS.AppendLine("return document." + parent.ID + ".NewScreen();");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_Close(){");
                strJS.AppendLine("document." + parent.ID + ".close();");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_PrintSetup(PageTag,fix){");
                strJS.AppendLine("return document." + parent.ID + ".PrintSetup(PageTag,fix);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_PrintClose(){");
                strJS.AppendLine("return document." + parent.ID + ".PrintClose();");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_PreView(PageTag,fix){");
                // PreView forwards to the object's lowercase printpreview method with the same
                // arguments as PrintSetup.
                strJS.AppendLine("return document." + parent.ID + ".printpreview(PageTag,fix);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_Print(PageTag){");
                strJS.AppendLine("return document." + parent.ID + ".PrintFile(PageTag);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_ZoomIn(){");
                strJS.AppendLine("return document." + parent.ID + ".ZoomIn();");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_ZoomOut(){");
                strJS.AppendLine("return document." + parent.ID + ".ZoomOut();");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_Zoom(ZoomSize){");
                strJS.AppendLine("return document." + parent.ID + ".Zoom(ZoomSize);");
                strJS.AppendLine("}");
                // ZoomFreeView forwards to the same Zoom call as _Zoom, so the two wrappers behave
                // the same.
                strJS.AppendLine("function " + parent.ID + "_ZoomFreeView(ZoomSize){");
                strJS.AppendLine("return document." + parent.ID + ".Zoom(ZoomSize);");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_GotoPrevPage(){");
                strJS.AppendLine("return document." + parent.ID + ".gotoPrevPage();");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_GotoNextPage(){");
                strJS.AppendLine("return document." + parent.ID + ".gotoNextPage();");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_GotoPage(pageNo){");
                strJS.AppendLine("return document." + parent.ID + ".gotoPage(pageNo);");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_HideToolBar(hide){");
                strJS.AppendLine("return document." + parent.ID + ".HideToolBar(hide);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_HideMenuBar(hide){");
                strJS.AppendLine("return document." + parent.ID + ".HideMenuBar(hide);");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_CounterSign(isCounterSign){");
                strJS.AppendLine("return document." + parent.ID + ".CounterSign(isCounterSign);");
                strJS.AppendLine("}");
                strJS.AppendLine("function " + parent.ID + "_IsCounterSign(){");
                strJS.AppendLine("return document." + parent.ID + ".IsCounterSign();");
                strJS.AppendLine("}");

                strJS.AppendLine("function " + parent.ID + "_GetSignCount(){");
                strJS.AppendLine("return document." + parent.ID + ".GetSignCount();");
                strJS.AppendLine("}");

                // Returns bare function text without script tags; the caller is expected to place
                // it inside a script block.
                return strJS.ToString();
            }
            public override string OpenScript()
            {

                // Emits an empty global open function that does nothing.
                return "function open(){}";
            }

            public override string CloseScript()
            {
                // Emits an empty global close function that does nothing.
                return "function close(){}";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Builds an event-bound script block for the object's OnSignEvent. DoSign runs
                // only when the page-defined beforeSignEvent() returns a truthy value, so every
                // page using this must define that function.
                return "<SCRIPT event=OnSignEvent() for=" + parent.ObjId + ">\n" +
                          "if(beforeSignEvent())" + parent.ObjId + ".DoSign();\n" +
                         "\n</SCRIPT>\n";
            }
            public System.Text.StringBuilder CreateJSObject()
            {
                // Returns a new empty builder on each call; this platform adds no JS object
                // definitions.
                return new System.Text.StringBuilder();
            }
            /// <summary>
            /// 获取PDF签章数据
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {

                // Kept outside the try block so the finally clause can dispose of the signature
                // object even when counting fails partway through.
                object signver = null;
                int _getSealCnt = 0;
                try
                {
                    string path = this.GetType().Assembly.Location;
                    // Keeps the folder part of the assembly path. The path must contain a
                    // backslash, because LastIndexOf returning -1 would make Substring throw, and
                    // that exception is then rethrown to the caller.
                    path = path.Substring(0, path.LastIndexOf("\\"));
                    if (string.IsNullOrEmpty(path))
                    {
                        // Falls back to the WinForms startup folder only when the backslash is the
                        // first character, which leaves an empty string.
                        path = Application.StartupPath;
                    }
                    // Loads PdfSign.dll from that folder by file path and looks up the signature
                    // type by its full name. If the type is missing, GetType returns null and the
                    // following call throws.
                    Type type = System.Reflection.Assembly.LoadFile(path + "\\PdfSign.dll").GetType("Com.Hebca.PDFSign.SIGNVER");
                    // Calls the static GetSignatureObject(string, byte[], bool) with the file
                    // path, a null byte array and true, so the PDF is read from disk.
                    signver = type.GetMethod("GetSignatureObject", new Type[] { typeof(string), typeof(byte[]), typeof(bool) }).Invoke(null, new object[] { pdfPath, null, true });
                    // The result of GetSignerCerts must be a List<X509Certificate>, otherwise the
                    // cast throws; the seal count is the number of signer certificates.
                    _getSealCnt = ((List<System.Security.Cryptography.X509Certificates.X509Certificate>)signver.GetType().InvokeMember("GetSignerCerts",
                               System.Reflection.BindingFlags.InvokeMethod,
                               null,
                               signver,
                               null)).Count;

                    return _getSealCnt;
                }
                catch (Exception ex)
                {
                    // Failures are not turned into a zero count; they reach the caller.
                    throw ex;
                }
                finally
                {
                    if (signver != null)
                    {
                        // Dispose is invoked by reflection because the type is only known at run
                        // time; it runs on both the success path and the failure path.
                        signver.GetType().InvokeMember("Dispose",
                               System.Reflection.BindingFlags.InvokeMethod,
                               null,
                               signver,
                               null);
                    }
                }

            }

            /// <summary>
            /// 是否含有印章
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                bool hasSeal = false;
                System.IO.StreamReader objReader = null;
                try
                {
                    // Reads the PDF as text lines with StreamReader's default encoding, which is
                    // enough to find an ASCII marker inside the binary content.
                    objReader = new System.IO.StreamReader(PDFPath);
                    string sLine = "";
                    while ((sLine = objReader.ReadLine()) != null)
                    {
                        // A seal counts as present when any line contains the substring "Hebca";
                        // scanning stops at the first match.
                        if (sLine.Contains("Hebca"))
                        {
                            hasSeal = true;
                            break;
                        }
                    }
                    return hasSeal;
                }
                catch
                {
                    // Any failure, such as a missing or locked file, is reported as having no seal
                    // rather than as an error.
                    return false;
                }
                finally
                {
                    if (objReader != null)
                        objReader.Close();
                    objReader = null;
                }
            }

            /// <summary>
            /// 获取签章图片串
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form _FormTemp = null;
                try
                {
                    // A borderless form placed far off-screen and hidden from the taskbar, but
                    // made visible, gives the ActiveX control a live window to be created in
                    // without being seen.
                    _FormTemp = new Form();
                    _FormTemp.FormBorderStyle = FormBorderStyle.None;
                    _FormTemp.Location = new System.Drawing.Point(-22000, -22000);
                    _FormTemp.StartPosition = FormStartPosition.Manual;
                    _FormTemp.ShowInTaskbar = false;
                    _FormTemp.Visible = true;
                    AxiSignatureManage.AxSignatureManageCtrl signManage = new AxiSignatureManage.AxSignatureManageCtrl();
                    _FormTemp.Controls.Add(signManage);
                    // The signature list is read only when LoadSignature returns 0 and at least
                    // one signature exists; otherwise control falls through to the second attempt
                    // below.
                    int loadResult = signManage.LoadSignature(true);
                    int signCount = signManage.SignCount;
                    if (loadResult == 0 && signCount > 0)
                    {
                        string signName = "";
                        string imgValue = "";
                        string imgStr = "";
                        for (int i = 0; i < signCount; i++)
                        {
                            iSignatureManage.IHeadInformations headInfo = (iSignatureManage.IHeadInformations)signManage.get_HeadInformations(i);
                            signName = headInfo.SignName;
                            // Each entry starts with its 1-based position followed by the
                            // signature name, so with two signatures the indexes are 1 and 2.
                            imgStr += (i + 1).ToString() + "" + signName + "";
                            imgValue = headInfo.ImgValue;
                            // Drops the first 65 characters of the image value. A value shorter
                            // than that makes Substring throw, and the empty catch then sends
                            // control to the second attempt.
                            imgValue = imgValue.Substring(65, imgValue.Length - 65);
                            // The image data is decoded with the signature's serial number as the
                            // key, then encoded again with an empty key before it is appended.
                            imgValue = signManage.WebBase64Decode(headInfo.SerialNumber, imgValue).ToString();
                            imgValue = signManage.WebBase64Encode("", imgValue).ToString();
                            imgStr += imgValue + "";
                        }
                        return imgStr;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (_FormTemp != null)
                    {
                        // Disposing of the form also disposes of the hosted signature control, and
                        // this runs whether the loop returned, fell through or threw.
                        _FormTemp.Dispose();
                    }
                }
                // The second attempt is reached only when the first attempt returned nothing; any
                // exception here yields an empty string.
                try
                {
                    object signObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("")));
                    if (signObj != null)
                    {
                        return signObj.GetType().InvokeMember("",
                               System.Reflection.BindingFlags.InvokeMethod,
                               null,
                               signObj,
                               null).ToString() + "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                return "";
            }

            /// <summary>
            /// 获取签章图片数量
            /// </summary>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // The idx argument passed here is 0; the license key is forwarded unchanged.
                string strImgStr = GetImgStr(0, strLicenseKey);
                // Strings of 10 characters or fewer count as no images and are not split.
                if (strImgStr.Length > 10)
                {

                    // The count is the number of pieces from Regex.Split minus one. The separator
                    // is treated as a regular expression, so its parentheses act as a group rather
                    // than as literal characters.
                    return System.Text.RegularExpressions.Regex.Split(strImgStr, ";chr(10)").Length - 1;
                }
                return 0;

            }

            /// <summary>
            /// 签名验证
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // The form is created before the try block so that the finally clause can always
                // dispose of it. It is hidden off-screen in the same way as in GetImgStr.
                Form _FormTemp = new Form();
                _FormTemp.FormBorderStyle = FormBorderStyle.None;
                _FormTemp.AutoSize = true;
                _FormTemp.Location = new System.Drawing.Point(-12000, -12000);
                _FormTemp.StartPosition = FormStartPosition.Manual;
                _FormTemp.ShowInTaskbar = false;
                _FormTemp.Visible = true;
                try
                {
                    AxiWebPDF.AxPDFReader pdfReader = new AxiWebPDF.AxPDFReader();
                    pdfReader.Dock = System.Windows.Forms.DockStyle.Fill;
                    pdfReader.Enabled = true;
                    pdfReader.Location = new System.Drawing.Point(0, 0);
                    pdfReader.Name = "PDFReader";
                    _FormTemp.Controls.Add(pdfReader);
                    // WebOpenLocalFile must return 1 for the file to count as opened; any other
                    // value gives false.
                    if (pdfReader.WebOpenLocalFile(pdfPath) == 1)
                    {
                        // Actually creates a signature on the opened document with the given PIN.
                        // Any nonzero return code means failure.
                        int v = pdfReader.CreateSignature(0, pin, 1, 0, "", "");
                        if (v != 0)
                            return false;
                        // Success needs both a zero return code and at least one signature in the
                        // document afterwards.
                        if (pdfReader.SignatureCount() > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                catch (Exception exc)
                {
                    exc.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Runs after every return inside the try block, so the form and the reader
                    // control it hosts are always released.
                    _FormTemp.Dispose();
                }
            }

            /// <summary>
            /// 获取签章的顺序字段及值
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A new dictionary is built on each call, mapping the two sign-order column keys
                // to the field names strSignOrder and strTime.
                Dictionary<string, string> ht = new Dictionary<string, string>();
                ht.Add("T_PDF_SignOrder_Col1", "strSignOrder");
                ht.Add("T_PDF_SignOrder_Col2", "strTime");
                return ht;
            }

            /// <summary>
            /// 获取安全器签章有效截止时间
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                // Always returns an empty string; strLic is not read.
                return "";
            }
        }
    }
}
