using System;
using System.Management;
using System.Net.NetworkInformation;

using System.Windows.Forms;
using System.Xml.XPath;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Description of SystemHelper.
    /// </summary>
    public class SystemHelper
    {
        /// <summary>
        /// 判断USB端口状态
        /// </summary>
        /// <returns></returns>
        public static bool BQPortStatus()
        {
           // Always reports false, so every caller takes the port-inactive path.
           return  false;
        }

        /// <summary>
        /// The first processor's ProcessorId (WMI Win32_Processor); "" where WMI gives none.
        /// </summary>
        public static string GetCpuID()
        {
            return WmiFirst("Win32_Processor", "ProcessorId");
        }

        /// <summary>
        /// The first physical disk's serial number (WMI Win32_PhysicalMedia); "" where WMI gives none.
        /// </summary>
        public static string GetHardDiskID()
        {
            return WmiFirst("Win32_PhysicalMedia", "SerialNumber");
        }

        /// <summary>The operating system's name and version, e.g. "Microsoft Windows NT 10.0.19045.0".</summary>
        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>64 on a 64-bit operating system, else 32.</summary>
        public static int GetCpuBit()
        {
            return Environment.Is64BitOperatingSystem ? 64 : 32;
        }

        /// <summary>
        /// The server's time, against which the splash checks the machine's clock: the standard
        /// time of ComFunction.DataStandardTime (the setting StandardTimeUrl), waiting at most 5
        /// seconds; throws as it does when no server is set or none answers.
        /// </summary>
        public DateTime NowTime()
        {
            return ComFunction.DataStandardTime(5);
        }

        private static string WmiFirst(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        object value = mo[property];
                        if (value != null && value.ToString().Trim().Length > 0)
                            return value.ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
