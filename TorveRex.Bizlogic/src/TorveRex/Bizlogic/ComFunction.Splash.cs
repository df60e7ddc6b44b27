using Microsoft.Win32;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// ComFunction members that 026's splash calls, written for the build from its calls, as the
    /// rest of ComFunction.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// The MAC address the splash reports with the hardware information: that of the first
        /// adapter that is up, as NorvoBex.ComFunction.GetMac finds it ("" when none).
        /// </summary>
        public static string GetLoginMacAddress()
        {
            return NorvoBex.ComFunction.GetMac("0");
        }

        /// <summary>
        /// Has the web browser control of the program exeName (a file name, e.g. "XGAdapter.exe")
        /// render as Internet Explorer 11 (its FEATURE_BROWSER_EMULATION value for the current user,
        /// 11001, as 010's RegHelper sets it for its own program).
        /// </summary>
        public static void SetIEEmulation(string exeName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                key.SetValue(exeName, 11001, RegistryValueKind.DWord);
            }
        }
    }
}
