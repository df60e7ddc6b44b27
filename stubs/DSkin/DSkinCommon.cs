// Stand-in for the DSkin UI library (DSkin.dll, not served): shared helpers of the stand-in
// controls (border settings, background render settings, window moving).
// Only what the suite calls; the controls derive from the matching Windows Forms controls.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSkin
{
    /// <summary>How a form caption is drawn.</summary>
    public enum TextShowModes { None, Left, Center, Text, Ordinary, Hide }

    /// <summary>Corner used as the resize grip.</summary>
    public enum ResizeGridLocation { NorthWest, NorthEast, BottomLeft, BottomRight }

    /// <summary>Lets the user drag a window by a control that is not its caption.</summary>
    public static class NativeMethods
    {
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 2;

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Starts moving the window of <paramref name="handle"/> as if its caption was pressed.</summary>
        public static void MouseToMoveControl(IntPtr handle)
        {
            ReleaseCapture();
            SendMessage(handle, WM_NCLBUTTONDOWN, (IntPtr)HTCAPTION, IntPtr.Zero);
        }
    }
}

namespace DSkin.Common
{
    /// <summary>Width and colour of each of the four borders of a control; painted by <see cref="BorderPainter"/>.</summary>
    public class Borders
    {
        private readonly Control owner;

        public Borders() { }
        public Borders(Control owner) { this.owner = owner; }

        private Color left = Color.Empty, top = Color.Empty, right = Color.Empty, bottom = Color.Empty;
        private int leftW, topW, rightW, bottomW;

        public Color LeftColor { get => left; set { left = value; Changed(); } }
        public Color TopColor { get => top; set { top = value; Changed(); } }
        public Color RightColor { get => right; set { right = value; Changed(); } }
        public Color BottomColor { get => bottom; set { bottom = value; Changed(); } }
        public int LeftWidth { get => leftW; set { leftW = value; Changed(); } }
        public int TopWidth { get => topW; set { topW = value; Changed(); } }
        public int RightWidth { get => rightW; set { rightW = value; Changed(); } }
        public int BottomWidth { get => bottomW; set { bottomW = value; Changed(); } }

        /// <summary>Sets all four colours; reads the left one.</summary>
        public Color AllColor
        {
            get => left;
            set { left = top = right = bottom = value; Changed(); }
        }

        /// <summary>Sets all four widths; reads the left one.</summary>
        public int AllWidth
        {
            get => leftW;
            set { leftW = topW = rightW = bottomW = value; Changed(); }
        }

        private void Changed() { owner?.Invalidate(); }

        /// <summary>Paints the borders inside <paramref name="bounds"/>.</summary>
        public void Paint(Graphics g, Rectangle bounds)
        {
            Fill(g, left, new Rectangle(bounds.Left, bounds.Top, leftW, bounds.Height));
            Fill(g, top, new Rectangle(bounds.Left, bounds.Top, bounds.Width, topW));
            Fill(g, right, new Rectangle(bounds.Right - rightW, bounds.Top, rightW, bounds.Height));
            Fill(g, bottom, new Rectangle(bounds.Left, bounds.Bottom - bottomW, bounds.Width, bottomW));
        }

        private static void Fill(Graphics g, Color c, Rectangle r)
        {
            if (c.IsEmpty || c.A == 0 || r.Width <= 0 || r.Height <= 0) return;
            using (var b = new SolidBrush(c)) g.FillRectangle(b, r);
        }
    }

}

namespace DSkin.DirectUI
{
    /// <summary>Border and corner settings of a control's background.</summary>
    public class DuiBackgroundRender
    {
        private readonly Control owner;
        public DuiBackgroundRender() { }
        public DuiBackgroundRender(Control owner) { this.owner = owner; }

        private Color borderColor = Color.Empty;
        private int borderWidth = 1;
        private bool renderBorders;
        private int radius;

        public Color BorderColor { get => borderColor; set { borderColor = value; owner?.Invalidate(); } }
        public int BorderWidth { get => borderWidth; set { borderWidth = value; owner?.Invalidate(); } }
        public bool RenderBorders { get => renderBorders; set { renderBorders = value; owner?.Invalidate(); } }
        public int Radius { get => radius; set { radius = value; owner?.Invalidate(); } }

        /// <summary>Draws the border when RenderBorders is on and a colour is set.</summary>
        public void Paint(Graphics g, Rectangle bounds)
        {
            if (!renderBorders || borderColor.IsEmpty || borderWidth <= 0) return;
            using (var pen = new Pen(borderColor, borderWidth))
            {
                var r = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                g.DrawRectangle(pen, r);
            }
        }
    }

    /// <summary>Mouse event data of the DirectUI elements; carries the element that raised it.</summary>
    public class DuiMouseEventArgs : MouseEventArgs
    {
        public DuiMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta) { }

        public DuiMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, DSkin.DirectUI.DuiBaseControl originalSource)
            : base(button, clicks, x, y, delta)
        {
            OriginalSource = originalSource;
        }

        /// <summary>The element the mouse acted on.</summary>
        public DSkin.DirectUI.DuiBaseControl OriginalSource { get; set; }
    }

    /// <summary>Text effect of labels and progress bars.</summary>
    public enum TextEffects { None, Shadow, Glow }
}
