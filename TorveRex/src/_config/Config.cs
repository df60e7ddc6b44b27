using System.Drawing;
using TorveRex.Bizlogic;

namespace TorveRex._config
{
    /// <summary>
    /// The module codes the home window opens by itself (written for the build: 026's frmHome calls
    /// them, the first commit holds no copy): each names the menu entry (ModuleCode of the region's
    /// menu, MenuBar.xml) of the new-project, project-manager and bid-file-making forms.
    /// </summary>
    public static class Const
    {
        public const string MenuCode_AddNewPrj = "AddNewPrj";
        public const string MenuCode_ProManage = "ProManage";
        public const string MenuCode_BDSC = "BDSC";
    }

    /// <summary>Paths the home window uses, under the start folder (written for the build, as Const).</summary>
    public static class StringSource
    {
        /// <summary>Where the project files' backups are kept (the auto-save numbers its copies there).</summary>
        public const string AlvorioTBFileBackUpPath = "\\AlvorioTBFileBackUp";
    }

    /// <summary>The home window's theme helpers (written for the build, as Const): 019's ComFunction's.</summary>
    public static class Function
    {
        /// <summary>The colour a theme writes (ComFunction.GetThemeConfigColor); the default when it writes none.</summary>
        public static Color GetThemeConfigColor(string value, Color defaultValue)
        {
            return ComFunction.GetThemeConfigColor(value, defaultValue);
        }
    }
}
