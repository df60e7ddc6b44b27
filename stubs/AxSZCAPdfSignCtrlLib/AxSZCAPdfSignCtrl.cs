// Stand-in for the AxSZCAPdfSignCtrlLib interop pieces that the first commit lacks: the Windows Forms
// wrapper AxSZCAPdfSignCtrl of the SZCA PDF signing ActiveX control, which can't be had here, and its
// event argument classes. The control is not installed on this machine, so the wrapper never gets a
// control object: each call to the control throws AxHost.InvalidActiveXStateException, as a wrapper
// does while it has no control. No code reads the event arguments, so they carry no fields. The
// control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxSZCAPdfSignCtrlLib
{
    public class AxSZCAPdfSignCtrl : AxHost
    {
        public AxSZCAPdfSignCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual int SZCA_GetSealCountFromKeyEx()
        {
            throw new InvalidActiveXStateException("SZCA_GetSealCountFromKeyEx", ActiveXInvokeKind.MethodInvoke);
        }
    }

    public class _DSZCAPdfSignCtrlEvents_OnBookMarkSwitchEvent { }
    public class _DSZCAPdfSignCtrlEvents_OnEndWaitEvent { }
    public class _DSZCAPdfSignCtrlEvents_OnOpenFileEvent { }
    public class _DSZCAPdfSignCtrlEvents_OnPageNoChangedEvent { }
    public class _DSZCAPdfSignCtrlEvents_OnStartWaitingEvent { }
}
