/*
 * Static helper for UI localization and per-user settings. Language is mapped between the culture
 * names "zh-CN" and "en-US" and the enum. SetCurrentCulture sets the thread culture, and the
 * lookups here read it back: GetString takes text from the Bizlogic resources using the control
 * text as the key, and SetUIChanges walks a control tree, rewriting text according to the control
 * type. Language, auto-save interval, backup path and notice flag are stored in the [UserSetting]
 * section of Setting.ini; readers fall back to app.config or built-in defaults, and each setter
 * removes the old entry before writing.
 */
using DSkin.Controls;
using AlvorioCtlDSkin.Common;
using AlvorioCtlDSkin.Controls;
using AlvorioCtlDSkin.Template;
using TorveRex.Bizlogic.Profile;
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Alvorio.CtlSkin;

namespace TorveRex.Bizlogic.Common
{
    [CLSCompliant(false)]
    public class ResourceCulture
    {
        public enum LanguageType
        {
            英文,
            中文
        }

        /// <summary>
        /// Built from the AppDomain base directory. The language methods build their own path from
        /// Application.StartupPath instead.
        /// </summary>
        private static readonly string settingIniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.ini");

        /// <summary>
        /// Any name other than "en-US" maps to 中文. For example, "fr-FR" and null both give 中文.
        /// </summary>
        public static LanguageType Swicth2LanguageType(string languageName)
        {
            LanguageType type = LanguageType.中文;
            switch (languageName)
            {
                case "zh-CN":
                    type = LanguageType.中文;
                    break;

                case "en-US":
                    type = LanguageType.英文;
                    break;
            }
            return type;
        }

        public static string Switch2LanguageName(LanguageType type)
        {
            string name = "zh-CN";
            switch (type)
            {
                case LanguageType.中文:
                    name = "zh-CN";
                    break;

                case LanguageType.英文:
                    name = "en-US";
                    break;
            }
            return name;
        }

        public static void SetCurrentCulture(LanguageType type)
        {
            string name = Switch2LanguageName(type);
            // Only CurrentCulture is set. The resource lookups here pass that culture explicitly,
            // so it decides which translations are used.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
        }

