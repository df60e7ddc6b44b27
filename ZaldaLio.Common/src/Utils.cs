using System;
using System.IO;
using System.Text;

namespace ZaldaLio.Common
{
    /// <summary>
    /// 通用工具：INI 读写、字符串转换、读文件。
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// 读 INI 文件中 section 节下 key 的值；文件、节或键不存在时为 ""。
        /// </summary>
        public static string IniRead(string section, string key, string iniFileName)
        {
            object value = new Ini(iniFileName).GetValue(section, key, "");
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// 写 INI 文件中 section 节下 key 的值（节、键不存在时新增）。
        /// </summary>
        public static void IniWrite(string section, string key, string value, string iniFileName)
        {
            new Ini(iniFileName).SetValue(section, key, value);
        }

        /// <summary>
        /// 字符串转 long；不能转换时为 0。
        /// </summary>
        public static long StrToLong(string str)
        {
            long result;
            return long.TryParse(str, out result) ? result : 0;
        }

        /// <summary>
        /// 按分隔字符串拆分。
        /// </summary>
        public static string[] SplitString(string strContent, string strSplit)
        {
            if (strContent == null)
            {
                return new string[] { "" };
            }
            return strContent.Split(new string[] { strSplit }, StringSplitOptions.None);
        }

        /// <summary>
        /// 读取整个文本文件；文件不存在时为 ""。
        /// </summary>
        public static string ReaderFileToString(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }
            using (StreamReader reader = new StreamReader(filePath, Encoding.Default, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
