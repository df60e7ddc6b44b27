using System.Drawing;
using System.Windows.Forms;
using DSkin.DirectUI;

namespace AlvorioCtlDSkin.Template
{
    /// <summary>
    /// Left toolbar button of the home window: an icon (Icon.Image) above its caption.
    /// </summary>
    public class ToolBarLItemTemplate : DuiBaseControl
    {
        public ToolBarLItemTemplate()
        {
            Size = new Size(80, 100);
            Cursor = Cursors.Hand;
            Icon = new DuiPictureBox
            {
                Size = new Size(48, 48),
                Location = new Point(16, 12),
                SizeMode = PictureBoxSizeMode.CenterImage,
                BackgroundImageLayout = ImageLayout.Center
            };
            Caption = new DuiLabel
            {
                Size = new Size(80, 24),
                Location = new Point(0, 66),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White
            };
            Controls.Add(Icon);
            Controls.Add(Caption);
            // Clicks and hovering on the icon or caption count as on the button.
            ForwardMouse(Icon);
            ForwardMouse(Caption);
        }

        public DuiPictureBox Icon { get; }

        public DuiLabel Caption { get; }

        protected void ForwardMouse(Control part)
        {
            part.MouseClick += (s, e) => OnMouseClick(e);
            part.MouseEnter += (s, e) => OnMouseEnter(e);
            part.MouseLeave += (s, e) => OnMouseLeave(e);
        }
    }

    /// <summary>
    /// Left toolbar button of the advanced home window: the icon is shown as the background
    /// image of Icon, with the caption below.
    /// </summary>
    public class AdvToolBarLItemTemplate : ToolBarLItemTemplate
    {
    }

    /// <summary>
    /// Right toolbar button of the home window: an icon button (Icon, a DuiButton whose
    /// BackgroundImage is swapped on hover) beside its caption.
    /// </summary>
    public class ToolBarRItemTemplate : DuiBaseControl
    {
        public ToolBarRItemTemplate()
        {
            Size = new Size(70, 55);
            Cursor = Cursors.Hand;
            Icon = new DuiButton
            {
                Size = new Size(32, 32),
                Location = new Point(19, 0),
                BackgroundImageLayout = ImageLayout.Center
            };
            Caption = new DuiLabel
            {
                Size = new Size(70, 20),
                Location = new Point(0, 34),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White
            };
            Controls.Add(Icon);
            Controls.Add(Caption);
            Icon.MouseClick += (s, e) => OnMouseClick(e);
            Caption.MouseClick += (s, e) => OnMouseClick(e);
        }

        public DuiButton Icon { get; }

        public DuiLabel Caption { get; }
    }
}
