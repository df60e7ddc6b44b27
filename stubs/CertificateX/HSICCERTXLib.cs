// Stands in for the key SDK's interop assembly "HSICCERTXLib": the device object CertX of the
// vendors' "CertificateX" key SDK (see SoftwareKey.cs), which the drivers create beside the
// certificate collection of EpCertToolLib or CertificateLib to read the key's serial number,
// manufacturer and certificate count. No key is plugged in by default. Only the members the drivers
// call.
using System.Runtime.InteropServices;
using SoftwareUsbKey;

namespace HSICCERTXLib
{
    public interface Cert
    {
        int DEBUG { get; set; }
        // dynamic: the SDK's VARIANT results, which some drivers read as text and others as a number.
        dynamic Alvorio_GetDevSN(int index);
        dynamic Alvorio_GetDevCompany(int index);
        dynamic Alvorio_GetDevCertNum(int index);
    }

    [ComImport]
    [Guid("5E1B8B75-3C0E-4C4E-9E0B-6A0C1D2E3F41")]
    [CoClass(typeof(CertXClass))]
    public interface CertX : Cert
    {
    }

    public class CertXClass : CertX
    {
        public int DEBUG { get; set; }

        /// <summary>The serial number of the key in slot index: "" when no key is there.</summary>
        public dynamic Alvorio_GetDevSN(int index)
        {
            return index == 0 && SoftwareKey.Current != null ? SoftwareKey.Current.Thumbprint.Substring(0, 16) : "";
        }

        /// <summary>The manufacturer number of the key in slot index; none without a key.</summary>
        public dynamic Alvorio_GetDevCompany(int index)
        {
            if (index != 0 || SoftwareKey.Current == null)
                throw new COMException("CertX: no key in slot " + index, unchecked((int)0x80070015));
            return 0;
        }

        /// <summary>How many certificates the key in slot index holds (the software key holds one).</summary>
        public dynamic Alvorio_GetDevCertNum(int index)
        {
            return index == 0 && SoftwareKey.Current != null ? 1 : 0;
        }
    }
}
