/*
 * Hosts an ActiveX control in Windows Forms by deriving from AxHost and forwards each public
 * method to the control's _DHNPRT COM interface. AxHost drives the life cycle. AttachInterfaces
 * casts the created control to _DHNPRT and stores it in ocx. CreateSink uses that ocx to connect
 * an event multicaster to the control's _DHNPRTEvents connection point and keeps the cookie.
 * DetachSink disconnects that cookie. Every public method first checks that ocx is set, so calls
 * made before attachment fail with a named exception rather than a null dereference.
 */
namespace AxHNPRTLib
{
    [System.ComponentModel.DesignTimeVisible(true)]
    [System.Windows.Forms.AxHost.Clsid("{9d005c93-5748-41db-97d9-0985374bde51}")]
    public class AxHNPRT : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Set by CreateSink and used by DetachSink to disconnect the sink. If CreateSink failed,
        /// it stays null, Disconnect then throws, and the catch absorbs it.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// The object handed to the connection point as the receiver of _DHNPRTEvents calls; a new
        /// one is created on each CreateSink.
        /// </summary>
        private AxHNPRTEventMulticaster eventMulticaster;

        /// <summary>
        /// The control's _DHNPRT interface, assigned only in AttachInterfaces. It stays null before
        /// that or when the cast fails, and that is the state every public method tests for.
        /// </summary>
        private HNPRTLib._DHNPRT ocx;

        public AxHNPRT()
            : base("9d005c93-5748-41db-97d9-0985374bde51")
        {
            // Registers AboutBox as the delegate AxHost invokes for its About box command, so that
            // command goes through the same null check as every other call.
            this.SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(this.AboutBox));
        }

        public virtual void AboutBox()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }

        /// <summary>
        /// AxHost calls this once the control object exists. The cast fails if GetOcx returns an
        /// object without _DHNPRT; the exception is then dropped and ocx remains null.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((HNPRTLib._DHNPRT)(this.GetOcx()));
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// Relies on ocx from AttachInterfaces. With ocx null, the cookie constructor throws, the
        /// catch absorbs it, and this host receives no events from the control.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxHNPRTEventMulticaster(this);
                // ConnectionPointCookie looks up the control's connection point for _DHNPRTEvents
                // and advises the multicaster on it; the cookie it returns is what DetachSink
                // later disconnects.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(HNPRTLib._DHNPRTEvents));
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Counterpart of CreateSink, called by AxHost when the sink is to be removed; any
        /// exception from Disconnect is swallowed.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// Like every wrapper below, it tests ocx and throws InvalidActiveXStateException carrying
        /// its own name, then returns the control's result unchanged without interpreting it.
        /// </summary>
        public virtual int FreeLib()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FreeLib", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FreeLib();
        }

        public virtual int GetErrorCode()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetErrorCode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorCode();
        }

        public virtual string GetErrorMessage()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetErrorMessage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorMessage();
        }

        /// <summary>
        /// Both arguments go to the control as given. What nInfoType and strOID select is decided
        /// by the control, not here.
        /// </summary>
        public virtual string GetSM2CertInfo(int nInfoType, string strOID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSM2CertInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSM2CertInfo(nInfoType, strOID);
        }

        public virtual int SetSM2CertChooseType(int nType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSM2CertChooseType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetSM2CertChooseType(nType);
        }

        public virtual int SM2Config(string strDevName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2Config", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Config(strDevName);
        }

        public virtual string SM2DecryptEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2DecryptEnvelop", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// The Ex variants take file paths instead of in-memory strings, and the paths are passed
        /// through without any check here that the files exist.
        /// </summary>
        public virtual int SM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2DecryptEnvelopEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        public virtual int SM2DecryptFinal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2DecryptFinal", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptFinal();
        }

        /// <summary>
        /// The wrapper holds no state between the Init and Final calls of the encrypt and decrypt
        /// pairs, so any required order between them is up to the control.
        /// </summary>
        public virtual int SM2DecryptInit()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2DecryptInit", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptInit();
        }

        public virtual string SM2EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2EncryptEnvelop", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelop(strSrcData, strCertBase64);
        }

        public virtual string SM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2EncryptEnvelopEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        public virtual int SM2EncryptFinal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2EncryptFinal", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptFinal();
        }

        public virtual int SM2EncryptInit()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2EncryptInit", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptInit();
        }

        /// <summary>
        /// All six certificate fields are forwarded exactly as given, including empty strings.
        /// </summary>
        public virtual int SM2SetCert(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2SetCert", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SetCert(strCertType, strDN, strSN, strEmail, strDNIssuer, strCertBase64);
        }

        public virtual string SM2Sign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2Sign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Sign(strDN, strSrcData);
        }

        public virtual string SM2SignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2SignEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx(strDN, strFileName, strFileNameOut);
        }

        public virtual int SM2VerifySign(string strSignedData, string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2VerifySign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifySign(strSignedData, strSrcData, strCertBase64);
        }

        public virtual int SM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SM2VerifySignEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// The pin string is passed straight to the control, and the int it returns comes back
        /// unchanged.
        /// </summary>
        public virtual int VerifyPin(string m_strPin)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifyPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyPin(m_strPin);
        }
    }
}
