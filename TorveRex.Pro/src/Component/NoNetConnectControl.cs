using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// What a desk shows in place of web content when there is no network (026's home desks),
    /// written for the build: the first commit holds no copy. A notice, centred in the area of the
    /// given size.
    /// </summary>
    public class NoNetConnectControl : DSkinPanel
    {
        private readonly DSkinLabel lblNotice;

        public NoNetConnectControl(Size size)
        {
            Size = size;
            BackColor = Color.White;
            lblNotice = new DSkinLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(153, 153, 153),
                BackColor = Color.Transparent,
                Text = "网络连接失败，请检查网络后重试"
            };
            Controls.Add(lblNotice);
        }
    }
}
