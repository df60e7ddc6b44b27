// The maker's skin helpers of DetectionTool2 (DetectionTool2.SkinClass), missing from the parts:
// written from their callers (SkinPainter and the skinned controls of the forms).
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DetectionTool2.SkinClass
{
    /// <summary>The mouse state a skinned control paints itself in.</summary>
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused
    }

    /// <summary>Which corners of a skinned control are rounded.</summary>
    public enum RoundStyle
    {
        None,
        All,
        Left,
        Right,
        Top,
        Bottom,
        BottomLeft,
        BottomRight
    }

    /// <summary>Builds the outline of a rectangle whose chosen corners are rounded.</summary>
    public static class GraphicsPathHelper
    {
        /// <summary>
        /// radius is the corner's diameter; correction shrinks the rectangle by one pixel on the
        /// right and bottom, as a pen draws outlines there.
        /// </summary>
        public static GraphicsPath CreatePath(Rectangle rect, int radius, RoundStyle style, bool correction)
        {
            GraphicsPath path = new GraphicsPath();
            int c = correction ? 1 : 0;
            int right = rect.Right - c;
            int bottom = rect.Bottom - c;
            if (style == RoundStyle.None || radius <= 0)
            {
                path.AddRectangle(new Rectangle(rect.X, rect.Y, rect.Width - c, rect.Height - c));
                path.CloseFigure();
                return path;
            }
            bool tl = style == RoundStyle.All || style == RoundStyle.Left || style == RoundStyle.Top;
            bool tr = style == RoundStyle.All || style == RoundStyle.Right || style == RoundStyle.Top;
            bool br = style == RoundStyle.All || style == RoundStyle.Right || style == RoundStyle.Bottom || style == RoundStyle.BottomRight;
            bool bl = style == RoundStyle.All || style == RoundStyle.Left || style == RoundStyle.Bottom || style == RoundStyle.BottomLeft;
            if (tl) path.AddArc(rect.X, rect.Y, radius, radius, 180, 90); else path.AddLine(rect.X, rect.Y, rect.X, rect.Y);
            if (tr) path.AddArc(right - radius, rect.Y, radius, radius, 270, 90); else path.AddLine(right, rect.Y, right, rect.Y);
            if (br) path.AddArc(right - radius, bottom - radius, radius, radius, 0, 90); else path.AddLine(right, bottom, right, bottom);
            if (bl) path.AddArc(rect.X, bottom - radius, radius, radius, 90, 90); else path.AddLine(rect.X, bottom, rect.X, bottom);
            path.CloseFigure();
            return path;
        }
    }
}

namespace DetectionTool2.SkinClass
{
    /// <summary>Extra painting for the skinned buttons.</summary>
    public static class ControlPaintEx
    {
        /// <summary>
        /// Lays a white glow over the lower part of glassRect: alphaCenter is the glow's opacity at
        /// its centre, alphaSurround at its edge.
        /// </summary>
        public static void DrawGlass(Graphics g, RectangleF glassRect, int alphaCenter, int alphaSurround)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(glassRect);
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    brush.CenterColor = Color.FromArgb(alphaCenter, Color.White);
                    brush.SurroundColors = new Color[] { Color.FromArgb(alphaSurround, Color.White) };
                    brush.CenterPoint = new PointF(glassRect.X + glassRect.Width / 2f, glassRect.Y + glassRect.Height / 2f);
                    g.FillPath(brush, path);
                }
            }
        }
    }
}
