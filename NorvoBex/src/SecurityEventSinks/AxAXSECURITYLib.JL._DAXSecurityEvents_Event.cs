/*
 * Wraps a COM connection point so that event sink helpers can be detached together. The
 * constructor keeps the source object as a connection point container. InitializeConnectionPoint
 * then looks up the point for one events interface and creates the helper list. It must run first,
 * because UnadviseAll does nothing while the point is null. Dispose calls UnadviseAll, which holds
 * a lock on the instance while it unadvises each helper's cookie and releases the point.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SecurityEventSinks
{
    internal sealed class SecurityEventSink : AXSECURITYLib.JL._DAXSecurityEvents_Event, IDisposable
    {
        private ArrayList sinkHelpers;
        private IConnectionPoint connectionPoint;
        private IConnectionPointContainer connectionPointContainer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecurityEventSink(object container)
        {
            // The cast throws InvalidCastException if the object is not a connection point
            // container, and a null argument is stored as null.
            this.connectionPointContainer = (IConnectionPointContainer)container;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.UnadviseAll();
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnadviseAll()
        {
            // Locking on the instance keeps teardown to one thread at a time, and the finally
            // block releases the lock even when an exception is caught and discarded.
            Monitor.Enter(this);
            try
            {
                if ((this.connectionPoint != null))
                {
                    int count = this.sinkHelpers.Count;
                    int index = 0;
                    // For an empty list this guard skips the do-while loop, which would otherwise
                    // read element zero.
                    if ((0 < count))
                    {
                        do 
                        {
                            AXSECURITYLib.JL._DAXSecurityEvents_SinkHelper helper = ((AXSECURITYLib.JL._DAXSecurityEvents_SinkHelper)(this.sinkHelpers[index]));
                            this.connectionPoint.Unadvise(helper.m_dwCookie);
                            index++;
                        }
                        while ((index < count));
                    }
                    // The point is released after every cookie is unadvised, but the field keeps
                    // its reference.
                    Marshal.ReleaseComObject(this.connectionPoint);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeConnectionPoint()
        {
            IConnectionPoint point = null;
            // These 16 bytes form the interface identifier that is asked of the container.
            byte[] guidBytes = new byte[] {235, 102, 68, 137, 71, 164, 109, 70, 136, 210, 147, 66, 174, 64, 186, 206};
            Guid eventsGuid = new Guid(guidBytes);            
            connectionPointContainer.FindConnectionPoint(ref eventsGuid, out point);
            this.connectionPoint = point;
            this.sinkHelpers = new ArrayList();
        }
    }
}

namespace AXSECURITYLib.JL
{
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DAXSecurityEvents_SinkHelper : _DAXSecurityEvents
    {
        /// <summary>
        /// Cookie that UnadviseAll passes to Unadvise to detach this helper.
        /// </summary>
        public int m_dwCookie;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal _DAXSecurityEvents_SinkHelper()
        {
        }
    }
}
