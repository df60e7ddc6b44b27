// The maker's host form of the "AXSecurity" USB-key control that CertAuthBridge.CertAuthProvider
// creates in CAInit and takes the control from (SecurityControl); the parts do not hold it under
// this name. Written after its readable twin NorvoBex.NMCAFrm (the same control on a form, which
// the readable NMCA driver uses the same way), with the one member the caller reads.
namespace SecurityControlForms
{
    using AxAXSECURITYLib;
    using System.Windows.Forms;

    internal class SecurityControlHost : Form
    {
        private readonly AxAXSecurity securityControl;

        public SecurityControlHost()
        {
            this.securityControl = new AxAXSecurity();
            this.securityControl.BeginInit();
            this.SuspendLayout();
            this.securityControl.Enabled = true;
            this.securityControl.Name = "axAXSecurity1";
            this.securityControl.Size = new System.Drawing.Size(100, 50);
            this.Controls.Add(this.securityControl);
            this.securityControl.EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>The control on this form.</summary>
        public AxAXSecurity SecurityControl
        {
            get { return this.securityControl; }
        }
    }
}
