namespace TorveRex.HomeDesk
{
    partial class HomeDeskCtlT7
    {
        protected DSkin.Controls.DSkinPanel pnlLbt;
        protected DSkin.Controls.ControlHost controlHost;
        protected DSkin.Controls.DSkinToolTip dSkinToolTip1;
        protected System.ComponentModel.IContainer components;
        protected DSkin.Controls.DSkinPanel pnlMid;
        protected System.Windows.Forms.WebBrowser webBrowser;
        protected DSkin.Controls.DSkinPanel pnlPrjList;
        protected DSkin.Controls.DSkinPanel pnlBKList;
        public DSkin.Controls.DSkinPanel pnlLogin;
        protected DSkin.Controls.DSkinNewPanel newPnlPrjList;
        protected DSkin.Controls.DSkinPanel pnlRmServiceList;
        protected DSkin.Controls.DSkinNewPanel newPnlRmService;
        protected DSkin.Controls.DSkinPanel pnlRmServiceTitle;
        protected AlvorioCtlDSkin.Controls.GridTitle lblRmServiceTitle;
        protected DSkin.Controls.DSkinPanel pnlCYFunList;
        protected DSkin.Controls.DSkinFlowLayoutPanel flowPnlCYFunList;
        protected DSkin.Controls.DSkinPictureBox picRmService;
        protected DSkin.Controls.DSkinPictureBox picBkService;
        protected AlvorioCtlDSkin.Controls.GridTitle lblBKTitle;
        protected DSkin.Controls.DSkinPanel pnlPrjTitle;
        protected DSkin.Controls.DSkinPictureBox picPrj;
        protected DSkin.Controls.DSkinFlowLayoutPanel flowPnlButtons;
        protected DSkin.Controls.DSkinButton btnOpenPrj;
        protected DSkin.Controls.DSkinButton btnNewPrj;
        protected AlvorioCtlDSkin.Controls.GridTitle lblPrjTitle;
        protected DSkin.Controls.DSkinPictureBox picCYFun;
        protected AlvorioCtlDSkin.Controls.GridTitle lblCYFunTitle;
        protected DSkin.Controls.DSkinPanel pnlCYFunTitle;
        protected DSkin.Controls.DSkinPanel pnlBKInfo;
        protected DSkin.Controls.DSkinLabel lblBqInfo;
        protected DSkin.Controls.DSkinLabel lblBqInfoTitle;
        protected DSkin.Controls.DSkinLabel btnPre;
        protected DSkin.Controls.DSkinLabel btnNext;
        protected DSkin.Controls.DSkinHtmlLabel hlBqInfo;
        protected System.Windows.Forms.Timer timer1;
        protected AlvorioCtlDSkin.Controls.WhiteBlueButton btnAllCy;
        protected AlvorioCtlDSkin.Controls.WhiteBlueButton btnAllRm;
        protected AlvorioCtlDSkin.Controls.WhiteBlueButton btnAllBk;
        protected DSkin.Controls.DSkinPanel pnlSplit;
        protected DSkin.Controls.DSkinPanel panFunListBase;
        protected DSkin.Controls.DSkinPanel pnlRight;

