namespace NorvoBex.JXCA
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
            this.axJITDSign2 = new AxJITDSIGNLib_JXCA.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign2)).BeginInit();
            this.SuspendLayout();
            // 
            // axJITDSign2
            // 
            this.axJITDSign2.Enabled = true;
            this.axJITDSign2.Location = new System.Drawing.Point(41, 58);
            this.axJITDSign2.Name = "axJITDSign2";
            this.axJITDSign2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axJITDSign2.OcxState")));
            this.axJITDSign2.Size = new System.Drawing.Size(84, 50);
            this.axJITDSign2.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axJITDSign2);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign2)).EndInit();
            this.ResumeLayout(false);
        }

        public AxJITDSIGNLib_JXCA.AxJITDSign axJITDSign2;
    }
}
