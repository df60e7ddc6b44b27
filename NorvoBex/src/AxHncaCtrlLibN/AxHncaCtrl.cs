/*
 * Wraps a COM ActiveX control in a Windows Forms AxHost so managed code can call its signing,
 * verification, envelope, hashing, random and seal operations as ordinary methods. AxHost drives
 * the lifecycle: the constructor names the COM class, AttachInterfaces casts the created object to
 * the _DHncaCtrl interface and stores it in ocx, and CreateSink and DetachSink connect and
 * disconnect the event sink. Each public method checks ocx for null and throws
 * InvalidActiveXStateException if the control is not attached. Otherwise it forwards its arguments
 * unchanged and returns the control's result unchanged.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace AxHncaCtrlLibN
{
    /// <summary>
    /// DesignTimeVisible lets the forms designer show the control. The ClsidAttribute GUID must
    /// stay identical to the GUID passed to the base constructor, because both identify the COM
    /// class this host wraps.
    /// </summary>
    [DesignTimeVisible(true), ClsidAttribute("{990ac2e1-4439-436a-823a-f96855361cb3}")]
    public class AxHncaCtrl : AxHost
    {
        /// <summary>
        /// AxHost keeps this CLSID and creates the COM object from it later. Until AttachInterfaces
        /// runs, ocx is null, so calling any wrapper straight after construction throws
        /// InvalidActiveXStateException.
        /// </summary>
        public AxHncaCtrl() : base("990ac2e1-4439-436a-823a-f96855361cb3") { }
        /// <summary>
        /// Connection to the control's event source. It is made in CreateSink and released in
        /// DetachSink, and it stays null if CreateSink threw before assigning it.
        /// </summary>
        private ConnectionPointCookie cookie;

        /// <summary>
        /// Event sink object registered with the control's connection point. It is built with a
        /// reference to this host, and the cookie holds the registration that ties the two
        /// together.
        /// </summary>
        private AxHncaCtrlEventMulticaster eventMulticaster;

        /// <summary>
        /// Typed view of the running COM control, set only by AttachInterfaces. Every public method
        /// tests it for null before forwarding, and that is the only check this class applies to
        /// any call.
        /// </summary>
        private HncaCtrlLibN._DHncaCtrl ocx;

        /// <summary>
        /// Every public method below has the same shape. NoInlining keeps it as its own stack frame
        /// instead of letting the JIT fold it into the caller. The null check rejects calls made
        /// before the control is attached, and the call itself goes straight to the COM interface.
        /// AboutBox returns nothing, so its only effect is whatever the control does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void AboutBox()
        {
            // ocx is null before AttachInterfaces has run, and it stays null for good if the cast
            // there failed. Either way this check is what turns that state into an exception.
            if (this.ocx == null)
            {
                // The message text is fetched from StringTable by a numeric id that differs per
                // method. MethodInvoke marks the failed access as a method call rather than a
                // property get or set.
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(8938), ActiveXInvokeKind.MethodInvoke);
            }
            // Nothing here catches exceptions, so any exception raised by the interop call
            // propagates to the caller as is.
            this.ocx.AboutBox();
        }

        /// <summary>
        /// AxHost calls this after it has created the COM object. GetOcx returns that object, and
        /// the cast binds it to the _DHncaCtrl interface that all the wrappers use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AttachInterfaces()
        {
            // The empty catch absorbs a failed cast, leaving ocx null. The problem then surfaces
            // as InvalidActiveXStateException from whichever wrapper is called first, not at
            // attach time.
            try
            {
                this.ocx = (HncaCtrlLibN._DHncaCtrl)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// strDN and strSrcData pass through unchanged, and the control's string is returned as is.
        /// The wrapper does no encoding, trimming or null checking on either argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string AttachSign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10286), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AttachSign(strDN, strSrcData);
        }

        /// <summary>
        /// Same guard-and-forward shape as AttachSign with one more string argument. The path
        /// strings are not checked here, so a missing or unwritable file shows up only in what the
        /// control returns or throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string AttachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10310), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AttachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Takes no arguments, so the result depends only on the control's own state. The int is
        /// returned without interpretation or mapping to an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int CheckCA()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74890), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckCA();
        }

        /// <summary>
        /// The wrapper does not test whether strFilePath exists or is readable. Any such check is
        /// done inside the control, and the int comes back untranslated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int CheckFile(string strFilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74908), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckFile(strFilePath);
        }

        /// <summary>
        /// strCertCN is forwarded as given. The int result is not turned into an exception, so
        /// callers must test it themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int CheckPfxCertInIE(string strCertCN)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74930), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckPfxCertInIE(strCertCN);
        }

        /// <summary>
        /// strPIN and strDN go straight to the control. This class stores neither in any field,
        /// before or after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int CheckUkey(string strPIN, string strDN)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74966), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CheckUkey(strPIN, strDN);
        }

        /// <summary>
        /// Arguments go in the order DN, certificate, data. Because all three are strings, swapping
        /// strCertBase64 and strSrcData still compiles, so the caller alone keeps the order right.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10338), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateSignedEnvelop(strDN, strCertBase64, strSrcData);
        }

        /// <summary>
        /// Four strings in the order DN, certificate, input file name, output file name, all
        /// forwarded unchanged. The string result comes straight from the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10380), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateSignedEnvelopEx(strDN, strCertBase64, strFileName, strFileNameOut);
        }

        /// <summary>
        /// AxHost calls this to hook up events once the control is attached. The multicaster must
        /// exist before the cookie, because the cookie constructor registers it with the control's
        /// connection point for _DHncaCtrlEvents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateSink()
        {
            // The cookie constructor throws if ocx is null or the control has no matching
            // connection point. The catch swallows that, so method calls still work but no events
            // arrive and cookie stays unset.
            try
            {
                this.eventMulticaster = new AxHncaCtrlEventMulticaster(this);
                // The typeof argument selects which connection point on the control the
                // multicaster is attached to.
                this.cookie = new ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(HncaCtrlLibN._DHncaCtrlEvents));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// String in, string out. This wrapper adds no status of its own, so a failed decryption
        /// can only be seen in what the control returns or throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string DecryptEnvelop(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10426), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// Unlike DecryptEnvelop this returns an int instead of a string. The value is forwarded
        /// untranslated from the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10458), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Both arguments are passed as strings. The wrapper does no Base64 decoding or length
        /// checking, so any format rule is enforced only by the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string DESCbcDecrypt(string randomBase64, string strEncryptDataBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74988), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcDecrypt(randomBase64, strEncryptDataBase64);
        }

        /// <summary>
        /// Same two-string shape as DESCbcDecrypt. No key or data is held in this class between an
        /// encrypt call and a later decrypt call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string DESCbcEncrypt(string randomBase64, string strSrcDataBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75018), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DESCbcEncrypt(randomBase64, strSrcDataBase64);
        }

        /// <summary>
        /// Same argument types as AttachSign. The wrapper treats both alike, so which one runs is
        /// decided only by which method the caller picks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string DetachSign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10494), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DetachSign(strDN, strSrcData);
        }

        /// <summary>
        /// Three-string form of DetachSign. It is forwarded without any check on the file-name
        /// arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string DetachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10518), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DetachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// AxHost calls this when the control is being torn down, to undo what CreateSink set up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DetachSink()
        {
            // Disconnect releases the event registration. If CreateSink never assigned cookie, the
            // call throws. The empty catch absorbs that and any COM error during disconnect, so
            // this method never stops teardown.
            try
            {
                this.cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order here is data then certificate, the reverse of CreateSignedEnvelop's
        /// certificate then data. Both are plain strings, so a swap is not caught at compile time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10546), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Takes the input file first, the certificate second and the output file third, and
        /// returns the control's string untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10578), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// size is handed over as is. Zero, negative or very large values are not rejected here and
        /// reach the control unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GenRandom(int size)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74048), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GenRandom(size);
        }

        /// <summary>
        /// Same int-in, string-out shape as GenRandom, with its own message id. The wrapper does
        /// not relate the two methods in any way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GenRandomEx(int size)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75048), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GenRandomEx(size);
        }

        /// <summary>
        /// Takes no input, so its result depends on state held inside the control rather than on
        /// anything passed here. This class keeps none of that state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetAttachedSignSource()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75074), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetAttachedSignSource();
        }

        /// <summary>
        /// nType is a uint, so negative values cannot be passed at all. Any other range rule is
        /// left to the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetBmpFromSealData(string strEncSeal, uint nType)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75120), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetBmpFromSealData(strEncSeal, nType);
        }

        /// <summary>
        /// Both the numeric selector and strOID pass through unchecked. The wrapper defines no set
        /// of valid nInfoType values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetCertInfo(int nInfoType, string strOID)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10724), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCertInfo(nInfoType, strOID);
        }

        /// <summary>
        /// This class records no errors of its own, so the value comes entirely from the control.
        /// An exception thrown by a wrapper does not change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetErrorCode()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10794), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorCode();
        }

        /// <summary>
        /// Companion to GetErrorCode with a string result. Neither call clears or caches anything
        /// on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetErrorMessage()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10822), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorMessage();
        }

        /// <summary>
        /// Forwards one serial string and returns the control's string. Nothing is written to disk
        /// or decoded by this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetGMSealPicBase64FromDev(string strCertSN)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75160), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGMSealPicBase64FromDev(strCertSN);
        }

        /// <summary>
        /// The three strings are forwarded in order. strFileaddr and fileName are passed separately
        /// rather than joined here, so any combining of the two happens in the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetGMSealPicFromDev(string strCertSN, string strFileaddr, string fileName)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75214), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGMSealPicFromDev(strCertSN, strFileaddr, fileName);
        }

        /// <summary>
        /// Both strings are forwarded. No hashing is done in managed code, so the digest algorithm
        /// is whatever the control uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetHash(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75256), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetHash(strDN, strSrcData);
        }

        /// <summary>
        /// The input string is passed without decoding. MD5 is not computed in managed code, and
        /// the returned string is the control's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetMD5Base64(string strFileDataBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75274), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetMD5Base64(strFileDataBase64);
        }

        /// <summary>
        /// lVerifyRet is an int passed through unchanged. This class does not derive it from any
        /// earlier call, so the caller must supply it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSeal(string strSealData, int lVerifyRet)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75302), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSeal(strSealData, lVerifyRet);
        }

        /// <summary>
        /// Same (string, int) shape as GetSeal. The two methods differ only in which control method
        /// they reach.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSealForSM2(string strSealData, int lVerifyRet)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75320), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetSealForSM2(strSealData, lVerifyRet);
        }

        /// <summary>
        /// No arguments. It returns whatever string the control produces, with no parsing on the
        /// managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetUselist()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75350), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUselist();
        }

        /// <summary>
        /// Parameter order matches CreateSignedEnvelop: DN, certificate, data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData)
        {
            if (this.ocx == null)
            {
                // As in every wrapper, the message id is specific to this method but the exception
                // type and invoke kind are the same.
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75374), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2CreateSignedEnvelop(strDN, strCertBase64, strSrcData);
        }

        /// <summary>
        /// Four strings in the same order as CreateSignedEnvelopEx. They are forwarded without path
        /// checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75426), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2CreateSignedEnvelopEx(strDN, strCertBase64, strFileName, strFileNameOut);
        }

        /// <summary>
        /// String in, string out like DecryptEnvelop, but routed to a different control method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2DecryptEnvelop(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75482), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// Returns an int, as DecryptEnvelopEx does. The file names are not validated before the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GMSM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75524), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Data first and certificate second, matching EncryptEnvelop rather than the
        /// signed-envelope methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75570), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Input file, certificate, output file, the same order as EncryptEnvelopEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75612), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// Two strings are forwarded, and the string result comes unchanged from the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2Sign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75658), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2Sign(strDN, strSrcData);
        }

        /// <summary>
        /// Three-string form of GMSM2Sign with the same guard.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2SignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75680), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2SignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Takes signature, source data and certificate in that order and returns the control's int
        /// without turning a failed verification into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySign(string strSignData, string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75706), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySign(strSignData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// Returns a string, unlike GMSM2VerifySign, which returns an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GMSM2VerifySignedEnvelop(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75740), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignedEnvelop(strEnvelop);
        }

        /// <summary>
        /// Two file-name strings in, an int out, forwarded without checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75792), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignedEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Four strings forwarded in order: signed data, signed file name, file name, certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GMSM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75848), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GMSM2VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// pPwd is forwarded with strSN and is not stored anywhere in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string LoadSealFromKey(string strSN, string pPwd)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75886), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.LoadSealFromKey(strSN, pPwd);
        }

        /// <summary>
        /// flag is an int passed through as is. The wrapper gives no meaning to its values and does
        /// not range-check it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int MakeSeal(string strCorName, string strPath, int flag)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(9678), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.MakeSeal(strCorName, strPath, flag);
        }

        /// <summary>
        /// strAuthCode goes to the control unchanged alongside strCertSN. The int result is not
        /// checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int PfxCertDownLoad(string strCertSN, string strAuthCode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75920), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PfxCertDownLoad(strCertSN, strAuthCode);
        }

        /// <summary>
        /// One string in, one out. No certificate parsing happens in managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string PubCertToPubKey(string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75954), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PubCertToPubKey(strCertBase64);
        }

        /// <summary>
        /// Takes a single string and returns the control's string. No key is held on the managed
        /// side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string RSADecrypt(string strEncryptDataBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(75988), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RSADecrypt(strEncryptDataBase64);
        }

        /// <summary>
        /// randomBase64 comes first and the key second. Both are strings, so swapping them is not
        /// caught by the compiler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string RSAEncrypt(string randomBase64, string strPubKeyBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76012), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RSAEncrypt(randomBase64, strPubKeyBase64);
        }

        /// <summary>
        /// Passes both settings to the control and returns its int. This class keeps no copy, so
        /// any effect on later calls lives in the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SetAlgorithm(string strSignType, string strEncType)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10898), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetAlgorithm(strSignType, strEncType);
        }

        /// <summary>
        /// Six strings are forwarded in a fixed order. All share one type, so a misordered call
        /// compiles without complaint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SetCert(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10926), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCert(strCertType, strDN, strSN, strEmail, strDNIssuer, strCertBase64);
        }

        /// <summary>
        /// nType is passed through as an int. As with SetAlgorithm, nothing is remembered on the
        /// managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SetCertChooseType(int nType)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(10944), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCertChooseType(nType);
        }

        /// <summary>
        /// Same six arguments as SetCert, plus strAlg at the end, forwarded in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SetCertEx(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64, string strAlg)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74070), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetCertEx(strCertType, strDN, strSN, strEmail, strDNIssuer, strCertBase64, strAlg);
        }

        /// <summary>
        /// The first argument here is named strSN where several other signing methods take strDN.
        /// The wrapper forwards it without interpretation either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string Sign(string strSN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74092), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Sign(strSN, strSrcData);
        }

        /// <summary>
        /// Three-string form of Sign, forwarded without checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SignEx(string strSN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74104), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignEx(strSN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Same (strSN, strSrcData) shape as Sign, but reaches a different control method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SignSeal(string strSN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76036), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignSeal(strSN, strSrcData);
        }

        /// <summary>
        /// Same shape as SignSeal. Only the target control method differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SignSealForSM2(string strSN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76056), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SignSealForSM2(strSN, strSrcData);
        }

        /// <summary>
        /// Forwards strDN and strSrcData and returns the control's string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2AttachSign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76088), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2AttachSign(strDN, strSrcData);
        }

        /// <summary>
        /// Three-string form of SM2AttachSign.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2AttachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76118), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2AttachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// One string in, one out. There is no decoding or key handling in managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2Decrypt(string strEncryptDataBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76152), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Decrypt(strEncryptDataBase64);
        }

        /// <summary>
        /// String in, string out. It is forwarded the same way as DecryptEnvelop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2DecryptEnvelop(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74120), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelop(strEnvelop);
        }

        /// <summary>
        /// Two file-name strings in, an int out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74158), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Takes one string, like SM2DecryptEnvelop, but calls a separate control method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2DecryptEnvelopEx2(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76176), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx2(strEnvelop);
        }

        /// <summary>
        /// Two file-name strings in, an int out, like SM2DecryptEnvelopEx but routed separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptEnvelopEx3(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76220), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptEnvelopEx3(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// The wrapper keeps no session state between SM2DecryptInit and SM2DecryptFinal. Any
        /// required order between them is enforced only by the control, and calling this first is
        /// not stopped here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptFinal()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76264), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptFinal();
        }

        /// <summary>
        /// Takes no arguments and returns the control's int. Nothing is recorded here to show that
        /// an init has happened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2DecryptInit()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76298), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DecryptInit();
        }

        /// <summary>
        /// Forwards strDN and strSrcData unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2DetachSign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76330), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DetachSign(strDN, strSrcData);
        }

        /// <summary>
        /// Three-string form of SM2DetachSign.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2DetachSignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76360), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2DetachSignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// randomBase64 first, certificate second. Both are forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2Encrypt(string randomBase64, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76394), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Encrypt(randomBase64, strCertBase64);
        }

        /// <summary>
        /// Data then certificate, the same order as EncryptEnvelop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelop(string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74200), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelop(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Input file, certificate, output file, forwarded in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74238), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// Same two-string shape as SM2EncryptEnvelop, but reaches a different control method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx2(string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76418), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx2(strSrcData, strCertBase64);
        }

        /// <summary>
        /// Same three-string order as SM2EncryptEnvelopEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2EncryptEnvelopEx3(string strFileName, string strCertBase64, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76462), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptEnvelopEx3(strFileName, strCertBase64, strFileNameOut);
        }

        /// <summary>
        /// The init/final pairing for encryption is not tracked in this class, so nothing stops
        /// this being called without a prior SM2EncryptInit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2EncryptFinal()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76506), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptFinal();
        }

        /// <summary>
        /// Takes no arguments and returns the control's int. No flag is set on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2EncryptInit()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76540), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2EncryptInit();
        }

        /// <summary>
        /// Forwards strDN and strSrcData and returns the control's string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2Sign(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74280), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Sign(strDN, strSrcData);
        }

        /// <summary>
        /// Three-string form of SM2Sign.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx(string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74298), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx(strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Takes only the data, with no DN argument. Which certificate is used is decided inside
        /// the control, not here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx2(string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76572), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx2(strSrcData);
        }

        /// <summary>
        /// File-name pair only, with no DN, like SM2SignEx2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignEx3(string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76596), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignEx3(strFileName, strFileNameOut);
        }

        /// <summary>
        /// strPIN is forwarded with the DN and file names and is not kept by this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignExForPIN(string strPIN, string strDN, string strFileName, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76620), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignExForPIN(strPIN, strDN, strFileName, strFileNameOut);
        }

        /// <summary>
        /// Paired by name with SM2SignInit. This class keeps no state linking the two calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2SignFinal()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76654), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignFinal();
        }

        /// <summary>
        /// Forwards strDN and strSrcData and returns the control's string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignForLoginIn(string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76682), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignForLoginIn(strDN, strSrcData);
        }

        /// <summary>
        /// strPIN goes first, then DN, then data. All are strings, so the order is not checked by
        /// the compiler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string SM2SignForPIN(string strPIN, string strDN, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76720), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignForPIN(strPIN, strDN, strSrcData);
        }

        /// <summary>
        /// strDN is the only input. This class stores nothing, so any selection it makes is held by
        /// the control until SM2SignFinal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2SignInit(string strDN)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76750), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2SignInit(strDN);
        }

        /// <summary>
        /// Signature, source data, certificate in that order. The int result is returned
        /// untranslated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2Verify(string strSignData, string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74320), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2Verify(strSignData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// One file name in, an int out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyAttachedSignEx(string strFileNameAttached)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76776), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyAttachedSignEx(strFileNameAttached);
        }

        /// <summary>
        /// Takes only the signed data and returns the control's int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyAttachSign(string strSignedData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76826), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyAttachSign(strSignedData);
        }

        /// <summary>
        /// Signed data, detached file name and file name, forwarded in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76868), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyDetachedSignEx(strSignedData, strFileNameDetached, strFileName);
        }

        /// <summary>
        /// Signed data then source data. A failed check is reported only by the returned int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2VerifyDetachSign(string strSignedData, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76918), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifyDetachSign(strSignedData, strSrcData);
        }

        /// <summary>
        /// Four strings in the same order as GMSM2VerifySignEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74342), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SM2VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }

        /// <summary>
        /// Takes only the signed data. The int is not converted to a bool or an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifyAttachedSign(string strSignedData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11014), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyAttachedSign(strSignedData);
        }

        /// <summary>
        /// One file name in, an int out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifyAttachedSignEx(string strFileNameAttached)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11054), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyAttachedSignEx(strFileNameAttached);
        }

        /// <summary>
        /// Signed data then source data, forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifyDetachedSign(string strSignedData, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11098), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyDetachedSign(strSignedData, strSrcData);
        }

        /// <summary>
        /// Same three-string order as SM2VerifyDetachedSignEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11138), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifyDetachedSignEx(strSignedData, strFileNameDetached, strFileName);
        }

        /// <summary>
        /// Same two-string shape as VerifyDetachedSign, but reaches the control's seal check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifySeal(string strSignedData, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76960), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySeal(strSignedData, strSrcData);
        }

        /// <summary>
        /// Same shape as VerifySeal. Only the target control method differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifySealForSM2(string strSignedData, string strSrcData)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(76984), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySealForSM2(strSignedData, strSrcData);
        }

        /// <summary>
        /// Signed data, source data, certificate in that order. The int comes back untranslated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifySign(string strSignedData, string strSrcData, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74376), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySign(strSignedData, strSrcData, strCertBase64);
        }

        /// <summary>
        /// Returns a string, unlike VerifySign's int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string VerifySignedEnvelop(string strEnvelop)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11182), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySignedEnvelop(strEnvelop);
        }

        /// <summary>
        /// Two file-name strings in, an int out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(11224), ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.VerifySignedEnvelopEx(strFileNameIn, strFileNameOut);
        }

        /// <summary>
        /// Four strings forwarded in order: signed data, signed file name, file name, certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74400), ActiveXInvokeKind.MethodInvoke);
            }
            // Like every wrapper, the call runs only when ocx is attached, and its int result
            // passes straight back to the caller.
            return this.ocx.VerifySignEx(strSignedData, strFileNameSigned, strFileName, strCertBase64);
        }
    }
}
