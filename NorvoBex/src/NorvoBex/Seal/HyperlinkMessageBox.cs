/*
 * Shows a modal notice dialog with a wrapped message, a clickable link and an OK button. The
 * constructor stacks the controls top to bottom, placing each one from the bottom edge of the
 * control above it, then resizes the client area to fit. The static Show method creates one
 * instance, displays it modally, disposes it and returns its result.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace NorvoBex.Seal
{
    public class HyperlinkMessageBox : Form
    {
        public HyperlinkMessageBox(string message, string urlText, string url)
        {
            Text = "提示";
            Width = 500; // 适度加宽窗口
            Height = 250; // 调整高度
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            TopMost = this.TopMost;

            // 使用Label
            Label lbl = new Label
            {
                Text = message,
                Location = new Point(20, 20),
                MaximumSize = new Size(460,0), // 最大宽度460，自动换行
                AutoSize = true
            };
            // The link below is placed from lbl.Bottom, so a longer wrapped message pushes the
            // link and the button further down.
            Controls.Add(lbl);

            // 使用LinkLabel来添加超链接
            LinkLabel linkLabel = new LinkLabel
            {
                Text = urlText,
                Location = new Point(20, lbl.Bottom + 20),
                AutoSize = true,
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            linkLabel.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
            {
                // 打开超链接
                try
                {
                    // UseShellExecute makes the shell open the URL with its default handler
                    // instead of running it as a program.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    // A failure only shows an error box, and the dialog stays open.
                    MessageBox.Show("打开网址失败: " + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            Controls.Add(linkLabel);

            // 添加确认按钮
            Button okButton = new Button
            {
                Text = "确定",
                DialogResult = DialogResult.OK,
                Size = new Size(100, 30),
                // 将按钮水平居中放置
                Location = new Point((ClientSize.Width - 100) / 2, linkLabel.Bottom + 30)
            };
            // The button's DialogResult closes the dialog with OK. Its x position is computed from
            // the client width, so it sits roughly centred.
            Controls.Add(okButton);

            // 调整窗体大小，使之适合内容
            ClientSize = new Size(ClientSize.Width, okButton.Bottom + 20);
        }

        // 公开的静态方法用于显示消息框
        public static DialogResult Show(string message, string urlText, string url)
        {
            // ShowDialog does not dispose the form, so the using block does.
            using (var hyperlinkMessageBox = new HyperlinkMessageBox(message, urlText, url))
            {
                return hyperlinkMessageBox.ShowDialog();
            }
        }
    }
}
