// Stand-in for the interfaces of CFCA's "DeCryptAx" ActiveX type library (vendor, can't be had here)
// that 018 keeps inside NorvoBex under NorvoBex.CYRAVEX.DeCryptAxLib: the control's dispatch
// interface, which the wrappers AxDeCryptAx (NorvoBex/CYRAVEX) and DeCryptAxControl (DeCryptAxHost)
// call once AxHost has the control, and its event interfaces, which declare no events that 018 uses.
// The control is not installed here, so no object ever implements _DDeCryptAx and the wrappers
// throw their own InvalidActiveXStateException. The events GUID is the one 018's event providers
// look the connection point up with; the dispatch interface's GUID is not in the first commit.
using System.Runtime.InteropServices;

namespace NorvoBex.CYRAVEX.DeCryptAxLib
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DDeCryptAx
    {
        string GetCertFromTwiceEncryptedSK(string bstrEncryptedTwiceSymKey);

        string GetDeCryptSK(string strEncryptedSK);

        string GetLastError();
    }

    [ComImport]
    [Guid("3fe7aaac-96e5-48cc-b97e-2a70472e05fa")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DDeCryptAxEvents
    {
    }

    [ComVisible(false)]
    public interface _DDeCryptAxEvents_Event
    {
    }
}
