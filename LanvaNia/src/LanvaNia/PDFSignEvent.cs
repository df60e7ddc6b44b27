using System.Runtime.InteropServices;

namespace LanvaNia
{
    /// <summary>
    /// The COM event (source) interface that PDFSignImpl names in ComSourceInterfaces. PDFSignImpl
    /// raises no events, so the interface declares none; it only gives COM hosts the source
    /// interface they look for.
    /// </summary>
    [Guid("6B1F2E0A-3C4D-4E8F-9A21-5D7C8B9E0F13")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PDFSignEvent
    {
    }
}
