namespace NorvoBex.CYRAVEX
{
    internal partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        public AxDeCryptAxLib.AxDeCryptAx axDeCryptAx1;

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
            this.axDeCryptAx1 = new AxDeCryptAxLib.AxDeCryptAx();
            ((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).BeginInit();
            this.SuspendLayout();
            // 
            // axDeCryptAx1
            // 
            this.axDeCryptAx1.Enabled = true;
            this.axDeCryptAx1.Location = new System.Drawing.Point(111, 57);
            this.axDeCryptAx1.Name = "axDeCryptAx1";
            this.axDeCryptAx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axDeCryptAx1.OcxState")));
            this.axDeCryptAx1.Size = new System.Drawing.Size(100, 50);
            this.axDeCryptAx1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(433, 261);
            this.Controls.Add(this.axDeCryptAx1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
