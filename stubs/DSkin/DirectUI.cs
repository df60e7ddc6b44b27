// Stand-in for the DSkin UI library (DSkin.dll, not served): the DirectUI elements. Here each
// element is an ordinary child control, so it shows, paints and takes mouse input like any other.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Common;

namespace DSkin.DirectUI
{
    /// <summary>Base of the DirectUI elements.</summary>
    public class DuiBaseControl : Control
    {
        private static readonly ToolTip SharedTip = new ToolTip();
        private string toolTip;

        public DuiBaseControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
            Borders = new Borders(this);
            DuiBackgroundRender = new DuiBackgroundRender(this);
        }

        /// <summary>Mouse click, with the element as <see cref="DuiMouseEventArgs.OriginalSource"/>.</summary>
        public new event EventHandler<DuiMouseEventArgs> MouseClick;
        public new event EventHandler<DuiMouseEventArgs> MouseDown;
        public new event EventHandler<DuiMouseEventArgs> MouseUp;
        public new event EventHandler<DuiMouseEventArgs> MouseMove;
        public new event EventHandler<DuiMouseEventArgs> MouseDoubleClick;
        /// <summary>Mouse enter, with the pointer position.</summary>
        public new event EventHandler<MouseEventArgs> MouseEnter;

        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public bool IsMoveParentPaint { get; set; } = true;
        public bool DesignModeCanResize { get; set; } = true;
        /// <summary>Selection mark used by the lists and tab bars that hold the element.</summary>
        public virtual bool IsSelected { get; set; }

        /// <summary>Text shown when the pointer rests on the element.</summary>
        public string ToolTip
        {
            get => toolTip;
            set { toolTip = value; SharedTip.SetToolTip(this, value); }
        }

