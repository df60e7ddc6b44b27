namespace RalreMex.Forms.Common
{
    partial class BaseForm
    {
        /// <summary>
        /// 跨线程设置单位名称
        /// </summary>
        private delegate void SetDWNameCallBack(string text);

        /// <summary>
        ///  必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Alvorio.QB.ZLGLSenDog5.callback ckFun = null;

        private DSkin.Controls.DSkinLabel lblTip;
        private DSkin.Controls.DSkinLabel lblMin;
        private DSkin.Controls.DSkinLabel lblClose;
        private DSkin.Controls.DSkinTableLayoutPanel dSkinTableLayoutPanel1;
        private DSkin.Controls.DSkinPanel panelTop;
        private DSkin.Controls.DSkinPanel panelDown;
        private DSkin.Controls.DSkinPanel panelTip;
        private DSkin.Controls.DSkinButton btnUpdate;
        private DSkin.Controls.DSkinButton btnAbout;
        private DSkin.Controls.DSkinButton btnSoftUpdate;
        private DSkin.Controls.DSkinPanel panelTitle;
        private DSkin.Controls.DSkinLabel lblMax;

        /// <summary>
        /// 资源回收
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.lblTip = new DSkin.Controls.DSkinLabel();
            this.lblMin = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.dSkinTableLayoutPanel1 = new DSkin.Controls.DSkinTableLayoutPanel();
            this.panelTop = new DSkin.Controls.DSkinPanel();
            this.panelTopMiddle = new DSkin.Controls.DSkinNewPanel();
            this.lblCXK = new DSkin.Controls.DSkinLabel();
            this.lblSWB = new DSkin.Controls.DSkinLabel();
            this.lblABYH = new DSkin.Controls.DSkinLabel();
            this.lblBSJC = new DSkin.Controls.DSkinLabel();
            this.lblBSZZ = new DSkin.Controls.DSkinLabel();
            this.panelTitle = new DSkin.Controls.DSkinPanel();
            this.panelDW = new DSkin.Controls.DSkinPanel();
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.lblDWName = new DSkin.Controls.DSkinLabel();
            this.lblTitleSplit = new DSkin.Controls.DSkinLabel();
            this.lblTitle = new DSkin.Controls.DSkinLabel();
            this.lblMax = new DSkin.Controls.DSkinLabel();
            this.panelDown = new DSkin.Controls.DSkinPanel();
            this.panelDownMiddle = new DSkin.Controls.DSkinNewPanel();
            this.lblSC = new DSkin.Controls.DSkinLabel();
            this.lblCourse = new DSkin.Controls.DSkinLabel();
            this.lblYS = new DSkin.Controls.DSkinLabel();
            this.lblZBInfo = new DSkin.Controls.DSkinLabel();
            this.lblZTB = new DSkin.Controls.DSkinLabel();
            this.panelTip = new DSkin.Controls.DSkinPanel();
            this.btnSoftUpdate = new DSkin.Controls.DSkinButton();
            this.btnUpdate = new DSkin.Controls.DSkinButton();
            this.btnAbout = new DSkin.Controls.DSkinButton();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.dSkinTableLayoutPanel1.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelTopMiddle.SuspendLayout();
            this.panelTitle.SuspendLayout();
            this.panelDW.SuspendLayout();
            this.panelDown.SuspendLayout();
            this.panelDownMiddle.SuspendLayout();
            this.panelTip.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTip
            // 
            this.lblTip.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lblTip.BackgroundImage")));
            this.lblTip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblTip.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblTip.Location = new System.Drawing.Point(1197, 12);
            this.lblTip.Margin = new System.Windows.Forms.Padding(0);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(30, 30);
            this.lblTip.TabIndex = 89;
            this.lblTip.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblTip_MouseClick);
            // 
            // lblMin
            // 
            this.lblMin.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lblMin.BackgroundImage")));
            this.lblMin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblMin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMin.Location = new System.Drawing.Point(1239, 12);
            this.lblMin.Margin = new System.Windows.Forms.Padding(0);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(30, 30);
            this.lblMin.TabIndex = 88;
            this.lblMin.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblMin_MouseClick);
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lblClose.BackgroundImage")));
            this.lblClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(1322, 12);
            this.lblClose.Margin = new System.Windows.Forms.Padding(0);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(30, 30);
            this.lblClose.TabIndex = 87;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // dSkinTableLayoutPanel1
            // 
            this.dSkinTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.dSkinTableLayoutPanel1.BitmapCache = false;
            this.dSkinTableLayoutPanel1.ColumnCount = 1;
            this.dSkinTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.dSkinTableLayoutPanel1.Controls.Add(this.panelTop, 0, 0);
            this.dSkinTableLayoutPanel1.Controls.Add(this.panelDown, 0, 1);
            this.dSkinTableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dSkinTableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.dSkinTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.dSkinTableLayoutPanel1.Name = "dSkinTableLayoutPanel1";
            this.dSkinTableLayoutPanel1.RightBottom = ((System.Drawing.Image)(resources.GetObject("dSkinTableLayoutPanel1.RightBottom")));
            this.dSkinTableLayoutPanel1.RowCount = 2;
            this.dSkinTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 55.99F));
            this.dSkinTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44.01F));
            this.dSkinTableLayoutPanel1.Size = new System.Drawing.Size(1366, 768);
            this.dSkinTableLayoutPanel1.TabIndex = 90;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.Transparent;
            this.panelTop.BackgroundImage = global::RalreMex.Properties.Resources.homeBanner;
            this.panelTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelTop.Controls.Add(this.panelTopMiddle);
            this.panelTop.Controls.Add(this.panelTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelTop.Name = "panelTop";
            this.panelTop.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelTop.RightBottom")));
            this.panelTop.Size = new System.Drawing.Size(1366, 430);
            this.panelTop.TabIndex = 0;
            // 
            // panelTopMiddle
            // 
            this.panelTopMiddle.BackColor = System.Drawing.Color.Transparent;
            this.panelTopMiddle.Controls.Add(this.lblCXK);
            this.panelTopMiddle.Controls.Add(this.lblSWB);
            this.panelTopMiddle.Controls.Add(this.lblABYH);
            this.panelTopMiddle.Controls.Add(this.lblBSJC);
            this.panelTopMiddle.Controls.Add(this.lblBSZZ);
            this.panelTopMiddle.Location = new System.Drawing.Point(0, 52);
            this.panelTopMiddle.Margin = new System.Windows.Forms.Padding(0);
            this.panelTopMiddle.Name = "panelTopMiddle";
            this.panelTopMiddle.Size = new System.Drawing.Size(1366, 378);
            this.panelTopMiddle.TabIndex = 92;
            // 
            // lblCXK
            // 
            this.lblCXK.AutoSize = false;
            this.lblCXK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lblCXK.BackgroundImage")));
            this.lblCXK.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblCXK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblCXK.Location = new System.Drawing.Point(1043, 29);
            this.lblCXK.Margin = new System.Windows.Forms.Padding(0);
            this.lblCXK.Name = "lblCXK";
            this.lblCXK.Size = new System.Drawing.Size(262, 325);
            this.lblCXK.TabIndex = 97;
            this.lblCXK.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblCXK_MouseClick);
            this.lblCXK.MouseLeave += new System.EventHandler(this.lblCXK_MouseLeave);
            this.lblCXK.MouseHover += new System.EventHandler(this.lblCXK_MouseHover);
            // 
            // lblSWB
            // 
            this.lblSWB.AutoSize = false;
            this.lblSWB.BackgroundImage = global::RalreMex.Properties.Resources.homeSWB;
            this.lblSWB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblSWB.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblSWB.Location = new System.Drawing.Point(63, 29);
            this.lblSWB.Margin = new System.Windows.Forms.Padding(0);
            this.lblSWB.Name = "lblSWB";
            this.lblSWB.Size = new System.Drawing.Size(262, 325);
            this.lblSWB.TabIndex = 96;
            this.lblSWB.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblSWB_MouseClick);
            this.lblSWB.MouseLeave += new System.EventHandler(this.lblSWB_MouseLeave);
            this.lblSWB.MouseHover += new System.EventHandler(this.lblSWB_MouseHover);
            // 
            // lblABYH
            // 
            this.lblABYH.AutoSize = false;
            this.lblABYH.BackgroundImage = global::RalreMex.Properties.Resources.homeABYH;
            this.lblABYH.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblABYH.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblABYH.Location = new System.Drawing.Point(553, 29);
            this.lblABYH.Margin = new System.Windows.Forms.Padding(0);
            this.lblABYH.Name = "lblABYH";
            this.lblABYH.Size = new System.Drawing.Size(262, 325);
            this.lblABYH.TabIndex = 95;
            this.lblABYH.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblABYH_MouseClick);
            this.lblABYH.MouseLeave += new System.EventHandler(this.lblABYH_MouseLeave);
            this.lblABYH.MouseHover += new System.EventHandler(this.lblABYH_MouseHover);
            // 
            // lblBSJC
            // 
            this.lblBSJC.AutoSize = false;
            this.lblBSJC.BackgroundImage = global::RalreMex.Properties.Resources.homeBSJC;
            this.lblBSJC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblBSJC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblBSJC.Location = new System.Drawing.Point(798, 29);
            this.lblBSJC.Margin = new System.Windows.Forms.Padding(0);
            this.lblBSJC.Name = "lblBSJC";
            this.lblBSJC.Size = new System.Drawing.Size(262, 325);
            this.lblBSJC.TabIndex = 94;
            this.lblBSJC.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblBSJC_MouseClick);
            this.lblBSJC.MouseLeave += new System.EventHandler(this.lblBSJC_MouseLeave);
            this.lblBSJC.MouseHover += new System.EventHandler(this.lblBSJC_MouseHover);
            // 
            // lblBSZZ
            // 
            this.lblBSZZ.AutoSize = false;
            this.lblBSZZ.BackgroundImage = global::RalreMex.Properties.Resources.homeBSZZ;
            this.lblBSZZ.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblBSZZ.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblBSZZ.Location = new System.Drawing.Point(308, 29);
            this.lblBSZZ.Margin = new System.Windows.Forms.Padding(0);
            this.lblBSZZ.Name = "lblBSZZ";
            this.lblBSZZ.Size = new System.Drawing.Size(262, 325);
            this.lblBSZZ.TabIndex = 93;
            this.lblBSZZ.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblBSZZ_MouseClick);
            this.lblBSZZ.MouseLeave += new System.EventHandler(this.lblBSZZ_MouseLeave);
            this.lblBSZZ.MouseHover += new System.EventHandler(this.lblBSZZ_MouseHover);
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = System.Drawing.Color.Transparent;
            this.panelTitle.Controls.Add(this.panelDW);
            this.panelTitle.Controls.Add(this.lblTitleSplit);
            this.panelTitle.Controls.Add(this.lblTitle);
            this.panelTitle.Controls.Add(this.lblMax);
            this.panelTitle.Controls.Add(this.lblTip);
            this.panelTitle.Controls.Add(this.lblClose);
            this.panelTitle.Controls.Add(this.lblMin);
            this.panelTitle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Margin = new System.Windows.Forms.Padding(0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelTitle.RightBottom")));
            this.panelTitle.Size = new System.Drawing.Size(1366, 52);
            this.panelTitle.TabIndex = 91;
            this.panelTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelTitle_MouseDown);
            // 
            // panelDW
            // 
            this.panelDW.BackColor = System.Drawing.Color.Transparent;
            this.panelDW.Controls.Add(this.lblSplit);
            this.panelDW.Controls.Add(this.lblDWName);
            this.panelDW.Location = new System.Drawing.Point(553, 0);
            this.panelDW.Margin = new System.Windows.Forms.Padding(0);
            this.panelDW.Name = "panelDW";
            this.panelDW.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelDW.RightBottom")));
            this.panelDW.Size = new System.Drawing.Size(642, 50);
            this.panelDW.TabIndex = 96;
            this.panelDW.Visible = false;
            // 
            // lblSplit
            // 
            this.lblSplit.AutoEllipsis = true;
            this.lblSplit.AutoSize = false;
            this.lblSplit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblSplit.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSplit.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 12F);
            this.lblSplit.ForeColor = System.Drawing.Color.White;
            this.lblSplit.Location = new System.Drawing.Point(626, 15);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(12, 24);
            this.lblSplit.TabIndex = 97;
            this.lblSplit.Text = "|";
            // 
            // lblDWName
            // 
            this.lblDWName.AutoEllipsis = true;
            this.lblDWName.AutoSize = false;
            this.lblDWName.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblDWName.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDWName.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 12F);
            this.lblDWName.ForeColor = System.Drawing.Color.White;
            this.lblDWName.Location = new System.Drawing.Point(12, 15);
            this.lblDWName.Margin = new System.Windows.Forms.Padding(0);
            this.lblDWName.Name = "lblDWName";
            this.lblDWName.Size = new System.Drawing.Size(614, 24);
            this.lblDWName.TabIndex = 94;
            this.lblDWName.Text = "示例单位名称";
            this.lblDWName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTitleSplit
            // 
            this.lblTitleSplit.AutoSize = false;
            this.lblTitleSplit.BackColor = System.Drawing.Color.FromArgb(94, 194, 254);
            this.lblTitleSplit.Location = new System.Drawing.Point(0, 51);
            this.lblTitleSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblTitleSplit.Name = "lblTitleSplit";
            this.lblTitleSplit.Size = new System.Drawing.Size(1366, 1);
            this.lblTitleSplit.TabIndex = 93;
            // 
            // lblTitle
            // 
            this.lblTitle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblTitle.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(16, 12);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(330, 35);
            this.lblTitle.TabIndex = 92;
            this.lblTitle.Text = "江苏建造验评";
            // 
            // lblMax
            // 
            this.lblMax.BackgroundImage = global::RalreMex.Properties.Resources.frmMax;
            this.lblMax.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblMax.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMax.Location = new System.Drawing.Point(1281, 12);
            this.lblMax.Margin = new System.Windows.Forms.Padding(0);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(30, 30);
            this.lblMax.TabIndex = 90;
            this.lblMax.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblMax_MouseClick);
            // 
            // panelDown
            // 
            this.panelDown.BackColor = System.Drawing.Color.White;
            this.panelDown.Controls.Add(this.panelDownMiddle);
            this.panelDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDown.Location = new System.Drawing.Point(0, 430);
            this.panelDown.Margin = new System.Windows.Forms.Padding(0);
            this.panelDown.Name = "panelDown";
            this.panelDown.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelDown.RightBottom")));
            this.panelDown.Size = new System.Drawing.Size(1366, 338);
            this.panelDown.TabIndex = 1;
            this.panelDown.Text = "dSkinPanel2";
            // 
            // panelDownMiddle
            // 
            this.panelDownMiddle.BackColor = System.Drawing.Color.Transparent;
            this.panelDownMiddle.Controls.Add(this.lblSC);
            this.panelDownMiddle.Controls.Add(this.lblCourse);
            this.panelDownMiddle.Controls.Add(this.lblYS);
            this.panelDownMiddle.Controls.Add(this.lblZBInfo);
            this.panelDownMiddle.Controls.Add(this.lblZTB);
            this.panelDownMiddle.Location = new System.Drawing.Point(0, 0);
            this.panelDownMiddle.Margin = new System.Windows.Forms.Padding(0);
            this.panelDownMiddle.Name = "panelDownMiddle";
            this.panelDownMiddle.Size = new System.Drawing.Size(1366, 338);
            this.panelDownMiddle.TabIndex = 0;
            // 
            // lblSC
            // 
            this.lblSC.AutoSize = false;
            this.lblSC.BackgroundImage = global::RalreMex.Properties.Resources.homeSC;
            this.lblSC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblSC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblSC.Location = new System.Drawing.Point(1048, 123);
            this.lblSC.Margin = new System.Windows.Forms.Padding(0);
            this.lblSC.Name = "lblSC";
            this.lblSC.Size = new System.Drawing.Size(236, 156);
            this.lblSC.TabIndex = 105;
            this.lblSC.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblSC_MouseClick);
            this.lblSC.MouseLeave += new System.EventHandler(this.lblSC_MouseLeave);
            this.lblSC.MouseHover += new System.EventHandler(this.lblSC_MouseHover);
            // 
            // lblCourse
            // 
            this.lblCourse.AutoSize = false;
            this.lblCourse.BackgroundImage = global::RalreMex.Properties.Resources.homeCourse;
            this.lblCourse.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblCourse.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblCourse.Location = new System.Drawing.Point(723, 123);
            this.lblCourse.Margin = new System.Windows.Forms.Padding(0);
            this.lblCourse.Name = "lblCourse";
            this.lblCourse.Size = new System.Drawing.Size(236, 156);
            this.lblCourse.TabIndex = 103;
            this.lblCourse.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblCourse_MouseClick);
            this.lblCourse.MouseLeave += new System.EventHandler(this.lblCourse_MouseLeave);
            this.lblCourse.MouseHover += new System.EventHandler(this.lblCourse_MouseHover);
            // 
            // lblYS
            // 
            this.lblYS.AutoSize = false;
            this.lblYS.BackgroundImage = global::RalreMex.Properties.Resources.homeYS;
            this.lblYS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblYS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblYS.Location = new System.Drawing.Point(396, 123);
            this.lblYS.Margin = new System.Windows.Forms.Padding(0);
            this.lblYS.Name = "lblYS";
            this.lblYS.Size = new System.Drawing.Size(236, 156);
            this.lblYS.TabIndex = 102;
            this.lblYS.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblYS_MouseClick);
            this.lblYS.MouseLeave += new System.EventHandler(this.lblYS_MouseLeave);
            this.lblYS.MouseHover += new System.EventHandler(this.lblYS_MouseHover);
            // 
            // lblZBInfo
            // 
            this.lblZBInfo.AutoSize = false;
            this.lblZBInfo.BackgroundImage = global::RalreMex.Properties.Resources.homeZBInfo;
            this.lblZBInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblZBInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblZBInfo.Location = new System.Drawing.Point(77, 123);
            this.lblZBInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblZBInfo.Name = "lblZBInfo";
            this.lblZBInfo.Size = new System.Drawing.Size(236, 156);
            this.lblZBInfo.TabIndex = 101;
            this.lblZBInfo.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblZBInfo_MouseClick);
            this.lblZBInfo.MouseLeave += new System.EventHandler(this.lblZBInfo_MouseLeave);
            this.lblZBInfo.MouseHover += new System.EventHandler(this.lblZBInfo_MouseHover);
            // 
            // lblZTB
            // 
            this.lblZTB.AutoSize = false;
            this.lblZTB.BackgroundImage = global::RalreMex.Properties.Resources.homeZTB;
            this.lblZTB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.lblZTB.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblZTB.Location = new System.Drawing.Point(520, 35);
            this.lblZTB.Margin = new System.Windows.Forms.Padding(0);
            this.lblZTB.Name = "lblZTB";
            this.lblZTB.Size = new System.Drawing.Size(326, 52);
            this.lblZTB.TabIndex = 100;
            // 
            // panelTip
            // 
            this.panelTip.BackColor = System.Drawing.Color.White;
            this.panelTip.Borders.AllWidth = 0;
            this.panelTip.Borders.BottomWidth = 0;
            this.panelTip.Borders.LeftWidth = 0;
            this.panelTip.Borders.RightWidth = 0;
            this.panelTip.Borders.TopWidth = 0;
            this.panelTip.Controls.Add(this.btnSoftUpdate);
            this.panelTip.Controls.Add(this.btnUpdate);
            this.panelTip.Controls.Add(this.btnAbout);
            this.panelTip.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.panelTip.DuiBackgroundRender.Radius = 3;
            this.panelTip.DuiBackgroundRender.RenderBorders = true;
            this.panelTip.Location = new System.Drawing.Point(1194, 44);
            this.panelTip.Margin = new System.Windows.Forms.Padding(0);
            this.panelTip.Name = "panelTip";
            this.panelTip.RightBottom = null;
            this.panelTip.Size = new System.Drawing.Size(115, 84);
            this.panelTip.TabIndex = 90;
            this.panelTip.Visible = false;
            // 
            // btnSoftUpdate
            // 
            this.btnSoftUpdate.AdaptImage = true;
            this.btnSoftUpdate.BaseColor = System.Drawing.Color.White;
            this.btnSoftUpdate.ButtonBorderColor = System.Drawing.Color.Gray;
            this.btnSoftUpdate.ButtonBorderWidth = 0;
            this.btnSoftUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSoftUpdate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSoftUpdate.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnSoftUpdate.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.btnSoftUpdate.HoverColor = System.Drawing.Color.Empty;
            this.btnSoftUpdate.HoverImage = null;
            this.btnSoftUpdate.Image = global::RalreMex.Properties.Resources.suo;
            this.btnSoftUpdate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSoftUpdate.ImageOffset = new System.Drawing.Point(10, 0);
            this.btnSoftUpdate.IsPureColor = true;
            this.btnSoftUpdate.Location = new System.Drawing.Point(0, 28);
            this.btnSoftUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.btnSoftUpdate.Name = "btnSoftUpdate";
            this.btnSoftUpdate.NormalImage = null;
            this.btnSoftUpdate.PressColor = System.Drawing.Color.FromArgb(229, 240, 255);
            this.btnSoftUpdate.PressedImage = null;
            this.btnSoftUpdate.Radius = 0;
            this.btnSoftUpdate.ShowButtonBorder = true;
            this.btnSoftUpdate.Size = new System.Drawing.Size(115, 27);
            this.btnSoftUpdate.TabIndex = 84;
            this.btnSoftUpdate.Text = "软件锁更新";
            this.btnSoftUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnSoftUpdate.TextInnerPadding = new System.Windows.Forms.Padding(18, 0, 0, 0);
            this.btnSoftUpdate.TextPadding = 0;
            this.btnSoftUpdate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnSoftUpdate_MouseClick);
            this.btnSoftUpdate.MouseLeave += new System.EventHandler(this.btnSoftUpdate_MouseLeave);
            this.btnSoftUpdate.MouseHover += new System.EventHandler(this.btnSoftUpdate_MouseHover);
            // 
            // btnUpdate
            // 
            this.btnUpdate.AdaptImage = true;
            this.btnUpdate.BaseColor = System.Drawing.Color.White;
            this.btnUpdate.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnUpdate.ButtonBorderWidth = 0;
            this.btnUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnUpdate.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnUpdate.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.btnUpdate.HoverColor = System.Drawing.Color.Empty;
            this.btnUpdate.HoverImage = null;
            this.btnUpdate.Image = global::RalreMex.Properties.Resources.refresh;
            this.btnUpdate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUpdate.ImageOffset = new System.Drawing.Point(10, 0);
            this.btnUpdate.IsPureColor = true;
            this.btnUpdate.Location = new System.Drawing.Point(0, 1);
            this.btnUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.NormalImage = null;
            this.btnUpdate.PressColor = System.Drawing.Color.FromArgb(229, 240, 255);
            this.btnUpdate.PressedImage = null;
            this.btnUpdate.Radius = 0;
            this.btnUpdate.ShowButtonBorder = true;
            this.btnUpdate.Size = new System.Drawing.Size(115, 27);
            this.btnUpdate.TabIndex = 82;
            this.btnUpdate.Text = "更新";
            this.btnUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnUpdate.TextInnerPadding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnUpdate.TextPadding = 0;
            this.btnUpdate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnUpdate_MouseClick);
            this.btnUpdate.MouseLeave += new System.EventHandler(this.btnUpdate_MouseLeave);
            this.btnUpdate.MouseHover += new System.EventHandler(this.btnUpdate_MouseHover);
            // 
            // btnAbout
            // 
            this.btnAbout.AdaptImage = true;
            this.btnAbout.BaseColor = System.Drawing.Color.White;
            this.btnAbout.ButtonBorderColor = System.Drawing.Color.Gray;
            this.btnAbout.ButtonBorderWidth = 0;
            this.btnAbout.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAbout.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAbout.Font = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnAbout.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.btnAbout.HoverColor = System.Drawing.Color.Empty;
            this.btnAbout.HoverImage = null;
            this.btnAbout.Image = global::RalreMex.Properties.Resources.about;
            this.btnAbout.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAbout.ImageOffset = new System.Drawing.Point(10, 0);
            this.btnAbout.IsPureColor = true;
            this.btnAbout.Location = new System.Drawing.Point(0, 55);
            this.btnAbout.Margin = new System.Windows.Forms.Padding(0);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.NormalImage = null;
            this.btnAbout.PressColor = System.Drawing.Color.FromArgb(229, 240, 255);
            this.btnAbout.PressedImage = null;
            this.btnAbout.Radius = 0;
            this.btnAbout.ShowButtonBorder = true;
            this.btnAbout.Size = new System.Drawing.Size(115, 27);
            this.btnAbout.TabIndex = 83;
            this.btnAbout.Text = "关于";
            this.btnAbout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnAbout.TextInnerPadding = new System.Windows.Forms.Padding(-26, 0, 0, 0);
            this.btnAbout.TextPadding = 0;
            this.btnAbout.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnAbout_MouseClick);
            this.btnAbout.MouseLeave += new System.EventHandler(this.btnAbout_MouseLeave);
            this.btnAbout.MouseHover += new System.EventHandler(this.btnAbout_MouseHover);
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.BackColor = System.Drawing.Color.White;
            this.dSkinToolTip1.Border = System.Drawing.Color.Transparent;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.Opacity = ((double)(0.9));
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.dSkinToolTip1.TipFore = System.Drawing.Color.FromArgb(102, 102, 102);
            this.dSkinToolTip1.TitleFore = System.Drawing.Color.FromArgb(102, 102, 102);
            // 
            // BaseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.BorderColor = System.Drawing.Color.White;
            this.BorderWidth = 0;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.White;
            this.CaptionFont = new System.Drawing.Font(Alvorio.QB.QingBiaoModel.GlobalQingBiao.commonInfo.font, 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((byte)(134)));
            this.CaptionHeight = 4;
            this.CaptionOffset = new System.Drawing.Point(10, 3);
            this.CaptionShowMode = DSkin.TextShowModes.Text;
            this.ClientSize = new System.Drawing.Size(1366, 768);
            this.Controls.Add(this.panelTip);
            this.Controls.Add(this.dSkinTableLayoutPanel1);
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BaseForm";
            this.Padding = new System.Windows.Forms.Padding(-5);
            this.ShadowColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.ShadowWidth = 5;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "江苏建造验评检测平台";
            this.Load += new System.EventHandler(this.BaseForm_Load);
            this.Shown += new System.EventHandler(this.BaseForm_Shown);
            this.SizeChanged += new System.EventHandler(this.BaseForm_SizeChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelTitle_MouseDown);
            this.dSkinTableLayoutPanel1.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTopMiddle.ResumeLayout(false);
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            this.panelDW.ResumeLayout(false);
            this.panelDown.ResumeLayout(false);
            this.panelDownMiddle.ResumeLayout(false);
            this.panelTip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private DSkin.Controls.DSkinLabel lblTitle;
        private DSkin.Controls.DSkinNewPanel panelTopMiddle;
        private DSkin.Controls.DSkinLabel lblABYH;
        private DSkin.Controls.DSkinLabel lblBSJC;
        private DSkin.Controls.DSkinLabel lblBSZZ;
        private DSkin.Controls.DSkinNewPanel panelDownMiddle;
        private DSkin.Controls.DSkinLabel lblZTB;
        private DSkin.Controls.DSkinLabel lblZBInfo;
        private DSkin.Controls.DSkinLabel lblSC;
        private DSkin.Controls.DSkinLabel lblCourse;
        private DSkin.Controls.DSkinLabel lblYS;
        private DSkin.Controls.DSkinLabel lblTitleSplit;
        private DSkin.Controls.DSkinToolTip dSkinToolTip1;
        private DSkin.Controls.DSkinLabel lblCXK;
        private DSkin.Controls.DSkinLabel lblSWB;
        private DSkin.Controls.DSkinLabel lblDWName;
        private DSkin.Controls.DSkinPanel panelDW;
        private DSkin.Controls.DSkinLabel lblSplit;
    }
}
