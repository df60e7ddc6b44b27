// Stand-in for the CCWin (CSkin) UI library (CCWin.dll, not served): the skinned button, tab
// control, tree view, progress bar, grid and form the suite's controls derive from, each on the
// matching Windows Forms control, with only the members the suite calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinClass
{
    /// <summary>Mouse state a skinned control is drawn in.</summary>
    public enum ControlState { Normal, Hover, Pressed, Focused }

    /// <summary>Which corners are rounded.</summary>
    public enum RoundStyle { None, All, Left, Right, Top, Bottom, BottomLeft, BottomRight }

    internal static class RoundRect
    {
        /// <summary>Path of <paramref name="r"/> with the corners of <paramref name="style"/> rounded by <paramref name="radius"/>.</summary>
        public static GraphicsPath Create(Rectangle r, int radius, RoundStyle style)
        {
            var path = new GraphicsPath();
            int d = Math.Max(0, Math.Min(radius * 2, Math.Min(r.Width, r.Height)));
            bool tl = style == RoundStyle.All || style == RoundStyle.Left || style == RoundStyle.Top;
            bool tr = style == RoundStyle.All || style == RoundStyle.Right || style == RoundStyle.Top;
            bool br = style == RoundStyle.All || style == RoundStyle.Right || style == RoundStyle.Bottom || style == RoundStyle.BottomRight;
            bool bl = style == RoundStyle.All || style == RoundStyle.Left || style == RoundStyle.Bottom || style == RoundStyle.BottomLeft;
            if (d == 0) { path.AddRectangle(r); return path; }
            if (tl) path.AddArc(r.X, r.Y, d, d, 180, 90); else path.AddLine(r.X, r.Y, r.X, r.Y);
            if (tr) path.AddArc(r.Right - d, r.Y, d, d, 270, 90); else path.AddLine(r.Right, r.Y, r.Right, r.Y);
            if (br) path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90); else path.AddLine(r.Right, r.Bottom, r.Right, r.Bottom);
            if (bl) path.AddArc(r.X, r.Bottom - d, d, d, 90, 90); else path.AddLine(r.X, r.Bottom, r.X, r.Bottom);
            path.CloseFigure();
            return path;
        }
    }
}

namespace CCWin.SkinControl
{
    /// <summary>Page change animation of a SkinTabControl.</summary>
    public enum AnimationType { None, HorizSlide, VertSlide, Fade }

    /// <summary>Button drawn with state colours (or state images), rounded corners and border.</summary>
    public class SkinButton : Button
    {
        private ControlState state = ControlState.Normal;

        public SkinButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
        }

        public SkinButton(IContainer container) : this() { container?.Add(this); }

        public ControlState ControlState { get => state; set { state = value; Invalidate(); } }
        public RoundStyle RoundStyle { get; set; } = RoundStyle.All;
        public int Radius { get; set; } = 8;
        public Color BaseColor { get; set; } = Color.FromArgb(51, 161, 224);
        public Color MouseBaseColor { get; set; } = Color.FromArgb(77, 179, 232);
        public Color DownBaseColor { get; set; } = Color.FromArgb(41, 128, 185);
        public Color BorderColor { get; set; } = Color.FromArgb(9, 163, 220);
        public Color InnerBorderColor { get; set; } = Color.FromArgb(200, 250, 250, 250);
        public Image NormlBack { get; set; }
        public Image MouseBack { get; set; }
        public Image DownBack { get; set; }
        public bool IsDrawBorder { get; set; } = true;
        public bool IsDrawGlass { get; set; } = true;
        public bool FadeGlow { get; set; } = true;
        public Size ImageSize { get; set; } = new Size(18, 18);

