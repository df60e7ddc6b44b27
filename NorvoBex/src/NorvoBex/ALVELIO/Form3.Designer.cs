namespace NorvoBex.ALVELIO
{
    partial class Form3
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTips = new System.Windows.Forms.Label();
            this.timer_GetRst = new System.Windows.Forms.Timer(this.components);
            this.timer_RefreshQR = new System.Windows.Forms.Timer(this.components);
            this.lbl_CurrentOper = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.PicImage = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbl_Tip1 = new System.Windows.Forms.Label();
            this.lbl_APPLink = new System.Windows.Forms.Label();
            this.lbl_Tip2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PicImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTips
            // 
            this.lblTips.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblTips.AutoSize = true;
            this.lblTips.BackColor = System.Drawing.Color.Transparent;
            this.lblTips.Font = new System.Drawing.Font("宋体", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTips.ForeColor = System.Drawing.Color.White;
            this.lblTips.Location = new System.Drawing.Point(133, 595);
            this.lblTips.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTips.Name = "lblTips";
            this.lblTips.Size = new System.Drawing.Size(297, 27);
            this.lblTips.TabIndex = 1;
            this.lblTips.Text = "请在{0}上点击确认按钮";
            this.lblTips.Visible = false;
            // 
            // timer_GetRst
            // 
            this.timer_GetRst.Interval = 5000;
            // 
            // timer_RefreshQR
            // 
            this.timer_RefreshQR.Interval = 60000;
            // 
            // lbl_CurrentOper
            // 
            this.lbl_CurrentOper.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lbl_CurrentOper.AutoSize = true;
            this.lbl_CurrentOper.BackColor = System.Drawing.Color.Transparent;
            this.lbl_CurrentOper.Font = new System.Drawing.Font("思源黑体 CN Bold", 17F, System.Drawing.FontStyle.Bold);
            this.lbl_CurrentOper.ForeColor = System.Drawing.Color.Black;
            this.lbl_CurrentOper.Location = new System.Drawing.Point(141, 31);
            this.lbl_CurrentOper.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_CurrentOper.Name = "lbl_CurrentOper";
            this.lbl_CurrentOper.Size = new System.Drawing.Size(530, 53);
            this.lbl_CurrentOper.TabIndex = 2;
            this.lbl_CurrentOper.Text = "正在进行的操作：获取证书信息";
            this.lbl_CurrentOper.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.PicImage);
            this.panel1.Location = new System.Drawing.Point(123, 191);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(307, 288);
            this.panel1.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.BackgroundImage = global::NorvoBex.Properties.Resources.btnRefresh;
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("黑体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.button1.Location = new System.Drawing.Point(103, 152);
            this.button1.Margin = new System.Windows.Forms.Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(107, 38);
            this.button1.TabIndex = 1;
            this.button1.Text = "点击刷新";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PicImage
            // 
            this.PicImage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.PicImage.BackColor = System.Drawing.Color.Transparent;
            this.PicImage.Image = global::NorvoBex.Properties.Resources.Refreshing;
            this.PicImage.Location = new System.Drawing.Point(13, 12);
            this.PicImage.Margin = new System.Windows.Forms.Padding(4);
            this.PicImage.Name = "PicImage";
            this.PicImage.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
            this.PicImage.Size = new System.Drawing.Size(280, 262);
            this.PicImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PicImage.TabIndex = 0;
            this.PicImage.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Image = global::NorvoBex.Properties.Resources.close2;
            this.pictureBox1.Location = new System.Drawing.Point(501, 17);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(37, 33);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.Form3_DoubleClick);
            // 
            // lbl_Tip1
            // 
            this.lbl_Tip1.AutoSize = true;
            this.lbl_Tip1.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Tip1.Font = new System.Drawing.Font("思源宋体 CN SemiBold", 14F, System.Drawing.FontStyle.Bold);
            this.lbl_Tip1.Location = new System.Drawing.Point(151, 557);
            this.lbl_Tip1.Name = "lbl_Tip1";
            this.lbl_Tip1.Size = new System.Drawing.Size(109, 43);
            this.lbl_Tip1.TabIndex = 5;
            this.lbl_Tip1.Text = "请使用";
            // 
            // lbl_APPLink
            // 
            this.lbl_APPLink.AutoSize = true;
            this.lbl_APPLink.BackColor = System.Drawing.Color.Transparent;
            this.lbl_APPLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbl_APPLink.Font = new System.Drawing.Font("思源宋体 CN SemiBold", 14F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            this.lbl_APPLink.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.lbl_APPLink.Location = new System.Drawing.Point(225, 557);
            this.lbl_APPLink.Name = "lbl_APPLink";
            this.lbl_APPLink.Size = new System.Drawing.Size(169, 43);
            this.lbl_APPLink.TabIndex = 6;
            this.lbl_APPLink.Text = "新点标证通";
            this.lbl_APPLink.Click += new System.EventHandler(this.lbl_APPLink_Click);
            // 
            // lbl_Tip2
            // 
            this.lbl_Tip2.AutoSize = true;
            this.lbl_Tip2.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Tip2.Font = new System.Drawing.Font("思源宋体 CN SemiBold", 14F, System.Drawing.FontStyle.Bold);
            this.lbl_Tip2.Location = new System.Drawing.Point(345, 557);
            this.lbl_Tip2.Name = "lbl_Tip2";
            this.lbl_Tip2.Size = new System.Drawing.Size(79, 43);
            this.lbl_Tip2.TabIndex = 7;
            this.lbl_Tip2.Text = "扫码";
            // 
            // Form3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Azure;
            this.BackgroundImage = global::NorvoBex.Properties.Resources.bztBackImg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(552, 631);
            this.Controls.Add(this.lbl_Tip2);
            this.Controls.Add(this.lbl_APPLink);
            this.Controls.Add(this.lbl_Tip1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lbl_CurrentOper);
            this.Controls.Add(this.lblTips);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form3";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Alvorio";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Azure;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form3_FormClosing);
            this.Load += new System.EventHandler(this.Form3_Load);
            this.Shown += new System.EventHandler(this.Form3_Shown);
            this.DoubleClick += new System.EventHandler(this.Form3_DoubleClick);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form3_KeyPress);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PicImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblTips;
        private System.Windows.Forms.Timer timer_GetRst;
        private System.Windows.Forms.Timer timer_RefreshQR;
        private System.Windows.Forms.Label lbl_CurrentOper;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox PicImage;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lbl_Tip1;
        private System.Windows.Forms.Label lbl_APPLink;
        private System.Windows.Forms.Label lbl_Tip2;
    }
}
