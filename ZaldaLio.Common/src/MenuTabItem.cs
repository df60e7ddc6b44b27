using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace ZaldaLio.Common
{
    /// <summary>
    /// 主窗体页签栏中的一个页签：图标、标题和可选的关闭按钮；点关闭按钮引发 CloseHandler。
    /// </summary>
    public class MenuTabItem : DSkinTabItem
    {
        private const int CloseSize = 14;
        private Image _logo;
        private bool _showCloseBtn = true;

        public MenuTabItem()
        {
            Size = new Size(200, 36);
            TextAlign = ContentAlignment.MiddleLeft;
            TextInnerPadding = new Padding(28, 0, CloseSize + 8, 0);
            SelectedColor = Color.White;
            Cursor = Cursors.Hand;
        }

        /// <summary>关闭按钮被点击。</summary>
        public event EventHandler CloseHandler;

        /// <summary>页签图标。</summary>
        public Image logo
        {
            get { return _logo; }
            set { _logo = value; Invalidate(); }
        }

        /// <summary>是否显示关闭按钮。</summary>
        public bool ShowCloseBtn
        {
            get { return _showCloseBtn; }
            set { _showCloseBtn = value; Invalidate(); }
        }

        private Rectangle CloseRect
        {
            get { return new Rectangle(Width - CloseSize - 6, (Height - CloseSize) / 2, CloseSize, CloseSize); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (_showCloseBtn && e.Button == MouseButtons.Left && CloseRect.Contains(e.Location))
            {
                if (CloseHandler != null)
                {
                    CloseHandler(this, EventArgs.Empty);
                }
                return;
            }
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_logo != null)
            {
                e.Graphics.DrawImage(_logo, new Rectangle(6, (Height - 16) / 2, 16, 16));
            }
            if (_showCloseBtn)
            {
                Rectangle r = CloseRect;
                using (Pen pen = new Pen(ForeColor, 1.5f))
                {
                    e.Graphics.DrawLine(pen, r.Left + 3, r.Top + 3, r.Right - 3, r.Bottom - 3);
                    e.Graphics.DrawLine(pen, r.Right - 3, r.Top + 3, r.Left + 3, r.Bottom - 3);
                }
            }
        }
    }
}