        private DuiMouseEventArgs Wrap(MouseEventArgs e) =>
            new DuiMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, this);

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            MouseClick?.Invoke(this, Wrap(e));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            MouseDoubleClick?.Invoke(this, Wrap(e));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            MouseDown?.Invoke(this, Wrap(e));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            MouseUp?.Invoke(this, Wrap(e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MouseMove?.Invoke(this, Wrap(e));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            var p = PointToClient(Control.MousePosition);
            MouseEnter?.Invoke(this, new MouseEventArgs(Control.MouseButtons, 0, p.X, p.Y, 0));
        }

        /// <summary>Raises the click as if the user pressed the element (used by callers that click from code).</summary>
        public void PerformClick(MouseButtons button = MouseButtons.Left)
        {
            OnMouseClick(new MouseEventArgs(button, 1, 0, 0, 0));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Paint(e.Graphics, ClientRectangle);
            DuiBackgroundRender.Paint(e.Graphics, ClientRectangle);
        }

        internal static void DrawText(Graphics g, string text, Font font, Color color, Rectangle r, ContentAlignment align, bool ellipsis)
        {
            if (string.IsNullOrEmpty(text)) return;
            var flags = TextFormatFlags.WordBreak;
            if (ellipsis) flags |= TextFormatFlags.EndEllipsis;
            flags |= Align(align);
            TextRenderer.DrawText(g, text, font, r, color, flags);
        }

        internal static TextFormatFlags Align(ContentAlignment a)
        {
            TextFormatFlags f = 0;
            switch (a)
            {
                case ContentAlignment.TopLeft: f = TextFormatFlags.Top | TextFormatFlags.Left; break;
                case ContentAlignment.TopCenter: f = TextFormatFlags.Top | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.TopRight: f = TextFormatFlags.Top | TextFormatFlags.Right; break;
                case ContentAlignment.MiddleLeft: f = TextFormatFlags.VerticalCenter | TextFormatFlags.Left; break;
                case ContentAlignment.MiddleCenter: f = TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.MiddleRight: f = TextFormatFlags.VerticalCenter | TextFormatFlags.Right; break;
                case ContentAlignment.BottomLeft: f = TextFormatFlags.Bottom | TextFormatFlags.Left; break;
                case ContentAlignment.BottomCenter: f = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.BottomRight: f = TextFormatFlags.Bottom | TextFormatFlags.Right; break;
            }
            return f;
        }

        internal static Rectangle Place(Size item, Rectangle r, ContentAlignment a)
        {
            int x = r.X, y = r.Y;
            switch (a)
            {
                case ContentAlignment.TopCenter: case ContentAlignment.MiddleCenter: case ContentAlignment.BottomCenter:
                    x = r.X + (r.Width - item.Width) / 2; break;
                case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight:
                    x = r.Right - item.Width; break;
            }
            switch (a)
            {
                case ContentAlignment.MiddleLeft: case ContentAlignment.MiddleCenter: case ContentAlignment.MiddleRight:
                    y = r.Y + (r.Height - item.Height) / 2; break;
                case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight:
                    y = r.Bottom - item.Height; break;
            }
            return new Rectangle(new Point(x, y), item);
        }
    }

    /// <summary>A text element.</summary>
    public class DuiLabel : DuiBaseControl
    {
        private ContentAlignment textAlign = ContentAlignment.TopLeft;

        public bool AutoEllipsis { get; set; }
        public Color EffectColor { get; set; }
        public Padding TextInnerPadding { get; set; }
        public TextEffects TextEffect { get; set; }

        public ContentAlignment TextAlign
        {
            get => textAlign;
            set { textAlign = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (AutoSize) Size = GetPreferredSize(Size.Empty);
            Invalidate();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var s = TextRenderer.MeasureText(Text ?? "", Font);
            return new Size(s.Width + TextInnerPadding.Horizontal, s.Height + TextInnerPadding.Vertical);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = new Rectangle(TextInnerPadding.Left, TextInnerPadding.Top,
                Width - TextInnerPadding.Horizontal, Height - TextInnerPadding.Vertical);
            DrawText(e.Graphics, Text, Font, Enabled ? ForeColor : SystemColors.GrayText, r, textAlign, AutoEllipsis);
        }
    }

    /// <summary>A button element: image (swapped for HoverImage under the pointer) and text.</summary>
    public class DuiButton : DuiLabel
    {
        private bool hover;
        private Image image;

        public DuiButton() { TextAlign = ContentAlignment.MiddleCenter; }

        public Color BaseColor { get; set; }
        public Color HoverColor { get; set; }
        public Color PressColor { get; set; }
        public bool IsPureColor { get; set; }
        public int Radius { get; set; }
        public bool ShowButtonBorder { get; set; }
        public Color ButtonBorderColor { get; set; }
        public System.Drawing.Text.TextRenderingHint TextRenderMode { get; set; }
        public Image HoverImage { get; set; }
        public Image NormalImage { get; set; }
        public Image PressedImage { get; set; }
        public ContentAlignment ImageAlign { get; set; } = ContentAlignment.MiddleCenter;

        public Image Image
        {
            get => image;
            set { image = value; Invalidate(); }
        }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var back = hover && !HoverColor.IsEmpty ? HoverColor : BaseColor;
            if (!back.IsEmpty && back.A > 0)
                using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, ClientRectangle);
            var img = hover && HoverImage != null ? HoverImage : (image ?? NormalImage);
            if (img != null)
                e.Graphics.DrawImage(img, Place(img.Size, ClientRectangle, ImageAlign));
            base.OnPaint(e);
        }
    }

    /// <summary>An image element; with Images set it shows the first frame.</summary>
    public class DuiPictureBox : DuiBaseControl
    {
        private Image image;

        public Image Image { get => image; set { image = value; Invalidate(); } }
        public Image[] Images { get; set; }
        public PictureBoxSizeMode SizeMode { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var img = image ?? (Images != null && Images.Length > 0 ? Images[0] : null);
            if (img == null) return;
            switch (SizeMode)
            {
                case PictureBoxSizeMode.StretchImage:
                case PictureBoxSizeMode.Zoom:
                    e.Graphics.DrawImage(img, ClientRectangle); break;
                case PictureBoxSizeMode.CenterImage:
                    e.Graphics.DrawImage(img, Place(img.Size, ClientRectangle, ContentAlignment.MiddleCenter)); break;
                default:
                    e.Graphics.DrawImage(img, new Rectangle(Point.Empty, img.Size)); break;
            }
        }
    }

    /// <summary>A check box element.</summary>
    public class DuiCheckBox : DuiLabel
    {
        private CheckState state;

        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get => state != CheckState.Unchecked;
            set => CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        public CheckState CheckState
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                Invalidate();
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ContentAlignment CheckAlign { get; set; } = ContentAlignment.MiddleLeft;
        public Color CheckFlagColor { get; set; }
        public Color CheckFlagColorDisabled { get; set; }
        public Color CheckRectBackColorDisabled { get; set; }
        public Color CheckRectBackColorHighLight { get; set; }
        public Color CheckRectBackColorNormal { get; set; }
        public Color CheckRectBackColorPressed { get; set; }
        public Color CheckRectColor { get; set; }
        public Color CheckRectColorDisabled { get; set; }
        public int CheckRectWidth { get; set; } = 14;
        public int InnerPaddingWidth { get; set; }
        public int InnerRectInflate { get; set; }
        public int SpaceBetweenCheckMarkAndText { get; set; } = 3;
        public Color TextColorDisabled { get; set; }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) Checked = !Checked;
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var box = new Rectangle(0, (Height - CheckRectWidth) / 2, CheckRectWidth, CheckRectWidth);
            ControlPaint.DrawCheckBox(e.Graphics, box, Checked ? ButtonState.Checked : ButtonState.Normal);
            var r = new Rectangle(CheckRectWidth + SpaceBetweenCheckMarkAndText, 0, Width - CheckRectWidth - SpaceBetweenCheckMarkAndText, Height);
            DrawText(e.Graphics, Text, Font, ForeColor, r, ContentAlignment.MiddleLeft, false);
        }
    }
}

namespace DSkin.DirectUI.Controls
{
}

namespace DSkin.DirectUI.Controls
{
    /// <summary>
    /// DSkin's DirectUI control namespace: 015's tree templates import it but call nothing of it, so
    /// this empty type only lets the namespace exist.
    /// </summary>
    internal static class ControlsNamespace
    {
    }
}
