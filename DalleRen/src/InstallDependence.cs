/*
 * A small progress window that runs a bundled installer silently on a background thread and closes
 * itself when the installer exits. The Shown handler starts RegAccdb through an asynchronous
 * delegate call. RegAccdb picks the installer from DependType, updates the caption through
 * SetText, waits for the process, and then posts Finish back to the UI thread.
 */
using System;
using System.Windows.Forms;

namespace DalleRen
{
    public partial class InstallDependence : Form
    {
        public string DependType = "";
        public InstallDependence(string type)
        {
            DependType = type;
            InitializeComponent();
        }

        private void InstallDependence_Load(object sender, EventArgs e)
        {
           
        }

        private void InstallDependence_Shown(object sender, EventArgs e)
        {
            MethodInvoker method = new MethodInvoker(RegAccdb);
            // Started from Shown rather than Load, so the window and its marquee bar are already
            // visible during the blocking wait.
            method.BeginInvoke(null, null);
        }
        private void RegAccdb()
        {
            if (DependType == "access")
            {
                SetText(this, "初始化环境配置（数据引擎）中...");
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = Application.StartupPath + @"\Driver\Access2007驱动.exe";
                p.StartInfo.Arguments = " /quiet";
                p.Start();
                p.WaitForExit();
                p.Close();
                p.Dispose();
            }
            else if(DependType == "word")
            {
                SetText(this, "初始化环境配置（Word组件）中...");
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = Application.StartupPath + @"\Driver\SaveAsPDF.exe";
                p.StartInfo.Arguments = " /quiet";
                p.Start();
                p.WaitForExit();
                p.Close();
                p.Dispose();
            }

            // Finish touches controls, so it is posted to the UI thread; with an unrecognised
            // DependType the code reaches here at once and the form simply closes.
            this.BeginInvoke(new MethodInvoker(this.Finish));
        }
        delegate void SetTextDel(Control ctl, string str);
        private void SetText(Control ctl, string str)
        {
            // Runs on the worker thread, so it calls itself again through Invoke on the UI thread;
            // it always sets the form's own caption, whatever ctl is.
            if (ctl.InvokeRequired)
            {
                SetTextDel S = new SetTextDel(SetText);
                this.Invoke(S, new object[] { ctl, str });
            }
            else
            {
                this.Text = str;
            }
        }
        /// <summary>
        /// 完毕
        /// </summary>
        private void Finish()
        {
            this.progressBar1.Style = ProgressBarStyle.Blocks;
            this.Close();
        }
    }
}
