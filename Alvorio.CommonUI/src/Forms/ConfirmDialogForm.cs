using System.Drawing;
using System.Windows.Forms;

namespace Alvorio.CommonUI.Forms
{
    /// <summary>
    /// 确认窗体：“确定”给出 DialogResult.OK，“取消”给出 DialogResult.Cancel。
    /// 三个参数时为标题、询问文字与所涉及的文件名。
    /// </summary>
    public class ConfirmDialogForm : DSkin.Forms.DSkinForm
    {
        private readonly Label lblMessage = new Label();

        public ConfirmDialogForm(string message)
            : this("提示", message, null)
        {
        }

        public ConfirmDialogForm(string title, string message, string fileName)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Font = new Font("微软雅黑", 9F);

            lblMessage.Text = string.IsNullOrEmpty(fileName) ? message : message + "\r\n\r\n" + fileName;
            lblMessage.Location = new Point(20, 20);
            lblMessage.MaximumSize = new Size(380, 0);
            lblMessage.AutoSize = true;
            Controls.Add(lblMessage);

            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Bottom,
                Height = 40,
                Padding = new Padding(0, 4, 8, 0)
            };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Size = new Size(80, 28) };
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Size = new Size(80, 28) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ClientSize = new Size(System.Math.Max(300, lblMessage.PreferredSize.Width + 40),
                System.Math.Max(52, lblMessage.PreferredSize.Height + 20) + 10 + buttons.Height);
        }

        /// <summary>显示的询问文字。</summary>
        public string Message
        {
            get { return lblMessage.Text; }
        }
    }
}
