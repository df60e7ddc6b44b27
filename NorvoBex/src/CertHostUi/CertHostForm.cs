/*
 * Builds a window that hosts one PkiActiveXControl, exposed through the public PkiControl field,
 * with its saved ActiveX state loaded from the form's resources.
 */
using System.Windows.Forms;
using AxSZCAPKIALib2;


namespace CertHostUi
{
    class CertHostForm : Form
    {
       
        public PkiActiveXControl PkiControl;
        System.ComponentModel.IContainer components;

        public CertHostForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertHostForm));
            this.PkiControl = new AxSZCAPKIALib2.PkiActiveXControl();
            ((System.ComponentModel.ISupportInitialize)(this.PkiControl)).BeginInit();
            this.SuspendLayout();
            // axSZCAPKIA1
            this.PkiControl.Enabled = true;
            this.PkiControl.Location = new System.Drawing.Point(57, 58);
            this.PkiControl.Name = "axSZCAPKIA1";
            this.PkiControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSZCAPKIA1.OcxState")));
            this.PkiControl.Size = new System.Drawing.Size(100, 50);
            this.PkiControl.TabIndex = 0;
            // axSZCAPKIA
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.PkiControl);
            this.Name = "axSZCAPKIA";
            this.Text = "axSZCAPKIA";
            ((System.ComponentModel.ISupportInitialize)(this.PkiControl)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
