using System;
using Microsoft.Win32;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// Registry look-ups of the checking tools. The tool's own values live under
    /// HKEY_CURRENT_USER\Software\&lt;PRODUCT_NAME_EN&gt; (Software\MessageObject while no
    /// product name is set).
    /// </summary>
    public class RegHelper
    {
        private static string ProductKeyPath
        {
            get
            {
                string product = DetectionContext.Instance.PRODUCT_NAME_EN;
                return @"Software\" + (string.IsNullOrEmpty(product) ? "MessageObject" : product);
            }
        }

        /// <summary>
        /// Stores now as the time of the last check ("yyyy-MM-dd HH:mm:ss"), which
        /// GetLoadRecTime reads back for the usage reports.
        /// </summary>
        public static void SaveRecTime()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKeyPath))
            {
                key.SetValue("LoadRecTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// The time of the last check as SaveRecTime stored it, or "" when no check was
        /// recorded.
        /// </summary>
        public static string GetLoadRecTime()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductKeyPath))
            {
                object value = key == null ? null : key.GetValue("LoadRecTime");
                return value == null ? "" : value.ToString();
            }
        }
    }
}
