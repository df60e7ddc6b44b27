using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A short message shown at the top of the home window (written for the build: 026's
    /// frmHomeTab shows one for each TBContext.ShowTopPopMessageHandler; the first commit holds no
    /// copy). It stands at <see cref="location"/> and closes itself after a few seconds or on a click.
    /// </summary>
    public class FrmTopPop : Form
    {
        private readonly Timer timer;

        /// <summary>Where the pop-up stands on the screen.</summary>
        public Point location { get; set; }

        public FrmTopPop(string message)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(255, 250, 230);
            ClientSize = new Size(400, 40);
            Label lblMessage = new Label { Name = "lblMessage", Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            lblMessage.Click += (s, e) => Close();
            Controls.Add(lblMessage);
            timer = new Timer { Interval = 3000 };
            timer.Tick += (s, e) => { timer.Stop(); Close(); };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Location = location;
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
