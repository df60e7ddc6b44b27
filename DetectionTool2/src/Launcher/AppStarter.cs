/*
 * Starts the application in a mode named by the first command-line argument. Run refreshes a
 * stored key when it is missing or outdated. It then shows the main form minimized, runs a silent
 * job before the main form, or shows the main form normally.
 */
using DetectionTool2.Bizlogic;
using DetectionTool2.Forms;
using MessageObject.Bizlogic;
using System;
using System.Windows.Forms;

namespace Launcher
{
    internal class AppStarter : ProgramBase
    {
        String str;

        public AppStarter(string[] args)
        {
            if (args.Length < 1)
            {

                str = "";

            }
            else
            {
                // Drops the leading character, so an argument of "-asf" becomes "asf".
                str = args[0].Substring(1);
            }
        }

        public override void Run()
        {
            // The stored key version is compared with the app version held by the shared detection
            // context.
            if (RegHelper.GetKey2() == "" || RegHelper.GetKey2Version() < new Version(MessageObject.DetectionContext.Instance.AppVersion))
            {
                RegHelper.CreateAndSaveNewKey2();
            }
            // Visual styles are set up for every mode except this one.
            if (!str.Equals("Update_Book_Job"))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }

            if (str.Equals("Auto_Menual_Job"))
            {
                Application.Run(new MinimizedAppContext(new frmMain(str)));
            }
            else
            {
                if (str.IndexOf("Silence_Job") >= 0)
                {
                    SilenceJob.Do();//静默任务
                    if (str.IndexOf("") >= 0)
                        Application.Run(new frmMain(str));
                }
                else
                {
                    // Any mode containing "asf", such as "xasfy", is reduced to exactly "asf"
                    // before it reaches the form.
                    if (str.IndexOf("asf") >= 0)
                    {
                        str = "asf";
                    }
                    Application.Run(new frmMain(str));
                    
                }
            }
        }
        /// <summary>
        /// Shows the form minimized and ends the whole message loop when that form closes.
        /// </summary>
        internal class MinimizedAppContext : ApplicationContext
        {
            private Form mainForm;

            public MinimizedAppContext(Form form)
            {
                this.mainForm = form;

                mainForm.WindowState = FormWindowState.Minimized;
                mainForm.FormClosed += OnFormClosed;
                mainForm.Show();
            }

            private void OnFormClosed(object sender,
                FormClosedEventArgs e)
            {
                Application.Exit();
            }
        }

    }
}
