namespace AlvorioCtlDSkin.Common
{
    /// <summary>
    /// Switch for the skinned controls' language change: while off, the program leaves control
    /// texts as they are.
    /// </summary>
    public static class ResourceCultureSkin
    {
        public static bool EnableCultureChange;
    }
}
