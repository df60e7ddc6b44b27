// Stand-in for the DSkin UI library (DSkin.dll, not served): DSkinForm, a Windows Forms form with
// the caption, shadow and border settings the suite sets.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DSkin.Forms
{
    public class DSkinForm : Form
    {
        public DSkinForm()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        public bool AutoOffset { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public bool CanResize { get; set; } = true;
        public Color CaptionColor { get; set; }
        public Font CaptionFont { get; set; }
        public int CaptionHeight { get; set; } = 24;
        public Point CaptionOffset { get; set; }
        public TextShowModes CaptionShowMode { get; set; } = TextShowModes.Left;
        public TextRenderingHint CaptionTextRender { get; set; }
        public bool DoubleClickMaximized { get; set; } = true;
        public bool DragChangeBackImage { get; set; }
        public bool DrawIcon { get; set; } = true;
        public bool EnableAnimation { get; set; }
        public int Radius { get; set; }
        public Color ShadowColor { get; set; } = Color.Black;
        public int ShadowWidth { get; set; } = 4;
        public bool ShowShadow { get; set; }
        public bool ShowSystemButtons { get; set; } = true;
        public bool ShowMinButton { get => MinimizeBox; set => MinimizeBox = value; }
        public bool ShowMaxButton { get => MaximizeBox; set => MaximizeBox = value; }
        public bool ShowCloseButton { get; set; } = true;
        public bool IsLayeredWindowForm { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderWidth > 0 && !BorderColor.IsEmpty)
                using (var pen = new Pen(BorderColor, BorderWidth))
                    e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }
}