        protected override void OnMouseEnter(EventArgs e) { ControlState = ControlState.Hover; base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { ControlState = ControlState.Normal; base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) ControlState = ControlState.Pressed; base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { ControlState = ClientRectangle.Contains(e.Location) ? ControlState.Hover : ControlState.Normal; base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var parent = Parent?.BackColor ?? SystemColors.Control;
            using (var pb = new SolidBrush(parent.A == 255 ? parent : SystemColors.Control)) g.FillRectangle(pb, ClientRectangle);
            var r = new Rectangle(0, 0, Width - 1, Height - 1);
            Image back = state == ControlState.Pressed ? DownBack : state == ControlState.Hover ? MouseBack : NormlBack;
            if (back != null)
                g.DrawImage(back, ClientRectangle);
            else
            {
                var color = state == ControlState.Pressed ? DownBaseColor : state == ControlState.Hover ? MouseBaseColor : BaseColor;
                using (var path = RoundRect.Create(r, Radius, RoundStyle))
                {
                    if (color.A > 0) using (var b = new SolidBrush(color)) g.FillPath(b, path);
                    if (IsDrawBorder && BorderColor.A > 0) using (var p = new Pen(BorderColor)) g.DrawPath(p, path);
                }
            }
            if (Image != null)
            {
                var s = ImageSize.IsEmpty ? Image.Size : ImageSize;
                g.DrawImage(Image, new Rectangle((Width - s.Width) / 2, (Height - s.Height) / 2, s.Width, s.Height));
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }

    /// <summary>Tab control whose tab heads are drawn from state images and text colours.</summary>
    public class SkinTabControl : TabControl
    {
        public enum ePageImagePosition { Left, Right, Top, Bottom }

        public SkinTabControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public AnimationType AnimatorType { get; set; }
        public Rectangle CloseRect { get; set; } = new Rectangle(2, 2, 12, 12);
        public Image HeadBack { get; set; }
        public Point ImgTxtOffset { get; set; }
        public Image PageArrowDown { get; set; }
        public Image PageArrowHover { get; set; }
        public Color PageBaseColor { get; set; }
        public Image PageCloseHover { get; set; }
        public Image PageCloseNormal { get; set; }
        public Image PageDown { get; set; }
        public Color PageDownTxtColor { get; set; } = Color.Black;
        public Image PageHover { get; set; }
        public Color PageHoverTxtColor { get; set; } = Color.Black;
        public ePageImagePosition PageImagePosition { get; set; }
        public Image PageNorml { get; set; }
        public Color PageNormlTxtColor { get; set; } = Color.Black;

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, ClientRectangle);
            if (HeadBack != null && TabCount > 0)
                g.DrawImage(HeadBack, new Rectangle(0, 0, Width, GetTabRect(0).Height));
            var mouse = PointToClient(MousePosition);
            for (int i = 0; i < TabCount; i++)
            {
                var r = GetTabRect(i);
                bool selected = i == SelectedIndex;
                bool hover = r.Contains(mouse);
                var img = selected ? PageDown : hover ? PageHover : PageNorml;
                if (img != null) g.DrawImage(img, r);
                else if (!PageBaseColor.IsEmpty) using (var b = new SolidBrush(PageBaseColor)) g.FillRectangle(b, r);
                var color = selected ? PageDownTxtColor : hover ? PageHoverTxtColor : PageNormlTxtColor;
                var tr = r;
                tr.Offset(ImgTxtOffset);
                TextRenderer.DrawText(g, TabPages[i].Text, Font, tr, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>Page of a SkinTabControl.</summary>
    public class SkinTabPage : TabPage
    {
        public Color BorderColor { get; set; }
        public Image TabItemImage { get; set; }
    }

    /// <summary>Tree view of the CCWin family.</summary>
    public class SkinTreeView : TreeView
    {
    }

    /// <summary>Progress bar drawn as a track and a bar with rounded corners and a formatted text.</summary>
    public class SkinProgressBar : ProgressBar
    {
        public SkinProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public SkinProgressBar(IContainer container) : this() { container?.Add(this); }

        public Image Back { get; set; }
        public Image BarBack { get; set; }
        public RoundStyle BarRadiusStyle { get; set; } = RoundStyle.All;
        public RoundStyle RadiusStyle { get; set; } = RoundStyle.All;
        public int Radius { get; set; } = 4;
        public Color TrackBack { get; set; } = Color.FromArgb(185, 185, 185);
        public Color TrackFore { get; set; } = Color.FromArgb(15, 181, 43);
        /// <summary>Format of the percentage text, e.g. "{0:0}%"; empty shows no text.</summary>
        public string FormatString { get; set; } = "{0:0.0}%";

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var r = new Rectangle(0, 0, Width - 1, Height - 1);
            if (Back != null) g.DrawImage(Back, ClientRectangle);
            else using (var path = RoundRect.Create(r, Radius, RadiusStyle)) using (var b = new SolidBrush(TrackBack)) g.FillPath(b, path);
            double ratio = Maximum > Minimum ? (double)(Value - Minimum) / (Maximum - Minimum) : 0;
            var bar = new Rectangle(0, 0, (int)(r.Width * ratio), r.Height);
            if (bar.Width > 0)
            {
                if (BarBack != null) g.DrawImage(BarBack, bar);
                else using (var path = RoundRect.Create(bar, Radius, BarRadiusStyle)) using (var b = new SolidBrush(TrackFore)) g.FillPath(b, path);
            }
            if (!string.IsNullOrEmpty(FormatString))
                TextRenderer.DrawText(g, string.Format(FormatString, ratio * 100), Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>Data grid with a header drawn from a background image or two colours.</summary>
    public class SkinDataGridView : DataGridView
    {
        public SkinDataGridView()
        {
            EnableHeadersVisualStyles = false;
        }

        public Image TitleBack { get; set; }

        public Color TitleBackColorBegin
        {
            get => ColumnHeadersDefaultCellStyle.BackColor;
            set => ColumnHeadersDefaultCellStyle.BackColor = value;
        }

        public Color TitleBackColorEnd { get; set; }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1 && (TitleBack != null || !TitleBackColorEnd.IsEmpty))
            {
                if (TitleBack != null)
                    e.Graphics.DrawImage(TitleBack, e.CellBounds);
                else
                    using (var b = new LinearGradientBrush(e.CellBounds, TitleBackColorBegin, TitleBackColorEnd, LinearGradientMode.Vertical))
                        e.Graphics.FillRectangle(b, e.CellBounds);
                e.PaintContent(e.CellBounds);
                e.Handled = true;
                return;
            }
            base.OnCellPainting(e);
        }
    }
}

namespace CCWin
{
    /// <summary>Skinned form of the CCWin family.</summary>
    public class CCSkinMain : Form
    {
    }
}
