// Stand-in for AxRS_CertSafeLib.AxRS_CertSafe, the Windows Forms wrapper of the vendor's "RS_CertSafe"
// ActiveX control (USB-key and cloud-certificate functions answering JSON), which the drivers create
// to read certificates, sign, verify, encrypt and decrypt, locally or through the vendor's cloud
// (vendor, can't be had here). The control is not installed on this machine, so the wrapper never
// gets a control object: each call throws AxHost.InvalidActiveXStateException, as a wrapper does
// while it has no control, and the drivers' own error paths run. Only the members the drivers call;
// the control's CLSID is not in the first commit.
using System.Windows.Forms;

namespace AxRS_CertSafeLib
{
    public class AxRS_CertSafe : AxHost
    {
        public AxRS_CertSafe() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public virtual string RS_ConfigParameters(string name, string value)
        {
            throw new InvalidActiveXStateException("RS_ConfigParameters", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_GetTransid(string name)
        {
            throw new InvalidActiveXStateException("RS_GetTransid", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_GetUserList()
        {
            throw new InvalidActiveXStateException("RS_GetUserList", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CertLogin(string certSN, string pin)
        {
            throw new InvalidActiveXStateException("RS_CertLogin", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_KeyStatus(string certSN)
        {
            throw new InvalidActiveXStateException("RS_KeyStatus", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_KeyGetDeviceInfo(string certSN, string infoType)
        {
            throw new InvalidActiveXStateException("RS_KeyGetDeviceInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_GetCertBase64String(string certSN, int type)
        {
            throw new InvalidActiveXStateException("RS_GetCertBase64String", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_GetCertInfo(string cert, string infoType)
        {
            throw new InvalidActiveXStateException("RS_GetCertInfo", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_KeySignByP1(string data, string certSN)
        {
            throw new InvalidActiveXStateException("RS_KeySignByP1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_VerifySignByP1(string signature, string cert, string data)
        {
            throw new InvalidActiveXStateException("RS_VerifySignByP1", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_VerifySignByP7(string data, string signature, string flag)
        {
            throw new InvalidActiveXStateException("RS_VerifySignByP7", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_KeyEncryptDataByDigitalEnvelope(string data, string cert)
        {
            throw new InvalidActiveXStateException("RS_KeyEncryptDataByDigitalEnvelope", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_KeyDecryptDataByDigitalEnvelope(string data, string certSN)
        {
            throw new InvalidActiveXStateException("RS_KeyDecryptDataByDigitalEnvelope", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_EncryptDataBase64(string data, string cert)
        {
            throw new InvalidActiveXStateException("RS_EncryptDataBase64", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_GreateQRCode(string data, string size)
        {
            throw new InvalidActiveXStateException("RS_GreateQRCode", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudLoginAuth(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudLoginAuth", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudGetAuth(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudGetAuth", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudEncryptAuth(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudEncryptAuth", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudDevryptAuth(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudDevryptAuth", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudSealAuth(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudSealAuth", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudGetCompanyCert(string transId, string token)
        {
            throw new InvalidActiveXStateException("RS_CloudGetCompanyCert", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudGetSealList(string token)
        {
            throw new InvalidActiveXStateException("RS_CloudGetSealList", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudSignByP7(string data, string sealId, string transId, string token)
        {
            throw new InvalidActiveXStateException("RS_CloudSignByP7", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudGetSignResult(string transId)
        {
            throw new InvalidActiveXStateException("RS_CloudGetSignResult", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudEncryptData(string data, string transId, string token)
        {
            throw new InvalidActiveXStateException("RS_CloudEncryptData", ActiveXInvokeKind.MethodInvoke);
        }

        public virtual string RS_CloudDevryptData(string data, string reserved, string transId, string token)
        {
            throw new InvalidActiveXStateException("RS_CloudDevryptData", ActiveXInvokeKind.MethodInvoke);
        }
    }
}
