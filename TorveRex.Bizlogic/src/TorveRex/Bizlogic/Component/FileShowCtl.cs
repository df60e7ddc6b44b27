/*
 * Shows a document inside the control, either in the WinForms WebBrowser page webCtr or, when
 * TBContext.Instance.IsShowH5 is set, in a CefSharp Chromium browser. It also drives signing, seal
 * counting and page navigation through page script. On the WebBrowser route, navigating to
 * ControlPage.html raises DocumentCompleted, which builds viewer markup and a script wrapper by
 * reflection, injects them, then opens the file. On the Chromium route, ShowFile chooses the file
 * or a copy, InitChromViewer creates or reuses the browser, and command strings from
 * m_PDFShowHelper go through evalScript. Page script calls back through ObjectForScripting or the
 * "jsEvent" binding to set IsFileOpen, which the signing methods poll, and to raise AfterSign or
 * AfterDelSign. CheckShowCtlType must run before any helper use, because it creates
 * m_PDFShowHelper.
 */
using CefSharp;
using CefSharp.WinForms;
using DSkin.Controls;
using Alvorio.ZTB.WebControls;
using TorveRex;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.global;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace TorveRex.Bizlogic.Component
{
    [ComVisibleAttribute(true)]
    public partial class FileShowCtl : UserControl
    {
        /// <summary>
        /// Modes 5 and 6 are handled as view-only: CreateCtrContent turns off hand and key signing,
        /// and onInit sends no certificate and hides the sign buttons. Mode 7 adds the sign-time
        /// call and the extra open parameter or service handoff.
        /// </summary>
        private int _PDFViewMode = 6;
        /// <summary>
        /// Cache for BZTCode; null means the JSON has not been built yet, so the getter builds it
        /// on next read.
        /// </summary>
        private string _BZTCode = null;
        /// <summary>
        /// After a file opens, afterOpenFile passes each entry to epTools.RestoreSeal; a null list
        /// skips restoring.
        /// </summary>
        public List<string> signatureInfo;
        private bool _ControlEnabled = true;

        /// <summary>
        /// Replaced with a new instance on every CreateCtrContent call; RefreshControl treats null
        /// as "viewer never built" and does nothing unless forced.
        /// </summary>
        public Alvorio.ZTB.WebControls.EpDocShowCtl AlvorioPDFControl1;
        /// <summary>
        /// Keyed by the file name of the displayed copy, not its full path; onSignDown looks
        /// entries up by the name returned from GetRealSignedPDFPath.
        /// </summary>
        public Dictionary<String, Object> MapSignedInfo = new Dictionary<string, object>();
        /// <summary>
        /// Null until InitPDFShowHelper runs, which CheckShowCtlType and CloseFile do; the other
        /// helper calls rely on one of those having run first.
        /// </summary>
        private PDFShowHelper m_PDFShowHelper;
        /// <summary>
        /// Milliseconds since system start as an unsigned 32-bit count, used only by Delay.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern uint GetTickCount();
        /// <summary>
        /// Code that CreateCtrContent maps to a document type; "6" with a path makes the Load
        /// handler navigate straight to the file, and ReLoadControlByFileLX only ever sets "1" or
        /// "9".
        /// </summary>
        public String FileType = "1";
        public string FilePathName = "";
        /// <summary>
        /// Path actually displayed and signed, either the original or a copy; CopyView overwrites
        /// it as a side effect, and CloseFile empties it.
        /// </summary>
        public string strNewFileName;
        public bool CopyNew = false;
        public bool CanHandSignFile = true;
        public bool CanVerifySign = true;
        /// <summary>
        /// Viewer class resolved by CreateCtrContent; while it is null, GetSignCount's last branch
        /// and GetSignCountByPath return 0.
        /// </summary>
        private Type tp = null;
        public String SignMode = "";
        public String ControlType = "";
        public bool keySignCon = false;
        /// <summary>
        /// Rendering host for the non-H5 route; InitChromViewer's Controls.Clear removes it from
        /// controlHost, and ReLoadControl adds it back.
        /// </summary>
        private WebBrowser webCtr;
        public string SignViewType = "";   // 验证界面
        /// <summary>
        /// Chromium host for the H5 route, created or replaced in InitChromViewer and added to
        /// controlHost on the UI thread.
        /// </summary>
        private ChromiumWebBrowser webbrowser;
        /// <summary>
        /// Set by the page through afterControlLoadSuccess; nothing in this class reads it.
        /// </summary>
        public bool IsLoadComplete = false;
        /// <summary>
        /// Polled by the signing waits; cleared when a file load starts and set by afterOpenFile or
        /// afterOpenFileSuccess.
        /// </summary>
        public bool IsFileOpen = false;

        /// <summary>
        /// 默认无参
        /// </summary>
        public FileShowCtl()
        {
            // FileType keeps its default "1" when this constructor is used.
            InitializeComponent();
        }

        /// <summary>
        /// 此处传入文件类型是为了区别展示不一样的功能
        /// </summary>
        /// <param name="fileType"></param>
        public FileShowCtl(String fileType, string filePathName = "", string controlType = "")
        {
            // InitSubCtl only assigns FileType, so it needs no child controls and can run before
            // InitializeComponent.
            InitSubCtl(fileType);
            if (!string.IsNullOrEmpty(filePathName)) FilePathName = filePathName;
            ControlType = controlType;
            InitializeComponent();
        }

        /// <summary>
        /// 窗口加载完成后，加载类型的展示事件
        /// </summary>
        private void FileShowCtl_Load(object sender, EventArgs e)
        {
            // In design mode, returns before the helper, the global context or any navigation is
            // touched.
            if (DesignMode)
            {
                return;
            }
            // Creates the helper and applies the current type before any page event can need it.
            CheckShowCtlType();
            // Exposes this control to the page as window.external, which the WebBrowser accepts
            // only because the class is marked ComVisible.
            webCtr.ObjectForScripting = this;
            // FileType "6" with a path loads the file itself as the page, with no
            // DocumentCompleted handler, so no viewer markup is injected; a relative path makes
            // the Uri constructor throw.
            if (FileType == "6" && !string.IsNullOrEmpty(FilePathName))
            {
                webCtr.ScriptErrorsSuppressed = true;
                webCtr.Url = new Uri(FilePathName, UriKind.Absolute);
            }
            else
            {
                // Plain string concatenation, so EpHtmlPath must end with a separator:
                // "C:\app\html\" gives "C:\app\html\ControlPage.html".
                webCtr.Url = new Uri(TBContext.Instance.EpHtmlPath + @"ControlPage.html", UriKind.Absolute);
                // The handler stays attached, so every later navigation of webCtr, including those
                // from ReLoadControl, rebuilds the viewer.
                webCtr.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            }
        }

        public int PDFViewMode
        {
            get
            {
                return _PDFViewMode;
            }
            set
            {
                _PDFViewMode = value;
            }
        }

        public string BZTCode
        {
            get
            {
                // Built lazily, once, from the CA context; it is rebuilt only after the value is
                // set back to null.
                if (_BZTCode == null && TBContext.Instance != null)
                {
                    Dictionary<String, String> map = TBContext.Instance.CAContext.CAParamInstance();
                    map["dognum"] = TBContext.Instance.CAContext.GetCertSN();
                    map["danweiname"] = TBContext.Instance.CAContext.GetCertUnitName();
                    map["unitorgnum"] = TBContext.Instance.CAContext.GetUnitOrgNum();
                    // Moves the MP_ActiveCodeURL value to the key MP_ServerURL; the Dictionary
                    // indexer throws KeyNotFoundException if the parameter map lacks
                    // MP_ActiveCodeURL.
                    map["MP_ServerURL"] = map["MP_ActiveCodeURL"];
                    map.Remove("MP_ActiveCodeURL");
                    _BZTCode = JSONHelper.JsonSerializer(map);
                }
                return _BZTCode;
            }
            set
            {
                _BZTCode = value;
            }
        }

        public bool ControlEnabled
        {
            get
            {
                return _ControlEnabled;
            }
            set
            {
                _ControlEnabled = value;
                // Affects only the browser that exists now; a browser created later by
                // InitChromViewer keeps its own default.
                if (webbrowser != null)
                    webbrowser.Enabled = value;
            }
        }

        public void InitSubCtl(String fileType)
        {
            FileType = fileType;
        }

        public void InitChromViewer()
        {
            // CEF must be initialised before any ChromiumWebBrowser is constructed.
            ComFunction.InitializeCef();
            // A new browser is built when none exists, or on every call while ViewHtmlURL is
            // configured, because that URL carries the file path. Otherwise the existing generic
            // viewer is reused.
            if (webbrowser == null || !string.IsNullOrEmpty(BasicDB.Instance.ViewHtmlURL))
            {
                // Kept so the old browser is disposed only after it has left controlHost.
                ChromiumWebBrowser oldBrowser = webbrowser;
                if (string.IsNullOrEmpty(BasicDB.Instance.ViewHtmlURL))
                    webbrowser = new ChromiumWebBrowser(string.Format("{0}/generic/web/viewer.html", TBContext.Instance.PDFBaseUrl));
                else
                {
                    // Only the configured-URL branch recomputes strNewFileName here. ShowFile has
                    // already forced CopyNew false when ViewHtmlURL is set, so this normally
                    // passes the original path.
                    strNewFileName = CopyNew ? CopyView(FilePathName) : FilePathName;
                    webbrowser = new ChromiumWebBrowser(BasicDB.Instance.ViewHtmlURL
                        + m_PDFShowHelper.GetViewHtmlParams(new Dictionary<string, string>()
                            {
                                    { "FilePath", strNewFileName },
                                    { "PDFViewMode",_PDFViewMode.ToString() },
                            }));
                }
                // Removes every child of controlHost, including webCtr and the previous browser,
                // before the new browser is added.
                controlHost.Controls.Clear();
                if (oldBrowser != null && !oldBrowser.IsDisposed)
                    oldBrowser.Dispose();
                // Adds the browser and installs handlers and the script binding, marshalled to the
                // UI thread.
                AddChromiumWebBrowser();
            }
            else
            {
                // In the reuse branch no navigation happens; onInit resends the init commands and
                // then the open command for strNewFileName.
                webbrowser.Visible = true;
                webbrowser.BringToFront();
                onInit();
            }
        }

        private void AddChromiumWebBrowser()
        {
            // Called from a non-UI thread, it re-enters itself through Invoke, because controls
            // may only be added on the thread that owns controlHost.
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => {
                    AddChromiumWebBrowser();
                }));
            }
            else
            {
                if (webbrowser != null && !webbrowser.IsDisposed)
                {
                    webbrowser.Dock = DockStyle.Fill;
                    this.controlHost.Controls.Add(webbrowser);
                    if (webbrowser != null && !webbrowser.IsDisposed)
                        webbrowser.RegisterJsObject("jsEvent", this);
                    if (webbrowser != null && !webbrowser.IsDisposed)
                        webbrowser.DownloadHandler = new MyDownLoadFile();
                    if (webbrowser != null && !webbrowser.IsDisposed)
                        webbrowser.LifeSpanHandler = new CefLifeSpanHandler();
                    // The keyboard handler is installed only when the setting is exactly "1".
                    if (BasicDB.Instance.T_SHOW_Devtools == "1")
                    {
                        webbrowser.KeyboardHandler = new CEFKeyBoardHander();
                    }
                }
            }
        }

        public void ShowFile(String filePathName, bool copyNew = false, string FileLX = "")
        {
            // Same as the full overload with no sign-node map, so nothing is recorded in
            // MapSignedInfo.
            ShowFile(filePathName, null, copyNew, FileLX);
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="filePathName">文件路径</param>
        public void ShowFile(String filePathName, Dictionary<String, String> mapSignNode, bool copyNew = false , string FileLX = "")
        {
            // Cleared first, so waits started after this call cannot see the previous file's open
            // flag.
            IsFileOpen = false;
            // A file-kind code can switch FileType and reload the WebBrowser page before the type
            // is applied.
            if (!String.IsNullOrEmpty(FileLX))
                ReLoadControlByFileLX(FileLX);
            // Re-applies FileType and the view mode to the helper before either route runs.
            CheckShowCtlType();
            FilePathName = filePathName;
            CopyNew = copyNew;
            //防止替换路径时，新文件被删除的场景
            if (TBContext.Instance.IsShowH5)
            {
                // With a configured ViewHtmlURL no copy is made, even when the caller asked for
                // one.
                CopyNew = string.IsNullOrEmpty(BasicDB.Instance.ViewHtmlURL) && CopyNew;
                strNewFileName = CopyNew ? CopyView(FilePathName) : FilePathName;
                // Recorded only when a copy exists. Dictionary.Add throws if mapSignNode already
                // has "FilePath" or a copy with the same name is already mapped, though GUID names
                // make the second case unlikely.
                if (mapSignNode != null && CopyNew)
                {
                    mapSignNode.Add("FilePath", strNewFileName);
                    // For example, a copy "D:\f\3f2a….pdf" is stored under the key "3f2a….pdf".
                    MapSignedInfo.Add(Path.GetFileName(strNewFileName), mapSignNode);
                }

                // In old QGCA mode 7 the file is handed to the DraveTro service instead of the
                // embedded viewer.
                if (TBContext.Instance.CAContext.IsOldQGCA && _PDFViewMode == 7)
                {
                    DraveTroServiceHelper draveTroService = new DraveTroServiceHelper();
                    draveTroService.StartDraveTroService(FilePathName, strNewFileName);
                }
                else
                    InitChromViewer();
            }
            else
            {
                // Forced refresh: the WebBrowser page reloads only if the Chromium browser is
                // currently visible, and the Chromium browser is hidden afterwards.
                RefreshControl(true);
                OpenFile(FilePathName, CopyNew);
            }
        }


        public void CreateCtrContent(out String ObjContent, out String JSContent)
        {
            // Pumps pending UI messages and pauses briefly before the viewer description is
            // rebuilt.
            Application.DoEvents();
            Thread.Sleep(100);
            AlvorioPDFControl1 = new Alvorio.ZTB.WebControls.EpDocShowCtl();

            AlvorioPDFControl1.ID = "PDFCtr";
            ObjContent = "";
            JSContent = "";
            // Types "1" and "9" are the only ones that get a control type, register key and
            // signing flags; "9", or OFD enabled globally, switches the document type to OFD.
            if (FileType == "1" || FileType == "9")
            {
                AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.PDF; 
                if (BasicDB.Instance.EnableOFD || FileType == "9")
                {
                    AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.OFD;
                }
                AlvorioPDFControl1.ControlType = BasicDB.Instance.PdfOpenType;
                AlvorioPDFControl1.RegisterKey = BasicDB.Instance.PdfDisplayCode;
                AlvorioPDFControl1.CanOpenCloseFile = false;
                AlvorioPDFControl1.CanPrintFile = true;
                AlvorioPDFControl1.CanVerifySign = CanVerifySign;
                // View-only modes disable both hand signing and key signing in the viewer.
                if (_PDFViewMode == 5 || _PDFViewMode == 6)
                {
                    AlvorioPDFControl1.CanHandSignFile = false;
                    AlvorioPDFControl1.CanSignFile = false;
                }
                else
                {
                    AlvorioPDFControl1.CanHandSignFile = true;
                    AlvorioPDFControl1.CanSignFile = true;
                }
                // Applied last, so configuration and an explicit ControlType override the values
                // set just above.
                InitAlvorioPDFControl();
            }

            else if (FileType == "2")
            {
                 AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.XFD;
            }
            else if (FileType == "3")
            {
                 AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.XFD;
            }
            else if (FileType == "4")
            {
                AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.UEditorPlus;
            }
            else if (FileType == "5")
            {
                AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.TRS;
            }
            else if (FileType == "6")
            {
                AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.NoDocType;
            }
            else if (FileType == "7")
            {
                AlvorioPDFControl1.DocumentType = Alvorio.ZTB.WebControls.EpDocShowCtl.DocType.UEditorPlus;
            }
            else if (FileType == "8")
            {
                // Type "8" produces only a placeholder div sized to webCtr, for example 391×356
                // gives "height: 356px; width: 391px".
                String js = @"<div id=""canvas3d"" style=""height: " + webCtr.Size.Height.ToString() + @"px; width: " + webCtr.Size.Width.ToString() + @"px""></div>";
                ObjContent = js;
            }            

            //文档操作特殊类型单独处理，这样便于后续添加新的处理逻辑
            if (m_PDFShowHelper.SetCtlType(FileType, AlvorioPDFControl1.ControlType)) return;

            // If the helper claims the type, the method returns here, so ObjContent stays empty
            // (or holds type 8's div) and tp is left unchanged. Otherwise the viewer class is
            // resolved by reflection.
            Assembly a = Assembly.Load("NorvoBex");
            // The nested type name joins the document type and control type strings: DocType.PDF
            // with ControlType "3" looks up "Alvorio.ZTB.WebControls.EpDocShowCtl+PDF3".
            tp = a.GetType("Alvorio.ZTB.WebControls.EpDocShowCtl+" + AlvorioPDFControl1.DocumentType.ToString() + AlvorioPDFControl1.ControlType);
            // No viewer exists for this combination, so the exception reaches the
            // DocumentCompleted handler and no markup is injected.
            if (tp == null)
                throw new Exception("未实现控件为" + AlvorioPDFControl1.DocumentType.ToString() + AlvorioPDFControl1.ControlType + "的展示控件。");
            Alvorio.ZTB.WebControls.EpDocShowCtl.IDoc _IDoc = Activator.CreateInstance(tp) as Alvorio.ZTB.WebControls.EpDocShowCtl.IDoc;
            
            StringBuilder sbObj = new StringBuilder();
            // The viewer writes its object markup sized to webCtr.
            sbObj.Append(_IDoc.CreateObjScript(AlvorioPDFControl1, webCtr.Size.Width, webCtr.Size.Height));
            ObjContent = sbObj.ToString();
            
            StringBuilder sbJs = new StringBuilder();
            sbJs.Append(_IDoc.CreateJSObject());
            string ID = AlvorioPDFControl1.ID;
            string ObjID = ID + "_obj";
            // The wrapper is a constructor named "PDFCtrClass" that finds element "PDFCtr_obj".
            // The prototype methods are assigned inside the constructor body, so they close over
            // obj.
            sbJs.Append("\r\n<script>function " + ID + "Class(){\r\n var obj=document.getElementById('" + ObjID + "');\r\n ");

            sbJs.Append(ID + "Class.prototype.Init=function (param) { " + _IDoc.InitScript(AlvorioPDFControl1) + "};");
            sbJs.Append(ID + "Class.prototype.OpenFile=function (url,param1) { " + _IDoc.OpenScript() + "};");
            sbJs.Append(ID + "Class.prototype.CloseFile=function () { " + _IDoc.CloseScript() + "};");
            string fun = _IDoc.FunctionScript(AlvorioPDFControl1);
            sbJs.Append(fun);
            // Guarantees that callers can always call ResizePage, even when the viewer defines
            // none.
            if (!fun.Contains("Class.prototype.ResizePage"))
                sbJs.Append(ID + "Class.prototype.ResizePage=function () { };");
            // Closes the constructor and creates the global instance "PDFCtr" that page functions
            // call.
            sbJs.Append("};\r\nvar " + ID + "= new " + ID + "Class();</script>");
            JSContent = sbJs.ToString();
        }

        void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {


            // DocumentCompleted also fires for frames; only completion of the main URL continues.
            if (e.Url.ToString() != webCtr.Url.ToString())
            {
                return;
            }
            // Ignores intermediate events raised before the whole document is ready.
            if (!(webCtr.ReadyState == WebBrowserReadyState.Complete)) return;

            CheckShowCtlType();
            String ObjContent, JSContent;
            CreateCtrContent(out ObjContent, out JSContent);

            // Empty markup means the helper took over this type, so nothing is injected and no
            // file is opened here.
            if (string.IsNullOrEmpty(ObjContent)) return;
            if (webCtr.IsDisposed || webCtr.Document == null || webCtr.Document.Body == null) return;

            // The page's own functions insert the markup, then the script, then initialise the
            // control; InitCtr needs both already present.
            webCtr.Document.InvokeScript("InsertObjContent", new object[] { ObjContent });
            webCtr.Document.InvokeScript("InsertJsScript", new object[] { JSContent });
            webCtr.Document.InvokeScript("InitCtr");
            // Runs after InitCtr, so SetSignTime reaches an initialised viewer.
            AfterInitControl();
            if (!string.IsNullOrEmpty(FilePathName))
                OpenFile(FilePathName, CopyNew);
        }

        public void OpenFile(String filepath, bool CopyNew = true)
        {
            IsFileOpen = false;
            int retryTime = 0;
            // Waits up to 25 × 100 ms = 2.5 s for a document, blocking the calling thread; if
            // there is still none, the method returns without opening.
            while (retryTime < 25)
            {
                if (!webCtr.IsDisposed && webCtr.Document != null)
                    break;
                Thread.Sleep(100);
                retryTime += 1;
            }
            if (webCtr.IsDisposed || webCtr.Document == null || webCtr.Document.Body == null)
            return;
            // With CopyNew the page opens a fresh copy, and strNewFileName tracks whichever path
            // was sent.
            strNewFileName = CopyNew ? CopyView(filepath) : filepath;
            object[] param = { strNewFileName };
            // In this project and mode 7 the page receives two arguments instead of one.
            if (BasicDB.Instance.IsDraveTroProject && _PDFViewMode == 7)
            {
                // The DraveTro project in mode 7 also passes the original path, so the page knows
                // the source as well as the copy.
                param = new object[] { strNewFileName, filepath };
            }
            // IsFileOpen is not set here; it stays false until the page calls back.
            webCtr.Document.InvokeScript("OpenFile", param);
        }

        public void CloseFile()
        {
            // Cleared first, on both routes, even when no page is available to close.
            strNewFileName = "";
            if (!TBContext.Instance.IsShowH5)
            {
                if (webCtr.IsDisposed || webCtr.Document == null || webCtr.Document.Body == null)
                    return;
                webCtr.Document.InvokeScript("CloseFile");
            }
            else
            {
                // The helper may not exist yet if no file was shown, so it is created before the
                // close command is built.
                InitPDFShowHelper();
                evalScript(m_PDFShowHelper.CloseFile());
            }
        }

        /// <summary>
        /// 获取签章个数
        /// 注意：的个数，是指签章个数，而非印章个数。
        /// </summary>
        /// <param name="filepath"></param>
        public int GetSignCount(String filepath, bool IsNeedOpenFile = true)
        {
            CheckShowCtlType();
            // Because & binds tighter than ||, this reads: CEF-type viewer, or (background-count
            // type and the file may be opened).
            if (m_PDFShowHelper.IsCefPdfType(BasicDB.Instance.PdfOpenType) || 
                IsSupportBackgroundMethod(BasicDB.Instance.PdfOpenType) & IsNeedOpenFile)
            {
                return GetCefSignCount(filepath, IsNeedOpenFile);
            }
            else if (IsBJPDF(BasicDB.Instance.PdfOpenType))
            {
                // Viewer types for which IsBJPDF is true count through the file path, with no page
                // open.
                return GetSignCountByPath(filepath);
            }
            else
            {
                Object retValue = 0;
                try
                {
                    // tp is only set by CreateCtrContent, so before any viewer was built the count
                    // is 0.
                    if (tp == null)
                    {
                        return 0;
                    }
                    Golobal.Log.Info("检查签章个数-" + filepath);
                    Alvorio.ZTB.WebControls.EpDocShowCtl.IPdf _IDoc = Activator.CreateInstance(tp) as Alvorio.ZTB.WebControls.EpDocShowCtl.IPdf;
                    retValue = _IDoc.GetSealCnt(filepath);
                }
                catch (Exception ex)
                {
                    // Fallback when the reflection call fails: the count is asked from the page,
                    // which first opens the original when allowed.
                    if (IsNeedOpenFile)
                        OpenFile(filepath, false);
                    if (webCtr.Document == null)
                    {
                        return 0;
                    }
                    retValue = webCtr.Document.InvokeScript("GetQzCount");
                }
                // Unboxes the result as int, so the page or viewer must return a boxed int.
                return (int)retValue;
            }
        }

        public int GetCefSignCount(String filepath, bool IsNeedOpenFile = true)
        {
            Golobal.Log.Info("检查签章个数-" + filepath);
            // Reports presence only: 1 when the PDF has any seal, otherwise 0.
            return EpSignature.epsignature.api.EpSignatureApi.pdfHasSeal(filepath) ? 1 : 0;
        }

        public void GoToBookMark(String BookMark)
        {
            // Requires a loaded webCtr document; there is no null check here.
            webCtr.Document.InvokeScript("GoToBookMark", new object[] { BookMark });
        }

        public void GoToPagePos(int index)
        {
            // The H5 route sends a helper command; the other route calls the page function only
            // when a document body exists.
            if (TBContext.Instance.IsShowH5)
            {
                evalScript(m_PDFShowHelper.GoToPagePosCmd(index));
            }
            else
            {
                if (webCtr.IsDisposed || webCtr.Document == null || webCtr.Document.Body == null)
                    return;
                else webCtr.Document.InvokeScript("GoToPagePos", new object[] { index });
            }
        }

        public int GetVScrollLocation()
        {
            // Returns 0 without a document or for any FileType other than "1", even on the H5
            // route.
            if (webCtr.Document == null)
                return 0;
            else if (!FileType.Equals("1"))
                return 0;
            else
            {
                object retValue;
                if (TBContext.Instance.IsShowH5)
                    retValue = EvalateScript(m_PDFShowHelper.GetVScrollLocationCmd());
                else
                    retValue = webCtr.Document.InvokeScript("GetVScrollLocation");
                // Either route's result goes through Convert.ToInt32, so a numeric string or
                // number becomes the position.
                return Convert.ToInt32(retValue);
            }
        }

        /// <summary>
        /// 获取文件路径，复制重命名副本，并返回副本路径名
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        /// <returns></returns>
        public string CopyView(string FilePath)
        {
            // Copies the file next to itself under a new GUID name and sets strNewFileName to it,
            // for example "C:\docs\a.pdf" becomes "C:\docs\<guid>.pdf".
            FileInfo fileInfo = new FileInfo(FilePath);
            // The directory is created if it is missing, yet File.Copy still needs the source to
            // exist and throws otherwise.
            if (!Directory.Exists(fileInfo.DirectoryName))
                Directory.CreateDirectory(fileInfo.DirectoryName);
            strNewFileName = fileInfo.DirectoryName + "\\" + Guid.NewGuid().ToString() + fileInfo.Extension;
            File.Copy(FilePath, strNewFileName);
            return strNewFileName;
        }

        public void InitSignatureParameter()
        {
            // Runs only when the page has a document.
            if(webCtr.Document != null)
                webCtr.Document.InvokeScript("InitSignatureParameter");
        }
        public event EventHandler<EventArgs> AfterSign;
        public event EventHandler<EventArgs> AfterDelSign;
        /// <summary>
        /// 合并PDF签章后执行的事件
        /// </summary>
        public void CombinePDFSign()
        {
            // Public so page script can raise AfterSign after seals are combined.
            if (AfterSign != null)
                AfterSign(this, EventArgs.Empty);
        }

        public void DelPDFSign()
        {
            if (AfterDelSign != null)
                AfterDelSign(this, EventArgs.Empty);
        }

        public void DoDetection(String Message)
        {
            Golobal.Log.Error(Message);
            // Logs the message, then passes a localised driver-check text with the message
            // appended to ComFunction.DoDetection.
            ComFunction.DoDetection(
                ResourceCulture.GetString("驱动未安装正确，请检查检测工具中签章检测是否正常，如不正常，请重装驱动后再试！") + "\r\n" + Message,false);
        }

        /// <summary>
        /// Hides Component.Dispose instead of overriding it, so it runs only when called through a
        /// FileShowCtl reference.
        /// </summary>
        public void Dispose()
        {
            if (TBContext.Instance.IsShowH5 && webbrowser != null && !webbrowser.IsDisposed)
            {
                controlHost.Controls.Remove(webbrowser);
                // The Chromium browser is taken out of controlHost first, then disposed on a
                // thread-pool task.
                Task.Run(() =>
                {
                    ChromiumWebBrowserDispose();
                });
            }
            else
            {
                // For viewer types where IsTGPDF is true, nothing is disposed.
                if (IsTGPDF(BasicDB.Instance.PdfOpenType)) return;

                // webCtr is disposed only when it has a document.
                if (!webCtr.IsDisposed && webCtr.Document != null)
                {
                    webCtr.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
                // Calls UserControl's Dispose(bool) directly, bypassing the designer override,
                // which is why components is disposed just above.
                base.Dispose(true);
            }
        }

        public void ChromiumWebBrowserDispose()
        {
            try
            {
                if (webbrowser != null && !webbrowser.IsDisposed)
                {
                    webbrowser.Dispose();
                    // Disposes controlHost along with the browser; failures are logged at Info
                    // level and not rethrown.
                    controlHost.Dispose();
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Info(ex.ToString());
            }

        }
        public void InitPDFShowHelper()
        {
            if (m_PDFShowHelper == null)
            {
                // Looks for a region-specific subclass named
                // "TorveRex.Bizlogic.<SoftWareArea>.PDFShowHelper" and falls back to the base
                // helper. The helper is created once per control.
                Type PDFShowHelper = TBContext.Instance.GetExtType("TorveRex.Bizlogic." + BasicDB.Instance.SoftWareArea + ".PDFShowHelper");
                if (PDFShowHelper == null)
                {
                    m_PDFShowHelper = new PDFShowHelper();
                }
                else
                {
                    // If the found type is not a PDFShowHelper, the "as" cast leaves
                    // m_PDFShowHelper null.
                    m_PDFShowHelper = Activator.CreateInstance(PDFShowHelper) as PDFShowHelper;
                }
            }
        }
        public void CheckShowCtlType()
        {
            InitPDFShowHelper();
            // The view mode is pushed before SetCtlType, so the helper sees both values together.
            m_PDFShowHelper.PDFViewMode = PDFViewMode;
            m_PDFShowHelper.SetCtlType(FileType, ControlType);
        }

        /// <summary>
        /// 惰性加载控件，只在打开时才加载
        /// </summary>
        public void RefreshControl(bool force = false)
        {
            // An unforced refresh rebuilds only when a viewer exists and its control type differs
            // from the configured PdfOpenType. For the two EMP types it just relabels the control
            // type.
            if (!force)
            {
                if (AlvorioPDFControl1 == null)
                    return;
                if (BasicDB.Instance.PdfOpenType.Equals(TBContext.Instance.EMPCAType) || BasicDB.Instance.PdfOpenType.Equals(TBContext.Instance.EMPPdfType))
                {
                    AlvorioPDFControl1.ControlType = BasicDB.Instance.PdfOpenType;
                    return;
                }
                else
                {
                    if (AlvorioPDFControl1.ControlType == BasicDB.Instance.PdfOpenType)//当前类型一致，则无需刷新
                        return;
                }
            }
            // && binds tighter than ||: an unforced call always reloads, while a forced call
            // reloads only when the Chromium browser exists and is visible.
            if (webbrowser != null && !webbrowser.IsDisposed && webbrowser.Visible && force || !force)
            {
                ReLoadControl();
            }

            // Hides the Chromium browser so webCtr shows through.
            if (webbrowser != null && !webbrowser.IsDisposed && webbrowser.Visible)
                webbrowser.Visible = false;
        }

        public void ReLoadControl()
        {
            // webCtr may have been removed by InitChromViewer's Controls.Clear, so it is added
            // back and raised above the browser.
            controlHost.Controls.Add(webCtr);
            webCtr.BringToFront();

            // Navigation fires DocumentCompleted again, which rebuilds the viewer and opens
            // FilePathName.
            webCtr.Url = new Uri(TBContext.Instance.EpHtmlPath + @"ControlPage.html", UriKind.Absolute);
            Application.DoEvents();
        }
        public void ReLoadControlByFileLX(string FileLX)
        {
            string controlType = "1";
            // File kind "92" selects type "9"; every other kind selects "1". The page reloads only
            // when the type changes.
            if (FileLX == "92")
            {
                controlType = "9";
            }
            if (FileType != controlType)
            {
                FileType = controlType;
                ReLoadControl();
            }
        }

        public void SetNoVerifySign(bool isSetNoVerifySign)
        {
            if (!TBContext.Instance.IsShowH5)
                return;
            // Does nothing outside the H5 route, and needs the helper to exist.
            evalScript(m_PDFShowHelper.SetNoVerifySign(isSetNoVerifySign));
        }

        public void onInit()
        {
            // View-only modes send an empty certificate serial instead of the current
            // certificate's.
            String cert = _PDFViewMode == 5
                || _PDFViewMode == 6 ? "" : TBContext.Instance.CAContext.GetCertSN();

            String cmds = m_PDFShowHelper.GetInitCmd(cert, SignMode, BasicDB.Instance.T_H5_SignTip, keySignCon, 
                SignViewType == "2");
            evalScript(cmds);
            
            if(BasicDB.Instance.H5HideLogo)
                evalScript(m_PDFShowHelper.HideLogo());

            // View-only modes hide the sign button and toolbar buttons "10" and "99"; other modes
            // hide the delete container instead.
            if (_PDFViewMode == 5 || _PDFViewMode == 6)
            {
                evalScript(m_PDFShowHelper.HideSignButton());
                //无私钥查看模式，禁用单页批量打印按钮
                evalScript(m_PDFShowHelper.ShowToolBarButton("10", "false"));
                evalScript(m_PDFShowHelper.ShowToolBarButton("99", "false"));
            }
            else
            {
                evalScript(m_PDFShowHelper.SetDeleteCombtainerHide());
            }
            if (BasicDB.Instance.H5BatchSign)//签章管理
                evalScript(m_PDFShowHelper.ShowToolBarButton("330", "true"));
            if (BasicDB.Instance.H5SaveAsButton)//显示另存为按钮
                evalScript(m_PDFShowHelper.ShowToolBarButton("2", "true"));

            if (BasicDB.Instance.H5HiddenSignContent)
            {
                evalScript(m_PDFShowHelper.HiddenSignContent());
            }

            // Verification is turned off when the caller disabled it, or for viewer type "156" in
            // mode 6.
            if (!CanVerifySign || (BasicDB.Instance.PdfOpenType.Equals("156") && _PDFViewMode == 6))
                evalScript(m_PDFShowHelper.SetNoVerifySign(true));

            // Keys shaped "mode-button" apply only in that mode; for example "7-2"="true" shows
            // button "2" only when _PDFViewMode is 7. Plain keys apply in every mode, and a
            // non-numeric prefix makes int.Parse throw.
            Dictionary<string, string> map = ComFunction.GetMapVal(BasicDB.Instance.H5CommonSetButton);
            foreach (KeyValuePair<string, string> item in map)
            {
                if (item.Key.Contains("-"))
                {
                    if (_PDFViewMode == int.Parse(item.Key.Split('-')[0]))
                    {
                        evalScript(m_PDFShowHelper.ShowToolBarButton(item.Key.Split('-')[1], item.Value));
                    }
                }
                else
                {
                    evalScript(m_PDFShowHelper.ShowToolBarButton(item.Key, item.Value));
                }
            }

            // Verification views hide button "10", and type "2" also hides "89", after the
            // configured settings were sent.
            if (SignViewType == "2")
                evalScript(m_PDFShowHelper.ShowToolBarButton("89", "false"));
            if (SignViewType == "1" || SignViewType == "2")
                evalScript(m_PDFShowHelper.ShowToolBarButton("10", "false"));

            // The open command is sent last, after every toolbar and verification setting.
            cmds = m_PDFShowHelper.GetOpenFileCmd(strNewFileName);
            evalScript(cmds);
        }

        public string SignByPos(int page, float x, float y, string pdfpath, out int signCount, string nSignatureIndex = "1", string pwd = "123456", string signData = "", List<BatchSignInfo> signInfoList = null, bool isSmartSign = false, bool needPageRange = false)
        {
            signCount = 0;
            if (TBContext.Instance.IsShowH5)
            {
                // Waits up to 1000 × 100 ms = 100 s for IsFileOpen, blocking the caller; signing
                // proceeds whether or not the flag was set.
                Task task = Task.Run(async () =>
                {
                    for (int i = 0; i < 1000; i++)
                    {
                        await Task.Delay(100);
                        if (IsFileOpen)
                        {
                            break;
                        }
                    }
                });
                task.Wait();

                // On the H5 route page, x, y, index and password are not used. The helper signs
                // strNewFileName on a worker while this thread pumps messages every 200 ms.
                Task<String> task2 = Task.Factory.StartNew(() => m_PDFShowHelper.SignByPos(strNewFileName, signData, signInfoList, isSmartSign, needPageRange));
                while (!task2.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(200);
                }

                string result = task2.Result;
                // A non-empty helper result is returned as-is and skips onSignDown and the reload.
                if (!string.IsNullOrEmpty(result))
                    return result;
                else
                {
                    // On success the count comes from the helper. AfterSign fires through
                    // onSignDown only when at least one seal was added, and then the signed file
                    // is shown again.
                    signCount = m_PDFShowHelper.TotalSignCount;
                    if (signCount > 0)
                    {
                        task2 = Task.Factory.StartNew(() => onSignDown(strNewFileName));
                        while (!task2.IsCompleted)
                        {
                            Application.DoEvents();
                            Thread.Sleep(200);
                        }
                    }
                    ShowFile(strNewFileName);
                    return "True";
                }
            }
            else
            {
                // The non-H5 route signs in the WebBrowser page.
                return SignByPosWithPWD(page, x, y, pdfpath, nSignatureIndex, pwd);
            }
        }

        public string SignByPos(string pdfpath, out int signCount, string signData, List<BatchSignInfo> signInfoList, bool isSmartSign, bool needPageRange = false)
        {
            // Signs on page 0 at fixed coordinates (450, 300) with signature index "1" and a fixed
            // password.
            return SignByPos(0, 450, 300, pdfpath, out signCount, "1", "123456", signData, signInfoList, isSmartSign, needPageRange);
        }
        //PDF签名，SealType，X,Y,Page都传值，不需要进行相应的转换
        public String SignPDFByPos(float x, float y, String pdfpath, String nSignatureIndex)
        {
            // Passes the position unchanged to the page and returns the page's result as text.
            Object retValue = webCtr.Document.InvokeScript("AppendSignByPosNoOpenAllPage", new object[] { x, y, pdfpath, nSignatureIndex });
            return retValue.ToString();
        }

        public string SignByPosWithPWD(int page, float x, float y, string filepath, string nSignatureIndex, string pwd)
        {
            // Opens a fresh copy, then waits up to 600 × 100 ms = 60 s for IsFileOpen; the script
            // runs even if the flag never became true.
            OpenFile(filepath, true);
            Task task = Task.Run(async () =>
            {
                for (int i = 0; i < 600; i++)
                {
                    await Task.Delay(100);
                    if (IsFileOpen)
                    {
                        break;
                    }
                }
            });
            task.Wait();
            Object retValue = webCtr.Document.InvokeScript("AppendSignByPosWithPWD", new object[] { page, x, y, nSignatureIndex, pwd });
            return retValue.ToString();
        }

        public string SignByPosWithPWD_JG(float x, float y, string filepath, string nSignatureIndex, string pwd)
        {
            OpenFile(filepath, true);
            // Like the other AppendSignByPos variants below, this opens a copy and calls the page
            // at once, without waiting for IsFileOpen.
            Object retValue = webCtr.Document.InvokeScript("AppendSignByPos2", new object[] { x, y, nSignatureIndex, pwd });
            return retValue.ToString();
        }

        public string SignByPosWithPWD_JGLXQZ(float x, float y, string filepath, string nSignatureIndex, string pwd)
        {
            OpenFile(filepath, true);
            Object retValue = webCtr.Document.InvokeScript("AppendSignByPos3", new object[] { x, y, nSignatureIndex, pwd });
            return retValue.ToString();
        }

        public string SignByPosWithPWD_JGLXQZNew(int page, float x, float y, string filepath, string nSignatureIndex, string pwd)
        {
            OpenFile(filepath, true);
            Object retValue = webCtr.Document.InvokeScript("AppendSignByPos4", new object[] { page, x, y, nSignatureIndex, pwd });
            return retValue.ToString();
        }

        public void SignByPosition(int page, float x, float y, string filepath, string pwd, string nSignatureIndex)
        {
            IsFileOpen = false;
            // The flag is cleared first, so only the open started by onInit for the new copy
            // counts.
            strNewFileName = CopyView(filepath);
            onInit();

            // The delete-container command is only built here, not sent through evalScript.
            m_PDFShowHelper.SetDeleteContainersHide();
            bool loadSuccess = false;
            Task task = Task.Run(async () =>
            {
                for (int i = 0; i < 1000; i++)
                {
                    await Task.Delay(100);
                    if (IsFileOpen)
                    {
                        loadSuccess = true;
                        break;
                    }
                }
            });
            task.Wait();
            // If the file did not open within 100 s, nothing is signed and nothing is reported.
            if (loadSuccess)
            {
                string signCmd = m_PDFShowHelper.PositionSign(page, x, y, pwd, nSignatureIndex);
                evalScript(signCmd);
            }
            
        }

        public int GetSealByType(int sealtype, string filepath)
        {
            Object retValue = 0;
            // Opens a copy and waits at most 2.5 s for a document before asking the page.
            OpenFile(filepath, true);
            if (webCtr.Document == null)
                return 0;
            else
            {
                retValue = webCtr.Document.InvokeScript("GetSealByType", new object[] { sealtype });
                return (int)retValue;
            }
        }

        public void Save(string fileName)
        {
            webCtr.Document.InvokeScript("Save", new object[] { fileName });
        }

        public int GetSignCountByPath(string filepath)
        {
            Object retValue = 0;

            try
            {
                // Same as the last branch of GetSignCount, except the fallback never reopens the
                // file and passes the path to the page.
                if (tp == null)
                {
                    return 0;
                }
                Golobal.Log.Info("检查签章个数-" + filepath);
                Alvorio.ZTB.WebControls.EpDocShowCtl.IPdf _IDoc = Activator.CreateInstance(tp) as Alvorio.ZTB.WebControls.EpDocShowCtl.IPdf;
                retValue = _IDoc.GetSealCnt(filepath);
            }
            catch (Exception ex)
            {
                if (webCtr.Document == null)
                {
                    return 0;
                }
                Golobal.Log.Info("调用前台方法获取");
                retValue = webCtr.Document.InvokeScript("GetQzCountByPath", new object[] { filepath });
            }
            return (int)retValue;
        }

        public string BZTGetSignData()
        {
            // Requires a loaded document, and the page must return a non-null value.
            Object retValue = webCtr.Document.InvokeScript("BZTGetSignData");
            return retValue.ToString();
        }

        public string BZTGetHashSign(string val)
        {
            Object retValue = webCtr.Document.InvokeScript("BZTGetHashSign", new object[] { val });
            return retValue.ToString();
        }

        public void SetSignTime()
        {
            webCtr.Document.InvokeScript("SetSignTime");
        }

        /// <summary>
        /// 合并PDF签章后执行的事件
        /// </summary>
        public void CombinePDFSignByPath(String pdfPath)
        {
            if (AfterSign != null)
            {
                // strNewFileName changes only when a handler is attached, so handlers can read the
                // combined path from it.
                this.strNewFileName = pdfPath;
                AfterSign(this, EventArgs.Empty);
            }
        }

        public void ConvertPDFToOFD(String pdfPath, String desPath)
        {
        }

        private void InitAlvorioPDFControl()
        {
            // Set after CreateCtrContent's signing flags, so the setting wins over the view mode.
            if (BasicDB.Instance.T_Hide_HandSign == "1")
            {
                // 隐藏手写签章按钮
                AlvorioPDFControl1.CanHandSignFile = false;
            }

            // The code is attached only in scan-code mode, when the helper does not claim the
            // type, and when the configured control type matches either listed type; reading
            // BZTCode builds the JSON lazily. An explicit ControlType is applied after this check.
            if (TBContext.Instance.IsScanCode && !(m_PDFShowHelper.SetCtlType(FileType, AlvorioPDFControl1.ControlType))
                && (AlvorioPDFControl1.ControlType == BasicDB.Instance.BZT_PdfOpenType || AlvorioPDFControl1.ControlType == BasicDB.Instance.EBUS_PdfOpenType)
                && !BasicDB.Instance.IgnoreBZTCodeParam)
                AlvorioPDFControl1.BZTCodeParam = BZTCode;
            // 指定展示控件
            if (!string.IsNullOrEmpty(ControlType))
                AlvorioPDFControl1.ControlType = ControlType;
        }

        private void AfterInitControl()
        {
            // Called once the viewer has initialised, and only in mode 7.
            if (BasicDB.Instance.IsSetSignTime && _PDFViewMode == 7)
            {
                SetSignTime();
            }
        }

        #region CEF3.1.6嵌入浏览器加载PDF文件的相关方法
        public string afterOpenFile(string filepath)
        {
            // Called by the page once the file is open; this releases the waits in the signing
            // methods.
            IsFileOpen = true;
            if (m_PDFShowHelper.IsOnInit())
                onInit();
            if (signatureInfo != null)
            {
                foreach (string sign in signatureInfo)
                {
                    // Each stored seal is embedded in single quotes in the script.
                    String Script = "epTools.RestoreSeal('" + sign + "')";
                    evalScript(Script);
                }
            }
            return "";
        }
        public void afterOpenFileSuccess()
        {
            // Page callback that only marks the file as open, without re-running onInit or
            // restoring seals.
            IsFileOpen = true;
        }

        public void afterControlLoadSuccess()
        {
            // Page callback marking the viewer as loaded.
            IsLoadComplete = true;
        }

        public string onSignDown(string filepath)
        {
            // With position selection on, the page is first asked for its sign data,
            // asynchronously.
            if (BasicDB.Instance.BatchSignPositionSelect)
                evalScript("epTools.getSignData()");

            // The helper maps the path the page reports to the signed file's name used as the
            // MapSignedInfo key.
            filepath = m_PDFShowHelper.GetRealSignedPDFPath(filepath);
            object signedInfo;
            // A missing key leaves signedInfo null, and AfterSign then receives a null sender.
            MapSignedInfo.TryGetValue(filepath, out signedInfo);
            AfterSign?.Invoke(signedInfo, null);
            return "";
        }

        public string onDelDown(string filepath)
        {
            // Unlike DelPDFSign, this passes null event args.
            if (AfterDelSign != null)
                AfterDelSign(this, null);
            return "";
        }

        /// <summary>
        /// 脚本执行后回调事件
        /// </summary>
        public event EventHandler<EventArgs> AfterGetData;

        /// <summary>
        /// 异步执行Js脚本调用方法
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public void evalScript(String cmd)
        {
            // Fire-and-forget: nothing runs until the browser has initialised, and the command is
            // silently dropped otherwise.
            if (webbrowser != null && !webbrowser.IsDisposed && webbrowser.IsBrowserInitialized)
            {
                Task<CefSharp.JavascriptResponse> task = webbrowser.GetBrowser().MainFrame.EvaluateScriptAsync(cmd);
                task.ContinueWith(t =>
                {
                    //异步回调不能出现UI操作，会报跨线程错误
                    if (!t.IsFaulted)
                    {
                        CefSharp.JavascriptResponse response = t.Result;
                        // The response's Message is overwritten with the command, so AfterGetData
                        // handlers can tell which command it answers; faulted evaluations raise
                        // nothing.
                        response.Message = cmd;
                        if (AfterGetData != null)
                            AfterGetData(response, null);
                    }
                });
            }
        }

        public String EvalateScript(String cmd)
        {

            if (webbrowser != null && !webbrowser.IsDisposed && webbrowser.IsBrowserInitialized)
            {
                // Blocks the calling thread until the script finishes.
                Task<CefSharp.JavascriptResponse> task = webbrowser.GetBrowser().MainFrame.EvaluateScriptAsync(cmd);
                task.Wait();
                if (task.Result.Result != null)
                {
                    return task.Result.Result.ToString();
                }
            }
            // An empty string covers both "browser not ready" and "script returned null".
            return "";
        }
        #endregion

        private static void Delay(uint ms)
        {
            // Busy-waits while pumping messages; unsigned subtraction still gives the elapsed time
            // after GetTickCount wraps past its maximum.
            uint start = GetTickCount();
            while (GetTickCount() - start < ms)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 通过PDF阅读器类型判断当前阅读器是否属于泰歌类
        /// </summary>
        /// <param name="PdfOpenType">PDF阅读器类型</param>
        /// <returns>如果是泰歌类，返回true</returns>
        public bool IsTGPDF(String PdfOpenType)
        {
            // "29" is also in IsSupportBackgroundMethod's list, so that type both skips disposal
            // and can count seals through the file path.
            if (PdfOpenType == "5" || PdfOpenType == "29" || PdfOpenType == "30" || PdfOpenType == "51" || PdfOpenType == "82" || PdfOpenType == "90" || PdfOpenType == "144")
                return true;
            return false;
        }

        /// <summary>
        /// 通过PDF阅读器类型判断当前阅读器是否属于北京CA
        /// </summary>
        /// <param name="PdfOpenType">PDF阅读器类型</param>
        /// <returns>如果是北京CA，返回true</returns>
        public bool IsBJPDF(String PdfOpenType)
        {
            // Viewer types listed here make GetSignCount use GetSignCountByPath.
            if (PdfOpenType == "58" || PdfOpenType == "107")
                return true;
            return false;
        }

        /// <summary>
        /// 通过PDF阅读器类型判断当前阅读器是否属于支持后台查看个数方法类型
        /// </summary>
        /// <param name="PdfOpenType">PDF阅读器类型</param>
        /// <returns>如果是属于支持后台查看个数方法类型，返回true</returns>
        public bool IsSupportBackgroundMethod(String PdfOpenType)
        {
            // Viewer types listed here use the direct file check in GetSignCount only when the
            // caller allows the file to be opened.
            if (PdfOpenType == "29" || PdfOpenType == "89")
                return true;
            return false;
        }
    }
}
