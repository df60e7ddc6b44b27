namespace AlvorioCtlDSkin.Entities
{
    /// <summary>
    /// The theme the skinned controls draw with (written for the build: 026's splash sets it, the
    /// first commit holds no copy): the theme type of the settings and the theme configuration read
    /// from the region's theme resource.
    /// </summary>
    public static class ThemeEntity
    {
        public static string ThemeType { get; set; }

        public static ThemeConfig ThemeConfig { get; set; }
    }

    /// <summary>
    /// A theme's configuration, read from the JSON string "ThemeConfigJson" of the region's theme
    /// resource (026's splash); each part restyles one window. Values are the texts the theme
    /// writes (colours, points, sizes), read by ComFunction.GetThemeConfig*.
    /// </summary>
    public class ThemeConfig
    {
        /// <summary>The splash; a theme without it leaves the splash as designed.</summary>
        public ThemeScreenProperty FrmScreen { get; set; } = new ThemeScreenProperty();

        #region 026's home desks
        /// <summary>The home desk of the tabbed home window; a theme without it leaves the desk as designed.</summary>
        public ThemeHomeDeskProperty HomeDesk { get; set; } = new ThemeHomeDeskProperty();
        #endregion

        #region 026's advanced home windows
        /// <summary>The advanced edition's home window (frmHomePro, frmHome); a theme without it leaves it as designed.</summary>
        public ThemeHomePageProperty HomePage { get; set; } = new ThemeHomePageProperty();
        #endregion
    }

    /// <summary>
    /// How a theme shows the tabbed home window's desk (026's HomeDeskBQ): Type "markdown" hides its
    /// module column; NormalBackColor is the colour behind a theme's own desk.
    /// </summary>
    public class ThemeHomeDeskProperty
    {
        public string Type { get; set; }
        public string NormalBackColor { get; set; }

        #region 026's advanced home windows
        /// <summary>The colours of the tabbed home window's top bar and its border.</summary>
        public string PanTopColor { get; set; }
        public string NormalBorderColor { get; set; }
        #endregion
    }

    /// <summary>How a theme shows the advanced edition's home window: its top bar's colour and its text colour.</summary>
    public class ThemeHomePageProperty
    {
        public string PanTopColor { get; set; }
        public string NormalForeColor { get; set; }
    }

    /// <summary>How a theme restyles the splash: only when <see cref="IsNeed"/> is "1".</summary>
    public class ThemeScreenProperty
    {
        public string IsNeed { get; set; }
        public string ProgFontColor { get; set; }
        public string ProgLocation { get; set; }
        public string ProgSize { get; set; }
        public string PrjNameLocation { get; set; }
        public string PrjNameFontColor { get; set; }
        public string BottomFontColor { get; set; }
        public string AreaLocation { get; set; }
        public string AreaFontColor { get; set; }
        public string VersionLocation { get; set; }
        public string VersionFontColor { get; set; }
    }
}
