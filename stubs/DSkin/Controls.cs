// Stand-in for the DSkin UI library (DSkin.dll, not served): the DSkin.Controls controls, each
// derived from the matching Windows Forms control, with only the members the suite calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using DSkin.Common;
using DSkin.DirectUI;

namespace DSkin.Controls
{
    public enum ePageImagePosition { Left, Right, Top, Bottom }
    public enum GridLineShowModes { None, Horizontal, Vertical, Both }

    /// <summary>One colour stop of a <see cref="DSkinLinearGradientBrush"/>.</summary>
    public class BlendColor
    {
        public BlendColor() { }
        public BlendColor(Color color, float position) { Color = color; Position = position; }
        public Color Color { get; set; }
        public float Position { get; set; }
    }

    /// <summary>A linear gradient described by colour stops; <see cref="CreateBrush"/> makes the GDI+ brush.</summary>
    public class DSkinLinearGradientBrush
    {
        public List<BlendColor> Colors { get; } = new List<BlendColor>();
        public bool GammaCorrection { get; set; }
        public int Width { get; set; }
        public WrapMode WrapMode { get; set; }

        public Brush CreateBrush(Rectangle r)
        {
            if (Colors.Count == 0 || r.Width <= 0 || r.Height <= 0) return new SolidBrush(Color.Transparent);
            var b = new LinearGradientBrush(r, Colors[0].Color, Colors[Colors.Count - 1].Color, LinearGradientMode.Horizontal);
            b.GammaCorrection = GammaCorrection;
            if (Colors.Count > 1)
            {
                var stops = new List<BlendColor>(Colors);
                stops.Sort((a, c) => a.Position.CompareTo(c.Position));
                b.InterpolationColors = new ColorBlend
                {
                    Colors = stops.ConvertAll(s => s.Color).ToArray(),
                    Positions = stops.ConvertAll(s => s.Position).ToArray()
                };
            }
            return b;
        }
    }

