// Stand-in for two types of the BCPdfControl ActiveX interop assembly (Interop.BCPdfControlLib) that
// the first commit lacks: the coclass interface BCPdfControl and the event interface
// __BCPdfControl_Event. BCPdfControlClass (001) implements both, so they are compiled by 001's
// project, in the same assembly.
using System.Runtime.InteropServices;

namespace BCPdfControlLib
{
    /// <summary>
    /// The coclass interface: the default interface _BCPdfControl together with the events, under the
    /// default interface's GUID, created as BCPdfControlClass.
    /// </summary>
    [ComImport]
    [Guid("73D061CB-BDDA-448B-93A7-1676087ED4B5")]
    [CoClass(typeof(BCPdfControlClass))]
    public interface BCPdfControl : _BCPdfControl, __BCPdfControl_Event
    {
    }

    /// <summary>
    /// The managed view of the source interface __BCPdfControl (AfterSign, AfterDelete).
    /// BCPdfControlClass declares no event members and no code subscribes to them, so it carries none.
    /// </summary>
    [ComVisible(false)]
    public interface __BCPdfControl_Event
    {
    }
}
