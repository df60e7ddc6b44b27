// The maker's QR-code window that the cloud-certificate driver CaProvider2.CertificateProvider13 shows
// while it waits for the user to scan (ShowDialog; the driver closes it by setting DialogResult); the
// parts do not hold it. It shows the "qrcode" image the service answered, Base64 (a "data:image/...;base64,"
// prefix is allowed); text that is no image is shown as it is.
namespace ImageSplash
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    internal class SplashForm : Form
    {
        public SplashForm(string qrImage)
        {
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(284, 261);
            this.TopMost = true;
            Image image = ReadImage(qrImage);
            if (image != null)
            {
                this.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = image, SizeMode = PictureBoxSizeMode.Zoom });
            }
            else
            {
                this.Controls.Add(new Label { Dock = DockStyle.Fill, Text = qrImage ?? "", TextAlign = ContentAlignment.MiddleCenter });
            }
        }

        private static Image ReadImage(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            int comma = text.StartsWith("data:", StringComparison.OrdinalIgnoreCase) ? text.IndexOf(',') : -1;
            try
            {
                byte[] bytes = Convert.FromBase64String(text.Substring(comma + 1));
                return Image.FromStream(new MemoryStream(bytes));
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
