// Stands in for the class interface VALLEMEX_FUN_GT and the events interface _DFJCA_FUN_GTEvents_Event of
// the VALLEMEX_FUN_GTLib interop assembly (the vendor's FJCA_FUN_GT USB-key ActiveX control, can't be had
// here), which 018's imported coclass VALLEMEX_FUN_GTLib.VALLEMEX_FUN_GTClass implements. 018 calls the
// control through its dispatch interface only and uses none of its events, so both declare nothing.
namespace VALLEMEX_FUN_GTLib
{
    public interface VALLEMEX_FUN_GT
    {
    }

    public interface _DFJCA_FUN_GTEvents_Event
    {
    }
}
