// Written for the build: the form that hosts the HNCA base64ocx ActiveX control for the CAType 56
// drivers (CertificateClient.CertificateAuthorityClient, CertificateBridge12.CertificateProvider13).
// They create it in CAInit and keep its control; no part holds it. The control is sited on the form
// as the part's other host forms do, so creating the form fails where the control is not installed.
using System.Windows.Forms;

namespace CertificateClient
{
    internal class SignerBridge : Form
    {
        public Axbase64ocxLib.Axbase64ocx Base64Ocx;

        public SignerBridge()
        {
            this.Base64Ocx = new Axbase64ocxLib.Axbase64ocx();
            this.SuspendLayout();
            this.Base64Ocx.Name = "Base64Ocx";
            this.Controls.Add(this.Base64Ocx);
            this.ResumeLayout(false);
        }
    }
}
