/*
 * Builds a home desk view with a top banner area and a bottom strip split between a row of
 * function tiles and a right-hand panel holding one larger function item. On load it covers the
 * hidden browser host with a theme picture, styles the tile list's horizontal scrollbar, and then
 * reads menu XML to create one tile per matching module. Each tile click passes that tile's module
 * to the parent form. Resizing repeats the 45/55 width split and lays the tiles out again, using
 * the tile count saved at load time.
 */
using DSkin.Controls;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Pro.Component;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ZaldaLio.Common;
using System.Xml;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.BaseForm;
using System.Xml.XPath;

namespace TorveRex.HomeDesk
{
    public class HomeDeskCtlT4 : DSkinUserControl
    {
        private DSkinPanel pnlBottom;
        private DSkinPanel pnlLbt;
        private ControlHost controlHost;
        private DSkinToolTip dSkinToolTip1;
        private IContainer components;
        private DSkinPanel pnlRightBottom;
        private DSkinNewPanel newPnlFunList;
        private OneBFuctionItemT4 oneBFuctionItemT41;
        private WebBrowser webBrowser;
        private DSkinPictureBox picDesk;

        /// <summary>
        /// Backing field for parentForm, which turns each menu node into a module and handles tile
        /// clicks; it must be assigned before Load runs, because LoadFunctionList calls it for
        /// every node.
        /// </summary>
        private frmHomePro df;
        public frmHomePro parentForm
        {
            get { return df; }
            set { df = value; }
        }

        private TBContext dg;
        public TBContext tBContext
        {
            get { return dg; }
            set { dg = value; }
        }

