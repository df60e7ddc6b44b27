using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldaLio.Common
{
    /// <summary>
    /// MsgBox 使用的消息窗体：按 MsgBoxType 显示图标与按钮，按钮给出对应的 DialogResult。
    /// </summary>
    public class MessageForm : DSkin.Forms.DSkinForm
    {
        private readonly int msgType;
        private readonly Label lblMessage = new Label();
        private readonly PictureBox picIcon = new PictureBox();
        private readonly FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
        private TextBox txtDetail;

        public MessageForm(string message, int msgType, Exception ex)
            : this(message, msgType, ex, "提示", "", "")
        {
        }

        /// <summary>
        /// btn1Text/btn2Text 为空时用默认按钮文字；msgWidth、msgHeight 为 0 时按内容定大小。
        /// </summary>
        public MessageForm(string message, int msgType, Exception ex, string msgTitle, string btn1Text, string btn2Text,
            int msgWidth = 0, int msgHeight = 0, bool showPic = true)
        {
            this.msgType = msgType;
            Text = string.IsNullOrEmpty(msgTitle) ? "提示" : msgTitle;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Font = new Font("微软雅黑", 9F);

            picIcon.Size = new Size(32, 32);
            picIcon.Location = new Point(16, 20);
            picIcon.Image = IconOf(msgType).ToBitmap();
            picIcon.Visible = showPic;

            int textLeft = showPic ? 60 : 16;
            lblMessage.Text = message;
            lblMessage.Location = new Point(textLeft, 20);
            lblMessage.MaximumSize = new Size(msgWidth > 0 ? msgWidth - textLeft - 16 : 400, 0);
            lblMessage.AutoSize = true;
            Controls.Add(picIcon);
            Controls.Add(lblMessage);

            int bottom = Math.Max(lblMessage.PreferredSize.Height + 20, 52) + 10;
            if (ex != null)
            {
                txtDetail = new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Vertical,
                    Text = ex.ToString(),
                    Location = new Point(textLeft, bottom),
                    Size = new Size(lblMessage.MaximumSize.Width, 80)
                };
                Controls.Add(txtDetail);
                bottom += 90;
            }

            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 40;
            pnlButtons.Padding = new Padding(0, 4, 8, 0);
            Controls.Add(pnlButtons);
            AddButtons(btn1Text, btn2Text);

            int width = msgWidth > 0 ? msgWidth : Math.Max(300, textLeft + lblMessage.PreferredSize.Width + 30);
            int height = msgHeight > 0 ? msgHeight : bottom + pnlButtons.Height;
            ClientSize = new Size(width, height);
        }

        /// <summary>消息类型（MsgBoxType 中的值）。</summary>
        public int MsgType
        {
            get { return msgType; }
        }

        /// <summary>显示的消息文字。</summary>
        public string Message
        {
            get { return lblMessage.Text; }
        }

        private void AddButtons(string btn1Text, string btn2Text)
        {
            switch (msgType)
            {
                case MsgBoxType.Question:
                case MsgBoxType.QuestionYesNo:
                    AddButton(string.IsNullOrEmpty(btn1Text) ? "是" : btn1Text, DialogResult.Yes, true);
                    AddButton(string.IsNullOrEmpty(btn2Text) ? "否" : btn2Text, DialogResult.No, false);
                    break;
                case MsgBoxType.QuestionOKCancel:
                    AddButton(string.IsNullOrEmpty(btn1Text) ? "确定" : btn1Text, DialogResult.OK, true);
                    AddButton(string.IsNullOrEmpty(btn2Text) ? "取消" : btn2Text, DialogResult.Cancel, false);
                    break;
                case MsgBoxType.ChooseHandle:
                    AddButton(string.IsNullOrEmpty(btn1Text) ? "处理" : btn1Text, DialogResult.Yes, true);
                    AddButton(string.IsNullOrEmpty(btn2Text) ? "继续" : btn2Text, DialogResult.No, false);
                    break;
                default:
                    AddButton(string.IsNullOrEmpty(btn1Text) ? "确定" : btn1Text, DialogResult.OK, true);
                    break;
            }
        }

        // The panel flows right to left; each new button is moved to the front, so the accept
        // button ends up left of the cancel button.
        private void AddButton(string text, DialogResult result, bool accept)
        {
            Button button = new Button { Text = text, DialogResult = result, Size = new Size(80, 28) };
            pnlButtons.Controls.Add(button);
            pnlButtons.Controls.SetChildIndex(button, 0);
            if (accept)
            {
                AcceptButton = button;
            }
            else
            {
                CancelButton = button;
            }
        }

        private static Icon IconOf(int type)
        {
            switch (type)
            {
                case MsgBoxType.Error:
                    return SystemIcons.Error;
                case MsgBoxType.Warning:
                case MsgBoxType.ChooseHandle:
                    return SystemIcons.Warning;
                case MsgBoxType.Question:
                case MsgBoxType.QuestionOKCancel:
                case MsgBoxType.QuestionYesNo:
                    return SystemIcons.Question;
                default:
                    return SystemIcons.Information;
            }
        }
    }
}
