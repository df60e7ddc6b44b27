// Stands in for the event pieces of the interop assembly DECRYPTAXLib (CFCA's DeCryptAx ActiveX control; vendor, can't be had here)
// that 018's generated event providers (SZCAPKIALib/SZCAPKIA.cs and the event sinks) implement and
// hold: the events interface, of which 018 uses no event, so it declares none; and, where named, the
// sink helper, of which the providers read only the connection cookie. The control is not installed
// here, so no connection point is ever found and no sink is made.
namespace DECRYPTAXLib
{
    public interface _DDeCryptAxEvents_Event
    {
    }

    public sealed class _DDeCryptAxEvents_SinkHelper
    {
        public int m_dwCookie;
    }
}
