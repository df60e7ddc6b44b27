// Stand-in for AxOCXTOCHENLib.AxOcxToChen, the Windows Forms wrapper of the vendor's "OcxToChen"
// seal/USB-key ActiveX control that about 90 drivers create to read the key's serial number and the
// seal (vendor, can't be had here). The control is not installed on this machine, so the wrapper
// never gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper
// does while it has no control, and the drivers' own error paths run. Its licence call grants nothing.
// The control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxOCXTOCHENLib
{
    public class AxOcxToChen : AxHost
    {
        public AxOcxToChen() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>Reads a serial from the key (4: the device); without a control there is none.</summary>
        public virtual string ReadSerial(int type)
        {
            throw new InvalidActiveXStateException("ReadSerial", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual int XSAddAboutLicense(string license)
        {
            throw new InvalidActiveXStateException("XSAddAboutLicense", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string ReadSealInfo()
        {
            throw new InvalidActiveXStateException("ReadSealInfo", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Reads the seal's valid time from the key (1: the seal); without a control there is none.</summary>
        public virtual string XSReadLineTime(int type)
        {
            throw new InvalidActiveXStateException("XSReadLineTime", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
