namespace RalreMex.AnBiaoOptimization.FormSetDefault
{
    /// <summary>
    /// The maker's fixed settings of the check windows (missing from the first commit), with the member
    /// checkResult reads: CHECKDLLFUNCTIONPATH is the folder, relative to the program folder, that holds
    /// the check engine QingBiao.dll. The first commit names no folder: the program folder itself.
    /// </summary>
    public static class GlobalStatic
    {
        public const string CHECKDLLFUNCTIONPATH = "";
    }
}
