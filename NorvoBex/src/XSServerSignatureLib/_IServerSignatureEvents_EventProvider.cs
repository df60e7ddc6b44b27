using System;

namespace XSServerSignatureLib
{
    /// <summary>
    /// Event provider for _IServerSignatureEvents. It keeps the container passed in, and Init fills
    /// in the connection point and the sink list.
    /// </summary>
    sealed class _IServerSignatureEvents_EventProvider :
        _IServerSignatureEvents_Event, IDisposable
    {
        // An ArrayList of _IServerSignatureEvents_SinkHelper
        System.Collections.ArrayList m_aEventSinkHelpers;

        // Reference to connection point for outgoing events
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        // Reference to the connectionpoint container
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
            m_ConnectionPointContainer;

       //construct
        public _IServerSignatureEvents_EventProvider(object obj1)
        {
            // Throws InvalidCastException when obj1 is not an IConnectionPointContainer.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
        }

        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
	
        /// <summary>
        /// Finds the connection point by the event interface id built from the byte array.
        /// </summary>
        private void Init()
        {
            // Find the right Connection Pointer
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;

            

            // Get the GUID for the event interface 
            byte[] baiidGUID = { 0x38, 0x78, 0x5E, 0xEC, 0xC4, 0xFB, 0xCC, 0x48, 0xB2, 0x8B, 0x45, 0xFF, 0xD8, 0x7E, 0x14, 0x63 };

          
            // Get the connection point that supports this event interface 
            System.Guid GUIDEvent = new System.Guid(baiidGUID);
                        // If the lookup throws, m_ConnectionPoint and the sink list stay null.
                        m_ConnectionPointContainer.FindConnectionPoint(ref GUIDEvent, out pConnectionPoint);
                        m_ConnectionPoint = pConnectionPoint;
		

            // Create the array list for the event sink helpers
            m_aEventSinkHelpers = new System.Collections.ArrayList();

        }
    }
}
