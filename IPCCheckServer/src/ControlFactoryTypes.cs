namespace IPCCheckServer
{
    /// <summary>
    /// Names of the special control sets that the setting SpecialControls ([Setup] of the INI)
    /// holds, missing from the parts; the value is the member's name.
    /// </summary>
    public static class ControlFactoryTypes
    {
        public const string VALLETIA_LIN_YI = "VALLETIA_LIN_YI";
    }
}
