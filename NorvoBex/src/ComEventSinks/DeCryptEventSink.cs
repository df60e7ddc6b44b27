/*
 * Declares a COM connection-point event sink for the decrypt control's event interface, together
 * with the sink-helper class of that interface. The constructor keeps the container it is given;
 * AdviseEvents looks up a connection point by a GUID built from a byte table and stores it along
 * with an empty helper list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;


namespace ComEventSinks
{
    #region
    internal sealed class DeCryptEventSink : NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAxEvents_Event, IDisposable
    {
        ArrayList m_aEventSinkHelpers;
        IConnectionPoint m_ConnectionPoint;
        IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// The cast happens at once, so passing an object that is not an IConnectionPointContainer
        /// throws InvalidCastException here.
        /// </summary>
        public DeCryptEventSink(object connectionPoint)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)connectionPoint;

        }
        /// <summary>
        /// Only suppresses finalization; the connection point is not released.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        private void AdviseEvents()
        {
            IConnectionPoint connectionPoint = null;
            byte[] guid = new byte[]
			{
				172,
				170,
				231,
				63,
				229,
				150,
				204,
				72,
				185,
				126,
				42,
				112,
				71,
				46,
				5,
				250
			};

            Guid guid2 = new Guid(guid);
            // The GUID is passed by ref as the interop signature requires; a failing lookup
            // surfaces as a COMException.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid2, out connectionPoint);
            this.m_ConnectionPoint = connectionPoint;
            this.m_aEventSinkHelpers = new ArrayList();
        }
    }
    #endregion
}

namespace NorvoBex.CYRAVEX.DeCryptAxLib
{
    #region
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DDeCryptAxEvents_SinkHelper : _DDeCryptAxEvents
    {
        public int m_dwCookie;

        internal _DDeCryptAxEvents_SinkHelper()
        {
        }
    }
    #endregion
}
