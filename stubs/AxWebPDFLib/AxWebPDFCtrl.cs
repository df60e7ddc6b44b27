// Stand-in for the AxWebPDFLib interop pieces that the first commit lacks: the Windows Forms wrapper
// AxWebPDFCtrl of the WebPDF ActiveX seal control, which can't be had here, and its event argument
// classes. The control is not installed on this machine, so the wrapper never gets a control object:
// each call to the control throws AxHost.InvalidActiveXStateException, as a wrapper does while it has
// no control. No code reads the event arguments, so they carry no fields. The control's CLSID is not
// in the first commit.
using System;
using System.Windows.Forms;

namespace AxWebPDFLib
{
    public class AxWebPDFCtrl : AxHost
    {
        public AxWebPDFCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual string GetAllSealPicB64()
        {
            throw new InvalidActiveXStateException("GetAllSealPicB64", ActiveXInvokeKind.MethodInvoke);
        }
    }

    public class _IWebPDFCtrlEvents_OnFileOpenedEvent { }
    public class _IWebPDFCtrlEvents_OnInsertResultEvent { }
    public class _IWebPDFCtrlEvents_OnNetFileSavedEvent { }
    public class _IWebPDFCtrlEvents_OnSaveNetFileErrorEvent { }
    public class _IWebPDFCtrlEvents_OnSealDeletedEvent { }
}
