/*
 * Builds a home-desk screen with a banner picture in the top panel, a row of clickable function
 * tiles in the bottom-left panel, and a single OneBFuctionItemT5 in the bottom-right panel. On
 * Load the banner is added, the tile panel's horizontal scroll bar is styled, and one tile is
 * built for each Items/Item node of the menu XML, with parentForm turning each node into an
 * EpModule. Clicking any part of a tile passes that module to parentForm.DoItemClick. On each
 * resize the bottom panel is split 45/55 and the tiles are spaced evenly across the left part,
 * using the tile count that LoadFunctionList stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorveRex.Bizlogic.@global;
using ZaldaLio.Common.Entity;
using System.Xml;
using TorveRex.Pro.Component;
using DSkin.Controls;
using ZaldaLio.Common;
using TorveRex.Bizlogic;

namespace TorveRex.HomeDesk
{
    public class HomeDeskCtlT6 : DSkinUserControl
    {
        /// <summary>
        /// Supplies both the XML-to-module conversion and the click target; it is used without a
        /// null check.
        /// </summary>
        public frmHomePro parentForm { get; set; }
        /// <summary>
        /// Passed on to every tile, and its BasicDB.ThemeType selects the banner image.
        /// </summary>
        public TorveRex.Bizlogic.TBContext tBContext { get; set; }

        private DSkinPanel pnlBottom;
        private DSkinPanel pnlLbt;
        private DSkinToolTip dSkinToolTip1;
        private System.ComponentModel.IContainer components;
        private DSkinPanel pnlRightBottom;
        private DSkinNewPanel newPnlFunList;
        private OneBFuctionItemT5 oneBFuctionItemT61;

        public HomeDeskCtlT6()
        {
            InitializeComponent();
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskCtlT6));
            this.pnlBottom = new DSkin.Controls.DSkinPanel();
            this.newPnlFunList = new DSkin.Controls.DSkinNewPanel();
            this.pnlRightBottom = new DSkin.Controls.DSkinPanel();
            this.oneBFuctionItemT61 = new OneBFuctionItemT5();
            this.pnlLbt = new DSkin.Controls.DSkinPanel();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlRightBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.Transparent;
            this.pnlBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlBottom.Controls.Add(this.newPnlFunList);
            this.pnlBottom.Controls.Add(this.pnlRightBottom);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(5, 324);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottom.MinimumSize = new System.Drawing.Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlBottom.RightBottom")));
            this.pnlBottom.Size = new System.Drawing.Size(1097, 388);
            this.pnlBottom.TabIndex = 3;
            // 
            // newPnlFunList
            // 
            this.newPnlFunList.BackColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.AllWidth = 0;
            this.newPnlFunList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.BottomWidth = 0;
            this.newPnlFunList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.LeftWidth = 0;
            this.newPnlFunList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.RightWidth = 0;
            this.newPnlFunList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.newPnlFunList.Borders.TopWidth = 0;
            this.newPnlFunList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newPnlFunList.Location = new System.Drawing.Point(0, 0);
            this.newPnlFunList.Margin = new System.Windows.Forms.Padding(0);
            this.newPnlFunList.Name = "newPnlFunList";
            this.newPnlFunList.Size = new System.Drawing.Size(331, 388);
            this.newPnlFunList.TabIndex = 7;
            // 
            // pnlRightBottom
            // 
            this.pnlRightBottom.BackColor = System.Drawing.Color.Transparent;
            this.pnlRightBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlRightBottom.Controls.Add(this.oneBFuctionItemT61);
            this.pnlRightBottom.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlRightBottom.Location = new System.Drawing.Point(331, 0);
            this.pnlRightBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRightBottom.MinimumSize = new System.Drawing.Size(766, 368);
            this.pnlRightBottom.Name = "pnlRightBottom";
            this.pnlRightBottom.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlRightBottom.RightBottom")));
            this.pnlRightBottom.Size = new System.Drawing.Size(766, 388);
            this.pnlRightBottom.TabIndex = 4;
            // 
            // oneBFuctionItemT61
            // 
            this.oneBFuctionItemT61.BackColor = System.Drawing.Color.Transparent;
            this.oneBFuctionItemT61.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.oneBFuctionItemT61.BitmapCache = false;
            this.oneBFuctionItemT61.DuiBackgroundRender.BorderColor = System.Drawing.Color.Transparent;
            this.oneBFuctionItemT61.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oneBFuctionItemT61.Location = new System.Drawing.Point(0, 0);
            this.oneBFuctionItemT61.Margin = new System.Windows.Forms.Padding(0);
            this.oneBFuctionItemT61.Name = "oneBFuctionItemT61";
            this.oneBFuctionItemT61.Padding = new System.Windows.Forms.Padding(20);
            this.oneBFuctionItemT61.RightBottom = null;
            this.oneBFuctionItemT61.Size = new System.Drawing.Size(766, 388);
            this.oneBFuctionItemT61.TabIndex = 0;
            this.oneBFuctionItemT61.TBContext = null;
            // 
            // pnlLbt
            // 
            this.pnlLbt.BackColor = System.Drawing.Color.Transparent;
            this.pnlLbt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLbt.Location = new System.Drawing.Point(5, 5);
            this.pnlLbt.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.Padding = new System.Windows.Forms.Padding(20, 10, 20, 20);
            this.pnlLbt.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLbt.RightBottom")));
            this.pnlLbt.Size = new System.Drawing.Size(1097, 319);
            this.pnlLbt.TabIndex = 2;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 10000;
            this.dSkinToolTip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(46)))), ((int)(((byte)(46)))));
            this.dSkinToolTip1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(46)))), ((int)(((byte)(46)))));
            this.dSkinToolTip1.Border = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(46)))), ((int)(((byte)(46)))));
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.Opacity = 0.9D;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.TipFore = System.Drawing.Color.White;
            // 
            // HomeDeskCtlT6
            // 
            this.Controls.Add(this.pnlLbt);
            this.Controls.Add(this.pnlBottom);
            this.Name = "HomeDeskCtlT6";
            this.BackgroundImage = global::ZaldaLio.Common.ResourceHelper.GetThemeResource("bg_India.png", "bg_India.png");
            this.Padding = new System.Windows.Forms.Padding(5, 5, 5, 15);
            this.Size = new System.Drawing.Size(1107, 727);
            this.Load += new System.EventHandler(this.HomeDeskCtlT6_Load);
            this.SizeChanged += new System.EventHandler(this.HomeDeskCtlT6_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.pnlRightBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region 自定义事件绑定

        private void HomeDeskCtlT6_Load(object sender, EventArgs e)
        {
            // The banner must be loaded before the tiles; both read tBContext and parentForm,
            // which have to be assigned before the control is shown.
            LoadLbt();
            SetControlsStyle();
            LoadFunctionList();
        }

        /// <summary>
        /// Only the horizontal scroll bar is styled, since the tiles are laid out in a single
        /// horizontal row.
        /// </summary>
        private void SetControlsStyle()
        {
            newPnlFunList.DSkinHScrollBar.Fillet = true;
            newPnlFunList.DSkinHScrollBar.ShowArrow = false;
            newPnlFunList.DSkinHScrollBar.BackColor = Color.Transparent;
            newPnlFunList.DSkinHScrollBar.Width = 8;

            newPnlFunList.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(0x88, 0x7f, 0x75);
            newPnlFunList.DSkinHScrollBar.ScrollBarHoverColor = Color.FromArgb(0xff, 0xff, 0xff);
            newPnlFunList.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(0xff, 0xff, 0xff);
        }

        #endregion


        /// <summary>
        /// Each LoadLbt call creates another picture box and adds it to pnlLbt.
        /// </summary>
        DSkinPictureBox picDesk;
        public void LoadLbt()
        {
            //轮播

            picDesk = new DSkinPictureBox();
            picDesk.BackgroundImageLayout = ImageLayout.Stretch;
            // tBContext must be set before Load, otherwise this line throws.
            picDesk.BackgroundImage = ResourceHelper.GetThemeResource("page1_img.png", tBContext.BasicDB.ThemeType);
            picDesk.Dock = DockStyle.Fill;
            // The 15-pixel radius rounds the banner's corners inside pnlLbt's padding.
            picDesk.DuiBackgroundRender.Radius = 15;
            picDesk.DuiBackgroundRender.RenderBorders = true;
            pnlLbt.Controls.Add(picDesk);
        }


        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            // The sender must be one of the three tile parts given an EpModule Tag; any other
            // control would make this cast throw.
            parentForm.DoItemClick((EpModule)control.Tag);
        }
        private void HomeDeskCtlT6_SizeChanged(object sender, EventArgs e)
        {
            ResetControl();
        }

        /// <summary>
        /// 重新布局各控件
        /// </summary>
        void ResetControl()
        {
            // The 0.45/0.55 split is rounded separately, so the two widths can sum to one pixel
            // more or less than the control width.
            newPnlFunList.Width = Convert.ToInt32(this.Width*0.45);
            // Example: a width of 1107 gives 498 (from 498.15) and 609 (from 608.85), which sum to
            // exactly 1107.
            pnlRightBottom.Width = Convert.ToInt32(this.Width * 0.55);

            int lbl = 1;
            // Only OneFuctionItemT5 tiles are counted by lbl, so any other child control does not
            // shift the tile positions.
            foreach (Control control in newPnlFunList.Controls)
            {
                // The comparison is on the exact type, so a subclass of OneFuctionItemT5 would be
                // skipped and left at its old size.
                if (control.GetType() == typeof(OneFuctionItemT5))
                {
                    // Integer division of the panel width by the tile count; a remainder of up to
                    // curFunCount-1 pixels is left empty at the right edge. Divides by zero if
                    // curFunCount is 0, including when a resize arrives before LoadFunctionList
                    // has run.
                    control.Width = newPnlFunList.Width / curFunCount;
                    control.Height = newPnlFunList.Height;
                    // Tiles are placed left to right in child order. With a 331-pixel panel and 4
                    // tiles, they start at x = 0, 82, 164 and 246.
                    control.Location = new Point((lbl - 1) * control.Width, 0);
                    lbl++;
                }
            }
        }

        /// <summary>
        /// 阻止WebBrowser弹出新窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Cancelling stops the browser from opening its own window, and the target is then
            // handed to ComFunction.CallWebBrowserRun.
            e.Cancel = true;
            WebBrowser wb = (WebBrowser)sender;
            // The browser's status text is used as the target that is handed on.
            ComFunction.CallWebBrowserRun(wb.StatusText, false);
        }

        /// <summary>
        /// Holds the tile count from the last LoadFunctionList and is the divisor in ResetControl.
        /// It stays 0 until that method runs.
        /// </summary>
        int curFunCount;
        public void LoadFunctionList()
        {
            // Clearing first lets this run again without stacking a second row of tiles on the old
            // one.
            if (newPnlFunList.Controls.Count > 0)
            {
                newPnlFunList.Controls.Clear();
            }
            // The widths are set here as well because itemWidth below is taken from
            // newPnlFunList.Width, which would otherwise keep its designer value until the first
            // resize.
            newPnlFunList.Width = Convert.ToInt32(this.Width * 0.45);
            pnlRightBottom.Width = Convert.ToInt32(this.Width * 0.55);

            XmlNode xnMenu = ResourceHelper.ReadMenuBarXml_From_Resource();
            XmlNodeList xnlFun = xnMenu.SelectNodes("Items/Item");
            int icount = 1;

            // This is stored before any tile is built, so ResetControl divides by the number of
            // XML items and not by the number of children added.
            curFunCount = xnlFun.Count;
            // Divides by zero when the menu has no Items/Item nodes. Example: a 331-pixel panel
            // with 4 items gives 82-pixel tiles.
            int itemWidth = newPnlFunList.Width / xnlFun.Count;
            foreach (XmlNode xn in xnlFun)
            {
                EpModule module = parentForm.parseXmlNode2EpModule(xn);

                OneFuctionItemT5 item = new OneFuctionItemT5();

                item.TBContext = tBContext;
                // The same module is put in all three Tags, because Item_MouseClick reads the
                // module from whichever part of the tile was clicked.
                item.pnlContent.Tag = item.picFunIcon.Tag = item.lblFunName.Tag = module;
                item.FunName = module.ModuleName;
                // The label's tooltip shows the module name, while module.ToolTip goes to the
                // tile's own ToolTip property.
                dSkinToolTip1.SetToolTip(item.lblFunName, module.ModuleName);
                item.ToolTip = module.ToolTip;
                item.IconAssemblyName = module.AssemblyName_Icon;
                item.IconResourceName = module.ResourceName_Icon;

                item.pnlContent.MouseClick += new MouseEventHandler(Item_MouseClick);
                item.picFunIcon.MouseClick += new MouseEventHandler(Item_MouseClick);
                item.lblFunName.MouseClick += new MouseEventHandler(Item_MouseClick);
                // Every tile gets the same width, so the row's total can fall short of the panel
                // width by the division remainder.
                item.Width = itemWidth;
                item.Height = newPnlFunList.Height;
                item.Location = new Point((icount - 1) * item.Width, 0);
                newPnlFunList.Controls.Add(item);
                icount++;
            }

        }
    }
}
