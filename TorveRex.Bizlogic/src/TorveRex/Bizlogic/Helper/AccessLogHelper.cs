using System;
using System.IO;

namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// The main program's use log (written for the build: 026's home desks and windows call it, the
    /// first commit holds no copy). Each use is a line of the start folder's AccessLog.log (time,
    /// kind, what was used), kept for the program to send.
    /// </summary>
    public class AccessLogHelper
    {
        private static readonly object FileLock = new object();

        private static void Append(string kind, string what)
        {
            string path = TBContext.Instance.GetApplicationStartupPath() + "\\AccessLog.log";
            lock (FileLock)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + kind + "\t" + what + Environment.NewLine);
            }
        }

        /// <summary>Logs a use of the region's application (or function code) given.</summary>
        public void AddFuncLog(string applicationGuid)
        {
            Append("Func", applicationGuid);
        }

        #region 026's main windows
        /// <summary>Logs a use of the program itself (its opening, closing, …) at the time given.</summary>
        public void AddToolLog(string type, string time)
        {
            Append("Tool", type + "\t" + time);
        }
        #endregion

        #region 026's splash: sending the log
        /// <summary>
        /// Sends the use log to the platform server (Service_Platform.PostAccessLog) and starts it
        /// afresh when the server took it; kept for the next start when not.
        /// </summary>
        public void DoPostLog()
        {
            string path = TBContext.Instance.GetApplicationStartupPath() + "\\AccessLog.log";
            lock (FileLock)
            {
                if (!File.Exists(path))
                    return;
                string log = File.ReadAllText(path);
                if (log.Length > 0 && new TorveRex.Bizlogic.Service.Service_Platform(new System.Collections.Generic.Dictionary<string, object>()).PostAccessLog(log))
                    File.WriteAllText(path, "");
            }
        }
        #endregion
    }

    /// <summary>The kinds of program use AddToolLog records.</summary>
    public static class AccessLogType
    {
        public const string OpenToolType = "open";
    }
}
