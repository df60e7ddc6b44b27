namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// The maker's method names of the 暗标 (anonymous technical bid) check engine (missing from the first
    /// commit): AnBiaoHelper sends one as MethodName in the engine's JSON request. 021's checkResult calls
    /// the same engine for the same jobs with the names written out (checkCount, checkTags,
    /// checkTagShow, checkTagResult, YHWordFormat); the check for the format file has no such
    /// counterpart and keeps its own name.
    /// </summary>
    public static class SystemMacroVariables
    {
        public const string GetHeTongBiaoJian_GetCheckListCount = "checkCount";
        public const string GetHeTongBiaoJian_GetCheckList = "checkTags";
        public const string GetHeTongBiaoJian_GetCheckList_GetCheckListRequirement = "checkTagShow";
        public const string GetHeTongBiaoJian_GetCheckListResult = "checkTagResult";
        public const string METHODNAME_YUNHONG_FORMAT = "YHWordFormat";
        public const string METHODNAME_YUNHONG_FORMAT_ISEXIST = "METHODNAME_YUNHONG_FORMAT_ISEXIST";
    }

    /// <summary>
    /// Where the 暗标 check engine is (missing from the first commit): ReflectionFunction loads
    /// AnBiaoMethodName (its file, relative to the program folder) and creates AnBiaoType in it. 021's
    /// checkResult names both for the same engine: QingBiao.dll (in GlobalStatic.CHECKDLLFUNCTIONPATH,
    /// the program folder) and Aspose.ReflactDll.MainEntry.
    /// </summary>
    public static class GlobalMacro
    {
        public const string AnBiaoMethodName = "QingBiao.dll";
        public const string AnBiaoType = "Aspose.ReflactDll.MainEntry";
    }
}
