namespace NorvoBex.GALVABEX
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axSecNdjz1 = new AxSecNdjzLib.AxSecNdjz();
            ((System.ComponentModel.ISupportInitialize)(this.axSecNdjz1)).BeginInit();
            this.SuspendLayout();
            // 
            // axSecNdjz1
            // 
            this.axSecNdjz1.Enabled = true;
            this.axSecNdjz1.Location = new System.Drawing.Point(226, 70);
            this.axSecNdjz1.Name = "axSecNdjz1";
            this.axSecNdjz1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSecNdjz1.OcxState")));
            this.axSecNdjz1.Size = new System.Drawing.Size(47, 17);
            this.axSecNdjz1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axSecNdjz1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axSecNdjz1)).EndInit();
            this.ResumeLayout(false);
        }

        public AxSecNdjzLib.AxSecNdjz axSecNdjz1;
    }
}
