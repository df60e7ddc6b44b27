using System;
using System.IO;

namespace LanvaNia.draberia.util
{
    class belneRel
    {
        public static void logWrite(string log)
        {
            // Logging is opt-in: entries are written only while LanvaNia.log exists in TEMP;
            // that file is a switch and is never written to.
            string filePath = Environment.GetEnvironmentVariable("TEMP");
            string tagName = filePath + "\\LanvaNia.log";
            if (File.Exists(tagName))
            {
                // One file per day, e.g. tgpdf_20240105.log, appended to; hh is the 12-hour clock
                // with no AM/PM mark.
                filePath = filePath + "\\tgpdf_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                FileStream logStream = new FileStream(filePath, FileMode.Append);
                StreamWriter logFile = new StreamWriter(logStream);
                logFile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd  hh:mm:ss ") + log);
                logFile.Flush();
                logFile.Close();
            }
        }
    }
}
