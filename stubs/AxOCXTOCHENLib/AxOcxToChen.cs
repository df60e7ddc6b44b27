// Stand-in for AxOCXTOCHENLib.AxOcxToChen, the Windows Forms wrapper of a vendor seal-reading
// ActiveX control (can't be had here). As on a machine where the control is not registered,
// creating it fails, so no seal can be read through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxOCXTOCHENLib
{
    public class AxOcxToChen : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxOcxToChen()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The OcxToChen ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public string ReadSealInfo() { throw NotRegistered(); }
    }
}
