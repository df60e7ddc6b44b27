/*
 * Wraps a COM connection point container and tears down event subscriptions at finalization.
 * Initialize looks up the connection point for a fixed event interface ID and creates the sink
 * helper list. The finalizer unadvises each helper by its cookie and then releases the connection
 * point. While the connection point is null, the finalizer only locks and unlocks the instance.
 */
namespace ComEvents
{
  using System;
  using System.Collections;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;
  using System.Threading;
  sealed class ControlEventSink : evneNia._DfjcaControlEvents_Event, IDisposable
  {
    private ArrayList sinkHelpers;
    private IConnectionPoint connectionPoint;
    private IConnectionPointContainer connectionPointContainer;
    public ControlEventSink(object eventSource)
    {
      connectionPointContainer = (IConnectionPointContainer)eventSource;
    }
    public void Dispose()
    {
    }
    ~ControlEventSink()
    {
      try
      {
        // The lock serializes teardown with any other code that locks this same instance, and
        // every exception from the COM calls is swallowed by the empty catch.
        Monitor.Enter(this);
        if (connectionPoint != null)
        {
          int count = sinkHelpers.Count;
          int index = 0;
          if (0 < count)
          {
            do
            {
              evneNia._DfjcaControlEvents_SinkHelper sinkHelper = (evneNia._DfjcaControlEvents_SinkHelper)sinkHelpers[index];
              connectionPoint.Unadvise(sinkHelper.m_dwCookie);
              index++;
            }
            while (index < count);
          }
          Marshal.ReleaseComObject(connectionPoint);
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        Monitor.Exit(this);
      }
    }
    private void Initialize()
    {
      IConnectionPoint point = null;
      byte[] guidBytes = new byte[]{167, 41, 153, 69, 11, 106, 33, 78, 147, 175, 165, 59, 134, 49, 83, 17};
      System.Guid eventsGuid = new Guid(guidBytes);
      connectionPointContainer.FindConnectionPoint(ref eventsGuid, out point);
      connectionPoint = point;
      sinkHelpers = new System.Collections.ArrayList();
    }
  }
}
