/*
 * Builds a modal dialog that stacks a wrapping message, a clickable link and an OK button, then
 * shrinks or grows its height to fit them. The static Show creates, displays and disposes one
 * instance per call.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace NorvoBex.SealCaClient
{
    public class HyperlinkMessageBox : Form
    {
        public HyperlinkMessageBox(string message, string urlText, string url)
        {
            this.Text = "温馨提示";
            this.Width = 500;
            this.Height = 250;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.TopMost = this.TopMost;

            Label lblMessage = new Label();
            lblMessage.Text = message;
            lblMessage.Location = new Point(20, 20);
            // A zero height in MaximumSize leaves the height unlimited, so long text wraps at 460
            // pixels and grows downward.
            lblMessage.MaximumSize = new Size(460, 0);
            lblMessage.AutoSize = true;
            this.Controls.Add(lblMessage);

            LinkLabel lnkLabel = new LinkLabel();
            lnkLabel.Text = urlText;
            // Each control is placed from the Bottom of the one above it, so the controls must be
            // created in this order.
            lnkLabel.Location = new Point(20, lblMessage.Bottom + 20);
            lnkLabel.AutoSize = true;
            lnkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
            lnkLabel.LinkClicked += (sender, e) =>
            {
                try
                {
                    // Opens the URL through the shell, which starts the default handler. Any
                    // failure is shown in an error box instead of propagating.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法打开浏览器: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            this.Controls.Add(lnkLabel);

            Button btnOK = new Button();
            btnOK.Text = "确定";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Size = new Size(100, 30);
            // Centres the button: a client width of 484 gives x = (484 − 100) / 2 = 192.
            btnOK.Location = new Point((this.ClientSize.Width - btnOK.Width) / 2, lnkLabel.Bottom + 30);
            this.Controls.Add(btnOK);

            // Only the height is recomputed, leaving 20 pixels below the button and replacing the
            // 250 set earlier.
            this.ClientSize = new Size(this.ClientSize.Width, btnOK.Bottom + 20);
        }

        public static DialogResult Show(string message, string urlText, string url)
        {
            using (var box = new HyperlinkMessageBox(message, urlText, url))
            {
                return box.ShowDialog();
            }
        }
    }
}
