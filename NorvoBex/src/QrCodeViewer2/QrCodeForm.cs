// Written for the build: the QR-code window of the scan-to-sign driver CertificateClient11
// (SignatureCertificateProvider, CAType 306), which no part holds. The driver builds it with the
// session's guid and shows it modally while it polls the server; the user scans the code, or cancels
// by closing the window. Unlike QrCodeViewer.QrCodeForm it is built without a caption (the driver sets
// no Tag), so it shows only the code. Drawn with the same QR encoder settings as the part's other QR
// windows.
using System;
using System.Drawing;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;

namespace QrCodeViewer2
{
    internal class QrCodeForm : Form
    {
        private readonly string content;
        private readonly PictureBox pictureBox;

        public QrCodeForm(string content)
        {
            this.content = content;
            this.pictureBox = new PictureBox();
            this.SuspendLayout();
            this.pictureBox.Dock = DockStyle.Fill;
            this.pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.ClientSize = new Size(384, 328);
            this.Controls.Add(this.pictureBox);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new EventHandler(this.QrCodeForm_Load);
            this.ResumeLayout(false);
        }

        private void QrCodeForm_Load(object sender, EventArgs e)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 5;
            encoder.QRCodeVersion = 0;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            this.pictureBox.Image = encoder.Encode(this.content);
        }
    }
}
