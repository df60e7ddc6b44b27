// Stand-in for AxSAFEENGINECOMLib.AxSafeEngineCtl, the Windows Forms wrapper of a vendor USB-key safe-engine ActiveX control (vendor, can't be had here). As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxSAFEENGINECOMLib
{
    public class AxSafeEngineCtl : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxSafeEngineCtl()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The SafeEngine ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public int ErrorCode { get { throw NotRegistered(); } }
        public void ESE_InitialSession(int privateKeyDeviceType, string privateKeyDeviceParameter, string privateKeyPassword, int privateKeyTimeout, int certChainDeviceType, string certChainDeviceParameter, string certChainPassword) { throw NotRegistered(); }
        public void ESE_ClearSession() { throw NotRegistered(); }
        public string ESE_ListCertInPlugDevice(int type) { throw NotRegistered(); }
        public string ESE_GetCertDetail(string cert, int item) { throw NotRegistered(); }
        public string ESE_SignData(string cert, string data) { throw NotRegistered(); }
    }
}
