using System;
using System.Windows.Forms;
using RalreMex.Update.Bizlogic;

namespace RalreMex.Update
{
    internal static class Program
    {
        /// <summary>
        /// The caller's argument is "UPN001" + its window handle + "Select" or "Force" + its version
        /// + "H" + the path of its Ver.INI (021's UpdateThread.SoftUpdate builds it so).
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            string commandLine = string.Join(" ", args);
            const string head = "UPN001";
            if (commandLine.StartsWith(head))
            {
                string rest = commandLine.Substring(head.Length);
                int select = rest.IndexOf("Select", StringComparison.Ordinal);
                int force = rest.IndexOf("Force", StringComparison.Ordinal);
                int at = select >= 0 && (force < 0 || select < force) ? select : force;
                if (at >= 0)
                {
                    string style = at == select ? "Select" : "Force";
                    string tail = rest.Substring(at + style.Length);
                    int h = tail.IndexOf('H');
                    UpConfig.Instance.MainHandle = rest.Substring(0, at);
                    UpConfig.Instance.UpStyle = style;
                    UpConfig.Instance.CurrentVersion = h >= 0 ? tail.Substring(0, h) : tail;
                    UpConfig.Instance.ConfigPath = h >= 0 ? tail.Substring(h + 1) : null;
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
