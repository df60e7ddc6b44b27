/*
 * Creates a borderless, layered tool window that draws a soft shadow strip along one edge of an
 * owner window and keeps it beside and behind that owner. The constructor fills the opacity and
 * color tables, then registers a window class and creates a zero-sized native window. After that,
 * the owner drives it with UpdateSize, UpdateLocation or SetLocation, UpdateZOrder and SetVisible.
 * Every size, color or active-state change redraws the window by rendering a bitmap in
 * CreateShadowBitmap and pushing it through UpdateLayeredWindow in DrawShadowFormHandle. When
 * resizing is enabled, WindowProc sets a resize cursor chosen by GetHitTest on hover and raises
 * the resizing handlers on a left click. Dispose destroys the window, unregisters its class and
 * frees the handle that keeps the window-procedure delegate alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using DetectionTool2.UiLibrary.FormShadow;
using DetectionTool2.UiLibrary.FormShadow.Imports;

namespace ShadowWindowing
{
    /// <summary>
    /// Each instance covers one edge of one owner, and the constructor builds its class name from
    /// both, so the four shadows of a form get separate window classes.
    /// </summary>
    internal class ShadowWindow : IDisposable
    {
        #region Fields Definition

        /// <summary>
        /// WndProc delegate holder.
        /// </summary>
        private GCHandle wndProcHandle;

        /// <summary>
        /// Value indicating whether Dispose Methods is been called or not.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Form shadow handle.
        /// </summary>
        private IntPtr shadowHandle;

        /// <summary>
        /// Registered window class name.
        /// </summary>
        private string className;

        /// <summary>
        /// The instance argument is passed as zero, the same value that registration leaves in the
        /// class structure, because CreateWindowHandle sets only the name and the procedure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool UnregisterClassW(string lpClassName, IntPtr hInstance);

        /// <summary>
        /// Value indicating whether resizing through the shadow is enabled or not.
        /// </summary>
        private bool resizeEnabled;

        /// <summary>
        /// Owner form handle.
        /// </summary>
        private readonly IntPtr ownerHandle;

        /// <summary>
        /// Owner form shadow decorator.
        /// </summary>
        private readonly FormShadowDecorator decorator;

        /// <summary>
        /// Form shadow WndProc delegate.
        /// </summary>
        private WndProcDelegate wndProc;

        /// <summary>
        /// Form shadow graphics for dark color.
        /// </summary>
        private readonly List<Color> darkColors;

        /// <summary>
        /// Form shadow graphics for light color.
        /// </summary>
        private readonly List<Color> lightColors;

        /// <summary>
        /// Form shadow graphics opacity.
        /// </summary>
        private readonly List<byte> opacities;

        /// <summary>
        /// Form shadow dark color.
        /// </summary>
        private Color darkColor;

        /// <summary>
        /// Form shadow light color.
        /// </summary>
        private Color lightColor;

        /// <summary>
        /// Form shadow image color.
        /// </summary>
        private Color imageColor;

        /// <summary>
        /// Value indicating whether the dark shadow colors are used.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Form shadow BLENDFUNCTION.
        /// </summary>
        private BLENDFUNCTION blendFunction;

        /// <summary>
        /// Form shadow source point.
        /// </summary>
        private POINT sourcePoint;

        /// <summary>
        /// Form shadow image background color.
        /// </summary>
        private readonly Color backgroundColor;

        /// <summary>
        /// Not TopMost window.
        /// </summary>
        private readonly IntPtr hwndNoTopMost;

        /// <summary>
        /// TopMost window.
        /// </summary>
        private readonly IntPtr hwndTopMost;

        /// <summary>
        /// Value indicating whether the shadow is placed top most or not.
        /// </summary>
        private bool topMost;

        /// <summary>
        /// Form shadow edge value.
        /// </summary>
        private readonly ShadowEdge edge;

        /// <summary>
        /// Form shadow resizing event.
        /// </summary>
        private ResizingEventHandler resizingHandler;

        #endregion

        #region Class Constructors

        /// <summary>
        /// Implements the constructor of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ShadowWindow(ShadowEdge edge, IntPtr ownerHandle, FormShadowDecorator decorator)
        {
            // CreateShadowBitmap reads these three lists with the same index, so they must keep
            // the same length; SetOpacityValues and SetColorValues fill each of them with ten
            // entries.
            this.darkColors = new List<Color>();
            this.lightColors = new List<Color>();
            this.opacities = new List<byte>();
            this.darkColor = Color.DimGray;
            this.lightColor = Color.LightGray;
            this.sourcePoint = new POINT(0, 0);
            // Color.FromArgb(0) is fully transparent black; DrawShadowFormHandle passes it to
            // GetHbitmap, so pixels the drawing code leaves untouched stay transparent.
            this.backgroundColor = Color.FromArgb(0);
            // -2 and -1 are the Win32 HWND_NOTOPMOST and HWND_TOPMOST insert-after markers for
            // SetWindowPos, and SetLocation and UpdateZOrder choose between them.
            this.hwndNoTopMost = new IntPtr(-2);
            this.hwndTopMost = new IntPtr(-1);

            this.edge = edge;
            this.ownerHandle = ownerHandle;
            this.decorator = decorator;

            // Source-over blending with per-pixel alpha and a constant alpha of 255, so only the
            // alpha values painted into the bitmap decide how see-through each shadow pixel is.
            this.blendFunction = new BLENDFUNCTION
            {
                BlendOp = NativeConstants.AC_SRC_OVER,
                BlendFlags = 0,
                SourceConstantAlpha = 255,
                AlphaFormat = NativeConstants.AC_SRC_ALPHA
            };

            // The tables are filled before the window exists, and nothing is drawn here, because
            // the new window is 0 by 0 until the first UpdateSize.
            this.SetOpacityValues();
            this.SetColorValues();
            // The class name is formatted from two looked-up strings plus the edge and owner
            // handle; CreateWindowHandle throws if it is null or empty.
            this.CreateWindowHandle(string.Format(ResourceStrings.StringLookup.UDFpzHcC5w(6098), ResourceStrings.StringLookup.UDFpzHcC5w(6124), edge, ownerHandle));
        }

        #endregion

        #region IDisposable Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // All cleanup lives in Dispose(bool), which guards against running twice.
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets or sets a value indicating whether resizing through the shadow is enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetResizeEnabled()
        {
            return this.resizeEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetResizeEnabled(bool value)
        {
            this.resizeEnabled = value;
        }

        /// <summary>
        /// Add custom Form resizing event handler.
        /// </summary>
        /// <param name="handler">Value indicating new event handler.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddResizingHandler(ResizingEventHandler handler)
        {
            // Lock-free subscription: the current delegate is combined with the new one, and
            // CompareExchange stores the result only if the field still holds the value that was
            // read. If another thread changed the field in between, the loop retries with the
            // value CompareExchange returned.
            ResizingEventHandler oldHandler = resizingHandler;
            ResizingEventHandler assumed;

            do
            {
                assumed = oldHandler;
                var value = (ResizingEventHandler)Delegate.Combine(assumed, handler);
                oldHandler = Interlocked.CompareExchange(ref resizingHandler, value, assumed);
            } while (oldHandler != assumed);
        }

        /// <summary>
        /// Remove custom Form resizing event handler.
        /// </summary>
        /// <param name="handler">Value indicating the event handler to remove.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveResizingHandler(ResizingEventHandler handler)
        {
            ResizingEventHandler oldHandler = resizingHandler;
            ResizingEventHandler assumed;

            do
            {
                assumed = oldHandler;
                // Delegate.Remove returns null once the last handler is gone, which leaves the
                // field null so OnLeftButtonDown skips raising.
                ResizingEventHandler value = (ResizingEventHandler)Delegate.Remove(assumed, handler);
                oldHandler = Interlocked.CompareExchange(ref resizingHandler, value, assumed);
            } while (oldHandler != assumed);
        }

        /// <summary>
        /// Notify the owner shodow values changed.
        /// </summary>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateSize(int width, int height)
        {
            // The thickness is fixed at 10 and the length grows by 20, so the strip overhangs the
            // owner by 10 pixels at each end. For example, an 800 by 600 owner gets 820 by 10 top
            // and bottom strips and 10 by 620 side strips; the other argument is ignored.
            if (this.edge == ShadowEdge.Top || this.edge == ShadowEdge.Bottom)
            {
                height = 10;
                width += 20;
            }
            else
            {
                width = 10;
                height += 20;
            }

            // SWP_NOMOVE changes only the size. The position comes from UpdateLocation or
            // SetLocation.
            User32.SetWindowPos(this.shadowHandle, new IntPtr(-2), 0, 0, width, height,
                SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOACTIVATE);

            // A layered window shows nothing new until its content is pushed again, and the redraw
            // reads the window rectangle, so it must follow the resize.
            this.DrawShadowFormHandle();
        }

        /// <summary>
        /// Update the form shadow location, based on the form value.
        /// </summary>
        /// <param name="pos">Windows position structure.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateLocation(WINDOWPOS pos)
        {
            // Both coordinates stay 0 if the edge matches none of the cases.
            int x = 0;
            int y = 0;

            switch (this.edge)
            {
                // For an owner at (100, 50) sized 800 by 600: Top goes to (90, 40), Bottom to (90,
                // 650), Left to (90, 40) and Right to (900, 40). With the sizes from UpdateSize,
                // each strip then sits just outside the owner and overhangs its corners.
                case ShadowEdge.Top:
                    x = pos.x - 10;
                    y = pos.y - 10;
                    break;
                case ShadowEdge.Bottom:
                    x = pos.x - 10;
                    y = pos.y + pos.cy;
                    break;
                case ShadowEdge.Left:
                    x = pos.x - 10;
                    y = pos.y - 10;
                    break;
                case ShadowEdge.Right:
                    x = pos.x + pos.cx;
                    y = pos.y - 10;
                    break;
            }

            // SWP_NOSIZE is required here, because SetLocation passes a placeholder size of 0 by
            // 10 that would otherwise be applied.
            this.SetLocation(x, y, SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOACTIVATE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetLocation(int x, int y, SetWindowPosFlags flags)
        {
            // Two steps: the first call moves the window into the topmost or non-topmost band
            // chosen by SetTopMost. The second call uses the owner as the insert-after window,
            // which puts the shadow directly below the owner in z-order without moving it. Callers
            // should include SWP_NOSIZE in the flags, as UpdateLocation does.
            User32.SetWindowPos(shadowHandle, !GetTopMost() ? hwndNoTopMost : hwndTopMost, x, y, 0, 10, flags);
            User32.SetWindowPos(shadowHandle, ownerHandle, 0, 0, 0, 10, SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Update the form shadow z-order, based on the form value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateZOrder()
        {
            // Same two-step ordering as SetLocation, but with no move, for when only the owner's
            // z-order changed.
            User32.SetWindowPos(shadowHandle, !GetTopMost() ? hwndNoTopMost : hwndTopMost, 0, 0, 0, 10,
                SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOACTIVATE);

            User32.SetWindowPos(shadowHandle, ownerHandle, 0, 0, 0, 10,
                SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Gets or sets the Color value for form shadow lightest color.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Color GetLightColor()
        {
            return this.lightColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetLightColor(Color value)
        {
            // The per-row color tables are rebuilt from the new color before redrawing; otherwise
            // the bitmap would keep the old color.
            this.lightColor = value;
            this.SetColorValues();
            this.DrawShadowFormHandle();
        }

        /// <summary>
        /// Gets or sets the Color value for form shadow darkest color.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Color GetDarkColor()
        {
            return this.darkColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetDarkColor(Color value)
        {
            // The dark table is what CreateShadowBitmap uses while the shadow is active.
            this.darkColor = value;
            this.SetColorValues();
            this.DrawShadowFormHandle();
        }

        /// <summary>
        /// Gets or sets the Color value for form shadow image value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Color GetImageColor()
        {
            return this.imageColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetImageColor(Color value)
        {
            // The new image color only triggers a redraw at the current size.
            this.imageColor = value;
            this.DrawShadowFormHandle();
        }

        #endregion

        #region Interface Properties

        internal IntPtr Handle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.shadowHandle;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetActive(bool value)
        {
            // CreateShadowBitmap chooses the dark table when this is true and the light table
            // otherwise; the immediate redraw makes the switch visible.
            this.isActive = value;
            this.DrawShadowFormHandle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetTopMost()
        {
            return this.topMost;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTopMost(bool value)
        {
            // Only the flag is stored. It takes effect on the next SetLocation or UpdateZOrder
            // call.
            this.topMost = value;
        }

        /// <summary>
        /// Called when the form needs to be shown or hidden.
        /// </summary>
        /// <param name="visible">Value indicating whether form is visible or not.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetVisible(bool visible)
        {
            // SW_SHOWNOACTIVATE shows the shadow without taking activation away from the owner.
            User32.ShowWindow(this.shadowHandle, visible ? NativeConstants.SW_SHOWNOACTIVATE : NativeConstants.SW_HIDE);
        }

        /// <summary>
        /// Called when the form is been close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Close()
        {
            // CloseWindow (which minimizes in Win32), detaching from any parent, then destroying.
            // shadowHandle and the delegate handle are left as they are, and Dispose still acts on
            // them later.
            User32.CloseWindow(this.shadowHandle);
            User32.SetParent(this.shadowHandle, IntPtr.Zero);
            User32.DestroyWindow(this.shadowHandle);
        }

        #endregion

        #region Methods Definition

        /// <summary>
        /// Create window class and handle.
        /// </summary>
        /// <param name="className">Window class name to create.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWindowHandle(string className)
        {
            // Both invalid-name checks throw before any native resource exists, so nothing needs
            // releasing on these paths.
            if (className == null)
            {
                throw new Exception(ResourceStrings.StringLookup.UDFpzHcC5w(6184));
            }

            if (className == string.Empty)
            {
                throw new Exception(ResourceStrings.StringLookup.UDFpzHcC5w(6224));
            }

            this.className = className;
            // The delegate is kept in a field and in a GCHandle because native code holds only the
            // function pointer taken from it. The handle is freed in Dispose, after the window is
            // destroyed and the class unregistered.
            this.wndProc = new WndProcDelegate(this.WindowProc);
            this.wndProcHandle = GCHandle.Alloc(this.wndProc);
            WNDCLASS wndClass = new WNDCLASS
            {
                lpszClassName = className, lpfnWndProc = Marshal.GetFunctionPointerForDelegate(this.wndProc)
            };

            // The error is read right after registration. A failure that only means the name is
            // already registered is accepted, and the existing class is used as it stands.
            ushort registerResult = User32.RegisterClassW(ref wndClass);
            int registerError = Marshal.GetLastWin32Error();
            if (registerResult == 0 && registerError != NativeConstants.ERROR_CLASS_ALREADY_EXISTS)
            {
                throw new Exception(ResourceStrings.StringLookup.UDFpzHcC5w(6266));
            }

            // WS_EX_TOOLWINDOW keeps the window off the taskbar. The window starts at 0 by 0 with
            // no parent or owner, and UpdateSize later gives it its size.
            this.shadowHandle = User32.CreateWindowExW(
                NativeConstants.WS_EX_TOOLWINDOW,
                className, className,
                0x86000000u, // WS_POPUP | WS_CLIPSIBLINGS | WS_CLIPCHILDREN
                0, 0, 0, 0,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            // A failed creation is not reported. shadowHandle stays zero, later native calls
            // receive zero, and Dispose returns early for a zero handle.
            if (this.shadowHandle != IntPtr.Zero)
            {
                uint oldStyle = User32.GetWindowLong(this.shadowHandle, GetWindowLongFlags.GWL_EXSTYLE);
                // The layered extended style is required for UpdateLayeredWindow in
                // DrawShadowFormHandle to set per-pixel content.
                oldStyle |= 0x00080000u; // WS_EX_LAYERED

                User32.SetWindowLong(this.shadowHandle, GetWindowLongFlags.GWL_EXSTYLE, oldStyle);
            }
        }

        /// <summary>
        /// Procedure for handling window messages.
        /// </summary>
        /// <param name="hWnd">Handle to Window.</param>
        /// <param name="msg">Message number.</param>
        /// <param name="wParam">Additional message-specific information.</param>
        /// <param name="lParam">Additional message-specific information.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntPtr WindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Left clicks and focus changes are handled and then still fall through to
            // DefWindowProcW.
            if (this.IsMessage(msg, WindowsMessages.WM_LBUTTONDOWN))
            {
                this.OnLeftButtonDown();
            }

            if (this.IsMessage(msg, WindowsMessages.WM_SETFOCUS))
            {
                // The focus message is re-sent to the owner with the shadow's handle as wParam.
                User32.SendMessage(this.ownerHandle, msg, hWnd, IntPtr.Zero);
            }

            // Returning 1 ends WM_SETCURSOR processing so the default handler does not replace the
            // cursor. This also happens when resizing is off and UpdateCursor sets nothing.
            if (this.IsMessage(msg, WindowsMessages.WM_SETCURSOR))
            {
                this.UpdateCursor();
                return new IntPtr(1);
            }

            return User32.DefWindowProcW(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Compare current message with from windows message.
        /// </summary>
        /// <param name="msg">Message number.</param>
        /// <param name="message">Windows message number.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMessage(uint msg, WindowsMessages message)
        {
            return msg == (uint)message;
        }

        /// <summary>
        /// Create form shadow graphics for given width and height.
        /// </summary>
        /// <param name="width">Shadow width.</param>
        /// <param name="height">Shadow height.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Bitmap CreateShadowBitmap(int width, int height)
        {
            // The bitmap is always 10 pixels thick across the edge and matches the window length
            // along it; any other edge value throws.
            Bitmap image;
            switch (this.edge)
            {
                case ShadowEdge.Top:
                case ShadowEdge.Bottom:
                    image = new Bitmap(width, 10, PixelFormat.Format32bppArgb);
                    break;
                case ShadowEdge.Left:
                case ShadowEdge.Right:
                    image = new Bitmap(10, height, PixelFormat.Format32bppArgb);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var graphics = Graphics.FromImage(image);
            var linearColors = this.isActive ? this.darkColors : this.lightColors;

            if (this.edge == ShadowEdge.Top || this.edge == ShadowEdge.Bottom)
            {
                // Row i uses opacity i and color i. For Top, y = 9 - i puts row 0 (alpha 78) on
                // the bottom line next to the owner; for Bottom, y = i puts it on the top line.
                // The solid segment runs from x = 19 to w; with width 820 that is 19 to 800.
                for (int i = 0; i < opacities.Count; i++)
                {
                    var pen = new Pen(Color.FromArgb(opacities[i], linearColors[i].R, linearColors[i].G,
                        linearColors[i].B));
                    int y = this.edge == ShadowEdge.Top ? 9 - i : i;
                    int w = width - 20;

                    graphics.DrawLine(pen, new Point(0 + 19, y), new Point(w, y));

                    // opacities[i] is a byte and 10 + i an int, so this is integer division: row 0
                    // gives 78 / 10 = 7 and row 1 gives 64 / 11 = 5.
                    double t = this.opacities[i] / (10 + i);

                    // The first nine pixels past each end of the segment fade linearly: x runs
                    // from 18 down to 10 on the left and from w + 1 up to w + 9 on the right. For
                    // row 0, alpha goes 78, 71, ... down to 78 - 56 = 22.
                    for (int e = 0; e < 9; e++)
                    {
                        double gc = Math.Max(0, this.opacities[i] - (t * e));
                        var brush = new SolidBrush(
                            Color.FromArgb((int)gc, linearColors[i].R, linearColors[i].G, linearColors[i].B));
                        graphics.FillRectangle(brush, 0 + 18 - e, y, 1, 1);
                        graphics.FillRectangle(brush, w + 1 + e, y, 1, 1);
                    }

                    // Further pixels up to e = 10 + i are drawn at half the faded alpha, so rows
                    // farther from the owner reach further toward the corner. For row 0, e = 9
                    // gives (78 - 63) / 2 = 7.5, stored as 7, and e = 10 gives 4. Pixels that land
                    // outside the bitmap are clipped by GDI+.
                    for (int e = 9; e < 11 + i; e++)
                    {
                        double gc = Math.Max(0, this.opacities[i] - (t * e)) / 2;
                        var brush = new SolidBrush(
                            Color.FromArgb((int)gc, linearColors[i].R, linearColors[i].G, linearColors[i].B));
                        graphics.FillRectangle(brush, 0 + 18 - e, y, 1, 1);
                        graphics.FillRectangle(brush, w + 1 + e, y, 1, 1);
                    }
                }
            }
            else
            {
                // For Right, x = i puts row 0 in the leftmost column next to the owner; for Left,
                // x = 9 - i puts it in the rightmost column. h = height - 21, so with height 620
                // the solid line covers y 20 to 599.
                for (int i = 0; i < opacities.Count; i++)
                {
                    var pen = new Pen(Color.FromArgb(opacities[i], linearColors[i].R, linearColors[i].G,
                        linearColors[i].B));
                    int x = this.edge == ShadowEdge.Right ? i : 10 - i - 1;
                    int h = height - 20 - 1;

                    graphics.DrawLine(pen, new Point(x, 0 + 20), new Point(x, h));

                    // Integer division, as in the horizontal case: 78 / 10 = 7 for row 0.
                    double gg = this.opacities[i] / (10 + i);

                    // Ten fading pixels at each end: y from 19 down to 10 above, and h + 1 to h +
                    // 10 below.
                    for (int e = 0; e < 10; e++)
                    {
                        double gc = Math.Max(0, this.opacities[i] - (gg * e));
                        var brush = new SolidBrush(
                            Color.FromArgb((int)gc, linearColors[i].R, linearColors[i].G, linearColors[i].B));
                        graphics.FillRectangle(brush, x, 0 + 19 - e, 1, 1);
                        graphics.FillRectangle(brush, x, h + 1 + e, 1, 1);
                    }

                    // Half-alpha pixels from e = 10 to 9 + i. Row 0 gets none, and row 9 reaches y
                    // = 1 at the top.
                    for (int e = 10; e < 10 + i; e++)
                    {
                        double gc = Math.Max(0, this.opacities[i] - (gg * e)) / 2;
                        var brush = new SolidBrush(
                            Color.FromArgb((int)gc, linearColors[i].R, linearColors[i].G, linearColors[i].B));
                        graphics.FillRectangle(brush, x, 0 + 19 - e, 1, 1);
                        graphics.FillRectangle(brush, x, h + 1 + e, 1, 1);
                    }
                }
            }

            // Flush all graphics changes to the bitmap.
            graphics.Flush();

            return image;
        }

        /// <summary>
        /// Pushes a freshly rendered bitmap to the layered window at its current screen rectangle,
        /// so it must run after any SetWindowPos that changes size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawShadowFormHandle()
        {
            RECT winRect;
            winRect = new RECT();
            User32.GetWindowRect(this.shadowHandle, ref winRect);

            int windowWidth = winRect.right - winRect.left;
            int windowHeight = winRect.bottom - winRect.top;
            // The window is 0 by 0 until UpdateSize runs, and color or state changes made before
            // then draw nothing.
            if ((windowWidth == 0) || (windowHeight == 0))
            {
                return;
            }

            var dstPoint = new POINT(winRect.left, winRect.top);
            var dstSize = new SIZE(windowWidth, windowHeight);

            var screenDc = User32.GetDC(IntPtr.Zero);
            var memDc = Gdi32.CreateCompatibleDC(screenDc);

            using (var image = this.CreateShadowBitmap(windowWidth, windowHeight))
            {
                // GetHbitmap creates a separate GDI bitmap, filled with the transparent background
                // where the image has no pixels. It is selected into the memory DC as
                // UpdateLayeredWindow's source, and released further down.
                var hBitmap = image.GetHbitmap(this.backgroundColor);

                var oldBitmap = Gdi32.SelectObject(memDc, hBitmap);
                // ULW_ALPHA with the blend function above makes the bitmap's per-pixel alpha
                // control the shadow's transparency. The source point (0, 0) takes the whole
                // bitmap.
                User32.UpdateLayeredWindow(this.shadowHandle, screenDc, ref dstPoint, ref dstSize, memDc, ref this.sourcePoint, 0, ref this.blendFunction,
                    NativeConstants.ULW_ALPHA);

                User32.ReleaseDC(IntPtr.Zero, screenDc);

                // The previous bitmap is selected back into the memory DC before DeleteObject,
                // because GDI does not delete a bitmap that is still selected into a DC.
                if (hBitmap != IntPtr.Zero)
                {
                    Gdi32.SelectObject(memDc, oldBitmap);
                    Gdi32.DeleteObject(hBitmap);
                }
            }

            Gdi32.DeleteDC(memDc);

            // Forces a full garbage collection after every redraw.
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetOpacityValues()
        {
            // Ten alpha levels from 78 next to the owner down to 0 at the outer line; the count
            // sets how many rows CreateShadowBitmap draws. Clearing first keeps the list at ten
            // entries if this is called again.
            this.opacities.Clear();
            this.opacities.Add(78);
            this.opacities.Add(64);
            this.opacities.Add(46);
            this.opacities.Add(25);
            this.opacities.Add(19);
            this.opacities.Add(10);
            this.opacities.Add(7);
            this.opacities.Add(2);
            this.opacities.Add(1);
            this.opacities.Add(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetColorValues()
        {
            // Both tables get ten copies of one color, the same count as the opacity table, so
            // every row has the same color and only its alpha differs. Clearing first keeps
            // repeated SetDarkColor or SetLightColor calls from growing the lists.
            this.darkColors.Clear();
            this.lightColors.Clear();

            for (int i = 0; i < 10; i++)
            {
                this.darkColors.Add(this.darkColor);
                this.lightColors.Add(this.lightColor);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCursor()
        {
            // With resizing off, no cursor is set here.
            if (!this.GetResizeEnabled())
            {
                return;
            }

            // The hand cursor remains only when the hit test matches none of the cases below,
            // which happens when GetHitTest returns HTNOWHERE for an edge outside the four handled
            // ones.
            var cursor = User32.LoadCursor(IntPtr.Zero, 32649u); // IDC_HAND
            switch (this.GetHitTest())
            {
                case HitTest.HTTOP:
                case HitTest.HTBOTTOM:
                    cursor = User32.LoadCursor(IntPtr.Zero, 32645u); // IDC_SIZENS
                    break;
                case HitTest.HTLEFT:
                case HitTest.HTRIGHT:
                    cursor = User32.LoadCursor(IntPtr.Zero, 32644u); // IDC_SIZEWE
                    break;
                case HitTest.HTTOPLEFT:
                case HitTest.HTBOTTOMRIGHT:
                    cursor = User32.LoadCursor(IntPtr.Zero, 32642u); // IDC_SIZENWSE
                    break;
                case HitTest.HTTOPRIGHT:
                case HitTest.HTBOTTOMLEFT:
                    cursor = User32.LoadCursor(IntPtr.Zero, 32643u); // IDC_SIZENESW
                    break;
            }

            // LoadCursor returns zero on failure, and the current cursor is then left as it is.
            if (cursor != IntPtr.Zero)
            {
                User32.SetCursor(cursor);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLeftButtonDown()
        {
            if (!this.GetResizeEnabled())
            {
                return;
            }

            // The hit zone is computed from the cursor position at the moment of the click.
            HitTest hitTest = this.GetHitTest();

            // Copying the delegate into a local keeps a concurrent RemoveResizingHandler from
            // nulling it between the null check and the call.
            var handler = this.resizingHandler;
            if (handler != null)
            {
                ResizingEventArgs args = new ResizingEventArgs(this.edge, hitTest);
                handler(this, args);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private POINT GetCursorPosition()
        {
            POINT cursor;
            cursor = new POINT();

            User32.GetCursorPos(ref cursor);
            // Converting to the shadow's client coordinates makes x and y relative to the strip's
            // top-left corner, which GetHitTest compares against the strip's length.
            User32.ScreenToClient(this.shadowHandle, ref cursor);

            return cursor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HitTest GetHitTest()
        {
            // The first and last 20 pixels along the strip count as corners; that covers the
            // 10-pixel overhang plus 10 pixels along the owner. For a Top strip 820 wide, x below
            // 20 gives HTTOPLEFT, x above 800 gives HTTOPRIGHT, and anything else gives HTTOP.
            HitTest hitTest = HitTest.HTNOWHERE;
            RECT winRect;
            winRect = new RECT();

            POINT cursor = this.GetCursorPosition();

            User32.GetWindowRect(this.shadowHandle, ref winRect);

            switch (this.edge)
            {
                case ShadowEdge.Top:
                    int topWidth = winRect.right - winRect.left;

                    if (cursor.x < 20)
                    {
                        hitTest = HitTest.HTTOPLEFT;
                    }
                    else if (cursor.x > topWidth - 20)
                    {
                        hitTest = HitTest.HTTOPRIGHT;
                    }
                    else
                    {
                        hitTest = HitTest.HTTOP;
                    }

                    break;
                case ShadowEdge.Bottom:
                    int bottomWidth = winRect.right - winRect.left;

                    if (cursor.x < 20)
                    {
                        hitTest = HitTest.HTBOTTOMLEFT;
                    }
                    else if (cursor.x > bottomWidth - 20)
                    {
                        hitTest = HitTest.HTBOTTOMRIGHT;
                    }
                    else
                    {
                        hitTest = HitTest.HTBOTTOM;
                    }

                    break;
                case ShadowEdge.Left:
                    // Side strips measure along their height instead: for a 620-tall Left strip, y
                    // below 20 is top-left and y above 600 is bottom-left.
                    int leftHeight = winRect.bottom - winRect.top;

                    if (cursor.y < 20)
                    {
                        hitTest = HitTest.HTTOPLEFT;
                    }
                    else if (cursor.y > leftHeight - 20)
                    {
                        hitTest = HitTest.HTBOTTOMLEFT;
                    }
                    else
                    {
                        hitTest = HitTest.HTLEFT;
                    }

                    break;
                case ShadowEdge.Right:
                    int rightHeight = winRect.bottom - winRect.top;

                    if (cursor.y < 20)
                    {
                        hitTest = HitTest.HTTOPRIGHT;
                    }
                    else if (cursor.y > rightHeight - 20)
                    {
                        hitTest = HitTest.HTBOTTOMRIGHT;
                    }
                    else
                    {
                        hitTest = HitTest.HTRIGHT;
                    }

                    break;
            }

            return hitTest;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Dispose(bool disposing)
        {
            // The flag is set before the handle check, so a second call returns immediately even
            // when the first found no window.
            if (this.disposed)
            {
                return;
            }
            this.disposed = true;

            // With no window, the class is not unregistered and the delegate handle is not freed.
            if (shadowHandle == IntPtr.Zero)
            {
                return;
            }

            // 销毁窗口
            User32.DestroyWindow(shadowHandle);
            shadowHandle = IntPtr.Zero;
            // The class is unregistered only after its last window is destroyed; while a window of
            // the class exists, the class stays registered.
            UnregisterClassW(this.className, IntPtr.Zero);

            // 释放GCHandle
            this.wndProcHandle.Free();
        }

        #endregion
    }
}
