// Stand-in for AxRacloudSecCtrlLib.AxRacloudSecCtrl, the Windows Forms wrapper of the vendor's
// "RacloudSecCtrl" USB-key ActiveX control (SOF_ functions: login, export certificates, sign, verify,
// encrypt, decrypt, device information), which the drivers create (vendor, can't be had here). The
// control is not installed on this machine, so the wrapper never gets a control object: each call
// throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the
// drivers' own error paths run. Only the members the drivers call; the control's CLSID is not in the
// first commit.
using System.Windows.Forms;

namespace AxRacloudSecCtrlLib
{
    public class AxRacloudSecCtrl : AxHost
    {
        public AxRacloudSecCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NoControl(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void SOF_Reset() { throw NoControl("SOF_Reset"); }
        public virtual bool SOF_Login(string container, string pin) { throw NoControl("SOF_Login"); }
        public virtual string SOF_GetDeviceInfo() { throw NoControl("SOF_GetDeviceInfo"); }
        public virtual string SOF_ExportUserCert(string container) { throw NoControl("SOF_ExportUserCert"); }
        public virtual string SOF_ExportExChangeUserCert(string container) { throw NoControl("SOF_ExportExChangeUserCert"); }
        public virtual string SOF_GetCertInfo(string cert, int type) { throw NoControl("SOF_GetCertInfo"); }
        public virtual string SOF_SignData(string container, string data) { throw NoControl("SOF_SignData"); }
        public virtual bool SOF_VerifySignedData(string cert, string data, string signature) { throw NoControl("SOF_VerifySignedData"); }
        public virtual string SOF_PubKeyEncryptLongData(string cert, string data) { throw NoControl("SOF_PubKeyEncryptLongData"); }
        public virtual string SOF_PriKeyDecryptLongData(string container, string data) { throw NoControl("SOF_PriKeyDecryptLongData"); }
    }
}
