using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.QuickMenu
{
    /// <summary>
    /// The floating quick entry of the tabbed home window's desk (026's HomeDeskCtlT7, "一键报价"),
    /// written for the build: the first commit holds no copy. A round button with the entry's name
    /// in the desk's bottom-right corner; a click raises ItemClick. The state is the entry's
    /// ModuleHelper.ChildAppState as a number: an entry that is shown but not open yet
    /// (ChildAppState.显示入口不可用) is drawn grey and raises nothing.
    /// </summary>
    public class FloatControl : DSkinButton
    {
        private readonly int state;

        /// <summary>Raised when the entry is clicked and usable.</summary>
        public event EventHandler ItemClick;

        public FloatControl(string name, int state)
        {
            this.state = state;
            Text = name;
            Size = new Size(76, 76);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ForeColor = Color.White;
            BackColor = Usable ? Color.FromArgb(13, 94, 250) : Color.FromArgb(170, 170, 170);
            Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            Cursor = Usable ? Cursors.Hand : Cursors.Default;
        }

        private bool Usable
        {
            get { return state != (int)TorveRex.Bizlogic.Helper.ModuleHelper.ChildAppState.显示入口不可用; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                path.AddEllipse(0, 0, Width, Height);
                Region = new Region(path);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Usable)
            {
                ItemClick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
