using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorroLin
{
    /// <summary>
    /// The home page's tip (written for the build: 026's frmHomeTab shows it once, with the
    /// region's tip image as its background; the first commit holds no copy). It covers
    /// ParentFrm's client area and closes on a click.
    /// </summary>
    public class HomePageTip : Form
    {
        /// <summary>The window the tip lies over.</summary>
        public Form ParentFrm { get; set; }

        public HomePageTip()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackgroundImageLayout = ImageLayout.Zoom;
            BackColor = Color.White;
            Click += (s, e) => Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (ParentFrm != null)
            {
                Bounds = ParentFrm.RectangleToScreen(ParentFrm.ClientRectangle);
            }
        }
    }
}
