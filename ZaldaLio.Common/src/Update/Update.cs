/*
 * Saves an Install's site URL and application name into update.ini in the startup folder, creating
 * an empty file first when none exists.
 */
using System.IO;
using System.Windows.Forms;

namespace ZaldaLio.Common.Update
{
    public class Update
    {
        /// <summary>
        /// 生成INI文件
        /// </summary>
        /// <param name="model">写入的对象</param>
        public static void SaveFile(Install model)
        {

            // The path is joined with a backslash, so it assumes Windows separators.
            string strIniFile = Application.StartupPath + "\\update.ini";
            //判断文件是否存在
            if (!File.Exists(strIniFile))
                File.Create(strIniFile).Close();


            Utils.IniWrite("data", "siteUrl", model.SiteUrl, strIniFile);
            Utils.IniWrite("data", "appname", model.Appname, strIniFile);
        }
    }
}
