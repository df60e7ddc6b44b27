// Stand-in for the AxXSPDFComSDKEpLib interop pieces that the first commit lacks: the Windows Forms
// wrapper AxActiveX of the XSPDFComSDKEp ActiveX seal control, which can't be had here, and its event
// argument classes. The control is not installed on this machine, so the wrapper never gets a control
// object: each call to the control throws AxHost.InvalidActiveXStateException, as a wrapper does while
// it has no control. No code reads the event arguments, so they carry no fields. The control's CLSID
// is not in the first commit.
using System;
using System.Windows.Forms;

namespace AxXSPDFComSDKEpLib
{
    public class AxActiveX : AxHost
    {
        public AxActiveX() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual void UnLockActiveX(string id, string key) { throw Absent("UnLockActiveX"); }
        public virtual short FX_SignPDF_AddAboutLicense(string license) { throw Absent("FX_SignPDF_AddAboutLicense"); }
        public virtual bool OpenFile(string fileName, string password) { throw Absent("OpenFile"); }
        public virtual int XSFindTxtAddSignature2(string text, int index, string pin, int p4, int p5) { throw Absent("XSFindTxtAddSignature2"); }
        public virtual int GetCurrentSignatureCount() { throw Absent("GetCurrentSignatureCount"); }

        static Exception Absent(string member)
        {
            return new InvalidActiveXStateException(member, ActiveXInvokeKind.MethodInvoke);
        }
    }

    public class _DXSPDFComSDKEpEvents_AfterAddCommentEvent { }
    public class _DXSPDFComSDKEpEvents_AfterDeleteCommentEvent { }
    public class _DXSPDFComSDKEpEvents_AfterUpdateCommentInfoEvent { }
    public class _DXSPDFComSDKEpEvents_Ep_AfterAddCommentEvent { }
    public class _DXSPDFComSDKEpEvents_Ep_AfterDelCommentEvent { }
}
