using System;
using System.Windows.Forms;
using RalreMex.Forms.Common;

namespace RalreMex
{
    internal static class Program
    {
        /// <summary>The tool's start: its home window.</summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BaseForm());
        }
    }
}
