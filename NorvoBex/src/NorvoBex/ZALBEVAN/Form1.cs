using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.ZALBEVAN
{
    /// <summary>
    /// The scan window of the ZALBEVAN driver, missing from the parts: ZALBEVANImp shows it modally with
    /// the QR code to scan (base64 PNG, its data-URI prefix already stripped) and the status text in
    /// Tag, and closes it by setting DialogResult to Cancel once the scan is done; closing it by hand
    /// also ends with Cancel, which stops the driver's polling.
    /// </summary>
    internal class Form1 : Form
    {
        private readonly string qrimage;
        private readonly PictureBox pictureBox1;
        private readonly Label lbltips;

        public Form1(string qrimage)
        {
            this.qrimage = qrimage;
            this.pictureBox1 = new PictureBox();
            this.lbltips = new Label();
            this.SuspendLayout();
            this.pictureBox1.Dock = DockStyle.Top;
            this.pictureBox1.Size = new Size(260, 260);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.lbltips.Dock = DockStyle.Fill;
            this.lbltips.TextAlign = ContentAlignment.MiddleCenter;
            this.ClientSize = new Size(260, 300);
            this.Controls.Add(this.lbltips);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(qrimage))
                pictureBox1.Image = new Bitmap(new MemoryStream(Convert.FromBase64String(qrimage)));
            lbltips.Text = Convert.ToString(this.Tag);
        }
    }
}
