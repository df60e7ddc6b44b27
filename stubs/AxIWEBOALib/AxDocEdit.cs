// Stand-in for AxIWEBOALib.AxDocEdit, the Windows Forms wrapper of the vendor's iWebOA "DocEdit"
// USB-key ActiveX control that many drivers create to check the key's PIN and read its serial
// (vendor, can't be had here). The control is not installed on this machine, so the wrapper never
// gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does
// while it has no control, and the drivers' own error paths run. Its licence call grants nothing.
// The control's CLSID is not in the first commit. Only the members most drivers call are here.
using System.Windows.Forms;

namespace AxIWEBOALib
{
    public class AxDocEdit : AxHost
    {
        public AxDocEdit() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NoControl(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        /// <summary>Checks the key's PIN through the named CSP (1 when right).</summary>
        public virtual int CheckUserPin(int keyType, string pin, string provider) { throw NoControl("CheckUserPin"); }

        /// <summary>Reads a serial from the key (4: the device).</summary>
        public virtual string ReadSerial(int type) { throw NoControl("ReadSerial"); }

        public virtual int XSAddAboutLicense(string license) { throw NoControl("XSAddAboutLicense"); }

        public virtual void WebShowInternalMsg(bool show) { throw NoControl("WebShowInternalMsg"); }

        public virtual string WebGetKeySn() { throw NoControl("WebGetKeySn"); }

        /// <summary>Chooses the key's certificate by type, serial, subject, issuer...; non-zero when found.</summary>
        public virtual int SetCert(string type, string serial, string subject, string reserved, string issuer, string other) { throw NoControl("SetCert"); }

        public virtual string GetCertInfo(string name, int kind, string reserved) { throw NoControl("GetCertInfo"); }

        public virtual string Alvorio_GetDevSN() { throw NoControl("Alvorio_GetDevSN"); }
    }
}
