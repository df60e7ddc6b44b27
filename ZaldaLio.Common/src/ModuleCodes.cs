namespace ZaldaLio.Common
{
    /// <summary>
    /// 主窗体按编码打开的固定模块（与 MenuBar.xml 中的 ModuleCode 对应）。
    /// </summary>
    public class ModuleCodes
    {
        public const string Home_index = "Home_index";
        public const string Main_Index = "Main_Index";
        public const string WorkAreaShow = "WorkAreaShow";
        public const string CorporateProfileManage_Home = "CorporateProfileManage_Home";
    }
}
