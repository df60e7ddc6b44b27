// Stand-in for Axbase64ocxLib.Axbase64ocx, the Windows Forms wrapper of the HNCA "base64ocx" USB-key
// ActiveX control (vendor, can't be had here) that the CAType 56 drivers host on a form. As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Axbase64ocxLib
{
    public class Axbase64ocx : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public Axbase64ocx()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The base64ocx ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public string cspName
        {
            get { throw NotRegistered(); }
            set { throw NotRegistered(); }
        }

        public string GetSn() { throw NotRegistered(); }
        public string GetTime(string time) { throw NotRegistered(); }
        public string SignCert() { throw NotRegistered(); }
        public string EncCert() { throw NotRegistered(); }
        public string TELSADEX_EnStr(string data) { throw NotRegistered(); }
        public string TELSADEX_DeStr(string data) { throw NotRegistered(); }
    }
}
