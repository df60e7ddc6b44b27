namespace MessageObject
{
    /// <summary>
    /// How DetectionTool2 was started (DetectionContext.runMode). Normal is the default; the
    /// command-line switch for the CA server sets CaServerMode.
    /// </summary>
    public enum RunMode
    {
        Normal,
        CaServerMode
    }
}
