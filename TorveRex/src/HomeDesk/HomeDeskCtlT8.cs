/*
 * Builds a home-desk panel with a themed picture on top and a row of clickable module tiles along
 * the bottom, taken from a menu XML resource. On load it styles the tile list's scrollbar, adds
 * the desk picture and creates one OneFuctionItemT8 tile per Module node. It then sizes and places
 * the tiles, and repeats that layout on every resize. LoadFunctionList and ResetControl share the
 * curFunCount field. Each part of a tile keeps its EpModule in Tag, so a click is passed on to
 * parentForm.DoItemClick. Both parentForm and tBContext must be set before the control loads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Web.UI.HtmlControls;

using ZaldaLio.Common;
using DSkin.Controls;
using TorveRex.Bizlogic.global;
using TorveRex.Bizlogic;
using TorveRex.Pro;
using TorveRex.Pro.Component;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.BaseForm;
namespace TorveRex.HomeDesk
{
    public class HomeDeskCtlT8 : DSkinUserControl
    {

        #region 控件

        private DSkinPanel pnlBottom;
        private DSkinPanel pnlLbt;
        private DSkinToolTip dSkinToolTip1;
        private IContainer components;
        /// <summary>
        /// Fills the space to the right of the tile list inside pnlBottom and holds
        /// oneBFuctionItemT51.
        /// </summary>
        private DSkinPanel pnlRightBottom;
        /// <summary>
        /// Docked left in pnlBottom. Its height sets the tile size, and ResetControl recomputes its
        /// width from the tile count.
        /// </summary>
        private DSkinNewPanel newPnlFunList;
        private OneBFuctionItemT5 oneBFuctionItemT51;
        /// <summary>
        /// InitializeComponent does not create this. LoadLbt builds it and adds it to pnlLbt.
        /// </summary>
        private DSkinPictureBox picDesk;

        #endregion

        #region 属性

        /// <summary>
        /// 父窗体
        /// </summary>
        public frmHomePro parentForm { get; set; }

        /// <summary>
        /// 用户上下文
        /// </summary>
        public TBContext tBContext { get; set; }

        #endregion

        #region 界面方法

        public HomeDeskCtlT8()
        {
            InitializeComponent();
        }

        /// <summary>
        /// pnlBottom is docked at the bottom, with the tile list on its left and pnlRightBottom
        /// filling the rest, while pnlLbt fills the area above. Load and SizeChanged are wired
        /// here, so layout runs once at load and again on each resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HomeDeskCtlT8));
            this.pnlBottom = new DSkinPanel();
            this.pnlRightBottom = new DSkinPanel();
            this.newPnlFunList = new DSkinNewPanel();
            this.oneBFuctionItemT51 = new OneBFuctionItemT5();
            this.pnlLbt = new DSkinPanel();
            this.dSkinToolTip1 = new DSkinToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = Color.Transparent;
            this.pnlBottom.BackgroundImageLayout = ImageLayout.None;
            this.pnlBottom.Controls.Add(this.pnlRightBottom);
            this.pnlBottom.Controls.Add(this.newPnlFunList);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 339);
            this.pnlBottom.Margin = new Padding(0);
            this.pnlBottom.MinimumSize = new Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Padding = new Padding(30, 25, 30, 25);
            this.pnlBottom.RightBottom = (Image)resources.GetObject("pnlBottom.RightBottom");
            this.pnlBottom.Size = new Size(1107, 388);
            this.pnlBottom.TabIndex = 3;
            // 
            // pnlRightBottom
            // 
            this.pnlRightBottom.BackColor = Color.Transparent;
            this.pnlRightBottom.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlRightBottom.Dock = DockStyle.Fill;
            this.pnlRightBottom.Location = new Point(461, 25);
            this.pnlRightBottom.Margin = new Padding(0);
            this.pnlRightBottom.Name = "pnlRightBottom";
            this.pnlRightBottom.Controls.Add(this.oneBFuctionItemT51);
            this.pnlRightBottom.RightBottom = (Image)resources.GetObject("pnlRightBottom.RightBottom");
            this.pnlRightBottom.Size = new Size(616, 338);
            this.pnlRightBottom.TabIndex = 4;
            // 
            // newPnlFunList
            // 
            this.newPnlFunList.BackColor = Color.Transparent;
            this.newPnlFunList.Borders.AllColor = Color.Transparent;
            this.newPnlFunList.Borders.AllWidth = 0;
            this.newPnlFunList.Borders.BottomColor = Color.Transparent;
            this.newPnlFunList.Borders.BottomWidth = 0;
            this.newPnlFunList.Borders.LeftColor = Color.Transparent;
            this.newPnlFunList.Borders.LeftWidth = 0;
            this.newPnlFunList.Borders.RightColor = Color.Transparent;
            this.newPnlFunList.Borders.RightWidth = 0;
            this.newPnlFunList.Borders.TopColor = Color.Transparent;
            this.newPnlFunList.Borders.TopWidth = 0;
            this.newPnlFunList.Dock = DockStyle.Left;
            this.newPnlFunList.Location = new Point(30, 25);
            this.newPnlFunList.Margin = new Padding(0);
            this.newPnlFunList.Name = "newPnlFunList";
            this.newPnlFunList.Size = new Size(431, 338);
            this.newPnlFunList.TabIndex = 7;
            // 
            // oneBFuctionItemT51
            // 
            this.oneBFuctionItemT51.BackColor = Color.Transparent;
            this.oneBFuctionItemT51.BackgroundImageLayout = ImageLayout.Stretch;
            this.oneBFuctionItemT51.BitmapCache = false;
            this.oneBFuctionItemT51.Dock = DockStyle.Fill;
            this.oneBFuctionItemT51.DuiBackgroundRender.BorderColor = Color.Transparent;
            this.oneBFuctionItemT51.Location = new Point(0, 0);
            this.oneBFuctionItemT51.Margin = new Padding(0);
            this.oneBFuctionItemT51.Name = "oneBFuctionItemT51";
            this.oneBFuctionItemT51.Padding = new Padding(20);
            this.oneBFuctionItemT51.RightBottom = null;
            this.oneBFuctionItemT51.Size = new Size(766, 388);
            this.oneBFuctionItemT51.TabIndex = 0;
            this.oneBFuctionItemT51.TBContext = null;
            // 
            // pnlLbt
            // 
            this.pnlLbt.BackColor = Color.Transparent;
            this.pnlLbt.Dock = DockStyle.Fill;
            this.pnlLbt.DuiBackgroundRender.BorderColor = Color.Transparent;
            this.pnlLbt.Location = new Point(0, 0);
            this.pnlLbt.Margin = new Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.Padding = new Padding(30, 25, 30, 0);
            this.pnlLbt.RightBottom = (Image)resources.GetObject("pnlLbt.RightBottom");
            this.pnlLbt.Size = new Size(1107, 339);
            this.pnlLbt.TabIndex = 2;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 10000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.Opacity = 0.9;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.TipFore = Color.White;
            // 
            // HomeDeskCtlT8
            // 
            this.BackColor = Color.FromArgb(230, 230, 230);
            this.Controls.Add(this.pnlLbt);
            this.Controls.Add(this.pnlBottom);
            this.Margin = new Padding(0);
            this.Name = "HomeDeskCtlT8";
            this.Size = new Size(1107, 727);
            this.Load += new EventHandler(this.HomeDeskCtlT8_Load);
            this.SizeChanged += new EventHandler(this.HomeDeskCtlT8_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The order matters. LoadFunctionList must set curFunCount before ResetControl runs, or
        /// the tiles keep their initial size.
        /// </summary>
        private void HomeDeskCtlT8_Load(object sender, EventArgs e)
        {
            SetControlsStyle();
            LoadLbt();
            LoadFunctionList();

            ResetControl();
        }

        /// <summary>
        /// 设置控件样式
        /// </summary>
        private void SetControlsStyle()
        {
            // Only the horizontal scrollbar is styled, because the tiles are laid out in a single
            // row.
            this.newPnlFunList.DSkinHScrollBar.Fillet = true;
            this.newPnlFunList.DSkinHScrollBar.ShowArrow = false;
            this.newPnlFunList.DSkinHScrollBar.BackColor = Color.Transparent;
            this.newPnlFunList.DSkinHScrollBar.Width = 8;
            this.newPnlFunList.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(193, 214, 238);
            this.newPnlFunList.DSkinHScrollBar.ScrollBarHoverColor = Color.FromArgb(0, 0x5b, 0xac);
            this.newPnlFunList.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(0, 0x5b, 0xac);
        }

        /// <summary>
        /// 加载轮播图
        /// </summary>
        public void LoadLbt()
        {
            // Each call creates a new picture box and adds it without clearing pnlLbt, so calling
            // it again adds another one.
            picDesk = new DSkinPictureBox();
            picDesk.BackgroundImageLayout = ImageLayout.Stretch;
            // tBContext must be assigned before the control loads, because its BasicDB.ThemeType
            // picks the themed image.
            picDesk.BackgroundImage = ResourceHelper.GetThemeResource("/Resources/T8/Desk.png", this.tBContext.BasicDB.ThemeType);
            picDesk.Dock = DockStyle.Fill;
            picDesk.DuiBackgroundRender.Radius = 4;
            picDesk.DuiBackgroundRender.RenderBorders = true;
            picDesk.DuiBackgroundRender.BorderColor = Color.Transparent;
            this.pnlLbt.Controls.Add(picDesk);
        }

        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            // The cast expects a Control whose Tag holds an EpModule, which LoadFunctionList sets
            // on the three tile parts it wires to this handler.
            Control ctlSender = (Control)sender;
            // The EpModule is stored in the Tag of the panel, icon and label alike, so a click on
            // any part of a tile opens the same module.
            this.parentForm.DoItemClick((EpModule)ctlSender.Tag);
        }

        /// <summary>
        /// 窗体大小改变事件
        /// </summary>
        private void HomeDeskCtlT8_SizeChanged(object sender, EventArgs e)
        {
            // Every resize works out the tile size again from the list's current height.
            ResetControl();
        }

        private void ResetControl()
        {
            //如果没加按钮，不作操作
            if (this.curFunCount == 0)
            {
                return;
            }

            // The list's height is pnlBottom's height minus its 25-pixel top and bottom padding,
            // so resetting pnlBottom below to this height plus 50 leaves the list height
            // unchanged.
            int functionItemHeight = this.newPnlFunList.Height;
            // Tiles keep a 266:348 width-to-height ratio, using integer division. A 338-pixel-high
            // list gives 338*266/348 = 258 pixels wide.
            int functionItemWidth = functionItemHeight * 266 / 348;

            // Each tile reserves its width plus a 30-pixel gap, trailing gap included. Three
            // 258-wide tiles make the list (258+30)*3 = 864 wide.
            this.newPnlFunList.Width = (functionItemWidth + 30) * curFunCount;

            // The two 25s match pnlBottom's top and bottom padding, so the panel fits the tile
            // height exactly.
            this.pnlBottom.Height = functionItemHeight + 25 + 25;

            // Starting at 1 makes the first tile's offset (1-1)*(width+30) = 0.
            int index = 1;
            foreach (Control item in this.newPnlFunList.Controls)
            {
                if (item.GetType() == typeof(OneFuctionItemT8))
                {
                    item.Size = new Size(functionItemWidth, functionItemHeight);
                    // Left edge = (index-1)*(width+30), so the first tile sits at 0 and the second
                    // at 288 in the example above. Only OneFuctionItemT8 children are counted and
                    // moved.
                    item.Location = new Point(30 * (index - 1) + (index - 1) * item.Width, 0);
                    index++;
                }
            }
        }

        /// <summary>
        /// 新窗口事件
        /// </summary>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // The browser's own new window is cancelled, and its StatusText is passed to
            // ComFunction.CallWebBrowserRun instead.
            e.Cancel = true;
            WebBrowser browser = (WebBrowser)sender;

            ComFunction.CallWebBrowserRun(browser.StatusText, false);
        }

        #endregion

        #region 左侧图片列表方法

        /// <summary>
        /// 当前菜单数量
        /// </summary>
        private int curFunCount = 0;

        public void LoadFunctionList()
        {
            if (this.newPnlFunList.Controls.Count > 0)
            {
                // Clearing first lets the list be reloaded without doubling the tiles.
                this.newPnlFunList.Controls.Clear();
            }

            // Only nodes at /Root/Modules/Module are read. If there are none, curFunCount becomes
            // 0, no tiles are added and ResetControl does nothing.
            XmlNodeList nodeList = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("/Root/Modules/Module");
            // Every Module node becomes one tile, so this count drives the layout in ResetControl.
            curFunCount = nodeList.Count;
            int index = 1;
            foreach (XmlNode xn in nodeList)
            {
                // parentForm must be set before loading, since it turns each XML node into an
                // EpModule.
                EpModule module = this.parentForm.parseXmlNode2EpModule(xn);

                OneFuctionItemT8 item = new OneFuctionItemT8();
                DSkinPanel pnlContent = item.pnlContent;
                DSkinPictureBox picFunIcon = item.picFunIcon;
                DSkinLabel lblFunName = item.lblFunName;
                // The same EpModule instance goes into all three Tags, so Item_MouseClick gets the
                // same module whichever part is clicked.
                object objTag = module;
                lblFunName.Tag = module;
                picFunIcon.Tag = objTag;
                pnlContent.Tag = objTag;
                item.FunName = module.ModuleName;
                item.TBContext = this.tBContext;
                // The label's tooltip shows the module name, while the module's own ToolTip text
                // goes to the tile's ToolTip property.
                this.dSkinToolTip1.SetToolTip(item.lblFunName, module.ModuleName);
                item.ToolTip = module.ToolTip;
                item.IconAssemblyName = module.AssemblyName_Icon;
                item.IconResourceName = module.ResourceName_Icon;
                // Handlers are attached only to the panel, icon and label, so clicks on other
                // parts of a tile do not open a module.
                item.pnlContent.MouseClick += new MouseEventHandler(Item_MouseClick);
                item.picFunIcon.MouseClick += new MouseEventHandler(Item_MouseClick);
                item.lblFunName.MouseClick += new MouseEventHandler(Item_MouseClick);
                // This first placement uses the tile's default width. ResetControl later resizes
                // and repositions every tile.
                item.Location = new Point(30 * (index - 1) + (index - 1) * item.Width, 0);
                // Tiles are added in XML order, and ResetControl lays them out in the order they
                // appear in Controls.
                this.newPnlFunList.Controls.Add(item);
                index++;
            }
        }

        #endregion
    }
}
