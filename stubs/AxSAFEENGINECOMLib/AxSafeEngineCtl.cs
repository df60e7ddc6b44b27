// Stand-in for AxSAFEENGINECOMLib.AxSafeEngineCtl, the Windows Forms wrapper of the vendor's
// "SafeEngine" USB-key ActiveX control, which the drivers create to open a session on the key, list
// and read its certificates, sign, verify and seal SM2 envelopes (vendor, can't be had here). The
// control is not installed on this machine, so the wrapper never gets a control object: each call
// throws AxHost.InvalidActiveXStateException, as a wrapper does while it has no control, and the
// drivers' own error paths run. Only the members the drivers call; the control's CLSID is not in the
// first commit.
using System.Windows.Forms;

namespace AXSAFEENGINECOMLibStandIn
{
    internal static class NoControl
    {
        internal static AxHost.InvalidActiveXStateException For(string name)
        {
            return new AxHost.InvalidActiveXStateException(name, AxHost.ActiveXInvokeKind.MethodInvoke);
        }
    }
}

namespace AxSAFEENGINECOMLib
{
    using AXSAFEENGINECOMLibStandIn;

    public class AxSafeEngineCtl : AxHost
    {
        public AxSafeEngineCtl() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        /// <summary>The result of the last call (0: success).</summary>
        public virtual int ErrorCode
        {
            get { throw new InvalidActiveXStateException("ErrorCode", ActiveXInvokeKind.PropertyGet); }
        }

        public virtual void ESE_InitialSession(int deviceType, string deviceParam, string pin, int flag, int mode, string config, string extra)
        {
            throw NoControl.For("ESE_InitialSession");
        }

        public virtual void ESE_ClearSession()
        {
            throw NoControl.For("ESE_ClearSession");
        }

        public virtual string ESE_ListCertInPlugDevice(int type)
        {
            throw NoControl.For("ESE_ListCertInPlugDevice");
        }

        public virtual string ESE_GetCertDetail(string cert, int item)
        {
            throw NoControl.For("ESE_GetCertDetail");
        }

        public virtual string ESE_GetCertInfoByOID(string cert, string oid)
        {
            throw NoControl.For("ESE_GetCertInfoByOID");
        }

        public virtual string GetDeviceSerialNumber(int deviceType, string deviceParam)
        {
            throw NoControl.For("GetDeviceSerialNumber");
        }

        public virtual string ESE_SignData(string data, string algorithm)
        {
            throw NoControl.For("ESE_SignData");
        }

        public virtual void ESE_VerifySignData(string data, string algorithm, string cert, string signature)
        {
            throw NoControl.For("ESE_VerifySignData");
        }

        public virtual string ESE_Envelope_SM2(string data, string cipher, string keyAlgorithm, string cert)
        {
            throw NoControl.For("ESE_Envelope_SM2");
        }

        public virtual string ESE_DecodeEnvelope_SM2(string envelope)
        {
            throw NoControl.For("ESE_DecodeEnvelope_SM2");
        }
    }
}
