/*
 * Runs the driver installer from the BBScripts folder and waits for it to exit, or opens the FAQ
 * page if that file is missing.
 */
using DetectionTool2.Bizlogic;
using MessageObject;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DriverInstaller
{
    class DriverLauncher
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LaunchDriverInstaller()
        {
            string path = Path.Combine(Application.StartupPath, "BBScripts");
            string name = DetectionContext.Instance.DriverVersions;
            // Plain concatenation adds no separator, so the name must start with one to point
            // inside the folder.
            if (!File.Exists(path + name))
            {
                Common.StartIE(DetectionContext.Instance.FAQ_Url);
            }
            else
            {
                Process p = Process.Start(path + name);
                p.WaitForExit();
            }
        }
    }
}
