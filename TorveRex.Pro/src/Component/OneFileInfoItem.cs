using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A row of a home desk's recent-files list (written for the build: 026's HomeDeskCtlLYT, T1 and
    /// T3 use it; the first commit holds no copy): the file's name, its folder, its size and when it
    /// was last written. The desk hangs the path on the row and its labels (Tag) and handles their
    /// clicks.
    /// </summary>
    public class OneFileInfoItem : DSkinUserControl
    {
        public DSkinPictureBox picIcon;
        public DSkinLabel lblFileName;
        public DSkinLabel lblFilePath;
        public DSkinLabel lblFileSize;
        public DSkinLabel lblLastOpenTime;

        public OneFileInfoItem()
        {
            picIcon = new DSkinPictureBox { Size = new Size(32, 32), Location = new Point(8, 12), BackColor = Color.Transparent };
            lblFileName = new DSkinLabel { AutoSize = false, Location = new Point(48, 6), Size = new Size(260, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            lblFilePath = new DSkinLabel { AutoSize = false, Location = new Point(48, 32), Size = new Size(260, 20), BackColor = Color.Transparent, ForeColor = Color.FromArgb(153, 153, 153), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            lblFileSize = new DSkinLabel { AutoSize = false, Location = new Point(320, 6), Size = new Size(80, 24), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            lblLastOpenTime = new DSkinLabel { AutoSize = false, Location = new Point(320, 32), Size = new Size(140, 20), BackColor = Color.Transparent, ForeColor = Color.FromArgb(153, 153, 153), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            Controls.Add(picIcon);
            Controls.Add(lblFileName);
            Controls.Add(lblFilePath);
            Controls.Add(lblFileSize);
            Controls.Add(lblLastOpenTime);
            BackColor = Color.White;
            Size = new Size(470, 56);
        }

        public string FileName
        {
            get { return lblFileName.Text; }
            set { lblFileName.Text = value; }
        }

        /// <summary>The file's folder (or path, as the desk gives it).</summary>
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

    /// <summary>A row of HomeDeskCtlT1's recent-files list.</summary>
    public class OneFileInfoItemT1 : OneFileInfoItem { }

    /// <summary>A row of HomeDeskCtlT3's recent-files list.</summary>
    public class OneFileInfoItemT3 : OneFileInfoItem { }
}
