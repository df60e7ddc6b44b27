/*
 * Hosts the application's main window, which shows a welcome view, swaps module forms into
 * mainPanel, and keeps toolbar items, the title text and the current-project label in step with a
 * shared TBContext whose events the constructor subscribes to. Long operations report through
 * TBContext's InitProcessBar, DoProcess and ProcessEnd events. The first records a display kind in
 * currentShowType and opens a matching progress window or status strip. The other two branch on
 * that recorded kind to update and then close it, so the three must arrive in that order. Timers
 * drive auto-save with rotating backup copies, a save reminder, a periodic check that can close
 * the window, and the save animation. Closing passes through a busy check, a confirmation and an
 * optional save before ExitApplication clears temporary folders.
 */
using DSkin.DirectUI;
using AlvorioCtlDSkin.Common;
using AlvorioCtlDSkin.Controls;
using static AlvorioCtlDSkin.Entities.ThemeEntity;
using TorveRex._config;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using static TorveRex.Bizlogic.Golobal;
using TorveRex.Bizlogic.Profile;
using TorveRex.Properties;
using LorroLin;
using ZaldaLio.Common;
using ZaldaLio.Common.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZaldaLio.Common.BaseForm;
using ElnoLia;

namespace TorveRex
{
    public partial class frmHome : frmHomeBase
    {
        private bool visibleSS;
        private string currentProjectPath;
        private TBContext tbContext;
        /// <summary>
        /// Maps a TBContext property name, with its braces stripped, to the toolbar items bound to
        /// it. InitBind builds it and TBContext_PropertyChanging reads it; that handler checks the
        /// map for null before use.
        /// </summary>
        private Dictionary<string, Collection<NavBindInfo>> navbindLst;

        /// <summary>
        /// Pairs a skin button with a bound property name and a bound value, in the same shape as
        /// NavBindInfo.
        /// </summary>
        private class MenuBindInfo
        {
            private DSkin.Controls.DSkinButton menuItemValue;
            private string BindPropValue;
            private string BindValueValue;

            public DSkin.Controls.DSkinButton menuItem
            {
                get { return this.menuItemValue; }
                set { this.menuItemValue = value; }
            }

            public string BindProp
            {
                get { return this.BindPropValue; }
                set { this.BindPropValue = value; }
            }

            public string BindValue
            {
                get { return this.BindValueValue; }
                set { this.BindValueValue = value; }
            }
        }
        /// <summary>
        /// One binding recorded by InitBind: the toolbar item, which of its properties the binding
        /// drives (Visible or Enabled), and the TBContext property name it follows.
        /// </summary>
        private class NavBindInfo
        {
            private DSkin.DirectUI.DuiBaseControl toolItemValue;
            private string BindPropValue;
            private string BindValueValue;

            public DSkin.DirectUI.DuiBaseControl toolItem
            {
                get { return this.toolItemValue; }
                set { this.toolItemValue = value; }
            }

            public string BindProp
            {
                get { return this.BindPropValue; }
                set { this.BindPropValue = value; }
            }

            public string BindValue
            {
                get { return this.BindValueValue; }
                set { this.BindValueValue = value; }
            }
        }
        /// <summary>
        /// Number of one-second ticks closeProcessInfoTimer lets pass before it hides pnlProcess.
        /// </summary>
        int closeCount = 0;
        private System.Windows.Forms.ToolStripStatusLabel tsslblStatus;
        private System.Windows.Forms.ToolStripStatusLabel tsslblCurrentStep;
        private System.Windows.Forms.ToolStripStatusLabel tsslabelCompany;
        private LorroLin.frmProcess processfrm;
        private LorroLin.frmProcessIndicator processIndicator;
        private LorroLin.frmProcessStep processStep;
        private AlvorioCtlDSkin.Controls.ProcessState processState;
        /// <summary>
        /// Display kind recorded by TBContext_InitProcessBar. TBContext_DoProcess and
        /// TBContext_ProcessEnd branch on it, so it decides which progress window later events
        /// update and close.
        /// </summary>
        private ProcessEventArgs.SowType currentShowType;
        /// <summary>
        /// True while an operation is shown as running; an automatic save is skipped and closing
        /// the window is refused while it is set.
        /// </summary>
        protected bool IsBusy = false;
        /// <summary>
        /// Overlay shown while a multi-step progress window is open; ShowMaskLayer creates at most
        /// one at a time.
        /// </summary>
        private LorroLin.frmProcessIndicator maskLayer;
        /// <summary>
        /// Whether ExitApplication saves the project. It stays true unless the user answers no to
        /// the save question in frmHome_FormClosing.
        /// </summary>
        private bool IsSaveProject = true;
        public BaseForm CurrentMainForm;
        public BaseForm CurrentHomePage;
        public BaseForm TopRightPanelPage;
        public Alvorio.CtlSkin.EpTabControl tabControl;
        /// <summary>
        /// Windows device-change notification, sent for example when a USB device is plugged in or
        /// removed.
        /// </summary>
        public const int WM_DEVICECHANGE = 537;
        public const int WM_USERDETECTION = 1031;
        /// <summary>
        /// Set to WM_USERDETECTION when that message arrives, so that frmHome_FormClosing lets the
        /// window close without prompts.
        /// </summary>
        private int ReceiveParm = 0;
        private DSkin.Controls.DSkinPanel panWelcome;
        private DSkin.Controls.DSkinLabel lblWelcome;
        /// <summary>
        /// Frame counter for the save animation in timerPic_Tick, cycling from 0 to 23.
        /// </summary>
        private int imgIndex = 0;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerAutoSave;
        private System.Windows.Forms.Timer timerSaveTip;
        private System.Windows.Forms.Timer chkTimer;
        private System.Windows.Forms.Panel panTechSupport;
        private System.Windows.Forms.Timer timerPic;
        private System.Windows.Forms.Timer closeProcessInfoTimer;

        /// <summary>
        /// Creates the welcome panel and label before the designer code runs, so they exist for
        /// ShowWelcomeView and for the size handler.
        /// </summary>
        public frmHome()
        {
            this.IsSaveProject = true;
            this.panWelcome = new DSkin.Controls.DSkinPanel();
            this.lblWelcome = new DSkin.Controls.DSkinLabel();
            InitializeComponent();
            // The menu's tab pages open in mainPanel (OpenFormInTab); the base first looks for the
            // page among the tabs of its tab control, which this window keeps empty.
            this.tabControl = new Alvorio.CtlSkin.EpTabControl();
            this.Parent_TabControl = this.tabControl;
        }

