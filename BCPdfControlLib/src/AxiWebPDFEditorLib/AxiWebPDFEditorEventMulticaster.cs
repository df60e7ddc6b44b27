/*
 * Receives the editor's event callbacks and passes each one to the owning AxiWebPDFEditor. Each
 * callback wraps its string argument in its matching event object and calls the parent's raise
 * method, with the parent as sender, so the parent must be set before any callback arrives.
 */
using iWebPDFEditorLib;
using System.Runtime.InteropServices;

namespace AxiWebPDFEditorLib
{
    /// <summary>
    /// With ClassInterfaceType.None, COM sees only the implemented event interface and no generated
    /// class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxiWebPDFEditorEventMulticaster : _DiWebPDFEditorEvents
    {
        private AxiWebPDFEditor parent;

        public AxiWebPDFEditorEventMulticaster(AxiWebPDFEditor parent)
        {
            this.parent = parent;
        }

        public virtual void SignFinish(string bSucceed)
        {
            _DiWebPDFEditorEvents_SignFinishEvent @event = new _DiWebPDFEditorEvents_SignFinishEvent(bSucceed);
            parent.RaiseOnSignFinish(parent, @event);
        }

        public virtual void DeleteSignFinish(string bSucceed)
        {
            _DiWebPDFEditorEvents_DeleteSignFinishEvent @event = new _DiWebPDFEditorEvents_DeleteSignFinishEvent(bSucceed);
            parent.RaiseOnDeleteSignFinish(parent, @event);
        }
    }
}
