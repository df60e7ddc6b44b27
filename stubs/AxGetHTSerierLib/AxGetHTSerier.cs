// Stand-in for AxGetHTSerierLib.AxGetHTSerier, the Windows Forms wrapper of the vendor's "GetHTSerier"
// ActiveX control, which the drivers create to read the USB key's id (vendor, can't be had here). The
// control is not installed on this machine, so the wrapper never gets a control object: each call
// throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the
// drivers' own error paths run. Only the members the drivers call; the control's CLSID is not in the
// first commit.
using System.Windows.Forms;

namespace AxGetHTSerierLib
{
    public class AxGetHTSerier : AxHost
    {
        public AxGetHTSerier() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual string GetKeyID()
        {
            throw new InvalidActiveXStateException("GetKeyID", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
