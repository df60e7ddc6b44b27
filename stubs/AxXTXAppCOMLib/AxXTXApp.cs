// Stand-in for AxXTXAppCOMLib.AxXTXApp, the Windows Forms wrapper (aximp) of the vendor's "XTXApp"
// USB-key ActiveX control (SOF interface), which the drivers put on a hidden form to log in to the key,
// export its certificates, sign, verify, encrypt and decrypt (vendor, can't be had here). The control is
// not installed on this machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the drivers' own
// error paths run. Only the members the drivers call.
using System.Windows.Forms;

namespace AxXTXAppCOMLib
{
    public class AxXTXApp : AxHost
    {
        public AxXTXApp() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual bool SOF_LoginEx(string certId, string pin, int flag) { throw Absent("SOF_LoginEx"); }
        public virtual bool SOF_Logout(string certId) { throw Absent("SOF_Logout"); }
        public virtual string SOF_ExportUserCert(string certId) { throw Absent("SOF_ExportUserCert"); }
        public virtual string SOF_ExportExChangeUserCert(string certId) { throw Absent("SOF_ExportExChangeUserCert"); }
        public virtual string SOF_GetCertInfo(string cert, int type) { throw Absent("SOF_GetCertInfo"); }
        public virtual string SOF_SignData(string certId, string data) { throw Absent("SOF_SignData"); }
        public virtual bool SOF_VerifySignedData(string cert, string data, string signature) { throw Absent("SOF_VerifySignedData"); }
        public virtual string SOF_PubKeyEncrypt(string cert, string data) { throw Absent("SOF_PubKeyEncrypt"); }
        public virtual string SOF_PriKeyDecrypt(string certId, string data) { throw Absent("SOF_PriKeyDecrypt"); }

        private static InvalidActiveXStateException Absent(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }
    }
}
