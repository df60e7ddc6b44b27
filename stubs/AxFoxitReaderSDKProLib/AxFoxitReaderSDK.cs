// Stand-in for AxFoxitReaderSDKProLib.AxFoxitReaderSDK, the Windows Forms wrapper of Foxit's PDF
// reader SDK ActiveX control (vendor, can't be had here). As on a machine where the control is not
// registered, creating it fails, so no PDF can be opened or signed through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxFoxitReaderSDKProLib
{
    public class AxFoxitReaderSDK : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxFoxitReaderSDK()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The Foxit Reader SDK ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void UnLockActiveX(string licenseName, string unlockCode) { throw NotRegistered(); }
        public short FX_SignPDF_AddAboutLicense(string license) { throw NotRegistered(); }
        public bool OpenFile(string fileName, string password) { throw NotRegistered(); }
        public int GetCurrentSignatureCount() { throw NotRegistered(); }
        public bool AddSignatureFromNormalType(int page, float x, float y, int type, string pin) { throw NotRegistered(); }
    }
}
