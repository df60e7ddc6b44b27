using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Process-wide singleton holding paths, port, plug-in lookup and progress events; Instance is
    /// created lazily without locking.
    /// </summary>
    public class TBContext
    {
        private static Dictionary<string, TorveRex.Bizlogic.Entities.MsgCodeInfo> _msgcodelist;
        private static TBContext m_Instance;
        public int PDFBasePort = 0;
        public int StartPort = 30200;
        private string _pdfbaseurl = null;
        public string PDF_SPACE = "WorkSpace";
        public string TEMP_SPACE = "FileViewTemp";
        public string TEMP_SPACE_2 = "Temp";
        public string SIGNED_SPACE = "signed";
        public string ROOT_PATH = System.Windows.Forms.Application.StartupPath.Replace("\\", "/");
        public string EpHtmlPath = System.Windows.Forms.Application.StartupPath + "\\..\\EpHtml\\";
        public string Area
        {
            get
            {
                return TorveRex.Bizlogic.@global.BasicDB.Instance.SoftWareArea;
            }
        }
        public static Dictionary<string, TorveRex.Bizlogic.Entities.MsgCodeInfo> MsgCodeList
        {
            get
            {
                // Built once from the embedded resource; when codes repeat, the first entry wins
                // and later ones are skipped.
                if (_msgcodelist == null)
                {
                    _msgcodelist = new Dictionary<string, TorveRex.Bizlogic.Entities.MsgCodeInfo>();
                    List<TorveRex.Bizlogic.Entities.MsgCodeInfo> listcode = TorveRex.Bizlogic.Common.JSONHelper.DeserializeObject<List<TorveRex.Bizlogic.Entities.MsgCodeInfo>>(RalroTec.Properties.Resources.MsgCode);
                    foreach (TorveRex.Bizlogic.Entities.MsgCodeInfo code in listcode)
                    {
                        if (_msgcodelist.ContainsKey(code.MsgCode)) continue;
                        _msgcodelist.Add(code.MsgCode, code);
                    }
                }
                return _msgcodelist;
            }
            set { _msgcodelist = value; }
        }
        public string EMPCAType = "195";
        public string EMPPdfType = "99";
        public string QGCAType = "391";
        /// <summary>
        /// 根据类型名称查找子程序
        /// </summary>
        /// <param name="TypeName"></param>
        /// <returns></returns>
        public Type GetExtType(string TypeName)
        {
            // Names containing PDFShowHelper always get null, so the generic overload falls back
            // to building T directly.
            if (TypeName.Contains("PDFShowHelper"))
                return null;
            Type t = null;
            string sAppDirectory = null;
            // Scans every DLL in the sibling folder named by Area and stops at the first assembly
            // defining the type; if the folder is missing, Directory.GetFiles throws.
            foreach (string fileName in Directory.GetFiles(GetApplicationStartupPath() + "\\..\\" + Area, "*.dll"))
            {
                sAppDirectory = fileName;
                if (sAppDirectory != null && File.Exists(sAppDirectory))
                {
                    // LoadFile loads each scanned file even when it holds no match, and loaded
                    // assemblies stay in the process.
                    Assembly pluginAssembly = Assembly.LoadFile(sAppDirectory);
                    t = pluginAssembly.GetType(TypeName);
                    if (t != null)
                    {
                        break;
                    }
                }
            }
            return t;
        }
        public T GetExtType<T>(string TypeName, object[] args = null)
        {
            Type t = GetExtType(TypeName);
            // The plug-in type must be assignable to T, or the cast throws InvalidCastException.
            if (t != null)
                return (T)Activator.CreateInstance(t, args);
            else
                return (T)Activator.CreateInstance(typeof(T), args);
        }
        /// <summary>
        /// Without a type name (the main program's splash, its dialogs, 024's KaiBiaoManage): a
        /// region plug-in's type of T's own full name when one defines it, else T, built with args.
        /// </summary>
        public T GetExtType<T>(object[] args = null)
        {
            return GetExtType<T>(typeof(T).FullName, args);
        }
        public bool IsShowH5 = false;
        public static TBContext Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new TBContext();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Clearing the cached URL makes the next PDFBaseUrl read search for a port again, starting
        /// at the new StartPort if one is given.
        /// </summary>
        public void ResetPDFBaseUrl(int? newStartPort = null)
        {
            _pdfbaseurl = null;
            if (newStartPort.HasValue)
            {
                StartPort = newStartPort.Value;
            }
        }
        public string PDFBaseUrl
        {
            get
            {
                if (_pdfbaseurl == null)
                {
                    // The port is searched from StartPort up to StartPort + 10000, e.g. 30200 to
                    // 40200 by default, and cached until ResetPDFBaseUrl.
                    PDFBasePort = new TorveRex.Bizlogic.Common.PDFShowHelper().getAvaliablePort(StartPort, StartPort + 10000);
                    _pdfbaseurl = string.Format(@"http://127.0.0.1:{0}", PDFBasePort);
                }
                return _pdfbaseurl;
            }
        }
        public string SignatureInfo { get; set; }
        public string TemplateTmpPath { get; set; }
        public bool IsScanCode
        {
            get
            {
                // Always false.
                return false;
            }
        }

        private TBCABase m_CAContext = null;
        public TBCABase CAContext
        {
            get
            {
                if (m_CAContext == null)
                {
                    m_CAContext = new TBCABase();
                }
                return m_CAContext;
            }

        }
        private ProjectFileInfo m_ProjectFileInfo = null;
        public ProjectFileInfo ProjectFileInfo
        {
            get
            {
                if (m_ProjectFileInfo == null)
                {
                    Type t = null;
                    string sAppDirectory = null;
                    // Uses Application.StartupPath rather than GetApplicationStartupPath, so
                    // IsMock and BinPath have no effect on this lookup.
                    foreach (string fileName in Directory.GetFiles(Application.StartupPath + "\\..\\" + Area, "*.dll"))
                    {
                        sAppDirectory = fileName;
                        if (sAppDirectory != null && File.Exists(sAppDirectory))
                        {
                            Assembly pluginAssembly = Assembly.LoadFile(sAppDirectory);
                            // Looks for a region subclass named
                            // TorveRex.Bizlogic.<Area>.ProjectFileInfo.
                            string fullName = "TorveRex.Bizlogic."+Area+".ProjectFileInfo";
                            t = pluginAssembly.GetType(fullName);
                            if (t != null)
                            {
                                break;
                            }
                        }
                    }
                    if (t != null) m_ProjectFileInfo = Activator.CreateInstance(t) as ProjectFileInfo;
                    else m_ProjectFileInfo = new ProjectFileInfo();
                    // The "as" cast returns null when the found type does not derive from
                    // ProjectFileInfo; the base class is used in that case.
                    if (m_ProjectFileInfo == null) m_ProjectFileInfo = new ProjectFileInfo();
                    // Init runs once, on whichever instance was chosen, before it is cached.
                    m_ProjectFileInfo.Init(this);
                }
                return m_ProjectFileInfo;
            }
        }

        public virtual bool IsNewBQTool {
            // True when FrmHomeType is "1" or ThemeType is "7"; virtual so subclasses can widen
            // it.
            get { return "1".Equals(BasicDB.Instance.FrmHomeType) || "7".Equals(BasicDB.Instance.ThemeType); }
        }

        public delegate void ProcessHandler(ProcessEventArgs e);
        /// <summary>
        /// 启动进度条
        /// </summary>
        public event ProcessHandler InitProcessBar;

        /// <summary>
        /// 进度开始处理
        /// </summary>
        public event ProcessHandler DoProcess;
        /// <summary>
        /// 进度结束
        /// </summary>
        public event ProcessHandler ProcessEnd;
        /// <summary>
        /// 启动进度条
        /// </summary>
        /// <param name="message"></param>
        /// <param name="minVal"></param>
        /// batchMsg:批量进度条附加提示信息
        /// <param name="MaxVal"></param>
        /// finshState:处理进度结束后还原菜单栏状态
        /// <param name="processShowType">进度方向类型</param>
        public void FireInitProcessBar(string message, int minVal, int MaxVal, ProcessEventArgs.SowType processShowType = ProcessEventArgs.SowType.MainFrame, bool HideCloseBox = false, string batchMsg = "", Type finishState = null)
        {
            ProcessEventArgs e = new ProcessEventArgs();
            e.PorcessSowType = processShowType;
            // The message is passed as a resource key and looked up before it is sent.
            e.Message = TorveRex.Bizlogic.Common.ResourceCulture.GetString(message);
            e.BatchMessage = batchMsg;
            e.minVal = minVal;
            e.MaxVal = MaxVal;
            // The parameter is inverted, so the close box is shown by default.
            e.IsShowCloseBox = !HideCloseBox;
            if (InitProcessBar != null)
                InitProcessBar(e);
        }

        /// <summary>
        /// 进度处理
        /// </summary>
        /// <param name="message"></param>
        /// <param name="CurrentVal"></param>
        /// <param name="currentStep">当前执行到的4Proo活着进度的第几步，如果默认-1时,在4Pro界面不显示提示标题</param>
        /// <param name="state">是否显示提示标题</param>
        /// batchMsg:批量进度条附加提示信息
        public void FireDoProcess(string message, decimal CurrentVal, string batchMsg = "", int currentStep = -1, bool state = false)
        {
            ProcessEventArgs e = new ProcessEventArgs();
            // Convert.ToInt32 rounds to the nearest even number on .5, e.g. 2.5 becomes 2 and 3.5
            // becomes 4; it throws OverflowException outside the int range.
            e.CurrentVal = Convert.ToInt32(CurrentVal);
            e.Message = TorveRex.Bizlogic.Common.ResourceCulture.GetString(message);
            e.BatchMessage = batchMsg;
            e.CurrentStep = currentStep;
            e.State = state;
            if (DoProcess != null)
                DoProcess(e);
        }
        /// <summary>
        /// 进度结束
        /// </summary>
        public void FireProcessEnd()
        {
            // Sends an args object with all default values and MainFrame type.
            ProcessEventArgs e = new ProcessEventArgs();
            if (ProcessEnd != null)
                ProcessEnd(e);
        }
        public string OutMsgTipsInfo { get; set; }

        public TorveRex.Bizlogic.Entities.PrefectureInfo PrefectureInfo { get; set; }

        public TorveRex.Bizlogic.Entities.PrefecturePlatform PrefecturePlatformInfo { get; set; }
        public List<TorveRex.Bizlogic.Entities.DelayEntity> DelayConfig { get; set; }
        public virtual void InitDelayconfig() { }
        public string BinPath { get; set; }
        public bool IsMock { get; set; }
        public string GetApplicationStartupPath()
        {
            // In mock mode BinPath replaces the startup folder for plug-in scans and the history
            // INI.
            if (IsMock)
                return BinPath;
            else
                return System.Windows.Forms.Application.StartupPath;
        }
        public bool IsInitCef = false;

        #region 主程序调用的成员
        // Members that the main program (026) calls, written from its calls.

        /// <summary>The settings; the same object as BasicDB.Instance.</summary>
        public BasicDB BasicDB
        {
            get { return TorveRex.Bizlogic.@global.BasicDB.Instance; }
        }

        /// <summary>Names the property that changed.</summary>
        public class PropertyChangeArgs : EventArgs
        {
            public PropertyChangeArgs(string filedName)
            {
                FiledName = filedName;
            }

            public string FiledName { get; private set; }
        }

        /// <summary>
        /// Raised after ProjectFilePathName or one of the switches the main window's tool bar is
        /// bound to (IsOpened, IsNoZGYS, CanExpQD, IsNeedBZT, IsEnabled) changes.
        /// </summary>
        public event EventHandler<PropertyChangeArgs> PropertyChanging;

        private void FirePropertyChanging(string filedName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangeArgs(filedName));
        }

        /// <summary>Raised after IsOpened changes.</summary>
        public event EventHandler<PropertyChangeArgs> IsOpenChanged;

        private string m_ProjectFilePathName;
        /// <summary>The open project's file; setting another one raises PropertyChanging.</summary>
        public string ProjectFilePathName
        {
            get { return m_ProjectFilePathName; }
            set
            {
                if (m_ProjectFilePathName == value) return;
                m_ProjectFilePathName = value;
                FirePropertyChanging("ProjectFilePathName");
            }
        }

        private bool m_IsOpened;
        /// <summary>Whether a project is open; a change raises PropertyChanging and IsOpenChanged.</summary>
        public bool IsOpened
        {
            get { return m_IsOpened; }
            set
            {
                if (m_IsOpened == value) return;
                m_IsOpened = value;
                FirePropertyChanging("IsOpened");
                if (IsOpenChanged != null)
                    IsOpenChanged(this, new PropertyChangeArgs("IsOpened"));
            }
        }

        private bool m_IsNoZGYS;
        private bool m_CanExpQD;
        private bool m_IsNeedBZT;
        private bool m_IsEnabled;

        public bool IsNoZGYS
        {
            get { return m_IsNoZGYS; }
            set { if (m_IsNoZGYS == value) return; m_IsNoZGYS = value; FirePropertyChanging("IsNoZGYS"); }
        }

        public bool CanExpQD
        {
            get { return m_CanExpQD; }
            set { if (m_CanExpQD == value) return; m_CanExpQD = value; FirePropertyChanging("CanExpQD"); }
        }

        public bool IsNeedBZT
        {
            get { return m_IsNeedBZT; }
            set { if (m_IsNeedBZT == value) return; m_IsNeedBZT = value; FirePropertyChanging("IsNeedBZT"); }
        }

        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set { if (m_IsEnabled == value) return; m_IsEnabled = value; FirePropertyChanging("IsEnabled"); }
        }

        /// <summary>An image of the current theme (BasicDB.ThemeType), from the skin assembly; null when there is none.</summary>
        public System.Drawing.Image GetThemeResource(string imageName)
        {
            return ZaldaLio.Common.ResourceHelper.GetThemeResource(imageName, TorveRex.Bizlogic.@global.BasicDB.Instance.ThemeType);
        }

        /// <summary>The module windows and home-page themes the plug-ins offer, by module code and theme id (the main program fills them).</summary>
        public Dictionary<string, Type> FormTypelst = new Dictionary<string, Type>();
        public Dictionary<string, Type> ThemeTypelst = new Dictionary<string, Type>();

        /// <summary>Raised by fireUSBKeyChanged when a device was plugged in or out.</summary>
        public event EventHandler USBKeyChanged;

        public void fireUSBKeyChanged()
        {
            if (USBKeyChanged != null)
                USBKeyChanged(this, EventArgs.Empty);
        }

        /// <summary>The main window's pages.</summary>
        public enum PageType
        {
            WORK_SPACE,
            JYZX_GN
        }

        public delegate void WorksapceChangeEventHandle(object sender, PageType showPage);

        /// <summary>Raised by SwitchWorkspace with the page to show.</summary>
        public event WorksapceChangeEventHandle workspaceSwitched;

        public void SwitchWorkspace(object sender, PageType showPage)
        {
            if (workspaceSwitched != null)
                workspaceSwitched(sender, showPage);
        }

        /// <summary>How the program was started on a project (its command line).</summary>
        public enum OCType
        {
            None,
            Normal,
            Loadprj,
            read,
            DecompilePrj,
            NoSaveProject,
            New2019GenType
        }

        /// <summary>The steps of making a bid file, as ProcessEventArgs.CurrentStep carries them.</summary>
        public enum FinshState
        {
            OpenContruct,
            ConstructOk,
            Sign,
            Signed,
            Upload,
            End
        }

        public event EventHandler eventScreenCapture;
        public event EventHandler ShowTopPopMessageHandler;

        public string LoginToken { get; set; }
        public bool IfInterfaceFail { get; set; }
        public bool LoginInterfaceFail { get; set; }
        public bool IsValidVersion { get; set; }
        /// <summary>How the program was started on a project (Program.Main sets it from the command line).</summary>
        public OCType OpenModel { get; set; }

        /// <summary>
        /// The context the main program starts with: the process-wide Instance (made on the first
        /// call), so the splash and the plug-ins share it. Its temporary folder for the open
        /// project's files (TemplateTmpPath, which the region's OpenProject makes) is the work
        /// folder's tmp folder.
        /// </summary>
        public static TBContext CreateInstance()
        {
            if (string.IsNullOrEmpty(Instance.TemplateTmpPath))
                Instance.TemplateTmpPath = Instance.TemplatePath + "\\tmp\\";
            return Instance;
        }

        /// <summary>
        /// A "/new2019GenType /2019genbidfile id zbFile prjFile" start: the id of the bid file to
        /// make and the tender file it is made from (the project is ProjectFilePathName).
        /// </summary>
        public string CreateGuid { get; set; }

        /// <summary>The serial number of the dongle the splash's CheckSoft found ("" when none).</summary>
        public string DogNum { get; set; }

        /// <summary>The notices of the platform (Service_Platform.GetBqbkinformationList), read by the splash for the home desks.</summary>
        public List<TorveRex.Bizlogic.Entities.BqbkInfomation> bqbkList { get; set; }

        /// <summary>
        /// The configured delay of a step (the splash passes its type name and the step's message):
        /// OptimizationHelper.RanSleepByConfig with no progress message, in force as written there.
        /// </summary>
        public void PerDelay(string TypeName, string FuncName)
        {
            TorveRex.Bizlogic.Helper.OptimizationHelper.RanSleepByConfig(TypeName, FuncName, null, this);
        }

        /// <summary>The VIP products of all regions, as the login server lists them (Service_LoginPro.GetAllAreaVipList) or the cache holds them.</summary>
        public List<TorveRex.Bizlogic.EntityPro.VipProductInfo> AllVipProduct { get; set; }
        public string ZbFilePathName { get; set; }

        /// <summary>The main window's left tool bar and top message label, for the modules.</summary>
        public Control navToolLeft { get; set; }
        public Control lblTopPanMsg { get; set; }

        /// <summary>Whether the user chose the CA mode (NoSelected until asked).</summary>
        public BasicDB.CAModeSelected IsSelectedEntity { get; set; }

        /// <summary>
        /// The theme configuration the splash reads from the region's theme resource; until one is
        /// read, a configuration that restyles nothing.
        /// </summary>
        public AlvorioCtlDSkin.Entities.ThemeConfig ThemeConfig { get; set; } = new AlvorioCtlDSkin.Entities.ThemeConfig();

        /// <summary>The version the main windows show ("v" + it) and the splash reports.</summary>
        public string GetTitle()
        {
            return BasicDB.BanBenHao;
        }

        /// <summary>
        /// Writes ControlPage.html, the page the file viewers load (EpHtmlPath), afresh from the
        /// resources on every start (026's splash and Install), as 027's Program.GenControlHtml:
        /// each PDFCtr_obj event script of the page is replaced by the PDF9 resource.
        /// </summary>
        public void GenControlHtml()
        {
            string ControlHtmlPath = EpHtmlPath + "ControlPage.html";
            TorveRex.Bizlogic.Common.FileOpi.Delete(ControlHtmlPath);
            string ControlPageString = Properties.Resources.ControlPage;
            string PdfResourceString = Properties.Resources.ResourceManager.GetString("PDF9");
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("<script language=\"javascript\" for=\"PDFCtr_obj\" event[\\s\\S]*?</script>",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            ControlPageString = r.Replace(ControlPageString, PdfResourceString);
            File.WriteAllText(ControlHtmlPath, ControlPageString, Encoding.UTF8);
        }
        #endregion

        #region 027's credit-material pages
        // Members that 027's ZDYZiLiaoInfo and GetHuiYuanInfo call, written from their calls.

        /// <summary>The bidder's unit (the name on its CA certificate; "none" when the key names none).</summary>
        public string TBDW { get; set; }

        /// <summary>The page the context shows (it is refreshed once the credit data is fetched).</summary>
        public IPageForm CurrentBaseForm { get; set; }

        private TorveRex.Bizlogic.Helper.FileViewHelper m_HyZhiLiaoManage;
        /// <summary>The member library's scan files: whether they can be downloaded, and their download.</summary>
        public TorveRex.Bizlogic.Helper.FileViewHelper HyZhiLiaoManage
        {
            get
            {
                if (m_HyZhiLiaoManage == null)
                    m_HyZhiLiaoManage = new TorveRex.Bizlogic.Helper.FileViewHelper();
                return m_HyZhiLiaoManage;
            }
        }

        /// <summary>The file operations (copies that report their progress).</summary>
        public TorveRex.Bizlogic.Common.FileOpi FileOpi
        {
            get { return TorveRex.Bizlogic.Common.FileOpi.Instance; }
        }

        /// <summary>
        /// The work folder of the open project's files, ending in a backslash (TemplateTmpPath when
        /// one is set, else TemplatePath); made when missing.
        /// </summary>
        public string GetTemplatePath()
        {
            string path = !string.IsNullOrEmpty(TemplateTmpPath) ? TemplateTmpPath : TemplatePath;
            if (!path.EndsWith("\\") && !path.EndsWith("/"))
                path += "\\";
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Copies the form pages' style sheets and scripts (the EpHtml folder: form.css,
        /// form_print.css, form.js, dtPicker) into the work folder, so that the pages written there
        /// find them; files already there are kept.
        /// </summary>
        public void CopyTempCtyle()
        {
            string source = Application.StartupPath + "\\EpHtml";
            if (!Directory.Exists(source))
                return;
            string target = GetTemplatePath();
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string dest = target + file.Substring(source.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                if (!File.Exists(dest))
                    File.Copy(file, dest);
            }
        }
        #endregion

        #region 024's pages
        // Members that 024's plug-in pages call, written from those calls.

        /// <summary>
        /// The region's bill-of-quantities handler that the 清标 tool (ZtbQingBiaoProxy) runs for the
        /// bill conversion and checks; empty for the older mode, in which the pages load the region's
        /// own QDPDFWriterDlg.dll and Alvorio.PingBiao.QingBiao.dll.
        /// </summary>
        public string QDHandAreaPath { get; set; } = "";

        /// <summary>Starts a progress bar from 0 to 100 in the main window.</summary>
        public void FireInitProcessBar(string message)
        {
            FireInitProcessBar(message, 0, 100);
        }

        private string m_TemplatePath;
        /// <summary>
        /// The open project's work folder: its database (Project.db3) and its saveData folder of
        /// node files; unless set, the Template folder in the program's FileTemp folder (not the
        /// Template folder beside the program, whose Template.db3 the credit-material printer reads:
        /// opening a project empties the work folder).
        /// </summary>
        public string TemplatePath
        {
            get { return string.IsNullOrEmpty(m_TemplatePath) ? GetApplicationStartupPath() + "\\FileTemp\\Template" : m_TemplatePath; }
            set { m_TemplatePath = value; }
        }

        /// <summary>The folder of the bid files made from the open project (in its work folder).</summary>
        public string TemplateSavaPath
        {
            get { return TemplatePath + "\\TBFile"; }
        }

        /// <summary>The folder a project file is unpacked into before it is opened (in the program's FileTemp folder, as a tender's).</summary>
        public string FileTmpPath
        {
            get { return GetApplicationStartupPath() + "\\FileTemp\\Project"; }
        }

        /// <summary>The zip packer of the project files.</summary>
        public TorveRex.Bizlogic.Common.ZipFile ZipFile
        {
            get { return TorveRex.Bizlogic.Common.ZipFile.Instance; }
        }

        /// <summary>The region of the open project (its ProjectInfor.AreaName); "" when none is open.</summary>
        public string DQInfo
        {
            get
            {
                TorveRex.Bizlogic.Entities.ProjectInfor p = ProjectFileInfo.CurrentProject;
                return p == null || p.AreaName == null ? "" : p.AreaName;
            }
        }

        /// <summary>Writes a new, empty project database (the template's tables) at path.</summary>
        public void CopyTemplateDB(string path)
        {
            TorveRex.Bizlogic.@global.ProjectDB.CreateTemplate(path);
        }

        private TalmeLiaContext m_TalmeLiaContext;
        /// <summary>The link to the program that started this one to make a bid file (OCType.NoSaveProject).</summary>
        public TalmeLiaContext TalmeLiaContext
        {
            get
            {
                if (m_TalmeLiaContext == null)
                    m_TalmeLiaContext = new TalmeLiaContext(this);
                return m_TalmeLiaContext;
            }
        }

        /// <summary>The steps of work on a project that ProjectFileInfo.GenProjectInfoLog records.</summary>
        public enum OperateStep
        {
            None,
            CheckEnd
        }
        #endregion

        #region 026's home desks
        /// <summary>The modules of the region's applications (the tabbed home window's desk sets it).</summary>
        public List<ZaldaLio.Common.Entity.EpModule> AllModuleList { get; set; } = new List<ZaldaLio.Common.Entity.EpModule>();

        /// <summary>The modules the desk shows as tiles: the region's applications in use.</summary>
        public List<ZaldaLio.Common.Entity.EpModule> ConfigModuleList { get; set; } = new List<ZaldaLio.Common.Entity.EpModule>();

        /// <summary>Whether the project file tool goes by the name the settings give it (BasicDB.ZfTBTool).</summary>
        public bool ShowZfTBTool
        {
            get { return !string.IsNullOrEmpty(BasicDB.Instance.ZfTBTool); }
        }

        /// <summary>
        /// Lets the region fill the version label of a home window itself (true when it did). The
        /// main program's own context fills nothing: the window then writes its own title.
        /// </summary>
        public bool ChageFormBasicInfo(Control lblVersion)
        {
            return false;
        }

        /// <summary>
        /// The region's own title for the home windows; "" (the main program's own context has
        /// none): the window then builds its title from the project name and the version.
        /// </summary>
        public string ChangeTitle()
        {
            return "";
        }
        #endregion

        #region 026's advanced home windows (frmHomePro, frmHomeTab)
        // Members their commands call, written from those calls.

        /// <summary>The program's temporary folder (start folder\Temp), emptied when it closes.</summary>
        public string TempPath
        {
            get { return GetApplicationStartupPath() + "\\" + TEMP_SPACE_2; }
        }

        /// <summary>Closes the open project: no project, nothing open (the tool bar follows IsOpened).</summary>
        public void CloseProject()
        {
            ProjectFilePathName = "";
            IsOpened = false;
        }

        /// <summary>The title of the open project's tab: the project file's name.</summary>
        public string GetOpenProjectTabName()
        {
            return string.IsNullOrEmpty(ProjectFilePathName) ? "" : Path.GetFileNameWithoutExtension(ProjectFilePathName);
        }

        /// <summary>An image of the theme given ("" for the current theme, BasicDB.ThemeType).</summary>
        public System.Drawing.Image GetThemeResource(string imageName, string themeType)
        {
            return string.IsNullOrEmpty(themeType) ? GetThemeResource(imageName) : ZaldaLio.Common.ResourceHelper.GetThemeResource(imageName, themeType);
        }

        private LoginManage m_LoginManage;

        /// <summary>How the user logs in (which CA the region's login uses).</summary>
        public LoginManage LoginManage
        {
            get
            {
                if (m_LoginManage == null)
                    m_LoginManage = new LoginManage();
                return m_LoginManage;
            }
        }
        #endregion

        #region 主程序启动时调用的成员 (026's splash: the licence, dongle and progress members)
        // The licence of the program and of its dongle: the first commit holds no source for their
        // values (no licence file, no key, no dongle description), so they grant nothing: no
        // licence date (the splash's CheckSoft then finds the program lapsed), a dongle wanted but
        // no dongle module or number known, and the dongle's own validity checked.

        /// <summary>The date the program's licence runs to; with no licence none, so the earliest date.</summary>
        public virtual string GetTime()
        {
            return DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>What CheckSoft tells the user when the licence date has passed.</summary>
        public virtual string GetTips()
        {
            return "软件已失效，请联系我们！";
        }

        /// <summary>Whether the program runs only with its dongle plugged in.</summary>
        public virtual bool IsNeedDog()
        {
            return true;
        }

        /// <summary>The number of the dongle the licence names; none without a licence.</summary>
        public virtual string GetDogNum()
        {
            return "";
        }

        /// <summary>The description of the region's Sense5 dongle module (VIDPID, Serial_number, …); null: none is known.</summary>
        public virtual Dictionary<string, string> GetSense5Module()
        {
            return null;
        }

        /// <summary>Whether the dongle's own validity date is checked as well.</summary>
        public virtual bool IsNeedCheckYXQ()
        {
            return true;
        }
        #endregion

        #region 主程序首页窗口调用的成员 (026's home windows frmHome, frmHomePro, frmHomeTab: the project and the window's texts)
        /// <summary>
        /// Saves the open project (ProjectFileInfo.SaveProject into ProjectFilePathName);
        /// <paramref name="isAutoSave"/> says whether the timer asks. With no project open there is
        /// nothing to save. Whether it was saved (the home windows stop closing when not).
        /// </summary>
        public virtual bool SaveProject(bool isAutoSave)
        {
            if (!IsOpened || string.IsNullOrEmpty(ProjectFilePathName))
                return true;
            return ProjectFileInfo.SaveProject(ProjectFilePathName, isAutoSave);
        }

        /// <summary>Whether the embedded browser's cache folder (CefCachePath) is emptied when the program closes: when the browser ran.</summary>
        public bool IsNeedClearCefCache
        {
            get { return IsInitCef; }
        }

        /// <summary>The embedded browser's cache folder (start folder\CefCache).</summary>
        public string CefCachePath
        {
            get { return GetApplicationStartupPath() + "\\CefCache"; }
        }

        private TorveRex.Bizlogic.Common.ZtbCaExternalProxy m_ZtbCaExternalProxy;
        /// <summary>The CA proxy the home windows read the key's certificate through (frmHomePro's key check).</summary>
        public TorveRex.Bizlogic.Common.ZtbCaExternalProxy ZtbCaExternalProxy
        {
            get
            {
                if (m_ZtbCaExternalProxy == null)
                    m_ZtbCaExternalProxy = new TorveRex.Bizlogic.Common.ZtbCaExternalProxy();
                return m_ZtbCaExternalProxy;
            }
        }

        /// <summary>The program's name on the welcome page ("欢迎使用" + it): BasicDB.ProjectName.</summary>
        public virtual string GetWelcomeProjectName()
        {
            return BasicDB.ProjectName;
        }
        #endregion

        #region The bid-file page (TorveRex.UI.GenBiaoShu / 024's GenTouBiaoFile)
        private global.BiaoShuManage m_BiaoShuManage;
        /// <summary>Makes the bid file's XML from the open project (the region's type of it when its plug-in has one).</summary>
        public global.BiaoShuManage BiaoShuManage
        {
            get
            {
                if (m_BiaoShuManage == null)
                    m_BiaoShuManage = GetExtType<global.BiaoShuManage>(new object[] { this });
                return m_BiaoShuManage;
            }
        }

        /// <summary>
        /// The CA type of the keys whose seal is put on the file itself (the sealed file, not the
        /// viewer's copy, is kept); the parts name no such type: none unless set.
        /// </summary>
        public string ZZCAType { get; set; }

        /// <summary>The work folder a bid file just made is opened in to be checked.</summary>
        public string TemplateTmpKBPath
        {
            get { return GetTemplatePath() + "KB"; }
        }
        #endregion

        #region 024's GenTouBiaoFile: the key
        /// <summary>Whether the bid file being made has a CA key's certificate (then it is also encrypted).</summary>
        public bool IsHaveCAZhengShu { get; set; }
        #endregion

        #region 主程序的错误报告 (026's Program.DealException: the version the error report names)
        /// <summary>
        /// The program's version as the error report names it (SysName V MainVersion\SubVersion):
        /// the version number of the region database (BanBenHao, the one the splash and the about
        /// box show) and the program file's own version.
        /// </summary>
        public ProgramVersion VersionInfo
        {
            get { return new ProgramVersion { MainVersion = BasicDB.BanBenHao, SubVersion = Application.ProductVersion }; }
        }

        public class ProgramVersion
        {
            public string MainVersion { get; set; }
            public string SubVersion { get; set; }
        }
        #endregion
    }
}
