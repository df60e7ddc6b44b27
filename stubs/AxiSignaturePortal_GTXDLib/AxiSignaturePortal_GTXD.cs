// Stand-in for AxiSignaturePortal_GTXDLib.AxiSignaturePortal_GTXD, a regional build of the vendor's
// "iSignaturePortal" seal/USB-key ActiveX control (see AxiSignaturePortalLib), which a driver creates
// to read the key's serial number. The control is not installed on this machine: each call throws
// AxHost.InvalidActiveXStateException and the driver's own error path runs. Only the members the
// drivers call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxiSignaturePortal_GTXDLib
{
    public class AxiSignaturePortal_GTXD : AxHost
    {
        public AxiSignaturePortal_GTXD() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>Turns the control's own message boxes on or off.</summary>
        public virtual void WebShowInternalMsg(bool show)
        {
            throw new InvalidActiveXStateException("WebShowInternalMsg", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string WebGetKeySn()
        {
            throw new InvalidActiveXStateException("WebGetKeySn", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
