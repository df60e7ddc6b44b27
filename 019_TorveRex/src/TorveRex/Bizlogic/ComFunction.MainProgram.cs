using System;
using System.IO;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// ComFunction members the main program (026, Program.cs) calls, written for the build from its
    /// calls, as the rest of ComFunction.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// The folder of the system's 32-bit libraries, ending with a backslash, where the main
        /// program looks for CHBidApp.exe and the Registration\*.reg files: SysWOW64 on a 64-bit
        /// system, System32 otherwise (as 011's SysUtils.GetWinDir).
        /// </summary>
        public static string GetWinDir()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return Environment.GetEnvironmentVariable("SystemRoot") + @"\SysWOW64\";
            }
            return Environment.GetEnvironmentVariable("SystemRoot") + @"\System32\";
        }

        /// <summary>The system's temporary folder, without a trailing separator (callers append "\\" and a name).</summary>
        public static string GetSysTempDir()
        {
            return Path.GetTempPath().TrimEnd('\\', '/');
        }
    }
}
