namespace LorroLin.ViewZBFile
{
    partial class DownLoadFile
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
            this.panInfo = new System.Windows.Forms.FlowLayoutPanel();
            this.lblBefore = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.lblAfter = new System.Windows.Forms.Label();
            this.dlgDownFile = new System.Windows.Forms.FolderBrowserDialog();
            this.panInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panInfo
            // 
            this.panInfo.AutoSize = true;
            this.panInfo.Controls.Add(this.lblBefore);
            this.panInfo.Controls.Add(this.linkLabel1);
            this.panInfo.Controls.Add(this.lblAfter);
            this.panInfo.Location = new System.Drawing.Point(160, 155);
            this.panInfo.Name = "panInfo";
            this.panInfo.Size = new System.Drawing.Size(232, 21);
            this.panInfo.TabIndex = 4;
            // 
            // lblBefore
            // 
            this.lblBefore.AutoSize = true;
            this.lblBefore.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblBefore.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.lblBefore.Location = new System.Drawing.Point(0, 0);
            this.lblBefore.Margin = new System.Windows.Forms.Padding(0);
            this.lblBefore.Name = "lblBefore";
            this.lblBefore.Size = new System.Drawing.Size(58, 21);
            this.lblBefore.TabIndex = 4;
            this.lblBefore.Text = "请点击";
            this.lblBefore.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // linkLabel1
            // 
            this.linkLabel1.ActiveLinkColor = System.Drawing.Color.FromArgb(252, 175, 49);
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(252, 175, 49);
            this.linkLabel1.Location = new System.Drawing.Point(58, 0);
            this.linkLabel1.Margin = new System.Windows.Forms.Padding(0);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(42, 21);
            this.linkLabel1.TabIndex = 6;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "此处";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // lblAfter
            // 
            this.lblAfter.AutoSize = true;
            this.lblAfter.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblAfter.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.lblAfter.Location = new System.Drawing.Point(100, 0);
            this.lblAfter.Margin = new System.Windows.Forms.Padding(0);
            this.lblAfter.Name = "lblAfter";
            this.lblAfter.Size = new System.Drawing.Size(122, 21);
            this.lblAfter.TabIndex = 7;
            this.lblAfter.Text = "另存到本地查看";
            this.lblAfter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DownLoadFile
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panInfo);
            this.Name = "DownLoadFile";
            this.Size = new System.Drawing.Size(560, 330);
            this.Load += new System.EventHandler(this.DownLoadFile_Load);
            this.ClientSizeChanged += new System.EventHandler(this.DownLoadFile_ClientSizeChanged);
            this.panInfo.ResumeLayout(false);
            this.panInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel panInfo;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Label lblBefore;
        private System.Windows.Forms.Label lblAfter;
        private System.Windows.Forms.FolderBrowserDialog dlgDownFile;
    }
}
