// Stand-in for AxDECRYPTAXLib.AxDeCryptAx, the Windows Forms wrapper of CFCA's "DeCryptAx" ActiveX
// control, which the drivers put on a form to open the twice-encrypted session key of a bid file with
// the USB key (vendor, can't be had here). The control is not installed on this machine, so the
// wrapper never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a
// wrapper does while it has no control, and the drivers' own error paths run. Only the members the
// drivers call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxDECRYPTAXLib
{
    public class AxDeCryptAx : AxHost
    {
        public AxDeCryptAx() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>The session key opened with the plugged key's private key.</summary>
        public virtual string GetDeCryptSK(string encryptedSK)
        {
            throw new InvalidActiveXStateException("GetDeCryptSK", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>The certificate the twice-encrypted session key was sealed to.</summary>
        public virtual string GetCertFromTwiceEncryptedSK(string encryptedSK)
        {
            throw new InvalidActiveXStateException("GetCertFromTwiceEncryptedSK", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
