// Stand-in for IObjectSafetyTLB.IObjectSafety, the type library of the Windows IObjectSafety interface
// that marks an ActiveX control safe for scripting. The members are as BCPdfControlClass (001)
// implements them.
using System.Runtime.InteropServices;

namespace IObjectSafetyTLB
{
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        void GetInterfaceSafetyOptions([In] int riid, [In] ref int pdwSupportedOptions, [In] ref int pdwEnabledOptions);

        void SetInterfaceSafetyOptions([In] int riid, [In] int dwOptionsSetMask, [In] int dwEnabledOptions);
    }
}
