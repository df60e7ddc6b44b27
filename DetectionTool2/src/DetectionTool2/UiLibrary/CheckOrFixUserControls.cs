// The check rows of the checker's main window (DetectionTool2.UiLibrary.CheckOrFixUserControls,
// TitleUserControl, CheckOrFixStatus), missing from the parts: written from frmMain, which makes
// one row per check result, groups rows under titles, and enables a row's repair button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public enum CheckOrFixStatus
    {
        Checking,
        Passed,
        Failed,
        Fixed
    }

    /// <summary>The heading of a group of check rows.</summary>
    public class TitleUserControl : UserControl
    {
        private readonly Label titleLabel = new Label { AutoSize = true, Location = new Point(4, 4), Font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold) };

        public TitleUserControl(string groupName)
        {
            GroupName = groupName;
            titleLabel.Text = groupName;
            Height = 26;
            Controls.Add(titleLabel);
        }

        public string GroupName { get; set; }
    }

    /// <summary>One check: its name, its message, its state and a repair button.</summary>
    public class CheckOrFixUserControls : UserControl
    {
        private readonly Label nameLabel = new Label { AutoSize = true, Location = new Point(20, 6) };

        private readonly Label messageLabel = new Label { AutoSize = true, Location = new Point(260, 6) };

        private readonly Button repairButton = new Button { Size = new Size(80, 24), Visible = false, Enabled = false };

        private CheckOrFixStatus checkJobStatus;

        public CheckOrFixUserControls(string checkName, string groupName)
        {
            CheckName = checkName;
            GroupName = groupName;
            nameLabel.Text = checkName;
            Height = 30;
            repairButton.Text = "修复";
            repairButton.Click += (sender, e) => RepairClick?.Invoke(this, EventArgs.Empty);
            Controls.Add(nameLabel);
            Controls.Add(messageLabel);
            Controls.Add(repairButton);
            Resize += (sender, e) => repairButton.Location = new Point(Width - repairButton.Width - 8, 3);
        }

        /// <summary>Raised when the user asks to repair this check.</summary>
        public event EventHandler RepairClick;

        public string CheckName { get; private set; }

        public string GroupName { get; set; }

        /// <summary>True for a check the user repairs by hand (it failed and can be repaired).</summary>
        public bool ismanualcheck { get; set; }

        public CheckOrFixStatus CheckJobStatus
        {
            get { return checkJobStatus; }
        }

        /// <summary>Shows the result of the check: passed or failed, with its message.</summary>
        public void SetResult(bool passed, string message)
        {
            checkJobStatus = passed ? CheckOrFixStatus.Passed : CheckOrFixStatus.Failed;
            messageLabel.Text = message;
            messageLabel.ForeColor = passed ? Color.FromArgb(44, 189, 40) : Color.FromArgb(248, 126, 128);
            ismanualcheck = !passed;
            repairButton.Visible = !passed;
        }

        public bool GetRepairVisible()
        {
            return repairButton.Visible;
        }

        public void SetRepairEnable(bool enable)
        {
            repairButton.Enabled = enable;
        }
    }
}
