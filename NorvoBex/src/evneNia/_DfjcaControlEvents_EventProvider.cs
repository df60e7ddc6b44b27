/*
 * Exposes COM control events through a connection point. The constructor stores the container, and
 * Init looks up the connection point for a fixed interface GUID and creates the list of sink
 * helpers. The finalizer then unadvises each helper's cookie and releases the connection point.
 * Init and the finalizer share these three fields, so the finalizer does nothing unless Init has
 * set m_ConnectionPoint.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

namespace evneNia
{

    sealed class _DfjcaControlEvents_EventProvider :
        _DfjcaControlEvents_Event, IDisposable
    {

        // class constructor
        public _DfjcaControlEvents_EventProvider(Object connectionPointContainer)
        {
            // The cast throws InvalidCastException if the object does not implement
            // IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)connectionPointContainer;
        }

        public void Dispose()
        {
        }

        ~_DfjcaControlEvents_EventProvider()
        {
            try
            {
                // keeps two concurrent threads from entering - used other sync obj than serviceitf
                Monitor.Enter(this);

                // Stays null until Init runs, so nothing is unadvised or released before then.
                if (m_ConnectionPoint != null)
                {

                    // call unadvise on each helper

                    int count = m_aEventSinkHelpers.Count;
                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            _DfjcaControlEvents_SinkHelper eventSinkHelper = (_DfjcaControlEvents_SinkHelper)m_aEventSinkHelpers[i];
                            // The cookie identifies this helper's subscription on the connection
                            // point.
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                        }
                    }
                    // release the connection point
                    Marshal.ReleaseComObject(m_ConnectionPoint);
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

        // Initialize ConnectionPoint
        private void Init()
        {
            IConnectionPoint cp = null;

            byte[] bGUID = { 0xA7, 0x29, 0x99, 0x45, 0x0B, 0x6A, 0x21, 0x4E,
                           0x93, 0xAF, 0xA5, 0x3B, 0x86, 0x31, 0x53, 0x11
            };
            // The Guid byte constructor requires exactly 16 bytes.
            Guid gGUID = new Guid(bGUID);
            m_ConnectionPointContainer.FindConnectionPoint(ref gGUID, out cp);
            // remember the connection point

            m_ConnectionPoint = cp;

            // create the array list
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Each element is cast to _DfjcaControlEvents_SinkHelper in the finalizer, so nothing else
        /// can be stored here.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;
    }
}
