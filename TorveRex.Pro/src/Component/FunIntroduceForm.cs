using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The introduction of a function (written for the build: 026's HomeDeskCtl shows it from an
    /// item's introduction button; the first commit holds no copy): a dialog centred on the home
    /// window whose place and size it is given, showing introContent.
    /// </summary>
    public class FunIntroduceForm : DSkinForm
    {
        /// <summary>The introduction shown.</summary>
        public string introContent;

        private readonly TextBox txtContent;

        public FunIntroduceForm(int parentX, int parentY, int parentWidth, int parentHeight)
        {
            Text = "功能介绍";
            StartPosition = FormStartPosition.Manual;
            Size = new Size(520, 360);
            Location = new Point(parentX + (parentWidth - Width) / 2, parentY + (parentHeight - Height) / 2);
            txtContent = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, BorderStyle = BorderStyle.None };
            Controls.Add(txtContent);
            Load += delegate { txtContent.Text = introContent; };
        }
    }
}
