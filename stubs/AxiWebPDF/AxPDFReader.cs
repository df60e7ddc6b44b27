// Stand-in for the AxiWebPDF interop pieces that the first commit lacks: the Windows Forms wrapper
// AxPDFReader of the iWebPDF ActiveX reader/seal control (ProgID iWebPDF.PDFReader), which can't be
// had here, and its event argument classes. The control is not installed on this machine, so the
// wrapper never gets a control object: each call to the control throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control. No code reads the
// event arguments, so they carry no fields. get_HeadInformations, which answers a type of another
// library (iSignatureManage), is not here. The control's CLSID is not in the first commit.
using System;
using System.Windows.Forms;

namespace AxiWebPDF
{
    public class AxPDFReader : AxHost
    {
        public AxPDFReader() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual int SignCount { get { throw Absent("SignCount", ActiveXInvokeKind.PropertyGet); } }

        public virtual int WebOpenLocalFile(string fileName) { throw Absent("WebOpenLocalFile"); }
        public virtual bool OpenFile(string fileName, string password) { throw Absent("OpenFile"); }
        public virtual int CreateSignature(int type, string pin, int page, int flag, string name, string key) { throw Absent("CreateSignature"); }
        public virtual bool AddSignatureFromSearchType(string keyWord, int index, string pin) { throw Absent("AddSignatureFromSearchType"); }
        public virtual bool AddSignatureFromNormalType(int page, float x, float y, int type, string pin) { throw Absent("AddSignatureFromNormalType"); }
        public virtual int SignatureCount() { throw Absent("SignatureCount"); }
        public virtual int GetCurrentSignatureCount() { throw Absent("GetCurrentSignatureCount"); }
        public virtual int LoadSignature(bool all) { throw Absent("LoadSignature"); }
        public virtual string ReadSealInfo() { throw Absent("ReadSealInfo"); }
        public virtual object WebBase64Encode(string key, string text) { throw Absent("WebBase64Encode"); }
        public virtual object WebBase64Decode(string key, string text) { throw Absent("WebBase64Decode"); }
        public virtual void UnLockActiveX(string id, string key) { throw Absent("UnLockActiveX"); }
        public virtual short FX_SignPDF_AddAboutLicense(string license) { throw Absent("FX_SignPDF_AddAboutLicense"); }

        static Exception Absent(string member, ActiveXInvokeKind kind = ActiveXInvokeKind.MethodInvoke)
        {
            return new InvalidActiveXStateException(member, kind);
        }
    }

    public class IPDFReaderEvents_OnAddSignatureEvent { }
    public class IPDFReaderEvents_OnDelSignatureEvent { }
    public class IPDFReaderEvents_OnKeyPressEvent { }
    public class IPDFReaderEvents_OnMenuClickEvent { }
    public class IPDFReaderEvents_OnModSignatureEvent { }
    public class IPDFReaderEvents_OnPageNoChangeEvent { }
    public class IPDFReaderEvents_OnStatusEvent { }
    public class IPDFReaderEvents_OnToolsClickEvent { }
}