    /// <summary>Base control with DSkin borders.</summary>
    public class DSkinBaseControl : Control
    {
        public DSkinBaseControl()
        {
            Borders = new Borders(this);
            DuiBackgroundRender = new DuiBackgroundRender(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public bool BitmapCache { get; set; }
        public Color TransparencyKey { get; set; }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Paint(e.Graphics, ClientRectangle);
            DuiBackgroundRender.Paint(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>Hosts an ordinary control among DirectUI elements.</summary>
    public class ControlHost : DuiBaseControl
    {
        private Control control;
        public Color TransparencyKey { get; set; }
        public Control Control
        {
            get => control;
            set
            {
                if (control != null) Controls.Remove(control);
                control = value;
                if (control != null) { control.Dock = DockStyle.Fill; Controls.Add(control); }
            }
        }
    }

    public class DSkinLabel : Label
    {
        public DSkinLabel()
        {
            DuiBackgroundRender = new DuiBackgroundRender(this);
            Borders = new Borders(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public Borders Borders { get; }
        public Color EffectColor { get; set; }
        public TextEffects TextEffect { get; set; }
        public Padding TextInnerPadding { get => Padding; set => Padding = value; }
        public bool BitmapCache { get; set; }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Paint(e.Graphics, ClientRectangle);
            DuiBackgroundRender.Paint(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>Label that shows HTML text; here the markup is stripped and the text shown.</summary>
    public class DSkinHtmlLabel : Label
    {
        public string BaseStylesheet { get; set; }
        public override string Text
        {
            get => base.Text;
            set => base.Text = value;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            var plain = System.Text.RegularExpressions.Regex.Replace(Text ?? "", "<br\\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            plain = System.Text.RegularExpressions.Regex.Replace(plain, "<[^>]*>", "");
            plain = System.Net.WebUtility.HtmlDecode(plain);
            TextRenderer.DrawText(e.Graphics, plain, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }

    public class DSkinPanel : Panel
    {
        public DSkinPanel()
        {
            Borders = new Borders(this);
            DuiBackgroundRender = new DuiBackgroundRender(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
        }
        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        /// <summary>Drawing attributes for the background image (e.g. opacity).</summary>
        public ImageAttributes ImageAttribute { get; set; }
        public Image RightBottom { get; set; }
        public bool BitmapCache { get; set; }
        public Color TransparencyKey { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (BackgroundImage != null && ImageAttribute != null)
            {
                using (var b = new SolidBrush(BackColor)) e.Graphics.FillRectangle(b, ClientRectangle);
                var img = BackgroundImage;
                var dest = BackgroundImageLayout == ImageLayout.Stretch ? ClientRectangle : new Rectangle(Point.Empty, img.Size);
                e.Graphics.DrawImage(img, dest, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ImageAttribute);
            }
            else
                base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (RightBottom != null)
                e.Graphics.DrawImage(RightBottom, Width - RightBottom.Width, Height - RightBottom.Height);
            Borders.Paint(e.Graphics, ClientRectangle);
            DuiBackgroundRender.Paint(e.Graphics, ClientRectangle);
        }
    }

    public class DSkinNewPanel : DSkinPanel
    {
        public DSkinNewPanel() { AutoScroll = true; }
        public DSkinHScrollBar DSkinHScrollBar { get; } = new DSkinHScrollBar();
        public DSkinVScrollBar DSkinVScrollBar { get; } = new DSkinVScrollBar();
    }

    public class DSkinFlowLayoutPanel : FlowLayoutPanel
    {
        public DSkinFlowLayoutPanel() { Borders = new Borders(this); DuiBackgroundRender = new DuiBackgroundRender(this); }
        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public Image RightBottom { get; set; }
        public bool BitmapCache { get; set; }
        public DSkinVScrollBar VScrollBar { get; } = new DSkinVScrollBar();
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Paint(e.Graphics, ClientRectangle);
        }
    }

    public class DSkinTableLayoutPanel : TableLayoutPanel
    {
        public Image RightBottom { get; set; }
        public bool BitmapCache { get; set; }
    }

    public class DSkinPictureBox : PictureBox
    {
        private Image[] images;
        public DSkinPictureBox() { DuiBackgroundRender = new DuiBackgroundRender(this); }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        /// <summary>Frames; the first is shown when no Image is set.</summary>
        public Image[] Images
        {
            get => images;
            set { images = value; if (Image == null && value != null && value.Length > 0) Image = value[0]; }
        }
    }

    /// <summary>Button with hover/press colours and images.</summary>
    public class DSkinButton : Button
    {
        private bool hover, press;
        private Image normalImage;

        public DSkinButton()
        {
            Borders = new Borders(this);
            DuiBackgroundRender = new DuiBackgroundRender(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            FlatStyle = FlatStyle.Flat;
        }

        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public bool AdaptImage { get; set; }
        public Color BaseColor { get; set; }
        public Color HoverColor { get; set; }
        public Color PressColor { get; set; }
        public Color ButtonBorderColor { get; set; }
        public int ButtonBorderWidth { get; set; } = 1;
        public bool ShowButtonBorder { get; set; } = true;
        public bool IsPureColor { get; set; }
        public int Radius { get; set; }
        public Image HoverImage { get; set; }
        public Image PressedImage { get; set; }
        public Point ImageOffset { get; set; }
        public Padding TextInnerPadding { get; set; }
        public int TextPadding { get; set; }
        public TextRenderingHint TextRenderMode { get; set; }
        public Image NormalImage { get => normalImage; set { normalImage = value; Invalidate(); } }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; press = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { press = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { press = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var parentBack = Parent?.BackColor ?? SystemColors.Control;
            using (var pb = new SolidBrush(parentBack.A == 255 ? parentBack : SystemColors.Control)) g.FillRectangle(pb, ClientRectangle);
            var back = press && !PressColor.IsEmpty ? PressColor : hover && !HoverColor.IsEmpty ? HoverColor : !BaseColor.IsEmpty ? BaseColor : BackColor;
            if (back.A > 0) using (var b = new SolidBrush(back)) g.FillRectangle(b, ClientRectangle);
            var img = press && PressedImage != null ? PressedImage : hover && HoverImage != null ? HoverImage : normalImage;
            if (img != null)
                g.DrawImage(img, AdaptImage ? ClientRectangle : new Rectangle(Point.Empty, img.Size));
            if (Image != null)
            {
                var r = DuiBaseControl_Place(Image.Size, ClientRectangle, ImageAlign);
                r.Offset(ImageOffset);
                g.DrawImage(Image, r);
            }
            if (ShowButtonBorder && !ButtonBorderColor.IsEmpty && ButtonBorderWidth > 0)
                using (var pen = new Pen(ButtonBorderColor, ButtonBorderWidth)) g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            var tr = new Rectangle(TextInnerPadding.Left, TextInnerPadding.Top, Width - TextInnerPadding.Horizontal, Height - TextInnerPadding.Vertical);
            TextRenderer.DrawText(g, Text, Font, tr, Enabled ? ForeColor : SystemColors.GrayText, TextAlignFlags(TextAlign) | TextFormatFlags.WordBreak);
        }

        private static Rectangle DuiBaseControl_Place(Size s, Rectangle r, ContentAlignment a)
        {
            int x = r.X, y = r.Y + (r.Height - s.Height) / 2;
            if (a == ContentAlignment.TopCenter || a == ContentAlignment.MiddleCenter || a == ContentAlignment.BottomCenter) x = (r.Width - s.Width) / 2;
            if (a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight) x = r.Right - s.Width;
            if (a == ContentAlignment.TopLeft || a == ContentAlignment.TopCenter || a == ContentAlignment.TopRight) y = r.Y;
            if (a == ContentAlignment.BottomLeft || a == ContentAlignment.BottomCenter || a == ContentAlignment.BottomRight) y = r.Bottom - s.Height;
            return new Rectangle(new Point(x, y), s);
        }

        internal static TextFormatFlags TextAlignFlags(ContentAlignment a)
        {
            TextFormatFlags h = TextFormatFlags.HorizontalCenter, v = TextFormatFlags.VerticalCenter;
            if (a == ContentAlignment.TopLeft || a == ContentAlignment.MiddleLeft || a == ContentAlignment.BottomLeft) h = TextFormatFlags.Left;
            if (a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight) h = TextFormatFlags.Right;
            if (a == ContentAlignment.TopLeft || a == ContentAlignment.TopCenter || a == ContentAlignment.TopRight) v = TextFormatFlags.Top;
            if (a == ContentAlignment.BottomLeft || a == ContentAlignment.BottomCenter || a == ContentAlignment.BottomRight) v = TextFormatFlags.Bottom;
            return h | v;
        }
    }

    public class DSkinCheckBox : CheckBox
    {
        public Color CheckFlagColor { get; set; }
        public Color CheckFlagColorDisabled { get; set; }
        public Color CheckRectBackColorDisabled { get; set; }
        public Color CheckRectBackColorHighLight { get; set; }
        public Color CheckRectBackColorNormal { get; set; }
        public Color CheckRectBackColorPressed { get; set; }
        public Color CheckRectColor { get; set; }
        public Color CheckRectColorDisabled { get; set; }
        public int CheckRectWidth { get; set; }
        public int InnerPaddingWidth { get; set; }
        public int InnerRectInflate { get; set; }
        public int SpaceBetweenCheckMarkAndText { get; set; }
        public Color TextColorDisabled { get; set; }
        public TextRenderingHint TextRenderingHint { get; set; }
    }

    /// <summary>Text box with a watermark shown while it is empty.</summary>
    public class DSkinTextBox : TextBox
    {
        private string waterText;
        public DSkinTextBox() { Borders = new Borders(this); }
        public Borders Borders { get; }
        public bool BitmapCache { get; set; }
        public Color BorderColor { get; set; }
        public Color FocusedBorderColor { get; set; }
        public Color HoverBorderColor { get; set; }
        public Color TransparencyKey { get; set; }
        public Color WaterColor { get; set; } = Color.Gray;
        public Font WaterFont { get; set; }
        public Point WaterTextOffset { get; set; }
        public string WaterText { get => waterText; set { waterText = value; Invalidate(); } }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // WM_PAINT: draw the watermark over an empty, unfocused box.
            if (m.Msg == 0x000F && string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(waterText) && !Focused)
                using (var g = CreateGraphics())
                    TextRenderer.DrawText(g, waterText, WaterFont ?? Font, new Point(1 + WaterTextOffset.X, 1 + WaterTextOffset.Y), WaterColor);
        }
    }

    public class DSkinToolTip : ToolTip
    {
        public DSkinToolTip() { }
        public DSkinToolTip(IContainer container) : base(container) { }
        public Color BackColor2 { get; set; }
        public Color Border { get; set; }
        public Size ImageSize { get; set; }
        public double Opacity { get; set; } = 1;
        public TextRenderingHint TextRenderingHint { get; set; }
        public Color TipFore { get; set; }
        public Color TitleFore { get; set; }
    }

    public class DSkinProgressBar : ProgressBar
    {
        public DSkinProgressBar() { DuiBackgroundRender = new DuiBackgroundRender(this); SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public Color[] ForeColors { get; set; }
        public float ForeColorsAngle { get; set; }
        public Image ForeImage { get; set; }
        public ForeImageDrawModes ForeImageDrawMode { get; set; }
        public ContentAlignment TextAlign { get; set; }
        public TextEffects TextEffect { get; set; }
    }

    /// <summary>How DSkinProgressBar draws its ForeImage (026's splash centres it).</summary>
    public enum ForeImageDrawModes
    {
        Center
    }

    public class DSkinUserControl : UserControl
    {
        public DSkinUserControl() { Borders = new Borders(this); }
        public Borders Borders { get; }
        public bool BitmapCache { get; set; }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Paint(e.Graphics, ClientRectangle);
        }
    }

    public class DSkinHScrollBar : HScrollBar
    {
        /// <summary>The skinned bars may be given a transparent colour.</summary>
        public DSkinHScrollBar() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public Color ScrollBarNormalColor { get; set; }
        public Color ScrollBarHoverColor { get; set; }
        public Color ScrollBarPressColor { get; set; }
        public bool ShowArrow { get; set; } = true;
        public bool Fillet { get; set; }
        public Color ArrowNormalColor { get; set; }
        public Color ArrowHoverColor { get; set; }
        public Color ArrowPressColor { get; set; }
        public Padding ScrollBarPartitionWidth { get; set; }
        public bool BitmapCache { get; set; }
    }

    public class DSkinVScrollBar : VScrollBar
    {
        /// <summary>The skinned bars may be given a transparent colour.</summary>
        public DSkinVScrollBar() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
        public Color ScrollBarNormalColor { get; set; }
        public Color ScrollBarHoverColor { get; set; }
        public Color ScrollBarPressColor { get; set; }
        public bool ShowArrow { get; set; } = true;
        public bool Fillet { get; set; }
        public Color ArrowNormalColor { get; set; }
        public Color ArrowHoverColor { get; set; }
        public Color ArrowPressColor { get; set; }
        public Padding ScrollBarPartitionWidth { get; set; }
        public bool BitmapCache { get; set; }
    }

    /// <summary>Shows one FontAwesome glyph (<see cref="DSkin.Common.FontAwesomeChars"/>) as its text.</summary>
    public class DSkinIcon : Label
    {
        private char icon;
        public char Icon { get => icon; set { icon = value; Text = value.ToString(); } }
    }

    /// <summary>Tab control; the tab strip colours and images are kept for callers.</summary>
    public class DSkinTabControl : TabControl
    {
        public bool BitmapCache { get; set; }
        public int DividingLineWidth { get; set; }
        public Color[] HoverBackColors { get; set; }
        public Color[] NormalBackColors { get; set; }
        public Color[] SelectedBackColors { get; set; }
        public Size ImgSize { get; set; }
        public Image ItemBackgroundImage { get; set; }
        public Image ItemBackgroundImageHover { get; set; }
        public Image ItemBackgroundImageSelected { get; set; }
        public ePageImagePosition PageImagePosition { get; set; }
        public Color SelectedBottomLineColor { get; set; }
        public uint SelectedBottomLineHeight { get; set; }
        public Color UpdownBtnArrowNormalColor { get; set; }
        public Color UpdownBtnArrowPressColor { get; set; }
        public Color UpdownBtnBackColor { get; set; }
        public Color UpdownBtnBorderColor { get; set; }
    }

    public class DSkinTabPage : TabPage
    {
        public Image TabItemImage { get; set; }
    }

    /// <summary>Items of a <see cref="DSkinListBox"/> or <see cref="DSkinTabBar"/>: each item is a child control.</summary>
    public class DuiItemCollection : IEnumerable<DuiBaseControl>
    {
        private readonly Control owner;
        private readonly List<DuiBaseControl> items = new List<DuiBaseControl>();
        internal DuiItemCollection(Control owner) { this.owner = owner; }

        public int Count => items.Count;
        public DuiBaseControl this[int index] => items[index];

        public void Add(DuiBaseControl item)
        {
            items.Add(item);
            owner.Controls.Add(item);
            Changed();
        }

        public void AddRange(DuiBaseControl[] list) { foreach (var i in list) Add(i); }

        public void Remove(DuiBaseControl item)
        {
            if (items.Remove(item)) owner.Controls.Remove(item);
            Changed();
        }

        public void RemoveAt(int index) => Remove(items[index]);

        public void Clear()
        {
            foreach (var i in items) owner.Controls.Remove(i);
            items.Clear();
            Changed();
        }

        public bool Contains(DuiBaseControl item) => items.Contains(item);
        public int IndexOf(DuiBaseControl item) => items.IndexOf(item);

        /// <summary>Items whose Name is <paramref name="name"/> (with their children when searchAll is set).</summary>
        public DuiBaseControl[] Find(string name, bool searchAll)
        {
            var found = new List<DuiBaseControl>();
            foreach (var i in items)
            {
                if (i.Name == name) found.Add(i);
                if (searchAll)
                    foreach (var c in i.Controls.Find(name, true))
                        if (c is DuiBaseControl d) found.Add(d);
            }
            return found.ToArray();
        }

        public IEnumerator<DuiBaseControl> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        private void Changed() { (owner as IDuiItemsOwner)?.LayoutItems(); }
    }

    internal interface IDuiItemsOwner { void LayoutItems(); }

    /// <summary>List of DirectUI items laid out one after another in <see cref="Orientation"/>.</summary>
    public class DSkinListBox : Panel, IDuiItemsOwner, ISupportInitialize
    {
        private Orientation orientation = Orientation.Vertical;
        private double value;

        public DSkinListBox()
        {
            Items = new DuiItemCollection(this);
            Borders = new Borders(this);
            DuiBackgroundRender = new DuiBackgroundRender(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public DuiItemCollection Items { get; }
        public Borders Borders { get; }
        public DuiBackgroundRender DuiBackgroundRender { get; }
        public DSkinVScrollBar InnerScrollBar { get; } = new DSkinVScrollBar();
        public bool EnabledFloat { get; set; }
        public bool FloatLeft { get; set; }
        public int ScrollBarWidth { get; set; }
        public bool ShowScrollBar { get; set; } = true;
        public bool SmoothScroll { get; set; }
        /// <summary>Lays items out in several rows/columns when they do not fit in one.</summary>
        public bool Ulmul { get; set; }
        public bool BitmapCache { get; set; }

        public Orientation Orientation
        {
            get => orientation;
            set { orientation = value; LayoutItems(); }
        }

        /// <summary>Scroll position from 0 to 1.</summary>
        public double Value
        {
            get => value;
            set { this.value = Math.Max(0, Math.Min(1, value)); LayoutItems(); }
        }

        public void BeginInit() { }
        public void EndInit() { LayoutItems(); }

        protected override void OnResize(EventArgs eventargs) { base.OnResize(eventargs); LayoutItems(); }

        public void LayoutItems()
        {
            int x = 0, y = 0, line = 0, total = 0;
            foreach (DuiBaseControl i in Items)
            {
                if (!i.Visible) continue;
                var m = i.Margin;
                if (orientation == Orientation.Horizontal)
                {
                    if (Ulmul && x > 0 && x + m.Horizontal + i.Width > Width) { x = 0; y += line; line = 0; }
                    i.Location = new Point(x + m.Left, y + m.Top);
                    x += m.Horizontal + i.Width;
                    line = Math.Max(line, m.Vertical + i.Height);
                    total = Math.Max(total, x);
                }
                else
                {
                    if (Ulmul && y > 0 && y + m.Vertical + i.Height > Height) { y = 0; x += line; line = 0; }
                    i.Location = new Point(x + m.Left, y + m.Top);
                    y += m.Vertical + i.Height;
                    line = Math.Max(line, m.Horizontal + i.Width);
                    total = Math.Max(total, y);
                }
            }
            // Scroll: shift the items by Value times the part that does not fit.
            int extent = orientation == Orientation.Horizontal ? Width : Height;
            int shift = (int)((total - extent) > 0 ? (total - extent) * value : 0);
            if (shift != 0)
                foreach (DuiBaseControl i in Items)
                    i.Location = orientation == Orientation.Horizontal ? new Point(i.Left - shift, i.Top) : new Point(i.Left, i.Top - shift);
        }
    }

    /// <summary>Tab bar: a row (or column) of tab items scrolled by <see cref="ListTop"/>.</summary>
    public class DSkinTabBar : Panel, IDuiItemsOwner
    {
        private Orientation orientation = Orientation.Horizontal;
        private int listTop;
        private int selectedIndex = -1;

        public DSkinTabBar() { Items = new DuiItemCollection(this); SetStyle(ControlStyles.SupportsTransparentBackColor, true); }

        public DuiItemCollection Items { get; }
        public TabControl TabControl { get; set; }
        public bool EnabledLayoutContent { get; set; } = true;
        public Orientation Orientation { get => orientation; set { orientation = value; LayoutItems(); } }

        /// <summary>Offset of the first item (0 or negative when scrolled).</summary>
        public int ListTop { get => listTop; set { listTop = value; LayoutItems(); } }

        /// <summary>Length of all items together along the bar.</summary>
        public int ContentLength { get; private set; }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                selectedIndex = value;
                if (TabControl != null && value >= 0 && value < TabControl.TabPages.Count) TabControl.SelectedIndex = value;
                foreach (DuiBaseControl i in Items)
                    if (i is DSkinTabItem t) t.IsSelected = Items.IndexOf(i) == value;
            }
        }

        public event EventHandler SelectedIndexChanged;

        /// <summary>Selects <paramref name="item"/>.</summary>
        public void SetSelect(DSkinTabItem item)
        {
            SelectedIndex = Items.IndexOf(item);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResize(EventArgs eventargs) { base.OnResize(eventargs); LayoutItems(); }

        public void LayoutItems()
        {
            if (!EnabledLayoutContent) return;
            int pos = listTop;
            int len = 0;
            foreach (DuiBaseControl i in Items)
            {
                if (!i.Visible) continue;
                var m = i.Margin;
                if (orientation == Orientation.Horizontal)
                {
                    i.Location = new Point(pos + m.Left, m.Top);
                    pos += m.Horizontal + i.Width; len += m.Horizontal + i.Width;
                }
                else
                {
                    i.Location = new Point(m.Left, pos + m.Top);
                    pos += m.Vertical + i.Height; len += m.Vertical + i.Height;
                }
            }
            ContentLength = len;
        }
    }

    /// <summary>One tab of a <see cref="DSkinTabBar"/>.</summary>
    public class DSkinTabItem : DuiButton
    {
        private bool selected;
        public override bool IsSelected { get => selected; set { selected = value; Invalidate(); } }
        public Color SelectedColor { get; set; }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (selected && !SelectedColor.IsEmpty)
                using (var b = new SolidBrush(SelectedColor)) e.Graphics.FillRectangle(b, ClientRectangle);
            base.OnPaint(e);
        }
    }

    /// <summary>Node of a <see cref="DSkinTreeView"/>, drawn by an instance of its Template type.</summary>
    public class DSkinTreeViewNode
    {
        private bool open;
        public DSkinTreeViewNode() { Nodes = new DSkinTreeViewNodeCollection(this); }
        public string Text { get; set; }
        public object Tag { get; set; }
        /// <summary>Template control type (a DSkinTreeViewNodeTemplate); null uses a plain label.</summary>
        public Type Template { get; set; }
        public DSkinTreeViewNodeCollection Nodes { get; }
        public string Name { get; set; }
        /// <summary>The parent node, or the DSkinTreeView for a top-level node.</summary>
        public object ParentNode { get; internal set; }
        /// <summary>The tree the node is placed in.</summary>
        public DSkinTreeView TreeView { get; internal set; }
        /// <summary>The row element; its Controls[0] is the template instance.</summary>
        public DuiBaseControl Item { get; internal set; }
        public bool IsOpen => open;
        public void Open() { open = true; TreeView?.Rebuild(); }
        public void Close() { open = false; TreeView?.Rebuild(); }
        public void Toggle() { open = !open; TreeView?.Rebuild(); }
    }

    public class DSkinTreeViewNodeCollection : IEnumerable<DSkinTreeViewNode>
    {
        private readonly List<DSkinTreeViewNode> list = new List<DSkinTreeViewNode>();
        private readonly object owner;
        internal DSkinTreeViewNodeCollection(object owner) { this.owner = owner; }
        public int Count => list.Count;
        public DSkinTreeViewNode this[int i] => list[i];
        public void Add(DSkinTreeViewNode n) { n.ParentNode = owner; list.Add(n); TreeOf()?.Rebuild(); }
        public void Remove(DSkinTreeViewNode n) { list.Remove(n); TreeOf()?.Rebuild(); }
        public void Clear() { list.Clear(); TreeOf()?.Rebuild(); }
        private DSkinTreeView TreeOf()
        {
            object o = owner;
            while (o is DSkinTreeViewNode n) o = n.ParentNode;
            return o as DSkinTreeView;
        }
        public IEnumerator<DSkinTreeViewNode> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>Base of the node templates: a DirectUI element bound to its node.</summary>
    public class DSkinTreeViewNodeTemplate : DuiBaseControl
    {
        public DSkinTreeViewNodeTemplate() { }
        public DSkinTreeViewNodeTemplate(IContainer container) { container?.Add(this); }
        public DSkinTreeViewNode Node { get; set; }
        /// <summary>Whether the template offsets its children by its own position (kept, not used for layout).</summary>
        public bool AutoOffset { get; set; }
        /// <summary>Raised when the template is bound to its node and placed in the tree.</summary>
        public event EventHandler Load;
        internal void RaiseLoad() => Load?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Tree drawn as a column of rows; open nodes show their children below them.</summary>
    public class DSkinTreeView : Panel, ISupportInitialize
    {
        public DSkinTreeView() { AutoScroll = true; Nodes = new DSkinTreeViewNodeCollection(this); }
        public DSkinTreeViewNodeCollection Nodes { get; }
        public Image CloseHover { get; set; }
        public Image CloseNormal { get; set; }
        public Image ClosePressed { get; set; }
        public Image OpenHover { get; set; }
        public Image OpenNormal { get; set; }
        public Image OpenPressed { get; set; }
        public Color ItemBackColorHover { get; set; }
        public Color ItemBorderColorHover { get; set; }
        public Color ItemSelectedBackColor { get; set; }
        public Color ItemSelectedBorderColor { get; set; }
        public int ItemHeight { get; set; } = 28;

        internal void Rebuild()
        {
            SuspendLayout();
            Controls.Clear();
            int y = 0;
            foreach (var n in Nodes) y = Place(n, 0, y);
            ResumeLayout();
        }

        private int Place(DSkinTreeViewNode n, int level, int y)
        {
            n.TreeView = this;
            if (n.Item == null)
            {
                n.Item = new DuiBaseControl { Height = ItemHeight };
                Control t;
                if (n.Template != null && typeof(DSkinTreeViewNodeTemplate).IsAssignableFrom(n.Template))
                {
                    var tpl = (DSkinTreeViewNodeTemplate)Activator.CreateInstance(n.Template);
                    tpl.Node = n;
                    t = tpl;
                    n.Item.Height = Math.Max(tpl.Height, 1);
                }
                else
                    t = new Label { Text = n.Text, AutoEllipsis = true };
                t.Dock = DockStyle.Fill;
                n.Item.Controls.Add(t);
                (t as DSkinTreeViewNodeTemplate)?.RaiseLoad();
            }
            n.Item.Location = new Point(level * 16, y);
            n.Item.Width = Math.Max(0, ClientSize.Width - level * 16);
            Controls.Add(n.Item);
            y += n.Item.Height;
            if (n.IsOpen)
                foreach (var c in n.Nodes) y = Place(c, level + 1, y);
            return y;
        }
        // The designer code of 015's result views opens and closes the control's initialisation.
        public void BeginInit() { }
        public void EndInit() { }
    }
}
