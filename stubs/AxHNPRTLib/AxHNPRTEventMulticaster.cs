// Stand-in for the event sink AxHNPRTEventMulticaster of the ActiveX wrapper assembly AxHNPRTLib
// (made by aximp from the vendor's "HNPRT" USB-key control; vendor, can't be had here), which 018's
// generated wrapper AxHNPRTLib.AxHNPRT creates in CreateSink to receive the control's events. Like
// 018's other generated sinks it keeps its parent and declares no handler (the event interface has
// none). The parent is the hosting wrapper, taken as an AxHost because this assembly cannot see 018's.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxHNPRTLib
{
    [ClassInterface(ClassInterfaceType.None)]
    public class AxHNPRTEventMulticaster : HNPRTLib._DHNPRTEvents
    {
        private AxHost parent;

        public AxHNPRTEventMulticaster(AxHost parent)
        {
            this.parent = parent;
        }
    }
}
