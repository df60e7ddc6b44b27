// Stands in for the event interfaces of the interop assembly AXSECURITYLib.JL (the Jilin CA build of the
// vendor's "AXSecurity" USB-key ActiveX control; vendor, can't be had here), which 018's generated
// event provider and sink helper (SecurityEventSinks, SZCAPKIALib/SZCAPKIA.cs) implement. 018 uses no
// event of the control, so they declare none.
namespace AXSECURITYLib.JL
{
    public interface _DAXSecurityEvents
    {
    }

    public interface _DAXSecurityEvents_Event
    {
    }
}
