// The maker's host form of the HNCA "HncaCtrl" control (NYG build) that CaCertificateBridge.GmCaProvider
// creates in CAInit and takes the control from (CaControl); the parts do not hold it. Written after
// 018's host forms of the same control (CertForms.HostForm, which holds AxHncaCtrlLibN's build), with
// the one member the caller reads.
namespace CaCertificateBridge
{
    using System.Windows.Forms;

    internal class CertControlFactory : Form
    {
        private readonly AxHncaCtrlLibNYG.AxHncaCtrl caControl;

        public CertControlFactory()
        {
            this.caControl = new AxHncaCtrlLibNYG.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)this.caControl).BeginInit();
            this.SuspendLayout();
            this.caControl.Enabled = true;
            this.caControl.Name = "axHncaCtrl1";
            this.caControl.Size = new System.Drawing.Size(100, 50);
            this.Controls.Add(this.caControl);
            ((System.ComponentModel.ISupportInitialize)this.caControl).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>The control on this form.</summary>
        public AxHncaCtrlLibNYG.AxHncaCtrl CaControl
        {
            get { return this.caControl; }
        }
    }
}
