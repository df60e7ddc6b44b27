/*
 * Connects to a COM connection point for a security control's events, and at finalization
 * unadvises every sink cookie kept in sinkHelpers. The constructor only casts the source to
 * IConnectionPointContainer, and throws if that cast fails. InitConnectionPoint must run before
 * sinks are added, because it finds the point and creates the list.
 */
namespace Security.Events {
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

internal sealed class SecurityEventSink : AXSECURITYLib._DAXSecurityEvents_Event, IDisposable {
	ArrayList sinkHelpers;
	IConnectionPoint connectionPoint = null;
	IConnectionPointContainer connectionPointContainer = null;

	public SecurityEventSink(object eventSource) {
		connectionPointContainer = (IConnectionPointContainer)eventSource;
	}

	~SecurityEventSink() {
		System.Threading.Monitor.Enter(this);

		try {
			try {
				if (connectionPoint != null) {
					int l_count = sinkHelpers.Count;

					for (int i = 0; i < l_count; i++) {
						AXSECURITYLib._DAXSecurityEvents_SinkHelper item = (AXSECURITYLib._DAXSecurityEvents_SinkHelper)sinkHelpers[i];

						connectionPoint.Unadvise(item.m_dwCookie);
					}

					Marshal.ReleaseComObject(connectionPoint);
				}
			} catch (Exception) {}
		} finally {
			System.Threading.Monitor.Exit(this);
		}
	}

	private void InitConnectionPoint() {
		IConnectionPoint l_connectionPoint = null;
		// These sixteen bytes form the interface id passed to FindConnectionPoint.
		byte[] l_guidBytes = new byte[] { 235, 102, 68, 137, 71, 164, 109, 70, 136, 210, 147, 66, 174, 64, 186, 206 };
		Guid l_guid = new Guid(l_guidBytes);
		connectionPointContainer.FindConnectionPoint(ref l_guid, out l_connectionPoint);
		connectionPoint = l_connectionPoint;
		sinkHelpers = new ArrayList();
	}
}
}
