namespace NorvoBex
{
    using AxAXSECURITYLib;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class NMCAFrm : Form
    {
        private System.ComponentModel.IContainer components = null;
        public AxAXSecurity axAXSecurity1;

        public NMCAFrm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NMCAFrm));
            this.axAXSecurity1 = new AxAXSecurity();
            this.axAXSecurity1.BeginInit();
            this.SuspendLayout();
            this.axAXSecurity1.Enabled = true;
            this.axAXSecurity1.Location = new System.Drawing.Point(0x40, 0x67);
            this.axAXSecurity1.Name = "axAXSecurity1";
            this.axAXSecurity1.OcxState = (System.Windows.Forms.AxHost.State) resources.GetObject("axAXSecurity1.OcxState");
            this.axAXSecurity1.Size = new System.Drawing.Size(100, 50);
            this.axAXSecurity1.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0x124, 0x111);
            this.Controls.Add(this.axAXSecurity1);
            base.Name = "Form2";
            this.Text = "Form2";
            this.axAXSecurity1.EndInit();
            this.ResumeLayout(false);
        }
    }
}
