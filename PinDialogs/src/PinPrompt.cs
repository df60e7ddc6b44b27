using System;
using System.Drawing;
using System.Windows.Forms;

namespace PinDialogs
{
    /// <summary>
    /// The modal PIN prompt the three dialogs share: a masked text box with OK and Cancel.
    /// OK (or Enter) keeps what was typed; Cancel, Esc or closing the window leaves the PIN empty and
    /// sets <see cref="exit"/> to "exit", which the drivers test to tell a cancelled prompt.
    /// </summary>
    public class PinPrompt : Form
    {
        private readonly TextBox pinBox;
        private string pin = "";

        /// <summary>"exit" when the user cancelled or closed the prompt, "" when the PIN was confirmed.</summary>
        public string exit = "";

        public PinPrompt()
        {
            Text = "请输入PIN码";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(300, 110);

            Label label = new Label { Text = "PIN码:", Location = new Point(12, 18), AutoSize = true };
            pinBox = new TextBox { Location = new Point(70, 15), Width = 210, UseSystemPasswordChar = true };
            Button ok = new Button { Text = "确定", Location = new Point(124, 65), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "取消", Location = new Point(205, 65), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, pinBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                pin = pinBox.Text;
                exit = "";
            }
            else
            {
                pin = "";
                exit = "exit";
            }
            base.OnFormClosing(e);
        }

        /// <summary>The PIN the user confirmed ("" if cancelled or not yet shown).</summary>
        protected string EnteredPin => pin;
    }
}
