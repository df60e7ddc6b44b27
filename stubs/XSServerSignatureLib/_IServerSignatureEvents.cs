// Stands in for the event interfaces of the COM interop library XSServerSignatureLib (XinShu's server-side
// seal merger, vendor, can't be had here), which 018's generated event provider and sink helper
// (XSServerSignatureLib/_IServerSignatureEvents_*.cs) implement. 018 uses no event of it, so they
// declare none. Compiled by NorvoBex, in one assembly with 018's pieces of this library.
namespace XSServerSignatureLib
{
    public interface _IServerSignatureEvents
    {
    }

    public interface _IServerSignatureEvents_Event
    {
    }
}
