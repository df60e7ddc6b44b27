/*
 * Implements a home desk control with two areas: a top banner and a bottom area holding a
 * recent-files list beside a column of function tiles. The constructor lays out the controls and
 * fills the banner at once, either with an embedded web page or, when offline, with a default
 * picture. The Load event then styles the list's scrollbar, rebuilds the recent-files list from
 * ProHistory and builds the function tiles from the menu XML resource. Clicks are routed through
 * each control's Tag: file rows carry a path and function tiles carry an EpModule, and both hand
 * the action to parentForm. parentForm must be set before Load runs, because tile building and
 * both click handlers dereference it without a null check.
 */
using DSkin.Controls;
using AlvorioCtlDSkin.Entities;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Profile;
using TorveRex.Pro.Component;
using TorveRex.Properties;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace TorveRex.HomeDesk
{
    /// <summary>
    /// 控制台
    /// </summary>
    public class HomeDeskCtlT1 : DSkinUserControl
    {
        DSkinPanel pnlBottom;
        DSkinFlowLayoutPanel flowPnlFunctions;
        DSkinPanel pnlLbt;
        ControlHost controlHost;
        DSkinToolTip dSkinToolTip1;
        IContainer components;
        DSkinPanel pnlLeftBottom;
        DSkinPanel pnlFileListTile;
        AlvorioCtlDSkin.Controls.GridTitle lblFileInfoTitle;
        DSkinNewPanel newPnlFileList;
        WebBrowser webBrowser;
        /// <summary>
        /// Backing field of parentForm, the host form that converts menu XML nodes into modules and
        /// opens the screens chosen here.
        /// </summary>
        frmHomePro dh;
        public frmHomePro parentForm
        {
            get
            {
                return dh;
            }
            set
            {
                dh = value;

            }
        }
        TBContext di;
        DSkinPictureBox picDesk;
        public TBContext tBContext
        {
            get
            {
                return di;

            }
            set
            {
                di = value;
            }
        }

        /// <summary>
        /// LoadLbt runs inside the constructor, so the network check happens when the control is
        /// created, not when it loads.
        /// </summary>
        public HomeDeskCtlT1()
        {
            InitializeComponent();

            LoadLbt();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskCtlT1));
            this.pnlBottom = new DSkin.Controls.DSkinPanel();
            this.pnlLeftBottom = new DSkin.Controls.DSkinPanel();
            this.newPnlFileList = new DSkin.Controls.DSkinNewPanel();
            this.pnlFileListTile = new DSkin.Controls.DSkinPanel();
            this.lblFileInfoTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.flowPnlFunctions = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.pnlLbt = new DSkin.Controls.DSkinPanel();
            this.controlHost = new DSkin.Controls.ControlHost();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlLeftBottom.SuspendLayout();
            this.pnlFileListTile.SuspendLayout();
            this.pnlLbt.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlBottom
            //
            this.pnlBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
            this.pnlBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlBottom.Controls.Add(this.pnlLeftBottom);
            this.pnlBottom.Controls.Add(this.flowPnlFunctions);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 367);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottom.MinimumSize = new System.Drawing.Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlBottom.RightBottom")));
            this.pnlBottom.Size = new System.Drawing.Size(1107, 360);
            this.pnlBottom.TabIndex = 3;
            //
            // pnlLeftBottom
            //
            this.pnlLeftBottom.BackColor = System.Drawing.Color.Transparent;
            this.pnlLeftBottom.BackgroundImage = global::TorveRex.Properties.Resources.PnlShadowt1;
            this.pnlLeftBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlLeftBottom.Controls.Add(this.newPnlFileList);
            this.pnlLeftBottom.Controls.Add(this.pnlFileListTile);
            this.pnlLeftBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLeftBottom.Location = new System.Drawing.Point(0, 0);
            this.pnlLeftBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLeftBottom.MinimumSize = new System.Drawing.Size(0, 304);
            this.pnlLeftBottom.Name = "pnlLeftBottom";
            this.pnlLeftBottom.Padding = new System.Windows.Forms.Padding(30, 30, 36, 30);
            this.pnlLeftBottom.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLeftBottom.RightBottom")));
            this.pnlLeftBottom.Size = new System.Drawing.Size(687, 360);
            this.pnlLeftBottom.TabIndex = 4;
            //
            // newPnlFileList
            //
            this.newPnlFileList.BackColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.AllWidth = 0;
            this.newPnlFileList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.BottomWidth = 0;
            this.newPnlFileList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.LeftWidth = 0;
            this.newPnlFileList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.RightWidth = 0;
            this.newPnlFileList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.newPnlFileList.Borders.TopWidth = 0;
            this.newPnlFileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newPnlFileList.Location = new System.Drawing.Point(30, 65);
            this.newPnlFileList.Margin = new System.Windows.Forms.Padding(0);
            this.newPnlFileList.Name = "newPnlFileList";
            this.newPnlFileList.Size = new System.Drawing.Size(621, 265);
            this.newPnlFileList.TabIndex = 6;
            //
            // pnlFileListTile
            //
            this.pnlFileListTile.BackColor = System.Drawing.Color.Transparent;
            this.pnlFileListTile.Controls.Add(this.lblFileInfoTitle);
            this.pnlFileListTile.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFileListTile.Location = new System.Drawing.Point(30, 30);
            this.pnlFileListTile.Margin = new System.Windows.Forms.Padding(0);
            this.pnlFileListTile.Name = "pnlFileListTile";
            this.pnlFileListTile.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlFileListTile.RightBottom")));
            this.pnlFileListTile.Size = new System.Drawing.Size(621, 35);
            this.pnlFileListTile.TabIndex = 4;
            //
            // lblFileInfoTitle
            //
            this.lblFileInfoTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblFileInfoTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblFileInfoTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lblFileInfoTitle.Location = new System.Drawing.Point(30, 9);
            this.lblFileInfoTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblFileInfoTitle.Name = "lblFileInfoTitle";
            this.lblFileInfoTitle.Size = new System.Drawing.Size(72, 24);
            this.lblFileInfoTitle.TabIndex = 2;
            this.lblFileInfoTitle.Text = "最近文件";
            this.lblFileInfoTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblFileInfoTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            //
            // flowPnlFunctions
            //
            this.flowPnlFunctions.BackColor = System.Drawing.Color.Transparent;
            this.flowPnlFunctions.BitmapCache = false;
            this.flowPnlFunctions.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowPnlFunctions.Location = new System.Drawing.Point(687, 0);
            this.flowPnlFunctions.Margin = new System.Windows.Forms.Padding(0);
            this.flowPnlFunctions.Name = "flowPnlFunctions";
            this.flowPnlFunctions.RightBottom = ((System.Drawing.Image)(resources.GetObject("flowPnlFunctions.RightBottom")));
            this.flowPnlFunctions.Size = new System.Drawing.Size(420, 360);
            this.flowPnlFunctions.TabIndex = 1;
            //
            // pnlLbt
            //
            this.pnlLbt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(233)))), ((int)(((byte)(237)))));
            this.pnlLbt.Controls.Add(this.controlHost);
            this.pnlLbt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLbt.Location = new System.Drawing.Point(0, 0);
            this.pnlLbt.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLbt.RightBottom")));
            this.pnlLbt.Size = new System.Drawing.Size(1107, 367);
            this.pnlLbt.TabIndex = 2;
            //
            // controlHost
            //
            this.controlHost.Controls.Add(this.webBrowser);
            this.controlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHost.Location = new System.Drawing.Point(0, 0);
            this.controlHost.Margin = new System.Windows.Forms.Padding(0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new System.Drawing.Size(1107, 367);
            this.controlHost.TabIndex = 0;
            this.controlHost.Text = "controlHost";
            this.controlHost.TransparencyKey = System.Drawing.Color.Empty;
            //
            // webBrowser
            //
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(1107, 367);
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
            // HomeDeskCtlT1
            //
            this.Controls.Add(this.pnlLbt);
            this.Controls.Add(this.pnlBottom);
            this.Name = "HomeDeskCtlT1";
            this.Size = new System.Drawing.Size(1107, 727);
            this.Load += new System.EventHandler(this.HomeDeskCtlT1_Load);
            this.SizeChanged += new System.EventHandler(this.HomeDeskCtlT1_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.pnlLeftBottom.ResumeLayout(false);
            this.pnlFileListTile.ResumeLayout(false);
            this.pnlFileListTile.PerformLayout();
            this.pnlLbt.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.ResumeLayout(false);
        }//

        #region 初始化
        /// <summary>
        /// Styling comes first, then the file list, then the function tiles, which need parentForm.
        /// </summary>
        private void HomeDeskCtlT1_Load(object sender, EventArgs e)
        {
            this.SetControlsStyle();
            //加载右下文件列表
            this.LoadFileList();

            //加载右侧功能列表

            this.LoadFunctionList();
        }

        /// <summary>
        /// Only the file list's vertical scrollbar is restyled: rounded, without arrows, 8 pixels
        /// wide, turning blue on hover and press.
        /// </summary>
        private void SetControlsStyle()
        {

            this.newPnlFileList.DSkinVScrollBar.Fillet = true;
            this.newPnlFileList.DSkinVScrollBar.ShowArrow = false;
            this.newPnlFileList.DSkinVScrollBar.BackColor = Color.Transparent;
            this.newPnlFileList.DSkinVScrollBar.Width = 8;
            this.newPnlFileList.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(220, 225, 234);
            this.newPnlFileList.DSkinVScrollBar.ScrollBarHoverColor = Color.FromArgb(13, 126, 229);
            this.newPnlFileList.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(13, 126, 229);

        }

        /// <summary>
        /// 加载轮播
        /// </summary>
        public void LoadLbt()
        {
            // When offline, a stretched default picture is added to pnlLbt and the browser host is
            // hidden, so no navigation is attempted.
            if (!ComFunction.IsNetConnect())
            {
                picDesk = new DSkinPictureBox();
                picDesk.BackgroundImageLayout = ImageLayout.Stretch;
                picDesk.BackgroundImage = Resources.deskDefalut;
                picDesk.Dock = DockStyle.Fill;
                pnlLbt.Controls.Add(picDesk);
                controlHost.Visible = false;
                return;
            }
            controlHost.Visible = true;
            string lbtPath = BasicDB.Instance.AdvancedRollImagePath;
            // Suppressing script errors keeps the page's script failures from raising dialog boxes
            // over the desk.
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.webBrowser.Navigate(lbtPath);
        }
        #endregion 加载轮播图

        #region 加载右侧功能列表

        /// <summary>
        /// Every clickable part of a tile carries the same EpModule in its Tag, so a click on any
        /// of them opens the same module.
        /// </summary>
        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            EpModule module = (EpModule)control.Tag;
            parentForm.DoItemClick(module);
        }
        #endregion 加载右侧功能列表

        private void HomeDeskCtlT1_SizeChanged(object sender, EventArgs e)
        {
            this.ResetControl();
        }

        /// <summary>
        /// Runs on every resize and only widens the file rows, to the panel width minus 10, the
        /// same rule LoadFileList uses; their positions are left unchanged.
        /// </summary>
        private void ResetControl()
        {
            foreach (Control control in this.newPnlFileList.Controls)
            {

                if (control.GetType() == typeof(OneFileInfoItemT1))
                {
                    control.Width = this.newPnlFileList.Width - 10;
                }
            }
        }

        /// <summary>
        /// Cancels the browser's own new window and passes the browser's current StatusText to
        /// ComFunction.CallWebBrowserRun instead.
        /// </summary>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ComFunction.CallWebBrowserRun(((WebBrowser)sender).StatusText, false);
        }






        /// <summary>
        /// Rebuilds the recent-files rows from scratch, so it can be called again after the history
        /// changes, as OneFile_MouseClick does.
        /// </summary>
        public void LoadFileList()
        {

            //清除旧数据
            if (newPnlFileList.Controls.Count > 0)
            {
                newPnlFileList.Controls.Clear();
            }

            //查询历史记录
            List<HistroyViewFileInfo> lstHis = new List<HistroyViewFileInfo>();
            ProHistory proHistory = new ProHistory();
            string[] histories = proHistory.ShowHistory();
            // With no history the panel is simply left empty.
            if (histories == null || histories.Length == 0)
            {

                return;
            }

            // Walking backwards places the last history entry at the top. Paths that no longer
            // exist on disk are skipped without notice and are not removed from the history.
            for (int i = histories.Length - 1; i >= 0; i--)
            {
                string path = histories[i];
                if (File.Exists(path))
                {
                    HistroyViewFileInfo view = new HistroyViewFileInfo();
                    view.FilePath = path;
                    view.FileName = Path.GetFileName(path);
                    // The date shown is the file's last write time, not the time it was last
                    // opened, formatted as yyyy-MM-dd.
                    view.FileLastOpenTime = File.GetLastWriteTime(path).ToString("yyyy-MM-dd");
                    FileInfo info = new FileInfo(path);
                    // The byte count is shown in megabytes to two decimals; for example, 1,572,864
                    // bytes / 1024 / 1024 = 1.5, shown as "1.50M".
                    view.FileSize = (info.Length / 1024.0 / 1024.0).ToString("0.00") + "M";
                    lstHis.Add(view);
                }
            }
            int index = 1;
            //绑定
            foreach (HistroyViewFileInfo view in lstHis)
            {
                OneFileInfoItemT1 item = new OneFileInfoItemT1();
                item.FileName = view.FileName;
                item.FileSize = view.FileSize;
                item.LastOpenTime = view.FileLastOpenTime;
                item.Width = this.newPnlFileList.Width - 10;
                // Rows are stacked by hand, 10 pixels from the top. With a row height of 60, the
                // third row lands at 10 + 2 * 60 = 130. The x offset of 5 and the width of panel
                // minus 10 leave 5 pixels on each side.
                item.Location = new System.Drawing.Point(5, 10 + (index - 1) * item.Height);
                string URL = view.FilePath;
                // The path is copied into the Tag of the row and its parts so that
                // OneFile_MouseClick can read it from whichever control raised the click.
                item.picIcon.Tag = item.lblFileName.Tag = item.lblFileSize.Tag = item.lblLastOpenTime.Tag = URL;
                item.Tag = URL;
                item.MouseClick += OneFile_MouseClick;
                item.lblFileName.MouseClick += OneFile_MouseClick;
                item.lblFileSize.MouseClick += OneFile_MouseClick;
                item.lblLastOpenTime.MouseClick += OneFile_MouseClick;
                newPnlFileList.Controls.Add(item);
                index++;
            }
        }

        /// <summary>
        /// 加载右侧功能
        /// </summary>
        public void LoadFunctionList()
        {
            //清除旧数据
            if (this.flowPnlFunctions.Controls.Count > 0)
            {
                this.flowPnlFunctions.Controls.Clear();
            }

            // Each /root/menu node becomes an EpModule through parentForm, and one tile is added
            // per node in document order.
            XmlNodeList menuNodes = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("/root/menu");
            List<EpModule> modules = new List<EpModule>();
            foreach (XmlNode item in menuNodes)
            {
                EpModule module = parentForm.parseXmlNode2EpModule(item);
                // Only the module with this code gets the larger tile, which shows an introduction
                // with a shortened tooltip and has five clickable parts.
                if (module.ModuleCode == "98EAB96B-60D0-426D-AEE6-67AD6F066D14")
                {
                    OneBFuctionItemT1 funcItem = new OneBFuctionItemT1();
                    funcItem.FunName = module.ModuleName;
                    dSkinToolTip1.SetToolTip(funcItem.lblFunName, module.ModuleName);
                    funcItem.ToolTip = module.ToolTip;
                    funcItem.IconAssemblyName = module.AssemblyName_Icon;
                    funcItem.IconResourceName = module.ResourceName_Icon;
                    funcItem.FunIntroduction = module.Introduce;
                    dSkinToolTip1.SetToolTip(funcItem.lbIntroduction, ComFunction.CutToolTip(module.Introduce));
                    funcItem.pnlContent.MouseClick += Item_MouseClick;
                    funcItem.picFunIcon.MouseClick += Item_MouseClick;
                    funcItem.lblFunName.MouseClick += Item_MouseClick;
                    funcItem.lbIntroduction.MouseClick += Item_MouseClick;
                    funcItem.picBsCheck.MouseClick += Item_MouseClick;
                    funcItem.pnlContent.Tag = funcItem.picFunIcon.Tag = funcItem.lblFunName.Tag = funcItem.lbIntroduction.Tag = funcItem.picBsCheck.Tag = module;
                    funcItem.Margin = new Padding(0, 0, 0, 0);
                    this.flowPnlFunctions.Controls.Add(funcItem);
                }
                else
                {
                    // Every other module gets the plain tile, which has three clickable parts.
                    OneFuctionItemT1 funcItem = new OneFuctionItemT1();
                    funcItem.FunName = module.ModuleName;
                    dSkinToolTip1.SetToolTip(funcItem.lblFunName, module.ModuleName);
                    funcItem.ToolTip = module.ToolTip;
                    funcItem.IconAssemblyName = module.AssemblyName_Icon;
                    funcItem.IconResourceName = module.ResourceName_Icon;


                    funcItem.pnlContent.MouseClick += Item_MouseClick;
                    funcItem.picFunIcon.MouseClick += Item_MouseClick;
                    funcItem.lblFunName.MouseClick += Item_MouseClick;

                    funcItem.pnlContent.Tag = funcItem.picFunIcon.Tag = funcItem.lblFunName.Tag = module;
                    // The negative top margin pulls each plain tile up by 2 pixels so that
                    // neighbouring tiles overlap slightly in the flow panel.
                    funcItem.Margin = new Padding(0, -2, 0, 0);
                    this.flowPnlFunctions.Controls.Add(funcItem);

                }

            }
        }

        /// <summary>
        /// The path comes from the clicked control's Tag and is checked again, because the file may
        /// have been removed since the list was built.
        /// </summary>
        private void OneFile_MouseClick(object sender, MouseEventArgs e)
        {
            string path = ((Control)sender).Tag.ToString();
            if (File.Exists(path))
            {
                try
                {
                    // The two module forms are opened in order with the same path. If the first
                    // call throws, the second is skipped and the error is logged and shown.
                    this.parentForm.OpenFormByModuleCode("F9747F31-7BD8-44A9-9714-4C04FA2E10BE", new string[] { path });
                    this.parentForm.OpenFormByModuleCode("34CEDD9B-3CC9-4855-AA24-1F270ADFBB91",new string[] { path });
                }
                catch (Exception ex)
                {
                    TorveRex.Bizlogic.Golobal.Log.Error("打开系统出错", ex);
                    MsgBox.ShowError("打开系统出错：" + ex.Message);
                }
            }
            else 
            {
                //判断是否弹出提示框
                if (MsgBox.ShowQuestionYesNo("文件不存在，是否删除？"))
                {
                    ProHistory prohis = new ProHistory();
                    prohis.RemoveHistory(path);
                    LoadFileList();
                }
            }
        }
    }
}
