// Stand-in for AxTZPDFViewerLib.AxTZPDFViewer, the Windows Forms wrapper (aximp) of the TZPDFViewer
// ActiveX PDF signing control, which can't be had here. The control is not installed on this
// machine, so the wrapper never gets a control object: each call to the control throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control. The events are
// raised by AxTZPDFViewerEventMulticaster (001) through the RaiseOn* methods. The control's CLSID is
// not in the first commit.
using System;
using System.Windows.Forms;

namespace AxTZPDFViewerLib
{
    public class AxTZPDFViewer : AxHost
    {
        public AxTZPDFViewer() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public event EventHandler OnTZPdfViewerLoad;
        public event EventHandler OnTZPdfOpened;
        public event EventHandler OnTZPdfSignComplete;
        public event EventHandler AfterControlReady;
        public event EventHandler AfterOpenFile;
        public event EventHandler AfterCloseFile;
        public event EventHandler AfterSignPDF;
        public event EventHandler AfterDelSignature;
        public event EventHandler AfterAddComment;
        public event EventHandler AfterDelComment;
        public event EventHandler AfterUpdateCommentInfo;

        internal void RaiseOnOnTZPdfViewerLoad(object sender, EventArgs e) { OnTZPdfViewerLoad?.Invoke(sender, e); }
        internal void RaiseOnOnTZPdfOpened(object sender, EventArgs e) { OnTZPdfOpened?.Invoke(sender, e); }
        internal void RaiseOnOnTZPdfSignComplete(object sender, EventArgs e) { OnTZPdfSignComplete?.Invoke(sender, e); }
        internal void RaiseOnAfterControlReady(object sender, EventArgs e) { AfterControlReady?.Invoke(sender, e); }
        internal void RaiseOnAfterOpenFile(object sender, EventArgs e) { AfterOpenFile?.Invoke(sender, e); }
        internal void RaiseOnAfterCloseFile(object sender, EventArgs e) { AfterCloseFile?.Invoke(sender, e); }
        internal void RaiseOnAfterSignPDF(object sender, EventArgs e) { AfterSignPDF?.Invoke(sender, e); }
        internal void RaiseOnAfterDelSignature(object sender, EventArgs e) { AfterDelSignature?.Invoke(sender, e); }
        internal void RaiseOnAfterAddComment(object sender, EventArgs e) { AfterAddComment?.Invoke(sender, e); }
        internal void RaiseOnAfterDelComment(object sender, EventArgs e) { AfterDelComment?.Invoke(sender, e); }
        internal void RaiseOnAfterUpdateCommentInfo(object sender, EventArgs e) { AfterUpdateCommentInfo?.Invoke(sender, e); }

        public virtual int WebOpenLocalFile(string fileName) { throw Absent("WebOpenLocalFile"); }
        public virtual bool OpenFile(string fileName, string password) { throw Absent("OpenFile"); }
        public virtual int CreateSignature(int type, string pin, int page, int flag, string name, string key) { throw Absent("CreateSignature"); }
        public virtual bool AddSignatureFromSearchType(string keyWord, int index, string pin) { throw Absent("AddSignatureFromSearchType"); }
        public virtual int SignatureCount() { throw Absent("SignatureCount"); }
        public virtual int GetCurrentSignatureCount() { throw Absent("GetCurrentSignatureCount"); }
        public virtual string ReadSealInfoBase64() { throw Absent("ReadSealInfoBase64"); }
        public virtual string TZGetKeyID() { throw Absent("TZGetKeyID"); }

        static Exception Absent(string member)
        {
            return new InvalidActiveXStateException(member, ActiveXInvokeKind.MethodInvoke);
        }
    }
}
