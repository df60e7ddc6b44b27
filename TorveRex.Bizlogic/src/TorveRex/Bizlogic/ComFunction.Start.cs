using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Members of ComFunction that the main program's start (026's splash and home window) calls
    /// (written for the build; the first commit holds no copy of them).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// The internal resource repository the program works on, when it is not the released
        /// one: the text of Repository.txt in the start folder ("" when there is none). The windows
        /// show it beside the version, the checks tell the user.
        /// </summary>
        public static string GetRepositoryFile()
        {
            string file = TBContext.Instance.GetApplicationStartupPath() + "\\Repository.txt";
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern int AddFontResource(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool WriteProfileString(string lpszSection, string lpszKeyName, string lpszString);

        /// <summary>
        /// Installs the fonts that the list file <paramref name="listFile"/> names (one a line:
        /// the font file, then after a comma its name) from the folder <paramref name="fontFolder"/>
        /// (both under the start folder) into the system's font folder, as 011's CommonFontCheck
        /// does: a font already there is left as it is. A font that fails is logged.
        /// </summary>
        public static void InstallFont(string listFile, string fontFolder)
        {
            string startPath = TBContext.Instance.GetApplicationStartupPath();
            string listPath = startPath + "\\" + listFile;
            if (!File.Exists(listPath))
                return;
            foreach (string line in File.ReadAllLines(listPath))
            {
                if (string.IsNullOrEmpty(line.Trim()))
                    continue;
                string[] parts = line.Split(',');
                string fileName = parts[0].Trim();
                string fontName = parts.Length > 1 ? parts[1].Trim() : Path.GetFileNameWithoutExtension(fileName);
                try
                {
                    string sysPath = Environment.GetEnvironmentVariable("windir") + "\\Fonts\\" + fileName;
                    string srcPath = startPath + "\\" + fontFolder + "\\" + fileName;
                    if (File.Exists(sysPath) || !File.Exists(srcPath))
                        continue;
                    File.Copy(srcPath, sysPath);
                    AddFontResource(sysPath);
                    WriteProfileString("fonts", fontName + "(TrueType)", fileName);
                }
                catch (Exception ex)
                {
                    Golobal.Log.Error("安装字体" + fileName + "时出现异常", ex);
                }
            }
        }

        /// <summary>
        /// The program's installation id and install date, as Program.Install notes them under
        /// HKEY_CLASSES_ROOT\SOFTWARE\InstallInfo\.versionInfo (igauid; the default value): [id,
        /// date], each "" when not noted.
        /// </summary>
        public static List<string> GetCLSIDInfo2()
        {
            List<string> info = new List<string> { "", "" };
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"SOFTWARE\InstallInfo\.versionInfo"))
            {
                if (key != null)
                {
                    info[0] = Convert.ToString(key.GetValue("igauid"));
                    info[1] = Convert.ToString(key.GetValue(""));
                }
            }
            return info;
        }

        /// <summary>Whether the browser controls run in the automation (debugging) mode: the setting AutomationCefDebugMode is "1".</summary>
        public static bool AutomationCefDebugMode()
        {
            return ConfigurationManager.AppSettings["AutomationCefDebugMode"] == "1";
        }
    }
}
