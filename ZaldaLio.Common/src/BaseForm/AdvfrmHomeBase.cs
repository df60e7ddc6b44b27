/*
 * Builds the borderless home window that subclasses extend. It reads menu definitions from the
 * menu XML resource, turns each node into an EpModule with parseXmlNode2EpModule, and builds
 * toolbar items, panel buttons, the "more" pop-up and the login head menu from them. Each of these
 * menu items keeps its EpModule in Tag, and its click handler casts Tag back and passes it to
 * DoItemClick, which opens the module through OpenCustomForm. OpenFormByModuleCode reaches the
 * same call from a code string. The skin name is read from and written to an INI file beside the
 * executable. Closing asks for confirmation, then hides the tray icon and ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using AlvorioCtlDSkin.Template;
using ZaldaLio.Common;
using ZaldaLio.Common.Entity;
using DSkin.Controls;
using DSkin.DirectUI;
using System.Threading;
using System.Xml;
using System.Drawing.Imaging;
using ZaldaLio.Common.Enum;
using DSkin;

namespace ZaldaLio.Common.BaseForm
{
    /// <summary>
    /// Base home window. It builds the toolbars and the "more" menu from the menu XML resource and
    /// opens module forms. It also owns the top bar, the skin picker, the Ctrl+F12 capture, the
    /// tray icon and the exit confirmation.
    /// </summary>
    public class AdvfrmHomeBase : EpHomeBase
    {
        #region 常量与字段
        /// <summary>
        /// 是否显示Logo
        /// </summary>
        public Boolean ifShowLogo = false;
        /// <summary>
        /// Written only by LoadSkinList. Skin_MouseClick declares a local of the same name, so it
        /// never reads this field.
        /// </summary>
        private string _skin = "";
        #endregion

        #region 控件
        /// <summary>
        /// The tray icon, the timer and the tooltip are created with this container, so Dispose
        /// releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public DSkinPanel mainPanel;
        /// <summary>
        /// Starts hidden. LoadSkinList builds its own list inside a pop-up rather than filling
        /// lstboxSkin here.
        /// </summary>
        public DSkinPanel panelSkin;
        protected DSkinToolTip dSkinToolTip1;
        public DuiLabel lblClose;
        protected DSkinPanel panelTopChange;
        public DSkinListBox lstLToolbar;
        /// <summary>
        /// Starts hidden, so the top panel is toggled only if something makes this button visible.
        /// </summary>
        private DSkinButton btnToggleTop;
        /// <summary>
        /// Starts hidden. Its labels are hooked as drag areas, so they still move the window when
        /// shown.
        /// </summary>
        public DSkinPanel pnlProcess;
        public DSkinLabel lblProcessInfo;
        public DSkinPictureBox picProcessInfo;
        public DSkinPictureBox picLogo;
        public DSkinLabel lblVersion;
        private System.Windows.Forms.Timer tmrMain;
        public DSkinListBox lstboxSkin;
        public DSkinPanel panelTop;
        public DSkinLabel lblCurBD;
        public DSkinPanel pnlLogin;
        public DSkinLabel lblTopPanMsg;
        public DSkinPanel panLogin2;
        public DSkinLabel lblLockInfo;
        public DSkinPanel panLogin3;
        public DuiLabel lblMin;
        public DuiLabel lblMore;
        public DuiLabel lblMax;
        /// <summary>
        /// Visible from InitializeComponent onward. ExitApplication hides it before the process
        /// ends.
        /// </summary>
        public NotifyIcon ucNotifyIcon;
        public DuiLabel lblSkin;
        public DSkinListBox lstTopMenu;
        #endregion

        #region 构造函数
        /// <summary>
        /// Holds the MoreToolbarMMenu nodes. InitMenus assigns it, and lblMore_MouseClick reads it
        /// on every open, so each pop-up reflects the list as it is then.
        /// </summary>
        public XmlNodeList menus = null;
        /// <summary>
        /// SetMouseToMoveArea is virtual, so a subclass override runs here, before that subclass's
        /// own constructor body.
        /// </summary>
        public AdvfrmHomeBase()
        {
            // Controls must exist before SetMouseToMoveArea hooks their MouseDown events, so this
            // order is required.
            InitializeComponent();
            this.SetMouseToMoveArea();
        }
        #endregion

        #region 处理动态加载链接菜单栏
        /// <summary>
        /// 子类中：覆盖此方法，增加工具栏的菜单。先调用父类中的方法，再增加菜单到工具栏。
        /// </summary>
        public virtual void DynamicLoadToolbar()
        {
            // Clearing first lets the toolbar be rebuilt without duplicating its items.
            if (lstLToolbar.Items.Count > 0)
            {
                lstLToolbar.Items.Clear();
            }
            // Each menu builder reads the resource again, so no parsed document is shared between
            // calls.
            XmlDocument menuXml = ResourceHelper.ReadMenuBarXml_From_Resource();
            // An empty node list leaves the toolbar empty and its width at 0.
            XmlNodeList lmenus = menuXml.SelectNodes("/Root/ToolbarLMenu/menu");
            int width = 0;
            foreach (XmlNode menu in lmenus)
            {
                EpModule module = parseXmlNode2EpModule(menu);
                AdvToolBarLItemTemplate toolButton = new AdvToolBarLItemTemplate();
                toolButton.Tag = module;
                // The chained assignment sets Name first, then Caption.Text, so both hold
                // ModuleName.
                toolButton.Caption.Text = toolButton.Name = module.ModuleName;
                toolButton.ToolTip = module.ToolTip;
                toolButton.Icon.BackgroundImage = ResourceHelper.GetImage(module.AssemblyName_Icon, module.ResourceName_Icon);
                // The handlers belong to each newly built item, so clearing the list also drops
                // the old items' handlers from view.
                toolButton.MouseEnter += new EventHandler<MouseEventArgs>(this.OneTool_MouseEnter);
                toolButton.MouseLeave += new EventHandler(this.OneTool_MouseLeave);
                toolButton.MouseClick += new EventHandler<DuiMouseEventArgs>(this.OneTool_MouseClick);

                lstLToolbar.Items.Add(toolButton);
                // Example: items 90 and 95 px wide give a total of 185.
                width += toolButton.Width;
            }
            // The list is sized to the exact sum of its item widths, so every item fits without
            // scrolling.
            lstLToolbar.Width = width;

            // The right-hand menu comes from the same document, but it becomes WinForms buttons in
            // panLogin3 rather than list items.
            XmlNodeList _lmenus = menuXml.SelectNodes("/Root/ToolbarRMenu/menu");
            int width2 = 0;
            foreach (System.Xml.XmlNode _menu in _lmenus)
            {
                ZaldaLio.Common.Entity.EpModule module = this.parseXmlNode2EpModule(_menu);
                DSkinButton panelButton = new DSkinButton();
                panelButton.ShowButtonBorder = false;
                // The 90 px height matches the height of panelTopChange, which holds panLogin3.
                panelButton.Size = new Size(94, 90);
                width2 += panelButton.Width;
                // Buttons are laid out from right to left. width2 is increased before the position
                // is set, so with panLogin3 at 420 wide the first button sits at x=326, the second
                // at 232, the third at 138.
                panelButton.Location = new Point(this.panLogin3.Width - width2, 0);
                panelButton.Radius = 0;
                panelButton.Cursor = Cursors.Hand;
                panelButton.BaseColor = Color.Transparent;
                panelButton.Image = ResourceHelper.GetImage(module.AssemblyName_Icon, module.ResourceName_Icon);
                panelButton.ImageAlign = ContentAlignment.MiddleCenter;
                // The hover image comes from the HoverIcon fields, so each button needs both icon
                // pairs in its menu node.
                panelButton.HoverImage = ResourceHelper.GetImage(module.AssemblyName_HoverIcon, module.ResourceName_HoverIcon);
                panelButton.Tag = module;
                panelButton.Name = module.ModuleName;
                // Each button gets its own ToolTip instance, which holds the text shown on hover.
                ToolTip toolTip = new ToolTip();
                toolTip.SetToolTip(panelButton, module.ToolTip);
                // This binds to the MouseEventArgs overload of OneTool_MouseClick, which casts the
                // sender to DSkinButton.
                panelButton.MouseClick += OneTool_MouseClick;
                this.panLogin3.Controls.Add(panelButton);
            }
        }
        /// <summary>
        /// 面板按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OneBtn_MouseClick(object sender, MouseEventArgs e)
        {
            // The sender must be a DSkinButton whose Tag holds an EpModule.
            DSkinButton mb = (DSkinButton)sender;
            // Both click paths end in DoItemClick, so an override there changes what every menu
            // item opens.
            DoItemClick((EpModule)mb.Tag);
        }
        /// <summary>
        /// 鼠标离开工具栏
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        public virtual void OneTool_MouseLeave(object sender, EventArgs e)
        {

            // Only AdvToolBarLItemTemplate senders are expected, because only DynamicLoadToolbar
            // wires this handler.
            AdvToolBarLItemTemplate ToolBtn = (AdvToolBarLItemTemplate)sender;
            // A null background lets the item's background colour show again after the hover
            // image.
            ToolBtn.BackgroundImage = null;//把图片设成null是让背景色显示出来.
        }
        /// <summary>
        /// 鼠标进入工具栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OneTool_MouseEnter(object sender, MouseEventArgs e)
        {
            AdvToolBarLItemTemplate ToolBtn = (AdvToolBarLItemTemplate)sender;
            // The Tag is set to an EpModule when the toolbar is built, so this cast relies on
            // that.
            EpModule pmenu = (EpModule)ToolBtn.Tag;

            // ResourceHelper resolves the image from the assembly name and the resource name
            // stored in the module.
            ToolBtn.BackgroundImage = ResourceHelper.GetImage(pmenu.AssemblyName_HoverIcon, pmenu.ResourceName_HoverIcon);
        }
        /// <summary>
        /// 工具栏菜单 被点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OneTool_MouseClick(object sender, DuiMouseEventArgs e)
        {
            // DirectUI toolbar items raise this overload. Their Tag must be an EpModule.
            DuiBaseControl mb = (DuiBaseControl)sender;
            // The sender must derive from DuiBaseControl and have been given an EpModule Tag when
            // it was built.
            this.DoItemClick((EpModule)mb.Tag);
        }
        /// <summary>
        /// WinForms DSkinButton clicks arrive here instead of at the DuiMouseEventArgs overload.
        /// </summary>
        public void OneTool_MouseClick(object sender, MouseEventArgs e)
        {
            DSkinButton mb = (DSkinButton)sender;
            DoItemClick((EpModule)mb.Tag);
        }
        #endregion

        #region 响应 自动生成的菜单单击 /DoItemClick()
        /// <summary>
        /// Menu clicks pass no arguments, unlike OpenFormByModuleCode, which can forward caller
        /// args.
        /// </summary>
        public override void DoItemClick(ZaldaLio.Common.Entity.EpModule menuTag)
        {
            this.OpenCustomForm(menuTag, null);
        }
        #endregion

        #region 响应 手动打开某窗口
        public override void OpenFormByModuleCode(string ModuleCode, object[] args)
        {
            // Starts as a bare module carrying only the code. The special codes below may replace
            // it entirely.
            EpModule module = new EpModule();
            module.ModuleCode = ModuleCode;
            // For the home page, a definition in the menu file wins. Without one, it falls back to
            // the HomePage form opened as a tab.
            if (module.ModuleCode == "0301")//系统主页
            {
                // The XPath filter matches the code attribute, so the menu file must use the same
                // "0301" value.
                XmlNode mn = ResourceHelper.ReadMenuBarXml_From_Resource().SelectSingleNode("/Root/ToolbarLMenu/menu[@code='0301']");
                if (mn != null)
                {
                    module = this.parseXmlNode2EpModule(mn);
                }
                else
                {
                    // Fallback target used only when the menu file has no 0301 entry.
                    module.AssemblyName_Form = "NetFrameworkLib";
                    module.FullClassName_Form = "NetFrameworkLib.HomePage.HomePage";
                    module.Target = Common.Enum.FormTarget.tab;
                }
            }
            // For this code, a menu-file entry replaces the bare module. Without one, only
            // ModuleCode is set.
            if (module.ModuleCode == "0398")//修改密码
            {
                XmlNode mn = ResourceHelper.ReadMenuBarXml_From_Resource().SelectSingleNode("/Root/ToolbarRMenu/menu[@code='0398']");
                if (mn != null)//菜单文件里有定义  则以菜单文件里定义的为准
                {
                    module = this.parseXmlNode2EpModule(mn);
                }
            }

            // This code always opens with the argument "1", and any args from the caller are
            // discarded.
            if (ModuleCode.Equals("0500"))//外部链接--重建索引
            {
                // Any code other than "0500" keeps the caller's args unchanged, including null.
                string[] newargs = { "1" };//重建索引
                args = newargs;
            }

            // For codes not handled above, the module reaching OpenCustomForm has only ModuleCode
            // set.
            this.OpenCustomForm(module, args);
        }
        #endregion

        #region 窗口关闭处理
        /// <summary>
        /// Empty in this class. Subclasses supply the behaviour, and ShowDialog is passed to them
        /// unchanged.
        /// </summary>
        protected virtual void SoftUpdate(bool ShowDialog)
        {

        }

        /// <summary>
        /// ExitApplication ends the process, so nothing that would normally follow the closing of
        /// this form runs.
        /// </summary>
        protected virtual void frmHome_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.ExitApplication();
        }

        protected virtual void frmHome_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Answering Cancel keeps the window open. Confirming lets it close, and FormClosed
            // then ends the process.
            if (!MsgBox.ShowQuestionOKCancel("你确定要退出系统吗？"))
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region 热键处理 /ActivatedHotKey
        /// <summary>
        /// 激活热键 
        /// </summary>
        protected virtual void ActivatedHotKey()
        {
        }
        /// <summary>
        /// Called from frmHome_Leave after the base ids have been released, so overrides can
        /// release ids of their own.
        /// </summary>
        protected virtual void LeaveHotKey()
        {
        }
        #endregion

        #region 退出软件 /ExitApplication
        /// <summary>
        /// 无任何提醒、无保存，强制退出应用程序。
        /// 关闭托盘区图标，退出进程。
        /// </summary>
        protected virtual void ExitApplication()
        {
            // Pending messages are processed, and the tray icon is hidden, before the process is
            // killed. Environment.Exit ends it at once, and the tray icon would otherwise linger.
            Application.DoEvents();
            this.ucNotifyIcon.Visible = false;
            Environment.Exit(0);
        }
        #endregion

        #region 激活、热键等
        /// <summary>
        /// Wired by subclasses or the designer. This class does not hook it in InitializeComponent.
        /// </summary>
        protected void frmHome_Activated(object sender, EventArgs e)
        {

            // The hotkey is registered again on every activation, using id 100 for Ctrl+F12.
            // WndProc recognises it by this id.
            HotKey.RegisterHotKey(this.Handle, 100, HotKey.KeyModifiers.Ctrl, System.Windows.Forms.Keys.F12);
            this.ActivatedHotKey();
        }
        /// <summary>
        /// The base release runs before LeaveHotKey, so an override sees the base ids already gone.
        /// </summary>
        protected void frmHome_Leave(object sender, EventArgs e)
        {
            // Ids 100 to 103 are all released here, even though only 100 is registered in this
            // class.
            HotKey.UnregisterHotKey(this.Handle, 100);
            HotKey.UnregisterHotKey(this.Handle, 101);
            HotKey.UnregisterHotKey(this.Handle, 102);
            HotKey.UnregisterHotKey(this.Handle, 103);
            this.LeaveHotKey();
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // For WM_HOTKEY, WParam carries the id that was passed to RegisterHotKey.
            if (m.Msg == 0x0312)//WM_HOTKEY
            {
                switch (m.WParam.ToInt32())
                {
                    // Ids 102, 103 and 119 are recognised and ignored. Ids not listed also pass
                    // through with no action.
                    case 102:
                    case 103:
                    case 119:
                        break;
                    case 100:
                        this.ScreenCapture();
                        break;
                    case 101:
                        // The answer is discarded, so either choice leads to the same result.
                        MsgBox.ShowQuestionYesNo("全局热键TEST按下");
                        break;
                }
            }
            // Exceptions thrown by the base window processing are swallowed here, so they never
            // propagate out of WndProc.
            try
            {
                // Hotkey messages handled above still reach the base afterwards, because there is
                // no early return.
                base.WndProc(ref m);
            }
            catch
            {

            }
        }
        #endregion

        #region 工具：面板按钮事件
        private void lblClose_MouseClick(object sender, DuiMouseEventArgs e)
        {
            // Right and middle clicks on these labels are ignored.
            if (e.Button == MouseButtons.Left)
            {
                this.Close();
            }
        }

        private void lblMin_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }

        private void lblMax_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // This only switches between Normal and Maximized. A Minimized window is left as
                // it is.
                if (this.WindowState == FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    if (this.WindowState == FormWindowState.Maximized)
                    {
                        this.WindowState = FormWindowState.Normal;
                    }
                }
            }
        }


        #endregion

        #region 鼠标操作
        //拖拽标题栏 移动
        private void MoveArea_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Hands the drag to the native window move, so the borderless window can be dragged by
            // the controls hooked in SetMouseToMoveArea.
            DSkin.NativeMethods.MouseToMoveControl(this.Handle);
        }
        #endregion

        #region 功能 事件处理：功能-更多 /lblMore_MouseClick
        /// <summary>
        /// A new pop-up and a new set of buttons are created on every click. Nothing is cached
        /// between opens.
        /// </summary>
        private void lblMore_MouseClick(object sender, DuiMouseEventArgs e)
        {
            PopMenuForm _popMenu = new PopMenuForm();
            DSkinPanel _panel = new DSkinPanel();
            // The panel is 120 wide and each button is 115 wide at x=2, which leaves a 3 px margin
            // on the right.
            _panel.Width = 120;
            int _i = 0;
            int _h = 28;//高
            int _stopY = 5;//顶部与底部空白

            // InitMenus must have run first, because menus is null until then and iterating it
            // would throw.
            foreach (XmlNode _menu in this.menus)
            {
                EpModule _module = this.parseXmlNode2EpModule(_menu);
                // Entries flagged IfHide are skipped, and they take no row.
                if (!_module.IfHide)
                {
                    DSkinButton _btn = new DSkinButton();
                    _btn.Tag = _module;
                    _btn.Cursor = Cursors.Hand;
                    // The font size is in pixels, so the text does not scale with the DPI setting.
                    _btn.Font = new Font("宋体", 13, FontStyle.Regular, GraphicsUnit.Pixel);
                    _btn.ForeColor = Color.FromArgb(92, 92, 92);
                    _btn.HoverColor = Color.FromArgb(233, 241, 255);
                    _btn.ImageAlign = ContentAlignment.MiddleLeft;
                    _btn.ImageOffset = new Point(15, 0);
                    _btn.Margin = new Padding(0);
                    _btn.PressColor = Color.FromArgb(233, 241, 255);
                    _btn.Text = _module.ModuleName;
                    _btn.Image = ResourceHelper.GetImage(_module.AssemblyName_Icon, _module.ResourceName_Icon);
                    _btn.TextAlign = ContentAlignment.MiddleCenter;
                    _btn.TextInnerPadding = new Padding(20, 2, 0, 0);
                    _btn.Size = new Size(115, _h);
                    // Each row is 28 px high below a 5 px top gap. Row 0 sits at y=5, and row 2 at
                    // y=61.
                    _btn.Location = new Point(2, _stopY + _h * _i);
                    _btn.ShowButtonBorder = false;
                    _btn.Radius = 0;
                    // Clicks go through OneBtn_MouseClick, which reads the EpModule from the
                    // button's Tag.
                    _btn.MouseClick += OneBtn_MouseClick;
                    _panel.Controls.Add(_btn);
                    _i++;
                }
            }
            // The same 5 px gap is added at the bottom. For example, 3 visible items give 5*2+28*3
            // = 94 px.
            _panel.Height = _stopY * 2 + _h * _i;
            // The pop-up takes its size from the panel, so its height follows the count of visible
            // items.
            _popMenu.MyWidth = _panel.Width;
            _popMenu.MyHeight = _panel.Height;
            // This centres the 120 px pop-up under lblMore, in screen coordinates built from the
            // form, the top list and the label.
            var _x = this.Location.X + this.lstTopMenu.Location.X + this.lblMore.Location.X - _popMenu.MyWidth / 2 + 5 + 0;
            // Example: with the form at Y=50, lstTopMenu.Y=2, lblMore.Y=5 and a height of 13, y =
            // 50+2+5+13+7 = 77.
            var _y = this.Location.Y + this.lstTopMenu.Location.Y + this.lblMore.Location.Y + this.lblMore.Height + 7;
            _popMenu.StartX = _x;
            _popMenu.StartY = _y;
            _popMenu.Controls.Add(_panel);
            _popMenu.Show(this);
            // The rounded region is applied after Show, with a corner radius of 4.
            _popMenu.SetFormRoundRectRgn(_popMenu, 4);
        }
        #endregion        

        #region 皮肤按钮与顶部面板切换
        private void lblSkin_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Each click rebuilds the picker and also re-applies the saved skin.
                LoadSkinList();
            }
        }
        private void lblSkin_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover image is restored by lblSkin_MouseLeave, so the two handlers must stay
            // paired.
            lblSkin.BackgroundImage = Properties.Resources.skin_Hover;
        }

        private void lblSkin_MouseLeave(object sender, EventArgs e)
        {
            lblSkin.BackgroundImage = Properties.Resources.skin;
        }

        private void btnToggleTop_MouseClick(object sender, MouseEventArgs e)
        {
            // Showing or hiding the docked bottom panel alone does not resize panelTop, so the
            // height is set explicitly.
            panelTopChange.Visible = !panelTopChange.Visible;
            // 124 is the 34 px top bar plus the 90 px panelTopChange. 34 leaves only the top bar.
            panelTop.Height = panelTopChange.Visible ? 124 : 34;
        }
        #endregion

        #region 截屏
        /// <summary>
        /// Reached from WndProc when hotkey id 100 (Ctrl+F12) fires.
        /// </summary>
        protected void ScreenCapture()//截屏
        {
            // Only the first entry of Screen.AllScreens is captured, at its full bounds.
            Bitmap mybmp = new Bitmap(Screen.AllScreens[0].Bounds.Width, Screen.AllScreens[0].Bounds.Height);
            System.Drawing.Graphics.FromImage(mybmp).CopyFromScreen(new Point(0, 0), new Point(0, 0), new Size(Screen.AllScreens[0].Bounds.Size.Width, Screen.AllScreens[0].Bounds.Size.Height));
            //取当前路径，不能用Application.CompanyName，计算机的目录不一样了
            string mypath = Config.AppPath + "SecretFault";
            // The folder is created on the first capture.
            if (!System.IO.Directory.Exists(mypath))
            {
                System.IO.Directory.CreateDirectory(mypath);
            }
            // The file is named to the second, so two captures within the same second overwrite
            // each other.
            mybmp.Save(mypath + "\\" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
        }
        #endregion

        #region Skin Set
        /// <summary>
        /// 初始化皮肤
        /// </summary>
        public void LoadSkinList()
        {

            // Each call builds a new pop-up. panelSkin and lstboxSkin are not involved.
            PopMenuForm _popMenu = new PopMenuForm();
            DSkinListBox _panel = new DSkinListBox();
            _panel.FloatLeft = true;
            // Each label is 50+5+5 = 60 wide and 35+2+2 = 39 tall, so the two stacked labels take
            // 78 of the 80 px.
            _panel.Size = new Size(60, 80);
            List<_Skin> _skins = new List<_Skin>();
            _skins.Add(new _Skin() { Name = "蓝", Color = Color.FromArgb(46, 108, 249), Img = "NoEleskin" });
            _skins.Add(new _Skin() { Name = "灰", Color = Color.FromArgb(192, 197, 205), Img = "Lightpanskin" });
            // Skin precedence runs in this order: the INI value, then the encoded "skin" app
            // setting, then "蓝".
            _skin = GetDefaultSkin() == "" ? new CryptData().DeCode(System.Configuration.ConfigurationManager.AppSettings["skin"], "skin") : GetDefaultSkin();
            _skin = (_skin == "") ? "蓝" : _skin;
            int i = 0;
            for (var j = 0; j < _skins.Count; j++)
            {
                // The full resource name is built from _Skin.Img, for example the prefix followed
                // by "NoEleskin".
                Image _bgImg = ResourceHelper.GetImage("NetFrameworkLib", "ZaldaLio.Common.Properties.Resources." + _skins[j].Img);
                DuiLabel _btn = new DuiLabel()
                {
                    Width = 50,
                    Height = 35,
                    Tag = _skins[j],
                    BackgroundImage = _bgImg,
                    BackgroundImageLayout = ImageLayout.Stretch,
                    Cursor = Cursors.Hand,
                    Margin = new Padding(5, 2, 5, 2)
                };
                // The same handler serves both user clicks and the direct call below.
                _btn.MouseClick += Skin_MouseClick;
                _panel.Items.Add(_btn);
                // If no skin name matches, i stays 0 and the first skin is used.
                if (_skins[j].Name == _skin)
                {
                    i = j;
                }
            }
            // The current skin is applied and saved again before the picker is shown.
            Skin_MouseClick(_panel.Items[i], null);
            // The width and height are read before the Dock change below, so the pop-up uses the
            // 60x80 size.
            _popMenu.MyWidth = _panel.Width;
            _popMenu.MyHeight = _panel.Height;
            // This centres the pop-up under lblSkin. The vertical offset uses lblMore's height,
            // and the top bar labels share the same size.
            var _x = this.Location.X + this.lstTopMenu.Location.X + this.lblSkin.Location.X - _popMenu.Width / 2 + 5;
            // Example: with the form at Y=50, lstTopMenu.Y=2, lblSkin.Y=5 and lblMore.Height=13, y
            // = 50+2+5+13+5 = 75.
            var _y = this.Location.Y + this.lstTopMenu.Location.Y + this.lblSkin.Location.Y + this.lblMore.Height + 5;
            _popMenu.StartX = _x;
            _popMenu.StartY = _y;
            // Docking happens only after the size is copied, so it fills the pop-up without
            // altering the size already copied.
            _panel.Dock = DockStyle.Fill;
            _popMenu.Controls.Add(_panel);
            _popMenu.Show(this);
        }
        #region Skin 按钮单击
        /// <summary>
        /// e is never read, which lets LoadSkinList call this handler directly with null.
        /// </summary>
        private void Skin_MouseClick(object sender, MouseEventArgs e)
        {
            // Tag holds the _Skin set when the picker was built, so this cast relies on it.
            _Skin _skin = (_Skin)((DuiLabel)sender).Tag;
            Image _bgImg = ResourceHelper.GetImage("NetFrameworkLib", "ZaldaLio.Common.Properties.Resources." + _skin.Img);
            panelTop.BackgroundImage = _bgImg;
            // Every application is saved, including the automatic one made when the picker opens.
            SetDefaultSkin(_skin.Name);
        }
        #region 设置皮肤 
        /// <summary>
        /// Shares its file path and its Skin/skin key with GetDefaultSkin, so the two must change
        /// together.
        /// </summary>
        private static void SetDefaultSkin(string _skin)
        {
            // An empty INI file is created on first use so that the Ini class can open it.
            string _path = Application.StartupPath + "//ZaldaLio.Common.ini";
            if (!File.Exists(_path))
            {
                File.WriteAllText(_path, "");
            }
            Ini _ini = new Ini(_path);
            // The old entry is removed before the new value is written, so only one skin key
            // remains.
            _ini.RemoveEntry("Skin", "skin");
            _ini.SetValue("Skin", "skin", _skin);
        }
        #endregion
        #region 获取皮肤 /GetDefaultSkin
        /// <summary>
        /// 获取默认皮肤配置信息
        /// </summary>
        public static string GetDefaultSkin()
        {
            string _path = Application.StartupPath + "//ZaldaLio.Common.ini";
            if (!File.Exists(_path))
            {
                File.WriteAllText(_path, "");
            }
            Ini _ini = new Ini(_path);
            // "" is the default passed to GetValue when the key is absent.
            Object _skin = _ini.GetValue("Skin", "skin", "");
            // A missing or empty value both return "", which callers treat as "no saved skin".
            if (_skin == null)
            {
                return "";
            }
            else
            {
                // Whitespace is not trimmed, so a value of spaces is returned as it is and won't
                // match a skin name.
                if (!String.IsNullOrEmpty(_skin.ToString()))
                {
                    return _skin.ToString();
                }
                else
                {
                    return "";
                }

            }
        }
        #endregion
        #region _Skin 类
        /// <summary>
        /// One entry in the skin picker. Name is compared with the saved value. Img is the resource
        /// name appended to "ZaldaLio.Common.Properties.Resources.".
        /// </summary>
        class _Skin
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            private Color _color;

            public Color Color
            {
                get { return _color; }
                set { _color = value; }
            }
            private string _img;

            public string Img
            {
                get { return _img; }
                set { _img = value; }
            }
        }
        #endregion
        #endregion
        #endregion
        #region 初始化菜单
        /// <summary>
        /// Reads the resource again on each call, so calling it again picks up the current
        /// MoreToolbarMMenu nodes.
        /// </summary>
        public virtual void InitMenus()
        {
            XmlDocument menuXml = ResourceHelper.ReadMenuBarXml_From_Resource();
            // This fills the list read by lblMore_MouseClick, so it must be called before that
            // menu is opened.
            menus = menuXml.SelectNodes("/Root/MoreToolbarMMenu/menu");
        }
        #endregion
        #region 动态加载登录头部菜单
        /// <summary>
        /// Builds a vertical list in panLogin2. The first button sits at y=5, the second at y=33
        /// and the third at y=61.
        /// </summary>
        public virtual void DynamicLoadLoginHeadMenu()
        {
            XmlDocument menuXml = ResourceHelper.ReadMenuBarXml_From_Resource();
            XmlNodeList lmenus = menuXml.SelectNodes("/Root/BarPanelLMenu/menu");
            int _i = 0;
            int _h = 28;//高
            int _stopY = 5;//顶部与底部空白
            foreach (System.Xml.XmlNode _menu in lmenus)
            {
                ZaldaLio.Common.Entity.EpModule _module = this.parseXmlNode2EpModule(_menu);
                DSkinButton _btn = new DSkinButton();
                _btn.Tag = _module;
                _btn.Cursor = Cursors.Hand;
                _btn.Font = new Font("宋体", 13, FontStyle.Regular, GraphicsUnit.Pixel);
                _btn.ForeColor = Color.FromArgb(92, 92, 92);
                _btn.HoverColor = Color.FromArgb(233, 241, 255);
                _btn.ImageAlign = ContentAlignment.MiddleLeft;
                _btn.ImageOffset = new Point(10, 0);
                _btn.Margin = new Padding(0);
                _btn.PressColor = Color.FromArgb(233, 241, 255);
                _btn.Text = _module.ModuleName;
                _btn.Image = ResourceHelper.GetImage(_module.AssemblyName_Icon, _module.ResourceName_Icon);
                _btn.TextAlign = ContentAlignment.MiddleCenter;
                _btn.TextInnerPadding = new Padding(20, 2, 0, 0);
                // These buttons are 95 px wide, narrower than the 115 px buttons in the "more"
                // pop-up.
                _btn.Size = new Size(95, _h);
                // This uses the same 28 px rows and 5 px top gap as the "more" menu.
                _btn.Location = new Point(2, _stopY + _h * _i);
                _btn.ShowButtonBorder = false;
                _btn.Radius = 0;
                _btn.MouseClick += OneBtn_MouseClick;
                this.panLogin2.Controls.Add(_btn);
                _i++;
            }
        }
        #endregion
        #region 设置鼠标拖拽范围
        /// <summary>
        /// Every control hooked here acts as a title bar that drags the window. panelTop is hooked
        /// in InitializeComponent.
        /// </summary>
        public virtual void SetMouseToMoveArea()
        {
            this.picLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.lblVersion.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.lblCurBD.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.panelTopChange.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.pnlProcess.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.picProcessInfo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.lblProcessInfo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.pnlLogin.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            this.lblTopPanMsg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
        }
        #endregion

        #region 重新登录处理
        /// <summary>
        /// 重新登录时重置登录控件中的信息，由子类实现。
        /// </summary>
        public virtual void ResetLoginCtl()
        {
        }
        #endregion

        #region 窗体设计器生成的代码
        /// <summary>
        /// Disposing components also disposes the tray icon, the timer and the tooltip created with
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer sizes set here (panelTop 124, panelTopChange 90, panLogin3 420 wide) are
        /// the figures the layout arithmetic elsewhere assumes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvfrmHomeBase));
            this.ucNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.tmrMain = new System.Windows.Forms.Timer(this.components);
            this.mainPanel = new DSkin.Controls.DSkinPanel();
            this.panelTop = new DSkin.Controls.DSkinPanel();
            this.pnlLogin = new DSkin.Controls.DSkinPanel();
            this.lblCurBD = new DSkin.Controls.DSkinLabel();
            this.lblVersion = new DSkin.Controls.DSkinLabel();
            this.pnlProcess = new DSkin.Controls.DSkinPanel();
            this.lblProcessInfo = new DSkin.Controls.DSkinLabel();
            this.picProcessInfo = new DSkin.Controls.DSkinPictureBox();
            this.picLogo = new DSkin.Controls.DSkinPictureBox();
            this.panelTopChange = new DSkin.Controls.DSkinPanel();
            this.panLogin3 = new DSkin.Controls.DSkinPanel();
            this.panLogin2 = new DSkin.Controls.DSkinPanel();
            this.lblTopPanMsg = new DSkin.Controls.DSkinLabel();
            this.lstLToolbar = new DSkin.Controls.DSkinListBox();
            this.lblLockInfo = new DSkin.Controls.DSkinLabel();
            this.lstTopMenu = new DSkin.Controls.DSkinListBox();
            this.lblSkin = new DSkin.DirectUI.DuiLabel();
            this.lblMore = new DSkin.DirectUI.DuiLabel();
            this.lblMin = new DSkin.DirectUI.DuiLabel();
            this.lblMax = new DSkin.DirectUI.DuiLabel();
            this.lblClose = new DSkin.DirectUI.DuiLabel();
            this.btnToggleTop = new DSkin.Controls.DSkinButton();
            this.panelSkin = new DSkin.Controls.DSkinPanel();
            this.lstboxSkin = new DSkin.Controls.DSkinListBox();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.panelTop.SuspendLayout();
            this.pnlProcess.SuspendLayout();
            this.panelTopChange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTopMenu)).BeginInit();
            this.panelSkin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstboxSkin)).BeginInit();
            this.SuspendLayout();
            // 
            // ucNotifyIcon
            // 
            this.ucNotifyIcon.Visible = true;
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.Transparent;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 124);
            this.mainPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.RightBottom = ((System.Drawing.Image)(resources.GetObject("mainPanel.RightBottom")));
            this.mainPanel.Size = new System.Drawing.Size(1280, 730);
            this.mainPanel.TabIndex = 0;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.Transparent;
            this.panelTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelTop.Controls.Add(this.pnlLogin);
            this.panelTop.Controls.Add(this.lblCurBD);
            this.panelTop.Controls.Add(this.lblVersion);
            this.panelTop.Controls.Add(this.pnlProcess);
            this.panelTop.Controls.Add(this.picLogo);
            this.panelTop.Controls.Add(this.panelTopChange);
            this.panelTop.Controls.Add(this.lstTopMenu);
            this.panelTop.Controls.Add(this.btnToggleTop);
            this.panelTop.Cursor = System.Windows.Forms.Cursors.Default;
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.DuiBackgroundRender.Radius = 20;
            this.panelTop.ForeColor = System.Drawing.Color.White;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelTop.Name = "panelTop";
            this.panelTop.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelTop.RightBottom")));
            this.panelTop.Size = new System.Drawing.Size(1280, 124);
            this.panelTop.TabIndex = 1;
            this.panelTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoveArea_MouseDown);
            // 
            // pnlLogin
            // 
            this.pnlLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlLogin.BackColor = System.Drawing.Color.Transparent;
            this.pnlLogin.Location = new System.Drawing.Point(951, 5);
            this.pnlLogin.Name = "pnlLogin";
            this.pnlLogin.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLogin.RightBottom")));
            this.pnlLogin.Size = new System.Drawing.Size(150, 22);
            this.pnlLogin.TabIndex = 32;
            this.pnlLogin.Text = "dSkinPanel1";
            // 
            // lblCurBD
            // 
            this.lblCurBD.AutoEllipsis = true;
            this.lblCurBD.AutoSize = false;
            this.lblCurBD.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCurBD.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            this.lblCurBD.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCurBD.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.lblCurBD.Location = new System.Drawing.Point(419, 8);
            this.lblCurBD.Margin = new System.Windows.Forms.Padding(0);
            this.lblCurBD.Name = "lblCurBD";
            this.lblCurBD.Size = new System.Drawing.Size(324, 20);
            this.lblCurBD.TabIndex = 31;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoEllipsis = true;
            this.lblVersion.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(241, 249, 255);
            this.lblVersion.Location = new System.Drawing.Point(60, 8);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(2, 18);
            this.lblVersion.TabIndex = 30;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // pnlProcess
            // 
            this.pnlProcess.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlProcess.BackColor = System.Drawing.Color.Transparent;
            this.pnlProcess.Controls.Add(this.lblProcessInfo);
            this.pnlProcess.Controls.Add(this.picProcessInfo);
            this.pnlProcess.Font = new System.Drawing.Font("微软雅黑", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.pnlProcess.ForeColor = System.Drawing.Color.Transparent;
            this.pnlProcess.Location = new System.Drawing.Point(743, 5);
            this.pnlProcess.Margin = new System.Windows.Forms.Padding(0);
            this.pnlProcess.Name = "pnlProcess";
            this.pnlProcess.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlProcess.RightBottom")));
            this.pnlProcess.Size = new System.Drawing.Size(205, 26);
            this.pnlProcess.TabIndex = 28;
            this.pnlProcess.Visible = false;
            // 
            // lblProcessInfo
            // 
            this.lblProcessInfo.AutoSize = false;
            this.lblProcessInfo.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblProcessInfo.ForeColor = System.Drawing.Color.White;
            this.lblProcessInfo.Location = new System.Drawing.Point(20, 3);
            this.lblProcessInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblProcessInfo.Name = "lblProcessInfo";
            this.lblProcessInfo.Size = new System.Drawing.Size(185, 20);
            this.lblProcessInfo.TabIndex = 0;
            this.lblProcessInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblProcessInfo.TextInnerPadding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // picProcessInfo
            // 
            this.picProcessInfo.Image = null;
            this.picProcessInfo.Images = null;
            this.picProcessInfo.Location = new System.Drawing.Point(3, 5);
            this.picProcessInfo.Name = "picProcessInfo";
            this.picProcessInfo.Size = new System.Drawing.Size(16, 16);
            this.picProcessInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picProcessInfo.TabIndex = 1;
            // 
            // picLogo
            // 
            this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picLogo.Image = null;
            this.picLogo.Images = null;
            this.picLogo.Location = new System.Drawing.Point(10, 10);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(49, 17);
            this.picLogo.TabIndex = 27;
            // 
            // panelTopChange
            // 
            this.panelTopChange.BackColor = System.Drawing.Color.Transparent;
            this.panelTopChange.Controls.Add(this.lstLToolbar);
            this.panelTopChange.Controls.Add(this.panLogin3);
            this.panelTopChange.Controls.Add(this.panLogin2);
            this.panelTopChange.Controls.Add(this.lblTopPanMsg);
            this.panelTopChange.Controls.Add(this.lblLockInfo);
            this.panelTopChange.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTopChange.Location = new System.Drawing.Point(0, 34);
            this.panelTopChange.Margin = new System.Windows.Forms.Padding(0);
            this.panelTopChange.Name = "panelTopChange";
            this.panelTopChange.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelTopChange.RightBottom")));
            this.panelTopChange.Size = new System.Drawing.Size(1280, 90);
            this.panelTopChange.TabIndex = 26;
            // 
            // panLogin3
            // 
            this.panLogin3.BackColor = System.Drawing.Color.Transparent;
            this.panLogin3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panLogin3.Location = new System.Drawing.Point(860, 0);
            this.panLogin3.Name = "panLogin3";
            this.panLogin3.RightBottom = ((System.Drawing.Image)(resources.GetObject("panLogin3.RightBottom")));
            this.panLogin3.Size = new System.Drawing.Size(420, 90);
            this.panLogin3.TabIndex = 33;
            // 
            // panLogin2
            // 
            this.panLogin2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panLogin2.BackColor = System.Drawing.Color.Transparent;
            this.panLogin2.Location = new System.Drawing.Point(1155, 16);
            this.panLogin2.Name = "panLogin2";
            this.panLogin2.RightBottom = ((System.Drawing.Image)(resources.GetObject("panLogin2.RightBottom")));
            this.panLogin2.Size = new System.Drawing.Size(80, 56);
            this.panLogin2.TabIndex = 33;
            // 
            // lblTopPanMsg
            // 
            this.lblTopPanMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopPanMsg.AutoEllipsis = true;
            this.lblTopPanMsg.AutoSize = false;
            this.lblTopPanMsg.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblTopPanMsg.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            this.lblTopPanMsg.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblTopPanMsg.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.lblTopPanMsg.Location = new System.Drawing.Point(1022, 59);
            this.lblTopPanMsg.Margin = new System.Windows.Forms.Padding(0);
            this.lblTopPanMsg.Name = "lblTopPanMsg";
            this.lblTopPanMsg.Size = new System.Drawing.Size(250, 25);
            this.lblTopPanMsg.TabIndex = 32;
            this.lblTopPanMsg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lstLToolbar
            // 
            this.lstLToolbar.BackColor = System.Drawing.Color.Transparent;
            this.lstLToolbar.Dock = System.Windows.Forms.DockStyle.Left;
            this.lstLToolbar.Location = new System.Drawing.Point(0, 0);
            this.lstLToolbar.Margin = new System.Windows.Forms.Padding(0);
            this.lstLToolbar.Name = "lstLToolbar";
            this.lstLToolbar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.lstLToolbar.ScrollBarWidth = 0;
            this.lstLToolbar.ShowScrollBar = false;
            this.lstLToolbar.Size = new System.Drawing.Size(525, 90);
            this.lstLToolbar.TabIndex = 18;
            this.lstLToolbar.Value = 0D;
            // 
            // lblLockInfo
            // 
            this.lblLockInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLockInfo.AutoEllipsis = true;
            this.lblLockInfo.AutoSize = false;
            this.lblLockInfo.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblLockInfo.ForeColor = System.Drawing.Color.White;
            this.lblLockInfo.Location = new System.Drawing.Point(1106, 15);
            this.lblLockInfo.Name = "lblLockInfo";
            this.lblLockInfo.Size = new System.Drawing.Size(168, 56);
            this.lblLockInfo.TabIndex = 34;
            // 
            // lstTopMenu
            // 
            this.lstTopMenu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lstTopMenu.BackColor = System.Drawing.Color.Transparent;
            this.lstTopMenu.Items.Add(this.lblSkin);
            this.lstTopMenu.Items.Add(this.lblMore);
            this.lstTopMenu.Items.Add(this.lblMin);
            this.lstTopMenu.Items.Add(this.lblMax);
            this.lstTopMenu.Items.Add(this.lblClose);
            this.lstTopMenu.Location = new System.Drawing.Point(1104, 2);
            this.lstTopMenu.Name = "lstTopMenu";
            this.lstTopMenu.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.lstTopMenu.ScrollBarWidth = 12;
            this.lstTopMenu.Size = new System.Drawing.Size(170, 30);
            this.lstTopMenu.TabIndex = 3;
            this.lstTopMenu.Value = 0D;
            // 
            // lblSkin
            // 
            this.lblSkin.AutoSize = true;
            this.lblSkin.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lblSkin.BackgroundImage")));
            this.lblSkin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblSkin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblSkin.DesignModeCanResize = false;
            this.lblSkin.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblSkin.IsMoveParentPaint = false;
            this.lblSkin.Location = new System.Drawing.Point(10, 5);
            this.lblSkin.Margin = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.lblSkin.Name = "lblSkin";
            this.lblSkin.Size = new System.Drawing.Size(13, 13);
            this.lblSkin.MouseEnter += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.lblSkin_MouseEnter);
            this.lblSkin.MouseLeave += new System.EventHandler(this.lblSkin_MouseLeave);
            this.lblSkin.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.lblSkin_MouseClick);
            // 
            // lblMore
            // 
            this.lblMore.BackgroundImage = Properties.Resources.more;
            this.lblMore.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblMore.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMore.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblMore.IsMoveParentPaint = false;
            this.lblMore.Location = new System.Drawing.Point(43, 5);
            this.lblMore.Margin = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.lblMore.Name = "lblMore";
            this.lblMore.Size = new System.Drawing.Size(13, 13);
            this.lblMore.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.lblMore_MouseClick);
            // 
            // lblMin
            // 
            this.lblMin.BackgroundImage = Properties.Resources.min;
            this.lblMin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblMin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMin.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblMin.IsMoveParentPaint = false;
            this.lblMin.Location = new System.Drawing.Point(76, 5);
            this.lblMin.Margin = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(13, 13);
            this.lblMin.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.lblMin_MouseClick);
            // 
            // lblMax
            // 
            this.lblMax.BackgroundImage = Properties.Resources.max;
            this.lblMax.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblMax.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMax.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblMax.IsMoveParentPaint = false;
            this.lblMax.Location = new System.Drawing.Point(109, 5);
            this.lblMax.Margin = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(13, 13);
            this.lblMax.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.lblMax_MouseClick);
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = Properties.Resources.close;
            this.lblClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblClose.IsMoveParentPaint = false;
            this.lblClose.Location = new System.Drawing.Point(142, 5);
            this.lblClose.Margin = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(13, 13);
            this.lblClose.ToolTip = "关闭";
            this.lblClose.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.lblClose_MouseClick);
            // 
            // btnToggleTop
            // 
            this.btnToggleTop.ButtonBorderWidth = 1;
            this.btnToggleTop.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnToggleTop.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnToggleTop.ForeColor = System.Drawing.Color.Maroon;
            this.btnToggleTop.HoverColor = System.Drawing.Color.Empty;
            this.btnToggleTop.HoverImage = null;
            this.btnToggleTop.Location = new System.Drawing.Point(567, 8);
            this.btnToggleTop.Name = "btnToggleTop";
            this.btnToggleTop.NormalImage = null;
            this.btnToggleTop.PressColor = System.Drawing.Color.Empty;
            this.btnToggleTop.PressedImage = null;
            this.btnToggleTop.Radius = 10;
            this.btnToggleTop.ShowButtonBorder = true;
            this.btnToggleTop.Size = new System.Drawing.Size(33, 15);
            this.btnToggleTop.TabIndex = 29;
            this.btnToggleTop.Text = "切换面板";
            this.btnToggleTop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnToggleTop.TextPadding = 0;
            this.btnToggleTop.Visible = false;
            this.btnToggleTop.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnToggleTop_MouseClick);
            // 
            // panelSkin
            // 
            this.panelSkin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSkin.BackColor = System.Drawing.Color.White;
            this.panelSkin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panelSkin.Controls.Add(this.lstboxSkin);
            this.panelSkin.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.panelSkin.DuiBackgroundRender.BorderWidth = 0;
            this.panelSkin.DuiBackgroundRender.RenderBorders = true;
            this.panelSkin.Location = new System.Drawing.Point(1075, 28);
            this.panelSkin.Margin = new System.Windows.Forms.Padding(0);
            this.panelSkin.Name = "panelSkin";
            this.panelSkin.RightBottom = null;
            this.panelSkin.Size = new System.Drawing.Size(90, 45);
            this.panelSkin.TabIndex = 24;
            this.panelSkin.Visible = false;
            // 
            // lstboxSkin
            // 
            this.lstboxSkin.BackColor = System.Drawing.Color.Transparent;
            this.lstboxSkin.EnabledFloat = true;
            this.lstboxSkin.Location = new System.Drawing.Point(5, 2);
            this.lstboxSkin.Name = "lstboxSkin";
            this.lstboxSkin.ScrollBarWidth = 12;
            this.lstboxSkin.Size = new System.Drawing.Size(80, 40);
            this.lstboxSkin.TabIndex = 0;
            this.lstboxSkin.Ulmul = true;
            this.lstboxSkin.Value = 0D;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // AdvfrmHomeBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CaptionColor = System.Drawing.Color.Empty;
            this.CaptionHeight = 4;
            this.CaptionShowMode = DSkin.TextShowModes.None;
            this.CaptionTextRender = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.ClientSize = new System.Drawing.Size(1280, 855);
            this.Controls.Add(this.panelSkin);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.panelTop);
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.MinimumSize = new System.Drawing.Size(1280, 728);
            this.Name = "AdvfrmHomeBase";
            this.Padding = new System.Windows.Forms.Padding(-4, -4, -4, -3);
            this.ShadowColor = System.Drawing.Color.DimGray;
            this.ShadowWidth = 12;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "AdvfrmHomeBase";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.pnlProcess.ResumeLayout(false);
            this.panelTopChange.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTopMenu)).EndInit();
            this.panelSkin.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstboxSkin)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Members 026's frmHomePro uses (another version of this base)
        /// <summary>The auto-save timer's tick: saves the project (AutoSaveProject(true)) off the window's thread.</summary>
        protected void timerAutoSave_Tick(object sender, EventArgs e)
        {
            // A background thread does not keep the process alive, so it stops if the application
            // exits mid-run. Start(true) passes true as the thread argument.
            new Thread(AutoSaveProject) { IsBackground = true }.Start(true);
        }
        #endregion
    }
}
