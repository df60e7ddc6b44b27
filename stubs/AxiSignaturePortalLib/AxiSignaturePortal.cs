// Stand-in for AxiSignaturePortalLib.AxiSignaturePortal, the Windows Forms wrapper of the vendor's
// "iSignaturePortal" seal/USB-key ActiveX control, which the drivers create to read the key's serial
// number (vendor, can't be had here). The control is not installed on this machine, so the wrapper
// never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper
// does while it has no control, and the drivers' own error paths run. Only the members the drivers
// call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxiSignaturePortalLib
{
    public class AxiSignaturePortal : AxHost
    {
        public AxiSignaturePortal() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>Whether the control shows its own error messages.</summary>
        public virtual void WebShowInternalMsg(bool isshow)
        {
            throw new InvalidActiveXStateException("WebShowInternalMsg", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Checks the key's PIN (1: right); without a control there is no key.</summary>
        public virtual int CheckUserPin(int type, string pin, string provider)
        {
            throw new InvalidActiveXStateException("CheckUserPin", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>The serial number of the plugged key; without a control there is none.</summary>
        public virtual string WebGetKeySn()
        {
            throw new InvalidActiveXStateException("WebGetKeySn", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
