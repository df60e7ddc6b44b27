using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorroLin
{
    /// <summary>
    /// A layer over a window while it is busy (written for the build: the home windows of 026 show
    /// it, the first commit holds no copy). It covers ParentFrm, follows it when it moves or changes
    /// size, and shows Message with a running bar; with HideProcess it only covers the window (the
    /// mask the multi-step dialog leaves behind it).
    /// </summary>
    public class frmProcessIndicator : Form
    {
        private readonly Label lblMessage;
        private readonly ProgressBar progressBar;
        private Form parentFrm;

        public frmProcessIndicator()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.Gray;
            Opacity = 0.5;
            lblMessage = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, BackColor = Color.Transparent };
            progressBar = new ProgressBar { Style = ProgressBarStyle.Marquee };
            Controls.Add(lblMessage);
            Controls.Add(progressBar);
            Layout += (s, e) => PlaceContent();
        }

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        /// <summary>Shows only the cover, without message and bar.</summary>
        public bool HideProcess
        {
            get { return !progressBar.Visible; }
            set { progressBar.Visible = lblMessage.Visible = !value; }
        }

        /// <summary>The window to cover; the layer is its owned window.</summary>
        public Form ParentFrm
        {
            get { return parentFrm; }
            set
            {
                if (parentFrm != null)
                {
                    parentFrm.LocationChanged -= ParentFrm_Changed;
                    parentFrm.SizeChanged -= ParentFrm_Changed;
                }
                parentFrm = value;
                if (parentFrm != null)
                {
                    Owner = parentFrm;
                    parentFrm.LocationChanged += ParentFrm_Changed;
                    parentFrm.SizeChanged += ParentFrm_Changed;
                    Bounds = parentFrm.Bounds;
                }
            }
        }

        private void ParentFrm_Changed(object sender, EventArgs e)
        {
            Bounds = parentFrm.Bounds;
        }

        private void PlaceContent()
        {
            int width = Math.Min(360, ClientSize.Width);
            int x = (ClientSize.Width - width) / 2;
            int y = ClientSize.Height / 2;
            lblMessage.SetBounds(x, y - 30, width, 24);
            progressBar.SetBounds(x, y, width, 16);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ParentFrm = null;
            base.OnFormClosed(e);
        }
    }
}
