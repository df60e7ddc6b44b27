// The maker's helpers of DetectionTool2 (DetectionTool2.Bizlogic.Common), missing from the
// parts: written from the forms, which open help and login pages and read texts by name.
using System.Diagnostics;

namespace DetectionTool2.Bizlogic
{
    public static class Common
    {
        /// <summary>Opens url in Internet Explorer, which the checked web pages need.</summary>
        public static void StartIE(string url)
        {
            Process.Start("iexplore.exe", url);
        }

        /// <summary>The text of DetectionTool2's resources named name (null if there is none).</summary>
        public static string GetResourceString(string name)
        {
            return Properties.Resources.ResourceManager.GetString(name, Properties.Resources.Culture);
        }
    }
}
