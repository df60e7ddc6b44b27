#pragma warning disable 1591

namespace AxVALLEMEX_FUN_GTLib_LY
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    ///VALLEMEX_FUN_GT Class
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(true)]
    [System.Windows.Forms.AxHost.ClsidAttribute("{01419d2b-9ed5-4fb7-803f-27cc07f35384}")]
    public class AxVALLEMEX_FUN_GT : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Passes the control's class ID to AxHost, which uses it to create the COM object; it
        /// matches the GUID in ClsidAttribute above.
        /// </summary>
        public AxVALLEMEX_FUN_GT() : base("01419d2b-9ed5-4fb7-803f-27cc07f35384") { }
        /// <summary>
        /// Connection handle made by CreateSink and needed by DetachSink to disconnect; it stays
        /// null if CreateSink fails.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// Sink object handed to the control's connection point; it holds a reference back to this
        /// host.
        /// </summary>
        private AxVALLEMEX_FUN_GTEventMulticaster eventMulticaster;

        /// <summary>
        /// Typed view of the running control, shared by every public method; null before
        /// AttachInterfaces runs or if the cast there failed.
        /// </summary>
        private VALLEMEX_FUN_GTLib._DFJCA_FUN_GT ocx;

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void AttachInterfaces()
        {
            // If GetOcx throws, or the object does not implement _DFJCA_FUN_GT so the cast throws,
            // the exception is dropped and ocx stays null, so the failure shows up later as
            // InvalidActiveXStateException from a public method.
            try
            {
                this.ocx = ((VALLEMEX_FUN_GTLib._DFJCA_FUN_GT)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CreateSink()
        {
            // CreateSink depends on ocx already being set; with a null ocx, or a control without
            // this connection point, the ConnectionPointCookie constructor throws and the catch
            // leaves cookie null.
            try
            {
                this.eventMulticaster = new AxVALLEMEX_FUN_GTEventMulticaster(this);
                // Registers eventMulticaster as the receiver of calls on the _DFJCA_FUN_GTEvents
                // interface for ocx; the cookie keeps that registration so it can be undone.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(VALLEMEX_FUN_GTLib._DFJCA_FUN_GTEvents));
            }
            catch (System.Exception )
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DetachSink()
        {
            try
            {
                // When CreateSink failed, cookie is null and this call throws
                // NullReferenceException, which the catch drops, so detaching does nothing in that
                // case.
                this.cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void VALLEMEX_CloseKey()
        {
            // Same guard as in every public method below: a call made before the control is
            // attached, or after attaching failed, stops here.
            if ((this.ocx == null))
            {
                // The first argument names the member in the exception message, and MethodInvoke
                // marks the failure as a method call rather than a property get or set.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_CloseKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.VALLEMEX_CloseKey();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_DecryptDataByPrivateKey(string encdata)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_DecryptDataByPrivateKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The encdata string goes to the control as given and its string result comes back as
            // is; this wrapper does no decoding or checking of its own.
            return this.ocx.VALLEMEX_DecryptDataByPrivateKey(encdata);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_EncryptByPubkey(string cert, string orgData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_EncryptByPubkey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Arguments go to the control in the same order, cert first and orgData second.
            return this.ocx.VALLEMEX_EncryptByPubkey(cert, orgData);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_ExportUserCert(short certid)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_ExportUserCert", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // certid is a 16-bit short, so callers must narrow any int before the call; no range
            // check happens here.
            return this.ocx.VALLEMEX_ExportUserCert(certid);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetCertKeyID()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetCertKeyID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetCertKeyID();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetCertNotAfter()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetCertNotAfter", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetCertNotAfter();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetIssuerDN()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetIssuerDN", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetIssuerDN();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetKeyCN()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetKeyCN", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetKeyCN();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetKeyDevID()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetKeyDevID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetKeyDevID();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_GetKeySerial()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_GetKeySerial", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VALLEMEX_GetKeySerial();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool VALLEMEX_OpenKey()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_OpenKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The bool comes straight from the control; this wrapper neither throws nor retries on
            // a false result.
            return this.ocx.VALLEMEX_OpenKey();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool VALLEMEX_OpenKeyWithPsw(string psw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_OpenKeyWithPsw", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // psw is forwarded as an ordinary managed string with no processing.
            return this.ocx.VALLEMEX_OpenKeyWithPsw(psw);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void VALLEMEX_SetRememberPin(short time)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_SetRememberPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Any short value, including zero or a negative number, goes to the control without a
            // range check here.
            this.ocx.VALLEMEX_SetRememberPin(time);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_XSignData(string orgtxt)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_XSignData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // orgtxt goes to the control unchanged and the string it returns is passed back as is.
            return this.ocx.VALLEMEX_XSignData(orgtxt);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VALLEMEX_XSignFile(string filePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_XSignFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // filePath is passed as a plain string; the wrapper does not check that the file
            // exists or resolve the path.
            return this.ocx.VALLEMEX_XSignFile(filePath);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool VALLEMEX_XVerifySign(string signdata, string signcert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VALLEMEX_XVerifySign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Arguments go in order, signdata then signcert, and the control's bool result is
            // returned directly.
            return this.ocx.VALLEMEX_XVerifySign(signdata, signcert);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool initKey()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("initKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Uses the same guard and forwarding pattern as the VALLEMEX_ methods despite its
            // different naming style.
            return this.ocx.initKey();
        }
    }

    /// <summary>
    /// ClassInterfaceType.None stops an automatic class interface from being made, so COM sees this
    /// object only through the _DFJCA_FUN_GTEvents interface it implements.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class AxVALLEMEX_FUN_GTEventMulticaster : VALLEMEX_FUN_GTLib._DFJCA_FUN_GTEvents
    {
        /// <summary>
        /// Host that created this sink, set once in the constructor.
        /// </summary>
        private AxVALLEMEX_FUN_GT parent;

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AxVALLEMEX_FUN_GTEventMulticaster(AxVALLEMEX_FUN_GT parent)
        {
            // Stores the host passed in by CreateSink; no null check is made.
            this.parent = parent;
        }
    }
}

namespace VALLEMEX_FUN_GTLib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FHidden marks the type as hidden in type library browsers, and ClassInterfaceType.None again
    /// limits COM callers to the implemented events interface.
    /// </summary>
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class _DFJCA_FUN_GTEvents_SinkHelper : _DFJCA_FUN_GTEvents
    {
        /// <summary>Use this member to store the cookie representing the connection.</summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so only this assembly can create the helper; the constructor leaves m_dwCookie
        /// at zero until a caller stores a connection cookie in it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal _DFJCA_FUN_GTEvents_SinkHelper()
        {
        }
    }
}
#pragma warning restore 1591