        public static void SetUIChanges(System.Windows.Forms.Control crt)
        {
            // A WebBrowser and everything inside it are skipped entirely.
            if (!ResourceCultureSkin.EnableCultureChange || crt is WebBrowser) return;
            LanguageType type = Swicth2LanguageType(Thread.CurrentThread.CurrentCulture.ToString());
            // The EpButton, ToolStrip and EpDataGridView branches do not descend into child
            // controls; only the final branch recurses.
            if (crt is EpButton)
            {
                if (type == LanguageType.英文) ((EpButton)crt).Font = new Font("Times New Roman", 10.0F, FontStyle.Bold);
                crt.Text = GetString(crt.Text);
            }
            else if (crt is ToolStrip)
            {
                foreach (ToolStripItem item in ((ToolStrip)crt).Items)
                {
                    string itemText = item.Text;
                    // Keeps a mnemonic suffix out of the lookup. For example, "Save(&S)" becomes
                    // GetString("Save") + "(&S)".
                    if (itemText.Contains("(&"))
                        itemText = GetString(itemText.Substring(0, itemText.IndexOf("(&"))) + itemText.Substring(itemText.IndexOf("(&"));
                    else
                        itemText = GetString(itemText);
                    item.Text = itemText;
                    // Only menu items have their drop-down entries translated, and only one level
                    // deep; those sub-items also get the translated text as their tooltip.
                    if (!(item is ToolStripMenuItem))
                    {
                    }
                    else
                    {
                        foreach (ToolStripItem subItem in ((ToolStripMenuItem)item).DropDownItems)
                        {
                            itemText = subItem.Text;
                            if (itemText.Contains("(&"))
                                itemText = GetString(itemText.Substring(0, itemText.IndexOf("(&"))) + itemText.Substring(itemText.IndexOf("(&"));
                            else
                                itemText = GetString(itemText);
                            subItem.Text = itemText;
                            subItem.ToolTipText = itemText;
                        }
                    }
                }
            }
            else if (crt is EpDataGridView)
            {
                foreach (DataGridViewColumn item in ((EpDataGridView)crt).Columns)
                {
                    item.HeaderText = GetString(item.HeaderText);
                    // In button columns, every row's cell value is translated along with the
                    // header.
                    if (item.CellType.Name == "EpDataGridViewButtonCell")
                    {
                        foreach (DataGridViewRow row in ((EpDataGridView)crt).Rows)
                        {
                            EpDataGridViewButtonCell cell = (EpDataGridViewButtonCell)row.Cells[item.Index];
                            cell.Value = GetString(cell.Value);
                        }
                    }
                }
            }
            else
            {
                #region 遍历子控件

                if (crt is DSkinListBox)
                {
                    DSkinListBox lbx = crt as DSkinListBox;
                    // List boxes are handled by control Name; a DSkinListBox with any other name
                    // keeps its item text.
                    if (crt.Name == "lstLToolbar")
                    {
                        foreach (ToolBarLItemTemplate item in lbx.Items)
                        {
                            item.Caption.Text = GetString(item.Caption.Text);
                            item.ToolTip = GetString(item.ToolTip);
                        }
                    }
                    else if (crt.Name == "lstRToolbar")
                    {
                        for (int i = 0; i < lbx.Items.Count; i++)
                        {
                            // DuiButton items in the right toolbar keep their text.
                            if (lbx.Items[i] is DSkin.DirectUI.DuiButton)
                            {
                            }
                            else if (lbx.Items[i] is ToolBarRItemTemplate)
                            {
                                ToolBarRItemTemplate item = lbx.Items[i] as ToolBarRItemTemplate;
                                item.Caption.Text = GetString(item.Caption.Text);
                                item.ToolTip = GetString(item.ToolTip);
                            }
                        }
                    }
                    else if (crt.Name == "menuListBox")
                    {
                        DSkinListBox listbox = crt as DSkinListBox;
                        foreach (StepMenuItem item in listbox.Items)
                        {
                            item.btnStep.Text = GetString(item.btnStep.Text);
                        }
                    }
                }
                else if (crt is NormalGridList)
                {
                    NormalGridList grid = crt as NormalGridList;
                    foreach (DSkinGridListColumn item in grid.Columns)
                    {
                        item.Name = GetString(item.Name);
                    }
                }
                else if (crt is DSkinTabBar)
                {
                    DSkinTabBar tabBar = crt as DSkinTabBar;
                    foreach (BlueLineTabItem item in tabBar.Items)
                    {
                        item.Text = GetString(item.Text);
                    }
                }
                else if (crt is BSE.Windows.Forms.Panel)
                {
                    // The text is trimmed, translated and then left-padded to a width of 7. For
                    // example, "Info" becomes three spaces followed by "Info".
                    crt.Text = GetString(crt.Text.Trim()).PadLeft(7, ' ');
                }
                else
                {
                    crt.Text = GetString(crt.Text);
                }

                #endregion 遍历子控件

                // Recursion happens only here, after this control's own text has been changed.
                if (!crt.HasChildren) return;
                foreach (System.Windows.Forms.Control item in crt.Controls)
                {
                    SetUIChanges(item);
                }
            }
        }

