/*
 * Wraps a COM ActiveX control, identified by a fixed CLSID, as a Windows Forms control so managed
 * code can place it on a form and call its methods. AxHost creates the COM object, then
 * AttachInterfaces casts it to the _DHncaCtrl interface and stores it in ocx. CreateSink hooks an
 * AxHncaCtrlEventMulticaster to the control's _DHncaCtrlEvents connection point, and DetachSink
 * later releases that link. Each public method is a thin pass-through: it throws
 * InvalidActiveXStateException while ocx is null, and otherwise forwards its arguments unchanged
 * and returns the control's result as is. Nothing is kept beyond ocx, the sink and its cookie, so
 * ordering rules between calls, such as paired Init and Final methods, are not enforced here.
 */
namespace AxHncaCtrlLibNYG
{
    using HncaCtrlLibNYG;

    /// <summary>
    /// DesignTimeVisible(true) lets the designer list the control. The CLSID in ClsidAttribute and
    /// the string passed to the base constructor name the same COM class and must be kept identical
    /// if either changes.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(true)]
    [System.Windows.Forms.AxHost.ClsidAttribute("{990ac2e1-4439-436a-823a-f96855361cb3}")]
    public class AxHncaCtrl : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// The base AxHost constructor takes the CLSID without braces and creates the COM instance
        /// itself. ocx stays null until AxHost calls AttachInterfaces, so a freshly constructed
        /// control rejects every wrapper call.
        /// </summary>
        public AxHncaCtrl() : base("990ac2e1-4439-436a-823a-f96855361cb3") { }
        /// <summary>
        /// Holds the event connection made in CreateSink so DetachSink can undo it. It stays null
        /// if CreateSink never ran or failed before the assignment.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// Receiver for the control's events. CreateSink builds it with a reference back to this
        /// control and hands it to the connection point.
        /// </summary>
        private AxHncaCtrlEventMulticaster eventMulticaster;

        /// <summary>
        /// Typed interface to the COM object, set only in AttachInterfaces. Every public wrapper
        /// tests it for null first, so a null value here means no method call can reach the
        /// control.
        /// </summary>
        private HncaCtrlLibNYG._DHncaCtrl ocx;

        /// <summary>
        /// Pattern shared by every wrapper below. NoInlining stops the JIT from inlining the
        /// method, so it stays its own stack frame. The null check turns a missing COM object into
        /// InvalidActiveXStateException with kind MethodInvoke, and then the call goes straight to
        /// the control. AboutBox returns nothing, so only an exception can report trouble.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void AboutBox()
        {
            // ocx is null before AttachInterfaces runs, and it stays null if that method's cast
            // failed. Calling too early therefore lands here rather than in a
            // NullReferenceException.
            if ((this.ocx == null))
            {
                // The message text is fetched from the resource string table by a numeric id. Each
                // wrapper passes its own id, which is why the numbers differ from method to
                // method.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(9582), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // No try/catch surrounds the call, so any exception raised by the COM call reaches the
            // caller unchanged; the same holds for every wrapper below.
            this.ocx.AboutBox();
        }

        /// <summary>
        /// AxHost calls this once the underlying COM object exists. GetOcx returns it as object,
        /// and the cast selects the _DHncaCtrl interface. Any exception, including an
        /// InvalidCastException when the object lacks that interface, is swallowed. ocx then stays
        /// null, and every public wrapper throws InvalidActiveXStateException instead of calling
        /// the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((HncaCtrlLibNYG._DHncaCtrl)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }

        /// <summary>
        /// Forwards strDN, then strSrcData, and returns the control's string as is. The wrapper
        /// does not check for null or empty arguments and does not inspect the result, so an empty
        /// return comes straight from the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string AttachSign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(10930), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AttachSign(strDN, strSrcData);
        }

