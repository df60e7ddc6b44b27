using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.Forms;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>
    /// Progress window of a long job: a title, the current step and message, and a percentage
    /// bar. The owner sets the values and calls <see cref="Process"/> to show them.
    /// </summary>
    public class ProcessState : DSkinForm
    {
        private readonly Label lblTitle = new Label();
        private readonly Label lblMsg = new Label();
        private readonly ProgressBar bar = new ProgressBar();

        public ProcessState()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ClientSize = new Size(420, 120);
            lblTitle.SetBounds(16, 12, 388, 24);
            lblTitle.Font = new Font("微软雅黑", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            lblMsg.SetBounds(16, 44, 388, 24);
            bar.SetBounds(16, 80, 388, 18);
            bar.Minimum = 0;
            bar.Maximum = 100;
            Controls.Add(lblTitle);
            Controls.Add(lblMsg);
            Controls.Add(bar);
        }

        /// <summary>Title line shown at the top (when State is set).</summary>
        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        /// <summary>Type whose state the owner updates when the job ends.</summary>
        public Type FinshState { get; set; }

        /// <summary>Whether the title line is shown.</summary>
        public bool State { get; set; } = true;

        public int CurrentStep { get; set; }

        /// <summary>Progress, 0 to 100.</summary>
        public int Percent { get; set; }

        public string Msg { get; set; }

        /// <summary>Theme name of the program (colours of the bar).</summary>
        public string themeType { get; set; }

        /// <summary>Shows the current values.</summary>
        public void Process()
        {
            lblTitle.Visible = State;
            lblMsg.Text = CurrentStep > 0 ? CurrentStep + ". " + Msg : Msg;
            bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Percent));
            Refresh();
        }
    }
}
