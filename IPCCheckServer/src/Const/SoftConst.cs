namespace Common
{
    /// <summary>
    /// The maker's constants that CheckIEVersion_alvelio reads (Const.SoftConst, with
    /// "using Common;"), missing from the parts.
    /// </summary>
    public static class Const
    {
        public static class SoftConst
        {
            /// <summary>The registry key (under HKLM or HKCU) of IE's browser-emulation feature.</summary>
            public const string FeatureBrowserEmulation = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        }
    }
}
