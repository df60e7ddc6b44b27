// Stand-in for the events interface _DfjcaControlEvents_Event of the vendor's "fjcaControl" ActiveX
// type library (FJCA's USB-key control, named evneNia in 018; vendor, can't be had here), which 018's
// event providers (evneNia/_DfjcaControlEvents_EventProvider.cs, ComEvents/ControlEventSink.cs)
// implement. 018 uses no event of the control, so it declares none.
using System.Runtime.InteropServices;

namespace evneNia
{
    [ComVisible(false)]
    public interface _DfjcaControlEvents_Event
    {
    }
}
