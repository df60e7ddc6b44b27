using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.Pro.ProForm
{
    /// <summary>
    /// The agreement page (written for the build: 026's splash shows it, the first commit holds no
    /// copy): the agreements of the region (tbContext.PrefectureInfo.protocallist), one page each
    /// with its name and content. "同意" closes it with Yes, "不同意" or closing it with No; the
    /// splash ends the program unless the answer is Yes.
    /// </summary>
    public class frmAgree : DSkinForm
    {
        /// <summary>The context whose region's agreements are shown; set before ShowDialog.</summary>
        public TBContext tbContext;

        private readonly TabControl tabAgreements = new TabControl();

        public frmAgree()
        {
            Text = "用户协议";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 480);

            tabAgreements.Dock = DockStyle.Fill;
            Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            Button btnAgree = new Button { Text = "同意", DialogResult = DialogResult.Yes, Size = new Size(90, 28), Location = new Point(430, 8) };
            Button btnDisagree = new Button { Text = "不同意", DialogResult = DialogResult.No, Size = new Size(90, 28), Location = new Point(530, 8) };
            pnlButtons.Controls.Add(btnAgree);
            pnlButtons.Controls.Add(btnDisagree);
            AcceptButton = btnAgree;
            CancelButton = btnDisagree;
            Controls.Add(tabAgreements);
            Controls.Add(pnlButtons);
            Load += delegate { ShowAgreements(); };
        }

        private void ShowAgreements()
        {
            tabAgreements.TabPages.Clear();
            PrefectureInfo info = tbContext == null ? null : tbContext.PrefectureInfo;
            if (info == null || info.protocallist == null)
                return;
            foreach (PrefectureProtocal protocal in info.protocallist)
            {
                TabPage page = new TabPage(protocal.protocalname);
                page.Controls.Add(new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Vertical,
                    Dock = DockStyle.Fill,
                    Text = protocal.protocalcontent
                });
                tabAgreements.TabPages.Add(page);
            }
        }
    }
}
