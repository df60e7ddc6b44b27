/*
 * Sink object for _DHNPRTEvents. The event provider unadvises each one using its m_dwCookie, which
 * is 0 until set.
 */
namespace HNPRTLib
{
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None )]
    public sealed class _DHNPRTEvents_SinkHelper : _DHNPRTEvents
    {
        // Cookie for multicast
        public int m_dwCookie = 0;

        internal _DHNPRTEvents_SinkHelper()
        {
        }
    }
}
