// Stand-in for AxSecNdjzLib.AxSecNdjz, the Windows Forms wrapper of the "SecNdjz" USB-key ActiveX
// control that the GALVABEX driver hosts on a hidden form to open the key, read its certificates,
// sign, verify and encrypt (vendor, can't be had here). The control is not installed on this
// machine, so the wrapper never gets a control object: each call throws
// AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the driver's
// own error paths run. Only the members the driver calls; the control's CLSID is not in the parts.
using System.Windows.Forms;

namespace AxSecNdjzLib
{
    public class AxSecNdjz : AxHost
    {
        public AxSecNdjz() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        private static InvalidActiveXStateException NotInstalled(string name)
        {
            return new InvalidActiveXStateException(name, ActiveXInvokeKind.MethodInvoke);
        }

        public virtual bool OpenUSBKeyWithPassword(string password) { throw NotInstalled("OpenUSBKeyWithPassword"); }
        public virtual bool ReadCertFromKey() { throw NotInstalled("ReadCertFromKey"); }
        public virtual bool ReadEncryptCertFromUsbKey() { throw NotInstalled("ReadEncryptCertFromUsbKey"); }
        public virtual string GetCertData() { throw NotInstalled("GetCertData"); }
        public virtual string GetEncryptCertData() { throw NotInstalled("GetEncryptCertData"); }
        public virtual bool SignDataWithKey(string data) { throw NotInstalled("SignDataWithKey"); }
        public virtual string GetSignData() { throw NotInstalled("GetSignData"); }
        public virtual string SOF_GetCertInfo(string cert, int type) { throw NotInstalled("SOF_GetCertInfo"); }
        public virtual int SOF_VerifySignedData(string cert, string data, int length, string signature) { throw NotInstalled("SOF_VerifySignedData"); }
        public virtual string SOF_PubKeyEncryptLongData(string cert, string data) { throw NotInstalled("SOF_PubKeyEncryptLongData"); }
        public virtual string SOF_PriKeyDecryptLongData(string containerName, string data) { throw NotInstalled("SOF_PriKeyDecryptLongData"); }
        public virtual string SOF_GetDeviceInfoOnUsbKey() { throw NotInstalled("SOF_GetDeviceInfoOnUsbKey"); }
    }
}
