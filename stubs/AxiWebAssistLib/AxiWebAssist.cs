// Stand-in for AxiWebAssistLib.AxiWebAssist, the Windows Forms wrapper of KingGrid's iWebAssist
// helper ActiveX control (vendor, can't be had here). As on a machine where the control is not
// registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxiWebAssistLib
{
    public class AxiWebAssist : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxiWebAssist()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The iWebAssist ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void SetParamByName(string name, string value) { throw NotRegistered(); }
    }
}
