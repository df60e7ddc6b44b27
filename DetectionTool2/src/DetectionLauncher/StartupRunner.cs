/*
 * Starts the desktop app in a mode chosen by the first command-line argument. It first refreshes a
 * stored key if needed. It then shows the main form minimized, runs a silent job with an optional
 * form, or opens the main form in a named mode.
 */
using System;
using DetectionTool2.Bizlogic;
using DetectionTool2;
using MessageObject;
using log4net;
using log4net.Config;
using System.Web.Services.Protocols;
using MessageObject.Bizlogic;
using DetectionTool2.Forms;

using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace DetectionLauncher
{
    class StartupRunner : Shared.LauncherBase
    {
        private string _arg;

        public StartupRunner(string[] args)
        {
            if (args.Length > 0)
            {
                // Drops the first character, so "/taskmon" becomes "taskmon"; with no arguments
                // the mode defaults to "pop".
                _arg = args[0].Substring(1);
            }
            else {
                _arg= "pop";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RunApplication()
        {
            // Regenerates the key when none is stored or its recorded version is older than the
            // running app's version, before any mode starts.
            if (RegHelper.GetKey2() == "" || RegHelper.GetKey2Version() < new Version(DetectionContext.Instance.AppVersion))
            {
                RegHelper.CreateAndSaveNewKey2();
            }

            if (!_arg.Equals("info"))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }

            if (_arg.Equals("pop")) 
            {
                Application.Run(new MinimizedAppContext(new DetectionTool2.Forms.frmMain("pop")));
                return;
            }
            else if (_arg.IndexOf("taskmon") >= 0)
            {
                SilenceJob.Do();
                // An argument such as "taskmon-pop" runs the job and then opens the main form with
                // the full argument; plain "taskmon" ends after the job.
                if (_arg.IndexOf("pop") >= 0)
                {
                    Application.Run(new frmMain(_arg));
                }
            }
            else 
            {
                if (_arg.IndexOf("SecurityAdvisor") >= 0)
                {
                    _arg = "SecurityAdvisor";
                }
                Application.Run(new frmMain(_arg));
            }
        }


        /// <summary>
        /// MainForm is never assigned here, so closing the form would not end the message loop; the
        /// FormClosed handler calls Application.Exit instead.
        /// </summary>
        internal class MinimizedAppContext : ApplicationContext
        {
            private Form _mainForm;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public MinimizedAppContext(Form form)
            {
                _mainForm = form;
                _mainForm.WindowState = FormWindowState.Minimized;
                _mainForm.FormClosed += OnMainFormClosed;
                _mainForm.Show();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnMainFormClosed(object sender, FormClosedEventArgs e) { Application.Exit(); }
        }
    }
}
