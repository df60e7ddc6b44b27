namespace TorveRex.Bizlogic.Component
{
    partial class FileShowCtl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileShowCtl));
            this.webCtr = new System.Windows.Forms.WebBrowser();
            this.ControlPanel = new DSkin.Controls.DSkinPanel();
            this.controlHost = new DSkin.Controls.ControlHost();
            this.ControlPanel.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.SuspendLayout();
            // 
            // webCtr
            // 
            this.webCtr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webCtr.IsWebBrowserContextMenuEnabled = false;
            this.webCtr.Location = new System.Drawing.Point(0, 0);
            this.webCtr.Margin = new System.Windows.Forms.Padding(0);
            this.webCtr.MinimumSize = new System.Drawing.Size(20, 20);
            this.webCtr.Name = "webCtr";
            this.webCtr.ScrollBarsEnabled = false;
            this.webCtr.Size = new System.Drawing.Size(391, 356);
            this.webCtr.TabIndex = 0;
            // 
            // ControlPanel
            // 
            this.ControlPanel.BackColor = System.Drawing.Color.Transparent;
            this.ControlPanel.Controls.Add(this.controlHost);
            this.ControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ControlPanel.Location = new System.Drawing.Point(0, 0);
            this.ControlPanel.Name = "ControlPanel";
            this.ControlPanel.RightBottom = ((System.Drawing.Image)(resources.GetObject("ControlPanel.RightBottom")));
            this.ControlPanel.Size = new System.Drawing.Size(391, 356);
            this.ControlPanel.TabIndex = 1;
            // 
            // controlHost
            // 
            this.controlHost.Controls.Add(this.webCtr);
            this.controlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHost.Location = new System.Drawing.Point(0, 0);
            this.controlHost.Margin = new System.Windows.Forms.Padding(0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new System.Drawing.Size(391, 356);
            this.controlHost.TabIndex = 0;
            this.controlHost.TransparencyKey = System.Drawing.Color.Empty;
            // 
            // FileShowCtl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.ControlPanel);
            this.Name = "FileShowCtl";
            this.Size = new System.Drawing.Size(391, 356);
            this.Load += new System.EventHandler(this.FileShowCtl_Load);
            this.ControlPanel.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private DSkin.Controls.DSkinPanel ControlPanel;
        private DSkin.Controls.ControlHost controlHost;
    }
}
