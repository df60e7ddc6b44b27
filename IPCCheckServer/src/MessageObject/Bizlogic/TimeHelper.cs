using System;
using Microsoft.Win32;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// The maker's time-format helper that TimeCheck ("计算机时间格式检测") calls (as
    /// IPCCheckServer.MessageObject.Bizlogic.TimeHelper), missing from the parts.
    /// </summary>
    public static class TimeHelper
    {
        private const string InternationalPath = @"Control Panel\International";

        /// <summary>
        /// Sets the current user's date and time formats to the ones the tools write and parse
        /// ("yyyy-MM-dd", "HH:mm:ss"); false when the settings can't be written.
        /// </summary>
        public static bool SetDateTimeFormat()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InternationalPath))
                {
                    key.SetValue("sShortDate", "yyyy-MM-dd");
                    key.SetValue("sTimeFormat", "HH:mm:ss");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
