// Stand-in for AxPlugInLib.AxPDF, the Windows Forms wrapper of a vendor PDF plug-in ActiveX control (vendor, can't be had here). As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxPlugInLib
{
    public class AxPDF : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxPDF()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The PlugIn PDF ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public int LoadPDF(string fileName, string password) { throw NotRegistered(); }
        public int CheckSealNum(string fileName) { throw NotRegistered(); }
        public void CloseCurrentDoc() { throw NotRegistered(); }
    }
}
