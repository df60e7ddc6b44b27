/*
 * Connects to a COM connection-point container so security events can be subscribed through sink
 * helpers and later detached. The constructor only stores the container. Init finds the events
 * connection point and starts an empty sink list. Cleanup, also reached through Dispose, unadvises
 * each recorded sink cookie and releases the connection point while holding a lock on this
 * instance.
 */
namespace NorvoBex.Events {
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    internal sealed class SecurityEventsProvider : AXSECURITYLib.JL._DAXSecurityEvents_Event, IDisposable
    {
        /// <summary>
        /// Cleanup casts each entry to the sink helper type and reads its m_dwCookie, so only those
        /// objects belong here.
        /// </summary>
        private ArrayList sinkHelpers;
        private IConnectionPoint connectionPoint;
        private IConnectionPointContainer connectionPointContainer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecurityEventsProvider(object source)
        {
            // The cast throws InvalidCastException if source does not implement
            // IConnectionPointContainer.
            this.connectionPointContainer = (IConnectionPointContainer) source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.Cleanup();
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            Monitor.Enter(this);
            try
            {
                // This stays null until Init runs, and then nothing is unadvised or released.
                if (this.connectionPoint != null)
                {
                    int count = this.sinkHelpers.Count;
                    int index = 0;
                    // With zero sinks the loop is skipped, but the connection point is still
                    // released.
                    if (index < count)
                    {
                        while (true)
                        {
                            this.connectionPoint.Unadvise(((AXSECURITYLib.JL._DAXSecurityEvents_SinkHelper) this.sinkHelpers[index]).m_dwCookie);
                            index++;
                            if (index >= count)
                            {
                                break;
                            }
                        }
                    }
                    Marshal.ReleaseComObject(this.connectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs even when Unadvise or the release throws, because the catch discards
                // the exception.
                Monitor.Exit(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init()
        {
            IConnectionPoint point = null;
            byte[] guidBytes = new byte[] { 0xeb, 0x66, 0x44, 0x89, 0x47, 0xa4, 0x6d, 70, 0x88, 210, 0x93, 0x42, 0xae, 0x40, 0xba, 0xce };
            Guid eventsGuid = new Guid(guidBytes);
            // Cleanup later unadvises sinks on the connection point found for this interface ID.
            this.connectionPointContainer.FindConnectionPoint(ref eventsGuid, out point);
            this.connectionPoint = point;
            this.sinkHelpers = new ArrayList();
        }
    }
}
