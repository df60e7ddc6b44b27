/*
 * Appends text messages to one log file through a single static stream that is opened on the first
 * write and then kept open for every later write. The static constructor turns writing off and
 * reads the file path from the string table. Each message gets a suffix from the string table, is
 * encoded with the platform default encoding and is flushed at once.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace Logging
{
    internal class FileLogger
    {
        private static FileStream logStream;

        private static bool enabled;

        private static string logPath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLine(string message)
        {
            if (!FileLogger.enabled)
            {
                return;
            }
            // The stream is created only once. A missing file is created empty first, then opened
            // in Append mode so earlier entries are kept.
            if (FileLogger.logStream == null)
            {
                if (!File.Exists(FileLogger.logPath))
                {
                    File.Create(FileLogger.logPath).Close();
                }
                FileLogger.logStream = new FileStream(FileLogger.logPath, FileMode.Append);
            }
            message += StringTable.StringTable.GetString2(77326);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(message);
            FileLogger.logStream.Write(bytes, 0, bytes.Length);
            FileLogger.logStream.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileLogger()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FileLogger()
        {
            FileLogger.enabled = false;
            FileLogger.logPath = StringTable.StringTable.GetString2(77334);
        }
    }
}
