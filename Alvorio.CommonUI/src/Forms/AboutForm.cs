using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Alvorio.CommonUI.Forms
{
    /// <summary>
    /// “关于”窗体：显示启动程序的产品名、版本与版权（取自入口程序集）。
    /// </summary>
    public class AboutForm : DSkin.Forms.DSkinForm
    {
        private readonly Label lblInfo = new Label();

        public AboutForm()
        {
            Text = "关于";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Font = new Font("微软雅黑", 9F);

            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(entry.Location);
            string product = string.IsNullOrEmpty(info.ProductName) ? Path.GetFileNameWithoutExtension(entry.Location) : info.ProductName;
            lblInfo.Text = product + "\r\n版本：" + (info.ProductVersion ?? entry.GetName().Version.ToString())
                + (string.IsNullOrEmpty(info.LegalCopyright) ? "" : "\r\n" + info.LegalCopyright);
            lblInfo.Location = new Point(20, 20);
            lblInfo.AutoSize = true;
            Controls.Add(lblInfo);

            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Size = new Size(80, 28) };
            ok.Location = new Point(200, 100);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
            ClientSize = new Size(300, 140);
        }

        /// <summary>显示的产品与版本文字。</summary>
        public string Info
        {
            get { return lblInfo.Text; }
        }
    }
}
