using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TorveRex.Bizlogic;

namespace TorveRex.ModuleForm
{
    /// <summary>
    /// The move from the light edition to the full product (written for the build: 026's
    /// frmHomeTab opens it with the installer's address the login server gave; the first commit
    /// holds no copy). It downloads the installer into the temporary folder, showing the progress,
    /// and then runs it (ComFunction.RunInstallMSI); a failed download is shown and nothing runs.
    /// </summary>
    public class frmLightUpdate : Form
    {
        private readonly ProgressBar progressBar;
        private readonly Label lblMessage;
        private WebClient client;

        /// <summary>The installer's address.</summary>
        public string DownLoadUrl { get; set; }

        /// <summary>Where the installer is saved.</summary>
        public string InstallerPath { get; private set; }

        public frmLightUpdate()
        {
            Text = "升级";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(400, 100);
            lblMessage = new Label { Name = "lblMessage", Text = "正在下载安装程序……", Location = new System.Drawing.Point(20, 15), Size = new System.Drawing.Size(360, 20) };
            progressBar = new ProgressBar { Name = "progressBar", Location = new System.Drawing.Point(20, 45), Size = new System.Drawing.Size(360, 22) };
            Controls.Add(lblMessage);
            Controls.Add(progressBar);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string name = Path.GetFileName(new Uri(DownLoadUrl).LocalPath);
            InstallerPath = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(name) ? "setup.msi" : name);
            client = new WebClient();
            client.DownloadProgressChanged += (s, a) => progressBar.Value = a.ProgressPercentage;
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(DownLoadUrl), InstallerPath);
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                lblMessage.Text = "下载失败：" + (e.Error == null ? "已取消" : e.Error.Message);
                return;
            }
            ComFunction.RunInstallMSI(InstallerPath);
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && client != null)
                client.Dispose();
            base.Dispose(disposing);
        }
    }
}
