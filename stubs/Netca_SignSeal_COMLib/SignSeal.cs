// Stand-in for the COM interop library Netca_SignSeal_COMLib (NETCA's seal reader for a USB key,
// vendor, can't be had here). No key is plugged in on this machine, so binding to a device fails
// with the library's error; nothing can be read through an unbound object.
using System.Runtime.InteropServices;

namespace Netca_SignSeal_COMLib
{
    public class SignSeal
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        private static COMException NoDevice()
        {
            return new COMException("NETCA SignSeal: no device is bound (no USB key is plugged in).", E_FAIL);
        }

        /// <summary>Binds the object to the key of that type and serial number; no key is plugged in.</summary>
        public void Bind(int deviceType, string serialNumber)
        {
            throw NoDevice();
        }

        public int count { get { throw NoDevice(); } }

        public string GetSealName(int index) { throw NoDevice(); }

        public string ReadSealData(int index) { throw NoDevice(); }
    }
}
