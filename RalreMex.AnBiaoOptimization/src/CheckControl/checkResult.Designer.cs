namespace RalreMex.AnBiaoOptimization.CheckControl
{
    partial class checkResult
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(checkResult));
            this.panCheckList = new DSkin.Controls.DSkinPanel();
            this.lbCheckList = new DSkin.Controls.DSkinListBox();
            this.panMiddleBase = new DSkin.Controls.DSkinPanel();
            this.picKFXQ = new DSkin.Controls.DSkinPictureBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblRequirement = new DSkin.Controls.DSkinLabel();
            this.picRequirement = new DSkin.Controls.DSkinPictureBox();
            this.panTopBase = new DSkin.Controls.DSkinPanel();
            this.panelbtn = new DSkin.Controls.DSkinPanel();
            this.btnOptimize = new DSkin.Controls.DSkinButton();
            this.btnExportWord = new DSkin.Controls.DSkinButton();
            this.lblErrorCount = new System.Windows.Forms.Label();
            this.lblCheckInfo = new System.Windows.Forms.Label();
            this.picSearch = new DSkin.Controls.DSkinPictureBox();
            this.btnOpenWord = new DSkin.Controls.DSkinButton();
            this.lblFinish = new System.Windows.Forms.Label();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.panCheckList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbCheckList)).BeginInit();
            this.panMiddleBase.SuspendLayout();
            this.panTopBase.SuspendLayout();
            this.panelbtn.SuspendLayout();
            this.SuspendLayout();
            // 
            // panCheckList
            // 
            this.panCheckList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panCheckList.BackColor = System.Drawing.Color.Transparent;
            this.panCheckList.Controls.Add(this.lbCheckList);
            this.panCheckList.Location = new System.Drawing.Point(16, 157);
            this.panCheckList.Name = "panCheckList";
            this.panCheckList.RightBottom = ((System.Drawing.Image)(resources.GetObject("panCheckList.RightBottom")));
            this.panCheckList.Size = new System.Drawing.Size(898, 468);
            this.panCheckList.TabIndex = 129;
            this.panCheckList.Text = "panel_middle";
            // 
            // lbCheckList
            // 
            this.lbCheckList.BackColor = System.Drawing.Color.Transparent;
            this.lbCheckList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCheckList.Location = new System.Drawing.Point(0, 0);
            this.lbCheckList.Name = "lbCheckList";
            this.lbCheckList.ScrollBarWidth = 12;
            this.lbCheckList.Size = new System.Drawing.Size(898, 468);
            this.lbCheckList.SmoothScroll = true;
            this.lbCheckList.TabIndex = 0;
            this.lbCheckList.Value = 0D;
            // 
            // panMiddleBase
            // 
            this.panMiddleBase.BackColor = System.Drawing.Color.Transparent;
            this.panMiddleBase.Controls.Add(this.picKFXQ);
            this.panMiddleBase.Controls.Add(this.lblNote);
            this.panMiddleBase.Controls.Add(this.lblCount);
            this.panMiddleBase.Controls.Add(this.lblRequirement);
            this.panMiddleBase.Controls.Add(this.picRequirement);
            this.panMiddleBase.Location = new System.Drawing.Point(0, 101);
            this.panMiddleBase.Name = "panMiddleBase";
            this.panMiddleBase.RightBottom = ((System.Drawing.Image)(resources.GetObject("panMiddleBase.RightBottom")));
            this.panMiddleBase.Size = new System.Drawing.Size(930, 56);
            this.panMiddleBase.TabIndex = 128;
            this.panMiddleBase.Text = "panel_middle";
            // 
            // picKFXQ
            // 
            this.picKFXQ.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picKFXQ.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picKFXQ.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.kfxq;
            this.picKFXQ.Images = new System.Drawing.Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.kfxq};
            this.picKFXQ.Location = new System.Drawing.Point(863, 5);
            this.picKFXQ.Margin = new System.Windows.Forms.Padding(0);
            this.picKFXQ.Name = "picKFXQ";
            this.picKFXQ.Size = new System.Drawing.Size(60, 45);
            this.picKFXQ.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picKFXQ.TabIndex = 86;
            this.picKFXQ.Tag = "";
            this.dSkinToolTip1.SetToolTip(this.picKFXQ, "开发商品房销售许可证网上办理系统");
            this.picKFXQ.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picKFXQ_MouseClick);
            // 
            // lblNote
            // 
            this.lblNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNote.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblNote.ForeColor = System.Drawing.Color.Red;
            this.lblNote.Location = new System.Drawing.Point(233, 19);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(634, 20);
            this.lblNote.TabIndex = 85;
            this.lblNote.Text = "注：此检测系统之系数，以当年度定额征费时系数为准";
            this.lblNote.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCount
            // 
            this.lblCount.AutoSize = true;
            this.lblCount.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.lblCount.Location = new System.Drawing.Point(140, 19);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(49, 20);
            this.lblCount.TabIndex = 84;
            this.lblCount.Text = "(20项)";
            // 
            // lblRequirement
            // 
            this.lblRequirement.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblRequirement.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(106)))), ((int)(((byte)(175)))));
            this.lblRequirement.Location = new System.Drawing.Point(64, 18);
            this.lblRequirement.Name = "lblRequirement";
            this.lblRequirement.Size = new System.Drawing.Size(72, 24);
            this.lblRequirement.TabIndex = 1;
            this.lblRequirement.Text = "校验内容";
            // 
            // picRequirement
            // 
            this.picRequirement.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.requirement;
            this.picRequirement.Images = new System.Drawing.Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.requirement};
            this.picRequirement.Location = new System.Drawing.Point(40, 19);
            this.picRequirement.Name = "picRequirement";
            this.picRequirement.Size = new System.Drawing.Size(18, 20);
            this.picRequirement.TabIndex = 0;
            this.picRequirement.Text = "dSkinPictureBox1";
            // 
            // panTopBase
            // 
            this.panTopBase.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(255)))));
            this.panTopBase.Controls.Add(this.panelbtn);
            this.panTopBase.Controls.Add(this.lblErrorCount);
            this.panTopBase.Controls.Add(this.lblCheckInfo);
            this.panTopBase.Controls.Add(this.picSearch);
            this.panTopBase.Controls.Add(this.btnOpenWord);
            this.panTopBase.Controls.Add(this.lblFinish);
            this.panTopBase.Location = new System.Drawing.Point(0, 0);
            this.panTopBase.Name = "panTopBase";
            this.panTopBase.RightBottom = ((System.Drawing.Image)(resources.GetObject("panTopBase.RightBottom")));
            this.panTopBase.Size = new System.Drawing.Size(930, 101);
            this.panTopBase.TabIndex = 127;
            // 
            // panelbtn
            // 
            this.panelbtn.BackColor = System.Drawing.Color.Transparent;
            this.panelbtn.Controls.Add(this.btnOptimize);
            this.panelbtn.Controls.Add(this.btnExportWord);
            this.panelbtn.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelbtn.Location = new System.Drawing.Point(626, 0);
            this.panelbtn.Name = "panelbtn";
            this.panelbtn.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelbtn.RightBottom")));
            this.panelbtn.Size = new System.Drawing.Size(304, 101);
            this.panelbtn.TabIndex = 128;
            this.panelbtn.Text = "dSkinPanel2";
            // 
            // btnOptimize
            // 
            this.btnOptimize.AdaptImage = true;
            this.btnOptimize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOptimize.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(157)))), ((int)(((byte)(31)))));
            this.btnOptimize.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnOptimize.ButtonBorderWidth = 0;
            this.btnOptimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOptimize.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOptimize.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnOptimize.ForeColor = System.Drawing.Color.White;
            this.btnOptimize.HoverColor = System.Drawing.Color.Empty;
            this.btnOptimize.HoverImage = null;
            this.btnOptimize.IsPureColor = true;
            this.btnOptimize.Location = new System.Drawing.Point(2, 30);
            this.btnOptimize.Margin = new System.Windows.Forms.Padding(0);
            this.btnOptimize.Name = "btnOptimize";
            this.btnOptimize.NormalImage = null;
            this.btnOptimize.PressColor = System.Drawing.Color.Empty;
            this.btnOptimize.PressedImage = null;
            this.btnOptimize.Radius = 3;
            this.btnOptimize.ShowButtonBorder = false;
            this.btnOptimize.Size = new System.Drawing.Size(130, 42);
            this.btnOptimize.TabIndex = 127;
            this.btnOptimize.Text = "生成校验报表";
            this.btnOptimize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnOptimize.TextPadding = 0;
            this.btnOptimize.Click += new System.EventHandler(this.btnOptimize_Click);
            // 
            // btnExportWord
            // 
            this.btnExportWord.AdaptImage = true;
            this.btnExportWord.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportWord.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.btnExportWord.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnExportWord.ButtonBorderWidth = 0;
            this.btnExportWord.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExportWord.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnExportWord.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnExportWord.ForeColor = System.Drawing.Color.White;
            this.btnExportWord.HoverColor = System.Drawing.Color.Empty;
            this.btnExportWord.HoverImage = null;
            this.btnExportWord.IsPureColor = true;
            this.btnExportWord.Location = new System.Drawing.Point(152, 30);
            this.btnExportWord.Margin = new System.Windows.Forms.Padding(0);
            this.btnExportWord.Name = "btnExportWord";
            this.btnExportWord.NormalImage = null;
            this.btnExportWord.PressColor = System.Drawing.Color.Empty;
            this.btnExportWord.PressedImage = null;
            this.btnExportWord.Radius = 3;
            this.btnExportWord.ShowButtonBorder = false;
            this.btnExportWord.Size = new System.Drawing.Size(130, 42);
            this.btnExportWord.TabIndex = 125;
            this.btnExportWord.Text = "完整测算书";
            this.btnExportWord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnExportWord.TextPadding = 0;
            this.btnExportWord.Click += new System.EventHandler(this.btnExportWord_Click);
            // 
            // lblErrorCount
            // 
            this.lblErrorCount.AutoSize = true;
            this.lblErrorCount.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblErrorCount.ForeColor = System.Drawing.Color.Red;
            this.lblErrorCount.Location = new System.Drawing.Point(123, 53);
            this.lblErrorCount.Name = "lblErrorCount";
            this.lblErrorCount.Size = new System.Drawing.Size(0, 22);
            this.lblErrorCount.TabIndex = 126;
            // 
            // lblCheckInfo
            // 
            this.lblCheckInfo.AutoSize = true;
            this.lblCheckInfo.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCheckInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.lblCheckInfo.Location = new System.Drawing.Point(102, 54);
            this.lblCheckInfo.Name = "lblCheckInfo";
            this.lblCheckInfo.Size = new System.Drawing.Size(175, 20);
            this.lblCheckInfo.TabIndex = 83;
            this.lblCheckInfo.Text = "请核验7项内容是否正确";
            // 
            // picSearch
            // 
            this.picSearch.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.search;
            this.picSearch.Images = new System.Drawing.Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.search};
            this.picSearch.Location = new System.Drawing.Point(37, 26);
            this.picSearch.Name = "picSearch";
            this.picSearch.Size = new System.Drawing.Size(49, 49);
            this.picSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picSearch.TabIndex = 82;
            this.picSearch.Text = "searching";
            // 
            // btnOpenWord
            // 
            this.btnOpenWord.AdaptImage = true;
            this.btnOpenWord.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.btnOpenWord.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnOpenWord.ButtonBorderWidth = 0;
            this.btnOpenWord.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpenWord.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOpenWord.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnOpenWord.ForeColor = System.Drawing.Color.White;
            this.btnOpenWord.HoverColor = System.Drawing.Color.Empty;
            this.btnOpenWord.HoverImage = null;
            this.btnOpenWord.IsPureColor = true;
            this.btnOpenWord.Location = new System.Drawing.Point(626, 30);
            this.btnOpenWord.Margin = new System.Windows.Forms.Padding(0);
            this.btnOpenWord.Name = "btnOpenWord";
            this.btnOpenWord.NormalImage = null;
            this.btnOpenWord.PressColor = System.Drawing.Color.Empty;
            this.btnOpenWord.PressedImage = null;
            this.btnOpenWord.Radius = 3;
            this.btnOpenWord.ShowButtonBorder = false;
            this.btnOpenWord.Size = new System.Drawing.Size(130, 42);
            this.btnOpenWord.TabIndex = 124;
            this.btnOpenWord.Text = "筑龙床位书";
            this.btnOpenWord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnOpenWord.TextPadding = 0;
            this.btnOpenWord.Visible = false;
            // 
            // lblFinish
            // 
            this.lblFinish.AutoSize = true;
            this.lblFinish.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblFinish.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.lblFinish.Location = new System.Drawing.Point(102, 25);
            this.lblFinish.Name = "lblFinish";
            this.lblFinish.Size = new System.Drawing.Size(130, 24);
            this.lblFinish.TabIndex = 81;
            this.lblFinish.Text = "校验进行中...";
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // checkResult
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panCheckList);
            this.Controls.Add(this.panMiddleBase);
            this.Controls.Add(this.panTopBase);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "checkResult";
            this.Size = new System.Drawing.Size(930, 644);
            this.Load += new System.EventHandler(this.checkResult_Load);
            this.panCheckList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbCheckList)).EndInit();
            this.panMiddleBase.ResumeLayout(false);
            this.panMiddleBase.PerformLayout();
            this.panTopBase.ResumeLayout(false);
            this.panTopBase.PerformLayout();
            this.panelbtn.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DSkin.Controls.DSkinPanel panTopBase;
        private DSkin.Controls.DSkinButton btnOptimize;
        private System.Windows.Forms.Label lblErrorCount;
        private System.Windows.Forms.Label lblCheckInfo;
        private DSkin.Controls.DSkinButton btnExportWord;
        private DSkin.Controls.DSkinPictureBox picSearch;
        private DSkin.Controls.DSkinButton btnOpenWord;
        private System.Windows.Forms.Label lblFinish;
        private DSkin.Controls.DSkinPanel panMiddleBase;
        private System.Windows.Forms.Label lblCount;
        private DSkin.Controls.DSkinLabel lblRequirement;
        private DSkin.Controls.DSkinPictureBox picRequirement;
        private DSkin.Controls.DSkinPanel panCheckList;
        private DSkin.Controls.DSkinListBox lbCheckList;
        private DSkin.Controls.DSkinPanel panelbtn;
        private System.Windows.Forms.Label lblNote;
        private DSkin.Controls.DSkinPictureBox picKFXQ;
        private DSkin.Controls.DSkinToolTip dSkinToolTip1;


    }
}
