// Stand-in for AxHWNJPOSTILLib.AxHWNJPostil, the Windows Forms wrapper of DianJu's HWNJPostil ActiveX control (vendor, can't be had here). As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxHWNJPOSTILLib
{
    public class AxHWNJPostil : Control, System.ComponentModel.ISupportInitialize
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxHWNJPostil()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The HWNJPostil ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void BeginInit() { throw NotRegistered(); }
        public void EndInit() { throw NotRegistered(); }
        public string GetValue(string name) { throw NotRegistered(); }
        public string GetValueEx(string name, int subIndex, string subName, int subIndex2, string reserved) { throw NotRegistered(); }
    }
}
