// Stands in for the interop assembly "CWCATSALib" of the vendor's "CWCATSA" USB-key COM object, which
// the drivers create to read the plugged key's serial number. The object is not registered on this
// machine: creating it fails as COM does for a class that is not registered, and the drivers' own
// error paths run. Only the members the drivers call.
using System.Runtime.InteropServices;

namespace CWCATSALib
{
    public class CWCATSAClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public CWCATSAClass()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The CWCATSA object is not registered.", REGDB_E_CLASSNOTREG);
        }

        public object GetSerialNum()
        {
            throw NotRegistered();
        }
    }
}
