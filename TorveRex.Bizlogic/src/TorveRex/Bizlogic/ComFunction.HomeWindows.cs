using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// ComFunction members that 026's advanced home windows (frmHomePro, frmHomeTab) call, written
    /// for the build from their calls, as the rest of ComFunction.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>Starts the embedded browser engine once for the program (TBContext.IsInitCef then says so).</summary>
        public static void StartCefWebbrowser()
        {
            InitializeCef();
            TBContext.Instance.IsInitCef = true;
        }

        /// <summary>Clears the file's attributes (read-only, hidden, …) so that it can be moved or deleted.</summary>
        public static void SetFileAttributes(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
        }

        /// <summary>
        /// The folder the product registered under <paramref name="regName"/> is installed in (its
        /// InstallLocation under the system's Uninstall key), ending in a separator; "" when it is
        /// not installed.
        /// </summary>
        public static string GetInstallRoot(string regName)
        {
            if (string.IsNullOrEmpty(regName))
                return "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + regName))
            {
                string root = key == null ? null : key.GetValue("InstallLocation") as string;
                if (string.IsNullOrEmpty(root))
                    return "";
                return root.EndsWith("\\") || root.EndsWith("/") ? root : root + "\\";
            }
        }

        /// <summary>Runs an installer package (.msi, through msiexec) or a program.</summary>
        public static void RunInstallMSI(string path)
        {
            if (string.Equals(Path.GetExtension(path), ".msi", System.StringComparison.OrdinalIgnoreCase))
                Process.Start("msiexec", "/i \"" + path + "\"");
            else
                Process.Start(path);
        }
    }
}
