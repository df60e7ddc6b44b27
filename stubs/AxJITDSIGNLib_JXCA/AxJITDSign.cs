// Stand-in for AxJITDSIGNLib_JXCA.AxJITDSign, the Windows Forms wrapper (imported for JXCA under its
// own name) of JIT's "JITDSign" USB-key ActiveX control, which the JXCA driver hosts on its form to
// choose a certificate, read it, sign, verify and open envelopes (vendor, can't be had here). The
// control is not installed on this machine, so the wrapper never gets a control object: each call
// throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the
// driver's own error paths run. Only the members the driver calls; the CLSID is not in the parts.
using System.Windows.Forms;

namespace AxJITDSIGNLib_JXCA
{
    public class AxJITDSign : AxHost
    {
        public AxJITDSign() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NotInstalled(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        public virtual void SetCertChooseType(int type) { throw NotInstalled("SetCertChooseType"); }
        public virtual int SetCert(string certType, string a, string b, string c, string issuer, string cert) { throw NotInstalled("SetCert"); }
        public virtual string GetCertInfo(string certType, int item, string oid) { throw NotInstalled("GetCertInfo"); }
        public virtual string DetachSign(string p, string data) { throw NotInstalled("DetachSign"); }
        public virtual int VerifyDetachedSign(string signature, string data) { throw NotInstalled("VerifyDetachedSign"); }
        public virtual string EncryptEnvelop(string p, string data) { throw NotInstalled("EncryptEnvelop"); }
        public virtual int DecryptEnvelop(string envelope) { throw NotInstalled("DecryptEnvelop"); }
        public virtual string GetData() { throw NotInstalled("GetData"); }
    }
}
