namespace TBToolLevelUpTool.Bizlogic
{
    /// <summary>
    /// Writes the updater's messages to the log4net logger "LogHelper".
    /// </summary>
    public class LogHelper
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("LogHelper");

        public enum LogLevel
        {
            Info
        }

        public static void LoggerWrite(string msg, LogLevel level)
        {
            // Info is the only level the callers write at.
            logger.Info(msg);
        }
    }
}
