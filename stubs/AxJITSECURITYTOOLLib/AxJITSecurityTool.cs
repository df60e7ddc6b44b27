// Stand-in for AxJITSECURITYTOOLLib.AxJITSecurityTool, the Windows Forms wrapper of JIT's
// "JITSecurityTool" envelope ActiveX control (vendor, can't be had here), which the JIT drivers put on
// a form to seal digital envelopes to a certificate and open them with the key's PIN. The control is
// not installed on this machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the drivers' own
// error paths run. Only the members the drivers call; the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxJITSECURITYTOOLLib
{
    public class AxJITSecurityTool : AxHost
    {
        public AxJITSecurityTool() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual void initcontrol()
        {
            throw new InvalidActiveXStateException("initcontrol", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Seals data into an envelope to the given certificate; 0 on success, the result then in getconten().</summary>
        public virtual int encEnvelop(string cert, string data)
        {
            throw new InvalidActiveXStateException("encEnvelop", ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Opens an envelope with the key's PIN; 0 on success, the result then in getconten().</summary>
        public virtual int decEnvelop(string container, string password, string envelope)
        {
            throw new InvalidActiveXStateException("decEnvelop", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string getconten()
        {
            throw new InvalidActiveXStateException("getconten", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
