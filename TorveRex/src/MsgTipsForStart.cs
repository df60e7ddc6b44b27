using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorveRex
{
    /// <summary>
    /// Start-up tip (written for the build: the first commit calls it but holds no copy). Program
    /// and frmScreen show it instead of a raw error: the program could not start (Start), its
    /// database is missing (StartNoDB), the C++ runtime is missing (VCredist), the program already
    /// runs (Process: Retry checks again, any other answer goes to the running window) or the
    /// computer's clock is wrong (CheckTime).
    /// </summary>
    public class MsgTipsForStart : Form
    {
        public enum MsgType
        {
            Start,
            StartNoDB,
            VCredist,
            Process,
            CheckTime
        }

        private readonly Label lblMsg;

        public MsgTipsForStart(MsgType type)
        {
            Text = "提示";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            TopMost = true;
            ClientSize = new Size(420, 150);
            lblMsg = new Label { Location = new Point(16, 16), Size = new Size(388, 80), Text = GetMessage(type) };
            Controls.Add(lblMsg);
            if (type == MsgType.Process)
            {
                Button btnRetry = new Button { Text = "重试", DialogResult = DialogResult.Retry, Location = new Point(228, 108), Size = new Size(80, 28) };
                Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(324, 108), Size = new Size(80, 28) };
                Controls.Add(btnRetry);
                Controls.Add(btnCancel);
                AcceptButton = btnRetry;
                CancelButton = btnCancel;
            }
            else
            {
                Button btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(324, 108), Size = new Size(80, 28) };
                Controls.Add(btnOk);
                AcceptButton = btnOk;
                CancelButton = btnOk;
            }
        }

        /// <summary>The text shown for each kind of tip.</summary>
        internal static string GetMessage(MsgType type)
        {
            switch (type)
            {
                case MsgType.StartNoDB:
                    return "软件启动失败：未能读取软件的数据库，请重新安装软件。";
                case MsgType.VCredist:
                    return "软件启动失败：缺少 Visual C++ 运行库，请安装后再启动软件。";
                case MsgType.Process:
                    return "软件已经在运行。请关闭已打开的软件后点【重试】，或点【取消】切换到已打开的软件。";
                case MsgType.CheckTime:
                    return "系统时间不正确，请将电脑时间调整为当前时间后再启动软件。";
                default:
                    return "软件启动失败：运行环境不完整（缺少组件或文件），请重新安装软件或运行环境检测工具修复。";
            }
        }
    }
}
