// The maker's message box of DetectionTool2 (DetectionTool2.MessageBoxEx), missing from the
// parts: written from its callers, which show a text with a caption and the buttons of a
// MessageBoxButtons value, each titled by the texts they pass in order.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DetectionTool2
{
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text)
        {
            return Show(null, text, "", MessageBoxButtons.OK);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, params object[] buttonTitles)
        {
            // A caller that passes its titles as one object (an array cast to object) gets them
            // unwrapped here.
            if (buttonTitles != null && buttonTitles.Length == 1 && buttonTitles[0] is object[] inner)
            {
                buttonTitles = inner;
            }
            DialogResult[] results = ResultsOf(buttons);
            using (Form form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = owner == null;
                form.ClientSize = new Size(360, 150);
                Label label = new Label { Text = text, AutoSize = false, Location = new Point(12, 12), Size = new Size(336, 90) };
                form.Controls.Add(label);
                int x = form.ClientSize.Width - 12 - results.Length * 88;
                for (int i = 0; i < results.Length; i++)
                {
                    string title = buttonTitles != null && i < buttonTitles.Length && buttonTitles[i] != null ? buttonTitles[i].ToString() : results[i].ToString();
                    Button button = new Button { Text = title, DialogResult = results[i], Location = new Point(x + i * 88, 112), Size = new Size(80, 26) };
                    form.Controls.Add(button);
                    if (i == 0)
                    {
                        form.AcceptButton = button;
                    }
                    if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No)
                    {
                        form.CancelButton = button;
                    }
                }
                return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            }
        }

        private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }
    }
}
