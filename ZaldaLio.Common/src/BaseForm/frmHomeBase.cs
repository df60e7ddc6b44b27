/*
 * Builds a borderless home window whose header holds a left toolbar, a right toolbar and a
 * drop-down menu, all generated from the menubar XML resource, along with a skin picker and custom
 * title-bar buttons. Each generated item keeps its EpModule in Tag, and every click goes through
 * DoItemClick, which handles update, quit and url codes before OpenCustomForm creates the form by
 * reflection and shows it as a dialog or as a page of Parent_TabControl. htAllMenuItems collects
 * the modules of all three lists so OpenFormByModuleCode can open a form by code alone. A Ctrl+F12
 * hotkey registered on activation reaches WndProc and takes a screenshot, and the chosen skin is
 * kept in AutoLogin.Config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DSkin;
using DSkin.Controls;
using DSkin.DirectUI;
using AlvorioCtlDSkin.Template;
using AlvorioCtlDSkin.Utilities;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Interfaces;
using ZaldaLio.Common.Properties;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace ZaldaLio.Common.BaseForm
{
    public class frmHomeBase : EpHomeBase
    {
        public frmHomeBase()
        {
            // InitializeComponent has to run first because every control touched below, and the
            // drag handlers wired next, are created there.
            InitializeComponent();
            SetMouseToMoveArea();
            mainPanel.Size = new Size(1280, 0);
            // DefaultLogo names one resource that serves as both the window icon and the header
            // logo. When the setting is empty neither is loaded and ifShowLogo keeps its default
            // of false, so the logo stays hidden.
            if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue("DefaultLogo")))
            {
                var curIcon = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue("DefaultLogo"));
                if (curIcon != null)
                    Icon = curIcon;
                var curLogo = ResourceHelper.getImageFromResource(AppSetting.ConfigGetValue("DefaultLogo"));
                if (curLogo == null)
                    ifShowLogo = false;
                else
                {
                    picLogo.BackgroundImage = curLogo;
                    ifShowLogo = true;
                }
            }
            picLogo.Visible = ifShowLogo;
            // With a logo, the version sits 5 pixels right of it. A logo at x 10 with width 49
            // puts the version at x 64. Without a logo it sits at x 10.
            lblVersion.Location = ifShowLogo ? new Point(picLogo.Location.X + picLogo.Width + 5, lblVersion.Location.Y) : new Point(10, lblVersion.Location.Y);
            // Only whether the SkinName key exists is checked here. A key with an empty value
            // still runs InitSkin, which then falls back to Blue.
            if (ConfigurationManager.AppSettings["SkinName"] == null)
            {
                lblSkin.Visible = false;
                // Moves the top buttons 30 pixels right to fill the gap left by the hidden skin
                // button.
                lstTopMenu.Location = new Point(lstTopMenu.Location.X + 30, lstTopMenu.Location.Y);
            }
            else
                InitSkin();
            // Both drop-down panels, the item menu and the skin picker, are drawn at 95% opacity
            // over the header.
            panelTipMenu.ImageAttribute = ImageEffects.ChangeOpacity(0.95F);
            panelSkin.ImageAttribute = ImageEffects.ChangeOpacity(0.95F);
            // Lets worker threads touch controls without the cross-thread check throwing; any
            // background code that updates this form depends on it.
            CheckForIllegalCrossThreadCalls = false;
            // The map has to exist before DynamicLoadMenu and DynamicLoadToolbar run, because both
            // add to it.
            htAllMenuItems = new Hashtable();
            // The designer makes the tray icon visible, so it is hidden again here.
            notifyIcon1.Visible = false;
            // Skipped in the designer so that it never reads the menu resource or builds items at
            // design time.
            if (LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
            {
                // The two loaders read the menubar resource separately. Because the menu is loaded
                // first, its codes claim the shared map ahead of the toolbars.
                DynamicLoadMenu();
                DynamicLoadToolbar();
            }
            // Settings must be read before the version label is filled from SysOption.
            AppSetting.Read();
            lblVersion.Text = AppSetting.SysOption.Version;
            // Handlers are attached last, after the menus and settings are ready, so Load never
            // runs against a half-built header.
            Load += frmHome_Load;
            Activated += frmHome_Activated;
            Leave += frmHome_Leave;
            FormClosed += frmHome_FormClosed;
            FormClosing += frmHome_FormClosing;
        }

        #region  窗体事件

        /// <summary>
        /// Every close that FormClosing lets through ends the whole process, not just this window.
        /// </summary>
        protected virtual void frmHome_FormClosed(object sender, FormClosedEventArgs e)
        {
            ExitApplication();
        }

        protected virtual void frmHome_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling here keeps the window open. FormClosed, and with it ExitApplication, only
            // runs when the user confirms.
            if (!MsgBox.ShowQuestionOKCancel("退出系统？"))
                e.Cancel = true;
        }

        /// <summary>
        /// Hook for derived forms, called from frmHome_Activated right after Ctrl+F12 is
        /// registered. It is empty here.
        /// </summary>
        protected virtual void ActivatedHotKey()
        {
        }

        /// <summary>
        /// Environment.Exit ends the process at once, without the usual shutdown. Pending messages
        /// are pumped and the tray icon is hidden first so the icon does not stay in the tray.
        /// </summary>
        protected virtual void ExitApplication()
        {
            Application.DoEvents();
            notifyIcon1.Visible = false;
            Environment.Exit(0);
        }

        /// <summary>
        /// Hook for derived forms, called at the end of frmHome_Load after the window is maximized
        /// and activated. It is empty here.
        /// </summary>
        protected virtual void InitApp_OnHomePage()
        {
        }

        #endregion

        #region  动态生成菜单栏按钮事件

        /// <summary>
        /// Fills lstLToolbar from menubar/leftbar and then lstRToolbar from menubar/rightbar. It
        /// registers each module in htAllMenuItems and sends all clicks to OneTool_MouseClick.
        /// </summary>
        public virtual void DynamicLoadToolbar()
        {
            XmlDocument doc = ResourceHelper.ReadMenuBarXml_From_Resource();
            XmlNodeList lToolBarNodes = doc.SelectNodes(@"menubar/leftbar/*");
            int sumWidth = 0; //总宽度
            foreach (XmlNode node in lToolBarNodes)
            {
                var item = parseXmlNode2EpModule(node);
                // The same map is filled by DynamicLoadMenu first and then by both toolbars. When
                // a ModuleCode repeats, the first entry wins, so a topbar item hides a toolbar
                // item with the same code in OpenFormByModuleCode.
                if (!htAllMenuItems.ContainsKey(item.ModuleCode))
                    htAllMenuItems.Add(item.ModuleCode, item);
                var tItem = new ToolBarLItemTemplate();
                tItem.Tag = item;
                // ModuleName is used as the control name and the caption alike.
                tItem.Name = tItem.Caption.Text = item.ModuleName;
                tItem.ToolTip = item.ToolTip;
                tItem.Icon.Image = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_Icon);
                // Left items show their hover icon as a background on enter, and
                // OneTool_MouseLeave clears it on leave.
                tItem.MouseEnter += OneTool_MouseEnter;
                tItem.MouseLeave += OneTool_MouseLeave;
                tItem.MouseClick += OneTool_MouseClick;
                lstLToolbar.Items.Add(tItem);
                sumWidth += tItem.Width;
            }
            // The left bar is exactly as wide as its items, with no margins included.
            this.lstLToolbar.Width = sumWidth;
            //右侧按钮加载
            XmlNodeList rToolBarNodes = doc.SelectNodes(@"menubar/rightbar/*");
            // The running width is reset so the right bar is measured on its own.
            sumWidth = 0;
            foreach (XmlNode node in rToolBarNodes)
            {
                var item = parseXmlNode2EpModule(node);
                if (!htAllMenuItems.ContainsKey(item.ModuleCode))
                    htAllMenuItems.Add(item.ModuleCode, item);
                // Exact, case-sensitive match on "Quit". DoItemClick lowercases the code, so
                // "quit" still works there, but only "Quit" gets this button style.
                if (item.ModuleCode == "Quit")
                {
                    // The Quit button carries its normal and hover images itself, so unlike the
                    // other right items it gets no icon MouseEnter or MouseLeave handlers.
                    var okBtn = new DuiButton();
                    okBtn.IsPureColor = true;
                    okBtn.ShowButtonBorder = false;
                    okBtn.Size = new Size(49, 51);
                    okBtn.Radius = 0;
                    okBtn.Cursor = Cursors.Hand;
                    okBtn.BaseColor = Color.Transparent;
                    okBtn.BackColor = Color.Transparent;

                    okBtn.Margin = new Padding(5, 10, 15, 8);
                    okBtn.Image = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_Icon);
                    okBtn.ImageAlign = ContentAlignment.BottomCenter;
                    okBtn.HoverImage = ResourceHelper.GetImage(item.AssemblyName_HoverIcon, item.ResourceName_HoverIcon);

                    okBtn.Tag = item;
                    okBtn.Name = item.ModuleName;
                    okBtn.ToolTip = item.ToolTip;

                    okBtn.MouseClick += OneTool_MouseClick;
                    lstRToolbar.Items.Add(okBtn);
                    // The extra 20 is the 5 left and 15 right margin set above, so the list width
                    // covers the spacing as well.
                    sumWidth += okBtn.Width + 20;
                }
                else
                {
                    var tItem = new ToolBarRItemTemplate();
                    tItem.Tag = item;
                    tItem.Name = tItem.Caption.Text = item.ModuleName;
                    tItem.ToolTip = item.ToolTip;
                    tItem.Icon.BackgroundImage = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_Icon);
                    // On the other right items the hover swap is wired to the inner icon control,
                    // not to the template, so only pointing at the icon changes it.
                    tItem.Icon.MouseEnter += Icon_MouseEnter;
                    tItem.Icon.MouseLeave += Icon_MouseLeave;
                    tItem.Margin = new Padding(5, 10, 0, 5);
                    tItem.MouseClick += OneTool_MouseClick;
                    lstRToolbar.Items.Add(tItem);
                    // The extra 5 covers the left margin set above.
                    sumWidth += tItem.Width + 5;
                }

                // Recomputed after every item, so the final values are right only when the loop
                // ends. The bar's right edge lines up with panelTop's right edge: a 300-wide panel
                // top with width 110 lands at x 190.
                this.lstRToolbar.Width = sumWidth + 10;
                this.lstRToolbar.Location = new Point(panelTop.Width - lstRToolbar.Width, lstRToolbar.Location.Y);
            }
        }

        /// <summary>
        /// Puts the normal icon back when the pointer leaves the inner icon of a right toolbar
        /// item.
        /// </summary>
        private void Icon_MouseLeave(object sender, EventArgs e)
        {
            var dt = (DuiButton)sender;
            // The sender is the icon button inside a ToolBarRItemTemplate, so the module is read
            // from its parent's Tag.
            var item = (EpModule)((ToolBarRItemTemplate)dt.Parent).Tag;
            dt.BackgroundImage = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_Icon);
        }

        /// <summary>
        /// Swaps the icon of a right toolbar item to its hover image while the pointer is over it.
        /// </summary>
        private void Icon_MouseEnter(object sender, MouseEventArgs e)
        {
            var dt = (DuiButton)sender;
            var item = (EpModule)((ToolBarRItemTemplate)dt.Parent).Tag;
            dt.BackgroundImage = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_HoverIcon);
        }

        /// <summary>
        /// Fills panelTipMenu, the drop-down opened by openMenuPanel, with one button per child of
        /// menubar/topbar. Clicks go to OneBtn_MouseClick.
        /// </summary>
        public virtual void DynamicLoadMenu()
        {
            XmlDocument doc = ResourceHelper.ReadMenuBarXml_From_Resource();
            var tipMenuNodes = doc.SelectNodes(@"menubar/topbar/*");
            // i counts placed rows and sets each button's vertical position.
            int i = 0;
            const int h = 28; //菜单项高度
            const int margin = 5; //菜单项间距
            // Two outer margins plus one row per item. Three items give 5*2 + 28*3 = 94 pixels.
            panelTipMenu.Height = margin * 2 + h * tipMenuNodes.Count;
            foreach (XmlNode node in tipMenuNodes)
            {
                var item = parseXmlNode2EpModule(node);
                if (!htAllMenuItems.ContainsKey(item.ModuleCode))
                    htAllMenuItems.Add(item.ModuleCode, item);
                var tItem = new DSkinButton();
                tItem.Tag = item;
                tItem.Cursor = Cursors.Hand;
                tItem.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
                tItem.ForeColor = Color.FromArgb(92, 92, 92);
                tItem.HoverColor = Color.FromArgb(233, 241, 255);
                tItem.ImageAlign = ContentAlignment.MiddleLeft;
                tItem.ImageOffset = new Point(10, 0);
                tItem.Margin = new Padding(0);
                tItem.PressColor = Color.FromArgb(233, 241, 255);
                tItem.Text = item.ModuleName;
                tItem.Image = ResourceHelper.GetImage(item.AssemblyName_Icon, item.ResourceName_Icon);
                tItem.TextAlign = ContentAlignment.MiddleCenter;
                tItem.TextInnerPadding = new Padding(20, 2, 0, 0);
                // Buttons are 95 wide at x 2 inside panelTipMenu, whose width of 100 comes from
                // the designer; only the panel height is recomputed here.
                tItem.Size = new Size(95, h);
                // Rows are stacked by index with no gap between them: item 0 at y 5, item 1 at y
                // 33.
                tItem.Location = new Point(2, margin + h * i);
                tItem.ShowButtonBorder = false;
                tItem.Radius = 0;
                tItem.MouseClick += OneBtn_MouseClick;
                panelTipMenu.Controls.Add(tItem);
                i++;
            }
        }

        /// <summary>
        /// Closes both drop-down panels before running the item, so neither stays open after a
        /// choice.
        /// </summary>
        public void OneBtn_MouseClick(object sender, MouseEventArgs e)
        {
            panelSkin.Visible = false;
            panelTipMenu.Visible = false;
            var tItem = (DSkinButton)sender;
            DoItemClick((EpModule)tItem.Tag);
        }

        /// <summary>
        /// Wired only to left toolbar items, hence the cast to ToolBarLItemTemplate. Clearing the
        /// background removes the hover image set in OneTool_MouseEnter.
        /// </summary>
        public void OneTool_MouseLeave(object sender, EventArgs e)
        {
            var item = (ToolBarLItemTemplate)sender;
            item.BackgroundImage = null;
        }

        /// <summary>
        /// The cast is to DuiBaseControl, so this works for any Dui control whose Tag holds an
        /// EpModule. It sets the module's hover icon as background.
        /// </summary>
        public void OneTool_MouseEnter(object sender, MouseEventArgs e)
        {
            var item = (DuiBaseControl)sender;
            var moduleItem = (EpModule)item.Tag;
            item.BackgroundImage = ResourceHelper.GetImage(moduleItem.AssemblyName_HoverIcon, moduleItem.ResourceName_HoverIcon);
        }

        /// <summary>
        /// Shared by left items, right items and the Quit button. Each of them keeps its EpModule
        /// in Tag.
        /// </summary>
        public void OneTool_MouseClick(object sender, DuiMouseEventArgs e)
        {
            panelSkin.Visible = false;
            panelTipMenu.Visible = false;
            var item = (DuiBaseControl)sender;
            DoItemClick((EpModule)item.Tag);
        }

        #endregion

        /// <summary>
        /// Hook for derived forms, called from frmHome_Leave after hotkeys 100 to 103 are released.
        /// It is empty here.
        /// </summary>
        protected virtual void LeaveHotKey()
        {
        }

        /// <summary>
        /// Codes are compared in lowercase. For example, "Update" runs SoftUpdate with messages,
        /// then passes the url check and reaches OpenCustomForm. A confirmed quit never returns,
        /// because ExitApplication ends the process.
        /// </summary>
        public override void DoItemClick(EpModule menuTag)
        {
            // There is no return after this switch. Update and quit items go on to the url check
            // and then to OpenCustomForm like any other item.
            switch (menuTag.ModuleCode.ToLower())
            {
                case "update":
                    SoftUpdate(true);
                    break;
                case "quit":
                    if (MsgBox.ShowQuestionYesNo("是否确定退出系统?"))
                        ExitApplication();
                    break;
            } //特殊菜单
            // Any code containing "url" in any case, e.g. "HelpUrl", opens ModuleUrl in Internet
            // Explorer and skips the form lookup.
            if (menuTag.ModuleCode.ToLower().IndexOf("url") > -1) //增加自定义url打开
            {
                // iexplore.exe is started with ModuleUrl as its argument, so the address goes to
                // that program unchanged.
                Process.Start("iexplore.exe", menuTag.ModuleUrl);
                return;
            }
            OpenCustomForm(menuTag, null); //打开自定义窗体
        }

        /// <summary>
        /// Reflect.GetFormObject builds the object from the module's assembly and class names and
        /// passes args along. A null result does nothing. An object that is not a Form gets only
        /// the RunModule call.
        /// </summary>
        public override void OpenCustomForm(EpModule moduleItem, object[] args)
        {
            // args is null when the call comes from a menu click and the caller's array when it
            // comes from OpenFormByModuleCode.
            var moduleObject = Reflect.GetFormObject(moduleItem.AssemblyName_Form, moduleItem.FullClassName_Form, args);
            if (moduleObject != null)
            {
                // Any exception from RunModule is swallowed, including when obj does not implement
                // IModule. The form is still shown.
                try
                {
                    (moduleObject as IModule).RunModule(new object[0]);
                }
                catch
                {
                }

                if (moduleObject is Form)
                {
                    // Target 0 shows a modal dialog; any other value opens the form in a tab.
                    if (moduleItem.Target == 0) //打开独立窗体
                    {
                        ((Form)moduleObject).Text = moduleItem.ModuleName;
                        ((Form)moduleObject).ShowDialog();
                    }
                    else //打开Tab窗体
                    {
                        // Tabs are matched on the form's Name, ignoring case. On a match, the new
                        // instance is not shown and the existing tab is brought to front. Two
                        // modules whose forms share a Name therefore share one tab.
                        if (FindTabControl(((Form)moduleObject).Name)) //先找到已打开的tab，选它
                            return;
                        // The tab caption comes from the module name, not from the form's own
                        // Text.
                        OpenFormInTab((Form)moduleObject, moduleItem.ModuleName);
                    }
                }
            }
        }

        /// <summary>
        /// Compares names by upper-casing both sides. On a match the page is selected and made
        /// current, and true stops OpenCustomForm from adding a second page.
        /// </summary>
        private bool FindTabControl(string strText) //查看打开的页签中有无相应的页面，若有激活此页
        {
            //窗口名重名，也是打开不出的
            for (int i = 0; i < Parent_TabControl.Controls.Count; i++)
                if (Parent_TabControl.TabPages[i].Name.ToUpper() == strText.ToUpper())
                {
                    Parent_TabControl.TabPages[i].Select();
                    Parent_TabControl.SelectedTab = Parent_TabControl.TabPages[i];
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Hosts _f inside a new page of Parent_TabControl. Parent_TabControl must be assigned
        /// through its property before any tab-target module opens, because it is used here without
        /// a check.
        /// </summary>
        public override void OpenFormInTab(Form _f, string menuText)
        {
            if (_f != null)
            {
                // Removes four characters starting one before the marker: the character in front
                // plus the three-character "(通)". "报表 (通)" becomes "报表".
                var pos = menuText.IndexOf("(通)");
                if (pos > -1)
                    menuText = menuText.Remove(pos - 1, 4);
                // The caption is padded with two spaces on each side. The page Name copies the
                // form's Name, which is what FindTabControl later matches.
                var _tp = new TabPage
                {
                    Text = "  " + menuText + "  ",
                    Name = _f.Name,
                    Tag = new Random().Next(20),
                    Font = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Point, 134),
                    AutoScroll = true
                };
                // The page is added and made current before the form is attached, so the form is
                // filled into a page that is already showing.
                Parent_TabControl.TabPages.Add(_tp);
                Parent_TabControl.TabPages[Parent_TabControl.TabPages.Count - 1].Select();
                Parent_TabControl.SelectedTab = _tp;
                _f.Location = new Point(0, 0);
                // A form must stop being top-level before it can take a parent control. Assigning
                // Parent first would throw, so this must stay ahead of the Parent assignment.
                _f.TopLevel = false;
                _f.TopMost = false;
                _f.ControlBox = false;
                _f.FormBorderStyle = FormBorderStyle.None;
                _f.StartPosition = FormStartPosition.WindowsDefaultLocation;
                _f.Parent = _tp;
                _f.Tag = "open";
                // Fill docking makes the form take the whole page and follow its size.
                _f.Dock = DockStyle.Fill;
                _f.Visible = true;
                _f.Focus();
                try
                {
                    // When the form's DisplayInfo is not empty, it replaces the tab caption. A
                    // form that does not implement IModule ends up in the catch, which only shows
                    // a notice; the tab stays open.
                    if (((IModule)(object)_f).DisplayInfo != "")
                        _tp.Text = ((IModule)(object)_f).DisplayInfo;
                }
                catch
                {
                    MsgBox.ShowInformation("窗体" + _f.Name + "并未实现IModule接口，建议改为实现该接口，实现窗口信息传递功能");
                }
            }
        }

        /// <summary>
        /// Unknown codes are ignored without a message. The Hashtable lookup is exact and
        /// case-sensitive, unlike DoItemClick, which lowercases codes.
        /// </summary>
        public override void OpenFormByModuleCode(string ModuleCode, object[] args)
        {
            if (htAllMenuItems.ContainsKey(ModuleCode))
            {
                var moduleItem = (EpModule)htAllMenuItems[ModuleCode];
                // The password form alone gets a fixed argument list, replacing whatever the
                // caller passed.
                if (ModuleCode.Equals("UserModifyPassword"))
                    args = new string[] { "UserGuid" };
                OpenCustomForm(moduleItem, args);
            }
        }

        /// <summary>
        /// Runs on the Ctrl+F12 hotkey through WndProc id 100. Copies the screen from the origin
        /// into a bitmap of the same size and saves it as a JPEG under the Capture folder beside
        /// the application.
        /// </summary>
        protected void ScreenCapture()
        {
            // Only the first entry in Screen.AllScreens is captured.
            var screenHeight = Screen.AllScreens[0].Bounds.Height;
            var screenWidth = Screen.AllScreens[0].Bounds.Width;
            var bit = new Bitmap(screenWidth, screenHeight);
            var g = Graphics.FromImage(bit);
            g.CopyFromScreen(new Point(0, 0), new Point(0, 0), Screen.AllScreens[0].Bounds.Size);
            var screenCapturePath = Config.AppPath + @"Capture\";
            // The Capture folder is created on the first screenshot.
            if (!Directory.Exists(screenCapturePath))
                Directory.CreateDirectory(screenCapturePath);
            // The file name is stamped to the second, so two captures within the same second share
            // a name.
            bit.Save(screenCapturePath + @"\CAPTURE_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg", ImageFormat.Jpeg);
        }

        #region 窗体函数

        /// <summary>
        /// Activated fires again each time the window regains focus, so the registration is
        /// repeated after every frmHome_Leave.
        /// </summary>
        protected void frmHome_Activated(object sender, EventArgs e)
        {
            // Registered again on each activation. frmHome_Leave frees ids 100 to 103, so derived
            // forms that register extra hotkeys should use 101 to 103 and release them in
            // LeaveHotKey.
            HotKey.RegisterHotKey(Handle, 100, HotKey.KeyModifiers.Ctrl, Keys.F12);
            ActivatedHotKey();
        }

        /// <summary>
        /// Releases ids 100 to 103 whether or not a derived form registered 101 to 103.
        /// </summary>
        protected void frmHome_Leave(object sender, EventArgs e)
        {
            HotKey.UnregisterHotKey(Handle, 100);
            HotKey.UnregisterHotKey(Handle, 101);
            HotKey.UnregisterHotKey(Handle, 102);
            HotKey.UnregisterHotKey(Handle, 103);
            LeaveHotKey();
        }

        protected void frmHome_Load(object sender, EventArgs e)
        {
            // Maximizing, then Activate, which raises Activated and registers the hotkey, both
            // happen before the derived start-up hook runs.
            WindowState = FormWindowState.Maximized;
            Activate();
            InitApp_OnHomePage();
        }

        /// <summary>
        /// Close raises FormClosing, so the exit question is asked before anything ends.
        /// </summary>
        private void closePanel_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                this.Close();
        }

        private void minPanel_1_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Toggles between maximized and normal on a left click. A minimized window is left as it
        /// is.
        /// </summary>
        private void menuPanel_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (WindowState == FormWindowState.Normal)
                    WindowState = FormWindowState.Maximized;
                else if (WindowState == FormWindowState.Maximized)
                    WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Shared drag handler for the borderless window. The form handle is passed so the whole
        /// window moves, whichever control was pressed.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            NativeMethods.MouseToMoveControl(Handle);
        }

        /// <summary>
        /// The hover handlers from here down swap each title-bar button between its normal and
        /// _Hover images. The designer reaches them through the virtual lbl* wrappers at the end of
        /// the class.
        /// </summary>
        private void closePanel_MouseEnter(object sender, MouseEventArgs e)
        {
            closePanel.BackgroundImage = Resources.close_Hover;
        }

        private void closePanel_MouseLeave(object sender, EventArgs e)
        {
            closePanel.BackgroundImage = Resources.close;
        }

        private void menuPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // In Normal state the button shows the maximize image, otherwise the restore image,
            // matching what a click would do.
            lblMax.BackgroundImage = WindowState == FormWindowState.Normal ? Resources.max_Hover : Resources.normal_Hover;
        }

        private void menuPanel_MouseLeave(object sender, EventArgs e)
        {
            lblMax.BackgroundImage = WindowState == FormWindowState.Normal ? Resources.max : Resources.normal;
        }

        private void minPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            minPanel.BackgroundImage = Resources.min_Hover;
        }

        private void minPanel_MouseLeave(object sender, EventArgs e)
        {
            minPanel.BackgroundImage = Resources.min;
        }

        private void openMenuPanel_1_MouseEnter(object sender, MouseEventArgs e)
        {
            openMenuPanel.BackgroundImage = Resources.more_Hover;
        }

        private void openMenuPanel_1_MouseLeave(object sender, EventArgs e)
        {
            openMenuPanel.BackgroundImage = Resources.more;
        }

        /// <summary>
        /// The skin panel closes on any button, but the item menu toggles only on a left click, so
        /// only one of the two drop-downs is ever open at a time.
        /// </summary>
        private void openMenuPanel_1_MouseClick(object sender, DuiMouseEventArgs e)
        {
            panelSkin.Visible = false;
            if (e.Button == MouseButtons.Left)
                panelTipMenu.Visible = !panelTipMenu.Visible;
        }

        /// <summary>
        /// Wired in the designer to btnChangeBD, whose click closes the form through the same
        /// confirmation path.
        /// </summary>
        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                this.Close();
        }

        /// <summary>
        /// Mirrors openMenuPanel: the item menu closes and the skin panel toggles on a left click.
        /// </summary>
        private void lblSkin_MouseClick(object sender, DuiMouseEventArgs e)
        {
            panelTipMenu.Visible = false;
            if (e.Button == MouseButtons.Left)
                panelSkin.Visible = !panelSkin.Visible;
        }

        /// <summary>
        /// Despite the name, the designer wires these handlers to lblSkin.
        /// </summary>
        private void GreenPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            lblSkin.BackgroundImage = Resources.skin_Hover;
        }

        private void GreenPanel_MouseLeave(object sender, EventArgs e)
        {
            lblSkin.BackgroundImage = Resources.skin;
        }

        #endregion

        #region  皮肤函数

        /// <summary>
        /// Fills lstSkin with one 35x35 swatch per Skin, picks the saved or configured one, and
        /// applies it. Runs only when the SkinName app setting exists.
        /// </summary>
        private void InitSkin()
        {
            var dataSource = new List<Skin>();
            dataSource.Add(new Skin {SkinName = "Blue", SkinColor = Color.FromArgb(46, 108, 249), SrcName = "blue"});
            dataSource.Add(new Skin {SkinName = "Gray", SkinColor = Color.FromArgb(192, 197, 205), SrcName = "gray"});
            // The skin saved in AutoLogin.Config wins. Otherwise the SkinName app setting is
            // decoded, and if both are empty the next line falls back to "Blue".
            DefaultSkinName = GetDefaultSkin() == "" ? new CryptData().DeCode(ConfigurationManager.AppSettings["SkinName"], "SkinName") : GetDefaultSkin();
            DefaultSkinName = DefaultSkinName == "" ? "Blue" : DefaultSkinName; //尽量设一个默认值
            var i = 0;
            for (var j = 0; j < dataSource.Count; j++)
            {
                // Swatch and header image are the same resource, looked up in assembly "Common.TQ"
                // by "ZaldaLio.Common.Properties.Resources." plus SrcName.
                var bg = ResourceHelper.GetImage("Common.TQ", "ZaldaLio.Common.Properties.Resources." + dataSource[j].SrcName);
                var lblContent = new DuiLabel
                {
                    Width = 35,
                    Height = 35,
                    Tag = dataSource[j],
                    BackgroundImage = bg,
                    BackgroundImageLayout = ImageLayout.Stretch,
                    Cursor = Cursors.Hand,
                    Margin = new Padding(2)
                };
                lblContent.MouseClick += OnePic_MouseClick;
                lstSkin.Items.Add(lblContent);
                // If no skin name matches, i stays 0 and the first entry (Blue) is applied.
                if (dataSource[j].SkinName == DefaultSkinName)
                    i = j;
            }
            // Applies the chosen skin at startup through the click handler. The null event args
            // are fine because the handler never reads them. This also writes the name back to
            // AutoLogin.Config.
            OnePic_MouseClick(lstSkin.Items[i], null);
        }

        /// <summary>
        /// Applies a skin: the header gets the skin image, panelCurPrj's border takes the skin
        /// color, and the name is saved so the next start picks it again.
        /// </summary>
        private void OnePic_MouseClick(object sender, MouseEventArgs e)
        {
            panelSkin.Visible = false;
            var curItem = (Skin)((DuiLabel)sender).Tag;
            var bg = ResourceHelper.GetImage("Common.TQ", "ZaldaLio.Common.Properties.Resources." + curItem.SrcName);
            panelTop.BackgroundImage = bg;
            panelCurPrj.DuiBackgroundRender.BorderColor = curItem.SkinColor;
            SetDefaultSkin(curItem.SkinName);
        }

        /// <summary>
        /// Creates an empty AutoLogin.Config beside the executable when it is missing, then writes
        /// SkinName under LOGON_INFORMATION through the Ini helper.
        /// </summary>
        private static void SetDefaultSkin(string skinName)
        {
            var iniFile = Application.StartupPath + @"\AutoLogin.Config";
            if (!File.Exists(iniFile))
                File.WriteAllText(iniFile, "");
            var pFile = new Ini(iniFile);
            // The old entry is removed before the new value is set.
            pFile.RemoveEntry("LOGON_INFORMATION", "SkinName");
            pFile.SetValue("LOGON_INFORMATION", "SkinName", skinName);
        }

        /// <summary>
        /// Static, so it can be called without a window. Reading also creates an empty
        /// AutoLogin.Config when none exists. The result is never null.
        /// </summary>
        public static string GetDefaultSkin()
        {
            var iniFile = Application.StartupPath + @"\AutoLogin.Config";
            if (!File.Exists(iniFile))
                File.WriteAllText(iniFile, "");
            var file = new Ini(iniFile);
            // A missing or empty entry both come back as "".
            var sValue = file.GetValue("LOGON_INFORMATION", "SkinName", "");
            if (sValue == null)
                return "";
            if (!string.IsNullOrEmpty(sValue.ToString()))
                return sValue.ToString();
            return "";
        }

        #endregion

        protected override void WndProc(ref Message m)
        {
            // 0x0312 is WM_HOTKEY, and WParam carries the id given to RegisterHotKey. Id 100 is
            // the Ctrl+F12 capture; 101 is handled here but registered elsewhere.
            if (m.Msg == 0x0312) //捕获热键消息
            {
                // Hotkey ids come back in WParam as registered: 100 from frmHome_Activated and 101
                // to 103 for derived forms.
                switch (m.WParam.ToInt32())
                {
                    case 100:
                        ScreenCapture();
                        break;
                    case 101:
                        // The answer is not used, so this case only shows the question.
                        MsgBox.ShowQuestionYesNo("发送到QQ框未开启，是否开启？");
                        break;
                }
            }
            // Exceptions thrown from base message handling are swallowed, so a failure in one
            // message does not end the app.
            try
            {
                base.WndProc(ref m);
            }
            catch
            {
            }
        }

        #region 自动更新开关

        /// <summary>
        /// With ShowDialog false, the updater starts with the silent argument and missing files are
        /// ignored without a message.
        /// </summary>
        protected virtual void SoftUpdate(bool ShowDialog)
        {
            //自动更新内部直接由iniFile.inf中的地址指定
            var autoUpdateFileName = Application.StartupPath + @"\autoupdate_m.exe";
            var iniFileName = Application.StartupPath + @"\Setting\iniFile.inf";
            if (!File.Exists(autoUpdateFileName))
            {
                if (ShowDialog)
                    MsgBox.ShowError("更新文件autoupdate_m.exe不存在");
                return;
            }
            if (!File.Exists(iniFileName))
            {
                if (ShowDialog)
                    MsgBox.ShowError("iniFile.inf中配置的下载地址文件不存在");
                return;
            }
            // The ini path is wrapped in quotes so a startup folder with spaces still reaches the
            // updater as one argument. Only the first word differs between the silent and the
            // interactive start.
            if (!ShowDialog)
                Process.Start(autoUpdateFileName, "request-update-slient \"" + iniFileName + "\"");
            else
                Process.Start(autoUpdateFileName, "request-update \"" + iniFileName + "\"");
        }

        #endregion

        #region  自由设定鼠标可移动的区域

        /// <summary>
        /// Mouse-down on these controls drags the borderless window. panelTop gets the same handler
        /// in InitializeComponent.
        /// </summary>
        public virtual void SetMouseToMoveArea()
        {
            // Virtual, so derived forms can add their own drag areas. It runs from the constructor
            // right after InitializeComponent, so all of these controls already exist.
            picLogo.MouseDown += pictureBox1_MouseDown;
            lblVersion.MouseDown += pictureBox1_MouseDown;
            panelCurPrj.MouseDown += pictureBox1_MouseDown;
            lblCurBD.MouseDown += pictureBox1_MouseDown;
            pnlProcess.MouseDown += pictureBox1_MouseDown;
            picProcessInfo.MouseDown += pictureBox1_MouseDown;
            lblProcessInfo.MouseDown += pictureBox1_MouseDown;
        }

        #endregion

        #region 成员变量

        /// <summary>
        /// Maps ModuleCode to EpModule for every item in the menu and both toolbars. The first
        /// module loaded for a code is kept.
        /// </summary>
        protected Hashtable htAllMenuItems;
        /// <summary>
        /// Set in the constructor from whether the DefaultLogo image loaded. It controls the logo's
        /// visibility and where lblVersion sits.
        /// </summary>
        public bool ifShowLogo;
        private System.Windows.Forms.TabControl _Parent_TabControl;

        /// <summary>
        /// The tab control that module forms open in. FindTabControl and OpenFormInTab both use it
        /// without checking for null.
        /// </summary>
        public System.Windows.Forms.TabControl Parent_TabControl
        {
            get { return _Parent_TabControl; }
            set { _Parent_TabControl = value; }
        }

        /// <summary>
        /// Skin name chosen by InitSkin: the saved value, else the decoded SkinName setting, else
        /// "Blue".
        /// </summary>
        private string DefaultSkinName;

        #endregion

        #region 设计器变量

        /// <summary>
        /// Owns the tray icon and the tooltip, which Dispose releases together.
        /// </summary>
        private IContainer components;
        private NotifyIcon notifyIcon1;
        public DSkinPictureBox picLogo;
        public DSkinListBox lstRToolbar; //右侧工具栏
        private DuiLabel closePanel;
        private DuiLabel minPanel;
        private DuiBaseControl pictureBox1;
        public DSkinPanel mainPanel;
        public DSkinLabel lblVersion;
        public DSkinPanel panelTipMenu;
        public DSkinPanel panelCurPrj;
        public DSkinLabel lblCurBD;
        public DSkinListBox lstLToolbar;
        public DSkinPanel pnlProcess;
        public DSkinPictureBox picProcessInfo;
        public DSkinLabel lblProcessInfo;
        private DuiLabel lblSkin;
        public DSkinPanel panelSkin;
        private DSkinListBox lstSkin;
        protected DSkinToolTip dSkinToolTip1;
        private DuiLabel openMenuPanel;
        public DSkinPanel panelTop;
        protected DSkinButton btnChangeBD;
        public DSkinPanel panelBottom;
        protected DuiLabel lblMax;
        public DSkinListBox lstTopMenu;

        #endregion

        #region 自动生成设计器代码

        /// <summary>
        /// components is null only when InitializeComponent never ran, which is why it is checked.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for a 1280x855 window. Several title-bar hover events are wired to the
        /// virtual lbl* wrappers below, so derived forms can change their behaviour by overriding
        /// those wrappers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(frmHomeBase));
            notifyIcon1 = new NotifyIcon(components);
            mainPanel = new DSkinPanel();
            panelTop = new DSkinPanel();
            panelSkin = new DSkinPanel();
            lstSkin = new DSkinListBox();
            panelCurPrj = new DSkinPanel();
            lblCurBD = new DSkinLabel();
            btnChangeBD = new DSkinButton();
            pnlProcess = new DSkinPanel();
            lblProcessInfo = new DSkinLabel();
            picProcessInfo = new DSkinPictureBox();
            lblVersion = new DSkinLabel();
            lstRToolbar = new DSkinListBox();
            lstTopMenu = new DSkinListBox();
            lblSkin = new DuiLabel();
            openMenuPanel = new DuiLabel();
            minPanel = new DuiLabel();
            lblMax = new DuiLabel();
            closePanel = new DuiLabel();
            picLogo = new DSkinPictureBox();
            lstLToolbar = new DSkinListBox();
            panelTipMenu = new DSkinPanel();
            pictureBox1 = new DuiBaseControl();
            dSkinToolTip1 = new DSkinToolTip(components);
            panelBottom = new DSkinPanel();
            panelTop.SuspendLayout();
            panelSkin.SuspendLayout();
            ((ISupportInitialize)lstSkin).BeginInit();
            panelCurPrj.SuspendLayout();
            pnlProcess.SuspendLayout();
            ((ISupportInitialize)lstRToolbar).BeginInit();
            ((ISupportInitialize)lstTopMenu).BeginInit();
            ((ISupportInitialize)lstLToolbar).BeginInit();
            SuspendLayout();
            // 
            // notifyIcon1
            // 
            notifyIcon1.Visible = true;
            // 
            // mainPanel
            // 
            mainPanel.BackColor = Color.Transparent;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new Point(0, 124);
            mainPanel.Margin = new Padding(0);
            mainPanel.Name = "mainPanel";
            mainPanel.RightBottom = (Image)resources.GetObject("mainPanel.RightBottom");
            mainPanel.Size = new Size(1280, 690);
            mainPanel.TabIndex = 0;
            // 
            // panelTop
            // 
            panelTop.BackColor = Color.Transparent;
            panelTop.BackgroundImageLayout = ImageLayout.Stretch;
            panelTop.Controls.Add(panelSkin);
            panelTop.Controls.Add(panelCurPrj);
            panelTop.Controls.Add(pnlProcess);
            panelTop.Controls.Add(lblVersion);
            panelTop.Controls.Add(lstRToolbar);
            panelTop.Controls.Add(lstTopMenu);
            panelTop.Controls.Add(picLogo);
            panelTop.Controls.Add(lstLToolbar);
            panelTop.Cursor = Cursors.Default;
            panelTop.Dock = DockStyle.Top;
            panelTop.DuiBackgroundRender.Radius = 20;
            panelTop.ForeColor = Color.White;
            panelTop.Location = new Point(0, 0);
            panelTop.Margin = new Padding(0);
            panelTop.Name = "panelTop";
            panelTop.RightBottom = (Image)resources.GetObject("panelTop.RightBottom");
            panelTop.Size = new Size(1280, 124);
            panelTop.TabIndex = 1;
            panelTop.MouseDown += pictureBox1_MouseDown;
            // 
            // panelSkin
            // 
            panelSkin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            panelSkin.BackColor = Color.White;
            panelSkin.BackgroundImageLayout = ImageLayout.None;
            panelSkin.Controls.Add(lstSkin);
            panelSkin.DuiBackgroundRender.BorderColor = Color.White;
            panelSkin.DuiBackgroundRender.BorderWidth = 0;
            panelSkin.DuiBackgroundRender.RenderBorders = true;
            panelSkin.Location = new Point(1075, 28);
            panelSkin.Margin = new Padding(0);
            panelSkin.Name = "panelSkin";
            panelSkin.RightBottom = (Image)resources.GetObject("panelSkin.RightBottom");
            panelSkin.Size = new Size(90, 45);
            panelSkin.TabIndex = 24;
            panelSkin.Visible = false;
            // 
            // lstSkin
            // 
            lstSkin.BackColor = Color.Transparent;
            lstSkin.EnabledFloat = true;
            lstSkin.Location = new Point(5, 2);
            lstSkin.Name = "lstSkin";
            lstSkin.ScrollBarWidth = 12;
            lstSkin.Size = new Size(80, 40);
            lstSkin.TabIndex = 0;
            lstSkin.Ulmul = true;
            lstSkin.Value = 0D;
            // 
            // panelCurPrj
            // 
            panelCurPrj.BackColor = Color.Transparent;
            panelCurPrj.Controls.Add(lblCurBD);
            panelCurPrj.Controls.Add(btnChangeBD);
            panelCurPrj.DuiBackgroundRender.BorderColor = Color.FromArgb(192, 197, 205);
            panelCurPrj.DuiBackgroundRender.BorderWidth = 0;
            panelCurPrj.DuiBackgroundRender.RenderBorders = true;
            panelCurPrj.Location = new Point(413, 8);
            panelCurPrj.Margin = new Padding(0);
            panelCurPrj.Name = "panelCurPrj";
            panelCurPrj.RightBottom = (Image)resources.GetObject("panelCurPrj.RightBottom");
            panelCurPrj.Size = new Size(476, 21);
            panelCurPrj.TabIndex = 23;
            panelCurPrj.Text = "panel3";
            panelCurPrj.Visible = false;
            // 
            // lblCurBD
            // 
            lblCurBD.AutoEllipsis = true;
            lblCurBD.AutoSize = false;
            lblCurBD.Cursor = Cursors.Default;
            lblCurBD.DuiBackgroundRender.BorderColor = Color.Empty;
            lblCurBD.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblCurBD.ForeColor = Color.White;
            lblCurBD.Location = new Point(5, 1);
            lblCurBD.Margin = new Padding(0);
            lblCurBD.Name = "lblCurBD";
            lblCurBD.Size = new Size(390, 21);
            lblCurBD.TabIndex = 7;
            // 
            // btnChangeBD
            // 
            btnChangeBD.AdaptImage = true;
            btnChangeBD.BaseColor = Color.Empty;
            btnChangeBD.ButtonBorderColor = Color.Empty;
            btnChangeBD.ButtonBorderWidth = 1;
            btnChangeBD.Cursor = Cursors.Hand;
            btnChangeBD.DialogResult = DialogResult.None;
            btnChangeBD.DuiBackgroundRender.BorderColor = Color.Empty;
            btnChangeBD.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel, 134);
            btnChangeBD.HoverColor = Color.Empty;
            btnChangeBD.HoverImage = Resources.btnChangeBD_Hover;
            btnChangeBD.ImageAlign = ContentAlignment.MiddleCenter;
            btnChangeBD.ImageOffset = new Point(10, 0);
            btnChangeBD.Location = new Point(400, 1);
            btnChangeBD.Margin = new Padding(0);
            btnChangeBD.Name = "btnChangeBD";
            btnChangeBD.NormalImage = Resources.btnChangeBD;
            btnChangeBD.PressColor = Color.Empty;
            btnChangeBD.PressedImage = null;
            btnChangeBD.Radius = 20;
            btnChangeBD.ShowButtonBorder = true;
            btnChangeBD.Size = new Size(76, 20);
            btnChangeBD.TabIndex = 8;
            btnChangeBD.TextAlign = ContentAlignment.MiddleCenter;
            btnChangeBD.TextPadding = 0;
            btnChangeBD.Visible = false;
            btnChangeBD.MouseClick += pictureBox1_MouseClick;
            // 
            // pnlProcess
            // 
            pnlProcess.BackColor = Color.Transparent;
            pnlProcess.Controls.Add(lblProcessInfo);
            pnlProcess.Controls.Add(picProcessInfo);
            pnlProcess.Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 134);
            pnlProcess.ForeColor = Color.Transparent;
            pnlProcess.Location = new Point(898, 4);
            pnlProcess.Margin = new Padding(0);
            pnlProcess.Name = "pnlProcess";
            pnlProcess.RightBottom = (Image)resources.GetObject("pnlProcess.RightBottom");
            pnlProcess.Size = new Size(205, 26);
            pnlProcess.TabIndex = 23;
            pnlProcess.Visible = false;
            // 
            // lblProcessInfo
            // 
            lblProcessInfo.AutoSize = false;
            lblProcessInfo.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblProcessInfo.ForeColor = Color.White;
            lblProcessInfo.Location = new Point(20, 1);
            lblProcessInfo.Margin = new Padding(0);
            lblProcessInfo.Name = "lblProcessInfo";
            lblProcessInfo.Size = new Size(185, 25);
            lblProcessInfo.TabIndex = 0;
            lblProcessInfo.TextAlign = ContentAlignment.MiddleLeft;
            lblProcessInfo.TextInnerPadding = new Padding(3, 0, 0, 0);
            // 
            // picProcessInfo
            // 
            picProcessInfo.Image = null;
            picProcessInfo.Images = null;
            picProcessInfo.Location = new Point(3, 5);
            picProcessInfo.Name = "picProcessInfo";
            picProcessInfo.Size = new Size(16, 16);
            picProcessInfo.SizeMode = PictureBoxSizeMode.CenterImage;
            picProcessInfo.TabIndex = 1;
            // 
            // lblVersion
            // 
            lblVersion.AutoEllipsis = true;
            lblVersion.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblVersion.ForeColor = Color.FromArgb(241, 249, 255);
            lblVersion.Location = new Point(60, 8);
            lblVersion.Margin = new Padding(0);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new Size(2, 18);
            lblVersion.TabIndex = 22;
            lblVersion.TextAlign = ContentAlignment.BottomLeft;
            // 
            // lstRToolbar
            // 
            lstRToolbar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lstRToolbar.BackColor = Color.Transparent;
            lstRToolbar.Location = new Point(1007, 46);
            lstRToolbar.Margin = new Padding(0);
            lstRToolbar.Name = "lstRToolbar";
            lstRToolbar.Orientation = Orientation.Horizontal;
            lstRToolbar.ScrollBarWidth = 0;
            lstRToolbar.ShowScrollBar = false;
            lstRToolbar.Size = new Size(271, 70);
            lstRToolbar.TabIndex = 16;
            lstRToolbar.Value = 0D;
            // 
            // lstTopMenu
            // 
            lstTopMenu.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lstTopMenu.BackColor = Color.Transparent;
            lstTopMenu.Items.Add(lblSkin);
            lstTopMenu.Items.Add(openMenuPanel);
            lstTopMenu.Items.Add(minPanel);
            lstTopMenu.Items.Add(lblMax);
            lstTopMenu.Items.Add(closePanel);
            lstTopMenu.Location = new Point(1104, 5);
            lstTopMenu.Margin = new Padding(0);
            lstTopMenu.Name = "lstTopMenu";
            lstTopMenu.Orientation = Orientation.Horizontal;
            lstTopMenu.ScrollBarWidth = 12;
            lstTopMenu.Size = new Size(170, 35);
            lstTopMenu.TabIndex = 3;
            lstTopMenu.Value = 0D;
            // 
            // lblSkin
            // 
            lblSkin.AutoSize = true;
            lblSkin.BackgroundImage = Resources.skin;
            lblSkin.BackgroundImageLayout = ImageLayout.Center;
            lblSkin.Cursor = Cursors.Hand;
            lblSkin.DesignModeCanResize = false;
            lblSkin.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            lblSkin.IsMoveParentPaint = false;
            lblSkin.Location = new Point(10, 5);
            lblSkin.Margin = new Padding(10, 5, 10, 5);
            lblSkin.Name = "lblSkin";
            lblSkin.Size = new Size(13, 13);
            lblSkin.MouseEnter += GreenPanel_MouseEnter;
            lblSkin.MouseLeave += GreenPanel_MouseLeave;
            lblSkin.MouseClick += lblSkin_MouseClick;
            // 
            // openMenuPanel
            // 
            openMenuPanel.BackgroundImage = Resources.more;
            openMenuPanel.BackgroundImageLayout = ImageLayout.Center;
            openMenuPanel.Cursor = Cursors.Hand;
            openMenuPanel.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            openMenuPanel.IsMoveParentPaint = false;
            openMenuPanel.Location = new Point(43, 5);
            openMenuPanel.Margin = new Padding(10, 5, 10, 5);
            openMenuPanel.Name = "openMenuPanel";
            openMenuPanel.Size = new Size(13, 13);
            openMenuPanel.MouseEnter += lblMore_MouseEnter;
            openMenuPanel.MouseLeave += lblMore_MouseLeave;
            openMenuPanel.MouseClick += openMenuPanel_1_MouseClick;
            // 
            // minPanel
            // 
            minPanel.BackgroundImage = Resources.min;
            minPanel.BackgroundImageLayout = ImageLayout.Center;
            minPanel.Cursor = Cursors.Hand;
            minPanel.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            minPanel.IsMoveParentPaint = false;
            minPanel.Location = new Point(76, 5);
            minPanel.Margin = new Padding(10, 5, 10, 5);
            minPanel.Name = "minPanel";
            minPanel.Size = new Size(13, 13);
            minPanel.MouseEnter += lblMin_MouseEnter;
            minPanel.MouseLeave += lblMin_MouseLeave;
            minPanel.MouseClick += minPanel_1_MouseClick;
            // 
            // lblMax
            // 
            lblMax.BackgroundImage = Resources.normal;
            lblMax.BackgroundImageLayout = ImageLayout.Center;
            lblMax.Cursor = Cursors.Hand;
            lblMax.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            lblMax.IsMoveParentPaint = false;
            lblMax.Location = new Point(109, 5);
            lblMax.Margin = new Padding(10, 5, 10, 5);
            lblMax.Name = "lblMax";
            lblMax.Size = new Size(13, 13);
            lblMax.MouseEnter += lblMax_MouseEnter;
            lblMax.MouseLeave += lblMax_MouseLeave;
            lblMax.MouseClick += menuPanel_MouseClick;
            // 
            // closePanel
            // 
            closePanel.BackgroundImage = Resources.close;
            closePanel.BackgroundImageLayout = ImageLayout.Center;
            closePanel.Cursor = Cursors.Hand;
            closePanel.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            closePanel.IsMoveParentPaint = false;
            closePanel.Location = new Point(142, 5);
            closePanel.Margin = new Padding(10, 5, 10, 5);
            closePanel.Name = "closePanel";
            closePanel.Size = new Size(13, 13);
            closePanel.ToolTip = "退出系统";
            closePanel.MouseEnter += lblClose_MouseEnter;
            closePanel.MouseLeave += lblClose_MouseLeave;
            closePanel.MouseClick += closePanel_MouseClick;
            // 
            // picLogo
            // 
            picLogo.BackgroundImageLayout = ImageLayout.None;
            picLogo.Image = null;
            picLogo.Images = null;
            picLogo.Location = new Point(10, 10);
            picLogo.Name = "picLogo";
            picLogo.Size = new Size(49, 17);
            picLogo.TabIndex = 0;
            // 
            // lstLToolbar
            // 
            lstLToolbar.BackColor = Color.Transparent;
            lstLToolbar.Location = new Point(0, 16);
            lstLToolbar.Margin = new Padding(0);
            lstLToolbar.Name = "lstLToolbar";
            lstLToolbar.Orientation = Orientation.Horizontal;
            lstLToolbar.ScrollBarWidth = 0;
            lstLToolbar.ShowScrollBar = false;
            lstLToolbar.Size = new Size(570, 108);
            lstLToolbar.TabIndex = 18;
            lstLToolbar.Value = 0D;
            // 
            // panelTipMenu
            // 
            panelTipMenu.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            panelTipMenu.BackColor = Color.White;
            panelTipMenu.BackgroundImageLayout = ImageLayout.Stretch;
            panelTipMenu.Borders.AllWidth = 0;
            panelTipMenu.Borders.BottomWidth = 0;
            panelTipMenu.Borders.LeftWidth = 0;
            panelTipMenu.Borders.RightWidth = 0;
            panelTipMenu.Borders.TopWidth = 0;
            panelTipMenu.DuiBackgroundRender.BorderColor = Color.FromArgb(192, 197, 205);
            panelTipMenu.DuiBackgroundRender.BorderWidth = 0;
            panelTipMenu.DuiBackgroundRender.RenderBorders = true;
            panelTipMenu.Location = new Point(1103, 28);
            panelTipMenu.Margin = new Padding(0);
            panelTipMenu.Name = "panelTipMenu";
            panelTipMenu.RightBottom = (Image)resources.GetObject("panelTipMenu.RightBottom");
            panelTipMenu.Size = new Size(100, 65);
            panelTipMenu.TabIndex = 83;
            panelTipMenu.Visible = false;
            // 
            // pictureBox1
            // 
            pictureBox1.AutoSize = false;
            pictureBox1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            pictureBox1.IsMoveParentPaint = false;
            pictureBox1.Location = new Point(72, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(100, 100);
            // 
            // dSkinToolTip1
            // 
            dSkinToolTip1.AutoPopDelay = 5000;
            dSkinToolTip1.InitialDelay = 500;
            dSkinToolTip1.OwnerDraw = true;
            dSkinToolTip1.ReshowDelay = 800;
            dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // panelBottom
            // 
            panelBottom.BackColor = Color.WhiteSmoke;
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new Point(0, 814);
            panelBottom.Margin = new Padding(0);
            panelBottom.Name = "panelBottom";
            panelBottom.RightBottom = (Image)resources.GetObject("panelBottom.RightBottom");
            panelBottom.Size = new Size(1280, 40);
            panelBottom.TabIndex = 0;
            panelBottom.Visible = false;
            // 
            // frmHomeBase
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            BackgroundImageLayout = ImageLayout.None;
            CaptionColor = Color.Empty;
            CaptionHeight = 4;
            CaptionShowMode = TextShowModes.Left;
            CaptionTextRender = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            ClientSize = new Size(1280, 855);
            Controls.Add(panelTipMenu);
            Controls.Add(mainPanel);
            Controls.Add(panelBottom);
            Controls.Add(panelTop);
            DrawIcon = false;
            EnableAnimation = false;
            MinimumSize = new Size(1280, 728);
            Name = "frmHomeBase";
            Padding = new Padding(-4, -4, -4, -3);
            ShadowColor = Color.DimGray;
            ShadowWidth = 12;
            ShowShadow = true;
            ShowSystemButtons = false;
            Text = "ZaldaLio";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelSkin.ResumeLayout(false);
            ((ISupportInitialize)lstSkin).EndInit();
            panelCurPrj.ResumeLayout(false);
            pnlProcess.ResumeLayout(false);
            ((ISupportInitialize)lstRToolbar).EndInit();
            ((ISupportInitialize)lstTopMenu).EndInit();
            ((ISupportInitialize)lstLToolbar).EndInit();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// One selectable skin: display name, border color for panelCurPrj, and the resource name
        /// of its header image.
        /// </summary>
        private class Skin
        {
            //皮肤类

            private string _SkinName;
            /// <summary>
            /// Border color given to panelCurPrj when this skin is applied.
            /// </summary>
            private Color _SkinColor;
            /// <summary>
            /// Image resource suffix shared by the swatch and the header background.
            /// </summary>
            private string _SrcName;

            public string SkinName
            {
                get { return _SkinName; }
                set { _SkinName = value; }
            }

            public Color SkinColor
            {
                get { return _SkinColor; }
                set { _SkinColor = value; }
            }

            public string SrcName
            {
                get { return _SrcName; }
                set { _SrcName = value; }
            }
        }

        #region The title-bar buttons and the auto-save timer's handler under the names the main program's home window uses (026's frmHome)
        // frmHome restyles these buttons for a theme and overrides their hover handlers; here they
        // keep their plain images (the handlers above).
        protected DuiLabel lblClose { get { return closePanel; } }
        /// <summary>
        /// Exposes the designer's private title-bar buttons to derived forms under the names they
        /// use.
        /// </summary>
        protected DuiLabel lblMin { get { return minPanel; } }
        protected DuiLabel lblMore { get { return openMenuPanel; } }

        /// <summary>
        /// The designer wires the title-bar hover events to these virtual wrappers, so an override
        /// replaces the image swap set up above for that button.
        /// </summary>
        public virtual void lblClose_MouseEnter(object sender, MouseEventArgs e) { closePanel_MouseEnter(sender, e); }
        public virtual void lblClose_MouseLeave(object sender, EventArgs e) { closePanel_MouseLeave(sender, e); }
        public virtual void lblMax_MouseEnter(object sender, MouseEventArgs e) { menuPanel_MouseEnter(sender, e); }
        public virtual void lblMax_MouseLeave(object sender, EventArgs e) { menuPanel_MouseLeave(sender, e); }
        public virtual void lblMin_MouseEnter(object sender, MouseEventArgs e) { minPanel_MouseEnter(sender, e); }
        public virtual void lblMin_MouseLeave(object sender, EventArgs e) { minPanel_MouseLeave(sender, e); }
        public virtual void lblMore_MouseEnter(object sender, MouseEventArgs e) { openMenuPanel_1_MouseEnter(sender, e); }
        public virtual void lblMore_MouseLeave(object sender, EventArgs e) { openMenuPanel_1_MouseLeave(sender, e); }

        /// <summary>The home window's auto-save timer (frmHome's timerAutoSave): the project is saved as an automatic save.</summary>
        protected void timerAutoSave_Tick(object sender, EventArgs e) { AutoSaveProject(true); }
        #endregion
    }
}
