/*
 * Hosts the AxHncaCtrl ActiveX control on a Windows Forms form. InitializeComponent creates the
 * control, restores its saved OCX state from the form's resources and adds it to the form, and the
 * public axHncaCtrl1 field hands it to callers.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxHncaCtrlLibN;


namespace CertForms
{
    internal class HostForm : Form
    {
        private System.ComponentModel.IContainer components;

        public HostForm()
        {
            InitializeComponent();
        }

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

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HostForm));
            this.axHncaCtrl1 = new AxHncaCtrlLibN.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl1)).BeginInit();
            this.SuspendLayout();
            // 
            // axHncaCtrl1
            // 
            this.axHncaCtrl1.Enabled = true;
            this.axHncaCtrl1.Location = new System.Drawing.Point(102, 42);
            this.axHncaCtrl1.Name = "axHncaCtrl1";
            this.axHncaCtrl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axHncaCtrl1.OcxState")));
            this.axHncaCtrl1.Size = new System.Drawing.Size(100, 50);
            this.axHncaCtrl1.TabIndex = 0;
            // 
            // frmLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axHncaCtrl1);
            this.Name = "frmLogin";
            this.Text = "frmLogin";
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl1)).EndInit();
            this.ResumeLayout(false);

        }

        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl1;
    }
}
