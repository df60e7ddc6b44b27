// Stand-in for Axfly_OcxLib.Axfly_Ocx, the Windows Forms wrapper (aximp) of the vendor's "fly" USB-key
// ActiveX control (SOF interface), which the drivers create to read the key's certificates, check the
// PIN, sign, verify, encrypt and decrypt (vendor, can't be had here). The control is not installed on
// this machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the drivers' own
// error paths run. Only the members the drivers call.
using System.Windows.Forms;

namespace Axfly_OcxLib
{
    public class Axfly_Ocx : AxHost
    {
        public Axfly_Ocx() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual string KeyCode { get { throw Absent("KeyCode", ActiveXInvokeKind.PropertyGet); } }
        public virtual string CertSerialNumber { get { throw Absent("CertSerialNumber", ActiveXInvokeKind.PropertyGet); } }
        public virtual string CommonName { get { throw Absent("CommonName", ActiveXInvokeKind.PropertyGet); } }
        public virtual string CertValidEnd { get { throw Absent("CertValidEnd", ActiveXInvokeKind.PropertyGet); } }
        public virtual string CertIssuer { get { throw Absent("CertIssuer", ActiveXInvokeKind.PropertyGet); } }
        /// <summary>The signing certificate (Base64).</summary>
        public virtual string Cert_qm { get { throw Absent("Cert_qm", ActiveXInvokeKind.PropertyGet); } }
        /// <summary>The encryption certificate (Base64).</summary>
        public virtual string Cert_jm { get { throw Absent("Cert_jm", ActiveXInvokeKind.PropertyGet); } }
        /// <summary>The result of the last SOF_SignMessage, SOF_EncryptData or SOF_DecryptData.</summary>
        public virtual string returnValueS { get { throw Absent("returnValueS", ActiveXInvokeKind.PropertyGet); } }

        public virtual int GetCAProperty(int property, string index) { throw Absent("GetCAProperty"); }
        public virtual int SOF_CheckPin(string pin) { throw Absent("SOF_CheckPin"); }
        public virtual int SOF_SignMessage(string data) { throw Absent("SOF_SignMessage"); }
        public virtual int SOF_EncryptData(string data) { throw Absent("SOF_EncryptData"); }
        public virtual int SOF_DecryptData(string data) { throw Absent("SOF_DecryptData"); }
        public virtual int VerifySign_NoKey(string cert, string data, string signature) { throw Absent("VerifySign_NoKey"); }
        public virtual string Encrypt_NoKey(string data, string cert) { throw Absent("Encrypt_NoKey"); }

        private static InvalidActiveXStateException Absent(string name, ActiveXInvokeKind kind = ActiveXInvokeKind.MethodInvoke)
        {
            return new InvalidActiveXStateException(name, kind);
        }
    }
}
