namespace NorvoBex.ALVELIO
{
    partial class DownloadTipsN
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblTip1;
        private System.Windows.Forms.Label lblTip2;
        private System.Windows.Forms.Label lblTip3;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTip1 = new System.Windows.Forms.Label();
            this.lblTip2 = new System.Windows.Forms.Label();
            this.lblTip3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTip1
            // 
            this.lblTip1.AutoSize = true;
            this.lblTip1.Font = new System.Drawing.Font("", 11F);
            this.lblTip1.Location = new System.Drawing.Point(4, 11);
            this.lblTip1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTip1.Name = "lblTip1";
            this.lblTip1.Size = new System.Drawing.Size(105, 36);
            this.lblTip1.TabIndex = 0;
            this.lblTip1.Text = "";
            // 
            // lblTip2
            // 
            this.lblTip2.AutoSize = true;
            this.lblTip2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblTip2.Font = new System.Drawing.Font("", 11F, System.Drawing.FontStyle.Underline);
            this.lblTip2.ForeColor = System.Drawing.Color.FromArgb(65, 152, 245);
            this.lblTip2.Location = new System.Drawing.Point(104, 11);
            this.lblTip2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTip2.Name = "lblTip2";
            this.lblTip2.Size = new System.Drawing.Size(238, 36);
            this.lblTip2.TabIndex = 1;
            this.lblTip2.Text = "";
            this.lblTip2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblTip2_MouseClick);
            // 
            // lblTip3
            // 
            this.lblTip3.AutoSize = true;
            this.lblTip3.Font = new System.Drawing.Font("", 11F);
            this.lblTip3.Location = new System.Drawing.Point(335, 11);
            this.lblTip3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTip3.Name = "lblTip3";
            this.lblTip3.Size = new System.Drawing.Size(75, 36);
            this.lblTip3.TabIndex = 2;
            this.lblTip3.Text = "";
            // 
            // DownloadTipsN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTip3);
            this.Controls.Add(this.lblTip2);
            this.Controls.Add(this.lblTip1);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "DownloadTipsN";
            this.Size = new System.Drawing.Size(424, 66);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
