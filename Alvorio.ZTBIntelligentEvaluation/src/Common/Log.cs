/*
 * Appends text lines to log files and swallows every exception, so a failed write never reaches
 * the caller. The two Write overloads take a full path and put a timestamp in front of the line.
 * The other methods build a folder from the application base directory and create it first,
 * because File.AppendAllText does not create missing directories.
 */
using System;
using System.IO;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
    public class Log
    {
        public static void Write(string path, string message)
        {
            try
            {
                // The timestamp runs straight into the message with no separator, and every method
                // here writes in the system default encoding.
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + message + Environment.NewLine, System.Text.Encoding.Default);
            }
            catch
            {

            }
        }

        public static void Write(string path, Exception error)
        {
            try
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + error.ToString() + Environment.NewLine, System.Text.Encoding.Default);
            }
            catch
            {

            }
        }

        public static void Write2LogFiles(string message)
        {
            try
            {
                string strPath = "";
                // When the base directory ends with a backslash, the folder is resolved two levels
                // up from it; otherwise the base directory itself is used.
                if (AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\"))
                {
                    strPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../");
                }
                else {
                    strPath = AppDomain.CurrentDomain.BaseDirectory;
                }
                var path = strPath + @"\\Logs\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Each calendar day gets one file, named from the current date, and every line
                // written that day goes into it.
                File.AppendAllText(path + "log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + message + Environment.NewLine, System.Text.Encoding.Default);
            }
            catch
            {
                
            }
        }

        public static void Write2LogFilesNoDate(string FileName, string message)
        {
            try
            {
                var path = AppDomain.CurrentDomain.BaseDirectory + @"\\Logs\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Unlike Write2LogFiles, this adds no timestamp and lets the caller choose the
                // file name.
                File.AppendAllText(path + @"\\" + FileName, message + Environment.NewLine, System.Text.Encoding.Default);
            }
            catch
            {

            }
        }

        public static void Write2DataLogFiles(string FileName, string message)
        {
            try
            {
                var path = AppDomain.CurrentDomain.BaseDirectory + @"Analysis\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Works like Write2LogFilesNoDate but writes into an Analysis folder instead of
                // Logs.
                File.AppendAllText(path + @"\\" + FileName, message + Environment.NewLine, System.Text.Encoding.Default);
            }
            catch
            {

            }
        }
    }
}
