/*
 * Links .NET subscribers to the control's COM connection point for the events interface whose GUID
 * is built from a 16-byte array. The constructor only stores the source cast to
 * IConnectionPointContainer. Init looks up the matching connection point and creates the sink
 * helper list. The finalizer unadvises each helper by its cookie and releases the connection
 * point.
 */
namespace HNPRTLib
{
    sealed class _DHNPRTEvents_EventProvider : _DHNPRTEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Holds _DHNPRTEvents_SinkHelper objects; the finalizer casts each entry to that type to
        /// read its cookie.
        /// </summary>
        System.Collections.ArrayList m_aEventSinkHelpers;
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        //constructor
        public _DHNPRTEvents_EventProvider(object obj1)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
        }


// finalizer
        ~_DHNPRTEvents_EventProvider()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                try
                {
                    // Null until Init has stored a connection point; in that case there is nothing
                    // to unadvise or release.
                    if (m_ConnectionPoint != null)
                    {
                        int i = m_aEventSinkHelpers.Count;
                        for (int j = 0; i > j; j++)
                        {
                            _DHNPRTEvents_SinkHelper eventSink = (_DHNPRTEvents_SinkHelper)m_aEventSinkHelpers[j];
                            // Each helper's m_dwCookie identifies its own advise call on this
                            // connection point.
                            m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                        }

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

	private void Init()
	{
		System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;

		// Get the GUID for the event interface 
		byte[] baiidGUID = { 0x22, 0xCE, 0x0D, 0x19, 0x01, 0x93, 0x8A, 0x45, 0x8B, 0x3B, 0xBA, 0xE7, 0xA7, 0xEC, 0xFF, 0x31 };
		
			
		// Get the connection point that supports this event interface 
		System.Guid GUIDEvent = new System.Guid(baiidGUID);
			// Throws if the container has no connection point for this GUID, and m_ConnectionPoint
			// then stays null.
			m_ConnectionPointContainer.FindConnectionPoint(ref GUIDEvent, out pConnectionPoint);
			m_ConnectionPoint = pConnectionPoint;

		 // Create the array list for the event sink helpers

		m_aEventSinkHelpers = new System.Collections.ArrayList();
	}

	public void Dispose()
	{
	}

    }
}