        /// <summary>
        /// File-based counterpart to AttachSign. strDN comes first, then the input strFileName,
        /// then the output strFileNameOut. The paths are passed untouched; this wrapper opens no
        /// file and checks no path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string AttachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(10954), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AttachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Three strings go through by position: key id, old PIN, new PIN. Swapping the last two at
        /// a call site would still compile, since all three are strings. The int result comes back
        /// without interpretation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int ChangeDevicePin(string strKeyId, string strOldPin, string strNewPin)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75578), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ChangeDevicePin(strKeyId, strOldPin, strNewPin);
        }

        /// <summary>
        /// The lower-case name matches the interface member it calls. ukeyNumber and bstrPin pass
        /// straight through. The int result is returned unchanged, and no exception is raised
        /// whatever value it holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int checkAllCertPin(string ukeyNumber, string bstrPin)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75612), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.checkAllCertPin(ukeyNumber, bstrPin);
        }

        /// <summary>
        /// Takes no arguments, so the only failure that can come from the wrapper itself is the
        /// null-ocx guard. The control's int is handed back untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CheckCA()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75646), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckCA();
        }

        /// <summary>
        /// Passes strFilePath exactly as given. The wrapper does not test that the file exists;
        /// that outcome reaches the caller only through the control's int result or an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CheckFile(string strFilePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75664), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckFile(strFilePath);
        }

        /// <summary>
        /// strCertCN is forwarded unchanged. The int result is returned without being mapped to a
        /// bool or an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CheckPfxCertInIE(string strCertCN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75686), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckPfxCertInIE(strCertCN);
        }

        /// <summary>
        /// Argument order here is PIN first and DN second, the reverse of TSALoginByCert, which
        /// takes DN then PIN. Mixing them up compiles because both are strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CheckUkey(string strPIN, string strDN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75722), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckUkey(strPIN, strDN);
        }

        /// <summary>
        /// versionCompare goes straight to the control. Whatever comparison the control performs
        /// decides the int, and this wrapper does not parse or normalise the version text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CompareHCTVersion(string versionCompare)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75744), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CompareHCTVersion(versionCompare);
        }

        /// <summary>
        /// Three strings travel by position: DN, certificate in base 64, and source data.
        /// EncryptEnvelop puts the source data first and the certificate second, so the two are
        /// easy to confuse at call sites.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(10982), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateSignedEnvelop(strDN, strCertBase64, strSrcData);
        }

        /// <summary>
        /// Same leading pair as CreateSignedEnvelop, with strFileName and strFileNameOut in place
        /// of strSrcData. The returned string comes back from the control unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11024), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateSignedEnvelopEx(strDN, strCertBase64, strFileName, strFileNameOut);
        }

        /// <summary>
        /// AxHost calls this to hook up the control's events. The multicaster gets a back-reference
        /// to this control, and ConnectionPointCookie advises it on the connection point for
        /// _DHncaCtrlEvents, using ocx as the source. If either step throws, the exception is
        /// dropped and cookie is not assigned, so no events are connected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxHncaCtrlEventMulticaster(this);
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(HncaCtrlLibNYG._DHncaCtrlEvents));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// slotID, oldPIN and newPIN are passed in that order. ChangeDevicePin has the same shape
        /// but names its first argument strKeyId and calls a different control member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_ChangePIN(string slotID, string oldPIN, string newPIN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75782), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_ChangePIN(slotID, oldPIN, newPIN);
        }

        /// <summary>
        /// No inputs, so the guard and the control's int result are all there is. The capital V is
        /// part of the interface member's name, and the call binds only if the names match exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_CheckEnVironment()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75812), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_CheckEnVironment();
        }

        /// <summary>
        /// Each call makes a fresh COM call and nothing is cached. Two calls can therefore return
        /// different counts if the control's state changes in between.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_GetCertCount()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75856), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_GetCertCount();
        }

        /// <summary>
        /// slotID and the int certType are passed through. certType is not range-checked, so any
        /// int, negative ones included, reaches the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTI_GetCertData(string slotID, int certType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75892), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_GetCertData(slotID, certType);
        }

        /// <summary>
        /// Like CTI_GetCertCount, every call goes to the control, and nothing here remembers an
        /// earlier count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_GetDeviceCount()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75926), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_GetDeviceCount();
        }

        /// <summary>
        /// The slotID string is forwarded and the int comes back as is. No default slot is filled
        /// in when slotID is null or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_GetRetryCount(string slotID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75966), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_GetRetryCount(slotID);
        }

        /// <summary>
        /// Returns whatever string the control produces. Any list format or separator is defined by
        /// the control, and this wrapper does no splitting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTI_GetUkeyList()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76004), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_GetUkeyList();
        }

        /// <summary>
        /// certSN and fileName pass straight through. The string result is returned without
        /// decoding, so any encoding of the data is the control's.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTI_ReadFileFromKey(string certSN, string fileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76038), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_ReadFileFromKey(certSN, fileName);
        }

        /// <summary>
        /// Forwards slotID and returns the int status. Nothing here checks that the slot exists
        /// before the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_RegisterCert(string slotID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76080), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_RegisterCert(slotID);
        }

        /// <summary>
        /// certBase64 is handed over as text. The wrapper does not decode or validate the base 64
        /// before the control sees it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_ShowCertDetail(string certBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76116), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_ShowCertDetail(certBase64);
        }

        /// <summary>
        /// inData goes to the control untouched and its string result is returned. No text encoding
        /// is applied here, so how characters become bytes is up to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTI_SM3HashData(string inData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76156), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_SM3HashData(inData);
        }

        /// <summary>
        /// Path-based sibling of CTI_SM3HashData. Only sInFilePath is passed, and this wrapper
        /// opens no file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTI_SM3HashFile(string sInFilePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76190), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_SM3HashFile(sInFilePath);
        }

        /// <summary>
        /// Name matches the interface member it calls. slotID goes through and the int status
        /// returns unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_UngeristerCert(string slotID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76224), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_UngeristerCert(slotID);
        }

        /// <summary>
        /// slotID then checkPIN, both strings. No retry counting happens here; CTI_GetRetryCount is
        /// a separate call if the caller wants that number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_VerifyPIN(string slotID, string checkPIN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76264), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_VerifyPIN(slotID, checkPIN);
        }

        /// <summary>
        /// srcLen travels alongside srcData with no check against srcData.Length. A call with
        /// srcData "abc" and srcLen 5 reaches the control exactly as written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTI_WriteFileToKey(string certSN, string srcData, int srcLen, string fileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76294), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTI_WriteFileToKey(certSN, srcData, srcLen, fileName);
        }

        /// <summary>
        /// ukeyNumber and pinCheck are forwarded in order. checkAllCertPin has the same two-string
        /// shape but calls a different control member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTICheckUkeyPin(string ukeyNumber, string pinCheck)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76334), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTICheckUkeyPin(ukeyNumber, pinCheck);
        }

        /// <summary>
        /// One string in, one string out. The result is returned as the control produced it, and
        /// the key data is not parsed here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTIGenKeyPair(string ukeyID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76368), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIGenKeyPair(ukeyID);
        }

        /// <summary>
        /// No arguments. The list string is returned raw, so callers must parse whatever format the
        /// control uses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTIGetDevKeyIDList()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76398), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIGetDevKeyIDList();
        }

        /// <summary>
        /// ukeyID passes through. The string result is handed back without any base 64 decoding in
        /// managed code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTIGetSm2PubBase64Data(string ukeyID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76438), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIGetSm2PubBase64Data(ukeyID);
        }

        /// <summary>
        /// Three strings in the order signdata, certData, srcData. The wrapper only forwards them,
        /// so the order at the call site must match exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTIPackSM2P7SignData(string signdata, string certData, string srcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76486), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIPackSM2P7SignData(signdata, certData, srcData);
        }

        /// <summary>
        /// certSN in, string out, with nothing cached between calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTIReadGMSealData(string certSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76530), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIReadGMSealData(certSN);
        }

        /// <summary>
        /// ukeyID and sourcedata go through in that order. CTIGenKeyPair takes the same ukeyID
        /// alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string CTISM2KeyPairSign(string ukeyID, string sourcedata)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76568), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTISM2KeyPairSign(ukeyID, sourcedata);
        }

        /// <summary>
        /// ukeyNumber then pinUnlock. The int result is not turned into an exception, whatever
        /// value it holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int CTIUnlockUkeyPin(string ukeyNumber, string pinUnlock)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76606), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CTIUnlockUkeyPin(ukeyNumber, pinUnlock);
        }

        /// <summary>
        /// keyBase64, inFileName and outFileName are forwarded as given. No file is opened or
        /// checked in managed code, and the int status is returned unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DecryptAesFile(string keyBase64, string inFileName, string outFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76642), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DecryptAesFile(keyBase64, inFileName, outFileName);
        }

        /// <summary>
        /// Single string in and out. A null or empty strEnvelop is not rejected here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string DecryptEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11070), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// File form of DecryptEnvelop. It returns an int rather than a string, and strFileNameOut
        /// names the output path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11102), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// strLabelName is the only input. The int result is returned as is, so deleting a label
        /// that does not exist is reported however the control chooses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DeleteDataFromKeyByLabel(string strLabelName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76674), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DeleteDataFromKeyByLabel(strLabelName);
        }

        /// <summary>
        /// Takes randomBase64 and strEncryptDataBase64, both as strings. The wrapper leaves all
        /// decoding to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string DESCbcDecrypt(string randomBase64, string strEncryptDataBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76726), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcDecrypt(randomBase64, strEncryptDataBase64);
        }

        /// <summary>
        /// File form of DESCbcDecrypt. Its key argument is named keyBase64 rather than
        /// randomBase64, though both reach the control as plain strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DESCbcDecryptEx(string keyBase64, string inFileName, string outFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76756), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcDecryptEx(keyBase64, inFileName, outFileName);
        }

        /// <summary>
        /// Mirror of DESCbcDecrypt, with strSrcDataBase64 as the second argument. The returned
        /// string is not post-processed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string DESCbcEncrypt(string randomBase64, string strSrcDataBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76790), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcEncrypt(randomBase64, strSrcDataBase64);
        }

        /// <summary>
        /// Same three-string shape as DESCbcDecryptEx. Swapping inFileName and outFileName would
        /// not be caught here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DESCbcEncryptEx(string keyBase64, string inFileName, string outFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76820), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcEncryptEx(keyBase64, inFileName, outFileName);
        }

        /// <summary>
        /// Same signature as AttachSign but forwards to the control's DetachSign. The wrapper adds
        /// nothing beyond the null guard.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string DetachSign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11138), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DetachSign(strDN, strSrcData);
        }

        /// <summary>
        /// File form of DetachSign, shaped like AttachSignEx: DN, input file, output file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string DetachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11162), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DetachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// AxHost calls this when tearing down the event link, and Disconnect removes the sink set
        /// up in CreateSink. If CreateSink never assigned cookie, the call on null throws and is
        /// caught like any other failure, so no exception leaves this method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Six strings are forwarded by position: szURL, appcode, sourcedata, signdata, signcert,
        /// szEncoding. The wrapper makes no request itself and adds no timeout; the call blocks for
        /// as long as the control's method runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int DoPostVerify(string szURL, string appcode, string sourcedata, string signdata, string signcert, string szEncoding)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76854), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DoPostVerify(szURL, appcode, sourcedata, signdata, signcert, szEncoding);
        }

        /// <summary>
        /// Same argument order as DecryptAesFile: key, input file, output file. The int status is
        /// returned unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int EncryptAesFile(string keyBase64, string inFileName, string outFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76882), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.EncryptAesFile(keyBase64, inFileName, outFileName);
        }

        /// <summary>
        /// Source data first, certificate second. This is the reverse of the
        /// certificate-before-data layout in CreateSignedEnvelop, so call sites need care.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11190), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Input file name first, then the certificate, then the output name. CreateSignedEnvelopEx
        /// puts the certificate before both file names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11222), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// Three strings are forwarded in order: source file, destination file, then bstrEncData.
        /// The int status is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int FileDecrypt(string bstrSrcFile, string bstrDesFile, string bstrEncData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76914), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FileDecrypt(bstrSrcFile, bstrDesFile, bstrEncData);
        }

        /// <summary>
        /// Shaped like FileDecrypt, but it returns a string rather than an int, and its third
        /// argument is bstrEncCert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string FileEncrypt(string bstrSrcFile, string bstrDesFile, string bstrEncCert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76940), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FileEncrypt(bstrSrcFile, bstrDesFile, bstrEncCert);
        }

        /// <summary>
        /// size is passed unchecked, so zero or a negative value reaches the control. The string
        /// result is returned as produced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GenRandom(int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74736), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GenRandom(size);
        }

        /// <summary>
        /// Same int-in, string-out shape as GenRandom, but it calls the control's separate
        /// GenRandomEx member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GenRandomEx(int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76966), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GenRandomEx(size);
        }

        /// <summary>
        /// bstrJSON goes through as plain text. The wrapper does not parse or validate the JSON.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GenSealData(string bstrJSON)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(76992), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GenSealData(bstrJSON);
        }

        /// <summary>
        /// No inputs, string result. The lower-case first letter matches the interface member it
        /// calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string genSymmetrickey()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77018), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.genSymmetrickey();
        }

        /// <summary>
        /// Takes no arguments, so its result depends only on the control's own state. This wrapper
        /// holds none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetAttachedSignSource()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77052), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetAttachedSignSource();
        }

        /// <summary>
        /// nType is a uint, so C# callers cannot pass a negative value without a cast. strEncSeal
        /// passes through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetBmpFromSealData(string strEncSeal, uint nType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77098), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetBmpFromSealData(strEncSeal, nType);
        }

        /// <summary>
        /// The two ints come as certType, then typeID; GetCertInfoByID takes idType, then certType.
        /// The compiler cannot catch a swap between two ints.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetCertByID(string strCertID, int certType, int typeID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77138), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCertByID(strCertID, certType, typeID);
        }

        /// <summary>
        /// The int nInfoType comes before strOID. Neither is checked, and the string result is
        /// returned raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetCertInfo(int nInfoType, string strOID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11368), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCertInfo(nInfoType, strOID);
        }

        /// <summary>
        /// certID, idType, certType in that order. GetCertByID places its type-like ints the other
        /// way round.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetCertInfoByID(string certID, int idType, int certType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77164), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCertInfoByID(certID, idType, certType);
        }

        /// <summary>
        /// algType is forwarded unchecked. The list comes back as one string for the caller to
        /// split.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetCertList(int algType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11394), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCertList(algType);
        }

        /// <summary>
        /// Reads the control's error code on demand. Nothing in this wrapper records errors, so the
        /// value reflects only the control's own state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GetErrorCode()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11438), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorCode();
        }

        /// <summary>
        /// A separate COM call from GetErrorCode. The wrapper neither caches the two results nor
        /// keeps them in step.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetErrorMessage()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11466), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorMessage();
        }

        /// <summary>
        /// strDN then sInFilePath. The file path is not opened here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetFileHashByCert(string strDN, string sInFilePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77198), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetFileHashByCert(strDN, sInFilePath);
        }

        /// <summary>
        /// strCertSN in, string out. The returned text is not decoded in the wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetGMSealPicBase64FromDev(string strCertSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77236), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGMSealPicBase64FromDev(strCertSN);
        }

        /// <summary>
        /// strCertSN, strFileaddr and fileName go through in order, and the control's string comes
        /// back. No directory is created or checked in managed code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetGMSealPicFromDev(string strCertSN, string strFileaddr, string fileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77290), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGMSealPicFromDev(strCertSN, strFileaddr, fileName);
        }

        /// <summary>
        /// Forwards strDN and strSrcData. GetSM3HashByCert takes the data first and a certificate
        /// second instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetHash(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77332), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetHash(strDN, strSrcData);
        }

        /// <summary>
        /// No arguments; the version string is returned raw. CompareHCTVersion is the separate call
        /// that takes a version string as input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetHCTVersion()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77350), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetHCTVersion();
        }

        /// <summary>
        /// No inputs, string result, nothing cached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetInKeyTypeName()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77380), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetInKeyTypeName();
        }

        /// <summary>
        /// strFileDataBase64 is passed as text. No base 64 decoding or hashing happens in the
        /// wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetMD5Base64(string strFileDataBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77416), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetMD5Base64(strFileDataBase64);
        }

        /// <summary>
        /// Forwards strSealData with the int lVerifyRet, and the int is not checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSeal(string strSealData, int lVerifyRet)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77444), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSeal(strSealData, lVerifyRet);
        }

        /// <summary>
        /// strJson passes through unparsed, and the string result is returned as produced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSealData(string strJson)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77462), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSealData(strJson);
        }

        /// <summary>
        /// Same shape as GetSeal, but it calls the control's GetSealForSM2 member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSealForSM2(string strSealData, int lVerifyRet)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77488), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSealForSM2(strSealData, lVerifyRet);
        }

        /// <summary>
        /// Same one-string shape as GetSealData, but it calls a different control member,
        /// GetSealIndata.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSealIndata(string strJson)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77518), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSealIndata(strJson);
        }

        /// <summary>
        /// strCertSN in, one string out. If that string holds several entries, the caller has to
        /// split it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSealInfos(string strCertSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77548), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSealInfos(strCertSN);
        }

        /// <summary>
        /// Data first, certificate second, the reverse of GetHash's DN-then-data order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetSM3HashByCert(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77576), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSM3HashByCert(strSrcData, strCertBase64);
        }

        /// <summary>
        /// strSN is forwarded, and the string result is returned with no trimming or case changes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetUkeySerialNumberByCertSN(string strSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77612), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUkeySerialNumberByCertSN(strSN);
        }

        /// <summary>
        /// No arguments; the list comes back as one raw string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetUselist()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77670), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUselist();
        }

        /// <summary>
        /// Same no-argument, string-returning shape as GetUselist, but it calls a separate control
        /// member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetUselistX()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77694), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUselistX();
        }

        /// <summary>
        /// No inputs; returns the control's string untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GetUseMac()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77720), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUseMac();
        }

        /// <summary>
        /// Returns an int straight from the control. Wait_ForDevEvent is a different call that
        /// returns a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GetWaitForDevInfo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77742), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetWaitForDevInfo();
        }

        /// <summary>
        /// Same argument order as CreateSignedEnvelop: DN, certificate, source data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77780), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2CreateSignedEnvelop(strDN, strCertBase64, strSrcData);
        }

        /// <summary>
        /// Four strings, as in CreateSignedEnvelopEx, but it calls the control's GMSM2 member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77832), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2CreateSignedEnvelopEx(strDN, strCertBase64, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Envelope string in, string out, with no checks beforehand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2DecryptEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77888), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// File form of GMSM2DecryptEnvelop. It takes input and output file names and returns an
        /// int status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GMSM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77930), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Source data before certificate, as in EncryptEnvelop.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(77976), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Input file, certificate, output file: the same order as EncryptEnvelopEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78018), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// DN then data, the same order as AttachSign and SM2Sign.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2Sign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78064), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2Sign(strDN, strSrcData);
        }

        /// <summary>
        /// DN, input file, output file; the string result comes back raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2SignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78086), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2SignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// srcDataLen is passed alongside strSrcData and never compared with its length. A mismatch
        /// reaches the control as written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2SignEx1(string strDN, string strSrcData, int srcDataLen)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78112), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2SignEx1(strDN, strSrcData, srcDataLen);
        }

        /// <summary>
        /// Same two-string shape as GMSM2Sign; only the called control member differs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2Signhash(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78140), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2Signhash(strDN, strSrcData);
        }

        /// <summary>
        /// Same argument order as GMSM2EncryptEnvelop, but it calls the control's Soft member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2SoftEncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78170), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2SoftEncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Signature, source data, certificate in that order. The int result is returned, not
        /// converted to a bool, so callers must know which value the control uses for success.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySign(string strSignData, string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78220), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySign(strSignData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// Returns a string rather than an int, unlike GMSM2VerifySign. The envelope text passes
        /// through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string GMSM2VerifySignedEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78254), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignedEnvelop(strEnvelop);
        }

        /// <summary>
        /// File form of GMSM2VerifySignedEnvelop, returning an int status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78306), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignedEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Four strings are forwarded by position: signed data, signed-file name, file name,
        /// certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78362), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// hashAlg is an int here, while TSAGetTsa takes its hashAlg as a string. Nothing
        /// translates values between the two forms.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string HashData(int hashAlg, string hashData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74544), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HashData(hashAlg, hashData);
        }

        /// <summary>
        /// strCertSN in, string out. The long name matches the interface member exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string HNCA_ReadSealPicBase64FromKeyByCertSN(string strCertSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78400), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HNCA_ReadSealPicBase64FromKeyByCertSN(strCertSN);
        }

        /// <summary>
        /// No inputs; the wrapper only returns the control's int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int killProcess()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78478), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.killProcess();
        }

        /// <summary>
        /// strSN then pPwd, both plain strings. The wrapper keeps no reference to either after the
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string LoadSealFromKey(string strSN, string pPwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78504), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.LoadSealFromKey(strSN, pPwd);
        }

        /// <summary>
        /// isAttach is an int, not a bool. It is forwarded unchanged, so any value, not just 0 or
        /// 1, reaches the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string MakeP7Sign(string bstrSrc, string bstrCert, string bstrSign, int isAttach)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78538), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.MakeP7Sign(bstrSrc, bstrCert, bstrSign, isAttach);
        }

        /// <summary>
        /// p7Base64Encode passes straight through, and the int result is returned unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int MakePfxAndInstall(string p7Base64Encode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78562), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.MakePfxAndInstall(p7Base64Encode);
        }

        /// <summary>
        /// strCorName, strPath and the int flag go through in order; flag is not range-checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int MakeSeal(string strCorName, string strPath, int flag)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(10322), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.MakeSeal(strCorName, strPath, flag);
        }

        /// <summary>
        /// processTitleName is forwarded as a string. The wrapper does not look up any process
        /// itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int NotifyHCTFlush(string processTitleName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78600), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.NotifyHCTFlush(processTitleName);
        }

        /// <summary>
        /// oriDataLen is forwarded without being checked against oriData.Length, and type is not
        /// range-checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string P1Sign(string certID, string oriData, int oriDataLen, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78632), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.P1Sign(certID, oriData, oriDataLen, type);
        }

        /// <summary>
        /// Same four parameters as P1Sign, but it calls the control's P1SignHash member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string P1SignHash(string certID, string oriData, int oriDataLen, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78648), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.P1SignHash(certID, oriData, oriDataLen, type);
        }

        /// <summary>
        /// Two ints bracket the strings: type comes first and signType last. In P1Sign the
        /// type-like int comes last instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string P7Sign(int type, string certSN, string oriData, int signType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78672), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.P7Sign(type, certSN, oriData, signType);
        }

        /// <summary>
        /// Forwards strCertSN and strAuthCode. The int status is returned, and nothing here retries
        /// on failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int PfxCertDownLoad(string strCertSN, string strAuthCode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78688), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCertDownLoad(strCertSN, strAuthCode);
        }

        /// <summary>
        /// Adds filePath to PfxCertDownLoad's two arguments; the path is not validated here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int PfxCertDownLoadEx(string strCertSN, string strAuthCode, string filePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78722), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCertDownLoadEx(strCertSN, strAuthCode, filePath);
        }

        /// <summary>
        /// Passes strPfxCertPath through; the outcome comes back only as the int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int PfxCertInstallIE(string strPfxCertPath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78760), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCertInstallIE(strPfxCertPath);
        }

        /// <summary>
        /// The parameter named type is a string here, not an int as in other methods, and it is
        /// forwarded as text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PfxCreateP10(string type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78796), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCreateP10(type);
        }

        /// <summary>
        /// No inputs; returns the control's string as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PfxCreateRSAP10()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78824), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCreateRSAP10();
        }

        /// <summary>
        /// Calls the control's PfxGetErrorCode, a different member from GetErrorCode, through its
        /// own COM call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int PfxGetErrorCode()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78858), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxGetErrorCode();
        }

        /// <summary>
        /// Shares a name stem with PfxGetErrorCode but is a separate call. Nothing here keeps the
        /// two results consistent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PfxGetErrorMessage()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78892), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxGetErrorMessage();
        }

        /// <summary>
        /// jsonStr is forwarded unparsed, and the string result is returned raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PfxSaveCert(string jsonStr)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78932), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxSaveCert(jsonStr);
        }

        /// <summary>
        /// pfxCertPath in, int out; no file access happens in the wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int PfxTimeValidity(string pfxCertPath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78958), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxTimeValidity(pfxCertPath);
        }

        /// <summary>
        /// The int type sits between bstrCertID and bstrEnvelopeData. The two strings could still
        /// be swapped without a compile error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PriKeyDecryptData(string bstrCertID, int type, string bstrEnvelopeData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(78992), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PriKeyDecryptData(bstrCertID, type, bstrEnvelopeData);
        }

        /// <summary>
        /// Certificate string in, string out. The certificate is not parsed in managed code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PubCertToPubKey(string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79030), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PubCertToPubKey(strCertBase64);
        }

        /// <summary>
        /// bstrCert first, then bstrEncryptData, both forwarded as text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string PubKeyEncryptData(string bstrCert, string bstrEncryptData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79064), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PubKeyEncryptData(bstrCert, bstrEncryptData);
        }

        /// <summary>
        /// Takes the same label string as WriteDataToKeyByLabel, but returns a string instead of an
        /// int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadDataFromKeyByLabel(string strLabelName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79102), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadDataFromKeyByLabel(strLabelName);
        }

        /// <summary>
        /// strSN in, string out. WriteLicenceData is the matching call that takes a second
        /// argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadLicenceData(string strSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79150), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadLicenceData(strSN);
        }

        /// <summary>
        /// bstrSN then the int type. ReadSealInfo puts its int first instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadSealByType(string bstrSN, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79184), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadSealByType(bstrSN, type);
        }

        /// <summary>
        /// strSN in, string out, nothing cached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadSealData(string strSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79216), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadSealData(strSN);
        }

        /// <summary>
        /// The int type comes before certSN, the reverse of ReadSealByType's order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadSealInfo(int type, string certSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79244), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadSealInfo(type, certSN);
        }

        /// <summary>
        /// strSN in; the string result is returned without decoding.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadSealPicData(string strSN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79272), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadSealPicData(strSN);
        }

        /// <summary>
        /// Adds strSealName to ReadSealPicData's argument. WriteSealDataCAD takes the same seal
        /// name as its last argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ReadSealPicDataCad(string strSN, string strSealName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79306), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReadSealPicDataCad(strSN, strSealName);
        }

        /// <summary>
        /// Single base 64 string in, string out, with no decoding in the wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string RSADecrypt(string strEncryptDataBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79346), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RSADecrypt(strEncryptDataBase64);
        }

        /// <summary>
        /// randomBase64 then strPubKeyBase64, forwarded as given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string RSAEncrypt(string randomBase64, string strPubKeyBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79370), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RSAEncrypt(randomBase64, strPubKeyBase64);
        }

        /// <summary>
        /// Two strings, sign type then encryption type. The wrapper validates neither and keeps no
        /// copy, so any state this sets is held by the control, not here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SetAlgorithm(string strSignType, string strEncType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11542), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetAlgorithm(strSignType, strEncType);
        }

        /// <summary>
        /// Six strings are forwarded by position. With so many arguments of the same type, an
        /// out-of-order argument compiles without warning.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SetCert(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11570), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCert(strCertType, strDN, strSN, strEmail, strDNIssuer, strCertBase64);
        }

        /// <summary>
        /// nType is forwarded with no range check, and the int result is returned as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SetCertChooseType(int nType)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11588), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCertChooseType(nType);
        }

        /// <summary>
        /// The same six strings as SetCert plus a trailing strAlg; the order must match exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SetCertEx(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64, string strAlg)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74758), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCertEx(strCertType, strDN, strSN, strEmail, strDNIssuer, strCertBase64, strAlg);
        }

        /// <summary>
        /// Takes strSN where AttachSign takes strDN. Both are strings, so passing one for the other
        /// compiles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string Sign(string strSN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74780), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Sign(strSN, strSrcData);
        }

        /// <summary>
        /// strSN, input file, output file; the string result comes back raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SignEx(string strSN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74792), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignEx(strSN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// The algHash int sits between strSN and strSrcData and is forwarded unchecked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SignHash(string strSN, int algHash, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79394), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignHash(strSN, algHash, strSrcData);
        }

        /// <summary>
        /// Sends strSN and strSrcData to the control's SignSeal. VerifySeal is the separate call
        /// with the matching name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SignSeal(string strSN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79414), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignSeal(strSN, strSrcData);
        }

        /// <summary>
        /// Same shape as SignSeal but calls SignSealForSM2; VerifySealForSM2 is the call with the
        /// matching name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SignSealForSM2(string strSN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79434), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignSealForSM2(strSN, strSrcData);
        }

        /// <summary>
        /// DN then data, as in AttachSign, but it calls the control's SM2 member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2AttachSign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79466), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2AttachSign(strDN, strSrcData);
        }

        /// <summary>
        /// DN, input file, output file, mirroring AttachSignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2AttachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79496), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2AttachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// One base 64 string in, string out. SM2Encrypt is the two-argument call with the matching
        /// name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2Decrypt(string strEncryptDataBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79530), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Decrypt(strEncryptDataBase64);
        }

        /// <summary>
        /// Envelope string in and out; empty input is not rejected here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2DecryptEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74808), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// File form returning an int, with the input file first and the output second.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74846), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Same one-string shape as SM2DecryptEnvelop, but it calls the control's Ex2 member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2DecryptEnvelopEx2(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79554), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx2(strEnvelop);
        }

        /// <summary>
        /// Same two-path shape as SM2DecryptEnvelopEx, but it calls Ex3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptEnvelopEx3(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79598), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx3(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// No arguments. The wrapper does not track whether SM2DecryptInit was called first, so any
        /// ordering rule is enforced, if at all, by the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptFinal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79642), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptFinal();
        }

        /// <summary>
        /// No arguments and an int result. Nothing here prevents calling it twice.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptInit()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79676), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptInit();
        }

        /// <summary>
        /// DN then data, as in DetachSign.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2DetachSign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79708), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DetachSign(strDN, strSrcData);
        }

        /// <summary>
        /// DN, input file, output file, as in DetachSignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2DetachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79738), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DetachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// randomBase64 then strCertBase64: a certificate string here, where RSAEncrypt takes a
        /// public key string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2Encrypt(string randomBase64, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79772), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Encrypt(randomBase64, strCertBase64);
        }

        /// <summary>
        /// Source data then certificate, as in EncryptEnvelop.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74888), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Input file, certificate, output file, as in EncryptEnvelopEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74926), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// Same shape as SM2EncryptEnvelop, but it calls Ex2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx2(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79796), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx2(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Same shape as SM2EncryptEnvelopEx, but it calls Ex3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx3(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79840), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx3(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// No arguments. Nothing here checks that SM2EncryptInit ran first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2EncryptFinal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79884), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptFinal();
        }

        /// <summary>
        /// Int result only; repeated calls pass straight through.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2EncryptInit()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79918), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptInit();
        }

        /// <summary>
        /// state is an int, forwarded without being limited to 0 or 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2SetClearSecureState(int state)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79950), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SetClearSecureState(state);
        }

        /// <summary>
        /// DN then data, the same order as GMSM2Sign.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2Sign(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74968), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Sign(strDN, strSrcData);
        }

        /// <summary>
        /// DN, input file, output file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(74986), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Takes only strSrcData, with no DN, so this wrapper passes nothing that identifies a
        /// certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx2(string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(79998), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx2(strSrcData);
        }

        /// <summary>
        /// Takes only the two file names, with no DN argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx3(string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80022), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx3(strFileName, strFileNameOut);
        }

        /// <summary>
        /// PIN first, then DN, then the two file names. The wrapper does not keep the PIN string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignExForPIN(string strPIN, string strDN, string strFileName, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80046), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignExForPIN(strPIN, strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Int result. Nothing here checks that SM2SignInit came before it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2SignFinal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80080), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignFinal();
        }

        /// <summary>
        /// DN then data, the SM2Sign shape, but it calls a separate control member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignForLoginIn(string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80108), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignForLoginIn(strDN, strSrcData);
        }

        /// <summary>
        /// PIN, DN, data in that order. SM2SignExForPIN is its file form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SM2SignForPIN(string strPIN, string strDN, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80146), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignForPIN(strPIN, strDN, strSrcData);
        }

        /// <summary>
        /// strDN is the only input. The wrapper keeps no record of the call, so pairing it with
        /// SM2SignFinal is left to the caller and the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2SignInit(string strDN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80176), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignInit(strDN);
        }

        /// <summary>
        /// Signature, source data, certificate, as in GMSM2VerifySign; the int result is unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2Verify(string strSignData, string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75008), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Verify(strSignData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// One file name in, int out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyAttachedSignEx(string strFileNameAttached)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80202), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyAttachedSignEx(strFileNameAttached);
        }

        /// <summary>
        /// Signed data string in, int out, with no source data argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyAttachSign(string strSignedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80252), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyAttachSign(strSignedData);
        }

        /// <summary>
        /// Signed data, detached-file name, file name, the same shape as VerifyDetachedSignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80294), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyDetachedSignEx(strSignedData, strFileNameDetached, strFileName);
        }

        /// <summary>
        /// Signed data then source data; the int result is returned raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyDetachSign(string strSignedData, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80344), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyDetachSign(strSignedData, strSrcData);
        }

        /// <summary>
        /// Four strings, as in VerifySignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int SM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75030), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// Source data then certificate, as in EncryptEnvelop, but it calls the control's Soft
        /// member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string SoftEncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80386), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SoftEncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// No arguments; the int status is returned as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSAChecktoken()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80426), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAChecktoken();
        }

        /// <summary>
        /// A separate call from GetErrorCode and PfxGetErrorCode; each of the three reads its own
        /// member of the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSAGetLastErrorCode()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80456), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAGetLastErrorCode();
        }

        /// <summary>
        /// String partner of TSAGetLastErrorCode, fetched by its own call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string TSAGetLastErrorMsg()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80498), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAGetLastErrorMsg();
        }

        /// <summary>
        /// strTsaBase64 then the int type; type is forwarded unchecked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string TSAGetTimeStampInfo(string strTsaBase64, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80538), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAGetTimeStampInfo(strTsaBase64, type);
        }

        /// <summary>
        /// hashAlg is a string here, unlike HashData's int, and strSrc comes first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string TSAGetTsa(string strSrc, string hashAlg)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80580), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAGetTsa(strSrc, hashAlg);
        }

        /// <summary>
        /// File form of TSAGetTsa: a path replaces strSrc, and hashAlg is unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string TSAGetTsaEx(string strSrcFileAddr, string hashAlg)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80602), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAGetTsaEx(strSrcFileAddr, hashAlg);
        }

        /// <summary>
        /// strUserName and strPassword are passed on and not kept. The wrapper holds no login
        /// state, so whether a session exists is known only to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSALogin(string strUserName, string strPassword)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80628), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSALogin(strUserName, strPassword);
        }

        /// <summary>
        /// DN first, PIN second, the reverse of CheckUkey.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSALoginByCert(string strCertDN, string strPIN)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80648), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSALoginByCert(strCertDN, strPIN);
        }

        /// <summary>
        /// No arguments, and there is no local state to clear.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSALogout()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80680), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSALogout();
        }

        /// <summary>
        /// Returns nothing, so a bad URL surfaces only if the control throws. The string is not
        /// parsed or validated here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void TSASetServerUrl(string strServerUrl)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80702), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.TSASetServerUrl(strServerUrl);
        }

        /// <summary>
        /// Source, hash algorithm string and timestamp base 64 are forwarded in that order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSAVerifyTsa(string strSrc, string hashAlg, string strTsaBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80736), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAVerifyTsa(strSrc, hashAlg, strTsaBase64);
        }

        /// <summary>
        /// A file path replaces strSrc; otherwise the same as TSAVerifyTsa.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int TSAVerifyTsaEx(string strSrcFileAddr, string hashAlg, string strTsaBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80764), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TSAVerifyTsaEx(strSrcFileAddr, hashAlg, strTsaBase64);
        }

        /// <summary>
        /// Signed data in, int out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifyAttachedSign(string strSignedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11658), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyAttachedSign(strSignedData);
        }

        /// <summary>
        /// One file name in, int out, as in SM2VerifyAttachedSignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifyAttachedSignEx(string strFileNameAttached)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11698), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyAttachedSignEx(strFileNameAttached);
        }

        /// <summary>
        /// Signed data then source data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifyDetachedSign(string strSignedData, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11742), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyDetachedSign(strSignedData, strSrcData);
        }

        /// <summary>
        /// Signed data, detached file, file name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11782), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyDetachedSignEx(strSignedData, strFileNameDetached, strFileName);
        }

        /// <summary>
        /// Signed data then source data, sent to VerifySeal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifySeal(string strSignedData, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80796), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySeal(strSignedData, strSrcData);
        }

        /// <summary>
        /// Same shape as VerifySeal, but it calls VerifySealForSM2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifySealForSM2(string strSignedData, string strSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80820), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySealForSM2(strSignedData, strSrcData);
        }

        /// <summary>
        /// Signed data, source, certificate; the int result is returned raw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifySign(string strSignedData, string strSrcData, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75064), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySign(strSignedData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// Returns a string, not an int, so its result cannot be handled like VerifySign's status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string VerifySignedEnvelop(string strEnvelop)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11826), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySignedEnvelop(strEnvelop);
        }

        /// <summary>
        /// File form returning an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(11868), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySignedEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Four strings, as in GMSM2VerifySignEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(75088), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// No arguments. The call runs synchronously on the caller's thread, so if the control's
        /// method waits, the caller waits too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string Wait_ForDevEvent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80856), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Wait_ForDevEvent();
        }

        /// <summary>
        /// Label then data, both strings; the int result comes back as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int WriteDataToKeyByLabel(string strLabelName, string strData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80892), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WriteDataToKeyByLabel(strLabelName, strData);
        }

        /// <summary>
        /// strSN then strLicence. ReadLicenceData takes strSN alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int WriteLicenceData(string strSN, string strLicence)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80938), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WriteLicenceData(strSN, strLicence);
        }

        /// <summary>
        /// strSN, strSeal, then the int type. ReadSealInfo puts its type int first instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int WriteSealByType(string strSN, string strSeal, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(80974), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WriteSealByType(strSN, strSeal, type);
        }

        /// <summary>
        /// strSN then strSeal. ReadSealData takes strSN alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int WriteSealData(string strSN, string strSeal)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(81008), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WriteSealData(strSN, strSeal);
        }

        /// <summary>
        /// Adds strSealName after the seal. ReadSealPicDataCad takes the same name as its second
        /// argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int WriteSealDataCAD(string strSN, string strSeal, string strSealName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(ResourceHost.StringTable.GetString(81038), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WriteSealDataCAD(strSN, strSeal, strSealName);
        }
    }
}
