/*
 * Runs the tool's main window. The constructor picks icons, header layout, menus, toolbar and a
 * login panel from configuration and the theme type, then subscribes to TBContext events. Later,
 * the window hosts either a desk control or a single module form in mainPanel, and OpenCustomForm
 * dispatches module codes after optional VIP and hardware-key checks. Progress events from
 * TBContext pass through a shared pair of fields, currentShowType and IsBusy: InitProcessBar picks
 * a display, DoProcess updates it and ProcessEnd closes it. AutoSaveProject saves the project and
 * keeps up to ten numbered backup copies. Window messages and key-service callbacks react to
 * device and key changes, which can close the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Web;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using AlvorioCtlDSkin.Controls;

using DSkin.Forms;
using Alvorio.CtlSkin;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Enum;
using ZaldaLio.Common.Properties;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.Helper;
using TorveRex.Bizlogic.Service;
using TorveRex.HomeDesk;
using LorroLin;
using TorveRex.Pro.Component;
using TorveRex.Pro.Base;
using ElnoLia;

namespace TorveRex
{
    public partial class frmHomePro : AdvfrmHomeBase
    {
        #region 字段
        /// <summary>
        /// Backing field of the TBContext property. The constructor sets it, and every handler
        /// below reads the context through that property.
        /// </summary>
        TBContext y;
        /// <summary>
        /// Backing field of CurrentProjectPath. It is read once in frmHomePro_Load; a non-empty
        /// value opens that project right after the desk appears.
        /// </summary>
        string z;
        HomeLoginBase loginTop;
        /// <summary>
        /// Maps a context field name, stored without braces, to every toolbar binding on it.
        /// InitBind builds it and TBContext_PropertyChanging reads it. Until InitBind runs it is
        /// null, which is why the handler checks for null.
        /// </summary>
        Dictionary<string, Collection<NavBindInfo>> navbindLst;
        /// <summary>
        /// The BaseForm whose panel currently fills mainPanel, set by OpenFormInTab. Close, exit
        /// and replace paths clear it only after its OnPrepareClose agrees, and ExitApplication
        /// also asks it before saving.
        /// </summary>
        BaseForm CurrentMainForm;
        /// <summary>
        /// The desk shown when no module is open. ShowDesk creates it on demand, and opening a
        /// module in the tab disposes it and sets it back to null.
        /// </summary>
        DSkin.Controls.DSkinUserControl ctrDesk;
        /// <summary>
        /// A single progress window shared by the processBar, indeterminate and processBatchBar
        /// displays. Any window still open is closed before a new one is made, so at most one
        /// exists.
        /// </summary>
        frmProcess processfrm;
        /// <summary>
        /// Indicator window for the floatBarDog display. Like processfrm, an old one is closed
        /// before a replacement is shown.
        /// </summary>
        frmProcessIndicator processIndicator;
        /// <summary>
        /// The finish-step dialog. While it is non-null it also changes how a later processBar
        /// request is handled in TBContext_InitProcessBar.
        /// </summary>
        ProcessState processState;
        /// <summary>
        /// The display chosen by the most recent TBContext_InitProcessBar call. DoProcess and
        /// ProcessEnd route only by this value, so a second start of another type redirects all
        /// later updates and the final close.
        /// </summary>
        ProcessEventArgs.SowType currentShowType;
        /// <summary>
        /// Number of extra closeProcessInfoTimer ticks to wait before the floating progress panel
        /// is hidden.
        /// </summary>
        int closeCount;
        /// <summary>
        /// True while a progress display or a save is running. It blocks closing the form and
        /// timer-driven saves. ProcessEnd and the finally block of AutoSaveProject set it back to
        /// false.
        /// </summary>
        protected bool IsBusy;
        #endregion

        #region 窗体

        #region 属性
        /// <summary>
        /// 工具上下文
        /// </summary>
        public TBContext TBContext
        {
            // Reads and writes the y field directly; nothing else happens on assignment, so events
            // subscribed in the constructor stay on the context that was passed in.
            get { return y; }
            set { y = value; }
        }
        /// <summary>
        /// 需要打开的项目路径
        /// </summary>
        public string CurrentProjectPath
        {
            get { return z; }
            set { z = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// The setup order matters: icons and layout, then title and theme styling, then the menus
        /// and toolbar, then the bindings that read the toolbar, then the context subscriptions,
        /// and last the login panel, which frmHomePro_Load relies on.
        /// </summary>
        public frmHomePro(TBContext context)
        {
            InitializeComponent();
            // Cross-thread checks are turned off for the whole process, so worker threads can
            // touch these controls without Invoke. The process handlers below still marshal
            // through Invoke.
            Control.CheckForIllegalCrossThreadCalls = false;
            ucNotifyIcon.Visible = false;
            TBContext = context;

            // The icon path is the startup path joined to ToolIcoPath with no separator added, so
            // ToolIcoPath must carry its own leading separator. The file is used only for the
            // advanced edition and only when it exists; otherwise the ProIco resource is tried.
            if (TBContext.BasicDB.AdvancedEdition && System.IO.File.Exists(context.GetApplicationStartupPath() + BasicDB.Instance.ToolIcoPath))
            {
                this.Icon = new Icon(context.GetApplicationStartupPath() + BasicDB.Instance.ToolIcoPath);
            }
            else
            {
                if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue("ProIco")))
                {
                    Icon ico = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue("ProIco"));
                    if (ico != null)
                    {
                        this.Icon = ico;
                    }
                    // The same ProIco setting names both the window icon and the header logo
                    // image. Each is applied only when its resource lookup returns something, so
                    // one can succeed without the other.
                    Image image = ResourceHelper.getImageFromResource(AppSetting.ConfigGetValue("ProIco"));
                    if (image != null)
                    {
                        picLogo.BackgroundImage = image;
                        picLogo.BackgroundImageLayout = ImageLayout.Zoom;
                        ifShowLogo = true;
                    }
                }
            }
            // Only the ProIco branch above sets ifShowLogo to true here, so the logo stays hidden
            // for the advanced-edition icon unless the flag was already set.
            picLogo.Visible = ifShowLogo;
            // The MsiIco setting is applied after the ProIco and advanced-edition icons, so when
            // it resolves it always wins.
            if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue("MsiIco")))
            {
                Icon ico = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue("MsiIco"));
                if (ico != null)
                {
                    this.Icon = ico;
                }
            }

            // Without a ProductCode setting the skin button is hidden, and the menu and login
            // panel move 30 px right to fill its space.
            if (System.Configuration.ConfigurationManager.AppSettings["ProductCode"] == null)
            {
                lblSkin.Visible = false;
                lstTopMenu.Location = new Point(lstTopMenu.Location.X + 30, lstTopMenu.Location.Y);
                pnlLogin.Location = new Point(pnlLogin.Location.X + 30, pnlLogin.Location.Y);
            }
            SetFrmTitle();
            // ChangeDefaultStyle shifts the menu only while lblSkin is still visible. When the
            // ProductCode check above has already hidden it, the 30 px move is not applied a
            // second time.
            ChangeDefaultStyle();
            // With the logo shown, the version label starts 5 px past the logo's right edge. For
            // example, a logo at X 10 that is 120 px wide puts the label at X 135. Without the
            // logo it sits at X 10.
            lblVersion.Location = ifShowLogo ? new Point(picLogo.Location.X + picLogo.Width + 5, lblVersion.Location.Y) : new Point(10, lblVersion.Location.Y);

            // Menus and the toolbar are built only at run time. At design time the context they
            // need is not available.
            if (LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
            {
                InitMenus(); //加载菜单条
                DynamicLoadToolbar();//动态加载工具条
            }
            // InitBind reads the toolbar items, so it must run after DynamicLoadToolbar has filled
            // lstLToolbar.
            InitBind();

            // The subscriptions come after InitBind, which pushes the starting visibility itself
            // by calling the same handler directly. Later field changes then arrive through these
            // events.
            TBContext.PropertyChanging += new EventHandler<TBContext.PropertyChangeArgs>(TBContext_PropertyChanging);
            TBContext.IsOpenChanged += new EventHandler<TBContext.PropertyChangeArgs>(TBContext_IsOpenChanged);
            // The three process handlers may be raised from worker threads. Each one marshals
            // itself onto the UI thread with Invoke before touching any controls.
            TBContext.InitProcessBar += new TBContext.ProcessHandler(this.TBContext_InitProcessBar);
            TBContext.DoProcess += new TBContext.ProcessHandler(this.TBContext_DoProcess);
            TBContext.ProcessEnd += new TBContext.ProcessHandler(this.TBContext_ProcessEnd);
            // Gives the context direct access to the header message label, so code that holds only
            // the context can write to it.
            TBContext.lblTopPanMsg = lblTopPanMsg;
            this.Load += new EventHandler(frmHomePro_Load);
            // Activated and Leave are handled by the base class handlers rather than by handlers
            // in this form.
            this.Activated += base.frmHome_Activated;
            this.Leave += new EventHandler(base.frmHome_Leave);
            this.FormClosing += frmHome_FormClosing;
            this.FormClosed += frmHome_FormClosed;

            // The login control must exist before frmHomePro_Load runs, because in the light
            // edition Load calls loginTop.ShowLoginForm.
            ShowLoginForm();

            // The embedded browser engine is started for every context except a mock one.
            if (!TBContext.IsMock)
            {
                ComFunction.StartCefWebbrowser();
            }
        }

        private void FrmHomePro_Shown(object sender, EventArgs e)
        {
            // The Sense5 key is read after the window is shown rather than in the constructor, so
            // the lock label update in SetLockInfo has a visible form to work on.
            HomeShown();
        }

        /// <summary>
        /// 绑定工具条控件的可见性和项目的变化
        /// </summary>
        private void InitBind()
        {
            // The map is rebuilt from scratch, so any bindings from an earlier call are dropped.
            navbindLst = new Dictionary<string, Collection<NavBindInfo>>();
            Queue<DSkin.DirectUI.DuiBaseControl> queueToolNav = new Queue<DSkin.DirectUI.DuiBaseControl>();
            foreach (DSkin.DirectUI.DuiBaseControl item in this.lstLToolbar.Items)
            {
                queueToolNav.Enqueue(item);
            }
            while (queueToolNav.Count > 0)
            {
                // Only the top-level toolbar items are queued, and nothing is queued inside the
                // loop, so this is a single flat pass over lstLToolbar.Items. Items whose Tag is
                // not an EpModule are skipped.
                DSkin.DirectUI.DuiBaseControl item = queueToolNav.Dequeue();

                EpModule modItem = item.Tag as EpModule;
                if (modItem != null)
                {
                    if (!string.IsNullOrEmpty(modItem.VisibleBindInfo))
                    {
                        // Binding info is written as "{Name}". The braces are stripped so the key
                        // matches the field name raised by TBContext, for example "{IsOpened}"
                        // becomes "IsOpened". One key can hold several toolbar items and both
                        // Visible and Enabled entries.
                        string bindValue = modItem.VisibleBindInfo.TrimEnd('}').TrimStart('{');
                        if (!navbindLst.ContainsKey(bindValue))
                        {
                            Collection<NavBindInfo> clt = new Collection<NavBindInfo>();
                            navbindLst.Add(bindValue, clt);
                        }
                        NavBindInfo nv = new NavBindInfo();
                        nv.toolItem = item;
                        nv.BindProp = "Visible";
                        nv.BindValue = bindValue;
                        navbindLst[bindValue].Add(nv);
                    }
                    // An item bound on both properties to the same name gets two entries under one
                    // key, one Visible and one Enabled.
                    if (!string.IsNullOrEmpty(modItem.EnableBindInfo))
                    {
                        string bindValue = modItem.EnableBindInfo.TrimEnd('}').TrimStart('{');
                        if (!navbindLst.ContainsKey(bindValue))
                        {
                            Collection<NavBindInfo> clt = new Collection<NavBindInfo>();
                            navbindLst.Add(bindValue, clt);
                        }
                        NavBindInfo nv = new NavBindInfo();
                        nv.toolItem = item;
                        nv.BindProp = "Enabled";
                        nv.BindValue = bindValue;
                        navbindLst[bindValue].Add(nv);
                    }
                }
            }

            // Every bound item is pushed once now, so its starting state matches the context
            // before any change event fires.
            foreach (string item in navbindLst.Keys)
            {
                TBContext_PropertyChanging(this, new TBContext.PropertyChangeArgs(item));
            }
        }

        /// <summary>
        /// Raised by TBContext before a field changes, and also called by InitBind. The value is
        /// read back from the context when the call is made, so for example with IsOpened true,
        /// every item bound to {IsOpened} becomes visible.
        /// </summary>
        void TBContext_PropertyChanging(object sender, TBContext.PropertyChangeArgs e)
        {
            if (navbindLst != null && navbindLst.ContainsKey(e.FiledName))
            {
                foreach (var item in navbindLst[e.FiledName])
                {
                    // A field name not handled below leaves bine false, so an item bound to it is
                    // hidden. Only entries with BindProp "Visible" change the item.
                    bool bine = false;
                    if (e.FiledName == "IsOpened")
                    {
                        bine = TBContext.IsOpened;
                    }
                    if (e.FiledName == "IsNoZGYS")
                    {
                        bine = TBContext.IsNoZGYS;
                    }
                    if (e.FiledName == "CanExpQD")
                    {
                        bine = TBContext.CanExpQD;
                    }
                    if (e.FiledName == "IsNeedBZT")
                    {
                        bine = TBContext.IsNeedBZT;
                    }
                    if (e.FiledName == "IsEnabled")
                    {
                        bine = TBContext.IsEnabled;
                    }
                    if (item.BindProp == "Visible")
                    {
                        item.toolItem.Visible = bine;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the header project-name label in step with the open state. When IsOpened changes,
        /// ProjectFileInfo.CurrentProject must be set, because its name is read before the
        /// visibility is decided.
        /// </summary>
        void TBContext_IsOpenChanged(object sender, TBContext.PropertyChangeArgs e)
        {
            //修改工程名称。
            if (e.FiledName == "IsOpened")
            {
                lblCurBD.Text = TBContext.ProjectFileInfo.CurrentProject.GCMC;
                // Names up to 25 characters size the label to fit. Longer names get a fixed width
                // of 390 and show in full through the tooltip.
                if (lblCurBD.Text.Length <= 25)
                {
                    lblCurBD.AutoSize = true;
                }
                else
                {
                    lblCurBD.AutoSize = false;
                    lblCurBD.Width = 390;
                }
                dSkinToolTip1.SetToolTip(lblCurBD, ComFunction.CutToolTip(lblCurBD.Text));
                // The label is centered in the header. For example, with a 1280 px header and a
                // width of 390, X = (1280 - 390) / 2 = 445. The SizeChanged handler repeats this.
                lblCurBD.Location = new Point((this.panelTop.Width - lblCurBD.Width) / 2, lblCurBD.Location.Y);
                // The label is visible only while IsOpened is false. Hiding it also hides the
                // floating progress panel, while showing it leaves that panel as it was.
                lblCurBD.Visible = !TBContext.IsOpened;
                if (!lblCurBD.Visible)
                {
                    pnlProcess.Visible = lblCurBD.Visible;
                }
            }
        }

        private void HomeShown()
        {
            // The lock check applies only to theme9. Other themes neither register a callback nor
            // read the key here.
            if (TBContext.BasicDB.ThemeType == Global.theme9)
            {
                // The callback is created once and kept in a field, so the delegate handed to
                // Sense5 stays reachable for as long as the form lives.
                if (ckFun == null)
                {
                    ckFun = handle_service_msg;
                }
                // ckFun must be assigned before ReadLockInfo, because ReadLockInfo hands that
                // field to Sense5.GetSense5Key.
                if (ReadLockInfo())
                {
                    SetLockInfo(lockDWName, lockShellNo, true);
                }
            }
        }

        /// <summary>
        /// 显示登录窗口
        /// </summary>
        private void ShowLoginForm()
        {
            // The light edition with theme9 takes its login control from the context. Any other
            // combination chooses by ThemeType. For theme2 a CtrLockLYT is added but loginTop
            // stays null, so ResetLoginCtl, Invoice and ShowBuyVip do nothing with it and
            // CheckUserType returns false outside theme9.
            if (BasicDB.Instance.IfLightPro && BasicDB.Instance.FrmHomeType == Global.theme9)
            {
                panLoginLight.Padding = new Padding(0, 15, 0, 15);
                // GetExtType lets the context supply the concrete login type. The hosting panel
                // then takes the control's width.
                loginTop = TBContext.GetExtType<CtrLoginRightLight>();
                loginTop.TBContext = TBContext;
                loginTop.Dock = DockStyle.Fill;
                panLoginLight.Controls.Add(loginTop);
                panLoginLight.Width = loginTop.Width;
                panLoginLight.Visible = true;
            }
            else
            {
                switch (TBContext.BasicDB.ThemeType)
                {
                    case Global.theme2:
                        {
                            CtrLockLYT ctrl = new CtrLockLYT();
                            ctrl.TBContext = TBContext;
                            ctrl.Dock = DockStyle.Fill;
                            panLogin3.Controls.Add(ctrl);
                        }
                        break;
                    case Global.theme5:
                    case Global.theme8:
                        {
                            panLogin3.Padding = new Padding(0, 15, 0, 15);
                            // Themes 5 and 8 share CtrLoginRight3, and themes 11 and 7 share
                            // CtrLoginRight2. Both are hosted in panLogin3 with 15 px padding at
                            // the top and bottom.
                            loginTop = new CtrLoginRight3();
                            loginTop.TBContext = TBContext;
                            loginTop.Dock = DockStyle.Fill;
                            panLogin3.Controls.Add(loginTop);
                        }
                        break;
                    case Global.theme11:
                    case Global.theme7:
                        {
                            panLogin3.Padding = new Padding(0, 15, 0, 15);
                            loginTop = new CtrLoginRight2();
                            loginTop.TBContext = TBContext;
                            loginTop.Dock = DockStyle.Fill;
                            panLogin3.Controls.Add(loginTop);
                        }
                        break;
                    default:
                        {
                            // Any other theme gets CtrLoginTop docked right in pnlLogin, and the
                            // panel height is set to match the control.
                            loginTop = new CtrLoginTop();
                            loginTop.TBContext = TBContext;
                            loginTop.Dock = DockStyle.Right;
                            pnlLogin.Height = loginTop.Height;
                            pnlLogin.Controls.Add(loginTop);
                        }
                        break;
                }
            }
            // The "logout" login type hides the top login panel whichever theme chose it.
            if (BasicDB.Instance.AdvancedLoginType.Equals("logout"))
            {
                pnlLogin.Visible = false;
            }
        }

        public override void ResetLoginCtl()
        {
            // Reinitializes the login control when there is one; with no loginTop (theme2) the
            // call does nothing.
            if (loginTop != null)
            {
                loginTop.InitLogin();
            }
        }

        /// <summary>
        /// 设置窗体标题
        /// </summary>
        private void SetFrmTitle()
        {
            // The window caption is always the project name. The version label comes from
            // ChageFormBasicInfo when that call returns true. Otherwise it is built from GetTitle
            // plus the repository file in parentheses; for example, title "T" with repository "R"
            // becomes "T (R)".
            this.Text = TBContext.BasicDB.ProjectName;
            if (TBContext.ChageFormBasicInfo(lblVersion))
            {
                return;
            }

            string title = "";
            if (TBContext != null)
                title = TBContext.GetTitle();
            string repository = ComFunction.GetRepositoryFile();
            if (!string.IsNullOrEmpty(repository))
            {
                title = title + " (" + repository + ")";
            }
            lblVersion.Text = title;
        }

        /// <summary>
        /// 窗体加载前
        /// </summary>
        protected void frmHomePro_Load(object sender, EventArgs e)
        {
            // The login gate applies only to the light edition. Other editions go straight to
            // maximizing and loading the desk.
            if (BasicDB.Instance.IfLightPro)
            {
                if (!AdvanceTBGlobalInfo.gUser.IsLogin)
                {
                    bool ifHandleLogin = false;
                    // Login may be skipped only when the login interface failed and free use on
                    // timeout is allowed.
                    ifHandleLogin = TBContext.LoginInterfaceFail && BasicDB.Instance.Timeout2Free;
                    if (!ifHandleLogin)
                    {
                        loginTop.ShowLoginForm(false);

                        // This is checked again after the dialog, because the login attempt itself
                        // can set LoginInterfaceFail. If the user is still not logged in and the
                        // skip does not apply, the process exits.
                        ifHandleLogin = TBContext.LoginInterfaceFail && BasicDB.Instance.Timeout2Free;
                        if (!AdvanceTBGlobalInfo.gUser.IsLogin && !ifHandleLogin)
                        {
                            Environment.Exit(0);
                            return;
                        }
                    }
                }

                // In the light edition with FrmHomeType theme9, a user who is not VIP in all areas
                // starts UninstallPro.
                if (BasicDB.Instance.FrmHomeType == Global.theme9)
                {
                    if (!AdvanceTBGlobalInfo.gUser.IfAllAreasVIP)
                    {
                        // This runs on a background thread, so the window keeps loading, and the
                        // thread does not hold the process open at exit.
                        Thread thr = new Thread(new ThreadStart(this.UninstallPro));
                        thr.IsBackground = true;
                        thr.Start();
                    }
                }
            }

            // The window is maximized and activated before the auto-save timer starts and before
            // the desk is built.
            this.WindowState = FormWindowState.Maximized;
            this.Activate();
            //初始化自动保存的定时器
            double svTime = 0;
            // SaveTimer is given in minutes. A missing, unparsable or zero value falls back to 10
            // minutes (600000 ms). For example, 2.5 gives 150000 ms. Fractions are truncated by
            // the int cast.
            double.TryParse(System.Configuration.ConfigurationManager.AppSettings["SaveTimer"], out svTime);
            if (svTime == 0)
                svTime = 10;
            timerAutoSave.Interval = (int)(svTime * 60 * 1000);
            // From here on timerAutoSave fires on its interval. AutoSaveProject skips a timer save
            // while IsBusy is true.
            timerAutoSave.Enabled = true;
            ShowDesk();
            // A project path passed at startup is opened only after the desk is shown, so the open
            // replaces the desk.
            if (!string.IsNullOrEmpty(CurrentProjectPath))
            {
                OpenFormByModuleCode(EpModuleCode.SPM.HMC_OpenProject, CurrentProjectPath);
            }
        }

        /// <summary>
        /// 软件更新
        /// </summary>
        protected override void SoftUpdate(bool ShowDialog)
        {
            // The update product code is fixed here. Any exception from the update is shown as an
            // error box instead of reaching the caller.
            string productCode = "IBMS_RIA";
            try
            {
                UpdateThread t = new UpdateThread();
                t.SoftUpdate(productCode, TBContext.Area, this);
            }
            catch (Exception ex)
            {
                MsgBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// 打开窗体,根据项目模块编号来判断，打开相应的窗体
        /// </summary>
        /// <param name="value">项目模块编号</param>
        /// <param name="args">给正在打开的窗体赋值</param>
        public override void OpenCustomForm(EpModule moduleItem, object[] args)
        {
            // A paid module must pass the VIP check, and a module tied to Sense5 must pass the
            // hardware key check, before any module code is dispatched.
            if (moduleItem.IfVIP)
            {
                // The parameters say a form is being opened and carry the module's effective type
                // and application guid. CheckUserType decides, and a false result stops the open
                // before any module code runs.
                LoginParams loginParams = new LoginParams();
                loginParams.IsOpenForm = true;
                loginParams.EffectiveType = moduleItem.EffectiveType;
                loginParams.ApplicationGuid = moduleItem.applicationGuid;
                if (!CheckUserType(loginParams)) return;
            }
            if (!string.IsNullOrEmpty(moduleItem.Senese5Zy))
            {
                if (!ReadLockInfo())
                {
                    MsgBox.ShowInformation("未识别加密锁，请检查加密锁是否已经正确连接。");
                    return;
                }
                // The key must also report a valid date range for this module's Senese5Zy value,
                // or the module is not opened.
                ReadDog5NewResult result = GetLockYXQByZy(moduleItem.Senese5Zy);
                if (!result.IfReadSuccess)
                {
                    MsgBox.ShowInformation(result.ErrorMsg);
                    return;
                }
            }

            switch (moduleItem.ModuleCode)
            {
                // Closing a project first asks the current main form. If it refuses, nothing is
                // saved or closed.
                case EpModuleCode.SPM.HMC_CloseProject:
                    if (CurrentMainForm != null)
                    {
                        if (!CurrentMainForm.OnPrepareClose())
                        {
                            return;
                        }
                        CurrentMainForm = null;
                    }
                    // The save is requested with a boxed false, so it goes ahead even while IsBusy
                    // is set. The project is closed only after the save, and the desk is shown
                    // last.
                    AutoSaveProject(false);
                    TBContext.CloseProject();
                    ShowDesk();
                    break;
                // Exit runs the same prepare-close, save, close and desk steps as closing a
                // project; the window itself stays open.
                case EpModuleCode.SPM.HMC_Exit:
                    if (CurrentMainForm != null)
                    {
                        if (!CurrentMainForm.OnPrepareClose())
                        {
                            return;
                        }
                        CurrentMainForm = null;
                    }
                    AutoSaveProject(false);
                    TBContext.CloseProject();
                    ShowDesk();
                    break;
                case EpModuleCode.SPM.HMC_Save:
                    AutoSaveProject(false);
                    break;
                case EpModuleCode.SPM.HMC_SoftUpdate:
                    SoftUpdate(true);
                    break;
                case EpModuleCode.SPM.HMC_About:
                    // The about dialog comes from the context type registry, receives this form as
                    // its home and is shown modally.
                    frmAbout about = TBContext.GetExtType<frmAbout>();
                    about.homeBase = this;
                    about.ShowDialog(this);
                    break;
                case EpModuleCode.SPM.HMC_Invoice:
                    //加载在线开票 
                    Invoice();
                    break;
                default:
                    // A module with no form assembly name does nothing once it passes the checks
                    // above.
                    if (string.IsNullOrEmpty(moduleItem.AssemblyName_Form))
                    {
                        return;
                    }
                    // Modules that replace the main form close the current project first, with the
                    // same refuse-then-save sequence as closing a project.
                    if (moduleItem.IfReplaceMainForm)
                    {
                        if (CurrentMainForm != null)
                        {
                            if (!CurrentMainForm.OnPrepareClose())
                            {
                                return;
                            }
                            CurrentMainForm = null;
                        }
                        AutoSaveProject(false);
                        TBContext.CloseProject();
                    }

                    object moduleObject = null;
                    // Form types registered in the context take precedence over loading by
                    // assembly and class name.
                    if (TBContext.FormTypelst.ContainsKey(moduleItem.ModuleCode))
                    {
                        // Activator.CreateInstance picks the constructor whose parameters match
                        // args and throws if none does.
                        moduleObject = Activator.CreateInstance(TBContext.FormTypelst[moduleItem.ModuleCode], args);
                    }
                    else
                    {
                        moduleObject = Reflect.GetFormObject(moduleItem.AssemblyName_Form, moduleItem.FullClassName_Form, args);
                    }
                    // A runner runs itself and is never shown as a form.
                    if (moduleObject is IRunner)
                    {
                        (moduleObject as IRunner).TBContext = TBContext;
                        (moduleObject as IRunner).RunModule(this);
                        break;
                    }

                    // An object that is neither an IRunner nor a Form makes this cast throw.
                    Form f = (Form)moduleObject;
                    BaseForm bf = f as BaseForm;
                    if (bf != null)
                    {
                        bf.frmHomeBase = this;
                        bf.TBContext = TBContext;
                        bf.moduleItem = moduleItem;
                        // A BaseForm gets the home form, context and module before OnPrepareOpen.
                        // A false result stops the open, even if a replacing module has already
                        // closed the project above.
                        if (!bf.OnPrepareOpen())
                        {
                            return;
                        }
                    }
                    // DialogForm targets open modally and centred on screen. Every other target is
                    // hosted in mainPanel through OpenFormInTab.
                    if (moduleItem.Target == FormTarget.DialogForm)
                    {
                        string dialogTitle = moduleItem.ModuleName;
                        // The dialog title is cut at ModuleTypeChar. For example, a name "X" +
                        // ModuleTypeChar + "Y" shows as "X".
                        if (dialogTitle.Contains(EpModuleCode.ModuleTypeChar))
                        {
                            dialogTitle = dialogTitle.Substring(0, dialogTitle.IndexOf(EpModuleCode.ModuleTypeChar));
                        }
                        f.Text = dialogTitle;
                        f.StartPosition = FormStartPosition.CenterScreen;
                        f.ShowDialog(this);
                    }
                    else
                    {
                        this.OpenFormInTab(f, moduleItem.ModuleName);
                        // Once a module is in the tab, the desk control is disposed. ShowDesk
                        // builds a new one on the next call.
                        if (this.ctrDesk != null)
                        {
                            this.ctrDesk.Dispose();
                            ctrDesk = null;
                        }
                    }
                    break;
            }

        }
        /// <summary>
        /// 窗体加载在主界面的tabform
        /// </summary>
        public override void OpenFormInTab(Form _f, string menuText)
        {
            // A form that is not a BaseForm is ignored and mainPanel keeps its content. Otherwise
            // the panel from GetMailPanel is hosted, not the form window itself.
            BaseForm f = _f as BaseForm;
            if (f == null)
                return;
            DSkin.Controls.DSkinPanel panel = f.GetMailPanel();
            this.CurrentMainForm = f;
            // Only one main form is hosted at a time. Its panel replaces everything in mainPanel.
            mainPanel.Controls.Clear();
            mainPanel.Controls.Add(panel);
            if (CurrentMainForm != null)
            {
                // ShowLoad is called only after the panel is in mainPanel, so the form loads into
                // a parented panel.
                CurrentMainForm.ShowLoad();
            }
        }
        /// <summary>
        /// 动态调换皮肤
        /// </summary>
        public void ChangeDefaultStyle()
        {
            // Styles the header for the current theme. Themes 1, 3, 4, 5, 6 and 8 share the blue
            // background and themed window buttons. Themes 2, 7 and 9 also resize the header and
            // logo. Every other theme colours the header from the theme config or the product
            // skin.
            string theme = TBContext.BasicDB.ThemeType;
            switch (theme)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme4:
                case Global.theme5:
                case Global.theme6:
                case Global.theme8:
                    panelTop.BackgroundImage = TBContext.GetThemeResource("homeTopBg_blue.png", "");

                    if (lblSkin.Visible)
                    {
                        lblSkin.Visible = false;
                        lstTopMenu.Location = new Point(lstTopMenu.Location.X + 30, lstTopMenu.Location.Y);
                    }

                    lblVersion.ForeColor = Color.FromArgb(69, 83, 109);
                    lblCurBD.ForeColor = Color.FromArgb(69, 83, 109);
                    lblMore.Size = new Size(14, 16);
                    lblMore.BackgroundImage = TBContext.GetThemeResource("top_more.png", "");
                    lblMin.BackgroundImage = TBContext.GetThemeResource("top_min.png", "");
                    // The maximize button shows top_small while the window is Normal and top_max
                    // otherwise. frmHomePro_SizeChanged applies the same rule when the size
                    // changes.
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                      ? TBContext.GetThemeResource("top_small.png", "")
                                                      : TBContext.GetThemeResource("top_max.png", "");
                    lblClose.BackgroundImage = TBContext.GetThemeResource("top_close.png", "");
                    break;
                case Global.theme2:
                    Image topBG = TBContext.GetThemeResource("AreaIco.png", "");
                    // For theme2 the header height follows the AreaIco image. For example, an
                    // image 60 px high makes the header 130 px, and the logo box takes the image's
                    // full size at the top-left corner.
                    Size areaSize = topBG.Size;
                    this.panelTop.Height = areaSize.Height + 70;
                    panelTop.BackgroundImage = TBContext.GetThemeResource("homeTopBg_blue.png", "");
                    picLogo.BackgroundImage = topBG;
                    picLogo.Visible = true;
                    picLogo.Location = new Point(0, 0);
                    picLogo.Size = areaSize;
                    lblVersion.Visible = false;
                    if (lblSkin.Visible)
                    {
                        lblSkin.Visible = false;
                        lstTopMenu.Location = new Point(lstTopMenu.Location.X + 30, lstTopMenu.Location.Y + 5);
                    }
                    lblVersion.ForeColor = Color.FromArgb(69, 83, 109);
                    lblCurBD.ForeColor = Color.FromArgb(69, 83, 109);
                    lblMore.Size = new Size(14, 16);
                    lblMore.BackgroundImage = TBContext.GetThemeResource("top_more.png", "");
                    lblMin.BackgroundImage = TBContext.GetThemeResource("top_min.png", "");
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                      ? TBContext.GetThemeResource("top_small.png", "")
                                                      : TBContext.GetThemeResource("top_max.png", "");
                    lblClose.BackgroundImage = TBContext.GetThemeResource("top_close.png", "");
                    break;
                case Global.theme7:
                    // Theme7 uses a fixed 124 px header with a 160 by 22 logo at 10,10 and white
                    // label text.
                    this.panelTop.Height = 124;
                    panelTop.BackgroundImage = TBContext.GetThemeResource("homeTopBg_blue.png", "");
                    picLogo.Location = new Point(10, 10);
                    picLogo.Size = new Size(160, 22);
                    picLogo.BackgroundImage = TBContext.GetThemeResource("logoNew.png", "");
                    picLogo.Visible = true;
                    picLogo.SizeMode = PictureBoxSizeMode.CenterImage;
                    lblVersion.Visible = false;
                    if (lblSkin.Visible)
                    {
                        lblSkin.Visible = false;
                        lstTopMenu.Location = new Point(lstTopMenu.Location.X, lstTopMenu.Location.Y + 5);
                    }
                    lblVersion.ForeColor = Color.White;
                    lblCurBD.ForeColor = Color.White;
                    lblMore.Size = new Size(15, 16);
                    lblMore.BackgroundImage = TBContext.GetThemeResource("top_more.png", "");
                    lblMin.BackgroundImage = TBContext.GetThemeResource("top_min.png", "");

                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                      ? TBContext.GetThemeResource("top_small.png", "")
                                                      : TBContext.GetThemeResource("top_max.png", "");
                    lblClose.BackgroundImage = TBContext.GetThemeResource("top_close.png", "");
                    break;
                case Global.theme9:
                    panLogin3.Visible = false;
                    // Theme9 uses a 190 px green header. panelTopChange becomes 190 - 80 = 110 px
                    // high, and the menu moves to Y 10, or Y 15 if the skin button still has to be
                    // hidden.
                    this.panelTop.Height = 190;
                    this.panelTop.BackColor = Color.FromArgb(108, 153, 1);
                    topBG = TBContext.GetThemeResource("AreaIco.png", "");
                    picLogo.BackgroundImage = topBG;
                    picLogo.Size = topBG.Size;
                    picLogo.Location = new Point(37, 23);
                    picLogo.Visible = true;
                    lblVersion.Visible = false;
                    panelTopChange.Padding = new Padding(30, 0, 0, 0);
                    panelTopChange.Height = panelTop.Height - 80;
                    lstTopMenu.Location = new Point(lstTopMenu.Location.X, 10);
                    if (lblSkin.Visible)
                    {
                        lblSkin.Visible = false;
                        lstTopMenu.Location = new Point(lstTopMenu.Location.X + 30, lstTopMenu.Location.Y + 5);
                    }
                    lblCurBD.ForeColor = Color.White;
                    break;
                default:
                    // A configured top colour wins and clears any background image. Without one,
                    // the image depends on whether a ProductCode setting exists.
                    if (TBContext.ThemeConfig.HomePage.PanTopColor != null)
                    {
                        this.panelTop.BackColor = ComFunction.GetThemeConfigColor(TBContext.ThemeConfig.HomePage.PanTopColor);
                        this.panelTop.BackgroundImage = null;
                    }
                    else
                    {
                        if (ConfigurationManager.AppSettings["ProductCode"] == null)
                        {
                            this.panelTop.BackgroundImage = Resources.homeTopBg_blue;
                        }
                        else
                        {
                            string shortDefaultSkin = AdvfrmHomeBase.GetDefaultSkin();
                            // A saved skin from GetDefaultSkin is used first. Only when it is
                            // empty is the ProductCode setting passed through CryptData.DeCode.
                            shortDefaultSkin = shortDefaultSkin == "" && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ProductCode"])
                                ? new CryptData().DeCode(ConfigurationManager.AppSettings["ProductCode"], "ProductCode") : shortDefaultSkin;
                            // With no saved skin and no decodable ProductCode, the skin defaults
                            // to "M20-1", which maps to the blue header.
                            shortDefaultSkin = shortDefaultSkin == "" ? "M20-1" : shortDefaultSkin;
                            string pic = null;
                            // Only the skin "M20-19" gets the homeTopBg_skin1 image. Every other
                            // skin value gets homeTopBg_blue1, loaded by its full resource name.
                            if (shortDefaultSkin.Equals("M20-19"))
                                pic = "homeTopBg_skin1.png";
                            else
                                pic = "homeTopBg_blue1.png";

                            Image img = ResourceHelper.GetImage("ZaldaLio.Common.Properties.Resources." + pic);

                            this.panelTop.BackgroundImage = img;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 默认打开窗体
        /// </summary>
        public void ShowDesk()
        {
            // Clearing mainPanel drops any hosted module panel. CurrentMainForm is not changed
            // here; callers that close a project clear it first.
            if (this.mainPanel.Controls.Count > 0) this.mainPanel.Controls.Clear();
            // An existing desk control is reused. Only the first call, or the first call after a
            // tab module disposed it, creates one for the theme.
            if (this.ctrDesk == null)
            {
                if (BasicDB.Instance.IfLightPro && BasicDB.Instance.FrmHomeType == Global.theme9)
                {
                    // Light edition with theme9 looks for a type named after the software area. If
                    // none is found, it falls back to HomeDeskCtlLight.
                    ctrDesk = Activator.CreateInstance(TBContext.GetExtType("TorveRex.Pro." + BasicDB.Instance.SoftWareArea + "HomeDeskCtl")) as HomeDeskCtlBase;
                    // The as-cast gives null when the created object is not a HomeDeskCtlBase, and
                    // that is what sends control to the HomeDeskCtlLight branch.
                    if (ctrDesk != null)
                    {
                        (ctrDesk as HomeDeskCtlBase).parentFormPro = this;
                        (ctrDesk as HomeDeskCtlBase).tBContext = TBContext;
                    }
                    else
                    {
                        ctrDesk = new HomeDeskCtlLight();
                        (ctrDesk as HomeDeskCtlLight).parentForm = this;
                        (ctrDesk as HomeDeskCtlLight).tBContext = TBContext;
                    }
                }
                else
                {
                    // Each theme gets its own desk type, except theme7, which reuses the theme5
                    // desk. The parent form and context are set before the control is added to
                    // mainPanel.
                    switch (TBContext.BasicDB.ThemeType)
                    {
                        case Global.theme1:
                            ctrDesk = new HomeDeskCtlT1();
                            (ctrDesk as HomeDeskCtlT1).parentForm = this;
                            (ctrDesk as HomeDeskCtlT1).tBContext = TBContext;
                            break;
                        case Global.theme2:
                            ctrDesk = new HomeDeskCtlLYT();
                            (ctrDesk as HomeDeskCtlLYT).parentForm = this;
                            (ctrDesk as HomeDeskCtlLYT).tBContext = TBContext;
                            break;
                        case Global.theme3:
                            ctrDesk = new HomeDeskCtlT3();
                            (ctrDesk as HomeDeskCtlT3).parentForm = this;
                            (ctrDesk as HomeDeskCtlT3).tBContext = TBContext;
                            break;
                        case Global.theme4:
                            ctrDesk = new HomeDeskCtlT4();
                            (ctrDesk as HomeDeskCtlT4).parentForm = this;
                            (ctrDesk as HomeDeskCtlT4).tBContext = TBContext;
                            break;
                        case Global.theme5:
                            ctrDesk = new HomeDeskCtlT5();
                            (ctrDesk as HomeDeskCtlT5).parentForm = this;
                            (ctrDesk as HomeDeskCtlT5).tBContext = TBContext;
                            break;
                        case Global.theme6:
                            ctrDesk = new HomeDeskCtlT6();
                            (ctrDesk as HomeDeskCtlT6).parentForm = this;
                            (ctrDesk as HomeDeskCtlT6).tBContext = TBContext;
                            break;
                        case Global.theme8:
                            ctrDesk = new HomeDeskCtlT8();
                            (ctrDesk as HomeDeskCtlT8).parentForm = this;
                            (ctrDesk as HomeDeskCtlT8).tBContext = TBContext;
                            break;
                        case Global.theme9:
                            ctrDesk = new HomeDeskCtlT9();
                            (ctrDesk as HomeDeskCtlT9).parentForm = this;
                            (ctrDesk as HomeDeskCtlT9).tBContext = TBContext;
                            break;
                        case Global.theme7:
                            ctrDesk = new HomeDeskCtlT5();
                            (ctrDesk as HomeDeskCtlT5).parentForm = this;
                            (ctrDesk as HomeDeskCtlT5).tBContext = TBContext;
                            break;
                        default:
                            // Any other theme prefers a desk type registered in ThemeTypelst under
                            // key "1" and falls back to HomeDeskCtl.
                            if (TBContext.ThemeTypelst.ContainsKey("1"))
                            {
                                ctrDesk = Activator.CreateInstance(TBContext.ThemeTypelst["1"]) as HomeDeskCtlBase;
                                (ctrDesk as HomeDeskCtlBase).tBContext = TBContext;
                                (ctrDesk as HomeDeskCtlBase).parentFormPro = this;
                            }
                            else
                            {
                                ctrDesk = new HomeDeskCtl();
                                (ctrDesk as HomeDeskCtl).parentForm = this;
                                (ctrDesk as HomeDeskCtl).tBContext = TBContext;
                            }
                            break;
                    }
                }
            }
            // Fill docking and the explicit size together make the desk take the whole panel as
            // soon as it is added.
            ctrDesk.Dock = DockStyle.Fill;
            ctrDesk.Size = this.mainPanel.Size;

            this.mainPanel.Controls.Add(ctrDesk);
            // The light theme9 desk reloads its file list on every ShowDesk call, including calls
            // that reuse an existing control.
            if (BasicDB.Instance.IfLightPro && BasicDB.Instance.FrmHomeType == Global.theme9 && (ctrDesk is HomeDeskCtlBase))
            {
                (ctrDesk as HomeDeskCtlBase).LoadFileList();
            }
            // Brings the home window forward after the desk is shown, for example after a project
            // is closed.
            this.BringToFront();
        }

        /// <summary>
        /// 检查vip是否可用
        /// </summary>
        /// <returns>true:正常 false不正常</returns>
        public override bool CheckUserType(LoginParams loginParams)
        {
            // Under theme9 the decision is made by CtrLockLYT and the hardware key. Other themes
            // ask loginTop. With no login control the answer is false.
            if (TBContext.BasicDB.ThemeType == Global.theme9)
            {
                CtrLockLYT lockCtrl = new CtrLockLYT();
                if (!lockCtrl.CheckVipByBiaoDuanNo(loginParams.BiaoDuanBM))
                {
                    // Under theme9, a section that is not VIP, or a module with no EffectiveType,
                    // is allowed without a key check.
                    return true;
                }
                if (string.IsNullOrEmpty(loginParams.EffectiveType))
                {
                    return true;
                }
                // When the CA context has a certificate unit name, the certificate name and serial
                // are refreshed into the global user before the lock control logs in.
                if (!string.IsNullOrEmpty(TBContext.CAContext.CertUnitName))
                {
                    CaCerInfo caCer = TBContext.ZtbCaExternalProxy.GetCertInfo("宽蓝");
                    AdvanceTBGlobalInfo.gUser.CertDanweiName = caCer.CertUnitName;
                    AdvanceTBGlobalInfo.gUser.CertDogNum = caCer.CertSN;
                }
                // The key check needs a CtrLockLYT control somewhere on this form. Without one,
                // access is denied.
                Control[] ctrs = this.Controls.Find("CtrLockLYT", true);
                if (ctrs.Length == 0)
                {
                    return false;
                }
                // DoLogin and LoadUser run on the control already on the form, not on lockCtrl
                // created above, so the user state comes from the visible lock panel.
                CtrLockLYT ctrl = (CtrLockLYT)ctrs[0];
                ctrl.DoLogin();
                ctrl.LoadUser();
                // No key serial after login means no access. With a serial, CanUse decides, and a
                // false answer falls through to the final false.
                if (string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.CertDogNum))
                {
                    return false;
                }
                else if (ctrl.CanUse(loginParams.BiaoDuanBM, loginParams.BiaoDuanName))
                {
                    return true;
                }
            }
            else
            {
                // Outside theme9 the login control alone decides, through CanUseVip.
                if (loginTop != null)
                {
                    return loginTop.CanUseVip(loginParams);
                }
            }
            return false;
        }

        /// <summary>
        /// 在线开票
        /// </summary>
        public void Invoice()
        {
            // Users of the "logout" login type skip login here. Everyone else must be logged in
            // before invoicing.
            if (string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.UserGuid) && !BasicDB.Instance.AdvancedLoginType.Equals("logout"))
            {
                // The login dialog is shown and the control refreshed, then UserGuid is checked
                // again, because the user may cancel the dialog.
                if (loginTop != null)
                {
                    loginTop.ShowLoginForm();
                    loginTop.InitLogin();
                }
                if (string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.UserGuid))
                {
                    MsgBox.ShowInformation("您未登录，请登录后再尝试开票!");
                    return;
                }
            }

            // The page path carries seven numbered placeholders. It is handed to WebBrowserForm
            // unchanged, and the logout branch below may replace it.
            string UriPath = "invoice/invoice802/ClientInvoice/BondMoney/Pages/Invoice_UserLogin.aspx?systemguid={0}&userguid={1}&username={2}&usercode={3}&productGuid={4}&certSN={5}&certUnitName={6}";

            // The base address comes from BQ_OrderUrl. In the logged-in branch an empty value is a
            // configuration error: the dialog result is set to Cancel and nothing opens.
            string UrlBase = BasicDB.Instance.BQ_OrderUrl;
            if (!BasicDB.Instance.AdvancedLoginType.Equals("logout"))
            {
                string BQProduct = BasicDB.Instance.BQ_ProductGuid;

                if (string.IsNullOrEmpty(UrlBase))
                {
                    MsgBox.ShowError("计费服务配置错误！");
                    this.DialogResult = DialogResult.Cancel;
                    return;
                }
                // After this step UrlBase always ends with an added "/", whichever branch runs.
                if (UrlBase.Contains("/"))
                {
                    UrlBase += "/";
                }
                else
                {
                    UrlBase += "/";
                }
                // The product guid is added only when the URL does not already carry one, ignoring
                // case.
                if (!string.IsNullOrEmpty(BQProduct) && !UrlBase.ToLower().Contains("productguid"))
                {
                    UrlBase = UrlBase + "?productGuid=" + BQProduct;
                }
                // The key serial from the global user is appended when one is known.
                if (!string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.CertDogNum))
                {
                    UrlBase = UrlBase + "&certSN=" + AdvanceTBGlobalInfo.gUser.CertDogNum;
                }
                // The assembled address is rewritten by Service_LoginPro.GetBQUrl, created with an
                // empty parameter dictionary, before the browser uses it.
                UrlBase = new Service_LoginPro(new Dictionary<string, object>()).GetBQUrl(UrlBase);
            }
            else
            {
                // The "logout" type needs a readable certificate serial number. Without one, the
                // invoice page is not opened.
                UriPath = TBContext.LoginManage.IsHLJCA() ? "igs/web/expert/ghpb.jsp?url=invoice" : UriPath;
                // For the logout type, the certificate serial comes straight from the CA context
                // instead of from the logged-in user.
                string certSN = TBContext.CAContext.GetCertSN();
                if (!string.IsNullOrEmpty(certSN))
                {
                    UrlBase = UrlBase + "&certSN=" + certSN;
                    string certUnitName = TBContext.CAContext.CertUnitName;
                    if (!string.IsNullOrEmpty(certUnitName))
                    {
                        // HttpUtility.UrlEncode turns spaces into '+' and other characters into
                        // percent-escaped UTF-8, so a unit name can be placed in the query string.
                        string uName = HttpUtility.UrlEncode(certUnitName);
                        UrlBase = UrlBase + "&certUnitName=" + uName;
                    }
                }
                else
                {
                    MsgBox.ShowInformation("未识别加密锁，请检查加密锁是否已经正确连接。");
                    return;
                }
            }
            // The mask stays up while the modal browser is open and is removed after it closes.
            ShowMaskLayer();
            // The browser opens modally at 1100 by 800. Activate afterwards brings the home window
            // forward again before the mask is removed.
            WebBrowserForm wbfm = new WebBrowserForm(UriPath, UrlBase, "开票");
            wbfm.TBContext = TBContext;
            wbfm.Size = new Size(1100, 800);
            wbfm.ShowDialog(this);
            this.Activate();
            HideMaskLayer();
        }
        /// <summary>
        /// 初始化进度条
        /// </summary>
        /// <param name="e"></param>
        private void TBContext_InitProcessBar(ProcessEventArgs e)
        {
            // Invoke is synchronous, so a worker thread that raises this event waits until the
            // display has been created on the UI thread.
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler d = new TBContext.ProcessHandler(TBContext_InitProcessBar);
                this.Invoke(d, new object[] { e });
            }
            else
            {
                // The display type is recorded before the switch, so DoProcess and ProcessEnd
                // follow this request even for a type the switch does not handle.
                currentShowType = e.PorcessSowType;
                switch (e.PorcessSowType)
                {
                    case ProcessEventArgs.SowType.floatBar:
                        // The floating bar stays inside the header panel and starts the save
                        // animation. The Tag keeps the starting message, because later DoProcess
                        // calls overwrite the label text.
                        IsBusy = true;
                        pnlProcess.Visible = true;
                        timerPic.Enabled = true;
                        timerPic.Start();
                        lblProcessInfo.Text = e.Message;
                        lblProcessInfo.Tag = e.Message;
                        break;
                    case ProcessEventArgs.SowType.processBar:
                        // A progress-bar request that arrives while a finish dialog is open, and
                        // that carries a finish state, does not open a new window. Later updates
                        // go to the finish dialog.
                        if (processState != null && e.FinshState != null)
                        {
                            currentShowType = ProcessEventArgs.SowType.dialogFinsh;
                            return;
                        }
                        IsBusy = true;
                        pnlProcess.Visible = false;
                        if (this.processfrm != null)
                        {
                            this.processfrm.Close();
                            this.processfrm = null;
                        }
                        // A new progress window gets its theme, title, batch text, range and
                        // close-box setting from the event. It is shown modeless, and the main
                        // form is disabled instead of using a modal dialog.
                        this.processfrm = new frmProcess();
                        this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                        this.processfrm.Title = e.Message;
                        processfrm.BatchMessage = e.BatchMessage;
                        processfrm.Minimum = e.minVal;
                        processfrm.Maximum = e.MaxVal;
                        processfrm.IsShowCloseBox = e.IsShowCloseBox;
                        this.processfrm.ShowInTaskbar = false;
                        this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                        this.processfrm.Show();
                        // The main window stays disabled until TBContext_ProcessEnd closes the
                        // matching progress window and enables it again.
                        this.Enabled = false;
                        break;
                    case ProcessEventArgs.SowType.indeterminate:
                        IsBusy = true;
                        pnlProcess.Visible = false;
                        if (this.processfrm != null)
                        {
                            this.processfrm.Close();
                            this.processfrm = null;
                        }
                        // The indeterminate window uses a Marquee bar and stays on top. It has no
                        // range, and later updates change only its message.
                        this.processfrm = new frmProcess();
                        this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                        this.processfrm.Title = e.Message;
                        this.processfrm.TopMost = true;
                        this.processfrm.ShowInTaskbar = false;
                        this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                        this.processfrm.Style = ProgressBarStyle.Marquee;
                        this.processfrm.Show();
                        this.Enabled = false;
                        break;
                    case ProcessEventArgs.SowType.dialogFinsh:
                        IsBusy = true;
                        // The finish dialog is owned by this form through Show(this). Its starting
                        // state comes from e.FinshState, and any later processBar request that
                        // carries a finish state is routed into it.
                        processState = new ProcessState();
                        processState.themeType = TBContext.BasicDB.ThemeType;
                        processState.Title = e.Message;
                        processState.FinshState = e.FinshState;
                        processState.Show(this);
                        this.Enabled = false;
                        break;
                    case ProcessEventArgs.SowType.processBatchBar:
                        IsBusy = true;
                        pnlProcess.Visible = false;
                        if (this.processfrm != null)
                        {
                            this.processfrm.Close();
                            this.processfrm = null;
                        }
                        // The batch bar is set up like the processBar window, except that it stays
                        // on top.
                        this.processfrm = new frmProcess();
                        this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                        this.processfrm.Title = e.Message;
                        processfrm.BatchMessage = e.BatchMessage;
                        processfrm.Minimum = e.minVal;
                        processfrm.Maximum = e.MaxVal;
                        processfrm.IsShowCloseBox = e.IsShowCloseBox;
                        this.processfrm.TopMost = true;
                        this.processfrm.ShowInTaskbar = false;
                        this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                        this.processfrm.Show();
                        this.Enabled = false;
                        break;
                    case ProcessEventArgs.SowType.floatBarDog:
                        IsBusy = true;
                        if (this.processIndicator != null)
                        {
                            this.processIndicator.Close();
                            this.processIndicator = null;
                        }
                        // The indicator gets this form as its parent before it is shown. The main
                        // window is then disabled until ProcessEnd closes it.
                        this.processIndicator = new frmProcessIndicator();
                        this.processIndicator.Message = e.Message;
                        this.processIndicator.ParentFrm = this;
                        this.processIndicator.Show();
                        this.Enabled = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 执行进度，非主线程访问主线程对象
        /// </summary>
        /// <param name="e"></param>
        private void TBContext_DoProcess(ProcessEventArgs e)
        {
            // DoEvents runs before the thread check, so pending messages are processed on the
            // calling thread on every update.
            Application.DoEvents();
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler d = new TBContext.ProcessHandler(TBContext_DoProcess);
                this.Invoke(d, new object[] { e });
                return;
            }

            // Updates go to whichever display TBContext_InitProcessBar chose last, through
            // currentShowType.
            if (currentShowType == ProcessEventArgs.SowType.floatBar)
            {
                IsBusy = true;
                lblProcessInfo.Text = e.Message;
            }
            else if (currentShowType == ProcessEventArgs.SowType.processBar)
            {
                IsBusy = true;
                if (this.processfrm != null)
                {
                    ////第一个位置如果有滚动文字就不赋值
                    if (e.CurrentVal == 0 && string.IsNullOrEmpty(processfrm.Title))
                    {
                        // The title is filled from the message only on the first value when no
                        // title is set yet. For example, an update with value 0 and an empty title
                        // uses its message as the title, and an update with value 5 never changes
                        // the title.
                        processfrm.Title = e.Message;
                    }
                    //当前执行文字
                    processfrm.Message = e.Message;
                    //批次文字
                    processfrm.BatchMessage = e.BatchMessage;
                    //下面数字
                    processfrm.CurrentValue = e.CurrentVal;
                }
            }
            else if (currentShowType == ProcessEventArgs.SowType.indeterminate)
            {
                IsBusy = true;
                if (this.processfrm != null)
                    this.processfrm.Message = e.Message;
            }
            else if (currentShowType == ProcessEventArgs.SowType.dialogFinsh)
            {
                IsBusy = true;
                if (processState != null)
                {
                    // The finish dialog stays on top from the OpenContruct step until the
                    // ConstructOk step.
                    if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.OpenContruct))
                        processState.TopMost = true;
                    if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.ConstructOk))
                        processState.TopMost = false;

                    // The dialog receives state, step, percent and message, and then Process()
                    // applies them together.
                    processState.State = e.State;
                    processState.CurrentStep = e.CurrentStep;
                    processState.Percent = e.CurrentVal;
                    processState.Msg = e.Message;
                    processState.Process();
                }
            }
            else if (currentShowType == ProcessEventArgs.SowType.processBatchBar)
            {
                IsBusy = true;
                if (this.processfrm != null)
                {
                    ////第一个位置如果有滚动文字就不赋值
                    if (e.CurrentVal == 0 && string.IsNullOrEmpty(processfrm.Title))
                    {
                        processfrm.Title = e.Message;
                    }
                    //当前执行文字
                    processfrm.Message = e.Message;
                    //批次文字
                    processfrm.BatchMessage = e.BatchMessage;
                    //下面数字
                    processfrm.CurrentValue = e.CurrentVal;
                }
            }
            else if( currentShowType == ProcessEventArgs.SowType.floatBarDog)
            {
                // The indicator's message is updated only while the indicator exists. IsBusy is
                // set either way.
                if (processIndicator != null)
                {
                    processIndicator.Message = e.Message;
                }
                IsBusy = true;
            }

        }
        /// <summary>
        /// 替换windows文件和目录中的非法字符 "\ / : * ? < > |
        /// </summary>
        /// <param name="prjName"></param>
        /// <returns></returns>
        public string ReplaceRegSymbol(string prjName)
        {
            // Each listed character gets a backslash in front of it, so a project name can be used
            // as a literal inside a regex. For example, "a*b" becomes "a\*b". The backslash is
            // handled first, so backslashes added later are not escaped again.
            string[] infoFilterWord = { @"\", "/", @":", @"*", @"?", @"<", @">", @"|", @"""", @"&", @"$", @"%", @".", @"+", @"(", @")", @"[", @"]", @"{", @"}", @"^", @"#" };
            foreach (string ch in infoFilterWord)
            {
                prjName = prjName.Replace(ch, @"\" + ch);
            }
            // Characters outside the list, such as '-', are left as they are.
            return prjName;
        }

        /// <summary>
        /// 结束执行
        /// </summary>
        /// <param name="e"></param>
        private void TBContext_ProcessEnd(ProcessEventArgs e)
        {
            // Closes whatever display currentShowType names. Each window-based display re-enables
            // the main form only when its window still existed, while the floating bar never
            // disables the form.
            if (this.InvokeRequired)
            {
                TBContext.ProcessHandler d = new TBContext.ProcessHandler(TBContext_ProcessEnd);
                this.Invoke(d, new object[] { e });
            }
            else
            {
                if (currentShowType == ProcessEventArgs.SowType.floatBar)
                {
                    IsBusy = false;
                    // "保存" is the Tag set by the auto-save floating bar. Other floating tasks skip
                    // the backup time lookup.
                    if (lblProcessInfo.Tag.ToString() == "保存")
                    {
                        // Every file in the SaveProject folder under the startup path is scanned.
                        // The folder must exist, or Directory.GetFiles throws.
                        string[] backupFiles = Directory.GetFiles(System.Windows.Forms.Application.StartupPath + "/SaveProject/");
                        string cur = TBContext.ProjectFileInfo.ProjectName;
                        // This is a sentinel date. If it is unchanged after the scan, no backup
                        // matched and the message is left as it is.
                        DateTime lastWtime = Convert.ToDateTime("1990-01-01");
                        foreach (string file in backupFiles)
                        {
                            DataGridViewRow nr = new DataGridViewRow();
                            // A file matches when its name contains the escaped project name, then
                            // optional digits, then the project extension. The newest write time
                            // among the matches is shown as the last auto-save time.
                            if (new System.Text.RegularExpressions.Regex(ReplaceRegSymbol(cur) + @"(\d)*" + TBContext.BasicDB.ExtendFileName).IsMatch(file))
                            {
                                FileInfo fi = new FileInfo(file);
                                if (fi.LastWriteTime > lastWtime)
                                    lastWtime = fi.LastWriteTime;
                            }
                        }
                        // Only when a backup matched does the label switch to the latest save time
                        // in HH:mm form and the image to the success picture.
                        if (!lastWtime.ToString("yyyy-MM-dd").Equals("1990-01-01"))
                        {
                            lblProcessInfo.Text = "自动保存 " + lastWtime.ToString("HH:mm");
                            picProcessInfo.Image = Properties.Resources.saveSuccess;
                        }
                        closeCount = 3;
                    }
                    closeCount = 1;
                    // The timer ticks every 1000 ms. With closeCount at 1, the first tick counts
                    // down to 0 and the second tick hides the panel, so the panel stays up about
                    // two seconds.
                    closeProcessInfoTimer.Start();
                    timerPic.Enabled = false;
                    timerPic.Stop();
                }
                else if (currentShowType == ProcessEventArgs.SowType.processBar)
                {
                    // The processBar, indeterminate and processBatchBar branches close the shared
                    // processfrm the same way. If it was already closed, the form stays disabled
                    // until another branch enables it.
                    IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.indeterminate)
                {
                    IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.dialogFinsh)
                {
                    IsBusy = false;
                    if (processState != null)
                    {
                        // The finish dialog is closed and the field cleared, so the next
                        // processBar request opens a normal progress window again.
                        processState.Close();
                        processState = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.processBatchBar)
                {
                    IsBusy = false;
                    if (this.processfrm != null)
                    {
                        this.processfrm.Close();
                        this.processfrm = null;
                        this.Enabled = true;
                    }
                }
                else if (currentShowType == ProcessEventArgs.SowType.floatBarDog)
                {
                    IsBusy = false;
                    if (this.processIndicator != null)
                    {
                        // The indicator is closed and the main form re-enabled, the same way as
                        // for the other window-based displays.
                        this.processIndicator.Close();
                        this.processIndicator = null;
                        this.Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// 自动保存工程
        /// </summary>
        public override void AutoSaveProject(object isAutoSave)
        {
            // The method returns without doing anything when there is no project info, no project
            // file path or no current project.
            if (TBContext.ProjectFileInfo == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(TBContext.ProjectFilePathName))
            {
                return;
            }
            // Only timer-driven saves give way to a running task. A save the user asks for goes
            // ahead even while busy. isAutoSave must be a boxed bool, because the cast throws on
            // null or on any other type.
            if ((bool)isAutoSave && IsBusy)
                return;
            if (TBContext.ProjectFileInfo.CurrentProject == null)
                return;

            // The toolbar lock, the busy flag and the auto-save flag are all undone in finally, so
            // an exception or an early return cannot leave the window locked. Exceptions are
            // swallowed here.
            try
            {
                //禁止用户操作
                lstLToolbar.Enabled = false;

                IsBusy = true;
                //是否时自动保存.
                TBContext.ProjectFileInfo.IsAutoSaveProject = (bool)isAutoSave;

                //项目存储路径
                string pathFile = TBContext.ProjectFilePathName;
                // The project's own folder and the SaveProject folder are both passed to
                // DirectoryOpi.Exists with true before anything is written.
                DirectoryOpi.Exists(Path.GetDirectoryName(pathFile), true);
                //保存工程

                string tempPath = System.Windows.Forms.Application.StartupPath + "/SaveProject/";
                DirectoryOpi.Exists(tempPath, true);
                string prjPath = tempPath + @"\" + TBContext.ProjectFileInfo.ProjectName;
                string ext = TBContext.BasicDB.ExtendFileName;
                // The save runs before the floating bar starts. The finally block always raises
                // ProcessEnd, which ends whichever display currentShowType names, even if an
                // exception came before this bar started.
                TBContext.SaveProject((bool)isAutoSave);
                // This starts the floating "保存" indicator. TBContext_ProcessEnd looks for the same
                // text in lblProcessInfo.Tag to show the time of the latest backup.
                TBContext.FireInitProcessBar(@"保存", 0, 100, ProcessEventArgs.SowType.floatBar, false, "", null);
                // Backups are copies of the saved project file. If the save left no file, no slot
                // is touched.
                if (!File.Exists(pathFile))
                    return;
                // Find the first free backup slot. Slots 1 to 9 are named "_01" to "_09" and slot
                // 10 is "_10". If "_01" to "_04" exist, a stops at 5. If all ten exist, the loop
                // runs out and a ends at 11.
                int a = 1;
                for (; a <= 10; a++)
                {
                    if (a == 10)
                    {
                        if (File.Exists(prjPath + "_" + a + ext))
                            continue;
                        else
                            break;
                    }
                    if (File.Exists(prjPath + "_0" + a + ext))
                        continue;
                    else
                        break;
                }
                //10个位置没有自动保存工程;则直接保存
                if (a < 10)
                {
                    // A free slot below 10 gets the two-digit name. For example, a = 5 copies the
                    // project file to prjPath + "_05" + ext.
                    if (File.Exists(pathFile))
                        File.Copy(pathFile, prjPath + "_0" + a + ext);
                }
                else if (a == 10)
                {
                    // Slot 10 is the only one without a leading zero, so it is built as "_10".
                    if (File.Exists(pathFile))
                        File.Copy(pathFile, prjPath + "_" + a + ext);
                }
                //10位置都有工程,删除编号最小的一个 然后给最小位置赋值
                else
                {
                    //删除编号最小的
                    string newfilePath = prjPath + "_0" + 1 + ext;
                    // The file attributes are changed before the delete, so File.Delete is not
                    // refused on this file.
                    ComFunction.SetFileAttributes(newfilePath);
                    File.Delete(newfilePath);
                    //其他向前靠
                    for (int i = 2; i < 10; i++)
                    {
                        // With all ten slots full, "_02" to "_09" each move down one place and
                        // "_10" becomes "_09". This frees "_10" for the newest copy, so "_01" is
                        // always the oldest backup and "_10" the newest.
                        if (File.Exists(prjPath + "_0" + i + ext))
                        {
                            File.Move(prjPath + "_0" + i + ext, prjPath + "_0" + (i - 1) + ext);
                        }
                    }
                    if (File.Exists(prjPath + "_10" + ext))
                    {
                        File.Move(prjPath + "_10" + ext, prjPath + "_09" + ext);
                    }
                    //自动保存工程
                    if (File.Exists(pathFile))
                        File.Copy(pathFile, prjPath + "_10" + ext);
                }
                //用户点击进行的自动保存才弹窗提示
                if (isAutoSave != null && (bool)isAutoSave)
                {
                    // The notice setting is read from the configuration only while the cached
                    // value is empty. The popup appears only when it equals "弹窗提示".
                    if (string.IsNullOrEmpty(AutoSaveNotice))
                    {
                        AutoSaveNotice = ConfigurationManager.AppSettings["AutoSaveNotice"];
                    }
                    if (AutoSaveNotice == "弹窗提示")
                    {
                        PopFrm(this);
                    }
                }


            }
            catch (Exception) { }
            finally
            {
                // The auto-save flag is reset, the busy flag cleared, the float bar ended and the
                // toolbar re-enabled, in this order, whether the body returned, finished or threw.
                TBContext.ProjectFileInfo.IsAutoSaveProject = false;
                IsBusy = false;
                TBContext.FireProcessEnd();
                lstLToolbar.Enabled = true;
            }
        }

        private async void PopFrm(Control mainfrm)
        {
            // Calls from other threads are marshalled through mainPanel.Invoke. On the UI thread,
            // a BackScrollForm is shown with this form as its home.
            if (this.InvokeRequired)
            {
                PopFrmDlg d = new PopFrmDlg(PopFrm);
                this.mainPanel.Invoke(d, new object[] { mainfrm });
            }
            else
            {
                new BackScrollForm
                {
                    frmhome = mainfrm as EpHomeBase
                }.ScrollShow();
            }
        }
        private delegate void PopFrmDlg(Control frm);

        /// <summary>
        /// 显示遮罩模拟模态窗口问题
        /// </summary>
        public override void ShowMaskLayer()
        {
            // Only one mask exists at a time; calls made while a mask is open do nothing. The mask
            // is an indicator with its progress part hidden and this form as parent.
            if (this.maskLayer == null)
            {
                this.maskLayer = new frmProcessIndicator();
                this.maskLayer.ParentFrm = this;
                this.maskLayer.HideProcess = true;
                this.maskLayer.Show();
            }
        }

        /// <summary>
        /// 关闭遮罩层
        /// </summary>
        public override void HideMaskLayer()
        {
            // Closing and clearing the field allow the next ShowMaskLayer call to create a new
            // mask.
            if (maskLayer != null)
            {
                maskLayer.Close();
                maskLayer = null;
            }
        }

        /// <summary>
        /// The mask window created by ShowMaskLayer and closed by HideMaskLayer; null while no mask
        /// is open.
        /// </summary>
        frmProcessIndicator maskLayer;//遮罩层  防止子窗体弹出后 我这个窗体可以在点击
        /// <summary>
        /// Windows sends WM_DEVICECHANGE, 0x0219, when a device arrives or is removed.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Message number compared in WndProc; when it arrives it is stored in ReceiveParm and the
        /// application exits.
        /// </summary>
        public const int WM_USERDETECTION = 0x0407;
        /// <summary>
        /// Stays 0 until WndProc records WM_USERDETECTION. frmHome_FormClosing compares it to skip
        /// the exit question.
        /// </summary>
        int ReceiveParm = 0;//判断是否是加密锁用户检测消息导致的退出 是否需要提示

        /// <summary>
        /// 关闭窗体前触发
        /// </summary>
        protected override void frmHome_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while a task is running. A normal close asks for confirmation. A
            // close caused by device removal does not.
            if (IsBusy)
            {
                // The close is refused while any progress display or save is marked busy, even
                // when the close was caused by a key removal.
                MsgBox.ShowInformation("程序正忙!请稍后...");
                e.Cancel = true;
                return;
            }
            else if (ReceiveParm != WM_USERDETECTION)
            {
                if (!MsgBox.ShowQuestionOKCancel("确定退出?"))
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// 窗口回调
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base procedure runs first so normal message handling is unchanged. The checks
            // below only react to the messages.
            base.WndProc(ref m);
            if (m.Msg == WM_DEVICECHANGE)   //识别U盘
            {
                // The context is notified on every WM_DEVICECHANGE, whatever kind of change the
                // message reports.
                TBContext.fireUSBKeyChanged();
            }
            if (m.Msg == WM_USERDETECTION)  //识别智能卡拔出
            {
                // This is recorded before Application.Exit, so frmHome_FormClosing skips the exit
                // confirmation for a removed key or smart card.
                ReceiveParm = WM_USERDETECTION;
                // The reason is logged, queued messages are processed, and then Application.Exit
                // closes the forms.
                Golobal.Log.Info("检测到软加密锁或智能卡拔出");
                //退出当前系统。
                Application.DoEvents();
                Application.Exit();
            }
        }

        private void closeProcessInfoTimer_Tick(object sender, EventArgs e)
        {
            // Each tick lowers the count by one. The tick that finds it at zero stops the timer
            // and hides the panel.
            if (closeCount > 0)
            {
                closeCount--;
            }
            else
            {
                closeProcessInfoTimer.Enabled = false;
                closeProcessInfoTimer.Stop();
                pnlProcess.Visible = false;
            }
        }

        int imgIndex = 0;
        private void timerPic_Tick(object sender, EventArgs e)
        {
            // The save animation cycles through frames save0 to save23. At the 40 ms timer
            // interval, one cycle takes about 0.96 s.
            if (imgIndex == 24)
            {
                imgIndex = 0;
            }
            // The frame resource name is a fixed prefix followed by the index, so imgIndex must
            // stay within 0 to 23. Invalidate makes the new frame paint at once.
            Image img = ResourceHelper.getImageFromResource("投标文件制作;TorveRex.Properties.Resources.save" + imgIndex.ToString());


            picProcessInfo.Image = img;
            picProcessInfo.Invalidate();


            imgIndex++;
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        protected override void ExitApplication()
        {
            // The tool access is logged first, and any failure of the log is ignored so it cannot
            // stop the exit.
            try
            {
                new AccessLogHelper().AddToolLog(AccessLogType.OpenToolType, System.DateTime.Now.ToString());
            }
            catch
            { }

            try
            {
                // The window is disabled, the main form is asked to prepare to close, and its
                // answer does not stop the exit. The project is then saved with a boxed-false
                // request.
                this.Enabled = false;
                //关闭当前工程
                if (CurrentMainForm != null)
                    CurrentMainForm.OnPrepareClose();
                // If saving fails, the temp and cache cleanup is skipped. The finally block still
                // runs.
                if (TBContext.SaveProject(false))
                {
                    //删除临时文件。
                    TBContext.ProjectFileInfo.TruncateTempPath(false);
                    if (TBContext.IsNeedClearCefCache)
                    {
                        DirectoryOpi.TruncateDirPath(TBContext.CefCachePath, false);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // When CEF was started, the process is killed outright, so base.ExitApplication is
                // not reached on that path.
                if (TBContext.IsInitCef)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
            base.ExitApplication();
        }

        /// <summary>
        /// Keeps the project label centred after each resize and refreshes the maximize button for
        /// the new window state.
        /// </summary>
        private void frmHomePro_SizeChanged(object sender, EventArgs e)
        {
            this.lblCurBD.Location = new Point((this.panelTop.Width - lblCurBD.Width) / 2, lblCurBD.Location.Y);
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme4:
                case Global.theme5:
                case Global.theme6:
                case Global.theme8:
                case Global.theme2:
                case Global.theme7:
                    // Themes 1 to 8 use the themed top_small and top_max images, matching
                    // ChangeDefaultStyle. Any other theme uses the built-in max and normal
                    // resources.
                    this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                             ? TBContext.GetThemeResource("top_small.png", "")
                                                             : TBContext.GetThemeResource("top_max.png", "");
                    break;
                default:
                    this.lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                           ? Resources.max
                                                           : Resources.normal;
                    break;
            }
        }

        private void lblMore_MouseEnter(object sender, MouseEventArgs e)
        {
            // Themes 1, 3, 5, 7, 9, 10 and 11 load hover images from the theme. All other themes
            // use built-in resources. The other window buttons below use the same theme list.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMore.BackgroundImage = TBContext.GetThemeResource("top_more_hover.png", "");
                    break;
                default:
                    lblMore.BackgroundImage = Resources.more_Hover;
                    break;
            }
        }

        private void lblMore_MouseLeave(object sender, EventArgs e)
        {
            // Restores the normal image for the same themes that the enter handler styled.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMore.BackgroundImage = TBContext.GetThemeResource("top_more.png", "");
                    break;
                default:
                    lblMore.BackgroundImage = Resources.more;
                    break;
            }
        }

        private void lblMin_MouseEnter(object sender, MouseEventArgs e)
        {
            // The minimize button swaps between top_min_hover and top_min for the themed list, and
            // between the built-in min images otherwise.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMin.BackgroundImage = TBContext.GetThemeResource("top_min_hover.png", "");
                    break;
                default:
                    lblMin.BackgroundImage = Resources.min_Hover;
                    break;
            }
        }

        private void lblMin_MouseLeave(object sender, EventArgs e)
        {
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMin.BackgroundImage = TBContext.GetThemeResource("top_min.png", "");
                    break;
                default:
                    lblMin.BackgroundImage = Resources.min;
                    break;
            }
        }

        private void lblClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // The close button follows the same theme split as the other header buttons.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblClose.BackgroundImage = TBContext.GetThemeResource("top_close_hover.png", "");
                    break;
                default:
                    lblClose.BackgroundImage = Resources.close_Hover;
                    break;
            }
        }

        private void lblClose_MouseLeave(object sender, EventArgs e)
        {
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblClose.BackgroundImage = TBContext.GetThemeResource("top_close.png", "");
                    break;
                default:
                    lblClose.BackgroundImage = Resources.close;
                    break;
            }
        }

        private void lblMax_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the window is Normal the hover image is the maximize picture. When maximized
            // it is the restore picture.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                           ? TBContext.GetThemeResource("top_max_hover.png", "")
                                                           : TBContext.GetThemeResource("top_small_hover.png", "");
                    break;
                default:
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                           ? Resources.max_Hover
                                                           : Resources.normal_Hover;
                    break;
            }
        }

        private void lblMax_MouseLeave(object sender, EventArgs e)
        {
            // Leaving restores the non-hover image for the current window state, using the same
            // theme split as on enter.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme1:
                case Global.theme3:
                case Global.theme5:
                case Global.theme7:
                case Global.theme9:
                case Global.theme10:
                case Global.theme11:
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                           ? TBContext.GetThemeResource("top_max.png", "")
                                                           : TBContext.GetThemeResource("top_small.png", "");
                    break;
                default:
                    lblMax.BackgroundImage = this.WindowState == FormWindowState.Normal
                                                           ? Resources.max
                                                           : Resources.normal;
                    break;
            }
        }

        public override void OneTool_MouseLeave(object sender, EventArgs e)
        {
            // Themes 9, 10, 11 and 12 give the caption a light gold colour on leave, and theme13 a
            // near-black one. Other themes use the base behaviour.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme9:
                case Global.theme11:
                case Global.theme12:
                case Global.theme10:
                    {
                        // The sender must be an AdvToolBarLItemTemplate, or the cast gives null
                        // and reading Caption throws.
                        DSkin.DirectUI.DuiBaseControl Caption = (sender as AlvorioCtlDSkin.Template.AdvToolBarLItemTemplate).Caption;
                        Caption.ForeColor = Color.FromArgb(233, 211, 179);
                    }
                    break;
                case Global.theme13:
                    {
                        DSkin.DirectUI.DuiBaseControl Caption = (sender as AlvorioCtlDSkin.Template.AdvToolBarLItemTemplate).Caption;
                        Caption.ForeColor = Color.FromArgb(0x22, 0x22, 0x22);
                    }
                    break;
                default:
                    base.OneTool_MouseLeave(sender, e);
                    break;
            }

        }

        public override void OneTool_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover, themes 9 to 12 turn the caption white and theme13 purple. Other themes use
            // the base behaviour.
            switch (TBContext.BasicDB.ThemeType)
            {
                case Global.theme9:
                case Global.theme12:
                case Global.theme11:
                case Global.theme10:
                    {
                        DSkin.DirectUI.DuiBaseControl Caption = (sender as AlvorioCtlDSkin.Template.AdvToolBarLItemTemplate).Caption;
                        Caption.ForeColor = Color.White;
                    }
                    break;
                case Global.theme13:
                    {
                        DSkin.DirectUI.DuiBaseControl Caption = (sender as AlvorioCtlDSkin.Template.AdvToolBarLItemTemplate).Caption;
                        Caption.ForeColor = Color.FromArgb(0x5f, 0x25, 0x8a);
                    }
                    break;
                default:
                    base.OneTool_MouseEnter(sender, e);
                    break;
            }

        }

        #region 加密锁

        /// <summary>
        /// 处理加密锁异常的信息
        /// </summary>
        Alvorio.QB.ZLGLSenDog5.callback ckFun;
        /// <summary>
        /// 接收Action后更新界面
        /// </summary>
        public uint handle_service_msg(uint message, UIntPtr wparam, UIntPtr lparam)
        {
            // Sense5 calls this with service messages. It always returns 0. Key removal closes the
            // window, a protection-policy arrival reads the key again and shows its info, a policy
            // end hides the info, and key insertion does nothing.
            switch (message)
            {
                case (uint)Global.EPPROTSERVICE_MSG.EPMSG_DOG_UNPLUGED:
                    // When the key is unplugged, the window is closed. That goes through
                    // frmHome_FormClosing, so the normal busy and confirm rules apply.
                    Golobal.Log.Info("检测到加密锁拔出，程序要退出");
                    this.Close();
                    break;
                case (uint)Global.EPPROTSERVICE_MSG.EPMSG_PROT_PLY_ARRIVED:
                    if (ReadLockInfo())
                    {
                        SetLockInfo(lockDWName, lockShellNo, true);
                    }
                    break;
                case (uint)Global.EPPROTSERVICE_MSG.EPMSG_PROT_PLY_END:
                    SetLockInfo("", "", false);
                    break;
                case (uint)Global.EPPROTSERVICE_MSG.EPMSG_DOG_PLUGED:

                    break;
            }
            return 0;
        }

        /// <summary>
        /// 设置顶部加密锁锁信息
        /// </summary>
        public void SetLockInfo(string dwName, string sN, bool ifShowSense5Info)
        {
            // Key service callbacks can arrive off the UI thread, so the label update is
            // marshalled to the form's thread.
            if (lblLockInfo.InvokeRequired)
            {
                // The label text is built from the unit name and serial. For example, unit "A" and
                // serial "1" give "当前用户:A,登录证书编号1". Showing the key info hides the login control;
                // clearing it brings the login control back.
                SetLockInfoCallBack d = SetLockInfo;
                this.Invoke(d, new object[] { dwName, sN, ifShowSense5Info });
            }
            else
            {
                if (ifShowSense5Info)
                {
                    lblLockInfo.Text = "当前用户:" + dwName + ",登录证书编号" + sN;
                    loginTop.Visible = false;
                    lblLockInfo.Visible = true;
                    dSkinToolTip1.SetToolTip(lblLockInfo, lblLockInfo.Text);
                }
                else
                {
                    loginTop.Visible = true;
                    lblLockInfo.Visible = false;
                }
            }
        }
        private delegate void SetLockInfoCallBack(string dwName, string sN, bool ifShowSense5Info);

        public void SetMessageForm(string msg)
        {
            // Calls from other threads are marshalled with Invoke, so a non-UI caller waits until
            // the message box is closed.
            if (this.InvokeRequired)
            {
                SetMessageFormCallBack d = SetMessageForm;
                this.Invoke(d, new object[] { msg });
            }
            else
            {
                MessageForm mf = new MessageForm(msg, 2, null, "信息提示", "", "", 0, 0, true);
                mf.ShowDialog(this);
            }
        }
        private delegate void SetMessageFormCallBack(string text);

        #endregion

        #region Sense5
        /// <summary>
        /// 读取加密锁信息
        /// </summary>
        /// <returns></returns>
        public bool ReadLockInfo()
        {
            // The callback is registered with Sense5 on every read. The unit name and the two
            // numbers are written by ref into the lock fields, which SetLockInfo then displays.
            Alvorio.QB.ZLGLSenDog5.Sense5.GetSense5Key(ckFun);
            uint nRet;
            nRet = Alvorio.QB.ZLGLSenDog5.Sense5.GetDWName(ref lockDWName);
            // Success needs both the unit name and the serial number reads to return 0. Either
            // failure is logged and gives false.
            if (nRet == 0)
            {
                if (Alvorio.QB.ZLGLSenDog5.Sense5.GetNum(ref lockShellNo, ref lockLocNo) != 0)
                {
                    Golobal.Log.Info("Sense5.GetDWName=" + nRet);
                    return false;
                }
            }
            else
            {
                Golobal.Log.Info("Sense5.GetDWName=" + nRet);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the key's start and end dates as strings for the given number when Sense5
        /// reports 0, and the service message otherwise.
        /// </summary>
        public ReadDog5NewResult GetLockYXQByZy(string zy)
        {
            // Convert.ToUInt32 throws if zy is not an unsigned number.
            uint vipZY = Convert.ToUInt32(zy);
            ReadDog5NewResult result = new ReadDog5NewResult();
            string startDate = "";
            string endDate = "";
            string msg = "";
            if (Alvorio.QB.ZLGLSenDog5.Sense5.IsVipDateOk(vipZY, ref startDate, ref endDate, ref msg) == 0)
            {
                result.startDate = startDate;
                result.endDate = endDate;
                result.IfReadSuccess = true;
            }
            else
            {
                result.IfReadSuccess = false;
                result.ErrorMsg = msg;
            }
            return result;
        }

        /// <summary>
        /// 发现无服务费权限，调用卸载程序卸载客户端。
        /// </summary>
        public void UninstallPro()
        {
            // Looks up the install root under LightCompareRegName and appends a fixed installer
            // file name. The installer runs only if that file exists.
            string instUninstallPath = ComFunction.GetInstallRoot(BasicDB.Instance.LightCompareRegName);
            // Without a registered install root, nothing is run.
            if (string.IsNullOrEmpty(instUninstallPath))
            {
                return;
            }
            instUninstallPath += "evlavel.招投标辅助工具V8.0(工程投标版).msi";
            if (File.Exists(instUninstallPath))
            {
                ComFunction.RunInstallMSI(instUninstallPath);
            }
        }

        #endregion

        #region 购买VIP
        public override void ShowBuyVip(string BiaoDuanBH, string AreaCode)
        {
            // The purchase form needs a login control, so the call does nothing when loginTop is
            // null.
            if (loginTop != null)
            {
                loginTop.ShowVipForm(AdvanceTBGlobalInfo.gUser.UserGuid, BiaoDuanBH, AreaCode);
            }
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Unit name read from the key by ReadLockInfo and shown by SetLockInfo. It starts empty
        /// until the first successful read.
        /// </summary>
        private string lockDWName = "";
        /// <summary>
        /// 求锁序列号
        /// </summary>
        private string lockShellNo = "";
        /// <summary>
        /// 求锁签发编号
        /// </summary>
        private string lockLocNo = "";

        /// <summary>
        /// One binding between a toolbar item and a context field name. BindProp is either
        /// "Visible" or "Enabled", and BindValue is the field name without braces that serves as
        /// the key in navbindLst.
        /// </summary>
        private class NavBindInfo
        {
            public DSkin.DirectUI.DuiBaseControl toolItem { get; set; }
            public string BindProp { get; set; }
            public string BindValue { get; set; }
        }
    }
}
