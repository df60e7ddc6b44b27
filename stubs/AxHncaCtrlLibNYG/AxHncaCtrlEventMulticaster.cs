// Stand-in for the event sink AxHncaCtrlEventMulticaster of the ActiveX wrapper assembly
// AxHncaCtrlLibNYG (made by aximp from the HNCA "HncaCtrl" control in its NYG build; vendor, can't be
// had here), which 018's generated wrapper AxHncaCtrlLibNYG.AxHncaCtrl creates in CreateSink. Like
// 018's AxHncaCtrlLibN.AxHncaCtrlEventMulticaster it keeps its parent and declares no handler (the
// event interface has none). The parent is the hosting wrapper, taken as an AxHost because this
// assembly cannot see 018's.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxHncaCtrlLibNYG
{
    [ClassInterface(ClassInterfaceType.None)]
    public class AxHncaCtrlEventMulticaster : HncaCtrlLibNYG._DHncaCtrlEvents
    {
        private AxHost parent;

        public AxHncaCtrlEventMulticaster(AxHost parent)
        {
            this.parent = parent;
        }
    }
}