        /// <summary>
        /// Main runtime constructor. Every call after the context is assigned reads TBContext, so
        /// that assignment must stay first. InitBind runs before the property events are subscribed
        /// and applies the starting toolbar state by calling the change handler itself.
        /// </summary>
        public frmHome(TBContext context) : this()
        {
            // In the designer there is no context, so all runtime setup is skipped.
            if (this.DesignMode) return;
            this.TBContext = context;
            // Without a theme entry in the config file, the top panel gets the built-in blue
            // background. ChangeDefaultStyle may replace it afterwards when a skin package is set.
            if (System.Configuration.ConfigurationManager.AppSettings["Them"] == null)
            {
                this.panelTop.BackgroundImage = global::ZaldaLio.Common.Properties.Resources.homeTopBg_blue;
            }

            SetFrmText("");
            this.ChangeDefaultStyle();
            // Turns off the runtime's cross-thread check for this form; the progress handlers
            // below still marshal to the UI thread through Invoke.
            CheckForIllegalCrossThreadCalls = false;
            // Workspace switches from the context go to ShowWorkSpace or ShowJYZX through
            // TBContext_workspaceSwitched.
            this.TBContext.workspaceSwitched += new TBContext.WorksapceChangeEventHandle(TBContext_workspaceSwitched);
            this.ShowJYZX();
            this.InitBind();

            // Property changes drive the toolbar bindings and the title, and IsOpened changes
            // drive the current-project label. The three process events drive the progress
            // display.
            this.TBContext.PropertyChanging += new EventHandler<TBContext.PropertyChangeArgs>(TBContext_PropertyChanging);
            this.TBContext.IsOpenChanged += new EventHandler<TBContext.PropertyChangeArgs>(TBContext_IsOpenChanged);
            this.TBContext.InitProcessBar += new TBContext.ProcessHandler(TBContext_InitProcessBar);
            this.TBContext.DoProcess += new TBContext.ProcessHandler(TBContext_DoProcess);
            this.TBContext.ProcessEnd += new TBContext.ProcessHandler(TBContext_ProcessEnd);
            // chkTimer_Tick runs every 300000 ms, that is five minutes, and closes the window when
            // the software check fails.
            this.chkTimer.Interval = 300000;
            this.chkTimer.Enabled = true;

            // The same config value serves as the resource key for both the window icon and the
            // top-left logo. The logo is flagged for display only when an image loads; otherwise
            // ifShowLogo keeps the value it already had.
            if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue("favicon.ico")))
            {
                Icon ico = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue("favicon.ico"));
                if (ico != null)
                {
                    this.Icon = ico;
                }
                Image image = ResourceHelper.getImageFromResource(AppSetting.ConfigGetValue("favicon.ico"));
                if (image != null)
                {
                    this.picLogo.BackgroundImage = image;
                    this.ifShowLogo = true;
                }
            }
            // The version label sits 5 px right of the logo when the logo shows, otherwise at x =
            // 10.
            this.picLogo.Visible = ifShowLogo;
            if (this.ifShowLogo)
            {
                this.lblVersion.Location = new Point(this.picLogo.Location.X + this.picLogo.Width + 5, this.lblVersion.Location.Y);
            }
            else
            {
                this.lblVersion.Location = new Point(10, this.lblVersion.Location.Y);
            }
            ComFunction.StartCefWebbrowser();
            ShowWelcomeView();
            // Owner-drawn, double-buffered painting reduces flicker while the many skin controls
            // redraw.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            ResourceCulture.SetUIChanges(this);
        }

        /// <summary>
        /// When no project path was given at startup, the first screen shown is the new-project
        /// module.
        /// </summary>
        private void frmHome_Shown(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.CurrentProjectPath))
            {
                this.OpenFormByModuleCode(Const.MenuCode_AddNewPrj, null);
            }
        }

        public bool VisibleSS
        {
            get { return this.visibleSS; }
            set { this.visibleSS = value; }
        }

        public string CurrentProjectPath
        {
            get { return this.currentProjectPath; }
            set { this.currentProjectPath = value; }
        }

        public TBContext TBContext
        {
            get { return this.tbContext; }
            set { this.tbContext = value; }
        }

        private void frm_Load(object sender, EventArgs e)
        {
            double sec = 0;
            // AutoSaveInterval is read in minutes. A missing, unparsable or zero value leaves sec
            // at 0, which falls back to 10.
            double.TryParse(ConfigurationManager.AppSettings["AutoSaveInterval"], out sec);
            if (sec == 0)
            {
                sec = 10;
            }
            // Minutes are converted to milliseconds, e.g. 10 × 60 × 1000 = 600000 ms.
            this.timerAutoSave.Interval =(int)(sec * 60 * 1000);
            this.timerAutoSave.Enabled = true;
            // The save reminder runs every 600000 ms (ten minutes), and only when the
            // function-type list contains this entry.
            if (this.TBContext.BasicDB.ExistsWeakenedFunctionType("定时保存提示"))
            {
                this.timerSaveTip.Interval = 600000;
                this.timerSaveTip.Enabled = true;
            }
            TBContext.eventScreenCapture += new EventHandler(TBContext_eventScreenCapture);
            // Runs the title update once by hand, because no property change has been raised yet.
            this.TBContext_PropertyChanging(this, new TBContext.PropertyChangeArgs("ProjectFilePathName"));
            this.TBContext.navToolLeft = this.lstLToolbar;
            // Both pages are loaded only when a home page was set.
            if (this.CurrentHomePage != null)
            {
                this.CurrentHomePage.ShowLoad();
                this.TopRightPanelPage.ShowLoad();
            }
            // Resize is wired here rather than in the designer, so it only fires after the form
            // has loaded.
            this.Resize += new EventHandler(frmHome_Resize);
        }

        private void TBContext_eventScreenCapture(object sender, EventArgs e)
        {
            this.ScreenCapture();
        }

        private void tsslabelCompany_Click(object sender, EventArgs e)
        {
            // Opens the configured website with the shell's default handler; nothing happens when
            // the setting is empty.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Website"]))
            {
                System.Diagnostics.Process.Start(ConfigurationManager.AppSettings["Website"]);
            }
        }

        /// <summary>
        /// Sets the caption from the project name, then fills lblVersion. If
        /// TBContext.ChageFormBasicInfo returns true, it has set the label itself and the method
        /// stops. Otherwise the label shows the context title, followed by an underscore, the
        /// repository file name and a suffix when a repository file exists.
        /// </summary>
        private void SetFrmText(string ProjectName)
        {
            this.Text = this.TBContext.BasicDB.ProjectName;
            if (this.TBContext.ChageFormBasicInfo(this.lblVersion))
            {
                return;
            }
            string versionText = "";
            if (this.TBContext != null)
            {
                versionText = this.TBContext.GetTitle();
            }
            string repositoryFile = ComFunction.GetRepositoryFile();
            if (!string.IsNullOrEmpty(repositoryFile))
            {
                versionText = versionText + "_" + repositoryFile + "库";
            }
            this.lblVersion.Text = versionText;
        }

        /// <summary>
        /// Collects bindings from the items of both toolbars. For each item whose Tag is an
        /// EpModule with binding text, it records a NavBindInfo under the bound property name. An
        /// item bound for both Visible and Enabled gets two entries, and items bound to the same
        /// name share one list.
        /// </summary>
        private void InitBind()
        {
            this.navbindLst = new Dictionary<string, Collection<NavBindInfo>>();
            // The queue holds only the top-level items; nothing is enqueued while dequeuing.
            Queue<DuiBaseControl> queue = new Queue<DuiBaseControl>();
            foreach (var btn in this.lstLToolbar.Items)
            {
                queue.Enqueue(btn);
            }
            foreach (var btn in this.lstRToolbar.Items)
            {
                queue.Enqueue(btn);
            }
            while (queue.Count > 0)
            {
                DuiBaseControl toolItem = queue.Dequeue();
                EpModule module = toolItem.Tag as EpModule;
                // Items without an EpModule tag are ignored.
                if (module != null)
                {
                    if (!string.IsNullOrEmpty(module.VisibleBindInfo))
                    {
                        // The binding text is written in braces, e.g. "{IsOpened}" becomes the key
                        // IsOpened, which matches the FiledName of a change event.
                        string BindValue = module.VisibleBindInfo.TrimEnd(new char[] { '}' }).TrimStart(new char[] { '{' });
                        if (!this.navbindLst.ContainsKey(BindValue))
                        {
                            Collection<NavBindInfo> lstBindInfo = new Collection<NavBindInfo>();
                            this.navbindLst.Add(BindValue, lstBindInfo);
                        }
                        NavBindInfo info = new NavBindInfo();
                        info.toolItem = toolItem;
                        info.BindProp = "Visible";
                        info.BindValue = BindValue;
                        this.navbindLst[BindValue].Add(info);
                    }
                    if (!string.IsNullOrEmpty(module.EnableBindInfo))
                    {
                        string BindValue = module.EnableBindInfo.TrimEnd(new char[] { '}' }).TrimStart(new char[] { '{' });
                        if (!this.navbindLst.ContainsKey(BindValue))
                        {
                            Collection<NavBindInfo> lstBindInfo = new Collection<NavBindInfo>();
                            this.navbindLst.Add(BindValue, lstBindInfo);
                        }
                        NavBindInfo info = new NavBindInfo();
                        info.toolItem = toolItem;
                        info.BindProp = "Enabled";
                        info.BindValue = BindValue;
                        this.navbindLst[BindValue].Add(info);
                    }
                }
            }
            // Applies every collected binding once by raising the change handler for each name.
            foreach (string item in this.navbindLst.Keys)
            {
                this.TBContext_PropertyChanging(this, new TBContext.PropertyChangeArgs(item));
            }
        }

        /// <summary>
        /// Refreshes the current-project label when IsOpened changes. A name of up to 25 characters
        /// sizes the label to its text; a longer one gets a fixed width of 390 px. The change
        /// button is placed 5 px right of the label.
        /// </summary>
        private void TBContext_IsOpenChanged(object sender, TBContext.PropertyChangeArgs e)
        {
            if (e.FiledName == "IsOpened")
            {
                this.lblCurBD.Text = this.TBContext.ProjectFileInfo.CurrentProject.GCMC;
                if (this.lblCurBD.Text.Length <= 25)
                {
                    this.lblCurBD.AutoSize = true;
                    this.btnChangeBD.Location = new Point(this.lblCurBD.Location.X + this.lblCurBD.Width + 5, this.btnChangeBD.Location.Y);
                    // The panel width is label + 10 + button when the change button shows,
                    // otherwise label + 5; e.g. a 200 px label with an 80 px button gives 290.
                    this.panelCurPrj.Width = this.btnChangeBD.Visible ? this.lblCurBD.Width + 10 + this.btnChangeBD.Width : this.lblCurBD.Width + 5;
                }
                else
                {
                    this.lblCurBD.Width = 390;
                    this.btnChangeBD.Location = new Point(this.lblCurBD.Location.X + this.lblCurBD.Width + 5, this.lblCurBD.Location.Y);
                    this.panelCurPrj.Width = this.btnChangeBD.Visible ? this.lblCurBD.Width + 10 + this.btnChangeBD.Width : this.lblCurBD.Width + 5;
                }
                this.dSkinToolTip1.SetToolTip(this.lblCurBD, ComFunction.CutToolTip(this.lblCurBD.Text));
                // Centres the panel horizontally in panelTop, e.g. (1280 − 290) / 2 = 495.
                this.panelCurPrj.Location = new Point((this.panelTop.Width - this.panelCurPrj.Width) / 2, this.panelCurPrj.Location.Y);
                // The project panel shows only while no project is open. When it hides, the
                // progress panel hides with it.
                this.panelCurPrj.Visible = !this.TBContext.IsOpened;               
                if (this.panelCurPrj.Visible == false)
                {
                    this.pnlProcess.Visible =  this.panelCurPrj.Visible;
                }
            }
        }

        /// <summary>
        /// Reacts to a TBContext property change. A change of ProjectFilePathName refreshes the
        /// title, and any name present in navbindLst re-applies its bindings.
        /// </summary>
        private void TBContext_PropertyChanging(object sender, TBContext.PropertyChangeArgs e)
        {
            if (e.FiledName == "ProjectFilePathName")
            {
                SetFrmText(this.TBContext.ProjectFilePathName);
            }
            if (this.navbindLst != null && this.navbindLst.ContainsKey(e.FiledName))
            {
                foreach (NavBindInfo bindinfo in this.navbindLst[e.FiledName])
                {
                    // Only these five names supply a value; for any other bound name, show stays
                    // false.
                    bool show = false;
                    if (e.FiledName == "IsOpened")
                    {
                        show = this.TBContext.IsOpened;
                    }
                    if (e.FiledName == "IsNoZGYS")
                    {
                        show = this.TBContext.IsNoZGYS;
                    }
                    if (e.FiledName == "CanExpQD")
                    {
                        show = this.TBContext.CanExpQD;
                    }
                    if (e.FiledName == "IsNeedBZT")
                    {
                        show = this.TBContext.IsNeedBZT;
                    }
                    if (e.FiledName == "IsEnabled")
                    {
                        show = this.TBContext.IsEnabled;
                    }
                    // Only bindings whose BindProp is Visible change the item in this loop.
                    if (bindinfo.BindProp == "Visible")
                    {
                        bindinfo.toolItem.Visible = show;
                    }
              }
            }
        }

        #region About Process Show
        /// <summary>
        /// Starts displaying a long operation in the form chosen by e.PorcessSowType. It may be
        /// called from any thread; off the UI thread it re-invokes itself synchronously through
        /// Invoke. Each window-based kind first closes an earlier window of its own kind, then
        /// opens a new one and disables this form until TBContext_ProcessEnd re-enables it.
        /// </summary>
        private void TBContext_InitProcessBar(ProcessEventArgs e)
        {
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler ph = new TBContext.ProcessHandler(TBContext_InitProcessBar);
                this.Invoke(ph, new object[] { e });
            }
            else
            {
                // The kind is stored before branching; two branches below overwrite it to redirect
                // later updates.
                currentShowType = e.PorcessSowType;
                // Text kind: an animated status strip in pnlProcess. Its Tag keeps the starting
                // message, which TBContext_ProcessEnd checks to decide whether to show the save
                // time.
                if (e.PorcessSowType == ProcessEventArgs.SowType.Text)
                {
                    this.IsBusy = true;
                    this.pnlProcess.Visible = true;
                    this.timerPic.Enabled = true;
                    this.timerPic.Start();
                    this.lblProcessInfo.Text = e.Message;
                    this.lblProcessInfo.Tag = e.Message;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.TextAndProcessBar)
                {
                    // If a step-state window is already open and this request carries a finish
                    // state, no new window opens; later progress is routed to the open step-state
                    // window instead.
                    if (processState != null && e.FinshState != null)
                    {
                        currentShowType = ProcessEventArgs.SowType.VistaProcessBarGif;
                        return;
                    }
                    this.IsBusy = true;
                    this.pnlProcess.Visible = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                    }
                    this.processfrm = new LorroLin.frmProcess();
                    this.processfrm.Title = e.Message;
                    this.processfrm.BatchMessage = e.BatchMessage;
                    this.processfrm.Minimum = e.minVal;
                    this.processfrm.Maximum = e.MaxVal;
                    this.processfrm.IsShowCloseBox = e.IsShowCloseBox;
                    this.processfrm.ShowInTaskbar = false;
                    this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                    this.processfrm.Show();
                    // Disabling the main form keeps the user out of it while the progress window
                    // is open.
                    this.Enabled = false;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.VistaProcessBar)
                {
                    this.IsBusy = true;
                    this.pnlProcess.Visible = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                    }
                    this.processfrm = new LorroLin.frmProcess();
                    this.processfrm.Title = e.Message;
                    this.processfrm.TopMost = true;
                    this.processfrm.ShowInTaskbar = false;
                    this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                    // Marquee style shows activity without a value range, so only the message
                    // changes in TBContext_DoProcess.
                    this.processfrm.Style = ProgressBarStyle.Marquee;
                    this.processfrm.Show();
                    this.Enabled = false;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.VistaProcessBarGif)
                {
                    // A step-state window owned by this form; e.FinshState supplies the state it
                    // finishes in.
                    this.IsBusy = true;
                    this.processState = new ProcessState();
                    this.processState.Title = e.Message;
                    this.processState.FinshState = e.FinshState;
                    this.processState.Show(this);
                    this.Enabled = false;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.BatchChangeFormData)
                {
                    this.IsBusy = true;
                    this.pnlProcess.Visible = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                    }
                    this.processfrm = new LorroLin.frmProcess();
                    this.processfrm.Title = e.Message;
                    this.processfrm.BatchMessage = e.BatchMessage;
                    this.processfrm.Minimum = e.minVal;
                    this.processfrm.Maximum = e.MaxVal;
                    this.processfrm.IsShowCloseBox = e.IsShowCloseBox;
                    this.processfrm.TopMost = true;
                    this.processfrm.ShowInTaskbar = false;
                    this.processfrm.StartPosition = FormStartPosition.CenterScreen;              
                    this.processfrm.Show();
                    this.Enabled = false;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.TextAndShowImg)
                {
                    this.IsBusy = true;
                    if (this.processIndicator != null)
                    {
                        this.processIndicator.Close();
                        this.processIndicator = null;
                    }
                    // A fresh indicator is tied to this form through ParentFrm, and the form is
                    // disabled until TBContext_ProcessEnd closes it.
                    this.processIndicator = new frmProcessIndicator();
                    this.processIndicator.Message = e.Message;
                    this.processIndicator.ParentFrm = this;
                    this.processIndicator.Show();
                    this.Enabled = false;
                }
                else if (e.PorcessSowType == ProcessEventArgs.SowType.MultiSetpBar)
                {
                    // Without this feature entry, the multi-step view is skipped and the operation
                    // is tracked as the Text kind, though pnlProcess is not made visible here.
                    if (!TBContext.BasicDB.ExistsWeakenedFunctionType("导出投标文件进度条"))
                    {
                        currentShowType = ProcessEventArgs.SowType.Text;
                        return;
                    }
                    this.IsBusy = true;
                    if (this.processStep != null)
                    {
                        this.processStep.Close();
                        this.processStep = null;
                    }
                    // Unlike the other kinds, this one covers the form with the mask layer instead
                    // of disabling it; TBContext_ProcessEnd hides the layer again.
                    this.ShowMaskLayer();
                    this.processStep = new frmProcessStep();
                    this.processStep.frmHomeBase = this;
                       
                    this.processStep.TopMost = true;
                    this.processStep.Title = e.Message;
                    this.processStep.Message = e.BatchMessage;

                    this.processStep.Show();
                }
            }
        }

        /// <summary>
        /// Pushes one progress update to whatever TBContext_InitProcessBar opened, chosen by
        /// currentShowType. If the matching window no longer exists, the update is dropped.
        /// </summary>
        private void TBContext_DoProcess(ProcessEventArgs e)
        {
                // Pending window messages are processed first, so the UI can repaint between
                // updates sent during a long operation.
                Application.DoEvents();
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler ph = new TBContext.ProcessHandler(TBContext_DoProcess);
                this.Invoke(ph, new object[] { e });
            }
            else
            {
                if (currentShowType == ProcessEventArgs.SowType.Text)
                {
                    this.IsBusy = true;
                    this.lblProcessInfo.Text = e.Message;
                }
                else if (currentShowType == ProcessEventArgs.SowType.TextAndProcessBar)
                {
                    {
                        this.IsBusy = true;
                        if (this.processfrm != null)
                        {
                            // The first update (value 0) supplies the title when the window was
                            // opened without one.
                            if (e.CurrentVal == 0 && string.IsNullOrEmpty(this.processfrm.Title))
                            {
                                this.processfrm.Title = e.Message;
                            }
                            this.processfrm.Message = e.Message;
                            this.processfrm.BatchMessage = e.BatchMessage;
                            this.processfrm.CurrentValue = e.CurrentVal;
                        }
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.VistaProcessBar)
                {
                    this.IsBusy = true;
                    if (this.processfrm != null)
                    {

                        this.processfrm.Message = e.Message;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.VistaProcessBarGif)
                {
                    this.IsBusy = true;
                    if (this.processState != null)
                    {
                        // Steps are compared with the numeric values of the context's finish-state
                        // enum.
                        if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.Signed))
                        {
                            this.processState.TopMost = true;
                        }
                        if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.Sign))
                        {
                            this.processState.TopMost = false;//签章和取消签章的操作，这里设置一下TopMost，部分电脑签章程序，调用dll提示窗体会被遮住
                        }
                        this.processState.State = e.State;
                        this.processState.CurrentStep = e.CurrentStep;
                        this.processState.Percent = e.CurrentVal;
                        this.processState.Msg = e.Message;
                        // Process redraws the step-state window with the state, step, percent and
                        // message just set.
                        this.processState.Process();
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.BatchChangeFormData)
                {
                    this.IsBusy = true;
                    if (this.processfrm != null)
                    {
                        if (e.CurrentVal == 0 && string.IsNullOrEmpty(this.processfrm.Title))
                        {
                            this.processfrm.Title = e.Message;
                        }
                        this.processfrm.Message = e.Message;
                        this.processfrm.BatchMessage = e.BatchMessage;
                        this.processfrm.CurrentValue = e.CurrentVal;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.TextAndShowImg)
                {
                    this.IsBusy = true;
                    if (this.processIndicator != null)
                    {

                        this.processIndicator.Message = e.Message;

                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.MultiSetpBar)
                {
                    this.IsBusy = true;
                    if (this.processStep != null)
                    {
                        this.processStep.Message = e.Message;
                        // Process redraws the multi-step window with the new message.
                        this.processStep.Process();
                    }
                }
            }
        }
        /// <summary>
        /// Escapes regular-expression metacharacters with a backslash, so a project name can be
        /// matched literally. The backslash is escaped first so that the backslashes added later
        /// are not doubled; e.g. a(1)+ becomes a\(1\)\+.
        /// </summary>
        public string ReplaceRegSymbol(string prjName)
        {
            string[] syArray = new string[] { "\\", "+", "*", "?", "[", "^", "]", "$", "(", ")", "{", "}"};
            foreach (string sy in syArray)
            {
                prjName = prjName.Replace(sy, "\\" + sy);
            }
            return prjName;
        }
        /// <summary>
        /// Ends the display opened by TBContext_InitProcessBar, chosen by currentShowType. Each
        /// branch clears IsBusy. The window-based kinds close their window and re-enable the form
        /// only when that window still exists.
        /// </summary>
        private void TBContext_ProcessEnd(ProcessEventArgs e)
        {
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler ph = new TBContext.ProcessHandler(TBContext_ProcessEnd);
                this.Invoke(ph, new object[] { e });
            }
            else
            {
                if (currentShowType == ProcessEventArgs.SowType.Text)
                {
                    this.IsBusy = false;
                    // After a save, the status shows the newest write time among backup files
                    // named project name + digits + extension in the backup folder. A fixed early
                    // date is the starting floor when no file matches.
                    if (this.lblProcessInfo.Tag != null && this.lblProcessInfo.Tag.ToString() == "保存成功")
                    {
                        string Path = System.Windows.Forms.Application.StartupPath + StringSource.AlvorioTBFileBackUpPath;
                        string[] files = System.IO.Directory.GetFiles(Path);
                        string pro_name = this.TBContext.ProjectFileInfo.ProjectName;
                        DateTime dt_Prj = Convert.ToDateTime("2012-01-01");
                        foreach (string file in files)
                        {
                            Regex re = new Regex(ReplaceRegSymbol(pro_name)+@"\d+" + this.TBContext.BasicDB.ExtendFileName);
                            if (re.IsMatch(file))
                            {
                                FileInfo fi = new FileInfo(file);
                                if (fi.LastWriteTime > dt_Prj)
                                {
                                    dt_Prj = fi.LastWriteTime;
                                }
                            }
                        }
                        // With the overwrite-backup feature on, the current time is shown instead
                        // of a backup file's time.
                        if (this.TBContext.BasicDB.ExistsWeakenedFunctionType("覆盖备份"))
                        {
                            dt_Prj = DateTime.Now;
                        }
                        this.lblProcessInfo.Text = "保存成功      " + dt_Prj.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                        this.picProcessInfo.Image = global::TorveRex.Properties.Resources.saveSuccess;
                        this.closeCount = 3;
                    }
                    // With closeCount at 1 and a 1000 ms interval, the first tick lowers it to 0
                    // and the second hides pnlProcess, so the status stays for about two seconds.
                    this.closeCount = 1;
                    this.closeProcessInfoTimer.Start();
                    // The save animation stops, leaving the last frame or the success image in
                    // place.
                    this.timerPic.Enabled = false;
                    this.timerPic.Stop();
                    // Raises a change for IsShowQiaoFaq, so any toolbar items bound to that name
                    // are evaluated again.
                    this.TBContext_PropertyChanging(null, new TBContext.PropertyChangeArgs("IsShowQiaoFaq"));
                    
                }
                else if (currentShowType == ProcessEventArgs.SowType.TextAndProcessBar)
                {
                    this.IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled =  true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.VistaProcessBar)
                {
                    this.IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.VistaProcessBarGif)
                {
                    this.IsBusy = false;
                    if (this.processState != null)
                    {
                        this.processState.Close();
                        this.processState = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.BatchChangeFormData)
                {
                    this.IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.TextAndShowImg)
                {
                    this.IsBusy = false;
                    if (this.processIndicator != null)
                    {
                        this.processIndicator.Close();
                        this.processIndicator = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.MultiSetpBar)
                {
                    this.IsBusy = false;
                    if (this.processStep != null)
                    {
                        this.processStep.Close();
                        this.processStep = null;
                        // The mask layer from ShowMaskLayer is removed only when the multi-step
                        // window was still open.
                        this.HideMaskLayer();
                    }
                }
            }
        }

        #endregion About Process Show

        /// <summary>
        /// 定时保存项目
        /// </summary>
        public override void AutoSaveProject(object isAutoSave)
        {
            // Nothing is saved without project info, a file path or a current project. An
            // automatic save is also skipped while another operation is busy; a manual save goes
            // ahead regardless.
            if (this.TBContext.ProjectFileInfo == null)
                return;
            if (string.IsNullOrEmpty(this.TBContext.ProjectFilePathName))
                return;
            
            if ((bool)isAutoSave && this.IsBusy)
                return;

            if (this.TBContext.ProjectFileInfo.CurrentProject == null) return;

            try
            {
               
                // The left toolbar and IsBusy are held for the whole save. The finally block
                // restores both, clears the auto-save flag and fires ProcessEnd, even after an
                // exception or an early return.
                this.lstLToolbar.Enabled = false;
                this.IsBusy = true;
                this.TBContext.ProjectFileInfo.IsAutoSaveProject = (bool)isAutoSave;
                string fileName = this.TBContext.ProjectFilePathName;
                DirectoryOpi.Exists(Path.GetDirectoryName(fileName), true);
                string backPath = this.TBContext.GetApplicationStartupPath() + StringSource.AlvorioTBFileBackUpPath;
                DirectoryOpi.Exists(backPath, true);
                // Backup names are built from the backup folder and the project name; the numbered
                // slot names below extend this base.
                string backName = backPath + "\\" + this.TBContext.ProjectFileInfo.ProjectName;
                string strTemp = this.TBContext.BasicDB.ExtendFileName;

                // The success status is raised only after SaveProject returns, so a failed save
                // skips it and goes to the catch block.
                this.TBContext.SaveProject((bool)isAutoSave);

                // Opens the Text status with this message; TBContext_ProcessEnd recognises it
                // through the label Tag and shows the backup time.
                this.TBContext.FireInitProcessBar("保存成功", 0, 100, ProcessEventArgs.SowType.Text, false, "", null);
                // Unless the overwrite-backup feature is on, a copy of the saved file goes into
                // numbered backup slots. The loop stops at the first missing slot from 1 to 9.
                // When slots 1 to 9 all exist, slot 10, which uses a bracketed name, is taken if
                // it is missing. If slot 10 also exists, NewCount ends at 11.
                if (!this.TBContext.BasicDB.ExistsWeakenedFunctionType("覆盖备份"))
                {
                  
                        // If the project file is not on disk, no backup is made; the finally block
                        // still runs.
                        if (!File.Exists(fileName))
                            return;
                        int NewCount = 1;
                        for (; NewCount <= 10; NewCount++)
                        {
                            if (NewCount == 10)
                            {
                                if (File.Exists(backName + "[" + NewCount.ToString() + "^" + strTemp))
                                {
                                    continue;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (!File.Exists(backName + @"\修改影响导出大纲" + NewCount.ToString() + "^" + strTemp))
                            {
                                break;
                            }
                        }
                        // A NewCount from 1 to 9 copies into that free slot, and a NewCount of 10
                        // copies into the bracketed slot.
                        if (NewCount < 10)
                        {
                            if (File.Exists(fileName))
                            {
                                File.Copy(fileName, backName + @"\修改影响导出大纲" + NewCount.ToString() + "^" + strTemp);
                            }
                        }
                        else if (NewCount == 10)
                        {
                            if (File.Exists(fileName))
                            {
                                File.Copy(fileName, backName + "[" + NewCount.ToString() + "^" + strTemp);
                            }
                        }
                        else
                        {
                            // With every slot full (NewCount 11), slot 1 is deleted and slots 2 to
                            // 9 move down by one number.
                            string unSuccessFile = backName + @"\修改影响导出大纲" + 1.ToString() + "^" + strTemp;
                            ComFunction.SetFileAttributes(unSuccessFile);
                            File.Delete(unSuccessFile);
                            for (int i = 2; i < 10; i++)
                            {
                                if (File.Exists(backName + @"\修改影响导出大纲" + i.ToString() + "^" + strTemp))
                                {
                                    File.Move(backName + @"\修改影响导出大纲" + i.ToString() + "^" + strTemp, backName + @"\修改影响导出大纲" + (i - 1).ToString() + "^" + strTemp);
                                }
                            }
                            // The previous final copy is renamed to the second name, after any
                            // older file with that name is deleted, and the saved file becomes the
                            // new final copy.
                            if (File.Exists(backName + @"\最终导出大纲" + strTemp))
                            {
                                if (File.Exists(backName + @"\修改影响无法导出大纲" + strTemp))
                                {
                                    ComFunction.SetFileAttributes(backName + @"\修改影响无法导出大纲" + strTemp);
                                    File.Delete(backName + @"\修改影响无法导出大纲" + strTemp);
                                }
                                File.Move(backName + @"\最终导出大纲" + strTemp, backName + @"\修改影响无法导出大纲" + strTemp);
                            }
                            if (File.Exists(fileName))
                            {
                                File.Copy(fileName, backName + @"\最终导出大纲" + strTemp);
                            }
                        }                   
                }

                #region 提示备份
                // After an automatic save, the AutoSaveNotice setting, read once and then kept in
                // the field, decides whether the backup pop-up appears.
                if (isAutoSave != null && (bool)isAutoSave)
                {
                    if (string.IsNullOrEmpty(this.AutoSaveNotice))
                    {
                        this.AutoSaveNotice = ConfigurationManager.AppSettings["AutoSaveNotice"];
                    }
                    if (this.AutoSaveNotice == "自动备份提示")
                    {
                        this.PopFrm(this);
                                         
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Failures are logged and shown to the user; they do not propagate to the timer or
                // to the caller.
                Log.Error("保存项目失败", ex);
                MsgBox.ShowError("保存项目失败：" + ex.Message);
            }
            finally
            {
                // Resets the flag on every exit path, so the next save by any caller is treated as
                // manual unless it sets the flag again.
                this.TBContext.ProjectFileInfo.IsAutoSaveProject = false;
                this.IsBusy = false;
                this.TBContext.FireProcessEnd();
                this.lstLToolbar.Enabled = true;
            }
        }

        private delegate void PopFrmDlg(Control frm);

        /// <summary>
        /// Shows the backup notice window for the given home form. When called off the UI thread,
        /// it marshals the call through mainPanel's Invoke.
        /// </summary>
        async void PopFrm(Control mainfrm)
        {
            if (this.InvokeRequired)
            {
                PopFrmDlg pfd = new PopFrmDlg(PopFrm);
                this.mainPanel.Invoke(pfd, new object[] { mainfrm });
            }
            else
            {
                BackScrollForm bsf = new BackScrollForm();
                bsf.frmhome = mainfrm as frmHome;
                bsf.ScrollShow();
            }
        }

        private void timerSaveTip_Tick(object sender, System.EventArgs e)
        {
            // Every ten minutes, while a project is open, suggests keeping an extra backup copy.
            if (this.TBContext.IsOpened)
            {
                MsgBox.ShowInformation("作为备份，建议您再另存一份备份文件到云盘中，防止项目文件意外丢失");
            }
        }

        protected override void InitApp_OnHomePage()
        {
            // When started with a project path, opens that project's module before the base
            // home-page setup runs.
            if (!string.IsNullOrEmpty(this.CurrentProjectPath))
            {
                this.OpenFormByModuleCode(Const.MenuCode_BDSC, new object[] { this.CurrentProjectPath });
            }
            base.InitApp_OnHomePage();
        }

        #region 遮蔽层
        /// <summary>
        /// Shows a full-window overlay without its progress animation; repeated calls reuse the
        /// overlay that is already shown.
        /// </summary>
        public override void ShowMaskLayer()
        {
            if (this.maskLayer == null)
            {
                this.maskLayer = new frmProcessIndicator();
                this.maskLayer.ParentFrm = this;
                this.maskLayer.HideProcess = true;
                this.maskLayer.Show();
            }
        }

        public override void HideMaskLayer()
        {
            if (this.maskLayer != null)
            {
                // Clears the field after closing, so the next ShowMaskLayer creates a fresh
                // overlay.
                this.maskLayer.Close();
                this.maskLayer = null;
            }
        }

        #endregion 遮蔽层

        /// <summary>
        /// Closing is refused while IsBusy is set. After a WM_USERDETECTION message, the window
        /// closes without prompts. Otherwise the user confirms the exit. With the history-control
        /// feature on and a project open, the user is also asked whether to save, and the answer is
        /// passed to ExitApplication through IsSaveProject.
        /// </summary>
        protected override void frmHome_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.IsBusy)
            {
                MsgBox.ShowInformation("正在处理，请稍后重试");
                e.Cancel = true;
                return;
            }
            if (this.ReceiveParm == WM_USERDETECTION)
            {
                return;
            }
            if (!MsgBox.ShowQuestionOKCancel("您确定退出程序吗?"))
            {
                e.Cancel = true;
            }
            if (this.TBContext.BasicDB.ExistsWeakenedFunctionType("历史记录全局控制") && this.TBContext.IsOpened)
            {
                this.IsSaveProject = MsgBox.ShowQuestionYesNo("是否要保存项目");
            }
        }

        /// <summary>
        /// Shuts the application down. It lets the open module prepare, saves when IsSaveProject is
        /// set, and clears the temporary folder and, if flagged, the browser cache. A failed save
        /// returns before base.ExitApplication, and errors during cleanup are swallowed.
        /// </summary>
        protected override void ExitApplication()
        {
            try
            {
                this.Enabled = false;
                if (this.CurrentMainForm != null)
                {
                    this.CurrentMainForm.OnPrepareClose();
                }
                {
                    if (this.IsSaveProject && !this.TBContext.SaveProject(false))
                    {
                        return;                      
                        
                    }
                }

                this.TBContext.ProjectFileInfo.TruncateTempPath(false);
                if (this.TBContext.IsNeedClearCefCache)
                {
                    DirectoryOpi.TruncateDirPath(this.TBContext.CefCachePath, false);
                }
            }
            catch
            {
            }
            finally
            {
                // When the embedded browser was initialised, the process is killed here, so
                // base.ExitApplication is reached only when it was not.
                if (this.TBContext.IsInitCef)
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
            base.ExitApplication();
        }

        protected override void SoftUpdate(bool ShowDialog)
        {
            try
            {
                // Starts the update check for the context's area; any error is shown in a message
                // box.
                UpdateThread updateThread = new UpdateThread();
                updateThread.SoftUpdate("normalBtnImg", this.TBContext.Area, this);
            }
            catch (Exception ex)
            {
                MsgBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Shows a module form inside the main window: the form's panel replaces everything in
        /// mainPanel, including the welcome view. OnPrepareOpen runs after frmHomeBase is set, so
        /// the form can use its host. When it returns false, the current view stays unchanged.
        /// </summary>
        public override void OpenFormInTab(Form _f, string menuText)
        {
            BaseForm mainfrm = _f as BaseForm;
            if (mainfrm == null)
                return;
            DSkin.Controls.DSkinPanel panel =mainfrm.GetMailPanel();
            mainfrm.frmHomeBase = this;
            if (!mainfrm.OnPrepareOpen())
                return;
            // The form becomes CurrentMainForm, which ShowWorkSpace and ExitApplication later use.
            CurrentMainForm = mainfrm;
                this.WindowState = FormWindowState.Maximized;
                this.mainPanel.Controls.Clear();
                this.mainPanel.Controls.Add(panel);
            if (CurrentMainForm!=null)
            {
                CurrentMainForm.ShowLoad();
            }
            
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, then the two custom messages are checked.
            base.WndProc(ref m);
            if (m.Msg == WM_DEVICECHANGE)
            {
                // A device change raises the context's USB-key change notification.
                this.TBContext.fireUSBKeyChanged();
            }
            else if (m.Msg == WM_USERDETECTION)
            {
                // The value is recorded before Application.Exit, so frmHome_FormClosing skips both
                // the confirmation and the save question.
                this.ReceiveParm = WM_USERDETECTION;
                Log.Info("重新安装CA增强");
                Application.DoEvents();
                Application.Exit();
            }
        }

        /// <summary>
        /// Opens a project from a recent-files menu item, using the part of its text after the
        /// first space as the path. When the file is missing, it offers to remove the entry from
        /// the history.
        /// </summary>
        private void tsHistoryItem_Click(object sender, EventArgs e)
        {
            string filePath = ((System.Windows.Forms.ToolStripMenuItem)sender).Text;
            // E.g. the text "1 C:\p.x" has length 8, giving Substring(2, 6) = C:\p.x.
            filePath = filePath.Substring(filePath.IndexOf(' ') + 1, filePath.Length - 2);
            if (File.Exists(filePath))
            {
                try
                {

                    // The project-management module opens first, then the project's own module for
                    // the same path.
                    this.OpenFormByModuleCode(Const.MenuCode_ProManage, new object[] { filePath });
                    this.OpenFormByModuleCode(Const.MenuCode_BDSC, new object[] { filePath });
                }
                catch (Exception ex)
                {
                    Log.Error("发生错误，请检查项目路径是否连接正常",ex);
                    MsgBox.ShowError("发生错误，请检查项目路径是否连接正常" + ex.Message);
                }
            }
            else
            {
                if (MsgBox.ShowQuestionYesNo("没有找到项目，需要删除该记录吗？"))
                {
                    ProHistory tsp = new ProHistory();
                    tsp.RemoveHistory(filePath);
                }
            }
        }
     private  void chkTimer_Tick(object sender, EventArgs e)
        {
            // When the periodic software check fails, the window closes; closing still passes
            // through frmHome_FormClosing.
            if(!frmScreen.CheckSoft(false,this.TBContext))
            {
                this.Close();
            }
        }
        /// <summary>
        /// Builds the welcome view in mainPanel: a background picture, logo, greeting and manual
        /// button. If the background file fails to load, the failure is ignored and the current
        /// background stays.
        /// </summary>
        public void ShowWelcomeView()
        {
            try {
                Image img = Image.FromFile(System.Windows.Forms.Application.StartupPath + @"\image\welcomePageBackground.jpg");
                this.mainPanel.BackgroundImage = img;
                this.mainPanel.BackgroundImageLayout = ImageLayout.Stretch;
            }
            catch { };
            this.panTechSupport.Visible = true;
            DSkin.Controls.DSkinPictureBox picLogo = new DSkin.Controls.DSkinPictureBox();
            DSkin.Controls.DSkinButton btnManual = new DSkin.Controls.DSkinButton();

            btnManual.Location = new Point(13, 260);
            btnManual.NormalImage = global::ZaldaLio.Common.Properties.Resources.manualbutton;
            btnManual.Size = new Size(130, 32);
            btnManual.Cursor = Cursors.Hand;
            btnManual.Click += new EventHandler(btnManual_Click);
            // A T_SHOW_QUrl value of "false" hides the manual button.
            if(BasicDB.Instance.T_SHOW_QUrl=="false")
            btnManual.Visible = false;

            Image img1 = null;
            // A logo file in the image folder replaces the built-in welcome logo; any load failure
            // falls back to the resource.
            try {
                img1 = Image.FromFile(System.Windows.Forms.Application.StartupPath + @"\image\welcomePageLogo.png");
            }
            catch
            {
                img1 = global::ZaldaLio.Common.Properties.Resources.welcomelogo;
            }
            picLogo.Image = img1;
            picLogo.Location = new Point(13, 14);
            picLogo.SizeMode = PictureBoxSizeMode.AutoSize;
            this.lblWelcome.Font = new System.Drawing.Font("Microsoft YaHei", 32F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblWelcome.ForeColor = System.Drawing.Color.FromArgb(40,54,70);
            this.lblWelcome.Location = new System.Drawing.Point(8, 115);
            this.lblWelcome.Size = new System.Drawing.Size(440, 130);
            this.lblWelcome.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            lblWelcome.AutoSize = false;
            lblWelcome.AutoEllipsis = true;
            // The greeting uses the context's welcome project name. AutoEllipsis shortens long
            // text, and the tooltip keeps the full text.
            this.lblWelcome.Text = "欢迎使用"+TBContext.Instance.GetWelcomeProjectName();
            this.dSkinToolTip1.SetToolTip(this.lblWelcome, lblWelcome.Text);
            this.panWelcome.BackColor = Color.Transparent;
            this.panWelcome.Controls.Add(btnManual);
            this.panWelcome.Controls.Add(picLogo);
            this.panWelcome.Controls.Add(this.lblWelcome);
            // A T_SHOW_Logo value of "false" removes the logo from the panel after it was added.
            if (BasicDB.Instance.T_SHOW_Logo == "false")
            {
                this.panWelcome.Controls.Remove(picLogo);
            }
            this.panWelcome.Size = new System.Drawing.Size(663, 306);
            // The panel is 663 × 306 and centred vertically; e.g. a 600 px tall mainPanel puts it
            // at y = 147.
            this.panWelcome.Location = new Point(136, (this.mainPanel.Height - this.panWelcome.Height) / 2);
            this.mainPanel.Controls.Add(this.panWelcome);
            ResourceCulture.SetUIChanges(this);
        }
        private void btnManual_Click(object sender, EventArgs e)
        {
            // Looks up a runner by these two names through the reflection helper, hands it the
            // context and runs it.
            TorveRex.Bizlogic.IRunner di = ZaldaLio.Common.Reflect.GetFormObject("MenuStatistics", "ShowHelpgd") as TorveRex.Bizlogic.IRunner;
            di.TBContext = this.TBContext;
            di.RunModule();
        }


        private void ShowJYZX()
        {
        }

        /// <summary>
        /// With no module form open, switches the context to the JYZX_GN page. Otherwise, when a
        /// home page exists, it shows or re-adds the module form's panel, removes the home page's
        /// panel and switches the context to WORK_SPACE.
        /// </summary>
        private void ShowWorkSpace()
        {
            if (this.CurrentMainForm == null)
            {
                this.TBContext.SwitchWorkspace(this, TBContext.PageType.JYZX_GN);
                return;
            }
            if (this.CurrentHomePage != null)
            {
                if (this.mainPanel.Controls.Contains(this.CurrentMainForm.GetMailPanel()))
                {
                    this.CurrentMainForm.GetMailPanel().Visible = true;
                }
                else
                {
                    this.mainPanel.Controls.Add(this.CurrentMainForm.GetMailPanel());
                }
                if (this.mainPanel.Controls.Contains(this.CurrentHomePage.GetMailPanel()))
                {
                    this.mainPanel.Controls.Remove(this.CurrentHomePage.GetMailPanel());
                }

                
                this.TBContext.SwitchWorkspace(this, TBContext.PageType.WORK_SPACE);
            }
        }

        void TBContext_workspaceSwitched(object sender, TBContext.PageType showPage)
        {
            // WORK_SPACE shows the work space; any other page goes to ShowJYZX.
            if (showPage == TorveRex.Bizlogic.TBContext.PageType.WORK_SPACE)
            {
                ShowWorkSpace();
            }
            else
            {
                ShowJYZX();
            }
        }
        void frmHome_Resize(object sender, EventArgs e)
        {
            if (this.TBContext == null || this.TBContext.BasicDB == null || !this.TBContext.BasicDB.IsShowQiaoFaq)
            {
                return;
            }
        }
        #region 皮肤
        /// <summary>
        /// Applies the skin package's images and colours to the top panel and the title-bar
        /// buttons. With no theme or the no-skin marker, the designer defaults stay.
        /// </summary>
        public void ChangeDefaultStyle()
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                return;
            }

            #region 首页
            this.panelTop.BackgroundImage = this.TBContext.GetThemeResource("homeScrollBG");
            this.lblVersion.ForeColor = Function.GetThemeConfigColor(ThemeConfig.HomePage.NormalForeColor, Color.White);
            this.lblProcessInfo.ForeColor = Function.GetThemeConfigColor(ThemeConfig.HomePage.NormalForeColor, Color.White);   
            #endregion

            #region 标题栏
            this.lblMore.BackgroundImage = this.TBContext.GetThemeResource("miniBtnImg");
            this.lblMin.BackgroundImage = this.TBContext.GetThemeResource("minBtnImg");
            // The maximise button shows the maximise image in the normal state and the restore
            // image otherwise.
            this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal ? this.TBContext.GetThemeResource("maxBtnImg") : this.TBContext.GetThemeResource("normalBtnImg");
            this.lblClose.BackgroundImage = this.TBContext.GetThemeResource("closeBtnImg");
            #endregion
        }

        #endregion

        #region 标题栏按钮事件

        void lblVersion_SizeChanged(object sender, EventArgs e)
        {
            // Re-centres the current-project panel in panelTop whenever the version label's size
            // changes.
            this.panelCurPrj.Location = new Point((this.panelTop.Width - this.panelCurPrj.Width) / 2, this.panelCurPrj.Location.Y);
        }
        /// <summary>
        /// Runs on every size change. It picks the maximise or restore image from the skin or from
        /// the built-in resources, and hides the tip and skin menus.
        /// </summary>
        public void frmHomeBase_SizeChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {              
                this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal ? global::ZaldaLio.Common.Properties.Resources.max : global::ZaldaLio.Common.Properties.Resources.normal;
            }
            else
            {                
                this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal ? this.TBContext.GetThemeResource("maxBtnImg") : this.TBContext.GetThemeResource("normalBtnImg");
            }
            if (this.panelTipMenu.Visible == true)
            {
                this.panelTipMenu.Visible = false;
            }
            if (this.panelSkin.Visible == true)
            {
                this.panelSkin.Visible = false;
            }
            // The welcome panel takes 45% of mainPanel's width, e.g. 1280 gives 576, and the
            // greeting label matches that width.
            this.panWelcome.Size = new Size(Convert.ToInt32(this.mainPanel.Width * 0.45), 306);
            this.lblWelcome.Size = new Size(this.panWelcome.Width, 130);
            this.panWelcome.Location = new Point(this.panWelcome.Location.X, (this.mainPanel.Height - this.panWelcome.Height) / 2);
            this.panelCurPrj.Location = new Point((this.panelTop.Width - this.panelCurPrj.Width) / 2, this.panelCurPrj.Location.Y);
            // The progress panel sits 15 px right of the project panel when that panel shows,
            // otherwise 15 px right of the version label.
            this.pnlProcess.Location = this.panelCurPrj.Visible ? new Point(this.panelCurPrj.Location.X + this.panelCurPrj.Width + 15, this.pnlProcess.Location.Y) : new Point(this.lblVersion.Location.X + this.lblVersion.Width + 15, this.pnlProcess.Location.Y);

        }
        /// <summary>
        /// Each title-bar hover handler uses the base behaviour when no skin is set, and otherwise
        /// swaps in the skin's hover or normal image.
        /// </summary>
        public override void lblClose_MouseEnter(object sender, MouseEventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblClose_MouseEnter(sender, e);
                return;
            }
            this.lblClose.BackgroundImage = this.TBContext.GetThemeResource("closeBtnImg_hover");

        }

        public override void lblClose_MouseLeave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblClose_MouseLeave(sender, e);
                return;
            }
            this.lblClose.BackgroundImage = this.TBContext.GetThemeResource("closeBtnImg");
        }

        public override void lblMax_MouseEnter(object sender, MouseEventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMax_MouseEnter(sender, e);
                return;
            }
            // The maximise hover image also follows the window state: maximise when normal,
            // restore otherwise.
            this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal ? this.TBContext.GetThemeResource("maxBtnImg_hover") : this.TBContext.GetThemeResource("normalBtnImg_hover");

        }

        public override void lblMax_MouseLeave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMax_MouseLeave(sender, e);
                return;
            }
            this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal ? this.TBContext.GetThemeResource("maxBtnImg") : this.TBContext.GetThemeResource("normalBtnImg");
        }

        public override void lblMin_MouseEnter(object sender, MouseEventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMin_MouseEnter(sender, e);
                return;
            }
            this.lblMin.BackgroundImage = this.TBContext.GetThemeResource("minBtnImg_hover");
        }

        public override void lblMin_MouseLeave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMin_MouseLeave(sender, e);
                return;
            }
            this.lblMin.BackgroundImage = this.TBContext.GetThemeResource("minBtnImg");
        }

        public override void lblMore_MouseEnter(object sender, MouseEventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMore_MouseEnter(sender, e);
                return;
            }
            this.lblMore.BackgroundImage = this.TBContext.GetThemeResource("miniBtnImg_hover");
        }

        public override void lblMore_MouseLeave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.TBContext.BasicDB.ThemeType) || this.TBContext.BasicDB.ThemeType == "未使用皮肤包")
            {
                base.lblMore_MouseLeave(sender, e);
                return;
            }
            this.lblMore.BackgroundImage = this.TBContext.GetThemeResource("miniBtnImg");
        }
        #endregion

        #region 顶部按钮监听事件

        /// <summary>
        /// Advances the save animation every 40 ms through 24 resource frames, 0 to 23, so one
        /// cycle takes about 960 ms. The counter wraps before loading, so frame 24 is never
        /// requested.
        /// </summary>
        private void timerPic_Tick(object sender, EventArgs e)
        {
            if (this.imgIndex == 24)
            {
                this.imgIndex = 0;
            }
            Image Img = ZaldaLio.Common.ResourceHelper.getImageFromResource("投标文件制作;TorveRex.Properties.Resources.save" + this.imgIndex.ToString());
            this.picProcessInfo.Image = Img;
            this.picProcessInfo.Invalidate();
            this.imgIndex++;
        }
        #endregion
        private void panelCurPrj_VisibleChanged(object sender, EventArgs e)
        {
            // Keeps the progress panel beside the project panel when that panel is shown, and
            // beside the version label when it is hidden.
            this.pnlProcess.Location = this.panelCurPrj.Visible ? new Point(this.panelCurPrj.Location.X + this.panelCurPrj.Width + 15, this.pnlProcess.Location.Y) : new Point(this.lblVersion.Location.X + this.lblVersion.Width + 15, this.pnlProcess.Location.Y);
        }

        /// <summary>
        /// 控制进度面板显示时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeProcessInfoTimer_Tick(object sender, EventArgs e)
        {
            // Each tick spends one count; the first tick at zero stops the timer and hides the
            // panel.
            if (closeCount > 0)
            {
                closeCount--;
                return;
            }
            this.closeProcessInfoTimer.Enabled = false;
            this.closeProcessInfoTimer.Stop();
            this.pnlProcess.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the designer container also disposes the five timers created inside it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. It creates the timers in the components container, adjusts controls
        /// inherited from the base form, and wires the load, shown, size-changed and timer
        /// handlers. Layout is suspended while these changes are made and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerAutoSave = new System.Windows.Forms.Timer(this.components);
            this.timerSaveTip = new System.Windows.Forms.Timer(this.components);
            this.chkTimer = new System.Windows.Forms.Timer(this.components);
            this.panTechSupport = new System.Windows.Forms.Panel();
            this.timerPic = new System.Windows.Forms.Timer(this.components);
            this.closeProcessInfoTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lstRToolbar)).BeginInit();
            this.panelCurPrj.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).BeginInit();
            this.pnlProcess.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(64, 8);
            this.lblVersion.SizeChanged += new System.EventHandler(this.lblVersion_SizeChanged);
            // 
            // panelTipMenu
            // 
            this.panelTipMenu.Borders.AllWidth = 0;
            this.panelTipMenu.Borders.BottomWidth = 0;
            this.panelTipMenu.Borders.LeftWidth = 0;
            this.panelTipMenu.Borders.RightWidth = 0;
            this.panelTipMenu.Borders.TopWidth = 0;
            this.panelTipMenu.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.panelTipMenu.DuiBackgroundRender.BorderWidth = 0;
            this.panelTipMenu.DuiBackgroundRender.RenderBorders = true;
            // 
            // panelCurPrj
            // 
            this.panelCurPrj.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(192, 197, 205);
            this.panelCurPrj.DuiBackgroundRender.BorderWidth = 0;
            this.panelCurPrj.DuiBackgroundRender.RenderBorders = true;
            this.panelCurPrj.Location = new System.Drawing.Point(83, 8);
            this.panelCurPrj.VisibleChanged += new System.EventHandler(this.panelCurPrj_VisibleChanged);
            // 
            // lblCurBD
            // 
            this.lblCurBD.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            this.lblCurBD.Location = new System.Drawing.Point(5, 0);
            // 
            // pnlProcess
            // 
            this.pnlProcess.Location = new System.Drawing.Point(833, 4);
            // 
            // panelSkin
            // 
            this.panelSkin.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.panelSkin.DuiBackgroundRender.BorderWidth = 0;
            this.panelSkin.DuiBackgroundRender.RenderBorders = true;
            // 
            // panelTop
            // 
            this.panelTop.DuiBackgroundRender.Radius = 20;
            // 
            // btnChangeBD
            // 
            this.btnChangeBD.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            // 
            // panelBottom
            // 
            this.panelBottom.Location = new System.Drawing.Point(0, 692);
            this.panelBottom.Size = new System.Drawing.Size(1280, 35);
            // 
            // lblMax
            // 
            this.lblMax.Location = new System.Drawing.Point(76, 5);
            // 
            // timerAutoSave
            // 
            this.timerAutoSave.Tick += new System.EventHandler(this.timerAutoSave_Tick);
            // 
            // timerSaveTip
            // 
            this.timerSaveTip.Tick += new System.EventHandler(this.timerSaveTip_Tick);
            // 
            // chkTimer
            // 
            this.chkTimer.Tick += new System.EventHandler(this.chkTimer_Tick);
            // 
            // panTechSupport
            // 
            this.panTechSupport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panTechSupport.BackColor = System.Drawing.Color.Transparent;
            this.panTechSupport.Cursor = System.Windows.Forms.Cursors.Default;
            this.panTechSupport.Location = new System.Drawing.Point(732, 7);
            this.panTechSupport.Name = "panTechSupport";
            this.panTechSupport.Size = new System.Drawing.Size(280, 42);
            this.panTechSupport.TabIndex = 0;
            this.panTechSupport.Visible = false;
            // 
            // timerPic
            // 
            this.timerPic.Interval = 40;
            this.timerPic.Tick += new System.EventHandler(this.timerPic_Tick);
            // 
            // closeProcessInfoTimer
            // 
            this.closeProcessInfoTimer.Interval = 1000;
            this.closeProcessInfoTimer.Tick += new System.EventHandler(this.closeProcessInfoTimer_Tick);
            // 
            // frmHome
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1280, 728);
            this.Icon = global::TorveRex.Properties.Resources.App;
            this.Name = "frmHome";
            this.Load += new System.EventHandler(this.frm_Load);
            this.Shown += new System.EventHandler(this.frmHome_Shown);
            this.SizeChanged += new System.EventHandler(this.frmHomeBase_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.lstRToolbar)).EndInit();
            this.panelCurPrj.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).EndInit();
            this.pnlProcess.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
