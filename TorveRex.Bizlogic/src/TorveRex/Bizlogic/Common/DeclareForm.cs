using System.Drawing;
using System.Windows.Forms;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// The disclaimer before a document is converted with Aspose (written for the build:
    /// ZtbFileExternalProxy shows new DeclareForm().ShowDialog() and goes on only on OK, but the first
    /// commit holds no copy). Agreeing closes with OK, declining with Cancel.
    /// </summary>
    public class DeclareForm : Form
    {
        public DeclareForm()
        {
            Text = "免责声明";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 180);
            Label messageLabel = new Label
            {
                Text = "本机未检测到可用的 Office/WPS，将使用内置组件转换文档，转换结果可能与原文档存在差异，请在转换后核对 PDF 内容。是否同意继续转换？",
                Dock = DockStyle.Fill
            };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button no = new Button { Text = "不同意", DialogResult = DialogResult.Cancel };
            Button yes = new Button { Text = "同意", DialogResult = DialogResult.OK };
            buttons.Controls.Add(no);
            buttons.Controls.Add(yes);
            Controls.Add(messageLabel);
            Controls.Add(buttons);
            AcceptButton = yes;
            CancelButton = no;
        }
    }
}
