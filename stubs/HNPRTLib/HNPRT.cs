// Stand-in for the interfaces of the vendor's "HNPRT" ActiveX type library (a USB-key signing
// control; vendor, can't be had here) that 018's own pieces of the library (HNPRTLib/Interop.HNPRTLib.cs,
// the event provider and sink helper) name but do not hold: the coclass interface HNPRT and the event
// interfaces. 018 uses no member of them and no event, so they declare none; the dispatch interface
// _DHNPRT with the control's methods is 018's own. The events GUID is the one 018's event provider
// looks the connection point up with. The control is not installed here, so creating HNPRTClass fails
// as COM does for a class that is not registered.
using System.Runtime.InteropServices;

namespace HNPRTLib
{
    /// <summary>The coclass interface that HNPRTClass implements.</summary>
    public interface HNPRT
    {
    }

    [ComImport]
    [Guid("190dce22-9301-458a-8b3b-bae7a7ecff31")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DHNPRTEvents
    {
    }

    [ComVisible(false)]
    public interface _DHNPRTEvents_Event
    {
    }
}
