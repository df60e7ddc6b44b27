using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ZaldaLio.Common;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Runs the update client (written for the build: 026's splash and home windows call it, the first
    /// commit holds no copy; 005's GalneNix.Bizlogic.UpdateThread is the same maker's updater call for
    /// another tool, and this one follows it). The client gets the caller's switches ("-update -p":
    /// whole program, "-update -n": missing parts), the window to close when it has to replace the
    /// running program (WM_CLOSE, 16), the version and its configuration; the caller's window stays
    /// responsive until the client ends. Without a connection, or without the client or its
    /// configuration, nothing is started.
    /// </summary>
    public class UpdateThread
    {
        public void SoftUpdate(string args, string Area, Form mainfrm)
        {
            if (!ComFunction.IsNetConnect()) return;
            string FilePath = Application.StartupPath + "\\..\\..\\SoftUpdate\\AlvorioSoftUpdateClient.exe";
            if (!File.Exists(FilePath))
                FilePath = Application.StartupPath + "\\SoftUpdate\\AlvorioSoftUpdateClient.exe";
            string ConfigPath = Application.StartupPath + "\\SoftUpdate\\UPconfig.xml";
            if (!File.Exists(ConfigPath))
                ConfigPath = Application.StartupPath + "\\UPconfig.xml";
            if (!File.Exists(FilePath) || !File.Exists(ConfigPath))
            {
                return;
            }
            Process p = Process.Start(FilePath, args + " -close:" + mainfrm.Handle.ToString() + ",16,0 -version:" + ConfigurationManager.AppSettings["Version"] + " \"" + ConfigPath + "\"");
            if (p != null)
            {
                while (!p.HasExited && !mainfrm.IsDisposed)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
            }
        }
    }
}
