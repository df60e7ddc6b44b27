// Stand-in for AxEpH5ToolLib.AxEpH5Tool, the Windows Forms wrapper of the vendor's "EpH5Tool" seal/
// USB-key ActiveX control, which the drivers create to check the PIN and read the key's seals (vendor,
// can't be had here). The control is not installed on this machine, so the wrapper never gets a
// control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does while it
// has no control, and the drivers' own error paths run; its licence call grants nothing. Only the
// members the drivers call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxEpH5ToolLib
{
    public class AxEpH5Tool : AxHost
    {
        public AxEpH5Tool() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual int XSAddAboutLicense(string license)
        {
            throw new InvalidActiveXStateException("XSAddAboutLicense", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Checks the key's PIN (1: right).</summary>
        public virtual int CheckUserPin(int type, string pin, string reserved)
        {
            throw new InvalidActiveXStateException("CheckUserPin", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string ReadSealInfo()
        {
            throw new InvalidActiveXStateException("ReadSealInfo", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>The seal at index (a number, given as a number or as text).</summary>
        public virtual string GetSealInfo(object index)
        {
            throw new InvalidActiveXStateException("GetSealInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string GetSealInfoExt(int index, string license)
        {
            throw new InvalidActiveXStateException("GetSealInfoExt", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string ReadImgData(int index, string license)
        {
            throw new InvalidActiveXStateException("ReadImgData", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
