using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A button of HomeDeskCtlLYT's button row (written for the build: the first commit holds no
    /// copy): a flat button with the module's name; the desk hangs the module on it (Tag).
    /// </summary>
    public class Button4LYTHome : DSkinButton
    {
        public Button4LYTHome()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            BackColor = Color.FromArgb(46, 108, 249);
            ForeColor = Color.White;
            Size = new Size(140, 40);
            Cursor = Cursors.Hand;
        }
    }
}
