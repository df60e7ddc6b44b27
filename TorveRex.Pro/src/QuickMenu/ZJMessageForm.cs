using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;

namespace TorveRex.Pro.QuickMenu
{
    /// <summary>
    /// Asks whether the economic bid making entry is to be added to the desk (written for the build:
    /// 026's HomeDeskCtlT7 shows it; the first commit holds no copy). "添加" closes with OK,
    /// "暂不添加" with Cancel; with "不再提示" ticked the answer is kept (JJB) and not asked again.
    /// </summary>
    public class ZJMessageForm : DSkinForm
    {
        private readonly CheckBox chkNotShow;

        public ZJMessageForm(string softName)
        {
            Text = "提示";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 170);
            Controls.Add(new Label
            {
                Text = "是否在首页添加“" + softName + "”的经济标文件制作功能？",
                Location = new Point(20, 24),
                Size = new Size(380, 48)
            });
            chkNotShow = new CheckBox { Text = "不再提示", Location = new Point(20, 84), AutoSize = true };
            Button btnOK = new Button { Text = "添加", Location = new Point(210, 122), Size = new Size(90, 30) };
            Button btnCancel = new Button { Text = "暂不添加", Location = new Point(310, 122), Size = new Size(90, 30) };
            btnOK.Click += delegate { Answer(DialogResult.OK); };
            btnCancel.Click += delegate { Answer(DialogResult.Cancel); };
            Controls.Add(chkNotShow);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
        }

        private void Answer(DialogResult result)
        {
            if (chkNotShow.Checked)
            {
                JJB.IsNotShowTips = "0";
                JJB.IsAddZJModule = result == DialogResult.OK ? "0" : "1";
            }
            DialogResult = result;
        }
    }
}