        public static void SetButtonUI(System.Windows.Forms.Control crt)
        {
            if (!ResourceCultureSkin.EnableCultureChange || crt is WebBrowser) return;
            LanguageType type = Swicth2LanguageType(Thread.CurrentThread.CurrentCulture.ToString());
            if (crt is System.Windows.Forms.Button)
            {
                // TorveRex.UI.dll is loaded from the startup folder for every Button found. Its
                // images are looked up by the control's Name for the current culture.
                Assembly cur_assembly = Assembly.LoadFile(Application.StartupPath + "\\TorveRex.UI.dll");
                ResourceManager resourceManager = new ResourceManager("TorveRex.UI.Properties.Resources", cur_assembly);
                Image info = null;
                System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                //使用 ResourceManager类 实例化一个新的ResourceManager,参数1为资源路径；参数2为指向资源集的Assembly对象
                try
                {
                    // A missing resource gives null, and a resource that is not a Bitmap throws
                    // and is ignored; either way the background stays unchanged.
                    info = (Bitmap)resourceManager.GetObject(crt.Name, culture);//通过ResourceManager的GetObject方法获取数据类型为Bitmap、 Stream或与资源名称相同的其它资源
                }
                catch
                {
                }

                if (info != null) crt.BackgroundImage = info;
            }

            #region 遍历子控件
            if (!crt.HasChildren) return;
            foreach (System.Windows.Forms.Control item in crt.Controls)
            {
                SetButtonUI(item);
            }
            #endregion 遍历子控件
        }

        public static string GetString(string info)
        {
            // With culture change off, or for empty input, the text comes back unchanged.
            if (!ResourceCultureSkin.EnableCultureChange) return info;
            if (string.IsNullOrEmpty(info)) return info;
            string resultInfo = info;

            ResourceManager resourceManager = new ResourceManager("TorveRex.Bizlogic.Properties.Resources", Assembly.GetExecutingAssembly());//第一个参数为资源命名空间，第二个参数为第一个命名空间对应的Assembly（若第一个为空，则可使用第二个参数带入Assembly，第二个参数也是一样出现错误）
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Line breaks are stored in resource keys as the literal characters
                // backslash-r-backslash-n. For example, "A\r\nB" is looked up under the key
                // "A\\r\\nB", and the escapes in the result are turned back into real line breaks
                // on return.
                resultInfo = resourceManager.GetString(info.Replace("\r\n", "\\r\\n"), culture);
            }
            catch
            {
            }
            // A missing key makes GetString return null, so the original text is used.
            if (string.IsNullOrEmpty(resultInfo))
            {
                resultInfo = info;
            }
            return resultInfo.Replace("\\r\\n", "\r\n");
        }