        /// <summary>
        /// Only builds the fixed layout; banner picture, scrollbar style and tiles are added later
        /// by the Load handler.
        /// </summary>
        public HomeDeskCtlT4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// pnlBottom keeps a minimum height of 304 and pnlRightBottom a minimum width of 766; these
        /// minimums decide the split when the control is narrow.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HomeDeskCtlT4));
            this.pnlBottom = new DSkinPanel();
            this.newPnlFunList = new DSkinNewPanel();
            this.pnlRightBottom = new DSkinPanel();
            this.oneBFuctionItemT41 = new OneBFuctionItemT4();
            this.pnlLbt = new DSkinPanel();
            this.controlHost = new ControlHost();
            this.webBrowser = new WebBrowser();
            this.dSkinToolTip1 = new DSkinToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlRightBottom.SuspendLayout();
            this.pnlLbt.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = Color.Transparent;
            this.pnlBottom.BackgroundImageLayout = ImageLayout.None;
            this.pnlBottom.Controls.Add(this.newPnlFunList);
            this.pnlBottom.Controls.Add(this.pnlRightBottom);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 359);
            this.pnlBottom.Margin = new Padding(0);
            this.pnlBottom.MinimumSize = new Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.RightBottom = (Image)resources.GetObject("pnlBottom.RightBottom");
            this.pnlBottom.Size = new Size(1107, 368);
            this.pnlBottom.TabIndex = 3;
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
            this.newPnlFunList.Dock = DockStyle.Fill;
            this.newPnlFunList.Location = new Point(0, 0);
            this.newPnlFunList.Margin = new Padding(0);
            this.newPnlFunList.Name = "newPnlFunList";
            this.newPnlFunList.Size = new Size(341, 368);
            this.newPnlFunList.TabIndex = 7;
            // 
            // pnlRightBottom
            // 
            this.pnlRightBottom.BackColor = Color.Transparent;
            this.pnlRightBottom.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlRightBottom.Controls.Add(this.oneBFuctionItemT41);
            this.pnlRightBottom.Dock = DockStyle.Right;
            this.pnlRightBottom.Location = new Point(341, 0);
            this.pnlRightBottom.Margin = new Padding(0);
            this.pnlRightBottom.MinimumSize = new Size(766, 368);
            this.pnlRightBottom.Name = "pnlRightBottom";
            this.pnlRightBottom.Padding = new Padding(0, 0, 20, 20);
            this.pnlRightBottom.RightBottom = (Image)resources.GetObject("pnlRightBottom.RightBottom");
            this.pnlRightBottom.Size = new Size(766, 368);
            this.pnlRightBottom.TabIndex = 4;
            // 
            // oneBFuctionItemT41
            // 
            this.oneBFuctionItemT41.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.oneBFuctionItemT41.BackColor = Color.Transparent;
            this.oneBFuctionItemT41.BackgroundImageLayout = ImageLayout.None;
            this.oneBFuctionItemT41.BitmapCache = false;
            this.oneBFuctionItemT41.DuiBackgroundRender.BorderColor = Color.Transparent;
            this.oneBFuctionItemT41.Location = new Point(20, 0);
            this.oneBFuctionItemT41.Margin = new Padding(0);
            this.oneBFuctionItemT41.Name = "oneBFuctionItemT41";
            this.oneBFuctionItemT41.RightBottom = (Image)resources.GetObject("oneBFuctionItemT41.RightBottom");
            this.oneBFuctionItemT41.Size = new Size(726, 348);
            this.oneBFuctionItemT41.TabIndex = 0;
            // 
            // pnlLbt
            // 
            this.pnlLbt.BackColor = Color.Transparent;
            this.pnlLbt.Controls.Add(this.controlHost);
            this.pnlLbt.Dock = DockStyle.Fill;
            this.pnlLbt.Location = new Point(0, 0);
            this.pnlLbt.Margin = new Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.Padding = new Padding(20, 10, 20, 20);
            this.pnlLbt.RightBottom = (Image)resources.GetObject("pnlLbt.RightBottom");
            this.pnlLbt.Size = new Size(1107, 359);
            this.pnlLbt.TabIndex = 2;
            // 
            // controlHost
            // 
            this.controlHost.Controls.Add(this.webBrowser);
            this.controlHost.Dock = DockStyle.Fill;
            this.controlHost.Location = new Point(20, 10);
            this.controlHost.Margin = new Padding(0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new Size(1067, 329);
            this.controlHost.TabIndex = 0;
            this.controlHost.Text = "controlHost";
            this.controlHost.TransparencyKey = Color.Empty;
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.Margin = new Padding(0);
            this.webBrowser.MinimumSize = new Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new Size(1067, 329);
            this.webBrowser.TabIndex = 0;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 10000;
            this.dSkinToolTip1.BackColor = Color.FromArgb(49, 46, 46);
            this.dSkinToolTip1.BackColor2 = Color.FromArgb(49, 46, 46);
            this.dSkinToolTip1.Border = Color.FromArgb(49, 46, 46);
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.Opacity = 0.9;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.TipFore = Color.White;
            // 
            // HomeDeskCtlT4
            // 
            this.BackgroundImage = ResourceHelper.GetThemeResource("bg", "png");
            this.Controls.Add(this.pnlLbt);
            this.Controls.Add(this.pnlBottom);
            this.Name = "HomeDeskCtlT4";
            this.Size = new Size(1107, 727);
            this.Load += new EventHandler(this.HomeDeskCtlT4_Load);
            this.SizeChanged += new EventHandler(this.HomeDeskCtlT4_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.pnlRightBottom.ResumeLayout(false);
            this.pnlLbt.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void HomeDeskCtlT4_Load(object sender, EventArgs e)
        {
            // Adds the banner picture before the tiles are built, and hides the browser host so
            // only the picture shows.
            LoadLbt();
            //初始化控件样式
            SetControlsStyle();
            //加载窗口小部件列表
            LoadFunctionList();
        }

        /// <summary>
        /// Styles only the list panel's horizontal scrollbar: 8px wide, rounded, no arrows, and
        /// white while hovered or pressed.
        /// </summary>
        private void SetControlsStyle()
        {
            //平台功能列表特殊设置
            newPnlFunList.DSkinHScrollBar.Fillet = true;
            newPnlFunList.DSkinHScrollBar.ShowArrow = false;
            newPnlFunList.DSkinHScrollBar.BackColor = Color.Transparent;
            newPnlFunList.DSkinHScrollBar.Width = 8;
            newPnlFunList.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(136, 127, 117);
            newPnlFunList.DSkinHScrollBar.ScrollBarHoverColor = Color.FromArgb(255, 255, 255);
            newPnlFunList.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(255, 255, 255);
        }

        /// <summary>
        /// Each call adds another picture box filling pnlLbt; earlier ones are not removed.
        /// </summary>
        public void LoadLbt()
        {
            picDesk = new DSkinPictureBox();
            picDesk.BackgroundImageLayout = ImageLayout.Stretch;
            // Stretches the theme's bg2 image over the whole banner area.
            picDesk.BackgroundImage = ResourceHelper.GetThemeResource("bg2", "png");
            picDesk.Dock = DockStyle.Fill;
            this.pnlLbt.Controls.Add(picDesk);

            this.controlHost.Visible = false;
        }

        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;
            // The sender's Tag must hold an EpModule and parentForm must be set before a tile is
            // clicked, or this cast or call throws.
            parentForm.DoItemClick((EpModule)c.Tag);
        }
        private void HomeDeskCtlT4_SizeChanged(object sender, EventArgs e)
        {
            ResetControl();
        }
        private void ResetControl()
        {
            // The function list takes 45% of the width and the right panel 55%; rounding each part
            // separately can make the sum differ from Width by one pixel.
            this.newPnlFunList.Width = Convert.ToInt32(this.Width * 0.45);
            // At the designer width of 1107, 55% gives 609, but the panel's 766px minimum width
            // keeps it at 766.
            this.pnlRightBottom.Width = Convert.ToInt32(this.Width * 0.55);
            // Starts at 1 so that the first tile gets a single 20px gap before it.
            int itemLoc = 1;
            foreach (Control item in this.newPnlFunList.Controls)
            {
                // Only tile controls are laid out; any other child of the list panel keeps its
                // size and position.
                if (item.GetType() == typeof(TorveRex.Pro.Component.OneFuctionItemT4))
                {
                    // Uses the count saved by LoadFunctionList; before that it is zero, but no
                    // tiles exist yet so this line is not reached.
                    item.Width = (this.newPnlFunList.Width - 20 * curFunCount) / curFunCount;
                    // Same placement formula as in LoadFunctionList, so a resize keeps the tiles
                    // in one evenly spaced row.
                    item.Location = new Point(20 * itemLoc + (itemLoc - 1) * item.Width, 0);
                    itemLoc++;
                }
            }
        }
               

        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Cancels the browser's own popup and passes its status text to CallWebBrowserRun
            // instead.
            e.Cancel = true;
            TorveRex.Bizlogic.ComFunction.CallWebBrowserRun(((WebBrowser)sender).StatusText,false);
        }
        int curFunCount;
        /// <summary>
        /// 加载窗口小部件列表
        /// </summary>
        public void LoadFunctionList()
        {
            // Clearing first means a second call rebuilds the row instead of appending to it.
            this.newPnlFunList.Controls.Clear();
            this.newPnlFunList.Width = Convert.ToInt32(this.Width * 0.45);
            this.pnlRightBottom.Width = Convert.ToInt32(this.Width * 0.55);
            // Only items under the '员工桌面' parent whose URL starts with 'ForTest' become tiles.
            XmlNodeList itemModules = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("/Root/APP/Parent[@Name='员工桌面']/Items/Item[starts-with(@URL,'ForTest')]"); 
            int itemLoc = 1;
            // Saved so that ResetControl can recompute tile widths on resize without reading the
            // XML again.
            this.curFunCount = itemModules.Count;
            // Divides by the tile count when there is at least one item: each tile gets the panel
            // width minus one 20px gap per tile, split evenly.
            int itemWidth = itemModules.Count == 0 ? 0 : (this.newPnlFunList.Width - 20 * itemModules.Count) / itemModules.Count;
            // Example: with a 1000px control the list is 450px wide; with 3 items each tile is
            // (450 - 60) / 3 = 130px wide.
            foreach (XmlNode node in itemModules)
            {
                // Needs parentForm to be set, or this call throws before any tile is added.
                EpModule item = parentForm.parseXmlNode2EpModule(node);
                OneFuctionItemT4 fi = new OneFuctionItemT4();
                // All three parts of the tile carry the module, so a click anywhere on the tile
                // reaches Item_MouseClick with a usable Tag.
                fi.lblFunName.Tag = item;
                fi.picFunIcon.Tag = item;
                fi.pnlContent.Tag = item;
                fi.FunName = item.ModuleName;
                // The tooltip on the label shows the full module name when the label is too narrow
                // to show all of it.
                this.dSkinToolTip1.SetToolTip(fi.lblFunName, item.ModuleName);
                fi.ToolTip = item.ToolTip;
                fi.IconAssemblyName = item.AssemblyName_Icon;
                fi.IconResourceName = item.ResourceName_Icon;
                fi.pnlContent.MouseClick += new MouseEventHandler(Item_MouseClick);
                fi.picFunIcon.MouseClick += new MouseEventHandler(Item_MouseClick);
                fi.lblFunName.MouseClick += new MouseEventHandler(Item_MouseClick);
                // Every tile gets the same width, worked out once before the loop.
                fi.Width = itemWidth;
                // Tiles sit in one row, each preceded by a 20px gap: with width 120, tile 1 is at
                // x=20, tile 2 at x=160, tile 3 at x=300.
                fi.Location = new Point(20 * itemLoc + (itemLoc - 1) * fi.Width, 0);
                this.newPnlFunList.Controls.Add(fi);
                itemLoc++;
            }
        }
    }
}
