// Stand-in for AxAeolus_pdfCtrlLib.AxActiveX_Sumatrapdf, the Windows Forms wrapper of the Aeolus SumatraPDF viewer ActiveX control (vendor, can't be had here). As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxAeolus_pdfCtrlLib
{
    public class AxActiveX_Sumatrapdf : Control, System.ComponentModel.ISupportInitialize
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxActiveX_Sumatrapdf()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The Aeolus SumatraPDF ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void BeginInit() { }
        public void EndInit() { }
        public string GetStampStrs() { throw NotRegistered(); }
    }
}
