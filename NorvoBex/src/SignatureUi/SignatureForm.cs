/*
 * Windows form holding one AxActiveX control. InitializeComponent creates the control, restores
 * its saved state from the form's resources and adds it to the form; Dispose releases the
 * components container.
 */
using System.Windows.Forms;
using AxXSPDFComSDKEpLib;
using CertificateAdapter;


namespace SignatureUi
{
    class SignatureForm : Form
    {
        private System.ComponentModel.IContainer components;

        public SignatureForm()
        {
            InitializeComponent();
        }
        public AxActiveX ActiveXControl;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureForm));
            this.ActiveXControl = new AxXSPDFComSDKEpLib.AxActiveX();
            ((System.ComponentModel.ISupportInitialize)(this.ActiveXControl)).BeginInit();
            this.SuspendLayout();
            // 
            // ActiveXControl
            // 
            this.ActiveXControl.Enabled = true;
            this.ActiveXControl.Location = new System.Drawing.Point(216, 27);
            this.ActiveXControl.Name = "axActiveX1";
            this.ActiveXControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axActiveX1.OcxState")));
            this.ActiveXControl.Size = new System.Drawing.Size(400, 200);
            this.ActiveXControl.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.ActiveXControl);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.ActiveXControl)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
