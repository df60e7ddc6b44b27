// Stands in for the ePass1000 USB-key reader class that 027's GetHuiYuanInfo reads the key's serial
// number with. The vendor's SDK and driver can't be had here: the stand-in answers as a machine with
// no key plugged in (no serial number).
namespace TorveRex
{
    /// <summary>Reader of the ePass1000 USB key.</summary>
    public class epass1000
    {
        /// <summary>The serial number of the plugged-in key; empty with no key plugged in.</summary>
        public string GetSerialNumber()
        {
            return "";
        }
    }
}
