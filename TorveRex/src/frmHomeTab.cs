  /*
   * The main tabbed window of the tool. On load it runs the startup login flow, sizes the title
   * bar, adds the home desk tab, and reopens a project if CurrentProjectPath is set. Every menu
   * module passes through OpenCustomForm, which checks platform exclusion, the current container
   * form, login and VIP rights, the hardware lock and any agreement, then either handles a
   * built-in module code or builds a form and shows it modally, inside the desk's middle panel, or
   * as a new tab. Progress events from TBContext pick a progress window in
   * TBContext_InitProcessBar and record the choice in currentShowType, which TBContext_DoProcess
   * and TBContext_ProcessEnd read, so the three events must arrive in that order. IsBusy is shared
   * by progress handling, auto-save and closing: while it is set, auto-saves are skipped and the
   * window refuses to close.
   */
  namespace TorveRex
  {
      using DSkin.Controls;
      using DSkin.DirectUI;
      using AlvorioCtlDSkin;
      using AlvorioCtlDSkin.Controls;
      using TorveRex.Bizlogic;
      using TorveRex.Bizlogic.@global;
      using TorveRex.Bizlogic.Common;
      using TorveRex.Bizlogic.EntityPro;
      using TorveRex.Bizlogic.Helper;
      using TorveRex.Bizlogic.Properties;
      using TorveRex.Bizlogic.ProViews;
      using TorveRex.Bizlogic.Service;
      using TorveRex.HomeDesk;
      using TorveRex.ModuleForm;
      using TorveRex.Pro;
      using TorveRex.Pro.Component;
      using TorveRex.Pro.ProForm;
      using ZaldaLio.Common;
      using ZaldaLio.Common.BaseForm;
      using ZaldaLio.Common.Entity;
      using ZaldaLio.Common.Enum;
      using System;
      using System.Collections.Generic;
      using System.ComponentModel;
      using System.Diagnostics;
      using System.Drawing;
      using System.IO;
      using System.Reflection;
      using System.Runtime.CompilerServices;
      using System.Threading;
      using System.Web;
      using System.Windows.Forms;
      using EntityPro = TorveRex.Bizlogic.EntityPro;
      using Ini = TorveRex.Bizlogic.Ini;
      using ElnoLia;

      /// <summary>
      /// Adds and switches tabs through frmTabHomeBase members such as AddMenuTabItem,
      /// ResetTabSelected and OpenFormByModuleCode. A module code is used both as the tab page key
      /// in mainTabControl and as the key in TabBaseForms, so the same code finds, vetoes and
      /// removes a tab.
      /// </summary>
      public class frmHomeTab : frmTabHomeBase
      {
          private TBContext at;
          private string au;
          /// <summary>
          /// Created once by ShowDesk and reused after that. For container targets, OpenCustomForm
          /// and ReplaceHome empty its home desk and put a form's panel into its pnlMid.
          /// </summary>
          public HomeDeskBQ ctrDesk;
          /// <summary>
          /// The BaseForm last placed into the desk's middle panel. Its OnSwitchTab returning false
          /// stops OpenCustomForm from opening another module and makes TabItem_MouseClick fall
          /// back to the first tab.
          /// </summary>
          private BaseForm CurrentMainForm;
          /// <summary>
          /// Forms open in tabs, keyed by module code. CloseTabPage disposes and removes an entry,
          /// SaveProjectBeforeExit calls OnPrepareClose on every entry, and the "I_1_4" entry can
          /// stop a project from closing.
          /// </summary>
          public Dictionary<string, BaseForm> TabBaseForms;
          /// <summary>
          /// The login control. Most login, VIP and notice methods do nothing, or fall back to a
          /// default answer, while it is null.
          /// </summary>
          public HomeLoginBase loginTop;
          private LorroLin.frmProcess processfrm;
          private LorroLin.frmProcessIndicator processIndicator;
          private LorroLin.frmProcessStep processStep;
          private ProcessState processState;
          /// <summary>
          /// Written by TBContext_InitProcessBar and read by TBContext_DoProcess and
          /// TBContext_ProcessEnd to choose which progress window to update or close. It is set to
          /// Null when no window is shown, so later progress events are ignored.
          /// </summary>
          private ProcessEventArgs.SowType currentShowType;
          private int closeCount;
          /// <summary>
          /// Set while a progress window or a save is running. AutoSaveProject skips auto-saves
          /// while it is set, and frmTabHomeBase_FormClosing cancels closing.
          /// </summary>
          protected bool IsBusy;
          /// <summary>
          /// A single overlay window. ShowMaskLayer and ShowLoadingMaskLayer create it only when it
          /// is null, and HideMaskLayer closes it and sets it back to null, so repeated shows never
          /// stack and a single hide removes it.
          /// </summary>
          private LorroLin.frmProcessIndicator maskLayer;
          private LorroLin.HomePageTip frmHomePageTip;
          /// <summary>
          /// 537 is 0x0219, the standard Windows device-change message; WndProc turns it into
          /// TBContext.fireUSBKeyChanged.
          /// </summary>
          public const int WM_DEVICECHANGE = 537;
          /// <summary>
          /// 1031 is 0x407, a message number in the application-defined WM_USER range that WndProc
          /// treats as an order to quit.
          /// </summary>
          public const int WM_USERDETECTION = 1031;
          /// <summary>
          /// Set to WM_USERDETECTION by WndProc before it exits the application, so that
          /// frmTabHomeBase_FormClosing lets the window close with no confirmation and no save.
          /// </summary>
          private int ReceiveParm;
          /// <summary>
          /// Passed to Sense5.GetSense5Key at the start of ReadLockInfo.
          /// </summary>
          private Alvorio.QB.ZLGLSenDog5.callback ckFun;
          /// <summary>
          /// Filled by reference from the lock in ReadLockInfo; this field and the two after it
          /// start as empty strings in the constructor.
          /// </summary>
          private string lockDWName;
          private string lockShellNo;
          private string lockLocNo;
          /// <summary>
          /// Ini file path under the application base directory, built in the constructor; DoLogout
          /// writes the saved login settings into it.
          /// </summary>
          public string path;
          /// <summary>
          /// The notice browser opened by BtnNotice_Click. DoAddTab sets its DialogResult to close
          /// it, and OpenNoticeDetail uses it as the owner of the detail window.
          /// </summary>
          private WebBrowserForm web;
          private IContainer components;
          /// <summary>
          /// Interval is set in frmHomeTab_Load from the auto-save span in minutes; its Tick
          /// handler is attached in InitializeComponent.
          /// </summary>
          private System.Windows.Forms.Timer timerAutoSave;

          public TBContext TBContext
          {
              get
              {
                  return this.at;
              }
              set
              {
                  this.at = value;
              }
          }

          public string CurrentProjectPath
          {
              get
              {
                  return this.au;
              }
              set
              {
                  this.au = value;
              }
          }

          public frmHomeTab(TBContext context)
          {
              CO5sEPhCP6SpH4XhV2.NJOADhoFiIhdt67r9V.QOTfcXGzvJMmP();
              this.TabBaseForms = new Dictionary<string, BaseForm>();
              this.lockDWName = "";
              this.lockShellNo = "";
              this.lockLocNo = "";
              // The ini path is the application base directory followed by a fixed relative name;
              // DoLogout writes to this file.
              this.path = AppDomain.CurrentDomain.BaseDirectory + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(2948);
              // InitializeComponent must run before TBContext is used, because it creates
              // timerAutoSave, which frmHomeTab_Load configures.
              this.InitializeComponent();
              // This is a static switch, so it turns off the WinForms cross-thread access check
              // for every control in the process, not just this form.
              Control.CheckForIllegalCrossThreadCalls = false;
              // The context must be stored before SetFrmTitle, which reads BasicDB and ThemeConfig
              // from it, and before the four event subscriptions that follow.
              this.TBContext = context;
              this.SetFrmTitle();
              // These three handlers form one progress protocol: InitProcessBar picks the window,
              // DoProcess updates it and ProcessEnd closes it, each marshalled to the UI thread.
              this.TBContext.InitProcessBar += new TBContext.ProcessHandler(this.TBContext_InitProcessBar);
              this.TBContext.DoProcess += new TBContext.ProcessHandler(this.TBContext_DoProcess);
              this.TBContext.ProcessEnd += new TBContext.ProcessHandler(this.TBContext_ProcessEnd);
              this.TBContext.ShowTopPopMessageHandler += new EventHandler(this.TBContext_ShowTopPopMessageHandler);
			  // Startup work waits for Load, so the login flow and the desk run only once the
			  // window handle and designer controls exist.
			  base.Load += new EventHandler(this.frmHomeTab_Load);
          }

          protected void frmHomeTab_Load(object sender, EventArgs e)
          {
              // Runs first because the login flow can end the process with Environment.Exit, and
              // because it clears all tab pages, which must happen before InitTab and ShowDesk add
              // the desk.
              this.StartLoginHandle();
              this.WindowState = FormWindowState.Maximized;
              this.Activate();
              int autoSaveSpan = ResourceCulture.GetAutoSaveSpan();
              // The span is in minutes, so a span of 5 gives 5 * 60 * 1000 = 300000 ms. The
              // Interval setter rejects values below 1, so the span has to be at least one minute.
              this.timerAutoSave.Interval = (autoSaveSpan * 60) * 0x3e8;
              this.timerAutoSave.Enabled = true;
              this.btnCAMode.Visible = BasicDB.Instance.IsShowCAMode;
              // The notice button needs both the config flag and either a network connection or no
              // platform, as reported by ComFunction.IsNetConnectOrNoPlatform.
              this.btnNotice.Visible = BasicDB.Instance.IsShowHomepageNotice && ComFunction.IsNetConnectOrNoPlatform();
              this.btnContact.Visible = BasicDB.Instance.IfShowTopContact;
              this.InitTab();
              this.ShowDesk();
              // With project VIP checking on, any preset project path is dropped, so no project
              // opens automatically at startup.
              if (BasicDB.Instance.IfProjectCheckVip)
              {
                  this.CurrentProjectPath = "";
              }
              if (!string.IsNullOrEmpty(this.CurrentProjectPath))
              {
                  string[] objArray1 = new string[] { this.CurrentProjectPath };
                  // Opens the project module with the path as its only argument, through the same
                  // OpenCustomForm path as a menu click.
                  base.OpenFormByModuleCode("I_1_4", objArray1);
              }
          }

          private void StartLoginHandle()
          {
              // The flow runs only when a start login is required or the light product is on, and
              // then only if the user is not already logged in.
              if (BasicDB.Instance.NeedStartLogin || BasicDB.Instance.IfLightPro)
              {
                  if (!EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
                  {
                      // A temporary tab holds the login control so it can be shown before the desk
                      // exists. loginTop is created only once and stays referenced after the page
                      // is cleared.
                      TabPage tabPage = new TabPage();
                      if (this.loginTop == null)
                      {
                          this.loginTop = TBContext.GetExtType<CtrLoginRightLight>();
                          this.loginTop.TBContext = TBContext;
                          this.loginTop.Dock = DockStyle.Fill;
                          tabPage.Controls.Add(this.loginTop);
                          this.mainTabControl.TabPages.Add(tabPage);
                      }
                      this.ShowLogin();
                      bool offLine = false;
                      // Offline work is offered when failed logins may fall back to offline and
                      // the user is still not logged in, or whenever there is no network.
                      if ((TBContext.BasicDB.IfFailLogin2OutLine && !EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin) || !ComFunction.IsNetConnect())
                      {
                          if (MsgBox.ShowQuestionYesNo(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(2970)))
                          {
                              offLine = true;
                          }
                      }
                      // Declining offline without having logged in ends the process immediately.
                      if (!offLine && !EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
                      {
                          Environment.Exit(0);
                      }
                      else
                      {
                          if (BasicDB.Instance.LightType == "1")
                          {
                              // For the light product outside the "BiaoZZ" home type and without
                              // all-area VIP, every path ends the process: the product exe is run
                              // if installed, otherwise an update download dialog is shown, or a
                              // message when no update path is returned.
                              if (BasicDB.Instance.IfLightPro && BasicDB.Instance.FrmHomeType != "BiaoZZ" && !EntityPro.AdvanceTBGlobalInfo.gUser.IfAllAreasVIP)
                              {
                                  string proPath = ComFunction.GetInstallRoot(BasicDB.Instance.LightCompareRegName);
                                  proPath += BasicDB.Instance.ProductMainExe;
                                  if (File.Exists(proPath))
                                  {
                                      ComFunction.RunInstallMSI(proPath);
                                      Environment.Exit(0);
                                  }
                                  else
                                  {
                                      string update = new Service_LoginPro(new Dictionary<string, object>()).GetLightSoftPath();
                                      if (string.IsNullOrEmpty(update))
                                      {
                                          MsgBox.ShowKnown("升级标版信息为空，可能您没有标版的使用权限", null, l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1754), "");
                                          Environment.Exit(0);
                                      }
                                      else
                                      {
                                          frmLightUpdate frm = new frmLightUpdate();
                                          frm.DownLoadUrl = update;
                                          frm.ShowDialog(this);
                                          Environment.Exit(0);
                                      }
                                  }
                              }
                              else if (BasicDB.Instance.IfLightPro && BasicDB.Instance.FrmHomeType == "BiaoZZ")
                              {
                                  // For the "BiaoZZ" home type, UninstallPro runs on a separate
                                  // thread so the startup is not blocked while the uninstaller is
                                  // started.
                                  Thread proThread = new Thread(new ThreadStart(this.UninstallPro));
                                  proThread.Start();
                              }
                          }
                          // Removes the temporary login page, and any other page, before InitTab
                          // and ShowDesk build the real tabs.
                          this.mainTabControl.TabPages.Clear();
                      }
                  }
              }
          }

          private void InitTab()
          {
              Image imageFromResource = null;
              // Each of the two config keys can set the window icon; when both resolve to an icon,
              // the second one wins. Only the first key also supplies the tab image.
              if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(32))))
              {
                  Icon iconFromResource = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(32)));
                  if (iconFromResource != null)
                  {
                      base.Icon = iconFromResource;
                  }
                  imageFromResource = ResourceHelper.getImageFromResource(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(32)));
              }
              if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(50))))
              {
                  Icon icon2 = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(50)));
                  if (icon2 != null)
                  {
                      base.Icon = icon2;
                  }
              }
              string title = "";
              if (this.TBContext != null)
              {
                  title = this.TBContext.GetTitle();
              }
              string estoreData = ComFunction.GetRepositoryFile();
              // The repository name is added in brackets, so a title "Tool" with repository "Main"
              // becomes "Tool  [Main]".
              if (!string.IsNullOrEmpty(estoreData))
              {
                  title = title + "  [" + estoreData + "]";
              }
              int totalWidth = 0;
              // Only visible DSkinButton controls count. Three visible 30-pixel buttons give 90,
              // and the panel becomes 110 pixels wide with the 20-pixel margin.
              foreach (Control control in this.panControlBox.Controls)
              {
                  if ((control is DSkinButton) && control.Visible)
                  {
                      totalWidth += control.Width;
                  }
              }
              this.panControlBox.Width = totalWidth + 20;
              EpModule moduleItem = new EpModule();
              // This code matches the desk page name set in ShowDesk and the code that
              // OpenCustomForm answers with ShowDesk, so clicking this tab item brings back the
              // desk.
              moduleItem.ModuleCode = l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(370);
              moduleItem.ModuleName = title;
              base.AddMenuTabItem(moduleItem, false, imageFromResource);
          }

          public void ShowDesk()
          {
              // The desk page and control are built only on the first call; later calls only
              // select the page.
              if (this.ctrDesk == null)
              {
                  DSkinTabPage page = new DSkinTabPage();
                  page.BackColor = Color.Transparent;
                  page.Dock = DockStyle.Fill;
                  page.Name = l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(370);
                  this.mainTabControl.TabPages.Add(page);
                  // The desk control comes from TBContext.GetExtType, so the context decides which
                  // concrete HomeDeskBQ is used.
                  this.ctrDesk = TBContext.GetExtType<HomeDeskBQ>();
                  this.ctrDesk.ParentForm = this;
                  this.ctrDesk.TBContext = TBContext;
                  this.ctrDesk.Dock = DockStyle.Fill;
                  page.Controls.Clear();
                  page.Controls.Add(this.ctrDesk);
                  // The home page tip shows only when its config key is set. The ini file is
                  // created empty if it is missing, so the lookup that follows always has a file
                  // to read.
                  if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3046))))
                  {
                      Image imageFromResource = ResourceHelper.getImageFromResource(AppSetting.ConfigGetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3046)));
                      string path = Application.StartupPath + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3072);
                      if (!File.Exists(path))
                      {
                          File.WriteAllText(path, "");
                      }
                      Ini ini = new Ini(path);
                      // The tip shows modally while the ini value under that section and key is
                      // empty; nothing in this method writes that value.
                      if (string.IsNullOrEmpty(ini.GetValue(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3100), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3046)).ToString()))
                      {
                          if (this.frmHomePageTip == null)
                          {
                              this.frmHomePageTip = new LorroLin.HomePageTip();
                          }
                          if (imageFromResource != null)
                          {
                              this.frmHomePageTip.BackgroundImage = imageFromResource;
                          }
                          this.frmHomePageTip.ParentFrm = this;
                          this.frmHomePageTip.ShowDialog();
                      }
                  }
              }
              // Selecting by key works because the desk page's Name was set to the same string
              // when the page was created.
              this.mainTabControl.TabPages[l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(370)].Select();
          }

          public override void OpenCustomForm(EpModule moduleItem, object[] args)
          {
              // disPlatformguids is searched with a substring match, so a list such as "A,B"
              // blocks platform "A". A blocked module shows a message and opens nothing.
              if (!string.IsNullOrEmpty(moduleItem.disPlatformguids) && (TBContext.PrefecturePlatformInfo != null) && !string.IsNullOrEmpty(TBContext.PrefecturePlatformInfo.platformguid) && moduleItem.disPlatformguids.Contains(TBContext.PrefecturePlatformInfo.platformguid))
              {
                  MsgBox.ShowInformation(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3126) + TBContext.PrefecturePlatformInfo.platformname + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3144));
                  return;
              }
              if (moduleItem.ModuleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3150))
              {
                  ModuleHelper.AddFunsLogByCode(this.TBContext, l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3168));
              }
              // Runs before the rights checks, so the form in the desk panel can veto the open
              // without the user being asked to log in.
              if (this.CurrentMainForm != null)
              {
                  if (!this.CurrentMainForm.OnSwitchTab())
                  {
                      return;
                  }
              }
              if (moduleItem.ModuleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(304))
              {
                  // For this module code, whether VIP is required follows the project VIP switch
                  // rather than the module's own setting.
                  moduleItem.IfVIP = BasicDB.Instance.IfProjectCheckVip;
              }
              if (!this.CheckLoginVip(moduleItem))
              {
                  return;
              }

              #region Senes5
              // Modules bound to a lock entry need a readable lock and a valid date range for that
              // entry. A non-numeric Senese5Zy makes GetLockYXQByZy throw, and nothing here
              // catches it.
              if (!string.IsNullOrEmpty(moduleItem.Senese5Zy))
              {
                  if (!this.ReadLockInfo())
                  {
                      MsgBox.ShowInformation(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(344));
                      return;
                  }
                  ReadDog5NewResult lockYXQByZy = this.GetLockYXQByZy(moduleItem.Senese5Zy);
                  if (!lockYXQByZy.IfReadSuccess)
                  {
                      MsgBox.ShowInformation(lockYXQByZy.ErrorMsg);
                      return;
                  }
              }
              #endregion
              #region 弹出协议内容
              if (moduleItem.isneedagree == "1")
              {
                  // The mask covers the window while the agreement dialog is up, and every exit
                  // from this block hides it again. The "Module_SB_BZJXJEX" module must accept
                  // both prompts.
                  this.ShowMaskLayer();
                  if (moduleItem.RelateCode == "Module_SB_BZJXJEX" && !MsgBox.ShowQuestionOKCancel(moduleItem.agreement, "保证金响应金额约定", "我已知晓", 600, 400, false))
                  {
                      this.HideMaskLayer();
                      return;
                  }
                  if (!MsgBox.ShowQuestionOKCancel(moduleItem.agreement, "保证金响应金额约定", "我已知晓", 0, 0, true))
                  {
                      this.HideMaskLayer();
                      return;
                  }
                  this.HideMaskLayer();
              }
              #endregion
              string moduleCode = moduleItem.ModuleCode;
              if (moduleCode != null)
              {
                  // Reloads the desk's middle panel without building any form.
                  if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3246))
                  {
                      if (this.ctrDesk != null)
                      {
                          this.ctrDesk.LoadMidPanel();
                      }
                      return;
                  }
                  if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(370))
                  {
                      this.ShowDesk();
                      return;
                  }
                  // Closing the project: an open "I_1_4" tab can veto it. The project is then
                  // saved as a manual save, so errors are shown, closed, and the desk is shown.
                  if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(386))
                  {
                      if (this.TabBaseForms.ContainsKey("I_1_4"))
                      {
                          if (!this.TabBaseForms["I_1_4"].OnPrepareClose())
                          {
                              return;
                          }
                      }
                      this.AutoSaveProject(false);
                      this.TBContext.CloseProject();
                      this.ShowDesk();
                      if ((this.ctrDesk != null) && (this.ctrDesk.HomeDesk != null))
                      {
                          object homeDesk = this.ctrDesk.HomeDesk;
                          // Calls a public instance method on the home desk by name through
                          // reflection, so it works whatever concrete type HomeDesk is; a missing
                          // method throws at run time.
                          homeDesk.GetType().InvokeMember(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3344), BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, homeDesk, null);
                      }
                      // Looks through all nested controls for a named control and clicks the first
                      // matching button inside it; any failure here is ignored, so the close still
                      // completes.
                      Control[] foundControls = this.Controls.Find(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3372), true);
                      if (foundControls.Length != 0)
                      {
                          try
                          {
                              Control[] buttons = foundControls[0].Controls.Find(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3404), true);
                              if (buttons.Length != 0)
                              {
                                  ((BlueButton)buttons[0]).PerformClick();
                              }
                          }
                          catch
                          {
                          }
                      }
                      return;
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(412))
                  {
                      this.AutoSaveProject(false);
                      return;
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(436))
                  {
                      this.SoftUpdate(true);
                      return;
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(460))
                  {
                      LorroLin.frmAbout form = this.TBContext.GetExtType<LorroLin.frmAbout>();
                      form.homeBase = this;
                      form.ShowDialog(this);
                      return;
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(478))
                  {
                      this.Invoice();
                      return;
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3290))
                  {
                      // No return follows. The order URL becomes AssemblyName_Form and the generic
                      // path below opens it, but if GetOrderUrl returned "" the empty check skips
                      // opening.
                      moduleItem.AssemblyName_Form = this.GetOrderUrl(BasicDB.Instance.BQ_OrderUrl);
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3264))
                  {
                      // Shows the order dialog and then carries on, so the generic path below
                      // still runs if this item also has an AssemblyName_Form.
                      frmToolOrder order = this.TBContext.GetExtType<frmToolOrder>();
                      order.OtherOrderUrl = this.GetOrderUrl(BasicDB.Instance.BQ_OrderUrl);
                      order.TBContext = this.TBContext;
                      order.ShowDialog(this);
                  }
                  else if (moduleCode == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3312))
                  {
                      frmToolOrderNew toolOrderNew = this.TBContext.GetExtType<frmToolOrderNew>();
                      toolOrderNew.OtherOrderUrl = this.GetOrderUrl(BasicDB.Instance.BQ_OrderUrl);
                      toolOrderNew.ToolOrderUrl = this.GetOrderUrl(BasicDB.Instance.BQ_ToolOrderUrl);
                      toolOrderNew.TBContext = this.TBContext;
                      toolOrderNew.ShowDialog(this);
                  }
              }
              if (!string.IsNullOrEmpty(moduleItem.AssemblyName_Form))
              {
                  object moduleObject = null;
                  // A type registered in FormTypelst under the module code wins over the other
                  // ways, and is built with args passed to its constructor.
                  if (this.TBContext.FormTypelst.ContainsKey(moduleItem.ModuleCode))
                  {
                      moduleObject = Activator.CreateInstance(TBContext.FormTypelst[moduleItem.ModuleCode], args);
                  }
                  else if (moduleItem.AssemblyName_Form.StartsWith("BQUrl_"))
                  {
                      Service_Base serv = new Service_LoginPro(new Dictionary<string, object>());
                      string url = serv.GetBQUrl(moduleItem.AssemblyName_Form);
                      FormTarget target = moduleItem.Target;
                      if (target == FormTarget.ExternalBrowser)
                      {
                          ComFunction.CallWebBrowserRun(url, true);
                          return;
                      }
                      if (target == FormTarget.Window)
                      {
                          moduleObject = new WebBrowserForm("", moduleItem.AssemblyName_Form, moduleItem.ModuleName);
                      }
                      else if (moduleItem.ModuleCode == "Module_Free_Lawyer")
                      {
                          string lawyerUrl = moduleItem.AssemblyName_Form;
                          // Adds the prefecture guid and a flag to the lawyer link, which is
                          // assumed to already hold a query string because "&" is added directly.
                          lawyerUrl = lawyerUrl + "&prefectureguid=" + this.TBContext.PrefectureInfo.basic.prefectureguid +
                              "&interactrigster=1";
                          moduleObject = new WebBrowserForm("", lawyerUrl, moduleItem.ModuleName);
                      }
                      else
                      {
                          WebBrowserForm browserForm = new WebBrowserForm(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(946), moduleItem.AssemblyName_Form, moduleItem.ModuleName)
                          {
                              TBContext = this.TBContext
                          };
                          browserForm.StartPosition = FormStartPosition.CenterParent;
                          browserForm.ShowDialog(this);
                          return;
                      }
                  }
                  else
                  {
                      // Otherwise the form is loaded by reflection from the assembly and class
                      // names, with args passed on.
                      moduleObject = Reflect.GetFormObject(moduleItem.AssemblyName_Form, moduleItem.FullClassName_Form, args);
                  }
                  // An IRunner handles its own display: it gets the context and runs with this
                  // window and the module item, and none of the target handling below applies.
                  if (moduleObject is IRunner)
                  {
                      (moduleObject as IRunner).TBContext = this.TBContext;
                      (moduleObject as IRunner).RunModule(new object[] { this, moduleItem });
                  }
                  else
                  {
                      // Anything that is not an IRunner must be a Form, or this cast throws.
                      Form moduleForm = (Form)moduleObject;
                      BaseForm basef = moduleForm as BaseForm;
                      if (basef != null)
                      {
                          basef.frmHomeBase = this;
                          basef.moduleItem = moduleItem;
                          basef.TBContext = this.TBContext;
                          // A BaseForm gets this window, the module item and the context before
                          // OnPrepareOpen, and can refuse to open by returning false.
                          if (!basef.OnPrepareOpen())
                          {
                              return;
                          }
                      }
                      if (moduleItem.Target == FormTarget.ModalWindow)
                      {
                          string moduleName = moduleItem.ModuleName;
                          // The modal title is cut at the first occurrence of the marker string,
                          // so a name "A" + marker + "B" gives the title "A".
                          if (moduleName.Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(494)))
                          {
                              moduleName = moduleName.Substring(0, moduleName.IndexOf(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(494)));
                          }
                          moduleForm.Text = moduleName;
                          moduleForm.StartPosition = FormStartPosition.CenterScreen;
                          moduleForm.ShowDialog(this);
                      }
                      else if (moduleItem.Target == FormTarget.Container)
                      {
                          // Container targets need both a BaseForm and an existing desk; otherwise
                          // the form is built but never shown.
                          if (basef != null)
                          {
                              if (this.ctrDesk != null)
                              {
                                  DSkinPanel mailPanel = basef.GetMailPanel();
                                  this.CurrentMainForm = basef;
                                  this.ctrDesk.DisposeHomeDesk();
                                  this.ctrDesk.pnlMid.Controls.Add(mailPanel);
                                  basef.ShowLoad();
                              }
                          }
                      }
                      else
                      {
                          if (moduleItem.ModuleCode == "I_1_4")
                          {
                              // The project tab is named from the open project rather than from
                              // the menu.
                              moduleItem.ModuleName = this.TBContext.GetOpenProjectTabName();
                          }
                          // The form is opened in a tab keyed by its module code, and its tab item
                          // is added and selected, so later calls to CloseTabPage with that code
                          // can find it.
                          this.OpenFormInTab(moduleForm, moduleItem.ModuleCode);
                          MenuTabItem tabItem = base.AddMenuTabItem(moduleItem, true, null);
                          base.ResetTabSelected(tabItem, true);
                      }
                  }
              }
          }

          public override void ReplaceHome(Form addFrm)
          {
              if (this.ctrDesk != null)
              {
                  // Same panel swap as the container target in OpenCustomForm, but CurrentMainForm
                  // is not changed. addFrm must be a BaseForm or the cast throws.
                  DSkinPanel mailPanel = ((BaseForm)addFrm).GetMailPanel();
                  this.ctrDesk.DisposeHomeDesk();
                  this.ctrDesk.pnlMid.Controls.Add(mailPanel);
                  ((BaseForm)addFrm).ShowLoad();
              }
          }

          public override void CloseTabPage(string moduleCode)
          {
              if (this.mainTabControl.TabPages[moduleCode] != null)
              {
                  if (this.TabBaseForms.ContainsKey(moduleCode))
                  {
                      // OnPrepareClose's return value is not checked here, so once the page exists
                      // the tab always closes.
                      this.TabBaseForms[moduleCode].OnPrepareClose();
                      this.TabBaseForms[moduleCode].ControlDispose();
                      this.TabBaseForms.Remove(moduleCode);
                  }
                  if (moduleCode.Equals("I_1_4"))
                  {
                      // Closing the project tab runs the module code that OpenCustomForm answers
                      // by saving and closing the project. Its "I_1_4" veto no longer applies
                      // because that entry was removed from TabBaseForms just before.
                      this.OpenFormByModuleCode(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(386), null);
                  }
                  // This is the module code DoAddTab uses for the order page, so closing that tab
                  // makes the login control reset its VIP state.
                  if (moduleCode.Equals(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3662)) && (this.loginTop != null))
                  {
                      this.loginTop.ResetVip();
                  }
                  this.mainTabControl.TabPages.RemoveByKey(moduleCode);
                  foreach (object tabItem in this.tabBar.Items)
                  {
                      ((MenuTabItem)tabItem).IsSelected = false;
                  }
                  // Selects the last tab item. This relies on the bar holding at least one item,
                  // such as the desk item added by InitTab.
                  this.tabBar.Items[this.tabBar.Items.Count - 1].IsSelected = true;
                  this.tabBar.SetSelect((MenuTabItem)this.tabBar.Items[this.tabBar.Items.Count - 1]);
              }
          }

          protected override void TabItem_MouseClick(object sender, DuiMouseEventArgs e)
          {
              if (this.CurrentMainForm != null)
              {
                  // When the desk panel form refuses to switch, the first tab item is selected
                  // again and the click is ignored.
                  if (!this.CurrentMainForm.OnSwitchTab())
                  {
                      base.ResetTabSelected((MenuTabItem)this.tabBar.Items[0], true);
                      return;
                  }
              }
              MenuTabItem item = sender as MenuTabItem;
              base.ResetTabSelected(item, false);
              EpModule tag = item.Tag as EpModule;
              // Access is checked again each time a tab is clicked, so a tab whose module the user
              // can no longer use is closed.
              if (!this.CheckLoginVip(tag))
              {
                  this.CloseTabPageWithTabItem(tag.ModuleCode);
              }
          }

          public override void ShowLogin()
          {
              if (this.loginTop != null)
              {
                  // The login form is shown, then the control is reinitialised so it reflects
                  // whatever login state the form left.
                  this.loginTop.ShowLoginForm();
                  this.loginTop.InitLogin();
              }
          }

          public override void ShowUserEdit()
          {
              if (this.loginTop != null)
              {
                  this.loginTop.ShowUserEdit();
              }
          }

          public override void ShowExchangeVIPForm()
          {
              if (this.loginTop != null)
              {
                  this.loginTop.ShowExchangeVIPForm();
              }
          }

          private void SetFrmTitle()
          {
              base.Text = this.TBContext.BasicDB.ProjectName;
              // Theme colors fall back to the current top panel color when the config gives none,
              // and the border takes the same fallback.
              this.panTop.BackColor = ComFunction.GetThemeConfigColor(TBContext.ThemeConfig.HomeDesk.PanTopColor, this.panTop.BackColor);
              BorderColor = ComFunction.GetThemeConfigColor(TBContext.ThemeConfig.HomeDesk.NormalBorderColor, this.panTop.BackColor);
          }

          public override void LoadLoginTop(DSkinUserControl ctlLogin)
          {
              // Any control that is not a HomeLoginBase is ignored and loginTop keeps its old
              // value.
              if (ctlLogin is HomeLoginBase)
              {
                  this.loginTop = (HomeLoginBase)ctlLogin;
              }
          }

          private void Invoice()
          {
              // Outside CA login mode ("1") a user guid is needed. The login form is offered once,
              // and the invoice stops if the user still has no guid.
              if (string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid) && !BasicDB.Instance.AdvancedLoginType.Equals("1"))
              {
                  if (this.loginTop != null)
                  {
                      this.loginTop.ShowLoginForm();
                      this.loginTop.InitLogin();
                  }
                  if (string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid))
                  {
                      MsgBox.ShowInformation("请您登录系统后,才能继续。");
                      return;
                  }
              }
              string formCaption = l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(946);
              string a = BasicDB.Instance.BQ_OrderUrl;
              if (!BasicDB.Instance.AdvancedLoginType.Equals("1"))
              {
                  string bQ_ProductGuid = BasicDB.Instance.BQ_ProductGuid;
                  if (string.IsNullOrEmpty(a))
                  {
                      MsgBox.ShowError("投标工具没有设置“订单在线购买地址”!");
                      this.DialogResult = DialogResult.Cancel;
                      return;
                  }
                  // If the URL already contains the separator string, parameters are joined with
                  // "&"; otherwise the separator is appended first. Then the product guid is added
                  // unless the URL already carries that parameter.
                  if (a.Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990)))
                  {
                      a = a + "&";
                  }
                  else
                  {
                      a = a + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990);
                  }
                  if (!(string.IsNullOrEmpty(bQ_ProductGuid) || a.ToLower().Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1002))))
                  {
                      a = a + "clienttype=tb&productguid=" + bQ_ProductGuid;
                  }
                  if (!string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.CertDogNum))
                  {
                      a = a + "&encryptsn=" + EntityPro.AdvanceTBGlobalInfo.gUser.CertDogNum;
                  }
                  Service_Base serv = new Service_LoginPro(new Dictionary<string, object>());
                  // The finished URL is passed through GetBQUrl before it is shown, unlike in the
                  // CA branch.
                  a = serv.GetBQUrl(a);
              }
              else
              {
                  // In CA mode the certificate serial number is required, and the unit name is
                  // URL-encoded, so "A B" is sent as "A+B".
                  formCaption = this.TBContext.LoginManage.IsHLJCA() ? "二级建造师订单在线购买" : l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(946);
                  string certSN = this.TBContext.CAContext.GetCertSN();
                  if (!string.IsNullOrEmpty(certSN))
                  {
                      a = a + "&encryptsn=" + certSN;
                      string certUnitName = this.TBContext.CAContext.CertUnitName;
                      if (!string.IsNullOrEmpty(certUnitName))
                      {
                          string encodedUnitName = HttpUtility.UrlEncode(certUnitName);
                          a = a + "&certunitname=" + encodedUnitName;
                      }
                  }
                  else
                  {
                      MsgBox.ShowInformation(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(344));
                      return;
                  }
              }
              this.ShowMaskLayer();
              WebBrowserForm form = new WebBrowserForm(formCaption, a, "Main_Pro_Bill_Order")
              {
                  TBContext = this.TBContext
              };
              // 0x44c is 1100, so the order browser opens 1100 by 800 pixels, modal, behind the
              // mask layer.
              form.Size = new Size(0x44c, 800);
              form.ShowDialog(this);
              this.Activate();
              this.HideMaskLayer();
          }

          private string GetOrderUrl(string orderUrl)
          {
              // Builds an order URL from the given base in the same way as Invoice, and also adds
              // the ZhQ_Guid parameter. Every failure returns "", which callers pass on as an
              // empty address.
              if (string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid) && !BasicDB.Instance.AdvancedLoginType.Equals("1"))
              {
                  if (this.loginTop != null)
                  {
                      this.loginTop.ShowLoginForm();
                      this.loginTop.InitLogin();
                  }
                  if (string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid))
                  {
                      MsgBox.ShowInformation("请您登录系统后,才能继续。");
                      return "";
                  }
              }
              string bQ_OrderUrl = orderUrl;
              if (!BasicDB.Instance.AdvancedLoginType.Equals("1"))
              {
                  string bQ_ProductGuid = BasicDB.Instance.BQ_ProductGuid;
                  if (string.IsNullOrEmpty(bQ_OrderUrl))
                  {
                      MsgBox.ShowError("投标工具没有设置“订单在线购买地址”!");
                      this.DialogResult = DialogResult.Cancel;
                      return "";
                  }
                  if (bQ_OrderUrl.Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990)))
                  {
                      bQ_OrderUrl = bQ_OrderUrl + "&";
                  }
                  else
                  {
                      bQ_OrderUrl = bQ_OrderUrl + (l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990));
                  }
                  if ((!string.IsNullOrEmpty(bQ_ProductGuid) && !(bQ_OrderUrl.ToLower().Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1002)))))
                  {
                      bQ_OrderUrl = bQ_OrderUrl + ("clienttype=tb&productguid=" + bQ_ProductGuid);
                  }
                  if (!string.IsNullOrEmpty(EntityPro.AdvanceTBGlobalInfo.gUser.CertDogNum))
                  {
                      bQ_OrderUrl = bQ_OrderUrl + "&encryptsn=" + EntityPro.AdvanceTBGlobalInfo.gUser.CertDogNum;
                  }
                  // The zone guid is added after a fixed parameter prefix only when the config
                  // holds one.
                  if (!string.IsNullOrEmpty(TBContext.BasicDB.ZhQ_Guid))
                  {
                      bQ_OrderUrl = bQ_OrderUrl + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3688) + TBContext.BasicDB.ZhQ_Guid;
                  }
                  bQ_OrderUrl = new Service_LoginPro(new Dictionary<string, object>()).GetBQUrl(bQ_OrderUrl);
              }
              else
              {
                  string certSN = this.TBContext.CAContext.GetCertSN();
                  if (!string.IsNullOrEmpty(certSN))
                  {
                      bQ_OrderUrl = bQ_OrderUrl + "&encryptsn=" + certSN;
                      string certUnitName = this.TBContext.CAContext.CertUnitName;
                      if (!string.IsNullOrEmpty(certUnitName))
                      {
                          string encodedUnitName = HttpUtility.UrlEncode(certUnitName);
                          bQ_OrderUrl = bQ_OrderUrl + "&certunitname=" + encodedUnitName;
                      }
                  }
                  else
                  {
                      MsgBox.ShowInformation(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(344));
                      return "";
                  }
              }
              return bQ_OrderUrl;
          }

          protected override void SoftUpdate(bool ShowDialog)
          {
              try
              {
                  // Errors from the update start are shown in an error box; the ShowDialog
                  // parameter does not change what this method does.
                  new UpdateThread().SoftUpdate(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(328), this.TBContext.Area, this);
              }
              catch (Exception exception)
              {
                  MsgBox.ShowError(exception.Message);
              }
          }

          private void TBContext_InitProcessBar(ProcessEventArgs e)
          {
              // Invoke is synchronous, so the caller's thread waits until the window has been set
              // up on the UI thread.
              if (base.InvokeRequired)
              {
                  TBContext.ProcessHandler method = new TBContext.ProcessHandler(this.TBContext_InitProcessBar);
                  base.Invoke(method, new object[] { e });
              }
              else
              {
                  this.currentShowType = e.PorcessSowType;
                  if (e.PorcessSowType == ProcessEventArgs.SowType.WndProcessBar)
                  {
                      // If a state window already exists and the event carries a finish state,
                      // later updates go to that state window instead of opening a new bar.
                      if ((this.processState != null) && (e.FinshState != null))
                      {
                          this.currentShowType = ProcessEventArgs.SowType.ProcessState;
                      }
                      else
                      {
                          this.IsBusy = true;
                          if (this.processfrm != null)
                          {
                              this.processfrm.Close();
                              this.processfrm = null;
                          }
                          this.processfrm = new LorroLin.frmProcess();
                          this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                          this.processfrm.Title = e.Message;
                          this.processfrm.BatchMessage = e.BatchMessage;
                          this.processfrm.Minimum = e.minVal;
                          this.processfrm.Maximum = e.MaxVal;
                          this.processfrm.IsShowCloseBox = e.IsShowCloseBox;
                          this.processfrm.ShowInTaskbar = false;
                          this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                          this.processfrm.Show(this);
                          // While a bar is up the main window is disabled; TBContext_ProcessEnd
                          // enables it again only if it finds the window it has to close.
                          base.Enabled = false;
                      }
                  }
                  else if (e.PorcessSowType == ProcessEventArgs.SowType.WaitProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Close();
                          this.processfrm = null;
                      }
                      this.processfrm = new LorroLin.frmProcess();
                      this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                      this.processfrm.Title = e.Message;
                      this.processfrm.TopMost = true;
                      this.processfrm.ShowInTaskbar = false;
                      this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                      // The wait bar is a marquee with no range, topmost, and shown without an
                      // owner, unlike the windowed bar.
                      this.processfrm.Style = ProgressBarStyle.Marquee;
                      this.processfrm.Show();
                      base.Enabled = false;
                  }
                  else if (e.PorcessSowType == ProcessEventArgs.SowType.ProcessState)
                  {
                      this.IsBusy = true;
                      this.processState = new ProcessState();
                      this.processState.themeType = TBContext.BasicDB.ThemeType;
                      this.processState.Title = e.Message;
                      this.processState.FinshState = e.FinshState;
                      this.processState.Show(this);
                      base.Enabled = false;
                  }
                  else if (e.PorcessSowType == ProcessEventArgs.SowType.WndWaitProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Close();
                          this.processfrm = null;
                      }
                      this.processfrm = new LorroLin.frmProcess();
                      this.processfrm.themeType = TBContext.BasicDB.ThemeType;
                      this.processfrm.Title = e.Message;
                      this.processfrm.BatchMessage = e.BatchMessage;
                      this.processfrm.Minimum = e.minVal;
                      this.processfrm.Maximum = e.MaxVal;
                      this.processfrm.IsShowCloseBox = e.IsShowCloseBox;
                      this.processfrm.TopMost = true;
                      this.processfrm.ShowInTaskbar = false;
                      this.processfrm.StartPosition = FormStartPosition.CenterScreen;
                      this.processfrm.Show();
                      base.Enabled = false;
                  }
                  else if (e.PorcessSowType == ProcessEventArgs.SowType.Indicator)
                  {
                      this.IsBusy = true;
                      if (this.processIndicator != null)
                      {
                          this.processIndicator.Close();
                          this.processIndicator = null;
                      }
                      this.processIndicator = new LorroLin.frmProcessIndicator();
                      this.processIndicator.Message = e.Message;
                      this.processIndicator.ParentFrm = this;
                      this.processIndicator.Show();
                      base.Enabled = false;
                  }
                  else if (e.PorcessSowType == ProcessEventArgs.SowType.WndStepProcessBar)
                  {
                      // Step progress only shows when the "QueryProcess" weakened function type
                      // exists. Otherwise the type becomes Null and later events for it do
                      // nothing.
                      if (!this.TBContext.BasicDB.ExistsWeakenedFunctionType("QueryProcess"))
                      {
                          this.currentShowType = ProcessEventArgs.SowType.Null;
                      }
                      else
                      {
                          this.IsBusy = true;
                          if (this.processStep != null)
                          {
                              this.processStep.Close();
                              this.processStep = null;
                          }
                          // The step window covers the main window with the mask layer instead of
                          // disabling it, and TBContext_ProcessEnd hides the mask.
                          this.ShowMaskLayer();
                          this.processStep = new LorroLin.frmProcessStep();
                          this.processStep.frmHomeBase = this;
                          this.processStep.TopMost = true;
                          this.processStep.Title = e.Message;
                          this.processStep.Message = e.BatchMessage;
                          this.processStep.Show();
                      }
                  }
              }
          }

          private void TBContext_DoProcess(ProcessEventArgs e)
          {
              // Pumps pending messages before updating, so the UI keeps repainting while a long
              // task on the UI thread reports progress.
              Application.DoEvents();
              if (base.InvokeRequired)
              {
                  TBContext.ProcessHandler method = new TBContext.ProcessHandler(this.TBContext_DoProcess);
                  base.Invoke(method, new object[] { e });
              }
              else
              {
                  if (this.currentShowType == ProcessEventArgs.SowType.WndProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processfrm != null)
                      {
                          // A bar opened without a title takes the first message that arrives with
                          // a current value of 0.
                          if ((e.CurrentVal == 0) && string.IsNullOrEmpty(this.processfrm.Title))
                          {
                              this.processfrm.Title = e.Message;
                          }
                          this.processfrm.Message = e.Message;
                          this.processfrm.BatchMessage = e.BatchMessage;
                          this.processfrm.CurrentValue = e.CurrentVal;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WaitProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Message = e.Message;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.ProcessState)
                  {
                      this.IsBusy = true;
                      if (this.processState != null)
                      {
                          // The state window stays on top from the Upload step until the End step.
                          if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.Upload))
                          {
                              this.processState.TopMost = true;
                          }
                          if (e.CurrentStep == Convert.ToInt32(TBContext.FinshState.End))
                          {
                              this.processState.TopMost = false;
                          }
                          this.processState.State = e.State;
                          this.processState.CurrentStep = e.CurrentStep;
                          this.processState.Percent = e.CurrentVal;
                          this.processState.Msg = e.Message;
                          this.processState.Process();
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WndWaitProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processfrm != null)
                      {
                          if ((e.CurrentVal == 0) && string.IsNullOrEmpty(this.processfrm.Title))
                          {
                              this.processfrm.Title = e.Message;
                          }
                          this.processfrm.Message = e.Message;
                          this.processfrm.BatchMessage = e.BatchMessage;
                          this.processfrm.CurrentValue = e.CurrentVal;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.Indicator)
                  {
                      this.IsBusy = true;
                      if (this.processIndicator != null)
                      {
                          this.processIndicator.Message = e.Message;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WndStepProcessBar)
                  {
                      this.IsBusy = true;
                      if (this.processStep != null)
                      {
                          this.processStep.Message = e.Message;
                          this.processStep.Process();
                      }
                  }
              }
          }

          public string ReplaceRegSymbol(string prjName)
          {
              // Puts a backslash before each listed symbol. The backslash itself is handled first
              // so the backslashes added for later symbols are not doubled: "a\b" becomes "a\\b"
              // in the first pass.
              foreach (string regexSymbol in new string[] { @"\", l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1170), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1176), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1182), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1188), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1194), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1200), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1206), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1212), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1218), l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1224) })
              {
                  prjName = prjName.Replace(regexSymbol, @"\" + regexSymbol);
              }
              return prjName;
          }

          private void TBContext_ProcessEnd(ProcessEventArgs e)
          {
              // Closes whichever window TBContext_InitProcessBar opened for the remembered type.
              // IsBusy is cleared even when that window is already gone.
              if (base.InvokeRequired)
              {
                  TBContext.ProcessHandler method = new TBContext.ProcessHandler(this.TBContext_ProcessEnd);
                  base.Invoke(method, new object[] { e });
              }
              else
              {
                  if (this.currentShowType == ProcessEventArgs.SowType.WndProcessBar)
                  {
                      this.IsBusy = false;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Close();
                          this.processfrm = null;
                          base.Enabled = true;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WaitProcessBar)
                  {
                      this.IsBusy = false;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Close();
                          this.processfrm = null;
                          base.Enabled = true;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.ProcessState)
                  {
                      this.IsBusy = false;
                      if (this.processState != null)
                      {
                          this.processState.Close();
                          this.processState = null;
                          base.Enabled = true;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WndWaitProcessBar)
                  {
                      this.IsBusy = false;
                      if (this.processfrm != null)
                      {
                          this.processfrm.Close();
                          this.processfrm = null;
                          base.Enabled = true;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.Indicator)
                  {
                      this.IsBusy = false;
                      if (this.processIndicator != null)
                      {
                          this.processIndicator.Close();
                          this.processIndicator = null;
                          base.Enabled = true;
                      }
                  }
                  else if (this.currentShowType == ProcessEventArgs.SowType.WndStepProcessBar)
                  {
                      this.IsBusy = false;
                      if (this.processStep != null)
                      {
                          this.processStep.Close();
                          this.processStep = null;
                          // The step window never disabled the main window, so only the mask is
                          // removed here.
                          this.HideMaskLayer();
                      }
                  }
              }
          }

          public override void AutoSaveProject(object isAutoSave)
          {
              // Saves only when a project is loaded and has a file path. isAutoSave must be a
              // boxed bool, because it is unboxed before any null check.
              if (this.TBContext.ProjectFileInfo != null)
              {
                  if (!string.IsNullOrEmpty(this.TBContext.ProjectFilePathName))
                  {
                      // A timed auto-save is skipped while other work is running; a manual save
                      // goes ahead.
                      if ((bool)isAutoSave && this.IsBusy)
                      {
                          return;
                      }
                      if (this.TBContext.ProjectFileInfo.CurrentProject != null)
                      {
                          try
                          {
                              this.IsBusy = true;
                              this.TBContext.ProjectFileInfo.IsAutoSaveProject = (bool)isAutoSave;
                              string projectFilePathName = this.TBContext.ProjectFilePathName;
                              DirectoryOpi.Exists(Path.GetDirectoryName(projectFilePathName), true);
                              string autoSavePath = ResourceCulture.GetAutoSavePath();
                              DirectoryOpi.Exists(autoSavePath, true);
                              // Backups go to the auto-save folder as the project name plus a slot
                              // suffix and the product's file extension.
                              string fileName = autoSavePath + @"\" + this.TBContext.ProjectFileInfo.ProjectName;
                              string extendFileName = this.TBContext.BasicDB.ExtendFileName;
                              this.TBContext.SaveProject((bool)isAutoSave);
                              // Firing with the Null show type sets currentShowType to Null, so no
                              // progress window appears, and the FireProcessEnd in the finally
                              // block matches it.
                              this.TBContext.FireInitProcessBar(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1230), 0, 100, ProcessEventArgs.SowType.Null, false, "", null);
                              // Backups are made only when the save left a project file on disk.
                              if (File.Exists(projectFilePathName))
                              {
                                  int slot;
                                  // The default number of backup slots is 10 when AutoSaveNum is
                                  // empty. A non-numeric AutoSaveNum throws here, and the catch
                                  // below reports it for a manual save, so no backup is made.
                                  int slotCount = 10;
                                  if (!string.IsNullOrEmpty(this.TBContext.BasicDB.AutoSaveNum))
                                  {
                                      slotCount = Convert.ToInt32(this.TBContext.BasicDB.AutoSaveNum);
                                  }
                                  // Finds the first free slot. With 10 slots and _01.._04 present,
                                  // slot stops at 5 and the copy goes to _05. If every slot is
                                  // taken, the loop ends with slot == slotCount + 1.
                                  for (slot = 1; slot <= slotCount; slot++)
                                  {
                                      // Slot names come from GetFileNum, so slot 5 checks the
                                      // project name followed by "_05" and the extension.
                                      if (!File.Exists(fileName + this.GetFileNum(slot) + extendFileName))
                                      {
                                          break;
                                      }
                                  }
                                  // This suffix is used only when a free slot was found; the full
                                  // case builds its own suffix below.
                                  string extension = this.GetFileNum(slot);
                                  if (slot <= slotCount)
                                  {
                                      if (File.Exists(projectFilePathName))
                                      {
                                          File.Copy(projectFilePathName, fileName + extension + extendFileName);
                                      }
                                  }
                                  else
                                  {
                                      // With every slot taken, the backup whose number part is 1
                                      // has its attributes cleared and is deleted, then each later
                                      // slot is renamed one number down. With 10 slots, _02.._10
                                      // become _01.._09 and the new copy goes to _10.
                                      string path = fileName + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1366) + 1.ToString() + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1188) + extendFileName;
                                      ComFunction.SetFileAttributes(path);
                                      File.Delete(path);
                                      for (int j = 2; j <= slotCount; j++)
                                      {
                                          string fromSuffix = this.GetFileNum(j);
                                          string toSuffix = this.GetFileNum(j - 1);
                                          if (File.Exists(fileName + fromSuffix + extendFileName))
                                          {
                                              File.Move(fileName + fromSuffix + extendFileName, fileName + toSuffix + extendFileName);
                                          }
                                      }
                                      if (slotCount >= 10)
                                      {
                                          // Same format as GetFileNum, so the newest backup always
                                          // ends up in the last slot.
                                          extension = string.Format("_{0}", slotCount);
                                      }
                                      else
                                      {
                                          extension = string.Format("_0{0}", slotCount);
                                      }
                                      if (File.Exists(projectFilePathName))
                                      {
                                          File.Copy(projectFilePathName, fileName + extension + extendFileName);
                                      }
                                  }
                                  // The scrolling notice only follows auto-saves, and only when
                                  // the cached AutoSaveNotice setting matches the configured
                                  // value; the setting is read once and reused.
                                  if ((isAutoSave != null) && ((bool)isAutoSave))
                                  {
                                      if (string.IsNullOrEmpty(this.AutoSaveNotice))
                                      {
                                          this.AutoSaveNotice = ResourceCulture.GetAutoSaveNotice().ToString();
                                      }
                                      if (this.AutoSaveNotice.ToLower() == l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1430))
                                      {
                                          this.PopFrm(this);
                                      }
                                  }
                              }
                          }
                          catch (Exception exception)
                          {
                              // Errors from auto-saves are not shown; manual saves show them.
                              if (!(bool)isAutoSave)
                              {
                                  MsgBox.ShowError(exception.Message);
                              }
                          }
                          finally
                          {
                              // Always resets the auto-save flag, clears IsBusy and ends the
                              // progress cycle, whether the save succeeded or threw.
                              this.TBContext.ProjectFileInfo.IsAutoSaveProject = false;
                              this.IsBusy = false;
                              this.TBContext.FireProcessEnd();
                          }
                      }
                  }
              }
          }

          private string GetFileNum(int num)
          {
              // Pads to two digits so 3 gives "_03" and 12 gives "_12"; from 100 on the suffix
              // grows to three digits.
              if (num >= 10)
              {
                  return string.Format("_{0}", num);
              }
              return string.Format("_0{0}", num);
          }

          private async void PopFrm(Control mainfrm)
          {
              // Runs itself again on the UI thread through Invoke when called from another thread.
              if (base.InvokeRequired)
              {
                  PopFrmDlg method = new PopFrmDlg(this.PopFrm);
                  base.Invoke(method, new object[] { mainfrm });
              }
              else
              {
                  LorroLin.BackScrollForm form = new LorroLin.BackScrollForm
                  {
                      frmhome = mainfrm as EpHomeBase
                  };
                  form.ScrollShow();
              }
          }

          public override void ShowMaskLayer()
          {
              if (this.maskLayer == null)
              {
                  this.maskLayer = new LorroLin.frmProcessIndicator();
                  this.maskLayer.ParentFrm = this;
                  // The plain mask hides the progress part, leaving only a cover over the window.
                  this.maskLayer.HideProcess = true;
                  this.maskLayer.Show();
              }
          }

          public override void ShowLoadingMaskLayer(bool HideProcess = false, string Message = "")
          {
              // When a mask already exists, the new message and HideProcess values are ignored and
              // the existing mask stays.
              if (this.maskLayer == null)
              {
                  this.maskLayer = new LorroLin.frmProcessIndicator();
                  this.maskLayer.ParentFrm = this;
                  this.maskLayer.HideProcess = HideProcess;
                  this.maskLayer.Message = Message;
                  this.maskLayer.Show();
              }
          }

          public override void HideMaskLayer()
          {
              if (this.maskLayer != null)
              {
                  this.maskLayer.Close();
                  this.maskLayer = null;
              }
          }

          private async void TBContext_ShowTopPopMessageHandler(object sender, EventArgs e)
          {
              // The sender's text is the message. The pop-up is centered over the window, moved 10
              // pixels right and placed 20 pixels below the top edge: a window at X 100 and 1280
              // wide with a 400-wide pop-up puts it at X 550.
              FrmTopPop topPop = new FrmTopPop(sender.ToString());
              topPop.location = new Point(base.Location.X + ((base.Width - topPop.ClientSize.Width) / 2) + 10, base.Location.Y + 20);
              topPop.Show(this);
          }

          protected override void frmTabHomeBase_FormClosing(object sender, FormClosingEventArgs e)
          {
              // Closing is refused while work is running; a forced quit closes with no prompt or
              // save; otherwise the user confirms and the project is saved before the window
              // closes.
              if (this.IsBusy)
              {
                  MsgBox.ShowInformation("正在进行后台处理过程,请稍等...");
                  e.Cancel = true;
              }
              else if (this.ReceiveParm == WM_USERDETECTION)
              {
                  return;
              }
              else if (!MsgBox.ShowQuestionOKCancel("是否退出程序?"))
              {
                  e.Cancel = true;
              }
              else
              {
                  this.SaveProjectBeforeExit();
              }
          }

          protected override void WndProc(ref Message m)
          {
              // The base handler runs first, so the window handles every message normally before
              // these two are looked at.
              base.WndProc(ref m);
              if (m.Msg == WM_DEVICECHANGE)
              {
                  // Fires on every device-change message, so any device being added or removed
                  // makes the context check the USB key again.
                  this.TBContext.fireUSBKeyChanged();
              }
              if (m.Msg == WM_USERDETECTION)
              {
                  // Marks the quit as forced before Application.Exit raises FormClosing, so the
                  // close handler skips both the prompt and the save.
                  this.ReceiveParm = WM_USERDETECTION;
                  Golobal.Log.Info("投标文件制作工具被强制关闭......");
                  Application.DoEvents();
                  Application.Exit();
              }
          }

          /// <summary>
          /// No failure here stops the window from closing. A failure to prepare the tabs, save
          /// or clean up is shown before the window closes.
          /// </summary>
          private void SaveProjectBeforeExit()
          {
              try
              {
                  // A failure to write the close log is ignored so it cannot stop the save.
                  new AccessLogHelper().AddToolLog("close", DateTime.Now.ToString());
              }
              catch
              {
              }
              try
              {
                  // The window stays disabled from here on, so no input reaches it while the tabs
                  // are prepared and the project is saved.
                  base.Enabled = false;
                  foreach (KeyValuePair<string, BaseForm> pair in this.TabBaseForms)
                  {
                      // Each open tab may save or prepare its state; the results are not checked,
                      // so no tab can stop the exit.
                      pair.Value.OnPrepareClose();
                  }
                  bool needSave = this.TBContext.SaveProject(false);
                  // The temporary project path, the temp directory and, when marked, the CEF cache
                  // are cleared only when SaveProject reports true.
                  if (needSave)
                  {
                      this.TBContext.ProjectFileInfo.TruncateTempPath(false);
                      DirectoryOpi.TruncateDirPath(this.TBContext.TempPath, false);
                      if (this.TBContext.IsNeedClearCefCache)
                      {
                          DirectoryOpi.TruncateDirPath(this.TBContext.CefCachePath, false);
                      }
                  }
              }
              catch (Exception exception)
              {
                  MsgBox.ShowError(exception.Message);
              }
          }

          protected override void ExitApplication()
          {
              // The closed handler is detached before base.ExitApplication runs.
              base.FormClosed -= new FormClosedEventHandler(this.frmTabHomeBase_FormClosed);
              if (this.TBContext.IsInitCef)
              {
                  // With CEF started the process is killed at once, so base.ExitApplication is not
                  // reached on that path.
                  Process.GetCurrentProcess().Kill();
              }
              base.ExitApplication();
          }

          public uint handle_service_msg(uint message, UIntPtr wparam, UIntPtr lparam)
          {
              // Only message 0x102 does anything: it logs and closes the window, which goes
              // through frmTabHomeBase_FormClosing. Every message returns 0.
              if (message == 0x102)
              {
                  Golobal.Log.Info("***********************************接收到关闭工具的时间戳命令***********************************");
                  base.Close();
              }
              return 0;
          }

          public void SetMessageForm(string msg)
          {
              // Marshals to the UI thread with a matching delegate, then shows a modal message box
              // owned by this window.
              if (base.InvokeRequired)
              {
                  SetMessageFormCallBack method = new SetMessageFormCallBack(this.SetMessageForm);
                  base.Invoke(method, new object[] { msg });
              }
              else
              {
                  new MessageForm(msg, 2, null, l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1754), "", "", 0, 0, true).ShowDialog(this);
              }
          }

          public bool ReadLockInfo()
          {
              // The key is opened first, then the unit name is read, then the shell and lock
              // numbers; a non-zero result at either read step logs lid and returns false.
              Alvorio.QB.ZLGLSenDog5.Sense5.GetSense5Key(this.ckFun);
              uint lid = Alvorio.QB.ZLGLSenDog5.Sense5.GetDWName(ref this.lockDWName);
              if (lid == 0)
              {
                  if (Alvorio.QB.ZLGLSenDog5.Sense5.GetNum(ref this.lockShellNo, ref this.lockLocNo) != 0)
                  {
                      Golobal.Log.Info(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1762) + lid);
                      return false;
                  }
              }
              else
              {
                  Golobal.Log.Info(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1762) + lid);
                  return false;
              }
              return true;
          }

          public ReadDog5NewResult GetLockYXQByZy(string zy)
          {
              // zy must be a decimal number that fits in a uint, or Convert.ToUInt32 throws a
              // format or overflow error.
              uint dwZy = Convert.ToUInt32(zy);
              ReadDog5NewResult result = new ReadDog5NewResult();
              string stime = "";
              string etime = "";
              string error = "";
              // A result of 0 means the date range for this entry is valid, and the start and end
              // dates are returned; any other result carries the lock's error text.
              if (Alvorio.QB.ZLGLSenDog5.Sense5.IsVipDateOk(dwZy, ref stime, ref etime, ref error) == 0)
              {
                  result.startDate = stime;
                  result.endDate = etime;
                  result.IfReadSuccess = true;
              }
              else
              {
                  result.IfReadSuccess = false;
                  result.ErrorMsg = error;
              }
              return result;
          }

          public override bool CheckUserType(LoginParams loginParams)
          {
              // With a login control the answer comes from CanUseVip. Without one the result is
              // always false, with a hint shown only for the new BQ tool when the network or
              // platform check fails.
              if (this.loginTop != null)
              {
                  return this.loginTop.CanUseVip(loginParams);
              }
              if (TBContext.IsNewBQTool && !ComFunction.IsNetConnectOrNoPlatform())
              {
                  if ((TBContext.Instance.PrefecturePlatformInfo == null) || (TBContext.Instance.PrefecturePlatformInfo.platformguid == null))
                  {
                      MsgBox.ShowInformation("请联系维护人员进行数据库配置");
                  }
                  else
                  {
                      MsgBox.ShowInformation("该功能请您先登录投标交易平台,成功后再使用");
                  }
              }
              return false;
          }

          public override bool CheckUserType(LoginParams loginParams, Form form)
          {
              // Same rules as the single-argument overload, with the calling form passed on to
              // CanUseVip.
              if (this.loginTop != null)
              {
                  return this.loginTop.CanUseVip(loginParams, form);
              }
              if (TBContext.IsNewBQTool && !ComFunction.IsNetConnectOrNoPlatform())
              {
                  if ((TBContext.Instance.PrefecturePlatformInfo == null) || (TBContext.Instance.PrefecturePlatformInfo.platformguid == null))
                  {
                      MsgBox.ShowInformation("请联系维护人员进行数据库配置");
                  }
                  else
                  {
                      MsgBox.ShowInformation("该功能请您先登录投标交易平台,成功后再使用");
                  }
              }
              return false;
          }

          public bool CheckLoginVip(EpModule moduleItem)
          {
              // "GG" modules pass only while the advertising status for "7" holds; otherwise they
              // fall through to the VIP and login checks below.
              if (moduleItem.RelateCode == "GG")
              {
                  if (ModuleHelper.GetAdvertisingStatus("7"))
                  {
                      return true;
                  }
              }
              else if ((moduleItem.RelateCode == "JZRJ") || (moduleItem.RelateCode == "ViewDetail"))
              {
                  return true;
              }
              // VIP modules, and beta modules under the new VIP system, go through CheckUserType,
              // which is always false when there is no login control.
              if (moduleItem.IfVIP || (BasicDB.Instance.IfNewVIPSystem && moduleItem.IsBeta))
              {
                  LoginParams loginParams = new LoginParams();
                  loginParams.IsOpenForm = true;
                  loginParams.EffectiveType = moduleItem.EffectiveType;
                  loginParams.ApplicationGuid = moduleItem.applicationGuid;
                  if (!this.CheckUserType(loginParams))
                  {
                      return false;
                  }
              }
              else if ((moduleItem.NeedLogin && !EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin) && (this.loginTop != null))
              {
                  this.loginTop.ShowLoginForm();
                  if (!EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
                  {
                      return false;
                  }
              }
              return true;
          }

          public void UninstallPro()
          {
              string installRoot = ComFunction.GetInstallRoot(BasicDB.Instance.LightCompareRegName);
              // The uninstaller is looked for as unins000.exe under the product's install root and
              // is run only if it exists.
              installRoot = installRoot + @"\unins000.exe";
              if (File.Exists(installRoot))
              {
                  ComFunction.RunInstallMSI(installRoot);
              }
          }

          public override void DoLogout()
          {
              // Message type 4 asks a yes/no question, and only Yes logs out.
              if (new MessageForm("退出登录将断开网络，清除网络交互的一些数据，确认要退出登录吗？", 4, null, l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(1754), "", "", 0, 0, true).ShowDialog(this) == DialogResult.Yes)
              {
                  string phone = EntityPro.AdvanceTBGlobalInfo.gUser.Phone;
                  string userGuid = EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid;
                  string message = "";
                  // After a successful server logout the saved phone is kept, the password is
                  // cleared and the auto-login flags are set. Failures while writing these
                  // settings are ignored.
                  if (ProLoginHelper.UserLogout(userGuid, ref message))
                  {
                      try
                      {
                          if (this.loginTop != null)
                          {
                              this.loginTop.InitLogin();
                              this.loginTop.AfterLogout();
                          }
                          RWIniHelper.WriteValue("UserLogin", "LoginTel", phone, this.path);
                          RWIniHelper.WriteValue("UserLogin", "LoginPassword", "", this.path);
                          RWIniHelper.WriteValue("UserLogin", "AutoLogin", "1", this.path);
                          RWIniHelper.WriteValue("UserLogin", "IsRemeberMe", "1", this.path);
                          CacheUserHelper.ClearCacheUser();
                          RWIniHelper.WriteValue("UserLoginType", "acc", "", this.path);
                      }
                      catch (Exception)
                      {
                      }
                  }
                  // The notice image is rebound after any confirmed logout, even when the server
                  // logout failed.
                  this.BindNoticeImg();
              }
          }

          public override void ShowBuyVip()
          {
              if (this.loginTop != null)
              {
                  this.loginTop.ShowVipForm(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid, "", "");
              }
          }

          public override void BtnNotice_Click(object sender, EventArgs e)
          {
              // Not being logged in brings up the login first. Usage is logged either way, but the
              // notice page opens only if the user is logged in afterwards.
              if ((EntityPro.AdvanceTBGlobalInfo.gUser == null) || !EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
              {
                  this.ShowLogin();
              }
              ModuleHelper.AddFunsLogByCode(this.TBContext, "Main_Pro_VIP_BZX_Notice");
              if ((EntityPro.AdvanceTBGlobalInfo.gUser != null) && EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
              {
                  string url = this.TBContext.BasicDB.BQ_Url + @"/user/mydraft?productguid=" + this.TBContext.BasicDB.BQ_ProductGuid;
                  // The URL carries the product, prefecture and platform guids and the VIP flag.
                  // PrefectureInfo and PrefecturePlatformInfo must both be set.
                  url = url + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3688) + this.TBContext.PrefectureInfo.basic.prefectureguid + "&platform=" + this.TBContext.PrefecturePlatformInfo.platformguid + "&vip=" + EntityPro.AdvanceTBGlobalInfo.gUser.IsVip.ToString();
                  Service_Base serv = new Service_LoginPro(new Dictionary<string, object>());
                  url = serv.GetBQUrl(url);
                  this.web = new WebBrowserForm(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(4270), url, "打开网页");
                  JsEvents events = new JsEvents();
                  events.TBContext = this.TBContext;
                  // Script callbacks in the page open tabs and detail windows through DoAddTab and
                  // Js_DoOpenForm.
                  events.DoAddTab += new EventHandler<EventArgs>(this.DoAddTab);
                  events.DoOpenForm += new EventHandler<EventArgs>(this.Js_DoOpenForm);
                  this.web.JsEvents = events;
                  this.web.Size = new Size(0x3e8, 700);
                  // DoAddTab sets this dialog's result to OK, which closes it and leads to the
                  // notice image being rebound.
                  if (this.web.ShowDialog(this) != DialogResult.None)
                  {
                      this.BindNoticeImg();
                  }
              }
          }

          private void Js_DoOpenForm(object sender, EventArgs e)
          {
              Thread thread = new Thread(new ParameterizedThreadStart(this.OpenNoticeDetail));
              // The detail window is a browser form, so it runs on a new single-threaded apartment
              // thread.
              thread.ApartmentState = ApartmentState.STA;
              thread.Start(sender);
          }

          private void OpenNoticeDetail(object sender)
          {
              string url = sender.ToString();
              string attribute = "打开网页";
              // The sender holds "address※title"; "page※Notice" opens "page" titled "Notice". Only
              // the first two parts are used, and without the marker the title is "打开网页".
              if (url.Contains("※"))
              {
                  string[] strArray = url.Split(new char[] { '※' });
                  url = strArray[0];
                  attribute = strArray[1];
              }
              WebBrowserForm form = new WebBrowserForm("NOTICEDETAIL", url, attribute)
              {
                  TBContext = this.TBContext
              };
              form.Size = new Size(0x4b0, 700);
              form.ShowDialog(this.web);
          }

          private void DoAddTab(object sender, EventArgs e)
          {
              // Closes the notice dialog before the page is opened as a tab.
              this.web.DialogResult = DialogResult.OK;
              string url = sender.ToString();
              // "\a" in the address is replaced by the image folder under BQ_Url.
              url = url.Replace(@"\a", BasicDB.Instance.BQ_Url + @"/assets/images");
              // Addresses containing "CAStatus_s" are used as they are; the others get the client
              // type added with the correct separator.
              if (!url.Contains("CAStatus_s"))
              {
                  if (url.Contains(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990)))
                  {
                      url = url + "&";
                  }
                  else
                  {
                      url = url + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(990);
                  }
                  url = url + "clienttype=tb";
              }
              EpModule moduleItem = new EpModule();
              // Uses the same module code that CloseTabPage checks to reset VIP when this tab
              // closes.
              moduleItem.ModuleCode = l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(3662);
              moduleItem.ModuleName = "订单在线购买";
              moduleItem.Target = FormTarget.Window;
              WebBrowserForm form = new WebBrowserForm(l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(4270), url, moduleItem.ModuleName);
              JsEvents events = new JsEvents();
              events.TBContext = this.TBContext;
              events.DoCheckCAStatus += new EventHandler<EventArgs>(this.Js_DoCheckCAStatus);
              form.TBContext = this.TBContext;
              form.JsEvents = events;
              this.OpenFormInTab(form, moduleItem.ModuleCode);
              MenuTabItem tabItem = base.AddMenuTabItem(moduleItem, true, null);
              base.ResetTabSelected(tabItem, true);
          }

          private void Js_DoCheckCAStatus(object sender, EventArgs e)
          {
              // The check is started on a new thread, which hands it to the UI thread through
              // Invoke.
              Thread thread = new Thread(new ParameterizedThreadStart(this.CheckCA));
              thread.ApartmentState = ApartmentState.STA;
              thread.Start(sender);
          }

          private void CheckCA(object sender)
          {
              if (base.InvokeRequired)
              {
                  // CheckCAOnUiThread calls this method again on the UI thread with a null
                  // argument, which then takes the else branch.
                  base.Invoke(new MethodInvoker(this.CheckCAOnUiThread));
              }
              else
              {
                  // With CA mode off the user is asked to choose a CA. A known unit name means a
                  // certificate was read but did not pass, and the message names the accepted
                  // certificate versions. With neither, the user is asked to insert a certificate
                  // and CA mode is switched off.
                  if (TBContext.Instance.IsSelectedEntity == BasicDB.CAModeSelected.Off)
                  {
                      MsgBox.ShowInformation("请选择您需要使用的CA");
                  }
                  else if (!string.IsNullOrEmpty(this.TBContext.CAContext.CertUnitName))
                  {
                      MsgBox.ShowInformation("验证证书失败,请先插入E-Bidding 0412版本或 2013版本证书");
                  }
                  else
                  {
                      MsgBox.ShowInformation("请先插入CA证书");
                      TBContext.Instance.IsSelectedEntity = BasicDB.CAModeSelected.Off;
                  }
              }
          }

          public override bool CheckNotice()
          {
              // No server call is made unless the user is logged in and home page notices are
              // enabled.
              if ((EntityPro.AdvanceTBGlobalInfo.gUser == null) || !EntityPro.AdvanceTBGlobalInfo.gUser.IsLogin)
              {
                  return false;
              }
              if (!BasicDB.Instance.IsShowHomepageNotice)
              {
                  return false;
              }
              Dictionary<string, object> requestParams = new Dictionary<string, object>();
              requestParams.Add("userGuid", EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid);
              Service_Base serv = new Service_LoginPro(requestParams);
              return serv.checkMessageNew();
          }

          public override void RefreshLogin()
          {
              if (this.loginTop != null)
              {
                  string attr = "";
                  // The user's details are fetched again before the login control redraws; the
                  // attr output is not used here.
                  ProLoginHelper.GetUserDetail(EntityPro.AdvanceTBGlobalInfo.gUser.UserGuid, EntityPro.AdvanceTBGlobalInfo.gUser.Phone, EntityPro.AdvanceTBGlobalInfo.gUser.CertDogNum, ref attr);
                  this.loginTop.InitLogin();
              }
          }

          public override void SetHomeDeskCtlEnabled(bool enable)
          {
              // ShowDesk must have run first, since ctrDesk is used without a null check.
              if (this.ctrDesk.HomeDesk != null)
              {
                  this.ctrDesk.HomeDesk.Enabled = enable;
              }
          }

          private void FrmHomeTab_Shown(object sender, EventArgs e)
          {
              if (BasicDB.Instance.IsShowHomepageNotice)
              {
                  // Loads the notice image on a background single-threaded apartment thread so
                  // showing the window is not delayed; the notice timer starts at the same time.
                  Thread noticeImgThread = new Thread(new ThreadStart(this.BindNoticeImg));
                  noticeImgThread.SetApartmentState(ApartmentState.STA);
                  noticeImgThread.IsBackground = true;
                  noticeImgThread.Start();
                  this.timerNotice.Enabled = true;
                  this.timerNotice.Start();
              }
              // The banner helper is picked by a key built from the software area, so each area
              // can supply its own advertising.
              AdvertisingHelper extType = TBContext.Instance.GetExtType<AdvertisingHelper>("Main_Pro_VIP_BannerAd_" + BasicDB.Instance.SoftWareArea + l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto.qZdWvqGMnV(4578));
              extType.TBContext = this.TBContext;
              extType.frmHomeBase = this;
              extType.LoadAdvertisingInfo();
          }

          public override void btnContact_Click(object sender, EventArgs e)
          {
              string topContactUrl = BasicDB.Instance.TopContactUrl;
              // Opens the contact page in the system browser only when the flag is on and the
              // address is not empty.
              if ((BasicDB.Instance.IfShowTopContact) && topContactUrl != "")
              {
                  ComFunction.CallWebBrowserRun(topContactUrl, true);
              }
          }

          protected override void Dispose(bool disposing)
          {
              // Disposes the components container, which owns timerAutoSave, before the base form
              // disposes itself.
              if (disposing && (this.components != null))
              {
                  this.components.Dispose();
              }
              base.Dispose(disposing);
          }

          private void InitializeComponent()
          {
              this.components = new Container();
              ComponentResourceManager manager = new ComponentResourceManager(typeof(frmHomeTab));
              this.timerAutoSave = new System.Windows.Forms.Timer(this.components);
              this.panControlBox.SuspendLayout();
              this.panTop.SuspendLayout();
              base.SuspendLayout();
              this.tabBar.Size = new Size(20, 0x2b);
              this.btnMax.Image = (Image) manager.GetObject("btnMax.BK");
              this.btnMoveRight.Borders.BottomColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
              this.btnMoveLeft.Borders.BottomColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
              this.btnMoveLeft.Borders.LeftColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
              this.timerAutoSave.Tick += new EventHandler(this.timerAutoSave_Tick);
              base.AutoScaleMode = AutoScaleMode.None;
              base.ClientSize = new Size(0x500, 0x2d8);
              base.Icon = (Icon) manager.GetObject("$this.Icon");
              base.Name = "frmHomeTab";
              base.Text = "frmHomeTab";
              base.Shown += new EventHandler(this.FrmHomeTab_Shown);
              this.panControlBox.ResumeLayout(false);
              this.panControlBox.PerformLayout();
              this.panTop.ResumeLayout(false);
              base.ResumeLayout(false);
          }

          private void CheckCAOnUiThread()
          {
              // Runs on the UI thread because it is reached through Invoke from CheckCA.
              this.CheckCA(null);
          }

          public delegate void OpenFormInTabDel(Form _f, string menuTag);

          /// <summary>
          /// Matches PopFrm so it can be passed to Invoke.
          /// </summary>
          private delegate void PopFrmDlg(Control frm);

          /// <summary>
          /// Matches SetMessageForm so it can be passed to Invoke.
          /// </summary>
          private delegate void SetMessageFormCallBack(string text);
      }
  }
