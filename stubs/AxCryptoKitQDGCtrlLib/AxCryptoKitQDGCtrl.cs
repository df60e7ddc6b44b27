// Stand-in for AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl, the Windows Forms wrapper of the vendor's "CryptoKit" USB-key
// ActiveX control (QDG build), which the drivers create to select the key's certificates, read them,
// check the PIN, sign, verify, seal and open envelopes (vendor, can't be had here). The control is not
// installed on this machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the drivers'
// own error paths run. Only the members the drivers call; the control's CLSID is not in the first
// commit.
using System.Windows.Forms;

namespace AxCryptoKitQDGCtrlLib
{
    public class AxCryptoKitQDGCtrl : AxHost
    {
        public AxCryptoKitQDGCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual int SelectCertificate(string issuer, string subject, string serial)
        {
            throw new InvalidActiveXStateException("SelectCertificate", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int SelectEncryptCertificate(string issuer, string subject, string serial)
        {
            throw new InvalidActiveXStateException("SelectEncryptCertificate", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetSignCertInfo(string item)
        {
            throw new InvalidActiveXStateException("GetSignCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetEncryptCertInfo(string item)
        {
            throw new InvalidActiveXStateException("GetEncryptCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetDevKeyNumInfo()
        {
            throw new InvalidActiveXStateException("GetDevKeyNumInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string SignMsgPKCS1(string data)
        {
            throw new InvalidActiveXStateException("SignMsgPKCS1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int VerifyMsgSignaturePKCS1(string a, string b, string c)
        {
            throw new InvalidActiveXStateException("VerifyMsgSignaturePKCS1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string EncryptMsgCMSEnvelopeEx(string data, string cert)
        {
            throw new InvalidActiveXStateException("EncryptMsgCMSEnvelopeEx", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string DecryptMsgCMSEnvelopeEx(string envelope)
        {
            throw new InvalidActiveXStateException("DecryptMsgCMSEnvelopeEx", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
