// Stand-in for the AxZJGGZYPDFSignatureLib interop pieces that the first commit lacks: the Windows
// Forms wrapper AxZJGGZYPDFPlugInCtrl of the ZJGGZY PDF signature plug-in control, which can't be had
// here, and its event argument classes. The control is not installed on this machine, so the wrapper
// never gets a control object: each call to the control throws AxHost.InvalidActiveXStateException,
// as a wrapper does while it has no control. No code reads the event arguments, so they carry no
// fields. The control's CLSID is not in the first commit.
using System;
using System.Windows.Forms;

namespace AxZJGGZYPDFSignatureLib
{
    public class AxZJGGZYPDFPlugInCtrl : AxHost
    {
        public AxZJGGZYPDFPlugInCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual int Ep_InitOpenApiServer(string config) { throw Absent("Ep_InitOpenApiServer"); }
        public virtual string Ep_InitCloudStamp(string p1, string p2, string p3, string p4, string certSn) { throw Absent("Ep_InitCloudStamp"); }
        public virtual void Ep_ShowToolBarButton(int button, int show) { throw Absent("Ep_ShowToolBarButton"); }
        public virtual int Ep_OpenFile(string fileName, string p2, string p3) { throw Absent("Ep_OpenFile"); }
        public virtual int Ep_AddSignatureFromKeyWord(string keyWord, int index, string pin, int p4, int p5) { throw Absent("Ep_AddSignatureFromKeyWord"); }
        public virtual int Ep_GetSignatureCount() { throw Absent("Ep_GetSignatureCount"); }

        static Exception Absent(string member)
        {
            return new InvalidActiveXStateException(member, ActiveXInvokeKind.MethodInvoke);
        }
    }

    public class _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterAddCommentEvent { }
    public class _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterDelCommentEvent { }
}
