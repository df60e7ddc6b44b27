// Written for the build: the form that hosts SZCA's SZCAPKIA ActiveX control for the CAType 89 driver
// CertificateClient2.CertificateProvider3, which creates it in CAInit and keeps its control; no part
// holds it. It stands under the namespace and member names the driver calls it by. The control is
// sited on the form between BeginInit and EndInit, as the part's other host forms do, so creating
// the form fails where the control is not installed.
using System.ComponentModel;
using System.Windows.Forms;

namespace SzcaPkiaHost
{
    internal class ControlHost : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA PkiaControl;

        public ControlHost()
        {
            this.PkiaControl = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((ISupportInitialize)this.PkiaControl).BeginInit();
            this.SuspendLayout();
            this.PkiaControl.Enabled = true;
            this.PkiaControl.Name = "axSZCAPKIA1";
            this.Controls.Add(this.PkiaControl);
            ((ISupportInitialize)this.PkiaControl).EndInit();
            this.ResumeLayout(false);
        }
    }
}
