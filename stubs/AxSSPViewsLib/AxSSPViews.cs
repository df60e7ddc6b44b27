// Stand-in for AxSSPViewsLib.AxSSPViews, the Windows Forms wrapper of the SSPViews (InterSec) seal
// ActiveX control (vendor, can't be had here). As on a machine where the control is not registered,
// creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxSSPViewsLib
{
    public class AxSSPViews : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxSSPViews()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The SSPViews ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public string remoteServer { get { throw NotRegistered(); } set { throw NotRegistered(); } }
        public string backServer { get { throw NotRegistered(); } set { throw NotRegistered(); } }
        public string GetSealPic() { throw NotRegistered(); }
        public int ImportDocFile(string fileName) { throw NotRegistered(); }
        public int StampFileXY(int page, int x, int y) { throw NotRegistered(); }
        public int GetStampNum() { throw NotRegistered(); }
    }
}
