using System.Configuration;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// The maker's method names of the 暗标 (anonymous technical bid) engine (missing from the first
    /// commit): AnBiaoHelper sends one as MethodName in the engine's JSON request. Each name is the
    /// method's own name.
    /// </summary>
    public static class SystemMacroVariables
    {
        public const string GetHeTongBiaoJian_GetCheckListCount = "GetHeTongBiaoJian_GetCheckListCount";
        public const string GetHeTongBiaoJian_GetCheckList = "GetHeTongBiaoJian_GetCheckList";
        public const string GetHeTongBiaoJian_GetCheckList_GetCheckListRequirement = "GetHeTongBiaoJian_GetCheckList_GetCheckListRequirement";
        public const string GetHeTongBiaoJian_GetCheckListResult = "GetHeTongBiaoJian_GetCheckListResult";
        public const string METHODNAME_YUNHONG_FORMAT = "METHODNAME_YUNHONG_FORMAT";
        public const string METHODNAME_YUNHONG_FORMAT_ISEXIST = "METHODNAME_YUNHONG_FORMAT_ISEXIST";
    }

    /// <summary>
    /// Where the 暗标 engine is (missing from the first commit): the engine is a plug-in that the tool
    /// downloads (Service_DownQBToolAnBiao), and ReflectionFunction loads AnBiaoMethodName (its file,
    /// relative to the program folder) and creates AnBiaoType in it. The first commit names neither: they
    /// are the settings GlobalMacro.AnBiaoMethodName and GlobalMacro.AnBiaoType.
    /// </summary>
    public static class GlobalMacro
    {
        public static string AnBiaoMethodName
        {
            get { return ConfigurationManager.AppSettings["GlobalMacro.AnBiaoMethodName"]; }
        }

        public static string AnBiaoType
        {
            get { return ConfigurationManager.AppSettings["GlobalMacro.AnBiaoType"]; }
        }
    }
}
