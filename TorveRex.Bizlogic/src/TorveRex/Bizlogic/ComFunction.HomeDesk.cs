using System.Diagnostics;
using System.Text;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// What 026's home windows and desks call of ComFunction (written for the build: the first commit
    /// holds no copy).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// Whether the machine is online with a trading platform chosen (false offline or without a
        /// platform: the desks then show their offline content).
        /// </summary>
        public static bool IsNetConnectOrNoPlatform()
        {
            return IsNetConnect() && TBContext.Instance.PrefecturePlatformInfo != null;
        }

        /// <summary>A theme's colour text as a colour; Color.Empty (the parent's colour) when it is not one.</summary>
        public static System.Drawing.Color GetThemeConfigColor(string value)
        {
            return GetThemeConfigColor(value, System.Drawing.Color.Empty);
        }

        /// <summary>The company the copy is set up for (BasicDB.T_ConfigCompanyName; "" when none).</summary>
        public static string GetCompanyName()
        {
            return BasicDB.Instance.T_ConfigCompanyName;
        }

        /// <summary>A tool tip's text broken into lines of at most 30 characters.</summary>
        public static string CutToolTip(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            const int lineLength = 30;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i += lineLength)
            {
                if (i > 0) sb.Append("\n");
                sb.Append(text.Substring(i, System.Math.Min(lineLength, text.Length - i)));
            }
            return sb.ToString();
        }

        /// <summary>Opens the link in the system's default browser.</summary>
        public static void OpenUrlInDefaultBrowser(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the link outside the program: in the default browser, or, with
        /// <paramref name="defaultBrowser"/> false, through Explorer.
        /// </summary>
        public static void CallWebBrowserRun(string url, bool defaultBrowser)
        {
            if (string.IsNullOrEmpty(url)) return;
            if (defaultBrowser)
            {
                OpenUrlInDefaultBrowser(url);
            }
            else
            {
                Process.Start("explorer.exe", "\"" + url.Replace("\"", "") + "\"");
            }
        }
    }
}
