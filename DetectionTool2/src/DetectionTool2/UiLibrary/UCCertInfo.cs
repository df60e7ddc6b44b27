// The certificate page of the checker's main window (DetectionTool2.UiLibrary.UCCertInfo,
// CertType), missing from the parts: written from frmMain, which resets it, then hands it the
// personal and company certificates (Base64) read from the key.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public class UCCertInfo : UserControl
    {
        private readonly TextBox infoBox = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        private string[] certBase64 = new string[0];

        public UCCertInfo()
        {
            Controls.Add(infoBox);
        }

        public DetectionTool2.Forms.CertType CurCertType { get; set; }

        /// <summary>The personal and the company certificate, Base64; setting it shows the one of CurCertType.</summary>
        public string[] CertBase64
        {
            get { return certBase64; }
            set
            {
                certBase64 = value ?? new string[0];
                ShowCert();
            }
        }

        public void InitStatus()
        {
            certBase64 = new string[0];
            infoBox.Text = "";
        }

        /// <summary>Shows the certificate again, in the current language.</summary>
        public void SetUCCertInfo4Language()
        {
            ShowCert();
        }

        private void ShowCert()
        {
            int index = (int)CurCertType;
            if (index >= certBase64.Length || string.IsNullOrEmpty(certBase64[index]))
            {
                infoBox.Text = "";
                return;
            }
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certBase64[index]));
                infoBox.Text = cert.Subject + Environment.NewLine + cert.Issuer + Environment.NewLine + cert.NotBefore + " - " + cert.NotAfter + Environment.NewLine + cert.SerialNumber;
            }
            catch (Exception ex)
            {
                infoBox.Text = ex.Message;
            }
        }
    }

    /// <summary>The member page of the main window; DisplayBqFAQ shows the FAQ page in it.</summary>
    public class UCMemberHomePage : UserControl
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };

        public UCMemberHomePage()
        {
            Controls.Add(browser);
        }

        public void DisplayBqFAQ()
        {
            string url = MessageObject.DetectionContext.Instance.FAQ_Url;
            if (!string.IsNullOrEmpty(url))
            {
                browser.Navigate(url);
            }
        }
    }
}
