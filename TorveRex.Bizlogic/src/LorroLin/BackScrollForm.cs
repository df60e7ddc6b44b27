using System;
using System.Drawing;
using System.Windows.Forms;
using ZaldaLio.Common.BaseForm;

namespace LorroLin
{
    /// <summary>
    /// The note that the project was saved automatically (written for the build: 026's home
    /// windows show it after an auto-save when the AutoSaveNotice setting says "弹窗提示"; the first
    /// commit holds no copy). ScrollShow slides it up at the bottom right of the home window (of
    /// the screen without one) and closes it after a few seconds.
    /// </summary>
    public class BackScrollForm : Form
    {
        private readonly Timer timer;
        private int targetTop;
        private int ticksShown;

        /// <summary>The home window the note belongs to.</summary>
        public EpHomeBase frmhome { get; set; }

        public BackScrollForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(260, 90);
            BackColor = Color.White;
            Controls.Add(new Label { Name = "lblMessage", Text = "项目已自动保存。", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            timer = new Timer { Interval = 20 };
            timer.Tick += Timer_Tick;
        }

        /// <summary>Shows the note, sliding up from the bottom edge.</summary>
        public void ScrollShow()
        {
            Rectangle area = frmhome != null && frmhome.Visible ? frmhome.Bounds : Screen.PrimaryScreen.WorkingArea;
            targetTop = area.Bottom - Height - 10;
            Location = new Point(area.Right - Width - 10, area.Bottom);
            Show();
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (Top > targetTop)
            {
                Top = Math.Max(targetTop, Top - 5);
                return;
            }
            // About three seconds (150 ticks of 20 ms) at its place, then it goes.
            if (++ticksShown >= 150)
            {
                timer.Stop();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
