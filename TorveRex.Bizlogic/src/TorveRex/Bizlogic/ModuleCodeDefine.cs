namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The codes of the main program's own modules (written for the build: 026's home desks open
    /// them by these codes and look for their open tabs under them; the first commit holds no copy).
    /// Each is the name of the module's form class.
    /// </summary>
    public static class ModuleCodeDefine
    {
        /// <summary>造价文件制作: the project file tool (TorveRex.Pro.Component.CtrSuperTool).</summary>
        public const string CtrSuperTool = "CtrSuperTool";
        /// <summary>新建文件: a new tender project (TorveRex.Pro.Component.CtrTenderProjectNew).</summary>
        public const string CtrTenderProjectNew = "CtrTenderProjectNew";
        /// <summary>优秀商务标 (TorveRex.PlugIn.CtrZJFillBakSunB).</summary>
        public const string CtrZJFill = "CtrZJFill";
        /// <summary>常用函 (TorveRex.PlugIn.CtrZJFillBakSunY).</summary>
        public const string CtrZJFillCYQ = "CtrZJFillCYQ";
    }

    /// <summary>
    /// The codes of the functions whose use the main program logs (written for the build: 026's home
    /// desks log them through ModuleHelper.AddFunsLogByCode; the first commit holds no copy).
    /// </summary>
    public static class FunLogDefine_I
    {
        /// <summary>标前标后大家查 (the bulletin of the desk).</summary>
        public const string oBC18 = "oBC18";
    }

    /// <summary>
    /// Keys of the program's context (written for the build: 026's home windows read them; the first
    /// commit holds no copy).
    /// </summary>
    public static class TBCConstParams
    {
        /// <summary>The key of TBContext.ThemeTypelst under which the splash registers a theme
        /// plug-in's home desk.</summary>
        public const string Key_THEME_HOME_DESK = "01_General";
    }
}
