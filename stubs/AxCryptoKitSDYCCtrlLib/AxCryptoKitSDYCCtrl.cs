// Stand-in for AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl, the Windows Forms wrapper of the vendor's
// "CryptoKit" USB-key ActiveX control, which the drivers create to check the key's PIN and read its
// number (vendor, can't be had here). The control is not installed on this machine, so the wrapper
// never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper
// does while it has no control, and the drivers' own error paths run. Only the members the drivers
// call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxCryptoKitSDYCCtrlLib
{
    public class AxCryptoKitSDYCCtrl : AxHost
    {
        public AxCryptoKitSDYCCtrl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>Checks the key's PIN (0: right); without a control there is no key.</summary>
        public virtual int verifyPIN(string pin)
        {
            throw new InvalidActiveXStateException("verifyPIN", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>The number of the plugged key; without a control there is none.</summary>
        public virtual string GetDevKeyNumInfo()
        {
            throw new InvalidActiveXStateException("GetDevKeyNumInfo", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
