/*
 * Holds the application's global settings as static state: system options read from and written
 * back to an INI file, GUI skin colours kept under one INI key, and values kept in the
 * executable's .config appSettings. Read fills SysOption, and Save writes the same eight keys
 * back, passing LogUrl through MD5.DeSecret and MD5.Secret so the stored form stays paired.
 * GetStyle and SetStyle move SkinStyle to and from a semicolon-separated list in the GUIStyle
 * section. The update address properties build on a configured base address, and CheckVersion
 * compares dotted version strings.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Resources;
using System.Xml.Serialization;

namespace ZaldaLio.Common
{
    public class AppSetting
    {
        private static ResourceManager myResourceManager;

        /// <summary>
        /// The year is taken once, when the class is first initialized, and placed between the two
        /// bracketed parts.
        /// </summary>
        public static string CopyRight = "[copyright]" + DateTime.Now.Year.ToString() + "[copyright holder]";

        public static string IniFileName = "[settings].ini";

        public static string SkinName = string.Empty;

        public static Style SkinStyle = new Style();

        /// <summary>
        /// A static struct field, so Read and Save work on this one stored copy; until Read runs,
        /// its string fields are null.
        /// </summary>
        public static SystemOption SysOption = default(SystemOption);

        public static string SystemName = string.Empty;

        public static string SystemTitle = string.Empty;

        public static string UpdateDownUrl = string.Empty;
        public static bool CheckVersion(string newver, string curVer)
        {
            // The versions are split on dots and compared part by part as integers, so "1.3.0"
            // counts as newer than "1.2.10". A missing part counts as zero.
            string[] newParts = newver.Split('.');
            string[] curParts = curVer.Split('.');
            // The loop runs to the longer list. For "2.0" against "1.9.9", the first parts 2 and 1
            // differ, so true is returned; equal versions use up every part and reach the false
            // below.
            for (int i = 0; i < Math.Max(newParts.Length, curParts.Length); i++)
            {
                long newPart = i < newParts.Length ? Utils.StrToLong(newParts[i]) : 0;
                long curPart = i < curParts.Length ? Utils.StrToLong(curParts[i]) : 0;
                if (newPart != curPart)
                {
                    return (newPart > curPart);
                }
            }
            return false;
        }

        public static string ConfigGetValue(string appKey)
        {
            try
            {
                return System.Configuration.ConfigurationManager.AppSettings[appKey];
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Edits the executable's .config file directly: an existing add element with the key has
        /// its value replaced, otherwise a new add is appended under appSettings, and the whole
        /// document is then saved back.
        /// </summary>
        public static void ConfigSetValue(string AppKey, string AppValue)
        {
            XmlDocument document = new XmlDocument();
            document.Load(System.Windows.Forms.Application.ExecutablePath + ".config");
            XmlNode node = document.SelectSingleNode(@"configuration/appSettings");
            // The leading // searches the whole document, so an add element with this key anywhere
            // in the file matches, not only one under appSettings.
            XmlElement element = (XmlElement)node.SelectSingleNode("//add[@key='" + AppKey + @"']");
            if (element != null)
            {
                element.SetAttribute("value", AppValue);
            }
            else
            {
                XmlElement newChild = document.CreateElement("add");
                newChild.SetAttribute("key", AppKey);
                newChild.SetAttribute("value", AppValue);
                node.AppendChild(newChild);
            }
            document.Save(System.Windows.Forms.Application.ExecutablePath + ".config");
        }

        private static void CheckIniFile()
        {
            File.Exists(IniFileName);
        }

        /// <summary>
        /// Fields are positional: 0 is the skin name, then back, fore, select back, select fore,
        /// row and group colours. A missing position leaves that colour unchanged; an empty one
        /// sets a default, Gainsboro for the back colour and White for the rest.
        /// </summary>
        public static void GetStyle(string iniFileName,string styleName)
        {
            string[] styleValue = Utils.SplitString(Utils.IniRead("GUIStyle", styleName, iniFileName), ";");
            SkinStyle.SkinName = styleValue[0];
            if (styleValue.Length > 1)
            {
                SkinStyle.BackColor = styleValue[1] == "" ? Color.Gainsboro : getColor(styleValue[1]);
            }
            if (styleValue.Length > 2)
            {
                SkinStyle.ForeCoor = styleValue[2] == "" ? Color.White : getColor(styleValue[2]);
            }
            if (styleValue.Length > 3)
            {
                SkinStyle.SelectBackColor = styleValue[3] == "" ? Color.White : getColor(styleValue[3]);
            }
            if (styleValue.Length > 4)
            {
                SkinStyle.SelectForeColor = styleValue[4] == "" ? Color.White : getColor(styleValue[4]);
            }
            if (styleValue.Length > 5)
            {
                SkinStyle.RowColor = styleValue[5] == "" ? Color.White : getColor(styleValue[5]);
            }
            if (styleValue.Length > 6)
            {
                SkinStyle.BackGroupColor = styleValue[6] == "" ? Color.White : getColor(styleValue[6]);
            }
        }

        public static void Read()
        {
            CheckIniFile();
            try
            {
                // Each key is kept as raw text; nothing here converts it to a number or a bool.
                SysOption.IsOnlyRun = Utils.IniRead("SysOption", "IsOnlyRun", IniFileName);
                SysOption.IsAutoUpdate = Utils.IniRead("SysOption", "IsAutoUpdate", IniFileName);
                SysOption.UpdateTime = Utils.IniRead("SysOption", "UpdateTime", IniFileName);
                SysOption.UpdateDownUrl = "";
                // The stored LogUrl is passed through MD5.DeSecret, the counterpart of the
                // MD5.Secret call in Save.
                SysOption.LogUrl = MD5.DeSecret((Utils.IniRead("SysOption", "LogUrl", IniFileName)));
                SysOption.EMail = Utils.IniRead("SysOption", "EMail", IniFileName);
                SysOption.Version = Utils.IniRead("SysOption", "Version", IniFileName);
                SysOption.ServerUrl = Utils.IniRead("SysOption", "ServerUrl", IniFileName);
                SysOption.LastUpdateTime = Utils.IniRead("SysOption", "LastUpdateTime", IniFileName);
                
            }
            catch
            {
                // A failure shows a message and stops reading, so the fields after the failing one
                // keep their earlier values.
                Error.ErrorMsg("读取配置文件时失败！");
            }
        }

        /// <summary>
        /// Writes back only the eight keys that Read loads; UpdateDownUrl and the other struct
        /// fields are not stored.
        /// </summary>
        public static void Save()
        {
            CheckIniFile();
            try
            {
                // ToString on a null field throws, and the catch then shows the error without
                // writing the remaining keys, for example when Save runs before Read has set the
                // fields.
                Utils.IniWrite("SysOption", "IsOnlyRun", SysOption.IsOnlyRun.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "IsAutoUpdate", SysOption.IsAutoUpdate.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "UpdateTime", SysOption.UpdateTime.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "LogUrl", MD5.Secret(SysOption.LogUrl.ToString()), IniFileName);
                Utils.IniWrite("SysOption", "EMail", SysOption.EMail.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "Version", SysOption.Version.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "ServerUrl", SysOption.ServerUrl.ToString(), IniFileName);
                Utils.IniWrite("SysOption", "LastUpdateTime", SysOption.LastUpdateTime.ToString(), IniFileName);
            }
            catch(Exception ex)
            {
                MsgBox.ShowError("保存配置文件时失败！",ex);
            }
        }

        public static void SetStyle(string iniFileName, string styleName)
        {
            // Creating the file first gives IniWrite an existing target; Close releases the stream
            // that File.Create returns.
            if (!File.Exists(iniFileName))
            {
                File.Create(iniFileName).Close();
            }
            try
            {
                // Colours are written by Name in the same order GetStyle reads them, so a named
                // colour such as Gainsboro round-trips through getColor.
                string value = SkinStyle.SkinName + ";" + SkinStyle.BackColor.Name.ToString() + ";" + SkinStyle.ForeCoor.Name.ToString() + ";" + SkinStyle.SelectBackColor.Name.ToString() + ";" + SkinStyle.SelectForeColor.Name.ToString() + ";" + SkinStyle.RowColor.Name.ToString() + ";" + SkinStyle.BackGroupColor.Name.ToString();
                Utils.IniWrite("GUIStyle", styleName, value, iniFileName);
            }
            catch(Exception ex)
            {
                MsgBox.ShowError("保存配置文件时失败！", ex);
            }

        }

        private static Color getColor(string C)
        {
            // Null or empty input gives WhiteSmoke; otherwise the text is looked up as a colour
            // name.
            if (string.IsNullOrEmpty(C))
            {
                return Color.WhiteSmoke;
            }
            return Color.FromName(C);
        }

        public static ResourceManager MyResourceManager
        {
            get
            {
                return myResourceManager;
            }
            set
            {
                myResourceManager = value;
            }
        }

        public static String UpdateXml
        {
            get
            {
                // If the Alvorio_Update_Url key is missing, AppSettings returns null and the
                // result is just "/version.xml".
                return ConfigGetValue("Alvorio_Update_Url") + "/version.xml";
            }
        }

        public static String UpdateDownPath
        {
            get
            {
                // Uses the same base address, adding the AutoUpdate folder and the file name from
                // FileInfoApplication.
                return ConfigGetValue("Alvorio_Update_Url") + "/AutoUpdate/" + FileInfoApplication.FileInfoFileName;
            }
        }


        /// <summary>
        /// Every option is a string as read from the INI file; Read and Save touch only some of
        /// them.
        /// </summary>
        public struct SystemOption
        {
            public string Version;
            public string IsOnlyRun;
            public string IsOpenFormOnControls;
            public string IsAutoUpdate;
            public string ServerUrl;
            public string UpdateTime;
            public string UpdateDownUrl;
            public string ShowInformationTime;
            public string ShowErrorFlag;
            public string IsSentLogTime;
            public string LogUrl;
            public string EMail;
            public string LastUpdateTime;
        }
    }
}
