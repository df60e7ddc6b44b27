namespace DalleRen
{
    partial class GetHuiYuanInfo
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.progressBar = new Alvorio.CtlSkin.EpProgressBar(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.btnOk = new Alvorio.CtlSkin.EpButton(this.components);
            this.btnClose = new Alvorio.CtlSkin.EpButton(this.components);
            this.panUserList = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lbInfo = new System.Windows.Forms.Label();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.lbInfo);
            this.mainPanel.Controls.Add(this.label2);
            this.mainPanel.Controls.Add(this.panUserList);
            this.mainPanel.Controls.Add(this.btnClose);
            this.mainPanel.Controls.Add(this.btnOk);
            this.mainPanel.Controls.Add(this.label1);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Size = new System.Drawing.Size(546, 141);
            // 
            // progressBar
            // 
            this.progressBar.Back = null;
            this.progressBar.BackColor = System.Drawing.Color.Transparent;
            this.progressBar.BarBack = null;
            this.progressBar.BarRadiusStyle = CCWin.SkinClass.RoundStyle.All;
            this.progressBar.ForeColor = System.Drawing.Color.Red;
            this.progressBar.FormatString = "";
            this.progressBar.Location = new System.Drawing.Point(18, 66);
            this.progressBar.Name = "progressBar";
            this.progressBar.RadiusStyle = CCWin.SkinClass.RoundStyle.All;
            this.progressBar.Size = new System.Drawing.Size(518, 13);
            this.progressBar.TabIndex = 0;
            this.progressBar.TrackBack = System.Drawing.Color.White;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(185, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "正在下载会员库信息，请稍候....";
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.btnOk.BaseColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.btnOk.BorderColor = System.Drawing.Color.Transparent;
            this.btnOk.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btnOk.DownBack = null;
            this.btnOk.DownBaseColor = System.Drawing.Color.FromArgb(240, 153, 75);
            this.btnOk.FadeGlow = false;
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOk.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOk.ForeColor = System.Drawing.Color.White;
            this.btnOk.IsDrawBorder = false;
            this.btnOk.IsDrawGlass = false;
            this.btnOk.Location = new System.Drawing.Point(178, 106);
            this.btnOk.MouseBack = null;
            this.btnOk.MouseBaseColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.btnOk.Name = "btnOk";
            this.btnOk.NormlBack = null;
            this.btnOk.Radius = 4;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确认";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.btnClose.BaseColor = System.Drawing.Color.LightSteelBlue;
            this.btnClose.BorderColor = System.Drawing.Color.Transparent;
            this.btnClose.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btnClose.DownBack = null;
            this.btnClose.DownBaseColor = System.Drawing.Color.FromArgb(240, 153, 75);
            this.btnClose.FadeGlow = false;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.IsDrawBorder = false;
            this.btnClose.IsDrawGlass = false;
            this.btnClose.Location = new System.Drawing.Point(303, 106);
            this.btnClose.MouseBack = null;
            this.btnClose.MouseBaseColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.btnClose.Name = "btnClose";
            this.btnClose.NormlBack = null;
            this.btnClose.Radius = 4;
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "取消";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panUserList
            // 
            this.panUserList.Location = new System.Drawing.Point(77, 10);
            this.panUserList.Name = "panUserList";
            this.panUserList.Size = new System.Drawing.Size(457, 49);
            this.panUserList.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(6, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 6;
            this.label2.Text = "身份类型：";
            // 
            // lbInfo
            // 
            this.lbInfo.AutoSize = true;
            this.lbInfo.Font = new System.Drawing.Font("宋体", 7.5F);
            this.lbInfo.ForeColor = System.Drawing.Color.FromArgb(102, 149, 223);
            this.lbInfo.Location = new System.Drawing.Point(256, 82);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new System.Drawing.Size(0, 10);
            this.lbInfo.TabIndex = 7;
            // 
            // GetHuiYuanInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.ClientSize = new System.Drawing.Size(554, 174);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetHuiYuanInfo";
            this.ShowInTaskbar = false;
            this.Text = "获取会员资料信息";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GetHuiYuanInfo_FormClosing);
            this.Load += new System.EventHandler(this.GetHuiYuanInfo_Load);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        protected Alvorio.CtlSkin.EpProgressBar progressBar;
        public System.Windows.Forms.Label label1;
        public Alvorio.CtlSkin.EpButton btnClose;
        public Alvorio.CtlSkin.EpButton btnOk;
        public System.Windows.Forms.Panel panUserList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbInfo;
    }
}