        /// <summary>
        /// Looks the image up in this assembly under the given base name. It returns null when the
        /// image is missing or is not a Bitmap.
        /// </summary>
        public static Image GetSourceImg(string basename, string sourcename)
        {
            ResourceManager resourceManager = new ResourceManager(basename, Assembly.GetExecutingAssembly());//第一个参数为资源命名空间，第二个参数为第一个命名空间对应的Assembly（若第一个为空，则可使用第二个参数带入Assembly，第二个参数也是一样出现错误）
            Image info = null;
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                info = (Bitmap)resourceManager.GetObject(sourcename, culture);
            }
            catch
            {
            }
            return info;
        }

        public static string GetDefaultLanguage()
        {
            // When the feature is off, the answer is always zh-CN and Setting.ini is not touched.
            if (!global.BasicDB.Instance.EnableCultureChange)
            {
                return "zh-CN";
            }
            else
            {
                // Turning the skin flag on here enables GetString, SetUIChanges and SetButtonUI,
                // which each return early while it is false.
                ResourceCultureSkin.EnableCultureChange = true;
                string path = Application.StartupPath + "\\Setting.ini";
                // An empty Setting.ini is created first so the Ini reader has a file to open.
                if (!File.Exists(path)) File.WriteAllText(path, "");
                Ini ini = new Ini(path);
                var result = ini.GetValue("UserSetting", "Language", "");
                if (result == null) return "zh-CN";
                return string.IsNullOrEmpty(result.ToString()) ? "Language" : result.ToString();
            }
        }

        public static LanguageType GetDefaultLanguageType()
        {
            return ResourceCulture.Swicth2LanguageType(ResourceCulture.GetDefaultLanguage());
        }

        /// <summary>
        /// Saves the culture name under [UserSetting] Language, replacing any earlier value.
        /// </summary>
        private static void SetDefaultLanguage(string name)
        {
            string path = Application.StartupPath + "\\Setting.ini";
            if (!File.Exists(path)) File.WriteAllText(path, "");
            Ini ini = new Ini(path);
            ini.RemoveEntry("UserSetting", "Language");
            ini.SetValue("UserSetting", "Language", name);
        }

        public static void SetDefaultLanguageType(LanguageType type)
        {
            SetDefaultLanguage(ResourceCulture.Switch2LanguageName(type));
        }

        /// <summary>
        /// Shared by the auto-save settings. It creates an empty Setting.ini in the base directory
        /// when the file does not exist.
        /// </summary>
        private static Ini GetSettingProfileIni()
        {
            if (!File.Exists(ResourceCulture.settingIniPath))
                File.WriteAllText(ResourceCulture.settingIniPath, "");
            return new Ini(ResourceCulture.settingIniPath);
        }

        /// <summary>
        /// The value comes from the ini first, then from AutoSaveSpan in app.config, then defaults
        /// to 10. For example, an empty ini entry with a config value of "30" gives 30, while a
        /// missing, unparsable or zero config value gives 10. Text that is not a whole number, such
        /// as "2.5", makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public static int GetAutoSaveSpan()
        {
            var ini = ResourceCulture.GetSettingProfileIni();
            var configStr = ini.GetValue("UserSetting", "AutoSaveSpan", "");
            if (string.IsNullOrEmpty(configStr))
            {
                double configSec = 0;
                double.TryParse(ConfigurationManager.AppSettings["AutoSaveSpan"], out configSec);
                if (configSec == 0)
                    configStr = "10";
                else
                    configStr = configSec.ToString();
            }
            return Convert.ToInt32(configStr);
        }

        public static void SetAutoSaveSpan(int AutoSaveSpan)
        {
            Ini ini = ResourceCulture.GetSettingProfileIni();
            ini.RemoveEntry("UserSetting", "AutoSaveSpan");
            ini.SetValue("UserSetting", "AutoSaveSpan", AutoSaveSpan);
        }

        /// <summary>
        /// Always ProjectBak under the base directory; this path is not read from Setting.ini.
        /// </summary>
        public static string GetAutoSavePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectBak");
        }

        /// <summary>
        /// Defaults to UserProjectBak under the user's LocalApplicationData folder when no
        /// AutoSavePath is stored.
        /// </summary>
        public static string GetUserProjectBakPath()
        {
            var ini = ResourceCulture.GetSettingProfileIni();
            string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var savePath = ini.GetValue("UserSetting", "AutoSavePath", "");
            if (string.IsNullOrEmpty(savePath))
            {
                savePath = Path.Combine(defaultPath, "UserProjectBak");
            }
            return savePath.ToString();
        }

        public static void SetUserProjectBakPath(string SavePath)
        {
            var ini = ResourceCulture.GetSettingProfileIni();
            ini.RemoveEntry("UserSetting", "AutoSavePath");
            ini.SetValue("UserSetting", "AutoSavePath", SavePath);
        }

        /// <summary>
        /// Only the exact lowercase string "true" counts. "True", a missing config key or any other
        /// value gives false.
        /// </summary>
        public static bool GetAutoSaveNotice()
        {
            var ini = ResourceCulture.GetSettingProfileIni();
            var notice = ini.GetValue("UserSetting", "AutoSaveNotice", "");
            if (string.IsNullOrEmpty(notice))
                notice = ConfigurationManager.AppSettings["AutoSaveNotice"];
            return notice == "true";
        }

        /// <summary>
        /// Stored as given. GetAutoSaveNotice later accepts only the exact lowercase "true".
        /// </summary>
        public static void SetAutoSaveNotice(string AutoSaveNotice)
        {
            Ini ini = ResourceCulture.GetSettingProfileIni();
            ini.RemoveEntry("UserSetting", "AutoSaveNotice");
            ini.SetValue("UserSetting", "AutoSaveNotice", AutoSaveNotice);
        }
    }
}
