namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    /// What the Pro (advanced) edition keeps for the whole program (written for the build: 026 reads
    /// it, the first commit holds no copy): the user, signed in or not.
    /// </summary>
    public static class AdvanceTBGlobalInfo
    {
        public static TBTool_User gUser = new TBTool_User();

        /// <summary>Starts the Pro edition with no user signed in.</summary>
        public static void InitAdvTBGlobalInfo()
        {
            gUser = new TBTool_User();
        }
    }
}
