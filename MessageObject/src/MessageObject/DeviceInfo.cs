using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MessageObject
{
    /// <summary>
    /// The identifiers of this computer that go into a usage report (CommitDataEnity.Machine).
    /// Each value is read once, when the instance is made; one that cannot be read (no WMI, no
    /// network) stays "".
    /// </summary>
    public class DeviceInfo
    {
        private static DeviceInfo instance;

        private static readonly object sync = new object();

        public string EpGuid { get; private set; }

        public string IP { get; private set; }

        public string CpuID { get; private set; }

        public string DiskID { get; private set; }

        public string MAC { get; private set; }

        public string OS { get; private set; }

        public string CpuBit { get; private set; }

        public static DeviceInfo Instance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new DeviceInfo();
                }
                return instance;
            }
        }

        private DeviceInfo()
        {
            CpuID = ReadWmi("Win32_Processor", "ProcessorId", false);
            DiskID = ReadWmi("Win32_DiskDrive", "SerialNumber", false);
            MAC = ReadWmi("Win32_NetworkAdapterConfiguration", "MacAddress", true);
            EpGuid = ReadWmi("Win32_ComputerSystemProduct", "UUID", false);
            IP = ReadIP();
            OS = Environment.OSVersion.VersionString;
            CpuBit = Environment.Is64BitOperatingSystem ? "64" : "32";
        }

        /// <summary>
        /// The first non-empty value of the property among the class's instances; with
        /// ipEnabledOnly, only network adapters that have IP enabled count.
        /// </summary>
        private static string ReadWmi(string wmiClass, string property, bool ipEnabledOnly)
        {
            try
            {
                using (ManagementClass mc = new ManagementClass(wmiClass))
                {
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        if (ipEnabledOnly && !(mo["IPEnabled"] is bool && (bool)mo["IPEnabled"]))
                        {
                            continue;
                        }
                        object value = mo[property];
                        if (value != null && value.ToString().Trim() != "")
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        private static string ReadIP()
        {
            try
            {
                // The first IPv4 address of an adapter that is up, other than loopback; read from
                // the adapters, so no name lookup goes out.
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return address.Address.ToString();
                        }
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
