/*
 * Builds a fixed-size modal dialog that shows a message, a clickable link and an OK button, and
 * opens the link through the shell when it is clicked. The constructor stacks the controls top to
 * bottom, placing each one from the Bottom of the control above it. It then sets the client height
 * to fit the button. Show wraps construction, ShowDialog and disposal in one call. SealInfo is a
 * separate holder of string fields.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace NorvoBex.TELVALIO
{
    public class HyperlinkMessageBox : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public HyperlinkMessageBox(string message, string urlText, string url)
        {
            this.Text = global::ResourceHost.StringTable.t6FpsLk51uC(380);
            this.Width = 500;
            this.Height = 250;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.TopMost = base.TopMost;

            // A MaximumSize height of 0 leaves the height unlimited, so the AutoSize label wraps
            // at 460 px and grows downward.
            var lblMsg = new Label
            {
                Text = message,
                Location = new System.Drawing.Point(20, 20),
                MaximumSize = new System.Drawing.Size(460, 0),
                AutoSize = true
            };
            this.Controls.Add(lblMsg);

            // Its Y position is the label's Bottom, read at this point, plus 20 px, so a longer
            // message pushes the link down.
            var linkLabel = new LinkLabel
            {
                Text = urlText,
                Location = new System.Drawing.Point(20, lblMsg.Bottom + 20),
                AutoSize = true,
                LinkBehavior = LinkBehavior.HoverUnderline
            };

            linkLabel.LinkClicked += (sender, e) =>
            {
                try
                {
                    // 打开默认浏览器访问URL
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url)
                    {
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(global::ResourceHost.StringTable.t6FpsLk51uC(4719570) + ex.Message,
                        global::ResourceHost.StringTable.t6FpsLk51uC(4719590),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            };

            this.Controls.Add(linkLabel);

            // Setting DialogResult on the button closes the modal form and makes ShowDialog return
            // OK without a click handler. The X position centres the 100 px button, so a client
            // width of 484 gives (484 - 100) / 2 = 192.
            var okButton = new Button
            {
                Text = global::ResourceHost.StringTable.t6FpsLk51uC(372),
                DialogResult = DialogResult.OK,
                Size = new System.Drawing.Size(100, 30),
                Location = new System.Drawing.Point(
                    (this.ClientSize.Width - 100) / 2,
                    linkLabel.Bottom + 30)
            };
            this.Controls.Add(okButton);

            // Keeps the width and replaces the initial height of 250 with a height that ends 20 px
            // below the button.
            this.ClientSize = new System.Drawing.Size(
                this.ClientSize.Width,
                okButton.Bottom + 20);
        }

        // 静态方法方便调用
        [MethodImpl(MethodImplOptions.NoInlining)] public static DialogResult Show(string message, string urlText, string url)
        {
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so the using
            // block disposes it.
            using (var form = new HyperlinkMessageBox(message, urlText, url))
            {
                return form.ShowDialog();
            }
        }
    }
    public class SealInfo
    {
        public string index;
        public string sealname;
        public string sealimg;
        public string sealtype;
        public string sealdata;
        public string sealguid;
        public string encrypttype;
        public string signcert;
        public string dealimgtype;
        public string sealtime;
        public string certname;
        public string sealPicH;
        public string sealPicW;
    }
}
