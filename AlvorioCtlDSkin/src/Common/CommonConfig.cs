namespace AlvorioCtlDSkin
{
    /// <summary>
    /// Settings the skinned controls share (written for the build: 026's splash sets it, the first
    /// commit holds no copy).
    /// </summary>
    public static class CommonConfig
    {
        /// <summary>Whether the browser controls run in the automation (debugging) mode (ComFunction.AutomationCefDebugMode).</summary>
        public static bool IsAutomation { get; set; }
    }
}
