using System.Drawing;
using System.Windows.Forms;

namespace LorroLin
{
    /// <summary>
    /// Progress window of a long task (written for the build: the home windows of 026 show it for
    /// ProcessEventArgs' progress kinds, the first commit holds no copy): a title, the current step's
    /// message and its batch message, and a progress bar from Minimum to Maximum at CurrentValue, or
    /// running without end (Style Marquee). The close box shows only when IsShowCloseBox is set.
    /// </summary>
    public class frmProcess : Form
    {
        private readonly Label lblTitle;
        private readonly Label lblMessage;
        private readonly Label lblBatchMessage;
        private readonly ProgressBar progressBar;

        public frmProcess()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ClientSize = new Size(420, 130);
            lblTitle = new Label { Location = new Point(12, 10), Size = new Size(396, 20), Font = new Font(Font, FontStyle.Bold) };
            lblMessage = new Label { Location = new Point(12, 36), Size = new Size(396, 20) };
            lblBatchMessage = new Label { Location = new Point(12, 60), Size = new Size(396, 20) };
            progressBar = new ProgressBar { Location = new Point(12, 92), Size = new Size(396, 18) };
            Controls.Add(lblTitle);
            Controls.Add(lblMessage);
            Controls.Add(lblBatchMessage);
            Controls.Add(progressBar);
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; Text = value; }
        }

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string BatchMessage
        {
            get { return lblBatchMessage.Text; }
            set { lblBatchMessage.Text = value; }
        }

        public int Minimum
        {
            get { return progressBar.Minimum; }
            set { progressBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        /// <summary>The bar's position, kept between Minimum and Maximum.</summary>
        public int CurrentValue
        {
            get { return progressBar.Value; }
            set { progressBar.Value = value < progressBar.Minimum ? progressBar.Minimum : (value > progressBar.Maximum ? progressBar.Maximum : value); }
        }

        public ProgressBarStyle Style
        {
            get { return progressBar.Style; }
            set { progressBar.Style = value; }
        }

        public bool IsShowCloseBox
        {
            get { return ControlBox; }
            set { ControlBox = value; }
        }

        /// <summary>The region's theme (BasicDB.ThemeType) the home window passes on; this window has one look for all.</summary>
        public string themeType { get; set; }
    }
}
