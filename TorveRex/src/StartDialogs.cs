using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TorveRex
{
    /// <summary>
    /// A plain notice of the splash (base of the dialogs below, written for the build: frmScreen shows
    /// them, the first commit holds no copy): a text and an OK button.
    /// </summary>
    public class StartNoticeForm : Form
    {
        protected readonly Label lblMsg;

        public StartNoticeForm(string caption, string message)
        {
            Text = caption;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = true;
            ClientSize = new Size(420, 150);
            lblMsg = new Label { Location = new Point(16, 16), Size = new Size(388, 80), Text = message };
            Button btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(324, 108), Size = new Size(80, 28) };
            Controls.Add(lblMsg);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            CancelButton = btnOk;
        }
    }

    /// <summary>The CA driver is not installed (frmScreen.CheckCAControl; the splash then ends).</summary>
    public class InstallQD : StartNoticeForm
    {
        public InstallQD()
            : base("安装数字证书驱动", "未安装数字证书驱动，请安装数字证书驱动后再启动软件。")
        {
        }
    }

    /// <summary>The CA driver is older than the one the region needs (frmScreen.CheckCAControl; the splash then ends).</summary>
    public class InstallNewQD : StartNoticeForm
    {
        public InstallNewQD()
            : base("更新数字证书驱动", "数字证书驱动版本偏低，请安装新版数字证书驱动后再启动软件。")
        {
        }
    }

    /// <summary>Word documents can't be turned into PDF: Office is missing or broken (frmScreen, when the region needs Office).</summary>
    public class OfficeError : StartNoticeForm
    {
        public OfficeError()
            : base("Office 组件异常", "未能调用 Word 将文档转换为 PDF，请安装或修复 Microsoft Office 后再使用。")
        {
        }
    }

    /// <summary>
    /// The program's disk has less free space than the setting DiskSize (GB) (frmScreen.CheckDiskSize,
    /// which checks again after it and closes the program when there is still too little): it says
    /// how much is free, so that the user can free some before closing it.
    /// </summary>
    public class DiskClearForm : StartNoticeForm
    {
        public DiskClearForm()
            : base("磁盘空间不足", "")
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Application.StartupPath));
            lblMsg.Text = drive.Name + " 盘剩余空间为 " + (drive.AvailableFreeSpace / (1024.0 * 1024 * 1024)).ToString("0.00")
                + "GB，不足以运行投标文件制作。请清理该磁盘后点【确定】。";
        }
    }
}
