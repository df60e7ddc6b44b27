/*
 * Builds the HTML and JavaScript that the EpDocShowCtl web control writes into a page for three
 * PDF viewer variants, and for one variant also inspects PDF files on the server. The nested
 * classes PDF11, PDF13 and PDF14 override AbstractDoc's script hooks (object markup, init, open,
 * close and function scripts), and they read the parent control's ObjId, ID, permission flags and
 * PDFTip to fill in the emitted text. PDF11 and PDF14 drive a page-level Seal object, while PDF13
 * mostly sets properties on and calls methods of the embedded object element itself. PDF13 also
 * hosts the AxiWebPDFEditor control inside an in-memory Windows Forms form to read signature
 * images and to check PDFs for signatures and seals. The classes keep no fields; apart from the
 * parent control, their only inputs are the application settings AppServerIP and sealAgent.
 */
using System;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Data.SqlClient;
using System.Drawing;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.XPath;
using AxiWebPDFEditorLib;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region PDF

        public partial class PDF11 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Emits JavaScript statements with no line breaks between them; each one ends in a
            /// semicolon, so the run still parses when it is inserted into a larger script.
            /// bool.ToString().ToLower() turns the parent's permission flags into the JavaScript
            /// literals true or false.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder js = new StringBuilder();

                //操作方式
                js.Append("    Seal.IsCanOpenClose = " + parent.CanOpenCloseFile.ToString().ToLower() + ";");
                js.Append("    Seal.IsCanPrint = " + parent.CanPrintFile.ToString().ToLower() + ";");
                js.Append("    Seal.IsCanSign = " + parent.CanSignFile.ToString().ToLower() + ";");

                //初始化服务器
                js.Append("   var m_urlPreFix = AlvorioServiceSecurityUtil.GetUrlPreFix();");
                js.Append("   Seal.ServerConnection =  gbp_net_getDefaultServerUrl() + \"agent/AlvorioSeal.ashx\";");
                js.Append("   Seal.ServerConnectionGetSealData = gbp_net_getDefaultServerUrl() + \"agent/GetSealData.aspx\";");

                // The two Replace calls change an empty site ID or site token assignment, if the
                // text contains one, into a call to the matching gbp_site function.
                return js.ToString().Replace("Seal.SiteIDForAlvorioService = \"\";",
                    "Seal.SiteIDForAlvorioService = gbp_site_getAlvorioServiceSiteID();").Replace(
                    "Seal.SiteTokenForAlvorioService = \"\";",
                    "Seal.SiteTokenForAlvorioService = gbp_site_getAlvorioServiceSiteToken();");
            }

            public override string OpenScript()
            {
                // The returned text refers to filePath and unitId, so it only runs inside a script
                // that already defines both variables.
                return "Seal.Open(filePath, unitId);";
            }

            public override string CloseScript()
            {
                return @"    Seal.Close();";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Produces a per-control handler named OnDocSigningEvent followed by ObjId, which
                // forwards to the shared OnDocSigningEvent. ObjId is written without quotes, so
                // the shared handler gets whatever the page binds to that name, not a string.
                return @"
function OnDocSigningEvent" + parent.ObjId + @"() {
    OnDocSigningEvent(" + parent.ObjId + @");
}
";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each generated function name starts with parent.ID, so several controls on one
                // page get separate wrappers. Every wrapper forwards its arguments unchanged to
                // the global Seal object.
                StringBuilder js = new StringBuilder();

                js.AppendLine(@"function " + parent.ID + @"_SealDelete(unitId, pdfPath){
    Seal.Validate();
}");
                js.AppendLine(@"function " + parent.ID + @"_SetPdfKeysAndSn(isFourGenSeal, signingKeyGenMethod, secretKey, commServer) {
Seal.SetKeysAndSn(isFourGenSeal, signingKeyGenMethod, secretKey, commServer);
}");

                js.AppendLine(@"function " + parent.ID + @"_AlvorioCalcDigest(unitId, method, digestShowStyle, pdfPath) {
Seal.CalcContentDigest(method, parseInt(digestShowStyle));
}

function " + parent.ID + @"_AlvorioSignMsg(unitId, method, digestShowStyle, pdfPath, rand) {
Seal.SignMsg(method, rand, parseInt(digestShowStyle));
}");
                js.AppendLine(@"function " + parent.ID + @"_EpSetBatchId(batchId) {
    Seal.EPSetBatchId(batchId);
}

function " + parent.ID + @"_GetBatchHbToStr(HbStr) {
    return Seal.EPGetBatchHbToStr(HbStr);
}

function " + parent.ID + @"_IsLoaded() {
    return Seal.IsLoaded();
}
function " + parent.ID + @"_SetMayor(hbstr) {
    return Seal.SetMayor(hbstr);
}
function " + parent.ID + @"_SetApplicationInfo(UnitId,UserName,strAppInfo) {
    return Seal.SetApplicationInfo(UnitId,UserName,strAppInfo);
}
function " + parent.ID + @"_GetApplicationInfo(sHb,UnitId) {
    return Seal.GetApplicationInfo(sHb,UnitId);
}
function " + parent.ID + @"_EncryptString(plainText,sKey,enode) {
    return Seal.EncryptString(plainText,sKey,enode);
}
function " + parent.ID + @"_GetContentDigestInHB(sHb,bItemIds,retMode) {
    return Seal.GetContentDigestInHB(sHb,bItemIds,retMode);
}
function " + parent.ID + @"_EPInitSealState(sOrgId) {
    return Seal.EPInitSealState(sOrgId);
}
function " + parent.ID + @"_EncryptLocalString(sKey,enode) {
    return Seal.EncryptLocalString(sKey,enode);
}
function " + parent.ID + @"_EncryptString(plainText,sKey,enode) {
    return Seal.EncryptString(plainText,sKey,enode);
}
function " + parent.ID + @"_GetSSKKTime(strkey) {
    return Seal.GetSSKKTime(strkey);
}
function " + parent.ID + @"_EncryptStringByUrl(plainText,sKey,enode,url,pdfinfo,bForce) {
    return Seal.EncryptStringByUrl(plainText,sKey,enode,url,pdfinfo,bForce);
}
function " + parent.ID + @"_GetGaiZhangPersonInSHB(pdfPath,x,y,p) {
    return Seal.GetGaiZhangPersonInSHB(pdfPath, x, y, p);
}");

                js.AppendLine(@"function " + parent.ID + @"_RemovePageAppendinfo(pdfPath,startpage,endpage) {
    return Seal.RemovePageAppendinfo(pdfPath,startpage,endpage);
}");

                // The steps run in order. A wait notice keyed by laiyuan + "_" + ObjId is shown,
                // the download is prepared from src, the file is saved to dest, and then the
                // notice is cleared by setting it to an empty string. The notice is only removed
                // after Seal.SaveAs returns.
                js.AppendLine(@"function " + parent.ID + @"_SaveAs(laiyuan, src, dest) {
    Seal.EditShowInfo(laiyuan + '_" + parent.ObjId + @"', '文件正在生成，请不要进行操作。');
    Seal.InitBreakDownload(laiyuan + '_" + parent.ObjId + @"', src);
    Seal.SaveAs(src, dest, laiyuan + '_" + parent.ObjId + @"');
    Seal.EditShowInfo(laiyuan + '_" + parent.ObjId + @"', '');
}");

                return js.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder on every call, so this variant adds no JavaScript
                // object of its own.
                return new StringBuilder();
            }

            public bool HasSeal(string PDFPath)
            {
                // For this variant the check always reports no seal and does not read the file.
                return false;
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A new dictionary is built on each call, so a caller can change it without
                // affecting later calls. For this variant TemplateId is the empty string.
                return new Dictionary<string, string>() { { "Module", "001b7766-fb05-4a6d-b52d-21ad88fd9bec" }, { "TemplateId", "" } };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public class PDF13 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Writes the OBJECT tag whose id is ObjId, which the other scripts use to reach
                // the element through document.all. Width and Height are written with
                // Unit.ToString(), for example "600px" or "100%". Any property change calls the
                // page's DocContentChange().
                return "<OBJECT CLASSID=\"clsid:3D31A6E3-FB3E-40FD-A939-51F5CB0E70B5\" id=\"" + parent.ObjId + "\" onpropertychange=\"DocContentChange()\" Width=" + Width.ToString() + " Height=" + Height.ToString() + "  codebase=\"" + parent.PDFTip + "\"></OBJECT>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder js = new StringBuilder();

                // Every setting below is a property assignment on the embedded element. All the
                // signing menus follow CanSignFile, both remark menus follow CanRemarkFile, and
                // open and close both follow CanOpenCloseFile.
                js.Append("    document.all." + parent.ObjId + ".withxfa = 1;");
                js.Append("    document.all." + parent.ObjId + ".menuOpen = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuClose = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuPrint = " + (parent.CanPrintFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuSignSave = " + (parent.CanSignFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuSign = " + (parent.CanSignFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuSignCancel = " + (parent.CanSignFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuCancelAllSign = " + (parent.CanSignFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuShowAllSignInfo = " + (parent.CanSignFile ? "true" : "false") + @";");
                js.Append("    document.all." + parent.ObjId + ".menuShowSignInfo = " + (parent.CanSignFile ? "true" : "false") + @";");

                js.Append("    document.all." + parent.ObjId + ".menuRemark = " + (parent.CanRemarkFile ? "true" : "false") + ";");
                js.Append("    document.all." + parent.ObjId + ".menuShowAllRemarkInfo = " + (parent.CanRemarkFile ? "true" : "false") + ";");


                // AppServerIP is read as "host:port". For "server:8080" the emitted text is
                // if(currentIp == ""){currentIp = "server"; currentPort = "8080";}. A value with
                // no colon makes Split(':')[1] throw IndexOutOfRangeException, and a port that is
                // not a number makes Convert.ToInt32 throw FormatException. Anything after a
                // second colon is ignored.
                string serverIp = System.Configuration.ConfigurationManager.AppSettings["AppServerIP"];

                if (!string.IsNullOrEmpty(serverIp))
                {
                    string ip = serverIp.Split(':')[0];
                    int port = Convert.ToInt32(serverIp.Split(':')[1]);

                    // The values are filled in only while the page's currentIp is still empty, so
                    // an address the page has already set is kept.
                    js.Append("    if(currentIp == \"\")");
                    js.Append("{currentIp = \"" + ip + @""";
    currentPort = """ + port.ToString() + "\";}");
                }
                
                // The same Replace pair as in PDF11; it changes only the empty site ID or token
                // assignments if they appear in the text.
                return js.ToString().Replace("Seal.SiteIDForAlvorioService = \"\";",
                    "Seal.SiteIDForAlvorioService = gbp_site_getAlvorioServiceSiteID();").Replace(
                    "Seal.SiteTokenForAlvorioService = \"\";",
                    "Seal.SiteTokenForAlvorioService = gbp_site_getAlvorioServiceSiteToken();");
            }

            public override string OpenScript()
            {
                // Opening goes through the page's attachment_open function, and the text relies on
                // unitId and filePath being defined where it is inserted.
                return "    attachment_open(unitId, filePath);";
            }

            public override string CloseScript()
            {
                return @"
    Seal.Close();";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // The handler name is ObjId followed by _OnDocSigningEvent, and it takes a keyGen
                // argument that it passes first to the shared OnDocSigningEvent. ObjId is passed
                // unquoted.
                return @"
function " + parent.ObjId + @"_OnDocSigningEvent(keyGen) {
    OnDocSigningEvent(keyGen, " + parent.ObjId + @");
}
";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Function names use parent.ID, while calls go to the element whose id is ObjId,
                // so both ids must be set on the parent. SealDelete and SaveAs still use the
                // global Seal object, but the other wrappers call the element.
                StringBuilder js = new StringBuilder();

                js.AppendLine(@"function " + parent.ID + @"_SealDelete(unitId, pdfPath){
    Seal.Validate();
}");

                js.AppendLine(@"function " + parent.ID + @"_AlvorioCalcDigest(unitId, method, digestShowStyle, pdfPath) {
document.all." + parent.ObjId + @".CalcContentDigest(method, parseInt(digestShowStyle));
}

function " + parent.ID + @"_AlvorioSignMsg(unitId, method, digestShowStyle, pdfPath, rand) {
document.all." + parent.ObjId + @".SignMsg(method, rand, parseInt(digestShowStyle));
}");

                js.AppendLine(@"function " + parent.ID + @"_IsLoaded() {
    return document.all." + parent.ObjId + @".IsLoaded();
}

function " + parent.ID + @"_SetMayor(hbstr) {
    return document.all." + parent.ObjId + @".SetMayor(hbstr);
}
function " + parent.ID + @"_SetApplicationInfo(UnitId,UserName,strAppInfo) {
    return document.all." + parent.ObjId + @".SetApplicationInfo(UnitId,UserName,strAppInfo);
}
function " + parent.ID + @"_GetApplicationInfo(sHb,UnitId) {
    return document.all." + parent.ObjId + @".GetApplicationInfo(sHb,UnitId);
}
function " + parent.ID + @"_GetContentDigestInHB(sHb,bItemIds,retMode) {
    return document.all." + parent.ObjId + @".GetContentDigestInHB(sHb,bItemIds,retMode);
}
function " + parent.ID + @"_EPInitSealState(sOrgId) {
    return document.all." + parent.ObjId + @".EPInitSealState(sOrgId);
}
function " + parent.ID + @"_EncryptLocalString(sKey,enode) {
    return document.all." + parent.ObjId + @".EncryptLocalString(sKey,enode);
}
function " + parent.ID + @"_EncryptString(plainText,sKey,enode) {
    return document.all." + parent.ObjId + @".EncryptString(plainText,sKey,enode);
}
function " + parent.ID + @"_GetSSKKTime(strkey) {
    return document.all." + parent.ObjId + @".GetSSKKTime(strkey);
}
function " + parent.ID + @"_EncryptStringByUrl(plainText,sKey,enode,url,pdfinfo,bForce) {
    return document.all." + parent.ObjId + @".EncryptStringByUrl(plainText,sKey,enode,url,pdfinfo,bForce);
}
function " + parent.ID + @"_GetGaiZhangPersonInSHB(pdfPath,x,y,p) {
    return document.all." + parent.ObjId + @".GetGaiZhangPersonInSHB(pdfPath, x, y, p);
}");

                // The page-facing name RemovePageAppendinfo is mapped to the element's
                // RemovePdfScansInfo method.
                js.AppendLine(@"function " + parent.ID + @"_RemovePageAppendinfo(pdfPath,startpage,endpage) {
    return document.all." + parent.ObjId + @".RemovePdfScansInfo(pdfPath,startpage,endpage);
}");
                js.AppendLine(@"function " + parent.ID + @"_SaveAs(laiyuan, src, dest) {
    Seal.EditShowInfo(laiyuan + '_" + parent.ObjId + @"', '文件正在生成，请不要进行操作。');
    Seal.InitBreakDownload(laiyuan + '_" + parent.ObjId + @"', src);
    Seal.SaveAs(src, dest, laiyuan + '_" + parent.ObjId + @"');
    Seal.EditShowInfo(laiyuan + '_" + parent.ObjId + @"', '');
}");

                return js.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            public bool HasSeal(string PDFPath)
            {
                // Any exception, for example a missing or locked file, makes the method return
                // false. The finally block closes the reader whether the scan completes or fails.
                bool hasSeal = false; StreamReader sr = null;
                try
                {
                    // The PDF is read as text line by line. Only lines that start with
                    // "alvorio/1" and also contain "SealValidateObject" mark a seal, and the
                    // first match stops the scan.
                    sr = new StreamReader(PDFPath);
                    string inputStr;
                    while ((inputStr = sr.ReadLine()) != null)
                    {
                        if (inputStr.StartsWith("alvorio/1") && inputStr.Contains("SealValidateObject"))
                        {
                            hasSeal = true; break;
                        }
                    }
                    return hasSeal;
                }
                catch { return false; }
                finally { if (sr != null) sr.Close(); sr = null; }
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                //建立form用于动态创建控件ActiveX实体
                AxiWebPDFEditorLib.AxiWebPDFEditor ocxAxiWebPDFEditor = new AxiWebPDFEditorLib.AxiWebPDFEditor();
                try
                {
                    ((System.ComponentModel.ISupportInitialize)(ocxAxiWebPDFEditor)).BeginInit();
                    System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                    form.Controls.Add(ocxAxiWebPDFEditor);
                    ((System.ComponentModel.ISupportInitialize)(ocxAxiWebPDFEditor)).EndInit();

                    string signImage = ocxAxiWebPDFEditor.GetSignImage(3);
                    ocxAxiWebPDFEditor.Dispose();
                    return signImage;
                }
                catch (Exception err)
                {
                    throw err;
                }
                finally
                {
                    if (ocxAxiWebPDFEditor != null)
                    {
                        ocxAxiWebPDFEditor.Dispose();
                    }
                }
            }

            public int GetImgCnt(string strLicenseKey)
            {
                // Counts the parts of the image string. For example "a|~|b|~|c" splits into 3
                // parts, and a null or empty string returns 0 before any split. Regex.Escape makes
                // the pipes match as literal characters, not as alternation.
                string imgStr = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(imgStr)) return 0;
                return Regex.Split(imgStr, Regex.Escape("|~|")).Length;
            }

            /// <summary>
            /// Creates the editor control inside a form because it needs a host window to load a
            /// file. The form has no border and no taskbar entry and is placed at -12000, -12000,
            /// so it is visible to Windows but off the screen.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                //建立form用于动态创建控件ActiveX实体
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();

                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.AutoSize = true;
                form.Location = new System.Drawing.Point(-12000, -12000);
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.ShowInTaskbar = false;
                form.Visible = true;
                try
                {
                    AxiWebPDFEditorLib.AxiWebPDFEditor c = new AxiWebPDFEditorLib.AxiWebPDFEditor();
                    c.Location = new System.Drawing.Point(0, 0);
                    c.Name = "WebPDFEditor";

                    form.Controls.Add((System.Windows.Forms.Control)c);

                    // If the file cannot be loaded, the method returns false.
                    if (c.LoadFromFile(pdfPath))
                    {
                        uint count = c.PageCount;
                        //验证签名
                        if (c.AddSeal(1, 1, Convert.ToInt32(count), 1, "", "") != 0 && c.AddSeal(2, 1, Convert.ToInt32(count), 1, "", "") != 0) return false;

                        // Returns true when the signature count plus the seal count is at least 1.
                        // For example, 0 signatures and 2 seals gives true.
                        if (c.GetSignCount() + c.SealCount > 0) return true;
                        return false;
                    }
                    else return false;

                }
                catch (Exception err)
                {
                    err.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    if (form != null)
                    {
                        // Disposing the form also disposes the controls it contains, which
                        // includes the editor control c.
                        form.Dispose();
                    }
                    form = null;
                }
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // For this variant TemplateId is "ZC_YY_DOCUMENT_1.1". Module has the same value
                // as in PDF11.
                return new Dictionary<string, string>() { { "Module", "001b7766-fb05-4a6d-b52d-21ad88fd9bec" }, { "TemplateId", "ZC_YY_DOCUMENT_1.1" } };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF14 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // This markup is the same as PDF13's, so both variants embed the same object
                // element with id ObjId.
                return "<OBJECT CLASSID=\"clsid:3D31A6E3-FB3E-40FD-A939-51F5CB0E70B5\" id=\"" + parent.ObjId + "\" onpropertychange=\"DocContentChange()\" Width=" + Width.ToString() + " Height=" + Height.ToString() + "  codebase=\"" + parent.PDFTip + "\"></OBJECT>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder js = new StringBuilder();

                // sealAgent must be set. If it is missing or empty, an exception is thrown and no
                // script is built. Its value is used as a plain prefix: a value X gives X +
                // "/agent/AlvorioSeal.ashx", so a trailing slash in the setting produces a double
                // slash.
                string serverIp = System.Configuration.ConfigurationManager.AppSettings["sealAgent"];

                if (string.IsNullOrEmpty(serverIp))
                {
                    throw new Exception("sealAgent未配置");
                }

                js.Append("    Seal.ServerConnection = \"" + serverIp + "/agent/AlvorioSeal.ashx\";");
                js.Append("    Seal.ServerConnectionGetSealData = \"" + serverIp + "/agent/GetSealData.aspx\";");

                // The page's btnDocSeal button follows CanPrintFile, and btnGetSign follows
                // CanSignFile. In both branches the disabled attribute is set to the string "true"
                // or "false".
                if (!parent.CanPrintFile)
                {
                    js.Append("    document.all.btnDocSeal.attributes[\"disabled\"] = \"true\";");
                }
                else
                {
                    js.Append("    document.all.btnDocSeal.attributes[\"disabled\"] = \"false\";");
                }
                
                if (!parent.CanSignFile)
                {
                    js.Append("    document.all.btnGetSign.attributes[\"disabled\"] = \"true\";");
                }
                else
                {
                    js.Append("    document.all.btnGetSign.attributes[\"disabled\"] = \"false\";");
                }
                return js.ToString();
            }

            public override string OpenScript()
            {
                return "    Seal.Open(filePath, unitId);";
            }

            public override string CloseScript()
            {
                return @"    Seal.Close();";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Returns an empty string, so this variant writes no signing-event handler into
                // the page.
                return "";
            }
        }
        #endregion
    }
}
