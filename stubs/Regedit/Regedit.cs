// Stands in for Regedit.exe, Windows' registry editor, which can't be had here: TorveRex.exe
// (026's Program.Install and JudgeFox) starts "Regedit.exe /s <file>" to import a .reg file
// silently. This imports the file into the registry the runtime keeps (Mono's own): keys, their
// removal ([-key]), string values (@ the default), dword values and a value's removal (=-). Other
// value kinds are left out. A missing or unreadable file imports nothing (exit code 1), silently.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Regedit
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = null;
            foreach (string arg in args)
            {
                // Switches are one letter (/s); anything else is the file.
                if (!(arg.Length == 2 && (arg[0] == '/' || arg[0] == '-')))
                    file = arg.Trim('"', ' ');
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return 1;
            string[] lines;
            try
            {
                lines = File.ReadAllText(file, Encoding.Default).Replace("\r", "").Split('\n');
            }
            catch (Exception)
            {
                return 1;
            }
            if (lines.Length == 0 || !(lines[0].Trim('\uFEFF', ' ') == "REGEDIT4" || lines[0].Trim('\uFEFF', ' ').StartsWith("Windows Registry Editor Version")))
                return 1;
            RegistryKey key = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (key != null)
                        key.Close();
                    key = null;
                    string path = line.Substring(1, line.Length - 2);
                    bool remove = path.StartsWith("-");
                    if (remove)
                        path = path.Substring(1);
                    int slash = path.IndexOf('\\');
                    RegistryKey hive = Hive(slash < 0 ? path : path.Substring(0, slash));
                    string sub = slash < 0 ? "" : path.Substring(slash + 1);
                    if (hive == null || sub.Length == 0)
                        continue;
                    if (remove)
                        hive.DeleteSubKeyTree(sub, false);
                    else
                        key = hive.CreateSubKey(sub);
                    continue;
                }
                if (key == null)
                    continue;
                int eq = ValueNameEnd(line);
                if (eq < 0)
                    continue;
                string name = line.Substring(0, eq) == "@" ? "" : Unquote(line.Substring(0, eq));
                string data = line.Substring(eq + 1);
                if (data == "-")
                    key.DeleteValue(name, false);
                else if (data.StartsWith("\""))
                    key.SetValue(name, Unquote(data));
                else if (data.StartsWith("dword:"))
                    key.SetValue(name, unchecked((int)Convert.ToUInt32(data.Substring(6), 16)), RegistryValueKind.DWord);
            }
            if (key != null)
                key.Close();
            return 0;
        }

        private static RegistryKey Hive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": case "HKCR": return Registry.ClassesRoot;
                case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
                case "HKEY_USERS": case "HKU": return Registry.Users;
                case "HKEY_CURRENT_CONFIG": case "HKCC": return Registry.CurrentConfig;
                default: return null;
            }
        }

        /// <summary>Where the value's name ends (its '='): after @ or after the closing quote of "name".</summary>
        private static int ValueNameEnd(string line)
        {
            if (line.StartsWith("@="))
                return 1;
            if (!line.StartsWith("\""))
                return -1;
            for (int i = 1; i < line.Length; i++)
            {
                if (line[i] == '\\')
                    i++;
                else if (line[i] == '"')
                    return i + 1 < line.Length && line[i + 1] == '=' ? i + 1 : -1;
            }
            return -1;
        }

        private static string Unquote(string quoted)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i < quoted.Length - 1; i++)
            {
                if (quoted[i] == '\\' && i + 1 < quoted.Length - 1)
                    i++;
                sb.Append(quoted[i]);
            }
            return sb.ToString();
        }
    }
}
