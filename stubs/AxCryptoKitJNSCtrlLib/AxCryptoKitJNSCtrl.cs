// Stand-in for AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl, the Windows Forms wrapper of the vendor's "CryptoKit" USB-key
// ActiveX control (JNS build), which the drivers create to select the key's certificates, read them,
// check the PIN, sign, verify, seal and open envelopes (vendor, can't be had here). The control is not
// installed on this machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the drivers'
// own error paths run. Only the members the drivers call; the control's CLSID is not in the first
// commit.
using System.Windows.Forms;

namespace AxCryptoKitJNSCtrlLib
{
    public class AxCryptoKitJNSCtrl : AxHost
    {
        public AxCryptoKitJNSCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual string GetDevKeyNumInfo()
        {
            throw new InvalidActiveXStateException("GetDevKeyNumInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int verifyPIN(string pin)
        {
            throw new InvalidActiveXStateException("verifyPIN", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
