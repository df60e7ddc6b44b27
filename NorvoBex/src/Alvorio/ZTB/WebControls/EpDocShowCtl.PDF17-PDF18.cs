/*
 * Supplies two PDF viewer variants for the EpDocShowCtl web control, each turning the control's
 * settings into HTML and JavaScript that embed an ActiveX PDF reader in the page. In each variant,
 * CreateObjScript emits the OBJECT tag whose id is parent.ObjId, InitScript sets reader properties
 * on that element, and FunctionScript defines page-level functions prefixed with parent.ID that
 * forward calls to it, so all three depend on the same ObjId. OpenScript and CloseScript return
 * call text for the page. PDF17 also carries server-side helpers that count seals in a local PDF,
 * list signature images from locally installed components, and run a test signature through a
 * hidden Windows Forms host.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Data.SqlClient;

using log4net;
using System.Web.UI.WebControls;
using com.kinggrid.pdf;
using com.kinggrid.pdf.executes;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF17 : AbstractDoc, IPdf
        {
            /// <summary>
            /// The reader's CLSID and the CODEBASE cab are fixed here, and the element id comes
            /// from parent.ObjId, which every script in InitScript and FunctionScript uses to find
            /// this object, so they must stay in step. Width and Height go through Unit.ToString,
            /// so a width of 100% is written as WIDTH=100%.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<OBJECT id=" + parent.ObjId + " CODEBASE=\"PDFReader.cab\" CLASSID=\"CLSID:3DB5F733-098E-4D2C-96B4-15784657D4A1\" WIDTH=" + Width.ToString() + " HEIGHT=" + Height.ToString() + ">" +
                     "<PARAM NAME=\"ToolTip\" VALUE=\"" + parent.PDFTip + "\">" +
                     "<PARAM NAME=\"_Version\" VALUE=\"65536\"><PARAM NAME=\"_ExtentX\" VALUE=\"22225\"><PARAM NAME=\"_ExtentY\" VALUE=\"12674\">" +
                     "<PARAM NAME=\"_StockProps\" VALUE=\"0\">" +
                     "<PARAM NAME=\"BackColor\" VALUE=\"16777215\">" +
                     "</OBJECT>";
            }

            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Builds one long run of semicolon-separated assignments on the reader element;
                // nothing here appends a line break, so the caller receives a single line of
                // statements.
                StringBuilder retBuilder = new StringBuilder();

                // A false permission is emitted as 0 and a true one as the literal true; the same
                // pattern is used for printing, signing and hand signing below.
                if (!parent.CanOpenCloseFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bOpenCloseFile = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bOpenCloseFile = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                }

                if (!parent.CanPrintFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bPrintFile = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bPrintFile = " + (parent.CanPrintFile ? "true" : "false") + ";");
                }

                // Signing drives two reader properties together: m_bSignFile follows CanSignFile
                // and m_bGoSign is set to 0 or 1 with it, so both flip at once.
                if (!parent.CanSignFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bSignFile = 0;");
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bGoSign = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bSignFile = " + (parent.CanSignFile ? "true" : "false") + ";");
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bGoSign = 1;");
                }

                if (!parent.CanHandSignFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bHandSignFile = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bHandSignFile = " + (parent.CanHandSignFile ? "true" : "false") + ";");
                }

                // These three reader properties are set to 1 whatever permissions the parent
                // control carries.
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bLoadScript = 1;");
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_iDefRevision = 1;");
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bShowRemarkLine = 1;");

                // Remark-line editing is written as 0 or 1 from CanRemarkFile, independent of the
                // remark lines being shown by the assignment above.
                if (!parent.CanRemarkFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bEditRemarkLine = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bEditRemarkLine = 1;");
                }

                // The setting is read on every call and kept in the instance field
                // sealServerAddress; when it is missing or empty, none of the three path
                // assignments is emitted.
                sealServerAddress = ConfigurationManager.AppSettings["应用程序目录"];
                if (!string.IsNullOrEmpty(sealServerAddress))
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strUserPath = \"" + sealServerAddress + "\";");
                    // The C# literal ends with two escaped backslashes and a quote, so once the
                    // browser parses the JavaScript string it carries one trailing backslash;
                    // m_strUserPath gets the value without it.
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strUserData = \"" + sealServerAddress + "\\\\\";");
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_sOcxPath = \"" + sealServerAddress + "\\\\\";");
                }
                // Another app setting, kept in the field noteText, becomes m_strFileURL only when
                // it is non-empty.
                noteText = ConfigurationManager.AppSettings["获取文件上的密盾Key"];
                if (!string.IsNullOrEmpty(noteText))
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strFileURL = \"" + noteText + "\";");
                }

                // The licence setting is read fresh on each call into a local and, when present,
                // assigned to m_strLicense as given.
                string LicenseKey = ConfigurationManager.AppSettings["常佳公司PDF许可"];

                if (!string.IsNullOrEmpty(LicenseKey))
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strLicense = \"" + LicenseKey + "\";");
                }

                // Carriage returns become spaces and line feeds become the two-character escape
                // \r\n, so a line break inside a configured value cannot split the emitted line; a
                // value a CR LF b comes out as a space followed by the text \r\n before b.
                return retBuilder.ToString().Replace("\r", " ").Replace("\n", "\\r\\n");

            }

            /// <summary>
            /// 事件脚本
            /// </summary>
            /// <param name="parent"></param> 
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each line defines a global JavaScript function named parent.ID plus a suffix;
                // with an ID of ctl1 the first one is ctl1_loadurl. Every function looks the
                // reader up by ObjId when called instead of holding the element, and only those
                // written with return pass the reader's result back to the page.
                StringBuilder scriptStrBuilder = new StringBuilder();
                scriptStrBuilder.AppendLine(parent.ID + "_loadurl=function(v){document.getElementById('" + parent.ObjId + "').LoadFile(v);};");
                scriptStrBuilder.AppendLine(parent.ID + "_saveurl=function(v){document.getElementById('" + parent.ObjId + "').SaveFile();};");
                scriptStrBuilder.AppendLine(parent.ID + "_SignManage=function(){document.getElementById('" + parent.ObjId + "').SignManage();};");
                scriptStrBuilder.AppendLine(parent.ID + "_startsignature=function(pin) {document.getElementById('" + parent.ObjId + "').StartSignature(pin);};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetRevision=function(pin) {document.getElementById('" + parent.ObjId + "').GetRevision();};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetSignTianweima=function(pin) {document.getElementById('" + parent.ObjId + "').GetSignTianweima();};");
                // The Set helpers assign reader properties directly rather than calling a reader
                // method.
                scriptStrBuilder.AppendLine(parent.ID + "_Setjzwjid=function(jzwjid) {document.getElementById('" + parent.ObjId + "').m_jzwjid = jzwjid;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetReader=function(Reader) {document.getElementById('" + parent.ObjId + "').m_Reader = Reader;};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetSignature=function(pin) {document.getElementById('" + parent.ObjId + "').GetSignature();};");
                scriptStrBuilder.AppendLine(parent.ID + "_Setcorpid=function(corpid) {document.getElementById('" + parent.ObjId + "').m_corpid = corpid;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetSignCheck=function(Check) {document.getElementById('" + parent.ObjId + "').m_SignCheck = Check;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SignTest=function() {document.getElementById('" + parent.ObjId + "').SignTest();};");
                scriptStrBuilder.AppendLine(parent.ID + "_IsPDFEditChanged=function() {return document.getElementById('" + parent.ObjId + "').IsPDFEditChanged();};");
                // ShowSignatureByGUID always passes 0 as its second argument to the reader.
                scriptStrBuilder.AppendLine(parent.ID + "_ShowSignatureByGUID=function(guid) {document.getElementById('" + parent.ObjId + "').ShowSignatureByGUID(guid,0);};");
                scriptStrBuilder.AppendLine(parent.ID + "_CloseFile=function() {document.getElementById('" + parent.ObjId + "').CloseFile();};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetLocalFileData=function() {return document.getElementById('" + parent.ObjId + "').GetLocalFileData();};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetLocalFileSignature=function(bytes) {document.getElementById('" + parent.ObjId + "').SetLocalFileSignature(bytes);};");
                scriptStrBuilder.AppendLine(parent.ID + "_setJzwjid=function(i) {document.getElementById('" + parent.ObjId + "').m_jzwjid = i;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetObligateField1=function(str) {document.getElementById('" + parent.ObjId + "').m_ObligateField1 = str;};");
                // The page name _openfile maps to the reader method OpenFromWeb2, distinct from
                // the OpenFromWeb call text that OpenScript returns.
                scriptStrBuilder.AppendLine(parent.ID + "_openfile=function(v){document.getElementById('" + parent.ObjId + "').OpenFromWeb2(v);};");                
                scriptStrBuilder.AppendLine(parent.ID + "_setFileID=function(ID) {document.getElementById('" + parent.ObjId + "').m_FileID = ID;};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetSignProperty=function(index) {return document.getElementById('" + parent.ObjId + "').GetSignProperty(index);};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetImageAndPropertyFromLocalFile=function(index) {document.getElementById('" + parent.ObjId + "').GetImageAndPropertyFromLocalFile(index);};");
                // The page-side name and the reader method differ here: _SetPropertyAndAddSeal
                // forwards to SetPropertyAndAddSeal2.
                scriptStrBuilder.AppendLine(parent.ID + "_SetPropertyAndAddSeal=function(jsondb) {document.getElementById('" + parent.ObjId + "').SetPropertyAndAddSeal2(jsondb);};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetPDFInfo=function() {return document.getElementById('" + parent.ObjId + "').GetPDFInfo();};");
                scriptStrBuilder.AppendLine(parent.ID + "_ServerSeal=function(information){document.getElementById('" + parent.ObjId + "').ServerSeal(information);};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetSealCorpid=function(corpid) {document.getElementById('" + parent.ObjId + "').SetSealCorpid(corpid);};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetSealFilterRules=function(rule) {document.getElementById('" + parent.ObjId + "').SetSealFilterRules(rule);};");
                scriptStrBuilder.AppendLine(parent.ID + "_SealRotationAngle=function(angle) {document.getElementById('" + parent.ObjId + "').SealRotationAngle(angle);};");//签章旋转
                // The two position lookups receive JSON text from the reader and JSON.parse turns
                // it into an object for the page; a reply that is not valid JSON makes the call
                // throw in the browser.
                scriptStrBuilder.AppendLine(parent.ID + "_GetSealInfoByPosition=function(pageNumber,px,py,sealLength,sealWidth){return JSON.parse(document.getElementById('" + parent.ObjId + "').GetSealInfoByPosition(pageNumber,px,py,sealLength,sealWidth));};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetThreeElementsByPosition=function(pageNumber,px,py){return JSON.parse(document.getElementById('" + parent.ObjId + "').GetThreeElementsByPosition(pageNumber,px,py));};");
                return scriptStrBuilder.ToString();

            }

            /// <summary>
            /// 打开文档
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Returns a template holding a {0} placeholder rather than a finished call;
                // string.Format with the argument 'x' would turn it into OpenFromWeb('x');, and
                // any literal brace added here would then need doubling.
                return "OpenFromWeb({0});";
            }

            /// <summary>
            /// 关闭文档的函数体
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Returns the call text for a page-level function taking no arguments;
                // FunctionScript does not define that function.
                return "CloseForNoHandSignWithWrite();";
            }

            /// <summary>
            /// 获取文档签名案件函数名
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // Each SCRIPT FOR/EVENT block binds an event raised by the element with id ObjId
                // to a page function of the same name, passing the event's parameters through
                // unchanged, so those page functions must exist with matching parameter lists.
                return "<SCRIPT LANGUAGE=\"javascript\" FOR=\"" + parent.ObjId + "\" EVENT=\"SignatureButtonClick(nValue)\">SignatureButtonClick(nValue);</SCRIPT>" +
                       "<SCRIPT LANGUAGE=\"javascript\" FOR=\"" + parent.ObjId + "\" EVENT=\"AddSealClick(sUserID, nSealType, sExtraValue, sByUserManage, nXPos, nYPos, ptKeyID, sRunPath, nPage, sTrustSSOIP)\">AddSealClick(sUserID, nSealType, sExtraValue, sByUserManage, nXPos, nYPos, ptKeyID, sRunPath, nPage, sTrustSSOIP);</SCRIPT>";
            }

            /// <summary>
            /// Returns a new, empty builder on every call.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            #region ZTBUtil

            /// <summary>
            /// 获取签章数
            /// </summary>
            /// <param name="pdfPath">本地pdf文件路径</param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                KGPdfHummer pdf = null;
                PdfElectronicSealDetails pes = null;
                int ct = 0;
                try
                {
                    // KGPdfHummer opens the file at pdfPath; the PdfElectronicSealDetails execute
                    // is registered first and only does its work during DoExecute, which is why
                    // GetSeals is read after that call. Exceptions are not absorbed here: the
                    // catch throws them on to the caller.
                    pdf = KGPdfHummer.CreateInstance(pdfPath, null, true);

                    pes = new PdfElectronicSealDetails();
                    pdf.AddExecute(pes);
                    pdf.DoExecute();
                    ct = pes.GetSeals().Count;
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return ct;
            }

            public bool HasSeal(string PDFPath)
            {
                bool has = false;
                StreamReader sr = null;
                try
                {
                    // Reads the file as text line by line and stops at the first line containing
                    // /GoSeal, so the marker is found only when it lies within a single decoded
                    // line. A missing or unreadable file yields false, the same answer as a file
                    // without the marker.
                    sr = new StreamReader(PDFPath);

                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Contains("/GoSeal"))
                        {
                            has = true;
                            break;
                        }
                    }
                    return has;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The reader is closed both after a normal return and after a caught
                    // exception.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }

            /// <summary>
            /// 获取签名图信息
            /// </summary>
            /// <param name="idx">序号</param>
            /// <param name="strLicenseKey">密盾Key路径</param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Two sources are tried in turn: a signature-management ActiveX control hosted on
                // a hidden form, then a COM object created by CLSID. Every exception in the first
                // stage is swallowed, so a failure there, or a load that finds no signatures,
                // falls through to the second.
                Form f1 = null;
                try
                {
                    // The control is hosted on this form; showing it borderless, far off-screen
                    // and out of the taskbar gives the control a live window without anything
                    // appearing on the visible desktop.
                    f1 = new Form();
                    f1.FormBorderStyle = FormBorderStyle.None;
                    f1.Location = new Point(-22000, -22000);
                    f1.StartPosition = FormStartPosition.Manual;
                    f1.ShowInTaskbar = false;
                    f1.Visible = true;

                    AxiSignatureManage.AxSignatureManageCtrl iSMCtl = new AxiSignatureManage.AxSignatureManageCtrl();
                    f1.Controls.Add(iSMCtl);
                    int retLoad = iSMCtl.LoadSignature(true);
                    int K = iSMCtl.SignCount;

                    // The load counts as successful only when LoadSignature returns 0, and K is
                    // the number of entries to walk; with K of 0 the loop is skipped and control
                    // moves to the COM fallback.
                    if (retLoad == 0 && K > 0)
                    {
                        var sName = "";
                        var imgValue = "";
                        var imgStr = "";

                        // Each signature adds 'n: name[vSplit]', then its image text and
                        // '[sSplit]', with n counting from 1; signatures A and B produce 1:
                        // A[vSplit]imgA[sSplit]2: B[vSplit]imgB[sSplit].
                        for (var i = 0; i < K; i++)
                        {
                            var headInfomation = iSMCtl.get_HeadInformations(i);
                            sName = headInfomation.SignName;
                            imgStr += (i + 1) + ": " + sName + "[vSplit]";

                            imgValue = headInfomation.ImgValue;
                            // The first 65 characters of ImgValue are dropped; for a 100-character
                            // value len is 35 and the substring runs from index 65 to the end. A
                            // value shorter than 65 gives a negative length, Substring throws, and
                            // the catch sends control to the COM fallback, discarding the partly
                            // built imgStr.
                            var len = imgValue.Length - 65;
                            imgValue = imgValue.Substring(65, len);
                            // The remainder is decoded using the signature's SerialNumber, then
                            // re-encoded with the BMP argument, and that text is what the caller
                            // receives.
                            imgValue = iSMCtl.WebBase64Decode(headInfomation.SerialNumber, imgValue).ToString();
                            imgValue = iSMCtl.WebBase64Encode("BMP", imgValue).ToString();

                            imgStr += imgValue + "[sSplit]";
                        }

                        return imgStr;
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // The form is disposed on every path, including the early return of imgStr
                    // from inside the try.
                    if (f1 != null)
                    {
                        f1.Dispose();
                    }
                }

                //接口方式
                try
                {
                    // Late binding by CLSID needs no compile-time reference; the object's getSeal
                    // result is turned into text and given one trailing [sSplit], so GetImgCnt
                    // counts it as a single entry. Failure to create the object or invoke the
                    // method returns an empty string.
                    object sealObject = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("{3D11E6DA-55F7-4B83-8AA8-084388F7D787}")));
                    if (sealObject != null)
                    {
                        Type type = sealObject.GetType();
                        return type.InvokeMember("getSeal", System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString() + "[sSplit]";
                    }
                }
                catch (System.Exception)
                {
                    return "";
                }
                return "";
            }

            /// <summary>
            /// 获取印章个数
            /// </summary>
            /// <param name="strLicenseKey">密盾Key路径</param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // Entries are counted by splitting on [sSplit]: the trailing separator leaves an
                // empty last piece, hence the minus one, so the two-signature example above splits
                // into three pieces and gives 2. A result of ten characters or fewer, including
                // the empty string, counts as 0.
                string imgStr = GetImgStr(0, strLicenseKey);
                if (imgStr.Length > 10)
                {
                    return Regex.Split(imgStr, "\\[sSplit\\]").Length - 1;
                }
                return 0;
            }



            /// <summary>
            ///  签名验证
            /// </summary>
            /// <param name="pdfPath">本地pdf文件</param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey">密盾Key文件路径</param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Unlike GetImgStr, the form is created outside the try, so only failures after
                // this point become false; the finally disposes it either way.
                Form f1 = new Form();
                f1.FormBorderStyle = FormBorderStyle.None;
                f1.AutoSize = true;
                f1.Location = new Point(-12000, -12000);
                f1.StartPosition = FormStartPosition.Manual;
                f1.ShowInTaskbar = false;
                f1.Visible = true;

                try
                {
                    AxiWebPDF.AxPDFReader axPdfReader = new AxiWebPDF.AxPDFReader();
                    axPdfReader.Dock = System.Windows.Forms.DockStyle.Fill;
                    axPdfReader.Enabled = true;
                    axPdfReader.Location = new System.Drawing.Point(0, 0);
                    axPdfReader.Name = "axPdfReader";
                    f1.Controls.Add(axPdfReader);
                    // WebOpenLocalFile must return 1 for the check to go on; a CreateSignature
                    // result other than 0 fails it, and success also needs SignatureCount above 0
                    // afterwards. The fixed arguments 0, 1, 0 and GovSeal are passed to the reader
                    // as they stand.
                    if (axPdfReader.WebOpenLocalFile(pdfPath) == 1)
                    {
                        if (axPdfReader.CreateSignature(0, pin, 1, 0, "GovSeal", "") != 0) return false;
                        if (axPdfReader.SignatureCount() > 0)
                            return true;
                        return false;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // Any exception from hosting, opening or signing ends in false.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    f1.Dispose();
                }
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds a fresh dictionary on each call with two fixed entries, one naming the
                // SM2WITHSM3 signature algorithm.
                return new Dictionary<string, string> { { "PDF:OUTYPE", "0" }, { "PDF:SigAlg", "SM2WITHSM3" } };
            }

            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string whatever strLic holds.
                return "";
            }
            #endregion
        }

        public partial class PDF18 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Same markup as PDF17 but with a different CLSID and _Version, so this variant loads
            /// a different COM class while keeping the same ObjId link to its scripts.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<OBJECT id=" + parent.ObjId + " CODEBASE=\"PDFReader.cab\" CLASSID=\"CLSID:3DB5F731-099E-4D2C-96B4-15784657D4A1\" WIDTH=" + Width.ToString() + " HEIGHT=" + Height.ToString() + ">" +
                     "<PARAM NAME=\"ToolTip\" VALUE=\"" + parent.PDFTip + "\">" +
                     "<PARAM NAME=\"_Version\" VALUE=\"131072\"><PARAM NAME=\"_ExtentX\" VALUE=\"22225\"><PARAM NAME=\"_ExtentY\" VALUE=\"12674\">" +
                     "<PARAM NAME=\"_StockProps\" VALUE=\"0\">" +
                     "<PARAM NAME=\"BackColor\" VALUE=\"16777215\">" +
                     "</OBJECT>";
            }

            /// <summary>
            /// Holds the value read from the app setting during InitScript; each call overwrites
            /// it.
            /// </summary>
            private string placeholderText;
            /// <summary>
            /// 初始化脚本
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder retBuilder = new StringBuilder();

                // Unlike PDF17, these three permissions are always written as true or false
                // literals, and no hand-sign, load, revision, file URL or licence properties are
                // set.
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bOpenCloseFile = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bPrintFile = " + (parent.CanPrintFile ? "true" : "false") + ";");
                retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bSignFile = " + (parent.CanSignFile ? "true" : "false") + ";");
                
                if (!parent.CanRemarkFile)
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bEditRemarkLine = 0;");
                }
                else
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_bEditRemarkLine = 1;");
                }

                // Path handling matches PDF17: the same setting, written only when non-empty, with
                // one trailing backslash added for m_strUserData and m_sOcxPath.
                placeholderText = ConfigurationManager.AppSettings["应用程序目录"];
                if (!string.IsNullOrEmpty(placeholderText))
                {
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strUserPath = \"" + placeholderText + "\";");
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_strUserData = \"" + placeholderText + "\\\\\";");
                    retBuilder.Append("document.getElementById(\"" + parent.ObjId + "\").m_sOcxPath = \"" + placeholderText + "\\\\\";");
                }
                // The same line-break flattening as PDF17 keeps the result on one line.
                return retBuilder.ToString().Replace("\r", " ").Replace("\n", "\\r\\n");


            }


            /// <summary>
            /// 事件脚本
            /// </summary>
            /// <param name="parent"></param> 
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // A smaller set of forwarding functions than PDF17, built the same way with the
                // parent.ID prefix and an ObjId lookup at call time.
                StringBuilder scriptStrBuilder = new StringBuilder();
                scriptStrBuilder.AppendLine(parent.ID + "_loadurl=function(v){document.getElementById('" + parent.ObjId + "').LoadFile(v);};");
                scriptStrBuilder.AppendLine(parent.ID + "_saveurl=function(v){document.getElementById('" + parent.ObjId + "').SaveFile();};");
                scriptStrBuilder.AppendLine(parent.ID + "_SignManage=function(){document.getElementById('" + parent.ObjId + "').SignManage();};");
                scriptStrBuilder.AppendLine(parent.ID + "_startsignature=function(pin) {document.getElementById('" + parent.ObjId + "').StartSignature(pin);};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetRevision=function(pin) {document.getElementById('" + parent.ObjId + "').GetRevision();};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetSignTianweima=function(pin) {document.getElementById('" + parent.ObjId + "').GetSignTianweima();};");
                scriptStrBuilder.AppendLine(parent.ID + "_Setjzwjid=function(jzwjid) {document.getElementById('" + parent.ObjId + "').m_jzwjid = jzwjid;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetReader=function(Reader) {document.getElementById('" + parent.ObjId + "').m_Reader = Reader;};");
                scriptStrBuilder.AppendLine(parent.ID + "_GetSignature=function(pin) {document.getElementById('" + parent.ObjId + "').GetSignature();};");
                scriptStrBuilder.AppendLine(parent.ID + "_Setcorpid=function(corpid) {document.getElementById('" + parent.ObjId + "').m_corpid = corpid;};");
                scriptStrBuilder.AppendLine(parent.ID + "_SetSignCheck=function(Check) {document.getElementById('" + parent.ObjId + "').m_SignCheck = Check;};");
                scriptStrBuilder.AppendLine(parent.ID + "_ShowSignatureByGUID=function(guid) {document.getElementById('" + parent.ObjId + "').ShowSignatureByGUID(guid,0);};");
                scriptStrBuilder.AppendLine(parent.ID + "_CloseFile=function() {document.getElementById('" + parent.ObjId + "').CloseFile();};");
                scriptStrBuilder.Append(parent.ID + "_SignTest=function() {document.getElementById('" + parent.ObjId + "').SignTest();};");
                scriptStrBuilder.AppendLine(parent.ID + "_setJzwjid=function(i) {document.getElementById('" + parent.ObjId + "').m_jzwjid = i;};");
                scriptStrBuilder.AppendLine(parent.ID + "_ShowSignatureByGUID=function(guid) {document.getElementById('" + parent.ObjId + "').ShowSignatureByGUID(guid,0);};");
                scriptStrBuilder.AppendLine(parent.ID + "_CloseFile=function() {document.getElementById('" + parent.ObjId + "').CloseFile();};");
                scriptStrBuilder.AppendLine(parent.ID + "_SealRotationAngle=function(angle) {document.getElementById('" + parent.ObjId + "').SealRotationAngle(angle);};");//签章旋转
                return scriptStrBuilder.ToString();

            }

            /// <summary>
            /// 打开文档
            /// </summary>
            /// <returns></returns>
            public override string OpenScript()
            {
                // Returns the same {0} template as PDF17, so callers can format either variant the
                // same way.
                return "OpenFromWeb({0});";
            }

            /// <summary>
            /// 关闭文档
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                // Returns the same close call text as PDF17.
                return "CloseForNoHandSignWithWrite();";
            }
        }
    }
}
