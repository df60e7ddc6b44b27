// The checker's network probe (DetectionTool2.Updata.UpdateThread), missing from the parts:
// frmMain asks it whether the machine is online before it checks for updates.
using System.Net.NetworkInformation;

namespace DetectionTool2.Updata
{
    public static class UpdateThread
    {
        /// <summary>True when a network interface other than loopback and tunnels is up.</summary>
        public static bool IsNetConnect()
        {
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.OperationalStatus == OperationalStatus.Up && item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