        protected virtual void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskCtlT7));
            this.pnlLbt = new DSkin.Controls.DSkinPanel();
            this.controlHost = new DSkin.Controls.ControlHost();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.btnAllCy = new AlvorioCtlDSkin.Controls.WhiteBlueButton();
            this.btnAllBk = new AlvorioCtlDSkin.Controls.WhiteBlueButton();
            this.btnAllRm = new AlvorioCtlDSkin.Controls.WhiteBlueButton();
            this.pnlMid = new DSkin.Controls.DSkinPanel();
            this.panFunListBase = new DSkin.Controls.DSkinPanel();
            this.pnlCYFunList = new DSkin.Controls.DSkinPanel();
            this.flowPnlCYFunList = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.pnlCYFunTitle = new DSkin.Controls.DSkinPanel();
            this.picCYFun = new DSkin.Controls.DSkinPictureBox();
            this.lblCYFunTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.pnlRmServiceList = new DSkin.Controls.DSkinPanel();
            this.newPnlRmService = new DSkin.Controls.DSkinNewPanel();
            this.pnlRmServiceTitle = new DSkin.Controls.DSkinPanel();
            this.picRmService = new DSkin.Controls.DSkinPictureBox();
            this.lblRmServiceTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.pnlLogin = new DSkin.Controls.DSkinPanel();
            this.pnlRight = new DSkin.Controls.DSkinPanel();
            this.pnlPrjList = new DSkin.Controls.DSkinPanel();
            this.newPnlPrjList = new DSkin.Controls.DSkinNewPanel();
            this.pnlPrjTitle = new DSkin.Controls.DSkinPanel();
            this.picPrj = new DSkin.Controls.DSkinPictureBox();
            this.flowPnlButtons = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.btnOpenPrj = new DSkin.Controls.DSkinButton();
            this.btnNewPrj = new DSkin.Controls.DSkinButton();
            this.lblPrjTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.pnlSplit = new DSkin.Controls.DSkinPanel();
            this.pnlBKList = new DSkin.Controls.DSkinPanel();
            this.picBkService = new DSkin.Controls.DSkinPictureBox();
            this.lblBKTitle = new AlvorioCtlDSkin.Controls.GridTitle();
            this.pnlBKInfo = new DSkin.Controls.DSkinPanel();
            this.hlBqInfo = new DSkin.Controls.DSkinHtmlLabel();
            this.btnNext = new DSkin.Controls.DSkinLabel();
            this.btnPre = new DSkin.Controls.DSkinLabel();
            this.lblBqInfo = new DSkin.Controls.DSkinLabel();
            this.lblBqInfoTitle = new DSkin.Controls.DSkinLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pnlLbt.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.pnlMid.SuspendLayout();
            this.panFunListBase.SuspendLayout();
            this.pnlCYFunList.SuspendLayout();
            this.pnlCYFunTitle.SuspendLayout();
            this.pnlRmServiceList.SuspendLayout();
            this.pnlRmServiceTitle.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.pnlPrjList.SuspendLayout();
            this.pnlPrjTitle.SuspendLayout();
            this.flowPnlButtons.SuspendLayout();
            this.pnlBKList.SuspendLayout();
            this.pnlBKInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLbt
            // 
            this.pnlLbt.BackColor = System.Drawing.Color.Transparent;
            this.pnlLbt.Controls.Add(this.controlHost);
            this.pnlLbt.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLbt.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            this.pnlLbt.Location = new System.Drawing.Point(0, 0);
            this.pnlLbt.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlLbt.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLbt.RightBottom")));
            this.pnlLbt.Size = new System.Drawing.Size(362, 241);
            this.pnlLbt.TabIndex = 2;
            // 
            // controlHost
            // 
            this.controlHost.Controls.Add(this.webBrowser);
            this.controlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHost.Location = new System.Drawing.Point(0, 0);
            this.controlHost.Margin = new System.Windows.Forms.Padding(0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new System.Drawing.Size(362, 231);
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
            this.webBrowser.Size = new System.Drawing.Size(362, 231);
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
            // btnAllCy
            // 
            this.btnAllCy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnAllCy.AutoSize = false;
            this.btnAllCy.ButtonBorderWidth = 1;
            this.btnAllCy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAllCy.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAllCy.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllCy.DuiBackgroundRender.Radius = 8;
            this.btnAllCy.DuiBackgroundRender.RenderBorders = true;
            this.btnAllCy.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnAllCy.ForeColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllCy.HoverColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllCy.HoverImage = null;
            this.btnAllCy.Location = new System.Drawing.Point(772, 14);
            this.btnAllCy.Margin = new System.Windows.Forms.Padding(0);
            this.btnAllCy.Name = "btnAllCy";
            this.btnAllCy.NormalImage = null;
            this.btnAllCy.PressColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllCy.PressedImage = null;
            this.btnAllCy.Radius = 4;
            this.btnAllCy.ShowButtonBorder = true;
            this.btnAllCy.Size = new System.Drawing.Size(46, 24);
            this.btnAllCy.TabIndex = 0;
            this.btnAllCy.Text = "全部";
            this.btnAllCy.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnAllCy.TextInnerPadding = new System.Windows.Forms.Padding(0, 6, 2, 5);
            this.btnAllCy.TextPadding = 0;
            this.btnAllCy.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.SetToolTip(this.btnAllCy, "查看全部优秀商务标");
            this.btnAllCy.Click += new System.EventHandler(this.lblAllCy_Click);
            // 
            // btnAllBk
            // 
            this.btnAllBk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnAllBk.AutoSize = false;
            this.btnAllBk.ButtonBorderWidth = 1;
            this.btnAllBk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAllBk.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAllBk.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllBk.DuiBackgroundRender.Radius = 8;
            this.btnAllBk.DuiBackgroundRender.RenderBorders = true;
            this.btnAllBk.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnAllBk.ForeColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllBk.HoverColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllBk.HoverImage = null;
            this.btnAllBk.Location = new System.Drawing.Point(296, 14);
            this.btnAllBk.Margin = new System.Windows.Forms.Padding(0);
            this.btnAllBk.Name = "btnAllBk";
            this.btnAllBk.NormalImage = null;
            this.btnAllBk.PressColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllBk.PressedImage = null;
            this.btnAllBk.Radius = 4;
            this.btnAllBk.ShowButtonBorder = true;
            this.btnAllBk.Size = new System.Drawing.Size(46, 24);
            this.btnAllBk.TabIndex = 12;
            this.btnAllBk.Text = "全部";
            this.btnAllBk.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnAllBk.TextInnerPadding = new System.Windows.Forms.Padding(0, 6, 2, 5);
            this.btnAllBk.TextPadding = 0;
            this.btnAllBk.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.SetToolTip(this.btnAllBk, "查看全部标前大家查");
            this.btnAllBk.Click += new System.EventHandler(this.lblAllBk_Click);
            // 
            // btnAllRm
            // 
            this.btnAllRm.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnAllRm.AutoSize = false;
            this.btnAllRm.ButtonBorderWidth = 1;
            this.btnAllRm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAllRm.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAllRm.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllRm.DuiBackgroundRender.Radius = 8;
            this.btnAllRm.DuiBackgroundRender.RenderBorders = true;
            this.btnAllRm.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnAllRm.ForeColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.btnAllRm.HoverColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllRm.HoverImage = null;
            this.btnAllRm.Location = new System.Drawing.Point(773, 10);
            this.btnAllRm.Margin = new System.Windows.Forms.Padding(0);
            this.btnAllRm.Name = "btnAllRm";
            this.btnAllRm.NormalImage = null;
            this.btnAllRm.PressColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.btnAllRm.PressedImage = null;
            this.btnAllRm.Radius = 4;
            this.btnAllRm.ShowButtonBorder = true;
            this.btnAllRm.Size = new System.Drawing.Size(46, 24);
            this.btnAllRm.TabIndex = 9;
            this.btnAllRm.Text = "全部";
            this.btnAllRm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnAllRm.TextInnerPadding = new System.Windows.Forms.Padding(0, 6, 2, 5);
            this.btnAllRm.TextPadding = 0;
            this.btnAllRm.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.SetToolTip(this.btnAllRm, "查看全部常用函");
            this.btnAllRm.Click += new System.EventHandler(this.lblAllRm_Click);
            // 
            // pnlMid
            // 
            this.pnlMid.BackColor = System.Drawing.Color.FromArgb(228, 236, 244);
            this.pnlMid.Borders.AllWidth = 0;
            this.pnlMid.Borders.BottomWidth = 0;
            this.pnlMid.Borders.LeftWidth = 0;
            this.pnlMid.Borders.RightWidth = 0;
            this.pnlMid.Borders.TopWidth = 0;
            this.pnlMid.Controls.Add(this.panFunListBase);
            this.pnlMid.Controls.Add(this.pnlRmServiceList);
            this.pnlMid.Controls.Add(this.pnlLogin);
            this.pnlMid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMid.Location = new System.Drawing.Point(0, 0);
            this.pnlMid.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMid.Name = "pnlMid";
            this.pnlMid.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlMid.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlMid.RightBottom")));
            this.pnlMid.Size = new System.Drawing.Size(845, 718);
            this.pnlMid.TabIndex = 5;
            // 
            // panFunListBase
            // 
            this.panFunListBase.BackColor = System.Drawing.Color.Transparent;
            this.panFunListBase.Controls.Add(this.pnlCYFunList);
            this.panFunListBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panFunListBase.Location = new System.Drawing.Point(0, 169);
            this.panFunListBase.Name = "panFunListBase";
            this.panFunListBase.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.panFunListBase.RightBottom = ((System.Drawing.Image)(resources.GetObject("panFunListBase.RightBottom")));
            this.panFunListBase.Size = new System.Drawing.Size(835, 358);
            this.panFunListBase.TabIndex = 8;
            this.panFunListBase.Text = "";
            // 
            // pnlCYFunList
            // 
            this.pnlCYFunList.BackColor = System.Drawing.Color.White;
            this.pnlCYFunList.Controls.Add(this.flowPnlCYFunList);
            this.pnlCYFunList.Controls.Add(this.pnlCYFunTitle);
            this.pnlCYFunList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCYFunList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlCYFunList.DuiBackgroundRender.Radius = 8;
            this.pnlCYFunList.DuiBackgroundRender.RenderBorders = true;
            this.pnlCYFunList.Location = new System.Drawing.Point(0, 10);
            this.pnlCYFunList.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCYFunList.MinimumSize = new System.Drawing.Size(0, 200);
            this.pnlCYFunList.Name = "pnlCYFunList";
            this.pnlCYFunList.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlCYFunList.RightBottom")));
            this.pnlCYFunList.Size = new System.Drawing.Size(835, 338);
            this.pnlCYFunList.TabIndex = 7;
            // 
            // flowPnlCYFunList
            // 
            this.flowPnlCYFunList.AutoScroll = true;
            this.flowPnlCYFunList.BackColor = System.Drawing.Color.White;
            this.flowPnlCYFunList.BitmapCache = false;
            this.flowPnlCYFunList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowPnlCYFunList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.flowPnlCYFunList.DuiBackgroundRender.Radius = 8;
            this.flowPnlCYFunList.DuiBackgroundRender.RenderBorders = true;
            this.flowPnlCYFunList.Location = new System.Drawing.Point(0, 52);
            this.flowPnlCYFunList.Margin = new System.Windows.Forms.Padding(0);
            this.flowPnlCYFunList.Name = "flowPnlCYFunList";
            this.flowPnlCYFunList.RightBottom = ((System.Drawing.Image)(resources.GetObject("flowPnlCYFunList.RightBottom")));
            this.flowPnlCYFunList.Size = new System.Drawing.Size(835, 286);
            this.flowPnlCYFunList.TabIndex = 5;
            // 
            // pnlCYFunTitle
            // 
            this.pnlCYFunTitle.BackColor = System.Drawing.Color.White;
            this.pnlCYFunTitle.Controls.Add(this.btnAllCy);
            this.pnlCYFunTitle.Controls.Add(this.picCYFun);
            this.pnlCYFunTitle.Controls.Add(this.lblCYFunTitle);
            this.pnlCYFunTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCYFunTitle.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlCYFunTitle.DuiBackgroundRender.Radius = 8;
            this.pnlCYFunTitle.DuiBackgroundRender.RenderBorders = true;
            this.pnlCYFunTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlCYFunTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCYFunTitle.Name = "pnlCYFunTitle";
            this.pnlCYFunTitle.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlCYFunTitle.RightBottom")));
            this.pnlCYFunTitle.Size = new System.Drawing.Size(835, 52);
            this.pnlCYFunTitle.TabIndex = 3;
            // 
            // picCYFun
            // 
            this.picCYFun.BackgroundImage = TorveRex.Properties.Resources.ModuleIcon;
            this.picCYFun.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picCYFun.Image = null;
            this.picCYFun.Images = null;
            this.picCYFun.Location = new System.Drawing.Point(18, 14);
            this.picCYFun.Name = "picCYFun";
            this.picCYFun.Size = new System.Drawing.Size(24, 24);
            this.picCYFun.TabIndex = 6;
            // 
            // lblCYFunTitle
            // 
            this.lblCYFunTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCYFunTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblCYFunTitle.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblCYFunTitle.Location = new System.Drawing.Point(50, 14);
            this.lblCYFunTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblCYFunTitle.Name = "lblCYFunTitle";
            this.lblCYFunTitle.Size = new System.Drawing.Size(72, 24);
            this.lblCYFunTitle.TabIndex = 2;
            this.lblCYFunTitle.Text = "常用功能";
            this.lblCYFunTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCYFunTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // pnlRmServiceList
            // 
            this.pnlRmServiceList.BackColor = System.Drawing.Color.White;
            this.pnlRmServiceList.Controls.Add(this.newPnlRmService);
            this.pnlRmServiceList.Controls.Add(this.pnlRmServiceTitle);
            this.pnlRmServiceList.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRmServiceList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlRmServiceList.DuiBackgroundRender.Radius = 8;
            this.pnlRmServiceList.DuiBackgroundRender.RenderBorders = true;
            this.pnlRmServiceList.Location = new System.Drawing.Point(0, 527);
            this.pnlRmServiceList.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRmServiceList.MinimumSize = new System.Drawing.Size(0, 191);
            this.pnlRmServiceList.Name = "pnlRmServiceList";
            this.pnlRmServiceList.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlRmServiceList.RightBottom")));
            this.pnlRmServiceList.Size = new System.Drawing.Size(835, 191);
            this.pnlRmServiceList.TabIndex = 6;
            // 
            // newPnlRmService
            // 
            this.newPnlRmService.BackColor = System.Drawing.Color.White;
            this.newPnlRmService.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.newPnlRmService.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.newPnlRmService.DuiBackgroundRender.Radius = 8;
            this.newPnlRmService.DuiBackgroundRender.RenderBorders = true;
            this.newPnlRmService.Location = new System.Drawing.Point(0, 57);
            this.newPnlRmService.Margin = new System.Windows.Forms.Padding(0);
            this.newPnlRmService.Name = "newPnlRmService";
            this.newPnlRmService.Size = new System.Drawing.Size(835, 134);
            this.newPnlRmService.TabIndex = 5;
            // 
            // pnlRmServiceTitle
            // 
            this.pnlRmServiceTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlRmServiceTitle.BackColor = System.Drawing.Color.White;
            this.pnlRmServiceTitle.Controls.Add(this.btnAllRm);
            this.pnlRmServiceTitle.Controls.Add(this.picRmService);
            this.pnlRmServiceTitle.Controls.Add(this.lblRmServiceTitle);
            this.pnlRmServiceTitle.Location = new System.Drawing.Point(0, 5);
            this.pnlRmServiceTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRmServiceTitle.Name = "pnlRmServiceTitle";
            this.pnlRmServiceTitle.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlRmServiceTitle.RightBottom")));
            this.pnlRmServiceTitle.Size = new System.Drawing.Size(835, 52);
            this.pnlRmServiceTitle.TabIndex = 3;
            // 
            // picRmService
            // 
            this.picRmService.BackgroundImage = TorveRex.Properties.Resources.ModuleIcon;
            this.picRmService.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picRmService.Image = null;
            this.picRmService.Images = null;
            this.picRmService.Location = new System.Drawing.Point(18, 14);
            this.picRmService.Name = "picRmService";
            this.picRmService.Size = new System.Drawing.Size(24, 24);
            this.picRmService.TabIndex = 7;
            // 
            // lblRmServiceTitle
            // 
            this.lblRmServiceTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRmServiceTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblRmServiceTitle.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblRmServiceTitle.Location = new System.Drawing.Point(50, 14);
            this.lblRmServiceTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblRmServiceTitle.Name = "lblRmServiceTitle";
            this.lblRmServiceTitle.Size = new System.Drawing.Size(72, 24);
            this.lblRmServiceTitle.TabIndex = 2;
            this.lblRmServiceTitle.Text = "常用函";
            this.lblRmServiceTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRmServiceTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // pnlLogin
            // 
            this.pnlLogin.BackColor = System.Drawing.Color.Transparent;
            this.pnlLogin.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLogin.DuiBackgroundRender.BorderColor = System.Drawing.Color.Transparent;
            this.pnlLogin.Location = new System.Drawing.Point(0, 0);
            this.pnlLogin.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLogin.Name = "pnlLogin";
            this.pnlLogin.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLogin.RightBottom")));
            this.pnlLogin.Size = new System.Drawing.Size(835, 169);
            this.pnlLogin.TabIndex = 5;
            // 
            // pnlRight
            // 
            this.pnlRight.BackColor = System.Drawing.Color.FromArgb(228, 236, 244);
            this.pnlRight.Borders.AllWidth = 0;
            this.pnlRight.Borders.BottomWidth = 0;
            this.pnlRight.Borders.LeftWidth = 0;
            this.pnlRight.Borders.RightWidth = 0;
            this.pnlRight.Borders.TopWidth = 0;
            this.pnlRight.Controls.Add(this.pnlPrjList);
            this.pnlRight.Controls.Add(this.pnlSplit);
            this.pnlRight.Controls.Add(this.pnlBKList);
            this.pnlRight.Controls.Add(this.pnlLbt);
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlRight.DuiBackgroundRender.Radius = 8;
            this.pnlRight.Location = new System.Drawing.Point(845, 0);
            this.pnlRight.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlRight.RightBottom")));
            this.pnlRight.Size = new System.Drawing.Size(362, 718);
            this.pnlRight.TabIndex = 7;
            // 
            // pnlPrjList
            // 
            this.pnlPrjList.BackColor = System.Drawing.Color.White;
            this.pnlPrjList.Controls.Add(this.newPnlPrjList);
            this.pnlPrjList.Controls.Add(this.pnlPrjTitle);
            this.pnlPrjList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrjList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlPrjList.DuiBackgroundRender.Radius = 8;
            this.pnlPrjList.DuiBackgroundRender.RenderBorders = true;
            this.pnlPrjList.Location = new System.Drawing.Point(0, 492);
            this.pnlPrjList.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPrjList.MinimumSize = new System.Drawing.Size(0, 200);
            this.pnlPrjList.Name = "pnlPrjList";
            this.pnlPrjList.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlPrjList.RightBottom")));
            this.pnlPrjList.Size = new System.Drawing.Size(362, 226);
            this.pnlPrjList.TabIndex = 3;
            // 
            // newPnlPrjList
            // 
            this.newPnlPrjList.BackColor = System.Drawing.Color.White;
            this.newPnlPrjList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newPnlPrjList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.newPnlPrjList.DuiBackgroundRender.Radius = 8;
            this.newPnlPrjList.DuiBackgroundRender.RenderBorders = true;
            this.newPnlPrjList.Location = new System.Drawing.Point(0, 52);
            this.newPnlPrjList.Margin = new System.Windows.Forms.Padding(0);
            this.newPnlPrjList.Name = "newPnlPrjList";
            this.newPnlPrjList.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.newPnlPrjList.Size = new System.Drawing.Size(362, 174);
            this.newPnlPrjList.TabIndex = 5;
            // 
            // pnlPrjTitle
            // 
            this.pnlPrjTitle.BackColor = System.Drawing.Color.White;
            this.pnlPrjTitle.Controls.Add(this.picPrj);
            this.pnlPrjTitle.Controls.Add(this.flowPnlButtons);
            this.pnlPrjTitle.Controls.Add(this.lblPrjTitle);
            this.pnlPrjTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPrjTitle.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlPrjTitle.DuiBackgroundRender.Radius = 8;
            this.pnlPrjTitle.DuiBackgroundRender.RenderBorders = true;
            this.pnlPrjTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlPrjTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPrjTitle.Name = "pnlPrjTitle";
            this.pnlPrjTitle.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlPrjTitle.RightBottom")));
            this.pnlPrjTitle.Size = new System.Drawing.Size(362, 52);
            this.pnlPrjTitle.TabIndex = 4;
            // 
            // picPrj
            // 
            this.picPrj.BackgroundImage = TorveRex.Properties.Resources.ModuleIcon;
            this.picPrj.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picPrj.Image = null;
            this.picPrj.Images = null;
            this.picPrj.Location = new System.Drawing.Point(18, 14);
            this.picPrj.Name = "picPrj";
            this.picPrj.Size = new System.Drawing.Size(24, 24);
            this.picPrj.TabIndex = 15;
            // 
            // flowPnlButtons
            // 
            this.flowPnlButtons.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.flowPnlButtons.BackColor = System.Drawing.Color.Transparent;
            this.flowPnlButtons.BitmapCache = false;
            this.flowPnlButtons.Controls.Add(this.btnOpenPrj);
            this.flowPnlButtons.Controls.Add(this.btnNewPrj);
            this.flowPnlButtons.Location = new System.Drawing.Point(182, 14);
            this.flowPnlButtons.Name = "flowPnlButtons";
            this.flowPnlButtons.RightBottom = ((System.Drawing.Image)(resources.GetObject("flowPnlButtons.RightBottom")));
            this.flowPnlButtons.Size = new System.Drawing.Size(165, 30);
            this.flowPnlButtons.TabIndex = 14;
            // 
            // btnOpenPrj
            // 
            this.btnOpenPrj.ButtonBorderWidth = 1;
            this.btnOpenPrj.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpenPrj.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOpenPrj.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnOpenPrj.DuiBackgroundRender.Radius = 2;
            this.btnOpenPrj.DuiBackgroundRender.RenderBorders = true;
            this.btnOpenPrj.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnOpenPrj.ForeColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnOpenPrj.HoverColor = System.Drawing.Color.Empty;
            this.btnOpenPrj.HoverImage = null;
            this.btnOpenPrj.Image = TorveRex.Properties.Resources.btnOpenPrj;
            this.btnOpenPrj.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpenPrj.ImageOffset = new System.Drawing.Point(7, 1);
            this.btnOpenPrj.Location = new System.Drawing.Point(3, 3);
            this.btnOpenPrj.Name = "btnOpenPrj";
            this.btnOpenPrj.NormalImage = null;
            this.btnOpenPrj.PressColor = System.Drawing.Color.Empty;
            this.btnOpenPrj.PressedImage = null;
            this.btnOpenPrj.Radius = 0;
            this.btnOpenPrj.ShowButtonBorder = true;
            this.btnOpenPrj.Size = new System.Drawing.Size(76, 24);
            this.btnOpenPrj.TabIndex = 1;
            this.btnOpenPrj.Text = "打开文件";
            this.btnOpenPrj.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnOpenPrj.TextInnerPadding = new System.Windows.Forms.Padding(14, 1, 0, 0);
            this.btnOpenPrj.TextPadding = 0;
            this.btnOpenPrj.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnOpenPrj_MouseClick);
            // 
            // btnNewPrj
            // 
            this.btnNewPrj.BaseColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnNewPrj.ButtonBorderWidth = 1;
            this.btnNewPrj.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNewPrj.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnNewPrj.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnNewPrj.DuiBackgroundRender.Radius = 2;
            this.btnNewPrj.DuiBackgroundRender.RenderBorders = true;
            this.btnNewPrj.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnNewPrj.ForeColor = System.Drawing.Color.White;
            this.btnNewPrj.HoverColor = System.Drawing.Color.Empty;
            this.btnNewPrj.HoverImage = null;
            this.btnNewPrj.Image = TorveRex.Properties.Resources.btnAddPrj;
            this.btnNewPrj.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnNewPrj.ImageOffset = new System.Drawing.Point(7, 0);
            this.btnNewPrj.Location = new System.Drawing.Point(85, 3);
            this.btnNewPrj.Name = "btnNewPrj";
            this.btnNewPrj.NormalImage = null;
            this.btnNewPrj.PressColor = System.Drawing.Color.Empty;
            this.btnNewPrj.PressedImage = null;
            this.btnNewPrj.Radius = 0;
            this.btnNewPrj.ShowButtonBorder = true;
            this.btnNewPrj.Size = new System.Drawing.Size(76, 24);
            this.btnNewPrj.TabIndex = 0;
            this.btnNewPrj.Text = "新建文件";
            this.btnNewPrj.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNewPrj.TextInnerPadding = new System.Windows.Forms.Padding(14, 1, 0, 0);
            this.btnNewPrj.TextPadding = 0;
            this.btnNewPrj.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnNewPrj_MouseClick);
            // 
            // lblPrjTitle
            // 
            this.lblPrjTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPrjTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblPrjTitle.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblPrjTitle.Location = new System.Drawing.Point(50, 14);
            this.lblPrjTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblPrjTitle.Name = "lblPrjTitle";
            this.lblPrjTitle.Size = new System.Drawing.Size(72, 24);
            this.lblPrjTitle.TabIndex = 13;
            this.lblPrjTitle.Text = "最近文件";
            this.lblPrjTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPrjTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // pnlSplit
            // 
            this.pnlSplit.BackColor = System.Drawing.Color.Transparent;
            this.pnlSplit.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSplit.Location = new System.Drawing.Point(0, 482);
            this.pnlSplit.Name = "pnlSplit";
            this.pnlSplit.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlSplit.RightBottom")));
            this.pnlSplit.Size = new System.Drawing.Size(362, 10);
            this.pnlSplit.TabIndex = 4;
            this.pnlSplit.Text = "";
            // 
            // pnlBKList
            // 
            this.pnlBKList.BackColor = System.Drawing.Color.White;
            this.pnlBKList.Controls.Add(this.btnAllBk);
            this.pnlBKList.Controls.Add(this.picBkService);
            this.pnlBKList.Controls.Add(this.lblBKTitle);
            this.pnlBKList.Controls.Add(this.pnlBKInfo);
            this.pnlBKList.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBKList.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.pnlBKList.DuiBackgroundRender.Radius = 8;
            this.pnlBKList.DuiBackgroundRender.RenderBorders = true;
            this.pnlBKList.Location = new System.Drawing.Point(0, 241);
            this.pnlBKList.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBKList.Name = "pnlBKList";
            this.pnlBKList.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlBKList.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlBKList.RightBottom")));
            this.pnlBKList.Size = new System.Drawing.Size(362, 241);
            this.pnlBKList.TabIndex = 3;
            // 
            // picBkService
            // 
            this.picBkService.BackgroundImage = TorveRex.Properties.Resources.ModuleIcon;
            this.picBkService.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picBkService.Image = null;
            this.picBkService.Images = null;
            this.picBkService.Location = new System.Drawing.Point(17, 14);
            this.picBkService.Name = "picBkService";
            this.picBkService.Size = new System.Drawing.Size(24, 24);
            this.picBkService.TabIndex = 10;
            // 
            // lblBKTitle
            // 
            this.lblBKTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblBKTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblBKTitle.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblBKTitle.Location = new System.Drawing.Point(49, 14);
            this.lblBKTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblBKTitle.Name = "lblBKTitle";
            this.lblBKTitle.Size = new System.Drawing.Size(72, 24);
            this.lblBKTitle.TabIndex = 9;
            this.lblBKTitle.Text = "标前大家查";
            this.lblBKTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblBKTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // pnlBKInfo
            // 
            this.pnlBKInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlBKInfo.BackColor = System.Drawing.Color.White;
            this.pnlBKInfo.BackgroundImage = TorveRex.Properties.Resources.bqbkBg;
            this.pnlBKInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlBKInfo.Controls.Add(this.hlBqInfo);
            this.pnlBKInfo.Controls.Add(this.btnNext);
            this.pnlBKInfo.Controls.Add(this.btnPre);
            this.pnlBKInfo.Controls.Add(this.lblBqInfo);
            this.pnlBKInfo.Controls.Add(this.lblBqInfoTitle);
            this.pnlBKInfo.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(207, 234, 255);
            this.pnlBKInfo.DuiBackgroundRender.Radius = 8;
            this.pnlBKInfo.DuiBackgroundRender.RenderBorders = true;
            this.pnlBKInfo.Location = new System.Drawing.Point(20, 52);
            this.pnlBKInfo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBKInfo.Name = "pnlBKInfo";
            this.pnlBKInfo.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlBKInfo.RightBottom")));
            this.pnlBKInfo.Size = new System.Drawing.Size(322, 180);
            this.pnlBKInfo.TabIndex = 5;
            // 
            // hlBqInfo
            // 
            this.hlBqInfo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.hlBqInfo.AutoSize = false;
            this.hlBqInfo.BaseStylesheet = null;
            this.hlBqInfo.Location = new System.Drawing.Point(150, 155);
            this.hlBqInfo.Name = "hlBqInfo";
            this.hlBqInfo.Size = new System.Drawing.Size(21, 19);
            this.hlBqInfo.TabIndex = 6;
            this.hlBqInfo.Text = null;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnNext.AutoSize = false;
            this.btnNext.BackgroundImage = TorveRex.Properties.Resources.btnNext;
            this.btnNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNext.Location = new System.Drawing.Point(291, 156);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(16, 16);
            this.btnNext.TabIndex = 4;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPre
            // 
            this.btnPre.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnPre.AutoSize = false;
            this.btnPre.BackgroundImage = TorveRex.Properties.Resources.btnPre;
            this.btnPre.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPre.Location = new System.Drawing.Point(15, 156);
            this.btnPre.Name = "btnPre";
            this.btnPre.Size = new System.Drawing.Size(16, 16);
            this.btnPre.TabIndex = 3;
            this.btnPre.Click += new System.EventHandler(this.btnPre_Click);
            // 
            // lblBqInfo
            // 
            this.lblBqInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblBqInfo.AutoEllipsis = true;
            this.lblBqInfo.AutoSize = false;
            this.lblBqInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblBqInfo.Font = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblBqInfo.ForeColor = System.Drawing.Color.FromArgb(83, 85, 89);
            this.lblBqInfo.Location = new System.Drawing.Point(15, 40);
            this.lblBqInfo.Name = "lblBqInfo";
            this.lblBqInfo.Size = new System.Drawing.Size(292, 110);
            this.lblBqInfo.TabIndex = 1;
            this.lblBqInfo.TextInnerPadding = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.lblBqInfo.Click += new System.EventHandler(this.lblBqInfo_Click);
            // 
            // lblBqInfoTitle
            // 
            this.lblBqInfoTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblBqInfoTitle.AutoEllipsis = true;
            this.lblBqInfoTitle.AutoSize = false;
            this.lblBqInfoTitle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblBqInfoTitle.Font = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblBqInfoTitle.ForeColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.lblBqInfoTitle.Location = new System.Drawing.Point(15, 15);
            this.lblBqInfoTitle.Name = "lblBqInfoTitle";
            this.lblBqInfoTitle.Size = new System.Drawing.Size(292, 22);
            this.lblBqInfoTitle.TabIndex = 0;
            this.lblBqInfoTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblBqInfoTitle.Click += new System.EventHandler(this.lblBqInfo_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 60000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // HomeDeskCtlT7
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(241, 243, 247);
            this.Controls.Add(this.pnlMid);
            this.Controls.Add(this.pnlRight);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HomeDeskCtlT7";
            this.Size = new System.Drawing.Size(1207, 718);
            this.Load += new System.EventHandler(this.HomeDeskCtl_Load);
            this.SizeChanged += new System.EventHandler(this.HomeDeskCtl_SizeChanged);
            this.pnlLbt.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.pnlMid.ResumeLayout(false);
            this.panFunListBase.ResumeLayout(false);
            this.pnlCYFunList.ResumeLayout(false);
            this.pnlCYFunTitle.ResumeLayout(false);
            this.pnlCYFunTitle.PerformLayout();
            this.pnlRmServiceList.ResumeLayout(false);
            this.pnlRmServiceTitle.ResumeLayout(false);
            this.pnlRmServiceTitle.PerformLayout();
            this.pnlRight.ResumeLayout(false);
            this.pnlPrjList.ResumeLayout(false);
            this.pnlPrjTitle.ResumeLayout(false);
            this.pnlPrjTitle.PerformLayout();
            this.flowPnlButtons.ResumeLayout(false);
            this.pnlBKList.ResumeLayout(false);
            this.pnlBKList.PerformLayout();
            this.pnlBKInfo.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
