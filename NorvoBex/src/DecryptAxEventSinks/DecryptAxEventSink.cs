/*
 * DecryptAxEventSink attaches to a COM object's event connection point and later detaches from it.
 * The constructor casts the source to IConnectionPointContainer, which throws InvalidCastException
 * for other objects. InitializeConnectionPoint looks up the point by a fixed interface GUID and
 * creates the helper list. DisconnectSinks unadvises every helper's cookie and releases the point,
 * while holding a lock on this.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DECRYPTAXLib;
namespace DecryptAxEventSinks{

internal sealed partial class DecryptAxEventSink : _DDeCryptAxEvents_Event, IDisposable
{
	private System.Collections.ArrayList sinkHelpers;

	private IConnectionPoint connectionPoint;

	private IConnectionPointContainer connectionPointContainer;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public DecryptAxEventSink(object source)
	{
		connectionPointContainer = (IConnectionPointContainer)source;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void Dispose()
	{
		DisconnectSinks();
		GC.SuppressFinalize((object)this);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void DisconnectSinks()
	{
		System.Threading.Monitor.Enter((object)this);
		try
		{
			// Both connectionPoint and sinkHelpers are set in InitializeConnectionPoint, so while
			// it has not run this call does nothing.
			if (connectionPoint != null)
			{
				int count = sinkHelpers.Count;
				for (int i = 0; i < count; i++)
				{
					_DDeCryptAxEvents_SinkHelper sinkHelper = (_DDeCryptAxEvents_SinkHelper)sinkHelpers[i];
					connectionPoint.Unadvise(sinkHelper.m_dwCookie);
				}
				Marshal.ReleaseComObject((object)connectionPoint);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			System.Threading.Monitor.Exit((object)this);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void InitializeConnectionPoint()
	{
		IConnectionPoint point = null;
		// Fixed identifier of the event interface whose connection point is requested from the
		// container.
		Guid riid = new Guid(new byte[16]
		{
			253, 174, 220, 251, 176, 55, 128, 70, 144, 89,
			4, 4, 146, 112, 219, 170
		});
		connectionPointContainer.FindConnectionPoint(ref riid, out point);
		connectionPoint = point;
		sinkHelpers = new System.Collections.ArrayList();
	}
}

}
