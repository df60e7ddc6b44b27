using System.Drawing;
using System.Windows.Forms;
using ZaldaLio.Common.BaseForm;

namespace LorroLin
{
    /// <summary>
    /// Progress window of a task in several steps (written for the build: 026's frmHome shows it for
    /// ProcessEventArgs.SowType.MultiSetpBar, the first commit holds no copy). It shows the title and
    /// lists the steps: each Process() marks the current Message as done. frmHomeBase is the home
    /// window it belongs to, plain or advanced (any EpHomeBase), which a mask layer covers meanwhile;
    /// the window stands over it.
    /// </summary>
    public class frmProcessStep : Form
    {
        private readonly Label lblTitle;
        private readonly ListBox lstSteps;
        private EpHomeBase homeBase;

        public frmProcessStep()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 220);
            lblTitle = new Label { Location = new Point(12, 10), Size = new Size(396, 20), Font = new Font(Font, FontStyle.Bold) };
            lstSteps = new ListBox { Location = new Point(12, 36), Size = new Size(396, 170), SelectionMode = SelectionMode.None };
            Controls.Add(lblTitle);
            Controls.Add(lstSteps);
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; Text = value; }
        }

        /// <summary>The step under way.</summary>
        public string Message { get; set; }

        public EpHomeBase frmHomeBase
        {
            get { return homeBase; }
            set
            {
                homeBase = value;
                if (homeBase != null)
                {
                    StartPosition = FormStartPosition.CenterParent;
                    Owner = homeBase;
                }
            }
        }

        /// <summary>Marks the step in Message as done.</summary>
        public void Process()
        {
            lstSteps.Items.Add("✔ " + Message);
            lstSteps.TopIndex = lstSteps.Items.Count - 1;
        }
    }
}
