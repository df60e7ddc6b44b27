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
        public AxSZCAPKIALib2.AxSZCAPKIA La9I5u1xGt;

        public ControlHost()
        {
            this.La9I5u1xGt = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((ISupportInitialize)this.La9I5u1xGt).BeginInit();
            this.SuspendLayout();
            this.La9I5u1xGt.Enabled = true;
            this.La9I5u1xGt.Name = "axSZCAPKIA1";
            this.Controls.Add(this.La9I5u1xGt);
            ((ISupportInitialize)this.La9I5u1xGt).EndInit();
            this.ResumeLayout(false);
        }
    }
}
