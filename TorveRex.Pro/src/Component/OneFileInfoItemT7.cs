using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A row of the recent-files list of the tabbed home window's desk (026's HomeDeskCtlT7),
    /// written for the build: the first commit holds no copy. The file's name, its folder, its
    /// size and when it was last written. The caller hangs the path on the row and its labels
    /// (Tag) and handles their clicks.
    /// </summary>
    public class OneFileInfoItemT7 : DSkinUserControl
    {
        public DSkinLabel lblFileName;
        public DSkinLabel lblFileSize;
        public DSkinLabel lblLastOpenTime;
        private readonly DSkinLabel lblFilePath;

        public OneFileInfoItemT7()
        {
            lblFileName = new DSkinLabel { AutoSize = false, Location = new Point(10, 6), Size = new Size(300, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            lblFilePath = new DSkinLabel { AutoSize = false, Location = new Point(10, 32), Size = new Size(300, 20), BackColor = Color.Transparent, ForeColor = Color.FromArgb(153, 153, 153), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            lblFileSize = new DSkinLabel { AutoSize = false, Location = new Point(320, 6), Size = new Size(80, 24), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            lblLastOpenTime = new DSkinLabel { AutoSize = false, Location = new Point(320, 32), Size = new Size(140, 20), BackColor = Color.Transparent, ForeColor = Color.FromArgb(153, 153, 153), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            Controls.Add(lblFileName);
            Controls.Add(lblFilePath);
            Controls.Add(lblFileSize);
            Controls.Add(lblLastOpenTime);
            BackColor = Color.White;
            Size = new Size(470, 60);
        }

        public string FileName
        {
            get { return lblFileName.Text; }
            set { lblFileName.Text = value; }
        }

        /// <summary>The folder the file is in.</summary>
        public string FilePath
        {
            get { return lblFilePath.Text; }
            set { lblFilePath.Text = value; }
        }

        public string FileSize
        {
            get { return lblFileSize.Text; }
            set { lblFileSize.Text = value; }
        }

        public string LastOpenTime
        {
            get { return lblLastOpenTime.Text; }
            set { lblLastOpenTime.Text = value; }
        }
    }
}
