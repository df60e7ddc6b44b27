using System;
using System.IO;
using System.Runtime.InteropServices;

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

        /// <summary>
        /// Whether tp is baseType, derives from it or implements it (the splash sorts the plug-in
        /// types by it), as 007's Function.IsBaseOfType.
        /// </summary>
        public static bool IsBaseOfType(Type tp, Type baseType)
        {
            if (tp == null)
                return false;
            if (tp == baseType)
                return true;
            if (tp.GetInterface(baseType.ToString()) != null)
                return true;
            if (tp == typeof(object))
                return false;
            return IsBaseOfType(tp.BaseType, baseType);
        }

        /// <summary>
        /// The free space, in whole GB, of the disk that holds MainStartUpPath (the splash compares
        /// it with the "DiskSize" setting, in GB).
        /// </summary>
        public static long GetDiskFreeSize(string MainStartUpPath)
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(MainStartUpPath)));
            return drive.AvailableFreeSpace / (1024L * 1024L * 1024L);
        }

        [DllImport("Kernel32.dll", EntryPoint = "SetLocalTime", SetLastError = true)]
        private static extern int SetLocalTime(ref SystemTime lpSystemTime);

        private struct SystemTime
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        /// <summary>
        /// Sets the system clock to dt (the splash's clock check, when the clock stands more than
        /// five days behind the standard time), as 007's SysManage.SetSysDate.
        /// </summary>
        public static void SetSysDate(DateTime dt)
        {
            SystemTime st = default(SystemTime);
            st.wDay = Convert.ToInt16(dt.Day);
            st.wMonth = Convert.ToInt16(dt.Month);
            st.wYear = Convert.ToInt16(dt.Year);
            st.wHour = Convert.ToInt16(dt.Hour);
            st.wMinute = Convert.ToInt16(dt.Minute);
            st.wSecond = Convert.ToInt16(dt.Second);
            SetLocalTime(ref st);
        }

        /// <summary>The system's temporary folder, without a trailing separator (callers append "\\" and a name).</summary>
        public static string GetSysTempDir()
        {
            return Path.GetTempPath().TrimEnd('\\', '/');
        }
    }
}
