namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// The message boxes of the bid-making pages (written for the build: 024's plug-in forms call
    /// TorveRex.Bizlogic.Common.MsgBoxA, the first commit holds no copy). They are the window shell's
    /// boxes, 014's ZaldaLio.Common.MsgBox, under the Bizlogic namespace.
    /// </summary>
    public static class MsgBoxA
    {
        public static void ShowError(string message)
        {
            ZaldaLio.Common.MsgBox.ShowError(message);
        }

        public static void ShowWarning(string message)
        {
            ZaldaLio.Common.MsgBox.ShowWarning(message);
        }

        public static void ShowInformation(string message)
        {
            ZaldaLio.Common.MsgBox.ShowInformation(message);
        }

        #region 024's GenTouBiaoFile
        /// <summary>A yes/no question; true on yes (ZaldaLio.Common.MsgBox.ShowQuestionYesNo).</summary>
        public static bool ShowQuestionYesNo(string message)
        {
            return ZaldaLio.Common.MsgBox.ShowQuestionYesNo(message);
        }
        #endregion
    }
}
