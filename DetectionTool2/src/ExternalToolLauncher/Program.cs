/*
 * Starts an executable from the application's startup folder, named by a StringLookup entry, and
 * blocks the caller until that process exits.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ResourceStrings;

namespace ExternalToolLauncher
{
    internal class ExternalToolRunner
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RunAndWait()
        {
            Process.Start(Path.Combine(Application.StartupPath, StringLookup.UDFpzHcC5w(2732))).WaitForExit();
        }
    }
}
