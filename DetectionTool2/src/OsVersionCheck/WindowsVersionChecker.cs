/*
 * Reads a product name from a registry key under the local machine hive and decides whether its
 * leading number is at least 11. ReadWindowsVersion tries three registry value names in turn and
 * returns an empty string on any exception. IsWindows11 takes the text before the first occurrence
 * of a looked-up separator and converts it to a 16-bit integer.
 */
using System;
using Microsoft.Win32;

namespace OsVersionCheck
{
    /// <summary>
    /// 操作系统信息
    /// </summary>
    class WindowsVersionChecker
    {
        /// <summary>
        /// 操作系统版本是否不低于11
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsWindows11()
        {
            // 获取操作系统名称
            var osFriendlyName = ReadWindowsVersion();
            // An empty name, including the one returned after a registry failure, gives false
            // before any parsing is tried.
            if (string.IsNullOrEmpty(osFriendlyName))
            {
                return false;
            }

            // 获取操作系统版本号
            var osVersion = Convert.ToInt16(osFriendlyName.Substring(0, osFriendlyName.IndexOf(ResourceStrings.StringLookup.GetString(30372), System.StringComparison.Ordinal)));
            // 如果版本小于11则返回false.
            if (osVersion < 11)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 操作系统名称
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadWindowsVersion()
        {
            try
            {
                RegistryKey installedVersion = Registry.LocalMachine.OpenSubKey(ResourceStrings.StringLookup.GetString(26208));
                // A missing value converts to an empty string, which moves the lookup on to the
                // next value name.
                var productName = Convert.ToString(installedVersion.GetValue(ResourceStrings.StringLookup.GetString(26284))) ?? string.Empty;
                if (string.IsNullOrEmpty(productName))
                {
                    productName = Convert.ToString(installedVersion.GetValue(ResourceStrings.StringLookup.GetString(30378))) ?? string.Empty;
                    if (string.IsNullOrEmpty(productName))
                    {
                        productName=Convert.ToString(installedVersion.GetValue(ResourceStrings.StringLookup.GetString(26308)))??string.Empty;
                    }
                }
                return productName;
            }
            catch (Exception)
            {
                // A missing key also ends up here, because OpenSubKey then returns null and the
                // following GetValue call throws.
                return "";
            }
        }
    }
}
