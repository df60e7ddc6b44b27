/*
 * Builds the JavaScript that drives the browser-side PDF signing control DocObj, and runs
 * signing-related ActiveX controls on the server inside hidden Windows Forms. InitScript writes
 * the startup script. When BZTCodeParam is empty, it only sets a password and opens the file. When
 * BZTCodeParam holds JSON, it first posts a token-authenticated request and passes the returned
 * activecode to the control, then sets the toolbar and optional flags. FunctionScript and
 * SignEvent emit page functions, named from the parent's ID or ObjId, that forward to DocObj.
 * GetQZEndTime creates the comObject field before ValidateLicenseXml uses it, and both methods
 * read and write licenseCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AxXSPDFComSDKEpUDLib;
using System.Web.UI.WebControls;
using System.Web.UI;
using log4net;
using System.Web.Services;
using System.Configuration;
using NorvoBex;
using NorvoBex.TBFile;
using AlvorioServiceSecurity.Util;
using AlvorioServiceSecurity.Auth;
using System.IO;
using System.Data;
using SealServiceClientLib;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using XSSignatureframework;
using System.Security.Cryptography.X509Certificates;

using System.Runtime.CompilerServices;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF28 : AbstractDoc, IPdf
        {
            /// <summary>
            /// NoInlining stops the JIT from inlining this method, like every member here. The
            /// result is a single string of CRLF-separated DocObj calls. It is passed through
            /// IPdfProxy.ReplaceUnusedAPMethod, and that method's output is what the caller
            /// receives.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // A null or empty BZTCodeParam takes the short path: the control password is set
                // and the file is opened with RegisterKey, and no server request is made.
                if (string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    sb.Append("DocObj.XSSetPassWord('00000000')");
                    sb.Append(";\r\n");

                    // RegisterKey is placed inside single quotes with no escaping, so a quote
                    // character in it would break the generated script.
                    sb.Append("DocObj.XSOpenFile('','" + parent.RegisterKey + "');\r\n");
                }
                else
                {
                    // BZTCodeParam must be a JSON object of string values. The key, secret,
                    // ggzyapi and action entries are read with the indexer, so a missing one
                    // throws KeyNotFoundException. f_guid is optional and stays empty when absent.
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);

                    string key = dic["key"];
                    string secret = dic["secret"];
                    string ggzyapi = dic["ggzyapi"];
                    string action = dic["action"];
                    string f_guid = "";
                    if (dic.ContainsKey("f_guid"))
                    {
                        f_guid = dic["f_guid"];
                    }
                    long opents = ComFunction.GetUTCTime();
                    // The token is built from key and secret with 60 * 2, that is 120, as its
                    // lifetime argument. opents is the current UTC time from ComFunction.
                    string token = TokenAuth.CreateToken(new Mac(key, Encoding.UTF8.GetBytes(secret)), 60 * 2);

                    // Values are joined without URL encoding. For example, ggzyapi x, opents 123,
                    // token t and no f_guid give "ggzyapi=x&opents=123&token=t&f_guid=".
                    string reqContent = string.Format("ggzyapi={0}&opents={1}&token={2}&f_guid={3}", ggzyapi, opents, token, f_guid);
                    string strRet = ComFunction.PostMsg(action, Encoding.UTF8.GetBytes(reqContent)).RtnContent;
                    string activecode = "";
                    // A literal "null" reply leaves activecode empty, and the empty value is still
                    // passed to XS_API_SetRSAResponse below. Any other reply must deserialize to
                    // TBFileCAQRResponse with custom set, otherwise an exception leaves this
                    // method.
                    if (strRet != "null")
                    {
                        activecode = JsonConvert.DeserializeObject<TBFileCAQRResponse>(strRet).custom.activecode;
                    }

                    //时代签天威开启服务器独立密钥，目前仅方案2时开启
                    if (parent.isBZTBatchSign)
                    {
                        // Both branches pass the same numeric arguments; only the mobilesign path
                        // differs, isecsea for batch signing and securitysea otherwise.
                        sb.Append("DocObj.XS_API_SetHardSignConfigEx(0,32,3,0,0,'/api/isecsea/mobilesign',0);\r\n");
                    }
                    else
                    {
                        sb.Append("DocObj.XS_API_SetHardSignConfigEx(0,32,3,0,0,'/api/securitysea/mobilesign',0);\r\n");
                    }
                    sb.Append(";\r\n");
                    // The check is case-insensitive because action is lowercased first. Any action
                    // URL containing "/kckj" causes the mobile CA server to be set to two empty
                    // strings.
                    if (action.ToLower().Contains("/kckj"))
                    {
                        //没有红章的CA则不会和kckj进行交互，无意义
                        sb.Append("DocObj.XSSetMobileCAAPIServer('','');\r\n");
                    }
                    // The order is: disable the server, open the file with RegisterKey, then pass
                    // activecode and f_guid to the now-open document. Both values are quoted
                    // without escaping, like RegisterKey.
                    sb.Append("DocObj.XS_API_EnableServer(0);\r\n");
                    sb.Append("DocObj.XSOpenFile('','" + parent.RegisterKey + "');\r\n");
                    sb.Append("DocObj.XS_API_SetRSAResponse(6,1,'" + activecode + "');\r\n");

                    //设置二维码报文
                    sb.Append("DocObj.XS_API_SetOtherInfo_Ep(0,0,'" + f_guid + "');\r\n");
                }

                // XSSetToolBar receives sixteen booleans and then the zoom string. The positions
                // map as follows: 1–2 CanOpenCloseFile, 3 canFileSave, 4 CanPrintFile, 5–7
                // CanSignFile, 8 false, 9 CanHandSignFile, 10–14 CanRemarkFile, 15–16 false. For
                // example, with only CanPrintFile set, the fourth argument is the only true one,
                // followed by "100%".
                sb.Append("DocObj.XSSetToolBar(" + (parent.CanOpenCloseFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanOpenCloseFile ? "true" : "false") + ",");
                sb.Append("" + (parent.canFileSave ? "true" : "false") + ",");
                sb.Append("" + (parent.CanPrintFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanSignFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanSignFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanSignFile ? "true" : "false") + ",");
                sb.Append("false,");
                sb.Append("" + (parent.CanHandSignFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanRemarkFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanRemarkFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanRemarkFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanRemarkFile ? "true" : "false") + ",");
                sb.Append("" + (parent.CanRemarkFile ? "true" : "false") + ",");
                sb.Append("false,");
                sb.Append("false,");
                sb.Append("\"100%\");\r\n");

                // Design mode is enabled only when the appSetting pdfIniForEdit is exactly "1". A
                // missing key reads as null and skips the call.
                if (ConfigurationManager.AppSettings["pdfIniForEdit"] == "1")
                    sb.Append("DocObj.XS_API_SetLayeoutDesignMode(0);\r\n");

                // No verify call is emitted when CanVerifySign is true, so the control keeps its
                // own default.
                if (!parent.CanVerifySign)
                    sb.Append("DocObj.XSSetVerifyEnabled(false);\r\n");

                return IPdfProxy.ReplaceUnusedAPMethod(sb.ToString());
            }

            /// <summary>
            /// Returns a fixed call with the literal arguments 'p' and 'k'. It reads no parent
            /// state, unlike InitScript.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return "DocObj.XSOpenFile('p','k');";
            }

            /// <summary>
            /// Closes the document through both close calls, XSCloseFile first and
            /// XS_API_CloseFileEx second.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "DocObj.XSCloseFile();DocObj.XS_API_CloseFileEx();";
            }
            /// <summary>
            /// Defines global DocEvent_* handlers that forward to page functions named from
            /// parent.ObjId; for example, ObjId "doc1" makes the sign event call
            /// doc1_DocOnSignEvent(). For command 30003, KeyMgr.validatePassword runs with a
            /// callback. That callback alerts on failure, calls XSSaveFile on success, and sets
            /// pbContinue.value to false in both cases.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "function DocEvent_OnSignEvent() { " + parent.ObjId + "_DocOnSignEvent();}\r\n" +
                    "function DocEvent_OnSignCreate(){ " + parent.ObjId + "_DocOnSignCreate();}\r\n" +
                    "function DocEvent_OnCommand(dwCommandID, pbContinue) {" +
                "if (30003 == dwCommandID) {  KeyMgr.validatePassword(function (data) {" +
                "if (!data.rnResult) { alert('电子印章密码验证失败！'); }" +
                "else { DocObj.XSSaveFile(); } pbContinue.value = false; ; }); }\r\n}";
            }
            /// <summary>
            /// Each wrapper name is parent.ID plus a suffix, so ID "ctl1" yields ctl1_PrintDoc,
            /// ctl1_GetDocFile and so on. Here the prefix is parent.ID, while SignEvent uses
            /// parent.ObjId. Some wrappers return fixed values: PrintDoc returns 0,
            /// DocWebPrintPageSetup returns 1, and UnlockDedication returns true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sbstring = new StringBuilder();

                // The key is embedded inside double quotes in _CheckSignExt. A missing appSetting
                // concatenates as an empty string, producing XSShowSignVerifyDocEx("").
                string LicenseKey = ConfigurationManager.AppSettings["Js28YingDaToChenLiceseKey"];

                sbstring.AppendLine("function " + parent.ID + "_IPCheck(){");
                sbstring.AppendLine("return DocObj.IPCheck();");
                sbstring.AppendLine("}");

                sbstring.AppendLine("function " + parent.ID + "_ViewDocOpen(){");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_CheckSign(nType){");
                sbstring.AppendLine("return DocObj.XSShowSignVerifyDoc();");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_CheckSignExt(){");
                sbstring.AppendLine("DocObj.XSShowSignVerifyDocEx(\"" + LicenseKey + "\");");//控件调用
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_UnlockDedication(){");
                sbstring.AppendLine("return true;");
                sbstring.AppendLine("}");
                // The twelve arguments pass unchanged to XSSetSignDocEx, which must run before the
                // signing call. The signing call's result is then coerced to a strict true or
                // false.
                sbstring.AppendLine("function " + parent.ID + "_SetPDFTemplate(filekeyword, keywordtipflag, stringSignDoc, stringaddsigntip, signmode, filesignposition, signimageposition, signimageorsealname, flag, embedtip, ifseal, sealsn) {");
                sbstring.AppendLine("DocObj.XSSetSignDocEx(filekeyword, keywordtipflag, stringSignDoc, stringaddsigntip, signmode, filesignposition, signimageposition, signimageorsealname, flag, embedtip, ifseal, sealsn);");
                sbstring.AppendLine("return DocObj.XSFileSignViaConfigAppointSignerPass()?true:false;");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_SetDecry() {");
                sbstring.AppendLine("return;");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_ClearDocSignImg(){");
                // Handwritten marks are cleared first, with argument 1, and digital signatures
                // second.
                sbstring.AppendLine("DocObj.XSClearHandWrittenSign(1);");
                sbstring.AppendLine("DocObj.XSClearDigitalSign();");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_RepealDocTransact(){");
                sbstring.AppendLine("DocObj.XSClearLastMark();");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_PrintDoc(printType){");
                sbstring.AppendLine("DocObj.XSPrintDlg();");
                sbstring.AppendLine("return 0;");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_ClearDocMark(nType){");
                sbstring.AppendLine("DocObj.XSClearAllMark();");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_GetDocFile(){");
                sbstring.AppendLine("return DocObj.XSExportFile();");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_DocWebPrintPageSetup(bRelease){");
                sbstring.AppendLine("DocObj.XSPageSetup();");
                sbstring.AppendLine("return 1;");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_AddHandSignPic(mode) {");
                sbstring.AppendLine("return DocObj.XSAddHandWrittenSign(mode);");
                sbstring.AppendLine("}");
                sbstring.AppendLine("function " + parent.ID + "_AddHandSignPic2(mode) {");
                sbstring.AppendLine("return DocObj.XSAddHandWritingSign(mode);");
                sbstring.AppendLine("}");

                return sbstring.ToString();
            }

            /// <summary>
            /// Returns a new, empty StringBuilder on every call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();
                return sb;
            }

            /// <summary>
            /// Reads the file as text line by line and returns true at the first line that begins
            /// with XSSealInCloud, the same marker T_PDFSignInfo lists as fileKeyword. A missing
            /// file or any read error returns false. The reader is closed in finally on every path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool hasSeal = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string sLine;
                    while ((sLine = sr.ReadLine()) != null)
                    {
                        if (sLine.StartsWith("XSSealInCloud"))
                        {
                            hasSeal = true;
                            break;
                        }
                    }
                    return hasSeal;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }

            /// <summary>
            /// Hosts AxOcxToChen on a form placed at (-10000,-10000) and hidden from the taskbar,
            /// then reads the seal info string. An empty result or any exception returns "".
            /// Disposing the form in finally also disposes the child control it holds.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form f = new Form();
                f.Visible = true;
                f.Location = new Point(-10000, -10000);
                f.ShowInTaskbar = false;
                f.Size = new Size(500, 500);
                try
                {
                    AxOCXTOCHENLib.AxOcxToChen axOCXTOCHEN1 = new AxOCXTOCHENLib.AxOcxToChen();
                    axOCXTOCHEN1.Location = new System.Drawing.Point(-22000, -22000);
                    // Dock Fill sizes the control to the form's 500×500 client area, and the form
                    // then holds it at the origin.
                    axOCXTOCHEN1.Dock = System.Windows.Forms.DockStyle.Fill;
                    axOCXTOCHEN1.Location = new System.Drawing.Point(0, 0);
                    axOCXTOCHEN1.Name = "textBox2";
                    f.Controls.Add(axOCXTOCHEN1);
                    // The license is added only when one is given, so a null or empty key reads
                    // without it.
                    if (!string.IsNullOrEmpty(strLicenseKey))
                    {
                        axOCXTOCHEN1.XSAddAboutLicense(strLicenseKey);//增加识别资源
                    }
                    string strInfo = axOCXTOCHEN1.ReadSealInfo(); //获取印章图片和附加属性的结果字符 格式(印章图片base64编码+"|0|"+印章附加属性)
                    if (string.IsNullOrEmpty(strInfo))
                    {
                        //什么都没有
                        return "";
                    }
                    else
                    {
                        return strInfo;
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                finally
                {
                    if (f != null)
                    {
                        f.Dispose();
                    }
                    f = null;
                }
            }

            /// <summary>
            /// Counts seal entries by splitting GetImgStr's result on the literal "|0|"; the pipes
            /// are escaped because Regex.Split takes a pattern. For example, "A|0|B" gives 2, a
            /// string without the separator gives 1, and an empty result returns 0 before the
            /// split.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                string strImg = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(strImg))
                {
                    return 0;
                }
                return Regex.Split(strImg, "\\|0\\|").Length;
            }
            /// <summary>
            /// Returns true only when OpenFile succeeds, XSFindTxtAddSignature2 returns 0, and the
            /// document then reports at least one signature. Every other outcome, including an
            /// exception, returns false. The borderless off-screen form is disposed in finally.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                Form f = new Form();
                f.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-12000, -12000);
                f.Visible = false;
                f.StartPosition = FormStartPosition.Manual;
                // Manual StartPosition makes Windows Forms honor the preset Location of
                // (-12000,-12000), so the form is shown off screen.
                f.ShowInTaskbar = false; f.Visible = true;
                try
                {
                    AxXSPDFComSDKEpUDLib.AxActiveX docCtl = new AxActiveX();
                    docCtl.Location = new System.Drawing.Point(0, 0);
                    docCtl.Name = "docCtl";
                    f.Controls.Add(docCtl);


                    string lc = LicenseKey;
                    // Unlocking, design mode and the license are all applied before OpenFile, so
                    // the file opens in an already configured control.
                    docCtl.UnLockActiveX("YOUR_ACTIVEX_UNLOCK_KEY", "YOUR_ACTIVEX_UNLOCK_ID");
                    docCtl.XS_API_SetLayeoutDesignMode("1");
                    docCtl.FX_SignPDF_AddAboutLicense(lc);
                    if (docCtl.OpenFile(pdfPath, ""))
                    {
                        // Searches for the text "标识:" and signs there with pin. Any nonzero return
                        // counts as failure without checking the signature count.
                        if (docCtl.XSFindTxtAddSignature2("标识:", 0, pin, 3, 0) != 0)
                            return false;
                        if (docCtl.GetCurrentSignatureCount() > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    e.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    if (f != null)
                    {
                        f.Dispose();
                    }
                    f = null;
                }
            }
            /// <summary>
            /// Each call builds a new dictionary with the two keyword markers. fileKeyword is the
            /// same line prefix that HasSeal scans for.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("fileKeyword", "XSSealInCloud");
                d.Add("fileKeyword2", "XSADD_SIGN_PIC");
                return d;
            }
            /// <summary>
            /// Works in two phases. The first reads a time string from AxOcxToChen after adding
            /// strLic. If that string is non-empty, the second phase creates a COM object by a
            /// fixed CLSID into the comObject field, runs ValidateLicenseXml, and returns the
            /// DecryptString result for licenseCode with argument 4. An exception in either phase
            /// returns "".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                AxOCXTOCHENLib.AxOcxToChen axOCXTOCHEN1 = null;
                Form f = null;
                string result = "";
                try
                {
                    // The BeginInit/EndInit pair brackets parenting the control to the form, the
                    // same sequence Windows Forms designer code uses when hosting ActiveX
                    // controls.
                    axOCXTOCHEN1 = new AxOCXTOCHENLib.AxOcxToChen();
                    ((System.ComponentModel.ISupportInitialize)(axOCXTOCHEN1)).BeginInit();
                    f = new Form();
                    f.Controls.Add(axOCXTOCHEN1);
                    ((System.ComponentModel.ISupportInitialize)(axOCXTOCHEN1)).EndInit();
                    axOCXTOCHEN1.XSAddAboutLicense(strLic);//增加识别资源
                    result = axOCXTOCHEN1.XSReadLineTime(1);//电子印章的有效时间
                    axOCXTOCHEN1.Dispose();
                }
                catch (System.Exception)
                {
                    return "";
                }
                finally
                {
                    if (axOCXTOCHEN1 != null)
                    {
                        axOCXTOCHEN1.Dispose();
                    }
                    if (f != null)
                    {
                        f.Dispose();
                    }
                }
                try
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        return "";
                    }
                    // Type.GetTypeFromCLSID returns a type even for an unregistered class, so a
                    // missing registration only surfaces at CreateInstance and is caught below as
                    // "".
                    Type c = Type.GetTypeFromCLSID(new Guid("3DE215F2-3073-48E1-A779-233DDB19A23F"));
                    comObject = Activator.CreateInstance(c);
                    // ValidateLicenseXml uses comObject, so it can run only after the instance
                    // above exists. It also resets licenseCode to empty before EncryptString fills
                    // it here.
                    if (ValidateLicenseXml())
                    {
                        licenseCode = comObject.GetType().InvokeMember("EncryptString", BindingFlags.InvokeMethod, null, comObject, null).ToString();
                    }
                    else
                    {
                        return "";
                    }
                    return comObject.GetType().InvokeMember("DecryptString", BindingFlags.InvokeMethod, null, comObject, new object[] { licenseCode, 4 }).ToString();
                }
                catch (System.Exception)
                {
                    return "";
                }
            }


            /// <summary>
            /// Depends on comObject, so GetQZEndTime must have created it first. Builds an
            /// XSDogInfoList XML with one XSDogInfo element per semicolon-separated hard key, each
            /// paired with a fixed FileName. It passes the XML to SetHardKeyInfo and then reads
            /// GetError. It returns true when GetError yields a non-empty string or when any call
            /// throws, and false when GetError yields an empty string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            bool ValidateLicenseXml()
            {
                try
                {
                    comObject.GetType().InvokeMember("GetHardKey", BindingFlags.InvokeMethod, null, comObject, new object[] { "" }).ToString();
                    // Two keys separated by one semicolon split into two entries, giving two
                    // XSDogInfo children under the root.
                    string[] arrString = "YOUR_HARD_KEY_1;YOUR_HARD_KEY_2".Split(';');
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    System.Xml.XmlElement root = doc.CreateElement("XSDogInfoList");
                    doc.AppendChild(root);
                    for (int i = 0; i < arrString.Length; i++)
                    {
                        System.Xml.XmlElement subDogInfo = doc.CreateElement("XSDogInfo");
                        root.AppendChild(subDogInfo);
                        System.Xml.XmlElement ele1 = doc.CreateElement("HardKey");
                        ele1.InnerText = arrString[i];
                        subDogInfo.AppendChild(ele1);

                        System.Xml.XmlElement ele2 = doc.CreateElement("FileName");
                        ele2.InnerText = "34816.dat";
                        subDogInfo.AppendChild(ele2);
                    }

                    // SetHardKeyInfo takes the XML as the base64 of its UTF-8 bytes rather than as
                    // raw text.
                    Byte[] pbyteXmlToBase64 = Encoding.GetEncoding("utf-8").GetBytes(doc.InnerXml.ToString());
                    string strXmlToBase64 = Convert.ToBase64String(pbyteXmlToBase64, 0, pbyteXmlToBase64.Length);
                    comObject.GetType().InvokeMember("SetHardKeyInfo", BindingFlags.InvokeMethod, null, comObject, new object[] { strXmlToBase64, 0 }).ToString();
                    string error = comObject.GetType().InvokeMember("GetError", BindingFlags.InvokeMethod, null, comObject, new object[] { "YOUR_LICENSE_SECRET" }).ToString();
                    licenseCode = "";
                    if (!string.IsNullOrEmpty(error))
                    {
                        return true;
                    }
                    return false;
                }
                catch (System.Exception)
                {
                    return true;
                }
            }
            /// <summary>
            /// Starts text as a new 1000-byte array and licenseCode as empty, before any method
            /// that reads them runs.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF28()
            {
                text = new byte[1000];
                licenseCode = "";
            }
        }
    }
}
