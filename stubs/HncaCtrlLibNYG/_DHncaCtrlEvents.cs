// Stand-in for the event interface of the HNCA "HncaCtrl" ActiveX type library in its NYG build
// (vendor, can't be had here), which 018's sink helper (HncaCtrlLibNYG/_DHncaCtrlEvents_SinkHelper.cs)
// implements. 018 uses no event of it, so it declares none. The GUID is the events interface ID that
// 018 gives for this control (SZCAPKIALib/SZCAPKIA.cs: "HncaCtrlLibN uses the same interface ID";
// the NYG and N wrappers carry the same control CLSID).
using System.Runtime.InteropServices;

namespace HncaCtrlLibNYG
{
    [ComImport]
    [Guid("bf0cadff-8ed3-4e38-ad6a-87d02311a825")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DHncaCtrlEvents
    {
    }
}
