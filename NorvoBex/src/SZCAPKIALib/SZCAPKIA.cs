/*
 * Implements COM event-provider classes for several ActiveX type libraries, each wrapping an
 * object's IConnectionPointContainer. The constructor only casts that object. Init looks up the
 * connection point for one fixed outgoing interface and creates the list that holds sink helpers.
 * Cleanup walks that list, calls Unadvise with each helper's cookie, then releases the connection
 * point. In some classes cleanup runs in a destructor and in others in a public method that
 * Dispose calls; either way it runs under a lock on the instance and ignores exceptions.
 */
using System;
using System.Runtime.InteropServices;
namespace SZCAPKIALib {
///EventProvider class _DSZCAPKIAEvents_Event.
[ComVisible(false)]
sealed class _DSZCAPKIAEvents_EventProvider : SZCAPKIALib._DSZCAPKIAEvents_Event, IDisposable {
    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    /// <summary>
    /// Null until Init stores the point found for the event interface; the cleanup code treats null
    /// as nothing to undo.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Cast from the constructor argument and used only by Init to look up the connection point.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    ///Constructor
    public _DSZCAPKIAEvents_EventProvider(object obj1) {
        // The cast queries obj1 for IConnectionPointContainer, so an object that lacks it makes
        // the constructor throw InvalidCastException and no provider is created.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    /// <summary>
    /// Runs when the garbage collector finalizes the provider; Dispose below is empty, so in this
    /// class sinks are unadvised only here.
    /// </summary>
    ~_DSZCAPKIAEvents_EventProvider() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        // The instance lock taken just above serializes cleanup with any other code that locks
        // this provider, and the finally below releases it.
        try {
            // Init stores the connection point and then creates the helper list in the same call,
            // so a non-null point also means the list exists and the loop can read it.
            if ((m_ConnectionPoint != null)) {
                // The count is read once; helpers are read by index and not removed, so the list
                // still holds them after cleanup.
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    // Entries come from the untyped ArrayList and are cast back to this library's
                    // sink helper; an entry of another type throws, the empty catch absorbs it,
                    // and the rest of the loop and the release are skipped.
                    _DSZCAPKIAEvents_SinkHelper sinkHelper = ((_DSZCAPKIAEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // Each cookie identifies one advised sink, so this call disconnects that sink
                    // only.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Released after the loop because every Unadvise call goes through this interface;
                // releasing first would leave the remaining calls on a released wrapper.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            // Exit in finally matches the Enter before try, so the lock is freed even when the
            // catch has swallowed an exception.
            System.Threading.Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Finds the connection point for this library's outgoing event interface and starts a fresh,
    /// empty helper list; the constructor does not call it, so a provider has no connection point
    /// until it runs.
    /// </summary>
    private void Init() {
        // Using an out local means the field changes only after FindConnectionPoint returns
        // normally.
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // The Guid(byte[]) constructor requires exactly sixteen bytes and throws ArgumentException
        // for any other length.
        byte[] iidBytes=new byte[]{207,131,57,175,128,211,62,71,137,97,216,29,95,71,118,198} ;//{AF3983CF-D380-473E-8961-D81D5F4776C6} 

        // FindConnectionPoint takes the interface ID by ref, so the ID has to be held in a
        // variable.
        System.Guid iidSecondary = new System.Guid(iidBytes);
        // A failing HRESULT from the container, such as when it has no connection point for this
        // interface, is raised as an exception here, before either field is assigned.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        // A new list each time Init runs; cleanup later reads m_dwCookie from each entry, so
        // entries must be this library's sink helpers.
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    ///IDisposable
    public void Dispose() {
    }
}
}

namespace JITSECURITYTOOLLib {
///EventProvider class _DJITSecurityToolEvents_Event.
[ComVisible(false)]
sealed class _DJITSecurityToolEvents_EventProvider : JITSECURITYTOOLLib._DJITSecurityToolEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Runs the cleanup in Finalize below and then calls GC.SuppressFinalize; this class
        // declares no destructor, so Dispose is where its sinks get unadvised.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        // This Finalize is an ordinary public method rather than a C# destructor, so the runtime
        // does not call it; like the destructor-based providers, it locks the instance before
        // cleanup.
        try {
            // Skipped until Init has stored a connection point, which also guarantees the helper
            // list exists.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DJITSecurityToolEvents_SinkHelper sinkHelper = ((_DJITSecurityToolEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // Unadvises one sink by the cookie kept in its helper.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Released only after the loop, since each Unadvise uses this interface.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DJITSecurityToolEvents_EventProvider(object obj1) {
        // Stores the container only; Init does the connection point lookup.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{213,129,254,29,177,86,136,67,189,20,81,237,252,137,79,6} ;//{1DFE81D5-56B1-4388-BD14-51EDFC894F06} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace JITDSIGNLib {
///EventProvider class _DJITDSignEvents_Event.
[ComVisible(false)]
sealed class _DJITDSignEvents_EventProvider : JITDSIGNLib._DJITDSignEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Same pattern: explicit cleanup through Finalize, then GC.SuppressFinalize.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        // Any exception inside, whether from a cast or from Unadvise, is discarded by the empty
        // catch, and control reaches finally with the lock still to release.
        try {
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DJITDSignEvents_SinkHelper sinkHelper = ((_DJITDSignEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // A cookie the connection point does not recognise makes Unadvise fail, which
                    // ends the loop through the catch.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DJITDSignEvents_EventProvider(object obj1) {
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // These sixteen bytes appear unchanged in the JITDSIGNLib.SELTATRO and JITDSIGNLib_JXCA
        // providers, so all three look up the same outgoing interface, each on its own container.
        byte[] iidBytes=new byte[]{214,238,229,180,59,134,218,64,171,29,141,230,208,13,131,75} ;//{B4E5EED6-863B-40DA-AB1D-8DE6D00D834B} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Throws before assigning anything if the container has no connection point for that
        // interface.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace JITDSIGNLib.SELTATRO {
///EventProvider class _DJITDSignEvents_Event.
[ComVisible(false)]
sealed class _DJITDSignEvents_EventProvider : JITDSIGNLib.SELTATRO._DJITDSignEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Cleanup for this namespace's provider runs only through Dispose or a direct call to
        // Finalize.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            // A null connection point means Init never stored one; cleanup then does nothing.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DJITDSignEvents_SinkHelper sinkHelper = ((_DJITDSignEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Release comes last so that the loop's Unadvise calls still have a live
                // interface.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DJITDSignEvents_EventProvider(object obj1) {
        // The constructor makes no COM call beyond the cast.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{214,238,229,180,59,134,218,64,171,29,141,230,208,13,131,75} ;//{B4E5EED6-863B-40DA-AB1D-8DE6D00D834B} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Same lookup as the JITDSIGNLib provider, but on this instance's container.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace JITDSIGNLib_JXCA {
///EventProvider class _DJITDSignEvents_Event.
[ComVisible(false)]
sealed class _DJITDSignEvents_EventProvider : JITDSIGNLib_JXCA._DJITDSignEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Calls the cleanup method directly; the runtime never invokes that method itself because
        // it is not a destructor.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        // Errors raised inside the try do not reach Dispose's caller, because the catch discards
        // them.
        try {
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    // Indexes the helper list without modifying it.
                    _DJITDSignEvents_SinkHelper sinkHelper = ((_DJITDSignEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DJITDSignEvents_EventProvider(object obj1) {
        // Only the container is kept; Init must run before cleanup has anything to do.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{214,238,229,180,59,134,218,64,171,29,141,230,208,13,131,75} ;//{B4E5EED6-863B-40DA-AB1D-8DE6D00D834B} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Looks up on this provider's container; if the container does not source the interface,
        // an exception leaves the fields unset.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace AXSECURITYLib {
///EventProvider class _DAXSecurityEvents_Event.
[ComVisible(false)]
sealed class _DAXSecurityEvents_EventProvider : AXSECURITYLib._DAXSecurityEvents_Event, IDisposable {
    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    /// <summary>
    /// Set by Init; the destructor checks it before touching the helper list.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    ///Constructor
    public _DAXSecurityEvents_EventProvider(object obj1) {
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    /// <summary>
    /// The collector finalizes this provider once it is unreachable; since its Dispose is empty,
    /// this destructor is where sinks are unadvised and the connection point released.
    /// </summary>
    ~_DAXSecurityEvents_EventProvider() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            // Guard for providers whose Init never stored a connection point.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DAXSecurityEvents_SinkHelper sinkHelper = ((_DAXSecurityEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Releases the wrapper only after the loop has unadvised the cookies.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // The same sixteen bytes appear in the AXSECURITYLib.JL provider, so both look up the same
        // event interface.
        byte[] iidBytes=new byte[]{235,102,68,137,71,164,109,70,136,210,147,66,174,64,186,206} ;
        System.Guid iidSecondary = new System.Guid(iidBytes);
        // A refused lookup raises an exception and leaves both fields as they were.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    ///IDisposable
    public void Dispose() {
    }
}
}

namespace AXSECURITYLib.JL {
///EventProvider class _DAXSecurityEvents_Event.
[ComVisible(false)]
sealed class _DAXSecurityEvents_EventProvider : AXSECURITYLib.JL._DAXSecurityEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Unlike the AXSECURITYLib provider, this one cleans up from Dispose through a plain
        // Finalize method and declares no destructor.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            // Only a provider with a connection point has sinks to unadvise and a wrapper to
            // release.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DAXSecurityEvents_SinkHelper sinkHelper = ((_DAXSecurityEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // A failure here jumps to the empty catch and skips the remaining cookies and
                    // the release.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DAXSecurityEvents_EventProvider(object obj1) {
        // Keeps the container for a later Init; no lookup happens at construction.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{235,102,68,137,71,164,109,70,136,210,147,66,174,64,186,206} ;
        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Looked up on this instance's own container, independent of the AXSECURITYLib provider.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace HncaCtrlLib {
///EventProvider class _DHncaCtrlEvents_Event.
[ComVisible(false)]
sealed class _DHncaCtrlEvents_EventProvider : HncaCtrlLib._DHncaCtrlEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Explicit cleanup path; this class declares no destructor.
        this.Finalize();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            // Nothing to undo until Init has stored a connection point.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DHncaCtrlEvents_SinkHelper sinkHelper = ((_DHncaCtrlEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // Disconnects the sink that the helper's cookie identifies.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DHncaCtrlEvents_EventProvider(object obj1) {
        // The cast is the only work done here; Init performs the lookup.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // The same bytes appear in the HncaCtrlLibN provider, so both target the same event
        // interface.
        byte[] iidBytes=new byte[]{255,173,12,191,211,142,56,78,173,106,135,208,35,17,168,37} ;//{BF0CADFF-8ED3-4E38-AD6A-87D02311A825} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Throws on a refused lookup, before the connection point field is assigned.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace DECRYPTAXLib {
///EventProvider class _DDeCryptAxEvents_Event.
[ComVisible(false)]
sealed class _DDeCryptAxEvents_EventProvider : DECRYPTAXLib._DDeCryptAxEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Dispose calls Finalize1 and then GC.SuppressFinalize; Finalize1 is an ordinary method
        // and no destructor is declared, so cleanup runs only when something calls it.
        this.Finalize1();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize1() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        // Finalize1 follows the same steps as the other providers' cleanup: lock, unadvise each
        // helper's cookie, release the connection point.
        try {
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DDeCryptAxEvents_SinkHelper sinkHelper = ((_DDeCryptAxEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // Each call removes one sink's registration with the connection point.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DDeCryptAxEvents_EventProvider(object obj1) {
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // These bytes are repeated in the DECRYPTAXLib.DYCA provider, so both look up one event
        // interface.
        byte[] iidBytes=new byte[]{253,174,220,251,176,55,128,70,144,89,4,4,146,112,219,170} ;//{FBDCAEFD-37B0-4680-9059-04049270DBAA} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}

namespace DECRYPTAXLib.DYCA {
///EventProvider class _DDeCryptAxEvents_Event.
[ComVisible(false)]
sealed class _DDeCryptAxEvents_EventProvider : DECRYPTAXLib.DYCA._DDeCryptAxEvents_Event, IDisposable {
    ///Destructor
    public void Dispose() {
        // Same cleanup path as the DECRYPTAXLib provider, through Finalize1.
        this.Finalize1();
        System.GC.SuppressFinalize(this);
    }

    ///Finilize
    public void Finalize1() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            // Without a stored connection point there is no helper list to walk either.
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    _DDeCryptAxEvents_SinkHelper sinkHelper = ((_DDeCryptAxEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    // Unadvise by cookie; an exception here lands in the empty catch.
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Release follows the loop so that every Unadvise still has the interface.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    ///Constructor
    public _DDeCryptAxEvents_EventProvider(object obj1) {
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{253,174,220,251,176,55,128,70,144,89,4,4,146,112,219,170} ;//{FBDCAEFD-37B0-4680-9059-04049270DBAA} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // Looks up on this instance's container; a refusal throws before the fields change.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
}
}
namespace base64ocxLib {
///EventProvider class _Dbase64ocxEvents_Event.
[ComVisible(false)]
sealed class _Dbase64ocxEvents_EventProvider : base64ocxLib._Dbase64ocxEvents_Event, IDisposable {
    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    /// <summary>
    /// Set by Init; the destructor's null check uses it to decide whether any cleanup is needed.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    ///Constructor
    public _Dbase64ocxEvents_EventProvider(object obj1) {
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    /// <summary>
    /// As with the other destructor-based providers, Dispose below does nothing, so cleanup waits
    /// for the collector to finalize the object.
    /// </summary>
    ~_Dbase64ocxEvents_EventProvider() {
        //Find all registered sinks and remove them
        System.Threading.Monitor.Enter(this);
        try {
            if ((m_ConnectionPoint != null)) {
                int cookies_size = m_aEventSinkHelpers.Count;
                int cookie_index;
                for (
                cookie_index = 0; (cookie_index < cookies_size); cookie_index = (cookie_index + 1)) {
                    // The cast fails on an entry of another type; the catch then swallows the
                    // exception and the release below is skipped.
                    _Dbase64ocxEvents_SinkHelper sinkHelper = ((_Dbase64ocxEvents_SinkHelper)(m_aEventSinkHelpers[cookie_index]));
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // The wrapper is released after the sinks are disconnected.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (System.Exception) {
        }
        finally {
            System.Threading.Monitor.Exit(this);
        }
    }

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        byte[] iidBytes=new byte[]{13,9,143,221,254,248,0,65,170,132,130,221,178,76,178,139} ;//{DD8F090D-F8FE-4100-AA84-82DDB24CB28B} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // A container without a connection point for this interface makes this call throw.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    ///IDisposable
    public void Dispose() {
    }
}
}
namespace HncaCtrlLibN {
///EventProvider class _DHncaCtrlEvents_Event.
[ComVisible(false)]
sealed class _DHncaCtrlEvents_EventProvider : HncaCtrlLibN._DHncaCtrlEvents_Event, IDisposable {
    ///set this in order to be able to operate on connection points
    private System.Collections.ArrayList m_aEventSinkHelpers;

    /// <summary>
    /// Stays null until Init runs.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

    ///Constructor
    public _DHncaCtrlEvents_EventProvider(object obj1) {
        // Stores the container for Init, which does the lookup.
        m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
    }

    private void Init() {
        System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
        // Identical to the HncaCtrlLib provider's bytes, so both look up the same event interface.
        byte[] iidBytes=new byte[]{255,173,12,191,211,142,56,78,173,106,135,208,35,17,168,37} ;//{BF0CADFF-8ED3-4E38-AD6A-87D02311A825} 

        System.Guid iidSecondary = new System.Guid(iidBytes);
        // As in the other providers, a failed lookup throws before the fields change.
        m_ConnectionPointContainer.FindConnectionPoint(ref iidSecondary, out tempConnectionPoint);
        m_ConnectionPoint = tempConnectionPoint;
        // Created after the connection point is stored, so the list exists whenever that field is
        // non-null.
        m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    ///IDisposable
    public void Dispose() {
    }
}
}
