// Stand-in for AxiSignatureManage.AxSignatureManageCtrl, the Windows Forms wrapper of KingGrid's
// iSignature seal-manager ActiveX control (vendor, can't be had here). As on a machine where the
// control is not registered, creating it fails, so no seal can be read through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxiSignatureManage
{
    public class AxSignatureManageCtrl : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxSignatureManageCtrl()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The iSignature seal-manager ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public int SignCount { get { throw NotRegistered(); } }
        public int LoadSignature() { throw NotRegistered(); }
        public int LoadSignature(bool all) { throw NotRegistered(); }
        public iSignatureManage.HeadInformations get_HeadInformations(int index) { throw NotRegistered(); }
        public object WebBase64Decode(string serialNumber, string value) { throw NotRegistered(); }
        public object WebBase64Encode(string tag, string value) { throw NotRegistered(); }
        public object WebBase64Encode(bool tag, string value) { throw NotRegistered(); }
    }
}
