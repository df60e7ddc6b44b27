using log4net;

namespace IPCCheckServer.Bizlogic
{
    public class LogConfig
    {
        /// <summary>
        /// Initialize log4net with custom configuration
        /// </summary>
        /// <param name="level">Log level to set</param>
        /// <param name="appenderName">Name of the appender</param>
        public static void InitLog4netCfg(log4net.Core.Level level, string appenderName)
        {
            // log4net throws if a repository with this name already exists, so each appenderName
            // can be initialised only once per process.
            log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)LogManager.CreateRepository("UPPLoggerConfig_" + appenderName);

            // Create the appender
            var appender = new log4net.Appender.RollingFileAppender();

            // Configure appender
            appender.Name = "ProductlogAppender_" + appenderName;
            appender.AppendToFile = true;
            appender.File = string.Format("D:\\IPCCheckServer2.0\\Logs\\log.txt");
            // Flushing after every message keeps entries on disk if the process stops abruptly, at
            // some cost in write speed.
            appender.ImmediateFlush = true;
            appender.MaxSizeRollBackups = 90;
            // With a non-static name, the date suffix from DatePattern is appended to log.txt, so
            // each day's file carries its own date.
            appender.StaticLogFileName = false;
            appender.DatePattern = "'.'yyyyMMdd'.log'";
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;

            // Pattern
            log4net.Layout.PatternLayout pattern = new log4net.Layout.PatternLayout();
            pattern.ConversionPattern = "%date %logger - [%level] [%thread] - %line : %m%n";
            // The layout must be activated after its pattern is set and before the appender uses
            // it.
            pattern.ActivateOptions();
            appender.Layout = pattern;
            //README: sets encoding to UTF8, if its not set then it will take system's ANSI as a default
            appender.Encoding = System.Text.Encoding.UTF8;

            // Enable appender
            appender.ActivateOptions();

            // Set level (for example "INFO" or "DEBUG")
            hierarchy.Root.Level = level;

            // Adds this appender to logger
            hierarchy.Root.AddAppender(appender);

            // Initiate configuration
            hierarchy.Configured = true;

            // Configure appenders
            log4net.Config.BasicConfigurator.Configure(appender);
        }
    }
}
