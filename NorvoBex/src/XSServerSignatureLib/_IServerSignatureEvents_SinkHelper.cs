/*
 * Sink object for _IServerSignatureEvents whose m_dwCookie, 0 until set, holds its advise cookie.
 * Its attributes hide it from type-library browsers and give it no class interface.
 */
using System.Runtime.InteropServices;

namespace XSServerSignatureLib
{    
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IServerSignatureEvents_SinkHelper : _IServerSignatureEvents
    {
        // Cookie for multicast
        public int m_dwCookie = 0;

        internal _IServerSignatureEvents_SinkHelper()
        {
        }
    }
}
