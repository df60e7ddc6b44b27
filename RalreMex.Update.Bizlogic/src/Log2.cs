/*
 * Appends a timestamped line to a per-day text file under the application's startup directory,
 * creating the file on first use; Http uses it to record failures.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RalreMex.Update.Bizlogic
{
    public class Log2
    {
        /// <summary>
        /// 写文本日志信息
        /// </summary>
        /// <param name="info">日志信息</param>
        public static void InsertLog(string info)
        {
            //组合日志信息
            String a = String.Format(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(508), DateTime.Now.ToString(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(530)), info);
            //根据日期创建文件名
            String fileName = DateTime.Now.ToShortDateString() + b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(572);

            //指定目录为exe所在目录
            string todayPath = Application.StartupPath;
            todayPath += b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(584);
            // Short dates can contain '/', which is not allowed in a file name, so it is replaced
            // with '-'.
            todayPath = todayPath + b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(608) + fileName.Replace('/', '-');
            if (!System.IO.File.Exists(todayPath))
            {
                //如果不存在，创建文本文档
                System.IO.File.Create(todayPath).Close();
            }
            //写入日志
            FileStream fs = new FileStream(todayPath, FileMode.Append, FileAccess.Write);
            // Encoding.Default is the system ANSI code page in .NET Framework, so the file is not
            // necessarily UTF-8.
            byte[] logBytes = Encoding.Default.GetBytes(a);
            fs.Write(logBytes, 0, logBytes.Length);
            fs.Close();
        }
    }
}
