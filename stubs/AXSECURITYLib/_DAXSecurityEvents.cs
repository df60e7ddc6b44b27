// Stand-in for the event interface _DAXSecurityEvents of the AXSECURITYLib interop assembly (the
// type library of the vendor's "AXSecurity" USB-key ActiveX control; vendor, can't be had here),
// which 018's generated sink AxAXSECURITYLib.AxAXSecurityEventMulticaster implements. The sink
// declares no handlers, so the interface has no members here.
namespace AXSECURITYLib
{
    public interface _DAXSecurityEvents
    {
    }
}
