namespace TorveRex
{
    partial class frmHomePro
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHomePro));
            timerPic = new System.Windows.Forms.Timer(components);
            closeProcessInfoTimer = new System.Windows.Forms.Timer(components);
            timerAutoSave = new System.Windows.Forms.Timer(components);
            panLoginLight = new DSkin.Controls.DSkinPanel();
            this.panelSkin.SuspendLayout();
            this.panelTopChange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).BeginInit();
            this.pnlProcess.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstboxSkin)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstTopMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // panelSkin
            // 
            this.panelSkin.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
            this.panelSkin.DuiBackgroundRender.BorderWidth = 0;
            this.panelSkin.DuiBackgroundRender.RenderBorders = true;
            // 
            // lblClose
            // 
            this.lblClose.MouseEnter += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.lblClose_MouseEnter);
            this.lblClose.MouseLeave += new System.EventHandler(this.lblClose_MouseLeave);
            // 
            // panelTopChange
            // 
            this.panelTopChange.Controls.Add(this.panLoginLight);
            this.panelTopChange.Controls.SetChildIndex(this.lblLockInfo, 0);
            this.panelTopChange.Controls.SetChildIndex(this.lblTopPanMsg, 0);
            this.panelTopChange.Controls.SetChildIndex(this.panLoginLight, 0);
            this.panelTopChange.Controls.SetChildIndex(this.panLogin2, 0);
            this.panelTopChange.Controls.SetChildIndex(this.panLogin3, 0);
            this.panelTopChange.Controls.SetChildIndex(this.lstLToolbar, 0);
            // 
            // panelTop
            // 
            this.panelTop.DuiBackgroundRender.Radius = 0;
            // 
            // lblCurBD
            // 
            this.lblCurBD.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            // 
            // lblTopPanMsg
            // 
            this.lblTopPanMsg.DuiBackgroundRender.BorderColor = System.Drawing.Color.Empty;
            // 
            // panLogin3
            // 
            this.panLogin3.Location = new System.Drawing.Point(1110, 0);
            // 
            // lblMin
            // 
            this.lblMin.MouseEnter += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.lblMin_MouseEnter);
            this.lblMin.MouseLeave += new System.EventHandler(this.lblMin_MouseLeave);
            // 
            // lblMore
            // 
            this.lblMore.MouseEnter += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.lblMore_MouseEnter);
            this.lblMore.MouseLeave += new System.EventHandler(this.lblMore_MouseLeave);
            // 
            // lblMax
            // 
            this.lblMax.MouseEnter += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.lblMax_MouseEnter);
            this.lblMax.MouseLeave += new System.EventHandler(this.lblMax_MouseLeave);
            // 
            // timerPic
            // 
            this.timerPic.Interval = 40;
            this.timerPic.Tick += new System.EventHandler(this.timerPic_Tick);
            // 
            // closeProcessInfoTimer
            // 
            this.closeProcessInfoTimer.Interval = 1000;
            this.closeProcessInfoTimer.Tick += new System.EventHandler(this.closeProcessInfoTimer_Tick);
            // 
            // timerAutoSave
            // 
            this.timerAutoSave.Tick += new System.EventHandler(this.timerAutoSave_Tick);
            // 
            // panLoginLight
            // 
            this.panLoginLight.BackColor = System.Drawing.Color.Transparent;
            this.panLoginLight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panLoginLight.Location = new System.Drawing.Point(959, 0);
            this.panLoginLight.Name = "panLoginLight";
            this.panLoginLight.RightBottom = ((System.Drawing.Image)(resources.GetObject("panLoginLight.RightBottom")));
            this.panLoginLight.Size = new System.Drawing.Size(168, 90);
            this.panLoginLight.TabIndex = 35;
            this.panLoginLight.Text = "dSkinPanel1";
            // 
            // frmHomePro
            // 
            this.ClientSize = new System.Drawing.Size(1280, 855);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmHomePro";
            this.SizeChanged += new System.EventHandler(this.frmHomePro_SizeChanged);
            this.panelSkin.ResumeLayout(false);
            this.panelTopChange.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstLToolbar)).EndInit();
            this.pnlProcess.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstboxSkin)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstTopMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timerPic;
        System.Windows.Forms.Timer closeProcessInfoTimer;
        private System.Windows.Forms.Timer timerAutoSave;
        DSkin.Controls.DSkinPanel panLoginLight;
    }
}
