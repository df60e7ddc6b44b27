namespace LorroLin
{
    partial class TipControl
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

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.panBase = new System.Windows.Forms.Panel();
            this.linkCopy = new System.Windows.Forms.LinkLabel();
            this.lblTip = new System.Windows.Forms.Label();
            this.panBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // panBase
            // 
            this.panBase.BackColor = System.Drawing.Color.White;
            this.panBase.Controls.Add(this.linkCopy);
            this.panBase.Controls.Add(this.lblTip);
            this.panBase.Location = new System.Drawing.Point(117, 10);
            this.panBase.Margin = new System.Windows.Forms.Padding(0);
            this.panBase.Name = "panBase";
            this.panBase.Size = new System.Drawing.Size(395, 27);
            this.panBase.TabIndex = 0;
            // 
            // linkCopy
            // 
            this.linkCopy.AutoSize = true;
            this.linkCopy.BackColor = System.Drawing.Color.White;
            this.linkCopy.Font = new System.Drawing.Font("微软雅黑", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.linkCopy.LinkColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.linkCopy.LinkVisited = true;
            this.linkCopy.Location = new System.Drawing.Point(331, 5);
            this.linkCopy.Name = "linkCopy";
            this.linkCopy.Size = new System.Drawing.Size(61, 19);
            this.linkCopy.TabIndex = 43;
            this.linkCopy.TabStop = true;
            this.linkCopy.Text = "点此复制";
            this.linkCopy.VisitedLinkColor = System.Drawing.Color.FromArgb(45, 105, 203);
            this.linkCopy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCopy_LinkClicked);
            // 
            // lblTip
            // 
            this.lblTip.AutoSize = true;
            this.lblTip.Font = new System.Drawing.Font("微软雅黑", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblTip.ForeColor = System.Drawing.Color.FromArgb(252, 175, 49);
            this.lblTip.Location = new System.Drawing.Point(4, 5);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(230, 19);
            this.lblTip.TabIndex = 0;
            this.lblTip.Text = "如果无反应，则手动复制此地址至浏览器地址栏操作。";
            // 
            // TipControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panBase);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TipControl";
            this.Size = new System.Drawing.Size(621, 37);
            this.Load += new System.EventHandler(this.TipControl_Load);
            this.Resize += new System.EventHandler(this.TipControl_Resize);
            this.panBase.ResumeLayout(false);
            this.panBase.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panBase;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.LinkLabel linkCopy;
    }
}
