// Stands in for the ePass1000 USB-key reader class that 027's GetHuiYuanInfo reads the key's serial
// number with. The vendor's SDK and driver can't be had here: the key is the one plugged into the
// software USB port of stubs/CertificateX (SoftwareUsbKey.SoftwareKey: none unless a test's own call
// or the setting SoftwareUsbKey.Pfx plugs one in), and its serial number is that key
// certificate's; with no key plugged in there is no serial number.
namespace TorveRex
{
    /// <summary>Reader of the ePass1000 USB key.</summary>
    public class epass1000
    {
        /// <summary>The serial number of the plugged-in key; empty with no key plugged in.</summary>
        public string GetSerialNumber()
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 key = SoftwareUsbKey.SoftwareKey.Current;
            return key == null ? "" : key.SerialNumber;
        }
    }
}
