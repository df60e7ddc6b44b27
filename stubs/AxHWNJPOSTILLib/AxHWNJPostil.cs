// Stand-in for AxHWNJPOSTILLib.AxHWNJPostil, the Windows Forms wrapper of the vendor's "HWNJPostil"
// seal ActiveX control, which the drivers create to read the seal key's serial number and its seals
// (vendor, can't be had here). The control is not installed on this machine, so the wrapper never
// gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does
// while it has no control, and the drivers' own error paths run. Only the members the drivers call;
// the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxHWNJPOSTILLib
{
    public class AxHWNJPostil : AxHost
    {
        public AxHWNJPostil() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>A value the control reads from the seal key by name.</summary>
        public virtual string GetValue(string name)
        {
            throw new InvalidActiveXStateException("GetValue", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetValueEx(string name, int type, string subName, int subType, string extra)
        {
            throw new InvalidActiveXStateException("GetValueEx", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
