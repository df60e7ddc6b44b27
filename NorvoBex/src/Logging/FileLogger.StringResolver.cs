/*
 * Appends messages to a log file, opening one shared static stream on the first write and flushing
 * after each message. Nothing is written while the enabled flag, which the static constructor sets
 * to false, stays off.
 */
using System;
using System.IO;
using System.Text;
using koLAua5HAJxkLHMOoyX;
using System.Runtime.CompilerServices;

namespace Logging {
    internal class FileLogger {
        private static FileStream stream;
        private static Boolean enabled;
        private static String logPath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Write(String d) {
            if (!enabled)
                return;

            // The stream opens once, creating the file if absent, and stays open for later calls.
            if (stream == null) {
                if (!File.Exists(logPath))
                    File.Create(logPath).Close();
                stream = new FileStream(logPath, FileMode.Append);
            }

            d += StringResolver.Resolve(77326);
            var bytes = Encoding.Default.GetBytes(d);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FileLogger() {
            enabled = false;
            logPath = StringResolver.Resolve(77334);
        }
    }
}
