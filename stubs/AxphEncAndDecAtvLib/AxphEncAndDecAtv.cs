// Stand-in for AxphEncAndDecAtvLib.AxphEncAndDecAtv, the Windows Forms wrapper of the vendor's
// "phEncAndDecAtv" ActiveX control (QR-code/cloud-key encryption of bid files through the vendor's
// service), which the drivers create to get a QR code, encrypt, decrypt and verify (vendor, can't be
// had here). The control is not installed on this machine, so the wrapper never gets a control
// object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no
// control, and the drivers' own error paths run. Only the members the drivers call; the control's
// CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxphEncAndDecAtvLib
{
    public class AxphEncAndDecAtv : AxHost
    {
        public AxphEncAndDecAtv() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NoControl(string name, ActiveXInvokeKind kind)
        {
            return new InvalidActiveXStateException(name, kind);
        }

        public virtual string outData { get { throw NoControl("outData", ActiveXInvokeKind.PropertyGet); } }
        public virtual string outImageData { get { throw NoControl("outImageData", ActiveXInvokeKind.PropertyGet); } }
        public virtual string outEmergencyData { get { throw NoControl("outEmergencyData", ActiveXInvokeKind.PropertyGet); } }
        public virtual string outBussId { get { throw NoControl("outBussId", ActiveXInvokeKind.PropertyGet); } }
        public virtual string outUnisCid { get { throw NoControl("outUnisCid", ActiveXInvokeKind.PropertyGet); } }

        public virtual int SOF_GetQR(string appId, string appKey, string signature, string unitName, string certSubject, int type, int flag, string data, string password, int number)
        {
            throw NoControl("SOF_GetQR", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_GetEncKeyResult(string appId, string appKey, string signature, string token, string data, string password, int number)
        {
            throw NoControl("SOF_GetEncKeyResult", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_GetDecKeyResult(string appId, string appKey, string token, string data, string password, int number)
        {
            throw NoControl("SOF_GetDecKeyResult", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_EncryptData(string appId, string appKey, string extInfo, string reserved1, string reserved2, string data, string server, int port)
        {
            throw NoControl("SOF_EncryptData", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_DecryptData(string appId, string appKey, string data, string server, int port)
        {
            throw NoControl("SOF_DecryptData", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_DecryptDataEmergency(string data, string emergencyData, string bussId, string unisCid)
        {
            throw NoControl("SOF_DecryptDataEmergency", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_VerifyToken(string token)
        {
            throw NoControl("SOF_VerifyToken", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SOF_VerifySign(string data, string certificate, string signature, int algorithm)
        {
            throw NoControl("SOF_VerifySign", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
