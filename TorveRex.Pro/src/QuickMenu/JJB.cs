using TorveRex.Bizlogic;

namespace TorveRex.Pro.QuickMenu
{
    /// <summary>
    /// The settings of the economic bid (经济标) entry of the tabbed home window's desk (written for
    /// the build: 026's HomeDeskCtlT7 reads them, ZJMessageForm writes them; the first commit holds
    /// no copy). Kept in the start folder's ini.ini, section JJB. ShowZJInfo "1": the region offers
    /// the economic bid making, so the desk may add its entry; IsNotShowTips "0": do not ask again;
    /// IsAddZJModule "0": add the entry.
    /// </summary>
    public static class JJB
    {
        private const string Section = "JJB";

        private static Ini SettingIni()
        {
            return new Ini(TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini");
        }

        /// <summary>Whether the region offers the economic bid making (ShowZJInfo is "1").</summary>
        public static bool IsShowZJInfo()
        {
            return SettingIni().GetValue(Section, "ShowZJInfo", "") == "1";
        }

        /// <summary>"0" when the user asked not to be asked again.</summary>
        public static string IsNotShowTips
        {
            get { return SettingIni().GetValue(Section, "IsNotShowTips", ""); }
            set { SettingIni().SetValue(Section, "IsNotShowTips", value); }
        }

        /// <summary>"0" when the user chose to add the entry.</summary>
        public static string IsAddZJModule
        {
            get { return SettingIni().GetValue(Section, "IsAddZJModule", ""); }
            set { SettingIni().SetValue(Section, "IsAddZJModule", value); }
        }
    }
}
