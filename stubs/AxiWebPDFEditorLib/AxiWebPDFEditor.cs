// Stand-in for AxiWebPDFEditorLib.AxiWebPDFEditor, the Windows Forms wrapper (aximp) of the
// iWebPDFEditor ActiveX PDF seal control, which can't be had here. The control is not installed on
// this machine, so the wrapper never gets a control object: each call to the control throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control. The events are
// raised by AxiWebPDFEditorEventMulticaster (001) through the RaiseOn* methods. The control's CLSID is
// not in the first commit.
using System;
using System.Windows.Forms;

namespace AxiWebPDFEditorLib
{
    public class AxiWebPDFEditor : AxHost
    {
        public AxiWebPDFEditor() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public event _DiWebPDFEditorEvents_SignFinishEventHandler SignFinish;
        public event _DiWebPDFEditorEvents_DeleteSignFinishEventHandler DeleteSignFinish;

        internal void RaiseOnSignFinish(object sender, _DiWebPDFEditorEvents_SignFinishEvent e) { SignFinish?.Invoke(sender, e); }
        internal void RaiseOnDeleteSignFinish(object sender, _DiWebPDFEditorEvents_DeleteSignFinishEvent e) { DeleteSignFinish?.Invoke(sender, e); }

        public virtual uint PageCount { get { throw Absent("PageCount", ActiveXInvokeKind.PropertyGet); } }
        public virtual int SealCount { get { throw Absent("SealCount", ActiveXInvokeKind.PropertyGet); } }

        public virtual bool LoadFromFile(string fileName) { throw Absent("LoadFromFile"); }
        public virtual int AddSeal(int type, int startPage, int endPage, int flag, string name, string key) { throw Absent("AddSeal"); }
        public virtual int GetSignCount() { throw Absent("GetSignCount"); }
        public virtual string GetSignImage(int type) { throw Absent("GetSignImage"); }
        public virtual string GetKeyID() { throw Absent("GetKeyID"); }

        static Exception Absent(string member, ActiveXInvokeKind kind = ActiveXInvokeKind.MethodInvoke)
        {
            return new InvalidActiveXStateException(member, kind);
        }
    }
}
