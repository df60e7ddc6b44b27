/*
 * A home screen control arranges an upper area and a lower area. The upper area shows either a web
 * page of rolling images or, when offline, a static picture, with the panel for the
 * `bscheck_index` module beside it. The lower area holds the remaining menu modules and a
 * two-column grid of recent files. The constructor builds the controls and picks browser or
 * picture. The Load event then styles the controls, fills the file grid from `ProHistory`, and
 * builds the menu items from the menu XML through `parentForm`, which must already be set.
 * `ResetControl` then sizes everything in proportion, and it runs again on every size change.
 */
using DSkin.Controls;
using AlvorioCtlDSkin.Entities;
using TorveRex.Bizlogic;
using static TorveRex.Bizlogic.Golobal;
using TorveRex.Bizlogic.Profile;
using TorveRex.Bizlogic.@global;
using TorveRex.Pro.Component;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace TorveRex.HomeDesk
{
    /// <summary>
    /// 首页，上方轮播图与标书检查，下方功能菜单与最近文件列表
    /// </summary>
    /// <seealso cref="DSkin.Controls.DSkinUserControl" />
    public class HomeDeskCtlT3 : DSkin.Controls.DSkinUserControl
    {
        /// <summary>
        /// Docked to the bottom; `ResetControl` overrides its designer height with 55% of the
        /// control's height.
        /// </summary>
        private DSkinPanel pnlBottom;
        private DSkinFlowLayoutPanel flowPnlFunctions;
        private DSkinPanel pnlLbt;
        private ControlHost controlHost;
        private DSkinToolTip dSkinToolTip1;
        private IContainer components;
        private DSkinPanel pnlBottomRight;
        private DSkinPanel pnlFileListTile;
        private AlvorioCtlDSkin.Controls.GridTitle lblFileInfoTitle;
        private DSkinNewPanel newPnlFileList;
        public DSkinPictureBox picFunIcon;
        private DSkinPanel pnlTop;
        /// <summary>
        /// Holds only the item built for the module code `bscheck_index`; every other menu module
        /// goes into `flowPnlFunctions`.
        /// </summary>
        private DSkinFlowLayoutPanel flowPnlBSCheck;
        private DSkinPanel pnlFile;
        private WebBrowser webBrowser;
        /// <summary>
        /// Created only by `LoadLbt` when there is no network connection, so it stays null while
        /// the browser is in use.
        /// </summary>
        private DSkinPictureBox picDesk;

        /// <summary>
        /// 获取或设置 PARENT窗体.
        /// </summary>
        /// <value>父级窗体</value>
        public frmHomePro parentForm { get; set; }

        /// <summary>
        /// 获取或设置 获取数据库相关环境上下文
        /// </summary>
        /// <value>上下文件</value>
        public TBContext tBContext { get; set; }

        #region 构造函数

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeDeskCtlT3" /> class.
        /// </summary>
        public HomeDeskCtlT3()
        {
            // Must come first, because `LoadLbt` and the two theme images below use panels created
            // here.
            InitializeComponent();
            // The network check and page navigation happen once, at construction, not on Load.
            this.LoadLbt();
            this.pnlFile.BackgroundImage = ResourceHelper.GetThemeResource("background_file.png");
            this.picFunIcon.BackgroundImage = ResourceHelper.GetThemeResource("layer.png");
        }
        #endregion

        #region ---- 界面布局 ----
        /// <summary>
        /// `pnlTop` is added before `pnlBottom`, so WinForms docks the bottom panel first and the
        /// filled top panel takes whatever height remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HomeDeskCtlT3));
            this.pnlBottom = new DSkinPanel();
            this.pnlBottomRight = new DSkinPanel();
            this.pnlFile = new DSkinPanel();
            this.newPnlFileList = new DSkinNewPanel();
            this.pnlFileListTile = new DSkinPanel();
            this.picFunIcon = new DSkinPictureBox();
            this.lblFileInfoTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.flowPnlFunctions = new DSkinFlowLayoutPanel();
            this.pnlLbt = new DSkinPanel();
            this.controlHost = new ControlHost();
            this.webBrowser = new WebBrowser();
            this.dSkinToolTip1 = new DSkinToolTip(this.components);
            this.pnlTop = new DSkinPanel();
            this.flowPnlBSCheck = new DSkinFlowLayoutPanel();
            this.pnlBottom.SuspendLayout();
            this.pnlBottomRight.SuspendLayout();
            this.pnlFile.SuspendLayout();
            this.pnlFileListTile.SuspendLayout();
            this.pnlLbt.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = Color.Transparent;
            this.pnlBottom.BackgroundImageLayout = ImageLayout.None;
            this.pnlBottom.Controls.Add(this.pnlBottomRight);
            this.pnlBottom.Controls.Add(this.flowPnlFunctions);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 367);
            this.pnlBottom.Margin = new Padding(0);
            this.pnlBottom.MinimumSize = new Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Padding = new Padding(20, 10, 20, 10);
            this.pnlBottom.RightBottom = (Image)resources.GetObject("pnlBottom.RightBottom");
            this.pnlBottom.Size = new Size(1107, 360);
            this.pnlBottom.TabIndex = 3;
            // 
            // pnlBottomRight
            // 
            this.pnlBottomRight.BackColor = Color.Transparent;
            this.pnlBottomRight.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlBottomRight.Controls.Add(this.pnlFile);
            this.pnlBottomRight.Dock = DockStyle.Fill;
            this.pnlBottomRight.DuiBackgroundRender.BorderColor = Color.Transparent;
            this.pnlBottomRight.DuiBackgroundRender.Radius = 10;
            this.pnlBottomRight.DuiBackgroundRender.RenderBorders = true;
            this.pnlBottomRight.Location = new Point(340, 10);
            this.pnlBottomRight.Margin = new Padding(0);
            this.pnlBottomRight.MinimumSize = new Size(0, 304);
            this.pnlBottomRight.Name = "pnlBottomRight";
            this.pnlBottomRight.Padding = new Padding(0, 0, 0, 15);
            this.pnlBottomRight.RightBottom = (Image)resources.GetObject("pnlBottomRight.RightBottom");
            this.pnlBottomRight.Size = new Size(747, 340);
            this.pnlBottomRight.TabIndex = 4;
            // 
            // pnlFile
            // 
            this.pnlFile.BackColor = Color.Transparent;
            this.pnlFile.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlFile.Controls.Add(this.newPnlFileList);
            this.pnlFile.Controls.Add(this.pnlFileListTile);
            this.pnlFile.Dock = DockStyle.Fill;
            this.pnlFile.Location = new Point(0, 0);
            this.pnlFile.Name = "pnlFile";
            this.pnlFile.Padding = new Padding(15, 0, 15, 15);
            this.pnlFile.RightBottom = (Image)resources.GetObject("pnlFile.RightBottom");
            this.pnlFile.Size = new Size(747, 325);
            this.pnlFile.TabIndex = 7;
            // 
            // newPnlFileList
            // 
            this.newPnlFileList.BackColor = Color.FromArgb(245, 251, 255);
            this.newPnlFileList.Borders.AllColor = Color.Transparent;
            this.newPnlFileList.Borders.AllWidth = 0;
            this.newPnlFileList.Borders.BottomColor = Color.Transparent;
            this.newPnlFileList.Borders.BottomWidth = 0;
            this.newPnlFileList.Borders.LeftColor = Color.Transparent;
            this.newPnlFileList.Borders.LeftWidth = 0;
            this.newPnlFileList.Borders.RightColor = Color.Transparent;
            this.newPnlFileList.Borders.RightWidth = 0;
            this.newPnlFileList.Borders.TopColor = Color.Transparent;
            this.newPnlFileList.Borders.TopWidth = 0;
            this.newPnlFileList.Dock = DockStyle.Fill;
            this.newPnlFileList.Location = new Point(15, 50);
            this.newPnlFileList.Margin = new Padding(0);
            this.newPnlFileList.Name = "newPnlFileList";
            this.newPnlFileList.Size = new Size(717, 260);
            this.newPnlFileList.TabIndex = 6;
            // 
            // pnlFileListTile
            // 
            this.pnlFileListTile.BackColor = Color.Transparent;
            this.pnlFileListTile.Controls.Add(this.picFunIcon);
            this.pnlFileListTile.Controls.Add(this.lblFileInfoTitle);
            this.pnlFileListTile.Dock = DockStyle.Top;
            this.pnlFileListTile.Location = new Point(15, 0);
            this.pnlFileListTile.Margin = new Padding(0);
            this.pnlFileListTile.Name = "pnlFileListTile";
            this.pnlFileListTile.RightBottom = (Image)resources.GetObject("pnlFileListTile.RightBottom");
            this.pnlFileListTile.Size = new Size(717, 50);
            this.pnlFileListTile.TabIndex = 4;
            // 
            // picFunIcon
            // 
            this.picFunIcon.BackgroundImageLayout = ImageLayout.Center;
            this.picFunIcon.Cursor = Cursors.Hand;
            this.picFunIcon.Image = null;
            this.picFunIcon.Images = new Image[1];
            this.picFunIcon.Location = new Point(6, 13);
            this.picFunIcon.Name = "picFunIcon";
            this.picFunIcon.Size = new Size(24, 24);
            this.picFunIcon.TabIndex = 3;
            // 
            // lblFileInfoTitle
            // 
            this.lblFileInfoTitle.Cursor = Cursors.Default;
            this.lblFileInfoTitle.Font = new Font("微软雅黑", 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lblFileInfoTitle.ForeColor = Color.FromArgb(21, 42, 71);
            this.lblFileInfoTitle.Location = new Point(36, 13);
            this.lblFileInfoTitle.Margin = new Padding(0);
            this.lblFileInfoTitle.Name = "lblFileInfoTitle";
            this.lblFileInfoTitle.Size = new Size(72, 24);
            this.lblFileInfoTitle.TabIndex = 2;
            this.lblFileInfoTitle.Text = "文件列表";
            this.lblFileInfoTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.lblFileInfoTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // flowPnlFunctions
            // 
            this.flowPnlFunctions.BackColor = Color.Transparent;
            this.flowPnlFunctions.BitmapCache = false;
            this.flowPnlFunctions.Dock = DockStyle.Left;
            this.flowPnlFunctions.Location = new Point(20, 10);
            this.flowPnlFunctions.Margin = new Padding(0);
            this.flowPnlFunctions.Name = "flowPnlFunctions";
            this.flowPnlFunctions.RightBottom = (Image)resources.GetObject("flowPnlFunctions.RightBottom");
            this.flowPnlFunctions.Size = new Size(320, 340);
            this.flowPnlFunctions.TabIndex = 1;
            // 
            // pnlLbt
            // 
            this.pnlLbt.BackColor = Color.Transparent;
            this.pnlLbt.Controls.Add(this.controlHost);
            this.pnlLbt.Dock = DockStyle.Fill;
            this.pnlLbt.Location = new Point(20, 10);
            this.pnlLbt.Margin = new Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.Padding = new Padding(0, 0, 10, 0);
            this.pnlLbt.RightBottom = (Image)resources.GetObject("pnlLbt.RightBottom");
            this.pnlLbt.Size = new Size(687, 347);
            this.pnlLbt.TabIndex = 2;
            // 
            // controlHost
            // 
            this.controlHost.Controls.Add(this.webBrowser);
            this.controlHost.Dock = DockStyle.Fill;
            this.controlHost.Location = new Point(0, 0);
            this.controlHost.Margin = new Padding(0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new Size(677, 347);
            this.controlHost.TabIndex = 0;
            this.controlHost.Text = "controlHost";
            this.controlHost.TransparencyKey = Color.Empty;
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.Margin = new Padding(0, 0, 10, 0);
            this.webBrowser.MinimumSize = new Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new Size(677, 347);
            this.webBrowser.TabIndex = 0;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = Color.Transparent;
            this.pnlTop.Controls.Add(this.pnlLbt);
            this.pnlTop.Controls.Add(this.flowPnlBSCheck);
            this.pnlTop.Dock = DockStyle.Fill;
            this.pnlTop.Location = new Point(0, 0);
            this.pnlTop.Margin = new Padding(0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new Padding(20, 10, 20, 10);
            this.pnlTop.RightBottom = (Image)resources.GetObject("pnlTop.RightBottom");
            this.pnlTop.Size = new Size(1107, 367);
            this.pnlTop.TabIndex = 4;
            // 
            // flowPnlBSCheck
            // 
            this.flowPnlBSCheck.BackColor = Color.Transparent;
            this.flowPnlBSCheck.BitmapCache = false;
            this.flowPnlBSCheck.Dock = DockStyle.Right;
            this.flowPnlBSCheck.Location = new Point(707, 10);
            this.flowPnlBSCheck.Margin = new Padding(0);
            this.flowPnlBSCheck.Name = "flowPnlBSCheck";
            this.flowPnlBSCheck.RightBottom = (Image)resources.GetObject("flowPnlBSCheck.RightBottom");
            this.flowPnlBSCheck.Size = new Size(380, 347);
            this.flowPnlBSCheck.TabIndex = 3;
            // 
            // HomeDeskCtlT3
            // 
            this.BackColor = Color.FromArgb(246, 251, 255);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBottom);
            this.Name = "HomeDeskCtlT3";
            this.Size = new Size(1107, 727);
            this.Load += new EventHandler(this.HomeDeskCtlT3_Load);
            this.SizeChanged += new EventHandler(this.HomeDeskCtlT3_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottomRight.ResumeLayout(false);
            this.pnlFile.ResumeLayout(false);
            this.pnlFileListTile.ResumeLayout(false);
            this.pnlFileListTile.PerformLayout();
            this.pnlLbt.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region ---- 控件初始化和加载 ----
        /// <summary>
        /// Order matters: `ResetControl` sizes the items that the two load calls create, so running
        /// it earlier would leave them at their default sizes.
        /// </summary>
        private void HomeDeskCtlT3_Load(object sender, EventArgs e)
        {
            this.SetControlsStyle();
            //加载最近文件列表
            this.LoadFileList();
            //加载功能菜单列表T3
            this.LoadFunctionList();
            //重置控件
            this.ResetControl();
        }

        /// <summary>
        /// 设置控件样式
        /// </summary>
        private void SetControlsStyle()
        {
            //** 轮播图浏览器控件 **//
            this.SetFormRoundRectRgn(this.webBrowser, 10);

            //** 文件列表滚动条样式 *//
            this.newPnlFileList.DSkinVScrollBar.Fillet = true;
            this.newPnlFileList.DSkinVScrollBar.ShowArrow = false; //不显示箭头
            this.newPnlFileList.DSkinVScrollBar.BackColor = Color.Transparent;
            this.newPnlFileList.DSkinVScrollBar.Width = 8;
            this.newPnlFileList.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(220, 225, 234);
            this.newPnlFileList.DSkinVScrollBar.ScrollBarHoverColor = Color.FromArgb(13, 126, 229);
            this.newPnlFileList.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(13, 126, 229);
        }

        #endregion

        #region --- 文件列表加载 ---
        /// <summary>
        /// Rebuilds the recent-file grid from scratch, placing two cards per row; it is called
        /// again after a history entry is removed.
        /// </summary>
        public void LoadFileList()
        {
            if (this.newPnlFileList.Controls.Count > 0)
            {
                this.newPnlFileList.Controls.Clear();
            }
            List<AlvorioCtlDSkin.Entities.HistroyViewFileInfo> fileList = new List<AlvorioCtlDSkin.Entities.HistroyViewFileInfo>();
            ProHistory proHistory = new ProHistory();
            // A null or empty history returns after the old cards were cleared, leaving the grid
            // empty.
            string[] fileShortPathList = proHistory.ShowHistory();
            if (fileShortPathList == null || fileShortPathList.Length == 0)
            {
                return;
            }
            // Walks the history backwards, so the last entry in the array is shown first.
            for (int i = fileShortPathList.Length - 1; i >= 0; i--)
            {
                string fileLongPath = fileShortPathList[i];
                // Missing files are skipped here but stay in the history; they are removed only
                // through the click prompt.
                if (!File.Exists(fileLongPath))
                {
                    continue;
                }
                HistroyViewFileInfo fileInfo = new HistroyViewFileInfo();
                fileInfo.FilePath = fileLongPath;
                fileInfo.FileName = Path.GetFileName(fileLongPath);
                // Despite the property name, the value shown is the file's last write time.
                fileInfo.FileLastOpenTime = File.GetLastWriteTime(fileLongPath).ToString("yyyy/MM/dd HH:mm:ss");
                var fileInfoTmp = new FileInfo(fileLongPath);
                // Bytes become megabytes with at most one decimal, e.g. 1,572,864 bytes gives
                // "1.5M" and a 0-byte file gives "0M".
                fileInfo.FileSize = (fileInfoTmp.Length / 1024.0 / 1024.0).ToString("0.#") + "M";

                fileList.Add(fileInfo);
            }
            // Two columns share the width after 20 px on each side and a 20 px gap, e.g. width 717
            // gives (717 - 60) / 2 = 328 with integer division.
            int itemWidth = (this.newPnlFileList.Width - 40 - 20) / 2; //20内边距,20两列间隙
            for (int i = 0; i < fileList.Count; i++)
            {
                OneFileInfoItemT3 oneFile = new OneFileInfoItemT3();
                oneFile.FileName = fileList[i].FileName;
                oneFile.FileSize = fileList[i].FileSize;
                oneFile.LastOpenTime = fileList[i].FileLastOpenTime;
                //样式设置 
                oneFile.Width = itemWidth;
                // Column is i % 2 and row is i / 2. For example, i = 3 with width 328 gives x = 20
                // + 328 + 20 = 368 and y = 20 * 2 + 1 * Height.
                oneFile.Location = new Point(20 + itemWidth * (i % 2) + 20 * (i % 2), 20 * (i / 2 + 1) + i / 2 * oneFile.Height);//20表面内边距，20表面列间距

                //事件注册绑定
                oneFile.Tag = oneFile.lblFileName.Tag = oneFile.lblFileSize.Tag = oneFile.lblLastOpenTime.Tag = fileList[i].FilePath;
                oneFile.MouseClick += OneFile_MouseClick;
                oneFile.lblFileName.MouseClick += OneFile_MouseClick;
                oneFile.lblFileSize.MouseClick += OneFile_MouseClick;
                oneFile.lblLastOpenTime.MouseClick += OneFile_MouseClick;
                this.newPnlFileList.Controls.Add(oneFile);
            }
        }
        #endregion

        #region --- 功能菜单加载 ---
        /// <summary>
        /// Turns every `tbItem` node of the menu XML into a menu item. Widths are left to
        /// `ResetControl`.
        /// </summary>
        public void LoadFunctionList()
        {
            // Only `flowPnlFunctions` is cleared here; the `bscheck_index` item is added to
            // `flowPnlBSCheck` without clearing it.
            if (this.flowPnlFunctions.Controls.Count > 0)
            {
                this.flowPnlFunctions.Controls.Clear();
            }
            //1. 读取功能菜单配置
            XmlNodeList allFuncNodes = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("//tbMenuBar/tbItem");
            //2. 加载功能菜单
            foreach (XmlNode node in allFuncNodes)
            {
                // Dereferences `parentForm`, so the host form must assign it before the Load event
                // fires.
                EpModule module = this.parentForm.parseXmlNode2EpModule(node);
                if (module.ModuleCode == "bscheck_index")
                {
                    //1. 加载功能Item
                    OneBFuctionItemT3 funcItem = new OneBFuctionItemT3();
                    // Each clickable part carries the module in its Tag, which `Item_MouseClick`
                    // casts back to `EpModule`.
                    funcItem.pnlContent.Tag = funcItem.picFunIcon.Tag = funcItem.lblFunName.Tag = funcItem.lbIntroduction.Tag = funcItem.picBsCheck.Tag = module;
                    funcItem.FunName = module.ModuleName;
                    dSkinToolTip1.SetToolTip(funcItem.lblFunName, module.ModuleName);
                    funcItem.ToolTip = module.ToolTip;
                    funcItem.IconAssemblyName = module.AssemblyName_Icon;
                    funcItem.IconResourceName = module.ResourceName_Icon;
                    funcItem.FunIntroduction = module.Introduce;
                    // The introduction passes through `ComFunction.CutToolTip` before it becomes
                    // the tooltip text; the item itself receives the full text.
                    dSkinToolTip1.SetToolTip(funcItem.lbIntroduction, ComFunction.CutToolTip(module.Introduce));
                    //2. 注册事件
                    funcItem.pnlContent.MouseClick += Item_MouseClick;
                    funcItem.picFunIcon.MouseClick += Item_MouseClick;
                    funcItem.lblFunName.MouseClick += Item_MouseClick;
                    funcItem.lbIntroduction.MouseClick += Item_MouseClick;
                    funcItem.picBsCheck.MouseClick += Item_MouseClick;
                    //3. 加载到流式面板
                    funcItem.Margin = new Padding(10, 0, 10, 0);
                    // Takes the panel's full height; `ResetControl` later fits the width to the
                    // panel.
                    funcItem.Height = this.flowPnlBSCheck.Height;
                    this.flowPnlBSCheck.Controls.Add(funcItem);
                }
                else
                {
                    //1. 加载功能Item
                    OneFuctionItemT3 funcItem = new OneFuctionItemT3();
                    funcItem.pnlContent.Tag = funcItem.picFunIcon.Tag = funcItem.lblFunName.Tag = funcItem.lbIntroduction.Tag = module;
                    funcItem.FunName = module.ModuleName;
                    dSkinToolTip1.SetToolTip(funcItem.lblFunName, module.ModuleName);
                    funcItem.ToolTip = module.ToolTip;
                    funcItem.IconAssemblyName = module.AssemblyName_Icon;
                    funcItem.IconResourceName = module.ResourceName_Icon;
                    funcItem.FunIntroduction = module.Introduce;
                    dSkinToolTip1.SetToolTip(funcItem.lbIntroduction, ComFunction.CutToolTip(module.Introduce));
                    //2. 注册事件
                    funcItem.pnlContent.MouseClick += Item_MouseClick;
                    funcItem.picFunIcon.MouseClick += Item_MouseClick;
                    funcItem.lblFunName.MouseClick += Item_MouseClick;
                    funcItem.lbIntroduction.MouseClick += Item_MouseClick;
                    //3. 加载到流式面板
                    this.flowPnlFunctions.Controls.Add(funcItem);
                }


            }
        }
        #endregion

        #region ---- 点击事件 ----
        /// <summary>
        /// Works only for controls whose Tag was set to an `EpModule` in `LoadFunctionList`; any
        /// other sender fails the cast.
        /// </summary>
        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            var ctl = (Control)sender;
            EpModule epMod = (EpModule)ctl.Tag;
            this.parentForm.DoItemClick(epMod);
        }

        //窗体大小变化时，重新调整控件的大小
        private void HomeDeskCtlT3_SizeChanged(object sender, EventArgs e)
        {
            this.ResetControl();
        }
        //重置控件的大小 
        private void ResetControl()
        {
            //底部面板高度，为该控件的总高度的0.55
            this.pnlBottom.Height = Convert.ToInt32(this.Height * 0.55);
            //1. 功能菜单面板的宽度，为控件总宽度的0.25
            this.flowPnlFunctions.Width = Convert.ToInt32(this.Width * 0.25);
            //2. 标签面板的宽度，为控件总宽度的0.3
            this.flowPnlBSCheck.Width = Convert.ToInt32(this.Width * 0.3);


            // 1. 设置功能菜单面板的子控件（功能菜单Item）的宽度和高度
            foreach (Control item in this.flowPnlBSCheck.Controls)
            {
                // Uses an exact type comparison, so a subclass of the item type would not be
                // resized. For example, a width of 1107 gives a panel width of 332 and an item
                // width of 312.
                if (item.GetType() == typeof(OneBFuctionItemT3))
                {
                    item.Width = this.flowPnlBSCheck.Width - 20; //减去流式面板的内边距
                    item.Height = this.flowPnlBSCheck.Height;
                }
            }

            foreach (Control item in this.flowPnlFunctions.Controls)
            {
                if (item.GetType() == typeof(OneFuctionItemT3))
                {
                    // With the menu panel at 25% of the width (277 for 1107), each item is 20 px
                    // narrower than the panel.
                    item.Width = this.flowPnlFunctions.Width - 20; //减去流式面板的内边距
                    // Half the panel height, so two menu items stack in one column.
                    item.Height = this.flowPnlFunctions.Height / 2;
                }
            }

            //2. 设置文件列表的子控件（文件信息Item）的宽度和位置
            int itemWidth = (this.newPnlFileList.Width - 40 - 20) / 2; //20内边距
            // Counts only file cards, so the column alternation matches the order `LoadFileList`
            // used.
            int j = 0;
            foreach (Control item in this.newPnlFileList.Controls)
            {
                if (item.GetType() == typeof(OneFileInfoItemT3))
                {
                    item.Width = itemWidth;
                    // Only the column position and width are recomputed; Y stays, so row spacing
                    // changes only when the list is reloaded.
                    item.Location = new Point(20 + itemWidth * (j % 2) + 20 * (j % 2), item.Location.Y);//20表面内边距，20表面列间距
                    j++;
                }
            }

            // The rounded region is sized to the browser's current size, so it has to be rebuilt
            // after every resize.
            this.SetFormRoundRectRgn(this.webBrowser, 10);
        }

        #endregion

        #region ---- 轮播图浏览器 ----
        /// <summary>
        /// 轮播控件
        /// </summary>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Stops the browser from opening its own window and hands the browser's current
            // StatusText to `ComFunction.CallWebBrowserRun` instead.
            e.Cancel = true;
            WebBrowser webBrw = (WebBrowser)sender;
            ComFunction.CallWebBrowserRun(webBrw.StatusText, false);
        }

        /// <summary>
        /// 轮播图滚动图片
        /// </summary>
        public void LoadLbt()
        {
            // Offline, a stretched default picture fills `pnlLbt` and the browser host is hidden.
            // Online, the browser navigates to the path from `BasicDB`.
            if (!ComFunction.IsNetConnect())
            {
                //  连接失败
                picDesk = new DSkinPictureBox();
                this.picDesk.BackgroundImageLayout = ImageLayout.Stretch;
                this.picDesk.BackgroundImage=TorveRex.Properties.Resources.deskDefalut;
                picDesk.Dock = DockStyle.Fill;
                this.pnlLbt.Controls.Add(this.picDesk);
                this.controlHost.Visible = false;
            }
            else
            {
                this.controlHost.Visible = true;

                //  连接成功
                string filepath = BasicDB.Instance.AdvancedRollImagePath;
                // Suppresses script error dialogs from the loaded page.
                this.webBrowser.ScriptErrorsSuppressed = true;//禁止页面中的脚本报错
                this.webBrowser.Navigate(filepath);

            }
        }

        //文件列表，打开文件点击事件
        private void OneFile_MouseClick(object sender, MouseEventArgs e)
        {
            // The Tag holds the full path assigned in `LoadFileList`.
            string filePath = ((Control)sender).Tag.ToString();
            if (File.Exists(filePath))
            {
                try
                {
                    // Opens the file, then calls the `nav_home` module with the same path. An
                    // exception from either call is logged and shown instead of propagating.
                    this.parentForm.OpenFormByModuleCode("openExistFile", new string[]{ filePath});
                    this.parentForm.OpenFormByModuleCode("nav_home", new string[] { filePath });
                }
                catch (Exception ex)
                {
                    Log.Error("加载文件失败！", ex);
                    MsgBox.ShowError("加载文件失败！" + ex.Message);

                }
            }
            else
            {
                //文件不存在，是否从最近使用文件列表中删除
                if (MsgBox.ShowQuestionYesNo("文件不存在！\n 是否在『最近使用文件列表』中删除 ？"))
                {
                    // After the entry is removed, the grid is rebuilt so the card disappears.
                    new ProHistory().RemoveHistory(filePath);
                    this.LoadFileList();
                }
            }
        }
        #endregion



        #region ---- 窗体圆角事件 ----
        /// <summary>
        /// 实现了WebBrowser窗体的圆角功能
        /// </summary>
        /// <param name="x1">x1起点x坐标</param>
        /// <param name="y1">y1起点y坐标</param>
        /// <param name="x2">x2终点x坐标</param>
        /// <param name="y2">y2终点y坐标</param>
        /// <param name="x3">x3起点圆弧x坐标</param>
        /// <param name="y3">y3起点圆弧y坐标</param>
        /// <returns>The CreateRoundRect win32api output long value</returns>
        [DllImport("gdi32.dll")]
        public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);

        /// <summary>
        /// Applies a region to a window handle; the last argument asks for a redraw once it is
        /// applied.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetWindowRgn(IntPtr hwnd, int hRgn, bool bRedraw);

        [DllImport("gdi32.dll", CharSet = CharSet.Ansi)]
        public static extern int DeleteObject(int hObject);

        //webBrowser窗体圆角设置
        public void SetFormRoundRectRgn(Control form, int rgnRadius)
        {
            // GDI region rectangles leave out their right and bottom edges, hence the +1. The
            // `rgnRadius` value is used as both the width and the height of the corner ellipse.
            int hRgn = CreateRoundRectRgn(0, 0, form.Width + 1, form.Height + 1, rgnRadius, rgnRadius);
            SetWindowRgn(form.Handle, hRgn, true);
            DeleteObject(hRgn); //释放gdi绘图资源
        }
        #endregion
    }

}
