/*
 * Keeps the list of recently viewed files in the FileViewHistory section of an ini file. Each
 * entry's key is the file path, Base64-encoded and then passed through
 * ComFunction.GetFormatIniStr; its value is the open time. InsertHistory and RemoveHistory encode
 * a plain path the same way so their keys match. ShowHistory reverses the encoding and joins each
 * path to its time. The ini file is ini.ini in the startup folder when that path contains "查看工具",
 * otherwise in a 查看工具 subfolder of it. InsertHistory raises the static HistoryChanged so that
 * views of the list can reload.
 */
using System;
using System.IO;
using System.Linq;

namespace TorveRex.Bizlogic.Profile
{
    public class FileViewHistory
    {
        public static event EventHandler HistoryChanged;
        /// <summary>
        /// 显示最近打开的文件
        /// </summary>
        public string[] ShowHistory()
        {
            string SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini";
            if (!SettingIni.Contains("查看工具")) SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\查看工具\\ini.ini";
            // A missing file is created holding only the section header, so the Ini reader opens a
            // valid file with an empty section.
            if (!System.IO.File.Exists(SettingIni))
            {
                System.IO.File.WriteAllText(SettingIni, @"[FileViewHistory]");
            }
            Bizlogic.Ini settingini = new Bizlogic.Ini(SettingIni);
            string [] keys =settingini.GetEntryNames("FileViewHistory");
            // With no entries this returns null, not an empty array, so callers must check for
            // null.
            if (keys == null) return null;
            for (int i = 0; i < keys.Length; i++)
            {
                string openTime = settingini.GetValue("FileViewHistory", keys[i]).ToString();
                // The key array is rewritten in place. For example, a path whose key was stored
                // with the value "2020" comes back as the path + "★2020".
                keys[i] = Bizlogic.ComFunction.DecodeBase64(ComFunction.RevertFormatIniStr(keys[i])) + "★" + openTime;

            }
            return keys;
        }
       
        /// <summary>
        /// 插入一条文件历史
        /// </summary>
        /// <param name="filepath"></param>
        public void InsertHistory(string filepath,string fileOpenTime)
        {
            // The path is encoded before the lookup because the stored keys are encoded. The
            // comparison below is an exact string match on the encoded form.
            filepath =ComFunction.GetFormatIniStr(Bizlogic.ComFunction.EncodeBase64(filepath));
            string SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini";
            if (!SettingIni.Contains("查看工具")) SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\查看工具\\ini.ini";
            if (!System.IO.File.Exists(SettingIni))
            {
                System.IO.File.WriteAllText(SettingIni, @"[FileViewHistory]");
            }
            Bizlogic.Ini settingini = new Bizlogic.Ini(SettingIni);
            string[] keys = settingini.GetEntryNames("FileViewHistory");
            if (keys == null)
            {
                settingini.SetValue("FileViewHistory", filepath, fileOpenTime);
            }
            else
            {
                foreach (string f in keys)
                {
                    if (f == filepath)
                    {
                        settingini.RemoveEntry("FileViewHistory", filepath);
                        break;
                    }
                }
                settingini.SetValue("FileViewHistory", filepath, fileOpenTime);
            }
            if (HistoryChanged != null)
                HistoryChanged(this, EventArgs.Empty);
        }

        /// <summary>
        ///  移除一条历史文件
        /// </summary>
        /// <param name="key"></param>
        public void RemoveHistory(string key)
        {

            string SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini";
            if (!SettingIni.Contains("查看工具")) SettingIni = TBContext.Instance.GetApplicationStartupPath() + "\\查看工具\\ini.ini";
            Bizlogic.Ini settingini = new Bizlogic.Ini(SettingIni);
            // Unlike the other two methods, this one does not create a missing ini file and raises
            // no HistoryChanged.
            settingini.RemoveEntry("FileViewHistory", Bizlogic.ComFunction.GetFormatIniStr(Bizlogic.ComFunction.EncodeBase64(key)));
        }
    }
}
